/*
 * Publishes one style as a fixed-price listing on the Taobao open platform in two stages: it first
 * registers a catalogue product, then creates the on-sale item linked to that product's ID.
 * ItemAdd first checks whether the style is a split style, meaning the passed code is listed under
 * a source or fake style. It then gathers category, prices, title, main photo, HTML description
 * and property strings from the BLL singletons and feeds the same values to ProductAddExecute2 and
 * then ItemAddExecute2. The second call is linked by the product ID returned from the first, or by
 * an ID parsed out of the first call's "已有产品ID[...]" error. After a successful item add it syncs
 * SKUs and uploads extra photos. Once the outer try is entered, failures are logged, optionally
 * emailed and appended to the caller's errmsg, which accumulates text across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.Services;
using System.Windows.Forms;
using System.IO;

using Top.Api.Request;
using Top.Api.Response;
using System.Configuration;
using UnionMallSync.MALLHTML;
using UnionMallBll;
using Top.Api.Util;
using ListItem = Top.Api.Response.ItemGetResponse;
using Top.Api.Domain;

namespace UnionMallSync.MIBERA
{
    public partial class MIBERAProduct : Handler, ISyncProduct
    {
        #region 商品上架
        /// <summary>
        /// styleID must have at least 11 characters. The full value is kept in tempStyleID for the
        /// outer ID, the SKU prefix check and the 8-character input value, while the first 11
        /// characters key most lookups. norPropstat decides whether the style's own product
        /// properties are appended to the props string. errmsg is only ever extended, never
        /// cleared, and text already in it suppresses repeats of the same message. The method
        /// returns early, with errmsg unchanged, when the style has no category.
        /// </summary>
        public void ItemAdd(string styleID, bool norPropstat, ref string errmsg)
        {
            string title = string.Empty;
            string orgPrice;
            long catID;
            string picPath;
            string defaultColr = string.Empty;
            // Starts at "0" so the zero test below can tell whether a split-style price was
            // supplied. A zero price from either source falls back to the style price lookup.
            string sellPrice = "0";
            string customerProps;
            string inputPutText, inputPutVal;//实物属性
            string inputPidStr, normalProps;
            string desc = string.Empty;
            string customerCategories;  //店铺自定义分类ID  
            float discount;
            string tempStyleID = styleID;
            // This runs before the outer try, so an ID shorter than 11 characters throws
            // ArgumentOutOfRangeException to the caller instead of landing in errmsg. Example: a
            // 13-character ID keeps its first 11 characters here and all 13 in tempStyleID.
            styleID = styleID.Substring(0, 11);
            string originalStyle = string.Empty;
            string realStyle = string.Empty;

            string fakeStyle = string.Empty;

            string seachStyle = string.Empty;

            // Stays 0 unless the product stage returns or recovers an ID. It is later passed to
            // the item request as ProductId.
            long productID = 0;

            // A non-null dictionary marks a split style and supplies the source style, fake style,
            // default colour, title and default price. Null means the passed code is itself the
            // real style.
            System.Collections.IDictionary dic = UMProductBLL.Instance.GetSplitStyleProperty(MIBERASetting.UNION_MALL_ID, styleID);
            if (dic != null)//拆分款的款号
            {
                // Setting originalStyle is what later switches on the title prefix rewrite and the
                // split-style flag of the photo lookup.
                originalStyle = styleID;
                realStyle = dic["sourcestyle"] as string;
                // Trimmed so that a blank value counts as empty when seachStyle is chosen, which
                // sends lookups to the source style instead.
                fakeStyle = (dic["fakestyle"] as string).Trim();

                defaultColr = dic["defaultcolor"] as string;
                title = dic["title"] as string;

                // The cast expects a boxed decimal. "f2" fixes two decimals, so 129.5 becomes
                // "129.50".
                sellPrice = ((decimal)dic["defaultprice"]).ToString("f2");
            }
            else // 真实款号
            {
                realStyle = styleID;
            }
            #region 获取价格、类别目录
            //源商品款号搜索SPU标志
            seachStyle = string.IsNullOrEmpty(fakeStyle) ? realStyle : fakeStyle;

            // Everything from here on, including both remote calls and their repeats inside the
            // catches, is covered by the final catch, which appends the exception text to errmsg.
            try
            {
                // GetItemDefaultCategory is called twice, and an empty result becomes the sentinel
                // 999. A missing category and a stored 999 therefore both take the early return
                // below. A non-numeric result makes long.Parse throw, which the outer catch
                // records.
                catID = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(MIBERASetting.UNION_MALL_ID, seachStyle) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(MIBERASetting.UNION_MALL_ID, seachStyle));

                // With no category chosen for this mall, the style is logged with flag "F" and
                // skipped. Nothing is added to errmsg, so the caller sees no error text for it.
                if (catID == 999)
                {
                    Log(styleID + "没有选择" + MIBERASetting.UNION_MALL_NAME + "Category", "F");

                    return;
                }
                // The shop's own category IDs, later sent as SellerCids on the item.
                customerCategories = UMCategoryBLL.Instance.GetItemCustomerCategory(MIBERASetting.UNION_MALL_ID, seachStyle);

                // Only a split style can have set sellPrice already. A real style always reaches
                // the price lookup, because sellPrice is still "0".
                if (decimal.Parse(sellPrice) == decimal.Zero)
                {
                    sellPrice = UMProductBLL.Instance.GetstylePrice(MIBERASetting.UNION_MALL_ID, seachStyle).ToString("f2");
                }

                // Uses the same fake-or-real choice as seachStyle.
                orgPrice = UMProductBLL.Instance.GetstyleOriPrice(MIBERASetting.UNION_MALL_ID, string.IsNullOrEmpty(fakeStyle) ? realStyle : fakeStyle).ToString("f2");

                // Strips a zero fraction from the original price: "199.00" becomes "199", while
                // "199.50" stays as it is.
                orgPrice = orgPrice.Replace(".00", "");

                ///折扣率
                discount = (float.Parse(sellPrice) / float.Parse(orgPrice));
                #endregion
                #region 标题及描述
                // Only consumed by Tools.GetTitle below, and only when neither the split data nor
                // the title lookup produced a title.
                string backOrderDate = UMProductBLL.Instance.GetStyleBackOrderDate(seachStyle);

                // A split style's dictionary title wins. Otherwise the stored title of the
                // searched style is fetched with arguments 0, 0.
                if (string.IsNullOrEmpty(title))
                {
                    title = UMProductBLL.Instance.GetStyleTitleSpecial(MIBERASetting.UNION_MALL_ID, seachStyle, 0, 0);
                }
                //转换为原商品标记名称
                if (!string.IsNullOrEmpty(originalStyle) && !string.IsNullOrEmpty(title))
                {
                    // For a split style, the title may carry the 8-character prefix of the fake or
                    // source style, and both are swapped for the passed style's prefix. Example:
                    // with fake style "ABCDEFGH123" and passed style "ZYXWVUTS999", "ABCDEFGH" in
                    // the title becomes "ZYXWVUTS".
                    if (!string.IsNullOrEmpty(fakeStyle)) title = title.Replace(fakeStyle.Substring(0, 8), originalStyle.Substring(0, 8));//fakeStyle
                    title = title.Replace(realStyle.Substring(0, 8), originalStyle.Substring(0, 8));//realStyle
                }

                if (string.IsNullOrEmpty(title))
                {
                    // Only reached when the title is still empty, so the title argument is always
                    // empty here. GetTitle is given both prices, the back-order date and the
                    // style.
                    title = Tools.Instance.GetTitle(MIBERASetting.UNION_MALL_ID, title, orgPrice, sellPrice, backOrderDate, styleID);
                }

                // This three-argument overload is keyed by category and style. The result becomes
                // CustomerProps and may have the brand and model pairs appended below.
                customerProps = UMPropertyBLL.Instance.GetItemCustomerProps(MIBERASetting.UNION_MALL_ID, catID.ToString(), styleID);

                // Colour fallback order: the split-style default colour, then the style's
                // "UpdateImage" setting (looked up with the full ID), then the style's default
                // colour.
                if (string.IsNullOrEmpty(defaultColr)) defaultColr = UMProductBLL.Instance.GetStyleSetting(MIBERASetting.UNION_MALL_ID, tempStyleID, "UpdateImage");

                if (string.IsNullOrEmpty(defaultColr)) defaultColr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                // Index 1 requests the main photo, and the flag is true only for split styles. The
                // returned path may name a file that does not exist, which is checked before each
                // use.
                picPath = TaobaoProduct.GetPhotoPath(MIBERASetting.UNION_MALL_ID, seachStyle, defaultColr, 1, string.IsNullOrEmpty(originalStyle) ? false : true, "");

                #endregion
                #region HTML
                // The description HTML comes from a web-service proxy, using the 11-character
                // style.
                MALLHTML.WS ws = new UnionMallSync.MALLHTML.WS();

                desc = ws.GetHtml(MIBERASetting.UNION_MALL_ID, styleID, "");

                // Only "\n" is removed, so any "\r" stays in the description sent to both API
                // calls.
                desc = desc.Replace("\n", "");

                #endregion
                #region 拼装属性
                // This two-argument overload returns the category's input property IDs.
                // inputPutVal holds the matching typed-in values, starting with the style's
                // 8-character prefix.
                inputPutText = UMPropertyBLL.Instance.GetItemCustomerProps(MIBERASetting.UNION_MALL_ID, catID.ToString());

                inputPutVal = tempStyleID.Substring(0, 8);

                //加入品牌信息ID 20000
                bool isBrand = UMPropertyBLL.Instance.GetbrandStatu(MIBERASetting.UNION_MALL_ID, "20000", catID.ToString(), "658588667");
                //不在品牌商品类别,需要加入品牌
                if (!isBrand)
                {
                    // When the category is not a brand category, brand property ID 20000 is added
                    // to the input IDs, its fixed value to the input values, and the ID:value pair
                    // to customerProps. The comma keeps the IDs and values in matching positions.
                    inputPutText += ",20000";
                    inputPutVal += ",Nordale/诺黛";
                    customerProps += ";20000:Nordale/诺黛";

                    // For the four listed category IDs, a model entry carrying the style's
                    // 8-character prefix is also added to both the input values and customerProps.
                    if (catID == 50013618 || catID == 50013617 || catID == 50013619 || catID == 50017668)//女靴，男靴，男鞋需要额外加入型号属性
                    {
                        inputPutVal = inputPutVal + ";" + "型号" + ";" + styleID.Substring(0, 8) + ";";
                        customerProps = customerProps + ":" + "型号" + ":" + styleID.Substring(0, 8);
                    }
                }
                //品牌ID字符串
                inputPidStr = UMPropertyBLL.Instance.GetProductMustProps( catID.ToString());
                // inputPidStr starts as the category's required props. When norPropstat is set,
                // the style's own props are concatenated onto it directly, with no separator added
                // here.
                if (norPropstat)
                    normalProps = UMPropertyBLL.Instance.GetProductProps(MIBERASetting.UNION_MALL_ID, seachStyle);
                else
                    normalProps = string.Empty;
                inputPidStr += normalProps;
                #endregion

                #region 添加一口价产品
                // This request object only holds values and is never sent itself. Its fields are
                // unpacked into ProductAddExecute2 below and reused by the repeats in both
                // catches.
                ProductAddRequest reqProductAdd = new ProductAddRequest();

                reqProductAdd.Cid = catID;
                reqProductAdd.OuterId = tempStyleID;
                reqProductAdd.Name = title;
                reqProductAdd.Desc = desc;
                reqProductAdd.Price = sellPrice;
                reqProductAdd.CustomerProps = customerProps;

                // Brand categories get the mall's default props prefixed. Otherwise Props is set
                // only when a props string exists, and it stays null and is passed as null when
                // there is none.
                if (isBrand)
                    reqProductAdd.Props = MIBERASetting.Default_Props + inputPidStr;
                else
                {
                    if (inputPidStr != string.Empty || normalProps != string.Empty)
                    {
                        reqProductAdd.Props = inputPidStr;
                    }
                }


                // Created even without a photo, so an empty ImageItem is sent when the file is
                // missing; reqProductAdd.Image then stays null.
                tmallsync.ImageItem imageItem = new tmallsync.ImageItem();
                if (File.Exists(picPath))
                {
                    FileInfo fileInfo = new FileInfo(picPath);
                    FileItem fileItem = new FileItem(fileInfo);

                    reqProductAdd.Image = fileItem;

                    imageItem.FileName = fileInfo.Name;
                    // Only the ImageItem, holding the file name and ConvertUrl's result for the
                    // path, is passed to ProductAddExecute2. The FileItem on the request is not
                    // passed.
                    imageItem.ImageUrl = ConvertUrl(picPath);
                }
                try
                {
                    // Unpacks the request into positional arguments, turning null strings into ""
                    // and a missing TemplateId into 0. The two false flags and the mall name are
                    // fixed.
                    ProductAddResponse rspProductAdd = TaobaoClient.Instance.SyncClient.ProductAddExecute2(
                               reqProductAdd.Cid.Value,
                               imageItem,
                               reqProductAdd.OuterId,
                               reqProductAdd.Props,
                               (reqProductAdd.Binds == null ? "" : reqProductAdd.Binds),
                               (reqProductAdd.SaleProps == null ? "" : reqProductAdd.SaleProps),
                               reqProductAdd.CustomerProps,
                               reqProductAdd.Price,
                               reqProductAdd.Name,
                               reqProductAdd.Desc,
                               false,
                               (reqProductAdd.MarketTime != null) ? reqProductAdd.MarketTime.ToString() : "",
                               (reqProductAdd.PropertyAlias == null ? "" : reqProductAdd.PropertyAlias),
                               (reqProductAdd.PackingList == null ? "" : reqProductAdd.PackingList),
                               (reqProductAdd.ExtraInfo == null ? "" : reqProductAdd.ExtraInfo),
                               (reqProductAdd.MarketId == null ? "" : reqProductAdd.MarketId),
                               (reqProductAdd.SellPt == null ? "" : reqProductAdd.SellPt),
                               ((reqProductAdd.TemplateId) != null) ? long.Parse(reqProductAdd.TemplateId.ToString()) : 0,
                               (reqProductAdd.SuiteItemsStr == null ? "" : reqProductAdd.SuiteItemsStr),
                               false,
                               MIBERASetting.UNION_MALL_NAME
                        );
                    // On an API error, the method logs, appends the sub-error once, tries to
                    // recover an existing product ID, and may send mail.
                    if (rspProductAdd.IsError)
                    {
                        Log("Taobao ItemAdd error msg:" + rspProductAdd.ErrMsg + "; error code: " + rspProductAdd.ErrCode, "F");

                        // The Contains check stops a sub-error from being added twice, including
                        // text already left in errmsg by an earlier call that shared it.
                        if (rspProductAdd.SubErrMsg != null && !errmsg.Contains(rspProductAdd.SubErrMsg))
                            errmsg = errmsg + rspProductAdd.SubErrMsg + " ";

                        if (errmsg.Contains("已有产品ID"))
                        {
                            if (errmsg.IndexOf("已有产品ID[") > 0)
                            {
                                // The marker "已有产品ID[" is 7 characters long, so +7 lands just
                                // after "[", and the text up to "]" is parsed. Example:
                                // "...已有产品ID[123456] " gives productID 123456. The search covers
                                // the whole accumulated errmsg, and the > 0 test passes over a
                                // marker at position 0.
                                string proid = errmsg.Substring(errmsg.IndexOf("已有产品ID[") + 7);
                                proid = proid.Substring(0, proid.IndexOf("]"));
                                productID = long.Parse(proid);
                            }
                        }

                        // Mail is sent only when the SendEmailStat app setting is exactly "Y" and
                        // the sub-error does not contain "重复". The three address lists come from
                        // GetEmailRole with roles "F", "T" and "C".
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            if (!rspProductAdd.SubErrMsg.Contains("重复"))
                            {
                                // The body is HTML separated by </br>. It lists the request's
                                // name, category, outer ID, price, customer props and description,
                                // plus the local user and machine names.
                                StringBuilder mailBody = new StringBuilder();
                                mailBody.AppendLine("<span>MIBERA 运行ProductAddResponse时出错:");
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("出错信息:" + rspProductAdd.SubErrMsg);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("详细参数: ");
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("商品名称: " + reqProductAdd.Name);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("商品Cid= " + reqProductAdd.Cid);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("商品OuterId= " + reqProductAdd.OuterId);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("商品价格: " + reqProductAdd.Price + "元");
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("商品属性: " + reqProductAdd.CustomerProps);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("商品描述: " + reqProductAdd.Desc);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("操作人: " + Environment.UserName);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("操作机号: " + Environment.MachineName);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ProductAddResponse方法时出错", mailBody.ToString());
                            }
                        }
                    }
                    else
                        productID = rspProductAdd.Product.ProductId;//产品ID
                }
                catch (Exception e1)
                {
                    // Any exception from the call or from its error handling is recorded once in
                    // errmsg.
                    if (!errmsg.Contains(e1.Message))
                        errmsg = errmsg + e1.Message + " ";

                    // This text is the Chinese-locale .NET NullReferenceException message. Only
                    // that case triggers one repeat of the product add with the same request
                    // values.
                    if (e1.Message.Contains("未将对象引用设置到对象的实例"))
                    {
                        // If this repeat throws as well, the exception leaves the catch and
                        // reaches the outer catch, which skips the whole item stage.
                        ProductAddResponse rspProductAdd = TaobaoClient.Instance.SyncClient.ProductAddExecute2(
                                reqProductAdd.Cid.Value,
                                imageItem,
                                reqProductAdd.OuterId,
                                reqProductAdd.Props,
                                (reqProductAdd.Binds == null ? "" : reqProductAdd.Binds),
                                reqProductAdd.SaleProps,
                                reqProductAdd.CustomerProps,
                                reqProductAdd.Price,
                                reqProductAdd.Name,
                                reqProductAdd.Desc,
                                false,
                                (reqProductAdd.MarketTime != null) ? reqProductAdd.MarketTime.ToString() : "",
                                (reqProductAdd.PropertyAlias == null ? "" : reqProductAdd.PropertyAlias),
                                (reqProductAdd.PackingList == null ? "" : reqProductAdd.PackingList),
                                (reqProductAdd.ExtraInfo == null ? "" : reqProductAdd.ExtraInfo),
                                (reqProductAdd.MarketId == null ? "" : reqProductAdd.MarketId),
                                (reqProductAdd.SellPt == null ? "" : reqProductAdd.SellPt),
                                ((reqProductAdd.TemplateId) != null) ? long.Parse(reqProductAdd.TemplateId.ToString()) : 0,
                                (reqProductAdd.SuiteItemsStr == null ? "" : reqProductAdd.SuiteItemsStr),
                                false,
                                MIBERASetting.UNION_MALL_NAME
                            );
                        // Handled the same way as the first attempt, so a productID can still be
                        // recovered from the error or taken from a successful repeat.
                        if (rspProductAdd.IsError)
                        {
                            Log("Taobao ItemAdd error msg:" + rspProductAdd.ErrMsg + "; error code: " + rspProductAdd.ErrCode, "F");

                            if (rspProductAdd.SubErrMsg != null && !errmsg.Contains(rspProductAdd.SubErrMsg))
                                errmsg = errmsg + rspProductAdd.SubErrMsg + " ";

                            if (errmsg.Contains("已有产品ID"))
                            {
                                if (errmsg.IndexOf("已有产品ID[") > 0)
                                {
                                    string proid = errmsg.Substring(errmsg.IndexOf("已有产品ID[") + 7);
                                    proid = proid.Substring(0, proid.IndexOf("]"));
                                    productID = long.Parse(proid);
                                }
                            }

                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                if (!rspProductAdd.SubErrMsg.Contains("重复"))
                                {
                                    StringBuilder mailBody = new StringBuilder();
                                    mailBody.AppendLine("<span>MIBERA 运行ProductAddResponse时出错:");
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("出错信息:" + rspProductAdd.SubErrMsg);
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("详细参数: ");
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("商品名称: " + reqProductAdd.Name);
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("商品Cid= " + reqProductAdd.Cid);
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("商品OuterId= " + reqProductAdd.OuterId);
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("商品价格: " + reqProductAdd.Price + "元");
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("商品属性: " + reqProductAdd.CustomerProps);
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("商品描述: " + reqProductAdd.Desc);
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("操作人: " + Environment.UserName);
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("操作机号: " + Environment.MachineName);
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ProductAddResponse方法时出错", mailBody.ToString());
                                }
                            }
                        }
                        else
                            productID = rspProductAdd.Product.ProductId;
                    }
                }
                #endregion
                #region 添加一口价商品

                // Item creation runs whatever the product stage returned. productID stays 0 if no
                // ID was obtained.
                try
                {
                    // Most values are fixed: one unit, fixed-price type, location 广东/广州, buyer
                    // pays freight, invoice yes, warranty no, showcase yes, a 14-day listing,
                    // AuctionPoint 5 and SubStock 1.
                    ItemAddRequest reqItemAdd = new ItemAddRequest();

                    reqItemAdd.Cid = catID;       //产品类目
                    reqItemAdd.OuterId = tempStyleID;
                    reqItemAdd.InputPids = inputPutText;
                    reqItemAdd.InputStr = inputPutVal;
                    // ApproveStatus and StuffStatus are recorded only on the request. The call
                    // below passes the fixed enum values ONSALE and NEW instead.
                    reqItemAdd.ApproveStatus = "onsale";        //新商品直接上架
                    reqItemAdd.HasDiscount = false;//不参加天天特价
                    // Follows the same props rule as the product request.
                    if (isBrand)
                        reqItemAdd.Props = MIBERASetting.Default_Props + inputPidStr;
                    else
                    {
                        if (inputPidStr != string.Empty || normalProps != string.Empty)
                        {
                            reqItemAdd.Props = inputPidStr;
                        }
                    }
                    reqItemAdd.Num = 1;

                    reqItemAdd.Price = sellPrice;
                    reqItemAdd.Type = "fixed";
                    reqItemAdd.StuffStatus = "new"; // 值为五个新旧程度值［全新:new; 闲置:unused; 二手:second; 瑕疵:bruise; AAA:AAA］之一
                    reqItemAdd.Title = title;
                    reqItemAdd.Desc = desc;
                    reqItemAdd.LocationState = "广东";
                    reqItemAdd.LocationCity = "广州";
                    reqItemAdd.FreightPayer = "buyer";
                    reqItemAdd.PostageId = MIBERASetting.PostageID;
                    reqItemAdd.HasInvoice = true;
                    reqItemAdd.ValidThru = 14;    //上架时长
                    reqItemAdd.HasWarranty = false;
                    reqItemAdd.HasShowcase = true;    //橱窗推荐
                    reqItemAdd.HasDiscount = false;    //折扣标志
                    reqItemAdd.AuctionPoint = 5;
                    reqItemAdd.SellerCids = customerCategories;
                    reqItemAdd.SubStock = 1;
                    // Links the item to the product from the first stage, or to 0 when none was
                    // created or recovered.
                    reqItemAdd.ProductId = productID;
                    string skuPutOut;

                    // Styles whose full ID starts with "03" get several SKUs up front.
                    // AddSkuInExistsItemProp returns a dictionary whose "outids", "skuQutys",
                    // "skuPrices" and "skuProps" entries fill the SKU fields. A missing entry
                    // throws, and the catch below handles it.
                    if (tempStyleID.Substring(0, 2) == "03")
                    {
                        IDictionary multiSku = AddSkuInExistsItemProp(tempStyleID, catID, sellPrice);

                        reqItemAdd.SkuOuterIds = multiSku["outids"].ToString();
                        reqItemAdd.SkuQuantities = multiSku["skuQutys"].ToString();
                        reqItemAdd.SkuPrices = multiSku["skuPrices"].ToString();
                        reqItemAdd.SkuProperties = multiSku["skuProps"].ToString();
                    }

                    // A new ImageItem replaces the one from the product stage, built from the same
                    // path with the same existence check.
                    imageItem = new tmallsync.ImageItem();

                    if (File.Exists(picPath))
                    {
                        FileInfo fileInfo = new FileInfo(picPath);
                        FileItem fileItem = new FileItem(fileInfo);

                        reqItemAdd.Image = fileItem;

                        imageItem.FileName = fileInfo.Name;
                        imageItem.ImageUrl = ConvertUrl(picPath);
                    }
                    // Reset to empty, so the first lookup always runs. That lookup fetches the
                    // style's title with arguments 1, 0 (the title above used 0, 0), and the style
                    // description is tried only if it is still empty.
                    skuPutOut = "";
                    if (string.IsNullOrEmpty(skuPutOut))
                    {
                        skuPutOut = UMProductBLL.Instance.GetStyleTitleSpecial(MIBERASetting.UNION_MALL_ID, seachStyle.Substring(0, 11), 1, 0);
                    }
                    if (string.IsNullOrEmpty(skuPutOut))
                    {
                        string tempSkuOut = UMProductBLL.Instance.GetStyleDesc(seachStyle.Substring(0, 11));

                        // The description is used only when Tools.GetLength reports 150 or less,
                        // so longer text leaves the sell point empty. CRLF, CR and LF are all
                        // removed before it is used.
                        if (Tools.Instance.GetLength(tempSkuOut) <= 150)
                        {
                            skuPutOut = tempSkuOut;

                            skuPutOut = skuPutOut.Replace("\r\n", "");
                            skuPutOut = skuPutOut.Replace("\r", "");
                            skuPutOut = skuPutOut.Replace("\n", "");
                        }
                    }

                    reqItemAdd.SellPoint = skuPutOut;
                    // Positional call. Nullable booleans go as their ToString text
                    // ("True"/"False"), missing values become "" or 0, the freight payer is mapped
                    // by an upper-case compare to "BUYER", and the local host name goes last.
                    ItemAddResponse rspItemAdd = TaobaoClient.Instance.SyncClient.ItemAddExecute2(
                            reqItemAdd.Num.Value,                //库存数量    
                            reqItemAdd.Price,             //商品价格    
                            reqItemAdd.Type,               //新发布商品值为fixed    
                            tmallsync.Stuff_Status.NEW,	                   //商品新旧程度（五个值之一），参见取instock商品回参字段stuff_status    
                            reqItemAdd.Title,              //商品标题    
                            reqItemAdd.Desc,               //商品详情    
                            reqItemAdd.LocationState,      //商品所在省份（比如：上海、广东）    
                            reqItemAdd.LocationCity,       //商品所在城市（比如：杭州市、深圳市）    
                            reqItemAdd.Cid.Value,//商品类目    
                            tmallsync.Approve_Status.ONSALE,                            //值为上架（onsale）或者下架（instock）中的任意一个    
                            reqItemAdd.Props,             //商品的属性    
                            (reqItemAdd.FreightPayer.ToUpper() == "BUYER" ? tmallsync.Freight_Payer.Buyer : tmallsync.Freight_Payer.Seller),    //运费承担方，买家（buyer）或者卖家（seller）    
                            reqItemAdd.ValidThru.Value,           //上架时长    
                            (reqItemAdd.HasInvoice != null) ? reqItemAdd.HasInvoice.ToString() : "",    //是否有发票    
                            (reqItemAdd.HasWarranty != null) ? reqItemAdd.HasWarranty.ToString() : "",  //是否有保修    
                            (reqItemAdd.HasShowcase != null) ? reqItemAdd.HasShowcase.ToString() : "",  //橱窗推荐
                            reqItemAdd.SellerCids,   //卖家自定义类目    
                            (reqItemAdd.HasDiscount != null) ? reqItemAdd.HasDiscount.ToString() : "",  //折扣    
                            (reqItemAdd.PostageId != null) ? reqItemAdd.PostageId.Value : 0,               	//物流ID    
                            imageItem,                            //商品主图大小限制为不超过500k    
                            (reqItemAdd.AuctionPoint != null) ? reqItemAdd.AuctionPoint.Value : 0,        //返点比例    
                            (reqItemAdd.PropertyAlias == null ? "" : reqItemAdd.PropertyAlias),           //宝贝属性别名    
                            (reqItemAdd.InputPids == null ? "" : reqItemAdd.InputPids),                 //用户自行输入的属性ID串，如商品吊牌上有些属性没在商品库中定义，需要自定义    
                            (reqItemAdd.SkuProperties == null ? "" : reqItemAdd.SkuProperties),         //特定SKU属性 
                            (reqItemAdd.SkuQuantities == null ? "" : reqItemAdd.SkuQuantities),         //sku值的数量    
                            (reqItemAdd.SkuPrices == null ? "" : reqItemAdd.SkuPrices),                 //sku值的价格    
                            (reqItemAdd.SkuOuterIds == null ? "" : reqItemAdd.SkuOuterIds),             //sku值的商家编码    
                            reqItemAdd.OuterId,           //商品外部编码(商家编码)，商品的唯一标识    
                            (reqItemAdd.ProductId != null) ? reqItemAdd.ProductId.Value : 0,                         //所属热销产品ID    
                            (reqItemAdd.InputStr == null ? "" : reqItemAdd.InputStr),                   //用户自行输入的值，以逗号分隔，对应input_pids    
                            (reqItemAdd.SellPromise != null) ? reqItemAdd.SellPromise.ToString() : "",          //退货承诺    
                            (reqItemAdd.SubStock != null) ? reqItemAdd.SubStock.Value : 0,                               //买家拍下减库存    
                            (reqItemAdd.ChangeProp == null ? "" : reqItemAdd.ChangeProp),               //有无详细参数    
                            (reqItemAdd.SellPoint == null ? "" : reqItemAdd.SellPoint),                 //商品卖点 
                            (reqItemAdd.DescModules == null ? "" : reqItemAdd.DescModules),             //模块化详情描述    
                            (reqItemAdd.IsOffline == null ? "" : reqItemAdd.IsOffline),                 //是否为线下宝贝    
                            (reqItemAdd.Barcode == null ? "" : reqItemAdd.Barcode),                     //商品条形码    
                            (reqItemAdd.SkuBarcode == null ? "" : reqItemAdd.SkuBarcode),               //sku条形码       
                            MIBERASetting.UNION_MALL_NAME,                                                                        //商城名称
                            System.Net.Dns.GetHostName()//PC名称
                        );
                    // Logged and reported as in the product stage, but without the product ID
                    // recovery. The mail adds a tip when reqItemAdd.Image is null, meaning the
                    // main photo file did not exist.
                    if (rspItemAdd.IsError)
                    {
                        Log("Taobao ItemAdd error msg:" + rspItemAdd.ErrMsg + "; error code: " + rspItemAdd.ErrCode, "F");


                        if (rspItemAdd.SubErrMsg != null && !errmsg.Contains(rspItemAdd.SubErrMsg))
                            errmsg = errmsg + rspItemAdd.SubErrMsg + " ";

                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            if (!rspItemAdd.SubErrMsg.Contains("重复"))
                            {
                                StringBuilder mailBody = new StringBuilder();
                                mailBody.AppendLine("<span>MIBERA 运行ItemAddResponse时出错:");
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("出错信息:" + rspItemAdd.SubErrMsg);
                                mailBody.AppendLine("</br>");
                                if (reqItemAdd.Image == null)
                                {
                                    mailBody.AppendLine("</br>");
                                    mailBody.AppendLine("TIPS :该款号的默认颜色" + defaultColr + "色在PHOTOSRV15上找不到??_1_2_1_1000_1000的实物图");
                                    mailBody.AppendLine("</br>");
                                }
                                mailBody.AppendLine("详细参数: ");
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("商品名称: " + reqItemAdd.Title);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("商品Cid= " + reqItemAdd.Cid);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("商品OuterId= " + reqItemAdd.OuterId);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("商品Type: " + reqItemAdd.Type);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("商品新旧程度: " + reqItemAdd.StuffStatus);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("商品价格: " + reqItemAdd.Price + "元");
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("商品所在地: 广东广州");
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("商品描述: " + reqItemAdd.Desc);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("操作人:" + Environment.UserName);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("操作机号:" + Environment.MachineName);
                                mailBody.AppendLine("</br>");
                                mailBody.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemAddResponse方法时出错", mailBody.ToString());
                            }
                        }
                    }
                    else
                    {
                        // GetSku is called with the 11-character style and an empty third argument
                        // whichever way the OuterId test goes.
                        if (rspItemAdd.Item.OuterId == null)
                        {
                            UMProductBLL.Instance.GetSku(MIBERASetting.UNION_MALL_ID, styleID, string.Empty);

                        }
                        else
                            UMProductBLL.Instance.GetSku(MIBERASetting.UNION_MALL_ID, styleID, string.Empty);
                        // Adds SKUs to the item just created, identified by its NumIid, and
                        // reports into the same errmsg.
                        AddSkuInExistsItem(rspItemAdd.Item.NumIid, ref errmsg);

                        // state counts the main photo as 1. Each non-empty ItemImangeUpload result
                        // for indexes 2 to 10 adds one, and the loop stops at 5, so it ends after
                        // four successful extra photos. Example: if indexes 2 and 3 return empty
                        // and 4 to 7 succeed, the loop ends after index 7.
                        int state = 1;
                        for (int index = 2; index <= 10; index++)
                        {
                            string result = ItemImangeUpload(rspItemAdd.Item.NumIid, seachStyle, defaultColr, index, ref errmsg, false);

                            if (!string.IsNullOrEmpty(result))
                            {
                                state += 1;

                            }
                            if (state == 5)
                                break;
                        }
                    }
                }
                catch (Exception e1)
                {
                    // Exceptions from building or sending the item, or from the SKU and photo
                    // follow-up, are recorded once in errmsg.
                    if (!errmsg.Contains(e1.Message))
                        errmsg = errmsg + e1.Message + " ";

                    // On the localized null-reference message, the product add is called again
                    // (not the item add), using the request from the product stage. Only its
                    // errors are logged and appended; its product ID is not used.
                    if (e1.Message.Contains("未将对象引用设置到对象的实例"))
                    {
                        ProductAddResponse rspProductAdd = TaobaoClient.Instance.SyncClient.ProductAddExecute2(
                                reqProductAdd.Cid.Value,
                                imageItem,
                                reqProductAdd.OuterId,
                                reqProductAdd.Props,
                                (reqProductAdd.Binds == null ? "" : reqProductAdd.Binds),
                                reqProductAdd.SaleProps,
                                reqProductAdd.CustomerProps,
                                reqProductAdd.Price,
                                reqProductAdd.Name,
                                reqProductAdd.Desc,
                                false,
                                (reqProductAdd.MarketTime != null) ? reqProductAdd.MarketTime.ToString() : "",
                                (reqProductAdd.PropertyAlias == null ? "" : reqProductAdd.PropertyAlias),
                                (reqProductAdd.PackingList == null ? "" : reqProductAdd.PackingList),
                                (reqProductAdd.ExtraInfo == null ? "" : reqProductAdd.ExtraInfo),
                                (reqProductAdd.MarketId == null ? "" : reqProductAdd.MarketId),
                                (reqProductAdd.SellPt == null ? "" : reqProductAdd.SellPt),
                                ((reqProductAdd.TemplateId) != null) ? long.Parse(reqProductAdd.TemplateId.ToString()) : 0,
                                (reqProductAdd.SuiteItemsStr == null ? "" : reqProductAdd.SuiteItemsStr),
                                false,
                                MIBERASetting.UNION_MALL_NAME
                            );
                        if (rspProductAdd.IsError)
                        {
                            Log("Taobao ItemAdd error msg:" + rspProductAdd.ErrMsg + "; error code: " + rspProductAdd.ErrCode, "F");

                            if (rspProductAdd.SubErrMsg != null && !errmsg.Contains(rspProductAdd.SubErrMsg))
                                errmsg = errmsg + rspProductAdd.SubErrMsg + " ";
                        }
                    }

                    // Every exception in the item stage is also logged with the style, after any
                    // repeat has run.
                    Log(styleID + e1.Message, "F");
                }
                #endregion
            }
            catch (Exception e0)
            {
                // A last resort for the whole method body: parse failures, lookup or web-service
                // failures, and a repeat that threw inside an inner catch. Unlike the inner
                // catches, it appends the message without checking for a duplicate.
                errmsg = errmsg + e0.Message + " ";
            }
        }

        #endregion
    }
}
