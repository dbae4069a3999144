/*
 * Pushes SKU stock levels and new SKUs for one store to the Taobao open platform, and records each
 * outcome through the UMProductBLL stock and appoint-SKU logs. The quantity updaters
 * (SkuQuantityUpdate, SkuQuantityUpdate2 and SkuQuantityUpdateAppoint) each send an
 * ItemQuantityUpdateRequest in a loop of up to five attempts. Each sorts platform sub-error
 * messages into three groups: ones treated as done, ones retried once on a second client with a
 * session from TaobaoSetting.GetSessoinBySQL, and ones that trigger an HTML alert mail.
 * UpdateAppointSkuQty() reads queued rows and hands each to the per-row overload. That overload
 * maps split-style SKU codes back to source or fake codes, finds the listed items for the style,
 * and then updates stock or delists the item. All of them share the store identity in
 * TaobaoSetting and return errors to callers through a ref errmsg string.
 */
using System;
using System.Data;
using System.Configuration;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Domain;
using UnionMallBll;
using UnionMallEntity;
using System.Security.Cryptography;


namespace UnionMallSync
{
    public partial class TaobaoProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Sets the stock of one SKU, found by its outer id, on item IID and returns true on
        /// success. With Type 1 it first subtracts the platform's withheld quantity, so the pushed
        /// figure is what is left for sale. With any other Type, or an empty or null OuterID, no
        /// request is sent and the result is false. styleID is accepted but not read here.
        /// </summary>
        public bool SkuQuantityUpdate(long IID, string OuterID, long Quantity, Guid TimeStamp,ref string errmsg,string styleID , int Type = 1)
        {
            bool ret = false;
            int WithholdQty = 0;
            if (Type == 1)
            {
                // The withhold lookup and the update itself both need an outer id, because the
                // platform matches the SKU by that code.
                if (OuterID != string.Empty && OuterID != null)
                {
                    SkusCustomGetRequest req = new SkusCustomGetRequest();
                    req.OuterId = OuterID;
                    // with_hold_quantity is the only field read below. Units held by the platform
                    // for pending orders must come out of the stock figure that is sent.
                    req.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
                    SkusCustomGetResponse response = TaobaoClient.Instance.SyncClient.SkusCustomGetExecute2(req, TaobaoSetting.UNION_MALL_NAME);
                    if (response.Skus != null)
                    {
                        foreach (Sku sku in response.Skus)
                        {
                            if (sku.OuterId == OuterID)
                            {
                                WithholdQty = int.Parse(sku.WithHoldQuantity.ToString());
                                // Worked example: local Quantity 10 with 3 withheld sends 7. With
                                // 12 withheld the result would be -2, which the clamp below turns
                                // into 0. If several returned SKUs share the outer id, each match
                                // subtracts again.
                                Quantity = Quantity - WithholdQty;
                                if (Quantity < 0)
                                {
                                    Quantity = 0;
                                }
                            }
                        }
                    }
                }
            }
            // The request has no Type set, so the platform applies its default update mode.
            ItemQuantityUpdateRequest myReq = new ItemQuantityUpdateRequest();
            myReq.NumIid = IID;
            myReq.Quantity = Quantity;
            myReq.OuterId = OuterID;
            int iExecut = 0;
            if (OuterID != string.Empty && OuterID != null && Type == 1)
            {
                // Up to five attempts. Every branch that counts as success breaks out of the loop.
                // An error that is not handled below falls through to the next attempt, so alerts
                // and log rows can repeat once per attempt.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        ItemQuantityUpdateResponse rsp = TaobaoClient.Instance.SyncClient.ItemQuantityUpdateExecute2(myReq, TaobaoSetting.UNION_MALL_NAME);

                        if (rsp.IsError)
                        {
                            // The platform reports that no SKU matches the given properties. This
                            // counts as done, so the caller sees success and no failure is logged.
                            if (rsp.SubErrMsg.Contains("传入的sku的属性找不到对应的sku记录"))
                            {
                                ret = true;
                                break;
                            }
                            else
                            {
                                Log("Taobao SkuUpdate error msg:" + rsp.SubErrMsg + "; error code: " + rsp.SubErrCode, "F");
                                // The failure row prefers the sub-error text and code, and falls
                                // back to the top-level ErrMsg and ErrCode when the sub-fields are
                                // null.
                                UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", "Taobao SkuUpdate error msg:" + (rsp.SubErrMsg == null ? rsp.ErrMsg : rsp.SubErrMsg) + "; error code: " + (rsp.SubErrCode == null ? rsp.ErrCode : rsp.SubErrCode));
                                // Everything below, including the retry on the second client, only
                                // runs when the SendEmailStat app setting is exactly "Y". With any
                                // other value a failed attempt just loops again.
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    // Three messages are left alone here: no matching product, a
                                    // sales-property error, and listed quantity must be above
                                    // zero. They get no retry and no mail.
                                    if (!rsp.SubErrMsg.Contains("无对应产品") && !rsp.SubErrMsg.Contains("宝贝销售属性出错") && !rsp.SubErrMsg.Contains("上架的数量必须大于0"))
                                    {
                                        // Unauthorised category, remote connection error and
                                        // system-busy errors are retried once straight away
                                        // through TaobaoAPI's TopClient, using a session loaded
                                        // for the store id instead of the store name.
                                        if (rsp.SubErrMsg.Contains("未授权发布此类目的商品") || rsp.SubErrMsg.Contains("API调用远程连接错误") || rsp.SubErrMsg.Contains("系统错误，请稍后再试"))
                                        {
                                            rsp = TaobaoAPI.Instance.TopClient.Execute<ItemQuantityUpdateResponse>(myReq, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                                            if (!rsp.IsError)
                                            {
                                                // A successful retry is logged as "Y" and ends the
                                                // loop. ret keeps its value of false, so the method
                                                // still returns false on this path.
                                                UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                                                Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // No mail is sent for the two promotion-period stock
                                            // locks (stock can't be edited during a brand sale,
                                            // stock can't be lowered during a promotion) or for
                                            // the listed Tmall service error code. The code is
                                            // compared case-insensitively through ToUpper on both
                                            // sides. SubErrCode must be non-null here, because
                                            // ToUpper is called on it.
                                            if (!rsp.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") && !rsp.SubErrMsg.Contains("在活动期间禁止减少库存") && (rsp.SubErrCode.ToUpper() != "isv.item-quantity-item-update-service-error-tmall".ToUpper()))
                                            {
                                                StringBuilder sb = new StringBuilder();
                                                sb.AppendLine("<span>淘宝 运行更新库存ItemQuantityUpdateRequest时出错:");
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("出错信息:" + rsp.SubErrMsg);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("详细参数: ");
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("商品Iid= " + myReq.NumIid);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("商品OuterId= " + myReq.OuterId);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("商品库存： " + myReq.Quantity);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("操作人:" + Environment.UserName);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("操作机号:" + Environment.MachineName);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("</span>");
                                                // The mail goes to the recipient lists that
                                                // GetEmailRole returns for roles "F", "T" and "C" of
                                                // this store. errmsg is overwritten with the same
                                                // HTML body, so the caller sees only the latest
                                                // alert.
                                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemSkuUpdateResponse时出错", sb.ToString());
                                                errmsg = sb.ToString();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A plain success writes a "Y" stock-log row and a pipe-separated log
                            // line of outer id, quantity and timestamp.
                            UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                            Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                            ret = true;
                            break;
                        }

                        // iExecut counts failed attempts. It is checked against 5 as a second stop
                        // next to the loop bound.
                        iExecut++;
                        if (iExecut > 5)
                        {
                            UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", rsp.SubErrMsg + "   " + rsp.SubErrCode);
                            ret = false;
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception ends the loop at once without further attempts and writes a
                        // failure row with the exception message.
                        ret = false;
                        Log(OuterID + e.Message, "F");
                        UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", e.Message);
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Same attempt loop and error sorting as SkuQuantityUpdate, but without the withhold
        /// subtraction and without stock-log rows. It runs only when Type is 2, and Type is also
        /// sent on the request so the platform knows which update mode to apply.
        /// </summary>
        public bool SkuQuantityUpdate2(long IID, string OuterID, long Quantity, Guid TimeStamp, ref string errmsg, string styleID, int Type = 2)
        {
            bool ret = false;
            ItemQuantityUpdateRequest myReq = new ItemQuantityUpdateRequest();
            myReq.NumIid = IID;
            myReq.Quantity = Quantity;
            myReq.OuterId = OuterID;
            myReq.Type = Type;
            int iExecut = 0;
            if (OuterID != string.Empty && OuterID != null && Type == 2)
            {
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        ItemQuantityUpdateResponse rsp = TaobaoClient.Instance.SyncClient.ItemQuantityUpdateExecute2(myReq, TaobaoSetting.UNION_MALL_NAME);

                        if (rsp.IsError)
                        {
                            if (rsp.SubErrMsg.Contains("传入的sku的属性找不到对应的sku记录"))
                            {
                                ret = true;
                                break;
                            }
                            else
                            {
                                Log("Taobao SkuUpdate error msg:" + rsp.SubErrMsg + "; error code: " + rsp.SubErrCode, "F");

                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    if (!rsp.SubErrMsg.Contains("无对应产品") && !rsp.SubErrMsg.Contains("宝贝销售属性出错") && !rsp.SubErrMsg.Contains("上架的数量必须大于0"))
                                    {
                                        if (rsp.SubErrMsg.Contains("未授权发布此类目的商品") || rsp.SubErrMsg.Contains("API调用远程连接错误") || rsp.SubErrMsg.Contains("系统错误，请稍后再试"))
                                        {
                                            rsp = TaobaoAPI.Instance.TopClient.Execute<ItemQuantityUpdateResponse>(myReq, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                                            if (!rsp.IsError)
                                            {
                                                // A successful retry on the second client leaves ret
                                                // false, as in SkuQuantityUpdate.
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            if (!rsp.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") && !rsp.SubErrMsg.Contains("在活动期间禁止减少库存") && (rsp.SubErrCode.ToUpper() != "isv.item-quantity-item-update-service-error-tmall".ToUpper()))
                                            {
                                                StringBuilder sb = new StringBuilder();
                                                sb.AppendLine("<span>淘宝 运行更新库存ItemQuantityUpdateRequest时出错:");
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("出错信息:" + rsp.SubErrMsg);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("详细参数: ");
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("商品Iid= " + myReq.NumIid);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("商品OuterId= " + myReq.OuterId);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("商品库存： " + myReq.Quantity);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("操作人:" + Environment.UserName);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("操作机号:" + Environment.MachineName);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("</span>");
                                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemSkuUpdateResponse时出错", sb.ToString());
                                                errmsg = sb.ToString();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            ret = true;
                            break;
                        }

                        iExecut++;
                        if (iExecut > 5)
                        {
                            ret = false;
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception stops the attempts and is only written to the file log.
                        ret = false;
                        Log(OuterID + e.Message, "F");
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the withheld quantity of the first SKU whose outer id equals skuID exactly. It
        /// returns 0 when the platform reports an error, returns no SKU list, or returns no exact
        /// match.
        /// </summary>
        int GetSkuWithholdQty(string skuID)
        {
            int ret = 0;
            SkusCustomGetRequest req = new SkusCustomGetRequest();
            req.OuterId = skuID;
            req.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
            SkusCustomGetResponse response = TaobaoClient.Instance.SyncClient.SkusCustomGetExecute2(req, TaobaoSetting.UNION_MALL_NAME);
            if (!response.IsError && response.Skus != null)
            {
                foreach (Sku sku in response.Skus)
                {
                    if (sku.OuterId == skuID)
                    {
                        // WithHoldQuantity goes through ToString and int.Parse, so a value outside
                        // the int range would throw here.
                        ret = int.Parse(sku.WithHoldQuantity.ToString());
                        break;
                    }
                }
            }
            else
            {
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// Updates several SKUs of item IID in one call. parameter is passed through unchanged as
        /// the outer-id-to-quantity list, and type as the update mode.
        /// </summary>
        public bool SkusUpdate(long IID, long type, string parameter)
        {
            bool ret = false;
            SkusQuantityUpdateRequest myReq = new SkusQuantityUpdateRequest();
            myReq.NumIid = IID;
            myReq.Type = type;
            myReq.OuteridQuantities = parameter;
            SkusQuantityUpdateResponse response = TaobaoClient.Instance.SyncClient.SkusQuantityUpdateExecute2(myReq, TaobaoSetting.UNION_MALL_NAME);
            // The return value is the response's IsError flag, so true means the platform rejected
            // the batch. Callers must read it that way round.
            ret = response.IsError;
            Log(parameter);
            return ret;
        }

        /// <summary>
        /// Adds one SKU with the given property string, price and stock to item IID. It returns
        /// true only when the platform accepts it. Failures are added to errmsg, so errmsg must not
        /// be null, because Contains is called on it.
        /// </summary>
        public bool SkuAdd(long IID, string properties, string price, long Invy, string OuterID,ref string errmsg)
        {
            ItemSkuAddRequest myReq = new ItemSkuAddRequest();
            myReq.NumIid = IID;
            myReq.Properties = properties;
            myReq.Quantity = Invy;
            myReq.OuterId = OuterID;
            myReq.Price = price;

            try
            {
                ItemSkuAddResponse rsp = TaobaoClient.Instance.SyncClient.ItemSkuAddExecute2(myReq, TaobaoSetting.UNION_MALL_NAME);
                if (rsp.IsError)
                {
                    Log("Taobao SkuAdd error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");

                    // errmsg gathers messages over many calls. A sub-error already present is not
                    // appended again, so repeated failures of the same kind show up once.
                    if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg))
                        errmsg = errmsg + OuterID + " SkuAdd " + rsp.SubErrMsg + " ";


                    // The alert mail depends on the SendEmailStat setting and is sent for every
                    // rejected add, with no filtering by message.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>淘宝 运行SkuAdd方法时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + rsp.SubErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品Iid= " + myReq.NumIid);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品Skun= " + myReq.OuterId);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品Properties： " + myReq.Properties);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品库存： " + myReq.Quantity);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行SkuAdd方法时出错", sb.ToString());
                    }
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Exception text is also added only if errmsg doesn't contain it yet, and each
                // message ends with a space so the next one can follow it.
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
                
                Log(OuterID + ex.Message, "F");
                return false;
            }

        }

        /// <summary>
        /// Builds every colour-by-size pairing of sale-property values for a category and marks
        /// each entry with Status "N". When the category has no colour values the list stays empty.
        /// When it has colours but no sizes, each colour becomes its own entry with no size set.
        /// </summary>
        List<IDS> GetPropertys(string categoryID)
        {
            List<IDS> idxs = new List<IDS>();

            UMProductDS.UMPropertyDataTable propList = UMPropertyBLL.Instance.GetSaleProp(TaobaoSetting.UNION_MALL_ID, categoryID);
            if (propList.Rows.Count > 0)
            {
                UMProductDS.UMPropertyOptionDataTable colrList = new UMProductDS.UMPropertyOptionDataTable();
                UMProductDS.UMPropertyOptionDataTable sizeList = new UMProductDS.UMPropertyOptionDataTable();
                // Each matching property row replaces the list before it, so if a category has
                // more than one colour or size property, only the last of each is used.
                foreach (UMProductDS.UMPropertyRow row in propList.Rows)
                {
                    if (row.IsSalesProperty == "Y" && row.IsColorProperty == "Y")
                    {
                        colrList = UMPropertyBLL.Instance.GetValues(TaobaoSetting.UNION_MALL_ID, row.PropertyID, categoryID);
                    }
                    // A sale property whose colour flag is blank after trimming counts as the size
                    // axis. IsColorProperty must be non-null for Trim to work.
                    if (row.IsSalesProperty == "Y" && row.IsColorProperty.Trim() == "")
                    {
                        sizeList = UMPropertyBLL.Instance.GetValues(TaobaoSetting.UNION_MALL_ID, row.PropertyID, categoryID);
                    }
                }

                if (colrList.Rows.Count > 0)
                {
                    foreach (UMProductDS.UMPropertyOptionRow colrRow in colrList.Rows)
                    {
                        // Worked example: 3 colours and 4 sizes give 12 entries, with each colour
                        // paired with every size in row order.
                        if (sizeList.Rows.Count > 0)
                        {
                            foreach (UMProductDS.UMPropertyOptionRow sizeRow in sizeList.Rows)
                            {
                                IDS idx = new IDS();
                                idx.ColrPID = colrRow.PropertyID;
                                idx.ColrVID = colrRow.OptionID;
                                idx.SizePID = sizeRow.PropertyID;
                                idx.SizeVID = sizeRow.OptionID;
                                idx.Status = "N";
                                idxs.Add(idx);
                            }
                        }
                        else
                        {
                            IDS idx = new IDS();
                            idx.ColrPID = colrRow.PropertyID;
                            idx.ColrVID = colrRow.OptionID;
                            idx.Status = "N";
                            idxs.Add(idx);
                        }
                    }
                }
            }
            return idxs;
        }

        /// <summary>
        /// Turns a UNC image path into a URL. The file-share prefix is swapped for the HTTP image
        /// host, and the remaining backslashes become forward slashes.
        /// </summary>
        public string ConvertUrl(string path)
        {
            string requestPath = path;
            // Replace is case-sensitive, so a path whose prefix differs only in case keeps its
            // share form. Its backslashes are still converted by the next step.
            requestPath = path.Replace(@"\\fileserver15\", @"http://images.shop.example/");
            requestPath = requestPath.Replace(@"\", "/");
            return requestPath;

        }

        /// <summary>
        /// Handles one queued stock request. The first 11 characters of skunID are the style, the
        /// next 2 are the colour and the 2 after those are the size, so skunID must be at least 11
        /// characters long. It must be at least 15 when a split colour matches. The outcome is
        /// saved with SaveAppointSkuStatus under seqn.
        /// </summary>
        public void UpdateAppointSkuQty(int channel, int type, string skunID, int qty, Guid seqn, ref string errmsg)
        {
            string styleID = skunID.Substring(0, 11);
            string fileStyle = string.Empty, originalStyle = string.Empty, specStyle = string.Empty, searchStyle = string.Empty;
            // A non-null dictionary means this style is split from another one. Its "colors" list
            // maps each split style and colour back to the source or fake codes the platform
            // knows.
            IDictionary dict = UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID, styleID);
            if (dict != null)
            {
                fileStyle = styleID;
                originalStyle = dict["sourcestyle"] as String;
                specStyle = (dict["fakestyle"] as String).Trim();

                List<SplitColr> colors = dict["colors"] as List<SplitColr>;

                foreach (SplitColr color in colors)
                {
                    // A colour matches only when both the style and the 2-character colour code
                    // agree. The first match wins.
                    if (color.SplitStyle == skunID.Substring(0, 11) && color.SplitColor == skunID.Substring(11, 2))
                    {
                        // The fake style and colour are used when a fake style is set, and the
                        // source style and colour otherwise. The 2-character size code is kept.
                        // Worked example: split style S, colour 01, size 32 with fake style F and
                        // fake colour 07 becomes F + 07 + 32.
                        skunID =
                            (string.IsNullOrEmpty(color.FakeStyle) ? color.SourceStyle : color.FakeStyle) +
                            (string.IsNullOrEmpty(color.FakeStyle) ? color.SourceColor : color.FakeColor) +
                            skunID.Substring(13, 2);
                        break;
                    }
                }
            }
            else
            {
                originalStyle = styleID;
            }

            searchStyle = string.IsNullOrEmpty(specStyle) ? originalStyle : specStyle;
            // Items are looked up by the 11-character style from the incoming code. The rewritten
            // skunID is used only for the stock update and the status row.
            List<Item> items = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
                        long IID = item.NumIid;
                        //若为特卖sku则进行下架处理
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TaobaoSetting.UNION_MALL_ID, styleID, "Delisting"))
                        {
                            // 已经是下架状态的不处理
                            if (item.ApproveStatus != "instock")
                            {
                                // Delisting is the only step taken for this item, and the break
                                // also skips any later items for the style. No status row is
                                // written on this path.
                                itemDelisting(item.NumIid, styleID, ref errmsg);

                                break;
                            }
                        }
                        string appStat = item.ApproveStatus;
                        // Type is passed on as the update mode. errmsg is empty after a success,
                        // so the status row below is "Y" with a success note. Any text left in
                        // errmsg, including the promotion-lock message that
                        // SkuQuantityUpdateAppoint reports as true, produces an "F" row.
                        SkuQuantityUpdateAppoint(IID, skunID, qty, Guid.Empty, ref errmsg, type);
                        //update appointsku status
                        UMProductBLL.Instance.SaveAppointSkuStatus(channel, type, skunID, qty, seqn, string.IsNullOrEmpty(errmsg) ? "Y" : "F", string.IsNullOrEmpty(errmsg) ? "更新成功" : errmsg);
                    }
                }
            }
            else
            {
                // Fails the queued row when the search returned null or styleID is empty. An empty
                // item list writes no status row at all.
                Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "更新库存Error", "F");
                UMProductBLL.Instance.SaveAppointSkuStatus(channel, type, skunID, qty, seqn, "F", errmsg);
            }
        }

        /// <summary>
        /// Stock updater for queued requests. It always uses the TopClient with the store-id
        /// session, sends Type on the request, and keeps errmsg up to date after every branch. On
        /// success errmsg is left empty, so the caller can judge the outcome from errmsg alone.
        /// </summary>
        public bool SkuQuantityUpdateAppoint(long IID, string OuterID, long Quantity, Guid TimeStamp, ref string errmsg, int Type = 1)
        {
            bool ret = false;

            ItemQuantityUpdateRequest myReq = new ItemQuantityUpdateRequest();
            myReq.NumIid = IID;
            myReq.Quantity = Quantity;
            myReq.OuterId = OuterID;
            myReq.Type = Type;
            int iExecut = 0;
            if (OuterID != string.Empty && OuterID != null)
            {
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        ItemQuantityUpdateResponse rsp = TaobaoAPI.Instance.TopClient.Execute<ItemQuantityUpdateResponse>(myReq, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                        if (rsp.IsError)
                        {
                            // A missing SKU record still returns true, but its message stays in
                            // errmsg, so the queued row is saved as failed.
                            if (rsp.SubErrMsg.Contains("传入的sku的属性找不到对应的sku记录"))
                            {
                                errmsg = rsp.SubErrMsg;
                                ret = true;
                                break;
                            }
                            else
                            {
                                Log("Taobao SkuUpdate error msg:" + rsp.SubErrMsg + "; error code: " + rsp.SubErrCode, "F");
                                UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", "Taobao SkuUpdate error msg:" + (rsp.SubErrMsg == null ? rsp.ErrMsg : rsp.SubErrMsg) + "; error code: " + (rsp.SubErrCode == null ? rsp.ErrCode : rsp.SubErrCode));
                                // errmsg is set before the mail check, so the caller gets the
                                // platform text even when mail is off.
                                errmsg = rsp.SubErrMsg == null ? rsp.ErrMsg : rsp.SubErrMsg;

                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    if (!rsp.SubErrMsg.Contains("无对应产品") && !rsp.SubErrMsg.Contains("宝贝销售属性出错") && !rsp.SubErrMsg.Contains("上架的数量必须大于0"))
                                    {
                                        if (rsp.SubErrMsg.Contains("未授权发布此类目的商品") || rsp.SubErrMsg.Contains("API调用远程连接错误") || rsp.SubErrMsg.Contains("系统错误，请稍后再试"))
                                        {

                                            // Same one-off retry as in SkuQuantityUpdate, on the
                                            // same client. A success here clears errmsg, but ret
                                            // stays false.
                                            rsp = TaobaoAPI.Instance.TopClient.Execute<ItemQuantityUpdateResponse>(myReq, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                                            if (!rsp.IsError)
                                            {
                                                UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                                                Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                                                errmsg = string.Empty;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // Unlike the other updaters, promotion-period locks
                                            // end the loop with ret true. errmsg names the machine
                                            // so the status row shows where the lock was met.
                                            if (rsp.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") || rsp.SubErrMsg.Contains("在活动期间禁止减少库存") || (rsp.SubErrCode.ToUpper() == "isv.item-quantity-item-update-service-error-tmall".ToUpper()))
                                            {
                                                errmsg = rsp.SubErrMsg + " 操作机号:" + Environment.MachineName;
                                                ret = true;
                                                break;
                                            }
                                            else
                                            {
                                                StringBuilder sb = new StringBuilder();
                                                sb.AppendLine("<span>淘宝 运行更新库存SkuQuantityUpdateAppoint时出错:");
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("出错信息:" + rsp.SubErrMsg);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("详细参数: ");
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("商品Iid= " + myReq.NumIid);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("商品OuterId= " + myReq.OuterId);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("商品库存： " + myReq.Quantity);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("操作人:" + Environment.UserName);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("操作机号:" + Environment.MachineName);
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("</span>");
                                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行SkuQuantityUpdateAppoint时出错", sb.ToString());
                                                // errmsg then carries the HTML alert body and not
                                                // the bare platform message.
                                                errmsg = sb.ToString();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                            Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                            ret = true;
                            errmsg = string.Empty;
                            break;
                        }

                        iExecut++;
                        if (iExecut > 5)
                        {
                            UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", rsp.SubErrMsg + "   " + rsp.SubErrCode);
                            ret = false;
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // The catch has no break, so an exception is logged and the loop goes on
                        // to the next of its five attempts. errmsg keeps the last exception's text
                        // unless a later attempt succeeds.
                        errmsg = e.Message;
                        Log(OuterID + e.Message, "F");
                        UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", e.Message);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Processes every appoint-SKU row that GetAppointSkuQty returns for this channel with
        /// status "Q". Each row is handled one after another through the per-row overload.
        /// </summary>
        public void UpdateAppointSkuQty()
        {
            DataSet dts = UMProductBLL.Instance.GetAppointSkuQty(TaobaoSetting.UNION_MALL_CHANNELID, "Q");

            DataTable appointSkuQty = dts.Tables[0];

            if (appointSkuQty != null)
            {

                // send request to taobao API
                foreach (DataRow appointSku in appointSkuQty.Rows)
                {
                    string errMsg = string.Empty;
                    // The columns are cast directly, so a DBNull or a column of a different type
                    // throws and stops the rest of the batch.
                    int channel = (int)appointSku["uschan"];
                    int type = (int)appointSku["ustype"];
                    string skunID = (string)appointSku["usskun"];
                    int qty = (int)appointSku["usquty"];
                    Guid seqn = (Guid)appointSku["usseqn"];
                    // Each row gets a fresh errMsg, so one row's failure text can't be carried
                    // into the next row's status.
                    UpdateAppointSkuQty(channel, type, skunID, qty, seqn, ref errMsg);
                }
            }
        }

        /// <summary>
        /// For every listed item of a style, saves the current SKU outer ids and quantities, then
        /// calls AddSkuInExistsItem626 on the item. It then searches again by the item's outer id
        /// and records each resulting SKU as a status-"Y" appoint row for channel 1, type 3.
        /// </summary>
        public void updateskunid626(string style)
        {
            string errmsg = "";

            List<Item> items = GetSearchItem(style, ref errmsg, true);
            if (!string.IsNullOrEmpty(style) && items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    // Skus must be non-null on each returned item, because Count is read directly.
                    if (items[i].Skus.Count > 0)
                    {
                        foreach (Sku sku in items[i].Skus)
                        {
                            string skuid = sku.OuterId;
                            int qty = (int)sku.Quantity;
                            // The quantities saved here are the ones from before
                            // AddSkuInExistsItem626 runs, so they are the stock as it stood before
                            // the SKUs change.
                            UMOnSaleBLL.Instance.savetbonsale(skuid, items[i].OuterId, qty);
                        }
                    }
                    AddSkuInExistsItem626(items[i].NumIid, ref errmsg);

                    int newqty = 0;
                    // The second search uses the item's own outer id, so it picks up the SKUs as
                    // they are after the add step.
                    List<Item> itemsn = GetSearchItem(items[i].OuterId, ref errmsg, true);
                    if (!string.IsNullOrEmpty(style) && items != null)
                    {
                        for (int z = 0; z < itemsn.Count; z++)
                        {
                            if (itemsn[z].Skus.Count > 0)
                            {
                                foreach (Sku sku in itemsn[z].Skus)
                                {
                                    string skuid = sku.OuterId;
                                    int qty = (int)sku.Quantity;
                                    newqty = qty + newqty;
                                    // Each status row gets a new Guid as its sequence key, so
                                    // running this again adds new rows and never overwrites the
                                    // earlier ones.
                                    UMProductBLL.Instance.SaveAppointSkuStatus(1, 3, skuid, qty, Guid.NewGuid(), "Y", itemsn[z].OuterId + "更新skunid成功");
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
