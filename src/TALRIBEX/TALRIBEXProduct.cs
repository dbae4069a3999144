/*
 * Implements the product-sync operations for one Taobao/Tmall shop. Each public entry point passes
 * the shared Errmsg string by ref to a worker method. The workers shown here call the Taobao API,
 * append sub-error text to that string only when the same text is not already there, and mail an
 * HTML error report when the SendEmailStat app setting is exactly "Y". Style ids longer than 11
 * characters are cut to their first 11 characters before items are looked up or updated.
 * GetSearchItem resolves a style to its Taobao items through several fallbacks, and the per-style
 * image refresh uses it to find each item, delete its extra images and upload new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Top.Api.Request;
using Top.Api.Util;
using Top.Api.Response;
using UnionMallSync.Taobao;
using UnionMallSync.tmallsync;
using Top.Api.Domain;
using UnionMallSync;

namespace UnionMallSync.TALRIBEX
{
    public partial class TALRIBEXProduct : Handler, ISyncProduct
    {
        TaobaoSDK _tsdk = null;
        /// <summary>
        /// Lazily built SDK wrapper: the first read creates the instance and later reads return
        /// that same object.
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

        /// <summary>
        /// Shared error accumulator passed by ref into every operation.
        /// </summary>
        string Errmsg = string.Empty;

        //更新仓库
        public void DownloadSku(string type)
        {
            // Delegates to the parameterless overload, so the result is the same whatever type
            // string is passed.
            DownloadSku();
        }

        //手动更新商品描述
        public string GetHtml(string styleID)
        {
            //获取StyleDesc
            String txtDesc = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(styleID);
            // The colour used for the description images comes first from the per-style
            // "UpdateImage" setting for this mall.
            string defaultcolor = UnionMallBll.UMProductBLL.Instance.GetStyleSetting(TALRIBEXSetting.UNION_MALL_ID, styleID, "UpdateImage");
            // If no colour is configured, the style's default colour is used instead, so
            // GetHtmlDesc always receives the setting value or the fallback.
            if (string.IsNullOrEmpty(defaultcolor))
                defaultcolor = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            // The raw StyleDesc text is passed in and replaced by the HTML that GetHtmlDesc builds
            // for this mall, style and colour.
            txtDesc = UnionMallBll.UMProductBLL.GetHtmlDesc(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolor, txtDesc);
            return txtDesc;
        }

        //商品属性: 图片
        public void UpdateImageByProp(string styleID)
        {
            // Refreshes images for every Taobao item that GetSearchItem finds for the style, not
            // just a single item.
            ItemImageUpdateByStyle(styleID, ref Errmsg);
        }

        //商品属性: 图片
        public void UpdateImageByProp()
        {
            ItemImageUpdate(ref Errmsg);
        }

        //SKU属性图
        public void UpdateSkuImageByProp()
        {
            SkuImageUpdate(ref Errmsg);
        }

        //根据文件夹路径和图片名称取图片
        public string GetImgUrl(string filename, string name)
        {
            string imagepath = string.Empty;

            return imagepath;
        }

        //更新描述
        public void UpdateDesc(string styleID)
        {
            TmallItemUpdateDesc(styleID, ref Errmsg);
        }

        public System.Collections.IDictionary GetStylItem(string styleID)
        {
            // Returns whatever GetStyleIDItem produces for the style, with any error text
            // collected in Errmsg.
            return GetStyleIDItem(styleID, ref Errmsg);
        }

        //绑定描述
        public void UpdateDesc()
        {
            ItemUpdateDescAll(ref Errmsg);
        }

        //绑定图片
        public void UpdateImage(string styleID)
        {
            ItemImageUpdate(styleID, ref Errmsg);
        }

        //在售商品的sku邮费更新为包邮
        public void FreeShipping()
        {
            UpdateOnSaleFreeShipping(ref Errmsg);
        }
        //根据style更新包邮
        public void FreeShipping(string styleID)
        {
            // The same UpdateShipping worker handles both directions; true here selects free
            // shipping and false in Shipping(styleID) selects paid shipping.
            UpdateShipping(styleID, true, ref Errmsg);
        }

        //发布商品的sku邮费更新为非包邮
        public void Shipping()
        {
            UpdateOnSaleShipping(ref Errmsg);
        }
        //根据style更新非包邮
        public void Shipping(string styleID)
        {
            UpdateShipping(styleID, false, ref Errmsg);
        }

        //仓库里所有商品 根据styleid 取回所有mall id 更新各自的价格
        public void UpdatePrice(string styleID)
        {
            // Each id returned for the style gets its own ItemUpdatePrice call, and an empty list
            // results in no API calls.
            List<string> skus = UnionMallBll.UMProductBLL.Instance.GetMSTYLE(styleID);
            foreach (string sku in skus)
            {
                ItemUpdatePrice(sku, ref Errmsg);
            }
        }

        //绑定价格
        public void UpdatePrice()
        {
            ItemUpdatePriceAll(ref Errmsg);
        }

        //更新库存
        public void UpdateOnhand()
        {
            UpdateInvy_All(ref Errmsg);
        }

        public void UpdateOnhand(string styleID)
        {
            // Routing depends only on the id's length. A 15-character id goes to
            // UpdateSkuQuantity, and any other length, such as an 11-character style, goes to
            // updateSkuInvy.
            if (styleID.Length == 15)
            {
                UpdateSkuQuantity(styleID, ref Errmsg);
            }
            else
            {
                updateSkuInvy(styleID, ref Errmsg);
            }
        }

        //商品上架
        public void UploadProduct()
        {

        }

        public void UploadProduct(string styleID)
        {
            // An id shorter than 11 characters is used whole. Only the style part
            // is used to create the listing.
            _tmallitem.TmallItemAdd(styleID.Length > 11 ? styleID.Substring(0, 11) : styleID, ref Errmsg); 
        }
        
        //下载SKU
        public void DownloadSku()
        {
            GetSkus(ref Errmsg);
        }

        //更新鞋商品的分类 终端提供的分类，同步到天猫后台
        public void UpdateCategory(string styleID)
        { 
            // Category and property updates run the same ItemUpdateALL worker, so either entry
            // point does the full update.
            ItemUpdateALL(styleID, ref Errmsg);
        }
        //更新商品对应的属性
        public void UpdateProperties(string styleID)
        {
            ItemUpdateALL(styleID, ref Errmsg);
        }
        //根据Style的关键值，下架style，对应的mall id为上架状态，
        public void UpdateOnsale(string style)
        {
             // Both listing-state changes take the style key and delegate without touching Errmsg.
             itemonsale(style);
        }
        //根据Style的关键值，上架style，对应的malliD 均为下架状态， 
        public void UpdateInstock(string style)
        {
            iteminstock(style);
        }

        /// <summary>
        /// Pushes a full item update for the style through _tmallitem and reports a failed response
        /// through errmsg and, optionally, email.
        /// </summary>
        public void TmallItemUpdate(string styleID, ref string errmsg)
        {
            // Only the first 11 characters identify the style, so "ABCDEFGHIJK-01" becomes
            // "ABCDEFGHIJK" before the update.
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);
            Response response = _tmallitem.TmallItemUpdate(styleID);
            if (response.IsError)
            {
                // Some error responses carry only ErrMsg. Copying it into SubErrMsg means the
                // dedup check and the email below always have text to use.
                if (response.SubErrMsg == null)
                    response.SubErrMsg = response.ErrMsg;
                // The Contains test keeps repeated failures from piling up the same message, and
                // each new message is followed by one space as a separator.
                if (!errmsg.Contains(response.SubErrMsg))
                    errmsg = errmsg + response.SubErrMsg + " ";
                // A missing key reads as null and any value other than exactly "Y" also skips the
                // mail, so email is opt-in per configuration.
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder emailmsg = new StringBuilder();
                    emailmsg.AppendLine("<span>TALRIBEX 运行TmallItemUpdate时出错:");
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("出错信息:" + response.SubErrMsg);
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("详细参数: " + "StyleID=" + styleID);
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("操作人:" + Environment.UserName);
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("操作机号:" + Environment.MachineName);
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("</span>");
                    // The "F", "T" and "C" role lookups supply the from, to and CC addresses, in
                    // that order, for the mall's configured recipients.
                    ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T")
                        , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行TmallItemUpdate方法时出错", emailmsg.ToString());
                }
            }
        }

        /// <summary>
        /// Sends an incremental update limited to the title, selling points and PC description, so
        /// other item fields are left as they are on Taobao.
        /// </summary>
        public void TmallItemUpdateDesc(string styleID, ref string errmsg)
        {
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);
            // The update types are passed as the enum names in string form, and the list order is
            // title, sell_points, description.
            List<string> types = new List<string>(); types.Add(IncrementUpdateType.title.ToString());
            types.Add(IncrementUpdateType.sell_points.ToString()); types.Add(IncrementUpdateType.description.ToString());
            Response response = _tmallitem.TmallItemIncrementUpdate(styleID, types);
            if (response.IsError)
            {
                if (response.SubErrMsg == null)
                    response.SubErrMsg = response.ErrMsg;
                if (!errmsg.Contains(response.SubErrMsg))
                    errmsg = errmsg + response.SubErrMsg + " ";
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder emailmsg = new StringBuilder();
                    emailmsg.AppendLine("<span>TALRIBEX 运行TmallItemUpdateDesc时出错:");
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("出错信息:" + response.SubErrMsg);
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("详细参数: " + "StyleID=" + styleID);
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("操作人:" + Environment.UserName);
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("操作机号:" + Environment.MachineName);
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T")
                        , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行TmallItemUpdateDesc方法时出错", emailmsg.ToString());
                }
            }
        }

        /// <summary>
        /// Same flow as TmallItemUpdateDesc, but only the wap_desc field is sent, so only the
        /// mobile description is refreshed.
        /// </summary>
        public void TmallItemUpdateMobileDesc(string styleID, ref string errmsg)
        {
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);
            List<string> types = new List<string>(); types.Add(IncrementUpdateType.wap_desc.ToString());
            Response response = _tmallitem.TmallItemIncrementUpdate(styleID, types);
            if (response.IsError)
            {
                if (response.SubErrMsg == null)
                    response.SubErrMsg = response.ErrMsg;
                if (!errmsg.Contains(response.SubErrMsg))
                    errmsg = errmsg + response.SubErrMsg + " ";
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder emailmsg = new StringBuilder();
                    emailmsg.AppendLine("<span>TALRIBEX 运行TmallItemUpdateMobileDesc时出错:");
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("出错信息:" + response.SubErrMsg);
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("详细参数: " + "StyleID=" + styleID);
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("操作人:" + Environment.UserName);
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("操作机号:" + Environment.MachineName);
                    emailmsg.AppendLine("</br>");
                    emailmsg.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T")
                        , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行TmallItemUpdateMobileDesc方法时出错", emailmsg.ToString());
                }
            }
        }

        /// <summary>
        /// Finds every Taobao item for the style and rebuilds the images of each item in turn,
        /// using its numeric id.
        /// </summary>
        private void ItemImageUpdateByStyle(string styleID, ref string errmsg)
        {
            List<Top.Api.Domain.Item> items = GetSearchItem(styleID, ref errmsg);
            // GetSearchItem can return null or an empty list, and in either case no item is
            // touched.
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Top.Api.Domain.Item item in items)
                    {
                        ItemImageUpdateByProp(item.NumIid, ref errmsg);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Taobao items for a style. The result can be a filled list, an empty list
        /// (for an empty style with no stored mall ids) or null when every lookup failed.
        /// </summary>
        public List<Item> GetSearchItem(string styleID, ref string errmsg)
        {
            // The style is cut to 11 characters before the stored mall ids and the OuterId search
            // are looked up, so both use the same key.
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);
            List<Top.Api.Domain.Item> items = new List<Top.Api.Domain.Item>();
            // The first strategy uses the Taobao item ids that are stored locally for this mall
            // and style.
            List<string> values = UnionMallBll.UMProductBLL.Instance.GetTBMallids(TALRIBEXSetting.UNION_MALL_ID, styleID);
            try
            {
                foreach (string value in values)
                {
                    // Each stored id must parse as a long. A non-numeric value throws and is
                    // handled by the catch below, which discards the whole list.
                    GetItemResponse getrsp = TaobaoClient.Instance.SyncClient.GetItem(long.Parse(value), TALRIBEXSetting.UNION_MALL_NAME);
                    if (getrsp.IsError)
                    {
                        // On an error response the message is written into errmsg and that id is
                        // skipped, while the loop goes on with the remaining ids.
                        errmsg = getrsp.ErrMsg;
                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder emailmsg = new StringBuilder();
                            emailmsg.AppendLine("<span>淘宝 运行GetSearchItem GetItemResponse时出错:");
                            emailmsg.AppendLine("</br>");
                            emailmsg.AppendLine("出错信息:" + getrsp.ErrMsg);
                            emailmsg.AppendLine("</br>");
                            emailmsg.AppendLine("error code: " + getrsp.ErrMsg);
                            emailmsg.AppendLine("</br>");
                            emailmsg.AppendLine("详细参数: ");
                            emailmsg.AppendLine("</br>");
                            emailmsg.AppendLine("</br>");
                            emailmsg.AppendLine("操作人: " + Environment.UserName);
                            emailmsg.AppendLine("</br>");
                            emailmsg.AppendLine("操作机号: " + Environment.MachineName);
                            emailmsg.AppendLine("</br>");
                            emailmsg.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T")
                                , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "淘宝 运行GetSearchItem GetItem方法时出错", emailmsg.ToString());
                        }
                    }
                    else
                    {
                        // The raw ItemResponse body is parsed as an ItemSellerGetResponse to get
                        // the full Item object.
                        ItemSellerGetResponse scRsp = Top.Api.Util.TopUtils.ParseResponse<ItemSellerGetResponse>(getrsp.ItemResponse);
                        items.Add(scRsp.Item);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the stored-id loop drops all items gathered so far, which
                // pushes the method into the OuterId search below.
                items = null;
            }

            // The fallback search runs when the first strategy produced nothing, either because of
            // an exception or because no stored id returned an item.
            if (items == null || items.Count == 0)
            {
                if (styleID != string.Empty)
                {
                    // The second strategy searches the seller's items by OuterId equal to the
                    // truncated style.
                    ItemsCustomGetRequest req = new ItemsCustomGetRequest();
                    req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_module_info,desc_modules";
                    req.OuterId = styleID;

                    try
                    {
                        // The four empty strings are passed as given to ItemsCustomGetExecute
                        // alongside the mall name.
                        ItemsCustomGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute(req, TALRIBEXSetting.UNION_MALL_NAME, "", "", "", "");
                        if (rsp.IsError)
                        {
                            Log("Taobao GetSearchItem error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                            if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg = errmsg + rsp.SubErrMsg + " ";
                            if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder emailmsg = new StringBuilder();
                                emailmsg.AppendLine("<span>TALRIBEX 运行GetSearchItem方法时出错:");
                                emailmsg.AppendLine("</br>");
                                emailmsg.AppendLine("出错信息:" + rsp.SubErrMsg);
                                emailmsg.AppendLine("</br>");
                                emailmsg.AppendLine("详细参数: ");
                                emailmsg.AppendLine("</br>");
                                emailmsg.AppendLine("商品OuterId= " + req.OuterId);
                                emailmsg.AppendLine("</br>");
                                emailmsg.AppendLine("其他参数: " + req.Fields);
                                emailmsg.AppendLine("</br>");
                                emailmsg.AppendLine("操作人:" + Environment.UserName);
                                emailmsg.AppendLine("</br>");
                                emailmsg.AppendLine("操作机号:" + Environment.MachineName);
                                emailmsg.AppendLine("</br>");
                                emailmsg.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T")
                                    , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行GetSearchItem方法时出错", emailmsg.ToString());
                            }
                            // Setting items to null here lets the stored-style lookup further down
                            // take over.
                            items = null;
                        }
                        else if (rsp.Items.Count > 0)
                        {
                            // The search result is only used to find a NumIid. The first match is
                            // then fetched again in full, so only one item is returned even when
                            // several match.
                            ItemSellerGetRequest request = new ItemSellerGetRequest();
                            request.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_module_info,desc_modules,";
                            request.NumIid = rsp.Items[0].NumIid;
                            ItemSellerGetResponse scrsp = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(request, TALRIBEXSetting.UNION_MALL_NAME);

                            if (scrsp.IsError)
                            {
                                Log("Taobao GetSearchItem error msg:" + scrsp.ErrMsg + "; error code: " + scrsp.ErrCode, "F");
                                if (scrsp.SubErrMsg != null && !errmsg.Contains(scrsp.SubErrMsg)) errmsg = errmsg + scrsp.SubErrMsg + " ";
                                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder emailmsg = new StringBuilder();
                                    emailmsg.AppendLine("<span>TALRIBEX 运行GetSearchItem方法时出错:");
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("出错信息:" + scrsp.SubErrMsg);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("详细参数: ");
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("商品OuterId= " + req.OuterId);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("其他参数: " + req.Fields);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("操作人:" + Environment.UserName);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("操作机号:" + Environment.MachineName);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T")
                                        , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行GetSearchItem方法时出错", emailmsg.ToString());
                                }
                                items = null;
                            }
                            else
                            {
                                // A successful detailed fetch replaces the result with a new
                                // one-item list.
                                Item item = scrsp.Item;
                                items = new List<Item>();
                                items.Add(item);
                            }
                        }
                        else
                        {
                            // A search that succeeds with no matches also leads on to the
                            // stored-style lookup.
                            items = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception text is added to errmsg once, even when the retry below
                        // later succeeds.
                        if (!errmsg.Contains(ex.Message))
                            errmsg = errmsg + ex.Message + " ";
                        // Only an exception whose message contains this exact text triggers one
                        // repeat of the same OuterId search, and every other exception leaves
                        // items null.
                        if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                        {
                            ItemsCustomGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute(req, TALRIBEXSetting.UNION_MALL_NAME, "", "", "", "");
                            // When the retried search succeeds, its items are used as returned by
                            // the search, without the per-item ItemSellerGet fetch that the main
                            // path does.
                            if (rsp.IsError)
                            {
                                Log("Taobao GetSearchItem error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                                if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg))
                                    errmsg = errmsg + rsp.SubErrMsg + " ";
                                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder emailmsg = new StringBuilder();
                                    emailmsg.AppendLine("<span>TALRIBEX 运行GetSearchItem方法时出错:");
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("出错信息:" + rsp.SubErrMsg);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("详细参数: ");
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("商品OuterId= " + req.OuterId);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("其他参数: " + req.Fields);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("操作人:" + Environment.UserName);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("操作机号:" + Environment.MachineName);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T")
                                        , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行GetSearchItem方法时出错", emailmsg.ToString());
                                }
                                items = null;
                            }
                            else
                                items = rsp.Items;
                        }
                        else
                            items = null;
                    }

                    // The third strategy looks up a single stored Taobao id for the style and
                    // fetches that item directly.
                    if (items == null)
                    {
                        string iid = UnionMallBll.UMProductBLL.Instance.LoadMallStyleID(TALRIBEXSetting.UNION_MALL_ID, styleID);
                        // An empty or missing stored id ends the search, and the method returns
                        // null.
                        if (!string.IsNullOrEmpty(iid))
                        {
                            ItemSellerGetRequest request = new ItemSellerGetRequest();
                            request.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_module_info";
                            // long.Parse throws here if the stored id is not numeric, and that
                            // exception is not caught by the try below.
                            request.NumIid = long.Parse(iid);

                            try
                            {
                                ItemSellerGetResponse scrsp = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(request, TALRIBEXSetting.UNION_MALL_NAME);
                                if (scrsp.IsError)
                                {
                                    Log("Taobao GetSearchItem error msg:" + scrsp.ErrMsg + "; error code: " + scrsp.ErrCode, "F");
                                    if (scrsp.SubErrMsg != null && !errmsg.Contains(scrsp.SubErrMsg))
                                        errmsg = errmsg + scrsp.SubErrMsg + " ";
                                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder emailmsg = new StringBuilder();
                                        emailmsg.AppendLine("<span>TALRIBEX 运行ItemSellerGetResponse时出错:");
                                        emailmsg.AppendLine("</br>");
                                        emailmsg.AppendLine("出错信息:" + scrsp.SubErrMsg);
                                        emailmsg.AppendLine("</br>");
                                        emailmsg.AppendLine("详细参数: ");
                                        emailmsg.AppendLine("</br>");
                                        emailmsg.AppendLine("商品Sku= " + styleID);
                                        emailmsg.AppendLine("</br>");
                                        emailmsg.AppendLine("商品IID= " + request.NumIid);
                                        emailmsg.AppendLine("</br>");
                                        emailmsg.AppendLine("其他参数: " + request.Fields);
                                        emailmsg.AppendLine("</br>");
                                        emailmsg.AppendLine("操作人:" + Environment.UserName);
                                        emailmsg.AppendLine("</br>");
                                        emailmsg.AppendLine("操作机号:" + Environment.MachineName);
                                        emailmsg.AppendLine("</br>");
                                        emailmsg.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T")
                                            , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemSellerGetResponse时出错", emailmsg.ToString());
                                        items = null;
                                    }
                                }
                                else
                                {
                                    // The directly fetched item becomes the whole result as a
                                    // one-item list.
                                    Item item = scrsp.Item;
                                    items = new List<Item>();
                                    items.Add(item);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Exception text is added to errmsg only once, as in the other
                                // error paths.
                                if (!errmsg.Contains(ex.Message))
                                    errmsg = errmsg + ex.Message + " ";

                                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder emailmsg = new StringBuilder();
                                    emailmsg.AppendLine("<span>TALRIBEX 运行ItemSellerGetResponse时出错:");
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("出错信息:" + ex.Message);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("详细参数: ");
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("商品Sku= " + styleID);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("商品IID= " + request.NumIid);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("其他参数: " + request.Fields);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("操作人:" + Environment.UserName);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("操作机号:" + Environment.MachineName);
                                    emailmsg.AppendLine("</br>");
                                    emailmsg.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T")
                                        , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemSellerGetResponse时出错", emailmsg.ToString());
                                }

                                // A thrown call leaves the method returning null.
                                items = null;
                            }
                        }
                    }
                    // Every path inside the empty-style check returns the same items variable, so
                    // callers must handle both null and empty lists.
                    return items;
                }
                else
                {
                    return items;
                }
            }
            else
                return items;
        }

        /// <summary>
        /// Wraps the mail sender so that a failed send is ignored and the calling sync step carries
        /// on.
        /// </summary>
        private void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
        {
            try
            {
                Tiger.Common.SystemFunction.SendMail(from, to, CC, errTitle, errMsg);
            }
            catch
            { }
        }

        /// <summary>
        /// Rebuilds one item's main images. It keeps the first existing image, deletes the rest and
        /// uploads up to five new images found by file name and colour.
        /// </summary>
        private void ItemImageUpdateByProp(long IID, ref string errmsg)
        {
            // If the item cannot be fetched, nothing is deleted or uploaded.
            Top.Api.Domain.Item item = GetItem(IID, ref errmsg);
            if (item != null)
            {
                long iid; string outerid;
                string defaultcolor = string.Empty;
                // PropertyAlias is a ';'-separated list. A null value becomes one empty entry,
                // which the parsing loop below skips.
                string[] propertyalias = (item.PropertyAlias ?? string.Empty).Split(';');
                iid = item.NumIid;
                outerid = item.OuterId;
                string sourcestyle = string.Empty;//实际style 
                string fakestyle = string.Empty;//假style
                string fakecolor = string.Empty;//假color 
                string filename = string.Empty;//图片style

                // A non-null result marks outerid as a split style, and its entries override the
                // style, file-name colour and default colour used below.
                System.Collections.IDictionary fakeinfo = UnionMallBll.UMProductBLL.Instance.GetSplitStyleProperty(TALRIBEXSetting.UNION_MALL_ID, outerid);
                if (fakeinfo != null)
                {
                    sourcestyle = outerid;
                    // fakestyle takes the dictionary's "sourcestyle" entry and fakecolor takes its
                    // trimmed "fakestyle" entry, and both feed the image file name.
                    fakestyle = (string)fakeinfo["sourcestyle"];
                    fakecolor = ((string)fakeinfo["fakestyle"]).Trim();
                    defaultcolor = (string)fakeinfo["defaultcolor"];
                }
                else
                {
                    fakestyle = outerid;
                }

                // The image file name prefers fakecolor when it is present; otherwise it uses
                // fakestyle, which is outerid itself for a style that is not split.
                filename = string.IsNullOrEmpty(fakecolor) ? fakestyle : fakecolor;

                if (!string.IsNullOrEmpty(outerid))
                {
                    // The colour falls back in order: the split-style entry, then the
                    // "UpdateImage" style setting, then the style's default colour.
                    if (string.IsNullOrEmpty(defaultcolor))
                        defaultcolor = UnionMallBll.UMProductBLL.Instance.GetStyleSetting(TALRIBEXSetting.UNION_MALL_ID, outerid, "UpdateImage");
                    if (string.IsNullOrEmpty(defaultcolor))
                        defaultcolor = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(outerid);
                    List<IDS> idslist = new List<IDS>();//tab表做成
                    // Each alias entry is split on ':' into pid, vid and alias text. Only entries
                    // whose alias text contains a space are collected.
                    for (int i = 0; i < propertyalias.Length; i++)
                    {
                        string[] xx = propertyalias[i].Split(':');
                        if (!string.IsNullOrEmpty(propertyalias[i]))
                        {
                            if (xx[2].Contains(" "))
                            {
                                IDS ids = new IDS();
                                ids.ColrPID = xx[0];
                                ids.ColrVID = xx[1];
                                // The first two characters of the alias become ColrID, so
                                // "100:200:01 X" gives ColrPID "100", ColrVID "200" and ColrID
                                // "01".
                                ids.ColrID = xx[2].Substring(0, 2);
                                idslist.Add(ids);
                            }
                        }
                    }

                    //删除已存在的图片
                    List<ItemImg> itemimgs = item.ItemImgs;
                    List<Top.Api.Domain.PropImg> skuimgs = item.PropImgs;
                    // Index 0 is skipped, so the first existing image stays and every later image
                    // is deleted one by one before the uploads start.
                    for (int i = 0; i < itemimgs.Count; i++)
                    {
                        if (i != 0)
                        {
                            ItemImageDel(iid, itemimgs[i].Id, ref errmsg);
                        }
                    }
                    // Slots 1 to 10 are tried in order, and a non-empty return from
                    // ItemImangeUpload counts as a successful upload.
                    int successcount = 0;
                    //淘宝最多上传5张图
                    for (int i = 1; i <= 10; i++)//默认从1开始
                    {
                        // The slot number i selects which picture for the file name and colour is
                        // tried, and false is passed as the last flag for every slot.
                        string ret = ItemImangeUpload(iid, filename, defaultcolor, i, ref errmsg, false);
                        if (!string.IsNullOrEmpty(ret))
                        {
                            successcount++;
                        }
                        // The loop stops at five successes. If slots 2 and 4 fail, slots 1, 3, 5,
                        // 6 and 7 succeed and the loop ends at i = 7. Fewer than five successes
                        // simply ends after slot 10.
                        if (successcount == 5)
                        {
                            break;
                        }
                    }
                }
            }
        }
    }
}
