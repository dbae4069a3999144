/*
 * Copies the remote mall's attribute catalogue into local storage through UMCategoryBLL and
 * UMPropertyBLL. DownLoad runs two passes in order. First, for every stored category, it requests
 * that category's attribute list and inserts each attribute. Then, for every property row that
 * UMPropertyBLL returns, it requests that attribute's option list and inserts each option as a
 * property value. Requests go through BuyQQApi.Instance with form fields from BuyQQSetting, and
 * every row is keyed by BuyQQSetting.UNION_MALL_ID.
 */
using System;
using System.Collections.Generic;

using System.Web;
using UnionMallEntity;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnionMallBll;



namespace UnionMallSync
{
    /// <summary>
    /// q群网购属性
    /// </summary>
    public class BuyQQProperty : Handler, ISyncProperty
    {
        #region ISyncProperty 成员
        /// <summary>
        /// All work runs synchronously inside GetNormalProp, and an exception from the API call or
        /// from JSON parsing reaches the caller unhandled.
        /// </summary>
        public void DownLoad()
        {
            GetNormalProp();
        }
        #endregion

        #region 基础属性及类目属性

        private void GetNormalProp()//生成基础属性
        {

            //类目
            UMProductDS.UMCategoryDataTable ucdt = UMCategoryBLL.Instance.GetCategory(BuyQQSetting.UNION_MALL_ID, 0);

            // Each category row costs one remote request, so the request count grows with the
            // number of categories stored for this mall.
            foreach (UMProductDS.UMCategoryRow ucdr in ucdt)
            {
                string cateid = ucdr["CategoryID"].ToString();

                //基础属性添加
                PropertiesAdd(cateid);
            }              
                      

            //属性值
            UMProductDS.UMPropertyDataTable updt = UMPropertyBLL.Instance.GetProperties(BuyQQSetting.UNION_MALL_ID, false);
            // Each property row returned here leads to one option-list request for its own
            // category and property pair.
            foreach (UMProductDS.UMPropertyRow updr in updt)
            {
                string cid = updr["CategoryID"].ToString();
                string pid = updr["PropertyID"].ToString();
                PropValuesAdd(cid, pid);
            }           
        }
        #endregion

        #region 添加属性值
        private void PropValuesAdd(string categoryID, string propertyID)//生成属性值
        {
            // Unlike PropertiesAdd, this request also sends the seller's uin, taken from
            // BuyQQSetting.QQid through ToString, so a QQid of 0 is sent as "0".
            List<FormField> formFields = new List<FormField>();

            formFields.Add(new StringField("charset", BuyQQSetting.Charset));
            formFields.Add(new StringField("format", "json"));
            formFields.Add(new StringField("uin", BuyQQSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", BuyQQSetting.PureData));

            formFields.Add(new StringField("classId", categoryID));
            formFields.Add(new StringField("attrId", propertyID));           
            string response = string.Empty;
            response = BuyQQApi.Instance.InvokeOpenApi("http://api.buy.qq.com/attr/getAttrOptionList.xhtml", formFields, null);
            // Both replacements patch the raw text before parsing. The first drops a stray double
            // quote after one particular option text. The second turns back-to-back objects "}{"
            // into "},{" so adjacent objects become valid JSON for JObject.Parse.
            response = response.Replace("76浆果葡萄紫色\"", "76浆果葡萄紫色");
            response = response.Replace("}{", "},{");
            JObject jResp = JObject.Parse(response);
            // Only an errorCode of "0" leads to inserts; any other code returns without logging or
            // throwing.
            string status = Tools.Instance.Analysis(jResp["errorCode"].ToString());
            if (status == "0")
            {
                JArray jResps = (JArray)jResp["optionList"];

                for (int i = 0; i < jResps.Count; i++)
                {
                    string optionId = string.Empty;
                    string optionValue = string.Empty;
                    int sorder = 0;
                    JObject jResti = (JObject)jResps[i];
                    optionId = Tools.Instance.Analysis(jResti["optionId"].ToString());
                    optionValue = Tools.Instance.Analysis(jResti["optionValue"].ToString());
                    // Every option is stored with sort order 0, an empty extra text, false, "N"
                    // and 0, so all values of one attribute share the same sort order.
                    UMPropertyBLL.Instance.InsertPropValue(BuyQQSetting.UNION_MALL_ID, categoryID, propertyID, optionId, optionValue, "", false, "N", 0, sorder);
                }
            }
        }
        #endregion

        #region 添加基础属性

        private void PropertiesAdd(string category)//生成基础属性
        {
            List<FormField> formFields = new List<FormField>();

            formFields.Add(new StringField("charset", BuyQQSetting.Charset));
            formFields.Add(new StringField("format", "json"));               
            formFields.Add(new StringField("pureData", BuyQQSetting.PureData));
            formFields.Add(new StringField("classId", category));
            string response = string.Empty;
            // This response wraps its payload in a getAttributeList node, while the option-list
            // response has errorCode at top level. A missing node means the category gets no
            // attributes and nothing is reported.
            response = BuyQQApi.Instance.InvokeOpenApi("http://api.buy.qq.com/attr/getAttributeList.xhtml", formFields, null);
         
            JObject jResp = JObject.Parse(response);
            JObject jResps1 =(JObject)jResp["getAttributeList"];
            if (jResps1!=null)
            {
                string status = Tools.Instance.Analysis(jResps1["errorCode"].ToString());
                if (status == "0")
                {
               
                    JArray jResps = (JArray)jResps1["attrList"];

                    for (int i = 0; i < jResps.Count; i++)
                    {
                        string attrId = string.Empty;
                        string attrName = string.Empty;
                        string attrValue = string.Empty;
                        bool Required = false;
                        bool isSaleAttr = false;
                        bool MultiValue = false;
                        int showType = 0;

                        int sorder = 0;
                        string Unit = "";
                        attrId = Tools.Instance.Analysis(jResps[i]["attrId"].ToString());
                        attrName = Tools.Instance.Analysis(jResps[i]["attrName"].ToString());
                        // Any value other than "0" maps to true, so "1" and also unexpected text
                        // mark the attribute as required or as a sale attribute.
                        Required = Tools.Instance.Analysis(jResps[i]["necessary"].ToString()) == "0" ? false : true;
                        isSaleAttr = Tools.Instance.Analysis(jResps[i]["saleAttr"].ToString()) == "0" ? false : true;
                        // UT_RADIO gives showType 1, UT_CHECKBOX gives 2, and every other value
                        // gives 4. For example, necessary "1" with useType "UT_CHECKBOX" stores
                        // Required true and showType 2.
                        if (Tools.Instance.Analysis(jResps[i]["useType"].ToString()) == "UT_RADIO")
                            showType = 1;
                        else if (Tools.Instance.Analysis(jResps[i]["useType"].ToString()) == "UT_CHECKBOX")
                            showType = 2;
                        else
                            showType = 4;
                        // attrValue and Unit are stored empty, MultiValue false and sort order 0
                        // for every attribute, whatever the response holds.
                        UMPropertyBLL.Instance.InsertProperty(
                        BuyQQSetting.UNION_MALL_ID, category, attrId, attrName, attrValue,
                        Required, MultiValue, isSaleAttr, showType, false, sorder,Unit);
                    }
                }
            }
        }
        #endregion



        public void Upload()
        {
        }
    }
}
