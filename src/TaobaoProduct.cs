/*
 * Pushes product data for one mall to the Taobao/Tmall open platform. It covers descriptions,
 * images, prices, stock, shipping, listing state and SKU barcodes. Most public members in the
 * ISyncProduct region are thin entry points that forward to a worker method, passing the Errmsg
 * member by reference so that distinct error texts pile up across calls. Bulk operations fetch the
 * on-sale item list and then the inventory list, and run the per-item worker on each entry.
 * Platform calls use either TaobaoAPI.Instance.TopClient with a session looked up for
 * TaobaoSetting.UNION_MALL_ID, or TaobaoClient.Instance.SyncClient with
 * TaobaoSetting.UNION_MALL_NAME. An error response is logged and its text is added to errmsg; when
 * the SendEmailStat app setting is "Y", an HTML report is also mailed to the F, T and C recipient
 * roles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;
using Top.Api.Domain;

namespace UnionMallSync
{
    public partial class TaobaoProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Backing field for the TSDK property; it stays null until that property is first read.
        /// </summary>
        private TaobaoSDK _tsdk;

        #region ISyncProduct 成员
        /// <summary>
        /// The type argument is not used, so this overload does exactly what DownloadSku() does.
        /// </summary>
        public void DownloadSku(string type)
        {
            DownloadSku();
        }
        /// <summary>
        /// 获取商品描述
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public string GetHtml(string styleID)
        {
            // The style's stored description is the starting text; the colour and mall id chosen
            // below decide how GetHtmlDesc turns it into the final HTML.
            string html = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(styleID);
            string colr = UnionMallBll.UMProductBLL.Instance.GetStyleSetting(TaobaoSetting.UNION_MALL_ID, styleID, "UpdateImage");
            // The colour comes from the style's mall setting named UpdateImage; when that setting
            // is null or empty, the style's default colour is used instead.
            if (string.IsNullOrEmpty(colr)) colr = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            html = UnionMallBll.UMProductBLL.GetHtmlDesc(TaobaoSetting.UNION_MALL_ID, styleID, colr, html);
            return html;
        }
        /// <summary>
        /// 用商品属性方式修改图片
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateImageByProp(string styleID)
        {
            // Forwards to ItemImageUpdateByStyle; any error text it reports is added to the Errmsg
            // member.
            ItemImageUpdateByStyle(styleID, ref  Errmsg);
        }
        /// <summary>
        /// 用商品属性方式修改所有图片
        /// </summary>
        public void UpdateImageByProp()
        {
            // The overload without a style runs the image update for every on-sale item and then
            // every inventory item, keyed by the platform item id (NumIid) rather than the outer
            // id.
            ItemImageUpdate(ref  Errmsg);
        }
        /// <summary>
        /// 修改SKU图片
        /// </summary>
        public void UpdateSkuImageByProp()
        {
            // Walks on-sale and then inventory items and updates SKU images per outer id.
            SkuImageUpdate(ref Errmsg);
        }
        public string GetImgUrl(string filename, string name)
        {
            string url = string.Empty;
            // The result is whatever GetImageUrl returns: a picture path, an empty string when no
            // picture matches, an exception message, or "not exists " when the file is missing, so
            // a caller cannot tell a URL from an error by its type.
            url = GetImageUrl(filename, name, ref Errmsg);
            return url;
        }
        /// <summary>
        /// 应该有款式
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateDesc(string styleID)
        {
            // Forwards to TmallItemUpdateDesc for the given style, with errors added to Errmsg.
            TmallItemUpdateDesc(styleID, ref  Errmsg);
        }
        public IDictionary GetStylItem(string styleID)
        {
            // The returned table has the keys Title, Desc, ID and Price taken from the first
            // search hit, or no keys at all when nothing is found.
            return GetStyleIDItem(styleID, ref  Errmsg);
        }
        public void UpdateDesc()
        {
            // Each on-sale and inventory item gets its description update in turn, and an
            // exception from one item does not stop the others.
            ItemUpdateDescAll(ref Errmsg);
        }
        public void UpdateImage(string styleID)
        {
            ItemImageUpdate(styleID, ref  Errmsg);
        }
        public void FreeShipping()
        {
            // Forwards to UpdateOnSaleFreeShipping, which handles the whole catalogue rather than
            // one style.
            UpdateOnSaleFreeShipping(ref  Errmsg);
        }

        public void FreeShipping(string styleID)
        {
            // The dictionary holds only the fields to change; here it sends freight_payer "2" and
            // nothing else.
            Dictionary<string, object> item = new Dictionary<string, object>();
            item.Add("freight_payer", "2");
            TmallItemUpdateHalf(styleID, item, ref Errmsg);
        }

        public void Shipping()
        {
            UpdateOnSaleShipping(ref  Errmsg);
        }

        public void Shipping(string styleID)
        {
            // Unlike FreeShipping(styleID), this sends freight_payer "1" together with a
            // postage_id taken from TaobaoSetting.PostageID.
            Dictionary<string, object> item = new Dictionary<string, object>();
            item.Add("freight_payer", "1");
            item.Add("postage_id",TaobaoSetting.PostageID);
            TmallItemUpdateHalf(styleID, item, ref  Errmsg);
        }
        public void UpdatePrice(string styleID)
        {
            // GetMSTYLE yields a list of ids for the style, and each id is priced by its own
            // ItemUpdatePrice call; an empty list changes nothing.
            List<string> colorid = UnionMallBll.UMProductBLL.Instance.GetMSTYLE(styleID);
            foreach (string st in colorid)
            {
                ItemUpdatePrice(st, ref Errmsg);
            }
        }
        public void UpdatePrice()
        {
            // Forwards to ItemUpdatePriceAll, which covers on-sale and inventory items.
            ItemUpdatePriceAll(ref  Errmsg);
        }

        public void UpdateOnhand()
        {
            // Forwards to UpdateInvy_All, which handles the whole catalogue rather than one style.
            UpdateInvy_All(ref  Errmsg);
        }
        public void UpdateOnhand(string styleID)
        {
            // An id of exactly 15 characters goes to UpdateSkuQuantity, and any other length goes
            // to updateSkuInvy; a null styleID throws here when .Length is read.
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
            // Only the first 11 characters are passed as the style, and an id shorter than 11
            // characters is passed whole.
            _tmallitem.TmallItemAdd(styleID.Length > 11 ? styleID.Substring(0, 11) : styleID, ref  Errmsg);
        }
        public void DownloadSku()
        {
            // Fetches SKUs through GetSkus, with errors added to Errmsg.
            GetSkus(ref Errmsg);
        }
        public void UpdateCategory(string styleID)
        {
            // UpdateCategory and UpdateProperties both call TmallItemUpdate with the same
            // arguments, so they have the same effect.
            TmallItemUpdate(styleID, ref Errmsg);
        }
        public void UpdateProperties(string styleID)
        {
            TmallItemUpdate(styleID, ref Errmsg);
        }

        public void UpdateOnsale(string style)
        { 
            // Forwards the style to itemonsale without passing the Errmsg reference.
            itemonsale(style);
        }
        public void UpdateInstock(string style)
        {
            // Forwards the style to iteminstock without passing the Errmsg reference.
            iteminstock(style);
        }
        #endregion

        private TaobaoSDK TSDK
        {
            get
            {
                // Created on first read and reused for every later read through this property.
                if (_tsdk == null)
                {
                    _tsdk = new TaobaoSDK();
                }
                return _tsdk;
            }
        }
        /// <summary>
        /// 获取当前所有图片库
        /// </summary>
        private void LoadImageCategory(ref string errmsg)
        {
            PictureCategoryGetRequest req = new PictureCategoryGetRequest();
            List<PictureCategory> _categories = new List<PictureCategory>();

            // The session is looked up again on each call, from the mall id.
            PictureCategoryGetResponse response = TaobaoAPI.Instance.TopClient.Execute<PictureCategoryGetResponse>(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
            if (response.IsError)
            {
                Log("Taobao LoadImageCategory error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                // errmsg.Contains is a substring test, so a message already present is not added
                // again, nor is one that is part of a longer earlier message; errmsg must not be
                // null here.
                if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                    errmsg += response.SubErrMsg + " ";

                // Mail goes out only when the setting is exactly "Y"; the comparison is
                // case-sensitive, and a missing setting reads as null and sends nothing.
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>淘宝 调用LoadImageCategory方法时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + response.SubErrMsg);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: ");
                    sb.AppendLine("</br>");
                    sb.AppendLine("PictureCategoryName: " + req.PictureCategoryName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("PictureCategoryId: " + req.PictureCategoryId);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人: " + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号: " + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    // The three recipient lists are fetched per role code F, T and C for this
                    // mall, and are passed in that order together with the subject and the HTML
                    // body.
                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                       Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                       Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用LoadImageCategory方法时出错", sb.ToString());
                }
            }
            else
            {
                _categories = response.PictureCategories;
            }
        }
        /// <summary>
        /// Only the first item of the search is used. A null or empty result gives an empty
        /// dictionary instead of an error.
        /// </summary>
        private IDictionary GetStyleIDItem(string styleID, ref string errmsg)
        {
            // The keys are filled from ilst[0] only, so later hits in the search result are
            // ignored.
            IDictionary Idic = new Hashtable();
            List<Item> ilst = GetSearchItem(styleID, ref errmsg, true);
            if (ilst != null && ilst.Count > 0)
            {
                Idic.Add("Title", ilst[0].Title);
                Idic.Add("Desc", ilst[0].Desc);
                Idic.Add("ID", ilst[0].NumIid);
                Idic.Add("Price", ilst[0].Price);
            }
            return Idic;
        }
        private string GetImageUrl(string filename, string name, ref string errmsg)
        {
            string url = string.Empty;
            // A missing local file returns "not exists " at once, without any platform call.
            if (System.IO.File.Exists(filename))
            {
                PictureUploadRequest req1 = new PictureUploadRequest();
                System.IO.FileInfo file = new System.IO.FileInfo(filename);
                FileItem item = new FileItem(file);
                req1.Img = item;
                // The upload always goes into one fixed picture category id, and the title becomes
                // the name used to look the picture up again below.
                req1.PictureCategoryId = 16066625;
                req1.ImageInputTitle = name;

                try
                {
                    // The upload response is not examined; only a thrown exception ends the method
                    // here, and that exception's message becomes the return value.
                    TaobaoAPI.Instance.TopClient.Execute<PictureUploadResponse>(req1, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message))
                        errmsg += ex.Message + " ";
                    return ex.Message;
                }

                //图片获取
                PictureGetRequest req = new PictureGetRequest();
                // The picture is found again by its title, so when several pictures share the
                // name, the first one in the response supplies the path.
                req.Title = name;
                try
                {
                    PictureGetResponse rsp = TaobaoAPI.Instance.TopClient.Execute<PictureGetResponse>(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                    List<Picture> _pcs = new List<Picture>();

                    if (rsp.IsError)
                    {
                        Log("Taobao GetImageUrl error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg))
                            errmsg += rsp.SubErrMsg + " ";

                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>淘宝 调用GetImageUrl方法时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + rsp.SubErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine("Picture Name: " + req.Title);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人: " + System.Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号: " + System.Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                               Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                               Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                                "淘宝 调用GetImageUrl方法时出错", sb.ToString());
                        }
                    }
                    else
                    {
                        _pcs = rsp.Pictures;
                        // An empty picture list leaves url empty, and that empty string is
                        // returned without any error text.
                        if (_pcs.Count > 0)
                        {
                            url = _pcs[0].PicturePath;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message))
                        errmsg += ex.Message + " ";
                    return ex.Message;
                }
            }
            else
            {
                return "not exists ";
            }

            return url;
        }
        private void ItemUpdatePriceAll(ref string errmsg)
        {
            // Prices are updated per OuterId, first for on-sale items and then for inventory
            // items; an exception from any one item ends the pass.
            List<Item> _ilist = GetOnSaleItems(ref errmsg);
            foreach (Item i in _ilist)
            {
                ItemUpdatePrice(i.OuterId, ref  errmsg);
            }
            _ilist = GetInventoryItems(ref errmsg);
            foreach (Item i in _ilist)
            {
                ItemUpdatePrice(i.OuterId, ref errmsg);
            }
        }
        private void ItemUpdateDescAll(ref string errmsg)
        {
            List<Item> _ilist = GetOnSaleItems(ref errmsg);
            foreach (Item i in _ilist)
            {
                // Each item's update is wrapped so that an exception from one item is dropped and
                // the loop moves on to the next.
                try
                {
                    TmallItemUpdateDesc(i.OuterId, ref errmsg);
                }
                catch { }
            }
            _ilist = GetInventoryItems(ref errmsg);
            foreach (Item i in _ilist)
            {
                try
                {
                    TmallItemUpdateDesc(i.OuterId, ref errmsg);
                }
                catch { }
            }
        }
        private void ItemImageUpdate(ref string errmsg)
        {
            List<Item> _ilist = GetOnSaleItems(ref errmsg);
            foreach (Item i in _ilist)
            {
                // Image updates are addressed by NumIid, while the price, description and SKU
                // image passes use OuterId.
                ItemImageUpdateByProp(i.NumIid, ref errmsg);
            }
            _ilist = GetInventoryItems(ref errmsg);
            foreach (Item i in _ilist)
            {
                ItemImageUpdateByProp(i.NumIid, ref errmsg);
            }
        }

        public void ItemUpdateSizeDesc(ref string errmsg)
        {
            // UpdateProByStyle gets only the outer id; errmsg here collects errors from fetching
            // the two item lists.
            List<Item> _ilist = GetOnSaleItems(ref errmsg);
            foreach (Item i in _ilist)
            {
                UpdateProByStyle(i.OuterId);
            }
            _ilist = GetInventoryItems(ref errmsg);
            foreach (Item i in _ilist)
            {
                UpdateProByStyle(i.OuterId);
            }
        }
        public void ImageAllDel(DateTime fdat, DateTime tdat, ref string errmsg)
        {
            //获得所有需要删除的图片
            PictureGetRequest req = new PictureGetRequest();
            // A fixed picture category, newest first, 100 per page, limited to pictures between
            // fdat and tdat.
            req.PictureCategoryId = 18339115006864178;
            req.OrderBy = "time:desc";
            req.StartDate = fdat;
            req.EndDate = tdat;
            req.PageNo = 1;
            req.PageSize = 100;
            // This first request serves only to learn TotalResults; its pictures are read again
            // when the loop reaches page 1.
            PictureGetResponse rp = TaobaoClient.Instance.SyncClient.PictureGetExecute2(req, TaobaoSetting.UNION_MALL_NAME);
            if (!rp.IsError)
            {
                //执行删除
                // Pages are walked from the last one back to the first, so deleting pictures does
                // not shift the pages that are still to be read.
                for (int i = (int)((rp.TotalResults + 99) / 100); i >= 1; i--)
                {
                    try
                    {
                        // The request is rebuilt for each page with the same filters, and only
                        // PageNo changes. For example, TotalResults 250 gives (250 + 99) / 100 = 3
                        // pages, read as 3, 2, 1; TotalResults 0 gives 0, and the loop does not
                        // run.
                        req = new PictureGetRequest();
                        req.PictureCategoryId = 18339115006864178;
                        req.OrderBy = "time:desc";
                        req.StartDate = fdat;
                        req.EndDate = tdat;
                        req.PageNo = i;
                        req.PageSize = 100;
                        rp = TaobaoClient.Instance.SyncClient.PictureGetExecute2(req, TaobaoSetting.UNION_MALL_NAME);
                        string pics = string.Empty;
                        if (!rp.IsError)
                        {
                            foreach (Picture pic in rp.Pictures)
                            {
                                // Only pictures with Referenced false are deleted, each with its
                                // own request; pics holds that single id followed by a comma, and
                                // the delete response is not checked.
                                if (!pic.Referenced)
                                {
                                    pics = pic.PictureId + ",";
                                    PictureDeleteRequest r = new PictureDeleteRequest();
                                    r.PictureIds = pics;
                                    PictureDeleteResponse resp = TaobaoClient.Instance.SyncClient.PrictureDeleteExcute2(r, TaobaoSetting.UNION_MALL_NAME);
                                }
                            }
                        }
                        else
                        {
                            // A failed page fetch leaves that page unprocessed and the loop moves
                            // on, and errmsg is overwritten with the latest error rather than
                            // added to.
                            errmsg = rp.ErrMsg;
                        }
                    }
                    catch { }
                }
            }
            else
            {
                // When the first page fetch fails, errmsg is replaced rather than added to, and no
                // deletion is tried.
                errmsg = rp.ErrMsg;
            }
        }

        private void SkuImageUpdate(ref string errmsg)
        {
            // The SKU image update runs per OuterId over on-sale items and then inventory items.
            List<Item> _ilist = GetOnSaleItems(ref errmsg);
            foreach (Item i in _ilist)
            {
                SkuImageUpdate(i.OuterId, ref  errmsg);
            }
            _ilist = GetInventoryItems(ref errmsg);
            foreach (Item i in _ilist)
            {
                SkuImageUpdate(i.OuterId, ref errmsg);
            }
        }
        public void UpdatSubStock(bool type, ref string errmsg)
        { 
             // The same type value is sent as sub_stock for every item on both lists.
             List<Item> _ilist = GetOnSaleItems(ref errmsg);
            foreach (Item i in _ilist)
            {
                ItemUpdateSub_stock(i.OuterId, type, ref errmsg);
            }
            _ilist = GetInventoryItems(ref errmsg);
            foreach (Item i in _ilist)
            {
                ItemUpdateSub_stock(i.OuterId, type, ref errmsg);
            }
        }
        public void ItemUpdateSub_stock(string styleID, bool type, ref string errmsg)
        {
            List<Item> ilist = GetSearchItem(styleID, ref errmsg, true);
            // Nothing is sent when styleID is null or empty, or when the search returns null or no
            // items.
            if (!string.IsNullOrEmpty(styleID) && ilist != null)
            {
                if (ilist.Count > 0)
                {
                    foreach (Item item in ilist)
                    {
                        Dictionary<string, object> _update = new Dictionary<string, object>();
                        // sub_stock is sent as the bool value of type.
                        _update.Add("sub_stock", type);
                        TmallItemUpdateHalf(styleID, _update, ref this.Errmsg);
                    }
                }
            }
        }

        public Request ItemUpdateBarcode(string styleID)
        {
            Request req = new Request();
            // Errors in this method are gathered in this local string, which starts empty, rather
            // than in the Errmsg member.
            string errmsg = "";
            List<Item> ilist = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && ilist != null)
            {
                if (ilist.Count > 0)
                {
                    foreach (Item item in ilist)
                    {
                        string barcode = "";
                        string skuID = "";
                        string skuBarcode = "";
                        // Items without a SKU list are skipped, and the loop goes on to the next
                        // item.
                        if (item.Skus == null)
                            continue;
                        foreach (Sku s in item.Skus)
                        {
                            // Two comma-joined lists with a trailing comma are built in SKU order:
                            // outer ids for the barcode lookup and platform SKU ids for the
                            // request. For SKUs with outer ids A1 and A2 and ids 11 and 22, skuID
                            // is "A1,A2," and skuBarcode is "11,22,".
                            skuID += s.OuterId + ",";
                            skuBarcode += s.SkuId + ",";
                        }
                        //在此修改条码 调BLL 获取条码  Get BackID就是执行条码 然后传给 skubarcode
                        barcode = UnionMallBll.UMProductBLL.Instance.GetSkusBarcode(skuID);
                        ItemBarcodeUpdateRequest re = new ItemBarcodeUpdateRequest();
                        try
                        {
                            string sku = string.Empty;
                            re.ItemId = item.NumIid;
                            re.SkuIds = skuBarcode;
                            re.SkuBarcodes = barcode;
                            ItemBarcodeUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemBarcodeUpdateExecute2(re, TaobaoSetting.UNION_MALL_NAME);
                            if (response.IsError)
                            {
                                Log("Taobao ItemUpdateBarcode error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                // The sub-error text is preferred; the top-level ErrMsg is added
                                // only when SubErrMsg is null.
                                if (response.SubErrMsg != null)
                                {
                                    if (!errmsg.Contains(response.SubErrMsg))
                                        errmsg += response.SubErrMsg + " ";
                                }
                                else
                                {
                                    if (!errmsg.Contains(response.ErrMsg))
                                        errmsg += response.ErrMsg + " ";
                                }
                                // The report shows both error texts and the request's item id and
                                // barcode string, and is sent only when SendEmailStat is "Y".
                                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder sb = new StringBuilder();
                                    sb.AppendLine("<span>淘宝 调用ItemUpdateBarcode方法时出错:");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("出错信息: " + response.ErrMsg + " " + (response.SubErrMsg == null ? string.Empty : response.SubErrMsg));
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("详细参数: ");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Sku= " + styleID);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Iid= " + re.ItemId);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Desc: " + re.SkuBarcodes);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作人: " + System.Environment.UserName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作机号: " + System.Environment.MachineName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                                       Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                                       Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                                        "淘宝 调用ItemUpdateBarcode方法时出错", sb.ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            if (!errmsg.Contains(ex.Message))
                                errmsg += ex.Message + " ";

                            // When the exception text is the .NET null-reference message, the
                            // request is sent once more after a 30 second pause. An exception
                            // from that retry is added to errmsg and the loop goes on.
                            if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                            {
                                System.Threading.Thread.Sleep(30000);
                                try
                                {
                                ItemBarcodeUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemBarcodeUpdateExecute2(re, TaobaoSetting.UNION_MALL_NAME);
                                if (response.IsError)
                                {
                                    Log("Taobao ItemUpdateBarcode error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                    // In the retry only a SubErrMsg is added to errmsg; a null
                                    // SubErrMsg adds nothing, unlike the first attempt.
                                    if (response.SubErrMsg != null)
                                    {
                                        if (!errmsg.Contains(response.SubErrMsg))
                                            errmsg += response.SubErrMsg + " ";
                                    }
                                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        sb.AppendLine("<span>淘宝 调用ItemUpdateBarcode方法时出错:");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("出错信息: " + response.ErrMsg + " " + (response.SubErrMsg == null ? string.Empty : response.SubErrMsg));
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("详细参数: ");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Sku= " + styleID);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Iid= " + re.ItemId);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Desc: " + re.SkuBarcodes);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作人: " + System.Environment.UserName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作机号: " + System.Environment.MachineName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                                           Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                                           Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                                            "淘宝 调用ItemUpdateBarcode方法时出错", sb.ToString());
                                    }
                                }
                                }
                                catch (Exception retryEx)
                                {
                                    if (!errmsg.Contains(retryEx.Message))
                                        errmsg += retryEx.Message + " ";
                                }
                            }
                            else
                            {
                                // Any other exception is mailed whatever the SendEmailStat
                                // setting, with the exception message as the error text.
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>淘宝 调用ItemUpdateBarcode方法时出错:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("出错信息: " + ex.Message);
                                sb.AppendLine("</br>");
                                sb.AppendLine("详细参数: ");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Sku= " + styleID);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Iid= " + re.ItemId);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Desc: " + re.SkuBarcodes);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作人: " + System.Environment.UserName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作机号: " + System.Environment.MachineName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                                   Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                                   Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                                    "淘宝 调用ItemUpdateBarcode方法时出错", sb.ToString());
                            }
                        }
                    }
                }
            }
            else
            {
                // Runs when styleID is null or empty or the search returned null; an empty search
                // result skips both branches, and nothing is logged or mailed.
                Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "没有上款", "F");
                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                       Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                       Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用ItemUpdateBarcode方法时出错", styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "没有上款");
            }
            return req;
        }
    }
}
