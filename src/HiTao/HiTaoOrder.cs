/*
 * Turns HiTao sales and return spreadsheets into orders, then saves the new ones and reports every
 * rejected one in a single mail. Download reads the folder path from settings and clears the order
 * cache. It then calls GetOrderListHITAO, which reads each unprocessed .xls/.xlsx file through
 * ExcelToTable and writes every row to the HiTao database through SaveHiTaoDB. Rows are merged
 * into orders by deal code, and each file is renamed with a completed prefix once it has been
 * read. Download saves orders that have no generated ID yet, and then calls GenCrctdr once per pay
 * date. The fields findDealCode and itemCode pass the search key to the FindOrder and ItemFinder
 * predicates, so each must be set just before its Find call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Data.OleDb;
using UnionMallBll;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using System.Data;

namespace UnionMallSync.HiTao
{
    // 进口塔
    public class HiTaoOrder : Handler,  ISyncOrder
    {
        /// <summary>
        /// Backing field for MyController, created on first use.
        /// </summary>
        private OrderController myController;
        /// <summary>
        /// 进口塔订单下载目录
        /// </summary>
        private string fileDirectory = @"D:\UNIONMALL\HITAOORDER\";

        /// <summary>
        /// Deal code that FindOrder compares against; GetOrderListHITAO sets it just before
        /// ordersList.Find.
        /// </summary>
        private string findDealCode;

        /// <summary>
        /// Item code that ItemFinder compares against; it is set just before item_list.Find.
        /// </summary>
        private string itemCode;



        /// <summary>
        /// Created on first access, after which one controller saves every order and sale
        /// transaction in the run.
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

        #region IOrder 成员

        public void Download()
        {
            string errorMsg = string.Empty;

            // 进口塔订单下载目录
            fileDirectory = UnionMallSync.Properties.Settings.Default.HiTaoOrder;

            // 删除订单缓存
            OrderManager.Instance.RemoveAllOrderCache();
            
            // 下载订单
            Log("HITAO拉单程序开始:");
            // Besides returning the orders, this call writes every sheet row to the HiTao database
            // and renames each file it reads, so running it twice does not read the same file
            // twice.
            List<Order> ordersList = this.GetOrderListHITAO(this.fileDirectory);
            ordersList.Sort(new CompareOrder());
            Log("HITAO订单数量:"+ordersList.Count);
            // Distinct pay dates, date part only, of the orders saved in this run; each one later
            // gets one GenCrctdr call.
            List<DateTime> clearDate = new List<DateTime>();
            //保存订单
            foreach (Order order in ordersList)
            {
                // Orders that carry genOrderError text or have no items are not saved, but their
                // deal code and error are added to the mail.
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    // Tools.checkDate decides whether the create time is still acceptable;
                    // rejected orders are logged and mailed as past the settlement date.
                    if (Tools.Instance.checkDate(DateTime.Parse(order.create_time)))
                    {
                        // A non-empty ID means this shop and deal code were already saved in an
                        // earlier run, so the order is skipped without any log entry.
                        string newOrderID = OrderManager.Instance.GetGenedOrderID("HITAO", order.deal_code);

                        if (String.IsNullOrEmpty(newOrderID))
                        {
                            // 生成新的U&M订单ID
                            newOrderID = OrderManager.Instance.GenNewUnionMallOrderID();
                            Log("HITAO拉单开始:" + newOrderID + ":" + order.deal_code);

                            // The order is saved before its sale transaction, and both use the
                            // same new ID.
                            MyController.SaveOrder(order, newOrderID, "HITAO");

                            Log("HITAO拉单完成:" + newOrderID + ":" + order.deal_code);

                            Log("HITAO拉销售开始:" + newOrderID + ":" + order.deal_code);
                            MyController.SaveSaleTransection(order, newOrderID);
                            Log("HITAO拉销售完成:" + newOrderID + ":" + order.deal_code);
                            
                            // pay_time is the import day as "yyyy-MM-dd", so every order built in
                            // one run adds the same single date; for example, ten orders on one
                            // import day leave one entry.
                            if (!clearDate.Contains(DateTime.Parse(order.pay_time).Date))
                            {
                                clearDate.Add(DateTime.Parse(order.pay_time).Date);
                            }
                        }
                    }
                    else
                    {
                        Log("HITAO拉单错误信息：" + order.deal_code + ":" + order.create_time + "超过结算日期", "F");
                        errorMsg += String.Format("HITAO拉单错误信息：{0}:{1}超过结算日期<br>", order.deal_code, order.create_time);
                    }
                }
                else
                {
                    Log("HITAO拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    errorMsg += String.Format("HITAO拉单错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                }
            }
            // Runs only after all orders are saved, once for each distinct date.
            foreach (DateTime dat in clearDate)
            {
                MyController.GenCrctdr("CID04", "999", dat);
            }
            // Mail is sent only when at least one order was rejected; its addresses come from
            // GetEmailRole with the keys F, T and C for the HiTao ID.
            if (!String.IsNullOrEmpty(errorMsg))
            {
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(HiTaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(HiTaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(HiTaoSetting.UNION_MALL_ID, "C"), "HITAO拉单错误信息", errorMsg);
            }
            Log("HITAO拉单程序结束:");
        }

        #region 取消
        public void Cancel(string orderid)
        {
        }
        #endregion

        #endregion


        #region Product
        /// <summary>
        /// Builds one order line: a 12-character SKU gets "001" inserted after its eighth character
        /// (e.g. "ABCDEFGH1234" → "ABCDEFGH0011234"), and the unit price is amount / qty rounded to
        /// 4 places (e.g. 100 / 3 → 33.3333). qty must be non-zero, and callers skip zero rows.
        /// </summary>
        private OrderItem GetOrderItem(string skun, int qty, decimal amount)
        {
            OrderItem item = new OrderItem();
            item.item_AdjustPrice = 0;
            if (skun.Length == 12)
            {
                // Callers already widen the sheet SKU, so a 12-character sheet value arrives here
                // as 15 characters and is kept as it is.
                item.item_code = skun.Substring(0, 8) + "001" + skun.Substring(8, 4);
            }
            else
            {
                item.item_code = skun;
            }
            item.item_Count = qty;
            item.item_DetailLink = string.Empty;
            item.item_name = string.Empty;
            item.item_RetailPrice = decimal.Round(amount / qty,4);
            item.skun = item.item_code;
            return item;
        }

        /// <summary>
        /// Predicate for List.Find; it reads the findDealCode field instead of taking the key as an
        /// argument.
        /// </summary>
        public bool FindOrder(Order order)
        {
            return order.deal_code == findDealCode;

        }

        /// <summary>
        /// 取到所有的订单信息HITAO
        /// </summary>
        /// <param name="location">订单文件目录</param>
        /// <returns>返回订单集合</returns>
        public List<Order> GetOrderListHITAO(string location)
        {
            List<Order> ordersList = new List<Order>();
            // Captured once per call, so every file and row read in this run shares one timestamp
            // in its deal code.
            DateTime importTime = DateTime.Now;

            // The entries include subdirectories; only the prefix and extension tests below decide
            // what is read.
            string[] files = Directory.GetFileSystemEntries(location);
            foreach (string fileName in files)
            {
                // Skips files that an earlier run already read and renamed.
                if (Path.GetFileName(fileName).StartsWith("(已完成)"))
                {
                    continue;
                }

                int n = fileName.IndexOf(".");
                if (n > 0)
                {
                    // The text from the first dot onward is tested with Contains, so ".xlsx"
                    // matches as well as ".xls".
                    if (fileName.Substring(n, fileName.Length - n).Contains(".xls"))
                    {
                        string _FilePath = fileName;
                        if (!System.IO.File.Exists(_FilePath))
                        {
                            continue;
                        }
                        DataTable _table5_5;
                        // ExcelToTable merges the rows of all sheets of the file into this one
                        // table.
                        _table5_5 = ExcelToTable(_FilePath);

                        for (int i = 0; i < _table5_5.Rows.Count; i++)
                        {

                            Order o = new Order();

                            // Today's date, which becomes both create_time and pay_time, so
                            // checkDate and the GenCrctdr dates in Download use the import day and
                            // not the sheet's ship time.
                            string _factoryMakAurl = DateTime.Now.ToString("yyyy-MM-dd"); ;

                            // 生成款号
                            string _skun = _table5_5.Rows[i]["商品SKU"].ToString();
                            // Rows with an empty SKU are skipped, so they are neither stored nor
                            // ordered.
                            if (string.IsNullOrEmpty(_skun))
                                continue;

                            // The ship time goes only to the HiTao database. A value that cannot
                            // be parsed throws and ends the whole call, and the current file keeps
                            // its name.
                            DateTime _saleOrderDate = DateTime.Parse(_table5_5.Rows[i]["发货时间"].ToString());

                            // Needs at least 12 characters or Substring throws; anything past the
                            // twelfth character is dropped.
                            _skun = _skun.Substring(0, 8) + "001" + _skun.Substring(8, 4);

                            // Kept as text and parsed with decimal.Parse at each use.
                            string _salePrice = _table5_5.Rows[i]["总金额"].ToString();

                            DateTime saleOrderReturnDate = importTime;

                            // The sign of the quantity picks the kind of row: positive is a sale
                            // (S), negative is a return (R), and zero is skipped.
                            int n1 = int.Parse(_table5_5.Rows[i]["销售数量"].ToString());

                            if (n1 == 0)
                                continue;
                            string str = string.Empty;
                            if (n1 > 0)
                            {
                                // The deal code holds only the shop, the run's date and time and S
                                // or R, so all sales rows from one run merge into a single order and
                                // all return rows into another, and a later run on the same day
                                // gets orders of its own.
                                str = "CID04" + " " + saleOrderReturnDate.ToString("yyyy-MM-dd HH:mm:ss") + "  " + "S";
                            }
                            else
                            {
                                // Return rows get their own deal code, so a merged order never
                                // mixes signs and its summed count never reaches zero.
                                str = "CID04" + " " + saleOrderReturnDate.ToString("yyyy-MM-dd HH:mm:ss") + "  " + "R";

                            }
                            // The shop, crid and employee are the same fixed values on every
                            // order.
                            o.deal_code = str;
                            o.shop = "CID04";
                            o.crid = "999";
                            o.employee = "hitaoclerk";
                            #region 保存销售退货记录到HITAO数据库里边

                            // Every row that gets this far is stored with its signed quantity
                            // before it is merged, including rows merged into an existing order.
                            SaveHiTaoDB(_saleOrderDate, _skun, n1 > 0 ? "S" : "R", n1, decimal.Parse(_salePrice));

                            #endregion

                            // OrderCompare decides whether an order for this deal code already
                            // exists in the list.
                            if (ordersList.Contains(o, new OrderCompare()))
                            {
                                // Must be set before Find, because FindOrder reads this field.
                                findDealCode = o.deal_code;
                                Order oExit = ordersList.Find(FindOrder);
                                if (string.IsNullOrEmpty(_skun.Trim()))
                                {
                                    oExit.genOrderError += "找不到款号:" + _skun + "<br>";
                                }

                                // Built even when the SKU is already on the order, where only its
                                // item_code is used for the lookup.
                                OrderItem _items = GetOrderItem(_skun, n1, decimal.Parse(_salePrice));

                                // Must be set before Find, because ItemFinder reads this field.
                                itemCode = _items.item_code;
                                OrderItem itemFind = oExit.item_list.Find(ItemFinder);
                                if (itemFind != null)
                                {
                                    // 同一个款号总金额计算
                                    decimal n2 = itemFind.item_RetailPrice * Convert.ToInt32(itemFind.item_Count);
                                    // Rebuilds the line total from the stored price. Example: an
                                    // existing count of 2 at 30 gives n2 = 60; a new row of amount
                                    // 45 with quantity 1 gives n3 = 105, a count of 3 and a price
                                    // of 35.
                                    decimal n3 = n2 + decimal.Parse(_salePrice);

                                    int countz = Convert.ToInt32(itemFind.item_Count);
                                    int counti = countz + n1;
                                    
                                    itemFind.item_Count = counti;
                                    // Rounding to 4 places means count × price can differ slightly
                                    // from n3, e.g. 100 / 3 stored as 33.3333 gives 99.9999.
                                    itemFind.item_RetailPrice = decimal.Round(n3 / counti,4);

                                    // Swaps the old line total for the recomputed one instead of
                                    // adding the new row's amount.
                                    oExit.totalCash = oExit.totalCash - n2 + itemFind.item_Count * itemFind.item_RetailPrice;
                                    

                                }
                                else
                                {
                                    // A new SKU on an existing order adds its rounded line total
                                    // to totalCash.
                                    oExit.item_list.Add(_items);
                                    oExit.totalCash += _items.item_RetailPrice * _items.item_Count;
                                }

                            }
                            else
                            {
                                // 生成表头
                                o.buyer_name = "HITAO@shop.example";
                                // Header fields are filled only for the first row of a deal code;
                                // later rows only add or merge items.
                                o.buyer_uin = "HITAO@shop.example";
                                o.buyerRemark = string.Empty;
                                o.city = "广州";
                                o.create_time = _factoryMakAurl;
                                o.cuponfee = 0;
                                o.dealPayTypeDesc = "工商银行银行转账";
                                o.district = "";
                                o.freight = 0;
                                // The item list is created only here, and merged rows add to it
                                // later.
                                o.item_list = new List<OrderItem>();

                                if (string.IsNullOrEmpty(_skun.Trim()))
                                {
                                    o.genOrderError += "找不到款号:" + _skun + "<br>";
                                }

                                OrderItem _orderItem = GetOrderItem(_skun, n1, decimal.Parse(_salePrice));

                                o.item_list.Add(_orderItem);

                                o.pay_time = _factoryMakAurl;
                                o.province = "广东省";
                                o.receive_addr = "广东省 广州";
                                o.receive_mobile = string.Empty;
                                o.receive_name = "HITAO@shop.example";
                                o.receive_postcode = "000000";
                                o.receive_tel = "13000000000";
                                // The order total starts as rounded unit price × count, in the
                                // same form the merge branch keeps it.
                                o.totalCash = _orderItem.item_RetailPrice * _orderItem.item_Count;

                                o.alyPayID = "HITAO@shop.example";
                                ordersList.Add(o);
                            }

                        }

                        // Renamed only after every row of the file is handled, with the prefix
                        // that the start of the loop checks for.
                        System.IO.File.Move(fileName, Path.GetDirectoryName(fileName) + "\\(已完成)" + Path.GetFileName(fileName));
                    }
                }
            }
            return ordersList;
        }

        /// <summary>
        /// Predicate for List.Find; it matches on item_code against the itemCode field.
        /// </summary>
        private bool ItemFinder(OrderItem item)
        {
            bool blRst = false;
            if (item.item_code == this.itemCode)
            {
                blRst =  true;
            }
            return blRst;
        }

        #endregion

        /// <summary>
        /// Returns the rows of every sheet of an Excel file in one DataTable, or an empty table if
        /// the file is missing. It tries the Jet 4.0 provider first; if Open throws, it switches to
        /// ACE 12.0 with "Excel 12.0 Xml" for .xlsx and Excel 8.0 otherwise.
        /// </summary>
        public DataTable ExcelToTable(string filePath)
        {
            DataTable da = new DataTable();
            if (File.Exists(filePath))
            {
                string _strSqlConnString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filePath + ";Extended Properties=Excel 8.0;";

                OleDbConnection _odbcConn2 = new OleDbConnection(_strSqlConnString);
                try
                {
                    _odbcConn2.Open();
                }
                catch
                {
                    _strSqlConnString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties=" + (Path.GetExtension(filePath).ToLower() == ".xlsx" ? "\"Excel 12.0 Xml\"" : "Excel 8.0") + ";";

                    _odbcConn2 = new OleDbConnection(_strSqlConnString);
                    _odbcConn2.Open();
                }

                // The Tables schema lists sheet names; this connection is closed right after, and
                // each Fill below uses a new connection that the adapter opens itself.
                DataTable _tableSheets = _odbcConn2.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, null);
                _odbcConn2.Close();

                for (int i = 0; i < _tableSheets.Rows.Count; i++)
                {

                    string _sheetName = _tableSheets.Rows[i]["Table_Name"].ToString();
                    // Schema entries whose name ends in "_" are not read.
                    if (!_sheetName.EndsWith("_"))
                    {
                        // Doubling "]" keeps a sheet name that contains a bracket as one bracketed
                        // identifier.
                        string _strSqlSelect = "select * from [" + _sheetName.Replace("]", "]]") + "]";
                        OleDbCommand _sqlcomm = new OleDbCommand(_strSqlSelect, new OleDbConnection(_strSqlConnString));
                        OleDbDataAdapter _sqlda = new OleDbDataAdapter(_sqlcomm);
                        // Every sheet fills the same table, so its columns are the union of all
                        // the sheets' columns.
                        _sqlda.Fill(da);
                    }
                }
            }
            return da;
        }



        /// <summary>
        /// 保存销售退货数据到HITAO数据库
        /// </summary>
        /// <param name="date"></param>
        /// <param name="skunID"></param>
        /// <param name="SaleOrReturn"></param>
        /// <param name="quantity"></param>
        /// <param name="Amount"></param>
        private void SaveHiTaoDB(DateTime date, string skunID, string SaleOrReturn, int quantity, decimal Amount)
        {
            // Runs UMOrder_SaveHiTaoSalesData as SQL text built by String.Format. Single quotes in
            // the SKU and kind are doubled. The date, quantity and amount are written with default
            // ToString in the current culture, and the quantity and amount are left unquoted.
            DBClient.NonQuery(
                   String.Format("UMOrder_SaveHiTaoSalesData '{0}','{1}','{2}',{3},{4}"
                                 ,
                                   date,
                                   skunID.Replace("'", "''"),
                                   SaleOrReturn.Replace("'", "''"),
                                   quantity,
                                   Amount),
                   Tools.tiger13eshopconn);
        }


    }
}
