/*
 * Publishes and maintains one mall site's items on Taobao and Tmall through the schema-based TOP
 * calls. TaobaoItemAdd drives a new listing: it resolves the style's category, gets product XML
 * from GenProductAddXml, adds or matches a product, fetches the item-add rules and fills them with
 * GenItemXml. GenItemXml hands every field it does not build itself to GenMatchField.
 * TaobaoItemUpdate and TaobaoItemIncrementUpdate find existing items through GetSearchItem and
 * refill the platform's update rules, in full or for chosen fields. The per-site settings set by
 * the constructor are read by nearly every call, and images go through UploadImageByChannelLocal,
 * which reuses a stored URL before uploading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Configuration;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Domain;
using Top.Api.Util;
using Top.Schema.Enums;
using Top.Schema.Factory;
using Top.Schema.Fields;
using Top.Schema.Options;
using Top.Schema.Rules;
using Top.Schema.Values;
using UnionMallBll;
using UnionMallSync.tmallsync;
namespace UnionMallSync.TBC2CLAZADA
{
    /// <summary>
    /// One instance serves one mall site, and its per-site fields are written only by the
    /// constructor. Log, which records failures throughout, is reached through the Handler base.
    /// Construct it with TBC2C before calling any method that uploads images: those methods run
    /// int.Parse on UNION_MALL_CHANNEL, and an empty channel string throws FormatException.
    /// </summary>
    public class TaobaoLAZADAItem : Handler
    {
       
       private Top.Api.ITopClient _topClient;
       private SyncServiceClient _tbclient;
       /// <summary>
       /// Created on first read and then reused for the life of the instance. GetSearchItem uses
       /// this client, not TaobaoClient.Instance.SyncClient, for its custom-get and seller-get
       /// fallbacks.
       /// </summary>
       public SyncServiceClient tbclient
       {
           get
           {
               if (_tbclient == null)
                   _tbclient = new SyncServiceClient();
               return _tbclient;
           }
       }
        /// <summary>
        /// Site key taken from the constructor argument. It is passed to almost every UMProductBLL,
        /// UMCategoryBLL and UMPropertyBLL lookup, to photo-path building and to mail-role lookups,
        /// so stored data is read per mall.
        /// </summary>
        private string UNION_MALL_ID = "";
        /// <summary>
        /// Value that GenMatchField selects in the prop_20000 field when GetbrandStatu accepts it
        /// for the category. It stays empty for sites other than TBC2C.
        /// </summary>
        private string Bran_Props = ""; 
        /// <summary>
        /// Written as the postage_template selection in GenMatchField. It stays 0 for sites other
        /// than TBC2C.
        /// </summary>
        private long PostageID = 0;
        private string TOP_SESSION ="";
        /// <summary>
        /// Numeric text parsed at every image upload to choose the picture category and session in
        /// UploadImageByChannelLocal; for TBC2C it is 51.
        /// </summary>
        private string UNION_MALL_CHANNEL = "";
        /// <summary>
        /// Passed as the last argument of every SyncClient call and used in log text and mail
        /// subjects. It is empty unless the site is TBC2C.
        /// </summary>
        private string UNION_MALL_NAME = "";
        /// <summary>
        /// Service proxy kept for the instance. GenProductAddXml uses it to upload the product
        /// image, while GenMatchField builds its own proxy on each call for description HTML.
        /// </summary>
        MALLHTML.WS _WS = new UnionMallSync.MALLHTML.WS();
        /// <summary>
        /// Backing field for TBClient; it stays null until the first picture upload needs a client.
        /// </summary>
        private Top.Api.ITopClient _tbclient1 = null;
        /// <summary>
        /// The site string is stored as given, and a null site throws on ToString. The per-site
        /// settings below are filled only when the site equals TBC2C ignoring case; any other site
        /// keeps the empty strings and the zero postage ID.
        /// </summary>
        public TaobaoLAZADAItem(string site)
        {
            UNION_MALL_ID = site.ToString();
            if (site.ToUpper() == "TBC2C")
            {
                Bran_Props = "29485";
                PostageID = 1355634;
                TOP_SESSION = "YOUR_TOP_SESSION";
                UNION_MALL_CHANNEL = "51";
                UNION_MALL_NAME = "佐丹奴掌柜";
            }
        }
        /// <summary>
        /// 上款商品功能 
        /// </summary>
        /// <param name="styleID">上款时的款号</param>
        public void TaobaoItemAdd(string styleID, ref string errmsg)
        {
            // Flow: split-style lookup, category check, product add (or product match on a
            // duplicate), item-add rule fetch, then item add with a single retry outside
            // new-product mode. Platform errors do not throw: each distinct message is appended
            // once to errmsg and, where the SendEmailStat setting is Y, mailed. Several locals
            // filled from the split record (title, price, shorttitle) are assigned but not read
            // again here, because the XML builders repeat the same lookup.
            string title = string.Empty;
            long num_iid;
            string price = "0";
            string old_fakestyle = string.Empty;
            string tid = string.Empty;
            string oldstyleID = styleID;
            // The first 11 characters form the style key used for every lookup. An input shorter
            // than 11 characters throws ArgumentOutOfRangeException here.
            styleID = styleID.Substring(0,11);
            string splitstyle = string.Empty;
            string sourceStyle = string.Empty;
            string fakestyle = string.Empty;
            string usestyle = string.Empty;
            string shorttitle = string.Empty;
            // A non-null dictionary means the style is a split style. That record supplies the
            // source style, an optional fake style, a default colour, a title, a default price and
            // a short title. When no record exists, the 11-character key itself is treated as the
            // source style.
            IDictionary props = UMProductBLL.Instance.GetSplitStyleProperty(UNION_MALL_ID,styleID);
            if (props != null)
            {
                splitstyle = styleID;
                sourceStyle = (string)props["sourcestyle"];
                fakestyle = ((string)props["fakestyle"]).Trim();
                old_fakestyle = (string)props["defaultcolor"];
                title = (string)props["title"];
                price =((decimal)props["defaultprice"]).ToString("f2");
                shorttitle = (string)props["shorttitle"];
            }
            else
            {
                sourceStyle = styleID; 
            }
            // The fake style wins when it is non-empty after trimming. For example, a split record
            // whose fakestyle is "  " trims to empty, so the source style is used for the category
            // and properties.
            usestyle = string.IsNullOrEmpty(fakestyle)? sourceStyle:fakestyle;
            //获取款式的类目ID
            num_iid = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(UNION_MALL_ID, usestyle)==string.Empty?"999":UMCategoryBLL.Instance.GetItemDefaultCategory(UNION_MALL_ID, usestyle));
            // The category lookup runs twice, and an empty result is turned into 999 to mean that
            // no category has been chosen for the style. In that case the method logs and returns
            // before any platform call. A non-empty result that is not numeric throws from
            // long.Parse. Despite its name, num_iid holds the category ID from here on.
            if (num_iid == 999)
            {
                Log(styleID + "没有选择" + UNION_MALL_NAME + "Category", "F");
                return;
            }
            // Passing productID 0 makes GenProductAddXml use the rule XML stored for the category
            // instead of fetching a product update schema. It repeats the split-style and category
            // lookups on its own.
            string xmlstr = GenProductAddXml(usestyle,0,ref errmsg);
            TmallProductSchemaAddRequest req = new TmallProductSchemaAddRequest();
            req.CategoryId = num_iid;
            req.XmlData = xmlstr;
            // On success AddProductResult is schema XML, and its product_id input field carries
            // the new product's ID.
            TmallProductSchemaAddResponse tao_rsp = TaobaoClient.Instance.SyncClient.TmallProductSchemaAddExecute(req, UNION_MALL_NAME);
            long productID = 0;
            if (tao_rsp.IsError)
            {
                // Only this exact message, which says that a product with the same key properties
                // already exists in the category, switches to matching. The match call sends the
                // same XML as property values and expects the existing product ID back. Any other
                // add error leaves productID at 0.
                if (tao_rsp.SubErrMsg != null && tao_rsp.SubErrMsg.Contains("参数无效;本类目此关键属性的产品已存在, 不可重复添加;"))
                {
                    TmallProductSchemaMatchRequest matchreq = new TmallProductSchemaMatchRequest();
                    matchreq.CategoryId = num_iid;
                    matchreq.Propvalues = xmlstr;
                    TmallProductSchemaMatchResponse matchrsp = TaobaoClient.Instance.SyncClient.TmallProductSchemaMatchExecute(matchreq, UNION_MALL_NAME);
                    if (!matchrsp.IsError)
                    {
                        // MatchResult is parsed as the product ID; text that is not a number
                        // throws FormatException out of the method.
                        productID = long.Parse(matchrsp.MatchResult);
                    }
                    else
                    {
                        // productID stays 0, so the item-rule fetch further down still runs, but
                        // without a product. SubErrMsg is replaced by ErrMsg when the platform
                        // leaves it null, and the Contains check keeps a message from being
                        // appended twice when a caller reuses the same errmsg across styles.
                        productID = 0;
                        if (matchrsp.SubErrMsg == null) matchrsp.SubErrMsg = matchrsp.ErrMsg;
                        if (!errmsg.Contains(matchrsp.SubErrMsg))
                            errmsg = errmsg + matchrsp.SubErrMsg + " ";
                        // Mail goes out only when the SendEmailStat app setting is exactly Y. The
                        // recipient lists come from Tools.GetEmailRole for this mall with the
                        // codes F, T and C.
                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            // The body is HTML text with </br> separators. It lists the error, the
                            // 11-character style and the Windows user and machine that ran the
                            // sync, and the same layout is reused by the other error mails in this
                            // class.
                            StringBuilder strBody = new StringBuilder();
                            strBody.AppendLine("<span>TBC2C 运行ProductMatch时出错:");
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("出错信息:" + matchrsp.SubErrMsg);
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("详细参数: " + "StyleID=" + styleID);
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("操作人:" + System.Environment.UserName);
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("</span>");
                            TaobaoProduct.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行ProductMatch方法时出错", strBody.ToString());
                        }
                    }
                }
                else
                {
                    // Any other add error is recorded and mailed in the same way. productID
                    // remains 0, and control still continues to the item-rule fetch below.
                    if (tao_rsp.SubErrMsg == null) tao_rsp.SubErrMsg = tao_rsp.ErrMsg;
                    if (!errmsg.Contains(tao_rsp.SubErrMsg))
                        errmsg = errmsg + tao_rsp.SubErrMsg + " ";
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder strBody = new StringBuilder();
                        strBody.AppendLine("<span>TBC2C 运行ProductAdd时出错:");
                        strBody.AppendLine("</br>");
                        strBody.AppendLine("出错信息:" + tao_rsp.SubErrMsg);
                        strBody.AppendLine("</br>");
                        strBody.AppendLine("详细参数: " + "StyleID=" + styleID);
                        strBody.AppendLine("</br>");
                        strBody.AppendLine("操作人:" + System.Environment.UserName);
                        strBody.AppendLine("</br>");
                        strBody.AppendLine("操作机号:" + System.Environment.MachineName);
                        strBody.AppendLine("</br>");
                        strBody.AppendLine("</span>");
                        TaobaoProduct.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行ProductAdd方法时出错", strBody.ToString());
                    }
                }
            }
            else
            {
                // ReadXmlForMap keys the returned fields by id. The cast expects product_id to be
                // an input field, and a missing key throws KeyNotFoundException.
                IDictionary<string, Top.Schema.Fields.Field> productResult = SchemaReader.ReadXmlForMap(tao_rsp.AddProductResult);
                InputField productField = (InputField)productResult["product_id"];
                productID = long.Parse(productField.Value);
            }
            //获取商品发布规则
            TmallItemAddSchemaGetRequest itemreq = new TmallItemAddSchemaGetRequest();
            // The item-add rules depend on both the category and the product. When the add failed
            // without a match, the request is still sent with ProductId 0.
            itemreq.CategoryId = num_iid;
            itemreq.ProductId = productID;
            TmallItemAddSchemaGetResponse itemrsp = TaobaoClient.Instance.SyncClient.TmallItemAddSchemaGet(itemreq, UNION_MALL_NAME);

            // This failure is mailed without checking SendEmailStat and is not appended to errmsg.
            // The method then ends without attempting the item add.
            if (itemrsp.IsError)
            {
                StringBuilder strBody = new StringBuilder();
                strBody.AppendLine("<span>TBC2C 运行ItemAddSchemaGet时出错:");
                strBody.AppendLine("</br>");
                strBody.AppendLine("出错信息:" + itemrsp.SubErrMsg);
                strBody.AppendLine("</br>");
                strBody.AppendLine("详细参数: " + "StyleID=" + styleID);
                strBody.AppendLine("</br>");
                strBody.AppendLine("获取商品上款规则出错,获取失败");
                strBody.AppendLine("</br>");
                strBody.AppendLine("操作人:" + System.Environment.UserName);
                strBody.AppendLine("</br>");
                strBody.AppendLine("操作机号:" + System.Environment.MachineName);
                strBody.AppendLine("</br>");
                strBody.AppendLine("</span>");
                TaobaoProduct.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行ItemAddSchemaGet方法时出错", strBody.ToString());
            }
            else
            {
                //保存商品上款规则
                UMProductBLL.Instance.SaveItemRuleXml(UNION_MALL_ID, styleID, productID.ToString(), itemrsp.AddItemResult);
                //生成上款XML
                string addXml = GenItemXml(num_iid.ToString(), styleID, itemrsp.AddItemResult, "0", true, false);

                // The rules are saved per style and product before use. GenItemXml fills them with
                // isxinpin true and isnewproduct false. Its price argument "0" makes it take the
                // split style's default price, and GenMatchField falls back to the style's
                // original price when that is still zero.
                TmallItemSchemaAddRequest addreq = new TmallItemSchemaAddRequest();
                addreq.CategoryId = num_iid;
                addreq.ProductId = productID;
                addreq.XmlData = addXml;
                TmallItemSchemaAddResponse addrsp = TaobaoClient.Instance.SyncClient.TmallItemSchemaAddExecute(addreq, UNION_MALL_NAME);
                if (addrsp.IsError)
                {
                    // This branch runs when new-product mode is refused with either of these two
                    // messages (a brand without an article-number rule may not publish new items,
                    // or new items cannot be published). A notice is mailed without the
                    // SendEmailStat check, saying the item goes up in normal mode. The same rules
                    // are then refilled with isxinpin false and sent once more in a fresh request,
                    // and addrsp now holds that retry's result.
                    if (addrsp.SubErrMsg != null && (addrsp.SubErrMsg.Contains("没有货号规范的品牌不允许发布新品") || addrsp.SubErrMsg.Contains("不能发布新品")))
                    {
                        StringBuilder strBody = new StringBuilder();
                        strBody.AppendLine("<span>TBC2C 运行ItemAdd时出错:");
                        strBody.AppendLine("</br>");
                        strBody.AppendLine("出错信息:" + addrsp.SubErrMsg);
                        strBody.AppendLine("</br>");
                        strBody.AppendLine("详细参数: " + "StyleID=" + styleID);
                        strBody.AppendLine("</br>");
                        strBody.AppendLine("注意事项:商品将采用非新品模式上款,如需使用新品模式上款请规范该类目的货号规则并将此商品删除重新上款");
                        strBody.AppendLine("</br>");
                        strBody.AppendLine("操作人:" + System.Environment.UserName);
                        strBody.AppendLine("</br>");
                        strBody.AppendLine("操作机号:" + System.Environment.MachineName);
                        strBody.AppendLine("</br>");
                        strBody.AppendLine("</span>");
                        TaobaoProduct.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_ID + " 运行ItemAdd方法时出错", strBody.ToString());
                        addXml = GenItemXml(num_iid.ToString(), styleID, itemrsp.AddItemResult, "0", false, false);
                        addreq = new TmallItemSchemaAddRequest();
                        addreq.CategoryId = num_iid;
                        addreq.ProductId = productID;
                        addreq.XmlData = addXml;
                        addrsp = TaobaoClient.Instance.SyncClient.TmallItemSchemaAddExecute(addreq, UNION_MALL_NAME);
                    }
                    // This check is reached both by a first failure that was not retried and by a
                    // failed retry, so either one ends up in errmsg and, when enabled, in mail.
                    if (addrsp.IsError)
                    {
                        if (addrsp.SubErrMsg == null) addrsp.SubErrMsg = addrsp.ErrMsg;
                        if (!errmsg.Contains(addrsp.SubErrMsg))
                            errmsg = errmsg + addrsp.SubErrMsg + " ";
                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder strBody = new StringBuilder();
                            strBody.AppendLine("<span>TBC2C 运行ItemUpdate时出错:");
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("出错信息:" + addrsp.SubErrMsg);
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("详细参数: " + "StyleID=" + styleID);
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("操作人:" + System.Environment.UserName);
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("操作机号:" + System.Environment.MachineName);
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("</span>");
                            TaobaoProduct.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行ItemUpdate方法时出错", strBody.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 生成类目添加属性XML
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public string GenProductAddXml(string styleID,long productID, ref string errmsg)
        {
            // Builds the product XML for one style and returns SchemaWriter's output for the
            // collected fields. It returns an empty string when no category is set, or when
            // productID is positive and the product update schema cannot be fetched. The fields
            // filled are prop_20000, prop_13021751, market_price, product_images, and single- or
            // multi-check fields that have rows in the local property table.
            string title = string.Empty;
            long cateid;
            string java;
            string price = "0";
            string insert_str, img;
            string key = string.Empty;
            string style_new;
            string dim1;
            string mustprops;
            float extraRate;

            string oldstyleID = styleID;
            // The same 11-character cut as in TaobaoItemAdd, so a shorter input throws here too;
            // oldstyleID keeps the full text for the UpdateImage setting lookup.
            styleID = styleID.Substring(0, 11);
            string splitstyle = string.Empty;
            string sourceStyle = string.Empty;
            string fakestyle = string.Empty;
            string usestyle = string.Empty;
            string shorttitle = string.Empty;
            // The split-style lookup repeats TaobaoItemAdd's, but here defaultcolor becomes the
            // image colour key instead of being ignored.
            IDictionary props = UMProductBLL.Instance.GetSplitStyleProperty(UNION_MALL_ID, styleID);
            if (props != null)
            {
                splitstyle = styleID;
                sourceStyle = (string)props["sourcestyle"];
                fakestyle = ((string)props["fakestyle"]).Trim();
                key = (string)props["defaultcolor"];
                title = (string)props["title"];
                price = ((decimal)props["defaultprice"]).ToString("f2");
                shorttitle = (string)props["shorttitle"];
            }
            else
            {
                sourceStyle = styleID;
            }
            // usestyle drives the category, price, property and photo lookups below, while the
            // 8-character and 11-character cuts of styleID are used for the style codes written
            // into fields.
            usestyle = string.IsNullOrEmpty(fakestyle) ? sourceStyle : fakestyle;
            //获取款式的类目ID
            cateid = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(UNION_MALL_ID, usestyle) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(UNION_MALL_ID, usestyle));
            // The empty-category convention is the same as in TaobaoItemAdd: the result is logged
            // and an empty string is returned in place of XML.
            if (cateid == 999)
            {
                Log(styleID + "没有选择" + UNION_MALL_NAME + "Category", "F");
                return string.Empty;
            }
            dim1 = UMCategoryBLL.Instance.GetItemCustomerCategory(UNION_MALL_ID, usestyle);
            // A zero price, from a missing split record or a zero default price, is replaced by
            // the style's original price with two decimals. For example 199 becomes "199.00".
            if (decimal.Parse(price) == 0)
            {
                price = UMProductBLL.Instance.GetstyleOriPrice(UNION_MALL_ID, usestyle).ToString("f2");
            }

            // java holds the original price of the fake or source style with ".00" removed, so
            // "199.00" becomes "199" while "199.50" is unchanged. It is the value written to
            // market_price.
            java = UMProductBLL.Instance.GetstyleOriPrice(UNION_MALL_ID, string.IsNullOrEmpty(fakestyle) ? sourceStyle : fakestyle).ToString("f2");
            java = java.Replace(".00","");
            extraRate = float.Parse(price) / float.Parse(java);
            insert_str = UMPropertyBLL.Instance.GetItemCustomerProps(UNION_MALL_ID, cateid.ToString(), styleID);
            // The image colour key falls back in order: the split style's default colour, then the
            // UpdateImage setting stored for the full input style ID, then the style's default
            // colour.
            if (string.IsNullOrEmpty(key))
                key = UMProductBLL.Instance.GetStyleSetting(UNION_MALL_ID, oldstyleID, "UpdateImage");
            if (string.IsNullOrEmpty(key))
                key = UMProductBLL.Instance.GetStyleDefaultColr(styleID);

            insert_str = insert_str + UMPropertyBLL.Instance.GetItemCustomerProps(UNION_MALL_ID, cateid.ToString());

            string style_new_unused = null;
            style_new = styleID.Substring(0, 8);
            mustprops = UMPropertyBLL.Instance.GetProductMustProps(cateid.ToString());

            //强制属性
            DataTable muspropDT = UMPropertyBLL.Instance.GetProductPropsDT(UNION_MALL_ID,usestyle);
            // ruleXml is the schema that both the field map and the field list below are parsed
            // from.
            string ruleXml = "";
            // A positive productID means an existing product, whose current update schema is
            // fetched from the platform. Zero means a new product and reads the rule XML stored
            // for the category.
            if (productID > 0)
            {
                TmallProductUpdateSchemaGetRequest updatesch = new TmallProductUpdateSchemaGetRequest();
                updatesch.ProductId = productID;
                TmallProductUpdateSchemaGetResponse updaterps = TaobaoClient.Instance.SyncClient.TmallProductUpdateSchemaGet(updatesch, UNION_MALL_NAME);
                if (updaterps.IsError)
                {
                    // A failed schema fetch returns empty text without logging, mailing or
                    // touching errmsg.
                    return "";
                }
                ruleXml = updaterps.UpdateProductSchema;
            }
            else
            {
                ruleXml = UMProductBLL.Instance.GetProductRuleXml(cateid.ToString());
            }
            var result = "";
            //解析类目属性结果集
            List<Top.Schema.Fields.Field> fieldList = new List<Top.Schema.Fields.Field>();
            // The same XML is parsed twice. The map gives lookup by id for the fields set directly
            // below, and the list keeps schema order for the property loop.
            IDictionary<string, Top.Schema.Fields.Field> schemaResult = SchemaReader.ReadXmlForMap(ruleXml);
            List<Top.Schema.Fields.Field> schemaFieldList = SchemaReader.ReadXmlForList(ruleXml);
            // The prop_20000 field gets the mall name as its selected value; GenMatchField fills
            // the same id from Bran_Props instead. The cast expects a single-check field.
            if (schemaResult.ContainsKey("prop_20000"))
            {
                SingleCheckField field = (SingleCheckField)schemaResult["prop_20000"];
                field.SetValue(UNION_MALL_NAME);
                fieldList.Add(field);
            }
            // This input receives the first 8 characters of the style key. For example, a key
            // "AB12345678X" gives "AB123456".
            if (schemaResult.ContainsKey("prop_13021751"))
            {
                InputField field = (InputField)schemaResult["prop_13021751"];
                field.Value = styleID.Substring(0, 8);
                fieldList.Add(field);
            }
            // market_price is filled only when the schema declares it as INPUT.
            // FieldTypeEnum.ToString gives upper-case names such as INPUT, so this string
            // comparison matches the enum.
            if (schemaResult.ContainsKey("market_price"))
            {
                if (schemaResult["market_price"].Type.ToString() == "INPUT")
                {
                    InputField field = (InputField)schemaResult["market_price"];
                    field.Value = java;
                    fieldList.Add(field);
                }
            }
            // The main product image is the only one set, as product_image_0. Its path is built
            // from the usestyle and the colour key, with a flag telling GetPhotoPath whether a
            // split record was found.
            if (schemaResult.ContainsKey("product_images"))
            {
                ComplexField imgfield = (ComplexField)schemaResult["product_images"];
                ComplexValue imgfieldvalue = new ComplexValue();
                img = "";
                img = TaobaoProduct.GetPhotoPath("TBC2C", usestyle, key, 1, !string.IsNullOrEmpty(splitstyle), "");
                // This upload goes through the WS proxy rather than UploadImageByChannelLocal, so
                // it skips that method's URL reuse. The returned text is stored as the image value
                // as is.
                img = _WS.UploadImageByChannel(img, img, "icons", int.Parse(UNION_MALL_CHANNEL));
                imgfieldvalue.SetInputFieldValue("product_image_0", img);
                imgfield.SetComplexValue(imgfieldvalue);
                fieldList.Add(imgfield);
            }
            //必填属性
            foreach (Top.Schema.Fields.Field field in schemaFieldList)
            {
                // Upper-casing both sides lets "singleCheck" and "multiCheck" match the enum names
                // SINGLECHECK and MULTICHECK. prop_20000 is skipped because it was already set
                // above. The required flag computed next is not used when choosing fields.
                if ((field.Type.ToString().ToUpper() == "singleCheck".ToUpper() || field.Type.ToString().ToUpper() == "multiCheck".ToUpper())
                    && field.Id != "prop_20000")
                {

                    bool Is_ruleRequire = false;
                    foreach (Top.Schema.Rules.Rule prop_rule in field.GetRules())
                    {
                        if ((prop_rule.Name.ToUpper() == "requiredRule".ToUpper()) &&
                            (prop_rule.Value.ToUpper() == "TRUE"))
                        {
                            Is_ruleRequire = true;   //是否必填属性
                        }
                    }
                    string type = field.Type.ToString();
                    // Dropping the prefix gives the key of the Property column, for example
                    // "prop_123" becomes "123".
                    string id = field.Id.Replace("prop_", "");

                    if (schemaResult.ContainsKey(field.Id))
                    {

                        // The filter text is built from the schema field id. A single-check field
                        // takes only the first matching row's Propvalue, while a multi-check field
                        // takes every matching row as one value each. Fields with no rows are left
                        // out of the XML.
                        DataRow[] ruleRows = muspropDT.Select("Property='" + id + "'");
                        if (ruleRows.Length > 0)
                        {
                            if (type == "SINGLECHECK")
                            {
                                SingleCheckField singleField = (SingleCheckField)schemaResult[field.Id];
                                singleField.SetValue(ruleRows[0]["Propvalue"].ToString());
                                fieldList.Add(singleField);
                            }
                            else if (type == "MULTICHECK")
                            {

                                MultiCheckField multiField = (MultiCheckField)schemaResult[field.Id];
                                List<Top.Schema.Values.Value> values = new List<Top.Schema.Values.Value>();
                                foreach (DataRow su in ruleRows)
                                {
                                    values.Add(new Top.Schema.Values.Value(su["Propvalue"].ToString()));
                                }
                                multiField.SetValues(values);
                                fieldList.Add(multiField);
                            }
                        }

                    }
                }
            }
            // Only fields added to fieldList are written, so schema fields not set here are absent
            // from the product XML rather than sent empty.
            result = SchemaWriter.WriteParamXmlString(fieldList);
            return result;


        }
        /// <summary>
        /// PropertyValue模板配置
        /// </summary>
        public void SaveFields(string catg = "")
        {
            // Caches the item-add rules of every category in this mall's product-rule table. Each
            // category is fetched with ProductId 0 and IsvInit true. From each schema it saves
            // non-label field definitions, required flags, default values, the std_size_group
            // options and the sub-field list of description. A category whose fetch fails is
            // skipped without any record.
            DataTable ds = UMCategoryBLL.Instance.GetTmallProductRule(UNION_MALL_ID);


            foreach (DataRow dr in ds.Rows)
            {
                TmallItemAddSchemaGetRequest req = new TmallItemAddSchemaGetRequest();
                string categoryId = dr["CategoryID"].ToString();
                req.CategoryId = long.Parse(categoryId);
                req.ProductId = 0;
                req.IsvInit = true;
                TmallItemAddSchemaGetResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemAddSchemaGet(req, UNION_MALL_NAME);
                if (!rsp.IsError)
                {
                    IDictionary<string, Top.Schema.Fields.Field> schemaResult = SchemaReader.ReadXmlForMap(rsp.AddItemResult);
                    List<Top.Schema.Fields.Field> fieldList = SchemaReader.ReadXmlForList(rsp.AddItemResult);
                    foreach (Top.Schema.Fields.Field field in fieldList)
                    {
                        int numid = 0;
                        // Numbered property fields are skipped: "prop_20000" trims to "20000" and
                        // parses, so it is not saved. "in_prop_20000" trims to "in_20000" and
                        // "title" stays "title", neither parses, and both are saved.
                        if (field.Type != FieldTypeEnum.LABEL && !int.TryParse(field.Id.Replace("prop_", ""), out numid))
                        {
                            string Is_ruleRequire = "false";
                            // The loop stops at the first rule named requiredRule whose value is
                            // TRUE, ignoring case. The flag is stored as the text "true" or
                            // "false".
                            foreach (Top.Schema.Rules.Rule prop_rule in field.GetRules())
                            {
                                if ((prop_rule.Name.ToUpper() == "requiredRule".ToUpper()) &&
                                    (prop_rule.Value.ToUpper() == "TRUE"))
                                {
                                    Is_ruleRequire = "true";   //是否必填属性
                                    break;
                                }
                            }
                            UMProductBLL.Instance.SaveField(categoryId, field.Id, field.Type.ToString(), field.Name, Is_ruleRequire);

                            // A single-check field's default value is saved as its value
                            // configuration. For std_size_group every option is also saved with
                            // its display name and value.
                            if (field.Type == FieldTypeEnum.SINGLECHECK)
                            {
                                SingleCheckField ecField = field as SingleCheckField;
                                string value = ecField.GetDefaultValue();
                                UMProductBLL.Instance.SaveValueConfig(categoryId, field.Id, value);

                                if (field.Id == "std_size_group")
                                {
                                    List<Top.Schema.Options.Option> optrions = ((OptionsField)ecField).GetOptions();
                                    foreach (Top.Schema.Options.Option ecOption in optrions)
                                    {
                                        UMProductBLL.Instance.SaveOption(categoryId, field.Id, ecOption.GetDisplayName(), ecOption.Value);
                                    }
                                }
                            }

                            // Each default of a multi-check field is saved separately. Any
                            // exception while reading the defaults is swallowed, so one unusual
                            // field does not stop the rest of the category.
                            if (field.Type == FieldTypeEnum.MULTICHECK)
                            {
                                MultiCheckField ecField = field as MultiCheckField;
                                try
                                {
                                   List<string> defaultvalues = ecField.GetDefaultValues();
                                   foreach (string defvalue in defaultvalues)
                                   {
                                       UMProductBLL.Instance.SaveValueConfig(categoryId, field.Id, defvalue);

                                   }
                                }
                                catch
                                {
                                   
                                }
                            }

                            if (field.Type == FieldTypeEnum.MULTICOMPLEX)
                            {
                                MultiComplexField ecField = field as MultiComplexField;

                                List<Top.Schema.Values.ComplexValue> defvalues = new List<Top.Schema.Values.ComplexValue>();
                                try
                                {
                                    defvalues = ecField.GetDefaultComplexValues();
                                }
                                catch
                                {
                                    
                                }
                            }


                            // For the description complex field, each sub-field's name and id are
                            // saved as an option under the description id. Exceptions while
                            // reading its default value are swallowed.
                            if (field.Type == FieldTypeEnum.COMPLEX)
                            {
                                ComplexField ecField = field as ComplexField;
                                try
                                {
                                    Top.Schema.Values.ComplexValue value = ecField.GetDefaultComplexValue();
                                    if (field.Id == "description")
                                    {
                                        foreach (Top.Schema.Fields.Field subField in ecField.GetFieldList())
                                        {
                                            UMProductBLL.Instance.SaveOption(categoryId, ecField.Id, subField.Name, subField.Id);
                                        }

                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 配置模板的XML
        /// </summary>
        public void SaveFieldProd(string style = "")
        {
            // Refreshes the stored rule XML for every on-sale item. Each item's Tmall update
            // schema is saved under its outer ID and product ID, and the short_title default is
            // stored as the style's short title. A failed schema fetch appends its codes and
            // messages, each followed by a space, to a local Response, and the loop goes on to the
            // next item.
            string errmsg = "";
            Response response = new Response();
            // This call can issue up to 9 list requests of 200 items each, plus one SKU request
            // per item, before the loop starts.
            List<Item> items = GetOnSaleItems(ref errmsg);
            if (items.Count > 0)
            {
                foreach (Item item in items)
                {
                    TmallItemUpdateSchemaGetRequest req = new TmallItemUpdateSchemaGetRequest();
                    req.ItemId = item.NumIid;
                    TmallItemUpdateSchemaGetResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemUpdateSchemaGet(req, UNION_MALL_NAME);
                    if (rsp.IsError)
                    {
                        response.IsError = true;
                        response.ErrCode = response.ErrCode + rsp.ErrCode + " ";
                        response.ErrMsg = response.ErrMsg + rsp.ErrMsg + " ";
                        response.SubErrCode = response.SubErrCode + rsp.SubErrCode + " ";
                        response.SubErrMsg = response.SubErrMsg + rsp.SubErrMsg + " ";
                    }
                    else
                    {
                        // item.OuterId is stored as given, without the 11-character cut the other
                        // methods apply.
                        UMProductBLL.Instance.SaveItemRuleXml(UNION_MALL_ID, item.OuterId, item.ProductId.ToString(), rsp.UpdateItemResult);
                        IDictionary<string, Top.Schema.Fields.Field> schemaResult = SchemaReader.ReadXmlForMap(rsp.UpdateItemResult);
                        if (schemaResult.ContainsKey("short_title"))
                        {
                            InputField field = (InputField)schemaResult["short_title"];
                            // The default value of short_title in the update schema is saved, with
                            // the two other title arguments passed as empty text.
                            string shortitle = field.GetDefaultValue();
                            UMProductBLL.Instance.SaveProductTitledetai(UNION_MALL_ID, item.OuterId,"","",shortitle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists on-sale items, newest listing time first, for page numbers 1 to 9 with 200 items
        /// per page, so at most 1,800 items are returned. All nine pages are requested even after a
        /// short page. A page that errors or throws adds its message to errmsg once, and the loop
        /// moves on. Each collected item then gets its SKUs through a separate call; when that call
        /// fails, the item keeps the Skus from the list response.
        /// </summary>
        public List<Item> GetOnSaleItems(ref string errmsg)
        {
            ItemsOnsaleGetRequest req = new ItemsOnsaleGetRequest();
            List<Item> totalitems = new List<Item>();
            for (int i = 1; i < 10; i++)
            {
                req.Fields = "approve_status,iid,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru,list_time,price,has_discount,has_invoice,has_warranty,has_showcase,modified,delist_time,postage_id,seller_cids,outer_id,input_pids,input_str,props_name,skus";
                req.PageSize = 200;
                req.PageNo = i;
                req.OrderBy = "list_time:desc";
                try
                {
                    List<Item> items = new List<Item>();
                    ItemsOnsaleGetResponse rsp = TaobaoClient.Instance.SyncClient.ItemsOnsaleGetExecute2(req, UNION_MALL_NAME);
                    if (rsp.IsError)
                    {
                        Log("Taobao GetOnSaleItems error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg))
                            errmsg = errmsg + rsp.SubErrMsg + " ";
                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder strBody = new StringBuilder();
                            strBody.AppendLine("<span>TBC2C 运行ItemsOnsaleGetResponse时出错:");
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("出错信息:" + rsp.SubErrMsg);
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("error code: " + rsp.ErrCode);
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("详细参数: ");
                            strBody.AppendLine("</br>");
                            strBody.AppendLine(req.Fields);
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("操作人: " + System.Environment.UserName);
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("操作机号: " + System.Environment.MachineName);
                            strBody.AppendLine("</br>");
                            strBody.AppendLine("</span>");
                        }
                    }
                    else
                    {
                        // Items from successful pages are appended in page order, so the list
                        // stays ordered by listing time across pages.
                        items = rsp.Items;
                        if (totalitems == null)
                            totalitems = items;
                        else totalitems.AddRange(items);
                    }
                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message))
                        errmsg = errmsg + ex.Message + " ";
                    Log(ex.Message, "F");


                }
            }
            // One SKU request is sent per item, so a full 1,800-item list means 1,800 more calls.
            foreach (Item item in totalitems)
            {
                ItemSkusGetRequest skureq = new ItemSkusGetRequest();
                skureq.Fields = "sku_id,outer_id,num_iid,properties,status";
                skureq.NumIids = item.NumIid.ToString();
                ItemSkusGetResponse skursp = TaobaoClient.Instance.SyncClient.ItemSkusGetExecute2(skureq, UNION_MALL_NAME);
                if (!skursp.IsError)
                {
                    item.Skus = skursp.Skus;
                }
            }
            return totalitems;
        }

        /// <summary>
        /// 生成上款规则XML
        /// </summary>
        /// <param name="cateID"></param>
        /// <param name="styleID"></param>
        /// <param name="itemRule"></param>
        /// <param name="price"></param>
        /// <returns></returns>
        public string GenItemXml(string cateID, string styleID, string itemRule, string price,bool isxinpin=true ,bool isnewproduct=false)
        {
            // Fills an item rule schema, either add rules or update rules, into item XML for one
            // style. Numbered property fields are filled from the local property table, and every
            // other field goes to GenMatchField first. When GenMatchField returns null, this
            // method builds sku, quantity and the extension fields itself. sku rows assign colours
            // and sizes to option values in shared lists that later fields read. Because of that,
            // the XML is complete only when the schema lists sku before quantity and the
            // prop_extend_ fields.
            string result = string.Empty;
            string oldstyleID = styleID;
            string oldcolor = string.Empty;
            string title = string.Empty;
            // The same 11-character cut as elsewhere; oldstyleID keeps the full text and is passed
            // on to GenMatchField.
            styleID = styleID.Substring(0,11);
            string splitstyle = string.Empty;
            string sourceStyle = string.Empty;
            string fakestyle = string.Empty;
            string shorttitle = string.Empty;
            // The split-style lookup is repeated. Here defaultcolor becomes oldcolor, and the
            // default price is used only when the caller's price is zero.
            IDictionary props = UMProductBLL.Instance.GetSplitStyleProperty(UNION_MALL_ID,styleID);
            if (props != null)
            {
                splitstyle = styleID;
                sourceStyle = (string)props["sourcestyle"];
                fakestyle = ((string)props["fakestyle"]).Trim();
                oldcolor = (string)props["defaultcolor"];
                title = (string)props["title"];
                // A non-zero price from the caller, such as an item's current price on update, is
                // kept. Only a zero value is replaced by the split default price, and
                // decimal.Parse throws on non-numeric text.
                if (decimal.Parse(price) == 0)
                    price = ((decimal)props["defaultprice"]).ToString("f2");
                shorttitle = (string)props["shorttitle"];
            }
            else
            {
                sourceStyle = styleID; 
            }
            string enableStyle = string.IsNullOrEmpty(fakestyle) ? sourceStyle : fakestyle;
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            // The colour key falls back to the UpdateImage setting and then the default colour,
            // both looked up for the enabled style. GenProductAddXml instead looks up the setting
            // with the full input ID.
            if (string.IsNullOrEmpty(oldcolor))
            {
                if (string.IsNullOrEmpty(oldcolor))
                    oldcolor = UMProductBLL.Instance.GetStyleSetting(UNION_MALL_ID, enableStyle, "UpdateImage");
                if (string.IsNullOrEmpty(oldcolor))
                    oldcolor = UMProductBLL.Instance.GetStyleDefaultColr(enableStyle);
            }
            string sizeGroupKey = "";
            string sizeGroupValue = "";
            //根据类目 获得上款属性配置中尺码组合 
            List<string>  sizeGroups = UMProductBLL.Instance.GetSizeGroupKey(cateID, enableStyle, "00");
            if (sizeGroups.Count > 1)
            {
                sizeGroupKey = sizeGroups[0];
                sizeGroupValue = sizeGroups[1];
            }
            // Without a short title from the split record, the type-2 special title of the enabled
            // style is used.
            if (string.IsNullOrEmpty(shorttitle))
            {
                shorttitle = UMProductBLL.Instance.GetStyleTitleSpecial(UNION_MALL_ID, enableStyle, 2, 0);
            }
            // These entries carry per-style values into GenMatchField, which reads each key only
            // if it is present. GenItemIncrementXml builds the same map without isxinpin and
            // sizeGroupValue. isxinpin is stored as bool.ToString, so it reads "True" or "False".
            parameters.Add("enableStyle", enableStyle);
            parameters.Add("splitStyle", splitstyle);
            parameters.Add("fakeStyle", fakestyle);
            parameters.Add("sourceStyle", sourceStyle);
            parameters.Add("styleID", styleID);
            parameters.Add("defaultColr", oldcolor);
            parameters.Add("oldstyleID", oldstyleID);
            parameters.Add("title", title);
            parameters.Add("price", price);
            parameters.Add("isxinpin", isxinpin.ToString());
            parameters.Add("sizeGroupValue", sizeGroupValue);
            parameters.Add("shorttitle", shorttitle);
            //获取款式
            DataTable prodpopu_dt = UMPropertyBLL.Instance.GetProductPropsDT(UNION_MALL_ID, enableStyle);
            // Both the map and the list come from the same rule XML: the map gives lookup by id,
            // and the list gives the schema order that the loop follows.
            IDictionary<string, Top.Schema.Fields.Field> schemaResult = SchemaReader.ReadXmlForMap(itemRule);
            List<Top.Schema.Fields.Field> schemaFieldList = SchemaReader.ReadXmlForList(itemRule);

            List<Top.Schema.Fields.Field> fieldList = new List<Top.Schema.Fields.Field>();


            // Running total of the stock quantities of all sku rows. It is written later to the
            // quantity field, so it holds 0 if quantity is reached before sku.
            int onhand = 0;
           
            // Assignment lists shared by all sku rows, with one IDS per platform option value and
            // the local colour, size or third-property code that took it. A later row reuses an
            // option only when its own code matches the recorded one, so two local colours never
            // share an option. The prop_extend_ fields later build one entry per recorded IDS.
            List<IDS> _colorIDSs = new List<IDS>();
            List<IDS> _sizeIDSs = new List<IDS>();
            List<IDS> _prop3IDSs = new List<IDS>();
           
             bool IS_OTHERPROP = false;
            string _otherprops = "";
            // Sale-property IDs for this category come from the upppid column. Kind 3 fills the
            // optional third property, and its presence sets IS_OTHERPROP. Kind 1 gives the id
            // kept in style, which the colour sub-fields use, and kind 2 gives the size property
            // id. An empty result leaves the id empty, so no sub-field matches it.
            DataTable tempdt = UMPropertyBLL.Instance.GetTBSaleProp(cateID,3,"taobao");
            if (tempdt.Rows.Count > 0)
            {
                IS_OTHERPROP = true;
                _otherprops = tempdt.Rows[0]["upppid"].ToString();
            }
            string style ="";
            string _sizepid = "";
            tempdt = UMPropertyBLL.Instance.GetTBSaleProp(cateID, 1, "taobao");
            if (tempdt.Rows.Count > 0)
            {
                style = tempdt.Rows[0]["upppid"].ToString();
            }
            tempdt = UMPropertyBLL.Instance.GetTBSaleProp(cateID, 2, "taobao");
            if (tempdt.Rows.Count > 0)
            {
                _sizepid = tempdt.Rows[0]["upppid"].ToString();
            }
            bool IS_XINPIN = false;
            // Table of ccsize and ccvalu rows for the enabled style, read by the in_prop_148242406
            // sub-field of each sku row.
            DataTable _BeltLength = UMPropertyBLL.Instance.GetBeltLength(enableStyle);
            
            //解析类目属性结果集
            foreach (Top.Schema.Fields.Field field in schemaFieldList)
            {
                int numid = 0;
                System.Diagnostics.Debug.Print(field.Id + "\n");
                
                // This branch handles single- and multi-check fields whose id is "prop_" followed
                // only by digits, except prop_20000. Everything else goes to the else branch:
                // prop_20000, inputs such as in_prop_20000, sku, quantity, and "prop_extend_123",
                // which trims to "extend_123" and does not parse.
                if ((field.Type.ToString().ToUpper() == "singleCheck".ToUpper() || field.Type.ToString().ToUpper() == "multiCheck".ToUpper())
                    && field.Id != "prop_20000" && field.Id.Contains("prop_")&&  int.TryParse(field.Id.Replace("prop_", ""), out numid))
                {

                    bool Is_ruleRequire = false;
                    foreach (Top.Schema.Rules.Rule prop_rule in field.GetRules())
                    {
                        if ((prop_rule.Name.ToUpper() == "requiredRule".ToUpper()) &&
                            (prop_rule.Value.ToUpper() == "TRUE"))
                        {
                            Is_ruleRequire = true;   //是否必填属性
                        }
                    }
                    string type = field.Type.ToString();
                    string id = field.Id.Replace("prop_", "");

                    if (schemaResult.ContainsKey(field.Id))
                    {

                        // As in GenProductAddXml, a single-check field takes the first matching
                        // row and a multi-check field takes every row. Without rows the field is
                        // left out of the XML.
                        DataRow[] ruleRows = prodpopu_dt.Select("Property='" + id + "'");
                        if (ruleRows.Length > 0)
                        {
                            if (type == "SINGLECHECK")
                            {
                                SingleCheckField singleField = (SingleCheckField)schemaResult[field.Id];
                                singleField.SetValue(ruleRows[0]["Propvalue"].ToString());
                                fieldList.Add(singleField);
                            }
                            else if (type == "MULTICHECK")
                            {

                                MultiCheckField multiField = (MultiCheckField)schemaResult[field.Id];
                                List<Top.Schema.Values.Value> values = new List<Top.Schema.Values.Value>();
                                foreach (DataRow su in ruleRows)
                                {
                                    values.Add(new Top.Schema.Values.Value(su["Propvalue"].ToString()));
                                }
                                multiField.SetValues(values);
                                fieldList.Add(multiField);
                            }
                        }

                    }
                }
                else
                {


                    // A non-null result from GenMatchField, from stored value rows or a known
                    // field id, is added as it is. The sku, quantity and extension handling below
                    // runs only when GenMatchField returns null.
                    Top.Schema.Fields.Field cateItem = GenMatchField(cateID, field.Id, field.Type, itemRule, parameters, isnewproduct);
                    if (cateItem != null)
                    {

                        fieldList.Add(cateItem);
                    }
                    else
                    {
                        if (field.Id.ToUpper() == "SKU")
                        {

                            // Each stock row returned for the 11-character style becomes one
                            // complex value of the sku field. The cast expects the schema's sku
                            // field to be multi-complex.
                            MultiComplexField skufield = (MultiComplexField)schemaResult["sku"];
                            List<UmSkun> ums = UMProductBLL.Instance.GetStyleWSInvy(styleID, UNION_MALL_ID, 3);
                            foreach (UmSkun um in ums)
                            {
                                // The names are swapped: barcode holds the SKU id, which later
                                // goes to sku_outerId and supplies the length code, while skuno
                                // holds the barcode, which goes to sku_barcode.
                                string barcode = um.SkunID;
                                string skuno = um.Barcode;
                                string skuprice = um.Price;
                                string skuonhand = um.Onhand.ToString();
                                string skucolrname = um.ColorName.Trim();
                                string skucolrid = um.ColorID.Trim();
                                string skusizeid = um.SizeID.Trim();
                                string skusizename = um.SizeName.Trim();
                                string skusizenameSC = um.SizeNameSC.Trim();
                                string skusizenameformat = "";
                                // For size codes 00 to 07 whose name contains "(", the text after
                                // "(" with ")" removed is joined to the English size. For example,
                                // "S(160/84A)" with English "S" gives "160/84A/S". Any other code
                                // uses the English size alone.
                                if (skusizename.Contains("(") &&
                                    (skusizeid == "00" || skusizeid == "01" || skusizeid == "02" || skusizeid == "03" ||
                                    skusizeid == "04" || skusizeid == "05" || skusizeid == "06" || skusizeid == "07"))
                                {
                                    skusizenameformat = skusizename.Substring(skusizename.IndexOf("(") + 1).Replace(")", "") + "/" + um.SizeNameEN;
                                }
                                else
                                {
                                    skusizenameformat = um.SizeNameEN;
                                }
                                string skusizenameEN = skusizenameformat;
                                string skustyleID = um.StyleID;

                                // The quantity is added to the item total even when the row gets
                                // no colour or size value.
                                onhand += int.Parse(um.Onhand.ToString());
                                Top.Schema.Values.ComplexValue value = new Top.Schema.Values.ComplexValue();
                                IDictionary<string, Top.Schema.Fields.Field> subfields = skufield.getFieldMap();
                                foreach (Top.Schema.Fields.Field subfield in skufield.GetFieldList())
                                {
                                    // Colour options are claimed in option order. For example,
                                    // with colours 01 and 02 and options A and B: 01 claims A, 02
                                    // finds A held by 01 and claims B, and a second size row of 01
                                    // finds A held by 01 and reuses it. When every option is held
                                    // by other colours, the row gets no colour value.
                                    if (subfield.Type == FieldTypeEnum.SINGLECHECK && subfield.Id.ToUpper() == ("prop_" + style).ToUpper())
                                    {
                                        SingleCheckField fld = (SingleCheckField)subfield;
                                        foreach (Top.Schema.Options.Option option in fld.GetOptions())
                                        {
                                            string colrname = option.GetDisplayName();
                                            string colrid = option.Value;
                                            IDS colorIDS = new IDS();
                                            colorIDS.ColrID = skucolrid;
                                            colorIDS.ColrName = skucolrname;
                                            colorIDS.ColrPID = colrid;
                                            colorIDS.StyleID = skustyleID;
                                            IDS currColorIDS = _colorIDSs.Find(a => a.ColrPID == colorIDS.ColrPID);
                                            if (currColorIDS == null)
                                            {
                                                _colorIDSs.Add(colorIDS);
                                                value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(colrid));
                                                break;
                                            }
                                            if (currColorIDS.ColrID == colorIDS.ColrID)
                                            {
                                                value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(currColorIDS.ColrPID));
                                                break;

                                            }
                                        }

                                    }
                                    // A free-text colour field gets the code and name joined by a
                                    // space, such as "09 BLACK". The same colour therefore yields
                                    // the same text and is recorded only once.
                                    if (subfield.Type == FieldTypeEnum.INPUT && subfield.Id.ToUpper() == ("in_prop_" + style).ToUpper())
                                    {
                                        IDS colorIDS = new IDS();
                                        colorIDS.ColrID = skucolrid;
                                        colorIDS.ColrName = skucolrname;
                                        colorIDS.ColrPID = skucolrid + " " + skucolrname;
                                        colorIDS.StyleID = skustyleID;
                                        IDS currColorIDS = _colorIDSs.Find(a => a.ColrPID == colorIDS.ColrPID);
                                        if (currColorIDS == null)
                                        {
                                            value.SetInputFieldValue(subfield.Id, colorIDS.ColrPID);
                                            _colorIDSs.Add(colorIDS);
                                        }
                                        else
                                            value.SetInputFieldValue(subfield.Id, colorIDS.ColrPID);
                                    }

                                    // The size sub-field matches on the category's size property
                                    // id and must be single-check. Its values are recorded in
                                    // _sizeIDSs, which also feeds the size extension and the
                                    // size-table fields.
                                    if (subfield.Id.ToUpper() == ("prop_" + _sizepid).ToUpper() && subfield.Type == FieldTypeEnum.SINGLECHECK)
                                    {
                                        SingleCheckField fld = (SingleCheckField)subfield;
                                        // For this size property id, options are matched by a
                                        // number in the option's display name. Any other size
                                        // property takes the first option not held by a different
                                        // size code.
                                        if (_sizepid == "122216343")
                                        {
                                            string sizename = "";
                                            string sizevalue = "";
                                            IDS sizeIDS = new IDS();
                                            sizeIDS.SizeID = skusizeid;
                                            sizeIDS.SizeName = skusizename;
                                            sizeIDS.StyleID = skustyleID;
                                            foreach (Top.Schema.Options.Option option in fld.GetOptions())
                                            {

                                                // Each known size code maps to a number searched for
                                                // in the display name. For example, code 10 looks
                                                // for "100", and codes 01 to 04 look for 110, 120,
                                                // 140 and 155. An unknown code takes the first
                                                // option. The search stops at the first option that
                                                // sets a value.
                                                switch (skusizeid)
                                                {
                                                    case "09":
                                                        if (option.GetDisplayName().ToUpper().Contains("90"))
                                                        {
                                                            sizename = option.GetDisplayName();
                                                            sizevalue = option.Value;
                                                        }
                                                        break;
                                                    case "10":
                                                        if (option.GetDisplayName().ToUpper().Contains("100"))
                                                        {
                                                            sizename = option.GetDisplayName();
                                                            sizevalue = option.Value;
                                                        }
                                                        break;
                                                    case "11":
                                                        if (option.GetDisplayName().ToUpper().Contains("110"))
                                                        {
                                                            sizename = option.GetDisplayName();
                                                            sizevalue = option.Value;
                                                        }
                                                        break;
                                                    case "12":
                                                        if (option.GetDisplayName().ToUpper().Contains("120"))
                                                        {
                                                            sizename = option.GetDisplayName();
                                                            sizevalue = option.Value;
                                                        }
                                                        break;
                                                    case "13":
                                                        if (option.GetDisplayName().ToUpper().Contains("130"))
                                                        {
                                                            sizename = option.GetDisplayName();
                                                            sizevalue = option.Value;
                                                        }
                                                        break;
                                                    case "14":
                                                        if (option.GetDisplayName().ToUpper().Contains("140"))
                                                        {
                                                            sizename = option.GetDisplayName();
                                                            sizevalue = option.Value;
                                                        }
                                                        break;
                                                    case "15":
                                                        if (option.GetDisplayName().ToUpper().Contains("155"))
                                                        {
                                                            sizename = option.GetDisplayName();
                                                            sizevalue = option.Value;
                                                        }
                                                        break;
                                                    case "16":
                                                        if (option.GetDisplayName().ToUpper().Contains("165"))
                                                        {
                                                            sizename = option.GetDisplayName();
                                                            sizevalue = option.Value;
                                                        }
                                                        break;
                                                    case "01":
                                                        if (option.GetDisplayName().ToUpper().Contains("110"))
                                                        {
                                                            sizename = option.GetDisplayName();
                                                            sizevalue = option.Value;
                                                        }
                                                        break;
                                                    case "02":
                                                        if (option.GetDisplayName().ToUpper().Contains("120"))
                                                        {
                                                            sizename = option.GetDisplayName();
                                                            sizevalue = option.Value;
                                                        }
                                                        break;
                                                    case "03":
                                                        if (option.GetDisplayName().ToUpper().Contains("140"))
                                                        {
                                                            sizename = option.GetDisplayName();
                                                            sizevalue = option.Value;
                                                        }
                                                        break;
                                                    case "04":
                                                        if (option.GetDisplayName().ToUpper().Contains("155"))
                                                        {
                                                            sizename = option.GetDisplayName();
                                                            sizevalue = option.Value;
                                                        }
                                                        break;
                                                    default:
                                                        sizename = option.GetDisplayName();
                                                        sizevalue = option.Value;
                                                        break;

                                                }
                                                if (!string.IsNullOrEmpty(sizevalue))
                                                    break;

                                            }
                                            // When no option matched, sizevalue is empty, and that
                                            // empty value is the one recorded and set for the row.
                                            sizeIDS.SizePID = sizevalue;
                                            IDS currsizeIDS = _sizeIDSs.Find(a => a.SizePID == sizeIDS.SizePID);
                                            if (currsizeIDS == null)
                                            {
                                                _sizeIDSs.Add(sizeIDS);
                                                value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(sizevalue));
                                            }
                                            else
                                            {
                                                // An option already held by a different size code
                                                // leaves this row without a size value.
                                                if (currsizeIDS.SizeID == sizeIDS.SizeID)
                                                {
                                                    value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(currsizeIDS.SizePID));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //如果不是鞋子，只取得第一个
                                            foreach (Top.Schema.Options.Option option in fld.GetOptions())
                                            {
                                                // The first option not held by another size code is
                                                // claimed. Sizes therefore take options in the order
                                                // of the stock rows, whatever the option names are.
                                                string sizename = option.GetDisplayName();
                                                string sizevalue = option.Value;
                                                IDS sizeIDS = new IDS();
                                                sizeIDS.SizeID = skusizeid;
                                                sizeIDS.SizeName = skusizename;
                                                sizeIDS.SizePID = sizevalue;
                                                sizeIDS.StyleID = skustyleID;
                                                IDS currsizeIDS = _sizeIDSs.Find(a => a.SizePID == sizeIDS.SizePID);
                                                if (currsizeIDS == null)
                                                {
                                                    _sizeIDSs.Add(sizeIDS);
                                                    value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(sizevalue));
                                                    break;
                                                }
                                                else
                                                {
                                                    if (currsizeIDS.SizeID == sizeIDS.SizeID)
                                                    {
                                                        value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(currsizeIDS.SizePID));
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The third sale property is filled only when the category has
                                    // one, and only through its single-check sub-field.
                                    if (subfield.Id.ToUpper() == ("prop_" + _otherprops).ToUpper() && subfield.Type == FieldTypeEnum.SINGLECHECK && IS_OTHERPROP)
                                    {
                                        // For this property id the size code decides the option.
                                        // Codes 99, 01 and 02 pick one option value, codes 03 and
                                        // 04 pick the other, and any other code keeps the initial
                                        // value. Each case also sets an age-range label as the
                                        // alias. Options whose value differs are skipped with
                                        // continue.
                                        if (_otherprops == "20017")
                                        {
                                            SingleCheckField fld = (SingleCheckField)subfield;
                                            foreach (Top.Schema.Options.Option option in fld.GetOptions())
                                            {
                                                string optionname = option.GetDisplayName();
                                                string optionvalue = option.Value;
                                                string optionstr = "38369482";


                                                switch (skusizeid)
                                                {
                                                    case "99":
                                                        optionname = "5岁以上";
                                                        optionstr = "7661002";
                                                        break;
                                                    case "01":
                                                        optionname = "4-8岁";
                                                        optionstr = "7661002";
                                                        break;
                                                    case "02":
                                                        optionname = "4-8岁";
                                                        optionstr = "7661002";
                                                        break;
                                                    case "03":
                                                        optionname = "8岁以上";
                                                        optionstr = "38369482";
                                                        break;
                                                    case "04":
                                                        optionname = "8岁以上";
                                                        optionstr = "38369482";
                                                        break;

                                                }
                                                if (optionstr != optionvalue)
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    IDS prop3IDS = new IDS();
                                                    prop3IDS.Prop3PID = _otherprops;
                                                    prop3IDS.Prop3VID = optionvalue;
                                                    prop3IDS.Prop3ID = skusizeid;
                                                    prop3IDS.Prop3Name = optionname;
                                                    // A chosen option is claimed by the first size code
                                                    // that reaches it and reused only by that same code.
                                                    // Rows with other codes mapping to the same option
                                                    // get no value here, and the label recorded is the
                                                    // claiming row's label.
                                                    IDS currprop3IDS = _prop3IDSs.Find(a => a.Prop3VID == prop3IDS.Prop3VID);
                                                    if (currprop3IDS == null)
                                                    {
                                                        _prop3IDSs.Add(prop3IDS);
                                                        value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(prop3IDS.Prop3VID));
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        if (currprop3IDS.Prop3ID == prop3IDS.Prop3ID)
                                                        {
                                                            value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(currprop3IDS.Prop3VID));
                                                            break;
                                                        }
                                                    }



                                                }
                                            }
                                        }
                                        else
                                        {
                                            // For any other third-property id, every row gets the
                                            // first option, and no entry is recorded in
                                            // _prop3IDSs, so the matching extension field is
                                            // skipped later.
                                            SingleCheckField fld = (SingleCheckField)subfield;
                                            foreach (Top.Schema.Options.Option option in fld.GetOptions())
                                            {
                                                string optionname = option.GetDisplayName();
                                                string optionvalue = option.Value;
                                                value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(optionvalue));
                                                break;
                                            }
                                        }
                                    }
                                    // The size-group option is claimed when the text inside its
                                    // brackets equals the formatted English size. For example,
                                    // size "M" matches option "中码(M)". The recorded size name is
                                    // the simplified-Chinese name, which the size extension later
                                    // uses as alias.
                                    if (subfield.Id == sizeGroupKey && subfield.Type == FieldTypeEnum.SINGLECHECK)
                                    {
                                        SingleCheckField fld = (SingleCheckField)subfield;
                                        bool sizeissave = false;
                                        foreach (Top.Schema.Options.Option option in fld.GetOptions())
                                        {
                                            string sizename = option.GetDisplayName();
                                            string sizenamevalue = option.Value;
                                            IDS sizeIDS = new IDS();
                                            sizeIDS.SizeID = skusizeid;
                                            sizeIDS.SizeName = skusizenameSC;
                                            sizeIDS.SizePID = sizenamevalue;
                                            sizeIDS.StyleID = skustyleID;
                                            IDS currsizeIDS = _sizeIDSs.Find(a => a.SizePID == sizeIDS.SizePID);

                                            if (currsizeIDS == null)
                                            {
                                                // Options without both brackets give an empty
                                                // numstr, which matches only an empty formatted
                                                // size.
                                                int a = sizename.IndexOf("(");
                                                int b = sizename.IndexOf(")");
                                                string numstr = string.Empty;
                                                if (a != -1 && b != -1)
                                                {
                                                    numstr = sizename.Substring(a + 1, b - a - 1);
                                                }
                                                if (numstr == skusizenameEN)
                                                {
                                                    _sizeIDSs.Add(sizeIDS);
                                                    value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(sizenamevalue));
                                                    sizeissave = true;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                if (currsizeIDS.SizeID == sizeIDS.SizeID)
                                                {
                                                    value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(currsizeIDS.SizePID));
                                                    sizeissave = true;
                                                    break;

                                                }
                                            }
                                        }
                                    }
                                    // A free-text size group takes the formatted English size
                                    // itself as the value, such as "160/84A/S". Text already
                                    // recorded by a different size code leaves this row unset.
                                    if (subfield.Id == sizeGroupKey && subfield.Type == FieldTypeEnum.INPUT)
                                    {
                                        InputField fld = (InputField)subfield;
                                        bool sizeissave = false;
                                        fld.Value = skusizenameEN;
                                        IDS sizeIDS = new IDS();
                                        sizeIDS.SizeID = skusizeid;
                                        sizeIDS.SizeName = skusizenameSC;
                                        sizeIDS.SizePID = skusizenameEN;
                                        sizeIDS.StyleID = skustyleID;
                                        IDS currsizeIDS = _sizeIDSs.Find(a => a.SizePID == sizeIDS.SizePID);
                                        if (currsizeIDS == null)
                                        {

                                            _sizeIDSs.Add(sizeIDS);

                                            value.SetInputFieldValue(subfield.Id, skusizenameEN);
                                            sizeissave = true;

                                        }
                                        else
                                        {
                                            if (currsizeIDS.SizeID == sizeIDS.SizeID)
                                            {
                                                value.SetInputFieldValue(subfield.Id, currsizeIDS.SizePID);
                                                sizeissave = true;
                                            }

                                        }



                                    }
                                    // The length row is looked up by the two characters at
                                    // positions 13 and 14 of the SKU id, and "cm" is appended. For
                                    // example, a ccvalu of 72 gives "72cm". A SKU id shorter than
                                    // 15 characters throws ArgumentOutOfRangeException.
                                    if (subfield.Id == "in_prop_148242406" && subfield.Type == FieldTypeEnum.INPUT)
                                    {
                                        //如果是腰/胸/袖/足长
                                        DataRow[] rows = _BeltLength.Select("ccsize='" + barcode.Substring(13, 2) + "'");
                                        if (rows.Length > 0)
                                            value.SetInputFieldValue(subfield.Id, rows[0]["ccvalu"].ToString() + "cm");
                                    }

                                    // Plain sku inputs: price and quantity come from the stock
                                    // row, sku_outerId from the SKU id, sku_barcode from the
                                    // barcode, and sku_MarketTime from today's local date as
                                    // yyyy-MM-dd.
                                    if (subfield.Id == "sku_price")
                                    {
                                        value.SetInputFieldValue(subfield.Id, skuprice);
                                    }
                                    if (subfield.Id == "sku_quantity")
                                    {
                                        value.SetInputFieldValue(subfield.Id, skuonhand);
                                    }
                                    if (subfield.Id == "sku_outerId")
                                    {
                                        value.SetInputFieldValue(subfield.Id, barcode);
                                    }
                                    if (subfield.Id == "sku_barcode")
                                    {
                                        value.SetInputFieldValue(subfield.Id, skuno);
                                    }
                                    if (subfield.Id == "sku_MarketTime")
                                    {
                                        value.SetInputFieldValue(subfield.Id, System.DateTime.Now.ToString("yyyy-MM-dd"));
                                    }



                                }

                                // One complex value is added per stock row, even when the row got
                                // no colour or size value.
                                skufield.AddComplexValue(value);
                            }
                            fieldList.Add(skufield);
                        }
                        // The item quantity is the sum of the sku quantities gathered above.
                        if (field.Id.ToUpper() == "quantity".ToUpper())
                        {
                            InputField field1 = (InputField)schemaResult["quantity"];
                            // A zero total is written as 1 when the current Windows login name is
                            // one of six listed names, compared upper-cased. For any other user,
                            // zero stays zero.
                            if (onhand == 0 &&
                                (Environment.UserName.ToUpper() == "OPERATOR1" || Environment.UserName.ToUpper() == "operator2".ToUpper()
                                || Environment.UserName.ToUpper() == "operator3".ToUpper() || Environment.UserName.ToUpper() == "operator4".ToUpper()
                                || Environment.UserName.ToUpper() == "operator5".ToUpper() || Environment.UserName.ToUpper() == "operator6".ToUpper()
                                ))
                                onhand = 1;
                            field1.Value = onhand.ToString();
                            fieldList.Add(field1);
                        }
                        // The colour extension gets one entry per recorded colour, carrying the
                        // option or free-text value, alias, image and base colour.
                        if (field.Id.ToUpper() == ("prop_extend_" + style).ToUpper())  //颜色
                        {
                            MultiComplexField field2 = field as MultiComplexField;
                            foreach (IDS colrIDS in _colorIDSs)
                            {
                                Top.Schema.Values.ComplexValue value = new Top.Schema.Values.ComplexValue();
                                foreach (Top.Schema.Fields.Field subfield in field2.GetFieldList())
                                {


                                    if (subfield.Id.ToUpper() == ("prop_" + style).ToUpper())
                                    {
                                        value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(colrIDS.ColrPID));
                                    }
                                    if (subfield.Id.ToUpper() == ("in_prop_" + style).ToUpper())
                                    {
                                        value.SetInputFieldValue(subfield.Id, colrIDS.ColrPID);
                                    }
                                    if (subfield.Id.ToUpper() == "alias_name".ToUpper())
                                    {
                                        // With more than 20 colours the character 色 is dropped
                                        // from the alias, so "09 黑色" becomes "09 黑". With 20 or
                                        // fewer colours the full name is used.
                                        if (_colorIDSs.Count > 20)
                                        {
                                            value.SetInputFieldValue(subfield.Id, colrIDS.ColrID + " " + colrIDS.ColrName.Replace("色", ""));
                                        }
                                        else
                                            value.SetInputFieldValue(subfield.Id, colrIDS.ColrID + " " + colrIDS.ColrName);
                                    }
                                    // The colour image is photo type 6 for the colour's own style
                                    // and code, uploaded with URL reuse. A missing file or a
                                    // failed upload gives empty text.
                                    if (subfield.Id.ToUpper() == "prop_image".ToUpper())
                                    {
                                        string img = "";
                                        img = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, colrIDS.StyleID, colrIDS.ColrID, 6, false, "");
                                        img = UploadImageByChannelLocal(img, img, "icons", int.Parse(UNION_MALL_CHANNEL));
                                        value.SetInputFieldValue(subfield.Id, img);
                                    }
                                    // The first option whose name, with 色 removed and 粉红 shortened
                                    // to 粉, is contained in the colour name is chosen. For
                                    // example, a colour named "浅粉红" matches option "粉红色".
                                    if (subfield.Id.ToUpper() == "basecolor".ToUpper())
                                    {
                                        MultiCheckField fld = (MultiCheckField)subfield;
                                        List<Top.Schema.Values.Value> values = new List<Top.Schema.Values.Value>();
                                        foreach (Top.Schema.Options.Option option in fld.GetOptions())
                                        {
                                            string optionname = option.GetDisplayName();
                                            optionname = optionname.Replace("色", "");
                                            if (optionname == "粉红")
                                                optionname = "粉";
                                            if (colrIDS.ColrName.Contains(optionname))
                                            {
                                                values.Add(new Top.Schema.Values.Value(option.Value));
                                                break;
                                            }

                                        }
                                        if (values.Count > 0)
                                        {
                                            value.SetMultiCheckFieldValues(subfield.Id, values);
                                        }
                                        else
                                        {
                                            //颜色对应关系表查询
                                            string colrName = UMProductBLL.Instance.GetColorService(colrIDS.StyleID, colrIDS.ColrID, "");
                                            if (string.IsNullOrEmpty(colrName))
                                            {
                                                values.Add(new Top.Schema.Values.Value(fld.GetOptions()[0].Value));
                                            }
                                            else
                                            {
                                                List<Top.Schema.Options.Option> options = fld.GetOptions();
                                                foreach (Top.Schema.Options.Option option in fld.GetOptions())
                                                {
                                                    string optionname = option.GetDisplayName();
                                                    optionname = optionname.Replace("色", "");
                                                    if (optionname == "粉红")
                                                        optionname = "粉";
                                                    if (optionname.Contains(colrName))
                                                    {
                                                        values.Add(new Top.Schema.Values.Value(option.Value));
                                                        break;
                                                    }
                                                    if (colrName.Contains(optionname))
                                                    {
                                                        values.Add(new Top.Schema.Values.Value(option.Value));
                                                        break;
                                                    }
                                                }
                                            }
                                            if (values.Count > 0)
                                                value.SetMultiCheckFieldValues(subfield.Id, values);
                                        }
                                    }
                                }
                                field2.AddComplexValue(value);

                            }
                            fieldList.Add(field2);
                        }
                        // The size extension gets one entry per recorded size: the option value,
                        // plus the simplified-Chinese or plain size name as alias.
                        if (field.Id.ToUpper() == ("prop_extend_" + _sizepid).ToUpper())
                        {
                            MultiComplexField field2 = field as MultiComplexField;
                            foreach (IDS sizeIDS in _sizeIDSs)
                            {
                                Top.Schema.Values.ComplexValue value = new Top.Schema.Values.ComplexValue();
                                foreach (Top.Schema.Fields.Field subfield in field2.GetFieldList())
                                {
                                    if (subfield.Id.ToUpper() == ("prop_" + _sizepid).ToUpper())
                                    {
                                        value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(sizeIDS.SizePID));
                                    }
                                    if (subfield.Id.ToUpper() == "alias_name".ToUpper())
                                    {
                                        value.SetInputFieldValue(subfield.Id, sizeIDS.SizeName);
                                    }
                                }

                                field2.AddComplexValue(value);
                            }
                            fieldList.Add(field2);
                        }
                        // IS_XINPIN becomes true when a size chart exists for the source style. It
                        // also becomes true whenever a required input has no chart value and is
                        // set to "0". Once true, it keeps size_mapping_template_id out of the XML,
                        // but only when the schema lists that field after this one.
                        if (field.Id == "std_size_extends_" + _sizepid)
                        {
                            //尺码规则
                            MultiComplexField field2 = field as MultiComplexField;

                            DataTable tab = UMProductBLL.Instance.GenSizeChartDt(sourceStyle);
                            if (tab.Rows.Count > 0)
                            {
                                IS_XINPIN = true;
                            }
                            else
                                IS_XINPIN = false;
                            foreach (IDS sizeIDS in _sizeIDSs)
                            {
                                Top.Schema.Values.ComplexValue value = new Top.Schema.Values.ComplexValue();
                                List<Top.Schema.Fields.Field> subfields = field2.GetFieldList();
                                foreach (Top.Schema.Fields.Field subfield in field2.GetFieldList())
                                {
                                    // The size-group sub-field takes a free-text value when the
                                    // key is std_size_prop_<size id>_-1, and an option value
                                    // otherwise.
                                    if (subfield.Id == sizeGroupKey)
                                    {
                                        if (sizeGroupKey == "std_size_prop_" + _sizepid + "_-1")
                                        {
                                            value.SetInputFieldValue(subfield.Id, sizeIDS.SizePID);
                                        }
                                        else
                                            value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(sizeIDS.SizePID));
                                    }
                                    // Size names that parse as integers, such as "38", get no size
                                    // tip, while names such as "M" are written as the tip.
                                    if (subfield.Id == "size_tip")
                                    {
                                        int sizenum = 0;
                                        if (!int.TryParse(sizeIDS.SizeName, out sizenum))
                                            value.SetInputFieldValue(subfield.Id, sizeIDS.SizeName);
                                    }

                                    // Every sub-field, including those set just above, is looked
                                    // up in the chart by size code and field id. A found value is
                                    // written to input sub-fields.
                                    string strvalue = UMProductBLL.Instance.GetSizeChart(tab, sizeIDS.SizeID, subfield.Id);
                                    if (subfield.Type == FieldTypeEnum.INPUT)
                                    {
                                        if (!string.IsNullOrEmpty(strvalue))
                                        {
                                            value.SetInputFieldValue(subfield.Id, strvalue);
                                        }
                                        else
                                        {
                                            // A required input without a chart value is set to
                                            // "0". The rule name is compared case-sensitively
                                            // here, unlike the other required-rule checks.
                                            IList<Top.Schema.Rules.Rule> rules = subfield.GetRules();
                                            foreach (Top.Schema.Rules.Rule ru in rules)
                                            {
                                                if (ru.Name == "requiredRule")
                                                {
                                                    value.SetInputFieldValue(subfield.Id, "0");
                                                    IS_XINPIN = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                field2.AddComplexValue(value);
                            }
                            fieldList.Add(field2);
                        }
                        // The third-property extension is built only when sku rows recorded at
                        // least one option for it, with each option's label as alias.
                        if (IS_OTHERPROP && field.Id.ToUpper() == ("prop_extend_" + _otherprops).ToUpper() && _prop3IDSs.Count > 0)
                        {
                            MultiComplexField field2 = field as MultiComplexField;
                            foreach (IDS prop3IDS in _prop3IDSs)
                            {
                                Top.Schema.Values.ComplexValue value = new Top.Schema.Values.ComplexValue();
                                foreach (Top.Schema.Fields.Field subfield in field2.GetFieldList())
                                {
                                    if (subfield.Id.ToUpper() == ("prop_" + _otherprops).ToUpper())
                                    {
                                        value.SetSingleCheckFieldValue(subfield.Id, new Top.Schema.Values.Value(prop3IDS.Prop3VID));
                                    }
                                    if (subfield.Id.ToUpper() == "alias_name".ToUpper())
                                    {
                                        value.SetInputFieldValue(subfield.Id, prop3IDS.Prop3Name);
                                    }
                                }

                                field2.AddComplexValue(value);
                            }
                            fieldList.Add(field2);
                        }

                        // The size template ID is added only when no size chart was used earlier
                        // in this pass. A result of "-1" leaves the field out.
                        if (field.Id == "size_mapping_template_id" && !IS_XINPIN)
                        {
                            string smid = UMProductBLL.Instance.GenSizeTemplateID(UNION_MALL_ID, sourceStyle);
                            if (smid != "-1")
                            {
                                InputField tfield = field as InputField;
                                tfield.Value = smid;

                                fieldList.Add(tfield);
                            }

                        }
                    }

                }
                
            }


            // Fields never added, including those for which GenMatchField returned null and no
            // branch here applied, are absent from the item XML.
            result = SchemaWriter.WriteParamXmlString(fieldList);
            return result;
        }

        /// <summary>
        /// 增量更新
        /// </summary>
        /// <param name="cateID"></param>
        /// <param name="styleID"></param>
        /// <param name="price"></param>
        /// <param name="itemRule"></param>
        /// <returns></returns>
        public string GenItemIncrementXml(string styleID, string cateID, string price, string itemRule,List<string> keys)
        {
            // Builds incremental-update XML containing only the field ids named in keys. For each
            // key, the first schema field with the same id, ignoring case, is filled through
            // GenMatchField with isnewproduct false. Every key, whether found or not, is also
            // listed as a value of update_fields. Note the parameter order: styleID comes before
            // cateID, the reverse of GenItemXml.
            string result = string.Empty;
            string oldstyleID = styleID;
            string key = string.Empty;
            string title = string.Empty;
            // The same 11-character cut and split-style lookup as in GenItemXml, so a shorter
            // styleID throws here.
            styleID = styleID.Substring(0,11);
            string splitstyle = string.Empty;
            string sourceStyle = string.Empty;
            string fakestyle = string.Empty;
            string shorttitle = string.Empty;
            IDictionary props = UMProductBLL.Instance.GetSplitStyleProperty(UNION_MALL_ID,styleID);
            if (props != null)
            {
                splitstyle = styleID;
                sourceStyle = (string)props["sourcestyle"];
                fakestyle = ((string)props["fakestyle"]).Trim();
                key = (string)props["defaultcolor"];
                title = (string)props["title"];
                if (decimal.Parse(price) == 0)
                    price = ((decimal)props["defaultprice"]).ToString("f2");
                shorttitle = (string)props["shorttitle"];
            }
            else
            {
                sourceStyle = styleID; 
            }
            // As in GenItemXml, the enabled style is the fake style when present, else the source
            // style. Colour and short-title fallbacks are looked up for that style.
            string enableStyle = string.IsNullOrEmpty(fakestyle) ? sourceStyle : fakestyle;
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(key))
            {
                if (string.IsNullOrEmpty(key))
                    key = UMProductBLL.Instance.GetStyleSetting(UNION_MALL_ID, enableStyle, "UpdateImage");
                if (string.IsNullOrEmpty(key))
                    key = UMProductBLL.Instance.GetStyleDefaultColr(enableStyle);
            }
            if (string.IsNullOrEmpty(shorttitle))
            {
                shorttitle = UMProductBLL.Instance.GetStyleTitleSpecial(UNION_MALL_ID, enableStyle, 2, 0);
            }
            parameters.Add("enableStyle", enableStyle);
            parameters.Add("splitStyle", splitstyle);
            parameters.Add("fakeStyle", fakestyle);
            parameters.Add("sourceStyle", sourceStyle);
            parameters.Add("styleID", styleID);
            parameters.Add("defaultColr", key);
            parameters.Add("oldstyleID", oldstyleID);
            parameters.Add("title", title);
            parameters.Add("price", price);
            parameters.Add("shorttitle", shorttitle);
            IDictionary<string, Top.Schema.Fields.Field> schemaResult = SchemaReader.ReadXmlForMap(itemRule);
            List<Top.Schema.Fields.Field> schemaFieldList = SchemaReader.ReadXmlForList(itemRule);

            List<Top.Schema.Fields.Field> fieldList = new List<Top.Schema.Fields.Field>();
            List<Top.Schema.Values.Value> updateFields = new List<Top.Schema.Values.Value>();
            // A key listed twice adds two update_fields values, and its field is generated twice.
            foreach (string id in keys)
            {
                updateFields.Add(new Top.Schema.Values.Value(id.ToString()));

                foreach (Top.Schema.Fields.Field field in schemaFieldList)
                {
                    if (id.ToUpper() == field.Id.ToUpper())
                    {
                        Top.Schema.Fields.Field cateItem = GenMatchField(cateID, field.Id,field.Type, itemRule, parameters, false);
                        if (cateItem != null)
                        {

                            fieldList.Add(cateItem);
                            break;
                        }
                    }
                }
            }
            // update_fields is added only when the update rules contain it. The cast expects a
            // multi-check field, so any other field type leaves field null and SetValues throws.
            if (schemaResult.ContainsKey("update_fields"))
            {
                MultiCheckField field = schemaResult["update_fields"] as MultiCheckField;
                field.SetValues(updateFields);
                fieldList.Add(field);
            }
          result = SchemaWriter.WriteParamXmlString(fieldList);
            return result;
        }

        /// <summary>
        /// 更新商品信息
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public Response TaobaoItemUpdate(string styleID)
        {
            // Full update for every item found for the style. For each item the update rules are
            // fetched and saved, the whole item XML is rebuilt with GenItemXml outside new-product
            // mode using the item's category and current price, and the result is sent. Errors
            // from all items are concatenated into one Response, which is mailed once at the end
            // when it carries an error.
            Response response = new Response();
            long numiid = 0;
            string errmsg = string.Empty;
            // GetSearchItem receives the 11-character key. It returns null when every lookup stage
            // fails.
            List<Item> items = GetSearchItem(styleID.Substring(0,11), ref errmsg);
            // A null list produces the not-found response. An empty list returns a Response with
            // no error and nothing updated.
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
                        numiid = item.NumIid;
                        //获取商品更新规则
                        ItemUpdateSchemaGetRequest itemRuleReq = new ItemUpdateSchemaGetRequest();
                        itemRuleReq.ItemId = numiid;
                        ItemUpdateSchemaGetResponse itemRuleRsp = TaobaoClient.Instance.SyncClient.ItemUpdateSchemaGet(itemRuleReq, UNION_MALL_NAME);
                        if (itemRuleRsp.IsError)
                        {
                            response.IsError = true;
                            response.MailTitle = "Taobao ItemSchemaUpdate error  " + styleID;
                            response.ErrCode = response.ErrCode + itemRuleRsp.ErrCode;
                            response.ErrMsg = response.ErrMsg + itemRuleRsp.ErrMsg;
                            response.SubErrCode = response.SubErrCode + itemRuleRsp.SubErrCode;
                            response.SubErrMsg = response.SubErrMsg + itemRuleRsp.SubErrMsg;
                        }
                        else
                        {
                            // The update rules are saved under the item's outer ID and product ID
                            // before use, just as SaveFieldProd saves Tmall update schemas.
                            UMProductBLL.Instance.SaveItemRuleXml(UNION_MALL_ID, item.OuterId, item.ProductId.ToString(), itemRuleRsp.UpdateRules);
                            //生成更新XML
                            ItemSchemaUpdateRequest itemUpdateReq = new ItemSchemaUpdateRequest();
                            itemUpdateReq.ItemId = item.NumIid;

                            // item.OuterId is cut to 11 characters inside GenItemXml. Because
                            // item.Price is usually non-zero, the split style's default price is
                            // applied only when the current price is zero.
                            itemUpdateReq.XmlData = GenItemXml(item.Cid.ToString(), item.OuterId, itemRuleRsp.UpdateRules, item.Price, false, false);

                            ItemSchemaUpdateResponse itemUpdateRsp = TaobaoClient.Instance.SyncClient.ItemSchemaUpdate(itemUpdateReq, UNION_MALL_NAME);
                            if (itemUpdateRsp.IsError)
                            {
                                response.IsError = true;
                                response.MailTitle = "Taobao ItemSchemaUpdate error  " + styleID;
                                response.ErrCode = response.ErrCode + itemUpdateRsp.ErrCode;
                                response.ErrMsg = response.ErrMsg + itemUpdateRsp.ErrMsg + " " + styleID;
                                response.SubErrCode = response.SubErrCode + itemUpdateRsp.SubErrCode + " " + styleID;
                                response.SubErrMsg = response.SubErrMsg + itemUpdateRsp.SubErrMsg + " " + styleID;
                            }
                            else
                            {
                                Log("全量更新成功" + styleID);
                            }
                        }
                    }
                }
            }
            else
            {
                response.IsError = true;
                response.ErrCode = "找不到该款式" + styleID;
                response.ErrMsg = "找不到该款式" + styleID;
                response.SubErrCode = "找不到该款式" + styleID;
                response.SubErrMsg = "找不到该款式" + styleID;

            }
            // A single mail covers every error gathered across the items of this style.
            if (response.IsError)
            {
                Tools.Instance.ErrSendMail(response, UNION_MALL_ID);
            }
            return response;
        }

        /// <summary>
        /// 增量更新 商品信息
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="itypes"></param>
        /// <returns></returns>
        public Response TaobaoItemIncrementUpdate(string styleID,List<string> itypes)
        {
            // Incremental update for every item found for the style. The rules are requested for
            // title, subTitle, description and wl_description, and GenItemIncrementXml fills the
            // fields named in itypes. Errors are concatenated into the returned Response with the
            // style appended. Unlike TaobaoItemUpdate, no mail is sent.
            Response response = new Response();
            long numiid = 0;
            string errmsg = string.Empty;
            // styleID is passed uncut, because GetSearchItem itself cuts anything longer than 11
            // characters.
            List<Item> items = GetSearchItem(styleID,ref errmsg);
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
                        numiid = item.NumIid;
                        //获取商品更新规则
                        ItemIncrementUpdateSchemaGetRequest itemRuleReq = new ItemIncrementUpdateSchemaGetRequest();

                        itemRuleReq.ItemId = numiid;
                        itemRuleReq.CategoryId = item.Cid;
                        // The requested field list is fixed. Keys in itypes without a schema field
                        // here are still listed in update_fields by GenItemIncrementXml.
                        itemRuleReq.UpdateFields = "title,subTitle,description,wl_description";

                        ItemIncrementUpdateSchemaGetResponse itemRuleRsp = TaobaoClient.Instance.SyncClient.ItemIncrementUpdateSchemaGet(itemRuleReq, UNION_MALL_NAME);
                        if (itemRuleRsp.IsError)
                        {
                            response.IsError = true;
                            response.MailTitle = "ItemIncrementUpdate error" + styleID;
                            response.ErrCode = response.ErrCode + itemRuleRsp.ErrCode + " " + styleID;
                            response.ErrMsg = response.ErrMsg + itemRuleRsp.ErrMsg + " " + styleID;
                            response.SubErrCode = response.SubErrCode + itemRuleRsp.SubErrCode + " " + styleID;
                            response.SubErrMsg = response.SubErrMsg + itemRuleRsp.SubErrMsg + " " + styleID;

                        }
                        else
                        {
                            //生成更新XML
                            ItemSchemaIncrementUpdateRequest itemUpdateReq = new ItemSchemaIncrementUpdateRequest();
                            itemUpdateReq.ItemId = item.NumIid;

                            // The item's outer ID, category and current price are passed in
                            // GenItemIncrementXml's parameter order: style, category, price.
                            itemUpdateReq.Parameters = GenItemIncrementXml(item.OuterId, item.Cid.ToString(), item.Price.ToString(), itemRuleRsp.UpdateRules,itypes);

                            ItemSchemaIncrementUpdateResponse itemUpdateRsp = TaobaoClient.Instance.SyncClient.ItemSchemaIncrementUpdate(itemUpdateReq, UNION_MALL_NAME);
                            if (itemUpdateRsp.IsError)
                            {
                                response.IsError = true;
                                response.MailTitle = "ItemIncrementUpdate error" + styleID;
                                response.ErrCode = response.ErrCode + itemUpdateRsp.ErrCode + " " + styleID;
                                response.ErrMsg = response.ErrMsg + itemUpdateRsp.ErrMsg + " " + styleID;
                                response.SubErrCode = response.SubErrCode + itemUpdateRsp.SubErrCode + " " + styleID;
                                response.SubErrMsg = response.SubErrMsg + itemUpdateRsp.SubErrMsg + " " + styleID;
                            }
                        }
                    }
                }
            }
            else
            {
                response.IsError = true;
                response.ErrCode = "找不到该款式" + styleID;
                response.ErrMsg = "找不到该款式" + styleID;
                response.SubErrCode = "找不到该款式" + styleID;
                response.SubErrMsg = "找不到该款式" + styleID;

            }
            return response;
        }

        /// <summary>
        /// 根据匹配关系 生成结点
        /// </summary>
        /// <param name="cateID"></param>
        /// <param name="ID"></param>
        /// <param name="ruleXml"></param>
        /// <returns></returns>
        public Top.Schema.Fields.Field GenMatchField(string cateID, string ID, FieldTypeEnum typeID, string ruleXml, IDictionary<string, string> parameters,bool isnewproduct)
        {
            // Returns one filled field for an id, or null when nothing applies. Stored value rows
            // for the category and field take priority and are applied by type. Otherwise the id
            // is matched against the known field ids below, each building its value from
            // parameters, style data, uploads or fixed values. The rule XML is parsed again on
            // every call.
            Top.Schema.Fields.Field field = null;
            //根据类目ID 获取类目属性配置
            DataSet ds = UMProductBLL.Instance.GetValueConfig(cateID, ID);
            IDictionary<string, Top.Schema.Fields.Field> schemaResult = SchemaReader.ReadXmlForMap(ruleXml);
            DataTable prorTablecolo = ds.Tables[0];
            DataTable proTable = ds.Tables[1];
            string type = string.Empty;
            string rule = "false";
            if (prorTablecolo.Rows.Count > 0)
            {
                type = prorTablecolo.Rows[0]["Type"].ToString();
                rule = prorTablecolo.Rows[0]["Rule"].ToString();
            }
            if (proTable.Rows.Count > 0)
            {
                // The stored type is upper-cased before comparison with the enum name, so "input"
                // and "Input" both match. With several value rows, an input or single-check keeps
                // the last row's value, while a multi-check adds every row.
                if (FieldTypeEnum.INPUT.ToString() == type.ToUpper())
                {
                    InputField inputField = schemaResult[ID] as InputField;
                    foreach (DataRow row in proTable.Rows)
                    {
                        inputField.Value = row["Value"].ToString();
                    }

                    field = inputField;
                }
                if (FieldTypeEnum.SINGLECHECK.ToString() == type.ToUpper())
                {
                    SingleCheckField cCheckField = schemaResult[ID] as SingleCheckField;
                    foreach (DataRow row in proTable.Rows)
                    {
                        cCheckField.SetValue(row["Value"].ToString());
                    }

                    field = cCheckField;
                }
                if (FieldTypeEnum.MULTICHECK.ToString() == type.ToUpper())
                {
                    MultiCheckField mCheckField = schemaResult[ID] as MultiCheckField;
                    foreach (DataRow row in proTable.Rows)
                    {
                        mCheckField.AddValue(row["Value"].ToString());
                    }

                    field = mCheckField;
                }
                // Each complex value row has the form type|sub-field id|value, for example
                // "singleCheck|prop_1|123". Rows of other types are ignored, and a row with fewer
                // than three parts throws IndexOutOfRangeException.
                if (FieldTypeEnum.COMPLEX.ToString() == type.ToUpper())
                {
                    ComplexField comField = schemaResult[ID] as ComplexField;
                    Top.Schema.Values.ComplexValue mang = new Top.Schema.Values.ComplexValue();
                    foreach (DataRow row in proTable.Rows)
                    {
                        string[] values = row["Value"].ToString().Split('|');
                        if (values[0].ToUpper() == FieldTypeEnum.SINGLECHECK.ToString())
                        {
                            mang.SetSingleCheckFieldValue(values[1], new Top.Schema.Values.Value(values[2]));
                        }
                        if (values[0].ToUpper() == FieldTypeEnum.INPUT.ToString())
                        {
                            mang.SetInputFieldValue(values[1], values[2]);
                        }
                    }
                    comField.SetComplexValue(mang);
                    field = comField;
                }
            }
            else
            {//读取接口配置化数据
                //解析类目属性接口化结果集
                string result = string.Empty;

                
                if (ID == "sku" || ID == "quantity" || ID.Contains("prop_extend_"))
                {
                    //sku结点付值
                    field = null;
                }
                // Each parameter defaults to empty text when the caller omitted it. For instance,
                // GenItemIncrementXml passes neither isxinpin nor sizeGroupValue.
                string enbleStyle ="";
                if (parameters.ContainsKey("enableStyle"))
                {
                    enbleStyle = parameters["enableStyle"];
                }
                string splitstyle = string.Empty;
                if (parameters.ContainsKey("splitStyle"))
                {
                    splitstyle = parameters["splitStyle"];
                }
                string fakestyle = string.Empty;
                if (parameters.ContainsKey("fakeStyle"))
                {
                    fakestyle = parameters["fakeStyle"];
                }
                string sourcestyle = string.Empty;
                if (parameters.ContainsKey("sourceStyle"))
                {
                    sourcestyle = parameters["sourceStyle"];
                }
                string styleID = string.Empty;
                if (parameters.ContainsKey("styleID"))
                {
                    styleID = parameters["styleID"];
                }
                string defcolor = string.Empty;
                if (parameters.ContainsKey("defaultColr"))
                {
                    defcolor = parameters["defaultColr"];
                }

                string oldstyleID = string.Empty;
                if (parameters.ContainsKey("oldstyleID"))
                {
                    oldstyleID = parameters["oldstyleID"];
                }

                string isxinpin = string.Empty;
                if (parameters.ContainsKey("isxinpin"))
                {
                    isxinpin = parameters["isxinpin"];
                }

                string sizeGroupValue = string.Empty;
                if (parameters.ContainsKey("sizeGroupValue"))
                {
                    sizeGroupValue = parameters["sizeGroupValue"];
                }
                string shorttitle = string.Empty;
                if (parameters.ContainsKey("shorttitle"))
                {
                    shorttitle = parameters["shorttitle"];
                }
                // Only the first row of the style info is read. Its brand, gender and place values
                // decide the model-try values and the picture module used for KID descriptions.
                DataTable tab = UMProductBLL.Instance.GetStyleInfon(enbleStyle);
                string brand = "";
                string gend = "";
                string stylegroup = "";
                string stylesort = "";
                if (tab != null)
                {
                    brand = tab.Rows[0]["BRAND"].ToString();
                    // Men and Unisex both give group M, and any other gender, including an empty
                    // one, gives W.
                    if (tab.Rows[0]["gender"].ToString() == "Men" || tab.Rows[0]["gender"].ToString() == "Unisex")
                    {
                        gend = "M";
                    }
                    else
                        gend = "W";
                    // PLACE 30 gives group D, 10 or 20 give U, and any other value leaves the
                    // group empty. Only D changes the model sizes chosen below.
                    if (tab.Rows[0]["PLACE"].ToString() == "30")
                    {
                        stylegroup = "D";
                    }
                    else if (tab.Rows[0]["PLACE"].ToString() == "10" || tab.Rows[0]["PLACE"].ToString() == "20")
                        stylegroup = "U";
                    else
                        stylegroup = "";
                    stylesort = tab.Rows[0]["CATEGORY"].ToString();
                }
                
                // outerId receives the 11-character style key passed in parameters, not the full
                // input ID.
                if (ID == "outerId")
                {
                    InputField outerField = (InputField)schemaResult["outerId"];
                    outerField.Value = styleID;
                    field = outerField;
                }
                //立即上架
                
                if (ID == "promote")
                {
                    SingleCheckField pmtField = (SingleCheckField)schemaResult["promote"];
                    pmtField.SetValue("1");
                    field = pmtField;
                }
                
                if (ID == "dealType")
                {
                    SingleCheckField dealField = (SingleCheckField)schemaResult["dealType"];
                    dealField.SetValue("fixed");

                    field = dealField;
                }
                //全新
                if (ID == "stuffStatus") 
                {
                    SingleCheckField fresField = (SingleCheckField)schemaResult["stuffStatus"];
                    fresField.SetValue("5");
                    field = fresField;
                }
                
                //品牌
                if (ID == "prop_20000")  
                {
                    // GetbrandStatu checks whether Bran_Props is allowed for property 20000 in
                    // this category. If it is, that value is selected; otherwise -1 is selected.
                    SingleCheckField branfield = (SingleCheckField)schemaResult["prop_20000"];

                    bool branstatu=UMPropertyBLL.Instance.GetbrandStatu(UNION_MALL_ID,"20000", cateID, Bran_Props);
                    if (branstatu)
                        branfield.SetValue(Bran_Props);
                    else
                        branfield.SetValue("-1");
                        // Despite the indentation, this assignment runs for both outcomes, so the
                        // field is returned either way.
                        field = branfield;
                }
                //品牌
                if (ID == "in_prop_20000")  
                {
                    // When the brand value is not accepted for the category, this companion input
                    // receives a fixed free-text brand name. When it is accepted, the input is
                    // returned unchanged.
                    InputField branfield = (InputField)schemaResult["in_prop_20000"];
                    bool branstatu = UMPropertyBLL.Instance.GetbrandStatu(UNION_MALL_ID,"20000", cateID, Bran_Props);
                    if (!branstatu)
                        branfield.Value = "Selbevo/norverex";
                    field = branfield;
                        
                }
                //邮费模板
                if (ID == "postage_template")  
                {
                  // PostageID is written as text, so sites other than TBC2C send "0".
                  SingleCheckField postfield = (SingleCheckField)schemaResult["postage_template"];
                  postfield.SetValue(PostageID.ToString());
                    field = postfield;
                }
                //参考尺码表
                if (ID == "size_mapping_template_id")  
                {
                    InputField sizefield = (InputField)schemaResult["size_mapping_template_id"];
                    sizefield.Value = "274";
                }
                //尺码单位
                if (ID == "size_measure_image")
                {
                    // A field with exactly one option takes that option. Otherwise the stored
                    // choice for the category and enabled style is used, and empty text is set
                    // when nothing is stored.
                    SingleCheckField sizemeasurefield = schemaResult[ID] as SingleCheckField;
                    string size_mer_ids = "";
                    if (sizemeasurefield.GetOptions().Count == 1)
                    {
                        size_mer_ids = sizemeasurefield.GetOptions()[0].Value;
                    }
                    else 
                    {
                        size_mer_ids = UMProductBLL.Instance.GetSizeMeasureImage(cateID, enbleStyle);
                    }
                   
                    sizemeasurefield.SetValue(size_mer_ids);
                    field = sizemeasurefield;
                }
                //试穿模特信息
                if (ID == "size_model_try")  
                {
                    // The BLS brand and every brand other than KID get identical values. Men get
                    // Man, 172, 63 and size 30 in group D or M otherwise. Women get Girl, 160, 48
                    // and size 24 in group D for style categories other than 16 and 46, or S
                    // otherwise. Unknown sub-fields are set empty, and the KID brand gets an empty
                    // list.
                    MultiComplexField modelfield = schemaResult[ID] as MultiComplexField;
                    List<Top.Schema.Fields.Field> modelfields = modelfield.GetFieldList();
                    List<Top.Schema.Values.ComplexValue> values = new List<Top.Schema.Values.ComplexValue>();
                    if(brand == "BLS")
                    {
                        if (gend == "M")
                        {
                            Top.Schema.Values.ComplexValue  value = new Top.Schema.Values.ComplexValue();
                            foreach (Top.Schema.Fields.Field modeljs in modelfields)
                            {
                                if (modeljs.Id == "sizeModelTry_modelName")
                                    value.SetInputFieldValue(modeljs.Id, "Man");
                                else if (modeljs.Id == "sizeModelTry_shengao")
                                    value.SetInputFieldValue(modeljs.Id, "172");
                                else if (modeljs.Id == "sizeModelTry_tizhong")
                                    value.SetInputFieldValue(modeljs.Id, "63");
                                else if (modeljs.Id == "sizeModelTry_size")
                                {
                                    if (stylegroup == "D")
                                        value.SetInputFieldValue(modeljs.Id, "30");
                                    else
                                        value.SetInputFieldValue(modeljs.Id, "M");
                                }
                                else
                                    value.SetInputFieldValue(modeljs.Id, "");
                            }
                            values.Add(value);

                        }
                        else
                        {
                            Top.Schema.Values.ComplexValue value = new Top.Schema.Values.ComplexValue();
                            foreach (Top.Schema.Fields.Field modeljs in modelfields)
                            {

                                if (modeljs.Id == "sizeModelTry_modelName")
                                    value.SetInputFieldValue(modeljs.Id, "Girl");
                                else if (modeljs.Id == "sizeModelTry_shengao")
                                    value.SetInputFieldValue(modeljs.Id, "160");
                                else if (modeljs.Id == "sizeModelTry_tizhong")
                                    value.SetInputFieldValue(modeljs.Id, "48");
                                else if (modeljs.Id == "sizeModelTry_size")
                                {
                                    if (stylegroup == "D" && stylesort != "16" && stylesort != "46")
                                        value.SetInputFieldValue(modeljs.Id, "24");
                                    else
                                        value.SetInputFieldValue(modeljs.Id, "S");
                                }
                                else
                                    value.SetInputFieldValue(modeljs.Id, "");
                            }
                            values.Add(value);
                        }
                    }
                    else if (brand != "KID")
                    {
                        if (gend == "M")
                        {
                            Top.Schema.Values.ComplexValue value = new Top.Schema.Values.ComplexValue();
                            foreach (Top.Schema.Fields.Field modeljs in modelfields)
                            {
                                if (modeljs.Id == "sizeModelTry_modelName")
                                    value.SetInputFieldValue(modeljs.Id, "Man");
                                else if (modeljs.Id == "sizeModelTry_shengao")
                                    value.SetInputFieldValue(modeljs.Id, "172");
                                else if (modeljs.Id == "sizeModelTry_tizhong")
                                    value.SetInputFieldValue(modeljs.Id, "63");
                                else if (modeljs.Id == "sizeModelTry_size")
                                {
                                    if (stylegroup == "D")
                                        value.SetInputFieldValue(modeljs.Id, "30");
                                    else
                                        value.SetInputFieldValue(modeljs.Id, "M");
                                }
                                else
                                    value.SetInputFieldValue(modeljs.Id, "");
                            }
                            values.Add(value);

                        }
                        else
                        {
                            Top.Schema.Values.ComplexValue value = new Top.Schema.Values.ComplexValue();
                            foreach (Top.Schema.Fields.Field modeljs in modelfields)
                            {

                                if (modeljs.Id == "sizeModelTry_modelName")
                                    value.SetInputFieldValue(modeljs.Id, "Girl");
                                else if (modeljs.Id == "sizeModelTry_shengao")
                                    value.SetInputFieldValue(modeljs.Id, "160");
                                else if (modeljs.Id == "sizeModelTry_tizhong")
                                    value.SetInputFieldValue(modeljs.Id, "48");
                                else if (modeljs.Id == "sizeModelTry_size")
                                {
                                    if (stylegroup == "D" && stylesort != "16" && stylesort != "46")
                                        value.SetInputFieldValue(modeljs.Id, "24");
                                    else
                                        value.SetInputFieldValue(modeljs.Id, "S");
                                }
                                else
                                    value.SetInputFieldValue(modeljs.Id, "");
                            }
                            values.Add(value);
                        }
                    }
                    modelfield.SetComplexValues(values);
                    field = modelfield;
                }
                // The value is "True" or "False" from GenItemXml, and empty text when
                // GenItemIncrementXml is the caller.
                if (ID == "is_xinpin")
                {
                    SingleCheckField isxinpinField = schemaResult[ID] as SingleCheckField;
                    isxinpinField.SetValue(isxinpin);
                    field = isxinpinField;
                }
                // The size-group value comes from GetSizeGroupKey in GenItemXml. It is empty when
                // no size group is configured or when the caller is the incremental builder.
                if (ID == "std_size_group")
                {
                    SingleCheckField sizeGroupField = schemaResult[ID] as SingleCheckField;
                    sizeGroupField.SetValue(sizeGroupValue);
                    field = sizeGroupField;
                }

                //标题
                if (ID == "title")  
                {
                    // The title comes from the title parameter, which is the split style's title,
                    // or else from the type-0 special title of the enabled style. The back-order
                    // date is fetched up front, but it is used only if a title has to be composed.
                    string title = string.Empty;
                    
                    string cut_days = UMProductBLL.Instance.GetStyleBackOrderDate(enbleStyle);
                    if (parameters.ContainsKey("title"))
                    {
                        title = parameters["title"];
                    }
                    if (string.IsNullOrEmpty(title))
                    {
                        title = UMProductBLL.Instance.GetStyleTitleSpecial(UNION_MALL_ID, enbleStyle, 0, 0);
                    }
                    //因为粉红色在淘宝里实际是红色尺码表，所以在转粉色后，直接用粉色标签替换
                    if (!string.IsNullOrEmpty(splitstyle) && !string.IsNullOrEmpty(title))
                    {
                        // For a split style, the 8-character codes of the fake and source styles
                        // in the title are replaced by the split style's 8-character code. For
                        // example, a title with "AB123456" becomes "CD654321" when that is the
                        // split code.
                        if (!string.IsNullOrEmpty(fakestyle))
                            title = title.Replace(fakestyle.Substring(0, 8),splitstyle.Substring(0, 8));
                        title = title.Replace(sourcestyle.Substring(0, 8), splitstyle.Substring(0, 8));
                    }
                    // With no title yet, one is composed from the title head, the style name and
                    // the 8-character enabled style code. Tools.GetTitle then finishes it using
                    // the original price, the selling price and the back-order date.
                    if (string.IsNullOrEmpty(title))
                    {
                        string price1 = "0";
                        if (parameters.ContainsKey("price"))
                            price1 = parameters["price"];
                        else if (decimal.Parse(price1) == 0)
                        {
                            price1 = UMProductBLL.Instance.GetstyleOriPrice(UNION_MALL_ID, enbleStyle).ToString("f2");
                        }
                        string oriprice = UMProductBLL.Instance.GetstyleOriPrice(UNION_MALL_ID, string.IsNullOrEmpty(fakestyle) ? sourcestyle : fakestyle).ToString("f2");
                        oriprice = oriprice.Replace(".00","");
                        title = UMProductBLL.Instance.GetStyleTitleHead(enbleStyle,UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(enbleStyle) + enbleStyle.Substring(0, 8);
                        title = Tools.Instance.GetTitle(UNION_MALL_ID,title, oriprice, price1, cut_days, enbleStyle);
                    }
                    
                    InputField titleField = (InputField)schemaResult["title"];
                    titleField.Value = title;
                    field = titleField;
                }
                //副标题
                if (ID == "subTitle")  
                {
                    // The short title from the split record, or from the type-2 special title, is
                    // written as it is, even when it is empty.
                    InputField titleField = (InputField)schemaResult["subTitle"];
                    titleField.Value = shorttitle;
                    field = titleField;
                }
                //提取地址
                if (ID == "location") 
                {

                    // The location is a fixed province and city, regardless of style or site.
                    ComplexField locField = (ComplexField)schemaResult["location"];
                    ComplexValue locationvalue = new ComplexValue();
                    locationvalue.SetInputFieldValue("prov", "广东");
                    locationvalue.SetInputFieldValue("city", "广州");

                    locField.SetComplexValue(locationvalue);
                    

                    field = locField;
                }
                
                //商品卖点 卖点设置数量不能超过 5 个
                if (ID == "sell_points")
                {
                    // Sell points come from the type-1 special title of the 11-character style, as
                    // text separated by "|".
                    string sell_points = "";
                    //设置商品的卖点标题
                    if (string.IsNullOrEmpty(sell_points))
                    {
                         sell_points =UMProductBLL.Instance.GetStyleTitleSpecial(UNION_MALL_ID, styleID.Substring(0, 11), 1, 0);
                    }
                    if (!string.IsNullOrEmpty(sell_points))
                    {
                        // Only the first five pieces are examined, and blank pieces are skipped
                        // without a gap in numbering. For example, "a||b|c|d|e|f" gives
                        // sell_point_0 to sell_point_3 as a, b, c, d, and e and f are never read.
                        // Empty text leaves the field null.
                        string[] sellpoints = sell_points.Split(new char[] { '|' });
                        ComplexField sellField = (ComplexField)schemaResult["sell_points"];
                        ComplexValue sellvalue = new ComplexValue();
                        int index = 0;
                        int i = 0;
                        while (i < (sellpoints.Length > 5 ? 5 : sellpoints.Length))
                        {
                            if (!string.IsNullOrEmpty(sellpoints[i].Trim()))
                            {
                                sellvalue.SetInputFieldValue("sell_point_" + index.ToString(), sellpoints[i].Trim());
                                index++;
                            }
                            i++;
                        }
                        sellField.SetComplexValue(sellvalue);

                        field = sellField;
                    }
                }
                //同款货品:是（受线下进销存管理）
                if (ID == "shop_same_style")
                {

                    // The offline check for the enabled style gives "true" or "false" after
                    // lower-casing bool.ToString.
                    SingleCheckField sameField = (SingleCheckField)schemaResult["shop_same_style"];
                    //设置款式可以进行共享库存
                    bool sameStyle = UMProductBLL.Instance.CheckStyleISOffline(enbleStyle);

                    sameField.SetValue(sameStyle.ToString().ToLower());

                    field = sameField;
                }
                //宝贝来源
                if (ID == "channel_type")
                {
                    SingleCheckField restypeField = (SingleCheckField)schemaResult["channel_type"];
                    // The same offline check is queried again. An offline style gives channel_type
                    // 5, and any other style gives 1.
                    bool resourceType = UMProductBLL.Instance.CheckStyleISOffline(enbleStyle);

                    if (resourceType)
                        restypeField.SetValue("5");
                    else
                        restypeField.SetValue("1");

                    field = restypeField;
                }
                //是否线下库存：线下在途
                if (ID == "is_offline") 
                {
                    // A third query of the offline check gives is_offline 2 for offline styles and
                    // 1 otherwise.
                    SingleCheckField offlineField = (SingleCheckField)schemaResult["is_offline"];
                    bool is_offline = UMProductBLL.Instance.CheckStyleISOffline(enbleStyle);
                    if (is_offline)
                    {
                        offlineField.SetValue("2");
                    }
                    else
                    {
                        offlineField.SetValue("1");
                    }

                    field = offlineField;

                }
                //价格
                if (ID == "price") 
                {
                    // The price parameter is used, or the enabled style's original price when it
                    // is zero. For example, "0" becomes "259.00" if that is the original price.
                    // decimal.Parse throws on non-numeric text.
                    string price1 = "0";
                    if (parameters.ContainsKey("price"))
                        price1 = parameters["price"];
                    if (decimal.Parse(price1) == 0)
                    {
                        price1 = UMProductBLL.Instance.GetstyleOriPrice(UNION_MALL_ID,enbleStyle).ToString("f2");
                    }

                    InputField priceField = (InputField)schemaResult["price"];
                    priceField.Value = price1;
                    field = priceField;
                }
                //商品条码
                if (ID == "barcode")
                {
                    string barcode = "000000000000";
                    InputField barcodeField = (InputField)schemaResult["barcode"];
                    barcodeField.Value = barcode;
                }
                //商家编码
                if (ID == "outer_id")
                {

                    // outer_id receives the 11-character style key, just as outerId does.
                    InputField outeridField = (InputField)schemaResult["outer_id"];
                    outeridField.Value = styleID;

                    field = outeridField;
                }
                //PC描述
                if (ID == "descForPC")
                {
                    // The colour key falls back to the UpdateImage setting and then the default
                    // colour, as in GenItemXml. A proxy is created on each call.
                    MALLHTML.WS ws = new MALLHTML.WS();
                    if (string.IsNullOrEmpty(defcolor))
                        defcolor = UMProductBLL.Instance.GetStyleSetting(UNION_MALL_ID, enbleStyle, "UpdateImage");
                    if (string.IsNullOrEmpty(defcolor))
                        defcolor = UMProductBLL.Instance.GetStyleDefaultColr(enbleStyle);

                    if (typeID == FieldTypeEnum.INPUT)
                    {
                        InputField descField = (InputField)schemaResult["descForPC"];
                        string descstr = string.Empty;

                        //如果旧款有款，前台调用别名款，textde_cn接口传入参数
                        if (string.IsNullOrEmpty(splitstyle))
                        {
                            // A plain-input description gets the whole HTML page for the enabled
                            // style, or for the split style when one exists, with newline
                            // characters removed.
                            descstr = ws.GetHtml(UNION_MALL_ID, enbleStyle.Substring(0, 11), "");
                            descstr = descstr.Replace("\n", "");
                        }
                        //如果转换颜色后调用，textde_cn传入转换后的款
                        else
                        {
                            descstr = ws.GetHtml(UNION_MALL_ID, splitstyle.Substring(0, 11),"");
                            descstr = descstr.Replace("\n", "");
                            
                        }

                        descField.Value = descstr;
                        field = descField;
                    }
                    else
                    {
                        // A complex description is assembled from seven module kinds in a fixed
                        // order, each with HTML content fetched for the enabled style and colour.
                        ComplexField descField = (ComplexField)schemaResult["descForPC"];
                        ComplexValue value = new ComplexValue();
                        // User modules take orders from 9 upward and are gathered in descs. The
                        // banner module joins without a size check, and the later ones join only
                        // while fewer than three are gathered. So if every kind maps to the user
                        // module, only banner, buyer note and picture are kept.
                        int descindex = 9;
                        string descNameId = "";
                        List<ComplexValue> descs = new List<ComplexValue>();

                        // GetTBDescModKey gives the module key that this category uses for the
                        // banner kind. When that key is desc_module_user_mod, the content becomes
                        // a named user module; otherwise it is set as a fixed module with order 1,
                        // and the later kinds use orders 2 to 7.
                        descNameId = UMProductBLL.Instance.GetTBDescModKey(cateID, UnionMallBll.UMTools.taobaoDescModules.bannerList.ToString());
                        string contents = ws.GetHtmltaobaobykey(UNION_MALL_ID,enbleStyle, defcolor, UnionMallBll.UMTools.taobaoDescModules.bannerList.ToString());
                        ComplexValue  headvalue = new ComplexValue();

                        headvalue.SetInputFieldValue(descNameId + "_content", contents);
                        if (descNameId == "desc_module_user_mod")
                        {
                            headvalue.SetInputFieldValue(descNameId + "_order", descindex.ToString());
                            headvalue.SetInputFieldValue(descNameId + "_name", "推荐款式");
                            descs.Add(headvalue);
                            descindex++;
                        }
                        else
                        {
                            headvalue.SetInputFieldValue(descNameId + "_order", "1");
                            value.SetComplexFieldValue(descNameId, headvalue);
                        }


                        descNameId = UMProductBLL.Instance.GetTBDescModKey(cateID, UnionMallBll.UMTools.taobaoDescModules.buyerNote.ToString());
                        string summarycontents = ws.GetHtmltaobaobykey(UNION_MALL_ID,enbleStyle, defcolor, UnionMallBll.UMTools.taobaoDescModules.buyerNote.ToString());
                        ComplexValue  summarycomplex = new ComplexValue();


                        summarycomplex.SetInputFieldValue(descNameId + "_content", summarycontents);


                        if (descNameId == "desc_module_user_mod")
                        {
                            summarycomplex.SetInputFieldValue(descNameId + "_order", descindex.ToString());
                            summarycomplex.SetInputFieldValue(descNameId + "_name", "说明");
                            if (descs.Count < 3)
                            {
                                descs.Add(summarycomplex);
                                descindex++;
                            }
                        }
                        else
                        {
                            summarycomplex.SetInputFieldValue(descNameId + "_order", "2");
                            value.SetComplexFieldValue(descNameId, summarycomplex);
                        }
                        descNameId = UMProductBLL.Instance.GetTBDescModKey(cateID, UnionMallBll.UMTools.taobaoDescModules.picture.ToString());
                        string picturecontents = ws.GetHtmltaobaobykey(UNION_MALL_ID,enbleStyle, defcolor, UnionMallBll.UMTools.taobaoDescModules.picture.ToString());
                        // For the KID brand, a picture module without any "<img" tag is replaced
                        // by the model-picture content.
                        if (!picturecontents.Contains("<img") && brand.ToUpper() == "KID")
                        {
                            picturecontents = ws.GetHtmltaobaobykey(UNION_MALL_ID, enbleStyle, defcolor, UnionMallBll.UMTools.taobaoDescModules.modelPicture.ToString());
                        }
                        ComplexValue modellistinfor = new ComplexValue();


                        modellistinfor.SetInputFieldValue(descNameId + "_content", picturecontents);

                        if (descNameId == "desc_module_user_mod")
                        {
                            modellistinfor.SetInputFieldValue(descNameId + "_order", descindex.ToString());
                            modellistinfor.SetInputFieldValue(descNameId + "_name", "效果图");
                            if (descs.Count < 3)
                            {
                                descs.Add(modellistinfor);
                                descindex++;
                            }
                        }
                        else
                        {
                            modellistinfor.SetInputFieldValue(descNameId + "_order", "3");
                            value.SetComplexFieldValue(descNameId, modellistinfor);

                        }

                        descNameId = UMProductBLL.Instance.GetTBDescModKey(cateID, UnionMallBll.UMTools.taobaoDescModules.modelPicture.ToString());
                        picturecontents = ws.GetHtmltaobaobykey(UNION_MALL_ID,enbleStyle, defcolor, UnionMallBll.UMTools.taobaoDescModules.modelPicture.ToString());
                        modellistinfor = new ComplexValue();

                        modellistinfor.SetInputFieldValue(descNameId + "_content", picturecontents);

                        if (descNameId == "desc_module_user_mod")
                        {
                            modellistinfor.SetInputFieldValue(descNameId + "_order", descindex.ToString());
                            modellistinfor.SetInputFieldValue(descNameId + "_name", "产品图");
                            if (descs.Count < 3)
                            {
                                descs.Add(modellistinfor);
                                descindex++;
                            }
                        }
                        else
                        {
                            modellistinfor.SetInputFieldValue(descNameId + "_order", "4");
                            value.SetComplexFieldValue(descNameId, modellistinfor);

                        }
                        descNameId = UMProductBLL.Instance.GetTBDescModKey(cateID, UnionMallBll.UMTools.taobaoDescModules.basicList.ToString());
                        string basiccontents = ws.GetHtmltaobaobykey(UNION_MALL_ID,enbleStyle, defcolor, UnionMallBll.UMTools.taobaoDescModules.basicList.ToString());
                        ComplexValue basiclist = new ComplexValue();


                        basiclist.SetInputFieldValue(descNameId + "_content", basiccontents);

                        if (descNameId == "desc_module_user_mod")
                        {
                            basiclist.SetInputFieldValue(descNameId + "_order", descindex.ToString());
                            basiclist.SetInputFieldValue(descNameId + "_name", "细节");
                            if (descs.Count < 3)
                            {
                                descs.Add(basiclist);
                                descindex++;
                            }
                        }
                        else
                        {
                            basiclist.SetInputFieldValue(descNameId + "_order", "5");
                            value.SetComplexFieldValue(descNameId, basiclist);

                        }
                        descNameId = UMProductBLL.Instance.GetTBDescModKey(cateID, UnionMallBll.UMTools.taobaoDescModules.sizeTable.ToString());
                        string sizecontents = ws.GetHtmltaobaobykey(UNION_MALL_ID,enbleStyle, defcolor, UnionMallBll.UMTools.taobaoDescModules.sizeTable.ToString());
                        ComplexValue sizelist = new ComplexValue();


                        sizelist.SetInputFieldValue(descNameId + "_content", sizecontents);
                        // Unlike the other kinds, the counter is advanced before the module is
                        // added; the resulting orders are the same.
                        if (descNameId == "desc_module_user_mod")
                        {
                            sizelist.SetInputFieldValue(descNameId + "_order", descindex.ToString());
                            sizelist.SetInputFieldValue(descNameId + "_name", "佐丹奴尺码");
                            if (descs.Count < 3)
                            {
                                descindex++;
                                descs.Add(sizelist);
                            }
                        }
                        else
                        {
                            sizelist.SetInputFieldValue(descNameId + "_order", "6");
                            value.SetComplexFieldValue(descNameId, sizelist);

                        }
                        descNameId = UMProductBLL.Instance.GetTBDescModKey(cateID, UnionMallBll.UMTools.taobaoDescModules.noticeList.ToString());
                        
                        string noticecontents = ws.GetHtmltaobaobykey(UNION_MALL_ID,enbleStyle, defcolor, UnionMallBll.UMTools.taobaoDescModules.noticeList.ToString());
                        ComplexValue noticelist = new ComplexValue();


                        noticelist.SetInputFieldValue(descNameId + "_content", noticecontents);
                        if (descNameId == "desc_module_user_mod")
                        {
                            noticelist.SetInputFieldValue(descNameId + "_order", descindex.ToString());
                            noticelist.SetInputFieldValue(descNameId + "_name", "注意事项");
                            // The notice module is the last one, so the counter is not advanced
                            // after it.
                            if (descs.Count < 3)
                                descs.Add(noticelist);
                        }
                        else
                        {
                            noticelist.SetInputFieldValue(descNameId + "_order", "7");
                            value.SetComplexFieldValue(descNameId, noticelist);

                        }
                        // desc_module_user_mods is set only when at least one module chose the
                        // user-module key.
                        if (descs.Count > 0)
                        {
                            value.SetMultiComplexFieldValues("desc_module_user_mods", descs);
                        }
                        descField.SetComplexValue(value);
                        field = descField;
                    }
                }
                //图片1-5
                if (ID == "item_images")  
                {
                    // Five main images are set in slots 0 to 4 from photo indexes 1 to 5 of the
                    // enabled style and colour. Each goes through UploadImageByChannelLocal, which
                    // gives empty text for a missing file or a failed upload.
                    ComplexField imageField = (ComplexField)schemaResult["item_images"];
                    ComplexValue imagevalue = new ComplexValue();

                    string img1 = "";
                    bool isxinpinstyle = false;
                    // Slot 0 passes true as the split flag only when the enabled style differs
                    // from the 11-character key, such as when a fake or source style is used.
                    // Slots 1 to 4 always pass true.
                    if (enbleStyle != styleID) isxinpinstyle = true;
                    img1 = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enbleStyle, defcolor, 1, isxinpinstyle, "");
                    img1 = UploadImageByChannelLocal(img1, img1, "icons", int.Parse(UNION_MALL_CHANNEL));

                    imagevalue.SetInputFieldValue("item_image_0", img1);


                    img1 = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enbleStyle, defcolor, 2, true, "");
                    img1 = UploadImageByChannelLocal(img1, img1, "icons", int.Parse(UNION_MALL_CHANNEL));
                        
                    imagevalue.SetInputFieldValue("item_image_1", img1);


                    img1 = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enbleStyle, defcolor, 3, true, "");
                    img1 = UploadImageByChannelLocal(img1, img1, "icons", int.Parse(UNION_MALL_CHANNEL));
                        
                    imagevalue.SetInputFieldValue("item_image_2", img1);


                    img1 = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enbleStyle, defcolor, 4, true, "");
                    img1 = UploadImageByChannelLocal(img1, img1, "icons", int.Parse(UNION_MALL_CHANNEL));
                        
                    imagevalue.SetInputFieldValue("item_image_3", img1);
       

                    img1 = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enbleStyle, defcolor, 5, true, "");
                    img1 = UploadImageByChannelLocal(img1, img1, "icons", int.Parse(UNION_MALL_CHANNEL));
                        
                    imagevalue.SetInputFieldValue("item_image_4", img1);
                    
                    imageField.SetComplexValue(imagevalue);
                    field = imageField;
                    
                }
                //无线详情图片
                if (ID == "descForMobile") 
                {
                    // Each mobile description image URL is uploaded as a poster and added as one
                    // image entry. Without URLs, the field is returned as null.
                    UnionMallBll.ProductHtmlDesc plan = new UnionMallBll.ProductHtmlDesc();
                    List<string> urls = plan.GenTaobaomobilidesc_old(UNION_MALL_ID, enbleStyle);
                    if (urls.Count > 0)
                    {
                        ComplexField gyField = (ComplexField)schemaResult["descForMobile"];
                        ComplexValue gyValue = new ComplexValue();

                        List<ComplexValue> gyvalues = new List<ComplexValue>();
                        foreach (string url in urls)
                        {
                            string guangyu_url = UploadImageByChannelLocal(url, url, "poster", int.Parse(UNION_MALL_CHANNEL));
                            ComplexValue gyImgValue = new ComplexValue();
                            gyImgValue.SetSingleCheckFieldValue("type", new Top.Schema.Values.Value("image"));
                            gyImgValue.SetInputFieldValue("value", guangyu_url);
                            
                            gyvalues.Add(gyImgValue);
                        }
                        gyValue.SetMultiComplexFieldValues("content", gyvalues);
                        gyField.SetComplexValue(gyValue);

                        field = gyField;
                    }
                }
                
                //无线详情页
                if (ID == "wireless_desc")
                {
                    // Each module present in the field's default value is carried over. Missing
                    // modules are created: shop discount and coupon enabled with the first option
                    // if there is one, item info and size enabled, and user_define, dapei and
                    // hot_recommanded disabled.
                    UnionMallBll.ProductHtmlDesc plan = new UnionMallBll.ProductHtmlDesc();
                    List<string> urls = plan.GenTaobaomobilidesc(UNION_MALL_ID, enbleStyle);

                    if (urls.Count > 0)
                    {
                        ComplexField gyField = (ComplexField)schemaResult["wireless_desc"];
                        ComplexValue gyValue = new ComplexValue();

                        // The default complex value supplies the modules already set, and subKeys
                        // is used to decide which ones to carry over.
                        ComplexValue  gyvalue1 = gyField.GetDefaultComplexValue();
                        ICollection<string> subKeys = gyvalue1.GetFieldKeySet();

                        
                        IDictionary<string, Top.Schema.Fields.Field> fieldmap = gyField.GetFieldMap();

                        if (subKeys.Contains<string>("shop_discount"))
                            gyValue.SetComplexFieldValue("shop_discount", gyvalue1.GetComplexFieldValue("shop_discount"));
                        else
                        {
                            ComplexField gyShopField=(ComplexField)fieldmap["shop_discount"];
                            ComplexValue gyshopdisvalue=new ComplexValue();
                            SingleCheckField gyshopdisidfield=(SingleCheckField)gyShopField.GetFieldMap()["shop_discount_id"];
                            if(gyshopdisidfield.GetOptions().Count>0)
                            {
                                gyshopdisvalue.SetSingleCheckFieldValue("shop_discount_enable", new Value("true"));
                                gyshopdisvalue.SetSingleCheckFieldValue("shop_discount_id",new Value(gyshopdisidfield.GetOptions()[0].Value));
                            }
                            else 
                            gyshopdisvalue.SetSingleCheckFieldValue("shop_discount_enable", new Value("true"));
                            gyValue.SetComplexFieldValue("shop_discount", gyshopdisvalue);
                        }
                        if (subKeys.Contains<string>("coupon"))
                            gyValue.SetComplexFieldValue("coupon", gyvalue1.GetComplexFieldValue("coupon"));
                        else
                        {
                            ComplexField gyShopField=(ComplexField)fieldmap["coupon"];
                            ComplexValue gyshopdisvalue=new ComplexValue();
                            SingleCheckField gyshopdisidfield=(SingleCheckField)gyShopField.GetFieldMap()["coupon_id"];
                            if (gyshopdisidfield.GetOptions().Count > 0)
                            {
                                gyshopdisvalue.SetSingleCheckFieldValue("coupon_enable", new Value("true"));
                                gyshopdisvalue.SetSingleCheckFieldValue("coupon_id",new Value(gyshopdisidfield.GetOptions()[0].Value));
                            }
                            else
                            gyshopdisvalue.SetSingleCheckFieldValue("coupon_enable", new Value("true"));
                            gyValue.SetComplexFieldValue("coupon", gyshopdisvalue);

                        }
                        if (subKeys.Contains<string>("item_info"))
                            gyValue.SetComplexFieldValue("item_info", gyvalue1.GetComplexFieldValue("item_info"));
                        else
                        {
                            
                            ComplexValue gyshopdisvalue=new ComplexValue();
                            gyshopdisvalue.SetSingleCheckFieldValue("item_info_enable", new Value("true"));
                            gyValue.SetComplexFieldValue("item_info", gyshopdisvalue);

                        }
                        if (subKeys.Contains<string>("size"))
                            gyValue.SetComplexFieldValue("size", gyvalue1.GetComplexFieldValue("size"));
                        else
                        {
                            
                            ComplexValue gyshopdisvalue=new Top.Schema.Values.ComplexValue();
                            gyshopdisvalue.SetSingleCheckFieldValue("size_enable", new Value("true"));
                            gyValue.SetComplexFieldValue("size", gyshopdisvalue);

                        }
                        if (subKeys.Contains<string>("user_define"))
                            gyValue.SetComplexFieldValue("user_define", gyvalue1.GetComplexFieldValue("user_define"));
                        else
                        {
                            
                            ComplexValue gyshopdisvalue=new ComplexValue();
                            gyshopdisvalue.SetSingleCheckFieldValue("user_define_enable", new Value("false"));
                            gyValue.SetComplexFieldValue("user_define", gyshopdisvalue);

                        }
                        
                        ComplexValue gyitemPicvalue=new ComplexValue();
                        gyitemPicvalue.SetSingleCheckFieldValue("item_picture_enable", new Value("true"));
                        // The item_picture module is rebuilt on every call from at most the first
                        // 20 URLs, each uploaded as a poster.
                        for (int i = 0; i < (urls.Count > 20 ? 20 : urls.Count);i++ )
                        {
                            string guangyu_url = UploadImageByChannelLocal(urls[i], urls[i], "poster", int.Parse(UNION_MALL_CHANNEL));
                          
                            gyitemPicvalue.SetInputFieldValue("item_picture_image_" + i.ToString(), guangyu_url);
                        }
                        
                        gyValue.SetComplexFieldValue("item_picture", gyitemPicvalue);
                        if (subKeys.Contains<string>("dapei"))
                            gyValue.SetComplexFieldValue("dapei", gyvalue1.GetComplexFieldValue("dapei"));
                        else
                        {
                            
                            ComplexValue gyshopdisvalue=new ComplexValue();
                            gyshopdisvalue.SetSingleCheckFieldValue("dapei_enable", new Value("false"));
                            gyValue.SetComplexFieldValue("dapei", gyshopdisvalue);

                        }

                        if (subKeys.Contains<string>("hot_recommanded"))
                            gyValue.SetComplexFieldValue("hot_recommanded", gyvalue1.GetComplexFieldValue("hot_recommanded"));
                        else
                        {
                            
                            ComplexValue gyshopdisvalue=new ComplexValue();
                            gyshopdisvalue.SetSingleCheckFieldValue("hot_recommanded_enable", new Value("false"));
                            gyValue.SetComplexFieldValue("hot_recommanded", gyshopdisvalue);

                        }

                        gyField.SetComplexValue(gyValue);
                          
                        field = gyField;
                    }
                }
                // The tag image is photo type 6 with key PP for the 11-character style. When that
                // lookup throws or returns empty, the enabled style is tried.
                if (ID == "diaopai_pic") 
                {
                    string img = "";
                    try
                    {
                        img = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, styleID, "PP", 6, false, "");
                    }
                    catch
                    { }
                    if (string.IsNullOrEmpty(img))
                        img = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enbleStyle, "PP", 6, false, "");
                    img = UploadImageByChannelLocal(img, img, "icons", int.Parse(UNION_MALL_CHANNEL));
                    InputField imageField = (InputField)schemaResult["diaopai_pic"];
                    imageField.Value = img;
                    field = imageField;
                }
                //附加信息
                if (ID == "item_attach_images") 
                {
                    // The attachment images use keys PP and WW with the same fallback as the tag
                    // image, and are stored as attach_51 and attach_52.
                    ComplexField imageField = (ComplexField)schemaResult["item_attach_images"];
                    ComplexValue imagevalue = new ComplexValue();
                    string img = "";
                    try
                    {
                        img = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, styleID, "PP", 6, false, "");
                    }
                    catch
                    { }
                    if (string.IsNullOrEmpty(img))
                        img = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enbleStyle, "PP", 6, false, "");
                    img = UploadImageByChannelLocal(img, img, "icons", int.Parse(UNION_MALL_CHANNEL));
                    imagevalue.SetInputFieldValue("attach_51", img);
                    img = "";
                    try
                    {
                        img = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, styleID, "WW", 6, false, "");
                    }
                    catch
                    { }
                    if (string.IsNullOrEmpty(img))
                        img = TaobaoProduct.GetPhotoPath(UNION_MALL_ID, enbleStyle, "WW", 6, false, "");
                    img = UploadImageByChannelLocal(img, img, "icons", int.Parse(UNION_MALL_CHANNEL));
                    imagevalue.SetInputFieldValue("attach_52", img);
                
                    imageField.SetComplexValue(imagevalue);
                    field = imageField;
                }
                //宝贝分类
                if (ID == "shopCats")
                {
                    //根据CategpoyID 选择分类
                    List<string> shopcats = new List<string>();
                    // Every shop category configured for the enabled style is added. With none
                    // configured, the field is returned with no values.
                    shopcats = UMCategoryBLL.Instance.GetItemCustomerCategoryList(UNION_MALL_ID, enbleStyle);
                    MultiCheckField field1 = (MultiCheckField)schemaResult["shopCats"];

                    if (shopcats.Count > 0)
                    {
                        foreach (string cat in shopcats)
                        {
                            field1.AddValue(cat);
                        }
                    }
                    field = field1;
                }
                //卖家自定义图片
                if (ID == "vertical_image")
                {
                    // The vertical image is looked up through GetSSPhotoPaht for the enabled style
                    // and colour, then uploaded with URL reuse.
                    string img = TaobaoProduct.GetSSPhotoPaht(enbleStyle, UNION_MALL_ID, defcolor, "");
                    img = UploadImageByChannelLocal(img, img, "icons", int.Parse(UNION_MALL_CHANNEL));
                    InputField typeField1 = (InputField)schemaResult["vertical_image"];
                    typeField1.Value = img;

                    field = typeField1;
                }
                //售后服务方式
                if (ID == "service_version")
                {

                    InputField typeField1 = (InputField)schemaResult["service_version"];
                    // service_version, auction_point and has_invoice copy the field's default
                    // value. auction_point falls back to "0.5" when it has no default.
                    typeField1.Value = typeField1.GetDefaultValue();

                    field = typeField1;
                }
                //是否有拍卖积分
                if (ID == "auction_point")
                {

                    InputField typeField1 = (InputField)schemaResult["auction_point"];
                    typeField1.Value = typeField1.GetDefaultValue();
                    if (typeField1.Value == null)
                        typeField1.Value = "0.5";

                    field = typeField1;
                }
                //是否开发票
                if (ID == "has_invoice")
                {

                    SingleCheckField typeField1 = (SingleCheckField)schemaResult["has_invoice"];
                    typeField1.SetValue(typeField1.GetDefaultValue());

                    field = typeField1;
                }
                if (ID == "delivery_way")
                {

                    MultiCheckField typeField1 = (MultiCheckField)schemaResult["delivery_way"];

                    typeField1.AddValue("2");

                    field = typeField1;
                }
                //运费付款方式
                if (ID == "freight_payer")
                {

                    SingleCheckField typeField1 = (SingleCheckField)schemaResult["freight_payer"];
                    // The default of freight_payer is kept only when it is "2"; any other value,
                    // including none, becomes "1".
                    string title2 = typeField1.GetDefaultValue();
                    if (title2 != null && title2 == "2")
                        typeField1.SetValue("2");
                    else
                        typeField1.SetValue("1");

                    field = typeField1;
                }
                if (ID == "freight_by_buyer")
                {
                    SingleCheckField typeField1 = (SingleCheckField)schemaResult["freight_by_buyer"];
                    typeField1.SetValue("postage");
                    field = typeField1;
                }
                //是否进入VIP
                if (ID == "vipDiscount")
                {
                    SingleCheckField typeField1 = (SingleCheckField)schemaResult["vipDiscount"];
                    typeField1.SetValue("0");
                    field = typeField1;
                }
            }
            // field stays null for any id not handled above. It is also null for handled ids that
            // found nothing to set, such as descForMobile or wireless_desc without URLs and
            // sell_points without text.
            return field;
        }

        /// <summary>
        /// 获取尺码模板列表
        /// </summary>
        public Response GetSizeMappingTemplates()
        {
            // Every template returned is saved for this mall. Convert.ToInt32 throws
            // OverflowException for an ID above Int32.MaxValue. On failure the error is copied
            // into the Response and mailed.
            Response res = new Response();

            TmallItemSizemappingTemplatesListRequest req = new TmallItemSizemappingTemplatesListRequest();
            TmallItemSizemappingTemplatesListResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemSizemappingTemplatesList(req, UNION_MALL_NAME);
            if (!rsp.IsError)
            {
                foreach (SizeMappingTemplate smt in rsp.SizeMappingTemplates)
                {
                    UMProductBLL.Instance.SaveSizeMappingTemplate(UNION_MALL_ID,Convert.ToInt32(smt.TemplateId), smt.TemplateName, smt.TemplateContent);
                }
            }
            else
            {
                res.IsError = rsp.IsError;
                res.MailTitle = "GetSizeMappingTemplates Error";
                res.ErrCode = rsp.ErrCode;
                res.ErrMsg = rsp.ErrMsg;
                res.SubErrCode = rsp.SubErrCode;
                res.SubErrMsg = rsp.SubErrMsg;
                Tools.Instance.ErrSendMail(res, UNION_MALL_ID);
            }
            return res;
        }

        /// <summary>
        /// 创建尺码模板
        /// </summary>
        /// <param name="name">新建的尺码表名称</param>
        /// <param name="content">尺码表格式内容</param>
        public Response CreateSizeMappingTemplate(string name, string content)
        {
            // On success, the local record is saved from the created template in the response, so
            // the platform's ID is stored.
            Response res = new Response();

            TmallItemSizemappingTemplateCreateRequest req = new TmallItemSizemappingTemplateCreateRequest();
            req.TemplateName = name;
            req.TemplateContent = content;
            TmallItemSizemappingTemplateCreateResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemSizemappingTemplateCreate(req, UNION_MALL_NAME);
            if (rsp.IsError)
            {
                res.IsError = rsp.IsError;
                res.MailTitle = "CreateSizeMappingTemplate Error";
                res.ErrCode = rsp.ErrCode;
                res.ErrMsg = rsp.ErrMsg;
                res.SubErrCode = rsp.SubErrCode;
                res.SubErrMsg = rsp.SubErrMsg;
                Tools.Instance.ErrSendMail(res, UNION_MALL_ID);
            }
            else
            {

                UMProductBLL.Instance.SaveSizeMappingTemplate(UNION_MALL_ID,Convert.ToInt32(rsp.SizeMappingTemplate.TemplateId), rsp.SizeMappingTemplate.TemplateName, rsp.SizeMappingTemplate.TemplateContent);
            }

            return res;
        }

        /// <summary>
        /// 更新尺码模板
        /// </summary>
        /// <param name="id">尺码模板ID</param>
        /// <param name="name">更新的模板名称</param>
        /// <param name="content">更新的尺码表格式内容</param>
        public Response ModifySizeMappingTemplate(long id, string name, string content)
        {
            // On success, the local record is saved from the arguments rather than from the
            // response. The ID is narrowed with Convert.ToInt32.
            Response res = new Response();

            TmallItemSizemappingTemplateUpdateRequest req = new TmallItemSizemappingTemplateUpdateRequest();
            req.TemplateId = id;
            req.TemplateName = name;
            req.TemplateContent = content;
            TmallItemSizemappingTemplateUpdateResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemSizemappingTemplateUpdate(req, UNION_MALL_NAME);
            if (rsp.IsError)
            {
                res.IsError = rsp.IsError;
                res.MailTitle = "ModifySizeMappingTemplate Error";
                res.ErrCode = rsp.ErrCode;
                res.ErrMsg = rsp.ErrMsg;
                res.SubErrCode = rsp.SubErrCode;
                res.SubErrMsg = rsp.SubErrMsg;
                Tools.Instance.ErrSendMail(res, UNION_MALL_ID);
            }
            else
            {
                UMProductBLL.Instance.SaveSizeMappingTemplate(UNION_MALL_ID,Convert.ToInt32(id), name, content);
            }

            return res;
        }

        /// <summary>
        /// 删除尺码模板
        /// </summary>
        /// <param name="id">尺码模板ID</param>
        public Response DeleteSizeMappingTemplate(long id)
        {
            // Only the failure path acts: the error is copied into the Response and mailed.
            // Success returns an empty Response.
            Response res = new Response();

            TmallItemSizemappingTemplateDeleteRequest req = new TmallItemSizemappingTemplateDeleteRequest();
            req.TemplateId = id;
            TmallItemSizemappingTemplateDeleteResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemSizemappingTemplateDelete(req, UNION_MALL_NAME);
            if (rsp.IsError)
            {
                res.IsError = rsp.IsError;
                res.MailTitle = "DeleteSizeMappingTemplate Error";
                res.ErrCode = rsp.ErrCode;
                res.ErrMsg = rsp.ErrMsg;
                res.SubErrCode = rsp.SubErrCode;
                res.SubErrMsg = rsp.SubErrMsg;
            Tools.Instance.ErrSendMail(res, UNION_MALL_ID);
            }
            return res;
        }

        /// <summary>
        /// 根据尺码模板Id获取尺码模板详细数据
        /// </summary>
        /// <param name="id">尺码模板ID</param>
        public Response GetSizeMappingTemplate(long id)
        {
            // On success, the fetched template replaces or adds the local record. On failure, the
            // error is mailed and returned.
            Response res = new Response();

            TmallItemSizemappingTemplateGetRequest req = new TmallItemSizemappingTemplateGetRequest();
            req.TemplateId = id;
            TmallItemSizemappingTemplateGetResponse rsp = TaobaoClient.Instance.SyncClient.TmallItemSizemappingTemplateGet(req, UNION_MALL_NAME);
            if (!rsp.IsError)
                UMProductBLL.Instance.SaveSizeMappingTemplate(UNION_MALL_ID,Convert.ToInt32(rsp.SizeMappingTemplate.TemplateId), rsp.SizeMappingTemplate.TemplateName, rsp.SizeMappingTemplate.TemplateContent);
            else
            {
                res.IsError = rsp.IsError;
                res.MailTitle = "GetSizeMappingTemplate Error";
                res.ErrCode = rsp.ErrCode;
                res.ErrMsg = rsp.ErrMsg;
                res.SubErrCode = rsp.SubErrCode;
                res.SubErrMsg = rsp.SubErrMsg;
                Tools.Instance.ErrSendMail(res, UNION_MALL_ID);
            }
            return res;
        }


        /// <summary>
        /// 搜索上架商品的商品列表，通过商品编码
        /// </summary>
        /// <param name="styleID">款式码</param>
        /// <returns></returns>
        public List<Item> GetSearchItem(string styleID, ref string errmsg)
        {
            // Finds the items for a style in three stages. First, item IDs stored locally for the
            // mall are each fetched with GetItem. If that gives nothing, a custom-get by outer ID
            // is tried. If that also fails, a single item ID from LoadMallStyleID is fetched. The
            // result is a list of the items found, or null.
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);
            List<Item> items = new List<Item>();
                // An exception from any GetItem or parse discards the items already found, because
                // items becomes null, and the outer-ID search runs next.
                List<string> itemids = UMProductBLL.Instance.GetTBMallids(UNION_MALL_ID,styleID);
                try
                {
                    foreach (string itemid in itemids)
                    {
                        UnionMallSync.tmallsync.GetItemResponse irsp = TaobaoClient.Instance.SyncClient.GetItem(long.Parse(itemid),UNION_MALL_NAME);
                        if (irsp.IsError)
                        {
                            // In this stage errmsg is overwritten with the platform message
                            // instead of appended, so earlier text in it is lost.
                            errmsg = irsp.ErrMsg;
                            if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder strBody = new StringBuilder();
                                strBody.AppendLine("<span>淘宝 运行GetSearchItem GetItemResponse时出错:");
                                strBody.AppendLine("</br>");
                                strBody.AppendLine("出错信息:" + irsp.ErrMsg);
                                strBody.AppendLine("</br>");
                                strBody.AppendLine("error code: " + irsp.ErrMsg);
                                strBody.AppendLine("</br>");
                                strBody.AppendLine("详细参数: ");
                                strBody.AppendLine("</br>");
                                strBody.AppendLine("</br>");

                                strBody.AppendLine("操作人: " + System.Environment.UserName);
                                strBody.AppendLine("</br>");
                                strBody.AppendLine("操作机号: " + System.Environment.MachineName);
                                strBody.AppendLine("</br>");
                                strBody.AppendLine("</span>");
                                Tools.Instance.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), "淘宝 运行GetSearchItem GetItem方法时出错", strBody.ToString());
                            }
                        }
                        else
                        {
                            // ItemResponse is raw response text. TopUtils.ParseResponse turns it
                            // into the standard seller-get response, whose Item is collected.
                            ItemSellerGetResponse rsp = Top.Api.Util.TopUtils.ParseResponse<ItemSellerGetResponse>(irsp.ItemResponse);
                            items.Add(rsp.Item);
                        }
                    }
                }
                catch (Exception)
                {
                    items = null;
                }


                // The outer-ID search runs when the stored IDs gave no items or failed, and only
                // for a non-empty style key.
                if (items == null || items.Count == 0)
                {

                    if (styleID != string.Empty)
                    {
                        ItemsCustomGetRequest req = new ItemsCustomGetRequest();
                        // The custom-get looks items up by outer ID equal to the 11-character
                        // style key.
                        req.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_module_info,desc_modules";
                        req.OuterId = styleID;
                        try
                        {
                            ItemsCustomGetResponse rsp = tbclient.ItemsCustomGetExecute(req, UNION_MALL_NAME, "", "", "", "");
                            if (rsp.IsError)
                            {
                                Log("Taobao GetSearchItem error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                                if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg))
                                    errmsg = errmsg + rsp.SubErrMsg + " ";
                                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {

                                    StringBuilder strBody = new StringBuilder();
                                    strBody.AppendLine("<span>淘宝 运行GetSearchItem方法时出错:");
                                    strBody.AppendLine("</br>");
                                    strBody.AppendLine("出错信息:" + rsp.SubErrMsg);
                                    strBody.AppendLine("</br>");
                                    strBody.AppendLine("详细参数: ");
                                    strBody.AppendLine("</br>");
                                    strBody.AppendLine("商品OuterId= " + req.OuterId);
                                    strBody.AppendLine("</br>");
                                    strBody.AppendLine("其他参数: " + req.Fields);
                                    strBody.AppendLine("</br>");

                                    strBody.AppendLine("操作人:" + System.Environment.UserName);
                                    strBody.AppendLine("</br>");
                                    strBody.AppendLine("操作机号:" + System.Environment.MachineName);
                                    strBody.AppendLine("</br>");
                                    strBody.AppendLine("</span>");
                                    Tools.Instance.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行GetSearchItem方法时出错", strBody.ToString());

                                }
                                items = null;

                            }
                            else
                            {
                                // Only the first hit is fetched in full with the seller-get call;
                                // any other hits are dropped. No hits at all means null.
                                if (rsp.Items.Count > 0)
                                {
                                    ItemSellerGetRequest itemreq = new ItemSellerGetRequest();
                                    itemreq.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station,desc_modules,";
                                    itemreq.NumIid = rsp.Items[0].NumIid;
                                    ItemSellerGetResponse itemrsp = tbclient.ItemSellerGetExecute(itemreq,UNION_MALL_NAME);
                                    if (itemrsp.IsError)
                                    {
                                        Log("Taobao GetSearchItem error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                                        if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg))
                                            errmsg = errmsg + rsp.SubErrMsg + " ";

                                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                        {

                                            StringBuilder strBody = new StringBuilder();
                                            strBody.AppendLine("<span>淘宝 运行GetSearchItem方法时出错:");
                                            strBody.AppendLine("</br>");
                                            strBody.AppendLine("出错信息:" + rsp.SubErrMsg);
                                            strBody.AppendLine("</br>");
                                            strBody.AppendLine("详细参数: ");
                                            strBody.AppendLine("</br>");
                                            strBody.AppendLine("商品OuterId= " + req.OuterId);
                                            strBody.AppendLine("</br>");
                                            strBody.AppendLine("其他参数: " + req.Fields);
                                            strBody.AppendLine("</br>");

                                            strBody.AppendLine("操作人:" + System.Environment.UserName);
                                            strBody.AppendLine("</br>");
                                            strBody.AppendLine("操作机号:" + System.Environment.MachineName);
                                            strBody.AppendLine("</br>");
                                            strBody.AppendLine("</span>");
                                            Tools.Instance.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行GetSearchItem方法时出错", strBody.ToString());
                                        }
                                        items = null;

                                    }
                                    else
                                    {
                                        Item item = itemrsp.Item;
                                        items = new List<Item>();
                                        items.Add(item);
                                    }

                                }
                                else
                                {
                                    items = null;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            if (!errmsg.Contains(ex.Message))
                                errmsg = errmsg + ex.Message + " ";
                            // Only an exception whose message is the Chinese .NET null-reference
                            // text triggers one retry of the same request. A successful retry
                            // returns its raw item list without the full seller-get fetch, and
                            // other exceptions leave items null.
                            if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                            {
                                ItemsCustomGetResponse rsp = tbclient.ItemsCustomGetExecute(req, UNION_MALL_NAME, "", "", "", "");

                                if (rsp.IsError)
                                {
                                    Log("Taobao GetSearchItem error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                                    if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg))
                                        errmsg = errmsg + rsp.SubErrMsg + " ";
                                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {

                                        StringBuilder strBody = new StringBuilder();
                                        strBody.AppendLine("<span>淘宝 运行GetSearchItem方法时出错:");
                                        strBody.AppendLine("</br>");
                                        strBody.AppendLine("出错信息:" + rsp.SubErrMsg);
                                        strBody.AppendLine("</br>");
                                        strBody.AppendLine("详细参数: ");
                                        strBody.AppendLine("</br>");
                                        strBody.AppendLine("商品OuterId= " + req.OuterId);
                                        strBody.AppendLine("</br>");
                                        strBody.AppendLine("其他参数: " + req.Fields);
                                        strBody.AppendLine("</br>");

                                        strBody.AppendLine("操作人:" + System.Environment.UserName);
                                        strBody.AppendLine("</br>");
                                        strBody.AppendLine("操作机号:" + System.Environment.MachineName);
                                        strBody.AppendLine("</br>");
                                        strBody.AppendLine("</span>");
                                        Tools.Instance.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行GetSearchItem方法时出错", strBody.ToString());
                                    }
                                    items = null;
                                }
                                else
                                    items = rsp.Items;
                                
                            }
                            else
                                items = null;
                        }

                            // The last stage runs only when the earlier stages ended with null,
                            // not with an empty list.
                            if (items == null)
                            {
                                //查询并投放相关的数据到接口会话表
                                string itemsession =  UMProductBLL.Instance.LoadMallStyleID(UNION_MALL_ID,styleID);
                                // A stored item ID is fetched in full and returned as a one-item
                                // list. Any error adds its message to errmsg and, when enabled,
                                // mails the style, item ID and requested fields.
                                if (!string.IsNullOrEmpty(itemsession))
                                {
                                    ItemSellerGetRequest itemreq = new ItemSellerGetRequest();
                                    itemreq.Fields = "iid,detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time,stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,auto_repost,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,outer_id,is_virtual,is_taobao,is_ex,videos,is_3D,score,volume,one_station";
                                    itemreq.NumIid =long.Parse(itemsession);
                                    try
                                    {
                                        ItemSellerGetResponse itemrsp = tbclient.ItemSellerGetExecute(itemreq, UNION_MALL_NAME);

                                        if (itemrsp.IsError)
                                        {
                                            Log("Taobao GetSearchItem error msg:" + itemrsp.ErrMsg + "; error code: " + itemrsp.ErrCode, "F");
                                            if (itemrsp.SubErrMsg != null && !errmsg.Contains(itemrsp.SubErrMsg))
                                                errmsg = errmsg + itemrsp.SubErrMsg + " ";
                                            if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                            {
                                                StringBuilder strBody = new StringBuilder();
                                                strBody.AppendLine("<span>淘宝 运行ItemSellerGetResponse时出错:");
                                                strBody.AppendLine("</br>");
                                                strBody.AppendLine("出错信息:" + itemrsp.SubErrMsg);
                                                strBody.AppendLine("</br>");
                                                strBody.AppendLine("详细参数: ");
                                                strBody.AppendLine("</br>");
                                                strBody.AppendLine("商品Sku= " + styleID);
                                                strBody.AppendLine("</br>");
                                                strBody.AppendLine("商品IID= " + itemreq.NumIid);
                                                strBody.AppendLine("</br>");
                                                strBody.AppendLine("其他参数: " + itemreq.Fields);
                                                strBody.AppendLine("</br>");
                                      

                                                strBody.AppendLine("操作人:" + System.Environment.UserName);
                                                strBody.AppendLine("</br>");
                                                strBody.AppendLine("操作机号:" + System.Environment.MachineName);
                                                strBody.AppendLine("</br>");
                                                strBody.AppendLine("</span>");
                                                Tools.Instance.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行ItemSellerGetResponse时出错", strBody.ToString());
                                                items = null;
                                            }
                                        }
                                        else
                                        {

                                            Item item = itemrsp.Item;
                                            items = new List<Item>();
                                            items.Add(item);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        if (!errmsg.Contains(ex.Message))
                                            errmsg = errmsg + ex.Message + " ";
                                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                        {
                                            StringBuilder strBody = new StringBuilder();
                                            strBody.AppendLine("<span>淘宝 运行ItemSellerGetResponse时出错:");
                                            strBody.AppendLine("</br>");
                                            strBody.AppendLine("出错信息:" + ex.Message);
                                            strBody.AppendLine("</br>");
                                            strBody.AppendLine("详细参数: ");
                                            strBody.AppendLine("</br>");
                                            strBody.AppendLine("商品Sku= " + styleID);
                                            strBody.AppendLine("</br>");
                                            strBody.AppendLine("商品IID= " + itemreq.NumIid);
                                            strBody.AppendLine("</br>");
                                            strBody.AppendLine("其他参数: " + itemreq.Fields);
                                            strBody.AppendLine("</br>");
                                            strBody.AppendLine("操作人:" + System.Environment.UserName);
                                            strBody.AppendLine("</br>");
                                            strBody.AppendLine("操作机号:" + System.Environment.MachineName);
                                            strBody.AppendLine("</br>");
                                            strBody.AppendLine("</span>");
                                            Tools.Instance.ErrSendMail(Tools.Instance.GetEmailRole(UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UNION_MALL_ID, "C"), UNION_MALL_NAME + " 运行ItemSellerGetResponse时出错", strBody.ToString());
                                        }
                                        items = null;
                                    }
                                }
                            }
                        // Reached after the outer-ID stages, returning whatever list or null they
                        // left.
                        return items;
                    }

                    else
                    {
                        // Reached when the outer-ID stages are skipped because the style key is
                        // empty; items may be null or an empty list.
                        return items;
                    }
                }
                else
                    return items;
        }

        /// <summary>
        /// Built on first use with the gateway URL and app credentials, and used only for picture
        /// uploads.
        /// </summary>
        private Top.Api.ITopClient TBClient
       {
           get
           {
               if (_tbclient1 == null)
               {
                   string url = "http://gw.api.taobao.com/router/rest";
                   string appkey = "YOUR_APP_KEY";
                   string secret = "YOUR_APP_SECRET";
                   _tbclient1 = new DefaultTopClient(url, appkey, secret);
               }
               return _tbclient1;
           }
       }

       /// <summary>
       /// Doubles each single quote so a value can sit inside a quoted T-SQL literal, so O'Neil
       /// becomes O''Neil. A null value becomes empty text.
       /// </summary>
       private static string SqlQuote(string value)
       {
           return value == null ? string.Empty : value.Replace("'", "''");
       }

       /// <summary>
       /// Returns a picture URL for an image, uploading it at most once per key, type and channel.
       /// A stored-procedure lookup returns a saved URL first. Otherwise the file is uploaded into
       /// that channel's picture category under its session, and the new URL is stored. Empty text
       /// is returned for a missing file, an upload error or any exception.
       /// </summary>
       public string UploadImageByChannelLocal(string key, string path, string type, int channel)
       {
           // The procedure call passes the quoted key and type and the channel number; the first
           // column of the first row, when present, is the stored URL.
           string sql = "jd_GettaobaoimgUrl '" + SqlQuote(key) + "','" + SqlQuote(type) + "'," + channel.ToString();

           DataSet ds = Tiger.Common.DBClient.GetDBData(sql, Tools.tiger13eshopconn);
           if (ds.Tables[0].Rows.Count > 0)
           {
               return ds.Tables[0].Rows[0][0].ToString();
           }
           else
           {
               // Forward slashes become backslashes, and the share prefix is added when the path
               // does not start with it. For example, "/img/a.jpg" becomes "\img\a.jpg" under that
               // prefix.
               if (path.Contains("/"))
               {
                   path = path.Replace("/", @"\");
               }
               if (!path.StartsWith(@"\\files.example"))
               {
                   path = @"\\files.example" + path;
               }
               // A file missing from the share returns empty text before any upload is tried, and
               // nothing is stored.
               if (!Tiger.Common.SystemFunction.DiskFileExists(path))
                   return string.Empty;

               PictureUploadRequest req = new PictureUploadRequest();
               System.IO.FileInfo info = new System.IO.FileInfo(path);
               FileItem fileitem = new FileItem(info);
               req.Img = fileitem;
               // The image title is the key. The picture category set here is replaced by the
               // channel choice below.
               req.PictureCategoryId = 18339115016066625;
               req.ImageInputTitle = key;
               try
               {
                   // Channels 1, 48, 49, 51 and 57 each have their own picture category and
                   // session. Any other channel uses the same values as channel 1.
                   string topsession = "YOUR_TOP_SESSION_48";
                   if (channel == 1)
                   {
                       req.PictureCategoryId = 18339115016066625;
                       topsession = "YOUR_TOP_SESSION_1";
                   }
                   else if (channel == 48)
                   {
                       req.PictureCategoryId = 18188144309754665;
                       topsession = "YOUR_TOP_SESSION_48";
                   }
                   else if (channel == 49)
                   {
                       req.PictureCategoryId = 19187147360774736;
                       topsession = "YOUR_TOP_SESSION_49";
                   }
                   else if (channel == 51)
                   {
                       req.PictureCategoryId = 14356162171467439;
                       topsession = "YOUR_TOP_SESSION";
                   }
                   else if (channel == 57)
                   {
                       req.PictureCategoryId = 170511112136551726;
                       topsession = "YOUR_TOP_SESSION_57";
                   }
                   else
                   {
                       req.PictureCategoryId = 18339115016066625;
                       topsession = "YOUR_TOP_SESSION_1";
                   }
                   // The upload goes through TBClient, not TaobaoClient.Instance.SyncClient, with
                   // the session string chosen above.
                   PictureUploadResponse rsp = TBClient.Execute(req, topsession);
                   if (rsp.IsError)
                   {
                       return string.Empty;
                   }
                   string url = rsp.Picture.PicturePath;
                   // The new URL is stored under the same key, type and channel, so the next call
                   // for this image returns it without uploading.
                   sql = "jd_updatetaobaoimg '" + SqlQuote(key) + "','" + SqlQuote(type) + "','" + SqlQuote(url) + "'," + channel.ToString();
                   Tiger.Common.DBClient.NonQuery(sql, Tools.tiger13eshopconn);
                   return url;
               }
               catch (Exception)
               {
                   return string.Empty;
               }
           }
       }

    }
}
