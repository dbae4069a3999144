using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Text;
using Npgsql;

namespace Tiger.Common
{
    /// <summary>
    /// Helpers of the maker's Tiger.Common, written from their callers: the error mails, string cuts,
    /// folders and files, the appSettings, and the cache table that hands a DataTable to a procedure.
    /// </summary>
    public class SystemFunction
    {
        /// <summary>
        /// Sends an HTML mail through System.Net.Mail.SmtpClient, set up by app.config's
        /// system.net/mailSettings. to and cc hold addresses separated by ';' (or ','); the first
        /// address of from is the sender, an empty from leaves the sender of the mail settings.
        /// </summary>
        public static void SendMail(string from, string to, string cc, string subject, string body)
        {
            MailMessage mail = new MailMessage();
            string[] senders = Addresses(from);
            if (senders.Length > 0)
                mail.From = new MailAddress(senders[0]);
            foreach (string address in Addresses(to))
                mail.To.Add(address);
            foreach (string address in Addresses(cc))
                mail.CC.Add(address);
            mail.Subject = subject;
            mail.SubjectEncoding = Encoding.UTF8;
            mail.Body = body;
            mail.BodyEncoding = Encoding.UTF8;
            mail.IsBodyHtml = true;
            using (SmtpClient client = new SmtpClient())
            {
                // Mono's SmtpClient takes only the network part of the mail settings, so the delivery
                // method, the pickup folder and the sender are set from them here.
                SmtpSection settings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                if (settings != null)
                {
                    client.DeliveryMethod = settings.DeliveryMethod;
                    if (settings.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                    {
                        client.PickupDirectoryLocation = settings.SpecifiedPickupDirectory.PickupDirectoryLocation;
                        // A pickup folder has to be there before SmtpClient writes into it.
                        Directory.CreateDirectory(client.PickupDirectoryLocation);
                    }
                    if (mail.From == null && !string.IsNullOrEmpty(settings.From))
                        mail.From = new MailAddress(settings.From);
                }
                client.Send(mail);
            }
        }

        /// <summary>
        /// The same mail with a heading over the body.
        /// </summary>
        public static void SendMail(string from, string to, string cc, string subject, string title, string body)
        {
            SendMail(from, to, cc, subject, "<h3>" + title + "</h3>" + body);
        }

        private static string[] Addresses(string list)
        {
            return (list ?? "").Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The first length characters of the text (all of it when it is shorter).
        /// </summary>
        public static string Left(string text, int length)
        {
            if (text == null)
                return "";
            return text.Length <= length ? text : text.Substring(0, length);
        }

        /// <summary>
        /// The last length characters of the text (all of it when it is shorter).
        /// </summary>
        public static string Right(string text, int length)
        {
            if (text == null)
                return "";
            return text.Length <= length ? text : text.Substring(text.Length - length);
        }

        /// <summary>
        /// Makes the folder (and the folders above it) unless it is there.
        /// </summary>
        public static void CreateFolder(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        public static bool DiskFileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// The appSettings value of the key.
        /// </summary>
        public static string GetAppStringsConfigByID(string id)
        {
            return ConfigurationManager.AppSettings[id];
        }

        /// <summary>
        /// Writes the rows of the table into the database's cachetable under a new cache id and returns
        /// that id, for a procedure to read the rows back (see stubs/eshop-db/01-tsql.sql).
        /// </summary>
        public static int SaveCacheTable(DataTable table, string connectionString)
        {
            string[] names = new string[table.Columns.Count];
            for (int i = 0; i < names.Length; i++)
                names[i] = table.Columns[i].ColumnName;
            using (NpgsqlConnection conn = new NpgsqlConnection(connectionString))
            {
                conn.Open();
                using (NpgsqlTransaction tran = conn.BeginTransaction())
                {
                    int cacheID;
                    using (NpgsqlCommand cmd = new NpgsqlCommand("select nextval('cachetable_id')", conn, tran))
                        cacheID = Convert.ToInt32(cmd.ExecuteScalar());
                    int rowno = 0;
                    foreach (DataRow row in table.Rows)
                    {
                        string[] values = new string[names.Length];
                        for (int i = 0; i < names.Length; i++)
                            values[i] = row[i] == DBNull.Value ? null : row[i].ToString();
                        using (NpgsqlCommand cmd = new NpgsqlCommand("insert into cachetable (cacheid, rowno, data) values (@cacheid, @rowno, json_object(@names, @values)::jsonb)", conn, tran))
                        {
                            cmd.Parameters.AddWithValue("cacheid", cacheID);
                            cmd.Parameters.AddWithValue("rowno", ++rowno);
                            cmd.Parameters.AddWithValue("names", names);
                            cmd.Parameters.AddWithValue("values", values);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    tran.Commit();
                    return cacheID;
                }
            }
        }
    }
}
