/*
 * Pushes one mall's product content to Taobao through the TOP API: SKU property images, item
 * titles, sell points and descriptions, main item images, and seller-paid free shipping on items
 * on sale. The style-based methods first find the listed items with GetSearchItem. They then build
 * values from UMProductBLL lookups and the MALLHTML.WS HTML service, and send them through
 * TaobaoClient.Instance.SyncClient. Most failures are reported instead of thrown: each message is
 * appended to the caller's ref errmsg string unless that string already contains it, logged with
 * level "F", and mailed as an HTML body to recipient lists looked up by the role codes F, T and C.
 * Because errmsg is passed by ref, one string can be threaded through successive calls and then
 * holds each distinct message of the whole run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Caching;
using System.Collections;
using System.Configuration;
using UnionMallSync;
using UnionMallSync.tmallsync;

namespace UnionMallSync.TALRIBEX
{
    public partial class TALRIBEXProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// 上传sku属性图片
        /// </summary>
        /// <param name="IID"></param>
        /// <param name="errmsg"></param>
        public void SkuImageUpload(long IID, string styleID, string colrID, string properties, ref string errmsg)
        {            
            // Resolves the local photo path for this style and colour. When no file exists at that
            // path, the method returns without any API call and leaves errmsg unchanged.
            string photo = TaobaoProduct.GetPhotoPath(TALRIBEXSetting.UNION_MALL_ID, styleID, colrID, 6, false, "");
            if (System.IO.File.Exists(photo))
            {
                // Any exception in the first attempt, including one from the retry below, goes to
                // the catch block, which makes a second upload attempt through a different client.
                try
                {
                    // On this path the request object only supplies NumIid to the error mail. The
                    // upload itself goes through ItemPropimgUploadExecute2 with the ImageItem
                    // built below.
                    Top.Api.Request.ItemPropimgUploadRequest request = new Top.Api.Request.ItemPropimgUploadRequest();
                    request.NumIid = IID;
                    System.IO.FileInfo fileinfo = new System.IO.FileInfo(photo);
                    Top.Api.Util.FileItem f = new Top.Api.Util.FileItem(fileinfo);
                    request.Image = f;
                    request.Properties = properties;
                    request.Position = 1L;

                    // ImageItem carries the file's bare name and a URL that ConvertUrl derives
                    // from the FileItem's file name.
                    ImageItem strImage = new ImageItem();
                    strImage.FileName = fileinfo.Name;
                    strImage.ImageUrl = ConvertUrl(f.GetFileName());
                    Top.Api.Response.ItemPropimgUploadResponse response = TaobaoClient.Instance.SyncClient.ItemPropimgUploadExecute2(IID, properties, strImage, 0, 1, TALRIBEXSetting.UNION_MALL_NAME);

                    if (response.IsError)
                    {
                        // A one-second ban message gets a single retry after a 2-second wait, so
                        // the pause outlasts the ban. If the retry also fails, it falls through to
                        // the error handling below. A null SubErrMsg at this point throws, which
                        // leads to the fallback upload in the catch block.
                        if (response.SubErrMsg.Contains("This ban will last for 1 more seconds"))
                        {
                            System.Threading.Thread.Sleep(2000);
                            response = TaobaoClient.Instance.SyncClient.ItemPropimgUploadExecute2(IID, properties, strImage, 0, 1, TALRIBEXSetting.UNION_MALL_NAME);
                        }
                    }
                    if (response.IsError)
                    {
                        // Only ErrMsg and ErrCode are logged. SubErrMsg goes into errmsg and the
                        // mail instead.
                        Log("Taobao ItemPropimgUploadResponse error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                        if (response.SubErrMsg != null)
                        {
                            // errmsg is a space-separated list, and a message already present as a
                            // substring is not added again. Example: with errmsg "img too big "
                            // and SubErrMsg "img too big", errmsg stays the same.
                            if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                            {
                                errmsg = errmsg + response.SubErrMsg + " ";
                            }
                        }
                        // Mail is sent only when the SendEmailStat app setting is exactly "Y". A
                        // missing key reads as null, so no mail is sent.
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>TALRIBEX 运行ItemPropimgUploadResponse时出错:");
                            sb.AppendLine("</br>");
                            // The mail shows ErrMsg alone when there is no SubErrMsg, and
                            // otherwise ErrMsg followed by SubErrMsg.
                            sb.AppendLine("出错信息:" + (response.SubErrMsg == null ? response.ErrMsg : response.ErrMsg + " " + response.SubErrMsg));
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine("商品Sku= " + styleID);
                            sb.AppendLine("</br>");
                            sb.AppendLine("商品IID= " + request.NumIid);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人:" + Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号:" + Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            // The three recipient lists come from GetEmailRole for this mall with
                            // the role codes F, T and C, passed in that order to ErrSendMail.
                            ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"),
                            "TALRIBEX 运行ItemPropimgUploadResponse时出错", sb.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The fallback rebuilds the request from the same photo and sends it straight
                    // through TaobaoAPI.Instance.TopClient with the mall's TOP session. It does
                    // not go through the SyncClient wrapper.
                    try
                    {
                        Top.Api.Request.ItemPropimgUploadRequest request = new Top.Api.Request.ItemPropimgUploadRequest();
                        request.NumIid = IID;
                        System.IO.FileInfo fileinfo = new System.IO.FileInfo(photo);
                        Top.Api.Util.FileItem f = new Top.Api.Util.FileItem(fileinfo);
                        request.Image = f;
                        request.Properties = properties;
                        request.Position = 1L;

                        // This call and the SyncClient call above go through different clients, so
                        // a failure in the wrapper can still end in a successful upload here.
                        Top.Api.Response.ItemPropimgUploadResponse response = TaobaoAPI.Instance.TopClient.Execute<Top.Api.Response.ItemPropimgUploadResponse>(request, TALRIBEXSetting.TOP_SESSION);
                        if (response.IsError)
                        {
                            Log("Taobao ItemPropimgUploadResponse error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                            if (response.SubErrMsg != null)
                            {
                                // SubErrMsg is already known to be non-null here, so only the
                                // duplicate check stays.
                                if (!errmsg.Contains(response.SubErrMsg))
                                {
                                    errmsg = errmsg + response.SubErrMsg + " ";
                                }
                            }
                            // The error report matches the one for the first attempt, so a reader
                            // of the mail cannot tell which client produced it.
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>TALRIBEX 运行ItemPropimgUploadResponse时出错:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("出错信息:" + (response.SubErrMsg == null ? response.ErrMsg : response.ErrMsg + " " + response.SubErrMsg));
                                sb.AppendLine("</br>");
                                sb.AppendLine("详细参数: ");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Sku= " + styleID);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品IID= " + request.NumIid);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作人:" + Environment.UserName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作机号:" + Environment.MachineName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"),
                                "TALRIBEX 运行ItemPropimgUploadResponse时出错", sb.ToString());
                            }
                        }
                    }
                    catch
                    {
                        // The message recorded is the one from the first attempt's exception,
                        // captured as ex. Whatever the fallback itself threw is discarded.
                        if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                        // The log line puts the style code and the message together with no
                        // separator.
                        Log(styleID + ex.Message, "F");
                    }
                }
            }
        }
        /// <summary>
        /// 更改款式描述
        /// 修改
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="errmsg"></param>
        public void ItemUpdateDesc(string styleID, ref string errmsg)
        {
            // All listed items that match the style are fetched once. Each one gets its own full
            // update pass, and all passes share errmsg.
            List<Top.Api.Domain.Item> items = GetSearchItem(styleID, ref errmsg);
            // A null result or an empty style code is logged and mailed as "not listed" whatever
            // SendEmailStat says. A non-null but empty list does nothing at all, with no log and
            // no mail.
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Top.Api.Domain.Item item in items)
                    {
                        long numid;
                        string outerid, url, defaultcolr;
                        string title = string.Empty;
                        string sellpoint=string.Empty;
                        string price, marketprice;
                        //折扣
                        float discount;

                        // The request is created outside the try so the catch block can resend it
                        // and report its NumIid, Title and Desc after a failure partway through.
                        Top.Api.Request.ItemUpdateRequest req = new Top.Api.Request.ItemUpdateRequest();
                        try
                        {
                            string A_STYLE = string.Empty;
                            string B_STYLE = string.Empty;
                            string F_STYLE = string.Empty;
                            string UpdateStyle = string.Empty;
                            //拆款属性
                            IDictionary splitstyle = UnionMallBll.UMProductBLL.Instance.GetSplitStyleProperty(TALRIBEXSetting.UNION_MALL_ID, styleID);
                            if (splitstyle != null)
                            {
                                A_STYLE = styleID;
                                B_STYLE = (string)splitstyle["sourcestyle"];
                                // The fake style is trimmed so that a blank value counts as empty
                                // when UpdateStyle is chosen below.
                                F_STYLE = ((string)splitstyle["fakestyle"]).Trim();
                                // This colour is replaced at the line that reads the item's outer
                                // id, so the description modules always use the colour found from
                                // the item.
                                defaultcolr = (string)splitstyle["defaultcolor"];
                                title = (string)splitstyle["title"];
                                sellpoint = (string)splitstyle["sellpoint"];
                            }
                            else
                            {
                                // For an ordinary style, the source and the update style are
                                // styleID itself.
                                B_STYLE = styleID;
                            }
                            //判断款号，如果有虚拟款则使用虚拟款，如果没有虚拟款，则使用原款
                            UpdateStyle = string.IsNullOrEmpty(F_STYLE) ? B_STYLE : F_STYLE;
                            //将两个分开，单独获取价格属性
                            price = UnionMallBll.UMProductBLL.Instance.GetstylePrice(TALRIBEXSetting.UNION_MALL_ID, UpdateStyle).ToString("f2");
                            // Both prices are formatted with two decimals, and ".00" is then
                            // stripped from the market price only. Example: 299.00 becomes "299",
                            // while 299.50 stays "299.50". The sale price keeps its decimals for
                            // the title.
                            marketprice = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(TALRIBEXSetting.UNION_MALL_ID, UpdateStyle).ToString("f2");
                            marketprice = marketprice.Replace(".00", "");
    
                            // The item id comes from the Taobao item, not from the database, and
                            // is needed before the request can be sent or retried.
                            numid = item.NumIid;
                            outerid = item.OuterId;
                            // The default colour is looked up by the item's outer id, so two
                            // listed items of one style can get different colours.
                            defaultcolr = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(outerid);
                            // Example: price "149.50" and market price "299" give 149.5 / 299 =
                            // 0.5. A market price of "0" gives infinity, because this is float
                            // division and does not throw.
                            discount = (float.Parse(price) / float.Parse(marketprice));

                            // The back-order date of the update style is fed into title
                            // generation.
                            string BackorderTime = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(UpdateStyle);
                            //如果淘宝上商品的标题为空，则重新生成标题
                            if (string.IsNullOrEmpty(title))
                            {
                                //先看是不是特殊的销售型号，通过taobaosell表进行控制
                                title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(TALRIBEXSetting.UNION_MALL_ID, UpdateStyle.Substring(0, 11),
                                    (int)UnionMallBll.UMTools.taobaoTitleSpecialType.title, 0);
                            }
                            // A title still empty after the special-title lookup is built as title
                            // head plus style name plus the first 8 characters of styleID, then
                            // passed through GetTitle with both prices and the back-order date. A
                            // style code shorter than 8 characters, or an update style shorter
                            // than 11, throws, and the catch block below handles it.
                            if (string.IsNullOrEmpty(title))
                            {
                                //品牌+款名+款式颜色+编号
                                //获取标题不带品牌
                                title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(UpdateStyle, TALRIBEXSetting.UNION_MALL_ID) +
                                    UnionMallBll.UMProductBLL.Instance.GetStyleName(UpdateStyle) + styleID.Substring(0, 8);
                                // GetTitle gets the market price with ".00" already stripped and
                                // the sale price with two decimals.
                                title = Tools.Instance.GetTitle(TALRIBEXSetting.UNION_MALL_ID, title, marketprice, price, BackorderTime, styleID);
                            }

                            //如果淘宝淘宝上商品的副标题为空，则取款表中的副标题
                            if (string.IsNullOrEmpty(sellpoint))
                            {
                                //先看是不是特殊的销售型号，通过taobaosell表进行控制
                                sellpoint = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(TALRIBEXSetting.UNION_MALL_ID, UpdateStyle.Substring(0, 11),
                                    (int)UnionMallBll.UMTools.taobaoTitleSpecialType.sellpoint, 0);
                            }
                            // The fallback sell point is the style description, used only when
                            // Tools.GetLength reports 150 or less. A longer description leaves
                            // sellpoint empty, so no sell point is sent.
                            if (string.IsNullOrEmpty(sellpoint))
                            {
                                // The description is looked up by the first 11 characters of the
                                // update style, which throws for a shorter code.
                                string _sellpoint = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(UpdateStyle.Substring(0, 11));
                                //如果小于150位
                                if (Tools.Instance.GetLength(_sellpoint) <= 150)
                                {
                                    sellpoint = _sellpoint;
                                    // CRLF pairs are removed before lone CR and LF, so "a\r\nb"
                                    // and "a\rb" both become "ab".
                                    sellpoint = sellpoint.Replace("\r\n", "");
                                    sellpoint = sellpoint.Replace("\r", "");
                                    sellpoint = sellpoint.Replace("\n", "");
                                }
                            }
                                
                            // For split styles, the 8-character code prefix in the title is
                            // rewritten to the split style's own code. The fake style's prefix is
                            // replaced first, then the source style's. Example: with a source
                            // prefix "SRC00001" and styleID prefix "NEW00001", the title "Coat
                            // SRC00001" becomes "Coat NEW00001".
                            if (!string.IsNullOrEmpty(A_STYLE) && !string.IsNullOrEmpty(title))
                            {
                                if (!string.IsNullOrEmpty(F_STYLE))
                                    title = title.Replace(F_STYLE.Substring(0, 8), A_STYLE.Substring(0, 8));
                                title = title.Replace(B_STYLE.Substring(0, 8), A_STYLE.Substring(0, 8));
                            }
                            // The HTML service is called for the first 11 characters of styleID.
                            // Its result is sent as the plain description only when the item has
                            // no description modules.
                            MALLHTML.WS dll = new MALLHTML.WS();
                            url = dll.GetHtml(TALRIBEXSetting.UNION_MALL_ID, styleID.Substring(0, 11), string.Empty);
                            // Only line feeds are removed from the HTML; carriage returns stay.
                            url = url.Replace("\n", "");
                            req.NumIid = numid;
                            req.Title = title;
                            // A modular description is rebuilt module by module. Each module's
                            // metadata is kept and its content is replaced with fresh HTML chosen
                            // by moduleName.
                            if (item.DescModules != null)
                            {
                                string DescModules = item.DescModules;
                                string desc = string.Empty;
                                // The JSON must be an array. Any other JSON shape fails the cast
                                // and throws into the catch block.
                                Newtonsoft.Json.Linq.JArray jaEntity = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(DescModules);
                                List<string> html = new List<string>();
                                for (int i = 0; i < jaEntity.Count; i++)
                                {
                                    string content = Tools.Instance.Analysis((string)jaEntity[i]["content"]);
                                    string intros = Tools.Instance.Analysis((string)jaEntity[i]["intros"]);
                                    // moduleId and required are written unquoted into the JSON
                                    // below, so they keep their JSON number and boolean form.
                                    // required is lowercased because Json.NET renders a boolean
                                    // token as "True".
                                    string moduleId = Tools.Instance.Analysis(jaEntity[i]["moduleId"].ToString());
                                    string moduleName = Tools.Instance.Analysis((string)jaEntity[i]["moduleName"]);
                                    string required = Tools.Instance.Analysis(jaEntity[i]["required"].ToString().ToLowerInvariant());
                                    string tplUrls = Tools.Instance.Analysis((string)jaEntity[i]["tplUrls"]);
                                    string type = Tools.Instance.Analysis((string)jaEntity[i]["type"]);
                                    // The placeholder is written with \" escapes because it goes
                                    // straight into a JSON string without passing through
                                    // EscapeJsonText.
                                    string desc_anchor = "<img class=\\\"desc_anchor\\\" id=\\\"desc-module-3\\\" src=\\\"http://a.tbcdn.cn/kissy/1.0.0/build/imglazyload/spaceball.gif\\\" _ks_lazy_width=\\\"1\\\" _ks_lazy_height=\\\"1\\\"/>";
                                    // Several module names share a source. Parameters,
                                    // introduction and merchant notes use base_product. The size
                                    // modules use size. Photo shots and display images combine
                                    // model_photos followed by product_photos. Both recommendation
                                    // modules use photoshow. Any name not listed gets the
                                    // placeholder image.
                                    switch (moduleName)
                                    {
                                        case "商品参数":
                                            // Module content is fetched by the full styleID and
                                            // the item-derived default colour, not by the update
                                            // style.
                                            content = dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.base_product.ToString());
                                            // The HTML is JSON-escaped without outer quotes so it
                                            // can be placed between the quotes in the object built
                                            // below.
                                            content = EscapeJsonText(content);
                                            break;
                                        case "产品介绍":
                                            content = dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.base_product.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "商品实拍":
                                            content = dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.model_photos.ToString());
                                            // The two photo sets are joined before escaping, so
                                            // one escape pass covers both.
                                            content = content + dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.product_photos.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "商品展示图":
                                            content = dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.model_photos.ToString());
                                            content = content + dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.product_photos.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "商品尺码表":
                                            content = dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.size.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "尺码说明":
                                            content = dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.size.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "商家说明":
                                            content = dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.base_product.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "相关推荐":
                                            content = dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.photoshow.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "搭配推荐":
                                            content = dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.photoshow.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "尺寸及试穿":
                                            content = dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.size.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "产品图":
                                            content = dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.product_photos.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "细节图":
                                            content = dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.product_details.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "模特效果图":
                                            content = dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.model_photos.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "自定义":
                                            content = dll.GetHtmltaobaobykey(TALRIBEXSetting.UNION_MALL_ID, styleID, defaultcolr,
                                                UnionMallBll.UMTools.taobaoDescModules.Diy.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        default:
                                            // The placeholder is already escaped, so it skips
                                            // EscapeJsonText.
                                            content = desc_anchor;
                                            break;
                                    }
                                    // Each module object is assembled by string concatenation.
                                    // Besides content, the string fields go in exactly as
                                    // Tools.Analysis returns them, so they must already be valid
                                    // between JSON quotes.
                                    html.Add("{\"content\":\"" + content + "\",\"intros\":\"" + intros + "\",\"moduleId\":" + moduleId + ",\"moduleName\":\"" + moduleName + "\",\"required\":" + required + ",\"tplUrls\":\"" + tplUrls + "\",\"type\":\"" + type + "\"}");
                                }
                                // Example: objects {a} and {b} become "{a},{b},". Adding the
                                // bracket gives "[{a},{b},", dropping the last character gives
                                // "[{a},{b}", and closing gives "[{a},{b}]".
                                foreach (string b in html){
                                    desc = desc + b + ",";
                                }

                                desc = "[" + desc;
                                desc = desc.Substring(0, desc.Length - 1);
                                desc = desc + "]";
                                // Exactly one of DescModules or Desc is set on the request,
                                // depending on whether the item already had description modules.
                                req.DescModules = desc;
                            }
                            else
                            {
                                req.Desc = url;
                            }
                            // The item's current properties are sent back as they are, alongside
                            // the new title and description.
                            req.Props = item.Props;
                            // An empty sell point leaves SellPoint unset on the request, so the
                            // update call gets the request's default value.
                            if (!string.IsNullOrEmpty(sellpoint))
                            {
                                req.SellPoint = sellpoint;
                            } 
                            
                            Top.Api.Response.ItemUpdateResponse response;

                            // Besides NumIid, Title, Props, SellPoint and Desc or DescModules,
                            // every req field passed here keeps the default value of a new
                            // ItemUpdateRequest. The remaining arguments are fixed values.
                            response = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(req.NumIid.Value, req.Title, req.Price, req.SkuQuantities, req.SkuPrices, req.SkuPrices, req.SkuOuterIds, req.Props, req.InputStr, req.InputPids, req.PropertyAlias, req.ChangeProp, req.Desc, "", req.IsOffline, Freight_Payer.empty, Approve_Status.ALL, 0, req.SellPoint, req.DescModules, req.Barcode, req.SkuBarcode, 0, "", "", 7, req.SellerCids, Stuff_Status.EMPTY, req.LocationState, req.LocationCity, TALRIBEXSetting.UNION_MALL_NAME);

                            // For this error, SubErrMsg is preferred in errmsg and ErrMsg is used
                            // only when there is no SubErrMsg. The retry path below appends only
                            // SubErrMsg.
                            if (response.IsError)
                            {
                                Log("Taobao ItemUpdateDesc error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                if (response.SubErrMsg != null)
                                {
                                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";
                                }
                                else
                                {
                                    if (!errmsg.Contains(response.ErrMsg)) errmsg = errmsg + response.ErrMsg + " "  ;
                                }
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder sb = new StringBuilder();
                                    sb.AppendLine("<span>TALRIBEX 调用ItemUpdateDesc方法时出错:");
                                    sb.AppendLine("</br>");
                                    // A missing SubErrMsg is shown as nothing after the ErrMsg,
                                    // not as the word null.
                                    sb.AppendLine("出错信息: " + response.ErrMsg + " " + (response.SubErrMsg == null ? string.Empty : response.SubErrMsg));
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("详细参数: ");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Sku= " + styleID);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Iid= " + req.NumIid);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Title: " + req.Title);
                                    sb.AppendLine("</br>");
                                    // A sub-error about an invalid SKU price adds a hint to the
                                    // mail telling the reader to make every SKU price of the style
                                    // match the esstps table.
                                    if (response.SubErrMsg != null)
                                    {
                                        if (response.SubErrMsg.Contains("传入的sku价格不合法"))
                                        {
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("TIPS:请按照esstps表中的价格统一该款式每个Skun的价格");
                                            sb.AppendLine("</br>");
                                        }
                                    }
                                    // The mail includes Desc, which is null when the item used
                                    // DescModules.
                                    sb.AppendLine("商品Desc: " + req.Desc);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作人: " + Environment.UserName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作机号: " + Environment.MachineName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"),
                                    "TALRIBEX 调用ItemUpdateDesc方法时出错", sb.ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception message is recorded before any retry, so it stays in
                            // errmsg even if the retry succeeds.
                            if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " " ;
                            // This matches the Chinese-localised .NET message for a null
                            // reference. A runtime with another UI language would not match.
                            // HasValue is true only if the failure came after the item id was put
                            // on the request. In that case the request is resent as far as it had
                            // been filled.
                            if (ex.Message.Contains("未将对象引用设置到对象的实例") && req.NumIid.HasValue)
                            {
                                // The retry blocks the calling thread for 30 seconds.
                                System.Threading.Thread.Sleep(30000);

                                // This retry is not inside its own try, so an exception here
                                // leaves the method and skips any remaining items.
                                Top.Api.Response.ItemUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(req.NumIid.Value, req.Title, req.Price, req.SkuQuantities, req.SkuPrices, req.SkuPrices, req.SkuOuterIds, req.Props, req.InputStr, req.InputPids, req.PropertyAlias, req.ChangeProp, req.Desc, "", req.IsOffline, Freight_Payer.empty, Approve_Status.ALL, 0, req.SellPoint, req.DescModules, req.Barcode, req.SkuBarcode, 0, "", "", 7, req.SellerCids, Stuff_Status.EMPTY, req.LocationState, req.LocationCity, TALRIBEXSetting.UNION_MALL_NAME);
                                if (response.IsError)
                                {
                                    Log("Taobao ItemUpdateDesc error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                    if (response.SubErrMsg != null)
                                    {
                                        // Unlike the first attempt, a failed retry with no
                                        // SubErrMsg adds nothing more to errmsg.
                                        if (!errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";
                                    }
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        sb.AppendLine("<span>TALRIBEX 调用ItemUpdateDesc方法时出错:");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("出错信息: " + response.ErrMsg + " " + (response.SubErrMsg == null ? string.Empty : response.SubErrMsg));
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("详细参数: ");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Sku= " + styleID);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Iid= " + req.NumIid);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Title: " + req.Title);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Desc: " + req.Desc);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作人: " + Environment.UserName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作机号: " + Environment.MachineName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"),
                                        "TALRIBEX 调用ItemUpdateDesc方法时出错", sb.ToString());
                                    }
                                }

                            }
                            else
                            {
                                // Any other exception is mailed whatever the SendEmailStat setting
                                // says, with the exception message in place of an API error.
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>TALRIBEX 调用ItemUpdateDesc方法时出错:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("出错信息: " + ex.Message);
                                sb.AppendLine("</br>");
                                sb.AppendLine("详细参数: ");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Sku= " + styleID);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Iid= " + req.NumIid);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Title: " + req.Title);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Desc: " + req.Desc);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作人: " + Environment.UserName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作机号: " + Environment.MachineName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"),
                                "TALRIBEX 调用ItemUpdateDesc方法时出错", sb.ToString());
                            }
                        }
                    }
                }
            }
            else
            {
                // Log and mail carry the same text: the style code plus a note that it is not
                // listed on this mall.
                Log(styleID + "在" + TALRIBEXSetting.UNION_MALL_NAME + "没有上款" , "F");
                ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"),
                "TALRIBEX 调用ItemUpdateDesc方法时出错", styleID + "在" + TALRIBEXSetting.UNION_MALL_NAME + "没有上款");
            }
        }
        /// <summary>
        /// 获取当前淘宝商品的描述信息
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="errmsg"></param>
        /// <returns></returns>
        IDictionary GetStyleIDItem(string styleID, ref string errmsg)
        {
            // This reads only the first matching item. A null or empty search result returns an
            // empty dictionary.
            IDictionary dict = new Hashtable();
            // The search can fill errmsg. The dictionary stays empty when it finds nothing.
            List<Top.Api.Domain.Item> items = GetSearchItem(styleID,ref errmsg);
            if (items != null && items.Count > 0)
            {
                dict.Add("Title", items[0].Title);
                dict.Add("Desc", items[0].Desc);
                // ID holds the item's NumIid as a boxed long.
                dict.Add("ID", items[0].NumIid);
                dict.Add("Price", items[0].Price);
            }
            return dict;

        }
        /// <summary>
        /// Runs a description update for every on-sale item and then every inventory item, keyed by
        /// outer id, sharing one errmsg. A null list from either fetch makes the foreach throw, and
        /// that exception is not caught here.
        /// </summary>
        private void ItemUpdateDescAll(ref string errmsg)
        {
            List<Top.Api.Domain.Item> itemonsale = GetOnSaleItems(ref errmsg);
            foreach (Top.Api.Domain.Item itm in itemonsale)
            {
                // The update used here is TmallItemUpdateDesc, not ItemUpdateDesc above.
                TmallItemUpdateDesc(itm.OuterId, ref errmsg);
            }
            List<Top.Api.Domain.Item> iteminventroy = GetInventoryItems(ref errmsg);
            foreach (Top.Api.Domain.Item itm in iteminventroy)
            {                
                TmallItemUpdateDesc(itm.OuterId, ref errmsg);
            }
        }
        /// <summary>
        /// 更改当前款式淘宝已有商品图片
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="errmsg"></param>
        public void ItemImageUpdate(string styleID, ref string errmsg)
        {
            // ItemImageUpdate has no try block, so exceptions from lookups, deletes or uploads
            // leave the method.
            List<Top.Api.Domain.Item> items = GetSearchItem(styleID, ref errmsg);
            // A null result or an empty style code is only logged here; nothing is mailed, unlike
            // ItemUpdateDesc.
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Top.Api.Domain.Item item in items)
                    {
                        long numid;
                        string defaultcolr = string.Empty;
                        string A_STYLE = string.Empty;
                        string B_STYLE = string.Empty;
                        string F_STYLE = string.Empty;
                        string UpdateStyle = string.Empty;
                        // The split-style lookup is repeated for each matching item.
                        IDictionary splitstyle = UnionMallBll.UMProductBLL.Instance.GetSplitStyleProperty(TALRIBEXSetting.UNION_MALL_ID, styleID);
                        if (splitstyle != null)
                        {
                            A_STYLE = styleID;
                            B_STYLE = (string)splitstyle["sourcestyle"];
                            F_STYLE = ((string)splitstyle["fakestyle"]).Trim();
                            defaultcolr = (string)splitstyle["defaultcolor"];
                        }
                        else
                        {
                            B_STYLE = styleID;
                        }
                        //判断款号，如果有虚拟款则使用虚拟款，如果没有虚拟款，则使用原款
                        UpdateStyle = string.IsNullOrEmpty(F_STYLE) ? B_STYLE : F_STYLE;

                        numid = item.NumIid;

                        // The colour comes first from the split-style record, then from the
                        // style's "UpdateImage" setting, then from the style's default colour.
                        // Each fallback is used only when the one before it gave null or empty.
                        if (string.IsNullOrEmpty(defaultcolr)) defaultcolr = UnionMallBll.UMProductBLL.Instance.GetStyleSetting(TALRIBEXSetting.UNION_MALL_ID, styleID, "UpdateImage");
                        if (string.IsNullOrEmpty(defaultcolr)) defaultcolr = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleID);

                        List<Top.Api.Domain.ItemImg> imgs = item.ItemImgs;
                        // Every image except the one at index 0 is deleted before uploading, so
                        // the first image stays and the new uploads are added after it. A null
                        // image list throws here.
                        for (int i = 0; i < imgs.Count; i++)
                        {
                            if (i != 0)
                            {
                                ItemImageDel(numid, imgs[i].Id, ref errmsg); 
                            }
                        }
                        int count = 0;
                        // Picture indices 1 to 10 are tried in order, and the loop stops once 5
                        // uploads have returned an id. Example: if indices 1, 3, 4, 6 and 7
                        // succeed, the loop ends after index 7. With fewer than 5 successes, all
                        // 10 are tried.
                        for (int i = 1; i <= 10; i++)
                        {
                            // UpdateStyle is cut to 11 characters, and a shorter code is used whole.
                            // The flag tells the upload whether the style is a split style.
                            string id = ItemImangeUpload(numid, UpdateStyle.Length > 11 ? UpdateStyle.Substring(0, 11) : UpdateStyle, defaultcolr, i, ref errmsg, (splitstyle == null ? false : true));
                            // A null or empty id counts as a failed upload and does not count
                            // toward the 5.
                            if (!string.IsNullOrEmpty(id))
                            {
                                count++;
                            }
                            //上传张数
                            if (count == 5)
                            { 
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // An empty search result is logged the same way as a missing style code.
                    Log(styleID + "在" + TALRIBEXSetting.UNION_MALL_NAME + "没有上款" , "F");
                }
            }
            else
            {
                Log(styleID + "在" + TALRIBEXSetting.UNION_MALL_NAME + "没有上款", "F");
            }
        }
        /// <summary>
        /// Sets seller-paid shipping on every on-sale item by outer id and returns a result text
        /// for display.
        /// </summary>
        public string UpdateOnSaleFreeShipping(ref string errmsg)
        {
            string returnstr = string.Empty;
            try
            {
                // A null list throws at the Count check. The outer catch then returns the
                // exception message instead of the success text.
                List<Top.Api.Domain.Item> itemsAll = GetOnSaleItems(ref errmsg);
                if (itemsAll.Count > 0)
                {
                    foreach (Top.Api.Domain.Item item in itemsAll)
                    {
                        // A failure on one item is logged with its outer id and skipped, so the
                        // loop goes on to the rest.
                        try
                        {
                            SkuFreeShip(item.NumIid, "seller", 0, item.OuterId, string.Empty, ref errmsg);
                        }
                        catch (Exception ex)
                        {
                            Log(item.OuterId + ex.Message, "F");
                        }
                    }
               }
               // The success text means store-wide free shipping updated. It is returned even when
               // some items failed or no items were on sale.
               returnstr = "全场免运费更新成功"; ;
            }
            catch (Exception ex)
            {
                // Only exceptions that escape the per-item handling replace the result with their
                // message. errmsg is not changed by this catch.
                returnstr = ex.Message;
            }
            return returnstr;
        }

        /// <summary>
        /// Escapes text for use inside a JSON string that already has its quotes. Json.NET's
        /// ToString writes a quoted, escaped literal, and the first and last characters are then
        /// cut off. Example: a"b becomes "a\"b" and then a\"b.
        /// </summary>
        private static string EscapeJsonText(string text)
        {
            string quoted = Newtonsoft.Json.JsonConvert.ToString(text);
            // The cut assumes the literal is wrapped in one quote character at each end, which
            // JsonConvert.ToString gives for a string.
            return quoted.Substring(1, quoted.Length - 2);
        }
    }
}
