/*
 * Reads and rewrites product listings through the TOP API: it fetches single items, deletes and
 * uploads item images, pages through on-sale and inventory listings, and rebuilds the colour
 * property images of SKUs. Every public and private method takes the same `ref string errmsg` and
 * appends to it. Each appended message is checked with `Contains` first, so a repeated failure is
 * recorded once. Failures are also logged with level "F". When the `SendEmailStat` app setting is
 * "Y", an HTML mail body is built and sent to recipients looked up by role codes F, T and C. Two
 * clients are used: `TaobaoClient.Instance.SyncClient` with the mall name, and
 * `TaobaoAPI.Instance.TopClient` with the session key. The SKU image path calls `GetSearchItem`,
 * deletes each existing property image, derives colour ids, maps the style through the split-style
 * table and uploads one image per colour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Top.Api.Domain;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;
using System.IO;
using System.Configuration;
using System.Net.Mail;
using UnionMallSync.tmallsync;
using UnionMallEntity;
using UnionMallBll;

using ImageItem = UnionMallSync.tmallsync.ImageItem;
namespace UnionMallSync.TORSALIA
{
    public partial class TBULProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Fetches one listing by its numeric id. There are three outcomes the caller must tell
        /// apart. On success it returns `rsp.Item`. When the API reports an error it returns an
        /// empty `Item` whose fields are all unset. When an exception is thrown it returns null. In
        /// every failure case `errmsg` carries the reason.
        /// </summary>
        public Item GetItem(long IID, ref string errmsg)
        {
            ItemSellerGetRequest req = new ItemSellerGetRequest();
            // Only the fields named here are filled in the returned `Item`. A field left out of
            // this list stays at its default, even if callers read it later.
            req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,props_name,input_pids,input_str";
            req.NumIid = IID;
            // The placeholder is returned unchanged on the API-error path. A non-null result
            // therefore does not by itself mean the fetch succeeded.
            Item ret = new Item();
            try
            {
                ItemSellerGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(req, TBULSetting.UNION_MALL_NAME);
                if (rsp.IsError)
                {
                    Log("Taobao GetItem error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    // The null check matters because `string.Contains(null)` throws
                    // `ArgumentNullException`. For example, with `errmsg` set to "" and a
                    // sub-message "X", `errmsg` becomes "X ". A second identical failure leaves it
                    // as it is.
                    if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                    // The mail is sent only when the setting is exactly "Y", and the match is
                    // case-sensitive. A missing key gives null, so nothing is sent.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder body = new StringBuilder();
                        body.AppendLine("<span>TBUL 运行GetItem方法时出错:");
                        body.AppendLine("</br>");
                        body.AppendLine("出错信息:" + rsp.SubErrMsg);
                        body.AppendLine("</br>");
                        body.AppendLine("详细参数: ");
                        body.AppendLine("</br>");
                        body.AppendLine("商品IID= "+ req.NumIid);
                        body.AppendLine("</br>");
                        body.AppendLine("其他参数: "+ req.Fields);
                        body.AppendLine("</br>");
                        body.AppendLine("操作人:" + Environment.UserName);
                        body.AppendLine("</br>");
                        body.AppendLine("操作机号:" + Environment.MachineName);
                        body.AppendLine("</br>");
                        body.AppendLine("</span>");
                        // The three recipient arguments come from `GetEmailRole` with the role
                        // codes "F", "T" and "C", in that order, all for the same mall id.
                        ErrSendMail(Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"F"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"T"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"C"), "TBUL 运行GetItem方法时出错", body.ToString());
                    }
                }
                else ret = rsp.Item;
            }
            catch (Exception ex)
            {
                // On the exception path the message is recorded, but `Log` is not called here,
                // unlike the error-response branch above.
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder body = new StringBuilder();
                    body.AppendLine("<span>TBUL 运行GetItem方法时出错:");
                    body.AppendLine("</br>");
                    body.AppendLine("出错信息:" + ex.Message);
                    body.AppendLine("</br>");
                    body.AppendLine("详细参数: ");
                    body.AppendLine("</br>");
                    body.AppendLine("商品IID= " + req.NumIid);
                    body.AppendLine("</br>");
                    body.AppendLine("其他参数: "+ req.Fields);
                    body.AppendLine("</br>");
                    body.AppendLine("操作人:" + Environment.UserName);
                    body.AppendLine("</br>");
                    body.AppendLine("操作机号:" + Environment.MachineName);
                    body.AppendLine("</br>");
                    body.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"F"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"T"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"C"), "TBUL 运行GetItem方法时出错", body.ToString());
                }
                // Null marks the exception case, as distinct from the empty `Item` returned when
                // the API reports an error.
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Deletes one item image from a listing. It has one retry path through the TOP client.
        /// </summary>
        private void ItemImageDel(long iid, long id, ref string errmsg)
        {
            ItemImgDeleteRequest req = new ItemImgDeleteRequest();
            req.Id = id;
            req.NumIid = iid;

            try
            {
                // This call goes through `TopClient` with `TOP_SESSION`, not through `SyncClient`
                // with the mall name as the other calls in `GetItem` do.
                ItemImgDeleteResponse rsp = TaobaoAPI.Instance.TopClient.Execute<ItemImgDeleteResponse>(req,TBULSetting.TOP_SESSION);

                if (rsp.IsError)
                {
                    Log("Taobao ItemImageDel error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    if (!errmsg.Contains(rsp.SubErrMsg)) errmsg +=  (rsp.SubErrMsg==null?String.Empty:rsp.SubErrMsg + " ");
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder body = new StringBuilder();
                        body.AppendLine("<span>TBUL 调用ItemImageDel方法时出错:");
                        body.AppendLine("</br>");
                        body.AppendLine("出错信息:" + (rsp.SubErrMsg==null?String.Empty:rsp.SubErrMsg));
                        body.AppendLine("</br>");
                        body.AppendLine("详细参数: ");
                        body.AppendLine("</br>");
                        body.AppendLine("商品Iid= " + req.NumIid);
                        body.AppendLine("</br>");
                        body.AppendLine("商品Id= " + req.Id);
                        body.AppendLine("</br>");
                        body.AppendLine("操作人: " + Environment.UserName);
                        body.AppendLine("</br>");
                        body.AppendLine("操作机号: " + Environment.MachineName);
                        body.AppendLine("</br>");
                        body.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"F"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"T"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"C"), "TBUL 调用ItemImageDel方法时出错", body.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // The first exception's message is recorded before the retry test. If the retry
                // then succeeds, that message still stays in `errmsg`.
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";

                // Matches the message text of a .NET NullReferenceException under a
                // Chinese-language runtime. Only that exception triggers one retry, the same
                // request sent once more through the TOP client with the session key. Other
                // exceptions end here with only the error text kept.
                if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                {
                    // The retry runs inside the catch block and has no `try` of its own. An
                    // exception from this second call therefore leaves the method and reaches the
                    // caller.
                    ItemImgDeleteResponse rsp = TaobaoAPI.Instance.TopClient.Execute<ItemImgDeleteResponse>(req,TBULSetting.TOP_SESSION);
                    if (rsp.IsError)
                    {
                        Log("Taobao ItemImageDel error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        if (!errmsg.Contains(rsp.SubErrMsg)) errmsg +=(rsp.SubErrMsg == null ? string.Empty : rsp.SubErrMsg + " ");
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder body = new StringBuilder();
                            body.AppendLine("<span>TBUL 调用ItemImageDel方法时出错:");
                            body.AppendLine("</br>");
                            body.AppendLine("出错信息:" + (rsp.SubErrMsg == null ? string.Empty : rsp.SubErrMsg));
                            body.AppendLine("</br>");
                            body.AppendLine("详细参数: ");
                            body.AppendLine("</br>");
                            body.AppendLine("商品Iid= " + req.NumIid);
                            body.AppendLine("</br>");
                            body.AppendLine("商品Id= " + req.Id);
                            body.AppendLine("</br>");
                            body.AppendLine("操作人: " + Environment.UserName);
                            body.AppendLine("</br>");
                            body.AppendLine("操作机号: " + Environment.MachineName);
                            body.AppendLine("</br>");
                            body.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"F"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"T"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"C"), "TBUL 调用ItemImageDel方法时出错", body.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uploads one local photo as a listing image. The file path comes from
        /// `TaobaoProduct.GetPhotoPath`, using the mall id, style, colour, sort index and split
        /// flag. The path is returned whether or not anything was uploaded. A missing file, an API
        /// error or an exception after the path was built all still return it. If `GetPhotoPath`
        /// itself throws, the empty string is returned instead. Only `errmsg` shows whether the
        /// upload failed.
        /// </summary>
        public string ItemImangeUpload(long IID, string styleID, string colrID, int sort, ref string errmsg, bool split = false)
        {
            string picPath = string.Empty;
            try
            {
                string fileName = string.Empty;
                string fileType = string.Empty;
                string extraName = string.Empty;
                string temp = string.Empty;

                // The request object only holds values here. Its fields are passed one by one to
                // `ItemImgUploadExecute2` below, so setting other request properties would have no
                // effect on the call.
                ItemImgUploadRequest req = new ItemImgUploadRequest();
                req.NumIid = IID;

                picPath = TaobaoProduct.GetPhotoPath(TBULSetting.UNION_MALL_ID, styleID, colrID, sort, split, "");

                // A photo that does not exist on disk is skipped without a log entry or an
                // `errmsg` entry. The method then just returns the path it looked for.
                if (File.Exists(picPath))
                {
                    ImageItem ii = new ImageItem();
                    FileInfo fi = new FileInfo(picPath);
                    FileItem fileItem = new FileItem(fi);
                    req.Image = fileItem;

                    // The upload sends a web URL built from the file's path, not the file bytes.
                    // The file name is kept alongside it.
                    ii.ImageUrl = ConvertUrl(fileItem.GetFileName());
                    ii.FileName = fi.Name;

                    // The sort index decides both position and main-image status. For example,
                    // sort 1 gives position 1 with `IsMajor` true. Sort 3 gives position 3 with
                    // `IsMajor` false.
                    if (sort == 1) req.IsMajor = true;
                    else req.IsMajor = false;

                    req.Position = sort;

                    // The `.Value` reads cannot fail because `NumIid`, `Position` and `IsMajor`
                    // were all assigned just above.
                    ItemImgUploadResponse rsp = TaobaoClient.Instance.SyncClient.ItemImgUploadExecute2(req.NumIid.Value, ii, req.Position.Value, req.IsMajor.Value, TBULSetting.UNION_MALL_NAME);

                    if (rsp.IsError)
                    {
                        Log("Taobao ItemImangeUpload error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder body = new StringBuilder();
                            body.AppendLine("<span>TBUL 运行ItemImangeUpload方法时出错:");
                            body.AppendLine("</br>");
                            body.AppendLine("出错信息:" + rsp.SubErrMsg);
                            body.AppendLine("</br>");
                            body.AppendLine("详细参数: ");
                            body.AppendLine("</br>");
                            body.AppendLine("商品Sku= " + styleID);
                            body.AppendLine("</br>");
                            body.AppendLine("商品IID= " + req.NumIid);
                            body.AppendLine("</br>");
                            body.AppendLine("操作人:" + Environment.UserName);
                            body.AppendLine("</br>");
                            body.AppendLine("操作机号:" + Environment.MachineName);
                            body.AppendLine("</br>");
                            body.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"F"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"T"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"C"), "TBUL 运行ItemImangeUpload方法时出错", body.ToString());
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // The log line puts the style id directly in front of the exception text, with no
                // separator.
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                Log(styleID + ex.Message, "F");

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder body = new StringBuilder();
                    body.AppendLine("<span>TBUL 运行ItemImangeUpload方法时出错:");
                    body.AppendLine("</br>");
                    body.AppendLine("出错信息:" + ex.Message);
                    body.AppendLine("</br>");
                    body.AppendLine("详细参数: ");
                    body.AppendLine("</br>");
                    body.AppendLine("商品Sku= " + styleID);
                    body.AppendLine("</br>");
                    // This uses the `IID` parameter because `req` was declared inside the `try`
                    // block and is out of scope here.
                    body.AppendLine("商品IID= " + IID);
                    body.AppendLine("</br>");
                    body.AppendLine("操作人:" + Environment.UserName);
                    body.AppendLine("</br>");
                    body.AppendLine("操作机号:" + Environment.MachineName);
                    body.AppendLine("</br>");
                    body.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"F"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"T"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"C"), "TBUL 运行ItemImangeUpload方法时出错", body.ToString());
                }
            }
            return picPath;
        }

        /// <summary>
        /// Maps a file path on the image share to its web address. The share prefix is swapped for
        /// the web prefix, then every remaining backslash becomes a forward slash. For example, a
        /// path under the share ending in `style\1.jpg` becomes the web prefix followed by
        /// `style/1.jpg`. A path outside the share only has its slashes flipped. A null path throws
        /// `NullReferenceException`.
        /// </summary>
        public string ConvertUrl(string path)
        {
            string prefix = path;
            prefix = path.Replace("\\\\imagehost.example\\", "http://images.shop.example/").Replace("\\", "/");
            return prefix;
        }

        /// <summary>
        /// Calls `ItemImageUpdateByProp` for every on-sale listing and then for every inventory
        /// listing. Each pass threads the same `errmsg` through. An item returned by both lists is
        /// processed once per list.
        /// </summary>
        private void ItemImageUpdate(ref string errmsg)
        {
            List<Item> itemsOnSale = GetOnSaleItems(ref errmsg);
            foreach (Item item in itemsOnSale)
            {
                ItemImageUpdateByProp(item.NumIid, ref errmsg);
            }
            List<Item> itemsInventory = GetInventoryItems(ref errmsg);
            foreach (Item item in itemsInventory)
            {
                ItemImageUpdateByProp((long)item.NumIid, ref errmsg);
            }
        }

        /// <summary>
        /// Collects the on-sale listings page by page, then attaches SKUs to each one. A page that
        /// fails is skipped and the loop moves on to the next page. Items gathered so far are kept.
        /// The SKU lookups that follow have no `try`, so an exception there leaves the method. An
        /// API error on a SKU lookup just leaves that item's `Skus` as the listing call returned
        /// them.
        /// </summary>
        public List<Item> GetOnSaleItems(ref string errmsg)
        {
            ItemsOnsaleGetRequest req = new ItemsOnsaleGetRequest();
            List<Item> ret = new List<Item>();
            // Pages 1 through 9 of 200 items are requested, so at most 9 × 200 = 1800 listings are
            // collected. All nine pages are requested even after a page comes back short. The same
            // request object is reused, with only `PageNo` changing between iterations.
            for (int i = 1; i < 10; i++)
            {
                req.Fields = "approve_status,iid,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru,list_time,price,has_discount,has_invoice,has_warranty,has_showcase,modified,delist_time,postage_id,seller_cids,outer_id,input_pids,input_str,props_name,skus";
                req.PageSize = 200;
                req.PageNo = i;
                req.OrderBy = "list_time:desc";
                try
                {
                    List<Item> items = new List<Item>();
                    ItemsOnsaleGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemsOnsaleGetExecute2(req,TBULSetting.UNION_MALL_NAME);
                    if (rsp.IsError)
                    {
                        Log("Taobao GetOnSaleItems error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        // The reason used is the sub-message, or the main message when the
                        // sub-message is null. The duplicate check includes the trailing space, so
                        // "A " is not treated as already present just because "AB " is.
                        if (!errmsg.Contains((rsp.SubErrMsg ?? rsp.ErrMsg) + " ")) errmsg += (rsp.SubErrMsg ?? rsp.ErrMsg) + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder body = new StringBuilder();
                            body.AppendLine("<span>TBUL 运行ItemsOnsaleGetResponse时出错:");
                            body.AppendLine("</br>");
                            body.AppendLine("出错信息:" + rsp.SubErrMsg);
                            body.AppendLine("</br>");
                            // This is the only mail body in the file that includes the error code.
                            body.AppendLine("error code: " + rsp.ErrCode);
                            body.AppendLine("</br>");
                            body.AppendLine("详细参数: ");
                            body.AppendLine("</br>");
                            body.AppendLine(req.Fields);
                            body.AppendLine("</br>");
                            body.AppendLine("操作人: " + Environment.UserName);
                            body.AppendLine("</br>");
                            body.AppendLine("操作机号: " + Environment.MachineName);
                            body.AppendLine("</br>");
                            body.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"F"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"T"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"C"), "TBUL 运行ItemsOnsaleGetResponse方法时出错", body.ToString());
                        }
                    }
                    else
                    {
                        items = rsp.Items;
                        if (ret == null) ret = items;
                        else ret.AddRange(items);
                    }
                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                    Log(ex.Message, "F");
                }
            }
            // Fetches SKUs with one request per listing. For n listings that is n extra calls
            // after the paging. A successful response replaces the item's `Skus` outright.
            foreach (Item item in ret)
            {
                ItemSkusGetRequest req1 = new ItemSkusGetRequest();
                req1.Fields = "sku_id,outer_id,num_iid,properties,status";
                req1.NumIids = item.NumIid.ToString();
                ItemSkusGetResponse rsp1 = TaobaoClient.Instance.SyncClient.ItemSkusGetExecute2(req1, TBULSetting.UNION_MALL_NAME);
                if (!rsp1.IsError)
                {
                    item.Skus = rsp1.Skus;
                }

            }
              return ret;
        }

        /// <summary>
        /// Works the same way as `GetOnSaleItems`, but for inventory listings. There are nine pages
        /// of 200, failed pages are skipped, and SKUs are attached afterwards. The differences are
        /// a field list without `skus` and a SKU lookup made through `TopClient` with
        /// `TOP_SESSION`.
        /// </summary>
        public List<Item> GetInventoryItems(ref string errmsg)
        {
            ItemsInventoryGetRequest req = new ItemsInventoryGetRequest();
            List<Item> ret = new List<Item>();
            for (int i = 1; i < 10; i++)
            {
                req.Fields = "approve_status,iid,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru,list_time,price,has_discount,has_invoice,has_warranty,has_showcase,modified,delist_time,postage_id,seller_cids,outer_id,props_name,input_pids,input_str";
                req.PageSize = 200;
                req.PageNo = i;
                req.OrderBy = "list_time:desc";
                try
                {
                    List<Item> items = new List<Item>();
                    ItemsInventoryGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemsInventoryGetExecute2(req, TBULSetting.UNION_MALL_NAME);
                    if (rsp.IsError)
                    {
                        Log("Taobao GetInventoryItems error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        // Unlike the on-sale version, a null sub-message is not replaced by the
                        // main message. It adds nothing to `errmsg`.
                        if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder body = new StringBuilder();
                            body.AppendLine("<span>TBUL 运行ItemsInventoryGetResponse时出错:");
                            body.AppendLine("</br>");
                            body.AppendLine("出错信息:" + rsp.SubErrMsg);
                            body.AppendLine("</br>");
                            body.AppendLine("详细参数: ");
                            body.AppendLine("</br>");
                            body.AppendLine(req.Fields);
                            body.AppendLine("</br>");
                            body.AppendLine("操作人: " + Environment.UserName);
                            body.AppendLine("</br>");
                            body.AppendLine("操作机号: " + Environment.MachineName);
                            body.AppendLine("</br>");
                            body.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"F"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"T"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID,"C"), "TBUL 运行ItemsInventoryGetResponse方法时出错", body.ToString());
                        }
                    }
                    else
                    {
                        items = rsp.Items;
                        if (ret == null) ret = items;
                        else ret.AddRange(items);
                    }
                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                    Log(ex.Message, "F");
                }
            }
            foreach (Item item in ret)
            {
                ItemSkusGetRequest req1 = new ItemSkusGetRequest();
                req1.Fields = "sku_id,outer_id,num_iid,properties,status";
                req1.NumIids = item.NumIid.ToString();
                // The SKU call is outside any `try`, so an exception here ends the method and no
                // list is returned.
                ItemSkusGetResponse rsp1 = TaobaoAPI.Instance.TopClient.Execute<ItemSkusGetResponse>(req1, TBULSetting.TOP_SESSION);
                if (!rsp1.IsError)
                {
                    item.Skus = rsp1.Skus;
                }

            }
            return ret;
        }

        /// <summary>
        /// Runs the style-based SKU image rebuild for every on-sale listing and then for every
        /// inventory listing. Each listing's `OuterId` is used as the style id. Both listing calls
        /// re-fetch the full paged lists and their SKUs.
        /// </summary>
        private void SkuImageUpdate(ref string errmsg)
        {
            List<Item> itemsOnSale = GetOnSaleItems(ref errmsg);
            foreach (Item item in itemsOnSale)
            {
                SkuImageUpdate(item.OuterId, ref errmsg);
            }
            List<Item> itemsInventory = GetInventoryItems(ref errmsg);
            foreach (Item item in itemsInventory)
            {
                SkuImageUpdate(item.OuterId, ref errmsg);
            }
        }

        /// <summary>
        /// Rebuilds colour property images for every listing `GetSearchItem` returns for the style.
        /// It first deletes each existing property image. Next it gathers colour properties from
        /// the property alias, or from the SKU names when there is no alias. It then parses each
        /// one into a property id, a value id and a two-character colour id. Finally it uploads one
        /// image per colour under the style chosen through the split-style mapping.
        /// </summary>
        public void SkuImageUpdate(string styleID, ref string errmsg)
        {
            List<Item> item = GetSearchItem(styleID, ref errmsg);
            foreach (Item it in item)
            {
                // Existing property images are deleted before the uploads below, so each rebuild
                // starts from an empty set of colour images.
                List<PropImg> picP = it.PropImgs;
                if (picP != null && picP.Count > 0)
                {
                    for (int i = 0; i < picP.Count; i++)
                    {
                        SkuImageDel(it.NumIid, picP[i].Id, ref errmsg);
                    }
                }
                string massProp = "";
                // With no usable alias, colour entries are built from the SKU property names. This
                // path reads `it.Skus.Count`, so the listing must carry a non-null `Skus` list.
                if (it.PropertyAlias == null || string.IsNullOrEmpty(it.PropertyAlias.Trim()))
                {
                    for (int j = 0; j < it.Skus.Count; j++)
                    {
                        string pSku = it.Skus[j].PropertiesName;
                        string[] sp = pSku.Split(';');
                        foreach (string temp in sp)
                        {
                            // Only segments containing "颜色" count, and they need at least four
                            // colon-separated parts. For example, the segment "pid:vid:颜色:01
                            // Black" yields "pid:vid:01 Black;". The third part, the property
                            // name, is dropped.
                            if (temp.Contains("颜色"))
                            {
                                string[] sp1 = temp.Split(':');
                                if (sp1.Length > 3)
                                {
                                    string tid = sp1[0] + ":" + sp1[1] + ":" + sp1[3] + ";";
                                    // The duplicate check is a substring test on the growing
                                    // string. A colour shared by several SKUs is therefore added
                                    // only once.
                                    if (!massProp.Contains(tid))
                                        massProp += tid;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When an alias exists it is used directly. It must use the same
                    // `pid:vid:value;` shape that the SKU path builds.
                    massProp = it.PropertyAlias;
                }
                // Each non-empty entry must have at least three colon-separated parts. Empty
                // pieces, such as the one after a trailing ";", are skipped. Only values
                // containing a space are used, and their first two characters become the colour
                // id. For example, "pid:vid:01 Black" gives colour id "01". The value "Black" has
                // no space, so that entry is skipped.
                string[] cp = massProp.Split(';');
                List<IDS> ids = new List<IDS>();
                for (int k = 0; k < cp.Length; k++)
                {
                    string[] c1 = cp[k].Split(':');
                    if (!string.IsNullOrEmpty(cp[k]))
                    {
                        if (c1[2].Contains(" "))
                        {
                            IDS id = new IDS();
                            id.ColrPID = c1[0];
                            id.ColrVID = c1[1];
                            id.ColrID = c1[2].Substring(0, 2);

                            ids.Add(id);
                        }
                    }
                }

                string sourceStyle = string.Empty;
                string StyleID = string.Empty;
                string fakeStyle = string.Empty;
                string UpdateStyleId = string.Empty;

                // The split-style table maps a listed style to its source style and an optional
                // substitute style. If the style is found there, `fakestyle` must be a non-null
                // string, because it is trimmed. If it is not found, the style id is used as
                // given.
                IDictionary sSty = UMProductBLL.Instance.GetSplitStyleProperty(TBULSetting.UNION_MALL_ID, styleID);
                if (sSty != null)
                {
                    sourceStyle = styleID;
                    StyleID = (string)sSty["sourcestyle"];
                    fakeStyle = ((string)sSty["fakestyle"]).Trim();
                }
                else
                {
                    StyleID = styleID;
                }
                // A non-empty substitute takes priority. For example, a style mapped to source
                // "B2" and substitute "C3" uploads under "C3". With an empty substitute it uploads
                // under "B2". A style that is not in the table uploads under itself.
                UpdateStyleId = String.IsNullOrEmpty(fakeStyle) ? StyleID : fakeStyle;

                foreach (IDS id in ids)
                {
                    // One upload is made per parsed colour. The property key passed is "pid:vid",
                    // rebuilt from the entry's first two parts.
                    SkuImageUpload(it.NumIid, UpdateStyleId, id.ColrID, id.ColrPID + ":" + id.ColrVID, ref errmsg);
                }
            }
        }

        /// <summary>
        /// Deletes one property image from a listing through `SyncClient` with the mall name. An
        /// API error is logged, recorded in `errmsg` and optionally mailed. An exception is mailed
        /// and recorded but not logged.
        /// </summary>
        private void SkuImageDel(long IID, long ID, ref string errmsg)
        {
            ItemPropimgDeleteRequest req = new ItemPropimgDeleteRequest();
            req.NumIid = IID;
            req.Id = ID;
            try
            {
                ItemPropimgDeleteResponse rsp = TaobaoClient.Instance.SyncClient.ItemPropimgDeleteExecute2(req, TBULSetting.UNION_MALL_NAME);
                if (rsp.IsError)
                {
                    Log("Taobao SkuImageDel error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder body = new StringBuilder();
                        body.AppendLine("<span>TBUL 运行ItemPropimgDeleteResponse时出错:");
                        body.AppendLine("</br>");
                        body.AppendLine("出错信息:" + rsp.SubErrMsg);
                        body.AppendLine("</br>");
                        body.AppendLine("详细参数: ");
                        body.AppendLine("</br>");
                        body.AppendLine("商品IID= " + req.NumIid);
                        body.AppendLine("</br>");
                        body.AppendLine("商品Id= " + req.Id);
                        body.AppendLine("</br>");
                        body.AppendLine("操作人:" + Environment.UserName);
                        body.AppendLine("</br>");
                        body.AppendLine("操作机号:" + Environment.MachineName);
                        body.AppendLine("</br>");
                        body.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "C"), "TBUL 运行ItemPropimgDeleteResponse时出错", body.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // On this path the mail is sent before the message is added to `errmsg`. The order
                // has no effect, since neither step reads what the other writes.
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder body = new StringBuilder();
                    body.AppendLine("<span>TBUL 运行ItemPropimgDeleteResponse时出错:");
                    body.AppendLine("</br>");
                    body.AppendLine("出错信息:" + ex.Message);
                    body.AppendLine("</br>");
                    body.AppendLine("详细参数: ");
                    body.AppendLine("</br>");
                    body.AppendLine("商品IID= " + req.NumIid);
                    body.AppendLine("</br>");
                    body.AppendLine("商品Id= " + req.Id);
                    body.AppendLine("</br>");
                    body.AppendLine("操作人:" + Environment.UserName);
                    body.AppendLine("</br>");
                    body.AppendLine("操作机号:" + Environment.MachineName);
                    body.AppendLine("</br>");
                    body.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UnionMallSync.TORSALIA.TBULSetting.UNION_MALL_ID, "C"), "TBUL 运行ItemPropimgDeleteResponse时出错", body.ToString());
                }
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                
            }
        }
    }
}
