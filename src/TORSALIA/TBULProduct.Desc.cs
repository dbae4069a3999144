/*
 * Refreshes a style's Taobao listings from store data. For each listing that GetSearchItem
 * returns, it rebuilds the title, the selling point and the description. The description is either
 * one-line HTML or a fresh version of the content of the listing's existing desc modules. Other
 * methods replace a listing's gallery, attach a property image, or set free shipping on every
 * on-sale listing. Split styles resolve through GetSplitStyleProperty into a source style, a fake
 * style that drives prices, text and images, and a default colour. Platform failures are added
 * once each to the shared ref errmsg, logged with "F", and mailed through ErrSendMail.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Collections;

using System.Configuration;
using System.IO;
using System.Data.SqlClient;
using UnionMallSync.tmallsync;
using UnionMallSync.MALLHTML;
using UnionMallBll;
using Top.Api.Domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using ImageItem = UnionMallSync.tmallsync.ImageItem;
using TORSALIASetting = UnionMallSync.TORSALIA.TBULSetting;
namespace UnionMallSync.TORSALIA
{
    public partial class TBULProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Uploads the local photo for one style and colour as a property image of listing IID at
        /// position 1, keyed by the properties string. When the photo file is missing nothing
        /// happens, and errmsg and the log are left untouched. The first attempt goes through the
        /// sync client. If it throws for any reason, the catch block makes a second attempt that
        /// sends an equivalent request straight through TopClient.Execute with the store session.
        /// </summary>
        public void SkuImageUpload(long IID, String styleID, String colrID, String properties, ref string errmsg)
        {
            String filename = TaobaoProduct.GetPhotoPath(TORSALIASetting.UNION_MALL_ID, styleID, colrID, 6, false, "");
            // The photo path comes from the mall id, style and colour. The existence check is the
            // only guard, so a style without a photo on disk is skipped silently rather than
            // reported.
            if (System.IO.File.Exists(filename))
            {
                // This try covers only the sync-client attempt and its single retry. The catch
                // below does not just report the exception; it runs the fallback upload.
                try
                {
                    // req is filled in here, but the sync-client call below does not receive it.
                    // Only its NumIid is read again, for the error mail. The catch block cannot
                    // see this variable and builds its own copy.
                    Top.Api.Request.ItemPropimgUploadRequest req = new Top.Api.Request.ItemPropimgUploadRequest();
                    req.NumIid = IID;
                    FileInfo photo = new FileInfo(filename);
                    Top.Api.Util.FileItem fileitem_1 = new Top.Api.Util.FileItem(photo);
                    req.Image = fileitem_1;
                    req.Properties = properties;//舊的code就是要在這邊塞入 propvalue //E:  card_type:1:1354505:实 ;50011275:-1:1357660:(空/淡蓝色) ;1627207:1694450:53777304575:M;門市類別:門市類別:67:SA;一般門市參考1:一般門市參考1:67:25230
                    req.Position = 1;

                    // ImageItem describes the same file that FileItem wraps: its short file name
                    // plus the URL produced by ConvertUrl from the FileItem's file name.
                    // ItemPropimgUploadExecute2 receives it together with IID and the properties
                    // string.
                    ImageItem img = new ImageItem();
                    img.FileName = photo.Name;
                    img.ImageUrl = ConvertUrl(fileitem_1.GetFileName());
                    Top.Api.Response.ItemPropimgUploadResponse rsp = TaobaoClient.Instance.SyncClient.ItemPropimgUploadExecute2(IID, properties, img, 0, 1, TORSALIASetting.UNION_MALL_NAME);
                    if (rsp.IsError)
                    {
                        // Only a sub-message announcing the one-second ban triggers the retry;
                        // every other error goes straight to reporting. If an error response
                        // carries a null SubErrMsg, this Contains call throws, and control moves
                        // to the catch block's direct-request path instead of reporting.
                        if (rsp.SubErrMsg.Contains("This ban will last for 1 more seconds"))
                        {
                            // Waiting two seconds outlasts the one second the ban message
                            // announces. The retry's response replaces rsp, so the check below
                            // judges the retry and no longer the first call.
                            System.Threading.Thread.Sleep(2000);
                            rsp = TaobaoClient.Instance.SyncClient.ItemPropimgUploadExecute2(IID, properties, img, 0, 1, TORSALIASetting.UNION_MALL_NAME);
                        }
                    }
                    // A successful retry leaves rsp without an error and skips all logging and
                    // mail, so the earlier ban never reaches errmsg.
                    if (rsp.IsError)
                    {
                        base.Log("Taobao ItemPropimgUploadResponse error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        if (rsp.SubErrMsg != null)
                        {
                            // errmsg gathers distinct sub-messages separated by spaces. For
                            // example, if errmsg is "A " and SubErrMsg is "A", nothing is added;
                            // if SubErrMsg is "B", errmsg becomes "A B ". The check is a substring
                            // match, so a message already contained inside a longer one is also
                            // skipped.
                            if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                        }
                        // Mail goes out only when the SendEmailStat app setting is exactly "Y",
                        // which is case-sensitive. A missing key reads as null and suppresses the
                        // mail. The log line above is written either way.
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            // The mail body is HTML with a break tag after each detail. It holds
                            // the main and sub error text, the style, the listing id from req, and
                            // the Windows user and machine running the sync.
                            StringBuilder sendinfo = new StringBuilder();
                            sendinfo.AppendLine("<span>TORSALIA 运行ItemPropimgUploadResponse时出错:");
                            sendinfo.AppendLine("</br>");
                            sendinfo.AppendLine("出错信息:" + (rsp.SubErrMsg == null ? rsp.ErrMsg : rsp.ErrMsg + " " + rsp.SubErrMsg));
                            sendinfo.AppendLine("</br>");
                            sendinfo.AppendLine("详细参数: ");
                            sendinfo.AppendLine("</br>");
                            sendinfo.AppendLine("商品Sku= " + styleID);
                            sendinfo.AppendLine("</br>");
                            sendinfo.AppendLine("商品IID= " + req.NumIid);
                            sendinfo.AppendLine("</br>");
                            sendinfo.AppendLine("操作人:" + Environment.UserName);
                            sendinfo.AppendLine("</br>");
                            sendinfo.AppendLine("操作机号:" + Environment.MachineName);
                            sendinfo.AppendLine("</br>");
                            sendinfo.AppendLine("</span>");
                            // Recipients come from GetEmailRole for this mall with the roles "F",
                            // "T" and "C", passed as the first three arguments in that order,
                            // followed by the subject and body.
                            ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                            Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                            Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                            "TORSALIA 运行ItemPropimgUploadResponse时出错", sendinfo.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Fallback after any exception in the first attempt. The same image,
                    // properties and position are sent through TopClient.Execute with TOP_SESSION
                    // instead of the sync client. This path has no ban retry; an error response is
                    // logged, added to errmsg and mailed just as above.
                    try
                    {
                        // The request is rebuilt because the try block's req is out of scope in
                        // this catch. It carries the same five values as the first attempt.
                        Top.Api.Request.ItemPropimgUploadRequest req = new Top.Api.Request.ItemPropimgUploadRequest();
                        req.NumIid = IID;
                        FileInfo photo = new FileInfo(filename);
                        Top.Api.Util.FileItem fileitem_1 = new Top.Api.Util.FileItem(photo);
                        req.Image = fileitem_1;
                        req.Properties = properties;
                        req.Position = 1;

                        Top.Api.Response.ItemPropimgUploadResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TORSALIASetting.TOP_SESSION);
                        if (rsp.IsError)
                        {
                            base.Log("Taobao ItemPropimgUploadResponse error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                            if (rsp.SubErrMsg != null)
                            {
                                if (!errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                            }
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder sendinfo = new StringBuilder();
                                sendinfo.AppendLine("<span>TORSALIA 运行ItemPropimgUploadResponse时出错:");
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("出错信息:" + (rsp.SubErrMsg == null ? rsp.ErrMsg : rsp.ErrMsg + " " + rsp.SubErrMsg));
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("详细参数: ");
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("商品Sku= " + styleID);
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("商品IID= " + req.NumIid);
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("操作人:" + Environment.UserName);
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("操作机号:" + Environment.MachineName);
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                                "TORSALIA 运行ItemPropimgUploadResponse时出错", sendinfo.ToString());
                            }
                        }
                    }
                    catch
                    {
                        // When the fallback also throws, the text recorded is the message of the
                        // first attempt's exception, not the fallback's. It is appended to errmsg
                        // under the same rule against duplicates, and logged with the style code
                        // in front.
                        if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                        Log(styleID + ex.Message, "F");
                    }
                }
            }
        }
        /// <summary>
        /// For every listing found for styleID, works out the title, the selling point and the
        /// description, then sends them in one item update. Each listing has its own try block, so
        /// a failure is recorded and mailed while the loop moves on to the next listing. An empty
        /// styleID or a null search result is logged and mailed as "not listed"; an empty list does
        /// nothing at all.
        /// </summary>
        public void ItemUpdateDesc(string styleID, ref string errmsg)
        {
            // GetSearchItem runs before styleID is checked, so it is called even with an empty
            // style. Any errors it reports reach errmsg through the shared ref argument.
            List<Item> items = GetSearchItem(styleID, ref errmsg);
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {

                    foreach (Item item in items)
                    {
                        String skn_price = string.Empty;
                        string skn_title = string.Empty;
                        string skn_desc = string.Empty;
                        //INOUT
                        long iid = 0;
                        string sku = string.Empty;
                        string skn_defaultColr = string.Empty;
                        string skn_fakestyle = string.Empty;
                        string skn_price_ori;
                        string defaultColr;
                        string skn_code;
                        float skn_disc;
                        // req is declared outside the try so that the catch block can read NumIid,
                        // Title and Desc from it for the retry and for the error mail, even after
                        // a partial build.
                        Top.Api.Request.ItemUpdateRequest req = new Top.Api.Request.ItemUpdateRequest();
                        try
                        {
                            // 2014.11.21 开启套装商 
                            string skn_newstyle = string.Empty;
                            string skn_sourcestyle = string.Empty;
                            // A non-null dictionary marks a split style. In that case styleID is
                            // the new style code, and the dictionary supplies the source style,
                            // the fake style, the default colour, and an optional title and
                            // selling point. That title and selling point take priority over every
                            // lookup below.
                            IDictionary sStyleProperty = UnionMallBll.UMProductBLL.Instance.GetSplitStyleProperty(TORSALIASetting.UNION_MALL_ID, styleID);
                            // 拆分
                            if (sStyleProperty != null)
                            {
                                skn_newstyle = styleID;
                                skn_sourcestyle = (string)sStyleProperty["sourcestyle"];
                                // Only the fake style is trimmed. It is later cut with Substring
                                // and used as search text in Replace, so surrounding spaces would
                                // shift those cuts and stop the prefix from matching.
                                skn_fakestyle = ((string)sStyleProperty["fakestyle"]).Trim();
                                skn_defaultColr = (string)sStyleProperty["defaultcolor"];

                                skn_title = (string)sStyleProperty["title"];
                                skn_desc = (string)sStyleProperty["sellpoint"];
                            }
                            else
                            {
                                // For a normal style the source style is styleID itself. The fake
                                // style then falls back to it on the next statement, so price,
                                // title and text lookups all use styleID.
                                skn_sourcestyle = styleID;
                            }
                            // just in case
                            skn_fakestyle = string.IsNullOrEmpty(skn_fakestyle) ? skn_sourcestyle : skn_fakestyle;
                            // for price
                            skn_price = UnionMallBll.UMProductBLL.Instance.GetstylePrice(TORSALIASetting.UNION_MALL_ID, skn_fakestyle).ToString("f2");
                            // Both prices belong to the fake style. The sale price above and the
                            // original price are formatted with two decimals. The original then
                            // loses ".00": for example, 199.00 becomes "199", while 199.50 stays
                            // "199.50". GetTitle receives that shortened form.
                            skn_price_ori = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(TORSALIASetting.UNION_MALL_ID, skn_fakestyle).ToString("f2");
                            skn_price_ori = skn_price_ori.Replace(".00", "");
                            // 填充
                            iid = item.NumIid;
                            sku = item.OuterId;
                            // This colour is looked up from the listing's OuterId, not from
                            // styleID or the split dictionary. Every desc module below is built
                            // for it.
                            defaultColr = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(sku);
                            // Both strings are parsed back with the current culture, the same one
                            // that formatted them. For example, "159.20" over "199" gives 0.8. An
                            // original price of "0" means float division by zero, which yields
                            // Infinity or NaN instead of throwing.
                            skn_disc = (float)(float.Parse(skn_price) / float.Parse(skn_price_ori));
                            // The back-order date belongs to the fake style. It is used only when
                            // GetTitle has to build a title.
                            string backOrderDate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(skn_fakestyle);

                            //specail title
                            if (string.IsNullOrEmpty(skn_title))
                            {
                                // The title takes the first non-empty of three sources: the split
                                // dictionary's title, this special title (keyed by the fake
                                // style's first 11 characters with flag 0), and finally an
                                // assembled title. A fake style shorter than 11 characters makes
                                // Substring throw, which sends this listing to the catch block.
                                skn_title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(TORSALIASetting.UNION_MALL_ID, skn_fakestyle.Substring(0, 11), 0, 0);
                            }
                            // title
                            if (string.IsNullOrEmpty(skn_title))
                            {
                                // The assembled title is the fake style's head text and name,
                                // followed by the first 8 characters of styleID itself. GetTitle
                                // then combines that text with both prices, the back-order date
                                // and styleID.
                                skn_title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(skn_fakestyle,TORSALIASetting.UNION_MALL_ID)
                                    + UnionMallBll.UMProductBLL.Instance.GetStyleName(skn_fakestyle)
                                    + styleID.Substring(0, 8);
                                skn_title = Tools.Instance.GetTitle(TORSALIASetting.UNION_MALL_ID,
                                       skn_title, skn_price_ori, skn_price, backOrderDate, styleID);
                            }
                            //specail desc
                            if (string.IsNullOrEmpty(skn_desc))
                            {
                                // The selling point uses the same special lookup as the title, but
                                // with flag 1 instead of 0, again keyed by the fake style's first
                                // 11 characters.
                                skn_desc = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(TORSALIASetting.UNION_MALL_ID, skn_fakestyle.Substring(0, 11), 1, 0);
                            }
                            // desc
                            if(string.IsNullOrEmpty(skn_desc))
                            {
                                string desc = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(skn_fakestyle.Substring(0, 11));
                                // The style description is the last source for the selling point.
                                // It is taken only when GetLength reports at most 150. A longer
                                // description leaves skn_desc empty, so no SellPoint is put on the
                                // request. The length is measured before the line breaks are
                                // removed.
                                if (Tools.Instance.GetLength(desc) <= 150)//后台商品副标题长度是150字符
                                {
                                    skn_desc = desc;
                                    // Removing CRLF pairs first, then any lone CR or LF, leaves
                                    // the selling point on a single line.
                                    skn_desc = skn_desc.Replace("\r\n", "");//去掉所有的换行符
                                    skn_desc = skn_desc.Replace("\r", "");
                                    skn_desc = skn_desc.Replace("\n", "");
                                }
                            }
                            // 替换款号
                            if (!string.IsNullOrEmpty(skn_newstyle) && !string.IsNullOrEmpty(skn_title))
                            {
                                // For split styles only, the 8-character prefix of the fake style,
                                // and then of the source style, is replaced by the new style's
                                // prefix wherever it appears in the title. For example, a title
                                // containing "AAAA1111" from the source style ends up containing
                                // the new style's first eight characters instead.
                                if (!string.IsNullOrEmpty(skn_fakestyle)) skn_title = skn_title.Replace(skn_fakestyle.Substring(0, 8), skn_newstyle.Substring(0, 8));
                                skn_title = skn_title.Replace(skn_sourcestyle.Substring(0, 8), skn_newstyle.Substring(0, 8));
                            }
                            // 生成DescHtml
                            WS ws = new WS();
                            // The full HTML for the first 11 characters of styleID is built for
                            // every listing. It is sent as Desc only when the listing has no desc
                            // modules; otherwise only the module content below is used.
                            skn_code = ws.GetHtml(TORSALIASetting.UNION_MALL_ID,
                                    styleID.Substring(0, 11), "");
                            skn_code = skn_code.Replace("\n", "");//去掉所有的换行符 

                            // NumIid is what the catch block checks before retrying. An exception
                            // thrown before this line leaves it null, which rules the retry out.
                            req.NumIid = iid;

                            req.Title = skn_title;
                            // A listing that already has desc modules gets a rebuilt DescModules
                            // JSON array and no Desc. A listing without modules gets the HTML in
                            // Desc and no DescModules.
                            if (item.DescModules != null)
                            {
                                String descJson = item.DescModules;

                                string descModules = string.Empty;

                                // analysis the descModules to generate new desc 

                                JArray descModulelist = (JArray)JsonConvert.DeserializeObject(descJson);

                                // Every module keeps its own intros, moduleId, moduleName,
                                // required, tplUrls and type; only its content is regenerated. The
                                // rebuilt array therefore has the same modules in the same order
                                // as the listing's current one.
                                List<String> descModuleList = new List<string>();

                                for (int i = 0; i < descModulelist.Count; i++)
                                {
                                    String content = Tools.Instance.Analysis((string)descModulelist[i]["content"]);
                                    String intros = Tools.Instance.Analysis((string)descModulelist[i]["intros"]);
                                    // moduleId is taken as its token text, so a numeric id such as
                                    // 3 becomes the bare text 3. It is written unquoted into the
                                    // JSON later.
                                    String moduleId = Tools.Instance.Analysis(((Object)descModulelist[i]["moduleId"]).ToString());
                                    String moduleName = Tools.Instance.Analysis((string)descModulelist[i]["moduleName"]);
                                    // required is also written unquoted. A boolean JSON token
                                    // prints as "True" or "False" in .NET, so it is lowercased to
                                    // become a valid JSON literal, true or false.
                                    String required = Tools.Instance.Analysis(((Object)descModulelist[i]["required"]).ToString().ToLowerInvariant());
                                    String tplUrls = Tools.Instance.Analysis((string)descModulelist[i]["tplUrls"]);
                                    String type = Tools.Instance.Analysis((string)descModulelist[i]["type"]);
                                    // Fallback content for a module whose name matches no case
                                    // below. Its quotes are already backslash-escaped in the C#
                                    // literal, so it can sit inside the JSON string without
                                    // EscapeJsonText.
                                    string lastModule = "<img class=\\\"desc_anchor\\\" id=\\\"desc-module-3\\\" src=\\\"http://a.tbcdn.cn/kissy/1.0.0/build/imglazyload/spaceball.gif\\\" _ks_lazy_width=\\\"1\\\" _ks_lazy_height=\\\"1\\\"/>";

                                    // The module name chooses which key's HTML fills the content,
                                    // always for styleID in defaultColr. Several names share one
                                    // key. 商品参数 (product parameters), 产品介绍 (product introduction)
                                    // and 商家说明 (merchant notes) all use lxc, and the three size
                                    // modules use size.
                                    switch (moduleName)
                                    {
                                        case "商品参数":
                                            content = ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                            styleID,
                                            defaultColr,
                                            UMTools.taobaoDescModules.lxc.ToString());
                                            // All generated content is escaped before it goes
                                            // between quotes in the hand-built JSON. Without this,
                                            // a double quote or backslash in the HTML would end
                                            // the string early and break the whole array.
                                            content = EscapeJsonText(content);//替换掉双引号
                                            break;
                                        case "产品介绍":
                                            content = ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                             styleID,
                                             defaultColr,
                                             UMTools.taobaoDescModules.lxc.ToString());
                                            content = EscapeJsonText(content);//替换掉双引号
                                            break;
                                        case "商品实拍":
                                            content = ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                           styleID,
                                           defaultColr,
                                           UMTools.taobaoDescModules.jiaju.ToString());
                                            // The two photo-showcase modules join the jiaju HTML
                                            // and the color HTML before escaping, so both parts
                                            // are escaped together as one string.
                                            content += ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                               styleID,
                                               defaultColr,
                                               UMTools.taobaoDescModules.color.ToString());

                                            content = EscapeJsonText(content);//替换掉双引号
                                            break;
                                        case "商品展示图":
                                            content = ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                           styleID,
                                           defaultColr,
                                           UMTools.taobaoDescModules.jiaju.ToString());
                                            content += ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                               styleID,
                                               defaultColr,
                                               UMTools.taobaoDescModules.color.ToString());

                                            content = EscapeJsonText(content);//替换掉双引号
                                            break;
                                        case "商品尺码表":
                                            content = ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                           styleID,
                                           defaultColr,
                                           UMTools.taobaoDescModules.size.ToString());
                                            content = EscapeJsonText(content);//替换掉双引号
                                            break;
                                        case "尺码说明":
                                            content = ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                           styleID,
                                           defaultColr,
                                           UMTools.taobaoDescModules.size.ToString());
                                            content = EscapeJsonText(content);//替换掉双引号
                                            break;
                                        case "商家说明":
                                            content = ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                           styleID,
                                           defaultColr,
                                           UMTools.taobaoDescModules.lxc.ToString());
                                            content = EscapeJsonText(content);//替换掉双引号
                                            break;
                                        // Both recommendation modules, 相关推荐 and 搭配推荐, are filled
                                        // from the same you_like key.
                                        case "相关推荐":
                                            content = ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                           styleID,
                                           defaultColr,
                                           UMTools.taobaoDescModules.you_like.ToString());
                                            content = EscapeJsonText(content);//替换掉双引号
                                            break;
                                        case "搭配推荐":
                                            content = ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                           styleID,
                                           defaultColr,
                                           UMTools.taobaoDescModules.you_like.ToString());
                                            content = EscapeJsonText(content);//替换掉双引号
                                            break;
                                        case "尺寸及试穿":
                                            content = ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                           styleID,
                                           defaultColr,
                                           UMTools.taobaoDescModules.size.ToString());
                                            content = EscapeJsonText(content);//替换掉双引号
                                            break;
                                        // 产品图 (product pictures) takes only the color HTML. 细节图
                                        // (detail pictures) below takes zoom, and 模特效果图 (model
                                        // shots) takes jiaju alone.
                                        case "产品图":
                                            content = ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                           styleID,
                                           defaultColr,
                                           UMTools.taobaoDescModules.color.ToString());
                                            content = EscapeJsonText(content);//替换掉双引号
                                            break;
                                        case "细节图":
                                            content = ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                           styleID,
                                           defaultColr,
                                           UMTools.taobaoDescModules.zoom.ToString());
                                            content = EscapeJsonText(content);//替换掉双引号
                                            break;
                                        case "模特效果图":
                                            content = ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                           styleID,
                                           defaultColr,
                                           UMTools.taobaoDescModules.jiaju.ToString());
                                            content = EscapeJsonText(content);//替换掉双引号
                                            break;
                                        // The custom module 自定义 gets the intro key's HTML.
                                        case "自定义":
                                            content = ws.GetHtmltaobaobykey(TORSALIASetting.UNION_MALL_ID,
                                           styleID,
                                           defaultColr,
                                           UMTools.taobaoDescModules.intro.ToString());
                                            content = EscapeJsonText(content);//替换掉双引号
                                            break;
                                        // Any module name not listed above has its content
                                        // replaced by lastModule, while keeping its other fields.
                                        default:
                                            content = lastModule;
                                            break;
                                    }

                                    // Each module object is built by joining strings. String
                                    // fields are quoted, and moduleId and required stay bare. Only
                                    // content goes through EscapeJsonText; the other string fields
                                    // are inserted exactly as Analysis returned them.
                                    descModuleList.Add("{\"content\":\"" + content + "\",\"intros\":\"" + intros + "\",\"moduleId\":" + moduleId + ",\"moduleName\":\"" + moduleName + "\",\"required\":" + required + ",\"tplUrls\":\"" + tplUrls + "\",\"type\":\"" + type + "\"}");
                                }

                                foreach (String str in descModuleList)
                                {
                                    descModules += str + ",";
                                }

                                // Every module was given a trailing comma. The steps that follow
                                // add "[", cut the last comma and add "]". With modules A and B:
                                // "A,B," becomes "[A,B,", then "[A,B", then "[A,B]".
                                descModules = "[" + descModules;
                                descModules = descModules.Substring(0, descModules.Length - 1);
                                descModules = descModules + "]";
                                req.DescModules = descModules;


                            }
                            else
                            {
                                // Without modules, the one-line HTML built earlier becomes the
                                // whole description.
                                req.Desc = skn_code;
                            }

                            // The listing's props as fetched are sent back with the update,
                            // together with the new title and text.
                            req.Props = item.Props;

                            // An empty selling point is not sent; SellPoint stays unset on the
                            // request.
                            if (!string.IsNullOrEmpty(skn_desc))
                            {
                                req.SellPoint = skn_desc;
                            }
                            // Only NumIid, Title, Props, SellPoint and either Desc or DescModules
                            // were set on req. Every other request property goes out at the value
                            // a new ItemUpdateRequest holds, next to the literal arguments written
                            // here.
                            Top.Api.Response.ItemUpdateResponse rsp = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(req.NumIid.Value
                                                                            , req.Title
                                                                            , req.Price
                                                                            , req.SkuQuantities
                                                                            , req.SkuPrices
                                                                            , req.SkuPrices
                                                                            , req.SkuOuterIds, req.Props
                                                                            , req.InputStr
                                                                            , req.InputPids
                                                                            , req.PropertyAlias
                                                                            , req.ChangeProp
                                                                            , req.Desc
                                                                            , ""
                                                                            , req.IsOffline
                                                                            , Freight_Payer.empty
                                                                            , Approve_Status.ALL
                                                                            , 0
                                                                            , req.SellPoint
                                                                            , req.DescModules
                                                                            , req.Barcode
                                                                            , req.SkuBarcode
                                                                            , 0
                                                                            , ""
                                                                            , ""
                                                                            , 7
                                                                            , req.SellerCids
                                                                            , Stuff_Status.EMPTY
                                                                            , req.LocationState
                                                                            , req.LocationCity
                                                                            , TORSALIASetting.UNION_MALL_NAME);
                            // On an error response, errmsg takes the sub-message if there is one
                            // and the main message otherwise, with the same rule against
                            // duplicates as elsewhere.
                            if (rsp.IsError)
                            {
                                base.Log("Taobao ItemUpdateDesc error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                                if (rsp.SubErrMsg != null)
                                {
                                    if (!errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                                }
                                else
                                {
                                    if (!errmsg.Contains(rsp.ErrMsg)) errmsg += rsp.ErrMsg + " ";
                                }
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder sendinfo = new StringBuilder();
                                    sendinfo.AppendLine("<span>TORSALIA 调用ItemUpdateDesc方法时出错:");
                                    sendinfo.AppendLine("</br>");
                                    sendinfo.AppendLine("出错信息: " + rsp.ErrMsg + " " + (rsp.SubErrMsg == null ? string.Empty : rsp.SubErrMsg));
                                    sendinfo.AppendLine("</br>");
                                    sendinfo.AppendLine("详细参数: ");
                                    sendinfo.AppendLine("</br>");
                                    sendinfo.AppendLine("商品Sku= " + styleID);
                                    sendinfo.AppendLine("</br>");
                                    sendinfo.AppendLine("商品Iid= " + req.NumIid);
                                    sendinfo.AppendLine("</br>");
                                    sendinfo.AppendLine("商品Title: " + req.Title);
                                    sendinfo.AppendLine("</br>");
                                    if (rsp.SubErrMsg != null)
                                    {
                                        // If the sub-message reports an invalid SKU price
                                        // (传入的sku价格不合法), the mail adds a tip: give every SKU of
                                        // the style the same price, following the esstps table.
                                        if (rsp.SubErrMsg.Contains("传入的sku价格不合法"))
                                        {
                                            sendinfo.AppendLine("</br>");
                                            sendinfo.AppendLine("TIPS:请按照esstps表中的价格统一该款式每个Skun的价格");
                                            sendinfo.AppendLine("</br>");
                                        }
                                    }
                                    // For listings updated through DescModules, req.Desc is null,
                                    // and joining it to the text adds nothing, so this mail line
                                    // shows an empty description.
                                    sendinfo.AppendLine("商品Desc: " + req.Desc);
                                    sendinfo.AppendLine("</br>");
                                    sendinfo.AppendLine("操作人: " + Environment.UserName);
                                    sendinfo.AppendLine("</br>");
                                    sendinfo.AppendLine("操作机号: " + Environment.MachineName);
                                    sendinfo.AppendLine("</br>");
                                    sendinfo.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                                    Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                                    "TORSALIA 调用ItemUpdateDesc方法时出错", sendinfo.ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception message is added to errmsg before anything else, so it
                            // is recorded even when the retry below succeeds.
                            if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                            #region 万一失败 20123.7.15(repeat times of tmall to get even failed)
                            // Retries only when the message is the Chinese .NET null-reference
                            // text and NumIid had already been set, so that a listing id exists.
                            // The text is localized, so under runtime messages in any other
                            // language it never matches and every exception takes the mail branch
                            // below.
                            if (ex.Message.Contains("未将对象引用设置到对象的实例") && req.NumIid.HasValue)
                            {
                                // Waits 30 seconds, then sends req exactly as it stood when the
                                // exception occurred. This retry is not inside a try block, so if
                                // it throws, the exception leaves ItemUpdateDesc and the remaining
                                // listings are not processed.
                                System.Threading.Thread.Sleep(30000);
                                Top.Api.Response.ItemUpdateResponse rsp = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(req.NumIid.Value
                                                                                , req.Title
                                                                                , req.Price
                                                                                , req.SkuQuantities
                                                                                , req.SkuPrices
                                                                                , req.SkuPrices
                                                                                , req.SkuOuterIds, req.Props
                                                                                , req.InputStr
                                                                                , req.InputPids
                                                                                , req.PropertyAlias
                                                                                , req.ChangeProp
                                                                                , req.Desc
                                                                                , ""
                                                                                , req.IsOffline
                                                                                , Freight_Payer.empty
                                                                                , Approve_Status.ALL
                                                                                , 0
                                                                                , req.SellPoint
                                                                                , req.DescModules
                                                                                , req.Barcode
                                                                                , req.SkuBarcode
                                                                                , 0
                                                                                , ""
                                                                                , ""
                                                                                , 7
                                                                                , req.SellerCids
                                                                                , Stuff_Status.EMPTY
                                                                                , req.LocationState
                                                                                , req.LocationCity
                                                                                , TORSALIASetting.UNION_MALL_NAME);
                                if (rsp.IsError)
                                {
                                    base.Log("Taobao ItemUpdateDesc error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                                    if (rsp.SubErrMsg != null)
                                    {
                                        // On the retry's error path only a sub-message is added.
                                        // When SubErrMsg is null, errmsg keeps just the exception
                                        // message recorded earlier.
                                        if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                                    }
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder sendinfo = new StringBuilder();
                                        sendinfo.AppendLine("<span>TORSALIA 调用ItemUpdateDesc方法时出错:");
                                        sendinfo.AppendLine("</br>");
                                        sendinfo.AppendLine("出错信息: " + rsp.ErrMsg + " " + (rsp.SubErrMsg == null ? string.Empty : rsp.SubErrMsg));
                                        sendinfo.AppendLine("</br>");
                                        sendinfo.AppendLine("详细参数: ");
                                        sendinfo.AppendLine("</br>");
                                        sendinfo.AppendLine("商品Sku= " + styleID);
                                        sendinfo.AppendLine("</br>");
                                        sendinfo.AppendLine("商品Iid= " + req.NumIid);
                                        sendinfo.AppendLine("</br>");
                                        sendinfo.AppendLine("商品Title: " + req.Title);
                                        sendinfo.AppendLine("</br>");
                                        sendinfo.AppendLine("商品Desc: " + req.Desc);
                                        sendinfo.AppendLine("</br>");
                                        sendinfo.AppendLine("操作人: " + Environment.UserName);
                                        sendinfo.AppendLine("</br>");
                                        sendinfo.AppendLine("操作机号: " + Environment.MachineName);
                                        sendinfo.AppendLine("</br>");
                                        sendinfo.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                                        Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                                        "TORSALIA 调用ItemUpdateDesc方法时出错", sendinfo.ToString());
                                    }
                                }
                            }
                            #endregion
                            else
                            {
                                // Every other exception is mailed without checking SendEmailStat.
                                // The Iid, Title and Desc lines show whatever req held at the
                                // moment of failure, which can be empty if the failure came early.
                                StringBuilder sendinfo = new StringBuilder();
                                sendinfo.AppendLine("<span>TORSALIA 调用ItemUpdateDesc方法时出错:");
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("出错信息: " + ex.Message);
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("详细参数: ");
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("商品Sku= " + styleID);
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("商品Iid= " + req.NumIid);
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("商品Title: " + req.Title);
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("商品Desc: " + req.Desc);
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("操作人: " + Environment.UserName);
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("操作机号: " + Environment.MachineName);
                                sendinfo.AppendLine("</br>");
                                sendinfo.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                                "TORSALIA 调用ItemUpdateDesc方法时出错", sendinfo.ToString());
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached when styleID is empty or the search returned null. The log entry and the
                // "not listed in this mall" mail are both sent without the SendEmailStat check.
                Log(styleID + "在" + TORSALIASetting.UNION_MALL_NAME + "没有上款", "F");
                ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                                    Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                                    "TORSALIA 调用ItemUpdateDesc方法时出错", styleID + "在" + TORSALIASetting.UNION_MALL_NAME + "没有上款");
            }
        }
        // 2015.3.30 依款取得对应的淘宝商品ID跟名称
        private IDictionary GetStyleIDItem(String styleID, ref string errmsg)
        {
            // Only the first listing found is described, under the keys Title, Desc, ID and Price.
            // When the search finds nothing or returns null, the table stays empty, and the
            // Hashtable indexer then returns null for every one of those keys.
            IDictionary styleDict = new Hashtable();
            List<Item> items = GetSearchItem(styleID, ref errmsg);

            if (items != null && items.Count > 0)
            {
                styleDict.Add("Title", items[0].Title);
                styleDict.Add("Desc", items[0].Desc);
                styleDict.Add("ID", items[0].NumIid);
                styleDict.Add("Price", items[0].Price);
            }
            return styleDict;
        }

        /// <summary>
        /// Goes through on-sale listings first, then inventory listings, and passes each listing's
        /// OuterId to TmallItemUpdateDesc with the shared errmsg. A style with several listings is
        /// passed once for each of them.
        /// </summary>
        private void ItemUpdateDescAll(ref string errmsg)
        {
            List<Item> items_onsale = GetOnSaleItems(ref errmsg);
            foreach (Item item in items_onsale)
            {
                TmallItemUpdateDesc(item.OuterId, ref errmsg);
            }

            List<Item> items_inventory = GetInventoryItems(ref errmsg);
            foreach (Item item in items_inventory)
            {
                TmallItemUpdateDesc(item.OuterId, ref errmsg);
            }
        }
        /// <summary>
        /// Rebuilds the gallery of every listing found for styleID. All images after the first are
        /// deleted, then up to five new ones are uploaded in slot order. Unlike ItemUpdateDesc, an
        /// empty result is only logged and never mailed, and no try block guards the loop, so an
        /// exception ends the whole call.
        /// </summary>
        public void ItemImageUpdate(String styleID, ref string errmsg)
        {
            List<Item> items = GetSearchItem(styleID, ref errmsg);
            if (!String.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
                        string skn_defaultColr = "";
                        string skn_fakestyle = "";
                        string skn_sourcestyle = "";
                        string skn_newstyle = "";
                        long iid;
                        // 2014.11.21 开启套装商 更新图片取款 还是依原始的方式
                        IDictionary sStyleProperty = UnionMallBll.UMProductBLL.Instance.GetSplitStyleProperty(TORSALIASetting.UNION_MALL_ID, styleID);
                        // 拆分
                        if (sStyleProperty != null)
                        {
                            // The split dictionary is read as in ItemUpdateDesc, except that its
                            // title and selling point are ignored. The fake style and the default
                            // colour decide which images are uploaded.
                            skn_newstyle = styleID;
                            skn_sourcestyle = (string)sStyleProperty["sourcestyle"];
                            skn_fakestyle = ((string)sStyleProperty["fakestyle"]).Trim();
                            skn_defaultColr = (string)sStyleProperty["defaultcolor"];
                        }
                        else
                        {
                            skn_sourcestyle = styleID;
                        }
                        // just
                        skn_fakestyle = string.IsNullOrEmpty(skn_fakestyle) ? skn_sourcestyle : skn_fakestyle;
                        // 填充
                        iid = item.NumIid;

                        // image upload
                        // 2012-05-11 黑名单中的款替换默认图 设置替换
                        // 2015.6.21 修改为替换颜色
                        if (String.IsNullOrEmpty(skn_defaultColr))
                            skn_defaultColr = UnionMallBll.UMProductBLL.Instance.GetStyleSetting(TORSALIASetting.UNION_MALL_ID, styleID, "UpdateImage");

                        // The colour takes the first non-empty of three sources: the split
                        // dictionary, the style's "UpdateImage" setting, then the style's default
                        // colour. Here the default colour is looked up by styleID, whereas
                        // ItemUpdateDesc looks it up by the listing's OuterId.
                        if (string.IsNullOrEmpty(skn_defaultColr))
                            skn_defaultColr = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleID);//与desc保持一致

                        #region 先清空图片 TaoBao默认上传5张
                        // imgs is the gallery as fetched with the listing. Index 0 is kept and
                        // every later image is deleted by its id, so a listing with five images
                        // loses four.
                        List<ItemImg> imgs = item.ItemImgs;

                        for (int img_num = 0; img_num < imgs.Count; img_num++)
                        {
                            if (img_num != 0)
                            {
                                ItemImageDel(iid, imgs[img_num].Id, ref errmsg);
                            }
                        }
                        #endregion

                        //上传图片需要传款号
                        int nolimit_2 = 0;
                        // 如果大于5张不会添加进去
                        for (int col_num = 1; col_num <= 10; col_num++)
                        {
                            // Slots 1 through 10 are tried in order, using the fake style cut to
                            // 11 characters (shorter codes are passed whole) and the chosen
                            // colour. The final argument is true only for split styles. Each
                            // non-empty return counts as one upload, and the loop stops at the
                            // fifth. For example, if slots 2 and 4 return empty, uploads at 1, 3,
                            // 5, 6 and 7 end the loop after slot 7.
                            string lastImage = ItemImangeUpload(iid, skn_fakestyle.Length > 11 ? skn_fakestyle.Substring(0, 11) : skn_fakestyle, skn_defaultColr, col_num, ref errmsg, skn_newstyle != string.Empty ? true : false);
                            if (!string.IsNullOrEmpty(lastImage))
                            {
                                nolimit_2++;
                            }
                            if (nolimit_2 == 5) break;
                        }
                    }
                }
                else
                {
                    Log(styleID + "在" + TORSALIASetting.UNION_MALL_NAME + "没有上款", "F");
                }

            }
            else
            {
                // A null search result or an empty styleID is logged as "not listed" too, with no
                // mail and no entry in errmsg.
                Log(styleID + "在" + TORSALIASetting.UNION_MALL_NAME + "没有上款", "F");
            }
        }
        /// <summary>
        /// Calls SkuFreeShip for each on-sale listing with "seller", 0, its OuterId and an empty
        /// string. A failure on one listing is logged with its OuterId, and the loop goes on. The
        /// success text (全场免运费更新成功, free shipping updated store-wide) is returned whenever fetching
        /// the listings does not throw, even if some listings failed or none were on sale.
        /// </summary>
        public String UpdateOnSaleFreeShipping(ref string errmsg)
        {
            string ret = string.Empty;
            try
            {
                List<Item> items = GetOnSaleItems(ref errmsg);
                // A null list from GetOnSaleItems throws here, and its message becomes the return
                // value instead of the success text.
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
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
                ret = "全场免运费更新成功";
            }
            catch (Exception ex)
            {
                ret = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// JsonConvert.ToString returns the text as a quoted JSON string literal; removing the
        /// first and last characters keeps only the escaped body. For example, a"b\c becomes
        /// "a\"b\\c" and then a\"b\\c, ready to sit between quotes in hand-built JSON. Line breaks
        /// and other control characters are escaped the same way.
        /// </summary>
        private static string EscapeJsonText(string text)
        {
            string quoted = Newtonsoft.Json.JsonConvert.ToString(text);
            return quoted.Substring(1, quoted.Length - 2);
        }
    }
}
