/*
 * Runs the Taobao-side handlers against rows seeded in the eshop database, and runs the
 * open-platform calls against a local HttpListener. StoreOrder writes a delivery order into
 * qimen_processorder, built from the XML of Request, and QimenSync.GetOrderByXml turns it into an
 * Order. Failure paths are checked through the message that call returns, the trade list of
 * UMOrderBLL and the status columns of the queue tables. Other tests drive the queue runner
 * Process, the order header adapter's AfterGenOrder, the watermark lookup and the signed Paipai
 * and BuyQQ posts, whose content type and body OneRequest hands back.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using DownLoadPhoto;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity.OrderDSTableAdapters;
using UnionMallBll;
using UnionMallSync.Taobao;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The Taobao handlers' rules that run without the mall: the shop's keys, the Qimen order
    /// that the gateway stored turned into an ERP order (delivery-order XML, or a stored trade), the
    /// step after an order is saved, the watermark photo check, and the Paipai/BuyQQ open-platform
    /// call (against a one-request server on 127.0.0.1).
    /// </summary>
    public class TaobaoHandlerTests
    {
        // A delivery order as the Qimen gateway stores it for the channel.
        private static Guid StoreOrder(string tid, string xml)
        {
            // The row gets a new id and the shop's channel. GetOrderByXml later finds it by
            // channel, tid and this id, and the tests read its status columns by the same id.
            Guid id = Guid.NewGuid();
            Exec("insert into qimen_processorder (id, channelid, tid, orderxml) values (@id, @channel, @tid, @xml)",
                new SqlParameter("@id", id), new SqlParameter("@channel", TaobaoSetting.UNION_MALL_CHANNELID),
                new SqlParameter("@tid", tid), new SqlParameter("@xml", xml));
            return id;
        }

        private static string Request(string tid, string receiver, string lines, string extendProps)
        {
            // Totals are fixed: 95 paid, 8 freight and 2 service fee, and the tests expect a
            // freight of 10, the sum of the last two. The receiver block, the lines and
            // extendProps come from the caller, with extendProps written as key:value pairs split
            // by |.
            return "<request><deliveryOrder><deliveryOrderCode>" + tid + "</deliveryOrderCode>"
                + "<placeOrderTime>2026-01-02 10:00:00</placeOrderTime><payTime>2026-01-02 10:05:00</payTime>"
                + "<totalAmount>95</totalAmount><freight>8</freight><serviceFee>2</serviceFee>"
                + "<buyerNick>nick'o</buyerNick><buyerMessage>msg</buyerMessage><receiverInfo>" + receiver + "</receiverInfo></deliveryOrder>"
                + "<orderLines>" + lines + "</orderLines><extendProps>" + extendProps + "</extendProps></request>";
        }

        [Fact]
        public void ShopKeysAreReadPerSiteAndAnUnknownSiteGivesEmpty()
        {
            // A fresh site name keeps this row the only match for the lookups below.
            string site = NewID("TB");
            Exec("insert into um_apikey (site, apikey, apisecret, apitoken) values (@site, 'key', 'secret', 'session')",
                new SqlParameter("@site", site));

            // The lowercased site still finds the row, so the lookup ignores case. An unknown site
            // gives an empty string rather than null.
            Assert.Equal("session", TaobaoSetting.GetSessoinBySQL(site.ToLower()));
            Assert.Equal("secret", TaobaoSetting.GetSecretBySQL(site));
            Assert.Equal("", TaobaoSetting.GetSessoinBySQL(NewID("NONE")));
        }

        [Fact]
        public void DeliveryOrderBecomesAnOrderWithMergedLinesCityFromAddressAndStepPay()
        {
            string tid = NewID("T");
            // The receiver has a province and an area but no city element, so the city must be
            // taken from detailAddress.
            string receiver = "<receiverName>张三</receiverName><receiverMobile>13800000000</receiverMobile>"
                + "<receiverTel>021 1234 5678 9012 3456 78</receiverTel><receiverZipCode>518000</receiverZipCode>"
                + "<province>广东省</province><area>南山区</area><detailAddress>广东省深圳市南山区科技路1号</detailAddress>";
            // The first two lines share SKU A0100101 and must merge. The third has only an
            // itemName, which has to serve as its SKU.
            string lines = "<orderLine><itemCode>A0100101</itemCode><actualQty>2</actualQty><amount>60</amount><discountAmount>50</discountAmount><discountPrice>10</discountPrice></orderLine>"
                + "<orderLine><itemCode>A0100101</itemCode><actualQty>1</actualQty><amount>20</amount><discountAmount>18</discountAmount><discountPrice>2</discountPrice></orderLine>"
                + "<orderLine><itemName>B0200102</itemName><actualQty>1</actualQty><amount>30</amount><discountAmount>30</discountAmount><discountPrice>0</discountPrice></orderLine>";
            // buyer_uin is present but empty, Type:step with StepPaidFee:20 marks a step payment,
            // and MallOrderStatus is carried over as given.
            Guid pid = StoreOrder(tid, Request(tid, receiver, lines, "buyer_uin:|Type:step|StepPaidFee:20|MallOrderStatus:WAIT_SELLER_SEND_GOODS|alyPayID:2088"));

            string msg;
            Order order = QimenSync.Instance.GetOrderByXml(TaobaoSetting.UNION_MALL_CHANNELID, tid, pid, out msg);

            Assert.Equal("", msg);
            Assert.Equal(tid, order.deal_code);
            // No city: the text up to 市 of the address without the province; shiparea stays empty.
            Assert.Equal("深圳市", order.city);
            // detailAddress, less the province, runs up to 市 as 深圳市. That becomes the city, and
            // shiparea is left empty.
            Assert.Equal("", order.shiparea);
            // The address joins city, area and the full detail address with single spaces.
            Assert.Equal("深圳市 南山区 广东省深圳市南山区科技路1号", order.receive_addr);
            // No buyer UIN: the buyer's nick (quotes blanked) at the fixed domain.
            Assert.Equal("nick o@eshop.example", order.buyer_uin);
            // Spaces are removed and the result is cut to 18 characters: the 21 digits become
            // 021123456789012345.
            Assert.Equal("021123456789012345", order.receive_tel);
            Assert.Equal(10m, order.freight);
            Assert.Equal(95m, order.totalCash);
            // The step flag and the paid 20 come from the Type and StepPaidFee pairs of
            // extendProps.
            Assert.True(order.IsStepPay);
            Assert.Equal(20m, order.StepPaycash);
            Assert.Equal("WAIT_SELLER_SEND_GOODS", order.MallOrderStatus);

            // The two lines of one SKU make one item at the count-weighted price; a line without an
            // item code goes by its name.
            Assert.Equal(2, order.item_list.Count);
            // Single throws if the two lines of this SKU were kept as separate items.
            OrderItem merged = order.item_list.Single(i => i.skun == "A0100101");
            Assert.Equal(3, merged.item_Count);
            // Unit retail price is discountAmount over quantity: 50 / 2 = 25 and 18 / 1 = 18.
            // Weighted by count, that gives (25 × 2 + 18) / 3 = 68 / 3.
            Assert.Equal((25m * 2 + 18m) / 3, merged.item_RetailPrice);
            Assert.Equal(5m, merged.item_AdjustPrice);
            // The line named only by itemName keeps its discountAmount of 30 as the price of its
            // one unit.
            Assert.Equal(30m, order.item_list.Single(i => i.skun == "B0200102").item_RetailPrice);
            // Coupon: item subtotal + freight - paid - line discounts; uncalculated: raw amounts.
            Assert.Equal(98m + 10m - 95m - 12m, order.cuponfee);
            // In the line above, 98 sums discountAmount (50 + 18 + 30) and 12 sums discountPrice
            // (10 + 2), so the coupon is 1. Here 110 sums the amount fields (60 + 20 + 30), so the
            // uncalculated coupon is 25.
            Assert.Equal(110m + 10m - 95m, order.cuponfee_nocalc);
        }

        [Fact]
        public void StoredTradeIsReadInsteadOfTheDeliveryOrderAndFreeGiftsStayApart()
        {
            string tid = NewID("T");
            string trade = "{\"trade_fullinfo_get_response\":{\"trade\":{\"tid\":7001,\"buyer_nick\":\"buyer\",\"buyer_alipay_no\":\"a@b.c\","
                + "\"created\":\"2026-01-03 09:00:00\",\"pay_time\":\"2026-01-03 09:01:00\",\"payment\":\"90\",\"type\":\"fixed\",\"status\":\"WAIT_SELLER_SEND_GOODS\","
                + "\"receiver_state\":\"浙江省\",\"receiver_city\":\"杭州市\",\"receiver_district\":\"西湖区\",\"receiver_address\":\"文三路1号\","
                + "\"receiver_name\":\"李四\",\"receiver_mobile\":\"13900000000\",\"orders\":{\"order\":["
                + "{\"num\":1,\"payment\":\"90\",\"divide_order_fee\":\"90\",\"total_fee\":\"90\",\"adjust_fee\":\"0\",\"outer_sku_id\":\"C0100101\",\"title\":\"T恤\"},"
                + "{\"num\":1,\"payment\":\"0\",\"total_fee\":\"0\",\"adjust_fee\":\"0\",\"outer_sku_id\":\"C0100101\",\"title\":\"赠品 T恤\"},"
                + "{\"num\":1,\"payment\":\"0\",\"total_fee\":\"0\",\"adjust_fee\":\"0\",\"outer_iid\":\"G01\",\"title\":\"赠品 袋\"}]}}}}";
            // extendProps carries Result: followed by the trade JSON, and the receiver XML holds
            // only a province of x. The city and address asserted below can therefore only come
            // from the JSON.
            Guid pid = StoreOrder(tid, Request(tid, "<province>x</province>", "", "Result:" + trade));

            string msg;
            Order order = QimenSync.Instance.GetOrderByXml(TaobaoSetting.UNION_MALL_CHANNELID, tid, pid, out msg);

            Assert.Equal("", msg);
            // deal_code is the JSON tid 7001, not the delivery-order code stored with the row.
            Assert.Equal("7001", order.deal_code);
            Assert.Equal("杭州市", order.city);
            // City, district and street come from the receiver fields of the trade, joined by
            // spaces.
            Assert.Equal("杭州市 西湖区 文三路1号", order.receive_addr);
            Assert.Equal(90m, order.totalCash);
            Assert.Equal("WAIT_SELLER_SEND_GOODS", order.MallOrderStatus);
            // A free line titled 赠品 is a gift item of its own, even under a paid SKU.
            Assert.Equal(3, order.item_list.Count);
            // The two C0100101 lines are not merged here. The paid line at 90 stays a normal item,
            // and the free one titled 赠品 becomes a gift, so retail price tells them apart.
            Assert.Equal("N", order.item_list.Single(i => i.skun == "C0100101" && i.item_RetailPrice == 90m).isGift);
            Assert.Equal("Y", order.item_list.Single(i => i.skun == "C0100101" && i.item_RetailPrice == 0m).isGift);
            // The bag line has no outer_sku_id, and its item is found under the outer_iid G01.
            Assert.Equal("Y", order.item_list.Single(i => i.skun == "G01").isGift);
        }

        [Fact]
        public void MissingOrReadlessOrderIsReportedAndMarkedFailed()
        {
            // No stored order: the read fails, the trade is listed to fetch again.
            string tid = NewID("T");
            string msg;
            // Guid.Empty names no stored row, so the read fails before any mapping starts.
            QimenSync.Instance.GetOrderByXml(TaobaoSetting.UNION_MALL_CHANNELID, tid, Guid.Empty, out msg);
            Assert.StartsWith("提取订单出错1", msg);
            // The failed tid shows up in the shop's GetTradeList, ready for another fetch.
            Assert.Contains(tid, UMOrderBLL.Instance.GetTradeList(TaobaoSetting.UNION_MALL_ID, 1));

            // A step order without its paid fee fails while being mapped: the process row is failed.
            string tid2 = NewID("T");
            // Type:step without a StepPaidFee pair makes the mapping fail after the row was found.
            // That is why the row's status columns change as well.
            Guid pid = StoreOrder(tid2, Request(tid2, "<city>深圳市</city>", "", "Type:step"));
            QimenSync.Instance.GetOrderByXml(TaobaoSetting.UNION_MALL_CHANNELID, tid2, pid, out msg);
            Assert.StartsWith("提取订单出错1", msg);
            DataTable dt = DBClient.GetDBData("select status, processstat from qimen_processorder where id = @id",
                new[] { new SqlParameter("@id", pid) }, UMTools.tiger13eshopconn).Tables[0];
            Assert.Equal("F", dt.Rows[0]["status"]);
            // Both status and processstat become F, so the row is not taken as processed.
            Assert.Equal("F", dt.Rows[0]["processstat"]);
        }

        [Fact]
        public void QueuedTaobaoOrderDownloadWithoutTheMallLogsTheReadErrorAndListsTheTradeAgain()
        {
            // The oldest row of the "Order" queue, for the Taobao shop's order handler; the mall's
            // order service is not there, so reading the trade fails.
            string tid = (BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0) & long.MaxValue).ToString();
            // tid above is a random non-negative 64-bit number: the & long.MaxValue clears the
            // sign bit.
            Guid seq = Guid.NewGuid();
            // Backdated by 200 years so this row is the oldest open one and Process.Exec takes it
            // ahead of any other queued work.
            Exec("insert into um_execute (sequence, serviceobject, site, object, method, para, createtime) values (@s, 'Order', 'Taobao', 'Order', 'DownLoadTradeDetailNew', @p, now() - interval '200 years')",
                "@s", seq, "@p", tid);
            try
            {
                new Process().Exec();

                List<string> log = Rows("select message, status from um_executelog where sequence = @s order by id", "@s", seq)
                    .Rows.Cast<DataRow>().Select(r => r["message"] + "|" + r["status"]).ToList();
                // The start message names the handler class, the method and the parameter, with an
                // empty status.
                Assert.Contains("开始处理：TaobaoOrder.DownLoadTradeDetailNew(" + tid + ")|", log);
                Assert.Contains(log, l => l.StartsWith("提取订单出错:"));
                // The trade is listed to fetch again; marking it F on the mall fails too: the row is closed F.
                Assert.Contains(tid, UMOrderBLL.Instance.GetTradeList(TaobaoSetting.UNION_MALL_ID, 1));
                // After the read error and the failed mark on the mall, the queue row is closed
                // with status F.
                Assert.Equal("F", Rows("select status from um_execute where sequence = @s", "@s", seq).Rows[0]["status"]);
            }
            finally
            {
                // Deleted in finally so a failed assertion doesn't leave a 200-year-old row at the
                // head of the queue for later runs.
                Exec("delete from um_execute where sequence = @s", "@s", seq);
            }
        }

        [Fact]
        public void AfterGenOrderTotalsTheLinesAndReleasesOnlyAPaidOrder()
        {
            // Both ids come from the same generator with market CN. The header rows read back
            // below get no insert here.
            string paid = OrderManager.Instance.GenNewUnionMallOrderID("CN");
            string unpaid = OrderManager.Instance.GenNewUnionMallOrderID("CN");
            foreach (string id in new[] { paid, unpaid })
                Exec("insert into esordd (odtxnt, odskun, odquty, odamnt) values (@id, 'A0100101', 1, 10), (@id, 'A0100102', 2, 20.5)", new SqlParameter("@id", id));
            // Only this order gets a pay date, which is what marks it paid for AfterGenOrder.
            Exec("update esordh set ohpdat = now() where ohtxnt = @id", new SqlParameter("@id", paid));

            OrderHeaderTableAdapter ta = new OrderHeaderTableAdapter();
            // AfterGenOrder returns the line total, 10 + 20.5 = 30.5.
            Assert.Equal(30.5m, Convert.ToDecimal(ta.AfterGenOrder(paid, "", "")));
            // With an empty third argument the paid order keeps CN. With TW the unpaid order takes
            // TW as its market.
            ta.AfterGenOrder(unpaid, "", "TW");

            DataTable dt = DBClient.GetDBData("select h.ohtxnt, h.ohstat, h.ohtamt, h.ohmakt, p.opamnt from esordh h join esordp p on p.optxnt = h.ohtxnt where h.ohtxnt in (@a, @b)",
                new[] { new SqlParameter("@a", paid), new SqlParameter("@b", unpaid) }, UMTools.tiger13eshopconn).Tables[0];
            DataRow p = dt.Select("ohtxnt = '" + paid + "'")[0], u = dt.Select("ohtxnt = '" + unpaid + "'")[0];
            // The paid order moves to V, with the header total and the esordp amount both at 30.5.
            // The unpaid order stays at B.
            Assert.Equal("V", p["ohstat"]);
            Assert.Equal(30.5m, (decimal)p["ohtamt"]);
            Assert.Equal(30.5m, (decimal)p["opamnt"]);
            Assert.Equal("CN", p["ohmakt"]);
            Assert.Equal("B", u["ohstat"]);
            Assert.Equal("TW", u["ohmakt"]);
        }

        [Fact]
        public void WatermarkCheckTellsWhetherTheSplitStyleHasItsColourPhotos()
        {
            string site = NewID("S"), style = NewID("Y");
            // Two watermark rows for one style: one with an empty split and a null colour, and one
            // for split M with colour YY.
            Exec("insert into esxxwm (wmsite, wmstyl, wmsplt, wmcolr) values (@site, @style, '', null), (@site, @style, 'M', 'YY')",
                new SqlParameter("@site", site), new SqlParameter("@style", style));

            bool split;
            Assert.True(DownLoadImage.Instance.CheckXXWaterMark(site, style));
            // An empty split finds the first row and reports split as false.
            Assert.True(DownLoadImage.Instance.CheckXXWaterMark(site, style, "", out split));
            Assert.False(split);
            // Split M finds its own row and reports split as true. An unknown style gives false
            // for both the result and split.
            Assert.True(DownLoadImage.Instance.CheckXXWaterMark(site, style, "M", out split));
            Assert.True(split);
            Assert.False(DownLoadImage.Instance.CheckXXWaterMark(site, NewID("Y"), "M", out split));
            Assert.False(split);
        }

        // Answers one request with the text and hands back its content type and body.
        private static Task<string[]> OneRequest(string answer, out string url)
        {
            // A TcpListener on port 0 gets a free port from the OS. It is stopped at once so
            // HttpListener can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The path /item/getItem.xhtml is also part of the signature source checked by the
            // caller.
            url = "http://127.0.0.1:" + port + "/item/getItem.xhtml";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // The task blocks in GetContext until the one request arrives, so req.Result is read
            // only after the call under test has sent it. The answer goes out with no keep-alive
            // and an exact length, and then the listener stops.
            return Task.Run(() =>
            {
                HttpListenerContext ctx = listener.GetContext();
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                byte[] data = Encoding.UTF8.GetBytes(answer);
                ctx.Response.KeepAlive = false;
                ctx.Response.ContentLength64 = data.Length;
                ctx.Response.OutputStream.Write(data, 0, data.Length);
                ctx.Response.Close();
                listener.Stop();
                // Index 0 is the request's content type and index 1 its body.
                return new[] { ctx.Request.ContentType, body };
            });
        }

        [Fact]
        public void OpenPlatformCallIsSignedAndALocalFileFieldIsUploaded()
        {
            string url;
            Task<string[]> req = OneRequest("{\"errorCode\":0}", out url);
            // An http URL names no local file, so this FileField is posted as plain text.
            string answer = PaiPaiApi.Instance.InvokeOpenApi(url, new List<FormField> { new StringField("itemCode", "A 1"), new FileField("url", "http://img.example/a.jpg") });
            Assert.Equal("{\"errorCode\":0}", answer);
            // The body is parsed as a URL-encoded form. The added seller, app and token fields are
            // then checked by name.
            NameValueCollection form = HttpUtility.ParseQueryString(req.Result[1]);
            // The seller, the app and its token are added; the URL of a FileField goes as text.
            Assert.Equal(PaipaiSetting.QQid.ToString(), form["uin"]);
            Assert.Equal(PaipaiSetting.appOAuthID, form["appOAuthID"]);
            Assert.Equal(PaipaiSetting.GetToken, form["accessToken"]);
            Assert.Equal("http://img.example/a.jpg", form["url"]);
            // sign: HMAC-SHA1 under secret + "&" of POST, the path and the other fields sorted by name.
            string plain = string.Join("&", form.AllKeys.Where(k => k != "sign").OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + form[k]));
            // Fields other than sign are sorted ordinally and joined as key=value pairs with &.
            // The source is POST, the URL-encoded path and the URL-encoded field string, joined by
            // &. The HMAC key is secretOAuthKey followed by &.
            string source = "POST&" + HttpUtility.UrlEncode("/item/getItem.xhtml") + "&" + HttpUtility.UrlEncode(plain);
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(PaipaiSetting.secretOAuthKey + "&")))
                Assert.Equal(Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(source))), form["sign"]);

            // A FileField naming a local file goes as a file part of a multipart post.
            string file = Path.GetTempFileName();
            // The file contents are a known text so the uploaded part can be found in the body.
            File.WriteAllText(file, "JPEGDATA");
            req = OneRequest("ok", out url);
            // Because pic names an existing file, BuyQQClient sends a multipart post with that
            // file as a file part.
            new BuyQQClient().InvokeOpenApi(url, new List<FormField> { new StringField("uin", "42"), new FileField("pic", file) });
            Assert.StartsWith("multipart/form-data", req.Result[0]);
            Assert.Contains("name=\"pic\"; filename=\"" + Path.GetFileName(file) + "\"", req.Result[1]);
            Assert.Contains("JPEGDATA", req.Result[1]);
            // The app id is added as a form part of its own, next to the caller's uin part.
            Assert.Contains("name=\"appOAuthID\"\r\n\r\n" + BuyQQSetting.appOAuthID + "\r\n", req.Result[1]);
            Assert.Contains("name=\"uin\"\r\n\r\n42\r\n", req.Result[1]);
            // The temp file is removed only when every assertion above passes.
            File.Delete(file);
        }
    }
}
