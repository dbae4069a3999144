/*
 * Publishes one style to the Taobao/Tmall open platform. TmallProductAdd posts a schema-based
 * product and returns its product id. ItemAdd registers a catalog product, then lists a sale item
 * and attaches SKUs and extra images to it. Both methods cut the style code to 11 characters,
 * resolve split-style data and pick styleForPrice, which keys every category, price, property and
 * photo lookup in the UMProductBLL, UMCategoryBLL and UMPropertyBLL singletons. Results are joined
 * into comma- or semicolon-separated request strings. In ItemAdd, failures are logged, added to
 * the caller's errmsg without repeats and, when configured, mailed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Services;
using Top.Api.Util;
using Top.Schema.Factory;
using Top.Schema.Fields;
using Top.Schema.Rules;
using Rule = Top.Schema.Rules.Rule;
using Top.Schema.Values;
using System.Net.Mail;
using System.Text;
using System.Collections;
using System.IO;
using UnionMallEntity;
using UnionMallBll;


using System.Xml.Serialization;
using System.Configuration;
using System.Linq;
namespace UnionMallSync
{
    public partial class TaobaoProduct : Handler,ISyncProduct
    {
        /// <summary>
        /// Registers a product through the schema-based Tmall API and returns the product_id read
        /// from the response. It returns an empty string when the category is unset, when the call
        /// reports an error, or when anything inside the try block throws. The 11-character code
        /// drives the split-style and category lookups, while the full code supplies the
        /// 8-character model value.
        /// </summary>
        public string TmallProductAdd(string styleID, ref string errmsg)
        {
            string title = string.Empty;
            string suggestWords;
            long cid;
            string marketPrice;
            string strPrice = "0";
            string customerProps;
            string picturePath;
            string stylecolor = string.Empty;
            string inputPids, inputStr;
            string buyerCat = string.Empty;
            string description;
            bool hastgModelBrandProp;
            string mustProps, ruleProps;
            float discount;

            // PstyleID keeps the full code as passed in, and styleID is cut to its first 11
            // characters. A shorter input throws ArgumentOutOfRangeException here, outside the try
            // block, so the exception reaches the caller.
            string PstyleID = styleID;
            styleID = styleID.Substring(0, 11);

            // 是否是拆分款号的款      
            string MinstyleID = "";
            string SplitStyle = string.Empty;
            string SourceStyle = string.Empty;
            string FakeStyle = string.Empty;
            string styleForPrice = string.Empty;

            // A non-null dictionary marks a split style: its source style, optional fake style,
            // default colour, title and default price replace the normal lookups. Null means
            // styleID is its own source. The casts throw if the stored values are not string and
            // decimal, and since this runs before the try block, that exception also reaches the
            // caller.
            IDictionary SplitStyleDic = UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID, styleID);
            if (SplitStyleDic != null)
            {
                SplitStyle = styleID;
                SourceStyle = (string)SplitStyleDic["sourcestyle"];
                FakeStyle = ((string)SplitStyleDic["fakestyle"]).Trim();
                stylecolor = (string)SplitStyleDic["defaultcolor"];
                title = (string)SplitStyleDic["title"];
                strPrice = ((decimal)SplitStyleDic["defaultprice"]).ToString("f2");
            }
            else
            {
                SourceStyle = styleID;
            }

            // The fake style takes priority over the source style. This code keys the category,
            // price, property and photo lookups below, so a split style reuses the data of the
            // style it came from.
            styleForPrice = string.IsNullOrEmpty(FakeStyle) ? SourceStyle : FakeStyle;

            // Any exception inside this block ends the method with the empty result, and nothing
            // is logged.
            try
            {
                // An empty default category is mapped to the sentinel 999, which is logged and
                // ends the method. A non-numeric category makes long.Parse throw into the catch
                // below.
                cid = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(TaobaoSetting.UNION_MALL_ID, styleForPrice) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(TaobaoSetting.UNION_MALL_ID, styleForPrice));
                if (cid == 999)
                {
                    Log(styleID + "没有选择" + TaobaoSetting.UNION_MALL_NAME + "Category", "F");
                    return string.Empty;
                }
                buyerCat = UMCategoryBLL.Instance.GetItemCustomerCategory(TaobaoSetting.UNION_MALL_ID, styleForPrice);
                // A split style's own default price is kept unless it is zero. Otherwise, and
                // always for an ordinary style because strPrice starts as "0", the original price
                // of styleForPrice is used.
                if (decimal.Parse(strPrice) == 0)
                {
                    strPrice = UMProductBLL.Instance.GetstyleOriPrice(TaobaoSetting.UNION_MALL_ID, styleForPrice).ToString("f2");
                }
                marketPrice = UMProductBLL.Instance.GetstyleOriPrice(TaobaoSetting.UNION_MALL_ID, string.IsNullOrEmpty(FakeStyle) ? SourceStyle : FakeStyle).ToString("f2");//获取附属款或原款风格吊牌价
                // With exactly two decimals, only a whole amount carries ".00". So 199.00 becomes
                // 199, while 199.50 is left as is.
                marketPrice = marketPrice.Replace(".00", "");
                discount = (float.Parse(strPrice) / float.Parse(marketPrice));

                customerProps = UMPropertyBLL.Instance.GetItemCustomerProps(TaobaoSetting.UNION_MALL_ID, cid.ToString(), styleID);//获取系统自定义属性            

                // Colour falls back in this order: the split style's default colour, then the
                // UpdateImage setting stored for the full code, then the default colour of the
                // 11-character code.
                if (string.IsNullOrEmpty(stylecolor))
                    stylecolor = UMProductBLL.Instance.GetStyleSetting(TaobaoSetting.UNION_MALL_ID, PstyleID, "UpdateImage");
                if (string.IsNullOrEmpty(stylecolor))
                    stylecolor = UMProductBLL.Instance.GetStyleDefaultColr(styleID);


                inputPids = UMPropertyBLL.Instance.GetItemCustomerProps(TaobaoSetting.UNION_MALL_ID, cid.ToString());
                // inputPids and inputStr are parallel comma-separated lists of property ids and
                // their free-text values. The first value is the 8-character model prefix of the
                // full code.
                inputStr = PstyleID.Substring(0, 8);//"型号"为自定义属性，值也为自定义

                // When GetbrandStatu returns false, property 20000 is appended by hand to
                // inputPids, inputStr and customerProps with a fixed value, so the platform
                // receives it as an input property.
                hastgModelBrandProp = UMPropertyBLL.Instance.GetbrandStatu(TaobaoSetting.UNION_MALL_ID, "20000", cid.ToString(), "29485");
                if (!hastgModelBrandProp)
                {
                    inputPids = inputPids + ",20000";
                    inputStr = inputStr + ",Contoso/康拓索";
                    customerProps = customerProps + ";20000:Contoso/康拓索";
                    // For these five category ids, a model entry built from the first 8 characters
                    // of styleID is appended as well.
                    if (cid == 50013618 || cid == 50013617 || cid == 50013619 || cid == 50017668 || cid == 50010518)
                    {
                        inputStr = inputStr + ";型号;" + styleID.Substring(0, 8) + ";";
                        customerProps = customerProps + ":型号:" + styleID.Substring(0, 8);
                    }
                }
                mustProps = UMPropertyBLL.Instance.GetProductMustProps(cid.ToString());
                // dt holds the stored property rows for styleForPrice, one row per value, and is
                // matched below on its Property and Propvalue columns.
                System.Data.DataTable dt = UMPropertyBLL.Instance.GetProductPropsDT(TaobaoSetting.UNION_MALL_ID, styleForPrice);
                string rules = UMProductBLL.Instance.GetProductRuleXml(cid.ToString());

                List<Field> fields = new List<Field>();
                // The category's rule XML is read twice: once into a map keyed by field id, used
                // to fetch and fill fields, and once into an ordered list used to walk every
                // field.
                IDictionary<string, Field> fieldMap = SchemaReader.ReadXmlForMap(rules);
                List<Field> ruleFields = SchemaReader.ReadXmlForList(rules);
                // Only fields that exist in the category schema are filled and added. prop_20000
                // takes the configured TaobaoSetting.Bran_Props value.
                if (fieldMap.ContainsKey("prop_20000"))
                {
                    SingleCheckField singleCheckField = (SingleCheckField)fieldMap["prop_20000"];
                    singleCheckField.SetValue(TaobaoSetting.Bran_Props);
                    fields.Add(singleCheckField);
                }
                // prop_13021751 receives the 8-character prefix of the full code.
                if (fieldMap.ContainsKey("prop_13021751"))
                {
                    InputField inputField = (InputField)fieldMap["prop_13021751"];
                    inputField.Value = PstyleID.Substring(0, 8);
                    fields.Add(inputField);
                }
                if (fieldMap.ContainsKey("market_price"))//吊牌价
                {
                    InputField inputField = (InputField)fieldMap["market_price"];
                    inputField.Value = marketPrice;
                    fields.Add(inputField);
                }
                if (fieldMap.ContainsKey("product_images"))//产品图
                {
                    ComplexField complexField = (ComplexField)fieldMap["product_images"];
                    ComplexValue complexValue = new ComplexValue();
                    // Requests photo position 1 of styleForPrice in the chosen colour. The split
                    // flag and split code go to GetPhotoPath, and the returned local path is
                    // converted to a URL for the schema value.
                    string imgPath = ConvertUrl(GetPhotoPath(TaobaoSetting.UNION_MALL_ID, styleForPrice, stylecolor, 1, string.IsNullOrEmpty(SplitStyle) ? false : true, SplitStyle));
                    complexValue.SetInputFieldValue("product_image_0", imgPath);
                    complexField.SetComplexValue(complexValue);
                    fields.Add(complexField);
                }
                //回写
                foreach (Field f in ruleFields)
                {
                    // Walks the remaining single- and multi-choice fields, skipping prop_20000
                    // because it was filled above. A field with no matching rows in dt is left out
                    // of the request.
                    if ((f.Type.ToString().ToUpper() == "singleCheck".ToUpper() || f.Type.ToString().ToUpper() == "multiCheck".ToUpper()) && f.Id != "prop_20000")
                    {
                        bool isreq = false;
                        foreach (Rule rule in f.GetRules())
                        {
                            if (rule.Name.ToUpper() == "requiredRule".ToUpper() && rule.Value.ToUpper() == "TRUE")//必填字段
                            {
                                isreq = true;
                                break;
                            }
                        }
                        string fieldType = f.Type.ToString();
                        // Schema ids carry a "prop_" prefix, so prop_123 becomes 123 to match the
                        // Property column.
                        string fid = f.Id.Replace("prop_", "");
                        if (fieldMap.ContainsKey(f.Id))
                        {
                            // The id is placed inside a DataTable filter expression in single
                            // quotes, so it must not contain a quote itself.
                            DataRow[] dr = dt.Select("Property='" + fid + "'");
                            if (dr.Length > 0)
                            {
                                // A single-choice field takes only the first matching row. A
                                // multi-choice field takes one Value per row; for example, three
                                // rows for the property give three selected values.
                                if (fieldType == "SINGLECHECK")
                                {
                                    SingleCheckField singleCheckField = (SingleCheckField)fieldMap[f.Id];
                                    singleCheckField.SetValue(dr[0]["Propvalue"].ToString());
                                    fields.Add(singleCheckField);
                                }
                                else if (fieldType == "MULTICHECK")//对多选进行赋值
                                {
                                    MultiCheckField multiCheckField = (MultiCheckField)fieldMap[f.Id];
                                    List<Value> values = new List<Value>();
                                    foreach (DataRow v in dr)
                                    {
                                        values.Add(new Value(v["Propvalue"].ToString()));
                                    }
                                    multiCheckField.SetValues(values);
                                    fields.Add(multiCheckField);
                                }
                            }
                        }
                    }
                }

                // Only the collected fields are serialized, so schema fields not filled above are
                // absent from the submitted XML.
                string xml = SchemaWriter.WriteParamXmlString(fields);
                TmallProductSchemaAddRequest deal = new TmallProductSchemaAddRequest();
                deal.CategoryId = cid;
                deal.XmlData = xml;
                // The call goes through the sync client under the mall name. An error response
                // leaves MinstyleID empty.
                TmallProductSchemaAddResponse rsp = TaobaoClient.Instance.SyncClient.TmallProductSchemaAddExecute(deal, TaobaoSetting.UNION_MALL_NAME);
                if (!rsp.IsError)
                {  //get a success response
                    IDictionary<string, Field> field = SchemaReader.ReadXmlForMap(rsp.AddProductResult);
                    // Assumes the result XML holds a product_id input field; a missing key throws,
                    // and the method then returns an empty string.
                    InputField inputField = (InputField)field["product_id"];

                    MinstyleID = inputField.Value;
                }
            }
            catch (Exception)
            {
            }
            return MinstyleID;


        }

        /// <summary>
        /// Creates the catalog product and then a sale item for a style, appending each platform
        /// message or exception text to errmsg unless it is already there. When norPropstat is
        /// true, the style's stored property string is added to the category's required properties.
        /// A failed product request does not stop the item request. After a successful item add,
        /// SKUs are attached and further images are uploaded.
        /// </summary>
        public void ItemAdd(string styleID, bool norPropstat, ref string errmsg)
        {
            string title = string.Empty;
            string suggestWords;
            long cid;
            string marketPrice;
            string strPrice = "0";
            string customerProps;
            string picturePath;
            string stylecolor = string.Empty;
            string inputPids, inputStr;
            string buyerCat = string.Empty;
            string description;
            bool hastgModelBrandProp;
            string mustProps, ruleProps;
            float discount;

            string PstyleID = styleID;
            // Same 11-character rule as in TmallProductAdd: shorter input throws before the try
            // block and reaches the caller.
            styleID = styleID.Substring(0, 11);

            // 是否是拆分款号的款      
            string MinstyleID = "";
            string SplitStyle = string.Empty;
            string SourceStyle = string.Empty;
            string FakeStyle = string.Empty;
            string styleForPrice = string.Empty;

            IDictionary SplitStyleDic = UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID, styleID);
            if (SplitStyleDic != null)
            {
                SplitStyle = styleID;
                SourceStyle = (string)SplitStyleDic["sourcestyle"];
                FakeStyle = ((string)SplitStyleDic["fakestyle"]).Trim();
                stylecolor = (string)SplitStyleDic["defaultcolor"];
                title = (string)SplitStyleDic["title"];
                strPrice = ((decimal)SplitStyleDic["defaultprice"]).ToString("f2");
            }
            else
            {
                SourceStyle = styleID;
            }

            // As in TmallProductAdd, the fake style takes priority and keys all lookups below.
            styleForPrice = string.IsNullOrEmpty(FakeStyle) ? SourceStyle : FakeStyle;

            try
            {
                // An empty default category becomes 999, is logged, and the method returns with
                // errmsg unchanged. A parse failure reaches the outer catch, which appends the
                // message to errmsg.
                cid = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(TaobaoSetting.UNION_MALL_ID, styleForPrice) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(TaobaoSetting.UNION_MALL_ID, styleForPrice));
                if (cid == 999)
                {
                    Log(styleID + "没有选择" + TaobaoSetting.UNION_MALL_NAME + "Category", "F");
                    return;
                }
                buyerCat = UMCategoryBLL.Instance.GetItemCustomerCategory(TaobaoSetting.UNION_MALL_ID, styleForPrice);
                // A non-zero split-style default price is kept; otherwise the original price of
                // styleForPrice is used, formatted with two decimals.
                if (decimal.Parse(strPrice) == 0)
                {
                    strPrice = UMProductBLL.Instance.GetstyleOriPrice(TaobaoSetting.UNION_MALL_ID, styleForPrice).ToString("f2");
                }
                marketPrice = UMProductBLL.Instance.GetstyleOriPrice(TaobaoSetting.UNION_MALL_ID, string.IsNullOrEmpty(FakeStyle) ? SourceStyle : FakeStyle).ToString("f2");//获取附属款或原款风格吊牌价
                // A whole price loses its ".00", so 199.00 is sent as 199 while 199.50 stays.
                marketPrice = marketPrice.Replace(".00", "");
                discount = (float.Parse(strPrice) / float.Parse(marketPrice));

                // startDate is used only when the title has to be generated below.
                string startDate = UMProductBLL.Instance.GetStyleBackOrderDate(styleForPrice);


                // The title falls back in this order: the split style's title, then the special
                // title stored for styleForPrice, then a title built from head, style name and
                // 8-character code and passed through Tools.GetTitle with prices and date.
                if (string.IsNullOrEmpty(title))
                {
                    title = UMProductBLL.Instance.GetStyleTitleSpecial(TaobaoSetting.UNION_MALL_ID, styleForPrice, 0, 0);
                }
                // A split style reuses its source's title, so the 8-character codes of the fake
                // style and of the source style are swapped for the split code. For example,
                // source S1234567xyz and split T7654321abc turn S1234567 in the title into
                // T7654321.
                if (!string.IsNullOrEmpty(SplitStyle) && !string.IsNullOrEmpty(title))
                {
                    if (!string.IsNullOrEmpty(FakeStyle)) title = title.Replace(FakeStyle.Substring(0, 8), SplitStyle.Substring(0, 8));
                    title = title.Replace(SourceStyle.Substring(0, 8), SplitStyle.Substring(0, 8));
                }
                if (string.IsNullOrEmpty(title))
                {
                    title = UMProductBLL.Instance.GetStyleTitleHead(styleForPrice, TaobaoSetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(styleForPrice) + styleID.Substring(0, 8);
                    title = Tools.Instance.GetTitle(TaobaoSetting.UNION_MALL_ID, title, marketPrice, strPrice, startDate, styleID);

                }
                customerProps = UMPropertyBLL.Instance.GetItemCustomerProps(TaobaoSetting.UNION_MALL_ID, cid.ToString(), styleID);//获取系统自定义属性            

                // Colour falls back from the split default, to the UpdateImage setting of the full
                // code, to the default colour of the 11-character code.
                if (string.IsNullOrEmpty(stylecolor))
                    stylecolor = UMProductBLL.Instance.GetStyleSetting(TaobaoSetting.UNION_MALL_ID, PstyleID, "UpdateImage");
                if (string.IsNullOrEmpty(stylecolor))
                    stylecolor = UMProductBLL.Instance.GetStyleDefaultColr(styleID);

                // picturePath is a local file path; it is checked with File.Exists before being
                // attached to either request.
                picturePath = GetPhotoPath(TaobaoSetting.UNION_MALL_ID, styleForPrice, stylecolor, 1, string.IsNullOrEmpty(SplitStyle) ? false : true, SplitStyle);

                MALLHTML.WS suggestService = new MALLHTML.WS();
                description = suggestService.GetTaoBaoSuggestStyles(styleID);
                // Only line feeds are removed from the returned description; carriage returns
                // stay.
                description = description.Replace("\n", "");

                inputPids = UMPropertyBLL.Instance.GetItemCustomerProps(TaobaoSetting.UNION_MALL_ID, cid.ToString());
                inputStr = PstyleID.Substring(0, 8);//"型号"为自定义属性，值也为自定义

                // When GetbrandStatu returns false, property 20000 is added by hand with a fixed
                // value, and five category ids also get a model entry from the 8-character code.
                hastgModelBrandProp = UMPropertyBLL.Instance.GetbrandStatu(TaobaoSetting.UNION_MALL_ID, "20000", cid.ToString(), "29485");
                if (!hastgModelBrandProp)
                {
                    inputPids = inputPids + ",20000";
                    inputStr = inputStr + ",Contoso/康拓索";
                    customerProps = customerProps + ";20000:Contoso/康拓索";
                    if (cid == 50013618 || cid == 50013617 || cid == 50013619 || cid == 50017668 || cid == 50010518)
                    {
                        inputStr = inputStr + ";型号;" + styleID.Substring(0, 8) + ";";
                        customerProps = customerProps + ":型号:" + styleID.Substring(0, 8);
                    }
                }
                // mustProps ends up as the category's required properties, followed by the stored
                // property string when norPropstat is true. The same combined value goes into both
                // requests.
                mustProps = UMPropertyBLL.Instance.GetProductMustProps(cid.ToString());
                if (norPropstat)
                    ruleProps = UMPropertyBLL.Instance.GetProductProps(TaobaoSetting.UNION_MALL_ID, styleForPrice);
                else
                    ruleProps = string.Empty;
                mustProps = mustProps + ruleProps;

                ProductAddRequest deal = new ProductAddRequest();
                deal.Cid = cid;
                deal.OuterId = PstyleID;
                deal.Name = title;
                deal.Desc = description;
                deal.Price = strPrice;
                deal.CustomerProps = customerProps;
                // When GetbrandStatu returned true, the configured default properties are put in
                // front. Otherwise Props is set only when the combined string is non-empty, since
                // mustProps already contains ruleProps; it stays null when the string is empty.
                if (hastgModelBrandProp)
                {
                    deal.Props = TaobaoSetting.Default_Props + mustProps;
                }
                else
                {
                    if (mustProps != string.Empty || ruleProps != string.Empty)
                        deal.Props = mustProps;
                }

                Top.Api.Util.FileItem fileItem;
                // imageItem carries the file name and URL form of the picture for
                // ProductAddExecute2. Both imageItem and deal.Image stay empty when the file does
                // not exist.
                tmallsync.ImageItem imageItem = new tmallsync.ImageItem();

                if (File.Exists(picturePath))
                {

                    System.IO.FileInfo fileinfo = new System.IO.FileInfo(picturePath);

                    fileItem = new Top.Api.Util.FileItem(fileinfo);
                    deal.Image = fileItem;
                    imageItem.FileName = fileinfo.Name;
                    imageItem.ImageUrl = ConvertUrl(picturePath);
                }

                try
                {
                    // Each optional request property is mapped from null to an empty string or 0
                    // before the call, and TemplateId is converted through ToString and
                    // long.Parse.
                    ProductAddResponse resp = TaobaoClient.Instance.SyncClient.ProductAddExecute2(deal.Cid.Value, imageItem, deal.OuterId, deal.Props, deal.Binds == null ? "" : deal.Binds, deal.SaleProps == null ? "" : deal.SaleProps, deal.CustomerProps, deal.Price, deal.Name, deal.Desc, false, deal.MarketTime == null ? "" : deal.MarketTime.ToString(), deal.PropertyAlias == null ? "" : deal.PropertyAlias, deal.PackingList == null ? "" : deal.PackingList, deal.ExtraInfo == null ? "" : deal.ExtraInfo, deal.MarketId == null ? "" : deal.MarketId, deal.SellPt == null ? "" : deal.SellPt, deal.TemplateId == null ? 0 : long.Parse(deal.TemplateId.ToString()), deal.SuiteItemsStr == null ? "" : deal.SuiteItemsStr, false, TaobaoSetting.UNION_MALL_NAME);
                    if (resp.IsError == true)
                    {

                        Log("Taobao ItemAdd error msg:" + resp.ErrMsg + "; error code: " + resp.ErrCode, "F");
                        // errmsg collects space-separated messages. Each message is added only if
                        // its text is not already contained, so repeated runs with the same errmsg
                        // do not duplicate it.
                        if (resp.SubErrMsg != null && !errmsg.Contains(resp.SubErrMsg)) errmsg = errmsg + resp.SubErrMsg + " ";

                        // This sub-message says a product with the same key property already
                        // exists in the category. The whole errmsg, including any earlier text, is
                        // cleared so an existing product is not reported.
                        if (errmsg.Contains("本类目此关键属性的产品已存在, 不可重复添加-已有产品ID"))
                        {
                            errmsg = string.Empty;
                        }
                        // Mail is sent only when the SendEmailStat app setting is exactly "Y" and
                        // the sub-message does not contain 重复 ("duplicate"). The HTML body lists
                        // the request values plus the current user and machine name.
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            if (!resp.SubErrMsg.Contains("重复"))
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>淘宝 运行ProductAddResponse时出错:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("出错信息:" + resp.SubErrMsg);
                                sb.AppendLine("</br>");
                                sb.AppendLine("详细参数: ");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品名称: " + deal.Name);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Cid= " + deal.Cid);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品OuterId= " + deal.OuterId);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品价格: " + deal.Price + "元");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品属性: " + deal.CustomerProps);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品描述: " + deal.Desc);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作人: " + Environment.UserName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作机号: " + Environment.MachineName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");
                                // GetEmailRole is called with the role codes F, T and C to fill
                                // the three address arguments of ErrSendMail.
                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ProductAddResponse方法时出错", sb.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                    // When the failure text is the Chinese .NET null-reference message, the
                    // product request is sent once more. This second call passes deal.SaleProps as
                    // is, without the null-to-empty mapping, and its errors are logged and mailed
                    // like the first call's.
                    if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                    {
                        ProductAddResponse resp = TaobaoClient.Instance.SyncClient.ProductAddExecute2(deal.Cid.Value, imageItem, deal.OuterId, deal.Props, deal.Binds == null ? "" : deal.Binds, deal.SaleProps, deal.CustomerProps, deal.Price, deal.Name, deal.Desc, false, deal.MarketTime == null ? "" : deal.MarketTime.ToString(), deal.PropertyAlias == null ? "" : deal.PropertyAlias, deal.PackingList == null ? "" : deal.PackingList, deal.ExtraInfo == null ? "" : deal.ExtraInfo, deal.MarketId == null ? "" : deal.MarketId, deal.SellPt == null ? "" : deal.SellPt, deal.TemplateId == null ? 0 : long.Parse(deal.TemplateId.ToString()), deal.SuiteItemsStr == null ? "" : deal.SuiteItemsStr, false, TaobaoSetting.UNION_MALL_NAME);
                        if (resp.IsError == true)
                        {

                            Log("Taobao ItemAdd error msg:" + resp.ErrMsg + "; error code: " + resp.ErrCode, "F");
                            if (resp.SubErrMsg != null && !errmsg.Contains(resp.SubErrMsg)) errmsg = errmsg + resp.SubErrMsg + " ";

                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                if (!resp.SubErrMsg.Contains("重复"))
                                {
                                    StringBuilder sb = new StringBuilder();
                                    sb.AppendLine("<span>淘宝 运行ProductAddResponse时出错:");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("出错信息:" + resp.SubErrMsg);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("详细参数: ");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品名称: " + deal.Name);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Cid= " + deal.Cid);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品OuterId= " + deal.OuterId);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品价格: " + deal.Price + "元");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品属性: " + deal.CustomerProps);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品描述: " + deal.Desc);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作人: " + Environment.UserName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作机号: " + Environment.MachineName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ProductAddResponse方法时出错", sb.ToString());
                                }
                            }
                        }
                    }
                }

                try
                {
                    // The item request repeats the product's category, outer id, properties,
                    // price, title and description. It adds fixed listing values: on sale at once,
                    // quantity 1, fixed-price type, new condition, buyer-paid freight, invoice and
                    // showcase on, and no discount or warranty.
                    ItemAddRequest deal2 = new ItemAddRequest();
                    deal2.Cid = cid;
                    deal2.OuterId = PstyleID;
                    deal2.InputPids = inputPids;
                    deal2.InputStr = inputStr;
                    deal2.ApproveStatus = "onsale";
                    deal2.HasDiscount = false;
                    if (hastgModelBrandProp)
                    {
                        deal2.Props = TaobaoSetting.Default_Props + mustProps;
                    }
                    else
                    {
                        if (mustProps != string.Empty || ruleProps != string.Empty)
                            deal2.Props = mustProps;
                    }
                    deal2.Num = 1;
                    deal2.Price = strPrice;
                    deal2.Type = "fixed";
                    deal2.StuffStatus = "new";
                    deal2.Title = title;
                    deal2.Desc = description;
                    deal2.LocationState = "广东";
                    deal2.LocationCity = "广州";
                    deal2.FreightPayer = "buyer";

                    // PostageId comes from configuration. ValidThru 14 and AuctionPoint 5 are
                    // fixed values, and SellerCids takes the shop category looked up for
                    // styleForPrice.
                    deal2.PostageId = TaobaoSetting.PostageID;
                    deal2.HasInvoice = true;
                    deal2.ValidThru = 14;
                    deal2.HasWarranty = false;
                    deal2.HasShowcase = true;
                    deal2.HasDiscount = false;
                    deal2.AuctionPoint = 5;
                    deal2.SellerCids = buyerCat;
                    deal2.SubStock = 1; //分销标志, 1分销商品，0非分销商品


                    // Only codes beginning with 03 send SKUs with the item. The outids, skuQutys,
                    // skuPrices and skuProps entries from AddSkuInExistsItemProp are copied
                    // verbatim, and a missing key throws into the catch below.
                    if (PstyleID.Substring(0, 2) == "03")
                    {
                        IDictionary skuParamDic = AddSkuInExistsItemProp(PstyleID, cid, strPrice);
                        deal2.SkuOuterIds = skuParamDic["outids"].ToString();
                        deal2.SkuQuantities = skuParamDic["skuQutys"].ToString();
                        deal2.SkuPrices = skuParamDic["skuPrices"].ToString();
                        deal2.SkuProperties = skuParamDic["skuProps"].ToString();
                    }

                    // A fresh imageItem is built for this step. Once execution has passed this
                    // line, the null-reference retry in the catch below sends this instance.
                    imageItem = new tmallsync.ImageItem();
                    if (File.Exists(picturePath))
                    {

                        System.IO.FileInfo fileinfo = new System.IO.FileInfo(picturePath);

                        Top.Api.Util.FileItem fileItem2 = new Top.Api.Util.FileItem(fileinfo);
                        deal2.Image = fileItem2;
                        imageItem.FileName = fileinfo.Name;
                        imageItem.ImageUrl = ConvertUrl(picturePath);
                    }


                    #region 添加sellpoint参数
                    //设置商品卖点
                    string sellPoint = string.Empty;

                    // sellPoint starts empty, so the stored kind-1 special title of the
                    // 11-character style is tried first. This requires styleForPrice to have at
                    // least 11 characters.
                    if (sellPoint == string.Empty)
                    {
                        sellPoint = UMProductBLL.Instance.GetStyleTitleSpecial(TaobaoSetting.UNION_MALL_ID, styleForPrice.Substring(0, 11), 1, 0);
                    }
                    // Falls back to the style description only when Tools.GetLength reports 150 or
                    // less; a longer text leaves the sell point empty. Line breaks are removed as
                    // CRLF first, then lone CR and LF, so no stray character remains.
                    if (string.IsNullOrEmpty(sellPoint))
                    {
                        string suggestContent = UMProductBLL.Instance.GetStyleDesc(styleForPrice.Substring(0, 11));
                        if (Tools.Instance.GetLength(suggestContent) <= 150)
                        {
                            sellPoint = suggestContent;
                            sellPoint = sellPoint.Replace("\r\n", "");
                            sellPoint = sellPoint.Replace("\r", "");
                            sellPoint = sellPoint.Replace("\n", "");
                        }
                    }

                    deal2.SellPoint = sellPoint;
                    #endregion

                    // The item call goes through TopClient with a session key read by
                    // GetSessoinBySQL for the mall, while the product call used the sync client.
                    ItemAddResponse taobaoitemresp = TaobaoAPI.Instance.TopClient.Execute(deal2, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                    if (taobaoitemresp.IsError == true)
                    {
                        Log("Taobao ItemAdd error msg:" + taobaoitemresp.ErrMsg + "; error code: " + taobaoitemresp.ErrCode, "F");
                        // A null sub-message is replaced by the main message so that errmsg, the
                        // duplicate check and the mail text use it.
                        if (taobaoitemresp.SubErrMsg == null) taobaoitemresp.SubErrMsg = taobaoitemresp.ErrMsg;
                        if (!errmsg.Contains(taobaoitemresp.SubErrMsg)) errmsg = errmsg + taobaoitemresp.SubErrMsg + " ";

                    

                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            if (!taobaoitemresp.SubErrMsg.Contains("重复"))
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>淘宝 运行ItemAddResponse时出错:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("出错信息:" + taobaoitemresp.SubErrMsg);
                                sb.AppendLine("</br>");
                                // Without an attached image, the mail adds a hint that the picture
                                // of the default colour could not be found.
                                if (deal2.Image == null)
                                {
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("TIPS :该款号的默认颜色" + stylecolor + "色在photo-server.example上找不到??_1_2_1_1000_1000的实物图");
                                    sb.AppendLine("</br>");
                                }
                                sb.AppendLine("详细参数: ");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品名称: " + deal2.Title);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Cid= " + deal2.Cid);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品OuterId= " + deal2.OuterId);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Type: " + deal2.Type);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品新旧程度: " + deal2.StuffStatus);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品价格: " + deal2.Price + "元");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品所在地: 广东广州");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品描述: " + deal2.Desc);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作人:" + Environment.UserName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作机号:" + Environment.MachineName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemAddResponse方法时出错", sb.ToString());
                            }
                        }
                    }
                    else
                    {
                        // On success, GetSku is called for the 11-character code with the same
                        // arguments in both branches. Then AddSkuInExistsItem attaches SKUs to the
                        // new item by its NumIid.
                        if (taobaoitemresp.Item.OuterId == null)
                        {
                            UMProductBLL.Instance.GetSku(TaobaoSetting.UNION_MALL_ID, styleID, string.Empty);
                        }
                        else UMProductBLL.Instance.GetSku(TaobaoSetting.UNION_MALL_ID, styleID, string.Empty);
                        AddSkuInExistsItem(taobaoitemresp.Item.NumIid, ref errmsg);
                        // zhenhuan is the next image position and starts at 2, because position 1
                        // went with the item. It advances only after an upload that returned
                        // neither empty nor "error", and the loop stops once position 5 is done,
                        // so at most four extra images are uploaded within nine attempts. For
                        // example, if position 3 fails twice, the attempts go 2, 3, 3, 3, 4, 5 and
                        // the loop ends after six tries.
                        int zhenhuan = 2;
                        for (int i = 2; i <= 10; i++)
                        {
                            string uploadResult = string.Empty;
                            uploadResult = ItemImangeUpload(taobaoitemresp.Item.NumIid, styleForPrice, stylecolor, zhenhuan, ref errmsg, false, "");
                            if (!string.IsNullOrEmpty(uploadResult) && uploadResult != "error")
                            {
                                zhenhuan++;
                            }
                            if (zhenhuan == 6) break;
                        }
                    }

                }
                catch (Exception e)
                {
                    // The exception text is added to errmsg once. For the null-reference message,
                    // the product request is sent again with the current imageItem, and its error
                    // sub-message is recorded without mail.
                    if (!errmsg.Contains(e.Message)) errmsg = errmsg + e.Message + " ";
                    if (e.Message.Contains("未将对象引用设置到对象的实例"))
                    {
                        ProductAddResponse prodres = TaobaoClient.Instance.SyncClient.ProductAddExecute2(deal.Cid.Value, imageItem, deal.OuterId, deal.Props, deal.Binds == null ? "" : deal.Binds, deal.SaleProps, deal.CustomerProps, deal.Price, deal.Name, deal.Desc, false, deal.MarketTime == null ? "" : deal.MarketTime.ToString(), deal.PropertyAlias == null ? "" : deal.PropertyAlias, deal.PackingList == null ? "" : deal.PackingList, deal.ExtraInfo == null ? "" : deal.ExtraInfo, deal.MarketId == null ? "" : deal.MarketId, deal.SellPt == null ? "" : deal.SellPt, deal.TemplateId == null ? 0 : long.Parse(deal.TemplateId.ToString()), deal.SuiteItemsStr == null ? "" : deal.SuiteItemsStr, false, TaobaoSetting.UNION_MALL_NAME);
                        if (prodres.IsError == true)
                        {

                            Log("Taobao ItemAdd error msg:" + prodres.ErrMsg + "; error code: " + prodres.ErrCode, "F");
                            if (prodres.SubErrMsg != null && !errmsg.Contains(prodres.SubErrMsg)) errmsg = errmsg + prodres.SubErrMsg + " ";

                        }
                    }
                    // Runs for every exception from the item step, whether or not the product
                    // retry ran, with the 11-character code prepended.
                    Log(styleID + e.Message, "F");
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from the lookups and request building above. Unlike the inner
                // handlers, it appends the message without checking whether errmsg already
                // contains it.
                errmsg = errmsg + ex.Message + " ";
            }
        }
    }






}
