using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace UnionMallBll
{
    /// <summary>
    /// What an item page is made of: the detail html, images, size charts and the malls' item
    /// schemas (fields, options, values met, rules).
    /// </summary>
    public partial class UMProductBLL
    {
        #region detail html and images

        /// <summary>
        /// The detail html of a style's colour on the site: the description given (the style's own
        /// when none is given) and the images of the style's colour, in their order.
        /// </summary>
        public static string GetHtmlDesc(string site, string styleID, string colorID, string desc)
        {
            return GetHtmlDesc(site, styleID, colorID, desc, false);
        }

        /// <summary>
        /// As GetHtmlDesc; with isupload the images are the copies already uploaded to the site
        /// where there are any.
        /// </summary>
        public static string GetHtmlDesc(string site, string styleID, string colorID, string desc, bool isupload)
        {
            string text = string.IsNullOrEmpty(desc) ? Instance.GetStyleDesc(styleID) : desc;
            DataTable images = Query("select i.url, coalesce(m.newurl, '') as newurl from um_styleimage i left join um_imagemap m on m.site = @site and m.srcurl = i.url"
                + " where i.style = @style and (@colr = '' or i.colr in (@colr, '')) and i.market in ('', @site) order by i.colr, i.seq",
                P("@site", site), P("@style", StyleOf(styleID)), P("@colr", colorID ?? ""));
            // A site's mobile detail (site_MOBILE) is its images alone: their files, '|'-separated.
            if (site.EndsWith("_MOBILE"))
            {
                List<string> files = new List<string>();
                foreach (DataRow r in images.Rows)
                    files.Add(r["url"].ToString());
                return string.Join("|", files.ToArray());
            }
            StringBuilder html = new StringBuilder();
            html.Append("<div>").Append(text).Append("</div>");
            foreach (DataRow r in images.Rows)
            {
                string url = isupload && r["newurl"].ToString().Length > 0 ? r["newurl"].ToString() : r["url"].ToString();
                html.Append("<p><img src=\"").Append(url).Append("\" /></p>");
            }
            return html.ToString();
        }

        /// <summary>
        /// The detail html of a style's colour for Vjia.
        /// </summary>
        public static string GetHtmlDescByVjia(string site, string styleID, string colorID, string desc)
        {
            return GetHtmlDesc(site, styleID, colorID, desc, false);
        }

        /// <summary>
        /// The copy of an image already uploaded to AliExpress, "" when there is none.
        /// </summary>
        public string ALIEXPRESS_getImagesrc(string srcUrl)
        {
            return UionMall_getImagesrc(srcUrl, "AliExpress");
        }

        public void ALIEXPRESS_updateUploadIamge(string srcUrl, string newUrl)
        {
            UionMall_updateUploadIamge(srcUrl, newUrl, "AliExpress");
        }

        /// <summary>
        /// The copy of an image already uploaded to the site, "" when there is none.
        /// </summary>
        public string UionMall_getImagesrc(string srcUrl, string site)
        {
            return Text("select newurl from um_imagemap where site = @site and srcurl = @src", P("@site", site), P("@src", srcUrl));
        }

        /// <summary>
        /// Keeps the copy of an image uploaded to the site, so that later runs reuse it.
        /// </summary>
        public void UionMall_updateUploadIamge(string srcUrl, string newUrl, string site)
        {
            Exec("insert into um_imagemap (site, srcurl, newurl) values (@site, @src, @new) on conflict (site, srcurl) do update set newurl = excluded.newurl",
                P("@site", site), P("@src", srcUrl), P("@new", newUrl));
        }

        /// <summary>
        /// The ids of the images a channel has of a type and item, comma separated.
        /// </summary>
        public string GetImageids(int channel, string imageType, string para)
        {
            return string.Join(",", Column("select imageid from um_imageid where channel = @channel and imagetype = @type and para = @para order by imageid",
                P("@channel", channel), P("@type", imageType), P("@para", para)).ToArray());
        }

        /// <summary>
        /// Forgets the images a channel has of a type and item (or only the one id given).
        /// </summary>
        public void DelImageids(int channel, string imageType, string para, string imageID)
        {
            Exec("delete from um_imageid where channel = @channel and imagetype = @type and para = @para and (@id = '' or imageid = @id)",
                P("@channel", channel), P("@type", imageType), P("@para", para), P("@id", imageID ?? ""));
        }

        /// <summary>
        /// The links of the seals (appliques) shown with the style on the site.
        /// </summary>
        public string[] getStyleSealLink(string site, string styleID)
        {
            return Column("select link from um_styleseal where site = @site and style = @style order by link", P("@site", site), P("@style", StyleOf(styleID))).ToArray();
        }

        /// <summary>
        /// The images of a style's colour for a market, in their order.
        /// </summary>
        public string[] GetShopeeImgURl(string styleID, string colorID, string market)
        {
            return Column("select url from um_styleimage where style = @style and colr = @colr and market = @market order by seq",
                P("@style", StyleOf(styleID)), P("@colr", colorID), P("@market", market)).ToArray();
        }

        /// <summary>
        /// Whether the picture of that size is to carry the site's watermark.
        /// </summary>
        public bool checkwartermark(string picName, string picSize, string site)
        {
            return Exists("select 1 from um_watermark where site = @site and picname = @name and picsize = @size", P("@site", site), P("@name", picName), P("@size", picSize));
        }

        #endregion

        #region size charts

        /// <summary>
        /// The size chart of a style: a row per size and field (sizeid, field, value).
        /// </summary>
        public DataTable GenSizeChartDt(string styleID)
        {
            return Query("select sizeid, field, value from um_sizechart where style = @style order by sizeid, field", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The value of a size and field in a size chart read by GenSizeChartDt, "" when it has none.
        /// </summary>
        public string GetSizeChart(DataTable chart, string sizeID, string field)
        {
            foreach (DataRow r in chart.Rows)
            {
                if (r["sizeid"].ToString() == sizeID && r["field"].ToString() == field)
                    return r["value"].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// The size chart of a style as a table: a row per size, 码数 the size name and a column per
        /// field; null when the style has none.
        /// </summary>
        public DataTable GetSizeChart(string styleID)
        {
            DataTable rows = Query("select c.sizeid, coalesce(s.sizename, c.sizeid) as sizename, c.field, c.value from um_sizechart c"
                + " left join lateral (select sizename from um_skun where style = c.style and sizeid = c.sizeid limit 1) s on true where c.style = @style order by c.sizeid",
                P("@style", StyleOf(styleID)));
            if (rows.Rows.Count == 0)
                return null;
            DataTable chart = new DataTable();
            chart.Columns.Add("码数");
            Dictionary<string, DataRow> sizes = new Dictionary<string, DataRow>();
            foreach (DataRow r in rows.Rows)
            {
                string field = r["field"].ToString();
                if (!chart.Columns.Contains(field))
                    chart.Columns.Add(field);
                DataRow row;
                if (!sizes.TryGetValue(r["sizeid"].ToString(), out row))
                {
                    row = chart.NewRow();
                    row["码数"] = r["sizename"].ToString();
                    chart.Rows.Add(row);
                    sizes.Add(r["sizeid"].ToString(), row);
                }
                row[field] = r["value"].ToString();
            }
            return chart;
        }

        /// <summary>
        /// The html of the style's size chart type, "" when it has none.
        /// </summary>
        public string GetSizeChartType(string styleID)
        {
            return Text("select sizecharttype from um_style where style = @style", P("@style", StyleOf(styleID)));
        }

        /// <summary>
        /// The id of the site's size template named after the style's size group, "-1" when there is none.
        /// </summary>
        public string GenSizeTemplateID(string site, string styleID)
        {
            string id = Text("select t.templateid from um_sizetemplate t join um_style s on s.sizegroup = t.name where t.site = @site and s.style = @style limit 1",
                P("@site", site), P("@style", StyleOf(styleID)));
            return id.Length == 0 ? "-1" : id;
        }

        /// <summary>
        /// Keeps a size template of the site (added or renewed).
        /// </summary>
        public void SaveSizeMappingTemplate(string site, int templateID, string name, string content)
        {
            Exec("insert into um_sizetemplate (site, templateid, name, content) values (@site, @id, @name, @content)"
                + " on conflict (site, templateid) do update set name = excluded.name, content = excluded.content",
                P("@site", site), P("@id", templateID), P("@name", name), P("@content", content ?? ""));
        }

        /// <summary>
        /// The size key and size group value of the style's size group in the category (for the
        /// colour, 00 all): two items, none when the category has no such group.
        /// </summary>
        public List<string> GetSizeGroupKey(string categoryID, string styleID, string colorID)
        {
            DataTable dt = Query("select g.sizekey, g.groupvalue from um_sizegroup g join um_style s on s.sizegroup = g.sizegroup where g.cateid = @cate and s.style = @style and g.colr = @colr limit 1",
                P("@cate", categoryID), P("@style", StyleOf(styleID)), P("@colr", colorID));
            List<string> list = new List<string>();
            if (dt.Rows.Count > 0)
            {
                list.Add(dt.Rows[0]["sizekey"].ToString());
                list.Add(dt.Rows[0]["groupvalue"].ToString());
            }
            return list;
        }

        /// <summary>
        /// The measuring image of the style's size group in the category, "" when there is none.
        /// </summary>
        public string GetSizeMeasureImage(string categoryID, string styleID)
        {
            return Text("select g.measureimg from um_sizegroup g join um_style s on s.sizegroup = g.sizegroup where g.cateid = @cate and s.style = @style and g.measureimg <> '' limit 1",
                P("@cate", categoryID), P("@style", StyleOf(styleID)));
        }

        #endregion

        #region the malls' item schemas

        /// <summary>
        /// Keeps a field of a category's item schema.
        /// </summary>
        public void SaveField(string categoryID, string fieldID, string fieldType, string fieldName, string required)
        {
            Exec("insert into um_schemafield (cateid, fieldid, ftype, fname, required) values (@cate, @field, @type, @name, @required)"
                + " on conflict (cateid, fieldid) do update set ftype = excluded.ftype, fname = excluded.fname, required = excluded.required",
                P("@cate", categoryID), P("@field", fieldID), P("@type", fieldType), P("@name", fieldName ?? ""), P("@required", required ?? ""));
        }

        /// <summary>
        /// Keeps an option (a sub field) of a field of a category's item schema.
        /// </summary>
        public void SaveOption(string categoryID, string fieldID, string optionName, string optionID)
        {
            Exec("insert into um_schemaoption (cateid, fieldid, oname, oid) values (@cate, @field, @name, @id) on conflict (cateid, fieldid, oid) do update set oname = excluded.oname",
                P("@cate", categoryID), P("@field", fieldID), P("@name", optionName ?? ""), P("@id", optionID));
        }

        /// <summary>
        /// Keeps a default value a field of the category was met with (once).
        /// </summary>
        public void SaveValueConfig(string categoryID, string fieldID, string value)
        {
            Exec("insert into um_valueconfig (cateid, fieldid, vtype, value) select @cate, @field, 'default', @value"
                + " where not exists (select 1 from um_valueconfig where cateid = @cate and fieldid = @field and value = @value)",
                P("@cate", categoryID), P("@field", fieldID), P("@value", value ?? ""));
        }

        /// <summary>
        /// How a field of the category is filled: table 0 the field's rows (Type, Rule, Value),
        /// table 1 those of all the category's fields (with fieldid).
        /// </summary>
        public DataSet GetValueConfig(string categoryID, string fieldID)
        {
            return QuerySet("select vtype as \"Type\", vrule as \"Rule\", value as \"Value\" from um_valueconfig where cateid = @cate and fieldid = @field;"
                + " select fieldid, vtype as \"Type\", vrule as \"Rule\", value as \"Value\" from um_valueconfig where cateid = @cate order by fieldid",
                P("@cate", categoryID), P("@field", fieldID));
        }

        /// <summary>
        /// Keeps the item rule (schema xml) a mall gave for the style's item.
        /// </summary>
        public void SaveItemRuleXml(string site, string styleID, string productID, string ruleXml)
        {
            Exec("insert into um_itemrule (site, style, productid, rulexml) values (@site, @style, @product, @xml)"
                + " on conflict (site, style) do update set productid = excluded.productid, rulexml = excluded.rulexml, modifytime = now()",
                P("@site", site), P("@style", styleID), P("@product", productID ?? ""), P("@xml", ruleXml ?? ""));
        }

        /// <summary>
        /// The product rule (schema xml) kept for the category, "" when none is.
        /// </summary>
        public string GetProductRuleXml(string categoryID)
        {
            return Text("select productrule from um_categoryrule where categoryid = @cate", P("@cate", categoryID));
        }

        /// <summary>
        /// The key of a detail module (mainhtml, suit, title, ...) in the category's schema.
        /// </summary>
        public string GetTBDescModKey(string categoryID, string module)
        {
            return Text("select modkey from um_descmodule where cateid = @cate and module = @module", P("@cate", categoryID), P("@module", module));
        }

        /// <summary>
        /// The property values (umppid, umopid) to take off the items of the category.
        /// </summary>
        public DataSet GetDeletePropertysBytaobao(string categoryID)
        {
            return QuerySet("select umppid, umopid from um_deleteprop where cateid = @cate", P("@cate", categoryID));
        }

        /// <summary>
        /// The property value (pid:vid|) of a SKU's colour (type 1) or size (type 2) in the category,
        /// by the SKU's colour or size name; "" when the category has no such value.
        /// </summary>
        public string GetPropsBuyQQ(string skunID, int type, string categoryID)
        {
            string name = Text("select case when @type = 1 then colrname else sizename end from um_skun where skun = @skun", P("@type", type), P("@skun", skunID));
            return GetPropsBuyQQ(categoryID, name, type, skunID);
        }

        /// <summary>
        /// The property value (pid:vid|) named so of the colour (type 1) or size (type 2) property of
        /// the category; "" when there is none.
        /// </summary>
        public string GetPropsBuyQQ(string categoryID, string name, int type, string skunID)
        {
            return Text("select o.propertyid || ':' || o.optionid || '|' from um_propertyoption o join um_property p on p.site = o.site and p.categoryid = o.categoryid and p.propertyid = o.propertyid"
                + " where o.categoryid = @cate and p.issalesproperty = 'Y' and (p.iscolorproperty = 'Y') = (@type = 1) and (o.name = @name or o.alias = @name) limit 1",
                P("@cate", categoryID), P("@type", type), P("@name", name ?? ""));
        }

        /// <summary>
        /// The site's category chosen for an ERP category and its keyword: CagID, KeyWord.
        /// </summary>
        public DataTable GetIDandKeyword(string site, string categoryID)
        {
            return Query("select cagid as \"CagID\", keyword as \"KeyWord\" from um_categorymap where site = @site and cateid = @cate", P("@site", site), P("@cate", categoryID));
        }

        #endregion
    }
}
