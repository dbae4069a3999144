using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using QimenCloud.Api;
using QimenCloud.Api.scene2usrc429eg.Request;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;
using Top.Schema.Factory;
using Top.Schema.Fields;
using Top.Schema.Values;
using Xunit;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// The stand-in of Taobao's SDK: what the client sends (against a one-request server on
    /// 127.0.0.1), how it reads answers, and the schema XML read and written back.
    /// </summary>
    public class TopSdkTests
    {
        private const string AppKey = "12345678";
        private const string Secret = "s3cr3t";

        /// <summary>
        /// Answers one request with the given JSON and keeps the request's content type and body.
        /// </summary>
        private sealed class OneRequestServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly Task task;

            public OneRequestServer(string answer)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/router/rest";
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                task = Task.Run(() =>
                {
                    HttpListenerContext ctx = listener.GetContext();
                    ContentType = ctx.Request.ContentType;
                    using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    {
                        Body = r.ReadToEnd();
                    }
                    byte[] data = Encoding.UTF8.GetBytes(answer);
                    ctx.Response.KeepAlive = false;
                    ctx.Response.ContentType = "application/json;charset=utf-8";
                    ctx.Response.OutputStream.Write(data, 0, data.Length);
                    ctx.Response.Close();
                });
            }

            public string Url { get; private set; }
            public string ContentType { get; private set; }
            public string Body { get; private set; }

            public NameValueCollection Form
            {
                get { return HttpUtility.ParseQueryString(Body); }
            }

            /// <summary>
            /// Waits until the request has been answered.
            /// </summary>
            public void Done()
            {
                task.Wait(5000);
            }

            public void Dispose()
            {
                Done();
                listener.Close();
            }
        }

        /// <summary>
        /// Taobao's md5 signature worked out here: secret + sorted name/value pairs + secret.
        /// </summary>
        private static string ExpectedSign(NameValueCollection form)
        {
            StringBuilder s = new StringBuilder(Secret);
            foreach (string key in form.AllKeys.Where(k => k != "sign").OrderBy(k => k, StringComparer.Ordinal))
            {
                s.Append(key).Append(form[key]);
            }
            s.Append(Secret);
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(s.ToString()));
            return string.Concat(hash.Select(b => b.ToString("X2")));
        }

        [Fact]
        public void ExecutePostsSignedParametersAndReadsTheAnswer()
        {
            string answer = "{\"item_seller_get_response\":{\"item\":{\"num_iid\":520,\"title\":\"Dress\",\"outer_id\":\"A-1\","
                + "\"skus\":{\"sku\":[{\"sku_id\":7,\"quantity\":3,\"outer_id\":\"A-1-S\"}]}}}}";
            ItemSellerGetResponse rsp;
            using (OneRequestServer server = new OneRequestServer(answer))
            {
                ITopClient client = new DefaultTopClient(server.Url, AppKey, Secret);
                ItemSellerGetRequest req = new ItemSellerGetRequest();
                req.Fields = "num_iid,title,outer_id,sku";
                req.NumIid = 520;
                rsp = client.Execute(req, "session-1");
                server.Done();

                Assert.StartsWith("application/x-www-form-urlencoded", server.ContentType);
                NameValueCollection form = server.Form;
                Assert.Equal("taobao.item.seller.get", form["method"]);
                Assert.Equal(AppKey, form["app_key"]);
                Assert.Equal("session-1", form["session"]);
                Assert.Equal("json", form["format"]);
                Assert.Equal("2.0", form["v"]);
                Assert.Equal("md5", form["sign_method"]);
                Assert.Equal("num_iid,title,outer_id,sku", form["fields"]);
                Assert.Equal("520", form["num_iid"]);
                Assert.NotNull(form["timestamp"]);
                Assert.Equal(ExpectedSign(form), form["sign"]);
            }
            Assert.False(rsp.IsError);
            Assert.Equal(answer, rsp.Body);
            Assert.Equal(520L, rsp.Item.NumIid);
            Assert.Equal("A-1", rsp.Item.OuterId);
            Assert.Equal(7L, rsp.Item.Skus.Single().SkuId);
            Assert.Equal(3L, rsp.Item.Skus.Single().Quantity);
        }

        [Fact]
        public void FileParameterIsSentMultipartOutsideTheSignature()
        {
            string path = Path.Combine(Path.GetTempPath(), "topsdk-" + Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes("JPEGDATA"));
            try
            {
                using (OneRequestServer server = new OneRequestServer("{\"picture_upload_response\":{\"picture\":{\"picture_id\":9,\"picture_path\":\"http://img/x.jpg\"}}}"))
                {
                    PictureUploadRequest req = new PictureUploadRequest();
                    req.PictureCategoryId = 3;
                    req.ImageInputTitle = "x.jpg";
                    req.Img = new FileItem(new FileInfo(path));
                    PictureUploadResponse rsp = new DefaultTopClient(server.Url, AppKey, Secret).Execute(req, "s");
                    server.Done();

                    Assert.StartsWith("multipart/form-data", server.ContentType);
                    Assert.Contains("name=\"img\"; filename=\"" + Path.GetFileName(path) + "\"", server.Body);
                    Assert.Contains("JPEGDATA", server.Body);
                    Assert.Contains("name=\"method\"\r\nContent-Type: text/plain\r\n\r\ntaobao.picture.upload\r\n", server.Body);
                    Assert.Equal("http://img/x.jpg", rsp.Picture.PicturePath);
                    Assert.Equal(9L, rsp.Picture.PictureId);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ErrorAnswerFillsTheErrorFields()
        {
            string answer = "{\"error_response\":{\"code\":27,\"msg\":\"Invalid session\",\"sub_code\":\"invalid-sessionkey\",\"sub_msg\":\"SessionKey expired\"}}";
            using (OneRequestServer server = new OneRequestServer(answer))
            {
                LogisticsOfflineSendRequest req = new LogisticsOfflineSendRequest();
                req.Tid = 1001;
                req.CompanyCode = "YTO";
                req.OutSid = "YT123";
                LogisticsOfflineSendResponse rsp = new DefaultTopClient(server.Url, AppKey, Secret).Execute(req, "old");

                Assert.True(rsp.IsError);
                Assert.Equal("27", rsp.ErrCode);
                Assert.Equal("Invalid session", rsp.ErrMsg);
                Assert.Equal("invalid-sessionkey", rsp.SubErrCode);
                Assert.Equal("SessionKey expired", rsp.SubErrMsg);
                Assert.Equal(answer, rsp.Body);
            }
        }

        [Fact]
        public void QimenRequestCarriesTargetAppKeyAndKeepsTheAnswer()
        {
            string answer = "{\"response\":{\"flag\":\"failure\",\"code\":\"E01\",\"message\":\"no such trade\",\"resultData\":{\"IsError\":true}}}";
            using (OneRequestServer server = new OneRequestServer(answer))
            {
                SelbevoQimenSaveprocessorderRequest req = new SelbevoQimenSaveprocessorderRequest();
                req.Tid = 42;
                req.Eid = "E9";
                req.Nick = "shop";
                req.SetTargetAppKey("target-1");
                var rsp = new DefaultQimenCloudClient(server.Url, AppKey, Secret).Execute(req);
                server.Done();

                NameValueCollection form = server.Form;
                Assert.Equal("selbevo.qimen.saveprocessorder", form["method"]);
                Assert.Equal("target-1", form["target_app_key"]);
                Assert.Equal("42", form["tid"]);
                Assert.Equal(ExpectedSign(form), form["sign"]);
                Assert.Equal(answer, rsp.Body);
                Assert.Equal("E01", rsp.ErrorCode);
                Assert.Equal("no such trade", rsp.ErrorMessage);
            }
        }

        [Fact]
        public void SchemaXmlIsReadIntoFieldsAndWrittenBackWithValues()
        {
            string rule = "<itemRule>"
                + "<field id=\"title\" name=\"Title\" type=\"input\"><rules><rule name=\"requiredRule\" value=\"true\"/></rules>"
                + "<default-value>Old title</default-value></field>"
                + "<field id=\"prop_20000\" name=\"Brand\" type=\"singleCheck\"><options><option displayName=\"Acme\" value=\"11\"/>"
                + "<option displayName=\"Other\" value=\"12\"/></options></field>"
                + "<field id=\"prop_122216347\" name=\"Season\" type=\"multiCheck\"><options><option displayName=\"Spring\" value=\"1\"/></options>"
                + "<default-values><default-value>1</default-value></default-values></field>"
                + "<field id=\"sku\" name=\"SKU\" type=\"multiComplex\"><fields><field id=\"sku_price\" type=\"input\"/>"
                + "<field id=\"sku_outerId\" type=\"input\"/></fields></field>"
                + "<field id=\"description\" name=\"Desc\" type=\"complex\"><fields><field id=\"desc_text\" type=\"input\"/></fields>"
                + "<default-complex-values><field id=\"desc_text\" type=\"input\"><value>kept</value></field></default-complex-values></field>"
                + "</itemRule>";

            IDictionary<string, Field> map = SchemaReader.ReadXmlForMap(rule);
            List<Field> fields = map.Values.ToList();

            Assert.Equal(new[] { "title", "prop_20000", "prop_122216347", "sku", "description" }, SchemaReader.ReadXmlForList(rule).Select(f => f.Id));
            InputField title = (InputField)map["title"];
            Assert.Equal("requiredRule", title.GetRules().Single().Name);
            Assert.Equal("Old title", title.GetDefaultValue());
            SingleCheckField brand = (SingleCheckField)map["prop_20000"];
            Assert.Equal("Other", brand.GetOptions()[1].GetDisplayName());
            MultiCheckField season = (MultiCheckField)map["prop_122216347"];
            Assert.Equal(new[] { "1" }, season.GetDefaultValues());
            MultiComplexField sku = (MultiComplexField)map["sku"];
            Assert.Equal(2, sku.GetFieldList().Count);
            ComplexField desc = (ComplexField)map["description"];

            title.Value = "New title";
            brand.SetValue(brand.GetOptions()[0].Value);
            season.SetValues(season.GetDefaultValuesDO());
            ComplexValue line = new ComplexValue();
            line.SetInputFieldValue("sku_price", "99.00");
            line.SetInputFieldValue("sku_outerId", "A-1-S");
            sku.AddComplexValue(line);
            desc.SetComplexValue(desc.GetDefaultComplexValue());

            string xml = SchemaWriter.WriteParamXmlString(fields);

            Assert.Equal("<itemParam>"
                + "<field id=\"title\" type=\"input\" name=\"Title\"><value>New title</value></field>"
                + "<field id=\"prop_20000\" type=\"singleCheck\" name=\"Brand\"><value>11</value></field>"
                + "<field id=\"prop_122216347\" type=\"multiCheck\" name=\"Season\"><values><value>1</value></values></field>"
                + "<field id=\"sku\" type=\"multiComplex\" name=\"SKU\"><complex-values>"
                + "<field id=\"sku_price\" type=\"input\"><value>99.00</value></field>"
                + "<field id=\"sku_outerId\" type=\"input\"><value>A-1-S</value></field></complex-values></field>"
                + "<field id=\"description\" type=\"complex\" name=\"Desc\"><complex-values>"
                + "<field id=\"desc_text\" type=\"input\"><value>kept</value></field></complex-values></field>"
                + "</itemParam>", xml);
        }
    }
}
