using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Newtonsoft.Json.Linq;
using Xunit;
using TopDomain = Top.Api.Domain;
using TopResponse = Top.Api.Response;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    /// <summary>
    /// What a job did in one run: its queue row's status and process log, the requests that the mall
    /// stand-in received and the mails written meanwhile.
    /// </summary>
    internal sealed class JobRun
    {
        internal object Status;
        // "message|status" lines, in order.
        internal List<string> Log;
        // One JSON object a request: host, path, query, method (the API method name), soapaction, verb, contenttype, body.
        internal List<JObject> Calls;
        // "subject\nbody" of each mail, decoded.
        internal List<string> Mails;

        // The calls of one API method (or SOAPAction's last part).
        internal List<JObject> CallsTo(string method)
        {
            return Calls.Where(c => (string)c["method"] == method).ToList();
        }
    }

    /// <summary>
    /// Runs a job as the program does and gives the mall stand-in (stubs/mall-host) its answers:
    /// a queue row under ServiceObject "Order" run by new Process().Exec(), as Program runs it.
    /// </summary>
    internal static class TestRun
    {
        // The mall stand-in's folder (stubs/mall-host/server.py).
        internal const string MallHost = "/var/lib/mall-host";
        // The mail pickup folder (app.config mailSettings).
        internal const string MailFolder = "/tmp/unionmallsync-mail";

        /// <summary>
        /// Queues one row (site, object, method, para) and runs the queue "Order" through Process.
        /// </summary>
        internal static JobRun Run(string site, string obj, string method, string para = "")
        {
            Guid seq = Guid.NewGuid();
            Exec("insert into um_execute (sequence, serviceobject, site, object, method, para, createtime) values (@s, 'Order', @site, @object, @method, @para, now())",
                "@s", seq, "@site", site, "@object", obj, "@method", method, "@para", para);
            // The calls log keeps one run's calls: some calls carry megabytes.
            string calls = Path.Combine(MallHost, "calls.log");
            if (File.Exists(calls))
                File.WriteAllText(calls, "");
            Directory.CreateDirectory(MailFolder);
            HashSet<string> mailsBefore = new HashSet<string>(Directory.GetFiles(MailFolder));

            try
            {
                new Process().Exec();
            }
            finally
            {
                // The answers were given for this run alone.
                string answers = Path.Combine(MallHost, "answers");
                if (Directory.Exists(answers))
                    Directory.Delete(answers, true);
            }

            JobRun run = new JobRun();
            run.Status = Rows("select status from um_execute where sequence = @s", "@s", seq).Rows[0]["status"];
            run.Log = Rows("select message, status from um_executelog where sequence = @s order by id", "@s", seq)
                .Rows.Cast<DataRow>().Select(r => r["message"] + "|" + r["status"]).ToList();
            run.Calls = Calls();
            run.Mails = Directory.GetFiles(MailFolder).Where(m => !mailsBefore.Contains(m))
                .OrderBy(m => File.GetLastWriteTimeUtc(m)).Select(m => Mail(File.ReadAllText(m))).ToList();
            return run;
        }

        // The requests in the mall stand-in's calls log, in order.
        internal static List<JObject> Calls()
        {
            List<JObject> calls = new List<JObject>();
            string log = Path.Combine(MallHost, "calls.log");
            if (File.Exists(log))
            {
                using (FileStream f = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    string line;
                    StreamReader reader = new StreamReader(f, Encoding.UTF8);
                    while ((line = reader.ReadLine()) != null)
                        if (line.Trim().Length > 0)
                            calls.Add(JObject.Parse(line));
                }
            }
            return calls;
        }

        /// <summary>
        /// The mall stand-in's answer to host + path + API method ("_": the request names none); several
        /// bodies are served in turn, the last one again after that.
        /// </summary>
        internal static void Answer(string host, string path, string method, params string[] bodies)
        {
            string folder = Path.Combine(new[] { MallHost, "answers", host.ToLower() }.Concat(path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
            Directory.CreateDirectory(folder);
            foreach (string old in Directory.GetFiles(folder).Where(f => Path.GetFileName(f) == method || Regex.IsMatch(Path.GetFileName(f), "^" + Regex.Escape(method) + @"\.\d+$")))
                File.Delete(old);
            if (bodies.Length == 1)
                File.WriteAllText(Path.Combine(folder, method), bodies[0], new UTF8Encoding(false));
            else
                for (int i = 0; i < bodies.Length; i++)
                    File.WriteAllText(Path.Combine(folder, method + "." + (i + 1)), bodies[i], new UTF8Encoding(false));
        }

        /// <summary>
        /// A SOAP 1.1 envelope around the body's XML, as the services of the service references answer.
        /// </summary>
        internal static string Soap(string body)
        {
            return "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + body + "</s:Body></s:Envelope>";
        }

        /// <summary>
        /// The SyncService's answers to an operation (service reference tmallsync): each result as the
        /// service's data contract serializer writes it.
        /// </summary>
        internal static void Sync(string operation, params object[] results)
        {
            Answer("127.0.0.1", "/UnionMallSync/tmallsync/SyncService.svc", operation, results.Select(r =>
            {
                StringBuilder xml = new StringBuilder();
                using (XmlWriter w = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    new DataContractSerializer(r.GetType(), operation + "Result", "http://tempuri.org/").WriteObject(w, r);
                return Soap("<" + operation + "Response xmlns=\"http://tempuri.org/\">" + xml + "</" + operation + "Response>");
            }).ToArray());
        }

        /// <summary>
        /// A SyncService answer whose result is the data contract's XML as given.
        /// </summary>
        internal static string SyncResult(string operation, string result)
        {
            return Soap("<" + operation + "Response xmlns=\"http://tempuri.org/\"><" + operation + "Result xmlns:a=\"http://schemas.datacontract.org/2004/07/TMallSyncService\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">"
                + result + "</" + operation + "Result></" + operation + "Response>");
        }

        private static readonly Random Rnd = new Random();

        /// <summary>
        /// A new Taobao item id (num_iid).
        /// </summary>
        internal static long NewIid()
        {
            lock (Rnd)
                return Rnd.Next(100000000, 999999999) * 100L + Rnd.Next(100);
        }

        /// <summary>
        /// The SyncService's items on sale: the item alone (then an empty page), none in the warehouse, and its SKUs.
        /// </summary>
        internal static void Listed(TopDomain.Item item, params TopDomain.Sku[] skus)
        {
            Sync("ItemsOnsaleGetExecute2", new TopResponse.ItemsOnsaleGetResponse { Items = new List<TopDomain.Item> { item } }, new TopResponse.ItemsOnsaleGetResponse { Items = new List<TopDomain.Item>() });
            Sync("ItemsInventoryGetExecute2", new TopResponse.ItemsInventoryGetResponse { Items = new List<TopDomain.Item>() });
            Sync("ItemSkusGetExecute2", new TopResponse.ItemSkusGetResponse { Skus = skus.ToList() });
        }

        /// <summary>
        /// The bodies of the run's requests of an API method, one a line.
        /// </summary>
        internal static string Body(JobRun run, string method)
        {
            return string.Join("\n", run.CallsTo(method).Select(c => c["body"].ToString()));
        }

        /// <summary>
        /// The values of a form field in the run's requests of an API method, one a request.
        /// </summary>
        internal static string[] FormValues(JobRun run, string method, string name)
        {
            return run.CallsTo(method).Select(c => System.Web.HttpUtility.ParseQueryString(c["body"].ToString())[name]).ToArray();
        }

        /// <summary>
        /// The JSON parameters (360buy_param_json) of the run's i-th request of a JD API method.
        /// </summary>
        internal static string Param(JobRun run, string method, int i = 0)
        {
            return System.Web.HttpUtility.ParseQueryString((string)run.CallsTo(method)[i]["query"])["360buy_param_json"];
        }

        /// <summary>
        /// The machine's time as the malls write it.
        /// </summary>
        internal static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// The values of an element (whatever its prefix) in the run's requests of an operation, XML text decoded.
        /// </summary>
        internal static string[] Sent(JobRun run, string operation, string element)
        {
            return run.CallsTo(operation).SelectMany(c => Regex.Matches(c["body"].ToString(), "<(?:\\w+:)?" + element + ">([^<]*)<").Cast<Match>())
                .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
        }

        /// <summary>
        /// Small JPEG photos of a style on a photo share as MONO_IOMAP maps it (\\host\share is /host/share):
        /// the folder share\style with the named files, each a picture of its own; returns the folder.
        /// </summary>
        internal static string Photos(string share, string style, params string[] names)
        {
            string folder = Directory.CreateDirectory(share.Replace('\\', '/').TrimStart('/').Insert(0, "/") + "/" + style).FullName;
            for (int i = 0; i < names.Length; i++)
                using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(40, 40))
                {
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b))
                        g.Clear(System.Drawing.Color.FromArgb(40 * i % 256, 90, 160));
                    b.Save(Path.Combine(folder, names[i]), System.Drawing.Imaging.ImageFormat.Jpeg);
                }
            return folder;
        }

        /// <summary>
        /// The row closed "Y" (else the process log tells why).
        /// </summary>
        internal static void Ok(JobRun run)
        {
            Assert.True("Y".Equals(run.Status), string.Join("\n", run.Log));
        }

        // A pickup-folder mail as "subject\nbody", its encoded words and base64 body decoded.
        private static string Mail(string eml)
        {
            int split = eml.IndexOf("\r\n\r\n") >= 0 ? eml.IndexOf("\r\n\r\n") : eml.IndexOf("\n\n");
            string head = eml.Substring(0, split), body = eml.Substring(split).Trim();
            string subject = Regex.Match(head, @"^Subject: (.*(?:\r?\n[ \t].*)*)", RegexOptions.Multiline).Groups[1].Value;
            subject = Regex.Replace(subject, @"\r?\n[ \t]", "");
            subject = Regex.Replace(subject, @"=\?utf-8\?([BQ])\?(.*?)\?=\s*", m => m.Groups[1].Value.ToUpper() == "B"
                ? Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[2].Value))
                : Encoding.UTF8.GetString(Regex.Matches(m.Groups[2].Value.Replace('_', ' '), "=([0-9A-F]{2})|.").Cast<Match>()
                    .Select(c => c.Groups[1].Success ? Convert.ToByte(c.Groups[1].Value, 16) : (byte)c.Value[0]).ToArray()), RegexOptions.IgnoreCase);
            if (Regex.IsMatch(head, @"Content-Transfer-Encoding: base64", RegexOptions.IgnoreCase))
                body = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(body, @"\s", "")));
            return subject + "\n" + body;
        }

        /// <summary>
        /// An answer that sends the client on to the url (status 302, stubs/mall-host/server.py).
        /// </summary>
        internal static string Redirect(string url)
        {
            return "HTTP 302\nLocation: " + url + "\n\n";
        }

        /// <summary>
        /// The file names of the files posted (multipart parts) in the run's requests of an API method, in order.
        /// </summary>
        internal static string[] Files(JobRun run, string method)
        {
            return run.CallsTo(method).SelectMany(c => Regex.Matches(c["body"].ToString(), "filename=\"([^\"]*)\"").Cast<Match>())
                .Select(m => m.Groups[1].Value).ToArray();
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int rename(string from, string to);

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int unlink(string path);

        /// <summary>
        /// Runs a job in a working folder of its own that holds pictures under the whole Windows names given (\\host\share\...):
        /// System.Drawing's path calls (Image.FromFile) hand the name to libgdiplus, which MONO_IOMAP doesn't map, and it
        /// opens it there. Each is a copy of the share's file as MONO_IOMAP maps it (see Photos), or a small JPEG where the
        /// job makes that file itself (named through libc: System.IO would map the name).
        /// </summary>
        internal static JobRun RunDrawing(Func<JobRun> run, params string[] windowsNames)
        {
            string cwd = Environment.CurrentDirectory, work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unionmallsync-drawing")).FullName;
            foreach (string name in windowsNames)
            {
                string mapped = "/" + name.Replace('\\', '/').TrimStart('/'), copy = Path.Combine(work, "copy.jpg");
                if (File.Exists(mapped))
                    File.Copy(mapped, copy, true);
                else
                    Photos(work, "", "copy.jpg");
                rename(copy, work + "/" + name);
            }
            Environment.CurrentDirectory = work;
            try
            {
                return run();
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                foreach (string name in windowsNames)
                    unlink(work + "/" + name);
            }
        }

        // Runs a product job of a Taobao-family shop (MIBERA, TALRIBEX, TBUL) for a style (default colour 01) with colour 01's
        // views 1 to 4 on the photo share, the main picture made of view 1 also where Image.FromFile reads it (RunDrawing).
        internal static JobRun RunWithColourPhotos(string site, string method, string style, string para)
        {
            string share = @"\\photoserver.example\productphoto";
            Photos(share, style, "01_1_2_1_1000_1000.jpg", "01_1_2_2_1000_1000.jpg", "01_1_2_3_1000_1000.jpg", "01_1_2_4_1000_1000.jpg");
            return RunDrawing(() => Run(site, "Product", method, para), share + @"\" + style + @"\01_1_2_1_0800_0800_B2C.jpg");
        }

        // The item's five pictures, each uploaded once through the SyncService: the main one (view 1), views 2, 3 and 4
        // (3 and 4: two views, as the share lists them) and view 1 again.
        internal static void SyncPhotosUploaded(JobRun run)
        {
            string[] sent = Sent(run, "ItemImgUploadExecute2", "FileName");
            Assert.Equal(new[] { "01_1_2_1_0800_0800_B2C.jpg", "01_1_2_2_0800_0800.jpg", "01_1_2_1_0800_0800.jpg" }, new[] { sent[0], sent[1], sent[4] });
            Assert.Equal(2, sent.Skip(2).Take(2).Distinct().Count(f => Regex.IsMatch(f, @"^01_1_2_[1-4]_1000_1000\.jpg$")));
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Sent(run, "ItemImgUploadExecute2", "position"));
        }
    }
}
