/*
 * Downloads YouLe's category list and stores each entry through UMCategoryBLL under
 * YouLeSetting.UNION_MALL_ID; Upload does nothing. GetCategory makes one signed request with
 * parentId 0 and, when returnCode is "0000", reads the categories array from categoryInfo. Each
 * element becomes a category object, and the objects are inserted only after every element has
 * parsed.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnionMallBll;

namespace UnionMallSync.YouLe
{
    public class YouLeCategory : Handler, ISyncCategory
    {

        /// <summary>
        /// Holds one JSON category entry as strings, with leafCategory parsed to int.
        /// </summary>
        class category
        {
            #region 属性
            public string categoryId;
            public string categoryName;
            public string categoryLevel;
            public string categoryParentId;
            public string categoryParentName;
            public int leafCategory;
            #endregion

            #region 构造/析构
            public category()
            {
            }
            #endregion

            #region 构造函数
            public category(string CategoryID, string CategoryName, string CategoryLevel, string CategoryParentID, string CategoryParentName, int LeafCategory)
            {
                categoryId = CategoryID;
                categoryLevel = CategoryLevel;
                categoryName = CategoryName;
                categoryParentId = CategoryParentID;
                categoryParentName = CategoryParentName;
                leafCategory = LeafCategory;
            }
            #endregion
        }    

        #region ISyncCategory 成员
        public void DownLoad()
        {
            GetCategory();
        }
        public void Upload()
        {
        }
        #endregion

        /// <summary>
        /// 获取YouLe品牌类目
        /// </summary>
        private void GetCategory()
        {
            Hashtable ht = new Hashtable();
            ht.Add("parentId", "0");
            string url31 = "catergory/getAllCatergories.do?";
            // If the request fails, ConvertEncryptUrl returns null and JObject.Parse throws, so a
            // network failure surfaces as an exception from DownLoad.
            string response = YouLeAPI.ConvertEncryptUrl(url31, ht);
            List<category> list = new List<category>();
            JObject jc = JObject.Parse(response);
            // Any other return code stores nothing and returns without an error.
            if (Tools.Instance.Analysis(jc["returnCode"].ToString()) == "0000")
            {
                JObject jcInfo = (JObject)jc["categoryInfo"];
                JArray jcCategory = (JArray)jcInfo["categories"];
                for (int i = 0; i < jcCategory.Count; i++)
                {

                    // int.Parse throws on a non-numeric leafCategory. Because the list is fully
                    // built before the insert loop, that stops the run before any row is written.
                    list.Add(new category(Tools.Instance.Analysis(jcCategory[i]["categoryId"].ToString()),
                        Tools.Instance.Analysis(jcCategory[i]["categoryName"].ToString()),
                        Tools.Instance.Analysis(jcCategory[i]["categoryLevel"].ToString()),
                        Tools.Instance.Analysis(jcCategory[i]["categoryParentId"].ToString()),
                        Tools.Instance.Analysis(jcCategory[i]["categoryParentName"].ToString()),
                        int.Parse(Tools.Instance.Analysis(jcCategory[i]["leafCategory"].ToString()))));
                }


                foreach (category item in list)
                {
                    // leafCategory 0 is passed as true and any other value as false. The parent ID
                    // is passed as the text received.
                    UMCategoryBLL.Instance.InsertCategory(YouLeSetting.UNION_MALL_ID,
                       item.categoryId, item.categoryName, 0,
                       item.leafCategory == 0 ? true : false,
                       item.categoryParentId);
                }
            }

        }
    }
}
