/*
 * Pulls items from the TOP API, deletes and uploads item images, and refreshes each item's colour
 * property images for this mall. The bulk refreshers fetch the on-sale list and then the inventory
 * list, and call a per-item or per-style routine for each entry. The per-style colour refresh
 * works in three steps: it clears an item's existing property images, works out colour ids, then
 * uploads one image per colour. Every method shares the caller's errmsg string, passed by ref,
 * which collects distinct messages separated by spaces. Failures are also logged, and they are
 * mailed when the SendEmailStat app setting is "Y". Calls go either through TaobaoClient's
 * SyncClient keyed by mall name or through TaobaoAPI's TopClient with the TOP session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Top.Api;
using System.Configuration;
using UnionMallSync.tmallsync;
using System.IO;
using Top.Api.Domain;
using Top.Api.Request;
using UnionMallSync.TALRIBEX;
using Top.Api.Response;
using Top.Api.Util;
using UnionMallEntity;

using ImageItem = UnionMallSync.tmallsync.ImageItem;
namespace UnionMallSync.TALRIBEX
{
    public partial class TALRIBEXProduct : Handler, ISyncProduct
    {

        /// <summary>
        /// 获取商品
        /// </summary>
        /// <param name="IID">商品编号</param>
        /// <returns></returns>
        public Item GetItem(Int64 IID, ref string errmsg)
        {
            // The return value has three outcomes: response.Item on success, a new empty Item when
            // the API reports an error, and null when an exception is thrown. Callers must tell
            // these apart.
            ItemSellerGetRequest req = new ItemSellerGetRequest();
            // Only the fields named here are filled on the returned Item. Reading another Item
            // property later needs its field added to this list.
            req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,props_name,input_pids,input_str";

            // errmsg must be non-null. The Contains calls below would throw on null, and the one
            // in the catch block would escape this method.
            req.NumIid = IID;
            Item result = new Item();

            try
            {
             
                    // This uses the SyncClient keyed by mall name, not the TopClient session used
                    // by ItemImageDel.
                    ItemSellerGetResponse response = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(req, TALRIBEXSetting.UNION_MALL_NAME);
                    if (response.IsError)
                    {
                        this.Log(String.Format("Taobao GetItem error msg:{0}; error code: {1}", response.ErrMsg, response.ErrCode), "F");
                        // A message is appended only when errmsg does not already contain it as a
                        // substring. For example, "" becomes "X ", and a second "X" is skipped.
                        if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg += response.SubErrMsg + " ";
                        // The comparison is an ordinal, case-sensitive string ==. A missing key
                        // reads as null, so no mail is sent.
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            // The body is an HTML fragment with </br> separators. It carries the
                            // sub-error, the item id, the requested fields, and the OS user and
                            // machine name.
                            StringBuilder bodystr = new StringBuilder();
                            bodystr.AppendLine("<span>TALRIBEX 运行GetItem方法时出错:");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("出错信息:" + response.SubErrMsg);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("详细参数: ");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("商品IID= " + req.NumIid);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("其他参数: " + req.Fields);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作人:" + Environment.UserName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作机号:" + Environment.MachineName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("</span>");
                            // The three recipient lists are looked up for this mall by the role
                            // codes "F", "T" and "C", in the order ErrSendMail takes them.
                            this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行GetItem方法时出错", bodystr.ToString());
                        }
                    }
                    else
                        result = response.Item;
            }
            catch (Exception exp)
            {
                // Unlike the error-response path, the exception path writes nothing to the log.
                if (!errmsg.Contains(exp.Message)) errmsg += exp.Message + " ";
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder bodystr = new StringBuilder();
                    bodystr.AppendLine("<span>TALRIBEX 运行GetItem方法时出错:");
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("出错信息:" + exp.Message);
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("详细参数: ");
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("商品IID= " + req.NumIid);
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("其他参数: " + req.Fields);
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("操作人:" + Environment.UserName);
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("操作机号:" + Environment.MachineName);
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("</span>");
                    this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行GetItem方法时出错", bodystr.ToString());

                }
                result = null;
            }

            return result;
        }

        /// <summary>
        /// 删除商品图片
        /// </summary>
        /// <param name="iid">商品订编号</param>
        /// <param name="id">商品标识</param>
        /// <returns></returns>
        private void ItemImageDel(Int64 iid, Int64 id, ref string errmsg)
        {
            // Removes one image, by image id, from the item iid. Nothing is returned, so callers
            // learn of failure only through errmsg, the log or mail.
            Top.Api.Request.ItemImgDeleteRequest req = new Top.Api.Request.ItemImgDeleteRequest();
            req.Id = id;
            req.NumIid = iid;

            try
            {
              
                    // This goes through TopClient with TOP_SESSION rather than the SyncClient used
                    // by GetItem.
                    ItemImgDeleteResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TALRIBEXSetting.TOP_SESSION);
                    if (response.IsError)
                    {
                        this.Log(String.Format("Taobao ItemImageDel error msg:{0}; error code: {1}", response.ErrMsg, response.ErrCode), "F");
                        // SubErrMsg may be null. A null is left out of errmsg.
                        if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg += (response.SubErrMsg == null ? String.Empty : response.SubErrMsg + " ");
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder bodystr = new StringBuilder();
                            bodystr.AppendLine("<span>TALRIBEX 调用ItemImageDel方法时出错:");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("出错信息:" + (response.SubErrMsg == null ? String.Empty : response.SubErrMsg));
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("详细参数: ");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("商品Iid= " + req.NumIid);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("商品Id= " + req.Id);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作人: " + Environment.UserName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作机号: " + Environment.MachineName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("</span>");
                            this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 调用ItemImageDel方法时出错", bodystr.ToString());
                        }
                    }
            }
            catch (Exception exp)
            {
                // The first failure is recorded before the retry is decided on. errmsg therefore
                // keeps that message even when the retry then succeeds.
                if (!errmsg.Contains(exp.Message)) errmsg += exp.Message + " ";
                // Only an exception whose message contains the .NET Chinese null-reference text
                // triggers a second try through TopClient with the TOP session. Any other
                // exception just adds to errmsg, and so does an exception from this retry.
                if (exp.Message.Contains("未将对象引用设置到对象的实例"))
                {
                    try
                    {
                    // The retry sends the same unchanged request object through the same client
                    // and session.
                    ItemImgDeleteResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TALRIBEXSetting.TOP_SESSION);
                    if (response.IsError)
                    {
                        this.Log(String.Format("Taobao ItemImageDel error msg:{0}; error code: {1}", response.ErrMsg, response.ErrCode), "F");
                        if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg += (response.SubErrMsg == null ? String.Empty : response.SubErrMsg + " ");
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder bodystr = new StringBuilder();
                            bodystr.AppendLine("<span>TALRIBEX 调用ItemImageDel方法时出错:");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("出错信息:" + (response.SubErrMsg == null ? String.Empty : response.SubErrMsg));
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("详细参数: ");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("商品Iid= " + req.NumIid);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("商品Id= " + req.Id);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作人: " + Environment.UserName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作机号: " + Environment.MachineName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("</span>");
                            this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 调用ItemImageDel方法时出错", bodystr.ToString());

                        }
                    }
                    }
                    catch (Exception retryEx)
                    {
                        // A retry exception only adds to errmsg; it is neither logged nor mailed.
                        if (!errmsg.Contains(retryEx.Message)) errmsg += retryEx.Message + " ";
                    }
                }
            }
        }

        /// <summary>
        /// 商品图片上传
        /// </summary>
        /// <param name="IID">商品编号</param>
        /// <param name="styleID">款式</param>
        /// <param name="colrID">颜色</param>
        /// <param name="sort">图片位置</param>
        /// <param name="errmsg">错误信息</param>
        /// <param name="split">是否拆分</param>
        /// <returns></returns>
        public string ItemImangeUpload(Int64 IID, string styleID, string colrID, int sort, ref string errmsg, bool split = false)
        {
            // The method returns the local photo path whether or not the file exists or the upload
            // succeeds. The path stays empty only when GetPhotoPath itself throws.
            string imgurl = string.Empty;
            try
            {
                Top.Api.Request.ItemImgUploadRequest req = new Top.Api.Request.ItemImgUploadRequest();
                req.NumIid = IID;
                // The path is chosen by mall id, style, colour, image position (sort) and the
                // split flag.
                imgurl = TaobaoProduct.GetPhotoPath(TALRIBEXSetting.UNION_MALL_ID, styleID, colrID, sort, split);

                // When the file is missing, nothing is uploaded and no error is recorded, but the
                // path is still returned.
                if (System.IO.File.Exists(imgurl))
                {
                    // This ImageItem is the tmallsync type aliased at the top of the file, not the
                    // Top.Api domain type. It carries the file name and a URL built by ConvertUrl.
                    ImageItem itm = new ImageItem();
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(imgurl);
                    FileItem fileitem = new FileItem(fileInfo);
                    req.Image = fileitem;
                    itm.FileName = fileInfo.Name;
                    itm.ImageUrl = ConvertUrl(fileitem.GetFileName());

                    // Only sort 1 marks the major image. Any other value, including 0 or a
                    // negative number, uploads as non-major.
                    if (sort == 1)
                        req.IsMajor = true;
                    else
                        req.IsMajor = false;

                    // Position equals sort. For example, sort 3 sends position 3, non-major.
                    req.Position = sort;

                    // req only holds values here. Its item id, position and major flag are passed
                    // separately, and the file travels in itm rather than in req.Image. Both
                    // nullable fields were set just above, so the casts and .Value have values.
                    ItemImgUploadResponse response = TaobaoClient.Instance.SyncClient.ItemImgUploadExecute2((long)req.NumIid, itm, (long)req.Position, req.IsMajor.Value, TALRIBEXSetting.UNION_MALL_NAME);
                    if (response.IsError)
                    {
                        this.Log(String.Format("Taobao ItemImangeUpload error msg:{0}; error code: {1}", response.ErrMsg, response.ErrCode), "F");
                        if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg += response.SubErrMsg + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder bodystr = new StringBuilder();
                            bodystr.AppendLine("<span>TALRIBEX 运行ItemImangeUpload方法时出错:");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("出错信息:" + response.SubErrMsg);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("详细参数: ");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("商品Sku= " + styleID);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("商品IID= " + req.NumIid);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作人:" + Environment.UserName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作机号:" + Environment.MachineName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("</span>");
                            this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemImangeUpload方法时出错", bodystr.ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (!errmsg.Contains(e.Message)) errmsg += e.Message + " ";
                // The log text is styleID directly followed by the message, with no separator. For
                // example, style "AB12" and message "err" log as "AB12err".
                this.Log(styleID + e.Message, "F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder bodystr = new StringBuilder();
                    bodystr.AppendLine("<span>TALRIBEX 运行ItemImangeUpload方法时出错:");
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("出错信息:" + e.Message);
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("详细参数: ");
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("商品Sku= " + styleID);
                    bodystr.AppendLine("</br>");
                    // This uses the IID parameter because req is declared inside the try block and
                    // is out of scope here.
                    bodystr.AppendLine("商品IID= " + IID);
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("操作人:" + Environment.UserName);
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("操作机号:" + Environment.MachineName);
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("</span>");
                    this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemImangeUpload方法时出错", bodystr.ToString());
                }
            }
            return imgurl;
        }

        /// <summary>
        /// Replaces a fixed file-share prefix with a fixed web-host prefix, then turns every
        /// remaining backslash into a forward slash. The prefix must be replaced first, because its
        /// pattern contains backslashes that the second Replace would otherwise change. The match
        /// is ordinal and case-sensitive, so a path outside that share only has its slashes
        /// flipped. A null path throws.
        /// </summary>
        public string ConvertUrl(string path)
        {
            string imageUrl = path;
            imageUrl = path.Replace(@"\\fileserver.example\", "http://images.example/").Replace(@"\", "/");
            return imageUrl;
        }

        /// <summary>
        /// 商品图片更新（所有在售和库存商品）
        /// </summary>
        /// <param name="errmsg">错误信息</param>
        private void ItemImageUpdate(ref string errmsg)
        {

            // The on-sale list is processed before the inventory list. An item present in both is
            // processed twice, and errmsg accumulates across all items.
            List<Top.Api.Domain.Item> ItemList = GetOnSaleItems(ref errmsg);

            foreach (Top.Api.Domain.Item item in ItemList)
            {
                // Each item is handled by its NumIid.
                ItemImageUpdateByProp(item.NumIid, ref errmsg);
            }

            //加下架商品获取
            List<Top.Api.Domain.Item> InvenItemList = GetInventoryItems(ref errmsg);

            foreach (Top.Api.Domain.Item item in InvenItemList)
            {
                // The same per-item call runs for the inventory items fetched just above.
                ItemImageUpdateByProp(item.NumIid, ref errmsg);
            }
        }

        /// <summary>
        /// 获取在售商品
        /// </summary>
        /// <returns></returns>
        public List<Item> GetOnSaleItems(ref string errmsg)
        {
           // One request object is reused across every page. Each pass re-sets its fields, page
           // size, page number and sort order before sending.
           ItemsOnsaleGetRequest request = new ItemsOnsaleGetRequest();
            List<Item> resItem = new List<Item>();
            // The loop does not stop on an empty or short page, so nine page requests are always
            // made. Sorting is newest listing first, so the oldest items beyond the cap are the
            // ones left out. A failed page is skipped and later pages still run.
            for (int i = 1; i < 10; i++)  //最多抓取200×9=1800条
            {
                request.Fields = "approve_status,iid,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru,list_time,price,has_discount,has_invoice,has_warranty,has_showcase,modified,delist_time,postage_id,seller_cids,outer_id,input_pids,input_str,props_name,skus";
                request.PageSize = 200;
                request.PageNo = i;
                request.OrderBy = "list_time:desc";

                try
                {
                     List<Item> itemsdata = new List<Item>();
                                // This uses the SyncClient keyed by mall name.
                                ItemsOnsaleGetResponse response = TaobaoClient.Instance.SyncClient.ItemsOnsaleGetExecute2(request, TALRIBEXSetting.UNION_MALL_NAME);
                    if (response.IsError)
                    {
                        this.Log(String.Format("Taobao GetOnSaleItems error msg:{0}; error code: {1}", response.ErrMsg, response.ErrCode), "F");
                        // Here the duplicate check falls back to ErrMsg when SubErrMsg is null,
                        // and it compares with the trailing space included. For example, an errmsg
                        // of "timeout " blocks a second "timeout".
                        if (!errmsg.Contains((response.SubErrMsg ?? response.ErrMsg) + " ")) errmsg += (response.SubErrMsg ?? response.ErrMsg) + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder bodystr = new StringBuilder();
                            bodystr.AppendLine("<span>TALRIBEX 运行ItemsOnsaleGetResponse时出错:");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("出错信息:" + response.SubErrMsg);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("error code: " + response.ErrCode);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("详细参数: ");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine(request.Fields);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作人: " + Environment.UserName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作机号: " + Environment.MachineName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("</span>");
                            this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemsOnsaleGetResponse方法时出错", bodystr.ToString());
                        }
                    }
                    else
                        {
                            // If a page's Items is null, AddRange throws ArgumentNullException.
                            // The catch below records that message and the loop moves on to the
                            // next page.
                            itemsdata = response.Items;

                            if (resItem == null)
                                resItem = itemsdata;
                            else
                                resItem.AddRange(itemsdata);
                        }                      
                    
                }
                catch (Exception exp)
                {
                    // A page exception is recorded and logged but not mailed.
                    if (!errmsg.Contains(exp.Message)) errmsg += exp.Message + " ";
                    this.Log(exp.Message, "F");
                }
            }
            //应功能需求，将Itme中的Skus赋值，避免多次循环。20140226 
            foreach (Item Itm in resItem)
            {
                // One sku request is made per collected item, up to 1800 calls. These calls are
                // outside any try, so an exception here leaves GetOnSaleItems and reaches the
                // caller.
                ItemSkusGetRequest req = new ItemSkusGetRequest();
                req.Fields = "sku_id,outer_id,num_iid,properties,status";
                req.NumIids = Itm.NumIid.ToString();

                ItemSkusGetResponse response = TaobaoClient.Instance.SyncClient.ItemSkusGetExecute2(req, TALRIBEXSetting.UNION_MALL_NAME);
                if (!response.IsError)
                {
                    // On an error response, the item keeps whatever Skus came with the on-sale
                    // page.
                    Itm.Skus = response.Skus;
                }
            }

            return resItem;
        }

        /// <summary>
        /// 取库存产品的auction list
        /// </summary>
        /// <returns></returns>

        public List<Item> GetInventoryItems(ref string errmsg)
        {

            // This follows the same paging shape as GetOnSaleItems, with three differences. The
            // field list has no skus, errors are deduplicated on SubErrMsg only, and the sku fill
            // uses TopClient with the TOP session.
            ItemsInventoryGetRequest request = new ItemsInventoryGetRequest();
            List<Item> resItem = new List<Item>();
            // Nine pages of 200 are always requested, newest listing first, and a failed page does
            // not stop the rest.
            for (int i = 1; i < 10; i++)   //最多抓取200×9=1800条
            {
                //获取下架产品
                request.Fields = "approve_status,iid,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru,list_time,price,has_discount,has_invoice,has_warranty,has_showcase,modified,delist_time,postage_id,seller_cids,outer_id,props_name,input_pids,input_str";
                request.PageSize = 200;
                request.PageNo = i;
                request.OrderBy = "list_time:desc";

                try
                {
                    
                            List<Item> itemsdata = new List<Item>();
                                ItemsInventoryGetResponse response = TaobaoClient.Instance.SyncClient.ItemsInventoryGetExecute2(request, TALRIBEXSetting.UNION_MALL_NAME);
                    if (response.IsError)
                    {
                        this.Log(String.Format("Taobao GetInventoryItems error msg:{0}; error code: {1}", response.ErrMsg, response.ErrCode), "F");
                        // A null SubErrMsg adds nothing to errmsg, even though the error is
                        // logged.
                        if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg += response.SubErrMsg + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder bodystr = new StringBuilder();
                            bodystr.AppendLine("<span>TALRIBEX 运行ItemsInventoryGetResponse时出错:");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("出错信息:" + response.SubErrMsg);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("详细参数: ");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine(request.Fields);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作人: " + Environment.UserName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作机号: " + Environment.MachineName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("</span>");
                            this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemsInventoryGetResponse方法时出错", bodystr.ToString());
                        }
                    }
                    else
                        {
                            // A null Items list makes AddRange throw; the catch below records the
                            // message and continues.
                            itemsdata = response.Items;
                            if (resItem == null)
                                resItem = itemsdata;
                            else
                                resItem.AddRange(itemsdata);
                        }
                    
                }
                catch (Exception exp)
                {
                    if (!errmsg.Contains(exp.Message)) errmsg += exp.Message + " ";
                    this.Log(exp.Message, "F");
                }
            }
            //应功能需求，将Itme中的Skus赋值，避免多次循环。20140226 
            foreach (Item Itm in resItem)
            {
                // These per-item sku calls sit outside any try, so an exception propagates to the
                // caller.
                ItemSkusGetRequest req = new ItemSkusGetRequest();
                req.Fields = "sku_id,outer_id,num_iid,properties,status";
                req.NumIids = Itm.NumIid.ToString();

                // Unlike the on-sale version, this uses TopClient with TOP_SESSION.
                ItemSkusGetResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TALRIBEXSetting.TOP_SESSION);
                if (!response.IsError)
                {
                    Itm.Skus = response.Skus;
                }
            }

            return resItem;
        }




        /// <summary>
        /// 商品Sku图片更新（所有在售和库存商品）
		/// </summary>
        /// <param name="errmsg">错误信息</param>
        private void SkuImageUpdate(ref string errmsg)
        {

            // On-sale items are handled first, then inventory items. Each is refreshed by its
            // OuterId style, so items sharing a style cause repeated refreshes of that style.
            List<Top.Api.Domain.Item> ItemList = GetOnSaleItems(ref errmsg);

            foreach (Top.Api.Domain.Item item in ItemList)
            {
                // Each call searches again by style and refreshes every item the search finds.
                SkuImageUpdate(item.OuterId,ref errmsg);
            }

            //加下架商品获取
            List<Top.Api.Domain.Item> InvenItemList = GetInventoryItems(ref errmsg);

            foreach (Top.Api.Domain.Item item in InvenItemList)
            {
                 // Inventory items go through the same per-style refresh, again once per item
                 // rather than once per distinct style.
                 SkuImageUpdate(item.OuterId, ref errmsg);
            }
        }

        /// <summary>
        /// 商品Sku图片更新
        /// </summary>
        /// <param name="styleID">款式</param>
        /// <param name="errmsg">错误信息</param>
        public void SkuImageUpdate(string styleID, ref string errmsg)
        {
            // Every item the style search returns is processed in turn with the same errmsg.
            List<Top.Api.Domain.Item> ItemList = GetSearchItem(styleID, ref errmsg);

            foreach (Item item in ItemList)
            {
                // All existing property images are deleted before any upload. A failed delete only
                // adds to errmsg and does not stop the uploads that follow.
                List<PropImg> PropImgSet = item.PropImgs;
                //删除原有图片
                if (PropImgSet != null && PropImgSet.Count > 0)
                {
                    for (int i = 0; i < PropImgSet.Count; i++)
                    {
                        SkuImageDel(item.NumIid, PropImgSet[i].Id, ref errmsg);
                    }
                }

                //获取绑定图片颜色
                string prop_color = "";
                // A null, empty or blank alias means the colours are rebuilt from the sku property
                // names instead.
                if (item.PropertyAlias == null || string.IsNullOrEmpty(item.PropertyAlias.Trim()))
                {
                    // item.Skus must be non-null on this path. Each sku's PropertiesName is split
                    // on ';' into property entries, and only the entries containing 颜色 (colour)
                    // are used.
                    for (int n = 0; n < item.Skus.Count; n++)
                    {
                        string PName = item.Skus[n].PropertiesName;
                        string[] SinPname = PName.Split(new char[] { ';' });
                        foreach (string sinpname in SinPname)
                        {
                            if (sinpname.Contains("颜色"))
                            {
                                // An entry needs more than three ':' parts. Parts 0, 1 and 3 are
                                // kept as "pid:vid:name;". For example, "10:20:颜色:01 黑" yields
                                // "10:20:01 黑;".
                                string[] showname = sinpname.Split(new char[] { ':' });
                                if (showname.Length > 3)
                                {
                                    string tempvalue = showname[0] + ":" + showname[1] + ":" + showname[3] + ";";
                                    // Duplicates are skipped by substring match, so a colour
                                    // shared by several skus is kept once.
                                    if (!prop_color.Contains(tempvalue)) prop_color += tempvalue;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A non-blank alias is used as-is, split on ';' and ':' in the same
                    // "pid:vid:name" layout.
                    prop_color = item.PropertyAlias;
                }
              

                // A trailing ';' leaves an empty last entry, which the IsNullOrEmpty check below
                // skips.
                string[] colors = prop_color.Split(new char[] { ';' });

                List<IDS> listids = new List<IDS>();
                for (int h = 0; h < colors.Length; h++)
                {

                    // The split runs before the empty check. A non-empty entry with fewer than
                    // three parts makes coloritem[2] throw, and nothing in this method catches it.
                    string[] coloritem = colors[h].Split(new char[] { ':' });
                    if (!string.IsNullOrEmpty(colors[h]))
                    {
                        // Only names containing a space become colours, and ColrID is their first
                        // two characters. For example, "01 黑" gives ColrID "01", while "黑色" is
                        // skipped.
                        if (coloritem[2].Contains(" "))
                        {
                            IDS aa = new IDS();
                            aa.ColrPID = coloritem[0];
                            aa.ColrVID = coloritem[1];
                            aa.ColrID = coloritem[2].Substring(0, 2);
                            listids.Add(aa);
                        }
                    }
                }
                string fakestyle = string.Empty;
                string _realstyle = string.Empty;
                string _stylebase = string.Empty;
                // With a record present, the base style is sourcestyle and fakestyle is trimmed.
                // Without one, the base is styleID. The lookup depends only on styleID, yet runs
                // once per item.
                IDictionary dic = UnionMallBll.UMProductBLL.Instance.GetSplitStyleProperty(TALRIBEXSetting.UNION_MALL_ID, styleID);

                if (dic != null)
                {
                    _stylebase = (string)dic["sourcestyle"];
                    fakestyle = ((string)dic["fakestyle"]).Trim();
                }
                else
                {
                    _stylebase = styleID;
                }

                // A non-empty fakestyle wins; otherwise the base is used. For example, sourcestyle
                // "S1" with fakestyle " " resolves to "S1".
                _realstyle = string.IsNullOrEmpty(fakestyle) ? _stylebase : fakestyle;

                foreach (IDS idItem in listids)
                {
                    // Each colour uploads with the item id, the resolved style, the two-character
                    // colour id, and "pid:vid" as the property.
                    SkuImageUpload(item.NumIid, _realstyle, idItem.ColrID, idItem.ColrPID + ":" + idItem.ColrVID, ref errmsg);
                }

            }

        }

        /// <summary>
        /// 删除Sku图片
        /// </summary>
        /// <param name="IID">商品订编号</param>
        /// <param name="ID">商品标识</param>
        /// <returns></returns>
        private void SkuImageDel(Int64 IID, Int64 ID, ref string errmsg)
        {
            // Removes one property image by id from the item IID, using the SyncClient keyed by
            // mall name.
            Top.Api.Request.ItemPropimgDeleteRequest req = new Top.Api.Request.ItemPropimgDeleteRequest();
            req.NumIid = IID;
            req.Id = ID;

            try
            {
              
                    ItemPropimgDeleteResponse response = TaobaoClient.Instance.SyncClient.ItemPropimgDeleteExecute2(req, TALRIBEXSetting.UNION_MALL_NAME);
                    if (response.IsError)
                    {
                        this.Log(String.Format("Taobao SkuImageDel error msg:{0}; error code: {1}", response.ErrMsg, response.ErrCode), "F");
                        // A null SubErrMsg adds nothing to errmsg.
                        if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg += response.SubErrMsg + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder bodystr = new StringBuilder();
                            bodystr.AppendLine("<span>TALRIBEX 运行ItemPropimgDeleteResponse时出错:");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("出错信息:" + response.SubErrMsg);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("详细参数: ");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("商品IID= " + req.NumIid);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("商品Id= " + req.Id);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作人:" + Environment.UserName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作机号:" + Environment.MachineName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("</span>");
                            this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemPropimgDeleteResponse时出错", bodystr.ToString());
                        }
                    }
            }
            catch (Exception exp)
            {
                // Exceptions here are mailed and recorded in errmsg but never logged. The mail is
                // sent before the append, and neither step depends on the other.
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder bodystr = new StringBuilder();
                    bodystr.AppendLine("<span>TALRIBEX 运行ItemPropimgDeleteResponse时出错:");
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("出错信息:" + exp.Message);
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("详细参数: ");
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("商品IID= " + req.NumIid);
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("商品Id= " + req.Id);
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("操作人:" + Environment.UserName);
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("操作机号:" + Environment.MachineName);
                    bodystr.AppendLine("</br>");
                    bodystr.AppendLine("</span>");
                    this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemPropimgDeleteResponse时出错", bodystr.ToString());
                }
                if (!errmsg.Contains(exp.Message)) errmsg += exp.Message + " ";
            }
        }
    }       
  
}
