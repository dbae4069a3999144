/*
 * Pulls Tmall exchange disputes for two shops through the TOP API and saves, through UMOrderBLL,
 * each one not already recorded. Download handles both shop ids, and GetAllExchangeDetailList runs
 * nine dispute statuses in a fixed order for each shop. For each status, GetExchangeDetailList
 * gathers every listing page through GetExchangeReceiveList and GetMoreExchangeReceive. It then
 * fetches each dispute's detail with GetExchangeDetail, maps SKUs with GetExchangeSku and saves
 * the row. At every API call, the cfrom string is compared against the two shop ids to choose the
 * session. Listing and detail failures are logged and optionally mailed through ErrSendMail, so
 * the remaining statuses and disputes still run.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using Tiger.Common;
using Top.Api.Request;
using Top.Api.Response;
using UnionMallBll;

namespace UnionMallSync.Taobao
{
    /// <summary>
    /// Shared through Instance. The class keeps no per-run state, so each pull passes the shop id
    /// (cfrom) and the status down as method arguments.
    /// </summary>
    public class TaobaoExchange : Handler, ISyncOrder
    {

        /// <summary>
        /// Backing field for Instance. It stays null until Instance is first read.
        /// </summary>
        private static TaobaoExchange _taobaoexchange;

        /// <summary>
        /// Creates one TaobaoExchange on the first read and returns that same object on every later
        /// read, so all callers share one instance.
        /// </summary>
        public static TaobaoExchange Instance
        {
            get
            {
                if (_taobaoexchange != null)
                {
                    return _taobaoexchange;
                }
                else
                {
                    _taobaoexchange = new TaobaoExchange();
                    return _taobaoexchange;
                }
            }
        }

        public void VerifyOrder(string param)
        {
        }

        public void SaveOrder()
        {
        }

        public void Refund()
        {
        }

        public void Completed(string param)
        {
        }

        public void ClearSendGood()
        {
        }

        public void Cancel()
        {
        }

        public void Cancel(string param)
        {
        }

        public void GotAPayment(string param)
        {
        }

        //测试
        static int testPage = -2;
        /// <summary>
        /// Runs the full pull for the main Taobao shop first, then the MIBERA shop.
        /// GetAllExchangeDetailList catches and logs failures itself, so a failure in the first
        /// shop does not stop the second.
        /// </summary>
        public void Download()
        {
            GetAllExchangeDetailList(TaobaoSetting.UNION_MALL_ID);
            GetAllExchangeDetailList(UnionMallSync.MIBERA.MIBERASetting.UNION_MALL_ID);
        }
        /// <summary>
        /// Runs the status pulls for one shop id, with one try/catch per status. An exception from
        /// the listing, a detail lookup or a save is logged and mailed, and the next status still
        /// runs. The status order is 1, 2, 3, 4, 5, 6, 11, 12, 14. cfrom is passed through
        /// unchanged and decides which shop's session every API call in the chain uses.
        /// </summary>
        public void GetAllExchangeDetailList(string cfrom)
        {
            // Taken before the first status, so the console timing at the end covers all nine
            // pulls, including time spent on failures and mail.
            DateTime beginTime = DateTime.Now;
            ///1：待卖家处理（货物提交申请 等待卖家处理）(状态流转 不经过卖家处理直接流转到买家已经退货 )
            try
            {
                GetExchangeDetailList("1", cfrom);
            }
            catch (Exception ex)
            {
                // The title carries the shop id, the status and the exception message. It is used
                // both for the log line and, inside the HTML body, for the mail.
                string errTitle = "拉换货订单失败 所属商城:" + cfrom + "  换货状态为1\t" + ex.Message;
                Log(errTitle);

                // Mail is sent only when the SendEmailStat app setting is exactly "Y". A missing
                // key reads as null and a lowercase "y" also fails the comparison; in both cases
                // only the log line is written.
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {

                    // The body is a small HTML fragment: a span with </br> separators holding the
                    // error title, an empty 详细参数 label, and the Windows user and machine name of
                    // the process that hit the error.
                    StringBuilder strHtml = new StringBuilder();
                    strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("出错信息:" + errTitle);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("详细参数: ");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作人: " + Environment.UserName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作机号: " + Environment.MachineName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("</span>");

                    // Sender, recipient and CC are always looked up by
                    // TaobaoSetting.UNION_MALL_ID, even when cfrom is the MIBERA shop. The shop
                    // that failed appears only in the message text.
                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());
                }
            }
            // Each following block differs from the first only in the status passed and the number
            // in the error title. A change to the error handling has to be repeated in every
            // block, including the copies inside GetExchangeDetailList.
            try
            {

                ///2：协商中 长时间未处理自动关闭
                GetExchangeDetailList("2", cfrom);
            }
            catch (Exception ex)
            {
                string errTitle = "拉换货订单失败 所属商城:" + cfrom + " 换货状态为2\t" + ex.Message;
                Log(errTitle);

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {

                    StringBuilder strHtml = new StringBuilder();
                    strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("出错信息:" + errTitle);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("详细参数: ");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作人: " + Environment.UserName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作机号: " + Environment.MachineName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());

                }
            }
            try
            {
                ///3：待卖家确认收货(卖家需上门取货,超时后 卖家选择 确认收货 或者 拒绝收货 逻辑上可不处理)
                GetExchangeDetailList("3", cfrom);
            }
            catch (Exception ex)
            {
                string errTitle = "拉换货订单失败 所属商城:" + cfrom + " 换货状态为3\t" + ex.Message;
                Log(errTitle);

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {

                    StringBuilder strHtml = new StringBuilder();
                    strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("出错信息:" + errTitle);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("详细参数: ");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作人: " + Environment.UserName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作机号: " + Environment.MachineName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());
                }
            }
            try
            {
                /// 4：买家已经退货，待卖家确认收货
                GetExchangeDetailList("4", cfrom);
            }
            catch (Exception ex)
            {
                string errTitle = "拉换货订单失败 所属商城:" + cfrom + " 换货状态为4\t" + ex.Message;
                Log(errTitle);

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {

                    StringBuilder strHtml = new StringBuilder();
                    strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("出错信息:" + errTitle);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("详细参数: ");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作人: " + Environment.UserName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作机号: " + Environment.MachineName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());
                }
            }
            try
            {
                ///5：买家取消
                GetExchangeDetailList("5", cfrom);
            }
            catch (Exception ex)
            {
                string errTitle = "拉换货订单失败 所属商城:" + cfrom + " 换货状态为5\t" + ex.Message;
                Log(errTitle);

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {

                    StringBuilder strHtml = new StringBuilder();
                    strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("出错信息:" + errTitle);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("详细参数: ");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作人: " + Environment.UserName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作机号: " + Environment.MachineName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());
                }
            }
            try
            {
                ///6：换货成功（完成)
                GetExchangeDetailList("6", cfrom);
            }
            catch (Exception ex)
            {
                string errTitle = "拉换货订单失败 所属商城:" + cfrom + " 换货状态为6\t" + ex.Message;
                Log(errTitle);

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {

                    StringBuilder strHtml = new StringBuilder();
                    strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("出错信息:" + errTitle);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("详细参数: ");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作人: " + Environment.UserName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作机号: " + Environment.MachineName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());
                }
            }
            // The existence check in GetExchangeDetailList receives the status together with the
            // dispute id. So a dispute listed under this status is checked again with the new
            // status, even if it was seen under an earlier one.
            try
            {
                ///11：待处理(超时未处理触发关闭)
                GetExchangeDetailList("11", cfrom);
            }
            catch (Exception ex)
            {
                string errTitle = "拉换货订单失败 所属商城:" + cfrom + " 换货状态为11\t" + ex.Message;
                Log(errTitle);

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {

                    StringBuilder strHtml = new StringBuilder();
                    strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("出错信息:" + errTitle);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("详细参数: ");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作人: " + Environment.UserName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作机号: " + Environment.MachineName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("</span>");


                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());
                }
            }
            try
            {
                ///12：待平台处理中
                GetExchangeDetailList("12", cfrom);
            }
            catch (Exception ex)
            {
                string errTitle = "拉换货订单失败 所属商城:" + cfrom + " 换货状态为12\t" + ex.Message;
                Log(errTitle);

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {

                    StringBuilder strHtml = new StringBuilder();
                    strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("出错信息:" + errTitle);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("详细参数: ");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作人: " + Environment.UserName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作机号: " + Environment.MachineName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("</span>");


                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());
                }
            }
            try
            {
                ///14：达成协议(换货成功确认收货)
                GetExchangeDetailList("14", cfrom);
            }
            catch (Exception ex)
            {
                string errTitle = "拉换货订单失败 所属商城:" + cfrom + " 换货状态为14\t" + ex.Message;
                Log(errTitle);

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {

                    StringBuilder strHtml = new StringBuilder();
                    strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("出错信息:" + errTitle);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("详细参数: ");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作人: " + Environment.UserName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作机号: " + Environment.MachineName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());
                }
            }

            // Taken after the last status whether or not any status failed. Both times print as an
            // eight-digit year-month-day followed by a 24-hour time.
            DateTime finishTime = DateTime.Now;
            Console.WriteLine("开始时间:" + beginTime.ToString("yyyyMMdd HH:mm:ss"));
            Console.WriteLine("结束时间:" + finishTime.ToString("yyyyMMdd HH:mm:ss"));
        }
        /// <summary>
        /// Pulls one status for one shop: it lists every matching dispute, then fetches the detail
        /// and saves each one not already recorded. A null listing is reported and ends the call
        /// before any dispute is touched. The existence check and detail lookup are guarded per
        /// dispute, so a failure there is reported and the loop moves on. Exceptions thrown while
        /// building or saving a row are not caught here. They end the remaining disputes of this
        /// status and reach the per-status catch in GetAllExchangeDetailList.
        /// </summary>
        public void GetExchangeDetailList(string status, string cfrom)
        {

            Console.WriteLine("GetWaitAgreeExchangeDetailList-status==" + status);
            Log("TaobaoExchange 拉换货订单开始 所属商城:" + cfrom + " 换货状态为:" + status);
            // The list is null when any listing page failed, not only the first, so a partial
            // listing is never processed. An empty list means the listing succeeded but nothing
            // matched.
            List<TmallExchangeReceiveGetResponse.ExchangeDomain> exchangeDomains = GetExchangeReceiveList(status, cfrom);
            if (exchangeDomains == null)
            {
                // No exception message is available on this path, so the title names only the shop
                // and the status. If the page request threw, GetMoreExchangeReceive has already
                // logged the exception.
                string errTitle = "拉换货订单失败 所属商城:" + cfrom + " 换货状态为" + status;
                Log(errTitle);

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {

                    StringBuilder strHtml = new StringBuilder();
                    strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("出错信息:" + errTitle);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("详细参数: ");
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作人: " + Environment.UserName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("操作机号: " + Environment.MachineName);
                    strHtml.AppendLine("</br>");
                    strHtml.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                        "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());
                }
                return;
            }
            // The count includes disputes that will be skipped as already recorded, because that
            // check runs inside the loop.
            Log("拉换货订单的 所属商城:" + cfrom + "  换货状态:" + status + "    换货订单数量:" + exchangeDomains.Count);

            foreach (TmallExchangeReceiveGetResponse.ExchangeDomain e in exchangeDomains)
            {
                // Declared outside the try so the branch chain after the catch can read it. Every
                // path out of the try that reaches that chain has assigned it.
                TmallExchangeGetResponse _response;

                try
                {
                    // When the check reports an existing entry, the dispute is skipped without any
                    // API call. An exception from the check itself lands in the catch below, the
                    // same as a detail failure.
                    if (UMOrderBLL.Instance.IsExistTaobaoExhangeOrderDetail(status, e.DisputeId))
                    {
                        continue;
                    }
                    // GetExchangeDetail does not catch its own exceptions, so SDK or network
                    // errors arrive in the catch below. For a cfrom matching neither shop it
                    // returns null, which the null branch reports.
                    _response = GetExchangeDetail(e.DisputeId, cfrom);
                }
                catch (Exception ex)
                {
                    // The dispute id is included so a single failed dispute can be traced. The
                    // continue then moves on to the next dispute.
                    string errTitle = "拉换货订单 所属商城:" + cfrom + "  换货状态:" + status + "\t" + "换货编号:" + e.DisputeId + "\t" + "拉取详情失败 " + ex.Message;
                    Log(errTitle);

                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {

                        StringBuilder strHtml = new StringBuilder();
                        strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("出错信息:" + errTitle);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("详细参数: ");
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("操作人: " + Environment.UserName);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("操作机号: " + Environment.MachineName);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("</span>");

                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                            "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());
                    }

                    continue;
                }
                // The branches are tested in order: no response, an SDK-level error, a successful
                // result, a missing result, then an unsuccessful result. Since the earlier tests
                // have already failed, the last branch is reached only when Result exists and
                // Success is false.
                if (_response == null)
                {
                    string errTitle = "拉换货订单" + "  所属商城:" + cfrom + "  换货状态:" + status + "\t" + "换货编号:" + e.DisputeId + "\t" + "拉取详情失败 请求响应为空";
                    Log(errTitle);

                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {

                        StringBuilder strHtml = new StringBuilder();
                        strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("出错信息:" + errTitle);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("详细参数: ");
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("操作人: " + Environment.UserName);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("操作机号: " + Environment.MachineName);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                            "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());
                    }
                }
                else if (_response.IsError)
                {
                    // ErrMsg from the response is appended, so the log and mail show the API's own
                    // error text for this dispute.
                    string errTitle = "拉换货订单" + "   所属商城:" + cfrom + "  换货状态:" + status + "\t" + "换货编号:" + e.DisputeId + "\t" + "拉取详情失败 " + _response.ErrMsg;
                    Log(errTitle);

                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {

                        StringBuilder strHtml = new StringBuilder();
                        strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("出错信息:" + errTitle);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("详细参数: ");
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("操作人: " + Environment.UserName);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("操作机号: " + Environment.MachineName);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                            "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());
                    }
                }
                else if (_response.Result != null && _response.Result.Success)
                {
                    // Only this branch writes to the database; every other branch only logs and
                    // optionally mails.
                    TmallExchangeGetResponse.ExchangeDomain domain = _response.Result.Exchange;

                    #region 新增到数据库BEGIN
                    string alipay_no = domain.AlipayNo.ToString();
                    // Finds the stored parent order for this shop and payment number. The result
                    // is passed as the first argument of SaveTaobaoExchangeOrder.
                    string tbbill = UMOrderBLL.Instance.GetTaobaoExchangeParentOrder(cfrom, alipay_no);
                    long num = domain.Num;
                    string brough_sku = domain.BoughtSku;
                    string exchange_sku = domain.ExchangeSku;
                    string tiger_sku = "";
                    string exchange_talmenex_sku = "";

                    // Both the bought SKU and the exchange SKU must be non-empty. Otherwise
                    // nothing is saved for this dispute and nothing is logged.
                    if (!string.IsNullOrEmpty(brough_sku) && !string.IsNullOrEmpty(exchange_sku))
                    {
                        // Maps both Taobao SKUs to internal SKUs through the same lookup. The
                        // results come back through the ref parameters: tiger_sku for the bought
                        // item and exchange_talmenex_sku for the exchange item.
                        GetExchangeSku(cfrom, brough_sku, exchange_sku, ref tiger_sku, ref exchange_talmenex_sku);

                        
                        // -1 marks a price that was missing or could not be parsed. For example,
                        // an empty value keeps -1; "abc" throws inside Convert and is caught,
                        // giving -1; "12.50" becomes 12.5 under a culture that uses a dot as the
                        // decimal separator.
                        double price = -1;
                        if (!string.IsNullOrEmpty(domain.Price))
                        {
                            try
                            {
                                price = Convert.ToDouble(domain.Price);
                            }
                            catch (Exception)
                            {
                                price = -1;
                            }
                        }

                        // The three timestamps follow one rule: the converted value when Convert
                        // succeeds, otherwise the fixed fallback built here. Only FormatException
                        // is caught. Any other exception from a conversion leaves the loop and
                        // ends this status.
                        DateTime created = new DateTime(1980, 1, 1);
                        try
                        {
                            created = Convert.ToDateTime(domain.Created);
                        }
                        catch (FormatException)
                        {
                            created = new DateTime(1980, 1, 1);
                        }
                        DateTime modified = new DateTime(1980, 1, 1);
                        try
                        {
                            modified = Convert.ToDateTime(domain.Modified);
                        }
                        catch (FormatException)
                        {
                            modified = new DateTime(1980, 1, 1);
                        }
                        DateTime timeOut = new DateTime(1980, 1, 1);
                        try
                        {
                            timeOut = Convert.ToDateTime(domain.TimeOut);
                        }
                        catch (FormatException)
                        {
                            timeOut = new DateTime(1980, 1, 1);
                        }

                        // tid and alipay_no both come from AlipayNo, so the parent-order lookup
                        // and the saved row use the same payment number.
                        string tid = domain.AlipayNo.ToString();

                        string oid = domain.BizOrderId.ToString();
                        // The saved row carries this dispute id together with the status, the same
                        // two values the existence check at the top of the loop receives. That
                        // check, however, reads the id from the listing entry.
                        string refundId = domain.DisputeId.ToString();
                        string buyer_logistic_no = domain.BuyerLogisticNo;
                        // exchange_LogNo carries BuyerLogisticName, while buyer_logistic_no
                        // carries BuyerLogisticNo.
                        string exchange_LogNo = domain.BuyerLogisticName;
                        // Saves one row holding the mapped internal SKUs next to the original
                        // Taobao SKUs, the status and the shop id. An exception here is not caught
                        // in this method.
                        UMOrderBLL.Instance.SaveTaobaoExchangeOrder(tbbill, tiger_sku, num, price, created, modified, timeOut, tid, oid, refundId, exchange_talmenex_sku, status, brough_sku, exchange_sku, buyer_logistic_no, exchange_LogNo, cfrom);
                    }


                    #endregion

                }
                else if (_response.Result == null)
                {
                    // Reached when the call succeeded at the SDK level but returned no Result
                    // object.
                    string errTitle = "拉换货订单" + "  所属商城:" + cfrom + "   换货状态:" + status + "\t" + "换货编号:" + e.DisputeId + "\t" + "拉取详情失败 " + "response.Result = null";
                    Log(errTitle);

                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {

                        StringBuilder strHtml = new StringBuilder();
                        strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("出错信息:" + errTitle);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("详细参数: ");
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("操作人: " + Environment.UserName);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("操作机号: " + Environment.MachineName);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("</span>");

                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                            "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());
                    }
                }
                else if (!_response.Result.Success)
                {
                    string errTitle = "拉换货订单" + "  所属商城:" + cfrom + " 换货状态:" + status + "\t" + "换货编号:" + e.DisputeId + "\t" + "拉取详情失败 " + _response.Result.Message;
                    Log(errTitle);

                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {

                        StringBuilder strHtml = new StringBuilder();
                        strHtml.AppendLine("<span>淘宝 调用GetExchangeDetailList方法时出错:");
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("出错信息:" + errTitle);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("详细参数: ");
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("操作人: " + Environment.UserName);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("操作机号: " + Environment.MachineName);
                        strHtml.AppendLine("</br>");
                        strHtml.AppendLine("</span>");

                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                            "淘宝 调用GetExchangeDetailList方法时出错", strHtml.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Collects all pages for one status. If page 1 fails (null or IsError), the method returns
        /// null at once. Later pages are requested while the previous page reports HasNext. A
        /// failure on a later page also makes the whole result null, discarding what was gathered.
        /// Example: with three pages of 15 where page 2 errors, the result is null, not the 15
        /// entries from page 1. A page whose Results is null adds nothing, but paging still follows
        /// its HasNext.
        /// </summary>
        public List<TmallExchangeReceiveGetResponse.ExchangeDomain> GetExchangeReceiveList(string disputeStatusArray, string cfrom)
        {
            // Page numbers start at 1 and rise by one for each page that reports HasNext.
            long pageNo = 1;
            List<TmallExchangeReceiveGetResponse.ExchangeDomain> exchangeDomains = new List<TmallExchangeReceiveGetResponse.ExchangeDomain>();
            TmallExchangeReceiveGetResponse response = null;


            response = GetMoreExchangeReceive(pageNo, disputeStatusArray, cfrom);
            if (response == null)
            {
                exchangeDomains = null;
                return exchangeDomains;
            }
            if (response.IsError)
            {
                exchangeDomains = null;
                return exchangeDomains;
            }
            if (response.Results != null)
            {
                exchangeDomains.AddRange(response.Results);
            }

            while (response.HasNext)
            {
                pageNo++;
                response = GetMoreExchangeReceive(pageNo, disputeStatusArray, cfrom);
                if (response == null)
                {
                    exchangeDomains = null;
                    break;
                }
                if (response.IsError)
                {
                    response = null;
                    exchangeDomains = null;
                    break;
                }
                if (response.Results != null)
                {
                    exchangeDomains.AddRange(response.Results);

                }

                // With testPage at -2 this cap never applies, and paging runs until HasNext is
                // false. With a positive N, the check follows the increment and fetch. Example: N
                // = 2 fetches pages 1 and 2, then page 3; 3 > 2 then breaks, so pages 1 to 3 are
                // kept.
                if (testPage > 0 && (pageNo > testPage))
                {
                    break;
                }

            }

            return exchangeDomains;
        }
        /// <summary>
        /// 分页获取一个状态的换货订单
        /// </summary>
        /// <param name="pageNo"></param>
        /// <param name="disputeStatusArray"></param>
        /// <param name="cfrom"></param>
        /// <param name="startCreatedTime"></param>
        /// <returns></returns>
        public TmallExchangeReceiveGetResponse GetMoreExchangeReceive(long pageNo, string disputeStatusArray, string cfrom, int startCreatedTime = -30)
        {
            // The listing asks only for bizorder_id and dispute_id. The rest of each dispute is
            // fetched later by GetExchangeDetail.
            TmallExchangeReceiveGetRequest _request = new TmallExchangeReceiveGetRequest();
            _request.Fields = "bizorder_id,dispute_id";
            // The start is midnight today moved by startCreatedTime days. With the default -30,
            // only disputes created since the start of the day thirty days back are listed; older
            // disputes never appear.
            _request.StartCreatedTime = DateTime.Today.AddDays(startCreatedTime);
            // With 15 per page, a status with 40 disputes takes pages 1 to 3, and page 3 holds the
            // last 10.
            _request.PageSize = 15;
            _request.PageNo = pageNo;
            Console.WriteLine("页数:" + pageNo);
            _request.DisputeStatusArray = disputeStatusArray;

            // When cfrom matches neither shop, the freshly created empty response is returned
            // rather than null. When the call throws, the exception is logged and null is
            // returned, so the caller treats the listing as failed.
            TmallExchangeReceiveGetResponse response = new TmallExchangeReceiveGetResponse();
            try
            {
                if (cfrom == TaobaoSetting.UNION_MALL_ID)
                {
                    // Both shops use the same TopClient. Only the session differs, looked up by
                    // shop id through TaobaoSetting.GetSessoinBySQL.
                    response = TaobaoAPI.Instance.TopClient.Execute(_request, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                }
                else if (cfrom == UnionMallSync.MIBERA.MIBERASetting.UNION_MALL_ID)
                {
                    response = TaobaoAPI.Instance.TopClient.Execute(_request, TaobaoSetting.GetSessoinBySQL(UnionMallSync.MIBERA.MIBERASetting.UNION_MALL_ID));
                }
                
            }
            catch (Exception ex)
            {
                // The log line names the shop, the status and the page, so a failed page can be
                // located. The caller only receives null.
                Log("TaobaoExchange 拉换货列表失败 所属商城:" + cfrom + " 换货状态为:" + disputeStatusArray + " 页数:" + pageNo + "\t" + ex.Message);
                response = null;
            }
            return response;
        }
        /// <summary>
        /// 获取换货订单详情
        /// </summary>
        public TmallExchangeGetResponse GetExchangeDetail(long disputeId, string cfrom)
        {
            // Unlike the listing request, this one names the detail fields the saving step reads,
            // such as alipay_no, bought_sku, exchange_sku and time_out.
            TmallExchangeGetRequest request = new TmallExchangeGetRequest();
            request.DisputeId = disputeId;
            request.Fields = "dispute_id, bizorder_id, num, status, created, modified, reason, alipay_no, buyer_logistic_no, seller_logistic_no, bought_sku, exchange_sku, time_out, buyer_logistic_name, seller_logistic_name";
            TmallExchangeGetResponse response = null;


            // There is no try here: an exception from Execute or from the session lookup goes to
            // the caller. A cfrom matching neither shop leaves response null.
            if (cfrom == TaobaoSetting.UNION_MALL_ID)
            {
                response = TaobaoAPI.Instance.TopClient.Execute(request, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
            }
            else if (cfrom == UnionMallSync.MIBERA.MIBERASetting.UNION_MALL_ID)
            {
                response = TaobaoAPI.Instance.TopClient.Execute(request, TaobaoSetting.GetSessoinBySQL(UnionMallSync.MIBERA.MIBERASetting.UNION_MALL_ID));
            }
            return response;
        }
        /// <summary>
        /// Sends the error mail through SystemFunction.SendMail and swallows any exception, so a
        /// mail failure never interrupts the pull. Nothing is logged when sending fails. The method
        /// is static, so it can be called without the instance.
        /// </summary>
        public static void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
        {
            try
            {
                Tiger.Common.SystemFunction.SendMail(from, to, CC,
                                          errTitle,
                                          errMsg);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks up both SKUs for the given shop through GetTigerSkuByTaobaoBrountSku. The results
        /// are written back through the ref parameters, replacing whatever values the caller held.
        /// </summary>
        public void GetExchangeSku(string cfrom, string brountSku, string exchangeSku, ref string ukgsku, ref string exsku)
        {
            ukgsku = UMOrderBLL.Instance.GetTigerSkuByTaobaoBrountSku(cfrom, brountSku);
            // The exchange SKU goes through the same lookup as the bought SKU, so both are mapped
            // by the same rules for this shop.
            exsku = UMOrderBLL.Instance.GetTigerSkuByTaobaoBrountSku(cfrom, exchangeSku);
        }
        /// <summary>
        /// Console helper that asks the TOP API for recommended logistics companies, with order
        /// mode "all", under the main shop's session. It prints the id, code and name of each
        /// company.
        /// </summary>
        public void testExpress()
        {
            LogisticsCompaniesGetRequest req = new LogisticsCompaniesGetRequest();
            req.Fields = "id,code,name,reg_mail_no";
            req.IsRecommended = true;
            req.OrderMode = "all";
            LogisticsCompaniesGetResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
            foreach (Top.Api.Domain.LogisticsCompany lc in rsp.LogisticsCompanies)
            {
                Console.WriteLine(lc.Id + "  " + lc.Code + "  " + lc.Name + "  ");
            }

        }
    }
}
