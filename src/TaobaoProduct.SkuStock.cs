/*
 * Keeps Taobao item SKU quantities and listing status in step with the stock rows returned by
 * UMProductBLL.GetStyleWSInvy; it also pages item data out of a sync service and sets one field on
 * every on-sale and inventory item. The update methods share one pattern: search the platform
 * items for a style, apply the Delisting special property first, fetch the style's inventory rows,
 * and match page SKUs to rows by OuterId against SkunID. They then push quantities and either list
 * or delist the item, or hand the style to the add-colour/size or add-item routines.
 * updateSkuInvyNew sends quantities in batches through SkusUpdate, updateSkuInvy updates SKU by
 * SKU, and the two single-SKU methods first remap split styles before touching one SKU. Every
 * method passes one errmsg string by reference through its calls, and several branches read it, so
 * text left by one call can change what later calls do.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Top.Api.Domain;
using Top.Api;
using Top.Api.Util;
using Top.Api.Request;
using Top.Api.Response;
using System.Text;
using System.Threading;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Data.OleDb;
using UnionMallSync.tmallsync;
using UnionMallBll;
using UnionMallEntity;
using UnionMallSync.Taobao;
using System.Configuration;

namespace UnionMallSync
{
    public partial class TaobaoProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// 获取库存通知中的款号,并从TMALL获取商品信息
        /// </summary>
        /// <param name="stat">要获取的商品状态</param>
        /// <param name="errmsg">错误信息</param>
        /// <returns></returns>
        public List<Top.Api.Domain.Item> GetItemsNew(Approve_Status stat, ref string errmsg)
        {
            // Items build up across all pages, and the method returns this list even when a later
            // page fails, so a caller can get a partial list together with a non-empty errmsg.
            List<Top.Api.Domain.Item> items = new List<Item>();
            // The page index starts at 0 and is sent with a fixed page size of 100. The paging
            // check at the end of each pass advances it or ends the loop.
            int page = 0;
            while (true)
            {
                try
                {
                    List<Item> tmp_items = new List<Item>();
                    // A new service client is created for every page request.
                    SyncServiceClient c = new SyncServiceClient();
                    GetItemsResponse res = c.GetItems(stat, page, 100, TaobaoSetting.UNION_MALL_NAME);
                    // On an error response errmsg is overwritten rather than appended. The loop
                    // still reaches the paging check below, which uses res.Count from this error
                    // response.
                    if (res.IsError)
                    {
                        errmsg = res.ErrMsg;
                        // The notification mail goes out only when the SendEmailStat app setting
                        // is exactly "Y". For any other value, or a missing one, the error is left
                        // only in errmsg.
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sbError = new StringBuilder();
                            sbError.AppendLine("<span>淘宝 运行ItemsOnsaleGetResponse时出错:");
                            sbError.AppendLine("</br>");
                            sbError.AppendLine("出错信息:" + res.ErrMsg);
                            sbError.AppendLine("</br>");
                            sbError.AppendLine("error code: " + res.ErrMsg);
                            sbError.AppendLine("</br>");
                            sbError.AppendLine("详细参数: ");
                            sbError.AppendLine("</br>");
                            sbError.AppendLine("</br>");
                            sbError.AppendLine("操作人: " + Environment.UserName);
                            sbError.AppendLine("</br>");
                            sbError.AppendLine("操作机号: " + Environment.MachineName);
                            sbError.AppendLine("</br>");
                            sbError.AppendLine("</span>");
                            // Recipients are looked up for the mall id with the role codes F, T
                            // and C. They are passed to ErrSendMail in that order, followed by the
                            // subject and the HTML body built above.
                            ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemsOnsaleGetResponse方法时出错", sbError.ToString());
                        }
                    }
                    else
                    {
                        // Each entry carries a raw TOP response string that is parsed into an
                        // item-get response. An entry whose parsed response reports an error is
                        // skipped silently and does not touch errmsg.
                        foreach (var s in res.Items)
                        {
                            ItemSellerGetResponse xitem = TopUtils.ParseResponse<ItemSellerGetResponse>(s.ItemResponse);
                            if (!xitem.IsError)
                            {
                                // Drops an item only when it is both instock and was created 24
                                // months or more before now. For example, an instock item created
                                // 25 months ago is left out, while an onsale item of the same age
                                // is kept. If Created cannot be parsed, DateTime.Parse throws, the
                                // exception lands in the catch block and paging stops.
                                if (DateTime.Parse(xitem.Item.Created) <= DateTime.Now.AddMonths(-24) && xitem.Item.ApproveStatus.ToLower() == "instock")
                                {

                                }
                                else
                                {
                                    // List.Contains compares with the Item type's own equality. A
                                    // repeat is therefore dropped only if separately parsed Item
                                    // instances compare equal.
                                    if (!items.Contains(xitem.Item)) items.Add(xitem.Item);
                                }
                            }

                        }
                    }

                    // res.Count is the total reported by the service, and integer division by 100
                    // gives the last page index to request. For example, a Count of 250 gives 2,
                    // so pages 0, 1 and 2 are read. A Count of 200 also gives 2, so a request is
                    // made for page 2 as well. A Count of 99 gives 0, so only page 0 is read.
                    if (page < (res.Count / 100))//总商品数100以上
                    {
                        page++;
                    }
                    else
                    {
                        break;
                    }

                }
                catch (Exception e)
                {
                    //写错误日志
                    if (!errmsg.Contains(e.Message)) errmsg = errmsg + e.Message + " ";
                    // Any exception ends paging, and items collected from earlier pages are still
                    // returned. errmsg has to be non-null on entry, because Contains is called on
                    // it just above.
                    Log(e.Message, "F");
                    break;
                }
            }

            return items;
        }


        #region 库存同步处理

        /// <summary>
        /// 根据新hub返回风格库存
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="errmsg"></param>
        /// <param name="ivyType">库存类型 1表示可用库存，2表示当前库存，3表示可用充足库存，4表示当前充足库存</param>
        /// <returns></returns>
        public void updateSkuInvyNew(string styleID, ref string errmsg, int ivyType = 1)
        {
            List<Item> slist = GetSearchItem(styleID, ref errmsg, true);//只获取商品的基础信息，不需要完整sku
            // An empty styleID or a null search result only writes an F-level log entry. A
            // non-null but empty result goes instead to the add-item call at the end of the
            // method.
            if (!string.IsNullOrEmpty(styleID) && slist != null)
            {
                if (slist.Count > 0)
                {
                    //遍历商品
                    foreach (var item in slist)
                    {
                        // The matching below sorts this page SKU list into groups. SKUs whose
                        // OuterId matches an inventory SkunID go to existsSkus, with Quantity
                        // replaced by Onhand. Unmatched page SKUs go to inSkus. Inventory rows
                        // with no page SKU go to addSkuns.
                        List<Sku> itemSkus = item.Skus;
                        List<Sku> inSkus = new List<Sku>();//新款商品Sku
                        List<Sku> existsSkus = new List<Sku>();//已有商品Sku
                        List<UmSkun> addSkuns = new List<UmSkun>();//要新增到商品中的Sku
                        long numid = item.NumIid;

                        #region 判断商品是否要下架
                        //判断该痛苦是否下架处理，判断下架优先级最高
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TaobaoSetting.UNION_MALL_ID, styleID, "Delisting") && item.ApproveStatus != "instock")
                        {
                            // The Delisting property is checked before any inventory work. The
                            // break that follows ends processing of every remaining item in slist,
                            // not only this one.
                            itemDelisting(item.NumIid, styleID, ref errmsg);
                            break;
                        }
                        // ApproveStatus is captured before any update is made. Later listing and
                        // delisting decisions compare this value with "instock" and "onsale".
                        string stat = item.ApproveStatus;
                        #endregion

                        //调用新库存接口
                        List<UmSkun> allSkuns = UMProductBLL.Instance.GetStyleWSInvy(styleID, TaobaoSetting.UNION_MALL_ID, 3);

                        #region 处理商品属性添加 删除 修改
                        // The test accepts every count, including zero. An item whose style
                        // returns no inventory rows therefore still goes through the matching, and
                        // all of its page SKUs land in inSkus.
                        if ( allSkuns.Count > 0 || allSkuns.Count == 0)//新库存接口返回数量
                        {
                            //获取新款 过滤重复sku，和接口置0 的sku
                            foreach (Sku sku in itemSkus)
                            {
                                bool finded = true;
                                foreach (UmSkun umSkun in allSkuns)
                                {
                                    if (sku.OuterId == umSkun.SkunID)
                                    {
                                        // This overwrites the page SKU's Quantity in memory with
                                        // the inventory figure. The batch strings built later read
                                        // this value, not the quantity the platform reported.
                                        sku.Quantity = umSkun.Onhand;
                                        existsSkus.Add(sku);
                                        finded = false;
                                        break;
                                    }
                                }
                                // finded is still true when no inventory row carries this OuterId,
                                // meaning the SKU is on the page but absent from inventory.
                                if (finded)
                                {
                                    inSkus.Add(sku);
                                }
                            }

                            //获取需要插入的新颜色sku
                            foreach (UmSkun umSkun in allSkuns)
                            {
                                // Reverse match: an inventory row with no page SKU of the same id
                                // is a colour or size that the item does not list yet.
                                bool scolor_find = true;
                                foreach (Sku sku in itemSkus)
                                {
                                    if (sku.OuterId == umSkun.SkunID)
                                    {
                                        scolor_find = false;
                                        break;
                                    }
                                }
                                if (scolor_find)
                                {
                                    addSkuns.Add(umSkun);
                                }
                            }

                            #region 判断是否添加了新颜色或新尺码
                            // GetStatBytaobao11 chooses between two strategies. When it is false,
                            // any mismatch in SKUs calls AddSkuInExistsItem instead of sending
                            // quantities. When it is true, quantities are pushed directly and page
                            // SKUs missing from inventory are zeroed.
                            if (!UMProductBLL.Instance.GetStatBytaobao11(styleID))
                            {
                                if (addSkuns.Count > 0 || inSkus.Count > 0)
                                {
                                    // On this path only the SKU add/reconcile call runs; no
                                    // quantities are sent for existsSkus during this pass.
                                    AddSkuInExistsItem(numid, ref errmsg);
                                }
                                else
                                {
                                    //没有新加颜色或新码数情况下更新库存
                                        if (existsSkus.Count > 0)
                                        {
                                            // skuQttChanged is built as a run of "outerId:qty;"
                                            // pairs and sent to SkusUpdate in batches, together
                                            // with ivyType.
                                            string skuQttChanged = string.Empty;
                                            for (int i = 0; i < existsSkus.Count; i++)
                                            {
                                                string skuid = existsSkus[i].OuterId;
                                                // The quantity withheld for pending refunds is
                                                // subtracted and the result is clamped at zero. For
                                                // example, Quantity 3 with 5 withheld sends 0, and
                                                // Quantity 10 with 2 withheld sends 8.
                                                int withhold = GetSkuWithholdQty(skuid);
                                                //若退款未处理，可用库存为实际库存-待退款数量。
                                                string skuQuantity = (existsSkus[i].Quantity - withhold < 0 ? 0 : existsSkus[i].Quantity - withhold).ToString();
                                                // A batch is flushed before entry i is added
                                                // whenever i is a nonzero multiple of 19, so each
                                                // full batch holds 19 pairs. For example, with 45
                                                // SKUs, i=19 sends entries 0-18, i=38 sends 19-37,
                                                // and the final check at i=44 sends 38-44, which is
                                                // 7 pairs.
                                                if (i % 19 == 0 && i != 0)//每19件保存,4位sku,所以每次最多76个
                                                {
                                                    SkusUpdate(numid, ivyType, skuQttChanged);
                                                    //重置skuQttChanged
                                                    skuQttChanged = skuid + ":" + skuQuantity + ";";
                                                    // This logs the batch that has just been started,
                                                    // which at this point holds only entry i.
                                                    Log(skuQttChanged);
                                                }
                                                else
                                                {
                                                    skuQttChanged = skuQttChanged + skuid + ":" + skuQuantity + ";";
                                                }
                                                // This runs on the last index even if the flush
                                                // above has just run on it. With exactly 20 SKUs,
                                                // i=19 first sends 0-18 and then sends the single
                                                // pair for entry 19. With one SKU, the only batch is
                                                // sent here.
                                                if (i == existsSkus.Count - 1)
                                                {
                                                    //最后一次保存
                                                    SkusUpdate(numid, ivyType, skuQttChanged);
                                                    Log(skuQttChanged);
                                                }
                                            }

                                            #region 上架的商品直接把可用库存为0的颜色置0
                                            // Page SKUs with no inventory row are sent with
                                            // quantity 0, using the same 19-pair batching as
                                            // above.
                                            if (inSkus.Count > 0)
                                            {
                                                skuQttChanged = string.Empty;
                                                for (int i = 0; i < inSkus.Count; i++)
                                                {
                                                    string skuid = inSkus[i].OuterId;
                                                    string skuQuantity = "0";
                                                    if (i % 19 == 0 && i != 0)//每19件保存,4位sku,所以每次最多76个
                                                    {
                                                        SkusUpdate(numid, ivyType, skuQttChanged);
                                                        Log(skuQttChanged);
                                                        //重置skuQttChanged
                                                        skuQttChanged = skuid + ":" + skuQuantity + ";";
                                                    }
                                                    else
                                                    {
                                                        skuQttChanged = skuQttChanged + skuid + ":" + skuQuantity + ";";
                                                    }
                                                    if (i == inSkus.Count - 1)
                                                    {
                                                        //最后一次保存
                                                        SkusUpdate(numid, ivyType, skuQttChanged);
                                                        Log(skuQttChanged);
                                                    }
                                                }
                                            }
                                            #endregion

                                            //同步所以商品库存之后，如果款式状态为上架，重新调用商品上架，目的是更新进销存上架商品总数，目前上架只能是重新调用商品上架。
                                            if (stat == "instock") ItemListing(numid, 10, styleID, ref errmsg);

                                        }
                                        else if (inSkus.Count > 0)
                                        {
                                            //可用库存都为0，由于数量为0会导致淘宝更新商品数量这个接口传不了库存，所以直接下架。
                                            itemDelisting(numid, styleID, ref errmsg);
                                        }
                                }
                            }
                            #endregion
                            else
                            {
                                #region 有加色情况
                                // In this branch existsSkus are sent with their Onhand as matched,
                                // without subtracting withheld refund quantities as the other
                                // branch does.
                                string skuQttChanged = string.Empty;
                                //获取旧款中需要更新的sku，如果加色需要更新库存
                                if (existsSkus.Count > 0)
                                {
                                    for (int i = 0; i < existsSkus.Count; i++)
                                    {
                                        string skuid = existsSkus[i].OuterId;
                                        // Quantity here is the inventory Onhand assigned during
                                        // matching, not the figure the platform reported.
                                        int changedQtt = (int)existsSkus[i].Quantity;

                                        if (i % 19 == 0 && i != 0)//每19件保存,4位sku,所以每次最多76个
                                        {
                                            SkusUpdate(numid, ivyType, skuQttChanged);
                                            //重置skuQttChanged
                                            skuQttChanged = skuid + ":" + changedQtt.ToString() + ";";
                                            Log(skuQttChanged);
                                        }
                                        else
                                        {
                                            skuQttChanged = skuQttChanged + skuid + ":" + changedQtt.ToString() + ";";
                                        }

                                        if (i == existsSkus.Count - 1)
                                        {
                                            //最后一次保存
                                            SkusUpdate(numid, ivyType, skuQttChanged);
                                            Log(skuQttChanged);
                                        }
                                    }

                                }
                                #endregion


                                #region 商品下架情况
                                if (inSkus.Count > 0)
                                {
                                    // allDelist takes the return value of each SkusUpdate call in
                                    // turn, so only the result of the final batch decides whether
                                    // the item is delisted.
                                    bool allDelist = false;
                                    skuQttChanged = string.Empty;
                                    for (int i = 0; i < inSkus.Count; i++)
                                    {
                                        string skuid = inSkus[i].OuterId;

                                        if (i % 19 == 0 && i != 0)//每19件保存,4位sku,所以每次最多76个
                                        {
                                            allDelist=SkusUpdate(numid, ivyType, skuQttChanged);
                                            Log(skuQttChanged);
                                            //重置skuQttChanged
                                            skuQttChanged = skuid + ":" + "0" + ";";
                                        }
                                        else
                                        {
                                            skuQttChanged = skuQttChanged + skuid + ":" + "0" + ";";
                                        }

                                        if (i == inSkus.Count - 1)
                                        {
                                            //最后一次保存
                                            allDelist = SkusUpdate(numid, ivyType, skuQttChanged);
                                            Log(skuQttChanged);
                                        }
                                    }

                                    if (allDelist)
                                    {
                                        itemDelisting(numid, styleID, ref errmsg);
                                    }
                                }
                                #endregion

                            }
                            #region 更新库存登记簿
                            
                            // After either branch, an item whose captured status was instock is
                            // listed with the sum of Onhand over every inventory row. For example,
                            // rows of 3, 0 and 5 give 8. A total of 0 leaves the item unlisted.
                            if (stat == "instock")
                            {
                                int totalStyleQty = 0;
                                foreach (UmSkun umSkun in allSkuns)
                                {
                                    totalStyleQty += (int)umSkun.Onhand;
                                }
                                if (totalStyleQty > 0)
                                {
                                    ItemListing(numid, totalStyleQty, styleID, ref errmsg);
                                }
                            }
                            #endregion


                            // Each fetched inventory row is recorded with its timestamp and status
                            // Y. int.Parse throws if an Onhand value does not fit in an int, and
                            // that stops the remaining log entries and the cancel call.
                            foreach (UmSkun umSkun in allSkuns)
                            {
                                UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, umSkun.SkunID, umSkun.TimeStamp, int.Parse(umSkun.Onhand.ToString()), "Y", "");
                            }
                            // Pending on-hand movements are cancelled once per item for the whole
                            // style id, after all rows have been logged.
                            TSDK.UMSDKClient.CancelOnhandMovementByStyle(TaobaoSetting.UNION_MALL_CHANNELID, styleID);
                        }
                        else
                        {
                            //没有获取到该款号库存，如果商品上架，则下架

                            if (stat == "onsale")itemDelisting(numid, styleID, ref errmsg);
                        }
                        #endregion


                    }
                }
                else
                {
                    // No item exists on the platform for this style, so the style is handed to the
                    // add-item routine instead of being updated.
                    _tmallitem.TmallItemAdd(styleID, ref errmsg);

                }
            }
            else
            {
                Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "更新库存Error", "F");
            }
        }

        /// <summary>
        /// 更新淘宝平台款式库存，sku库存 遵循先上架后补色补码原则
        /// </summary>
        /// <param name="styleID">款号</param>
        /// <param name="errmsg">错误信息</param>
        public void updateSkuInvy(string styleID, ref string errmsg)
        {
            //在更新库存之前若TaobaoSetting.UNION_MALL_NAME不含这个商品则补色补码
            //然后再上架更新库存

            //1.预售款循环更新非预售款式库存
            //2.批量更新时若款号长度大于11则截取前11位
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            //保留原始款号，以便逆查库存
            string numStyle = styleID;

            // lstStyle holds only the single, possibly truncated, style id, so the outer loop runs
            // exactly once.
            List<string> lstStyle = new List<string>();
            lstStyle.Add(styleID);

            // This is decided once for the truncated input id. When it is true, only items whose
            // OuterId equals styleID are processed below.
            bool inPreSaleOnhand = UMProductBLL.Instance.checkStylePreSaleState(styleID, TaobaoSetting.UNION_MALL_ID); //判断循环款更新(预售款判断为循环款)


            foreach (string cblid in lstStyle)
            {
                styleID = cblid;

                // A style that fails the sync-state check is skipped with no log entry and no
                // change to errmsg.
                if (!UMProductBLL.Instance.Chk_styleSyncState(styleID, TaobaoSetting.UNION_MALL_ID)) continue;    //不能同步的款，直接跳过

                List<Item> slist = GetSearchItem(styleID, ref errmsg, true);//只获取商品的基础信息，不需要完整sku
                if (!string.IsNullOrEmpty(styleID) && slist != null)
                {
                    if (slist.Count > 0)
                    {
                        //遍历商品
                        foreach (var item in slist)
                        {
                            // styleID is reassigned to item.OuterId on the next line. In a presale
                            // run, later items are therefore compared against the OuterId of the
                            // last item that got past this check.
                            if (inPreSaleOnhand && styleID != item.OuterId) continue;   //若循环款则根据款号更新(预售款判断为循环款)

                            // From here on, the item's own outer id drives the Delisting check,
                            // the inventory lookup and all messages, instead of the truncated
                            // input.
                            styleID = item.OuterId;

                            List<Sku> itemSkus = item.Skus;
                            long numid = item.NumIid;

                            #region 判断商品是否要下架
                            //判断该痛苦是否下架处理，判断下架优先级最高
                            if (UMProductBLL.Instance.GetStyle_Specialproperty(TaobaoSetting.UNION_MALL_ID, styleID, "Delisting") && item.ApproveStatus != "instock")
                            {
                                itemDelisting(item.NumIid, styleID, ref errmsg);
                                // Unlike the other update methods, a delisted item here moves on
                                // to the next item rather than ending the loop.
                                continue;
                            }
                            string stat = item.ApproveStatus;
                            #endregion

                            //调用新库存接口添加判断hub是否可以同步库存
                            List<UmSkun> allSkuns = UMProductBLL.Instance.GetStyleWSInvy(styleID, TaobaoSetting.UNION_MALL_ID, 3);

                            #region 处理商品库存
                            // If there are inventory rows, quantities are pushed SKU by SKU and
                            // listing is decided. If there are none, the method waits, asks again,
                            // and may then delist.
                            if (allSkuns.Count > 0)
                            {
                                //更新sku库存
                                #region skuQuantityUpdateTophub
                                if (itemSkus != null)
                                {
                                    //将需要同步的统一更新
                                    bool shouldUpdateHub;
                                    // Every page SKU gets its NumIid set and its Quantity
                                    // replaced: by the matching row's Onhand, or by 0 when no row
                                    // has its OuterId. Matched rows get Status "Y", which the
                                    // listing step reads to spot rows absent from the page.
                                    foreach (Sku sku in itemSkus)
                                    {
                                        shouldUpdateHub = false;
                                        foreach (UmSkun allSkun in allSkuns)
                                        {
                                            sku.NumIid = numid;
                                            if (sku.OuterId == allSkun.SkunID)          //将接口里的skun赋给productbll.SKun 并将status置为Y
                                            {
                                                sku.Quantity = allSkun.Onhand;
                                                allSkun.Status = "Y";
                                                shouldUpdateHub = true;
                                                break;
                                            }
                                        }
                                        if(!shouldUpdateHub) sku.Quantity = 0;
                                    }

                                    #region logWSinvy
                                    bool changeFlag = true;
                                    #endregion

                                    //依次循环更新各sku数量
                                    string stringForLog = "";

                                    foreach (Sku sku in itemSkus)
                                    {
                                        // Guid.Empty is sent as the timestamp for a page SKU that
                                        // has no inventory row.
                                        System.Guid skn_timestamp = Guid.Empty;
                                        bool state_Allowin = true;          //目前仓库无用
                                        foreach (UmSkun skn in allSkuns)
                                        {
                                            if (sku.OuterId == skn.SkunID)
                                            {
                                                skn_timestamp = skn.TimeStamp;
                                                state_Allowin = skn.AllowIn;
                                                break;
                                            }
                                        }
                                        bool SkuUpdateFlag=false;

                                        // SkuUpdate is called once per page SKU, including those
                                        // forced to 0 above. Its boolean result only feeds the log
                                        // string.
                                        SkuUpdateFlag = SkuUpdate(sku.NumIid,
                                                                                           sku.Properties,
                                                                                           sku.Quantity,
                                                                                           sku.OuterId,
                                                                                           skn_timestamp,
                                                                                           ref errmsg);
                                      
                                        // Each SKU adds outerId|quantity|timestamp|Y-or-N followed
                                        // by a semicolon. For example, a SKU set to 4 whose update
                                        // succeeded adds its id, 4, its row guid and Y.
                                        stringForLog += (sku.OuterId + "|" + sku.Quantity.ToString() + "|"+skn_timestamp.ToString() + "|" + (SkuUpdateFlag ? "Y" : "N")+";");
                                    }

                                    // This is logged after all SKUs are processed, whether or not
                                    // the individual updates succeeded.
                                    Log("库存更新成功 更新为" + stringForLog);
                                }
                                #endregion
                                #region 商品上下架
                                //检查款式是否有补色补码，若有需要先更新完所有颜色再调用上架
                                bool upFlag = false;
                                // lastStepQtt sums Onhand over rows that matched a page SKU.
                                // upFlag becomes true if any row went unmatched, which means the
                                // page is missing a colour or size.
                                int lastStepQtt = 0;

                                if (stat == "instock")
                                {
                                    //检查Y标志
                                    foreach (UmSkun skn in allSkuns)
                                    {
                                        // A row counts only if its Status is exactly "Y"; any
                                        // other value, including null or empty, sets upFlag. For
                                        // example, rows of Y:4, Y:0 and unmatched:6 give
                                        // lastStepQtt 4 and upFlag true.
                                        if (skn.Status == "Y")
                                        {
                                            lastStepQtt += (int)skn.Onhand;
                                        }
                                        else
                                        {
                                            upFlag = true;
                                        }
                                    }

                                    //调用上架
                                    if (lastStepQtt > 0)
                                    {
                                        // The item is listed first with the matched total, and
                                        // missing colours and sizes are added afterwards.
                                        ItemListing(numid, lastStepQtt, styleID, ref errmsg);
                                        //调用补色补码前拿到errmsg的长度
                                        string errmsgLenght = errmsg;

                                        //若标志位为上架并且需要补色补码则调用补色补码
                                        if (upFlag)
                                        {
                                            // This runs only when some inventory row has no
                                            // matching page SKU.
                                            TmallItemUpdate(styleID, ref errmsg);
                                            Log(styleID + "商品补色补码成功", "");
                                        }

                                        // errmsgLenght is a snapshot taken after ItemListing, so
                                        // only text appended by TmallItemUpdate can make errmsg
                                        // longer here. Listing errors alone do not enter this
                                        // branch.
                                        if (errmsg.Length > errmsgLenght.Length)
                                        {
                                            //当返回错误是不能使用商品新增SKU功能的问题，录的新SKU返回空，不予理睬
                                            if (!errmsg.Contains("不允许做商品新增SKU或删除SKU操作"))
                                            {
                                                //出错前执行下架操作
                                                itemDelisting(numid, styleID, ref errmsg);
                                                // The item is delisted before the alert is built, so
                                                // the errmsg quoted in the mail body also holds any
                                                // text added by that delisting call.
                                                StringBuilder sbError = new StringBuilder();
                                                sbError.AppendLine("<span>淘宝 执行上架后更新款式出错，已下架该款式:");
                                                sbError.AppendLine("</br>");
                                                sbError.AppendLine("出错款式:" + styleID);
                                                sbError.AppendLine("</br>");
                                                sbError.AppendLine("出错信息:" + errmsg);
                                                sbError.AppendLine("</br>");
                                                sbError.AppendLine("详细参数: ");
                                                sbError.AppendLine("</br>");
                                                sbError.AppendLine("操作人:" + Environment.UserName);
                                                sbError.AppendLine("</br>");
                                                sbError.AppendLine("操作机号:" + Environment.MachineName);
                                                sbError.AppendLine("</br>");
                                                sbError.AppendLine("</span>");
                                                // Unlike the mail in GetItemsNew, the T-role
                                                // recipients here are looked up under the key
                                                // "taobaofail" rather than the mall id.
                                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID,"F"), Tools.Instance.GetEmailRole("taobaofail","T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID,"C"), "淘宝 上架后执行款式更新时出错", sbError.ToString());
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //所有款都为0需要上架商品才可,需要有补色补码标志位
                                        if (allSkuns.Count > 0)
                                        {
                                            // When the matched total is zero, an item with
                                            // unmatched rows is sent to TmallItemUpdate instead of
                                            // being listed. An item whose rows all matched but are
                                            // all zero is delisted.
                                            if (upFlag)
                                            {
                                                // item.OuterId equals styleID at this point, because
                                                // styleID was assigned from it at the top of the
                                                // loop.
                                                TmallItemUpdate(item.OuterId, ref errmsg);
                                                Log(styleID + "商品补色补码成功，返回信息：" + errmsg, "");
                                            }
                                            else
                                            {
                                                itemDelisting(numid, styleID, ref errmsg);
                                                Log(styleID + "商品已经下架", "");
                                            }
                                        }
                                    }
                                }

                                // This runs for every item status, not only instock. The first row
                                // whose Status is exactly string.Empty triggers one
                                // TmallItemUpdate and ends the loop. Rows with a null Status never
                                // match this test.
                                foreach (UmSkun skn in allSkuns)
                                {
                                    if (skn.Status == string.Empty)
                                    {
                                        //无状态标志，说明没成功更新该款库存，应继续为该款添加
                                        //上架标志位
                                        if (upFlag && lastStepQtt == 0) break;

                                        TmallItemUpdate(item.OuterId, ref errmsg);
                                        Log(styleID + "商品补色补码成功", "");
                                        break;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                //有款式无库存，可能新上款还没到库存，延时5秒再申请一次库存
                                //否则下架
                                System.Threading.Thread.Sleep(5000);
                                //调用新库存接口添加判断hub是否可以同步库存
                                allSkuns = UMProductBLL.Instance.GetStyleWSInvy(styleID, TaobaoSetting.UNION_MALL_ID, 3);
                                // The thread blocks for 5 seconds before asking again. Only an
                                // onsale item that still has no rows gets every page SKU zeroed
                                // and is then delisted. If the second query returns rows, nothing
                                // is updated in this call. An instock item whose OuterId differs
                                // from the original id is then passed to TmallItemAdd with the
                                // first 11 characters of numStyle.
                                if (stat == "onsale" && allSkuns.Count == 0)
                                {
                                    //库存为0将sku库存清为0为了防止将同款库存不为0的sku置为0需要传小于11位的款号，按款号查找数据库
                                    if (itemSkus != null)
                                    {
                                        //通过款号获取每个sku的taobao编码指, 将每个sku的可用库存置为0
                                        for (int i = 0; i < itemSkus.Count; i++)
                                        {
                                            // Each SKU is zeroed by its own call, with an empty
                                            // timestamp, the item's style id and a trailing mode
                                            // argument of 1.
                                            SkuQuantityUpdate(numid,
                                                            itemSkus[i].OuterId,
                                                            0, Guid.Empty,
                                                            ref errmsg,
                                                            styleID, 1);
                                        }
                                    }
                                    Log("延迟5秒后,连续2次获取库存均为0,所以执行下架操作");
                                    {
                                        itemDelisting(numid, styleID, ref errmsg);
                                    }
                                }
                                //商品上架 记录到新增颜色码队列--若进销存状态为上架且库存为0且不是原始款，则补色补码
                                if (allSkuns.Count == 0 && stat == "instock" && item.OuterId != numStyle)
                                {
                                    //调用商品补色补码方法
                                    _tmallitem.TmallItemAdd(numStyle.Substring(0, 11), ref errmsg);
                                }

                            }

                            #endregion
                        }
                    }
                    else
                    {
                        // An empty search result adds the item only if errmsg is still empty, and
                        // errmsg may hold text left by earlier calls in this method.
                        if (string.IsNullOrEmpty(errmsg))
                        {
                            //新增商品的接口
                            _tmallitem.TmallItemAdd(styleID, ref errmsg);
                        }
                    }
                }
                else
                {
                    // The item is added when errmsg is null or empty, when it contains the
                    // already-deleted message, or when it contains the no-such-item message.
                    // errmsg is cleared first, so afterwards it holds only add-item errors.
                    if (!(!string.IsNullOrEmpty(errmsg) && !errmsg.Contains("该商品已被删除")) || errmsg.Contains("没有该商品"))
                    {
                        errmsg = "";
                        //新增商品的接口
                        _tmallitem.TmallItemAdd(styleID, ref errmsg);
                    }
                }
            }
        }
        
        /// <summary>
        /// sku结算
        /// </summary>
        /// <param name="skunID"></param>
        /// <param name="errmsg"></param>
        public void UpdateSkuQuantity(string skunID, ref string errmsg)
        {
            // skunID must be at least 11 characters long or Substring throws. The split conversion
            // below also reads positions 11 to 14, so it needs at least 15.
            string styleID = skunID.Substring(0, 11); //取款号
            string realStyleID = string.Empty;
            string originStyleID = string.Empty;
            string fakeStyleID = string.Empty;
            string saleStyled = string.Empty;

            List<string> lstStyle = new List<string>();
            // The loop runs once, over the full SKU id.
            lstStyle.Add(skunID);

            foreach (string cblid in lstStyle)
            {
                //sku授权过滤 把CBL分割款取消同步授权
                if (!UMProductBLL.Instance.Chk_styleSyncState(styleID, TaobaoSetting.UNION_MALL_ID)) continue;

                // The sync check above used the 11-character style. From here styleID holds the
                // full SKU id, so the split lookup and the item search both receive the whole
                // code.
                styleID = cblid;

                #region CBL分割款

                //处理CBL分割款
                IDictionary splitProperty = UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID, styleID);
                // A split configuration maps a SKU from its split style and colour to the one
                // actually sold. For example, a SKU made of style S, colour 03 and size 2X, with a
                // colour entry whose SplitStyle is S, SplitColor is 03, FakeStyle is F and
                // FakeColor is 07, becomes F + 07 + 2X. If the entry has no FakeStyle, its
                // SourceStyle and SourceColor are used instead.
                if (splitProperty != null)
                {
                    realStyleID = styleID;

                    originStyleID = (string)splitProperty["sourcestyle"];
                    fakeStyleID = ((string)splitProperty["fakestyle"]).Trim();

                    List<SplitColr> cblColorList = (List<SplitColr>)splitProperty["colors"];

                    //转换SKU
                    foreach (SplitColr color in cblColorList)
                    {
                        // Only the first matching colour entry is applied. If no entry matches,
                        // skunID is left unchanged.
                        if (color.SplitStyle == skunID.Substring(0, 11) && color.SplitColor == skunID.Substring(11, 2))
                        {
                            skunID = (!string.IsNullOrEmpty(color.FakeStyle) ? color.FakeStyle : color.SourceStyle)
                                + (!string.IsNullOrEmpty(color.FakeStyle) ? color.FakeColor : color.SourceColor)
                                + skunID.Substring(13, 2);
                            break;
                        }
                    }
                }
                else
                {
                    originStyleID = styleID;
                }

                saleStyled = string.IsNullOrEmpty(fakeStyleID) ? originStyleID : fakeStyleID;//销售的，如果没配虚拟款则为原款

                #endregion

                // This search goes through _tmallitem rather than through the class's own
                // GetSearchItem, which updateSkuInvy uses.
                List<Item> slist = _tmallitem.GetSearchItem(styleID, ref errmsg, true);//只获取商品的基础信息，不需要完整sku
                if (!string.IsNullOrEmpty(styleID) && slist != null)
                {
                    if (slist.Count > 0)
                    {
                        //遍历商品
                        foreach (var item in slist)
                        {
                            // styleID becomes the item's outer id, which then serves as the key
                            // for the Delisting check, the inventory lookup and the queue entry.
                            styleID = item.OuterId;

                            List<Sku> itemSkus = item.Skus;
                            long numid = item.NumIid;
                            #region 判断商品是否要下架
                            //判断该款是否下架处理，判断下架优先级最高
                            if (UMProductBLL.Instance.GetStyle_Specialproperty(TaobaoSetting.UNION_MALL_ID, styleID, "Delisting") && item.ApproveStatus != "instock")
                            {
                                itemDelisting(item.NumIid, styleID, ref errmsg);
                                // This break stops processing of every remaining item, not just
                                // this one.
                                break;
                            }
                            string stat = item.ApproveStatus;
                            #endregion

                            //调用新库存接口添加判断hub是否可以同步库存
                            List<UmSkun> allSkuns = UMProductBLL.Instance.GetStyleWSInvy(styleID, TaobaoSetting.UNION_MALL_ID, 3);

                            Log("更新库存:" + skunID);
                            // With inventory rows present, an instock item is re-synced as a whole
                            // style, while any other status updates only this one SKU.
                            if (allSkuns.Count > 0)
                            {
                                if (stat == "instock")
                                {
                                    // updateSkuInvy truncates the id to 11 characters and repeats
                                    // the search and the inventory fetch by itself.
                                    updateSkuInvy(styleID, ref errmsg);//上架款式整款更新库存,sku找不到可以自动补色补码
                                }
                                else
                                {
                                    bool skuFinded = false;
                                    //库存操作无法更新上校的款，只能更新下架款
                                    //整款库存转sku,这里是进销存操作库存之后，去更新电商sku的操作
                                    foreach (var skun in allSkuns)
                                    {
                                        // Only the row whose SkunID equals the possibly remapped
                                        // skunID is used, and the loop stops after that row
                                        // whether or not the page has the SKU.
                                        if (skun.SkunID == skunID)
                                        {
                                            bool findSku = false;
                                            foreach (var sku in itemSkus)
                                            {
                                                if (sku.OuterId.ToString() == skunID)
                                                {
                                                    findSku = true;
                                                    break;
                                                }
                                            }
                                            //通过sku ID取 sku detail
                                            if (findSku)
                                            {
                                                // The page has this SKU, so its quantity is set to
                                                // the row's Onhand, using the row's timestamp.
                                                SkuQuantityUpdate(numid,
                                                                skunID,
                                                                skun.Onhand,
                                                                skun.TimeStamp,
                                                                ref errmsg,
                                                                styleID, 1);

                                            }
                                            else if (!findSku)
                                            {
                                                // The page lacks this SKU. Unless it is in a holding
                                                // plan for the channel, the first 11 characters of
                                                // styleID are queued under TAOBAOADDCOLORSIZE for a
                                                // later colour and size add.
                                                bool inhold = UMProductBLL.Instance.CheckStyleInHoldingPlan(TaobaoSetting.UNION_MALL_CHANNELID.ToString(), skunID);
                                                if (!inhold)
                                                {
                                                    Log("页面没有sku" + skunID  + ",插入补色补码队列");
                                                    Tools.Instance.InsertUnexeh("TAOBAOADDCOLORSIZE", "Product", "UpdateOnhand", styleID.Substring(0, 11));

                                                }
                                            }
                                            //增加判断设置标志位，跳出本次结算
                                            skuFinded = true;
                                            break;
                                        }
                                    }

                                    // No inventory row exists for this SKU, so it is set to 0 on
                                    // the page with an empty timestamp.
                                    if (!skuFinded)
                                    {
                                        SkuQuantityUpdate(numid,
                                                                skunID,
                                                                0,                          //因为是按单条SkunID更新所以timeStamp置为空
                                                                Guid.Empty,
                                                                ref errmsg,
                                                                styleID, 1);
                                    }
                                }
                            }
                            else
                            {
                                //款式无库存，下架款式
                                //如果款式为上架情况下，没有获取进销存库存则将款式下架。
                                if (stat == "onsale" && allSkuns.Count == 0)
                                {
                                    //库存为0将sku库存清为0为了防止将同款库存不为0的sku置为0需要传小于11位的款号，按款号查找数据库
                                    //通过款号获取每个sku的taobao编码指, 将每个sku的可用库存置为0
                                    System.Threading.Thread.Sleep(5000);
                                    // Inventory is fetched again after a 5-second block. Only if
                                    // the onsale item still has no rows are all its page SKUs
                                    // zeroed and the item delisted.
                                    allSkuns = UMProductBLL.Instance.GetStyleWSInvy(styleID, TaobaoSetting.UNION_MALL_ID, 3);
                                    if (stat == "onsale" && allSkuns.Count == 0)
                                    {
                                        for (int i = 0; i < itemSkus.Count; i++)
                                        {
                                            SkuQuantityUpdate(numid,
                                                            itemSkus[i].OuterId,
                                                            0, Guid.Empty,
                                                            ref errmsg,
                                                            styleID, 1);
                                        }
                                        Log("延迟5秒后,连续2次获取库存均为0,所以执行下架操作");
                                        {
                                            itemDelisting(numid, styleID, ref errmsg);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "更新库存Error", "F");
                }
            }
            // This is logged once at the end with the possibly remapped skunID, whichever path was
            // taken.
            Log("结算:" + skunID);
        }

        /// <summary>
        /// Single-SKU sync that skips the style sync-state check. It remaps split styles as
        /// UpdateSkuQuantity does, then updates the matching page SKU either by a positive
        /// difference when addByIncrement is true, or by the absolute Onhand otherwise.
        /// </summary>
        public void UpdateSkuQuantity2(string skunID, ref string errmsg, bool addByIncrement = true)
        {

            string styleID = skunID.Substring(0, 11); //取款号
            string realStyleID = string.Empty;
            string originStyleID = string.Empty;
            string fakeStyleID = string.Empty;
            string saleStyled = string.Empty;

            List<string> lstStyle = new List<string>();

            lstStyle.Add(skunID);

            foreach (string cblid in lstStyle)
            {

                styleID = cblid;

                #region CBL分割款


                //处理CBL分割款
                IDictionary splitProperty = UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID, styleID);
                if (splitProperty != null)
                {
                    realStyleID = styleID;

                    originStyleID = (string)splitProperty["sourcestyle"];
                    fakeStyleID = ((string)splitProperty["fakestyle"]).Trim();

                    List<SplitColr> cblColorList = (List<SplitColr>)splitProperty["colors"];

                    //转换SKU
                    foreach (SplitColr color in cblColorList)
                    {
                        if (color.SplitStyle == skunID.Substring(0, 11) && color.SplitColor == skunID.Substring(11, 2))
                        {
                            skunID = (!string.IsNullOrEmpty(color.FakeStyle) ? color.FakeStyle : color.SourceStyle)
                                + (!string.IsNullOrEmpty(color.FakeStyle) ? color.FakeColor : color.SourceColor)
                                + skunID.Substring(13, 2);
                            break;
                        }
                    }
                }
                else
                {
                    originStyleID = styleID;
                }

                saleStyled = string.IsNullOrEmpty(fakeStyleID) ? originStyleID : fakeStyleID;//销售的，如果没配虚拟款则为原款

                #endregion

                // The third search argument is the inverse of addByIncrement.
                List<Item> slist = _tmallitem.GetSearchItem(styleID, ref errmsg, !addByIncrement);//只获取商品的基础信息，不需要完整sku

                string preSaleItem = Tools.Instance.getTmallPreSaleItem(styleID);

                if (!string.IsNullOrEmpty(styleID) && slist != null)
                {
                    if (slist.Count > 0)
                    {
                        //遍历商品
                        foreach (var item in slist)
                        {
                            styleID = item.OuterId;

                            List<Sku> itemSkus = item.Skus;
                            long numid = item.NumIid;
                            #region 判断商品是否要下架
                            //判断该款是否下架处理，判断下架优先级最高
                            if (UMProductBLL.Instance.GetStyle_Specialproperty(TaobaoSetting.UNION_MALL_ID, styleID, "Delisting") && item.ApproveStatus != "instock")
                            {
                                itemDelisting(item.NumIid, styleID, ref errmsg);
                                break;
                            }
                            string stat = item.ApproveStatus;
                            #endregion

                            //调用新库存接口添加判断hub是否可以同步库存
                            List<UmSkun> allSkuns = UMProductBLL.Instance.GetStyleWSInvy(styleID, TaobaoSetting.UNION_MALL_ID, 3);

                            Log("更新库存:" + skunID);
                            // Nothing is sent when there are no inventory rows, when no row
                            // matches skunID, or when the page lacks that SKU. This method has no
                            // delisting path.
                            if (allSkuns.Count > 0)
                            {
                                bool skuFinded = false;

                                foreach (UmSkun skun in allSkuns)
                                {
                                    string beforeQtt = "";
                                    string changedQtt = "";

                                    if (skun.SkunID == skunID)
                                    {
                                        long qty = skun.Onhand;

                                        foreach (Sku sku in itemSkus)
                                        {
                                            if (sku.OuterId == skunID)
                                            {
                                                beforeQtt = sku.Quantity.ToString();
                                                changedQtt = qty.ToString();
                                                //通过sku ID取 sku detail
                                                int withhold = 0;

                                                if (addByIncrement)
                                                {
                                                    // The difference is the inventory figure minus what
                                                    // the page already holds and what it withholds;
                                                    // withhold is fixed at 0. For example, Onhand 12
                                                    // with page Quantity 8 and WithHoldQuantity 1 gives
                                                    // 3, which is sent. Onhand 8 with the same page
                                                    // gives -1 and nothing is sent, so decreases are
                                                    // never pushed in this mode.
                                                    qty = qty - withhold - sku.Quantity - sku.WithHoldQuantity;
                                                    // errmsg is cleared so that the record saved below
                                                    // carries only the error text from
                                                    // SkuQuantityUpdate2.
                                                    errmsg = string.Empty;
                                                    if (qty > 0)
                                                    {
                                                        #region 不进行退款更新
                                                        SkuQuantityUpdate2(numid,
                                                        skunID,
                                                        qty,
                                                        skun.TimeStamp,
                                                        ref errmsg,
                                                        styleID, 2);

                                                        // The record stores the page quantity as the before
                                                        // value, Onhand as the changed value, and the sent
                                                        // difference, together with errmsg and the row
                                                        // timestamp.
                                                        UMProductBLL.Instance.saveSkuInvyUpdate(TaobaoSetting.UNION_MALL_CHANNEL, skunID, beforeQtt, changedQtt, qty.ToString(), errmsg, skun.TimeStamp.ToString());
                                                        #endregion
                                                        skuFinded = true;
                                                    }
                                                }
                                                else
                                                {
                                                    // Non-incremental mode sends the absolute Onhand
                                                    // with a mode argument of 2 and writes no update
                                                    // record.
                                                    SkuQuantityUpdate(numid,
                                                   skunID,
                                                   qty,
                                                   skun.TimeStamp,
                                                   ref errmsg,
                                                   styleID, 2);
                                                }

                                                break;
                                            }
                                        }

                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "更新库存Error", "F");
                }
            }
            Log("结算:" + skunID);
        }
        #endregion 

        #region 修改退款率
        /// <summary>
        /// 修改退款率
        /// </summary>
        /// <param name="badlist"></param>
        public void updaterefundratio(ref List<string> badlist)
        {
            string errmsg = string.Empty;
            // Items are collected from both the on-sale list and the inventory list. Errors from
            // those fetches go only into this local errmsg.
            List<Item> items = GetOnSaleItems(ref errmsg);
            items.AddRange(GetInventoryItems(ref errmsg));
            for (int i = 0; i < items.Count; i++)
            {
                ItemUpdateRequest req = new ItemUpdateRequest();
                req.NumIid = items[i].NumIid;
                // AuctionPoint is set to 5 for each item; NumIid is the only other field set on
                // the request.
                req.AuctionPoint = 5;//退款率
                try
                {
                    // Each item is sent as its own request, authorised with the session looked up
                    // for the mall id.
                    ItemUpdateResponse response = TaobaoAPI.Instance.TopClient.Execute(
                        req,
                        TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID)
                    );
                    // Callers learn of a failure only through badlist, which must be non-null and
                    // collects the item's OuterId. The error details build up in the local errmsg
                    // and are not returned.
                    if (response.IsError)
                    {
                        badlist.Add(items[i].OuterId);
                        errmsg = errmsg + "|" + response.SubErrMsg;
                    }
                }
                catch (Exception e)
                {
                    badlist.Add(items[i].OuterId);
                    errmsg = errmsg + "|" + e;
                }
            }
        }
        #endregion
    }
}
