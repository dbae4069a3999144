/*
 * Pushes listing content for MIBERA styles to Taobao: SKU colour images, titles, selling points,
 * descriptions and main item images. ItemUpdateDesc and ItemImageUpdate first find the live
 * listings for a style through GetSearchItem, then check the split-style properties to learn
 * whether the style is derived from another one, and then call the SyncClient wrapper around the
 * Taobao item APIs. Errors returned by the API are logged and added once each to the caller's
 * errmsg string. When the SendEmailStat setting is "Y" they are also mailed as an HTML summary.
 * The description update either rebuilds the item's existing module JSON or, when the item has no
 * modules, sends one plain HTML description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallSync.tmallsync;
using UnionMallBll;
using UnionMallEntity;
using System.Data.SqlClient;
using System.IO;
using Top.Api.Request;
using Top.Api.Util;
using Top.Api.Response;
using Tiger.EShop.Entity;
using System.Configuration;
using Tiger.Web;
using System.Collections;
using ImageEit;
using System.Drawing;
using System.ServiceModel;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Top.Api.Domain;

using ImageItem = UnionMallSync.tmallsync.ImageItem;
namespace UnionMallSync.MIBERA
{
    /// <summary>
    /// 商品处理
    /// </summary>
    public partial class MIBERAProduct : Handler,ISyncProduct
    {


        #region 图片上传
        /// <summary>
        /// 上传销售属性Sku图片
        /// </summary>
        /// <param name="IID">淘宝商品Iid</param>
        /// <param name="styleID"></param>
        /// <param name="colrID"></param>
        /// <param name="properties">销售属性：颜色值</param>
        /// <param name="errmsg">错误信息传出</param>
        public void SkuImageUpload(long IID, string styleID, string colrID, string properties, ref string errmsg)
        {
            //图片物理地址
            string FilePath = TaobaoProduct.GetPhotoPath(MIBERASetting.UNION_MALL_ID, styleID, colrID, 6, false, "");
            //判断是否存在
            if (System.IO.File.Exists(FilePath))
            {

                // When the photo file is missing, nothing is uploaded and errmsg is left
                // unchanged. Any exception raised inside this block moves control to the fallback
                // upload in the catch below.
                try
                {
                    // Apart from the email body, which reads NumIid, the upload call below does
                    // not take this request object. It sends IID, properties and the ImageItem
                    // directly.
                    ItemPropimgUploadRequest req = new ItemPropimgUploadRequest();
                    req.NumIid = IID;
                    System.IO.FileInfo info = new System.IO.FileInfo(FilePath);
                    FileItem file = new FileItem(info);
                    req.Image = file;
                    req.Properties = properties;
                    req.Position = 1;
                    // The wrapper gets the file name and a URL for the local path from ConvertUrl,
                    // not the file bytes.
                    ImageItem item=new ImageItem();
                    item.FileName=info.Name;
                    item.ImageUrl=ConvertUrl(FilePath);
                    // The fourth and fifth arguments (0 and 1) go to the wrapper as they stand,
                    // next to the mall name that selects the shop.
                    ItemPropimgUploadResponse rsp = TaobaoClient.Instance.SyncClient.ItemPropimgUploadExecute2(IID, properties, item, 0, 1, MIBERASetting.UNION_MALL_NAME);
                    // A short rate-limit ban is handled by one retry after a two-second sleep. If
                    // the second attempt also fails, the normal error handling below runs.
                    if (rsp.IsError)
                    {
                        if (rsp.SubErrMsg.Contains("This ban will last for 1 more seconds"))
                        {
                            System.Threading.Thread.Sleep(2000);
                            rsp = TaobaoClient.Instance.SyncClient.ItemPropimgUploadExecute2(IID, properties, item, 0, 1, MIBERASetting.UNION_MALL_NAME);
                        }
                    }
                    if (rsp.IsError)
                    {

                        if (rsp.SubErrMsg.Contains("This ban will last for 1 more seconds"))
                        {

                        }
                        // Both the top-level and sub error are recorded. The log carries ErrMsg
                        // and ErrCode, and errmsg gets only SubErrMsg.
                        Log("Taobao ItemPropimgUploadResponse error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");//处理异常情况。
                        if (rsp.SubErrMsg != null)
                        {
                            // errmsg collects distinct messages separated by spaces. A message
                            // that is already in the string is not added again, so repeated
                            // failures for the same style add it only once.
                            if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg))
                            {
                                errmsg += rsp.SubErrMsg + " ";
                            }
                        }

                        // Mail is sent only when the SendEmailStat app setting is exactly "Y". Any
                        // other value, or a missing key, only logs.
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder strbody = new StringBuilder();
                            strbody.AppendLine("<span>MIBERA 运行ItemPropimgUploadResponse时出错:");
                            strbody.AppendLine("</br>");
                            // When SubErrMsg is null only ErrMsg is shown. Otherwise both are
                            // joined with a space.
                            strbody.AppendLine("出错信息:" + (rsp.SubErrMsg == null ? rsp.ErrMsg : rsp.ErrMsg + " " + rsp.SubErrMsg));
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("详细参数: ");
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("商品Sku= " + styleID);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("商品IID= " + req.NumIid);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("操作人:" + System.Environment.UserName);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("操作机号:" + System.Environment.MachineName);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                        Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                        "MIBERA 运行ItemPropimgUploadResponse时出错",
                                        strbody.ToString());
                        }

                    }
                }
                catch (Exception er)
                {

                    // The fallback builds a real ItemPropimgUploadRequest with the file bytes and
                    // sends it through TopClient.Execute. It uses the session that GetSessoinBySQL
                    // returns for this mall instead of the SyncClient wrapper.
                    try
                    {
                        ItemPropimgUploadRequest req = new ItemPropimgUploadRequest();
                        req.NumIid = IID;
                        System.IO.FileInfo info = new System.IO.FileInfo(FilePath);
                        FileItem file = new FileItem(info);
                        req.Image = file;
                        req.Properties = properties;
                        req.Position = 1;
                        // The fallback makes a single attempt with no ban retry. Its API error is
                        // reported the same way as in the first path.
                        ItemPropimgUploadResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));
                        if (rsp.IsError)
                        {
                            
                            Log("Taobao ItemPropimgUploadResponse error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");//处理异常情况。
                            if (rsp.SubErrMsg != null)
                            {
                                if (!errmsg.Contains(rsp.SubErrMsg))
                                {
                                    errmsg += rsp.SubErrMsg + " ";
                                }
                            }

                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder strbody = new StringBuilder();
                                strbody.AppendLine("<span>MIBERA 运行ItemPropimgUploadResponse时出错:");
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("出错信息:" + (rsp.SubErrMsg == null ? rsp.ErrMsg : rsp.ErrMsg + " " + rsp.SubErrMsg));
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("详细参数: ");
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("商品Sku= " + styleID);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("商品IID= " + req.NumIid);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("操作人:" + System.Environment.UserName);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("操作机号:" + System.Environment.MachineName);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                            Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                            Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                            "MIBERA 运行ItemPropimgUploadResponse时出错",
                                            strbody.ToString());
                            }

                        }
                    }
                    catch
                    {
                        // If the fallback itself throws, the message of the first exception (er)
                        // is recorded, not the fallback's. The log line is prefixed with the style
                        // ID.
                        if (!errmsg.Contains(er.Message))
                            errmsg += er.Message + " ";
                        Log(styleID + er.Message, "F");
                    }
                }

            }
        }
        #endregion

        #region 更新商品内容

        /// <summary>
        /// 根据款式号，更新该淘宝商品信息
        /// </summary>
        /// <param name="styleID"></param>
        public void ItemUpdateDesc(string styleID, ref string errmsg)
        {
            // GetSearchItem is called with the style ID and true, and may return null, which is
            // handled below.
            List<Item> itemlist = new List<Item>();
            itemlist = GetSearchItem(styleID, ref errmsg, true);
            // A null list or an empty styleID goes to the "not listed" log and mail at the end. An
            // empty but non-null list does nothing and reports nothing.
            if (!string.IsNullOrEmpty(styleID) && itemlist != null)
            {
                if (itemlist.Count > 0)
                {
                    foreach (Item item in itemlist)
                    {
                        // Per-item state is reset for every listing, so each Taobao item with this
                        // style is updated on its own. A failure on one item does not stop the
                        // others.
                        Int64 iid = 0;
                        string outerid = string.Empty;
                        string desc = string.Empty;
                        string defaultColr = string.Empty;
                        string title = string.Empty;
                        string sellpoint = string.Empty;
                        string currentPrice = string.Empty;
                        string originalPrice = string.Empty;
                        float disccountPercent;
                        // The request is created outside the try so that the catch can resend it.
                        // It is also used to report NumIid, Title and Desc in the failure mail.
                        ItemUpdateRequest req = new ItemUpdateRequest();
                        try
                        {
                            string sourcestyleid = string.Empty;
                            string fakestyleid = string.Empty;
                            string fromstyleid = string.Empty;
                            string webstyleid = string.Empty;
                            // A non-null result means styleID is derived from another style. Its
                            // keys give the source style, an optional fake style, a default colour
                            // and a preset title and sellpoint. When the result is null, the
                            // requested style is its own source.
                            IDictionary stylecolr = UnionMallBll.UMProductBLL.Instance.GetSplitStyleProperty(MIBERASetting.UNION_MALL_ID, styleID);
                            if (stylecolr != null)
                            {
                                fromstyleid = styleID;
                                sourcestyleid = (string)stylecolr["sourcestyle"];
                                // The fake style is trimmed so that padded whitespace does not
                                // count as a value in the IsNullOrEmpty test below.
                                fakestyleid = ((string)stylecolr["fakestyle"]).Trim();
                                defaultColr = (string)stylecolr["defaultcolor"];
                                title = (string)stylecolr["title"];
                                sellpoint=(string)stylecolr["sellpoint"];
                            }
                            else
                            {
                                sourcestyleid = styleID;
                            }
                            // Prices, back-order date and title templates are looked up under this
                            // web style, which is the fake style if set and otherwise the source
                            // style. For example, a style with no split row gives webstyleid ==
                            // styleID.
                            webstyleid = string.IsNullOrEmpty(fakestyleid) ? sourcestyleid : fakestyleid;

                            currentPrice = UMProductBLL.Instance.GetstylePrice(MIBERASetting.UNION_MALL_ID,webstyleid).ToString("f2");
                            originalPrice = UMProductBLL.Instance.GetstyleOriPrice(MIBERASetting.UNION_MALL_ID, webstyleid).ToString("f2");
                            // Only a literal ".00" is removed. For example, 299 formats as
                            // "299.00" and becomes "299", while 299.5 stays "299.50". The
                            // original-price text is passed to GetTitle in this form.
                            originalPrice = originalPrice.Replace(".00", "");
                            iid = item.NumIid;
                            outerid = item.OuterId;
                            // Any default colour from the split properties is replaced here by the
                            // colour stored for the listing's outer ID.
                            defaultColr = UMProductBLL.Instance.GetStyleDefaultColr(outerid);
                            // The ratio is sale price over original price. For example, "199.00" /
                            // "299" gives about 0.6656. The parse uses the current culture. An
                            // original price of 0 gives Infinity or NaN rather than an exception,
                            // because this is float division.
                            disccountPercent = float.Parse(currentPrice) / float.Parse(originalPrice);
                            string DATE_MOD2 = UMProductBLL.Instance.GetStyleBackOrderDate(webstyleid);
                            // Titles come from three sources in turn: the split-style row, then
                            // the special template for the 11-character style prefix (type 0),
                            // then the generated header + name + 8-character prefix passed through
                            // GetTitle. Each step runs only while the title is still empty.
                            if (string.IsNullOrEmpty(title))
                            {
                                //查询特定模板――重点款式标题
                                title = UMProductBLL.Instance.GetStyleTitleSpecial(MIBERASetting.UNION_MALL_ID,webstyleid.Substring(0, 11), 0, 0);
                            }
                            if (string.IsNullOrEmpty(title))//表tups
                            {
                                title = UMProductBLL.Instance.GetStyleTitleHead(webstyleid,MIBERASetting.UNION_MALL_ID) +
                                         UMProductBLL.Instance.GetStyleName(webstyleid) + styleID.Substring(0, 8);
                                title = Tools.Instance.GetTitle(MIBERASetting.UNION_MALL_ID, title, originalPrice, currentPrice, DATE_MOD2, styleID);
                            }
                            // The selling point follows the same order as the title: the split
                            // row, then the special template type 1, then the style description.
                            if (string.IsNullOrEmpty(sellpoint))
                            {
                                //查询特定模板――重点款式促销语
                                 sellpoint = UMProductBLL.Instance.GetStyleTitleSpecial(MIBERASetting.UNION_MALL_ID, webstyleid.Substring(0, 11), 1, 0);
                            }
                            if (string.IsNullOrEmpty(sellpoint))//表tups
                            {
                                //促销语
                                string onlyonetitle = UMProductBLL.Instance.GetStyleDesc(webstyleid.Substring(0, 11));
                                // The description is used only when Tools.GetLength returns 150 or
                                // less. A longer text leaves sellpoint empty, so SellPoint is not
                                // set on the request.
                                if (Tools.Instance.GetLength(onlyonetitle) <= 150)
                                {
                                    sellpoint = onlyonetitle;
                                    // "\r\n" is removed before the single characters so that each
                                    // Windows line break is removed as one pair. The result is a
                                    // one-line selling point.
                                    sellpoint = sellpoint.Replace("\r\n", "");
                                    sellpoint = sellpoint.Replace("\r", "");
                                    sellpoint = sellpoint.Replace("\n", "");
                                }
                            }

                            // For a derived style, the 8-character prefix of the fake style, and
                            // then the one of the source style, is replaced by the requested
                            // style's prefix in the title. The shopper then sees the style number
                            // of this listing and not the one the data was copied from.
                            if (!string.IsNullOrEmpty(fromstyleid) && !string.IsNullOrEmpty(title))
                            {
                                if (!string.IsNullOrEmpty(fakestyleid))
                                    title = title.Replace(fakestyleid.Substring(0, 8), fromstyleid.Substring(0, 8));
                                title = title.Replace(sourcestyleid.Substring(0, 8), fromstyleid.Substring(0, 8));
                            }
                            //获取商品详细描述
                            MALLHTML.WS wsp = new MALLHTML.WS();
                            // The plain HTML description is built from the 11-character prefix of
                            // the requested styleID. It is always fetched but sent only when the
                            // item has no module JSON.
                            desc = wsp.GetHtml(MIBERASetting.UNION_MALL_ID, styleID.Substring(0, 11), "");
                            desc = desc.Replace("\n", "");
                            req.NumIid = iid;
                            req.Title = title;
                            // Items that already have description modules keep their module list.
                            // Each module's content is regenerated, and the whole array is written
                            // back as DescModules instead of Desc.
                            if (item.DescModules != null)
                            {
                                //读取商品原来的Json数据
                                String jsonstr = item.DescModules;
                                String realjsonstr = String.Empty;

                                // The existing DescModules string must be a JSON array. Invalid
                                // JSON, or an entry without the expected fields, throws and is
                                // reported through the catch for this item.
                                JArray sourcejarrary = (JArray)JsonConvert.DeserializeObject(jsonstr);
                                List<string> newjtof = new List<string>();
                                for (int i = 0; i < sourcejarrary.Count; i++)
                                {
                                    string jsoncontent = Tools.Instance.Analysis((string)sourcejarrary[i]["content"]);
                                    string jsonintros = Tools.Instance.Analysis((string)sourcejarrary[i]["intros"]);
                                    // moduleId and required are taken as text. required is
                                    // lower-cased so that a value rendered as "True" becomes the
                                    // JSON literal true when it is written back unquoted.
                                    string jsonmoduleId = Tools.Instance.Analysis((string)sourcejarrary[i]["moduleId"].ToString());
                                    string jsonmoduleName = Tools.Instance.Analysis((string)sourcejarrary[i]["moduleName"]);
                                    string jsonrequired = Tools.Instance.Analysis((string)sourcejarrary[i]["required"].ToString().ToLowerInvariant());
                                    string jsontplUrls = Tools.Instance.Analysis((string)sourcejarrary[i]["tplUrls"]);
                                    string jsontype = Tools.Instance.Analysis((string)sourcejarrary[i]["type"]);
                                    // This snippet is already escaped for use inside a JSON
                                    // string, so it is used without EscapeJsonText.
                                    string Replace_content = "<img class=\\\"desc_anchor\\\" id=\\\"desc-module-3\\\" src=\\\"http://a.tbcdn.cn/kissy/1.0.0/build/imglazyload/spaceball.gif\\\" _ks_lazy_width=\\\"1\\\" _ks_lazy_height=\\\"1\\\"/>";
                                    // Module names pick which generated HTML block fills the
                                    // module. Several names share a block: the parameters block
                                    // serves 商品参数, 产品介绍 and 商家说明, and the fit block serves three
                                    // size-related names. 商品实拍 and 商品展示图 join the Pictorial and
                                    // Product blocks. Any unknown name gets the fixed snippet
                                    // above.
                                    switch (jsonmoduleName)
                                    {
                                        case "商品参数":
                                            // Module HTML is requested with the full styleID and
                                            // the default colour chosen above. The enum value name
                                            // is passed as the key for the block to fetch.
                                            jsoncontent = wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.DescParameters.ToString());
                                            // The text is escaped as JSON because the content is
                                            // pasted by hand into a JSON string literal below.
                                            jsoncontent = EscapeJsonText(jsoncontent);
                                            break;
                                        case "产品介绍":
                                            jsoncontent = wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.DescParameters.ToString());
                                            jsoncontent = EscapeJsonText(jsoncontent);
                                            break;
                                        case "商品实拍":
                                            jsoncontent = wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.Pictorial.ToString());
                                            jsoncontent += wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.Product.ToString());
                                            jsoncontent = EscapeJsonText(jsoncontent);
                                            break;
                                        case "商品展示图":
                                            jsoncontent = wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.Pictorial.ToString());
                                            jsoncontent += wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.Product.ToString());
                                            jsoncontent = EscapeJsonText(jsoncontent);
                                            break;
                                        case "商品尺码表":
                                            jsoncontent = wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.FitFitting.ToString());
                                            jsoncontent = EscapeJsonText(jsoncontent);
                                            break;
                                        case "尺码说明":
                                            jsoncontent = wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.FitFitting.ToString());
                                            jsoncontent = EscapeJsonText(jsoncontent);
                                            break;
                                        case "商家说明":
                                            jsoncontent = wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.DescParameters.ToString());
                                            jsoncontent = EscapeJsonText(jsoncontent);
                                            break;
                                        case "相关推荐":
                                            jsoncontent = wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.Recommend.ToString());
                                            jsoncontent = EscapeJsonText(jsoncontent);
                                            break;
                                        case "搭配推荐":
                                            jsoncontent = wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.Recommend.ToString());
                                            jsoncontent = EscapeJsonText(jsoncontent);
                                            break;
                                        case "尺寸及试穿":
                                            jsoncontent = wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.FitFitting.ToString());
                                            jsoncontent = EscapeJsonText(jsoncontent);
                                            break;
                                        case "产品图":
                                            jsoncontent = wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.Product.ToString());
                                            jsoncontent = EscapeJsonText(jsoncontent);
                                            break;
                                        case "细节图":
                                            jsoncontent = wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.Detail.ToString());
                                            jsoncontent = EscapeJsonText(jsoncontent);
                                            break;
                                        case "模特效果图":
                                            jsoncontent = wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.Pictorial.ToString());
                                            jsoncontent = EscapeJsonText(jsoncontent);
                                            break;
                                        case "自定义":
                                            jsoncontent = wsp.GetHtmltaobaobykey(MIBERASetting.UNION_MALL_ID, styleID, defaultColr, UnionMallBll.UMTools.taobaoDescModules.Custom.ToString());
                                            jsoncontent = EscapeJsonText(jsoncontent);
                                            break;
                                        default:
                                            jsoncontent = Replace_content;
                                            break;
                                    }
                                    // Only content is escaped here. intros, moduleName, tplUrls
                                    // and type are written between quotes as Analysis returned
                                    // them, while moduleId and required are written unquoted as
                                    // raw JSON values.
                                    newjtof.Add("{\"content\":\"" + jsoncontent + "\",\"intros\":\"" + jsonintros + "\",\"moduleId\":" + jsonmoduleId + ",\"moduleName\":\"" + jsonmoduleName + "\",\"required\":" + jsonrequired + ",\"tplUrls\":\"" + jsontplUrls + "\",\"type\":\"" + jsontype + "\"}");
                                }
                                // Each module object is followed by a comma, and then the last
                                // comma is cut off. For example, "{a}," and "{b}," become
                                // "[{a},{b}," and then "[{a},{b}]".
                                foreach (string newj in newjtof)
                                {
                                    realjsonstr = realjsonstr + newj + ",";
                                }
                                realjsonstr = "[" + realjsonstr;
                                realjsonstr = realjsonstr.Substring(0, realjsonstr.Length - 1);
                                realjsonstr += "]";
                                req.DescModules = realjsonstr;
                            }
                            else
                            {
                                req.Desc = desc;
                            }
                            // The item's own Props are sent back so that the update keeps its
                            // current properties.
                            req.Props = item.Props;
                            if (!string.IsNullOrEmpty(sellpoint))
                            {
                                req.SellPoint = sellpoint;
                            }
                            //更新淘宝系统
                            ItemUpdateResponse rsp = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(
                                                                   req.NumIid.Value, req.Title,
                                                                   req.Price, req.SkuQuantities, req.SkuPrices, req.SkuPrices,
                                                                   req.SkuOuterIds, req.Props,
                                                                   req.InputStr, req.InputPids,
                                                                   req.PropertyAlias, req.ChangeProp,
                                                                   req.Desc, string.Empty,
                                                                   req.IsOffline,
                                                                   tmallsync.Freight_Payer.empty,
                                                                   Approve_Status.ALL,
                                                                   0, req.SellPoint, req.DescModules, req.Barcode,
                                                                   req.SkuBarcode, 0, string.Empty, string.Empty, 7, req.SellerCids, tmallsync.Stuff_Status.EMPTY, req.LocationState, req.LocationCity, MIBERASetting.UNION_MALL_NAME);
                            // On an API error, SubErrMsg is recorded when present and ErrMsg
                            // otherwise, so errmsg always gets one message for the failure.
                            if (rsp.IsError)
                            {
                                Log("Taobao ItemUpdateDesc error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                                if (rsp.SubErrMsg != null)
                                {
                                    if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                                }
                                else
                                {
                                    if (!errmsg.Contains(rsp.ErrMsg)) errmsg += rsp.ErrMsg + " ";
                                }
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder strbody = new StringBuilder();
                                    strbody.AppendLine("<span>MIBERA 调用ItemUpdateDesc方法时出错:");
                                    strbody.AppendLine("</br>");
                                    strbody.AppendLine("出错信息: " + rsp.ErrMsg + " " + (rsp.SubErrMsg == null ? string.Empty : rsp.SubErrMsg));
                                    strbody.AppendLine("</br>");
                                    strbody.AppendLine("详细参数: ");
                                    strbody.AppendLine("</br>");
                                    strbody.AppendLine("商品Sku= " + styleID);
                                    strbody.AppendLine("</br>");
                                    strbody.AppendLine("商品Iid= " + req.NumIid);
                                    strbody.AppendLine("</br>");
                                    strbody.AppendLine("商品Title: " + req.Title);
                                    strbody.AppendLine("</br>");
                                    if (rsp.SubErrMsg != null)
                                    {
                                        // An invalid SKU price error adds a tip to the mail. The
                                        // tip says to give every SKU of the style the price from
                                        // the esstps table.
                                        if (rsp.SubErrMsg.Contains("传入的sku价格不合法"))
                                        {
                                            strbody.AppendLine("</br>");
                                            strbody.AppendLine("TIPS:请按照esstps表中的价格统一该款式每个Skun的价格");
                                            strbody.AppendLine("</br>");
                                        }
                                    }
                                    strbody.AppendLine("商品Desc: " + req.Desc);
                                    strbody.AppendLine("</br>");
                                    strbody.AppendLine("操作人: " + System.Environment.UserName);
                                    strbody.AppendLine("</br>");
                                    strbody.AppendLine("操作机号: " + System.Environment.MachineName);
                                    strbody.AppendLine("</br>");
                                    strbody.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                                "MIBERA 调用ItemUpdateDesc方法时出错",
                                                strbody.ToString());
                                }
                            }
                        }
                        catch (Exception er)
                        {
                            // Every exception message is added to errmsg first, whether or not a
                            // retry follows.
                            if (!errmsg.Contains(er.Message)) errmsg += er.Message + " ";
                            // A null-reference message with NumIid already set means the request
                            // was fully or partly built. It is sent once more after 30 seconds. If
                            // the exception came before NumIid was set, the else branch mails
                            // instead.
                            if (er.Message.Contains("未将对象引用设置到对象的实例") && req.NumIid.HasValue)
                            {
                                System.Threading.Thread.Sleep(30000);
                                // The retry sends the same request object, with exactly the fields
                                // that were set before the exception.
                                ItemUpdateResponse rsp = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(
                                                                   req.NumIid.Value, req.Title,
                                                                   req.Price, req.SkuQuantities, req.SkuPrices, req.SkuPrices,
                                                                   req.SkuOuterIds, req.Props,
                                                                   req.InputStr, req.InputPids,
                                                                   req.PropertyAlias, req.ChangeProp,
                                                                   req.Desc, string.Empty,
                                                                   req.IsOffline,
                                                                   tmallsync.Freight_Payer.empty,
                                                                   Approve_Status.ALL,
                                                                   0, req.SellPoint, req.DescModules, req.Barcode,
                                                                   req.SkuBarcode, 0, string.Empty, string.Empty, 7, req.SellerCids, tmallsync.Stuff_Status.EMPTY, req.LocationState, req.LocationCity, MIBERASetting.UNION_MALL_NAME);
                                if (rsp.IsError)
                                {
                                    Log("Taobao ItemUpdateDesc error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                                    // The retry records only SubErrMsg. A failure that has no
                                    // sub-message adds nothing more to errmsg, though it is still
                                    // logged.
                                    if (rsp.SubErrMsg != null)
                                        if (!errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder strbody = new StringBuilder();
                                        strbody.AppendLine("<span>MIBERA 调用ItemUpdateDesc方法时出错:");
                                        strbody.AppendLine("</br>");
                                        strbody.AppendLine("出错信息: " + rsp.ErrMsg + " " + (rsp.SubErrMsg == null ? string.Empty : rsp.SubErrMsg));
                                        strbody.AppendLine("</br>");
                                        strbody.AppendLine("详细参数: ");
                                        strbody.AppendLine("</br>");
                                        strbody.AppendLine("商品Sku= " + styleID);
                                        strbody.AppendLine("</br>");
                                        strbody.AppendLine("商品Iid= " + req.NumIid);
                                        strbody.AppendLine("</br>");
                                        strbody.AppendLine("商品Title: " + req.Title);
                                        strbody.AppendLine("</br>");
                                        strbody.AppendLine("商品Desc: " + req.Desc);
                                        strbody.AppendLine("</br>");
                                        strbody.AppendLine("操作人: " + System.Environment.UserName);
                                        strbody.AppendLine("</br>");
                                        strbody.AppendLine("操作机号: " + System.Environment.MachineName);
                                        strbody.AppendLine("</br>");
                                        strbody.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                                    Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                                    Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                                    "MIBERA 调用ItemUpdateDesc方法时出错",
                                                    strbody.ToString());
                                    }
                                }
                            }
                            else
                            {
                                // This mail for exceptions other than the retried case is sent
                                // without checking the SendEmailStat setting.
                                StringBuilder strbody = new StringBuilder();
                                strbody.AppendLine("<span>MIBERA 调用ItemUpdateDesc方法时出错:");
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("出错信息: " + er.Message);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("详细参数: ");
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("商品Sku= " + styleID);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("商品Iid= " + req.NumIid);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("商品Title: " + req.Title);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("商品Desc: " + req.Desc);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("操作人: " + System.Environment.UserName);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("操作机号: " + System.Environment.MachineName);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                            Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                            Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                            "MIBERA 调用ItemUpdateDesc方法时出错",
                                            strbody.ToString());
                            }
                        }
                    }
                }
            }
            else
            {
                // This runs when styleID is empty or the search returned null. The "not listed"
                // message is both logged and mailed, regardless of SendEmailStat.
                Log(styleID + "在" + MIBERASetting.UNION_MALL_NAME + "没有上款", "F");
                ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                            Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                            Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                            "MIBERA 调用ItemUpdateDesc方法时出错",
                            styleID + "在" + MIBERASetting.UNION_MALL_NAME + "没有上款");
            }
        }

        /// <summary>
        /// This returns the title, description, id and price of the first listing found. When the
        /// search returns null or an empty list, the result is an empty table.
        /// </summary>
        private IDictionary GetStyleIDItem(string styleID, ref string errmsg)
        {
            // The keys are case-sensitive strings, and ID holds the item's numeric NumIid.
            IDictionary dic = new Hashtable();
            List<Item> itemlist = GetSearchItem(styleID, ref errmsg, true);
            // Only the first listing is read even when the search returns several.
            if (itemlist != null && itemlist.Count > 0)
            {
                dic.Add("Title", itemlist[0].Title);
                dic.Add("Desc", itemlist[0].Desc);
                dic.Add("ID", itemlist[0].NumIid);
                dic.Add("Price", itemlist[0].Price);
            }
            return dic;
        }

        /// <summary>
        /// JsonConvert.ToString returns a quoted JSON string literal, and the first and last
        /// characters (the quotes) are cut off to leave the escaped body. For example, a"b becomes
        /// "a\"b" and then a\"b.
        /// </summary>
        private static string EscapeJsonText(string text)
        {
            string quoted = JsonConvert.ToString(text);
            return quoted.Substring(1, quoted.Length - 2);
        }

        /// <summary>
        /// 更新所有商品信息
        /// </summary>
        private void ItemUpdateDescAll(ref string errmsg)
        {
            // On-sale items are processed first, then items in the inventory list. Each is passed
            // to TmallItemUpdateDesc by its OuterId, and both passes add to the same errmsg.
            List<Item> itemlist = GetOnSaleItems(ref errmsg);
            foreach (Item item in itemlist)
            {
                TmallItemUpdateDesc(item.OuterId, ref errmsg);
            }
            List<Item> offlinelist = GetInventoryItems(ref errmsg);
            foreach (Item item in offlinelist)
            {
                TmallItemUpdateDesc(item.OuterId, ref errmsg);
            }
        }
        #endregion


        /// <summary>
        /// 更新商品图片
        /// </summary>
        /// <param name="styleID"></param>
        public void ItemImageUpdate(string styleID, ref string errmsg)
        {
            // The search and the empty or null checks mirror ItemUpdateDesc. Here, however, an
            // empty list is also logged.
            List<Item> itemlist = new List<Item>();
            itemlist = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && itemlist != null)
            {
                if (itemlist.Count > 0)
                {
                    foreach (Item item in itemlist)
                    {
                        Int64 iid = 0;
                        string defaultColr = string.Empty;
                        string sourcestyleid = string.Empty;
                        string fakestyleid = string.Empty;
                        string fromstyleid = string.Empty;
                        string webstyleid = string.Empty;
                        // The split-style lookup is the same as in ItemUpdateDesc. Its default
                        // colour has priority over the two fallbacks below.
                        IDictionary stylecolr = UnionMallBll.UMProductBLL.Instance.GetSplitStyleProperty(MIBERASetting.UNION_MALL_ID, styleID);
                        if (stylecolr != null)
                        {
                            fromstyleid = styleID;
                            sourcestyleid = (string)stylecolr["sourcestyle"];
                            fakestyleid = ((string)stylecolr["fakestyle"]).Trim();
                            defaultColr = (string)stylecolr["defaultcolor"];
                        }
                        else
                        {
                            sourcestyleid = styleID;
                        }
                        webstyleid = string.IsNullOrEmpty(fakestyleid) ? sourcestyleid : fakestyleid;
                        iid = item.NumIid;
                        //查询数据库是否有款式特殊默认第一张大图
                        if (string.IsNullOrEmpty(defaultColr)) defaultColr = UMProductBLL.Instance.GetStyleSetting(MIBERASetting.UNION_MALL_ID, styleID, "UpdateImage");

                        if (string.IsNullOrEmpty(defaultColr)) defaultColr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                        // Every image after the first (index 0) is deleted, one API call per
                        // image. The main image stays in place while the new ones are uploaded.
                        List<ItemImg> itemimg = item.ItemImgs;
                        for (int p = 0; p < itemimg.Count; p++)
                        {
                            if (p != 0)
                            {
                                ItemImageDel(iid, itemimg[p].Id, ref errmsg);
                            }
                        }

                        int count = 0;
                        // Up to ten picture positions are tried, and the loop stops once five
                        // uploads return a path. For example, if positions 1 and 2 fail and 3 to 7
                        // succeed, the loop ends at i = 7. With fewer than five pictures
                        // available, all ten are tried.
                        for (int i = 1; i <= 10; i++)
                        {
                            //图片路径
                            string picture = ItemImangeUpload(iid, webstyleid.Substring(0, 11), defaultColr, i, ref errmsg, stylecolr != null);
                            if (!string.IsNullOrEmpty(picture))
                            {
                                count++;
                            }
                            if (count == 5)//淘宝能放5张图片
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    Log(styleID + "在" + MIBERASetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                // An empty styleID or a null search result is only logged here, with no mail,
                // unlike in ItemUpdateDesc.
                Log(styleID + "在" + MIBERASetting.UNION_MALL_NAME + "没有上款", "F");
            }
        }
    }
}
