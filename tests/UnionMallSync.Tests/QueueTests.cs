/*
 * Checks the um_execute queue through ExecuteBLL. Rows go straight into the table with a backdated
 * createtime. They are then read back by GetDtQueueByObject, or changed by AfterExecute and
 * LogProcess and read with plain SQL. Each test takes a fresh serviceobject name from NewID, so
 * rows left by other tests or other queues stay out of the results.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;
using UnionMallBll;
using UnionMallEntity;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    public class QueueTests
    {
        /// <summary>
        /// Backdates createtime by the given minutes so a test sets the queue order itself: a row
        /// made 5 minutes ago sorts before one made 1 minute ago. Site and object are fixed to
        /// Taobao and Product, and the new sequence is returned for the assertions.
        /// </summary>
        private static Guid Queue(string serviceObject, string method, string para, int minutes)
        {
            Guid seq = Guid.NewGuid();
            Exec("insert into um_execute (sequence, serviceobject, site, object, method, para, createtime) values (@s, @q, 'Taobao', 'Product', @m, @p, now() - make_interval(mins => @t))",
                "@s", seq, "@q", serviceObject, "@m", method, "@p", para, "@t", minutes);
            return seq;
        }

        [Fact]
        public void OpenRowsOfTheQueueComeBackOldestFirstAndClosedOnesNot()
        {
            string name = NewID("Q", 10);
            Guid newer = Queue(name, "SyncItem", "A01", 1);
            Guid older = Queue(name, "SyncStock", "", 5);
            Guid done = Queue(name, "SyncPrice", "", 9);
            Queue("Other" + name, "SyncItem", "", 1);
            // Closing the oldest row with status Y must drop it from the open queue, even though
            // it would otherwise come first.
            ExecuteBLL.Instance.AfterExecute(done, DateTime.Now, "Y");

            UMSyncDS.ExecuteDataTable table = ExecuteBLL.Instance.GetDtQueueByObject(name, -1);
            UMSyncDS.ExecuteRow[] rows = (UMSyncDS.ExecuteRow[])table.Select();

            // Only older and newer come back in that order: the closed row and the row under the
            // other name are filtered out.
            Assert.Equal(new[] { older, newer }, new[] { rows[0].Sequence, rows[1].Sequence });
            Assert.Equal("SyncItem", rows[1].Method);
            Assert.Equal("A01", rows[1].Para);
            // A row never processed has a null process count, not zero.
            Assert.True(rows[0].IsProcessCountNull());
            // With -1 both open rows come back, while 1 caps the result at a single row.
            Assert.Single(ExecuteBLL.Instance.GetDtQueueByObject(name, 1).Rows);
        }

        [Fact]
        public void AfterExecuteAndLogProcessAreStored()
        {
            Guid seq = Queue(NewID("Q", 10), "SyncItem", "", 1);
            DateTime at = new DateTime(2026, 12, 1, 8, 30, 0);

            ExecuteBLL.Instance.LogProcess(seq, "开始处理：TaobaoProduct.SyncItem()", "");
            ExecuteBLL.Instance.AfterExecute(seq, at, "F");

            DataRow row = DBClient.GetDBData("select status, executetime, processcount from um_execute where sequence = @s", new[] { new SqlParameter("@s", seq) }, UMTools.tiger13eshopconn).Tables[0].Rows[0];
            Assert.Equal("F", row["status"]);
            Assert.Equal(at, row["executetime"]);
            // After one LogProcess and one AfterExecute on a fresh row, processcount reads 1.
            Assert.Equal(1, row["processcount"]);
            DataTable log = DBClient.GetDBData("select message from um_executelog where sequence = @s", new[] { new SqlParameter("@s", seq) }, UMTools.tiger13eshopconn).Tables[0];
            Assert.Equal("开始处理：TaobaoProduct.SyncItem()", log.Rows[0]["message"]);
        }
    }
}
