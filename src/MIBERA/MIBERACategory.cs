/*
 * Reads the MIBERA shop's seller categories through the Taobao sellercats list call and writes
 * each one into the union mall category table under the MIBERA mall id. DownLoad only hands off to
 * GetCustomerCategory, which takes the list from GetSellerCat and inserts one row per category.
 * When the API reports an error, GetSellerCat logs it, may send a mail, and returns an empty list,
 * so no rows are inserted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;

using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;

using Tiger.Common; 

namespace UnionMallSync.MIBERA
{
    /// <summary>
    /// Imports the shop's own seller categories into the local category table for the MIBERA mall.
    /// </summary>
    public class MIBERACategory : Handler, ISyncCategory
    {
        public void DownLoad()
        {
            //获取淘宝店铺里的自定义类目
            this.GetCustomerCategory();
          
        }


        /// <summary>
        /// Inserts one row per seller category. The category id and parent id are stored as
        /// strings, and every row gets the same fixed 1 and false arguments.
        /// </summary>
        private void GetCustomerCategory()
        {
            List<SellerCat> TaobaoSellerCat = this.GetSellerCat();

            foreach (SellerCat SellerCatItem in TaobaoSellerCat)
            {
                 UnionMallBll.UMCategoryBLL.Instance.InsertCategory(MIBERASetting.UNION_MALL_ID,
                                                                   SellerCatItem.Cid.ToString(),
                                                                   SellerCatItem.Name,1,false, SellerCatItem.ParentCid.ToString());

            }
        }

        /// <summary>
        /// Asks for the categories of the shop nick set in MIBERASetting, using the session stored
        /// for the MIBERA mall id. retList starts empty, so on an error the caller gets an empty
        /// list, not null.
        /// </summary>
        private List<SellerCat> GetSellerCat()
        {
            SellercatsListGetRequest request = new SellercatsListGetRequest();
            request.Nick = MIBERASetting.UNION_MALL_NAME;

            // This uses the shared TaobaoAPI client rather than TBBSXAPI, but the session is
            // looked up for the MIBERA mall id.
            SellercatsListGetResponse response = TaobaoAPI.Instance.TopClient.Execute(request, TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));
            List<Top.Api.Domain.SellerCat> retList = new List<Top.Api.Domain.SellerCat>();
            if (response.IsError)
            {
                Log("Taobao GetSellerCat error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");

                //发送邮件通知相关人员
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sbContext = new StringBuilder(); ;
                    sbContext.AppendLine("<span>MIBERA 调用GetSellerCat方法时出错:");
                    sbContext.AppendLine("</br>");
                    sbContext.AppendLine("出错信息:" + response.SubErrMsg);
                    sbContext.AppendLine("</br>");
                    sbContext.AppendLine("详细参数: ");
                    sbContext.AppendLine("</br>");
                    sbContext.AppendLine("</br>");
                    sbContext.AppendLine("操作人:" + Environment.UserName);
                    sbContext.AppendLine("</br>");
                    sbContext.AppendLine("操作机号:" + Environment.MachineName);
                    sbContext.AppendLine("</br>");
                    sbContext.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                   Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 调用GetSellerCat方法时出错", sbContext.ToString());
                }
            }
            else
                retList = response.SellerCats;

            return retList;
        }
    }

     
}
