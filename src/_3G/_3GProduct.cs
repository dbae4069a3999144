/*
 * Publishes clothing styles to a remote mall and keeps their stock in step with it. For one style,
 * GetItems reads prices, names, category, colours, size chart, images and per-size stock through
 * the UMProductBLL and UMCategoryBLL singletons, and builds one _3GItem per colour. AddProduct
 * turns each item into an XML message, signs the body with _3GAPI.CreateDigest and posts it; when
 * the reply's message is Y, it records each size's stock and a log row. UpdateSkuInvy runs
 * AddProduct again for a style and then posts one stock message per SKU row from GetYouLeItem, and
 * the parameterless overload does this for every style found there. SKU ids are read by position:
 * the first 11 characters are the style ID and the next two are the colour code, and all
 * configuration comes from the static _3GSetting fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using UnionMallBll;
using System.Data;

namespace UnionMallSync._3G
{
    /// <summary>
    /// UploadProduct(string) and UpdateOnhand(string) are the entry points into the upload and
    /// stock logic further down.
    /// </summary>
    public class _3GProduct : Handler, ISyncProduct
    {
        #region 正则表达式
        private Regex bodyPattern = new Regex(@"<body[\s\S]+</body>");
        private Regex mdPattern = new Regex(@"(?<=<md>)(?<data>[^</md>]+)");
        /// <summary>
        /// AddProduct takes the text that follows &lt;message&gt; in the reply and treats the value
        /// Y as success.
        /// </summary>
        private Regex messagePattern = new Regex(@"(?<=<message>)(?<data>[^</message>]+)");
        private Regex errorPattern = new Regex(@"<ErrorExternalId[\s\S]+</ErrorExternalId>");
        #endregion


        public void FreeShipping()
        {
            throw new NotImplementedException();
        }

        public void FreeShipping(string styleID)
        {
            throw new NotImplementedException();
        }

        public void Shipping()
        {
            throw new NotImplementedException();
        }

        public void Shipping(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdatePrice()
        {
            throw new NotImplementedException();
        }

        public void UpdatePrice(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateOnhand()
        {
            
        }

        /// <summary>
        /// Passing ALL syncs stock for every style listed by GetYouLeItem; any other value is
        /// treated as a single style ID. Either path also uploads the style or styles again.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            if (styleID == "ALL")
                UpdateSkuInvy();
            else
                UpdateSkuInvy(styleID);
        }

        public void UpdateDesc()
        {
            throw new NotImplementedException();
        }

        public void UpdateDesc(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateImage(string styleID)
        {
            throw new NotImplementedException();
        }


        public void UploadProduct()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The text summary from AddProduct is discarded, so the outcome shows only through Log.
        /// </summary>
        public void UploadProduct(string styleID)
        {
            AddProduct(styleID);
        }

        public void DownloadSku()
        {
            throw new NotImplementedException();
        }

        public void DownloadSku(string type)
        {
            
        }

        public void UpdateCategory(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateProperties(string styleID)
        {
            throw new NotImplementedException();
        }

        public String GetImgUrl(String filename, String name)
        {
            throw new NotImplementedException();
        }

        public IDictionary GetStylItem(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateImageByProp(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateImageByProp()
        {
            throw new NotImplementedException();
        }

        #region 发布商品
        /// <summary>
        /// Returns one line per item stating whether the import succeeded, and an item that gets no
        /// HTTP response adds nothing. Items come from GetItems, so a style with no default
        /// category or with an original price under 25 yields an empty list and sends no request.
        /// </summary>
        private string AddProduct(string styleID)
        {
            string result = string.Empty;
            List<_3GItem> itemsList = GetItems(styleID);

            string xml = string.Empty;

            if (itemsList.Count > 0)
            {
                string syncstr = string.Empty;
                // Fetched once with filter 3, separately from the settings-based filter that
                // GetItems uses. It only supplies timestamps for log rows after a successful
                // upload, so a SKU missing from it gets its stock saved but no log row.
                List<UmSkun> QuerySkuInvyList = UMProductBLL.Instance.GetStyleWSInvy(styleID, _3GSetting.UNION_MALL_ID, 3);
                for (int i = 0; i < itemsList.Count; i++)
                {
                    // The template is reset on every pass because the string.Format call below
                    // overwrites it with the finished message.
                    xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><msg><ctrl><agentID>{0}</agentID><md>{1}</md><cmd>{2}</cmd></ctrl>{3}</msg>";

                    // Values are inserted without XML escaping. GetItems removes & from names and
                    // descriptions, but other reserved characters pass through unchanged.
                    string body = "<body><Product>";
                    body += string.Format("<Name>{0}</Name>", itemsList[i].name);
                    // CategoryName carries the numeric category ID from GetItems, not a name.
                    body += string.Format("<CategoryName>{0}</CategoryName>", itemsList[i].cid);
                    body += string.Format("<UnitPrice>{0}</UnitPrice>", itemsList[i].curr);
                    body += string.Format("<MarketPrice>{0}</MarketPrice>", itemsList[i].ori);
                    body += string.Format("<Description>{0}</Description>", itemsList[i].desc);
                    // Items that are off the shelf have a null imgUrl, so their Thumbnail is sent
                    // empty. For the others, the file-share path becomes a web URL: the share host
                    // is swapped for the image host and backslashes become slashes.
                    if (itemsList[i].imgUrl != null)
                    {
                        itemsList[i].imgUrl = itemsList[i].imgUrl
                            .Replace("\\\\photos.example", "http://images.shop.example")
                            .Replace("\\","/");
                        
                    }
                    body += string.Format("<Thumbnail>{0}</Thumbnail>", itemsList[i].imgUrl);
                    body += string.Format("<OnSale>{0}</OnSale>", itemsList[i].onsale);
                    // For example, curr 29.50 gives pay mode 2, and 39 or more gives 3.
                    // double.Parse throws if curr is not numeric in the current culture.
                    int paymode = 3;
                    if (double.Parse(itemsList[i].curr) < 39)
                    {
                        paymode = 2;
                    }
                    body += string.Format("<PayMode>{0}</PayMode>", paymode);
                    // FreightId and the invoice, guarantee and recommend flags are the same for
                    // every product.
                    body += string.Format("<FreightId>{0}</FreightId>", 32);
                    body += string.Format("<ExternalSeriesId>{0}</ExternalSeriesId>", itemsList[i].code);
                    body += string.Format("<IsInvoice>{0}</IsInvoice>", 1);
                    body += string.Format("<IsGuarantee>{0}</IsGuarantee>", 1);
                    body += string.Format("<IsRecommend>{0}</IsRecommend>", 0);
                    body += "<pictures>";
                    // GetItems collects extra pictures only for colours with no upload record, so
                    // for any other colour this block is sent empty.
                    if (itemsList[i].listImgsUrl.Count > 0)
                    {
                        for (int k = 0; k < itemsList[i].listImgsUrl.Count; k++)
                        {
                            body += string.Format("<picture index=\"{0}\">{1}</picture>", k + 1, itemsList[i].listImgsUrl[k].Replace("\\", "/"));
                        }
                    }
                    body += "</pictures>";
                    body += "<ProductModels>";
                    // There is one ProductModel per size. ExternalId is code plus size ID, which
                    // is style ID, then colour code, then size, the same layout that other methods
                    // read positionally from skunid.
                    for (int j = 0; j < itemsList[i].SkunArr.Count; j++)
                    {
                        body += "<ProductModel>";
                        body += string.Format("<ExternalId>{0}</ExternalId>", itemsList[i].code + itemsList[i].SkunArr[j].size);
                        // The brand part of the attribute is a fixed literal, and the colour and
                        // size names fill the other two parts.
                        body += string.Format("<Attribute>品牌:{0}|颜色:{1}|尺码:{2}</Attribute>", "Selbevo/norverex", itemsList[i].colrName, itemsList[i].SkunArr[j].sizeName);
                        body += string.Format("<Stock>{0}</Stock>", itemsList[i].SkunArr[j].onhand);
                        body += "</ProductModel>";
                    }

                    body += "</ProductModels>";
                    body += "</Product></body>";
                    // The digest covers only the body element, so the body must be final before
                    // this call and must be inserted unchanged into the message.
                    string Md = _3GAPI.Instance.CreateDigest(body);
                    xml = string.Format(xml, _3GSetting.AgentID, Md, _3GSetting.Cmd_UploadProduct, body);
                    IDictionary<string, string> values = new Dictionary<string, string>();
                    values.Add("msg", xml);
                    // The message is sent as the single form field msg. A null response skips all
                    // result handling for this item, adding neither a success line nor a failure
                    // line.
                    HttpWebResponse response = _3GAPI.Instance.Init(_3GSetting.Url_UploadProduct, values, _3GSetting.Coding);
                    if (response != null)
                    {
                        TextReader strm = new StreamReader(response.GetResponseStream(), _3GSetting.Coding);
                        string backXml = strm.ReadToEnd();
                        strm.Close();
                        response.Close();

                        // Only a message value of Y counts as success. Any other reply is a
                        // failure and saves nothing.
                        if (messagePattern.Match(backXml).Value.Equals("Y"))
                        {
                            for (int k = 0; k < itemsList[i].SkunArr.Count; k++)
                            {
                                string skuid = itemsList[i].code + itemsList[i].SkunArr[k].size;
                                long skuonhand = itemsList[i].SkunArr[k].onhand;
                                // Stock is narrowed from long to int for storage.
                                UMProductBLL.Instance.SaveItemInvy(_3GSetting.UNION_MALL_ID, skuid, (int)skuonhand);
                                foreach (UmSkun skn in QuerySkuInvyList)
                                {
                                    if (skuid == skn.SkunID)
                                    {
                                        UMProductBLL.Instance.SaveInvyLog(_3GSetting.UNION_MALL_ChannelID, skuid, skn.TimeStamp, (int)skuonhand, "Y", "");
                                        // Each entry has the form SKU|stock|timestamp|Y; the
                                        // string builds up across all items of the style.
                                        syncstr += skuid + "|" + skuonhand + "|" + skn.TimeStamp + "|Y;";
                                        break;
                                    }
                                }
                            }
                            result += string.Format("{0}导入成功\r\n", itemsList[i].code);
                            Log(string.Format("{0}导入成功\r\n", itemsList[i].code));
                        }
                        else
                        {
                            result += string.Format("{0}导入失败\r\n", itemsList[i].code);
                            Log(string.Format("{0}导入失败\r\n", itemsList[i].code));
                        }
                    }
                    // This runs after every item, including items whose request got no response,
                    // so each log entry repeats the entries of the earlier items.
                    Log(syncstr);
                }
            }
            return result;
        }//e of AddProduct

        /// <summary>
        /// Builds the items in two groups. The first group holds off-shelf items (onsale 0) for
        /// colours found in the store item table but not among the active colours. The second holds
        /// on-shelf items (onsale 1) for each active colour, with description, images and sizes.
        /// </summary>
        private List<_3GItem> GetItems(string styleID)
        {
            List<_3GItem> list = new List<_3GItem>();
            string category = UMCategoryBLL.Instance.GetItemDefaultCategory(_3GSetting.UNION_MALL_ID, styleID);
            if (string.IsNullOrEmpty(category))
            {
                Log(styleID + "没有选择" + _3GSetting.UNION_MALL_NAME + "Category", "F");
                return list;
            }
            else
            {
                // long.Parse throws if the stored category is not numeric.
                long cid = long.Parse(category);
                // Styles whose original price is below 25 are not published at all.
                if (UMProductBLL.Instance.GetstyleOriPrice(_3GSetting.UNION_MALL_ID, styleID) < 25)
                {
                    return list;
                }
                string curr = UMProductBLL.Instance.GetstylePrice(_3GSetting.UNION_MALL_ID, styleID).ToString("f2");
                // Prices ending in a quarter are moved to a whole or half value: 99.25 becomes 99
                // and 99.75 becomes 100, while 99.50 stays. The test is a substring check on the
                // two-decimal text, and an adjusted value loses its trailing zeros.
                if (curr.Contains(".25")) curr = (double.Parse(curr) - 0.25).ToString();
                else if (curr.Contains(".75")) curr = (double.Parse(curr) + 0.25).ToString();
                string ori = UMProductBLL.Instance.GetstyleOriPrice(_3GSetting.UNION_MALL_ID, styleID).ToString("f2"); ;
                // Whole prices lose their decimals, so 199.00 becomes 199, while 199.50 is kept as
                // it is.
                ori = ori.Replace(".00", string.Empty);

                string namePre = UMProductBLL.Instance.GetStyleTitleHead(styleID);
                string nameMid = UMProductBLL.Instance.GetStyleName(styleID).Replace("&", "");
                // Removes the underwear word from the title prefix when the style name contains
                // neither underwear term. Removes the trousers word when the name mentions a
                // skirt.
                if (namePre.Contains("内衣裤") && (!nameMid.Contains("内衣") && !nameMid.Contains("内裤")))
                    namePre = namePre.Replace("内衣裤", "");
                else if (namePre.Contains("裤子") && nameMid.Contains("裙"))
                    namePre = namePre.Replace("裤子", "");
                // Every on-shelf description starts with namePost: a search link on the style name
                // followed by the size chart text.
                string namePost = "<a href=\"../Products/List.aspx?kw=" + nameMid + "\">更多颜色</a>\r\n" + GetSizeChart(styleID) + "\r\n";

                // The stock filter passed to GetStyleWSInvy comes from application settings, and
                // int.Parse throws if that setting is not an integer.
                int filter = int.Parse(UnionMallSync.Properties.Settings.Default._3GInvyFilter);
                List<UmSkun> skunList = UMProductBLL.Instance.GetStyleWSInvy(styleID, _3GSetting.UNION_MALL_ID, filter);
                List<UmSkun> queryList = new List<UmSkun>();
                // Keeps one entry per distinct colour that ColorActive accepts, holding only the
                // colour ID and name. A rejected colour is checked again each time it reappears.
                foreach (UmSkun skun in skunList)
                {
                    bool isExist = false;
                    foreach (UmSkun sk in queryList)
                    {
                        if (sk.ColorID == skun.ColorID)
                        {
                            isExist = true;
                            break;
                        }
                    }
                    if (!isExist)
                    {
                        if (UMProductBLL.Instance.ColorActive(styleID, skun.ColorID))
                            queryList.Add(new UmSkun(skun.ColorID, skun.ColorName));
                    }
                }

                #region 优乐门市上下架
                DataTable ItemDt = UMProductBLL.Instance.GetYouLeItem(_3GSetting.UNION_MALL_ID, styleID);
                List<string> strlst = new List<string>();
                if (ItemDt != null)
                {
                    foreach (DataRow dr in ItemDt.Rows)
                    {
                        // Characters 11 and 12 of skunid are the colour code, and Substring throws
                        // if the id is shorter than 13 characters.
                        string YLColor = dr["skunid"].ToString().Substring(11, 2);
                        if (!strlst.Contains(YLColor))
                        {
                            // isExist ends true when the colour is not among the active colours,
                            // so only inactive store colours become off-shelf items. strlst stops
                            // the same colour being added twice.
                            bool isExist = true;
                            foreach (UmSkun sk in queryList)
                            {
                                if (YLColor == sk.ColorID)
                                {
                                    isExist = false;
                                }
                            }
                            if (isExist)
                            {
                                _3GItem itemop = new _3GItem();
                                itemop.code = styleID + YLColor;
                                itemop.colr = YLColor;
                                itemop.colrName = UMProductBLL.Instance.GetStyleColrName(styleID, YLColor);
                                string YLproductname = UMProductBLL.Instance.GetStyleColrByKey("SC", styleID, YLColor, "PRODUCTNAME");
                                // A colour-specific product name, when present, replaces the style
                                // name in the title.
                                if (string.IsNullOrEmpty(YLproductname)) itemop.name = namePre + nameMid + " " + itemop.colrName;
                                else itemop.name = namePre + YLproductname + " " + itemop.colrName;
                                itemop.ori = ori;
                                itemop.curr = curr;
                                itemop.cid = cid;
                                // These items carry no description, images or sizes, so AddProduct
                                // sends them with an empty thumbnail, no models and OnSale 0.
                                itemop.onsale = 0;
                                strlst.Add(YLColor);
                                list.Add(itemop);
                            }
                        }
                    }
                }
                #endregion

                
                // Upload records for the style; the colour code inside each SkunID decides below
                // whether images are collected.
                DataTable uploadDt = UMProductBLL.Instance.GetUploadItem(_3GSetting.UNION_MALL_ID, styleID, string.Empty);
                List<string> uploadList = new List<string>();
                if (uploadDt.Rows.Count > 0)
                {
                    foreach (DataRow dr in uploadDt.Rows)
                    {
                        uploadList.Add(dr["SkunID"].ToString());
                    }
                }
                foreach (UmSkun skn in queryList)
                {
                    _3GItem item = new _3GItem();
                    item.code = styleID + skn.ColorID;
                    item.colr = skn.ColorID;
                    item.colrName = skn.ColorName;
                    string productname = UMProductBLL.Instance.GetStyleColrByKey("SC", styleID, skn.ColorID, "PRODUCTNAME");
                    if (string.IsNullOrEmpty(productname)) item.name = namePre + nameMid + " " + skn.ColorName;
                    else item.name = namePre + productname + " " + skn.ColorName;
                    item.ori = ori;
                    item.curr = curr;
                    item.cid = cid;
                    item.onsale = 1;

                    string descStr = UMProductBLL.Instance.GetStyleColrByKey("SC", styleID, skn.ColorID, "ES_COLORNAME_PRODUCTDESC");
                    // CRLF becomes [br/] and & is removed. The colour-specific description is used
                    // when set; otherwise the style description is used.
                    if (string.IsNullOrEmpty(descStr)) item.desc = (namePost + UMProductBLL.Instance.GetStyleDesc(styleID)).Replace("\r\n", "[br/]").Replace("&", "");
                    else item.desc = (namePost + descStr).Replace("\r\n", "[br/]").Replace("&","");

                    // isUploaded stays true only when no upload record has this colour, and images
                    // are looked up only in that case. For any other colour, imgUrl stays null.
                    bool isUploaded = true;
                    if (uploadList.Count > 0)
                    {
                        foreach (string s in uploadList)
                        {
                            if (s.Substring(11, 2) == item.colr)
                            {
                                isUploaded = false; break;
                            }
                        }
                    }
                    if (isUploaded)
                    {
                        string path = @"\\photos.example\productphoto\{0}\{1}_2_1_1_0500_0500.jpg";
                        string picpath = @"\\photos.example\productphoto\{0}\{1}_2_0_1_0500_0500.jpg";

                        // Tries four main-image file names in turn. flag becomes 2 when only the
                        // B2C-suffixed name is left, which also switches the gallery search
                        // pattern below. If none of the four files exists, the colour is logged
                        // and skipped, so it produces no item at all.
                        int flag = 1;
                        item.imgUrl = string.Format(picpath, styleID, skn.ColorID);
                        // Existence is checked with forward slashes, while the stored imgUrl keeps
                        // backslashes until AddProduct converts it.
                        if (!File.Exists(item.imgUrl.Replace("\\", "/")))
                        {
                            item.imgUrl = string.Format(path, styleID, skn.ColorID);
                            if (!File.Exists(item.imgUrl.Replace("\\", "/")))
                            {
                                item.imgUrl =string.Format(@"\\photos.example\productphoto\{0}\{1}_1_2_1_0500_0500.jpg", styleID, skn.ColorID);
                                if (!File.Exists(item.imgUrl.Replace("\\", "/")))
                                {
                                    item.imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_1_2_1_0500_0500_B2C.jpg", styleID, skn.ColorID);
                                    flag = 2;
                                    if (!File.Exists(item.imgUrl.Replace("\\", "/")))
                                    {
                                        Log(item.code + "找不到合适的图片");
                                        continue;
                                    }

                                }
                            }

                        }
                        string dircpath = @"\\photos.example\productphoto\" + styleID;
                        string searchphoto = string.Empty;
                        switch (flag)
                        {
                            case 1:
                                searchphoto = skn.ColorID + "_1_*_0500_0500.jpg";
                                break;
                            case 2:
                                searchphoto = skn.ColorID + "_1_*_0500_0500_B2C.jpg";
                                break;
                        }


                        // Directory.GetFiles throws if the style folder does not exist.
                        string[] files = Directory.GetFiles(dircpath, searchphoto);
                        string imgsUrl = string.Empty;
                        int max = 0;
                        // With more than five matches, up to four files other than the main image
                        // are added, and then the last file found is appended once more, so the
                        // list holds at most five entries. With five or fewer matches, every file
                        // other than the main image is added.
                        if (files.Length > 5)
                        {
                            foreach (string strs in files)
                            {
                                FileInfo finfo = new FileInfo(strs);
                                imgsUrl = finfo.FullName.Replace("\\\\photos.example", "http://images.shop.example");
                                // A file counts as the main image when its name without .jpg
                                // appears inside imgUrl.
                                if (!item.imgUrl.Contains(finfo.Name.Replace(".jpg", string.Empty)) && max < 4)
                                {
                                    item.listImgsUrl.Add(imgsUrl);
                                    max++;
                                }
                            }
                            item.listImgsUrl.Add(imgsUrl);
                        }
                        else
                        {
                            foreach (string strs in files)
                            {
                                FileInfo finfo = new FileInfo(strs);
                                imgsUrl = finfo.FullName.Replace("\\\\photos.example", "http://images.shop.example");
                                if (!item.imgUrl.Contains(finfo.Name.Replace(".jpg", string.Empty)))
                                {
                                    item.listImgsUrl.Add(imgsUrl);
                                    max++;
                                }
                            }
                        }

                    }

                    // Builds this colour's size list from skunList, dropping duplicate SkunIDs.
                    List<UmSkun> syncSkuList = new List<UmSkun>();
                    foreach (UmSkun so in skunList)
                    {
                        bool isExist = false;
                        foreach (UmSkun sk in syncSkuList)
                        {
                            if (sk.SkunID == so.SkunID)
                            {
                                isExist = true;
                                break;
                            }
                        }
                        if (!isExist && so.ColorID == item.colr)
                        {
                            syncSkuList.Add(new UmSkun(so.StyleID, so.SkunID, so.Onhand, so.ColorID, so.SizeID, so.ColorName, so.SizeName, so.Price));
                        }
                    }
                    foreach (UmSkun skunit in syncSkuList)
                    {
                        // Here the size field receives the size ID, which AddProduct appends to
                        // code to form ExternalId.
                        item.SkunArr.Add(new _3GSku(skunit.SizeID, skunit.SizeName, skunit.Onhand));
                    }
                    list.Add(item);
                }
               
                return list;
            }
        }

        /// <summary>
        /// Returns the size chart as plain text lines. It uses the tabular chart when one exists,
        /// otherwise an HTML chart parsed with regexes, and returns an empty string when neither
        /// exists.
        /// </summary>
        public string GetSizeChart(string styleID)
        {
            string result = string.Empty;
            DataTable dt = UMProductBLL.Instance.GetSizeChart(styleID);
            if (dt != null)
            {
                // A column is printed only when its header in row 1 is one of these measurement
                // names, and that rule applies to column 0 as well.
                string[] filter = new string[] { "码数", "肩宽", "胸围", "衣长", "袖长", "腰围", "臀围", "腿围", "前裆", "裤长" };
                result = "【产品尺码表】(单位:厘米)\r\n";
                for (int row = 1; row < dt.Rows.Count - 1; row++)
                {//第一行和最后一行都不打印,第一行是标题,最后一行是注释
                    if (dt.Rows[row][1].ToString() == "") continue;//内容为空的不打印
                    for (int col = 0; col < dt.Columns.Count; col++)
                    {
                        bool isPrint = false;
                        foreach (string s in filter)
                        {
                            if (s == dt.Rows[1][col].ToString())
                            {
                                isPrint = true; break;
                            }
                        }
                        if (isPrint)
                        {
                            if (col == 0)
                            {
                                result += dt.Rows[row][col].ToString() + "（";
                            }
                            else
                            {
                                if (row == 1)
                                {
                                    result += dt.Rows[1][col].ToString() + "\t";
                                }
                                else
                                {
                                    string str = dt.Rows[row][col].ToString();
                                    // Measurements are cut to whole centimetres, for example 96.5
                                    // becomes 96; a cell that is not numeric is printed as it is.
                                    double a;
                                    if (double.TryParse(str, out a)) result += ((int)a).ToString() + "\t";
                                    else result += str + "\t";
                                }
                            }
                        }
                    }
                    result += "）\r\n";
                }
            }
            else
            {
                string chartHTML = UMProductBLL.Instance.GetSizeChartType(styleID);
                if (!string.IsNullOrEmpty(chartHTML))
                {
                    // Handles two HTML layouts. One uses upper-case tags with cells wrapped in
                    // DIV, is recognised by its heading markup and gets a title line; the other
                    // uses lower-case tr and td tags. The patterns use . without Singleline, so a
                    // row or cell split across lines is not matched.
                    Regex _trRegex;
                    Regex _tdRegex;
                    if (chartHTML.Contains("<BR><P align=center><B>"))
                    {
                        _trRegex = new Regex(@"<TR.*?>(.*?)</TR>");
                        _tdRegex = new Regex(@"<TD.*?><DIV.*?>(.*?)</DIV></TD>");
                        result = "尺码表\r\n";

                    }
                    else
                    {
                        _trRegex = new Regex(@"<tr.*?>(.*?)</tr>");
                        _tdRegex = new Regex(@"<td.*?>(.*?)</td>");
                    }
                    for (Match match_tr = _trRegex.Match(chartHTML); match_tr.Success; match_tr = match_tr.NextMatch())
                    {
                        bool isLast = true;
                        bool isFirst = true;
                        string _tr = match_tr.Groups[1].Value;
                        for (Match match_td = _tdRegex.Match(_tr); match_td.Success; match_td = match_td.NextMatch())
                        {
                            string _td = match_td.Groups[1].Value.Trim();
                            if (!isLast && isFirst && (!_td.Contains("（") && !_td.Contains("(")))
                            {
                                result += "（" + _td + "\t";
                                isFirst = false;

                            }
                            else
                            {
                                result += _td + "\t";
                                isLast = false;
                            }
                        }
                        if (isFirst) result += "\r\n";
                        else result += "）\r\n";
                    }//e of for match_tr
                }
            }
            return result;
        }
        #endregion

        #region 更新库存
        /// <summary>
        /// Uploads the style again through AddProduct, then sends one stock message per store item
        /// row of the style and records each outcome.
        /// </summary>
        public void UpdateSkuInvy(string styleID)
        {
            AddProduct(styleID);
            DataTable UpdateItemDt = UMProductBLL.Instance.GetYouLeItem(_3GSetting.UNION_MALL_ID, styleID);
            if (UpdateItemDt != null)
            {
                string syncstr = string.Empty;
                foreach (DataRow dr in UpdateItemDt.Rows)
                {
                    _3GSku gsku = new _3GSku();
                    Guid guid = Guid.Empty;

                    // Only rows whose first 11 characters equal styleID fill gsku and the
                    // timestamp guid. In those rows, rstamp must parse as a GUID and newinventory
                    // as a long.
                    if (styleID == dr["skunid"].ToString().Substring(0, 11))
                    {
                        gsku.size = dr["skunid"].ToString();
                        gsku.onhand = long.Parse(dr["newinventory"].ToString());
                        guid = new Guid(dr["rstamp"].ToString());
                    }
                    string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><msg><ctrl><agentID>{0}</agentID><md>{1}</md><cmd>{2}</cmd></ctrl>{3}</msg>";
                    string body = "<body>";
                    body += "<productModel>";
                    // The stock message uses lower-case productModel and stock elements, unlike
                    // the upload message.
                    body += string.Format("<ExternalId>{0}</ExternalId>", gsku.size);
                    body += string.Format("<stock>{0}</stock>", gsku.onhand);
                    body += "</productModel>";
                    body += "</body>";
                    string Md = _3GAPI.Instance.CreateDigest(body);

                    xml = string.Format(xml, _3GSetting.AgentID, Md, _3GSetting.Cmd_ProductStock, body);
                    IDictionary<string, string> values = new Dictionary<string, string>();
                    values.Add("msg", xml);
                    HttpWebResponse response = _3GAPI.Instance.Init(_3GSetting.Url_ProductStock, values, _3GSetting.Coding);
                    if (response != null)
                    {
                        TextReader strm = new StreamReader(response.GetResponseStream(), _3GSetting.Coding);
                        string backXml = strm.ReadToEnd();
                        strm.Close();
                        response.Close();

                        // The reply is parsed as XML, and a missing body or message node makes
                        // SelectSingleNode return null, which throws NullReferenceException on the
                        // next access.
                        XmlNode root = Tools.Instance.GetXmlRoot(backXml);
                        string msg = root.SelectSingleNode("body").SelectSingleNode("message").InnerText.ToString();
                        if (msg == "Y")
                        {
                            // On success, the stock is saved and a Y log row is written. On
                            // failure, only an F log row is written, with the reply message as its
                            // note.
                            UMProductBLL.Instance.SaveItemInvy(_3GSetting.UNION_MALL_ID, gsku.size, (int)gsku.onhand);
                            UMProductBLL.Instance.SaveInvyLog(_3GSetting.UNION_MALL_ChannelID, gsku.size, guid, (int)gsku.onhand, "Y", "");
                            syncstr += gsku.size + "|" + gsku.onhand + "|" + guid.ToString() + "|Y;";
                            Log("3G库存更新成功" + gsku.size + "|" + gsku.onhand);
                        }
                        else
                        {
                            UMProductBLL.Instance.SaveInvyLog(_3GSetting.UNION_MALL_ChannelID, gsku.size, guid, (int)gsku.onhand, "F", msg);
                            syncstr += gsku.size + "|" + gsku.onhand + "|" + guid.ToString() + "|F;";
                            Log("3G库存更新失败" + gsku.size + "|" + gsku.onhand, "F");
                        }
                    }

                }
                Log(syncstr);
            }
        }

        /// <summary>
        /// Collects the distinct 11-character style prefixes from all store item rows and syncs
        /// each one, which also uploads every such style again.
        /// </summary>
        public void UpdateSkuInvy()
        {
            DataTable UpdateItemDt = UMProductBLL.Instance.GetYouLeItem(_3GSetting.UNION_MALL_ID);
            List<string> stylelist = new List<string>();
            if (UpdateItemDt.Rows.Count > 0)
            {
                foreach (DataRow dr in UpdateItemDt.Rows)
                {
                    string styleid = dr["skunid"].ToString().Substring(0, 11);
                    if (!stylelist.Contains(styleid))
                        stylelist.Add(styleid);
                }
            }
            foreach (string styleid in stylelist)
                UpdateSkuInvy(styleid);
        }
        #endregion

        public string GetHtml(string styleID)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Represents one colour of a style as sent to the mall. code is style ID plus colour code,
    /// curr and ori are price text, cid is the category ID, and onsale is 1 or 0.
    /// </summary>
    public class _3GItem
    {
        public string name;
        public string imgUrl;
        public string code;
        public string colr;
        public string colrName;
        public string curr;
        public string ori;
        public string desc;
        public long cid;
        public int onsale;
        public List<string> listImgsUrl = new List<string>();
        public List<_3GSku> SkunArr = new List<_3GSku>();
    }
    /// <summary>
    /// The size field holds a size ID when built in GetItems but the full skunid in UpdateSkuInvy;
    /// in both cases it ends up forming ExternalId.
    /// </summary>
    public class _3GSku
    {
        public string size;
        public string sizeName;
        public long onhand;
        public _3GSku()
        {
        }
        public _3GSku(string Size, string SizeName, long Onhand)
        {
            size = Size;
            sizeName = SizeName;
            onhand = Onhand;
        }
    }
}
