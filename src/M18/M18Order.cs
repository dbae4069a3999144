/*
 * Imports M18 sales and return sheets, dropped as .xls files in a folder, into the order system.
 * GetOrderListM18 scans the folder and parses each pending file with XMLToTable.
 * GetOrderListM18BySales_New then folds the rows into one order per day, shop and direction, and
 * the file is renamed with a finished prefix. Download and Modify sort these orders and save each
 * order and its sale through OrderController. Download skips deal codes already generated and then
 * runs GenCrctdr for every pay date and shop it saw; Modify cancels an existing order's sale and
 * generates the order again. The findDealCode and itemCode fields pass search keys into the
 * FindOrder and ItemFinder predicates, so each must be set right before its Find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Xml;
using UnionMallBll;

namespace UnionMallSync.M18
{
    public partial class M18Order : Handler, ISyncOrder
    {
        private OrderController myController;

        /// <summary>
        /// Creates the controller on first use and reuses it for the life of this instance.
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

        public M18Order()
        {
        }

        /// <summary>
        /// This default is replaced by the M18File setting at the start of Modify and Download
        /// before any scan.
        /// </summary>
        private string fileDirectory = "C:\\M18File";

        /// <summary>
        /// 修改订单
        /// </summary>
        public void Modify()
        {
            string strMailBody = string.Empty;
            fileDirectory = UnionMallSync.Properties.Settings.Default.M18File;
            Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
            List<Order> l = GetOrderListM18(fileDirectory);
            // Sorting makes orders save in the order that CompareOrder defines, not in folder or
            // row order.
            l.Sort(new CompareOrder());
            foreach (Order order in l)
            {
                // An order with a lookup error or no items is only logged. Modify sends no mail,
                // unlike Download.
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    string orderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("M18", order.deal_code);
                    // If no order was generated for this deal code, the order is saved as new.
                    // Unlike Download, there is no checkDate window here.
                    if (string.IsNullOrEmpty(orderid))
                    {
                        orderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                        MyController.SaveOrder(order, orderid, "M18");
                        MyController.SaveSaleTransection(order, orderid);
                    }
                    else
                    {
                        // For an existing order, the INVOC property must hold an integer invoice
                        // number. If it is missing or not numeric, int.Parse or the lookup throws
                        // and stops the whole run.
                        Tiger.EShop.BusinessLogic.OrderManager.Instance.UpdateOrderStatus("GIO", "CN", orderid, "X");
                        int invoiceNumber = int.Parse(Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTOrderProperty(orderid).FindByOrderIDKey(orderid, "INVOC").Value.Trim());
                        string crid = "999";
                        string shopid = order.shop;
                        // The sale is cancelled against the order's own shop.
                        Tiger.EShop.BusinessLogic.SalesTransactionLogicManager.Instance.CancelSale(DateTime.Parse(order.pay_time).Date, shopid, crid, invoiceNumber);
                        // Both branches end the same way. An order generated before gets a fresh
                        // order id, and the old one is left cancelled.
                        orderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                        MyController.SaveOrder(order, orderid, "M18");
                        MyController.SaveSaleTransection(order, orderid);
                    }
                }
                else
                {
                    Log("M18拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                }
            }
        }

        /// <summary>
        /// 商品订单列表是否为新数据 拉单调用
        /// </summary>
        public void Download()
        {
            // The run logs each step and collects every rejected order into one mail body, which
            // is sent only if anything was rejected.
            string strMailBody = string.Empty;
            fileDirectory = UnionMallSync.Properties.Settings.Default.M18File;
            Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
            Log("M18拉单程序开始:");
            List<Order> l = GetOrderListM18(fileDirectory);
            l.Sort(new CompareOrder());
            Log("M18订单数量:" + l.Count);
            // These collect distinct pay dates and shops, but only from orders newly saved in this
            // run.
            List<DateTime> sDates = new List<DateTime>();
            List<string> gdesInside = new List<string>();
            foreach (Order order in l)
            {
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    //超周一到周日24小时勿拉
                    if (Tools.Instance.checkDate(DateTime.Parse(order.create_time)))
                    {
                        string orderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID("M18", order.deal_code);
                        // A deal code that already has a generated order is skipped without a log
                        // entry, so running the same data again adds nothing.
                        if (string.IsNullOrEmpty(orderid))
                        {
                            orderid = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                            Log("M18拉单开始:" + orderid + ":" + order.deal_code);
                            // When the controller reports an adjustment, the current time is saved
                            // under the ADJUT property before the order is saved.
                            if (MyController.AdjustDeadEndOrder(order))
                            {
                                Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderid, "ADJUT", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                            }
                            MyController.SaveOrder(order, orderid, "M18");
                            Log("M18拉单完成:" + orderid + ":" + order.deal_code);
                            Log("M18拉销售开始:" + orderid + ":" + order.deal_code);
                            MyController.SaveSaleTransection(order, orderid);
                            Log("M18拉销售完成:" + orderid + ":" + order.deal_code);
                            if (!sDates.Contains(DateTime.Parse(order.pay_time).Date))
                            {
                                sDates.Add(DateTime.Parse(order.pay_time).Date);
                            }
                            // The shop is read from the deal code, whose form is "yyyy-MM-dd SHOP
                            // S" or "R".
                            if (order.deal_code.Contains("CID03") && !gdesInside.Contains("CID03"))
                            {
                                gdesInside.Add("CID03");
                            }
                            if (order.deal_code.Contains("CIA02") && !gdesInside.Contains("CIA02"))
                            {
                                gdesInside.Add("CIA02");
                            }
                        }
                    }
                    else
                    {
                        Log("M18拉单错误信息：" + order.deal_code + ":" + order.create_time + "超过结算日期", "F");
                        strMailBody += string.Format("M18拉单错误信息：{0}:{1}超过结算日期<br>", order.deal_code, order.create_time);
                    }
                }
                else
                {
                    Log("M18拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    strMailBody += string.Format("M18拉单错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                }
            }
            // Dates and shops are crossed, not paired. For example, with CIA02 saved only on 08-05
            // and CID03 only on 08-06, GenCrctdr runs four times: each shop on each date.
            foreach (DateTime sDate in sDates)
            {
                if (gdesInside.Contains("CIA02"))
                {
                    MyController.GenCrctdr("CIA02", "999", sDate);
                }
                if (gdesInside.Contains("CID03"))
                {
                    MyController.GenCrctdr("CID03", "999", sDate);
                }
            }
            if (!string.IsNullOrEmpty(strMailBody))
            {
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("M18", "F"), Tools.Instance.GetEmailRole("M18", "T"), Tools.Instance.GetEmailRole("M18", "C"), "M18拉单错误信息", strMailBody);
            }
            Log("M18拉单程序结束:");
        }

        public void Cancel(string orderid)
        {
        }

        private string GetSkunM18(string productCode, string productName, string colorName, string sizeName)
        {
            // The value passed here is the supplier product code. Spaces, a leading apostrophe and
            // the consignment marker are removed before any length test.
            productName = productName.Replace(" ", "").TrimStart('\'');
            productName = productName.Replace("代销", "");
            try
            {
                // 15 digits are returned as the SKU itself. 12 digits give productCode plus the
                // last 4 digits, so "123456789012" gives productCode + "9012". If the first 12
                // characters are digits but the 13th is not, characters 8 to 11 are used. A
                // shorter name makes Substring throw, and the catch returns "".
                if (productName.Length == 15 && isNumber(productName))
                {
                    return productName;
                }
                else if (productName.Length == 12 && isNumber(productName))
                {
                    return productCode + Tiger.Common.SystemFunction.Right(productName, 4);
                }
                else if (isNumber(productName.Substring(0, 12)) && !isNumber(productName.Substring(0, 13)))
                {
                    //有空格的数据老N 这里修改一下。把数据里的空格全部去掉了
                    return productCode + productName.Substring(8, 4);
                }
                else
                {
                    string skun = string.Empty;
                    // Anything else is treated as a 11-character prefix followed by a colour name.
                    // That text after position 11 is tried as the colour in the stored procedure.
                    string subProductName = productName.Substring(11, (productName.Length - 11));
                    foreach (DataRow dr in Tiger.Common.DBClient.GetDBData("EXEC Entity_ProductDS_GetSkunBYColorNameSizeName @productCode, @colorName, @sizeName", new SqlParameter[] {
                        new SqlParameter("@productCode", productCode),
                        new SqlParameter("@colorName", subProductName),
                        new SqlParameter("@sizeName", sizeName) }, Tools.tiger13eshopconn).Tables[0].Rows)
                    {
                        // If several rows match, the last one wins.
                        skun = dr["skskun"].ToString();
                    }
                    // If the suffix gives no match, the lookup is repeated with the sheet's own
                    // colour column.
                    if (string.IsNullOrEmpty(skun))
                    {
                        foreach (DataRow dr in Tiger.Common.DBClient.GetDBData("EXEC Entity_ProductDS_GetSkunBYColorNameSizeName @productCode, @colorName, @sizeName", new SqlParameter[] {
                            new SqlParameter("@productCode", productCode),
                            new SqlParameter("@colorName", colorName),
                            new SqlParameter("@sizeName", sizeName) }, Tools.tiger13eshopconn).Tables[0].Rows)
                        {
                            skun = dr["skskun"].ToString();
                        }
                    }
                    return skun;
                }
            }
            catch
            {
                // Any failure, including a short name or a database error, gives "". Callers treat
                // that as "SKU not found" and try GetSkunM18 with one argument.
                return string.Empty;
            }
        }

        private string GetSkunM18(string productCode)
        {
            string skun = string.Empty;
            // This lookup always uses the CID03 shop, even for rows that are later assigned to
            // CIA02.
            skun = UMOrderBLL.Instance.GetSkun(productCode, "CID03");
            return skun;
        }

        /// <summary>
        /// 根据20130806订单及物流数据(可获取运费等)
        /// </summary>
        /// <param name="location">文件目录</param>
        /// <returns></returns>
        public List<Order> GetOrderListM18(string location)
        {
            List<Order> orderList = new List<Order>();
            // Every entry in the folder is checked. Already processed files keep the prefix
            // checked below, so each file is read in only one run.
            string[] fileTotalArr = System.IO.Directory.GetFileSystemEntries(location);
            foreach (string file in fileTotalArr)
            {
                if (Path.GetFileName(file).StartsWith("(已完成)"))
                {
                    continue;
                }
                // The dot search runs on the full path, and the test is a substring test, so any
                // path whose text after its first dot contains ".xls" passes.
                int n = file.IndexOf(".");
                if (n > 0)
                {
                    if (file.Substring(n, (file.Length - n)).Contains(".xls"))
                    {
                        string _file = file;
                        if (File.Exists(_file))
                        {
                            try
                            {
                                string day = Path.GetFileNameWithoutExtension(file);
                                // The file name must start with yyyyMMdd. For example,
                                // "20130806.xls" gives "2013-08-06". A shorter or non-date name
                                // throws and goes to the catch below.
                                string Day = day.Substring(0, 4) + "-" + day.Substring(4, 2) + "-" + day.Substring(6, 2);
                                DateTime dayTime = DateTime.Parse(Day);
                                // A date of today or later, or on or before the fixed cutoff,
                                // renames the file as a date error. The scan then stops: later
                                // files wait for the next run, and only orders from earlier files
                                // are returned.
                                if (dayTime.Date >= DateTime.Now.Date || dayTime.Date <= new DateTime(2010, 9, 16).Date)
                                {
                                    File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)(日期文件名错误)" + Path.GetFileName(file));
                                    return orderList;
                                }
                                // The same table is read twice, once for shipped quantities and
                                // once for returned quantities. This way one row can add to both
                                // the sale order and the return order of its day.
                                DataTable dt = XMLToTable(_file);
                                //销售
                                List<Order> sales = GetOrderListM18BySales_New(Day, dt, true);
                                //退货
                                List<Order> returns = GetOrderListM18BySales_New(Day, dt, false);
                                foreach (Order order in sales)
                                {
                                    orderList.Add(order);
                                }
                                foreach (Order order in returns)
                                {
                                    orderList.Add(order);
                                }
                                // A short GUID part keeps the new name unique, so a sheet for the
                                // same date dropped again does not clash with an earlier finished
                                // file.
                                File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)" + Path.GetFileNameWithoutExtension(file) + "_" + Guid.NewGuid().ToString().Substring(0, 8) + ".xls");
                            }
                            catch (Exception)
                            {
                                // Any failure while parsing or building orders, not only a bad
                                // date, renames the file as a date error. Orders already taken
                                // from this file are dropped, because they are added to orderList
                                // only after both lists are built.
                                File.Move(file, Path.GetDirectoryName(file) + "\\(已完成)(日期文件名错误)" + Path.GetFileName(file));
                            }
                        }
                    }
                }
            }
            return orderList;
        }

        /// <summary>
        /// 根据20130806订单及物流数据(可获取运费等)
        /// </summary>
        /// <param name="dateString">yyyy-MM-dd</param>
        /// <param name="dt">20130806订单及物流数据</param>
        /// <returns></returns>
        private List<Order> GetOrderListM18BySales_New(string dateString, DataTable dt, bool isSale)
        {
            List<Order> orders = new List<Order>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Order order = new Order();
                string thedate = dateString;
                int qty;
                if (isSale)
                {
                    // Sales use the shipped quantity and amount. Returns use the returned ones,
                    // forced negative whatever sign the sheet uses, so a return of 3 becomes -3.
                    qty = int.Parse(dt.Rows[i]["发货数量"].ToString());
                }
                else
                {
                    qty = -System.Math.Abs(int.Parse(dt.Rows[i]["退货数量"].ToString()));
                }
                // A row with nothing shipped, or nothing returned, gives no line for this
                // direction. This also keeps zero out of the unit price division in GetOrderItem.
                if (qty == 0)
                {
                    continue;
                }
                // The product number must have at least three dash-separated parts. Parts 1 and 2
                // are read below, and a shorter value throws, which makes GetOrderListM18 set the
                // whole file aside.
                string[] qty_0706 = dt.Rows[i]["产品编号"].ToString().Split("-".ToCharArray());
                string productType = dt.Rows[i]["供应商商品编号"].ToString().Replace("'", string.Empty);//被代销
                // The last 11 characters of the product name are the code prefix in GetSkunM18.
                // With the 12-digit case, this gives 11 + 4 = 15 characters, the same length as a
                // full SKU.
                string productCode = Tiger.Common.SystemFunction.Right(dt.Rows[i]["产品名称"].ToString(), 11);
                string colorName = dt.Rows[i]["颜色"].ToString();
                string sizeName = dt.Rows[i]["尺码"].ToString();
                string sun = GetSkunM18(productCode, productType, colorName, sizeName);
                if (string.IsNullOrEmpty(sun.Trim()))
                {
                    // On the fallback, productCode is replaced by the full product number, so any
                    // error text names that number.
                    productCode = dt.Rows[i]["产品编号"].ToString();
                    sun = GetSkunM18(string.Format("{0}-{1}", qty_0706[1], qty_0706[2]));
                    if (string.IsNullOrEmpty(sun.Trim()))
                    {
                        order.genOrderError = string.Format("找不到产品编号为：{0} 的对应款号", productCode);
                    }
                }
                decimal actualAmount;
                if (isSale)
                {
                    actualAmount = decimal.Parse(dt.Rows[i]["发货金额"].ToString());
                }
                else
                {
                    actualAmount = -System.Math.Abs(decimal.Parse(dt.Rows[i]["退货金额"].ToString()));
                }
                var thedate1 = DateTime.Parse(thedate);
                string deal_code = string.Empty;
                // A second product number part starting with "GO" goes to shop CIA02; every other
                // value goes to CID03.
                if (qty_0706[1].StartsWith("GO"))
                {
                    order.shop = "CIA02";
                }
                else
                {
                    order.shop = "CID03";
                }
                if (isSale)
                {
                    // Two spaces come before the S/R marker. For example, a sale on 2013-08-06 at
                    // CIA02 gives "2013-08-06 CIA02  S". Download and Modify look for generated
                    // orders by this key.
                    deal_code = string.Format("{0} {1}  {2}", thedate1.Date.ToString("yyyy-MM-dd"), order.shop, "S"); //Date SHOP_ID S-Sale R-Return
                }
                else
                {
                    deal_code = string.Format("{0} {1}  {2}", thedate1.Date.ToString("yyyy-MM-dd"), order.shop, "R");
                }
                order.deal_code = deal_code;
                order.crid = "999";
                order.employee = "opsuser";
                // The first row for a key creates the order with fixed buyer, address and payment
                // values. Its total is the line's unit price times its count.
                if (!orders.Contains(order, new OrderCompare()))
                {
                    order.buyer_name = "mallsync@retailer.example";
                    order.buyer_uin = "mallsync@retailer.example";
                    order.buyerRemark = string.Empty;
                    order.city = "广州";
                    order.create_time = thedate;
                    order.cuponfee = 0;
                    order.dealPayTypeDesc = "货到付款";
                    order.district = "";
                    order.freight = 0;
                    order.item_list = new List<OrderItem>();
                    OrderItem Item = GetOrderItem(sun, qty, actualAmount);
                    order.item_list.Add(Item);
                    order.pay_time = thedate;
                    order.province = "广东省";
                    order.receive_addr = "广东省 广州";
                    order.receive_mobile = string.Empty;
                    order.receive_name = "mallsync@retailer.example";
                    order.receive_postcode = "000000";
                    order.receive_tel = "13000000000";
                    order.totalCash = Item.item_RetailPrice * Item.item_Count;
                    order.alyPayID = "mallsync@retailer.example";
                    orders.Add(order);
                }
                else
                {
                    // When OrderCompare reports a match, FindOrder looks up the existing order by
                    // deal_code. On this path the lookup error set above on the new order is not
                    // kept, so it is added to orderAdd here with a "<br>" separator.
                    findDealCode = order.deal_code;
                    Order orderAdd = orders.Find(new Predicate<Order>(FindOrder));
                    if (string.IsNullOrEmpty(sun.Trim()))
                    {
                        orderAdd.genOrderError += string.Format("找不到产品编号为：{0} 的对应款号<br>", productCode);
                    }
                    OrderItem item = GetOrderItem(sun, qty, actualAmount);
                    itemCode = item.item_code;
                    OrderItem itemAdd = orderAdd.item_list.Find(new Predicate<OrderItem>(ItemFinder));
                    if (itemAdd != null && itemAdd.item_RetailPrice == item.item_RetailPrice)
                    {
                        // Only rows with the same unit price are merged by summing the count. A
                        // different price is kept as its own line so totals stay consistent.
                        itemAdd.item_Count += item.item_Count;
                    }
                    else
                    {
                        orderAdd.item_list.Add(item);
                    }
                    // The total grows by the rounded line value, not by the sheet amount. For
                    // example, 100 for 3 units gives 33.3333 × 3 = 99.9999, so totals can differ
                    // slightly from the sheet.
                    orderAdd.totalCash += item.item_RetailPrice * item.item_Count;
                }
            }
            return orders;
        }

        /// <summary>
        /// 根据20130806订单及物流数据(可获取运费等)
        /// </summary>
        /// <param name="dateString">yyyy-MM-dd</param>
        /// <param name="dt">20130806订单及物流数据</param>
        /// <returns></returns>
        private List<Order> GetOrderListM18BySales(string dateString, DataTable dt, bool isSale)
        {
            // An older builder that puts every order in CID03 and finds SKUs from the product
            // number alone. Download and Modify get their orders from the _New version through
            // GetOrderListM18.
            List<Order> orders = new List<Order>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Order order = new Order();
                string thedate = dateString;
                int qty;
                if (isSale)
                {
                    qty = int.Parse(dt.Rows[i]["发货数量"].ToString());
                }
                else
                {
                    qty = -System.Math.Abs(int.Parse(dt.Rows[i]["退货数量"].ToString()));
                }
                if (qty == 0)
                {
                    continue;
                }
                string productCode = dt.Rows[i]["产品编号"].ToString();
                string[] qty_0706 = productCode.Split("-".ToCharArray());
                string sun = GetSkunM18(string.Format("{0}-{1}", qty_0706[1], qty_0706[2]));
                if (string.IsNullOrEmpty(sun.Trim()))
                {
                    order.genOrderError = string.Format("找不到产品编号为：{0} 的对应款号", productCode);
                }
                decimal actualAmount;
                if (isSale)
                {
                    actualAmount = decimal.Parse(dt.Rows[i]["发货金额"].ToString());
                }
                else
                {
                    actualAmount = -System.Math.Abs(decimal.Parse(dt.Rows[i]["退货金额"].ToString()));
                }
                var thedate1 = DateTime.Parse(thedate);
                string deal_code = string.Empty;
                if (isSale)
                {
                    // The deal code has the same form as in the _New version, with the shop fixed,
                    // so codes from both builders match for CID03.
                    deal_code = thedate1.Date.ToString("yyyy-MM-dd") + " CID03  S";
                }
                else
                {
                    deal_code = thedate1.Date.ToString("yyyy-MM-dd") + " CID03  R";
                }
                order.deal_code = deal_code;
                order.shop = "CID03";
                order.crid = "999";
                order.employee = "opsuser";
                if (!orders.Contains(order, new OrderCompare()))
                {
                    order.buyer_name = "mallsync@retailer.example";
                    order.buyer_uin = "mallsync@retailer.example";
                    order.buyerRemark = string.Empty;
                    order.city = "广州";
                    order.create_time = thedate;
                    order.cuponfee = 0;
                    order.dealPayTypeDesc = "货到付款";
                    order.district = "";
                    order.freight = 0;
                    order.item_list = new List<OrderItem>();
                    OrderItem Item = GetOrderItem(sun, qty, actualAmount);
                    order.item_list.Add(Item);
                    order.pay_time = thedate;
                    order.province = "广东省";
                    order.receive_addr = "广东省 广州";
                    order.receive_mobile = string.Empty;
                    order.receive_name = "mallsync@retailer.example";
                    order.receive_postcode = "000000";
                    order.receive_tel = "13000000000";
                    order.totalCash = Item.item_RetailPrice * Item.item_Count;
                    order.alyPayID = "mallsync@retailer.example";
                    orders.Add(order);
                }
                else
                {
                    findDealCode = order.deal_code;
                    Order orderAdd = orders.Find(new Predicate<Order>(FindOrder));
                    if (string.IsNullOrEmpty(sun.Trim()))
                    {
                        orderAdd.genOrderError += string.Format("找不到产品编号为：{0} 的对应款号<br>", productCode);
                    }
                    OrderItem item = GetOrderItem(sun, qty, actualAmount);
                    itemCode = item.item_code;
                    OrderItem itemAdd = orderAdd.item_list.Find(new Predicate<OrderItem>(ItemFinder));
                    // Here lines with the same SKU merge whatever their unit price. The count is
                    // summed and the first line's price is kept.
                    if (itemAdd != null)
                    {
                        itemAdd.item_Count += item.item_Count;
                    }
                    else
                    {
                        orderAdd.item_list.Add(item);
                    }
                    orderAdd.totalCash += item.item_RetailPrice * item.item_Count;
                }
            }
            return orders;
        }

        /// <summary>
        /// Holds the key for ItemFinder. It is set right before each item_list.Find.
        /// </summary>
        private string itemCode;

        private bool ItemFinder(OrderItem item)
        {
            bool res = false;
            if (item.item_code == itemCode)
            {
                res = true;
            }
            return res;
        }

        private OrderItem GetOrderItem(string skun, int qty, decimal amount)
        {
            OrderItem Item = new OrderItem();
            Item.item_AdjustPrice = 0;
            Item.promotionID = string.Empty;
            Item.item_code = skun;
            Item.item_Count = qty;
            Item.item_DetailLink = string.Empty;
            Item.item_name = string.Empty;
            // Callers skip zero quantities, so the divisor is never zero. Amount and quantity
            // carry the same sign, so the unit price is positive for returns too: -100 / -3 gives
            // 33.3333.
            Item.item_RetailPrice = decimal.Round(amount / qty, 4);
            Item.skun = Item.item_code;
            return Item;
        }

        /// <summary>
        /// Holds the key for FindOrder. It is set right before each orders.Find.
        /// </summary>
        string findDealCode = string.Empty;

        public bool FindOrder(Order order)
        {
            return order.deal_code == findDealCode;
        }

        public DataTable XMLToTable(string filePath)
        {
            DataTable dt = new DataTable();
            if (File.Exists(filePath))
            {
                // The sheet is read as GB2312 text. The first line is dropped, and the rest must
                // be one XML document with a table of tr rows.
                StreamReader sr = new StreamReader(filePath, System.Text.Encoding.GetEncoding("GB2312"));
                sr.ReadLine();
                string xmlString = sr.ReadToEnd();
                sr.Close();
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlString);
                // The root element is found by its own name, and the first table under it is used.
                XmlNode rootNode = xmlDoc.SelectSingleNode(xmlDoc.DocumentElement.Name);
                XmlNode tableNode = rootNode.SelectSingleNode("table");
                int k = 0;
                foreach (XmlNode node in tableNode.SelectNodes("tr"))
                {
                    // The first tr gives the column names from its th cells. Every later tr fills
                    // the columns by td position, so a row with more td cells than headers throws.
                    if (k == 0)
                    {
                        foreach (XmlNode node__1 in node.SelectNodes("th"))
                        {
                            dt.Columns.Add(node__1.InnerText);
                        }
                    }
                    else
                    {
                        DataRow drr = dt.NewRow();
                        XmlNodeList list = node.SelectNodes("td");
                        for (int i = 0; i < list.Count; i++)
                        {
                            drr[i] = list[i].InnerText;
                        }
                        dt.Rows.Add(drr);
                    }
                    k++;
                }
            }
            // A missing file gives an empty table with no columns, so the builders read no rows.
            return dt;
        }

        /// <summary>
        /// Checks each character by parsing it as a one-character integer. The first failure
        /// returns false, and an empty string returns true. For example, "12a" fails at index 2.
        /// </summary>
        private bool isNumber(string str)
        {
            bool flag = true;
            for (int i = 0; i < str.Length; i++)
            {
                try
                {
                    int temp = int.Parse(str.Substring(i, 1));
                }
                catch
                {
                    flag = false;
                    return flag;
                }
            }
            return flag;
        }
    }
}
