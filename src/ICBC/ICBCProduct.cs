/*
 * Pushes stock levels to the ICBC mall through ICBCApi and records each outcome. UpdateOnhand
 * treats a 15-character id as one SKU and any other id as a style. Both paths load stock with
 * GetStyleWSInvy, keyed by the first 11 characters. UpdateSKUinvybySkuid then sends
 * icbcb2c.storage.modify, retrying both thrown calls and rate-limit replies. It reads ret_msg from
 * the reply head and writes a Y or F row through SaveInvyLog. Failures are logged and, except for
 * a not-found SKU, mailed. DownloadSku calls Downskun, which requests the product list for the
 * last 24 hours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml;
using System.IO;
using System.Data;
using UnionMallBll;
using System.Windows.Forms;
using Tiger.Common;
using UnionMallSync.ICBC;
using UnionMallEntity;
namespace UnionMallSync.ICBC
{
    public class ICBCProduct : Handler, ISyncProduct
    {

        #region ISyncProduct 成员


        /// <summary>
        /// The type argument is not used; Downskun is called with an empty style.
        /// </summary>
        public void DownloadSku(string type)
        {
            Downskun("");
        }

        /// <summary>
        /// 更新库存
        /// </summary>
        /// <param name="styleID">完全SKUN</param>
        public void UpdateOnhand(string styleID)
        {
            // The length test uses the trimmed id. Both paths take Substring(0, 11), so an id
            // shorter than 11 characters throws.
            if (styleID.Trim().Length == 15)
                UpdateSKUinvy(styleID);
            else
                UpdateStyleinvy(styleID);
        }

        #endregion

        private void UpdateSKUinvy(string SKUN)
        {
            List<UmSkun> lstRst = new List<UmSkun>();
            try
            {
                // Loads every SKU of the 11-character style; the loop below keeps only the exact
                // match.
                lstRst = UMProductBLL.Instance.GetStyleWSInvy(SKUN.Substring(0, 11), ICBCSetting.UNION_MALL_ID, 2);
            }
            catch (Exception ex)
            {
                // When loading fails, the failure is logged and mailed and no update is attempted.
                Log("从数据库获取库存失败，" + SKUN);
                StringBuilder bodyString = new StringBuilder();
                bodyString.AppendLine("<span>"+ICBCSetting.UNION_MALL_ID +"更新库存出错:");
                bodyString.AppendLine("</br>");
                bodyString.AppendLine("错误信息:更新:" + SKUN + "失败。从数据库获取库存失败");
                bodyString.AppendLine("</br>");
                bodyString.AppendLine("错误信息：" + ex.ToString() + "</br>");
                bodyString.AppendLine("</br>");
                bodyString.AppendLine("操作人: " + Environment.UserName);
                bodyString.AppendLine("</br>");
                bodyString.AppendLine("操作机号: " + Environment.MachineName);
                bodyString.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(ICBCSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(ICBCSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(ICBCSetting.UNION_MALL_ID, "C"), ICBCSetting.UNION_MALL_ID + "更新库存出错", bodyString.ToString());
                return;
            }
            for (int i = 0; i < lstRst.Count; i++)
            {
                // Only rows whose SkunID equals the full id are sent. A failure is mailed per row,
                // and the loop goes on.
                if (lstRst[i].SkunID == SKUN)
                {
                    Log("可更新库存数:" + lstRst[i].Onhand.ToString());
                    try{
                        UpdateSKUinvybySkuid(lstRst[i]);
                    }
                    catch(Exception ex)
                    {
                        Log("更新" + SKUN + "库存出错，错误信息：" + ex.ToString());
                        StringBuilder bodyString = new StringBuilder();
                        bodyString.AppendLine("<span>"+ICBCSetting.UNION_MALL_ID +"更新库存出错:");
                        bodyString.AppendLine("</br>");
                        bodyString.AppendLine("错误信息:更新:" + SKUN + "失败。");
                        bodyString.AppendLine("</br>");
                        bodyString.AppendLine("错误信息：" + ex.ToString() + "</br>");
                        bodyString.AppendLine("</br>");
                        bodyString.AppendLine("操作人: " + Environment.UserName);
                        bodyString.AppendLine("</br>");
                        bodyString.AppendLine("操作机号: " + Environment.MachineName);
                        bodyString.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(ICBCSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(ICBCSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(ICBCSetting.UNION_MALL_ID, "C"), ICBCSetting.UNION_MALL_ID + "更新库存出错", bodyString.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Has no catch, so an exception here or from any SKU update reaches the caller and stops
        /// the remaining SKUs.
        /// </summary>
        private void UpdateStyleinvy(string style)
        {
            List<UmSkun> lstRst = UMProductBLL.Instance.GetStyleWSInvy(style.Substring(0, 11), ICBCSetting.UNION_MALL_ID, 2);
            // Logs how many SKUs the style has, not a stock quantity.
            Log("可更新库存数:" + lstRst.Count.ToString());
            for (int i = 0; i < lstRst.Count; i++)
            {
                UpdateSKUinvybySkuid(lstRst[i]);
            }
        }
        private void UpdateSKUinvybySkuid(UmSkun onhand)
        {
            // Request body: product_id from SkuItemID, an empty product_sku_id, product_code from
            // SkunID and storage from Onhand.
            string param_xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                 "<body>" +
                                 "<products>" +
                                 "<product>" +
                                  "<product_id>" + onhand.SkuItemID + "</product_id>" +
                                  "<product_sku_id></product_sku_id>" +
                                  "<product_code>" + onhand.SkunID + "</product_code>" +
                                  "<storage>" + onhand.Onhand.ToString() + "</storage>" +
                                 "</product>" +
                                 "</products>" +
                                 "</body>";


            string apiRst = string.Empty;
            bool success = false;
            int i = 0;
            Log(onhand.SkunID + "开始更新库存");
            Log(onhand.SkunID + "请求XML：" + param_xml);
            // success is set before the call, so it stays true only if apiclick returns. Each
            // thrown call waits about 1.5 s while pumping Windows messages and then retries, for
            // at most 5 attempts. The attempt number in the log starts at 0.
            while (i < 5 && !success)
            {
                try
                {
                    success = true;
                    apiRst = ICBCApi.Instance.apiclick("icbcb2c.storage.modify", param_xml);
                }
                catch
                {
                    success = false;
                    DateTime _loadtime = DateTime.Now.AddMilliseconds(1500);
                    while (DateTime.Now.Ticks < _loadtime.Ticks)
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }
                    Log(onhand.SkunID + "第" + i.ToString() + "更新失败");
                }
                finally
                {
                    i++;
                }
            }
            int j = 0;
            // Reply text containing the rate-limit phrase is retried every 1.5 s. j is increased
            // before the check, so there are at most 11 extra calls, and the loop also stops as
            // soon as the reply no longer contains the phrase. Exceptions thrown here are not
            // caught in this method.
            while (apiRst.Contains("频率过快"))
            {
                Log("提示频率过快，重新尝试第" + (j + 1).ToString() + "次,更新 " + onhand.SkunID);
                Thread.Sleep(1500);
                apiRst = ICBCApi.Instance.apiclick("icbcb2c.storage.modify", param_xml);
                j++;
                if (j > 10)
                {
                    break;
                }
            }
            Log(onhand.SkunID + "更新库存结束");
            // Empty when all 5 attempts threw or the API returned nothing; no log row or mail is
            // written in that case.
            if (apiRst.Length == 0)
            {
                Log("更新结果xml长度为空，结束");
                return;
            }
            Log("更新库存返回:" + apiRst);
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                // The reply is encoded as UTF-8 to match the declared XML encoding.
                stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(apiRst));
                stream.Position = 0;
                xmlDoc.Load(stream);
                // Expects a response root with head/ret_msg; a missing node throws inside the try
                // and is handled as a failure.
                XmlNode nodeResponse = xmlDoc["response"];
                string ret_msg = nodeResponse["head"]["ret_msg"].InnerText.Trim();
                // An empty ret_msg is the only success case and is logged as "Y" with the SKU's
                // timestamp and stock.
                if (string.IsNullOrEmpty(ret_msg))
                {
                    UMProductBLL.Instance.SaveInvyLog(ICBCSetting.UNION_MALL_ChannelID, onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "Y", "");
                    Log("更新:" + onhand.SkunID + "成功,库存:" + onhand.Onhand);
                }
                else
                {
                    UMProductBLL.Instance.SaveInvyLog(ICBCSetting.UNION_MALL_ChannelID, onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "F", apiRst);
                    // The reply saying the first product node cannot be matched to one SKU is only
                    // logged; every other error message is also mailed.
                    if (apiRst.Contains("第1个product节点:商品ID、SKUID、商户编码的值有误，无法确定唯一的SKU记录"))
                        Log("更新:" + onhand.SkunID + "失败,商城上找不到该SKU,库存:" + onhand.Onhand);
                    else
                    {
                        Log("更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand, "F");
                        StringBuilder bodyString = new StringBuilder();
                        bodyString.AppendLine("<span>" + ICBCSetting.UNION_MALL_ID + "更新库存出错:");
                        bodyString.AppendLine("</br>");
                        bodyString.AppendLine("错误信息:更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand);
                        bodyString.AppendLine("</br>");
                        bodyString.AppendLine(apiRst);
                        bodyString.AppendLine("</br>");
                        bodyString.AppendLine("</br>");
                        bodyString.AppendLine("</br>");
                        bodyString.AppendLine("传入参数:");
                        bodyString.AppendLine("</br>");
                        // Angle brackets become parentheses so the request XML shows as text in
                        // the HTML mail.
                        bodyString.AppendLine(param_xml.Replace("<", "(").Replace(">", ")"));
                        bodyString.AppendLine("</br>");
                        bodyString.AppendLine("操作人: " + Environment.UserName);
                        bodyString.AppendLine("</br>");
                        bodyString.AppendLine("操作机号: " + Environment.MachineName);
                        bodyString.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(ICBCSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(ICBCSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(ICBCSetting.UNION_MALL_ID, "C"), ICBCSetting.UNION_MALL_ID + "更新库存出错", bodyString.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // A reply that cannot be parsed is logged as "F" with the raw reply and mailed
                // with the exception.
                UMProductBLL.Instance.SaveInvyLog(ICBCSetting.UNION_MALL_ChannelID, onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "F", apiRst);
                Log("更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand, "F");
                StringBuilder bodyString = new StringBuilder();
                bodyString.AppendLine("<span>" + ICBCSetting.UNION_MALL_ID + "更新库存出错:");
                bodyString.AppendLine("</br>");
                bodyString.AppendLine("错误信息:更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand);
                bodyString.AppendLine("</br>");
                bodyString.AppendLine(apiRst + ex.ToString());
                bodyString.AppendLine("</br>");
                bodyString.AppendLine("操作人: " + Environment.UserName);
                bodyString.AppendLine("</br>");
                bodyString.AppendLine("操作机号: " + Environment.MachineName);
                bodyString.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(ICBCSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(ICBCSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(ICBCSetting.UNION_MALL_ID, "C"), ICBCSetting.UNION_MALL_ID + "更新库存出错", bodyString.ToString());
            }
        }

        /// <summary>
        /// 从工行资料下载款号
        /// </summary>
        /// <param name="style"></param>
        public void Downskun(string style)
        {
            // Filters only on put time, from 24 hours before now up to now; the style argument is
            // not used in the request.
            string param_xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                 "<body>" +
                                 "<create_start_time></create_start_time>" +
                                 "<create_end_time></create_end_time>" +
                                 "<modify_time_from></modify_time_from>" +
                                 "<modify_time_to></modify_time_to>" +
                                 "<put_time_from>" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss") + "</put_time_from>" +
                                 "<put_time_to>" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</put_time_to>" +
                                 "<product_status></product_status>" +
                                 "</body>";
            string apiRst = ICBCApi.Instance.apiclick("icbcb2c.product.list", param_xml);

            return;
        }

        /// <summary>
        /// Sends icbcb2c.product.detail with the product id written into the request body and
        /// returns the raw reply text.
        /// </summary>
        public string GetProductDetail(string productcode)
        {
            string  param_xml =  "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                 "<body>" +
                                 "<product_ids>0000111123</product_ids>" +
                                 "</body>";
            string apiRst = ICBCApi.Instance.apiclick("icbcb2c.product.detail", param_xml);
            return apiRst;
        }
    }
}
