/*
 * Tests of UMOrderBLL and UMStatementBLL on ERP orders that SaveOrder writes straight into esordh,
 * esordi and esordd. Each order carries its mall deal code (CREFE) and its source site (CFROM).
 * That is what the trade, exchange, return and statement lookups match on. Ids from NewID keep
 * each test's orders, trades, places and batches apart. The province test also draws its numeric
 * ids from the shared random field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;
using UnionMallBll;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    public class UMOrderBLLTests
    {
        /// <summary>
        /// A single generator is kept for the class, so ids drawn within one run come from one
        /// sequence.
        /// </summary>
        private static readonly Random random = new Random();

        // An ERP order as the order download stores it: header, mall reference, mall and its lines.
        private static string SaveOrder(string status, decimal total, decimal deposit, string dealCode, string site, bool withLines)
        {
            // Each order id is fresh, so status and amount reads see only this order.
            string id = NewID("GIO");
            // The header holds the status, the total (ohtamt) and the deposit (ohdamt) that
            // GetOrderAmount reads with types 1 and 2.
            Exec("insert into esordh (ohtxnt, ohstat, ohtamt, ohdamt) values (@id, @stat, @t, @d)",
                new SqlParameter("@id", id), new SqlParameter("@stat", status), new SqlParameter("@t", total), new SqlParameter("@d", deposit));
            // CREFE carries the deal code and CFROM the site. The trade, exchange, return and
            // statement lookups all find the order through these two rows.
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'CREFE', @deal), (@id, 'CFROM', @site)",
                new SqlParameter("@id", id), new SqlParameter("@deal", dealCode), new SqlParameter("@site", site));
            // The sale line is 2 at 50 for 100, and the gift line (type G) is priced 0. These are
            // the lines that the exchange price and the return detail read.
            if (withLines)
                Exec("insert into esordd (odtxnt, odskun, odquty, odfpri, odamnt, odtype) values (@id, 'A0100101', 2, 50, 100, 'S'), (@id, 'A0200101', 1, 0, 0, 'G')",
                    new SqlParameter("@id", id));
            return id;
        }

        [Fact]
        public void DownloadedOrderIsReportedAndItsTradeIsMappedOnce()
        {
            string tid = NewID("T");
            string site = NewID("S");
            string whole = SaveOrder("B", 100, 0, tid, site, true);
            string headerOnly = SaveOrder("B", 100, 0, NewID("T"), site, false);

            // An order counts as downloaded only when it has lines. A header alone, or an unknown
            // id, gives false.
            Assert.True(UMOrderBLL.Instance.CheckEshopOrderDownloadStat(whole));
            Assert.False(UMOrderBLL.Instance.CheckEshopOrderDownloadStat(headerOnly));
            Assert.False(UMOrderBLL.Instance.CheckEshopOrderDownloadStat(NewID("GIO")));

            // A trade first fails, is listed to be fetched again, then becomes the order: one row, no longer listed.
            UMOrderBLL.Instance.SaveTradeIDFail(site, tid);
            // After the failure, GetTradeList with step 1 lists the trade to be fetched again.
            Assert.Equal(new List<string> { tid }, UMOrderBLL.Instance.GetTradeList(site, 1));
            UMOrderBLL.Instance.SaveTradeIDToEshopID(site, tid, whole, "Y", 1);
            // Saving the same trade twice leaves one row, as the Single check below shows.
            UMOrderBLL.Instance.SaveTradeIDToEshopID(site, tid, whole, "Y", 1);

            DataTable dt = DBClient.GetDBData("select eshopid, status, step from um_tradeid where site = @site and tradeid = @tid",
                new[] { new SqlParameter("@site", site), new SqlParameter("@tid", tid) }, UMTools.tiger13eshopconn).Tables[0];
            Assert.Single(dt.Rows);
            Assert.Equal(whole, dt.Rows[0]["eshopid"]);
            // The step is stored as an integer, 1 here.
            Assert.Equal(1, dt.Rows[0]["step"]);
            Assert.Empty(UMOrderBLL.Instance.GetTradeList(site, 1));
        }

        [Fact]
        public void StatusAndAmountsComeBackAsSavedAndPaymentConfirmsTheOrder()
        {
            string id = SaveOrder("B", 128.50m, 30m, NewID("T"), NewID("S"), true);

            Assert.Equal("B", UMOrderBLL.Instance.GetOrderStatus(id));
            Assert.Equal(128.50m, UMOrderBLL.Instance.GetOrderAmount(id, 1));
            // Type 1 reads the total and type 2 the deposit.
            Assert.Equal(30m, UMOrderBLL.Instance.GetOrderAmount(id, 2));
            Assert.Equal(string.Empty, UMOrderBLL.Instance.GetOrderStatus(NewID("GIO")));
            // An unknown order gives an empty status and an amount of -1.
            Assert.Equal(-1m, UMOrderBLL.Instance.GetOrderAmount(NewID("GIO"), 1));

            // Paying releases the WAITP hold; a deposit (type 2) marks the order as paid in stages.
            Exec("insert into esordi (oitxnt, oiprop, oivalu) values (@id, 'WAITP', 'Y')", new SqlParameter("@id", id));
            // This is passed the pay time and payment type 2. Afterwards the status is V, the
            // WAITP row is gone and an STEPP row reads "Y".
            UMOrderBLL.Instance.AfterGenOrderByTB(id, "2026-12-01 10:00:00", 2);
            Assert.Equal("V", UMOrderBLL.Instance.GetOrderStatus(id));
            Assert.Equal(string.Empty, UMOrderBLL.Instance.GetOrderProperty(id, "WAITP"));
            Assert.Equal("Y", UMOrderBLL.Instance.GetOrderProperty(id, "STEPP"));
        }

        [Fact]
        public void CancelFollowsTheStageOfTheOrder()
        {
            string waiting = SaveOrder("B", 10, 0, NewID("T"), NewID("S"), true);
            string picking = SaveOrder("P", 10, 0, NewID("T"), NewID("S"), true);
            string shipped = SaveOrder("Y", 10, 0, NewID("T"), NewID("S"), true);

            // A waiting order is cancelled: the call returns "X" while the stored status becomes
            // "I".
            Assert.Equal("X", UMOrderBLL.Instance.OrderCancel(waiting));
            Assert.Equal("I", UMOrderBLL.Instance.GetOrderStatus(waiting));
            // Orders already picking or shipped are not cancelled, and the call returns their
            // current status.
            Assert.Equal("P", UMOrderBLL.Instance.OrderCancel(picking));
            Assert.Equal("Y", UMOrderBLL.Instance.OrderCancel(shipped));
            Assert.Equal("Y", UMOrderBLL.Instance.GetOrderStatus(shipped));

            // CancelOrderStatusUpdate moves the picking order to V.
            UMOrderBLL.Instance.CancelOrderStatusUpdate(picking);
            Assert.Equal("V", UMOrderBLL.Instance.GetOrderStatus(picking));
        }

        [Fact]
        public void ProvinceCityAndDistrictAreFoundFromAddressAndCodes()
        {
            // The upper bound leaves room for id + 1, which the seeded rows below use, to stay
            // within int.
            int provID = random.Next(100000, 900000000);
            string prov = NewID("省");
            string city = NewID("市");
            int zip = random.Next(100000, 900000000);
            // Each id serves a CN province at provID and a TW one at provID + 1. The full name
            // adds a suffix character to the short name.
            Exec("insert into um_province (provid, country, provname, shortname) values (@id, 'CN', @name || '省', @name), (@id + 1, 'TW', @name || '台', @name || '台')",
                new SqlParameter("@id", provID), new SqlParameter("@name", prov));
            Exec("insert into um_city (cityid, provid, cityname, shortname, citycode) values (@id, @id, @name || '市', @name, null), (@id + 1, @id + 1, @name || '北市', @name || '北', null)",
                new SqlParameter("@id", provID), new SqlParameter("@name", city));
            // Only the TW district has a zip code, so the zip lookup below can reach only the TW
            // city.
            Exec("insert into um_district (distid, cityid, distname, zipcode) values (@id, @id, '中正區', null), (@id + 1, @id + 1, '大安區', @zip)",
                new SqlParameter("@id", provID), new SqlParameter("@zip", zip));

            string address = prov + city + "中正區某路1号";
            // The address opens with the short name, and GetProvName gives back the full province
            // name.
            Assert.Equal(prov + "省", UMOrderBLL.Instance.GetProvName(address));
            Assert.Equal(city + "市", UMOrderBLL.Instance.GetCityName(address, prov + "省"));
            // A city is found only under the province given, so an unknown province gives "".
            Assert.Equal(string.Empty, UMOrderBLL.Instance.GetCityName(address, NewID("省")));
            // SearchYahooCityName goes from zip to district to city name, and a zip with no
            // district gives "".
            Assert.Equal(city + "北市", UMOrderBLL.Instance.SearchYahooCityName(zip));
            Assert.Equal(string.Empty, UMOrderBLL.Instance.SearchYahooCityName(zip + 1));

            DataTable ids = UMOrderBLL.Instance.GetAddressID("CN", address, prov + "省", city + "市", "中正區");
            // The CN city and district were seeded with the same id as the province, so both ids
            // read back as provID.
            Assert.Equal(provID, Convert.ToInt32(ids.Rows[0]["cityid"]));
            Assert.Equal(provID, Convert.ToInt32(ids.Rows[0]["distid"]));
        }

        [Fact]
        public void ExchangePriceComesFromTheOriginalOrder()
        {
            string oldDeal = NewID("T");
            SaveOrder("Y", 100, 0, oldDeal, NewID("S"), true);
            bool exist = false;

            // The price is the line's unit price odfpri, 50, on the order found by the old deal
            // code, and exist is set true.
            Assert.Equal(50m, UMOrderBLL.Instance.GetExchangePrice(oldDeal, NewID("T"), "A0100101", 1, ref exist));
            Assert.True(exist);
            // The gift line is found with price 0, so exist tells a found zero-priced line apart
            // from a SKU not on the order.
            Assert.Equal(0m, UMOrderBLL.Instance.GetExchangePrice(oldDeal, NewID("T"), "A0200101", 1, ref exist));
            Assert.True(exist);
            Assert.Equal(0m, UMOrderBLL.Instance.GetExchangePrice(oldDeal, NewID("T"), "Z9999999", 1, ref exist));
            Assert.False(exist);
        }

        [Fact]
        public void ReturnOrderIsMadeOnceAndOnlyForShippedOrders()
        {
            string deal = NewID("T");
            string shipped = SaveOrder("Y", 100, 0, deal, NewID("S"), true);
            string waiting = SaveOrder("B", 100, 0, NewID("T"), NewID("S"), true);

            // For a shipped order, status "1" comes back. Table 3 holds the new return header "R"
            // + order id, and table 2 holds both lines, the gift second.
            DataSet ds = UMOrderBLL.Instance.LAZADA_GetReturnOrderDetail(shipped, "Lazada_MY_跨境中心", "CN");
            Assert.Equal("1", ds.Tables[0].Rows[0]["status"].ToString());
            Assert.Equal("R" + shipped, ds.Tables[3].Rows[0]["rhtxnt"]);
            Assert.Equal(2, ds.Tables[2].Rows.Count);
            Assert.Equal("礼品", ds.Tables[2].Rows[1]["typedesc"]);
            // Once the return exists, CheckIsGetRefund on the deal code gives "Y".
            Assert.Equal("Y", UMOrderBLL.Instance.CheckIsGetRefund(deal));

            // Asking again for the same order gives "4". An order not yet shipped gives "2", and
            // an unknown order gives "3".
            Assert.Equal("4", UMOrderBLL.Instance.LAZADA_GetReturnOrderDetail(shipped, "x", "CN").Tables[0].Rows[0]["status"].ToString());
            Assert.Equal("2", UMOrderBLL.Instance.LAZADA_GetReturnOrderDetail(waiting, "x", "CN").Tables[0].Rows[0]["status"].ToString());
            Assert.Equal("3", UMOrderBLL.Instance.LAZADA_GetReturnOrderDetail(NewID("GIO"), "x", "CN").Tables[0].Rows[0]["status"].ToString());
        }

        [Fact]
        public void StatementRowsAreImportedAndSalesWithoutOrderAreTheDifference()
        {
            string batch = NewID("B");
            string known = NewID("T");
            // This order's deal code matches the first sheet row, and its site is SUNING, so that
            // row is not counted as a sale without order.
            SaveOrder("Y", 100, 0, known, "SUNING", true);
            DataTable sheet = new DataTable();
            sheet.Columns.Add("订单号");
            sheet.Columns.Add("商品编码");
            sheet.Columns.Add("数量");
            sheet.Columns.Add("结算金额");
            sheet.Rows.Add(known, "A0100101", "2", "100");
            sheet.Rows.Add(NewID("T"), "B0100101", "1", "35.5");
            sheet.Rows.Add(NewID("T"), "B0100101", "2", "71");
            // The blank row is skipped, which is why the import reports 3 rows.
            sheet.Rows.Add("", "", "", "");

            UMStatementBLL.Instance.ImportSuningInvoDtHead(batch, "SALE", new DateTime(2026, 11, 1), new DateTime(2026, 11, 30));
            Assert.Equal(3, UMStatementBLL.Instance.ImportSuningInvoDt(sheet, batch, "SALE"));

            DataTable diff = UMStatementBLL.Instance.ShowSuningDiffSales(batch).Tables[0];
            Assert.Single(diff.Rows);
            Assert.Equal("B0100101", diff.Rows[0]["tdskun"]);
            // The two rows without an order share the SKU and are summed: quantity 1 + 2 = 3 and
            // amount 35.5 + 71 = 106.5.
            Assert.Equal(3, Convert.ToInt32(diff.Rows[0]["tdtqty"]));
            Assert.Equal(106.5m, Convert.ToDecimal(diff.Rows[0]["tdamnt"]));

            UMStatementBLL.Instance.CloseSuningBatchID(batch);
            // A closed batch no longer appears in ShowSuningBatchID.
            Assert.Empty(UMStatementBLL.Instance.ShowSuningBatchID().Tables[0].Select("batchid = '" + batch + "'"));
        }
    }
}
