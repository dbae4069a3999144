/*
 * Reads purchase orders from Excel sheets in a configured folder and saves the new ones through
 * OrderController. Download clears the order cache and calls GetOrderListGalsatia, which turns
 * each unprocessed .xls file into Order objects. It then sorts them and saves each valid order
 * whose deal code has no generated ID yet. Problems are logged, collected and mailed in one
 * message at the end. The parser records fully read files in the shared parsedFiles list, and
 * Download later prefixes those names with "(已完成)" so later runs skip them. Most other ISyncOrder
 * members throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tiger.EShop.Entity;
using System.Data;
using Tiger.EShop.BusinessLogic;

namespace UnionMallSync.Galsatia
{
    public class ZouGalsatiaOrder : Handler, ISyncOrder
    {
        OrderController myController = null;
        /// <summary>
        /// Set just before ItemFinder is passed to List.Find, because the predicate reads this
        /// field instead of taking the code as an argument.
        /// </summary>
        string itemCode;
        /// <summary>
        /// Set just before FindOrder is passed to List.Find; FindOrder compares each order's
        /// deal_code against this value.
        /// </summary>
        string findDealCode;
        /// <summary>
        /// Filled by GetOrderListGalsatia and emptied by Download after the rename loop, so the two
        /// calls must run in that order.
        /// </summary>
        List<string> parsedFiles = new List<string>();
        /// <summary>
        /// Download replaces this value from application settings before it reads any files.
        /// </summary>
        string fileDirectory = @"D:\unionmall\GalsatiaOrder";
        #region ISyncOrder 成员

        public void SaveOrder()
        {
            throw new System.NotSupportedException();
        }

        public void Download()
        {
           // Collects one HTML line per rejected order, joined by <br>; a mail is sent only when
           // this is non-empty.
           string errors = string.Empty;
           fileDirectory = UnionMallSync.Properties.Settings.Default.GalsatiaOrder;
           
            // The cache is cleared before GetGenedOrderID is called for any order in this run.
            OrderManager.Instance.RemoveAllOrderCache();
            this.Log(GalsatiaSetting.UNION_MALL_ID + "拉单程序开始:");
            

            List<Order> olist = this.GetOrderListGalsatia(this.fileDirectory);
            olist.Sort(new CompareOrder());
            
            this.Log(GalsatiaSetting.UNION_MALL_ID + "订单数量:" + olist.Count);
            List<DateTime> datelist = new List<DateTime>();

            foreach (Order order in olist)
            {
                // An order is saved only when parsing left no genOrderError and it holds at least
                // one item. Otherwise it is logged with flag "F" and added to the mail text.
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    // create_time is the raw text from the sheet's date row. If DateTime.Parse
                    // cannot read it, the exception leaves Download, so neither the mail nor the
                    // rename loop runs.
                    if (Tools.Instance.checkDate(DateTime.Parse(order.create_time)))
                    {
                        // A non-empty ID means this deal code was already saved under a generated
                        // ID, so the order is skipped without any log.
                        string newid = OrderManager.Instance.GetGenedOrderID(GalsatiaSetting.UNION_MALL_ID, order.deal_code);
                        if (string.IsNullOrEmpty(newid))
                        {
                            newid = OrderManager.Instance.GenNewUnionMallOrderID();
                            this.Log(GalsatiaSetting.UNION_MALL_ID + "拉单开始:" + newid + ":" + order.deal_code);
                            this.MyController.SaveOrder(order, newid, GalsatiaSetting.UNION_MALL_ID);
                            this.Log(GalsatiaSetting.UNION_MALL_ID + "拉单完成:" + newid + ":" + order.deal_code);
                        }
                    }
                    else
                    {
                        this.Log(GalsatiaSetting.UNION_MALL_ID + "拉单错误信息：" + order.deal_code + ":" + order.create_time + 
                            "超过结算日期", "F");
                        errors += string.Format(GalsatiaSetting.UNION_MALL_ID + "拉单错误信息：{0}:{1}超过结算日期<br>", order.deal_code, order.create_time);
                    }
                }
                else
                {
                    this.Log(GalsatiaSetting.UNION_MALL_ID + "拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    errors += string.Format(GalsatiaSetting.UNION_MALL_ID + "拉单错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                }
            }

           

            if (!string.IsNullOrEmpty(errors))
            {
                // Recipients come from GetEmailRole with the role codes F, T and C.
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "C"),
                GalsatiaSetting.UNION_MALL_ID + "拉单错误信息", errors);
            }
            // A failed move is logged and the loop goes on to the next file. That file keeps its
            // name and is parsed again next run, where the GetGenedOrderID check prevents its
            // orders from being saved twice.
            foreach (string file in parsedFiles)
            {
                try
                {
                    // Example: D:\in\a.xls is renamed to D:\in\(已完成)a.xls in the same folder.
                    System.IO.File.Move(file, System.IO.Path.GetDirectoryName(file) + "\\(已完成)" + System.IO.Path.GetFileName(file));
                }
                catch (Exception ex)
                {
                    this.Log(GalsatiaSetting.UNION_MALL_ID + "拉单错误信息：" + file + ":" + ex.Message, "F");
                }
            }
            parsedFiles.Clear();
            this.Log(GalsatiaSetting.UNION_MALL_ID + "拉单程序结束:");
        }

        #endregion

        #region ISyncOrder 成员

        public void Completed(string OrderID)
        {
            throw new System.NotSupportedException();
        }

        #endregion

        #region ISyncOrder 成员

        public void Cancel()
        {
            throw new System.NotSupportedException();
        }

        #endregion

        #region ISyncOrder 成员


        public void Cancel(string orderid)
        {
            
        }

        #endregion

       

        #region ISyncOrder 成员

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
            throw new System.NotSupportedException();
        }

        public void VerifyOrder(string OrderID)
        {
            throw new System.NotSupportedException();
        }

        

        #endregion
        /// <summary>
        /// Creates the controller on first use and reuses it for every later save by this instance.
        /// </summary>
        public OrderController MyController
        {
            get
            {
                if (this.myController == null)
                    this.myController = new OrderController();
                return this.myController;
            }
        }

        /// <summary>
        /// Builds Order objects from every .xls entry in location whose name lacks the "(已完成)"
        /// prefix. Each file that is read without an exception is queued in parsedFiles. A failing
        /// file sends an error mail, and any orders it added are removed.
        /// </summary>
        public List<Order> GetOrderListGalsatia(string location)
        {
            List<Order> olist = new List<Order>();
            parsedFiles.Clear();
            // Directories are returned as well; the File.Exists check below drops them.
            string[] files = System.IO.Directory.GetFileSystemEntries(location);
            foreach (string file in files)
            {
                if (System.IO.Path.GetFileName(file).StartsWith("(已完成)"))
                {
                    continue;
                }
               
                // The extension is taken from the first dot anywhere in the full path. For
                // example, D:\in\po.xlsx yields ".xlsx", which also passes Contains(".xls").
                int pos = file.IndexOf(".");
                if (pos > 0)
                {
                    string lastName = file.Substring(pos,file.Length-pos);
                    if (lastName.Contains(".xls"))
                    {
                        string path = file;
                        if (System.IO.File.Exists(path))
                        {
                            // Marks where this file's orders begin in olist, so the catch can
                            // remove only those.
                            int startCount = olist.Count;
                            try
                            {
                                string d_date = string.Empty;
                                // Only the sheet named Sheet1 is read, through the query passed to
                                // ImportFromExcel.
                                string sql = "SELECT * FROM [Sheet1$]";
                               DataTable dt = Tools.Instance.ImportFromExcel(path, sql).Tables[0];
                                Order order = new Order();
                                order.item_list = new List<OrderItem>();
                                order.genOrderError = string.Empty;
                                int cc = 0;
                                string deal_code=string.Empty;
                              
                                // Column 2 holds labels, and column 3 holds the deal code or date
                                // beside them. Item rows keep the quantity in column 9, the line
                                // amount in column 11 and the barcode in column 13. A row whose
                                // first cell is "合计" ends the sheet.
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    // A fresh Order starts whenever the current item count is a
                                    // multiple of 200, including zero on the first row, or when
                                    // a new deal code has been read.
                                    if (order.item_list.Count % 200 == 0 || order.deal_code != deal_code)
                                    {
                                        order = new Order();
                                        order.item_list = new List<OrderItem>();
                                        order.genOrderError = string.Empty;
                                    }
                                    // Values read from these label rows stay in effect for every
                                    // item row that follows, until another label row replaces
                                    // them.
                                    if (dt.Rows[i][2].ToString() == "采购单号:") deal_code = dt.Rows[i][3].ToString();
                                    if (dt.Rows[i][2].ToString() == "订单日期:") d_date = dt.Rows[i][3].ToString();
                                    string skun = dt.Rows[i][13].ToString().Trim();
                                    if (dt.Rows[i][0].ToString().Trim() == "合计")
                                    {
                                        break;
                                    }
                                    if (!string.IsNullOrEmpty(skun))
                                    {
                                        // This skips the column header row, which has the header
                                        // text in the barcode column.
                                        if (skun == "商品条形码")
                                        {
                                            continue;
                                        }
                                        string barCode = skun;
                                        // An 11-character code gets "0" in front and "001" after
                                        // its seventh character. For example, 12345678901 becomes
                                        // 012345670018901. A 14-character code only gets the
                                        // leading "0". Other lengths pass through unchanged.
                                        if(barCode.Length==11)
                                            barCode = "0" + barCode.Substring(0, 7) + "001" + barCode.Substring(7, 4);
                                        else if(barCode.Length==14)
                                            barCode = "0" + barCode;
                                        if (string.IsNullOrEmpty(barCode))
                                        {
                                            order.genOrderError =skun;
                                            break;
                                        }
                                        
                                        // This is the line total, not a unit price; GetOrderItem
                                        // divides it by qty.
                                        string amount = dt.Rows[i][11].ToString();
                                        // A non-numeric quantity throws. The catch mails the error
                                        // and leaves the file unrenamed, so it is read again next
                                        // run. Orders built from this file are dropped from the
                                        // returned list.
                                        int qty = int.Parse(dt.Rows[i][9].ToString());
                                        // Skipping zero quantities also keeps GetOrderItem from
                                        // dividing by zero.
                                        if (qty == 0)
                                            continue;
                                        order.deal_code = deal_code;
                                        order.employee = "staff01";
                                        // When OrderCompare finds no matching order in olist, this
                                        // order gets fixed buyer, payment and receiver fields and
                                        // its first item, and is then added. Otherwise the row's
                                        // item goes to the order already in olist.
                                        if (!olist.Contains(order, new OrderCompare()))
                                        {
                                            order.buyer_name = "buyer@mall.example";
                                            order.buyer_uin = "buyer@mall.example";
                                            order.buyerRemark = string.Empty;
                                            // Both create_time and pay_time take the date text as
                                            // read from the sheet; Download parses it later.
                                            order.create_time = d_date;
                                            order.cuponfee = 0M;
                                            order.dealPayTypeDesc = "工商银行银行转账";
                                            order.district = "";
                                            order.freight = 0m;
                                            order.item_list = new List<OrderItem>();
                                            OrderItem item = GetOrderItem(barCode, qty, decimal.Parse(amount));
                                            order.item_list.Add(item);
                                            order.pay_time = d_date;
                                            order.province = "广东省";
                                            order.city = "深圳";
                                            order.receive_addr = "深圳市宝安区示例路1号示例物流园1号仓";
                                            order.receive_mobile = "13800000000";
                                            order.receive_name = "张三";
                                            order.receive_postcode = "000000";
                                            order.receive_tel = "0755-00000000";
                                            // Example: amount 100 and qty 3 give a unit price of
                                            // 33.3333, so totalCash is 99.9999.
                                            order.totalCash = item.item_RetailPrice * item.item_Count;
                                            order.alyPayID = "buyer@mall.example";
                                            
                                            if (string.IsNullOrEmpty(barCode.Trim()))
                                            {
                                                order.genOrderError = order.genOrderError + "找不到款号:" + skun + "<br>";
                                            }
                                            olist.Add(order);
                                        }
                                        else
                                        {
                                            findDealCode = order.deal_code;
                                            // Find returns the first order whose deal_code equals
                                            // findDealCode, as set just above.
                                            Order curOrder = olist.Find(new System.Predicate<Order>(FindOrder));
                                            if (string.IsNullOrEmpty(barCode.Trim()))
                                            {
                                                curOrder.genOrderError = curOrder.genOrderError + "找不到款号:" + skun + "<br>";
                                            }
                                            OrderItem newItem = GetOrderItem(barCode, qty, decimal.Parse(amount));
                                            itemCode = newItem.item_code;
                                            OrderItem oldItem = curOrder.item_list.Find(new System.Predicate<OrderItem>(ItemFinder));
                                            // Lines with the same item code are merged only when
                                            // both counts have the same sign; lines with opposite
                                            // signs stay separate.
                                            if (oldItem != null && oldItem.item_Count * qty > 0)
                                            {
                                                // Example: the old line has 2 units at 10.0000, so
                                                // curAmount is 20. A new row with qty 3 and amount
                                                // 36 gives thisAmount 56 and total 5, so the unit
                                                // price becomes 11.2000.
                                                decimal curAmount = oldItem.item_RetailPrice * oldItem.item_Count;
                                                decimal thisAmount = curAmount + decimal.Parse(amount);
                                               
                                                int curQty = oldItem.item_Count;

                                                int total = curQty + qty;
                                                oldItem.item_Count = total;
                                                oldItem.item_RetailPrice =decimal.Round(thisAmount /total,4);
                                                // The old line's value is taken out of totalCash and
                                                // its merged value is added back; in the example
                                                // above, 20 comes out and 56 goes in.
                                                curOrder.totalCash = curOrder.totalCash - curAmount + oldItem.item_Count * oldItem.item_RetailPrice;
                                            }
                                            else
                                            {
                                                // An item that has no matching line, or has a count
                                                // of the opposite sign, is appended as a new line
                                                // and added to totalCash.
                                                curOrder.item_list.Add(newItem);
                                                curOrder.totalCash =curOrder.totalCash+ newItem.item_RetailPrice * newItem.item_Count;
                                            }
                                        }
                                        cc++;
                                    }
                                }
                                // The file is queued for the prefix only after the whole sheet
                                // parses; Download adds it after saving, and prefixed files are
                                // skipped above.
                                parsedFiles.Add(file);
                            }
                            catch (Exception ex)
                            {
                                // This removes every order appended to olist since this file
                                // began. Example: with startCount 4 and 7 orders in the list, the
                                // entries at indexes 4 to 6 are dropped.
                                olist.RemoveRange(startCount, olist.Count - startCount);
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>" + GalsatiaSetting.UNION_MALL_ID + "拉单错误信息:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("错误:" + ex.Message);
                                sb.AppendLine("</br>");
                                sb.AppendLine("文件:" + path.ToString());
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");
                                // The mail names the file and the exception message. The file is
                                // not added to parsedFiles, so the next run reads it again.
                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "C"),
               GalsatiaSetting.UNION_MALL_ID + "拉单错误信息", sb.ToString());
                            }
                        }
                    }
                }
            }
            return olist;

        }

        /// <summary>
        /// Matches the item whose item_code equals the itemCode field, which the caller sets before
        /// calling Find.
        /// </summary>
        private bool ItemFinder(OrderItem item)
        {
            bool isfind = false;
            if (item.item_code == itemCode)
            {
                isfind = true;
            }
            return isfind;
        }

        /// <summary>
        /// Turns one sheet row into an order line. A 12-character code gets "001" after its eighth
        /// character. The unit price is amount divided by qty, rounded to 4 decimals, so qty must
        /// not be zero.
        /// </summary>
        private OrderItem GetOrderItem(string skun, int qty, decimal amount)
        {
            OrderItem oi = new OrderItem();
            oi.item_AdjustPrice = 0M;
            if (skun.Length == 12)
            {
                oi.item_code = skun.Substring(0, 8) + "001" + skun.Substring(8, 4);
            }
            else
            {
                oi.item_code = skun;
            }
            oi.item_Count = qty;
            oi.item_DetailLink = string.Empty;
            oi.item_name = string.Empty;
            oi.item_RetailPrice = decimal.Round(amount / qty,4);
            // skun stores the same normalized code as item_code.
            oi.skun = oi.item_code;
            return oi;
        }


        /// <summary>
        /// Used as a List.Find predicate; it matches on the findDealCode field set by the caller.
        /// </summary>
        public bool FindOrder(Order order)
        {
            return order.deal_code == findDealCode;
        }
    }
}
