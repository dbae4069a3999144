/*
 * Pushes a style's product data to its Taobao/Tmall items for the partial TaobaoProduct handler.
 * The Tmall* methods cut the style ID to 11 characters and hand the work to the _tmallitem helper,
 * as a full update, a partial update driven by a parameter dictionary, or an incremental update
 * naming the fields to refresh. On failure they fold the response's error text into the caller's
 * ref errmsg without repeating text already there, then mail an HTML report when the SendEmailStat
 * setting is "Y". ItemUpdateALL and ItemUpdateProp build an ItemUpdateRequest themselves from
 * category, price, title and property lookups, find the live items through GetSearchItem, and send
 * one update per item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.IO;
using System.Web.Services;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;
using UnionMallBll;
using UnionMallEntity;
using UnionMallSync.MALLHTML;
using System.Xml.XPath;
using System.Xml.Serialization;

using Top.Api.Request;
using Top.Api.Domain;
using Top.Api.Util;
using Top.Api;
using Top.Api.DataObject;
using UnionMallSync.Taobao;
using UnionMallSync.tmallsync;
using System.Web;

namespace UnionMallSync
{
    public partial class TaobaoProduct:Handler,ISyncProduct
    {
        /// <summary>
        /// Runs a full item update for the style through _tmallitem. There is no return value;
        /// failure shows only in errmsg, the log of the helper and the optional mail. styleID and
        /// errmsg must be non-null, because Length and Contains are called on them directly.
        /// </summary>
        public void TmallItemUpdate(string styleID, ref string errmsg)
        {
            // Keeps at most the first 11 characters. A 13-character ID is cut to 11, and an ID of
            // 11 or fewer characters passes through unchanged.
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);

            Response rp = _tmallitem.TmallItemUpdate(styleID);
            if (rp.IsError)
            {
                // Falls back to the top-level message so the merge and the mail below have text to
                // show when no sub-error came back.
                if (rp.SubErrMsg == null)
                    rp.SubErrMsg = rp.ErrMsg;

                // errmsg collects messages across several calls on the same style. The Contains
                // test stops the same message being added twice, and each added message ends with
                // a space so the next one stays separate.
                if (rp.SubErrMsg != null && !errmsg.Contains(rp.SubErrMsg))
                    errmsg += rp.SubErrMsg + " ";

                // Mail is sent only when the app setting is exactly "Y". A missing key reads as
                // null and skips the mail, and the error is still recorded in errmsg.
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    // Builds an HTML fragment with the error text, the truncated style ID and the
                    // OS user name and machine name of the process that ran the sync. The labels
                    // are plain Chinese text separated by </br> tags.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>淘宝 运行TmallItemUpdate时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + rp.SubErrMsg);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: StyleID=" + styleID);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    // Sender, recipient and copy lists are looked up for this mall with the role
                    // codes "F", "T" and "C", in the same order every mail in this class uses.
                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F")
                        , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T")
                        , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C")
                        , "淘宝 运行TmallItemUpdate方法时出错", sb.ToString());
                }
            }
        }

        /// <summary>
        /// Partial update. The caller decides which item fields to send through para, and
        /// _tmallitem.TmallItemUpdateHalf receives that dictionary unchanged. Truncation, the error
        /// merge and the mail follow TmallItemUpdate.
        /// </summary>
        public void TmallItemUpdateHalf(string styleID, Dictionary<string,object> para, ref string errmsg)
        {
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);

            Response rp = _tmallitem.TmallItemUpdateHalf(styleID, para);
            if (rp.IsError)
            {
                if (rp.SubErrMsg == null)
                    rp.SubErrMsg = rp.ErrMsg;

                if (!errmsg.Contains(rp.SubErrMsg))
                    errmsg += rp.SubErrMsg + " ";

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>淘宝 运行TmallItemUpdateHalf时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + rp.SubErrMsg);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: StyleID=" + styleID);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F")
                        , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T")
                        , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C")
                        , "淘宝 运行TmallItemUpdateHalf方法时出错", sb.ToString());

                }
            }
        }

        /// <summary>
        /// Creates the item only when GetSearchItem returns null for the style. A non-null list,
        /// even an empty one, means nothing is added. The style ID is not truncated here, and the
        /// add helper writes its own errors into errmsg.
        /// </summary>
        public void TmallItemAdd(string styleID, ref string errmsg)
        {
            List<Item> itemnum1 = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && itemnum1 == null)
            {
                _tmallitem.TmallItemAdd(styleID, ref errmsg);
            }
        }

        /// <summary>
        /// Refreshes the title, selling points and description in one incremental call, after two
        /// gates. A style whose sync state check fails returns silently. A style locked against
        /// detail updates returns with a message.
        /// </summary>
        public void TmallItemUpdateDesc(string styleID, ref string errmsg)
        {
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);
            //检查款色同步状态
            if (!UMProductBLL.Instance.Chk_styleSyncState(styleID, TaobaoSetting.UNION_MALL_ID))
            {
                // Returns without touching errmsg, so the caller cannot tell this case from a
                // success.
                return;
            }
            if (UMProductBLL.Instance.CheckStyleLockDetail(TaobaoSetting.UNION_MALL_ID, styleID))
            {
                // Replaces errmsg instead of appending to it, so any messages gathered earlier in
                // the same run are lost. The text says the style is set not to update its detail
                // page.
                errmsg = "设置了不更新内页";
                return;
            }

            Log("开始执行更新标题卖点描述" + styleID);

            // The incremental update takes field names, written as the IncrementUpdateType member
            // names through ToString, so only these three fields are sent.
            List<string> s = new List<string>();
            s.Add(IncrementUpdateType.title.ToString());
            s.Add(IncrementUpdateType.sell_points.ToString());
            s.Add(IncrementUpdateType.description.ToString());

            Response rp = _tmallitem.TmallItemIncrementUpdate(styleID, s);
            if (rp.IsError)
            {
                if (rp.SubErrMsg == null)
                    rp.SubErrMsg = rp.ErrMsg;

                if (!errmsg.Contains(rp.SubErrMsg))
                    errmsg += rp.SubErrMsg + " ";
                
                // Logs the whole accumulated errmsg with the "F" flag, not only this response's
                // message.
                Log("更新失败:" + errmsg,"F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>淘宝 运行TmallItemUpdateDesc时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + rp.SubErrMsg);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: StyleID=" + styleID);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F")
                        , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T")
                        , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C")
                        , "淘宝 运行TmallItemUpdateDesc方法时出错", sb.ToString());
                }
            }
            else
            {
                // The success log carries the truncated style ID.
                Log("更新成功" + styleID);
            }
        }

        /// <summary>
        /// Rewrites the mobile detail content through the partial-update path. Unlike
        /// TmallItemUpdateDesc it checks only the detail lock and not the sync state.
        /// </summary>
        public void TmallItemUpdateMobileDesc(string styleID, ref string errmsg)
        {
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);
            if (UMProductBLL.Instance.CheckStyleLockDetail(TaobaoSetting.UNION_MALL_ID, styleID))
            {
                // Overwrites errmsg, the same way TmallItemUpdateDesc does for a locked style.
                errmsg = "设置了不更新内页";
                return;
            }

            Log("开始执行更新手机内页" + styleID);


            // Both mobile description keys are sent with empty-string values. What those values
            // lead to is decided inside _tmallitem.TmallItemUpdateHalf.
            Dictionary<string,object> para = new Dictionary<string,object>();
            para.Add("wireless_desc", "");
            para.Add("wap_desc", "");

            Response rp = _tmallitem.TmallItemUpdateHalf(styleID, para);
            if (rp.IsError)
            {
                if (rp.SubErrMsg == null)
                    rp.SubErrMsg = rp.ErrMsg;

                if (!errmsg.Contains(rp.SubErrMsg))
                    errmsg += rp.SubErrMsg + " ";
                
                Log("更新失败:" + errmsg,"F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>淘宝 运行TmallItemUpdateMobileDesc时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + rp.SubErrMsg);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: StyleID=" + styleID);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F")
                        , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T")
                        , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C")
                        , "淘宝 运行TmallItemUpdateMobileDesc方法时出错", sb.ToString());
                }
            }
            else
            {
                Log("更新成功" + styleID);
            }
        }

        /// <summary>
        /// Incremental update of the vertical image field only. There is no sync-state or lock
        /// check before the call.
        /// </summary>
        public void TmallItemUpdateSSPhoto(string styleID, ref string errmsg)
        {
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);
            Log("开始执行更新竖图" + styleID);


            List<string> s = new List<string>();
            s.Add(IncrementUpdateType.vertical_image.ToString());

            Response rp = _tmallitem.TmallItemIncrementUpdate(styleID, s);
            if (rp.IsError)
            {
                if (rp.SubErrMsg == null)
                    rp.SubErrMsg = rp.ErrMsg;

                if (!errmsg.Contains(rp.SubErrMsg))
                    errmsg += rp.SubErrMsg + " ";
                
                Log("更新失败:" + errmsg,"F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>淘宝 运行TmallItemUpdateSSPhoto时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + rp.SubErrMsg);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: StyleID=" + styleID);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F")
                        , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T")
                        , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C")
                        , "淘宝 运行TmallItemUpdateSSPhoto方法时出错", sb.ToString());
                }
            }
            else
            {
                Log("更新成功" + styleID);
            }
        }

        /// <summary>
        /// Incremental update of the seller (shop) category field only, with the same error
        /// handling as the other incremental updates.
        /// </summary>
        public void TmallItemUpdateSellerCid(string styleID, ref string errmsg)
        {
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);
            Log("开始执行更新店铺类目"+styleID);
            
         
            List<string> s = new List<string>();
            s.Add(IncrementUpdateType.seller_cids.ToString());

            Response rp = _tmallitem.TmallItemIncrementUpdate(styleID, s);
            if (rp.IsError)
            {
                if (rp.SubErrMsg == null)
                    rp.SubErrMsg = rp.ErrMsg;

                if (!errmsg.Contains(rp.SubErrMsg))
                    errmsg += rp.SubErrMsg + " ";

                Log("更新失败:" + errmsg, "F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>淘宝 运行TmallItemUpdateSellerCid时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + rp.SubErrMsg);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: StyleID=" + styleID);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F")
                        , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T")
                        , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C")
                        , "淘宝 运行TmallItemUpdateSellerCid方法时出错", sb.ToString());
                }
            }
            else
            {
                Log("更新成功"+styleID);
            }
        }
        /// <summary>
        /// Rebuilds the title, seller categories and properties of every live item of the style
        /// whose category matches the style's default category, then refreshes the images. It sends
        /// the request through SyncClient.ItemUpdateExecute2.
        /// </summary>
        public void ItemUpdateALL(string styleID, ref string errmsg)
        {
            ArrayList al = new ArrayList();
            // An empty default category becomes the sentinel 999, and the method then returns at
            // once. For example "" becomes 999 and returns, while "50013618" parses to that
            // number. Text that is not numeric makes long.Parse throw FormatException.
            long maxcid = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(TaobaoSetting.UNION_MALL_ID, styleID) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(TaobaoSetting.UNION_MALL_ID, styleID));
            if (maxcid == 999)
                return;
            string sellercid = UMCategoryBLL.Instance.GetItemCustomerCategory(TaobaoSetting.UNION_MALL_ID, styleID);
            // Both prices come from the same original-price lookup, formatted with two decimals.
            // ".00" is then removed from the list price, so 128 becomes "128", while 99.5 stays
            // "99.50".
            string ss_tmall_price = UMProductBLL.Instance.GetstyleOriPrice(TaobaoSetting.UNION_MALL_ID, styleID).ToString("f2");
	         string ls_price = UMProductBLL.Instance.GetstyleOriPrice(TaobaoSetting.UNION_MALL_ID, styleID).ToString("f2");
                ls_price = ls_price.Replace(".00", "");
                float discountratio = float.Parse(ss_tmall_price) / float.Parse(ls_price);
                ls_price = ls_price.Replace(".00", "");
	        // The back-order date is used only when a generated title is needed.
	        string styleOrderDate = UMProductBLL.Instance.GetStyleBackOrderDate(styleID);
	        // A special title takes precedence. Otherwise the title is built from the title head,
	        // the style name and the first 8 characters of styleID, and then passed to
	        // Tools.GetTitle with the prices and the date. styleID must have at least 8 characters
	        // here.
	        string title = UMProductBLL.Instance.GetStyleTitleSpecial(TaobaoSetting.UNION_MALL_ID, styleID, 0, 0);
	        if (string.IsNullOrEmpty(title))
	        {
	            title = UMProductBLL.Instance.GetStyleTitleHead(styleID, TaobaoSetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);;
                title = Tools.Instance.GetTitle(TaobaoSetting.UNION_MALL_ID, title, ls_price, ss_tmall_price, styleOrderDate, styleID);
	        }

          // A per-style "UpdateImage" setting overrides the style's default colour when choosing
          // the photo.
          string colr = UMProductBLL.Instance.GetStyleSetting(TaobaoSetting.UNION_MALL_ID, styleID, "UpdateImage");
            if (string.IsNullOrEmpty(colr))
                colr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            string imagePath = GetPhotoPath(TaobaoSetting.UNION_MALL_ID, styleID, colr, 1, false, "");
            // An empty description is assigned to the request, and it appears in the failure mail.
            string desc = "";
            
            desc = "";
            // Pid and Pname become InputPids and InputStr. Here Pname starts as the first 8
            // characters of the style ID.
            string Pid = UMPropertyBLL.Instance.GetItemCustomerProps(TaobaoSetting.UNION_MALL_ID,maxcid.ToString());
            string Pname = styleID.Substring(0, 8);
            string ischangeprop = UMPropertyBLL.Instance.GetItemCustomerProps(TaobaoSetting.UNION_MALL_ID, maxcid.ToString(), styleID);
            // When this brand-status check returns false, pid 20000 and a fixed value are appended
            // with commas to Pid and Pname. Each added pid then lines up by position with its
            // added value.
            bool br = UMPropertyBLL.Instance.GetbrandStatu(TaobaoSetting.UNION_MALL_ID, "20000", maxcid.ToString(), "29485");
            // The category's required properties and the style's own properties are joined with no
            // separator added between them.
            string MustProp = UMPropertyBLL.Instance.GetProductMustProps(maxcid.ToString());
            string prop = UMPropertyBLL.Instance.GetProductProps(TaobaoSetting.UNION_MALL_ID, styleID);
            MustProp = MustProp+prop;
            if (!br)
            {
                Pid = Pid + ",20000";
                Pname = Pname + ",Selbevo/norverex";

                ischangeprop = ischangeprop + ";20000:Selbevo/norverex";
                // For these four category IDs only, Pname also gets ";型号;" plus the 8-character
                // style prefix and a closing ";".
                if (maxcid == 50013618 || maxcid == 50013617 || maxcid==50013619 || maxcid == 50017668)
                {
                    Pname = Pname + ";型号;" + styleID.Substring(0, 8) + ";";
                    ischangeprop = ischangeprop + ":型号:" + styleID.Substring(0, 8);
                }
            }
            else
            {
                // When the brand is present, there are properties to send, and
                // TaobaoSetting.Default_Props is not already among them, MustProp is prefixed. For
                // example "a:1;" becomes Default_Props + Pid + ":" + Pname + ";a:1;".
                if (MustProp != string.Empty || prop != string.Empty)
                    if (!MustProp.Contains(TaobaoSetting.Default_Props))
                        MustProp = TaobaoSetting.Default_Props + Pid + ":" + Pname + ";" + MustProp;
            }
            // A null result, or an empty style ID, goes to the error log below. An empty list does
            // nothing.
            List<Item> itemnum1 = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && itemnum1 != null)
            {
                if (itemnum1.Count > 0)
                {
                    foreach (Item itemn1 in itemnum1)
                    {
                        // Items whose category differs from the default category are only logged
                        // with the old and new category. They are not updated.
                        if (itemn1.Cid != maxcid)
                        {
                            long itemnum = itemn1.NumIid;
                            Log(itemn1.Cid + "更改为" + maxcid,"F");
                        }
                        else
                        {
                            long itemnum = itemn1.NumIid;
                            ItemUpdateRequest itreq = new ItemUpdateRequest();
                            itreq.NumIid = itemnum;
                            itreq.Title = title;
                            itreq.Desc = desc;
                            itreq.SellerCids = sellercid;
                            itreq.Barcode = "";
                              itreq.SkuBarcode = "";

                            // Merges the required properties into the item's current Props by
                            // substring test. For example "1:2;3:4" with MustProp "3:4;5:6;"
                            // becomes "1:2;3:4;5:6". The empty piece after the last ';' is a
                            // substring of any string, so it is never appended.
                            string[] strs = MustProp.Split(new char[] { ';' });
                            string oldprop = itemn1.Props;
                            foreach (string s in strs)
                            {
                                if (!oldprop.Contains(s))
                                {
                                    oldprop = oldprop + ";" + s;
                                }
                            }
                            itreq.Props = oldprop;

                            itreq.InputPids = Pid;
                            itreq.InputStr = Pname;
                            UnionMallSync.tmallsync.ImageItem im = new UnionMallSync.tmallsync.ImageItem();
                            // The image is attached only when the file exists on disk. Otherwise
                            // Image stays unset and the empty ImageItem is not filled.
                            if (File.Exists(imagePath))
                            {
                                //图片必须要通过 System.IO.FileInfo 转换为 Top.Api.Util.FileItem
                                FileInfo fi = new FileInfo(imagePath);
                                FileItem item = new FileItem(fi);
                                itreq.Image = item;
                                im.FileName = fi.Name;
                                im.ImageUrl = ConvertUrl(imagePath);
                            }

                            try
                            {
                                // Sends the update with this mall's name. Price, SKU and location
                                // fields are not set anywhere in this method, so they go out with
                                // whatever values a new ItemUpdateRequest holds.
                                Top.Api.Response.ItemUpdateResponse res =
                                    TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(itreq.NumIid.Value,  itreq.Title, itreq.Price,
                                    itreq.SkuQuantities, itreq.SkuPrices, itreq.SkuPrices, itreq.SkuOuterIds, itreq.Props, itreq.InputStr,
                                    itreq.InputPids, itreq.PropertyAlias, itreq.ChangeProp, "", "",
                                    itreq.IsOffline, Freight_Payer.empty, Approve_Status.ALL, 0,
                                    itreq.SellPoint, itreq.DescModules, itreq.Barcode, itreq.SkuBarcode, 0, ""
                                    , "", 7,
                                    itreq.SellerCids, Stuff_Status.EMPTY, itreq.LocationState, itreq.LocationCity, TaobaoSetting.UNION_MALL_NAME);
                                // Here the top-level ErrMsg is merged into errmsg, not SubErrMsg.
                                if (res.IsError)
                                {
                                    if (!errmsg.Contains(res.ErrMsg))
                                        errmsg += res.ErrMsg + " ";

                                    // This exact sub-error says the SKU price passed in is
                                    // invalid. For it, AddSkuInExistsItem is called for the item
                                    // instead of logging and mailing.
                                    if (res.SubErrMsg != null
                                        && res.SubErrMsg.Trim() == "传入的sku价格不合法")
                                    {
                                        AddSkuInExistsItem(itemnum, ref errmsg);
                                    }
                                    else
                                    {
                                        Log("Taobao 更新自定义Catetory error msg:" + res.ErrMsg + "; error code: " + res.ErrCode, "F");
                                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                        {
                                            
                                            // The mail shows the title, the item number (labelled
                                            // as Cid), the description and the seller categories
                                            // that were sent.
                                            StringBuilder sb = new StringBuilder();
                                            sb.AppendLine("<span>淘宝 运行ItemUpdateResponse时出错:");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("出错信息:" + res.SubErrMsg);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("详细参数: ");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品名称: " + itreq.Title);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品Cid= " + itreq.NumIid);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品描述: " + itreq.Desc);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("SellerCids: " + itreq.SellerCids);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作人:" + System.Environment.UserName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作机号:" + System.Environment.MachineName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</span>");
                                            ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F")
                                                , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T")
                                                , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C")
                                                , "淘宝 运行ItemUpdateResponse方法时出错", sb.ToString());
                                        } 
                                    } 
                                }

                            }
                            catch (Exception ex)
                            {

                                // Catching per item lets the remaining items continue, and
                                // ItemImageUpdate still runs for this one.
                                if (!errmsg.Contains(ex.Message))
                                    errmsg += ex.Message + " ";

                                Log("更新自定义Catetory" +ex.Message, "F");
                            }
                            // Runs once for each item whose category matched, whether or not its
                            // update succeeded. Two matching items therefore refresh the style's
                            // images twice.
                            ItemImageUpdate(styleID, ref errmsg);

                        }
                         
                    }
                }
                else
                {
                }
            }
            else
            {
                // Reached when the search returned null or styleID is empty.
                Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "更新属性或类目Error","F");
            }
     }
       /// <summary>
       /// Updates the title and properties of every live item of the style and reports success.
       /// Because result is reassigned for each item, the return value reflects only the last item
       /// processed. No items, or a failed search, give false.
       /// </summary>
       public bool ItemUpdateProp(string styleID, ref string errmsg)
        {
            bool result = false;
            string title = string.Empty;
            string colr = string.Empty;



            ArrayList al = new ArrayList();

            string cc = string.Empty;
            string title_styleid = string.Empty;
            string ch = string.Empty;
            string usestyleid = string.Empty;
            // A split style maps the requested ID onto a source style (cc) and a price style (ch),
            // and may carry its own default colour and title. The fakestyle entry must be
            // non-null, because it is trimmed.
            IDictionary priceStyle = UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID, styleID);
            if (priceStyle != null)
            {
                title_styleid = styleID;
                cc = (string)priceStyle["sourcestyle"];//原始款
                ch = ((string)priceStyle["fakestyle"]).Trim();//价格款
                colr = (string)priceStyle["defaultcolor"];
                title = (string)priceStyle["title"];
            }
            else
            {
                // Without a split entry, ch stays empty and title_styleid stays empty, so the
                // title rewrite below is skipped.
                cc = styleID;
            }
            // Category, seller category, price and special title come from usestyleid. The
            // back-order date, generated title, colour and properties still use styleID.
            usestyleid = string.IsNullOrEmpty(ch) ? cc : ch;
            // The empty-category sentinel 999 is computed as in ItemUpdateALL, but there is no
            // early return here, so 999 flows on into the property lookups.
            long maxcid = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(TaobaoSetting.UNION_MALL_ID, usestyleid) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(TaobaoSetting.UNION_MALL_ID, usestyleid));
            string sellercid = UMCategoryBLL.Instance.GetItemCustomerCategory(TaobaoSetting.UNION_MALL_ID, usestyleid);
            string ss_tmall_price = UMProductBLL.Instance.GetstyleOriPrice(TaobaoSetting.UNION_MALL_ID, usestyleid).ToString("f2");
            // The same ".00" stripping as in ItemUpdateALL: "128.00" becomes "128" before it is
            // passed to GetTitle.
            string ls_price_price = UMProductBLL.Instance.GetstyleOriPrice(TaobaoSetting.UNION_MALL_ID, usestyleid).ToString("f2");
            ls_price_price = ls_price_price.Replace(".00", "");
            float dc = float.Parse(ss_tmall_price) / float.Parse(ls_price_price);
            string s_o = UMProductBLL.Instance.GetStyleBackOrderDate(styleID);
            // Title precedence is the split-style title, then the special title for usestyleid,
            // then a generated title.
            if (string.IsNullOrEmpty(title))
            {
                title = UMProductBLL.Instance.GetStyleTitleSpecial(TaobaoSetting.UNION_MALL_ID, usestyleid, 0, 0);
            }
            if (string.IsNullOrEmpty(title))
            {
                title = UMProductBLL.Instance.GetStyleTitleHead(styleID, TaobaoSetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
                title = Tools.Instance.GetTitle(TaobaoSetting.UNION_MALL_ID, title, ls_price_price, ss_tmall_price, s_o, styleID);
            }
            // For split styles, the 8-character prefixes of the price style and the source style
            // in the title are replaced by the requested style's prefix. If cc starts with P and
            // styleID with S, "Coat P" becomes "Coat S". Every ID used here must have at least 8
            // characters.
            if (!string.IsNullOrEmpty(title_styleid) && !string.IsNullOrEmpty(title))
            {
                if (!string.IsNullOrEmpty(ch))
                    title = title.Replace(ch.Substring(0, 8), title_styleid.Substring(0, 8));
                title = title.Replace(cc.Substring(0, 8), title_styleid.Substring(0, 8));
            }

            // Colour precedence is the split-style colour, then the "UpdateImage" setting, then
            // the style's default colour.
            if (string.IsNullOrEmpty(colr))
            {
                colr = UMProductBLL.Instance.GetStyleSetting(TaobaoSetting.UNION_MALL_ID, styleID, "UpdateImage");
            }
            if (string.IsNullOrEmpty(colr))
                colr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            string imagePath = "";

            UnionMallSync.MALLHTML.WS w = new UnionMallSync.MALLHTML.WS();
            string desc = "";
            desc = desc.Replace("\n", "");
            string Pid = UMPropertyBLL.Instance.GetItemCustomerProps(TaobaoSetting.UNION_MALL_ID,maxcid.ToString());
            // Unlike ItemUpdateALL, Pname starts as the full style ID, not its 8-character prefix.
            string Pname = styleID;
            bool br = UMPropertyBLL.Instance.GetbrandStatu(TaobaoSetting.UNION_MALL_ID, "20000", maxcid.ToString(), "29485");
            string MustProp = UMPropertyBLL.Instance.GetProductMustProps(maxcid.ToString());
            string prop = UMPropertyBLL.Instance.GetProductProps(TaobaoSetting.UNION_MALL_ID, styleID);
            MustProp = MustProp + prop;
            // The same brand handling as ItemUpdateALL, without building a change-property string.
            if (!br)
            {
                Pid = Pid + ",20000";
                Pname = Pname + ",Selbevo/norverex";
                if (maxcid == 50013618 || maxcid == 50013617 || maxcid == 50013619 || maxcid == 50017668)
                {
                    Pname = Pname + ";型号;" + styleID.Substring(0, 8) + ";";
                    
                }
            }
            else
            {
                if (MustProp != string.Empty || prop != string.Empty)
                    if (!MustProp.Contains(TaobaoSetting.Default_Props))
                        MustProp = TaobaoSetting.Default_Props + Pid + ":" + Pname + ";" + MustProp;
            }
            // As in ItemUpdateALL, a null result logs an error and an empty list leaves result
            // false.
            List<Item> itemnum1 = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && itemnum1 != null)
            {
                if (itemnum1.Count > 0)
                {
                    // Every found item is updated here, with no comparison of its category against
                    // maxcid.
                    foreach (Item itemn1 in itemnum1)
                    {
 
                        {
                            long itemnum = itemn1.NumIid;
                            ItemUpdateRequest itreq = new ItemUpdateRequest();
                            itreq.NumIid = itemnum;
                            itreq.Title = title;
                            itreq.SellerCids = sellercid;
                            

                            #region 取得原款颜色属性
                            // Each old "pid:value" piece keeps its pid and takes the value of the
                            // first MustProp piece with the same pid, or keeps its old value.
                            // MustProp pieces still missing are then appended. For example
                            // "1:2;3:4" with MustProp "3:9;5:6" becomes "1:2;3:9;5:6;". Every
                            // piece involved must contain ':'.
                            string[] strs = MustProp.Split(new char[] { ';' });
                            string[] oldstrs = itemn1.Props.Split(new char[] { ';' });
                            string oldprop = itemn1.Props;
                            string oldvalues = string.Empty;
                            foreach (string s in oldstrs)
                            {
                                string[] ss = s.Split(new char[] { ':' });
                                string oldpid = ss[0];
                                string oldpversion = string.Empty;
                                foreach (string ns in strs)
                                {
                                    string[] nss = ns.Split(new char[] { ':' });
                                    if (nss[0].ToString() == ss[0].ToString())
                                    {
                                        oldpversion = nss[1];
                                        break;
                                    }
                                }
                                if (string.IsNullOrEmpty(oldpversion))
                                {
                                    oldpversion = ss[1].ToString();
                                }
                                oldvalues = oldvalues + oldpid + ":" + oldpversion + ";";
                            }
                            foreach (string s in strs)
                            {
                                if (!oldvalues.Contains(s))
                                {
                                    oldvalues = oldvalues + s + ";";
                                }
                            }
                            itreq.Props = oldvalues;
                            itreq.InputPids = Pid;
                            itreq.InputStr = Pname;
                         
                            #endregion
                            try
                            {
                                // This method sends through TaobaoAPI's TopClient with the session
                                // read for this mall, not through the SyncClient path used in
                                // ItemUpdateALL.
                                Top.Api.Response.ItemUpdateResponse res = TaobaoAPI.Instance.TopClient.Execute<Top.Api.Response.ItemUpdateResponse>(itreq, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                                if (res.IsError)
                                {
                                    // Both messages are appended with no trailing space, and the
                                    // duplicate test looks only at ErrMsg.
                                    result = false;
                                    if (!errmsg.Contains(res.ErrMsg))
                                        errmsg += res.ErrMsg + " " + res.SubErrMsg;
                                    // For the invalid-SKU-price sub-error, nothing is done beyond
                                    // the errmsg entry: no log and no mail.
                                    if (res.SubErrMsg != null
                                        && res.SubErrMsg.Trim() == "传入的sku价格不合法")
                                    {
                                    }
                                    else
                                    {
                                        Log("Taobao 更新自定义Catetory error msg:" + res.ErrMsg + "; error code: " + res.ErrCode, "F");
                                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                        {

                                            StringBuilder sb = new StringBuilder();
                                            sb.AppendLine("<span>淘宝 运行ItemUpdateResponse时出错:");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("出错信息:" + res.SubErrMsg);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("详细参数: ");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品名称: " + itreq.Title);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品Cid= " + itreq.NumIid);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品描述: " + itreq.Desc);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("SellerCids: " + itreq.SellerCids);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作人:" + System.Environment.UserName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作机号:" + System.Environment.MachineName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</span>");
                                            ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F")
                                                , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T")
                                                , Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C")
                                                , "淘宝 运行ItemUpdateResponse方法时出错", sb.ToString());
                                        }
                                    }
                                }
                                else
                                    result = true;

                            }
                            catch (Exception ex)
                            {
                                // Exceptions are caught per item so that the remaining items are
                                // still sent.
                                result = false;
                                if (!errmsg.Contains(ex.Message))
                                    errmsg += ex.Message + " ";

                                Log("更新自定义Catetory" + ex.Message, "F");
                            }


                        }

                    }
                }
                else
                {
                }
            }
            else
            {
                // A failed search returns false straight away, with only this log entry and
                // whatever GetSearchItem wrote into errmsg.
                Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "更新属性或类目Error", "F");
                result = false;
            }
            return result;
        }
    }
}
