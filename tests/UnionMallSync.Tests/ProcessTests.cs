using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Tiger.Common;
using UnionMallBll;
using UnionMallSync.YahooMall;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    public class ProcessTests
    {
        // app.config sets ServiceObject to "Order": Exec runs the queue "Order" on the calling thread.
        private static Guid Queue(string method, string para, int yearsAgo)
        {
            Guid seq = Guid.NewGuid();
            Exec("insert into um_execute (sequence, serviceobject, site, object, method, para, createtime) values (@s, 'Order', 'YahooMall', 'Product', @m, @p, now() - make_interval(years => @y))",
                "@s", seq, "@m", method, "@p", para, "@y", yearsAgo);
            return seq;
        }

        private static object Status(Guid seq)
        {
            return Rows("select status from um_execute where sequence = @s", "@s", seq).Rows[0]["status"];
        }

        // The row's process log as "message|status" lines.
        private static List<string> Logged(Guid seq)
        {
            DataTable log = Rows("select message, status from um_executelog where sequence = @s order by id", "@s", seq);
            return log.Rows.Cast<DataRow>().Select(r => r["message"] + "|" + r["status"]).ToList();
        }

        [Fact]
        public void ExecClosesTheQueueRowsWithYOrFAndAStopFlagCancelsTheRun()
        {
            // The oldest open rows of the queue: a stock job of a style not listed on the mall (it runs
            // on the database alone) and a method that the handler lacks.
            string style = NewCode("Y");
            Guid job = Queue("UpdateOnhand", style, 200);
            Guid missing = Queue("NoSuchMethod", "", 199);
            // An overloaded method with no parameter: its overload without parameters runs (Yahoo's throws NotSupportedException).
            Guid overloaded = Queue("UpdateOnhand", "", 198);

            try
            {
                // A stop flag set before the run: the cancel is logged against the first row, no row is handled.
                new Process { StopFlag = true }.Exec();
                Assert.Equal(new[] { "用户取消操作|F" }, Logged(job));
                Assert.Empty(Logged(missing));
                Assert.Equal(new object[] { DBNull.Value, DBNull.Value }, new[] { Status(job), Status(missing) });

                // As Program runs it: the job's row is closed "Y" with its progress, the other "F" with the error.
                new Process().Exec();
                Assert.Equal("Y", Status(job));
                Assert.Contains("开始处理：YahooMallProduct.UpdateOnhand(" + style + ")|", Logged(job));
                Assert.Contains(YahooMallSetting.UNION_MALL_NAME + ":" + style + "更新库存结束|Y", Logged(job));
                Assert.Equal("F", Status(missing));
                Assert.Contains(Logged(missing), l => l.StartsWith("Error Message:") && l.EndsWith("|F"));
                Assert.Equal("F", Status(overloaded));
                Assert.Contains(Logged(overloaded), l => l.StartsWith("Error Message:") && l.Contains(new NotSupportedException().Message));
            }
            finally
            {
                DBClient.NonQuery("delete from um_execute where sequence in (@a, @b, @c)", new[] { new SqlParameter("@a", job), new SqlParameter("@b", missing), new SqlParameter("@c", overloaded) }, UMTools.tiger13eshopconn);
            }
        }
    }
}
