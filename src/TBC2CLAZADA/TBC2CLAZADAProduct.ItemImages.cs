/*
 * Refreshes a Taobao listing's gallery images from locally stored design photos, as one part of
 * the partial product-sync class. ItemImageUpdateByProp drives the flow. It fetches the listing
 * through GetItem and resolves the style number and default color from WMS split-style data or
 * from style settings. It then deletes every gallery image after the first through ItemImageDel,
 * and walks design numbers 1 to 10 through ItemImangeUpload until five positions are counted. Each
 * remote call appends new error text to the shared errmsg reference without repeating text already
 * there, writes a log line, and mails an HTML report when the SendEmailStat app setting is "Y".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnionMallBll;
using UnionMallEntity;
using UnionMallSync.tmallsync;
using ImageItem = UnionMallSync.tmallsync.ImageItem;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;
using ImageEit;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Drawing;
using System.Collections;
using System.Net.Mail;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;
using System.Web;
using System.Configuration;
using System.ServiceModel.Security;
using System.ServiceModel.Security.Tokens;
using System.Web.Configuration;

namespace UnionMallSync.TBC2CLAZADA
{
    public partial class TBC2CLAZADAProduct : Handler, ISyncProduct
    {
        #region Public Function

        /// <summary>
        /// 删除淘宝商品除首图外的额外图片，按设计图顺序重新上传图片（最多五张）
        /// </summary>
        /// <param name="IID"></param>
        /// <param name="errmsg"></param>
        private void ItemImageUpdateByProp(Int64 IID, ref String errmsg)
        {
            // GetItem returns null only when its call throws. On an API error it returns a freshly
            // constructed Item, so this null check does not filter that case out.
            Item item = this.GetItem(IID, ref errmsg);
            if (item != null)
            {
                Int64 ItemIid;
                String OuterId;
                String defaultcolr = String.Empty;
                // PropertyAlias is split before the null check on OuterId. A listing without
                // property aliases gives a single empty entry.
                String[] propalias = (item.PropertyAlias ?? string.Empty).Split(';');
                ItemIid = item.NumIid;
                OuterId = item.OuterId;
                String defStyle = String.Empty;
                String sourceSyle = String.Empty;
                String newSyle = String.Empty;
                String styleID = String.Empty;

                #region wms 款号拆分处理
                // A non-null dictionary marks a split style: sourcestyle, fakestyle and
                // defaultcolor come from it, and split=true is passed to the photo lookup later.
                // Without it, OuterId itself is the source style.
                IDictionary udtinfo = UMProductBLL.Instance.GetSplitStyleProperty(TBC2CLAZADASetting.UNION_MALL_ID, OuterId);
                if (udtinfo != null)
                {
                    defStyle = OuterId;
                    sourceSyle = (String)udtinfo["sourcestyle"];
                    newSyle = ((String)udtinfo["fakestyle"]).Trim();
                    defaultcolr = (String)udtinfo["defaultcolor"];
                }
                else
                {
                    sourceSyle = OuterId;
                }
                #endregion
                // The fake style wins when present. For example, OuterId "A100" split with
                // fakestyle " B200 " gives styleID "B200" after the Trim, while without split data
                // styleID is "A100".
                styleID = String.IsNullOrEmpty(newSyle) ? sourceSyle : newSyle;
                if (!String.IsNullOrEmpty(OuterId))
                {
                    // Default color fallback order: the split data first, then the "UpdateImage"
                    // style setting, then the style's stored default color. Each lookup runs only
                    // if the previous step left the value empty.
                    if (String.IsNullOrEmpty(defaultcolr))
                        defaultcolr = UMProductBLL.Instance.GetStyleSetting(TBC2CLAZADASetting.UNION_MALL_ID, OuterId, "UpdateImage");
                    if (String.IsNullOrEmpty(defaultcolr))
                        defaultcolr = UMProductBLL.Instance.GetStyleDefaultColr(OuterId);
                    List<IDS> Ids = new List<IDS>();
                    for (Int32 r = 0; r < propalias.Length; r++)
                    {
                        // Each alias entry is colon-separated. For example, "1627207:28341:01
                        // Black" yields ColrPID "1627207", ColrVID "28341" and ColrID "01".
                        String[] coloridname = propalias[r].Split(':');
                        if (!String.IsNullOrEmpty(propalias[r]))
                        {
                            // Only entries whose third part contains a space are kept, so
                            // "1627207:28341:01" with no color name is skipped. ColrID takes just
                            // the first two characters of that part.
                            if (coloridname[2].Contains(" "))
                            {
                                IDS ids = new IDS();
                                ids.ColrPID = coloridname[0];
                                ids.ColrVID = coloridname[1];
                                ids.ColrID = coloridname[2].Substring(0, 2);
                                Ids.Add(ids);
                            }
                        }
                    }

                    #region 删除淘宝额外图片

                    List<ItemImg> ItemImgs = item.ItemImgs;
                    List<PropImg> PropImgs = item.PropImgs;
                    // Index 0, the first image, is kept, and every later image is deleted by its
                    // Id, one call each. ItemImageDel swallows its own failures into errmsg, so
                    // one failed delete does not stop the loop.
                    for (Int32 i = 0; i < ItemImgs.Count; i++)
                    {
                        if (i != 0)
                        {
                            this.ItemImageDel(ItemIid, ItemImgs[i].Id, ref errmsg);
                        }
                    }

                    #endregion

                    #region 额外图片上传

                    // shortSort is the target gallery position. It advances only when
                    // ItemImangeUpload returns a non-empty path, and that path is returned even if
                    // the file is missing or the upload fails. Example: if design 3 yields no
                    // path, designs 1, 2, 4, 5 and 6 fill positions 1 to 5.
                    Int32 shortSort = 1;
                    for (Int32 designSort = 1; designSort <= 10; designSort++)
                    {
                        // split is true exactly when split-style data was found, and shortSort is
                        // passed as the position for this upload.
                        String result = ItemImangeUpload(ItemIid, styleID, defaultcolr, designSort, ref errmsg, (udtinfo == null ? false : true), shortSort);
                        if (!String.IsNullOrEmpty(result))
                        {
                            shortSort++;
                        }
                        // Breaking at 6 caps the loop at five positions. Position 6, whose upload
                        // errors ItemImangeUpload keeps out of errmsg, is therefore never reached
                        // from here.
                        if (shortSort == 6) { break; }
                    }

                    #endregion
                }
            }
        }

        /// <summary>
        /// 获取淘宝商品信息
        /// </summary>
        /// <param name="IID">商品Id</param>
        /// <param name="errmsg">异常信息</param>
        public Item GetItem(Int64 IID, ref String errmsg)
        {
            ItemSellerGetRequest req = new ItemSellerGetRequest();
            // Of these fields, the image update reads property_alias, item_img, prop_img, outer_id
            // and num_iid.
            req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time," +
                "stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost," +
                "approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,props_name,input_pids,input_str";
            req.NumIid = IID;
            // This empty Item is what the caller receives on an API error; only the exception path
            // sets the result to null.
            Item item = new Item();
            try
            {
                // The fetch goes through SyncClient with the mall name, unlike the deletes, which
                // use TopClient with the session key.
                ItemSellerGetResponse response = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(req, TBC2CLAZADASetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    this.Log("Taobao GetItem error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // errmsg must be non-null, since Contains is called on it. Text already
                    // present is not appended again, so repeated failures add each distinct
                    // message once.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                        errmsg = errmsg + response.SubErrMsg + " ";

                    #region 发送邮件
                    // Mail goes out only when SendEmailStat equals "Y" exactly; any other value or
                    // a missing key skips it. The three recipient lists come from GetEmailRole
                    // with "F", "T" and "C".
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>TBC2C 运行GetItem方法时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + response.ErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: " + response.SubErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品IID= " + req.NumIid);
                        sb.AppendLine("</br>");
                        sb.AppendLine("其他参数: " + req.Fields);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行GetItem方法时出错", sb.ToString());
                    }
                    #endregion
                }
                else
                    item = response.Item;
            }
            catch (Exception ex)
            {
                // Exceptions become errmsg text plus optional mail and never reach the caller, and
                // the method then returns null.
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";

                #region 发送邮件
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>TBC2C 运行GetItem方法时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + ex.Message);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: ");
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品IID= " + req.NumIid);
                    sb.AppendLine("</br>");
                    sb.AppendLine("其他参数: " + req.Fields);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行GetItem方法时出错", sb.ToString());
                }
                #endregion

                item = null;
            }
            return item;
        }


        #region 图片操作
        /// <summary>
        /// 删除淘宝后面的图片
        /// </summary>
        /// <param name="iid">商品id</param>
        /// <param name="id">图片id</param>
        /// <param name="errmsg">异常信息</param>
        private void ItemImageDel(Int64 iid, Int64 id, ref String errmsg)
        {
            ItemImgDeleteRequest req = new ItemImgDeleteRequest();
            req.Id = id; req.NumIid = iid;
            // An id of 0 switches the request to the IsSixthPic form, with Id set to 1 instead of
            // 0.
            if (id == 0)
            {
                req.IsSixthPic = true;
                req.Id = 1;//默认从第一张图开始删
            }
            try
            {
                // This uses TopClient with TOP_SESSION, not the SyncClient that GetItem uses.
                ItemImgDeleteResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TBC2CLAZADASetting.TOP_SESSION);
                if (response.IsError)
                {
                    this.Log("Taobao ItemImageDel error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // The outer null check already excludes a null SubErrMsg, so the append always
                    // takes the text branch.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                        errmsg = errmsg + (response.SubErrMsg == null ? String.Empty : (response.SubErrMsg + " "));

                    #region 发送邮件
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>TBC2C 调用ItemImageDel方法时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + (response.SubErrMsg == null ? String.Empty : response.SubErrMsg));
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: " + response.ErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品Iid= " + req.NumIid);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品Id= " + req.Id);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人: " + Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号: " + Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemImageDel方法时出错", sb.ToString());
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // The first exception's message is recorded before any retry, so a failing retry
                // can add a second, different message.
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";

                // When the message matches this localized null-reference text, the same request is
                // sent once more. An exception from this retry is only added to errmsg.
                if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                {
                    try
                    {
                    // The retry sends the same req object, so the Id and IsSixthPic values set
                    // above still apply.
                    ItemImgDeleteResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TBC2CLAZADASetting.TOP_SESSION);
                    if (response.IsError)
                    {
                        this.Log("Taobao ItemImageDel error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                        if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                            errmsg = errmsg + (response.SubErrMsg == null ? String.Empty : (response.SubErrMsg + " "));
                        #region 发送邮件
                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>TBC2C 调用ItemImageDel方法时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + (response.SubErrMsg == null ? String.Empty : response.SubErrMsg));
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: " + response.ErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("商品Iid= " + req.NumIid);
                            sb.AppendLine("</br>");
                            sb.AppendLine("商品Id= " + req.Id);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人: " + Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号: " + Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemImageDel方法时出错", sb.ToString());
                        }
                        #endregion
                    }
                    }
                    catch (Exception retryEx)
                    {
                        // Nothing from the retry is rethrown. Its message is appended only if
                        // errmsg does not already hold it.
                        if (!errmsg.Contains(retryEx.Message))
                            errmsg = errmsg + retryEx.Message + " ";
                    }
                }
            }
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="IID">商品</param>
        /// <param name="styleID">款号</param>
        /// <param name="colrID">颜色</param>
        /// <param name="sort">设计图序号</param>
        /// <param name="errmsg">异常信息</param>
        /// <param name="split">是否拆分款号</param>
        /// <param name="nowsort">图片位置</param>
        /// <returns>图片路径</returns>
        public String ItemImangeUpload(Int64 IID, String styleID, String colrID, Int32 sort, ref String errmsg, Boolean split = false, Int32 nowsort = 0)
        {
            // path starts empty and is replaced only by GetPhotoPath. An empty return means the
            // lookup gave nothing or threw; a non-empty one does not show that the file existed or
            // that the upload worked.
            String path = String.Empty;
            try
            {
                String typeStr = String.Empty;
                String bt = String.Empty;
                String category = String.Empty;

                ItemImgUploadRequest req = new ItemImgUploadRequest();
                req.NumIid = IID;
                //取得本地未处理过的图片路径
                path = this.GetPhotoPath(styleID, colrID, sort, split, nowsort);

                // A missing file skips the upload without a log line, errmsg text or mail, yet the
                // path is still returned.
                if (File.Exists(path))
                {
                    //复制下载下来的图片，文件名加上时间戳
                    String newPath = path.Replace(".jpg", DateTime.Now.Ticks.ToString() + ".jpg").Replace(".JPG", DateTime.Now.Ticks.ToString() + ".JPG");
                    // The tick count goes before the extension, so D:\img\A100_1.jpg becomes
                    // something like D:\img\A100_1638000000000000000.jpg. A path ending in neither
                    // .jpg nor .JPG keeps its name, and copying onto itself then throws into the
                    // catch below.
                    File.Copy(path, newPath);
                    ImageItem ii = new ImageItem();

                    // The FileItem feeds the direct upload used for design 1. The ImageItem's file
                    // name and the URL from ConvertUrl feed the sync-client upload used for the
                    // other designs.
                    FileInfo f = new FileInfo(newPath);
                    FileItem fi = new FileItem(f);

                    req.Image = fi;
                    ii.FileName = f.Name;
                    ii.ImageUrl = ConvertUrl(newPath);

                    #region 第一次图片的处理，设置是主图
                    // Design 1 is always sent as the major image, whatever position nowsort holds.
                    if (sort == 1)
                        req.IsMajor = true;
                    else
                        req.IsMajor = false;
                    // nowsort defaults to 0 when a caller omits it.
                    req.Position = nowsort;
                    #endregion

                    #region 图片上传
                    ItemImgUploadResponse rep = null;
                    // Design 1 uploads the file bytes through TopClient with the session key.
                    // Other designs pass the ImageItem to ItemImgUploadExecute2, whose casts rely
                    // on NumIid, Position and IsMajor all being set above.
                    if (sort == 1)
                        rep = TaobaoAPI.Instance.TopClient.Execute(req, TBC2CLAZADASetting.TOP_SESSION);
                    else
                        rep = TaobaoClient.Instance.SyncClient.ItemImgUploadExecute2((Int64)req.NumIid, ii, (Int64)req.Position, (Boolean)req.IsMajor, TBC2CLAZADASetting.UNION_MALL_NAME);
                    #endregion

                    //删除刚创建出来的图片
                    File.Delete(newPath);

                    #region 上传商品图片异常

                    // The error text is added to errmsg at every position except 6. Logging and
                    // mail still happen at position 6.
                    if (rep.IsError)
                    {
                        this.Log("Taobao ItemImangeUpload error msg:" + rep.ErrMsg + "; error code: " + rep.ErrCode, "F");
                        if (rep.SubErrMsg != null && !errmsg.Contains(rep.SubErrMsg) && req.Position != 6) errmsg = errmsg + rep.SubErrMsg + " ";

                        #region 发送邮件
                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>TBC2C 运行ItemImangeUpload方法时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + rep.SubErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine("商品Sku= " + styleID);
                            sb.AppendLine("</br>");
                            sb.AppendLine("商品IID= " + req.NumIid);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人:" + Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号:" + Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemImangeUpload方法时出错", sb.ToString());
                        }
                        #endregion
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Any failure in the copy or the upload call lands here and is swallowed. path
                // still holds whatever GetPhotoPath returned, if it ran.
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";

                // The style ID is written directly in front of the exception message, with no
                // separator.
                this.Log(styleID + ex.Message, "F");
                #region 发送邮件
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>TBC2C 运行ItemImangeUpload方法时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + ex.Message);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: ");
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品Sku= " + styleID);
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品IID= " + IID);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemImangeUpload方法时出错", sb.ToString());
                }
                #endregion
            }
            // ItemImageUpdateByProp uses only whether this value is empty to decide whether to
            // advance the gallery position.
            return path;
        }
        #endregion
        public String UpdateItemPPWWPic(String IID, String styleID)
        {
            String path = null;
            return path;
        }
        #endregion
    }
}
