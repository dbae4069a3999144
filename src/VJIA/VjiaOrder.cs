/*
 * Imports VJIA sales exports (CSV, or .xls files holding an HTML table) and turns each row into
 * Order and OrderItem objects, grouped by date plus platform order id. New orders go to
 * OrderController, which saves them with their sales transactions. Download and Modify both start
 * from GetOrderListVjia, which also writes each well-formed row to a sales table through
 * SaveValueToDb. Other entry points load mall inventory, daily sales totals, month-end adjustments
 * from stored procedures, and replenishment requests from a web service. Files that have been read
 * are renamed with a "(已完成)" prefix so later runs skip them, and the fields findDealCode, itemskun
 * and isSale pass arguments to the Find predicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using UnionMallSync.VJIA;
using UnionMallBll;
using System.IO;
using System.Xml;
using Tiger.EShop.BusinessLogic;
using UnionMallEntity;
using System.Text.RegularExpressions;
using Tiger.Common;
using Tiger.EShop.Entity;
using UnionMallSync.Properties;
using VJBLL;
using UnionMallSync.VjiaGetOrder;
using UnionMallSync.VjiaStockOrder;

namespace UnionMallSync.VJIA
{
    /// <summary>
    /// Implements ISyncOrder for VJIA. Download, Modify and GetInvy each reload fileDirectory from
    /// application settings before reading files, so the public methods do not depend on each
    /// other's state apart from saleDataList and the Find helper fields.
    /// </summary>
    public class VJIAOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// This is only a default path. Modify, Download and GetInvy overwrite it from Settings
        /// before use, and Download switches it to the VJIASale folder before calling SaveSales.
        /// </summary>
        string fileDirectory = @"C:\VJIASales";
        /// <summary>
        /// Code page 936 is the encoding that Encoding.GetEncoding("GB2312") returns elsewhere in
        /// this class. This field is used only to read .xls inventory files.
        /// </summary>
        System.Text.Encoding _enc = System.Text.Encoding.GetEncoding(936);
        /// <summary>
        /// Captures the content of each &lt;tr&gt; row. Without RegexOptions.Singleline the dot
        /// does not match a newline, so a row is found only when everything after its leading
        /// whitespace up to &lt;/tr&gt; sits on one line. Rows spread over several lines are
        /// skipped without notice.
        /// </summary>
        Regex trPattern = new Regex("<tr>\\s*(.*?)</tr>");
        /// <summary>
        /// Has thirty lazy &lt;td&gt; captures. SaveInvy tries it last, for rows that match neither
        /// the 18-cell nor the 25-cell form exactly, and reads groups 1, 2, 7, 8, 10, 11, 13, 14
        /// and 30.
        /// </summary>
        Regex invyPattern30 = new Regex("<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>");
        /// <summary>
        /// Has twenty-five &lt;td&gt; captures and the same text as filePattern. SaveInvy accepts
        /// it only when the match covers the whole row, and then reads groups 1, 2, 7, 8, 10, 11,
        /// 13, 14 and 24.
        /// </summary>
        Regex invyPattern = new Regex("<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>");
        /// <summary>
        /// Has eighteen &lt;td&gt; captures and is the first form SaveInvy tries. A row is taken
        /// only when the match equals the row's whole content, so longer rows fall through to the
        /// 25-cell and 30-cell patterns.
        /// </summary>
        Regex invyPattern18 = new Regex("<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>");
        /// <summary>
        /// Has twenty-five &lt;td&gt; captures for .xls order rows. GetOrderListVjia copies groups
        /// 1 to 24 into a 24-slot array laid out like a split CSV line, so group 25 is matched but
        /// never read.
        /// </summary>
        Regex filePattern = new Regex("<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>"
            + "\\s*<td.*?>(.*?)</td>\\s*<td.*?>(.*?)</td>");

        /// <summary>
        /// Connection string for the direct stored-procedure calls made by GetStyleTable and
        /// SaveValueToDb.
        /// </summary>
        string tiger13eshopconn = Tools.tiger13eshopconn;
        /// <summary>
        /// Holds the date-plus-invoice keys that SaveValueToDb has written in the current file. The
        /// first row of each key gets CRCTD "Y" and later rows get "N". Each CSV reader in the
        /// class clears the list at its header line, so the flag restarts per CSV file, but .xls
        /// order import never clears it.
        /// </summary>
        List<string> saleDataList = new List<string>();

        /// <summary>
        /// 更改的订单单独处理
        /// </summary>
        public void Modify()
        {
            // Reads the order folder from settings and clears OrderManager's order cache before
            // any GetGenedOrderID lookup. It then parses and sorts with CompareOrder in the same
            // way Download does.
            fileDirectory = Properties.Settings.Default.VJIAFile;

            OrderManager.Instance.RemoveAllOrderCache();
            List<Order> list = GetOrderListVjia(fileDirectory);
            CompareOrder c = new CompareOrder();
            list.Sort(c);
            foreach (Order order in list)
            {
                // Only orders with no parse error, at least one item and a non-zero total are
                // reconciled. Rejected orders are dropped here without logging, whereas Download
                // logs and mails them.
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0 && order.totalCash != decimal.Zero)
                {
                    // If a generated id already exists for the deal code, the order goes to the
                    // reconcile path. An empty result means the deal was never imported, so it is
                    // created exactly as Download would, including the ADJUT property when
                    // AdjustDeadEndOrder returns true.
                    string id = OrderManager.Instance.GetGenedOrderID("VJIA", order.deal_code);
                    #region 原始订单不存在，生成原始订单
                    if (string.IsNullOrEmpty(id))
                    {
                        //找不到原始订单
                        id = OrderManager.Instance.GenNewUnionMallOrderID();
                        if (MyController.AdjustDeadEndOrder(order))
                            OrderManager.Instance.SaveOrderPropertye(id, "ADJUT", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));

                        //新订单号生成订单
                        MyController.SaveOrder(order, id, "VJIA");

                        //新订单冲减销售
                        MyController.SaveSaleTransection(order, id);
                    }
                    #endregion

                    #region 原始订单存在，生成冲减数据
                    else
                    {
                        #region 数量不同也不删除订单;数量相同但是金额不同全部退款后另起一单
                        // The original sale is found through the invoice number stored as the
                        // order's INVOC property. That value must be integer text; otherwise
                        // int.Parse throws, and since Modify has no try, the remaining orders are
                        // not processed.
                        int crid = int.Parse(OrderManager.Instance.GetDTOrderProperty(id).FindByOrderIDKey(id, "INVOC").Value.Trim());
                        string crid3 = "999";
                        string shop = "CID01";
                        OrderDS.OrderHeaderDataTable ohdt = OrderManager.Instance.GetDTOrderHeader(id);
                        OrderDS.BillDataTable bitd = OrderManager.Instance.GetDTBillWithOutMergeOrder(id);
                        // If the original bill total and the reparsed total differ by more than 1
                        // in either direction, the order is voided and reissued. Example: a bill
                        // of 100.00 against a new total of 101.50 gives −1.50, which is below −1,
                        // so the order is reissued. A new total of 100.80 gives −0.80, so only
                        // promotions are rechecked.
                        if (bitd[0].BillTotalAmount - order.totalCash > 1 || bitd[0].BillTotalAmount - order.totalCash < -1)
                        {
                            // The old order is first set to status X, and its sale is cancelled
                            // for the pay date, shop CID01, crid "999" and the stored invoice
                            // number. After that a new id is generated, and the order and its sale
                            // are saved under that id.
                            OrderManager.Instance.UpdateOrderStatus("GIO", "CN", id, "X");//将原订单状态改变成X
                            SalesTransactionLogicManager.Instance.CancelSale(DateTime.Parse(order.pay_time).Date, shop, crid3, crid);

                            id = OrderManager.Instance.GenNewUnionMallOrderID();
                            //新订单号生成订单
                            MyController.SaveOrder(order, id, "VJIA");
                            //新订单冲减销售
                            MyController.SaveSaleTransection(order, id);
                            // The continue statement skips the CHECK property at the end of the
                            // loop, so a reissued order gets no CHECK mark in this pass.
                            continue;
                        }

                        // The original sale is loaded by create date, while the cancellation above
                        // uses the pay date. Parsed orders set both from the same row field, so
                        // the two dates agree for imported rows.
                        SalesTransactionDS orisaleds = SalesTransactionLogicManager.Instance.GetDSBySalesTransactionIdentity(DateTime.Parse(order.create_time).Date, "CID01", "999", crid);
                        foreach (OrderItem oi in order.item_list)
                        {
                            string skun = oi.skun;
                            // An item with a count below zero is a return (R); any other item is a
                            // sale (S). The detail row is matched on this direction and on the
                            // normalized skun, and only the first matching row is compared.
                            string sor = (oi.item_Count < 0 ? "R" : "S");
                            SalesTransactionDS.SalesTransactionDetailsRow[] soridrs = (SalesTransactionDS.SalesTransactionDetailsRow[])
                                orisaleds.SalesTransactionDetails.Select(
                                string.Format("SaleOrReturn = '{0}' and ProductID = '{1}'", sor, skun));
                            if (soridrs.Length > 0)
                            {
                                string prom = string.Empty;
                                // The switch is on the decimal's text, which keeps its scale. A
                                // commission field of "72.000%" gives 100 − 72.000 = 28.000, which
                                // clears the promotion. The default "72%" gives 28, which falls to
                                // the default branch and generates a promotion. GenPromotion
                                // receives the first 11 characters of the skun, so a shorter skun
                                // throws.
                                switch (oi.committion.ToString())
                                {
                                    case "15.000":
                                        prom = SalesTransactionLogicManager.Instance.GenPromotion("CID01", oi.skun.Substring(0, 11), oi.committion);//Vjia
                                        break;
                                    case "28.000":
                                        prom = string.Empty;
                                        break;
                                    default:
                                        prom = SalesTransactionLogicManager.Instance.GenPromotion("CID01", oi.skun.Substring(0, 11), oi.committion);//Vjia
                                        break;
                                }

                                // A detail row whose PromotionID is null is left unchanged.
                                // Otherwise a differing promotion is written onto the row found by
                                // its full key, and the adapter's Update sends every pending
                                // change in SalesTransactionDetails.
                                if (!soridrs[0].IsPromotionIDNull() && soridrs[0].PromotionID.Trim() != prom)
                                {
                                    orisaleds.SalesTransactionDetails.FindByTransactionDateShopCridInvoiceSequence(soridrs[0].TransactionDate, soridrs[0].Shop, soridrs[0].Crid, soridrs[0].Invoice, soridrs[0].Sequence)
                                    .PromotionID = prom;
                                    Tiger.EShop.Entity.SalesTransactionDSTableAdapters.SalesTransactionDetailsTableAdapter stdta = new Tiger.EShop.Entity.SalesTransactionDSTableAdapters.SalesTransactionDetailsTableAdapter();
                                    stdta.Update(orisaleds.SalesTransactionDetails);
                                }
                            }
                        }

                        #endregion
                    }
                    #endregion
                    // Only orders that reach this point, whether newly created or reconciled, get
                    // the CHECK property with its fixed value.
                    OrderManager.Instance.SaveOrderPropertye(id, "CHECK", "20101402");

                }
            }

        }

        /// <summary>
        /// 拉取订单
        /// </summary>
        public void Download()
        {
            // Collects each rejection and any caught exception as HTML lines. The collected text
            // is mailed once at the end if it is not empty.
            string errormsg = string.Empty;
            fileDirectory = Properties.Settings.Default.VJIAFile;

            OrderManager.Instance.RemoveAllOrderCache();
            Log("VJIA拉单程序开始:");
            DateTime startdate = DateTime.Now;
            // GetOrderListVjia runs outside the try below. A parsing exception from a file
            // therefore ends Download before GenCrctdr, any mail, or SaveSales.
            List<Order> list = GetOrderListVjia(fileDirectory);
            CompareOrder c = new CompareOrder();
            list.Sort(c);
            Log("VJIA订单数量:" + list.Count);
            // Holds the distinct pay dates of orders created in this run. Only these dates get
            // GenCrctdr and a completion mail.
            List<DateTime> datelist = new List<DateTime>();

            try
            {
                foreach (Order order in list)
                {
                    // Orders without a parse error and with items continue; among them, orders
                    // with a zero total are skipped without a log line. Orders with an error or no
                    // items are logged and added to the error mail.
                    if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                    {
                        if (order.totalCash != decimal.Zero)
                        {
                            // When Tools.checkDate rejects the create date, the order is not
                            // saved. It is reported with a message saying the date exceeds the
                            // settlement date.
                            if (Tools.Instance.checkDate(DateTime.Parse(order.create_time)))
                            {
                                // SucceedOrderList is reached through the type, so it is shared
                                // across the process and survives between runs. A deal code is
                                // added to it once an earlier import is found, and later passes
                                // then skip the database lookup for that code.
                                if (!OrderController.SucceedOrderList.Contains(order.deal_code))
                                {
                                    string id = OrderManager.Instance.GetGenedOrderID("VJIA", order.deal_code);
                                    if (string.IsNullOrEmpty(id))
                                    {
                                        id = OrderManager.Instance.GenNewUnionMallOrderID();
                                        Log("VJIA拉单开始:" + id + ":" + order.deal_code);
                                        // For each new deal the call order is: allocate an id,
                                        // save the optional ADJUT timestamp, SaveOrder, then
                                        // SaveSaleTransection. The sale is written only after the
                                        // order rows are saved.
                                        if (MyController.AdjustDeadEndOrder(order))
                                            OrderManager.Instance.SaveOrderPropertye(id, "ADJUT", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                                        MyController.SaveOrder(order, id, "VJIA");
                                        Log("VJIA拉单完成:" + id + ":" + order.deal_code);
                                        Log("VJIA拉销售开始:" + id + ":" + order.deal_code);
                                        MyController.SaveSaleTransection(order, id);
                                        Log("VJIA拉销售完成:" + id + ":" + order.deal_code);
                                        // Dates are kept unique, so GenCrctdr and the completion
                                        // mail run once per pay date.
                                        if (!datelist.Contains(DateTime.Parse(order.pay_time).Date))
                                        {
                                            datelist.Add(DateTime.Parse(order.pay_time).Date);
                                        }
                                    }
                                    else
                                        OrderController.SucceedOrderList.Add(order.deal_code);
                                }
                            }
                            else
                            {
                                Log("VJIA拉单错误信息：" + order.deal_code + ":" + order.create_time + "超过结算日期", "F");
                                errormsg += string.Format("VJIA拉单错误信息：{0}:{1}超过结算日期<br>", order.deal_code, order.create_time);
                            }
                        }
                    }
                    else
                    {
                        Log("VJIA拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                        errormsg += string.Format("VJIA拉单错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops processing of the remaining orders. Orders saved before it
                // stay saved, and their dates are still handled in finally.
                string strError = String.Format("Error Message: {0}\\r\\n;Stack:{1};\\r\\nSource:{2}",
                      ex.Message, ex.StackTrace, ex.Source);
                Log("VJIA拉单错误信息：" + strError, "F");
                errormsg += string.Format("VJIA拉单错误信息：{0}<br>", strError);
            }
            finally
            {
                // Runs even after an exception. For each collected date it calls GenCrctdr for
                // shop CID01 and crid "999", then sends a completion mail. A run that touches
                // three days therefore sends three mails, each showing the same total count of
                // parsed orders.
                foreach (DateTime date in datelist)
                {
                    SalesTransactionLogicManager.Instance.GenCrctdr(date, "CID01", "999");

                    #region 发送邮件
                    TimeSpan ts = DateTime.Now - startdate;
                    System.Text.StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>VJIA拉单完成:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("日期:" + date.ToString("yyyy-MM-dd"));
                    sb.AppendLine("</br>");
                    sb.AppendLine("拉单总数：" + list.Count.ToString());
                    sb.AppendLine("</br>");
                    sb.AppendLine(" 耗时:" + ts.Minutes.ToString());
                    sb.AppendLine("</br>");
                    sb.AppendLine(" 开始时间：" + startdate.ToString());
                    sb.AppendLine("</br>");
                    sb.AppendLine(" 结束时间：" + DateTime.Now.ToString());
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    // The three recipient lists are looked up by the role codes F, T and C for
                    // this mall id. Every mail sent by this class uses the same three lookups.
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "F")
                    , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "T")
                    , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "C"), "VJIA拉单完成", sb.ToString());

                    #endregion
                }
            }

            #region 发送出错

            // Exceptions from the error mail or from SaveSales are caught and discarded, so a
            // failing daily-sales import leaves no log entry.
            try
            {
                if (!string.IsNullOrEmpty(errormsg))
                {
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "F")
                    , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "T")
                    , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "C"), "VJIA拉单出错", errormsg);
                }
                Log("VJIA拉单程序结束:");
                // fileDirectory is switched to the daily-sales folder. SaveSales then imports at
                // most one CSV file from it.
                fileDirectory = Properties.Settings.Default.VJIASale;
                SaveSales(fileDirectory);
            }
            catch
            {
            }
            #endregion
        }

        public void GetInvy()
        {
            // Product data is refreshed through VJIAProduct, and the on-sale check runs for this
            // channel, before the stock file is read. Both calls sit outside the try, so their
            // exceptions escape without the error mail.
            VJIAProduct vp = new VJIAProduct();
            vp.GetProductInfo(1);
            UMOnSaleBLL.Instance.CheckOnSaleInvy(VJIASetting.UNION_MALL_ChannelID.ToString());

            Log("VJIA拉中转仓库存开始:");
            try
            {
                // Only SaveInvy is guarded. Its exception is mailed and logged, and the end-of-run
                // log line is written in both cases.
                fileDirectory = Properties.Settings.Default.VjiaInvy;
                SaveInvy(fileDirectory);
            }
            catch (Exception err)
            {
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "F")
                , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "T")
                , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "C"), "VJIA拉单出错", "拉中转仓库存出错:\n" + err.ToString());
                Log("VJIA拉中转仓库存出错:" + err.ToString(), "F");
            }
            Log("VJIA拉中转仓库存结束");
        }

        #region 不实现

        public void Cancel(string orderid)
        {
        }

        #endregion

        #region OrderController


        OrderController myController = null;

        /// <summary>
        /// The controller is created on first use and reused for the life of this instance.
        /// </summary>
        public OrderController MyController
        {
            get
            {
                if (myController == null) myController = new OrderController();
                return myController;
            }
        }

        /// <summary>
        /// findDealCode is the hidden argument of FindOrder. Callers set it immediately before
        /// calling List.Find(FindOrder), because a Predicate receives only the element.
        /// </summary>
        string findDealCode = string.Empty;
        public bool FindOrder(Order order)
        {
            return order.deal_code == findDealCode;
        }

        /// <summary>
        /// itemskun and isSale pass arguments to ItemFinder in the same way. They must be set
        /// before each item_list.Find(ItemFinder).
        /// </summary>
        string itemskun = string.Empty;
        decimal retailPriceNew = decimal.Zero;
        bool isSale = true;

        #endregion


        public List<Order> downloadorder()
        {
            List<Order> oli = new List<Order>();
            return oli;
        }

        /// <summary>
        /// 按款号前8位取得款式
        /// </summary>
        private DataTable GetStyleTable(string styleCode)
        {
            // Runs the es_photojob_getstyle procedure with an 8-character style prefix. Callers
            // take column 0 of the first row as the full style code, and use the prefix plus "001"
            // when no row comes back.
            return DBClient.GetDBData("es_photojob_getstyle @style", new SqlParameter[] { new SqlParameter("@style", styleCode) }, tiger13eshopconn).Tables[0];
        }

        /// <summary>
        /// 得到订单商品信息
        /// </summary>
        private OrderItem GetOrderItem(string skun12, int qty, decimal amount, decimal committion)
        {
            // Normalizes the product code before the lookup. Spaces and the "SZHWZY" marker are
            // removed, a few specific codes are rewritten, and a 10-character code gets "01" in
            // front to make 12 characters.
            skun12 = skun12.Replace(" ", "");
            skun12 = skun12.Replace("SZHWZY", "");
            if (skun12 == "01131023090")
            {
                skun12 = "011310230903";
            }

            if (skun12 == "DEL-01110179672")            
            {                
                skun12 = "011101796727";            
            }            
            if (skun12 == "DEL-01110179673")            
            {                
                skun12 = "011101796730";            
            }

            if (skun12.Length == 10)
            {
                skun12 = "01" + skun12;
            }
            // A negative amount with a positive quantity is a return. The quantity is negated so
            // that price = amount / qty stays positive. Example: amount −50 with qty 2 becomes qty
            // −2 and price 25.
            if (amount < 0 && qty > 0)
                qty = -qty;

            OrderItem oitem = new OrderItem();
            oitem.item_AdjustPrice = decimal.Zero;

            // A 15-character code is used as it is. Otherwise characters 0–7 are looked up as a
            // style and characters 8–11 are appended, so the code must be at least 12 characters
            // long or Substring throws. When no style row is found, the result is prefix + "001" +
            // suffix, which is 15 characters.
            if (skun12.Trim().Length == 15)
            {
                oitem.item_code = skun12.Trim();
            }
            else
            {
                DataTable dt = GetStyleTable(skun12.Substring(0, 8));
                if (dt.Rows.Count > 0)
                    oitem.item_code = dt.Rows[0][0].ToString().Trim() + skun12.Substring(8, 4);
                else
                    oitem.item_code = skun12.Substring(0, 8) + "001" + skun12.Substring(8, 4);
            }
            oitem.item_Count = qty;
            oitem.item_DetailLink = string.Empty;
            oitem.item_name = string.Empty;
            // The unit price is amount / qty rounded to 4 places, using decimal.Round's default
            // banker's rounding. A qty of 0 throws DivideByZeroException; the row parsers skip
            // zero-quantity rows before calling this method.
            oitem.item_RetailPrice = decimal.Round(amount / qty, 4);

            // The skun is built by the same rule with a second style query, so it has the same
            // form as item_code.
            if (skun12.Trim().Length == 15)
            {
                oitem.skun = skun12.Trim();
            }
            else
            {
                DataTable dt = GetStyleTable(skun12.Substring(0, 8));
                if (dt.Rows.Count > 0)
                    oitem.skun = dt.Rows[0][0].ToString().Trim() + skun12.Substring(8, 4);
                else
                    oitem.skun = skun12.Substring(0, 8) + "001" + skun12.Substring(8, 4);
            }
            oitem.committion = committion;


            // discount holds the rounding gap between |price| × |qty| and |amount|. Example:
            // amount 100 and qty 3 give price 33.3333, and 99.9999 − 100 = −0.0001. A negative gap
            // raises the price by 0.0001 to 33.3334, so the discount becomes 100.0002 − 100 =
            // 0.0002 for this positive price.
            if (amount == (oitem.item_RetailPrice * qty))
            {
                oitem.discount = decimal.Zero;
            }
            else
            {
                oitem.discount = Math.Abs(oitem.item_RetailPrice) * Math.Abs(qty) - Math.Abs(amount);
                if (oitem.discount < 0)
                {
                    oitem.item_RetailPrice += 0.0001M;
                    oitem.discount = Math.Abs(oitem.item_RetailPrice) * Math.Abs(qty) - Math.Abs(amount);
                }

            }

            return oitem;
        }

        /// <summary>
        /// Splits a line into two items when the amount does not divide evenly at two decimals: all
        /// units but one at the rounded price, and the last unit carrying the remainder. Example:
        /// amount 100 and qty 3 give 33.33, and 33.33 × 3 = 99.99, so the result is 2 × 33.33 plus
        /// 1 × 33.34 (100 − 66.66). An even split yields a single item. Codes are built as prefix +
        /// "001" + suffix without any style lookup.
        /// </summary>
        private List<OrderItem> GetOrderItems(string skun12, int qty, decimal amount, decimal commission)
        {
            List<OrderItem> list = new List<OrderItem>();
            if (skun12 == "01131023090")
            {
                skun12 = "011310230903";
            }

            if (skun12.Length == 10)
            {
                skun12 = "01" + skun12;
            }
            if (amount < 0 && qty > 0)
                qty = -qty;
            decimal sp = 0.00M;
            sp = decimal.Round(amount / (decimal)qty, 2);
            if (amount != sp * qty)
            {
                int nwidth = 0;
                int pwidth = 0;
                decimal psp = sp;
                decimal psa = 0;
                // The loop only counts. nwidth ends at |qty| − 1 and pwidth ends at 1, and both
                // take the sign of qty.
                for (int i = 1; i <= Math.Abs(qty); i++)
                {
                    if (i == Math.Abs(qty))
                    {
                        if (qty > 0)
                            pwidth++;
                        else
                            pwidth--;
                        psa = amount - sp * nwidth;
                    }
                    else
                    {
                        if (qty > 0)
                            nwidth++;
                        else
                            nwidth--;
                    }
                }
                OrderItem oitem = new OrderItem();

                oitem.item_AdjustPrice = decimal.Zero;
                oitem.item_code = skun12.Substring(0, 8) + "001" + skun12.Substring(8, 4);
                oitem.item_Count = nwidth;
                oitem.item_DetailLink = string.Empty;
                oitem.item_name = string.Empty;
                oitem.item_RetailPrice = psp;
                oitem.skun = skun12.Substring(0, 8) + "001" + skun12.Substring(8, 4);
                oitem.committion = commission;

                list.Add(oitem);

                OrderItem oitem2 = new OrderItem();
                oitem2.item_AdjustPrice = decimal.Zero;
                oitem2.item_code = skun12.Substring(0, 8) + "001" + skun12.Substring(8, 4);
                oitem2.item_Count = pwidth;
                oitem2.item_DetailLink = string.Empty;
                oitem2.item_name = string.Empty;
                oitem2.item_RetailPrice = psa;
                oitem2.skun = skun12.Substring(0, 8) + "001" + skun12.Substring(8, 4);
                oitem2.committion = commission;

                list.Add(oitem2);
            }
            else
            {
                OrderItem oitem = new OrderItem();

                oitem.item_AdjustPrice = decimal.Zero;
                oitem.item_code = skun12.Substring(0, 8) + "001" + skun12.Substring(8, 4);
                oitem.item_Count = qty;
                oitem.item_DetailLink = string.Empty;
                oitem.item_name = string.Empty;
                oitem.item_RetailPrice = decimal.Round(amount / (decimal)qty, 4);
                oitem.skun = skun12.Substring(0, 8) + "001" + skun12.Substring(8, 4);
                oitem.committion = commission;

                list.Add(oitem);
            }

            return list;
        }

        /// <summary>
        /// Builds an item from a skun that is already normalized. Price and discount follow
        /// GetOrderItem's rounding rule but without the sign flip, so amount and qty keep the signs
        /// the month-end caller supplies. A qty of 0 would throw; the caller replaces zero
        /// quantities with ±1 for S and R rows.
        /// </summary>
        private OrderItem GetOrderItemByMonthend(string skun, int qty, decimal amount, decimal committion)
        {
            OrderItem oitem = new OrderItem();
            oitem.item_AdjustPrice = decimal.Zero;
            oitem.item_code = skun;
            oitem.item_DetailLink = string.Empty;
            oitem.item_name = string.Empty;
            oitem.skun = skun;
            oitem.committion = committion;

            oitem.item_Count = qty;
            oitem.item_RetailPrice = decimal.Round(amount / (decimal)qty, 4);
            if (amount == (oitem.item_RetailPrice * qty))
            {
                oitem.discount = decimal.Zero;
            }
            else
            {
                oitem.discount = Math.Abs(oitem.item_RetailPrice) * Math.Abs(qty) - Math.Abs(amount);
                if (oitem.discount < 0)
                {
                    oitem.item_RetailPrice += 0.0001M;
                    oitem.discount = Math.Abs(oitem.item_RetailPrice) * Math.Abs(qty) - Math.Abs(amount);
                }
            }
            return oitem;
        }

        /// <summary>
        /// Writes one 24-field sales row through es_office_saveVjiaSaleDate. All spaces are removed
        /// from every field after the first. Field 0 keeps its space because it holds both date and
        /// time, and it supplies both the transaction date and the full timestamp.
        /// </summary>
        private void SaveValueToDb(string[] line)
        {

            for (int i = 1; i < line.Length; i++)
            {
                line[i] = line[i].Replace(" ", "");
            }
            DateTime Saletransactiondate = DateTime.Parse(line[0]).Date;
            DateTime Timestamp = DateTime.Parse(line[0]);
            string Invoice = line[1];
            string Skun10 = line[3];
            string Skun12 = line[5].Replace("SZHWZY", "");
            // The value is "S" only when field 7 is exactly 销售; any other text becomes "R".
            string SorR = line[7] == "销售" ? "S" : "R";
            decimal OriginalPrice = decimal.Parse(line[8]);
            decimal Price = decimal.Parse(line[9]);
            decimal DiscountPorperation = decimal.Parse(line[10]);
            string DiscountName = line[11];
            decimal DiscountMask = decimal.Parse(line[12]);
            int Qty = int.Parse(line[13]);
            decimal Amount = decimal.Parse(line[14]);
            decimal CommissionRule = decimal.Parse(line[15]);
            // Field 16 must be integer text. Only its sign is kept: "Y" when negative, "N"
            // otherwise.
            string ROGQtyisNegative = int.Parse(line[16]) < 0 ? "Y" : "N";
            string Commission = line[18].Trim();
            // An empty or "0.000%" commission falls back to "72%". CommissionC is 100 minus the
            // first two characters read as an integer: "72%" gives 28, and "15.000%" gives 100 −
            // 15 = 85. A one-digit value such as "5%" throws in Substring.
            if (string.IsNullOrEmpty(Commission) || Commission == "0.000%")
            {
                Commission = "72%";
            }
            decimal CommissionC = 100 - int.Parse(Commission.Replace("%", "").Substring(0, 2));
            string CRCTD = "N";

            // The key joins the date's default string form with the invoice. Only the first row of
            // an invoice on a given day is therefore flagged CRCTD "Y".
            if (!saleDataList.Contains(Saletransactiondate + Invoice))
            {
                CRCTD = "Y";
                saleDataList.Add(Saletransactiondate + Invoice);
            }

            // The position in this array sets the stored procedure's parameter order, @p0 to @p16.
            // Each value is sent as its ToString text, so dates and decimals are formatted with
            // the current culture.
            object[] values = new object[] { Saletransactiondate, Timestamp, Invoice, Skun10, Skun12, SorR, OriginalPrice, Price, DiscountPorperation, DiscountName, DiscountMask, Qty, Amount, CommissionRule, ROGQtyisNegative
                ,CommissionC, CRCTD };
            SqlParameter[] paras = new SqlParameter[values.Length];
            for (int p = 0; p < values.Length; p++)
            {
                paras[p] = new SqlParameter("@p" + p, values[p].ToString());
            }
            DBClient.NonQuery(@"es_office_saveVjiaSaleDate @p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16", paras, tiger13eshopconn);

        }

        /// <summary>
        /// Parses sales exports in location into orders keyed by date and platform order id.
        /// Directory entries are visited in the order GetFileSystemEntries returns, and names
        /// starting with "(已完成)" are skipped. Once one CSV file has been fully read, the loop
        /// stops. .xls files do not trigger that stop, so several of them can be read in one call.
        /// </summary>
        public List<Order> GetOrderListVjia(string location)
        {
            List<Order> oli = new List<Order>();
            string[] fileList = Directory.GetFileSystemEntries(location);
            int ii = 0;
            foreach (string file in fileList)
            {
                if (ii > 0)
                {
                    break;
                }
                if (Path.GetFileName(file).StartsWith("(已完成)"))
                {
                    continue;
                }

                // The extension test takes everything from the first dot in the whole path. A dot
                // in a folder name, or an extra dot in the file name, makes the entry match
                // neither ".csv" nor ".xls", and the entry is ignored.
                int pos = file.IndexOf(".");

                if (pos > 0)
                {
                    if (file.Substring(pos, file.Length - pos) == ".csv")
                    {
                        string truefile = file;
                        if (File.Exists(truefile))
                        {
                            string line, strResult;
                            string[] lineValue;
                            StreamReader ssr = new StreamReader(truefile, Encoding.GetEncoding("GB2312"));
                            int oc = 0;
                            while (ssr.Peek() >= 0)
                            {
                                line = ssr.ReadLine();

                                oc++;
                                // The first line is the header. Reaching it clears saleDataList,
                                // so CRCTD flags restart for this file.
                                if (oc == 1)
                                {
                                    saleDataList.Clear();
                                    continue;
                                }

                                // A line that holds only the U+001A control character is skipped
                                // rather than parsed.
                                if (line == "\u001A")
                                    continue;

                                // All '=' and '"' characters are removed before splitting, so a
                                // cell written as ="0123" becomes 0123. A comma inside a cell
                                // still splits that cell in two.
                                line = line.Replace("=", "");
                                line = line.Replace("\"", "");

                                #region VJIA销售订单表格的解析

                                lineValue = line.Split(',');

                                // A row that does not split into 24 fields is repaired only when
                                // field 6 contains "Goose". In that case fields 6 and then 5 are
                                // deleted, in that order so that index 5 still refers to the
                                // original field 5. Repaired rows skip SaveValueToDb. Any other
                                // field count mails the row, renames the file with the "(数据格式不对)"
                                // marker, and returns the orders parsed so far, which ends the
                                // call.
                                if (lineValue.Length != 24)
                                {
                                    if (lineValue[6].Contains("Goose"))
                                    {
                                        lineValue = DeleteString(lineValue, 6);
                                        lineValue = DeleteString(lineValue, 5);
                                    }
                                    else
                                    {
                                        strResult = string.Empty;
                                        foreach (string s in lineValue)
                                        {
                                            strResult += s + " ";
                                        }
                                        StringBuilder sb = new StringBuilder();
                                        sb.AppendLine("<span>VJIA拉单出错:数据格式不对");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("详细内容:" + strResult);
                                        sb.AppendLine("</br>");
                                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "F")
                                        , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "T")
                                        , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "C"), "VJIA拉单出错", sb.ToString());

                                        ssr.Close();
                                        File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)(数据格式不对)" + Path.GetFileName(file));
                                        return oli;
                                    }
                                }
                                else
                                {
                                    // Failures while writing the sales row are ignored, and the
                                    // row is still turned into an order line below.
                                    try
                                    {
                                        SaveValueToDb(lineValue);
                                    }
                                    catch (Exception)
                                    {

                                    }
                                }

                                // Rows with an empty or zero quantity are written to the sales
                                // table above but add nothing to any order.
                                if (string.IsNullOrEmpty(lineValue[13]) || decimal.Parse(lineValue[13]) == decimal.Zero)
                                {
                                    continue;
                                }

                                decimal DiscountMask = decimal.Parse(lineValue[10].Trim());
                                string DiscountName = lineValue[11].Trim();
                                string dt = lineValue[0].Trim();
                                DateTime dtime = DateTime.Parse(dt);
                                string VJIAOrderID = lineValue[1].Trim();
                                // The deal code is the row date as yyyy-MM-dd, a space, and the
                                // platform order id from field 1. Rows of the same order on the
                                // same day therefore merge into one Order.
                                string dci = dtime.ToString("yyyy-MM-dd") + " " + VJIAOrderID;

                                Order order = new Order();
                                // Unlike SaveValueToDb, only an empty commission falls back to
                                // "72%" here, and the whole number is parsed. "72%" gives 100 − 72
                                // = 28, and "0.000%" gives 100.000.
                                string Commission = lineValue[18].Trim();
                                if (string.IsNullOrEmpty(Commission))
                                {
                                    Commission = "72%";
                                }
                                decimal committion = 100 - decimal.Parse(Commission.Replace("%", ""));
                                order.deal_code = dci;
                                order.shop = "CID01";
                                // CSV orders use crid "777", while the .xls branch uses "999".
                                order.crid = "777";
                                order.employee = "demo_user";

                                // A new deal creates an Order with fixed buyer and address values.
                                // Quantities must be integer text within the Int16 range for
                                // Convert.ToInt16; otherwise the exception leaves this method,
                                // because the CSV path has no try around it.
                                if (!oli.Contains(order, new OrderCompare()))
                                {
                                    order.buyer_name = "vjia@shop.example";
                                    order.buyer_uin = "vjia@shop.example";
                                    order.buyerRemark = string.Empty;

                                    order.city = "广州";//结算找不到的时候默认广州
                                    order.create_time = dt;
                                    order.cuponfee = decimal.Zero;
                                    order.dealPayTypeDesc = "货到付款";
                                    order.district = "";
                                    order.freight = decimal.Zero;
                                    order.genOrderError = string.Empty;
                                    OrderItem oitem;
                                    oitem = GetOrderItem(lineValue[5].Replace(" ", "").Trim(), System.Convert.ToInt16(lineValue[13]), decimal.Parse(lineValue[14]), committion);

                                    order.item_list.Add(oitem);
                                    // In both branches totalCash adds the raw amount from field
                                    // 14, whether the row becomes a new item or is merged into an
                                    // existing one.
                                    order.totalCash += decimal.Parse(lineValue[14]);
                                    order.pay_time = dt;
                                    order.province = "广东省";

                                    order.receive_addr = "广东省 广州";
                                    order.receive_mobile = string.Empty;
                                    order.receive_name = "vjia@shop.example";
                                    order.receive_postcode = "000000";
                                    order.receive_tel = "13000000000";
                                    // On CSV orders, alyPayID keeps the platform order id.
                                    order.alyPayID = VJIAOrderID;

                                    oli.Add(order);
                                }
                                else
                                {
                                    // A repeated deal is located with FindOrder after findDealCode
                                    // is set. The new line's skun and direction are then stored in
                                    // itemskun and isSale, so ItemFinder can look for a line with
                                    // the same product and direction.
                                    findDealCode = order.deal_code;
                                    Order order1 = oli.Find(this.FindOrder);

                                    OrderItem oitem;

                                    oitem = GetOrderItem(lineValue[5].Replace(" ", "").Trim(), System.Convert.ToInt16(lineValue[13]), decimal.Parse(lineValue[14]), committion);
                                    itemskun = oitem.skun;
                                    retailPriceNew = oitem.item_RetailPrice;
                                    isSale = oitem.item_Count >= 0;

                                    OrderItem po = order1.item_list.Find(this.ItemFinder);
                                    if (po != null)
                                    {
                                        #region 如果退货相加那么使用正端的价位然后相加
                                        decimal totalcash = decimal.Zero;
                                        // Merging rebuilds the line from the combined cash and
                                        // count, after each part's discount is subtracted. Two
                                        // returns keep their signs: −2 at 50 and −1 at 40 give
                                        // −140 over −3. Otherwise absolute values are added: 2 at
                                        // 50 plus 1 at 40 give 140 over 3, which GetOrderItem
                                        // turns into price 46.6667 with discount 0.0001.
                                        if (po.item_RetailPrice * po.item_Count < 0 && oitem.item_RetailPrice * oitem.item_Count < 0)
                                            totalcash = po.item_RetailPrice * po.item_Count + oitem.item_RetailPrice * oitem.item_Count - oitem.discount - po.discount;
                                        else
                                            totalcash = Math.Abs(po.item_RetailPrice * po.item_Count) + Math.Abs(oitem.item_RetailPrice * oitem.item_Count) - oitem.discount - po.discount;
                                        int qty = 0;
                                        if (po.item_Count < 0 && oitem.item_Count < 0)
                                            qty = po.item_Count + oitem.item_Count;
                                        else
                                            qty = Math.Abs(po.item_Count + oitem.item_Count);

                                        // The merged line keeps the existing line's commission.
                                        // The code is normalized again from the raw field, which
                                        // repeats the style lookup.
                                        OrderItem o = GetOrderItem(lineValue[5].Replace(" ", "").Trim(), qty, totalcash, po.committion);
                                        po.item_RetailPrice = o.item_RetailPrice;
                                        po.item_Count = o.item_Count;
                                        po.discount = o.discount;
                                        #endregion
                                    }
                                    else
                                    {
                                        // No line with this skun and direction exists, so the row
                                        // is added as its own item. A sale and a return of the
                                        // same product stay on separate lines.
                                        order1.item_list.Add(oitem);
                                    }
                                    order1.totalCash += decimal.Parse(lineValue[14]);
                                }

                                #endregion

                            }
                            ssr.Close();
                            File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + Path.GetFileName(file));
                            ii++;
                        }
                    }
                    /////////////////////////////////////////////////////////////////////
                    ////////////////////////////////Excel/////////////////////////////////
                    /////////////////////////////////////////////////////////////////////
                    else if (file.Substring(pos, file.Length - pos) == ".xls")
                    {
                        // .xls exports are read as GB2312 text and parsed as an HTML table, not as
                        // a binary workbook.
                        StreamReader sr = new StreamReader(file, Encoding.GetEncoding("GB2312"));
                        string line = sr.ReadToEnd();
                        sr.Close();
                        if (!string.IsNullOrEmpty(line))
                        {
                            #region 添加转化
                            // blnSaveOK turns false at the first bad row and decides the final
                            // file name. Orders already built from earlier rows stay in the
                            // returned list in both cases.
                            bool blnSaveOK = true;
                            string strResult = string.Empty;
                            Match m = trPattern.Match(line);
                            while (m.Success)
                            {
                                string itemstring = m.Groups[0].Value.Trim();
                                // The pattern runs on the whole <tr> match, tags included. A row
                                // that fails it stops reading the file, and the row text becomes
                                // the detail in the mail.
                                Match m2 = filePattern.Match(m.Groups[0].Value.Trim());
                                if (m2.Success)
                                {
                                    string[] lineValue=new string[24];
                                    try
                                    {
                                        // Each of the first 24 cells fills the array slot that
                                        // matches its CSV position. A cell that still holds '<' or
                                        // '>' ends the copy and leaves the later slots null.
                                        // SaveValueToDb then fails on a null, and the catch below
                                        // marks the file as bad.
                                        for (int i = 0; i < 24; i++)
                                        {
                                            string ms = m2.Groups[i + 1].Value.Trim();
                                            if (!ms.Contains("<")&&!ms.Contains(">"))
                                            {
                                                lineValue[i] = m2.Groups[i + 1].Value.Trim();
                                            }
                                            else
                                            {
                                                foreach (string s in lineValue)
                                                {
                                                    strResult += s + " ";
                                                }
                                                strResult += ms;
                                                blnSaveOK = false;
                                                break; 
                                            }                                            
                                        }

                                        // Here a failed sales-row write is caught by the
                                        // surrounding try and ends the file. In the CSV path the
                                        // same failure is ignored.
                                        SaveValueToDb(lineValue);

                                        // Zero-quantity rows move straight to the next match, so
                                        // the trailing-length check below is skipped for them.
                                        if (string.IsNullOrEmpty(lineValue[13]) || decimal.Parse(lineValue[13]) == decimal.Zero)
                                        {
                                            m = m.NextMatch();
                                            continue;
                                        }

                                        decimal DiscountMask = decimal.Parse(lineValue[10].Trim());
                                        string DiscountName = lineValue[11].Trim();
                                        string dt = lineValue[0].Trim();
                                        DateTime dtime = DateTime.Parse(dt);

                                        // Rows dated on one particular day keep that day in the
                                        // deal code but get a fixed, later create and pay time
                                        // string.
                                        if (dtime.Date == DateTime.Parse("2012-12-31"))
                                        {
                                            dt = "2013-01-01 0:00:00";
                                        }

                                        string VJIAOrderID = lineValue[1].Trim();
                                        string dci = dtime.ToString("yyyy-MM-dd") + " " + VJIAOrderID;

                                        Order order = new Order();
                                        string Commission = lineValue[18].Trim();
                                        if (string.IsNullOrEmpty(Commission))
                                        {
                                            Commission = "72%";
                                        }
                                        decimal committion = 100 - decimal.Parse(Commission.Replace("%", ""));
                                        order.deal_code = dci;
                                        order.shop = "CID01";
                                        // crid is "999" here, and alyPayID below is a fixed string
                                        // instead of the platform order id.
                                        order.crid = "999";
                                        order.employee = "demo_user";

                                        if (!oli.Contains(order, new OrderCompare()))
                                        {
                                            order.buyer_name = "vjia@shop.example";
                                            order.buyer_uin = "vjia@shop.example";
                                            order.buyerRemark = string.Empty;

                                            order.city = "广州";//结算找不到的时候默认广州
                                            order.create_time = dt;
                                            order.cuponfee = decimal.Zero;
                                            order.dealPayTypeDesc = "货到付款";
                                            order.district = "";
                                            order.freight = decimal.Zero;
                                            order.genOrderError = string.Empty;
                                            OrderItem oitem;
                                            oitem = GetOrderItem(lineValue[5].Replace(" ", "").Trim(), System.Convert.ToInt16(lineValue[13]), decimal.Parse(lineValue[14]), committion);

                                            order.item_list.Add(oitem);
                                            order.totalCash += decimal.Parse(lineValue[14]);
                                            order.pay_time = dt;
                                            order.province = "广东省";

                                            order.receive_addr = "广东省 广州";
                                            order.receive_mobile = string.Empty;
                                            order.receive_name = "vjia@shop.example";
                                            order.receive_postcode = "000000";
                                            order.receive_tel = "13000000000";
                                            order.alyPayID = "vjia@shop.example";

                                            oli.Add(order);
                                        }
                                        else
                                        {
                                            findDealCode = order.deal_code;
                                            Order order1 = oli.Find(this.FindOrder);

                                            OrderItem oitem;

                                            oitem = GetOrderItem(lineValue[5].Replace(" ", "").Trim(), System.Convert.ToInt16(lineValue[13]), decimal.Parse(lineValue[14]), committion);
                                            itemskun = oitem.skun;
                                            retailPriceNew = oitem.item_RetailPrice;
                                            isSale = oitem.item_Count >= 0;

                                            OrderItem po = order1.item_list.Find(this.ItemFinder);
                                            if (po != null)
                                            {
                                                #region 如果退货相加那么使用正端的价位然后相加
                                                decimal totalcash = decimal.Zero;
                                                if (po.item_RetailPrice * po.item_Count < 0 && oitem.item_RetailPrice * oitem.item_Count < 0)
                                                    totalcash = po.item_RetailPrice * po.item_Count + oitem.item_RetailPrice * oitem.item_Count - oitem.discount - po.discount;
                                                else
                                                    totalcash = Math.Abs(po.item_RetailPrice * po.item_Count) + Math.Abs(oitem.item_RetailPrice * oitem.item_Count) - oitem.discount - po.discount;
                                                int qty = 0;
                                                if (po.item_Count < 0 && oitem.item_Count < 0)
                                                    qty = po.item_Count + oitem.item_Count;
                                                else
                                                    qty = Math.Abs(po.item_Count + oitem.item_Count);

                                                OrderItem o = GetOrderItem(lineValue[5].Replace(" ", "").Trim(), qty, totalcash, po.committion);
                                                po.item_RetailPrice = o.item_RetailPrice;
                                                po.item_Count = o.item_Count;
                                                po.discount = o.discount;
                                                #endregion
                                            }
                                            else
                                            {
                                                order1.item_list.Add(oitem);
                                            }
                                            order1.totalCash += decimal.Parse(lineValue[14]);
                                        }
                                    }
                                    catch
                                    {
                                        // Any parse or lookup failure in the row appends its cells
                                        // to the mail detail and stops reading the file.
                                        foreach (string s in lineValue)
                                        {
                                            strResult += s + " ";
                                        }
                                        blnSaveOK = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    strResult = itemstring;
                                    blnSaveOK = false;
                                    break;
                                }

                                try
                                {
                                    // After the last row, the text that follows it must be exactly
                                    // 26 characters long; any other length marks the file as bad.
                                    // The offset is found with IndexOf, so if an identical row
                                    // appears earlier, the count is taken from that earlier copy.
                                    m = m.NextMatch();
                                    if (!m.Success)
                                    {
                                        int poso = line.Length - line.IndexOf(itemstring) - itemstring.Length;
                                        if (poso != 26)
                                        {
                                            strResult = itemstring + "</br>NextMatch下一行匹配失败";
                                            blnSaveOK = false;
                                            break;
                                        }
                                    }
                                }
                                catch
                                {
                                    strResult = itemstring + "</br>NextMatch下一行匹配失败";
                                    blnSaveOK = false;
                                    break;
                                }
                            }

                            #endregion

                            // A good file gets the "(已完成)" prefix. A bad file also gets the
                            // format-error marker and triggers a mail. Both are skipped on later
                            // runs, and this branch never increments ii.
                            if (blnSaveOK)
                            {
                                File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + Path.GetFileName(file));
                            }
                            else
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>VJIA拉单出错:数据格式不对");
                                sb.AppendLine("</br>");
                                sb.AppendLine("详细内容:" + strResult);
                                sb.AppendLine("</br>");
                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "F")
                                , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "T")
                                , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "C"), "VJIA拉单出错", sb.ToString());

                                File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)(数据格式不对)" + Path.GetFileName(file));
                            }
                        }
                    }

                }
            }
            return oli;
        }

        /// <summary>
        /// Sends the configured test user name and password in a SOAP header and requests orders
        /// for the supplier id through GetOrderService.
        /// </summary>
        public List<Order> GetOrderListVjia()
        {
            List<Order> oli = new List<Order>();

            string strOrder = string.Empty;
            VjiaGetOrder.MySoapHeader myHeader = new VjiaGetOrder.MySoapHeader();
            myHeader.Uname = VJIASetting.TestName;
            myHeader.Password = VJIASetting.TestPassword;

            string unionid = VJIASetting.TestSupplierId;
            string key = VJIASetting.TestKey;
            string IV = VJIASetting.TestIV;

            VjiaGetOrder.GetOrderService VJIAOrder = new VjiaGetOrder.GetOrderService();
            VJIAOrder.MySoapHeaderValue = myHeader;
            strOrder = VJIAOrder.GetOrder(unionid);

            if (!string.IsNullOrEmpty(strOrder))
            {
                XmlNode root = Tools.Instance.GetXmlRoot(strOrder);
            }

            return oli;
        }

        public List<Order> GetCancelOrderList()
        {
            List<Order> oli = new List<Order>();
            string site = string.Empty;

            return oli;
        }

        #region VJIA一体化库存管理
        /// <summary>
        /// Loads platform stock from location into mall inventory. Each unprocessed directory entry
        /// calls DelMallInvy("VJIA") before its extension is checked, so even an entry that is
        /// neither CSV nor .xls clears the stored stock. The method returns after one file has been
        /// fully imported. On the first bad row it renames the file with the format-error marker
        /// and returns, leaving rows already saved from that file in place.
        /// </summary>
        public void SaveInvy(string location)
        {
            string[] fileList = Directory.GetFileSystemEntries(location);
            int ii = 0;
            foreach (string file in fileList)
            {
                if (ii > 0)
                {
                    return;
                }

                if (Path.GetFileName(file).StartsWith("(已完成)"))
                {
                    continue;
                }
                Log("读取EXCEL开始:" + file);
                UMOrderBLL.Instance.DelMallInvy("VJIA");
                int pos = file.IndexOf(".");

                if (pos > 0)
                {
                    if (file.Substring(pos, file.Length - pos) == ".csv")
                    {
                        string truefile = file;
                        if (File.Exists(truefile))
                        {
                            string line;
                            string[] linevalue;
                            StreamReader sr = new StreamReader(truefile, Encoding.GetEncoding("GB2312"));

                            int o = 0;
                            while (sr.Peek() >= 0)
                            {
                                line = sr.ReadLine();

                                o++;
                                // The header line clears saleDataList, which is shared with the
                                // order import. This method does not otherwise use that list.
                                if (o == 1)
                                {
                                    saleDataList.Clear();
                                    continue;
                                }

                                if (line == "\u001A")
                                    continue;

                                line = line.Replace("=", "");
                                line = line.Replace("\"", "");
                                linevalue = line.Split(',');

                                string skun = string.Empty;
                                if (string.IsNullOrEmpty(linevalue[1]))
                                {
                                    continue;
                                }
                                try
                                {
                                    // Fields 0 and 1 are passed as the first and last keys. Fields
                                    // 6, 8 and 10 are three stock counts whose sum becomes the
                                    // total, with zeros in the unused slots, and field 22 equal to
                                    // 是 gives "Y". Example: counts 4, 0 and 6 store a total of 10.
                                    // Rows with an empty field 1 are skipped before this point.
                                    skun = linevalue[22] == "是" ? "Y" : "N";
                                    UMOrderBLL.Instance.SaveMallInvyVJ("VJIA", linevalue[0]
                                    , int.Parse(linevalue[6]) + int.Parse(linevalue[8]) + int.Parse(linevalue[10])
                                    , int.Parse(linevalue[6]), 0, int.Parse(linevalue[8]), 0, int.Parse(linevalue[10]), 0
                                    , linevalue[1], skun);

                                }
                                catch 
                                {
                                    // When the normal parse fails and field 5 contains the marker
                                    // text, each later index is read two places further on (8, 10,
                                    // 12 and 24). Any other failure closes the reader, marks the
                                    // file as badly formatted and ends the import.
                                    if (linevalue[5].Contains("Goose绘我本色"))
                                    {
                                        skun = linevalue[24] == "是" ? "Y" : "N";
                                        UMOrderBLL.Instance.SaveMallInvyVJ("VJIA", linevalue[0]
                                        , int.Parse(linevalue[8]) + int.Parse(linevalue[10]) + int.Parse(linevalue[12])
                                        , int.Parse(linevalue[8]), 0, int.Parse(linevalue[10]), 0, int.Parse(linevalue[12]), 0
                                        , linevalue[1], skun);
                                    }
                                    else
                                    {
                                        // After this branch the import of this file stops.
                                        sr.Close();
                                        File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)(数据格式不对)" + Path.GetFileName(file));
                                        return;
                                    }
                                }
                            }
                            sr.Close();
                            File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + Path.GetFileName(file));
                            ii++;
                        }
                    }
                    /////////////////////////////////////////////////////////////////////
                    ////////////////////////////////Excel/////////////////////////////////
                    /////////////////////////////////////////////////////////////////////
                    else if (file.Substring(pos, file.Length - pos) == ".xls")
                    {
                        // The .xls export is HTML. The inner text of each row is tried against the
                        // 18-cell pattern, then 25, then 30.
                        StreamReader sr = new StreamReader(file, _enc);
                        string line = sr.ReadToEnd();
                        sr.Close();
                        if (!string.IsNullOrEmpty(line))
                        {
                            #region 添加转化
                            Match m = trPattern.Match(line);

                            while (m.Success)
                            {
                                // A row that does not match 18 cells at all is ignored. An exact
                                // 18-cell row is stored, and a longer row tries an exact 25-cell
                                // match and then 30 cells. So rows of 19 to 24 cells are ignored,
                                // rows of 26 to 29 cells end the file as malformed, and rows over
                                // 30 cells are read from their first 30.
                                Match m2 = invyPattern18.Match(m.Groups[1].Value.Trim());
                                if (m2.Success)
                                {
                                    if (m.Groups[1].Value.Trim() == m2.Groups[0].Value.Trim())
                                    {
                                        try
                                        {
                                            // The header row, whose first cell contains SKU编号, is
                                            // skipped.
                                            if (!m2.Groups[1].Value.Trim().Contains("SKU编号"))
                                            {
                                                // Groups 7, 8, 10, 11, 13 and 14 are six stock
                                                // counts. Each is stored on its own and all six are
                                                // summed for the total, and group 18 equal to 是
                                                // gives "Y". A blank or non-integer cell throws,
                                                // which marks the file as malformed and returns.
                                                int gy = int.Parse(m2.Groups[7].Value.Trim());
                                                int zh = int.Parse(m2.Groups[8].Value.Trim());
                                                int cq = int.Parse(m2.Groups[10].Value.Trim());
                                                int cd = int.Parse(m2.Groups[11].Value.Trim());
                                                int is_widc = int.Parse(m2.Groups[13].Value.Trim());
                                                int sms = int.Parse(m2.Groups[14].Value.Trim());
                                                string ss = m2.Groups[18].Value.Trim() == "是" ? "Y" : "N";
                                                UMOrderBLL.Instance.SaveMallInvyVJ("VJIA", m2.Groups[1].Value.Trim()
                                                , gy + zh + cq + cd + is_widc + sms, gy, zh, cq, cd, is_widc, sms
                                                , m2.Groups[2].Value.Trim(), ss);
                                            }
                                        }
                                        catch
                                        {
                                            // A failure renames the file but keeps the stock rows
                                            // already saved from it. The earlier DelMallInvy call
                                            // has already cleared the previous data.
                                            File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)(数据格式不对)" + Path.GetFileName(file));
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        m2 = invyPattern.Match(m.Groups[1].Value.Trim());
                                        if (m2.Success)
                                        {
                                            if (m.Groups[1].Value.Trim() == m2.Groups[0].Value.Trim())
                                            {
                                                try
                                                {
                                                    if (!m2.Groups[1].Value.Trim().Contains("SKU编号"))
                                                    {
                                                        int glz = int.Parse(m2.Groups[7].Value.Trim());
                                                        int zh = int.Parse(m2.Groups[8].Value.Trim());
                                                        int cq = int.Parse(m2.Groups[10].Value.Trim());
                                                        int cd = int.Parse(m2.Groups[11].Value.Trim());
                                                        int is_wic = int.Parse(m2.Groups[13].Value.Trim());
                                                        int sms = int.Parse(m2.Groups[14].Value.Trim());
                                                        // Uses the same six count cells as the 18-cell form;
                                                        // the flag comes from cell 24.
                                                        string ps = m2.Groups[24].Value.Trim() == "是" ? "Y" : "N";
                                                        UMOrderBLL.Instance.SaveMallInvyVJ("VJIA", m2.Groups[1].Value.Trim()
                                                        , glz + zh + cq + cd + is_wic + sms, glz, zh, cq, cd, is_wic, sms
                                                        , m2.Groups[2].Value.Trim(), ps);
                                                    }
                                                }
                                                catch
                                                {
                                                    File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)(数据格式不对)" + Path.GetFileName(file));
                                                    return;
                                                }
                                            }
                                            else
                                            {
                                                m2 = invyPattern30.Match(m.Groups[1].Value.Trim());
                                                if (m2.Success)
                                                {
                                                    if (!string.IsNullOrEmpty(m2.Groups[0].Value.Trim()))
                                                    {
                                                        try
                                                        {
                                                            if (!m2.Groups[1].Value.Trim().Contains("SKU编号"))
                                                            {
                                                                int fmz = int.Parse(m2.Groups[7].Value.Trim());
                                                                int zh = int.Parse(m2.Groups[8].Value.Trim());
                                                                int cq = int.Parse(m2.Groups[10].Value.Trim());
                                                                int cd = int.Parse(m2.Groups[11].Value.Trim());
                                                                int iswi = int.Parse(m2.Groups[13].Value.Trim());
                                                                int wms = int.Parse(m2.Groups[14].Value.Trim());
                                                                string ss = m2.Groups[30].Value.Trim() == "是" ? "Y" : "N";
                                                                // In the 30-cell form the total adds only cells 7,
                                                                // 10 and 13, while all six counts are still passed
                                                                // individually. The flag comes from cell 30.
                                                                UMOrderBLL.Instance.SaveMallInvyVJ("VJIA", m2.Groups[1].Value.Trim()
                                                                , fmz + cq + iswi, fmz, zh, cq, cd, iswi, wms
                                                                , m2.Groups[2].Value.Trim(), ss);
                                                            }
                                                        }
                                                        catch
                                                        {
                                                            File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)(数据格式不对)" + Path.GetFileName(file));
                                                            return;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)(数据格式不对)" + Path.GetFileName(file));
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }

                                m = m.NextMatch();
                            }
                            #endregion

                            // The file is renamed here once every row has been read.
                            File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + Path.GetFileName(file));

                            // ii++ makes the next loop pass return, so at most one .xls or CSV
                            // file is imported per call.
                            ii++;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 2012-08-28导入Excel格式的库存。
        /// </summary>
        /// <param name="location"></param>
        public void SaveInvyXLS(string location)
        {
            // Imports stock from real Excel workbooks through Tools.ImportFromExcel. The sheet
            // queried is named after the file without ".xls", with "$" appended. ii is never
            // incremented and files are not renamed afterwards, so every .xls file in the folder
            // is read on each call, with DelMallInvy run again before each one.
            string[] fileList = Directory.GetFileSystemEntries(location);
            int ii = 0;
            foreach (string file in fileList)
            {
                if (ii > 0)
                {
                    return;
                }

                if (Path.GetFileName(file).StartsWith("(已完成)"))
                {
                    continue;
                }

                UMOrderBLL.Instance.DelMallInvy("VJIA");
                int pos = file.IndexOf(".");

                if (pos > 0)
                {
                    /////////////////////////////////////////////////////////////////////
                    ////////////////////////////////Excel/////////////////////////////////
                    /////////////////////////////////////////////////////////////////////
                    if (file.Substring(pos, file.Length - pos) == ".xls")
                    {
                        string truefile = file;
                        if (File.Exists(truefile))
                        {
                            FileInfo fi = new FileInfo(truefile);
                            DataTable oe = new DataTable();
                            string strCon = "SELECT * FROM [" + fi.Name.Replace(".xls", "") + "$]";
                            oe = Tools.Instance.ImportFromExcel(file, strCon).Tables[0];
                            foreach (DataRow r in oe.Rows)
                            {
                                string sku = string.Empty;
                                string barcode = string.Empty;
                                string isFromVip = "Y";

                                int oq = 0, gz = 0, aa = 0, ga = 0;

                                // Column names include a trailing space and must match the sheet
                                // headers exactly. An empty or non-integer count throws and ends
                                // the import.
                                sku = r["SKU编号 "].ToString();
                                barcode = r["条形码 "].ToString();
                                oq = int.Parse(r["总库存量 "].ToString());
                                gz = int.Parse(r["上海可订量 "].ToString());
                                aa = int.Parse(r["北京可订量 "].ToString());
                                ga = int.Parse(r["广州可订量 "].ToString());
                                // The argument order is: total, the 北京 column, 0, the 上海 column,
                                // 0, the 广州 column, 0, then the barcode and a fixed "Y".
                                UMOrderBLL.Instance.SaveMallInvyVJ("VJIA", sku, oq, aa, 0, gz, 0, ga, 0, barcode, isFromVip);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 保存销售
        /// </summary>
        /// <param name="location"></param>
        public void SaveSales(string location)
        {
            // Imports at most one daily sales CSV per call. The file is renamed with the "(已完成)"
            // prefix once every row has been read.
            string[] fileList = Directory.GetFileSystemEntries(location);
            int ii = 0;
            foreach (string file in fileList)
            {
                if (ii > 0)
                {
                    return;
                }

                if (Path.GetFileName(file).StartsWith("(已完成)"))
                {
                    continue;
                }

                int pos = file.IndexOf(".");

                if (pos > 0)
                {
                    if (file.Substring(pos, file.Length - pos) == ".csv")
                    {
                        string truefile = file;
                        if (File.Exists(truefile))
                        {
                            string line;
                            string[] linevalue;
                            // The date comes from the eight characters just before the first dot,
                            // read as yyyyMMdd. A path with fewer than eight characters there, or
                            // non-digits, makes Substring or DateTime.Parse throw.
                            string sdate = file.Substring(pos - 8, 8);
                            DateTime pdate = DateTime.Parse(sdate.Substring(0, 4) + "-" + sdate.Substring(4, 2) + "-" + sdate.Substring(6, 2));
                            StreamReader sr = new StreamReader(truefile, Encoding.GetEncoding("GB2312"));
                            int o = 0;
                            while (sr.Peek() >= 0)
                            {
                                line = sr.ReadLine();

                                o++;
                                if (o == 1)
                                {
                                    saleDataList.Clear();
                                    continue;
                                }
                                if (line == "\u001A")
                                    continue;

                                line = line.Replace("=", "");
                                line = line.Replace("\"", "");
                                linevalue = line.Split(',');

                                if (string.IsNullOrEmpty(linevalue[1]))
                                {
                                    continue;
                                }
                                try
                                {
                                    // Field 0 and two integer/decimal pairs from fields 3–6 are
                                    // saved under the file date. If that fails, a row whose field
                                    // 3 contains the marker text is read two places further on
                                    // (fields 5–8). Otherwise the file is marked malformed and the
                                    // call ends.
                                    UMOrderBLL.Instance.SaveSalVJ("VJIA", pdate, linevalue[0]
                                        , int.Parse(linevalue[3]), decimal.Parse(linevalue[4])
                                        , int.Parse(linevalue[5]), decimal.Parse(linevalue[6]));

                                }
                                catch
                                {
                                    if (linevalue[3].Contains("Goose绘我本色T恤"))
                                    {
                                        UMOrderBLL.Instance.SaveSalVJ("VJIA", pdate, linevalue[0]
                                        , int.Parse(linevalue[5]), decimal.Parse(linevalue[6])
                                        , int.Parse(linevalue[7]), decimal.Parse(linevalue[8]));
                                    }
                                    else
                                    {
                                        sr.Close();
                                        File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)(数据格式不对)" + Path.GetFileName(file));
                                        return;
                                    }
                                }
                            }
                            sr.Close();
                            File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + Path.GetFileName(file));
                            ii++;
                        }
                    }

                }
            }

        }

        #region 月结相关

        /// <summary>
        /// 月结相关操作
        /// </summary>
        /// <param name="fdate"></param>
        /// <param name="tdate"></param>
        /// <returns></returns>
        private List<Order> GetOrderByMonthend(DateTime fdate, DateTime tdate, bool monthendReturn)
        {
            List<Order> oli = new List<Order>();
            DataTable dt = new DataTable();
            string connString = Tools.tiger13eshopconn;
            // Chooses the return procedure or the check procedure. The dates are inserted as
            // quoted text in DateTime's current-culture string form, so the procedure must accept
            // that format.
            if (monthendReturn)
                dt = Tiger.Common.DBClient.GetDBData(string.Format("vjiaMonthendReturn '{0}','{1}'", fdate, tdate), connString).Tables[0];
            else
                dt = Tiger.Common.DBClient.GetDBData(string.Format("vjiaMonthendCheck '{0}','{1}'", fdate, tdate), connString).Tables[0];

            if (dt.Rows.Count > 0)
            {
                Order order = new Order();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    #region 合并规则
                    string skun = dt.Rows[i]["skun"].ToString();
                    int qty = 0;
                    decimal amount = decimal.Zero;
                    // Sign rules: with a positive amount, S keeps quantity and amount positive and
                    // R negates both. With a zero or negative amount, S negates both and R keeps
                    // the database values. Example: amount −30, quantity 2 and status S give qty
                    // −2 and amount 30, which GetOrderItemByMonthend prices at −15.
                    if (decimal.Parse(dt.Rows[i]["amount"].ToString()) > decimal.Zero)
                    {
                        qty = dt.Rows[i]["status"].ToString() == "S" ? int.Parse(dt.Rows[i]["quty"].ToString()) : -int.Parse(dt.Rows[i]["quty"].ToString());
                        amount = dt.Rows[i]["status"].ToString() == "S" ? decimal.Parse(dt.Rows[i]["amount"].ToString()) : -decimal.Parse(dt.Rows[i]["amount"].ToString());
                    }
                    else
                    {
                        qty = dt.Rows[i]["status"].ToString() == "S" ? -int.Parse(dt.Rows[i]["quty"].ToString()) : int.Parse(dt.Rows[i]["quty"].ToString());
                        amount = dt.Rows[i]["status"].ToString() == "S" ? -decimal.Parse(dt.Rows[i]["amount"].ToString()) : decimal.Parse(dt.Rows[i]["amount"].ToString());
                    }

                    // For S and R rows, a zero quantity is replaced by ±1. The sign comes from the
                    // amount, or from the status when the amount is also zero, so the item price
                    // does not divide by zero.
                    if (amount > decimal.Zero && qty == 0)
                    {
                        qty = 1;
                    }
                    if (amount < decimal.Zero && qty == 0)
                    {
                        qty = -1;
                    }
                    if (amount == decimal.Zero && qty == 0 && dt.Rows[i]["status"].ToString() == "S")
                    {
                        qty = 1;
                    }
                    if (amount == decimal.Zero && qty == 0 && dt.Rows[i]["status"].ToString() == "R")
                    {
                        qty = -1;
                    }
                    #endregion
                    decimal committion = decimal.Zero;

                    // Each block of 200 rows starts a new Order. Its deal code ends with the index
                    // of the block's first row: "MONTHEND 1" + index gives MONTHEND 10 and
                    // MONTHEND 1200, and the return variant gives MONTHENDRETURN 0 and 200. Later
                    // rows in a block take the merge path when OrderCompare reports the block's
                    // order as already in the list.
                    if (i % 200 == 0)
                    {
                        order = new Order();
                    }

                    if (!oli.Contains(order, new OrderCompare()))
                    {
                        string date = "2012-09-01";
                        if (monthendReturn)
                            order.deal_code = fdate.ToString("yyyy-MM-dd") + " " + tdate.ToString("yyyy-MM-dd") + " CID01 "
                        + "MONTHENDRETURN " + i.ToString();
                        else
                            order.deal_code = fdate.ToString("yyyy-MM-dd") + " " + tdate.ToString("yyyy-MM-dd") + " CID01 "
                        + "MONTHEND 1"+i.ToString();

                        order.shop = "CID01";
                        order.crid = "888";
                        order.employee = "demo_user";
                        order.buyer_name = "vjia@shop.example";
                        order.buyer_uin = "vjia@shop.example";
                        order.buyerRemark = string.Empty;

                        order.city = "广州";//结算找不到的时候默认广州
                        // Every month-end order gets the same fixed create and pay time string, so
                        // its sales are dated to that day. Commission is zero for every month-end
                        // item.
                        order.create_time = date;
                        order.cuponfee = decimal.Zero;
                        order.dealPayTypeDesc = "货到付款";
                        order.district = "";
                        order.freight = decimal.Zero;
                        order.genOrderError = string.Empty;
                        order.item_list = new List<OrderItem>();
                        OrderItem oitem;
                        oitem = GetOrderItemByMonthend(skun, qty, amount, committion);

                        order.item_list.Add(oitem);

                        order.pay_time = date;
                        order.province = "广东省";

                        order.receive_addr = "广东省 广州";
                        order.receive_mobile = string.Empty;
                        order.receive_name = "vjia@shop.example";
                        order.receive_postcode = "000000";
                        order.receive_tel = "13000000000";
                        order.alyPayID = "vjia@shop.example";
                        // totalCash is price × count minus discount, except that the discount is
                        // added back when both qty and amount are negative. Example: qty −2 and
                        // amount −30 give price 15 and a total of −30.
                        if (qty < 0 && amount < decimal.Zero)
                            order.totalCash = oitem.item_RetailPrice * oitem.item_Count + oitem.discount;
                        else
                            order.totalCash = oitem.item_RetailPrice * oitem.item_Count - oitem.discount;

                        oli.Add(order);
                    }
                    else
                    {
                        findDealCode = order.deal_code;
                        Order order1 = oli.Find(this.FindOrder);

                        OrderItem oitem;

                        oitem = GetOrderItemByMonthend(skun, qty, amount, committion);
                        itemskun = oitem.skun;
                        isSale = oitem.item_Count >= 0;

                        OrderItem po = order1.item_list.Find(this.ItemFinder);
                        if (po != null)
                        {
                            // Merging averages the price over the combined absolute count and adds
                            // the counts; the discount stays as first set. Example: 2 at 10 and 3
                            // at 20 give (20 + 60) / 5 = 16 with count 5.
                            po.item_RetailPrice = (Math.Abs(po.item_RetailPrice * po.item_Count) + Math.Abs(oitem.item_RetailPrice * oitem.item_Count)) / (decimal)System.Math.Abs(po.item_Count + oitem.item_Count);
                            po.item_Count += oitem.item_Count;
                        }
                        else
                        {
                            order1.item_list.Add(oitem);
                        }

                        if (qty < 0 && amount < decimal.Zero)
                            order1.totalCash += oitem.item_RetailPrice * oitem.item_Count + oitem.discount;
                        else
                            order1.totalCash += oitem.item_RetailPrice * oitem.item_Count - oitem.discount;

                    }
                }

                return oli;
            }
            else
            {
                oli = new List<Order>();
                return oli;
            }
        }

        public void DownStockOrder()
        {
            // Does nothing during minutes 0–5 and 30–35 of each hour. At other times it fetches
            // replenishment requests from the stock-order service with the configured user name
            // and password.
            int timeMinute = System.DateTime.Now.Minute;
            if (timeMinute == 0 || timeMinute == 1 || timeMinute == 2 || timeMinute == 3 || timeMinute == 4||timeMinute==5 ||
                timeMinute == 30 || timeMinute == 31 || timeMinute == 32 || timeMinute == 33 || timeMinute == 34 || timeMinute == 35)
            {
            }
            else
            {
                string str = string.Empty;
                VjiaStockOrder.Service pv = new VjiaStockOrder.Service();
                try
                {
                    str = pv.GetStockUpAmount(VJIASetting.Username, VJIASetting.Password);
                    // Every '&' is removed before parsing, because a bare '&' is not valid XML.
                    // Escaped entities such as &amp; lose their ampersand as well.
                    str = str.Replace("&", "");
                    if (!string.IsNullOrEmpty(str))
                    {
                        XmlNode root = Tools.Instance.GetXmlRoot(str);

                        XmlNodeList xnl = root.SelectNodes("PurchaseForm");

                        foreach (XmlNode x in xnl)
                        {
                            string PurchaseCode = x.SelectSingleNode("PurchaseCode").InnerText.ToString();

                            int SkuQuality = int.Parse(x.SelectSingleNode("SkuQuality").InnerText.ToString());
                            // PurchaseTime holds a start time and an end time separated by ';'.
                            // Both must parse; otherwise the remaining forms in the batch are
                            // abandoned in the catch below.
                            string[] datestr = x.SelectSingleNode("PurchaseTime").InnerText.Split(';');
                            DateTime startdate = DateTime.Parse(datestr[0]);
                            DateTime enddate = DateTime.Parse(datestr[1]);

                            DataTable od = new DataTable();
                            od.Columns.Add("Sku", typeof(string));
                            od.Columns.Add("Qty", typeof(Int32));
                            DataRow odr = null;
                            // Requests for which CheckStockOrder returns true for the shop and
                            // purchase code are skipped.
                            if (!UMOrderBLL.Instance.CheckStockOrder(VJIASetting.UNION_MALL_SHOP, PurchaseCode))
                            {
                                XmlNodeList xy = x.SelectNodes("PurchaseDetail");
                                int inp = 0;
                                foreach (XmlNode x2 in xy)
                                {

                                    // Barcodes are normalized like order items. Spaces are
                                    // removed, the left 8 characters are looked up as a style and
                                    // the right 4 are appended; when no style is found, the result
                                    // is left 8 + "001" + right 4.
                                    string Sku = x2.SelectSingleNode("BarCode").InnerText.Replace(" ", "");

                                    DataTable dsku = GetStyleTable(SystemFunction.Left(Sku, 8));
                                    if (dsku.Rows.Count > 0)
                                    {
                                        Sku = dsku.Rows[0][0].ToString().Trim() + Tiger.Common.SystemFunction.Right(Sku, 4);
                                    }
                                    else
                                        Sku = Tiger.Common.SystemFunction.Left(Sku, 8) + "001"
                                                    + Tiger.Common.SystemFunction.Right(Sku, 4);


                                    int Qty = int.Parse(x2.SelectSingleNode("Amount").InnerText);
                                    odr = od.NewRow();
                                    odr[0] = Sku;
                                    odr[1] = Qty;
                                    od.Rows.Add(odr);
                                    inp += Qty;
                                }

                                // Picking is generated with the fixed codes "CID01" and "CA199"
                                // only when the detail quantities add up to SkuQuality. A mismatch
                                // is mailed with both totals instead.
                                if (SkuQuality == inp)
                                {
                                    PickingBuilder pb = new PickingBuilder();
                                    pb.AutoGenPicking("CID01", "CA199", startdate, enddate, PurchaseCode, od);
                                }
                                else
                                {
                                    StringBuilder sb = new StringBuilder();
                                    sb.AppendLine("<span>V+ 自动补货:");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("补货单号:" + PurchaseCode);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("订单SKU数量:" + SkuQuality.ToString());
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("实际SKU数量:" + inp.ToString());
                                    sb.AppendLine("</span>");
                                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "F")
                                    , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "T")
                                    , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "C"), "V+ 自动补货出错", sb.ToString());
                                }
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    // Errors are mailed together with the raw XML, unless the message contains the
                    // service's fixed no-purchase-order text, in which case nothing is sent.
                    if (!err.Message.ToString().Contains("服务器无法处理请求。 ---> 没有进货单"))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>V+ 自动补货Error:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("错误信息:" + err.Message);
                        sb.AppendLine("</br>");
                        sb.AppendLine("XML:" + str);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "F")
                        , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "T")
                        , Tools.Instance.GetEmailRole(VJIASetting.UNION_MALL_ID, "C"), "V+ 自动补货出错", sb.ToString());
                    }
                }

            }
        }

        /// <summary>
        /// 月结异常退款调整
        /// </summary>
        public void MonthendReturn(DateTime fdate, DateTime tdate)
        {
            // Runs the same import loop as Download, fed by the month-end return query. It has no
            // settlement-date check and no mails, logs errors only, and has no try, so an
            // exception stops the run before GenCrctdr. The create dates of created orders get
            // GenCrctdr with crid "888".
            OrderManager.Instance.RemoveAllOrderCache();
            Log("VJIA月结异常退款调整程序开始:");

            List<Order> list = GetOrderByMonthend(fdate, tdate, true);
            CompareOrder c = new CompareOrder();
            list.Sort(c);
            Log("VJIA月结异常退款调整订单数量:" + list.Count);

            List<DateTime> datelist = new List<DateTime>();
            foreach (Order order in list)
            {
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    if (order.totalCash != decimal.Zero)
                    {
                        if (!OrderController.SucceedOrderList.Contains(order.deal_code))
                        {
                            string id = OrderManager.Instance.GetGenedOrderID("VJIA", order.deal_code);
                            if (string.IsNullOrEmpty(id))
                            {
                                id = OrderManager.Instance.GenNewUnionMallOrderID();
                                Log("VJIA拉单开始:" + id + ":" + order.deal_code);

                                //新订单号生成订单
                                MyController.SaveOrder(order, id, "VJIA");

                                Log("VJIA拉单完成:" + id + ":" + order.deal_code);
                                Log("VJIA拉销售开始:" + id + ":" + order.deal_code);

                                //新订单冲减销售
                                MyController.SaveSaleTransection(order, id);

                                Log("VJIA拉销售完成:" + id + ":" + order.deal_code);

                                if (!datelist.Contains(DateTime.Parse(order.create_time).Date))
                                {
                                    datelist.Add(DateTime.Parse(order.create_time).Date);
                                }
                            }
                            else
                                OrderController.SucceedOrderList.Add(order.deal_code);
                        }
                    }
                }
                else
                {
                    Log("VJIA拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                }
            }

            foreach (DateTime date in datelist)
            {
                SalesTransactionLogicManager.Instance.GenCrctdr(date, "CID01", "888");
            }

            Log("VJIA拉单程序结束:");
        }

        /// <summary>
        /// 月结
        /// </summary>
        public void modifyMonthend(DateTime fdate, DateTime tdate)
        {

            // Identical to MonthendReturn except that rows come from the month-end check
            // procedure.
            OrderManager.Instance.RemoveAllOrderCache();
            Log("VJIA月结调整程序开始:");

            List<Order> list = GetOrderByMonthend(fdate, tdate, false);
            CompareOrder c = new CompareOrder();
            list.Sort(c);
            Log("VJIA月结调整订单数量:" + list.Count);

            List<DateTime> datelist = new List<DateTime>();
            foreach (Order order in list)
            {
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    if (order.totalCash != decimal.Zero)
                    {
                        if (!OrderController.SucceedOrderList.Contains(order.deal_code))
                        {
                            string id = OrderManager.Instance.GetGenedOrderID("VJIA", order.deal_code);
                            if (string.IsNullOrEmpty(id))
                            {
                                id = OrderManager.Instance.GenNewUnionMallOrderID();
                                Log("VJIA拉单开始:" + id + ":" + order.deal_code);

                                //新订单号生成订单
                                MyController.SaveOrder(order, id, "VJIA");

                                Log("VJIA拉单完成:" + id + ":" + order.deal_code);
                                Log("VJIA拉销售开始:" + id + ":" + order.deal_code);

                                //新订单冲减销售
                                MyController.SaveSaleTransection(order, id);

                                Log("VJIA拉销售完成:" + id + ":" + order.deal_code);

                                if (!datelist.Contains(DateTime.Parse(order.create_time).Date))
                                {
                                    datelist.Add(DateTime.Parse(order.create_time).Date);
                                }
                            }
                            else
                                OrderController.SucceedOrderList.Add(order.deal_code);
                        }
                    }
                }
                else
                {
                    Log("VJIA拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                }
            }

            foreach (DateTime date in datelist)
            {
                SalesTransactionLogicManager.Instance.GenCrctdr(date, "CID01", "888");
            }

            Log("VJIA拉单程序结束:");
        }

        /// <summary>
        /// Reads itemskun and isSale, which the caller sets just before List.Find. An item with a
        /// zero count is treated as a sale.
        /// </summary>
        bool ItemFinder(OrderItem item)
        {
            bool retV = false;
            if (item.skun == itemskun)
            {
                //销售与退货不合并，同向的才合并
                if ((item.item_Count >= 0 && isSale) || (item.item_Count < 0 && !isSale))
                {
                    retV = true;
                }
            }
            return retV;
        }

        #endregion

        #region 删除数组中的某一个值，并且返回数组
        /// <summary>
        /// 删除数组中的某一个值，并且返回数组
        /// </summary>
        /// <param name="list"></param>
        /// <param name="idx"></param>
        /// <returns></returns>
        public string[] DeleteString(string[] list, int idx)
        {
            // Returns a new array without the element at idx and leaves the input unchanged.
            // Example: [a, b, c] with idx 1 gives [a, c]. An idx outside the array returns a full
            // copy, and a null element throws in ToString.
            List<string> item=new List<string>();
            for (int i = 0; i < list.Length; i++)
            {
                if (i != idx)
                {
                    item.Add(list[i].ToString());
                }
            }
            return item.ToArray();
        }

        #endregion

    }
}
