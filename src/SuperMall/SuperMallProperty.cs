/*
 * Fetches the mall's category detail for each leaf category recorded locally under this mall id,
 * skipping any category whose detail lookup returns null. Upload throws NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Web;
using UnionMallBll;

namespace UnionMallSync.SuperMall
{
    public class SuperMallProperty : Handler, ISyncProperty
    {


        #region ISyncProperty 成员

        public void DownLoad()
        {
            //获取最终节点列表
            List<string> catglist = new List<string>();
            catglist = UMCategoryBLL.Instance.GetSiteChildCatg(SuperMallSetting.UNION_MALL_ID);
            foreach (string s in catglist)
            {
                // One API call per leaf category id, made one after another.
                SuperMallAPI.MallCategory_GetDetail_CategoryList categorydetail = SuperMallAPI.Instance.MallCategory_GetDetail(s);
                if (categorydetail == null)
                { continue; }
                else
                {
                    foreach (SuperMallAPI.MallCategory_GetDetail_Category mcategory in categorydetail.lstCategory)
                    {
                    }
                }
            }
        }

        public void Upload()
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
