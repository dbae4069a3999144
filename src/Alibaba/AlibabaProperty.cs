/*
 * Downloads attribute definitions for mall categories from the Alibaba open API and stores them
 * through UMPropertyBLL. DownLoad runs GetProductProperty with an empty category, which expands to
 * every child category of the site. For each category the attributes endpoint is called, each
 * returned attribute is saved as a property, and its options are saved as property values.
 * GetSalesProperty selects categories the same way but calls the trade attributes endpoint.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using UnionMallEntity;
using UnionMallBll;
using Tiger.EShop.Entity;

namespace UnionMallSync.Alibaba
{
	public class AlibabaProperty : Handler, ISyncProperty
	{
		#region ISyncProperty 成员

        public void DownLoad()
        {
            // An empty string makes GetProductProperty fetch attributes for every site child
            // category instead of just one.
            GetProductProperty("");
        }
        public void Upload()
        {
        }

        /// <summary>
        /// A non-empty cc limits the run to that one category ID; otherwise the list comes from
        /// UMCategoryBLL for the site. A parse failure on any response, such as a non-numeric
        /// total, throws and stops the remaining categories.
        /// </summary>
        public void GetProductProperty(string cc)
        {
            List<string> lst = new List<string>();
            if (!string.IsNullOrEmpty(cc))
            {
                lst.Clear();
                lst.Add(cc);
            }
            else
            {
                lst = UMCategoryBLL.Instance.GetSiteChildCatg(AlibabaSetting.UNION_MALL_ID);
            }

            foreach (string item in lst)
            {

                IDictionary<string, string> prop = new Dictionary<string, string>();
                prop.Add("categoryID", item);
                // Each category costs one API call with categoryID as its only parameter, and the
                // reply must carry result.total and result.toReturn.
                string jsonPropresult = AlibabaAPI.Instance.apiclick("param2/1/cn.alibaba.open/productAttributes.get", prop);
                JObject jobjPropResult = JObject.Parse(jsonPropresult);
                int catetotle = int.Parse(jobjPropResult["result"]["total"].ToString());
                if (catetotle > 0)
                {
                    JArray jarr = JArray.Parse(jobjPropResult["result"]["toReturn"].ToString());
                    foreach (JObject propitem in jarr)
                    {
                        string keyName = propitem["name"].ToString();
                        string keyFid = propitem["fid"].ToString();
                        string keyValue = "";
                        string keyValueText = "";
                        // specAttr and required are compared case-insensitively with TRUE, so any
                        // other text, including false, gives false.
                        bool isSKU = (propitem["specAttr"].ToString().ToUpper() == "TRUE") ? true : false;
                        bool isRequired = (propitem["required"].ToString().ToUpper() == "TRUE") ? true : false;
                        bool isMustSelect = false;
                        string showtypeAlibaba = propitem["showType"].ToString();
                        int showtype = 0;
                        // Maps the remote showType to a local code: "0" or "-1" become 4, "2"
                        // stays 2, and any other value becomes 1, so "1" and "3" both map to 1.
                        if (showtypeAlibaba == "0" || showtypeAlibaba == "-1") showtype = 4;
                        else if (showtypeAlibaba == "2") showtype = 2;
                        else showtype = 1;
                        int displayOrder = int.Parse(propitem["order"].ToString());
                        // Any attribute whose name contains 颜色 (color) is forced to be a
                        // must-select SKU attribute, whatever specAttr says.
                        if (keyName.Contains("颜色"))
                        {
                            isMustSelect = true;
                            isSKU = true;
                        }

                        // The property row is written before its values, so attributes that are
                        // skipped below still get a property row.
                        UMPropertyBLL.Instance.InsertProperty(AlibabaSetting.UNION_MALL_ID, item, keyFid, keyName, keyValue, isRequired, isMustSelect, isSKU, showtype, false, displayOrder, keyValueText);
                        // Without valueIds, only showtype 4 attributes get a value row, which uses
                        // the attribute's fid and name as the value ID and text with order -1.
                        // Other attributes get no values.
                        if (propitem["valueIds"] == null)
                        {
                            if (showtype == 4)
                            {
                                UMPropertyBLL.Instance.InsertPropValue(AlibabaSetting.UNION_MALL_ID, item, keyFid, keyFid, keyName, keyName, false, "", -1, showtype);
                            }
                            else continue;
                        }
                        else
                        {
                            // valueIds and values are paired by index, with j as the display
                            // order. The loop runs over valueIds, so values needs at least as many
                            // entries.
                            JArray jarrvalint = JArray.Parse(propitem["valueIds"].ToString());
                            JArray jarrval = JArray.Parse(propitem["values"].ToString());
                            if (jarrvalint.Count > 0 && jarrval.Count > 0)
                            {
                                for (int j = 0; j < jarrvalint.Count; j++)
                                {
                                    string mapvalueid = jarrvalint[j].ToString();
                                    string mapvaluename = jarrval[j].ToString();
                                    UMPropertyBLL.Instance.InsertPropValue(AlibabaSetting.UNION_MALL_ID, item, keyFid, mapvalueid, mapvaluename, mapvaluename, false, "", j, showtype);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Chooses categories exactly as GetProductProperty does and calls the trade attributes
        /// endpoint once for each category.
        /// </summary>
        public void GetSalesProperty(string cc)
        {
            List<string> lst = new List<string>();
            if (!string.IsNullOrEmpty(cc))
            {
                lst.Clear();
                lst.Add(cc);
            }
            else
            {
                lst = UMCategoryBLL.Instance.GetSiteChildCatg(AlibabaSetting.UNION_MALL_ID);
            }

            foreach (string item in lst)
            {

                IDictionary<string, string> prop = new Dictionary<string, string>();
                prop.Add("categoryID", item);
                string jsonPropresult = AlibabaAPI.Instance.apiclick("param2/1/cn.alibaba.open/tradeAttributes.get", prop);
                JObject jobjPropResult = JObject.Parse(jsonPropresult);
                int catetotle = int.Parse(jobjPropResult["result"]["total"].ToString());
                if (catetotle > 0)
                {
                    JArray jarr = JArray.Parse(jobjPropResult["result"]["toReturn"].ToString());
                }
            }
        }
        #endregion
    }
}
