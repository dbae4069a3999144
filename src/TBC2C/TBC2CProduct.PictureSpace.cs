/*
 * Deletes product images from the Taobao picture space and uploads a style-colour image as an
 * item's property image, both through Top API clients. PicSpaceDel reads stored image ids through
 * UMProductBLL, hands them to SpaceImageDel, and clears the stored ids only when no error text
 * comes back. Failures are reported in two ways: a shared ref errmsg string gathers each distinct
 * message followed by a space, and when the SendEmailStat app setting is "Y" an HTML error mail
 * goes to recipients looked up by the role codes "F", "T" and "C". SkuImageUpload retries uploads
 * that hit a short rate ban.
 */
using System;
using System.Linq;
using System.Text;
using UnionMallEntity;
using UnionMallBll;
using System.Configuration;
using System.IO;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;
using System.Drawing;


using System.Xml.Serialization;



namespace UnionMallSync.TBC2C
{
    public partial class TBC2CProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// 删除上传图片的空间图
        /// </summary>
        /// <param name="imgIDs"></param>
        /// <param name="errmsg"></param>
        /// <param name="style"></param>
        public void SpaceImageDel(string imgIDs, ref string errmsg, string style = "")
        {
            // The ids are passed through unchanged, so the caller must already format them as the
            // picture-delete API expects; PicSpaceDel takes them from GetImageids.
            Top.Api.Request.PictureDeleteRequest rq = new Top.Api.Request.PictureDeleteRequest();
            rq.PictureIds = imgIDs;

            string api = rq.GetApiName();
            try
            {
                // The call uses the session looked up for TBC2CSetting.UNION_MALL_ID. An exception
                // from the lookup or the call is caught below and not rethrown, so callers learn
                // of failure only through errmsg.
                Top.Api.Response.PictureDeleteResponse re = TBC2CAPI.Instance.TopClient.Execute(rq, UnionMallSync.TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
                if (re.IsError)
                {
                    // Only the sub-error message is added, and only if errmsg does not already
                    // contain it: with errmsg "A " and SubErrMsg "A", errmsg stays "A ". An error
                    // response with a null SubErrMsg leaves errmsg as it was. errmsg must be
                    // non-null because Contains is called on it.
                    if (re.SubErrMsg != null && !errmsg.Contains(re.SubErrMsg)) errmsg = errmsg + re.SubErrMsg + " ";
                    // Any other value of SendEmailStat, or a missing key, skips the mail but still
                    // keeps the errmsg update above.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        //错误数据邮件通知
                        StringBuilder eb = new StringBuilder();
                        eb.AppendLine("<span>TBC2C 运行SpaceImageDel时出错:" + style);
                        eb.AppendLine("</br>");
                        // The mail shows ErrMsg alone when there is no sub-message, otherwise
                        // ErrMsg and SubErrMsg joined by a space.
                        eb.AppendLine("出错信息:" + (re.SubErrMsg == null ? re.ErrMsg : re.ErrMsg + " " + re.SubErrMsg));
                        eb.AppendLine("</br>");
                        eb.AppendLine("详细参数: ");
                        eb.AppendLine("</br>");
                        eb.AppendLine("图片IDs= " + rq.PictureIds);
                        eb.AppendLine("</br>");
                        eb.AppendLine("操作人:" + Environment.UserName);
                        eb.AppendLine("</br>");
                        eb.AppendLine("操作机号:" + Environment.MachineName);
                        eb.AppendLine("</br>");
                        eb.AppendLine("</span>");

                        // The first three ErrSendMail arguments come from GetEmailRole for this
                        // mall with the codes "F", "T" and "C" in that order.
                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"),
                          Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"),
                          Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"),
                           "TBC2C 运行SpaceImageDel时出错", eb.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // This path mails the exception message instead of the API error fields, and its
                // heading leaves out the style text.
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    //错误数据邮件通知
                    StringBuilder eb = new StringBuilder();
                    eb.AppendLine("<span>TBC2C 运行SpaceImageDel时出错:");
                    eb.AppendLine("</br>");
                    eb.AppendLine("出错信息:" + ex.Message);
                    eb.AppendLine("</br>");
                    eb.AppendLine("详细参数: ");
                    eb.AppendLine("</br>");
                    eb.AppendLine("图片IDs= " + rq.PictureIds);
                    eb.AppendLine("</br>");
                    eb.AppendLine("操作人:" + Environment.UserName);
                    eb.AppendLine("</br>");
                    eb.AppendLine("操作机号:" + Environment.MachineName);
                    eb.AppendLine("</br>");
                    eb.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"),
                      Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"),
                      Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"),
                       "TBC2C 运行SpaceImageDel时出错", eb.ToString());
                }
                 
                // The exception message is added after the mail is sent, using the same duplicate
                // check as the response path.
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
            }
        }

        /// <summary>
        /// The upload goes through SyncClient.ItemPropimgUploadExecute2 with proItem. req3 supplies
        /// the item id that appears in the error mail.
        /// </summary>
        public void SkuImageUpload(long IID, string styleID, string colrID, string properties, ref string errmsg)
        {

            // If no file exists at the resolved path, the method returns without calling the API
            // or touching errmsg.
            string path = GetPhotoPath(styleID, colrID, 6, false, 0);//获取好货款的小图，专柜图片    
            if (File.Exists(path))
            {
                try
                {


                    Top.Api.Request.ItemPropimgUploadRequest req3 = new Top.Api.Request.ItemPropimgUploadRequest();
                    req3.NumIid = IID;
                    FileInfo fileinfo = new FileInfo(path);
                    Top.Api.Util.FileItem iFile = new Top.Api.Util.FileItem(fileinfo);
                    req3.Image = iFile;   //款式 属性图片
                    req3.Properties = properties;
                    req3.Position = 1;

                    UnionMallSync.tmallsync.ImageItem proItem = new UnionMallSync.tmallsync.ImageItem();
                    proItem.FileName = fileinfo.Name;
                    // proItem carries the file name and the URL form of the local path produced by
                    // ConvertUrl.
                    proItem.ImageUrl = ConvertUrl(path);
                    Log(styleID + colrID + "小图:" + path);


                    Top.Api.Response.ItemPropimgUploadResponse res3 = TaobaoClient.Instance.SyncClient.ItemPropimgUploadExecute2(IID, properties, proItem, 0, 1, TBC2CSetting.UNION_MALL_NAME);
                    if (res3.IsError)
                    {
                        // i counts the retries made while the ban message persists.
                        int i = 0;
                        //API限制
                        while (res3.IsError)
                        {
                            // Only the one-second ban message leads to a retry. Any other error
                            // leaves the loop at once and is reported below.
                            if (res3.SubErrMsg.Contains("This ban will last for 1 more seconds"))
                            {
                                // The method waits 2000 ms before each retry, which is longer than
                                // the one second the ban message names.
                                System.Threading.Thread.Sleep(2000);
                                res3 = TaobaoClient.Instance.SyncClient.ItemPropimgUploadExecute2(IID, properties, proItem, 0, 1, TBC2CSetting.UNION_MALL_NAME);
                                // The check comes after each retry. With i going 0, 1, … 5, the
                                // sixth retry finds i = 5 and breaks. That gives at most seven
                                // calls in all and about 12 seconds of sleep. A retry that
                                // succeeds ends the loop through the while condition.
                                if (i > 4)
                                {
                                    break;
                                }
                                i++;
                            }
                            else
                            {
                                break;
                            }

                        }


                    }
                    // This is reached with an error either when the first call failed on something
                    // other than the ban, or when every retry still failed.
                    if (res3.IsError)
                    {
                        // The failure is logged at level "F" with ErrMsg and ErrCode, while errmsg
                        // receives only the sub-message.
                        Log("Taobao ItemPropimgUploadResponse error msg:" + res3.ErrMsg + "; error code: " + res3.ErrCode, "F");
                        if (res3.SubErrMsg != null)
                        {
                            if (!errmsg.Contains(res3.SubErrMsg))
                            {
                                errmsg = errmsg + res3.SubErrMsg + " ";
                            }

                        }


                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            //错误数据邮件通知
                            StringBuilder sb = new StringBuilder();
                            System.String subject = "TBC2C 运行ItemPropimgUploadResponse时出错";

                            // The mail subject changes when the failure left after the retries is
                            // still the rate ban.
                            if (res3.SubErrMsg.Contains("This ban will last for 1 more seconds"))
                            {
                                subject = "TB款式SKUN小图更新出错,出现1S";

                            }
                            sb.AppendLine("<span>TBC2C 运行ItemPropimgUploadResponse时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + (res3.SubErrMsg == null ? res3.ErrMsg : res3.ErrMsg + " " + res3.SubErrMsg));
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            // The line labelled Sku carries styleID. The colour id is not included
                            // in the mail.
                            sb.AppendLine("商品Sku= " + styleID);
                            sb.AppendLine("</br>");
                            sb.AppendLine("商品IID= " + req3.NumIid);
                            sb.AppendLine("</br>");

                            sb.AppendLine("操作人:" + Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号:" + Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");


                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"),
                              Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"),
                              Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"),
                               subject, sb.ToString());
                        }
                    }


                }
                catch (Exception ex)
                {
                    // Any exception in the first attempt, including one raised while building the
                    // file item or during the API call, leads to exactly one more upload attempt
                    // with no ban retry loop.
                    try
                    {
                        Top.Api.Request.ItemPropimgUploadRequest req3 = new Top.Api.Request.ItemPropimgUploadRequest();
                        req3.NumIid = IID;
                        FileInfo fileinfo = new FileInfo(path);
                        Top.Api.Util.FileItem iFile = new Top.Api.Util.FileItem(fileinfo);
                        req3.Image = iFile;   //款式 属性图片
                        req3.Properties = properties;
                        req3.Position = 1;

                        UnionMallSync.tmallsync.ImageItem proItem = new UnionMallSync.tmallsync.ImageItem();
                        proItem.FileName = fileinfo.Name;
                        proItem.ImageUrl = ConvertUrl(path);
                        // Unlike the first attempt, an error here is reported at once without
                        // checking for the ban message.
                        Top.Api.Response.ItemPropimgUploadResponse res3 = TaobaoClient.Instance.SyncClient.ItemPropimgUploadExecute2(IID, properties, proItem, 0, 1, TBC2CSetting.UNION_MALL_NAME);
                        if (res3.IsError)
                        {
                            Log("Taobao ItemPropimgUploadResponse error msg:" + res3.ErrMsg + "; error code: " + res3.ErrCode, "F");
                            if (res3.SubErrMsg != null)
                            {
                                if (!errmsg.Contains(res3.SubErrMsg))
                                {
                                    errmsg = errmsg + res3.SubErrMsg + " ";
                                }

                            }


                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                //错误数据邮件通知
                                StringBuilder eb = new StringBuilder();
                                eb.AppendLine("<span>TBC2C 运行ItemPropimgUploadResponse时出错:");
                                eb.AppendLine("</br>");
                                eb.AppendLine("出错信息:" + (res3.SubErrMsg == null ? res3.ErrMsg : res3.ErrMsg + " " + res3.SubErrMsg));
                                eb.AppendLine("</br>");
                                eb.AppendLine("详细参数: ");
                                eb.AppendLine("</br>");
                                eb.AppendLine("商品Sku= " + styleID);
                                eb.AppendLine("</br>");
                                eb.AppendLine("商品IID= " + req3.NumIid);
                                eb.AppendLine("</br>");

                                eb.AppendLine("操作人:" + Environment.UserName);
                                eb.AppendLine("</br>");
                                eb.AppendLine("操作机号:" + Environment.MachineName);
                                eb.AppendLine("</br>");
                                eb.AppendLine("</span>");


                                ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"),
                                  Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"),
                                  Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"),
                                   "TBC2C 运行ItemPropimgUploadResponse时出错", eb.ToString());
                            }
                        }
                    }
                    catch
                    {
                        // If the second attempt also throws, the first exception's message goes
                        // into errmsg and into the log, and the log entry is prefixed with
                        // styleID.
                        if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                        Log(styleID + ex.Message, "F");

                    }


                }
            }
        }



        /// <summary>
        /// Returns 0 when SpaceImageDel reported nothing and -1 otherwise. A fresh empty errmsg is
        /// used, so any text in it must come from this delete.
        /// </summary>
        public int PicSpaceDel(int channel, string  imagetype, string para)
        {
            int ret = 0;

            // The ids are selected by channel, image type and para, and the same three values are
            // used again to clear the stored record.
            string imgIds = UMProductBLL.Instance.GetImageids(channel, imagetype, para);
            string errmsg = string.Empty;

            this.SpaceImageDel(imgIds, ref errmsg);
            if (string.IsNullOrEmpty(errmsg))
            {
                ret = 0;
                // Stored ids are removed only after a deletion with no reported error, so ids from
                // a failed deletion stay recorded.
                UMProductBLL.Instance.DelImageids(channel, imagetype, para, "");
            }
            else
                ret = -1;
            return ret;
        }


    }
}
