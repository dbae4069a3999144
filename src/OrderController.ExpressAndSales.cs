/*
 * Handles the shipping and sales-ledger side of an order. SendGood and the GetExpressNo and
 * GetFinishTime readers clear the order cache and then read the express number from the order
 * header; SendGood also reads the merge and courier properties and ships each merged order under
 * that same number. SaveSaleTransection writes a sales header row, the INVOC property and an
 * order-invoice row under one invoice number from GetInvoice. SaveSaleTransectionDetail then
 * writes one detail row per line, mapping each SKU through convertToRealSkun_amazon. The remaining
 * methods shift dates, write offset records, check SKUs and save contacts through stored
 * procedures, passing text arguments through EscapeSql.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using System.Xml;
using System.Xml.Serialization;
using System.ServiceModel;
using UnionMallEntity;
using UnionMallBll;
using System.Runtime.Serialization.Json;

namespace UnionMallSync
{
    public partial class OrderController : Handler
    {
        //订单发货
        public bool SendGood(string orderID,ref string errMessage)
        {
            // Success is decided only at the end, by whether errMessage holds any text. Pass
            // errMessage in empty: the merge branch appends to what it already holds, and any
            // leftover text makes the method return false.
            bool IsSucceed = true;
            // The cache is cleared first so the header and the MERGF property below are read
            // fresh. The courier property is read with the no-cache call in either case.
            OrderManager.Instance.RemoveAllOrderCache();
            string DelNo = string.Empty;
            // MERGF, when present, holds a semicolon-separated list of order IDs that are all
            // shipped under this order's express number.
            OrderDS.OrderPropertyRow MergeOrder = OrderManager.Instance.GetDTOrderProperty(orderID).FindByOrderIDKey(orderID, "MERGF");//获取合并订单

            OrderDS.OrderPropertyRow ShipName = OrderManager.Instance.GetDTOrderProperty_NoCache(orderID).FindByOrderIDKey(orderID, "SLEND");//网站快递编码注释

            OrderDS.OrderHeaderDataTable dr = OrderManager.Instance.GetDTOrderHeader(orderID);

            if (dr.Count > 0 && (!string.IsNullOrEmpty(dr[0].ExpressNo)))
            {
                DelNo = dr[0].ExpressNo;
            }
            // With no express number nothing is shipped. The failure goes to the process log under
            // market CN, and a failure of that log call is swallowed so the method still returns
            // false with its message.
            if (!string.IsNullOrEmpty(DelNo))
            {
                // If an express number exists but the SLEND courier property is missing, the
                // method stops here before any order is shipped.
                if (ShipName == null)
                {
                    errMessage = "没有快递公司";
                    return false;
                }
                if (MergeOrder != null)
                {
                    // Example: the value "A1;A2;" splits into A1, A2 and an empty entry. The empty
                    // entry is skipped, and the texts returned by the two-argument SendGood for A1
                    // and A2 are concatenated.
                    string[] Orders = MergeOrder.Value.Trim().Split(';');
                    foreach (string OrderID in Orders)
                    {
                        if (OrderID != string.Empty)
                            errMessage = errMessage + SendGood(OrderID, DelNo);
                    }
                }
                else
                {
                    // A single order is shipped on its own, and the overload's returned text
                    // replaces errMessage.
                    errMessage = SendGood(orderID, DelNo);
                }
            }
            else
            {

                errMessage = "没有快递单号";
                try
                {
                    OrderManager.Instance.SaveDTProcessLog("CN", "GIO", orderID, "自动发货错误!  错误信息:没有快递单号", "系统拉单", "N");
                }
                catch (Exception)
                { }
            }
            if (errMessage.Length > 0)
            {
                IsSucceed = false;
            }
            return IsSucceed;
        }

        //返回物流单号完成时间
        public DateTime GetFinishTime(string orderID)
        {
            OrderManager.Instance.RemoveAllOrderCache();
            // The fixed early date is returned when the header is missing or has no express
            // number, so callers can tell an unshipped order from a real finish time only by
            // comparing against it.
            DateTime dt = DateTime.Parse("1980-01-01");
            OrderDS.OrderHeaderDataTable OrderHeader = OrderManager.Instance.GetDTOrderHeader(orderID);
            if (OrderHeader.Count > 0 && !string.IsNullOrEmpty(OrderHeader[0].ExpressNo))
            {
                dt = OrderHeader[0].FinishDateTime;
            }
            return dt;
        }

        //获取物流单号
        public string GetExpressNo(string OrderID)
        {
            // An empty result is also written to the process log under market CN and to the
            // handler log with flag R, so every call for an unshipped order adds log entries.
            OrderManager.Instance.RemoveAllOrderCache();
            string ExpressNo = string.Empty;
            OrderDS.OrderHeaderDataTable OrderHeader = OrderManager.Instance.GetDTOrderHeader(OrderID);
            if (OrderHeader.Count > 0 && !string.IsNullOrEmpty(OrderHeader[0].ExpressNo))
            {
                ExpressNo = OrderHeader[0].ExpressNo;
            }
            if(string.IsNullOrEmpty(ExpressNo))
            {
                OrderManager.Instance.SaveDTProcessLog("CN", "GIO", OrderID, "自动发货错误!  错误信息:没有快递单号", "系统拉单", "N");
                Log("没有快递单号", "R");
            }
            return ExpressNo;
        }


        //获取物流单号
        public string GetExpressNo(string OrderID,string market)
        {
            // This does the same lookup as the one-argument overload, but the process log entry
            // uses the given market and nothing is written to the handler log.
            OrderManager.Instance.RemoveAllOrderCache();
            string ExpressNo = string.Empty;
            OrderDS.OrderHeaderDataTable OrderHeader = OrderManager.Instance.GetDTOrderHeader(OrderID);
            if (OrderHeader.Count > 0 && !string.IsNullOrEmpty(OrderHeader[0].ExpressNo))
            {
                ExpressNo = OrderHeader[0].ExpressNo;
            }
            if (string.IsNullOrEmpty(ExpressNo))
            {
                OrderManager.Instance.SaveDTProcessLog(market, "GIO", OrderID, "自动发货错误!  错误信息:没有快递单号", "系统拉单", "N");
            }
            return ExpressNo;
        }

        //获取CREFE字段信息
        public string GetUnionMallOrderID(string OrderID)
        {
            // The trimmed CREFE value is returned only when the order also has a CFROM property.
            // Otherwise, or when CREFE is missing, the result is an empty string.
            string UnionMallOrderID = string.Empty;
            OrderDS.OrderPropertyRow MallProperty = OrderManager.Instance.GetDTOrderProperty(OrderID).FindByOrderIDKey(OrderID, "CFROM");
            if (MallProperty != null)
            {
                OrderDS.OrderPropertyRow OrderProperty = OrderManager.Instance.GetDTOrderProperty(OrderID).FindByOrderIDKey(OrderID, "CREFE");
                if (OrderProperty != null)
                {
                    UnionMallOrderID = OrderProperty.Value.Trim();
                }
            }
            return UnionMallOrderID;
        }

        /// <summary>
        /// Sends the seller's sign-prepare request for the order's deal code, asking for utf-8 XML,
        /// and loads the reply into an XmlDocument. A reply that is not XML makes LoadXml throw.
        /// </summary>
        public void GetReadyPaiPaiOrder(Order order)
        {
            string Result = string.Empty;
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", "utf-8"));
            formFields.Add(new StringField("format", "xml"));
            formFields.Add(new StringField("pureData", "1"));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("dealCode", order.deal_code));
            Result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/deal/sellerSignDealPreparing.xhtml", formFields, null);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(Result);
            string rootNodeName = xmlDoc.DocumentElement.Name;   //根节点名称 ：root  
            XmlNode rootNode = xmlDoc.SelectSingleNode(rootNodeName);
        }


        //合并单订单测试
        public void SendGoodMeargeOrdertest(string orderID)
        {
            // Ships each ID listed in the order's MERGF property under the header's express
            // number, without checking the courier property and without collecting the text
            // returned by each send.
            OrderDS.OrderHeaderDataTable dr = OrderManager.Instance.GetDTOrderHeader(orderID);

            if (dr[0].ExpressNo.Length > 0)
            {
                string DelNo = dr[0].ExpressNo;
                OrderDS.OrderPropertyRow MergeOrder = OrderManager.Instance.GetDTOrderProperty(orderID).FindByOrderIDKey(orderID, "MERGF");//获取合并订单
                string[] Orders = MergeOrder.Value.Trim().Split(';');
                foreach (string OrderID in Orders)
                {
                    SendGood(OrderID, DelNo);
                }
            }
        }

        //保存交易头表
        public void SaveSaleTransection(Order order,string eshopOrderID)
        {
            Tiger.EShop.BusinessLogic.SalesTransactionLogicManager salesTransactionLogicManager = Tiger.EShop.BusinessLogic.SalesTransactionLogicManager.Instance;
            // The invoice number is fetched for the pay date, shop and crid before any row is
            // written. That one number then links the header, the INVOC property, the
            // order-invoice row and every detail row. pay_time is read with DateTime.Parse, so a
            // value it cannot parse throws before anything is saved.
            int invoice = salesTransactionLogicManager.GetInvoice(DateTime.Parse(order.pay_time).Date, order.shop, order.crid);

            SalesTransactionDS.SalesTransactionDataTable dtSal = new SalesTransactionDS.SalesTransactionDataTable();
            SalesTransactionDS.SalesTransactionRow drSal = dtSal.NewSalesTransactionRow();

            drSal.Amount = order.totalCash;
            drSal.CachierEmployeeID = order.employee;
            drSal.Crid = order.crid;
            drSal.Invoice = invoice;
            drSal.Shop = order.shop;
            drSal.ShopAssistantEmployeeID = string.Empty;
            drSal.TransactionDate = DateTime.Parse(order.pay_time).Date;
            drSal.TransactionTime = DateTime.Parse(order.pay_time);
            drSal.WebRegisterNumber = string.Empty;
            drSal.WWSCardID = string.Empty;
            drSal.Void = string.Empty;
            drSal.Update = "Y";
            drSal.ForW = string.Empty;
            // TotalQty sums item_Count over every line except the one fixed SKU, which also gets
            // no detail row. Counts are summed as they come: lines of 2 and -1 give 1, even though
            // the detail writer later stores both quantities as positive.
            int nTotalQty = 0;
            foreach (OrderItem oi in order.item_list)
            {
                if (oi.skun.Trim() == "010069000010199")
                { }
                else
                    nTotalQty += oi.item_Count;
            }
            drSal.TotalQty = nTotalQty;
            dtSal.Rows.Add(drSal);

            Tiger.EShop.Entity.SalesTransactionDSTableAdapters.SalesTransactionTableAdapter taSal = new Tiger.EShop.Entity.SalesTransactionDSTableAdapters.SalesTransactionTableAdapter();
            // The header is saved first, and each later write is a separate call. A failure
            // further on therefore leaves the header row in place.
            taSal.Update(dtSal);


            // INVOC holds the invoice number alone, as in the market overload: the handlers that
            // change or cancel the order's sale later read it back as a number.
            Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(eshopOrderID, "INVOC", invoice.ToString());

            // The order-invoice row links the e-shop order ID to the shop, crid, transaction date
            // and invoice, under brand GIO and market CN.
            SurveyDS.OrderInvoiceDataTable dtInvoice = new SurveyDS.OrderInvoiceDataTable();
            SurveyDS.OrderInvoiceRow drInvoice = dtInvoice.NewOrderInvoiceRow();
            drInvoice.BrandID = "GIO";
            drInvoice.MarketID = "CN";
            drInvoice.OrderID = eshopOrderID;
            drInvoice.Crid = order.crid;
            drInvoice.Shop = order.shop;
            drInvoice.TransactionDate = DateTime.Parse(order.pay_time).Date;
            drInvoice.Invoice = invoice;
            dtInvoice.Rows.Add(drInvoice);

            Tiger.EShop.Entity.SurveyDSTableAdapters.OrderInvoiceTableAdapter taInvoice = new Tiger.EShop.Entity.SurveyDSTableAdapters.OrderInvoiceTableAdapter();
            taInvoice.Update(dtInvoice);

            //保存交易明细表
            SaveSaleTransectionDetail(order, invoice);
        }

        //保存交易头表
        public void SaveSaleTransection(Order order, string eshopOrderID,string market)
        {
            // This matches the two-argument overload, except that the order-invoice row takes the
            // given market instead of CN.
            int invoice = Tiger.EShop.BusinessLogic.SalesTransactionLogicManager.Instance.GetInvoice(DateTime.Parse(order.pay_time).Date, order.shop, order.crid);

            SalesTransactionDS.SalesTransactionDataTable dtSal = new SalesTransactionDS.SalesTransactionDataTable();
            SalesTransactionDS.SalesTransactionRow drSal = dtSal.NewSalesTransactionRow();

            drSal.Amount = order.totalCash;
            drSal.CachierEmployeeID = order.employee;
            drSal.Crid = order.crid;
            drSal.Invoice = invoice;
            drSal.Shop = order.shop;
            drSal.ShopAssistantEmployeeID = string.Empty;
            drSal.TransactionDate = DateTime.Parse(order.pay_time).Date;
            drSal.TransactionTime = DateTime.Parse(order.pay_time);
            drSal.WebRegisterNumber = string.Empty;
            drSal.WWSCardID = string.Empty;
            drSal.Void = string.Empty;
            drSal.Update = "Y";
            drSal.ForW = string.Empty;
            int nTotalQty = 0;
            foreach (OrderItem oi in order.item_list)
            {
                if (oi.skun.Trim() == "010069000010199")
                { }
                else
                    nTotalQty += oi.item_Count;
            }
            drSal.TotalQty = nTotalQty;
            dtSal.Rows.Add(drSal);

            Tiger.EShop.Entity.SalesTransactionDSTableAdapters.SalesTransactionTableAdapter taSal = new Tiger.EShop.Entity.SalesTransactionDSTableAdapters.SalesTransactionTableAdapter();
            taSal.Update(dtSal);

            Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(eshopOrderID, "INVOC", invoice.ToString());

            SurveyDS.OrderInvoiceDataTable dtInvoice = new SurveyDS.OrderInvoiceDataTable();
            SurveyDS.OrderInvoiceRow drInvoice = dtInvoice.NewOrderInvoiceRow();
            drInvoice.BrandID = "GIO";
            drInvoice.MarketID = market;
            drInvoice.OrderID = eshopOrderID;
            drInvoice.Crid = order.crid;
            drInvoice.Shop = order.shop;
            drInvoice.TransactionDate = DateTime.Parse(order.pay_time).Date;
            drInvoice.Invoice = invoice;
            dtInvoice.Rows.Add(drInvoice);

            Tiger.EShop.Entity.SurveyDSTableAdapters.OrderInvoiceTableAdapter taInvoice = new Tiger.EShop.Entity.SurveyDSTableAdapters.OrderInvoiceTableAdapter();
            taInvoice.Update(dtInvoice);

            //保存交易明细表
            SaveSaleTransectionDetail(order, invoice);
        }

        //保存交易明细表
        private void SaveSaleTransectionDetail(Order order, int invoiceID)
        {
            SalesTransactionDS.SalesTransactionDetailsDataTable dtSaleDetail = new SalesTransactionDS.SalesTransactionDetailsDataTable();
            string strVATRate = "UM_GetVATRATE 'CID26'";
            // The VAT rate comes from the first row of the stored procedure's result. Adding 1
            // turns it into a gross factor, so a rate of 0.17 becomes 1.17.
            decimal VATRate = decimal.Parse(Tiger.Common.DBClient.GetDBData(strVATRate, Tools.tiger0).Tables[0].Rows[0]["VATRATE"].ToString());
            VATRate = VATRate + 1;
            // Sequence numbers start at 1 and advance only for lines that get a row, so the
            // skipped SKU leaves no gap. nseq is a byte, so in the default unchecked context a
            // 256th row would wrap to 0.
            byte nseq = 1;
            foreach (OrderItem item in order.item_list)
            {
                if (item.skun.Trim() == "010069000010199")
                { }
                else
                {
                    SalesTransactionDS.SalesTransactionDetailsRow drSaleDetail = dtSaleDetail.NewSalesTransactionDetailsRow();
                    drSaleDetail.Crid = order.crid;
                    drSaleDetail.Discount = item.discount;
                    drSaleDetail.Invoice = invoiceID;
                    // ProductID stores the SKU as mapped through convertToRealSkun_amazon, not the
                    // SKU as listed on the order.
                    drSaleDetail.ProductID = convertToRealSkun_amazon(item.skun.Trim());
                    drSaleDetail.PromotionID = item.promotionID;
                    bool updateFlag = true;
                    // A negative count or price marks the line as a return. Both values are made
                    // positive on the OrderItem itself, so the caller's order holds positive
                    // values afterwards, and SaleOrReturn becomes R instead of S.
                    if (item.item_Count < 0 || item.item_RetailPrice < 0)
                    {
                        item.item_Count = (item.item_Count < 0) ? -item.item_Count : item.item_Count;
                        item.item_RetailPrice = (item.item_RetailPrice < 0) ? -item.item_RetailPrice : item.item_RetailPrice;
                        updateFlag = false;
                    }
                    drSaleDetail.Qty = item.item_Count;
                    drSaleDetail.SaleOrReturn = updateFlag ? "S" : "R";
                    drSaleDetail.SalePric = item.item_RetailPrice;
                    drSaleDetail.Sequence = nseq;
                    nseq++;
                    drSaleDetail.Shop = order.shop;
                    drSaleDetail.SubTotal = item.item_RetailPrice * item.item_Count;
                    drSaleDetail.TransactionDate = DateTime.Parse(order.pay_time).Date;
                    // VAT is the tax share of a gross price. With factor 1.17, price 117 and
                    // quantity 2: 117 / 1.17 = 100, so VAT = (117 - 100) * 2 = 34 and SubTotal =
                    // 234.
                    drSaleDetail.VAT = (item.item_RetailPrice - item.item_RetailPrice / VATRate) * item.item_Count;
                    dtSaleDetail.Rows.Add(drSaleDetail);
                }
            }

            Tiger.EShop.Entity.SalesTransactionDSTableAdapters.SalesTransactionDetailsTableAdapter taSaleDetail = new Tiger.EShop.Entity.SalesTransactionDSTableAdapters.SalesTransactionDetailsTableAdapter();
            taSaleDetail.Update(dtSaleDetail);

            // For a fixed set of buyer account names, matched partly exactly and partly
            // case-insensitively through ToUpper, or for a store order, the hold procedure then
            // runs with the order's create time, shop, crid and invoice.
            if (order.buyer_name == "Vjia@e-selbevo.com" || order.buyer_name == "YIHAODIAN@e-selbevo.com" || order.buyer_name == "M18@e-selbevo.com" || order.buyer_name == "amazon@selbevo.com.cn" || order.buyer_name == "VIP@selbevo.com.cn" || order.buyer_name.ToUpper() == "SUNING@E-SELBEVO.COM" || order.buyer_name.ToUpper() == "VELRETRA@E-SELBEVO.COM" || order.buyer_name.ToUpper() == "ladygo@selbevo.com.cn".ToUpper() || order.buyer_name.ToUpper() == "amazon2@selbevo.com.cn".ToUpper() || order.storeorder)
            {
                string strsql = string.Format("Entity_SalesTransactionDS_GenSal_hold '{0}','{1}','{2}',{3}", EscapeSql(order.create_time), EscapeSql(order.shop), EscapeSql(order.crid), invoiceID);
                Tiger.Common.DBClient.GetDBData(strsql, Tools.tiger0);
            }

        }

        //生成对冲交易记录
        public void GenCrctdrLastDay(string shop, string crid)
        {
            DateTime date;
            // Yesterday is taken at midnight, and genCrctdrDate records the last date processed. A
            // second call on the same day skips the work, and since the check ignores shop and
            // crid, only the first shop passed each day gets its records.
            date = DateTime.Now.AddDays(-1);
            date=date.Date;
            if (genCrctdrDate < date)
            {
                Tiger.EShop.BusinessLogic.SalesTransactionLogicManager.Instance.GenCrctdr(date, shop, crid);
                genCrctdrDate = date;
            }
        }

        //生成对冲交易记录
        public void GenCrctdr(string shop, string crid, DateTime date)
        {
            // Unlike GenCrctdrLastDay, this runs for the given date on every call and does not
            // update genCrctdrDate.
            Tiger.EShop.BusinessLogic.SalesTransactionLogicManager.Instance.GenCrctdr(date, shop, crid);
        }

        //转换SKUN
        private string convertToRealSkun(string splitedSkun)
        {
            string realSkun = splitedSkun;
            // The first 11 characters are taken as the style ID, so a shorter SKU throws. The row
            // whose PresentSku equals the whole SKU supplies OriginalSku; with no match, the input
            // is returned unchanged.
            ProductDS.SplitedProductRow[] sprs = (ProductDS.SplitedProductRow[])Tiger.EShop.BusinessLogic.ProductManager.Instance1.GetDTSplitedProductBySplitedStyleID(splitedSkun.Substring(0, 11)).Select("PresentSku = '" + EscapeSql(splitedSkun) + "'");
            if (sprs.Length > 0)
            {
                realSkun = sprs[0].OriginalSku;
            }
            return realSkun;
        }

        //转换SKUN
        private string convertToRealSkun_amazon(string splitedSkun)
        {
            string conn = Tools.tiger13eshopconn;
            string realSkun = splitedSkun;
            // The trimmed esskun column of the first returned row replaces the SKU. An empty
            // result keeps the input.
            DataTable dt = Tiger.Common.DBClient.GetDBData("UnionMall_GetSpliteProductBySplitedStyleID_Amazon '" + EscapeSql(splitedSkun) + "'", conn).Tables[0];
            if (dt != null && dt.Rows.Count > 0)
            {
                realSkun = dt.Rows[0]["esskun"].ToString().Trim();
            }
            return realSkun;
        }

        //调整拉单后月结数据
        public bool AdjustDeadEndOrder(Order order)
        {
            bool ret = false;
            DateTime now = DateTime.Now.Date;
            // On the 1st and 2nd of a month nothing changes. On later days maxDate is the last day
            // of the previous month; on the 15th, for example, AddDays(-15) lands on it. An order
            // created on or before that day gets create_time and pay_time set to the first of the
            // current month, as DateTime.ToString text in the current culture, and the method
            // returns true.
            if (now.Day > 2)
            {
                DateTime maxDate = now.AddDays(-now.Day);
                if (DateTime.Parse(order.create_time).Date <= maxDate)
                {
                    order.create_time = DateTime.Now.Date.AddDays(1 - DateTime.Now.Day).ToString();
                    order.pay_time = order.create_time;
                    ret = true;
                }
            }
            return ret;
        }

        public bool CheckSKUN(string skun)
        {
            string bllProcName = "unionmall_productbll_CheckSKUN '" + EscapeSql(skun) + "'";
            // Only the exact text Y counts as valid. Anything else, including lower-case y,
            // returns false.
            string result = Tiger.Common.DBClient.GetScalar(bllProcName, Tools.tiger13eshopconn).ToString();
            bool bResult = false;
            if (result == "Y")
                bResult = true;
            return bResult;
        }

        public void SaveContactdate(Guid conguid, string mcty, string mara, string mobi, string hcty, string hara, string htel, string bcty, string bara, string btel)
        {
            // The Guid is formatted into the call as it is, and the nine text values are escaped.
            // A null value becomes an empty string in string.Format, so it reaches the procedure
            // as ''.
            string strSQL = string.Format("union_escntc_save '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}'", conguid, EscapeSql(mcty), EscapeSql(mara), EscapeSql(mobi), EscapeSql(hcty), EscapeSql(hara), EscapeSql(htel), EscapeSql(bcty), EscapeSql(bara), EscapeSql(btel));
            Tiger.Common.DBClient.NonQuery(strSQL, Tools.tiger13eshopconn);
        }

        //转义SQL字符串中的单引号
        private static string EscapeSql(string value)
        {
            // Doubling each single quote keeps the value inside the quoted literal it is formatted
            // into, both in SQL text and in DataTable.Select filters. Null passes through
            // unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
