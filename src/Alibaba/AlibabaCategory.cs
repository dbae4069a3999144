/*
 * Downloads the category tree depth-first from a fixed root ID. Each call asks the API for one
 * parent's direct children, stores each child through UMCategoryBLL under the mall ID from
 * AlibabaSetting, and recurses into each non-leaf child. Upload is not supported and throws.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace UnionMallSync.Alibaba
{
    public class AlibabaCategory : Handler, ISyncCategory
    {
        #region ISyncCategory 成员

        public void DownLoad()
        {
            CreateCatg("10166");


        }

        public void Upload()
        {
            throw new NotImplementedException();
        }

        #endregion
        public void CreateCatg(string CatgID = "")
        {
            IDictionary<string, string> fileds = new Dictionary<string, string>();
            // getAllChildren "F" asks for direct children only; the recursion below walks the
            // deeper levels with one API call per non-leaf category.
            fileds.Add("parentCategoryID", CatgID);
            fileds.Add("getAllChildren", "F");
            var str = AlibabaAPI.Instance.apiclick("param2/1/cn.alibaba.open/category.getCatListByParentId", fileds);
            JObject gaibanJson = JObject.Parse(str);
            var count = int.Parse(gaibanJson["result"]["total"].ToString());
            if(count>0)
            {
                JArray resultJson = JArray.Parse(gaibanJson["result"]["toReturn"].ToString());
                foreach (var item in resultJson)
                {
                    string CatgName = item["catsName"].ToString();
                    string catsId = item["catsId"].ToString();
                    string parentcatgid = "";
                    // Only the first parentCats entry is used; an empty array stores an empty
                    // parent ID.
                    JArray catgarry = JArray.Parse(item["parentCats"].ToString());
                    if(catgarry.Count>0)
                    {
                        parentcatgid = catgarry[0]["parentCatsId"].ToString();
                    }
                    bool isleaf = item["leaf"].ToString().ToUpper() == "TRUE" ? true : false;
                    // The flag passed is !isleaf, true when the category has children. leaf is
                    // compared case-insensitively against TRUE.
                    UnionMallBll.UMCategoryBLL.Instance.InsertCategory(AlibabaSetting.UNION_MALL_ID, catsId, CatgName,0, !isleaf, parentcatgid);
                    if(!isleaf)
                    {
                        CreateCatg(catsId);
                    }
                }

            }




        }
    }
   
}
