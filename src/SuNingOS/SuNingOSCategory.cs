/*
 * Downloads the category list under one fixed top-level apparel name from the mall through
 * SuNingOSAPI. It stores each category's code and description path under this mall's id through
 * UMCategoryBLL.
 */
using System.Collections.Generic;
using UnionMallBll;
using suning_api_sdk.Models.CustomItemModel;

namespace UnionMallSync.SuNingOS
{
    public class SuNingOSCategory : Handler, ISyncCategory
    {
        #region ISyncCategory Members

        public void DownLoad()
        {


            GetStandCategory();
        }

        public void Upload()
        {
        }




        #endregion
        /// <summary>
        /// 获取品牌馆类目
        /// </summary>
        private void GetStandCategory()
        {
            string catename = "服饰鞋帽";
            List<CategoryQuery> list = SuNingOSAPI.Instance.GetCategory(catename);
            foreach (CategoryQuery ca in list)
            {
                // The category code is stored as a string, and every row is inserted with the same
                // fixed trailing arguments.
                UMCategoryBLL.Instance.InsertCategory(SuNingOSSetting.UNION_MALL_ID, ca.categoryCode.ToString(), ca.descPath, 0, false, "");
            }


        }


    }
}
