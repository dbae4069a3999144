/*
 * Shared helpers for the sync program. It holds connection strings read from configuration, path
 * templates for product photos on a file share, and thin wrappers that build quoted
 * stored-procedure calls. It also has Excel, CSV and PDF readers, mail senders, DES text encoding,
 * and an image canvas that crops, pads, resizes and sharpens pictures. Most wrappers pass values
 * through SqlValue into a command string, send it to DBClient with one of the static connection
 * strings, and read the first table, row or cell. GetPhotoPath and GetPhotoPathByLazada walk a
 * fixed order of candidate files and hand each hit to DownLoadImage for compression; the Lazada
 * variant also tracks a caller-owned list of paths already chosen. Edit drives the canvas:
 * CutAndResize uses CalculateSize with Cut or Fill, then Resize, and KiSharpen with genShareVal
 * runs before SaveImage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Tiger.Common;
using System.IO;
using System.Configuration;
using DownLoadPhoto;
using System.Data.OleDb;
using System.Data.SqlClient;
using UnionMallBll;
using TopSdk.Util;
using System.Net;
using System.Drawing;
using System.Drawing.Imaging;
using UnionMallEntity;
using System.Web;
using UnionMallSync;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Net.NetworkInformation;
using org.pdfbox.pdmodel;
using org.pdfbox.util;

namespace UnionMallSync
{
    /// <summary>
    /// Static helpers and instance helpers live side by side here. The only instance state is three
    /// lazily filled caches. Code that goes through Instance shares those caches, while an object
    /// made with the public constructor starts with empty caches of its own.
    /// </summary>
    public class Tools
    {
        /// <summary>
        /// 声明一个静态变量保存类的实例
        /// </summary>
        private static Tools instance = null;

        /// <summary>
        /// 声明一个静态只读变量辅助对象
        /// </summary>
        private static readonly object padlock = new object();

        /// <summary>
        /// 声明构造方法
        /// </summary>
        public Tools()
        {
        }
        /// <summary>
        /// 数据库连接串声明
        /// </summary>
        public static string eshopwarehose = ConfigurationManager.ConnectionStrings["eshopwarehose"].ConnectionString;
        /// <summary>
        /// These static fields are filled once, when the type is first touched, from the
        /// connectionStrings section. The indexer yields null for an absent name, so one missing
        /// entry makes type initialization fail and every member of Tools becomes unusable. In the
        /// shown code tiger0 is read only by the 12-character branch of ChangeBarcodeSkun.
        /// </summary>
        public static string tiger0 = ConfigurationManager.ConnectionStrings["tiger0"].ConnectionString;
        /// <summary>
        /// Most database wrappers below run against tiger13eshopconn; eshopwarehose is used by
        /// getToKen and savetoken.
        /// </summary>
        public static string tiger13eshopconn = ConfigurationManager.ConnectionStrings["tiger13eshopconn"].ConnectionString;

        /// <summary>
        /// 多线程中创建类的实例
        /// </summary>
        public static Tools Instance
        {
            get
            {
                // The lock is taken on every read, not only the first. Two threads racing on the
                // first access therefore cannot both see null and build two objects; every later
                // read returns the same object.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new Tools();
                    }

                    return instance;
                }
            }
        }

        /// <summary>
        /// Recipient constants hold semicolon-separated address lists; a CC constant left empty
        /// means no copy recipients for that channel.
        /// </summary>
        public const string FromMail = "sender@mail.example";
        public const string ToMail = "mallteam@mail.example";
        public const string CCMail = "";

        public const string VJCCMail = "partner1@mail.example;staff1@mail.example;staff2@mail.example";
        public const string TBCCMail = "";

        public const string TBToMail = "staff3@mail.example;staff4@mail.example;staff5@mail.example;staff6@mail.example";

        public const string YLToMail = "staff3@mail.example;staff6@mail.example;staff7@mail.example";
        public const string YLCCMail = "";

        public const string DDToMail = "staff3@mail.example;staff6@mail.example;staff7@mail.example;staff8@mail.example;staff9@mail.example";
        public const string DDCCMail = "";

        public const string PPToMail = "staff3@mail.example;staff6@mail.example";
        public const string PPCCMail = "";


        public const string JDToMail = "staff7@mail.example;staff8@mail.example;staff10@mail.example;staff6@mail.example";
        public const string JDCCMail = "";

        public const string YHToMail = "staff3@mail.example;staff6@mail.example;staff11@mail.example;staff12@mail.example;staff13@mail.example";
        public const string YHCCMail = "";
        
        /// <summary>
        /// Photo path templates are filled with string.Format. GetPhotoPath fills {0} with the
        /// style folder under the share and {1} with the colour code. Variants differ by the size
        /// suffix (1000_1000, 0800_0800, 0500_0500) and an optional _B2C tag. The non-verbatim
        /// strings double each backslash to reach the same share as the verbatim ones.
        /// </summary>
        public const string ProductPhotoFile = "\\\\fileserver.example\\productphoto\\{0}\\{1}_1_2_1_1000_1000_B2C.jpg";
        public const string ProductPhotoFile2 = "\\\\fileserver.example\\productphoto\\{0}\\{1}_1_2_1_1000_1000.jpg";
        public const string ProductPhotoFile2_800 = @"\\fileserver.example\productphoto\{0}\{1}_1_2_1_0800_0800.jpg";
        public const string ProductPhotoSmallFile = @"\\fileserver.example\productphoto\{0}\{1}_1_2_1_0500_0500_B2C.jpg";
        public const string ProductPhotoSmallFile2 = @"\\fileserver.example\productphoto\{0}\{1}_1_2_1_0500_0500.jpg";
        public const string ProductPhotoFileWeb = "http://images.example/productphoto/{0}/{1}_1_2_1_1000_1000_B2C.jpg";
        public const string ProductPhotoFileWeb2 = "http://images.example/productphoto/{0}/{1}_1_2_1_1000_1000.jpg";
        /// <summary>
        /// The BySort templates add {2}, which the photo pickers fill with the picture number seqn
        /// or a fixed "1" or "2".
        /// </summary>
        public const string ProductPhotoFileBySort = "\\\\fileserver.example\\productphoto\\{0}\\{1}_1_2_{2}_1000_1000_B2C.jpg";
        public const string ProductPhotoFileBySort2 = "\\\\fileserver.example\\productphoto\\{0}\\{1}_1_2_{2}_1000_1000.jpg";
        public const string ProductPhotoFileBySort2_800 = @"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg";
        public const string ProductPhotoFileBySort_PDD = @"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0750_0352.jpg";
        public const string ProductPhotoFileBySmallSort = @"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg";
        public const string ProductPhotoFileBySmallSort2 = @"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg";
        public const string ProductPhotoFileBySmallestSort = @"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0500_0500.jpg";
        /// <summary>
        /// Model templates take four values. In GetPhotoPath, {1} is a colour code or the literal
        /// "XX", and {2} and {3} are small digit strings such as "0"/"1" and "1"/"3". Compressed
        /// copies go to the matching 0800_0800 name.
        /// </summary>
        public const string ProductPhotoFileModel = @"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg";
        public const string ProductPhotoFileModel_800 = @"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg";
        public const string ProductPhotoFileSmallModel = @"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0500_0500.jpg";
        public const string ProductPhotoFileMidModel = @"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg";
        public const string ProductPhotoFileMidModel2 = @"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg";
        public const string ProductPhotoFileModel_PDD = @"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0750_0352.jpg";
        /// <summary>
        /// The SS templates name a file directly inside the style folder; only ProductPhotoSSsite
        /// takes a second value, which ends the file name.
        /// </summary>
        public const string ProductPhotoSS = @"\\fileserver.example\productphoto\{0}\SS_0800_1200.jpg";
        public const string ProductPhotoSSII = @"\\fileserver.example\productphoto\{0}\SS_0800_1200_B2CII.jpg";
        public const string ProductPhotoSSsite = @"\\fileserver.example\productphoto\{0}\SS_0800_1200_{1}.jpg";

        /// <summary>
        /// Mouse-over templates have two slots, the style folder and a name stem, followed by a
        /// fixed size suffix.
        /// </summary>
        public const string ProductPhotoFileMouseOver = "\\\\fileserver.example\\productphoto\\{0}\\{1}_0800_1000.jpg";

        public const string ProductPhotoFileSmallMouseOver = "\\\\fileserver.example\\productphoto\\{0}\\{1}_0400_0500.jpg";

        /// <summary>
        /// Root of the photo share. The pickers append the style id and a backslash before calling
        /// Directory.GetFiles, which throws DirectoryNotFoundException when the style has no
        /// folder.
        /// </summary>
        public const string PhotoPath = "\\\\fileserver.example\\productphoto\\";

        /// <summary>
        /// Cache behind QimenStatus; it is read from configuration again on every access while it
        /// is null or empty.
        /// </summary>
        private string _qimenStatus;

        /// <summary>
        /// Cache behind OrderEncrpy, with the same refill rule as _qimenStatus.
        /// </summary>
        private string _orderEncrpy;

        /// <summary>
        /// Whole result of es_check_style. It is loaded on the first ChangeBarcodeSkun_new call on
        /// this object and reused without refresh for the object's lifetime.
        /// </summary>
        private DataTable _mfskuedt;

        /// <summary>
        /// SQL字符串值转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlValue(string value)
        {
            // A null value stays null. Concatenation and string.Format render it as nothing, so a
            // null argument reaches the procedure as ''.
            if (value == null)
                return null;
            // Each single quote is doubled so the value stays inside the quoted literal it is
            // placed in: O'Neil becomes O''Neil. Only quotes are touched; LIKE wildcards such as %
            // and _ pass through unchanged.
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Builds an HTML mail of inventory-comparison tables from the result sets of fn_uninvy_bk
        /// and sends it to the site's mail roles. Every path returns string.Empty, and send
        /// failures are swallowed inside ErrSendMail, so callers learn nothing from the result.
        /// </summary>
        public string SendMail_CheckInventory(string site, string modifystatus)
        {
            string result = string.Empty;
            // The second procedure argument is the fixed flag "Y".
            string cmd = string.Format("fn_uninvy_bk '{0}','{1}'", SqlValue(site), "Y");
            DataSet invydata = DBClient.GetDBData(cmd, Tools.tiger13eshopconn);
            string timekey = string.Empty;
            StringBuilder strBuilder = new StringBuilder();
            // The number of result sets decides the layout. With exactly four tables: table 3
            // holds the active plans, 0 the stock differences, 1 the presale differences and 2 the
            // non-presale totals. With any other count, table 1 is read as plans and table 0 as
            // differences, so fewer than two tables throws.
            if (invydata.Tables.Count == 4)
            {
                // Each section is emitted only when its table has rows, so an empty table leaves
                // no heading in the mail.
                if (invydata.Tables[3].Rows.Count > 0)
                {
                    strBuilder.Append("<table align=\"center\"  border=\"1\" ");
                    //以表格形式输出
                    strBuilder.Append("<tr> <td colspan=\"4\" align=\"center\">当前生效计划</td></tr>");

                    strBuilder.Append("<tr><td width=\"200\">当前生效计划</td><td width=\"50\" >渠道</td><td width=\"200\">计划生成时间</td><td width=\"200\">活动生效时间</td></tr>");
                    foreach (DataRow dr in invydata.Tables[3].Rows)
                    {
                        strBuilder.Append("<tr><td>" + dr["phiden"].ToString() + "  " + dr["phname"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["phchan"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["phtxdt"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["phtdat"].ToString() + "</td></tr>");
                    }
                    strBuilder.Append("</table><br/><br/><br/><br/>");
                }
                if (invydata.Tables[0].Rows.Count > 0)
                {
                    // The time key printed at the foot of the mail comes from exectime of the
                    // first difference row; when table 0 is empty it stays empty.
                    timekey = invydata.Tables[0].Rows[0]["exectime"].ToString();
                    strBuilder.Append("<table align=\"center\"  border=\"1\" ");
                    //以表格形式输出
                    strBuilder.Append("<tr><td colspan=\"7\" align=\"center\">库存对比差异</td></tr>");
                    strBuilder.Append("<tr><td width=\"200\">STYLE</td><td width=\"200\">SKU</td><td width=\"200\">计划ID</td><td width=\"150\">页面库存</td><td width=\"150\">可控库存</td><td width=\"150\">差异</td><td width=\"350\">备注</td></tr>");
                    foreach (DataRow dr in invydata.Tables[0].Rows)
                    {
                        strBuilder.Append("<tr><td>" + dr["unusty"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["unskun"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["planid"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["unonhd"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["controllinginvy"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["diffqty"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["remark"].ToString() + "</td></tr>");
                    }
                    strBuilder.Append("</table><br/><br/><br/><br/>");
                }
                // Presale rows use plan38id and channel38 in place of planid and controllinginvy,
                // under the same seven headings.
                if (invydata.Tables[1].Rows.Count > 0)
                {
                    strBuilder.Append("<table align=\"center\"  border=\"1\" ");
                    //以表格形式输出
                    strBuilder.Append("<tr><td colspan=\"7\" align=\"center\">预售库存对比差异</td></tr>");
                    strBuilder.Append("<tr><td width=\"200\">STYLE</td><td width=\"200\">SKU</td><td width=\"200\">计划ID</td><td width=\"150\">页面库存</td><td width=\"150\">可控库存</td><td width=\"150\">差异</td><td width=\"350\">备注</td></tr>");
                    foreach (DataRow dr in invydata.Tables[1].Rows)
                    {
                        strBuilder.Append("<tr><td>" + dr["unusty"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["unskun"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["plan38id"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["unonhd"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["channel38"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["diffqty"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["remark"].ToString() + "</td></tr>");
                    }
                    strBuilder.Append("</table><br/><br/><br/><br/>");
                }
                // Non-presale rows are totals per SKU (counts and the page total) with no style or
                // remark column, hence the six-column heading.
                if (invydata.Tables[2].Rows.Count > 0)
                {
                    strBuilder.Append("<table align=\"center\"  border=\"1\" ");
                    //以表格形式输出
                    strBuilder.Append("<tr><td colspan=\"6\" align=\"center\">非预售库存对比差异</td></tr>");
                    strBuilder.Append("<tr><td width=\"200\">SKU</td><td width=\"200\">SKU数量</td><td width=\"200\">计划ID</td><td width=\"150\">页面总库存</td><td width=\"150\">可控库存</td><td width=\"150\">差异</td></tr>");
                    foreach (DataRow dr in invydata.Tables[2].Rows)
                    {
                        strBuilder.Append("<tr><td>" + dr["unskun"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["counts"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["planid"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["unonhd"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["controllinginvy"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["diffqty"].ToString() + "</td></tr>");
                    }
                    strBuilder.Append("</table><br/><br/><br/><br/>");
                }
            }
            else
            {

                // For the other result shape the plan table is at index 1, and no presale or
                // non-presale sections are produced.
                if (invydata.Tables[1].Rows.Count > 0)
                {
                    strBuilder.Append("<table align=\"center\"  border=\"1\" ");
                    //以表格形式输出
                    strBuilder.Append("<tr> <td colspan=\"4\" align=\"center\">当前生效计划</td></tr>");

                    strBuilder.Append("<tr><td width=\"200\">当前生效计划</td><td width=\"50\" >渠道</td><td width=\"200\">计划生成时间</td><td width=\"200\">活动生效时间</td></tr>");
                    foreach (DataRow dr in invydata.Tables[1].Rows)
                    {
                        strBuilder.Append("<tr><td>" + dr["phiden"].ToString() + "  " + dr["phname"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["phchan"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["phtxdt"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["phtdat"].ToString() + "</td></tr>");
                    }
                    strBuilder.Append("</table><br/><br/><br/><br/>");
                }
                if (invydata.Tables[0].Rows.Count > 0)
                {
                    timekey = invydata.Tables[0].Rows[0]["exectime"].ToString();
                    strBuilder.Append("<table align=\"center\"  border=\"1\" ");
                    //以表格形式输出
                    strBuilder.Append("<tr><td colspan=\"7\" align=\"center\">库存对比差异</td></tr>");
                    strBuilder.Append("<tr><td width=\"200\">STYLE</td><td width=\"200\">SKU</td><td width=\"200\">计划ID</td><td width=\"150\">页面库存</td><td width=\"150\">可控库存</td><td width=\"150\">差异</td><td width=\"350\">备注</td></tr>");
                    foreach (DataRow dr in invydata.Tables[0].Rows)
                    {
                        strBuilder.Append("<tr><td>" + dr["unusty"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["unskun"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["planid"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["unonhd"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["controllinginvy"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["diffqty"].ToString() + "</td>");
                        strBuilder.Append("<td>" + dr["remark"].ToString() + "</td></tr>");
                    }
                    strBuilder.Append("</table><br/><br/><br/><br/>");
                }

                
            }
            strBuilder.Append("<span>TimeKey:  "+timekey+"</span><br/><br/>");
            // Sender, recipients and copy list all come from GetEmailRole for the same site with
            // role codes F, T and C. The subject is the site followed by the fixed label.
            ErrSendMail(Tools.Instance.GetEmailRole(site, "F"), Tools.Instance.GetEmailRole(site, "T"), Tools.Instance.GetEmailRole(site, "C"), site + " 库存对比", strBuilder.ToString());
            return result;
        }

        /// <summary>
        /// Runs one command against an Excel workbook through OLE DB. cmd is executed exactly as
        /// given, for example an INSERT or UPDATE naming a sheet.
        /// </summary>
        public void updateExecl(string filepath, string cmd)
        {
            string strConn;
            // The provider is chosen by a substring test. Any path containing ".xlsx" uses ACE
            // 12.0 with HDR=Yes (first row holds column names) and IMEX=0, so the sheet can be
            // written. Every other path, .xlsm and .xlsb included, goes to the Jet 4.0 provider
            // for the older .xls format.
            if (filepath.Contains(".xlsx"))
                strConn = "Provider = Microsoft.Ace.OLEDB.12.0 ; Data Source = " + filepath + ";Extended Properties=\"Excel 12.0 Xml;HDR=Yes;IMEX=0\"";
            else
                strConn = " Provider = Microsoft.Jet.OLEDB.4.0 ; Data Source = " + filepath + ";Extended Properties=Excel 8.0";

            string strExcel = cmd;
            OleDbConnection obj = new OleDbConnection(strConn);
            obj.Open();
            OleDbCommand malcmd = new OleDbCommand(strExcel, obj);
            // The affected-row count that ExecuteNonQuery returns is discarded.
            malcmd.ExecuteNonQuery();
            obj.Close();
        }

        /// <summary>
        /// Same as updateExecl, but binds one value into cmd.
        /// </summary>
        public void updateExecltest(string filepath, string cmd, string para1)
        {
            string strConn;
            if (filepath.Contains(".xlsx"))
                strConn = "Provider = Microsoft.Ace.OLEDB.12.0 ; Data Source = " + filepath + ";Extended Properties=\"Excel 12.0 Xml;HDR=Yes;IMEX=0\"";
            else
                strConn = " Provider = Microsoft.Jet.OLEDB.4.0 ; Data Source = " + filepath + ";Extended Properties=Excel 8.0";

            string strExcel = cmd;
            OleDbConnection obj = new OleDbConnection(strConn);
            obj.Open();
            OleDbCommand malcmd = new OleDbCommand(strExcel, obj);

            // OLE DB binds parameters by position, not by name, so "@a" is only a label: para1
            // fills the first ? placeholder in cmd. LongVarWChar sends it as a long Unicode
            // string.
            malcmd.Parameters.Add("@a", OleDbType.LongVarWChar);
            malcmd.Parameters[0].Value = para1;

            malcmd.ExecuteNonQuery();
            obj.Close();
        }

        /// <summary>
        /// Quits an Excel export's Excel without a prompt and releases it; the exports call it in
        /// their finally blocks, so Excel does not stay open after a failed export.
        /// </summary>
        public void QuitExcel(Microsoft.Office.Interop.Excel._Application excel)
        {
            // Turning alerts off first keeps Quit from stopping on a save-changes prompt.
            excel.DisplayAlerts = false;
            excel.Quit();
            // Releasing the runtime callable wrapper drops this process's reference to the Excel
            // application object.
            if (System.Runtime.InteropServices.Marshal.IsComObject(excel))
                System.Runtime.InteropServices.Marshal.ReleaseComObject(excel);
            // Collecting and then waiting for finalizers clears other wrappers still held, such as
            // workbooks or ranges, which would otherwise keep the Excel process alive.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }


        /// <summary>
        /// Reads the stored key for a site through es_epos_jd_getkey on the eshopwarehose
        /// connection. The first cell is trimmed; an empty result yields string.Empty rather than
        /// an error.
        /// </summary>
        public string getToKen(string site)
        {

            string token = string.Empty;
            string sql = "es_epos_jd_getkey '" + SqlValue(site) + "'";
            DataTable dt = DBClient.GetDBData(sql, eshopwarehose).Tables[0];
            if (dt.Rows.Count > 0)
            {
                token = dt.Rows[0][0].ToString().Trim();
            }

            return token;
        }

        /// <summary>
        /// Returns the AppName setting. The AppSettings indexer yields null for an absent key
        /// rather than throwing, so a missing key gives null here. The catch turns configuration
        /// errors into string.Empty.
        /// </summary>
        public string AppName()
        {
            string appName = string.Empty;
            try
            {
                appName = ConfigurationManager.AppSettings["AppName"];
            }
            catch
            {
                appName = string.Empty;
            }
            return appName;
        }


        /// <summary>
        /// Reads QIMENSTATUS trimmed and upper-cased, so "y " and "Y" compare equal for callers.
        /// </summary>
        public string QimenStatus
        {
            get
            {
                if (string.IsNullOrEmpty(_qimenStatus))
                {
                    try
                    {
                        // For an absent key the indexer returns null and ToString throws. The
                        // catch turns that into "", and because the cache test treats "" as unset,
                        // the setting is read again on the next access.
                        _qimenStatus = ConfigurationManager.AppSettings["QIMENSTATUS"].ToString().Trim().ToUpper();
                    }
                    catch (Exception ex)
                    {
                        _qimenStatus = "";
                    }
                }
                return _qimenStatus;
            }
        }

        /// <summary>
        /// Same pattern as QimenStatus for the ORDERENCRPY setting: trimmed, upper-cased, cached
        /// once non-empty, and "" when missing.
        /// </summary>
        public string OrderEncrpy
        {
            get
            {
                if (string.IsNullOrEmpty(_orderEncrpy))
                {
                    try
                    {
                        _orderEncrpy = ConfigurationManager.AppSettings["ORDERENCRPY"].ToString().Trim().ToUpper();
                    }
                    catch (Exception ex)
                    {
                        _orderEncrpy = "";
                    }
                }
                return _orderEncrpy;
            }
        }

        /// <summary>
        /// Stores a key for a site through es_epos_setjingdongkey on the eshopwarehose connection;
        /// both values are quote-doubled first.
        /// </summary>
        public void savetoken(string site, string key)
        {

            string sql = "es_epos_setjingdongkey '{0}','{1}'";
            DBClient.NonQuery(string.Format(sql, SqlValue(site), SqlValue(key)), eshopwarehose);
        }

        /// <summary>
        /// Calls um_getToken with mall id, property and token, and returns the first cell of the
        /// first row as text.
        /// </summary>
        public string getTokenSetting(string mallid, string prop, string token)
        {
            string sql = "um_getToken '{0}','{1}','{2}'";
            sql = String.Format(sql, SqlValue(mallid), SqlValue(prop), SqlValue(token));
            string result = string.Empty;
            // The procedure must return at least one row: Rows[0] throws on an empty table. A
            // DBNull cell comes back as "".
            result = DBClient.GetDBData(sql, Tools.tiger13eshopconn).Tables[0].Rows[0][0].ToString();
            return result;
        }

        /// <summary>
        /// 获取字符串按英文数字大小
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public int GetLength(string str)
        {
            // Measures a string where ASCII characters count 1 and all other characters count 2.
            // An empty string returns 0 at once; a null string throws at the Length test.
            if (str.Length == 0)
                return 0;
            System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
            int tempLen = 0;
            // ASCIIEncoding replaces every character outside 0–127 with '?', byte 63, which the
            // loop then counts double.
            byte[] s = ascii.GetBytes(str);
            for (int i = 0; i < s.Length; i++)
            {

                // A literal question mark is also byte 63 and counts 2 as well. "ab中" gives bytes
                // 97, 98, 63 and a length of 1 + 1 + 2 = 4; "a?" gives 3.
                if (s[i] == 63)
                {
                    tempLen += 2;
                }
                else
                {
                    tempLen += 1;
                }
            }
            return tempLen;
        }
        /// <summary>
        /// 移除双引号
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string Analysis(string str)
        {

            // A null input gives "" instead of throwing.
            if (str == null)
                return "";
            string _str = str.ToString().Trim();

            // Every double quote, inner ones included, becomes a space, and only the ends are
            // trimmed afterwards. "\"ab\"c" trims to itself, becomes " ab c", and returns "ab c".
            _str = _str.Replace('"', ' ');
            _str = _str.Trim();
            return _str;
        }

        /// <summary>
        /// Looks up one control value for a site by key through UnionMall_Control_GetValu. No rows
        /// or a null table give "", so callers cannot tell an absent key from an empty value.
        /// </summary>
        public string GetSetting_ByKey(string site,string key)
        {

            string val = "";
            string sql = "UnionMall_Control_GetValu '"+SqlValue(site)+"','"+SqlValue(key)+"'";
            DataTable dt = DBClient.GetDBData(sql, Tools.tiger13eshopconn).Tables[0];
            if (dt!=null&&dt.Rows.Count>0)
            {
                val = dt.Rows[0][0].ToString().Trim();
            }
            return val;
        }


        /// <summary>
        /// Returns the first table of um_GetsuningCity for the four address parts as given; an
        /// empty table means no match, not an error.
        /// </summary>
        public DataTable GetSuningCity(string market, string prov, string city, string dist)
        {

            return DBClient.GetDBData("um_GetsuningCity '" + SqlValue(market) + "','" + SqlValue(prov) + "','" + SqlValue(city) + "','" + SqlValue(dist) + "'", Tools.tiger13eshopconn).Tables[0];

        }

        /// <summary>
        /// 移除 \
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string AnalysisPaipai(string str)
        {

            // Null gives "".
            if (str == null)
                return "";
            string _str = str.ToString().Trim();

            // Every backslash is removed wherever it stands, and the text is trimmed again because
            // removal can expose leading or trailing spaces.
            _str = _str.Replace("\\", "");
            _str = _str.Trim();
            return _str;
        }
        /// <summary>
        /// 获取订单明细ID，用;隔开
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public string GetOrderItemIDs(string orderID)
        {
            // The procedure returns the ids already joined into one string in the first cell; this
            // method does no joining itself. An empty result throws at Rows[0].
            string result = string.Empty;
            string sql = "wepos_getOrderItemIDs '" + SqlValue(orderID) + "'";
            result = DBClient.GetDBData(sql, Tools.tiger13eshopconn).Tables[0].Rows[0][0].ToString();

            return result;

        }
        /// <summary>
        /// 获取指定长度的Sellpoint
        /// </summary>
        /// <param name="desc"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public string GetSellPoint(string desc, int max)
        {
            // Builds the longest run of whole pieces whose GetLength stays below max. Half-width
            // ';' is tried as the separator first, full-width '；' second.
            string result = string.Empty;
            string joined = string.Empty;
            try
            {


                // Each piece is appended with its separator before measuring, so the result always
                // ends in a separator even when desc did not. With max 8 and desc "abc;de;fgh":
                // "abc;" (4) and "abc;de;" (7) are kept, "abc;de;fgh;" (11) stops the loop, and
                // "abc;de;" is returned.
                string[] parts = desc.Split(';');
                foreach (string str in parts)
                {
                    joined += str + ";";
                    // The test is strictly less than max, so a run of length exactly max is
                    // rejected.
                    if (GetLength(joined) < max)
                    {
                        result = joined;
                    }
                    else
                    {
                        break;
                    }

                }
            }
            catch
            {
                // An exception inside the loop leaves the result empty.
                result = string.Empty;
            }
            // The second pass runs only when the first produced nothing and desc as a whole is
            // longer than max. With max 5, "abcd" fails the first pass ("abcd;" measures 5) but is
            // not longer than 5, so "" is returned.
            if (string.IsNullOrEmpty(result))
            {
                if (GetLength(desc) > max)
                {
                    try
                    {
                        joined = string.Empty;
                        // Full-width pieces get a full-width '；' appended, which GetLength counts
                        // as 2.
                        string[] parts = desc.Split('；');
                        foreach (string str in parts)
                        {
                            joined += str + "；";
                            if (GetLength(joined) < max)
                            {
                                result = joined;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    catch
                    {
                        result = string.Empty;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// EXCEL转换为DataSet，一个sheet为一个DataTable
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public DataSet ConvertDT(string filePath)
        {
            //声明一个DataSet，用于存储Excel文件里所有的sheet数据
            DataSet result = new DataSet();
            // A missing file returns an empty DataSet, not null; null comes back only when reading
            // a sheet fails.
            if (File.Exists(filePath))
            {
                // ACE 12.0 is tried first for any extension. IMEX=1 reads mixed-type columns as
                // text and HDR=Yes takes the first row as column names.
                string strCon = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties='Excel 12.0;HDR=Yes;IMEX=1';";
                OleDbConnection myConn = null;
                myConn = new OleDbConnection(strCon);
                try
                {
                    myConn.Open();
                }
                catch (Exception ex)
                {
                    // If ACE cannot open the file, the Jet 4.0 provider for .xls is tried. A
                    // failure there is not caught and reaches the caller.
                    strCon = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filePath + ";Extended Properties='Excel 8.0;HDR=Yes;IMEX=1;'";
                    myConn = new OleDbConnection(strCon);
                    myConn.Open();

                }
                DataSet ds = new DataSet();
                List<string> sheetNames = new List<string>();
                // The schema query lists every object the provider exposes with type TABLE.
                DataTable sheetTable = myConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                foreach (DataRow dr in sheetTable.Rows)
                {
                    // Names containing '$' but not ending with it are skipped, which leaves
                    // worksheet names such as "Sheet1$"; names without any '$' are kept. Column 2
                    // of the schema row is the same TABLE_NAME the first test reads by name.
                    if ((dr["Table_Name"].ToString().Contains("$")) && (!dr[2].ToString().EndsWith("$")))
                    {
                        continue;
                    }
                    else
                    {
                        string sheetName = dr["Table_Name"].ToString();
                        sheetNames.Add(sheetName);
                    }
                }
                try
                {
                    for (int i = 0; i < sheetNames.Count; i++)
                    {
                        // Each DataTable is named after its sheet and filled in list order, so
                        // ds.Tables[i] and sheetNames[i] refer to the same sheet.
                        ds.Tables.Add(sheetNames[i]);
                        string savesheetName = sheetNames[i];
                        string sqlSheetName = "select * from [" + savesheetName + "]";
                        OleDbDataAdapter myCommand = new OleDbDataAdapter(sqlSheetName, myConn);
                        DataTable dt = ds.Tables[i];
                        myCommand.Fill(dt);
                    }
                    result = ds;
                }
                catch (Exception)
                {
                    // Any read failure discards the sheets already loaded and returns null; the
                    // finally block still closes the connection.
                    return null;
                }
                finally
                {
                    myConn.Close();
                    myConn.Dispose();
                }


            }
            return result;
        }

        /// <summary>
        /// Builds a listing title in four steps: it may prefix a free-shipping phrase, drops the
        /// first bracketed remark, swaps generic garment words for more specific ones based on
        /// keywords in the title, and trims toward a 60-byte limit.
        /// </summary>
        public string GetTitle(string site, string title, string ori, string cur, string backorder, string styleid)
        {
            string result = string.Empty;
            // ori and cur must both parse as float, or float.Parse throws before anything else
            // runs.
            float rate = float.Parse(cur) / float.Parse(ori);
            // A positive style price from GetPrice replaces cur for the shipping test. The lookup
            // runs twice, once to test and once to read.
            if (Tools.Instance.GetPrice(site, styleid) > 0)
            {
                cur = Tools.Instance.GetPrice(site, styleid).ToString();
            }
            // The threshold is the Value of the first "fship" channel property row; with no such
            // row the title is never prefixed.
            DataTable dt = Tools.Instance.GetChannelProperty(site, "fship");
            if (dt.Rows.Count > 0)
            {
                // Only a price strictly above the threshold adds the prefix, and a title already
                // containing 包邮 is left alone, so repeated calls do not stack prefixes. With
                // threshold 99, a price of 120 adds the prefix and a price of 99 does not.
                if (decimal.Parse(cur) > decimal.Parse(dt.Rows[0]["Value"].ToString()))
                {
                    if (!title.Contains("包邮")) title = "包邮！" + title;
                }
            }
                result = title;
                // Full-width brackets are checked first, half-width ones only when the full-width
                // pair is absent. The bracket must start after index 0 and close after it opens.
                // String.Replace then swaps every occurrence of that bracketed text for one space:
                // "A（B）C" becomes "A C", while "（B）C" keeps its bracket.
                if (result.Contains("（") && result.Contains("）"))
                {
                    int openIndex = result.IndexOf("（");
                    int closeIndex = result.IndexOf("）");
                    if (openIndex > 0 && closeIndex > 0 && closeIndex > openIndex)
                        result = result.Replace(result.Substring(openIndex, closeIndex - openIndex + 1), " ");
                }
                else if (result.Contains("(") && result.Contains(")"))
                {
                    int openIndex = result.IndexOf("(");
                    int closeIndex = result.IndexOf(")");
                    if (openIndex > 0 && closeIndex > 0 && closeIndex > openIndex)
                        result = result.Replace(result.Substring(openIndex, closeIndex - openIndex + 1), " ");
                }
                // Each keyword block below looks for a garment word anywhere in the title and
                // rewrites the category word that follows the fixed name prefix. For example, when
                // 背心 appears, the prefix followed by T恤 becomes the prefix followed by 背心. Blocks
                // run in order, so a later block sees earlier rewrites.
                if (result.Contains("背心"))
                {
                    result = result.Replace("佐丹奴T恤", "佐丹奴背心");
                    result = result.Replace("佐丹奴BSXT恤", "佐丹奴BSX背心");
                    
                }


                if (result.Contains("连衣裙"))
                {
                    result = result.Replace("佐丹奴裤子", "佐丹奴连衣裙");
                }

                if (result.Contains("线衣"))
                {
                    result = result.Replace("佐丹奴T恤", "佐丹奴针织衫");
                }

                if (result.Contains("卫衣") || result.Contains("印花斗篷"))
                {
                    result = result.Replace("佐丹奴BSXT恤", "佐丹奴BSX卫衣");
                    result = result.Replace("佐丹奴T恤", "佐丹奴卫衣");
                }

                if (result.Contains("雪纺衫"))
                {
                    result = result.Replace("佐丹奴Ladies衬衫", "佐丹奴Ladies雪纺衫");
                    result = result.Replace("佐丹奴衬衫", "佐丹奴雪纺衫");
                    
                }
                if (result.Contains("短袖T恤"))
                {
                    result = result.Replace("佐丹奴Ladies针织衫", "佐丹奴LadiesT恤");
                    result = result.Replace("佐丹奴针织衫", "佐丹奴T恤");
                }

                if (result.Contains("哈伦裤"))
                {
                    result = result.Replace("佐丹奴BSX短裤", "佐丹奴BSX哈伦裤");
                    result = result.Replace("佐丹奴短裤", "佐丹奴哈伦裤");
                }

                if (result.Contains("七分裤"))
                {
                    result = result.Replace("佐丹奴BSX短裤", "佐丹奴BSX七分裤");
                    result = result.Replace("佐丹奴短裤", "佐丹奴七分裤");
                }
                if (result.Contains("中裤"))
                {
                    result = result.Replace("佐丹奴BSX短裤", "佐丹奴BSX中裤");
                    result = result.Replace("佐丹奴短裤", "佐丹奴中裤");
                }
                if (result.Contains("九分裤"))
                {
                    result = result.Replace("佐丹奴BSX裤子", "佐丹奴BSX九分裤");
                    result = result.Replace("佐丹奴裤子", "佐丹奴九分裤");
                    result = result.Replace("佐丹奴BSX短裤", "佐丹奴BSX九分裤");
                    result = result.Replace("佐丹奴短裤", "佐丹奴九分裤");
                }

                if (result.Contains("潮牛") || result.Contains("牛仔裤"))
                {
                    result = result.Replace("佐丹奴BSX裤子", "佐丹奴BSX牛仔裤");
                    result = result.Replace("佐丹奴裤子", "佐丹奴牛仔裤");
                }

                if (result.Contains("夹克"))
                {
                    result = result.Replace("佐丹奴外套", "norverex");
                }

                if (result.Contains("夹棉"))
                {
                    result = result.Replace("佐丹奴外套", "佐丹奴夹棉");
                    result = result.Replace("佐丹奴棉衣", "佐丹奴夹棉");
                }

                // styleid must have at least four characters. When the characters at index 2 and 3
                // are "24" or "54", the word 内衣裤 is dropped.
                if (styleid.Substring(2, 2) == "24" || styleid.Substring(2, 2) == "54")
                {
                    result = result.Replace("内衣裤", "");
                }

                // Every title loses all occurrences of 运动, and the pair 卫衣背心 is collapsed to 背心.
                result = result.Replace("运动", "");
                result = result.Replace("卫衣背心", "背心");
                // Length is measured in bytes of the system ANSI code page, not characters, so the
                // same title can measure differently on machines with different regional settings.
                int ByteLen = System.Text.Encoding.Default.GetByteCount(result);
                if (ByteLen >= 60)
                {
                    // One trim removes the last 8 characters (not bytes), and it runs once
                    // whatever the overshoot.
                    result = result.Substring(0, result.Length - 8);
                }
                ByteLen = System.Text.Encoding.Default.GetByteCount(result);
                // If the trimmed text is still 60 bytes or more and contains 原价, the title
                // parameter is returned instead. That value includes any shipping prefix added
                // above but none of the later rewrites.
                if (ByteLen >= 60)
                {
                    if (result.Contains("原价"))
                        result = title;
                }
            return result;
        }
        /// <summary>
        /// Shorter title variant: it collapses 卫衣背心 to 背心 and, at 60 bytes or more in the system
        /// code page, returns the title parameter less its last 8 characters. ori and cur must
        /// parse as float.
        /// </summary>
        public string GetDangDangTitle(string title, string ori, string cur, string backorder)
        {
            string result = string.Empty;
            float rate = float.Parse(cur) / float.Parse(ori);
              result = title;
                
                result = result.Replace("卫衣背心", "背心");
                int ByteLen = System.Text.Encoding.Default.GetByteCount(result);
                if (ByteLen >= 60)
                {
                    result = title.Substring(0, title.Length - 8);
                }
            return result;
        }

        /// <summary>
        /// Loads every channel property for the site and then filters in memory with
        /// DataTable.Select, so each call costs a full query even when one property is wanted.
        /// </summary>
        public DataTable GetChannelProperty(string site, string parameter)
        {
            DataTable dt = new DataTable();
            DataTable dtAll = new DataTable();
            DataRow[] drs = null;
            dtAll = DBClient.GetDBData(string.Format("UMProduct_LoadChannelProperty '{0}'", SqlValue(site)), Tools.tiger13eshopconn).Tables[0];
            // DataTable filter expressions also escape a quote by doubling it, so SqlValue fits
            // the filter string as well as SQL.
            drs = dtAll.Select("property='" + SqlValue(parameter) + "'");
            // Clone copies only the schema. The returned table has the same columns as the full
            // result and is empty when nothing matches; ImportRow copies in the matching rows.
            dt = dtAll.Clone();
            dt.Clear();
            foreach (DataRow dr in drs)
            {
                dt.ImportRow(dr);
            }
            return dt;
        }

        public decimal GetPrice(string site, string styleid)
        {

            decimal result;
            result = 0;
            // The scalar must be numeric text. A null result fails at ToString, and a DBNull or
            // non-numeric value fails in decimal.Parse.
            result = decimal.Parse(DBClient.GetScalar(string.Format("UMProduct_LoadStylePrice '{0}','{1}' ", SqlValue(site), SqlValue(styleid)), Tools.tiger13eshopconn).ToString());
            return result;
        }

        public static string GetMallUserDefinedIMG(string site)
        {
            string cmd = "um_getTBmobileuserdefineIMG_bySite";

            List<SqlParameter> parases = new List<SqlParameter>();
            // The site goes as a VarChar(20) parameter rather than as text in the command, so no
            // quote doubling is needed; a value longer than 20 characters is cut to that size.
            parases.Add(new SqlParameter("@site", SqlDbType.VarChar, 20) { Value = site });
            string result = string.Empty;
            try
            {
                // Any failure, including an empty result or a missing "parameter" column, is
                // swallowed and gives "".
                result = DBClient.GetDBData(cmd, parases.ToArray(), Tools.tiger13eshopconn).Tables[0].Rows[0]["parameter"].ToString();

            }
            catch (Exception ex)
            {

            }
            return result;

        }

        /// <summary>
        /// 图片裁剪
        /// </summary>
        /// <param name="b">原Bitmap对象</param>
        /// <param name="StartX">开始坐标X</param>
        /// <param name="StartY">开始坐标Y</param>
        /// <param name="iWidth">宽度</param>
        /// <param name="iHeight">高度</param>
        /// <returns>新建的Bitmap对象</returns>
        public static Bitmap KiCut(Bitmap b, int StartX, int StartY, int iWidth, int iHeight)
        {
            // Returns a new 24-bit RGB bitmap holding the requested region; the source is neither
            // changed nor disposed. Null input, or a start point at or beyond the image size,
            // gives null.
            if (b == null)
            {
                return null;
            }
            int w = b.Width;
            int h = b.Height;
            if (StartX >= w || StartY >= h)
            {
                return null;
            }
            // Width and height are clamped to what remains of the image. On a 100×80 bitmap,
            // StartX 90 with iWidth 30 becomes a 10-pixel-wide cut.
            if (StartX + iWidth > w)
            {
                iWidth = w - StartX;
            }
            if (StartY + iHeight > h)
            {
                iHeight = h - StartY;
            }
            try
            {
                // The output has no alpha channel. A zero or negative size makes the Bitmap
                // constructor throw, which the catch turns into null.
                Bitmap bmpOut = new Bitmap(iWidth, iHeight, PixelFormat.Format24bppRgb);
                Graphics g = Graphics.FromImage(bmpOut);
                g.DrawImage(b, new Rectangle(0, 0, iWidth, iHeight), new Rectangle(StartX, StartY, iWidth, iHeight), GraphicsUnit.Pixel);
                g.Dispose();

                return bmpOut;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Packs fileName into the archive rarName by starting Winrar.exe by name and blocking
        /// until it exits.
        /// </summary>
        public void RARsave(string fileName, string rarName)
        {
            System.Diagnostics.Process FilePac = new System.Diagnostics.Process();

            try
            {
                FilePac.StartInfo.FileName = "Winrar.exe";
                FilePac.StartInfo.CreateNoWindow = true;
                // The switches: a adds to the archive, -ep1 leaves the base folder out of stored
                // names, -ibck runs in the background, -o+ overwrites existing entries. Paths are
                // joined with spaces and no quotes, so each is read as one argument only when it
                // contains no spaces. On Windows the separator replacement changes nothing.
                FilePac.StartInfo.Arguments = ("a -ep1 -ibck -o+ " + rarName + " " + fileName).Replace('\\', Path.DirectorySeparatorChar);
                FilePac.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                FilePac.Start();
                // The exit code is not read. A launch failure is caught and only closes the
                // process object, so the caller cannot tell whether an archive was written.
                FilePac.WaitForExit();
                FilePac.Close();
            }
            catch (Exception ex)
            {
                FilePac.Close();
            }

        }

        /// <summary>
        /// Extracts rarName into filePath with e, which drops stored folder names, running in the
        /// background (-ibck) and answering yes to every prompt (-y). Like RARsave, it blocks until
        /// Winrar.exe exits and swallows launch failures.
        /// </summary>
        public void unRAR(string filePath, string rarName)
        {
            System.Diagnostics.Process FilePac = new System.Diagnostics.Process();

            try
            {
                FilePac.StartInfo.FileName = "Winrar.exe";
                FilePac.StartInfo.CreateNoWindow = true;
                FilePac.StartInfo.Arguments = ("e -ibck " + rarName + " " + filePath + " -y").Replace('\\', Path.DirectorySeparatorChar);
                FilePac.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                FilePac.Start();
                FilePac.WaitForExit();
                FilePac.Close();
            }
            catch (Exception ex)
            {


                FilePac.Close();

            }

        }

        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <param name="FromFileName">原文件名</param>
        /// <param name="ToPath">目标目录</param>
        /// <param name="ToFileName">目标文件名</param>
        /// <returns></returns>
        public void CopyFile(string FromFileName, string ToPath, string ToFileName)
        {
            // Only ToPath is created if missing. The copy goes to ToFileName exactly as given, so
            // ToFileName must be a full path whose folder exists.
            if (!System.IO.Directory.Exists(ToPath))
            {
                System.IO.Directory.CreateDirectory(ToPath);
            }
            string sourceFilePath = FromFileName;
            string destFilePath = ToFileName;
            bool over = true;//如果为true，覆盖指定位置的同名文件。false，则抛出异常   

            // With overwrite set to true, an existing destination file is replaced rather than
            // raising IOException.
            System.IO.File.Copy(sourceFilePath, destFilePath, over);
        }

        /// <summary>
        /// Parses an XML response and returns its root element; malformed text throws XmlException.
        /// </summary>
        public System.Xml.XmlNode GetXmlRoot(string response)
        {
              System.Xml.XmlDocument _ml = new System.Xml.XmlDocument(); 
                        _ml.LoadXml(response);
                        string _string=_ml.DocumentElement.Name;
                        // The root's own name is used as an XPath expression, which finds the
                        // document element when the name has no namespace prefix.
                        System.Xml.XmlNode _node=_ml.SelectSingleNode(_string);

                    return _node;
        }

      /// <summary>
      /// 返回图片路径。如果有XX开头的水印图则优先使用
      /// </summary>
      /// <param name="site"></param>
      /// <param name="styleID"></param>
      /// <param name="colorID"></param>
      /// <param name="seqn"></param>
      /// <param name="split"></param>
      /// <param name="tbsplitstyle">手机图文描述类型拆分（0 手机 1 电脑 2 均有）</param>
      /// <returns></returns>
      public static string GetPhotoPath(string site, string styleID, string colorID, int seqn, bool split = false, string tbsplitstyle = "")
      {
          // Picks the local file for picture number seqn of a style and colour. Candidates are
          // tried in a fixed priority order, and each hit goes through CompressTaoBaoPhoto, whose
          // returned path becomes the answer; an empty string means nothing usable was found. The
          // order is: XX images when the site calls for them, model shots, the sort-numbered
          // picture, the first main picture in the folder, then the best-stocked colour's shots.
          // seqn then selects the final branch.
          string backPath = string.Empty;
          string _canvasPath = string.Empty;
          FileInfo fi;
          if (DownLoadPhoto.DownLoadImage.Instance.CheckXXWaterMark(site, styleID) && !split)
          {
            // Indexes run from 4 down to 0, so the highest-numbered XX model image that exists
            // wins. If none exists, backPath stays "" and is still passed to CompressTaoBaoPhoto.
            for (int i = 4; i >= 0; i--)
            {
                _canvasPath = string.Format(ProductPhotoFileModel, styleID, "XX", i.ToString(), "1");

                if (File.Exists(_canvasPath) && !split)
                {
                    backPath = _canvasPath;
                    break;
                }
            }
              //如果有XXdetail 则立即生成白底图使用
              backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, backPath, false);
            // Without a usable XX image, the colour's model images with slots 0/3 and then 1/3 are
            // tried, each compressed to its 0800_0800 name.
            if (string.IsNullOrEmpty(backPath))
            {
                _canvasPath = string.Format(ProductPhotoFileModel, styleID, colorID, "0", "3");
                if (File.Exists(_canvasPath))
                {
                    string newfilepath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "3");
                    backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, newfilepath, false);
                }
                else
                {
                    _canvasPath = string.Format(ProductPhotoFileModel, styleID, colorID, "1", "3");
                    if (File.Exists(_canvasPath))
                    {
                        string newfilepath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "3");
                        backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, newfilepath, false);
                    }
                }
            }
          }
          string CheckBrand = Tools.Instance.CheckBrand(styleID);
          // CheckBrand costs one database query. For brand "KID" (any case), picture 2 is treated
          // as picture 1.
          if (CheckBrand.ToUpper() == "KID" && seqn == 2) seqn = 1;
          // Main model-shot search. Slot 0/3 is tried, then 1/3, then 0/1, then 1/1, each
          // compressed to the matching 0800_0800 file.
          if (string.IsNullOrEmpty(backPath))
          {
              _canvasPath = string.Format(ProductPhotoFileModel, styleID, colorID, "0", "3");
              if (File.Exists(_canvasPath))
              {
                  string newfilepath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "3");
                  backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, newfilepath, false);
              }
              else
              {
                  _canvasPath = string.Format(ProductPhotoFileModel, styleID, colorID, "1", "3");
                  if (File.Exists(_canvasPath))
                  {
                      string newfilepath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "3");
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, newfilepath, false);
                  }
              }

              // This test reads the last candidate path tried, not backPath. The 0/1 and 1/1 shots
              // are therefore tried only when neither the 0/3 nor the 1/3 file exists; an existing
              // file whose compression returned "" does not lead here.
              if (!File.Exists(_canvasPath))
              {
                  _canvasPath = string.Format(ProductPhotoFileModel, styleID, colorID, "0", "1");
                  if (File.Exists(_canvasPath))
                  {
                      string newfilepath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "1");
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, newfilepath, false);
                  }
                  else
                  {
                      _canvasPath = string.Format(ProductPhotoFileModel, styleID, colorID, "1", "1");
                      if (File.Exists(_canvasPath))
                      {
                          string newfilepath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "1");
                          backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, newfilepath, false);
                      }
                  }
              }
              //海外版发布 第0张和1张为空，则检查上架表头是否要求用水印图（2张）
              bool chk = UnionMallBll.UMProductBLL.Instance.ChecktaobaoFirstpicplace(styleID);
              // chk comes from ChecktaobaoFirstpicplace for the style. When it is set, nothing has
              // been found and seqn is 1, the sort-1 picture is compressed into a 0800_0800 file.
              if (chk && string.IsNullOrEmpty(backPath)  && seqn == 1)
              {
                  _canvasPath = string.Format(ProductPhotoFileBySort2, styleID, colorID, "1");
                  if (File.Exists(_canvasPath))
                  {
                      string _string = string.Format(ProductPhotoFileBySmallSort, styleID, colorID, "1");
                      if (!File.Exists(backPath))
                          _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, _string, false);
                  }
              }
          }

          // Next fallback: the sort-numbered picture seqn for this colour. Failing that, the first
          // file in the style folder matching *_1_2_1_1000_1000.jpg (any colour) is compressed in
          // place. No such file ends the search with "".
          if (string.IsNullOrEmpty(backPath))
          {
              backPath = string.Format(ProductPhotoFileBySort2, styleID, colorID, seqn);
              if (File.Exists(backPath))
              {
                  string _string = string.Format(ProductPhotoFileBySmallSort, styleID, colorID, seqn);
                  backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, _string, false);
              }
              else
              {
                  // Directory.GetFiles throws DirectoryNotFoundException when the style folder is
                  // missing, and returns matches in whatever order the file system gives.
                  string[] photoFiles = Directory.GetFiles(PhotoPath + styleID + "\\", "*_1_2_1_1000_1000.jpg");
                  if (photoFiles.Length > 0)
                  {
                      backPath = photoFiles[0];
                  }
                  else
                  {
                      backPath = "";
                      return backPath;
                  }
                  backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, backPath, false);
              }
          }

          if (string.IsNullOrEmpty(backPath))
          {
              // Last resort: the colours in the style's stock rows (GetStyleWSInvy with 3), sorted
              // by onhandSort, are tried one by one with their own model shots and main picture.
              // The first colour with an existing result stops the loop.
              List<UmSkun> skuns = UMProductBLL.Instance.GetStyleWSInvy(styleID, site, 3);
              List<UmSkun> colors = UMProductBLL.Instance.GetStyleColr(skuns);

              colors.Sort(new onhandSort());

              foreach (UmSkun _color in colors)
              {
                  //改用模特图，如果不存在则不上传
                  backPath = string.Format(ProductPhotoFileModel, styleID, _color.ColorID, "0", "1");
                  if (File.Exists(backPath))
                  {
                      string _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, _color.ColorID, "0", "1");
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, _string, false);
                  }
                  else
                  {
                      backPath = string.Format(ProductPhotoFileModel, styleID, _color.ColorID, "1", "1");
                      if (File.Exists(backPath))
                      {
                          string _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, _color.ColorID, "1", "1");
                          backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, _string, false);
                      }
                      else
                      {
                          backPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_{2}_{3}_1000_1000.jpg", styleID, _color.ColorID, "2", "1");
                          if (File.Exists(backPath))
                          {
                              string _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_{2}_{3}_0800_0800_B2C.jpg", styleID, _color.ColorID, "1", "1");
                              backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, _string, false);
                          }
                      }
                  }

                  // A compression result that does not exist on disk counts as not found, so the
                  // loop moves on to the next colour.
                  if (!File.Exists(backPath)) backPath = "";

                  if (!string.IsNullOrEmpty(backPath))
                  {
                      break;
                  }
              }
          }

          // Picture 1 gets a final pass. If still empty, the sort-1 and folder-wide fallbacks run
          // again, then the chosen file is loaded as an image and its size is checked.
          if (seqn == 1)
          {
              if (string.IsNullOrEmpty(backPath))
              {
                  backPath = string.Format(ProductPhotoFileBySort2, styleID, colorID, seqn);
                  if (File.Exists(backPath))
                  {
                      string _string = string.Format(ProductPhotoFileBySmallSort, styleID, colorID, seqn);
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, _string, false);
                  }
                  else
                  {
                      string[] photoFiles = Directory.GetFiles(PhotoPath + styleID + "\\", "*_1_2_1_1000_1000.jpg");
                      if (photoFiles.Length > 0)
                      {
                          backPath = photoFiles[0];
                      }
                      else
                      {
                          backPath = "";
                          return backPath;
                      }
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, backPath, false);
                      if (backPath == "") return backPath;
                  }
              }

              // Loading and at once disposing the image checks that the file decodes. A non-image
              // or missing file throws here instead of being returned.
              System.Drawing.Image img = System.Drawing.Image.FromFile(backPath, false);
              String _img_path = backPath;
              img.Dispose();

              fi = new FileInfo(backPath);
              // 512 × 1000 = 512,000 bytes. A file at or above that size is handed to the
              // one-argument CompressTaobaoPhoto.
              if (fi.Length >= 512 * 1000)
              {
                  DownLoadPhoto.DownLoadImage.Instance.CompressTaobaoPhoto(backPath);
              }
          }
          else
          {
              // seqn is never 1 here. 6 becomes 1 only after the picture-1 check, so picture 6
              // skips the load test and size check and then takes the sort-numbered branch with 1.
              // Most branches below replace backPath only when their candidate exists, otherwise
              // the earlier result stays; seqn 3 and 4 instead return "" when too few files exist.
              if (seqn == 6) seqn = 1;
              // Picture 2 prefers the 1/1 model shot, then 0/1, then the sort-2 picture, each
              // compressed to a 0800_0800 name.
              if (seqn == 2)
              {
                  _canvasPath = string.Format(ProductPhotoFileModel, styleID, colorID, "1", "1");
                  if (File.Exists(_canvasPath))
                  {
                      string _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "1");
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, _string, false);
                  }
                  else
                  {
                      _canvasPath = string.Format(ProductPhotoFileModel, styleID, colorID, "0", "1");
                      if (File.Exists(_canvasPath))
                      {
                          string _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "1");
                          backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, _string, false);
                      }
                      else
                      {
                          _canvasPath = string.Format(ProductPhotoFileBySort2, styleID, colorID, "2");
                          if (File.Exists(_canvasPath))
                          {
                              string _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "2");
                              backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, _string, false);
                          }
                      }
                  }
              }
              else if (CheckBrand.ToUpper() != "KID")
               {
                  // For brands other than KID, picture 5 uses the colour's main 1000_1000 picture,
                  // compressed under the sort-1 0800_0800 name.
                  if (seqn == 5)
                  {
                      _canvasPath = string.Format(ProductPhotoFile2, styleID, colorID);
                      if (File.Exists(_canvasPath))
                      {
                          string _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");
                          backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, _string, false);
                      }
                  }
                  else if (seqn == 3 || seqn == 4)
                  {
                      // The ? wildcard matches exactly one character, so the pattern finds this
                      // colour's single-digit sort pictures at 1000_1000. seqn 3 takes the third
                      // file in returned order and seqn 4 the fourth; with too few files the
                      // method returns "".
                      string[] photoFiles = Directory.GetFiles(PhotoPath + styleID + "\\", colorID + "_1_2_?_1000_1000.jpg");
                      if (photoFiles.Length > seqn - 1)
                      {
                          backPath = photoFiles[seqn - 1];
                          fi = new FileInfo(backPath);
                          // 500 × 1000 = 500,000 bytes. A file above that is first compressed
                          // under the 0800_0800 name; when that returns "", the 0800_0800 path is
                          // used as is.
                          if (fi.Length > 500 * 1000)
                          {
                              string smallPath = backPath.Replace("1000_1000", "0800_0800");
                              backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, smallPath, false);
                              if (backPath == "") backPath = smallPath;
                          }
                          if (backPath != "")
                          {
                              fi = new FileInfo(backPath);
                              if (fi.Length > 500 * 1000)
                              {
                                  //压图片
                                  //根据文件大小，确定压缩率
                                  string _imgpath = System.Guid.NewGuid().ToString();
                                  string imagepath = @"\\fileserver.example\e-shop\photostemp\" + _imgpath + ".jpg";
                                  int _quility = 100;
                                  // A file still above the limit is re-encoded through
                                  // ImageChange.Thumbnail with size arguments 800, 800 into a
                                  // uniquely named temporary file, at quality 95, 90, 85 and so
                                  // on, until it drops under 500,000 bytes; two passes end at
                                  // quality 90. The result then overwrites backPath and the
                                  // temporary file is deleted.
                                  while (fi.Length >= 500 * 1000)
                                  {
                                      _quility -= 5;
                                      ImageChange imgchange = new ImageChange();
                                      imgchange.Thumbnail(backPath, imagepath, 800, 800, _quility, ImageChange.ImgThumbnailType.H, 1);
                                      fi = new FileInfo(imagepath);
                                  }

                                  File.Copy(imagepath, backPath, true);
                                  File.Delete(imagepath);
                              }
                          }
                      }
                      else
                      {
                          backPath = "";
                          return backPath;
                      }
                  }
                  else
                  {
                      // Any other seqn, including picture 6 handled as 1, uses the sort-numbered
                      // 1000_1000 picture compressed to the 0800_0800 B2C name.
                      _canvasPath = string.Format(ProductPhotoFileBySort2, styleID, colorID, seqn);
                      if (File.Exists(_canvasPath))
                      {
                          string _string = string.Format(ProductPhotoFileBySmallSort, styleID, colorID, seqn);
                          backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, _string, false);
                      }
                  }
              }
              else
              {
                      // KID styles reach this branch for every seqn other than 1 and 2, and only
                      // the sort-numbered picture is tried.
                      _canvasPath = string.Format(ProductPhotoFileBySort2, styleID, colorID, seqn);
                      if (File.Exists(_canvasPath))
                      {
                          string _string = string.Format(ProductPhotoFileBySmallSort, styleID, colorID, seqn);
                          backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, _string, false);
                      }
              }
          }
          // The result can be "", an original 1000_1000 file, or a compressed copy; "" means no
          // picture.
          return backPath;
      }

      /// <summary>
      /// 用于Lazada使用, 添加selectPath过滤功能, 避免图片重复
      /// </summary>
      /// <param name="styleID"></param>
      /// <param name="colorID"></param>
      /// <param name="seqn"></param>
      /// <returns></returns>
      public static string GetPhotoPathByLazada(ref List<string> selectPath, string site, string styleID, string colorID, int seqn, bool split = false, string tbsplitstyle = "")
      {
          // Variant of GetPhotoPath that works from the 0800_0800 files. It uses selectPath, the
          // caller's list of paths already chosen, so successive calls with different seqn avoid
          // repeating a picture. The chosen path, even "", is appended to selectPath before
          // returning; the early "" returns skip that append.
          string backPath = string.Empty;
          string _canvasPath = string.Empty;
          FileInfo fi;
          if (DownLoadPhoto.DownLoadImage.Instance.CheckXXWaterMark(site, styleID) && !split)
          {
              for (int i = 4; i >= 0; i--)
              {
                  _canvasPath = string.Format(ProductPhotoFileModel, styleID, "XX", i.ToString(), "1");

                  if (File.Exists(_canvasPath) && !split)
                  {
                      backPath = _canvasPath;
                      break;
                  }
              }
              //如果有XXdetail 则立即生成白底图使用
              backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, backPath, false);
              if (string.IsNullOrEmpty(backPath))
              {
                  // Unlike GetPhotoPath, source and target here are the same 0800_0800 file, so
                  // CompressTaoBaoPhoto works on that file in place.
                  _canvasPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "3");
                  if (File.Exists(_canvasPath))
                  {
                      string newfilepath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "3");
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, newfilepath, false);
                  }
                  else
                  {
                      _canvasPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "3");
                      if (File.Exists(_canvasPath))
                      {
                          string newfilepath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "3");
                          backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, newfilepath, false);
                      }
                  }
              }

          }
          string CheckBrand = Tools.Instance.CheckBrand(styleID);
          if (CheckBrand.ToUpper() == "KID" && seqn == 2)
              seqn = 1;

          if (string.IsNullOrEmpty(backPath))
          {
              _canvasPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "3");
              if (File.Exists(_canvasPath))
              {
                  string newfilepath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "3");
                  backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, newfilepath, false);
              }
              else
              {
                  _canvasPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "3");
                  if (File.Exists(_canvasPath))
                  {
                      string newfilepath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "3");
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, newfilepath, false);
                  }
              }

              // A model shot already in selectPath is dropped, so the search goes on to the 0/1
              // and 1/1 shots.
              if (selectPath.Contains(backPath))
              {
                  backPath = "";
              }
              // Runs whenever backPath is empty, whereas GetPhotoPath tests whether the last
              // candidate file exists.
              if(backPath.Length == 0){
                  _canvasPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "1");
                  if (File.Exists(_canvasPath))
                  {
                      string newfilepath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "1");
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, newfilepath, false);
                  }
                  else
                  {
                      _canvasPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "1");
                      if (File.Exists(_canvasPath))
                      {
                          string newfilepath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "1");
                          backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, newfilepath, false);
                      }
                  }
                  if (selectPath.Contains(backPath))
                  {
                      backPath = "";
                  }
              }
              //海外版发布 第0张和1张为空，则检查上架表头是否要求用水印图（2张）
              bool chk = UnionMallBll.UMProductBLL.Instance.ChecktaobaoFirstpicplace(styleID);
              if (chk && string.IsNullOrEmpty(backPath) && seqn == 1)
              {
                  _canvasPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");
                  if (File.Exists(_canvasPath))
                  {
                      string _string = string.Format(ProductPhotoFileBySmallSort, styleID, colorID, "1");
                      if (!File.Exists(backPath))
                          _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, _string, false);
                  }
              }
          }

          // The fallback order matches GetPhotoPath but uses 0800_0800 names. No match in the
          // folder returns "" without touching selectPath.
          if (string.IsNullOrEmpty(backPath))
          {
              backPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, seqn);
              if (File.Exists(backPath))
              {
                  string _string = string.Format(ProductPhotoFileBySmallSort, styleID, colorID, seqn);
                  backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, _string, false);
              }
              else
              {
                  string[] photoFiles = Directory.GetFiles(PhotoPath + styleID + "\\", "*_1_2_1_0800_0800.jpg");
                  if (photoFiles.Length > 0)
                  {
                      backPath = photoFiles[0];
                  }
                  else
                  {
                      backPath = "";
                      return backPath;
                  }
                  backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, backPath, false);
              }
          }

          // The stock-colour loop does not consult selectPath; a repeat from it is caught only by
          // the seqn 2 check below.
          if (string.IsNullOrEmpty(backPath))
          {
              List<UmSkun> skuns = UMProductBLL.Instance.GetStyleWSInvy(styleID, site, 3);
              List<UmSkun> colors = UMProductBLL.Instance.GetStyleColr(skuns);

              colors.Sort(new onhandSort());

              foreach (UmSkun _color in colors)
              {
                  //改用模特图，如果不存在则不上传
                  backPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, _color.ColorID, "0", "1");
                  if (File.Exists(backPath))
                  {
                      string _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, _color.ColorID, "0", "1");
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, _string, false);
                  }
                  else
                  {
                      backPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, _color.ColorID, "1", "1");
                      if (File.Exists(backPath))
                      {
                          string _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, _color.ColorID, "1", "1");
                          backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, _string, false);
                      }
                      else
                      {
                          backPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_{2}_{3}_0800_0800.jpg", styleID, _color.ColorID, "2", "1");
                          if (File.Exists(backPath))
                          {
                              string _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_{2}_{3}_0800_0800_B2C.jpg", styleID, _color.ColorID, "1", "1");
                              backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, _string, false);
                          }
                      }
                  }

                  if (!File.Exists(backPath)) backPath = "";

                  if (!string.IsNullOrEmpty(backPath))
                  {
                      break;
                  }
              }
          }

          // Picture 2 must differ from earlier picks. A repeat is cleared here so the seqn 2
          // branch below searches again.
          if (seqn == 2)
          {
              if (selectPath.Contains(backPath)){
                  backPath = "";
              }
          }
          // Same final pass as GetPhotoPath for picture 1, using the 0800_0800 folder pattern;
          // this block itself does not compare against selectPath.
          if (seqn == 1)
          {
              if (string.IsNullOrEmpty(backPath))
              {
                  backPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, seqn);
                  if (File.Exists(backPath))
                  {
                      string _string = string.Format(ProductPhotoFileBySmallSort, styleID, colorID, seqn);
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, _string, false);
                  }
                  else
                  {
                      string[] photoFiles = Directory.GetFiles(PhotoPath + styleID + "\\", "*_1_2_1_0800_0800.jpg");
                      if (photoFiles.Length > 0)
                      {
                          backPath = photoFiles[0];
                      }
                      else
                      {
                          backPath = "";
                          return backPath;
                      }
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, backPath, false);
                      if (backPath == "") return backPath;
                  }
              }

              System.Drawing.Image img = System.Drawing.Image.FromFile(backPath, false);
              String _img_path = backPath;
              img.Dispose();

              fi = new FileInfo(backPath);
              if (fi.Length >= 512 * 1000)
              {
                  DownLoadPhoto.DownLoadImage.Instance.CompressTaobaoPhoto(backPath);
              }
          }
          else
          {
              if (seqn == 6) seqn = 1;
              // Picture 2 is searched again only when earlier steps left it empty.
              if (seqn == 2 && backPath.Length == 0)
              {
                  _canvasPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "1");
                  if (File.Exists(_canvasPath))
                  {
                      string _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "1");
                      backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, _string, false);
                      if (selectPath.Contains(backPath))
                      {
                          backPath = "";
                      }
                      if (backPath.Length == 0)
                      {
                          // When the model shot was already used, the first of this colour's sort
                          // pictures not yet in selectPath is taken instead.
                          string[] photoFiles = Directory.GetFiles(PhotoPath + styleID + "\\", colorID + "_1_2_?_0800_0800.jpg");
                          foreach (string item in photoFiles)
                          {
                              if (selectPath.Contains(item)) continue;
                              backPath = item;
                              break;
                          }
                      }
                  }
                  else
                  {
                      _canvasPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "1");
                      if (File.Exists(_canvasPath))
                      {
                          string _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "1");
                          backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, _string, false);
                      }
                      else
                      {
                          _canvasPath = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "2");
                          if (File.Exists(_canvasPath))
                          {
                              string _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "2");
                              backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, _string, false);
                          }
                      }
                      // The duplicate test covers whichever of the 0/1 shot or sort-2 picture was
                      // taken. The scan below then fills an empty result with an unused file.
                      if (selectPath.Contains(backPath))
                      {
                          backPath = "";
                      }
                      if (backPath.Length == 0)
                      {

                          string[] photoFiles = Directory.GetFiles(PhotoPath + styleID + "\\", colorID + "_1_2_?_0800_0800.jpg");
                          foreach (string item in photoFiles)
                          {
                              if (selectPath.Contains(item)) continue;
                              backPath = item;
                              break;
                          }
                      }
                  }
              }
              else if (CheckBrand.ToUpper() != "KID")
              {
                  // Picture 5 takes the first of the colour's 0800_0800 sort pictures not yet in
                  // selectPath; if every one is used, the earlier result stays. The main 0800
                  // picture is used only when the colour has no such files.
                  if (seqn == 5)
                  {
                      string[] photoFiles = Directory.GetFiles(PhotoPath + styleID + "\\", colorID + "_1_2_?_0800_0800.jpg");
                      if (photoFiles.Length > 0)
                      {
                          foreach (string item in photoFiles)
                          {
                              if (selectPath.Contains(item)) continue;
                              backPath = item;
                              break;
                          }
                      }
                      else
                      {
                          _canvasPath = string.Format(ProductPhotoFile2_800, styleID, colorID);
                          if (File.Exists(_canvasPath))
                          {
                              string _string = string.Format(@"\\fileserver.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");
                              backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, _string, false);
                          }
                      }
                  }
                  else if (seqn == 3 || seqn == 4)
                  {
                      // seqn 3 or 4 needs more than seqn - 1 matching files; photoFiles[seqn - 1]
                      // is the starting choice.
                      string[] photoFiles = Directory.GetFiles(PhotoPath + styleID + "\\", colorID + "_1_2_?_0800_0800.jpg");
                      if (photoFiles.Length > seqn - 1)
                      {
                          backPath = photoFiles[seqn - 1];
                          // Both arms of each inner test assign the same item, so the loop takes
                          // the first file not in selectPath whatever its sort number. The
                          // starting choice survives only when every file is already used.
                          foreach (string item in photoFiles)
                          {
                              if (selectPath.Contains(item)) continue;
                              if (seqn == 3)
                              {
                                  if (item.Contains("1_2_1"))
                                  {
                                      backPath = item;
                                      break;
                                  }
                                  else {
                                      backPath = item;
                                      break;
                                  }
                              }
                              if (seqn == 4)
                              {
                                  if (item.Contains("1_2_2"))
                                  {
                                      backPath = item;
                                      break;
                                  }else{
                                      backPath = item;
                                      break;
                                  }
                              }
                          }
                          // Size handling matches GetPhotoPath: a file above 500,000 bytes is
                          // compressed, and the quality loop re-encodes into a temporary file
                          // until it fits.
                          fi = new FileInfo(backPath);
                          if (fi.Length > 500 * 1000)
                          {
                              string smallPath = backPath.Replace("1000_1000", "0800_0800");
                              backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, backPath, smallPath, false);
                              if (backPath == "") backPath = smallPath;
                          }
                          if (backPath != "")
                          {
                              fi = new FileInfo(backPath);
                              if (fi.Length > 500 * 1000)
                              {
                                  //压图片
                                  //根据文件大小，确定压缩率
                                  string _imgpath = System.Guid.NewGuid().ToString();
                                  string imagepath = @"\\fileserver.example\e-shop\photostemp\" + _imgpath + ".jpg";
                                  int _quility = 100;
                                  while (fi.Length >= 500 * 1000)
                                  {
                                      _quility -= 5;
                                      ImageChange imgchange = new ImageChange();
                                      imgchange.Thumbnail(backPath, imagepath, 800, 800, _quility, ImageChange.ImgThumbnailType.H, 1);
                                      fi = new FileInfo(imagepath);
                                  }

                                  File.Copy(imagepath, backPath, true);
                                  File.Delete(imagepath);
                              }
                          }
                      }
                      else
                      {
                          backPath = "";
                          return backPath;
                      }
                  }
                  else
                  {
                      // Other pictures, and KID styles below, try the sort-numbered 1000_1000
                      // picture only when nothing has been found yet.
                      if (backPath.Length == 0)
                      {
                          _canvasPath = string.Format(ProductPhotoFileBySort2, styleID, colorID, seqn);
                          if (File.Exists(_canvasPath))
                          {
                              string _string = string.Format(ProductPhotoFileBySmallSort, styleID, colorID, seqn);
                              backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, _string, false);
                          }
                      }
                  }
              }
              else
              {
                  if (backPath.Length == 0)
                  {
                      _canvasPath = string.Format(ProductPhotoFileBySort2, styleID, colorID, seqn);
                      if (File.Exists(_canvasPath))
                      {
                          string _string = string.Format(ProductPhotoFileBySmallSort, styleID, colorID, seqn);
                          backPath = DownLoadPhoto.DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, _canvasPath, _string, false);
                      }
                  }
              }
          }
          // Recording the pick, empty or not, lets the next call with the same list skip it.
          selectPath.Add(backPath);
          return backPath;
      }

      /// <summary>
      /// 返回聚划算ID集合
      /// </summary>
      /// <param name="promoid"></param>
      /// <param name="style"></param>
      /// <returns></returns>
      public List<string> GetTBJuIds(string promoid, string style)
      {
          // Collects distinct result values from umproduct_tbgetjuid in row order. A repeated
          // value is added only once, and no rows give an empty list.
          DataTable dt = DBClient.GetDBData(string.Format("umproduct_tbgetjuid '{0}','{1}'", SqlValue(promoid), SqlValue(style)), UMTools.tiger13eshopconn).Tables[0];

          List<string> Ids = new List<string>();
          if (dt != null && dt.Rows.Count > 0)
          {
              foreach (DataRow dr in dt.Rows)
              {
                  string result = dr["result"].ToString();
                  if (!Ids.Contains(result)) Ids.Add(result);
              }
          }
          return Ids;
      }

      /// <summary>
      /// 每个平台自己的白底图
      /// PP平台高质质量 WW无水印 ZZ直接商品图
      /// </summary>
      /// <param name="styleID"></param>
      /// <returns></returns>
      public static string GetPhotoPPWWZZ(string site,string styleID, string defaultColor, string photoPara)
      {
          // Picks a plain-background picture according to photoPara: PP and WW go through
          // GetPhotoPath, ZZ has its own lookup, and any other code gives "".
          string backPath = string.Empty;
          switch (photoPara)
          {
              case "PP":
              case "WW":
                  // PP and WW are passed to GetPhotoPath as the colour code with picture 6. That
                  // skips the picture-1 checks there and ends in the sort-picture-1 branch.
                  backPath = GetPhotoPath(site, styleID, photoPara, 6 , false,"");
                  break;
              case "ZZ":
                  // ZZ first looks for a ready-made zz_0800_0800.png in the style folder. Without
                  // it, the default colour's main 1000_1000 picture is turned into an 800×800
                  // picture by GenTBwhitepic with mode 1.
                  string[] photoFiles = Directory.GetFiles(PhotoPath + styleID + "\\", "zz_0800_0800.png");
                  if (photoFiles.Length > 0)
                  {
                      backPath = photoFiles[0];
                  }
                  else
                  {
                      photoFiles = Directory.GetFiles(PhotoPath + styleID + "\\", defaultColor + "_1_2_1_1000_1000.jpg");
                      if (photoFiles.Length > 0)
                      {
                          backPath = photoFiles[0];
                          //按优先级，若无ZZ白底图，则使用主色图生成白底图
                          if (!string.IsNullOrEmpty(backPath))
                          {
                              // Both arms make the same call, so the SUNING site gets the same
                              // treatment as any other.
                              if (site == "SUNING") backPath = DownLoadPhoto.DownLoadImage.Instance.GenTBwhitepic(styleID, backPath, 800, 800, 1,site);//1-白底 2-透明
                              else
                                  backPath = DownLoadPhoto.DownLoadImage.Instance.GenTBwhitepic(styleID, backPath, 800, 800, 1,site);//1-白底 2-透明
                          }
                      }
                      else
                      {
                          backPath = "";
                      }
                  }
                  break;
              // Any other photoPara returns "".
              default:
                  break;
          }

          return backPath;
      }

      /// <summary>
      /// Loads a comma-separated text file into a DataTable of string columns named by its first
      /// line; a missing file gives an empty table.
      /// </summary>
      public DataTable ImportFromCSV(string filePath)
      {
          DataTable result = new DataTable();
          if (File.Exists(filePath))
          {
              // Encoding.Default is the system ANSI code page, so non-ASCII text saved in another
              // encoding, such as UTF-8, is misread.
              StreamReader sRead = new StreamReader(filePath, Encoding.Default);
              string colsStr = string.Empty;
              string[] colStrArr = null;
              colsStr = sRead.ReadLine();
              // Splitting is plain: every comma starts a new field and quoted fields are not
              // recognised. Repeated header names make Columns.Add throw DuplicateNameException,
              // and an empty file fails here because ReadLine returns null.
              colStrArr = colsStr.Split(',');
              for (int i = 0; i < colStrArr.Length; i++)
              {
                  result.Columns.Add(colStrArr[i].ToString());
              }
              while (!sRead.EndOfStream)
              {
                  colsStr = sRead.ReadLine();
                  colStrArr = colsStr.Split(',');
                  // A row with more fields than header columns throws ArgumentException; a shorter
                  // row leaves the remaining columns empty.
                  result.Rows.Add(colStrArr);
              }
              sRead.Close();


          }
          return result;
      }

      /// <summary>
      /// 导入Excel文件
      /// </summary>
      /// <param name="filePath"></param>
      /// <param name="cmdText"></param>
      /// <returns></returns>
      public DataSet ImportFromExcel(string filePath, string cmdText)
      {
          DataSet result = new DataSet();
          string conn = string.Empty;
          // As in updateExecl, ".xlsx" anywhere in the path selects ACE 12.0 and anything else Jet
          // 4.0. IMEX=1 reads mixed columns as text and HDR=Yes uses the first row as names.
          if (filePath.Contains(".xlsx"))
              conn = "Provider = Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties='Excel 12.0;HDR=Yes;IMEX=1';";
          else
              conn = "Provider = Microsoft.Jet.OLEDB.4.0 ; Data Source =" + filePath + ";Extended Properties='Excel 8.0;HDR=Yes;IMEX=1'";
          result = ExecuteDataSet(conn, cmdText);
          return result;

      }

      /// <summary>
      /// 执行OLEDB DataAdapter方法
      /// </summary>
      /// <param name="ConnStr"></param>
      /// <param name="cmdText"></param>
      /// <returns></returns>
      public static DataSet ExecuteDataSet(string ConnStr, string cmdText)
      {
          OleDbConnection conn = new OleDbConnection(ConnStr);
          conn.Open();
          DataSet ds = new DataSet();
          OleDbDataAdapter cmd = new OleDbDataAdapter(cmdText, ConnStr);
          // Fill builds one table per result set. It opens and closes the adapter's own
          // connection, created from ConnStr.
          cmd.Fill(ds);
          conn.Close();
          return ds;
      }

      /// <summary>
      /// Joins the third column of every row from EShop_GetEmailRole into one semicolon-separated
      /// list. The type code picks the role; the mail methods here use F for sender, T for
      /// recipients and C for copies.
      /// </summary>
      public string GetEmailRole(string site, string type)
      {
          string rst = "";
          DataTable dt = new DataTable();
          dt = DBClient.GetDBData(string.Format("EShop_GetEmailRole '{0}','{1}'", SqlValue(site), SqlValue(type)), tiger13eshopconn).Tables[0];
          if (dt.Rows.Count > 0)
          {
              foreach (DataRow dr in dt.Rows)
              {
                  rst += dr[2].ToString().Trim() + ";";
              }
              // At this point the joined text always ends in ';', and SystemFunction.Left is
              // called with one less than its length; rows "a" and "b" give "a;b;" before the
              // call. No rows leave "" and skip the call.
              rst = SystemFunction.Left(rst, rst.Length - 1);

          }
          return rst;

      }

      /// <summary>
      /// Runs es_GetTagPrice and reports only whether it ran: 0 on success, 1 when the command
      /// threw.
      /// </summary>
      public int GetMallTagPrice(string mallid, string style, string state, string tagprice)
      {
          int result = 0;
          string sql = "es_GetTagPrice '{0}','{1}','{2}','{3}'";
          try
          {
              string cmd = string.Format(sql, SqlValue(mallid), SqlValue(style), SqlValue(state), SqlValue(tagprice));
              DBClient.NonQuery(cmd, tiger13eshopconn);
          }
          catch (Exception ex)
          {
              result = 1;

          }
          return result;
      }

      /// <summary>
      /// Sends one message through the fixed SMTP host on port 25, logging in as the sender.
      /// Returns true when Send completes and false when it throws.
      /// </summary>
      public bool SendEmail(
                 string fromEmail,
                 string fromEmailPwd,
                 string emailPersonName,
                 string toEmail,
                 string encodingType,
                 string emailBody,
                 string emailSubject,
                 bool isBodyHtml,
                 bool isEnableSsl,
                 string emailPriority)
      {
          MailMessage mailMsg = new MailMessage();
          Encoding emailEncoding;
          // Only the exact names UTF7, UTF8, UTF32 and ASCII are recognised; anything else, lower
          // case included, falls back to Encoding.Default. The chosen encoding is used for the
          // display name, subject and body.
          switch (encodingType)
          {
              case "UTF7":
                  emailEncoding = Encoding.UTF7;
                  break;
              case "UTF8":
                  emailEncoding = Encoding.UTF8;
                  break;
              case "UTF32":
                  emailEncoding = Encoding.UTF32;
                  break;
              case "ASCII":
                  emailEncoding = Encoding.ASCII;
                  break;
              default:
                  emailEncoding = Encoding.Default;
                  break;
          }
          // To.Add and the MailAddress constructor run before the try, so a malformed address
          // throws to the caller instead of returning false.
          mailMsg.To.Add(toEmail);
          mailMsg.From = new MailAddress(fromEmail, emailPersonName, emailEncoding);
          mailMsg.Subject = emailSubject;
          mailMsg.SubjectEncoding = emailEncoding;
          mailMsg.Body = emailBody;
          mailMsg.BodyEncoding = emailEncoding;
          mailMsg.IsBodyHtml = isBodyHtml;
          // Priority matching is case-sensitive. "normal" and "low" are honoured, and every other
          // value, "Normal" included, sends with high priority.
          switch (emailPriority)
          {
              case "normal":
                  mailMsg.Priority = System.Net.Mail.MailPriority.Normal;
                  break;
              case "low":
                  mailMsg.Priority = System.Net.Mail.MailPriority.Low;
                  break;
              default:
                  mailMsg.Priority = System.Net.Mail.MailPriority.High;
                  break;
          }
          SmtpClient sc = new SmtpClient();
          // The SMTP login name is fromEmail itself.
          sc.Credentials = new NetworkCredential(fromEmail, fromEmailPwd);
          sc.Port = 25;
          sc.Host = "mail.example";
          sc.EnableSsl = isEnableSsl;
          try
          {
              sc.Send(mailMsg);
              return true;
          }
          catch (Exception ex)
          {
              return false;
          }


      }

      /// <summary>
      /// 发送错误邮件
      /// </summary>
      /// <param name="from"></param>
      /// <param name="to"></param>
      /// <param name="CC"></param>
      /// <param name="errTitle"></param>
      /// <param name="errMsg"></param>
      /// <returns></returns>
      public void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
      {
          // Hands the mail to SystemFunction.SendMail and swallows every exception, so the caller
          // never learns of a failed send.
          try
          {
              SystemFunction.SendMail(from, to, CC, errTitle, errMsg);
          }
          catch
          { }
      }
      /// <summary>
      /// 错误发生后发出的唯一邮件
      /// </summary>
      /// <param name="rsp"></param>
      /// <param name="site"></param>
      public void ErrSendMail(Response rsp, string site)
      {


          // Three GetEmailRole queries pick the sender, recipients and copy list for the site. The
          // body is HTML lines with the error codes from rsp, its parameters, and the current user
          // and machine name.
          string from = Tools.Instance.GetEmailRole(site, "F");
          string to = Tools.Instance.GetEmailRole(site, "T");
          string CC = Tools.Instance.GetEmailRole(site, "C");
          StringBuilder strBuilder = new StringBuilder();
          strBuilder.AppendLine("<span>" + rsp.MailTitle);
          strBuilder.AppendLine("</br>");
          // A null or empty code or message prints as an empty value after its label.
          strBuilder.AppendLine("出错代码:" + (!string.IsNullOrEmpty(rsp.ErrCode) ? rsp.ErrCode : string.Empty));
          strBuilder.AppendLine("</br>");
          strBuilder.AppendLine("出错信息:" + (!string.IsNullOrEmpty(rsp.ErrMsg) ? rsp.ErrMsg : string.Empty));
          strBuilder.AppendLine("</br>");
          strBuilder.AppendLine("出错子代码:" + (!string.IsNullOrEmpty(rsp.SubErrCode) ? rsp.SubErrCode : string.Empty));
          strBuilder.AppendLine("</br>");
          strBuilder.AppendLine("出错子信息:" + (!string.IsNullOrEmpty(rsp.SubErrMsg) ? rsp.SubErrMsg : string.Empty));
          strBuilder.AppendLine("</br>");
          strBuilder.AppendLine("详细参数: " + rsp.Parameter);
          strBuilder.AppendLine("</br>");
          strBuilder.AppendLine("操作人:" + Environment.UserName);
          strBuilder.AppendLine("</br>");
          strBuilder.AppendLine("操作机号:" + Environment.MachineName);
          strBuilder.AppendLine("</br>");
          strBuilder.AppendLine("</span>");
          // The subject is the site, a colon and rsp.MailTitle. The send goes through the shared
          // Instance and never throws.
          Instance.ErrSendMail(from, to, CC, site + ": " + rsp.MailTitle, strBuilder.ToString());


      }

      /// <summary>
      /// 获取ColorId
      /// </summary>
      /// <param name="val_color"></param>
      /// <returns></returns>
      public string getColorId(string val_style, string val_color)
      {
          // A value whose first two characters are ASCII digits already holds the code: "05RED"
          // gives "05". Anything shorter than two characters, or not starting with two digits, is
          // looked up by name through UMOrderBLL.GetColrID for the style.
          bool isNumeric = true;
          if (!(val_color.Length > 1))
          {
              isNumeric = false;
          }
          if (isNumeric) if (val_color[0] < '0' || val_color[0] > '9') isNumeric = false;
          if (isNumeric) if (val_color[1] < '0' || val_color[1] > '9') isNumeric = false;
          if (!isNumeric)
          {
              UMOrderBLL _bll = new UMOrderBLL();
              string colrID = _bll.GetColrID(val_style, val_color);
              return colrID;
          }
          else
          {
              // Only the first two characters are kept, so "123" gives "12".
              string colorId = val_color.Substring(0, 2);
              return colorId;
          }
      }
      /// <summary>
      /// 获取SizeId
      /// </summary>
      /// <param name="val_size"></param>
      /// <returns></returns>
      public string getSizeId(string val_style, string val_size)
      {
          // Same digit test as getColorId: "03L" gives "03". Other values are looked up through
          // UMOrderBLL.GetSizeID.
          bool isNumeric = true;
          if (!(val_size.Length > 1))
          {
              isNumeric = false;
          }
          if (isNumeric) if (val_size[0] < '0' || val_size[0] > '9') isNumeric = false;
          if (isNumeric) if (val_size[1] < '0' || val_size[1] > '9') isNumeric = false;

          if (!isNumeric)
          {
              UMOrderBLL _bll = new UMOrderBLL();
              string sizeId = _bll.GetSizeID(val_style, val_size);

              // When the lookup returns exactly string.Empty, letter sizes map to fixed codes: XS
              // 00, S 01, M 02, L 03, XL 04, XXL 05, XXXL 06, XXS 07. The match is case-sensitive,
              // so "m" stays empty; a null lookup result skips the table and is returned as null.
              if (sizeId == string.Empty)
              {
                  switch (val_size)
                  {
                      case "XS":
                          sizeId = "00";
                          break;
                      case "S":
                          sizeId = "01";
                          break;
                      case "M":
                          sizeId = "02";
                          break;
                      case "L":
                          sizeId = "03";
                          break;
                      case "XL":
                          sizeId = "04";
                          break;
                      case "XXL":
                          sizeId = "05";
                          break;
                      case "XXXL":
                          sizeId = "06";
                          break;
                      case "XXS":
                          sizeId = "07";
                          break;
                  }
              }

              return sizeId;
          }
          else
          {
              string sizeId = val_size.Substring(0, 2);
              return sizeId;
          }

      }

      /// <summary>
      /// 获得字符串
      /// </summary>
      /// <param name="val_PDFInfo"></param>
      /// <returns></returns>
      public string getStringFormPDF(FileInfo val_PDFInfo)
      {
          // Loads the PDF with PDFBox and returns the text of all its pages as one string.
          PDDocument document = PDDocument.load(val_PDFInfo.FullName);
          PDFTextStripper stripper = new PDFTextStripper();
          string s = stripper.getText(document);
          return s;
      }

      /// <summary>
      /// 写TXT
      /// </summary>
      /// <param name="filename"></param>
      /// <param name="msg"></param>
      /// <returns></returns>
      public void writerTXT(string filename, string msg)
      {
          // Each filename argument gets its own log file in D:\Mall, with "log.txt" appended
          // directly: "sync" writes to D:\Mall\synclog.txt. The folder and file are created when
          // missing.
          string path = "D:\\Mall\\" + filename + "log.txt";
          if (!Directory.Exists("D:\\Mall"))
          {
              Directory.CreateDirectory("D:\\Mall");
          }
          if (!File.Exists(path))
          {
              File.Create(path).Close();
          }
          // Each call appends one line: the local time in the current culture's default format,
          // four spaces, the message and CR LF, encoded in the system code page.
          FileStream stream = new FileStream(path, FileMode.Append);
          StreamWriter writer = new StreamWriter(stream, System.Text.Encoding.Default);
          writer.Write(DateTime.Now.ToString() + "    " + msg + "\r\n");
          writer.Close();
          stream.Close();
      }
      /// <summary>
      /// 转换括号
      /// </summary>
      /// <param name="val_str"></param>
      /// <returns></returns>
      public string replaceChar(string val_str)
      {
          // Every full-width bracket becomes its ASCII counterpart.
          if (val_str.Contains("（")) val_str = val_str.Replace("（", "(");
          if (val_str.Contains("）")) val_str = val_str.Replace("）", ")");
          return val_str;
      }
      /// <summary>
      /// 判断取出的pdf是否在有效期内
      /// </summary>
      /// <param name="dateTime"></param>
      /// <returns></returns>
      public bool checkDate(DateTime dateTime)
      {
          // Accepts a date from the current month, or from the previous month while today is the
          // 1st or 2nd. Time of day is ignored, and a date in a later month of the current year is
          // rejected.
          DateTime nowDateTime = DateTime.Now;

          if (nowDateTime.Year == dateTime.Year)
          {
              if (nowDateTime.Month == dateTime.Month)
              {
                  return true;
              }
              else
              {
                  // A date in the previous month passes on day 2 of the current month and fails on
                  // day 3.
                  if ((nowDateTime.Month - dateTime.Month) == 1 && nowDateTime.Day <= 2)
                  {
                      return true;
                  }
              }
          }
          else
          {
              if ((nowDateTime.Year - dateTime.Year) == 1)
              {
                  // Across a year boundary, a December date passes only on the 1st or 2nd of
                  // January, since December minus January is 11; any other one-year gap fails.
                  if ((dateTime.Month - nowDateTime.Month) == 11 && nowDateTime.Day <= 2)
                  {
                      return true;
                  }
              }
          }
          return false;
      }

      /// <summary>
      /// 根据UM的子库存id找到对应站点的平台子库存id
      /// </summary>
      /// <param name="sku"></param>
      /// <returns></returns>
      public string uniongetsku(string site, string sku)
      {

          string result = string.Empty;
          DataTable dt = DBClient.GetDBData("unionmallsync_mall_getskun '" + SqlValue(site) + "','" + SqlValue(sku) + "'", Tools.tiger13eshopconn).Tables[0];
          // No mapping row returns the input sku unchanged; otherwise the trimmed first cell is
          // the platform code.
          if (dt.Rows.Count > 0) result = dt.Rows[0][0].ToString().Trim(); else result = sku;
          return result;

      }

      /// <summary>
      /// 根据SKU获取拼多多在售商品
      /// </summary>
      /// <param name="sku"></param>
      /// <returns></returns>
      public DataTable getSKUPdd(string sku)
      {
          // Returns the first result table of getOnsaleSKUInDB_PDD for the SKU; the new table
          // created beforehand is replaced.
          DataTable dt = new DataTable();
          dt = DBClient.GetDBData("getOnsaleSKUInDB_PDD '" + SqlValue(sku) + "'", Tools.tiger13eshopconn).Tables[0];

          return dt;
      }

      /// <summary>
      /// 获取买Q的收货地（城市）
      /// </summary>
      /// <param name="id"></param>
      /// <returns></returns>
      public string getbuyqqorderaddress(string id)
      {
          // Expects at least one row and returns its trimmed first cell; an empty result throws at
          // Rows[0].
          string str = DBClient.GetDBData("es_unionmall_getlocaname_buyqq '" + SqlValue(id) + "'", Tools.tiger13eshopconn).Tables[0].Rows[0][0].ToString().Trim();
          return str;
      }

      public bool CheckStyleGender(string styleID)
      {
          DataTable dt = DBClient.GetDBData(string.Format("Entity_ProductDS_LoadStyleAttribute '{0}'", SqlValue(styleID)), tiger13eshopconn).Tables[0];
          if (dt.Rows.Count > 0)
          {
              // Only the exact values "Men" and "Unisex" in the first row return false; any other
              // gender, empty included, returns true. A style with no attribute row returns false.
              if (dt.Rows[0]["gender"].ToString() == "Men" || dt.Rows[0]["gender"].ToString() == "Unisex")
                  return false;
              else
                  return true;

          }
          return false;
      }
      /// <summary>
      /// 判断lazada某SKU在该站是否已经上架了
      /// </summary>
      /// <param name="market"></param>
      /// <param name="sku"></param>
      /// <returns></returns>
      public bool Lazada_IsUpload(string market, string sku, string style)
      {
          // The market code gets the prefix "LAZADA_" to form the site name passed to the
          // procedure.
          string lazadaMarket = "LAZADA_" + market;
          string sql = "UMProduct_Lazada_IsUpload '" + SqlValue(lazadaMarket) + "','" + SqlValue(sku) + "','" + SqlValue(style) + "'";
          // This call uses the DBClient overload without a connection string. The first row must
          // exist, and a result column equal to exactly "Y" means uploaded.
          DataTable dt = DBClient.GetDBData(sql).Tables[0];
          DataRow dr = dt.Rows[0];
          string result = dr["result"].ToString();
          if (result == "Y")
          {
              return true;
          }
          else
          {
              return false;
          }
      }
      public int CheckStylePlace(string styleID)
      {
          DataTable dt = DBClient.GetDBData(string.Format("Entity_ProductDS_LoadStyleAttribute '{0}'", SqlValue(styleID)), tiger13eshopconn).Tables[0];
          if (dt.Rows.Count > 0)
          {
              // An empty PLACE gives 0, as does a style with no row; any other text must parse as
              // an integer or int.Parse throws FormatException.
              string place = dt.Rows[0]["PLACE"].ToString();
              if (string.IsNullOrEmpty(place))
                  return 0;
              else
                  return int.Parse(place);

          }
          else
          {
              return 0;
          }
      }

      /// <summary>
      /// 根据图片地址获取二进制字符串
      /// </summary>
      /// <param name="strFile"></param>
      /// <returns></returns>
      public static byte[] GetBytesByImagePath(string strFile)
      {
          // Reads the whole file into one array. The file is opened read-only and closed by the
          // using blocks even when reading fails.
          Byte[] bytes = null;
          using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
          {
              using (BinaryReader br = new BinaryReader(fs))
              {
                  bytes = br.ReadBytes((int)fs.Length);
              }
          }
          return bytes;
      }
      #region 加密解密算法

      /// <summary>
      /// 加密
      /// </summary>
      /// <param name="data"></param>
      /// <param name="key"></param>
      /// <param name="IV"></param>
      /// <returns></returns>
      public string Encode(string data, string key, string IV)
      {
          //转换为字节：
          byte[] arrOrignal = System.Text.Encoding.ASCII.GetBytes(key);
          //初始化向量:
          byte[] arrIV = System.Text.Encoding.ASCII.GetBytes(IV);
          //加密服务提供程序实例
          DESCryptoServiceProvider csp = new DESCryptoServiceProvider();
          // DES takes an 8-byte key and an 8-byte IV, so key and IV must each be exactly 8 ASCII
          // characters; other lengths make CreateEncryptor throw. Non-ASCII characters become '?'
          // before use.
          int nLen = csp.KeySize;
          // The chain runs StreamWriter, then CryptoStream, then MemoryStream: the writer encodes
          // the text as UTF-8, the crypto stream encrypts it block by block, and the ciphertext
          // collects in memory.
          MemoryStream ms = new MemoryStream();
          //数据流正在连接到加密转换的数据流
          CryptoStream cs = new CryptoStream(ms, csp.CreateEncryptor(arrOrignal, arrIV), CryptoStreamMode.Write);
          //用写入器,向加密转换的数据流添加加密文本.
          StreamWriter sw = new StreamWriter(cs);
          // Flushing the writer pushes its buffered text into the crypto stream, and
          // FlushFinalBlock then pads and writes the last block; without both, the tail of the
          // data would be missing from the output.
          sw.Write(data);
          sw.Flush();
          //刷新加密缓冲区,后面追加的值就不会被加密
          cs.FlushFinalBlock();
          sw.Flush();
          //转换成Base64形式的string类型数据
          return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
      }

      /// <summary>
      /// 解密
      /// </summary>
      /// <param name="data"></param>
      /// <param name="key"></param>
      /// <param name="IV"></param>
      /// <returns></returns>
      public string DesDecode(string data, string key, string IV)
      {
          //转成字节
          byte[] arrOrignal = System.Text.Encoding.ASCII.GetBytes(key);
          //初始化向量
          byte[] arrIV = System.Text.Encoding.ASCII.GetBytes(IV);

          // Reverses Encode. data must be the Base64 of ciphertext made with the same 8-character
          // key and IV; invalid Base64 returns null.
          byte[] arrData;
          //把base64 String 编码成原来的byte[] 
          try
          {
              // Only the Base64 step is guarded. A wrong key or IV fails later during reading,
              // typically as a CryptographicException about padding.
              arrData = Convert.FromBase64String(data);
          }
          catch
          {
              return null;
          }
          //解密服务提供程序实例
          DESCryptoServiceProvider csp = new DESCryptoServiceProvider();
          //定义流,用于解密
          MemoryStream ms = new MemoryStream(arrData);
          //把数据流链接到解密后的转换数据流
          CryptoStream cs = new CryptoStream(ms, csp.CreateDecryptor(arrOrignal, arrIV), CryptoStreamMode.Read);
          //这里的数据流生成读取器,以读取解密后的数据
          StreamReader sr = new StreamReader(cs);
          //读取解密后的值
          return sr.ReadToEnd();
      }


      #endregion

      /// <summary>
      /// 铺京东价格供应商用，调整mf1和mf2
      /// </summary>
      /// <param name="sku"></param>
      /// <returns></returns>
      public string ChangeBarcodeSkun(string sku)
      {
          // Turns a barcode or short code into a SKU, chosen by length. For 12 characters,
          // Left(sku, 8) is looked up on tiger0 and the found code gets Right(sku, 4) appended;
          // without a row, "001" goes between those parts. For 8 characters, the lookup runs on
          // tiger13eshopconn and the found code replaces the input, otherwise "001" is appended.
          // For 13 characters, a lookup with flag 'B' replaces the input when found. Any other
          // length is returned as given.
          if (sku.Length == 12)
          {
              DataTable dt = DBClient.GetDBData("es_photojob_getstyle '" + SqlValue(SystemFunction.Left(sku, 8)) + "'", Tools.tiger0).Tables[0];
              if (dt.Rows.Count > 0)
              {
                  sku = dt.Rows[0][0].ToString().Trim() + SystemFunction.Right(sku, 4);
              }
              else sku = SystemFunction.Left(sku, 8) + "001" + SystemFunction.Right(sku, 4);
          }
          else if (sku.Length == 8)
          {
              DataTable dt = DBClient.GetDBData("es_photojob_getstyle '" + SqlValue(SystemFunction.Left(sku, 8)) + "'", Tools.tiger13eshopconn).Tables[0];
              if (dt.Rows.Count > 0)
              {
                  sku = dt.Rows[0][0].ToString().Trim();
              }
              else sku = SystemFunction.Left(sku, 8) + "001";
          }
          else if (sku.Length == 13)
          {
              DataTable dt = DBClient.GetDBData("es_photojob_getstyle '" + SqlValue(sku) + "','B'", tiger13eshopconn).Tables[0];
              if (dt.Rows.Count > 0)
              {
                  sku = dt.Rows[0][0].ToString().Trim();
              }
              else sku = sku;
          }
          return sku;
      }

      /// <summary>
      /// 铺京东价格供应商用，调整mf1和mf2
      /// </summary>
      /// <param name="sku"></param>
      /// <returns></returns>
      public string ChangeBarcodeSkun_new(string sku)
      {
          // The whole es_check_style table is loaded on the first call on this object and kept, so
          // later database changes are seen only through a new Tools object.
          if(_mfskuedt==null){
              _mfskuedt = DBClient.GetDBData("es_check_style", Tools.tiger13eshopconn).Tables[0];
          }
          string result="";
          // Matches the barcode column mseanc exactly. The first match's msskun, trimmed, is
          // returned; no match returns sku unchanged.
          DataRow[] drs = _mfskuedt.Select("mseanc ='" + SqlValue(sku) + "'");
          if (drs.Length > 0) result = drs[0]["msskun"].ToString().Trim(); else result = sku;
          return result;
      }

      /// <summary>
      /// amazonvjskun
      /// </summary>
      public void Sync_AmazonVjskun()
      {

          // Runs vj_syncCIA02vjskun for its side effects and discards the returned data.
          Tiger.Common.DBClient.GetDBData("vj_syncCIA02vjskun", Tools.tiger13eshopconn);
      }

      /// <summary>
      /// 替换发起状态的退货单
      /// </summary>
      /// <returns></returns>
      public DataTable GetReturnMakeBillOrder(string site)
      {
          // Returns the first result table for the site as is.
          DataTable dt = DBClient.GetDBData("union_VJIASOP_GetReturnOrder_MakeBill '" + SqlValue(site) + "'", Tools.tiger13eshopconn).Tables[0];
          return dt;
      }

      public DataRowCollection jdvc_getCateIdByStyle()
      {
          // The procedure is called with an empty argument, and the rows are returned without
          // copying.
          string strSql = "jdvc_getCateByStyle ''";
          DataTable cateTable = Tiger.Common.DBClient.GetDBData(strSql, Tools.tiger13eshopconn).Tables[0];

          return cateTable.Rows;
      }

      public void jdvc_LogInUpInfo(string guid, string gioSku, string waid, string mainWaid, string title, string cate1, string cate2, string cate3, string cateId)
      {
          // Title and the three category names go as N'' literals so Chinese text survives; the
          // ids go as plain literals.
          string strSql = "jdvc_LogInUpinfo '" + SqlValue(guid) + "','" + SqlValue(gioSku) + "','" + SqlValue(waid) + "','" + SqlValue(mainWaid) + "',N'" + SqlValue(title) + "',N'" + SqlValue(cate1) + "',N'" + SqlValue(cate2) + "',N'" + SqlValue(cate3) + "','" + SqlValue(cateId) + "'";
          Tiger.Common.DBClient.NonQuery(strSql, Tools.tiger13eshopconn);

      }

      public void jdvc_savePrice(string mainWaid, string wareid, string giosku, string purchasePrice, string nowPrice)
      {
          // Both prices are passed as quoted text literals.
          string strSql="um_insJDVCPrice '{0}','{1}','{2}','{3}','{4}'";
          strSql=string.Format(strSql,SqlValue(mainWaid),SqlValue(wareid),SqlValue(giosku),SqlValue(purchasePrice),SqlValue(nowPrice));
          Tiger.Common.DBClient.NonQuery(strSql, Tools.tiger13eshopconn);
      }
      /// <summary>
      /// 更新站点旧SKU状态
      /// </summary>
      /// <param name="site"></param>
      /// <param name="beginDate">开始下架日期</param>
      public void UMUpdateSiteOldSkuState(string site,DateTime beginDate)
      {
          string cmd = "UM_UpOldskuIDState";
          List<SqlParameter> paras = new List<SqlParameter>();
          // Values go as parameters rather than as text: site as VarChar(15) and beginDate as
          // DateTime, so no quoting or date formatting is involved. A longer site is cut to 15
          // characters.
          paras.Add(new SqlParameter("@site", SqlDbType.VarChar, 15) { Value = site });
          paras.Add(new SqlParameter("@beginModifyDate", SqlDbType.DateTime) { Value = beginDate });
          DBClient.NonQuery(cmd, paras.ToArray(), Tools.tiger13eshopconn);
      }

      public bool GetVJSOPPayType(string orderid)
      {

          bool oddOrNot = false;

          // A first cell equal to "Y" after trimming and upper-casing gives true; an empty result
          // throws at Rows[0].
          string result = DBClient.GetDBData("union_VJIASOP_GetReturnOrder_PayType '" + SqlValue(orderid) + "'", Tools.tiger13eshopconn).Tables[0].Rows[0][0].ToString().Trim().ToUpper();
          if (result == "Y") oddOrNot = true; else oddOrNot = false;
          return oddOrNot;
      }

      /// <summary>
      /// 保存唯品会退货单
      /// </summary>
      /// <param name="site"></param>
      /// <param name="oldcode"></param>
      /// <param name="acceptid"></param>
      /// <param name="type"></param>
      /// <param name="neworder"></param>
      public void SaveVJReturnOrder(string site, string oldcode, string acceptid, string type, string neworder)
      {
          // Runs the insert procedure through GetDBData and ignores the returned data; all five
          // values are quote-doubled literals.
          DBClient.GetDBData("union_vjexchange_insert '" + SqlValue(site) + "','" + SqlValue(oldcode) + "','" + SqlValue(acceptid) + "','" + SqlValue(type) + "','" + SqlValue(neworder) + "'", Tools.tiger13eshopconn);
      }

      /// <summary>
      /// 保存唯品会退货detail
      /// </summary>
      /// <param name="site"></param>
      /// <param name="code"></param>
      /// <param name="acceptid"></param>
      /// <param name="outid"></param>
      /// <param name="skun"></param>
      /// <param name="qty"></param>
      /// <param name="stype"></param>
      /// <param name="reason"></param>
      public void SaveVJReturnDetail(string site, string code, string acceptid, string outid, string skun, int qty, string stype, string reason)
      {
          // qty is placed unquoted as a number, and the reason as an N'' literal so non-ASCII text
          // is kept.
          string sqlstr = string.Format("union_vjexchange_savedetail '{0}','{1}','{2}','{3}','{4}',{5},'{6}',N'{7}'", SqlValue(site), SqlValue(code), SqlValue(acceptid), SqlValue(outid), SqlValue(skun), qty.ToString(), SqlValue(stype), SqlValue(reason));
          DBClient.GetDBData(sqlstr, Tools.tiger13eshopconn);
      }

      public static bool LogSwitch
      {
          get { 
              bool _result=false;
                  try{
                      // Read from configuration on every access, with no caching. Only exactly "Y"
                      // turns logging on, so "y" or a missing key reads as off.
                      if (ConfigurationManager.AppSettings["LogSwitch"] == "Y") _result=true;
                  }catch
                  {
                      _result=false;
                  }
              return _result;
          }
      }

      /// <summary>
      /// 获取唯品会退货地址
      /// </summary>
      /// <param name="orderid"></param>
      /// <returns></returns>
      public string GetReturnExpress(string orderid)
      {
          string result = "";
          // Expects at least one row and returns its trimmed first cell.
          result = DBClient.GetDBData("union_VJGetReturnExpress '" + SqlValue(orderid) + "'", Tools.tiger13eshopconn).Tables[0].Rows[0][0].ToString().Trim();
          return result;

      }

      /// <summary>
      /// 获取唯品会退货单detail
      /// </summary>
      /// <param name="orderid"></param>
      /// <returns></returns>
      public DataTable GetReturnOrderDetail(string orderid)
      {

          DataTable dt = new DataTable();

          // Returns the detail table for the order; the empty table created beforehand is
          // replaced.
          dt = DBClient.GetDBData("union_VJGetReturnOrderDetail '" + SqlValue(orderid) + "'", Tools.tiger13eshopconn).Tables[0];
          return dt;
      }

      /// <summary>
      /// 检查updateExchangeOrder
      /// </summary>
      /// <param name="orderid"></param>
      public void CheckExchangeOrder(string orderid)
      {
          // Runs the check procedure for its side effects and ignores the result.
          DBClient.GetDBData("union_vjcheckchangeorder '" + SqlValue(orderid) + "'", Tools.tiger13eshopconn);
      }
      /// <summary>
      /// 检查Cart订单vip.com的Code用
      /// </summary>
      /// <param name="userid"></param>
      public bool CheckVJIACODFreeCount(string userid)
      {
          // A first cell equal to "Y" after trimming and upper-casing gives true; an empty result
          // throws at Rows[0].
          string result = DBClient.GetDBData("um_checkVJIACODPM_count '" + SqlValue(userid) + "'", Tools.tiger13eshopconn).Tables[0].Rows[0][0].ToString();

          bool noPM = false;
          if (result.Trim().ToUpper() == "Y")
              noPM = true;

          return noPM;
      }


      /// <summary>
      /// 取得拍拍商品
      /// </summary>
      /// <param name="style"></param>
      /// <param name="type"></param>
      /// <returns></returns>
      public DataTable GetoldGoods_paipai(string style, string type = "X")
      {
          // Selects unskun rows for site 'paipai' whose ukgsku starts with the style and is longer
          // than 11 characters, ordered by ukgsku and ukunum. The default "X" returns rows whose
          // ukunum is not X; any other type returns only rows with that ukunum. SqlValue doubles
          // quotes but leaves % and _ in style acting as LIKE wildcards.
          string strSql = "";


          if (type == "X")
              strSql = "SELECT * FROM unskun(nolock) WHERE  ukgsku LIKE  '" + SqlValue(style) + "'+'%' and len(ukgsku)>11 AND uksite = 'paipai' and  ukunum<>'" + SqlValue(type) + "' order by ukgsku,ukunum";
          else

              strSql = "SELECT * FROM unskun(nolock) WHERE  ukgsku LIKE  '" + SqlValue(style) + "'+'%' and len(ukgsku)>11 AND uksite = 'paipai' and  ukunum='" + SqlValue(type) + "' order by ukgsku,ukunum";
          DataTable dt = DBClient.GetDBData(strSql, Tools.tiger13eshopconn).Tables[0];

          return dt;
      }

      public string GetRealTime(string timeStamp)
      {
          // The epoch goes through TimeZone.CurrentTimeZone.ToLocalTime, so the formatted result
          // is in the machine's local zone.
          System.DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
          // Appending seven zeros turns whole seconds into 100-nanosecond ticks: "1000" becomes
          // 10,000,000,000 ticks, that is 1000 seconds or 16 minutes 40 seconds after the epoch.
          // The input must be a plain integer count of seconds; a millisecond stamp would be read
          // as seconds.
          long lTime = long.Parse(timeStamp + "0000000");
          TimeSpan toNow = new TimeSpan(lTime);
          return dtStart.Add(toNow).ToString("yyyy-MM-dd HH:mm:ss");
      }

      public void insertpaipaipath(string styl, string path, string parent)
      {
          // Stores the three values through Umproduct_sync_paipai_insertpath; nothing is read
          // back.
          string strSql = "Umproduct_sync_paipai_insertpath '" + SqlValue(styl) + "','" + SqlValue(path) + "','" + SqlValue(parent) + "'";
          DBClient.NonQuery(strSql, Tools.tiger13eshopconn);
      }
      /// <summary>
      /// 检查当当属性数量
      /// </summary>
      /// <param name="catg"></param>
      /// <param name="proname"></param>
      /// <param name="pid"></param>
      /// <returns></returns>
      public int GetDangDdangPropertyNum(string catg, string proname, string pid = "")
      {
          string strSql = string.Format("um_dangdangcheckpropertynum '{0}',N'{1}','{2}'", SqlValue(catg), SqlValue(proname), SqlValue(pid));
          // The scalar is cast straight to int, so the procedure must return an int value; a null
          // result or another numeric type such as bigint throws.
          int result = (int)(DBClient.GetScalar(strSql, Tools.tiger13eshopconn));

          return result;
      }
      /// <summary>
      /// 取得预售字段，需要额外判断
      /// </summary>
      /// <param name="styleid"></param>
      /// <returns></returns>
      public string getTmallPreSaleItem(string styleid)
      {
          string result = string.Empty;
          string sql = "um_getPresaleItem '" + SqlValue(styleid) + "'";
          // Returns the first cell as text; an empty result throws at Rows[0].
          result = DBClient.GetDBData(sql, Tools.tiger13eshopconn).Tables[0].Rows[0][0].ToString();
          return result;
      }

      /// <summary>
      /// 转换imgurl为http形式
      /// </summary>
      /// <param name="path"></param>
      /// <returns></returns>
      public string ConvertUrl(string path)
      {
          string url = path;
          // Maps a share path to its web address: the share prefix becomes the image host prefix
          // and every backslash becomes a slash. String.Replace is case-sensitive, so a prefix in
          // other casing is not mapped and only its slashes change.
          url = path.Replace(@"\\fileserver.example\", @"http://images.example/").Replace(@"\", @"/");
          return url;
      }

      public string CheckBrand(string style)
      {
          string brand = "";
          // Returns the BRAND attribute of the first row, or "" when the style has no row;
          // GetPhotoPath compares it upper-cased with "KID".
          DataTable dt = DBClient.GetDBData(string.Format("Entity_ProductDS_LoadStyleAttribute '{0}'", SqlValue(style)), tiger13eshopconn).Tables[0];
          if (dt.Rows.Count > 0)
          {
              brand = dt.Rows[0]["BRAND"].ToString();
          }
          return brand;
      }

      public void DeleteUnskun(string site, string skun)
      {
          // Runs unionmall_unskun_delete for the site and SKU.
          DBClient.NonQuery("unionmall_unskun_delete '" + SqlValue(site) + "','" + SqlValue(skun) + "'", Tools.tiger13eshopconn);
      }

      public void InsertUnexeh(string site, string type, string methd, string sku)
      {

          // The sku goes as an N'' literal, the other values as plain literals.
          string strSql = string.Format("unionmall_insert_unexeh '{0}','{1}','{2}',N'{3}'", SqlValue(site), SqlValue(type), SqlValue(methd), SqlValue(sku));

          DBClient.NonQuery(strSql, Tools.tiger13eshopconn);
      }

      #region 画布
      /// <summary>
      /// 保存图片
      /// </summary>
      /// <param name="image">原图</param>
      /// <param name="destPath">目标路径</param>
      private void SaveImage(Image image, string destPath)
      {

          string _extension = System.IO.Path.GetExtension(destPath);
          try
          {
              // Writes the image at quality 100 through ImageChange.SaveJepgWithIM. Any failure is
              // swallowed, so a missing output file is the only sign of it.
              DownLoadPhoto.ImageChange editor = new ImageChange();
              editor.SaveJepgWithIM(image, destPath, 100);
          }
          catch (Exception ex)
          {
              string exp = ex.Message;
          }
          finally
          {
              // The image is disposed here in every case. Callers hand over ownership and must not
              // use it afterwards.
              image.Dispose();   //释放资源
              image = null;
          }
      }

      /// <summary>
      /// 切割缩放
      /// </summary>
      /// <param name="image"></param>
      /// <param name="width"></param>
      /// <param name="height"></param>
      /// <returns></returns>
      private Image CutAndResize(Image image, int width, int height)
      {
          // A same-size input returns a clone and leaves the caller's image untouched.
          if (image.Width == width && image.Height == height)
          {
              return (Image)image.Clone();
          }
          // The crop frame keeps the source height and takes the target's aspect ratio. 1000×800
          // to 800×800 gives an 800×800 frame; 800×800 to 750×352 gives about 1705×800.
          Size size = CalculateSize(image.Width, image.Height, width, height, PictureEditMode.EqualHeight); //计算长、宽按比例缩放后的值  
          Size frame = Size.Empty;


          frame = size;
          Image bitmap = null;
          // Aspect ratios are compared as exact floats. Only equal ratios go straight to Resize,
          // and in that branch the input image is disposed here; the other branches leave it
          // alone.
          if (((float)image.Width / (float)image.Height) == ((float)width / (float)height))
          {
              bitmap = Resize(image, width, height);    //callback image
              image.Dispose();    //Release the resource of image
          }
          else
          {
              // A frame wider than tall is built by Fill, which pads the sides with repeated edge
              // columns; otherwise Cut takes a centred window. For 1000×800 to 800×800, 100 pixels
              // are cut from each side before Resize scales to the target.
              if (frame.Width > frame.Height)
              {
                  //Cut out left and right
                  using (Image fillImage = Fill(image, frame.Width, frame.Height))
                  {
                      bitmap = Resize(fillImage, width, height);
                      fillImage.Dispose();
                  }
              }
              else
              {
                  //Cut out above and below
                  using (Image cutImage = Cut(image, frame.Width, frame.Height))
                  {
                      bitmap = Resize(cutImage, width, height);   //callback image
                      cutImage.Dispose();//Release the resource of cutImage
                  }
              }
          }
          return bitmap;
      }

      /// <summary>
      /// 切割画布
      /// </summary>
      /// <param name="image">原始图片</param>
      /// <param name="width">切割宽度</param>
      /// <param name="height">切割高度</param>
      /// <returns></returns>
      private Image Cut(Image image, int width, int height)
      {
          // The output is width by height and is cleared to transparent before drawing.
          Bitmap bitmap = new Bitmap(width, height);

          using (Graphics graphics = Graphics.FromImage(bitmap))
          {
              graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
              graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
              graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
              // The window is centred: on a 1000-pixel-wide source cut to 800, src_x is 100.
              int src_x = GetSrc(image.Width, width);     //Point of starting to cut x axis
              int src_y = GetSrc(image.Height, height);   //Point of starting to cut y axis
              //Clear the area with transparent
              graphics.Clear(Color.Transparent);
              // Source and destination rectangles are the same size, so pixels are copied one to
              // one without scaling.
              graphics.DrawImage(image, new Rectangle(0, 0, width, height), src_x, src_y, width, height, GraphicsUnit.Pixel);//Cut
              graphics.Dispose();
          }
          return bitmap;
      }

      /// <summary>
      /// 获取切割起点
      /// </summary>
      /// <param name="oriLength"></param>
      /// <param name="newLength"></param>
      /// <returns></returns>
      private int GetSrc(int oriLength, int newLength)
      {
          // Integer division truncates toward zero before the conversion, so (799 - 800) / 2 is 0.
          // Convert.ToInt16 throws OverflowException for offsets outside the Int16 range.
          return Convert.ToInt16((oriLength - newLength) / 2);
      }

      /// <summary>
      /// 设置图像处理方式
      /// </summary>
      /// <param name="bitmap"></param>
      /// <returns></returns>
      private Graphics SetGraphicsInfo(Bitmap bitmap)
      {
          // The caller owns the returned Graphics and must dispose it; Fill wraps each call in
          // using.
          Graphics graphics = Graphics.FromImage(bitmap);
          graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
          graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
          graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
          return graphics;
      }

      /// <summary>
      /// 左右补白防止图片过宽
      /// </summary>
      /// <param name="image"></param>
      /// <param name="width"></param>
      /// <param name="height"></param>
      /// <returns></returns>
      private Image Fill(Image image, int width, int height)
      {
          // Widens the image to width by repeating its leftmost pixel column on the left and its
          // rightmost column on the right, with the original centred. Heights must match, since
          // nothing is scaled vertically.
          Bitmap bitmap = new Bitmap(width, height);
          Bitmap side = new Bitmap(1, height);
          Bitmap side2 = new Bitmap(1, height);
          using (Graphics graphics = SetGraphicsInfo(bitmap))
          {
              MemoryStream iStream = new MemoryStream();
              // The source and both edge strips are saved as JPEG into memory streams and decoded
              // again for drawing, so the drawn pixels pass through lossy compression.
              image.Save(iStream, System.Drawing.Imaging.ImageFormat.Jpeg);

              using (Graphics side_graphics = SetGraphicsInfo(side))
              {
                  side_graphics.Clear(Color.Transparent);
                  // The left strip is the image's first column (x = 0); the right strip below is
                  // its last column (x = Width - 1).
                  side_graphics.DrawImage(image, new Rectangle(0, 0, 1, height), 0, 0, 1, height, GraphicsUnit.Pixel);
              }
              MemoryStream sStream = new MemoryStream();
              side.Save(sStream, System.Drawing.Imaging.ImageFormat.Jpeg);

              using (Graphics side2_graphics = SetGraphicsInfo(side2))
              {
                  side2_graphics.Clear(Color.Transparent);
                  side2_graphics.DrawImage(image, new Rectangle(0, 0, 1, height), image.Width - 1, 0, 1, height, GraphicsUnit.Pixel);
              }

              MemoryStream s2Stream = new MemoryStream();
              side2.Save(s2Stream, System.Drawing.Imaging.ImageFormat.Jpeg);

              graphics.Clear(Color.Transparent);
              //left
              for (int i = 0; i < (width - image.Width) / 2; i++)
              {
                  graphics.DrawImage(Image.FromStream(sStream, true), i, 0);
              }
              // An 800-pixel image in a 1705-pixel canvas gets (1705 - 800) / 2 = 452 copies of
              // the left column at x 0–451, the image at 452–1251, and 453 copies of the right
              // column at 1252–1704.
              graphics.DrawImage(Image.FromStream(iStream, true), (width - image.Width) / 2, 0);
              for (int i = ((width - image.Width) / 2) + image.Width; i < width; i++)
              {
                  graphics.DrawImage(Image.FromStream(s2Stream, true), i, 0);
              }

              sStream.Dispose();
              iStream.Dispose();
              s2Stream.Dispose();
              side.Dispose();
              side2.Dispose();
          }
          return bitmap;
      }

      /// <summary>
      /// 按目标大小缩放图片
      /// </summary>
      /// <param name="image"></param>
      /// <param name="width"></param>
      /// <param name="height"></param>
      /// <returns></returns>
      private Image Resize(Image image, int width, int height)
      {
          Bitmap bitmap = new Bitmap(width, height);

          using (Graphics graphics = Graphics.FromImage(bitmap))
          {
              graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
              graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
              graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
              // The white fill comes first, so transparent parts of the source, such as those Cut
              // leaves, come out white.
              graphics.Clear(Color.White);
              using (ImageAttributes attributes = new ImageAttributes())
              {
                  // The whole source is stretched to the target rectangle without keeping its
                  // aspect; CutAndResize has already matched the aspect before calling.
                  graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
              }
              graphics.Dispose();
          }
          return bitmap;
      }

      /// <summary>
      /// Works out the crop frame size from the source image and the target's aspect ratio.
      /// </summary>
      private Size CalculateSize(int imgWidth, int imgHeight, int spcfWidth, int spcfHeight, PictureEditMode mode)
      {
          Size size;
          size = new Size();
          // EqualWidth keeps the image width and derives the height; EqualHeight, the only mode
          // CutAndResize uses, keeps the height. Convert.ToInt32 rounds to nearest with halves to
          // even: 800 × (750 / 352) ≈ 1704.55 gives 1705.
          float ratio = (float)spcfWidth / (float)spcfHeight;
          //计算宽度一致时的长度
          if (mode == PictureEditMode.EqualWidth)
          {
              size.Width = imgWidth;
              size.Height = Convert.ToInt32(imgWidth / ratio);
          }
          else
          {
              size.Height = imgHeight;
              size.Width = Convert.ToInt32(imgHeight * ratio);
          }
          return size;
      }

      /// <summary>
      /// Chooses which side CalculateSize keeps from the source image.
      /// </summary>
      public enum PictureEditMode : int
      {
          EqualWidth = 0,
          EqualHeight = 1
      }

      /// <summary>
      /// 锐化
      /// </summary>
      float sharpenI = 0.2F;
      /// <summary>
      /// Sharpening strengths that genShareVal picks by output width; KiSharpen multiplies each
      /// pixel's difference from its neighbours by this value.
      /// </summary>
      float sharpenII = 0.1F;
      float sharpenIII = 0.05F;
      float sharpenV = 0.025F;
      float sharpenVI = 0.0125F;
      /// <summary>
      /// 锐化 方法一
      /// </summary>
      /// <param name="b">原始图片</param>
      /// <param name="val">锐化幅度（取值范围大约是0-0.04）</param>
      /// <returns>新建的Bitmap对象</returns>
      public unsafe Bitmap KiSharpen(Bitmap b, float val)
      {
          // Returns a sharpened copy in 24-bit RGB. On success the input bitmap is disposed, so
          // callers pass one they no longer need, as Edit does with a fresh copy. Null input, or
          // any exception, returns null.
          if (b == null)
          {
              return null;
          }
          int w = b.Width;
          int h = b.Height;
          try
          {
              Bitmap bmpOut = new Bitmap(w, h, PixelFormat.Format24bppRgb);

              // Both bitmaps are locked as 24-bit RGB so every pixel is three bytes; LockBits
              // converts a source held in another format.
              BitmapData dataIn = b.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
              BitmapData dataOut = bmpOut.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

              byte* pIn = (byte*)dataIn.Scan0.ToPointer();
              byte* pOut = (byte*)dataOut.Scan0.ToPointer();
              // Stride is the byte length of one row including padding to a multiple of 4. The
              // output has the same width and format, so the input stride also serves for it.
              int stride = dataIn.Stride;
              byte* p;

              for (int y = 0; y < h; ++y)
              {
                  for (int x = 0; x < w; ++x)
                  {
                      // Edge pixels lack a full ring of neighbours and are copied unchanged.
                      if (x == 0 || x == w - 1 || y == 0 || y == h - 1)
                      {
                          pOut[0] = pIn[0];
                          pOut[1] = pIn[1];
                          pOut[2] = pIn[2];
                      }
                      else
                      {
                          // The eight neighbours sit one row up or down (± stride) and one pixel
                          // left or right (± 3 bytes). The r/g/b labels are reversed relative to
                          // the B, G, R byte order of this format, but each value is written back
                          // to the byte it came from, so no channels are swapped.
                          p = pIn - stride - 3;
                          float g1b = p[2], g1g = p[1], g1r = p[0];
                          p = pIn - stride;
                          float g2b = p[2], g2g = p[1], g2r = p[0];
                          p = pIn - stride + 3;
                          float g3b = p[2], g3g = p[1], g3r = p[0];
                          p = pIn - 3;
                          float g4b = p[2], g4g = p[1], g4r = p[0];
                          p = pIn + 3;
                          float g6b = p[2], g6g = p[1], g6r = p[0];
                          p = pIn + stride - 3;
                          float g7b = p[2], g7g = p[1], g7r = p[0];
                          p = pIn + stride;
                          float g8b = p[2], g8g = p[1], g8r = p[0];
                          p = pIn + stride + 3;
                          float g9b = p[2], g9g = p[1], g9r = p[0];
                          p = pIn;
                          float g5b = p[2], g5g = p[1], g5r = p[0];
                          // Detail is the centre minus the mean of its eight neighbours, computed
                          // per channel.
                          float blue = g5b - (g1b + g2b + g3b + g4b + g6b + g7b + g8b + g9b) / 8;
                          float green = g5g - (g1g + g2g + g3g + g4g + g6g + g7g + g8g + g9g) / 8;
                          float red = g5r - (g1r + g2r + g3r + g4r + g6r + g7r + g8r + g9r) / 8;
                          // With centre 100, all neighbours 80 and val 0.2, the result is 100 +
                          // (100 - 80) × 0.2 = 104. A flat area has zero detail and stays
                          // unchanged.
                          blue = g5b + blue * val;
                          green = g5g + green * val;
                          red = g5r + red * val;
                          // Results are clamped to 0–255, and the cast to byte then drops the
                          // fraction, so 104.8 is stored as 104.
                          if (blue > 0) { blue = Math.Min(255, blue); }
                          else { blue = Math.Max(0, blue); }
                          if (green > 0) { green = Math.Min(255, green); }
                          else { green = Math.Max(0, green); }
                          if (red > 0) { red = Math.Min(255, red); }
                          else { red = Math.Max(0, red); }
                          pOut[0] = (byte)(red);
                          pOut[1] = (byte)(green);
                          pOut[2] = (byte)(blue);
                      }
                      pIn += 3;
                      pOut += 3;
                  }
                  // Skips the row padding so both pointers start the next row at its first pixel.
                  pIn += dataIn.Stride - w * 3;
                  pOut += dataIn.Stride - w * 3;
              }
              b.UnlockBits(dataIn);
              bmpOut.UnlockBits(dataOut);
              b.Dispose();
              return bmpOut;
          }
          catch
          {
              return null;
          }
      }

      /// <summary>
      /// Strength depends on width alone: 800 or more gives 0.2, 400–799 gives 0.1, 250–399 gives
      /// 0.05, and below 250 gives 0.025.
      /// </summary>
      public float genShareVal(int width, int height)
      {
          if (width >= 800)
          {
              return sharpenI;
          }
          else if (width < 800 && width >= 400)
          {
              return sharpenII;
          }
          else if (width < 400 && width >= 250)
          {
              return sharpenIII;
          }
          else if (width < 250 && width >= 100)
          {
              return sharpenV;
          }
          else if (width < 100)
          {
              return sharpenV;
          }
        
          else
          {
              return sharpenI;
          }
      }

      /// <summary>
      /// 根据输入的宽高编辑图片
      /// </summary>
      /// <param name="srcPath">原图路径</param>
      /// <param name="tagPath">目标路径</param>
      /// <param name="width">目标宽度</param>
      /// <param name="height">目标高度</param>
      /// <param name="backup">是否备份到老照片目录</param>
      /// <param name="sharpen">是否需要锐化</param>
      public void Edit(string srcPath, string tagPath, int width, int height, bool backup, bool sharpen, bool saveDB = true)
      {
          long setsize = 100;
          // A missing source file returns without output or error.
          if (!File.Exists(srcPath))
              return;
          // Square 620 outputs are squeezed under 51,200 bytes, with up to 11 attempts at quality
          // 100, 95 … 50 from the given source.
          if (width == 620 && height == 620)
          {

              //封面主图压缩
              bool haveSuccess = false;

              //使用正确的尺寸来做，减少压缩劳动; 初始压缩为100，如果压缩后的值过大就依次循环减少5

              int chglevel = 100;
              for (int i = 0; i <= 10; i++)
              {
                  DownLoadPhoto.ImageChange editor = new ImageChange();
                  editor.Thumbnail(srcPath, tagPath, 0, width, chglevel, ImageChange.ImgThumbnailType.W, 1);
                  FileInfo fi = new FileInfo(tagPath);
                  // The first attempt under the limit ends the loop; otherwise quality drops by 5
                  // for the next try.
                  if (fi.Length < 51200)
                  {
                      haveSuccess = true;
                      break;
                  }
                  else chglevel -= 5;

                  haveSuccess = false;
              }
              if (!haveSuccess)
              {
                  //如果压缩到100的层级还不够，只能用原始尺寸压缩
                  chglevel = 100;
                  // If quality 50 was still too big, the source becomes the 1000_1000 file named
                  // like tagPath, and up to 19 attempts run at quality 100 down to 10. When
                  // tagPath lacks "0620_0620", the source is tagPath itself. The last attempt
                  // stands even if it is still over the limit.
                  srcPath = tagPath.Replace("0620_0620", "1000_1000");
                  for (int i = 0; i <= 18; i++)
                  {
                      DownLoadPhoto.ImageChange editor = new ImageChange();
                      editor.Thumbnail(srcPath, tagPath, 0, width, chglevel, ImageChange.ImgThumbnailType.W, 1);
                      FileInfo fi = new FileInfo(tagPath);
                      if (fi.Length < 51200)
                      {
                          break;
                      }
                      else chglevel -= 5;
                  }
              }
              
          }
          else if (srcPath.ToUpper().Contains("SEAL"))
          {
              //如果是Size chart 图片则缩小大小时只能保持不变
              int chglevel = 100;
              // Paths containing SEAL in any case get a single pass at quality 100 with no size
              // target; a 620×620 request matches the branch above first.
              DownLoadPhoto.ImageChange editor = new ImageChange();
              editor.Thumbnail(srcPath, tagPath, 0, width, chglevel, ImageChange.ImgThumbnailType.W, 1);
          }
          else if (width == 480 && height == 480)
          {
              //封面主图压缩
              bool haveSuccess = false;

              //使用正确的尺寸来做，减少压缩劳动; 初始压缩为100，如果压缩后的值过大就依次循环减少5

              int chglevel = 100;
              for (int i = 0; i <= 10; i++)
              {
                  DownLoadPhoto.ImageChange editor = new ImageChange();
                  editor.Thumbnail(srcPath, tagPath, 0, width, chglevel, ImageChange.ImgThumbnailType.W, 1);
                  FileInfo fi = new FileInfo(tagPath);
                  // 480×480 follows the same scheme with a 102,400-byte limit and the 0480_0480 to
                  // 1000_1000 fallback.
                  if (fi.Length < 102400)
                  {
                      haveSuccess = true;
                      break;
                  }
                  else chglevel -= 5;

                  haveSuccess = false;
              }
              if (!haveSuccess)
              {
                  //如果压缩到100的层级还不够，只能用原始尺寸压缩
                  chglevel = 100;
                  srcPath = tagPath.Replace("0480_0480", "1000_1000");
                  for (int i = 0; i <= 18; i++)
                  {
                      DownLoadPhoto.ImageChange editor = new ImageChange();
                      editor.Thumbnail(srcPath, tagPath, 0, width, chglevel, ImageChange.ImgThumbnailType.W, 1);
                      FileInfo fi = new FileInfo(tagPath);
                      if (fi.Length < 102400)
                      {
                          break;
                      }
                      else chglevel -= 5;
                  }
              }
          }

          else
          {
              // Any other size goes through the canvas methods: crop or pad to the target aspect,
              // resize, optionally sharpen, then save.
              using (Image oriImg = Image.FromFile(srcPath, true))
              {
                  Image transImg;
                  try
                  {
                      // Copying into a new Bitmap separates the pixels from the file-backed image;
                      // if the copy fails, the original is used directly.
                      transImg = new Bitmap(oriImg);
                  }
                  catch
                  {
                      transImg = oriImg;
                  }
                  // CutAndResize returns a new image on every path, so retImg can be disposed
                  // independently of transImg.
                  Image retImg = CutAndResize(transImg, width, height);
                  // Both arms of the long path test make the same call. Every image is therefore
                  // sharpened with the genShareVal strength when sharpen is true, whatever its
                  // file name.
                  if (sharpen)
                  {
                      //新增详情长图锐化
                      if (!(!srcPath.ToUpper().Contains("XX")
                          && !srcPath.ToUpper().Contains("PAK")
                          && !srcPath.ToUpper().Contains("A6")
                          && !srcPath.ToUpper().Contains("A7")
                          && !srcPath.ToUpper().Contains("B6")
                          && !srcPath.ToUpper().Contains("B7")
                          && !srcPath.ToUpper().Contains("C6")
                          && !srcPath.ToUpper().Contains("C7")
                          && !srcPath.ToUpper().Contains("D6")
                          && !srcPath.ToUpper().Contains("D7")
                          && !srcPath.ToUpper().Contains("E6")
                          && !srcPath.ToUpper().Contains("E7")
                          && !srcPath.ToUpper().Contains("F6")
                          && !srcPath.ToUpper().Contains("F7")
                          && !srcPath.ToUpper().Contains("G6")
                          && !srcPath.ToUpper().Contains("G7")
                          && !srcPath.ToUpper().Contains("H6")
                          && !srcPath.ToUpper().Contains("H7")
                          && !srcPath.ToUpper().Contains("I6"))
                          || srcPath.ToUpper().Contains("I7")
                          )
                      {
                      // KiSharpen receives a fresh copy of retImg, which it disposes, and
                      // SaveImage disposes the sharpened result.
                      using (Image sharpened = KiSharpen(new Bitmap(retImg), genShareVal(width, height)))
                      {
                          SaveImage(sharpened, tagPath);
                          sharpened.Dispose();
                      }
                      }
                      else
                      {
                          using (Image sharpened = KiSharpen(new Bitmap(retImg), genShareVal(width, height)))
                          {
                              SaveImage(sharpened, tagPath);
                              sharpened.Dispose();
                          }
                      }                      
                  }
                  else
                  {
                      // SaveImage disposes retImg here, so the later Dispose call finds it already
                      // released.
                      SaveImage(retImg, tagPath);
                  }
                  retImg.Dispose();
                  oriImg.Dispose();
                  transImg.Dispose();
              }
          }
      }
      #endregion
    }
}
