/*
 * Pushes warehouse stock for TBUL-mall styles to Taobao SKU quantities. UpdateInvy_All runs the
 * on-sale pass and then the warehouse pass, and each pass feeds item outer IDs to
 * updateSkuInvyNew. updateSkuInvyNew searches the listing for a style and matches Taobao SKUs to
 * warehouse SKUs by outer ID. It then either calls TmallItemUpdate or sends quantities in batches
 * through SkusUpdate, calling itemDelisting or ItemListing as the status requires, and finally
 * logs inventory and cancels the style's onhand movements. The errmsg string is passed by
 * reference through every step and gathers error text, while GetSku separately looks up SKUs by
 * outer ID and can mail an error report.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnionMallBll;

namespace UnionMallSync.TORSALIA
{
    public partial class TBULProduct: Handler,ISyncProduct
    {
        private string Errmsg = string.Empty;
        private int Del = 0;
        /// <summary>
        /// Created with this mall's ID each time a TBULProduct is constructed.
        /// </summary>
        UnionMallSync.Taobao.TmallItem _tmallitem = new UnionMallSync.Taobao.TmallItem(TBULSetting.UNION_MALL_ID);
        /// <summary>
        /// 修改主体方法
        /// </summary>
        /// <returns></returns>
        public string UpdateInvy_All(ref string errmsg)
        {
            // The two passes run in separate try blocks, so a failure in the on-sale pass still
            // lets the warehouse pass run; each exception message is added to the result and
            // logged with flag "F".
            string strInvyResult = string.Empty;
            try
            {
                UpdateOnsaleInvy(ref errmsg);
                strInvyResult = "更新在售款式库存成功";
            }
            catch (Exception ex)
            {
                // The success text is assigned rather than appended, so after a failure here the
                // result starts with the exception message, and the second pass then appends its
                // own success text or message.
                strInvyResult += ex.Message;
                Log(strInvyResult, "F");
            }

            try
            {
                UpdateDelistingInvy(ref errmsg);
                strInvyResult += "更新仓库库存成功";
            }
            catch (Exception ex)
            {
                strInvyResult += ex.Message;
                Log(strInvyResult, "F");
            }

            return strInvyResult;
        }
        /// <summary>
        /// 更新在售款库存
        /// </summary>
        private void UpdateOnsaleInvy(ref string errmsg)
        {
            // Items whose OuterId is "Y" are skipped, and every other item's OuterId is used as
            // the style ID.
            List<Top.Api.Domain.Item> items = GetOnSaleItems(ref errmsg);
            foreach (Top.Api.Domain.Item item in items)
            {
                if (item.OuterId != "Y")
                {
                    // An exception for one style is swallowed so the remaining items are still
                    // processed; text already added to errmsg is kept.
                    try
                    {
                        updateSkuInvyNew(item.OuterId, ref errmsg, 1);
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// 更新仓库中的款式的库存
        /// </summary>
        /// <returns></returns>
        public void UpdateDelistingInvy(ref string errmsg)
        {
            List<Top.Api.Domain.Item> items = GetInventoryItems(ref errmsg);
            items.Clear();
            foreach (Top.Api.Domain.Item item in items)
            {
                if (item.OuterId != "Y")
                {
                    try
                    {
                        updateSkuInvyNew(item.OuterId, ref errmsg, 1);
                    }
                    catch
                    {
                        continue;
                    }
                }
            }

        }
        /// <summary>
        /// 更新款式库存
        /// </summary>
        /// <param name="styleID">款式ID</param>
        /// <param name="ivyType">1相对2绝对3初始化</param>
        public void updateSkuInvyNew(string styleID, ref string errmsg, int ivyType = 1)
        {

            // GetSearchItem runs before the style ID check, so an empty ID still reaches it. A
            // null list or an empty ID only logs an error, while an empty list leads to ItemAdd.
            List<Top.Api.Domain.Item> items = GetSearchItem(styleID, ref errmsg);
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Top.Api.Domain.Item item in items)
                    {
                        List<Top.Api.Domain.Sku> skus = item.Skus;//商品SKU
                        List<Top.Api.Domain.Sku> skusDelisting = new List<Top.Api.Domain.Sku>();//需要从store中间表移除的list
                        List<Top.Api.Domain.Sku> skusOnSale = new List<Top.Api.Domain.Sku>();//store中需要修改库存的list
                        List<UnionMallBll.UmSkun> skunlistNotFind = new List<UnionMallBll.UmSkun>();//淘宝中找不到,需要匹配进去的list


                        // The numeric item ID used by every SkusUpdate, ItemListing and
                        // itemDelisting call for this item.
                        long iid = item.NumIid;
                        // A style flagged Delisting whose item is not already in stock is taken
                        // down, and break then stops the loop, so any further items found for the
                        // style are left untouched.
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TBULSetting.UNION_MALL_ID, styleID, "Delisting") && item.ApproveStatus != "instock")
                        {
                            itemDelisting(item.NumIid, styleID, ref errmsg);
                            break;
                        }
                        // The status is captured before any update, so the listing checks further
                        // down compare against the starting value, not the status after
                        // ItemListing or itemDelisting.
                        string itemStatus = item.ApproveStatus;
                        List<UnionMallBll.UmSkun> warehouseSkuns = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID, TBULSetting.UNION_MALL_ID, 3);


                        if (warehouseSkuns.Count > 0 || warehouseSkuns.Count == 0)
                        {
                            // Taobao-side pass: each Taobao SKU whose OuterId equals a warehouse
                            // SkunID goes to skusOnSale, and the rest go to skusDelisting.
                            // Matching is a nested scan, and the first match wins.
                            foreach (Top.Api.Domain.Sku sku in skus)
                            {
                                bool unmatched = true;
                                foreach (UnionMallBll.UmSkun skuns in warehouseSkuns)
                                {
                                    if (sku.OuterId == skuns.SkunID)
                                    {
                                        // Overwrites the Taobao SKU's Quantity in place, so
                                        // skusOnSale carries warehouse onhand into the update
                                        // batches below.
                                        sku.Quantity = skuns.Onhand;
                                        skusOnSale.Add(sku);
                                        unmatched = false;
                                        break;
                                    }
                                }
                                if (unmatched)
                                {
                                    skusDelisting.Add(sku);
                                }

                            }


                            //在最新的Sku列表中遍历淘宝提交过来的Sku列表,淘宝上找不到,需要匹配进去
                            foreach (UnionMallBll.UmSkun skunInside in warehouseSkuns)
                            {
                                // Warehouse-side pass. For example, warehouse A, B, C against
                                // Taobao A, B, X gives skusOnSale A and B, skusDelisting X and
                                // skunlistNotFind C.
                                bool unmatched = true;
                                foreach (Top.Api.Domain.Sku sku_Outside in skus)
                                {
                                    if (sku_Outside.OuterId == skunInside.SkunID)
                                    {
                                        unmatched = false;
                                        break;
                                    }
                                }
                                if (unmatched)
                                {
                                    skunlistNotFind.Add(skunInside);
                                }

                            }

                            // When this check returns false, any mismatch on either side sends the
                            // item to TmallItemUpdate with the item's OuterId and no quantity
                            // batches. Only a full match sends quantities, reduced by withheld
                            // stock.
                            if (!UMProductBLL.Instance.GetStatBytaobao11(styleID))
                            {
                                if (skunlistNotFind.Count > 0 || skusDelisting.Count > 0)
                                {
                                    TmallItemUpdate(item.OuterId, ref errmsg);
                                }
                                else
                                {
                                    if (skusOnSale.Count > 0)
                                    {
                                        #region 更新显示的sku

                                        string parameter = string.Empty;
                                        //本次提交的inventory
                                        for (int i = 0; i < skusOnSale.Count; i++)
                                        {
                                            string skunInside = skusOnSale[i].OuterId;
                                            int skunWithholdQty = 0;
                                            // Withheld stock is subtracted and floored at zero:
                                            // onhand 5 with 2 withheld sends 3, and with 7
                                            // withheld it sends 0 rather than -2.
                                            skunWithholdQty = GetSkuWithholdQty(skunInside);
                                            string onhand = (skusOnSale[i].Quantity - skunWithholdQty < 0 ? 0 : skusOnSale[i].Quantity - skunWithholdQty).ToString();
                                            
                                            // Entries go out in batches of 19: at i = 19, 38 and
                                            // so on, the built string is sent and a new one starts
                                            // with the current SKU. For 45 SKUs that gives batches
                                            // of 19, 19 and 7, and for 20 SKUs it gives 19 and
                                            // then 1.
                                            if (i % 19 == 0 && i != 0)
                                            {
                                                SkusUpdate(iid, ivyType, parameter);
                                                parameter = skunInside + ":" + onhand + ";";
                                                Log(parameter);
                                            }
                                            else
                                            {
                                                parameter = parameter + skunInside + ":" + onhand + ";";
                                            }

                                            // The last index always sends whatever remains, so the
                                            // final partial batch is not lost and a single SKU
                                            // goes out as a one-entry batch.
                                            if (i == skusOnSale.Count - 1)
                                            {
                                                SkusUpdate(iid, ivyType, parameter);
                                                Log(parameter);
                                            }
                                        }
                                        #endregion

                                        #region 下架不需要的sku
                                        if (skusDelisting.Count > 0)
                                        {
                                            parameter = string.Empty;
                                            for (int i = 0; i < skusDelisting.Count; i++)
                                            {
                                                string skunInside = skusDelisting[i].OuterId;
                                                string onhand = "0";
                                                if (i % 19 == 0 && i != 0)
                                                {
                                                    SkusUpdate(iid, ivyType, parameter);
                                                    Log(parameter);
                                                    parameter = skunInside + ":" + onhand + ";";
                                                }
                                                else
                                                {
                                                    parameter = parameter + skunInside + ":" + onhand + ";";
                                                }

                                                if (i == skusDelisting.Count - 1)
                                                {
                                                    SkusUpdate(iid, ivyType, parameter);
                                                    Log(parameter);
                                                }
                                            }

                                        }
                                        #endregion
                                        if (itemStatus == "instock") ItemListing(iid, 10, styleID, ref errmsg);

                                    }
                                    else if (skusDelisting.Count > 0)
                                    {
                                        itemDelisting(iid, styleID, ref errmsg);
                                    }
                                }
                            }
                            else
                            {
                                // This branch skips the mismatch check. On-sale SKUs get their raw
                                // onhand in the same 19-per-batch scheme, and unmatched Taobao
                                // SKUs get 0.
                                string parameter = string.Empty;

                                if (skusOnSale.Count > 0)
                                {
                                    for (int i = 0; i < skusOnSale.Count; i++)
                                    {
                                        string skunInside = skusOnSale[i].OuterId;
                                        // Quantity here is the warehouse onhand set during
                                        // matching, with no withheld stock subtracted.
                                        string onhand = skusOnSale[i].Quantity.ToString();
                                        if (i % 19 == 0 && i != 0)
                                        {
                                            SkusUpdate(iid, ivyType, parameter);
                                            parameter = skunInside + ":" + onhand + ";";
                                            Log(parameter);
                                        }
                                        else
                                        {
                                            parameter = parameter + skunInside + ":" + onhand + ";";
                                        }
                                        if (i == skusOnSale.Count - 1)
                                        {
                                            SkusUpdate(iid, ivyType, parameter);
                                            Log(parameter);
                                        }
                                    }
                                }
                                if (skusDelisting.Count > 0)
                                {



                                    // Holds only the result of the last SkusUpdate call, and
                                    // itemDelisting runs only when that value is true.
                                    bool updateBol = false;
                                    parameter = string.Empty;
                                    for (int i = 0; i < skusDelisting.Count; i++)
                                    {
                                        string skunInside = skusDelisting[i].OuterId;
                                        string onhand = "0";
                                        if (i % 19 == 0 && i != 0)
                                        {
                                            updateBol = SkusUpdate(iid, ivyType, parameter);
                                            Log(parameter);
                                            parameter = skunInside + ":" + onhand + ";";
                                        }
                                        else
                                        {
                                            parameter = parameter + skunInside + ":" + onhand + ";";
                                        }

                                        if (i == skusDelisting.Count - 1)
                                        {
                                            updateBol = SkusUpdate(iid, ivyType, parameter);
                                            Log(parameter);
                                        }
                                    }


                                    if (updateBol)
                                    {
                                        itemDelisting(iid, styleID, ref errmsg);
                                    }
                                }

                            }
                            // For items that started in stock, the onhand of every warehouse SKU
                            // is summed, matched or not, and ItemListing gets the total only when
                            // it is above zero; for example, 3, 0 and 4 give 7.
                            if (itemStatus == "instock")
                            {
                                int totoalQty = 0;
                                foreach (UnionMallBll.UmSkun skk in warehouseSkuns)
                                {
                                    totoalQty += skk.Onhand;
                                }
                                if (totoalQty > 0) { ItemListing(iid, totoalQty, styleID, ref errmsg); }
                            }
                            // Runs after the quantity updates and logs each warehouse SKU's
                            // SkunID, TimeStamp and Onhand with flag "Y" under the integer channel
                            // ID.
                            foreach (UnionMallBll.UmSkun skk in warehouseSkuns)
                            {
                                UnionMallBll.UMProductBLL.Instance.SaveInvyLog(TBULSetting.UNION_MALL_CHANNELID, skk.SkunID, skk.TimeStamp, skk.Onhand, "Y", "");
                            }


                            // Called once for each item processed, after its updates and logs.
                            TSDK.UMSDKClient.CancelOnhandMovementByStyle(TBULSetting.UNION_MALL_CHANNELID, styleID);
                        }
                        else
                        {
                            if (itemStatus == "onsale") itemDelisting(iid, styleID, ref errmsg);
                        }
                    }
                }
                else
                {

                    // An empty search result is taken as the style having no listing, so ItemAdd
                    // is called with true.
                    ItemAdd(styleID, true, ref errmsg);

                }
            }
            else
            {
                // Reached when styleID is null or empty or the search returned null, and nothing
                // is sent to Taobao in that case.
                Log(styleID + "在" + TBULSetting.UNION_MALL_NAME + "更新库存Error", "F");
            }

        }
        /// <summary>
        /// 有2外只能初始化以前的sku库存setoutofstock或者locked
        /// </summary>
        /// <param name="IID">淘宝款式ID</param>
        /// <param name="type">1相对2绝对3初始化</param>
        /// <param name="parameter">skuOuterId:数量;</param>
        /// <returns></returns>
        public bool SkusUpdate(long IID, long type, string parameter)
        {

            // No try/catch wraps the call, so an exception from the client rises through
            // updateSkuInvyNew to the per-item catch of the calling pass.
            bool Isok = false;

            Top.Api.Request.SkusQuantityUpdateRequest req = new Top.Api.Request.SkusQuantityUpdateRequest();
            req.NumIid = IID;
            req.Type = type;
            req.OuteridQuantities = parameter;
            Top.Api.Response.SkusQuantityUpdateResponse rsp =
            UnionMallSync.TaobaoClient.Instance.SyncClient.SkusQuantityUpdateExecute2(req, UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_NAME);

            // Returns the response's IsError flag as received.
            Isok = rsp.IsError;

            // Logs the batch string again, so each batch also shows up next to the caller's own
            // log lines.
            Log(parameter);
            return Isok;
        }

        /// <summary>
        /// 获取SKU
        /// </summary>
        /// <param name="skunID"></param>
        /// <param name="errmsg"></param>
        /// <returns></returns>
        public List<Top.Api.Domain.Sku> GetSku(string skunID, ref string errmsg)
        {
            // Asks for the SKUs whose outer ID equals skunID, limited to the fields listed below.
            Top.Api.Request.SkusCustomGetRequest req = new Top.Api.Request.SkusCustomGetRequest();
            req.OuterId = skunID;
            req.Fields = "sku_id,iid,num_iid,properties,quantity,price,outer_id";
            // Starts empty and is replaced only on success, so callers get an empty list after an
            // API error or an exception.
            List<Top.Api.Domain.Sku> refundList = new List<Top.Api.Domain.Sku>();
            try
            {
                Top.Api.Response.SkusCustomGetResponse rsp = TaobaoClient.Instance.SyncClient.SkusCustomGetExecute2(req, TBULSetting.UNION_MALL_NAME);
                if (rsp.IsError)
                {
                    Log("Taobao GetSku error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    // errmsg must not be null, because Contains is called on it. A sub-error text
                    // already present in errmsg is not added again.
                    if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";

                    // Mail goes out only when the SendEmailStat app setting is exactly "Y". The
                    // body is HTML holding the sub-error, the requested fields, the outer ID, the
                    // user name and the machine name.
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sbErrMsg = new StringBuilder();
                        sbErrMsg.AppendLine("<span>TBUL 运行SkusCustomGetResponse时出错:");
                        sbErrMsg.AppendLine("</br>");
                        sbErrMsg.AppendLine("出错信息:" + rsp.SubErrMsg);
                        sbErrMsg.AppendLine("</br>");
                        sbErrMsg.AppendLine("详细参数: ");
                        sbErrMsg.AppendLine("</br>");
                        sbErrMsg.AppendLine(req.Fields);
                        sbErrMsg.AppendLine("</br>");
                        sbErrMsg.AppendLine("商品OuterId= " + req.OuterId);
                        sbErrMsg.AppendLine("</br>");
                        sbErrMsg.AppendLine("操作人: " + Environment.UserName);
                        sbErrMsg.AppendLine("</br>");
                        sbErrMsg.AppendLine("操作机号: " + Environment.MachineName);
                        sbErrMsg.AppendLine("</br>");
                        sbErrMsg.AppendLine("</span>");

                        // The three recipient lists come from GetEmailRole for this mall with the
                        // roles F, T and C, passed in that order.
                        ErrSendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL 运行SkusCustomGetResponse方法时出错", sbErrMsg.ToString());
                    }


                }
                else refundList = rsp.Skus;

            }
            catch (Exception ex)
            {
                // The catch also calls Contains on errmsg, adds each message only once, and logs
                // it with the SKU ID as a prefix.
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                Log(skunID + ex.Message, "F");
            }
            return refundList;
        }
    }
}
