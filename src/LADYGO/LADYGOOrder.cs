/*
 * Imports sales from a spreadsheet dropped into a configured folder and saves them as orders.
 * Download runs DownLoadOrder, which stamps processTime and asks GetOrderList for the first
 * unprocessed file. ConvertDT reads that file sheet by sheet, GenOrder turns it into orders, and
 * the file is then renamed so later runs skip it. GenOrder merges rows per skun, lets a stored
 * procedure give each row a group number, and cuts orders at each group change or at 200 items.
 * SaveOrder stores each valid order and its sales transaction once per deal code, and mails
 * problems and a summary that uses processTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;
using Tiger.Common;

namespace UnionMallSync.LADYGO
{
    public class LADYGOOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Set when a download starts; SaveOrder subtracts it from the current time for the summary
        /// mail.
        /// </summary>
        DateTime processTime;
        OrderController myController;

        #region ISyncOrder 成员

        public void SaveOrder()
        {
            throw new NotImplementedException();
        }

        public void Download()
        {
            DownLoadOrder();
        }

        public void Adjut()
        {
           
        }

        public void Completed(string OrderID)
        {
            throw new NotImplementedException();
        }

        public void Cancel()
        {
            throw new NotImplementedException();
        }

        public void Cancel(string orderid)
        {
           
        }

        public void Refund()
        {
            throw new NotImplementedException();
        }

        public void ClearSendGood()
        {
            throw new NotImplementedException();
        }

        public void GotAPayment(string OrderID)
        {
            throw new NotImplementedException();
        }

        public void VerifyOrder(string OrderID)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region private

        private void DownLoadOrder()
        {
            string location = LADYGOSetting.UNION_MALL_PATH;
            processTime = DateTime.Now;
            //fetch the order
            List<Order> OrderList = GetOrderList(location);

            Log("丽人购拉单开始:订单数量总计:" + (OrderList != null ? OrderList.Count.ToString() : "0"));

            if (OrderList != null)
                SaveOrder(OrderList);
        }

        private List<Order> GetOrderList(string location)
        {
            List<Order> ol = new List<Order>();
            // The entries include folders, which the File.Exists check below drops. Names that
            // start with the done prefix were processed by an earlier run and are skipped.
            string[] FILEs = Directory.GetFileSystemEntries(location);
            foreach (string FILE in FILEs)
            {
                if (Path.GetFileName(FILE).StartsWith("(已完成)"))
                {
                    continue;
                }
                int extensionindex = FILE.IndexOf(".");
                if (extensionindex > 0)
                {
                    string fileFolderPath = FILE;
                    if (File.Exists(fileFolderPath))
                    {
                        string po = "";
                        FileInfo fileInfo1 = new FileInfo(FILE);
                        // po is the file name up to its first dot, so ABC123.xlsx gives ABC123 and
                        // a.b.xlsx gives a. It becomes the prefix of every deal code.
                        po = fileInfo1.Name.Substring(0, fileInfo1.Name.IndexOf("."));
                        Log("丽人购拉单读取表格开始:");

                        DataSet ds = ConvertDT(fileFolderPath);
                        Log("丽人购拉单读取表格结束:");

                        Log("丽人购拉单读取订单列表开始:");
                        ol = GenOrder(ds, po);

                        Log("丽人购拉单读取订单列表结束:");
                        bool suc = true;
                        if (suc)
                        {
                            // The prefix marks the file as done. The rename happens only after
                            // GenOrder returns, so an exception while reading or building leaves
                            // the name unchanged and the file is tried again on the next run. The
                            // break limits each run to one file; with no usable file an empty list
                            // is returned.
                            File.Move(FILE, Path.GetDirectoryName(FILE) + "\\(已完成)" + Path.GetFileName(FILE));
                            Log("丽人购拉单移动EXCEL完成");
                            break;
                        }

                    }

                }
            }

            Log("丽人购拉单返回订单组");
            return ol;
        }

        /// <summary>
        /// Opens the workbook through the ACE OLE DB provider and loads each listed sheet into a
        /// table of the same name. HDR=Yes takes the first row as column names, which GenOrder
        /// relies on, and IMEX=1 reads mixed columns as text. A missing file gives an empty DataSet
        /// and a failure while filling gives null; the finally block closes the connection either
        /// way.
        /// </summary>
        DataSet ConvertDT(string filePath)
        {
            DataSet ExcelData = new DataSet();
            if (File.Exists(filePath))
            {
                string strConn = "Provider=Microsoft.ACE.OLEDB.12.0;" + "Data Source=" + filePath + ";" + "Extended Properties='Excel 12.0;HDR=Yes;IMEX=1';";
                System.Data.OleDb.OleDbConnection conn = null;
                conn = new System.Data.OleDb.OleDbConnection(strConn);
                conn.Open();
                DataSet ds = new DataSet();
                List<string> TableNameList = new List<string>();
                DataTable TableName = conn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });

                foreach (DataRow dr in TableName.Rows)
                {
                    // Index 2 of the Tables schema rowset is TABLE_NAME, the same column. A name
                    // containing "$" is kept only when it ends in "$", as worksheet names such as
                    // Sheet1$ do, so Sheet1$Print_Area is dropped. Names without "$" are kept.
                    if (dr["Table_Name"].ToString().Contains("$") && !dr[2].ToString().EndsWith("$"))
                        continue;
                    else
                    {
                        string tablename = dr["Table_Name"].ToString();
                        TableNameList.Add(tablename);
                    }
                }

                try
                {
                    for (int i = 0; i < TableNameList.Count; i++)
                    {
                        // Tables are added in list order, so ds.Tables[i] below is the table just
                        // added for TableNameList[i].
                        ds.Tables.Add(TableNameList[i]);
                        string tname = TableNameList[i];
                        string strExcel = "select * from [" + tname + "]";
                        System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter(strExcel, conn);
                        DataTable dt1 = ds.Tables[i];
                        myCommand.Fill(dt1);
                    }
                    ExcelData = ds;
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
            return ExcelData;
        }

        /// <summary>
        /// Reads the sheet 俪人购货品对账单$ and returns orders whose deal codes are po plus a running
        /// number from 1, each ending with a discount line. The sheet and column names used here
        /// must match the headers exactly, or the lookups throw.
        /// </summary>
        private List<Order> GenOrder(DataSet ds, string po)
        {
            List<Order> ol = new List<Order>();
            DataTable dt_temp = new DataTable();
            dt_temp.Columns.Add("skun");
            dt_temp.Columns.Add("price");
            dt_temp.Columns.Add("qty");
            dt_temp.Columns.Add("dist");
            DataRow[] drs = ds.Tables["俪人购货品对账单$"].Select("销售数<>0");
            decimal totalDisc = 0;
            foreach (DataRow dr in drs)
            {
                string skun = dr["商品条码"].ToString();
                skun = Tools.Instance.ChangeBarcodeSkun(skun);
                int qty = int.Parse(dr["销售数"].ToString());
                // Both amounts are divided by 0.75, so a 供货价 of 30 becomes 40, and an empty 活动分摊金额
                // counts as 0. Results with many decimals, such as 25 / 0.75 = 33.333…, are
                // rounded later in GetOrderItem.
                decimal dist = decimal.Parse(dr["活动分摊金额"].ToString() == "" ? "0" : dr["活动分摊金额"].ToString()) / 0.75m;
                totalDisc += dist;
                decimal price = decimal.Parse(dr["供货价"].ToString()) / 0.75m;
                if (qty != 0)
                {

                    // dt_temp holds one row per skun, and a repeated skun is merged into its
                    // existing row.
                    DataRow[] drs_temp = dt_temp.Select("skun='" + skun + "'");
                    if (drs_temp.Length > 0)
                    {
                        // Keeps a quantity-weighted average price for the merged skun. For
                        // example, 2 at 40 plus 1 at 10 gives (80 + 10) / 3 = 30 with a quantity
                        // of 3. The dist of every line for a repeated skun is added up.
                        int mergedQty = int.Parse(drs_temp[0]["qty"].ToString()) + qty;
                        // When the merged quantity is zero, for example 2 at 40 followed by a
                        // return of -2, the price stays at 40 and only qty and dist change.
                        if (mergedQty != 0)
                            drs_temp[0]["price"] = (decimal.Parse(drs_temp[0]["price"].ToString()) * (decimal)(int.Parse(drs_temp[0]["qty"].ToString()))
                                + price * qty) / mergedQty;
                        // This update must come after the price line, which uses the old qty as
                        // its weight.
                        drs_temp[0]["qty"] = int.Parse(drs_temp[0]["qty"].ToString()) + qty;
                        drs_temp[0]["dist"] = decimal.Parse(drs_temp[0]["dist"].ToString()) + dist;
                    }
                    else
                    {
                        DataRow dr_temp = dt_temp.NewRow();
                        dr_temp["skun"] = skun;
                        dr_temp["price"] = price;
                        dr_temp["qty"] = qty;
                        dr_temp["dist"] = dist;
                        dt_temp.Rows.Add(dr_temp);
                    }
                }
            }

            decimal totalOrderCash = 0;
            foreach (DataRow dr in dt_temp.Rows)
            {
                totalOrderCash += decimal.Parse(dr["price"].ToString()) * int.Parse(dr["qty"].ToString());
            }
            // dt_temp is written to a cache table, and the stored procedure ladygo_getorderlist is
            // called with that table's id. It returns rows with skun, price, qty, dist and seqn,
            // and the loop below reads each of those columns.
            int cacheID = SystemFunction.SaveCacheTable(dt_temp, Tools.tiger13eshopconn);
            DataTable cacheDT = DBClient.GetDBData("ladygo_getorderlist " + cacheID, Tools.tiger13eshopconn).Tables[0];
            Order o = new Order();

            o.item_list = new List<OrderItem>();
            o.genOrderError = string.Empty;
            int orderNum = 0;
            int seqn = 1;
            DateTime orderDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            for (int i = 0; i < cacheDT.Rows.Count; i++)
            {
                DataRow dr = cacheDT.Rows[i];
                string skun = dr["skun"].ToString();
                decimal price = decimal.Parse(dr["price"].ToString());
                int qty = int.Parse(dr["qty"].ToString());
                int sqn = int.Parse(dr["seqn"].ToString());
                decimal disc = decimal.Parse(dr["dist"].ToString());
                // A new order starts when the current one already holds 200 items or when seqn
                // changes. With seqn values 1, 1, 2 the first two rows form order 1 and the third
                // starts order 2. If the first row's seqn is not 1, an empty order numbered 1 is
                // closed and added first.
                if (o.item_list.Count >= 200 || seqn != sqn)
                {
                    seqn = sqn;
                    orderNum++;
                    // The finished order gets its deal code, fixed header fields and item total
                    // here, before a fresh order replaces it.
                    o = GetOrderDetail(o, orderNum, po);
                    ol.Add(o);
                    o = new Order();
                    o.item_list = new List<OrderItem>();
                    o.genOrderError = string.Empty;
                }
                // A skun that is empty or not 15 characters long marks the whole order with
                // genOrderError, which makes SaveOrder skip it, and sends one mail per bad row.
                // The item is still added.
                if (string.IsNullOrEmpty(skun) || skun.Length != 15)
                {
                    o.genOrderError = "找不到款号";
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>丽人购 运行拉单时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错码:" + skun);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");

                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(LADYGOSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LADYGOSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LADYGOSetting.UNION_MALL_ID, "C"), "丽人购 运行拉单时出错", sb.ToString());

                }
                OrderItem oi = GetOrderItem(skun, qty, price, disc);
                o.item_list.Add(oi);
            }
            // The last order is always numbered and filled in, but it is kept only when it has
            // items.
            orderNum++;
            o = GetOrderDetail(o, orderNum, po);
            if (o.item_list.Count > 0)
                ol.Add(o);

            string sum = "";
            string orderstr = "select ";
            for (int i = 0; i < ol.Count; i++)
            {
                // The item discounts are summed and subtracted from totalCash, which
                // GetOrderDetail computed before this extra line existed. The negated sum is then
                // added as one line, so discounts of 5 and 3 lower totalCash by 8 and add a line
                // built from -8.
                decimal discount = 0;
                foreach (OrderItem dr in ol[i].item_list)
                {
                    discount += dr.discount;
                }
                orderstr += discount.ToString() + "+";
                ol[i].totalCash -= discount;
                ol[i].item_list.Add(new OrderItem("010069000010199", -discount, -discount, 1, "促销活动扣减"));
            }
            orderstr = orderstr.Substring(0, orderstr.Length - 1);
            decimal total = 0;
            string totalstr = "select ";
            foreach (Order t in ol)
            {
                total += t.totalCash;
                totalstr += t.totalCash.ToString() + "+";
            }
            totalstr = totalstr.Substring(0, totalstr.Length - 1);
            return ol;
        }

        /// <summary>
        /// Builds orders from Sheet1$ using 实际出货数量 and 折后价 as given, with no 0.75 division,
        /// discount amounts, cache table or stored procedure. Orders split only at 200 items and
        /// take their header from GetOrderDetail2.
        /// </summary>
        private List<Order> GenOrder2(DataSet ds, string po)
        {
            List<Order> ol = new List<Order>();
            DataTable dt_temp = new DataTable();
            dt_temp.Columns.Add("skun");
            dt_temp.Columns.Add("price");
            dt_temp.Columns.Add("qty");
            DataRow[] drs = ds.Tables["Sheet1$"].Select("实际出货数量<>0");
            foreach (DataRow dr in drs)
            {
                string skun = dr["条形码"].ToString();
                skun = Tools.Instance.ChangeBarcodeSkun(skun);
                int qty = int.Parse(dr["实际出货数量"].ToString());
                decimal price = decimal.Parse(dr["折后价"].ToString());
                if (qty != 0)
                {

                    DataRow[] drs_temp = dt_temp.Select("skun='" + skun + "'");
                    if (drs_temp.Length > 0)
                    {
                        drs_temp[0]["price"] = (decimal.Parse(drs_temp[0]["price"].ToString()) * (decimal)(int.Parse(drs_temp[0]["qty"].ToString()))
                            + price * qty) / (int.Parse(drs_temp[0]["qty"].ToString()) + qty);
                        drs_temp[0]["qty"] = int.Parse(drs_temp[0]["qty"].ToString()) + qty;


                    }
                    else
                    {
                        DataRow dr_temp = dt_temp.NewRow();
                        dr_temp["skun"] = skun;
                        dr_temp["price"] = price;
                        dr_temp["qty"] = qty;
                        dt_temp.Rows.Add(dr_temp);
                    }
                }
            }

            decimal totalOrderCash = 0;
            foreach (DataRow dr in dt_temp.Rows)
            {
                totalOrderCash += decimal.Parse(dr["price"].ToString()) * int.Parse(dr["qty"].ToString());
            }

            Order o = new Order();

            o.item_list = new List<OrderItem>();
            o.genOrderError = string.Empty;
            int orderNum = 0;
            DateTime orderDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            for (int i = 0; i < dt_temp.Rows.Count; i++)
            {
                if (o.item_list.Count >= 200)
                {
                    orderNum++;
                    o = GetOrderDetail2(o, orderNum, po);
                    ol.Add(o);
                    o = new Order();
                    o.item_list = new List<OrderItem>();
                    o.genOrderError = string.Empty;
                }
                DataRow dr = dt_temp.Rows[i];
                string skun = dr["skun"].ToString();
                decimal price = decimal.Parse(dr["price"].ToString());
                int qty = int.Parse(dr["qty"].ToString());

                if (string.IsNullOrEmpty(skun) || skun.Length != 15)
                {
                    o.genOrderError = "找不到款号";
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>丽人购 运行拉单时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错码:" + skun);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");

                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(LADYGOSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LADYGOSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LADYGOSetting.UNION_MALL_ID, "C"), "丽人购 运行拉单时出错", sb.ToString());

                }
                OrderItem oi = GetOrderItem(skun, qty, price, 0);
                o.item_list.Add(oi);
            }
            orderNum++;
            o = GetOrderDetail2(o, orderNum, po);
            if (o.item_list.Count > 0)
                ol.Add(o);

            return ol;
        }

        /// <summary>
        /// For returns (negative qty) the unit price stays positive, so price times count is
        /// negative. For example, -2 at 40 gives 40 × -2 = -80.
        /// </summary>
        private OrderItem GetOrderItem(string skun, int qty, decimal price, decimal disccount)
        {
            OrderItem oi = new OrderItem();
            oi.item_AdjustPrice = 0;
            oi.promotionID = string.Empty;
            oi.item_code = skun;
            oi.item_Count = qty;
            oi.item_DetailLink = string.Empty;
            oi.item_name = string.Empty;
            // Rounds to 4 places, so 33.333333… becomes 33.3333; GetOrderDetail computes its
            // totals from this rounded price.
            oi.item_RetailPrice = Decimal.Round(price, 4);
            oi.skun = oi.item_code;
            oi.discount = disccount;
            return oi;
        }

        /// <summary>
        /// Fills the fixed header fields. deal_code is PO, a space and the number, e.g. ABC123 2,
        /// and create_time and pay_time are today at 00:00:00. totalCash is reset and summed as
        /// rounded price times count, so -2 at 40 plus 3 at 10 gives -80 + 30 = -50.
        /// </summary>
        private Order GetOrderDetail(Order order, int seqn, string PO)
        {
            string op = string.Empty;
            op = PO + " " + seqn.ToString();
            order.deal_code = op;
            order.shop = LADYGOSetting.POST_SHOP;
            order.crid = "999";
            order.employee = "syncoperator";
            order.buyer_name = "mallorders@retail.example";
            order.buyer_uin = "mallorders@retail.example";
            order.buyerRemark = string.Empty;
            order.city = "广州";
            order.create_time = (DateTime.Now.AddDays(0)).ToString("yyyy-MM-dd") + " 00:00:00";
            order.cuponfee = 0;
            order.dealPayTypeDesc = "工商银行银行转账";
            order.district = "";
            order.freight = 0;
            order.pay_time = (DateTime.Now.AddDays(0)).ToString("yyyy-MM-dd") + " 00:00:00";
            order.province = "广东省";
            order.receive_addr = "广东省 广州";
            order.receive_mobile = string.Empty;
            order.receive_name = "mallorders@retail.example";
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = "mallorders@retail.example";

            order.totalCash = 0;
            foreach (OrderItem item in order.item_list)
            {
                order.totalCash += item.item_RetailPrice * item.item_Count;
            }

            return order;
        }

        /// <summary>
        /// Same steps as GetOrderDetail, except that crid is "888" rather than "999".
        /// </summary>
        private Order GetOrderDetail2(Order order, int seqn, string PO)
        {
            string op = string.Empty;
            op = PO + " " + seqn.ToString();
            order.deal_code = op;
            order.shop = LADYGOSetting.POST_SHOP;
            order.crid = "888";
            order.employee = "syncoperator";
            order.buyer_name = "mallorders@retail.example";
            order.buyer_uin = "mallorders@retail.example";
            order.buyerRemark = string.Empty;
            order.city = "广州";
            order.create_time = DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00";
            order.cuponfee = 0;
            order.dealPayTypeDesc = "工商银行银行转账";
            order.district = "";
            order.freight = 0;
            order.pay_time = DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00";
            order.province = "广东省";
            order.receive_addr = "广东省 广州";
            order.receive_mobile = string.Empty;
            order.receive_name = "mallorders@retail.example";
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = "mallorders@retail.example";

            order.totalCash = 0;
            foreach (OrderItem item in order.item_list)
            {
                order.totalCash += item.item_RetailPrice * item.item_Count;
            }

            return order;
        }

        /// <summary>
        /// Creates the controller on first access and reuses it for every later save.
        /// </summary>
        public OrderController MyController
        {
            get
            {
                if (myController == null)
                    myController = new OrderController();
                return myController;
            }
        }

        /// <summary>
        /// Stores each order that has no genOrderError, has items and has a nonzero total; orders
        /// totalling 0 are skipped without a log entry. Problems are gathered into mailQuote as
        /// HTML lines, each ending in &lt;br&gt;.
        /// </summary>
        private void SaveOrder(List<Order> orders)
        {
            string mailQuote = string.Empty;
            OrderManager.Instance.RemoveAllOrderCache();
            decimal totalSale = 0;
            Log("丽人购拉单程序开始:");
            foreach (Order order in orders)
            {
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    if (order.totalCash != 0)
                    {
                        // An order whose create_time fails checkDate is logged with 超过结算日期 and
                        // added to mailQuote instead of being saved.
                        if (Tools.Instance.checkDate(DateTime.Parse(order.create_time)))
                        {
                            // SucceedOrderList is a static list reached through OrderController,
                            // and a deal code found there is skipped without a database lookup.
                            if (!OrderController.SucceedOrderList.Contains(order.deal_code))
                            {

                                // An existing generated id for this mall and deal code means the
                                // order was saved before, so its deal code is only added to
                                // SucceedOrderList. Otherwise a new id is made, and the order, its
                                // sales transaction and GenCrctdr for its date, shop and crid run
                                // in that order.
                                string ouid = OrderManager.Instance.GetGenedOrderID(LADYGOSetting.UNION_MALL_ID, order.deal_code);

                                if (string.IsNullOrEmpty(ouid))
                                {
                                    ouid = OrderManager.Instance.GenNewUnionMallOrderID();

                                    Log("丽人购拉单开始:" + ouid + ":" + order.deal_code);
                                    MyController.SaveOrder(order, ouid, LADYGOSetting.UNION_MALL_ID);
                                    Log("丽人购拉单完成:" + ouid + ":" + order.deal_code);
                                    Log("丽人购拉销售开始:" + ouid + ":" + order.deal_code);
                                    MyController.SaveSaleTransection(order, ouid);
                                    SalesTransactionLogicManager.Instance.GenCrctdr(DateTime.Parse(order.create_time).Date, order.shop, order.crid);
                                    Log("丽人购拉销售完成:" + ouid + ":" + order.deal_code);
                                    // Only newly saved orders count toward totalSale; orders saved
                                    // by an earlier run add nothing.
                                    totalSale += order.totalCash;
                                }
                                else
                                {
                                    OrderController.SucceedOrderList.Add(order.deal_code);
                                }

                            }
                        }
                        else
                        {
                            Log("丽人购拉单错误信息：" + order.deal_code + ":" + order.create_time + "超过结算日期", "F");
                            mailQuote += string.Format("丽人购拉单错误信息：{0}:{1}超过结算日期<br>", order.deal_code, order.create_time);
                        }

                    }



                }
                else if (!string.IsNullOrEmpty(order.genOrderError))
                {
                    Log("丽人购拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    mailQuote += string.Format("丽人购拉单错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                }
                else if (order.item_list.Count == 0)
                {
                    Log("丽人购拉单信息：对比后没有销售记录 " + order.deal_code + ":" + order.genOrderError, "F");
                    mailQuote += string.Format("丽人购拉单信息：对比后没有销售记录：{0}:{1}<br>", order.deal_code, order.genOrderError);
                }

                if (!string.IsNullOrEmpty(mailQuote))
                {
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(LADYGOSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LADYGOSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LADYGOSetting.UNION_MALL_ID, "C"), "丽人购拉单错误信息", mailQuote);
                }
            }

            // The summary mail is sent only when the newly saved totals add up above zero. It
            // dates the run with the first order's create_time. ts.Minutes is only the minutes
            // part of the span, so a run of 1 h 5 min reads 5.
            if (totalSale > 0)
            {
                TimeSpan ts = DateTime.Now - processTime;
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span>丽人购拉单完成:");
                sb.AppendLine("</br>");
                sb.AppendLine("日期:" + orders[0].create_time);
                sb.AppendLine("</br>");
                sb.AppendLine("总销售数：" + totalSale.ToString());
                sb.AppendLine("</br>");
                sb.AppendLine("拉单总数：" + orders.Count.ToString());
                sb.AppendLine("</br>");
                sb.AppendLine(" 耗时:" + ts.Minutes.ToString());
                sb.AppendLine("</br>");
                sb.AppendLine(" 开始时间：" + processTime.ToString());
                sb.AppendLine("</br>");
                sb.AppendLine(" 结束时间：" + DateTime.Now.ToString());
                sb.AppendLine("</br>");
                sb.AppendLine("操作人:" + System.Environment.UserName);
                sb.AppendLine("</br>");
                sb.AppendLine("操作机号:" + System.Environment.MachineName);
                sb.AppendLine("</br>");
                sb.AppendLine("</span>");

                SystemFunction.SendMail(Tools.Instance.GetEmailRole(LADYGOSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(LADYGOSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(LADYGOSetting.UNION_MALL_ID, "C"), "丽人购拉单完成", sb.ToString());
            }
            Log("丽人购拉单程序结束:");
        }

        #endregion
    }
}
