/*
 * Pulls attribute definitions and their option lists for the mall's categories from a remote open
 * API and writes them into the local product store. DownLoad runs two passes in order. The first
 * makes one attribute request per stored category and saves each result as a property. The second
 * makes one option request per stored property and saves each option as a value. The second pass
 * reads properties back from the store, so it relies on the first pass having written them, and
 * both passes use the static values in WEIKEDUOSetting.
 */
namespace UnionMallSync.WEIKEDUO
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using UnionMallBll;
    using UnionMallEntity;

    /// <summary>
    /// 属性
    /// </summary>
    public partial class WEIKEDUOProperty : Handler, ISyncProperty
    {
        /// <summary>
        /// Returns only after both passes finish; an exception from a request or from JSON parsing
        /// leaves at once, skipping every category or property not yet reached.
        /// </summary>
        public void DownLoad()
        {
            GetNormalProp();
        }


        private void GetNormalProp()
        {
            UMProductDS.UMCategoryDataTable dt = UMCategoryBLL.Instance.GetCategory(WEIKEDUOSetting.UNION_MALL_ID, 0);
            foreach (UMProductDS.UMCategoryRow dr in dt.Rows)
            {
                // Each category row leads to one attribute request, so the number of calls grows
                // with the number of stored categories.
                string category = dr["CategoryID"].ToString();
                PropertiesAdd(category);
            }

            // Read after the first loop so that properties just inserted for each category are
            // included; each row supplies the category and property pair for one option request.
            UMProductDS.UMPropertyDataTable distinctDt = UMPropertyBLL.Instance.GetProperties(WEIKEDUOSetting.UNION_MALL_ID, false);
            foreach (UMProductDS.UMPropertyRow row in distinctDt.Rows)
            {
                string category = row["CategoryID"].ToString();
                string propertyID = row["PropertyID"].ToString();
                PropValuesAdd(category, propertyID);
            }
        }

        private void PropValuesAdd(string categoryID, string propertyID)
        {
            List<FormField> fields = new List<FormField>();
            fields.Add(new StringField("charset", WEIKEDUOSetting.Charset));
            fields.Add(new StringField("format", WEIKEDUOSetting.Format));
            // Only the option request sends the account number; with its starting value of 0 it
            // goes out as "0".
            fields.Add(new StringField("uin", WEIKEDUOSetting.QQid.ToString()));
            fields.Add(new StringField("pureData", WEIKEDUOSetting.PureData));

            fields.Add(new StringField("classId", categoryID));
            fields.Add(new StringField("attrId", propertyID));

            string strRes = string.Empty;
            strRes = WEIKEDUOApi.Instance.InvokeOpenApi(@"http://api.paipai.com/attr/getAttrOptionList.xhtml", fields, null);

            // Deletes this exact fragment from the raw text before it is parsed; any other wording
            // of the message is left in place.
            strRes = strRes.Replace("uin:[Invalidfieldvalueforfield\"uin\".];", "");

            JObject jo = JObject.Parse(strRes);
            string errorCode = Tools.Instance.Analysis(jo[@"errorCode"].ToString());
            // Any code other than "0" ends the method with nothing written and no error raised.
            if (errorCode == "0")//正常
            {
                JArray optionList = (JArray)jo[@"optionList"];

                for (int i = 0; i < optionList.Count; i++)
                {
                    string optionId = string.Empty;
                    string optionValue = string.Empty;
                    // Every option is saved with sort value 0, so no ordering is taken from the
                    // response.
                    int sortValue = 0;

                    optionId = Tools.Instance.Analysis(optionList[i][@"optionId"].ToString());
                    optionValue = Tools.Instance.Analysis(optionList[i][@"optionValue"].ToString());

                    //写入属性值
                    UMPropertyBLL.Instance.InsertPropValue(WEIKEDUOSetting.UNION_MALL_ID, categoryID, propertyID, optionId, optionValue, "", false, "N", 0, sortValue);
                }
            }
        }

        private void PropertiesAdd(string category)
        {
            List<FormField> fields = new List<FormField>();
            fields.Add(new StringField("charset", WEIKEDUOSetting.Charset));
            fields.Add(new StringField("format", WEIKEDUOSetting.Format));
            fields.Add(new StringField("pureData", WEIKEDUOSetting.PureData));
            fields.Add(new StringField("classId", category));

            string strRes = string.Empty;
            strRes = WEIKEDUOApi.Instance.InvokeOpenApi(@"http://api.paipai.com/attr/getAttributeList.xhtml", fields, null);

            JObject jo = JObject.Parse(strRes);
            string errorCode = Tools.Instance.Analysis(jo[@"errorCode"].ToString());
            if (errorCode == "0")//正常
            {
                JArray attrList = (JArray)jo[@"attrList"];
                for (int i = 0; i < attrList.Count; i++)
                {
                    string attrID = string.Empty;
                    string attrName = string.Empty;
                    // attrType, multiValue, sort and note are never filled from the response and
                    // are written with these starting values.
                    string attrType = string.Empty;
                    bool requiredIn = false;
                    bool multiValue = false;
                    bool customIn = false;
                    int sort = 0;
                    string note = "";

                    attrID = Tools.Instance.Analysis(attrList[i]["attrId"].ToString());
                    attrName = Tools.Instance.Analysis(attrList[i]["attrName"].ToString());
                    // Only the exact text "0" gives false; any other value, including an empty
                    // one, gives true.
                    requiredIn = Tools.Instance.Analysis(attrList[i]["necessary"].ToString()) == "0" ? false : true;
                    customIn = Tools.Instance.Analysis(attrList[i]["saleAttr"].ToString()) == "0" ? false : true;

                    int propertyType;
                    // Maps the use type to a number: UT_RADIO gives 1, UT_CHECKBOX gives 2, and
                    // any other text gives 4.
                    if (Tools.Instance.Analysis(attrList[i]["useType"].ToString()) == "UT_RADIO")
                        propertyType = 1;
                    else if (Tools.Instance.Analysis(attrList[i]["useType"].ToString()) == "UT_CHECKBOX")
                        propertyType = 2;
                    else
                        propertyType = 4;

                    //写入属性
                    UMPropertyBLL.Instance.InsertProperty(WEIKEDUOSetting.UNION_MALL_ID, category, attrID, attrName, attrType, requiredIn, multiValue, customIn, propertyType, false, sort, note);
                }
            }
        }
    }
}
