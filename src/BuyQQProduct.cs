/*
 * Pushes local styles and their SKUs to a remote item API and keeps them in step. It builds
 * BUYQQITEM records from business-layer lookups (category, prices, titles, attributes, inventory,
 * pictures), then posts form fields to add SKUs, send detail HTML, upload pictures, change stock
 * and price, or change attributes. There is no field state: the link between a local SKU and its
 * remote SKU id is written by SaveStyleOutID after a successful add and read back with LoadSkuIID.
 * So each update path first looks up that id, then either adds the SKU or modifies it. Failures
 * are written with Log and sent as an HTML mail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tiger.Common;
using UnionMallBll;
using UnionMallEntity;
using System.IO;
using System.Xml;
using System.Web;
using System.Configuration;
using System.Collections;
using Newtonsoft.Json.Linq;
namespace UnionMallSync
{
    /// <summary>
    /// The ISyncProduct overloads that take a style ID route to the private routines below.
    /// UpdatePrice(styleID) runs the full item rebuild. UpdateOnhand(styleID) runs the lighter
    /// stock-only path. UpdateCategory and UpdateProperties both end in the same modifySKU call.
    /// </summary>
    public class BuyQQProduct:Handler, ISyncProduct
    {

        public void UploadProduct()
        {
        }
        public string GetHtml(string styleID)
        {
            return null;
        }

        public string GetImgUrl(string filename, string name)
        {
            return null;
        }

        public IDictionary GetStylItem(string styleID)
        {
            return GetStyleIDItem(styleID);
        }

        public void UpdateImageByProp(string styleID)
        {
        }

        public void UpdateImageByProp()
        {
        }

        public void FreeShipping()
        {
        }

        public void FreeShipping(string styleID)
        {
        }

        public void Shipping()
        {
        }

        public void Shipping(string styleID)
        {
        }

        public void UpdatePrice()
        {
        }

        /// <summary>
        /// Goes through stylesUpdateOnhand rather than a price-only call. The style's items are
        /// rebuilt with title, attributes and pictures. Unmapped SKUs are added, and mapped ones
        /// get stock, attributes, detail and pictures resent.
        /// </summary>
        public void UpdatePrice(string styleID)
        {
            stylesUpdateOnhand(styleID);
        }

        public void UpdateOnhand()
        {
        }

        /// <summary>
        /// Stock-only path through stylesUpdateOnhand_new. It sends price and stock for SKUs that
        /// already have a remote id and starts a full upload for unmapped SKUs that have stock.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            stylesUpdateOnhand_new(styleID);
        }

        /// <summary>
        /// Also called from stylesUpdateOnhand_new with a single SKU code instead of a style code.
        /// StyleUpload then keys everything off that code's first 11 characters and its length.
        /// </summary>
        public void UploadProduct(string styleID)
        {
            StyleUpload(styleID);
        }

        /// <summary>
        /// Pulls the remote SKU list for every category of this mall through GetSkus.
        /// </summary>
        public void DownloadSku()
        {
            GetSkus();
        }
        public void DownloadSku(string type)
        { }
        public void UpdateDesc()
        {
        }

        public void UpdateDesc(string styleID)
        {
            StyleUpdateDesc(styleID);
        }

        public void UpdateImage(string styleID)
        {
            StyleUpdateImage(styleID);
        }

        /// <summary>
        /// Shares StyleUpdateProperties with UpdateProperties. The modifySKU request sends title,
        /// attribute string and custom category together, so a category change rides on the same
        /// call.
        /// </summary>
        public void UpdateCategory(string styleID)
        {
            StyleUpdateProperties(styleID);
        }

        public void UpdateProperties(string styleID)
        {
            StyleUpdateProperties(styleID);
        }
        #region 国美特有函数

        private IDictionary GetStyleIDItem(string styleID)
        {
            IDictionary dic = new Hashtable();
            string result = GetSearchItem(styleID);
            return dic;
        }

        /// <summary>
        /// Walks the category rows returned by GetCategory for this mall and parent 0, issuing one
        /// getSkuList request per category. Each response is parsed as XML. A zero errorCode leads
        /// to reading skuId, spuId and state from every sku node. Other codes, except 1435, are
        /// reported by mail. Nothing is returned or stored.
        /// </summary>
        private void GetSkus()
        {
            UMProductDS.UMCategoryDataTable cataDT = UMCategoryBLL.Instance.GetCategory(BuyQQSetting.UNION_MALL_ID, 0);
            foreach (UMProductDS.UMCategoryRow row in cataDT.Rows)
            {
                List<FormField> formFields= PasetoGetSku(row.CategoryID);
                string result = string.Empty;
                BuyQQClient client = new BuyQQClient();
                result = client.InvokeOpenApi("http://api.buy.qq.com/item/getSkuList.xhtml", formFields, null);
                // Every '=' and '"' is stripped from the whole response before it is parsed as
                // XML, so those characters also disappear from any message text it carries.
                result = result.Replace("=", "");
                result = result.Replace("\"", "");
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(result);
                // If the root has no errorCode child, the XmlElement indexer returns null and
                // reading InnerText throws, ending the whole category loop.
                string state = doc.DocumentElement["errorCode"].InnerText.ToString();
                string errregn;
                if (state == "0")
                {
                    // The root element must be named getSkuList; otherwise SelectSingleNode
                    // returns null and the next line throws.
                    XmlNode node = doc.SelectSingleNode("getSkuList").SelectSingleNode("skuList");
                    if (node.SelectSingleNode("sku") != null)
                    {
                        foreach (XmlNode node1 in node.SelectNodes("sku"))
                        {
                            string skuid = node1.SelectSingleNode("skuId").InnerText.ToString();
                            string SPUID = node1.SelectSingleNode("spuId").InnerText.ToString();
                            string State = node1.SelectSingleNode("state").InnerText.ToString();
                        }
                    }
                }
                else if (state != "1435")
                {
                    errregn = doc.DocumentElement["errorMessage"].InnerText.ToString();
                    System.Text.StringBuilder strb = new System.Text.StringBuilder();

                    strb.AppendLine("<span>BUYQQ 运行GetSKUList方法 更新时出错:");
                    strb.AppendLine("</br>");
                    strb.AppendLine("出错信息: " + errregn);
                    strb.AppendLine("</br>");
                    strb.AppendLine("出错码:" + state);
                    strb.AppendLine("</br>");
                    strb.AppendLine("详细参数: ");
                    strb.AppendLine("</br>");
                    strb.AppendLine("操作人: " + Environment.UserName);
                    strb.AppendLine("</br>");
                    strb.AppendLine("操作机号: " + Environment.MachineName);
                    strb.AppendLine("</br>");
                    strb.AppendLine("</span>");
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "QQ网购API出错", strb.ToString());
                }
            }
        }

        /// <summary>
        /// Builds one full item per SKU of the style, with title, attributes, stock string, detail
        /// HTML and picture list. It returns null when the style has no default category. The first
        /// 11 characters of styleID are the style code. A 13-character ID narrows the SKUs to one
        /// two-character color, and a 15-character ID narrows them to one four-character block of
        /// the SKU code. An ID shorter than 11 characters makes Substring throw.
        /// </summary>
        private List<BUYQQITEM> GetBUYQQitemS(string styleID,bool isupload=false)
        {
            string productName, productDesc, size, sizeName, color, colorName, regMessage;
            string SKUCode = string.Empty;
            string price, marketPrice;
            int price1;
            string category;
            List<BUYQQITEM> Items = new List<BUYQQITEM>();
            // GetItemDefaultCategory is called twice. An empty result is replaced by the marker
            // "999", which the next check turns into a null return that callers treat as nothing
            // to do.
            category = UMCategoryBLL.Instance.GetItemDefaultCategory(BuyQQSetting.UNION_MALL_ID, styleID.Substring(0, 11)) ==string.Empty ?  "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(BuyQQSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (category == "999")
            {
                Items = null;
                return Items;
            }

            string CatID = UMCategoryBLL.Instance.GetItemCustomerCategory(BuyQQSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            // Prices are sent in hundredths. An original price of 299 becomes 29900 via "f0"
            // formatting, and the sale price 199.5 becomes 19950 in price1.
            marketPrice = (UMProductBLL.Instance.GetstyleOriPrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0");
            marketPrice = marketPrice.Replace(".00", "");
            productDesc = UMProductBLL.Instance.GetStyleDesc(styleID.Substring(0, 11));
            price1 = int.Parse((UMProductBLL.Instance.GetstylePrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0"));
            // Style-level attribute string. Each SKU's color and size attribute fragments are
            // appended to it later.
            string Props = UMPropertyBLL.Instance.GetBUYQQProductProps(BuyQQSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            List<UmSkun> invys = UMProductBLL.Instance.GetStyleWSInvy(styleID.Substring(0, 11), BuyQQSetting.UNION_MALL_ID, 5);
            IDictionary colors = new Hashtable();
            // Example: for style code 12345678901 and styleID 1234567890107, only SKUs whose
            // ColorID is "07" are kept.
            if (styleID.Length == 13)
            {

                string clr = styleID.Substring(11, 2);
                List<UmSkun> list = new List<UmSkun>(invys);
                // Iterates a copy and removes from the original, because removing from a List
                // while enumerating it throws InvalidOperationException.
                foreach (UmSkun en in list)
                {
                    if (en.ColorID != clr)
                    {
                        invys.Remove(en);
                    }
                }
            }
            if (styleID.Length == 15)
            {
                string clr = styleID.Substring(11, 4);
                List<UmSkun> list = new List<UmSkun>(invys);
                foreach (UmSkun en in list)
                {
                    // Compares characters 11 to 14 of each SKU code with the last four characters
                    // of styleID, so every SkunID must be at least 15 characters long here.
                    if (en.SkunID.Substring(11,4) != clr)
                    {
                        invys.Remove(en);
                    }
                }
            }


            // One item per remaining SKU; an empty inventory list yields an empty, non-null list.
            foreach (UmSkun en in invys)
            {
                string skunID, gSKU, SizeName, ColorName;
                bool flag = false;
                skunID = en.ColorID;
                ColorName = en.ColorName;
                gSKU = en.SizeID;
                SizeName = en.SizeName;
                BUYQQITEM Item = new BUYQQITEM();
                string localcode = string.Empty;
                // The special title is used only when it is non-empty and at most 30 characters.
                // Otherwise head plus name plus the 11-character code is tried, and if that is
                // still over 30, the 8-character prefix replaces the code.
                productName = UMProductBLL.Instance.GetStyleTitleSpecial(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11), 0, 0);

                if (string.IsNullOrEmpty(productName) || productName.Length > 30)
                {
                    productName = UMProductBLL.Instance.GetStyleTitleHead(styleID.Substring(0, 11)) + UMProductBLL.Instance.GetStyleName(styleID.Substring(0, 11)) + " " + styleID.Substring(0, 11);
                    if (productName.Length > 30)
                    {
                        productName = UMProductBLL.Instance.GetStyleTitleHead(styleID.Substring(0, 11)) + UMProductBLL.Instance.GetStyleName(styleID.Substring(0, 11)) + " " + styleID.Substring(0, 8);
                    }
                }
                string ActDate = UMProductBLL.Instance.GetStyleBackOrderDate(styleID.Substring(0, 11));
                // GetTitle receives both prices in whole units. Market 29900 loses its last two
                // digits to give "299", and price1 19950 / 100 gives "199" by integer division.
                // The SKU suffix (color and size codes, then both names) is added after the
                // 30-character check, so the final title can be longer. A market price string
                // under two characters, such as "0", makes Substring throw.
                productName = Tools.Instance.GetTitle(PaipaiSetting.UNION_MALL_ID, productName, marketPrice.Substring(0, marketPrice.Length - 2), (price1 / 100).ToString(), ActDate, styleID.Substring(0, 11)) + " " + skunID + gSKU + " " + ColorName + " " + SizeName;
                string detailDesc = UMProductBLL.GetHtmlDesc(BuyQQSetting.UNION_MALL_ID, styleID.Substring(0, 11), skunID, productDesc, isupload);
                string colors1 = string.Empty;

                // The color attribute is looked up by SKU first. If nothing is stored, it falls
                // back to a lookup by category and color name. Sizes follow the same two-step
                // pattern below.
                colors1 = UMProductBLL.Instance.GetPropsBuyQQ(en.SkunID, 1, category);

                if (string.IsNullOrEmpty(colors1))
                {
                    colors1 = UMProductBLL.Instance.GetPropsBuyQQ(category, ColorName, 1, en.SkunID);
                }
                string sizes = string.Empty;
                sizes = UMProductBLL.Instance.GetPropsBuyQQ(en.SkunID, 2, category);

                if (string.IsNullOrEmpty(sizes))
                {
                    sizes = UMProductBLL.Instance.GetPropsBuyQQ(category, gSKU, 2, en.SkunID);
                }
                // Per-style attribute fragment in "key:value|" form, placed between the style
                // attributes and the color and size fragments.
                string kp = "2870:" + en.StyleID + "|";
                // Assign

                Item.color = skunID;
                Item.colorName = ColorName;
                Item.size = gSKU;
                Item.sizeName = SizeName;
                Item.onhand = en.Onhand;
                Item.TimeStamp = en.TimeStamp;

                Item.gsku = en.SkunID;
                Item.name = productName;
                Item.localCode = styleID.Substring(0, 11);
                Item.custom_class_id = CatID;
                // Fields joined by "|^|" in a fixed order: 541, the SKU code twice, market price,
                // sale price, stock, NULL, NULL, STOCK_STATE_SELLING, 2-5. Example: SKU X, 29900,
                // 19950 and stock 3 give
                // 541|^|X|^|X|^|29900|^|19950|^|3|^|NULL|^|NULL|^|STOCK_STATE_SELLING|^|2-5.
                Item.stockInfo = "541|^|" + en.SkunID + "|^|" + en.SkunID + "|^|" + marketPrice +"|^|" + price1 + "|^|" + en.Onhand.ToString() + "|^|NULL|^|NULL|^|STOCK_STATE_SELLING|^|2-5" ;
                Item.colarrt = colors1;
                Item.sizearrt = sizes;
                // Final attribute string is style attributes, then the style fragment, then color,
                // then size. It is sent as attr on add and on modify.
                Item.arrt = Props + kp+colors1 + sizes;
                Item.market_price = int.Parse(marketPrice);
                Item.metaclass_id = category;
                Item.detail_desc = detailDesc;
                Item.price = price1;
                // Preloads the stored remote SKU id. It is empty for SKUs never added, and callers
                // reload it into productCode before choosing add or modify.
                Item.usku = UMProductBLL.Instance.LoadSkuIID(BuyQQSetting.UNION_MALL_ID, en.SkunID);
                // Pictures are looked up by the SKU's first 11 characters and its color code. A
                // null result, when the folder is missing, is handled later in BUYQQUploadImag.
                Item.imageList = AddProductImage(en.SkunID.Substring(0, 11), skunID);

                Items.Add(Item);
            }
            return Items;
        }


        /// <summary>
        /// Lightweight variant for stock sync. It applies the same category check and the same 13
        /// and 15 character filters, but fills only codes, names, stock, prices, stock string,
        /// category and stored remote id. There is no title, attribute string, detail HTML or
        /// picture list, so these items suit only buyqqModifyStock.
        /// </summary>
        private List<BUYQQITEM> GetBUYQQitemS_onhand(string styleID,bool isupload=false)
        {
            string productName, productDesc, regMessage;
            string SKUCode = string.Empty;
            string price, marketPrice;
            int price1;
            string category;
            List<BUYQQITEM> Items = new List<BUYQQITEM>();
            category = UMCategoryBLL.Instance.GetItemDefaultCategory(BuyQQSetting.UNION_MALL_ID, styleID.Substring(0, 11)) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(BuyQQSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (category == "999")
            {
                Items = null;
                return Items;
            }
            marketPrice = (UMProductBLL.Instance.GetstyleOriPrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0");
            marketPrice = marketPrice.Replace(".00", "");
            price1 = int.Parse((UMProductBLL.Instance.GetstylePrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0"));
            List<UmSkun> invys = UMProductBLL.Instance.GetStyleWSInvy(styleID.Substring(0, 11), BuyQQSetting.UNION_MALL_ID, 5);
            IDictionary colors = new Hashtable();
            if (styleID.Length == 13)
            {
                string clr = styleID.Substring(11, 2);
                List<UmSkun> list = new List<UmSkun>(invys);
                foreach (UmSkun en in list)
                {
                    if (en.ColorID != clr)
                    {
                        invys.Remove(en);
                    }
                }
            }
            if (styleID.Length == 15)
            {
                string clr = styleID.Substring(11, 4);
                List<UmSkun> list = new List<UmSkun>(invys);
                foreach (UmSkun en in list)
                {
                    if (en.SkunID.Substring(11, 4) != clr)
                    {
                        invys.Remove(en);
                    }
                }
            }
            foreach (UmSkun en in invys)
            {
                string color1 = en.ColorID ;
                string colorName = en.ColorName;
                bool flag = false;
                
                string size = en.SizeID;
                string sizeName = en.SizeName;
                BUYQQITEM Item = new BUYQQITEM();
                string productDesc1 = string.Empty;
                string Props = "2870:"+en.StyleID + "|";
                Item.color = color1;
                Item.colorName = colorName;
                Item.size = size;
                Item.sizeName = sizeName;
                Item.onhand = en.Onhand;
                Item.TimeStamp = en.TimeStamp;
                Item.gsku = en.SkunID;
                Item.localCode = styleID.Substring(0, 11);
                // Same stock string layout as in GetBUYQQitemS, so the add and stock paths agree
                // on field order.
                Item.stockInfo = "541|^|" + en.SkunID + "|^|" + en.SkunID + "|^|" + marketPrice + "|^|" + price1 + "|^|" + en.Onhand.ToString() + "|^|NULL|^|NULL|^|STOCK_STATE_SELLING|^|2-5";
                
                Item.market_price = int.Parse(marketPrice);
                Item.metaclass_id = category;
                
                Item.price = price1;
                Item.usku = UMProductBLL.Instance.LoadSkuIID(BuyQQSetting.UNION_MALL_ID, en.SkunID);
                Items.Add(Item);
            }
            return Items;
        }

        /// <summary>
        /// Groups the style's SKUs by color and returns one item per color, carrying a stock list
        /// of per-size entries, a size list and brand, code and color properties. Unlike
        /// GetBUYQQitemS, every lookup here uses PaipaiSetting.UNION_MALL_ID. Only 13-character IDs
        /// narrow by color. The result is null when the category is missing or no inventory rows
        /// remain.
        /// </summary>
        private List<BUYQQITEM> GetBUYQQITEMS_catg(string styleID,bool isupload=false)
        {
            string productName, productDesc, size, sizeName, regMessage;
            string SKUCode = string.Empty;
            string marketPrice;
            int price1;
            string category;
            List<BUYQQITEM> Items = new List<BUYQQITEM>();
            category = UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (category == "999")
            {
                Items = null;
                return Items;
            }
            string CatID = UMCategoryBLL.Instance.GetItemCustomerCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            marketPrice = (UMProductBLL.Instance.GetstyleOriPrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0");
            marketPrice = marketPrice.Replace(".00", "");
            productDesc = UMProductBLL.Instance.GetStyleDesc(styleID.Substring(0, 11));
            price1 = int.Parse((UMProductBLL.Instance.GetstylePrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0"));
            string Props = UMPropertyBLL.Instance.GetPaiPaiProductProps(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));

            if (category == "34512")
            {
                Props += "6FE:80|";
            }
            if (category == "202021" || category == "202020") Props += "2b0:1|";
            if (category == "22104") Props += "6e:55^6e:SELBEVO|";
            if (category == "27605") Props += "66:1|4d:1|47:25|";
            if (category == "20571") Props += "2c74:8|";
            Props += "31:1|30:800|";
            List<UmSkun> invys = UMProductBLL.Instance.GetStyleWSInvy(styleID.Substring(0, 11), PaipaiSetting.UNION_MALL_ID, 5);
            if (styleID.Length == 13)
            {
                string clr = styleID.Substring(11, 2);
                List<UmSkun> list = new List<UmSkun>(invys);
                foreach (UmSkun en in list)
                {
                    if (en.ColorID != clr)
                    {
                        invys.Remove(en);
                    }
                }
            }
            // Collects distinct colors. The key scan stops Hashtable.Add from throwing
            // ArgumentException on a repeated color. Hashtable enumeration does not follow
            // insertion order, so the order of the returned items is not fixed.
            IDictionary colors = new Hashtable();
            foreach (UmSkun en in invys)
            {
                string color = en.ColorID;
                string colorName = en.ColorName;
                bool flag = false;
                foreach (DictionaryEntry entry in colors)
                {
                    if (entry.Key.ToString() == color)
                    {
                        flag = true;
                        break;
                    }
                }

                if (!flag) colors.Add(color, colorName);


            }

            if (colors.Count > 0)
            {
                foreach (DictionaryEntry entry in colors)
                {
                    BUYQQITEM Item = new BUYQQITEM();
                    string localcode = string.Empty;
                    productName = UMProductBLL.Instance.GetStyleTitleSpecial(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11), 0, 0);
                    if (string.IsNullOrEmpty(productName) || productName.Length > 30)
                    {
                        productName = UMProductBLL.Instance.GetStyleTitleHead(styleID.Substring(0, 11)) + UMProductBLL.Instance.GetStyleName(styleID.Substring(0, 11)) + " " + styleID.Substring(0, 11);
                        if (productName.Length > 30)
                        {
                            productName = UMProductBLL.Instance.GetStyleTitleHead(styleID.Substring(0, 11)) + UMProductBLL.Instance.GetStyleName(styleID.Substring(0, 11)) + " " + styleID.Substring(0, 8);
                        }
                    }
                    string ActDate = UMProductBLL.Instance.GetStyleBackOrderDate(styleID.Substring(0, 11));
                    // Unlike GetBUYQQitemS, no color or size suffix is added; one title covers
                    // every size of the color.
                    productName = Tools.Instance.GetTitle(PaipaiSetting.UNION_MALL_ID, productName, marketPrice.Substring(0, marketPrice.Length - 2), (price1 / 100).ToString(),ActDate,styleID.Substring(0,11));

                    Item.name = productName;
                    // Example: style 12345678901 and color 07 give local code GIO-1234567890107.
                    // That same code is also stored as a property.
                    Item.localCode = "GIO-"+styleID.Substring(0, 11) + entry.Key ;
                    Item.custom_class_id = CatID;
                    Item.arrt = Props;
                    Item.market_price = int.Parse(marketPrice);
                    Item.metaclass_id = category;
                    Item.detail_desc = string.Empty;
                    // Brand property is chosen by which marker substrings the title contains,
                    // checked in this order; the first match wins, with a default brand otherwise.
                    if (productName.Contains("示例男童") || productName.Contains("示例女童"))
                        Item.properties.Add("品牌", "示例KID");
                    else if (productName.Contains("示例男装") ||productName.Contains("示例女装"))
                        Item.properties.Add("品牌", "示例");
                    else if (productName.Contains("示例BSX男装") || productName.Contains("示例BSX女装"))
                        Item.properties.Add("品牌", "示例BSX");
                    else
                        Item.properties.Add("品牌", "示例");
                    Item.properties.Add("货号", Item.localCode);
                    Item.properties.Add("颜色", entry.Value);
                    string s = string.Empty;
                    // Builds one stock entry per SKU of this color, carrying the SKU's own price
                    // in hundredths, its stock and its timestamp.
                    foreach (UmSkun sku in invys)
                    {
                        if (sku.ColorID == entry.Key.ToString())
                        {
                            int skuPrice = int.Parse((UMProductBLL.Instance.GetSkunPrice(PaipaiSetting.UNION_MALL_ID, sku.SkunID, "CN") * 100).ToString("f0"));
                            // price1 only grows and is not reset between colors. Each color's
                            // price is the highest SKU price seen so far, including SKUs of
                            // earlier colors in the enumeration.
                            if (price1 < skuPrice)
                                price1 = skuPrice;
                            StockItem item = new StockItem(sku.SkunID, entry.Value.ToString(), sku.SizeName, skuPrice, (int)sku.Onhand, sku.TimeStamp);

                            Item.stockList.Add(item);
                            // Sizes are joined with "&", so S, M and L give "S&M&L".
                            if (s.Length != 0) s += "&";
                            s += sku.SizeName;
                        }
                    }
                    Item.price = price1;
                    Item.properties.Add("尺码", s);
                    Items.Add(Item);
                }
            }
            else
            {
                Items = null;
            }
            return Items;
        }
        #endregion

        #region 本地函数或调用自拍拍
        /// <summary>
        /// Full sync for a style. Each SKU without a stored remote id is added, and each mapped SKU
        /// gets stock, attributes, detail and pictures resent. The returned value is only the last
        /// assignment made: with several SKUs, the last SKU's final call decides it, so an earlier
        /// failure can still end in true. A null or empty item list returns true.
        /// </summary>
        public bool stylesUpdateOnhand(string styleID)
        {
            bool result = true;
            List<BUYQQITEM> buyqqItems = GetBUYQQitemS(styleID);
            if (buyqqItems != null)
            {
                if (buyqqItems.Count > 0)
                {
                    foreach (BUYQQITEM Item in buyqqItems)
                    {
                        Item.productCode = UMProductBLL.Instance.LoadSkuIID(BuyQQSetting.UNION_MALL_ID, Item.gsku);
                        if (string.IsNullOrEmpty(Item.productCode))
                        {
                            // buyQQAddItem already sends detail and pictures after a successful
                            // add, so on this path a new SKU gets both twice.
                            if (buyQQAddItem(Item))
                            {
                                result = buyQQAddSkuDetail(Item);
                                result = BUYQQUploadImag(Item);
                            }
                        }
                        else
                        {
                            // Order on mapped SKUs is stock and price, then attributes, then
                            // detail, then pictures. Each call overwrites result.
                            result = buyqqModifyStock(Item);
                            result = buyqqModifyProperties(Item);
                            result = buyQQAddSkuDetail(Item);
                            result = BUYQQUploadImag(Item);
                        }
                    }
                }

            }
            return result;
        }
        /// <summary>
        /// Stock sync using the lightweight items. Mapped SKUs get one modifySKUStock call.
        /// Unmapped SKUs are uploaded only when stock is above zero, and the upload's outcome does
        /// not change the returned value.
        /// </summary>
        public bool stylesUpdateOnhand_new(string styleID)
        {
            bool result = true;
            List<BUYQQITEM> buyqqItems = GetBUYQQitemS_onhand(styleID);
            if (buyqqItems != null)
            {
                if (buyqqItems.Count > 0)
                {
                    foreach (BUYQQITEM Item in buyqqItems)
                    {
                        Item.productCode = UMProductBLL.Instance.LoadSkuIID(BuyQQSetting.UNION_MALL_ID, Item.gsku);
                        if (string.IsNullOrEmpty(Item.productCode))
                        {
                            if (Item.onhand > 0L)
                                UploadProduct(Item.gsku);
                        }
                        else
                        {
                            result = buyqqModifyStock(Item);
                        }
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Runs the stock sync first, so in-stock SKUs that were never added get uploaded and
        /// mapped. It then rebuilds full items and resends pictures only for SKUs that have a
        /// remote id, logging the rest as not uploaded.
        /// </summary>
        private void StyleUpdateImage(string styleID)
        {
            UpdateOnhand(styleID);
            List<BUYQQITEM> buyqqItems =GetBUYQQitemS(styleID);
            if (buyqqItems != null)
            {
                if (buyqqItems.Count > 0)
                {
                    foreach (BUYQQITEM Item in buyqqItems)
                    {
                        Item.productCode = UMProductBLL.Instance.LoadSkuIID(BuyQQSetting.UNION_MALL_ID, Item.gsku);
                        if (string.IsNullOrEmpty(Item.productCode)) Log(Item.gsku + "没有上传", "F");
                        else
                        {
                            BUYQQUploadImag(Item);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same order as StyleUpdateImage: stock sync first, then detail and pictures for mapped
        /// SKUs. upload is passed on to GetHtmlDesc through GetBUYQQitemS.
        /// </summary>
        public void StyleUpdateDesc(string styleID,bool upload=false)
        {


            UpdateOnhand(styleID);

            List<BUYQQITEM> buyqqItems = GetBUYQQitemS(styleID,upload);
            if (buyqqItems != null)
            {
                if (buyqqItems.Count > 0)
                {
                    foreach (BUYQQITEM Item in buyqqItems)
                    {
                        Item.productCode = UMProductBLL.Instance.LoadSkuIID(BuyQQSetting.UNION_MALL_ID, Item.gsku);
                        if (string.IsNullOrEmpty(Item.productCode)) Log(Item.gsku + "没有上传", "F");
                        else
                        {
                            buyQQAddSkuDetail(Item);
                            BUYQQUploadImag(Item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends modifySKU for every mapped SKU of the style; unmapped SKUs are only logged. No
        /// stock sync runs first here.
        /// </summary>
        private void StyleUpdateProperties(string styleID)
        {
            List<BUYQQITEM> buyqqItems =GetBUYQQitemS(styleID);
            if (buyqqItems != null)
            {
                if (buyqqItems.Count > 0)
                {
                    foreach (BUYQQITEM Item in buyqqItems)
                    {
                        Item.productCode = UMProductBLL.Instance.LoadSkuIID(BuyQQSetting.UNION_MALL_ID, Item.gsku);
                        if (string.IsNullOrEmpty(Item.productCode)) Log(Item.gsku + "没有上传", "F");
                        else buyqqModifyProperties(Item);
                    }
                }
            }
        }
        /// <summary>
        /// Adds only SKUs that have no stored remote id; mapped ones are skipped without any call.
        /// An empty list returns false silently. A null list, which comes from a missing default
        /// category, returns false, sends a mail and writes paipaierrlog.
        /// </summary>
        public bool StyleUpload(string styleID)
        {
            bool result = true;
            List<BUYQQITEM> buyqqItems = GetBUYQQitemS(styleID);
            if (buyqqItems != null)
            {
                if (buyqqItems.Count > 0)
                {
                    foreach (BUYQQITEM Item in buyqqItems)
                    {
                        Item.productCode = UMProductBLL.Instance.LoadSkuIID(BuyQQSetting.UNION_MALL_ID, Item.gsku);
                        if (string.IsNullOrEmpty(Item.productCode))
                            buyQQAddItem(Item);
                    }
                }
                else
                    result = false;
            }
            else
            {
                result = false;
                System.Text.StringBuilder strb = new System.Text.StringBuilder();
                strb.AppendLine("<span>拍拍 运行上款方法 更新时出错:");
                strb.AppendLine("</br>");
                strb.AppendLine("出错信息: 获取商品上款列表出错");
                strb.AppendLine("</br>");
                strb.AppendLine("出错码:");
                strb.AppendLine("</br>");
                strb.AppendLine("详细参数: " + styleID);
                strb.AppendLine("</br>");
                strb.AppendLine("商品名称: ");
                strb.AppendLine("</br>");
                strb.AppendLine("商品SKU: ");
                strb.AppendLine("</br>");
                strb.AppendLine("操作人: " + Environment.UserName);
                strb.AppendLine("</br>");
                strb.AppendLine("操作机号: " + Environment.MachineName);
                strb.AppendLine("</br>");
                strb.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "QQ网购API出错", strb.ToString());
                UMProductBLL.Instance.paipaierrlog(styleID, "", "获取商品上款列表出错");
            }
            return result;
        }
        #endregion
        #region QQ

        #region buyqq

        /// <summary>
        /// 更新商品属性
        /// </summary>
        /// <param name="Item"></param>
        /// <returns></returns>
        private bool buyqqModifyProperties(BUYQQITEM Item)
        {
            // Success is errorCode "0" in the JSON reply; any other code is logged, mailed and
            // returns false.
            bool result = true;
            List<FormField> formFields = PasetoModifyProperties(Item);
            string Up = string.Empty;
            ApiClient client = new ApiClient();

            Up = client.InvokeOpenApi("http://api.buy.qq.com/item/modifySKU.xhtml", formFields, null);
            
            JObject obj = null;
            // The reply may be wrapped in an object keyed modifySKU. Only the first 20 characters
            // are searched for that key, and a reply shorter than 20 characters makes Substring
            // throw. A key at index 0 is not counted, which a JSON object starting with "{" never
            // has.
            if (Up.Substring(0,20).IndexOf("modifySKU")> 0 )
                obj = JObject.Parse(JObject.Parse(Up)["modifySKU"].ToString().Trim());
            else
                obj = JObject.Parse(Up);

            
            if (obj["errorCode"].ToString().Trim() != "0")
            {
                Log("更新属性失败：" + Item.gsku + ":" + Item.usku + ":" + Item.arrt + ":" + Up, "F");
                result = false;
                System.Text.StringBuilder strb = new System.Text.StringBuilder();

                strb.AppendLine("<span>QQ网购 运行buyqqModifyProperties方法 更新时出错:");
                strb.AppendLine("</br>");
                strb.AppendLine("出错信息: " + Up);
                strb.AppendLine("</br>");
                strb.AppendLine("出错码:" + obj["errorCode"].ToString().Trim());
                strb.AppendLine("</br>");
                strb.AppendLine("详细参数: ");
                strb.AppendLine("</br>");
                strb.AppendLine("商品名称: " + Item.name);
                strb.AppendLine("</br>");
                strb.AppendLine("商品SKU: " + Item.gsku + "    " + Item.usku);
                strb.AppendLine("</br>");
                strb.AppendLine("操作人: " + Environment.UserName);
                strb.AppendLine("</br>");
                strb.AppendLine("操作机号: " + Environment.MachineName);
                strb.AppendLine("</br>");
                strb.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "QQ网购API出错", strb.ToString());
            }
            else
            {
                result = true;
                Log("更新属性成功：" + Item.gsku + ":" + Item.usku + ":" + Item.arrt);
            }
            return result;
        }
        private bool buyqqModifyStock(BUYQQITEM Item)
        {
            // Sends price in hundredths and the current stock for one remote SKU. Codes 0 and 3743
            // both count as success.
            bool result = false;
            List<FormField> formFields = PasetoModifyPrice(Item);
            string Up = string.Empty;
            string message = string.Empty;
            BuyQQClient client = new BuyQQClient();
            Up = client.InvokeOpenApi("http://api.buy.qq.com/item/modifySKUStock.xhtml", formFields, null);
            JObject obj = null;
            // Unlike buyqqModifyProperties, the whole reply is searched for the wrapper key.
            if (Up.IndexOf("modifySKUStock") > 0)
                obj = JObject.Parse(JObject.Parse(Up)["modifySKUStock"].ToString().Trim());
            else
                obj = JObject.Parse(Up);

            if (obj["errorCode"].ToString().Trim() != "0" && obj["errorCode"].ToString().Trim() != "3743")
            {
                Log(Up, "F");
                result = false;
                // No mail for codes 4097, 681 and 8192, nor when the SendEmailStat app setting is
                // anything but "Y". The failure is still logged.
                if (obj["errorCode"].ToString().Trim() != "4097" && obj["errorCode"].ToString().Trim() != "681" && obj["errorCode"].ToString().Trim() != "8192" && System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    string errorText = string.Empty;
                    System.Text.StringBuilder strb = new System.Text.StringBuilder();
                    strb.AppendLine("<span>QQ网购 运行BuyQQModifyStock方法 更库存新价格时出错:");
                    strb.AppendLine("</br>");
                    errorText = obj["errorMessage"].ToString().Trim();
                    errorText = Tools.Instance.Analysis(errorText);
                    strb.AppendLine("出错信息:" + errorText);
                    strb.AppendLine("</br>");
                    errorText = obj["errorCode"].ToString().Trim();
                    errorText = Tools.Instance.Analysis(errorText);
                    strb.AppendLine("出错码:" + errorText);
                    strb.AppendLine("</br>");
                    strb.AppendLine("详细参数: ");
                    strb.AppendLine("</br>");
                    strb.AppendLine("商品名称: " + Item.name);
                    strb.AppendLine("</br>");
                    strb.AppendLine("商品SKU: " + Item.localCode);
                    strb.AppendLine("</br>");
                    strb.AppendLine("操作人: " + Environment.UserName);
                    strb.AppendLine("</br>");
                    strb.AppendLine("操作机号: " + Environment.MachineName);
                    strb.AppendLine("</br>");
                    strb.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍 运行PaiPaiModifyStock方法 更新价格时出错", strb.ToString());
                }
                // On failure, one inventory log row marked "F" is written per entry in
                // Item.stockList, under the PaipaiSetting channel. On success a single "Y" row for
                // the SKU is written under the BuyQQSetting channel.
                foreach (StockItem subItem in Item.stockList)
                {
                    UMProductBLL.Instance.SaveInvyLog(PaipaiSetting.UNION_MALL_CHANNELID, subItem.Sku, subItem.TimeStamp, subItem.Stock, "F", "出错信息:" + Tools.Instance.Analysis(obj["errorMessage"].ToString().Trim()));
                    message = message + subItem.Sku + "|" + subItem.Stock.ToString() + "|" + subItem.TimeStamp.ToString() + ";";
                }
                message += Up;
                Log("库存更新失败：" + message, "F");
            }
            else
            {
                result = true;

                UMProductBLL.Instance.SaveInvyLog(BuyQQSetting.UNION_MALL_CHANNELID, Item.gsku, Item.TimeStamp, (int)Item.onhand, "Y", "");
                message = message + Item.gsku + "|库存：" + Item.onhand.ToString() + "|" + Item.TimeStamp.ToString() + ";";
            
                Log("库存更新成功：" + message);
            }
            return result;

        }

        /// <summary>
        /// Adds one SKU and returns whether the add and its follow-up bookkeeping succeeded. The
        /// XML reply is stripped of '=' and '"' before parsing, as in GetSkus. On success the new
        /// remote id is stored locally, then detail and pictures are sent.
        /// </summary>
        private bool buyQQAddItem(BUYQQITEM item)
        {
            bool result = true;
            

            
            List<FormField> formFields = PasetoAdd(item);
            string Up = string.Empty;
            BuyQQClient client = new BuyQQClient();

            Up = client.InvokeOpenApi("http://api.buy.qq.com/item/addSKU.xhtml", formFields, null);
            Up = Up.Replace("=", "");
            Up = Up.Replace("\"", "");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Up);
            string state = doc.DocumentElement["errorCode"].InnerText.ToString();
            string errregn, ikey, usku, typeID;
            if (state == "0")
            {
                try
                {
                    result = true;
                    errregn = doc.DocumentElement["errorMessage"].InnerText.ToString();
                    ikey = doc.DocumentElement["skuId"].InnerText.ToString();
                    // Falls back to the local SKU code when the reply's skuLocalCode is blank, and
                    // to size plus color attributes with '|' removed when salesAttribute is empty.
                    // Example: sizearrt "a:1|" and colarrt "b:2|" give "a:1|b:2".
                    usku = doc.DocumentElement["skuLocalCode"].InnerText.ToString().Trim() == "" ? item.gsku : doc.DocumentElement["skuLocalCode"].InnerText.ToString().Trim();
                    typeID = doc.DocumentElement["salesAttribute"].InnerText.ToString() == "" ? item.sizearrt + item.colarrt.Replace("|", "") : doc.DocumentElement["salesAttribute"].InnerText.ToString().Trim();

                    // Both fields get the new remote id, because buyQQAddSkuDetail reads usku and
                    // the picture calls read usku and productCode.
                    item.usku = ikey;
                    item.productCode = ikey;

                    // The mapping row is keyed by the first 11 characters of the code, so a
                    // returned code shorter than that throws and lands in the catch.
                    UMProductBLL.Instance.SaveStyleOutID(BuyQQSetting.UNION_MALL_ID, usku.Substring(0, 11), usku, ikey, typeID);

                    Log("上款成功：" + item.gsku + ":" + ikey);
                    buyQQAddSkuDetail(item);
                    BUYQQUploadImag(item);
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            else
            {
                result = false;
                errregn = doc.DocumentElement["errorMessage"].InnerText.ToString();

                // Each field falls back to local values when its element is absent.
                if (doc.DocumentElement["skuId"] == null)
                    ikey = item.gsku;
                else
                    ikey = doc.DocumentElement["skuId"].InnerText.ToString();
                if (doc.DocumentElement["skuLocalCode"] == null)
                    usku = item.gsku;
                else
                    usku = doc.DocumentElement["skuLocalCode"].InnerText.ToString();
                if (doc.DocumentElement["salesAttribute"] == null)
                    typeID = item.sizearrt + item.colarrt.Replace("|", "");
                else
                    typeID = doc.DocumentElement["salesAttribute"].InnerText.ToString();

                Log("上款失败：" + item.gsku + ":" + errregn, "F");
                System.Text.StringBuilder strb = new System.Text.StringBuilder();
                strb.AppendLine("<span>QQ网购 运行buyqqAddItem方法 更新时出错:");
                strb.AppendLine("</br>");
                strb.AppendLine("出错信息: " + errregn);
                strb.AppendLine("</br>");
                strb.AppendLine("出错码:" + state);
                strb.AppendLine("</br>");
                strb.AppendLine("详细参数: ");
                strb.AppendLine("</br>");
                strb.AppendLine("商品名称: " + item.name);
                strb.AppendLine("</br>");
                strb.AppendLine("商品SKU: " + item.gsku);
                strb.AppendLine("</br>");
                strb.AppendLine("操作人: " + Environment.UserName);
                strb.AppendLine("</br>");
                strb.AppendLine("操作机号: " + Environment.MachineName);
                strb.AppendLine("</br>");
                strb.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "QQ网购API出错", strb.ToString());
            }
            return result;
        }
        /// <summary>
        /// Posts the item's detail HTML to the remote SKU named by usku. It returns true only for
        /// errorCode "0"; other codes are logged and mailed.
        /// </summary>
        private bool buyQQAddSkuDetail(BUYQQITEM item)
        {
            bool result = false;
            // Mutates the item: single quotes become double quotes, and both parentheses become
            // spaces. <img src='a(1).jpg'> turns into <img src="a 1 .jpg">. A repeated call on the
            // same item changes nothing further. detail_desc must not be null here.
            item.detail_desc = item.detail_desc.Replace("'", "\"");
            item.detail_desc = item.detail_desc.Replace("(", " ");
            item.detail_desc = item.detail_desc.Replace(")", " ");

            List<FormField> formFields = PaseToSkuDetail(item);
            
            string Up = string.Empty;
            BuyQQClient client = new BuyQQClient();

            Up = client.InvokeOpenApi("http://api.buy.qq.com/item/addSKUDetail.xhtml", formFields, null);
            Up = Up.Replace("=", "");
            Up = Up.Replace("\"", "");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Up);
            string state = doc.DocumentElement["errorCode"].InnerText.ToString();
            string errregn;
            if (state == "0")
            {
                Log("更新内页成功：" + item.gsku + ":" + item.usku);
                errregn = doc.DocumentElement["errorMessage"].InnerText.ToString();
                result = true;
            }
            else
            {
                result = false;
                errregn = doc.DocumentElement["errorMessage"].InnerText.ToString();
                Log("更新内页失败：" + item.gsku + ":" + item.usku + ":" + errregn, "F");
                System.Text.StringBuilder strb = new System.Text.StringBuilder();
                strb.AppendLine("<span>"+BuyQQSetting.UNION_MALL_NAME+" 运行buyqqaddSKUDetail方法 更新时出错:");
                strb.AppendLine("</br>");
                strb.AppendLine("出错信息: " + errregn);
                strb.AppendLine("</br>");
                strb.AppendLine("出错码:" + state);
                strb.AppendLine("</br>");
                strb.AppendLine("详细参数: ");
                strb.AppendLine("</br>");
                strb.AppendLine("商品名称: " + item.name);
                strb.AppendLine("</br>");
                strb.AppendLine("商品SKU: " + item.gsku);
                strb.AppendLine("</br>");
                strb.AppendLine("操作人: " + Environment.UserName);
                strb.AppendLine("</br>");
                strb.AppendLine("操作机号: " + Environment.MachineName);
                strb.AppendLine("</br>");
                strb.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "QQ网购API出错", strb.ToString());
            }
            return result;
        }

        /// <summary>
        /// Asks how many pictures the remote SKU already has. The result is true only when the
        /// reply's errorCode is "0" and countTotal is at least 5; any other code gives false.
        /// </summary>
        public bool BUYQQUploadImaglist(string skuid)
        {
            bool result = false;
            string Up = string.Empty;
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", BuyQQSetting.Charset));
            formFields.Add(new StringField("format", "json"));
            formFields.Add(new StringField("pureData", BuyQQSetting.PureData));
            formFields.Add(new StringField("cooperatorId", BuyQQSetting.QQid.ToString()));
            formFields.Add(new StringField("skuId", skuid));
            BuyQQClient client = new BuyQQClient();
            Up = client.InvokeOpenApi("http://api.buy.qq.com/item/getSKUPicList.xhtml", formFields, null);
            // Inserts a comma between adjacent objects in the reply text before it is parsed.
            Up = Up.Replace("}{", "},{");
            JObject obj = null;
            if (Up.IndexOf("getSKUPicList") > 0)
                obj = JObject.Parse(JObject.Parse(Up)["getSKUPicList"].ToString().Trim());
            else
                obj = JObject.Parse(Up);
            if (obj["errorCode"].ToString().Trim() == "0")
            {
                if (int.Parse(obj["countTotal"].ToString().Replace("\"", "").Trim()) < 5) result = false;
                else result = true;
            }
            return result;
        }

        private bool BUYQQUploadImag(BUYQQITEM Item)
        {
            // Skips the whole upload when the remote SKU already holds five or more pictures.
            if (BUYQQUploadImaglist(Item.usku))
                return true;

            bool result = true;
            string message;
            int count, i, m;
            // A null list, from a missing picture folder, is handled the same way as an empty one:
            // a log entry, a mail, and false.
            if (Item.imageList == null || Item.imageList.Count == 0)
            {
                result = false;
                Log("更新图片失败：没有获取到图片：" + Item.gsku+":"+Item.usku, "F");
                System.Text.StringBuilder strb1 = new System.Text.StringBuilder();
                strb1.AppendLine("<span>QQ网购 运行BUYQQUploadImag方法 更新时出错:");
                strb1.AppendLine("</br>");
                strb1.AppendLine("出错信息: " + Item.localCode + "没有图片");
                strb1.AppendLine("</br>");
                strb1.AppendLine("出错码:");
                strb1.AppendLine("</br>");
                strb1.AppendLine("详细参数: " + Item.localCode + "没有图片");
                strb1.AppendLine("</br>");
                strb1.AppendLine("商品名称: " + Item.name);
                strb1.AppendLine("</br>");
                strb1.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-",""));
                strb1.AppendLine("</br>");
                strb1.AppendLine("操作人: " + Environment.UserName);
                strb1.AppendLine("</br>");
                strb1.AppendLine("操作机号: " + Environment.MachineName);
                strb1.AppendLine("</br>");
                strb1.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "QQ网购API出错", strb1.ToString());
                return result;
            }
            message = string.Empty;
            count = 0;
            // All images are re-sent on each round. A round with more than 4 successes, or with
            // every image succeeding, ends the loop early.
            for (m = 0; m < 3; m++)//最多尝试3次
            {
                count = 0;
                for (i = 0; i < Item.imageList.Count; i++)
                {
                    string strResult = string.Empty;
                    // Indexes 0 to 4 upload the file itself under the pic part with option 0.
                    // Later indexes send only a URL with option 1 via PasetoModifyPicU.
                    if (i < 5)
                    {
                        List<FormField> formFields = PasetoModifyPic(Item, i);
                        IDictionary<string, PaipaiFileItems> picitem = new Dictionary<string, PaipaiFileItems>();
                        picitem.Add("pic", new PaipaiFileItems(Item.imageList[i].ImagePath));
                        strResult = string.Empty;
                        BuyQQClient client = new BuyQQClient();
                        strResult = client.InvokeOpenApi("http://api.buy.qq.com/item/addSKUPic.xhtml", formFields, picitem);
                    }
                    else
                    {
                        List<FormField> formFields = PasetoModifyPicU(Item, i);
                        strResult = string.Empty;
                        BuyQQClient client = new BuyQQClient();
                        strResult = client.InvokeOpenApi("http://api.buy.qq.com/item/addSKUPic.xhtml", formFields, null);
                    }
                    
                    JObject obj = null;
            
                    // Same wrapper check as buyqqModifyProperties. A reply under 20 characters
                    // makes Substring throw.
                    if (strResult.Substring(0, 20).IndexOf("addSKUPic") > 0)
                        obj = JObject.Parse(JObject.Parse(strResult)["addSKUPic"].ToString());
                    else
                        obj = JObject.Parse(strResult);

                    if (obj["errorCode"].ToString().Trim() != "0")
                    {
                        // message is not cleared between rounds, so a picture that fails in all
                        // three rounds appears three times in the mail.
                        message = message + "更新图片失败：第" + i + "张 ： " + obj["errorMessage"].ToString().Trim() + "\n";
                        Log("更新图片失败：第" + i + "张 ： " + obj["errorCode"].ToString().Trim() + Item.gsku + ":" + Item.usku, "F");
                    }
                    else
                    {
                        count++;
                        Log("更新图片成功：第" + i + "张 ： " + Item.gsku + ":" + Item.usku);

                    }
                }
                // Example: with 3 pictures, 2 successes in round one means a retry, and 3 in round
                // two ends the loop. With 5 pictures all failing, all three rounds run, count ends
                // at 0, and a mail follows.
                if (count > 4 || count == Item.imageList.Count)
                {
                    break;
                }
            }
            // A mail is sent only when all three rounds ran and fewer than 4 uploads succeeded.
            // With exactly 4 successes out of 5 images, neither the early exit nor the mail
            // happens, and true is returned.
            if (m == 3 && count < 4)
            {

                result = false;
                System.Text.StringBuilder strb = new System.Text.StringBuilder();
                strb.AppendLine("<span>QQ网购 运行buyqqUploadImage方法 更新时出错:");
                strb.AppendLine("</br>");
                strb.AppendLine("出错信息: " + message);
                strb.AppendLine("</br>");
                strb.AppendLine("商品名称: " + Item.name);
                strb.AppendLine("</br>");
                strb.AppendLine("商品SKU: " + Item.gsku);
                strb.AppendLine("</br>");
                strb.AppendLine("商品SKUID: " + Item.usku);
                strb.AppendLine("</br>");
                strb.AppendLine("操作人: " + Environment.UserName);
                strb.AppendLine("</br>");
                strb.AppendLine("操作机号: " + Environment.MachineName);
                strb.AppendLine("</br>");
                strb.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "QQ网购API出错", strb.ToString());



            }
            return result;
        }
        /// <summary>
        /// Builds a paging request of 40 entries per page for the given page number, using the
        /// PaipaiSetting account values.
        /// </summary>
        public static List<FormField> PasetoOnsale(string pageIndex)
        {

            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("format", PaipaiSetting.Format));
            formFields.Add(new StringField("uin",PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("pageSize", "40"));
            formFields.Add(new StringField("pageIndex", pageIndex));
            formFields.Add(new StringField("extendInfo", "0"));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("orderType", "0"));
            formFields.Add(new StringField("itemState", "1"));
            return formFields;
        }

        /// <summary>
        /// Fields for addSKU. itemID is the 11-character style code, skuLocalCode is the local SKU
        /// code, and attr and stockInfo come prebuilt from GetBUYQQitemS.
        /// </summary>
        public static List<FormField> PasetoAdd(BUYQQITEM Item)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("format", BuyQQSetting.Format));
            formFields.Add(new StringField("cooperatorId", PaipaiSetting.QQid.ToString()));

            formFields.Add(new StringField("itemID", Item.localCode));
            formFields.Add(new StringField("skuTitle", Item.name));
            formFields.Add(new StringField("attr", Item.arrt));
            formFields.Add(new StringField("classId", Item.metaclass_id));
            formFields.Add(new StringField("skuLocalCode", Item.gsku));
            formFields.Add(new StringField("marketPrice", Item.market_price.ToString()));
            formFields.Add(new StringField("stockInfo", Item.stockInfo));
            formFields.Add(new StringField("customCategory", Item.custom_class_id));
            return formFields;
        }

        public static List<FormField> PasetoGetSku(string categoryID)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("format", BuyQQSetting.Format));
            formFields.Add(new StringField("cooperatorId", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("categoryId", categoryID));
            // The start time is fixed to 1980-01-01 00:00:00 in that format, so the request covers
            // SKUs since then.
            formFields.Add(new StringField("startTime", DateTime.Parse("1980-01-01").ToString("yyyy-MM-dd HH:mm:ss")));
            return formFields;
        }
        /// <summary>
        /// skuId must already hold the remote id, so this runs only after an add has succeeded or a
        /// stored mapping was loaded.
        /// </summary>
        public static List<FormField> PaseToSkuDetail(BUYQQITEM Item)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("format", BuyQQSetting.Format));
            formFields.Add(new StringField("cooperatorId", PaipaiSetting.QQid.ToString()));
            
            formFields.Add(new StringField("skuId", Item.usku));
            formFields.Add(new StringField("skuDetail", Item.detail_desc));
            return formFields;
        }
        /// <summary>
        /// Identifies the picture slot by index. The file itself is attached separately by the
        /// caller as the pic part.
        /// </summary>
        public static List<FormField> PasetoModifyPic(BUYQQITEM product, int index)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", BuyQQSetting.Charset));
            formFields.Add(new StringField("format", "json"));
            formFields.Add(new StringField("pureData", BuyQQSetting.PureData));
            formFields.Add(new StringField("cooperatorId", BuyQQSetting.QQid.ToString()));
            formFields.Add(new StringField("skuId", product.productCode));
            formFields.Add(new StringField("option", "0"));
            formFields.Add(new StringField("index", index.ToString()));


            return formFields;
        }
        public static List<FormField> PasetoModifyPicU(BUYQQITEM product, int index)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", BuyQQSetting.Charset));
            formFields.Add(new StringField("format", "json"));
            formFields.Add(new StringField("pureData", BuyQQSetting.PureData));
            formFields.Add(new StringField("cooperatorId", BuyQQSetting.QQid.ToString()));
            formFields.Add(new StringField("skuId", product.productCode));
            formFields.Add(new StringField("option", "1"));
            formFields.Add(new StringField("index", index.ToString()));
            // The URL drops the path's first two characters (the leading \\ of a share path) and
            // turns backslashes into slashes. \\a\b\c.jpg therefore becomes a/b/c.jpg after the
            // base address.
            formFields.Add(new FileField("url", "http://image.shop.example/" + product.imageList[index].ImagePath.Substring(2).Replace(@"\", @"/")));

            return formFields;
        }
        public static List<FormField> PasetoModifyProperties(BUYQQITEM product)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("format", "json"));
            formFields.Add(new StringField("cooperatorId", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("skuTitle", product.name));
            formFields.Add(new StringField("skuId", product.productCode));
            formFields.Add(new StringField("attr", product.arrt));
            formFields.Add(new StringField("customCategory", product.custom_class_id));
            return formFields;
        }
        /// <summary>
        /// The uploaded file name is the first 11 characters of styl followed by the file's own
        /// name, so styl shorter than 11 characters throws.
        /// </summary>
        public static List<FormField> PasetUploadPhoto(string path, string styl)
        {

            List<FormField> formFields = new List<FormField>();
            FileInfo file = new FileInfo(path);
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("path", @"/dce98495-e32d-4a5a-896c-02e57f5cfefa/"));
            formFields.Add(new FileField("pic", path));
            formFields.Add(new StringField("fileName", styl.Substring(0, 11) + file.Name));
            
            return formFields;

        }
        /// <summary>
        /// stockhouseId 541 matches the first field of the stock string built for adds. Price is in
        /// hundredths, as set up in the item builders.
        /// </summary>
        public static List<FormField> PasetoModifyPrice(BUYQQITEM Item)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", BuyQQSetting.Charset));
            formFields.Add(new StringField("format", "json"));
            formFields.Add(new StringField("pureData", BuyQQSetting.PureData));
            formFields.Add(new StringField("cooperatorId", BuyQQSetting.QQid.ToString()));
            formFields.Add(new StringField("skuId", Item.usku));
            formFields.Add(new StringField("stockhouseId", "541"));
            formFields.Add(new StringField("price", Item.price.ToString()));
            formFields.Add(new StringField("stockCount", Item.onhand.ToString()));

            return formFields;
        }
        /// <summary>
        /// Returns the stored remote SKU id for the given code under the PaipaiSetting mall id, or
        /// whatever LoadSkuIID returns when none is stored.
        /// </summary>
        private string GetSearchItem(string styleID)
        {
            string xmlstr = UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, styleID);

            return xmlstr;
        }


        #endregion

        #endregion


        #region

        /// <summary>
        /// Finds up to five picture files for one style and color. The search prefers 800x800
        /// files, then 500x500, and for each size tries type 2 names, then type 1, then any type. A
        /// later pattern runs only while fewer than five paths are collected. A missing folder
        /// returns null instead of an empty list.
        /// </summary>
        private List<ProductImage> AddProductImage(string styleCode, string colorCode)
        {
            List<ProductImage> lisPath = new List<ProductImage>();
            string path = @"\\photos.example\productphoto\" + styleCode;

            // Example: color 07 first matches files named like
            // 07_2_<anything>0800_0800<anything>.jpg in the style's folder.
            string filetype = colorCode + "_2_*" + "0800_0800*.jpg";

            if (!Directory.Exists(path))
            {
                return null;
            }
            else
            {
                List<string> list = new List<string>();
                list.AddRange(Directory.GetFiles(path, filetype));
                // Each stage is skipped once five paths are collected. A single stage can push the
                // list past five, and the extra paths are cut off below.
                if (list.Count < 5)
                {
                    filetype = colorCode + "_1_*" + "0800_0800*.jpg";
                    list.AddRange(Directory.GetFiles(path, filetype));
                }
                if (list.Count < 5)
                {
                    filetype = colorCode + "_*_*" + "0800_0800*.jpg";
                    // "_*_*" also matches files already added by the earlier patterns, so only
                    // files not yet in the list are added.
                    list.AddRange(Directory.GetFiles(path, filetype).Where(f => !list.Contains(f)).ToArray());
                }
                // The 500x500 patterns cannot match any 800x800 file already listed, so the first
                // two 500x500 stages add without a duplicate check.
                if (list.Count < 5)
                {
                    filetype = colorCode + "_2_*" + "0500_0500*.jpg";
                    list.AddRange(Directory.GetFiles(path, filetype));
                }
                if (list.Count < 5)
                {
                    filetype = colorCode + "_1_*" + "0500_0500*.jpg";
                    list.AddRange(Directory.GetFiles(path, filetype));
                }
                if (list.Count < 5)
                {
                    filetype = colorCode + "_*_*" + "0500_0500*.jpg";
                    list.AddRange(Directory.GetFiles(path, filetype).Where(f => !list.Contains(f)).ToArray());
                }

                // Order within one pattern follows Directory.GetFiles, which does not promise a
                // sort order, so which five files win can vary.
                int i = 0;
                foreach (string s in list)
                {
                    // A path that FileInfo rejects is skipped and not counted, so the next path
                    // can still fill its slot.
                    try
                    {
                        if (i < 5)
                        {
                            FileInfo file = new FileInfo(s);
                            ProductImage prod = new ProductImage(file.FullName);
                            lisPath.Add(prod);
                            i += 1;
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch
                    { continue; }
                }
                return lisPath;
            }
        }
        #endregion

    }
}
