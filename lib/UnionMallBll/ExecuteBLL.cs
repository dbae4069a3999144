using System;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;
using UnionMallEntity;

namespace UnionMallBll
{
    /// <summary>
    /// The sync queue (the maker's UnionMallBll), written from Process: it reads the rows queued
    /// under a queue name, closes each row with its outcome and keeps the process log.
    /// </summary>
    public class ExecuteBLL
    {
        private static readonly ExecuteBLL instance = new ExecuteBLL();

        public static ExecuteBLL Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The open rows queued under the name, oldest first; top limits their number, -1 takes all.
        /// </summary>
        public UMSyncDS.ExecuteDataTable GetDtQueueByObject(string serviceObject, int top)
        {
            string sql = "select sequence, site, object, method, para, processcount from um_execute"
                + " where serviceobject = @serviceobject and coalesce(status, 'N') = 'N' order by createtime, sequence"
                + (top >= 0 ? " limit @top" : "");
            SqlParameter[] paras = new SqlParameter[] { new SqlParameter("@serviceobject", serviceObject), new SqlParameter("@top", top) };
            DataTable dt = DBClient.GetDBData(sql, paras, UMTools.tiger13eshopconn).Tables[0];
            UMSyncDS.ExecuteDataTable table = new UMSyncDS().Execute;
            foreach (DataRow r in dt.Rows)
            {
                UMSyncDS.ExecuteRow row = table.NewExecuteRow();
                row.Sequence = (Guid)r["sequence"];
                row.Site = r["site"].ToString();
                row.Object = r["object"].ToString();
                row.Method = r["method"].ToString();
                row.Para = r["para"].ToString();
                if (r["processcount"] != DBNull.Value)
                    row.ProcessCount = Convert.ToInt32(r["processcount"]);
                table.AddExecuteRow(row);
            }
            return table;
        }

        /// <summary>
        /// Closes a row with its status (Y done, F failed) and the time it ended.
        /// </summary>
        public void AfterExecute(Guid sequence, DateTime executeTime, string status)
        {
            DBClient.NonQuery("update um_execute set status = @status, executetime = @executetime, processcount = coalesce(processcount, 0) + 1 where sequence = @sequence",
                new SqlParameter[] { new SqlParameter("@status", status), new SqlParameter("@executetime", executeTime), new SqlParameter("@sequence", sequence) },
                UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// Writes one progress line of a row to the process log.
        /// </summary>
        public void LogProcess(Guid sequence, string message, string status)
        {
            DBClient.NonQuery("insert into um_executelog (sequence, message, status) values (@sequence, @message, @status)",
                new SqlParameter[] { new SqlParameter("@sequence", sequence), new SqlParameter("@message", (object)message ?? DBNull.Value), new SqlParameter("@status", (object)status ?? DBNull.Value) },
                UMTools.tiger13eshopconn);
        }
    }
}
