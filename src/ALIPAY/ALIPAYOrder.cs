/*
 * An order-sync handler in which only UploadExpressNO does real work. It splits an "order;express"
 * message, picks a carrier code from the express number's prefix, builds a signed request with
 * ALIPAYAPI.CreatUrl and sends it through ALIPAYAPI.Instance.VerifySign. A failed signature check
 * or a returned error is logged and mailed as an HTML summary. The other ISyncOrder members either
 * do nothing or throw NotSupportedException.
 */
using System.Text;
using Tiger.Common;
using Tiger.EShop.Entity;
using System;

namespace UnionMallSync.ALIPAY
{
    /// <summary>
    /// 接口收到的订单格式
    /// </summary>
    public class ALIPAYOrder : Handler, ISyncOrder
    {

        #region ISyncOrder 成员
        /// <summary>
        /// The members that throw NotSupportedException cannot be used for this mall. The empty
        /// ones, such as Download and Completed, return without doing anything.
        /// </summary>
        public void SaveOrder()
        {
            throw new System.NotSupportedException();
        }

        public void Download()
        {
        }
        public void Completed(string OrderID)
        {
        }
        public void Cancel()
        {
            throw new System.NotSupportedException();
        }
        public void Cancel(string orderid)
        {
        }
        public void Refund()
        {
            throw new System.NotSupportedException();
        }
        public void ClearSendGood()
        {
            throw new System.NotSupportedException();
        }
      
       

        public void GotAPayment(string OrderID)
        {

        }
        public void VerifyOrder(string OrderID)
        {
            throw new System.NotSupportedException();
        }

        public void UploadExpressNO(string msg)
        {
            Log("上传快递号开始");
            // msg must hold an order number and an express number separated by ';', e.g.
            // "A100;1900123456". A missing second part throws IndexOutOfRangeException, and any
            // further parts are ignored.
            string[] param = msg.Split(';');
            string ord_id = param[0];  //订单号
            string exp_no = param[1];  //快递号
            string exp_company = "EMS";  //快递公司
            // The checks run in order: "1900" or "1201" gives YUNDA, then a leading "9" gives SF,
            // then "220007" gives STO, and anything else gives EMS. The number needs at least four
            // characters, and six to reach the STO test, or Substring throws. For example,
            // "220007888" gives STO and "9123" gives SF.
            if (exp_no.Substring(0,4) == "1900" || exp_no.Substring(0,4) == "1201")
            {
                exp_company = "YUNDA";
            }
            else if (exp_no.Substring(0, 1) == "9")
            {
                exp_company = "SF";//"顺丰快递"
            }
            else if (exp_no.Substring(0, 6) == "220007")
            {
                exp_company = "STO";//"申通快递"
            }
            else
            {
                exp_company = "EMS";//EMS
            }
                string Url = ALIPAYAPI.CreatUrl(DateTime.Now.ToString("yyyy-mm-dd hh:mm:ss"), ord_id, exp_no, exp_company);

               string err = "";
                // VerifySign returns true only when the returned sign matches, and err is filled
                // only for an is_success F reply, so a verified reply that carries an error is
                // still reported as a failed upload. Exceptions from the request are not caught
                // here and skip the closing log.
                if (ALIPAYAPI.Instance.VerifySign(Url, ref err))
                {
                    if (!string.IsNullOrEmpty(err))
                    {
                        Log("上传快递号失败:" + err, "F");
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        sb.AppendLine("<span>支付宝上传快递号失败:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:");
                        sb.AppendLine("</br>");
                        sb.AppendLine(err);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(ALIPAYSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(ALIPAYSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(ALIPAYSetting.UNION_MALL_ID, "C"), "支付宝上传快递出错", sb.ToString()); 
                    }
                    else
                        Log("上传成功");
                }
                else
                {
                    Log("返回的数据签名验证失败", "F");
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.AppendLine("<span>支付宝上传快递号失败:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("返回的数据签名验证失败");
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(ALIPAYSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(ALIPAYSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(ALIPAYSetting.UNION_MALL_ID, "C"), "支付宝上传快递出错", sb.ToString()); 
                }

            Log("上传快递号结束");
        }
        #endregion

    }
}
