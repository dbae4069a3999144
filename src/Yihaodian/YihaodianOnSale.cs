/*
 * Crawls a mall's search listing for products on sale and reads hidden fields on each product page
 * to get a SKU code, a list price and a promotion flag. It then reconciles the result with the
 * channel's stored sale tags and prices. DownLoad runs downAll, which gets product URLs from
 * getAllLink (the page count from totalPage, then each listing page) and calls getSkunInfo for
 * each URL. Every page fetch goes through GetUrlStr, which makes up to three attempts and rethrows
 * the last error. A SKU code comes either from an existing mapping of the mall code or from an
 * 11-digit style in the product name, passed through conSkun.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnionMallBll;
using System.Web;
using System.Net;
using Tiger.Common;

namespace UnionMallSync.Yihaodian
{
    /// <summary>
    /// 下载一号店在售商品。
    /// </summary>
    public class YihaodianOnSale : Handler ,ISyncOnSale 
    {

        #region 字段

        /// <summary>
        /// The mall ID keys the price records and the SKU lookups, while channelID, a string, keys
        /// the sale tags.
        /// </summary>
        private string union_mall_ID = YihaodianSetting.UNION_MALL_ID;
        private string channelID = YihaodianSetting.UNION_MALL_ChannelID.ToString();
        /// <summary>
        /// GetUrlStr replaces this with a new proxy on every call, so the field only ever holds the
        /// proxy of the latest fetch.
        /// </summary>
        Tiger.Web.SimpleProxy _px = null;
        /// <summary>
        /// GetUrlStr fills {0} with the page number through string.Format; the rest of the address
        /// is used as it stands.
        /// </summary>
        string GIOUrlPattern = @"http://search.yihaodian.com/s/c0-b0-a-s1-v0-p{0}-price-k%E4%BD%90%E4%B8%B9%E5%A5%B4";
        /// <summary>
        /// Group 1 is the page count shown on the listing page, which totalPage parses.
        /// </summary>
        Regex totalPagePattern = new Regex(@"<li class=""latestnewtotalpage"">共(\d+)页</li>");
        /// <summary>
        /// Group 1 captures a product URL (a numeric ID with an optional underscore part) from each
        /// listing link; getAllLink collects every match.
        /// </summary>
        Regex urlr = new Regex(@"<a\s+id=""pdlink2_\d+_?\d*""\s+href=""(http://www.yihaodian.com/product/\d+_?\d*)""\s+target=""_blank""\s+title="".+?""");
        /// <summary>
        /// Matches one run of five hidden inputs per product variant. Groups 1 and 2 are the two
        /// parts of the first input's id, which getSkunInfo uses as colour and size ids. Group 3 is
        /// the name, group 4 the numeric code and group 5 the digits-only list price.
        /// </summary>
        Regex skunInfor = new Regex(@"<input\s+id=""product_(.+?)_(.+?)""\s+type=""hidden""\s+value=""\d+""/>\s+<input\s+id=""product_\d+_name""\s+value=""(.+?)""\s+type=""hidden""/>\s+<input\s+id=""product_\d+_code""\s+value=""(\d+)""\s+type=""hidden""/>\s+<input\s+id=""product_\d+_listPrice""\s+value=""(\d+)""\s+type=""hidden""/>");
        /// <summary>
        /// skun和价格和是否折扣
        /// </summary>
        public struct skunInfo { public string skun; public float price; public string type; };
        #endregion

        #region ISyncOnSale 成员
        /// <summary>
        /// This is the entry point of the sync interface. The crawl and the database update run
        /// synchronously in downAll, and any fetch that fails three times propagates out of here.
        /// </summary>
        public void DownLoad()
        {
            downAll();
        }

        #endregion



        #region 爬虫方法
        /// <summary>
        /// Returns 0 when the page count marker is missing, and then no listing pages are scanned.
        /// </summary>
        private int totalPage(string val_urlPattern)
        {
            // Page 1 is fetched here only to read the count; getAllLink fetches it again when it
            // collects links.
            string pageSource = GetUrlStr(val_urlPattern, 1);
            int page = 0;
            Match match = totalPagePattern.Match(pageSource);
            if (match.Success)
            {
                page = int.Parse(match.Groups[1].Value);
            }
            return page;
        }

        private void downAll()
        {
            // Every variant from every product page is collected before any tag or price is
            // changed, so a failed fetch partway leaves the stored tags as they were.
            List<skunInfo> newData = new List<skunInfo>();
            List<string> urlAll = new List<string>();
            urlAll = getAllLink(GIOUrlPattern);

            foreach (string url in urlAll)
            {
                newData.AddRange(getSkunInfo(url));
            }
            #region storeDB

            System.Data.DataTable TagSL = new System.Data.DataTable();

            // These are the codes currently tagged SLTAG for the channel; whatever is still in
            // DBSL after the loop below was not seen in this crawl. A null table counts as no
            // codes.
            TagSL = UnionMallBll.UMOnSaleBLL.Instance.SelectTagSaleOnChannel(channelID, "", "SLTAG");
            List<string> DBSL = new List<string>();
            if (TagSL != null)
            {
                foreach (System.Data.DataRow dbslRow in TagSL.Rows)
                {
                    DBSL.Add(dbslRow[0].ToString());
                }
            }
            // The same for SLENT, the tag used for entries of type "1".
            TagSL = UnionMallBll.UMOnSaleBLL.Instance.SelectTagSaleOnChannel(channelID, "", "SLENT");
            List<string> DBEL = new List<string>();
            if (TagSL != null)
            {
                foreach (System.Data.DataRow dbelRow in TagSL.Rows)
                {
                    DBEL.Add(dbelRow[0].ToString());
                }
            }
            // A code that is already tagged is taken off its pending list so it survives, and a
            // new code gets its tag; in both cases a price row is written with the current time. A
            // code seen twice in one crawl is tagged again on its second occurrence, because the
            // first occurrence already took it off the list.
            foreach (skunInfo temp in newData)
            {

                if (temp.type == "0")
                {
                    if (DBSL.Contains(temp.skun))
                    {
                        DBSL.Remove(temp.skun);
                    }
                    else
                    {
                        UnionMallBll.UMOnSaleBLL.Instance.AddTagSaleOnChannel(channelID, temp.skun, "SLTAG");
                    }
                    // Type "0" prices are stored with an empty style argument and type "1" prices
                    // with "promo"; the removals below pass the same values.
                    UnionMallBll.UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(union_mall_ID, temp.skun, temp.price.ToString(), "", DateTime.Now.ToString());
                }
                else
                {
                    if (DBEL.Contains(temp.skun))
                    {
                        DBEL.Remove(temp.skun);
                    }
                    else
                    {
                        UnionMallBll.UMOnSaleBLL.Instance.AddTagSaleOnChannel(channelID, temp.skun, "SLENT");
                    }
                    UnionMallBll.UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(union_mall_ID, temp.skun, temp.price.ToString(), "promo", DateTime.Now.ToString());
                }
            }

            // An empty crawl leaves these lists full, so every stored tag and price for the channel
            // is removed; a failed fetch throws before this.
            foreach (string removeTemp in DBSL)
            {
                UnionMallBll.UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(channelID, removeTemp, "SLTAG");
                UnionMallBll.UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(union_mall_ID, removeTemp, "", DateTime.Now.ToString());
            }

            foreach (string remvoeTemp in DBEL)
            {
                UnionMallBll.UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(channelID, remvoeTemp, "SLENT");
                UnionMallBll.UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(union_mall_ID, remvoeTemp, "promo", DateTime.Now.ToString());
            }

            #endregion

        }

        /// <summary>
        /// 取得字符串
        /// </summary>
        /// <param name="url">待请求的url地址</param>
        /// <param name="page">页数</param>
        /// <returns></returns>
        private string GetUrlStr(string url, int page)
        {
            _px = new Tiger.Web.SimpleProxy();
            string errMsg = string.Empty;

            #region 取得网页
            // string.Format puts page into {0}; a URL without a placeholder, such as a product URL
            // passed with page 0, comes back unchanged.
            url = string.Format(url, page);
            StringBuilder s = new StringBuilder();

            // A status of 500 or above is turned into a WebException so that it is retried like a
            // network error; any other status GetResource returns is read as the page. The third
            // failure rethrows, so a failed fetch never yields an empty string.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    HttpWebResponse myResp = _px.GetResource(url);
                    if ((int)myResp.StatusCode >= 500) throw new WebException(url + " " + (int)myResp.StatusCode);
                    System.IO.Stream respStream = myResp.GetResponseStream();
                    System.IO.StreamReader readerHtmlstringBuilder = new System.IO.StreamReader(respStream);
                    string tempLine = readerHtmlstringBuilder.ReadToEnd();
                    // The trimmed body is appended once, and the break that follows ends the
                    // retries on the first success.
                    if (tempLine != null) s.Append(tempLine.Trim());
                    respStream.Close();
                    break;
                }
                catch (Exception ex)
                {
                    errMsg = ex.Message;
                    if (i == 2) throw;
                }
            }
            #endregion

            return s.ToString();
        }


        /// <summary>
        /// 精确定位下链接位置。
        /// </summary>
        /// <param name="val_urlPattern">模式串：http://search.yihaodian.com/s/c0-b0-a-s1-v0-p{0}-price-k%E4%BD%90%E4%B8%B9%E5%A5%B4 注意：{0}是页数的形式参数。</param>
        /// <returns></returns>
        private List<string> getAllLink(string val_urlPattern)
        {
            List<string> result = new List<string>();
            int page = totalPage(val_urlPattern);
            // Pages run from 1 to the count inclusive, so a listing showing 共3页 gets pages 1, 2
            // and 3, and a count of 0 returns an empty list. Links keep page order and are not
            // de-duplicated, so a product listed twice is fetched and reported twice.
            for (int i = 1; i <= page; i++)
            {
                string pagesou = GetUrlStr(val_urlPattern, i);
                Match m = urlr.Match(pagesou);
                while (m.Success)
                {
                    string href = m.Groups[1].Value.Trim();
                    result.Add(href);
                    m = m.NextMatch();
                }
            }
            return result;
        }

        /// <summary>
        /// 组成新的skun，转换尺码
        /// </summary>
        /// <param name="style"></param>
        /// <param name="color"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private string conSkun(string style, string color, string size)
        {
            // Returns style alone when either colour or size is empty, and the three joined
            // otherwise. For example, an 11-digit style with a 2-char colour and a 2-char size
            // gives the 15 characters that getSkunInfo checks for, while an empty colour gives
            // just the 11-digit style.
            string result = color == string.Empty ? style : size == string.Empty ? style : style + color + size;
            return result;
        }

        /// <summary>
        /// Reads one product page and returns one entry per kept variant; page 0 is passed so that
        /// GetUrlStr fetches the URL as is.
        /// </summary>
        private List<skunInfo> getSkunInfo(string val_url)
        {
            List<skunInfo> info = new List<skunInfo>();

            string pagesou = GetUrlStr(val_url, 0);
            Match m2 = skunInfor.Match(pagesou);
            while (m2.Success)
            {
                string colorPID = string.Empty; string sizePid = string.Empty;
                float price = 0;
                string merchantSKUid = string.Empty;
                string style = string.Empty; string size = string.Empty;
                string _tag = "0";
                string regexText = string.Empty;
                colorPID = m2.Groups[1].Value.Trim(); sizePid = m2.Groups[2].Value.Trim();

                // A variant is kept only when a hidden size_map input for its first id has a value
                // containing its second id; other matches are skipped without an entry.
                Regex regex_color = new Regex(@"<input\s+type=""hidden""\s+id=""size_map_" + colorPID + @"""\s+value="".*;?" + sizePid + @";?.*?""/>");
                if (!regex_color.IsMatch(pagesou))
                {
                    m2 = m2.NextMatch();
                    continue;
                }

                string appellation = m2.Groups[3].Value.Trim();
                // An entry whose name contains this marker gets type "1" and is stored under SLENT
                // with "promo"; every other entry is "0".
                if (appellation.Contains("【norverex】")) _tag = "1";

                merchantSKUid = m2.Groups[4].Value.Trim();

                // A code already mapped for this mall wins. The first row of length 15 is used as
                // is, and a 12-char row is widened by inserting "001" after its eighth character,
                // so ABCDEFGHWXYZ becomes ABCDEFGH001WXYZ. If no row has either length, the entry
                // is still added with an empty code.
                System.Data.DataTable oldSKUN = UnionMallBll.UMOrderBLL.Instance.GetSkunByMallCode(merchantSKUid, union_mall_ID);
                if (oldSKUN.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow dr in oldSKUN.Rows)
                    {
                        string skunTemp = dr["ukgsku"].ToString();
                        if (skunTemp.Length == 15)
                        {
                            regexText = skunTemp;
                            break;
                        }
                        else if (skunTemp.Length == 12)
                        {
                            regexText = skunTemp.Substring(0, 8) + "001" + skunTemp.Substring(8, 4);
                            break;
                        }
                    }
                }
                else
                {
                    // Without a mapping, the first run of 11 digits in the name is the style; a
                    // name without one skips the variant.
                    Regex mm = new Regex(@"(\d{11})");
                    if (mm.IsMatch(appellation))
                    {
                        style = mm.Match(appellation).Groups[1].Value.Trim();
                    }
                    if (style.Length != 11)
                    {
                        m2 = m2.NextMatch();
                        continue;
                    }
                    regexText = conSkun(style, Tools.Instance.getColorId(style, sizePid), Tools.Instance.getSizeId(style, colorPID));
                    // Only a full 15-character code is passed to GetSku; a shorter result from
                    // conSkun is still added to the list below.
                    if (regexText.Length == 15)
                    {
                        UnionMallBll.UMProductBLL.Instance.GetSku(union_mall_ID, regexText, merchantSKUid, _tag);
                    }
                }

                // Group 5 holds digits only, so this parse cannot hit a format error.
                price = float.Parse(m2.Groups[5].Value.Trim());

                skunInfo skTemp;
                skTemp.skun = regexText;
                skTemp.price = price;
                skTemp.type = _tag;
                info.Add(skTemp);
                m2 = m2.NextMatch();
            }
            return info;
        }
        #endregion
    }
}
