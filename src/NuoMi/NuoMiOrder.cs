/*
 * Imports orders from Excel sheets left in a configured folder, and separately writes carrier
 * names and tracking numbers back into a sheet the user picks. Download runs importOrder, which
 * calls GetOrderListNuoMi to turn each unprocessed .xls row into an Order, using GetSkun and a
 * per-style price for each item. importOrder then sorts the orders, saves those that pass its
 * checks through OrderController, renames every scanned file with a "(已完成)" prefix and mails any
 * errors it collected. ClearSendGood runs exportCompleteOrder, which opens a file dialog, looks up
 * each order's express number and updates the sheet through OLE DB. The readFiles field is shared:
 * importOrder resets it, GetOrderListNuoMi fills it and importOrder then reads it, so the reset
 * must come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.IO;
using Tiger.EShop.Entity;
using UnionMallBll;

namespace UnionMallSync.NuoMi
{
    public class NuoMiOrder : Handler, ISyncOrder
    {
        private OrderController myController;
        private const string NAME_EXCEL = "Excel.Application";

        #region ISyncOrder 成员
        //拉单程序

        string fileDirectory = "d:\\unionmall\\nuomiorder\\";
        //已读取、待标记完成的文件
        List<string> readFiles;

        /// <summary>
        /// The import runs synchronously, with no exception handling in importOrder, so a parse or
        /// save failure stops the run before any file is renamed.
        /// </summary>
        public void Download()
        {
            importOrder();

        }
        //发货程序
        public void ClearSendGood()
        {
            exportCompleteOrder();
        }

        #endregion
        /// <summary>
        /// Creates the controller on first access and reuses it for the life of this instance.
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
        private void importOrder()
        {
            string tempError = string.Empty;
            // The settings value replaces the field's initial path on every run, so the configured
            // folder is the one actually scanned.
            fileDirectory = UnionMallSync.Properties.Settings.Default.NuoMiOrder;
            //清空订单详情缓存
            Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();

            Log(NuoMiSetting.UNION_MALL_ID + "拉单程序开始:");


            // Must be reset before GetOrderListNuoMi appends to it, or paths from an earlier run,
            // already renamed, would be moved again.
            readFiles = new List<string>();
            // The list is sorted with CompareOrder before the loop, so orders are saved in that
            // comparer's order, not in file or row order.
            System.Collections.Generic.List<Order> orderList = GetOrderListNuoMi(fileDirectory);
            //启动拉单程序，以订单列表为基础
            orderList.Sort(new CompareOrder());


            // The count includes orders that the checks below will skip.
            Log(NuoMiSetting.UNION_MALL_ID + "订单数量:" + orderList.Count);
            foreach (Order order in orderList)
            {
                // Orders built by GetOrderListNuoMi always have an empty genOrderError, so this
                // branch mainly screens out orders without items, whose log line then has empty
                // error text.
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    // Orders whose total is zero are dropped silently, with no log entry and no
                    // mail.
                    if (order.totalCash != 0)
                    {
                        // create_time holds the payment time string, which GetOrderListNuoMi
                        // already parsed once; orders that fail checkDate are reported as past the
                        // settlement date.
                        if (Tools.Instance.checkDate(DateTime.Parse(order.create_time)))
                        {
                            //如果已经拉存了订单 
                            if (!OrderController.SucceedOrderList.Contains(order.deal_code))
                            {
                                // An empty result means this deal code has no generated order yet;
                                // otherwise the code is recorded in SucceedOrderList so the
                                // in-memory list skips it next time.
                                string genID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(NuoMiSetting.UNION_MALL_ID, order.deal_code);
                                if (string.IsNullOrEmpty(genID))
                                {
                                    // A new ID is generated only when no saved order exists, so
                                    // re-reading a file that was never renamed creates no
                                    // duplicate orders.
                                    genID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GenNewUnionMallOrderID();
                                    Log(NuoMiSetting.UNION_MALL_ID + "拉单开始:" + genID + ":" + order.deal_code);
                                    MyController.SaveOrder(order, genID, NuoMiSetting.UNION_MALL_ID);
                                    Log(NuoMiSetting.UNION_MALL_ID + "拉单完成:" + genID + ":" + order.deal_code);
                                }
                                else
                                {
                                    OrderController.SucceedOrderList.Add(order.deal_code);
                                }

                            }
                        }
                        else
                        {
                            Log(NuoMiSetting.UNION_MALL_ID + "拉单错误信息：" + order.deal_code + ":" + order.create_time + "超过结算日期", "F");
                            // Errors collect as HTML lines ending in <br> because the text becomes
                            // the mail body.
                            tempError += string.Format(NuoMiSetting.UNION_MALL_ID + "拉单错误信息：{0}:{1}超过结算日期<br>", order.deal_code, order.create_time);

                        }
                    }
                }
                else
                {
                    Log(NuoMiSetting.UNION_MALL_ID + "拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    tempError += string.Format(NuoMiSetting.UNION_MALL_ID + "拉单错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                }
            }
            // The prefix makes GetOrderListNuoMi skip these files next time; for example a.xls
            // becomes (已完成)a.xls in the same folder.
            foreach (string filepath in readFiles)
            {
                File.Move(filepath, Path.GetDirectoryName(filepath) + "\\(已完成)" + Path.GetFileName(filepath));
            }

            // Mail goes out only when an error was recorded; sender and recipients come from
            // GetEmailRole using three role codes.
            if (!string.IsNullOrEmpty(tempError))
            {
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(NuoMiSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(NuoMiSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(NuoMiSetting.UNION_MALL_ID, "C"), NuoMiSetting.UNION_MALL_ID + "拉单错误信息", tempError);
            }


        }
        /// <summary>
        /// Reads every folder entry not yet prefixed, builds one Order per data row of each .xls
        /// file, and records every such entry in readFiles, parsed or not.
        /// </summary>
        private List<Order> GetOrderListNuoMi(string path)
        {
            List<Order> orderList = new List<Order>();
            string[] fileList = Directory.GetFileSystemEntries(path);
            foreach (string filepath in fileList)
            {
                string eFileName = Path.GetFileName(filepath);
                // These are the files that importOrder renamed at the end of an earlier run.
                if (eFileName.StartsWith("(已完成)"))
                {
                    continue;
                }

                // The extension test is an exact, case-sensitive match, so "a.xlsx" or "a.XLS" is
                // never parsed but is still added to readFiles below.
                int last = filepath.LastIndexOf(".");
                if (last > 0)
                {
                    if (filepath.Substring(last, filepath.Length - last) == ".xls")
                    {
                        string sqlXLS = "SELECT * FROM [sheet0$]";
                        DataSet ds = UnionMallSync.Tools.Instance.ImportFromExcel(filepath, sqlXLS);
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                // Rows with an empty 商品ID are skipped and produce no order.
                                if (string.IsNullOrEmpty(dr["商品ID"].ToString()))
                                {
                                    continue;
                                }
                                string str_time1 = dr["支付时间"].ToString();

                                // Parsing here makes an unparsable 支付时间 throw before the order is
                                // built; the same string is parsed again in importOrder.
                                DateTime pay_time1 = DateTime.Parse(str_time1);
                                Order or = new Order();

                                string deal_code = dr["订单号"].ToString();
                                string city = dr["市"].ToString();

                                string add = dr["地址"].ToString();
                                string tel = dr["手机"].ToString();
                                string info = dr["备注"].ToString();

                                string name = dr["姓名"].ToString();
                                string province = dr["省"].ToString();
                                string postcode = dr["邮编"].ToString();
                                string region = dr["区"].ToString();


                                string[] strArray;
                                // A number longer than 11 characters is discarded, so buyer_uin
                                // falls back to UNION_MALL_USER and receive_mobile stays empty.
                                if (tel.Length > 11)
                                {
                                    tel = string.Empty;
                                }
                                // The four parts are joined with no separator.
                                add = province + city + region + add;

                                or.deal_code = deal_code;
                                or.shop = "CA138";
                                or.crid = "888";
                                or.employee = "sampleuser";
                                or.buyer_name = name;
                                if (!string.IsNullOrEmpty(tel))
                                {
                                    or.buyer_uin = tel + "@shop.example";
                                }
                                else
                                {
                                    or.buyer_uin = NuoMiSetting.UNION_MALL_USER;
                                }
                                or.buyerRemark = info;
                                or.city = city;
                                or.create_time = str_time1;
                                or.cuponfee = 0;
                                or.dealPayTypeDesc = "工商银行银行转账";
                                or.district = region;
                                or.freight = 0;
                                or.genOrderError = string.Empty;
                                or.item_list = new List<OrderItem>();
                                // 套餐组合 holds entries split by ';', each a code and a count split
                                // by 'x': "XL03大码x2" gives code "XL03大码" and count 2. An entry
                                // with no 'x', such as one left by a trailing ';', has no count
                                // and throws.
                                strArray = dr["套餐组合"].ToString().Split(';');
                                foreach (string s in strArray)
                                {
                                    string[] ss = s.Split('x');
                                    string skun = GetSkun(dr["商品ID"].ToString(), ss[0]);
                                    // The style is the first 11 characters of the built code, so
                                    // that code must be at least 11 characters long or Substring
                                    // throws.
                                    string style = skun.Substring(0, 11);
                                    int num = int.Parse(ss[1].ToString());
                                    // The price comes from the style lookup, not from the sheet.
                                    decimal retailPrice = UMProductBLL.Instance.GetstylePrice(NuoMiSetting.UNION_MALL_ID, style);
                                    OrderItem item = new OrderItem(skun, retailPrice, num, "");
                                    or.item_list.Add(item);
                                    // The total is price times quantity summed over items, with
                                    // freight and coupon fixed at zero: 99 x2 plus 50 x1 gives
                                    // 248.
                                    or.totalCash += item.item_RetailPrice * (int)item.item_Count;
                                }
                                // Payment and creation times are the same sheet value.
                                or.pay_time = str_time1;

                                or.province = province;
                                or.receive_addr = add;
                                or.receive_mobile = tel;
                                or.receive_name = name;
                                or.receive_postcode = postcode;
                                or.receive_tel = "00000000";
                                or.alyPayID = NuoMiSetting.UNION_MALL_USER;
                                or.Remark = "糯米网订单";

                                orderList.Add(or);
                            }
                        }
                    }
                }
                readFiles.Add(filepath);


            }
            return orderList;

        }
        /// <summary>
        /// Builds the item code as the site-level code, then the first two characters of mallCode,
        /// then a level number. For example a site code "ABCDEFGHIJK" and mallCode "XL03大码" give
        /// "ABCDEFGHIJKXL03". If no level label matches, the level part is empty.
        /// </summary>
        private string GetSkun(string mallID, string mallCode)
        {
            string style = UMOrderBLL.Instance.GetSkunBySite(mallID, NuoMiSetting.UNION_MALL_ID);
            string skunNew = string.Empty;
            string size = string.Empty;
            string level = string.Empty;

            int j = 0;
            // A mallCode shorter than two characters makes Substring throw.
            size = mallCode.Substring(j, 2);

            if (mallCode.Contains("01小码"))
                level = "01";
            if (mallCode.Contains("02中码"))
                level = "02";
            if (mallCode.Contains("03大码"))
                level = "03";
            if (mallCode.Contains("04加大码"))
                level = "04";
            if (mallCode.Contains("05加加大码"))
                level = "05";

            skunNew = style + size + level;
            return skunNew;
        }

        #region
        /// <summary>
        /// Uses OpenFileDialog, so it has to run on an STA UI thread; cancelling the dialog does
        /// nothing.
        /// </summary>
        private void exportCompleteOrder()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Title = "打开Excel文件";
            openFileDialog.Filter = "Excel文件(*.xls)|*.xls|所有文件(*.*)|*.*";
            openFileDialog.RestoreDirectory = false;
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string fileDir = openFileDialog.FileName;
                int last = fileDir.LastIndexOf(".");
                if (last > 0)
                {
                    if (fileDir.Substring(last, fileDir.Length - last) == ".xls")
                    {
                        string sqlXLS = "SELECT * FROM [sheet0$]";
                        DataSet ds = UnionMallSync.Tools.Instance.ImportFromExcel(fileDir, sqlXLS);
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                string dealCode = dr["订单号"].ToString();
                                string kuaidiComp = "邮政EMS";
                                string kuaidiNum = string.Empty;
                                // Writes to dr change only the in-memory DataSet; the file itself
                                // changes only through the OLE DB updates below.
                                dr["快递公司"] = kuaidiComp;
                                // The cache is cleared for every row, so each header lookup
                                // follows a fresh reset.
                                Tiger.EShop.BusinessLogic.OrderManager.Instance.RemoveAllOrderCache();
                                string genID = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetGenedOrderID(NuoMiSetting.UNION_MALL_ID, dealCode);
                                Tiger.EShop.Entity.OrderDS.OrderHeaderDataTable dtOH = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTOrderHeader(genID);
                                // If no header is found or it has no ExpressNo, kuaidiNum stays
                                // empty and the row is not updated in the file.
                                if (dtOH.Count > 0)
                                {
                                    if (!string.IsNullOrEmpty(dtOH[0].ExpressNo))
                                    {
                                        kuaidiNum = dtOH[0].ExpressNo;
                                    }
                                }

                                dr["快递单号"] = kuaidiNum;
                                if (!string.IsNullOrEmpty(kuaidiNum))
                                {


                                    // The Jet 4.0 provider with Excel 8.0 reads the .xls format. A
                                    // connection is opened and closed for each updated row.
                                    string strCon = " Provider = Microsoft.Jet.OLEDB.4.0 ; Data Source = " + fileDir + ";Extended Properties=Excel 8.0";
                                    string strCom = "update [Sheet0$] set [快递公司]=? where [订单号]=?";
                                    System.Data.OleDb.OleDbConnection myConn = new System.Data.OleDb.OleDbConnection(strCon);
                                    myConn.Open();
                                    System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(strCom, myConn);
                                    // OLE DB binds '?' placeholders by position, so parameters
                                    // must be added in placeholder order; their names are not
                                    // used.
                                    myCommand.Parameters.AddWithValue("@company", kuaidiComp);
                                    myCommand.Parameters.AddWithValue("@dealCode", dealCode);
                                    myCommand.ExecuteNonQuery();
                                    // The tracking number is written in a second statement on the
                                    // same connection, matched by the same order number.
                                    strCom = "update [Sheet0$] set [快递单号]=? where [订单号]=?";
                                    myCommand = new System.Data.OleDb.OleDbCommand(strCom, myConn);
                                    myCommand.Parameters.AddWithValue("@expressNo", kuaidiNum);
                                    myCommand.Parameters.AddWithValue("@dealCode", dealCode);
                                    myCommand.ExecuteNonQuery();
                                    myConn.Close();
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
