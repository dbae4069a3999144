/*
 * Turns shipment-note PDFs in subfolders of the configured root into mall orders and saves the new
 * ones. Download runs importOrder, which gets orders from GetOrderListByPDF, filters them and
 * hands each new one to the OrderController with a freshly generated order ID. For each subfolder,
 * getRalvatraAR first imports the reference rows of one spreadsheet. Each PDF is then parsed with
 * the regex fields, its COD amount is read from the database, and its lines are priced from a
 * matching PO PDF through getPriceQty and getSkunByWareCode. Finished PDFs, spreadsheets and
 * folders are renamed with the "(已完成)" marker, which every scan skips, so a rerun only picks up
 * unfinished work. COD, code, price and skun failures are reported by HTML mail to the roles
 * GetEmailRole returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tiger.EShop.BusinessLogic;
namespace UnionMallSync.RalvaTra
{
    using System.Data;
    using System.IO;
    using System.Net.NetworkInformation;
    using System.Text.RegularExpressions;

    using Tiger.Common;
    using Tiger.EShop.Entity;
    using TopSdk.Model;
    using TopSdk.Request;
    using TopSdk.Util;
    using UnionMallBll;
    using UnionMallEntity;

    /// <summary>
    /// 【耀点订单】【PDF发货单】
    /// </summary>
    public class RalvaTraOrder : Handler, ISyncOrder
    {

        #region 变量

        /// <summary>
        /// Created on first use by MyController; importOrder saves every accepted order through it.
        /// </summary>
        private OrderController myController;

        /// <summary>
        /// Default folder; importOrder overwrites it with the RalvaTraOrder setting before
        /// scanning, while the scan itself is given path.
        /// </summary>
        private string fileDirectory = @"d:\unionmall\ralvatraOrder\";

        /// <summary>
        /// Prefix of PO file names: getPoFileString looks for this prefix, then the PO number, then
        /// ".pdf" in the order's folder, e.g. PO123 gives "耀点100.PO123.pdf".
        /// </summary>
        private string poFilePre = @"耀点100.";

        /// <summary>
        /// Root folder scanned by GetOrderListByPDF; each subfolder under it is one batch of
        /// shipment notes plus its AR spreadsheet and PO files.
        /// </summary>
        private string path = Properties.Settings.Default.RalvaTraOrder;

        #region  正则表达

        /// <summary>
        /// Captures the digits after "订单号:", e.g. "订单号: 880012" gives 880012. The lazy +? still
        /// takes the whole run, because the trailing \b cannot fall between two digits.
        /// </summary>
        private Regex dealCoder = new Regex("\\b订单号:\\s*\\b(\\d+?)\\b");

        /// <summary>
        /// The address line is read as space-separated tokens: province, city, district, then the
        /// street. For "地址: 广东 深圳 南山 科技园1号" this pattern gives 深圳, provr gives 广东, distr gives 南山
        /// and addressr gives 科技园1号 after trimming. An address without those spaces shifts or
        /// empties every field.
        /// </summary>
        private Regex cityr = new Regex("地址:\\s*\\b?\\w+\\b\\s+\\b(\\w+)\\b");

        /// <summary>
        /// Skips the three address tokens and takes everything after them on that line as the
        /// street part.
        /// </summary>
        private Regex addressr = new Regex("地址:\\s*\\b\\w+\\b\\s+\\b\\w+\\b\\s+\\b\\w+\\b(.+)");

        private Regex mobiler = new Regex("手机:\\s*\\b(\\d*)\\b");

        /// <summary>
        /// Accepts an optional opening parenthesis, digits, one separator out of ")", "-" or space,
        /// then more digits, so "010-12345678" and "(010)12345678" are both captured whole.
        /// </summary>
        private Regex telr = new Regex("\\b电话:\\s*(\\(?\\d*[)\\- ]?\\d*)\\b");

        /// <summary>
        /// Like receiverr, the greedy .+ runs to the end of the line and \s+ then takes the line
        /// break, so the capture is the rest of that line.
        /// </summary>
        private Regex remarkr = new Regex("\\b备注\\b:\\s*(.+)\\s+");

        private Regex receiverr = new Regex("收货人姓名:\\s*(.+)\\s+");

        private Regex provr = new Regex("地址:\\s*\\b(\\w+)\\b");

        private Regex coder = new Regex("邮编:\\s*\\b(\\d+)\\b");

        private Regex distr = new Regex("地址:\\s*\\b\\w+\\b\\s+\\b\\w+\\b\\s+\\b(\\w+)\\b");

        /// <summary>
        /// Applied to the PDF file name, not its text: "PO123 发货单.pdf" gives PO123, which keys both
        /// the COD lookup and the PO file name.
        /// </summary>
        private Regex poNumberr = new Regex("(PO\\d+)\\s*发货单");

        private Regex sizer = new Regex("\\((\\d{2})\\)|^(\\w+)$");

        /// <summary>
        /// Each match is one warehouse code of exactly ten digits standing as its own word. The
        /// [^:] before the whitespace keeps a value written right after a colon and one space, such
        /// as "订单号: 1234567890", from being taken as a code.
        /// </summary>
        private Regex wareCoder = new Regex("[^:]\\s+?\\b(\\d{10})\\b");

        #endregion

        #endregion

        #region 属性

        /// <summary>
        /// Lazily creates one OrderController per instance and reuses it for every save.
        /// </summary>
        public OrderController MyController
        {
            get
            {
                if (this.myController == null)
                {
                    this.myController = new OrderController();
                }

                return this.myController;
            }
        }

        #endregion

        #region ISyncOrder 成员

        /// <summary>
        /// 下载订单
        /// </summary>
        public void Download()
        {
            this.importOrder();
        }

        public void Cancel(string orderid)
        {
            
        }

        #endregion

        /// <summary>
        /// Saves each order that passes every check: no build error and at least one item, a
        /// non-zero total, a create time accepted by checkDate, not already in the shared
        /// SucceedOrderList, and no order ID yet recorded for its deal code. Build errors and date
        /// failures are logged and gathered into one mail sent at the end.
        /// </summary>
        private void importOrder()
        {
            string errormsg = string.Empty;
           

            this.fileDirectory = UnionMallSync.Properties.Settings.Default.RalvaTraOrder;
            // Runs before the ID lookups below, so they start from a cleared order cache.
            OrderManager.Instance.RemoveAllOrderCache();
            this.Log(RalvaTraSetting.UNION_MALL_ID + "拉单程序开始:");
            List<Order> listRalvaTra = this.GetOrderListByPDF(this.path);
            listRalvaTra.Sort(new CompareOrder());
            this.Log(RalvaTraSetting.UNION_MALL_ID + "订单数量:" + listRalvaTra.Count);                      
            foreach (Order order in listRalvaTra)
            {
                if (String.IsNullOrEmpty(order.genOrderError) && (order.item_list.Count>0))
                {
                    // Orders with a zero total are dropped silently, with no log entry and no mail
                    // line.
                    if (order.totalCash != 0)
                    {
                    // create_time was set from DateTime.Now.ToString() during parsing, so this
                    // parse uses the same current culture; a false result from checkDate is logged
                    // and mailed as past the settlement date.
                    if (Tools.Instance.checkDate(DateTime.Parse(order.create_time)))
                    {
                            // SucceedOrderList is static on OrderController, so a deal code
                            // recorded there by any earlier pass in the same process is skipped
                            // here.
                            if (!OrderController.SucceedOrderList.Contains(order.deal_code))
                            {
                                // An existing ID means the deal was saved before; it is only
                                // recorded in SucceedOrderList, so the order is not saved twice.
                                string orderID = OrderManager.Instance.GetGenedOrderID(RalvaTraSetting.UNION_MALL_ID, order.deal_code);
                                if (string.IsNullOrEmpty(orderID))
                                {
                                    orderID = OrderManager.Instance.GenNewUnionMallOrderID();

                                    this.Log(RalvaTraSetting.UNION_MALL_ID + "拉单开始:" + orderID + ":" + order.deal_code);
                                    this.MyController.SaveOrder(order, orderID, RalvaTraSetting.UNION_MALL_ID);

                                    this.Log(RalvaTraSetting.UNION_MALL_ID + "拉单完成:" + orderID + ":" + order.deal_code);
                                }
                                else
                                {
                                    OrderController.SucceedOrderList.Add(order.deal_code);
                                }
                            }
                         }
                         else
                         {
                             this.Log(RalvaTraSetting.UNION_MALL_ID + "拉单错误信息：" + order.deal_code + ":" + order.create_time + "超过结算日期", "F");
                             errormsg += string.Format(RalvaTraSetting.UNION_MALL_ID + "拉单错误信息：{0}:{1}超过结算日期<br>", order.deal_code, order.create_time);
                         }
                    }
                }
                else
                {
                    this.Log(RalvaTraSetting.UNION_MALL_ID + "拉单错误信息：" + order.deal_code + ":" + order.genOrderError, "F");
                    errormsg += string.Format(RalvaTraSetting.UNION_MALL_ID + "拉单错误信息：{0}:{1}<br>", order.deal_code, order.genOrderError);
                }
            }

            // Order-level errors go out as one mail per run, and only when at least one order
            // failed.
            if (!string.IsNullOrEmpty(errormsg))
            {
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "C"), RalvaTraSetting.UNION_MALL_ID + "拉单错误信息", errormsg);
            }
        }

        /// <summary>
        /// Builds orders from the sheet1 worksheet of .xls files directly in the folder: one order
        /// per row whose 商品款号 cell is not empty, each holding a single item. Entries whose name
        /// starts with the marker are skipped. An empty 数量, 金额 or 货到付款金额 cell makes the int or
        /// decimal Parse throw.
        /// </summary>
        private List<Order> GetOrderListRalvaTra(string path)
        {
            List<Order> rlt = new List<Order>();
            //如果是文件夹
            string[] fileDirector = Directory.GetFileSystemEntries(path);
            int fileCount = 0;

            foreach (string file in fileDirector)
            {
                if (fileCount > 0)
                {
                    break;
                }

                string fileName = Path.GetFileName(file);
                if (fileName.StartsWith("(已完成)"))
                {
                    continue;
                }


                // Everything from the first dot in the full path onward must equal ".xls" exactly,
                // so a ".xlsx" file is not read.
                int index = file.IndexOf(".");
                if (index > 0)
                {
                    //后缀名
                    if (file.Substring(index, file.Length - index) == ".xls")
                    {
                        string sql = "SELECT * FROM [sheet1$]";
                        DataSet ds = Tools.Instance.ImportFromExcel(file, sql);
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                // Both create_time and pay_time receive this current local time as
                                // a string.
                                string type = DateTime.Now.ToString();
                                DateTime dt3 = DateTime.Parse(type);
                                Order order = new Order();
                                if (!string.IsNullOrEmpty(dr["商品款号"].ToString()))
                                {
                                    string orderID = dr["耀点订单号"].ToString();
                                    string skun = dr["商品款号"].ToString();
                                    int Qty = int.Parse(dr["数量"].ToString());
                                    string city = dr["城市"].ToString();
                                    string address = dr["配送地址"].ToString();
                                    string mobile = dr["手机"].ToString();
                                    string tel = dr["电话"].ToString();
                                    string receiver = dr["收货人"].ToString();
                                    string province = dr["省份"].ToString();
                                    string code = dr["邮编"].ToString();
                                    string district = dr["区"].ToString();
                                    decimal price = decimal.Parse(dr["金额"].ToString());
                                    decimal CodPrice = decimal.Parse(dr["货到付款金额"].ToString());

                                    // The stored receive address is province, city, district and
                                    // street joined without separators, while each part is also
                                    // kept in its own field.
                                    address = province + city + district + address;
                                    order.deal_code = orderID;
                                    order.shop = "CA138";
                                    order.crid = "888";
                                    order.employee = "staffuser";
                                    order.buyer_name = "orders@shop.example";
                                    order.buyer_uin = "orders@shop.example";
                                    order.city = city;
                                    order.create_time = type;
                                    order.cuponfee = 0;
                                    order.dealPayTypeDesc = "工商银行银行转账";
                                    order.district = district;
                                    order.freight = 0;
                                    order.genOrderError = string.Empty;
                                    order.item_list = new List<OrderItem>();
                                    OrderItem item = new OrderItem(skun, price, Qty, "");
                                    order.item_list.Add(item);
                                    order.pay_time = type;
                                    order.province = province;
                                    order.receive_addr = address;
                                    order.receive_mobile = mobile;
                                    order.receive_name = receiver;
                                    order.receive_postcode = code;
                                    order.receive_tel = tel;
                                    order.totalCash = item.item_RetailPrice * item.item_Count;
                                    //这个量之前一致没有赋值，也没有find到使用支付宝的逻辑
                                    order.alyPayID = "orders@shop.example";
                                    order.Remark = "耀点网订单 ";
                                    order.CodPrice = CodPrice;
                                    // DangdangCOD is set to false only when no COD amount is due;
                                    // otherwise it keeps whatever value Order starts with.
                                    if (order.CodPrice == 0)
                                        order.DangdangCOD = false;
                                    rlt.Add(order);
                                }
                            }
                        }
                    }
                }
            }

            return rlt;
        }

        /// <summary>
        /// 根据PDF获取订单信息，时间上无需读w03文件
        /// </summary>
        /// <param name="val_path"></param>
        /// <returns></returns>
        public List<Order> GetOrderListByPDF(string val_path)
        {
            // Walks each unmarked subfolder of val_path, and reads a subfolder only when
            // getRalvatraAR succeeds for it. Inside, only PDFs whose name contains "发货单", lacks
            // the marker and has the extension ".pdf" are parsed. A PDF becomes an order only if
            // its COD row is unique, at least one warehouse code is found and every code yields a
            // 15-character skun, a price and a quantity. The order is then added and the PDF
            // renamed.
            List<Order> rlt = new List<Order>();
            string[] directorys = System.IO.Directory.GetDirectories(val_path);
            foreach (string sDirector in directorys)
            {
                if (sDirector.Contains("(已完成)"))
                {
                    continue;
                }

                string[] files = System.IO.Directory.GetFiles(sDirector);
                bool isMoveFile = false;
                // A failed AR import skips the whole folder for this run and leaves its PDFs
                // untouched.
                if (!this.getRalvatraAR(sDirector))
                {
                    continue;
                }

                foreach (string sFile in files)
                {
                    bool isError = false;
                    if (Path.GetFileName(sFile).Contains("(已完成)"))
                    {
                        continue;
                    }

                    if (!Path.GetFileName(sFile).Contains("发货单"))
                    {
                        continue;
                    }

                    FileInfo file = new FileInfo(sFile);
                    if (file.Extension.ToString() != ".pdf")
                    {
                        continue;
                    }

                    // The PDF text is extracted once and every field pattern below runs on the
                    // same string. A pattern that does not match gives an empty field rather than
                    // an error, because Groups[1].Value of a failed match is empty.
                    string fileString = Tools.Instance.getStringFormPDF(file);
                    fileString = Tools.Instance.replaceChar(fileString);
                    Match matchDealCoder = this.dealCoder.Match(fileString);
                    Match matchCity = this.cityr.Match(fileString);
                    Match matchAddress = this.addressr.Match(fileString);
                    Match matchMobile = this.mobiler.Match(fileString);
                    Match matchTel = this.telr.Match(fileString);
                    Match matchRemark = this.remarkr.Match(fileString);
                    Match matchReceiver = this.receiverr.Match(fileString);
                    Match matchProvince = this.provr.Match(fileString);
                    Match matchCode = this.coder.Match(fileString);
                    Match matchDistrict = this.distr.Match(fileString);
                    Match matchPoNumber = this.poNumberr.Match(Path.GetFileName(sFile));

                    // The import time, not a date from the PDF, becomes the order's create and pay
                    // time.
                    string type = System.DateTime.Now.ToString();
                    string dealCode = matchDealCoder.Groups[1].Value.Trim();

                    string city = matchCity.Groups[1].Value.Trim();
                    string address = matchAddress.Groups[1].Value.Trim();
                    string mobile = matchMobile.Groups[1].Value.Trim();
                    string tel = matchTel.Groups[1].Value.Trim();
                    string remark = matchRemark.Groups[1].Value.Trim();
                    string receiver = matchReceiver.Groups[1].Value.Trim();
                    string province = matchProvince.Groups[1].Value.Trim();
                    string code = matchCode.Groups[1].Value.Trim();
                    string district = matchDistrict.Groups[1].Value.Trim();
                    string poNumber = matchPoNumber.Groups[1].Value.Trim();

                    decimal codPrice = 0;
                    DataTable dt = UnionMallBll.UMOrderBLL.Instance.GetRalvatra100COD(dealCode, poNumber);
                    // Exactly one COD row must match the deal code and PO number. With none or
                    // several, no order is built and the PDF keeps its name. isMoveFile is set,
                    // so the folder keeps its name and the PDF is retried next run.
                    if (dt.Rows.Count != 1)
                    {
                        isMoveFile = true;
                        StringBuilder sbErrorMsg = new StringBuilder();
                        sbErrorMsg.AppendLine("<span>" + "耀点拉单出错:");
                        sbErrorMsg.AppendLine("</br>");
                        sbErrorMsg.AppendLine("出错文件:" + sFile);
                        sbErrorMsg.AppendLine("</br>");
                        sbErrorMsg.AppendLine("订单号:" + dealCode);
                        sbErrorMsg.AppendLine("</br>");
                        sbErrorMsg.AppendLine("PO号:" + poNumber);
                        sbErrorMsg.AppendLine("</br>");
                        sbErrorMsg.AppendLine("出错内容:订单COD获取失败");

                        sbErrorMsg.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "T"),
                            Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "C"), "耀点拉单出错", sbErrorMsg.ToString());
                    }
                    else
                    {
                        // The COD cell is parsed as decimal; an empty value makes decimal.Parse
                        // throw.
                        codPrice = decimal.Parse(dt.Rows[0]["COD"].ToString());
                        string address1 = (province + city + district + address);

                        Order order = new Order();

                        order.deal_code = dealCode;
                        order.shop = "CA138";
                        order.crid = "888";
                        order.employee = "staffuser";
                        order.buyer_name = "orders@shop.example";
                        order.buyer_uin = "orders@shop.example";
                        order.city = city;
                        order.create_time = type;
                        order.cuponfee = 0;
                        order.dealPayTypeDesc = "工商银行银行转账";
                        order.district = district;
                        order.freight = 0;
                        order.genOrderError = string.Empty;

                        order.pay_time = type;
                        order.province = province;
                        order.receive_addr = address1;
                        order.receive_mobile = mobile;
                        order.receive_name = receiver;
                        order.receive_postcode = code;
                        order.receive_tel = tel;
                        //这个量之前一致没有赋值，也没有find到使用支付宝的逻辑
                        order.alyPayID = "orders@shop.example";
                        order.Remark = "耀点网订单 ";
                        order.CodPrice = codPrice;
                        if (order.CodPrice == 0)
                            order.DangdangCOD = false;
                        order.item_list = new List<OrderItem>();
                        decimal totalPrice = 0;
                        // Scans the whole PDF text for warehouse codes; each match becomes one
                        // order line.
                        Match matchWares = wareCoder.Match(fileString);

                        // No code at all marks the PDF as failed; the loop below then does not run
                        // and the order is not added.
                        if (!matchWares.Success)
                        {
                            isError = true;
                            StringBuilder sbErrorMsg = new StringBuilder();

                            sbErrorMsg.AppendLine("<span>" + "耀点拉单出错:");
                            sbErrorMsg.AppendLine("</br>");
                            sbErrorMsg.AppendLine("出错文件:" + sFile);
                            sbErrorMsg.AppendLine("</br>");
                            sbErrorMsg.AppendLine("订单号:" + dealCode);
                            sbErrorMsg.AppendLine("</br>");
                            sbErrorMsg.AppendLine("PO号:" + poNumber);
                            sbErrorMsg.AppendLine("</br>");
                            sbErrorMsg.AppendLine("出错内容:耀点仓库代码匹配失败");

                            sbErrorMsg.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "C"), "耀点拉单出错", sbErrorMsg.ToString());
                        }

                        while (matchWares.Success)
                        {
                            string wareCode = matchWares.Groups[1].Value.Trim();
                            string qty, str;
                            // Price and quantity come from the PO PDF, and str receives the digit
                            // run the PO shows beside the code.
                            string tempPrice = this.getPriceQty(wareCode, poNumber, sDirector, out qty, out str);
                            decimal price = 0;
                            int qty2 = 0;
                            // The PO digit run is used as skun only when it is exactly 15
                            // characters; otherwise the database or PDF-text lookup is tried.
                            if (str.Length != 15)
                            {
                                str = getSkunByWareCode(wareCode, fileString);
                            }

                            if (str.Length == 15)
                            {
                                // A missing price or quantity marks the PDF failed, but the loop
                                // goes on, so later codes still send their own error mails.
                                if (!string.IsNullOrEmpty(tempPrice) && !string.IsNullOrEmpty(qty))
                                {
                                    price = decimal.Parse(tempPrice);
                                    qty2 = int.Parse(qty);
                                    // Worked example: lines of 99.50 × 2 and 50 × 1 give a
                                    // totalCash of 249.00.
                                    totalPrice += price * qty2;

                                    OrderItem item = new OrderItem(str, price, qty2, "");
                                    order.item_list.Add(item);
                                }
                                else
                                {
                                    isError = true;
                                }
                            }
                            else
                            {
                                isError = true;
                            }

                            matchWares = matchWares.NextMatch();
                        }

                        order.totalCash = totalPrice;

                        // Any failed line keeps the whole order out of the result, and the PDF
                        // keeps its name so it is parsed again next run.
                        if (!isError)
                        {
                            rlt.Add(order);
                            // The marker goes before ".pdf", e.g. "PO123 发货单.pdf" becomes "PO123
                            // 发货单(已完成).pdf", which the Contains check above then skips.
                            string newName0 = sFile.Substring(0, sFile.IndexOf(".pdf")) + "(已完成).pdf";
                            File.Move(sFile, newName0);
                        }
                        else
                        {
                            isMoveFile = true;
                        }
                    }
                }

                // This is reached when no PDF failed the COD lookup or item parsing.
                if (!isMoveFile)
                {
                    // Once the marker is appended to the folder name, the Contains check at the
                    // top of the loop skips this folder on later runs.
                    Directory.Move(sDirector, sDirector + "(已完成)");
                }
            }

            return rlt;
        }

        /// <summary>
        /// 根据发货单解析出来的耀点仓库代码，从PO文件中获取价格、数量和skun
        /// </summary>
        /// <param name="val_wareCode"></param>
        /// <param name="val_poNumber"></param>
        /// <param name="val_path"></param>
        /// <param name="o_qty"></param>
        /// <param name="o_skun"></param>
        /// <returns></returns>
        private string getPriceQty(string val_wareCode, string val_poNumber, string val_path, out string o_qty, out string o_skun)
        {
            // Reads the PO PDF named from the PO number and finds the code's row in it. After the
            // code, the pattern lazily crosses lines until it reaches a run of 8 to 15 digits
            // (extra digits dropped), then a price and an integer quantity. For example,
            // "1234567890 ... 123456789012345 199.00 3" gives skun 123456789012345, price 199.00
            // and qty 3. With no match, all three outputs are empty strings and a mail is sent.
            string sPOString = this.getPoFileString(val_poNumber, val_path);
            Regex regPriceQty =
                new Regex(val_wareCode + "\\b(.+\\s+)+?\\b(\\d{8,15})\\d*\\s+(\\d+\\.?\\d*)\\b\\s+(\\d+)\\b");
            Match match = regPriceQty.Match(sPOString);

            string price = string.Empty;
            o_qty = string.Empty;
            o_skun = string.Empty;
            if (match.Success)
            {
                o_skun = match.Groups[2].Value.Trim();
                o_qty = match.Groups[4].Value.Trim();
                price = match.Groups[3].Value.Trim();
            }
            else
            {
                StringBuilder sbErrorMsg = new StringBuilder();
                sbErrorMsg.AppendLine("<span>" + "耀点拉单出错:");
                sbErrorMsg.AppendLine("</br>");
                sbErrorMsg.AppendLine("PO号:" + val_poNumber);
                sbErrorMsg.AppendLine("</br>");
                sbErrorMsg.AppendLine("出错内容:价格数量获取失败 耀点仓库商品代码:" + val_wareCode);
                sbErrorMsg.AppendLine("</br>");
                sbErrorMsg.AppendLine("出错路径:" + val_path);
                sbErrorMsg.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "C"), "耀点拉单出错", sbErrorMsg.ToString());
            }

            return price;
        }

        /// <summary>
        /// Builds the PO path from the folder (a backslash added if missing), poFilePre, the PO
        /// number and ".pdf", and returns the PDF text. Any exception in the try block returns an
        /// empty string, which makes the pattern in getPriceQty fail and report the code.
        /// </summary>
        public string getPoFileString(string val_poNumber, string val_path)
        {
            string sSitePath = val_path.EndsWith(@"\") ? val_path : val_path + @"\";
            String sFilePath = sSitePath + poFilePre + val_poNumber + ".pdf";
            try
            {
                FileInfo file = new FileInfo(sFilePath);
                string sFileInfo = Tools.Instance.getStringFormPDF(file);

                return sFileInfo;
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Resolves a warehouse code to a skun. A single mapping row in the database wins; several
        /// rows send a mail and return empty. With no row, the code's line in the shipment-note
        /// text is parsed for a product number, colour and size, and getColorId and getSizeId turn
        /// the last two into codes appended to the number. Outside the single-row case the result
        /// is either empty or exactly 15 characters.
        /// </summary>
        private string getSkunByWareCode(string val_wareCode, string val_matchStr)
        {
            string mallid = RalvaTraSetting.UNION_MALL_ID;
            DataTable skunDt = UnionMallBll.UMOrderBLL.Instance.GetSkunByMallCode(val_wareCode, mallid);
            string skun = string.Empty;
            if (skunDt.Rows.Count == 1)
            {
                skun = skunDt.Rows[0]["ukgsku"].ToString();
            }
            else if (skunDt.Rows.Count == 0)
            {
                string sColorCode = string.Empty;
                string sSizeCode = string.Empty;
                // Groups: 1 is an 11- to 13-digit product number not preceded by a digit, 2 is two
                // digits or a word inside the next parentheses (the colour), 3 is the text after a
                // later dash (the size), 4 is a number followed by one more word.
                string s1 = @"\s+\b" + val_wareCode + @"\b.+(?<!\d)(\d{11,13}).*?\(.*?(\d{2}|\w+).*?\).*-.*?(.+).*?\b(\d+)\b\s+\b\w+\b"; ;
                Regex r1 = new Regex(s1);
                Match m1 = r1.Match(val_matchStr);
                if (m1.Success)
                {
                    string spu = m1.Groups[1].Value.Trim();
                    // A 13-digit match keeps only its first 11 digits, e.g. 1234567890123 becomes
                    // 12345678901; an 11- or 12-digit match is used as it is.
                    if (spu.Length == 13)
                    {
                        spu = spu.Substring(0, 11);
                    }
                    string colorString = m1.Groups[2].Value.Trim();
                    string sSizeCode1 = m1.Groups[3].Value.Trim();

                    // Reduces the size text to its last two digits if it has any, e.g. "XL 38"
                    // gives 38, or else keeps a single word such as "均码" whole. Text with spaces
                    // and no two-digit run gives an empty size.
                    Regex r = new Regex(@".*(\d{2})|^(\w+)$");
                    Match m = r.Match(sSizeCode1);
                    sSizeCode1 = string.IsNullOrEmpty(m.Groups[1].Value.Trim()) ? m.Groups[2].Value.Trim() : m.Groups[1].Value.Trim();

                    sColorCode = Tools.Instance.getColorId(spu, colorString);
                    sSizeCode = Tools.Instance.getSizeId(spu, sSizeCode1);

                    skun = spu + sColorCode + sSizeCode;
                    // spu, colour code and size code together must make 15 characters; with an
                    // 11-digit spu that leaves 4 for the two codes.
                    if (skun.Length != 15)
                    {
                        skun = string.Empty;
                        StringBuilder sbErrorMsg = new StringBuilder();
                        sbErrorMsg.AppendLine("<span>" + "耀点拉单出错:");
                        sbErrorMsg.AppendLine("</br>");
                        sbErrorMsg.AppendLine("耀点仓库商品号:" + val_wareCode);
                        sbErrorMsg.AppendLine("</br>");
                        sbErrorMsg.AppendLine("出错内容:尺码颜色匹配失败");
                        sbErrorMsg.AppendLine("</br>");
                        sbErrorMsg.AppendLine("出错PDF内容:" + val_matchStr);
                        sbErrorMsg.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "C"), "耀点拉单出错", sbErrorMsg.ToString());
                    }
                    else
                    {
                        // Only a skun built to full length is passed, with the warehouse code, to
                        // UMProductBLL.GetSku.
                        UMProductBLL.Instance.GetSku(mallid, skun, val_wareCode);
                    }
                }
                else
                {
                    StringBuilder sbErrorMsg = new StringBuilder();
                    sbErrorMsg.AppendLine("<span>" + "耀点拉单出错:");
                    sbErrorMsg.AppendLine("</br>");
                    sbErrorMsg.AppendLine("耀点仓库商品号:" + val_wareCode);
                    sbErrorMsg.AppendLine("</br>");
                    sbErrorMsg.AppendLine("出错内容:skun匹配失败");
                    sbErrorMsg.AppendLine("</br>");
                    sbErrorMsg.AppendLine("出错PDF内容:" + val_matchStr);
                    sbErrorMsg.AppendLine("</span>");
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "C"), "耀点拉单出错", sbErrorMsg.ToString());
                }
            }
            else if (skunDt.Rows.Count > 1)
            {
                StringBuilder sbErrorMsg = new StringBuilder();
                sbErrorMsg.AppendLine("<span>" + "耀点拉单出错:");
                sbErrorMsg.AppendLine("</br>");
                sbErrorMsg.AppendLine("耀点仓库商品号:" + val_wareCode);
                sbErrorMsg.AppendLine("</br>");
                sbErrorMsg.AppendLine("出错内容: 一条耀点仓库商品代码匹配多个skun");
                sbErrorMsg.AppendLine("</br>");
                sbErrorMsg.AppendLine("出错PDF内容:" + val_matchStr);
                sbErrorMsg.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(RalvaTraSetting.UNION_MALL_ID, "C"), "耀点拉单出错", sbErrorMsg.ToString());
            }

            return skun;
        }

        private string getSkunByVendorCode()
        {
            string skun = string.Empty;
            return skun;
        }

        /// <summary>
        /// 解析当月的AR表，导入物流公司、代收款和备注信息
        /// </summary>
        /// <param name="val_director"></param>
        /// <returns></returns>
        private bool getRalvatraAR(string val_director)
        {
            // Imports the reference rows of the first unmarked file in the folder whose name
            // contains ".xls", reading its SCM单管理 sheet, then marks that file. Returns true when
            // there is no such file or the import worked. Returns false when the workbook cannot
            // be read or the sheet is empty, and GetOrderListByPDF then skips the folder. The
            // method returns after that first file, so later workbooks in the folder wait for
            // later runs.
            string[] files = Directory.GetFiles(val_director);
            foreach (string sFile in files)
            {
                if (!Path.GetFileName(sFile).Contains(".xls"))
                {
                    continue;
                }

                if (Path.GetFileName(sFile).Contains("(已完成)"))
                {
                    continue;
                }

                string sql = "SELECT * FROM [SCM单管理$]";
                DataSet ds = null;
                try
                {
                    ds = Tools.Instance.ImportFromExcel(sFile, sql);
                }
                catch (Exception e)
                {
                    return false;
                }

                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        string poNumber = dr["订单编号"].ToString().Trim();
                        string daTiger = dr["出货单编号"].ToString().Trim();
                        string rctTiger = dr["采购单编号"].ToString().Trim();

                        // A row is imported when at least one of its three reference numbers is
                        // present; fully blank rows are skipped.
                        if (string.IsNullOrEmpty(poNumber) && string.IsNullOrEmpty(daTiger) && string.IsNullOrEmpty(rctTiger))
                        {
                            continue;
                        }

                        string companyName = dr["物流公司"].ToString().Trim();
                        // An empty 代收款 cell counts as no collection amount (0).
                        string codText = dr["代收款"].ToString().Trim();
                        decimal cod = string.IsNullOrEmpty(codText) ? 0 : decimal.Parse(codText);
                        string sMemo = dr["备注"].ToString().Trim();

                        UnionMallBll.UMStatementBLL.Instance.ImportRalvatra100Reference(poNumber, daTiger, rctTiger, companyName, cod, sMemo);
                    }

                    // The marker goes before ".xls", e.g. "AR.xls" becomes "AR(已完成).xls", which
                    // the Contains check above skips on later calls.
                    string newName = sFile.Substring(0, sFile.IndexOf(".xls")) + "(已完成).xls";
                    File.Move(sFile, newName);
                    return true;
                }

                return false;
            }

            return true;
        }
    }
}
