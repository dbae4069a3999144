/*
 * Connects the generic product-sync interface to one Taobao/Tmall shop. Most interface members
 * forward to an internal routine and pass the shared Errmsg field by reference, so errors from
 * successive calls pile up in one string. Style IDs are cut to their first 11 characters before
 * remote lookups or updates. GetSearchItem finds a style's remote items through a chain of
 * fallbacks: stored mall item IDs, then a search by outer ID, then a stored mall style ID.
 * ItemImageUpdateByProp uses those items to strip extra main images and upload up to five new
 * ones. Failed calls append their message to errmsg once and, when the SendEmailStat setting is
 * "Y", send an HTML alert mail through ErrSendMail, which swallows mail failures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;
using UnionMallBll;
using UnionMallEntity;

using UnionMallSync.tmallsync;

using TORSALIASetting = UnionMallSync.TORSALIA.TBULSetting;
namespace UnionMallSync.TORSALIA
{
    public partial class TBULProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Backing field for the TSDK property; it stays null until the property is first read.
        /// </summary>
        TaobaoSDK _tsdk;

        #region ISyncProduct 成员

        /// <summary>
        /// The type argument is ignored; every download goes through the parameterless DownloadSku.
        /// </summary>
        public void DownloadSku(string type) { this.DownloadSku(); }


        /// <summary>
        /// Builds the HTML description for a style. It picks an image colour first, so the
        /// description's images match the colour chosen for the item pictures.
        /// </summary>
        public string GetHtml(string styleID)
        {
            // Stored description text for the style; GetHtmlDesc below merges it with the image
            // file name.
            string desc = UMProductBLL.Instance.GetStyleDesc(styleID);
            // A per-style "UpdateImage" setting for this mall overrides the default colour when it
            // is present.
            string filename = UMProductBLL.Instance.GetStyleSetting(TORSALIASetting.UNION_MALL_ID, styleID, "UpdateImage");
            // Falls back to the style's default colour when the setting is null or empty.
            // ItemImageUpdateByProp uses the same two-step choice.
            if (string.IsNullOrEmpty(filename)) filename = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            // The static GetHtmlDesc gets the mall ID, style, chosen colour and raw description,
            // and returns the final HTML.
            desc = UMProductBLL.GetHtmlDesc(TORSALIASetting.UNION_MALL_ID, styleID, filename, desc);

            return desc;
        }

        /// <summary>
        /// Finds the style's remote items through GetSearchItem, then rebuilds each item's main
        /// images. The work is done in ItemImageUpdateByStyle and ItemImageUpdateByProp below.
        /// </summary>
        public void UpdateImageByProp(string styleID)
        {
            // Errmsg is the shared field passed by reference, so messages from this run are
            // appended to earlier ones.
            this.ItemImageUpdateByStyle(styleID, ref Errmsg);
        }

        public void UpdateImageByProp()
        {
            // Whole-shop image update; the per-style overload above narrows it to one style.
            this.ItemImageUpdate(ref Errmsg);
        }

        public void UpdateSkuImageByProp()
        {
            // SKU (property) images are handled separately from the item's main images.
            this.SkuImageUpdate(ref Errmsg);
        }

        /// <summary>
        /// Returns an empty string for any input; neither argument is read.
        /// </summary>
        public string GetImgUrl(string filename, string name)
        {
            return string.Empty;
        }

        public void UpdateDesc(string styleID)
        {
            // Rewrites only the title, selling points and PC description, through the incremental
            // update in TmallItemUpdateDesc.
            this.TmallItemUpdateDesc(styleID, ref Errmsg);
        }

        public IDictionary GetStylItem(string styleID)
        {
            // Forwards to GetStyleIDItem; whatever that returns reaches the caller unchanged, and
            // failures are recorded in Errmsg.
            return this.GetStyleIDItem(styleID, ref Errmsg);
        }

        public void UpdateDesc()
        {
            // Description update for all items, as opposed to the single-style overload above.
            this.ItemUpdateDescAll(ref Errmsg);
        }

        public void UpdateImage(string styleID)
        {
            // Goes through ItemImageUpdate, a different path from UpdateImageByProp(styleID),
            // which uses GetSearchItem and ItemImageUpdateByProp.
            this.ItemImageUpdate(styleID, ref Errmsg);
        }

        public void FreeShipping()
        {
            // Applies free shipping to the on-sale items in one pass; the per-style overload below
            // uses UpdateShipping instead.
            this.UpdateOnSaleFreeShipping(ref Errmsg);
        }

        public void FreeShipping(string styleID)
        {
            // The true flag is the only difference from Shipping(styleID), which passes false to
            // the same routine.
            this.UpdateShipping(styleID, true, ref Errmsg);
        }

        public void Shipping()
        {
            // Counterpart of FreeShipping() for the normal shipping setting across on-sale items.
            this.UpdateOnSaleShipping(ref Errmsg);
        }

        public void Shipping(string styleID)
        {
            // Same call as FreeShipping(styleID) but with the flag false.
            this.UpdateShipping(styleID, false, ref Errmsg);
        }

        /// <summary>
        /// Expands the style into the list of style IDs from GetMSTYLE and reprices each one
        /// separately; an empty list leaves prices untouched.
        /// </summary>
        public void UpdatePrice(string styleID)
        {
            List<string> ls = UMProductBLL.Instance.GetMSTYLE(styleID);
            foreach (string styleid in ls)
                this.ItemUpdatePrice(styleid, ref Errmsg);
        }

        public void UpdatePrice()
        {
            // Repricing of all items in one call, without the GetMSTYLE expansion.
            this.ItemUpdatePriceAll(ref Errmsg);
        }

        public void UpdateOnhand()
        {
            // Updates stock for all items; the overload below picks a routine by ID length.
            this.UpdateInvy_All(ref Errmsg);
        }

        /// <summary>
        /// Chooses the stock routine by ID length alone. An ID of exactly 15 characters goes to
        /// UpdateSkuQuantity; any other length, such as an 11-character style ID, goes to
        /// updateSkuInvy. A null styleID throws on the Length check.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {

            if (styleID.Length == 15)
            {
                this.UpdateSkuQuantity(styleID, ref Errmsg);
            }
            else
            {
                this.updateSkuInvy(styleID, ref Errmsg);
            }
        }


        public void UploadProduct()
        {

        }

        public void UploadProduct(string styleID)
        {
            // The true argument is passed to ItemAdd as is; the parameterless UploadProduct does
            // nothing.
            this.ItemAdd(styleID, true, ref Errmsg);
        }

        public void DownloadSku()
        {
            // Pulls SKU data from the remote shop; errors are collected in the shared Errmsg.
            GetSkus(ref Errmsg);
        }

        public void UpdateCategory(string styleID)
        {
            // Category and property updates take the same full-item update path, so calling both
            // updates the item twice.
            this.ItemUpdateALL(styleID, ref Errmsg);
        }

        public void UpdateProperties(string styleID)
        {
            // Same call as UpdateCategory; see above.
            this.ItemUpdateALL(styleID, ref Errmsg);
        }

        public void UpdateOnsale(string style)
        {
            // Unlike most members here, passes no Errmsg, so failures from this routine are not
            // added to the shared error text.
            this.itemonsale(style);
        }

        public void UpdateInstock(string style)
        {
            // Same as UpdateOnsale: no Errmsg is passed.
            this.iteminstock(style);
        }

        #endregion

        /// <summary>
        /// Creates the SDK wrapper on first read and returns that same instance on every later
        /// read.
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
        /// Sends a full item update for one style and reports failure through errmsg and an
        /// optional alert mail. Only the first 11 characters of the ID are used. For example,
        /// "ABC12345678XL" (13 characters) becomes "ABC12345678". errmsg must not be null, because
        /// Contains is called on it.
        /// </summary>
        public void TmallItemUpdate(string styleID, ref string errmsg)
        {
            // IDs longer than 11 characters carry extra characters after the style part; IDs of 11
            // or fewer characters pass unchanged.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);

            // _tmallitem is shared state of the partial class; its result decides whether anything
            // is reported.
            Response result = this._tmallitem.TmallItemUpdate(styleID);

            if (result.IsError)
            {
                // Some errors carry only a top-level ErrMsg. Copying it into SubErrMsg lets the
                // rest of the block use one field.
                if (result.SubErrMsg == null) result.SubErrMsg = result.ErrMsg;
                // The Contains check keeps errmsg free of repeats, so the same error hit for
                // several styles is listed once.
                if (!errmsg.Contains(result.SubErrMsg))
                    errmsg += result.SubErrMsg + " ";

                //发报警邮件
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    // The body is HTML: one span with lines separated by br tags, listing the
                    // error, the truncated style ID, and the user and machine that ran the sync.
                    StringBuilder emailString = new StringBuilder();

                    emailString.AppendLine("<span>TORSALIA 运行TmallItemUpdate时出错:");
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("出错信息:" + result.SubErrMsg);
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("详细参数: " + "StyleID=" + styleID);
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("操作人:" + Environment.UserName);
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("操作机号:" + Environment.MachineName);
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("</span>");
                    // Sender, recipients and CC come from mail roles "F", "T" and "C" for this
                    // mall, matching ErrSendMail's from, to, CC order. Mail failures are swallowed
                    // there.
                    ErrSendMail(Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "C"),
                        "TORSALIA 运行TmallItemUpdate方法时出错",
                        emailString.ToString()
                        );
                }
            }

        }

        /// <summary>
        /// Incremental update of one style that changes only the listed fields and leaves
        /// everything else on the remote item as it is.
        /// </summary>
        public void TmallItemUpdateDesc(string styleID, ref string errmsg)
        {
            // Same 11-character truncation as TmallItemUpdate.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);

            // The field names are the enum members' names as strings. Adding another enum value
            // here widens what the update touches.
            List<string> updateProps = new List<string>();
            updateProps.Add(UnionMallSync.Taobao.IncrementUpdateType.title.ToString());
            updateProps.Add(UnionMallSync.Taobao.IncrementUpdateType.sell_points.ToString());
            updateProps.Add(UnionMallSync.Taobao.IncrementUpdateType.description.ToString());

            // Success is silent; only an error result leads to the reporting below.
            Response result = this._tmallitem.TmallItemIncrementUpdate(styleID, updateProps);

            if (result.IsError)
            {
                // Same fallback from SubErrMsg to ErrMsg, and the same once-only append to errmsg,
                // as in TmallItemUpdate.
                if (result.SubErrMsg == null) result.SubErrMsg = result.ErrMsg;
                if (!errmsg.Contains(result.SubErrMsg))
                    errmsg += result.SubErrMsg + " ";

                //发报警邮件
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    // Same alert layout as TmallItemUpdate; only the method name in the text
                    // differs.
                    StringBuilder emailString = new StringBuilder();

                    emailString.AppendLine("<span>TORSALIA 运行TmallItemUpdateDesc时出错:");
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("出错信息:" + result.SubErrMsg);
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("详细参数: " + "StyleID=" + styleID);
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("操作人:" + Environment.UserName);
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("操作机号:" + Environment.MachineName);
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("</span>");
                    // Mail roles "F", "T" and "C" give the from, to and CC addresses.
                    ErrSendMail(Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "C"),
                        "TORSALIA 运行TmallItemUpdateDesc方法时出错",
                        emailString.ToString()
                        );
                }
            }
        }

        /// <summary>
        /// Pushes only the mobile description, with the same incremental call as
        /// TmallItemUpdateDesc but a single field.
        /// </summary>
        public void TmallItemUpdateMobileDesc(string styleID, ref string errmsg)
        {
            // Truncated to 11 characters, like the other per-style updates.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);

            List<string> updateProps = new List<string>();
            // wap_desc is the only field sent, so the title and PC description are left as they
            // are.
            updateProps.Add(UnionMallSync.Taobao.IncrementUpdateType.wap_desc.ToString());

            // Error handling below matches the other update methods: fill SubErrMsg, append once,
            // then mail if enabled.
            Response result = this._tmallitem.TmallItemIncrementUpdate(styleID, updateProps);

            if (result.IsError)
            {
                if (result.SubErrMsg == null) result.SubErrMsg = result.ErrMsg;
                if (!errmsg.Contains(result.SubErrMsg))
                    errmsg += result.SubErrMsg + " ";

                //发报警邮件
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    // Alert body naming this method, the style ID, the user and the machine.
                    StringBuilder emailString = new StringBuilder();

                    emailString.AppendLine("<span>TORSALIA 运行TmallItemUpdateMobileDesc时出错:");
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("出错信息:" + result.SubErrMsg);
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("详细参数: " + "StyleID=" + styleID);
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("操作人:" + Environment.UserName);
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("操作机号:" + Environment.MachineName);
                    emailString.AppendLine("</br>");
                    emailString.AppendLine("</span>");
                    // From, to and CC addresses again come from roles "F", "T" and "C".
                    ErrSendMail(Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "C"),
                        "TORSALIA 运行TmallItemUpdateMobileDesc方法时出错",
                        emailString.ToString()
                        );
                }
            }
        }


        /// <summary>
        /// Resolves the style to remote items, then rebuilds the main images of each item in turn.
        /// A null or empty list from GetSearchItem means nothing is changed.
        /// </summary>
        private void ItemImageUpdateByStyle(string styleID, ref string errmsg)
        {
            // GetSearchItem may return null, an empty list, or items found by one of its
            // fallbacks.
            List<Item> items = this.GetSearchItem(styleID, ref errmsg);

            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Item i in items)
                    {
                        // Each item is handled by its numeric ID; ItemImageUpdateByProp fetches it
                        // again before changing images.
                        this.ItemImageUpdateByProp(i.NumIid, ref errmsg);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the remote items for a style, trying three sources in order. First it fetches each
        /// item ID stored for the style. If none is found, it searches by outer ID and fetches full
        /// detail for the first match. If that also fails, it fetches the item ID stored as the
        /// mall style ID. Returns null when every step fails, and a non-null empty list when
        /// styleID is empty and no stored ID gave an item.
        /// </summary>
        public List<Item> GetSearchItem(string styleID, ref string errmsg)
        {
            #region 若styleID长度大于11，截取前11位搜索
            // Searches use the first 11 characters, so size or colour suffixes do not break the
            // outer-ID match.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            #endregion

            List<Item> items = new List<Item>();
            // Item IDs already stored for this mall and style; an empty list goes straight to the
            // outer-ID search.
            List<string> tbmallids = UnionMallBll.UMProductBLL.Instance.GetTBMallids(TORSALIASetting.UNION_MALL_ID, styleID);

            // One bad stored ID, such as a non-numeric value failing long.Parse, throws into the
            // catch below. That discards items already collected for earlier IDs.
            try
            {
                foreach (string tbmallid in tbmallids)
                {
                    // One remote fetch per stored ID, in stored order.
                    GetItemResponse gi = TaobaoClient.Instance.SyncClient.GetItem(long.Parse(tbmallid), TORSALIASetting.UNION_MALL_NAME);
                    if (gi.IsError)
                    {
                        // Overwrites errmsg instead of appending to it, so only the last failing
                        // ID's message is kept from this loop.
                        errmsg = gi.ErrMsg;
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder emailString = new StringBuilder();

                            emailString.AppendLine("<span>淘宝 运行GetSearchItem GetItemResponse时出错:");
                            emailString.AppendLine("</br>");
                            emailString.AppendLine("出错信息:" + gi.ErrMsg);
                            emailString.AppendLine("</br>");
                            // The "error code" line repeats ErrMsg; no error code field is read in
                            // this branch.
                            emailString.AppendLine("error code: " + gi.ErrMsg);
                            emailString.AppendLine("</br>");
                            emailString.AppendLine("详细参数: ");
                            emailString.AppendLine("</br>");
                            emailString.AppendLine("</br>");
                            emailString.AppendLine("操作人: " + Environment.UserName);
                            emailString.AppendLine("</br>");
                            emailString.AppendLine("操作机号: " + Environment.MachineName);
                            emailString.AppendLine("</br>");
                            emailString.AppendLine("</span>");
                            // Mail roles "F", "T" and "C" supply the from, to and CC addresses.
                            ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                                "淘宝 运行GetSearchItem GetItem方法时出错",
                                emailString.ToString()
                                );
                        }
                    }
                    else
                    {
                        // The raw response text is parsed into the seller-detail response type to
                        // get a full Item.
                        ItemSellerGetResponse response = TopUtils.ParseResponse<ItemSellerGetResponse>(gi.ItemResponse);
                        items.Add(response.Item);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception in the stored-ID loop drops all results and sends the method on to
                // the fallbacks.
                items = null;
            }

            // Fallbacks run when the stored IDs gave nothing, either through an exception or an
            // empty list.
            if (items == null || items.Count == 0)
            {
                // An empty style cannot be searched by outer ID, so the empty list is returned
                // unchanged.
                if (styleID != string.Empty)
                {
                    ItemsCustomGetRequest request = new ItemsCustomGetRequest();
                    // Field list for the outer-ID search; detail is fetched separately below for
                    // the chosen item.
                    request.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_module_info,desc_modules";
                    request.OuterId = styleID;

                    try
                    {
                        // Searches the shop by outer ID (the truncated style). The four trailing
                        // empty strings are passed as given.
                        ItemsCustomGetResponse og = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute(request, TORSALIASetting.UNION_MALL_NAME, "", "", "", "");
                        if (og.IsError)
                        {
                            // Logged with level "F" before any mail goes out, so failures are
                            // recorded even when mail is off.
                            Log("Taobao GetSearchItem error msg:" + og.ErrMsg + "; error code: " + og.ErrCode, "F");
                            // Only SubErrMsg is appended, and only when it is present and not
                            // already in errmsg.
                            if (og.SubErrMsg != null && !errmsg.Contains(og.SubErrMsg))
                                errmsg += og.SubErrMsg + " ";

                            //发报警邮件
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                // Alert body with the outer ID and the requested field list.
                                StringBuilder emailString = new StringBuilder();

                                emailString.AppendLine("<span>TORSALIA 运行GetSearchItem方法时出错:");
                                emailString.AppendLine("</br>");
                                emailString.AppendLine("出错信息:" + og.SubErrMsg);
                                emailString.AppendLine("</br>");
                                emailString.AppendLine("详细参数: ");
                                emailString.AppendLine("</br>");
                                emailString.AppendLine("商品OuterId= " + request.OuterId);
                                emailString.AppendLine("</br>");
                                emailString.AppendLine("其他参数: " + request.Fields);
                                emailString.AppendLine("</br>");
                                emailString.AppendLine("操作人:" + Environment.UserName);
                                emailString.AppendLine("</br>");
                                emailString.AppendLine("操作机号:" + Environment.MachineName);
                                emailString.AppendLine("</br>");
                                emailString.AppendLine("</span>");
                                // Mail roles "F", "T" and "C" again.
                                ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                                    Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                                    "TORSALIA 运行GetSearchItem方法时出错",
                                    emailString.ToString()
                                    );
                            }

                            // A failed search leads to the stored-style-ID fallback further down.
                            items = null;
                        }
                        else if (og.Items.Count > 0)
                        {
                            // Only the first match gets a detail fetch; any other items with the
                            // same outer ID are dropped.
                            ItemSellerGetRequest detailRequest = new ItemSellerGetRequest();
                            detailRequest.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_module_info,desc_modules,";
                            detailRequest.NumIid = og.Items[0].NumIid;

                            // Full detail fetch for that first match.
                            ItemSellerGetResponse response = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(detailRequest, TORSALIASetting.UNION_MALL_NAME);

                            if (response.IsError)
                            {
                                // Same log, once-only append and optional mail as the search
                                // failure above.
                                Log("Taobao GetSearchItem error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                                    errmsg += response.SubErrMsg + " ";

                                //发报警邮件
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    // The mail shows the search's outer ID and fields, not those
                                    // of the detail request.
                                    StringBuilder emailString = new StringBuilder();

                                    emailString.AppendLine("<span>TORSALIA 运行GetSearchItem方法时出错:");
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("出错信息:" + response.SubErrMsg);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("详细参数: ");
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("商品OuterId= " + request.OuterId);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("其他参数: " + request.Fields);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("操作人:" + Environment.UserName);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("操作机号:" + Environment.MachineName);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("</span>");
                                    // Mail roles "F", "T" and "C".
                                    ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                                        Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                                        "TORSALIA 运行GetSearchItem方法时出错",
                                        emailString.ToString()
                                        );
                                }

                                // A failed detail fetch also leads to the stored-style-ID
                                // fallback.
                                items = null;
                            }
                            else
                            {
                                // Success replaces the list with a single item, the one fetched in
                                // detail.
                                Item item = response.Item;
                                items = new List<Item>();
                                items.Add(item);
                            }

                        }
                        else
                        {
                            // No match for the outer ID; the last fallback below runs.
                            items = null;
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception text is added once. Processing then depends on whether it
                        // is a null-reference failure.
                        if (!errmsg.Contains(e.Message))
                            errmsg += e.Message + " ";

                        // Matches the Chinese-localized text of the .NET null-reference message.
                        // With any other runtime language or exception this branch is skipped.
                        if (e.Message.Contains("未将对象引用设置到对象的实例"))
                        {
                            // Retries the same search once. On success its items are used as
                            // returned, without the detail fetch. An exception from this retry is
                            // not caught here and leaves the method.
                            ItemsCustomGetResponse og = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute(request, TORSALIASetting.UNION_MALL_NAME, "", "", "", "");
                            if (og.IsError)
                            {
                                // Same logging, append and mail handling as the first search
                                // failure.
                                Log("Taobao GetSearchItem error msg:" + og.ErrMsg + "; error code: " + og.ErrCode, "F");
                                if (og.SubErrMsg != null && !errmsg.Contains(og.SubErrMsg))
                                    errmsg += og.SubErrMsg + " ";

                                //发报警邮件
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    // Alert body for the retried search.
                                    StringBuilder emailString = new StringBuilder();

                                    emailString.AppendLine("<span>TORSALIA 运行GetSearchItem方法时出错:");
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("出错信息:" + og.SubErrMsg);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("详细参数: ");
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("商品OuterId= " + request.OuterId);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("其他参数: " + request.Fields);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("操作人:" + Environment.UserName);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("操作机号:" + Environment.MachineName);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("</span>");
                                    // Mail roles "F", "T" and "C".
                                    ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                                        Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                                        "TORSALIA 运行GetSearchItem方法时出错",
                                        emailString.ToString()
                                        );
                                }

                                // The retry failed, so the last fallback below runs.
                                items = null;
                            }
                            else
                                items = og.Items;
                        }
                        else
                            items = null;
                    }

                    // Last fallback, reached whenever the outer-ID path ended with null.
                    if (items == null)
                    {
                        // Looks up an item ID stored as the mall style ID for this style; null or
                        // empty ends the search with null.
                        string iid = UnionMallBll.UMProductBLL.Instance.LoadMallStyleID(TORSALIASetting.UNION_MALL_ID, styleID);
                        if (!string.IsNullOrEmpty(iid))
                        {
                            // Field list without desc_modules; the Item gets only what is listed
                            // here.
                            ItemSellerGetRequest detailRequest = new ItemSellerGetRequest();
                            detailRequest.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_module_info";
                            // Parsed outside the try, so a non-numeric stored value throws to the
                            // caller.
                            detailRequest.NumIid = long.Parse(iid);

                            try
                            {
                                // Detail fetch by the stored item ID.
                                ItemSellerGetResponse response = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(detailRequest, TORSALIASetting.UNION_MALL_NAME);
                                if (response.IsError)
                                {
                                    // Logged with level "F"; SubErrMsg is appended once when
                                    // present.
                                    Log("Taobao GetSearchItem error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                                        errmsg += response.SubErrMsg + " ";

                                    //发报警邮件
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        // Alert body shows the truncated style, the item ID and
                                        // the fields requested.
                                        StringBuilder emailString = new StringBuilder();

                                        emailString.AppendLine("<span>TORSALIA 运行ItemSellerGetResponse时出错:");
                                        emailString.AppendLine("</br>");
                                        emailString.AppendLine("出错信息:" + response.SubErrMsg);
                                        emailString.AppendLine("</br>");
                                        emailString.AppendLine("详细参数: ");
                                        emailString.AppendLine("</br>");
                                        emailString.AppendLine("商品Sku= " + styleID);
                                        emailString.AppendLine("</br>");
                                        emailString.AppendLine("商品IID= " + detailRequest.NumIid);
                                        emailString.AppendLine("</br>");
                                        emailString.AppendLine("其他参数: " + detailRequest.Fields);
                                        emailString.AppendLine("</br>");
                                        emailString.AppendLine("操作人:" + Environment.UserName);
                                        emailString.AppendLine("</br>");
                                        emailString.AppendLine("操作机号:" + Environment.MachineName);
                                        emailString.AppendLine("</br>");
                                        emailString.AppendLine("</span>");
                                        // Mail roles "F", "T" and "C".
                                        ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                                            Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                                            Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                                            "TORSALIA 运行ItemSellerGetResponse时出错",
                                            emailString.ToString()
                                            );

                                        items = null;
                                    }
                                }
                                else
                                {
                                    // Success returns a single-item list.
                                    Item item = response.Item;
                                    items = new List<Item>();
                                    items.Add(item);
                                }
                            }
                            catch (Exception e)
                            {
                                // Network or parse failures are added to errmsg once and reported
                                // by mail when enabled.
                                if (!errmsg.Contains(e.Message))
                                    errmsg += e.Message + " ";

                                //发报警邮件
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    // Same body as the error-response case, but with the exception
                                    // message.
                                    StringBuilder emailString = new StringBuilder();

                                    emailString.AppendLine("<span>TORSALIA 运行ItemSellerGetResponse时出错:");
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("出错信息:" + e.Message);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("详细参数: ");
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("商品Sku= " + styleID);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("商品IID= " + detailRequest.NumIid);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("其他参数: " + detailRequest.Fields);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("操作人:" + Environment.UserName);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("操作机号:" + Environment.MachineName);
                                    emailString.AppendLine("</br>");
                                    emailString.AppendLine("</span>");
                                    // Mail roles "F", "T" and "C".
                                    ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                                        Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                                        "TORSALIA 运行ItemSellerGetResponse时出错",
                                        emailString.ToString()
                                        );
                                }

                                // The method then returns null, meaning no item was found.
                                items = null;
                            }
                        }
                    }

                    // Null here means every source failed; a list holds items from the fallback
                    // that succeeded.
                    return items;
                }
                else
                {
                    // Reached only for an empty styleID, returning the empty list from the
                    // stored-ID step.
                    return items;
                }
            }
            else
                return items;
        }

        /// <summary>
        /// Sends an alert mail and discards any exception, so a mail failure never interrupts the
        /// sync step that reported the error.
        /// </summary>
        private void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
        {
            try
            {
                Tiger.Common.SystemFunction.SendMail(from, to, CC, errTitle, errMsg);
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds an item's main images. It keeps the first existing image, deletes the rest, and
        /// then tries image slots 1 to 10 until five uploads succeed. The images come from the
        /// source or substitute style chosen below, in the resolved colour. Does nothing if the
        /// item cannot be fetched or has no OuterId.
        /// </summary>
        private void ItemImageUpdateByProp(long IID, ref string errmsg)
        {
            // Fetches the item fresh by ID; null leaves the images unchanged.
            Item item = this.GetItem(IID, ref errmsg);
            if (item != null)
            {
                long ItemID = item.NumIid;

                string defaultcolor = string.Empty;

                // PropertyAlias holds ';'-separated entries; a null value becomes one empty entry,
                // which the loop below skips.
                string[] aliaslist = (item.PropertyAlias ?? string.Empty).Split(';');
                ItemID = item.NumIid;
                string style = item.OuterId;
                string realstyle = string.Empty;
                string oldstyle = string.Empty;
                string fakestyle = string.Empty;
                string imagestyle = string.Empty;

                // A non-null result means the style is configured with a source style and possibly
                // a substitute; null means the OuterId is used directly.
                IDictionary shandlingStyleInfo = UMProductBLL.Instance.GetSplitStyleProperty(TORSALIASetting.UNION_MALL_ID, style);
                if (shandlingStyleInfo != null)
                {
                    realstyle = style;
                    // The dictionary must contain "sourcestyle", "fakestyle" and "defaultcolor".
                    // Their values replace the style and colour for image lookup.
                    oldstyle = (string)shandlingStyleInfo["sourcestyle"];
                    fakestyle = ((string)shandlingStyleInfo["fakestyle"]).Trim();
                    defaultcolor = (string)shandlingStyleInfo["defaultcolor"];
                }
                else
                {
                    oldstyle = style;
                }
                // Images come from the substitute style when one is set, otherwise from the source
                // style.
                imagestyle = string.IsNullOrEmpty(fakestyle) ? oldstyle : fakestyle;
                // An item with an empty OuterId is skipped, because no image style or colour can
                // be resolved for it.
                if (!string.IsNullOrEmpty(style))
                {
                    // The colour from the split-style settings wins; otherwise the per-style
                    // "UpdateImage" setting, then the default colour, the same order as GetHtml.
                    if (string.IsNullOrEmpty(defaultcolor)) defaultcolor = UMProductBLL.Instance.GetStyleSetting(TORSALIASetting.UNION_MALL_ID, style, "UpdateImage");
                    if (string.IsNullOrEmpty(defaultcolor)) defaultcolor = UMProductBLL.Instance.GetStyleDefaultColr(style);
                    List<IDS> IDSList = new List<IDS>();
                    for (int i = 0; i < aliaslist.Length; i++)
                    {
                        // Each entry is split as pid:vid:alias. An entry with fewer than three
                        // parts throws on the index below.
                        string[] aliasprop = aliaslist[i].Split(':');
                        if (!string.IsNullOrEmpty(aliaslist[i]))
                        {
                            // Only aliases containing a space are kept. For example, "10:20:AB
                            // Red" gives ColrPID "10", ColrVID "20" and ColrID "AB", the first two
                            // characters of the alias.
                            if (aliasprop[2].Contains(" "))
                            {
                                IDS ids = new IDS();
                                ids.ColrPID = aliasprop[0];
                                ids.ColrVID = aliasprop[1];
                                ids.ColrID = aliasprop[2].Substring(0, 2);
                                IDSList.Add(ids);
                            }
                        }
                    }

                    List<ItemImg> itemimgs = item.ItemImgs;
                    List<PropImg> proImages = item.PropImgs;

                    #region 防止上传重复图片
                    // Deletes every main image except index 0, one remote call each. The re-upload
                    // below therefore does not add copies of existing images.
                    for (int l = 0; l < itemimgs.Count; l++)
                    {
                        if (l != 0)
                        {
                            this.ItemImageDel(ItemID, itemimgs[l].Id, ref errmsg);
                        }
                    }
                    #endregion

                    #region 按产品属性ID对应的图片纠正商品图片
                    int uploadCount = 0;
                    // Tries slots 1 to 10 in order and counts only slots that return a URL. If
                    // slots 1, 3, 4, 6 and 7 succeed, the loop stops at slot 7 with five uploads.
                    // Fewer than five successes simply uses all ten tries.
                    for (int i = 1; i <= 10; i++)
                    {
                        // Upload failures add to errmsg and return an empty URL, which the count
                        // below ignores.
                        string imgurl = ItemImangeUpload(ItemID, imagestyle, defaultcolor, i, ref errmsg, false);
                        if (!string.IsNullOrEmpty(imgurl))
                        {
                            uploadCount++;
                        }
                        if (uploadCount == 5)
                        {
                            break;
                        }
                    }
                    #endregion
                }
            }
        }

    }
}
