using System;
using System.Data;

namespace UnionMallBll
{
    /// <summary>
    /// Stock and sales lists that malls send, stock held for a mall's window, the picking lists of
    /// malls' restock orders and cash on delivery.
    /// </summary>
    public partial class UMOrderBLL
    {
        /// <summary>
        /// Deletes the mall's stock list, before a new one is saved.
        /// </summary>
        public void DelMallInvy(string site)
        {
            Exec("delete from um_mallinvy where site = @site", P("@site", site));
        }

        /// <summary>
        /// Saves the stock of one sku of the mall's stock list.
        /// </summary>
        public void SaveMallInvy(string site, string skun, int qty)
        {
            Exec("insert into um_mallinvy (site, skun, qty) values (@site, @skun, @qty)", P("@site", site), P("@skun", skun), P("@qty", qty));
        }

        /// <summary>
        /// Saves one line of the VJIA stock list: its total, the stock figures it gives, the barcode and
        /// whether it comes from VIP.
        /// </summary>
        public void SaveMallInvyVJ(string site, string skun, int qty, int qty2, int qty3, int qty4, int qty5, int qty6, int qty7, string barcode, string flag)
        {
            Exec("insert into um_mallinvy (site, skun, qty, qty2, qty3, qty4, qty5, qty6, qty7, barcode, flag) values (@site, @skun, @qty, @qty2, @qty3, @qty4, @qty5, @qty6, @qty7, @barcode, @flag)",
                P("@site", site), P("@skun", skun), P("@qty", qty), P("@qty2", qty2), P("@qty3", qty3), P("@qty4", qty4), P("@qty5", qty5), P("@qty6", qty6), P("@qty7", qty7),
                P("@barcode", barcode), P("@flag", flag));
        }

        /// <summary>
        /// Saves one line of the VELRETRA sales list.
        /// </summary>
        public void SaveMallSaleVELRETRA(DateTime saleDate, string dealNo, string skun, string sizeName, int qty, decimal price, string value1,
            decimal amount, string value2, string flag, string value3)
        {
            Exec("insert into um_mallsale (site, saledate, dealno, skun, sizename, qty, price, value1, amount, value2, flag, value3)"
                + " values ('VELRETRA', @date, @deal, @skun, @size, @qty, @price, @v1, @amount, @v2, @flag, @v3)",
                P("@date", saleDate), P("@deal", dealNo), P("@skun", skun), P("@size", sizeName), P("@qty", qty), P("@price", price), P("@v1", value1),
                P("@amount", amount), P("@v2", value2), P("@flag", flag), P("@v3", value3));
        }

        /// <summary>
        /// Saves one line of the VJIA sales list: sold and returned quantity and amount of a sku.
        /// </summary>
        public void SaveSalVJ(string site, DateTime saleDate, string skun, int qty, decimal amount, int qty2, decimal amount2)
        {
            Exec("insert into um_mallsale (site, saledate, skun, qty, amount, qty2, amount2) values (@site, @date, @skun, @qty, @amount, @qty2, @amount2)",
                P("@site", site), P("@date", saleDate), P("@skun", skun), P("@qty", qty), P("@amount", amount), P("@qty2", qty2), P("@amount2", amount2));
        }

        /// <summary>
        /// Holds the stock of a sku that the mall has not ordered yet, under the time of the list.
        /// </summary>
        public void SaveHoldBySiteTime(string site, string siteTime, string skun, int qty)
        {
            Exec("insert into um_holdsitetime (site, sitetime, skun, qty) values (@site, @time, @skun, @qty)", P("@site", site), P("@time", siteTime), P("@skun", skun), P("@qty", qty));
        }

        /// <summary>
        /// Drops the mall's holds of earlier lists, so that only the list of this time holds stock.
        /// </summary>
        public void RemoveHoldBySiteTime(string site, string siteTime)
        {
            Exec("delete from um_holdsitetime where site = @site and sitetime <> @time", P("@site", site), P("@time", siteTime));
        }

        /// <summary>
        /// Whether a picking list was already made for the shop's restock order.
        /// </summary>
        public bool CheckStockOrder(string shop, string orderID)
        {
            return Text("select 'Y' from um_paking where kpshop = @shop and kpordr = @order limit 1", P("@shop", shop), P("@order", orderID)) == "Y";
        }

        /// <summary>
        /// The restock order that the shop's picking list was made for; empty when unknown.
        /// </summary>
        public string GetPaking(string shop, string pakingID)
        {
            return Text("select kpordr from um_paking where kpshop = @shop and kptxnt = @id", P("@shop", shop), P("@id", pakingID));
        }

        /// <summary>
        /// The lines of a picking list: kdskun, kdaqty.
        /// </summary>
        public DataTable GetPakingDetail(string pakingID)
        {
            return Table("select kdskun, kdaqty from um_pakingdetail where kdtxnt = @id order by kdskun", P("@id", pakingID));
        }

        /// <summary>
        /// The cash on delivery recorded for the online order and purchase order numbers (COD, ...).
        /// </summary>
        public DataTable GetRalvatra100COD(string dealCode, string poNumber)
        {
            return Table("select onlineorderid, shipno, ponumber, company, cod, remark from um_codreference where onlineorderid = @deal and ponumber = @po",
                P("@deal", dealCode), P("@po", poNumber));
        }
    }
}
