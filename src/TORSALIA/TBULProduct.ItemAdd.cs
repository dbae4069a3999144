/*
 * Publishes one style to the marketplace in two steps: it first registers a catalogue product
 * through ProductAddExecute2, then lists a sellable item through ItemAddExecute2 that points at
 * that product. Category, price, title, colour, image, description and property strings are
 * gathered from the UnionMallBll lookups, keyed by the style code or by its split/fake
 * replacement. The product id from step one, or one parsed out of an "已有产品ID[...]" error, flows
 * into the item request through hbFakeProduct. Failures are logged, appended to the caller's
 * errmsg, and mailed when the SendEmailStat setting is "Y". A successful item then gets SKUs and
 * up to four extra images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallSync.tmallsync;
using Top.Api.Util;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;

using System.IO; 
using System.Configuration;
using System.Collections;
using UnionMallSync.MALLHTML;
using System.Net;
 
using ImageItem = UnionMallSync.tmallsync.ImageItem;
using TORSALIASetting = UnionMallSync.TORSALIA.TBULSetting;
namespace UnionMallSync.TORSALIA
{
    public partial class TBULProduct : Handler, ISyncProduct
    {

        #region ISyncProduct Members

        /// <summary>
        /// Uses styleID's first 11 characters as the style key and the full string as the outer id.
        /// norPropstat decides whether style-level properties are added to the category's required
        /// properties. errmsg gathers error text for the caller, and each message is added only
        /// once. Substring(0, 11) runs before any try block, so a shorter styleID throws
        /// ArgumentOutOfRangeException straight to the caller.
        /// </summary>
        public void ItemAdd(string styleID, bool norPropstat, ref string errmsg)
        {

            // Seeded from the split-style record when one exists; otherwise filled from the title
            // lookups further down.
            string sname = string.Empty;
            // "0" is a sentinel. A zero price later triggers the style price lookup.
            string price = "0"; 
            string desc = string.Empty;
            
            // Filled from the split-style record first, then from the "UpdateImage" style setting,
            // then from the style's default colour, stopping at the first non-empty value.
            string defaultcolr = string.Empty;
            //吊牌价
            string styleOriPrice;

            // Pairs in the form "pid:value", separated by ';'. The brand and model pairs are
            // appended to it when the category status check fails.
            string customerprops = string.Empty;
            string imagepath;
            long cid;
            bool mustprpchk;
            // pids holds comma-separated property ids, and inputstr holds their values in matching
            // order, for the item's InputPids/InputStr.
            string pids, inputstr;
            string sellercid;
            float perod;
            // Category-required properties, with the optional style properties (propstr) appended
            // when norPropstat is true.
            string allprops;
            string propstr;
            string fullstyle;

            // Product id passed to the item as ProductId. It stays 0 unless the product call
            // succeeds or its error text carries an existing product id.
            long hbFakeProduct = 0;

            // Keeps the untruncated code. It becomes OuterId on both requests and is checked for
            // the "03" combination prefix.
            fullstyle = styleID;
            styleID = styleID.Substring(0, 11);

            string orgstyle = string.Empty;

            string splitstyle = string.Empty;

            string fakestyle = string.Empty;

            // A non-null result marks styleID as a split style. The record supplies the source
            // style, an optional fake style, the default colour, the title and the default price,
            // and the casts assume those keys hold string or decimal values.
            IDictionary has = UnionMallBll.UMProductBLL.Instance.GetSplitStyleProperty(TORSALIASetting.UNION_MALL_ID, styleID);
            if (has != null)
            {
                // orgstyle is set only in this branch. Its emptiness is later used as the "not a
                // split style" test, for the title rewrite and the photo lookup.
                orgstyle = styleID;
                splitstyle = (string)has["sourcestyle"];
                fakestyle = ((string)has["fakestyle"]).Trim();
                defaultcolr = (string)has["defaultcolor"];
                sname = ((string)has["title"]);
                // Formats to two decimals, e.g. 199.5 becomes "199.50".
                price = ((Decimal)has["defaultprice"]).ToString("f2");
            }
            else
            {
                // A plain style acts as its own source style.
                splitstyle = styleID;
            }

            // Every category, price, property and photo lookup below uses this code. A non-empty
            // fakestyle takes precedence over splitstyle, e.g. split "A" with fake "B" queries
            // "B".
            string targetstyle = string.IsNullOrEmpty(fakestyle) ? splitstyle : fakestyle;

            // Any exception up to the end of the method that is not caught by the inner blocks,
            // including a FormatException from long.Parse on a non-numeric category value, lands
            // in the outer catch at the bottom.
            try
            {               
                ///根据款号在我们的TB分类床table中对应好在TB平台的自定义店铺
                cid = long.Parse(UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(TORSALIASetting.UNION_MALL_ID, targetstyle) == string.Empty ? "999" : UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(TORSALIASetting.UNION_MALL_ID, targetstyle));
                // 999 stands for "no default category found". The style is logged and skipped
                // without adding anything to errmsg.
                if (cid == 999)
                {
                    Log(styleID + "没有选择" + TORSALIASetting.UNION_MALL_NAME + "Category", "F");
                    return;
                }

                //TBSTORE是在TB平台的自定义店铺种类，不与预期种类，因为自定义店铺种类在我们系统中没有
                //绝对对应关系，是以平台的编号为区分而已,因为不一样的平台的自定义分类不是同一个系统建
                //的，所以在平台中存在自定义分类的数据，在我们系统中还没有建立起来，而是要在平台建立数
                //据了才能在表table中包含数据
                sellercid = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(TORSALIASetting.UNION_MALL_ID, targetstyle);           


                //获取价格，如果没有价格贴不能继续上传
                if (decimal.Parse(price) == decimal.Zero)
                {
                    // Used only when the split-style record gave no price, or no record existed
                    // and price is still "0".
                    price = UnionMallBll.UMProductBLL.Instance.GetstylePrice(TORSALIASetting.UNION_MALL_ID, targetstyle).ToString("f2");
                }
                // This is the tag price. The ternary here picks the same code as targetstyle.
                styleOriPrice = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(TORSALIASetting.UNION_MALL_ID, string.IsNullOrEmpty(fakestyle) ? splitstyle : fakestyle).ToString("f2");
                // Removes a zero fraction, e.g. "299.00" becomes "299", while "299.50" is left as
                // it is.
                styleOriPrice = styleOriPrice.Replace(".00", "");
                

                // perod is the sale-to-tag price ratio, e.g. 199.50 / 299 ≈ 0.667. The back-order
                // date fetched on the same line is passed on only to the fallback title builder.
                perod = float.Parse(price) / float.Parse(styleOriPrice);                string backorderdate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(targetstyle);
                //3.获取款式的TITLE，如果没有属性上传不到TB
                if (string.IsNullOrEmpty(sname))
                {
                    // Title lookup for targetstyle, called with flags 0, 0. The sell-point lookup
                    // later reuses this method with 1, 0.
                    sname = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(TORSALIASetting.UNION_MALL_ID, targetstyle, 0 ,0);
                }

                // For split styles, the title may name the source or fake style. Their first 8
                // characters are swapped for the original style's first 8 characters, so the
                // listing shows the code being sold.
                if (!string.IsNullOrEmpty(orgstyle) && !string.IsNullOrEmpty(sname))
                {                   
                    // The fake code is replaced first, then the source code. Each Substring(0, 8)
                    // needs at least 8 characters.
                    if (!string.IsNullOrEmpty(fakestyle))                      
                       sname = sname.Replace(fakestyle.Substring(0, 8), orgstyle.Substring(0, 8));
                    
                    sname = sname.Replace(splitstyle.Substring(0, 8), orgstyle.Substring(0, 8));                  
                }

                // Runs only if every lookup above left the title empty. GetTitle then builds a
                // title from the prices, back-order date and style rather than from an existing
                // name.
                if (string.IsNullOrEmpty(sname))
                {
                    sname = Tools.Instance.GetTitle(TORSALIASetting.UNION_MALL_ID, sname, styleOriPrice, price, backorderdate, styleID);
                }

                //获取自定义属性，如果没有型号贴不能上传
                customerprops = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TORSALIASetting.UNION_MALL_ID, cid.ToString(), styleID);
              
                // The "UpdateImage" style setting is keyed by fullstyle, not by the truncated
                // styleID.
                if (string.IsNullOrEmpty(defaultcolr))
                    defaultcolr = UnionMallBll.UMProductBLL.Instance.GetStyleSetting(TORSALIASetting.UNION_MALL_ID, fullstyle, "UpdateImage");


                if (string.IsNullOrEmpty(defaultcolr))
                    defaultcolr = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                //read color style photo as default pic 

                imagepath = TaobaoProduct.GetPhotoPath(TORSALIASetting.UNION_MALL_ID, targetstyle, defaultcolr, 1, string.IsNullOrEmpty(orgstyle) ? false : true, "");
                //5.获取宝贝描述
                WS wws = new WS();
                // The HTML description is fetched for the 11-character styleID. Newlines are
                // stripped next, so the text is sent as a single line.
                desc = wws.GetHtml(TORSALIASetting.UNION_MALL_ID, styleID, "");
                desc = desc.Replace("\n", "");


                //6.1.获取我们控制的自定义属性
                //如果包含严格规则属性值和属性名，需要额外添加进去
                pids = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TORSALIASetting.UNION_MALL_ID, cid.ToString());
                // The first InputStr value is the first 8 characters of fullstyle, which pairs
                // with the first id in pids.
                inputstr = fullstyle.Substring(0, 8);
                // Only the boolean matters here. It picks between the Default_Props path and
                // appending the 20000 brand entry below.
                mustprpchk = UnionMallBll.UMPropertyBLL.Instance.GetbrandStatu(TORSALIASetting.UNION_MALL_ID, "20000", cid.ToString(), "658588667");
                // When the check is false, property 20000 is added to all three strings together
                // so ids and values stay aligned, e.g. pids "p1" becomes "p1,20000", and inputstr
                // gains the matching brand value.
                if (!mustprpchk)
                {
                    pids = pids + ",20000";
                    inputstr = inputstr + ",EULA/尤娜";
                    customerprops = customerprops + ";20000:EULA/尤娜";
               
                    // For these four category ids only, a "型号" (model) entry with the style's
                    // first 8 characters is also appended to inputstr and customerprops.
                    if (cid == 50013618 || cid == 50013617 || cid == 50013619 || cid == 50017668)
                    {
                        inputstr = inputstr + ";型号;" + styleID.Substring(0,8) +";";
                        customerprops = customerprops + ":型号:" + styleID.Substring(0, 8);
                    }
                }
                //6.2.最主要的预设属性和颜色,这里处理规范属性里增加产地属性
                allprops = UnionMallBll.UMPropertyBLL.Instance.GetProductMustProps(cid.ToString());

                // With norPropstat false, only the category's required properties are sent.
                if (norPropstat)
                    propstr = UnionMallBll.UMPropertyBLL.Instance.GetProductProps(TORSALIASetting.UNION_MALL_ID, targetstyle);
                else
                    propstr = string.Empty;


                allprops = allprops + propstr;


                // This request is used as a holder. Its fields are passed one by one to
                // ProductAddExecute2, and unset optional fields are turned into "" or 0.
                ProductAddRequest request = new ProductAddRequest();

                //必要字段赋值

                //类目编号:
                request.Cid = cid;

                //商家对产品的编码：
                request.OuterId = fullstyle;
                //产品名称：
                request.Name = sname;

                //产品详细描述：
                request.Desc = desc;

                //产品的价格
                request.Price = price;

                //CustomerProps
                request.CustomerProps = customerprops;


                //如果是严格属性加上固定的Tmall不强制属性：
                if (mustprpchk)
                {
                    // When the status check is true, the fixed Default_Props prefix goes in front
                    // of the category and style properties.
                    request.Props = TORSALIASetting.Default_Props + allprops;
                }
                else
                {
                    // allprops already ends with propstr, so this amounts to allprops being
                    // non-empty. Otherwise Props stays null.
                    if ((allprops != string.Empty) || (propstr != string.Empty)) request.Props = allprops;
                }


                //图片检查
                ImageItem imagei = new ImageItem();

                // The picture is attached only if the local file exists. Otherwise imagei stays
                // empty and request.Image stays null.
                if (System.IO.File.Exists(imagepath))
                {
                    System.IO.FileInfo finfo = new System.IO.FileInfo(imagepath);
                    FileItem fi = new FileItem(finfo);
                    request.Image = fi;
                    imagei.FileName = finfo.Name;
                    imagei.ImageUrl = ConvertUrl(fi.GetFileName());
                }
                // A failure here does not stop the item step. The item is then sent with
                // hbFakeProduct still 0, unless an existing id was recovered.
                try
                {
                    // Execute the API and receive the API Response object
                    ProductAddResponse productAdd = TaobaoClient.Instance.SyncClient.ProductAddExecute2(request.Cid.Value, imagei, request.OuterId, request.Props, request.Binds == null ? "" : request.Binds, request.SaleProps == null ? "" : request.SaleProps, request.CustomerProps, request.Price, request.Name, request.Desc, false, !request.MarketTime.HasValue ? "" : request.MarketTime.ToString(), request.PropertyAlias == null ? "" : request.PropertyAlias, request.PackingList == null ? "" : request.PackingList, request.ExtraInfo == null ? "" : request.ExtraInfo, request.MarketId == null ? "" : request.MarketId, request.SellPt == null ? "" : request.SellPt, request.TemplateId == null ? 0 : long.Parse(request.TemplateId.ToString()), request.SuiteItemsStr == null ? "" : request.SuiteItemsStr, false, TORSALIASetting.UNION_MALL_NAME);
                    // On an error response, ErrMsg and ErrCode go to the log, and SubErrMsg goes
                    // into errmsg.
                    if (productAdd.IsError)
                    {
                        Log("Taobao ItemAdd error msg:" + productAdd.ErrMsg + "; error code: " + productAdd.ErrCode, "F");
                        if (productAdd.SubErrMsg != null && !errmsg.Contains(productAdd.SubErrMsg))
                            errmsg = errmsg + productAdd.SubErrMsg + " ";  
              
                        // The check reads the whole accumulated errmsg, not only this response, so
                        // text left by earlier calls can also supply a product id.
                        if (errmsg.Contains("已有产品ID"))
                        {
                            // "已有产品ID[" is 7 characters, so +7 starts right after the bracket. For
                            // example, "...已有产品ID[12345]..." yields "12345", which is parsed into
                            // hbFakeProduct.
                            if (errmsg.IndexOf("已有产品ID[") > 0)
                            {
                                string productid = errmsg.Substring(errmsg.IndexOf("已有产品ID[") + 7);
                                productid = productid.Substring(0, productid.IndexOf("]"));
                                hbFakeProduct = long.Parse(productid);
                            }


                        }

                        // Mail is sent only when the app setting is exactly "Y". Sub-errors
                        // containing "重复" (duplicate) are left out so repeated runs do not mail
                        // the same failure again.
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            //提供一部分错误信息可以不一直发送邮件
                            if (!productAdd.SubErrMsg.Contains("重复"))
                            {
                                StringBuilder productbody = new StringBuilder();
                                productbody.AppendLine("<span>TORSALIA 运行ProductAddResponse时出错:");
                                productbody.AppendLine("</br>");
                                productbody.AppendLine("出错信息:" + productAdd.SubErrMsg);
                                productbody.AppendLine("</br>");
                                productbody.AppendLine("详细参数: ");
                                productbody.AppendLine("</br>");
                                productbody.AppendLine("商品名称: " + request.Name);
                                productbody.AppendLine("</br>");
                                productbody.AppendLine("商品Cid= " + request.Cid);
                                productbody.AppendLine("</br>");
                                productbody.AppendLine("商品OuterId= " + request.OuterId);
                                productbody.AppendLine("</br>");
                                productbody.AppendLine("商品价格: " + request.Price + "元");
                                productbody.AppendLine("</br>");
                                productbody.AppendLine("商品属性: " + request.CustomerProps);
                                productbody.AppendLine("</br>");
                                productbody.AppendLine("商品描述: " + request.Desc);
                                productbody.AppendLine("</br>");
                                productbody.AppendLine("操作人: " + System.Environment.UserName);
                                productbody.AppendLine("</br>");
                                productbody.AppendLine("操作机号: " + System.Environment.MachineName);
                                productbody.AppendLine("</br>");
                                productbody.AppendLine("</span>");
                                // The F, T and C role lists from GetEmailRole are passed as the
                                // first three arguments of ErrSendMail, followed by the subject
                                // and the HTML body built above.
                                ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                                "TORSALIA 运行ProductAddResponse方法时出错", productbody.ToString());
                            }
                        }
                    }
                    else
                    {
                        // A new product id links the item created below to this product.
                        hbFakeProduct = productAdd.Product.ProductId;
                    }
                }
                catch (Exception sproductx)
                {
                    // Exceptions from the product call are recorded once in errmsg and not
                    // rethrown.
                    if (!errmsg.Contains(sproductx.Message))
                        errmsg = errmsg + sproductx.Message + " ";
                    // The text matched here is the Chinese-localized .NET null-reference message.
                    // Only that exception triggers one more ProductAddExecute2 call with the same
                    // fields, and the same error handling follows it.
                    if (sproductx.Message.Contains("未将对象引用设置到对象的实例"))
                    {
                        ProductAddResponse productAdd = TaobaoClient.Instance.SyncClient.ProductAddExecute2(request.Cid.Value, imagei, request.OuterId, request.Props, request.Binds == null ? "" : request.Binds, request.SaleProps, request.CustomerProps, request.Price, request.Name, request.Desc, false, !request.MarketTime.HasValue ? "" : request.MarketTime.ToString(), request.PropertyAlias == null ? "" : request.PropertyAlias, request.PackingList == null ? "" : request.PackingList, request.ExtraInfo == null ? "" : request.ExtraInfo, request.MarketId == null ? "" : request.MarketId, request.SellPt == null ? "" : request.SellPt, request.TemplateId == null ? 0 : long.Parse(request.TemplateId.ToString()), request.SuiteItemsStr == null ? "" : request.SuiteItemsStr, false, TORSALIASetting.UNION_MALL_NAME);
                        if (productAdd.IsError)
                        {
                            Log("Taobao ItemAdd error msg:" + productAdd.ErrMsg + "; error code: " + productAdd.ErrCode, "F");
                            if (productAdd.SubErrMsg != null && !errmsg.Contains(productAdd.SubErrMsg))
                                errmsg = errmsg + productAdd.SubErrMsg + " ";  
              
                            if (errmsg.Contains("已有产品ID"))
                            {
                                if (errmsg.IndexOf("已有产品ID[") > 0)
                                {
                                    string productid = errmsg.Substring(errmsg.IndexOf("已有产品ID[") + 7);
                                    productid = productid.Substring(0, productid.IndexOf("]"));
                                    // A product id recovered on the retry also feeds into
                                    // requestx.ProductId.
                                    hbFakeProduct = long.Parse(productid);
                                }


                            }

                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                //提供一部分错误信息可以不一直发送邮件
                                if (!productAdd.SubErrMsg.Contains("重复"))
                                {
                                    StringBuilder productbody = new StringBuilder();
                                    productbody.AppendLine("<span>TORSALIA 运行ProductAddResponse时出错:");
                                    productbody.AppendLine("</br>");
                                    productbody.AppendLine("出错信息:" + productAdd.SubErrMsg);
                                    productbody.AppendLine("</br>");
                                    productbody.AppendLine("详细参数: ");
                                    productbody.AppendLine("</br>");
                                    productbody.AppendLine("商品名称: " + request.Name);
                                    productbody.AppendLine("</br>");
                                    productbody.AppendLine("商品Cid= " + request.Cid);
                                    productbody.AppendLine("</br>");
                                    productbody.AppendLine("商品OuterId= " + request.OuterId);
                                    productbody.AppendLine("</br>");
                                    productbody.AppendLine("商品价格: " + request.Price + "元");
                                    productbody.AppendLine("</br>");
                                    productbody.AppendLine("商品属性: " + request.CustomerProps);
                                    productbody.AppendLine("</br>");
                                    productbody.AppendLine("商品描述: " + request.Desc);
                                    productbody.AppendLine("</br>");
                                    productbody.AppendLine("操作人: " + System.Environment.UserName);
                                    productbody.AppendLine("</br>");
                                    productbody.AppendLine("操作机号: " + System.Environment.MachineName);
                                    productbody.AppendLine("</br>");
                                    productbody.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                                    Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                                    "TORSALIA 运行ProductAddResponse方法时出错", productbody.ToString());
                                }
                            }
                        }
                        else
                        {
                            // A successful retry supplies the product id just as a first-attempt
                            // success does.
                            hbFakeProduct = productAdd.Product.ProductId;
                        }
                    }
                }


                //8.开始构造API的对象参数
                try
                {
                    // As with the product request, this object only collects values.
                    // ItemAddExecute2 receives them as separate arguments.
                    ItemAddRequest requestx = new ItemAddRequest();
                    //类目编号:
                    requestx.Cid = cid;

                    //商家对产品的编码：
                    requestx.OuterId = fullstyle;

                    // Carries the brand and model entries added when the category status check was
                    // false.
                    requestx.InputPids = pids;
                    requestx.InputStr = inputstr;

                    //产品状态：onsale出售中，instock仓库中
                    requestx.ApproveStatus = "onsale";

                    //是否有折扣:
                    requestx.HasDiscount = false;

                    //如果是严格属性加上固定的Tmall不强制属性：
                    if (mustprpchk)
                    {
                        requestx.Props = TORSALIASetting.Default_Props + allprops;
                    }
                    else
                    {
                        if ((allprops != string.Empty) || (propstr != string.Empty)) requestx.Props = allprops;
                    }

                    //新增产品库存数量，购买者拍下商品减库存方式下表示出售的商品数量( = skus的quantity之和)。
                    //单个SKU不用赋数量
                    requestx.Num = 1;

                    //产品价格：
                    requestx.Price = price;

                    //新增产品类型，fixed为一口价(需要提供Price)，auction为拍卖(需要提供InputStr)。
                    requestx.Type = "fixed";

                    //4.有新旧属性
                    requestx.StuffStatus = "new";

                    //5.宝贝标题:Store[TBPLATFORMCODE: TBSTORE].Name
                    requestx.Title = sname;

                    //6.宝贝描述
                    requestx.Desc = desc;

                    //7.宝贝所在地-省份
                    requestx.LocationState = "广东";
                    //8.宝贝所在地-城市：
                    requestx.LocationCity = "广州";

                    //9.物流费用承担方式：
                    requestx.FreightPayer = "buyer";

                    //运费模板ID int validate:required  
                    requestx.PostageId = TORSALIASetting.PostageID;

                    //有无发票：
                    requestx.HasInvoice = true;

                    //发布周期:14
                    requestx.ValidThru = 14;

                    //是否有保修： 
                    requestx.HasWarranty = false;

                    //是否橱窗推荐:
                    requestx.HasShowcase = true;

                    //是否有折扣:
                    requestx.HasDiscount = false;

                    //宝贝积分
                    requestx.AuctionPoint = 5;

                    //卖家店铺内宝贝类目:
                    requestx.SellerCids = sellercid;

                    //库存计数方式。1表示”拍下减库存”，0(默认)表示”买家付款减库存”
                    requestx.SubStock = 1;

                    // 0 when neither product call produced or revealed a product id.
                    requestx.ProductId = hbFakeProduct;

                    
                    // Holds the sell-point text, not a style code.
                    String fakeOldStyle;

                    // Left unassigned if an exception is thrown before the call, which sends
                    // control to the catch below.
                    ItemAddResponse itemAdd;

                    //组合或新款直接到新建SKU
                    if (fullstyle.Substring(0, 2) == "03")
                    {
                        IDictionary comboskus = AddSkuInExistsItemProp(fullstyle, cid, price);
                        requestx.SkuOuterIds = comboskus["outids"].ToString();
                        requestx.SkuQuantities = comboskus["skuQutys"].ToString();
                        requestx.SkuPrices = comboskus["skuPrices"].ToString();
                        requestx.SkuProperties = comboskus["skuProps"].ToString();
                    }

                    // A fresh ImageItem, so the picture from the product step is not reused if the
                    // file has since been removed.
                    imagei = new ImageItem();
                    if (System.IO.File.Exists(imagepath))
                    {
                        System.IO.FileInfo finfo = new System.IO.FileInfo(imagepath);
                        FileItem fi = new FileItem(finfo);
                        requestx.Image = fi;
                        imagei.FileName = finfo.Name;
                        imagei.ImageUrl = ConvertUrl(fi.GetFileName());
                    }

                    // Starts empty, so the sell-point title lookup below always runs.
                    fakeOldStyle = "";

                    //获取卖点，如果没有卖点，判断当前描述是否少于150个字符
                    if (string.IsNullOrEmpty(fakeOldStyle))
                    {
                        // The sell point comes from the special-title lookup with flag 1, using
                        // the first 11 characters of targetstyle.
                        fakeOldStyle = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(TORSALIASetting.UNION_MALL_ID, targetstyle.Substring(0, 11),1 ,0);
                    }
                    if (string.IsNullOrEmpty(fakeOldStyle))
                    {
                        // Fallback: the style description is used as the sell point only if
                        // GetLength reports 150 or less, with CR and LF removed.
                        string styleDesc = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(targetstyle.Substring(0, 11));
                        if (Tools.Instance.GetLength(styleDesc) <= 150)
                        {
                            fakeOldStyle = styleDesc;
                            // "\r\n" is removed before lone "\r" and "\n", so every kind of line
                            // break is gone.
                            fakeOldStyle = fakeOldStyle.Replace("\r\n", "");
                            fakeOldStyle = fakeOldStyle.Replace("\r", "");
                            fakeOldStyle = fakeOldStyle.Replace("\n", "");

                        }
                    }
                    //获取卖点^
                    requestx.SellPoint = fakeOldStyle;

                    // Execute the API and receive the API Response object
                    itemAdd = TaobaoClient.Instance.SyncClient.ItemAddExecute2(requestx.Num.Value, requestx.Price, requestx.Type, Stuff_Status.NEW, requestx.Title, requestx.Desc, requestx.LocationState, requestx.LocationCity, requestx.Cid.Value, Approve_Status.ONSALE, requestx.Props, requestx.FreightPayer.ToUpper() == "BUYER" ? Freight_Payer.BUYER : Freight_Payer.SELLER, requestx.ValidThru.Value, !requestx.HasInvoice.HasValue ? "" : requestx.HasInvoice.Value.ToString(), !requestx.HasWarranty.HasValue ? "" : requestx.HasWarranty.Value.ToString(), !requestx.HasShowcase.HasValue ? "" : requestx.HasShowcase.Value.ToString(), requestx.SellerCids, !requestx.HasDiscount.HasValue ? "" : requestx.HasDiscount.Value.ToString(), !requestx.PostageId.HasValue ? 0 : requestx.PostageId.Value, imagei, !requestx.AuctionPoint.HasValue ? 0 : requestx.AuctionPoint.Value, requestx.PropertyAlias == null ? "" : requestx.PropertyAlias, requestx.InputPids == null ? "" : requestx.InputPids, requestx.SkuProperties == null ? "" : requestx.SkuProperties, requestx.SkuQuantities == null ? "" : requestx.SkuQuantities, requestx.SkuPrices == null ? "" : requestx.SkuPrices, requestx.SkuOuterIds == null ? "" : requestx.SkuOuterIds, requestx.OuterId, !requestx.ProductId.HasValue ? 0 : requestx.ProductId.Value, requestx.InputStr == null ? "" : requestx.InputStr, !requestx.SellPromise.HasValue ? "" : requestx.SellPromise.Value.ToString(), !requestx.SubStock.HasValue ? 0 : requestx.SubStock.Value, requestx.ChangeProp == null ? "" : requestx.ChangeProp, requestx.SellPoint == null ? "" : requestx.SellPoint, requestx.DescModules == null ? "" : requestx.DescModules, requestx.IsOffline == null ? "" : requestx.IsOffline, requestx.Barcode == null ? "" : requestx.Barcode, requestx.SkuBarcode == null ? "" : requestx.SkuBarcode, TORSALIASetting.UNION_MALL_NAME, Dns.GetHostName());
                    // Errors are handled like the product step, but without parsing a product id,
                    // and the mail adds a hint when no local picture was attached.
                    if (itemAdd.IsError)
                    {
                        Log("Taobao ItemAdd error msg:" + itemAdd.ErrMsg + "; error code: " + itemAdd.ErrCode, "F");
                        if (itemAdd.SubErrMsg != null && !errmsg.Contains(itemAdd.SubErrMsg))
                            errmsg = errmsg + itemAdd.SubErrMsg + " ";

                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            //提供一部分错误信息可以不一直发送邮件
                            if (!itemAdd.SubErrMsg.Contains("重复"))
                            {
                                StringBuilder itembody = new StringBuilder();
                                itembody.AppendLine("<span>TORSALIA 运行ItemAddResponse时出错:");
                                itembody.AppendLine("</br>");
                                itembody.AppendLine("出错信息:" + itemAdd.SubErrMsg);
                                itembody.AppendLine("</br>");
                               
                                // requestx.Image is null only when the default-colour photo file
                                // was not found.
                                if (requestx.Image == null)
                                {
                                    itembody.AppendLine("</br>");
                                    itembody.AppendLine("TIPS :该款号的默认颜色" + defaultcolr + "色在photosrv15.example上找不到??_1_2_1_1000_1000的实物图");
                                    itembody.AppendLine("</br>");
                                }
                                itembody.AppendLine("详细参数: ");
                                itembody.AppendLine("</br>");
                                itembody.AppendLine("商品名称: " + requestx.Title);
                                itembody.AppendLine("</br>");
                                itembody.AppendLine("商品Cid= " + requestx.Cid);
                                itembody.AppendLine("</br>");
                                itembody.AppendLine("商品OuterId= " + requestx.OuterId);
                                itembody.AppendLine("</br>");
                                itembody.AppendLine("商品Type: " + requestx.Type);
                                itembody.AppendLine("</br>");
                                itembody.AppendLine("商品新旧程度: " + requestx.StuffStatus);
                                itembody.AppendLine("</br>");
                                itembody.AppendLine("商品价格: " + requestx.Price + "元");
                                itembody.AppendLine("</br>");
                                itembody.AppendLine("商品所在地: 广东广州");
                                itembody.AppendLine("</br>");
                                itembody.AppendLine("商品描述: " + requestx.Desc);
                                itembody.AppendLine("</br>");
                                itembody.AppendLine("操作人:" + System.Environment.UserName);
                                itembody.AppendLine("</br>");
                                itembody.AppendLine("操作机号:" + System.Environment.MachineName);
                                itembody.AppendLine("</br>");
                                itembody.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"),
                               "TORSALIA 运行ItemAddResponse方法时出错", itembody.ToString());
                            }
                        }
                    }
                    else
                    {
                        // Both branches call GetSku with the 11-character styleID and an empty
                        // third argument before SKUs are added to the new item.
                        if (itemAdd.Item.OuterId == null)
                        {
                            UnionMallBll.UMProductBLL.Instance.GetSku(TORSALIASetting.UNION_MALL_ID, styleID, string.Empty);
                        }
                        else
                            UnionMallBll.UMProductBLL.Instance.GetSku(TORSALIASetting.UNION_MALL_ID, styleID, string.Empty);

                        // NumIid is the id of the listing just created. SKU errors are appended to
                        // the same errmsg.
                        AddSkuInExistsItem(itemAdd.Item.NumIid, ref errmsg);

                        // Counts pictures on the item and starts at 1 for the main image.
                        int cataloguenumber = 1;

                        // Tries photo slots 2 to 10 and stops once 5 pictures are present. For
                        // example, if uploads succeed at slots 2, 3, 5 and 6, the count reaches 5
                        // at slot 6 and the loop ends. Failed slots are passed over.
                        for (int i = 2; i <= 10; i++)
                        {

                            // A non-empty return is counted as an upload that worked.
                            var currentimage = ItemImangeUpload(itemAdd.Item.NumIid, targetstyle, defaultcolr, i, ref errmsg, false);
                            if (!string.IsNullOrEmpty(currentimage))
                            {
                                cataloguenumber++;
                            }
                            if (cataloguenumber == 5)
                            {
                                break;
                            }

                        }

                    }
                }

                catch (Exception sitemx)
                {
                    // Item-step exceptions are recorded once in errmsg and logged with the style
                    // code, and are not rethrown.
                    if (!errmsg.Contains(sitemx.Message))
                        errmsg = errmsg + sitemx.Message + " ";

                    // On the localized null-reference message, ProductAddExecute2 is retried. Only
                    // its errors are recorded, and no new item call follows.
                    if (sitemx.Message.Contains("未将对象引用设置到对象的实例"))
                    {
                        ProductAddResponse productAdd = TaobaoClient.Instance.SyncClient.ProductAddExecute2(request.Cid.Value, imagei, request.OuterId, request.Props, request.Binds == null ? "" : request.Binds, request.SaleProps, request.CustomerProps, request.Price, request.Name, request.Desc, false, !request.MarketTime.HasValue ? "" : request.MarketTime.ToString(), request.PropertyAlias == null ? "" : request.PropertyAlias, request.PackingList == null ? "" : request.PackingList, request.ExtraInfo == null ? "" : request.ExtraInfo, request.MarketId == null ? "" : request.MarketId, request.SellPt == null ? "" : request.SellPt, request.TemplateId == null ? 0 : long.Parse(request.TemplateId.ToString()), request.SuiteItemsStr == null ? "" : request.SuiteItemsStr, false, TORSALIASetting.UNION_MALL_NAME);
                        if (productAdd.IsError)
                        {
                            Log("Taobao ItemAdd error msg:" + productAdd.ErrMsg + "; error code: " + productAdd.ErrCode, "F");
                            if (productAdd.SubErrMsg != null && !errmsg.Contains(productAdd.SubErrMsg))
                                errmsg = errmsg + productAdd.SubErrMsg + " ";
                        }
                    }
                    // Runs for every exception caught here, whether or not the retry above
                    // happened.
                    Log(styleID + sitemx.Message, "F");
                }

            }
            catch (Exception tex)
            {
                // Unlike the inner handlers, this appends the message without checking whether
                // errmsg already contains it.
                errmsg = errmsg + tex.Message + " ";
            }
        }

        #endregion
    }
}
