/*
 * Implements ISyncProduct for one shop whose identifiers come from TBC2CLAZADASetting. Most
 * interface members forward to helpers and pass the shared Errmsg value by reference, so errors
 * collect on the instance. The code here does real work in three places: deleting unreferenced
 * pictures from one picture category over a date range, rebuilding stored item and SKU links from
 * listings downloaded page by page through the sync service, and finding the listings for a style.
 * GetSearchItem finds them through three lookups, each run only when the one before produced
 * nothing; GetSkus and ItemImageUpdateByStyle build on its result. Failures go into errmsg, the
 * log and, when the SendEmailStat app setting is "Y", a mail sent through ErrSendMail.
 */
using System;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.Web;

using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;

using UnionMallEntity;
using UnionMallBll;
using Tiger.Common;
namespace UnionMallSync.TBC2CLAZADA
{
    public partial class TBC2CLAZADAProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Backing field for TSDK. It stays null until the property is first read.
        /// </summary>
        private TaobaoSDK _tsdk;
        /// <summary>
        /// Creates the TaobaoSDK on first read and returns that same instance on every later read.
        /// </summary>
        private TaobaoSDK TSDK
        {
            get
            {
                if (_tsdk == null)
                {
                    _tsdk = new TaobaoSDK();
                }
                return _tsdk;
            }

        }

        #region ISyncProduct Members

        /// <summary>
        /// The type argument is ignored. The call always runs the full-shop download through the
        /// parameterless DownloadSku.
        /// </summary>
        public void DownloadSku(string type)
        {
            this.DownloadSku();
        }

        /// <summary>
        /// Deletes unreferenced pictures in one fixed picture category that fall between fdat and
        /// tdat, reading 100 pictures per page. The first request fetches page 1 only to learn
        /// TotalResults. For example, 250 results give (250 + 99) / 100 = 3 pages, which are then
        /// visited as 3, 2, 1.
        /// </summary>
        public void ImageAllDel(DateTime fdat, DateTime tdat, ref string errmsg)
        {
            PictureGetRequest req = new PictureGetRequest();

            req.PictureCategoryId = 14356115006529024;
            req.OrderBy = "time:desc";
            req.StartDate = fdat;
            req.EndDate = tdat;
            req.PageNo = 1;
            req.PageSize = 100;
            PictureGetResponse rsp = TaobaoClient.Instance.SyncClient.PictureGetExecute2(req, TBC2CLAZADASetting.UNION_MALL_NAME);
            if (!rsp.IsError)
            {
                // The page count comes from the first response's TotalResults. Pages are walked
                // from the last one back to the first, so deleting pictures does not shift the
                // pages that are still to be read.
                for (int i = (int)((rsp.TotalResults + 99) / 100); i >= 1; i--)
                {
                    // Any exception on a page is swallowed, so the remaining pages are still
                    // processed and errmsg is not updated for that page.
                    try
                    {
                        // Each page gets a fresh request with the same filters as the first one.
                        // Only PageNo changes.
                        req = new PictureGetRequest();

                        req.PictureCategoryId = 14356115006529024;
                        req.OrderBy = "time:desc";
                        req.StartDate = fdat;
                        req.EndDate = tdat;
                        req.PageNo = i;
                        req.PageSize = 100;
                        rsp = TaobaoClient.Instance.SyncClient.PictureGetExecute2(req, TBC2CLAZADASetting.UNION_MALL_NAME);
                        string pids = string.Empty;
                        if (!rsp.IsError)
                        {
                            foreach (var p in rsp.Pictures)
                            {
                                // Pictures still referenced are kept. Each unreferenced picture is
                                // deleted with its own delete call, and the delete response is not
                                // examined.
                                if (!p.Referenced)
                                {
                                    // pids is reassigned rather than appended to, so each delete
                                    // request carries exactly one id followed by a comma.
                                    pids = p.PictureId + ",";
                                    PictureDeleteRequest pd = new PictureDeleteRequest();
                                    pd.PictureIds = pids;
                                    PictureDeleteResponse pr = TaobaoClient.Instance.SyncClient.PrictureDeleteExcute2(pd, TBC2CLAZADASetting.UNION_MALL_NAME);
                                }
                            }
                        }
                        else
                        {
                            // A failed page is left unprocessed and the loop moves on; only the
                            // last error is kept in errmsg.
                            errmsg = rsp.ErrMsg;

                        }
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // When the first request fails, no page is visited and nothing is deleted.
                errmsg = rsp.ErrMsg;
            }
        }

        /// <summary>
        /// Builds the description HTML for a style. It starts from the stored style description and
        /// picks the image key: the style's "UpdateImage" setting, or the style's default colour
        /// when that setting is null or empty. GetHtmlDesc then combines both for this shop.
        /// </summary>
        public string GetHtml(string styleID)
        {
            string html = UMProductBLL.Instance.GetStyleDesc(styleID);
            // 替换关键字
            string pic = UMProductBLL.Instance.GetStyleSetting(TBC2CLAZADASetting.UNION_MALL_ID, styleID, "UpdateImage");
            if (string.IsNullOrEmpty(pic)) pic = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            html = UMProductBLL.GetHtmlDesc(TBC2CLAZADASetting.UNION_MALL_ID, styleID, pic, html);
            return html;
        }

        public void UpdateImageByProp(string styleID)
        {
            // Errors from the per-style image update go into the shared Errmsg.
            this.ItemImageUpdateByStyle(styleID, ref Errmsg);
        }

        public void UpdateImageByProp()
        {
            this.ItemImageUpdate(ref Errmsg);
        }

        public void UpdateSkuImageByProp()
        {
            SkuImageUpdate(ref Errmsg);
        }

        public string GetImgUrl(string filename, string name)
        {
            string url = string.Empty;
            return url;
        }

        public void UpdateDesc(string styleID)
        {
            this.ItemUpdateDesc(styleID, ref Errmsg);
        }

        public IDictionary GetStylItem(string styleID)
        {
            // The dictionary comes straight from GetStyleIDItem. Errors land in the shared Errmsg.
            return GetStyleIDItem(styleID, ref Errmsg);
            
        }

        public void UpdateDesc()
        {
            this.ItemUpdateDescAll(ref Errmsg);
        }

        public void UpdateImage(string styleID)
        {
            this.ItemImageUpdate(styleID, ref Errmsg);
        }

        /// <summary>
        /// The ref parameter named Errmsg hides the instance's Errmsg. Errors from this call
        /// therefore go to the caller's string and not to the shared one. The fixed value 5 is
        /// passed through to ItemImageUpdate unchanged.
        /// </summary>
        public void ItemVerticalImageUpdate(string styleID,ref string Errmsg)
        {
            this.ItemImageUpdate(styleID, 5, ref Errmsg);
        }

        public void FreeShipping()
        {
            // Applies free shipping to every listing that UpdateOnSaleFreeShipping handles.
            this.UpdateOnSaleFreeShipping(ref Errmsg);
        }

        public void FreeShipping(string styleID)
        {
            // The boolean given to UpdateShipping is true in the free-shipping variant and false
            // in the Shipping variants below.
            this.UpdateShipping(styleID, true, ref Errmsg);
        }

        public void Shipping()
        {
            this.UpdateOnSaleShipping(ref Errmsg);
        }

        public void Shipping(string styleID)
        {
            this.UpdateShipping(styleID, false, ref Errmsg);
        }

        /// <summary>
        /// Expands one style into the list from GetMSTYLE and updates the price of each entry in
        /// turn. An empty list updates nothing. Every entry's errors accumulate in the shared
        /// Errmsg.
        /// </summary>
        public void UpdatePrice(string styleID)
        {
            List<string> mstyles = UMProductBLL.Instance.GetMSTYLE(styleID);
            foreach (string mstyle in mstyles)
            {
                this.ItemUpdatePrice(mstyle, ref Errmsg);
            }
        }

        public void UpdatePrice()
        {
            this.ItemUpdatePriceAll(ref Errmsg);
        }

        public void UpdateOnhand()
        {
            this.UpdateInvy_All(ref Errmsg);
        }

        /// <summary>
        /// Chooses the stock update by the length of the id. An id of exactly 15 characters goes to
        /// UpdateSkuQuantity, and any other length goes to updateSkuInvy. A null styleID throws on
        /// Length.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            if (styleID.Length == 15)
            {
                this.UpdateSkuQuantity(styleID, ref Errmsg);
            }
            else
            {
                this.updateSkuInvy(styleID,ref Errmsg);
            }
        }

        public void UploadProduct()
        {
        }

        public void UploadProduct(string styleID)
        {
            // The true argument is passed through to ItemAdd unchanged.
            this.ItemAdd(styleID, true, ref Errmsg);
        }

        public void DownloadSku()
        {
            this.GetSkus(ref Errmsg);
        }

        public void UpdateCategory(string styleID)
        {
            // UpdateCategory and UpdateProperties both run the same full update, ItemUpdateALL.
            this.ItemUpdateALL(styleID, ref Errmsg);
        }

        public void UpdateProperties(string styleID)
        {
            this.ItemUpdateALL(styleID, ref Errmsg);
        }

        public void UpdateOnsale(string style)
        {
            this.itemonsale(style);
        }

        public void UpdateInstock(string style)
        {
            this.iteminstock(style);
        }
        #endregion
        /// <summary>
        /// Rebuilds the stored listing and SKU links for the whole shop. All links for this site
        /// are deleted first, so after a run they reflect only what GetItemsNew returned. If the
        /// download reports an error, nothing is cleared.
        /// </summary>
        private void GetSkus(ref string errmsg)
        {
            // The download's errors are gathered in a separate string, so that earlier text in
            // errmsg cannot by itself make the download look failed.
            string fetchErr = string.Empty;
            List<Item> items = this.GetItemsNew(UnionMallSync.tmallsync.Approve_Status.ALL,ref fetchErr);
            if (!string.IsNullOrEmpty(fetchErr))
            {
                errmsg = errmsg + fetchErr;
                return;
            }
            UMProductBLL.Instance.DelSkuIDBySite(TBC2CLAZADASetting.UNION_MALL_ID);
            foreach (Item item in items)
            {
                // Listings without an OuterId are skipped together with all their SKUs, so they
                // leave no link after the rebuild.
                if (string.IsNullOrEmpty(item.OuterId))
                {
                }
                else
                {
                    // The status flag is "0" for listings whose ApproveStatus is exactly "onsale"
                    // and "1" for every other status. The item-level record is keyed by
                    // UNION_MALL_ID and links the outer id to the numeric listing id.
                    if (item.ApproveStatus == "onsale")
                    {
                        UMProductBLL.Instance.GetSku(TBC2CLAZADASetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(),"0");
                    }
                    else
                    {
                        UMProductBLL.Instance.GetSku(TBC2CLAZADASetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "1");
                    }
                    
                    // A listing with no SKU collection keeps only its item-level record.
                    if (item.Skus == null) continue;
                    foreach (Sku sku in item.Skus)
                    {
                        if (item.ApproveStatus == "onsale")
                        {
                            // SKU-level records are keyed by UNION_MALL_CHANNELID, not by
                            // UNION_MALL_ID. Each one links the style outer id, the SKU outer id,
                            // the listing id and the SKU id, with the same "0"/"1" status flag as
                            // its listing.
                            UMProductBLL.Instance.GetSku(TBC2CLAZADASetting.UNION_MALL_CHANNELID, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "0");
                        }
                        else
                        {
                            UMProductBLL.Instance.GetSku(TBC2CLAZADASetting.UNION_MALL_CHANNELID, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "1");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the links for a single style. Unlike the full-shop overload it deletes nothing
        /// first, so records for other styles stay untouched. The id is cut to its first 11
        /// characters; for example, a 15-character id "ABCDEFGHIJK1234" becomes "ABCDEFGHIJK". A
        /// null styleID throws on Length.
        /// </summary>
        public void GetSkus(string styleID,ref string errmsg)
        {
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            List<Item> items = this.GetSearchItem(styleID,ref errmsg );
            // A null result means every lookup in GetSearchItem failed, and nothing is written. An
            // empty list just skips the loop.
            if (items == null) return;
            foreach (Item item in items)
            {
                // Same per-listing rules as the full-shop GetSkus. Listings without an OuterId are
                // ignored, the item record gets status "0" or "1", and each SKU gets a
                // channel-level record.
                if (string.IsNullOrEmpty(item.OuterId))
                {
                }
                else
                {
                    if (item.ApproveStatus == "onsale")
                    {
                        UMProductBLL.Instance.GetSku(TBC2CLAZADASetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "0");
                    }
                    else
                    {
                        UMProductBLL.Instance.GetSku(TBC2CLAZADASetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "1");
                    }
                    
                    if (item.Skus == null) continue;
                    foreach (Sku sku in item.Skus)
                    {
                        if (item.ApproveStatus == "onsale")
                        {
                            UMProductBLL.Instance.GetSku(TBC2CLAZADASetting.UNION_MALL_CHANNELID, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "0");
                        }
                        else
                        {
                            UMProductBLL.Instance.GetSku(TBC2CLAZADASetting.UNION_MALL_CHANNELID, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "1");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Downloads every listing with the given status through the sync service, 100 per page,
        /// starting at page 0. Each returned entry holds a serialized seller-get response, which is
        /// parsed with TopUtils.ParseResponse before its Item is kept.
        /// </summary>
        public List<Item> GetItemsNew(UnionMallSync.tmallsync.Approve_Status stat, ref string errmsg)
        {
            List<Item> items = new List<Item>();
            int PageNo = 0;
            {
                // An exception ends the loop; otherwise it exits through the break on the page
                // check.
                while (true)
                {
                    try
                    {
                        // A new service client is created for each page.
                        UnionMallSync.tmallsync.SyncServiceClient ws = new UnionMallSync.tmallsync.SyncServiceClient();
                        UnionMallSync.tmallsync.GetItemsResponse res = ws.GetItems(stat, PageNo, 100, TBC2CLAZADASetting.UNION_MALL_NAME);                        
                        // A failed page only records its message and optionally sends mail. The
                        // page check below still runs, so the following pages are still requested
                        // and errmsg keeps only the latest page error.
                        if (res.IsError)
                        {
                            errmsg = res.ErrMsg;

                            #region 发送异常邮件
                            // Mail is sent only when the SendEmailStat app setting is exactly "Y".
                            // Sender, recipients and copy list are looked up by role ("F", "T",
                            // "C") for this shop.
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder stre = new StringBuilder();
                                stre.AppendLine("<span>TBC2C 运行ItemsOnsaleGetResponse时出错:");
                                stre.AppendLine("</br>");
                                stre.AppendLine("出错信息:" + res.ErrMsg);
                                stre.AppendLine("</br>");
                                stre.AppendLine("error code: " + res.ErrMsg);
                                stre.AppendLine("</br>");
                                stre.AppendLine("详细参数: ");
                                stre.AppendLine("</br>");
                                stre.AppendLine("</br>");
                                stre.AppendLine("操作人: " + System.Environment.UserName);
                                stre.AppendLine("</br>");
                                stre.AppendLine("操作机号: " + System.Environment.MachineName);
                                stre.AppendLine("</br>");
                                stre.AppendLine("</span>");
                                this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F")
                                    , Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T")
                                    , Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C")
                                    , "TBC2C 运行ItemsOnsaleGetResponse方法时出错"
                                    , stre.ToString());
                            }
                            #endregion
                        }
                        else
                        {
                            foreach (UnionMallSync.tmallsync.GetItemResponse itemresult in res.Items)
                            {
                                Top.Api.Response.ItemSellerGetResponse item = TopUtils.ParseResponse<Top.Api.Response.ItemSellerGetResponse>(itemresult.ItemResponse);
                                // Entries whose own parsed response reports an error are dropped
                                // without any message.
                                if (!item.IsError)
                                {
                                    // Skips listings that are "instock", compared
                                    // case-insensitively, and were created 24 months or more
                                    // before now. Listings with any other status are kept whatever
                                    // their age. Created is parsed with DateTime.Parse, so a value
                                    // that cannot be parsed throws and ends the whole download
                                    // through the catch below.
                                    if (DateTime.Parse(item.Item.Created) <= DateTime.Now.AddMonths(-24) && item.Item.ApproveStatus.ToLower() == "instock")
                                    {
                                        continue;
                                    }
                                    // A listing is added only if the list does not already contain
                                    // it, as judged by Item's equality.
                                    if (!items.Contains(item.Item)) items.Add(item.Item);
                                }
                            }
                        }
                        // Stops after page Count / 100 (integer division), counting from 0. For
                        // example, a Count of 250 gives 2, so pages 0, 1 and 2 are requested. A
                        // Count of 99 gives 0, so only page 0 is requested.
                        if (PageNo >= (res.Count / 100))
                        {
                            break;
                        }
                        else
                        {
                            PageNo++;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Each distinct exception message is appended to errmsg only once, and
                        // the loop stops.
                        if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                        // Exceptions are also logged with level "F".
                        Log(ex.Message, "F");
                        break;
                    }
                }
            }
            return items;
        }
            

        /// <summary>
        /// Sends one error mail. Any exception from SendMail is swallowed, so a mail failure never
        /// interrupts the sync that reported the error.
        /// </summary>
        private void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
        {
            try
            {
                SystemFunction.SendMail(from
                    , to
                    , CC
                    , errTitle
                    , errMsg);
            }
            catch { }
        }

        /// <summary>
        /// Runs the image update for each listing found for the style, by its numeric id.
        /// GetSearchItem runs before the empty check, so an empty styleID still goes through the
        /// lookups but updates nothing. A null result also updates nothing.
        /// </summary>
        private void ItemImageUpdateByStyle(string styleID,ref string errmsg)
        {
            List<Item> lstItem = GetSearchItem(styleID,ref errmsg);
            if (!string.IsNullOrEmpty(styleID) && lstItem != null)
            {
                if (lstItem.Count > 0)
                {
                    foreach (Item item in lstItem)
                    {
                        this.ItemImageUpdateByProp(item.NumIid, ref errmsg);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the listings for a style in up to three lookups. First it fetches each mall id
        /// stored for the style. If that yields nothing, it searches by outer id. If that also
        /// yields nothing, it fetches the single stored mall style id. The id is cut to 11
        /// characters first. The result is null when the lookups fail, and it can be an empty list
        /// when styleID is empty.
        /// </summary>
        public List<Item> GetSearchItem(string styleID,ref string errmsg)
        {
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            List<Item> lstItem = new List<Item>();
            
            // First lookup: every mall id stored for this shop and style is fetched one by one
            // through the sync service.
            List<string> tbMallids = UMProductBLL.Instance.GetTBMallids(TBC2CLAZADASetting.UNION_MALL_ID, styleID);
            try
            {
                foreach (string mallid in tbMallids)
                {
                    UnionMallSync.tmallsync.GetItemResponse httpgetres = TaobaoClient.Instance.SyncClient.GetItem(long.Parse(mallid),TBC2CLAZADASetting.UNION_MALL_NAME);
                    // A listing that fails to load is left out and only its message is kept, so
                    // the other stored ids still contribute.
                    if (httpgetres.IsError)
                    {
                        errmsg = httpgetres.ErrMsg;

                        #region 发送异常邮件
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder stre = new StringBuilder();
                            stre.AppendLine("<span>淘宝 运行GetSearchItem GetItemResponse时出错:");
                            stre.AppendLine("</br>");
                            stre.AppendLine("出错信息:" + httpgetres.ErrMsg);
                            stre.AppendLine("</br>");
                            stre.AppendLine("error code: " + httpgetres.ErrMsg);
                            stre.AppendLine("</br>");
                            stre.AppendLine("详细参数: ");
                            stre.AppendLine("</br>");
                            stre.AppendLine("</br>");
                            stre.AppendLine("操作人: " + System.Environment.UserName);
                            stre.AppendLine("</br>");
                            stre.AppendLine("操作机号: " + System.Environment.MachineName);
                            stre.AppendLine("</br>");
                            stre.AppendLine("</span>");
                            this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F")
                                , Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T")
                                , Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C")
                                , "淘宝 运行GetSearchItem GetItem方法时出错"
                                , stre.ToString());
                        }
                        #endregion
                    }
                    else
                    {
                        // A successful response carries a serialized item-get response. Its Item
                        // is parsed out and appended.
                        Top.Api.Response.ItemGetResponse item = TopUtils.ParseResponse<Top.Api.Response.ItemGetResponse>(httpgetres.ItemResponse);
                        lstItem.Add(item.Item);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, for example long.Parse on a stored id that is not numeric, throws
                // away everything gathered so far. The later lookups then start from null.
                lstItem = null;
            }
            // The later lookups run only when the first one produced no listing at all.
            if (lstItem == null || lstItem.Count == 0)
            {
                // With an empty styleID the later lookups are skipped, and the first lookup's
                // result is returned as it stands: null after an exception, otherwise an empty
                // list.
                if (styleID != string.Empty)
                {
                    ItemsCustomGetRequest httpreq = new ItemsCustomGetRequest();
                    httpreq.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_modules,wireless_desc,wap_desc,";
                    // Second lookup: search the shop's listings by outer id equal to the trimmed
                    // style id.
                    httpreq.OuterId = styleID;
                    try
                    {
                        ItemsCustomGetResponse httpres = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute2(httpreq, TBC2CLAZADASetting.UNION_MALL_NAME);
                        if (httpres.IsError)
                        {
                            // Logged with an empty level when the failed search returned no items,
                            // and with "F" otherwise.
                            this.Log("Taobao GetSearchItem error msg:" + httpres.ErrMsg + "; error code: " + httpres.SubErrMsg, httpres.Items.Count == 0 ? "" : "F");
                            // SubErrMsg is appended to errmsg only once, followed by a space.
                            if (httpres.SubErrMsg != null && !errmsg.Contains(httpres.SubErrMsg)) errmsg += httpres.SubErrMsg + " ";

                            #region 发送异常邮件
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder stre = new StringBuilder();
                                stre.AppendLine("<span>TBC2C 运行GetSearchItem方法时出错:");
                                stre.AppendLine("</br>");
                                stre.AppendLine("出错信息:" + httpres.ErrMsg);
                                stre.AppendLine("</br>");
                                stre.AppendLine("详细参数: " + httpres.SubErrMsg);
                                stre.AppendLine("</br>");
                                stre.AppendLine("商品OuterId= " + httpreq.OuterId);
                                stre.AppendLine("</br>");
                                stre.AppendLine("其他参数: " + httpreq.Fields);
                                stre.AppendLine("</br>");
                                stre.AppendLine("操作人:" + System.Environment.UserName);
                                stre.AppendLine("</br>");
                                stre.AppendLine("操作机号:" + System.Environment.MachineName);
                                stre.AppendLine("</br>");
                                stre.AppendLine("</span>");
                                this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F")
                                    , Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T")
                                    , Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C")
                                    , "TBC2C 运行GetSearchItem方法时出错"
                                    , stre.ToString());
                            }
                            #endregion

                            lstItem = null;
                        }
                        else if (httpres.Items.Count > 0)
                        {
                            ItemSellerGetRequest req = new ItemSellerGetRequest();
                            req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,wireless_desc,wap_desc,desc_modules,volume,one_station";
                            req.NumIid = httpres.Items[0].NumIid;
                            ItemSellerGetResponse response = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(req, TBC2CLAZADASetting.UNION_MALL_NAME);
                            if (response.IsError)
                            {
                                // A sub-error containing ITEM_NOT_FOUND_MESSAGE is logged with an
                                // empty level, and any other error with "F". At this step the main
                                // ErrMsg, not SubErrMsg, is appended to errmsg.
                                this.Log("Taobao GetSearchItem error msg:" + response.ErrMsg + "; error code: " + response.SubErrMsg, response.SubErrMsg.Contains("ITEM_NOT_FOUND_MESSAGE") ? "" : "F");
                                if (!errmsg.Contains(response.ErrMsg)) errmsg += response.ErrMsg + " ";

                                #region 发送异常邮件
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder stre = new StringBuilder();
                                    stre.AppendLine("<span>TBC2C 运行GetSearchItem方法时出错:");
                                    stre.AppendLine("</br>");
                                    stre.AppendLine("出错信息:" + httpres.ErrMsg);
                                    stre.AppendLine("</br>");
                                    stre.AppendLine("详细参数: " + httpres.SubErrMsg);
                                    stre.AppendLine("</br>");
                                    stre.AppendLine("商品OuterId= " + httpreq.OuterId);
                                    stre.AppendLine("</br>");
                                    stre.AppendLine("其他参数: " + httpreq.Fields);
                                    stre.AppendLine("</br>");
                                    stre.AppendLine("操作人:" + System.Environment.UserName);
                                    stre.AppendLine("</br>");
                                    stre.AppendLine("操作机号:" + System.Environment.MachineName);
                                    stre.AppendLine("</br>");
                                    stre.AppendLine("</span>");
                                    this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F")
                                        , Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T")
                                        , Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C")
                                        , "TBC2C 运行GetSearchItem方法时出错"
                                        , stre.ToString());
                                }
                                #endregion

                                lstItem = null;
                            }
                            else
                            {
                                Item itemresp = response.Item;
                                lstItem = new List<Item>();
                                lstItem.Add(itemresp);
                            }
                        }
                        else
                        {
                            // A search with no hits sets the result to null, which sends control
                            // to the third lookup.
                            lstItem = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception message is appended once. Only when it contains the
                        // Chinese-locale text of the .NET NullReferenceException message is the
                        // search retried. Any other exception sets the result to null.
                        if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";

                        if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                        {
                            // The retry has no try block of its own, so an exception here leaves
                            // GetSearchItem. On success the search hits are returned directly,
                            // without the full-field seller-get fetch.
                            ItemsCustomGetResponse httpres = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute2(httpreq, TBC2CLAZADASetting.UNION_MALL_NAME);
                            if (httpres.IsError)
                            {
                                this.Log("Taobao GetSearchItem error msg:" + httpres.ErrMsg + "; error code: " + httpres.SubErrMsg, httpres.SubErrMsg.Contains("ITEM_NOT_FOUND_MESSAGE") ? "" : "F");
                                if (httpres.SubErrMsg != null && !errmsg.Contains(httpres.SubErrMsg)) errmsg += httpres.SubErrMsg + " ";

                                #region 发送异常邮件
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder stre = new StringBuilder();
                                    stre.AppendLine("<span>TBC2C 运行GetSearchItem方法时出错:");
                                    stre.AppendLine("</br>");
                                    stre.AppendLine("出错信息:" + httpres.ErrMsg);
                                    stre.AppendLine("</br>");
                                    stre.AppendLine("详细参数: " + httpres.SubErrMsg);
                                    stre.AppendLine("</br>");
                                    stre.AppendLine("商品OuterId= " + httpreq.OuterId);
                                    stre.AppendLine("</br>");
                                    stre.AppendLine("其他参数: " + httpreq.Fields);
                                    stre.AppendLine("</br>");
                                    stre.AppendLine("操作人:" + System.Environment.UserName);
                                    stre.AppendLine("</br>");
                                    stre.AppendLine("操作机号:" + System.Environment.MachineName);
                                    stre.AppendLine("</br>");
                                    stre.AppendLine("</span>");
                                    this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F")
                                        , Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T")
                                        , Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C")
                                        , "TBC2C 运行GetSearchItem方法时出错"
                                        , stre.ToString());
                                }
                                #endregion

                                lstItem = null;
                            }
                            else lstItem = httpres.Items;
                        }
                        else lstItem = null;
                    }

                    // Third lookup: used only when both earlier lookups ended with null, not with
                    // an empty list.
                    if (lstItem == null)
                    {
                        // LoadMallStyleID gives at most one stored listing id for the style. When
                        // it is null or empty, the method returns null.
                        string mallid = UMProductBLL.Instance.LoadMallStyleID(TBC2CLAZADASetting.UNION_MALL_ID, styleID);
                        if (!string.IsNullOrEmpty(mallid))
                        {
                            ItemSellerGetRequest req = new ItemSellerGetRequest();
                            req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station";
                            // long.Parse runs before the try below, so a non-numeric stored id
                            // throws out of the method.
                            req.NumIid = long.Parse(mallid);
                            try
                            {
                                ItemSellerGetResponse response = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(req, TBC2CLAZADASetting.UNION_MALL_NAME);
                                if (response.IsError)
                                {
                                    this.Log("Taobao GetSearchItem error msg:" + response.ErrMsg + "; error code: " + response.SubErrMsg, response.SubErrMsg.Contains("ITEM_NOT_FOUND_MESSAGE") ? "" : "F");
                                    if(response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg += response.SubErrMsg + " ";
                                    // Not-found errors are only logged with an empty level and not
                                    // mailed. For any other error, mail is sent when enabled. The
                                    // result stays null in both cases.
                                    if (!response.SubErrMsg.Contains("ITEM_NOT_FOUND_MESSAGE"))
                                    {
                                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                        {
                                            StringBuilder erre = new StringBuilder();
                                            erre.AppendLine("<span>TBC2C 运行ItemGetResponse时出错:");
                                            erre.AppendLine("</br>");
                                            erre.AppendLine("出错信息:" + response.ErrMsg);
                                            erre.AppendLine("</br>");
                                            erre.AppendLine("详细参数: " + response.SubErrMsg);
                                            erre.AppendLine("</br>");
                                            erre.AppendLine("商品Sku= " + styleID);
                                            erre.AppendLine("</br>");
                                            erre.AppendLine("商品IID= " + mallid);
                                            erre.AppendLine("</br>");
                                            erre.AppendLine("其他参数: ");
                                            erre.AppendLine("</br>");
                                            erre.AppendLine("操作人:" + System.Environment.UserName);
                                            erre.AppendLine("</br>");
                                            erre.AppendLine("操作机号:" + System.Environment.MachineName);
                                            erre.AppendLine("</br>");
                                            erre.AppendLine("</span>");
                                            this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F")
                                                , Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T")
                                                , Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C")
                                                , "TBC2C 运行ItemSellerGetResponse时出错"
                                                , erre.ToString());
                                            lstItem = null;
                                        }
                                    }
                                    else
                                    {
                                        lstItem = null;
                                    }
                                }
                                else
                                {
                                    Item itemresp = response.Item;
                                    lstItem = new List<Item>();
                                    lstItem.Add(itemresp);
                                    // On success errmsg is reset to empty, which also discards
                                    // messages left by the earlier lookups. The caller then sees
                                    // no error for a style found only through this lookup.
                                    errmsg = "";
                                }
                            }
                            catch (Exception ex)
                            {
                                // Exceptions are appended once and mailed when enabled, and the
                                // method returns null.
                                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder erre = new StringBuilder();
                                    erre.AppendLine("<span>TBC2C 运行ItemGetResponse时出错:");
                                    erre.AppendLine("</br>");
                                    erre.AppendLine("出错信息:" + ex.Message);
                                    erre.AppendLine("</br>");
                                    erre.AppendLine("详细参数: ");
                                    erre.AppendLine("</br>");
                                    erre.AppendLine("商品Sku= " + styleID);
                                    erre.AppendLine("</br>");
                                    erre.AppendLine("商品IID= " + mallid);
                                    erre.AppendLine("</br>");
                                    erre.AppendLine("其他参数: ");
                                    erre.AppendLine("</br>");
                                    erre.AppendLine("操作人:" + System.Environment.UserName);
                                    erre.AppendLine("</br>");
                                    erre.AppendLine("操作机号:" + System.Environment.MachineName);
                                    erre.AppendLine("</br>");
                                    erre.AppendLine("</span>");
                                    this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F")
                                        , Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T")
                                        , Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C")
                                        , "TBC2C 运行ItemSellerGetResponse时出错"
                                        , erre.ToString());
                                }
                                lstItem = null;
                            }
                        }
                    }
                }
            }
            // Returns the listings from the first lookup that produced any. It returns null if
            // every lookup ended in failure or in no hits, and may return an empty list when
            // styleID was empty.
            return lstItem;
        }
    }
}
