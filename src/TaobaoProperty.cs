/*
 * Pulls category attribute definitions from the Taobao/Tmall open platform and stores them through
 * UMPropertyBLL, UMCategoryBLL and UMProductBLL. DownLoad fixes the main order: GetProductRule
 * saves the raw product-add schema for each category, then SavePropetysNew builds its category
 * list from UMCategoryBLL.GetTmallProductRule. For each category it fetches the schema again,
 * parses it with SchemaReader into Field objects, and calls SaveItemPropetys to store the item-add
 * schema fields too. A second route, GetNormalProp and GetNormalPropBycatg, uses the itemprops and
 * itempropvalues calls through private helpers that log, may send mail, and return empty lists on
 * failure. Two clients are mixed: TaobaoAPI's TopClient with a session read by GetSessoinBySQL,
 * and TaobaoClient's SyncClient keyed by the mall name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using System.Data;
using UnionMallBll;
using UnionMallEntity;
using System.Threading;
using System.Windows.Forms;
using System.Configuration;
using ImageEit;
using Tiger.Common;
using Top.Schema.Factory;
using Top.Schema.Fields;
using Top.Schema.Options;
using Top.Schema.Rules;
using Rule = Top.Schema.Rules.Rule;


namespace UnionMallSync
{
    /// <summary>
    /// 淘宝宝贝类目属性
    /// </summary>
    public class TaobaoProperty : Handler, ISyncProperty
    {
        /// <summary>
        /// Calls GetProductRule and then SavePropetysNew, both with empty arguments, so each works
        /// over every category rather than one.
        /// </summary>
        public void DownLoad()
        {
            ////获取类目属性，包括销售属性，普通属性
            GetProductRule("");

            // With empty arguments SavePropetysNew takes its categories from
            // UMCategoryBLL.GetTmallProductRule, so it runs after GetProductRule has saved the
            // rules.
            SavePropetysNew("", "");
        }

        public void Upload()
        {
        }
        public void getitem(Int64 numid)
        {
            ItemSellerGetRequest req = new ItemSellerGetRequest();
            req.NumIid = numid;
            // Only the item id, title and price are asked for in the response.
            req.Fields = "num_iid,title,price";
            // The session comes from TaobaoSetting.GetSessoinBySQL for the mall id, the same way
            // the other TopClient calls in this class get it.
            ItemSellerGetResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
        }
        /// <summary>
        /// 淘宝 属性权限
        /// </summary>
        /// <param name="cc"></param>
        public void GetProductRule(string cc)
        {
            // The categories to process: the single id in cc when it is given, otherwise every
            // child category that UMCategoryBLL lists for the mall.
            List<string> listCatg = new List<string>();
            if (!string.IsNullOrEmpty(cc))
            {
                listCatg.Clear();
                listCatg.Add(cc);
            }
            else
            {
                // The list from GetSiteChildCatg replaces the empty one created above.
                listCatg = UMCategoryBLL.Instance.GetSiteChildCatg(TaobaoSetting.UNION_MALL_ID);
            }
            // Each category is handled in turn with no try/catch, so an exception in any step
            // stops the remaining categories.
            foreach (string catg in listCatg)
            {
                ////获取属性及属性值
                TmallProductAddSchemaGetRequest req = new TmallProductAddSchemaGetRequest();
                // long.Parse throws FormatException for a non-numeric id and OverflowException for
                // one beyond the long range; neither is caught here.
                req.CategoryId = long.Parse(catg);
                // The brand id comes from the TaobaoSetting.Bran_Props setting and is parsed with
                // the same rules as the category id.
                req.BrandId = long.Parse(TaobaoSetting.Bran_Props);
                // Waits half a second before each schema request, so 10 categories take at least 5
                // seconds.
                Thread.Sleep(500);
                TmallProductAddSchemaGetResponse response = TaobaoClient.Instance.SyncClient.TmallProductAddSchemaGet(req, TaobaoSetting.UNION_MALL_NAME);
                // On an error response nothing is saved for that category and nothing is logged;
                // the loop moves on.
                if (!response.IsError)
                {
                    // Stores the raw schema text from AddProductRule against the category id.
                    UMCategoryBLL.Instance.SaveTaobaoProductRule(catg, response.AddProductRule);
                }
            }
        }

        /// <summary>
        /// 淘宝 属性权限
        /// </summary>
        /// <param name="catg">类目</param>
        /// <param name="property">属性</param>
        public void SavePropetysNew(string catg = "", string property = "")
        {
            // Category ids to process: the single catg argument when it is given, otherwise the
            // distinct ids from the stored product rules.
            List<string> listCatg = new List<string>();
            if (!string.IsNullOrEmpty(catg))
            {
                listCatg.Add(catg);
            }
            else
            {
                //淘宝 列出正确的类目属性
                DataTable dtCatePropRule = UMCategoryBLL.Instance.GetTmallProductRule("");
                // Ids are trimmed before the duplicate check, so rows holding "12 ", "12" and "34"
                // give the list ["12", "34"]; List.Contains is a linear scan per row.
                foreach (DataRow dr in dtCatePropRule.Rows)
                {
                    if (!listCatg.Contains(dr["CategoryID"].ToString().Trim()))
                        listCatg.Add(dr["CategoryID"].ToString().Trim());
                }
            }
            // Each category gets its own schema request, its own SaveItemPropetys call and its own
            // sortOrder that starts again at 0.
            foreach (string catguid in listCatg)
            {
                ////获取属性及属性值
                TmallProductAddSchemaGetRequest req = new TmallProductAddSchemaGetRequest();
                // A fixed brand id is sent here, where GetProductRule takes it from
                // TaobaoSetting.Bran_Props.
                req.BrandId = long.Parse("29485");
                req.CategoryId = long.Parse(catguid);
                // This call goes through TopClient with the SQL-read session, not through
                // SyncClient as in GetProductRule.
                TmallProductAddSchemaGetResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));

                // The IsError flag is not checked; an empty AddProductRule is treated as no
                // schema.
                string strSchema = response.AddProductRule;
                // Skipping here also skips SaveItemPropetys for the category, because that call
                // comes after this check.
                if (string.IsNullOrEmpty(strSchema))
                    continue;
                // The schema XML becomes a flat list of top-level fields; nested fields come only
                // from the complex and multi-complex branches below.
                List<Field> list = SchemaReader.ReadXmlForList(strSchema);
                // Counts properties stored from this product schema; it is shared by the
                // check-type branch and the material branch, so their properties are numbered in
                // one sequence.
                int sortOrder = 0;
                // The item schema is stored first, with its own numbering from 0, so properties
                // from both schemas can share sort order values.
                SaveItemPropetys(catguid);
                // A field enters at most one of the three blocks below, because each tests a
                // different type; fields of any other type are passed over.
                foreach (Field field in list)
                {
                    //销售属性
                    if ((field.Type.ToString().ToUpper() == "singleCheck".ToUpper() || field.Type.ToString().ToUpper() == "multiCheck".ToUpper()) && field.Id != "prop_20000")
                    {
                        // In the check-type branch, field ids of the form "prop_<id>" give the
                        // property id; prop_20000 is excluded by the condition above.
                        string propertyID = "";
                        string PropertyType = "";
                        string parrentID = "0";
                        // isColor and isItem stay false for every property stored by this branch;
                        // isSale is set only by a required rule.
                        bool isSale = false, isColor = false, isItem = false;
                        int params_type = 1;
                        string allowalias = "N";
                        // For example "prop_123" becomes "123"; an id without the prefix is kept
                        // whole.
                        propertyID = field.Id.Replace("prop_", "");
                        PropertyType = field.Name;
                        List<Option> lop;
                        // Rule names and values are compared case-insensitively by upper-casing
                        // both sides.
                        foreach (Rule r in field.GetRules())
                        {
                            // Only a requiredRule whose value is "true" in any case marks the
                            // property; other values leave isSale false.
                            if (r.Name.ToUpper() == "requiredRule".ToUpper() && r.Value.ToUpper() == "TRUE")
                            {
                                isSale = true;
                            }
                            if (r.Name.ToUpper() == "disableRule".ToUpper())
                            {
                                // Builds "pid:value" from the first dependency of a disableRule,
                                // e.g. FieldId "prop_100" with Value "200" gives "100:200"; with
                                // several disableRules the last one wins, and an empty dependency
                                // list throws.
                                parrentID = r.DependGroup.GetDependExpressList()[0].FieldId.Replace("prop_", "") + ":" + r.DependGroup.GetDependExpressList()[0].Value;
                            }
                        }
                        // Starts empty so a field that fits no branch below is stored with no
                        // values.
                        lop = new List<Option>();
                        // params_type records the shape of the field: 1 for single choice, 2 for
                        // multiple choice.
                        if (field.Type.ToString().ToUpper() == "singleCheck".ToUpper())
                        {
                            params_type = 1;
                            SingleCheckField scf = (SingleCheckField)field;
                            lop = scf.GetOptions();
                        }
                        else if (field.Type.ToString().ToUpper() == "multiCheck".ToUpper())
                        {
                            params_type = 2;
                            MultiCheckField scf = (MultiCheckField)field;
                            lop = scf.GetOptions();
                        }
                        else if (field.Type.ToString().ToUpper() == "inpit".ToUpper())
                        {
                            params_type = 4;
                            MultiCheckField scf = (MultiCheckField)field;
                            lop = scf.GetOptions();
                        }


                        //保存属性
                        UMPropertyBLL.Instance.InsertProperty(TaobaoSetting.UNION_MALL_ID, catguid, propertyID, PropertyType, parrentID, isSale, isColor, isItem, params_type, false, sortOrder, allowalias);
                        // Advances only after a property has been stored, so the numbers stay
                        // contiguous within the category.
                        sortOrder++;
                        //保存属性值
                        int tall = 0;
                        // Options with value "-1" are skipped and tall counts only kept options,
                        // so values "-1", "5", "7" get orders 0 and 1.
                        foreach (Option option in lop)
                        {
                            if (option.Value != "-1")
                            {
                                // The display name is passed for both name arguments, and
                                // params_type follows the field type.
                                UMPropertyBLL.Instance.InsertPropValue(TaobaoSetting.UNION_MALL_ID, catguid, propertyID, option.Value, option.GetDisplayName(),
                                option.GetDisplayName(), false, "", tall, params_type);
                                tall++;
                            }
                        }
                    }

                    //描述属性
                    if (field.Type.ToString().ToUpper() == "COMPLEX")
                    {
                        // The as-cast gives null if the object is not a ComplexField; the try
                        // below then swallows the resulting exception.
                        ComplexField cf = field as ComplexField;
                        // Any exception inside, including one thrown by SaveOption, is swallowed,
                        // and the remaining subfields of that field are not saved.
                        try
                        {
                            Top.Schema.Values.ComplexValue def = cf.GetDefaultComplexValue();
                            // Only the complex field with id "description" is stored; each
                            // subfield is saved as category, complex id, subfield name and
                            // subfield id.
                            if (field.Id == "description")
                            {
                                foreach (Field f in cf.GetFieldList())
                                {
                                    UMProductBLL.Instance.SaveOption(catguid, cf.Id, f.Name, f.Id);
                                }
                            }
                        }
                        catch { }
                    }

                    //淘宝图文属性
                    if (field.Type.ToString().ToUpper() == "multiComplex".ToUpper() && field.Id.Contains("material_prop_"))
                    {
                        // In the material branch, fields whose id contains "material_prop_" are
                        // stored as properties with isSale fixed to true and params_type 4.
                        string propertyID = "";
                        string PropertyType = "";
                        string parrentID = "0";
                        bool isSale = true, isColor = false, isItem = false;
                        int params_type = 1;
                        string allowalias = "N";
                        // For example "material_prop_123" becomes "123".
                        propertyID = field.Id.Replace("material_prop_", "");
                        PropertyType = field.Name;
                        params_type = 4;

                        //保存属性
                        UMPropertyBLL.Instance.InsertProperty(TaobaoSetting.UNION_MALL_ID, catguid, propertyID, PropertyType, parrentID, isSale, isColor, isItem, params_type, false, sortOrder, allowalias);
                        // Shares the counter with the check-type branch, so material properties
                        // continue the same numbering.
                        sortOrder++;

                        // Only the subfield named material_prop_name, when it is a single-choice
                        // field, supplies this property's values.
                        MultiComplexField mf = field as MultiComplexField;
                        List<Field> lstItemInfo = mf.GetFieldList();
                        foreach (Field f in lstItemInfo)
                        {
                            if (f.Id == "material_prop_name" && f.Type.ToString().ToUpper() == "singleCheck".ToUpper())
                            {
                                var lop = new List<Option>();
                                SingleCheckField scf = (SingleCheckField)f;
                                lop = scf.GetOptions();
                                int tall = 0;
                                foreach (Option option in lop)
                                {
                                    // As in the check-type branch, "-1" options are skipped and
                                    // tall counts only stored values.
                                    if (option.Value != "-1")
                                    {
                                        string Vid = option.Value;
                                        string ValueName = option.GetDisplayName();

                                        // The value id stored comes from GetSpecialPropertyID,
                                        // given the option value and display name, rather than
                                        // from the option value itself.
                                        string SpecialPropertyID = UMPropertyBLL.Instance.GetSpecialPropertyID(TaobaoSetting.UNION_MALL_ID, catguid, propertyID, Vid, ValueName);

                                        UMPropertyBLL.Instance.InsertPropValue(TaobaoSetting.UNION_MALL_ID, catguid, propertyID, SpecialPropertyID, ValueName,
                                            ValueName, false, "", tall, params_type);
                                        tall++;
                                    }
                                }
                            }
                        }
                    }
                }
            } //catg for
        }

        /// <summary>
        /// 获取宝贝属性
        /// </summary>
        /// <param name="cid">类目</param>
        public void SaveItemPropetys(string cid)
        {
            //获取属性及属性值
            TmallItemAddSchemaGetRequest req = new TmallItemAddSchemaGetRequest();
            // Product id 0 and IsvInit true are sent with every request; the category is the only
            // input that varies.
            req.ProductId = 0;
            req.CategoryId = long.Parse(cid);
            req.IsvInit = true;
            // Uses SyncClient with the mall name, like GetProductRule.
            TmallItemAddSchemaGetResponse response = TaobaoClient.Instance.SyncClient.TmallItemAddSchemaGet(req, TaobaoSetting.UNION_MALL_NAME);
            // On an error response nothing is stored for the category and the caller is not told.
            if (!response.IsError)
            {
                // Parses AddItemResult into top-level fields, as SavePropetysNew does for the
                // product schema.
                List<Field> list = SchemaReader.ReadXmlForList(response.AddItemResult);
                // Starts at 0 for each call, independent of the counter in SavePropetysNew.
                int sortOrder = 0;
                foreach (Field field in list)
                {
                    // Stays 0 when the id has no numeric part, so the check below drops such
                    // fields.
                    int propertyid = 0;
                    try
                    {
                        // "prop_20000" gives 20000; an id such as "description" fails to parse, or
                        // one beyond int range overflows, and the swallowed exception leaves 0.
                        propertyid = int.Parse(field.Id.Replace("prop_", ""));
                    }
                    catch
                    {
                    }
                    //type=singleCheck
                    if ((field.Type.ToString().ToUpper() == "singleCheck".ToUpper() || field.Type.ToString().ToUpper() == "multiCheck".ToUpper() || field.Type.ToString().ToUpper() == "input".ToUpper()) && field.Id.Contains("prop_") && propertyid>0)
                    {
                      
                        string propertyID = "";
                        string PropertyType = "";
                        string parrentID = "0";
                        // The three flags go into the slots that SavePropetysNew fills with
                        // isSale, isColor and isItem; only the first is ever set true here.
                        bool isRequired = false,isCustomerAlias = false,isCustomProperty = false;
                        int params_type = 1;
                        string allowalias = "N";
                        propertyID = field.Id.Replace("prop_", "");
                        PropertyType = field.Name;
                        //标记为必填属性 
                        if (field.Id == "prop_129498239")
                            isRequired = true;
                        //获取必须属性
                        foreach (Rule r in field.GetRules())
                        {
                            // A required rule whose value is "true" in any case marks the property
                            // as required.
                            if (r.Name.ToUpper() == "requiredRule".ToUpper() && r.Value.ToUpper() == "TRUE")
                            {
                                isRequired  = true;
                            }
                            if (r.Name.ToUpper() == "disableRule".ToUpper())
                            {
                                // Same "pid:value" construction as in SavePropetysNew, e.g.
                                // "100:200", with the same throw on an empty dependency list.
                                parrentID = r.DependGroup.GetDependExpressList()[0].FieldId.Replace("prop_", "") + ":" + r.DependGroup.GetDependExpressList()[0].Value;
                            }
                        }
                        //获取属性取值范围
                        List<Option> lop = new List<Option>();
                        // params_type: 1 for single choice, 2 for multiple choice, 4 for free
                        // input.
                        if (field.Type.ToString().ToUpper() == "singleCheck".ToUpper())
                        {
                            params_type = 1;
                            SingleCheckField scf = (SingleCheckField)field;
                            lop = scf.GetOptions();
                        }
                        else if (field.Type.ToString().ToUpper() == "multiCheck".ToUpper())
                        {
                            params_type = 2;
                            MultiCheckField scf = (MultiCheckField)field;
                            lop = scf.GetOptions();
                        }
                        else if (field.Type.ToString().ToUpper() == "input".ToUpper())
                        {
                            // A free-input property has no option list, so one option is made with
                            // the field name as its display name and the property id as its value,
                            // e.g. property 123 gets value 123.
                            params_type = 4;
                            Option op = new Option();
                            op.SetDisplayName(field.Name);
                            op.Value = propertyID;
                            lop.Add(op);
                        }
                        //保存属性
                        UMPropertyBLL.Instance.InsertProperty(TaobaoSetting.UNION_MALL_ID, cid, propertyID, PropertyType, parrentID, isRequired, isCustomerAlias, isCustomProperty,
                                                params_type, false, sortOrder, allowalias);
                        // Advances only for stored properties, keeping the numbering contiguous.
                        sortOrder++;
                        //保存属性值
                        int tall = 0;
                        // Skips "-1" options as elsewhere; here every value is stored with the
                        // fixed last argument 2 rather than params_type.
                        foreach (Option option in lop)
                        {
                            if (option.Value != "-1")
                            {
                                UMPropertyBLL.Instance.InsertPropValue(TaobaoSetting.UNION_MALL_ID, cid, propertyID, option.Value, option.GetDisplayName(),
                                option.GetDisplayName(), false, "", tall, 2);
                                tall++;
                            }
                        }
                    }

                    //描述属性
                    if (field.Type.ToString().ToUpper() == "COMPLEX" && field.Id == "description")
                    {
                        ComplexField cf = field as ComplexField;
                        // Exceptions from reading the default value, the subfield list or
                        // SaveOption are swallowed, leaving the rest of the description subfields
                        // unsaved.
                        try
                        {
                            Top.Schema.Values.ComplexValue def = cf.GetDefaultComplexValue();
                            if (field.Id == "description")
                            {
                                foreach (Field f in cf.GetFieldList())
                                {
                                    UMProductBLL.Instance.SaveOption(cid, cf.Id, f.Name, f.Id);
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        //获取宝贝规则，分店铺类目及宝贝类目
        public void GetItemRule()
        {
            // GetItemRule gathers listed items and items in stock from TaobaoProduct and requests
            // an item schema for each one.
            TaobaoProduct tp = new TaobaoProduct();
            string errMsg = "";
            //获取所有上架的宝贝
            List<Top.Api.Domain.Item> listItems = tp.GetOnSaleItems(ref errMsg);
            //获取所有下架的宝贝
            listItems.AddRange(tp.GetInventoryItems(ref errMsg));
            if (listItems != null)
            {
                // One schema request per item, with no pause between calls, unlike GetProductRule.
                foreach (Item itm in listItems)
                {
                    TmallItemAddSchemaGetRequest req = new TmallItemAddSchemaGetRequest();
                    // Category and product id come from the item, so the schema matches that
                    // item's product.
                    req.CategoryId = itm.Cid;
                    req.ProductId = itm.ProductId;
                    TmallItemAddSchemaGetResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                    // Saved under the product id and category id; error responses are skipped
                    // without logging.
                    if (!response.IsError)
                        UMCategoryBLL.Instance.SaveTaobaoItemRule(itm.ProductId.ToString(), itm.Cid.ToString(), response.AddItemResult);
                }
            }
        }

        /// <summary>
        /// 获取淘宝 指定类目下的标准Property；以及标准Property对应的PropertyValue
        /// 不会获取到非标准属性和非标准属性对应的属性值
        /// </summary>
        public void GetNormalProp()
        {
            // GetNormalProp reads every category that UMCategoryBLL returns for the mall with the
            // argument 0 and requests its standard properties.
            UMProductDS.UMCategoryDataTable tmCat = UMCategoryBLL.Instance.GetCategory(TaobaoSetting.UNION_MALL_ID, 0);
            foreach (UMProductDS.UMCategoryRow cRow in tmCat.Rows)
            {
                string catg = cRow["CategoryID"].ToString();
                // GetItemProp returns an empty list on any failure, so such a category adds
                // nothing.
                List<Top.Api.Domain.ItemProp> lp = this.GetItemProp(catg);
                foreach (Top.Api.Domain.ItemProp prop in lp)
                {
                    int paramsType;
                    // Since only sale properties are stored below, every property stored here gets
                    // paramsType 2.
                    if (prop.IsSaleProp || prop.IsColorProp)
                        paramsType = 2;
                    else
                        paramsType = 1;
                    if (prop.IsSaleProp)    // 只保存销售属性 
                    {
                        // Must, IsColorProp and IsSaleProp fill the three flag slots in that
                        // order; allow-alias is stored as "Y" or as an empty string, not "N".
                        UMPropertyBLL.Instance.InsertProperty(TaobaoSetting.UNION_MALL_ID, catg, prop.Pid.ToString(), prop.Name, prop.ParentPid.ToString(),
                            prop.Must, prop.IsColorProp, prop.IsSaleProp, paramsType, false, int.Parse(prop.SortOrder.ToString()),
                            prop.IsAllowAlias ? "Y" : "");
                    }
                }
            }

            //循环取PropertyValue
            UMProductDS.UMPropertyDataTable dtProp = UMPropertyBLL.Instance.GetProperties(TaobaoSetting.UNION_MALL_ID, false);

            // Reads back every property stored for the mall, not only the ones inserted by the
            // loop above.
            foreach (UMProductDS.UMPropertyRow pRow in dtProp.Rows)
            {
                string catg = pRow["CategoryID"].ToString();
                string property = pRow["PropertyID"].ToString();
                // Values of property 20000 are not fetched on this route.
                if (property == "20000")
                    continue;

                // An error or exception in GetPropValue gives an empty list, so the property gets
                // no values.
                List<Top.Api.Domain.PropValue> lp = this.GetPropValue(catg, property);
                foreach (Top.Api.Domain.PropValue prop in lp)
                {
                    // Category and property ids are taken from each returned value, not from the
                    // row; NameAlias is used for both name arguments.
                    UMPropertyBLL.Instance.InsertPropValue(TaobaoSetting.UNION_MALL_ID, prop.Cid.ToString(), prop.Pid.ToString(), prop.Vid.ToString(), prop.NameAlias,
                        prop.NameAlias, prop.IsParent, prop.Status, int.Parse(prop.SortOrder.ToString()), 2);
                }
            }
        }
        public void GetNormalPropBycatg(string cid, string property = "")
        {
            // An empty property argument keeps only sale or color properties; otherwise only the
            // property whose id equals the argument is kept, e.g. "20000" keeps just pid 20000.
            List<Top.Api.Domain.ItemProp> lp = this.GetItemProp(cid);
            foreach (Top.Api.Domain.ItemProp prop in lp)
            {
                if (property == "")
                {
                    if (!prop.IsSaleProp && !prop.IsColorProp)
                    {
                        continue;
                    }
                }
                else
                {
                    if (prop.Pid.ToString() != property)
                    {
                        continue;
                    }
                }
                int paramsType;
                // paramsType is 2 for sale or color properties and 1 otherwise.
                if (prop.IsSaleProp || prop.IsColorProp)
                    paramsType = 2;
                else
                    paramsType = 1;

                UMPropertyBLL.Instance.InsertProperty(TaobaoSetting.UNION_MALL_ID, cid, prop.Pid.ToString(), prop.Name, prop.ParentPid.ToString(),
                    prop.Must, prop.IsColorProp, prop.IsSaleProp, paramsType, false, int.Parse(prop.SortOrder.ToString()),
                    prop.IsAllowAlias ? "Y" : "");

                // These values come with the property because prop_values is among the requested
                // fields.
                foreach (Top.Api.Domain.PropValue pt in prop.PropValues)
                {
                    //keep only the own brand in the brand value list
                    if (prop.Pid == 20000)
                    {
                        // The name test is case-insensitive: values of property 20000 whose
                        // upper-cased name lacks the fixed substring are skipped.
                        if (!pt.Name.ToUpper().Contains("SELBEVO"))
                            continue;
                    }
                    if (pt.IsParent)
                    {
                        // Fetches the child properties under the path "pid:vid"; an error gives an
                        // empty list.
                        List<Top.Api.Domain.ItemProp> childvaluelist = this.GetChildValue(cid, prop.Pid.ToString(), pt.Vid.ToString());
                        foreach (Top.Api.Domain.ItemProp cp in childvaluelist)
                        {
                            if (cp.IsSaleProp || cp.IsColorProp)
                                paramsType = 2;
                            else
                                paramsType = 1;
                            // The parent value is passed to InsertPropValue once for each child
                            // property returned, with last argument 2; if no child property comes
                            // back, the parent value is not stored.
                            UMPropertyBLL.Instance.InsertPropValue(TaobaoSetting.UNION_MALL_ID, cid, prop.Pid.ToString(), pt.Vid.ToString(), pt.Name, pt.NameAlias,
                            pt.IsParent, pt.Status, int.Parse(pt.SortOrder.ToString()), 2);
                        }
                    }
                    else
                    {
                        if (prop.IsSaleProp || prop.IsColorProp)
                            paramsType = 2;
                        else
                            paramsType = 1;
                        // A value that is not a parent is stored once, with paramsType taken from
                        // the owning property.
                        UMPropertyBLL.Instance.InsertPropValue(TaobaoSetting.UNION_MALL_ID, cid, prop.Pid.ToString(), pt.Vid.ToString(), pt.Name, pt.NameAlias,
                        pt.IsParent, pt.Status, int.Parse(pt.SortOrder.ToString()), paramsType);
                    }
                }
            }
            //循环取PropertyValue
            if (property == "")
            {
                // Runs only when no single property was asked for, and reads back every property
                // stored for this category.
                UMProductDS.UMPropertyDataTable dtProp = UMPropertyBLL.Instance.GetPropertiesbycatg(TaobaoSetting.UNION_MALL_ID, cid, false);

                foreach (UMProductDS.UMPropertyRow pRow in dtProp.Rows)
                {
                    string propertyID = pRow["PropertyID"].ToString();
                    List<Top.Api.Domain.PropValue> listValue = this.GetPropValue(cid, propertyID);
                    foreach (Top.Api.Domain.PropValue prop in listValue)
                    {
                        // For property 20000 only one fixed value id is kept.
                        if (prop.Pid == 20000 && prop.Vid != 29485)
                        {
                            continue;
                        }
                        // Category and property ids come from the returned value, and NameAlias
                        // fills both name arguments, as in GetNormalProp.
                        UMPropertyBLL.Instance.InsertPropValue(TaobaoSetting.UNION_MALL_ID, prop.Cid.ToString(), prop.Pid.ToString(), prop.Vid.ToString(), prop.NameAlias,
                        prop.NameAlias, prop.IsParent, prop.Status, int.Parse(prop.SortOrder.ToString()), 2);
                    }
                }
            }
        }

        #region Private Methods
        //以下都是私有方法，只内部调用
        /// <summary>
        /// 淘宝，获取现有商品属性
        /// </summary>
        /// <param name="CID">属性指定了类目</param>
        /// <returns></returns>
        private List<Top.Api.Domain.ItemProp> GetItemProp(string CID)
        {
            ItempropsGetRequest req = new ItempropsGetRequest();
            // Asks for the flags, parent id and embedded values that GetNormalProp and
            // GetNormalPropBycatg read.
            req.Fields = "cid,pid,name,status,sort_order,parent_pid,is_key_prop,is_sale_prop,is_color_prop,is_item_prop,prop_values,is_allow_alias,must,parent_pid";
            req.Type = 2;       // 类型：2 标准属性
            req.Cid = long.Parse(CID);
            List<Top.Api.Domain.ItemProp> listItemProp = new List<Top.Api.Domain.ItemProp>();
            // Any exception, such as a network failure, is swallowed and the empty list is
            // returned, so callers cannot tell a failure from a category with no properties.
            try
            {
                ItempropsGetResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                
                if (response.IsError)
                {
                    // Error message and code are logged at level "F" before any mail is attempted.
                    Log("Taobao GetItemProp error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // Mail goes out only when the SendEmailStat setting is exactly "Y"; a missing
                    // key compares as null and sends nothing.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>淘宝 运行GetItemProp方法时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + response.SubErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");

                        sb.AppendLine("</br>");
                        sb.AppendLine("商品Cid= " + req.Cid);
                        sb.AppendLine("</br>");
                        sb.AppendLine("其他参数: " + req.Fields);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + System.Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + System.Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        // Sender, recipients and copy list all come from Tools.GetEmailRole for
                        // the mall, with the codes "F", "T" and "C".
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                            Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行GetItemProp方法时出错", sb.ToString());
                    }
                }
                else
                    listItemProp = response.ItemProps;
            }
            catch { }
            // Either the platform's list or the empty list created before the call.
            return listItemProp;
        }
        private List<Top.Api.Domain.PropValue> GetPropValue(string CID, string PVS)
        {
            ItempropvaluesGetRequest req = new ItempropvaluesGetRequest();
            req.Fields = "cid,pid,prop_name,vid,name,name_alias,status,sort_order";
            // Pvs carries the property id, so values are asked for one property of one category.
            req.Cid = long.Parse(CID);
            req.Type = 2;
            req.Pvs = PVS;
            List<Top.Api.Domain.PropValue> listValue = new List<Top.Api.Domain.PropValue>();
            try
            {
                ItempropvaluesGetResponse response;
                // Property 20000 is requested through TopClient with the SQL-read session; every
                // other property goes through SyncClient.
                if (PVS == "20000")
                    response = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                else
                    response = TaobaoClient.Instance.SyncClient.ItempropvaluesGet(req, TaobaoSetting.UNION_MALL_NAME);

                // Retries for as long as the platform reports a short call ban. Each pass
                // busy-waits about two seconds while pumping Windows messages, so the form stays
                // responsive, then repeats the same call. A null SubErrMsg means no ban, so the
                // loop is not entered.
                while (response.SubErrMsg != null && response.SubErrMsg.Contains("This ban will last for 1 more seconds"))
                {
                    // A two-second deadline; the inner loop spins until it passes.
                    DateTime t = DateTime.Now.AddSeconds(2);
                    while (t.Ticks > System.DateTime.Now.Ticks)
                    {
                        Application.DoEvents();
                    }
                    // The retry uses the same client choice as the first call.
                    if (PVS == "20000")
                        response = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                    else
                        response = TaobaoClient.Instance.SyncClient.ItempropvaluesGet(req, TaobaoSetting.UNION_MALL_NAME);
                }
                // Checked after the ban loop, so a ban that ends in an error is reported like any
                // other failure.
                if (response.IsError)
                {
                    Log("Taobao GetPropValue error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>淘宝 运行GetPropValue方法时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + response.SubErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");

                        sb.AppendLine("</br>");
                        sb.AppendLine("商品Cid= " + req.Cid);
                        sb.AppendLine("</br>");
                        sb.AppendLine("属性和属性值id串： " + req.Pvs);
                        sb.AppendLine("</br>");
                        sb.AppendLine("其他参数: " + req.Fields);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + System.Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + System.Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                            Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行GetPropValue方法时出错", sb.ToString());
                    }
                }
                else
                    listValue = response.PropValues;
            }
            catch { }
            // Either the returned values or the empty list, whether the call failed or threw.
            return listValue;
        }
        private List<Top.Api.Domain.ItemProp> GetChildValue(string Cid, string pid, string value)
        {
            ItempropsGetRequest req = new ItempropsGetRequest();
            req.Fields = "cid,pid,name,status,sort_order,parent_pid,is_key_prop,is_sale_prop,is_color_prop,is_item_prop,prop_values,is_allow_alias,must,parent_pid";
            req.Cid = long.Parse(Cid);
            // The child path has the form "pid:vid", e.g. "100:200", so only properties under that
            // value are returned.
            req.ChildPath = pid + ":" + value;

            //淘宝 获取子属性
            List<Top.Api.Domain.ItemProp> listItemProp = new List<Top.Api.Domain.ItemProp>();
            try
            {
                // Uses SyncClient with the mall name, unlike GetItemProp, which uses TopClient.
                ItempropsGetResponse response = TaobaoClient.Instance.SyncClient.ItempropsGet(req, TaobaoSetting.UNION_MALL_NAME);

                if (response.IsError)
                {
                    Log("Taobao GetPropValue error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>淘宝 运行GetPropValue方法时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + response.SubErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");

                        sb.AppendLine("</br>");
                        sb.AppendLine("商品Cid= " + req.Cid);
                        sb.AppendLine("</br>");
                        sb.AppendLine("属性和属性值id串： " + req.ChildPath);
                        sb.AppendLine("</br>");
                        sb.AppendLine("其他参数: " + req.Fields);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + System.Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + System.Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                            Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行GetPropValue方法时出错", sb.ToString());
                    }
                }
                else
                    listItemProp = response.ItemProps;
            }
            catch { }
            // Empty on error or exception, which GetNormalPropBycatg treats as no child
            // properties.
            return listItemProp;

        }
        #endregion
        //获取提供物流公司的区域
        private void GetAreas()
        {
            AreasGetRequest req = new AreasGetRequest();
            req.Fields = "id,type,name";
            // Asks for id, type and name of every area; no session is passed.
            AreasGetResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req);
            if (!rsp.IsError)
            {
                List<Top.Api.Domain.Area> ar = rsp.Areas;
                // prov and city keep their values across iterations, so each city or district is
                // stored under the province and city seen most recently in the list order.
                string prov = string.Empty;
                string city = string.Empty;
                foreach (Top.Api.Domain.Area a in ar)
                {
                    switch (a.Type)
                    {
                        case 2:
                            // Province names are cut to their first two characters, or three for
                            // the two names tested here, e.g. "广东省" gives "广东" and "黑龙江省" gives
                            // "黑龙江"; a name shorter than the cut would throw.
                            if (a.Name.Contains("内蒙古") || a.Name.Contains("黑龙江"))
                                prov = a.Name.Substring(0, 3);
                            else
                                prov = a.Name.Substring(0, 2);
                            break;
                        case 3:
                            // A trailing "市" is removed, e.g. "杭州市" gives "杭州"; other names are
                            // kept whole.
                            if (a.Name.EndsWith("市"))
                                city = a.Name.Substring(0, a.Name.Length - 1);
                            else
                                city = a.Name;
                            // A city is stored with an empty district.
                            UMPropertyBLL.Instance.InsertArea(prov, city, "");
                            break;
                        case 4:
                            // A district is stored with the last province and city, which need not
                            // be its own if the list is not in that order.
                            UMPropertyBLL.Instance.InsertArea(prov, city, a.Name);
                            break;
                        // Areas of any other type are not stored.
                        default:
                            break;
                    }
                }
            }
        }
    }
}
