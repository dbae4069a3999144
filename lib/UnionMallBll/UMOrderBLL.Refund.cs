using System;
using System.Data;

namespace UnionMallBll
{
    /// <summary>
    /// Refunds, returns and exchanges of mall orders.
    /// </summary>
    public partial class UMOrderBLL
    {
        /// <summary>
        /// Records a refund that the buyer asked for on a mall trade.
        /// </summary>
        public void SaveRefundOrder(string site, string tradeID, string remark)
        {
            Exec("insert into um_refundorder (site, tradeid, logtype, remark) values (@site, @tradeid, 'R', @remark)",
                P("@site", site), P("@tradeid", tradeID), P("@remark", remark));
        }

        /// <summary>
        /// Logs a step of a refund (the seller agreed, the goods are on their way back).
        /// </summary>
        public void SaveRefundOrderLog(string site, string tradeID, string refundID, string remark)
        {
            Exec("insert into um_refundorder (site, tradeid, refundid, logtype, remark) values (@site, @tradeid, @refundid, 'L', @remark)",
                P("@site", site), P("@tradeid", tradeID), P("@refundid", refundID), P("@remark", remark));
        }

        /// <summary>
        /// Records a refund read from a JD mall: its deal code, type and the values the mall gives.
        /// </summary>
        public void RefundToData(string site, string dealCode, int type, string value1, string skun, string value2, string value3, string value4)
        {
            Exec("insert into um_refunddata (site, dealcode, type, value1, skun, value2, value3, value4) values (@site, @deal, @type, @v1, @skun, @v2, @v3, @v4)",
                P("@site", site), P("@deal", dealCode), P("@type", type), P("@v1", value1), P("@skun", skun), P("@v2", value2), P("@v3", value3), P("@v4", value4));
        }

        /// <summary>
        /// Saves a PDD after-sales request; returns "1" when it is new (staff are to be told), "0" when
        /// it was saved before (its status is brought up to date).
        /// </summary>
        public string SaveRefundOrderByPDD(string id, string orderSn, decimal orderAmount, DateTime confirmTime, string status, string type,
            string goodsID, DateTime createdTime, DateTime updatedTime, string reason, string skuID, string outerID, decimal refundAmount,
            string trackingNumber, string receiverName, string receiverPhone)
        {
            string remark = "orderamount:" + orderAmount + "|confirmtime:" + confirmTime.ToString("yyyy-MM-dd HH:mm:ss") + "|outerid:" + outerID
                + "|trackingnumber:" + trackingNumber + "|receiver:" + receiverName + " " + receiverPhone;
            return SaveAfterSale("PDD", id, orderSn, refundAmount, status, type, goodsID, skuID, reason, remark, createdTime, updatedTime);
        }

        /// <summary>
        /// Saves a Suning after-sales request; returns "1" when it is new, "0" when it was saved before.
        /// </summary>
        public string SaveRefundOrderBySuNing(string cmmdtyCode, string customerName, string supplierCmmdtyCode, decimal refundFee, string status,
            string workOrderNum, DateTime applyTime, DateTime omsCreateTime, string custMobPhone, string cmmdtyName, decimal price,
            string omsOrderItemNo, string saleQty, DateTime modifyTime, string returnReason, string dealStatus, string returnDesc)
        {
            string remark = "customer:" + customerName + " " + custMobPhone + "|cmmdty:" + cmmdtyName + "|price:" + price + "|qty:" + saleQty
                + "|omscreatetime:" + omsCreateTime.ToString("yyyy-MM-dd HH:mm:ss") + "|dealstatus:" + dealStatus + "|desc:" + returnDesc;
            return SaveAfterSale("SUNING", workOrderNum, omsOrderItemNo, refundFee, status, dealStatus, cmmdtyCode, supplierCmmdtyCode, returnReason, remark, applyTime, modifyTime);
        }

        private string SaveAfterSale(string site, string afterID, string orderID, decimal amount, string status, string type, string goodsID,
            string skuID, string reason, string remark, DateTime applyTime, DateTime modifyTime)
        {
            return Text("insert into um_aftersale (site, afterid, orderid, amount, status, type, goodsid, skuid, reason, remark, applytime, modifytime)"
                + " values (@site, @afterid, @orderid, @amount, @status, @type, @goodsid, @skuid, @reason, @remark, @applytime, @modifytime)"
                + " on conflict (site, afterid) do update set status = excluded.status, amount = excluded.amount, modifytime = excluded.modifytime"
                + " returning case when xmax = 0 then '1' else '0' end",
                P("@site", site), P("@afterid", afterID), P("@orderid", orderID), P("@amount", amount), P("@status", status), P("@type", type),
                P("@goodsid", goodsID), P("@skuid", skuID), P("@reason", reason), P("@remark", remark), P("@applytime", applyTime), P("@modifytime", modifyTime));
        }

        /// <summary>
        /// "Y" when a return order was already made for the ERP order of the mall order.
        /// </summary>
        public string CheckIsGetRefund(string mallOrderID)
        {
            return Text("select 'Y' from um_returnorder r join esordi i on i.oitxnt = r.rhordr and i.oiprop = 'CREFE' where i.oivalu = @id limit 1", P("@id", mallOrderID));
        }

        /// <summary>
        /// Makes the return order of a shipped ERP order, once. Table 0 has status: 1 made (tables 1 to 3
        /// follow: the order, its lines with typedesc and amnt, and the return's rhtxnt), 0 the order was
        /// cancelled or refused (its return order is made too, for the refund of a cancel), 2 not shipped
        /// yet, 3 no such order, 4 returned before (nothing to refund).
        /// </summary>
        public DataSet LAZADA_GetReturnOrderDetail(string orderID, string stockNO, string country)
        {
            string status = GetOrderStatus(orderID).ToUpper();
            string result;
            if (status.Length == 0)
                result = "3";
            else if (status == "I")
                result = "0";
            else if (status != "Y")
                result = "2";
            else if (Text("select 'Y' from um_returnorder where rhordr = @id", P("@id", orderID)) == "Y")
                result = "4";
            else
                result = "1";
            DataSet ds = new DataSet();
            DataTable head = new DataTable("Table");
            head.Columns.Add("status", typeof(string));
            head.Rows.Add(result);
            ds.Tables.Add(head);
            if (result != "1" && result != "0")
                return ds;
            string returnID = "R" + orderID;
            Exec("insert into um_returnorder (rhtxnt, rhordr, rhstock, rhcntry) values (@rhtxnt, @id, @stock, @country) on conflict (rhtxnt) do nothing",
                P("@rhtxnt", returnID), P("@id", orderID), P("@stock", stockNO), P("@country", country));
            DataTable order = Table("select ohtxnt, ohstat, ohfrom, ohcust, ohtamt from esordh where ohtxnt = @id", P("@id", orderID));
            DataTable lines = Table("select odskun, odquty, odamnt as amnt, coalesce(odgtyp, odtype) as odgtyp,"
                + " case when odtype = 'G' then '礼品' else '购买商品' end as typedesc from esordd where odtxnt = @id and odtype <> 'R' order by odline", P("@id", orderID));
            DataTable ret = Table("select rhtxnt, rhordr from um_returnorder where rhtxnt = @rhtxnt", P("@rhtxnt", returnID));
            foreach (DataTable dt in new DataTable[] { order, lines, ret })
            {
                DataTable copy = dt.Copy();
                copy.TableName = "Table" + ds.Tables.Count;
                ds.Tables.Add(copy);
            }
            return ds;
        }

        /// <summary>
        /// The ERP order that a Taobao exchange belongs to: the shop's order made for the trade (the
        /// exchange's Alipay number); empty when none.
        /// </summary>
        public string GetTaobaoExchangeParentOrder(string cfrom, string tradeID)
        {
            return Text("select coalesce((select eshopid from um_tradeid where site = @cfrom and tradeid = @tid and status in ('Y','D')),"
                + " (select a.oitxnt from esordi a where a.oiprop = 'CREFE' and a.oivalu = @tid"
                + " and exists(select 1 from esordi c where c.oitxnt = a.oitxnt and c.oiprop = 'CFROM' and c.oivalu = @cfrom) order by a.oicdat desc limit 1))",
                P("@tid", tradeID), P("@cfrom", cfrom));
        }

        /// <summary>
        /// Whether the Taobao exchange was saved before under this status.
        /// </summary>
        public bool IsExistTaobaoExhangeOrderDetail(string status, long disputeID)
        {
            return Text("select 'Y' from um_tbexchange where rdstat = @status and rddptn = @id limit 1", P("@status", status), P("@id", disputeID.ToString())) == "Y";
        }

        /// <summary>
        /// Saves a Taobao exchange under its dispute id and status.
        /// </summary>
        public void SaveTaobaoExchangeOrder(string tbbill, string tigerSku, long num, double price, DateTime created, DateTime modified, DateTime timeOut,
            string tid, string oid, string refundID, string exchangeSku, string status, string broughSku, string mallExchangeSku, string buyerLogisticNo,
            string exchangeLogNo, string cfrom)
        {
            Exec("insert into um_tbexchange (rddptn, rdstat, tbbill, tigersku, num, price, created, modified, timeout, tid, oid, exchangesku, broughsku, mallexsku, buyerlogno, exlogno, cfrom)"
                + " values (@rddptn, @rdstat, @tbbill, @tigersku, @num, @price, @created, @modified, @timeout, @tid, @oid, @exsku, @brough, @mallex, @buyerlog, @exlog, @cfrom)",
                P("@rddptn", refundID), P("@rdstat", status), P("@tbbill", tbbill), P("@tigersku", tigerSku), P("@num", num), P("@price", (decimal)price),
                P("@created", created), P("@modified", modified), P("@timeout", timeOut), P("@tid", tid), P("@oid", oid), P("@exsku", exchangeSku),
                P("@brough", broughSku), P("@mallex", mallExchangeSku), P("@buyerlog", buyerLogisticNo), P("@exlog", exchangeLogNo), P("@cfrom", cfrom));
        }

        /// <summary>
        /// Sets the status of a Taobao exchange once the seller sent the goods.
        /// </summary>
        public void UpdateExchangeReturngoodsState(long bizOrderID, long disputeID, DateTime modified, string status)
        {
            Exec("update um_tbexchange set rdstat = @status, modified = @modified where rddptn = @id and oid = @oid",
                P("@status", status), P("@modified", modified), P("@id", disputeID.ToString()), P("@oid", bizOrderID.ToString()));
        }

        /// <summary>
        /// The Taobao exchanges of an ERP order (rddptn, rdstat, ...), for the confirm of the shipping.
        /// </summary>
        public DataTable GetTbReturnConfirmOrdersDetail(string orderID)
        {
            return Table("select rddptn, rdstat, tid, oid, tigersku, exchangesku, num, cfrom from um_tbexchange where tbbill = @id order by created", P("@id", orderID));
        }
    }
}
