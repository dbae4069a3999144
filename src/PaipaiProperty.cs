/*
 * Downloads Paipai attribute definitions and their option values for categories already stored
 * under the Paipai mall id, and writes them through UMPropertyBLL. GetNormalProp first calls
 * PropertiesAdd for every stored category. It then reads the stored properties back and calls
 * PropValuesAdd for each, so the value pass depends on the rows the first pass wrote.
 * downloadbycatg runs the same two passes for one category. Each request takes its form fields
 * from PaipaiSetting, and rows are written only when errorCode, passed through
 * Tools.Instance.Analysis, equals "0".
 */
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json.Linq;
using UnionMallBll;
using static UnionMallEntity.UMProductDS;


namespace UnionMallSync
{
    public class PaipaiProperty : Handler, ISyncProperty
    {
        #region ISyncProperty 成员



        /// <summary>
        /// Runs the full pass: one request per stored category, then one per stored property.
        /// </summary>
        public void DownLoad()
        {
            GetNormalProp();
        }

        public void Upload()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region 接口之外

        /// <summary>
        /// Categories are read with argument 0, the same value PaipaiCategory.GetStandCategory
        /// passes when it inserts navigation categories.
        /// </summary>
        private void GetNormalProp()
        {
            //获取拍拍的产品类目
            UMCategoryDataTable dtCategory = UMCategoryBLL.Instance.GetCategory(PaipaiSetting.UNION_MALL_ID, 0);

            foreach (UMCategoryRow cRow in dtCategory.Rows)
            {
                string strcategoryID = cRow["CategoryID"].ToString();
                PropertiesAdd(strcategoryID);
            }
            //获取拍拍的属性
            UMPropertyDataTable dtProp = UMPropertyBLL.Instance.GetProperties(PaipaiSetting.UNION_MALL_ID, false);
            foreach (UMPropertyRow proRow in dtProp.Rows)
            {
                string strcategoryID = proRow["CategoryID"].ToString();
                string strpropertyID = proRow["PropertyID"].ToString();
                PropValuesAdd(strcategoryID, strpropertyID);
            }
        }

        /// <summary>
        /// Applies the two passes of GetNormalProp to catg alone. The properties inserted by
        /// PropertiesAdd are read back at once by GetPropertiesbycatg, so the value requests depend
        /// on that insert finishing first.
        /// </summary>
        public void downloadbycatg(string catg)
        {
            PropertiesAdd(catg);
            //获取拍拍的属性
            UMPropertyDataTable dtProp = UMPropertyBLL.Instance.GetPropertiesbycatg(PaipaiSetting.UNION_MALL_ID, catg, false); //0表示不是关键属性
            foreach (UMPropertyRow proRow in dtProp.Rows)
            {
                string strcategoryID = proRow["CategoryID"].ToString();
                string strpropertyID = proRow["PropertyID"].ToString();
                PropValuesAdd(strcategoryID, strpropertyID);
            }
        }

        private void PropValuesAdd(string categoryID, string propertyID)
        {
            #region load PropValues
            //上传商品的属性值信息


            List<FormField> ps = new List<FormField>();
            // classId and attrId name the category and property whose options are listed, and uin
            // carries the configured seller number as text.
            ps.Add(new StringField("charset", PaipaiSetting.Charset));
            ps.Add(new StringField("format", PaipaiSetting.Format));
            ps.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
            ps.Add(new StringField("pureData", PaipaiSetting.PureData));
            ps.Add(new StringField("classId", categoryID));
            ps.Add(new StringField("attrId", propertyID));

            string result = string.Empty;
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/attr/getAttrOptionList.xhtml", ps, null);
            // Deletes this exact text, a complaint about the uin field, before JObject.Parse sees
            // the reply; other wording is not removed.
            result = result.Replace("uin:[Invalidfieldvalueforfield\"uin\".];", "");
            JObject JA = JObject.Parse(result);
            string strFlag = Tools.Instance.Analysis(JA["errorCode"].ToString());
            if (strFlag == "0")
            {
                JArray jarray = (JArray)JA["optionList"];
                for (int i = 0; i < jarray.Count; i++)
                {
                    string propValueID = string.Empty;
                    string propValueName = string.Empty;
                    // Stays 0, so every option of a property is stored with the same index.
                    int index = 0;
                    propValueID = Tools.Instance.Analysis(jarray[i]["optionId"].ToString());
                    propValueName = Tools.Instance.Analysis(jarray[i]["optionValue"].ToString());
                    // Each option is stored under its category and property, with optionId as the
                    // value id and optionValue as its name.
                    UMPropertyBLL.Instance.InsertPropValue(PaipaiSetting.UNION_MALL_ID, categoryID, propertyID, propValueID, propValueName, "", false, "N", 0, index);
                }
            }
            #endregion
        }

        /// <summary>
        /// Fetches the attribute list for one class id and inserts one property row per attribute;
        /// unlike PropValuesAdd, this request sends no uin.
        /// </summary>
        private void PropertiesAdd(string category)
        {
            #region load Properties

            List<FormField> ps = new List<FormField>();
            ps.Add(new StringField("charset", PaipaiSetting.Charset));
            ps.Add(new StringField("format", PaipaiSetting.Format));
            ps.Add(new StringField("pureData", PaipaiSetting.PureData));
            ps.Add(new StringField("classId", category));

            string result = string.Empty;
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/attr/getAttributeList.xhtml", ps, null);
            JObject JA = JObject.Parse(result);
            string strFlag = Tools.Instance.Analysis(JA["errorCode"].ToString());
            if (strFlag == "0")
            {
                JArray jarray = (JArray)JA["attrList"];

                for (int i = 0; i < jarray.Count; i++)
                {
                    string propertyID = string.Empty;
                    string propertyName = string.Empty;
                    string propertyValue = string.Empty;
                    bool isMustItem;
                    bool isMuti;
                    bool isSaleProp;
                    int inputType;
                    int index = 0;
                    string alias = "";
                    propertyID = Tools.Instance.Analysis(jarray[i]["attrId"].ToString());
                    propertyName = Tools.Instance.Analysis(jarray[i]["attrName"].ToString());
                    // Any necessary value other than "0", including an empty one, counts as
                    // required; saleAttr follows the same rule for sale attributes.
                    isMustItem = Tools.Instance.Analysis(jarray[i]["necessary"].ToString()) == "0" ? false : true;
                    isSaleProp = Tools.Instance.Analysis(jarray[i]["saleAttr"].ToString()) == "0" ? false : true;
                    // UT_RADIO and UT_CHECKBOX map to their controls; every other useType,
                    // including an unknown or empty one, falls back to INPUT.
                    if (Tools.Instance.Analysis(jarray[i]["useType"].ToString()) == "UT_RADIO")
                    {
                        inputType = (int)MATCH_FORM.RADIO; //control type radio                        
                    }
                    else if (Tools.Instance.Analysis(jarray[i]["useType"].ToString()) == "UT_CHECKBOX")
                    {
                        inputType = (int)MATCH_FORM.CHECKBOX; //control type checkbox                        
                    }
                    else
                    {
                        inputType = (int)MATCH_FORM.INPUT; //control type input                        
                    }

                    // propertyValue and alias are empty and index is 0 for every row written here.
                    UMPropertyBLL.Instance.InsertProperty(PaipaiSetting.UNION_MALL_ID, category, propertyID, propertyName, propertyValue,
                        isMustItem, false, isSaleProp, inputType, false, index, alias);
                }
            }
            #endregion
        }

        #endregion
    }
}
