/*
 * Pushes refreshed product description content to Taobao/Tmall items found for a style ID.
 * ItemUpdateDesc resolves each listed item's title, sell point and description, either as one HTML
 * block or as rebuilt description modules, then sends an item update. If the sell point is
 * rejected, it resends the same request with an empty sell point, and it logs and mails failures.
 * TmallItemUpdateMobileDesc first fetches an incremental-update schema per item. It then has
 * GenItemIncrementXml build the parameter XML for the requested field keys and submits it as a
 * schema increment update. EscapeJsonText supplies the escaped content that both module building
 * and any caller embedding text in hand-built JSON rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Configuration;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using UnionMallBll;
using UnionMallSync.tmallsync;
using System.Xml.Serialization;
using System.Text;
using System.Threading;
using System.ServiceModel;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Top.Schema;
using Top.Schema.Factory;
using UnionMallEntity;
using static UnionMallBll.UMTools;
using Top.Schema.Fields;

namespace UnionMallSync.TBC2C
{
    public partial class TBC2CProduct : Handler, ISyncProduct
    {
        #region 修改款式描述的方法
        /// <summary>
        /// 修改款式描述
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="errmsg"></param>
        public void ItemUpdateDesc(string styleID, ref string errmsg)
        {
            // Each item returned for the style is updated on its own; an exception for one item is
            // caught inside the loop, so the remaining items are still processed. An empty list
            // does nothing, while a null list or empty styleID falls to the "not listed" branch at
            // the end.
            List<Item> itemlist = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && itemlist != null)
            {
                if (itemlist.Count > 0)
                {
                    foreach (Item item in itemlist)
                    {
                        long iid;
                        string outerid;
                        string desc;
                        string defaultcolor = string.Empty;
                        string title = string.Empty;
                        string sellpoint = string.Empty;

                        // The request is created outside the try block so the catch handler can
                        // still read NumIid, Title and Desc for its retry and its error mail.
                        ItemUpdateRequest request = new ItemUpdateRequest();
                        try
                        {
                            string newstyle = string.Empty;
                            string oldstyle = string.Empty;
                            string fakestyle = string.Empty;
                            string volumnstyle = string.Empty;
                            // When a split-style record exists, styleID is treated as the new
                            // style and the record supplies the source style, an optional fake
                            // style, default colour, title and sell point; without a record,
                            // styleID itself is the old style and those values stay empty.
                            System.Collections.IDictionary dc = (System.Collections.IDictionary)UMProductBLL.Instance.GetSplitStyleProperty(TBC2CSetting.UNION_MALL_ID, styleID);
                            if (dc != null)
                            {
                                newstyle = styleID;
                                oldstyle = (string)dc["sourcestyle"];
                                fakestyle = ((string)dc["fakestyle"]).Trim();//如果有马甲款
                                defaultcolor = (string)dc["defaultcolor"];
                                title = ((string)dc["title"]);
                                sellpoint = ((string)dc["sellpoint"]);
                            }
                            else
                            {
                                oldstyle = styleID;
                            }

                            // All later data lookups (price, back-order date, title, description)
                            // use the fake style when one is set, otherwise the old style.
                            volumnstyle = string.IsNullOrEmpty(fakestyle) ? oldstyle : fakestyle;
                            string orgprice = UMProductBLL.Instance.GetstyleOriPrice(TBC2CSetting.UNION_MALL_ID, volumnstyle).ToString("f2");
                            string price = UMProductBLL.Instance.GetstyleOriPrice(TBC2CSetting.UNION_MALL_ID, volumnstyle).ToString("f2");
                            // Whole-number prices lose their decimals for the title, e.g. "199.00"
                            // becomes "199", while "199.50" is left unchanged.
                            price = price.Replace(".00", "");
                            iid = item.NumIid;
                            outerid = item.OuterId;
                            // This overwrites any default colour taken from the split-style record
                            // with the colour looked up by the item's outer ID; that colour keys
                            // the per-module HTML below.
                            defaultcolor = UMProductBLL.Instance.GetStyleDefaultColr(outerid);
                            float discount = float.Parse(orgprice) / float.Parse(price);

                            string backordar = UMProductBLL.Instance.GetStyleBackOrderDate(volumnstyle);
                            // Title fallback chain: the record's title, then the special title
                            // (type 0) for the first 11 characters of the style, then a composed
                            // title. Styles shorter than 11 characters make Substring throw, which
                            // lands in the catch handler.
                            if (string.IsNullOrEmpty(title))
                            {
                                title = UMProductBLL.Instance.GetStyleTitleSpecial(TBC2CSetting.UNION_MALL_ID, volumnstyle.Substring(0, 11), 0, 0);
                            }
                            if (string.IsNullOrEmpty(title))
                            {
                                // The composed title is head + style name + the first 8 characters
                                // of styleID, then passed with both prices and the back-order date
                                // through Tools.GetTitle for final formatting.
                                title = UMProductBLL.Instance.GetStyleTitleHead(volumnstyle, TBC2CSetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(volumnstyle) + styleID.Substring(0, 8);
                                title = Tools.Instance.GetTitle(TBC2CSetting.UNION_MALL_ID, title, price, orgprice, backordar, styleID);
               
                            }

                            // Sell point uses the same special-text lookup as the title, but with
                            // type 1 instead of 0.
                            if (string.IsNullOrEmpty(sellpoint))
                            {
                                sellpoint = UMProductBLL.Instance.GetStyleTitleSpecial(TBC2CSetting.UNION_MALL_ID, volumnstyle.Substring(0, 11), 1, 0);

                            }
                            if (string.IsNullOrEmpty(sellpoint))
                            {
                                string st = UMProductBLL.Instance.GetStyleDesc(volumnstyle.Substring(0, 11));
                                // The plain style description is only used as sell point when its
                                // measured length is at most 150; longer text leaves sellpoint
                                // empty, and then no sell point is sent at all.
                                if (Tools.Instance.GetLength(st) <= 150)
                                {
                                    sellpoint = st;
                                    // Line breaks are removed in this order so "\r\n" pairs
                                    // collapse first and stray "\r" or "\n" characters are removed
                                    // afterwards.
                                    sellpoint = sellpoint.Replace("\r\n", "");
                                    sellpoint = sellpoint.Replace("\r", "");
                                    sellpoint = sellpoint.Replace("\n", "");
                                }
                            }

                            // For a split style, any style code in the title is swapped for the
                            // new one by its first 8 characters. For example, a title containing
                            // the fake or old code's 8-character prefix gets that prefix replaced
                            // with newstyle's prefix, fake style first, then old style.
                            if (!string.IsNullOrEmpty(newstyle) && !string.IsNullOrEmpty(title))
                            {
                                if (!string.IsNullOrEmpty(fakestyle)) title = title.Replace(fakestyle.Substring(0, 8), newstyle.Substring(0, 8));//如果有马甲款
                                title = title.Replace(oldstyle.Substring(0, 8), newstyle.Substring(0, 8));
                            }

                            // Poster pictures for the data style are removed before the
                            // description HTML is fetched.
                            PicSpaceDel(TBC2CSetting.UNION_MALL_CHANNELID, "poster", volumnstyle);//删除海报信息
                            UnionMallSync.MALLHTML.WS mallhtmlws = new UnionMallSync.MALLHTML.WS();
                            // Full description HTML for the style; newlines are stripped next so
                            // it goes as a single line. It is only sent when the item has no
                            // description modules.
                            desc = mallhtmlws.GetHtml(TBC2CSetting.UNION_MALL_ID, styleID, "");
                            desc = desc.Replace("\n", "");
                            request.NumIid = iid;
                            request.Title = title;
                            // Items that already use description modules get every module rebuilt,
                            // and request.Desc is left unset; other items get the single HTML
                            // description instead.
                            if (item.DescModules != null)
                            {
                                string descmodules = item.DescModules;

                                string resultModules = string.Empty;
                                // DescModules is parsed as a JSON array of module objects; each
                                // field is read back out so the module can be re-emitted with new
                                // content.
                                JArray sourceArray = (JArray)JsonConvert.DeserializeObject(descmodules);
                                List<string> listdescmodules = new List<string>();
                                for (int i = 0; i < sourceArray.Count; i++)
                                {
                                    string content = Tools.Instance.Analysis((string)sourceArray[i]["content"]);
                                    string intros = Tools.Instance.Analysis((string)sourceArray[i]["intros"]);
                                    string moduleId = Tools.Instance.Analysis((sourceArray[i]["moduleId"]).ToString());
                                    string moduleName = Tools.Instance.Analysis((string)sourceArray[i]["moduleName"]);
                                    // "required" is lowercased because it is later written
                                    // unquoted as a JSON boolean, e.g. "True" becomes "true".
                                    string required = Tools.Instance.Analysis((sourceArray[i]["required"]).ToString().ToLowerInvariant());
                                    string tplUrls = Tools.Instance.Analysis((string)sourceArray[i]["tplUrls"]);
                                    string type = Tools.Instance.Analysis((string)sourceArray[i]["type"]);
                                    // Fallback content for modules whose name matches no case
                                    // below: a fixed lazy-load anchor image tag with its quotes
                                    // pre-escaped for embedding inside a JSON string.
                                    string str = "<img class=\\\"desc_anchor\\\" id=\\\"desc-module-3\\\" src=\\\"http://a.tbcdn.cn/kissy/1.0.0/build/imglazyload/spaceball.gif\\\" _ks_lazy_width=\\\"1\\\" _ks_lazy_height=\\\"1\\\"/>";
                                    // Each known module name maps to one taobaoDescModules key
                                    // whose HTML is fetched for this style and colour. Several
                                    // names share a key, e.g. both size names use Size, and the
                                    // photo modules concatenate the MobileSample and ProcuctPhoto
                                    // HTML. Fetched HTML is JSON-escaped before being placed in
                                    // the hand-built JSON.
                                    switch (moduleName)
                                    {
                                        //PC上商品参数
                                        case "商品参数":
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.PCprocductParameters).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        //PC上产品介绍
                                        case "产品介绍":
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.PCprocductParameters).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        //PC上商品展示
                                        //商品实拍
                                        case "商品实拍":
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.MobileSample).ToString());
                                            content += mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.ProcuctPhoto).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "商品展示图":
                                            //商品实拍
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.MobileSample).ToString());
                                            content += mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.ProcuctPhoto).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        //PC上尺码表
                                        //尺寸及试穿
                                        case "商品尺码表":
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.Size).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        case "尺码说明":
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.Size).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        //PC上商家说明
                                        case "商家说明":
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.PCprocductParameters).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        //PC上相关推荐
                                        case "相关推荐":
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.PCGoodsDisplay).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        //促销专区
                                        case "促销专区":
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.PCGoodsDisplay).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        //PC上相关推荐
                                        case "搭配推荐":
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.PCGoodsDisplay).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        //尺寸及试穿
                                        case "尺寸及试穿":
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.Size).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        //产品图
                                        case "产品图":
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.ProcuctPhoto).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        //细节图
                                        case "细节图":
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.ItemInfo).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        //模特效果图
                                        case "模特效果图":
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.MobileSample).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        //自定义
                                        case "自定义":
                                            content = mallhtmlws.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultcolor, ((int)taobaoDescModules.CustomView).ToString());
                                            content = EscapeJsonText(content);
                                            break;
                                        default:
                                            content = str;
                                            break;
                                    }
                                    // The module object is assembled by string concatenation:
                                    // content and the string fields are quoted, while moduleId and
                                    // required are inserted unquoted as a number and a boolean.
                                    listdescmodules.Add("{\"content\":\"" + content + "\",\"intros\":\"" + intros + "\",\"moduleId\":" + moduleId + ",\"moduleName\":\"" + moduleName + "\",\"required\":" + required + ",\"tplUrls\":\"" + tplUrls + "\",\"type\":\"" + type + "\"}");

                                }
                                // Modules are joined as a JSON array. Two modules {a} and {b}
                                // become "{a},{b}," then "[{a},{b}," then, after dropping the
                                // trailing comma, "[{a},{b}]".
                                foreach (string resultstr in listdescmodules)
                                {
                                    resultModules = resultModules + resultstr + ",";
                                }
                                resultModules = "[" + resultModules;
                                resultModules = resultModules.Substring(0, resultModules.Length - 1);
                                resultModules = resultModules + "]";
                                request.DescModules = resultModules;
                            }
                            else
                            {
                                request.Desc = desc;
                            }
                            // The item's current Props are sent back with the update.
                            request.Props = item.Props;
                            if (!string.IsNullOrEmpty(sellpoint))
                            {
                                // Sell point is only set when non-empty, so an empty value never
                                // overwrites the item's existing one through this first call.
                                request.SellPoint = sellpoint;
                            }
                            // The session key for the mall is fetched for each call; the update
                            // carries title, props, sell point and either Desc or DescModules.
                            ItemUpdateResponse rsp = TaobaoAPI.Instance.TopClient.Execute(request, TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
                            // If the platform rejects the sell point, the same request is resent
                            // through the sync client with SellPoint emptied. The remaining
                            // arguments are fixed defaults (empty freight payer and outer IDs,
                            // Approve_Status.ALL, Stuff_Status.EMPTY, 7), and the sync client's
                            // response replaces rsp for the checks below.
                            if (rsp.IsError && rsp.SubErrCode.Contains("isv.invalid-parameter:sell_point"))
                            {
                                request.SellPoint = "";
                                rsp = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(request.NumIid.Value, request.Title, request.Price, request.SkuQuantities, request.SkuPrices, request.SkuPrices, request.SkuOuterIds, request.Props, request.InputStr, request.InputPids, request.PropertyAlias, request.ChangeProp, request.Desc, "", request.IsOffline, Freight_Payer.empty, Approve_Status.ALL, 0, request.SellPoint, request.DescModules, request.Barcode, request.SkuBarcode, 0, "", "", 7, request.SellerCids, Stuff_Status.EMPTY, request.LocationState, request.LocationCity, TBC2CSetting.UNION_MALL_NAME);
                            }
                            // On failure the sub-error message is preferred over the main message,
                            // and each message is appended to errmsg only if errmsg does not
                            // already contain it, so repeated items with the same error add it
                            // once.
                            if (rsp.IsError)
                            {
                                Log("Taobao ItemUpdateDesc error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                                if (rsp.SubErrMsg != null)
                                {
                                    if (!errmsg.Contains(rsp.SubErrMsg)) errmsg = errmsg + rsp.SubErrMsg + " ";
                                }
                                else
                                {
                                    if (!errmsg.Contains(rsp.ErrMsg)) errmsg = errmsg + rsp.ErrMsg + " ";
                                }
                                // Mail is only sent when the SendEmailStat app setting is exactly
                                // "Y"; the From, To and CC roles come from GetEmailRole with "F",
                                // "T" and "C".
                                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder finalmessage = new StringBuilder();
                                    finalmessage.AppendLine("<span>TBC2C 调用ItemUpdateDesc方法时出错:");
                                    finalmessage.AppendLine("</br>");
                                    finalmessage.AppendLine("出错信息: " + rsp.ErrMsg + " " + (rsp.SubErrMsg == null ? string.Empty : rsp.SubErrMsg));
                                    finalmessage.AppendLine("</br>");
                                    finalmessage.AppendLine("详细参数: ");
                                    finalmessage.AppendLine("</br>");
                                    finalmessage.AppendLine("商品Sku= " + styleID);
                                    finalmessage.AppendLine("</br>");
                                    finalmessage.AppendLine("商品Iid= " + request.NumIid);
                                    finalmessage.AppendLine("</br>");
                                    finalmessage.AppendLine("商品Title: " + request.Title);
                                    finalmessage.AppendLine("</br>");
                                    if (rsp.SubErrMsg != null)
                                    {
                                        // An invalid SKU price sub-error adds a hint to align
                                        // every SKU of the style to one price.
                                        if (rsp.SubErrMsg.Contains("传入的sku价格不合法"))
                                        {
                                            finalmessage.AppendLine("</br>");
                                            finalmessage.AppendLine("TIPS:请按照esstps表中的价格统一该款式每个Skun的价格");
                                            finalmessage.AppendLine("</br>");
                                        }
                                    }
                                    finalmessage.AppendLine("商品Desc: " + request.Desc);
                                    finalmessage.AppendLine("</br>");
                                    // Operator user and machine names are included so the mail
                                    // shows where the sync ran.
                                    finalmessage.AppendLine("操作人: " + Environment.UserName);
                                    finalmessage.AppendLine("</br>");
                                    finalmessage.AppendLine("操作机号: " + Environment.MachineName);
                                    finalmessage.AppendLine("</br>");
                                    finalmessage.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateDesc方法时出错", finalmessage.ToString());
                                }

                            }
                            else
                            {
                                Log("更新内页成功");
                            }
                            //PPWW 提交淘宝状态
                            UpdateItemPPWWPic(iid.ToString(), styleID);
                        }
                        catch (Exception e)
                        {
                            // Exception text is added to errmsg once, using the same
                            // de-duplication as API errors.
                            if (!errmsg.Contains(e.Message)) errmsg = errmsg + e.Message + " ";
                            // A null-reference message after NumIid was set means the request was
                            // already populated, so after a 30-second pause the populated request
                            // is resent through the sync client with the same fixed defaults as
                            // the sell-point retry.
                            if (e.Message.Contains("未将对象引用设置到对象的实例") && request.NumIid.HasValue)
                            {
                                Thread.Sleep(30000);//线程30秒
                                ItemUpdateResponse rsp2 = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(request.NumIid.Value, request.Title, request.Price, request.SkuQuantities, request.SkuPrices, request.SkuPrices, request.SkuOuterIds, request.Props, request.InputStr, request.InputPids, request.PropertyAlias, request.ChangeProp, request.Desc, "", request.IsOffline, Freight_Payer.empty, Approve_Status.ALL, 0, request.SellPoint, request.DescModules, request.Barcode, request.SkuBarcode, 0, "", "", 7, request.SellerCids, Stuff_Status.EMPTY, request.LocationState, request.LocationCity, TBC2CSetting.UNION_MALL_NAME);
                                if (rsp2.IsError)
                                {
                                    Log("Taobao ItemUpdateDesc error msg:" + rsp2.ErrMsg + "; error code: " + rsp2.ErrCode, "F");
                                    if (rsp2.SubErrMsg != null)
                                    {
                                        if (!errmsg.Contains(rsp2.SubErrMsg)) errmsg = errmsg + rsp2.SubErrMsg + " ";
                                    }
                                    // In the retry path, mail is again gated by SendEmailStat, and
                                    // errmsg only gains a message when a sub-error message exists.
                                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder finalmessage = new StringBuilder();
                                        finalmessage.AppendLine("<span>TBC2C 调用ItemUpdateDesc方法时出错:");
                                        finalmessage.AppendLine("</br>");
                                        finalmessage.AppendLine("出错信息: " + rsp2.ErrMsg + " " + (rsp2.SubErrMsg == null ? string.Empty : rsp2.SubErrMsg));
                                        finalmessage.AppendLine("</br>");
                                        finalmessage.AppendLine("详细参数: ");
                                        finalmessage.AppendLine("</br>");
                                        finalmessage.AppendLine("商品Sku= " + styleID);
                                        finalmessage.AppendLine("</br>");
                                        finalmessage.AppendLine("商品Iid= " + request.NumIid);
                                        finalmessage.AppendLine("</br>");
                                        finalmessage.AppendLine("商品Title: " + request.Title);
                                        finalmessage.AppendLine("</br>");
                                        finalmessage.AppendLine("商品Desc: " + request.Desc);
                                        finalmessage.AppendLine("</br>");
                                        finalmessage.AppendLine("操作人: " + Environment.UserName);
                                        finalmessage.AppendLine("</br>");
                                        finalmessage.AppendLine("操作机号: " + Environment.MachineName);
                                        finalmessage.AppendLine("</br>");
                                        finalmessage.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateDesc方法时出错", finalmessage.ToString());
                                    }
                                }
                            }
                            else
                            {
                                //添加错误记录信息到email
                                StringBuilder finalmessage = new StringBuilder();
                                // For any other exception the mail is sent without checking
                                // SendEmailStat, and request fields may still be unset if the
                                // failure came before they were assigned.
                                finalmessage.AppendLine("<span>TBC2C 调用ItemUpdateDesc方法时出错:");
                                finalmessage.AppendLine("</br>");
                                finalmessage.AppendLine("出错信息: " + e.Message);
                                finalmessage.AppendLine("</br>");
                                finalmessage.AppendLine("详细参数: ");
                                finalmessage.AppendLine("</br>");
                                finalmessage.AppendLine("商品Sku= " + styleID);
                                finalmessage.AppendLine("</br>");
                                finalmessage.AppendLine("商品Iid= " + request.NumIid);
                                finalmessage.AppendLine("</br>");
                                finalmessage.AppendLine("商品Title: " + request.Title);
                                finalmessage.AppendLine("</br>");
                                finalmessage.AppendLine("商品Desc: " + request.Desc);
                                finalmessage.AppendLine("</br>");
                                finalmessage.AppendLine("操作人: " + Environment.UserName);
                                finalmessage.AppendLine("</br>");
                                finalmessage.AppendLine("操作机号: " + Environment.MachineName);
                                finalmessage.AppendLine("</br>");
                                finalmessage.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateDesc方法时出错", finalmessage.ToString());
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached when styleID is empty or the item search returned null; it is logged and
                // always mailed.
                Log(styleID + "在" + TBC2CSetting.UNION_MALL_NAME + "没有上款", "F");
                ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateDesc方法时出错", styleID + "在" + TBC2CSetting.UNION_MALL_NAME + "没有上款");
            }
        }
        #endregion

        #region 同步无线描述
        /// <summary>
        /// Syncs the mobile description of every listed item for a style through the schema-based
        /// incremental update. errmsg is only passed on to the item search, and schema errors go to
        /// the log.
        /// </summary>
        public void TmallItemUpdateMobileDesc(string styleID, ref string errmsg)
        {
            #region 不带规格的款式同步
            // Only the first 11 characters of the style are used for the search and for the log
            // line.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            Log("开始执行更新内页" + styleID);
            List<string> keys = new List<string>();
            // Only the descForMobile field is rebuilt; GenItemIncrementXml also writes this list
            // into update_fields so that just this field is changed.
            keys.Add("descForMobile");

            List<Item> itemlist = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && itemlist != null)
            {
                if (itemlist.Count > 0)
                {
                    foreach (Item item in itemlist)
                    {
                        // resmodel collects the error details of one item's schema fetch; each
                        // field is appended with the style ID so the log line identifies the
                        // style.
                        Response resmodel = new Response();

                        Top.Api.Request.ItemIncrementUpdateSchemaGetRequest req = new ItemIncrementUpdateSchemaGetRequest();

                        req.ItemId = item.NumIid;
                        // The fetched rules cover the PC and mobile description fields, and they
                        // give the field definitions and update_fields options used to build the
                        // XML.
                        req.UpdateFields = "description,wl_description";
                        ItemIncrementUpdateSchemaGetResponse rsp = UnionMallSync.TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));
                        if (rsp.IsError)
                        {
                            resmodel.IsError = true;
                            resmodel.MailTitle = "TmallItemIncrementUpdate error" + styleID;

                            resmodel.ErrCode = resmodel.ErrCode + rsp.ErrCode + " " + styleID;
                            resmodel.ErrMsg = resmodel.ErrMsg + rsp.ErrMsg + " " + styleID;
                            resmodel.SubErrCode = resmodel.SubErrCode + rsp.SubErrCode + " " + styleID;
                            resmodel.SubErrMsg = resmodel.SubErrMsg + rsp.SubErrMsg + " " + styleID;
                            Log(resmodel.SubErrMsg, "F");
                        }
                        else
                        {
                            Top.Api.Request.ItemSchemaIncrementUpdateRequest request = new ItemSchemaIncrementUpdateRequest();
                            request.ItemId = item.NumIid;
                            // The item's outer ID, not the truncated styleID, is passed as the
                            // style, so GenItemIncrementXml can keep the full value as oldstyleID;
                            // Cid and Price are passed as strings.
                            request.Parameters = GenItemIncrementXml(item.OuterId, item.Cid.ToString(), item.Price.ToString(), rsp.UpdateRules, keys);
                            ItemSchemaIncrementUpdateResponse rsp2 = TaobaoClient.Instance.SyncClient.ItemSchemaIncrementUpdate(request, TBC2CSetting.UNION_MALL_NAME);
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Builds the parameter XML for a schema increment update. It resolves the style's split,
        /// fake and source codes, colour, title, price and short title into key settings, generates
        /// one field per requested key from the rule XML, and then restricts update_fields to those
        /// keys. The outer ID must have at least 11 characters, because it is cut to 11 for all
        /// lookups.
        /// </summary>
        public string GenItemIncrementXml(string styleID, string cateID, string price, string itemRule, List<string> keys)
        {
            string result = string.Empty;
            string oldstyle = styleID;
            string defaultcolor = string.Empty;
            string title = string.Empty;
            string sellpoint = string.Empty;

            styleID = styleID.Substring(0, 11);

            string newstyle = string.Empty;
            string sourcestyle = string.Empty;
            string fakestyle = string.Empty;
            string volumnstyle = string.Empty;
            string shorttitle = string.Empty;

            System.Collections.IDictionary dc = (System.Collections.IDictionary)UMProductBLL.Instance.GetSplitStyleProperty(TBC2CSetting.UNION_MALL_ID, styleID);
            if (dc != null)
            {
                newstyle = styleID;
                sourcestyle = (string)dc["sourcestyle"];
                fakestyle = ((string)dc["fakestyle"]).Trim();//如果有马甲款
                defaultcolor = (string)dc["defaultcolor"];
                title = ((string)dc["title"]);
                // A zero price, e.g. "0.00", is replaced by the split record's default price
                // formatted with two decimals, such as 129.5 becoming "129.50"; non-zero prices
                // are kept. price must parse as a decimal.
                if (decimal.Parse(price) == Decimal.Zero)
                    price = ((decimal)dc["defaultprice"]).ToString("f2");
                shorttitle = (string)dc["shorttitle"];
            }
            else
            {
                sourcestyle = styleID;
            }

            volumnstyle = string.IsNullOrEmpty(fakestyle) ? sourcestyle : fakestyle;

            IDictionary<string, string> keySettings = new Dictionary<string, string>();

            // Colour fallback chain: the split record's default colour, then the style's
            // "UpdateImage" setting, then the style's default colour lookup.
            if (string.IsNullOrEmpty(defaultcolor))
            {
                if (string.IsNullOrEmpty(defaultcolor))
                    defaultcolor = UMProductBLL.Instance.GetStyleSetting(TBC2CSetting.UNION_MALL_ID, volumnstyle, "UpdateImage");
                if (string.IsNullOrEmpty(defaultcolor))
                    defaultcolor = UMProductBLL.Instance.GetStyleDefaultColr(volumnstyle);
            }
            
            if (string.IsNullOrEmpty(shorttitle))
            {
                
                // Short title uses the special-text lookup with type 2; the same lookup serves
                // titles with 0 and sell points with 1.
                shorttitle = UMProductBLL.Instance.GetStyleTitleSpecial(TBC2CSetting.UNION_MALL_ID, volumnstyle, 2, 0);
            }
            // These ten entries are the values GenMatchField can draw on when it fills a field;
            // every key is a distinct literal, so Add cannot hit a duplicate.
            keySettings.Add("enableStyle", volumnstyle);
            keySettings.Add("splitStyle", newstyle);
            keySettings.Add("fakeStyle", fakestyle);
            keySettings.Add("sourceStyle", sourcestyle);
            keySettings.Add("styleID", styleID);
            keySettings.Add("defaultColr", defaultcolor);
            keySettings.Add("oldstyleID", oldstyle);
            keySettings.Add("title", title);
            keySettings.Add("price", price);
            keySettings.Add("shorttitle", shorttitle);

            // The rule XML is read twice, as a map to find update_fields by ID and as an ordered
            // list to match the requested keys.
            IDictionary<string, Field> fileds = SchemaReader.ReadXmlForMap(itemRule);
            List<Field> ruleFields = SchemaReader.ReadXmlForList(itemRule);
            List<Field> resultFields = new List<Field>();
            List<Top.Schema.Values.Value> updateResult = new List<Top.Schema.Values.Value>();
            foreach (string key in keys)
            {
                // Every requested key goes into updateResult even when no field for it is
                // generated, so update_fields lists exactly the keys asked for.
                updateResult.Add(new Top.Schema.Values.Value(key.ToString()));
                foreach (Field field in ruleFields)
                {
                    // Keys match field IDs case-insensitively. The first matching field that
                    // GenMatchField turns into a non-null field is used; a null result keeps
                    // scanning later fields with the same ID.
                    if (key.ToUpper() == field.Id.ToUpper())
                    {
                        Field itemField = GenMatchField(cateID, field.Id, field.Type, itemRule, keySettings, false);
                        if (itemField != null)
                        {
                            resultFields.Add(itemField);
                            break;
                        }
                    }
                }
            }
            // Rules without an update_fields field produce XML without it. When it exists it is
            // cast to MultiCheckField and given the requested keys, and added after the content
            // fields.
            if (fileds.ContainsKey("update_fields"))
            {
                MultiCheckField updatefield = fileds["update_fields"] as MultiCheckField;
                updatefield.SetValues(updateResult);
                resultFields.Add(updatefield);
            }
            result = SchemaWriter.WriteParamXmlString(resultFields);
            return result;
        }
        #endregion

        /// <summary>
        /// Returns text escaped for placement inside a JSON string literal. JsonConvert.ToString
        /// wraps the escaped text in double quotes, and the first and last characters are cut off.
        /// For example, He said "hi" becomes "He said \"hi\"", and the result is He said \"hi\".
        /// </summary>
        private static string EscapeJsonText(string text)
        {
            string quoted = Newtonsoft.Json.JsonConvert.ToString(text);
            return quoted.Substring(1, quoted.Length - 2);
        }
    }
}
