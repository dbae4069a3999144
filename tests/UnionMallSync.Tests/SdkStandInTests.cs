using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Lazop.Api;
using LeFeng.POP.OpenAPI.Utils;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json.Linq;
using org.pdfbox.pdmodel;
using org.pdfbox.util;
using Osp.Sdk.Exception;
using suning_api_sdk;
using ule.tomshopping.signature;
using vipapis.address;
using vipapis.address.AddressServiceHelper;
using Xunit;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The stand-ins of the malls' SDKs (each call against a one-request HTTP server on 127.0.0.1),
    /// of Excel and of PDFBox.
    /// </summary>
    public class SdkStandInTests
    {
        /// <summary>
        /// Answers one request with the given status and text, and keeps what was sent.
        /// </summary>
        private sealed class OneShotServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly Task task;

            public OneShotServer(int status, string answer)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/";
                listener.Prefixes.Add(Url);
                listener.Start();
                task = Task.Run(() =>
                {
                    HttpListenerContext ctx = listener.GetContext();
                    Method = ctx.Request.HttpMethod;
                    Path = ctx.Request.Url.AbsolutePath;
                    Query = HttpUtility.ParseQueryString(ctx.Request.Url.Query);
                    Headers = ctx.Request.Headers;
                    using (MemoryStream body = new MemoryStream())
                    {
                        ctx.Request.InputStream.CopyTo(body);
                        Body = Encoding.UTF8.GetString(body.ToArray());
                    }
                    byte[] data = Encoding.UTF8.GetBytes(answer);
                    ctx.Response.StatusCode = status;
                    ctx.Response.KeepAlive = false;
                    ctx.Response.ContentType = "application/json;charset=utf-8";
                    ctx.Response.OutputStream.Write(data, 0, data.Length);
                    ctx.Response.Close();
                });
            }

            public string Url { get; private set; }
            public string Method { get; private set; }
            public string Path { get; private set; }
            public NameValueCollection Query { get; private set; }
            public NameValueCollection Headers { get; private set; }
            public string Body { get; private set; }

            public void Dispose()
            {
                task.Wait(5000);
                listener.Close();
            }
        }

        private static string Hex(byte[] hash, string format)
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in hash)
            {
                hex.Append(b.ToString(format));
            }
            return hex.ToString();
        }

        [Fact]
        public void Lazop_signs_sorted_parameters_with_hmac_sha256_and_reads_the_error_code()
        {
            LazopRequest request = new LazopRequest();
            request.SetApiName("/orders/get");
            request.SetHttpMethod("GET");
            request.AddApiParameter("status", "pending");
            request.AddApiParameter("limit", "50");
            using (OneShotServer server = new OneShotServer(200, "{\"code\":\"0\",\"data\":{\"count\":1},\"request_id\":\"r1\"}"))
            {
                LazopResponse response = new LazopClient(server.Url.TrimEnd('/'), "key1", "secret1").Execute(request, "token1");
                server.Dispose();
                Assert.False(response.IsError());
                Assert.Equal(1, (int)JObject.Parse(response.Body)["data"]["count"]);
                Assert.Equal("GET", server.Method);
                Assert.Equal("/orders/get", server.Path);
                Assert.Equal("token1", server.Query["access_token"]);
                SortedDictionary<string, string> sorted = new SortedDictionary<string, string>(StringComparer.Ordinal);
                foreach (string key in server.Query.AllKeys)
                {
                    if (key != "sign")
                    {
                        sorted[key] = server.Query[key];
                    }
                }
                StringBuilder text = new StringBuilder("/orders/get");
                foreach (KeyValuePair<string, string> p in sorted)
                {
                    text.Append(p.Key).Append(p.Value);
                }
                string sign = Hex(new HMACSHA256(Encoding.UTF8.GetBytes("secret1")).ComputeHash(Encoding.UTF8.GetBytes(text.ToString())), "X2");
                Assert.Equal(sign, server.Query["sign"]);
                Assert.Equal("pending", server.Query["status"]);
            }
            using (OneShotServer server = new OneShotServer(200, "{\"code\":\"IllegalAccessToken\",\"type\":\"ISV\",\"message\":\"expired\"}"))
            {
                LazopResponse response = new LazopClient(server.Url, "key1", "secret1").Execute(new LazopRequest("/auth/token/refresh"));
                Assert.True(response.IsError());
                Assert.Equal("expired", response.Message);
                Assert.Equal("POST", server.Method);
            }
        }

        [Fact]
        public void Suning_posts_the_signed_biz_body_and_fills_the_response_head_list_and_error()
        {
            suning_api_sdk.BizRequest.CustomSaleoffRequest.MylibarybatchQueryRequest request = new suning_api_sdk.BizRequest.CustomSaleoffRequest.MylibarybatchQueryRequest();
            request.brandCode = "B01";
            request.pageNo = 2;
            request.pageSize = 50;
            string answer = "{\"sn_responseContent\":{\"sn_head\":{\"pageTotal\":\"3\"},\"sn_body\":{\"queryMylibarybatch\":[{\"itemCode\":\"01027204002\",\"productCode\":\"P1\",\"status\":\"2\"}]}}}";
            using (OneShotServer server = new OneShotServer(200, answer))
            {
                suning_api_sdk.BizResponse.CustomSaleoffResponse.MylibarybatchQueryResponse response = new DefaultSuningClient(server.Url, "key1", "secret1").Execute(request);
                server.Dispose();
                Assert.Null(response.respError);
                Assert.Equal(3, response.respHead.pageTotal);
                Assert.Equal("01027204002", response.queryMylibarybatch[0].itemCode);
                JObject biz = (JObject)JObject.Parse(server.Body)["sn_request"]["sn_body"]["queryMylibarybatch"];
                Assert.Equal("B01", (string)biz["brandCode"]);
                Assert.Equal(2, (int)biz["pageNo"]);
                Assert.Null(biz["categoryCode"]);
                Assert.Equal("suning.saleoff.mylibarybatch.query", server.Headers["appMethod"]);
                string text = "secret1" + server.Headers["appMethod"] + server.Headers["appRequestTime"] + "key1" + "v1.2" + Convert.ToBase64String(Encoding.UTF8.GetBytes(server.Body));
                Assert.Equal(Hex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)), "x2"), server.Headers["signInfo"]);
            }
            suning_api_sdk.BizRequest.CustomSelfmarketRequest.OrderGetRequest get = new suning_api_sdk.BizRequest.CustomSelfmarketRequest.OrderGetRequest();
            get.orderCode = "O1";
            using (OneShotServer server = new OneShotServer(200, "{\"sn_responseContent\":{\"sn_body\":{\"orderGet\":{\"status\":\"20\",\"orderDetails\":[{\"productCode\":\"P1\",\"saleQty\":\"2.00\"}]}}}}"))
            {
                suning_api_sdk.BizResponse.CustomSelfmarketResponse.OrderGetResponse response = new DefaultSuningClient(server.Url, "key1", "secret1").Execute(get);
                Assert.Equal("20", response.status);
                Assert.Equal("2.00", response.orderDetails[0].saleQty);
            }
            using (OneShotServer server = new OneShotServer(200, "{\"sn_responseContent\":{\"sn_error\":{\"error_code\":\"biz.handler.data-get:no-result\",\"error_msg\":\"none\"}}}"))
            {
                suning_api_sdk.BizResponse.CustomSelfmarketResponse.OrderGetResponse response = new DefaultSuningClient(server.Url, "key1", "secret1").Execute(get);
                Assert.Equal("biz.handler.data-get:no-result", response.respError.error_code);
                Assert.Equal("none", response.respError.error_msg);
            }
        }

        [Fact]
        public void Vip_osp_call_sends_service_method_and_sign_and_throws_on_a_return_code()
        {
            Osp.Sdk.Context.InvocationContext context = Osp.Sdk.Context.Factory.GetInstance();
            context.SetAppKey("key1");
            context.SetAppSecret("secret1");
            context.SetAccessToken("token1");
            using (OneShotServer server = new OneShotServer(200, "{\"returnCode\":\"0\",\"result\":[{\"province_id\":\"110000\",\"province_name\":\"北京\"}]}"))
            {
                context.SetAppURL(server.Url);
                List<ProvinceWarehouse> result = new AddressServiceClient().getProvinceWarehouse(Is_Show_GAT.N);
                server.Dispose();
                Assert.Equal("北京", result[0].province_name);
                Assert.Equal("vipapis.address.AddressService", server.Query["service"]);
                Assert.Equal("getProvinceWarehouse", server.Query["method"]);
                Assert.Equal("N", (string)JObject.Parse(server.Body)["is_show_gat"]);
                StringBuilder text = new StringBuilder();
                foreach (string key in new SortedSet<string>(server.Query.AllKeys, StringComparer.Ordinal))
                {
                    if (key != "sign")
                    {
                        text.Append(key).Append(server.Query[key]);
                    }
                }
                text.Append(server.Body);
                Assert.Equal(Hex(new HMACMD5(Encoding.UTF8.GetBytes("secret1")).ComputeHash(Encoding.UTF8.GetBytes(text.ToString())), "X2"), server.Query["sign"]);
            }
            using (OneShotServer server = new OneShotServer(200, "{\"returnCode\":\"vipapis.oauth-invalidate-failure\",\"returnMessage\":\"bad token\"}"))
            {
                context.SetAppURL(server.Url);
                OspException e = Assert.Throws<OspException>(() => new AddressServiceClient().getProvinceWarehouse(Is_Show_GAT.N));
                Assert.Equal("vipapis.oauth-invalidate-failure", e.ReturnCode);
            }
        }

        [Fact]
        public void Lefeng_posts_the_form_or_the_files_and_returns_the_answer_text_also_on_an_http_error()
        {
            using (OneShotServer server = new OneShotServer(200, "{\"result\":\"ok\"}"))
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("method", "lefeng.item.get");
                param.Add("name", "外套 & 裙");
                string answer = WebUtils.DoPost(server.Url, param);
                server.Dispose();
                Assert.Equal("{\"result\":\"ok\"}", answer);
                Assert.Equal("外套 & 裙", HttpUtility.ParseQueryString(server.Body)["name"]);
            }
            string file = System.IO.Path.GetTempFileName();
            File.WriteAllText(file, "JPEGDATA");
            using (OneShotServer server = new OneShotServer(500, "access_token已经过期"))
            {
                Dictionary<string, FileItem> files = new Dictionary<string, FileItem>();
                files.Add("img_file_name", new FileItem(file));
                string answer = WebUtils.DoPost(server.Url, new Dictionary<string, string> { { "sku_id", "S1" } }, files);
                server.Dispose();
                Assert.Contains("已经过期", answer);
                Assert.StartsWith("multipart/form-data", server.Headers["Content-Type"]);
                Assert.Contains("name=\"img_file_name\"", server.Body);
                Assert.Contains("JPEGDATA", server.Body);
            }
            File.Delete(file);
        }

        [Fact]
        public void Ule_signature_is_hmac_md5_in_lower_hex()
        {
            // RFC 2104's test vector.
            Assert.Equal("750c783e6ab0b503eaa86e310a5db738", Hmacmd5.getUleSignature("what do ya want for nothing?", "Jefe"));
        }

        [Fact]
        public void Excel_cells_written_and_saved_are_read_back_after_opening_the_file()
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            Application excel = new Application();
            Workbook book = excel.Workbooks.Add(XlWBATemplate.xlWBATWorksheet);
            Worksheet sheet = (Worksheet)book.Worksheets[1];
            sheet.Cells.NumberFormatLocal = "@";
            sheet.Cells[1, 1] = "货号";
            sheet.Cells[1, 2] = "标题, \"新\"";
            sheet.Cells[2, 1] = "01027204002";
            sheet.Cells[2, 2] = 12.5m;
            Range header = sheet.Cells[1, 1] as Range;
            header.Font.Bold = true;
            sheet.SaveAs(path);
            book.Close(false);
            ((_Application)excel).Quit();

            Application again = new ApplicationClass();
            Worksheet read = (Worksheet)again.Application.Workbooks.Open(path).Worksheets.get_Item(1);
            Assert.Equal(2, read.UsedRange.Cells.Rows.Count);
            Assert.Equal(2, read.UsedRange.Cells.Columns.Count);
            Assert.Equal("标题, \"新\"", read.get_Range("B1").Text);
            Assert.Equal("12.5", read.Cells[2, 2].Value2);
            object[,] column = (object[,])read.Cells.Range["A1", "A2"].Value2;
            Assert.Equal("货号", column[1, 1]);
            Assert.Equal("01027204002", column[2, 1]);
            // Corners given as cells (as the code that merges cells gives them) make the same range.
            Assert.Equal(column, (object[,])read.get_Range(read.Cells[1, 1], read.Cells[2, 1]).Value2);
            again.Quit();
            File.Delete(path);
        }

        [Fact]
        public void Pdfbox_text_stripper_reads_the_text_of_a_pdf()
        {
            UglyToad.PdfPig.Writer.PdfDocumentBuilder builder = new UglyToad.PdfPig.Writer.PdfDocumentBuilder();
            UglyToad.PdfPig.Writer.PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(UglyToad.PdfPig.Fonts.Standard14Fonts.Standard14Font.Helvetica);
            builder.AddPage(UglyToad.PdfPig.Content.PageSize.A4).AddText("Invoice 4711", 12, new UglyToad.PdfPig.Core.PdfPoint(25, 700), font);
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(path, builder.Build());
            PDDocument document = PDDocument.load(path);
            string text = new PDFTextStripper().getText(document);
            File.Delete(path);
            Assert.Contains("Invoice 4711", text);
        }
    }
}
