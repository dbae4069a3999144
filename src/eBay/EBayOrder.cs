/*
 * Reads eBay sales-record spreadsheets from the folder set in the EBayOrder setting and saves them
 * as orders. Download calls GetOrderListByEBay, which loads every sheet of each unprocessed
 * .xls/.xlsx file through ExcelToTable, builds one Order per sales record number, and renames each
 * file it handled with a "(已完成)" prefix so later runs skip it. Download then passes to the lazily
 * created OrderController only orders with no genOrderError text, at least one item, a passing
 * date check and no order ID generated yet. Rejection messages are gathered into one string and
 * mailed once at the end of the run.
 */
using System;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;
using System.Data.OleDb;
using System.Collections.Generic;
using System.IO;
using System.Web;

using UnionMallBll;
using UnionMallEntity;
using Ixdenex.Common;
using Ixdenex.EShop.BusinessLogic;

namespace UnionMallSync.eBay
{
    public class EBayOrder : Handler, ISyncOrder
    {
        /// <summary>
        /// Backing field for MyController; it stays null until the property is first read.
        /// </summary>
        private OrderController myController;
        /// <summary>
        /// Strips currency markers before decimal parsing: a run of the listed capital letters
        /// followed by whitespace and an optional "$", or any lone "$". For example "AU $12.50"
        /// becomes "12.50", "GBP 3.00" becomes "3.00" and "$5.00" becomes "5.00".
        /// </summary>
        private Regex replace = new Regex(@"([AUSKDEGBPUR]+\s\$?)|\$");
        /// <summary>
        /// Set at the start of each Download from the settings value, then passed to
        /// GetOrderListByEBay as the folder to scan.
        /// </summary>
        private string fileDirectory = string.Empty;


        #region ISyncOrder 成员
        public void SaveOrder()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 下载订单列表
        /// </summary>
        public void Download()
        {
            // Gathers every rejection message for this run, each ending in "<br>". A mail is sent
            // only when this ends up non-empty.
            string genOrderError = string.Empty;

            fileDirectory = UnionMallSync.Properties.Settings.Default.EBayOrder;
            // The order cache is cleared before any parsing or ID lookups in this run.
            Ixdenex.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
            Log("eBay拉单程序开始:");
            List<Order> orderList = this.GetOrderListByEBay(fileDirectory);

            Log("eBay订单数量:" + orderList.Count);
            foreach (Order order in orderList)
            {
                // SucceedOrderList is static, so it is shared by every instance and keeps its
                // entries between calls. A deal code already in it is passed over without a log
                // line or mail text.
                if (!OrderController.SucceedOrderList.Contains(order.deal_code))
                {
                    // genOrderError is filled during parsing when an item price is above the
                    // stored original price. Orders with any such text, or with an empty item
                    // list, go to the error branch instead of being saved.
                    if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                    {
                        // create_time was written as a yyyy-MM-dd string during parsing and is
                        // parsed back here. When checkDate returns false the order is logged and
                        // mailed as past the settlement date.
                        if (Tools.Instance.checkDate(DateTime.Parse(order.create_time)))
                        {
                            // A non-empty ID means this deal code was already turned into an order
                            // under the EBAY mall ID, so it is not saved again.
                            string order_id = Ixdenex.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(UnionMallSync.eBay.EBaySetting.UNION_MALL_ID, order.deal_code);
                            if (string.IsNullOrEmpty(order_id))
                            {
                                // A fresh ID is generated from the order's marketID ("AU", "UK",
                                // "DE" or "GB") before SaveOrder is called with that ID.
                                order_id = Ixdenex.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID(order.marketID);
                                Log("eBay拉单开始:" + order_id + ":" + order.deal_code);
                                this.MyController.SaveOrder(order, order_id, UnionMallSync.eBay.EBaySetting.UNION_MALL_ID, order.marketID);
                                Log("eBay拉单完成:" + order_id + ":" + order.deal_code);
                            }
                            else
                            {
                                // Recording the deal code lets later passes skip it at the
                                // SucceedOrderList check without another ID lookup.
                                OrderController.SucceedOrderList.Add(order.deal_code);
                            }
                        }
                        else
                        {
                            Log("eBay拉单错误信息：" + order.deal_code + ":" + order.create_time + "超过结算日期", "F");
                            genOrderError += string.Format("eBay拉单错误信息：{0}:{1}超过结算日期<br>", order.deal_code, order.create_time);
                        }
                    }
                    else
                    {
                        Log("eBay拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                        genOrderError += string.Format("eBay拉单错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                    }
                }
            }
            if (!string.IsNullOrEmpty(genOrderError))
            {
                // GetEmailRole is called with the codes "F", "T" and "C" to get the three address
                // arguments. The body is the accumulated "<br>"-separated messages.
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(UnionMallSync.eBay.EBaySetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(UnionMallSync.eBay.EBaySetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(UnionMallSync.eBay.EBaySetting.UNION_MALL_ID, "C"), "eBay拉单错误信息", genOrderError);
            }
            Log("eBay拉单程序结束:");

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


        #region 处理文件
        /// <summary>
        /// Returns the orders parsed from every matching file in the folder. Each file is renamed
        /// after processing, so running this twice on the same folder does not read the same file
        /// twice. The returned list is built up across all files.
        /// </summary>
        private List<Order> GetOrderListByEBay(string location)
        {
            List<Order> orders = new List<Order>();
            // GetFileSystemEntries returns subdirectories as well as files. Directories are
            // filtered out later by the File.Exists check.
            string[] fileArray = Directory.GetFileSystemEntries(location);
            foreach (string filePath in fileArray)
            {
                // Files already renamed by an earlier run carry one of these prefixes and are
                // skipped.
                if (Path.GetFileName(filePath).StartsWith("(已完成)") || Path.GetFileName(filePath).StartsWith("(DONE)"))
                {
                    continue;
                }
                // IndexOf searches the whole path, so the first dot anywhere in it, including in a
                // directory name, marks where both the extension check and the shop number are
                // taken.
                int endIndex = filePath.IndexOf(".");
                if (endIndex > 0)
                {
                    // The test is a case-insensitive "contains", so ".xls" and ".xlsx" both pass.
                    if (filePath.Substring(endIndex, filePath.Length - endIndex).ToUpper().Contains(".XLS"))
                    {
                        string fileName = filePath;
                        decimal item_amount = 0;
                        bool skunExist = false;
                        if (File.Exists(fileName))
                        {
                            // The shop number is the two characters just before that dot. For
                            // example, "...\orders_07.xls" gives "07", which becomes the prefix of
                            // every deal_code taken from this file.
                            string shopNo = fileName.Substring(endIndex - 2, 2);
                            string orderPre = string.Empty;

                            // An exception anywhere in this file's rows, such as an unparsable
                            // price or a skun shorter than 11 characters, renames the file with
                            // the "(错误)" prefix. Orders already added from earlier rows stay in
                            // the list.
                            try
                            {
                                DataTable tbSource = ExcelToTable(fileName);
                                for (int i = 0; i < tbSource.Rows.Count; i++)//遍历每行
                                {
                                    item_amount = 0;
                                    Order order = new Order();
                                    // Every "R" character is removed from the record number. Rows
                                    // whose record number is then empty are skipped.
                                    orderPre = tbSource.Rows[i]["SalesRecordNumber"].ToString().Replace("R", string.Empty);
                                    if (string.IsNullOrEmpty(orderPre))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        // deal_code is the shop number followed by the record
                                        // number, for example "07" + "1234" gives "071234".
                                        // Download uses this key for SucceedOrderList and the
                                        // generated-ID lookup.
                                        order.deal_code = string.Format("{0}{1}", shopNo, orderPre);
                                        // Names of 50 characters or more are cut to their first 49
                                        // characters. A 60-character name keeps characters 0 to
                                        // 48.
                                        order.buyer_name = tbSource.Rows[i]["BuyerFullname"].ToString().Length >= 50 ? tbSource.Rows[i]["BuyerFullname"].ToString().Substring(0, 49) : tbSource.Rows[i]["BuyerFullname"].ToString();
                                        order.receive_name = tbSource.Rows[i]["BuyerFullname"].ToString().Length >= 50 ? tbSource.Rows[i]["BuyerFullname"].ToString().Substring(0, 49) : tbSource.Rows[i]["BuyerFullname"].ToString();
                                        order.receive_mobile = tbSource.Rows[i]["BuyerPhoneNumber"].ToString();
                                        order.receive_tel = tbSource.Rows[i]["BuyerPhoneNumber"].ToString();
                                        order.buyer_uin = tbSource.Rows[i]["BuyerEmail"].ToString();
                                        order.city = tbSource.Rows[i]["BuyerCity"].ToString();
                                        // Produces "Address1 Address2,City,Country".
                                        order.receive_addr = string.Format("{0} {1},{2},{3}", tbSource.Rows[i]["BuyerAddress1"], tbSource.Rows[i]["BuyerAddress2"], order.city, tbSource.Rows[i]["BuyerCountry"]);
                                        order.receive_postcode = tbSource.Rows[i]["BuyerZip"].ToString();
                                        order.buyerRemark = string.Format("客户名:{0} 备注:{1}", tbSource.Rows[i]["BuyerFullname"].ToString(), tbSource.Rows[i]["Notestoyourself"].ToString());
                                        // Convert.ToDecimal throws if anything other than a number
                                        // is left after the regex, which sends the whole file to
                                        // the error branch.
                                        order.freight = Convert.ToDecimal(replace.Replace(tbSource.Rows[i]["ShippingandHandling"].ToString(), String.Empty));
                                        // The market is chosen from the currency text in the
                                        // shipping column, tested in this order. "AU" is checked
                                        // first, then "GBP" gives "UK", "EUR" gives "DE", and
                                        // anything else gives "GB".
                                        if (tbSource.Rows[i]["ShippingandHandling"].ToString().Contains("AU"))
                                        {
                                            order.marketID = "AU";
                                        }
                                        else if (tbSource.Rows[i]["ShippingandHandling"].ToString().Contains("GBP"))
                                        {
                                            order.marketID = "UK";
                                        }
                                        else if (tbSource.Rows[i]["ShippingandHandling"].ToString().Contains("EUR"))
                                        {
                                            order.marketID = "DE";
                                        }
                                        else
                                        {
                                            order.marketID = "GB";
                                        }
                                        order.dealPayTypeDesc = tbSource.Rows[i]["PaymentMethod"].ToString();
                                        // The total is rounded to 2 decimal places. Item prices
                                        // are rounded to 3.
                                        order.totalCash = decimal.Round(Convert.ToDecimal(replace.Replace(tbSource.Rows[i]["TotalPrice"].ToString(), String.Empty)), 2);
                                        string paytimeInString = tbSource.Rows[i]["PaidonDate"].ToString();
                                        // With an empty PaidonDate the message is written into
                                        // genOrderError. All later parsing and orders.Add are
                                        // inside the else branch, so such a row produces no order.
                                        if (string.IsNullOrEmpty(paytimeInString))
                                        {
                                            order.genOrderError += string.Format("店铺代码GIO{0}，店铺名：Selbevo_{1}，eBay订单号：{2} 没有付款时间<br>", shopNo, shopNo, orderPre);
                                        }
                                        else
                                        {
                                            // The last two characters of the date text are moved
                                            // to the front, and the character before them is
                                            // dropped. For example "Mar-15-13" becomes
                                            // "13-Mar-15", which is then parsed with the current
                                            // culture and stored as yyyy-MM-dd. The sale date
                                            // below is handled the same way.
                                            order.pay_time = Convert.ToDateTime(string.Format("{0}-{1}", paytimeInString.Substring(paytimeInString.Length - 2, 2), paytimeInString.Substring(0, paytimeInString.Length - 3))).ToString("yyyy-MM-dd");
                                            string orderTimeInString = tbSource.Rows[i]["saledate"].ToString();
                                            order.create_time = Convert.ToDateTime(string.Format("{0}-{1}", orderTimeInString.Substring(orderTimeInString.Length - 2, 2), orderTimeInString.Substring(0, orderTimeInString.Length - 3))).ToString("yyyy-MM-dd");

                                            // Appends a dispatch instruction to buyerRemark for
                                            // the known service names. Any other service adds
                                            // nothing.
                                            switch (tbSource.Rows[i]["ShippingService"].ToString())
                                            {
                                                case "Standard Shipping from outside US":
                                                    order.buyerRemark += "送货方式：经e邮宝寄出。 收货时间：每天，跟EMS收货。";
                                                    break;
                                                case "Express":
                                                    order.buyerRemark += "送货方式：经DHL寄出。 收货时间：每天，通知DHL來收。";
                                                    break;
                                                case "Small Parcel With Tracking":
                                                    order.buyerRemark += "送货方式：经TA公司上门收送。 收货时间：星期一至五 中午12点。";
                                                    break;
                                                case "Standard Delivery from outside UK":
                                                    order.buyerRemark += "送货方式：送貨到以下地址 地址：示例市示例区示例路1号示例仓库二层。收件人：张明。联系电话：13800000000";
                                                    break;
                                                case "Sparversand aus dem Ausland":
                                                    order.buyerRemark += "送货方式：送貨到以下地址 地址：示例市示例区示例路1号示例仓库二层。收件人：张明。联系电话：13800000000";
                                                    break;
                                            }

                                            // Single quotes are doubled so that a quote in the
                                            // record number cannot break the filter expression.
                                            // The result holds every row in the table with this
                                            // record number, the current row included.
                                            DataRow[] rows = tbSource.Select(string.Format("SalesRecordNumber='{0}'", tbSource.Rows[i]["SalesRecordNumber"].ToString().Replace("'", "''")));
                                            // A record with one row is itself the single item
                                            // line.
                                            if (rows.Length == 1)
                                            {
                                                OrderItem item = new OrderItem();
                                                string skun = tbSource.Rows[i]["CustomLabel"].ToString();
                                                int count = Convert.ToInt32(tbSource.Rows[i]["Quantity"]);
                                                // Custom labels that are not 15 characters long get
                                                // a leading "0". For example, a 14-character label
                                                // becomes 15 characters long.
                                                if (skun.Length == 15)
                                                {
                                                    item.skun = skun;
                                                }
                                                else
                                                {
                                                    item.skun = string.Format("0{0}", skun);
                                                }
                                                item.item_code = tbSource.Rows[i]["ItemNumber"].ToString();
                                                item.item_name = tbSource.Rows[i]["ItemTitle"].ToString();
                                                // The price is rounded to 3 decimal places. Its
                                                // first 11 characters are then used below as the
                                                // style key for the original-price lookup in this
                                                // order's market.
                                                item.item_RetailPrice = decimal.Round(Convert.ToDecimal(replace.Replace(tbSource.Rows[i]["SalePrice"].ToString(), String.Empty)), 3);
                                                item.item_Count = count;
                                                decimal oriPrice = UMProductBLL.Instance.GetstyleOriPrice(EBaySetting.UNION_MALL_ID, item.skun.Substring(0, 11),order.marketID);
                                                // A sale price above the stored original price adds
                                                // an error, which makes Download reject the order
                                                // and mail the message.
                                                if (item.item_RetailPrice > oriPrice)
                                                {
                                                    order.genOrderError +=
                                                        string.Format("店铺代码GIO{0},eBay订单号：{1},商品{2}的价格错误，EshopOffice的价格是{3}，eBay的价格是{4}<br>",
                                                                      shopNo,
                                                                      orderPre,
                                                                      item.skun,
                                                                      oriPrice,
                                                                      item.item_RetailPrice);
                                                }
                                                order.item_list.Add(item);
                                                // The value is the item total plus freight minus the
                                                // amount paid. For example, 2 × 10.000 + 3 − 20.00 =
                                                // 3.
                                                order.cuponfee = item.item_RetailPrice * count + order.freight - order.totalCash;
                                            }
                                            else
                                            {
                                                // For a multi-row record the loop starts at index 1,
                                                // so rows[0] is not read as an item line. Only the
                                                // later rows with the same record number are.
                                                for (int a = 1; a < rows.Length; a++)
                                                {
                                                    skunExist = false;
                                                    OrderItem item = new OrderItem();
                                                    string skun = rows[a]["CustomLabel"].ToString();
                                                    int count = Convert.ToInt32(rows[a]["Quantity"]);
                                                    decimal price = Convert.ToDecimal(replace.Replace(rows[a]["SalePrice"].ToString(), String.Empty));
                                                    if (skun.Length == 15)
                                                    {
                                                        item.skun = skun;
                                                    }
                                                    else
                                                    {
                                                        item.skun = string.Format("0{0}", skun);
                                                    }
                                                    // Lines with the same padded skun are merged into
                                                    // one item instead of being added twice.
                                                    for (int j = 0; j < order.item_list.Count; j++)
                                                    {
                                                        if (order.item_list[j].skun.Equals(item.skun))
                                                        {
                                                            order.item_list[j].item_Count += count; ;
                                                            // item_Count is raised first, so item_Count − count
                                                            // gives back the old count for a weighted average.
                                                            // For example, with 2 units at 10 and a new 1 at 13,
                                                            // the count becomes 3 and the price is (10×2 +
                                                            // 13×1)/3 = 11.000.
                                                            order.item_list[j].item_RetailPrice = decimal.Round((order.item_list[j].item_RetailPrice
                                                                * (order.item_list[j].item_Count - count) + price * count) / order.item_list[j].item_Count, 3);
                                                            skunExist = true;
                                                            break;
                                                        }
                                                    }
                                                    // The price check and the item_amount total run for
                                                    // merged lines too, before the continue below.
                                                    decimal oriPrice = UMProductBLL.Instance.GetstyleOriPrice(EBaySetting.UNION_MALL_ID, item.skun.Substring(0, 11), order.marketID);
                                                    if (price > oriPrice)
                                                    {
                                                        order.genOrderError +=
                                                            string.Format("店铺代码GIO{0},eBay订单号：{1},商品{2}的价格错误，EshopOffice的价格是{3}，eBay的价格是{4}<br>",
                                                                          shopNo,
                                                                          orderPre,
                                                                          item.skun,
                                                                          oriPrice,
                                                                          price);
                                                    }
                                                    item_amount += price * count;
                                                    if (skunExist)
                                                    {
                                                        continue;
                                                    }
                                                    item.item_code = rows[a]["ItemNumber"].ToString();
                                                    item.item_name = rows[a]["ItemTitle"].ToString();
                                                    item.item_RetailPrice = price;
                                                    item.item_Count = count;
                                                    order.item_list.Add(item);
                                                }
                                                // Same formula as the single-row case, but using the
                                                // sum of price × count over every line read.
                                                order.cuponfee = item_amount + order.freight - order.totalCash;
                                                // Together with the loop's own i++, this moves past
                                                // the rest of this record's rows. It relies on those
                                                // rows coming straight after the current one in the
                                                // table.
                                                i += rows.Length - 1;
                                            }

                                            // For the pickup shipping option, a print instruction
                                            // is appended listing each item as "skun * count".
                                            if (order.buyerRemark.Contains("TA公司上门收送"))
                                            {
                                                order.buyerRemark += string.Format("打印一張普通的A4紙，內容包括:店铺代码GIO{0}，店铺名：Selbevo_{1}，eBay订单号：{2}  货品SKU:", shopNo, shopNo, orderPre);
                                                for (int x = 0; x < order.item_list.Count; x++)
                                                {
                                                    order.buyerRemark += string.Format("{0} * {1} 。", order.item_list[x].skun, order.item_list[x].item_Count);
                                                }
                                            }
                                            orders.Add(order);
                                        }
                                    }
                                }
                                // orders holds results from earlier files as well, so this count
                                // is zero only if no file so far has produced an order.
                                if (orders.Count == 0)
                                {
                                    File.Move(filePath, Path.GetDirectoryName(filePath) + "\\(已完成)(错误 对比后没有销售记录)" + Path.GetFileName(filePath));
                                }
                                else
                                {
                                    // The "(已完成)" prefix makes the filter at the top skip this
                                    // file on later runs.
                                    File.Move(filePath, Path.GetDirectoryName(filePath) + "\\(已完成)" + Path.GetFileName(filePath));
                                }
                            }
                            catch (Exception)
                            {
                                File.Move(filePath, Path.GetDirectoryName(filePath) + "\\(已完成)(错误)" + Path.GetFileName(filePath));
                            }
                        }
                    }
                }
            }
            return orders;
        }

        /// <summary>
        /// 可以Excel到Table
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private DataTable ExcelToTable(string filePath)
        {
            // Returns an empty table if the file does not exist. Otherwise it returns the rows of
            // every sheet merged into one table.
            DataTable dt = new DataTable();
            if (File.Exists(filePath))
            {
                //找到Excel中的表的名字

                String strCon = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filePath + ";Extended Properties=Excel 8.0;";
                OleDbConnection objConn = new OleDbConnection(strCon);
                try
                {
                    // The Jet 4.0 provider is tried first. If Open throws, the connection is
                    // retried with ACE 12.0, using "Excel 12.0 Xml" for .xlsx and "Excel 8.0" for
                    // any other extension.
                    objConn.Open();
                }
                catch
                {
                    //连接字符串2007
                    strCon = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties=" + (Path.GetExtension(filePath).ToLower() == ".xlsx" ? "\"Excel 12.0 Xml\"" : "Excel 8.0") + ";";
                    objConn = new OleDbConnection(strCon);
                    objConn.Open();
                }

                // The schema table lists the sheet and range names used as table names in the
                // queries below.
                DataTable dtSheetName = objConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);

                objConn.Close();
                for (int i = 0; i < dtSheetName.Rows.Count; i++)
                {
                    string tableName = dtSheetName.Rows[i]["Table_Name"].ToString();
                    // Table names ending in "_" are not read.
                    if (tableName.EndsWith("_"))
                        continue;
                    string strCom = "select * from [" + tableName + "]";
                    OleDbCommand objCom = new OleDbCommand(strCom, new OleDbConnection(strCon));
                    OleDbDataAdapter da = new OleDbDataAdapter(objCom);
                    // Each sheet is filled into the same DataTable, so rows from all sheets are
                    // appended and columns are merged by name. Fill opens and closes its own new
                    // connection.
                    da.Fill(dt);




                }

            }

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // Spaces are removed from column names, for example "Buyer Email" becomes
                // "BuyerEmail". GetOrderListByEBay looks columns up by these space-free names.
                dt.Columns[i].ColumnName = dt.Columns[i].ColumnName.Replace(" ", string.Empty);
            }


            return dt;
        }
        #endregion



        /// <summary>
        /// The controller is created on first read and reused for the rest of the object's life.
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

    }
}
