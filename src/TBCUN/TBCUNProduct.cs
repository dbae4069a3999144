/*
 * Keeps a Taobao-based mall's items and SKU stock in step with local style and inventory records,
 * using the Taobao TOP API, a sync service client and the UMProductBLL data layer. For stock,
 * UpdateOnhand sends a 15-character SKU ID to UpdateSkuQuantity and any other ID to updateSkuInvy.
 * Both find the live items through GetSearchItem and push each quantity through SkuQuantityUpdate,
 * which subtracts withheld stock before it sends. DownloadSku pages through every item with
 * GetItemsNew and rebuilds the local item and SKU mapping. Errors build up in a ref string, and
 * when the SendEmailStat app setting is "Y" they are also mailed as HTML through ErrSendMail.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization.Json;
using Tiger.Common;
using Tiger.EShop.Entity;
using UnionMallBll;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.Threading;

namespace UnionMallSync.TBCUN
{
    /// <summary>
    /// Implements ISyncProduct on top of Handler, which supplies the Log calls used throughout.
    /// Each public entry point that takes no error string writes into the shared Errmsg field
    /// instead.
    /// </summary>
    public class TBCUNProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Receives errors from UpdateOnhand and DownloadSku, which pass it by ref. Nothing in this
        /// class clears it, so text from earlier calls on the same instance stays in front of newer
        /// text.
        /// </summary>
        string Errmsg = "";

        #region ISyncProduct Members

        /// <summary>
        /// The type argument is not used; every call runs the full SKU download.
        /// </summary>
        public void DownloadSku(string type)
        {
            DownloadSku();
        }
       
        /// <summary>
        /// Builds the HTML description for a style. It starts from the stored description, picks
        /// the color whose images should be used, and passes both to UMProductBLL.GetHtmlDesc for
        /// this mall.
        /// </summary>
        public string GetHtml(string styleID)
        {
            string styledsc = UMProductBLL.Instance.GetStyleDesc(styleID);

            // A per-style "UpdateImage" setting for this mall, when present, decides which color
            // the description is built around.
            string color = UMProductBLL.Instance.GetStyleSetting(TBCUNSetting.UNION_MALL_ID, styleID, "UpdateImage");
            // A missing or empty setting falls back to the style's default color, so GetHtmlDesc
            // always gets a color value that comes from the data layer.
            if (string.IsNullOrEmpty(color))
                color = UMProductBLL.Instance.GetStyleDefaultColr(styleID);

            styledsc = UMProductBLL.GetHtmlDesc(TBCUNSetting.UNION_MALL_ID, styleID, color, styledsc);

            return styledsc;
        }

        public void UpdateImageByProp(string styleID)
        {
        }

        public void UpdateImageByProp()
        {

        }

        public void UpdateSkuImageByProp()
        {
        }

        public string GetImgUrl(string filename, string name)
        {
            string url = string.Empty;
            return url;
        }

        public void UpdateDesc(string styleID)
        {
        }

        public IDictionary GetStylItem(string styleID)
        {
            return null;
        }

        public void UpdateDesc()
        {
        }

        public void UpdateImage(string styleID)
        {
        }

        public void FreeShipping()
        {
        }

        public void FreeShipping(string styleID)
        {
        }

        public void Shipping()
        {
        }

        public void Shipping(string styleID)
        {
        }

        public void UpdatePrice(string styleID)
        {
        }

        public void UpdatePrice()
        {

        }

        public void UpdateOnhand()
        {
        }

        /// <summary>
        /// Routes by ID length. A 15-character value is treated as a single SKU: an 11-character
        /// style, a 2-character color and 2 more characters. For example, "ABCDEFGHIJK01XY" goes to
        /// UpdateSkuQuantity, while "ABCDEFGHIJK" or any other length goes to updateSkuInvy, which
        /// trims the ID to 11 characters and updates every SKU of the style. A null styleID throws
        /// when Length is read.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            if (styleID.Length == 15)
            {
                // Pushes the quantity for this one SKU only; the other SKUs of the style are left
                // alone.
                UpdateSkuQuantity(styleID,ref Errmsg);
            }
            else
            {
                // Whole-style path: every SKU of every matched item gets its quantity rewritten
                // from local stock.
                updateSkuInvy(styleID, ref Errmsg);
            }
        }

        public void UploadProduct()
        {
            
        }

        public void UploadProduct(string styleID)
        {
        }
        #endregion

        /// <summary>
        /// Runs a full rebuild of the SKU mapping. Any fetch error is appended to the shared Errmsg
        /// field rather than thrown.
        /// </summary>
        public void DownloadSku()
        {
            GetSkus(ref Errmsg);
        }
        #region IProduct成员
        public void UpdateCategory(string styleID)
        {
        }

        public void UpdateProperties(string styleID)
        {
        }
        #endregion

        #region IProduct成员


        public void UpdateOnsale(string style)
        {
        }

        public void UpdateInstock(string style)
        {
        }
        #endregion

        /// <summary>
        /// Finds the mall items for a style and tries three sources in order. First it uses the
        /// item IDs stored for the style and fetches each through the sync service. If that gives
        /// nothing, it searches by outer ID and fetches the first hit in full. If that also gives
        /// null, it fetches the single item ID returned by LoadMallStyleID. The result may be a
        /// list with items, an empty list or null. Error text is added to errmsg, and mail goes out
        /// when SendEmailStat is "Y".
        /// </summary>
        public List<Top.Api.Domain.Item> GetSearchItem(string styleID, ref string errmsg)
        {
            // Lookups use only the 11-character style prefix, so a full SKU ID such as
            // "ABCDEFGHIJK01XY" is searched as "ABCDEFGHIJK".
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);

            List<Top.Api.Domain.Item> items = new List<Top.Api.Domain.Item>();

            #region 从款号映射关系查询
            // A style can map to several item IDs; each one is fetched and added to the result in
            // turn.
            IList<string> iids = UMProductBLL.Instance.GetTBMallids(TBCUNSetting.UNION_MALL_ID, styleID);
            // Any exception in this loop, for example a FormatException from long.Parse on a
            // non-numeric stored ID, throws away every item gathered so far and falls through to
            // the outer-ID search.
            try
            {

                foreach (string iid in iids)
                {
                    // Gets the item through the sync service rather than the TOP client directly.
                    // The item data comes back as a raw TOP response string that is parsed below.
                    tmallsync.GetItemResponse item = TaobaoClient.Instance.SyncClient.GetItem(long.Parse(iid), TBCUNSetting.UNION_MALL_NAME);

                    // A failed ID sets errmsg to its message, replacing the text already there
                    // rather than appending, and the loop goes on to the next ID. A failure
                    // therefore drops only that item.
                    if (item.IsError) 
                    {
                        errmsg = item.ErrMsg;
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder strmsg = new StringBuilder();
                            strmsg.AppendLine("<span>村淘 运行GetSearchItem GetItemResponse时出错:");
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("出错信息:" + item.ErrMsg);
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("error code: " + item.ErrMsg);
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("详细参数: ");
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("操作人: " + System.Environment.UserName);
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("操作机号: " + System.Environment.MachineName);
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C"), "村淘 运行GetSearchItem GetItem方法时出错", strmsg.ToString());
                        }
                    }
                    else
                    {
                        // Turns the raw response string into the TOP SDK's ItemSellerGetResponse
                        // so the result list holds ordinary Item objects.
                        Top.Api.Response.ItemSellerGetResponse rep = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.ItemSellerGetResponse>(item.ItemResponse);
                        items.Add(rep.Item);
                    }
                }
            }
            catch (Exception ex)
            {
                items = null;
            }
            #endregion
            // Either an empty mapping or a caught failure brings the code to the outer-ID search.
            // A list that already holds items is returned at once.
            if (items == null || items.Count == 0)
            {
                // With an empty style there is nothing to search by, so the null or empty list is
                // returned as it stands.
                if (styleID != string.Empty)
                {
                    var request = new Top.Api.Request.ItemsCustomGetRequest();
                    // Asks for the full field set, including sku, so that callers that read
                    // item.Skus get data when this search result is used directly.
                    request.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_module_info,desc_modules,wireless_desc,wap_desc,";
                    request.OuterId = styleID;
                    try
                    {
                        // Searches items by outer ID, passing empty strings for the extra
                        // arguments this sync-client method takes.
                        var response = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute(request, TBCUNSetting.UNION_MALL_NAME, "", "", "", "");
                        if (response.IsError)
                        {
                            Log("Taobao GetSearchItem error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                            // Sub-error text is appended only if errmsg does not already contain
                            // it, so repeated failures for the same style don't repeat the
                            // message.
                            if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                                errmsg = errmsg + response.SubErrMsg + " ";
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder strmsg = new StringBuilder();
                                strmsg.AppendLine("<span>村淘 运行GetSearchItem方法时出错:");
                                strmsg.AppendLine("</br>");
                                strmsg.AppendLine("出错信息:" + response.SubErrMsg);
                                strmsg.AppendLine("</br>");
                                strmsg.AppendLine("详细参数: ");
                                strmsg.AppendLine("</br>");
                                strmsg.AppendLine("商品OuterId= " + request.OuterId);
                                strmsg.AppendLine("</br>");
                                strmsg.AppendLine("其他参数: " + request.Fields);
                                strmsg.AppendLine("</br>");
                                strmsg.AppendLine("操作人:" + System.Environment.UserName);
                                strmsg.AppendLine("</br>");
                                strmsg.AppendLine("操作机号:" + System.Environment.MachineName);
                                strmsg.AppendLine("</br>");
                                strmsg.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C"), "村淘 运行GetSearchItem方法时出错", strmsg.ToString());
                            }
                            // Setting items to null, not leaving it empty, is what starts the
                            // LoadMallStyleID fallback further down.
                            items = null;
                        }
                        else
                        {
                            // Only the first search hit is fetched in full. Any further items that
                            // share this outer ID are not returned on this path.
                            if (response.Items.Count > 0)
                            {
                                var req = new Top.Api.Request.ItemSellerGetRequest();
                                req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_modules,,wireless_desc,wap_desc,";
                                req.NumIid = response.Items[0].NumIid;
                                // A second call fetches the full seller view of the item. The
                                // result list is then rebuilt so that it holds only that one item.
                                var rep = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(req, TBCUNSetting.UNION_MALL_NAME);
                                if (rep.IsError)
                                {
                                    Log("Taobao GetSearchItem error msg:" + rep.ErrMsg + "; error code: " + rep.ErrCode, "F");
                                    if (rep.SubErrMsg != null && !errmsg.Contains(rep.SubErrMsg))
                                        errmsg = errmsg + rep.SubErrMsg + " ";
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder strmsg = new StringBuilder();
                                        strmsg.AppendLine("<span>村淘 运行GetSearchItem方法时出错:");
                                        strmsg.AppendLine("</br>");
                                        strmsg.AppendLine("出错信息:" + response.SubErrMsg);
                                        strmsg.AppendLine("</br>");
                                        strmsg.AppendLine("详细参数: ");
                                        strmsg.AppendLine("</br>");
                                        strmsg.AppendLine("商品OuterId= " + request.OuterId);
                                        strmsg.AppendLine("</br>");
                                        strmsg.AppendLine("其他参数: " + request.Fields);
                                        strmsg.AppendLine("</br>");
                                        strmsg.AppendLine("操作人:" + System.Environment.UserName);
                                        strmsg.AppendLine("</br>");
                                        strmsg.AppendLine("操作机号:" + System.Environment.MachineName);
                                        strmsg.AppendLine("</br>");
                                        strmsg.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C"), "村淘 运行GetSearchItem方法时出错", strmsg.ToString());
                                    }
                                    items = null;
                                }
                                else
                                {
                                    var item = rep.Item;

                                    items = new List<Top.Api.Domain.Item>();
                                    items.Add(item);
                                }
                            }
                            else
                            {
                                // No hit for the outer ID: null sends control to the stored-ID
                                // fallback below.
                                items = null;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exception text is added to errmsg only once, using the same Contains
                        // check as the sub-error text.
                        if (!errmsg.Contains(ex.Message))
                            errmsg = errmsg + ex.Message + " ";
                        // The message text checked here is the Chinese-localized .NET
                        // null-reference message. Only that case retries the outer-ID search once;
                        // any other exception leaves items null.
                        if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                        {
                            // On success this retry returns the search results as they are, with
                            // no second full fetch. Callers may then get several items and only
                            // the fields this search returned.
                            var response = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute(request, TBCUNSetting.UNION_MALL_NAME, "", "", "", "");
                            if (response.IsError)
                            {
                                Log("Taobao GetSearchItem error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                                    errmsg = errmsg + response.SubErrMsg + " ";
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder strmsg = new StringBuilder();
                                    strmsg.AppendLine("<span>村淘 运行GetSearchItem方法时出错:");
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("出错信息:" + response.SubErrMsg);
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("详细参数: ");
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("商品OuterId= " + request.OuterId);
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("其他参数: " + request.Fields);
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("操作人:" + System.Environment.UserName);
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("操作机号:" + System.Environment.MachineName);
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C"), "村淘 运行GetSearchItem方法时出错", strmsg.ToString());
                                }
                                items = null;
                            }
                            else
                                items = response.Items;
                        }
                        else
                            items = null;
                    }

                    // Last fallback: one item ID that the data layer keeps for the style and mall.
                    if (items == null)
                    {
                        string iid = UMProductBLL.Instance.LoadMallStyleID(TBCUNSetting.UNION_MALL_ID, styleID);
                        if (!string.IsNullOrEmpty(iid))
                        {
                            var req = new Top.Api.Request.ItemSellerGetRequest();
                            req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station";
                            // This parse runs before the try, so a non-numeric stored ID throws
                            // FormatException out of GetSearchItem to the caller.
                            req.NumIid = long.Parse(iid);
                            try
                            {
                                // Uses a shorter field list than the other fetches; it still
                                // includes sku, which the stock updates read.
                                var rep = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(req, TBCUNSetting.UNION_MALL_NAME);
                                if (rep.IsError)
                                {
                                    Log("Taobao GetSearchItem error msg:" + rep.ErrMsg + "; error code: " + rep.ErrCode, "F");
                                    // Uses the same de-duplication rule as the other error paths
                                    // before it appends the sub-error.
                                    if (rep.SubErrMsg != null && !errmsg.Contains(rep.SubErrMsg))
                                        errmsg = errmsg + rep.SubErrMsg + " ";
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder strmsg = new StringBuilder();
                                        strmsg.AppendLine("<span>村淘 运行ItemSellerGetResponse时出错:");
                                        strmsg.AppendLine("</br>");
                                        strmsg.AppendLine("出错信息:" + rep.SubErrMsg);
                                        strmsg.AppendLine("</br>");
                                        strmsg.AppendLine("详细参数: ");
                                        strmsg.AppendLine("</br>");
                                        // The mail body names both the style and the item ID,
                                        // because on this path the item ID came from local data
                                        // and not from the mall.
                                        strmsg.AppendLine("商品Sku= " + styleID);
                                        strmsg.AppendLine("</br>");
                                        strmsg.AppendLine("商品IID= " + req.NumIid);
                                        strmsg.AppendLine("</br>");
                                        strmsg.AppendLine("其他参数: " + req.Fields);
                                        strmsg.AppendLine("</br>");
                                        strmsg.AppendLine("操作人:" + System.Environment.UserName);
                                        strmsg.AppendLine("</br>");
                                        strmsg.AppendLine("操作机号:" + System.Environment.MachineName);
                                        strmsg.AppendLine("</br>");
                                        strmsg.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C"), "村淘 运行ItemSellerGetResponse时出错", strmsg.ToString());
                                        items = null;
                                    }
                                }
                                else
                                {
                                    var item = rep.Item;
                                    items = new List<Top.Api.Domain.Item>();
                                    items.Add(item);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception from the fallback fetch ends with null. The caller
                                // then logs an update error for the style.
                                if (!errmsg.Contains(ex.Message))
                                    errmsg = errmsg + ex.Message + " ";
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder strmsg = new StringBuilder();
                                    strmsg.AppendLine("<span>村淘 运行ItemSellerGetResponse时出错:");
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("出错信息:" + ex.Message);
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("详细参数: ");
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("商品Sku= " + styleID);
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("商品IID= " + req.NumIid);
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("其他参数: " + req.Fields);
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("操作人:" + System.Environment.UserName);
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("操作机号:" + System.Environment.MachineName);
                                    strmsg.AppendLine("</br>");
                                    strmsg.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C"), "村淘 运行ItemSellerGetResponse时出错", strmsg.ToString());
                                }
                                items = null;
                            }
                        }
                    }
                    // Callers must handle all three outcomes: null when every source failed, an
                    // empty list, or one or more items.
                    return items;
                }
                else
                    return items;
            }
            else
                return items;
        }
        /// <summary>
        /// Sends an error mail and swallows any exception from SendMail, so a mail failure never
        /// stops a sync step. Callers get no signal when a mail was not sent.
        /// </summary>
        void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
        {
            try
            {
                SystemFunction.SendMail(from, to, CC, errTitle, errMsg);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Updates the mall stock for a single SKU given as a 15-character ID. It first works out
        /// the outer ID the mall actually uses for that SKU, which matters for split styles. It
        /// then finds the live items for the style and sends either the local on-hand figure or
        /// zero. It needs at least 15 characters; shorter input throws ArgumentOutOfRangeException
        /// from Substring.
        /// </summary>
        public void UpdateSkuQuantity(string skunID, ref string errmsg)
        {
            // Splits off the 11-character style prefix, used both for the split-style lookup and
            // for the item search.
            string style = skunID.Substring(0, 11);
            string styleid = string.Empty;
            string waresid = string.Empty;
            string outerid = string.Empty;
            string queryouterid = string.Empty;
            //是否属于拆款
            IDictionary styPro = UMProductBLL.Instance.GetSplitStyleProperty(TBCUNSetting.UNION_MALL_ID, style);
            List<Top.Api.Domain.Item> items;
            //重新获取款号
            if (styPro != null)
            {
                waresid = style;
                outerid = (string)styPro["sourcestyle"];
                queryouterid = ((string)styPro["fakestyle"]).Trim();
                // Each entry maps a split style and color pair back to the source or fake style
                // and color that the mall listing uses.
                List<SplitColr> colors = (List<SplitColr>)styPro["colors"];
                foreach (SplitColr skuitem in colors)
                {
                    // Matches on the 11-character style plus the 2-character color at positions
                    // 11–12 of the SKU ID.
                    if (skuitem.SplitStyle == skunID.Substring(0, 11) && skuitem.SplitColor == skunID.Substring(11, 2))
                    {
                        // Rebuilds the SKU ID from the mapped style and color and keeps the last
                        // two characters. For example, with split style "AAAAAAAAAAA", color "01",
                        // no FakeStyle, SourceStyle "BBBBBBBBBBB" and SourceColor "07", the ID
                        // "AAAAAAAAAAA01XY" becomes "BBBBBBBBBBB07XY". When FakeStyle is set, the
                        // fake style and fake color are used in their place.
                        skunID = (string.IsNullOrEmpty(skuitem.FakeStyle) ? skuitem.SourceStyle : skuitem.FakeStyle) +
                            (string.IsNullOrEmpty(skuitem.FakeStyle) ? skuitem.SourceColor : skuitem.FakeColor) +
                            skunID.Substring(13, 2);
                        break;
                    }
                }
            }
            else
            {
                // A style that is not split is listed under its own code, so the SKU ID is kept
                // unchanged.
                outerid = style;
            }
            queryouterid = string.IsNullOrEmpty(queryouterid) ? outerid : queryouterid;
            // The item search still uses the 11-character style from the incoming ID; only skunID
            // was remapped above.
            items = GetSearchItem(style, ref errmsg);
            if (!string.IsNullOrEmpty(style) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Top.Api.Domain.Item item in items)
                    {
                        // From here on, style is the item's outer ID, so local stock is read for
                        // the style the mall listing uses.
                        style = item.OuterId;
                        List<Top.Api.Domain.Sku> skus = item.Skus;
                        long numiid = item.NumIid;
                        // For a style marked "Delisting", an item that is not in stock ends the
                        // whole loop. Any items after it are not updated either.
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TBCUNSetting.UNION_MALL_ID, style, "Delisting") && item.ApproveStatus != "instock")
                        {
                            break;
                        }
                        string approvestatus = item.ApproveStatus;
                        // Reads local stock lines for the style. Each UmSkun carries a SKU ID, an
                        // on-hand count and a timestamp that is passed on to the update log.
                        IList<UmSkun> lstskun = UMProductBLL.Instance.GetStyleWSInvy(style, TBCUNSetting.UNION_MALL_ID, 3);
                        if (lstskun.Count > 0)
                        {
                            // Nothing is sent when the item has no SKUs or is in stock (off sale).
                            if (skus == null || approvestatus == "instock" || item.Skus.Count == 0)
                            {
                            }
                            else
                            {
                                bool exists = false;
                                foreach (UmSkun skuitem in lstskun)
                                {
                                    // The remapped skunID must match a local stock line exactly.
                                    // When it does, that line's on-hand count and timestamp are
                                    // sent.
                                    if (skuitem.SkunID == skunID)
                                    {
                                        SkuQuantityUpdate(numiid, skunID, skuitem.Onhand, skuitem.TimeStamp, ref errmsg, 1);
                                        exists = true;
                                        break;
                                    }
                                }

                                if (!exists)
                                {
                                    // A SKU with no local stock line is set to zero, with an empty
                                    // Guid as its log timestamp.
                                    SkuQuantityUpdate(numiid, skunID,  0, Guid.Empty, ref errmsg, 1);
                                }
                            }
                        }
                        else
                        {
                            //如果没有从任何仓有任何库存时进入，说明商品已经下架了
                            Thread.Sleep(5000);
                            // A style with no stock lines is read again after a 5-second wait. On
                            // this single-SKU path the second empty read only writes a log line
                            // and sends no update.
                            lstskun = UMProductBLL.Instance.GetStyleWSInvy(style, TBCUNSetting.UNION_MALL_ID, 3);
                            if (approvestatus == "onsale" && lstskun.Count == 0)
                            {
                                Log("延迟5秒后,连续2次获取库存均为0,所以执行下架操作");
                            }
                        }
                    }
                }
                else
                {
                    // The lookup worked but found no item under this style in the mall.
                    Log(style + "在" + TBCUNSetting.UNION_MALL_NAME + "不存在", "F");
                }
            }
            else
            {
                // Also reached when GetSearchItem returned null after all three lookups failed.
                Log(style + "在" + TBCUNSetting.UNION_MALL_NAME + "更新库存Error", "F");
            }
        }

        /// <summary>
        /// Sets the stock of one SKU on a mall item and logs each attempt through SaveInvyLog. It
        /// returns true on success and also on the two known audit errors and the SKU-properties
        /// error, which count as handled. It returns false on any other failure, on an exception,
        /// or when OuterID is null or empty. With Type 1, the mall's withheld quantity is
        /// subtracted first.
        /// </summary>
        public bool SkuQuantityUpdate(long IID, string OuterID, long Quantity, Guid TimeStamp, ref string errmsg, int Type = 1)
        {
            #region 从原系统接过来的处理方式
            bool tbtag = false;
            int withquantity = 0;
            if (Type == 1)
            {
                Top.Api.Request.SkusCustomGetRequest sqreq = new Top.Api.Request.SkusCustomGetRequest();
                sqreq.OuterId = OuterID;
                sqreq.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
                // If no returned SKU has exactly this OuterId, Quantity is sent unchanged. A failed
                // or throwing query sends nothing and returns false.
                Top.Api.Response.SkusCustomGetResponse skusResp;
                try
                {
                    skusResp = TaobaoAPI.Instance.TopClient.Execute(sqreq, TaobaoSetting.GetSessoinBySQL(TBCUNSetting.UNION_MALL_ID));
                }
                catch (Exception)
                {
                    return false;
                }
                if (skusResp.IsError)
                    return false;
                foreach (Top.Api.Domain.Sku sk in skusResp.Skus ?? new List<Top.Api.Domain.Sku>())
                {
                    if (sk.OuterId == OuterID)
                    {
                        // Takes the withheld count from the first SKU whose outer ID matches
                        // exactly and clamps the result at zero. For example, 10 on hand with 3
                        // withheld sends 7, while 10 on hand with 12 withheld gives -2, which is
                        // sent as 0.
                        withquantity = int.Parse(sk.WithHoldQuantity.ToString());
                        Quantity = Quantity - withquantity;
                        if (Quantity < 0)
                        {
                            Quantity = 0;
                        }
                        break;
                    }

                }
            }
            // The request names the item by NumIid and the SKU by its outer ID; Quantity is the
            // absolute stock to set.
            Top.Api.Request.ItemQuantityUpdateRequest itemSkuUpdateRequest = new Top.Api.Request.ItemQuantityUpdateRequest();
            itemSkuUpdateRequest.NumIid = IID;
            itemSkuUpdateRequest.Quantity = Quantity;
            itemSkuUpdateRequest.OuterId = OuterID;

            int sskun = 0; //循环5次失败,跳出
            // Without an outer ID the mall can't tell which SKU is meant, so no request is sent
            // and false is returned.
            if (OuterID != string.Empty && OuterID != null)
            {
                // Allows up to five attempts. A retry happens only in the generic error branch:
                // always when error mail is off, and when mail is on only if SubErrMsg contains
                // "库存更新失败". Each failed attempt writes another "F" log row.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        Top.Api.Response.ItemQuantityUpdateResponse itemSkuUpdateResponse = TaobaoAPI.Instance.TopClient.Execute(itemSkuUpdateRequest, TaobaoSetting.GetSessoinBySQL(TBCUNSetting.UNION_MALL_ID));

                        if (itemSkuUpdateResponse.IsError)
                        {
                            // These two sub-error codes mean the item is under audit or not open
                            // to updates, and they end the loop as handled. If SubErrCode is null,
                            // ToUpper throws and the catch returns false.
                            if (itemSkuUpdateResponse.SubErrCode.ToUpper() == "isv.invalid-permission:update-item-not-support-audit-cuntao".ToUpper() ||
                                itemSkuUpdateResponse.SubErrCode.ToUpper() == "isv.invalid-permission:item-update-audit-ongoing-cuntao".ToUpper())
                            {
                                // The log message prefers SubErrMsg and SubErrCode and falls back
                                // to ErrMsg and ErrCode when the sub fields are null.
                                UMProductBLL.Instance.SaveInvyLog(TBCUNSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", ("Taobao SkuUpdate error msg:" + (itemSkuUpdateResponse.SubErrMsg == null ? itemSkuUpdateResponse.ErrMsg : itemSkuUpdateResponse.SubErrMsg) + "; error code: " + (itemSkuUpdateResponse.SubErrCode == null ? itemSkuUpdateResponse.ErrCode : itemSkuUpdateResponse.SubErrCode)));
                                Log(OuterID + "产品未上架或者审核中", "F");
                                tbtag = true;
                                break;
                            }
                            else if (itemSkuUpdateResponse.SubErrCode.ToUpper() == "isv.invalid-parameter:sku-properties-cuntao".ToUpper())
                            {
                                UMProductBLL.Instance.SaveInvyLog(TBCUNSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", ("Taobao SkuUpdate error msg:" + (itemSkuUpdateResponse.SubErrMsg == null ? itemSkuUpdateResponse.ErrMsg : itemSkuUpdateResponse.SubErrMsg) + "; error code: " + (itemSkuUpdateResponse.SubErrCode == null ? itemSkuUpdateResponse.ErrCode : itemSkuUpdateResponse.SubErrCode)));
                                Log(OuterID + "产品该颜色未上款", "F");
                                tbtag = true;
                                break;
                            }
                            else
                            {
                                Log("Taobao SkuUpdate error msg:" + itemSkuUpdateResponse.SubErrMsg + "; error code: " + itemSkuUpdateResponse.SubErrCode, "F");
                                UMProductBLL.Instance.SaveInvyLog(TBCUNSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", ("Taobao SkuUpdate error msg:" + (itemSkuUpdateResponse.SubErrMsg == null ? itemSkuUpdateResponse.ErrMsg : itemSkuUpdateResponse.SubErrMsg) + "; error code: " + (itemSkuUpdateResponse.SubErrCode == null ? itemSkuUpdateResponse.ErrCode : itemSkuUpdateResponse.SubErrCode)));
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder sbmsg = new StringBuilder();
                                    sbmsg.AppendLine("<span>村淘 运行更新库存ItemQuantityUpdateRequest时出错:");
                                    sbmsg.AppendLine("</br>");
                                    sbmsg.AppendLine("出错信息:" + itemSkuUpdateResponse.SubErrMsg);
                                    sbmsg.AppendLine("</br>");
                                    sbmsg.AppendLine("详细参数: " + itemSkuUpdateResponse.SubErrCode);
                                    sbmsg.AppendLine("</br>");
                                    sbmsg.AppendLine("商品Iid= " + itemSkuUpdateRequest.NumIid);
                                    sbmsg.AppendLine("</br>");
                                    sbmsg.AppendLine("商品OuterId= " + itemSkuUpdateRequest.OuterId);
                                    sbmsg.AppendLine("</br>");
                                    sbmsg.AppendLine("</br>");
                                    sbmsg.AppendLine("商品库存： " + itemSkuUpdateRequest.Quantity);
                                    sbmsg.AppendLine("</br>");
                                    sbmsg.AppendLine("操作人:" + System.Environment.UserName);
                                    sbmsg.AppendLine("</br>");
                                    sbmsg.AppendLine("操作机号:" + System.Environment.MachineName);
                                    sbmsg.AppendLine("</br>");
                                    sbmsg.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C"), "村淘 运行ItemSkuUpdateResponse时出错", sbmsg.ToString());
                                    // Replaces the caller's errmsg with the HTML mail body rather
                                    // than appending to it. This happens only when mail is
                                    // enabled.
                                    errmsg = sbmsg.ToString();
                                    tbtag = false;
                                    if (!itemSkuUpdateResponse.SubErrMsg.Contains("库存更新失败"))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // On success a "Y" row is written with the quantity actually sent,
                            // that is after the withheld stock was subtracted.
                            UMProductBLL.Instance.SaveInvyLog(TBCUNSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                            Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                            tbtag = true;
                            break;
                        }
                        sskun = sskun + 1;
                        if (sskun > 5)
                        {
                            UMProductBLL.Instance.SaveInvyLog(TBCUNSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", itemSkuUpdateResponse.SubErrMsg + "   " + itemSkuUpdateResponse.SubErrCode);
                            tbtag = false;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception, including one from the logging calls, ends all attempts
                        // and returns false.
                        tbtag = false;
                        break;
                    }
                }
            }
            return tbtag;
            #endregion
        }

        /// <summary>
        /// Rebuilds the full SKU mapping for the mall. Existing rows are deleted after the
        /// download; if the download reports an error, nothing is cleared.
        /// </summary>
        public void GetSkus(ref string errmsg)
        {
            //按状态
            string fetchErr = string.Empty;
            // Fetches items of every approval status through the paging helper. The error text is
            // kept apart from the caller's errmsg so that earlier errors don't stop the rebuild.
            List<Top.Api.Domain.Item> items = GetItemsNew(tmallsync.Approve_Status.ALL, ref fetchErr);
            if (!string.IsNullOrEmpty(fetchErr))
            {
                errmsg = errmsg + fetchErr;
                return;
            }
            // Clears the mall's existing mapping rows once the fetch has succeeded. If the loop
            // below throws, the mapping stays partly rebuilt.
            UMProductBLL.Instance.DelSkuIDBySite(TBCUNSetting.UNION_MALL_ID);
            foreach (Top.Api.Domain.Item item in items)
            {
                Debug.WriteLine(item.OuterId);
                // Items without an outer ID can't be tied to a local style and are left out of the
                // mapping.
                if (string.IsNullOrEmpty(item.OuterId))
                {
                    continue;
                }
                else
                {
                    // Failures while writing the item-level row are swallowed, so one bad item
                    // does not stop the rebuild.
                    try
                    {
                        // The status flag is "0" for onsale items and "1" for any other status.
                        // Item rows are keyed by the mall ID and SKU rows by the channel ID.
                        if (item.ApproveStatus == "onsale")
                        {
                         UMProductBLL.Instance.GetSku(TBCUNSetting.UNION_MALL_ID,item.OuterId, item.NumIid.ToString(),"0");
                        }
                        else
                        {
                            UMProductBLL.Instance.GetSku(TBCUNSetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "1");
                        }
                    }
                    catch
                    {
                    }
                    if (item.Skus == null)
                    {
                        continue;
                    }
                    // SKU-level writes are not wrapped in a try. An exception here ends the
                    // rebuild and leaves the remaining items unwritten after the delete above.
                    foreach (Top.Api.Domain.Sku skus in item.Skus)
                    {
                        if (item.ApproveStatus == "onsale")
                        {
                            UMProductBLL.Instance.GetSku(TBCUNSetting.UNION_MALL_CHANNELID, item.OuterId, skus.OuterId, item.NumIid.ToString(), skus.SkuId.ToString(), "0");
                        }
                        else
                        {
                            UMProductBLL.Instance.GetSku(TBCUNSetting.UNION_MALL_CHANNELID, item.OuterId, skus.OuterId, item.NumIid.ToString(), skus.SkuId.ToString(), "1");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the mapping for a single style, using the same "0"/"1" status rule as the full
        /// rebuild. No rows are deleted first, and exceptions from the data layer are not caught. A
        /// null search result leaves the mapping as it was.
        /// </summary>
        public void GetSkus(string styleID, ref string errmsg)
        {   
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);
            // Uses the three-step lookup, so the result may be several mapped items or a single
            // item from the fallbacks.
            List<Top.Api.Domain.Item> items= GetSearchItem(styleID, ref errmsg);
            if (items == null)
                return;
            foreach (Top.Api.Domain.Item item in items)
            {
                if (string.IsNullOrEmpty(item.OuterId))
                {
                    continue;
                }
                else
                {

                    if (item.ApproveStatus == "onsale")
                    {
                        UMProductBLL.Instance.GetSku(TBCUNSetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "0");
                    }
                    else
                    {
                        UMProductBLL.Instance.GetSku(TBCUNSetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "1");
                    }
                    if (item.Skus == null)
                    {
                        continue;
                    }
                    foreach (Top.Api.Domain.Sku skus in item.Skus)
                    {
                        if (item.ApproveStatus == "onsale")
                        {
                            UMProductBLL.Instance.GetSku(TBCUNSetting.UNION_MALL_CHANNELID, item.OuterId, skus.OuterId, item.NumIid.ToString(), skus.SkuId.ToString(), "0");
                        }
                        else
                        {
                            UMProductBLL.Instance.GetSku(TBCUNSetting.UNION_MALL_CHANNELID, item.OuterId, skus.OuterId, item.NumIid.ToString(), skus.SkuId.ToString(), "1");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects mall items by approval status, 100 per page, starting at page 0 and stopping
        /// after the page number reaches Count / 100. For example, a Count of 250 gives 250/100 =
        /// 2, so pages 0, 1 and 2 are requested. An exception stops paging and returns what was
        /// gathered so far, with the message added to errmsg.
        /// </summary>
        public List<Top.Api.Domain.Item> GetItemsNew(tmallsync.Approve_Status stat, ref string errmsg)
        {
            List<Top.Api.Domain.Item> objItems = new List<Top.Api.Domain.Item>();
            int currentPageNo = 0;
            while (true)
            {
                try
                {
                    List<Top.Api.Domain.Item> items = new List<Top.Api.Domain.Item>();
                    // A new sync service client is created for each page.
                    var client = new tmallsync.SyncServiceClient();
                    var response = client.GetItems(stat, currentPageNo, 100, TBCUNSetting.UNION_MALL_NAME);
                    // An error page sets errmsg, replacing its text, but paging still goes on
                    // based on that response's Count. GetSkus then sees a non-empty error and
                    // skips the rebuild.
                    if (response.IsError)
                    {
                        errmsg = response.ErrMsg;
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder strmsg = new StringBuilder();
                            strmsg.AppendLine("<span>村淘 运行ItemsOnsaleGetResponse时出错:");
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("出错信息:" + response.ErrMsg);
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("error code: " + response.ErrMsg);
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("详细参数: ");
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("操作人: " + System.Environment.UserName);
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("操作机号: " + System.Environment.MachineName);
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBCUNSetting.UNION_MALL_ID, "C"), "村淘 运行ItemsOnsaleGetResponse方法时出错", strmsg.ToString());
                        }
                    }
                    else
                    {
                        foreach (tmallsync.GetItemResponse item in response.Items)
                        {
                            // Each entry holds a raw TOP response string. Entries that parse to an
                            // error response are dropped without being logged.
                            Top.Api.Response.ItemSellerGetResponse rep = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.ItemSellerGetResponse>(item.ItemResponse);
                            if (!rep.IsError)
                            {
                                // Leaves out in-stock (off-sale) items created 24 months or more
                                // ago. A Created value that DateTime.Parse can't read throws and
                                // ends the paging through the catch.
                                if (DateTime.Parse(rep.Item.Created) <= DateTime.Now.AddMonths(-24) && rep.Item.ApproveStatus.ToLower() == "instock")
                                {
                                    continue;
                                }

                                // Contains uses Item's equality, so only items that compare equal
                                // are treated as duplicates.
                                if (!objItems.Contains(rep.Item))
                                    objItems.Add(rep.Item);
                            }
                        }
                    }
                    // Integer division decides whether another page is fetched. A Count of 0 stops
                    // after page 0.
                    if (currentPageNo < response.Count / 100)
                    {
                        currentPageNo = currentPageNo + 1;
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message))
                        errmsg = errmsg + ex.Message + " ";
                    Log(ex.Message, "F");
                    break;
                }
            }
            return objItems;
        }

        /// <summary>
        /// Rewrites the mall stock of every SKU for a style. Local on-hand counts are copied onto
        /// the item's Sku objects, all SKUs are pushed through SkuQuantityUpdate, and one summary
        /// line is logged. When local stock is empty twice, 5 seconds apart, an onsale item has all
        /// its SKUs set to zero.
        /// </summary>
        public void updateSkuInvy(string styleID, ref string errmsg)
        {

            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);

            List<Top.Api.Domain.Item> items = GetSearchItem(styleID, ref errmsg);
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Top.Api.Domain.Item item in items)
                    {
                        // Local stock is read for the mall item's own outer ID, which may differ
                        // from the searched style.
                        styleID = item.OuterId;

                        List<Top.Api.Domain.Sku> skus = item.Skus;
                        long numiid = item.NumIid;
                        string approvestatus = item.ApproveStatus;
                        IList<UmSkun> lstskun = UMProductBLL.Instance.GetStyleWSInvy(styleID, TBCUNSetting.UNION_MALL_ID, 3);
                        if (lstskun.Count > 0)
                        {
                            if (skus != null)
                            {
                                foreach (Top.Api.Domain.Sku skuitem in skus)
                                {
                                    bool hasquantity = false;
                                    foreach (UmSkun skun in lstskun)
                                    {
                                        // Gives every Sku the item's NumIid. This runs inside the
                                        // inner loop, so it also happens for SKUs that have no
                                        // local match.
                                        skuitem.NumIid = numiid;
                                        if (skuitem.OuterId == skun.SkunID)
                                        {
                                            // Copies the local on-hand count onto the mall SKU. It
                                            // also marks the stock line "Y" so the in-stock total
                                            // below counts only lines that matched a mall SKU.
                                            skuitem.Quantity = skun.Onhand;
                                            skun.Status = "Y";
                                            hasquantity = true;
                                            break;
                                        }
                                    }
                                    if (!hasquantity)
                                        skuitem.Quantity = 0;
                                }


                                // Skips the push only when the item has exactly one SKU and its
                                // quantity is zero. An item with two zero SKUs is still pushed.
                                if (skus.Count != 1 || skus[0].Quantity != 0)
                                {
                                    string errskuids = string.Empty;
                                    foreach (Top.Api.Domain.Sku skuitem in skus)
                                    {
                                        // SKUs with no local stock line are logged with an empty
                                        // Guid timestamp.
                                        Guid tms = Guid.Empty;
                                        bool onhead = true;
                                        foreach (UmSkun skun in lstskun)
                                        {
                                            if (skuitem.OuterId == skun.SkunID)
                                            {
                                                tms = skun.TimeStamp;
                                                onhead = skun.AllowIn;
                                                break;
                                            }
                                        }
                                        bool exists = false;
                                        // The count sent may be lower than skuitem.Quantity,
                                        // because SkuQuantityUpdate subtracts withheld stock
                                        // first.
                                        exists = SkuQuantityUpdate(numiid, skuitem.OuterId, skuitem.Quantity, tms, ref errmsg, 1);
                                        // Records each SKU as outerId|quantity|timestamp|Y-or-N,
                                        // where Y or N is the update result. For example:
                                        // "ABCDEFGHIJK01XY|5|<guid>|Y;".
                                        errskuids = errskuids + skuitem.OuterId + "|" + skuitem.Quantity.ToString() + "|" + tms.ToString() + "|" + (exists ? "Y" : "N") + ";";
                                    }
                                    Log("库存更新成功 更新为" + errskuids);
                                }
                            }
                            if (approvestatus == "instock")
                            {
                                // Adds up on-hand counts over the stock lines that matched a mall
                                // SKU above.
                                int allquantity = 0;
                                foreach (UmSkun skun in lstskun)
                                {
                                    if (skun.Status == "Y")
                                    {
                                        allquantity = allquantity + (int)(skun.Onhand);
                                    }
                                }
                                if (allquantity > 0)
                                {
                                }
                                else
                                {
                                }
                            }
                        }
                        else
                        {
                            //如果没有从任何仓有任何库存时进入，说明商品已经下架了
                            Thread.Sleep(5000);
                            // A second read after 5 seconds guards against a passing empty result
                            // before stock is zeroed.
                            lstskun = UMProductBLL.Instance.GetStyleWSInvy(styleID, TBCUNSetting.UNION_MALL_ID, 3);
                            // Only onsale items are zeroed, and only when the second read is also
                            // empty. In-stock items are left alone.
                            if (approvestatus == "onsale" && lstskun.Count == 0)
                            {
                                Log("延迟5秒后,连续2次获取库存均为0,所以执行下架操作");
                                if (skus != null)
                                {
                                    foreach (Top.Api.Domain.Sku skun in skus)
                                    {
                                        // Each SKU is set to zero with an empty timestamp. The
                                        // per-SKU result is not checked further.
                                        bool ert = SkuQuantityUpdate(numiid, skun.OuterId, 0, Guid.Empty, ref errmsg, 1);
                                    }
                                }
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
            }
        }
    }
}
