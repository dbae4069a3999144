/*
 * Connects a marketplace SOP store with the internal order system. Download asks the platform SDK
 * for order codes, fetches each order's details and saves orders not yet imported through
 * OrderController. Completed and ReCompleted send shipment confirmations back. oldDownload and
 * AdjustOrder instead read sales spreadsheets from the SuNingSale folder setting, group their rows
 * into generated orders, save those orders with sales transactions and then call GenCrctdr once
 * per pay date; oldDownload also runs autogenpick, which turns purchase sheets into picking
 * batches. The fields itemCode, findDealCode and itemskun pass search keys into the ItemFinder and
 * FindOrder predicates and a Find lambda, so each must be set just before its search runs, and two
 * threads sharing one instance would overwrite each other's keys. Processed files are renamed with
 * a "(已完成)" prefix, and every folder scan skips names carrying that prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;
using System.IO;
using System.Configuration;

using Tiger.Common;
using Newtonsoft.Json.Linq;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;

using UnionMallSync;
using VJBLL;
using System.Data.SqlClient;
using UnionMallBll;
using UnionMallEntity;
using UnionMallSync.Amazon;

namespace UnionMallSync.SuNing
{
    /// <summary>
    /// Log comes from the Handler base class. All the instance fields below are shared by every
    /// method of one object, so calls on one instance should not overlap.
    /// </summary>
    public class SuNingSOPOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// oldDownload and AdjustOrder assign this from Settings.Default.SuNingSale before reading
        /// it, and pass it on as the folder to scan.
        /// </summary>
        string fileDirectory = "D:\\unionmall\\suning";
        /// <summary>
        /// Holds the component SKU that the spititems.Find lambda in GetOrderListSuNing compares
        /// against; it is assigned right before each search.
        /// </summary>
        string itemskun;
        /// <summary>
        /// Search key read by ItemFinder. It is assigned from a new item's item_code immediately
        /// before tempOrder.item_list.Find(ItemFinder), so the two lines must stay together.
        /// </summary>
        string itemCode;
        /// <summary>
        /// Search key read by FindOrder. It is set to the current deal_code just before
        /// list.Find(FindOrder) when an order with that code is already in the list.
        /// </summary>
        string findDealCode;

        #region 公有函数

        /// <summary>
        /// Gets order codes in status "10" from roughly the last 25 days and handles them one at a
        /// time, in list order. If the list call returns an error the list is empty, and only the
        /// start and end messages are logged.
        /// </summary>
        public void Download()
        {
            Log("苏宁SOP拉单程序开始");
            
            List<Order> ol = GetNowOrderCodeListApi("10");
            Log("苏宁SOP拉单共:" + ol.Count);

            for (int i = 0; i < ol.Count; i++)
            {
                // DownLoadOrderDetail catches and logs its own exceptions, so one failing order
                // does not stop the rest of the loop.
                DownLoadOrderDetail(ol[i].deal_code);
            }

            Log("苏宁SOP拉单程序结束");
        }
        public void SaveOrder()
        {
        }
        /// <summary>
        /// OrderID is the internal order number. SendGoodsConfirm maps it to the marketplace code,
        /// and reports failures by log and mail instead of throwing.
        /// </summary>
        public void Completed(string OrderID)
        {

            Log("苏宁SOP发货程序开始:" + OrderID);
            SendGoodsConfirm(OrderID);
            Log("苏宁SOP发货程序结束:" + OrderID);
        }
        public void Cancel()
        {
        }
        public void Cancel(string orderid)
        {
            //SOP无取消订单的说法。
        }
        public void Refund()
        {
        }
        public void ClearSendGood()
        {
        }
        public void GotAPayment(string OrderID)
        {
        }
        public void VerifyOrder(string OrderID)
        {
        }
        #endregion


        #region 补发货
        /// <summary>
        /// Resends delivery confirmations for orders that the platform still lists in status "10",
        /// the same query Download uses. An order is confirmed again only if it has already been
        /// imported and its header Status is "Y" in any letter case. Orders that were never
        /// imported are skipped.
        /// </summary>
        public void ReCompleted(string order)
        {
            Log("扫描未发货订单结束");
            List<Order> ol = GetNowOrderCodeListApi("10");
            foreach (var ask in ol)
            {
                // An empty result means this marketplace code has no internal order yet, so
                // nothing has been shipped for it from this side.
                string orderid = OrderManager.Instance.GetGenedOrderID(SuNingSOPSetting.UNION_MALL_ID, ask.deal_code);
                if (!string.IsNullOrEmpty(orderid))
                {
                    OrderDS.OrderHeaderDataTable data = OrderManager.Instance.GetDTOrderHeader(orderid);
                    // Checking Count first keeps the data[0] indexer from running on an empty
                    // table.
                    if (data.Count > 0 && data[0].Status.ToUpper() == "Y")
                    {
                        Completed(orderid);
                        Log("订单:" + orderid);
                    }
                }
            }
            Log("扫描未发货订单结束");
        }
        #endregion

        #region 私有函数

        /// <summary>
        /// Ships one internal order on the platform. It maps the internal ID to the marketplace
        /// order code, looks up the carrier code and tracking number, rereads the order from the
        /// API to get its lines, and posts an orderdelivery request. Success is judged only by
        /// whether the raw response text contains "error_code". When it fails, the failure is
        /// logged with flag "F" and a mail is sent.
        /// </summary>
        private void SendGoodsConfirm(string orderid)
        {
            // Reading the MyController property here is what creates myController, and the next
            // lines use the field directly. Swapping the order of these lines would leave the
            // field null on a first call.
            string lazOrderid = MyController.GetUnionMallOrderID(orderid);
            string express_company = "";
            try
            {
                // If the carrier lookup throws, the method logs with flag "R" and returns before
                // any API call, so the order stays unshipped on the platform.
                express_company = myController.GetShipCompanyName_SUNINGSOP(orderid, SuNingSOPSetting.UNION_MALL_ID);
            }
            catch
            {
                Log("没有快递公司信息", "R");
                return;
            }
            
            string express_no = myController.GetExpressNo(orderid);

            // A fresh Order carrying only deal_code is filled by GetOrderDetail_New. Its item_list
            // gives the lines named in the delivery request.
            Order order = new Order();
            order.deal_code = lazOrderid;
            GetOrderDetail_New(ref order);


            string itemname = "";
            string itemcode = "";
            // Builds comma-separated quoted lists, e.g. items A and B give "A","B". The last comma
            // is trimmed below. An order with no lines leaves an empty string.
            for (int i = 0; i < order.item_list.Count; i++)
            {
                itemname = itemname + "\"" + order.item_list[i].item_name + "\"" + ",";
                itemcode = itemcode + "\"" + order.item_list[i].item_code + "\"" + ",";
            }
            itemname = itemname.TrimEnd(',');
            itemcode = itemcode.TrimEnd(',');

            // The request body is built by string concatenation. The quoted list from the loop
            // becomes the orderLineNumber array, so lines named A and B give ["A","B"], and an
            // order with no lines gives an empty array.
            string context = "{\"sn_request\": {\"sn_body\": {\"orderDelivery\": {\"orderCode\":\"" + lazOrderid + "\",\"expressNo\":\"" + express_no + "\",\"expressCompanyCode\":\"" + express_company + "\",\"orderLineNumbers\":{\"orderLineNumber\":[" + itemname + "]}}}}}";

            string res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.orderdelivery.add", context);

            // A failing add is retried once as a modify with the same body. Only the response from
            // the last call made is checked below.
            if (res.Contains("error_code"))
            {
                res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.orderdelivery.modify", context);
            }

            if (!res.Contains("error_code"))
            {
                //成功发货
                Log("标记发货成功");
            }
            else
            {
                // The mail body is HTML that carries both the internal order ID and the
                // marketplace code, so either one can be used to trace the failure.
                Log("标记发货失败:" + res, "F");
                StringBuilder b = new StringBuilder();
                b.AppendLine("<span>" + SuNingSOPSetting.UNION_MALL_ID + "发货出错:");
                b.AppendLine("</br>");
                b.AppendLine("订单号:" + orderid);
                b.AppendLine("</br>");
                b.AppendLine(SuNingSOPSetting.UNION_MALL_ID + "订单号:" + order.deal_code);
                b.AppendLine("</br>");
                b.AppendLine("错误信息:" + res);
                b.AppendLine("</span>");
                // Sender and recipient values come from Tools.Instance.GetEmailRole for this
                // store, keyed "F", "T" and "C". The same pattern is used for every mail in this
                // class.
                SystemFunction.SendMail(
                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "F"),
                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "C"),
                SuNingSOPSetting.UNION_MALL_ID + "发货出错", b.ToString());
            }
        }
        #endregion

        #region 对单


        /// <summary>
        /// Backing field for MyController. It stays null until the property is first read.
        /// </summary>
        OrderController myController;
        /// <summary>
        /// Creates one OrderController on first access and then returns the same object on every
        /// later access. The return statement runs whether or not the if body ran.
        /// </summary>
        public OrderController MyController
        {
            get
            {
                if (null == myController)
                    myController = new OrderController(); return myController;
            }
        }

        #region 对单方式一(废弃)
        /// <summary>
        /// Imports sales report spreadsheets as orders. Files are parsed by GetOrderListSuNing and
        /// sorted with CompareOrder. Each order with no genOrderError, at least one item and a
        /// create_time accepted by Tools.Instance.checkDate is saved, and its sales transaction is
        /// recorded. Orders whose deal_code is already mapped are skipped. Then GenCrctdr runs once
        /// per distinct pay date, one mail lists every rejected order, and autogenpick runs last.
        /// </summary>
        public void oldDownload()
        {

            string errorInfor = string.Empty;

            fileDirectory = UnionMallSync.Properties.Settings.Default.SuNingSale;

            //******** 每次拉单前先清除缓存 ********
            OrderManager.Instance.RemoveAllOrderCache();

            Log(SuNingSOPSetting.UNION_MALL_ID + "拉单程序开始:");
            List<Order> orderList = this.GetOrderListSuNing(fileDirectory);

            orderList.Sort(new CompareOrder());

            Log(SuNingSOPSetting.UNION_MALL_ID + "订单数量:" + orderList.Count);

            List<DateTime> removeCheckList = new List<DateTime>();

            foreach (Order order in orderList)
            {
                // GetOrderListSuNing puts the unmapped item code into genOrderError, and such
                // orders end up in the error mail here. So do orders with no items.
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    // When checkDate returns false the order is not saved. It is logged with flag
                    // "F" and appended to the error mail text.
                    if (Tools.Instance.checkDate(DateTime.Parse(order.create_time)))
                    {
                        // GetGenedOrderID provides the duplicate check: a deal_code that already
                        // has an internal ID is neither saved again nor given a sales transaction.
                        string orderID = OrderManager.Instance.GetGenedOrderID(SuNingSOPSetting.UNION_MALL_ID, order.deal_code);
                        
                        if (string.IsNullOrEmpty(orderID))
                        {
                            orderID = OrderManager.Instance.GenNewUnionMallOrderID();

                            Log(SuNingSOPSetting.UNION_MALL_ID + "拉单开始:" + orderID + ":" + order.deal_code);
                            MyController.SaveOrder(order, orderID, SuNingSOPSetting.UNION_MALL_ID);

                            Log(SuNingSOPSetting.UNION_MALL_ID + "拉单完成:" + orderID + ":" + order.deal_code);

                            Log(SuNingSOPSetting.UNION_MALL_ID + "拉销售开始:" + orderID + ":" + order.deal_code);
                            MyController.SaveSaleTransection(order, orderID);
                            Log(SuNingSOPSetting.UNION_MALL_ID + "拉销售完成:" + orderID + ":" + order.deal_code);

                            // Only dates of newly saved orders are collected, each once. pay_time
                            // was written with DateTime.ToString in GetOrderListSuNing, so Parse
                            // reads it back under the same culture.
                            if (!removeCheckList.Contains(DateTime.Parse(order.pay_time).Date))
                            {
                                removeCheckList.Add(DateTime.Parse(order.pay_time).Date);
                            }
                        }
                    }
                    else
                    {
                        Log(SuNingSOPSetting.UNION_MALL_ID + "拉单错误信息：" + order.deal_code + ":" + order.create_time + "超过结算日期", "F");
                        errorInfor += string.Format(SuNingSOPSetting.UNION_MALL_ID + "拉单错误信息：{0}:{1}超过结算日期<br>", order.deal_code, order.create_time);
                    }
                }
                else
                {
                    Log(SuNingSOPSetting.UNION_MALL_ID + "拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    errorInfor += string.Format(SuNingSOPSetting.UNION_MALL_ID + "拉单错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                }
            }

            // Runs after every order is saved, once per collected date, with the fixed arguments
            // "CID06" and "999".
            foreach (DateTime t in removeCheckList)
            {
                MyController.GenCrctdr("CID06", "999", t);
            }

            // Errors from all files are gathered into one HTML string, so at most one mail goes
            // out per run.
            if (!string.IsNullOrEmpty(errorInfor))
            {
                SystemFunction.SendMail(
                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "F"),
                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "C"),
                    SuNingSOPSetting.UNION_MALL_ID + "拉单错误信息", errorInfor);
            }

            Log(SuNingSOPSetting.UNION_MALL_ID + "拉单程序结束:");

            // Picking generation runs at the end of every oldDownload, whatever import errors came
            // up above.
            autogenpick();
        }
        #endregion

        #region  自动补货功能
        /// <summary>
        /// Builds picking batches from purchase spreadsheets in a fixed folder. Each unprocessed
        /// Excel file must have a name that starts with yyyyMMdd. The sheet "Page 1" is read, its
        /// rows are grouped by the 10-character values in column 采购订单编号, and one picking is built
        /// per group, dated from the file date to two days later. A file is renamed as done only
        /// after all of its groups succeed. A file with no groups, or one that throws, is reported
        /// by mail and left in place, so the next run reads it again.
        /// </summary>
        public void autogenpick()
        {
            Log(SuNingSOPSetting.UNION_MALL_ID + "开始VJ自动补货");
            string targetDirectory = @"D:\unionmall\suningpick\";
            string[] fileNames = Directory.GetFileSystemEntries(targetDirectory);
            foreach (string n in fileNames)
            {
                if (Path.GetFileName(n).StartsWith("(已完成)"))
                    continue;

                // IndexOf finds the first dot anywhere in the full path. The test passes for both
                // .xls and .xlsx, because the text from that dot onward contains ".xls" in either
                // case.
                int p = n.IndexOf(".");
                if (p > 0)
                    if (n.Substring(p, n.Length - p).Contains(".xls"))
                    {
                        string sourceFile = n;
                        try
                        {
                            string date = string.Empty;
                            // The path is uppercased and the folder and ".XLS" are removed. For a
                            // .xlsx file this leaves a trailing X, which does no harm because only
                            // the first eight characters are parsed below.
                            date = sourceFile.ToUpper().Replace(".XLS", "").Replace(targetDirectory.ToUpper(), "");
                            if (date.Contains(".XLSX"))
                                date = sourceFile.ToUpper().Replace(".XLS", "").Replace(targetDirectory.ToUpper(), "");
                            const string sheetname = "SELECT * FROM [Page 1$]";
                            DataTable source = Tools.Instance.ImportFromExcel(sourceFile, sheetname).Tables[0];
                            // A name shorter than eight characters makes Substring throw, and a
                            // name that is not a date makes Parse throw. Both land in the catch,
                            // which sends an error mail and keeps the file.
                            DateTime mdate = DateTime.Parse(date.Substring(0, 4) + "-" + date.Substring(4, 2) + "-" + date.Substring(6, 2));
                            List<string> pickingList = new List<string>();
                            string pickbatch = string.Empty;
                            foreach (DataRow dr in source.Rows)
                            {
                                string batch = dr["采购订单编号"].ToString().Trim();
                                // Only values exactly 10 characters long count as batch numbers. A
                                // new entry is added only when the value differs from the previous
                                // one, so rows A, A, B, A give the list [A, B, A], and batch A is
                                // then processed twice.
                                if (batch.Length == 10)
                                {
                                    if (pickbatch != batch)
                                    {
                                        pickbatch = batch;
                                        pickingList.Add(pickbatch);
                                    }
                                }
                            }
                            if (pickingList.Count > 0)
                            {
                                for (int i = 0; i < pickingList.Count; i++)
                                {
                                    DataTable mastertable = new DataTable();
                                    mastertable.Columns.Add("Sku", typeof(string));
                                    mastertable.Columns.Add("Qty", typeof(int));

                                    DataRow row = null;
                                    // Select returns every row with that batch value, wherever it
                                    // is in the sheet, so rows of one batch do not need to be next
                                    // to each other.
                                    DataRow[] drNew = source.Select("采购订单编号='" + pickingList[i].ToString().Trim() + "'");
                                    foreach (DataRow pickdr in drNew)
                                    {
                                        row = mastertable.NewRow();
                                        // The platform item code is mapped to an internal SKU by
                                        // uniongetsku. The quantity text is stored in an int
                                        // column, so a value that is not a number throws when
                                        // assigned and the whole file goes to the catch.
                                        row[0] = Tools.Instance.uniongetsku(SuNingSOPSetting.UNION_MALL_ID, pickdr["商品代码"].ToString().Trim());
                                        row[1] = pickdr["采购订单数量"].ToString().Trim();
                                        mastertable.Rows.Add(row);
                                    }
                                    PickingBuilder pb = new PickingBuilder();
                                    // AutoGenPicking gets the fixed arguments "CID06" and "CA199",
                                    // the file date as start, the file date plus two days as end,
                                    // the batch number, and the Sku/Qty table.
                                    pb.AutoGenPicking("CID06", "CA199", mdate, mdate.AddDays(2), pickingList[i].ToString().Trim(), mastertable);
                                }
                                // The rename happens only after every batch has been submitted. If
                                // a later batch throws, the batches already created stay, the file
                                // keeps its name, and the next run submits those batches again.
                                File.Move(sourceFile, Path.GetDirectoryName(sourceFile) + "\\(已完成)" + Path.GetFileName(sourceFile));
                                StringBuilder builder = new StringBuilder();
                                builder.AppendLine("<span>SUNING自动补货成功:");
                                builder.AppendLine("</br>");
                                builder.AppendLine("状态:OK");
                                builder.AppendLine("</br>");
                                builder.AppendLine("文件:" + sourceFile.ToString());
                                builder.AppendLine("</br>");
                                builder.AppendLine("</span>");
                                Log(SuNingSOPSetting.UNION_MALL_ID + "VJ自动补货成功：" + builder.ToString());

                                SystemFunction.SendMail(
                                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "F"),
                                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "C"),
                                    SuNingSOPSetting.UNION_MALL_ID + "自动补货成功信息", builder.ToString());
                            }
                            else
                            {
                                // Reached when no row held a 10-character batch value. The file is
                                // not renamed, so it is reported again on every run until it
                                // changes.
                                StringBuilder fileerror = new StringBuilder();
                                fileerror.AppendLine("<span>SUNING自动补货失败:");
                                fileerror.AppendLine("</br>");
                                fileerror.AppendLine("错误：EXCEL表格错误！");
                                fileerror.AppendLine("</br>");
                                fileerror.AppendLine("文件:" + sourceFile.ToString());
                                fileerror.AppendLine("</br>");
                                fileerror.AppendLine("</span>");
                                Log(SuNingSOPSetting.UNION_MALL_ID + "VJ自动补货出错：" + fileerror.ToString());
                                SystemFunction.SendMail(
                                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "F"),
                                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "C"),
                                    SuNingSOPSetting.UNION_MALL_ID + "自动补货错误信息", fileerror.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure in any step, including reading the sheet, parsing the date
                            // or building pickings, produces this mail, and the file stays in the
                            // folder.
                            StringBuilder fileerror = new StringBuilder();
                            fileerror.AppendLine("<span>SUNING自动补货失败:");
                            fileerror.AppendLine("</br>");
                            fileerror.AppendLine("错误:" + ex.Message);
                            fileerror.AppendLine("</br>");
                            fileerror.AppendLine("文件:" + sourceFile.ToString());
                            fileerror.AppendLine("</br>");
                            fileerror.AppendLine("</span>");
                            Log(SuNingSOPSetting.UNION_MALL_ID + "VJ自动补货出错：" + fileerror.ToString());

                            SystemFunction.SendMail(
                                Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "C"),
                                SuNingSOPSetting.UNION_MALL_ID + "自动补货错误信息", fileerror.ToString());
                        }
                    }
            }
            Log(SuNingSOPSetting.UNION_MALL_ID + "结束VJ自动补货");
        }
        #endregion

        #region 对单方式二调整

        /// <summary>
        /// Does the same import as oldDownload, but for adjustment sheets. The caller picks the
        /// sheet name; there is no checkDate filter; GenCrctdr gets "888"; and autogenpick is not
        /// called.
        /// </summary>
        public void AdjustOrder(DateTime mdate, string sheetName)
        {
            string errorInfor = string.Empty;

            fileDirectory = UnionMallSync.Properties.Settings.Default.SuNingSale;

            //******** 每次拉单前先清除缓存 ********
            OrderManager.Instance.RemoveAllOrderCache();

            Log(SuNingSOPSetting.UNION_MALL_ID + "拉单程序开始:");
            List<Order> orderList = this.GetAdjustOrderListSuNing(fileDirectory, sheetName);

            orderList.Sort(new CompareOrder());

            Log(SuNingSOPSetting.UNION_MALL_ID + "订单数量:" + orderList.Count);

            List<DateTime> removeCheckList = new List<DateTime>();

            foreach (Order order in orderList)
            {
                // Rejected orders are listed in the mail, same as in oldDownload. An empty
                // genOrderError together with items is the only case that is saved.
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    string orderID = OrderManager.Instance.GetGenedOrderID(SuNingSOPSetting.UNION_MALL_ID, order.deal_code);

                    if (string.IsNullOrEmpty(orderID))
                    {
                        orderID = OrderManager.Instance.GenNewUnionMallOrderID();

                        Log(SuNingSOPSetting.UNION_MALL_ID + "拉单开始:" + orderID + ":" + order.deal_code);
                        MyController.SaveOrder(order, orderID, SuNingSOPSetting.UNION_MALL_ID);

                        Log(SuNingSOPSetting.UNION_MALL_ID + "拉单完成:" + orderID + ":" + order.deal_code);

                        Log(SuNingSOPSetting.UNION_MALL_ID + "拉销售开始:" + orderID + ":" + order.deal_code);
                        MyController.SaveSaleTransection(order, orderID);
                        Log(SuNingSOPSetting.UNION_MALL_ID + "拉销售完成:" + orderID + ":" + order.deal_code);

                        if (!removeCheckList.Contains(DateTime.Parse(order.pay_time).Date))
                        {
                            removeCheckList.Add(DateTime.Parse(order.pay_time).Date);
                        }
                    }
                }
                else
                {
                    Log(SuNingSOPSetting.UNION_MALL_ID + "拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    errorInfor += string.Format(SuNingSOPSetting.UNION_MALL_ID + "拉单错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                }
            }

            foreach (DateTime t in removeCheckList)
            {
                // Called once per distinct pay date of the orders saved in this run, after all of
                // them have been written.
                MyController.GenCrctdr("CID06", "888", t);
            }

            if (!string.IsNullOrEmpty(errorInfor))
            {
                SystemFunction.SendMail(
                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "F"),
                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "C"),
                    SuNingSOPSetting.UNION_MALL_ID + "拉单错误信息", errorInfor);
            }

            Log(SuNingSOPSetting.UNION_MALL_ID + "拉单程序结束:");
        }

        /// <summary>
        /// Reads adjustment sheets into orders that have negative quantities. A file name must be
        /// the folder setting plus "ADJUST" plus yyyyMMdd. Rows come from the given sheet, and
        /// reading stops at the first empty 货号. Rows with zero sales quantity are skipped. Each
        /// positive-quantity row starts a new deal code, and negative rows join the latest one.
        /// Items get the row quantity and amount negated. A file that throws sends an error mail
        /// and stays in place.
        /// </summary>
        public List<Order> GetAdjustOrderListSuNing(string location, string sheetName)
        {
            List<Order> list = new List<Order>();

            string[] fileNames = System.IO.Directory.GetFileSystemEntries(location);

            foreach (string n in fileNames)
            {
                if (Path.GetFileName(n).StartsWith("(已完成)"))
                    continue;

                int p = n.IndexOf(".");
                if (p > 0)
                    if (n.Substring(p, n.Length - p).Contains(".xls"))
                    {
                        string sourceFile = n;
                        if (File.Exists(sourceFile))
                        {
                            try
                            {
                                string date = string.Empty;
                                // ".XLSX" is removed first. If ".XLS" is still there, the file was
                                // .xls, and the name is rebuilt from the original path without
                                // that extension.
                                date = sourceFile.ToUpper().Replace(".XLSX", "").Replace(UnionMallSync.Properties.Settings.Default.SuNingSale + "ADJUST", "");
                                if (date.Contains(".XLS"))
                                    date = sourceFile.ToUpper().Replace(".XLS", "").Replace(UnionMallSync.Properties.Settings.Default.SuNingSale + "ADJUST", "");
                                string strConn = "SELECT * FROM [" + sheetName + "$]";

                                // ImportFromExcel takes a SELECT text on the named sheet, and only
                                // its first table is used.
                                DataTable temp = Tools.Instance.ImportFromExcel(sourceFile, strConn).Tables[0];
                                DateTime mdate = DateTime.Parse(date.Substring(0, 4) + "-" + date.Substring(4, 2) + "-" + date.Substring(6, 2));
                                Order order = new Order();
                                order.item_list = new List<OrderItem>();
                                order.genOrderError = string.Empty;
                                int dealid = 0;
                                string prev = string.Empty;
                                for (int i = 0; i < temp.Rows.Count; i++)
                                {
                                    // order is replaced with a fresh object only when its item
                                    // count is a multiple of 200, zero included. Otherwise the
                                    // object from the previous row, which may already be in list,
                                    // is reused, and the assignments below overwrite its
                                    // deal_code.
                                    if (order.item_list.Count % 200 == 0)
                                    {
                                        order = new Order();
                                        order.item_list = new List<OrderItem>();
                                        order.genOrderError = string.Empty;
                                    }

                                    string sku = temp.Rows[i]["货号"].ToString();
                                    if (string.IsNullOrEmpty(sku))
                                    {
                                        // The first empty 货号 ends the sheet. Rows after it are
                                        // never read, even ones that are not empty.
                                        break;
                                    }
                                    string amount = temp.Rows[i]["小计补差_金额"].ToString();
                                    // A quantity that is not an integer throws here and sends the
                                    // whole file to the catch. Orders already added to list stay
                                    // there.
                                    int qty = int.Parse(temp.Rows[i]["实际销售_数量"].ToString());
                                    if (qty == 0)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        if (qty > 0)
                                        {
                                            // Only positive quantities start a new code. Negative
                                            // rows keep the last one. With rows of quantity 5, -1
                                            // and 4 at dealid 0, 1 and 2, the codes are "<date>  2
                                            // 0", "<date>  2 0" and "<date>  2 2". If the first
                                            // non-zero row is negative, the code is an empty
                                            // string.
                                            prev = mdate.Date.ToString("yyyy-MM-dd") + "  2 " + dealid.ToString();
                                        }

                                    }
                                    order.deal_code = prev;
                                    order.shop = "CID06";
                                    order.crid = "888";
                                    order.employee = "staffuser";
                                    // A new OrderCompare is made for each row. When Contains finds
                                    // no match, the full header is filled in and the order is
                                    // added with this row as its only item.
                                    if (!list.Contains(order, new OrderCompare()))
                                    {
                                        order.buyer_name = SuNingSOPSetting.UNION_MALL_EMAIL;
                                        order.buyer_uin = SuNingSOPSetting.UNION_MALL_EMAIL;
                                        order.buyerRemark = string.Empty;
                                        order.city = "广州";
                                        order.create_time = mdate.ToString();
                                        order.cuponfee = 0;
                                        order.dealPayTypeDesc = "工商银行银行转账";
                                        order.district = "";
                                        order.freight = 0;
                                        order.item_list = new List<OrderItem>();
                                        // Both quantity and amount are negated. A row of quantity
                                        // 3 and amount 30 becomes count -3 at unit price round(-30
                                        // / -3, 4) = 10.
                                        OrderItem ot = GetOrderItem(sku, -qty, -decimal.Parse(amount));
                                        order.item_list.Add(ot);
                                        order.pay_time = mdate.ToString();
                                        order.province = "广东省";
                                        order.receive_addr = "广东省 广州";
                                        order.receive_mobile = string.Empty;
                                        order.receive_name = SuNingSOPSetting.UNION_MALL_EMAIL;
                                        order.receive_postcode = "000000";
                                        order.receive_tel = "13000000000";
                                        // The total is unit price times count, so for the example
                                        // above it is -30. Because the price is rounded to four
                                        // places, it can differ slightly from -amount.
                                        order.totalCash = ot.item_RetailPrice * ot.item_Count;

                                        order.alyPayID = SuNingSOPSetting.UNION_MALL_EMAIL;

                                        // Empty 货号 values already stopped the loop, so this flags
                                        // only values made of whitespace.
                                        if (string.IsNullOrEmpty(sku.Trim()))
                                        {
                                            order.genOrderError += "找不到款号:" + sku + "<br>";
                                        }
                                        list.Add(order);
                                    }
                                    else
                                    {
                                        findDealCode = order.deal_code;
                                        // FindOrder compares each deal_code with findDealCode,
                                        // which was set on the line above.
                                        Order tempOrder = list.Find(FindOrder);

                                        if (string.IsNullOrEmpty(sku.Trim()))
                                        {
                                            tempOrder.genOrderError += "找不到款号:" + sku + "<br>";
                                        }

                                        OrderItem newTem = GetOrderItem(sku, -qty, -decimal.Parse(amount));
                                        itemCode = newTem.item_code;
                                        // ItemFinder matches on itemCode. That is the item's
                                        // converted code, so a 12-character 货号 is matched in its
                                        // 15-character form.
                                        OrderItem findItem = tempOrder.item_list.Find(ItemFinder);
                                        
                                        if (findItem != null)
                                        {
                                            // Merges the row into an existing line. With -3 at 10
                                            // (total -30) and a new row of quantity 2 and amount
                                            // 20, the count becomes -5, the total -50 and the
                                            // price 10. The order total has the old line total
                                            // replaced by the new one.
                                            decimal totalCash = findItem.item_RetailPrice * findItem.item_Count;
                                            decimal totalCashReal = totalCash - decimal.Parse(amount);

                                            int itemCount = findItem.item_Count;
                                            int itemCountNew = itemCount - qty;

                                            findItem.item_Count = itemCountNew;
                                            // If the merged count comes to zero, this division
                                            // throws DivideByZeroException, and the file is
                                            // handled in the catch.
                                            findItem.item_RetailPrice = decimal.Round(totalCashReal / itemCountNew, 4);
                                            tempOrder.totalCash = tempOrder.totalCash - totalCash + findItem.item_Count * findItem.item_RetailPrice;
                                        }
                                        else
                                        {
                                            tempOrder.item_list.Add(newTem);
                                            tempOrder.totalCash += newTem.item_RetailPrice * newTem.item_Count;
                                        }
                                    }

                                    // dealid goes up only for rows that get this far.
                                    // Zero-quantity rows do not advance it, so codes can skip
                                    // numbers.
                                    dealid++;
                                }
                                // The file is marked done only after every row has been read.
                                File.Move(sourceFile, Path.GetDirectoryName(sourceFile) + "\\(已完成)" + Path.GetFileName(sourceFile));
                            }
                            catch (Exception ex)
                            {

                                // Orders already built from this file are kept in list. Only the
                                // mail reports the failure, and the file will be read again on the
                                // next run.
                                StringBuilder error = new StringBuilder();
                                error.AppendLine("<span>SUNING拉单错误信息:");
                                error.AppendLine("</br>");
                                error.AppendLine("错误:" + ex.Message);
                                error.AppendLine("</br>");
                                error.AppendLine("文件:" + sourceFile.ToString());
                                error.AppendLine("</br>");
                                error.AppendLine("</span>");

                                SystemFunction.SendMail(
                                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "F"),
                                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "C"),
                                    SuNingSOPSetting.UNION_MALL_ID + "拉单错误信息", error.ToString());
                            }
                        }
                    }
            }

            return list;
        }

        /// <summary>
        /// Turns daily sales report spreadsheets into orders. The first pass over sheet 销售规模基本查询表
        /// maps each item to an internal SKU and adds the SKUs that need no splitting as order
        /// lines. The second pass rereads the rows and, for SKUs that do need splitting, sums the
        /// component quantities and amounts returned by GetSplitSku. The last step merges those
        /// components into the orders. If anything throws, the orders taken from that file are
        /// removed from list.
        /// </summary>
        public List<Order> GetOrderListSuNing(string location)
        {
            List<Order> list = new List<Order>();

            string[] fileNames = System.IO.Directory.GetFileSystemEntries(location);

            foreach (string n in fileNames)
            {
                if (Path.GetFileName(n).StartsWith("(已完成)"))
                    continue;

                int p = n.IndexOf(".");
                if (p > 0)
                    if (n.Substring(p, n.Length - p).Contains(".xls"))
                    {
                        string sourceFile = n;
                        if (File.Exists(sourceFile))
                        {
                            // Number of orders gathered before this file. The catch uses it to
                            // drop only this file's orders.
                            int listCount = list.Count;

                            try
                            {
                                string date = string.Empty;
                                // Unlike the adjustment reader, no prefix is expected after the
                                // folder, so the name must start directly with yyyyMMdd.
                                date = sourceFile.ToUpper().Replace(".XLS", "").Replace(UnionMallSync.Properties.Settings.Default.SuNingSale, "");
                                const string sheetname = "SELECT * FROM [销售规模基本查询表$]";

                                DataTable temp = Tools.Instance.ImportFromExcel(sourceFile, sheetname).Tables[0];
                                DateTime mdate = DateTime.Parse(date.Substring(0, 4) + "-" + date.Substring(4, 2) + "-" + date.Substring(6, 2));
                                Order order = new Order();
                                order.item_list = new List<OrderItem>();
                                order.genOrderError = string.Empty;
                                int dealid = 0;
                                string prev = string.Empty;
                                for (int i = 0; i < temp.Rows.Count; i++)
                                {
                                    // Same reuse rule as in the adjustment reader: a new order
                                    // object is made only when the current item count is a
                                    // multiple of 200, zero included.
                                    if (order.item_list.Count % 200 == 0)
                                    {
                                        order = new Order();
                                        order.item_list = new List<OrderItem>();
                                        order.genOrderError = string.Empty;
                                    }

                                    string sku = temp.Rows[i]["单品"].ToString();
                                    // Only the value returned by SystemFunction.Left(sku, 9) is
                                    // used. The summary row labelled 合计 is skipped.
                                    sku = SystemFunction.Left(sku, 9);
                                    if (sku == "合计")
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        string ukskun = UMProductBLL.Instance.GetGIOSkuByUnimallItem(sku, SuNingSOPSetting.UNION_MALL_ID);
                                        // An item with no mapped internal SKU puts the item in
                                        // genOrderError and stops reading the rest of the file.
                                        // Orders built so far are kept, and the file is left in
                                        // place to be read again.
                                        if (string.IsNullOrEmpty(ukskun))
                                        {
                                            order.genOrderError = sku;
                                            break;
                                        }
                                        bool needsplit = UMOrderBLL.Instance.GetSkunSplitStat(ukskun);

                                        // SKUs that need splitting are left out of this pass. The
                                        // second pass below handles them.
                                        if (needsplit)
                                        {
                                            //分解sku
                                            continue;
                                        }
                                        string amount = temp.Rows[i]["销售金额"].ToString();
                                        // Amounts are multiplied by 10000 before the unit price is
                                        // worked out. An amount of 1.5 with quantity 3 gives a
                                        // price of round(15000 / 3, 4) = 5000. The split pass
                                        // passes the same scaled amount to GetSplitSku.
                                        int qty = int.Parse(temp.Rows[i]["销售数量"].ToString());
                                        if (qty == 0)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            if (qty > 0)
                                            {
                                                // Sales codes are "<date>  <dealid>", with no " 2 "
                                                // marker, so they never equal the adjustment codes
                                                // built from the same date. Negative rows join the
                                                // last positive row's order.
                                                prev = mdate.Date.ToString("yyyy-MM-dd") + "  " + dealid.ToString();
                                            }
                                        }
                                        order.deal_code = prev;
                                        order.shop = "CID06";
                                        // Every order from this reader is tagged shop "CID06" with
                                        // crid "999". The adjustment reader uses "888".
                                        order.crid = "999";
                                        order.employee = "staffuser";
                                        if (!list.Contains(order, new OrderCompare()))
                                        {
                                            order.buyer_name = SuNingSOPSetting.UNION_MALL_EMAIL;
                                            order.buyer_uin = SuNingSOPSetting.UNION_MALL_EMAIL;
                                            order.buyerRemark = string.Empty;
                                            order.city = "广州";
                                            order.create_time = mdate.ToString();
                                            order.cuponfee = 0;
                                            order.dealPayTypeDesc = "工商银行银行转账";
                                            order.district = "";
                                            order.freight = 0;
                                            order.item_list = new List<OrderItem>();
                                            OrderItem ot = GetOrderItem(ukskun, qty, decimal.Parse(amount) * 10000);
                                            order.item_list.Add(ot);
                                            order.pay_time = mdate.ToString();
                                            order.province = "广东省";
                                            order.receive_addr = "广东省 广州";
                                            order.receive_mobile = string.Empty;
                                            order.receive_name = SuNingSOPSetting.UNION_MALL_EMAIL;
                                            order.receive_postcode = "000000";
                                            order.receive_tel = "13000000000";
                                            order.totalCash = ot.item_RetailPrice * ot.item_Count;

                                            order.alyPayID = SuNingSOPSetting.UNION_MALL_EMAIL;

                                            if (string.IsNullOrEmpty(ukskun.Trim()))
                                            {
                                                order.genOrderError += "找不到款号:" + sku + "<br>";
                                            }
                                            list.Add(order);
                                        }
                                        else
                                        {
                                            findDealCode = order.deal_code;
                                            Order tempOrder = list.Find(FindOrder);

                                            if (string.IsNullOrEmpty(ukskun.Trim()))
                                            {
                                                tempOrder.genOrderError += "找不到款号:" + sku + "<br>";
                                            }

                                            OrderItem newTem = GetOrderItem(ukskun, qty, decimal.Parse(amount) * 10000);
                                            itemCode = newTem.item_code;
                                            OrderItem findItem = tempOrder.item_list.Find(ItemFinder);

                                            if (findItem != null)
                                            {
                                                decimal totalCash = findItem.item_RetailPrice * findItem.item_Count;
                                                // Adds the row to an existing line of the same item
                                                // code. A line of 2 at 5000 (total 10000) plus a row
                                                // of quantity 1 and amount 0.5 becomes 3 units with
                                                // a total of 15000, at 5000 each.
                                                decimal totalCashReal = totalCash + decimal.Parse(amount) * 10000;

                                                int itemCount = findItem.item_Count;
                                                int itemCountNew = itemCount + qty;

                                                findItem.item_Count = itemCountNew;
                                                findItem.item_RetailPrice = decimal.Round(totalCashReal / itemCountNew, 4);
                                                tempOrder.totalCash = tempOrder.totalCash - totalCash + findItem.item_Count * findItem.item_RetailPrice;
                                            }
                                            else
                                            {
                                                tempOrder.item_list.Add(newTem);
                                                tempOrder.totalCash += newTem.item_RetailPrice * newTem.item_Count;
                                            }
                                        }

                                        // Only rows that reach this point advance dealid. Summary,
                                        // split and zero-quantity rows do not.
                                        dealid++;
                                    }
                                }



                                // Second pass over every row. It collects the component items of
                                // split SKUs into spititems, one entry per component SKU, summing
                                // quantities and amounts across all rows.
                                List<spitItem> spititems = new List<spitItem>();
                                {

                                    for (int i = 0; i < temp.Rows.Count; i++)
                                    {
                                        int qty = 0;
                                        decimal amount = 0;

                                        // This pass uses "more than 200" as its threshold. A
                                        // replaced object is not added to list, but the merge step
                                        // below can still add items to it.
                                        if (order.item_list.Count > 200)
                                        {
                                            order = new Order();
                                            order.item_list = new List<OrderItem>();
                                            order.genOrderError = string.Empty;
                                        }

                                        string sku = temp.Rows[i]["单品"].ToString();
                                        sku = SystemFunction.Left(sku, 9);
                                        if (sku == "合计")
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            string ukskun = UMProductBLL.Instance.GetGIOSkuByUnimallItem(sku, SuNingSOPSetting.UNION_MALL_ID);
                                            if (string.IsNullOrEmpty(ukskun))
                                            {
                                                order.genOrderError = sku;
                                                // An unmapped item stops this pass as well. The
                                                // genOrderError set here prevents the file from
                                                // being marked done at the end.
                                                break;
                                            }
                                            amount = decimal.Parse(temp.Rows[i]["销售金额"].ToString());
                                            qty = int.Parse(temp.Rows[i]["销售数量"].ToString());
                                            int newqty = qty;
                                            if (qty == 0)
                                            {
                                                continue;
                                            }

                                            bool needsplit = UMOrderBLL.Instance.GetSkunSplitStat(ukskun);
                                            if (needsplit)
                                            {
                                                //分解sku
                                                DataTable dt = UMOrderBLL.Instance.GetSplitSku(ukskun, amount * 10000, qty);
                                                if (dt.Rows.Count > 0)
                                                {
                                                    foreach (DataRow dr in dt.Rows)
                                                    {
                                                        newqty = int.Parse(dr["qty"].ToString());
                                                        amount = decimal.Parse(dr["price"].ToString()) * newqty;
                                                        itemskun = dr["sku"].ToString();
                                                        // The lambda reads the field itemskun, which is
                                                        // assigned on the line above, so the comparison uses
                                                        // the component just read.
                                                        spitItem spitItem = spititems.Find(aa =>
                                                        {
                                                            if (aa._skun == itemskun)
                                                                return true;
                                                            else
                                                                return false;
                                                        });
                                                        if (spitItem == null)
                                                        {
                                                            spitItem nItem = new spitItem(itemskun, newqty, amount);
                                                            spititems.Add(nItem);
                                                        }
                                                        else
                                                        {
                                                            // Components that repeat across rows are summed.
                                                            // Entries (S, 2, price 50) and then (S, 1, price 50)
                                                            // give quantity 3, amount 150 and _price round(150 /
                                                            // 3, 4) = 50.
                                                            spitItem._qty += newqty;
                                                            spitItem._amount += amount;
                                                            spitItem._price = decimal.Round(spitItem._amount / spitItem._qty, 4);
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }

                                // Merges each component into the orders. If list has orders, every
                                // order that already has a line with that SKU is updated. If none
                                // has it, a new line goes into the current order object, once. If
                                // list is empty, only the current order object is searched or
                                // extended.
                                foreach (spitItem sitem in spititems)
                                {
                                    if (list.Count > 0)
                                    {
                                        // missing is worked out once per component, before the
                                        // loop, so adding the line in the loop does not change it
                                        // for later orders.
                                        bool missing = !list.Exists(o => o.item_list.Exists(x => x.skun == sitem._skun));
                                        foreach (Order the in list)
                                        {
                                            OrderItem ta = the.item_list.Find(a =>
                                            {
                                                if (a.skun == sitem._skun)
                                                    return true;
                                                else
                                                    return false;
                                            });
                                            if (ta != null)
                                            {
                                                int qty = ta.item_Count + sitem._qty;
                                                if (qty == 0)
                                                {
                                                    order.item_list.Remove(ta);
                                                }
                                                else
                                                {
                                                    // The combined unit price is the component amount
                                                    // plus the old line value, divided by the new count.
                                                    // A line of 2 at 40 plus a component of 3 with
                                                    // amount 150 gives round((150 + 80) / 5, 4) = 46 for
                                                    // 5 units.
                                                    ta.item_RetailPrice = decimal.Round((sitem._amount + ta.item_RetailPrice * (Math.Abs(ta.item_Count))) / (ta.item_Count + sitem._qty), 4);
                                                    ta.item_Count = ta.item_Count + sitem._qty;
                                                }

                                            }
                                            else if (missing)
                                            {
                                                int qty = sitem._qty;
                                                // A positive component quantity gives unit price
                                                // amount / qty. A negative one passes the amount
                                                // negated, so qty -2 with _amount -100 gives
                                                // round(100 / -2, 4) = -50. A zero quantity adds
                                                // nothing.
                                                if (qty > 0)
                                                {
                                                    OrderItem ot = GetOrderItem(sitem._skun, qty, sitem._amount);
                                                    order.item_list.Add(ot);
                                                    order.totalCash += ot.item_RetailPrice * ot.item_Count;
                                                }
                                                else if (qty < 0)
                                                {
                                                    OrderItem ot = GetOrderItem(sitem._skun, qty, -sitem._amount);
                                                    order.item_list.Add(ot);
                                                    order.totalCash += ot.item_RetailPrice * ot.item_Count;
                                                }
                                                // After the missing line has been added to the
                                                // current order, the scan stops, so the component is
                                                // added once and not once per order.
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        OrderItem ta = order.item_list.Find(a =>
                                        {
                                            if (a.skun == sitem._skun)
                                                return true;
                                            else
                                                return false;
                                        });
                                        if (ta != null)
                                        {
                                            int qty = ta.item_Count + sitem._qty;
                                            if (qty == 0)
                                            {
                                                order.item_list.Remove(ta);
                                            }
                                            else
                                            {
                                                ta.item_RetailPrice = decimal.Round((sitem._amount + ta.item_RetailPrice * (Math.Abs(ta.item_Count))) / (ta.item_Count + sitem._qty), 4);
                                                ta.item_Count = ta.item_Count + sitem._qty;
                                            }

                                        }
                                        else
                                        {
                                            int qty = sitem._qty;
                                            if (qty > 0)
                                            {
                                                OrderItem ot = GetOrderItem(sitem._skun, qty, sitem._amount);
                                                order.item_list.Add(ot);
                                                order.totalCash += ot.item_RetailPrice * ot.item_Count;
                                            }
                                            else if (qty < 0)
                                            {
                                                OrderItem ot = GetOrderItem(sitem._skun, qty, -sitem._amount);
                                                order.item_list.Add(ot);
                                                order.totalCash += ot.item_RetailPrice * ot.item_Count;
                                            }
                                        }
                                    }
                                }

                                // The file is renamed as done only if the current order object
                                // carries no genOrderError. An unmapped item in either pass leaves
                                // the file for the next run.
                                if (string.IsNullOrEmpty(order.genOrderError))
                                    File.Move(sourceFile, Path.GetDirectoryName(sourceFile) + "\\(已完成)" + Path.GetFileName(sourceFile));
                            }
                            catch (Exception ex)
                            {
                                // On any failure the orders taken from this file are dropped, and
                                // the orders gathered from earlier files are kept.
                                list.RemoveRange(listCount, list.Count - listCount);

                                StringBuilder error = new StringBuilder();
                                error.AppendLine("<span>SUNING拉单错误信息:");
                                error.AppendLine("</br>");
                                error.AppendLine("错误:" + ex.Message);
                                error.AppendLine("</br>");
                                error.AppendLine("文件:" + sourceFile.ToString());
                                error.AppendLine("</br>");
                                error.AppendLine("</span>");

                                SystemFunction.SendMail(
                                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "F"),
                                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "C"),
                                    SuNingSOPSetting.UNION_MALL_ID + "拉单错误信息", error.ToString());
                            }
                        }
                    }
            }

            return list;
        }

        /// <summary>
        /// List.Find predicate that matches on item_code equal to the itemCode field. It returns
        /// false for every item while that field is null.
        /// </summary>
        private bool ItemFinder(OrderItem item)
        {
            bool returnV = false;
            if (item.item_code == itemCode)
            {
                returnV = true;
            }
            return returnV;
        }
        /// <summary>
        /// Builds one order line from a code, a quantity and a line total. A 12-character code
        /// becomes 15 characters by inserting "001" after the eighth character, so "ABCDEFGH1234"
        /// becomes "ABCDEFGH0011234". The unit price is amount / qty rounded to four places, e.g.
        /// 100 / 3 = 33.3333. A quantity of zero throws DivideByZeroException. skun is set equal to
        /// the final item_code.
        /// </summary>
        private OrderItem GetOrderItem(string skun, int qty, decimal amount)
        {
            OrderItem t = new OrderItem();
            t.item_AdjustPrice = 0;
            if (skun.Length == 12)
            {
                t.item_code = skun.Substring(0, 8) + "001" + skun.Substring(8, 4);
            }
            else
            {
                t.item_code = skun;
            }
            t.item_Count = qty;
            t.item_DetailLink = string.Empty;
            t.item_name = string.Empty;
            t.item_RetailPrice = decimal.Round(amount / qty, 4);
            t.skun = t.item_code;
            return t;
        }
        /// <summary>
        /// Predicate for List.Find. It matches the deal_code equal to the findDealCode field, so
        /// that field must be set before each search.
        /// </summary>
        public bool FindOrder(Order order)
        {
            return order.deal_code == findDealCode;
        }

        //沿用旧流程(弃用)
        public void GenADJSaleSuNing(string BatchID)
        {
            //生成调整销售
            string orderid = string.Empty;
            decimal totalAmount;
            totalAmount = (decimal)0;
            Order order = new Order();
            // The new internal order ID is reserved before the difference data is loaded, so it is
            // used even if loading fails later.
            orderid = OrderManager.Instance.GenNewUnionMallOrderID();

            SuNingSOPStatement sop = new SuNingSOPStatement();

            // The first table returned by ShowDiffSales for the batch supplies one line per row:
            // code tdskun, amount tdamnt and quantity tdtqty. Rows are not merged. totalCash is
            // the plain sum of tdamnt.
            DataSet ds = sop.ShowDiffSales(BatchID);
            DataTable dtinventory = ds.Tables[0];
            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;
            // deal_code is an empty string, so this order has no marketplace code linked to it.
            order.deal_code = string.Empty;
            order.shop = "CID06";
            order.crid = "999";
            order.employee = "operation";
            order.buyer_name = SuNingSOPSetting.UNION_MALL_EMAIL;
            order.buyer_uin = SuNingSOPSetting.UNION_MALL_EMAIL;
            order.buyerRemark = string.Empty;
            order.city = "广州";
            order.create_time = DateTime.Now.ToShortDateString().ToString();
            order.cuponfee = 0;
            order.dealPayTypeDesc = "工商银行银行转账";
            order.district = "";
            order.freight = 0;
            order.pay_time = DateTime.Now.ToShortDateString().ToString();
            order.province = "广东省";
            order.receive_addr = "广东省 广州";
            order.receive_mobile = string.Empty;
            order.receive_name = SuNingSOPSetting.UNION_MALL_EMAIL;
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = SuNingSOPSetting.UNION_MALL_EMAIL;
            foreach (DataRow dr in dtinventory.Rows)
            {
                string sku = dr["tdskun"].ToString();
                decimal amount = decimal.Parse(dr["tdamnt"].ToString());
                int qty = int.Parse(dr["tdtqty"].ToString());
                totalAmount = totalAmount + amount;
                OrderItem ot = GetOrderItem(sku, qty, amount);
                order.item_list.Add(ot);
            }
            order.totalCash = totalAmount;


            // The steps run in order: save the order, record the batch ID as property "ALTER",
            // write the sales transaction, then call GenCrctdr for today with "999". If any step
            // throws, the ones after it do not run.
            MyController.SaveOrder(order, orderid, SuNingSOPSetting.UNION_MALL_ID);
            OrderManager.Instance.SaveOrderPropertye(orderid, "ALTER", BatchID);
            MyController.SaveSaleTransection(order, orderid);
            MyController.GenCrctdr("CID06", "999", DateTime.Parse(DateTime.Now.ToShortDateString()));

            // The batch is closed only after every step above has succeeded. A failure before this
            // line leaves the batch open.
            sop.CloseBatchID(BatchID);

        }
        #endregion
        #endregion

        #region  API获取订单列表
        /// <summary>
        /// Collects order codes in the given status from the last month using JSON requests with
        /// 100 orders per page. pageTotal is read from the first response. Pages 2 to pageTotal are
        /// then requested in turn, and any page whose response contains "error_code" is skipped. If
        /// the first request fails, the result is empty.
        /// </summary>
        public List<Order> GetNowOrderListApi(string stat = "10")
        {
            List<Order> list = new List<Order>();

            string stime = "";
            string etime = "";

            stime = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd HH:mm:ss");
            etime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            string context = "{\"sn_request\": {\"sn_body\": {\"orderQuery\": {\"startTime\": \"" + stime + "\",\"endTime\": \"" + etime + "\",\"orderStatus\": \"" + stat + "\",\"pageNo\": \"1\",\"pageSize\":\"100\"}}}}";
            string res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.order.query", context);

            if (!res.Contains("error_code"))
            {
                JObject jo = (JObject)JObject.Parse(res)["sn_responseContent"];

                // The count comes from sn_head.pageTotal. A value of 1 or less means only the
                // first page is read.
                int total = int.Parse(Tools.Instance.Analysis(jo["sn_head"]["pageTotal"].ToString()));
                //解析字段 
                JObject userObject = (JObject)JObject.Parse(res)["sn_responseContent"]["sn_body"];
                JArray jsonarray = JArray.Parse(userObject["orderQuery"].ToString());
                for (var i = 0; i < jsonarray.Count; i++)
                {
                    Order o = new Order();
                    o.deal_code = Tools.Instance.Analysis(jsonarray[i]["orderCode"].ToString());
                    list.Add(o);
                }

                if (total > 1)
                {
                    // j goes from 1 to total - 1 and asks for pageNo j + 1, so with total 3 the
                    // pages requested are 2 and 3 after page 1.
                    for (int j = 1; j < total; j++)
                    {
                        context = "{\"sn_request\": {\"sn_body\": {\"orderQuery\": {\"startTime\": \"" + stime + "\",\"endTime\": \"" + etime + "\",\"orderStatus\": \"" + stat + "\",\"pageNo\": \"" + (j + 1).ToString() + "\",\"pageSize\":\"100\"}}}}";
                        res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.order.query", context);
                        if (!res.Contains("error_code"))
                        {
                            //解析字段 
                            userObject = (JObject)JObject.Parse(res)["sn_responseContent"]["sn_body"];
                            jsonarray = JArray.Parse(userObject["orderQuery"].ToString());
                            for (var i = 0; i < jsonarray.Count; i++)
                            {
                                Order o = new Order();
                                o.deal_code = Tools.Instance.Analysis(jsonarray[i]["orderCode"].ToString());
                                list.Add(o);
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Gets the order codes in the given status from the last 25 days through the SDK's
        /// OrdercodeQueryRequest, with no paging fields set. Each returned code becomes an Order
        /// with only deal_code filled in. On a respError the result is an empty list.
        /// </summary>
        public List<Order> GetNowOrderCodeListApi(string stat = "10")
        {
            List<Order> list = new List<Order>();

            string stime = "";
            string etime = "";

            stime = DateTime.Now.AddDays(-25).ToString("yyyy-MM-dd HH:mm:ss");
            etime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            var request = new suning_api_sdk.BizRequest.CustomTransactionRequest.OrdercodeQueryRequest();
            request.startTime = stime;
            request.endTime = etime;
            request.orderStatus = stat;

            suning_api_sdk.BizResponse.CustomTransactionResponse.OrdercodeQueryResponse response = UnionMallSync.SuNing.SuNingSOPApics.Instance.Client.Execute(request);

            // Logs "Y" on success and the platform error code otherwise, so an empty run can be
            // told apart from a failed call.
            Log("订单列表返回状态:" + (response.respError == null ? "Y" : response.respError.error_code));
            if (response.respError == null)
            {
                for (var i = 0; i < response.orderCode.Count; i++)
                {
                    Order o = new Order();
                    o.deal_code = Tools.Instance.Analysis(response.orderCode[i]);
                    list.Add(o);
                }
            }
            return list;
        }
        #endregion

        #region API订单历史单号查询
        /// <summary>
        /// Lists historical order codes between the caller's two times, using the same paging
        /// scheme as GetNowOrderListApi. Each result carries only deal_code, and pages whose
        /// response contains "error_code" are skipped.
        /// </summary>
        public List<Order> GetOldOrderListApi(DateTime stime, DateTime etime)
        {
            List<Order> list = new List<Order>();

            string satime = "";
            string eatime = "";

            satime = stime.ToString("yyyy-MM-dd HH:mm:ss");
            eatime = etime.ToString("yyyy-MM-dd HH:mm:ss");

            string context = "{\"sn_request\": {\"sn_body\": {\"historyOrderQuery\": {\"startTime\": \"" + satime + "\",\"endTime\": \"" + eatime + "\",\"pageNo\": \"1\",\"pageSize\":\"100\"}}}}";
            string res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.historyorder.query", context);

            if (!res.Contains("error_code"))
            {
                JObject jo = (JObject)JObject.Parse(res)["sn_responseContent"];

                int total = int.Parse(Tools.Instance.Analysis(jo["sn_head"]["pageTotal"].ToString()));
                //解析字段 
                JObject userObject = (JObject)JObject.Parse(res)["sn_responseContent"]["sn_body"];
                JArray jsonarray = JArray.Parse(userObject["orderQuery"].ToString());
                for (var i = 0; i < jsonarray.Count; i++)
                {
                    Order o = new Order();
                    o.deal_code = Tools.Instance.Analysis(jsonarray[i]["orderCode"].ToString());
                    list.Add(o);
                }

                if (total > 1)
                {
                    for (int j = 1; j < total; j++)
                    {
                        context = "{\"sn_request\": {\"sn_body\": {\"historyOrderQuery\": {\"startTime\": \"" + satime + "\",\"endTime\": \"" + eatime + "\",\"pageNo\": \"" + (j + 1).ToString() + "\",\"pageSize\":\"100\"}}}}";
                        res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.historyorder.query", context);
                        if (!res.Contains("error_code"))
                        {
                            //解析字段 
                            userObject = (JObject)JObject.Parse(res)["sn_responseContent"]["sn_body"];
                            jsonarray = JArray.Parse(userObject["orderQuery"].ToString());
                            for (var i = 0; i < jsonarray.Count; i++)
                            {
                                Order o = new Order();
                                o.deal_code = Tools.Instance.Analysis(jsonarray[i]["orderCode"].ToString());
                                list.Add(o);
                            }
                        }
                    }
                }
            }
            return list;
        }
        #endregion

        #region 下载订单详情
        /// <summary>
        /// Imports one marketplace order. Its details are read by GetOrderDetail_New. An API error
        /// is mailed together with order.Remark. An order with lines whose code has no internal ID
        /// is saved, and a nonzero CodPrice is also stored as property "CODPM". A code already
        /// imported is added to OrderController.SucceedOrderList. Any exception is only logged with
        /// flag "F".
        /// </summary>
        public void DownLoadOrderDetail(string tid)
        {

            Order order = new Order();
            order.deal_code = tid;

            try
            {
                GetOrderDetail_New(ref order);

                if (!string.IsNullOrEmpty(order.genOrderError))
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>" + SuNingSOPSetting.UNION_MALL_ID + "拉单出错:" + order.genOrderError);
                    builder.AppendLine("</br>");
                    builder.AppendLine(SuNingSOPSetting.UNION_MALL_ID + "订单号:" + order.deal_code);
                    builder.AppendLine("</br>");
                    builder.AppendLine("订单详细:" + order.Remark);
                    builder.AppendLine("</span>");

                    SystemFunction.SendMail(
                        Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "C"),
                        SuNingSOPSetting.UNION_MALL_ID + "拉单出错", builder.ToString());
                }
                else
                {

                    // genOrderError is already known to be empty in this branch, so the test that
                    // decides is the item count. An order with no lines goes to the log below.
                    if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                    {
                        string orderID = OrderManager.Instance.GetGenedOrderID(SuNingSOPSetting.UNION_MALL_ID, order.deal_code);

                        if (string.IsNullOrEmpty(orderID))
                        {
                            orderID = OrderManager.Instance.GenNewUnionMallOrderID();

                            Log(SuNingSOPSetting.UNION_MALL_ID + "拉单开始:" + orderID + ":" + order.deal_code);
                            MyController.SaveOrder(order, orderID, SuNingSOPSetting.UNION_MALL_ID);
                            if (order.CodPrice != 0)
                            {
                                // Runs only after SaveOrder has succeeded, so the property always
                                // belongs to an order that exists.
                                OrderManager.Instance.SaveOrderPropertye(orderID, "CODPM", order.CodPrice.ToString());
                            }
                            Log(SuNingSOPSetting.UNION_MALL_ID + "拉单完成:" + orderID + ":" + order.deal_code);
                        }
                        else
                        {
                            OrderController.SucceedOrderList.Add(order.deal_code);
                        }                        
                    }
                    else
                    {
                        Log(SuNingSOPSetting.UNION_MALL_ID + "调用API失败错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message, "F");
            }            
        }

        #region 旧订单详情解析
        /// <summary>
        /// Fills an order from the JSON response of suning.custom.order.get. If the response
        /// contains "error_code", the whole text goes into genOrderError. Otherwise the buyer,
        /// invoice and receiver fields are set, province, city and district are looked up from
        /// codes with an address fallback, and one OrderItem is added per detail line while
        /// freight, paid cash and discounts are summed.
        /// </summary>
        public void GetOrderDetail(ref Order order)
        {
            string context = "{\"sn_request\": {\"sn_body\": {\"orderGet\": {\"orderCode\":\"" + order.deal_code + "\"}}}}";
            string res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.order.get", context);

            if (res.Contains("error_code"))
            {
                order.genOrderError = res;
            }
            else
            {
                //解析字段 
                JObject userObject = (JObject)JObject.Parse(res)["sn_responseContent"]["sn_body"]["orderGet"];

                order.buyer_name = Tools.Instance.Analysis(userObject["customerName"].ToString());
                string temail = Tools.Instance.Analysis(userObject["userName"].ToString());
                // A userName without "@" is replaced by the mobile number followed by a fixed mail
                // suffix, so buyer_uin always has an address form.
                if (temail.Contains("@"))
                    order.buyer_uin = temail;
                else
                    order.buyer_uin = Tools.Instance.Analysis(userObject["mobNum"].ToString()) + "@shop.example";


                order.dealPayTypeDesc = "工商银行银行转账";
                order.create_time = Tools.Instance.Analysis(userObject["orderSaleTime"].ToString());
                order.pay_time = Tools.Instance.Analysis(userObject["orderSaleTime"].ToString());

                order.invo_title = Tools.Instance.Analysis(userObject["invoiceHead"].ToString());
                if (!string.IsNullOrEmpty(order.invo_title))
                {
                    order.invoice_info = "发票抬头:" + order.invo_title + " 明细";
                }

                order.receive_mobile = Tools.Instance.Analysis(userObject["mobNum"].ToString().Trim());
                order.receive_name = Tools.Instance.Analysis(userObject["customerName"].ToString().Trim());
                order.receive_tel = "";
                order.receive_postcode = "000000";

                string address = Tools.Instance.Analysis(userObject["customerAddress"].ToString().Trim());
                order.receive_addr = address;

                string provinceCode = Tools.Instance.Analysis(userObject["provinceCode"].ToString().Trim());
                string cityCode = Tools.Instance.Analysis(userObject["cityCode"].ToString().Trim());
                string districtCode = "";
                // A missing or unreadable districtCode leaves an empty string, and the lookup then
                // uses province and city codes only.
                try
                {
                    districtCode = Tools.Instance.Analysis(userObject["districtCode"].ToString().Trim());
                }
                catch
                {

                }

                DataTable dt = new DataTable();
                if (string.IsNullOrEmpty(districtCode))
                {
                    dt = Tools.Instance.GetSuningCity("CN", provinceCode, cityCode, "");
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        order.province = dt.Rows[0]["scpnam"].ToString();
                        order.city = dt.Rows[0]["sccnam"].ToString();
                        order.district = "";
                    }
                }
                else
                {
                    dt = Tools.Instance.GetSuningCity("CN", provinceCode, cityCode, districtCode);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        order.province = dt.Rows[0]["scpnam"].ToString();
                        order.city = dt.Rows[0]["sccnam"].ToString();
                        order.district = dt.Rows[0]["scdnam"].ToString();
                    }
                }

                // Fallback when the lookup gave no city: the address is split on 市 and then on 省.
                // "A省B市C区" gives province "A" and city "B市". "B市C区" gives province "XXX" and city
                // "B市". An address with no 市 gives "XXX" for both.
                if (string.IsNullOrEmpty(order.city))
                {
                    if (address.Contains("市"))
                    {
                        string[] ps = address.Split('市');
                        string[] ss = ps[0].Split('省');
                        if (ss.Length > 1)
                        {
                            order.province = ss[0];
                            order.city = ss[1] + "市";
                        }
                        else
                        {
                            order.province = "XXX";
                            order.city = ss[0] + "市";
                        }

                    }
                    else
                    {
                        order.province = "XXX";
                        order.city = "XXX";
                    }
                }

                decimal freight = 0;                //运费总和
                decimal totalCash = 0;              //实收金额总和
                decimal cuponfee_nocalc = 0;           //优惠总金额
                JArray jsonarray = (JArray)userObject["orderDetail"];

                for (var i = 0; i < jsonarray.Count; i++)
                {
                    string skun = "";
                    try
                    {
                        skun = Tools.Instance.Analysis(jsonarray[i]["itemCode"].ToString().Trim());
                    }
                    catch
                    {
                        skun = "";
                    }
                    string itemID = Tools.Instance.Analysis(jsonarray[i]["productCode"].ToString().Trim());
                    string rid = Tools.Instance.Analysis(jsonarray[i]["orderLineNumber"].ToString().Trim());
                    if (string.IsNullOrEmpty(skun))
                    {
                        skun = Tools.Instance.Analysis(jsonarray[i]["productCode"].ToString().Trim());

                    }
                    // A 12-character code is converted by ChangeBarcodeSkun. Any code that is
                    // still not 15 characters long is mapped through GetGIOSkuByUnimallItem, and
                    // productCode is used when that mapping returns nothing.
                    if (skun.Length == 12)
                    {
                        skun = Tools.Instance.ChangeBarcodeSkun(skun);
                    }

                    if (skun.Length != 15)
                    {
                        skun = UMProductBLL.Instance.GetGIOSkuByUnimallItem(skun, SuNingSOPSetting.UNION_MALL_ID);
                    }
                    if (string.IsNullOrEmpty(skun))
                        skun = itemID;
                    // The unit amount adds the coupon back onto the paid amount. payAmount 90 with
                    // coupon 10 and saleNum 2 gives 50 per unit. totalCash grows by 90 only, and
                    // cuponfee_nocalc grows by 10 plus the voucher amount.
                    decimal amount = decimal.Parse(Tools.Instance.Analysis(jsonarray[i]["payAmount"].ToString())) + decimal.Parse(Tools.Instance.Analysis(jsonarray[i]["coupontotalMoney"].ToString()));
                    string name = Tools.Instance.Analysis(jsonarray[i]["productName"].ToString());
                    int qty = int.Parse(decimal.Parse(Tools.Instance.Analysis(jsonarray[i]["saleNum"].ToString())).ToString("G0"));

                    amount /= qty;
                    order.item_list.Add(new OrderItem(skun, 0, amount, qty, rid, itemID));

                    totalCash += decimal.Parse(Tools.Instance.Analysis(jsonarray[i]["payAmount"].ToString().Trim()));
                    freight += decimal.Parse(Tools.Instance.Analysis(jsonarray[i]["transportFee"].ToString().Trim()));
                    cuponfee_nocalc += decimal.Parse(Tools.Instance.Analysis(jsonarray[i]["vouchertotalMoney"].ToString()));
                    cuponfee_nocalc += decimal.Parse(Tools.Instance.Analysis(jsonarray[i]["coupontotalMoney"].ToString()));
                }

                order.freight = freight;
                order.totalCash = totalCash;
                order.cuponfee_nocalc = cuponfee_nocalc;

            }
        }
        #endregion

        #region 新订单详情解析
        /// <summary>
        /// SDK version of GetOrderDetail that fills the order from OrderGetResponse. On respError
        /// only genOrderError is set, to the error code. It differs from the JSON version in two
        /// ways: it falls back to the response's province, city and district names before parsing
        /// the address, and it replaces a city name containing 直辖 with the district name.
        /// </summary>
        public void GetOrderDetail_New(ref Order order)
        {
            var request = new suning_api_sdk.BizRequest.CustomTransactionRequest.OrderGetRequest();

            request.orderCode = order.deal_code;

            suning_api_sdk.BizResponse.CustomTransactionResponse.OrderGetResponse response = UnionMallSync.SuNing.SuNingSOPApics.Instance.Client.Execute(request);

            if (response.respError != null)
            {
                order.genOrderError = response.respError.error_code;
            }
            else
            {

                order.buyer_name = response.customerName;
                string temail = response.userName;
                if (temail.Contains("@"))
                    order.buyer_uin = temail;
                else
                    order.buyer_uin = response.mobNum + "@shop.example";


                order.dealPayTypeDesc = "工商银行银行转账";
                order.create_time = response.orderSaleTime;
                order.pay_time = response.orderSaleTime;

                order.invo_title = response.invoiceHead;
                if (!string.IsNullOrEmpty(order.invo_title))
                {
                    order.invoice_info = "发票抬头:" + order.invo_title + " 明细";
                }

                order.receive_mobile = response.mobNum;
                order.receive_name = response.customerName;
                order.receive_tel = "";
                order.receive_postcode = "000000";

                string address = response.customerAddress;
                order.receive_addr = address;

                string provinceCode = response.provinceCode;
                string cityCode = response.cityCode;
                string districtCode = "";
                try
                {
                    // A null districtCode becomes an empty string, so the code-only lookup branch
                    // below is chosen.
                    districtCode = response.districtCode == null ? "" : response.districtCode;
                }
                catch
                {

                }

                DataTable dt = new DataTable();
                if (string.IsNullOrEmpty(districtCode))
                {
                    dt = Tools.Instance.GetSuningCity("CN", provinceCode, cityCode, "");
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        order.province = dt.Rows[0]["scpnam"].ToString();
                        order.city = dt.Rows[0]["sccnam"].ToString();
                        order.district = "";
                    }
                }
                else
                {
                    dt = Tools.Instance.GetSuningCity("CN", provinceCode, cityCode, districtCode);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        order.province = dt.Rows[0]["scpnam"].ToString();
                        order.city = dt.Rows[0]["sccnam"].ToString();
                        order.district = dt.Rows[0]["scdnam"].ToString();
                    }
                }
                // When the code lookup gives no city, the names sent in the response are used, and
                // their surrounding spaces are trimmed.
                if (string.IsNullOrEmpty(order.city))
                {
                    //城市为空，以细化地址为准
                    order.province = response.provinceName.Trim();
                    order.city = response.cityName.Trim();
                    order.district = response.districtName.Trim();
                }

                // A city value containing 直辖 is replaced by the district, and the district is then
                // cleared.
                if (order.city.Contains("直辖"))
                {
                    order.city = order.district;
                    order.district = "";
                }

                // Last fallback, parsing the address as in GetOrderDetail. It runs only when
                // neither the lookup nor the response names gave a city.
                if (string.IsNullOrEmpty(order.city))
                {
                    if (address.Contains("市"))
                    {
                        string[] ps = address.Split('市');
                        string[] ss = ps[0].Split('省');
                        if (ss.Length > 1)
                        {
                            order.province = ss[0];
                            order.city = ss[1] + "市";
                        }
                        else
                        {
                            order.province = "XXX";
                            order.city = ss[0] + "市";
                        }

                    }
                    else
                    {
                        order.province = "XXX";
                        order.city = "XXX";
                    }
                }


                decimal freight = 0;                //运费总和
                decimal totalCash = 0;              //实收金额总和
                decimal cuponfee_nocalc = 0;           //优惠总金额

                for (var i = 0; i < response.orderDetail.Count; i++)
                {
                    string skun = "";
                    try
                    {
                        skun = response.orderDetail[i].itemCode;
                    }
                    catch
                    {
                        skun = "";
                    }
                    string itemID = response.orderDetail[i].productCode;
                    string rid = response.orderDetail[i].orderLineNumber;
                    if (string.IsNullOrEmpty(skun))
                    {
                        skun = response.orderDetail[i].productCode;

                    }
                    // The code rules match GetOrderDetail: barcode conversion for 12 characters,
                    // mapping for any length other than 15, and productCode as the last resort.
                    if (skun.Length == 12)
                    {
                        skun = Tools.Instance.ChangeBarcodeSkun(skun);
                    }

                    if (skun.Length != 15)
                    {
                        skun = UMProductBLL.Instance.GetGIOSkuByUnimallItem(skun, SuNingSOPSetting.UNION_MALL_ID);
                    }
                    if (string.IsNullOrEmpty(skun))
                        skun = itemID;
                    // Same sums as the JSON version. The unit amount is paid plus coupon per unit,
                    // totalCash counts paid amounts only, and both voucher and coupon amounts go
                    // into cuponfee_nocalc.
                    decimal amount = decimal.Parse(response.orderDetail[i].payAmount) + decimal.Parse(response.orderDetail[i].coupontotalMoney);
                    string name = response.orderDetail[i].productName;
                    int qty = int.Parse(decimal.Parse(response.orderDetail[i].saleNum).ToString("G0"));

                    amount /= qty;
                    order.item_list.Add(new OrderItem(skun, 0, amount, qty, rid, itemID));

                    totalCash += decimal.Parse(response.orderDetail[i].payAmount);
                    freight += decimal.Parse(response.orderDetail[i].transportFee);
                    cuponfee_nocalc += decimal.Parse(response.orderDetail[i].vouchertotalMoney);
                    cuponfee_nocalc += decimal.Parse(response.orderDetail[i].coupontotalMoney);
                }

                order.freight = freight;
                order.totalCash = totalCash;
                order.cuponfee_nocalc = cuponfee_nocalc;

            }
        }
        #endregion

        #region 订单备注获取
        /// <summary>
        /// Sends an orderNote query for one order code through invokeApi with method
        /// suning.custom.ordernote.get. Nothing is returned to the caller.
        /// </summary>
        public void GetOrderRemark(string deal)
        {
            string context = "{\"sn_request\": {\"sn_body\": {\"orderNote\": {\"orderCode\":\"" + deal + "\"}}}}";
            string res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.ordernote.get", context);
        }
        #endregion

        #region 订单备注修改
        /// <summary>
        /// Sends the remark text and flag for one order with method suning.custom.ordernote.modify.
        /// The flag defaults to an empty string and the values are concatenated into the JSON as
        /// given.
        /// </summary>
        public void SetOrderRemark(string deal, string remark, string flag = "")
        {
            string context = "{\"sn_request\": {\"sn_body\": {\"orderNote\": {\"orderCode\":\"" + deal + "\",\"noteContent\":\"" + remark + "\",\"noteFlag\":\"" + flag + "\"}}}}";
            string res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.ordernote.modify", context);
        }
        #endregion

        #region 获取订单拆分倒计时
        /// <summary>
        /// Sends one orderCountDown query for an order code and a single productCode. The response
        /// stays in a local variable.
        /// </summary>
        public void GetOrderCountDown(string deal, string product)
        {
            string context = "{\"sn_request\": {\"sn_body\": {\"orderCountDown\": {\"orderCode\":\"" + deal + "\",\"countDown\":{\"productCode\":\"" + product + "\"}}}}}";
            string res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.ordercountdown.query", context);
        }
        #endregion

        #region 订单发货
        /// <summary>
        /// Returns the raw response text for page 1 of the carrier list, 50 entries per page. Later
        /// pages are not requested.
        /// </summary>
        public string GetExpressAll()
        {
            string context = "{\"sn_request\": {\"sn_body\": {\"logisticCompany\": {\"pageNo\":\"1\",\"pageSize\":\"50\"}}}}";
            string res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.logisticcompany.query", context);
            return res;
        }

        /// <summary>
        /// Sends a carrier query for one company name and returns nothing to the caller.
        /// </summary>
        public void GetExpress(string company)
        {
            string context = "{\"sn_request\": {\"sn_body\": {\"logisticCompany\": {\"companyName\":\"" + company + "\"}}}}";
            string res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.logisticcompany.get", context);
        }

        /// <summary>
        /// Posts a delivery for one order and one productCode with method orderdelivery.add only.
        /// Unlike SendGoodsConfirm, it does not retry with modify and does not report a failure.
        /// </summary>
        public void SendGoods(string deal, string express, string company, string product)
        {
            string context = "{\"sn_request\": {\"sn_body\": {\"orderDelivery\": {\"orderCode\":\"" + deal + "\",\"expressNo\":\"" + express + "\",\"expressCompanyCode\":\"" + company + "\",\"sendDetail\":{\"productCode\":\"" + product + "\"}}}}}";
            string res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.orderdelivery.add", context);
        }

        /// <summary>
        /// Sends a delay request for a tracking number and carrier code, with the date text placed
        /// into delayTime exactly as given.
        /// </summary>
        public void SetOrderDelay(string express, string company, string date)
        {
            string context = "{\"sn_request\": {\"sn_body\": {\"orderDelay\": {\"expressNo\":\"" + express + "\",\"expressCompanyCode\":\"" + company + "\",\"delayTime\":\"" + date + "\"}}}}";
            string res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.orderdelay.modify", context);
        }
        #endregion

        #region 国家、省、市、区获取
        /// <summary>
        /// Loads the platform's region list into the database. It queries nations by the name 中国,
        /// then requests the city list for each returned nation code and runs the stored procedure
        /// um_savesuningcity once per city row. The province, city, district and region codes and
        /// names are passed as parameters, and the connection string comes from appSettings key
        /// SQLConnection.
        /// </summary>
        public void Getproccitycode()
        {
            string context = "{\"sn_request\": {\"sn_body\": {\"nation\": {\"nationName\":\"中国\"}}}}";
            string res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.nation.query", context);

            //组合信息
            JArray nationArray = (JArray)JObject.Parse(res)["sn_responseContent"]["sn_body"]["nation"];
            for (var s = 0; s < nationArray.Count; s++)
            {
                string nationCode = Tools.Instance.Analysis(nationArray[s]["nationCode"].ToString());

                context = "{\"sn_request\": {\"sn_body\": {\"city\": {\"nationCode\":\"" + nationCode + "\"}}}}";
                res = UnionMallSync.SuNing.SuNingSOPApics.Instance.invokeApi("suning.custom.city.query", context);

                //组合信息
                JArray cityArray = (JArray)JObject.Parse(res)["sn_responseContent"]["sn_body"]["city"];


                for (var i = 0; i < cityArray.Count; i++)
                {
                    // The values are passed as SqlParameter objects, so none of them are written
                    // into the SQL text.
                    string sql = "EXEC um_savesuningcity @p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8";

                    DBClient.NonQuery(sql, new SqlParameter[] {
                        new SqlParameter("@p0", nationCode ?? string.Empty),
                        new SqlParameter("@p1", Tools.Instance.Analysis(cityArray[i]["provinceCode"].ToString()) ?? string.Empty),
                        new SqlParameter("@p2", Tools.Instance.Analysis(cityArray[i]["provinceName"].ToString()) ?? string.Empty),
                        new SqlParameter("@p3", Tools.Instance.Analysis(cityArray[i]["cityCode"].ToString()) ?? string.Empty),
                        new SqlParameter("@p4", Tools.Instance.Analysis(cityArray[i]["cityName"].ToString()) ?? string.Empty),
                        new SqlParameter("@p5", Tools.Instance.Analysis(cityArray[i]["districtCode"].ToString()) ?? string.Empty),
                        new SqlParameter("@p6", Tools.Instance.Analysis(cityArray[i]["districtName"].ToString()) ?? string.Empty),
                        new SqlParameter("@p7", Tools.Instance.Analysis(cityArray[i]["regionCode"].ToString()) ?? string.Empty),
                        new SqlParameter("@p8", Tools.Instance.Analysis(cityArray[i]["regionName"].ToString()) ?? string.Empty) }, ConfigurationManager.AppSettings["SQLConnection"].ToString());

                }
            }
        }
        #endregion
        #endregion

    }




}
