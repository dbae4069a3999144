using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using Tiger.Common;

namespace UnionMallBll
{
    /// <summary>
    /// The descriptions of a style for the malls (the maker's UnionMallBll), written from their
    /// callers: the lists of its description images (um_styleimage), its size chart as html
    /// (um_sizechart), its description lines by language, and the malls' copies of its images
    /// (um_imagemap: a local image and the url a site keeps it under).
    /// </summary>
    public class ProductHtmlDesc
    {
        private static readonly ProductHtmlDesc instance = new ProductHtmlDesc();

        public static ProductHtmlDesc Instance
        {
            get { return instance; }
        }

        private string site = string.Empty;
        private string styleID = string.Empty;
        private string colorID = string.Empty;
        private string market = string.Empty;

        public ProductHtmlDesc()
        {
        }

        /// <summary>
        /// A description of the style for the site (or language), colour and market.
        /// </summary>
        public ProductHtmlDesc(string site, string styleID, string colorID, string market)
        {
            this.site = site;
            this.styleID = styleID;
            this.colorID = colorID;
            this.market = market;
        }

        private static string StyleOf(string styleID)
        {
            return styleID.Length > 11 ? styleID.Substring(0, 11) : styleID;
        }

        private static DataTable Query(string sql, params SqlParameter[] paras)
        {
            return DBClient.GetDBData(sql, paras, UMTools.tiger13eshopconn).Tables[0];
        }

        private static string Text(string sql, params SqlParameter[] paras)
        {
            object value = DBClient.GetScalar(sql, paras, UMTools.tiger13eshopconn);
            return value == null || value == DBNull.Value ? string.Empty : value.ToString();
        }

        /// <summary>
        /// The description images of the style (of one colour when given), those kept for the
        /// market first when it has its own, in their order.
        /// </summary>
        private static List<string> StyleImages(string styleID, string colorID, string market)
        {
            DataTable dt = Query("select url from um_styleimage where style = @style and (@colr = '' or colr = @colr)"
                + " and market = case when exists (select 1 from um_styleimage where style = @style and market = @market) then @market else '' end order by colr, seq",
                new SqlParameter("@style", StyleOf(styleID)), new SqlParameter("@colr", colorID ?? ""), new SqlParameter("@market", market ?? ""));
            List<string> list = new List<string>();
            foreach (DataRow r in dt.Rows)
                list.Add(r["url"].ToString());
            return list;
        }

        #region 描述图片

        /// <summary>
        /// The description images of the style as the mobile page of the site shows them.
        /// </summary>
        public List<string> GenTaobaomobilidesc_old(string site, string styleID)
        {
            return StyleImages(styleID, "", site);
        }

        /// <summary>
        /// The description images of the style for the site's wireless page.
        /// </summary>
        public List<string> GenTaobaomobilidesc(string site, string styleID)
        {
            return StyleImages(styleID, "", site);
        }

        /// <summary>
        /// The description images of the style listed under another item (a split style): the
        /// item's own when it has them, else the style's.
        /// </summary>
        public List<string> GenTaobaomobilidesc(string site, string styleID, string itemStyleID)
        {
            List<string> list = string.IsNullOrEmpty(itemStyleID) ? new List<string>() : StyleImages(itemStyleID, "", site);
            return list.Count > 0 ? list : StyleImages(styleID, "", site);
        }

        /// <summary>
        /// The style's mobile detail images joined by ';'.
        /// </summary>
        public string GenTBC2CMobileDetail(string styleID)
        {
            return string.Join(";", StyleImages(styleID, "", "").ToArray());
        }

        /// <summary>
        /// The image kept for the style's Double 11 listing (the Taobao11 setting); empty when none.
        /// </summary>
        public string GetTmall20161111SuggestStyleImage(string styleID)
        {
            return Text("select svalue from um_stylesetting where style = @style and skey = 'Taobao11' order by site limit 1", new SqlParameter("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The images of a colour of the style as html, each at the width.
        /// </summary>
        public string GetProductDetailImage(string colorID, string styleID, string width)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string url in StyleImages(styleID, colorID, ""))
                sb.AppendFormat("<img src=\"{0}\" width=\"{1}\" />", url, width);
            return sb.ToString();
        }

        #endregion

        #region 尺码表

        /// <summary>
        /// The style's size chart as an html table: a row per field, a column per size.
        /// </summary>
        private static string SizeChart(string styleID, string width, bool withHead)
        {
            DataTable dt = Query("select c.sizeid, coalesce(k.sizename, c.sizeid) as sizename, c.field, c.value from um_sizechart c"
                + " left join (select distinct sizeid, sizename from um_skun where style = @style) k on k.sizeid = c.sizeid where c.style = @style order by c.sizeid, c.field",
                new SqlParameter("@style", StyleOf(styleID)));
            if (dt.Rows.Count == 0)
                return string.Empty;
            List<string> sizes = new List<string>();
            List<string> names = new List<string>();
            List<string> fields = new List<string>();
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (DataRow r in dt.Rows)
            {
                string size = r["sizeid"].ToString(), field = r["field"].ToString();
                if (!sizes.Contains(size))
                {
                    sizes.Add(size);
                    names.Add(r["sizename"].ToString());
                }
                if (!fields.Contains(field))
                    fields.Add(field);
                values[size + "|" + field] = r["value"].ToString();
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(string.IsNullOrEmpty(width) ? "<table>" : "<table width=\"" + width + "\">");
            if (withHead)
            {
                sb.Append("<tr><th></th>");
                foreach (string name in names)
                    sb.Append("<th>" + name + "</th>");
                sb.Append("</tr>");
            }
            foreach (string field in fields)
            {
                sb.Append("<tr><td>" + field + "</td>");
                foreach (string size in sizes)
                {
                    string v;
                    sb.Append("<td>" + (values.TryGetValue(size + "|" + field, out v) ? v : "") + "</td>");
                }
                sb.Append("</tr>");
            }
            sb.Append("</table>");
            return sb.ToString();
        }

        /// <summary>
        /// The style's size chart as html; withHead puts the sizes' names on the first row.
        /// </summary>
        public string GetSizeCharHtml(string styleID, bool withHead)
        {
            return SizeChart(styleID, "", withHead);
        }

        /// <summary>
        /// The style's size chart as html at the width.
        /// </summary>
        public string GetOldSize(string styleID, string width)
        {
            return SizeChart(styleID, width, true);
        }

        #endregion

        #region 描述文字

        /// <summary>
        /// The style's English description lines: tllval the label (fabric, weave, ...), tlvalu the text.
        /// </summary>
        public DataTable StyleDescDtEn(string styleID)
        {
            return Query("select tllval, tlvalu from um_styledescline where style = @style and lang = 'EN' order by seq, tllval",
                new SqlParameter("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The style's description in the language (SC, TC, EN, ...) as html; empty when it has none.
        /// </summary>
        public string GetContentChat(string styleID, string lang)
        {
            return Text("select styledesc from um_stylelang where style = @style and lang = @lang", new SqlParameter("@style", StyleOf(styleID)), new SqlParameter("@lang", lang));
        }

        #endregion

        #region 图片地址

        /// <summary>
        /// The url a site keeps a local image under; empty when it has none.
        /// </summary>
        public string GethavePhotoURL(string path, int channel, string market)
        {
            return Text("select newurl from um_imagemap where site = @site and srcurl = @srcurl", new SqlParameter("@site", channel.ToString()), new SqlParameter("@srcurl", path));
        }

        /// <summary>
        /// Keeps the url a site gave a local image, under its local path and its web path.
        /// </summary>
        public void SavePhotoURL(string path, string url, string webPath, int channel)
        {
            foreach (string src in new string[] { path, webPath })
            {
                if (string.IsNullOrEmpty(src))
                    continue;
                DBClient.NonQuery("insert into um_imagemap (site, srcurl, newurl) values (@site, @srcurl, @newurl) on conflict (site, srcurl) do update set newurl = excluded.newurl",
                    new SqlParameter[] { new SqlParameter("@site", channel.ToString()), new SqlParameter("@srcurl", src), new SqlParameter("@newurl", url) }, UMTools.tiger13eshopconn);
            }
        }

        /// <summary>
        /// The link of a local image for Paipai's shop: the url Paipai keeps it under, else its
        /// path on the image server.
        /// </summary>
        public string UploadPhoto_paipai(string path, string localCode)
        {
            string url = Text("select newurl from um_imagemap where site = 'PAIPAI' and srcurl = @srcurl", new SqlParameter("@srcurl", path));
            if (url.Length > 0)
                return url;
            string webPath = path.Trim();
            if (webPath.StartsWith("\\\\"))
                webPath = webPath.Substring(2);
            return "http://images.e-selbevo.example/" + webPath.Replace("\\", "/").TrimStart('/');
        }

        /// <summary>
        /// The local file of an image the site shows at the url; empty when it has none on disk.
        /// </summary>
        public string GetAmazonImagefile(string site, string url)
        {
            string file = Text("select srcurl from um_imagemap where site = @site and newurl = @newurl", new SqlParameter("@site", site), new SqlParameter("@newurl", url));
            return file.Length > 0 && File.Exists(file) ? file : string.Empty;
        }

        #endregion
    }
}
