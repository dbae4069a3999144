/*
 * Synchronizes the store's products with a Taobao seller shop. Most public ISyncProduct members
 * forward a style id, or nothing, to worker methods and pass the shared Errmsg field by reference,
 * so failures pile up there instead of being thrown. Items are found in two ways: GetItemsNew
 * pages through the whole shop listing with a SyncServiceClient, while GetSearchItem resolves one
 * style id by trying stored mall ids, then an outer-id search, then a stored numeric id. Both
 * GetSkus overloads write each listing found, and each of its SKUs, back through UMProductBLL with
 * an on-sale flag. ImageAllDel walks the picture categories and deletes unreferenced pictures in a
 * date range, and lookup errors are logged and, when the SendEmailStat app setting is "Y", mailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallSync.tmallsync;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api;
using Top.Api.Util;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;
using Tiger.Common;
using System.Configuration;
using System.Collections;
using UnionMallBll;
namespace UnionMallSync.TBC2C
{
    public partial class TBC2CProduct : Handler,ISyncProduct
    {
        TaobaoSDK _tsdk;
        /// <summary>
        /// Creates the SDK wrapper on the first read and returns that same instance on every later
        /// read.
        /// </summary>
        private TaobaoSDK TSDK
        {
            get
            {
                if (_tsdk == null) { _tsdk = new TaobaoSDK(); }
                return _tsdk;
            }
        }
        /// <summary>
        /// The type argument is not used; the call behaves exactly like the parameterless
        /// DownloadSku.
        /// </summary>
        public void DownloadSku(string type)
        {
            DownloadSku();
        }
        /// <summary>
        /// Collects the top-level picture categories (parent id 0) and their direct children, two
        /// levels only, then deletes the unreferenced pictures in the fdat to tdat range in each
        /// one. Each failure overwrites errmsg, so only the last failing response's message is
        /// left.
        /// </summary>
        public void ImageAllDel(DateTime fdat, DateTime tdat, ref string errmsg)
        {
            Top.Api.Request.PictureCategoryGetRequest req = new PictureCategoryGetRequest();
            req.ParentId = 0L;
            var rsp = TaobaoClient.Instance.SyncClient.PictureCategoryGetExecute2(req, TBC2CSetting.UNION_MALL_NAME);
            List<string> Catgs = new List<string>();
            foreach (PictureCategory cat in rsp.PictureCategories)
            {
                Catgs.Add(cat.PictureCategoryId.ToString());
                // The same request object is reused with ParentId set to this category, so the
                // second call lists its children; deeper levels are never requested.
                req.ParentId = cat.PictureCategoryId;
                var rsp2 = TaobaoClient.Instance.SyncClient.PictureCategoryGetExecute2(req, TBC2CSetting.UNION_MALL_NAME);
                foreach (PictureCategory subcat in rsp2.PictureCategories)
                {
                    Catgs.Add(subcat.PictureCategoryId.ToString());
                }
            }

            PictureGetRequest req1 = new PictureGetRequest();
            
            foreach (string catg in Catgs)
            {
                // This page-1 request, 100 pictures newest first, only checks whether the category
                // can be listed before the full paging below.
                req1.PictureCategoryId = long.Parse(catg);
                req1.OrderBy = "time:desc";
                req1.StartDate = fdat;
                req1.EndDate = tdat;
                req1.PageNo = 1;
                req1.PageSize = 100;
                PictureGetResponse rsp1 = TaobaoClient.Instance.SyncClient.PictureGetExecute2(req1, TBC2CSetting.UNION_MALL_NAME);
                if (!rsp1.IsError)
                {
                    // Pages are requested from 9999 down to 1, so deleting pictures on one page
                    // never shifts a page still to come; the loop stops only on a failed page, so
                    // it makes every request even where the listing has no pictures. The
                    // first request above, for page 1 only, decides whether any of these run for
                    // the category.
                    for (int i = 9999; i >= 1; i--)
                    {
                        // An exception on one page is swallowed, and the loop goes on to the next
                        // lower page.
                        try
                        {
                            // A new request is built for each page, so no setting from an earlier
                            // page carries over.
                            req1 = new PictureGetRequest();
                            req1.PictureCategoryId = long.Parse(catg);
                            req1.OrderBy = "time:desc";
                            req1.StartDate = fdat;
                            req1.EndDate = tdat;
                            req1.PageNo = i;
                            req1.PageSize = 100;
                            rsp1 = TaobaoClient.Instance.SyncClient.PictureGetExecute2(req1, TBC2CSetting.UNION_MALL_NAME);
                            string pids = string.Empty;
                            if (!rsp1.IsError)
                            {
                                foreach (Picture pic in rsp1.Pictures)
                                {
                                    // Pictures still referenced by a listing are kept; only the
                                    // others are deleted.
                                    if (!pic.Referenced)
                                    {
                                        // pids holds just this picture's id and a trailing comma,
                                        // so each picture gets its own delete request, and the
                                        // delete response is not checked.
                                        pids = pic.PictureId + ",";
                                        //删除此图片
                                        Top.Api.Request.PictureDeleteRequest req2 = new PictureDeleteRequest();
                                        req2.PictureIds = pids;
                                        var rsp2 = TaobaoClient.Instance.SyncClient.PrictureDeleteExcute2(req2, TBC2CSetting.UNION_MALL_NAME);
                                    }
                                }
                            }
                            else
                            {
                                // A failed page stops the paging for this category, and its
                                // error is kept in errmsg.
                                errmsg = rsp1.ErrMsg;
                                break;
                            }
                        }
                        catch { }
                    }
                }
                else
                {
                    // The category's page-1 request failed, so none of its pages are scanned, and
                    // this message replaces any earlier one in errmsg.
                    errmsg = rsp1.ErrMsg;
                }
            }
        }
        /// <summary>
        /// Builds the description HTML for a style from the stored description and one colour, then
        /// passes both to GetHtmlDesc for this mall.
        /// </summary>
        public string GetHtml(string styleID)
        {
            string htmldesc = UMProductBLL.Instance.GetStyleDesc(styleID);
            // The colour comes from the style's "UpdateImage" setting for this mall; when that is
            // empty or null, the style's default colour is used instead.
            string color = UMProductBLL.Instance.GetStyleSetting(TBC2CSetting.UNION_MALL_ID, styleID, "UpdateImage");
            if (string.IsNullOrEmpty(color))
                color = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            htmldesc = UMProductBLL.GetHtmlDesc(TBC2CSetting.UNION_MALL_ID, styleID, color, htmldesc);
            return htmldesc;
        }

        /// <summary>
        /// Finds the shop items for the style and updates the images of each one; errors collect in
        /// Errmsg.
        /// </summary>
        public void UpdateImageByProp(string styleID)
        {
            ItemImageUpdateByStyle(styleID, ref Errmsg);
        }
        public void UpdateImageByProp()
        {
            ItemImageUpdate(ref Errmsg);
        }
        public void UpdateSkuImageByProp()
        {
            SkuImageUpdate(ref Errmsg);
        }
        public string GetImgUrl(string filename, string name)
        {
            string result = string.Empty;

            return result;
        }
        /// <summary>
        /// Only the exact, case-sensitive value "ALL" runs the all-items routine; any other value
        /// is taken as a single style id.
        /// </summary>
        public void UpdateDesc(string styleID)
        {
            if (styleID == "ALL")
                ItemUpdateSkuPhotoAll(ref Errmsg);
            else
                ItemUpdateDesc(styleID, ref Errmsg);
        }
        public IDictionary GetStylItem(string styleID)
        {
            return GetStyleIDItem(styleID, ref Errmsg);
        }
        public void UpdateDesc()
        {
            ItemUpdateSkuPhotoAll(ref Errmsg);
        }
        public void UpdateImage(string styleID)
        {
            ItemImageUpdate(styleID, ref Errmsg);
        }

        /// <summary>
        /// This overload takes its own Errmsg parameter, which hides the shared field, so errors go
        /// to the caller's variable rather than to the class state.
        /// </summary>
        public void ItemVerticalImageUpdate(string styleID, ref string Errmsg)
        {
            ItemImageUpdate(styleID, 5, ref Errmsg);
        }
        public void FreeShipping()
        {
            UpdateOnSaleFreeShipping(ref Errmsg);
        }
        /// <summary>
        /// FreeShipping and Shipping for one style differ only in the flag passed: true here and
        /// false in Shipping.
        /// </summary>
        public void FreeShipping(string styleID)
        {
            UpdateShipping(styleID, true, ref Errmsg);
        }
        public void Shipping()
        {
            UpdateOnSaleShipping(ref Errmsg);
        }
        public void Shipping(string styleID)
        {
            UpdateShipping(styleID, false, ref Errmsg);
        }
        /// <summary>
        /// One style can map to several MSTYLE values, and each gets its own price update. A
        /// failure on one does not stop the rest, because errors only collect in Errmsg.
        /// </summary>
        public void UpdatePrice(string styleID)
        {
            List<string> MSTYLEs = UMProductBLL.Instance.GetMSTYLE(styleID);
            foreach (string mstyle in MSTYLEs)
            {
                ItemUpdatePrice(mstyle, ref Errmsg);
            }
        }

        public void UpdatePrice()
        {
            ItemUpdatePriceAll(ref Errmsg);
        }
        public void UpdateOnhand()
        {
            UpdateInvy_All(ref Errmsg);
        }
        /// <summary>
        /// A styleID of exactly 15 characters goes to UpdateSkuQuantity; any other length goes to
        /// updateSkuInvy. A null styleID throws on the Length check.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            if (styleID.Length == 15)
            {
                UpdateSkuQuantity(styleID, ref Errmsg);
            }
            else
            {
                updateSkuInvy(styleID, ref Errmsg);
            }
        }

        public void UploadProduct()
        {
        }
        public void UploadProduct(string styleID)
        {
            ItemAdd(styleID, true, ref Errmsg);
        }
        public void DownloadSku()
        {
            GetSkus(ref Errmsg);
        }

        /// <summary>
        /// Category and property updates both run the same full item update, ItemUpdateALL.
        /// </summary>
        public void UpdateCategory(string styleID)
        {
            ItemUpdateALL(styleID, ref Errmsg);
        }
        public void UpdateProperties(string styleID)
        {
            ItemUpdateALL(styleID, ref Errmsg);

        }

        public void UpdateOnsale(string style)
        {
            itemonsale(style);
        }
        public void UpdateInstock(string style)
        {
            iteminstock(style);
        }

        #region Export
        /// <summary>
        /// Rebuilds the stored listing and SKU ids for the whole shop from every item, whatever its
        /// approval status. Product rows are keyed by UNION_MALL_ID, and SKU rows by
        /// UNION_MALL_CHANNELID.
        /// </summary>
        private void GetSkus(ref string errmsg)
        {
            // Download errors go into a separate variable, so only this download decides whether
            // to go on. Text already in errmsg does not block the clear-and-reload.
            string fetchErr = string.Empty;
            List<Item> items = GetItemsNew(tmallsync.Approve_Status.ALL, ref fetchErr);
            if (!string.IsNullOrEmpty(fetchErr))
            {
                errmsg = errmsg + fetchErr;
                return;
            }
            // All stored SKU ids for this site are deleted before the listings are read back. If
            // the download reports an error, nothing is cleared.
            UnionMallBll.UMProductBLL.Instance.DelSkuIDBySite(TBC2CSetting.UNION_MALL_ID);
            foreach (Item item in items)
            {
                // Items without an outer id cannot be matched to a style, so they are not stored
                // at all.
                if (string.IsNullOrEmpty(item.OuterId))
                {
                    continue;
                }
                // 产品
                if (item.ApproveStatus == "onsale")
                {
                    // The last argument is "0" when the approve status is exactly "onsale" and "1"
                    // for any other status, such as "instock".
                    UnionMallBll.UMProductBLL.Instance.GetSku(TBC2CSetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "0");
                }
                else
                {
                    UnionMallBll.UMProductBLL.Instance.GetSku(TBC2CSetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "1");
                }
                //产品SKU
                if (item.Skus == null) continue;
                foreach (Sku sku in item.Skus)
                {
                    if (item.ApproveStatus == "onsale")
                    {
                        UnionMallBll.UMProductBLL.Instance.GetSku(TBC2CSetting.UNION_MALL_CHANNELID, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "0");
                    }
                    else
                    {
                        UnionMallBll.UMProductBLL.Instance.GetSku(TBC2CSetting.UNION_MALL_CHANNELID, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "1");
                    }
                }
            }
        }
        #endregion

        public void GetPicCatalog(string catgID)
        {
            Top.Api.Request.PictureCategoryGetRequest req = new PictureCategoryGetRequest();
            req.PictureCategoryId = long.Parse(catgID);
            var rsp = TaobaoClient.Instance.SyncClient.PictureCategoryGetExecute2(req, TBC2CSetting.UNION_MALL_NAME);

        }
        /// <summary>
        /// 按StyleID获取并保存SKU ID
        /// </summary>
        public void GetSkus(string styleID,ref string errmsg)
        {
            // The id is cut to its first 11 characters before lookup; for example, a 13-character
            // id such as "ABC12345678XL" becomes "ABC12345678". Unlike the full GetSkus, nothing
            // stored is deleted first, so rows for other styles are kept.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);

            List<Item> items = GetSearchItem(styleID, ref errmsg, true);

            // GetSearchItem returns null when every lookup path fails, and errmsg then holds the
            // reasons.
            if (items == null) return;

         foreach (Item item in items)
            {
                if (string.IsNullOrEmpty(item.OuterId))
                {
                    continue;
                }
                // 产品
                if (item.ApproveStatus == "onsale")
                {
                    UnionMallBll.UMProductBLL.Instance.GetSku(TBC2CSetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "0");
                }
                else
                {
                    UnionMallBll.UMProductBLL.Instance.GetSku(TBC2CSetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "1");
                }
                //产品SKU
                if (item.Skus == null) continue;
                foreach (Sku sku in item.Skus)
                {
                    if (item.ApproveStatus == "onsale")
                    {
                        UnionMallBll.UMProductBLL.Instance.GetSku(TBC2CSetting.UNION_MALL_CHANNELID, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "0");
                    }
                    else
                    {
                        UnionMallBll.UMProductBLL.Instance.GetSku(TBC2CSetting.UNION_MALL_CHANNELID, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "1");
                    }
                }
            }
        }
        #region Item             
        /// <summary>
        /// Downloads the shop's items with the given approval status, 100 per page starting at page
        /// 0. Each entry is parsed into a full Item, and only items that parsed without error are
        /// returned.
        /// </summary>
        public List<Item> GetItemsNew(tmallsync.Approve_Status stat, ref string errmsg)
        {
            List<Item> items = new List<Item>();
            int pageNo = 0;
            while (true)
            {
                // An exception on any call ends the loop, adding its message to errmsg only once.
                try
                {
                    // A new service client is created for every page.
                    SyncServiceClient itemSvc = new SyncServiceClient();
                   
                    GetItemsResponse rsp = itemSvc.GetItems(stat, pageNo, 100, TBC2CSetting.UNION_MALL_NAME);

                    if (rsp.IsError)
                    {
                        
                        // An error response replaces errmsg instead of appending to it. The
                        // page-count check below still runs, so paging can go on past a failed
                        // page.
                        errmsg = rsp.ErrMsg;
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sbMsg = new StringBuilder();
                            sbMsg.AppendLine("<span>TBC2C 运行ItemsOnsaleGetResponse时出错:");
                            sbMsg.AppendLine("</br>");
                            sbMsg.AppendLine("出错信息:" + rsp.ErrMsg);
                            sbMsg.AppendLine("</br>");
                            sbMsg.AppendLine("error code: " + rsp.ErrMsg);
                            sbMsg.AppendLine("</br>");
                            sbMsg.AppendLine("详细参数: ");
                            sbMsg.AppendLine("</br>");
                            sbMsg.AppendLine("</br>");
                            sbMsg.AppendLine("操作人: " + Environment.UserName);
                            sbMsg.AppendLine("</br>");
                            sbMsg.AppendLine("操作机号: " + Environment.MachineName);
                            sbMsg.AppendLine("</br>");
                            sbMsg.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemsOnsaleGetResponse方法时出错", sbMsg.ToString());
                        }
                    }
                    else
                    {
                        foreach (GetItemResponse item in rsp.Items)
                        {
                            // Each entry carries a raw item response, which is parsed here;
                            // entries whose parsed response is an error are skipped without a
                            // message.
                            ItemSellerGetResponse det = TopUtils.ParseResponse<ItemSellerGetResponse>(item.ItemResponse);
                            if (!det.IsError)
                            {
                                // The status comparison is lowercased, so "InStock" also matches.
                                // DateTime.Parse throws on a bad Created value, and the catch
                                // below then ends all paging.
                                if ((DateTime.Parse(det.Item.Created)) <= DateTime.Now.AddMonths(-24) && det.Item.ApproveStatus.ToLower() == "instock")
                                {
                                    //不同步创建时间超过2年且已下线的宝贝
                                    continue;
                                }
                                // Duplicates are found with the list's default equality for Item.
                                if (!items.Contains(det.Item))
                                    items.Add(det.Item);
                            }
                        }
                    }
                    // Integer division sets the last page index. For a count of 250, 250/100 = 2,
                    // so pages 0, 1 and 2 are requested. For a count of 0, only page 0 is
                    // requested.
                    if (pageNo < rsp.Count / 100)
                    {
                        pageNo++;
                    }
                    else
                    {
                        break;
                    }


                }
                catch (Exception e)
                {
                    
                    // errmsg is used with Contains here, so it must not be null when the method is
                    // called.
                    if (!errmsg.Contains(e.Message))
                        errmsg += e.Message + " ";

                    Log(e.Message,"F");
                    break;
                }
            }

            return items;
        }

        /// <summary>
        /// Mail failures are swallowed, so a mail problem never interrupts a sync run.
        /// </summary>
        private void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
        {
            try
            {
                Tiger.Common.SystemFunction.SendMail(from, to, CC, errTitle, errMsg);
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Updates the images of every shop item the style resolves to, one by numeric id at a
        /// time. Nothing happens for an empty style id or when the lookup returns null.
        /// </summary>
        private void ItemImageUpdateByStyle(string styleID, ref string errmsg)
        {
            var items = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && items!=null)
            {
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
                        ItemImageUpdateByProp(item.NumIid, ref errmsg);
                    }
                }
            }
        }
        /// <summary>
        /// Resolves a style id to shop items. It tries the mall ids stored for the style when
        /// useColudDB is true, then a search by outer id, then the numeric id stored for the style.
        /// The method returns null or an empty list when nothing is found.
        /// </summary>
        public List<Item> GetSearchItem(string styleID, ref string errmsg, bool useColudDB = true) 
        {
            // As in GetSkus, the id is cut to its first 11 characters, so longer ids resolve to
            // their style prefix.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
             // 淘宝方法
            List<Item> items = new List<Item>(); ;
            // The numeric mall ids stored for this style; each one is fetched directly below.
            List<string> TBMallIDs = UMProductBLL.Instance.GetTBMallids(TBC2CSetting.UNION_MALL_ID, styleID);

            if (useColudDB)
            {
                // items is still the new empty list at this point, so this check always passes.
                if (items == null || items.Count == 0)
                {
                    try
                    {
                        // A failing id overwrites errmsg and is skipped. Any exception, including
                        // a long.Parse failure, discards every item found so far, setting the list
                        // to null.
                        foreach (string mallID in TBMallIDs)
                        {
                            GetItemResponse itemRsp = TaobaoClient.Instance.SyncClient.GetItem(long.Parse(mallID), TBC2CSetting.UNION_MALL_NAME);
                            if (itemRsp.IsError)
                            {
                                errmsg = itemRsp.ErrMsg;
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder sbMsg = new StringBuilder();
                                    sbMsg.AppendLine("<span>淘宝 运行GetSearchItem GetItemResponse时出错:");
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("出错信息:" + itemRsp.ErrMsg);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("error code: " + itemRsp.ErrMsg);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("详细参数: ");
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("操作人: " + Environment.UserName);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("操作机号: " + Environment.MachineName);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "淘宝 运行GetSearchItem GetItem方法时出错", sbMsg.ToString());
                                }
                            }
                            else
                            {
                                ItemGetResponse det = TopUtils.ParseResponse<ItemGetResponse>(itemRsp.ItemResponse);
                                items.Add(det.Item);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        items = null;
                    }
                }
            }

            // The search stages below run only when the stored mall ids produced nothing, or when
            // useColudDB is false.
            if (items == null || items.Count == 0)
            {
                if (styleID != string.Empty)
                {
                    // Searches the shop by outer id, which is the truncated style id.
                    Top.Api.Request.ItemsCustomGetRequest req = new ItemsCustomGetRequest();
                    req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_modules,wireless_desc,wap_desc,";
                    req.OuterId = styleID;
                    try
                    {
                       var rsp = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute(req, TBC2CSetting.UNION_MALL_NAME, "", "", "", "");
                        
                        if (rsp.IsError)
                        {
                            // The second log argument is an empty flag when the failed search
                            // returned no items, and "F" otherwise.
                            Log("Taobao GetSearchItem error msg:" + rsp.ErrMsg + "; error code: " + rsp.SubErrMsg, rsp.Items.Count==0?"":"F");
                            if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg = errmsg + rsp.SubErrMsg + " ";
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                System.Text.StringBuilder sbMsg = new System.Text.StringBuilder();
                                sbMsg.AppendLine("<span>TBC2C 运行GetSearchItem方法时出错:");
                                sbMsg.AppendLine("</br>");
                                sbMsg.AppendLine("出错信息:" + rsp.ErrMsg);
                                sbMsg.AppendLine("</br>");
                                sbMsg.AppendLine("详细参数: " + rsp.SubErrMsg);
                                sbMsg.AppendLine("</br>");
                                sbMsg.AppendLine("商品OuterId= " + req.OuterId);
                                sbMsg.AppendLine("</br>");
                                sbMsg.AppendLine("其他参数: " + req.Fields);
                                sbMsg.AppendLine("</br>");
                                sbMsg.AppendLine("操作人:" + Environment.UserName);
                                sbMsg.AppendLine("</br>");
                                sbMsg.AppendLine("操作机号:" + Environment.MachineName);
                                sbMsg.AppendLine("</br>");
                                sbMsg.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行GetSearchItem方法时出错", sbMsg.ToString());
                            }
                            // A null list here sends control to the stored numeric id fallback
                            // further down.
                            items = null;
                        }
                        else if (rsp.Items.Count>0)
                        {
                            // this is normal
                            ItemSellerGetRequest req2 = new ItemSellerGetRequest();
                            req2.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,wireless_desc,wap_desc,desc_modules,volume,one_station";
                            // Only the first search match is read in full with ItemSellerGet; any
                            // further matches are dropped.
                            req2.NumIid = rsp.Items[0].NumIid;
                            var rsp2 = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(req2, TBC2CSetting.UNION_MALL_NAME);
                            if (rsp2.IsError)
                            {
                                Log("Taobao GetSearchItem error msg:" + rsp2.ErrMsg + "; error code: " + rsp2.SubErrMsg, rsp2.SubErrMsg.Contains("ITEM_NOT_FOUND_MESSAGE") ? "" : "F");
                                if (!errmsg.Contains(rsp2.ErrMsg)) errmsg = errmsg + rsp2.ErrMsg + " ";
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    System.Text.StringBuilder sbMsg = new System.Text.StringBuilder();
                                    sbMsg.AppendLine("<span>TBC2C 运行GetSearchItem方法时出错:");
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("出错信息:" + rsp.ErrMsg);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("详细参数: " + rsp.SubErrMsg);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("商品OuterId= " + req.OuterId);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("其他参数: " + req.Fields);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("操作人:" + Environment.UserName);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("操作机号:" + Environment.MachineName);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行GetSearchItem方法时出错", sbMsg.ToString());
                                }
                                // On failure the list is null, and the stored-id fallback below
                                // gets its turn.
                                items = null;
                            }
                            else
                            {
                                Item item = rsp2.Item;
                                items = new List<Item>();
                                items.Add(item);
                            }
                        }
                        else
                        {
                            // A successful search with no matches also yields null, so the
                            // stored-id fallback runs.
                            items = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                        // This matches the Chinese-language .NET null-reference message, the only
                        // exception that triggers a retry.
                        if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                        {
                            // The search is retried once outside any try, so an exception here
                            // leaves the method. On success the list holds every match as the
                            // search returned it, with no detailed reread.
                            var rsp = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute(req, TBC2CSetting.UNION_MALL_NAME, "", "", "", "");

                            if (rsp.IsError)
                            {
                                Log("Taobao GetSearchItem error msg:" + rsp.ErrMsg + "; error code: " + rsp.SubErrMsg, rsp.SubErrMsg.Contains("ITEM_NOT_FOUND_MESSAGE") ? "" : "F");
                                if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg = errmsg + rsp.SubErrMsg + " ";
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    System.Text.StringBuilder sbMsg = new System.Text.StringBuilder();
                                    sbMsg.AppendLine("<span>TBC2C 运行GetSearchItem方法时出错:");
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("出错信息:" + rsp.ErrMsg);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("详细参数: " + rsp.SubErrMsg);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("商品OuterId= " + req.OuterId);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("其他参数: " + req.Fields);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("操作人:" + Environment.UserName);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("操作机号:" + Environment.MachineName);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行GetSearchItem方法时出错", sbMsg.ToString());
                                }
                                items = null;
                            }
                            else items = rsp.Items;
                        }
                        else
                            items = null;
                    }

                    // Last resort: fetch the item by the numeric id stored for the style.
                    if (items == null)
                    {
                        string iid = UnionMallBll.UMProductBLL.Instance.LoadMallStyleID(TBC2CSetting.UNION_MALL_ID, styleID);
                      
                        if (!string.IsNullOrEmpty(iid))
                        {
                            //没有搜索到也有问题
                            ItemSellerGetRequest req2 = new ItemSellerGetRequest();
                            // This field list leaves out wireless_desc, wap_desc and desc_modules,
                            // which the detailed read after the search requests.
                            req2.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station";
                            req2.NumIid = long.Parse(iid);
                            try
                            {
                                var rsp2 = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(req2, TBC2CSetting.UNION_MALL_NAME);
                                if (rsp2.IsError)
                                {
                                    Log("Taobao GetSearchItem error msg:" + rsp2.ErrMsg + "; error code: " + rsp2.SubErrMsg, rsp2.SubErrMsg.Contains("ITEM_NOT_FOUND_MESSAGE") ? "" : "F");
                                    if (rsp2.SubErrMsg != null && !errmsg.Contains(rsp2.SubErrMsg)) errmsg = errmsg + rsp2.SubErrMsg + " ";
                                    // A not-found result is logged with an empty flag and is never
                                    // mailed; other errors are mailed only when the setting is
                                    // "Y".
                                    if (!rsp2.SubErrMsg.Contains("ITEM_NOT_FOUND_MESSAGE"))
                                    {
                                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                        {
                                            System.Text.StringBuilder sbMsg = new System.Text.StringBuilder();
                                            sbMsg.AppendLine("<span>TBC2C 运行ItemGetResponse时出错:");
                                            sbMsg.AppendLine("</br>");
                                            sbMsg.AppendLine("出错信息:" + rsp2.ErrMsg);
                                            sbMsg.AppendLine("</br>");
                                            sbMsg.AppendLine("详细参数: " + rsp2.SubErrMsg);
                                            sbMsg.AppendLine("</br>");
                                            sbMsg.AppendLine("商品Sku= " + styleID);
                                            sbMsg.AppendLine("</br>");
                                            sbMsg.AppendLine("商品IID= " + iid);
                                            sbMsg.AppendLine("</br>");
                                            sbMsg.AppendLine("其他参数: ");
                                            sbMsg.AppendLine("</br>");
                                            sbMsg.AppendLine("操作人:" + Environment.UserName);
                                            sbMsg.AppendLine("</br>");
                                            sbMsg.AppendLine("操作机号:" + Environment.MachineName);
                                            sbMsg.AppendLine("</br>");
                                            sbMsg.AppendLine("</span>");
                                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemSellerGetResponse时出错", sbMsg.ToString());
                                            // Every error branch here leaves the list null,
                                            // whether or not mail is sent.
                                            items = null;
                                        }
                                    }
                                    else{
                                        items = null;
                                    }
                                }
                                else
                                {
                                    Item item = rsp2.Item;
                                    items = new List<Item>();
                                    items.Add(item);
                                    // A successful fallback clears errmsg, dropping the messages
                                    // that earlier stages added, so callers see no error.
                                    errmsg = "";
                                }
                            }
                            catch (Exception ex)
                            {
                                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    System.Text.StringBuilder sbMsg = new System.Text.StringBuilder();
                                    sbMsg.AppendLine("<span>TBC2C 运行ItemGetResponse时出错:");
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("出错信息:" + ex.Message);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("详细参数: ");
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("商品Sku= " + styleID);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("商品IID= " + iid);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("其他参数: ");
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("操作人:" + Environment.UserName);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("操作机号:" + Environment.MachineName);
                                    sbMsg.AppendLine("</br>");
                                    sbMsg.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemSellerGetResponse时出错", sbMsg.ToString());
                                }
                                // Any exception in the fallback also ends with null, after its
                                // message is added to errmsg.
                                items = null;
                            }
                        }
                    }
                    // Here the list is null, or holds the item or items found by the search or the
                    // fallback.
                    return items;
                }
                else
                {
                    // Reached only for an empty styleID, returning the empty list, or null if the
                    // stored-id stage threw. The else below returns the items the stored mall ids
                    // produced.
                    return items;
                }
            }
            else
                return items;
        }
    }
}
