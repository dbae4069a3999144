/*
 * Pulls MOMO category data through the MOMOAPI singleton; DownLoadPro turns each fetched property
 * row into a stored property plus its tab-separated values, saved through UMPropertyBLL under
 * MOMOSetting.UNION_MALL_ID_Stan.
 */
using System;
using Newtonsoft.Json.Linq;
using UnionMallBll;
using UnionMallEntity;

namespace UnionMallSync.MOMO
{
    public class MOMOCategory : UnionMallSync.Handler, ISyncCategory
    {
        public void DownLoad()
        {
            MOMOAPI.Instance.Category_DownLoad(1, "");
        }

        public void Upload()
        {
        }

        public void DownLoadPro(string cc)
        {
            bool bFilter = false;
            bool isMain = false;
            string category = "";
            // The cc argument selects the category whose properties are fetched.
            JArray arr = MOMOAPI.Instance.GetProperty(cc);
            int sort = 1;
            
            string strListLevelName = "";
            // Rows are numbered per category: sort restarts at 1 whenever CATEGORY_CODE differs
            // from the previous row, so rows A, A, B get sorts 1, 2, 1, and interleaved categories
            // restart numbering at each change.
            foreach (JObject jo in arr)
            {               
                if (jo["CATEGORY_CODE"].ToString() != category)
                {
                    category = jo["CATEGORY_CODE"].ToString();
                    sort = 1;                   
                }                
                if (jo["CATEGORY_CODE"].ToString() == category)
                {
                    int propertyType;                   
                    // A CHECK_YN of "0" gives a sale property and any other value a base property;
                    // the same type is also stored on every value of that property.
                    if (jo["CHECK_YN"].ToString() == "0")
                        propertyType = (int)UMPropertyType.SaleProperty;
                    else
                        propertyType = (int)UMPropertyType.BaseProperty;                
                    // Skipped rows never reach sort++, so they leave no gap in the numbering.
                    if(jo["INDEX_NAME"].ToString().Trim()=="顏色")
                        continue;
                    UMPropertyBLL.Instance.InsertProperty(MOMOSetting.UNION_MALL_ID_Stan, category, jo["INDEX_NO"].ToString().Trim(), jo["INDEX_NAME"].ToString().Trim(), "", true, false, bFilter, propertyType, isMain, sort, strListLevelName);
                    sort++;
                    // Each tab-separated entry becomes a value whose id and order are its 1-based
                    // position, e.g. "S\tM" gives 1 S and 2 M; an empty ITEM_CONTENT still yields
                    // one empty value.
                    string[] arrItem = jo["ITEM_CONTENT"].ToString().Split('\t');
                    for (int j = 0; j < arrItem.Length; j++)
                    {
                        UMPropertyBLL.Instance.InsertPropValue(MOMOSetting.UNION_MALL_ID_Stan, category, jo["INDEX_NO"].ToString().Trim(), (j + 1).ToString(), arrItem[j], arrItem[j], false, "", j + 1, propertyType);
                    }
                }
            }
        }
    }
}
