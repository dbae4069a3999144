/*
 * Keeps the stock of a style's listings on the Taobao/Tmall platform in line with the online stock
 * that UMProductBLL reports, and lists, delists or re-creates items as that stock dictates.
 * updateSkuInvy and updateSkuInvyNew both find a style's listings with GetSearchItem and match
 * each listing SKU to an online stock row by outer id. The first then pushes quantities one SKU at
 * a time through SkuUpdate; the second sends batched outer-id:quantity strings through SkusUpdate.
 * SkuUpdate and SkuQuantityUpdate subtract the SKU's withheld quantity before sending, retry up to
 * five times, write inventory log rows, and can mail an error report when the SendEmailStat app
 * setting is Y. UpdateInvy_All drives the bulk refresh through UpdateOnsaleInvy and
 * UpdateDelistingInvy, whose loops hand each listing's outer id to updateSkuInvyNew.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using System.Configuration;
using UnionMallBll;
using Top.Api.Domain;

using System.Threading;
namespace UnionMallSync.MIBERA
{
    public partial class MIBERAProduct : Handler, ISyncProduct
    {
        #region 更新库存
        /// <summary>
        /// 更新淘宝商品库存
        /// </summary>
        public void updateSkuInvy(string styleID, ref string errmsg)
        {
            // Style ids longer than 11 characters are cut to their first 11 before the search. A
            // 14-character id keeps characters 0 to 10.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            // The true flag is passed through to GetSearchItem. A null result and an empty list
            // take different branches below, and both end in TmallItemAdd.
            List<global::Top.Api.Domain.Item> items = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)//如果在淘宝存在
                {
                    foreach (Item item in items)
                    {
                        // Every later call for this listing uses the listing's own outer id rather
                        // than the id the caller passed in.
                        styleID = item.OuterId;//避免大小写
                        List<Top.Api.Domain.Sku> listSku = item.Skus;
                        long IID = item.NumIid;
                        // A style flagged Delisting is taken down unless the listing is already in
                        // the instock status. The break then ends the whole listing loop, so
                        // further listings of the same style are left untouched in this run.
                        if (UnionMallBll.UMProductBLL.Instance.GetStyle_Specialproperty(MIBERASetting.UNION_MALL_ID, styleID, "Delisting") && item.ApproveStatus != "instock")
                        {
                            itemDelisting(item.NumIid, styleID, ref errmsg);
                            break;
                        }
                        string ApproveStatus = item.ApproveStatus;
                        //获取线上库存
                        List<UnionMallBll.UmSkun> UmSkun = UMProductBLL.Instance.GetStyleWSInvy(styleID, MIBERASetting.UNION_MALL_ID, 3);
                        
                        // A non-empty online stock list drives the per-SKU push. An empty one goes
                        // to the else branch, which waits and asks once more before it decides to
                        // delist.
                        if (UmSkun.Count > 0)
                        {
                            if (listSku != null)
                            {
                                 
                                // Each listing SKU takes the Onhand of the online row with the
                                // same outer id, and that row's Status is set to Y so later steps
                                // can tell matched rows apart. A listing SKU with no online row is
                                // set to 0. For example, SKUs A1 and A2 against an online row A1=4
                                // give A1=4 and A2=0.
                                foreach (Top.Api.Domain.Sku sku in listSku)
                                {
                                    bool IsExist = false;
                                    foreach (UmSkun u in UmSkun)
                                    {
                                        // NumIid is copied onto each SKU because SkuUpdate below
                                        // reads the item id from the SKU, not from the listing.
                                        sku.NumIid = IID;
                                        if (sku.OuterId == u.SkunID)//找到匹配的颜色尺码
                                        {
                                            sku.Quantity = u.Onhand;//更新为线上库存
                                            u.Status = "Y";
                                            IsExist = true;
                                            break;
                                        }
                                    }
                                    if (!IsExist)
                                        sku.Quantity = 0;
                                }
                                // Pushes are skipped only when the listing has exactly one SKU and
                                // that SKU came out at 0. A listing with two SKUs, both at 0, is
                                // still pushed.
                                if (listSku.Count != 1 || listSku[0].Quantity != 0)
                                {
                                    string skuValue = string.Empty;
                                    foreach (Top.Api.Domain.Sku sku in listSku)
                                    {
                                        // The timestamp of the matching online row goes into
                                        // SkuUpdate's inventory log rows. A SKU with no online row
                                        // logs Guid.Empty.
                                        Guid u = Guid.Empty;
                                        foreach (UmSkun unonhand in UmSkun)
                                        {
                                            if (sku.OuterId == unonhand.SkunID)
                                            {
                                                u = unonhand.TimeStamp;
                                                break;
                                            }
                                        }
                                        bool flg = SkuUpdate(sku.NumIid, sku.Properties, sku.Quantity, sku.OuterId, u, ref errmsg);
                                        // Each entry records the outer id, the quantity, the
                                        // timestamp, and Y or N for SkuUpdate's result, e.g.
                                        // A1|4|timestamp|Y. The quantity shown is before
                                        // withholding, because SkuUpdate subtracts from its own
                                        // parameter copy.
                                        skuValue += sku.OuterId + "|" + sku.Quantity.ToString() + "|" + u.ToString() + "|" + (flg ? "Y" : "N") + ";";
                                    }
                                    Log("库存更新成功 更新为" + skuValue);
                                }
                            }
                            // A listing in instock is relisted with the summed Onhand of the
                            // matched online rows only; rows that the listing lacks do not count
                            // toward the total.
                            if (ApproveStatus == "instock")
                            {
                                int Qty = 0;
                                foreach (UmSkun u in UmSkun)
                                {
                                    if (u.Status == "Y")
                                    {
                                        Qty += (int)u.Onhand;
                                    }
                                }
                                if (Qty > 0)
                                {
                                    ItemListing(IID, Qty, styleID, ref errmsg);
                                }
                                else
                                {
                                    // When the matched total is 0, ItemListing is still called
                                    // with a quantity of 1, and the message is logged.
                                    Qty = 1;
                                    if (UmSkun.Count>0)
                                    {
                                        ItemListing(IID, Qty, styleID, ref errmsg);
                                    }
                                    Log(styleID+"商品已经下架","");
                                }
                            }
                            // Any online row whose Status is still the empty string was not
                            // matched to a listing SKU. The item is then rebuilt once through
                            // TmallItemUpdate, however many such rows there are.
                            foreach (UmSkun u in UmSkun)//不存在颜色尺码的资料
                            {
                                if (u.Status == string.Empty)
                                {
                                    TmallItemUpdate(item.OuterId, ref errmsg);
                                    break;
                                }
                            }
                        }
                        else//拿不出库存
                        {
                            //↓ 线上无库存 延迟5秒后再重新获取一次 避免偶尔无库存
                            System.Threading.Thread.Sleep(5000);
                            // The second fetch replaces the first, empty result.
                            UmSkun = UMProductBLL.Instance.GetStyleWSInvy(styleID, MIBERASetting.UNION_MALL_ID, 3);

                            // Only a listing that is on sale and still has no online stock after
                            // both fetches is zeroed SKU by SKU and then delisted. If the second
                            // fetch does find stock, nothing is pushed for this listing in this
                            // run.
                            if (ApproveStatus == "onsale" && UmSkun.Count == 0)//淘宝架上，线上无库存
                            {
                                for (int i = 0; i < listSku.Count; i++)
                                {
                                    // SkuQuantityUpdate runs with its default Type of 1, so it
                                    // looks up the withheld quantity first. Guid.Empty is logged
                                    // as the timestamp.
                                    this.SkuQuantityUpdate(IID, listSku[i].OuterId, 0, Guid.Empty, ref errmsg);
                                }
                                Log("延迟5秒后,连续2次获取库存均为0,所以执行下架操作");
                                itemDelisting(IID, styleID, ref errmsg); //则下架
                            }
                        }
                    }
                }
                else
                {
                    // No listing matched the style, so _tmallitem creates the item.
                    _tmallitem.TmallItemAdd(styleID, ref errmsg);//不存在 则新增

                }
            }
            else {
                // This branch is reached when styleID is empty or the search returned null. The
                // add is attempted in both cases.
                _tmallitem.TmallItemAdd(styleID, ref errmsg);//不存在 则新增

            }
        }
        #endregion

        /// <summary>
        /// Sets one SKU's stock on the platform and returns true only after an update succeeds. An
        /// empty or null OuterID skips both the lookup and the update, and the method returns
        /// false. errmsg gathers distinct failure texts across all attempts and is appended to,
        /// never replaced.
        /// </summary>
        public bool SkuUpdate(long IID, string properties, long Invy, string OuterID, Guid Timestamp, ref string errmsg)
        {
            #region 更新商品库存


            bool flag = false;
            #region 获取商品已分销库存
            // The SKU's withheld quantity is taken off the target. For example, Invy 8 with 3
            // withheld sends 5; with 10 withheld, the result of -2 is clamped to 0.
            if (OuterID != string.Empty && OuterID != null)
            {
                int withHoldQuantity = 0;
                SkusCustomGetRequest req = new SkusCustomGetRequest();
                req.OuterId = OuterID;
                req.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
                // This lookup goes through the sync client under TaobaoSetting.UNION_MALL_NAME,
                // while the update below uses MIBERASetting.UNION_MALL_NAME.
                var res = TaobaoClient.Instance.SyncClient.SkusCustomGetExecute2(req, TaobaoSetting.UNION_MALL_NAME);
                if (res.Skus != null)
                {
                    // The loop has no break, so every returned SKU whose outer id equals OuterID
                    // subtracts its own withheld count.
                    foreach (var item in res.Skus)
                    {
                        if (item.OuterId == OuterID)
                        {
                            withHoldQuantity = int.Parse(item.WithHoldQuantity.ToString());
                            Invy = Invy - withHoldQuantity;
                            if (Invy < 0)
                            {
                                Invy = 0;
                            }
                        }
                    }
                }
            }
            #endregion
            // The request is built once and reused unchanged for every attempt and for the one-off
            // resend.
            ItemQuantityUpdateRequest req_Invy = new ItemQuantityUpdateRequest();
            req_Invy.NumIid = IID;
            req_Invy.Quantity = Invy;
            req_Invy.OuterId = OuterID;
            int i = 0;
            if (OuterID != string.Empty && OuterID != null)
            {

                // Up to five attempts are made. The loop leaves early on success or on a
                // successful resend; after a failure or a caught exception it tries again.
                for (int j = 0; j < 5; j++)
                {
                    try
                    {
                        global::Top.Api.Response.ItemQuantityUpdateResponse rs_Invy = TaobaoClient.Instance.SyncClient.ItemQuantityUpdateExecute(req_Invy, MIBERASetting.UNION_MALL_NAME, "", "", "", "");

                        // Every failed attempt logs the platform error and writes an F inventory
                        // row with the quantity actually sent. The Contains check adds each
                        // sub-error to errmsg only once across the attempts.
                        if (rs_Invy.IsError)
                        {
                            Log("Taobao SkuUpdate error msg:" + rs_Invy.ErrMsg + "; error code: " + rs_Invy.ErrCode, "F");
                            if (rs_Invy.SubErrMsg != null && !errmsg.Contains(rs_Invy.SubErrMsg))
                                errmsg += OuterID + " SkuUpdate " + rs_Invy.SubErrMsg + " ";
                            UMProductBLL.Instance.SaveInvyLog(MIBERASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", "Taobao SkuUpdate error msg:" + rs_Invy.ErrMsg + "; error code: " + rs_Invy.ErrCode);

                            // With mailing enabled, three known sub-errors are neither resent nor
                            // mailed. Three others get one immediate resend through TaobaoAPI's
                            // client with a session read by mall id. Any other sub-error is mailed
                            // unless it is one of the two activity-period stock locks.
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                if (!rs_Invy.SubErrMsg.Contains("无对应产品") && !rs_Invy.SubErrMsg.Contains("宝贝销售属性出错") && !rs_Invy.SubErrMsg.Contains("上架的数量必须大于0"))
                                {
                                    if (rs_Invy.SubErrMsg.Contains("未授权发布此类目的商品") || rs_Invy.SubErrMsg.Contains("API调用远程连接错误") || rs_Invy.SubErrMsg.Contains("系统错误，请稍后再试"))
                                    {
                                        //重抓
                                        rs_Invy = TaobaoAPI.Instance.TopClient.Execute(req_Invy, TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));
                                        // A resend that succeeds logs a Y row and ends the loop
                                        // with true. A resend that fails falls through to the next
                                        // regular attempt.
                                        if (!rs_Invy.IsError)
                                        {
                                            UMProductBLL.Instance.SaveInvyLog(MIBERASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "Y", "");
                                            flag = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (!rs_Invy.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") && !rs_Invy.SubErrMsg.Contains("在活动期间禁止减少库存"))
                                        {
                                            // The HTML report carries the item id, the outer id,
                                            // the quantity sent, and the process user and machine
                                            // name. It goes to the F, T and C recipients from
                                            // Tools.GetEmailRole.
                                            StringBuilder content2 = new StringBuilder();
                                            content2.AppendLine("<span>MIBERA 运行更新库存ItemQuantityUpdateRequest时出错:");
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("出错信息:" + rs_Invy.SubErrMsg);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("详细参数: ");
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("商品Iid= " + req_Invy.NumIid);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("商品OuterId= " + req_Invy.OuterId);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("商品库存： " + req_Invy.Quantity);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("操作人:" + System.Environment.UserName);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("操作机号:" + System.Environment.MachineName);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("</span>");
                                            ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemSkuUpdateResponse时出错", content2.ToString());
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // On success a Y row is logged with the reduced quantity, and the
                            // method returns true.
                            UMProductBLL.Instance.SaveInvyLog(MIBERASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "Y", "");
                            flag = true;
                            break;
                        }
                        i = i + 1;
                        if (i > 5)
                        {
                            UMProductBLL.Instance.SaveInvyLog(MIBERASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", rs_Invy.SubErrMsg + "   " + rs_Invy.SubErrCode);
                            break;
                        }

                    }
                    catch (Exception ex)
                    {
                        // An exception's message is added to errmsg once, logged, and stored as an
                        // F row; the loop then goes on to the next attempt.
                        if (!errmsg.Contains(ex.Message))
                            errmsg += ex.Message + " ";
                        Log(OuterID + ex.Message, "F");

                        UMProductBLL.Instance.SaveInvyLog(MIBERASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", ex.Message);

                        // When the platform's exception message rejects a zero quantity for an
                        // on-sale item, the item is delisted. The remaining attempts still run.
                        if (ex.Message == "isv.item-update-service-error:FORBIDDEN_QUANTITY_ZERO_ERROR:上架的数量必须大于0")
                        {

                            itemDelisting(IID, OuterID, ref errmsg);
                        }
                    }
                    #endregion
                }
            }

            return flag;
        }

        /// <summary>
        /// 跟新单个商品的库存
        /// </summary>
        public bool SkuQuantityUpdate(long IID, string OuterID, long Quantity, Guid TimeStamp, ref string errmsg, int Type = 1)
        {
            #region 更新商品库存


            // Works like SkuUpdate but sends through TaobaoAPI's TopClient. When Type is 1, it
            // first subtracts the withheld quantity; any other Type sends Quantity as given. An
            // empty or null OuterID sends nothing and returns false. Unlike SkuUpdate, any
            // exception during the sends ends the method at once with false instead of retrying.
            bool flag = false;
            #region 获取商品已分销库存
            int withHoldQuantity = 0;
            if (Type == 1)
            {
                SkusCustomGetRequest req = new SkusCustomGetRequest();
                req.OuterId = OuterID;
                req.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
                // A failed or throwing lookup sends nothing and returns false. A lookup that
                // returns no SKU list leaves Quantity unchanged.
                SkusCustomGetResponse res;
                try
                {
                    res = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));
                }
                catch (Exception)
                {
                    return false;
                }
                if (res.IsError)
                    return false;
                // The loop stops at the first SKU whose outer id matches, so at most one withheld
                // count is subtracted. For example, Quantity 6 with 2 withheld sends 4, and 6 with
                // 9 withheld sends 0.
                foreach (Sku item in res.Skus ?? new List<Sku>())
                {
                    if (item.OuterId == OuterID)
                    {
                        withHoldQuantity = int.Parse(item.WithHoldQuantity.ToString());
                        Quantity = Quantity - withHoldQuantity;
                        if (Quantity < 0)
                        {
                            Quantity = 0;
                        }
                        break;
                    }
                }
            }
            #endregion
            ItemQuantityUpdateRequest req_Invy = new ItemQuantityUpdateRequest();
            req_Invy.NumIid = IID;
            req_Invy.Quantity = Quantity;
            req_Invy.OuterId = OuterID;
            int i = 0;
            if (OuterID != string.Empty && OuterID != null)
            {

                for (int j = 0; j < 5; j++)
                {
                    try
                    {
                        // Every attempt reads the session afresh through GetSessoinBySQL for this
                        // mall id.
                        global::Top.Api.Response.ItemQuantityUpdateResponse rs_Invy = TaobaoAPI.Instance.TopClient.Execute(req_Invy, TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));

                        if (rs_Invy.IsError)
                        {
                            // A sku-not-found error counts as done, and the method returns true.
                            // With a positive Quantity, the item is first rebuilt through
                            // TmallItemUpdate so the SKU can exist next time.
                            if (rs_Invy.SubErrMsg.Contains("传入的sku的属性找不到对应的sku记录"))
                            {
                                if (Quantity > 0)
                                {
                                    TmallItemUpdate(OuterID, ref errmsg);
                                }
                                flag = true;
                                break;
                            }
                            Log("Taobao SkuUpdate error msg:" + rs_Invy.SubErrMsg + "; error code: " + rs_Invy.SubErrCode, "F");
                            // When the sub-error fields are null, the log row falls back to ErrMsg
                            // and ErrCode.
                            UMProductBLL.Instance.SaveInvyLog(MIBERASetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", "Taobao SkuUpdate error msg:" + (rs_Invy.SubErrMsg ?? rs_Invy.ErrMsg) + "; error code: " + (rs_Invy.SubErrCode ?? rs_Invy.ErrCode));
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {

                                if (!rs_Invy.SubErrMsg.Contains("无对应产品") && !rs_Invy.SubErrMsg.Contains("宝贝销售属性出错") && !rs_Invy.SubErrMsg.Contains("上架的数量必须大于0"))
                                {
                                    // Unlike SkuUpdate, the resend here uses the same TopClient
                                    // call as a regular attempt.
                                    if (rs_Invy.SubErrMsg.Contains("未授权发布此类目的商品") || rs_Invy.SubErrMsg.Contains("API调用远程连接错误") || rs_Invy.SubErrMsg.Contains("系统错误，请稍后再试"))
                                    {
                                        //重抓
                                        rs_Invy = TaobaoAPI.Instance.TopClient.Execute(req_Invy, TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));
                                        if (!rs_Invy.IsError)
                                        {
                                            UMProductBLL.Instance.SaveInvyLog(MIBERASetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                                            Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                                            // A successful resend logs a Y row and the sent
                                            // values, then leaves the loop.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (!rs_Invy.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") && !rs_Invy.SubErrMsg.Contains("在活动期间禁止减少库存"))
                                        {
                                            StringBuilder content2 = new StringBuilder();
                                            content2.AppendLine("<span>MIBERA 运行更新库存ItemQuantityUpdateRequest时出错:");
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("出错信息:" + rs_Invy.SubErrMsg);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("详细参数: ");
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("商品Iid= " + req_Invy.NumIid);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("商品OuterId= " + req_Invy.OuterId);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("商品库存： " + req_Invy.Quantity);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("操作人:" + System.Environment.UserName);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("操作机号:" + System.Environment.MachineName);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("</span>");
                                            ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemSkuUpdateResponse时出错", content2.ToString());
                                            // errmsg is overwritten with the mailed HTML, not
                                            // appended to as in SkuUpdate.
                                            errmsg = content2.ToString();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // On success a Y row and the outer id, quantity and timestamp are
                            // logged, and the method returns true.
                            UMProductBLL.Instance.SaveInvyLog(MIBERASetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                            Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                            flag = true;
                            break;
                        }
                        i = i + 1;
                        if (i > 5)
                        {
                            UMProductBLL.Instance.SaveInvyLog(MIBERASetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", rs_Invy.SubErrMsg + "   " + rs_Invy.SubErrCode);
                            flag = false;
                            break;
                        }

                    }
                    catch (Exception)
                    {
                        // An exception ends the loop with false and writes no inventory row.
                        flag = false;
                        break;
                    }
                    #endregion
                }
            }
            return flag;
        }
        public bool SkuQuantityUpdate2(long IID, string OuterID, long Quantity, Guid TimeStamp, ref string errmsg, string styleID, int Type = 2)
        {
            #region 更新商品库存


            // Sends Quantity unchanged, with the request's Type set from the parameter. No
            // withheld lookup is made and no inventory rows are written. Only Type 2 with a
            // non-empty OuterID reaches the platform; any other call returns false. Success and
            // the sku-not-found error both return true.
            bool flag = false;

            ItemQuantityUpdateRequest req_Invy = new ItemQuantityUpdateRequest();
            req_Invy.NumIid = IID;
            req_Invy.Quantity = Quantity;
            req_Invy.OuterId = OuterID;
            req_Invy.Type = Type;
            int i = 0;
            if (OuterID != string.Empty && OuterID != null && Type == 2)
            {

                for (int j = 0; j < 5; j++)
                {
                    try
                    {
                        // Attempts go through the sync client's ItemQuantityUpdateExecute2 under
                        // the MIBERA mall name.
                        var rs_Invy = TaobaoClient.Instance.SyncClient.ItemQuantityUpdateExecute2(req_Invy, MIBERASetting.UNION_MALL_NAME);

                        if (rs_Invy.IsError)
                        {
                            if (rs_Invy.SubErrMsg.Contains("传入的sku的属性找不到对应的sku记录"))
                            {
                                flag = true;
                                break;
                            }
                            Log("Taobao SkuUpdate error msg:" + rs_Invy.SubErrMsg + "; error code: " + rs_Invy.SubErrCode, "F");
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {

                                if (!rs_Invy.SubErrMsg.Contains("无对应产品") && !rs_Invy.SubErrMsg.Contains("宝贝销售属性出错") && !rs_Invy.SubErrMsg.Contains("上架的数量必须大于0"))
                                {
                                    if (rs_Invy.SubErrMsg.Contains("未授权发布此类目的商品") || rs_Invy.SubErrMsg.Contains("API调用远程连接错误") || rs_Invy.SubErrMsg.Contains("系统错误，请稍后再试"))
                                    {
                                        //重抓
                                        rs_Invy = TBBSXAPI.Instance.TopClient.Execute(req_Invy, TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));
                                        // The resend goes through TBBSXAPI's client, and a success
                                        // there only leaves the loop.
                                        if (!rs_Invy.IsError)
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Besides the two activity locks, one item-update
                                        // sub-error code is kept out of mail. Both sides are
                                        // upper-cased, so letter case does not matter in the
                                        // comparison.
                                        if (!rs_Invy.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") && !rs_Invy.SubErrMsg.Contains("在活动期间禁止减少库存") && rs_Invy.SubErrCode.ToUpper()!="isv.item-quantity-item-update-service-error-tmall".ToUpper())
                                        {
                                            StringBuilder content2 = new StringBuilder();
                                            content2.AppendLine("<span>淘宝BSX 运行更新库存ItemQuantityUpdateRequest时出错:");
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("出错信息:" + rs_Invy.SubErrMsg);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("详细参数: ");
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("商品Iid= " + req_Invy.NumIid);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("商品OuterId= " + req_Invy.OuterId);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("商品库存： " + req_Invy.Quantity);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("操作人:" + System.Environment.UserName);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("操作机号:" + System.Environment.MachineName);
                                            content2.AppendLine("</br>");
                                            content2.AppendLine("</span>");
                                            ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "淘宝BSX 运行ItemSkuUpdateResponse时出错", content2.ToString());
                                            // As in SkuQuantityUpdate, errmsg is replaced by the
                                            // mailed HTML.
                                            errmsg = content2.ToString();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            flag = true;
                            break;
                        }
                        i = i + 1;
                        if (i > 5)
                        {
                            flag = false;
                            break;
                        }

                    }
                    catch (Exception ex)
                    {
                        // An exception is logged with the outer id, and the method returns false
                        // without retrying.
                        flag = false;
                        Log(OuterID + ex.Message, "F");
                        break;
                    }
                    #endregion
                }
            }
            return flag;
        }
        /// <summary>
        /// Runs the on-sale pass, then the warehouse pass, each in its own try so that a failure in
        /// the first does not stop the second. Both passes share errmsg through ref.
        /// </summary>
        public string UpdateInvy_All(ref string errmsg)
        {
            string strErr = string.Empty;
            try
            {
                UpdateOnsaleInvy(ref errmsg);
                // On success the text is assigned, not appended, so a later success message
                // follows it directly.
                strErr = "更新在售款式库存成功";
            }
            catch (Exception e)
            {

                // If the first pass throws, the result starts with its exception message and the
                // second pass's text is appended after it.
                strErr += e.Message;
                Log(strErr, "F");
            }
            try
            {
                UpdateDelistingInvy(ref errmsg);
                strErr += "更新仓库库存成功";
            }
            catch (Exception e)
            {
                strErr += e.Message;
                Log(strErr, "F");
            }
            return strErr;
        }
        private void UpdateOnsaleInvy(ref string errmsg)
        {
            // A null list or an exception from GetOnSaleItems leaves this method and is caught by
            // UpdateInvy_All.
            List<Item> items = GetOnSaleItems(ref errmsg);
            foreach (Item item in items)
            {
                // Listings whose outer id is exactly Y are passed over. An exception for one style
                // is swallowed, so the remaining styles still run.
                if (item.OuterId != "Y")
                {
                    try
                    {
                        updateSkuInvyNew(item.OuterId, ref errmsg);
                    }
                    catch { continue; }
                }
            }
        }
        /// <summary>
        /// 接口库存更新所有商品库存
        /// </summary>
        public void UpdateDelistingInvy(ref string errmsg)
        {
            List<Item> items = GetInventoryItems(ref errmsg);
            items.Clear();
            foreach (Item item in items)
            {
                // Uses the same per-listing pattern as UpdateOnsaleInvy: outer id Y is skipped,
                // and an exception for one style does not stop the others.
                if (item.OuterId != "Y")
                {
                    try
                    {
                        updateSkuInvyNew(item.OuterId, ref errmsg);
                    }
                    catch { continue; }
                }
            }
        }

        /// <summary>
        /// Reconciles one style's listings with online stock using batched pushes. ivyType is
        /// passed through to SkusUpdate as the request type. Unlike updateSkuInvy, the style id is
        /// not truncated, and an empty id or a null search result is only logged.
        /// </summary>
        public void updateSkuInvyNew(string styleID, ref string errmsg,int ivyType=1)
        {
            List<global::Top.Api.Domain.Item> items = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)//如果在淘宝存在
                {
                    foreach (Item item in items)
                    {
                        List<Top.Api.Domain.Sku> listSku = item.Skus;
                        List<Top.Api.Domain.Sku> listZeorSku = new List<Top.Api.Domain.Sku>();
                        List<Top.Api.Domain.Sku> listUpdateSku = new List<Top.Api.Domain.Sku>();
                        List<UmSkun> listNewSku = new List<UmSkun>();
                        long IID = item.NumIid;
                        // A style flagged Delisting is delisted unless it is already in instock,
                        // and the break skips any further listings of the style.
                        if (UnionMallBll.UMProductBLL.Instance.GetStyle_Specialproperty(MIBERASetting.UNION_MALL_ID, styleID, "Delisting") && item.ApproveStatus != "instock")
                        {
                            itemDelisting(item.NumIid, styleID, ref errmsg);
                            break;
                        }
                        string ApproveStatus = item.ApproveStatus;
                        //获取线上库存
                        List<UnionMallBll.UmSkun> UmSkun = UMProductBLL.Instance.GetStyleWSInvy(styleID, MIBERASetting.UNION_MALL_ID, 3);
                        if (UmSkun.Count > 0 ||UmSkun.Count==0)
                        {
                            // Listing SKUs fall into two groups. Matched ones take their online
                            // Onhand and go to listUpdateSku; unmatched ones go to listZeorSku.
                            // IsExist is true here when no online row matched, the opposite of its
                            // meaning in updateSkuInvy.
                            foreach (Top.Api.Domain.Sku sku in listSku)
                            {
                                bool IsExist = true;
                       
                                foreach (UmSkun u in UmSkun)
                                {
                                    if (sku.OuterId == u.SkunID)//找到匹配的颜色尺码
                                    {
                                        sku.Quantity = u.Onhand;//更新为线上库存
                                        listUpdateSku.Add(sku);
                                        IsExist = false;
                                        break;
                                    }
                                }
                                if (IsExist)//淘宝有 线上无
                                {
                                    listZeorSku.Add(sku);
                                  
                                }
                            }
                            // Online rows with no listing SKU are collected in listNewSku: sizes
                            // or colours that the listing does not have yet.
                            foreach (UmSkun u in UmSkun)//不存在颜色尺码的资料
                            {
                                bool IsExist = true;
                                 foreach (Top.Api.Domain.Sku sku in listSku)
                                {
                                    if (sku.OuterId == u.SkunID)
                                    {
                                        IsExist = false;
                                        break;
                                    }
                                }
                                if (IsExist)
                                {
                                    listNewSku.Add(u);
                                }
                            }

                            // When GetStatBytaobao11 is false, a listing whose SKU set differs
                            // from the online set in either direction is rebuilt through
                            // TmallItemUpdate, and gets no quantity push here.
                            if (!UMProductBLL.Instance.GetStatBytaobao11(styleID))
                            {
                                if (listNewSku.Count > 0 || listZeorSku.Count > 0)
                                {
                                    TmallItemUpdate(item.OuterId, ref errmsg);
                                }
                                else {
                                    if (listUpdateSku.Count > 0)
                                    {
                                        string skuValue = string.Empty;
                                        for (int i = 0; i < listUpdateSku.Count; i++)
                                        {
                                            string skuok = listUpdateSku[i].OuterId;
                                            int skuSubInvy = GetSkuWithholdQty(skuok);

                                            // The pushed quantity is the online Onhand minus the
                                            // SKU's withheld count, floored at 0. For example, 8
                                            // with 3 withheld sends 5; 2 with 5 withheld sends 0.
                                            string UmSkuQty = (listUpdateSku[i].Quantity - skuSubInvy < 0 ? 0 : listUpdateSku[i].Quantity - skuSubInvy).ToString();

                                            // Pairs are sent in batches of 19. With 45 SKUs, pairs
                                            // 0 to 18 go out when i reaches 19, pairs 19 to 37 at
                                            // i 38, and pairs 38 to 44 at the last index.
                                            if (i % 19 == 0 && i != 0)
                                            {
                                                SkusUpdate(IID, ivyType, skuValue);

                                                skuValue = skuok + ":" + UmSkuQty + ";";
                                                Log(skuValue);
                                            }
                                            else
                                            {
                                                skuValue += skuok + ":" + UmSkuQty + ";";
                                            }

                                            // The last index always flushes. When that index is
                                            // itself a multiple of 19, the batch holds just its
                                            // own pair.
                                            if (i == listUpdateSku.Count - 1)
                                            {
                                                SkusUpdate(IID, ivyType,  skuValue);
                                                Log(skuValue);
                                            }
                                        }
                                        if (listZeorSku.Count > 0)
                                        {
                                            skuValue = string.Empty;
                                            for (int i = 0; i < listZeorSku.Count; i++)
                                            {

                                                string skuok = listZeorSku[i].OuterId;
                                                string UmSkuQty = "0";

                                                if (i % 19 == 0 && i != 0)
                                                {
                                                    SkusUpdate(IID, ivyType, skuValue);
                                                    Log(skuValue);

                                                    skuValue = skuok + ":" + UmSkuQty + ";";
                                                }
                                                else
                                                {
                                                    skuValue += skuok + ":" + UmSkuQty + ";";
                                                }

                                                if (i == listZeorSku.Count - 1)
                                                {
                                                    SkusUpdate(IID, ivyType, skuValue);
                                                    Log(skuValue);
                                                }
                                            }

                                        }

                                        // An instock listing is put on sale with quantity 10 after
                                        // the push. The count block further down may call
                                        // ItemListing again with the summed Onhand.
                                        if (ApproveStatus == "instock") ItemListing(IID, 10, styleID, ref errmsg);
                                    }
                                    else if (listZeorSku.Count > 0)
                                    {
                                        itemDelisting(IID, styleID, ref errmsg);
                                    }
                                }
                            }
                            else {

                                // When GetStatBytaobao11 is true, matched SKUs are pushed in the
                                // same 19-pair batches with the online Onhand as is, without the
                                // withheld lookup. A SKU mismatch does not trigger a rebuild here.
                                string skuValue = string.Empty;
                                if (listUpdateSku.Count > 0)
                                {
                                    for (int i = 0; i < listUpdateSku.Count; i++)
                                    {
                                        string skuok = listUpdateSku[i].OuterId;
                                        string UmSkuQty = listUpdateSku[i].Quantity.ToString();
                                      
                                        if (i % 19 == 0 && i != 0)
                                        {
                                            SkusUpdate(IID, ivyType,  skuValue);

                                            skuValue = skuok + ":" + UmSkuQty + ";";
                                            Log(skuValue);
                                        }
                                        else
                                        {
                                            skuValue += skuok + ":" + UmSkuQty + ";";
                                        }

                                        if (i == listUpdateSku.Count - 1)
                                        {
                                            SkusUpdate(IID, ivyType, skuValue);
                                            Log(skuValue);
                                        }
                                    }
                                }
                                // Listing-only SKUs are sent as 0 in the same batches. The item is
                                // delisted when isFlg holds, which is SkusUpdate's result for the
                                // last batch sent.
                                if (listZeorSku.Count > 0)//淘宝有 线上无
                                {
                                    bool isFlg = false;
                                    skuValue = string.Empty;
                                    for (int i = 0; i < listZeorSku.Count; i++)
                                    {
                                        string skuok = listZeorSku[i].OuterId;
                                        string UmSkuQty = "0";
                                      
                                        if (i % 19 == 0 && i != 0)
                                        {
                                            isFlg=SkusUpdate(IID, ivyType, skuValue);
                                            Log(skuValue);

                                            skuValue = skuok + ":" + UmSkuQty + ";";
                                        }
                                        else
                                        {
                                            skuValue += skuok + ":" + UmSkuQty + ";";
                                        }

                                        if (i == listZeorSku.Count - 1)
                                        {
                                            isFlg = SkusUpdate(IID, ivyType, skuValue);
                                            Log(skuValue);
                                        }
                                    }
                                    if (isFlg)
                                    {
                                        itemDelisting(IID, styleID, ref errmsg);
                                    }
                                }

                            }
                            #region  count
                            // An instock listing is relisted with the sum of Onhand over all
                            // online rows, matched or not. If that sum is 0, nothing is listed
                            // here.
                            if (ApproveStatus == "instock")
                            {
                                int Qty = 0;
                                foreach (UmSkun u in UmSkun)
                                {
                                    Qty += (int)u.Onhand;
                                }
                                if (Qty > 0)
                                {
                                    ItemListing(IID, Qty, styleID, ref errmsg);
                                }
                            }
                            #endregion

                            // Every online row is logged as Y with its own timestamp, whatever the
                            // pushes returned. Only after that are the style's onhand movements on
                            // this channel cancelled through the SDK.
                            foreach (UmSkun u in UmSkun)
                            {
                                UnionMallBll.UMProductBLL.Instance.SaveInvyLog(MIBERASetting.UNION_MALL_CHANNELID, u.SkunID, u.TimeStamp, int.Parse(u.Onhand.ToString()), "Y", "");
                            }
                       
                            TSDK.UMSDKClient.CancelOnhandMovementByStyle(MIBERASetting.UNION_MALL_CHANNELID, styleID);

                        }
                        else
                        {
                            if (ApproveStatus == "onsale") 
                            itemDelisting(IID, styleID, ref errmsg);
                        }
                    }
                }
                else
                {
                    // No listing matched the style, so ItemAdd creates it, with true passed
                    // through.
                    ItemAdd(styleID, true, ref errmsg);
                }
            }
            else
            {
                // An empty styleID or a null search result is only logged here, whereas
                // updateSkuInvy attempts an add in that case.
                Log(styleID + "在" + MIBERASetting.UNION_MALL_NAME + "更新库存Error", "F");
            }
        }

        /// <summary>
        /// Sends one batch to the platform's multi-SKU quantity update. parameter is the
        /// outer-id:quantity; string built by updateSkuInvyNew, and type comes from its ivyType.
        /// </summary>
        public bool SkusUpdate(long IID, long type, string parameter)
        {
            bool flag = false;

            SkusQuantityUpdateRequest req = new SkusQuantityUpdateRequest();
            req.NumIid = IID;
            req.Type = type;
            req.OuteridQuantities = parameter;
            var rs = TaobaoClient.Instance.SyncClient.SkusQuantityUpdateExecute2(req, MIBERASetting.UNION_MALL_NAME);

            // flag takes IsError, so the method returns true when the platform reports an error
            // and false when the update went through. The parameter is logged in both cases.
            flag = rs.IsError;
            Log(parameter);

            return flag;
        }
    }
}
