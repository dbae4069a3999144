/*
 * Takes one shop's goods on Taobao on sale or off sale and looks them up, all through
 * TaobaoClient.Instance.SyncClient under the shop name in TaobaoSetting.UNION_MALL_NAME. It can
 * also push a freight_payer change onto the on-sale goods. itemonsale and iteminstock both start
 * from GetSearchItem, which turns a style code into item records. They then call ItemListing for
 * goods that sit in stock, or itemDelisting for goods that do not. Most remote calls handle
 * failure the same way: they log, add the message to the caller's ref errmsg unless that text is
 * already there, and mail an HTML report when the SendEmailStat app setting is "Y". GetSearchItem
 * tries up to three lookup sources in turn, moving on only when the previous one left no items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallEntity;
using Top.Api.Request;
using Top.Api.Response;
using UnionMallBll;
using Top.Api.Util;
using System.Configuration;

namespace UnionMallSync
{
    public partial class TaobaoProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// taobao下架
        /// </summary>
        /// <param name="IID">iid</param>
        /// <param name="OuterID">商品outerID</param>
        public void itemDelisting(long IID,string OuterID, ref string errmsg)
        {
            // Holds the success text. It is filled only when the call succeeds, and then serves as
            // both the success mail body and the log entry.
            string ok = string.Empty;
            try
            {
                // The item is identified by its numeric id alone. OuterID is never sent and only
                // labels the log lines and mails.
                ItemUpdateDelistingRequest req = new ItemUpdateDelistingRequest();                
                req.NumIid = IID;
                // The response is not null-checked. A null here would throw inside the try and end
                // in the catch block below.
                ItemUpdateDelistingResponse rsp = TaobaoClient.Instance.SyncClient.ItemUpdateDelistingExecute2(req, TaobaoSetting.UNION_MALL_NAME);            
                if (rsp.IsError)
                {
                    Log("Taobao itemDelisting error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    // SubErrMsg is added only when it is non-null and not already in errmsg, each
                    // entry followed by a space. If several items in one batch fail with the same
                    // text, it appears once. errmsg must not be null: Contains would throw here,
                    // and again in the catch.
                    if (rsp.SubErrMsg != null && errmsg.Contains(rsp.SubErrMsg) == false)
                        errmsg = errmsg + rsp.SubErrMsg + " ";
                    // The report is sent only when the SendEmailStat setting is exactly "Y". A
                    // missing key reads as null and skips the mail.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        // Builds the HTML mail body, one field per line, each followed by a </br>
                        // break, all inside one span. It records the sub-message, OuterID, the
                        // item id, and the OS user and machine running the process.
                        StringBuilder errinfo = new StringBuilder();
                        errinfo.AppendLine("<span>淘宝 运行 ItemUpdateDelistingResponse时出错:");
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("出错信息:" + rsp.SubErrMsg);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("详细参数: ");
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("商品SKU= " + OuterID);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("商品IID= " + req.NumIid);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("操作人:" + Environment.UserName);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("操作机号:" + Environment.MachineName);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("</span>");
                        // The three recipient lists come from GetEmailRole for the mall id, with
                        // the role codes "F", "T" and "C" passed in that order.
                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                              Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                              Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行 ItemUpdateDelistingResponse时出错", errinfo.ToString());
                    } 
                }
                else
                {
                    // The success mail is sent whatever SendEmailStat holds; only the error
                    // reports depend on that setting.
                    ok = OuterID + " 商品下架成功";
                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                              Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                              Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行 ItemUpdateDelistingResponse时成功", ok.ToString());                         
                    Log(ok);
                }
            }
            catch (Exception ex)
            {
                // Exceptions stop here. The message is added to errmsg once, logged and optionally
                // mailed, so a calling loop such as iteminstock moves on to its next item.
                if (errmsg.Contains(ex.Message) == false)
                    errmsg = errmsg + ex.Message.ToString() + " ";

                // IID and the message are joined with no separator. For example, 123 and "timeout"
                // log as "123timeout".
                Log(IID + ex.Message, "F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder errinfo = new StringBuilder();
                    // Same report as the error-response branch, but with the exception message in
                    // place of SubErrMsg and the item id taken from the parameter.
                    errinfo.AppendLine("<span>淘宝 运行 ItemUpdateDelistingResponse时出错:");
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("出错信息:" + ex.Message);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("详细参数: ");
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("商品SKU= " + OuterID);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("商品IID= " + IID);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("操作人:" + Environment.UserName);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("操作机号:" + Environment.MachineName);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                              Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                              Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行 ItemUpdateDelistingResponse时出错", errinfo.ToString());
                }
            }
        }

        /// <summary>
        /// Puts every item that GetSearchItem finds for the style and that is still in the
        /// warehouse on sale, each with its summed SKU stock. style must not be null, because
        /// GetSearchItem reads its Length before the IsNullOrEmpty check below.
        /// </summary>
        public void itemonsale(string style)
        {
            // Errors collected during the run stay local. The caller learns of failures only
            // through the logs and mails written by the called methods.
            string errmsg = "";
            // true makes GetSearchItem try the item ids held by UMProductBLL before searching by
            // outer id.
            List<Top.Api.Domain.Item> iids = GetSearchItem(style, ref errmsg, true);

            if (!string.IsNullOrEmpty(style))
            {
                // GetSearchItem returns null when every lookup failed, so null and an empty list
                // both mean there is nothing to list.
                if (iids != null)
                {
                    if (iids.Count > 0)
                    {
                        foreach (Top.Api.Domain.Item item in iids)
                        {
                            // ToUpper makes the status check case-insensitive: "instock" and
                            // "INSTOCK" both match, and every other status is skipped.
                            if (item.ApproveStatus.ToUpper() == "INSTOCK") //instock仓库中的商品 onsale出售中的商品
                            {
                                // The listing quantity is the sum of all SKU quantities. For
                                // example, SKUs holding 3, 0 and 5 list the item with 8. An item
                                // whose Skus is null is listed with 0.
                                int QNTY_AVAIL = 0;
                                for (int i = 0; item.Skus != null && i < item.Skus.Count; i++)
                                {
                                    // Quantity is turned into text and parsed back as an int. A
                                    // count beyond int range throws OverflowException, and nothing
                                    // here catches it, so the items after it would not be listed.
                                    QNTY_AVAIL += int.Parse(item.Skus[i].Quantity.ToString());
                                }

                                // The same errmsg is shared with ItemListing, so a repeated
                                // failure text is stored once for the whole batch. style is passed
                                // only as the label for logs and mails.
                                ItemListing(item.NumIid, QNTY_AVAIL, style, ref errmsg);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of itemonsale: it takes off sale every item found for the style whose status is
        /// anything other than INSTOCK. It has the same non-null requirement on style.
        /// </summary>
        public void iteminstock(string style)
        {
            string errmsg = "";
            List<Top.Api.Domain.Item> iids = GetSearchItem(style, ref errmsg, true);

            if (!string.IsNullOrEmpty(style))
            {
                if (iids != null)
                {
                    if (iids.Count > 0)
                    {
                        foreach (Top.Api.Domain.Item item in iids)
                        {
                            // Any status other than INSTOCK, for example ONSALE, leads to a
                            // delisting call. Items already in the warehouse make no call at all.
                            if (item.ApproveStatus.ToUpper() != "INSTOCK") //不在仓库中的商品
                            {
                                // The style is passed as OuterID, so logs and mails show the style
                                // code rather than each item's own outer id.
                                itemDelisting(item.NumIid, style, ref errmsg); //下架
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts one item on sale with the given stock count. Failures are logged, added to errmsg
        /// and optionally mailed, as in itemDelisting, with the quantity also shown in the report.
        /// </summary>
        public void ItemListing(long IID, int quantity, string styleID, ref string errmsg)
        {
            // The request is built before the try so that the catch block can read NumIid and Num
            // for its report.
            ItemUpdateListingRequest req = new ItemUpdateListingRequest();
            req.NumIid = IID;
            // The quantity is sent as given. From itemonsale it is the SKU sum, which is 0 for an
            // item without SKUs.
            req.Num = quantity;
            try
            {
                // Uses the client's ItemUpdateListingExecute2, the same kind of call as the
                // delisting one, under the shop name.
                ItemUpdateListingResponse rsp = TaobaoClient.Instance.SyncClient.ItemUpdateListingExecute2(req, TaobaoSetting.UNION_MALL_NAME);
                //rsp.IsError 表示请求是否出错了，如果没有出错返回数据，否则是详细的错误信息
                //rsp.ErrCode,rsp.ErrMsg 错误码和错误信息
                if (rsp.IsError)
                {
                    // ErrMsg and ErrCode go to the log. Only SubErrMsg is added to errmsg and used
                    // in the mail.
                    Log("Taobao ItemListing error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    if (rsp.SubErrMsg != null && errmsg.Contains(rsp.SubErrMsg) == false)
                        errmsg = errmsg + rsp.SubErrMsg + " ";
                    // Same SendEmailStat switch as elsewhere. On success only a log line is
                    // written and no mail is sent, unlike itemDelisting.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder errinfo = new StringBuilder();
                        errinfo.AppendLine("<span>淘宝 运行ItemListing方法时出错:");
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("出错信息:" + rsp.SubErrMsg);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("详细参数: ");
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("商品SKU= " + styleID);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("商品IID= " + req.NumIid);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("商品quantity: " + req.Num);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("操作人:" + Environment.UserName);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("操作机号:" + Environment.MachineName);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                             Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                             Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemListing方法时出错", errinfo.ToString());
                    }
                }
                else
                    Log(styleID + "商品上架成功");
            }
            catch (Exception ex)
            {
                // Exception path: the message is added to errmsg once, logged with the item id in
                // front, and mailed under the same switch. The caller does not see the exception.
                if (errmsg.Contains(ex.Message) == false)
                    errmsg = errmsg + ex.Message.ToString() + " ";
                Log(IID + ex.Message, "F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder errinfo = new StringBuilder();
                    errinfo.AppendLine("<span>淘宝 运行ItemListing方法时出错:");
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("出错信息:" + ex.Message);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("详细参数: ");
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("商品SKU= " + styleID);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("商品IID= " + req.NumIid);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("商品quantity: " + req.Num);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("操作人:" + Environment.UserName);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("操作机号:" + Environment.MachineName);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                             Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                             Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemListing方法时出错", errinfo.ToString());
                }
            }
        }

        /// <summary>
        /// Fetches one item by numeric id with a long list of fields. There are three outcomes: the
        /// item on success, a blank Item on an error response, and null on an exception.
        /// </summary>
        public Top.Api.Domain.Item GetItem(long IID, ref string errmsg)
        {
            ItemSellerGetRequest req = new ItemSellerGetRequest();
            // Only the fields named here are filled on the returned Item. This list ends with
            // props_name, which the lists used in GetSearchItem do not contain.
            req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,props_name,input_pids,input_str";
            req.NumIid = IID;
            // Starting from an empty Item means an error response returns this blank object rather
            // than null.
            Top.Api.Domain.Item item =new Top.Api.Domain.Item();
            try
            {
                // This call uses ItemSellerGetExecute, the same client method GetSearchItem uses
                // to fetch full item details.
                ItemSellerGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(req, TaobaoSetting.UNION_MALL_NAME);
                //rsp.IsError 表示请求是否出错了，如果没有出错返回数据，否则是详细的错误信息
                //rsp.ErrCode,rsp.ErrMsg 错误码和错误信息
                if (rsp.IsError)
                {
                    // ErrMsg and ErrCode are logged, while SubErrMsg goes to errmsg and the mail,
                    // as in the listing methods.
                    Log("Taobao GetItem error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    if (rsp.SubErrMsg != null && errmsg.Contains(rsp.SubErrMsg) == false)
                        errmsg = errmsg + rsp.SubErrMsg + " ";
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder errinfo = new StringBuilder();
                        errinfo.AppendLine("<span>淘宝 运行GetItem方法时出错:");
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("出错信息:" + rsp.SubErrMsg);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("详细参数: ");
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("商品IID= " + req.NumIid);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("其他参数: " + req.Fields);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("操作人:" + Environment.UserName);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("操作机号:" + Environment.MachineName);
                        errinfo.AppendLine("</br>");
                        errinfo.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                            Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                            Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行GetItem方法时出错", errinfo.ToString());
                    }                    
                }
                else
                    item = rsp.Item;
            }
            catch (Exception ex)
            {
                // This catch writes no log line, unlike the error-response branch. The failure
                // shows only in errmsg and in the optional mail.
                if (errmsg.Contains(ex.Message) == false)
                    errmsg = errmsg + ex.Message.ToString() + " ";
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder errinfo = new StringBuilder();
                    errinfo.AppendLine("<span>淘宝 运行GetItem方法时出错:");
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("出错信息:" + ex.Message);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("详细参数: ");
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("商品IID= " + req.NumIid);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("其他参数: " + req.Fields);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("操作人:" + Environment.UserName);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("操作机号:" + Environment.MachineName);
                    errinfo.AppendLine("</br>");
                    errinfo.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                            Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                            Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行GetItem方法时出错", errinfo.ToString());
                }
                // Returning null on an exception lets a caller tell a thrown failure apart from an
                // error response, which returns the blank Item.
                item = null;
            }
            return item;
        }

        /// <summary>
        /// Counts the items carrying the given outer id. The result is 0 for an empty id, for an
        /// error response and for any exception, since the empty catch hides all failures.
        /// </summary>
        public int GetDoubleItem(string styleID)
        {
            int ret = 0;
            // Only string.Empty is excluded. A null styleID passes this test and is sent as the
            // OuterId.
            if (styleID != string.Empty)
            {
                Top.Api.Request.ItemsCustomGetRequest req = new Top.Api.Request.ItemsCustomGetRequest();
                req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_module_info,desc_modules";
                req.OuterId = styleID;
                try
                {
                    // Same search-by-outer-id call that GetSearchItem uses, with the same four
                    // empty string arguments.
                    ItemsCustomGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute(req, TaobaoSetting.UNION_MALL_NAME, "", "", "", "");
                    if (!rsp.IsError)
                    {
                        // The number of matches is returned as the count. If Items were null, the
                        // Count access would throw and the empty catch would leave 0.
                        ret = rsp.Items.Count;                    
                    }
                }
                catch
                {
                    
                }
            }
            return ret;
        }

        /// <summary>
        /// Turns a style code into item records, trying up to three sources. The first is the ids
        /// held by UMProductBLL, used when useColudDB is true. The second is a search by outer id.
        /// The third is a single mapped mall id from LoadMallStyleID. Each source runs only if the
        /// previous one left nothing. The result is null when all of them fail.
        /// </summary>
        public List<Top.Api.Domain.Item> GetSearchItem(string styleID, ref string errmsg, bool useColudDB = true)
        {
            // Only the first 11 characters of the style are used for every lookup below. For
            // example, "ABC12345678-RED" becomes "ABC12345678". A null style throws here.
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);
            // Starts as an empty list, so with useColudDB false the fallback check below sees no
            // items and goes on to the search.
            List<Top.Api.Domain.Item> getSearchItem = new List<Top.Api.Domain.Item>();
            if (useColudDB)
            {
                // Stage 1: the item ids, as strings, that UMProductBLL holds for this mall and
                // style. Each one is fetched in its own call.
                List<string> mallids = UMProductBLL.Instance.GetTBMallids(TaobaoSetting.UNION_MALL_ID, styleID);
                try
                {
                    foreach (string mallids_item in mallids)
                    {
                        // long.Parse throws on a non-numeric id. The catch below then drops every
                        // item gathered so far by setting the list to null.
                        tmallsync.GetItemResponse getItem = TaobaoClient.Instance.SyncClient.GetItem(long.Parse(mallids_item), TaobaoSetting.UNION_MALL_NAME);
                        if (getItem.IsError)
                        {
                            // Unlike the other branches, this replaces errmsg instead of appending
                            // to it, and writes no log line. The loop goes on with the next id.
                            errmsg = getItem.ErrMsg;
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder errinfo = new StringBuilder();
                                errinfo.AppendLine("<span>淘宝 运行GetSearchItem GetItemResponse时出错:");
                                errinfo.AppendLine("</br>");
                                errinfo.AppendLine("出错信息:" + getItem.ErrMsg);
                                errinfo.AppendLine("</br>");
                                errinfo.AppendLine("error code: " + getItem.ErrMsg);
                                errinfo.AppendLine("</br>");
                                errinfo.AppendLine("详细参数: ");
                                errinfo.AppendLine("</br>");
                                errinfo.AppendLine("</br>");
                                errinfo.AppendLine("操作人: " + Environment.UserName);
                                errinfo.AppendLine("</br>");
                                errinfo.AppendLine("操作机号: " + Environment.MachineName);
                                errinfo.AppendLine("</br>");
                                errinfo.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                                          Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                                          Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行GetSearchItem GetItem方法时出错", errinfo.ToString());
                            }
                        }
                        else
                        {
                            // The client returns the response body, which TopUtils.ParseResponse
                            // turns into an ItemSellerGetResponse whose Item is added to the list.
                            var data = Top.Api.Util.TopUtils.ParseResponse<ItemSellerGetResponse>(getItem.ItemResponse);

                            getSearchItem.Add(data.Item);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception in stage 1 discards the partial list, so stage 2 starts
                    // afresh.
                    getSearchItem = null;
                }
            }

            // Stage 2 runs when stage 1 gave nothing: a null list, an empty list, or a skipped
            // stage when useColudDB is false. A non-empty stage 1 list is returned as it is.
            if (getSearchItem == null || getSearchItem.Count == 0)
            {
                // Only string.Empty is tested, after the cut to 11 characters. An empty style
                // returns null through the last else branch.
                if (styleID != string.Empty)
                {
                    // Searches the shop's items by outer id, asking for the desc_module_info and
                    // desc_modules fields as well.
                    Top.Api.Request.ItemsCustomGetRequest req = new Top.Api.Request.ItemsCustomGetRequest();
                    req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_module_info,desc_modules";
                    req.OuterId = styleID;
                    try
                    {
                        ItemsCustomGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute(req, TaobaoSetting.UNION_MALL_NAME, "", "", "", "");
                        if (rsp.IsError)
                        {
                            Log("Taobao GetSearchItem error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                            if (rsp.SubErrMsg != null && errmsg.Contains(rsp.SubErrMsg) == false)
                                errmsg = errmsg + rsp.SubErrMsg + " ";
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder errinfo = new StringBuilder();
                                errinfo.AppendLine("<span>淘宝 运行GetSearchItem方法时出错:");
                                errinfo.AppendLine("</br>");
                                errinfo.AppendLine("出错信息:" + rsp.SubErrMsg);
                                errinfo.AppendLine("</br>");
                                errinfo.AppendLine("详细参数: ");
                                errinfo.AppendLine("</br>");
                                errinfo.AppendLine("商品OuterId= " + req.OuterId);
                                errinfo.AppendLine("</br>");
                                errinfo.AppendLine("其他参数: " + req.Fields);
                                errinfo.AppendLine("</br>");
                                errinfo.AppendLine("操作人:" + Environment.UserName);
                                errinfo.AppendLine("</br>");
                                errinfo.AppendLine("操作机号:" + Environment.MachineName);
                                errinfo.AppendLine("</br>");
                                errinfo.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                                      Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                                      Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行GetSearchItem方法时出错", errinfo.ToString());
                            }
                            // An error response sets the list to null, which hands the lookup on
                            // to stage 3 below.
                            getSearchItem = null;
                        }
                        else
                        {
                            // Only the first match is used. Its NumIid is fetched again with
                            // ItemSellerGet for the full record, so this path yields one item even
                            // when several share the outer id.
                            if (rsp.Items.Count > 0)
                            {
                                ItemSellerGetRequest childreq = new ItemSellerGetRequest();
                                // This field list ends with desc_modules but not desc_module_info.
                                childreq.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_modules";
                                childreq.NumIid = rsp.Items[0].NumIid;
                                ItemSellerGetResponse childrsp = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(childreq, TaobaoSetting.UNION_MALL_NAME);
                                if (childrsp.IsError)
                                {
                                    Log("Taobao GetSearchItem error msg:" + childrsp.ErrMsg + "; error code: " + childrsp.ErrCode, "F");
                                    if (childrsp.SubErrMsg != null && errmsg.Contains(childrsp.SubErrMsg) == false)
                                        errmsg = errmsg + childrsp.SubErrMsg + " ";
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder errinfo = new StringBuilder();
                                        errinfo.AppendLine("<span>淘宝 运行GetSearchItem方法时出错:");
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("出错信息:" + childrsp.SubErrMsg);
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("详细参数: ");
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("商品OuterId= " + req.OuterId);
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("其他参数: " + req.Fields);
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("操作人:" + Environment.UserName);
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("操作机号:" + Environment.MachineName);
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                                              Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                                              Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行GetSearchItem方法时出错", errinfo.ToString());
                                    }
                                    getSearchItem = null;
                                }
                                else
                                {
                                    // On success the result is a new list holding just this one
                                    // detailed item.
                                    Top.Api.Domain.Item childItem = childrsp.Item;
                                    getSearchItem = new List<Top.Api.Domain.Item>();
                                    getSearchItem.Add(childItem);
                                }
                            }
                            else
                            {
                                // No match for the outer id gives null, which leads to stage 3.
                                getSearchItem = null;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from the search or the detail fetch is added to errmsg
                        // once. No log line is written on this path.
                        if (errmsg.Contains(ex.Message) == false)
                            errmsg = errmsg + ex.Message.ToString() + " ";
                        // A null-reference exception, recognised by its message text as the
                        // runtime reports it in Chinese, triggers one plain retry of the search.
                        // Any other exception goes on to stage 3.
                        if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                        {
                            // This retry sits outside any try, so a second exception leaves
                            // GetSearchItem. On success it returns every matched item as given by
                            // the search, without the detail fetch.
                            ItemsCustomGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemsCustomGetExecute(req, TaobaoSetting.UNION_MALL_NAME, "", "", "", "");
                            if (rsp.IsError)
                            {
                                Log("Taobao GetSearchItem error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                                if (rsp.SubErrMsg != null && errmsg.Contains(rsp.SubErrMsg) == false)
                                    errmsg = errmsg + rsp.SubErrMsg + " ";
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder errinfo = new StringBuilder();
                                    errinfo.AppendLine("<span>淘宝 运行GetSearchItem方法时出错:");
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("出错信息:" + rsp.SubErrMsg);
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("详细参数: ");
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("商品OuterId= " + req.OuterId);
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("其他参数: " + req.Fields);
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("操作人:" + Environment.UserName);
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("操作机号:" + Environment.MachineName);
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                                            Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                                            Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行GetSearchItem方法时出错", errinfo.ToString());
                                }
                                // A failed retry falls through to stage 3, just like any other
                                // stage 2 failure.
                                getSearchItem = null;
                            }
                            else
                                getSearchItem = rsp.Items;
                        }
                        else
                        {
                            // Exceptions other than the null-reference one set the list to null
                            // and go on to stage 3.
                            getSearchItem = null;
                        }
                    }
                    // Stage 3: used only when stage 2 produced null. It relies on a single mall id
                    // that UMProductBLL maps to this mall and style.
                    if (getSearchItem == null)
                    {
                        string mallid = UMProductBLL.Instance.LoadMallStyleID(TaobaoSetting.UNION_MALL_ID, styleID);
                        // A null or empty mapping means there is no third source, and the null
                        // list is returned.
                        if (!string.IsNullOrEmpty(mallid))
                        {
                            ItemSellerGetRequest childreq = new ItemSellerGetRequest();
                            childreq.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station";
                            // long.Parse runs before the try, so a non-numeric stored id throws
                            // out of the method.
                            childreq.NumIid = long.Parse(mallid);

                            try
                            {
                                // Fetches the mapped item with a field list that stops at
                                // one_station, without the description module fields.
                                ItemSellerGetResponse childrsp = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(childreq, TaobaoSetting.UNION_MALL_NAME);
                                if (childrsp.IsError)
                                {
                                    // Error response: logged, added to errmsg once, and optionally
                                    // mailed. The list stays null in every case, so the caller
                                    // gets null.
                                    Log("Taobao GetSearchItem error msg:" + childrsp.ErrMsg + "; error code: " + childrsp.ErrCode, "F");
                                    if (childrsp.SubErrMsg != null && errmsg.Contains(childrsp.SubErrMsg) == false)
                                        errmsg = errmsg + childrsp.SubErrMsg + " ";
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder errinfo = new StringBuilder();
                                        errinfo.AppendLine("<span>淘宝 运行ItemSellerGetResponse时出错:");
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("出错信息:" + childrsp.SubErrMsg);
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("详细参数: ");
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("商品Sku= " + styleID);
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("商品IID= " + childreq.NumIid);
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("其他参数: " + childreq.Fields);
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("操作人:" + Environment.UserName);
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("操作机号:" + Environment.MachineName);
                                        errinfo.AppendLine("</br>");
                                        errinfo.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                                            Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                                            Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemSellerGetResponse时出错", errinfo.ToString());
                                        getSearchItem = null;
                                    }
                                }
                                else
                                {
                                    // On success the result is a one-item list with the fetched
                                    // record.
                                    Top.Api.Domain.Item childItem = childrsp.Item;
                                    getSearchItem = new List<Top.Api.Domain.Item>();
                                    getSearchItem.Add(childItem);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Exception path for stage 3: the message is added to errmsg once
                                // and optionally mailed, and null is returned.
                                if (errmsg.Contains(ex.Message) == false)
                                    errmsg = errmsg + ex.Message.ToString() + " ";
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder errinfo = new StringBuilder();
                                    errinfo.AppendLine("<span>淘宝 运行ItemSellerGetResponse时出错:");
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("出错信息:" + ex.Message);
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("详细参数: ");
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("商品Sku= " + styleID);
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("商品IID= " + childreq.NumIid);
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("其他参数: " + childreq.Fields);
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("操作人:" + Environment.UserName);
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("操作机号:" + Environment.MachineName);
                                    errinfo.AppendLine("</br>");
                                    errinfo.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                                        Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemSellerGetResponse时出错", errinfo.ToString());
                                }
                                getSearchItem = null;
                            }
                        }
                    }
                    // Returns whatever stage 2 or 3 left, a list or null. itemonsale and
                    // iteminstock treat null and empty alike.
                    return getSearchItem;
                }
                else
                {
                    // An empty style after the cut gives null without any remote call.
                    getSearchItem = null;
                    return getSearchItem;
                }
            }
            else
                return getSearchItem;
        }

        /// <summary>
        /// 更新在售商品的运费方式为全包邮
        /// </summary>
        public string UpdateOnSaleFreeShipping(ref string errmsg)
        {
            // Result text: a fixed success message, or the message of an exception raised outside
            // the per-item loop.
            string msg = string.Empty;
            try
            {
                // GetOnSaleItems must return a list. A null list would make Count throw, and the
                // outer catch would return that exception's message.
                List<Top.Api.Domain.Item> items = GetOnSaleItems(ref errmsg);
                if (items.Count > 0)
                {

                    foreach (Top.Api.Domain.Item item in items)
                    {
                        try
                        {
                            // A fresh one-entry dictionary is built for each item, setting
                            // freight_payer to "2".
                            Dictionary<string, object> updateItemDict = new Dictionary<string, object>();
                            updateItemDict.Add("freight_payer", "2");

                            // The item is addressed by its OuterId. Failures reported by
                            // TmallItemUpdateHalf go into Errmsg, not into this method's errmsg
                            // parameter.
                            TmallItemUpdateHalf(item.OuterId, updateItemDict, ref Errmsg);
                        }
                        catch (Exception ex)
                        {
                            // A failure on one item is logged with its OuterId in front, and the
                            // loop goes on to the rest.
                            Log(item.OuterId + ex.Message, "F");
                        }
                    }
                }
                // The success text is set once the loop ends, even if some items failed in their
                // own catch, and also when there were no on-sale items.
                msg = "全场免运费更新成功";
            }
            catch (Exception e)
            {
                // An outer failure is returned as the result string instead of being thrown to the
                // caller.
                msg = e.Message;
            }
            return msg;
        }
    }
}
