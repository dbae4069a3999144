using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Top.Api.Request;
using Top.Api.Domain;
using Top.Api.Response;
using UnionMallBll;
using System.Configuration;

namespace UnionMallSync.TBC2CLAZADA
{
    public partial class TBC2CLAZADAProduct : Handler, ISyncProduct
    {

        /// <summary>
        /// 获取Union的现有存在Sku的数量并更新Taobao's Sku Vender数量
        /// 预留的方法 比如在接收新货的通知 可以及时的更新天猫的库存
        /// </summary>
        public void UpdateSkuQuantity2(string skunID,ref string errmsg)
        {
            //skunID 有可能需要做分色转换，如果需要对应fakeStyle和fakeColor，这里需要再做下处理。
            string styleID = skunID.Substring(0, 11);
            string SplitStyle = string.Empty;
            string SourceStyle = string.Empty;//该值不一定代表真正的款号
            string FakeStyle = string.Empty;//该值可能为空白字符串
            string Final_Style = string.Empty;//该值一定为真实款号
            
            // Looks up split-style data for the 11-character style prefix taken above, so skunID
            // needs at least 11 characters; when split data exists, the color test below also
            // needs 13 and the rebuilt id needs 15. A null result means the style is not split,
            // and the prefix itself becomes the source style.
            IDictionary Splits = UMProductBLL.Instance.GetSplitStyleProperty(TBC2CLAZADASetting.UNION_MALL_ID, styleID);
            if (Splits != null)
            {
                SplitStyle = styleID;
                SourceStyle = (string)Splits["sourcestyle"];
                // The fake style is trimmed, so a value made only of spaces counts as empty where
                // FakeStyle is tested below.
                FakeStyle = ((string)Splits["fakestyle"]).Trim();

                // Each SplitColr ties a split style and two-character color to a source style and
                // color, with an optional fake style and fake color.
                List<SplitColr> lstClr = (List<SplitColr>)Splits["colors"];
                foreach (SplitColr itemColor in lstClr)
                {
                    // Characters 0 to 10 of skunID are compared as the style and characters 11 to
                    // 12 as the color; the first entry matching both rewrites skunID, and the
                    // break leaves later entries unchecked.
                    if (itemColor.SplitStyle == skunID.Substring(0, 11) && itemColor.SplitColor == skunID.Substring(11, 2))
                    {
                        // With an empty FakeStyle the id becomes SourceStyle + SourceColor + the
                        // two characters at positions 13 to 14; otherwise FakeStyle + FakeColor +
                        // those same two characters. The fake color is used only when the fake
                        // style is non-empty. For example, a 15-character id whose entry has no
                        // fake style keeps its last two characters and takes the entry's source
                        // style and source color in front of them.
                        skunID = (string.IsNullOrEmpty(itemColor.FakeStyle) ? itemColor.SourceStyle : itemColor.FakeStyle)
                            + (string.IsNullOrEmpty(itemColor.FakeStyle) ? itemColor.SourceColor : itemColor.FakeColor)
                            + skunID.Substring(13, 2);
                        break;
                    }
                }
            }
            else
                SourceStyle = styleID;

            Final_Style = string.IsNullOrEmpty(FakeStyle) ? SourceStyle : FakeStyle;

            // The Taobao search uses the unrewritten 11-character prefix, while the SKU matching
            // further down compares against the rewritten skunID.
            List<Item> listItem = this.GetSearchItem(styleID, ref errmsg);

            // styleID is an 11-character prefix here and never empty, so the else branch below is
            // reached when the search returned null; an empty but non-null list takes the
            // InsertUnexeh branch instead.
            if (!string.IsNullOrEmpty(styleID) && listItem != null)
            {
                if (listItem.Count > 0)
                {
                    foreach (var item in listItem)
                    {
                        // styleID is replaced by the item's OuterId, so the delisting check and
                        // the warehouse stock lookup below use the Taobao-side code.
                        styleID = item.OuterId;
                        List<Sku> listSku = item.Skus;
                        long iid = item.NumIid;
                        //是否是特价商品，如果是，Check是否还是特价状态，如果不是删除
                        if ((UMProductBLL.Instance.GetStyle_Specialproperty(TBC2CLAZADASetting.UNION_MALL_ID, styleID, "Delisting")) && item.ApproveStatus != "instock")
                        {
                            // Breaking here stops processing of every remaining item in the list,
                            // not only this one.
                            this.itemDelisting(item.NumIid, styleID, ref errmsg);
                            break;
                        }

                        //itemStatus onsale or instock
                        string itemStatus = item.ApproveStatus;

                        // Returns the warehouse SKUs for the style; each UmSkun carries the
                        // SkunID, Onhand, TimeStamp, Status and AllowIn values read in this file.
                        List<UmSkun> lsSkun = UMProductBLL.Instance.GetStyleWSInvy(styleID, TBC2CLAZADASetting.UNION_MALL_ID, 3);
                        if (lsSkun.Count > 0)
                        {
                            bool isFind = false;
                            foreach (UmSkun skunOnhand in lsSkun)
                            {
                                string oldInvy = "";
                                string newInvy = "";
                                // Only the warehouse SKU whose id equals the possibly rewritten
                                // skunID is processed, and the break after it ends the search
                                // whether or not a Taobao SKU matched.
                                if (skunOnhand.SkunID == skunID)
                                {
                                    long newqty = skunOnhand.Onhand;

                                    //更新库存
                                    foreach (Sku sku in item.Skus)
                                    {
                                        if (sku.OuterId == skunID)
                                        {
                                            oldInvy = sku.Quantity.ToString();
                                            newInvy = newqty.ToString();
                                            // newqty becomes the difference between warehouse and
                                            // Taobao stock: on-hand 8 against a Taobao quantity of
                                            // 5 gives 3, and on-hand 2 against 5 gives -3.
                                            newqty -= sku.Quantity;
                                            // errmsg is cleared so the record written below
                                            // carries only the outcome of this one update.
                                            errmsg = "";
                                            //如果新数量不等于原有的数量 则执行更新动作
                                            if (newqty != 0)
                                            {
                                                // The difference, not the on-hand count, is sent
                                                // with Type 2; when the two counts already agree
                                                // nothing is sent and nothing is recorded.
                                                this.SkuQuantityUpdate2(iid, skunID, newqty, skunOnhand.TimeStamp, ref errmsg, 2);
                                                // Records the old Taobao quantity, the new on-hand
                                                // quantity, the sent difference and whatever errmsg
                                                // the update left. The return value of
                                                // SkuQuantityUpdate2 is not read, so errmsg is the
                                                // only failure signal kept here.
                                                UMProductBLL.Instance.saveSkuInvyUpdate(TBC2CLAZADASetting.UNION_MALL_CHANNEL, skunID, oldInvy, newInvy, newqty.ToString(), errmsg, skunOnhand.TimeStamp.ToString());
                                            }

                                            isFind = true;
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // An empty search result is recorded through InsertUnexeh under the Product
                    // and UpdateOnhand keys for the 11-character style.
                    Tools.Instance.InsertUnexeh(TBC2CLAZADASetting.UNION_MALL_ID, "Product", "UpdateOnhand", styleID.Substring(0, 11));
                }
            }
            else
            {
                // The log line carries the 11-character style and the F flag passed to Log.
                Log(styleID + "在" + TBC2CLAZADASetting.UNION_MALL_NAME + "更新库存Error","F");
            }
        }

        /// <summary>
        /// Sets one SKU's quantity by OuterID. With Type 1, the default, the quantity is first
        /// reduced by the withheld quantity that a SKU query returns; any other Type skips that
        /// query and sends Quantity as given. Type is not placed on the request, so it only decides
        /// this adjustment. Outcomes are written with SaveInvyLog under TimeStamp.
        /// </summary>
        public bool SkuQuantityUpdate(long IID, string OuterID, long Quantity, Guid TimeStamp, ref string errmsg, int Type = 1)
        {
            bool res = false;
            int allot_qty = 0;
            if (Type == 1)
            {
                SkusCustomGetRequest skucustomreq = new SkusCustomGetRequest();
                skucustomreq.OuterId = OuterID;
                // with_hold_quantity is the field the loop below subtracts from Quantity.
                skucustomreq.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
                // A failed or throwing query sends nothing and returns false.
                SkusCustomGetResponse skucustomresp;
                try
                {
                    skucustomresp = TaobaoAPI.Instance.TopClient.Execute(skucustomreq, TBC2CLAZADASetting.TOP_SESSION);
                }
                catch (Exception)
                {
                    return false;
                }
                if (skucustomresp.IsError)
                    return false;
                // A null Skus list is treated as empty. Only the first SKU with the same OuterId
                // adjusts Quantity; with no match, Quantity passes through unchanged.
                foreach (var sku in skucustomresp.Skus ?? new List<Sku>())
                {
                    if (sku.OuterId == OuterID)
                    {
                        allot_qty = int.Parse(sku.WithHoldQuantity.ToString());
                        // Example: Quantity 10 with 3 withheld sends 7; with 12 withheld the
                        // result -2 is clamped to 0, so a negative quantity is never sent.
                        Quantity = Quantity - allot_qty;
                        if (Quantity < 0)
                        {
                            Quantity = 0;
                        }
                        break;
                    }
                }
            }
            // The adjusted Quantity is fixed into the request here, so every attempt below sends
            // the same values.
            ItemQuantityUpdateRequest req = new ItemQuantityUpdateRequest();
            req.NumIid = IID;
            req.Quantity = Quantity;
            req.OuterId = OuterID;
            int temp = 0;
            // A null or empty OuterID sends no update and returns false; with Type 1 the SKU query
            // above has already run by then.
            if (OuterID != string.Empty && OuterID != null)
            {
                // Up to five attempts. An error not handled below falls through to the next
                // attempt with the same request, while success, the missing-SKU case, a successful
                // resend and any exception end the loop.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        ItemQuantityUpdateResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TBC2CLAZADASetting.TOP_SESSION);
                        if (response.IsError)
                        {
                            // A missing SKU record is answered by calling AddSkuInExistsItem for
                            // the item when Quantity is positive, and is reported as success
                            // without another update attempt; with Quantity 0 nothing is added.
                            if (response.SubErrMsg.Contains("传入的sku的属性找不到对应的sku记录"))
                            {
                                if (Quantity > 0)
                                {
                                    AddSkuInExistsItem(IID, ref errmsg);
                                }
                                res = true;
                                break;
                            }
                            Log("Taobao SkuUpdate error msg:" + response.SubErrMsg + "; error code: " + response.SubErrCode, "F");
                            // The stored reason uses ErrMsg and ErrCode in place of SubErrMsg and
                            // SubErrCode when those are null.
                            UMProductBLL.Instance.SaveInvyLog(TBC2CLAZADASetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", "Taobao SkuUpdate error msg:" + (response.SubErrMsg==null? response.ErrMsg : response.SubErrMsg) + "; error code: " + (response.SubErrCode==null? response.ErrCode: response.SubErrCode));

                            // Mail handling runs only when the SendEmailStat app setting is
                            // exactly Y; otherwise the error is only logged and the loop moves to
                            // its next attempt.
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {   
                                
                                // Errors matching any of these three messages are neither resent
                                // here nor mailed, and the loop still makes its remaining
                                // attempts.
                                if (!response.SubErrMsg.Contains("无对应产品") && !response.SubErrMsg.Contains("宝贝销售属性出错") && !response.SubErrMsg.Contains("上架的数量必须大于0"))
                                {
                                    // For these three messages the request is sent once more at
                                    // once; a success writes flag Y and a log line and ends the
                                    // loop, and a repeated failure falls through to the next
                                    // attempt without mail.
                                    if ((response.SubErrMsg.Contains("未授权发布此类目的商品") || response.SubErrMsg.Contains("API调用远程连接错误")) || response.SubErrMsg.Contains("系统错误，请稍后再试"))
                                    {
                                        response = TaobaoAPI.Instance.TopClient.Execute(req, TBC2CLAZADASetting.TOP_SESSION);
                                        if (!response.IsError)
                                        {
                                            UMProductBLL.Instance.SaveInvyLog(TBC2CLAZADASetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                                            Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Errors in this list of activity-period and changed-stock
                                        // messages are not mailed; every other error is sent as
                                        // mail to the recipients GetEmailRole returns for F, T and
                                        // C.
                                        if (!response.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") && !response.SubErrMsg.Contains("在活动期间禁止减少库存") && !response.SubErrMsg.Contains("活动期间不允许修改") && !response.SubErrMsg.Contains("保存库存信息失败, 库存已经发生变化，请重新编辑"))
                                        {
                                            // The mail body is HTML fragments joined by
                                            // AppendLine, carrying the sub-error text, item id,
                                            // OuterId, quantity, user name and machine name.
                                            StringBuilder sb = new StringBuilder();
                                            sb.AppendLine("<span>" + "TBC2C 运行更新库存ItemQuantityUpdateRequest时出错:");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("出错信息:" + response.SubErrMsg);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("详细参数: ");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品Iid= " + req.NumIid);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品OuterId= " + req.OuterId);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品库存： " + req.Quantity);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作人:" + Environment.UserName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作机号:" + Environment.MachineName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</span>");
                                            this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemSkuUpdateResponse时出错", sb.ToString());
                                            // errmsg is overwritten rather than appended, so after
                                            // several attempts it holds only the last mailed body.
                                            errmsg = sb.ToString();
                                        }
                                    }
                                }
                            } 
                        }
                        else
                        {
                            // Success writes flag Y to the inventory log and a log line of
                            // OuterID|Quantity|TimeStamp, then returns true.
                            UMProductBLL.Instance.SaveInvyLog(TBC2CLAZADASetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                            Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                            res = true;
                            break;
                        }
                        temp++;
                        if (temp > 5)
                        {
                            UMProductBLL.Instance.SaveInvyLog(TBC2CLAZADASetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", response.SubErrMsg + "   " + response.SubErrCode);
                            res = false;
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception in an attempt ends the loop with false and no further
                        // attempts, and nothing is logged for it.
                        res = false; break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Sends Quantity unchanged, with no withheld-quantity query, and puts Type on the request;
        /// UpdateSkuQuantity2 calls it with a difference and Type 2. It follows the same attempt
        /// loop and error routing as SkuQuantityUpdate but writes no inventory log on success or
        /// failure, and its caller in this file reads errmsg rather than the return value.
        /// </summary>
        public bool SkuQuantityUpdate2(long IID, string OuterID, long Quantity, Guid TimeStamp, ref string errmsg, int Type = 2)
        {
            bool res = false;
            int allot_qty = 0;
            ItemQuantityUpdateRequest req = new ItemQuantityUpdateRequest();
            req.NumIid = IID;
            req.Quantity = Quantity;
            req.OuterId = OuterID;
            // Unlike SkuQuantityUpdate, the Type parameter is set on the request itself.
            req.Type = Type;
            int temp = 0;
            if (OuterID != string.Empty && OuterID != null)
            {
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        ItemQuantityUpdateResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TBC2CLAZADASetting.TOP_SESSION);
                        if (response.IsError)
                        {
                            // AddSkuInExistsItem runs only for a positive Quantity, which here may
                            // be a difference: a difference of -3 skips the add but still ends the
                            // loop.
                            if (response.SubErrMsg.Contains("传入的sku的属性找不到对应的sku记录"))
                            {
                                if (Quantity > 0)
                                {
                                    AddSkuInExistsItem(IID, ref errmsg);
                                }
                                res = true;
                                break;
                            }
                            Log("Taobao SkuUpdate error msg:" + response.SubErrMsg + "; error code: " + response.SubErrCode, "F");
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                if (!response.SubErrMsg.Contains("无对应产品") && !response.SubErrMsg.Contains("宝贝销售属性出错") && !response.SubErrMsg.Contains("上架的数量必须大于0"))
                                {
                                    if ((response.SubErrMsg.Contains("未授权发布此类目的商品") || response.SubErrMsg.Contains("API调用远程连接错误")) || response.SubErrMsg.Contains("系统错误，请稍后再试"))
                                    {
                                        // The single resend for these three messages ends the loop
                                        // on success without writing any log.
                                        response = TaobaoAPI.Instance.TopClient.Execute(req, TBC2CLAZADASetting.TOP_SESSION);
                                        if (!response.IsError)
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // This no-mail list holds only the three activity-period
                                        // messages, so the changed-stock message skipped in
                                        // SkuQuantityUpdate is mailed here.
                                        if (!response.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") && !response.SubErrMsg.Contains("在活动期间禁止减少库存") && !response.SubErrMsg.Contains("活动期间不允许修改"))
                                        {
                                            StringBuilder sb = new StringBuilder();
                                            sb.AppendLine("<span>" + "TBC2C 运行更新库存ItemQuantityUpdateRequest时出错:");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("出错信息:" + response.SubErrMsg);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("详细参数: ");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品Iid= " + req.NumIid);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品OuterId= " + req.OuterId);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品库存： " + req.Quantity);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作人:" + Environment.UserName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作机号:" + Environment.MachineName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</span>");
                                            this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemSkuUpdateResponse时出错", sb.ToString());
                                            errmsg = sb.ToString();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A successful update ends the loop without writing any log.
                            break;
                        }
                        temp++;
                        if (temp > 5)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        // An exception ends the loop at once, with no further attempt and no log.
                        res = false; break;
                    }
                }
            }
            return res;
        }


        /// <summary>
        /// Full stock sync for one style: finds its Taobao items, overwrites each Taobao SKU's
        /// quantity with the warehouse on-hand count, or 0 when the warehouse has no matching SKU,
        /// pushes each SKU through SkuUpdate, relists in-stock items and adds missing SKUs. On-sale
        /// items whose warehouse stock stays empty after a second look are delisted, and when
        /// Taobao has no item for the style, ItemAdd creates it.
        /// </summary>
        public void updateSkuInvy(string styleID,ref string errmsg)
        {
            // Ids longer than 11 characters are cut to the style prefix; shorter ones pass
            // unchanged, but both ItemAdd calls below take Substring(0, 11) and need at least 11
            // characters.
            if(styleID.Length>11) styleID = styleID.Substring(0, 11);

            //搜索天猫是否存在的此款货
            List<Item> listItem = this.GetSearchItem(styleID, ref errmsg);

            // A null list still counts as found-nothing when the search left
            // ITEM_NOT_FOUND_MESSAGE in errmsg; that case becomes an empty list and so reaches the
            // ItemAdd branch below.
            if (!string.IsNullOrEmpty(styleID) && (listItem != null || errmsg.Contains("ITEM_NOT_FOUND_MESSAGE")))
            {
                // errmsg is cleared so that it collects only messages produced by this run's
                // updates.
                errmsg = "";
                if (listItem == null) listItem = new List<Item>();

                if (listItem.Count > 0)
                {
                    foreach (var item in listItem)
                    {
                        styleID = item.OuterId;
                        List<Sku> listSku = item.Skus;
                        long iid = item.NumIid;
                        //是否是特价商品，如果是，Check是否还是特价状态，如果不是删除
                        if ((UMProductBLL.Instance.GetStyle_Specialproperty(TBC2CLAZADASetting.UNION_MALL_ID, styleID, "Delisting")) && item.ApproveStatus != "instock")
                        {
                            // As in UpdateSkuQuantity2, delisting ends processing of every
                            // remaining item for the style.
                            this.itemDelisting(item.NumIid, styleID, ref errmsg);
                            break;
                        }

                        //itemStatus onsale or instock
                        string itemStatus = item.ApproveStatus;
                        List<UmSkun> lsSkun = UMProductBLL.Instance.GetStyleWSInvy(styleID, TBC2CLAZADASetting.UNION_MALL_ID, 3);
                        if (lsSkun.Count > 0)
                        {
                            if (listSku != null)
                            {
                                // Every Taobao SKU gets a new quantity: the on-hand count of the
                                // warehouse SKU with the same id, or 0 when none matches. Matched
                                // warehouse SKUs are marked Status Y, which the listing total and
                                // the new-SKU check below depend on.
                                foreach (Sku sku in listSku)
                                {
                                    bool isSkuBackInvy = false;

                                    foreach (UmSkun skunOnhand in lsSkun)
                                    {
                                        // NumIid is copied onto each SKU so that SkuUpdate below
                                        // receives the item id from the SKU itself.
                                        sku.NumIid = iid;
                                        if (sku.OuterId == skunOnhand.SkunID)
                                        {
                                            sku.Quantity = skunOnhand.Onhand;
                                            skunOnhand.Status = "Y";
                                            isSkuBackInvy = true;
                                            break;
                                        }
                                    }
                                    if (!isSkuBackInvy) sku.Quantity = 0;

                                }
                                //WMS获取库存数据后，如果库存只有一个SKUN且库存为0，则不进行库存更新。且如果获取的WMS库存结果数大于0，则进行库存更新。
                                if (!(listSku.Count == 1 && listSku[0].Quantity == 0))
                                {
                                    // The push is skipped only when the item has exactly one SKU
                                    // and its quantity is 0; two SKUs both at 0 are still sent.
                                    // logSkuInvys gathers one OuterId|quantity|timestamp|Y/N entry
                                    // per SKU into a single log line.
                                    string logSkuInvys = string.Empty;
                                    foreach (Sku sku in listSku)
                                    {
                                        // A SKU with no warehouse match keeps Guid.Empty as its
                                        // timestamp in the inventory log.
                                        Guid TimeStamp = Guid.Empty; bool AllowIn = true;
                                        foreach (UmSkun skunOnhand in lsSkun)
                                        {
                                            if (sku.OuterId == skunOnhand.SkunID)
                                            {
                                                TimeStamp = skunOnhand.TimeStamp;
                                                AllowIn = skunOnhand.AllowIn;
                                                break;
                                            }
                                        }

                                        bool result = false;
                                        // Each SKU is sent separately, so a failure on one does
                                        // not stop the others; SkuUpdate appends its messages to
                                        // errmsg.
                                        result = SkuUpdate(sku.NumIid, sku.Properties, sku.Quantity, sku.OuterId, TimeStamp, ref errmsg);
                                        logSkuInvys += sku.OuterId + "|" + sku.Quantity.ToString() + "|" + TimeStamp.ToString() + "|" + (result ? "Y" : "N") + ";";
                                    }
                                    Log("库存更新成功 更新为" + logSkuInvys);
                                }
                            }

                            // Only items now in stock are relisted, with a quantity equal to the
                            // sum of on-hand counts of warehouse SKUs whose Status is Y. Example:
                            // matched SKUs with 4 and 6 on hand plus a SKU not marked Y with 5
                            // give 10.
                            if (itemStatus == "instock")
                            {
                                int itemQty = 0;
                                foreach (var skunOnhand in lsSkun)
                                {
                                    if (skunOnhand.Status == "Y")
                                    {
                                        itemQty += (int)skunOnhand.Onhand;
                                    }
                                }
                                if (itemQty > 0)
                                {
                                    // With stock, ItemListing receives the total and
                                    // SkuImageUpdate then runs for the style.
                                    this.ItemListing(iid, itemQty, styleID, ref errmsg);
                                    this.SkuImageUpdate(styleID, ref errmsg);
                                }
                                else
                                {
                                    // With no counted stock, ItemListing is still called with
                                    // quantity 1; lsSkun is non-empty on this path, so the Count
                                    // test always holds.
                                    itemQty = 1;
                                    if (lsSkun.Count > 0)
                                    {
                                        this.ItemListing(iid, itemQty, styleID, ref errmsg);
                                    }
                                    Log(styleID + "商品已经下架", "");
                                }
                            }
                            //新增加的SKU不在已有的SKUID下，必须进行新的Sku添加，否则新增SKU无法进行库存更新
                            foreach (UmSkun skunOnhand in lsSkun)
                            {
                                // Only an empty-string Status, not null and not Y, marks a
                                // warehouse SKU as missing from the item, and AddSkuInExistsItem
                                // is called at most once per item.
                                if (skunOnhand.Status == string.Empty)
                                {
                                    this.AddSkuInExistsItem(iid, ref errmsg);
                                    break;
                                }

                            }
                        }
                        else
                        {
                            //防止获取时没有更新完成,暂停五秒再获取一次
                            System.Threading.Thread.Sleep(5000);
                            // A second empty result after the pause delists the item only when it
                            // is on sale; an in-stock item is left as it is.
                            lsSkun = UMProductBLL.Instance.GetStyleWSInvy(styleID, TBC2CLAZADASetting.UNION_MALL_ID, 3);
                            if (itemStatus == "onsale" && lsSkun.Count == 0)
                            {
                                Log("延迟5秒后,连续2次获取库存均为0,所以执行下架操作");
                                this.itemDelisting(iid, styleID, ref errmsg);
                            }
                        }
                    }
                }
                else
                {
                    // errmsg was cleared above and nothing has changed it since, so an empty
                    // search result always reaches ItemAdd here.
                    if (string.IsNullOrEmpty(errmsg)
                        || errmsg.Contains("ITEM_NOT_FOUND_MESSAGE"))
                    {
                        this.ItemAdd(styleID.Substring(0, 11), true, ref errmsg);
                    }
                }
            }
            else
            {
                //如果在Taobao对应的Style不存在，则进行新的Item的添加
                //新的Item的添加，包括image的添加
                if (string.IsNullOrEmpty(errmsg)
                    || errmsg.Contains("该商品已被删除")
                    || errmsg.Contains("没有找到宝贝"))
                {
                    // Reached when the search returned null without the not-found marker; ItemAdd
                    // runs only when errmsg is empty or reports the item as deleted or not found,
                    // so other search errors create nothing.
                    this.ItemAdd(styleID.Substring(0, 11), true, ref errmsg);//把Style=11位的送去
                }
            }
        }

        /// <summary>
        /// Sets one SKU's absolute quantity through SyncClient.ItemQuantityUpdateExecute, which
        /// receives the mall name, interface URL, key, secret and session, while the single resend
        /// below goes through TopClient instead. Every outcome is written with SaveInvyLog under
        /// Timestamp, and the result is true only after a successful update.
        /// </summary>
        public bool SkuUpdate(long IID, string properties, long Invy, string OuterID, Guid Timestamp, ref string errmsg)
        {
            bool res = false;
            ItemQuantityUpdateRequest req = new ItemQuantityUpdateRequest();
            req.NumIid = IID;
            req.Quantity = Invy;
            req.OuterId = OuterID;
            int temp = 0;
            if (OuterID != string.Empty && OuterID != null)
            {
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        ItemQuantityUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemQuantityUpdateExecute(req, TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.TOP_INTERFACE_URL, TBC2CLAZADASetting.APP_KEY, TBC2CLAZADASetting.APP_SERCET, TBC2CLAZADASetting.TOP_SESSION);
                        if (response.IsError)
                        {
                            // ErrMsg and ErrCode go to the log and inventory record, while errmsg
                            // collects SubErrMsg prefixed with OuterID, added only when that text
                            // is not already present, so repeated attempts, or another SKU failing
                            // with the same message, add nothing more.
                            Log("Taobao SkuUpdate error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                            if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg += OuterID + " SkuUpdate " + response.SubErrMsg + " ";
                            UMProductBLL.Instance.SaveInvyLog(TBC2CLAZADASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", "Taobao SkuUpdate error msg:" + response.ErrMsg + "; error code: " + response.ErrCode);

                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                // The skip, resend and mail rules match SkuQuantityUpdate's,
                                // except that the changed-stock message is mailed; errmsg is not
                                // overwritten with the mail body here.
                                if (!response.SubErrMsg.Contains("无对应产品") && !response.SubErrMsg.Contains("宝贝销售属性出错") && !response.SubErrMsg.Contains("上架的数量必须大于0"))
                                {
                                    if ((response.SubErrMsg.Contains("未授权发布此类目的商品") || response.SubErrMsg.Contains("API调用远程连接错误")) || response.SubErrMsg.Contains("系统错误，请稍后再试"))
                                    {
                                        response = TaobaoAPI.Instance.TopClient.Execute(req, TBC2CLAZADASetting.TOP_SESSION);
                                        if (!response.IsError)
                                        {
                                            UMProductBLL.Instance.SaveInvyLog(TBC2CLAZADASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "Y", "");
                                            // A successful resend records Y and returns true.
                                            res = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (!response.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") && !response.SubErrMsg.Contains("在活动期间禁止减少库存") && !response.SubErrMsg.Contains("活动期间不允许修改"))
                                        {
                                            StringBuilder sb = new StringBuilder();
                                            sb.AppendLine("<span>" + "TBC2C 运行更新库存ItemQuantityUpdateRequest时出错:");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("出错信息:" + response.SubErrMsg);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("详细参数: ");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品Iid= " + req.NumIid);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品OuterId= " + req.OuterId);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品库存： " + req.Quantity);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作人:" + Environment.UserName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作机号:" + Environment.MachineName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</span>");
                                            this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemSkuUpdateResponse时出错", sb.ToString());
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            UMProductBLL.Instance.SaveInvyLog(TBC2CLAZADASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "Y", "");
                            res = true;
                            break;
                        }
                        temp++;
                        if (temp > 5)
                        {
                            UMProductBLL.Instance.SaveInvyLog(TBC2CLAZADASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", response.SubErrMsg + "   " + response.SubErrCode);
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Unlike the other two update methods, an exception does not end the loop:
                        // each throwing attempt is added to errmsg once per distinct message,
                        // logged and recorded, and the next attempt follows, up to five in all.
                        if (!errmsg.Contains(e.Message)) errmsg += e.Message + " ";
                        Log(OuterID + e.Message, "F");
                        UMProductBLL.Instance.SaveInvyLog(TBC2CLAZADASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", e.Message);
                        // Only an exception whose message equals this zero-quantity error text
                        // calls itemDelisting, and the remaining attempts in the loop still run
                        // afterwards.
                        if (e.Message == "isv.item-update-service-error:FORBIDDEN_QUANTITY_ZERO_ERROR:上架的数量必须大于0")
                        {
                            this.itemDelisting(IID, OuterID, ref errmsg);
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Calls itemDelisting for each found item whose approve status, compared without regard to
        /// case, is not INSTOCK; errmsg is local, so any failure message is dropped.
        /// </summary>
        public void iteminstock(String style)
        {
            string errmsg = "";
            List<Item> listItem = this.GetSearchItem(style, ref errmsg);
            if (!string.IsNullOrEmpty(style) && listItem != null)
            {
                if (listItem.Count > 0)
                {
                    foreach (var item in listItem)
                    {
                        if (item.ApproveStatus.ToUpper() != "INSTOCK")
                        {
                            this.itemDelisting(item.NumIid, style, ref errmsg);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// For each found item whose status is INSTOCK, totals its SKU quantities and passes the
        /// total to ItemListing; an item with null Skus totals 0. Example: SKU quantities 2, 3 and
        /// 0 list the item with 5.
        /// </summary>
        public void itemonsale(String style)
        {
            string errmsg = "";
            List<Item> listItem = this.GetSearchItem(style, ref errmsg);
            if (!string.IsNullOrEmpty(style) && listItem != null)
            {
                if (listItem.Count > 0)
                {
                    foreach (var item in listItem)
                    {
                        if (item.ApproveStatus.ToUpper() == "INSTOCK")
                        {
                            int itemcount = 0;
                            for (int i = 0; item.Skus != null && i < item.Skus.Count; i++)
                            {
                                // A quantity outside the int range throws here, and nothing
                                // catches it in this method.
                                itemcount += int.Parse(item.Skus[i].Quantity.ToString());
                            }

                            this.ItemListing(item.NumIid, itemcount, style, ref errmsg);
                        }
                    }
                }
            }
        }
    }
}
