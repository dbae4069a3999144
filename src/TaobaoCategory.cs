/*
 * Imports Taobao categories into UMCategoryBLL under the Taobao mall id, using
 * TaobaoAPI.Instance.TopClient and the session from TaobaoSetting.GetSessoinBySQL for every
 * request. Each of the three API wrappers returns the response list. On failure a wrapper logs the
 * error, mails an HTML report when the SendEmailStat setting is Y, and returns an empty list.
 * DownLoad imports only the seller's own categories, with type flag 1. GetStandCategory uses flag
 * 0 for the authorized categories and the two levels below them, and GetAreas stores area records
 * through a SQL procedure call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnionMallBll;
using static UnionMallEntity.UMProductDS;

using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;
using Tiger.Common;
using System.Configuration;
using System.Data.SqlClient;

namespace UnionMallSync
{
    public class TaobaoCategory : Handler, ISyncCategory
    {
        #region ISyncCategory 成员

        /// <summary>
        /// Standard categories and areas are not imported here; GetStandCategory is private, and
        /// GetAreas has to be called on its own.
        /// </summary>
        public void DownLoad()
        {
            GetCustomerCategory();
        }

        public void Upload()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region API方法
        /// <summary>
        /// 获取标准类目
        /// </summary>
        /// <returns></returns>
        private List<ItemCat> GetItemCat()
        {
            // Fields with brand. and item_cat. prefixes request both authorized brands and
            // categories, but only SellerAuthorize.ItemCats is returned to the caller.
            ItemcatsAuthorizeGetRequest req = new ItemcatsAuthorizeGetRequest();
            req.Fields = "brand.pid, brand.prop_name,brand.vid, brand.name, item_cat.cid, item_cat.name, item_cat.status,item_cat.sort_order,item_cat.parent_cid,item_cat.is_parent";
            ItemcatsAuthorizeGetResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));

            List<ItemCat> itemCatTemp = new List<ItemCat>();
            // On error the caller gets an empty list rather than null, so its foreach does
            // nothing.
            if (rsp.IsError)
            {
                Log(String.Format("Taobao GetItemCat error msg:{0}; error code: {1}", rsp.ErrMsg, rsp.ErrCode), "F");
                // Only the exact value Y sends mail; a missing key yields null and skips it.
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder returnPath = new StringBuilder();
                    returnPath.AppendLine("<span>淘宝 调用GetItemCat方法时出错:");
                    returnPath.AppendLine("</br>");
                    // The mail carries SubErrMsg, while the log line above carries ErrMsg and
                    // ErrCode.
                    returnPath.AppendLine(String.Format("出错信息:{0}", rsp.SubErrMsg));
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine(String.Format("详细参数: "));
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine(req.Fields);
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine("操作人:" + Environment.UserName);
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine("操作机号:" + Environment.MachineName);
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine("</span>");
                    SystemFunction
                        .SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用GetItemCat方法时出错",
                        returnPath.ToString());
                }
            }
            else
                itemCatTemp = rsp.SellerAuthorize.ItemCats;

            return itemCatTemp;
        }
        /// <summary>
        ///  获取店内类目 
        /// </summary>
        /// <returns></returns>
        private List<SellerCat> GetSellerCat()
        {
            SellercatsListGetRequest req = new SellercatsListGetRequest();
            // The seller categories are looked up by the shop nick held in
            // TaobaoSetting.UNION_MALL_NAME.
            req.Nick = TaobaoSetting.UNION_MALL_NAME;
            SellercatsListGetResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));

            List<SellerCat> sellerCatTemp = new List<SellerCat>();
            if (rsp.IsError)
            {
                Log(String.Format("Taobao GetSellerCat error msg:{0}; error code: {1}", rsp.ErrMsg, rsp.ErrCode), "F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder returnPath = new StringBuilder();
                    returnPath.AppendLine("<span>淘宝 调用GetSellerCat方法时出错:");
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine(String.Format("出错信息:{0}", rsp.SubErrMsg));
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine(String.Format("详细参数: "));
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine("操作人:" + Environment.UserName);
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine("操作机号:" + Environment.MachineName);
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine("</span>");
                    SystemFunction
                        .SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用GetSellerCat方法时出错",
                        returnPath.ToString());
                }
            }
            else
                sellerCatTemp = rsp.SellerCats;

            return sellerCatTemp;
        }
        /// <summary>
        /// 获取类目
        /// </summary>
        /// <returns></returns>
        private List<ItemCat> GetItemCatAll(long parentID)
        {
            // Returns only the direct children of parentID, one request per call; GetStandCategory
            // calls it once for each category it expands.
            ItemcatsGetRequest req = new ItemcatsGetRequest();
            req.Fields = "cid,name,status,sort_order,parent_cid,is_parent";
            req.ParentCid = parentID;
            List<ItemCat> itemCatTemp = new List<ItemCat>();
            ItemcatsGetResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
            if (rsp.IsError)
            {
                Log(String.Format("Taobao GetItemCatAll error msg:{0}; error code: {1}", rsp.ErrMsg, rsp.ErrCode), "F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder returnPath = new StringBuilder();
                    returnPath.AppendLine("<span>淘宝 调用GetItemCatAll方法时出错:");
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine(String.Format("出错信息:{0}", rsp.SubErrMsg));
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine(String.Format("详细参数: "));
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine(req.Fields);
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine("操作人:" + Environment.UserName);
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine("操作机号:" + Environment.MachineName);
                    returnPath.AppendLine("</br>");
                    returnPath.AppendLine("</span>");
                    SystemFunction
                        .SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用GetItemCatAll方法时出错",
                        returnPath.ToString());
                }

            }
            else
                itemCatTemp = rsp.ItemCats;

            return itemCatTemp;
        }
        #endregion

        #region 类目方法

        /// <summary>
        /// 获取标准类目
        /// </summary>
        private void GetStandCategory()
        {
            // Example: two authorized categories with three children each cost 1 + 2 + 2×3 = 9
            // requests. Levels below the grandchildren are not requested, even when IsParent is
            // true.
            List<ItemCat> itemCat = GetItemCat();
            foreach (ItemCat item in itemCat)
            {
                UMCategoryBLL.Instance.InsertCategory(TaobaoSetting.UNION_MALL_ID, item.Cid.ToString(), item.Name, 0, item.IsParent, item.ParentCid.ToString());
                List<ItemCat> itemCatMaster = GetItemCatAll(item.Cid);
                #region 类目树错误，暂时过滤掉
                // The break leaves the outer loop: category 1622 itself is inserted and its
                // children are fetched but not inserted, and every category after it in the list
                // is skipped.
                if (item.Cid == 1622L)
                {
                    break;
                }
                #endregion
                foreach (ItemCat itemT in itemCatMaster)
                {
                    UMCategoryBLL.Instance.InsertCategory(TaobaoSetting.UNION_MALL_ID, itemT.Cid.ToString(), itemT.Name, 0, itemT.IsParent, itemT.ParentCid.ToString());
                    List<ItemCat> itemCatSlave = GetItemCatAll(itemT.Cid);
                    foreach (ItemCat itemTemp in itemCatSlave)
                    {
                        UMCategoryBLL.Instance.InsertCategory(TaobaoSetting.UNION_MALL_ID, itemTemp.Cid.ToString(), itemTemp.Name, 0, itemTemp.IsParent, itemTemp.ParentCid.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// 获取自定义类目
        /// </summary>
        private void GetCustomerCategory()
        {
            List<SellerCat> sellerCat = GetSellerCat();
            foreach (SellerCat item in sellerCat)
            {
                // Every seller category is stored with flag 1 and IsParent false, and its
                // ParentCid is kept as the parent id.
                UMCategoryBLL.Instance.InsertCategory(TaobaoSetting.UNION_MALL_ID, item.Cid.ToString(), item.Name, 1, false, item.ParentCid.ToString());
            }
        }
        /// <summary>
        /// 获取地址
        /// </summary>
        public void GetAreas()
        {
            AreasGetRequest req = new AreasGetRequest();
            req.Fields = "id,type,name,parent_id,zip";
            AreasGetResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
            if (rsp.IsError)
            {
                // Unlike the wrappers above, a failure here is only logged, with no mail.
                Log(String.Format("Taobao GetAreas error msg:{0}; error code: {1}", rsp.ErrMsg, rsp.ErrCode), "F");
                return;
            }
            foreach (Area item in rsp.Areas)
            {
                // Single quotes are doubled, so a name like O'Hare becomes N'O''Hare' in the call
                // text, and a null name or zip becomes N''; Id, Type and ParentId are written
                // unquoted.
                string sql = string.Format("insert_taobao_areas {0},N'{1}',{2},{3},N'{4}'", item.Id, (item.Name ?? "").Replace("'", "''"), item.Type, item.ParentId, (item.Zip ?? "").Replace("'", "''"));
                // One database call per area, on the Tools.tiger13eshopconn connection.
                Tiger.Common.DBClient.GetDBData(sql, Tools.tiger13eshopconn);
            }
        }
        #endregion

    }
}
