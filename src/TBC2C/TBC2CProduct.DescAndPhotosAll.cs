/*
 * Builds Taobao schema field values for a product and runs bulk updates of descriptions, SKU
 * photos, main images and shipping across store items. GenMatchField fills one field from the rule
 * XML. It uses values configured for the category and field ID when any exist. Otherwise it builds
 * the value from product data: the PC description modules, the mobile description images or the
 * wireless description layout. Image fields upload local image paths through a TmallItem for the
 * configured channel and store the returned URLs. The batch methods fetch on-sale or inventory
 * items and pass each outer ID to the per-item update methods, threading one error-message string
 * by reference through every call.
 */
#region NameSpaces

using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Top.Api.Util;
using Top.Api.Parser;
using Top.Api.Domain;
using Top.Api;

using Top.Schema;
using Top.Schema.Service;
using Top.Schema.Fields;
using Top.Schema.Factory;
using Top.Schema.Handler;
using Top.Schema.Enums;
using Top.Schema.Values;
using Top.Schema.Service.Vo;
using Top.Schema.Service.Request;
using Top.Schema.Service.Response;

using UnionMallBll;
using static UnionMallBll.UMTools;
using UnionMallEntity;

using UnionMallSync;
using UnionMallSync.Taobao;

#endregion

namespace UnionMallSync.TBC2C
{
    public partial class TBC2CProduct : Handler, ISyncProduct
    {
        #region 映射规则方法

        /* 产品自定义映射 */
        public Field GenMatchField(string cateID, string ID, FieldTypeEnum typeID, string ruleXml, IDictionary<string, string> parameters, bool isnewproduct)
        {
            // Returns the field taken from the parsed rule XML with its value filled in. It
            // returns null when neither a configured value nor one of the handled field IDs
            // applies. Table 0 of the value config holds the field's Type and Rule, and table 1
            // holds the configured values. Any row in table 1 takes priority, so the product-data
            // paths further down run only when that table is empty.
            Field field = null;
            DataSet ds = UMProductBLL.Instance.GetValueConfig(cateID, ID);
            // demap maps field IDs to the Field objects parsed from ruleXml; every branch below
            // takes its field from this map by key and sets the value on that object before
            // returning it.
            IDictionary<string, Field> demap = SchemaReader.ReadXmlForMap(ruleXml);
            DataTable initDt = ds.Tables[0];
            DataTable allInitTb = ds.Tables[1];

            // Type stays empty when table 0 has no row; then no typed branch below matches and the
            // result is null even if table 1 has values.
            string Type = string.Empty;
            string Rule = "false";
            if (initDt.Rows.Count > 0)
            {
                Type = initDt.Rows[0]["Type"].ToString();
                Rule = initDt.Rows[0]["Rule"].ToString();
            }
            if (allInitTb.Rows.Count > 0)
            {
                // Type is upper-cased before it is compared with the enum names, so "input" and
                // "INPUT" both select this branch.
                if (FieldTypeEnum.INPUT.ToString() == Type.ToUpper())
                {
                    InputField inputField = demap[ID] as InputField;
                    // Each row overwrites the value set by the row before it, so with several rows
                    // the last row's value is the one kept.
                    foreach (DataRow dr in allInitTb.Rows)
                    {
                        inputField.Value = dr["Value"].ToString();
                    }
                    field = inputField;
                }
                else if (FieldTypeEnum.SINGLECHECK.ToString() == Type.ToUpper())
                {
                    SingleCheckField singleCheckField = demap[ID] as SingleCheckField;
                    foreach (DataRow dr in allInitTb.Rows)
                    {
                        singleCheckField.SetValue(dr["Value"].ToString());
                    }
                    field = singleCheckField;
                }
                else if (FieldTypeEnum.MULTICHECK.ToString() == Type.ToUpper())
                {
                    MultiCheckField multiCheckField = demap[ID] as MultiCheckField;
                    // Every row's value is passed to AddValue in turn, so three rows give three
                    // calls on the same multi-check field.
                    foreach (DataRow dr in allInitTb.Rows)
                    {
                        multiCheckField.AddValue(dr["Value"].ToString());
                    }
                    field = multiCheckField;
                }
                else if (FieldTypeEnum.COMPLEX.ToString() == Type.ToUpper())
                {
                    ComplexField complexField = demap[ID] as ComplexField;
                    ComplexValue value = new ComplexValue();
                    foreach (DataRow dr in allInitTb.Rows)
                    {
                        // Each row for a complex field has the form "kind|key|value". For example,
                        // "INPUT|color|red" sets the input child color to red, and
                        // "SINGLECHECK|size|M" sets the single-check child size to M. The kind is
                        // compared case-insensitively. Rows of any other kind are skipped, and a
                        // matching row needs at least three parts.
                        string[] values = dr["Value"].ToString().Split(new char[] { '|' });
                        if (values[0].ToUpper() == FieldTypeEnum.SINGLECHECK.ToString())
                        {
                            value.SetSingleCheckFieldValue(values[1], new Top.Schema.Values.Value(values[2]));
                        }
                        if (values[0].ToUpper() == FieldTypeEnum.INPUT.ToString())
                        {
                            value.SetInputFieldValue(values[1], values[2]);
                        }
                    }
                    // All rows fill one shared ComplexValue, which is attached to the field only
                    // once, after the loop.
                    complexField.SetComplexValue(value);
                    field = complexField;
                }
            }
            else
            {
                if (ID == "sku" || ID == "quantity" || ID.Contains("prop_extend_"))//简单sku
                {
                    field = null;
                }
                // Each optional parameter falls back to an empty string when its key is absent.
                // The "enableStyle" key supplies the style ID used for every lookup below, and the
                // "styleID" key supplies itemID.
                string styleID = string.Empty;
                if (parameters.ContainsKey("enableStyle"))
                {
                    styleID = parameters["enableStyle"];
                }
                string splitStyle = string.Empty;
                if (parameters.ContainsKey("splitStyle"))
                {
                    splitStyle = parameters["splitStyle"];
                }
                string fakeStyleID = string.Empty;
                if (parameters.ContainsKey("fakeStyle"))
                {
                    fakeStyleID = parameters["fakeStyle"];
                }
                string sourceStyleID = string.Empty;
                if (parameters.ContainsKey("sourceStyle"))
                {
                    sourceStyleID = parameters["sourceStyle"];
                }
                string itemID = string.Empty;
                if (parameters.ContainsKey("styleID"))
                {
                    itemID = parameters["styleID"];
                }
                string defaultColr = string.Empty;
                if (parameters.ContainsKey("defaultColr"))
                {
                    defaultColr = parameters["defaultColr"];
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
                //获取商品信息:性别、年代分类
                DataTable gendyears = UMProductBLL.Instance.GetStyleInfon(styleID);
                // These stay empty when the style lookup returns null. Brand is read again later,
                // for the effect-image fallback in the PC description.
                string brand = "";
                string gender = "";
                string age = "";
                string itemcate = "";
                if (gendyears != null)
                {
                    brand = gendyears.Rows[0]["BRAND"].ToString();
                    // Only the first row is read. A gender of "Men" or "Unisex" gives "M", and any
                    // other value, including an empty one, gives "W".
                    if (gendyears.Rows[0]["gender"].ToString() == "Men" || gendyears.Rows[0]["gender"].ToString() == "Unisex")
                    {
                        gender = "M";
                    }
                    else
                        gender = "W";
                    // A PLACE of "30" gives "D", "10" or "20" gives "U", and anything else leaves
                    // age empty.
                    if (gendyears.Rows[0]["PLACE"].ToString() == "30") {
                        age = "D";
                    }
                    else if (gendyears.Rows[0]["PLACE"].ToString() == "10" || gendyears.Rows[0]["PLACE"].ToString() == "20")
                        age = "U";
                    else
                        age = "";
                    itemcate = gendyears.Rows[0]["CATEGORY"].ToString();
                }

                // The PC description has two shapes: a single HTML string when the requested type
                // is INPUT, otherwise a complex field built from separate description modules.
                if (ID== "descForPC")//组合详情
                {
                    UnionMallSync.MALLHTML.WS ss = new UnionMallSync.MALLHTML.WS();
                    // The default colour is resolved in this order: the caller's defaultColr, then
                    // the store's per-style "UpdateImage" setting, then the style's own default
                    // colour. Each step runs only when the earlier ones gave an empty string.
                    if (string.IsNullOrEmpty(defaultColr)) defaultColr = UMProductBLL.Instance.GetStyleSetting(TBC2CSetting.UNION_MALL_ID, styleID, "UpdateImage");//店铺单独设置
                    if (string.IsNullOrEmpty(defaultColr))defaultColr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);//款式默认颜色

                    if (typeID == FieldTypeEnum.INPUT)
                    {
                        InputField inputField = (InputField)demap["descForPC"];

                        string htmlXML = string.Empty;
                        // The HTML is fetched for the first 11 characters of splitStyle when one
                        // was passed, otherwise of styleID. Whichever ID is used must therefore be
                        // at least 11 characters long. Newlines are stripped from the result
                        // before it is stored.
                        if (string.IsNullOrEmpty(splitStyle))
                        {
                            htmlXML = ss.GetHtml(TBC2CSetting.UNION_MALL_ID, styleID.Substring(0,11),"");
                            htmlXML = htmlXML.Replace("\n", "");
                        }
                        else
                        {
                            htmlXML = ss.GetHtml(TBC2CSetting.UNION_MALL_ID, splitStyle.Substring(0, 11), "");
                            htmlXML = htmlXML.Replace("\n", "");
                        }
                        inputField.Value = htmlXML;
                        field = inputField;
                    }
                    else
                    {
                        // The complex branch fills the "description" entry of the rule map rather
                        // than "descForPC", and all modules are gathered into comValue.
                        ComplexField complexField = (ComplexField)demap["description"];
                        ComplexValue comValue = new ComplexValue();

                        // i is the running order for modules placed in the user-defined list. It
                        // starts at 9 and rises by one only when a module is actually added, so
                        // added modules get consecutive orders 9, 10, 11.
                        int i = 9;
                        string descmod = "";
                        List<ComplexValue> multiCv = new List<ComplexValue>();
                        //推荐款式
                        descmod = UMProductBLL.Instance.GetTBDescModKey(cateID, taobaoDescModules.matchStyle.ToString());
                        // The recommended-style HTML uses splitStyle when it is non-empty, else
                        // styleID. Every later module uses styleID together with the resolved
                        // default colour.
                        string taobaoSuggest = ss.GetTBSuggestHtmlNew(splitStyle == "" ? styleID : splitStyle, TBC2CSetting.UNION_MALL_CHANNEL);
                        ComplexValue cv_matchStyle = new ComplexValue();
                        cv_matchStyle.SetInputFieldValue(descmod + "_content", taobaoSuggest);
                        // The module key returned for the category decides placement.
                        // "desc_module_user_mod" puts the module into the user list with the
                        // running order and a display name. Any other key makes it a named child
                        // of comValue with a fixed order, 1 to 7 in the order the modules appear
                        // here. The first module joins the user list unconditionally.
                        if (descmod == "desc_module_user_mod")
                        {
                            cv_matchStyle.SetInputFieldValue(descmod + "_order", i.ToString());
                            cv_matchStyle.SetInputFieldValue(descmod + "_name", "推荐款式");
                            multiCv.Add(cv_matchStyle);
                            i++;
                        }
                        else
                        {
                            cv_matchStyle.SetInputFieldValue(descmod + "_order", "1");
                            comValue.SetComplexFieldValue(descmod, cv_matchStyle);//推荐款式
                        }

                        //main——html  说明
                        descmod = UMProductBLL.Instance.GetTBDescModKey(cateID, taobaoDescModules.mainhtml.ToString());
                        // The explanation module holds the main HTML for the style in its default
                        // colour.
                        string taobaoWork = ss.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultColr, taobaoDescModules.mainhtml.ToString());
                        ComplexValue cv_mainUrl = new ComplexValue();
                        cv_mainUrl.SetInputFieldValue(descmod + "_content", taobaoWork);
                        if (descmod == "desc_module_user_mod")
                        {
                            cv_mainUrl.SetInputFieldValue(descmod + "_order", i.ToString());
                            cv_mainUrl.SetInputFieldValue(descmod + "_name", "说明");
                            // The user list holds at most three modules; once three are in, later
                            // user modules are built but not added. Example: if every key is the
                            // user one, recommended style gets 9, explanation 10 and effect images
                            // 11, and the product, detail, size and attention modules are left
                            // out.
                            if (multiCv.Count < 3)
                            {
                                multiCv.Add(cv_mainUrl);
                                i++;
                            }
                        }
                        else
                        {
                            cv_mainUrl.SetInputFieldValue(descmod + "_order", "2");
                            comValue.SetComplexFieldValue(descmod, cv_mainUrl);//说明
                        }


                        //imgeUrl          //效果图
                        descmod = UMProductBLL.Instance.GetTBDescModKey(cateID, taobaoDescModules.imgUrl.ToString());   //获取图片key
                        string taobaoRef = ss.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultColr, taobaoDescModules.imgUrl.ToString());
                        // For brand "KID", in any letter case, an effect-image HTML with no "<img"
                        // is replaced by the product-image HTML. The effect module and the product
                        // module can then carry the same content.
                        if (!taobaoRef.Contains("<img") && brand.ToUpper() == "KID")
                        {
                            taobaoRef = ss.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultColr, taobaoDescModules.productUrl.ToString());
                        }
                        
                        ComplexValue cv_imgUrl = new ComplexValue();
                        cv_imgUrl.SetInputFieldValue(descmod + "_content", taobaoRef);
                        if (descmod == "desc_module_user_mod")
                        {
                            cv_imgUrl.SetInputFieldValue(descmod + "_order", i.ToString());
                            cv_imgUrl.SetInputFieldValue(descmod + "_name", "效果图");
                            if (multiCv.Count < 3)
                            {
                                multiCv.Add(cv_imgUrl);
                                i++;
                            }
                        }
                        else
                        {
                            cv_imgUrl.SetInputFieldValue(descmod + "_order", "3");
                            comValue.SetComplexFieldValue(descmod, cv_imgUrl);//效果
                        }

                        //product-—url
                        descmod = UMProductBLL.Instance.GetTBDescModKey(cateID, taobaoDescModules.productUrl.ToString());   //获取详情等其他图片key
                        // Product, detail, size-table and attention modules repeat the same
                        // pattern with their own module key and fixed order.
                        string taobaoRefs = ss.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultColr, taobaoDescModules.productUrl.ToString());
                        ComplexValue cv_productUrl = new ComplexValue();
                        cv_productUrl.SetInputFieldValue(descmod + "_content", taobaoRefs);
                        if (descmod == "desc_module_user_mod")
                        {
                            cv_productUrl.SetInputFieldValue(descmod + "_order", i.ToString());
                            cv_productUrl.SetInputFieldValue(descmod + "_name", "产品图");
                            if (multiCv.Count < 3)
                            {
                                multiCv.Add(cv_productUrl);
                                i++;
                            }
                        }
                        else
                        {
                            cv_productUrl.SetInputFieldValue(descmod + "_order", "4");
                            comValue.SetComplexFieldValue(descmod, cv_productUrl);//产品
                        }
                        //detailPic

                        descmod = UMProductBLL.Instance.GetTBDescModKey(cateID, taobaoDescModules.detailPic.ToString());
                        string taobaoDetailPic = ss.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultColr, taobaoDescModules.detailPic.ToString());
                        ComplexValue cv_detail = new ComplexValue();
                        cv_detail.SetInputFieldValue(descmod + "_content", taobaoDetailPic);
                        if (descmod == "desc_module_user_mod")
                        {
                            cv_detail.SetInputFieldValue(descmod + "_order", i.ToString());
                            cv_detail.SetInputFieldValue(descmod + "_name", "细节");
                            if (multiCv.Count < 3)
                            {
                                multiCv.Add(cv_detail);
                                i++;
                            }
                        }
                        else
                        {
                            cv_detail.SetInputFieldValue(descmod + "_order", "5");
                            comValue.SetComplexFieldValue(descmod, cv_detail);//细节
                        }
                        //sizeTable
                        descmod = UMProductBLL.Instance.GetTBDescModKey(cateID, taobaoDescModules.sizeTable.ToString());   //获取尺码表
                        string taobaoSize = string.Empty;
                        taobaoSize = ss.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultColr, taobaoDescModules.sizeTable.ToString());
                        ComplexValue cv_sizeTable = new ComplexValue();
                        cv_sizeTable.SetInputFieldValue(descmod + "_content", taobaoSize);
                        if (descmod == "desc_module_user_mod")
                        {
                            cv_sizeTable.SetInputFieldValue(descmod + "_order", i.ToString());
                            cv_sizeTable.SetInputFieldValue(descmod + "_name", "尺码表");
                            if (multiCv.Count < 3)
                            {
                                i++;
                                multiCv.Add(cv_sizeTable);
                            }
                        }
                        else
                        {
                            cv_sizeTable.SetInputFieldValue(descmod + "_order", "6");
                            comValue.SetComplexFieldValue(descmod, cv_sizeTable);//尺码
                        }
                        //attention
                        descmod = UMProductBLL.Instance.GetTBDescModKey(cateID, taobaoDescModules.attention.ToString());   //获取注意
                        string taobaoAttent = ss.GetHtmltaobaobykey(TBC2CSetting.UNION_MALL_ID, styleID, defaultColr, taobaoDescModules.attention.ToString());
                        ComplexValue cv_attention = new ComplexValue();
                        cv_attention.SetInputFieldValue(descmod + "_content", taobaoAttent);
                        if (descmod == "desc_module_user_mod")
                        {
                            cv_attention.SetInputFieldValue(descmod + "_order", i.ToString());
                            cv_attention.SetInputFieldValue(descmod + "_name", "注意事项");
                            // Attention is the last module, so i is not advanced after it is
                            // added.
                            if (multiCv.Count < 3)
                                multiCv.Add(cv_attention);
                        }
                        else
                        {
                            cv_attention.SetInputFieldValue(descmod + "_order", "7");
                            comValue.SetComplexFieldValue(descmod, cv_attention);//注意事项
                        }
                        // The list is attached under "desc_module_user_mods" only when at least
                        // one module went into it, so categories that use only named modules send
                        // no list.
                        if (multiCv.Count > 0)
                        {
                            comValue.SetMultiComplexFieldValues("desc_module_user_mods", multiCv);
                        }
                        // Named modules and the user list are all set on comValue before it is
                        // applied to the field, in one call.
                        complexField.SetComplexValue(comValue);
                        field = complexField;
                    }
                }
                // tItem uploads local image paths for the configured channel, and each call
                // returns the URL that is written into the field; the mobile and wireless branches
                // below both use it.
                TmallItem tItem = new TmallItem(TBC2CSetting.UNION_MALL_ID);
                if (ID == "descForMobile")//手机描述
                {
                    ProductHtmlDesc phm = new ProductHtmlDesc();

                    // The result is treated as a ';'-separated list of image paths. String.Split
                    // returns at least one element, so an empty string still yields one empty
                    // entry and the count check passes.
                    string taobaedes = phm.GenTBC2CMobileDetail(styleID);
                    List<string> desimgs = taobaedes.Split(new char[] { ';' }).ToList();
                    if (desimgs.Count > 0)
                    {
                        ComplexField complexField = (ComplexField)demap["descForMobile"];
                        ComplexValue comValue = new ComplexValue();
                        // shortDesc receives this fixed text on every mobile description.
                        string destile = "无线宝贝摘要";
                        comValue.SetInputFieldValue("shortDesc", destile);//修改标题
                        List<ComplexValue> multiCv = new List<ComplexValue>();


                        foreach (string desimg in desimgs)
                        {
                            // Each path is uploaded with the "posterm" kind, and the returned URL
                            // becomes one image entry in "content", in the same order as the list.
                            string taobaodesUrl = tItem.UploadImageByChannelLocal(desimg, desimg, "posterm",int.Parse( TBC2CSetting.UNION_MALL_CHANNEL));//获取详情图片

                            ComplexValue detaimg = new ComplexValue();
                            detaimg.SetSingleCheckFieldValue("type", new Top.Schema.Values.Value("image"));
                            detaimg.SetInputFieldValue("value", taobaodesUrl);
                            multiCv.Add(detaimg);
                        }
                        comValue.SetMultiComplexFieldValues("content", multiCv);

                        complexField.SetComplexValue(comValue);
                        field = complexField;
                    }
                }
                if (ID == "wireless_desc")
                {
                    ProductHtmlDesc phm = new ProductHtmlDesc();

                    // The wireless layout is built only when at least one description image path
                    // comes back; otherwise the method returns null for this field.
                    List<string> taobaodespcimgs = phm.GenTaobaomobilidesc(TBC2CSetting.UNION_MALL_ID, styleID,itemID);
                    
                    if (taobaodespcimgs.Count > 0)
                    {
                        ComplexField complexField = (ComplexField)demap["wireless_desc"];
                        ComplexValue comValue = new ComplexValue();

                        // For each section, the schema's default value is reused when it has one,
                        // and a replacement is built here only when it does not. Sections the
                        // schema already fills keep those values.
                        ComplexValue defaultValue = complexField.GetDefaultComplexValue();

                        ICollection<string> FieldCVKeys = defaultValue.GetFieldKeySet();
                        IDictionary<string, Field> FieldMap = complexField.GetFieldMap();

                        if (FieldCVKeys.Contains("shop_discount"))
                            comValue.SetComplexFieldValue("shop_discount", defaultValue.GetComplexFieldValue("shop_discount"));
                        else
                        {
                            // Without a default, shop_discount is enabled. When the
                            // shop_discount_id field offers any options, the first option is
                            // chosen; with no options, the section is enabled with no ID.
                            ComplexField copyCF = (ComplexField)FieldMap["shop_discount"];
                            ComplexValue copyCV = new ComplexValue();
                            SingleCheckField singlecheckField = (SingleCheckField)copyCF.GetFieldMap()["shop_discount_id"];
                            if (singlecheckField.GetOptions().Count > 0)
                            {
                                copyCV.SetSingleCheckFieldValue("shop_discount_enable", new Top.Schema.Values.Value("true"));
                                copyCV.SetSingleCheckFieldValue("shop_discount_id", new Top.Schema.Values.Value(singlecheckField.GetOptions()[0].Value));
                            }
                            else
                                copyCV.SetSingleCheckFieldValue("shop_discount_enable", new Top.Schema.Values.Value("true"));
                            comValue.SetComplexFieldValue("shop_discount", copyCV);
                        }
                        if (FieldCVKeys.Contains("coupon"))
                            comValue.SetComplexFieldValue("coupon", defaultValue.GetComplexFieldValue("coupon"));
                        else
                        {
                            // Coupon follows the same rule, using coupon_enable and the first
                            // coupon_id option.
                            ComplexField copyCF = (ComplexField)FieldMap["coupon"];
                            ComplexValue copyCV = new ComplexValue();

                            SingleCheckField singlecheckField = (SingleCheckField)copyCF.GetFieldMap()["coupon_id"];
                            if (singlecheckField.GetOptions().Count > 0)
                            {
                                copyCV.SetSingleCheckFieldValue("coupon_enable", new Top.Schema.Values.Value("true"));
                                copyCV.SetSingleCheckFieldValue("coupon_id", new Top.Schema.Values.Value(singlecheckField.GetOptions()[0].Value));
                            }
                            else
                                copyCV.SetSingleCheckFieldValue("coupon_enable", new Top.Schema.Values.Value("true"));

                            comValue.SetComplexFieldValue("coupon", copyCV);
                        }
                        if (FieldCVKeys.Contains("item_info"))
                            comValue.SetComplexFieldValue("item_info", defaultValue.GetComplexFieldValue("item_info"));
                        else
                        {

                            // Without defaults, item_info and size are sent enabled with no
                            // further values.
                            ComplexValue copyCV = new ComplexValue();
                            copyCV.SetSingleCheckFieldValue("item_info_enable", new Top.Schema.Values.Value("true"));
                            comValue.SetComplexFieldValue("item_info", copyCV);
                        }
                        if (FieldCVKeys.Contains("size"))
                            comValue.SetComplexFieldValue("size", defaultValue.GetComplexFieldValue("size"));
                        else
                        {
                            ComplexValue copyCV = new ComplexValue();
                            copyCV.SetSingleCheckFieldValue("size_enable", new Top.Schema.Values.Value("true"));
                            comValue.SetComplexFieldValue("size", copyCV);
                        }
                        string userDefineImage = "";
                        if (userDefineImage.Length == 0)
                        {
                            ComplexValue copyCV = new ComplexValue();
                            copyCV.SetSingleCheckFieldValue("user_define_enable", new Top.Schema.Values.Value("false"));
                            comValue.SetComplexFieldValue("user_define", copyCV);
                        }
                        else
                        {
                            ComplexValue copyCV = new ComplexValue();
                            copyCV.SetSingleCheckFieldValue("user_define_enable", new Top.Schema.Values.Value("true"));
                            copyCV.SetInputFieldValue("user_define_name", "自定义");
                            if (userDefineImage.Length != 0)
                            {
                                string userDefinepic = tItem.UploadImageByChannelLocal(userDefineImage, userDefineImage, "userDefine", int.Parse(TBC2CSetting.UNION_MALL_CHANNEL));
                                copyCV.SetInputFieldValue("user_define_image_1", userDefinepic);
                            }
                            comValue.SetComplexFieldValue("user_define", copyCV);
                        }
                        bool isSeal = false;
                        // Seal links are '|'-separated records. A non-empty array turns on
                        // hot-area matching for each description image below.
                        string[] sealLinks = UMProductBLL.Instance.getStyleSealLink(TaobaoSetting.UNION_MALL_ID, styleID);//贴花
                        if (sealLinks.Length != 0)
                        {
                            isSeal = true;
                        }
                        ComplexValue item_picture = new ComplexValue();
                        item_picture.SetSingleCheckFieldValue("item_picture_enable", new Top.Schema.Values.Value("true"));
                        // The image path from GetMallUserDefinedIMG, when non-empty, is appended
                        // after the description images.
                        string keyword = Tools.GetMallUserDefinedIMG(TBC2CSetting.UNION_MALL_ID);
                        // At most 19 description images are used. When twenty20161111 returns an
                        // image path, a limit of 19 drops to 18 so that image still fits after
                        // them. Example: 25 paths give 19, or 18 with the extra image; 7 paths
                        // stay 7 either way.
                        int imgNumber = taobaodespcimgs.Count > 19 ? 19 : taobaodespcimgs.Count;
                        string twenty20161111 = phm.GetTmall20161111SuggestStyleImage(styleID);
                        if (twenty20161111.Length != 0)//双十一专用
                        {
                            if (imgNumber == 19)
                            {
                                imgNumber = 18;//最多18张
                            }
                        }
                        // Image i goes under the key "image_hot_area_" + i, so the keys run from 0
                        // to imgNumber - 1 in path order.
                        for (int i = 0; i < imgNumber; i++) //无线详情
                        {
                            string wirelessDesUrl = tItem.UploadImageByChannelLocal(taobaodespcimgs[i], taobaodespcimgs[i], "posterm", int.Parse(TBC2CSetting.UNION_MALL_CHANNEL));//获取详情图片
                            
                            string linkItemID = string.Empty;
                            ComplexValue imageHotArea = new ComplexValue();
                            imageHotArea.SetInputFieldValue("item_picture_image", wirelessDesUrl);
                            if (isSeal)
                            {
                                foreach (string href in sealLinks)
                                {
                                    // A link matches when the image path contains the link's
                                    // second '|' part with underscores removed, and the first
                                    // matching link wins. Example: the link "x|AB_12|345" matches
                                    // a path containing "AB12" and points that image at item 345.
                                    if (taobaodespcimgs[i].Contains(href.Split(new char[] { '|' })[1].Replace("_", "")))
                                    {
                                        linkItemID = href;
                                        break;
                                    }
                                }
                                if (linkItemID.Length > 0)
                                {
                                    List<ComplexValue> multiFMCV = new List<ComplexValue>();
                                    ComplexValue cv_FM = new ComplexValue();
                                    // The hot area spans 0.00 to 0.99 on both axes, so nearly the
                                    // whole image links to the matched item.
                                    cv_FM.SetInputFieldValue("start_x", "0.00");
                                    cv_FM.SetInputFieldValue("start_y", "0.00");
                                    cv_FM.SetInputFieldValue("end_x", "0.99");
                                    cv_FM.SetInputFieldValue("end_y", "0.99");
                                    cv_FM.SetInputFieldValue("item_id", linkItemID.Split(new char[] { '|' })[2]);//输入商品ID
                                    multiFMCV.Add(cv_FM);
                                    imageHotArea.SetMultiComplexFieldValues("hot_area", multiFMCV);
                                }
                            }
                            item_picture.SetComplexFieldValue("image_hot_area_" + i.ToString(), imageHotArea);
                        }
                        // Extra images follow the description images. The twenty20161111 image
                        // takes index imgNumber, and the GetMallUserDefinedIMG image, if set,
                        // takes imgNumber + 1. Without twenty20161111, that image alone takes
                        // imgNumber. Example: 25 paths with both extras give description images 0
                        // to 17, the extra at 18 and the other image at 19.
                        if (twenty20161111.Length != 0)
                        {
                            // This upload uses the "poster" kind, while the description images use
                            // "posterm".
                            string suggestImgUrl = tItem.UploadImageByChannelLocal(twenty20161111, twenty20161111, "poster", int.Parse(TBC2CSetting.UNION_MALL_CHANNEL));//获取详情图片
                            ComplexValue suggestImageHotArea = new ComplexValue();
                            suggestImageHotArea.SetInputFieldValue("item_picture_image", suggestImgUrl);
                            item_picture.SetComplexFieldValue("image_hot_area_" + imgNumber.ToString(), suggestImageHotArea);
                            if (keyword.Length != 0)//无线详情图片预览
                            {
                                suggestImgUrl = tItem.UploadImageByChannelLocal(keyword, keyword, "posterm", int.Parse(TBC2CSetting.UNION_MALL_CHANNEL));//获取详情图片
                                suggestImageHotArea = new ComplexValue();
                                suggestImageHotArea.SetInputFieldValue("item_picture_image", suggestImgUrl);
                                item_picture.SetComplexFieldValue("image_hot_area_" + (imgNumber + 1).ToString(), suggestImageHotArea);
                            }
                        }
                        else if (keyword.Length != 0)//无线详情图片预览
                        {
                            string suggestImgUrl = tItem.UploadImageByChannelLocal(keyword, keyword, "posterm", int.Parse(TBC2CSetting.UNION_MALL_CHANNEL));//获取详情图片
                            ComplexValue suggestImageHotArea = new ComplexValue();
                            suggestImageHotArea.SetInputFieldValue("item_picture_image", suggestImgUrl);
                            item_picture.SetComplexFieldValue("image_hot_area_" + imgNumber.ToString(), suggestImageHotArea);
                        }

                        comValue.SetComplexFieldValue("item_picture", item_picture);
                        // dapei and hot_recommanded are sent disabled when the schema gives them
                        // no default.
                        if (FieldCVKeys.Contains("dapei"))
                            comValue.SetComplexFieldValue("dapei", defaultValue.GetComplexFieldValue("dapei"));
                        else
                        {
                            ComplexValue copyCV = new ComplexValue();
                            copyCV.SetSingleCheckFieldValue("dapei_enable", new Top.Schema.Values.Value("false"));
                            comValue.SetComplexFieldValue("dapei", copyCV);
                        }
                        if (FieldCVKeys.Contains("hot_recommanded"))
                            comValue.SetComplexFieldValue("hot_recommanded", defaultValue.GetComplexFieldValue("hot_recommanded"));
                        else
                        {
                            ComplexValue copyCV = new ComplexValue();
                            copyCV.SetSingleCheckFieldValue("hot_recommanded_enable", new Top.Schema.Values.Value("false"));
                            comValue.SetComplexFieldValue("hot_recommanded", copyCV);
                        }
                        // The item_text default is kept only when it holds both item_text_id and
                        // item_text_enable. Otherwise, or when reading it throws, the section is
                        // enabled with TaobaoSetting.ItemTextID.
                        if (FieldCVKeys.Contains("item_text"))
                        {
                            try
                            {
                                ComplexValue copyCV = defaultValue.GetComplexFieldValue("item_text");
                                ICollection<string> FMCVKeys = copyCV.GetFieldKeySet();
                                if (FMCVKeys.Contains("item_text_id") && FMCVKeys.Contains("item_text_enable"))
                                    comValue.SetComplexFieldValue("item_text", defaultValue.GetComplexFieldValue("item_text"));
                                else
                                {
                                    ComplexValue copy2CV = new ComplexValue();
                                    copy2CV.SetSingleCheckFieldValue("item_text_enable", new Top.Schema.Values.Value("true"));
                                    copy2CV.SetSingleCheckFieldValue("item_text_id", new Top.Schema.Values.Value(TaobaoSetting.ItemTextID.ToString()));
                                    comValue.SetComplexFieldValue("item_text", copy2CV);
                                }
                            }
                            catch (Exception)
                            {
                                ComplexValue copy2CV = new ComplexValue();
                                copy2CV.SetSingleCheckFieldValue("item_text_enable", new Top.Schema.Values.Value("true"));
                                copy2CV.SetSingleCheckFieldValue("item_text_id", new Top.Schema.Values.Value(TaobaoSetting.ItemTextID.ToString()));
                                comValue.SetComplexFieldValue("item_text", copy2CV);
                            }
                        }
                        else
                        {
                            ComplexValue copy2CV = new ComplexValue();
                            copy2CV.SetSingleCheckFieldValue("item_text_enable", new Top.Schema.Values.Value("true"));
                            copy2CV.SetSingleCheckFieldValue("item_text_id", new Top.Schema.Values.Value(TaobaoSetting.ItemTextID.ToString()));
                            comValue.SetComplexFieldValue("item_text", copy2CV);
                        }
                        complexField.SetComplexValue(comValue);
                        field = complexField;
                    }
                }
            }
            // field is null here unless one of the branches above assigned it.
            return field;
        }

        #endregion

        #region 公用方法

        /// <summary>
        /// Returns a Hashtable with Title, Desc, ID (the NumIid) and Price from the first item
        /// found for the style; further items are ignored. It stays empty when the search returns
        /// null or no items, so callers must check for the keys before reading them.
        /// </summary>
        private IDictionary GetStyleIDItem(string styleID, ref string errmsg)
        {
            IDictionary sytleItem = new System.Collections.Hashtable();

            List<Top.Api.Domain.Item> items = GetSearchItem(styleID, ref errmsg, true);
            if (items != null && items.Count > 0)
            {
                sytleItem.Add("Title", items[0].Title);
                sytleItem.Add("Desc", items[0].Desc);
                sytleItem.Add("ID", items[0].NumIid);
                sytleItem.Add("Price", items[0].Price);
            }
            return sytleItem;
        }



        #endregion

        #region 批量更新

        /// <summary>
        /// Refreshes the description of every on-sale item, then every inventory item, by outer ID.
        /// The same errmsg is passed by reference into each call.
        /// </summary>
        private void ItemUpdateDescAll(ref string errmsg)
        {

            List<Top.Api.Domain.Item> items = GetOnSaleItems(ref errmsg);
            foreach (Item item in items)
            {

                ItemUpdateDesc(item.OuterId, ref errmsg);
            }

            List<Top.Api.Domain.Item> inventoryitems = GetInventoryItems(ref errmsg);

            foreach (Item item in inventoryitems)
            {

                ItemUpdateDesc(item.OuterId, ref errmsg);
            }

        }

        /// <summary>
        /// Only on-sale items get their SKU images updated here; inventory items are not fetched.
        /// </summary>
        private void ItemUpdateSkuPhotoAll(ref string errmsg)//更新部分颜色规格图
        {

            List<Top.Api.Domain.Item> items = GetOnSaleItems(ref errmsg);
            foreach (Item item in items)
            {

                SkuImageUpdate(item.OuterId, ref errmsg);
            }
        }

        #endregion

        #region 图片更新



        /// <summary>
        /// Calls the overload with sort 0, which rebuilds the whole set of main images.
        /// </summary>
        public void ItemImageUpdate(string styleID, ref string errmsg)
        {

            ItemImageUpdate(styleID, 0, ref errmsg);
        }


        /// <summary>
        /// With sort 0, every image but the first is deleted and up to six images are uploaded. Any
        /// other sort value uploads one image into that position. A failure is logged when styleID
        /// is empty or the search finds no items.
        /// </summary>
        public void ItemImageUpdate(string styleID, int sort, ref string errmsg)
        {
            List<Top.Api.Domain.Item> items = GetSearchItem(styleID, ref errmsg, true);

            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
                        long itemID = 0;
                        string defaulterColr = string.Empty;
                        string splitStyleId = string.Empty;
                        string splitFakeid = string.Empty;
                        string fakeID = string.Empty;
                        string taobaoStyleID = string.Empty;

                        // When the store has a split record for styleID, its source style, fake
                        // style and default colour are used, and uploads are flagged as split.
                        // Otherwise styleID is the source. The picture style ID is the fake style
                        // when it is non-empty, else the source.
                        IDictionary splitDic = UMProductBLL.Instance.GetSplitStyleProperty(TBC2CSetting.UNION_MALL_ID,styleID);
                        if (splitDic != null)
                        {
                            splitStyleId = styleID;
                            splitFakeid = (string)splitDic["sourcestyle"];
                            fakeID = ((string)splitDic["fakestyle"]).Trim();
                            defaulterColr = (string)splitDic["defaultcolor"];
                        }
                        else
                        {
                            splitFakeid = styleID;
                        }
                        taobaoStyleID = string.IsNullOrEmpty(fakeID) ? splitFakeid : fakeID;
                        itemID = item.NumIid;
                        // An empty colour falls back to the store's per-style "UpdateImage"
                        // setting and then to the style's default colour, in that order.
                        if (string.IsNullOrEmpty(defaulterColr)) defaulterColr = UMProductBLL.Instance.GetStyleSetting(TBC2CSetting.UNION_MALL_ID, styleID, "UpdateImage");//店铺单独设置
                        if (string.IsNullOrEmpty(defaulterColr)) defaulterColr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);//款式默认颜色
                        List<ItemImg> ItemImgs = item.ItemImgs;
                        if (sort == 0)
                        {
                            // The image at index 0 is kept, and only images with a positive Id are
                            // deleted.
                            for (int j = 0; j < ItemImgs.Count; j++)
                            {
                                if (j != 0)
                                {
                                    if (ItemImgs[j].Id > 0)
                                        ItemImageDel(itemID, ItemImgs[j].Id, ref errmsg);
                                }
                            }
                        }
                        else
                        {
                            if (ItemImgs.Count >= 6)
                            {
                                ItemImageDel(itemID, ItemImgs[ItemImgs.Count - 1].Id, ref errmsg); //删除最后一张图片 始终保留6张图片
                                // errmsg is cleared after the delete, so a message from it does
                                // not carry into the upload result.
                                errmsg = "";
                            }
                        }
                        // picIndex is the position that the next successful upload takes.
                        int picIndex = 1;

                        if (sort == 0)
                        {
                            // Image numbers 1 to 10 are tried in order, and picIndex advances only
                            // on a non-empty result, so the loop stops after six successful
                            // uploads. Example: if numbers 2 and 5 return empty, numbers 1, 3, 4,
                            // 6, 7 and 8 fill positions 1 to 6, and 9 and 10 are not tried.
                            for (int i = 1; i <= 10; i++)
                            {

                                // The first 11 characters of the picture style ID are used, and a
                                // shorter ID is used whole.
                                string imgresult = ItemImangeUpload(itemID, taobaoStyleID.Length > 11 ? taobaoStyleID.Substring(0,11) : taobaoStyleID, defaulterColr, i, ref errmsg, splitDic == null ? false : true, picIndex);
                                if (!string.IsNullOrEmpty(imgresult))
                                {
                                    picIndex++;
                                }
                                if (picIndex == 7)
                                {
                                    break;
                                }

                            }
                        }
                        else
                        {
                            // With a non-zero sort, image number sort is uploaded into position
                            // sort, and its result is not checked.
                            picIndex = sort;
                            string imgresult = ItemImangeUpload(itemID, taobaoStyleID.Length > 11 ? taobaoStyleID.Substring(0, 11) : taobaoStyleID, defaulterColr, sort, ref errmsg, splitDic == null ? false : true, picIndex);
                        }
                    }
                }
                else
                {
                    // The search returned a list with no items for this style.
                    Log(styleID + "在" + TBC2CSetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                // Reached when styleID is empty or the search returned null.
                Log(styleID + "在" + TBC2CSetting.UNION_MALL_NAME + "没有上款", "F");

            }
        }


        #endregion

        #region 邮费更新
        /// <summary>
        /// Sets shipping on every on-sale item through SkuFreeShip, passing "seller" and 0. A
        /// failure on one item is logged with its outer ID and the loop continues, so the success
        /// text is returned even if some items failed. Only an exception outside the loop, such as
        /// from fetching the list, returns that exception's message instead.
        /// </summary>
        public string UpdateOnSaleFreeShipping(ref string errmsg)
        {
            string msg = string.Empty;
            try
            {
                List<Top.Api.Domain.Item> onSaleList = GetOnSaleItems(ref errmsg);

                if (onSaleList.Count > 0)
                {
                    foreach (Top.Api.Domain.Item item in onSaleList)
                    {
                        try
                        {
                            SkuFreeShip(item.NumIid, "seller", 0, item.OuterId, string.Empty, ref errmsg);
                        }
                        catch (Exception ex)
                        {
                            Log(item.OuterId+ ex.Message, "F");
                        }
                    }

                }

                msg = "全场免运费更新成功";

            }
            catch (Exception SubE)
            {
                msg = SubE.Message;
            }

            return msg;
        }

        #endregion
    }
}
