/*
 * Reads seller items from the Taobao Open Platform for one mall, and deletes and uploads item main
 * images and per-colour property images. Every remote call has the same shape: build a request and
 * execute it. On an error response it logs through Log, appends the sub-error to the shared ref
 * errmsg unless that text is already there, and mails an HTML summary through ErrSendMail when the
 * appSettings key SendEmailStat is "Y". Some calls use TaobaoClient.Instance.SyncClient keyed by
 * the mall name; others use TaobaoAPI.Instance.TopClient with a session read by
 * TaobaoSetting.GetSessoinBySQL. The bulk entry points first list on-sale items, then warehouse
 * items, enriching each list with a per-item SKU lookup, and then run an image update per item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Configuration;
using Top.Api.Util;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Domain;
using System.Drawing;
using System.Drawing.Imaging;
using UnionMallEntity;
using UnionMallBll;
using UnionMallSync.tmallsync;
using ImageEit;

using ImageItem = UnionMallSync.tmallsync.ImageItem;
namespace UnionMallSync.MIBERA
{
    public partial class MIBERAProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Fetches one item by its numeric id through the sync client under the mall name. Returns
        /// rsp.Item on success. When the API answers with an error it returns the empty Item built
        /// at the start, and when the call throws it returns null, so a caller must check for both
        /// cases. Messages are appended to errmsg and never replace what earlier calls left there.
        /// </summary>
        public Item GetItem(long IID, ref string errmsg)
        {
            ItemSellerGetRequest req = new ItemSellerGetRequest();
            // A field left out of this list comes back unset on the returned Item.
            req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,props_name,input_pids,input_str";
            req.NumIid = IID;
            Item item = new Item();
            try
            {
                ItemSellerGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(req, MIBERASetting.UNION_MALL_NAME);
                if (rsp.IsError)
                {
                    Log("Taobao GetItem error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    // The sub-error is added only when present and not already inside errmsg, with
                    // a trailing space as separator. For example, with errmsg "timeout " and
                    // SubErrMsg "timeout" nothing is added, so repeated failures in a batch do not
                    // fill the string with duplicates.
                    if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                    // Mail goes out only when the appSettings value equals "Y" exactly; a missing
                    // key yields null and so no mail.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sbEmail = new StringBuilder();
                        sbEmail.AppendLine("<span>MIBERA 运行GetItem方法时出错:");
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("出错信息:" + rsp.SubErrMsg);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("详细参数: ");
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("商品IID= " + req.NumIid);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("其他参数: " + req.Fields);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("操作人:" + Environment.UserName);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("操作机号:" + Environment.MachineName);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("</span>");
                        // The three recipient lists come from GetEmailRole for this mall with the
                        // keys "F", "T" and "C". They are passed to ErrSendMail in that order,
                        // ahead of the subject and the HTML body.
                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行GetItem方法时出错", sbEmail.ToString());
                    }
                }
                else item = rsp.Item;
            }
            catch (Exception ex)
            {
                // Here the exception message is recorded rather than a sub-error, and unlike the
                // error-response branch nothing is written through Log.
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sbEmail = new StringBuilder();
                    sbEmail.AppendLine("<span>MIBERA 运行GetItem方法时出错:");
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("出错信息:" + ex.Message);
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("详细参数: ");
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("商品IID= " + req.NumIid);
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("其他参数: " + req.Fields);
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("操作人:" + Environment.UserName);
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("操作机号:" + Environment.MachineName);
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行GetItem方法时出错", sbEmail.ToString());
                }
                // Null here tells a caller that the request never completed, as distinct from the
                // empty Item left by an error response.
                item = null;
            }
            return item;
        }

        /// <summary>
        /// Deletes one picture of an item. When the client throws a null-reference exception, the
        /// delete is tried once more.
        /// </summary>
        private void ItemImageDel(long iid, long id, ref string errmsg)
        {
            ItemImgDeleteRequest req = new ItemImgDeleteRequest();
            req.Id = id;
            req.NumIid = iid;
            try
            {
                // This delete goes through the TOP client with a session fetched for the mall id
                // on every call, not through the sync client keyed by mall name.
                ItemImgDeleteResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));
                if (rsp.IsError)
                {
                    Log("Taobao ItemImageDel error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg == null ? string.Empty : rsp.SubErrMsg + " ";
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sbEmail = new StringBuilder();
                        sbEmail.AppendLine("<span>MIBERA 调用ItemImageDel方法时出错:");
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("出错信息:" + (rsp.SubErrMsg == null ? string.Empty : rsp.SubErrMsg));
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("详细参数: ");
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("商品Iid= " + req.NumIid);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("商品Id= " + req.Id);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("操作人: " + Environment.UserName);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("操作机号: " + Environment.MachineName);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 调用ItemImageDel方法时出错", sbEmail.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is recorded before the retry check, so even a retry that succeeds
                // leaves the first failure in errmsg.
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                // Only an exception whose message is the framework's Chinese null-reference text
                // triggers a second attempt, the same request sent once more through the TOP client
                // with a session read from the database. Any other exception is only recorded in
                // errmsg.
                if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                {
                    // An exception thrown by this retry is only added to errmsg.
                    try
                    {
                    ItemImgDeleteResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));
                    // The retry's error response is handled like the first attempt's, so a second
                    // failure adds its sub-error only if that text differs from what errmsg
                    // already holds.
                    if (response.IsError)
                    {
                        Log("Taobao ItemImageDel error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                        if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg += response.SubErrMsg == null ? string.Empty : response.SubErrMsg + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sbEmail = new StringBuilder();
                            sbEmail.AppendLine("<span>MIBERA 调用ItemImageDel方法时出错:");
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("出错信息:" + (response.SubErrMsg == null ? string.Empty : response.SubErrMsg));
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("详细参数: ");
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("商品Iid= " + req.NumIid);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("商品Id= " + req.Id);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("操作人: " + Environment.UserName);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("操作机号: " + Environment.MachineName);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 调用ItemImageDel方法时出错", sbEmail.ToString());
                        }
                    }
                    }
                    catch (Exception retryEx)
                    {
                        if (!errmsg.Contains(retryEx.Message)) errmsg += retryEx.Message + " ";
                    }
                }
            }

        }

        /// <summary>
        /// Uploads one local picture of a style and colour as an item image at position sort, and
        /// returns the local path it looked for. The path is returned whether or not the file
        /// existed, the upload succeeded or the API reported an error. Only an exception thrown by
        /// GetPhotoPath itself leaves the empty string. Callers therefore learn about failures from
        /// errmsg, not from the return value.
        /// </summary>
        public string ItemImangeUpload(long IID, string styleID, string colrID, int sort, ref string errmsg, bool split = false)
        {
            string newFileName = string.Empty;
            try
            {
                ItemImgUploadRequest req = new ItemImgUploadRequest();
                req.NumIid = IID;
                newFileName = TaobaoProduct.GetPhotoPath(MIBERASetting.UNION_MALL_ID, styleID, colrID, sort, split, "");
                // When no file exists at this path the method does nothing more: no upload, log,
                // errmsg entry or mail.
                if (File.Exists(newFileName))
                {
                    ImageItem img = new ImageItem();
                    FileInfo fileInfo = new FileInfo(newFileName);
                    FileItem fi = new FileItem(fileInfo);
                    req.Image = fi;
                    img.FileName = fileInfo.Name;
                    // The image URL is the HTTP form of the local path with the current tick count
                    // appended as a query value, so each upload carries a distinct URL even when
                    // the file name repeats. For example, a converted path ending in A1.jpg
                    // becomes A1.jpg?t= followed by DateTime.Now.Ticks.
                    img.ImageUrl = ConvertUrl(newFileName) + "?t=" + System.DateTime.Now.Ticks.ToString();
                    // Position 1 marks the main image; every other sort value uploads a non-main
                    // image at that position.
                    if (sort == 1)
                        req.IsMajor = true;
                    else
                        req.IsMajor = false;
                    req.Position = (long)sort;
                    // The sync client receives the request's values and the ImageItem separately,
                    // so NumIid, Position and IsMajor must all be set before this line or .Value
                    // throws.
                    ItemImgUploadResponse rsp = TaobaoClient.Instance.SyncClient.ItemImgUploadExecute2(req.NumIid.Value, img, req.Position.Value, req.IsMajor.Value, MIBERASetting.UNION_MALL_NAME);
                    if (rsp.IsError)
                    {
                        Log("Taobao ItemImangeUpload error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sbEmail = new StringBuilder();
                            sbEmail.AppendLine("<span>MIBERA 运行ItemImangeUpload方法时出错:");
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("出错信息:" + rsp.SubErrMsg);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("详细参数: ");
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("商品Sku= " + styleID);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("商品IID= " + req.NumIid);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("操作人:" + Environment.UserName);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("操作机号:" + Environment.MachineName);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemImangeUpload方法时出错", sbEmail.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                // The style id is prefixed directly to the message with no separator.
                Log(styleID + ex.Message, "F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sbEmail = new StringBuilder();
                    sbEmail.AppendLine("<span>MIBERA 运行ItemImangeUpload方法时出错:");
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("出错信息:" + ex.Message);
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("详细参数: ");
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("商品Sku= " + styleID);
                    sbEmail.AppendLine("</br>");
                    // The catch reads the IID parameter because req is declared inside the try and
                    // is out of scope here.
                    sbEmail.AppendLine("商品IID= " + IID);
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("操作人:" + Environment.UserName);
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("操作机号:" + Environment.MachineName);
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemImangeUpload方法时出错", sbEmail.ToString());
                }
            }
            return newFileName;
        }

        /// <summary>
        /// Maps a path on the photo server's UNC share to the matching HTTP image URL. The share
        /// prefix is swapped for the image host first, and only then are the remaining backslashes
        /// turned into slashes; in the reverse order the prefix would already be slashes and could
        /// not match. For example, a share path ending in MIBERA\a\1.jpg becomes the host followed
        /// by MIBERA/a/1.jpg. The match is case-sensitive, a path outside the share keeps its start
        /// and only has its backslashes changed, and a null path throws.
        /// </summary>
        public string ConvertUrl(string path)
        {
            string rs = path;
            rs = path.Replace("\\\\photoserver.example\\", "http://images.shop.example/").Replace("\\", "/");
            return rs;
        }

        //更新所有在售和仓库中商品的主图
        private void ItemImageUpdate(ref string errmsg)
        {
            // On-sale items are handled before warehouse items. Each list is fetched in full
            // before any update, and each item's numeric id is passed to ItemImageUpdateByProp.
            List<Item> itemOnSales = GetOnSaleItems(ref errmsg);
            foreach (Item item in itemOnSales)
            {
                ItemImageUpdateByProp(item.NumIid, ref errmsg);
            }
            List<Item> itemInventory = GetInventoryItems(ref errmsg);
            foreach (Item item in itemInventory)
            {
                ItemImageUpdateByProp(item.NumIid, ref errmsg);
            }
        }

        /// <summary>
        /// Collects the seller's on-sale items page by page, then attaches SKUs to each one with a
        /// separate request per item. Pages 1 to 9 are always requested, 200 items per page, newest
        /// listing first, so at most 1800 items are gathered. The loop does not stop early when a
        /// page comes back short, and items beyond the ninth page are never reached. A failing page
        /// is recorded and skipped, so the result can have gaps while later pages still load.
        /// </summary>
        public List<Item> GetOnSaleItems(ref string errmsg)
        {
            ItemsOnsaleGetRequest req = new ItemsOnsaleGetRequest();
            List<Item> itemlist = new List<Item>();
            for (int i = 1; i < 10; i++)
            {
                // The request object is reused across pages; only PageNo changes between
                // iterations, and the other assignments repeat the same values.
                req.Fields = "approve_status,iid,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru,list_time,price,has_discount,has_invoice,has_warranty,has_showcase,modified,delist_time,postage_id,seller_cids,outer_id,input_pids,input_str,props_name,skus";
                req.PageSize = 200;
                req.PageNo = i;
                req.OrderBy = "list_time:desc";
                try
                {
                    List<Item> items = new List<Item>();
                    ItemsOnsaleGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemsOnsaleGetExecute2(req, MIBERASetting.UNION_MALL_NAME);
                    if (rsp.IsError)
                    {
                        Log("Taobao GetOnSaleItems error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        // The duplicate check here uses the sub-error, falling back to the main
                        // error text, and includes its trailing space. With SubErrMsg null and
                        // ErrMsg "Invalid session", the text "Invalid session " is added once, and
                        // later identical page failures add nothing.
                        if (!errmsg.Contains((rsp.SubErrMsg ?? rsp.ErrMsg) + " ")) errmsg += (rsp.SubErrMsg ?? rsp.ErrMsg) + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sbEmail = new StringBuilder();
                            sbEmail.AppendLine("<span>MIBERA 运行ItemsOnsaleGetResponse时出错:");
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("出错信息:" + rsp.SubErrMsg);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("error code: " + rsp.ErrCode);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("详细参数: ");
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine(req.Fields);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("操作人: " + Environment.UserName);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("操作机号: " + Environment.MachineName);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemsOnsaleGetResponse方法时出错", sbEmail.ToString());
                        }
                    }
                    else
                    {
                        items = rsp.Items;
                        if (itemlist == null)
                            itemlist = items;
                        else
                            itemlist.AddRange(items);
                    }
                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                    Log(ex.Message, "F");
                }
            }
            // The SKU pass makes one ItemSkusGet call per collected item, so 1800 items mean 1800
            // further calls. It sits outside any try, so an exception here ends the method and the
            // caller gets the exception instead of the list. An error response just leaves that
            // item's Skus as the list call returned them.
            foreach (Item item in itemlist)
            {
                ItemSkusGetRequest reqSku = new ItemSkusGetRequest();
                reqSku.Fields = "sku_id,outer_id,num_iid,properties,status";
                reqSku.NumIids = item.NumIid.ToString();
                ItemSkusGetResponse rspSku = TaobaoClient.Instance.SyncClient.ItemSkusGetExecute2(reqSku, MIBERASetting.UNION_MALL_NAME);
                if (!rspSku.IsError)
                {
                    item.Skus = rspSku.Skus;
                }
            }
            return itemlist;
        }

        /// <summary>
        /// Pages through warehouse items like GetOnSaleItems: nine fixed pages of 200, newest
        /// listing first, each failing page recorded and skipped. The field list here does not ask
        /// for skus, so an item's Skus is only what the per-item lookup below sets, and it stays
        /// unset when that lookup returns an error.
        /// </summary>
        public List<Item> GetInventoryItems(ref string errmsg)
        {
            ItemsInventoryGetRequest req = new ItemsInventoryGetRequest();
            List<Item> itemlist = new List<Item>();
            for (int i = 1; i < 10; i++)
            {
                req.Fields = "approve_status,iid,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru,list_time,price,has_discount,has_invoice,has_warranty,has_showcase,modified,delist_time,postage_id,seller_cids,outer_id,props_name,input_pids,input_str";
                req.PageSize = 200;
                req.PageNo = i;
                req.OrderBy = "list_time:desc";
                try
                {
                    List<Item> items = new List<Item>();
                    ItemsInventoryGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemsInventoryGetExecute2(req, MIBERASetting.UNION_MALL_NAME);
                    if (rsp.IsError)
                    {
                        Log("Taobao GetInventoryItems error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        // Unlike the on-sale listing, only a non-null sub-error is recorded. An
                        // error response whose SubErrMsg is null leaves errmsg unchanged and shows
                        // up only in the log.
                        if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sbEmail = new StringBuilder();
                            sbEmail.AppendLine("<span>MIBERA 运行ItemsInventoryGetResponse时出错:");
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("出错信息:" + rsp.SubErrMsg);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("详细参数: ");
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine(req.Fields);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("操作人: " + Environment.UserName);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("操作机号: " + Environment.MachineName);
                            sbEmail.AppendLine("</br>");
                            sbEmail.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemsInventoryGetResponse方法时出错", sbEmail.ToString());
                        }
                    }
                    else
                    {
                        items = rsp.Items;
                        if (itemlist == null)
                            itemlist = items;
                        else
                            itemlist.AddRange(items);
                    }
                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                    Log(ex.Message, "F");
                }
            }
            // SKUs are fetched here through the TOP client with a session read from the database
            // for every item, rather than through the sync client. This loop is also outside any
            // try, so one thrown call aborts the whole method.
            foreach (Item item in itemlist)
            {
                ItemSkusGetRequest reqSku = new ItemSkusGetRequest();
                reqSku.Fields = "sku_id,outer_id,num_iid,properties,status";
                reqSku.NumIids = item.NumIid.ToString();
                ItemSkusGetResponse rspSku = TaobaoAPI.Instance.TopClient.Execute(reqSku, TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));
                if (!rspSku.IsError)
                {
                    item.Skus = rspSku.Skus;
                }
            }
            return itemlist;
        }

        //更新所有在售和仓库中商品的Sku图
        private void SkuImageUpdate(ref string errmsg)
        {
            // Each listed item is passed on by its outer id, not its numeric id, and
            // SkuImageUpdate(string) searches for matching items again by that id. An outer id
            // shared by several listed items is therefore processed once per listed item.
            List<Item> itemOnSales = GetOnSaleItems(ref errmsg);
            foreach (Item item in itemOnSales)
            {
                SkuImageUpdate(item.OuterId, ref errmsg);
            }
            List<Item> itemInventory = GetInventoryItems(ref errmsg);
            foreach (Item item in itemInventory)
            {
                SkuImageUpdate(item.OuterId, ref errmsg);
            }
        }

        /// <summary>
        /// Replaces the colour property images of every item that GetSearchItem returns for this
        /// style. For each item it first deletes all existing property images, then works out the
        /// colour values from the property alias or the SKU names. It resolves which style to use
        /// through the split-style lookup and uploads one image per colour through SkuImageUpload.
        /// Deletion happens before any upload, so a failed upload leaves that colour without an
        /// image.
        /// </summary>
        public void SkuImageUpdate(string styleID, ref string errmsg)
        {
            List<Item> items = GetSearchItem(styleID, ref errmsg, true);
            foreach (Item item in items)
            {
                List<PropImg> PropImgs = item.PropImgs;
                if (PropImgs != null && PropImgs.Count > 0)
                {
                    // Each existing property image is removed by id. A failure is recorded for
                    // that image and does not stop the loop.
                    for (int j = 0; j < PropImgs.Count; j++)
                    {
                        SkuImageDel(item.NumIid, PropImgs[j].Id, ref errmsg);
                    }
                }
                string propertyAlias = "";
                // With no alias on the item, one is assembled from the SKUs' PropertiesName. This
                // branch requires item.Skus to be non-null; otherwise the loop throws, and nothing
                // here catches it.
                if (item.PropertyAlias == null || string.IsNullOrEmpty(item.PropertyAlias.Trim()))
                {
                    for (int i = 0; i < item.Skus.Count; i++)
                    {
                        string PropertiesName = item.Skus[i].PropertiesName;
                        string[] Properties = PropertiesName.Split(';');
                        foreach (string s in Properties)
                        {
                            // Only semicolon-separated segments containing 颜色 are used.
                            if (s.Contains("颜色"))
                            {
                                string[] sumItem = s.Split(':');
                                // A colour segment must have at least four colon parts; parts 0, 1
                                // and 3 are kept and part 2 is dropped. For example, "p1:v1:颜色:01
                                // Black" yields "p1:v1:01 Black;". That entry is added only if
                                // propertyAlias does not already contain it, so SKUs sharing a
                                // colour produce one entry.
                                if (sumItem.Length > 3)
                                {
                                    string item_str = sumItem[0] + ":" + sumItem[1] + ":" + sumItem[3] + ";";
                                    if (!propertyAlias.Contains(item_str))
                                        propertyAlias += item_str;
                                }
                            }
                        }
                    }
                }
                else
                {
                    propertyAlias = item.PropertyAlias;
                }
                // Whether read from the item or built above, the alias is split into pid:vid:name
                // entries on semicolons. A trailing semicolon yields an empty last entry, which
                // the IsNullOrEmpty check skips.
                string[] rs = propertyAlias.Split(';');

                List<IDS> ids = new List<IDS>();

                for (int i = 0; i < rs.Length; i++)
                {
                    string[] ids_array = rs[i].Split(':');
                    if (!string.IsNullOrEmpty(rs[i]))
                    {
                        // An entry is used only when its third part contains a space, and the
                        // first two characters of that part become the colour id. For example,
                        // "p1:v1:01 Black" gives ColrPID "p1", ColrVID "v1" and ColrID "01". A
                        // non-empty entry with fewer than three parts makes ids_array[2] throw,
                        // and a third part shorter than two characters makes Substring throw.
                        if (ids_array[2].Contains(" "))
                        {
                            IDS id = new IDS();
                            id.ColrPID = ids_array[0];
                            id.ColrVID = ids_array[1];
                            id.ColrID = ids_array[2].Substring(0, 2);
                            ids.Add(id);

                        }
                    }
                }
                string sourceStyle = string.Empty;
                string sourceColr = string.Empty;
                string fakeStyle = string.Empty;
                string fakeColr = string.Empty;
                // A non-null dictionary marks the style as split, and its sourcestyle and
                // fakestyle entries are read. The fakestyle entry must be present, since a null
                // would make Trim throw. Without a dictionary the style id itself is the source
                // style.
                IDictionary dic = UMProductBLL.Instance.GetSplitStyleProperty(MIBERASetting.UNION_MALL_ID, styleID);
                if (dic != null)
                {
                    sourceColr = styleID;
                    sourceStyle = (string)dic["sourcestyle"];
                    fakeStyle = ((string)dic["fakestyle"]).Trim();
                }
                else
                {
                    sourceStyle = styleID;
                }
                // The style passed on is fakestyle when it is non-empty, otherwise sourcestyle. An
                // unsplit style therefore uploads under its own id, and a split style with a blank
                // fakestyle falls back to its sourcestyle.
                fakeColr = String.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle;
                foreach (IDS sku in ids)
                {
                    // Each colour is uploaded for this item with its two-character colour id and
                    // its pid and vid joined by a colon, for example "p1:v1".
                    SkuImageUpload(item.NumIid, fakeColr, sku.ColrID, sku.ColrPID + ":" + sku.ColrVID, ref errmsg);
                }
            }
        }

        /// <summary>
        /// Deletes one property image of an item through the sync client keyed by mall name. Error
        /// responses are logged, recorded in errmsg when a sub-error is present and new, and mailed
        /// when mail is on. An exception is not passed through Log; it is mailed first, when mail
        /// is on, and then added to errmsg.
        /// </summary>
        private void SkuImageDel(long IID, long ID, ref string errmsg)
        {
            ItemPropimgDeleteRequest req = new ItemPropimgDeleteRequest();
            req.NumIid = IID;
            req.Id = ID;
            try
            {
                ItemPropimgDeleteResponse rsp = TaobaoClient.Instance.SyncClient.ItemPropimgDeleteExecute2(req, MIBERASetting.UNION_MALL_NAME);
                if (rsp.IsError)
                {
                    Log("Taobao SkuImageDel error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sbEmail = new StringBuilder();
                        sbEmail.AppendLine("<span>MIBERA 运行ItemPropimgDeleteResponse时出错:");
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("出错信息:" + rsp.SubErrMsg);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("详细参数: ");
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("商品IID= " + req.NumIid);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("商品Id= " + req.Id);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("操作人:" + Environment.UserName);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("操作机号:" + Environment.MachineName);
                        sbEmail.AppendLine("</br>");
                        sbEmail.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemPropimgDeleteResponse时出错", sbEmail.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sbEmail = new StringBuilder();
                    sbEmail.AppendLine("<span>MIBERA 运行ItemPropimgDeleteResponse时出错:");
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("出错信息:" + ex.Message);
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("详细参数: ");
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("商品IID= " + req.NumIid);
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("商品Id= " + req.Id);
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("操作人:" + Environment.UserName);
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("操作机号:" + Environment.MachineName);
                    sbEmail.AppendLine("</br>");
                    sbEmail.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemPropimgDeleteResponse时出错", sbEmail.ToString());
                }
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
            }
        }
    }
}
