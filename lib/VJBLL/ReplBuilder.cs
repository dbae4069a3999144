using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using Tiger.Common;

namespace VJBLL
{
    /// <summary>
    /// Replenishment of the Amazon vendor shop through EDI files (the maker's VJBLL.ReplBuilder),
    /// written from its callers: a purchase order file is read into the ERP (esamzp, esamzd), then
    /// answered with a purchase order acknowledgement (POA) and, when goods go out, a shipping
    /// confirmation (ASN). The answers are XML files written to the OUT folder beside the EDI
    /// folders (NEW, COMFIRM, SENGDGOODS, OK), from where the EDI link sends them.
    /// A purchase order file names its number in PurchaseOrderNumber and has an Item per line with
    /// SKU, Quantity and Price (other names that vendors' files use are read too).
    /// </summary>
    public class ReplBuilder
    {
        private static readonly ReplBuilder instance = new ReplBuilder();

        public static ReplBuilder Instance
        {
            get { return instance; }
        }

        private static string Text(XmlNode node, params string[] names)
        {
            foreach (string name in names)
            {
                XmlNode n = node.SelectSingleNode(".//*[local-name()='" + name + "']");
                if (n != null && n.InnerText.Trim() != string.Empty)
                    return n.InnerText.Trim();
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the purchase order file into the ERP for the shop and returns its number (a file
        /// read before is read again over the old lines).
        /// </summary>
        public string AmzReplImport_EDI(string shop, string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            string po = Text(doc.DocumentElement, "PurchaseOrderNumber", "PONumber", "OrderNumber");
            if (po == string.Empty)
                throw new InvalidDataException("no purchase order number in " + file);
            DBClient.NonQuery("delete from esamzd where adpono = @po; delete from esamzp where appono = @po", new SqlParameter[] { new SqlParameter("@po", po) }, DBClient.DefaultConnection);
            DBClient.NonQuery("insert into esamzp(appono, apshop, apfile, apstat, apcdat) values(@po, @shop, @file, 'N', now())",
                new SqlParameter[] { new SqlParameter("@po", po), new SqlParameter("@shop", shop), new SqlParameter("@file", Path.GetFileName(file)) }, DBClient.DefaultConnection);
            int line = 0;
            foreach (XmlNode item in doc.SelectNodes("//*[local-name()='Item' or local-name()='LineItem']"))
            {
                line++;
                string qty = Text(item, "Quantity", "OrderedQuantity");
                string price = Text(item, "Price", "UnitPrice", "NetCost");
                DBClient.NonQuery("insert into esamzd(adpono, adline, adskun, adquty, adpric, adaqty) values(@po, @line, @sku, @qty, @price, 0)",
                    new SqlParameter[] { new SqlParameter("@po", po), new SqlParameter("@line", line), new SqlParameter("@sku", Text(item, "SKU", "VendorSKU", "Sku")),
                        new SqlParameter("@qty", qty == string.Empty ? 0 : int.Parse(qty)), new SqlParameter("@price", price == string.Empty ? 0m : decimal.Parse(price, System.Globalization.CultureInfo.InvariantCulture)) }, DBClient.DefaultConnection);
            }
            return po;
        }

        private static DataTable Lines(string po)
        {
            return DBClient.GetDBData("select adline, adskun, adquty, adaqty from esamzd where adpono = @po order by adline", new SqlParameter[] { new SqlParameter("@po", po) }, DBClient.DefaultConnection).Tables[0];
        }

        private static string OutFolder(string path)
        {
            string dir = Path.GetDirectoryName(path);
            foreach (string step in new string[] { "COMFIRM", "SENGDGOODS", "NEW" })
                dir = dir.Replace(step, "OUT");
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static void WriteAnswer(string file, string root, string po, DataTable lines, string qtyColumn)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement top = doc.CreateElement(root);
            doc.AppendChild(top);
            top.AppendChild(doc.CreateElement("PurchaseOrderNumber")).InnerText = po;
            top.AppendChild(doc.CreateElement("Date")).InnerText = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            foreach (DataRow r in lines.Rows)
            {
                XmlElement item = doc.CreateElement("Item");
                item.AppendChild(doc.CreateElement("SKU")).InnerText = r["adskun"].ToString();
                item.AppendChild(doc.CreateElement("Quantity")).InnerText = r[qtyColumn].ToString();
                top.AppendChild(item);
            }
            doc.Save(file);
        }

        /// <summary>
        /// Answers the purchase order: a line is accepted with its quantity when the sku is an ERP
        /// sku (esskun), else rejected (0). Writes POA_{po}.xml and returns "2" when nothing was
        /// accepted (nothing to ship), else "1". A failure is put in the message ("错误...").
        /// </summary>
        public string AmzComfirmPO_EDI(string shop, string path, string po, ref string message)
        {
            DataTable lines = Lines(po);
            if (lines.Rows.Count == 0)
            {
                message = "错误:采购单" + po + "不存在";
                return string.Empty;
            }
            DBClient.NonQuery("update esamzd set adaqty = case when exists(select 1 from esskun where skskun = adskun) then adquty else 0 end where adpono = @po",
                new SqlParameter[] { new SqlParameter("@po", po) }, DBClient.DefaultConnection);
            lines = Lines(po);
            int accepted = 0;
            foreach (DataRow r in lines.Rows)
                accepted += Convert.ToInt32(r["adaqty"]);
            WriteAnswer(Path.Combine(OutFolder(path), "POA_" + po + ".xml"), "PurchaseOrderAcknowledgement", po, lines, "adaqty");
            DBClient.NonQuery("update esamzp set apstat = @stat where appono = @po", new SqlParameter[] { new SqlParameter("@stat", accepted == 0 ? "R" : "C"), new SqlParameter("@po", po) }, DBClient.DefaultConnection);
            return accepted == 0 ? "2" : "1";
        }

        /// <summary>
        /// Confirms the shipping of the accepted lines of the purchase order: writes ASN_{po}.xml.
        /// A failure is put in the message ("错误...").
        /// </summary>
        public void AmzSendComfirmPO_EDI(string shop, string path, string po, ref string message)
        {
            DataTable lines = Lines(po);
            if (lines.Rows.Count == 0)
            {
                message = "错误:采购单" + po + "不存在";
                return;
            }
            WriteAnswer(Path.Combine(OutFolder(path), "ASN_" + po + ".xml"), "AdvanceShipNotice", po, lines, "adaqty");
            DBClient.NonQuery("update esamzp set apstat = 'S' where appono = @po", new SqlParameter[] { new SqlParameter("@po", po) }, DBClient.DefaultConnection);
        }
    }
}
