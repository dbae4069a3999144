/*
 * Syncs Taobao C2C items with local data: who pays freight and which postage template applies,
 * per-SKU stock quantities from the warehouse, listing state and general item fields. All of these
 * go through TaobaoClient.Instance.SyncClient. The batch entry points (UpdateShipping,
 * UpdateOnSaleShipping, UpdateInvy_All and the price pass) get items from GetSearchItem,
 * GetOnSaleItems or GetInventoryItems, then call per-item methods such as SkuFreeShip,
 * updateSkuInvyNew, SkusUpdate and ItemListing. A shared errmsg string is passed by reference
 * through these calls; most methods append distinct platform or exception messages to it, while
 * ItemUpdatePrice overwrites it. When the SendEmailStat app setting is "Y", platform errors and
 * exceptions also send an HTML mail whose three role addresses come from
 * Tools.Instance.GetEmailRole for the mall ID. After updateSkuInvyNew finishes an item, and after
 * a successful ItemUpdate, CancelOnhandMovementByStyle is called for the style on the mall's
 * channel.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Tiger.EShop.Entity;
using Top.Api;
using UnionMallEntity;
using UnionMallBll;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Tiger.EShop.BusinessLogic;
using System.Configuration;
using System.Text;

namespace UnionMallSync.TBC2C
{
    /// <summary>
    /// 商品类
    /// </summary>
    public partial class TBC2CProduct : Handler, ISyncProduct 
    {
        /// <summary>
        /// 运费及时修改
        /// </summary>
        public string SkuFreeShip(long IID, string freight_payer, long postage_id, string OutID,string Title,ref string errmsg)
        {
            // Only an exception sets result; a platform error response is reported through errmsg,
            // the log and mail, and the method still returns an empty string.
            string result = string.Empty;
            // The request object only carries values into the flattened ItemUpdateExecute2 call
            // below. Only NumIid, FreightPayer, Title and, for a non-seller payer, PostageId are
            // set, so every other field is null or unset and goes out as "" or 0.
            ItemUpdateRequest req = new ItemUpdateRequest();
            req.NumIid = IID;
            req.FreightPayer = freight_payer;
            // An empty Title leaves req.Title null, which is then sent as "".
            if (Title != string.Empty) req.Title = Title;
            // The postage template is attached only when the payer is not exactly "seller"; with
            // "seller", PostageId stays unset and 0 is sent. The check is case-sensitive, so
            // "Seller" would still attach the template.
            if (freight_payer != "seller")
            {
                req.PostageId= postage_id;
            }

            try
            {
                // The payer is mapped without regard to case: "buyer" or "BUYER" gives
                // Freight_Payer.BUYER, and any other value gives SELLER. Approve status ALL, stuff
                // status NEW and the mall name are fixed. A null freight_payer throws at ToUpper
                // and ends up in the catch below.
                ItemUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(req.NumIid.Value, req.Title == null ? "" : req.Title, req.Price == null ? "" : req.Price, req.SkuQuantities == null ? "" : req.SkuQuantities, req.SkuPrices == null ? "" : req.SkuPrices, req.SkuProperties == null ? "" : req.SkuProperties, req.SkuOuterIds == null ? "" : req.SkuOuterIds, req.Props == null ? "" : req.Props, req.InputStr == null ? "" : req.InputStr,
                    req.InputPids == null ? "" : req.InputPids, req.PropertyAlias == null ? "" : req.PropertyAlias, req.ChangeProp == null ? "" : req.ChangeProp, req.Desc == null ? "" : req.Desc, !req.HasDiscount.HasValue ? "" : req.HasDiscount.Value.ToString(), req.IsOffline == null ? "" : req.IsOffline, req.FreightPayer.ToUpper() == "BUYER" ? tmallsync.Freight_Payer.BUYER : tmallsync.Freight_Payer.SELLER, tmallsync.Approve_Status.ALL,
                    (!req.PostageId.HasValue ? 0L : req.PostageId.Value), req.SellPoint == null ? "" : req.SellPoint, req.DescModules == null ? "" : req.DescModules, req.Barcode == null ? "" : req.Barcode, req.SkuBarcode == null ? "" : req.SkuBarcode, !req.SubStock.HasValue ? 0L : req.SubStock.Value, !req.HasWarranty.HasValue ? "" : req.HasWarranty.Value.ToString(), !req.HasInvoice.HasValue ? "" : req.HasInvoice.Value.ToString(),
                    (!req.ValidThru.HasValue ? 0L : req.ValidThru.Value), req.SellerCids == null ? "" : req.SellerCids, tmallsync.Stuff_Status.NEW, req.LocationState == null ? "" : req.LocationState, req.LocationCity == null ? "" : req.LocationCity, TBC2CSetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    
                    Log("Taobao SkuFreeShip error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // The sub-message is appended only if errmsg doesn't already contain it, so
                    // looping over many listings of one style adds each distinct reason once.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg += response.SubErrMsg + " ";

                    // Mail goes out only when the setting is exactly "Y"; a missing key reads as
                    // null and sends nothing.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>TBC2C 运行SkuFreeShip方法时出错:"); sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + response.SubErrMsg); sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: "); sb.AppendLine("</br>");
                        sb.AppendLine("商品SKU= "+ req.OuterId); sb.AppendLine("</br>");
                        sb.AppendLine("商品Iid= "+req.NumIid); sb.AppendLine("</br>");
                        sb.AppendLine("邮费支付方: "+req.FreightPayer);sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + Environment.UserName); sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + Environment.MachineName); sb.AppendLine("</br>");
                        sb.AppendLine("</span>");

                        // The "F", "T" and "C" roles for the mall are passed in that order as the
                        // first three arguments of ErrSendMail, followed by the subject and the
                        // HTML body.
                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"),Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行SkuFreeShip方法时出错",sb.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Exception messages join errmsg with the same de-duplication as platform
                // sub-messages; OutID appears only in this log line.
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                result = ex.Message.ToString();
                Log("运费修改失败" + OutID + ex.Message, "F");
            }
            return result;
        }

        /// <summary>
        /// 更新免费送货属性
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateShipping(string styleID, bool freeShipping,ref string errmsg)
        {
            // The lookup runs before the styleID check, so GetSearchItem is called even for an
            // empty styleID; the trailing true is passed through unchanged.
            List<Item> freightitems = GetSearchItem(styleID,ref errmsg,true);   
            if (!string.IsNullOrEmpty(styleID) && freightitems != null)
            {
                if (freightitems.Count > 0)
                {
                    // Free shipping means the seller pays and no template is sent; otherwise the
                    // buyer pays under TBC2CSetting.PostageID. For example, freeShipping=false
                    // calls SkuFreeShip with ("buyer", PostageID) for every listing of the style.
                    string freight_payer = freeShipping ? "seller" : "buyer";
                    long postageID = TBC2CSetting.PostageID;//获取运费模板ID

                    foreach (Item item in freightitems)
                    {
                        // Each listing of the style is updated separately and the title is left
                        // unchanged; SkuFreeShip catches its own exceptions, so one failure does
                        // not stop the loop.
                        SkuFreeShip(item.NumIid, freight_payer, postageID, item.OuterId,string.Empty,ref errmsg);
                    }
                }
                else
                {
                    // An empty list is logged with the same "not listed" message as a null list or
                    // empty styleID.
                    Log(styleID + "在" + TBC2CSetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                Log(styleID + "在" + TBC2CSetting.UNION_MALL_NAME + "没有上款", "F");
            }   
        }

        /// <summary>
        ///  更新全场收取运费方式
        /// </summary>
        public string UpdateOnSaleShipping(ref string errmsg)
        {
            string result = string.Empty;
            try
            {
                // A null list throws on Count and lands in the outer catch, which returns the
                // exception message instead of the success text.
                List<Item> freightitems = GetOnSaleItems(ref errmsg);
                if (freightitems.Count > 0)
                {
                    foreach (Item item in freightitems)
                    {
                        // The per-item catch keeps one failing listing from stopping the rest of
                        // the on-sale items.
                        try
                        {
                            SkuFreeShip(item.NumIid, "buyer", TBC2CSetting.PostageID, item.OuterId,string.Empty,ref errmsg);
                        }
                        catch (Exception ex)
                        {
                            Log(item.OuterId + ex.Message, "F");
                        }
                    }
                }

                // The success text is returned once the loop ends, even if some items failed;
                // those failures show only in errmsg and the log.
                result = "全场收取运费更新成功";
            }
            catch (Exception ex)
            {
                result = ex.Message;
                Log("全场收取运费" + result, "F");
            }

            return result;
        }

        #region 更新价格
        /// <summary>
        /// 更新单个款在taobao的价格（本类缺此方法，照同族各渠道补上：只做检查，不发价格）
        /// </summary>
        public void ItemUpdatePrice(string styleID, ref string errmsg)
        {
            // Every path here assigns errmsg instead of appending to it, so earlier messages are
            // replaced. The first gate is the "updateprice" upload-stat flag for this style on the
            // mall; when it is set, the method stops.
            if (UMProductBLL.Instance.GetUploadStat(TBC2CSetting.UNION_MALL_ID, "updateprice", styleID))
            {
                errmsg = styleID + "已设置不能更新价格";
                return;
            }
            // Second gate: when CheckTaobaoPriceOnlineandEO returns false, a tag-price problem is
            // reported.
            if (!UMProductBLL.Instance.CheckTaobaoPriceOnlineandEO(styleID))
            {
                errmsg = styleID + "吊牌价有误,不能更新价格";
                Log("吊牌价有误,不能更新价格");
                return;
            }
            // When both gates pass, no price request is sent; the method reports that the price
            // cannot be updated.
            errmsg = styleID + "不能更新价格";
            Log("不能更新价格");
        }

        /// <summary>
        /// 更新所有在销售款和仓库款的价格
        /// </summary>
        private void ItemUpdatePriceAll(ref string errmsg)
        {
            ///更新在售款式的价格
            List<Item> items= GetOnSaleItems(ref errmsg);          
            // Each item's OuterId is used as the style ID. Because ItemUpdatePrice overwrites
            // errmsg, after both loops it holds only the message for the last item processed; with
            // no items, errmsg is left unchanged.
            foreach(Item item in items)
            {
                ItemUpdatePrice(item.OuterId,ref errmsg);

            }
            ///更新仓库款的价格
            List<Item> inventoryitems= GetInventoryItems(ref errmsg);
            // Warehouse items get the same call after the on-sale items.
            foreach(Item item in inventoryitems)
            {
                ItemUpdatePrice(item.OuterId,ref errmsg);
            }

        }
        #endregion



        #region 更新所有款库存
        /// <summary>
        ///  更新库存,在售和仓库库存都更新
        /// </summary>
        /// <returns></returns>
        public string UpdateInvy_All(ref string errmsg)
        {
            // The two phases sit in separate try blocks, so a failure in the on-sale pass does not
            // skip the warehouse pass. When both succeed, result is "更新在售款式库存成功更新仓库库存成功"; if the
            // first phase throws, result starts with that exception message followed by the
            // warehouse success text.
            string result = string.Empty;
            try
            {
                UpdateOnsaleInvy(ref errmsg);
                result = "更新在售款式库存成功";
            }
            catch (Exception ex)
            {
                result += ex.Message;
                Log(result, "F");
            }
            try
            {
                UpdateDelistingInvy(ref errmsg);
                result += "更新仓库库存成功";
            }
            catch (Exception ex)
            {
                result += ex.Message;
                // The logged text includes whatever the first phase already put into result.
                Log(result, "F");
            }

            return result;
        }
        #endregion


        ///只更新在售的库存
        private void UpdateOnsaleInvy(ref string errmsg)
        {
            // Each on-sale item's OuterId is passed to updateSkuInvyNew as the style ID.
            List<Item> items = GetOnSaleItems(ref errmsg);
            foreach (Item item in items)
            {
                // Items whose OuterId is exactly "Y" are skipped.
                if (item.OuterId != "Y")
                {
                    try
                    {
                        // Type 1 is passed through to SkusUpdate as the quantity update type.
                        updateSkuInvyNew(item.OuterId,ref errmsg,1);
                    }
                    catch
                    {
                        // An exception for one style is swallowed without logging, so the
                        // remaining styles still update.
                        continue;
                    }
                }
            }


        }

        /// <summary>
        /// 最新wms 的库存到各个平台
        /// </summary>
        /// <param name="styleID"></param>
        public void updateSkuInvyNew(string styleID,ref string errmsg,int ivyType=1)
        {
            List<Item> items = GetSearchItem(styleID, ref errmsg, true);


            // A null list or an empty styleID only logs an error. An empty list means the style is
            // not on the platform yet, and ItemAdd is called instead.
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
                        // Platform SKUs are matched to warehouse SKUs by OuterId == SkunID, which
                        // sorts them into three lists. ssku1 holds platform-only SKUs, ssku2 holds
                        // SKUs found in both, and usku2 holds warehouse-only SKUs.
                        List<Sku> sskus = item.Skus;
                        List<Sku> ssku1 = new List<Sku>(); //在平台存在，但在wms没有的sku                      
                        List<Sku> ssku2 = new List<Sku>(); // 在wms存在，平台也存在的sku
                        List<UmSkun> usku2 = new List<UmSkun>(); //在wms有，但平台没有的sku

                        // If the style has the "Delisting" special property and the item is not
                        // "instock", the item is delisted. The break then leaves the item loop, so
                        // later items of the style, the inventory log and
                        // CancelOnhandMovementByStyle are all skipped in this run.
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TBC2CSetting.UNION_MALL_ID, styleID, "Delisting") && item.ApproveStatus != "instock")
                        {
                            itemDelisting(item.NumIid, styleID,ref errmsg);
                            break;
                        }

                        long istyleID = item.NumIid;
                        string istatus = item.ApproveStatus;


                       // The trailing 3 is passed unchanged to GetStyleWSInvy.
                       List<UmSkun> lst = UMProductBLL.Instance.GetStyleWSInvy(styleID, TBC2CSetting.UNION_MALL_ID, 3); //得到更新该款的工厂库存skn和数量
                        // Matching uses nested loops, so the cost is platform SKUs × warehouse
                        // SKUs. A matched platform SKU has its Quantity overwritten in place with
                        // the warehouse Onhand; only the first match counts.
                        foreach (Sku iSku in sskus)
                        {
                            bool isexist = true;
                            foreach (UmSkun sku in lst)
                            {
                                if (iSku.OuterId == sku.SkunID)
                                {
                                    iSku.Quantity = sku.Onhand;
                                    ssku2.Add(iSku);
                                    isexist = false;
                                    break;
                                }
                            }
                            if (isexist)
                            {
                                ssku1.Add(iSku);
                            }
                        }
                        // A second pass collects warehouse SKUs with no platform counterpart;
                        // their quantities are never pushed.
                        foreach (UmSkun sku in lst)
                        {
                            bool isexist = true;
                            foreach (Sku iSku in sskus)
                            {
                                if (iSku.OuterId == sku.SkunID)
                                {
                                    isexist = false;
                                    break;
                                }
                            }
                            if (isexist)
                            {
                                usku2.Add(sku);
                            }
                        }

                        // synced starts false when warehouse-only SKUs exist, so those SKUs are
                        // not logged as synced while the platform lacks them. Any failed batch
                        // push below also clears it.
                        bool synced = usku2.Count == 0;
                        // The GetStatBytaobao11 result picks the branch. When it is false,
                        // quantities are reduced by withheld amounts, and any difference between
                        // the two SKU sets calls AddSkuInExistsItem instead of pushing quantities.
                        // When it is true, raw quantities are pushed and platform-only SKUs are
                        // set to zero.
                        if (UMProductBLL.Instance.GetStatBytaobao11(styleID) == false)
                        {
                            if (usku2.Count > 0 || ssku1.Count > 0)//平台多了其他sku
                            {
                                synced = false;
                                // No quantities are pushed in this case, and synced stays false,
                                // so the warehouse log does not mark these SKUs as synced.
                                AddSkuInExistsItem(istyleID,ref errmsg);
                            }
                            else//同款的sku不变，数量修改
                            {
                                if (ssku2.Count > 0)
                                {
                                    string par = string.Empty;
                                    for (int i = 0; i < ssku2.Count; i++)
                                    {
                                        string id = ssku2[i].OuterId;
                                        int withhold = GetSkuWithholdQty(id);
                                        // The quantity sent is warehouse onhand minus the withheld
                                        // quantity, floored at zero. Onhand 10 with withhold 3
                                        // gives "7"; onhand 2 with withhold 5 gives "0".
                                        string ivyqty = ((ssku2[i].Quantity - withhold) < 0 ? 0 : ssku2[i].Quantity - withhold).ToString();
                                        // A batch is flushed before adding index i when i is a
                                        // non-zero multiple of 19, so each request carries at most
                                        // 19 "outerId:qty;" pairs. With 25 SKUs, i=19 sends items
                                        // 0–18 and i=24 sends items 19–24. With 20 SKUs, i=19
                                        // flushes items 0–18 and, being the last index, then sends
                                        // item 19 alone.
                                        if (i % 19 == 0 && i != 0)
                                        {
                                            // SkusUpdate returns true when the platform reports an
                                            // error, which is why a true result clears synced.
                                            if (SkusUpdate(istyleID,ivyType, par)) synced = false;
                                            par = id + ":" + ivyqty + ";";
                                            Log(par);
                                        }
                                        else
                                        {
                                            par += id + ":" + ivyqty + ";";
                                        }
                                        // The last index flushes whatever remains, so the final
                                        // partial batch is sent.
                                        if (i == ssku2.Count - 1)
                                        {
                                            if (SkusUpdate(istyleID,ivyType, par)) synced = false;
                                            Log(par);
                                        }
                                    }

                                    //平台中存在但wms中没有的sku，库存置为0
                                    if (ssku1.Count > 0)
                                    {
                                        par = string.Empty;
                                        for (int i = 0; i < ssku1.Count; i++)
                                        {
                                            string id = ssku1[i].OuterId;
                                            string ivyqty = "0";
                                            if (i % 19 == 0 && i != 0)
                                            {
                                                if (SkusUpdate(istyleID,ivyType, par)) synced = false;
                                                Log(par);
                                                par = id + ":" + ivyqty + ";";


                                            }
                                            else
                                            {
                                                par += id + ":" + ivyqty + ";";

                                            }
                                            if (i == ssku1.Count - 1)
                                            {
                                                if (SkusUpdate(istyleID,ivyType, par)) synced = false;
                                                Log(par);
                                            }
                                        }
                                    }
                                    // An item still in the warehouse is listed with quantity 10
                                    // after the push. The instock check further down may list it
                                    // again with the summed onhand.
                                    if (istatus == "instock")
                                        ItemListing(istyleID, 10, styleID,ref errmsg);
                                }
                                else if (ssku1.Count > 0)
                                {
                                    itemDelisting(istyleID, styleID,ref errmsg);
                                }
                            }
                        }
                        else
                        {
                            // This branch pushes matched SKUs with raw warehouse quantities and no
                            // withholding, even when warehouse-only SKUs exist.
                            string par = string.Empty;
                            if (ssku2.Count > 0)
                            {
                                for (int i = 0; i < ssku2.Count; i++)
                                {
                                    string id = ssku2[i].OuterId;
                                    string ivyqty = ssku2[i].Quantity.ToString();
                                    if (i % 19 == 0 && i != 0)
                                    {
                                        if (SkusUpdate(istyleID,ivyType, par)) synced = false;
                                        par = id + ":" + ivyqty + ";";
                                        Log(par);
                                    }
                                    else
                                    {
                                        par += id + ":" + ivyqty + ";";
                                    }
                                    if (i == ssku2.Count - 1)
                                    {
                                        if (SkusUpdate(istyleID,ivyType, par)) synced = false;
                                        Log(par);
                                    }
                                }
                            }
                            // Platform SKUs missing from the warehouse are set to zero, batched 19
                            // at a time like the matched SKUs.
                            if (ssku1.Count > 0)                   
                            {
                                bool ischeck = false;
                                par = string.Empty;
                                for (int i = 0; i < ssku1.Count; i++)
                                {
                                    string id = ssku1[i].OuterId;
                                    string ivyqty = "0";
                                    if (i % 19 == 0 && i != 0)
                                    {
                                        // ischeck keeps only the error flag of the most recent
                                        // batch, so the check after the loop sees the final
                                        // batch's result.
                                        ischeck=SkusUpdate(istyleID,ivyType, par);
                                        if (ischeck) synced = false;
                                        Log(par);
                                        par = id + ":" + ivyqty + ";";
                                    }
                                    else
                                    {
                                        par += id + ":" + ivyqty + ";";
                                    }
                                    if (i == ssku1.Count - 1)
                                    {
                                        ischeck=SkusUpdate(istyleID,ivyType, par);
                                        if (ischeck) synced = false;
                                        Log(par);
                                    }
                                }
                                // The item is delisted when the last zero-quantity batch reported
                                // an error.
                                if (ischeck)
                                    itemDelisting(istyleID, styleID, ref errmsg);
                            }
                        }

                        // istatus was read from the search result before any listing or delisting
                        // above, so it does not reflect changes made in this pass.
                        if (istatus == "instock") //如果在库中则上架，并全部变为有货
                        {
                            int iouatity = 0;
                            foreach (UmSkun sku in lst)
                            {
                                // The total covers all warehouse SKUs, including those not on the
                                // platform. For example, onhand 3, 0 and 4 lists the item with num
                                // 7, while a total of 0 leaves it in the warehouse.
                                iouatity += int.Parse(sku.Onhand.ToString());
                            }
                            if (iouatity > 0)
                            {
                                ItemListing(istyleID, iouatity, styleID,ref errmsg);
                            }
                        }

                        foreach (UmSkun sku in lst)
                        {
                            
                            // Warehouse SKUs are logged as synced with their timestamp only when
                            // every quantity push for the style succeeded.
                            if (synced) UMProductBLL.Instance.SaveInvyLog(TBC2CSetting.UNION_MALL_CHANNELID, sku.SkunID, sku.TimeStamp, int.Parse(sku.Onhand.ToString()), "Y", "");
                        }

                        // This runs for every item processed here, whether or not synced stayed
                        // true.
                        TSDK.UMSDKClient.CancelOnhandMovementByStyle(TBC2CSetting.UNION_MALL_CHANNELID, styleID);
                    }
                }
                else
                {
                    ItemAdd(styleID, true,ref errmsg);
                }
            }
            else
            {
                Log(styleID + "在" + TBC2CSetting.UNION_MALL_NAME + "更新库存Error", "F");
            }
                
        }


        /// <summary>
        /// 更新sku的库存
        /// </summary>
        /// <param name="IID"></param>
        /// <param name="type"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool SkusUpdate(long IID, long type, string parameter)
        {
            // The return value is response.IsError, so true means failure, the opposite of
            // ItemUpdate's result.
            bool flag = false;
            SkusQuantityUpdateRequest req = new SkusQuantityUpdateRequest();
            req.NumIid = IID;
            req.Type = type;
            // parameter is a string of "outerId:qty;" pairs built by the callers, and type is
            // passed as given.
            req.OuteridQuantities = parameter;

            SkusQuantityUpdateResponse response = TaobaoClient.Instance.SyncClient.SkusQuantityUpdateExecute2(req, TBC2CSetting.UNION_MALL_NAME);
            flag = response.IsError;
            // The pair string is logged whether or not the call failed; the response details are
            // not logged here.
            Log(parameter);
            return flag;
        }


        /// <summary>
        /// Returns true only when the platform accepts the update; on an error response or an
        /// exception it returns false and appends to errmsg. changeprops defaults to an empty
        /// string.
        /// </summary>
        public bool ItemUpdate(long IID, string OutID, string Title, string price, string skuQutys, string skuPrices, string skuProps, string props, string inputstr, string inputpids, string propertyalias, string outids,string desc, ref string errmsg,string changeprops = "")
        {
            bool flag = false;
            int qqq = 0;
            ItemUpdateRequest req = new ItemUpdateRequest();
            req.NumIid = IID;
            req.Price = price;
            req.SkuPrices = skuPrices;
            req.SkuQuantities = skuQutys;
            req.SkuProperties = skuProps;
            req.Props = props;
            req.InputStr = inputstr;
            req.InputPids = inputpids;
            req.PropertyAlias = propertyalias;
            req.ChangeProp = changeprops ;
            req.SkuOuterIds = outids;
            // HasDiscount is set on req, but the call below passes the separate arguments rather
            // than the request object.
            req.HasDiscount = false;
            // HTML entities for straight and curly double quotes become plain ASCII quotes, e.g.
            // "&ldquo;New&rdquo;" becomes "\"New\"". An empty Title is sent on unchanged.
            if (Title != string.Empty)
            {
                Title = Title.Replace("&quot;", "\"");
                Title = Title.Replace("&ldquo;", "\"");
                Title = Title.Replace("&rdquo;", "\"");
                req.Title = Title;
            }          

            qqq = req.PropertyAlias == null ? 0 : req.PropertyAlias.Length;
            try
            {
                // Only the alias that is sent loses every "色" character and all spaces, e.g.
                // "红色:Red " becomes "红:Red". req.PropertyAlias keeps the original, and the length
                // report below reads it. A null propertyalias throws here and is handled by the
                // catch.
                propertyalias = propertyalias.Replace("色", "");
                propertyalias = propertyalias.Replace(" ", "");
                // This call takes the arguments directly, including OutID and desc, plus the mall
                // name.
                ItemUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemUpdateOldExecute(IID, OutID, Title, price, skuQutys, skuPrices, skuProps, props, inputstr, inputpids, propertyalias, outids, desc,changeprops, TBC2CSetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    Log("Taobao ItemUpdate error msg:" + response.ErrMsg + (response.SubErrMsg ?? string.Empty) + "; error code: " + response.ErrCode, "F");
                    // When the sub-message is null or already in errmsg, the top-level ErrMsg is
                    // appended instead, and it is not checked for duplicates.
                    if (response.SubErrMsg!=null && !errmsg.Contains(response.SubErrMsg)) errmsg += response.SubErrMsg + " ";
                    else errmsg += response.ErrMsg + " ";

                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        string temp = string.Empty;
                        // A sub-message containing IC_CHECKSTEP_SKU_PROP is swapped in the mail
                        // for advice to delete all SKUs in the Taobao back office and run the
                        // stock update again. A null SubErrMsg throws here, and the catch sends
                        // the exception mail instead.
                        if (response.SubErrMsg.Contains("IC_CHECKSTEP_SKU_PROP")) { temp = "更新款式SKU时遇到问题，请手动在淘宝后台删除所有sku后在执行一次更新库存"; }
                        else temp = response.SubErrMsg;
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>TBC2C 运行ItemUpdate方法时出错:"); sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + temp); sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: "); sb.AppendLine("</br>");
                        sb.AppendLine("商品IID= "+req.NumIid); sb.AppendLine("</br>");
                        sb.AppendLine("商品OuterId= " + OutID); sb.AppendLine("</br>");

                        // Extra tips are added to the mail: an outids string that is null or
                        // shorter than 15 characters asks for complete SKU merchant codes. The
                        // checks that follow match specific sub-messages about a sales-property
                        // mismatch, an invalid SKU price and an over-long alias.
                        if (outids == null || outids.Length < 15)
                        {
                            sb.AppendLine("</br>"); sb.AppendLine("TIPS: 该款式Skun的商家编码没有填写完整，请将其补完"); sb.AppendLine("</br>");
                        }
                        if (response.SubErrMsg.Contains("宝贝销售属性出错（销售属性和商品属性不一致）"))
                        {
                            sb.AppendLine("</br>"); sb.AppendLine("TIPS: 该款式在EO中的扩展属性未勾选完整"); sb.AppendLine("</br>");
                        }
                        if (response.SubErrMsg.Contains("传入的sku价格不合法"))
                        {
                            sb.AppendLine("</br>"); sb.AppendLine("TIPS:请按照esstps表中的价格统一该款式在TBC2C上每个Skun的价格"); sb.AppendLine("</br>");
                        }
                        if (response.SubErrMsg.Contains("别名超过长度限制（总长度不能超过512字节）"))
                        {
                            sb.AppendLine("</br>"); sb.AppendLine("商品属性别名： " + req.PropertyAlias); sb.AppendLine("</br>");
                            // The reported length is the character count of the unstripped alias.
                            sb.AppendLine("商品属性别名总长度= " + req.PropertyAlias.Length + "字节"); sb.AppendLine("</br>");
                        }
                        sb.AppendLine("操作人: " + Environment.UserName); sb.AppendLine("</br>");
                        sb.AppendLine("操作机号: " + Environment.MachineName); sb.AppendLine("</br>");
                        sb.AppendLine("</span>");

                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemUpdate方法时出错", sb.ToString());
                    }
                }
                else
                {
                    Log("sku " + outids + "数量 " + skuQutys);
                    flag = true;
                    // On success, InsertFireCow is called for the mall and OutID. When desc is
                    // non-empty, the description is then pushed separately through ItemUpdateDesc.
                    UnionMallBll.UMProductBLL.Instance.InsertFireCow(TBC2CSetting.UNION_MALL_ID, OutID);
                    if (desc != string.Empty && desc != null)
                    {
                        ItemUpdateDesc(OutID,ref errmsg);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>TBC2C 运行ItemUpdate方法时出错:"); sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + ex.Message); sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: "); sb.AppendLine("</br>");
                    sb.AppendLine("商品IID= " + req.NumIid); sb.AppendLine("</br>");
                    sb.AppendLine("商品OuterId= " + OutID); sb.AppendLine("</br>");
                    sb.AppendLine("操作人: " + Environment.UserName); sb.AppendLine("</br>");
                    sb.AppendLine("操作机号: " + Environment.MachineName); sb.AppendLine("</br>");
                    sb.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemUpdate方法时出错", sb.ToString());
                }
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                // The log records props, inputstr, inputpids and the alias as it stood when the
                // exception was thrown, which may be before or after stripping.
                Log(OutID + "-props" + props + "-inputstr" + inputstr + "-inputpids" + inputpids + "-propalias" + propertyalias + ex.Message, "F");
                flag = false;
            }

            // On-hand movements for the style are cancelled only after a successful update.
            if (flag)
            {
                TSDK.UMSDKClient.CancelOnhandMovementByStyle(TBC2CSetting.UNION_MALL_CHANNELID, OutID);
            }
           return flag;
        }

        /// <summary>
        /// 商品上架
        /// </summary>
        public void ItemListing(long IID, int quantity, string styleID,ref string errmsg)
        {
            // Num is set to the quantity to list. The four empty strings after the mall name are
            // passed to ItemUpdateListingExecute as given.
            ItemUpdateListingRequest req = new ItemUpdateListingRequest();
            req.NumIid = IID;
            req.Num = quantity;
            try
            {
                ItemUpdateListingResponse rsp = TaobaoClient.Instance.SyncClient.ItemUpdateListingExecute(req, TBC2CSetting.UNION_MALL_NAME, "", "", "", "");
                // Errors are handled as in SkuFreeShip: a log line, a de-duplicated sub-message
                // and an optional mail. Nothing is returned, so callers learn of a failure only
                // through errmsg.
                if (rsp.IsError)
                {
                    Log("Taobao ItemListing error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";

                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>TBC2C 运行ItemListing方法时出错:"); sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + rsp.SubErrMsg); sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: "); sb.AppendLine("</br>");
                        sb.AppendLine("商品SKU= " + styleID); sb.AppendLine("</br>");
                        sb.AppendLine("商品IID= " + req.NumIid); sb.AppendLine("</br>");
                        sb.AppendLine("商品quantity: " + req.Num); sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + Environment.UserName); sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + Environment.MachineName); sb.AppendLine("</br>");
                        sb.AppendLine("</span>");

                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemListing方法时出错", sb.ToString());
                    }
                }
                Log(styleID + "商品上架成功");
            }
            catch (Exception ex)
            {
                // Exceptions are added to errmsg, logged with the numeric item ID, and mailed with
                // the same parameter list as a platform error.
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                Log(IID + ex.Message, "F");

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>TBC2C 运行ItemListing方法时出错:"); sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + ex.Message); sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: "); sb.AppendLine("</br>");
                    sb.AppendLine("商品SKU= " + styleID); sb.AppendLine("</br>");
                    sb.AppendLine("商品IID= " + req.NumIid); sb.AppendLine("</br>");
                    sb.AppendLine("商品quantity: " + req.Num); sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + Environment.UserName); sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + Environment.MachineName); sb.AppendLine("</br>");
                    sb.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemListing方法时出错", sb.ToString());
                }
            }
        }
    }
}
