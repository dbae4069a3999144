/*
 * Talks to Taobao's open API for one mall: it reads SKUs by merchant outer ID, pushes full item
 * updates, uploads item and SKU property images, deletes property images, and walks on-sale items
 * to refresh their stock. Each API method follows the same path: it builds a request, calls the
 * shared client, and on failure logs at level "F" and appends the sub-error to the caller's ref
 * errmsg. When the SendEmailStat app setting is "Y", it also mails an HTML report to the addresses
 * returned by GetEmailRole for roles "F", "T" and "C". errmsg acts as a running error log that is
 * shared across calls. Image uploads retry while Taobao answers with its one-second ban message.
 */
using Tiger.EShop.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Web;
using System.Threading;
using System.Configuration;

using Top.Api;
using Top.Api.Response;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Util;

using UnionMallSync.tmallsync;
using ImageItem = UnionMallSync.tmallsync.ImageItem;
using UnionMallEntity;
using UnionMallBll;
using UnionMallSync;

namespace UnionMallSync
{
	/// <summary>
	/// 同如Taobao api操作相关类
	/// </summary>
    public partial class TaobaoProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Looks up the SKUs whose merchant outer ID equals skunID. On an API error or an exception
        /// it returns the initial empty list, so an empty result alone does not tell "no SKUs" from
        /// failure; errmsg must be checked too.
        /// </summary>
        public List<Sku> GetSku(string skunID, ref string errmsg)
        {
            SkusCustomGetRequest req = new SkusCustomGetRequest();

            req.OuterId = skunID;
            // Fields names the SKU attributes the API returns. The same string is copied into the
            // error mail as the request detail.
            req.Fields = "sku_id,iid,num_iid,properties,quantity,price,outer_id";

            List<Sku> list = new List<Sku>();

            //同步调用
            try
            {
                SkusCustomGetResponse response = TaobaoClient.Instance.SyncClient.SkusCustomGetExecute2(req, TaobaoSetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    Log("Taobao GetSku error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");

                    // errmsg is a space-separated accumulator. A sub-error is appended only when
                    // its text is not already in errmsg, so the same failure repeated across calls
                    // shows up once. errmsg must be non-null, because Contains is called on it.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";

                    // Mail is sent only when the app setting is exactly "Y"; any other value, or a
                    // missing key, skips it. The body is HTML fragments joined line by line. It
                    // carries the requested fields, the outer ID, and the OS user and machine name
                    // of the running process.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder content = new StringBuilder();

                        content.AppendLine("<span>" + "淘宝 运行SkusCustomGetResponse时出错:");
                        content.AppendLine("</br>");
                        content.AppendLine("出错信息:" + response.SubErrMsg);
                        content.AppendLine("</br>");
                        content.AppendLine("详细参数: ");
                        content.AppendLine("</br>");
                        content.AppendLine(req.Fields);
                        content.AppendLine("</br>");
                        content.AppendLine("商品OuterId= " + req.OuterId);
                        content.AppendLine("</br>");
                        content.AppendLine("操作人: " + System.Environment.UserName);
                        content.AppendLine("</br>");
                        content.AppendLine("操作机号: " + System.Environment.MachineName);
                        content.AppendLine("</br>");
                        content.AppendLine("</span>");

                        // The recipients come from GetEmailRole for this mall with the role codes
                        // "F", "T" and "C". They are passed in that order as the first three
                        // arguments of ErrSendMail.
                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行SkusCustomGetResponse方法时出错", content.ToString());
                    }
                }
                else
                {
                    // Only this success branch replaces the empty list with the API's result.
                    list = response.Skus;
                }

            }
            catch (Exception ex)
            {
                // An exception is not mailed here. Its message goes into errmsg, and it is logged
                // with the SKU ID prefixed.
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                Log(skunID + ex.Message, "F");
            }

            return list;
        }

        //在架款式stpls/temai表中的库存
        private void UpdateOnsaleInvy(ref string errmsg)
        {
            // Refreshes stock for every item returned by GetOnSaleItems by calling
            // updateSkuInvyNew with the third argument 1. Items whose OuterId is exactly "Y" are
            // skipped.
            List<Item> alist = GetOnSaleItems(ref errmsg);
            foreach (Item item in alist)
            {
                if (item.OuterId != "Y")
                {
                    try
                    {
                        // An exception for one item is swallowed so the rest of the list is still
                        // processed. Anything updateSkuInvyNew wrote into errmsg stays, but the
                        // exception's own message is not recorded.
                        updateSkuInvyNew(item.OuterId, ref errmsg, 1);
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }

        //下架款式 stpls/temai表中的库存
        public void UpdateDelistingInvy(ref string errmsg)
        {
            List<Item> alist = GetInventoryItems(ref errmsg);
            alist.Clear();
            foreach (Item item in alist)
            {
                if (item.OuterId != "Y")
                {
                    try
                    {
                        updateSkuInvyNew(item.OuterId, ref errmsg, 1);
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Pushes a full item update for IID: title, price, per-SKU quantities, prices, properties,
        /// outer IDs, aliases and description. It returns true only when the API call succeeds and
        /// the follow-up steps inside the try do not throw. changeprops defaults to an empty
        /// string.
        /// </summary>
        public bool ItemUpdate(long IID, string OutID, string Title, string price, string skuQutys, string skuPrices, string skuProps, string props, string inputstr, string inputpids, string propertyalias, string outids, string desc, ref string errmsg, string changeprops = "")
        {
            bool result = false;
            int proalias = 0;

            // req is filled in, but the call below passes the method's own arguments to
            // ItemUpdateOldExecute instead. After that, req is read only for NumIid and
            // PropertyAlias when the error mails are built.
            ItemUpdateRequest req = new ItemUpdateRequest();

            req.NumIid = IID;

            req.Price = price;
            req.SkuPrices = skuPrices;
            req.SkuQuantities = skuQutys;
            req.SkuProperties = skuProps;
            req.Props = props;
            req.InputStr = inputstr;
            req.InputPids = inputpids;
            req.PropertyAlias = propertyalias;//颜色别名
            req.ChangeProp = changeprops;
            req.SkuOuterIds = outids;
            req.HasDiscount = false;

            //去产品名称中的部分特殊字符
            if (Title != string.Empty)
            {
                // The title comes in with HTML entities, so quote entities are turned back into a
                // plain double quote. For example, "&ldquo;New&rdquo;" becomes "\"New\"".
                Title = Title.Replace("&quot;", "\"");
                Title = Title.Replace("&ldquo;", "\""); //左双引号
                Title = Title.Replace("&rdquo;", "\""); //右双引号
                req.Title = Title;
            }

            proalias = req.PropertyAlias == null ? 0 : req.PropertyAlias.Length;

            //同步调用
            try
            {
                // Apart from the decoded Title, every value sent is the caller's argument exactly
                // as received.
                ItemUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemUpdateOldExecute(IID, OutID, Title, price, skuQutys, skuPrices, skuProps, props, inputstr, inputpids, propertyalias, outids, desc, changeprops, TaobaoSetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    Log("Taobao ItemUpdate error msg:" + response.ErrMsg + (response.SubErrMsg != null ? response.SubErrMsg : string.Empty) + "; error code: " + response.ErrCode, "F");

                    // When SubErrMsg is null, or its text is already in errmsg, ErrMsg is appended
                    // instead, with no duplicate check. For example, if errmsg already contains
                    // the sub-error "X", this failure adds ErrMsg plus a space.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " "; else errmsg = errmsg + response.ErrMsg + " ";

                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder content = new StringBuilder();

                        content.AppendLine("<span>" + "淘宝 运行ItemUpdate方法时出错:");
                        content.AppendLine("</br>");
                        content.AppendLine("出错信息:" + response.SubErrMsg);
                        content.AppendLine("</br>");
                        content.AppendLine("详细参数: ");
                        content.AppendLine("</br>");
                        content.AppendLine("商品IID= " + req.NumIid);
                        content.AppendLine("</br>");
                        content.AppendLine("商品OuterId= " + OutID);
                        content.AppendLine("</br>");
                        // The hint about incomplete SKU merchant codes is added when outids is
                        // null or shorter than 15 characters. For example, a 14-character outids
                        // string triggers it and a 15-character one does not.
                        if (outids == null || outids.Length < 15)
                        {
                            content.AppendLine("</br>");
                            content.AppendLine("TIPS: " + "该款式Skun的商家编码没有填写完整，请将其补完");
                            content.AppendLine("</br>");
                        }

                        // This check and the next two match Taobao sub-error texts: sale
                        // properties that disagree with item properties, an illegal SKU price, and
                        // aliases over the 512-byte limit. The first two add a hint; the alias
                        // case adds the alias and its Length.
                        if (response.SubErrMsg.Contains("宝贝销售属性出错（销售属性和商品属性不一致）"))
                        {
                            content.AppendLine("</br>");
                            content.AppendLine("TIPS: " + "该款式在EO中的扩展属性未勾选完整");
                            content.AppendLine("</br>");

                        }

                        if (response.SubErrMsg.Contains("传入的sku价格不合法"))
                        {
                            content.AppendLine("</br>");
                            content.AppendLine("TIPS:" + "请按照esstps表中的价格统一该款式在淘宝上每个Skun的价格");
                            content.AppendLine("</br>");
                        }

                        if (response.SubErrMsg.Contains("别名超过长度限制（总长度不能超过512字节）"))
                        {
                            content.AppendLine("</br>");
                            content.AppendLine("商品属性别名： " + req.PropertyAlias);
                            content.AppendLine("</br>");
                            content.AppendLine("商品属性别名总长度= " + req.PropertyAlias.Length + "字节");
                            content.AppendLine("</br>");
                        }

                        content.AppendLine("操作人: " + System.Environment.UserName);
                        content.AppendLine("</br>");
                        content.AppendLine("操作机号: " + System.Environment.MachineName);
                        content.AppendLine("</br>");
                        content.AppendLine("</span>");

                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemUpdate方法时出错", content.ToString());
                    }
                }
                else
                {
                    // On success it logs the SKU outer IDs and quantities and records the style
                    // for this mall through InsertFireCow. The description is then pushed
                    // separately through TmallItemUpdateDesc, but only when desc is neither null
                    // nor empty.
                    Log("sku " + outids + "数量 " + skuQutys);
                    result = true;

                    // If InsertFireCow or TmallItemUpdateDesc throws, the catch below sets result
                    // back to false even though Taobao has already applied the item update.
                    UMProductBLL.Instance.InsertFireCow(TaobaoSetting.UNION_MALL_ID, OutID);

                    if (desc != string.Empty && desc != null)
                    {
                        TmallItemUpdateDesc(OutID, ref errmsg);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception path mails whenever mail is enabled. It does not use the tip
                // checks, because no response is available here.
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder content = new StringBuilder();

                    content.AppendLine("<span>" + "淘宝 运行ItemUpdate方法时出错:");
                    content.AppendLine("</br>");
                    content.AppendLine("出错信息:" + ex.Message);
                    content.AppendLine("</br>");
                    content.AppendLine("详细参数: ");
                    content.AppendLine("</br>");
                    content.AppendLine("商品IID= " + req.NumIid);
                    content.AppendLine("</br>");
                    content.AppendLine("商品OuterId= " + OutID);
                    content.AppendLine("</br>");
                    content.AppendLine("操作人: " + System.Environment.UserName);
                    content.AppendLine("</br>");
                    content.AppendLine("操作机号: " + System.Environment.MachineName);
                    content.AppendLine("</br>");
                    content.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemUpdate方法时出错", content.ToString());
                }

                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                // The log line keeps the props, input strings and property alias next to the
                // message, so a rejected property payload can be reconstructed from the log.
                Log(OutID + "-props" + props + "-inputstr" + inputstr + "-inputpids" + inputpids + "-propalias" + propertyalias + ex.Message, "F");
                result = false;
            }
            // CancelOnhandMovementByStyle runs only after a fully successful update. It sits
            // outside the try, so an exception from it reaches the caller instead of being logged
            // here.
            if (result)
            {
               TSDK.UMSDKClient.CancelOnhandMovementByStyle(TaobaoSetting.UNION_MALL_CHANNELID, OutID);
            }

            return result;
        }

        /// <summary>
        /// Deletes property image ID from item IID. Success produces no log and no return value; a
        /// failure is reported only through errmsg, the log and the optional mail.
        /// </summary>
        private void SkuImageDel(long IID, long ID, ref string errmsg)
        {
            ItemPropimgDeleteRequest req = new ItemPropimgDeleteRequest();

            req.NumIid = IID;
            req.Id = ID;

            try
            {
                ItemPropimgDeleteResponse response = TaobaoClient.Instance.SyncClient.ItemPropimgDeleteExecute2(req, TaobaoSetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    Log("Taobao SkuImageDel error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");

                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";

                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder content = new StringBuilder();

                        content.AppendLine("<span>" + "淘宝 运行ItemPropimgDeleteResponse时出错:");
                        content.AppendLine("</br>");
                        content.AppendLine("出错信息:" + response.SubErrMsg);
                        content.AppendLine("</br>");
                        content.AppendLine("详细参数: ");
                        content.AppendLine("</br>");
                        content.AppendLine("商品IID= " + req.NumIid);
                        content.AppendLine("</br>");
                        content.AppendLine("商品Id= " + req.Id);
                        content.AppendLine("</br>");
                        content.AppendLine("操作人:" + System.Environment.UserName);
                        content.AppendLine("</br>");
                        content.AppendLine("操作机号:" + System.Environment.MachineName);
                        content.AppendLine("</br>");
                        content.AppendLine("</span>");

                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemPropimgDeleteResponse时出错", content.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here is mailed and added to errmsg but, unlike an API error, it is
                // not logged.
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder content = new StringBuilder();

                    content.AppendLine("<span>" + "淘宝 运行ItemPropimgDeleteResponse时出错:");
                    content.AppendLine("</br>");
                    content.AppendLine("出错信息:" + ex.Message);
                    content.AppendLine("</br>");
                    content.AppendLine("详细参数: ");
                    content.AppendLine("</br>");
                    content.AppendLine("商品IID= " + req.NumIid);
                    content.AppendLine("</br>");
                    content.AppendLine("商品Id= " + req.Id);
                    content.AppendLine("</br>");
                    content.AppendLine("操作人:" + System.Environment.UserName);
                    content.AppendLine("</br>");
                    content.AppendLine("操作机号:" + System.Environment.MachineName);
                    content.AppendLine("</br>");

                    content.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemPropimgDeleteResponse时出错", content.ToString());
                }
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
            }
        }

        /// <summary>
        /// Uploads the colour's SKU property image and binds it to the given properties at position
        /// 1. The photo path comes from GetPhotoPath with slot 6, no split and an empty split
        /// style. If no file exists at that path, nothing is sent and errmsg is left unchanged.
        /// </summary>
        public void SkuImageUpload(long IID,string styleID, string colrID,string properties, ref string errmsg)
        {
              
                string filename = GetPhotoPath(TaobaoSetting.UNION_MALL_ID, styleID, colrID, 6,false,"");

                if (File.Exists(filename))
                {
                    try
                    {
                        ItemPropimgUploadRequest req = new ItemPropimgUploadRequest();

                        req.NumIid = IID;
                        FileInfo fi = new FileInfo(filename);
                        FileItem file = new FileItem(fi);
                        req.Image = file;
                        req.Properties = properties;
                        req.Position = 1;

                        // The ImageItem carries the file name and ConvertUrl of the path. Retries
                        // and the fallback in the catch send this ImageItem through SyncClient
                        // rather than sending req's file through TopClient again.
                        ImageItem image = new ImageItem();
                        image.FileName = fi.Name;
                        image.ImageUrl = ConvertUrl(filename);

                        // The first attempt goes through TopClient, with the session that
                        // GetSessoinBySQL returns for this mall.
                        ItemPropimgUploadResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                        if (response.IsError)
                        {

                            // Only the one-second ban sub-error is retried, each retry after a
                            // 2-second sleep; any other error ends the loop at once. j is compared
                            // after the retry and incremented afterwards, so at most six retries
                            // run: the sixth runs with j = 5, which exceeds 4 and breaks.
                            int j = 0;
                            while (response.IsError)
                            {
                                if (response.SubErrMsg.Contains("This ban will last for 1 more seconds"))
                                {
                                    Thread.Sleep(2000);

                                    response = TaobaoClient.Instance.SyncClient.ItemPropimgUploadExecute2(IID, properties, image, 0, 1, TaobaoSetting.UNION_MALL_NAME);
                                    if (j > 4)
                                    {
                                        break;
                                    }
                                    j++;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        // Reaching here with an error means either a non-ban error or a ban that
                        // outlasted the six retries.
                        if (response.IsError)
                        {
                            Log("Taobao ItemPropimgUploadResponse error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                            if (response.SubErrMsg != null)
                            {
                                if (!errmsg.Contains(response.SubErrMsg))
                                {
                                    errmsg = errmsg + response.SubErrMsg + " ";
                                }
                            }
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder content = new StringBuilder();
                                string mailSubject = "淘宝 运行ItemPropimgUploadResponse时出错";
                               
                                // When the final failure is still the ban message, the mail uses a
                                // separate subject instead of the generic one.
                                if (response.SubErrMsg.Contains("This ban will last for 1 more seconds"))
                                {
                                    mailSubject = "TB款式SKUN小图更新出错,出现1S";
                                }
                                content.AppendLine("<span>" + "淘宝 运行ItemPropimgUploadResponse时出错:");
                                content.AppendLine("</br>");
                                content.AppendLine("出错信息:" + (response.SubErrMsg == null ? response.ErrMsg : response.ErrMsg + " " + response.SubErrMsg));
                                content.AppendLine("</br>");
                                content.AppendLine("详细参数: ");
                                content.AppendLine("</br>");
                                content.AppendLine("商品Sku= " + styleID);
                                content.AppendLine("</br>");
                                content.AppendLine("商品IID= " + req.NumIid);
                                content.AppendLine("</br>");
                                content.AppendLine("操作人:" + System.Environment.UserName);
                                content.AppendLine("</br>");
                                content.AppendLine("操作机号:" + System.Environment.MachineName);
                                content.AppendLine("</br>");
                                content.AppendLine("</span>");

                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), mailSubject, content.ToString());
                            }
                        }       
                    }
                    catch (Exception ex)
                    {
                       
                        // Any exception in the first path, including one thrown inside the retry
                        // loop, triggers one more upload through SyncClient. That attempt uses a
                        // freshly built ImageItem and has no ban retry.
                        try
                        { 
                        ItemPropimgUploadRequest req = new ItemPropimgUploadRequest();
                        req.NumIid = IID;
                        FileInfo fi = new FileInfo(filename);
                        FileItem file = new FileItem(fi);
                        req.Image = file;
                        req.Properties = properties;
                        req.Position = 1;
                        
                        ImageItem image = new ImageItem();
                        image.FileName = fi.Name;
                        image.ImageUrl = ConvertUrl(filename);
                        ItemPropimgUploadResponse response = TaobaoClient.Instance.SyncClient.ItemPropimgUploadExecute2(IID, properties, image, 0, 1, TaobaoSetting.UNION_MALL_NAME);
                        if (response.IsError)
                            {
                          
                                Log("Taobao ItemPropimgUploadResponse error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                if (response.SubErrMsg != null)
                                {
                                    if (!errmsg.Contains(response.SubErrMsg))
                                    {
                                        errmsg = errmsg + response.SubErrMsg + " ";
                                    }
                                }
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder content = new StringBuilder();

                                    content.AppendLine("<span>" + "淘宝 运行ItemPropimgUploadResponse时出错:");
                                    content.AppendLine("</br>");
                                    content.AppendLine("出错信息:" + (response.SubErrMsg == null ? response.ErrMsg : response.ErrMsg + " " + response.SubErrMsg));
                                    content.AppendLine("</br>");
                                    content.AppendLine("详细参数: ");
                                    content.AppendLine("</br>");
                                    content.AppendLine("商品Sku= " + styleID);
                                    content.AppendLine("</br>");
                                    content.AppendLine("商品IID= " + req.NumIid);
                                    content.AppendLine("</br>");
                                    content.AppendLine("操作人:" + System.Environment.UserName);
                                    content.AppendLine("</br>");
                                    content.AppendLine("操作机号:" + System.Environment.MachineName);
                                    content.AppendLine("</br>");
                                    content.AppendLine("</span>");

                                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemPropimgUploadResponse时出错", content.ToString());
                                }
                            }
                           
                        }
                        catch
                        {
                            // If the fallback also throws, errmsg and the log get the original
                            // exception's message, not the fallback's.
                            if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                            Log(styleID + ex.Message, "F");
                        }
                    
                    }

                }
         
        }

        /// <summary>
        /// Uploads one item image for the style and colour, using sort as the position; sort 1 also
        /// marks it as the main image. Returns the local photo path on success and "error" on any
        /// API failure or exception. When no file exists at the path, nothing is uploaded and the
        /// path is still returned.
        /// </summary>
        public string ItemImangeUpload(long IID, string styleID, string colrID, int sort, ref string errmsg,bool split =false, string tbsplitstyle="")
        {
            string filename = string.Empty;
            try
            {
                ItemImgUploadRequest req = new ItemImgUploadRequest();
                req.NumIid = IID;
                // split and tbsplitstyle are used only to choose the photo path.
                filename = GetPhotoPath(TaobaoSetting.UNION_MALL_ID, styleID, colrID, sort,split,tbsplitstyle);

                if (File.Exists(filename))
                {
                    ImageItem imageitem = new ImageItem();

                    FileInfo fi = new FileInfo(filename);
                    FileItem file = new FileItem(fi);
                    req.Image = file;

                    imageitem.FileName = fi.Name;
                    imageitem.ImageUrl = ConvertUrl(filename);

                    if (sort == 1) req.IsMajor = true; else req.IsMajor = false;

                    req.Position = sort;

                    ItemImgUploadResponse response =null; 

                    // The main image first goes through TopClient with the mall session and req's
                    // file; other positions go through SyncClient with the ImageItem. Retries
                    // always use SyncClient with req's position and major flag, so a retried main
                    // image is still sent as major at position 1.
                    if (sort==1) response=TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                    else  response=TaobaoClient.Instance.SyncClient.ItemImgUploadExecute2(req.NumIid.Value, imageitem, req.Position.Value, req.IsMajor.Value, TaobaoSetting.UNION_MALL_NAME);

                
                    if (response.IsError)
                    {
                        // j is incremented before the ban check and compared after the retry. At
                        // most 11 retries therefore run, each after a 3-second sleep, about 33
                        // seconds in the worst case. Any other sub-error stops the loop
                        // immediately.
                        int j=0;
                        while (response.IsError)
                        {
                            j++;
                            if (response.SubErrMsg.Contains("This ban will last for 1 more seconds"))
                            {
                                Thread.Sleep(3000);

                                response = TaobaoClient.Instance.SyncClient.ItemImgUploadExecute2(req.NumIid.Value, imageitem, req.Position.Value, req.IsMajor.Value, TaobaoSetting.UNION_MALL_NAME);
                            }
                            else
                            {
                                break;
                            }
                            if (j > 10)
                            {
                                break;
                            }
                        }

                        if (response.IsError)
                        {
                            Log("Taobao ItemImangeUpload error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");

                            if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";

                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder content = new StringBuilder();

                                content.AppendLine("<span>" + "淘宝 运行ItemImangeUpload方法时出错:");
                                content.AppendLine("</br>");
                                content.AppendLine("出错信息:" + response.SubErrMsg);
                                content.AppendLine("</br>");
                                content.AppendLine("详细参数: ");
                                content.AppendLine("</br>");
                                content.AppendLine("商品Sku= " + styleID);
                                content.AppendLine("</br>");
                                content.AppendLine("商品IID= " + req.NumIid);
                                content.AppendLine("</br>");
                                content.AppendLine("操作人:" + System.Environment.UserName);
                                content.AppendLine("</br>");
                                content.AppendLine("操作机号:" + System.Environment.MachineName);
                                content.AppendLine("</br>");
                                content.AppendLine("</span>");

                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemImangeUpload方法时出错", content.ToString());
                            }
                            // Replacing the path with "error" lets callers detect a failed upload
                            // from the return value alone.
                            filename = "error";
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Unlike SkuImageUpload, an exception here gets no second attempt: it is logged,
                // optionally mailed, and the return value becomes "error". The mail uses the IID
                // argument because req is scoped to the try block.
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                Log(styleID + ex.Message, "F");

                //发邮件
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder content = new StringBuilder();

                    content.AppendLine("<span>" + "淘宝 运行ItemImangeUpload方法时出错:");
                    content.AppendLine("</br>");
                    content.AppendLine("出错信息:" + ex.Message);
                    content.AppendLine("</br>");
                    content.AppendLine("详细参数: ");
                    content.AppendLine("</br>");
                    content.AppendLine("商品Sku= " + styleID);
                    content.AppendLine("</br>");
                    content.AppendLine("商品IID= " + IID);
                    content.AppendLine("</br>");
                    content.AppendLine("操作人:" + System.Environment.UserName);
                    content.AppendLine("</br>");
                    content.AppendLine("操作机号:" + System.Environment.MachineName);
                    content.AppendLine("</br>");
                    content.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemImangeUpload方法时出错", content.ToString());
                }
                filename = "error";
            }

            return filename;
        }    
    }
}
