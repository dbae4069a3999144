/*
 * Turns tab-separated sales report files, dropped in the folder named by the AmazonOrder setting,
 * into orders and sales transactions for shop CID02. It also moves PO files through the EDI
 * folders NEW, COMFIRM, SENGDGOODS and OK. Download runs DownLoadOrder, which calls GetOrderList
 * to check one report and read it with ConvertDT. That call also rewrites mall stock with SaveInvy
 * and builds orders through GetOrder, MergDT and filterSkunQty; SaveOrder then stores each order
 * whose deal code was not generated before. Handled files get a "(已完成)" prefix so later scans skip
 * them. DownLoadOrder2 builds orders from database rows through GenOrder_CIA02 instead, and Adjut
 * books one reversal order per run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnionMallBll;
using UnionMallEntity;
using UnionMallSync.Properties;
using Tiger.EShop.BusinessLogic;
using Tiger.Common;
using Tiger.Web;
using Tiger.EShop.Entity;
using System.Data;
using System.Net;
using VJBLL;
using System.Drawing.Imaging;
using System.Globalization;
namespace UnionMallSync.Amazon
{
    /// <summary>
    /// The fields below are shared by all methods of an instance, so two runs on one instance at
    /// once would overwrite each other's processTime and itemskun.
    /// </summary>
    public class AmazonOrder : Handler, ISyncOrder
    {
        Tiger.Web.SimpleProxy _px = null;
        System.Text.Encoding _enc = System.Text.Encoding.GetEncoding("UTF-8");

        /// <summary>
        /// Connection string read by GetYesterdaySales; GenOrder_CIA02 reads the same Tools value
        /// directly rather than this field.
        /// </summary>
        private string tiger13 = Tools.tiger13eshopconn;

        private OrderController myController;

        /// <summary>
        /// Set at the start of DownLoadOrder and DownLoadOrder2; SaveOrder reads it for the start
        /// time and elapsed minutes in its completion mail. Adjut does not set it.
        /// </summary>
        private DateTime processTime;
        /// <summary>
        /// The SKU that ItemFinder compares against. GetOrder sets it just before each List.Find
        /// call, because the Predicate delegate receives only the list item.
        /// </summary>
        private string itemskun;
        private List<string> sendmailErr = new List<string>();

        public AmazonOrder()
        {
        }

        /// <summary>
        /// 实现Handler中的Download方法
        /// </summary>
        public void Download()
        {
            DownLoadOrder();
        }

        /// <summary>
        /// Runs the three EDI steps in a fixed order: new PO files are imported, then files already
        /// in SENGDGOODS get shipping confirmations, then COMFIRM files get purchase confirmations.
        /// A PO confirmed in this run reaches SENGDGOODS only after SendComfirmPO has finished, so
        /// its shipping confirmation goes out on the next run. The type argument is not read.
        /// </summary>
        public void DownloadEDI(string type)
        {
            DownloadPO();
            SendComfirmPO();
            ComfirmPO();
        }
        /// <summary>
        /// Books an adjustment order from the unhandled report files in the same folder that
        /// Download uses; GetOrderListAdjut hands back only the order built from the last file it
        /// read, and SaveOrderAdjut stores it.
        /// </summary>
        public void Adjut()
        {            
            Login();
            string location = Settings.Default.AmazonOrder;
            Order orders = GetOrderListAdjut(location);
            SaveOrderAdjut(orders);
        }

        public void Cancel(string orderid)
        {
        }

        /// <summary>
        /// Created on first use and then reused by every SaveOrder and SaveOrderAdjut call on this
        /// instance.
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

        void DownLoadOrder()
        {
            string location = Settings.Default.AmazonOrder;
            try
            {
                // Taken before the files are read, so the elapsed time in the completion mail
                // covers the checks as well as the saving.
                processTime = System.DateTime.Now;
                List<Order> orders = GetOrderList(location);
                // GetOrderList returns null when it rejects a file or every read failed; that case
                // logs a count of 0 and skips SaveOrder, since the rejection mail has already been
                // sent from GetOrderList.
                Log("AMAZON拉单开始:订单数量总计:" + (orders == null ? "0" : orders.Count.ToString()));
                if (orders != null)
                    SaveOrder(orders);
            }
            catch (Exception ex)
            {
                // Anything thrown while reading or saving ends the run here: the full exception
                // text is mailed to the recipients from the three GetEmailRole lookups and nothing
                // is rethrown. Files already renamed stay renamed.
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                      Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                      Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                      "AMAZON拉单错误信息",
                         "拉单程序出错:详细错误信息\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Unlike DownLoadOrder there is no try/catch here, so an exception from GenOrder_CIA02 or
        /// SaveOrder reaches the caller.
        /// </summary>
        public void DownLoadOrder2()
        {
            processTime = System.DateTime.Now;
            List<Order> orders = GenOrder_CIA02();
            Log("AMAZON2拉单开始:订单数量总计:" + (orders == null ? "0" : orders.Count.ToString()));
            if (orders != null)
                SaveOrder(orders);           
        }

        void Login()
        {

        }

        /// <summary>
        /// Scans the folder and stops at the first report file that yields orders. Each file is
        /// checked, read, and then either kept for orders or renamed with a "(已完成)" prefix plus a
        /// reason. A failed check mails a notice and returns null at once, so later files wait for
        /// the next run. A file with no order lines, or one that throws, is renamed and the scan
        /// goes on with the next file.
        /// </summary>
        List<Order> GetOrderList(string location)
        {
            List<Order> orders = new List<Order>();
            string[] file = Directory.GetFileSystemEntries(location);
            foreach (string s in file)
            {
                if (Path.GetFileName(s).StartsWith("(已完成)"))
                {
                    continue;
                }

                // pos is the first dot in the whole path, not in the file name; the Contains test
                // only asks that ".CSV" appear somewhere after it, in any casing.
                int pos = s.IndexOf(".");
                if (pos > 0)
                {
                    if (s.Substring(pos, s.Length - pos).ToUpper().Contains(".CSV"))
                    {
                        Log("AMAZON拉单读取订单内容开始:");
                        // The FileInfo is built from the upper-cased path, so fi.Name is upper
                        // case and Replace(".CSV", "") strips the extension whatever its casing;
                        // filename is then the yyyyMMdd digits, with MONTHEND after them for a
                        // month-end file.
                        System.IO.FileInfo fi = new System.IO.FileInfo(s.ToUpper());

                        string compare = string.Empty;
                        string filename = fi.Name.Replace(".CSV", "");
                        string currentday = string.Empty;
                        int days = 0;
                        // The size check is skipped on the 2nd day of each month, and when no
                        // handled file exists to compare with. Otherwise the loop below walks back
                        // one day at a time until it finds a handled file to compare with.
                        if (System.DateTime.Now.Day != 2 && HasHandledFileToCompare(fi, filename, s.Contains("MONTHEND")))
                        {
                            while (!File.Exists(compare))
                            {
                                days--;
                                if (s.Contains("MONTHEND"))
                                {
                                    // A month-end file is compared with the handled daily file of
                                    // the same date. The target path does not change as days goes
                                    // down; the check is only entered when that file exists.
                                    compare = fi.DirectoryName + "\\(已完成)" + fi.Name.Replace("MONTHEND", "");
                                }
                                else
                                {
                                    // filename begins with yyyyMMdd and Substring(6) takes the
                                    // rest, which is just the day for a daily file. Each pass
                                    // moves one more day back, so days = -1 names "(已完成)" plus the
                                    // previous day plus ".CSV".
                                    DateTime date = System.DateTime.Parse(filename.Substring(0, 4) + "-" + filename.Substring(4, 2) + "-" + filename.Substring(6) + " 00:00:00");
                                    date = date.AddDays(days);
                                    currentday = date.ToString("yyyyMMdd");
                                    compare = fi.DirectoryName + "\\(已完成)" + currentday + ".CSV";
                                }
                            }

                            // fi1 is the handled file found above. The difference uses integer
                            // division by 1024, so it is in whole KB truncated toward zero:
                            // 300,000 against 250,000 bytes gives 50,000 / 1024 = 48. If the
                            // absolute difference exceeds the FILESIZE setting, read as a long,
                            // the file is rejected.
                            FileInfo fi1 = new System.IO.FileInfo(compare);
                            long dif = (fi.Length - fi1.Length) / 1024;
                            if (Math.Abs(dif) > long.Parse(Tools.Instance.GetSetting_ByKey(AmazonSetting.UNION_MALL_ID, "FILESIZE")))
                            {
                                // The rename keeps the original name behind the "(已完成)" prefix and
                                // a reason, which records why and keeps the next scan from picking
                                // the file up again; the mail asks for the report to be pulled
                                // again and returning null ends the scan.
                                File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(文件大小不符合)" + Path.GetFileName(s));

                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                     Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                     Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                     "AMAZON拉单错误信息",
                                        "文件大小判断不通过\n请重新拉单,谢谢!");

                                return null;
                            }
                        }


                        Log("AMAZON拉单对比size结束:");
                        string path = s;
                        if (File.Exists(path))
                        {
                            try
                            {
                                DateTime dvat;
                                bool monthend = false;
                                // A month-end file must be dated yesterday or the day before, and
                                // its sales are booked on the file date itself.
                                if (path.ToUpper().Contains("MONTHEND"))
                                {
                                    monthend = true;
                                    // The date is the first eight characters left after removing
                                    // the extension and the hard-coded folder prefix, so the file
                                    // must sit in that exact folder for the yyyyMMdd parse to see
                                    // only the digits.
                                    string tempdvat = path.ToUpper().Replace("MONTHEND.CSV", "");
                                    tempdvat = tempdvat.ToUpper().Replace(".CSV", "").Replace("D:\\UNIONMALL\\AMAZONORDER\\", "");
                                    dvat = DateTime.Parse(tempdvat.Substring(0, 4) + "-" + tempdvat.Substring(4, 2) + "-" + tempdvat.Substring(6, 2));

                                    if (tempdvat != System.DateTime.Now.AddDays(-1).ToString("yyyyMMdd") && tempdvat != System.DateTime.Now.AddDays(-2).ToString("yyyyMMdd"))
                                    {
                                        File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(错误 日期错误,请检查日期)" + Path.GetFileName(s));

                                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                 "AMAZON拉单错误信息",
                                    "日期错误,请检查\n请重新拉单,谢谢!");

                                        return null;
                                    }

                                }
                                else
                                {
                                    // A daily file must be dated today or yesterday, and its sales
                                    // are booked one day before the file date: a file named for
                                    // day D yields orders dated D-1. That date also bounds the
                                    // month-to-date range used in GetOrder.
                                    monthend = false;
                                    string tempdvat = path.ToUpper().Replace(".CSV", "").Replace("D:\\UNIONMALL\\AMAZONORDER\\", "");
                                    dvat = DateTime.Parse(tempdvat.Substring(0, 4) + "-" + tempdvat.Substring(4, 2) + "-" + tempdvat.Substring(6, 2)).AddDays(-1);

                                    if (tempdvat != System.DateTime.Now.ToString("yyyyMMdd") && tempdvat != System.DateTime.Now.AddDays(-1).ToString("yyyyMMdd"))
                                    {
                                        File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(错误 日期错误,请检查日期)" + Path.GetFileName(s));

                                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                 "AMAZON拉单错误信息",
                                    "日期错误,请检查\n请重新拉单,谢谢!");

                                        return null;
                                    }
                                }

                                Log("AMAZON拉单读取表格开始:");
                                DataTable dt = ConvertDT(path);
                                Log("AMAZON拉单读取表格结束:");

                                Log("AMAZON拉单录入库存开始:");
                                // SaveInvy replaces the stored mall stock with column 10 of the
                                // file. It is skipped when the upper-cased host name equals the
                                // one name tested here, while orders are still built on that host.
                                string hostname = Dns.GetHostName().ToUpper();
                                if (hostname != "BUILDPC01" )
                                    SaveInvy(dt);
                                Log("AMAZON拉单录入库存结束:");


                                Log("AMAZON拉单读取订单列表开始:");
                                orders = GetOrder(dt, dvat, monthend);
                                Log("AMAZON拉单读取订单列表结束:");
                                Log("AMAZON拉单对比前天销售开始:");

                                // The new total is divided by GetYesterdaySales and the ratio
                                // compared with the integer CASHDIF setting: 50,000 against 10,000
                                // gives 5, which fails when CASHDIF is 3. A zero from
                                // GetYesterdaySales throws DivideByZeroException, which the catch
                                // below handles like any read error.
                                decimal newcash = 0;
                                if (orders != null && orders.Count > 0)
                                {
                                    newcash = 0;
                                    foreach (Order o in orders)
                                    {
                                        newcash += o.totalCash;
                                    }

                                    if (newcash / GetYesterdaySales() > long.Parse(Tools.Instance.GetSetting_ByKey(AmazonSetting.UNION_MALL_ID, "CASHDIF")))
                                    {
                                        File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(错误 销售数据错误,请核实)" + Path.GetFileName(s));

                                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                 "AMAZON拉单错误信息",
                                    " 销售数据错误\n请重新拉单,谢谢!");

                                        return null;
                                    }
                                }

                                Log("AMAZON拉单对比前天销售结束:");

                                // Every order must have an empty genOrderError and at least one
                                // line; a single bad chunk rejects the whole file and returns
                                // null, even when other chunks were valid.
                                bool flag = false;
                                foreach (Order o in orders)
                                {
                                    if (!string.IsNullOrEmpty(o.genOrderError))
                                    {
                                        File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(错误 有款号未能同步)" + Path.GetFileName(s));


                                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                 "AMAZON拉单错误信息",
                                    " 有款号未能同步");


                                        return null;
                                    }

                                    if (o.item_list.Count == 0)
                                    {
                                        File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(错误 对比后没有销售记录)" + Path.GetFileName(s));


                                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                 "AMAZON拉单错误信息",
                                    " 对比后没有销售记录\n请重新拉单,谢谢!");

                                        return null;
                                    }

                                    flag = true;
                                }
                                // Once the first file that yields orders is renamed as handled,
                                // break ends the scan, so one run books at most one report and any
                                // remaining files wait for the next run.
                                if (flag == true)
                                {
                                    File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)" + Path.GetFileName(s));
                                    Log("AMAZON拉单移动EXCEL完成");
                                    break;
                                }
                                // A file that produced no orders at all, because every line netted
                                // to zero, is marked and the scan moves on with orders left as the
                                // empty list.
                                if (orders.Count == 0 && !flag)
                                    File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(对比后没有销售记录)" + Path.GetFileName(s));
                            }
                            catch (Exception ex)
                            {
                                // Any exception while checking, reading or building renames the
                                // file with an "(错误)" marker, mails the message and continues with
                                // the next file; orders stays null unless a later file resets it.
                                File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(错误)" + Path.GetFileName(s));

                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                "AMAZON拉单错误信息",
                                   ex.Message
                                   );

                                orders = null;
                            }
                        }
                    }
                }

            }
            Log("AMAZON拉单返回订单组");
            return orders;
        }

        List<Order> GetOrderList_onedate(string location)
        {
            List<Order> orders = new List<Order>();
            string[] file = Directory.GetFileSystemEntries(location);
            foreach (string s in file)
            {
                if (Path.GetFileName(s).StartsWith("(已完成)"))
                {
                    continue;
                }

                int pos = s.IndexOf(".");
                if (pos > 0)
                {
                    if (s.Substring(pos, s.Length - pos).ToUpper().Contains(".CSV"))
                    {
                        string path = s;
                        if (File.Exists(path))
                        {
                            try
                            {
                                DateTime dvat;
                                bool monthend = false;
                                if (path.ToUpper().Contains("MONTHEND"))
                                {
                                    monthend = true;
                                    string tempdvat = path.ToUpper().Replace("MONTHEND.CSV", "");
                                    tempdvat = tempdvat.ToUpper().Replace(".CSV", "").Replace("D:\\UNIONMALL\\AMAZONORDER\\", "");
                                    dvat = DateTime.Parse(tempdvat.Substring(0, 4) + "-" + tempdvat.Substring(4, 2) + "-" + tempdvat.Substring(6, 2));

                                    if (tempdvat != System.DateTime.Now.AddDays(-1).ToString("yyyyMMdd"))
                                    {
                                        File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(错误 日期错误,请检查日期)" + Path.GetFileName(s));

                                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                 "AMAZON拉单错误信息",
                                    "日期错误,请检查");

                                        return null;
                                    }

                                }
                                else
                                {
                                    monthend = false;
                                    string tempdvat = path.ToUpper().Replace(".CSV", "").Replace("D:\\UNIONMALL\\AMAZONORDER\\", "");
                                    dvat = DateTime.Parse(tempdvat.Substring(0, 4) + "-" + tempdvat.Substring(4, 2) + "-" + tempdvat.Substring(6, 2)).AddDays(-1);

                                    if (tempdvat != System.DateTime.Now.ToString("yyyyMMdd"))
                                    {
                                        File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(错误 日期错误,请检查日期)" + Path.GetFileName(s));

                                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                 "AMAZON拉单错误信息",
                                    "日期错误,请检查");

                                        return null;
                                    }
                                }

                                

                                Log("AMAZON拉单读取表格开始:");
                                DataTable dt = ConvertDT(path);
                                Log("AMAZON拉单读取表格结束:");

                                Log("AMAZON拉单读取订单列表开始:");
                                orders = GetOrder_oneday(dt, dvat, monthend);
                                Log("AMAZON拉单读取订单列表结束:");
                                Log("AMAZON拉单对比前天销售开始:");

                                Log("AMAZON拉单对比前天销售结束:");

                                bool flag = false;
                                foreach (Order o in orders)
                                {
                                    if (!string.IsNullOrEmpty(o.genOrderError))
                                    {
                                        File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(错误 有款号未能同步)" + Path.GetFileName(s));


                                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                 "AMAZON拉单错误信息",
                                    " 有款号未能同步");


                                        return null;
                                    }

                                    if (o.item_list.Count == 0)
                                    {
                                        File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(错误 对比后没有销售记录)" + Path.GetFileName(s));


                                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                 Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                 "AMAZON拉单错误信息",
                                    " 对比后没有销售记录");

                                        return null;
                                    }

                                    flag = true;
                                }
                                if (flag == true)
                                {
                                    File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)" + Path.GetFileName(s));
                                    Log("AMAZON拉单移动EXCEL完成");
                                }
                                if (orders.Count == 0 && !flag)
                                    File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(对比后没有销售记录)" + Path.GetFileName(s));
                            }
                            catch (Exception ex)
                            {
                                File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(错误)" + Path.GetFileName(s));

                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                "AMAZON拉单错误信息",
                                   ex.Message
                                   );

                                orders = null;
                            }

                        }
                    }
                }
            }
            Log("AMAZON拉单返回订单组");
            return orders;

        }

        /// <summary>
        /// Reads every unhandled .CSV file in the folder and overwrites order each time, so only
        /// the order from the last file read is returned, while each file is still renamed by its
        /// own outcome. The booking date is two days before the file date. There is no try/catch
        /// here and no date, size or sales check.
        /// </summary>
        Order GetOrderListAdjut(string location)
        {
            Order order = new Order();
            string[] file = Directory.GetFileSystemEntries(location);
            foreach (string s in file)
            {
                if (Path.GetFileName(s).StartsWith("(已完成)"))
                {
                    continue;
                }

                int pos = s.IndexOf(".");
                if (pos > 0)
                {
                    if (s.Substring(pos, s.Length - pos).ToUpper().Contains(".CSV"))
                    {
                        string path = s;
                        if (File.Exists(path))
                        {
                            DateTime dvat;
                            string tempdvat = path.ToUpper().Replace(".CSV", "").Replace("D:\\UNIONMALL\\AMAZONORDER\\", "");
                            dvat = DateTime.Parse(tempdvat.Substring(0, 4) + "-" + tempdvat.Substring(4, 2) + "-" + tempdvat.Substring(6, 2)).AddDays(-2);

                            DataTable dt = ConvertDT(path);

                            order = GetOrderAdjut(dt, dvat);
                            if (!string.IsNullOrEmpty(order.genOrderError))
                            {
                                File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(错误 有款号未能同步)" + Path.GetFileName(s));
                            }
                            else if (order.item_list.Count == 0)
                            {
                                File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)(错误 对比后没有销售记录)" + Path.GetFileName(s));
                            }
                            else
                            {
                                File.Move(s, Path.GetDirectoryName(s) + "\\(已完成)" + Path.GetFileName(s));
                            }
                        }
                    }
                }

            }
            return order;
        }

        /// <summary>
        /// Reads the file as tab-separated text in StreamReader's default encoding, which is UTF-8
        /// unless a byte-order mark says otherwise. The first line gives the column names and each
        /// further line one row of strings. A line with more fields than the header makes Rows.Add
        /// throw, and a repeated header name makes Columns.Add throw. A missing file gives an empty
        /// table; an empty file makes ReadLine return null so Split throws.
        /// </summary>
        DataTable ConvertDT(string filePath)
        {
            DataTable dt = new DataTable();
            if (File.Exists(filePath))
            {
                StreamReader objReader = new StreamReader(filePath);
                string sLine = string.Empty;
                string[] arrText = null;
                sLine = objReader.ReadLine();
                arrText = sLine.Split('\t');
                for (int i = 0; i < arrText.Length; i++)
                {
                    dt.Columns.Add(arrText[i].ToString());
                }
                while (!objReader.EndOfStream)
                {
                    sLine = objReader.ReadLine();
                    arrText = sLine.Split('\t');
                    dt.Rows.Add(arrText);
                }
                objReader.Close();
            }
            return dt;
        }

        /// <summary>
        /// Deletes every stock row stored for this mall id, then saves one per file row with column
        /// 0 as the code and column 10 parsed as an int; a non-integer in column 10 throws partway
        /// and leaves only the rows saved so far.
        /// </summary>
        private void SaveInvy(DataTable dt)
        {
            UMOrderBLL.Instance.DelMallInvy(AmazonSetting.UNION_MALL_ID);
            foreach (DataRow dr in dt.Rows)
            {
                UMOrderBLL.Instance.SaveMallInvy(AmazonSetting.UNION_MALL_ID, dr[0].ToString(), int.Parse(dr[10].ToString()));
            }
        }

        /// <summary>
        /// Builds orders from the report rows after MergDT has mapped each report code to a shop
        /// SKU and summed duplicates. Each row's quantity in column 7 and amount in column 9 times
        /// 1.17 are reduced by what is already booked for that SKU this month through
        /// filterSkunQty. Only a non-zero difference becomes a line. Lines are packed into orders
        /// of at most 200, each finished by GetOrderDetail with a rising sequence number that goes
        /// into its deal code.
        /// </summary>
        private List<Order> GetOrder(DataTable dt, DateTime begin, bool monthend)
        {
            List<Order> orders = new List<Order>();

            DateTime dvat = begin;
            Order order = new Order();
            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;
            int seqn = 0;
            //根据skun合并单子
            dt = MergDT(dt);
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                int qty = 0;
                decimal amount = 0;

                // The size check runs before the row is handled, so an order is closed once it
                // holds 200 lines and the next line opens a new one; seqn numbers the closed
                // orders from 1.
                if (order.item_list.Count >= 200)
                {
                    seqn++;
                    order = GetOrderDetail(order, monthend, seqn, dvat);
                    orders.Add(order);
                    order = new Order();
                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                }
                // Rows with an empty quantity are passed over with nothing recorded; MergDT has
                // already dropped such rows from the table it returns.
                if (string.IsNullOrEmpty(dt.Rows[j][7].ToString()))
                {

                }
                else
                {
                    if (int.Parse(dt.Rows[j][7].ToString().Trim()) == 0)
                    {
                        continue;
                    }
                    else
                    {
                        string skun = dt.Rows[j][0].ToString();
                        qty = int.Parse(dt.Rows[j][7].ToString().Trim());
                        // For example 100.00 in column 9 becomes an amount of 117.00.
                        amount = decimal.Parse(dt.Rows[j][9].ToString().Trim()) * decimal.Parse("1.17");

                        // A row whose merged SKU is blank marks the current order with
                        // genOrderError and mails the report code from column 1. The row is still
                        // added below under the blank SKU, and the marked order then makes
                        // GetOrderList reject the whole file.
                        if (string.IsNullOrEmpty(skun.Trim()) && qty != 0)
                        {
                            order.genOrderError = "找不到款号";

                            StringBuilder sendMailContent = new StringBuilder();
                            sendMailContent.AppendLine("<span>AMAZON 运行拉单时出错:");
                            sendMailContent.AppendLine("</br>");
                            sendMailContent.AppendLine("出错码:" + dt.Rows[j][1].ToString().ToString().Trim().Replace("\"", ""));
                            sendMailContent.AppendLine("</br>");
                            sendMailContent.AppendLine("操作人:" + Environment.UserName);
                            sendMailContent.AppendLine("</br>");
                            sendMailContent.AppendLine("操作机号:" + Environment.MachineName);
                            sendMailContent.AppendLine("</br>");
                            sendMailContent.AppendLine("</span>");

                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                    Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                    "AMAZON 运行拉单时出错",
                                    sendMailContent.ToString());

                        }
                        // itemskun must be set before Find because ItemFinder reads it; Find
                        // searches only the current order, so a SKU already placed in an earlier
                        // 200-line order is not merged here.
                        int newqdy = qty;
                        itemskun = skun;
                        OrderItem item = order.item_list.Find(ItemFinder);
                        spitItem addItem = new spitItem(skun, newqdy, amount);
                        if (item != null)//如果重复记录,合并                            
                        {
                            // Merges with a line already in this order: the old count times its
                            // price is added to the amount and the summed quantity is netted
                            // against this month's bookings. fdat is the first of dvat's month and
                            // tdat the day before dvat, so for a dvat on the 15th the range runs
                            // from the 1st to the 14th. The line then takes the net quantity and
                            // the amount divided by it, rounded to four places.
                            addItem._amount += item.item_Count * item.item_RetailPrice;
                            addItem = filterSkunQty("CID02", addItem, qty + (int)item.item_Count, dvat.AddDays(1 - dvat.Day), dvat.AddDays(-1));
                            item.item_Count = addItem._qty;
                            item.item_RetailPrice = decimal.Round(addItem._amount / addItem._qty, 4);

                        }
                        else
                        {

                            // A new SKU becomes a line only when filterSkunQty leaves a non-zero
                            // net quantity. A negative net, where the report shows fewer units
                            // than already booked, still becomes a line with a negative count; a
                            // net of 0 drops the row.
                            addItem = filterSkunQty("CID02", addItem, qty, dvat.AddDays(1 - dvat.Day), dvat.AddDays(-1));
                            if (addItem._qty > 0)
                            {
                                OrderItem oi = GetOrderItem(skun, addItem._qty, addItem._amount);
                                order.item_list.Add(oi);
                            }
                            else if (addItem._qty < 0)
                            {
                                OrderItem oi = GetOrderItem(skun, addItem._qty, addItem._amount);
                                order.item_list.Add(oi);
                            }
                        }
                    }
                }
            }

            // The last order is closed the same way but added only if it has lines, so a report
            // where every row nets to zero yields an empty list.
            seqn++;
            order = GetOrderDetail(order, monthend, seqn, dvat);
            if (order.item_list.Count > 0)
                orders.Add(order);
            return orders;
        }

        private List<Order> GetOrder_oneday(DataTable dt, DateTime begin, bool monthend)
        {
            List<Order> orders = new List<Order>();

            DateTime dvat = begin;
            Order order = new Order();
            order.item_list = new List<OrderItem>();
            order.genOrderError = string.Empty;
            int seqn = 0;
            //根据skun合并单子
            dt = MergDT(dt);
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                int qty = 0;
                decimal amount = 0;

                if (order.item_list.Count >= 200)
                {
                    seqn++;
                    order = GetOrderDetail(order, monthend, seqn, dvat);
                    orders.Add(order);
                    order = new Order();
                    order.item_list = new List<OrderItem>();
                    order.genOrderError = string.Empty;
                }
                if (string.IsNullOrEmpty(dt.Rows[j][7].ToString()))
                {

                }
                else
                {
                    if (int.Parse(dt.Rows[j][7].ToString().Trim()) == 0)
                    {
                        continue;
                    }
                    else
                    {
                        string skun = dt.Rows[j][0].ToString();
                        qty = int.Parse(dt.Rows[j][7].ToString().Trim());
                        amount = decimal.Parse(dt.Rows[j][9].ToString().Trim()) * decimal.Parse("1.17");

                        if (string.IsNullOrEmpty(skun.Trim()) && qty != 0)
                        {
                            order.genOrderError = "找不到款号";

                            StringBuilder sendMailContent = new StringBuilder();
                            sendMailContent.AppendLine("<span>AMAZON 运行拉单时出错:");
                            sendMailContent.AppendLine("</br>");
                            sendMailContent.AppendLine("出错码:" + dt.Rows[j][1].ToString().ToString().Trim().Replace("\"", ""));
                            sendMailContent.AppendLine("</br>");
                            sendMailContent.AppendLine("操作人:" + Environment.UserName);
                            sendMailContent.AppendLine("</br>");
                            sendMailContent.AppendLine("操作机号:" + Environment.MachineName);
                            sendMailContent.AppendLine("</br>");
                            sendMailContent.AppendLine("</span>");

                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                    Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                    "AMAZON 运行拉单时出错",
                                    sendMailContent.ToString());

                        }
                        int newqdy = qty;
                        itemskun = skun;
                        OrderItem item = order.item_list.Find(ItemFinder);
                        spitItem addItem = new spitItem(skun, newqdy, amount);
                        if (item != null)//如果重复记录,合并                            
                        {
                            addItem._amount += item.item_Count * item.item_RetailPrice;
                            item.item_Count = addItem._qty;
                            item.item_RetailPrice = decimal.Round(addItem._amount / addItem._qty, 4);

                        }
                        else
                        {

                            if (addItem._qty > 0)
                            {
                                OrderItem oi = GetOrderItem(skun, addItem._qty, addItem._amount);
                                order.item_list.Add(oi);
                            }
                            else if (addItem._qty < 0)
                            {
                                OrderItem oi = GetOrderItem(skun, addItem._qty, addItem._amount);
                                order.item_list.Add(oi);
                            }
                        }
                    }
                }
            }

            seqn++;
            order = GetOrderDetail(order, monthend, seqn, dvat);
            if (order.item_list.Count > 0)
                orders.Add(order);
            return orders;
        }


        /// <summary>
        /// Returns a table with the same columns where each shop SKU appears once, with quantities
        /// in column 7 and amounts in column 9 summed. Rows with an empty quantity, or with
        /// quantity 0 and amount 0, are dropped. Codes go through GetSkun for matching and
        /// GetAmazonSkunProp for the stored SKU, and a SKU whose Spit property is "Y" is replaced
        /// by component rows from GetSplitSku. The source needs at least 30 columns, since columns
        /// 0 to 29 are copied.
        /// </summary>
        private DataTable MergDT(DataTable dt)
        {

            DataTable newdt = new DataTable();
            newdt = dt.Clone();
            newdt.Clear();
            foreach (DataRow dr in dt.Rows)
            {
                if (string.IsNullOrEmpty(dr[7].ToString()))
                {

                }
                else
                {
                    if (int.Parse(dr[7].ToString()) == 0 && decimal.Parse(dr[9].ToString()) == decimal.Zero)
                    {
                        continue;
                    }
                    bool flag = false;
                    string oldskun = dr[0].ToString();
                    string newskun = GetSkun(oldskun);
                    // An unmapped code only triggers a mail here; the row is kept, and the
                    // property lookup below leaves its SKU blank so GetOrder flags the order.
                    if (string.IsNullOrEmpty(newskun))
                    {
                        StringBuilder sendMailContent = new StringBuilder();
                        sendMailContent.AppendLine("<span>AMAZON 运行拉单时出错:");
                        sendMailContent.AppendLine("</br>");
                        sendMailContent.AppendLine("出错码:" + oldskun);
                        sendMailContent.AppendLine("</br>");
                        sendMailContent.AppendLine("操作人:" + Environment.UserName);
                        sendMailContent.AppendLine("</br>");
                        sendMailContent.AppendLine("操作机号:" + Environment.MachineName);
                        sendMailContent.AppendLine("</br>");
                        sendMailContent.AppendLine("</span>");

                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                "AMAZON 运行拉单时出错",
                                sendMailContent.ToString());
                    }

                    // Linear search over the rows built so far; a match adds this row's quantity
                    // and amount to it, so rows of 2 for 40 and 3 for 60 under one SKU become one
                    // row of 5 for 100.
                    foreach (DataRow x in newdt.Rows)
                    {
                        if (newskun == x[0].ToString())
                        {
                            flag = true;
                            x[7] = int.Parse(x[7].ToString()) + int.Parse(dr[7].ToString());
                            x[9] = decimal.Parse(x[9].ToString()) + decimal.Parse(dr[9].ToString());
                            break;
                        }
                    }
                    if (!flag)
                    {
                        DataRow row = newdt.NewRow();
                        // The lookup uses the original report code. When it finds a record, column
                        // 0 gets the stored Skun and column 28 the Spit flag; otherwise column 0
                        // is blank and column 28 keeps the report value.
                        System.Collections.IDictionary props = UMOrderBLL.Instance.GetAmazonSkunProp(dr[0].ToString());
                        if (props.Count > 0)
                        {
                            row[0] = props["Skun"].ToString();
                            row[28] = props["Spit"].ToString();
                            if (row[28].ToString() == "Y")
                            {
                                // GetSplitSku receives the shop SKU, the amount and the quantity
                                // and returns rows with sku, qty and price. Each component adds
                                // qty and price times qty to a matching row, or to a new row
                                // copying the other columns from the source row, so a component of
                                // 2 at 30 adds 2 units and 60. continue skips the original row; if
                                // no components come back, the original is added as an ordinary
                                // SKU.
                                DataTable splitDT = UMOrderBLL.Instance.GetSplitSku(newskun, decimal.Parse(dr[9].ToString()), int.Parse(dr[7].ToString()));
                                if (splitDT.Rows.Count > 0)
                                {
                                    foreach (DataRow xr in splitDT.Rows)
                                    {
                                        flag = false;
                                        DataRow splitrow = newdt.NewRow();
                                        string splitnewskun = xr["sku"].ToString();
                                        foreach (DataRow x in newdt.Rows)
                                        {
                                            if (splitnewskun == x[0].ToString())
                                            {
                                                flag = true;
                                                x[7] = int.Parse(x[7].ToString()) + int.Parse(xr["qty"].ToString());
                                                x[9] = decimal.Parse(x[9].ToString()) + decimal.Parse(xr["price"].ToString()) * int.Parse(xr["qty"].ToString());
                                                break;
                                            }
                                        }
                                        if (!flag)
                                        {
                                            splitrow[0] = splitnewskun;
                                            splitrow[1] = dr[1];
                                            splitrow[2] = dr[2];
                                            splitrow[3] = dr[3];
                                            splitrow[4] = dr[4];
                                            splitrow[5] = dr[5];
                                            splitrow[6] = dr[6];
                                            splitrow[7] = int.Parse(xr["qty"].ToString());
                                            splitrow[8] = dr[8];
                                            splitrow[9] = decimal.Parse(xr["price"].ToString()) * int.Parse(xr["qty"].ToString());
                                            splitrow[10] = dr[10];
                                            splitrow[11] = dr[11];
                                            splitrow[12] = dr[12];
                                            splitrow[13] = dr[13];
                                            splitrow[14] = dr[14];
                                            splitrow[15] = dr[15];
                                            splitrow[16] = dr[16];
                                            splitrow[17] = dr[17];
                                            splitrow[18] = dr[18];
                                            splitrow[19] = dr[19];
                                            splitrow[20] = dr[20];
                                            splitrow[21] = dr[21];
                                            splitrow[22] = dr[22];
                                            splitrow[23] = dr[23];
                                            splitrow[24] = dr[24];
                                            splitrow[25] = dr[25];
                                            splitrow[26] = dr[26];
                                            splitrow[27] = dr[27];
                                            splitrow[28] = dr[28];
                                            splitrow[29] = dr[29];
                                            newdt.Rows.Add(splitrow);
                                        }
                                    }
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            row[0] = string.Empty;
                            row[28] = dr[28];
                        }
                        row[1] = dr[1];
                        row[2] = dr[2];
                        row[3] = dr[3];
                        row[4] = dr[4];
                        row[5] = dr[5];
                        row[6] = dr[6];
                        row[7] = dr[7];
                        row[8] = dr[8];
                        row[9] = dr[9];
                        row[10] = dr[10];
                        row[11] = dr[11];
                        row[12] = dr[12];
                        row[13] = dr[13];
                        row[14] = dr[14];
                        row[15] = dr[15];
                        row[16] = dr[16];
                        row[17] = dr[17];
                        row[18] = dr[18];
                        row[19] = dr[19];
                        row[20] = dr[20];
                        row[21] = dr[21];
                        row[22] = dr[22];
                        row[23] = dr[23];
                        row[24] = dr[24];
                        row[25] = dr[25];
                        row[26] = dr[26];
                        row[27] = dr[27];
                        row[29] = dr[29];
                        newdt.Rows.Add(row);
                    }
                }
            }
            return newdt;
        }

        /// <summary>
        /// Fills the fixed header of an order for shop CID02, clerk01 and crid 999, and builds the
        /// deal code from the booking date and sequence. Daily chunk 2 gives "&lt;date&gt; CID02
        /// 12" and month-end chunk 2 gives "&lt;date&gt; CID02 MONTHEND2". The code depends only on
        /// date, kind and sequence, so a rerun for the same date yields the same codes, and
        /// SaveOrder uses them to skip orders already generated.
        /// </summary>
        private Order GetOrderDetail(Order order, bool monthend, int seqn, DateTime time)
        {
            string deal_code = string.Empty;
            if (monthend)
                deal_code = time.Date.ToString("yyyy-MM-dd") + " CID02 MONTHEND" + seqn.ToString();
            else
                deal_code = time.Date.ToString("yyyy-MM-dd") + " CID02 1" + seqn.ToString();
            order.deal_code = deal_code;
            order.shop = "CID02";
            order.crid = "999";
            order.employee = "clerk01";
            order.buyer_name = "amazon@mall.example";
            order.buyer_uin = "amazon@mall.example";
            order.buyerRemark = string.Empty;
            order.city = "广州";
            order.create_time = time.ToString();
            order.cuponfee = 0;
            order.dealPayTypeDesc = "工商银行银行转账";
            order.district = "";
            order.freight = 0;
            order.pay_time =  time.ToString();
            order.province = "广东省";
            order.receive_addr = "广东省 广州";
            order.receive_mobile = string.Empty;
            order.receive_name = "amazon@mall.example";
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = "amazon@mall.example";
            order.totalCash = decimal.Zero;
            // totalCash is rebuilt from zero as price times absolute count, so return lines add to
            // it: 3 at 117 plus -1 at 117 gives 468, not 234.
            foreach (OrderItem item in order.item_list)
            {
                order.totalCash += item.item_RetailPrice * Math.Abs(item.item_Count);
            }
            return order;
        }

        /// <summary>
        /// Builds one order from every row with a non-zero quantity, without MergDT or
        /// filterSkunQty. The amount is column 9 negated and not multiplied by 1.17, so lines carry
        /// positive counts with negative prices: 2 units for 50 gives a price of -25. An empty
        /// quantity cell makes int.Parse throw. The deal code ends in " CID02 Adjut R6" with crid
        /// 888, and a blank mapped SKU sets genOrderError.
        /// </summary>
        private Order GetOrderAdjut(DataTable dt, DateTime begin)
        {
            Order order = new Order();
            order.item_list = new List<OrderItem>();
            DateTime dvat = begin;
            order.genOrderError = string.Empty;

            for (int j = 0; j < dt.Rows.Count; j++)
            {
                int qty = 0;
                decimal amount = 0;
                if (int.Parse(dt.Rows[j][7].ToString().Trim()) == 0)
                {

                }
                else
                {
                    string oldskun = dt.Rows[j][0].ToString();
                    string skun = GetSkun(oldskun);
                    qty = int.Parse(dt.Rows[j][7].ToString().Trim());
                    amount = -decimal.Parse(dt.Rows[j][9].ToString().Trim());

                    if (string.IsNullOrEmpty(skun.Trim()))
                    {
                        order.genOrderError = "找不到款号";
                    }
                    OrderItem item = GetOrderItem(skun, qty, amount);
                    order.item_list.Add(item);
                }

            }

            string deal_code = string.Empty;
            deal_code = dvat.Date.ToString("yyyy-MM-dd") + " CID02 Adjut R6";
            order.deal_code = deal_code;
            order.shop = "CID02";
            order.crid = "888";
            order.employee = "clerk01";
            order.buyer_name = "amazon@mall.example";
            order.buyer_uin = "amazon@mall.example";
            order.buyerRemark = string.Empty;
            order.city = "广州";
            order.create_time = dvat.ToString();
            order.cuponfee = 0;
            order.dealPayTypeDesc = "工商银行银行转账";
            order.district = "";
            order.freight = 0;
            order.pay_time = dvat.ToString();
            order.province = "广东省";
            order.receive_addr = "广东省 广州";
            order.receive_mobile = string.Empty;
            order.receive_name = "amazon@mall.example";
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = "amazon@mall.example";
            foreach (OrderItem item in order.item_list)
            {
                order.totalCash += item.item_RetailPrice * Math.Abs(item.item_Count);
            }

            return order;
        }

        /// <summary>
        /// The unit price is the amount over the quantity rounded to four places, so the signs
        /// cancel: -2 units for -234 gives 117. A zero quantity throws DivideByZeroException, and
        /// the callers add lines only for non-zero quantities.
        /// </summary>
        private OrderItem GetOrderItem(string skun, int qty, decimal amount)
        {
            OrderItem item = new OrderItem();
            item.item_AdjustPrice = decimal.Zero;
            item.promotionID = string.Empty;
            item.item_code = skun;
            item.item_Count = qty;
            item.item_DetailLink = string.Empty;
            item.item_name = string.Empty;
            item.item_RetailPrice = decimal.Round(amount / qty, 4);
            item.skun = item.item_code;
            return item;
        }

        /// <summary>
        /// Takes a unit price rather than an amount and flips its sign for a negative quantity, so
        /// -2 at 50 is stored with a price of -50.
        /// </summary>
        private OrderItem GetOrderItem2(string skun, int qty, decimal price)
        {
            OrderItem item = new OrderItem();
            item.item_AdjustPrice = decimal.Zero;
            item.promotionID = string.Empty;
            item.item_code = skun;
            item.item_Count = qty;
            item.item_DetailLink = string.Empty;
            item.item_name = string.Empty;
            item.item_RetailPrice = decimal.Round(qty < 0 ? -price : price, 4);
            item.skun = item.item_code;
            return item;
        }

        /// <summary>
        /// Decides whether the size check in GetOrderList has a reference file. A month-end file
        /// needs the handled daily file of the same name. A daily file needs a handled file named
        /// exactly "(已完成)" plus a valid yyyyMMdd earlier than its own date. Renamed rejects such as
        /// "(已完成)(错误)…" fail the exact parse and never count. Ordinal comparison orders fixed-width
        /// yyyyMMdd strings by date.
        /// </summary>
        private static bool HasHandledFileToCompare(FileInfo fi, string filename, bool monthend)
        {
            if (monthend)
                return File.Exists(fi.DirectoryName + "\\(已完成)" + fi.Name.Replace("MONTHEND", ""));
            foreach (string f in Directory.GetFiles(fi.DirectoryName, "(已完成)*.CSV"))
            {
                DateTime d;
                string name = Path.GetFileNameWithoutExtension(f).Substring("(已完成)".Length);
                if (DateTime.TryParseExact(name, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
                    && string.CompareOrdinal(name, filename.Substring(0, 8)) < 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// An empty result counts as unmapped in MergDT and GetOrderAdjut.
        /// </summary>
        private string GetSkun(string productCode)
        {
            string skun = UMOrderBLL.Instance.GetAmazonSkun(productCode);
            return skun;
        }

        /// <summary>
        /// Nets a report figure against what is already booked for the SKU in shop posshop between
        /// fdat and tdat; with no match nothing is subtracted. If several sales rows match, the
        /// last one read wins. Equal quantities give 0 and leave the amount as it was. Otherwise
        /// quantity and amount are both reduced: a report of 10 for 1170 against 7 booked for 819
        /// gives 3 for 351. The same spitItem is changed in place and returned.
        /// </summary>
        private spitItem filterSkunQty(string posshop, spitItem Item, int newQuty, DateTime fdat, DateTime tdat)
        {
            int beforeqty = 0;
            decimal beforeamount = 0;
            DataTable dtam = SalesTransactionLogicManager.Instance.GetSalesItemByShop(
                posshop, fdat, tdat);            
            // The SKU is placed inside single quotes in a DataTable.Select filter, and the cast
            // expects the returned table to be typed with AmazonSalesItemRow rows.
            SalesTransactionDS.AmazonSalesItemRow[] amdr = (SalesTransactionDS.AmazonSalesItemRow[])(dtam.Select(string.Format("sku='{0}'", Item._skun)));
            foreach (SalesTransactionDS.AmazonSalesItemRow drs in amdr)
            {
                beforeqty = drs.Quantity;
                beforeamount = drs.Amount;
            }
            if (newQuty == beforeqty)
            {
                Item._qty = 0;
            }
            else
            {
                Item._qty = newQuty - beforeqty;
                Item._amount = Item._amount - beforeamount;
            }
            return Item;
        }

        private spitItem filterSkunQty_onday(string posshop, spitItem Item, int newQuty, DateTime fdat, DateTime tdat)
        {          
            return Item;
        }

        /// <summary>
        /// Stores each order that has no genOrderError, at least one line, a non-zero total and a
        /// create_time accepted by Tools.checkDate. A deal code already in the static
        /// SucceedOrderList is skipped. Otherwise GetGenedOrderID looks for an earlier generated
        /// order. Only when none exists does the method write a new union order id, the order, its
        /// sales transaction and a GenCrctdr call for that date, shop and crid.
        /// </summary>
        private void SaveOrder(List<Order> orders)
        {
            string sendmailcontent = string.Empty;
            OrderManager.Instance.RemoveAllOrderCache();
            decimal totalamount = decimal.Zero;
            Log("AMAZON拉单程序开始:");
            foreach (Order order in orders)
            {
                if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
                {
                    if (order.totalCash != decimal.Zero)
                    {
                        // create_time was written with DateTime.ToString in the current culture
                        // and is parsed back the same way here.
                        if (Tools.Instance.checkDate(DateTime.Parse(order.create_time)))
                        {
                            if (!OrderController.SucceedOrderList.Contains(order.deal_code))
                            {
                                string unionOrderID = OrderManager.Instance.GetGenedOrderID("AMAZON", order.deal_code);
                                if (string.IsNullOrEmpty(unionOrderID))
                                {
                                    // A new id is drawn only for a deal code with no generated
                                    // order, so rerunning a day draws no ids for orders already
                                    // stored.
                                    unionOrderID = OrderManager.Instance.GenNewUnionMallOrderID();
                                    Log("AMAZON拉单开始:" + unionOrderID + ":" + order.deal_code);
                                    MyController.SaveOrder(order, unionOrderID, "AMAZON");
                                    Log("AMAZON拉单完成:" + unionOrderID + ":" + order.deal_code);
                                    Log("AMAZON拉销售开始:" + unionOrderID + ":" + order.deal_code);
                                    MyController.SaveSaleTransection(order, unionOrderID);
                                    SalesTransactionLogicManager.Instance.GenCrctdr(DateTime.Parse(order.create_time).Date, order.shop, order.crid);
                                    Log("AMAZON拉销售完成:" + unionOrderID + ":" + order.deal_code);
                                    totalamount += order.totalCash;
                                }
                                else
                                {
                                    // An order already in the database is remembered in the static
                                    // SucceedOrderList, so later calls in this process skip the
                                    // lookup for that deal code.
                                    OrderController.SucceedOrderList.Add(order.deal_code);
                                }
                            }
                        }
                        else
                        {
                             // Orders outside the accepted date are only logged and listed for the
                             // mail; they are not saved.
                             Log("AMAZON拉单错误信息：" + order.deal_code + ":" + order.create_time + "超过结算日期", "F");
                             sendmailcontent += string.Format("AMAZON拉单错误信息：{0}:{1}超过结算日期<br>", order.deal_code, order.create_time);
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(order.genOrderError))
                    {
                        Log("AMAZON拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                        sendmailcontent += string.Format("AMAZON拉单错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                    }
                    else if (order.item_list.Count == 0)
                    {
                        Log("AMAZON拉单信息：对比后没有销售记录 " + order.deal_code + ":" + order.genOrderError, "F");
                        sendmailcontent += string.Format("AMAZON拉单信息：对比后没有销售记录：{0}:{1}<br>", order.deal_code, order.genOrderError);
                    }
                }
                // Once any entry has been gathered, a mail with all entries so far is sent; the
                // check runs inside the loop after each order.
                if (!string.IsNullOrEmpty(sendmailcontent))
                {
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                        "AMAZON拉单错误信息",
                           sendmailcontent
                          );
                }
            }

            // The completion mail goes out only when at least one order was newly saved with a
            // positive total; it reports orders.Count for every order passed in and the Minutes
            // component of the time since processTime.
            if (totalamount > decimal.Zero)
            {
                TimeSpan span = DateTime.Now - processTime;
                StringBuilder doing = new StringBuilder();
                doing.AppendLine("<span>AMAZON拉单完成:");
                doing.AppendLine("</br>");
                doing.AppendLine("日期:" + orders[0].create_time);
                doing.AppendLine("</br>");
                doing.AppendLine("拉单总数：" + orders.Count.ToString());
                doing.AppendLine("</br>");
                doing.AppendLine(" 耗时:" + span.Minutes.ToString());
                doing.AppendLine("</br>");
                doing.AppendLine(" 开始时间：" + processTime.ToString());
                doing.AppendLine("</br>");
                doing.AppendLine(" 结束时间：" + System.DateTime.Now.ToString());
                doing.AppendLine("</br>");
                doing.AppendLine("操作人:" + Environment.UserName);
                doing.AppendLine("</br>");
                doing.AppendLine("操作机号:" + Environment.MachineName);
                doing.AppendLine("</br>");
                doing.AppendLine("</span>");

                SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                    Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                    "AMAZON拉单完成",
                       doing.ToString()
                      );
            }
            Log("AMAZON拉单程序结束:");
        }

        /// <summary>
        /// Same save path as SaveOrder for a single order, without the checkDate test and without
        /// mail; GenCrctdr uses CID02 and crid 888, matching the header set by GetOrderAdjut. A
        /// total of zero skips saving without a log line.
        /// </summary>
        private void SaveOrderAdjut(Order order)
        {
            OrderManager.Instance.RemoveAllOrderCache();
            Log("AMAZON拉单程序开始:");
            if (string.IsNullOrEmpty(order.genOrderError) && order.item_list.Count > 0)
            {
                if (order.totalCash != decimal.Zero)
                {
                    if (!OrderController.SucceedOrderList.Contains(order.deal_code))
                    {
                        string unionOrderID = OrderManager.Instance.GetGenedOrderID("AMAZON", order.deal_code);
                        if (string.IsNullOrEmpty(unionOrderID))
                        {
                            unionOrderID = OrderManager.Instance.GenNewUnionMallOrderID();
                            Log("AMAZON拉单开始:" + unionOrderID + ":" + order.deal_code);
                            MyController.SaveOrder(order, unionOrderID, "AMAZON");
                            Log("AMAZON拉单完成:" + unionOrderID + ":" + order.deal_code);
                            Log("AMAZON拉销售开始:" + unionOrderID + ":" + order.deal_code);
                            MyController.SaveSaleTransection(order, unionOrderID);
                            SalesTransactionLogicManager.Instance.GenCrctdr(DateTime.Parse(order.create_time).Date, "CID02", "888");
                            Log("AMAZON拉销售完成:" + unionOrderID + ":" + order.deal_code);
                        }
                        else
                        {
                            OrderController.SucceedOrderList.Add(order.deal_code);
                        }
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(order.genOrderError))
                    Log("AMAZON拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                else if (order.item_list.Count == 0)
                    Log("AMAZON拉单信息：对比后没有销售记录 " + order.deal_code + ":" + order.genOrderError, "F");
            }
            Log("AMAZON拉单程序结束:");
        }

        /// <summary>
        /// Runs UnionMall_AMAZON_getOldSales on the tiger13 connection and parses the first cell of
        /// the first table as a decimal; an empty result throws, and GetOrderList's catch treats
        /// that as a read error.
        /// </summary>
        private decimal GetYesterdaySales()
        {
            decimal dResult = decimal.Parse(DBClient.GetDBData("UnionMall_AMAZON_getOldSales", tiger13).Tables[0].Rows[0][0].ToString());
            return dResult;
        }

        /// <summary>
        /// Predicate for List.Find comparing each line's skun with itemskun using exact,
        /// case-sensitive equality.
        /// </summary>
        private bool ItemFinder(OrderItem item)
        {
            bool rs = false;
            if (item.skun == itemskun)
            {
                rs = true;
            }
            return rs;
        }
        #region EDI
        /// <summary>
        /// Imports each file in NEW\AAY0Z whose name contains "采购" through AmzReplImport_EDI for
        /// CIA02, which returns the PO number. A file with a number moves to the COMFIRM folder as
        /// &lt;PO&gt;.XML to wait for ComfirmPO. A failed import leaves the file in NEW to be tried
        /// again next run. Then every PCMapping_AAY0Z*.txt file in that folder is passed to
        /// AmazonProduct.gencasin.
        /// </summary>
        public void DownloadPO()
        {
            Log("开始下载PO");
            // The count logged is that of the GZWYM folder; files is then replaced by the AAY0Z
            // listing, which is what the loop walks.
            string folder = "D:\\UnionMall\\amazonedi\\NEW\\GZWYM\\";
            string[] files = Directory.GetFiles(folder);
            Log("共" + files.Length + "张PO");
            folder = "D:\\UnionMall\\amazonedi\\NEW\\AAY0Z\\";
            files = Directory.GetFiles(folder);
            for (int i = 0; i < files.Length; i++)
            {
                if (files[i].Contains("采购"))
                {
                    string po = "";
                    try
                    {
                        po = ReplBuilder.Instance.AmzReplImport_EDI("CIA02", files[i]);
                        Log("PO号:" + po);
                    }
                    catch (Exception ex)
                    {
                        po = "";
                        Log(ex.ToString(), "F");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                            Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                            Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                            "AMAZON下载PO单出错",
                            "拉单程序出错:详细错误信息\n" + ex.ToString());
                    }
                    if (!string.IsNullOrEmpty(po))
                    {
                        FileInfo fi = new FileInfo(files[i]);
                        // Replace changes every "NEW" in the directory path, and the target folder
                        // is created if missing; FileInfo.MoveTo throws when a file with that PO
                        // name already exists there, and that exception is not caught in this
                        // method.
                        string targetDir = fi.DirectoryName.Replace("NEW", "COMFIRM");
                        string targetFile = targetDir + "\\" + po + ".XML";
                        if (!Directory.Exists(targetDir))
                        {
                            Directory.CreateDirectory(targetDir);
                        }
                        fi.MoveTo(targetFile);
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                            Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                            Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                            "AMAZONE下载PO单完成" + po,
                            "AMAZONE下载PO单完成,PO单号:" + po + "  麻烦请跟进发货数");
                    }
                }
            }
            folder = "D:\\UnionMall\\amazonedi\\NEW\\AAY0Z\\";
            string pattern = "PCMapping_AAY0Z*.txt";
            files = Directory.GetFiles(folder, pattern);
            for (int i = 0; i < files.Length; i++)
            {
                AmazonProduct product = new AmazonProduct();
                product.gencasin("AMAZON2", files[i]);
            }
            Log("下载PO完成");
        }

        /// <summary>
        /// Sends a purchase confirmation for each file in COMFIRM\AAY0Z, taking the file name
        /// without .XML as the PO number. Success is judged only by message lacking "错误".
        /// AmzComfirmPO_EDI can set it through ref, and the catch puts that word in front of the
        /// exception, so a thrown call always counts as failure and the file stays for the next
        /// run. A result of "2" sends the file straight to OK; any other result sends it to
        /// SENGDGOODS for SendComfirmPO.
        /// </summary>
        public void ComfirmPO()
        {
            Log("发送采购确认开始");
            string message = "";
            string folder = "D:\\UnionMall\\amazonedi\\COMFIRM\\GZWYM\\";
            string[] files = Directory.GetFiles(folder);
            // result survives from the previous file when a call throws, but that case is already
            // excluded by the message test before result is read.
            string result = "";
            message = "";
            folder = "D:\\UnionMall\\amazonedi\\COMFIRM\\AAY0Z\\";
            files = Directory.GetFiles(folder);
            for (int i = 0; i < files.Length; i++)
            {
                FileInfo fi = new FileInfo(files[i]);
                string po = fi.Name.Replace(".XML", "").Replace(".xml", "");
                message = "";
                try
                {
                    Log("发送采购确认:" + po);
                    result = ReplBuilder.Instance.AmzComfirmPO_EDI("CIA02", fi.FullName, po, ref message);
                }
                catch (Exception ex)
                {
                    message = "错误" + ex.ToString();
                    Log(message, "F");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                        "AMAZON生成采购确认PO单出错",
                        po + "生成采购确认程序出错:详细错误信息\n" + message);
                }
                if (!message.Contains("错误"))
                {
                    Log("采购确认完成:" + po);
                    // Replace rewrites every "COMFIRM" in the path, in the directory and file name
                    // alike.
                    string targetFile = fi.FullName.Replace("COMFIRM", "SENGDGOODS");
                    string targetDir = fi.DirectoryName.Replace("COMFIRM", "SENGDGOODS");
                    if (result == "2")
                    {
                        targetFile = fi.FullName.Replace("COMFIRM", "OK");
                        targetDir = fi.DirectoryName.Replace("COMFIRM", "OK");
                    }
                    if (!Directory.Exists(targetDir))
                    {
                        Directory.CreateDirectory(targetDir);
                    }
                    fi.MoveTo(targetFile);
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                        "AMAZONE发送POA完成",
                        "AMAZONE发送POA完成,PO单号:" + po);
                }
            }
            Log("发送采购确认结束");
        }

        /// <summary>
        /// Sends a shipping confirmation for each file in SENGDGOODS\AAY0Z with the same message
        /// test as ComfirmPO; a passing file moves to the matching OK folder and the PO number is
        /// mailed, while a failing one stays where it is and is tried again on the next run.
        /// </summary>
        public void SendComfirmPO()
        {
            Log("发送出货确认开始");
            string message = "";
            string folder = "D:\\UnionMall\\amazonedi\\SENGDGOODS\\GZWYM\\";
            string[] files = Directory.GetFiles(folder);
            message = "";
            folder = "D:\\UnionMall\\amazonedi\\SENGDGOODS\\AAY0Z\\";
            files = Directory.GetFiles(folder);
            for (int i = 0; i < files.Length; i++)
            {
                FileInfo fi = new FileInfo(files[i]);
                string po = fi.Name.Replace(".XML", "").Replace(".xml", "");
                message = "";
                try
                {
                    Log("发送出货确认:" + po);
                    ReplBuilder.Instance.AmzSendComfirmPO_EDI("CIA02", fi.FullName, po, ref message);
                }
                catch (Exception ex)
                {
                    message = "错误" + ex.ToString();
                    Log(message, "F");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                        "AMAZON发送发货确认出错",
                        po + "发货确认程序出错:详细错误信息\n" + message);
                }
                if (!message.Contains("错误"))
                {
                    Log("完成出货确认:" + po);
                    string targetFile = fi.FullName.Replace("SENGDGOODS", "OK");
                    string targetDir = fi.DirectoryName.Replace("SENGDGOODS", "OK");
                    if (!Directory.Exists(targetDir))
                    {
                        Directory.CreateDirectory(targetDir);
                    }
                    fi.MoveTo(targetFile);
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                        "AMAZON发送发货确认PO单完成",
                        "发送发货确认完成,PO:" + po + "麻烦请跟进送货预约");
                }
            }
            Log("发送出货确认完成");
        }

        /// <summary>
        /// Builds orders from the amsale rows whose asstat is empty. For each row,
        /// amazon_getsalesdata runs with its astxnt, single quotes doubled, and the lines are
        /// summed per skun into dtgend. Each skun becomes one line at its averaged price, packed
        /// into orders of at most 250 lines. GetOrderDetail4 numbers them under that astxnt as
        /// &lt;astxnt&gt;_1, &lt;astxnt&gt;_2 and so on. Nothing here changes asstat, so
        /// SaveOrder's deal-code lookup is what stops a saved order from being stored again.
        /// </summary>
        private List<Order> GenOrder_CIA02()
        {
            List<Order> orders = new List<Order>();
            string sqls = "SELECT * FROM  amsale(NOLOCK) WHERE asstat=''";

            DataTable dt = DBClient.GetDBData(sqls, Tools.tiger13eshopconn).Tables[0];
            foreach (DataRow r in dt.Rows)
            {
                string crid = r["ascrid"].ToString();
                string atxnt = r["astxnt"].ToString();

                sqls = "amazon_getsalesdata '" + atxnt.Replace("'", "''") + "'";
                DataRow[] drs = DBClient.GetDBData(sqls, Tools.tiger13eshopconn).Tables[0].Select();

                DataTable dtgend = new DataTable();
                dtgend.Columns.Add("skun");
                dtgend.Columns.Add("price");
                dtgend.Columns.Add("qty");
                foreach (DataRow rd in drs)
                {
                    string skun = rd["skun"].ToString();
                    int iadj = 0;

                    int qtygen = int.Parse(rd["qty"].ToString());
                    int qtygen2 = 0;
                    // iadj and qtygen2 stay 0, so needadd is the row quantity and rows with
                    // quantity 0 are skipped.
                    int needadd = qtygen - qtygen2 - iadj;
                    decimal prcegen = decimal.Parse(rd["npri"].ToString());

                    if (needadd != 0)
                    {
                        // dtgend keeps one row per skun with string cells, and a repeated skun
                        // updates its row in place.
                        DataRow[] existdrs = dtgend.Select("skun='" + skun + "'");
                        if (existdrs.Length > 0)
                        {
                            // Weighted average price. For example 2 at 10 plus 1 at 13 gives 33 /
                            // 3 = 11 for 3 units. If the quantities add up to zero, the price is set to zero.
                            existdrs[0]["price"] = (int.Parse(existdrs[0]["qty"].ToString()) + needadd) == 0 ? decimal.Zero : ((decimal.Parse(existdrs[0]["price"].ToString()) * int.Parse(existdrs[0]["qty"].ToString())) + (prcegen * needadd))
                                / (int.Parse(existdrs[0]["qty"].ToString()) + needadd);
                            existdrs[0]["qty"] = int.Parse(existdrs[0]["qty"].ToString()) + needadd;
                        }
                        else
                        {
                            DataRow gendr = dtgend.NewRow();
                            gendr["skun"] = skun;
                            gendr["price"] = prcegen;
                            gendr["qty"] = needadd;
                            dtgend.Rows.Add(gendr);
                        }
                    }
                }

                Order order = new Order();
                order.item_list = new List<OrderItem>();
                order.genOrderError = string.Empty;
                int seqn = 0;
                for (int j = 0; j < dtgend.Rows.Count; j++)
                {
                    // As in GetOrder, the check runs before the row is handled, so each order
                    // holds at most 250 lines.
                    if (order.item_list.Count >= 250)
                    {
                        seqn++;
                        order = GetOrderDetail4(order, seqn, atxnt, crid);
                        orders.Add(order);
                        order = new Order();
                        order.item_list = new List<OrderItem>();
                        order.genOrderError = string.Empty;
                    }
                    DataRow dr = dtgend.Rows[j];
                    string skun = dr["skun"].ToString();
                    decimal price = decimal.Parse(dr["price"].ToString());
                    int qty = int.Parse(dr["qty"].ToString());
                    // A skun whose quantities sum to 0 across the sales rows is left out here.
                    if (qty == 0)
                        continue;
                    // A skun must be exactly 15 characters; otherwise the order gets
                    // genOrderError, so SaveOrder skips it, and a mail names the code, but the
                    // line is still added.
                    if (string.IsNullOrEmpty(skun) || skun.Length != 15)
                    {
                        order.genOrderError = "找不到款号";

                        StringBuilder sendMailContent = new StringBuilder();
                        sendMailContent.AppendLine("<span>VIP唯品会 运行拉单时出错:");
                        sendMailContent.AppendLine("</br>");
                        sendMailContent.AppendLine("出错码:" + skun);
                        sendMailContent.AppendLine("</br>");
                        sendMailContent.AppendLine("操作人:" + Environment.UserName);
                        sendMailContent.AppendLine("</br>");
                        sendMailContent.AppendLine("操作机号:" + Environment.MachineName);
                        sendMailContent.AppendLine("</br>");
                        sendMailContent.AppendLine("</span>");

                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(AmazonSetting.UNION_MALL_ID, "C"),
                                "VIP唯品会 运行拉单时出错",
                                sendMailContent.ToString());
                    }

                    OrderItem neword = GetOrderItem2(skun, qty, price);
                    order.item_list.Add(neword);
                }


                seqn++;
                order = GetOrderDetail4(order, seqn, atxnt, crid);
                if (order.item_list.Count > 0)
                    orders.Add(order);
            }

            return orders;
        }
        /// <summary>
        /// Header for shop CID46 and clerk02 with the crid from the amsale row; create_time and
        /// pay_time are today at midnight, not a date from the data. totalCash sums price times
        /// absolute count as in GetOrderDetail, so with GetOrderItem2 a line of -2 at 50 counts as
        /// -100.
        /// </summary>
        private Order GetOrderDetail4(Order order, int seqn, string PO, string crid)
        {
            string deal_code = string.Empty;
            deal_code = PO + "_" + seqn.ToString();
            order.deal_code = deal_code;
            order.shop = "CID46";
            order.crid = crid;
            order.employee = "clerk02";
            order.buyer_name = "amazon2@mall.example";
            order.buyer_uin = "amazon2@mall.example";
            order.buyerRemark = string.Empty;
            order.city = "广州";
            order.create_time = DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00";
            order.cuponfee = 0;
            order.dealPayTypeDesc = "工商银行银行转账";
            order.district = "";
            order.freight = 0;
            order.pay_time = System.DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00";
            order.province = "广东省";
            order.receive_addr = "广东省 广州";
            order.receive_mobile = string.Empty;
            order.receive_name = "amazon2@mall.example";
            order.receive_postcode = "000000";
            order.receive_tel = "13000000000";
            order.alyPayID = "amazon2@mall.example";
            order.totalCash = decimal.Zero;
            foreach (OrderItem item in order.item_list)
            {
                order.totalCash += item.item_RetailPrice * Math.Abs(item.item_Count);
            }
            return order;
        }
        #endregion
    }
}
