/*
 * Runs the Tiger.Common helpers (DBClient, SystemFunction, HtmlConvertImg) against the database
 * named by the tiger13eshopconn connection string, the mail pickup folder and a temporary HTML
 * file. Each database test creates a function or table under a fresh NewID name, drives DBClient
 * with T-SQL-style text, asserts on the returned DataSet or scalar, and drops the object in
 * finally so reruns never meet a leftover name. The mail test lists the pickup folder before
 * sending so it can pick out the new file. Decoded undoes the MIME encodings before matching text.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using System.Text;
using System.Text.RegularExpressions;
using Tiger.Common;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    // Tiger.Common against the PostgreSQL stand-in (stubs/eshop-db/start) and the mail pickup folder.
    public class TigerCommonTests
    {
        /// <summary>
        /// Read once from the configuration file; every test passes it explicitly to each DBClient
        /// call.
        /// </summary>
        private static readonly string Conn = ConfigurationManager.ConnectionStrings["tiger13eshopconn"].ConnectionString;

        [Fact]
        public void ProcedureCallWithQuotedArgumentsReturnsTheRowsOfTheStandInFunction()
        {
            string proc = NewID("tc_proc_");
            // The function gives two rows a call: the arguments as given, then the style with "-2"
            // appended and qty doubled.
            DBClient.NonQuery("create function " + proc + "(site varchar, style varchar, qty varchar) returns table(site varchar, style varchar, qty int)"
                + " language sql as $$ select site, style, qty::int union all select site, style || '-2', qty::int * 2 $$", Conn);
            try
            {
                // The given T-SQL form: exec, a dbo. name, an N'' string, a doubled quote and a bare number.
                DataTable dt = DBClient.GetDBData("exec dbo." + proc + " N'天猫','AB''C', 3", Conn).Tables[0];

                // One row for each branch of the union all.
                Assert.Equal(2, dt.Rows.Count);
                // The N'' prefix must be dropped with the non-ASCII text arriving unchanged.
                Assert.Equal("天猫", dt.Rows[0]["site"]);
                // The doubled quote inside 'AB''C' has to reach the function as one quote.
                Assert.Equal("AB'C", dt.Rows[0]["style"]);
                // The bare 3 casts to 3 in the first row, so the second row holds 3 * 2 = 6.
                Assert.Equal(6, dt.Rows[1]["qty"]);
            }
            finally
            {
                DBClient.NonQuery("drop function " + proc, Conn);
            }
        }

        [Fact]
        public void ProcedureOfSeveralResultSetsFillsOneTablePerCursor()
        {
            string proc = NewID("tc_sets_");
            DBClient.NonQuery("create function " + proc + "(style varchar) returns setof refcursor language plpgsql as $$"
                + " declare a refcursor; b refcursor; begin"
                + " open a for select style as sku; return next a;"
                + " open b for select n from generate_series(1, 3) n; return next b; end $$", Conn);
            try
            {
                // Called by bare name with no exec, as some callers pass it. Each refcursor the
                // function returns has to become its own table.
                DataSet ds = DBClient.GetDBData(proc + " 'S1'", Conn);

                Assert.Equal(2, ds.Tables.Count);
                Assert.Equal("S1", ds.Tables[0].Rows[0]["sku"]);
                Assert.Equal(3, ds.Tables[1].Rows.Count);
                // The second result set gets the name Table1, the same name a SqlDataAdapter fill
                // gives a second table.
                Assert.Equal("Table1", ds.Tables[1].TableName);
            }
            finally
            {
                DBClient.NonQuery("drop function " + proc, Conn);
            }
        }

        [Fact]
        public void GivenTsqlStatementsRunOnTheStandIn()
        {
            string table = NewID("tc_tab_");
            DBClient.NonQuery("create table " + table + " (k varchar(20), v varchar(50), d varchar(10))", Conn);
            try
            {
                // if not exists ... insert: the second run adds nothing.
                string insert = "if not exists (select * from " + table + " where k = 'A' + '1') insert " + table + "(k,v,d) values('A'+'1',N'值',CONVERT(VARCHAR, DATEADD(DAY,-1,GETDATE()),111))";
                DBClient.NonQuery(insert, Conn);
                // Running the same text again tests the if not exists guard, which now sees the
                // row with k = A1.
                DBClient.NonQuery(insert, Conn);
                // Covers key=k alias syntax, the dbo. prefix, the (NOLOCK) hint and LEN.
                DataTable dt = DBClient.GetDBData("SELECT key=k, val=v, LEN(d) n, d FROM dbo." + table + "(NOLOCK) WHERE k='A1'", Conn).Tables[0];

                Assert.Equal(1, dt.Rows.Count);
                Assert.Equal("值", dt.Rows[0]["val"]);
                // DATEADD(DAY,-1,...) with style 111 gives yesterday in yyyy/MM/dd.
                Assert.Equal(DateTime.Today.AddDays(-1).ToString("yyyy/MM/dd"), dt.Rows[0]["d"]);
                // yyyy/MM/dd is 4+1+2+1+2 = 10 characters long.
                Assert.Equal(10, dt.Rows[0]["n"]);

                // delete without FROM, as T-SQL allows.
                DBClient.NonQuery("delete " + table + " where k='A1'", Conn);
                // The parameterised overload also returns null once no row matches.
                Assert.Null(DBClient.GetScalar("select v from " + table + " where k = @k", new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@k", "A1") }, Conn));
            }
            finally
            {
                DBClient.NonQuery("drop table " + table, Conn);
            }
        }

        [Fact]
        public void GetScalarOnNoRowsGivesNull()
        {
            // The callers' GetScalar(..).ToString() then throws, which their catch blocks turn into "".
            Assert.Null(DBClient.GetScalar("select 1 where false", Conn));
        }

        [Fact]
        public void ProcedureValuesAndCacheTableReachTheDatabase()
        {
            string proc = NewID("tc_ins_");
            string table = NewID("tc_log_");
            DBClient.NonQuery("create table " + table + " (mall varchar, file varchar)", Conn);
            DBClient.NonQuery("create function " + proc + "(mall varchar, file varchar) returns void language sql as $$ insert into " + table + " values (mall, file) $$", Conn);
            try
            {
                // A null slot goes over as a null argument.
                DBClient.ExecuteNonQuery(proc, Conn, new object[] { "AMAZON", null });
                // Here a row exists but its file column is null, so the scalar is DBNull rather
                // than the null that a missing row gives.
                Assert.Equal(DBNull.Value, DBClient.GetScalar("select file from " + table + " where mall = 'AMAZON'", Conn));

                DataTable rows = new DataTable();
                rows.Columns.Add("skun");
                rows.Columns.Add("qty");
                rows.Rows.Add("010069000010199", "2");
                rows.Rows.Add("010069000010200", "-1");
                // The returned id is the cacheid under which the query below finds the rows: one
                // row each, with its columns in a JSON data column and its order in rowno.
                int cacheID = SystemFunction.SaveCacheTable(rows, Conn);
                DataTable back = DBClient.GetDBData("select data->>'skun' skun, (data->>'qty')::int qty from cachetable where cacheid = " + cacheID + " order by rowno", Conn).Tables[0];

                Assert.Equal(new[] { "010069000010199", "010069000010200" }, back.Rows.Cast<DataRow>().Select(r => (string)r["skun"]));
                // The string "-1" comes back as the integer -1 after the cast, with the sign kept.
                Assert.Equal(-1, back.Rows[1]["qty"]);
            }
            finally
            {
                DBClient.NonQuery("drop function " + proc + "; drop table " + table, Conn);
            }
        }

        [Fact]
        public void MailLandsInThePickupFolderWithSubjectAndBody()
        {
            // The pickup folder set under system.net/mailSettings/smtp.
            string folder = ((SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp")).SpecifiedPickupDirectory.PickupDirectoryLocation;
            string subject = NewID("拉单错误 ");
            // The folder may not exist before the first mail, so an empty list stands in then.
            string[] before = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];

            // Recipients separated by semicolons. The body is HTML with non-ASCII text.
            SystemFunction.SendMail("ops@example.com", "a@example.com;b@example.com", "", subject, "出错码:<b>010069</b></br>");

            // Single fails if no new mail, or more than one, carries the subject.
            string mail = Directory.GetFiles(folder).Except(before).Select(File.ReadAllText).Single(m => Decoded(m).Contains(subject));
            string text = Decoded(mail);
            Assert.Contains("出错码:<b>010069</b>", text);
            // The raw file is searched, so the recipient after the semicolon has to be kept too.
            Assert.Contains("b@example.com", mail);
        }

        [Fact]
        public void HtmlPageBecomesAPictureOfTheThumbnailWidthAsHighAsItsContent()
        {
            string file = Path.Combine(Path.GetTempPath(), NewID("tc_html_") + ".html");
            string row = "<tr><td>S</td><td>80</td></tr>";
            // The first page is written as UTF-16 and the second as UTF-8, so both encodings get
            // read.
            File.WriteAllText(file, "<p>尺码表</p><table>" + row + "</table>", Encoding.Unicode);
            System.Drawing.Bitmap shortPage = new HtmlConvertImg(file, 645, 0, 620, 0).GetBitmap();
            File.WriteAllText(file, "<p>尺码表</p><table>" + string.Concat(Enumerable.Repeat(row, 20)) + "</table>", Encoding.UTF8);
            System.Drawing.Bitmap longPage = new HtmlConvertImg(file, 645, 0, 620, 0).GetBitmap();
            File.Delete(file);

            // The picture takes the width given as the fourth argument, 620, whatever the page
            // holds.
            Assert.Equal(620, longPage.Width);
            // 20 table rows against 1 must give more than three times the height.
            Assert.True(longPage.Height > shortPage.Height * 3);
        }

        // The mail file with its encoded words (=?utf-8?B|Q?..?=) and base64 body lines decoded.
        private static string Decoded(string mail)
        {
            // Encoded words: B is base64; Q turns underscores into spaces and =XX into the byte
            // XX, and takes any other character as its own byte, so "a_=41" gives "a A".
            string text = Regex.Replace(mail, @"=\?utf-8\?([BQ])\?([^?]*)\?=", m => Encoding.UTF8.GetString(m.Groups[1].Value.ToUpper() == "B"
                ? Convert.FromBase64String(m.Groups[2].Value)
                : Regex.Matches(m.Groups[2].Value.Replace('_', ' '), @"=([0-9A-F]{2})|.").Cast<Match>().Select(c => c.Groups[1].Success ? Convert.ToByte(c.Groups[1].Value, 16) : (byte)c.Value[0]).ToArray()), RegexOptions.IgnoreCase);
            // Each run of lines made only of 16 or more base64 characters is joined and decoded as
            // one UTF-8 block.
            return Regex.Replace(text, @"(?m)^([A-Za-z0-9+/=]{16,}\r?\n)+", m => Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(m.Value, @"\s", ""))));
        }
    }
}
