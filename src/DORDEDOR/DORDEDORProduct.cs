/*
 * Copies a product's photos into the folders of the style it was split into, and stores generated
 * HTML chart content, both through stored procedures on the Tools.tiger13eshopconn connection.
 * checkphoto parses the id into an 11-character style, a 2-character color and an optional
 * PP/WW/ZZ code. It lists the matching files in the productphoto and PhotoSource share folders and
 * finds the split style through GetSplitedProduct. It then copies each file under the split
 * style's folder with its prefix rewritten, and records productphoto copies through savemfstyi.
 * Each failure path logs with the "F" flag and mails the same kind of HTML report to the PhotoJob
 * email roles, while SqlText escapes values placed into SQL text.
 */
using System;
using System.Text;
using System.Data;
using System.IO;
using Tiger.Common;
using System.Xml.Serialization;

namespace UnionMallSync.DORDEDOR
{   
    /// <summary>
    /// 产品数据
    /// </summary>
    public class DORDEDORProduct : Handler, ISyncProduct
    {
        public void DownloadSku(string type)
        {
        }

        /// <summary>
        /// Runs in one pass: check the id, list both source folders, find the split target, then
        /// copy each folder on its own. A bad id or a missing split ends the method early. An empty
        /// folder or a failed file sends a report but does not stop the rest.
        /// </summary>
        public void checkphoto(string styleid)
        {
            Log("开始复制冲图文件:"+styleid);
            string style = string.Empty;
            string color = string.Empty;
            string type = string.Empty;
            // Ids of exactly 13 characters skip this check and leave type empty. Any other length
            // is accepted only when Right(styleid, 2) is PP, WW or ZZ, and that code is kept in
            // type.
            if (styleid.Trim().Length != 13)
            {
                if (Tiger.Common.SystemFunction.Right(styleid, 2).ToString() == "PP" || Tiger.Common.SystemFunction.Right(styleid, 2).ToString() == "WW" || Tiger.Common.SystemFunction.Right(styleid, 2).ToString() == "ZZ")
                {
                    type = Tiger.Common.SystemFunction.Right(styleid, 2);
                }
                else
                {
                    Log("款号不正确:" + styleid, "F");
                    // The report is HTML, with a </br> after each line, and it ends with the
                    // current user name and machine name so the run can be traced.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>拆款自动冲图出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("款号不正确:" + styleid);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:"+System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    // The PhotoJob roles F, T and C supply the first three SendMail arguments, and
                    // every error path below reuses this call and subject.
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("PhotoJob", "F"), Tools.Instance.GetEmailRole("PhotoJob", "T"), Tools.Instance.GetEmailRole("PhotoJob", "C"), "拆款自动冲图出错", sb.ToString());
                    return;
                }
            }
            
            // The trimmed id is split by position: characters 0–10 are the style and 11–12 the
            // color. For example, a 15-character id ending in PP gives the first 11 as style, the
            // next 2 as color, and PP as type.
            style = styleid.Trim().Substring(0, 11);
            color = styleid.Trim().Substring(11, 2);
            string strfrom = @"\\photohost.example\productphoto\" + style + @"\";
            string strto = @"\\photohost.example\PhotoSource\" + style + @"\";
            // productphoto files are matched on the color plus an underscore, and PhotoSource
            // files on phcolr plus the color. When type is set, it replaces the color in both
            // patterns.
            string frompf = color + "_*";
            string frompp = "phcolr" + color + "*";
            if (!String.IsNullOrEmpty(type))
            {
                frompf = type + "_*";
                frompp = "phcolr" + type + "*";
            }
            
            // Both folders are listed before the split lookup, but the lists are only used once
            // that lookup succeeds.
            string[] files = System.IO.Directory.GetFiles(strfrom, frompf);
            string[] filespp = System.IO.Directory.GetFiles(strto, frompp);


            string esstyle = "";
            string escolor = "";
            // The lookup uses the parsed color even when type is set. Only the first row is read,
            // and its esosku is cut the same 11 + 2 way into esstyle and escolor.
            DataTable splitstyle = GetSplitedProduct(style, color);
            if (splitstyle.Rows.Count > 0)
            {
                string SSS=splitstyle.Rows[0]["esosku"].ToString();
                esstyle = SSS.Substring(0, 11);
                escolor = SSS.Substring(11, 2);
            }
            else
            {
                // With no split target there is nowhere to copy to, so the method reports and
                // returns before either folder is copied.
                Log("没有拆款号", "F");
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span>拆款自动冲图出错:");
                sb.AppendLine("</br>");
                sb.AppendLine("款号:" + styleid);
                sb.AppendLine("</br>");
                sb.AppendLine("出错原因:没有拆款号" );
                sb.AppendLine("</br>");
                sb.AppendLine("操作人:" + System.Environment.UserName);
                sb.AppendLine("</br>");
                sb.AppendLine("操作机号:" + System.Environment.MachineName);
                sb.AppendLine("</br>");
                sb.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("PhotoJob", "F"), Tools.Instance.GetEmailRole("PhotoJob", "T"), Tools.Instance.GetEmailRole("PhotoJob", "C"), "拆款自动冲图出错", sb.ToString());
                return;
            }
            Log("ProductPhoto文件数量:"+files.Length.ToString());
            if (files.Length > 0)
            {
                // The target is productphoto under the split style. The folder is created on
                // demand inside the try, so a failure to create it is reported per file.
                string strps = @"\\photohost.example\productphoto\" + esstyle + @"\";
                foreach (string s in files)
                {
                    try
                    {
                        if (!Directory.Exists(strps))
                        {
                            Directory.CreateDirectory(strps);
                        }
                        FileInfo fi = new FileInfo(s);
                        Log("复制:" + fi.FullName);
                        if (String.IsNullOrEmpty(type))
                        {
                            // Without type, the first two characters (the source color) are
                            // swapped for escolor, so AB_1.jpg with escolor CD becomes CD_1.jpg.
                            // Existing targets are overwritten.
                            System.IO.File.Copy(fi.FullName, strps + escolor + fi.Name.Substring(2), true);
                            // The record uses the source style and color, not the split ones, with
                            // the file name cut at its first dot, so AB_1.jpg is saved as AB_1. A
                            // name with no dot makes IndexOf return -1 and Substring throw, which
                            // lands in the catch below.
                            savemfstyi(style, color, fi.Name.Substring(0, fi.Name.IndexOf('.')));
                        }
                        else
                        {
                            // With type, the matched files already begin with type, so the name
                            // stays the same and only the folder changes to the split style.
                            System.IO.File.Copy(fi.FullName, strps + type + fi.Name.Substring(2), true);
                            savemfstyi(style, type, fi.Name.Substring(0, fi.Name.IndexOf('.')));
                        }
                    }
                    catch (Exception x)
                    {
                        // A failure on one file is logged and mailed with the file path and
                        // exception text, and the loop moves on to the next file.
                        Log(x.ToString(), "F");
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>拆款自动冲图出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("款号:" + styleid);
                        sb.AppendLine("</br>");
                        sb.AppendLine("文件:" + s);
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错原因:" + x.ToString());
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + System.Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + System.Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("PhotoJob", "F"), Tools.Instance.GetEmailRole("PhotoJob", "T"), Tools.Instance.GetEmailRole("PhotoJob", "C"), "拆款自动冲图出错", sb.ToString());
                    }
                }
            }
            else
            {
                // An empty productphoto list is reported but does not end the method, so the
                // PhotoSource copies still run.
                Log("原图productphoto没有图片,款号:" + styleid, "F");
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span>拆款自动冲图出错:");
                sb.AppendLine("</br>");
                sb.AppendLine("原图productphoto没有图片,款号:" + styleid);
                sb.AppendLine("</br>");
                sb.AppendLine("操作人:" + System.Environment.UserName);
                sb.AppendLine("</br>");
                sb.AppendLine("操作机号:" + System.Environment.MachineName);
                sb.AppendLine("</br>");
                sb.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("PhotoJob", "F"), Tools.Instance.GetEmailRole("PhotoJob", "T"), Tools.Instance.GetEmailRole("PhotoJob", "C"), "拆款自动冲图出错", sb.ToString());
            }
            Log("PhotoSource文件数量:" + filespp.Length.ToString());
            if (filespp.Length > 0)
            {
                // PhotoSource copies go to the split style's folder there and are not recorded
                // through savemfstyi.
                string strpps = @"\\photohost.example\PhotoSource\" + esstyle + @"\";
                foreach (string ss in filespp)
                {
                    try
                    {
                        if (!Directory.Exists(strpps))
                        {
                            Directory.CreateDirectory(strpps);
                        }
                        FileInfo ffi = new FileInfo(ss);
                        Log("复制:" + ffi.FullName);
                        if (String.IsNullOrEmpty(type))
                        {
                            // Substring(8) drops the six letters of phcolr plus the two-character
                            // color, so phcolrAB01.jpg with escolor CD becomes phcolrCD01.jpg.
                            System.IO.File.Copy(ffi.FullName, strpps + "phcolr" + escolor + ffi.Name.Substring(8), true);
                        }
                        else
                        {
                            // With type, the phcolr-plus-type prefix is rebuilt from the same
                            // parts the file matched on, so the name stays the same.
                            System.IO.File.Copy(ffi.FullName, strpps + "phcolr" + type + ffi.Name.Substring(8), true);
                        }
                    }
                    catch (Exception x)
                    {
                        // Handled the same way as the productphoto loop, except that the report
                        // leaves out the file path.
                        Log(x.ToString(), "F");
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>拆款自动冲图出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("款号:" + styleid);
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错原因:" + x.ToString());
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + System.Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + System.Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("PhotoJob", "F"), Tools.Instance.GetEmailRole("PhotoJob", "T"), Tools.Instance.GetEmailRole("PhotoJob", "C"), "拆款自动冲图出错", sb.ToString());
                    }
                }
            }
            else
            {
                Log("原图PhotoSource没有图片,款号:" + styleid, "F");
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span>拆款自动冲图出错:");
                sb.AppendLine("</br>");
                sb.AppendLine("原图PhotoSource没有图片,款号:" + styleid);
                sb.AppendLine("</br>");
                sb.AppendLine("操作人:" + System.Environment.UserName);
                sb.AppendLine("</br>");
                sb.AppendLine("操作机号:" + System.Environment.MachineName);
                sb.AppendLine("</br>");
                sb.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("PhotoJob", "F"), Tools.Instance.GetEmailRole("PhotoJob", "T"), Tools.Instance.GetEmailRole("PhotoJob", "C"), "拆款自动冲图出错", sb.ToString());
            }
            // Reached whenever the split lookup succeeded, whatever the copy results were.
            Log("复制冲图完成");
    }

        /// <summary>
        /// 查询拆款号
        /// </summary>
        /// <param name="styleId">中文站款号</param>
        /// <param name="colorId">颜色编号</param>
        /// <returns>国内站款号</returns>
        private DataTable GetSplitedProduct(string styleId, string colorId)
        {
            DataTable dt = new DataTable();
            // Calls dordedor_getsplitstyle with both values quoted and escaped. Only Tables[0] of
            // the result is returned, and checkphoto reads its esosku column.
            string sql = string.Format("dordedor_getsplitstyle '{0}','{1}'", SqlText(styleId), SqlText(colorId));
            dt = Tiger.Common.DBClient.GetDBData(sql, Tools.tiger13eshopconn).Tables[0];
            return dt;
        }

        private void savemfstyi(string style,string color,string filename)
        {
            // Passes style and color joined into one value, plus the file name, to
            // dordedor_updatemfstyi. The result of GetDBData is not used.
            string sql = string.Format("dordedor_updatemfstyi '{0}','{1}'", SqlText(style + color), SqlText(filename));
            Tiger.Common.DBClient.GetDBData(sql, Tools.tiger13eshopconn);
        }

        private static string SqlText(string value)
        {
            // Doubling each single quote keeps the value inside its '...' literal, so O'K becomes
            // O''K. Null stays null, which string.Format renders as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Fetches HTML for the style with the SC argument and writes it through
        /// Esjob_gencustomsizechat_html with the fixed CN argument. Any exception, including a null
        /// result reaching Trim, is only logged with its message.
        /// </summary>
        public void GenContentChat(string style)
        {
            Log("开始生成HTML:" + style);
            try
            {
                UnionMallBll.ProductHtmlDesc p = new UnionMallBll.ProductHtmlDesc();
                string desc = p.GetContentChat(style, "SC");
                // Content that is blank or only whitespace skips the database write entirely.
                if (string.IsNullOrEmpty(desc.Trim()))
                {
                    Log("没有HTML代码");
                    return;
                }
                // The quotes are doubled here rather than through SqlText. The N prefix below
                // passes the HTML as a Unicode string literal.
                desc = desc.Replace("'", "''");
                Log("将HTML写入数据库");
                string sql = string.Format("Esjob_gencustomsizechat_html '{0}','{1}',N'{2}'", SqlText(style), "CN", desc);
                Tiger.Common.DBClient.NonQuery(sql, Tools.tiger13eshopconn);
                Log("写入完成");
            }
            catch (Exception ex)
            {
                Log(ex.Message, "F");
            }
        }
    }
}
