/*
 * Publishes one style code to the marketplace through the Taobao client in two calls: a product
 * add and then an item add. ItemAdd first resolves an optional split-style record, then gathers
 * the category, prices, title, properties, photo path and HTML description for the style from the
 * business-logic singletons. Those values fill a ProductAddRequest and an ItemAddRequest, whose
 * fields are unpacked into ProductAddExecute2 and ItemAddExecute2. Failures are logged, appended
 * to the caller's errmsg and, when configured, emailed. A successful item add is followed by an
 * item update and up to four extra image uploads. Shared state is limited to the local variables
 * and the errmsg reference, which gathers messages across every stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallSync.MALLHTML;
using UnionMallSync.tmallsync;
using Top.Api.Util;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api;
using System.Configuration;

namespace UnionMallSync.TALRIBEX
{
    ///<summary>
    ///淘宝供应商商城接口类
    ///<summary>

    public partial class TALRIBEXProduct : Handler, ISyncProduct
    {
        #region 方法
        /// <summary>
        /// 发布款式
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public void ItemAdd(string styleID, bool norPropstat, ref string errmsg)
        {
            // Fields left empty or "0" here mean "not supplied by a split-style record"; later
            // steps test them with IsNullOrEmpty or a zero check and look the value up elsewhere
            // only in that case.
            string title = string.Empty;// 默认款式标题
            string price = "0"; //款式价格
            string Originalprice;//款式原价
            long defaultCid;
            string customerCid;
            string customerProps;
            string shopPhotoFullPath;
            string defaultColr = string.Empty;
            string skuPropsOrigial;
            string outerIDPropsOrigial;
            string outIDs;
            string desc = string.Empty;
            bool brandstat;
            string mustProp;
            float discount;

            string oldStyleID = styleID;//原始的stylecode,为了在后面加上后缀--||--
            // Lookups use only the first 11 characters, while OuterId, the UpdateImage setting and
            // outIDs use the full code. For example, "12345678901XYZ" becomes "12345678901" here.
            // A code shorter than 11 characters throws before the try block, so that exception
            // reaches the caller instead of errmsg.
            styleID = styleID.Substring(0, 11);

            string realsyle = string.Empty;
            string tmpsyle = string.Empty;
            string fackstyle = string.Empty;
            string toStyle = string.Empty;
            // A non-null dictionary marks a split style, a sellable code backed by another style's
            // goods. Its keys supply the source style, an optional fake style, the default colour,
            // the title and the default price. A null result means the style stands for itself.
            System.Collections.IDictionary resultDic = UnionMallBll.UMProductBLL.Instance.GetSplitStyleProperty(TALRIBEXSetting.UNION_MALL_ID, styleID);
            if (resultDic != null)
            {
                //实际款号
                realsyle = styleID;
                //真正货物
                tmpsyle = (string)resultDic["sourcestyle"];

                // Trim matters because the fake style is later tested with IsNullOrEmpty and its
                // first 8 characters are used in title replacement.
                fackstyle = ((string)resultDic["fakestyle"]).Trim();
                defaultColr = (string)resultDic["defaultcolor"];

                title = (string)resultDic["title"];

                // The decimal is formatted with two decimals, so 199.5 becomes "199.50". A
                // non-zero value here skips the price lookup further down.
                price = ((decimal)resultDic["defaultprice"]).ToString("f2");


            }
            else
            {
                // Without a split record the truncated code is its own source style. realsyle
                // stays empty, which later turns off title rewriting and passes false to
                // GetPhotoPath.
                tmpsyle = styleID;
            }

            // Category, price, title, photo and property lookups are keyed on this style: the fake
            // style when one is set, otherwise the source style.
            toStyle = string.IsNullOrEmpty(fackstyle) ? tmpsyle : fackstyle;
            try
            {
                //获取款式的类目
                defaultCid = long.Parse(UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(TALRIBEXSetting.UNION_MALL_ID, toStyle) == string.Empty ? "999" : UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(TALRIBEXSetting.UNION_MALL_ID, toStyle));
                if (defaultCid == 999)
                {
                    // The method returns with nothing published and errmsg unchanged; the only
                    // trace is this log entry.
                    Log(styleID + "没有选择" + TALRIBEXSetting.UNION_MALL_NAME + "Category", "F");
                    return;
                }

                //获取款式的类目属性
                customerCid = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(TALRIBEXSetting.UNION_MALL_ID, toStyle);

                //获取款式吊牌价
                if (decimal.Parse(price) == decimal.Zero)
                {
                    // Runs only when the split record gave no price or a zero price.
                    price = UnionMallBll.UMProductBLL.Instance.GetstylePrice(TALRIBEXSetting.UNION_MALL_ID, toStyle).ToString("f2");
                }
                Originalprice = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(TALRIBEXSetting.UNION_MALL_ID, string.IsNullOrEmpty(fackstyle) ? tmpsyle : fackstyle).ToString("f2");
                // Drops a zero fraction from the formatted original price, so "299.00" becomes
                // "299" while "299.50" is kept.
                Originalprice = Originalprice.Replace(".00", "");
                // With price "199.00" and original "299" the ratio is about 0.666. float division
                // does not throw on a zero original price; it yields Infinity or NaN.
                discount = float.Parse(price) / float.Parse(Originalprice);

                // The back-order date is used only as an input to Tools.GetTitle below.
                string Releasedate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(toStyle);
                //获取商品名称
                if (string.IsNullOrEmpty(title))
                {
                    title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(TALRIBEXSetting.UNION_MALL_ID, toStyle, 0, 0);
                }

                // Rewriting only happens for split styles with a title. The code prefix of the
                // fake style, then of the source style, is replaced by the real style's prefix.
                // For example, "AAAAAAAA" in the title becomes "BBBBBBBB" when realsyle starts
                // with "BBBBBBBB".
                if (!string.IsNullOrEmpty(realsyle) && !string.IsNullOrEmpty(title))
                {
                    if (!string.IsNullOrEmpty(fackstyle))
                        title = title.Replace(fackstyle.Substring(0, 8), realsyle.Substring(0, 8));
                    title = title.Replace(tmpsyle.Substring(0, 8), realsyle.Substring(0, 8));
                }

                if (string.IsNullOrEmpty(title))
                {
                    // Reached only when both the split record and GetStyleTitleSpecial gave
                    // nothing. The title is then built from the prices, the release date and the
                    // truncated style code.
                    title = Tools.Instance.GetTitle(TALRIBEXSetting.UNION_MALL_ID, title, Originalprice, price, Releasedate, styleID);
                }

                ///获取宝贝属性customerProp
                customerProps = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TALRIBEXSetting.UNION_MALL_ID, defaultCid.ToString(), styleID);

                //获取商品图片路径
                if (string.IsNullOrEmpty(defaultColr)) defaultColr = UnionMallBll.UMProductBLL.Instance.GetStyleSetting(TALRIBEXSetting.UNION_MALL_ID, oldStyleID, "UpdateImage");
                // The default colour falls back in order: the split record, then the UpdateImage
                // style setting keyed by the full code, then the style's own default colour.
                if (string.IsNullOrEmpty(defaultColr)) defaultColr = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                // The flag is true only when a split-style record was found. The returned path may
                // not exist; the File.Exists checks below then leave the requests without an
                // image.
                shopPhotoFullPath = TaobaoProduct.GetPhotoPath(TALRIBEXSetting.UNION_MALL_ID, toStyle, defaultColr, 1, string.IsNullOrEmpty(realsyle) ? false : true, "");

                //获取宝贝描述
                MALLHTML.WS ws = new UnionMallSync.MALLHTML.WS();
                // The description is fetched for the truncated style code, not toStyle.
                desc = ws.GetHtml(TALRIBEXSetting.UNION_MALL_ID, styleID, "");
                // Only "\n" is stripped, so any "\r" characters stay in the description.
                desc = desc.Replace("\n", "");

                //获取类目必须属性
                outerIDPropsOrigial = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TALRIBEXSetting.UNION_MALL_ID, defaultCid.ToString());
                // InputStr starts with the first 8 characters of the full style code.
                outIDs = oldStyleID.Substring(0, 8);

                // The result decides two things: whether the brand property is added by hand
                // below, and whether Default_Props is prepended to the Props string sent in both
                // requests.
                brandstat = UnionMallBll.UMPropertyBLL.Instance.GetbrandStatu(TALRIBEXSetting.UNION_MALL_ID, "20000", defaultCid.ToString(), "86875590");

                if (!brandstat)
                {
                    // When brandstat is false, the id list, the value list and customerProps each
                    // gain one brand entry, so the id and its text value line up at the end of
                    // both lists.
                    outerIDPropsOrigial += ",20000";
                    outIDs += ",beau monde";
                    customerProps += ";20000:beau monde";
                    if (defaultCid == 50013618 || defaultCid == 50013617 || defaultCid == 50013619 || defaultCid == 50017668)
                    {

                        // Only the four listed category ids also get a model entry built from the
                        // first 8 characters of the style code. The separator is ';' in outIDs and
                        // ':' in customerProps.
                        outIDs = outIDs + ";型号;" + styleID.Substring(0, 8) + ";";
                        customerProps = customerProps + ":型号:" + styleID.Substring(0, 8);
                    }

                }
                //获取必须属性
                mustProp = UnionMallBll.UMPropertyBLL.Instance.GetProductMustProps(defaultCid.ToString());
                //获取非必须属性(尺码,颜色)
                if (norPropstat) skuPropsOrigial = UnionMallBll.UMPropertyBLL.Instance.GetProductProps(TALRIBEXSetting.UNION_MALL_ID, toStyle); else skuPropsOrigial = string.Empty;

                // skuPropsOrigial is empty when norPropstat is false, so mustProp then holds only
                // the category's required properties.
                mustProp = mustProp + skuPropsOrigial;

                // The product request carries the full original code as OuterId, so later lookups
                // can match it exactly.
                ProductAddRequest ProductAdd = new ProductAddRequest
                {
                    Cid = defaultCid,
                    OuterId = oldStyleID,
                    Name = title,
                    Desc = desc,
                    Price = price,
                    CustomerProps = customerProps
                };

                // With brandstat true, Props always gets Default_Props followed by mustProp.
                // Otherwise Props is set only when something was collected; when nothing was, it
                // stays null.
                if (brandstat)
                {
                    ProductAdd.Props = TALRIBEXSetting.Default_Props + mustProp;
                }
                else
                {
                    if (mustProp != string.Empty || skuPropsOrigial != string.Empty)
                        ProductAdd.Props = mustProp;
                }
                // This ImageItem goes to ProductAddExecute2. When the photo file is missing, the
                // request has no Image and the item keeps its default FileName and ImageUrl.
                ImageItem item = new ImageItem();
                if (System.IO.File.Exists(shopPhotoFullPath))
                {
                    System.IO.FileInfo fileinfo = new System.IO.FileInfo(shopPhotoFullPath);
                    FileItem file = new FileItem(fileinfo);

                    ProductAdd.Image = file;
                    item.FileName = fileinfo.Name;
                    item.ImageUrl = ConvertUrl(file.GetFileName());
                }

                try
                {
                    // The request object only gathers values; the client call takes them as
                    // positional arguments. Null strings become "", an absent TemplateId becomes 0
                    // and an absent MarketTime becomes "".
                    ProductAddResponse response = TaobaoClient.Instance.SyncClient.ProductAddExecute2(
                        ProductAdd.Cid.Value, item, ProductAdd.OuterId, ProductAdd.Props,
                        ProductAdd.Binds ?? "", ProductAdd.SaleProps ?? "",
                        ProductAdd.CustomerProps, ProductAdd.Price, ProductAdd.Name, ProductAdd.Desc, false,
                        ProductAdd.MarketTime.HasValue ? ProductAdd.MarketTime.ToString() : "",
                        ProductAdd.PropertyAlias ?? "", ProductAdd.PackingList ?? "", ProductAdd.ExtraInfo ?? "",
                        ProductAdd.MarketId ?? "", ProductAdd.SellPt ?? "",
                        ProductAdd.TemplateId.HasValue ? long.Parse(ProductAdd.TemplateId.ToString()) : 0L,
                        ProductAdd.SuiteItemsStr ?? "", false, TALRIBEXSetting.UNION_MALL_NAME);

                    // A failed product add does not stop the method; item publishing below runs
                    // either way.
                    if (response.IsError)
                    {
                        Log("Taobao ItemAdd error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                        // A sub-error message is appended only if errmsg does not already contain
                        // it, so repeated failures do not duplicate text.
                        if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";

                        // The "product already exists" rejection is not reported as a failure.
                        // Note that this clears all of errmsg, including text gathered before this
                        // call.
                        if (errmsg.Contains("本类目此关键属性的产品已存在, 不可重复添加-已有产品ID"))
                        {
                            errmsg = string.Empty;
                        }

                        // Email is sent only when the SendEmailStat app setting is exactly "Y",
                        // and never for sub-errors containing "重复".
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            //添加产品已存在类   采用E-mail形式  不写日志
                            if (!response.SubErrMsg.Contains("重复"))
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>TALRIBEX 运行ProductAddResponse时出错:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("出错信息:" + response.SubErrMsg);
                                sb.AppendLine("</br>");
                                sb.AppendLine("详细参数: ");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品名称: " + ProductAdd.Name);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Cid= " + ProductAdd.Cid);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品OuterId= " + ProductAdd.OuterId);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品价格: " + ProductAdd.Price + "元");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品属性: " + ProductAdd.CustomerProps);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品描述: " + ProductAdd.Desc);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作人: " + System.Environment.UserName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作机号: " + System.Environment.MachineName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");


                                // The three GetEmailRole calls differ only in the role code
                                // passed. The body is HTML built above, with product fields plus
                                // the user and machine names.
                                ErrSendMail(
                              Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"),
                              Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"),
                              Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"),
                              "TALRIBEX 运行ProductAddResponse方法时出错", sb.ToString());
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions from the product call land here, and their message is appended to
                    // errmsg once.
                    if (!errmsg.Contains(exception.Message)) errmsg = errmsg + exception.Message + " ";

                    // The text matched is the localized NullReferenceException message. Only then
                    // is the product add repeated once with the same arguments. If the repeat
                    // throws, the exception escapes to the outermost catch and item publishing is
                    // skipped.
                    if (exception.Message.Contains("未将对象引用设置到对象的实例"))
                    {
                        ProductAddResponse response = TaobaoClient.Instance.SyncClient.ProductAddExecute2(
                            ProductAdd.Cid.Value, item, ProductAdd.OuterId, ProductAdd.Props,
                            ProductAdd.Binds ?? "", ProductAdd.SaleProps,
                            ProductAdd.CustomerProps, ProductAdd.Price, ProductAdd.Name, ProductAdd.Desc, false,
                            ProductAdd.MarketTime.HasValue ? ProductAdd.MarketTime.ToString() : "",
                            ProductAdd.PropertyAlias ?? "", ProductAdd.PackingList ?? "", ProductAdd.ExtraInfo ?? "",
                            ProductAdd.MarketId ?? "", ProductAdd.SellPt ?? "",
                            ProductAdd.TemplateId.HasValue ? long.Parse(ProductAdd.TemplateId.ToString()) : 0L,
                            ProductAdd.SuiteItemsStr ?? "", false, TALRIBEXSetting.UNION_MALL_NAME);
                        // The repeat logs and emails the same way as the first attempt, but it has
                        // no check that clears errmsg for "already exists".
                        if (response.IsError)
                        {
                            Log("Taobao ItemAdd error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                            if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";

                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                if (!response.SubErrMsg.Contains("重复"))
                                {
                                    StringBuilder sb = new StringBuilder();
                                    sb.AppendLine("<span>TALRIBEX 运行ProductAddResponse时出错:");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("出错信息:" + response.SubErrMsg);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("详细参数: ");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品名称: " + ProductAdd.Name);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Cid= " + ProductAdd.Cid);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品OuterId= " + ProductAdd.OuterId);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品价格: " + ProductAdd.Price + "元");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品属性: " + ProductAdd.CustomerProps);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品描述: " + ProductAdd.Desc);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作人: " + System.Environment.UserName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作机号: " + System.Environment.MachineName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("</span>");

                                    ErrSendMail(
                                  Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"),
                                  Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"),
                                  Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"),
                                  "TALRIBEX 运行ProductAddResponse方法时出错", sb.ToString());
                                }
                            }
                        }
                    }
                }

                #region 发布宝贝
                // Item publishing has its own try, so a failed product add above still reaches
                // this point unless its repeat call threw.
                try
                {
                    ItemAddRequest ItemAdd = new ItemAddRequest();

                    ItemAdd.Cid = defaultCid;
                    ItemAdd.OuterId = oldStyleID;
                    //1. 用outerIDPropsOrigial变量里必须属性 
                    ItemAdd.InputPids = outerIDPropsOrigial;
                    ItemAdd.InputStr = outIDs;
                    // Several ItemAdd fields set here are used only in the failure email; the
                    // client call below passes its own enum values for approve status and stuff
                    // status.
                    ItemAdd.ApproveStatus = "onsale";
                    ItemAdd.HasDiscount = false;
                    if (brandstat)
                    {
                        ItemAdd.Props = TALRIBEXSetting.Default_Props + mustProp;
                    }
                    else
                    {
                        if (mustProp != string.Empty || skuPropsOrigial != string.Empty)
                            ItemAdd.Props = mustProp;
                    }
                    // Every item is listed with quantity 1 at the style price, a fixed-price type
                    // and a fixed location. Freight is paid by the buyer, and the listing has a
                    // 14-day validity and 5 auction points.
                    ItemAdd.Num = 1;
                    ItemAdd.Price = price;
                    ItemAdd.Type = "fixed";
                    ItemAdd.StuffStatus = "new";
                    ItemAdd.Title = title;
                    ItemAdd.Desc = desc;
                    ItemAdd.LocationState = "广东";
                    ItemAdd.LocationCity = "广州";
                    ItemAdd.FreightPayer = "buyer";
                    ItemAdd.PostageId = TALRIBEXSetting.PostageID; // 运费ID
                    ItemAdd.HasInvoice = true;
                    ItemAdd.ValidThru = 14;

                    ItemAdd.HasWarranty = false;
                    ItemAdd.HasShowcase = true;
                    ItemAdd.HasDiscount = false;
                    ItemAdd.AuctionPoint = 5;
                    ItemAdd.SellerCids = customerCid;
                    // SellerCids takes the customer category string looked up earlier; it is not
                    // validated here.
                    ItemAdd.SubStock = 1;

                    ///SKU 
                    if (oldStyleID.Substring(0, 2) == "03")
                    {
                        System.Collections.IDictionary skuIds = AddSkuInExistsItemProp(oldStyleID, defaultCid, price);

                        ItemAdd.SkuOuterIds = skuIds["outids"].ToString(); // 每表示一个Sku的外部Id
                        ItemAdd.SkuQuantities = skuIds["skuQutys"].ToString(); // 不同Sku的库存数量不同两个Sku之间用半角的逗号“,”隔开。
                        ItemAdd.SkuPrices = skuIds["skuPrices"].ToString();//xxx.xx  每个Sku独立定价，各个价格之间用半角的逗号隔开
                        ItemAdd.SkuProperties = skuIds["skuProps"].ToString();
                    }

                    // A fresh ImageItem is built from the same photo path, so the item call never
                    // reuses the object passed to the product call.
                    item = new ImageItem();
                    if (System.IO.File.Exists(shopPhotoFullPath))
                    {
                        System.IO.FileInfo fileinfo = new System.IO.FileInfo(shopPhotoFullPath);
                        FileItem file = new FileItem(fileinfo);

                        ItemAdd.Image = file;
                        item.FileName = fileinfo.Name;
                        item.ImageUrl = ConvertUrl(file.GetFileName());
                    }

                    // Unlike the title lookup, this one uses flags 1, 0. toStyle must have at
                    // least 11 characters, or Substring throws into the catch below.
                    string sellPoint = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(TALRIBEXSetting.UNION_MALL_ID, toStyle.Substring(0, 11), 1, 0);
                    if (string.IsNullOrEmpty(sellPoint))
                    {
                        string styleDesc = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(toStyle.Substring(0, 11));
                        // The style description is used as the sell point only if GetLength
                        // reports 150 or less. Otherwise the sell point stays empty and is sent as
                        // "".
                        if (Tools.Instance.GetLength(styleDesc) <= 150)
                        {
                            sellPoint = styleDesc;
                            sellPoint = sellPoint.Replace("\r\n", "");
                            sellPoint = sellPoint.Replace("\r", "");
                            sellPoint = sellPoint.Replace("\n", "");
                        }
                    }
                    // Line breaks are stripped in all three forms, with "\r\n" first so a CRLF
                    // pair is removed as a unit.
                    ItemAdd.SellPoint = sellPoint;

                    // Booleans are sent as "True" or "False" strings, and missing numbers as 0.
                    // FreightPayer is compared in upper case, so "buyer" maps to BUYER and any
                    // other value maps to SELLER. The host name is passed as the last argument.
                    ItemAddResponse resp = TaobaoClient.Instance.SyncClient.ItemAddExecute2(
                        ItemAdd.Num.Value, ItemAdd.Price, ItemAdd.Type, Stuff_Status.NEW,
                        ItemAdd.Title, ItemAdd.Desc, ItemAdd.LocationState, ItemAdd.LocationCity,
                        ItemAdd.Cid.Value, Approve_Status.ONSALE, ItemAdd.Props,
                        ItemAdd.FreightPayer.ToUpper() == "BUYER" ? Freight_Payer.BUYER : Freight_Payer.SELLER,
                        ItemAdd.ValidThru.Value,
                        ItemAdd.HasInvoice.HasValue ? ItemAdd.HasInvoice.Value.ToString() : "",
                        ItemAdd.HasWarranty.HasValue ? ItemAdd.HasWarranty.Value.ToString() : "",
                        ItemAdd.HasShowcase.HasValue ? ItemAdd.HasShowcase.Value.ToString() : "",
                        ItemAdd.SellerCids,
                        ItemAdd.HasDiscount.HasValue ? ItemAdd.HasDiscount.Value.ToString() : "",
                        ItemAdd.PostageId.HasValue ? ItemAdd.PostageId.Value : 0L,
                        item,
                        ItemAdd.AuctionPoint.HasValue ? ItemAdd.AuctionPoint.Value : 0L,
                        ItemAdd.PropertyAlias ?? "", ItemAdd.InputPids ?? "",
                        ItemAdd.SkuProperties ?? "", ItemAdd.SkuQuantities ?? "",
                        ItemAdd.SkuPrices ?? "", ItemAdd.SkuOuterIds ?? "",
                        ItemAdd.OuterId,
                        ItemAdd.ProductId.HasValue ? ItemAdd.ProductId.Value : 0L,
                        ItemAdd.InputStr ?? "",
                        ItemAdd.SellPromise.HasValue ? ItemAdd.SellPromise.Value.ToString() : "",
                        ItemAdd.SubStock.HasValue ? ItemAdd.SubStock.Value : 0L,
                        ItemAdd.ChangeProp ?? "", ItemAdd.SellPoint ?? "", ItemAdd.DescModules ?? "",
                        ItemAdd.IsOffline ?? "", ItemAdd.Barcode ?? "", ItemAdd.SkuBarcode ?? "",
                        TALRIBEXSetting.UNION_MALL_NAME, System.Net.Dns.GetHostName());
                    // Item-add failures follow the same path as product-add failures: log, append
                    // the sub-error once, then email when enabled and not a "重复" error.
                    if (resp.IsError)
                    {
                        Log("Taobao ItemAdd error msg:" + resp.ErrMsg + "; error code: " + resp.ErrCode, "F");
                        if (resp.SubErrMsg != null && !errmsg.Contains(resp.SubErrMsg)) errmsg = errmsg + resp.SubErrMsg + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            //添加产品已存在类   采用E-mail形式  不写日志
                            if (!resp.SubErrMsg.Contains("重复"))
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>TALRIBEX 运行ItemAddResponse时出错:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("出错信息:" + resp.SubErrMsg);
                                sb.AppendLine("</br>");
                                // A null Image means the photo file was missing, so the email adds
                                // a hint naming the default colour that was looked up.
                                if (ItemAdd.Image == null)
                                {
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("TIPS :该款号的默认颜色" + defaultColr + "色在IMGSERVER01上找不到??_1_2_1_1000_1000的实物图");
                                    sb.AppendLine("</br>");
                                }
                                sb.AppendLine("详细参数: ");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品名称: " + ItemAdd.Title);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Cid= " + ItemAdd.Cid);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品OuterId= " + ItemAdd.OuterId);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Type: " + ItemAdd.Type);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品新旧程度: " + ItemAdd.StuffStatus);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品价格: " + ItemAdd.Price + "元");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品所在地: 广东广州");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品描述: " + ItemAdd.Desc);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作人:" + System.Environment.UserName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作机号:" + System.Environment.MachineName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");


                                ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"),
                                          Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"),
                                          Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"),
                                          "TALRIBEX 运行ItemAddResponse方法时出错",
                                          sb.ToString());
                            }
                        }
                    }
                    else
                    {
                        // Runs only after a successful item add. The call's return value is not
                        // used, and it is keyed on the 11-character style.
                        UnionMallBll.UMProductBLL.Instance.GetSku(TALRIBEXSetting.UNION_MALL_ID, styleID, string.Empty);

                        // The follow-up update uses the OuterId returned by the marketplace, which
                        // is the full original style code.
                        TmallItemUpdate(resp.Item.OuterId, ref errmsg);
                        //淘宝上传新品图片
                        int imageCount = 1;
                        // Image positions 2 to 10 are tried, with the main image already counted
                        // as 1. Each non-empty upload result adds one, and the loop stops once the
                        // count reaches 5. So at most four extra images are uploaded; with fewer
                        // successes, all nine positions are tried.
                        for (int position = 2; position <= 10; position++)
                        {
                            string uploadResult = ItemImangeUpload(resp.Item.NumIid, toStyle, defaultColr, position, ref errmsg, false);
                            if (!string.IsNullOrEmpty(uploadResult))
                            {
                                imageCount++;
                            }
                            if (imageCount == 5)
                            {
                                break;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // This catch covers the whole item stage, including SKU lookup, sell point and
                    // the follow-up update and uploads.
                    if (!errmsg.Contains(exception.Message)) errmsg = errmsg + exception.Message + " ";

                    // On the localized NullReferenceException text, the recovery repeats the
                    // product add, not the item add. Its errors are logged and appended but never
                    // emailed.
                    if (exception.Message.Contains("未将对象引用设置到对象的实例"))
                    {

                        ProductAddResponse response = TaobaoClient.Instance.SyncClient.ProductAddExecute2(
                            ProductAdd.Cid.Value, item, ProductAdd.OuterId, ProductAdd.Props,
                            ProductAdd.Binds ?? "", ProductAdd.SaleProps,
                            ProductAdd.CustomerProps, ProductAdd.Price, ProductAdd.Name, ProductAdd.Desc, false,
                            ProductAdd.MarketTime.HasValue ? ProductAdd.MarketTime.ToString() : "",
                            ProductAdd.PropertyAlias ?? "", ProductAdd.PackingList ?? "", ProductAdd.ExtraInfo ?? "",
                            ProductAdd.MarketId ?? "", ProductAdd.SellPt ?? "",
                            ProductAdd.TemplateId.HasValue ? long.Parse(ProductAdd.TemplateId.ToString()) : 0L,
                            ProductAdd.SuiteItemsStr ?? "", false, TALRIBEXSetting.UNION_MALL_NAME);
                        if (response.IsError)
                        {
                            Log("Taobao ItemAdd error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                            if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";
                        }
                    }
                    // Every exception in the item stage is logged, prefixed with the truncated
                    // style code, whether or not the repeat ran.
                    Log(styleID + exception.Message, "F");
                }
                #endregion
            }
            catch (Exception exception)
            {
                // Exceptions from any earlier stage, including a throwing product-add repeat, end
                // here. Unlike the other handlers, this one appends the message without checking
                // for duplicates.
                errmsg = errmsg + exception.Message + " ";
            }

        }
        #endregion 发布款式 END
    }
}
