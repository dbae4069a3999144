/*
 * Pushes a style's text and images to its Taobao listings. ItemUpdateDesc builds a title, a sell
 * point and either a plain HTML description or a rebuilt modular description list, then sends them
 * through ItemUpdateExecute2. ItemImageUpdate and ItemMainPicUpdate re-upload main images, and
 * SkuImageUpdate replaces the per-colour images. Every update method starts from
 * GetSearchItem(styleID) and resolves a design code through GetSplitStyleProperty, using the fake
 * style when one is set, else the source style, else styleID itself. Problems are appended to the
 * caller's errmsg by ref, logged, and sometimes mailed through ErrSendMail, which swallows mail
 * failures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Threading;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using UnionMallBll;
using static UnionMallBll.UMTools;
//淘宝相关类
namespace UnionMallSync
{
    public partial class TaobaoProduct : Handler, ISyncProduct
    {
        #region ISyncProduct 成员
        //更新商品描述
        public void ItemUpdateDesc(string styleID, ref string errmsg)
        {
            // GetSearchItem receives the same errmsg by ref, so the search may add to the message
            // before any update starts.
            List<Item> items = GetSearchItem(styleID, ref errmsg, true);
            // An empty styleID or a null list goes to the else branch, which logs and mails that
            // the style is not listed. An empty list passes this test and then does nothing.
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    // Each listing is handled inside its own try block, so an exception on one
                    // item is recorded and the loop moves on to the next, unless the retry inside
                    // the catch throws.
                    foreach (Item item in items)
                    {
                        long numiid;
                        string outerId, defaultColName;
                        string title = string.Empty;
                        string sellpoint = string.Empty;
                        string Desc;
                        // The request is created before the try so the catch can still read its
                        // NumIid, Title and Desc for the retry and for the error mail.
                        var itemUpdateItem = new Top.Api.Request.ItemUpdateRequest();//调用API
                        try
                        {
                            /*系统参数开始*/
                            string stylenew = string.Empty;
                            string styleold = string.Empty;
                            string fakestyle = string.Empty;
                            string defaultDesign = string.Empty;
                            string oldPrice, newPrice;//旧价格
                            /*系统参数结束*/

                            IDictionary sysProperty = UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID,styleID);
                            // A non-null sysProperty marks a split style. It supplies the source
                            // style, an optional fake style, colour, title and sell point, and it
                            // sets stylenew to styleID so the title rename below runs. Without it,
                            // styleold is styleID and stylenew stays empty.
                            if (sysProperty != null)
                            {
                                stylenew = styleID;
                                styleold = (string)sysProperty["sourcestyle"];
                                fakestyle = ((string)sysProperty["fakestyle"]).Trim();
                                defaultColName = (string)sysProperty["defaultcolor"];
                                title = (string)sysProperty["title"];
                                sellpoint = (string)sysProperty["sellpoint"];
                            }
                            else
                            {
                                styleold = styleID;
                            }

                            // The design used for price, name, title and description lookups is
                            // the fake style when one is set, else the source style. For example,
                            // an empty fakestyle with sourcestyle A1 gives A1, while fakestyle F1
                            // gives F1.
                            defaultDesign = string.IsNullOrEmpty(fakestyle) ? styleold: fakestyle;

                            oldPrice = UMProductBLL.Instance.GetstyleOriPrice(TaobaoSetting.UNION_MALL_ID, defaultDesign).ToString("f2");
                            newPrice = UMProductBLL.Instance.GetstyleOriPrice(TaobaoSetting.UNION_MALL_ID, defaultDesign).ToString("f2");

                            // Drops a ".00" ending so whole prices read plainly: "129.00" becomes
                            // "129" while "129.50" is kept. This text is what GetTitle receives
                            // below.
                            newPrice = newPrice.Replace(".00", "");

                            numiid = item.NumIid;//淘宝数字id
                            outerId = item.OuterId;//淘宝商品Id

                            // The colour used by every module lookup comes from the listing's
                            // OuterId through GetStyleDefaultColr. This value replaces any default
                            // colour read from sysProperty.
                            defaultColName = UMProductBLL.Instance.GetStyleDefaultColr(outerId);

                            var rate = float.Parse(oldPrice) / float.Parse(newPrice);
                            
                            // The back-order date is used only when the title has to be built
                            // through GetTitle below.
                            string backorderdate = UMProductBLL.Instance.GetStyleBackOrderDate(defaultDesign);
                            //生成新款式的标题和卖点
                            if (string.IsNullOrEmpty(title))
                                title = UMProductBLL.Instance.GetStyleTitleSpecial(TaobaoSetting.UNION_MALL_ID,defaultDesign.Substring(0, 11), 0, 0);
                            // Title fallback order: the sysProperty title, then the special title
                            // for the first 11 characters of defaultDesign (third argument 0),
                            // then a title built from head, style name and the first 8 characters
                            // of styleID, finished by GetTitle with the prices and back-order
                            // date. A defaultDesign shorter than 11 characters throws in
                            // Substring, and the item ends in the catch.
                            if (string.IsNullOrEmpty(title))
                            {
                                title = UMProductBLL.Instance.GetStyleTitleHead(defaultDesign,TaobaoSetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(defaultDesign) + styleID.Substring(0, 8);

                                title = Tools.Instance.GetTitle(TaobaoSetting.UNION_MALL_ID,title, newPrice, oldPrice, backorderdate, styleID);
                            }
                            // The sell point follows the same order, with 1 as the third argument
                            // to GetStyleTitleSpecial where the title used 0.
                            if (string.IsNullOrEmpty(sellpoint))
                                sellpoint = UMProductBLL.Instance.GetStyleTitleSpecial(TaobaoSetting.UNION_MALL_ID,defaultDesign.Substring(0, 11), 1, 0);
                            //如果特殊款没维护则取默认卖点
                            if (string.IsNullOrEmpty(sellpoint))
                            {
                                string sp = UMProductBLL.Instance.GetStyleDesc(defaultDesign.Substring(0, 11));
                                // The default description becomes the sell point only if GetLength
                                // counts it at 150 or less. Longer text leaves sellpoint empty, so
                                // SellPoint is never set on the request. Breaks are stripped CRLF
                                // first, then CR, then LF.
                                if (Tools.Instance.GetLength(sp) <= 150)
                                {
                                    sellpoint = sp;
                                    sellpoint = sellpoint.Replace("\r\n", "");
                                    sellpoint = sellpoint.Replace("\r", "");
                                    sellpoint = sellpoint.Replace("\n", "");
                                }
                            }

                            // Renames style codes in the title for split styles only, since
                            // stylenew is set only when sysProperty exists. The first 8 characters
                            // of fakestyle, then of styleold, are replaced by the first 8 of
                            // stylenew. For example, styleold AB123456X and stylenew CD987654X
                            // turn AB123456 in the title into CD987654.
                            if (!string.IsNullOrEmpty(stylenew) && !string.IsNullOrEmpty(title))//把新款号替换掉fakestyle
                            {
                                if (!string.IsNullOrEmpty(fakestyle))
                                    title = title.Replace(fakestyle.Substring(0, 8), stylenew.Substring(0, 8));
                                title = title.Replace(styleold.Substring(0, 8), stylenew.Substring(0, 8));
                            }
                            // The same WS instance serves the plain description and every module
                            // lookup in the loop below.
                            var mw = new UnionMallSync.MALLHTML.WS();
                            // The plain HTML description is built from the first 11 characters of
                            // styleID with newlines removed. It is sent only when the listing has
                            // no DescModules.
                            Desc = mw.GetTaoBaoSuggestStyles(styleID.Substring(0, 11));
                            Desc = Desc.Replace("\n", "");
                            // NumIid is set here, before any module work. The catch retries only
                            // when NumIid has a value, so an exception thrown before this point is
                            // never retried.
                            itemUpdateItem.NumIid = numiid;
                            //赋值
                            itemUpdateItem.Title = title;
                            //----Desc(描述)相关----
                            if (item.DescModules != null)
                            {
                                // DescModules holds the listing's current modules as a JSON array.
                                // Each module is written back with content regenerated for this
                                // style, while intros, moduleId, moduleName, required, tplUrls and
                                // type are carried over after passing through Analysis.
                                string a = item.DescModules;
                                string b = string.Empty;
                                // The cast to JArray requires the top-level JSON to be an array.
                                // Any other shape throws, and the item goes to the catch.
                                var my = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(a);
                                var JLists = new List<string>();

                                for (int i = 0; i < my.Count; i++)
                                {
                                    string content = Tools.Instance.Analysis((string)my[i]["content"]);
                                    string intros = Tools.Instance.Analysis((string)my[i]["intros"]);
                                    string moduleId = Tools.Instance.Analysis((my[i]["moduleId"]).ToString());
                                    string moduleName = Tools.Instance.Analysis((string)my[i]["moduleName"]);
                                    // Lowercasing turns a boolean that reads back as True or False
                                    // into the JSON literal true or false for the rebuilt entry.
                                    string required = Tools.Instance.Analysis((my[i]["required"]).ToString()).ToLower();
                                    string tplurls = Tools.Instance.Analysis((string)my[i]["tplUrls"]);
                                    string type = Tools.Instance.Analysis((string)my[i]["type"]);
                                    // The module name picks which section GetHtmltaobaobykey
                                    // builds, always for this styleID and colour. Several names
                                    // share a section: the three size-related modules use Ufit,
                                    // and the recommendation and promotion modules use Upm. A name
                                    // not listed gets empty content and is dropped from the
                                    // rebuilt list.
                                    switch (moduleName)
                                    {
                                        case "商品参数":
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Uinfo.ToString());
                                            // Content is escaped as JSON text because it is
                                            // spliced between quotes in a hand-built string.
                                            // Quotes, backslashes or line breaks in the HTML would
                                            // otherwise break the array.
                                            content = EscapeJsonText(content);
                                            break;
                                        case "产品介绍"://Uinfo
                                            // Product parameters, product introduction and
                                            // merchant notes all take the same Uinfo section, so
                                            // their rebuilt content is identical.
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Uinfo.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "商品实拍"://Uimg
                                            // The two picture-display modules join two fetches,
                                            // Uimg first and Upic second, and escape them after
                                            // joining so the result is one valid JSON string body.
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Uimg.ToString());//第一部分
                                            content += mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Upic.ToString());//第二部分
                                            content = EscapeJsonText(content);
                                            break;
                                        case "商品展示图":
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Uimg.ToString());//第一部分
                                            content += mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Upic.ToString());//第二部分
                                            content = EscapeJsonText(content);
                                            break;
                                        case "商品尺码表":
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Ufit.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "尺码说明":
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Ufit.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "商家说明":
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Uinfo.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "相关推荐":
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Upm.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "促销专区":
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Upm.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "搭配推荐":
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Upm.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "尺寸及试穿":
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Ufit.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "产品图":
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Upic.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "细节图":
                                            // Detail pictures use Uim2, while model pictures below
                                            // use Uimg alone, without the Upic part.
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Uim2.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "模特效果图":
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Uimg.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "自定义":
                                            // The custom module is filled from the Usys section.
                                            content = mw.GetHtmltaobaobykey(TaobaoSetting.UNION_MALL_ID, styleID, defaultColName, UMTools.taobaoDescModules.Usys.ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        default:
                                            // Empty content marks the module to be left out. A
                                            // recognised module whose HTML comes back empty is
                                            // left out in the same way.
                                            content = "";
                                            break;
                                    }
                                    if (!string.IsNullOrEmpty(content))
                                    {
                                        // Builds one module object by concatenation, in the field
                                        // order read above. Only content is escaped; the other
                                        // values go in exactly as Analysis returned them. moduleId
                                        // and required are written unquoted, as a number and a
                                        // boolean, and an empty moduleId becomes null. For
                                        // example, moduleId "" and required "true" give
                                        // "moduleId":null,"required":true.
                                        JLists.Add("{\"content\":\"" + content + "\",\"intros\":\"" + intros + "\",\"moduleId\":" + (moduleId == "" ? "null" : moduleId) + ",\"moduleName\":\"" + moduleName + "\",\"required\":" + required + ",\"tplUrls\":\"" + tplurls + "\",\"type\":\"" + type + "\"}");
                                    }
                                }
                                // Joins the entries with commas and wraps them in brackets. For
                                // example, entries X and Y give "X,Y,", then "[X,Y,", then "[X,Y"
                                // once the last comma is cut, then "[X,Y]".
                                foreach (string s in JLists)
                                {
                                    b = b + s + ",";
                                }
                                b = "[" + b;
                                b = b.Substring(0, b.Length - 1);
                                b = b + "]";
                                // Setting DescModules sends the modular description; Desc is left
                                // unset in this branch, and the else sets only Desc.
                                itemUpdateItem.DescModules = b;//构建模块化淘宝
                            }
                            else
                                itemUpdateItem.Desc = Desc;
                            //----Desc(描述)相关----
                            //Prop相关
                            itemUpdateItem.Props = item.Props;
                            //Prop相关
                            if (!string.IsNullOrEmpty(sellpoint))
                            {
                                itemUpdateItem.SellPoint = sellpoint;
                            }
                            // Of the request's own fields, only NumIid, Title, Props, SellPoint
                            // and either Desc or DescModules were set above. The other request
                            // fields are passed as a new ItemUpdateRequest holds them. The
                            // remaining arguments are fixed enum values, zeros, empty strings, the
                            // constant 7 and the mall name.
                            var itemUpdateResponse =
                                TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(
                                    itemUpdateItem.NumIid.Value,
                                    itemUpdateItem.Title, itemUpdateItem.Price, itemUpdateItem.SkuQuantities,
                                    itemUpdateItem.SkuPrices, itemUpdateItem.SkuPrices, itemUpdateItem.SkuOuterIds,
                                    itemUpdateItem.Props,
                                    itemUpdateItem.InputStr, itemUpdateItem.InputPids, itemUpdateItem.PropertyAlias,
                                    itemUpdateItem.ChangeProp, itemUpdateItem.Desc, "", itemUpdateItem.IsOffline,
                                    tmallsync.Freight_Payer.empty, tmallsync.Approve_Status.ALL, 0, itemUpdateItem.SellPoint,
                                    itemUpdateItem.DescModules, itemUpdateItem.Barcode, itemUpdateItem.SkuBarcode, 0, "", "", 7,
                                    itemUpdateItem.SellerCids, tmallsync.Stuff_Status.EMPTY, itemUpdateItem.LocationState,
                                    itemUpdateItem.LocationCity, TaobaoSetting.UNION_MALL_NAME);


                            // An error response is logged with level "F". For errmsg, the
                            // sub-error text is used when present, otherwise the main ErrMsg.
                            if (itemUpdateResponse.IsError)
                            {
                                Log("Taobao ItemUpdateDesc error msg:" + itemUpdateResponse.ErrMsg + "; error code: " +
                                    itemUpdateResponse.ErrCode, "F");
                                if (itemUpdateResponse.SubErrMsg != null)
                                {
                                    // errmsg collects messages across items and calls. The
                                    // Contains check keeps any text from being added twice, and
                                    // each addition ends with a space.
                                    if (!errmsg.Contains(itemUpdateResponse.SubErrMsg))
                                        errmsg = errmsg + itemUpdateResponse.SubErrMsg + " ";
                                    // Mail is sent only when the SendEmailStat app setting is
                                    // exactly "Y". The comparison is case-sensitive, and a missing
                                    // setting counts as off.
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                             
                                            // The mail body is HTML: each field is followed by a
                                            // break tag, and the whole text is wrapped in a span.
                                            StringBuilder sb = new StringBuilder();
                                        sb.AppendLine("<span>淘宝 调用ItemUpdateDesc方法时出错:");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("出错信息: " + itemUpdateResponse.ErrMsg + " " + itemUpdateResponse.SubErrMsg ?? string.Empty);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("详细参数: ");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Sku= " + styleID);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Iid= " + itemUpdateItem.NumIid);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Title: " + itemUpdateItem.Title);
                                        sb.AppendLine("</br>");
                                        if (itemUpdateResponse.SubErrMsg != null)
                                        {
                                            // When the sub-error is the rejection of SKU prices,
                                            // the mail gets an extra tip asking that every SKU of
                                            // the style carry one price taken from the esstps
                                            // table.
                                            if (itemUpdateResponse.SubErrMsg.Contains("传入的sku价格不合法"))
                                            {
                                                sb.AppendLine("</br>");
                                                sb.AppendLine("TIPS:请按照esstps表中的价格统一该款式每个Skun的价格");
                                                sb.AppendLine("</br>");
                                            }
                                        }
                                        sb.AppendLine("商品Desc: " + itemUpdateItem.Desc);
                                        sb.AppendLine("</br>");
                                        // The user and machine name show where the sync ran, since
                                        // several machines or accounts may run the same job.
                                        sb.AppendLine("操作人: " + System.Environment.UserName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作机号: " + System.Environment.MachineName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("</span>");
                                        // The from, to and CC addresses are looked up for this
                                        // mall by the roles "F", "T" and "C", in the same order as
                                        // ErrSendMail's parameters.
                                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 调用ItemUpdateDesc方法时出错", sb.ToString());
                                        
                                    }


                                }
                                else
                                {
                                    // With no sub-error, the main ErrMsg is recorded instead. This
                                    // mail has the same fields but no SKU price tip.
                                    if (!errmsg.Contains(itemUpdateResponse.ErrMsg))
                                        errmsg = errmsg + itemUpdateResponse.ErrMsg + " ";
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        
                                        StringBuilder sb = new StringBuilder();
                                        sb.AppendLine("<span>淘宝 调用ItemUpdateDesc方法时出错:");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("出错信息: " + itemUpdateResponse.ErrMsg + " " + itemUpdateResponse.SubErrMsg ?? string.Empty);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("详细参数: ");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Sku= " + styleID);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Iid= " + itemUpdateItem.NumIid);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Title: " + itemUpdateItem.Title);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Desc: " + itemUpdateItem.Desc);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作人: " + System.Environment.UserName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作机号: " + System.Environment.MachineName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 调用ItemUpdateDesc方法时出错", sb.ToString());
                                    
                                    }
                                }
                                
                            }
                            else
                            {
                                // A successful update is only logged; errmsg is left unchanged.
                                Log("更新内页成功");
                            }

                        }
                        catch (Exception exp)
                        {
                            // Any exception from this item's work is recorded in errmsg, with the
                            // same duplicate check as the API errors.
                            if (!errmsg.Contains(exp.Message))
                                errmsg = errmsg + exp.Message + " ";

                            // The Chinese text of the standard null-reference message on a request
                            // that already has its NumIid triggers one retry after a 30-second
                            // pause. The request is resent with whatever fields were set before
                            // the exception, so a failure while building modules resends without
                            // DescModules. The retry has no try around it, so an exception here
                            // leaves ItemUpdateDesc and skips the remaining items.
                            if (exp.Message.Contains("未将对象引用设置到对象的实例") && itemUpdateItem.NumIid.HasValue) {
                                System.Threading.Thread.Sleep(30000);
                                var itemUpdateResponse =
                                TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(
                                    itemUpdateItem.NumIid.Value,
                                    itemUpdateItem.Title, itemUpdateItem.Price, itemUpdateItem.SkuQuantities,
                                    itemUpdateItem.SkuPrices, itemUpdateItem.SkuPrices, itemUpdateItem.SkuOuterIds,
                                    itemUpdateItem.Props,
                                    itemUpdateItem.InputStr, itemUpdateItem.InputPids, itemUpdateItem.PropertyAlias,
                                    itemUpdateItem.ChangeProp, itemUpdateItem.Desc, "", itemUpdateItem.IsOffline,
                                    tmallsync.Freight_Payer.empty, tmallsync.Approve_Status.ALL, 0, itemUpdateItem.SellPoint,
                                    itemUpdateItem.DescModules, itemUpdateItem.Barcode, itemUpdateItem.SkuBarcode, 0, "", "", 7,
                                    itemUpdateItem.SellerCids, tmallsync.Stuff_Status.EMPTY, itemUpdateItem.LocationState,
                                    itemUpdateItem.LocationCity, TaobaoSetting.UNION_MALL_NAME);

                                // Retry errors are logged and recorded as on the first attempt,
                                // but here the mail does not depend on SubErrMsg being present. A
                                // successful retry is not logged.
                                if (itemUpdateResponse.IsError)
                                {
                                    Log("Taobao ItemUpdateDesc error msg:" + itemUpdateResponse.ErrMsg + "; error code: " +
                                        itemUpdateResponse.ErrCode, "F");
                                    if (itemUpdateResponse.SubErrMsg != null)
                                    {
                                        if (!errmsg.Contains(itemUpdateResponse.SubErrMsg))
                                            errmsg = errmsg + itemUpdateResponse.SubErrMsg + " ";
                                    }
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {

                                        StringBuilder sb = new StringBuilder();
                                        sb.AppendLine("<span>淘宝 调用ItemUpdateDesc方法时出错:");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("出错信息: " + itemUpdateResponse.ErrMsg + " " + itemUpdateResponse.SubErrMsg ?? string.Empty);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("详细参数: ");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Sku= " + styleID);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Iid= " + itemUpdateItem.NumIid);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Title: " + itemUpdateItem.Title);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Desc: " + itemUpdateItem.Desc);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作人: " + System.Environment.UserName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作机号: " + System.Environment.MachineName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 调用ItemUpdateDesc方法时出错", sb.ToString());

                                    }
                                }
                            
                            }
                            else {
                            // Any other exception sends mail without checking SendEmailStat. The
                            // body carries the exception message in place of the API error text.
                            StringBuilder sb = new StringBuilder();

                            sb.AppendLine("<span>淘宝 调用ItemUpdateDesc方法时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息: " + exp.Message);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine("商品Sku= " + styleID);
                            sb.AppendLine("</br>");
                            sb.AppendLine("商品Iid= " + itemUpdateItem.NumIid);
                            sb.AppendLine("</br>");
                            sb.AppendLine("商品Title: " + itemUpdateItem.Title);
                            sb.AppendLine("</br>");
                            sb.AppendLine("商品Desc: " + itemUpdateItem.Desc);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人: " + System.Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号: " + System.Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 调用ItemUpdateDesc方法时出错", sb.ToString());
                        }
                        }
                    }

                }
            }
            else
            {
                // Reached when styleID is empty or the search returned null. The style is reported
                // by log and by mail as not listed in this mall.
                Log(styleID +"在" + TaobaoSetting.UNION_MALL_NAME + "没有上款", "F");
                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 调用ItemUpdateDesc方法时出错", styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "没有上款");
            }

        }

        /// <summary>
        /// Sends through SystemFunction.SendMail and discards any exception, so a mail failure
        /// never stops a sync run and never reaches errmsg.
        /// </summary>
        public static void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
        {
            try
            {
                Tiger.Common.SystemFunction.SendMail(from, to, CC, errTitle, errMsg);
            }
            catch
            {

            }
        }

        //更新商品图片
        public void ItemImageUpdate(string styleID, ref string errmsg)
        {
            // Main images are replaced in two steps for each matching listing: every image after
            // the first is deleted, then up to five images are uploaded from sequence 1 upward.
            List<Item> items = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                // Unlike ItemUpdateDesc, this returns silently when Chk_styleSyncState is false
                // for the first 11 characters of styleID (or all of a shorter one). Nothing is
                // logged and errmsg is unchanged.
                if (!UMProductBLL.Instance.Chk_styleSyncState(styleID.Length > 11 ? styleID.Substring(0, 11) : styleID, TaobaoSetting.UNION_MALL_ID))
                    return;
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
                        string outerId = item.OuterId;//淘宝商品Id
                        // Only a listing whose OuterId exactly equals styleID is updated; other
                        // search hits are skipped.
                        if (styleID != outerId)
                            continue;
                        long numiid;
                        string defaultColName = string.Empty;
                        string stylenew = string.Empty;
                        string styleold = string.Empty;
                        string fakestyle = string.Empty;
                        string defaultDesign = string.Empty;
                        // Same split-style lookup as in ItemUpdateDesc, here reading only the
                        // source style, fake style and default colour.
                        IDictionary sysProperty = UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID,styleID);
                        if (sysProperty != null)
                        {
                            stylenew = styleID;
                            styleold = (string)sysProperty["sourcestyle"];
                            fakestyle = ((string)sysProperty["fakestyle"]).Trim();
                            defaultColName = (string)sysProperty["defaultcolor"];
                        }
                        else
                        {
                            styleold = styleID;
                        }

                        defaultDesign = string.IsNullOrEmpty(fakestyle) ? styleold : fakestyle;

                        string defaultDesignNew = string.Empty;
                        // Because outerId equals styleID at this point, defaultDesignNew is
                        // styleID whenever styleID differs from the source style, as it does for a
                        // split style; otherwise it stays empty. It reaches ItemImangeUpload
                        // together with the split flag.
                        if (outerId != styleold)
                                defaultDesignNew = outerId;

                        numiid = item.NumIid;//淘宝数字id

                        // Colour fallback: the sysProperty default colour, then this mall's
                        // "UpdateImage" setting for the style, then the style's default colour.
                        if (string.IsNullOrEmpty(defaultColName))
                            defaultColName = UMProductBLL.Instance.GetStyleSetting(TaobaoSetting.UNION_MALL_ID, styleID, "UpdateImage");
                        if (string.IsNullOrEmpty(defaultColName))
                            defaultColName = UMProductBLL.Instance.GetStyleDefaultColr(styleID);//默认颜色  
                        //删除主图相关
                        var itemImages = item.ItemImgs;
                        // The first image is kept, and each later one is deleted by id through
                        // ItemImageDel, which receives errmsg by ref.
                        for (int j = 0; j < itemImages.Count; j++)
                        {
                            if (j != 0)
                            {
                                ItemImageDel(numiid, itemImages[j].Id, ref errmsg);//删除除第一张之外图片
                            }
                        }
                        //更新主图
                        int seqn = 1;
                        // Up to ten attempts fill sequences 1 to 5. seqn advances only when
                        // ItemImangeUpload returns a non-empty result other than "error", so a
                        // failed sequence is tried again, and the loop stops when seqn reaches 6.
                        // For example, if attempts 1 to 3 succeed, attempt 4 fails, and attempts 5
                        // and 6 succeed, seqn is 6 after attempt 6 and the loop ends with four
                        // attempts unused.
                        for (int k = 1; k <= 10; k++)
                        {
                            // The image source is the first 11 characters of defaultDesign, and a
                            // shorter one is used whole. This call is not inside a try block.
                            string res = ItemImangeUpload(numiid, defaultDesign.Length > 11 ? defaultDesign.Substring(0, 11) : defaultDesign, defaultColName, seqn, ref errmsg, sysProperty != null ? true : false, defaultDesignNew);
                            if (!string.IsNullOrEmpty(res) && res != "error")
                            {
                                seqn++;
                            }
                            if (seqn == 6)
                            {
                                break;
                            }
                        }
                        // Sets the ipicseqn field back to 1 after each listing, so the next
                        // listing or call starts with it at 1.
                        ipicseqn = 1;
                    }
                }
                else
                {
                    // An empty search result is only logged here; unlike ItemUpdateDesc, no mail
                    // is sent.
                    Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "没有上款", "F");
            }

        }

        //更新商品图片
        public void ItemMainPicUpdate(string styleID, ref string errmsg)
        {
            // Same search, gate, split-style lookup and colour fallback as ItemImageUpdate, but no
            // image is deleted and only sequence 1 is uploaded.
            List<Item> items = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                // Same sync-state gate as ItemImageUpdate, returning silently when it fails.
                if (!UMProductBLL.Instance.Chk_styleSyncState(styleID.Length > 11 ? styleID.Substring(0, 11) : styleID, TaobaoSetting.UNION_MALL_ID))
                    return;
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
                        string outerId = item.OuterId;//淘宝商品Id
                        if (styleID != outerId)
                            continue;
                        long numiid;
                        string defaultColName = string.Empty;
                        string stylenew = string.Empty;
                        string styleold = string.Empty;
                        string fakestyle = string.Empty;
                        string defaultDesign = string.Empty;
                        IDictionary sysProperty = UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID,styleID);
                        if (sysProperty != null)
                        {
                            stylenew = styleID;
                            styleold = (string)sysProperty["sourcestyle"];
                            fakestyle = ((string)sysProperty["fakestyle"]).Trim();
                            defaultColName = (string)sysProperty["defaultcolor"];
                        }
                        else
                        {
                            styleold = styleID;
                        }

                        defaultDesign = string.IsNullOrEmpty(fakestyle) ? styleold : fakestyle;

                        string defaultDesignNew = string.Empty;
                        if (outerId != styleold)
                            defaultDesignNew = outerId;

                        numiid = item.NumIid;//淘宝数字id

                        if (string.IsNullOrEmpty(defaultColName))
                            defaultColName = UMProductBLL.Instance.GetStyleSetting(TaobaoSetting.UNION_MALL_ID, styleID, "UpdateImage");
                        if (string.IsNullOrEmpty(defaultColName))
                            defaultColName = UMProductBLL.Instance.GetStyleDefaultColr(styleID);//默认颜色  

                        int seqn = 1;
                        // A single attempt: a failed upload is not retried here, and the result
                        // only goes to whatever ItemImangeUpload adds to errmsg.
                        string res = ItemImangeUpload(numiid, defaultDesign.Length > 11 ? defaultDesign.Substring(0, 11) : defaultDesign, defaultColName, seqn, ref errmsg, sysProperty != null ? true : false, defaultDesignNew);
                        ipicseqn = 1;
                    }
                }
                else
                {
                    Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "没有上款", "F");
            }

        }

        //更新Sku图片
        public void SkuImageUpdate(string styleID, ref string errmsg)
        {
            // For each listing found, deletes all existing property images, collects the colour
            // pid:vid pairs with their two-character colour codes, then uploads one image for each
            // pair.
            List<Item> items = GetSearchItem(styleID, ref errmsg, true);
            foreach (Item item in items)
            {
                //删除Sku图片
                if (item.PropImgs != null)
                {
                    // Every property image is deleted by id before any new one is uploaded, each
                    // call receiving errmsg by ref.
                    var PropImgs = item.PropImgs;
                    if (PropImgs.Count > 0)
                    {
                        for (int k = 0; k < PropImgs.Count; k++)
                        {
                            SkuImageDel(item.NumIid, PropImgs[k].Id, ref errmsg);//删除图片
                        }
                    }
                }
                //更新SKU图片
                string aliases = "";
                // Colour entries come from PropertyAlias when it has text. Otherwise they are
                // built from each SKU's PropertiesName, split on ';' and then ':', keeping fields
                // 0, 1 and 3 of any part that mentions 颜色 and has more than three fields. For
                // example, "p1:v1:颜色:09 Red" becomes "p1:v1:09 Red;", and Contains keeps the same
                // entry from being added twice.
                if (item.PropertyAlias == null || string.IsNullOrEmpty(item.PropertyAlias.Trim()))
                {
                    for (int i = 0; i < item.Skus.Count; i++)//获取所有的颜色的pid:vid，colrid
                    {
                        string s = item.Skus[i].PropertiesName;
                        string[] s1 = s.Split(';');
                        foreach (string ss in s1)
                        {
                            if (ss.Contains("颜色"))
                            {
                                string[] ss1 = ss.Split(':');
                                if (ss1.Length > 3)
                                {
                                    string ns = ss1[0] + ":" + ss1[1] + ":" + ss1[3] + ";";
                                    if (!aliases.Contains(ns))
                                        aliases = aliases + ns;
                                }
                            }
                        }
                    }
                }
                else
                {
                    aliases = item.PropertyAlias;
                }
                // Each alias entry is split on ':' and kept only if its third field contains a
                // space; the colour code is the first two characters of that field. For example,
                // "p1:v1:09 Red" gives ColrPID p1, ColrVID v1 and ColrID 09, while "p1:v1:Red" is
                // skipped. The empty entry after the last ';' is ignored.
                string[] defaultAlias = aliases.Split(';');
                List<IDS> IDSS = new List<IDS>();
                for (int j = 0; j < defaultAlias.Length ; j++)//去重重复颜色，保留唯一
                {
                    var t = defaultAlias[j].Split(':');
                    if (!string.IsNullOrEmpty(defaultAlias[j])) {

                        if (t[2].Contains(" ")) {
                            IDS ids = new IDS();
                            ids.ColrPID = t[0];
                            ids.ColrVID = t[1];
                            ids.ColrID = t[2].Substring(0, 2);
                            IDSS.Add(ids);
                        }

                    }

                }

                string stylenew = string.Empty;
                string styleold = string.Empty;
                string fakestyle = string.Empty;
                string defaultDesign = string.Empty;

                // Same split-style lookup as the other methods; here the colors list read below
                // also takes part.
                IDictionary sysProperty = UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID,styleID);
                if (sysProperty != null)
                {
                    stylenew = styleID;
                    styleold = (string)sysProperty["sourcestyle"];
                    fakestyle = ((string)sysProperty["fakestyle"]).Trim();
                }
                else
                {
                    styleold = styleID;
                }

                defaultDesign = string.IsNullOrEmpty(fakestyle) ? styleold : fakestyle;
                // For a split style, the design switches to the colour mapping whose colour (the
                // fake colour if set, else the source colour) equals ColrID, using that mapping's
                // fake style if set, else its source style. For example, a mapping with
                // SourceColor 09, no FakeColor and SourceStyle S1 makes colour 09 upload from S1.
                foreach (IDS i in IDSS)
                {
                    if (sysProperty != null)
                    {
                        List<SplitColr> test = (List<SplitColr>)sysProperty["colors"];//查询颜色映射

                        foreach (SplitColr s in test)
                        {
                            string colr = string.IsNullOrEmpty(s.FakeColor) ? s.SourceColor : s.FakeColor;
                            string style = string.IsNullOrEmpty(s.FakeStyle) ? s.SourceStyle : s.FakeStyle;
                            if (i.ColrID == colr)
                            {
                                defaultDesign = style;
                                break;
                            }
                        }
                    }
                    // The property key is sent as "pid:vid", for example "p1:v1", together with
                    // the two-character colour code and the chosen design, which here is not cut
                    // to 11 characters.
                    SkuImageUpload(item.NumIid, defaultDesign, i.ColrID, i.ColrPID + ":" + i.ColrVID, ref errmsg);//上传SKU图片
                }
            }
        }

        /// <summary>
        /// Runs ItemImageUpdateByProp for every listing found, by NumIid. An empty styleID, a null
        /// result or an empty list does nothing and logs nothing.
        /// </summary>
        private void ItemImageUpdateByStyle(string styleID, ref string errmsg)
        {
            List<Item> items = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
                        ItemImageUpdateByProp(item.NumIid, ref errmsg);
                    }
                }

            }
        }
        #endregion




        /// <summary>
        /// Borrows Json.NET's string escaping by quoting the text with JsonConvert.ToString and
        /// then cutting off the surrounding quotes. For example, the text a"b becomes "a\"b" and
        /// then a\"b, ready to sit between quotes in hand-built JSON.
        /// </summary>
        private static string EscapeJsonText(string text)
        {
            string quoted = Newtonsoft.Json.JsonConvert.ToString(text);
            return quoted.Substring(1, quoted.Length - 2);
        }
    }
}
