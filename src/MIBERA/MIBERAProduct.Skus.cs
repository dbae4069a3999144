/*
 * Pushes local product data to a Taobao store through the Top.Api client: barcodes for each
 * listing, adding and deleting SKUs, and SKU stock quantities. Each method fills a Top.Api request
 * and sends it through the shared TaobaoClient.Instance.SyncClient for the mall named in
 * MIBERASetting. Errors go into a caller-owned errmsg string passed by ref, each message added
 * only if the text is not already there, and are logged with the level "F". When the SendEmailStat
 * app setting is "Y", an HTML mail is also sent to recipient lists looked up by role code. SkuDel
 * can call LastSkuUpdate to adjust another SKU and then retry the delete. The two stock methods
 * map a split-style SKU ID back to its source or fake style before matching it against listings
 * and local stock rows.
 */
using System.Text;
using System.Collections.Generic;
using Top.Api.Response;
using Top.Api.Domain;
using Top.Api.Request;
using System;
using System.Linq;
using UnionMallBll;
using UnionMallSync.Taobao;
using System.Configuration;
using System.Data.Common;
using Top.Api;
using System.Collections;

namespace UnionMallSync.MIBERA
{
    public partial class MIBERAProduct : Handler, ISyncProduct
    {
        #region -----------------商品信息 -----------------
        /// <summary>
        /// 设置商品编码
        /// </summary>
        /// <param name="styleID">款式ID</param>
        /// <returns></returns>
        public Request ItemUpdateBarcode(string styleID)
        {
            // The Request returned here is a new instance that this method never fills in.
            // Outcomes show up only in logs and mail, because errmsg is a local variable in this
            // method.
            Request request = new Request();
            string errmsg = "";
            // The listing lookup writes its own errors into the same local errmsg that the barcode
            // calls later add to.
            List<Item> items = GetSearchItem(styleID, ref errmsg, true);

            // An empty styleID or a null lookup result goes to the else branch, which logs and
            // mails that the style is not listed. A non-null empty list matches neither inner
            // branch, so nothing happens at all.
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
                        string BARCODE = "";
                        string SkuNStr = "";
                        string SkunID = "";


                        // A listing with no SKUs is skipped, and no barcode request is sent for
                        // it.
                        if (item.Skus == null)
                            continue;
                        // Builds two comma-joined lists in the same SKU order, each with a
                        // trailing comma. For example, two SKUs with outer IDs A01 and A02 and SKU
                        // IDs 111 and 222 give "A01,A02," and "111,222,".
                        foreach (Sku oSku in item.Skus)
                        {
                            SkuNStr += oSku.OuterId + ",";
                            SkunID += oSku.SkuId + ",";
                        }

                        // The barcode lookup receives the outer-ID list. Its result is sent
                        // unchanged as SkuBarcodes, alongside the SKU-ID list built in the same
                        // loop.
                        BARCODE = UMProductBLL.Instance.GetSkusBarcode(SkuNStr);


                        //API
                        ItemBarcodeUpdateRequest client = new ItemBarcodeUpdateRequest();
                        // The request object is created outside the try block so that the catch
                        // can resend the same request and put its ItemId and barcodes in the mail.
                        try
                        {
                            string strXml = string.Empty;
                            client.ItemId = item.NumIid;
                            client.SkuIds = SkunID;
                            client.SkuBarcodes = BARCODE;
                            ItemBarcodeUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemBarcodeUpdateExecute2(client, MIBERASetting.UNION_MALL_NAME);
                            // On an API error, the sub-error text is preferred for errmsg. When it
                            // is null, the top-level ErrMsg is used instead. Either text is added
                            // only once.
                            if (response.IsError)
                            {
                                Log("Taobao ItemUpdateBarcode error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                if (response.SubErrMsg != null)
                                {
                                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                                        errmsg = errmsg + response.SubErrMsg + " ";
                                }
                                else
                                {
                                    if (!errmsg.Contains(response.ErrMsg))
                                        errmsg = errmsg + response.ErrMsg + " ";
                                }

                                // The comparison is exact. A missing setting reads as null, does
                                // not equal "Y", and so no mail is sent.
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder emailTXT = new StringBuilder();
                                    emailTXT.AppendLine("<span>MIBERA 调用ItemUpdateBarcode方法时出错:");
                                    emailTXT.AppendLine("</br>");
                                    emailTXT.AppendLine("出错信息: " + response.ErrMsg + " " + (response.SubErrMsg == null ? string.Empty : response.SubErrMsg));
                                    emailTXT.AppendLine("</br>");
                                    emailTXT.AppendLine("详细参数: ");
                                    emailTXT.AppendLine("</br>");
                                    emailTXT.AppendLine("商品Sku= " + styleID);
                                    emailTXT.AppendLine("</br>");
                                    emailTXT.AppendLine("商品Iid= " + client.ItemId);
                                    emailTXT.AppendLine("</br>");
                                    emailTXT.AppendLine("商品Desc: " + client.SkuBarcodes);
                                    emailTXT.AppendLine("</br>");
                                    emailTXT.AppendLine("操作人: " + Environment.UserName);
                                    emailTXT.AppendLine("</br>");
                                    emailTXT.AppendLine("操作机号: " + Environment.MachineName);
                                    emailTXT.AppendLine("</br>");
                                    emailTXT.AppendLine("</span>");
                                    // The three recipient lists come from GetEmailRole for this
                                    // mall ID with the role codes "F", "T" and "C", in the order
                                    // ErrSendMail takes them.
                                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 调用ItemUpdateBarcode方法时出错", emailTXT.ToString());

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception message is recorded before the retry decision, so it
                            // stays in errmsg even if the retry succeeds.
                            if (!errmsg.Contains(ex.Message))
                                errmsg = errmsg + ex.Message + " ";
                            // This text matches the Chinese runtime message for a null reference.
                            // Only that case waits 30 seconds and retries the same request once.
                            // A second exception is recorded and the loop moves on to the next
                            // listing.
                            if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                            {
                                // Thread.Sleep blocks the calling thread, so every listing still
                                // left in the outer loop waits as well.
                                System.Threading.Thread.Sleep(30000);
                                try
                                {
                                // The retry resends the same request object with the same ItemId,
                                // SkuIds and SkuBarcodes.
                                ItemBarcodeUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemBarcodeUpdateExecute2(client, MIBERASetting.UNION_MALL_NAME);
                                if (response.IsError)
                                {
                                    Log("Taobao ItemUpdateBarcode error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                    // On this retry path, only a non-null SubErrMsg is added to
                                    // errmsg. ErrMsg reaches only the log line.
                                    if (response.SubErrMsg != null)
                                    {
                                        if (!errmsg.Contains(response.SubErrMsg))
                                            errmsg = errmsg + response.SubErrMsg + " ";
                                    }
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder emailTXT = new StringBuilder();
                                        emailTXT.AppendLine("<span>MIBERA 调用ItemUpdateBarcode方法时出错:");
                                        emailTXT.AppendLine("</br>");
                                        emailTXT.AppendLine("出错信息: " + response.ErrMsg + " " + (response.SubErrMsg == null ? string.Empty : response.SubErrMsg));
                                        emailTXT.AppendLine("</br>");
                                        emailTXT.AppendLine("详细参数: ");
                                        emailTXT.AppendLine("</br>");
                                        emailTXT.AppendLine("商品Sku= " + styleID);
                                        emailTXT.AppendLine("</br>");
                                        emailTXT.AppendLine("商品Iid= " + client.ItemId);
                                        emailTXT.AppendLine("</br>");
                                        emailTXT.AppendLine("商品Desc: " + client.SkuBarcodes);
                                        emailTXT.AppendLine("</br>");
                                        emailTXT.AppendLine("操作人: " + Environment.UserName);
                                        emailTXT.AppendLine("</br>");
                                        emailTXT.AppendLine("操作机号: " + Environment.MachineName);
                                        emailTXT.AppendLine("</br>");
                                        emailTXT.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 调用ItemUpdateBarcode方法时出错", emailTXT.ToString());
                                    }
                                }
                                }
                                catch (Exception retryEx)
                                {
                                    // A failure of the retry itself is only added to errmsg, with
                                    // no log line and no mail.
                                    if (!errmsg.Contains(retryEx.Message))
                                        errmsg = errmsg + retryEx.Message + " ";
                                }
                            }
                            else
                            {
                                // Exceptions other than the null-reference text always send mail
                                // here. The SendEmailStat setting is not checked on this path.
                                StringBuilder emailTXT = new StringBuilder();
                                emailTXT.AppendLine("<span>MIBERA 调用ItemUpdateBarcode方法时出错:");
                                emailTXT.AppendLine("</br>");
                                emailTXT.AppendLine("出错信息: " + ex.Message);
                                emailTXT.AppendLine("</br>");
                                emailTXT.AppendLine("详细参数: ");
                                emailTXT.AppendLine("</br>");
                                emailTXT.AppendLine("商品Sku= " + styleID);
                                emailTXT.AppendLine("</br>");
                                emailTXT.AppendLine("商品Iid= " + client.ItemId);
                                emailTXT.AppendLine("</br>");
                                emailTXT.AppendLine("商品Desc: " + client.SkuBarcodes);
                                emailTXT.AppendLine("</br>");
                                emailTXT.AppendLine("操作人: " + Environment.UserName);
                                emailTXT.AppendLine("</br>");
                                emailTXT.AppendLine("操作机号: " + Environment.MachineName);
                                emailTXT.AppendLine("</br>");
                                emailTXT.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 调用ItemUpdateBarcode方法时出错", emailTXT.ToString());

                            }

                        }

                    }
                }
            }
            else
            {
                // Both the log line and the mail say the style is not listed on this mall. The
                // mail is sent without checking SendEmailStat.
                Log(styleID + "在" + MIBERASetting.UNION_MALL_NAME + "没有上款", "F");
                ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 调用ItemUpdateBarcode方法时出错", styleID + "在" + MIBERASetting.UNION_MALL_NAME + "没有上款");
            }
            // The returned object carries no outcome, so callers cannot tell success from failure
            // through it.
            return request;

        }

        /// <summary>
        /// 添加sku
        /// </summary>
        /// <param name="IID"></param>
        /// <param name="properties"></param>
        /// <param name="price"></param>
        /// <param name="Invy"></param>
        /// <param name="OuterID"></param>
        /// <param name="errmsg"></param>
        /// <returns></returns>
        public bool SkuAdd(long IID, string properties, string price, long Invy, string OuterID, ref string errmsg)
        {
            // The price is passed as a string and the stock as a long, both unchanged. Properties
            // is the marketplace property string that identifies the new SKU.
            Top.Api.Request.ItemSkuAddRequest skuAdd = new Top.Api.Request.ItemSkuAddRequest();
            skuAdd.NumIid = IID;
            skuAdd.Properties = properties;
            skuAdd.Quantity = Invy;
            skuAdd.OuterId = OuterID;
            skuAdd.Price = price;
            try
            {

                // Returns true only when the response carries no error. Both an API error and an
                // exception return false.
                ItemSkuAddResponse response = TaobaoClient.Instance.SyncClient.ItemSkuAddExecute2(skuAdd, MIBERASetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    Log("Taobao SkuAdd error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // The errmsg entry is prefixed with the OuterID, but the duplicate check looks
                    // at the sub-error text alone. If SKU A01 already added error X, a later SKU
                    // B02 with the same error X adds nothing.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                        errmsg = errmsg + OuterID + " SkuAdd " + response.SubErrMsg + " ";
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder emailTXT = new StringBuilder();
                        emailTXT.AppendLine("<span>MIBERA 运行SkuAdd方法时出错:");
                        emailTXT.AppendLine("</br>");
                        // The mail shows only SubErrMsg. The top-level ErrMsg goes to the log line
                        // above.
                        emailTXT.AppendLine("出错信息:" + response.SubErrMsg);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("详细参数: ");
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("商品Iid= " + skuAdd.NumIid);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("商品Skun= " + skuAdd.OuterId);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("商品Properties： " + skuAdd.Properties);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("商品库存： " + skuAdd.Quantity);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("操作人:" + Environment.UserName);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("操作机号:" + Environment.MachineName);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行SkuAdd方法时出错", emailTXT.ToString());
                    }
                    return false;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                // Exceptions are recorded and logged with the OuterID as a prefix. No mail is sent
                // on this path.
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
                Log(OuterID + ex.Message, "F");
                return false;
            }
        }

        /// <summary>
        /// 删除sku
        /// </summary>
        /// <param name="IID"></param>
        /// <param name="props"></param>
        /// <param name="num"></param>
        /// <param name="sku"></param>
        /// <param name="skus"></param>
        /// <param name="errmsg"></param>
        /// <returns></returns>
        public bool SkuDel(long IID, string props, int num, string sku, ref List<Sku> skus, ref string errmsg)
        {

            // Despite the variable name, this is a delete request. ItemNum is also passed later to
            // LastSkuUpdate as the quantity to set.
            Top.Api.Request.ItemSkuDeleteRequest skuUpdate = new Top.Api.Request.ItemSkuDeleteRequest();
            skuUpdate.NumIid = IID;
            skuUpdate.Properties = props;
            skuUpdate.ItemNum = num;
            try
            {
                // This overload takes the API URL, app key, and the secret and session read for
                // the mall ID through TaobaoSetting. The Execute2 calls elsewhere in the class
                // pass only the mall name.
                ItemSkuDeleteResponse response = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(skuUpdate, MIBERASetting.UNION_MALL_NAME, MIBERASetting.TOP_INTERFACE_URL, MIBERASetting.APP_KEY, TaobaoSetting.GetSecretBySQL(MIBERASetting.UNION_MALL_ID), TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));

                if (response.IsError)
                {
                    // The "no SKU found for the given properties" sub-error counts as already
                    // deleted, so the method reports success.
                    if (response.SubErrMsg.Contains("您所传入的属性找不到对应的sku记录"))
                    {
                        return true;
                    }
                    else if (response.SubErrMsg.Contains("上架的数量必须大于0"))
                    {
                        //改上架默认值为1的SKU库存，删除剩下的Sku
                        // The delete is retried once after the interim update.
                        Top.Api.Domain.Item item = GetItem(IID, ref errmsg);
                        // The caller's list is replaced by ref with the SKUs read before the
                        // update, so the caller sees that list and not the post-delete state.
                        skus = item.Skus;
                        bool right = LastSkuUpdate(IID, props, num, sku, skus, ref errmsg);
                        if (right)
                        {
                            response = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(skuUpdate, MIBERASetting.UNION_MALL_NAME, MIBERASetting.TOP_INTERFACE_URL, MIBERASetting.APP_KEY, TaobaoSetting.GetSecretBySQL(MIBERASetting.UNION_MALL_ID), TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));
                            // After the retry, success means either no error or the "not found"
                            // sub-error. If LastSkuUpdate failed, false is returned without a
                            // retry.
                            right = !response.IsError || response.SubErrMsg.Contains("您所传入的属性找不到对应的sku记录");
                        }
                        return right;
                    }

                    // Del is a field outside this method, so the count carries across calls.
                    // Nothing in this method resets it.
                    Del++;

                    Log("Taobao SkuDel error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");

                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder emailTXT = new StringBuilder();
                        emailTXT.AppendLine("<span>MIBERA 运行ItemSkuDeleteResponse时出错:");
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("出错信息:" + response.SubErrMsg);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("详细参数: ");
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("商品SKU= " + sku);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("商品IID= " + skuUpdate.NumIid);
                        emailTXT.AppendLine("</br>");
                        // Adds a tip line when the sub-error mentions the suggested height (size)
                        // property.
                        if (response.SubErrMsg.Contains("建议身高(尺码)"))
                        {
                            emailTXT.AppendLine("TIPS: 请在EO上对该款的扩展属性中的TBBSX相关的“建议身高尺码”填选完整");
                            emailTXT.AppendLine("</br>");
                        }
                        emailTXT.AppendLine("商品属性: " + skuUpdate.Properties);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("操作人:" + Environment.UserName);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("操作机号:" + Environment.MachineName);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemSkuDeleteResponse时出错", emailTXT.ToString());
                    }

                    // Once the shared counter passes 2, this error path returns true. For example,
                    // on the third counted failure Del is 3, and the method reports success even
                    // though the API returned an error.
                    if (Del > 2)
                        return true;

                    return false;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {

                // Exceptions are recorded in errmsg and logged with the item ID before the message
                // is checked.
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
                Log(IID + " -- " + ex.Message, "F");
                // Only these three exact messages, each written as code:subcode:text, lead to
                // delisting the item and returning true. Any other exception returns false. On the
                // response path above, the same conditions never delist.
                if (ex.Message == "isv.item-update-service-error:FORBIDDEN_QUANTITY_ZERO_ERROR:上架的数量必须大于0"
                    || ex.Message == "isv.invalid-parameter:sku-properties:您所传入的属性找不到对应的sku记录"
                    || ex.Message == "isv.item-update-service-error:IC_CHECKSTEP_SPU_NOT_EXIST:您发布的商品无对应产品，请登录“TBBSX网”先行发布产品")
                {
                    itemDelisting(IID, sku, ref errmsg);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion
        #region ---------------- 库存信息 ----------------
        /// <summary>
        /// 更新Sku库存
        /// </summary>
        /// <param name="skunID"></param>
        /// <param name="errmsg"></param>
        public void UpdateSkuQuantity(string skunID, ref string errmsg)
        {
            // The first 11 characters are taken as the style. A split colour match below also
            // reads characters 11–12 as the colour and 13–14 as the size. An ID shorter than 11
            // characters throws here.
            string style = skunID.Substring(0, 11);
            string sourceStyle = string.Empty; string newStyle = string.Empty; string fakeStyle = string.Empty; string oldStyle = string.Empty;

            // A non-null result marks a split style and supplies the keys "sourcestyle",
            // "fakestyle" and "colors". A null result means the style is used as-is.
            IDictionary idc = UMProductBLL.Instance.GetSplitStyleProperty(MIBERASetting.UNION_MALL_ID, style);
            if (idc != null)
            {
                newStyle = style;
                sourceStyle = (string)idc["sourcestyle"];
                fakeStyle = ((string)idc["fakestyle"]).Trim();
                List<SplitColr> scolors = (List<SplitColr>)idc["colors"];

                foreach (SplitColr Color in scolors)
                {
                    // The first colour entry that matches both the split style and the colour
                    // rewrites skunID and ends the loop. With an empty FakeStyle, the source style
                    // and colour are used, otherwise the fake ones. For example, source style P
                    // with colour 02 and size M2 becomes P+"02"+"M2".
                    if (Color.SplitStyle == skunID.Substring(0, 11) && Color.SplitColor == skunID.Substring(11, 2))
                    {
                        skunID = (string.IsNullOrEmpty(Color.FakeStyle) ? Color.SourceStyle : Color.FakeStyle) + (string.IsNullOrEmpty(Color.FakeStyle) ? Color.SourceColor : Color.FakeColor) + skunID.Substring(13, 2);
                        break;
                    }
                }
            }
            else
            {
                sourceStyle = style;
            }

            oldStyle = string.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle;
                
            // Listings are searched by the 11-character style prefix. The rewritten skunID is used
            // only for matching stock rows and for the update call.
            List<Item> items = GetSearchItem(style, ref errmsg, true);
            if (!string.IsNullOrEmpty(style) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
                        style = item.OuterId;
                        List<Sku> skus = item.Skus;
                        long taobaoProdNo = item.NumIid;

                        // The "Delisting" flag acts only on listings that are not already in
                        // stock. The break stops processing the remaining listings of this search
                        // as well.
                        if (UnionMallBll.UMProductBLL.Instance.GetStyle_Specialproperty(MIBERASetting.UNION_MALL_ID, style, "Delisting")
                            && item.ApproveStatus != "instock")
                        {
                            itemDelisting(item.NumIid, style, ref errmsg);
                            break;
                        }
                        //鉴定下架就停止更新库存。由于延迟更新，需求内部人工控制是否可以恢复上架

                        string itemStatus = item.ApproveStatus;

                        //3.更新库存
                        List<UmSkun> invys = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(style, MIBERASetting.UNION_MALL_ID, 3);
                        // When stock rows exist, an in-stock listing gets a whole-style update.
                        // Otherwise only this one SKU is sent, with its on-hand count and
                        // timestamp.
                        if (invys.Count > 0)
                        {
                            if (itemStatus == "instock")
                            {
                                updateSkuInvy(style, ref errmsg);
                            }
                            else
                            {
                                bool isSkuNExist = false;
                                foreach (UmSkun invy in invys)
                                {
                                    if (invy.SkunID == skunID)
                                    {
                                        SkuQuantityUpdate(taobaoProdNo, skunID, invy.Onhand, invy.TimeStamp, ref errmsg, 1);
                                        isSkuNExist = true;
                                        break;
                                    }

                                }
                                // A SKU missing from the stock rows is sent with quantity 0 and an
                                // empty Guid as its timestamp.
                                if (!isSkuNExist)
                                {
                                    SkuQuantityUpdate(taobaoProdNo, skunID, 0, Guid.Empty, ref errmsg, 1);
                                }

                            }

                        }
                        else
                        {
                            // With no stock rows, the method waits 5 seconds and reads again. Only
                            // an on-sale listing that still has no rows has every SKU set to 0 and
                            // is delisted. If rows appear on the second read, nothing is sent in
                            // this call.
                            System.Threading.Thread.Sleep(5000);
                            invys = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(style, MIBERASetting.UNION_MALL_ID, 3);
                            if (itemStatus == "onsale" && invys.Count == 0)
                            {
                                for (int i = 0; i < skus.Count; i++)
                                {
                                    SkuQuantityUpdate(taobaoProdNo, skus[i].OuterId, 0, Guid.Empty, ref errmsg, 1);
                                }
                                Log("延迟5秒后,连续2次获取库存均为0,所以执行下架操作");
                                itemDelisting(taobaoProdNo, style, ref errmsg);
                            }
                        }
                    }
                }
                else
                {
                    // Reached when the search returned an empty list. The loop did not run, so
                    // style is still the original prefix, and the item is handed to _tmallitem to
                    // be added.
                    _tmallitem.TmallItemAdd(style.Substring(0, 11), ref errmsg);
                }

            }
            else
            {
                // A null search result is only logged. No mail is sent on this path.
                Log(style + "在" + MIBERASetting.UNION_MALL_NAME + "更新库存Error", "F");
            }
        }


        /// <summary>
        /// Sends only the positive difference between local stock and the listing's current SKU
        /// quantity, and records each update through saveSkuInvyUpdate.
        /// </summary>
        public void UpdateSkuQuantity2(string skunID, ref string errmsg)
        {
            string style = skunID.Substring(0, 11);
            string sourceStyle = string.Empty; string newStyle = string.Empty; string fakeStyle = string.Empty; string oldStyle = string.Empty;
            // The list holds the single given ID, so the loop body runs once.
            List<string> lstSkunId = new List<string>();
            lstSkunId.Add(skunID);
            foreach (string item in lstSkunId)
            {
                // Here style becomes the full skunID rather than the 11-character prefix. The
                // split-style lookup and the listing search both receive the full ID.
                style = item;
                IDictionary idc = UMProductBLL.Instance.GetSplitStyleProperty(MIBERASetting.UNION_MALL_ID, style);
                if (idc != null)
                {
                    newStyle = style;
                    sourceStyle = (string)idc["sourcestyle"];
                    fakeStyle = ((string)idc["fakestyle"]).Trim();
                    List<SplitColr> scolors = (List<SplitColr>)idc["colors"];

                    foreach (SplitColr Color in scolors)
                    {
                        // Matching still uses the prefix and colour taken from skunID. When a
                        // match is found, skunID is rewritten in the same way as in
                        // UpdateSkuQuantity.
                        if (Color.SplitStyle == skunID.Substring(0, 11) && Color.SplitColor == skunID.Substring(11, 2))
                        {
                            skunID = (string.IsNullOrEmpty(Color.FakeStyle) ? Color.SourceStyle : Color.FakeStyle) + (string.IsNullOrEmpty(Color.FakeStyle) ? Color.SourceColor : Color.FakeColor) + skunID.Substring(13, 2);
                            break;
                        }
                    }
                }
                else
                {
                    sourceStyle = style;
                }

                oldStyle = string.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle;

                // Unlike UpdateSkuQuantity, the search goes through _tmallitem with false as its
                // last argument. An empty result also has no add fallback here.
                List<Item> items = _tmallitem.GetSearchItem(style, ref errmsg, false);
                string tmallParallelListItem = Tools.Instance.getTmallPreSaleItem(style);
                if (!string.IsNullOrEmpty(style) && items != null)
                {
                    if (items.Count > 0)
                    {
                        foreach (Item Item in items)
                        {
                            style = Item.OuterId;
                            List<Sku> skus = Item.Skus;
                            long taobaoProdNo = Item.NumIid;

                            // The "Delisting" flag delists a listing that is not in stock and
                            // stops the loop over listings.
                            if (UnionMallBll.UMProductBLL.Instance.GetStyle_Specialproperty(MIBERASetting.UNION_MALL_ID, style, "Delisting")
                                && Item.ApproveStatus != "instock")
                            {
                                itemDelisting(Item.NumIid, style, ref errmsg);
                                break;
                            }
                            //鉴定下架就停止更新库存。由于延迟更新，需求内部人工控制是否可以恢复上架

                            string itemStatus = Item.ApproveStatus;

                            //3.更新库存
                            List<UmSkun> invys = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(style, MIBERASetting.UNION_MALL_ID, 3);
                            Log("更新库存:"+skunID);
                            if (invys.Count > 0)
                            {
                                bool isSkuNExist = false; string invy_before = ""; string invy_after = "";
                                foreach (UmSkun invy in invys)
                                {
                                    if (invy.SkunID == skunID)
                                    {
                                        long Onhand = invy.Onhand;
                                        foreach (Sku sku in skus)
                                        {
                                            if (sku.OuterId == skunID)
                                            {
                                                invy_before = sku.Quantity.ToString(); invy_after = Onhand.ToString();
                                                long WithHoldQuantity = 0;
                                                // The value becomes a difference rather than an
                                                // absolute count: local on-hand minus the listing's
                                                // quantity minus its withheld quantity. The local
                                                // WithHoldQuantity is 0, so that subtraction changes
                                                // nothing. For example, local 10, listing 6 and
                                                // withheld 1 give 3.
                                                Onhand = (Onhand - WithHoldQuantity) - sku.Quantity - sku.WithHoldQuantity;
                                                // Because errmsg is passed by ref, clearing it also
                                                // clears the caller's accumulated text. The saved
                                                // record then carries only this update's error.
                                                errmsg = "";
                                                // A zero or negative difference sends nothing and
                                                // records nothing.
                                                if (Onhand > 0)
                                                {
                                                    SkuQuantityUpdate2(taobaoProdNo, skunID, Onhand, invy.TimeStamp, ref errmsg, style, 2);
                                                    // Records the channel, the SKU, the before value
                                                    // (listing quantity), the after value (local
                                                    // on-hand), the sent difference, any error, and the
                                                    // stock timestamp.
                                                    UnionMallBll.UMProductBLL.Instance.saveSkuInvyUpdate(MIBERASetting.UNION_MALL_CHANNEL, skunID, invy_before, invy_after, Onhand.ToString(), errmsg, invy.TimeStamp.ToString());
                                                    isSkuNExist = true;
                                                }
                                                // Only the first listing SKU with this outer ID is
                                                // handled. The outer break then stops after the
                                                // first matching stock row.
                                                break;
                                            }
                                        }
                                        break;
                                    }
                                }

                            }
                        }
                    }
                }
                else
                {
                    Log(style + "在" + MIBERASetting.UNION_MALL_NAME + "更新库存Error", "F");
                }
            }
            // This closing log line is written whether or not an update was sent.
            Log("结算:"+skunID);
        }

        /// <summary>
        /// 当最后一个Sku被删除的时候执行的操作
        /// </summary>
        /// <param name="iid"></param>
        /// <param name="props"></param>
        /// <param name="num"></param>
        /// <param name="sku"></param>
        /// <param name="skus"></param>
        /// <param name="errmsg"></param>
        /// <returns></returns>
        private bool LastSkuUpdate(long iid, string props, int num, string sku, List<Sku> skus, ref string errmsg)
        {
            //这里处理，失败则表示调整默认SKU库存也失败，返回false。成功则表示执行删除SKU填否则会立即重新执行，形成递归。
            int n = 0;
            // The local variable n counts successful updates and m limits the mail to one. Both
            // start at 0 in each call, so each reaches at most 1.
            int m = 0;
            string oldProps = string.Empty;
            string oldPrice = string.Empty;
            // These stay as empty strings when no other zero-stock SKU exists. The update is then
            // sent with empty properties, price and outer ID.
            string oldOuterId = string.Empty;

            // Picks the first SKU that is not the one being deleted and that has quantity 0.
            foreach (Sku sku1 in skus)
            {
                if (sku1.OuterId != sku && sku1.Quantity == 0)
                {
                    oldProps = sku1.Properties;
                    oldPrice = sku1.Price;
                    oldOuterId = sku1.OuterId;
                    break;
                }
            }

            Top.Api.Request.ItemSkuUpdateRequest skuUpdate = new Top.Api.Request.ItemSkuUpdateRequest();
            skuUpdate.NumIid = iid;
            skuUpdate.OuterId = oldOuterId;
            // The SKU keeps its own OuterId and is updated with the properties and price
            // taken from the zero-stock SKU found above.
            skuUpdate.Quantity = num;
            skuUpdate.Properties = oldProps;
            skuUpdate.Price = oldPrice;
            
            try
            {
                // Uses the same explicit URL, key, secret and session overload as the delete in
                // SkuDel.
                ItemSkuUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemSkuUpdateExecute(skuUpdate, MIBERASetting.UNION_MALL_NAME, MIBERASetting.TOP_INTERFACE_URL, MIBERASetting.APP_KEY, TaobaoSetting.GetSecretBySQL(MIBERASetting.UNION_MALL_ID), TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));
                if (response.IsError)
                {
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                        errmsg = errmsg + response.SubErrMsg + " ";

                    if (m == 0 && ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder emailTXT = new StringBuilder();
                        emailTXT.AppendLine("<span>MIBERA 运行LastSkuUpdate时出错:");
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("出错信息:" + response.SubErrMsg);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("详细参数: ");
                        emailTXT.AppendLine("</br>");
                        // The mail identifies the style by the first 11 characters of the first
                        // SKU's outer ID, not by the SKU being deleted.
                        emailTXT.AppendLine("商品SKU= " + skus[0].OuterId.Substring(0, 11));
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("商品IID= " + skuUpdate.NumIid);
                        emailTXT.AppendLine("</br>");
                        // Adds a tip when the sub-error says the item has sales attributes, so its
                        // quantity cannot be changed directly.
                        if (response.SubErrMsg.Contains("宝贝含有销售属性，不能直接修改商品数量"))
                        {
                            emailTXT.AppendLine("TIPS: 运行SkuDel方法删除Skun后,该款式其他Skuns的总库存之和为0，上架数量不能少于0");
                            emailTXT.AppendLine("</br>");
                        }
                        emailTXT.AppendLine("操作人:" + Environment.UserName);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("操作机号:" + Environment.MachineName);
                        emailTXT.AppendLine("</br>");
                        emailTXT.AppendLine("</span>");
                        m++;
                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行LastSkuUpdate时出错", emailTXT.ToString());
                    }
                }
                else n++;
            }
            catch (Exception ex)
            {
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";

                // On an exception, the mail is sent when enabled and false is returned at once.
                // The n/m counters are not consulted.
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder emailTXT = new StringBuilder();
                    emailTXT.AppendLine("<span>MIBERA 运行LastSkuUpdate时出错:");
                    emailTXT.AppendLine("</br>");
                    emailTXT.AppendLine("出错信息:" + ex.Message);
                    emailTXT.AppendLine("</br>");
                    emailTXT.AppendLine("详细参数: ");
                    emailTXT.AppendLine("</br>");
                    emailTXT.AppendLine("商品SKU= " + skus[0].OuterId.Substring(0, 11));
                    emailTXT.AppendLine("</br>");
                    emailTXT.AppendLine("商品IID= " + skuUpdate.NumIid);
                    emailTXT.AppendLine("</br>");
                    emailTXT.AppendLine("操作人:" + Environment.UserName);
                    emailTXT.AppendLine("</br>");
                    emailTXT.AppendLine("操作机号:" + Environment.MachineName);
                    emailTXT.AppendLine("</br>");
                    emailTXT.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行LastSkuUpdate时出错", emailTXT.ToString());
                }
                return false;
            }

            // True only if the update call returned without an error.
            if (n != 0)
                return true;
            else
                return false;
        }

        #endregion


    }
}
