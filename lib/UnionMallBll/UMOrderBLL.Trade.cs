using System;
using System.Collections.Generic;
using System.Data;

namespace UnionMallBll
{
    /// <summary>
    /// The link of mall trades to ERP orders: trade ids, sub order codes, the Qimen push rows and
    /// the statuses that malls report.
    /// </summary>
    public partial class UMOrderBLL
    {
        /// <summary>
        /// Records that a mall trade became the ERP order (status Y with step 1 for a paid trade, D with
        /// step 2 for one waiting for payment); a trade saved again keeps one row with the new values.
        /// </summary>
        public void SaveTradeIDToEshopID(string site, string tradeID, string eshopID, string status, int step)
        {
            Exec("insert into um_tradeid (site, tradeid, eshopid, status, step) values (@site, @tradeid, @eshopid, @status, @step)"
                + " on conflict (site, tradeid) do update set eshopid = excluded.eshopid, status = excluded.status, step = excluded.step, modifytime = now()",
                P("@site", site), P("@tradeid", tradeID), P("@eshopid", eshopID), P("@status", status), P("@step", step));
        }

        /// <summary>
        /// Records that a mall trade failed to become an ERP order (status F), keeping the ERP order id
        /// that it may already have.
        /// </summary>
        public void SaveTradeIDFail(string site, string tradeID)
        {
            Exec("insert into um_tradeid (site, tradeid, status) values (@site, @tradeid, 'F')"
                + " on conflict (site, tradeid) do update set status = 'F', modifytime = now()",
                P("@site", site), P("@tradeid", tradeID));
        }

        /// <summary>
        /// The mall's trades to fetch again: those that failed (F) and those still waiting for payment
        /// (D); sort 1 takes the newest first, any other the oldest first.
        /// </summary>
        public List<string> GetTradeList(string site, int sort)
        {
            DataTable dt = Table("select tradeid from um_tradeid where site = @site and status in ('F','D') order by "
                + (sort == 1 ? "modifytime desc" : "modifytime"), P("@site", site));
            List<string> list = new List<string>();
            foreach (DataRow row in dt.Rows)
                list.Add(row["tradeid"].ToString());
            return list;
        }

        /// <summary>
        /// True while the mall order (or its sub order code) is not saved yet, i.e. it was not downloaded.
        /// </summary>
        public bool CheckOrderSubCodeDownload(string site, string code)
        {
            return Text("select 'Y' from um_suborder where site = @site and (dealcode = @code or subcode = @code) limit 1", P("@site", site), P("@code", code)) != "Y";
        }

        /// <summary>
        /// Saves one sub order code (an item line's own order code) of a mall order under its ERP order.
        /// </summary>
        public void SubOrderCode(string eshopID, string dealCode, string subCode, string skun, string site)
        {
            Exec("insert into um_suborder (eshopid, dealcode, subcode, skun, site) values (@eshopid, @deal, @subcode, @skun, @site)",
                P("@eshopid", eshopID), P("@deal", dealCode), P("@subcode", subCode), P("@skun", skun), P("@site", site));
        }

        /// <summary>
        /// The distinct sub order codes saved for the ERP order, as subcode, in the order they were saved.
        /// </summary>
        public DataTable GetSubOrderCode(string eshopID)
        {
            return Table("select trim(subcode) as subcode from um_suborder where eshopid = @id group by trim(subcode) order by min(createtime)", P("@id", eshopID));
        }

        /// <summary>
        /// The open Qimen push rows of a channel (id, tid), at most top of them, oldest first; minutes
        /// of -1 takes all, else only those pushed in the last minutes; a tid filter when not empty.
        /// </summary>
        public DataSet QimenGenProcessOrders(int channelID, int minutes, string tid, int top)
        {
            string sql = "select id, tid from qimen_processorder where channelid = @channel and status = 'N'"
                + (minutes >= 0 ? " and createtime >= now() - make_interval(mins => @minutes)" : "")
                + (string.IsNullOrEmpty(tid) ? "" : " and tid = @tid")
                + " order by createtime limit @top";
            return Tiger.Common.DBClient.GetDBData(sql, new System.Data.SqlClient.SqlParameter[] { P("@channel", channelID), P("@minutes", minutes), P("@tid", tid), P("@top", top) }, UMTools.tiger13eshopconn);
        }

        /// <summary>
        /// Closes a Qimen push row with its status and the outcome text.
        /// </summary>
        public void QimenSaveProcessSatatus(Guid id, string status, string processStatus, string remark, int channelID)
        {
            Exec("update qimen_processorder set status = @status, processstat = @pstat, remark = @remark, processtime = now() where id = @id and channelid = @channel",
                P("@id", id), P("@status", status), P("@pstat", processStatus), P("@remark", remark), P("@channel", channelID));
        }

        /// <summary>
        /// Records a status that the mall reports for its order.
        /// </summary>
        public void SaveMallOrderStatus(string eshopID, string site, string mallOrderID, string status, string statusTime, string remark)
        {
            Exec("insert into um_mallorderstatus (eshopid, site, mallorderid, status, statustime, remark) values (@eshopid, @site, @mallid, @status, @time, @remark)",
                P("@eshopid", eshopID), P("@site", site), P("@mallid", mallOrderID), P("@status", status), P("@time", statusTime), P("@remark", remark));
        }

        /// <summary>
        /// Records the ERP order made for a JD exchange of an old mall order.
        /// </summary>
        public void JDExchange_Log(string rtnID, string dealCode, string eshopID, string oldID)
        {
            Exec("insert into um_jdexchangelog (rtnid, dealcode, eshopid, oldid) values (@rtnid, @deal, @eshopid, @oldid)",
                P("@rtnid", rtnID), P("@deal", dealCode), P("@eshopid", eshopID), P("@oldid", oldID));
        }

        /// <summary>
        /// Keeps an answer of the Shopee API.
        /// </summary>
        public void LogShopeeJsonError(string json, string type)
        {
            Exec("insert into um_shopeejsonlog (json, type) values (@json, @type)", P("@json", json), P("@type", type));
        }
    }
}
