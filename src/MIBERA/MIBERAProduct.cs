/*
 * Maps the MIBERA mall's product-sync operations (stock, price, images, descriptions, shipping,
 * listing status) onto Tmall/Taobao item API calls and the UMProductBLL data layer. Most public
 * methods forward to a helper and pass the shared Errmsg field by ref, so messages from successive
 * calls build up in one string. The Tmall update methods cut the style ID to 11 characters and
 * send a single call. On failure they add the platform's message to errmsg unless it is already
 * there, and mail an HTML report when the SendEmailStat setting is "Y". GetSearchItem turns a
 * style number into Taobao Item objects through a chain of fallback lookups, and
 * ItemImageUpdateByStyle uses its result to rebuild each matching item's extra images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Top.Api;
using System.Collections;
using UnionMallSync.Taobao;
using Top.Api.Domain;
using Top.Api.Util;
using Tiger.Common;
using Top.Api.Request;
using Top.Api.Response;
using System.Timers;
using System.Configuration;
using UnionMallSync.tmallsync;
using UnionMallBll;
using System.Web;
using System.Security.Cryptography;
using LeFeng.POP.OpenAPI;
using UnionMallEntity;

namespace UnionMallSync.MIBERA
{
    public partial class MIBERAProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Taobao SDK instance, null until the TSDK property first reads it, then reused for the
        /// life of this object.
        /// </summary>
        private TaobaoSDK _tsdk;

        /// <summary>
        /// The type argument is ignored; this does exactly what the parameterless DownloadSku does.
        /// </summary>
        public void DownloadSku(string type) {
            DownloadSku();
        }

        /// <summary>
        /// 根据具体款号获取相应的html描述
        /// </summary>
        /// <param name="styleID">商品款式</param>
        /// <returns></returns>
        public string GetHtml(string styleID) {
            // Builds the description in three steps: load the stored style description, choose a
            // colour, then let GetHtmlDesc combine style, colour and text for this mall.
            string strdesc = UMProductBLL.Instance.GetStyleDesc(styleID);
            // Colour precedence: the per-style "UpdateImage" setting for this mall wins, and the
            // style's default colour is used only when that setting is null or empty.
            string color = UMProductBLL.Instance.GetStyleSetting(MIBERASetting.UNION_MALL_ID, styleID, "UpdateImage");
            if (string.IsNullOrEmpty(color))
                color = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            // The raw description from the first step is passed in and replaced by the generated
            // HTML, which is what the caller receives.
            strdesc = UMProductBLL.GetHtmlDesc(MIBERASetting.UNION_MALL_ID, styleID, color, strdesc);
            return strdesc;
        }

        /// <summary>
        /// Finds every Taobao item for the style and rebuilds each one's extra images; any errors
        /// go into the shared Errmsg.
        /// </summary>
        public void UpdateImageByProp(string styleID) {
            ItemImageUpdateByStyle(styleID, ref Errmsg);
        }

        public void UpdateImageByProp() {
            ItemImageUpdate(ref Errmsg);
        }

        public void UpdateSkuImageByProp() {
            SkuImageUpdate(ref Errmsg);
        }

        public string GetImgUrl(string filename, string name) {
            string imgurl = string.Empty;
            return imgurl;
        }

        public void UpdateDesc(string styleID) {
            TmallItemUpdateDesc(styleID,ref Errmsg);
        }

        public IDictionary GetStylItem(string styleID) {
            return GetStyleIDItem(styleID, ref Errmsg);
        }

        public void UpdateDesc() {
            ItemUpdateDescAll(ref  Errmsg);
        }

        public void UpdateImage(string styleID) {
            ItemImageUpdate(styleID, ref Errmsg);
        }

        public void FreeShipping() {
            UpdateOnSaleFreeShipping(ref Errmsg);
        }

        public void FreeShipping(string styleID) {
            UpdateShipping(styleID, true, ref Errmsg);
        }

        public void Shipping() {
            UpdateOnSaleShipping(ref Errmsg);
        }

        public void Shipping(string styleID) {
            UpdateShipping(styleID, false, ref Errmsg);
        }

        public void UpdatePrice(string styleID) {
            // GetMSTYLE expands the style into a list of strings and each one gets its own price
            // update, so an empty list sends no update at all.
            List<string> dt = UMProductBLL.Instance.GetMSTYLE(styleID);
            foreach (string dr in dt) {
                ItemUpdatePrice(dr, ref Errmsg);
            }
        }

        public void UpdatePrice() {
            ItemUpdatePriceAll(ref  Errmsg);
        }

        public void UpdateOnhand() {
            UpdateInvy_All(ref  Errmsg);
        }

        public void UpdateOnhand(string styleID) {
            // The ID's length decides the route. An ID of exactly 15 characters goes to
            // UpdateSkuQuantity. Any other length, including the 11-character style IDs used
            // elsewhere in this class, goes to updateSkuInvy. A null styleID throws here.
            if (styleID.Length == 15) {
                UpdateSkuQuantity(styleID, ref Errmsg);
            } else {
                updateSkuInvy(styleID,ref Errmsg);
            }
        }

        public void  UploadProduct()
        {

        }

        public void UploadProduct(string styleID) {
            ItemAdd(styleID, true, ref Errmsg);
        }

        #region 下载商品SKU信息
        //同步商品的SKU价格和库存信息
        public void DownloadSku() {
            // Syncs SKU price and stock for all products; errors accumulate in Errmsg.
            GetSkus(ref  Errmsg);
        }

        /// <summary>
        /// Category updates and property updates (below) run the same full update through
        /// ItemUpdateALL for the style.
        /// </summary>
        public void UpdateCategory(string styleID) {
            ItemUpdateALL(styleID, ref Errmsg);
        }

        public void UpdateProperties(string styleID) {
            ItemUpdateALL(styleID, ref Errmsg);
        }

        /// <summary>
        /// Lazily creates the SDK on first access and returns the same instance afterwards.
        /// </summary>
        TaobaoSDK TSDK {
            get {
                if (_tsdk == null) {
                    _tsdk = new TaobaoSDK();
                } return _tsdk;
            }
        }

        public void UpdateOnsale(string style) {
            // Moves the given style's item on sale, delegating to itemonsale.
            itemonsale(style);
        }

        public void UpdateInstock(string style) {
            // Moves the given style's item into stock (off sale), delegating to iteminstock.
            iteminstock(style);
        }
        #endregion

        #region 天猫独有的方法

        /// <summary>
        /// 天猫的taobao_tmall_tmall_update方法更新商品，可以更新商品银的所有属性
        /// </summary>
        /// <param name="styleID"></param>
        public void TmallItemUpdate(string styleID, ref string errmsg) {
            // Only the first 11 characters are sent. For example, the 14-character
            // "ABCDEFGHIJK123" becomes "ABCDEFGHIJK", while IDs of 11 characters or fewer pass
            // unchanged. styleID must not be null.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            // A single full-item update call. Nothing is retried, and the outcome is seen only
            // through the returned Response.
            Response response = _tmallitem.TmallItemUpdate(styleID);
            if (response.IsError) {
                // When the platform gives no sub-message, the top-level ErrMsg stands in, so both
                // the duplicate check and the mail body have text to use.
                if (response.SubErrMsg == null) response.SubErrMsg = response.ErrMsg;
                // Appends only messages not already present, each followed by a space. With errmsg
                // "A ", a repeat of "A" leaves it unchanged, while "B" makes it "A B ". errmsg
                // must be non-null for Contains to run.
                if (!errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";
                // Mail goes out only when the app setting is exactly "Y". A missing setting reads
                // as null and sends nothing.
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y") {
                    StringBuilder sbBody = new StringBuilder();
                    sbBody.AppendLine("<span>MIBERA 运行TmallItemUpdate时出错:");
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("出错信息:" + response.SubErrMsg);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("详细参数: StyleID=" + styleID);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("操作人:" + Environment.UserName);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("操作机号:" + Environment.MachineName);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("</span>");
                    // The mall's email roles "F", "T" and "C" supply the from, to and CC
                    // arguments, in that order. The body records the error text, the truncated
                    // style ID, the OS user and the machine name.
                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                "MIBERA 运行TmallItemUpdate方法时出错", sbBody.ToString());
                }
            }
        }

        /// <summary>
        /// 天猫的taobao_tmall_item_incrementupdate方法更新Desc
        /// </summary>
        /// <param name="styleID"></param>
        public void TmallItemUpdateDesc(string styleID, ref string errmsg) {
            // Same 11-character truncation as TmallItemUpdate, so the update targets the style
            // rather than a longer SKU-level code.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);

            // Names the item fields to change in the incremental update: title, sell points and
            // description. The enum names become the field strings, and fields not listed are left
            // as they are.
            List<string> lstfield = new List<string>();
            lstfield.Add(IncrementUpdateType.title.ToString());
            lstfield.Add(IncrementUpdateType.sell_points.ToString());
            lstfield.Add(IncrementUpdateType.description.ToString());
          
            // Incremental update of only the listed fields. Errors are handled as in
            // TmallItemUpdate: append if new, then mail if enabled.
            Response response = _tmallitem.TmallItemIncrementUpdate(styleID, lstfield);
            if (response.IsError) {
                if (response.SubErrMsg == null) response.SubErrMsg = response.ErrMsg;
                if (!errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " "; 
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y") {
                    StringBuilder sbBody = new StringBuilder();
                    sbBody.AppendLine("<span>MIBERA 运行TmallItemUpdateDesc时出错:");
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("出错信息:" + response.SubErrMsg);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("详细参数: StyleID=" + styleID);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("操作人:" + Environment.UserName);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("操作机号:" + Environment.MachineName);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                "MIBERA 运行TmallItemUpdateDesc方法时出错", sbBody.ToString());
                }
            }
        }

        /// <summary>
        /// 天猫的taobao_tmall_item_incrementupdate方法更新VerticalImage
        /// </summary>
        public void TmallItemUpdateVerticalImage(string styleID, ref string errmsg) {
            // Truncates to the 11-character style before building the field list.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);

            List<string> lstfield = new List<string>();
            // vertical_image is the only field listed, so this call leaves title and description
            // alone.
            lstfield.Add(IncrementUpdateType.vertical_image.ToString());
            
            Response response = _tmallitem.TmallItemIncrementUpdate(styleID, lstfield);
            if (response.IsError) {
                if (response.SubErrMsg == null) response.SubErrMsg = response.ErrMsg;
                if (!errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y") {
                    StringBuilder sbBody = new StringBuilder();
                    sbBody.AppendLine("<span>MIBERA 运行TmallItemUpdateVerticalImage时出错:");
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("出错信息:" + response.SubErrMsg);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("详细参数: StyleID=" + styleID);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("操作人:" + Environment.UserName);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("操作机号:" + Environment.MachineName);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                "MIBERA 运行TmallItemUpdateDesc方法时出错", sbBody.ToString());
                }
            }
        }

        /// <summary>
        /// 天猫的taobao_tmall_item_update_half方法更新MobileDesc
        /// </summary>
        public void TmallItemUpdateMobileDesc(string styleID, ref string errmsg) {
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);

            // Both mobile description fields are sent with empty string values through the
            // half-update call, instead of the field-list incremental update the methods above
            // use.
            Dictionary<string, object> dicfield = new Dictionary<string, object>();
            dicfield.Add("wireless_desc", "");
            dicfield.Add("wap_desc", "");

            // Sends the two-field dictionary for the truncated style; error reporting follows the
            // same pattern as the other Tmall update methods.
            Response response = _tmallitem.TmallItemUpdateHalf(styleID, dicfield);
            if (response.IsError) {
                if (response.SubErrMsg == null) response.SubErrMsg = response.ErrMsg;
                if (!errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y") {
                    StringBuilder sbBody = new StringBuilder();
                    sbBody.AppendLine("<span>MIBERA 运行TmallItemUpdateMobileDesc时出错:");
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("出错信息:" + response.SubErrMsg);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("详细参数: StyleID=" + styleID);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("操作人:" + Environment.UserName);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("操作机号:" + Environment.MachineName);
                    sbBody.AppendLine("</br>");
                    sbBody.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                "MIBERA 运行TmallItemUpdateMobileDesc方法时出错", sbBody.ToString());
                }
            }
        }
        #endregion

        #region 新增方法
        /// <summary>
        /// 根据款号更新主图片和附图
        /// </summary>
        /// <param name="styleID">频道货号</param>
        /// <param name="errmsg">返回错误信息</param>
        private void ItemImageUpdateByStyle(string styleID, ref string errmsg) {
            // Looks up the style with the first lookup step enabled. A null or empty result
            // updates nothing.
            List<Item> itemlist = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && itemlist != null) {
                if (itemlist.Count > 0) {
                    foreach (Item tbitem in itemlist) {
                        // Each matching item is handled on its own by its numeric ID, so a failure
                        // on one item does not stop the rest.
                        ItemImageUpdateByProp(tbitem.NumIid, ref errmsg);
                    }
                }
            }
        }

        /// <summary>
        /// 根据传入的商品编码获取商品列表
        /// </summary>
        /// <param name="styleID">频道货号</param>
        /// <returns>Item信息</returns>
        public List<Item> GetSearchItem(string styleID, ref string errmsg, bool useColudDB = true) {
            // Truncated to 11 characters before every lookup below, including the OuterId search
            // and the mall-style lookup.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            // Starts empty. It is set to null whenever a step fails, and that null is what
            // triggers the next fallback.
            List<Item> listitem = new List<Item>();

            //更新兼容之前misc转过来的IID
            List<string> tmpiid = UMProductBLL.Instance.GetTBMallids(MIBERASetting.UNION_MALL_ID, styleID);

            //获取商品信息
            if (useColudDB) {
                try {
                    //根据有商城ID的货号先下载
                    foreach (string sid in tmpiid) {
                        // Each stored mall ID is parsed as a long and fetched on its own. A
                        // non-numeric ID throws FormatException, which the catch below turns into
                        // a null list.
                        GetItemResponse respitem = TaobaoClient.Instance.SyncClient.GetItem(Int64.Parse(sid), MIBERASetting.UNION_MALL_NAME);
                        if (respitem.IsError) {
                            // Unlike the other error paths, this one replaces errmsg outright
                            // instead of appending to it.
                            errmsg = respitem.ErrMsg;
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y") {
                                StringBuilder sbBody = new StringBuilder();
                                sbBody.AppendLine("<span>淘宝 运行GetSearchItem GetItemResponse时出错:");
                                sbBody.AppendLine("</br>");
                                sbBody.AppendLine("出错信息:" + respitem.ErrMsg);
                                sbBody.AppendLine("</br>");
                                sbBody.AppendLine("error code: " + respitem.ErrMsg);
                                sbBody.AppendLine("</br>");
                                sbBody.AppendLine("详细参数: ");
                                sbBody.AppendLine("</br>");
                                sbBody.AppendLine("</br>");
                                sbBody.AppendLine("操作人: " + Environment.UserName);
                                sbBody.AppendLine("</br>");
                                sbBody.AppendLine("操作机号: " + Environment.MachineName);
                                sbBody.AppendLine("</br>");
                                sbBody.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                            Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                            Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                            "淘宝 运行GetSearchItem GetItem方法时出错", sbBody.ToString());
                            }
                        } else {
                            // The raw item response is parsed into an ItemGetResponse to get the
                            // Item. Items from successful IDs build up even when other IDs fail.
                            ItemGetResponse tmpitemresponse = TopUtils.ParseResponse<ItemGetResponse>(respitem.ItemResponse);
                            listitem.Add(tmpitemresponse.Item);
                        }
                    }
                } catch (Exception) {
                    // Any exception throws away the items gathered so far, so the OuterId search
                    // below runs instead.
                    listitem = null;
                }
            }

            //判断是否有记录从天猫下载到
            if (listitem == null || listitem.Count == 0) {
                //如没下载到转为本地DB运行
                //通过云端转本地先查询出Item
                if (styleID != string.Empty) {
                    // Fallback when the first step found nothing or was skipped. An empty styleID
                    // skips every fallback, and the empty or null list is returned as it is.
                    ItemsCustomGetRequest req = new ItemsCustomGetRequest();
                    //公共参数
                    req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_module_info,desc_modules";
                    //个性化参数
                    req.OuterId = styleID;

                    try {
                        // Searches the shop's items by OuterId, using the field list set just
                        // above.
                        ItemsCustomGetResponse resp = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute2(req, MIBERASetting.UNION_MALL_NAME);
                        if (resp.IsError) {
                            // Logs the error with level "F". Here a null sub-message is skipped
                            // rather than replaced by ErrMsg.
                            Log("Taobao GetSearchItem error msg:" + resp.ErrMsg + "; error code: " + resp.ErrCode, "F");
                            if (resp.SubErrMsg != null && !errmsg.Contains(resp.SubErrMsg)) errmsg = errmsg + resp.SubErrMsg + " ";
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y") {
                                StringBuilder sbBody = new StringBuilder();
                                sbBody.AppendLine("<span>MIBERA 运行GetSearchItem方法时出错:");
                                sbBody.AppendLine("</br>");
                                sbBody.AppendLine("出错信息:" + resp.SubErrMsg);
                                sbBody.AppendLine("</br>");
                                sbBody.AppendLine("详细参数: ");
                                sbBody.AppendLine("</br>");
                                sbBody.AppendLine("商品OuterId= " + req.OuterId);
                                sbBody.AppendLine("</br>");
                                sbBody.AppendLine("其他参数: " + req.Fields);
                                sbBody.AppendLine("</br>");
                                sbBody.AppendLine("操作人:" + Environment.UserName);
                                sbBody.AppendLine("</br>");
                                sbBody.AppendLine("操作机号:" + Environment.MachineName);
                                sbBody.AppendLine("</br>");
                                sbBody.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                            Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                            Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                            "MIBERA 运行GetSearchItem方法时出错", sbBody.ToString());
                            }
                            // Null sends control to the last fallback, the mall style ID lookup,
                            // further down.
                            listitem = null;
                        } else {
                            // Only the first search hit is fetched again in full through the
                            // seller call. Any further hits are ignored on this path.
                            if (resp.Items.Count > 0) {
                                ItemSellerGetRequest reqitem = new ItemSellerGetRequest();
                                reqitem.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_modules,";
                                reqitem.NumIid = resp.Items[0].NumIid;
                                ItemSellerGetResponse respitem = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(reqitem, MIBERASetting.UNION_MALL_NAME);
                                if (respitem.IsError) {
                                    Log("Taobao GetSearchItem error msg:" + respitem.ErrMsg + "; error code: " + respitem.ErrCode, "F");
                                    if (respitem.SubErrMsg != null && !errmsg.Contains(respitem.SubErrMsg)) errmsg = errmsg + respitem.SubErrMsg + " ";
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y") {
                                        StringBuilder sbBody = new StringBuilder();
                                        sbBody.AppendLine("<span>MIBERA 运行GetSearchItem方法时出错:");
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("出错信息:" + respitem.SubErrMsg);
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("详细参数: ");
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("商品OuterId= " + req.OuterId);
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("其他参数: " + req.Fields);
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("操作人:" + Environment.UserName);
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("操作机号:" + Environment.MachineName);
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                                    Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                                    Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                                    "MIBERA 运行GetSearchItem方法时出错", sbBody.ToString());
                                    }
                                    // A failed detail fetch also leaves the list null, which leads
                                    // to the mall style ID fallback.
                                    listitem = null;
                                } else {
                                    Item tbitem = respitem.Item;
                                    // On success the list holds exactly one item, the fully
                                    // fetched first hit.
                                    listitem = new List<Item>();
                                    listitem.Add(tbitem);
                                }
                            } else {
                                // A search with no hits counts as not found and falls through to
                                // the mall style ID lookup.
                                listitem = null;
                            }
                        }
                    } catch (Exception ex) {
                        // Only these two exception messages lead to a second attempt: the
                        // localized .NET null-reference text and the WCF
                        // ContractFilter/EndpointDispatcher mismatch text. Any other exception
                        // sets the list to null. An exception thrown during the retry is not
                        // caught here.
                        if (ex.Message.Contains("未将对象引用设置到对象的实例") ||
                            ex.Message.Contains("由于 ContractFilter 在 EndpointDispatcher 不匹配")) {
                            ItemsCustomGetResponse resp = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute2(req, MIBERASetting.UNION_MALL_NAME);
                            // A successful retry keeps every search hit as the search returned it,
                            // with no full seller fetch. This path is the only one that can return
                            // several items from the OuterId search.
                            if (resp.IsError) {
                                Log("Taobao GetSearchItem error msg:" + resp.ErrMsg + "; error code: " + resp.ErrCode, "F");
                                // The sub-message falls back to ErrMsg and then to "". Since
                                // errmsg.Contains("") is true, an empty message adds nothing to
                                // errmsg.
                                if (resp.SubErrMsg == null) resp.SubErrMsg = resp.ErrMsg ?? string.Empty;
                                if (!errmsg.Contains(resp.SubErrMsg)) errmsg = errmsg + resp.SubErrMsg + " ";
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y") {
                                    StringBuilder sbBody = new StringBuilder();
                                    sbBody.AppendLine("<span>MIBERA 运行GetSearchItem方法时出错:");
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("出错信息:" + resp.SubErrMsg);
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("详细参数: ");
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("商品OuterId= " + req.OuterId);
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("其他参数: " + req.Fields);
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("操作人:" + Environment.UserName);
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("操作机号:" + Environment.MachineName);
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                                "MIBERA 运行GetSearchItem方法时出错", sbBody.ToString());
                                }
                                listitem = null;
                            } else
                                listitem = resp.Items;
                        } else
                            listitem = null;
                    }

                    // Last fallback: look up the mall's own item ID stored for this style and
                    // fetch that item directly.
                    if (listitem == null) {
                        //通过商城StyleID找回商城ItemID再查询
                        string tmpmid = UMProductBLL.Instance.LoadMallStyleID(MIBERASetting.UNION_MALL_ID, styleID);
                        // With no stored mall item ID, the list stays null and null is returned.
                        if (!string.IsNullOrEmpty(tmpmid)) {
                            ItemSellerGetRequest reqitem = new ItemSellerGetRequest();
                            reqitem.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station";
                            // The stored ID is parsed before the try block, so a non-numeric value
                            // throws to the caller instead of being reported.
                            reqitem.NumIid = Int64.Parse(tmpmid);
                            try {
                                ItemSellerGetResponse respitem = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(reqitem, MIBERASetting.UNION_MALL_NAME);
                                if (respitem.IsError) {
                                    Log("Taobao GetSearchItem error msg:" + respitem.ErrMsg + "; error code: " + respitem.ErrCode, "F");
                                    if (respitem.SubErrMsg != null && !errmsg.Contains(respitem.SubErrMsg)) errmsg = errmsg + respitem.SubErrMsg + " ";
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y") {
                                        StringBuilder sbBody = new StringBuilder();
                                        sbBody.AppendLine("<span>MIBERA 运行ItemSellerGetResponse时出错:");
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("出错信息:" + respitem.SubErrMsg);
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("详细参数: ");
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("商品Sku= " + styleID);
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("商品IID= " + reqitem.NumIid);
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("其他参数: " + reqitem.Fields);
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("操作人:" + Environment.UserName);
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("操作机号:" + Environment.MachineName);
                                        sbBody.AppendLine("</br>");
                                        sbBody.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                                    Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                                    Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                                    "MIBERA 运行ItemSellerGetResponse时出错", sbBody.ToString());
                                    }
                                    listitem = null;
                                } else {
                                    // Success gives a one-item list built from the seller fetch.
                                    Item tbitem = respitem.Item;
                                    listitem = new List<Item>();
                                    listitem.Add(tbitem);
                                }

                            } catch (Exception ex) {
                                // Exception text is added to errmsg with the same skip-if-present
                                // rule before the optional mail.
                                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y") {
                                    StringBuilder sbBody = new StringBuilder();
                                    sbBody.AppendLine("<span>MIBERA 运行ItemSellerGetResponse时出错:");
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("出错信息:" + ex.Message);
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("详细参数: ");
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("商品Sku= " + styleID);
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("商品IID= " + reqitem.NumIid);
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("其他参数: " + reqitem.Fields);
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("操作人:" + Environment.UserName);
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("操作机号:" + Environment.MachineName);
                                    sbBody.AppendLine("</br>");
                                    sbBody.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                                "MIBERA 运行ItemSellerGetResponse时出错", sbBody.ToString());
                                }
                                // The exception is reported, not rethrown, and the caller receives
                                // null.
                                listitem = null;
                            }
                        }
                    }
                    // May return null, an empty list or items. Callers such as
                    // ItemImageUpdateByStyle check for null before using it.
                    return listitem;
                } else {
                    return listitem;
                }
            } else
                return listitem;

        }

        /// <summary>
        /// Sends through SystemFunction.SendMail and swallows every mail exception, so a failed
        /// report never interrupts the sync that hit the error.
        /// </summary>
        private void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg) {
            try {
                SystemFunction.SendMail(from, to, CC, errTitle, errMsg);
            } catch { }
        }


        private void ItemImageUpdateByProp(long IID, ref string errmsg) {
            // Fetches the item by numeric ID. A null result means the method does nothing.
            Item tbitem = GetItem(IID, ref errmsg);
            if (tbitem != null) {
                long iid;
                string OuterId;
                string colorid = string.Empty;
                //spu属性和属性值
                string PropertyAlias = tbitem.PropertyAlias;
                // Property aliases come as ";"-separated entries. A null alias string becomes one
                // empty entry, which the loop below skips.
                string[] SPropertyAlias = (PropertyAlias ?? string.Empty).Split(new char[] { ';' });
                iid = tbitem.NumIid;
                OuterId = tbitem.OuterId;

                string tempstyleid = string.Empty;
                string realstyle = string.Empty;
                string fakestyle = string.Empty;

                //check 有没有拆分款
                IDictionary splitstyledesc = UMProductBLL.Instance.GetSplitStyleProperty(MIBERASetting.UNION_MALL_ID, OuterId);
                // A split style has a dictionary with "sourcestyle", "fakestyle" and
                // "defaultcolor". The item's OuterId is then only a temporary style, and the real
                // source style and default colour come from the dictionary.
                if (splitstyledesc != null) {
                    tempstyleid = OuterId;//临时款
                    realstyle = (string)splitstyledesc["sourcestyle"];//真实款
                    fakestyle = ((string)splitstyledesc["fakestyle"]).Trim();//对应临时款
                    colorid = (string)splitstyledesc["defaultcolor"];//款式的缺省颜色
                } else {
                    // Without a split entry, the item's OuterId is the real style.
                    realstyle = OuterId;
                }
                // Images are searched under the fake style when one exists, otherwise under the
                // real style. For example, OuterId "T1" split from "S1" with fakestyle "F1"
                // searches "F1". An unsplit "S1" searches "S1".
                string searchfakestyle = string.IsNullOrEmpty(fakestyle) ? realstyle : fakestyle;
                // An item without OuterId keeps its images unchanged.
                if (!string.IsNullOrEmpty(OuterId)) {
                    // Colour precedence: the split style's default colour, then the "UpdateImage"
                    // setting, then the style's default colour. The last two are looked up by
                    // OuterId, not by the real style.
                    if (string.IsNullOrEmpty(colorid)) colorid = UMProductBLL.Instance.GetStyleSetting(MIBERASetting.UNION_MALL_ID, OuterId, "UpdateImage");
                    if (string.IsNullOrEmpty(colorid)) colorid = UMProductBLL.Instance.GetStyleDefaultColr(OuterId);
                    List<IDS> pidvid = new List<IDS>();
                    foreach (string s in SPropertyAlias) {
                        // Each alias is read as "pid:vid:name". Only entries whose third part
                        // contains a space are kept, and the first two characters of that part
                        // become ColrID. For example, "p1:v1:01 Red" gives ColrPID "p1", ColrVID
                        // "v1" and ColrID "01".
                        string[] k = s.Split(new char[] { ':' });
                        if (!string.IsNullOrEmpty(s)) {
                            //只记录存在三级属性的颜色
                            if (k[2].Contains(" ")) {
                                IDS ids = new IDS();
                                ids.ColrPID = k[0];
                                ids.ColrVID = k[1];
                                ids.ColrID = k[2].Substring(0, 2);
                                pidvid.Add(ids);
                            }
                        }
                    }

                    // ItemImgs is read without a null check, so the loop below requires the item
                    // to have been fetched with its image list.
                    List<ItemImg> itemimg = tbitem.ItemImgs;
                    List<PropImg> propimg = tbitem.PropImgs;
                    //如果有附件图片需要删除原有的附件图片
                    for (int i = 0; i < itemimg.Count; i++) {
                        // Index 0 is skipped, so the main image stays and every other extra image
                        // is deleted before new ones are uploaded.
                        if (i != 0) {
                            ItemImageDel(iid, itemimg[i].Id, ref errmsg);
                        }
                    }

                    //1-5附加图
                    int addimg_maxcount = 0;
                    // Tries image positions 1 to 10 and stops after 5 successful uploads. For
                    // example, if positions 2 and 5 fail, positions 1, 3, 4, 6 and 7 succeed and
                    // the loop stops at position 7.
                    for (int i = 1; i <= 10; i++) {
                        // A non-empty result counts as a successful upload. An empty or null
                        // result does not count and the loop moves to the next position.
                        string imgresult = ItemImangeUpload(iid, searchfakestyle, colorid, i, ref errmsg, false);
                        if (!string.IsNullOrEmpty(imgresult)) {
                            addimg_maxcount += 1;
                        }
                        if (addimg_maxcount == 5) break;
                    }
                }
            }
        }
        #endregion
    }
}
