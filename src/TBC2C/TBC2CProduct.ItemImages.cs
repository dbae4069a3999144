/*
 * Refreshes a Taobao item's gallery from local style photos: the item is fetched, every gallery
 * image after the first is deleted, and photo paths are tried in order until five positions are
 * filled. GetItem, ItemImageDel and ItemImangeUpload each call the Taobao API and share the
 * caller's ref errmsg. Each appends new error text only when errmsg does not already contain it,
 * logs the failure, and sends an HTML error mail when the SendEmailStat app setting is "Y".
 * ItemImageUpdateByProp drives the others in a fixed order: fetch the item, pick style and colour,
 * delete old images, then upload. Style and colour come from a split-style record when one exists,
 * with two fallback lookups for the colour.
 */
namespace UnionMallSync.TBC2C
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Runtime.CompilerServices;
    using Top.Api.Domain;
    using Top.Api.Request;
    using Top.Api.Response;
    using Top.Api.Util;
    using UnionMallBll;
    using UnionMallSync.tmallsync;
    using ImageItem = UnionMallSync.tmallsync.ImageItem;

    public partial class TBC2CProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Keeps the item's first gallery image, deletes the rest, then uploads photos for the
        /// chosen style and colour. Nothing happens when GetItem returns null or the item has no
        /// OuterId. errmsg must be non-null, because every helper calls Contains on it.
        /// </summary>
        private void ItemImageUpdateByProp(long IID, ref string errmsg)
        {
            // GetItem returns null only after an exception; an API error response yields an empty
            // Item, and that Item goes on through this method.
            Item item = this.GetItem(IID, ref errmsg);
            if (item != null)
            {
                long numIid;
                string outerId;
                string defaultColor = string.Empty;
                // A null alias string becomes a single empty entry, which the alias loop below
                // skips.
                string[] propertyAliases = (item.PropertyAlias ?? string.Empty).Split(new char[] { ';' });
                numIid = item.NumIid;
                outerId = item.OuterId;
                string tempStyle = string.Empty;
                string sourceStyle = string.Empty;
                string fakeStyle = string.Empty;
                string photoStyle = string.Empty;
                // When a split-style record exists for the outer id, its source style, trimmed
                // fake style and default colour are used. Otherwise the outer id itself is the
                // source style.
                IDictionary splitStyleProperty = UMProductBLL.Instance.GetSplitStyleProperty(TBC2CSetting.UNION_MALL_ID, outerId);
                if (splitStyleProperty != null)
                {
                    tempStyle = outerId;
                    sourceStyle = (string) splitStyleProperty["sourcestyle"];
                    fakeStyle = ((string) splitStyleProperty["fakestyle"]).Trim();
                    defaultColor = (string) splitStyleProperty["defaultcolor"];
                }
                else
                {
                    sourceStyle = outerId;
                }
                // A non-empty fake style wins when choosing photos; e.g. source "A100" with fake
                // "B200" looks photos up under "B200".
                photoStyle = string.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle;
                // Checked only after the split-style lookup, so that lookup is made even for an
                // empty outer id.
                if (string.IsNullOrEmpty(outerId))
                {
                    return;
                }
                // Colour fallback order is the split-style default colour, then the per-style
                // "UpdateImage" setting, then the style's default colour. Each later lookup runs
                // only while the colour is still empty.
                if (string.IsNullOrEmpty(defaultColor))
                {
                    defaultColor = UMProductBLL.Instance.GetStyleSetting(TBC2CSetting.UNION_MALL_ID, outerId, "UpdateImage");
                }
                if (string.IsNullOrEmpty(defaultColor))
                {
                    defaultColor = UMProductBLL.Instance.GetStyleDefaultColr(outerId);
                }
                List<IDS> colrIds = new List<IDS>();
                // Each alias has the form pid:vid:text, and only entries whose text contains a
                // space are kept. The colour id is the first two characters of the text, e.g.
                // "1627207:28320:01 Black" gives PID "1627207", VID "28320" and ColrID "01".
                for (int i = 0; i < propertyAliases.Length; i++)
                {
                    string[] aliasParts = propertyAliases[i].Split(new char[] { ':' });
                    if (!string.IsNullOrEmpty(propertyAliases[i]) && aliasParts[2].Contains(" "))
                    {
                        IDS ids = new IDS();
                        ids.ColrPID = aliasParts[0];
                        ids.ColrVID = aliasParts[1];
                        ids.ColrID = aliasParts[2].Substring(0, 2);
                        colrIds.Add(ids);
                    }
                }
                List<ItemImg> itemImgs = item.ItemImgs;
                List<PropImg> propImgs = item.PropImgs;
                // Index 0 is skipped, so the first existing image stays while every later one is
                // deleted by its Id. This happens before any upload.
                for (int j = 0; j < itemImgs.Count; j++)
                {
                    if (j != 0)
                    {
                        this.ItemImageDel(numIid, itemImgs[j].Id, ref errmsg);
                    }
                }
                // nowsort is the next gallery position to fill. It starts at 1 and advances only
                // when the upload helper returns a non-empty photo path.
                int nowsort = 1;
                // Photo numbers 1 to 10 are tried in turn, and the loop stops once five paths have
                // come back. Trace: if numbers 1, 2, 4, 5 and 7 return paths, they fill positions
                // 1 to 5, nowsort reaches 6 after number 7, and numbers 8 to 10 are never tried.
                for (int k = 1; k <= 10; k++)
                {
                    // The split flag passes on whether a split-style record was found. Photo
                    // number 1 is the one uploaded as the major image.
                    string photoPath = this.ItemImangeUpload(numIid, photoStyle, defaultColor, k, ref errmsg, splitStyleProperty != null, nowsort);
                    if (!string.IsNullOrEmpty(photoPath))
                    {
                        nowsort++;
                    }
                    if (nowsort == 6)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Fetches one item by numeric id with the listed fields, among them property_alias,
        /// item_img, prop_img and outer_id, which the image update reads. Returns response.Item on
        /// success, the empty Item created below on an API error response, and null after an
        /// exception.
        /// </summary>
        public Item GetItem(long IID, ref string errmsg)
        {
            ItemSellerGetRequest request = new ItemSellerGetRequest();
            request.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,props_name,input_pids,input_str";
            request.NumIid = new long?(IID);
            // Stays an empty Item when the API reports an error, so a null check alone does not
            // reveal that case to callers.
            Item item = new Item();
            try
            {
                // Goes through SyncClient with the mall name, while the delete and the photo-1
                // upload use TopClient with a session fetched for the mall.
                ItemSellerGetResponse response = TaobaoClient.Instance.SyncClient.ItemSellerGetExecute(request, TBC2CSetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    base.Log("Taobao GetItem error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // SubErrMsg is appended with a trailing space only if errmsg does not already
                    // contain it, so repeated failures do not repeat the text.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                    {
                        errmsg = errmsg + response.SubErrMsg + " ";
                    }
                    // Mail is sent only when the setting is exactly "Y". The HTML body lists the
                    // error message, sub-message, item id, requested fields, user name and machine
                    // name. Recipients come from the mall's "F", "T" and "C" email roles.
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        System.Text.StringBuilder msgStr = new System.Text.StringBuilder();
                        msgStr.AppendLine("<span>TBC2C 运行GetItem方法时出错:");
                        msgStr.AppendLine("</br>");
                        msgStr.AppendLine("出错信息:" + response.ErrMsg);
                        msgStr.AppendLine("</br>");
                        msgStr.AppendLine("详细参数: " + response.SubErrMsg);
                        msgStr.AppendLine("</br>");
                        msgStr.AppendLine("商品IID= " + request.NumIid);
                        msgStr.AppendLine("</br>");
                        msgStr.AppendLine("其他参数: " + request.Fields);
                        msgStr.AppendLine("</br>");
                        msgStr.AppendLine("操作人:" + Environment.UserName);
                        msgStr.AppendLine("</br>");
                        msgStr.AppendLine("操作机号:" + Environment.MachineName);
                        msgStr.AppendLine("</br>");
                        msgStr.AppendLine("</span>");
                        this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行GetItem方法时出错", msgStr.ToString());
                    }
                }
                else
                {
                    item = response.Item;
                }
            }
            catch (Exception exp)
            {
                // Exception messages follow the same rule as API sub-messages: appended once, with
                // a trailing space.
                if (!errmsg.Contains(exp.Message))
                {
                    errmsg = errmsg + exp.Message + " ";
                }
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    System.Text.StringBuilder msgStr = new System.Text.StringBuilder();
                    msgStr.AppendLine("<span>TBC2C 运行GetItem方法时出错:");
                    msgStr.AppendLine("</br>");
                    msgStr.AppendLine("出错信息:" + exp.Message);
                    msgStr.AppendLine("</br>");
                    msgStr.AppendLine("详细参数: ");
                    msgStr.AppendLine("</br>");
                    msgStr.AppendLine("商品IID= " + request.NumIid);
                    msgStr.AppendLine("</br>");
                    msgStr.AppendLine("其他参数: " + request.Fields);
                    msgStr.AppendLine("</br>");
                    msgStr.AppendLine("操作人:" + Environment.UserName);
                    msgStr.AppendLine("</br>");
                    msgStr.AppendLine("操作机号:" + Environment.MachineName);
                    msgStr.AppendLine("</br>");
                    msgStr.AppendLine("</span>");
                    this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行GetItem方法时出错", msgStr.ToString());
                }
                // This null is what makes ItemImageUpdateByProp stop before deleting anything.
                item = null;
            }
            return item;
        }

        /// <summary>
        /// Deletes one gallery image from an item through TopClient with the mall's session.
        /// Failures are logged, appended to errmsg and optionally mailed. Nothing is returned, so
        /// callers see failures only through errmsg.
        /// </summary>
        private void ItemImageDel(long iid, long id, ref string errmsg)
        {
            ItemImgDeleteRequest request = new ItemImgDeleteRequest();
            request.Id = new long?(id);
            request.NumIid = new long?(iid);
            // An id of 0 switches the request to the sixth-picture flag and sends Id 1 in place of
            // 0.
            if (id == 0L)
            {
                request.IsSixthPic = true;
                request.Id = new long?(1L);
            }
            try
            {
                ItemImgDeleteResponse response = TaobaoAPI.Instance.TopClient.Execute<ItemImgDeleteResponse>(request, TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
                if (response.IsError)
                {
                    base.Log("Taobao ItemImageDel error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                    {
                        errmsg = errmsg + ((response.SubErrMsg == null) ? string.Empty : (response.SubErrMsg + " "));
                    }
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        System.Text.StringBuilder msgStr = new System.Text.StringBuilder();
                        msgStr.AppendLine("<span>TBC2C 调用ItemImageDel方法时出错:");
                        msgStr.AppendLine("</br>");
                        // Unlike GetItem's mail, this body puts SubErrMsg on the error line and
                        // ErrMsg on the detail line. It also adds the image Id.
                        msgStr.AppendLine("出错信息:" + ((response.SubErrMsg == null) ? string.Empty : response.SubErrMsg));
                        msgStr.AppendLine("</br>");
                        msgStr.AppendLine("详细参数: " + response.ErrMsg);
                        msgStr.AppendLine("</br>");
                        msgStr.AppendLine("商品Iid= " + request.NumIid);
                        msgStr.AppendLine("</br>");
                        msgStr.AppendLine("商品Id= " + request.Id);
                        msgStr.AppendLine("</br>");
                        msgStr.AppendLine("操作人: " + Environment.UserName);
                        msgStr.AppendLine("</br>");
                        msgStr.AppendLine("操作机号: " + Environment.MachineName);
                        msgStr.AppendLine("</br>");
                        msgStr.AppendLine("</span>");
                        this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemImageDel方法时出错", msgStr.ToString());
                    }
                }
            }
            catch (Exception exp)
            {
                if (!errmsg.Contains(exp.Message))
                {
                    errmsg = errmsg + exp.Message + " ";
                }
                // When the exception carries the framework's null-reference message (Chinese
                // locale), the same request is sent once more. An exception from this second call
                // is only added to errmsg.
                if (exp.Message.Contains("未将对象引用设置到对象的实例"))
                {
                    try
                    {
                    ItemImgDeleteResponse response = TaobaoAPI.Instance.TopClient.Execute<ItemImgDeleteResponse>(request, TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
                    if (response.IsError)
                    {
                        base.Log("Taobao ItemImageDel error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                        if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                        {
                            errmsg = errmsg + ((response.SubErrMsg == null) ? string.Empty : (response.SubErrMsg + " "));
                        }
                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            System.Text.StringBuilder msgStr = new System.Text.StringBuilder();
                            msgStr.AppendLine("<span>TBC2C 调用ItemImageDel方法时出错:");
                            msgStr.AppendLine("</br>");
                            msgStr.AppendLine("出错信息:" + ((response.SubErrMsg == null) ? string.Empty : response.SubErrMsg));
                            msgStr.AppendLine("</br>");
                            msgStr.AppendLine("详细参数: " + response.ErrMsg);
                            msgStr.AppendLine("</br>");
                            msgStr.AppendLine("商品Iid= " + request.NumIid);
                            msgStr.AppendLine("</br>");
                            msgStr.AppendLine("商品Id= " + request.Id);
                            msgStr.AppendLine("</br>");
                            msgStr.AppendLine("操作人: " + Environment.UserName);
                            msgStr.AppendLine("</br>");
                            msgStr.AppendLine("操作机号: " + Environment.MachineName);
                            msgStr.AppendLine("</br>");
                            msgStr.AppendLine("</span>");
                            this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemImageDel方法时出错", msgStr.ToString());
                        }
                    }
                    }
                    catch (Exception retryExp)
                    {
                        if (!errmsg.Contains(retryExp.Message))
                            errmsg = errmsg + retryExp.Message + " ";
                    }
                }
            }
        }

        /// <summary>
        /// Copies one local style photo to a uniquely named file, uploads it to the item at
        /// position nowsort, then deletes the copy. Returns the path from GetPhotoPath whether or
        /// not the file existed or the upload succeeded. The return value stays empty only if
        /// GetPhotoPath returned empty or threw.
        /// </summary>
        public string ItemImangeUpload(long IID, string styleID, string colrID, int sort, ref string errmsg, bool split = false, int nowsort = 0)
        {
            string photoObj = string.Empty;
            try
            {
                string json = string.Empty;
                string url = string.Empty;
                string result = string.Empty;
                string picpath = string.Empty;
                ItemImgUploadRequest request = new ItemImgUploadRequest();
                request.NumIid = new long?(IID);
                // The path depends on style, colour, photo number, split flag and position, all
                // passed through unchanged.
                photoObj = this.GetPhotoPath(styleID, colrID, sort, split, nowsort);
                // A missing file means no API call and no error text, yet the path is still
                // returned and counts as a filled position for ItemImageUpdateByProp.
                if (File.Exists(photoObj))
                {
                    string fileName = photoObj;
                    string strSource = ".jpg";
                    // Ticks are inserted before the extension, lower case first and then upper
                    // case; e.g. "A100_01.jpg" becomes "A100_01" followed by the tick count and
                    // ".jpg". A name with neither extension keeps its path, so File.Copy onto
                    // itself throws and the catch block records it.
                    string lowerTicked = fileName.Replace(strSource, DateTime.Now.Ticks.ToString() + ".jpg");
                    string oldValue = ".JPG";
                    string newFile = lowerTicked.Replace(oldValue, DateTime.Now.Ticks.ToString() + ".JPG");
                    File.Copy(photoObj, newFile);
                    ImageItem imageItem;
                    imageItem = new ImageItem();
                    FileInfo file = new FileInfo(newFile);
                    // The FileItem carries the file for the TopClient call. The ImageItem, with
                    // the copy's name and the URL from ConvertUrl, carries it for the SyncClient
                    // call.
                    FileItem fileItem = new FileItem(file);
                    request.Image = fileItem;
                    imageItem.FileName = file.Name;
                    imageItem.ImageUrl = this.ConvertUrl(newFile);
                    // Only photo number 1 is marked major, whatever position it lands in.
                    if (sort == 1)
                    {
                        request.IsMajor = true;
                    }
                    else
                    {
                        request.IsMajor = false;
                    }
                    // The position is the fill counter, not the photo number. With the default
                    // nowsort of 0, position 0 is sent.
                    request.Position = nowsort;
                    ItemImgUploadResponse response = null;
                    // Photo 1 goes through TopClient with the mall session. Every other photo goes
                    // through SyncClient's ItemImgUploadExecute2 with the mall name, taking
                    // position and major flag from the request.
                    if (sort == 1)
                    {
                        response = TaobaoAPI.Instance.TopClient.Execute<ItemImgUploadResponse>(request, TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
                    }
                    else
                    {
                        response = TaobaoClient.Instance.SyncClient.ItemImgUploadExecute2(request.NumIid.Value, imageItem, request.Position.Value, request.IsMajor.Value, TBC2CSetting.UNION_MALL_NAME);
                    }
                    // Runs after the API call returns and before the response is examined, so the
                    // copy is gone even when the response is an error.
                    File.Delete(newFile);
                    if (response.IsError)
                    {
                        base.Log("Taobao ItemImangeUpload error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                        // Sub-messages for position 6 are still logged and mailed but are not
                        // added to errmsg.
                        if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg) && (request.Position.GetValueOrDefault() != 6L))
                        {
                            errmsg = errmsg + response.SubErrMsg + " ";
                        }
                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            System.Text.StringBuilder msgStr = new System.Text.StringBuilder();
                            msgStr.AppendLine("<span>TBC2C 运行ItemImangeUpload方法时出错:");
                            msgStr.AppendLine("</br>");
                            msgStr.AppendLine("出错信息:" + response.SubErrMsg);
                            msgStr.AppendLine("</br>");
                            msgStr.AppendLine("详细参数: ");
                            msgStr.AppendLine("</br>");
                            msgStr.AppendLine("商品Sku= " + styleID);
                            msgStr.AppendLine("</br>");
                            msgStr.AppendLine("商品IID= " + request.NumIid);
                            msgStr.AppendLine("</br>");
                            msgStr.AppendLine("操作人:" + Environment.UserName);
                            msgStr.AppendLine("</br>");
                            msgStr.AppendLine("操作机号:" + Environment.MachineName);
                            msgStr.AppendLine("</br>");
                            msgStr.AppendLine("</span>");
                            this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemImangeUpload方法时出错", msgStr.ToString());
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                if (!errmsg.Contains(exp.Message))
                {
                    errmsg = errmsg + exp.Message + " ";
                }
                // Unlike the API error log, this log line puts the style id directly before the
                // exception message.
                base.Log(styleID + exp.Message, "F");
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    System.Text.StringBuilder msgStr = new System.Text.StringBuilder();
                    msgStr.AppendLine("<span>TBC2C 运行ItemImangeUpload方法时出错:");
                    msgStr.AppendLine("</br>");
                    msgStr.AppendLine("出错信息:" + exp.Message);
                    msgStr.AppendLine("</br>");
                    msgStr.AppendLine("详细参数: ");
                    msgStr.AppendLine("</br>");
                    msgStr.AppendLine("商品Sku= " + styleID);
                    msgStr.AppendLine("</br>");
                    msgStr.AppendLine("商品IID= " + IID);
                    msgStr.AppendLine("</br>");
                    msgStr.AppendLine("操作人:" + Environment.UserName);
                    msgStr.AppendLine("</br>");
                    msgStr.AppendLine("操作机号:" + Environment.MachineName);
                    msgStr.AppendLine("</br>");
                    msgStr.AppendLine("</span>");
                    this.ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemImangeUpload方法时出错", msgStr.ToString());
                }
            }
            return photoObj;
        }

        /// <summary>
        /// Returns null for any input; neither argument is read.
        /// </summary>
        public string UpdateItemPPWWPic(string IID, string styleID)
        {
            return null;
        }
    }
}
