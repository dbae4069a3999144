/*
 * Pushes per-colour SKU property images and rebuilt item details (title, sell point, description
 * HTML or per-module description JSON) for product styles to Taobao items through the TOP client
 * and the sync client. ItemUpdateDesc finds the listed items for a style, derives every field from
 * the product business layer, sends one item update per item and then calls UpdateItemPPWWPic;
 * ItemUpdateDescAll feeds it the outer IDs of on-sale items and then of inventory items.
 * SkuImageUpload works on its own, one style/colour image at a time. Failures go into the caller's
 * ref errmsg, skipping any message it already contains, and are logged; most error paths also send
 * an HTML mail when the SendEmailStat app setting is "Y".
 */
using System.Collections.Generic;
using System;
using UnionMallBll;
using static UnionMallBll.UMTools;
using System.IO;
using UnionMallEntity;
using Newtonsoft.Json;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;
using Top.Api.Domain;
using System.Drawing;
using LeFeng.POP.OpenAPI;
using Newtonsoft.Json.Linq;
using UnionMallSync.MALLHTML;
using UnionMallSync.tmallsync;
using ImageItem = UnionMallSync.tmallsync.ImageItem;
using System.Collections;
using System.Configuration;
using System.Text;
using System.Threading;

namespace UnionMallSync.TBC2CLAZADA
{
    public partial class TBC2CLAZADAProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Uploads the property image for one SKU property of item IID from the local photo for
        /// styleID/colrID. Failures never throw to the caller; they are logged, added to errmsg
        /// once, and mailed when configured.
        /// </summary>
        public void SkuImageUpload(long IID, string styleID, string colrID, string properties, ref string errmsg)
        {

            // When no file exists at the computed path, the method returns without logging or
            // touching errmsg.
            string path = GetPhotoPath(styleID, colrID, 6, false, 0);
            if (File.Exists(path))
            {
                //上传图片
                try
                {
                    // This request object is never sent. Only its NumIid is read later, for the
                    // mail body; the upload goes through ItemPropimgUploadExecute2 with the
                    // ImageItem built below.
                    ItemPropimgUploadRequest req = new ItemPropimgUploadRequest();
                    req.NumIid = IID;
                    FileInfo fi = new FileInfo(path);
                    FileItem fii = new FileItem(fi);
                    req.Image = fii;
                    req.Properties = properties;
                    req.Position = 1;
                    ImageItem item = new ImageItem();
                    item.FileName = fi.Name;
                    // The image is passed to the sync client as a file name plus the URL that
                    // ConvertUrl makes from the local path, not as the FileItem.
                    item.ImageUrl = ConvertUrl(path);
                    Log(styleID + colrID + "小图:" + path);
                    ItemPropimgUploadResponse response = TaobaoClient.Instance.SyncClient.ItemPropimgUploadExecute2(IID, properties, item, 0, 1, TBC2CLAZADASetting.UNION_MALL_NAME);
                    if (response.IsError)
                    {
                        // Retries only while the sub-error is the "ban will last for 1 more
                        // seconds" throttle message. Each pass sleeps 2 s and then resends. The
                        // counter is checked after the resend, so i runs 0 through 5: at most six
                        // resends and about 12 s of waiting before the loop gives up.
                        int i = 0;
                        while (response.IsError)
                        {
                            // Any other sub-error leaves the loop at once, so it is reported below
                            // without a retry.
                            if (response.SubErrMsg.Contains("This ban will last for 1 more seconds"))
                            {//增加上传小图更新内页出现：This ban will last for 1 more seconds，则等待2秒再调用
                                Thread.Sleep(2000);
                                response = TaobaoClient.Instance.SyncClient.ItemPropimgUploadExecute2(IID, properties, item, 0, 1, TBC2CLAZADASetting.UNION_MALL_NAME);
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
                    // This still holds if the throttle retries ran out or a different error came
                    // back. Either way the last response is the one reported.
                    if (response.IsError)
                    {
                        Log("Taobao ItemPropimgUploadResponse error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                        if (response.SubErrMsg != null)
                        {
                            // Substring check so that repeated failures across SKUs add each
                            // distinct message to the shared errmsg only once.
                            if (!errmsg.Contains(response.SubErrMsg))
                            {
                                errmsg += response.SubErrMsg + " ";
                            }
                        }
                        // Mail is sent only when the SendEmailStat app setting is exactly "Y";
                        // otherwise the failure is only logged and recorded in errmsg.
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            string bodyTitle = "TBC2C 运行ItemPropimgUploadResponse时出错";
                            // A distinct subject marks the case where the throttle message
                            // outlasted all retries.
                            if (response.SubErrMsg.Contains("This ban will last for 1 more seconds"))
                            {
                                bodyTitle = "TB款式SKUN小图更新出错,出现1S";
                            }
                            sb.AppendLine("<span>TBC2C 运行ItemPropimgUploadResponse时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + response.ErrMsg + " " + response.SubErrMsg);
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
                            // Sender, recipients and copy list come from three role lookups for
                            // this mall's UNION_MALL_ID.
                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), bodyTitle, sb.ToString());
                        }
                    }
                }
                catch (Exception Exception)
                {
                    // An exception anywhere in the first attempt leads to one more upload with the
                    // same inputs. This path has no throttle loop and does not log the image path.
                    try
                    {
                        ItemPropimgUploadRequest req = new ItemPropimgUploadRequest();
                        req.NumIid = IID;
                        FileInfo fi = new FileInfo(path);
                        FileItem fii = new FileItem(fi);
                        req.Image = fii;
                        req.Properties = properties;
                        req.Position = 1;
                        ImageItem item = new ImageItem();
                        item.FileName = fi.Name;
                        item.ImageUrl = ConvertUrl(path);
                        ItemPropimgUploadResponse response = TaobaoClient.Instance.SyncClient.ItemPropimgUploadExecute2(IID, properties, item, 0, 1, TBC2CLAZADASetting.UNION_MALL_NAME);
                        if (response.IsError)
                        {
                            Log("Taobao ItemPropimgUploadResponse error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                            if (response.SubErrMsg != null)
                            {
                                if (!errmsg.Contains(response.SubErrMsg))
                                {
                                    errmsg += response.SubErrMsg + " ";
                                }
                            }
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>TBC2C 运行ItemPropimgUploadResponse时出错:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("出错信息:" + response.ErrMsg + " " + response.SubErrMsg);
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
                                ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemPropimgUploadResponse时出错", sb.ToString());
                            }
                        }
                    }
                    catch
                    {
                        // If the second attempt throws too, its exception is swallowed and the
                        // first attempt's message is what gets recorded and logged.
                        if (!errmsg.Contains(Exception.Message))
                            errmsg += Exception.Message + " ";
                        Log(styleID + Exception.Message, "F");
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the title, sell point and description of every item found for styleID and sends
        /// an ItemUpdate for each. Every item is handled in its own try block, so one failure does
        /// not stop the rest.
        /// </summary>
        public void ItemUpdateDesc(string styleID, ref string errmsg)
        {

            // The search runs before styleID is checked, so an empty styleID still causes a lookup
            // and then falls through to the "not listed" branch.
            List<Item> items = GetSearchItem(styleID, ref errmsg);
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {

                // An empty (non-null) list does nothing: no update, no log, no mail.
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {

                        long iid;
                        string outerid;
                        string defaultcolr;
                        string desc;
                        string title = string.Empty;
                        string sellpoint = string.Empty;
                        string oprice;
                        string mprice;
                        float discount;
                        // Declared outside the try so the catch block can read NumIid, Title and
                        // Desc for the retry and the mail.
                        ItemUpdateRequest req = new ItemUpdateRequest();
                        try
                        {
                            string newstyle = string.Empty;
                            string realstyle = string.Empty;
                            string falsestyle = string.Empty;
                            string usestyle = string.Empty;
                            // A non-null result means styleID is a split style. Its source style,
                            // fake style, title and sell point then come from this dictionary
                            // instead of from the style itself.
                            IDictionary idic = UMProductBLL.Instance.GetSplitStyleProperty(TBC2CLAZADASetting.UNION_MALL_ID, styleID);
                            if (idic != null)
                            {
                                newstyle = styleID;
                                realstyle = (string)idic["sourcestyle"];
                                falsestyle = ((string)idic["fakestyle"]).Trim();
                                defaultcolr = (string)idic["defaultcolor"];
                                title = (string)idic["title"];
                                sellpoint = (string)idic["sellpoint"];
                            }
                            else
                            {
                                realstyle = styleID;
                            }
                            // The fake style wins when it is non-empty. usestyle drives the price,
                            // back-order, title, name and description lookups below.
                            usestyle = string.IsNullOrEmpty(falsestyle) ? realstyle : falsestyle;
                            //商品的吊牌价和折扣价格
                            oprice = UMProductBLL.Instance.GetstyleOriPrice(TBC2CLAZADASetting.UNION_MALL_ID, usestyle).ToString("f2");
                            // Both strings come from the same price lookup and the same "f2"
                            // format. For a price of 199, oprice is "199.00" and mprice becomes
                            // "199" after the ".00" is removed, so the discount computed below is
                            // 199.00 / 199 = 1.
                            mprice = UMProductBLL.Instance.GetstyleOriPrice(TBC2CLAZADASetting.UNION_MALL_ID, usestyle).ToString("f2");
                            //原始折扣是1
                            mprice = mprice.Replace(".00", "");

                            iid = item.NumIid;
                            outerid = item.OuterId;
                            // Replaces any default colour read from the split-style dictionary
                            // with the one stored for the item's outer ID. The module HTML below
                            // uses this colour.
                            defaultcolr = UMProductBLL.Instance.GetStyleDefaultColr(outerid);

                            //支持优惠券折扣部分
                            discount = float.Parse(oprice) / float.Parse(mprice);
                            // The back-order date is only used when GetTitle adds promotion text
                            // to a fallback title.
                            string backorderDate = UMProductBLL.Instance.GetStyleBackOrderDate(usestyle);
                            if (string.IsNullOrEmpty(title))
                            {
                                // usestyle must have at least 11 characters, and styleID at least
                                // 8 for the fallback below. A shorter code throws
                                // ArgumentOutOfRangeException, which the catch records for this
                                // item.
                                title = UMProductBLL.Instance.GetStyleTitleSpecial(TBC2CLAZADASetting.UNION_MALL_ID, usestyle.Substring(0, 11), 0, 0);
                            }
                            if (string.IsNullOrEmpty(title))
                            {
                                // Last resort: title head + style name + the first 8 characters of
                                // styleID, then passed through GetTitle with both prices, the
                                // back-order date and the style.
                                title = UMProductBLL.Instance.GetStyleTitleHead(usestyle, TBC2CLAZADASetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(usestyle) + styleID.Substring(0, 8);
                                //插入打折促销信息
                                title = Tools.Instance.GetTitle(TBC2CLAZADASetting.UNION_MALL_ID, title, mprice, oprice, backorderDate, styleID);
                            }
                            if (string.IsNullOrEmpty(sellpoint))
                            {
                                // The same special-title lookup as for the title, with 1 instead
                                // of 0 as the third argument.
                                sellpoint = UMProductBLL.Instance.GetStyleTitleSpecial(TBC2CLAZADASetting.UNION_MALL_ID, usestyle.Substring(0, 11), 1, 0);
                            }
                            // 卖点为非必填选项，如果为空则从单品表去取得，当还取不到的话卖点信息不做变更
                            if (string.IsNullOrEmpty(sellpoint))
                            {
                                // Final fallback for the sell point: the full style description is
                                // used only if GetLength reports at most 150, with every CR and LF
                                // removed. A longer description leaves the sell point empty.
                                string FullDesc = UMProductBLL.Instance.GetStyleDesc(usestyle.Substring(0, 11));
                                if (Tools.Instance.GetLength(FullDesc) <= 150)
                                {
                                    sellpoint = FullDesc;
                                    sellpoint = sellpoint.Replace("\r\n", "");
                                    sellpoint = sellpoint.Replace("\r", "");
                                    sellpoint = sellpoint.Replace("\n", "");
                                }
                            }
                            // For a split style, the title may still carry the source or fake
                            // style's 8-character prefix. Each is replaced by the first 8
                            // characters of the split style's own code, so a title naming
                            // ABCDEFGH123 with source prefix ABCDEFGH and new style ZYXWVUTS987
                            // ends up naming ZYXWVUTS123.
                            if (!string.IsNullOrEmpty(newstyle) && !string.IsNullOrEmpty(title))
                            {
                                if (!string.IsNullOrEmpty(falsestyle))
                                    title = title.Replace(falsestyle.Substring(0, 8), newstyle.Substring(0, 8));
                                title = title.Replace(realstyle.Substring(0, 8), newstyle.Substring(0, 8));
                            }


                            // Full description HTML for styleID. The newline removal below runs
                            // before it is placed in req.Desc.
                            MALLHTML.WS wsDesc = new WS();
                            desc = wsDesc.GetHtml(TBC2CLAZADASetting.UNION_MALL_ID, styleID, "");
                            desc = desc.Replace("\n", "");
                            req.NumIid = iid;
                            req.Title = title;
                            //如果此商品有图文模块，那么在更新内页时不能更新Desc字段只能更新DescModels图文字段
                            if (item.DescModules != null)
                            {
                                //获取API返回结果
                                string Result = item.DescModules;
                                //记录最后需要更新回Top的数据
                                string FinalResult = string.Empty;
                                //对返回结果进行反序列化
                                JArray JsonArray = (JArray)JsonConvert.DeserializeObject(Result);
                                // Each module is rebuilt as a JSON object string. Its intros,
                                // moduleId, moduleName, required, tplUrls and type come from the
                                // item's current modules, passed through Analysis.
                                List<string> allModules = new System.Collections.Generic.List<string>();
                                //解析所有的可用的模块
                                for (int i = 0; i < JsonArray.Count; i++)
                                {
                                    //内容
                                    string content = Tools.Instance.Analysis((string)JsonArray[i]["content"]);
                                    //作广告的文案
                                    string intros = Tools.Instance.Analysis((string)JsonArray[i]["intros"]);
                                    //模块ID
                                    string moduleId = Tools.Instance.Analysis(JsonArray[i]["moduleId"].ToString());
                                    //模块的名称
                                    string moduleName = Tools.Instance.Analysis((string)JsonArray[i]["moduleName"]);
                                    //是否必须
                                    string required = Tools.Instance.Analysis(JsonArray[i]["required"].ToString().ToLowerInvariant());
                                    //url地址
                                    string tplUrls = Tools.Instance.Analysis((string)JsonArray[i]["tplUrls"]);
                                    //模块的类型
                                    string type = Tools.Instance.Analysis((string)JsonArray[i]["type"]);


                                    // Content for module names not matched below. Its quotes are
                                    // already backslash-escaped, so it is spliced into the JSON
                                    // string without going through EscapeJsonText.
                                    string None = "<img class=\\\"desc_anchor\\\" id=\\\"desc-module-3\\\" src=\\\"http://a.tbcdn.cn/kissy/1.0.0/build/imglazyload/spaceball.gif\\\" _ks_lazy_width=\\\"1\\\" _ks_lazy_height=\\\"1\\\"/>";


                                    // Each known module name maps to one taobaoDescModules key
                                    // whose HTML GetHtmltaobaobykey renders for this style and
                                    // colour. Several names share a key, and the two photo modules
                                    // join the SmallSnapshots and ProductImage HTML. All generated
                                    // HTML is escaped so it can sit inside a JSON string literal.
                                    switch (moduleName)
                                    {
                                        case "商品参数": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.ViewList.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "产品介绍": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.ViewList.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "商品实拍": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.SmallSnapshots.ToString());
                                            content = content + wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.ProductImage.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "商品展示图": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.SmallSnapshots.ToString());
                                            content = content + wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.ProductImage.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "商品尺码表": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.RelatedRecommend.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "尺码说明": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.RelatedRecommend.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "商家说明": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.ViewList.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "相关推荐": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.DedicatedZone.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "促销专区": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.DedicatedZone.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "搭配推荐": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.DedicatedZone.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "尺寸及试穿": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.RelatedRecommend.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "产品图": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.ProductImage.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "细节图": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.DetailsList.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "模特效果图": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.SmallSnapshots.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "自定义": content = wsDesc.GetHtmltaobaobykey(TBC2CLAZADASetting.UNION_MALL_ID, styleID, defaultcolr, taobaoDescModules.CustomList.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        default: content = None;
                                            break;
                                    }


                                    //进行组装
                                    allModules.Add("{\"content\":\"" + content + "\",\"intros\":\"" + intros + "\",\"moduleId\":" + moduleId + ",\"moduleName\":\"" + moduleName + "\",\"required\":" + required + ",\"tplUrls\":\"" + tplUrls + "\",\"type\":\"" + type + "\"}");
                                }
                                //组装成最终的数据结果并进行序列化
                                foreach (string result in allModules)
                                {
                                    // Joins the objects with commas, then wraps them: two modules
                                    // {a} and {b} give "{a},{b}," → "[{a},{b}," → "[{a},{b}" →
                                    // "[{a},{b}]".
                                    FinalResult += result + ",";
                                }
                                FinalResult = "[" + FinalResult;
                                FinalResult = FinalResult.Substring(0, FinalResult.Length - 1);
                                FinalResult += "]";

                                // Only DescModules is sent for module-based items; req.Desc stays
                                // unset on this path.
                                req.DescModules = FinalResult;
                            }
                            else
                            {
                                //否则更新该字段
                                req.Desc = desc;
                            }
                            // The item's existing Props are resent unchanged with the update.
                            req.Props = item.Props;
                            // An empty sell point leaves req.SellPoint unset rather than sending
                            // an empty value.
                            if (!string.IsNullOrEmpty(sellpoint))
                            {
                                req.SellPoint = sellpoint;
                            }
                            
                            // The first attempt goes through the TOP client with the shop session.
                            var rsp = TaobaoAPI.Instance.TopClient.Execute<ItemUpdateResponse>(req, TBC2CLAZADASetting.TOP_SESSION);
                            // When the platform rejects the sell point, the update is resent once
                            // through the sync client with an empty sell point, so the title and
                            // description can still go through.
                            if (rsp.IsError && rsp.SubErrCode.Contains("isv.invalid-parameter:sell_point"))
                            {
                                req.SellPoint = "";
                                rsp = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(req.NumIid.Value, req.Title, req.Price, req.SkuQuantities, req.SkuPrices, req.SkuPrices, req.SkuOuterIds, req.Props, req.InputStr, req.InputPids, req.PropertyAlias, req.ChangeProp, req.Desc, "", req.IsOffline, Freight_Payer.empty, Approve_Status.ALL, 0L, req.SellPoint, req.DescModules, req.Barcode, req.SkuBarcode, 0L, "", "", 7, req.SellerCids, Stuff_Status.EMPTY, req.LocationState, req.LocationCity,TBC2CLAZADASetting.UNION_MALL_NAME);
                            }
                            // rsp is now either the first response or the sell-point retry's
                            // response.
                            if (rsp.IsError)
                            {
                                Log("Taobao ItemUpdateDesc error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                                // The sub-error message is preferred; the top-level ErrMsg is
                                // recorded only when no sub-error message came back.
                                if (rsp.SubErrMsg != null)
                                {
                                    if (!errmsg.Contains(rsp.SubErrMsg))
                                        errmsg += rsp.SubErrMsg + " ";
                                }
                                else
                                {
                                    if (!errmsg.Contains(rsp.ErrMsg))
                                        errmsg += rsp.ErrMsg + " ";

                                }
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder sb = new StringBuilder();
                                    sb.AppendLine("<span>TBC2C 调用ItemUpdateDesc方法时出错:");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("出错信息: " + rsp.ErrMsg + " " + rsp.SubErrMsg);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("详细参数: ");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Sku= " + styleID);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Iid= " + req.NumIid);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Title: " + req.Title);
                                    sb.AppendLine("</br>");
                                    // An invalid SKU price sub-error adds a hint to the mail to
                                    // align every SKU price with the esstps table.
                                    if (rsp.SubErrMsg != null)
                                    {
                                        if (rsp.SubErrMsg.Contains("传入的sku价格不合法"))
                                        {
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("TIPS:请按照esstps表中的价格统一该款式每个Skun的价格");
                                            sb.AppendLine("</br>");
                                        }
                                    }
                                    sb.AppendLine("商品Desc: " + req.Desc);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作人: " + Environment.UserName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作机号: " + Environment.MachineName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateDesc方法时出错", sb.ToString());
                                }
                            }
                            else
                            {
                                Log("更新内页成功");
                            }
                            // Runs after every update attempt that did not throw, including failed
                            // ones. If it throws, the catch below handles it like any other error
                            // for this item.
                            UpdateItemPPWWPic(iid.ToString(), styleID);
                        }
                        catch (Exception ex)
                        {
                            if (!errmsg.Contains(ex.Message))
                                errmsg += ex.Message + " ";
                            // This is the .NET Chinese text for a NullReferenceException. Only
                            // that case waits 30 s and resends req through the sync client, once
                            // req.NumIid is set.
                            if (ex.Message.Contains("未将对象引用设置到对象的实例") && req.NumIid.HasValue)
                            {
                                // Waits 30 s before a single resend through the sync client with
                                // every field already set on req, including any cleared sell
                                // point.
                                Thread.Sleep(30000);
                                // A failure of this resend is logged and mailed but does not
                                // trigger another retry. An exception from it escapes this catch.
                                var rsp = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(req.NumIid.Value, req.Title, req.Price, req.SkuQuantities, req.SkuPrices, req.SkuPrices, req.SkuOuterIds, req.Props, req.InputStr, req.InputPids, req.PropertyAlias, req.ChangeProp, req.Desc, "", req.IsOffline, Freight_Payer.empty, Approve_Status.ALL, 0L, req.SellPoint, req.DescModules, req.Barcode, req.SkuBarcode, 0L, "", "", 7, req.SellerCids, Stuff_Status.EMPTY, req.LocationState, req.LocationCity, TBC2CLAZADASetting.UNION_MALL_NAME);
                                if (rsp.IsError)
                                {

                                    Log("Taobao ItemUpdateDesc error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                                    if (rsp.SubErrMsg != null)
                                    {
                                        if (!errmsg.Contains(rsp.SubErrMsg))
                                            errmsg += rsp.SubErrMsg + " ";
                                    }

                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        sb.AppendLine("<span>TBC2C 调用ItemUpdateDesc方法时出错:");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("出错信息: " + rsp.ErrMsg + " " + rsp.SubErrMsg);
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
                                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateDesc方法时出错", sb.ToString());
                                    }
                                }
                            }
                            else
                            {
                                // Every other exception is mailed without checking SendEmailStat,
                                // unlike the other error paths in this file.
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>TBC2C 调用ItemUpdateDesc方法时出错:");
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
                                ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateDesc方法时出错", sb.ToString());
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached when styleID is empty or the search returned null: the style is logged
                // and mailed as not listed on this mall.
                Log(styleID + "在" + TBC2CLAZADASetting.UNION_MALL_NAME + "没有上款", "F");
                ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateDesc方法时出错", styleID + "在" + TBC2CLAZADASetting.UNION_MALL_NAME + "没有上款");
            }
        }



        /// <summary>
        /// Returns Title, Desc, ID (NumIid) and Price of the first item found for styleID. A null
        /// search result gives an empty Hashtable.
        /// </summary>
        private IDictionary GetStyleIDItem(string styleID, ref string errmsg)
        {
            IDictionary idic = new Hashtable();
            List<Item> items = GetSearchItem(styleID, ref errmsg);
            if (items != null)
            {
                // A non-null but empty list throws ArgumentOutOfRangeException here, because
                // items[0] is read without a count check.
                idic.Add("Title", items[0].Title);
                idic.Add("Desc", items[0].Desc);
                idic.Add("ID", items[0].NumIid);
                idic.Add("Price", items[0].Price);
            }
            return idic;
        }

        /// <summary>
        /// Updates the description of every on-sale item and then every inventory item, looking
        /// each up again by its OuterId. All calls share one errmsg, so it gathers distinct
        /// messages from the whole run.
        /// </summary>
        private void ItemUpdateDescAll(ref string errmsg)
        {
            // A null list from either getter would throw in the foreach that follows, since
            // neither result is checked.
            List<Item> onsales = GetOnSaleItems(ref errmsg);
            foreach (Item item in onsales)
            {
                ItemUpdateDesc(item.OuterId, ref errmsg);
            }
            List<Item> invitems = GetInventoryItems(ref errmsg);
            foreach (Item item in invitems)
            {
                ItemUpdateDesc(item.OuterId, ref errmsg);
            }
        }

        /// <summary>
        /// Convenience overload that passes 0 as the extra argument to the three-argument
        /// ItemImageUpdate.
        /// </summary>
        public void ItemImageUpdate(string styleID, ref string errmsg)
        {
            ItemImageUpdate(styleID, 0, ref errmsg);
        }

        /// <summary>
        /// Escapes text for use inside a JSON string literal. For example, a"b becomes "a\"b" in
        /// JsonConvert.ToString, and dropping the first and last characters gives a\"b.
        /// </summary>
        private static string EscapeJsonText(string text)
        {
            string quoted = Newtonsoft.Json.JsonConvert.ToString(text);
            return quoted.Substring(1, quoted.Length - 2);
        }
    }
}
