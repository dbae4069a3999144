/*
 * Pushes product styles and their SKUs from the UnionMallBll data layer to a remote supplier API
 * for the mall channel identified by GalsatiaSetting.UNION_MALL_ID, and prepares the images that
 * go with them. Each public entry point takes a style or SKU ID. It reads fresh data through
 * UMProductBLL (GetZXItem for SKUs, GetStyleIDItem for the style), turns each record into a
 * FormField list with one of the static *json helpers, and serializes those lists with
 * ZouGalsatiaApi.JsonToString. The results are joined by hand into array text and sent with
 * ZouGalsatiaApi.PostOrPut to a /api/supplier/... path. A rejected call is logged, and when the
 * SendEmailStat app setting is "Y" the reply is parsed for errorCode, errorMessage and data and
 * mailed as HTML. Image files come from the product-photo share: they are copied into local
 * folders under Settings.Default.GalsatiaProduct, uploaded by FTP, or posted one file at a time
 * and then registered by URL. The class keeps no instance state between calls.
 */
namespace UnionMallSync.Galsatia
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.IO;
    using System.Text;
    using Tiger.Common;
    using Tiger.EShop.Controller;
    using UnionMallBll;
    using UnionMallSync.Properties;

    /// <summary>
    /// Derives from Handler, which supplies the Log(message[, flag]) calls used throughout, and
    /// implements ISyncProduct. Every method works from its arguments plus fresh UMProductBLL
    /// reads, so calls can be made in any order on any instance.
    /// </summary>
    public class ZouGalsatiaProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Intentionally does nothing; the type argument is ignored.
        /// </summary>
        public void DownloadSku(string type)
        {
        }

        /// <summary>
        /// For each dictionary, reads the keys style, code, code1 and colr. It finds the size-1000
        /// images of colour colr in the style's share folder and copies up to five of them into a
        /// local folder named by code1. The first copy is also resized into e0.jpg. A missing key
        /// throws a NullReferenceException at ToString and stops the remaining entries.
        /// </summary>
        public void GetStyleImg(List<IDictionary> aa)
        {
            foreach (IDictionary dictionary in aa)
            {
                // The configured local root is used as a plain string prefix, so it must already
                // end with a path separator for the appended code to form a subfolder.
                string galsatiaProduct = Settings.Default.GalsatiaProduct;
                string path = @"\\fileserver.example\productphoto\";
                string pattern = string.Empty;
                string style = dictionary["style"].ToString();
                string code = dictionary["code"].ToString();
                string code1 = dictionary["code1"].ToString();
                string colr = dictionary["colr"].ToString();
                // The local target folder is the configured root plus code, not the style; images
                // for several styles can therefore share a folder if their code values collide.
                galsatiaProduct = galsatiaProduct + code;
                // The source folder is named by the first 11 characters of the trimmed style. For
                // a 13-character style, the last two characters are dropped here.
                path = (path + SystemFunction.Left(style.Trim(), 11)) + @"\";
                // The folder is created up front, so the Directory.Exists test a few lines below
                // always passes unless creation itself threw.
                if (!Directory.Exists(galsatiaProduct))
                {
                    Directory.CreateDirectory(galsatiaProduct);
                }
                // Only first-position images at 1000x1000 for this colour are matched. For colr
                // "05", the pattern is "05_1_*_1000_1000.jpg".
                pattern = colr + "_1_*_1000_1000.jpg";
                if (Directory.Exists(galsatiaProduct))
                {
                    // No try block surrounds this call, so a missing source folder throws
                    // DirectoryNotFoundException out of the method and abandons later
                    // dictionaries.
                    string[] files = Directory.GetFiles(path, pattern);
                    // Each colour variant gets its own subfolder named by code1 under the code
                    // folder. The ori1..ori5 file names below are relative to it.
                    string destFileName = galsatiaProduct + @"\" + code1 + @"\";
                    if (!Directory.Exists(destFileName))
                    {
                        Directory.CreateDirectory(destFileName);
                    }
                    int copied = 0;
                    foreach (string file in files)
                    {
                        // This re-checks that the full path starts with the source folder plus
                        // colr. Since the search pattern already requires the colr prefix, every
                        // matched file passes.
                        if (file.Contains(path + colr))
                        {
                            copied++;
                            // Only the first matched file is resized into e0.jpg at 700x700. Later
                            // files are copied unchanged.
                            if (copied == 1)
                            {
                                new ImageEditor().Edit(file, galsatiaProduct + @"\e0.jpg", 700, 700, false, false);
                            }
                            // Copies are numbered in the order GetFiles returns them, for example
                            // ori1.jpg, ori2.jpg and so on. Existing files with the same names are
                            // handled by Tools.Instance.CopyFile.
                            Tools.Instance.CopyFile(file, destFileName, destFileName + "ori" + copied.ToString() + ".jpg");
                            // Caps each colour at five copies. With seven matching files, only
                            // ori1 to ori5 are written.
                            if (copied >= 5)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies share images for one style into local per-colour folders, then renders the
        /// style's HTML description to an image. A 13-character style selects one colour; any other
        /// length selects all colours found.
        /// </summary>
        public void GetStyleImg(string style)
        {
            string galsatiaProduct = Settings.Default.GalsatiaProduct;
            string path = @"\\fileserver.example\productphoto\";
            string colrId = string.Empty;
            string pattern = string.Empty;
            // The local folder uses the first 11 characters of the trimmed style, the same prefix
            // used for the share folder on the next line.
            galsatiaProduct = galsatiaProduct + SystemFunction.Left(style.Trim(), 11);
            path = (path + SystemFunction.Left(style.Trim(), 11)) + @"\";
            if (!Directory.Exists(galsatiaProduct))
            {
                Directory.CreateDirectory(galsatiaProduct);
            }
            // A 13-character style is read as an 11-character base plus a 2-character colour. For
            // example, a style ending in "05" restricts the pattern to "05_1_*_1000_1000.jpg".
            if (style.Trim().Length == 13)
            {
                colrId = SystemFunction.Right(style.Trim(), 2);
                pattern = colrId + "_1_*_1000_1000.jpg";
            }
            else
            {
                // "??" matches any two characters, so every colour's first-position 1000x1000
                // images are returned in one listing.
                pattern = "??_1_*_1000_1000.jpg";
            }
            if (Directory.Exists(galsatiaProduct))
            {
                // GetFiles throws if the share folder for the 11-character prefix does not exist.
                // Nothing here catches it, so ConvertProductHtml is then skipped.
                string[] files = Directory.GetFiles(path, pattern);
                List<string> colrs = new List<string>();
                foreach (string file in files)
                {
                    // The colour code is taken as the first two characters of each file name, and
                    // duplicates are skipped. Files 05_1_a and 05_1_b both yield "05", giving one
                    // entry.
                    string item = SystemFunction.Left(Path.GetFileName(file), 2);
                    if (!colrs.Contains(item))
                    {
                        colrs.Add(item);
                    }
                }
                foreach (string colr in colrs)
                {
                    // Each colour's destination is the 11-character base plus the 2-character
                    // colour. Base ABCDEFGHIJK with colour 05 gives a subfolder ABCDEFGHIJK05
                    // under the local style folder.
                    string destFileName = galsatiaProduct + @"\" + SystemFunction.Left(style.Trim(), 11) + colr + @"\";
                    if (!Directory.Exists(destFileName))
                    {
                        Directory.CreateDirectory(destFileName);
                    }
                    int copied = 0;
                    foreach (string file in files)
                    {
                        // Only files whose name begins with this colour's two characters are
                        // copied, up to five per colour. They are numbered ori1 upward within each
                        // colour folder.
                        if (Path.GetFileName(file).StartsWith(colr))
                        {
                            copied++;
                            Tools.Instance.CopyFile(file, destFileName, destFileName + "ori" + copied.ToString() + ".jpg");
                            if (copied >= 5)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // The style is passed exactly as received, untrimmed. For a 13-character style, the
            // HTML and its image go into a folder named by all 13 characters, not the 11-character
            // folder used above.
            this.ConvertProductHtml(style);
        }

        /// <summary>
        /// Returns the items whose itemId does not appear in any row's skunid column of
        /// GetYouLeItem for this mall and style. If that lookup returns null, the result is an
        /// empty list rather than null.
        /// </summary>
        private List<ZXITEM> GetUploadZXItem(string styleid, List<ZXITEM> items)
        {
            List<ZXITEM> list = new List<ZXITEM>();
            // Rows are compared as strings against itemId. A row whose skunid matches any item
            // removes that item from the result, whatever the row's other columns say.
            DataTable uploadedItems = UMProductBLL.Instance.GetYouLeItem(GalsatiaSetting.UNION_MALL_ID, styleid);
            if (uploadedItems != null)
            {
                foreach (ZXITEM zxitem in items)
                {
                    bool notUploaded = true;
                    // This is a linear scan of all rows per item, so n items and m rows cost n×m
                    // comparisons. The inner break stops at the first match.
                    foreach (DataRow row in uploadedItems.Rows)
                    {
                        if (row["skunid"].ToString() == zxitem.itemId)
                        {
                            notUploaded = false;
                            break;
                        }
                    }
                    if (notUploaded)
                    {
                        list.Add(zxitem);
                    }
                }
            }
            // The list is never null, so callers only need to test for an empty result.
            return list;
        }

        /// <summary>
        /// Collapses items to one entry per distinct colrId, keeping first-seen order. The image
        /// upload methods drive their per-colour loops from this list.
        /// </summary>
        private List<ZouGalsatiaItemColr> sumonhandColrs(List<ZXITEM> param)
        {
            List<ZouGalsatiaItemColr> list = new List<ZouGalsatiaItemColr>();
            foreach (ZXITEM zxitem in param)
            {
                bool found = false;
                string colrId = zxitem.colrId;
                string itemColor = zxitem.itemColor;
                foreach (ZouGalsatiaItemColr colr in list)
                {
                    if (colr.ItemColorID == colrId)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    // ItemColorName joins colrId, a space and itemColor. Because GetZXItem already
                    // prefixes itemColor with the colour ID, colrId "05" with itemColor "05 Red"
                    // yields "05 05 Red".
                    ZouGalsatiaItemColr item = new ZouGalsatiaItemColr {
                        ItemColorID = colrId,
                        ItemColorName = string.Format("{0}{1}{2}", colrId, " ", itemColor)
                    };
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Builds the three fields that register one already-hosted image against an item: itemId,
        /// imageType ("1" main, "0" other) and url. It is used to build the bodies sent to
        /// /api/supplier/item/image.
        /// </summary>
        public static List<FormField> imgjson(ZouGalsatiaItemPicture item)
        {
            List<FormField> list = new List<FormField>();
            list.Add(new StringField("itemId", item.itemId));
            list.Add(new StringField("imageType", item.imageType));
            list.Add(new StringField("url", item.imageurl));
            return list;
        }

        /// <summary>
        /// Maps six localized size labels to XS, S, M, L, XL and XXL by exact string match. Any
        /// other value, such as a numeric size, is returned unchanged.
        /// </summary>
        public string ConvertSize(string size)
        {
            switch (size)
            {
                case "加小码":
                    return "XS";

                case "小码":
                    return "S";

                case "中码":
                    return "M";

                case "大码":
                    return "L";

                case "加大码":
                    return "XL";

                case "加加大码":
                    return "XXL";
            }
            // Unmatched sizes fall through here, so a label with surrounding spaces is returned
            // as-is rather than converted.
            return size;
        }

        /// <summary>
        /// Writes the style's HTML description to &lt;root&gt;&lt;styleID&gt;\&lt;styleID&gt;.html,
        /// renders that file to a bitmap, crops it and saves it as &lt;styleID&gt;.jpg beside it.
        /// Any exception from the database, file or rendering steps is caught and ignored, so the
        /// caller cannot tell whether either file was written.
        /// </summary>
        public void ConvertProductHtml(string styleID)
        {
            string galsatiaProduct = Settings.Default.GalsatiaProduct;
            string pathName = string.Empty;
            galsatiaProduct = galsatiaProduct + styleID;
            if (!Directory.Exists(galsatiaProduct))
            {
                Directory.CreateDirectory(galsatiaProduct);
            }
            // The folder and both file names use styleID verbatim, so a trailing space in styleID
            // becomes part of the path.
            pathName = galsatiaProduct + @"\" + styleID + ".html";
            try
            {
                // The second argument is false, so the file is overwritten rather than appended.
                // Encoding.Unicode writes UTF-16 with a byte-order mark.
                StreamWriter writer = new StreamWriter(pathName, false, System.Text.Encoding.Unicode);
                string styleDesc = UMProductBLL.Instance.GetStyleDesc(styleID);
                string styleDefaultColr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                string htmlDesc = UMProductBLL.GetHtmlDesc(GalsatiaSetting.UNION_MALL_ID, styleID, styleDefaultColr, styleDesc);
                // Double quotes in the HTML are swapped for single quotes. GetStyleIDItem applies
                // the same replacement to the description it sends to the API.
                htmlDesc = htmlDesc.Replace("\"", "'");
                writer.WriteLine(htmlDesc);
                // The writer must be disposed before HtmlConvertImg opens the file; otherwise
                // buffered text may not yet be on disk when it is rendered.
                writer.Dispose();
                writer.Close();
                string filename = galsatiaProduct + @"\" + styleID + ".jpg";
                // The four zero arguments are passed as given to HtmlConvertImg. The bitmap it
                // returns is the source for the crop below.
                HtmlConvertImg converter = new HtmlConvertImg(pathName, 0, 0, 0, 0);
                System.Drawing.Bitmap bitmap = converter.GetBitmap();
                // Passes 10, 0, 0x2bc (700) and the rendered height to Tools.KiCut, so the output
                // keeps the full page height. The saved JPEG overwrites any previous render.
                System.Drawing.Bitmap cropped = Tools.KiCut(bitmap, 10, 0, 0x2bc, bitmap.Height);
                cropped.Save(filename, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the body fields for one item's price update. The three prices are written with
        /// double.ToString, so GetZXItem's rounding (two decimals, and whole units for sellPrice)
        /// is what the API receives.
        /// </summary>
        public static List<FormField> Pricejson(ZXITEM item)
        {
            List<FormField> list = new List<FormField>();
            list.Add(new StringField("itemId", item.itemId));
            list.Add(new StringField("supplyPrice", item.supplyPrice.ToString()));
            list.Add(new StringField("marketPrice", item.marketPrice.ToString()));
            list.Add(new StringField("sellPrice", item.sellPrice.ToString()));
            return list;
        }

        /// <summary>
        /// Builds the product-level fields used by uploadStyle when creating a product. productDesc
        /// carries the HTML description with quotes already swapped and newlines removed.
        /// </summary>
        public static List<FormField> productjson(ZXPRODUCT item)
        {
            List<FormField> list = new List<FormField>();
            list.Add(new StringField("productId", item.productId));
            list.Add(new StringField("supplyPrice", item.supplyPrice.ToString()));
            list.Add(new StringField("brandNameUs", item.brandNameUs));
            list.Add(new StringField("brandNameZhs", item.brandNameZhs));
            list.Add(new StringField("productName", item.productName));
            list.Add(new StringField("catName", item.catName));
            list.Add(new StringField("productDesc", item.productDesc));
            return list;
        }

        /// <summary>
        /// Builds the full field set for creating one item, covering identifiers, prices, colour,
        /// size, stock, barcode and description. It is used both for the nested item array in
        /// uploadStyle and for adding new SKUs in updateItems.
        /// </summary>
        public static List<FormField> toxopitems(ZXITEM item)
        {
            List<FormField> list = new List<FormField>();
            list.Add(new StringField("itemId", item.itemId));
            list.Add(new StringField("productId", item.productId));
            list.Add(new StringField("supplyPrice", item.supplyPrice.ToString()));
            list.Add(new StringField("marketPrice", item.marketPrice.ToString()));
            list.Add(new StringField("sellPrice", item.sellPrice.ToString()));
            list.Add(new StringField("itemColor", item.itemColor));
            list.Add(new StringField("itemSize", item.itemSize));
            list.Add(new StringField("stock", item.stock.ToString()));
            list.Add(new StringField("barcode", item.barcode));
            list.Add(new StringField("itemDesc", item.itemDesc));
            return list;
        }

        /// <summary>
        /// Builds the two fields for a stock update: itemId and stock as an integer string.
        /// </summary>
        public static List<FormField> Stockjson(ZXITEM item)
        {
            List<FormField> list = new List<FormField>();
            list.Add(new StringField("itemId", item.itemId));
            list.Add(new StringField("stock", item.stock.ToString()));
            return list;
        }

        /// <summary>
        /// Builds a multipart body for posting one image file of an item. index must be within
        /// item.imageList or the indexer throws; the FileField carries the local path.
        /// </summary>
        public static List<FormField> Uploadimgjson(ZXITEM item, int index)
        {
            List<FormField> list = new List<FormField>();
            list.Add(new StringField("itemId", item.itemId));
            list.Add(new StringField("imageType", item.imageList[index].imageType));
            list.Add(new FileField("file", item.imageList[index].ImagePath));
            return list;
        }

        /// <summary>
        /// Builds the base-information fields used when updating existing items: identifiers,
        /// barcode and itemDesc. Prices and stock are sent through their own endpoints.
        /// </summary>
        public static List<FormField> Upitemjson(ZXITEM item)
        {
            List<FormField> list = new List<FormField>();
            list.Add(new StringField("itemId", item.itemId));
            list.Add(new StringField("productId", item.productId));
            list.Add(new StringField("barcode", item.barcode));
            list.Add(new StringField("itemDesc", item.itemDesc));
            return list;
        }

        /// <summary>
        /// Builds the product update body. Fields that GetStyleIDItem does not fill, such as the
        /// flags, weight, specs, area, unit, material and packing list, go out with whatever
        /// ZXPRODUCT initializes them to.
        /// </summary>
        public static List<FormField> Upproductjson(ZXPRODUCT item)
        {
            List<FormField> list = new List<FormField>();
            list.Add(new StringField("productId", item.productId));
            list.Add(new StringField("inflammableFlag", item.inflammableFlag));
            list.Add(new StringField("supplyPrice", item.supplyPrice.ToString()));
            list.Add(new StringField("brandNameUs", item.brandNameUs));
            list.Add(new StringField("productDesc", item.productDesc));
            list.Add(new StringField("abroadFlag", item.abroadFlag));
            list.Add(new StringField("weight", item.weight));
            list.Add(new StringField("specs", item.specs));
            list.Add(new StringField("producingArea", item.producingArea));
            list.Add(new StringField("forbidFlyFlag", item.forbidFlyFlag));
            list.Add(new StringField("largeGoodsFlag", item.largeGoodsFlag));
            list.Add(new StringField("productUnit", item.productUnit));
            list.Add(new StringField("oncePurchaseFlag", item.oncePurchaseFlag));
            list.Add(new StringField("luxuryFlag", item.luxuryFlag));
            list.Add(new StringField("valueableFlag", item.valueableFlag));
            list.Add(new StringField("material", item.material));
            list.Add(new StringField("packingList", item.packingList));
            return list;
        }

        /// <summary>
        /// Re-uploads images through the per-file path (ZouxiuUploadImage3). If the style has no
        /// inventory rows, GetZXItem returns null, ZouxiuUploadImage3 fails inside its try block,
        /// and nothing is sent.
        /// </summary>
        public void UpdateImage(string styleID)
        {
            List<ZXITEM> items = this.GetZXItem(styleID);
            this.ZouxiuUploadImage3(items, styleID);
        }

        /// <summary>
        /// Adds any SKUs not yet recorded and then refreshes base info for all SKUs of the style.
        /// </summary>
        public void UpdateItems(string styleID)
        {
            this.updateItems(styleID);
        }

        /// <summary>
        /// Chooses the stock update by ID length: 11 characters is treated as a style, and 15
        /// characters as a single SKU. Any other length, including an untrimmed ID, does nothing.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            if (styleID.Length == 11)
            {
                this.updateInvy(styleID);
            }
            else if (styleID.Length == 15)
            {
                this.updateskuInvy(styleID);
            }
        }

        /// <summary>
        /// Pushes the style-level prices to every SKU of the style.
        /// </summary>
        public void UpdatePrice(string styleID)
        {
            this.updateSkuPrice(styleID);
        }

        /// <summary>
        /// Sends a product update with the nested item base info.
        /// </summary>
        public void UpdateProduct(string styleID)
        {
            this.updateProduct(styleID);
        }

        /// <summary>
        /// Creates the product and its items, then uploads their images by FTP on success.
        /// </summary>
        public void UploadProduct(string styleID)
        {
            this.uploadStyle(styleID);
        }

        /// <summary>
        /// Loads the style's SKUs with their stock, colour, size and style-level prices. Returns
        /// null when no inventory rows come back, and callers treat null as nothing to send.
        /// </summary>
        private List<ZXITEM> GetZXItem(string styleID)
        {
            double marketPrice;
            double sellPrice;
            List<ZXITEM> list = new List<ZXITEM>();
            
            // The third argument, 8, is passed as given to GetStyleWSInvy. Its returned rows are
            // the only source of SKUs, so a SKU absent from them is never sent.
            List<UmSkun> styleWSInvy = UMProductBLL.Instance.GetStyleWSInvy(styleID, GalsatiaSetting.UNION_MALL_ID, 8);
            // An empty result returns null immediately, before any price lookups.
            if (styleWSInvy.Count <= 0)
            {
                list = null;
                return list;
            }
            // Prices are rounded by formatting to two decimals and parsing back. A market price of
            // 199.456 becomes the string "199.46" and then 199.46.
            marketPrice = Convert.ToDouble(UMProductBLL.Instance.GetTypePrice(GalsatiaSetting.UNION_MALL_ID, styleID, 2).ToString("f2"));
            sellPrice = Convert.ToDouble(UMProductBLL.Instance.GetTypePrice(GalsatiaSetting.UNION_MALL_ID, styleID, 1).ToString("f2"));
            string lastSkunID = "";
            foreach (UmSkun skun in styleWSInvy)
            {
                ZXITEM item = new ZXITEM();
                // Only consecutive repeats of the same SkunID are skipped, so rows must arrive
                // grouped by SKU. Two rows for one SKU separated by another SKU would both be
                // added.
                if (lastSkunID != skun.SkunID)
                {
                    // Onhand is formatted and reparsed as an int, so a value with a fractional
                    // part or out of int range throws and aborts the whole list.
                    int stock = int.Parse(skun.Onhand.ToString());
                    item.productId = styleID;
                    // Barcode lookups run once per SKU. Supply price below is also fetched once
                    // per SKU, although it depends only on the style.
                    item.barcode = UMProductBLL.Instance.GetStyleBarcode(skun.SkunID);
                    item.itemId = skun.SkunID;
                    item.stock = stock;
                    item.colrId = skun.ColorID;
                    item.itemColor = skun.ColorID + " " + skun.ColorName;
                    // Size labels are normalized through ConvertSize; unknown labels pass through
                    // as-is.
                    item.itemSize = this.ConvertSize(skun.SizeName);
                    item.timeStamp = skun.TimeStamp;
                    item.sizeId = skun.SizeID;
                    item.marketPrice = marketPrice;
                    // The sell price is rounded again to a whole number with the "0" format. For
                    // example, 199.46 becomes "199" and then 199.
                    item.sellPrice = Convert.ToDouble(sellPrice.ToString("0"));
                    // Type 0 is the supply price, type 1 the sell price and type 2 the market
                    // price, as used consistently across this class. All three are the same for
                    // every SKU of a style.
                    item.supplyPrice = Convert.ToDouble(UMProductBLL.Instance.GetTypePrice(GalsatiaSetting.UNION_MALL_ID, styleID, 0).ToString("f2"));
                    lastSkunID = skun.SkunID;
                    list.Add(item);
                }
            }
            // Lets callers test for null alone, whether the source rows were empty or nothing was
            // added.
            if (list.Count == 0)
            {
                list = null;
            }
            return list;
        }

        /// <summary>
        /// Assembles the product record: category, HTML description, a generated name, a brand
        /// label chosen by name markers, and the supply price. It always returns a new object;
        /// lookup failures surface as exceptions to the caller.
        /// </summary>
        private ZXPRODUCT GetStyleIDItem(string styleID)
        {
            string catName;
            double sellPrice;
            string productName;
            string styleDesc;
            string htmlDesc;
            ZXPRODUCT zxproduct = new ZXPRODUCT();
            sellPrice = Convert.ToDouble(UMProductBLL.Instance.GetTypePrice(GalsatiaSetting.UNION_MALL_ID, styleID, 1).ToString());
            // The category is looked up for the channel in GalsatiaSetting.UNION_MALL_CHANNEL,
            // converted to int. A non-numeric setting throws here.
            catName = UMProductBLL.Instance.GetStyleMallCateName(styleID, Convert.ToInt32(GalsatiaSetting.UNION_MALL_CHANNEL));
            styleDesc = UMProductBLL.Instance.GetStyleDesc(styleID);
            string styleDefaultColr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            // The description uses the style's default colour. Double quotes are swapped for
            // single quotes and newlines are removed before it is placed in the request body.
            htmlDesc = UMProductBLL.GetHtmlDesc(GalsatiaSetting.UNION_MALL_ID, styleID, styleDefaultColr, styleDesc);
            htmlDesc = htmlDesc.Replace("\"", "'");
            htmlDesc = htmlDesc.Replace("\n", "");
            // The name is the title head, then the style name, then the first eight characters of
            // styleID. A styleID shorter than eight characters throws.
            productName = UMProductBLL.Instance.GetStyleTitleHead(styleID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
            // Every ampersand is removed from the generated name.
            if (productName.Contains("&"))
                productName = productName.Replace("&", "");
            // Length is measured in bytes of the system default encoding, where many non-Latin
            // characters take two bytes. At 240 or more bytes the last eight characters, which are
            // the appended style prefix, are dropped, and the name is not re-measured afterwards.
            int byteCount = Encoding.Default.GetByteCount(productName);
            if (byteCount >= 240)
                productName = productName.Substring(0, (productName.Length - 8));
            zxproduct.productName = productName;
            zxproduct.productId = styleID;
            // The brand label is chosen by the first matching rule: either of two markers in the
            // name, then "BLS", and otherwise a default label.
            if (productName.Contains("男童") || productName.Contains("女童"))
                zxproduct.brandNameZhs = "JUNIOR-佐丹奴童装";
            else if (productName.Contains("BLS") || productName.Contains("BLS"))
                zxproduct.brandNameZhs = "TELDATIX-佐丹奴BSX";
            else
                zxproduct.brandNameZhs = "Selbevo-norverex";

            // The supply price is converted with plain ToString, so unlike GetZXItem it is not
            // rounded to two decimals.
            zxproduct.supplyPrice = Convert.ToDouble(UMProductBLL.Instance.GetTypePrice(GalsatiaSetting.UNION_MALL_ID, styleID, 0).ToString());
            zxproduct.productDesc = htmlDesc;
            zxproduct.catName = catName;
            return zxproduct;
        }

        /// <summary>
        /// Creates the product with all of its items in one POST, then records each item's stock
        /// and uploads images through the FTP path. Exceptions from GetStyleIDItem propagate, while
        /// those after the item list is built are caught and ignored.
        /// </summary>
        private void uploadStyle(string styleID)
        {
            // GetStyleIDItem never returns null, so this check always passes.
            ZXPRODUCT styleIDItem = this.GetStyleIDItem(styleID);
            if (styleIDItem != null)
            {
                List<ZXITEM> items = this.GetZXItem(styleID);
                if (items != null)
                {
                    bool imagesUploaded = true;
                    StringBuilder builder = new StringBuilder();
                    foreach (ZXITEM zxitem in items)
                    {
                        // Each item is serialized and followed by a comma. The trailing comma is
                        // removed below by cutting one character from the end.
                        List<FormField> itemFields = toxopitems(zxitem);
                        builder = builder.Append(ZouGalsatiaApi.JsonToString(itemFields, "")).Append(",");
                    }
                    string itemsJson = builder.ToString();
                    // The item array text is a key with an open bracket. For items A and B, the
                    // builder holds "{A},{B}," and the result is "xopSupplierItems":[{A},{B}].
                    string itemArray = "\"xopSupplierItems\":[";
                    if (builder.Length > 0)
                    {
                        // This cuts the one trailing comma added after the last item. The builder
                        // is non-empty whenever items is non-null, because GetZXItem returns null
                        // instead of an empty list.
                        itemsJson = itemsJson.Substring(0, builder.Length - 1);
                        itemArray = string.Format("{0}{1}{2}", itemArray, itemsJson, "]");
                    }
                    else
                    {
                        itemArray = "";
                    }
                    List<FormField> productFields = productjson(styleIDItem);
                    // The item array text is passed as JsonToString's second argument, and the
                    // single product is wrapped in square brackets to form a one-element array.
                    string jsonString = string.Format("{0}{1}{2}", "[", ZouGalsatiaApi.JsonToString(productFields, itemArray), "]");
                    try
                    {
                        string info = string.Empty;
                        bool success = true;
                        string requestMethod = "POST";
                        // Tab characters are stripped from the whole body, including inside the
                        // HTML description.
                        jsonString = jsonString.Replace("\t", "");
                        // On failure, info receives the server reply text, which the mail branch
                        // below parses as JSON.
                        success = ZouGalsatiaApi.PostOrPut("/api/supplier/product", jsonString, requestMethod, ref info, true);
                        // Only failures are logged and mailed. If info is not valid JSON,
                        // JObject.Parse throws, the mail is skipped, and the outer catch swallows
                        // the error after the log entry is written.
                        if (!success)
                        {
                            this.Log(info, "F");
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                // The reply is read for errorCode, errorMessage and data. A
                                // missing key makes the indexer return null and ToString throw,
                                // ending the report.
                                JObject error = JObject.Parse(info);
                                StringBuilder textMessage = new StringBuilder();
                                textMessage.AppendLine("<span>走秀 运行新增产品UploadStyle()时出错:");
                                textMessage.AppendLine("</br>");
                                textMessage.AppendLine("出错码:" + error["errorCode"].ToString().Trim().Replace("\"", string.Empty));
                                textMessage.AppendLine("</br>");
                                textMessage.AppendLine("出错原因:" + error["errorMessage"].ToString().Trim().Replace("\"", string.Empty));
                                textMessage.AppendLine("</br>");
                                // The data field is omitted when it serializes to the literal text
                                // null after quotes are stripped.
                                if (error["data"].ToString().Trim().Replace("\"", string.Empty) != "null")
                                {
                                    textMessage.AppendLine("出错信息:" + error["data"].ToString().Trim().Replace("\"", string.Empty));
                                    textMessage.AppendLine("</br>");
                                }
                                textMessage.AppendLine("详细参数: ");
                                textMessage.AppendLine("</br>");
                                textMessage.AppendLine("商品StyleID: " + styleID);
                                textMessage.AppendLine("</br>");
                                textMessage.AppendLine("商品名称= " + styleIDItem.productName);
                                textMessage.AppendLine("</br>");
                                textMessage.AppendLine("操作人:" + Environment.UserName);
                                textMessage.AppendLine("</br>");
                                textMessage.AppendLine("操作机号:" + Environment.MachineName);
                                textMessage.AppendLine("</br>");
                                textMessage.AppendLine("</span>");
                                // Recipients come from Tools.Instance.GetEmailRole using role
                                // codes "F" and "C". The body is the HTML built above, including
                                // operator and machine names.
                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "F"), @"sync-alerts@mail.example", Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "C"), "走秀 运行新增产品UploadStyle()时出错", textMessage.ToString());
                            }
                        }
                        else
                        {
                            // Stock is recorded per item only after the product POST succeeds, so
                            // a rejected upload leaves no stock entries behind.
                            foreach (ZXITEM item in items)
                            {
                                UMProductBLL.Instance.SaveItemInvy(GalsatiaSetting.UNION_MALL_ID, item.itemId, item.stock);
                            }
                            // Images go through the FTP path, which looks for files in the share
                            // folder named exactly by styleID.
                            imagesUploaded = this.ZouxiuUploadImage(items, styleID);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Sends one PUT that sets supply, market and sell prices for every SKU of the style.
        /// Failures are logged and optionally mailed, and exceptions are swallowed.
        /// </summary>
        private void updateSkuPrice(string styleID)
        {
            List<ZXITEM> items = this.GetZXItem(styleID);
            if (items != null)
            {
                StringBuilder builder = new StringBuilder();
                foreach (ZXITEM item in items)
                {
                    List<FormField> fields = Pricejson(item);
                    builder = builder.Append(ZouGalsatiaApi.JsonToString(fields, "")).Append(",");
                }
                string itemsJson = builder.ToString();
                // The body is a plain array of item objects built with the same join-and-trim
                // pattern as uploadStyle, without a wrapping key.
                string jsonString = "[";
                if (builder.Length > 0)
                {
                    itemsJson = itemsJson.Substring(0, builder.Length - 1);
                    jsonString = jsonString + itemsJson + "]";
                }
                else
                {
                    // This branch sends a null body; it is unreachable here, because GetZXItem
                    // never returns an empty list.
                    jsonString = null;
                }
                try
                {
                    string info = string.Empty;
                    bool success = true;
                    string requestMethod = "PUT";
                    success = ZouGalsatiaApi.PostOrPut("/api/supplier/item/price", jsonString, requestMethod, ref info, true);
                    if (!success)
                    {
                        this.Log(info, "F");
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            JObject error = JObject.Parse(info);
                            StringBuilder textMessage = new StringBuilder();
                            textMessage.AppendLine("<span>走秀 运行更新价格UpdateSkuPrice()时出错:");
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("出错码:" + error["errorCode"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("出错原因:" + error["errorMessage"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                            if (error["data"].ToString().Trim().Replace("\"", string.Empty) != "null")
                            {
                                textMessage.AppendLine("出错信息:" + error["data"].ToString().Trim().Replace("\"", string.Empty));
                                textMessage.AppendLine("</br>");
                            }
                            textMessage.AppendLine("详细参数: ");
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("商品StyleID: " + styleID);
                            textMessage.AppendLine("</br>");
                            // All items carry the same style-level prices from GetZXItem, so the
                            // first item's values stand for the whole style in the mail.
                            textMessage.AppendLine("商品市场价: " + items[0].marketPrice);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("商品供货价: " + items[0].supplyPrice);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("商品实际售价: " + items[0].sellPrice);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("操作人:" + Environment.UserName);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("操作机号:" + Environment.MachineName);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "F"), @"sync-alerts@mail.example", Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "C"), "走秀 运行更新价格UpdateSkuPrice()时出错", textMessage.ToString());
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Pushes stock for every SKU of the style in one PUT, writes a per-SKU inventory log, then
        /// runs updateItems to add new SKUs and refresh base info.
        /// </summary>
        private void updateInvy(string styleID)
        {
            List<ZXITEM> items = this.GetZXItem(styleID);
            if (items != null)
            {
                StringBuilder builder = new StringBuilder();
                int totalStock = 0;
                foreach (ZXITEM item in items)
                {
                    // The total stock is used only in the failure mail.
                    totalStock += item.stock;
                    List<FormField> fields = Stockjson(item);
                    builder = builder.Append(ZouGalsatiaApi.JsonToString(fields, "")).Append(",");
                }
                string itemsJson = builder.ToString();
                string jsonString = "[";
                if (builder.Length > 0)
                {
                    itemsJson = itemsJson.Substring(0, builder.Length - 1);
                    jsonString = jsonString + itemsJson + "]";
                }
                else
                {
                    jsonString = null;
                }
                try
                {
                    string info = string.Empty;
                    bool success = true;
                    string requestMethod = "PUT";
                    // The same endpoint serves the single-SKU path in updateskuInvy.
                    success = ZouGalsatiaApi.PostOrPut("/api/supplier/item/stock", jsonString, requestMethod, ref info, true);
                    if (!success)
                    {
                        this.Log(info, "F");
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            JObject error = JObject.Parse(info);
                            StringBuilder textMessage = new StringBuilder();
                            textMessage.AppendLine("<span>走秀 运行更新styleID库存UpdateSkuInvy()时出错:");
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("出错码:" + error["errorCode"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("出错原因:" + error["errorMessage"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                            if (error["data"].ToString().Trim().Replace("\"", string.Empty) != "null")
                            {
                                textMessage.AppendLine("出错信息:" + error["data"].ToString().Trim().Replace("\"", string.Empty));
                                textMessage.AppendLine("</br>");
                            }
                            textMessage.AppendLine("详细参数: ");
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("商品StyleID: " + styleID);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("商品总库存: " + totalStock);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("操作人:" + Environment.UserName);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("操作机号:" + Environment.MachineName);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "F"), @"sync-alerts@mail.example", Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "C"), "走秀 运行更新styleID库存UpdateSkuInvy()时出错", textMessage.ToString());

                            // On a rejected batch, per-SKU inventory log entries are written only
                            // inside the SendEmailStat branch. With mail disabled, a failure
                            // leaves only the Log(info) line.
                            foreach (ZXITEM item in items)
                            {
                                // A SKU counts as failed when its itemId appears anywhere in
                                // errorMessage. SKUs not named there are logged as successful even
                                // though the batch was rejected.
                                if (error["errorMessage"].ToString().Contains(item.itemId))
                                {
                                    this.Log("库存更新失败：" + item.itemId + "|" + item.stock.ToString() + "|" + item.timeStamp.ToString() + ";", "F");
                                    UMProductBLL.Instance.SaveInvyLog(GalsatiaSetting.UNION_MALL_CHANNELID, item.itemId, item.timeStamp, item.stock, "F",error["errorMessage"].ToString());
                                }
                                else
                                {
                                    this.Log("库存更新成功：" + item.itemId + "|" + item.stock.ToString() + "|" + item.timeStamp.ToString() + ";");
                                    UMProductBLL.Instance.SaveInvyLog(GalsatiaSetting.UNION_MALL_CHANNELID, item.itemId, item.timeStamp, item.stock, "Y", "");
                                }
                            }
                        }
                        
                    }
                    else
                    {
                        // On success, every SKU is logged and recorded with flag "Y" and its
                        // inventory timestamp.
                        foreach (ZXITEM item in items)
                        {
                            this.Log("库存更新成功：" + item.itemId + "|" + item.stock.ToString() + "|" + item.timeStamp.ToString() + ";");
                            UMProductBLL.Instance.SaveInvyLog(GalsatiaSetting.UNION_MALL_CHANNELID, item.itemId, item.timeStamp, item.stock, "Y", "");
                        }
                    }
                    // Runs whether the stock PUT succeeded or failed. It is skipped only if an
                    // exception, such as a non-JSON error reply, escaped earlier in this try
                    // block.
                    updateItems(styleID);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Pushes stock for one 15-character SKU. Every outcome, including an exception, is
        /// recorded through SaveInvyLog with the SKU's timestamp.
        /// </summary>
        private void updateskuInvy(string sku)
        {
            // The third argument, 2, is passed as given to GetSkuWSInvy. An empty result sends
            // nothing and writes no log entry.
            List<UmSkun> invyList = UMProductBLL.Instance.GetSkuWSInvy(sku, GalsatiaSetting.UNION_MALL_ID, 2);
            if (invyList.Count > 0)
            {
                int onhand = 0;
                Guid timeStamp = Guid.Empty;
                foreach (UmSkun skun in invyList)
                {
                    // The SKU is matched exactly against the returned rows. If none matches,
                    // onhand stays 0 and the timestamp stays Guid.Empty, and that zero stock is
                    // still sent.
                    if (skun.SkunID == sku)
                    {
                        onhand = (int)skun.Onhand;
                        timeStamp = skun.TimeStamp;
                        break;
                    }
                }
                // A minimal item is built with only the fields that Stockjson and the log calls
                // read.
                ZXITEM item = new ZXITEM();
                item.itemId = sku;
                item.stock = onhand;
                item.timeStamp = timeStamp;
                List<FormField> fields = Stockjson(item);
                string itemJson = ZouGalsatiaApi.JsonToString(fields, "");
                string jsonString = "[";
                if (itemJson.Length > 0)
                {
                    jsonString = jsonString + itemJson + "]";
                }
                else
                {
                    jsonString = null;
                }
                try
                {
                    string info = string.Empty;
                    bool success = true;
                    string requestMethod = "PUT";
                    success = ZouGalsatiaApi.PostOrPut("/api/supplier/item/stock", jsonString, requestMethod, ref info, true);
                    if (!success)
                    {
                        this.Log(info, "F");
                        this.Log("库存更新失败：" + item.itemId + "|" + item.stock.ToString() + "|" + item.timeStamp.ToString() + ";", "F");
                        JObject error = JObject.Parse(info);
                        // The inventory log always records the failure reason, whatever
                        // SendEmailStat is. The code, message and data are flattened into one
                        // string with quotes stripped.
                        UMProductBLL.Instance.SaveInvyLog(GalsatiaSetting.UNION_MALL_CHANNELID, item.itemId, item.timeStamp, item.stock, "F", "出错码:" + error["errorCode"].ToString().Trim().Replace("\"", string.Empty) + ",出错原因:" + error["errorMessage"].ToString().Trim().Replace("\"", string.Empty) + ",出错信息:" + error["data"].ToString().Trim().Replace("\"", string.Empty));
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder textMessage = new StringBuilder();
                            textMessage.AppendLine("<span>走秀 运行更新sku库存updateskuInvy()时出错:");
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("出错码:" + error["errorCode"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("出错原因:" + error["errorMessage"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                            if (error["data"].ToString().Trim().Replace("\"", string.Empty) != "null")
                            {
                                textMessage.AppendLine("出错信息:" + error["data"].ToString().Trim().Replace("\"", string.Empty));
                                textMessage.AppendLine("</br>");
                            }
                            textMessage.AppendLine("详细参数: ");
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("商品SKU: " + sku);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("SKU库存: " + onhand);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("操作人:" + Environment.UserName);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("操作机号:" + Environment.MachineName);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "F"), @"sync-alerts@mail.example", Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "C"), "走秀 运行更新sku库存updateskuInvy()时出错", textMessage.ToString());
                        }
                    }
                    else
                    {
                        this.Log("库存更新成功：" + item.itemId + "|" + item.stock.ToString() + "|" + item.timeStamp.ToString() + ";");
                        UMProductBLL.Instance.SaveInvyLog(GalsatiaSetting.UNION_MALL_CHANNELID, item.itemId, item.timeStamp, item.stock, "Y", "");
                    }
                }
                catch(Exception ex)
                {
                    // Any exception is recorded as a failed update with its message, including a
                    // JObject.Parse failure on a non-JSON reply.
                    UMProductBLL.Instance.SaveInvyLog(GalsatiaSetting.UNION_MALL_CHANNELID, item.itemId, item.timeStamp, item.stock, "F", ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs in two independent phases. New SKUs are POSTed with full fields and their stock and
        /// images follow. All SKUs then get a base-info PUT, which still runs if the first phase
        /// failed or threw.
        /// </summary>
        private void updateItems(string styleID)
        {
            List<ZXITEM> zxItem = GetZXItem(styleID);
            // GetUploadZXItem never returns null, so phase one is skipped only when the style has
            // no inventory. An empty list still reaches PostOrPut with a null body.
            List<ZXITEM> uploadZXItem = zxItem == null ? null : GetUploadZXItem(styleID, zxItem);
            if (uploadZXItem != null)
            {
                StringBuilder builder = new StringBuilder();
                foreach (ZXITEM item in uploadZXItem)
                {
                    List<FormField> fields = toxopitems(item);
                    builder = builder.Append(ZouGalsatiaApi.JsonToString(fields, "")).Append(",");
                }
                string itemsJson = builder.ToString();
                string jsonString = "[";
                if (builder.Length > 0)
                {
                    itemsJson = itemsJson.Substring(0, builder.Length - 1);
                    jsonString = jsonString + itemsJson + "]";
                }
                else
                {
                    jsonString = null;
                }
                try
                {
                    string info = string.Empty;
                    bool success = true;
                    string requestMethod = "POST";
                    // New items are created individually under the existing product by POST. The
                    // same path is used with PUT in phase two to update items.
                    success = ZouGalsatiaApi.PostOrPut("/api/supplier/item", jsonString, requestMethod, ref info, true);
                    if (!success)
                    {
                        this.Log(info, "F");
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            JObject error = JObject.Parse(info);
                            StringBuilder textMessage = new StringBuilder();
                            textMessage.AppendLine("<span>走秀 运行增加SKU UpItems()时出错:");
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("出错码:" + error["errorCode"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("出错原因:" + error["errorMessage"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                            if (error["data"].ToString().Trim().Replace("\"", string.Empty) != "null")
                            {
                                textMessage.AppendLine("出错信息:" + error["data"].ToString().Trim().Replace("\"", string.Empty));
                                textMessage.AppendLine("</br>");
                            }
                            textMessage.AppendLine("详细参数: ");
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("商品StyleID: " + styleID);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("操作人:" + Environment.UserName);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("操作机号:" + Environment.MachineName);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "F"), @"sync-alerts@mail.example", Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "C"), "走秀 运行更新已上传的Skun对应的商品UpItems()时出错", textMessage.ToString());
                        }
                    }
                    else
                    {
                        // Stock is recorded for each newly posted SKU before its images are
                        // uploaded. The result of the image upload is not checked.
                        foreach (ZXITEM item in uploadZXItem)
                        {
                            UMProductBLL.Instance.SaveItemInvy(GalsatiaSetting.UNION_MALL_ID, item.itemId, item.stock);
                        }
                        // Only the new SKUs are passed, so the FTP upload and image registration
                        // cover just those items.
                        this.ZouxiuUploadImage(uploadZXItem, styleID);
                    }
                }
                catch
                {
                }
            }
            // Phase two re-sends base info for every SKU, including ones just created in phase
            // one.
            if (zxItem != null)
            {
                StringBuilder builder = new StringBuilder();
                foreach (ZXITEM item in zxItem)
                {
                    List<FormField> fields = Upitemjson(item);
                    builder = builder.Append(ZouGalsatiaApi.JsonToString(fields, "")).Append(",");
                }
                string itemsJson = builder.ToString();
                string jsonString = "[";
                if (builder.Length > 0)
                {
                    itemsJson = itemsJson.Substring(0, builder.Length - 1);
                    jsonString = jsonString + itemsJson + "]";
                }
                else
                {
                    jsonString = null;
                }
                try
                {
                    string info = string.Empty;
                    bool success = true;
                    string requestMethod = "PUT";
                    // PUT to the item path updates base info for existing items.
                    success = ZouGalsatiaApi.PostOrPut("/api/supplier/item", jsonString, requestMethod, ref info, true);
                    if (!success)
                    {
                        this.Log(info, "F");
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            JObject error = JObject.Parse(info);
                            StringBuilder textMessage = new StringBuilder();
                            textMessage.AppendLine("<span>走秀 运行更新已上传的Skun对应的商品UpItems()时出错:");
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("出错码:" + error["errorCode"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("出错原因:" + error["errorMessage"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                            if (error["data"].ToString().Trim().Replace("\"", string.Empty) != "null")
                            {
                                textMessage.AppendLine("出错信息:" + error["data"].ToString().Trim().Replace("\"", string.Empty));
                                textMessage.AppendLine("</br>");
                            }
                            textMessage.AppendLine("详细参数: ");
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("商品StyleID: " + styleID);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("操作人:" + Environment.UserName);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("操作机号:" + Environment.MachineName);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "F"), @"sync-alerts@mail.example", Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "C"), "走秀 运行更新已上传的Skun对应的商品UpItems()时出错", textMessage.ToString());
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Sends a product update with the style's base fields and a nested "itemBaseVos" array of
        /// item base info. It does not touch prices, stock or images.
        /// </summary>
        private void updateProduct(string styleID)
        {
            ZXPRODUCT styleIDItem = this.GetStyleIDItem(styleID);
            if (styleIDItem != null)
            {
                List<ZXITEM> items = this.GetZXItem(styleID);
                if (items != null)
                {
                    StringBuilder builder = new StringBuilder();
                    foreach (ZXITEM zxitem in items)
                    {
                        List<FormField> fields = Upitemjson(zxitem);
                        builder = builder.Append(ZouGalsatiaApi.JsonToString(fields, "")).Append(",");
                    }
                    string itemsJson = builder.ToString();
                    // The nested array key for the update differs from the "xopSupplierItems" key
                    // used on create.
                    string itemArray = "\"itemBaseVos\":[";
                    if (builder.Length > 0)
                    {
                        itemsJson = itemsJson.Substring(0, builder.Length - 1);
                        itemArray = itemArray + itemsJson + "]";
                    }
                    else
                    {
                        // A null array text is passed to JsonToString. This branch cannot be
                        // reached because GetZXItem never returns an empty list.
                        itemArray = null;
                    }
                    string jsonString = "[";
                    // The product fields come from Upproductjson, which includes fields
                    // GetStyleIDItem never sets.
                    List<FormField> productFields = Upproductjson(styleIDItem);
                    jsonString = jsonString + ZouGalsatiaApi.JsonToString(productFields, itemArray) + "]";
                    try
                    {
                        string info = string.Empty;
                        bool success = true;
                        string requestMethod = "PUT";
                        // The PUT goes to the same product path that uploadStyle POSTs to.
                        success = ZouGalsatiaApi.PostOrPut("/api/supplier/product", jsonString, requestMethod, ref info, true);
                        if (!success)
                        {
                            this.Log(info, "F");
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                JObject error = JObject.Parse(info);
                                StringBuilder textMessage = new StringBuilder();
                                textMessage.AppendLine("<span>走秀 运行更新已上传产品UpProduct()时出错:");
                                textMessage.AppendLine("</br>");
                                textMessage.AppendLine("出错码:" + error["errorCode"].ToString().Trim().Replace("\"", string.Empty));
                                textMessage.AppendLine("</br>");
                                textMessage.AppendLine("出错原因:" + error["errorMessage"].ToString().Trim().Replace("\"", string.Empty));
                                textMessage.AppendLine("</br>");
                                if (error["data"].ToString().Trim().Replace("\"", string.Empty) != "null")
                                {
                                    textMessage.AppendLine("出错信息:" + error["data"].ToString().Trim().Replace("\"", string.Empty));
                                    textMessage.AppendLine("</br>");
                                }
                                textMessage.AppendLine("详细参数: ");
                                textMessage.AppendLine("</br>");
                                textMessage.AppendLine("商品StyleID: " + styleID);
                                textMessage.AppendLine("</br>");
                                textMessage.AppendLine("商品名称= " + styleIDItem.productName);
                                textMessage.AppendLine("</br>");
                                textMessage.AppendLine("操作人:" + Environment.UserName);
                                textMessage.AppendLine("</br>");
                                textMessage.AppendLine("操作机号:" + Environment.MachineName);
                                textMessage.AppendLine("</br>");
                                textMessage.AppendLine("</span>");
                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "F"), @"sync-alerts@mail.example", Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "C"), "走秀 运行更新已上传产品UpProduct()时出错", textMessage.ToString());
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Sets the product's state through a single PUT carrying only productId. Failures are
        /// logged and optionally mailed.
        /// </summary>
        private void DelistingProduct(string styleID)
        {
            // The JSON is built by string concatenation without escaping, so styleID must not
            // contain double quotes or backslashes.
            string data = "{\"productId\":\"" + styleID + "\"}";
            try
            {
                string info = string.Empty;
                bool success = true;
                string requestMethod = "PUT";
                success = ZouGalsatiaApi.PostOrPut("/api/supplier/product/state", data, requestMethod, ref info, true);
                if (!success)
                {
                    this.Log(info, "F");
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        JObject error = JObject.Parse(info);
                        StringBuilder textMessage = new StringBuilder();
                        textMessage.AppendLine("<span>走秀 运行产品下架DelistingProduct()时出错:");
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("出错码:" + error["errorCode"].ToString().Trim().Replace("\"", string.Empty));
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("出错原因:" + error["errorMessage"].ToString().Trim().Replace("\"", string.Empty));
                        textMessage.AppendLine("</br>");
                        if (error["data"].ToString().Trim().Replace("\"", string.Empty) != "null")
                        {
                            textMessage.AppendLine("出错信息:" + error["data"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                        }
                        textMessage.AppendLine("详细参数: ");
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("商品StyleID: " + styleID);
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("操作人:" + Environment.UserName);
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("操作机号:" + Environment.MachineName);
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "F"), @"sync-alerts@mail.example", Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "C"), "走秀 运行产品下架DelistingProduct()时出错", textMessage.ToString());
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes state for every SKU of the style whose colrId equals ColorId. Each SKU is sent
        /// as its own request.
        /// </summary>
        private void DelistingColor(string styleID, string ColorId)
        {
            List<ZXITEM> items = this.GetZXItem(styleID);
            if (items != null)
            {
                // DelistingItem catches its own exceptions, so this catch sees only errors from
                // the loop itself.
                try
                {
                    foreach (ZXITEM zxitem in items)
                    {
                        if (ColorId == zxitem.colrId)
                        {
                            this.DelistingItem(zxitem.itemId);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Sends a PUT carrying only the itemId, which must not contain quotes or backslashes. A
        /// failure is logged, with no mail.
        /// </summary>
        private void DelistingItem(string Skun)
        {
            string data = "{\"itemId\":\"" + Skun + "\"}";
            try
            {
                string info = string.Empty;
                bool success = true;
                string requestMethod = "PUT";
                success = ZouGalsatiaApi.PostOrPut("/api/supplier/item/state", data, requestMethod, ref info, true);
                if (!success)
                {
                    this.Log(info, "F");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Uploads the style's share images to an FTP folder, then registers up to five URLs per
        /// SKU in one PUT. It returns false when the share folder is missing, when an exception
        /// occurs, or when the API rejects the registration.
        /// </summary>
        private bool ZouxiuUploadImage(List<ZXITEM> param, string styleID)
        {
            // The share folder is named by styleID exactly as passed. A missing folder returns
            // false with no FTP or API calls.
            string folder = @"\\fileserver.example\productphoto\" + styleID;
            string pattern = string.Empty;
            bool success = true;
            if (Directory.Exists(folder))
            {
                List<ZouGalsatiaItemPicture> pictures = new List<ZouGalsatiaItemPicture>();
                try
                {
                    // Colours are taken from the passed items, so only colours that have SKUs in
                    // the list are searched.
                    List<ZouGalsatiaItemColr> colrs = this.sumonhandColrs(param);
                    // All style folders live under /SELBEVO on the FTP server. The style folder is
                    // created here if it is missing.
                    GalsatiaFtp ftp = new GalsatiaFtp("/SELBEVO");
                    // Whether the style's FTP folder existed decides below whether files are
                    // checked before upload.
                    bool ftpFolderExisted = ftp.DirectoryExist(styleID);
                    if (!ftpFolderExisted)
                    {
                        ftp.MakeDir(styleID);
                    }
                    // This second client is rooted at the style's own FTP folder. File existence
                    // checks and uploads are relative to it.
                    GalsatiaFtp styleFtp = new GalsatiaFtp("/SELBEVO/" + styleID);
                    foreach (ZouGalsatiaItemColr colr in colrs)
                    {
                        string colrId = colr.ItemColorID;
                        // The empty third piece leaves a broader pattern than GetStyleImg uses.
                        // For colour 05 it is "05_*_1000_1000.jpg", matching every position, not
                        // just position 1.
                        pattern = string.Format("{0}{1}{2}{3}", colr.ItemColorID, "_*_", "", "1000_1000.jpg");
                        string[] files = Directory.GetFiles(folder, pattern);
                        // Every SKU of the colour receives the same picture set. Pictures are
                        // tracked per SKU so each can have its own main image.
                        foreach (ZXITEM itm in param) {

                            if (itm.colrId != colrId)
                            {
                                continue;
                            }
                            int mainFound = 0;
                            int taken = 0;
                            // Files are taken in GetFiles order. An upload that fails is skipped
                            // with continue and does not count toward the five-picture cap.
                            foreach (string file in files)
                            {
                                // taken > 4 caps each SKU at 5 pictures, the same cap used by the
                                // other upload paths.
                                if (taken > 4)
                                {
                                    break;
                                }
                                ZouGalsatiaItemPicture item = new ZouGalsatiaItemPicture();
                                FileInfo fileInfo = new FileInfo(file);
                                bool uploaded = true;
                                // When the folder already existed, files already on the server are
                                // not re-sent. When it was just created, every SKU of a colour
                                // uploads the same files again.
                                if (ftpFolderExisted)
                                {
                                    if (!styleFtp.FileExist(fileInfo.Name))
                                    {
                                        uploaded = styleFtp.Upload(fileInfo.FullName, fileInfo.Length);
                                    }
                                }
                                else
                                {
                                    uploaded = styleFtp.Upload(fileInfo.FullName, fileInfo.Length);
                                }
                                // A file that failed to upload gets no picture entry, so the API
                                // is never told about a URL it cannot reach.
                                if (!uploaded)
                                {
                                    continue;
                                }
                                item.itemId = itm.itemId;
                                // The share prefix becomes the FTP root and backslashes become
                                // slashes. A share file <style>\05_1_2_1_1000_1000.jpg yields
                                // /SELBEVO/<style>/05_1_2_1_1000_1000.jpg.
                                item.imageurl = fileInfo.FullName.Replace(@"\\fileserver.example\productphoto\", @"/SELBEVO/");
                                item.imageurl = item.imageurl.Replace(@"\", "/");
                                // A file name containing "_1_2_1_" marks the main image (type
                                // "1"). All others are type "0".
                                if (fileInfo.Name.Contains("_1_2_1_"))
                                {
                                    item.imageType = "1";
                                    mainFound = 1;
                                }
                                else
                                {
                                    item.imageType = "0";
                                }
                                pictures.Add(item);
                                taken++;
                            }
                            // If none of this SKU's pictures matched the main marker, the first of
                            // its pictures whose URL contains the colour plus "_1_2_" is promoted
                            // to main. For example, 05_1_2_3_1000_1000.jpg would be promoted.
                            if (((taken != 0) && (mainFound == 0)) && (pictures.Count > 0))
                            {
                                foreach (ZouGalsatiaItemPicture picture in pictures)
                                {
                                    if ((picture.itemId == itm.itemId) && picture.imageurl.Contains(colrId + "_1_2_"))
                                    {
                                        picture.imageType = "1";
                                        break;
                                    }
                                }
                            }
                        }
                        
                    }
                    // All SKUs' pictures go into one array, using the same comma-join and trim
                    // pattern as the other request bodies.
                    StringBuilder builder = new StringBuilder();
                    foreach (ZouGalsatiaItemPicture picture in pictures)
                    {
                        List<FormField> fields = imgjson(picture);
                        builder = builder.Append(ZouGalsatiaApi.JsonToString(fields, "")).Append(",");
                    }
                    string picturesJson = builder.ToString();
                    string jsonString = string.Empty;
                    if (picturesJson.Length > 0)
                    {
                        picturesJson = picturesJson.Substring(0, picturesJson.Length - 1);
                        jsonString = string.Format("{0}{1}{2}", "[", picturesJson, "]");
                    }
                    else
                    {
                        // With no pictures collected, a null body is still passed to PostOrPut.
                        jsonString = null;
                    }
                    string info = string.Empty;
                    bool accepted = true;
                    string requestMethod = "PUT";
                    // The whole batch succeeds or fails as one call. Files already uploaded by FTP
                    // stay on the server either way.
                    accepted = ZouGalsatiaApi.PostOrPut("/api/supplier/item/image", jsonString, requestMethod, ref info, true);
                    if (!accepted)
                    {
                        this.Log(info, "F");
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            JObject error = JObject.Parse(info);
                            StringBuilder textMessage = new StringBuilder();
                            textMessage.AppendLine("<span>走秀 运行批量上图ZouxiuUploadImage()时出错:");
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("出错码:" + error["errorCode"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("出错原因:" + error["errorMessage"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                            if (error["data"].ToString().Trim().Replace("\"", string.Empty) != "null")
                            {
                                textMessage.AppendLine("出错信息:" + error["data"].ToString().Trim().Replace("\"", string.Empty));
                                textMessage.AppendLine("</br>");
                            }
                            textMessage.AppendLine("详细参数: ");
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("商品StyleID: " + styleID);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("操作人:" + Environment.UserName);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("操作机号:" + Environment.MachineName);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "F"), @"sync-alerts@mail.example", Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "C"), "走秀 运行批量上图ZouxiuUploadImage()时出错", textMessage.ToString());
                        }
                        success = false;
                    }
                }
                catch
                {
                    success = false;
                    return success;
                }
                return success;
            }
            // Reached only when the share folder does not exist.
            success = false;
            return success;
        }

        /// <summary>
        /// Posts each SKU's image files one by one with PostImage2 and sends a single summary mail
        /// listing SKUs that had a failed post. It returns true when the share folder is missing,
        /// because the loop just stops without flagging an error.
        /// </summary>
        private bool ZouxiuUploadImage2(List<ZXITEM> param, string styleID)
        {
            string folder = @"\\fileserver.example\productphoto\" + styleID;
            string pattern = string.Empty;
            bool success = true;
            try
            {
                List<ZouGalsatiaItemColr> colrs = this.sumonhandColrs(param);
                List<UpImgErr> failures = new List<UpImgErr>();
                string lastError = string.Empty;
                JObject error = new JObject();
                foreach (ZouGalsatiaItemColr colr in colrs)
                {
                    string colrId = colr.ItemColorID;
                    pattern = colrId + "_*_" + "1000_1000.jpg";
                    // The folder check sits inside the colour loop, so a missing folder ends the
                    // loop on the first colour and the method returns true.
                    if (!Directory.Exists(folder))
                    {
                        break;
                    }
                    string[] files = Directory.GetFiles(folder, pattern);
                    foreach (ZXITEM item in param)
                    {
                        if (item.colrId != colrId)
                        {
                            continue;
                        }
                        UpImgErr err = new UpImgErr();
                        int mainFound = 0;
                        int taken = 0;
                        foreach (string file in files)
                        {
                            try
                            {
                                // Caps each SKU at five images. Unlike the FTP path, every matched
                                // file counts, because nothing here can fail before it is added.
                                if (taken >= 5)
                                {
                                    break;
                                }
                                FileInfo fileInfo = new FileInfo(file);
                                ProductImage image = new ProductImage(fileInfo.FullName);
                                // The main-image rule matches ZouxiuUploadImage: "_1_2_1_" in the
                                // name, with a fallback to the first "<colour>_1_2_" file.
                                if (fileInfo.Name.Contains("_1_2_1_"))
                                {
                                    image.imageType = "1";
                                    mainFound = 1;
                                }
                                else
                                {
                                    image.imageType = "0";
                                }
                                item.imageList.Add(image);
                                taken++;
                            }
                            catch
                            {
                            }
                        }
                        // The fallback scans the item's whole imageList, which is appended to
                        // rather than cleared. Images from an earlier call on the same item object
                        // are included.
                        if ((taken != 0) && (mainFound == 0))
                        {
                            foreach (ProductImage image in item.imageList)
                            {
                                if (image.ImagePath.Contains(colrId + "_1_2_"))
                                {
                                    image.imageType = "1";
                                    break;
                                }
                            }
                        }
                        int done = 0;
                        bool failed = false;
                        // Each image is its own multipart post. The first failure for a SKU
                        // records that SKU and keeps the reply text for the summary mail.
                        for (int i = 0; i < item.imageList.Count; i++)
                        {
                            List<FormField> fields = Uploadimgjson(item, i);
                            string info = string.Empty;
                            bool posted = true;
                            posted = ZouGalsatiaApi.PostImage2(fields, ref info, true);
                            // Only the first failing post per SKU sets the error fields. lastError
                            // is shared across SKUs, so the mail shows the reply from the last SKU
                            // that failed.
                            if (!posted && !failed)
                            {
                                failed = true;
                                lastError = info;
                                err.ItemID = item.itemId;
                                err.ItemColorID = item.colrId;
                            }
                            else
                            {
                                done++;
                            }
                        }
                        // A SKU appears in the failure list only if at least one of its posts
                        // failed, with the done and fail counts computed here.
                        if (failed)
                        {
                            err.Donenum = done;
                            err.failnum = item.imageList.Count - done;
                            failures.Add(err);
                        }
                    }
                }
                // lastError must be valid JSON here, or JObject.Parse throws and the method
                // returns false without sending mail.
                if (failures.Count > 0)
                {
                    this.Log(lastError, "F");
                    error = JObject.Parse(lastError);
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder textMessage = new StringBuilder();
                        textMessage.AppendLine("<span>走秀 运行单独上图ZouxiuUploadImage2()时出错:");
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("出错码:" + error["errorCode"].ToString().Trim().Replace("\"", string.Empty));
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("出错原因:" + error["errorMessage"].ToString().Trim().Replace("\"", string.Empty));
                        textMessage.AppendLine("</br>");
                        if (error["data"].ToString().Trim().Replace("\"", string.Empty) != "null")
                        {
                            textMessage.AppendLine("出错信息:" + error["data"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                        }
                        textMessage.AppendLine("详细参数: ");
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("商品StyleID: " + styleID);
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("操作人:" + Environment.UserName);
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("操作机号:" + Environment.MachineName);
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("详细出错的SKU: ");
                        textMessage.AppendLine("</br>");
                        foreach (UpImgErr failure in failures)
                        {
                            textMessage.AppendLine(string.Concat("Sku: ", failure.ItemID, " ;颜色ID: ", failure.ItemColorID, " ;成功上传图片数: ", failure.Donenum, " ;未上传图片数: ", failure.failnum));
                        }
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "F"), @"sync-alerts@mail.example", Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "C"), "走秀 运行单独上图ZouxiuUploadImage2()时出错", textMessage.ToString());
                    }
                    success = false;
                }
            }
            catch
            {
                success = false;
                return success;
            }
            return success;
        }

        /// <summary>
        /// Posts images for one SKU per colour, then copies the resulting URLs to that colour's
        /// other SKUs through MatchImageUrl. A mail is sent only for a colour where no SKU got its
        /// images through.
        /// </summary>
        private bool ZouxiuUploadImage3(List<ZXITEM> param, string styleID)
        {
            string folder = @"\\fileserver.example\productphoto\" + styleID;
            string pattern;
            bool success = true;
            try
            {
                bool colrDone;
                List<ZouGalsatiaItemColr> colrs = this.sumonhandColrs(param);
                List<ItemImgDone> doneItems = new List<ItemImgDone>();
                JObject error = new JObject();
                foreach (ZouGalsatiaItemColr colr in colrs)
                {
                    pattern = colr.ItemColorID + "_*_" + "1000_1000.jpg";

                    if (!Directory.Exists(folder))
                    {
                        break;
                    }
                    string[] files = Directory.GetFiles(folder, pattern);
                    string lastError = string.Empty;
                    // Tracks per colour whether some SKU succeeded. lastError is also reset per
                    // colour, so each colour's mail shows only its own failure.
                    colrDone = false;
                    // Items of the colour are tried in order, and the loop stops at the first SKU
                    // whose upload counts as done. Later SKUs of that colour get their images only
                    // through MatchImageUrl.
                    foreach (ZXITEM itm in param)
                    {
                        if (itm.colrId != colr.ItemColorID)
                        {
                            continue;
                        }
                        ItemImgDone item = new ItemImgDone();
                        int uploaded = 0;
                        int mainFound = 0;
                        int taken = 0;
                        // Every tried SKU builds its own image list from the same files, up to
                        // five each.
                        foreach (string file in files)
                        {
                            if (taken >= 5)
                            {
                                break;
                            }
                            FileInfo fileInfo = new FileInfo(file);
                            ProductImage image = new ProductImage(fileInfo.FullName);
                            if (fileInfo.FullName.Contains("_1_2_1_"))
                            {
                                image.imageType = "1";
                                mainFound = 1;
                            }
                            else
                            {
                                image.imageType = "0";
                            }
                            itm.imageList.Add(image);
                            taken++;
                        }
                        // If no file matched "_1_2_1_", the first image whose path contains
                        // "<colour>_1_2_" is promoted to main.
                        if ((taken != 0) && (mainFound == 0))
                        {
                            foreach (ProductImage picture in itm.imageList)
                            {
                                if (picture.ImagePath.Contains(colr.ItemColorID + "_1_2_"))
                                {
                                    picture.imageType = "1";
                                    break;
                                }
                            }
                        }
                        int mainUploaded = 0;
                        // Only successfully posted images are copied into the done record, with
                        // their types. MatchImageUrl later uses those types to build URLs.
                        for (int i = 0; i < itm.imageList.Count; i++)
                        {
                            List<FormField> fields = Uploadimgjson(itm, i);
                            string info = string.Empty;
                            bool posted = true;
                            posted = ZouGalsatiaApi.PostImage2(fields, ref info, true);
                            if (posted)
                            {
                                uploaded++;
                                item.imageList.Add(itm.imageList[i]);
                                if (itm.imageList[i].imageType == "1")
                                {
                                    mainUploaded++;
                                }
                            }
                            else
                            {
                                lastError = info;
                            }
                        }
                        // A SKU counts as done if all of its images posted, or if at least its
                        // main image did. For example, 3 of 5 posted including the main still
                        // counts, and MatchImageUrl then shares only those 3.
                        if (uploaded == itm.imageList.Count || mainUploaded > 0)
                        {
                            item.itemId = itm.itemId;
                            item.itemColorId = itm.colrId;
                            doneItems.Add(item);
                            colrDone = true;
                            break;
                        }
                    }
                    // A mail goes out only when some post failed and no SKU of the colour counted
                    // as done. A colour with no matching files sends nothing.
                    if (!string.IsNullOrEmpty(lastError) && !colrDone)
                    {
                        this.Log(lastError, "F");
                        error = JObject.Parse(lastError);
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder textMessage = new StringBuilder();
                            textMessage.AppendLine("<span>走秀 运行ZouxiuUploadImage3()中的单独上图功能时出错:");
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("出错码:" + error["errorCode"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("出错原因:" + error["errorMessage"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                            if (error["data"].ToString().Trim().Replace("\"", string.Empty) != "null")
                            {
                                textMessage.AppendLine("出错信息:" + error["data"].ToString().Trim().Replace("\"", string.Empty));
                                textMessage.AppendLine("</br>");
                            }
                            textMessage.AppendLine("详细参数: ");
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("商品StyleID: " + styleID);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("未上传成功的颜色ID: " + colr.ItemColorID);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("操作人:" + Environment.UserName);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("操作机号:" + Environment.MachineName);
                            textMessage.AppendLine("</br>");
                            textMessage.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "F"), @"sync-alerts@mail.example", Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "C"), "走秀 运行ZouxiuUploadImage3()中的单独上图功能时出错", textMessage.ToString());
                        }
                    }
                }

                // Runs only if at least one colour produced a done SKU. Its result is not checked,
                // so a rejected registration still leaves this method returning true.
                if (doneItems.Count != 0) {

                    MatchImageUrl(doneItems,param,styleID);
                }
            }
            catch
            {
                success = false;
                return success;
            }
            return success;
        }

        /// <summary>
        /// For each SKU whose images were posted, builds picture entries for every other SKU of the
        /// same colour, pointing at that SKU's server folder. Registers them all in one PUT. It
        /// returns false on rejection or exception.
        /// </summary>
        private bool MatchImageUrl(List<ItemImgDone> UploadImgs,List<ZXITEM> param, string styleID)
        {
            bool success = true;
            List<ZouGalsatiaItemPicture> pictures = new List<ZouGalsatiaItemPicture>();
            
            foreach (ItemImgDone item in UploadImgs)
            {
                // Each posted SKU's files are expected in an FTP folder named "/" plus its itemId.
                // FileExist2 returns the main image's file name there, or an empty string.
                GalsatiaFtp ftp = new GalsatiaFtp("/" + item.itemId);
                // Without a main file name on the server, this SKU's images are not shared with
                // its siblings.
                string mainFileName = ftp.FileExist2();
                if (string.IsNullOrEmpty(mainFileName))
                {
                    continue;
                }

                foreach (ZXITEM sibling in param)
                {

                    // The posted SKU itself is skipped because it already has its images. Only
                    // siblings with the same colour get new entries.
                    if (sibling.colrId != item.itemColorId || sibling.itemId==item.itemId)
                    {
                        continue;
                    }
                    foreach (ProductImage image in item.imageList)
                    {
                        ZouGalsatiaItemPicture picture = new ZouGalsatiaItemPicture();
                        picture.itemId = sibling.itemId;
                        if (image.imageType == "0")
                        {
                            picture.imageType = "0";
                            // Non-main URLs are made by replacing the share prefix plus the first
                            // 11 characters of the sibling's itemId with "/" plus the posted SKU's
                            // itemId. Share <style>\05_1_3_1000_1000.jpg for posted SKU D gives
                            // /D/05_1_3_1000_1000.jpg. This works only when the share folder name
                            // equals those 11 characters.
                            picture.imageurl = image.ImagePath.Replace(@"\\fileserver.example\productphoto\" + sibling.itemId.Substring(0, 11), "/"+item.itemId);
                            picture.imageurl = picture.imageurl.Replace(@"\", "/");
                        }
                        else
                        {
                            picture.imageType = "1";
                            // The main image URL uses the file name found on the server, not the
                            // local file name, so it points at whatever FileExist2 returned.
                            picture.imageurl = "/" + item.itemId + "/" + mainFileName;
                        }
                        pictures.Add(picture);
                    }
                    

                }
            }

            try
            {
                string jsonString;
                StringBuilder builder = new StringBuilder();
                foreach (ZouGalsatiaItemPicture picture in pictures)
                {
                    List<FormField> fields = imgjson(picture);
                    builder = builder.Append(ZouGalsatiaApi.JsonToString(fields, "")).Append(",");
                }
                string picturesJson = builder.ToString();
                if (picturesJson.Length > 0)
                {
                    picturesJson = picturesJson.Substring(0, picturesJson.Length - 1);
                    jsonString = string.Format("{0}{1}{2}", "[", picturesJson, "]");
                }
                else
                {
                    jsonString = null;
                }
                string info = string.Empty;
                bool accepted = true;
                string requestMethod = "PUT";
                // Sends all sibling pictures in one PUT to the same image path as
                // ZouxiuUploadImage. With no pictures collected, the body is null.
                accepted = ZouGalsatiaApi.PostOrPut("/api/supplier/item/image", jsonString, requestMethod, ref info, true);
                if (!accepted)
                {
                    this.Log(info, "F");
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        JObject error = JObject.Parse(info);
                        StringBuilder textMessage = new StringBuilder();
                        textMessage.AppendLine("<span>走秀 运行批量匹配图片MatchImageUrl()时出错:");
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("出错码:" + error["errorCode"].ToString().Trim().Replace("\"", string.Empty));
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("出错原因:" + error["errorMessage"].ToString().Trim().Replace("\"", string.Empty));
                        textMessage.AppendLine("</br>");
                        if (error["data"].ToString().Trim().Replace("\"", string.Empty) != "null")
                        {
                            textMessage.AppendLine("出错信息:" + error["data"].ToString().Trim().Replace("\"", string.Empty));
                            textMessage.AppendLine("</br>");
                        }
                        textMessage.AppendLine("详细参数: ");
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("商品StyleID: " + styleID);
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("操作人:" + Environment.UserName);
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("操作机号:" + Environment.MachineName);
                        textMessage.AppendLine("</br>");
                        textMessage.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "F"), @"sync-alerts@mail.example", Tools.Instance.GetEmailRole(GalsatiaSetting.UNION_MALL_ID, "C"), "走秀 运行批量匹配图片MatchImageUrl()时出错", textMessage.ToString());
                    }
                    success = false;
                }
            }
            catch
            {
                success = false;
                return success;
            }
            return success;
        }
    }
}
