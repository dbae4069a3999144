/*
 * Synchronises per-SKU stock on Taobao C2C listings with warehouse on-hand figures from
 * UMProductBLL, and lists or delists items to match. updateSkuInvy is the full path: it finds the
 * listings for an 11-character style, overwrites each Taobao SKU quantity with warehouse stock
 * through SkuUpdate, relists in-stock items, adds SKUs Taobao lacks, and creates the item when
 * none is found. UpdateSkuQuantity2 handles one SKU code: it remaps split styles and sends only
 * the difference between warehouse and Taobao quantity through SkuQuantityUpdate2.
 * SkuQuantityUpdate subtracts Taobao's withheld quantity before setting stock. The three update
 * methods share the same retry loop, error logging and mail alert, while iteminstock and
 * itemonsale change only listing status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api;
using Top.Api.Domain;
using UnionMallBll;
using UnionMallEntity;

namespace UnionMallSync.TBC2C
{
    /// <summary>
    /// 淘宝C2C API
    /// </summary>
    public partial class TBC2CProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// 更新款式库存
        /// </summary>
        /// <param name="skunID"></param>
        /// <param name="errmsg"></param>
        public void UpdateSkuQuantity2(string skunID, ref string errmsg)
        {
            // The first 11 characters are the style code; Substring throws
            // ArgumentOutOfRangeException for a shorter skunID, and the split-style branch below
            // also needs at least 15 characters.
            string name = skunID.Substring(0, 11);
            string splitstyle = string.Empty;
            string fakestyle = string.Empty;
            string sourcestlye = string.Empty;
            string styleid = string.Empty;
            //处理款式拆分方法款式编码变更;
            System.Collections.IDictionary ColorStyledict = UMProductBLL.Instance.GetSplitStyleProperty(TBC2CSetting.UNION_MALL_ID, name);
            // A non-null dictionary means the style is a split style; its "colors" list maps split
            // style and colour pairs back to a source or fake style and colour, so skunID may be
            // rewritten before it is matched against warehouse and Taobao codes.
            if (ColorStyledict != null)
            {
                splitstyle = name;
                sourcestlye = (string)ColorStyledict["sourcestyle"];
                fakestyle = ((string)ColorStyledict["fakestyle"]).Trim();
                List<SplitColr> colors = (List<SplitColr>)ColorStyledict["colors"];
                foreach (SplitColr item in colors)
                {
                    // Characters 11–12 of skunID are compared with SplitColor. Only the first
                    // matching entry rewrites skunID, and the loop stops there.
                    if (item.SplitStyle == skunID.Substring(0, 11) && item.SplitColor == skunID.Substring(11, 2))
                    {
                        // Example: with SplitStyle equal to the first 11 characters, SplitColor
                        // equal to characters 11–12 and an empty FakeStyle, the new code is
                        // SourceStyle + SourceColor + the original last two characters. A
                        // non-empty FakeStyle switches both parts to FakeStyle + FakeColor.
                        skunID = (string.IsNullOrEmpty(item.FakeStyle) ? item.SourceStyle : item.FakeStyle) + (string.IsNullOrEmpty(item.FakeStyle) ? item.SourceColor : item.FakeColor) + skunID.Substring(13, 2);
                        break;
                    }
                }
            }
            else
            {
                sourcestlye = name;
            }
            // Picks fakestyle when it is non-empty and otherwise sourcestlye; for a non-split
            // style both are the original 11-character name.
            styleid = (fakestyle == string.Empty || (object)fakestyle == null) ? sourcestlye : fakestyle;
            // The search uses the unmapped 11-character name, so listings are found by the split
            // style even though SKU matching below uses the remapped skunID.
            List<Item> searchItemList = GetSearchItem(name, ref errmsg, false);
            if (!string.IsNullOrEmpty(name) && searchItemList != null)
            {

                // An empty but non-null result goes to the else branch, which records the style
                // through InsertUnexeh instead of updating anything.
                if (searchItemList.Count > 0)
                {
                    foreach (Item item in searchItemList)
                    {
                        string OuterId = item.OuterId;
                        List<Sku> skus = item.Skus;
                        long iid = item.NumIid;
                        // An item flagged "Delisting" that is not already in stock is taken off
                        // sale, and the break stops processing of every remaining listing in the
                        // result.
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TBC2CSetting.UNION_MALL_ID, OuterId, "Delisting") && item.ApproveStatus != "instock")
                        {
                            itemDelisting(item.NumIid, OuterId, ref errmsg);
                            break;
                        }

                        string ApproveStatus = item.ApproveStatus;
                        // Warehouse stock rows for the listing's OuterId; an empty list leaves
                        // this item untouched in this method.
                        List<UnionMallBll.UmSkun> WSlist = UMProductBLL.Instance.GetStyleWSInvy(OuterId, TBC2CSetting.UNION_MALL_ID, 3);
                        if (WSlist.Count > 0)
                        {
                            bool OuterIdExists = false;
                            foreach (UnionMallBll.UmSkun wssku in WSlist)
                            {
                                string oldinvy = "";
                                string newinvy = "";
                                // Only the warehouse row whose SkunID equals the possibly remapped
                                // skunID is used; other rows are skipped.
                                if (wssku.SkunID == skunID)
                                {
                                    long oldWsinvy = wssku.Onhand;
                                    foreach (Sku taobaskun in item.Skus)
                                    {
                                        // The Taobao SKU is matched by its OuterId, which carries
                                        // the same code as the warehouse SkunID.
                                        if (taobaskun.OuterId == skunID)
                                        {
                                            oldinvy = taobaskun.Quantity.ToString();
                                            newinvy = oldWsinvy.ToString();
                                            // Turns the warehouse on-hand figure into a delta.
                                            // Example: on-hand 10 and Taobao quantity 7 gives +3;
                                            // on-hand 4 and Taobao 9 gives −5.
                                            oldWsinvy = oldWsinvy - taobaskun.Quantity;
                                            errmsg = "";
                                            // A zero delta means the two sides already agree, so
                                            // no API call and no update log are made.
                                            if (oldWsinvy != 0)
                                            {
                                                // Calls with the default Type 2, which the Taobao
                                                // quantity-update API treats as an incremental
                                                // change, so the delta is added to the current
                                                // Taobao stock.
                                                SkuQuantityUpdate2(iid, skunID, oldWsinvy, wssku.TimeStamp, ref errmsg);
                                                // Records the old Taobao quantity, the warehouse
                                                // quantity, the delta sent and any error text left
                                                // in errmsg by the update call.
                                                UMProductBLL.Instance.saveSkuInvyUpdate(TBC2CSetting.UNION_MALL_CHANNEL, skunID, oldinvy, newinvy, oldWsinvy.ToString(), errmsg, wssku.TimeStamp.ToString());
                                            }
                                            OuterIdExists = true;
                                            break;
                                        }

                                    }
                                    // Leaves the warehouse loop after the first matching row,
                                    // whether or not a Taobao SKU with that code was found.
                                    break;
                                }

                            }

                        }

                    }
                }
                else
                {
                    // No listing exists for the style, so the style code is handed to InsertUnexeh
                    // for the "Product"/"UpdateOnhand" pair.
                    Tools.Instance.InsertUnexeh(TBC2CSetting.UNION_MALL_ID, "Product", "UpdateOnhand", name.Substring(0, 11));
                }

            }
            else
            {
                // Reached when the search returned null, for example after a failed query.
                Log(name + "在" + TBC2CSetting.UNION_MALL_NAME + "更新库存Error", "F");
            }


        }

        /// <summary>
        /// 更新sku库存api
        /// </summary>
        /// <param name="IID">淘宝IID</param>
        /// <param name="OuterID">taobao sku编码</param>
        /// <param name="Quantity">要更新的数量</param>
        /// <param name="TimeStamp">Siebel sku 时间戳</param>
        /// <param name="errmsg">错误信息</param>
        /// <returns></returns>
        public bool SkuQuantityUpdate(long IID, string OuterID, long Quantity, Guid TimeStamp, ref string errmsg, int Type = 1)
        {
            // The method returns this flag; it becomes true only on a successful update or when
            // the SKU is missing on Taobao.
            bool flag = false;
            int skuWithHoldQuantity = 0;
            // Only Type 1 first reads Taobao's withheld quantity and lowers the target by it; any
            // other Type sends Quantity unchanged.
            if(Type==1)
            {
                SkusCustomGetRequest topRequest = new SkusCustomGetRequest();
                topRequest.OuterId = OuterID;
            // with_hold_quantity is the field this query needs; the others are requested alongside
            // it.
            topRequest.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
            //先获取sku淘宝预留量
            // A failed or throwing query sends nothing and returns false.
            SkusCustomGetResponse taobaResponse;
            try
            {
                taobaResponse = TaobaoAPI.Instance.TopClient.Execute(topRequest, TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
            }
            catch (Exception)
            {
                return false;
            }
            if (taobaResponse.IsError)
                return false;
            
            // A null Skus collection is treated as empty, so Quantity stays as passed when no SKU
            // matches.
            foreach (Sku s1 in taobaResponse.Skus ?? new List<Sku>())
            {
                if (s1.OuterId == OuterID)
                {
                    // Example: target 10 with 3 withheld sends 7; with 12 withheld the result −2
                    // is clamped to 0 so a negative quantity is never sent.
                    skuWithHoldQuantity = int.Parse(s1.WithHoldQuantity.ToString());
                    
                    Quantity = Quantity - skuWithHoldQuantity;
                    if(Quantity < 0)
                    {
                        Quantity = 0;
                    }
                    break;
                }
            }
            }

            // No Type is set on this request, so the API's default mode applies to the computed
            // Quantity.
            ItemQuantityUpdateRequest request = new ItemQuantityUpdateRequest();
            request.NumIid = IID;
            request.Quantity = Quantity;
            request.OuterId = OuterID;
            int SkuUpdateTimes = 0;
            // An empty or null OuterID skips the update entirely and the method returns false.
            if (OuterID != string.Empty && (object)OuterID != null)
            {
                // At most five attempts. An attempt ends the loop on success, on a missing SKU, on
                // a successful immediate retry or on an exception; other errors fall through to
                // another attempt.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        ItemQuantityUpdateResponse response = TaobaoAPI.Instance.TopClient.Execute<ItemQuantityUpdateResponse>(request, TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
                        if (response.IsError)
                        {

                            // A missing SKU record is handled by adding the item's SKUs when stock
                            // is positive, and is then reported as success because nothing further
                            // can be set.
                            if (response.SubErrMsg.Contains("传入的sku的属性找不到对应的sku记录"))
                            {
                                if (Quantity > 0)
                                { 
                                    AddSkuInExistsItem(IID, ref errmsg);
                                }
                                flag = true;
                                break;
                            }
                            Log("Taobao SkuUpdate error msg:" + response.SubErrMsg + "; error code: " + response.SubErrCode, "F");
                            // The inventory log prefers the sub-error message and code and falls
                            // back to the top-level ErrMsg and ErrCode when the sub values are
                            // null.
                            UMProductBLL.Instance.SaveInvyLog(TBC2CSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", "Taobao SkuUpdate error msg:" + ((response.SubErrMsg == null) ? response.ErrMsg : response.SubErrMsg) + "; error code: " + ((response.SubErrCode == null) ? response.ErrCode : response.SubErrCode));
                            // The remaining handling, including the immediate retry and the mail
                            // alert, runs only when the SendEmailStat app setting is "Y".
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                // These three error texts are logged but neither retried
                                // immediately nor mailed.
                                if (!response.SubErrMsg.Contains("无对应产品") && !response.SubErrMsg.Contains("宝贝销售属性出错") && !response.SubErrMsg.Contains("上架的数量必须大于0"))
                                {
                                    // These texts are retried at once with the same request;
                                    // success logs a "Y" inventory entry and leaves the loop.
                                    if (response.SubErrMsg.Contains("未授权发布此类目的商品") || response.SubErrMsg.Contains("API调用远程连接错误") || response.SubErrMsg.Contains("系统错误，请稍后再试"))
                                    {
                                        response = TaobaoAPI.Instance.TopClient.Execute(request, TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
                                        if (!response.IsError)
                                        {
                                            UMProductBLL.Instance.SaveInvyLog(TBC2CSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                                            Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Errors matching these four texts are not mailed; the
                                        // loop simply tries again.
                                        if (!response.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") && !response.SubErrMsg.Contains("在活动期间禁止减少库存") && !response.SubErrMsg.Contains("活动期间不允许修改") && !response.SubErrMsg.Contains("保存库存信息失败, 库存已经发生变化，请重新编辑"))
                                        {

                                            // Builds an HTML alert body with the error text, item
                                            // id, SKU code, quantity, user and machine name.
                                            StringBuilder sb = new StringBuilder();

                                            sb.AppendLine("<span>TBC2C 运行更新库存ItemQuantityUpdateRequest时出错:");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("出错信息:" + response.SubErrMsg);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("详细参数: ");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品Iid= " + request.NumIid);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品OuterId= " + request.OuterId);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品库存： " + request.Quantity);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作人:" + Environment.UserName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作机号:" + Environment.MachineName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</span>");
                                            // Recipients come from the "F", "T" and "C" email
                                            // roles of this mall; errmsg is overwritten with the
                                            // same HTML so the caller sees it.
                                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemSkuUpdateResponse时出错", sb.ToString());
                                            errmsg = sb.ToString();
                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            // Success logs a "Y" entry for this SKU and timestamp and returns
                            // true.
                            UMProductBLL.Instance.SaveInvyLog(TBC2CSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                            Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                            flag = true;
                            break;
                        }

                        // Counts failed attempts so that a sixth failure would write a final "F"
                        // log entry before leaving.
                        SkuUpdateTimes++;
                        if (SkuUpdateTimes > 5)
                        {
                            UMProductBLL.Instance.SaveInvyLog(TBC2CSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", response.SubErrMsg + "   " + response.SubErrCode);
                            flag = false;
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception, including a null SubErrMsg on Contains, ends the attempts
                        // and returns false without logging.
                        flag = false;
                        break;
                    }
                }

            }
            return flag;
        }

        /// <summary>
        /// 更新sku库存api
        /// </summary>
        /// <param name="IID">淘宝IID</param>
        /// <param name="OuterID">taobao sku编码</param>
        /// <param name="Quantity">要更新的数量</param>
        /// <param name="TimeStamp">Siebel sku 时间戳</param>
        /// <param name="errmsg">错误信息</param>
        /// <returns></returns>
        public bool SkuQuantityUpdate2(long IID, string OuterID, long Quantity, Guid TimeStamp, ref string errmsg, int Type = 2)
        {
            // Stays false unless the SKU-missing branch runs; success and the immediate retry
            // leave the loop without changing it.
            bool flag = false;
            int skuWithHoldQuantity = 0;

            // Unlike SkuQuantityUpdate there is no withheld-quantity lookup, so Quantity is sent
            // as given.
            ItemQuantityUpdateRequest request = new ItemQuantityUpdateRequest();
            request.NumIid = IID;
            request.Quantity = Quantity;
            request.OuterId = OuterID;
            // Type is passed through; UpdateSkuQuantity2 relies on the default 2 to send a delta
            // rather than an absolute count.
            request.Type = Type;
            int SkuUpdateTimes = 0;
            // An empty or null OuterID makes no call and returns false.
            if (OuterID != string.Empty && (object)OuterID != null)
            {
                // Same five-attempt loop as SkuQuantityUpdate, but without inventory log entries.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        ItemQuantityUpdateResponse response = TaobaoAPI.Instance.TopClient.Execute<ItemQuantityUpdateResponse>(request, TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
                        if (response.IsError)
                        {

                            // A missing SKU record triggers AddSkuInExistsItem when Quantity is
                            // positive. A negative delta therefore adds nothing.
                            if (response.SubErrMsg.Contains("传入的sku的属性找不到对应的sku记录"))
                            {
                                if (Quantity > 0)
                                {
                                    AddSkuInExistsItem(IID, ref errmsg);
                                }
                                flag = true;
                                break;
                            }
                            // The error is only written to the log here; SaveInvyLog is not called
                            // in this method.
                            Log("Taobao SkuUpdate error msg:" + response.SubErrMsg + "; error code: " + response.SubErrCode, "F");
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                if (!response.SubErrMsg.Contains("无对应产品") && !response.SubErrMsg.Contains("宝贝销售属性出错") && !response.SubErrMsg.Contains("上架的数量必须大于0"))
                                {
                                    // The same three texts cause one immediate retry, and a
                                    // successful retry ends the loop.
                                    if (response.SubErrMsg.Contains("未授权发布此类目的商品") || response.SubErrMsg.Contains("API调用远程连接错误") || response.SubErrMsg.Contains("系统错误，请稍后再试"))
                                    {
                                        response = TaobaoAPI.Instance.TopClient.Execute<ItemQuantityUpdateResponse>(request, TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
                                        if (!response.IsError)
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Only three activity texts suppress mail here; the
                                        // "库存已经发生变化" text that SkuQuantityUpdate excludes will be
                                        // mailed from this method.
                                        if (!response.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") && !response.SubErrMsg.Contains("在活动期间禁止减少库存") && !response.SubErrMsg.Contains("活动期间不允许修改"))
                                        {

                                            StringBuilder sb = new StringBuilder();

                                            sb.AppendLine("<span>TBC2C 运行更新库存ItemQuantityUpdateRequest时出错:");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("出错信息:" + response.SubErrMsg);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("详细参数: ");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品Iid= " + request.NumIid);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品OuterId= " + request.OuterId);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品库存： " + request.Quantity);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作人:" + Environment.UserName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作机号:" + Environment.MachineName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</span>");
                                            // Mails the alert to the F/T/C email roles and hands
                                            // the HTML back through errmsg.
                                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemSkuUpdateResponse时出错", sb.ToString());
                                            errmsg = sb.ToString();
                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            // Success ends the loop; the caller logs the outcome itself through
                            // saveSkuInvyUpdate.
                            break;
                        }

                        // Counts failed attempts; the loop bound of five also limits the attempts.
                        SkuUpdateTimes++;
                        if (SkuUpdateTimes > 5)
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions end the loop silently and return false.
                        flag = false;
                        break;
                    }
                }

            }
            return flag;
        }

        /// <summary>
        /// 更新SKU库存
        /// </summary>
        /// <param name="styleID">款号</param>
        /// <param name="errmsg">错误信息</param>
        public void updateSkuInvy(string styleID, ref string errmsg)
        {
            // Set whenever an item is relisted with stock, SKUs are added or a new item is
            // created; it decides whether SKU images are refreshed at the end.
            bool CreatedCD = false;
            // Trims a SKU code down to its 11-character style; a shorter value is kept whole.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            List<Item> searchItemList = GetSearchItem(styleID, ref errmsg, true);
            // Proceeds when the search returned a list, or when errmsg reports
            // ITEM_NOT_FOUND_MESSAGE, which counts as an empty result.
            if (!string.IsNullOrEmpty(styleID) && (searchItemList != null || errmsg.Contains("ITEM_NOT_FOUND_MESSAGE")))
            {
                // Clears errmsg so that later checks only see errors raised during this update.
                errmsg = "";
                // A null list after a not-found message becomes empty, which routes to item
                // creation below.
                if (searchItemList == null) searchItemList = new List<Item>();
                if (searchItemList.Count > 0)
                {
                    foreach (Item item in searchItemList)
                    {
                        string OuterId = item.OuterId;
                        // styleID is overwritten with the listing's OuterId, so the later ItemAdd
                        // and SkuImageUpdate use the last processed listing's code.
                        styleID = OuterId;
                        List<Sku> skus = item.Skus;
                        long iid = item.NumIid;
                        // A "Delisting" flag on an item that is not in stock delists it and stops
                        // processing of every remaining listing.
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TBC2CSetting.UNION_MALL_ID, OuterId, "Delisting") && item.ApproveStatus != "instock")
                        {
                            itemDelisting(item.NumIid, OuterId, ref errmsg);
                            break;
                        }

                        string ApproveStatus = item.ApproveStatus;
                        List<UnionMallBll.UmSkun> WSlist = UMProductBLL.Instance.GetStyleWSInvy(OuterId, TBC2CSetting.UNION_MALL_ID, 3);
                        // When the warehouse has rows, Taobao quantities are set from them;
                        // otherwise the else branch re-checks before delisting.
                        if (WSlist.Count > 0)
                        {
                            if (skus != null)
                            {
                                // First pass: each Taobao SKU takes the on-hand value of the
                                // warehouse row with the same code, and that row is marked Status
                                // "Y".
                                foreach (Sku sku1 in skus)
                                {
                                    bool OuterIdExists = false;
                                    foreach (UnionMallBll.UmSkun wssku in WSlist)
                                    {
                                        // Copies the listing id onto the SKU because SkuUpdate
                                        // below reads NumIid from the SKU.
                                        sku1.NumIid = iid;
                                        if (sku1.OuterId == wssku.SkunID)
                                        {
                                            sku1.Quantity = wssku.Onhand;
                                            wssku.Status = "Y";
                                            OuterIdExists = true;
                                            break;
                                        }
                                    }
                                    // Taobao SKUs that have no warehouse row are set to zero
                                    // stock.
                                    if (!OuterIdExists) sku1.Quantity = 0;
                                }
                                  // Skips all updates when the item has exactly one SKU and its
                                  // stock is zero, since a sole SKU at zero cannot be pushed;
                                  // every other case updates each SKU.
                                  if (skus.Count != 1 || skus[0].Quantity!=0)
                                 {
                                string skuid = string.Empty;
                                foreach (Sku sku1 in skus)
                                {
                                    Guid TimeStamp = Guid.Empty;
                                    bool AllowIn = true;
                                    // Looks up the matching warehouse row to get its timestamp for
                                    // the inventory log; an unmatched SKU keeps Guid.Empty.
                                    foreach (UnionMallBll.UmSkun wssku in WSlist)
                                    {
                                        if (sku1.OuterId == wssku.SkunID)
                                        {
                                            TimeStamp = wssku.TimeStamp;
                                            AllowIn = (bool)wssku.AllowIn;
                                            break;
                                        }
                                    }
                                    bool IfUpdateSucess = false;

                                       // Sends the absolute quantity computed in the first pass;
                                       // failures are collected in errmsg without stopping the
                                       // other SKUs.
                                       IfUpdateSucess = SkuUpdate(sku1.NumIid, sku1.Properties, sku1.Quantity, sku1.OuterId, TimeStamp, ref errmsg);
                                   

                                    // Builds "code|quantity|timestamp|Y or N;" per SKU for the
                                    // summary log line.
                                    skuid = skuid + sku1.OuterId + "|" + sku1.Quantity.ToString() + "|" + TimeStamp.ToString() + "|" + ((IfUpdateSucess == true) ? "Y" : "N") + ";";
                                }
                                Log("库存更新成功 更新为" + skuid);
                                 }
                            }

                            // An in-stock (off-sale) item is relisted with the total stock of the
                            // warehouse rows that matched a Taobao SKU.
                            if (ApproveStatus == "instock")
                            {
                                    int WsinvyTotal = 0;
                                    foreach (UnionMallBll.UmSkun invysku in WSlist)
                                    {
                                        if (invysku.Status == "Y")
                                        {
                                            WsinvyTotal = WsinvyTotal + (int)invysku.Onhand;
                                        }
                                    }
                                    // Example: matched rows with on-hand 2, 0 and 5 relist with 7.
                                    // A total of 0 still relists, using a quantity of 1.
                                    if (WsinvyTotal > 0)
                                    {
                                        ItemListing(iid, WsinvyTotal, OuterId, ref errmsg);
                                        CreatedCD = true;
                                    }
                                    else
                                    {
                                        WsinvyTotal = 1;
                                        if (WSlist.Count > 0)
                                        {
                                            ItemListing(iid, WsinvyTotal, OuterId, ref errmsg);

                                        }
                                    }
                            }
                            // Warehouse rows still lacking the "Y" mark have no Taobao SKU, so one
                            // AddSkuInExistsItem call adds them and the loop stops.
                            foreach (UnionMallBll.UmSkun invysku in WSlist)
                            {
                                if (invysku.Status == string.Empty)
                                {
                                    AddSkuInExistsItem(iid, ref errmsg);

                                    CreatedCD = true;
                                    break;
                                }
                            }

                        }
                        else
                        {
                            // Waits five seconds and reads warehouse stock again, so that a single
                            // empty read does not delist the item.
                            System.Threading.Thread.Sleep(5000);
                            WSlist = UMProductBLL.Instance.GetStyleWSInvy(OuterId, TBC2CSetting.UNION_MALL_ID, 3);
                            // Delisting happens only when the item is on sale and the second read
                            // is still empty.
                            if (ApproveStatus == "onsale" && WSlist.Count == 0)
                            {
                                Log("延迟5秒后,连续2次获取库存均为0,所以执行下架操作");
                                itemDelisting(iid, OuterId, ref errmsg);
                            }
                        }

                    }
                }
                else
                {
                    // 创建新的c店
                    if (string.IsNullOrEmpty(errmsg) || errmsg.Contains("ITEM_NOT_FOUND_MESSAGE"))
                    {
                        // Creates the item from the 11-character style when the search found
                        // nothing and no other error was reported.
                        ItemAdd(styleID.Substring(0, 11), true, ref errmsg);
                        CreatedCD = true;
                    }
                }

            }
            else
            {
                // Equivalent to: errmsg is empty, or it contains "该商品已被删除", or it contains
                // "没有找到宝贝"; any of these leads to creating the item.
                if (!(!string.IsNullOrEmpty(errmsg) && !errmsg.Contains("该商品已被删除")) || errmsg.Contains("没有找到宝贝"))
                {
                    ItemAdd(styleID.Substring(0, 11), true, ref errmsg);
                    CreatedCD = true;
                }
            }
            if (CreatedCD)
            {
                // Runs after creation, relisting with stock or SKU addition, using the possibly
                // overwritten styleID.
                SkuImageUpdate(styleID, ref errmsg);
            }
        }

        /// <summary>
        /// 更新sku库存api
        /// </summary>
        /// <param name="IID">淘宝IID</param>
        /// <param name="properties">型号 尺码String</param>
        /// <param name="Invy">要更新的数量</param>
        /// <param name="OuterID">taobao sku编码</param>
        /// <param name="Timestamp">Siebel sku 时间戳</param>
        /// <param name="errmsg">错误信息</param>
        /// <returns></returns>
        public bool SkuUpdate(long IID, string properties, long Invy, string OuterID, Guid Timestamp, ref string errmsg)
        {
            // Set to true on a successful update, including a successful immediate retry.
            bool flag = false;
            ItemQuantityUpdateRequest request = new ItemQuantityUpdateRequest();
            request.NumIid = IID;
            request.Quantity = Invy;
            request.OuterId = OuterID;
            int SkuUpdateTimes = 0;
            if (OuterID != string.Empty && (object)OuterID != null)
            {
                for (int i = 0; i < 5; i++)
                {

                    try
                    {
                        // Uses TaobaoClient's SyncClient with the mall's interface URL, app key,
                        // secret and session, unlike the other two update methods, which use
                        // TopClient.
                        ItemQuantityUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemQuantityUpdateExecute(request, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.TOP_INTERFACE_URL, TBC2CSetting.APP_KEY, TaobaoSetting.GetSecretBySQL(TBC2CSetting.UNION_MALL_ID), TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
                        if (response.IsError)
                        {
                            // Logs the top-level error message and code, not the sub-error fields.
                            Log("Taobao SkuUpdate error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                            // Appends each distinct sub-error once, prefixed with the SKU code, so
                            // errmsg gathers failures across the SKUs of one item.
                            if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + OuterID + " SkuUpdate " + response.SubErrMsg + " ";
                            
                                // Every failed attempt writes an "F" inventory log entry with the
                                // top-level error text.
                                UMProductBLL.Instance.SaveInvyLog(TBC2CSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", "Taobao SkuUpdate error msg:" + response.ErrMsg + "; error code: " + response.ErrCode);
                           
                            // Retry and mail handling follow the same rules as SkuQuantityUpdate
                            // but use TopClient for the immediate retry.
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                if (!response.SubErrMsg.Contains("无对应产品") && !response.SubErrMsg.Contains("宝贝销售属性出错") && !response.SubErrMsg.Contains("上架的数量必须大于0"))
                                {
                                    if (response.SubErrMsg.Contains("未授权发布此类目的商品") || response.SubErrMsg.Contains("API调用远程连接错误") || response.SubErrMsg.Contains("系统错误，请稍后再试"))
                                    {
                                        // A successful immediate retry logs "Y" and returns true.
                                        response = TaobaoAPI.Instance.TopClient.Execute<ItemQuantityUpdateResponse>(request, TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
                                        if (!response.IsError)
                                        {
                                            UMProductBLL.Instance.SaveInvyLog(TBC2CSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "Y", "");
                                            flag = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Three activity-period texts suppress the alert mail.
                                        if (!response.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") && !response.SubErrMsg.Contains("在活动期间禁止减少库存") && !response.SubErrMsg.Contains("活动期间不允许修改"))
                                        {

                                            StringBuilder sb = new StringBuilder();

                                            sb.AppendLine("<span>TBC2C 运行更新库存ItemQuantityUpdateRequest时出错:");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("出错信息:" + response.SubErrMsg);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("详细参数: ");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品Iid= " + request.NumIid);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品OuterId= " + request.OuterId);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品库存： " + request.Quantity);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作人:" + Environment.UserName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作机号:" + Environment.MachineName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</span>");
                                            // Unlike the other update methods, errmsg is not
                                            // overwritten with the HTML body here.
                                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemSkuUpdateResponse时出错", sb.ToString());
                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            // Success logs a "Y" inventory entry for this SKU and timestamp.
                            UMProductBLL.Instance.SaveInvyLog(TBC2CSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "Y", "");
                            flag = true;
                            break;
                        }

                        // Counts failed attempts so that a sixth failure would write a final log
                        // entry with the sub-error.
                        SkuUpdateTimes++;
                        if (SkuUpdateTimes > 5)
                        {
                            UMProductBLL.Instance.SaveInvyLog(TBC2CSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", response.SubErrMsg + "   " + response.SubErrCode);
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions do not end the loop; their message is added to errmsg once,
                        // logged, and the next attempt follows.
                        if (!errmsg.Contains(e.Message)) errmsg = errmsg + e.Message + " ";
                        Log(OuterID + e.Message, "F");
                        UMProductBLL.Instance.SaveInvyLog(TBC2CSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", e.Message);
                        // When the exception message is exactly the zero-quantity listing error,
                        // the item is delisted, because an on-sale item cannot be set to zero
                        // stock.
                        if (e.Message == "isv.item-update-service-error:FORBIDDEN_QUANTITY_ZERO_ERROR:上架的数量必须大于0")
                        {
                            itemDelisting(IID, OuterID, ref errmsg);
                        }
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// 商品下架
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public void iteminstock(string style)
        {
            string errmsg = "";
            // Searches the listings for the style; a null result or an empty style changes
            // nothing.
            List<Item> searchItemList = GetSearchItem(style, ref errmsg, true);
            if (!string.IsNullOrEmpty(style) && searchItemList != null)
            {
                if (searchItemList.Count > 0)
                {
                    foreach (Item item in searchItemList)
                    {
                        // Compares case-insensitively, so only listings not already in stock are
                        // delisted.
                        if (item.ApproveStatus.ToUpper() != "INSTOCK")
                        {
                            // Passes the searched style as the code, not each listing's own
                            // OuterId.
                            itemDelisting(item.NumIid, style, ref errmsg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 商品上架
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public void itemonsale(string style)
        {
            string errmsg = "";
            // Same search as iteminstock; the relist quantity comes from Taobao's own SKU counts,
            // not from the warehouse.
            List<Item> searchItemList = GetSearchItem(style, ref errmsg, true);
            if (!string.IsNullOrEmpty(style) && searchItemList != null)
            {
                if (searchItemList.Count > 0)
                {
                    foreach (Item item in searchItemList)
                    {
                        // Only in-stock (off-sale) listings are relisted.
                        if (item.ApproveStatus.ToUpper() == "INSTOCK")
                        {
                            int num = 0;
                            // Sums the quantities of all SKUs; a null Skus list gives 0.
                            for (int i = 0; item.Skus != null && i < item.Skus.Count; i++)
                            {
                                num = num + int.Parse(item.Skus[i].Quantity.ToString());
                            }
                            // Relists with the summed quantity, for example 3 + 0 + 4 = 7.
                            ItemListing(item.NumIid, num, style, ref errmsg);
                        }
                    }
                }
            }
        }
    }
}
