/*
 * Builds upload spreadsheets for styles sold through the PDD mall and pushes SKU stock levels to
 * it. GetUploadProductExcel and GetStyleColorAddExcel read style properties, prices and colour,
 * size and SKU tables from the business layer. They resolve photo paths with GetPhotoPath, fill a
 * PDDItem and hand it to ConvertItemToExcel. ConvertItemToExcel lays the item out as two
 * DataTables, and ExportExcel writes them to an .xlsx file through Excel interop. Stock updates
 * start at UpdateOnhand, which chooses a per-SKU or whole-style update by the ID's length and
 * sends each on-hand figure through SkuUpdate to the shared PDDAPI instance. genPDDMainPhoto
 * writes the 750×352 images that GetPhotoPath's slot-1 branch looks for, and failures are appended
 * to Errmsg or written with Log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Data;
using System.Web.Script.Serialization;
using System.IO;


using DownLoadPhoto;
using UnionMallBll;
using UnionMallSync.MALLHTML;
using Tiger.Common;
using System.Drawing;

namespace UnionMallSync.PDD
{
    /// <summary>
    /// Keeps no state of its own apart from Errmsg. Every upload or stock call reads fresh data
    /// through the business-layer singletons, so calls may come in any order.
    /// </summary>
    public class PDDProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Collects error text across calls. The upload paths append to it without a separator, and
        /// nothing in this class resets it. A caller that reuses one instance therefore sees the
        /// messages of every earlier style, for example two styles without stock leave both
        /// messages joined end to end.
        /// </summary>
        public string Errmsg = string.Empty;

        #region 下载商品资料

        /// <summary>
        /// The type argument is never read. Every call creates a new PDDOnSale and runs its
        /// DownLoad.
        /// </summary>
        public void DownloadSku(string type)
        {
            PDDOnSale pdd = new PDDOnSale();
            pdd.DownLoad();
        }

        #endregion 下载商品资料


        #region 商品维护功能

        #region 上传商品功能

        //库存更新
        public void UpdateOnhand(string styleID)
        {
            // A 15-character ID is treated as one SKU, and only that SKU is pushed. Any other
            // length is treated as a style, and all of its SKUs are pushed. For example, a
            // 12-character code goes to updateStyleInvy, which trims it to 11 characters before
            // the lookup.
            if (styleID.Length == 15)
            {
                // The Response returned here is dropped, so failures reach the log only through
                // the Log calls inside UpdateSkuQuantity.
                UpdateSkuQuantity(styleID, ref Errmsg);
            }
            else
            {
                updateStyleInvy(styleID, ref Errmsg);
            }
        }

        //生成商品上传excel
        public void UploadProduct(string styleID)
        {
            //取得上传所需数据
            GetUploadProductExcel(styleID);
        }

        #endregion 上传商品功能

        #endregion 商品维护功能

        #region ApiRelative

        public Response SkuUpdate(string skunID, int onhand, string invType = "1")
        {
            Response response = new Response();
            // invType "2" routes the count to SkuIncrementUpdate, and any other value, including
            // the default "1", routes it to SkuUpdate. Both calls get an empty string as their
            // first argument and the SKU ID and count after it.
            if (invType == "2")
            {
                response = PDDAPI.Instance.SkuIncrementUpdate(string.Empty, skunID, onhand);
            }
            else
            {
                response = PDDAPI.Instance.SkuUpdate(string.Empty, skunID, onhand);
            }

            return response;
        }

        /// <summary>
        /// Runs ItemsSearch with the outer ID. The response stays in a local variable, and nothing
        /// is returned or logged.
        /// </summary>
        public void Search(string outID)
        {
            Response response = PDDAPI.Instance.ItemsSearch(outID); ;

        }

        #endregion

        #region 库存更新部分

        /// <summary>
        /// 更新整款库存
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public void updateStyleInvy(string styleID, ref string errmsg)
        {
            // IDs longer than 11 characters are cut to their first 11, so a full SKU ID passed
            // here updates its whole style. Shorter IDs are used as they are.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);


            Response response = new Response();
            // Reads the style's SKU stock list with the same arguments that UpdateSkuQuantity
            // uses, so both update paths push the same figures.
            List<UmSkun> styleWSInvy = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID, PDDSetting.UNION_MALL_ID, 2);
            if (styleWSInvy.Count > 0)
            {
                foreach (UmSkun style in styleWSInvy)
                {
                    // Each SKU is pushed in turn with invType "1". Onhand goes through ToString
                    // and int.Parse, so a fractional value throws FormatException. Only the last
                    // response survives the loop and it is not inspected, so one failing SKU does
                    // not stop the others.
                    response = SkuUpdate(style.SkunID, int.Parse(style.Onhand.ToString()), "1");
                }
            }
        }

        public Response UpdateSkuQuantity(string skunID, ref string errmsg)
        {
            Response response = new Response();
            // The ID must have at least 11 characters, or Substring throws
            // ArgumentOutOfRangeException. The first 11 characters are taken as the style whose
            // whole SKU list is read, and the full ID is then matched against that list.
            string styleID = skunID.Substring(0, 11);
            List<UmSkun> styleWSInvy = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID, PDDSetting.UNION_MALL_ID, 2); //获得总仓SKU库存
            // This entry and the one written just before returning bracket each update in the log,
            // whether or not the SKU was found.
            Log(PDDSetting.UNION_MALL_ID + "更新库存:" + skunID);
            if (styleWSInvy.Count > 0)
            {
                bool flag = false;
                foreach (UmSkun style in styleWSInvy) // 该款的所有SKU库存进行更新
                {
                    // Exact match on the full SKU ID. The break after the first match limits each
                    // call to at most one API request, even if the list held the same SKU twice.
                    if (style.SkunID == skunID)
                    {
                        response = SkuUpdate(style.SkunID, int.Parse(style.Onhand.ToString()), "1");
                        flag = true;

                        if (response.IsError)
                        {
                            // One known platform error text is logged at the default level. Every
                            // other API error is logged with the "F" flag, the same flag the
                            // upload paths use when a style has no stock.
                            if (!response.ErrMsg.Contains("商品在资源位不能减少库存"))
                            {
                                Log(skunID + "在" + PDDSetting.UNION_MALL_NAME + "更新库存Error para:" + response.Parameter + " errmsg:" + response.ErrMsg, "F");
                            }
                            else
                            {
                                Log(skunID + "在" + PDDSetting.UNION_MALL_NAME + "更新库存Error para:" + response.Parameter + " errmsg:" + response.ErrMsg);
                            }
                        }

                        break;
                    }
                }
            }
            else
            {
                // An empty list means the database has no listing record of this style for the
                // mall. Nothing is sent, and the Response returned is the fresh one created above.
                Log(skunID + "在" + PDDSetting.UNION_MALL_NAME + "更新库存Error,数据库没有该款在该商城的上款记录");
            }
            Log(string.Format("结算:{0}", skunID));
            // Returns the matching SKU's API response, or the unsent Response when no SKU in the
            // list matched.
            return response;
        }

        #endregion

        /// <summary>
        /// 获取商品上传Excel
        /// </summary>
        /// <param name="styleid">通版款号 1111A101XXXX</param>
        public void GetUploadProductExcel(string styleid)
        {
            PDDItem item = new PDDItem();
            WS m = new WS();

            item.styleid = styleid;
            string sourcestyle = String.Empty;
            string fakestyle = string.Empty;
            string globalstyle = string.Empty;
            string defaultcolor = string.Empty;
            string title = string.Empty;
            string oriPrice = string.Empty;
            // price starts as "0" so that either the split record or the GetstyleOriPrice lookup
            // below can fill it.
            string price = "0";
            IDictionary dic = UMProductBLL.Instance.GetSplitStyleProperty(PDDSetting.UNION_MALL_ID, styleid);
            // A non-null dictionary marks a split listing. styleid is kept as globalstyle, and the
            // record supplies sourcestyle, fakestyle, the default colour and a default price. With
            // no record, the style is its own source.
            if (dic != null)
            {
                globalstyle = styleid;
                sourcestyle = (string)dic["sourcestyle"];
                fakestyle = ((string)dic["fakestyle"]).Trim();
                defaultcolor = (string)dic["defaultcolor"];
                title = (string)dic["title"];
                // price still holds "0" at this test, so the record's default price is always
                // taken, formatted with two decimals; for example, 199 becomes "199.00".
                if (decimal.Parse(price) == 0)
                    price = ((decimal)dic["defaultprice"]).ToString("f2");
            }
            else
            {
                sourcestyle = styleid;
            }
            // An empty fakestyle falls back to sourcestyle. From here on, titles, prices, the
            // description and the main and carousel photos are looked up by fakestyle, while the
            // props tables and SKU pictures use styleid.
            fakestyle = string.IsNullOrEmpty(fakestyle) ? sourcestyle : fakestyle; // 生成SKU所用商品ID
            DataSet ds = new DataSet();
            ds = UMPropertyBLL.Instance.GetUMProductProps(styleid, PDDSetting.UNION_MALL_ID);

            // The props DataSet must hold at least four tables, and table 0 must have a row.
            // Otherwise the style is logged with the "F" flag, the message is appended to Errmsg,
            // and no spreadsheet is written. Tables 1 to 3 are read below as colours, sizes and
            // SKUs.
            if (ds.Tables.Count < 4 || ds.Tables[0].Rows.Count < 1)
            {
                Log(styleid + "没有" + PDDSetting.UNION_MALL_NAME + "库存", "F");
                Errmsg = Errmsg + styleid + "没有" + PDDSetting.UNION_MALL_NAME + "库存";
                return;
            }


            DataTable colorTable = ds.Tables[1]; // 产品所使用颜色集 
            DataTable sizeTable = ds.Tables[2];  // 产品所使用尺码集 
            DataTable skuTable = ds.Tables[3];   // 产品SKU集合 


            // Any title from the split record is replaced by this lookup on fakestyle.
            title = UMProductBLL.Instance.GetStyleTitleSpecial(PDDSetting.UNION_MALL_ID, fakestyle, 0, 0);
            // For a split listing, the first 8 characters of fakestyle and then of sourcestyle are
            // replaced in the title by the first 8 characters of styleid. Each Substring needs at
            // least 8 characters. For example, with fakestyle starting "ABCD1234" and styleid
            // starting "WXYZ5678", every "ABCD1234" in the title becomes "WXYZ5678".
            if (!string.IsNullOrEmpty(globalstyle) && !string.IsNullOrEmpty(title))
            {
                if (!string.IsNullOrEmpty(fakestyle))
                {
                    title = title.Replace(fakestyle.Substring(0, 8), globalstyle.Substring(0, 8));
                }
                title = title.Replace(sourcestyle.Substring(0, 8), globalstyle.Substring(0, 8));
            }

            // Only an empty price or a price exactly equal to "0" is looked up here. A ".00" is
            // then removed, so "199.00" becomes "199" while "199.50" stays as it is.
            if (string.IsNullOrEmpty(price) || price == "0")
            {
                price = UMProductBLL.Instance.GetstyleOriPrice(PDDSetting.UNION_MALL_ID, string.IsNullOrEmpty(fakestyle) ? sourcestyle : fakestyle).ToString("f2");
                price = price.Replace(".00", "");
            }

            // When no special title exists, one is built from the title head, the style name and
            // the first 8 characters of fakestyle, then passed through Tools.GetTitle. oriPrice is
            // fetched first because GetTitle takes it as an argument.
            if (string.IsNullOrEmpty(title)) //商品标题
            {
                if (string.IsNullOrEmpty(oriPrice)) //原价      
                {
                    oriPrice = UMProductBLL.Instance.GetstylePrice(PDDSetting.UNION_MALL_ID, fakestyle).ToString("f2");
                }

                title = UMProductBLL.Instance.GetStyleTitleHead(fakestyle, PDDSetting.UNION_MALL_ID)
                        + UMProductBLL.Instance.GetStyleName(fakestyle)
                        + fakestyle.Substring(0, 8);
                title = Tools.Instance.GetTitle(PDDSetting.UNION_MALL_ID, title, price, oriPrice, "", fakestyle);
            }

            if (string.IsNullOrEmpty(oriPrice)) //吊牌价    
            {
                // Fills oriPrice when the title came from GetStyleTitleSpecial, which skipped the
                // lookup above.
                oriPrice = UMProductBLL.Instance.GetstylePrice(PDDSetting.UNION_MALL_ID, fakestyle).ToString("f2");
            }

            // The style is rejected unless price exceeds oriPrice by more than 1. With oriPrice
            // 198.00, a price of 199 fails because 199 <= 199, while 199.50 passes. The rejection
            // message is appended to Errmsg without the style ID and without a Log entry.
            if (Convert.ToDouble(price) <= Convert.ToDouble(oriPrice) + 1)
            {
                Errmsg += "款式价格未维护";
                return;
            }


            // The default colour comes from the split record first, then from the UpdateImage
            // style setting, then from the style's default colour. It decides which colour's
            // photos fill the main and carousel images.
            if (string.IsNullOrEmpty(defaultcolor))
                defaultcolor = UMProductBLL.Instance.GetStyleSetting(PDDSetting.UNION_MALL_ID, fakestyle, "UpdateImage"); //默认色
            if (string.IsNullOrEmpty(defaultcolor))
                defaultcolor = UMProductBLL.Instance.GetStyleDefaultColr(styleid);  //默认色
            //获取商品描述信息
            UnionMallBll.ProductHtmlDesc desc = new ProductHtmlDesc();
            // 返回图片URL的集合
            List<string> details = desc.GenTaobaomobilidesc_old(PDDSetting.UNION_MALL_ID, fakestyle);
            // A fixed reminder image is appended after the generated description images, so it
            // follows them in the detail photo list.
            details.Add("http://images.example/materiel/shop/CN/workpage/shoppingRemind/PDD/750.jpg");
            // The size chart HTML is rendered to a JPEG below and appended after the fixed image,
            // which makes the chart the last detail photo.
            string body = desc.GetSizeCharHtml(fakestyle, true);
            #region 描述转图片
            // Work files are named after fakestyle, so two styles that share a fakestyle overwrite
            // each other's HTML and JPEG in this folder.
            string localDir = @"\\files.example\workpage\PDD\"; //工作目录
            string localHtml = fakestyle + ".html";
            string localJpegs = fakestyle + ".jpg";
            localHtml = localDir + localHtml;
            localJpegs = localDir + localJpegs;
            FileInfo fileInfo = new FileInfo(localHtml);
            // The file is created only when it is missing. The StreamWriter below opens it with
            // append set to false, so any earlier content is replaced either way.
            if (!fileInfo.Exists)//判断文件是否存在
            {
                FileStream fs1 = System.IO.File.Create(localHtml);//创建txt文档并返回文件流
                fs1.Flush();//写入fs1流
                fs1.Close();//关闭流
            }
            StreamWriter sw = new StreamWriter(localHtml, false, Encoding.UTF8);
            sw.WriteLine(body);//写入信息
            sw.Flush();
            sw.Close();

            //创建图片
            HtmlConvertImg img = new HtmlConvertImg(localHtml, 645, 0, 620, 0);

            // The rendered bitmap replaces any earlier JPEG of the same name and is disposed right
            // after saving. Its local file path, not a URL, is added to the detail list.
            Bitmap bt = img.GetBitmap();
            if (File.Exists(localJpegs))
                File.Delete(localJpegs);
            bt.Save(localJpegs, System.Drawing.Imaging.ImageFormat.Jpeg);
            bt.Dispose();
            details.Add(localJpegs);
            #endregion




            // The "SC" description text fills the description row of the sheet and is separate
            // from the detail photo list.
            string bodyDetail = UMProductBLL.Instance.GetStyleDesc(fakestyle, "SC");

            List<string> mainPicList = new List<string>();
            // Main photos use seqn 1 with types 1 to 3, and each type sets a different order of
            // candidates inside GetPhotoPath. Empty results are skipped, so this list holds zero
            // to three paths.
            for (int i = 1; i < 4; i++)
            {
                string imgUrl = GetPhotoPath(PDDSetting.UNION_MALL_ID, fakestyle, defaultcolor, 1, i);
                if (imgUrl.Length > 0)
                {
                    mainPicList.Add(imgUrl);
                }
            }
            List<string> pics = new List<string>();
            // Carousel photos use seqn 2 to 6 with type 0, and empty results are kept. The list
            // therefore has five entries, which gives ConvertItemToExcel a column count of at
            // least 5.
            for (int i = 2; i < 7; i++)
            {
                string imgUrl = GetPhotoPath(PDDSetting.UNION_MALL_ID, fakestyle, defaultcolor, i);
                pics.Add(imgUrl);
            }


            List<string> colrs = new List<string>();
            List<KeyValuePair<string, string>> colors = new List<KeyValuePair<string, string>>();
            // Each colour row yields a display name for the colour row of the sheet and an
            // ID-to-name pair used later to rename the SKUs' colours.
            foreach (DataRow drc in colorTable.Rows)
            {
                string colorName = drc["tcolordesc"].ToString();
                string colorid = drc["tcolor"].ToString();
                colrs.Add(colorName);
                colors.Add(new KeyValuePair<string, string>(colorid, colorName));
            }

            List<string> sizes = new List<string>();
            List<KeyValuePair<string, string>> size = new List<KeyValuePair<string, string>>();
            foreach (DataRow drs in sizeTable.Rows)
            {
                // A size name joins the size code and its description with a space; for example,
                // code "M" and description "170/88A" give "M 170/88A".
                string sizeName = drs["tsizecode"].ToString() + " " + drs["tsizedesc"].ToString();
                string sizeid = drs["tsize"].ToString();
                sizes.Add(sizeName);
                size.Add(new KeyValuePair<string, string>(sizeid, sizeName));
            }


            // Running total of the SKU stock figures, written to the total-stock row.
            int invy = 0;
            List<PDDItem.sku> skus = new List<PDDItem.sku>();
            foreach (DataRow sku in skuTable.Rows)
            {
                PDDItem.sku skuu = new PDDItem.sku();
                skuu.skun = sku["tsku"].ToString();
                skuu.colorName = sku["skucolor"].ToString();
                skuu.SizeName = sku["skusize"].ToString();
                skuu.packPrice = Math.Round(Convert.ToDouble(sku["npric"].ToString()), 2).ToString();
                // packPrice is npric rounded to 2 places. singlePrice adds 10 if the result stays
                // below the style price, otherwise 5 if that stays below it, otherwise 1 even when
                // that reaches or passes it. With price 199: npric 150 gives 160, 190 gives 195,
                // 196 gives 197, and 199 gives 200.
                double singlePrice = Convert.ToDouble(sku["npric"].ToString());
                if (singlePrice + 10 < Convert.ToDouble(price))
                {
                    singlePrice += 10;
                }
                else if (singlePrice + 5 < Convert.ToDouble(price))
                {
                    singlePrice += 5;
                }
                else
                {
                    singlePrice += 1;
                }

                skuu.singlePrice = Math.Round(singlePrice, 2).ToString();
                skuu.invy = sku["invy"].ToString();
                // colorName still holds the colour ID at this point, because the rename to names
                // happens in the loop below. The lookup uses styleid rather than fakestyle. seqn 7
                // takes GetPhotoPath's 1000×1000 branch, where it becomes 6 and then slot 1 of the
                // final 500×500 lookup.
                skuu.skuPic = GetPhotoPath(PDDSetting.UNION_MALL_ID, styleid, skuu.colorName, 7, 0);
                skus.Add(skuu);
                // invy must parse as an Int32, or Convert.ToInt32 throws and no spreadsheet is
                // written.
                invy += Convert.ToInt32(skuu.invy);
            }

            // Colour and size IDs on each SKU are replaced with their display names. An ID with no
            // matching pair keeps its raw value.
            foreach (PDDItem.sku i in skus)
            {
                foreach (KeyValuePair<string, string> color in colors)
                {
                    if (color.Key == i.colorName)
                    {
                        i.colorName = color.Value;
                    }
                }
                foreach (KeyValuePair<string, string> s in size)
                {
                    if (s.Key == i.SizeName)
                    {
                        i.SizeName = s.Value;
                    }
                }

            }

            item.title = title;
            // marketPrice is the same price that passed the oriPrice check above.
            item.marketPrice = Convert.ToDouble(price);
            item.description = bodyDetail;
            item.mainPhoto = mainPicList.ToArray();
            item.carouselPhotos = pics.ToArray();
            item.descripotionPhotos = details.ToArray();
            item.colors = colrs.ToArray();
            item.sizes = sizes.ToArray();
            item.skus = skus.ToArray();
            item.totalInvy = invy.ToString();
            item.styleid = styleid;
            // packNum is fixed at "2", and the two limits are left empty. These three values fill
            // the last three rows of the main sheet.
            item.packNum = "2";
            item.packCount = "";
            item.pakcLimited = "";
            // Type 1 writes the file into the main output folder rather than the colour-and-size
            // subfolder.
            ConvertItemToExcel(item, 1);

        }

        /// <summary>
        /// 加色加码
        /// </summary>
        public void GetStyleColorAddExcel()
        {
            // Every file in the output subfolder is deleted, or the folder is created, before the
            // loop. The folder then holds only this run's sheets.
            DataSet dsStyle = UMProductBLL.Instance.GenOnsaleStyleByPDD();
            string dir = @"D:\PDDProduct\补色补码\";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            else
            {
                String[] files = Directory.GetFiles(dir);
                foreach (string file in files)
                    File.Delete(file);
            }

            // Each style ID comes from column 0 of table 0. Errmsg is not reset between styles, so
            // it collects the messages of the whole batch.
            foreach (DataRow dr in dsStyle.Tables[0].Rows)
            {
                string styleID = dr[0].ToString();
                GetStyleColorAddExcel(styleID);
            }
        }

        /// <summary>
        /// 根据款号导出补色补码Excel 
        /// </summary>
        /// <param name="styleID"></param>
        public void GetStyleColorAddExcel(string styleid)
        {
            PDDItem item = new PDDItem();
            PDDAPI m = new PDDAPI();
            PDDOnSale pdd = new PDDOnSale();
            Tools t = new Tools();
            List<string> filterSKUs = new List<string>();
            // SKU codes from the ukgsku column of getSKUPdd are collected so that SKUs already
            // present in the store can be left out of the export.
            DataTable storeSkus = t.getSKUPdd(styleid);
            foreach (DataRow row in storeSkus.Rows)
            {
                filterSKUs.Add(row["ukgsku"].ToString());
            }
            item.styleid = styleid;
            string sourcestyle = string.Empty;
            string fakestyle = string.Empty;
            string globalstyle = string.Empty;
            string defaultcolor = string.Empty;
            string title = string.Empty;
            string oriPrice = string.Empty;
            string price = "0";
            // Uses the same property, title, price and colour resolution as GetUploadProductExcel,
            // including the price check that can stop a style before any SKU filtering.
            IDictionary dic = UMProductBLL.Instance.GetSplitStyleProperty(PDDSetting.UNION_MALL_ID, styleid);
            if (dic != null)
            {
                globalstyle = styleid;
                sourcestyle = (string)dic["sourcestyle"];
                fakestyle = ((string)dic["fakestyle"]).Trim();
                defaultcolor = (string)dic["defaultcolor"];
                title = (string)dic["title"];
                if (decimal.Parse(price) == 0)
                    price = ((decimal)dic["defaultprice"]).ToString("f2");
            }
            else
            {
                sourcestyle = styleid;
            }
            fakestyle = string.IsNullOrEmpty(fakestyle) ? sourcestyle : fakestyle; // 生成SKU所用商品ID
            DataSet ds = new DataSet();
            ds = UMPropertyBLL.Instance.GetUMProductProps(styleid, PDDSetting.UNION_MALL_ID);

            if (ds.Tables.Count < 4 || ds.Tables[0].Rows.Count < 1)
            {
                Log(styleid + "没有" + PDDSetting.UNION_MALL_NAME + "库存", "F");
                Errmsg = Errmsg + styleid + "没有" + PDDSetting.UNION_MALL_NAME + "库存";
                return;
            }


            DataTable colorTable = ds.Tables[1]; // 产品所使用颜色集 
            DataTable sizeTable = ds.Tables[2];  // 产品所使用尺码集 
            DataTable skuTable = ds.Tables[3];   // 产品SKU集合 
            // As in the upload path, any title from the split record is replaced by this lookup on
            // fakestyle.
            title = UMProductBLL.Instance.GetStyleTitleSpecial(PDDSetting.UNION_MALL_ID, fakestyle, 0, 0);
            if (!string.IsNullOrEmpty(globalstyle) && !string.IsNullOrEmpty(title))
            {
                if (!string.IsNullOrEmpty(fakestyle))
                {
                    title = title.Replace(fakestyle.Substring(0, 8), globalstyle.Substring(0, 8));
                }
                title = title.Replace(sourcestyle.Substring(0, 8), globalstyle.Substring(0, 8));
            }

            if (string.IsNullOrEmpty(price) || price == "0")
            {
                price = UMProductBLL.Instance.GetstyleOriPrice(PDDSetting.UNION_MALL_ID, string.IsNullOrEmpty(fakestyle) ? sourcestyle : fakestyle).ToString("f2");
                price = price.Replace(".00", "");
            }

            if (string.IsNullOrEmpty(title)) //商品标题
            {
                if (string.IsNullOrEmpty(oriPrice)) //原价      
                {
                    oriPrice = UMProductBLL.Instance.GetstylePrice(PDDSetting.UNION_MALL_ID, fakestyle).ToString("f2");
                }

                title = UMProductBLL.Instance.GetStyleTitleHead(fakestyle, PDDSetting.UNION_MALL_ID)
                        + UMProductBLL.Instance.GetStyleName(fakestyle)
                        + fakestyle.Substring(0, 8);
                title = Tools.Instance.GetTitle(PDDSetting.UNION_MALL_ID, title, price, oriPrice, "", fakestyle);
            }

            if (string.IsNullOrEmpty(oriPrice)) //吊牌价    
            {
                oriPrice = UMProductBLL.Instance.GetstylePrice(PDDSetting.UNION_MALL_ID, fakestyle).ToString("f2");
            }

            // Same rule as the upload path: price must exceed oriPrice by more than 1, or the
            // message is appended to Errmsg and this style is skipped.
            if (Convert.ToDouble(price) <= Convert.ToDouble(oriPrice) + 1)
            {
                Errmsg += "款式价格未维护";
                return;
            }


            if (string.IsNullOrEmpty(defaultcolor))
                defaultcolor = UMProductBLL.Instance.GetStyleSetting(PDDSetting.UNION_MALL_ID, fakestyle, "UpdateImage"); //默认色
            if (string.IsNullOrEmpty(defaultcolor))
                defaultcolor = UMProductBLL.Instance.GetStyleDefaultColr(styleid);  //默认色
            //获取商品描述信息
            UnionMallBll.ProductHtmlDesc desc = new ProductHtmlDesc();
            // 返回图片URL的集合
            List<string> details = desc.GenTaobaomobilidesc_old(PDDSetting.UNION_MALL_ID, fakestyle);
            // No size chart image is rendered here, so the detail list ends with this fixed image.
            details.Add("http://images.example/materiel/shop/CN/workpage/shoppingRemind/PDD/750.jpg");
            string bodyDetail = UMProductBLL.Instance.GetStyleDesc(fakestyle, "SC");

            List<string> mainPicList = new List<string>();
            for (int i = 1; i < 4; i++)
            {
                string imgUrl = GetPhotoPath(PDDSetting.UNION_MALL_ID, fakestyle, defaultcolor, 1, i);
                if (imgUrl.Length > 0)
                {
                    mainPicList.Add(imgUrl);
                }
            }
            List<string> pics = new List<string>();
            for (int i = 2; i < 7; i++)
            {
                string imgUrl = GetPhotoPath(PDDSetting.UNION_MALL_ID, fakestyle, defaultcolor, i);
                pics.Add(imgUrl);
            }

            List<DataRow> remove = new List<DataRow>();

            DataTable tmp = skuTable.Copy();

            // Rows to drop are gathered first and removed in a second loop, because removing rows
            // from skuTable.Rows while enumerating it would throw InvalidOperationException.
            foreach (DataRow dr in skuTable.Rows)
            {
                string tmpSku = dr["tsku"].ToString();
                if (filterSKUs.Contains(tmpSku))
                    remove.Add(dr);
            }

            foreach (DataRow item1 in remove)
            {
                skuTable.Rows.Remove(item1);
            }

            // When every SKU is already in the store, nothing is written and Errmsg is left
            // unchanged for this style.
            if (skuTable.Rows.Count == 0)
            {
                return;
            }


            // The colour and size rows still list the full sets from the props tables, not only
            // those of the SKUs that remain.
            List<string> colrs = new List<string>();
            List<KeyValuePair<string, string>> colors = new List<KeyValuePair<string, string>>();
            foreach (DataRow drc in colorTable.Rows)
            {
                string colorName = drc["tcolordesc"].ToString();
                string colorid = drc["tcolor"].ToString();
                colrs.Add(colorName);
                colors.Add(new KeyValuePair<string, string>(colorid, colorName));
            }
            List<string> sizes = new List<string>();
            List<KeyValuePair<string, string>> size = new List<KeyValuePair<string, string>>();
            foreach (DataRow drs in sizeTable.Rows)
            {
                string sizeName = drs["tsizecode"].ToString() + " " + drs["tsizedesc"].ToString();
                string sizeid = drs["tsize"].ToString();
                sizes.Add(sizeName);
                size.Add(new KeyValuePair<string, string>(sizeid, sizeName));
            }
            int invy = 0;
            List<PDDItem.sku> skus = new List<PDDItem.sku>();
            foreach (DataRow sku in skuTable.Rows)
            {
                PDDItem.sku skuu = new PDDItem.sku();
                skuu.skun = sku["tsku"].ToString();
                skuu.colorName = sku["skucolor"].ToString();
                skuu.SizeName = sku["skusize"].ToString();
                skuu.packPrice = Math.Round(Convert.ToDouble(sku["npric"].ToString()), 2).ToString();
                // Same single-price rule as the upload path: add 10, then 5, then 1, taking the
                // first that keeps the price below the style price, or 1 as the last resort.
                double singlePrice = Convert.ToDouble(sku["npric"].ToString());
                if (singlePrice + 10 < Convert.ToDouble(price))
                {
                    singlePrice += 10;
                }
                else if (singlePrice + 5 < Convert.ToDouble(price))
                {
                    singlePrice += 5;
                }
                else
                {
                    singlePrice += 1;
                }

                skuu.singlePrice = Math.Round(singlePrice, 2).ToString();
                skuu.invy = sku["invy"].ToString();

                // As in the upload path, the colour ID and styleid are passed, and seqn 7 ends at
                // the 500×500 slot-1 lookup.
                skuu.skuPic = GetPhotoPath(PDDSetting.UNION_MALL_ID, styleid, skuu.colorName, 7, 0);
                skus.Add(skuu);
                invy += Convert.ToInt32(skuu.invy);
            }

            foreach (PDDItem.sku i in skus)
            {
                foreach (KeyValuePair<string, string> color in colors)
                {
                    if (color.Key == i.colorName)
                    {
                        i.colorName = color.Value;
                    }
                }
                foreach (KeyValuePair<string, string> s in size)
                {
                    if (s.Key == i.SizeName)
                    {
                        i.SizeName = s.Value;
                    }
                }

            }

            item.title = title;
            item.marketPrice = Convert.ToDouble(price);
            item.description = bodyDetail;
            item.mainPhoto = mainPicList.ToArray();
            item.carouselPhotos = pics.ToArray();
            item.descripotionPhotos = details.ToArray();
            item.colors = colrs.ToArray();
            item.sizes = sizes.ToArray();
            item.skus = skus.ToArray();
            item.totalInvy = invy.ToString();
            item.styleid = styleid;
            item.packNum = "2";
            item.packCount = "";
            item.pakcLimited = "";
            // Type 2 sends the sheet to the subfolder that the batch overload cleared.
            ConvertItemToExcel(item, 2);
        }

        /// <summary>
        /// Returns a local photo path for a style and colour, or an empty string. seqn 1 searches
        /// 750×352 images, and type chooses the order of candidates. Any other seqn is lowered by
        /// one and searches 1000×1000 sources, which are compressed through DownLoadImage into
        /// 800×800 or 500×500 names. Each step builds candidate file names and checks File.Exists.
        /// Many later steps run only while result is still empty, but some overwrite an earlier
        /// result whenever their file exists.
        /// </summary>
        public string GetPhotoPath(string site, string styleID, string colorID, int seqn, int type = 0)
        {
            string result = string.Empty;
            string path1 = string.Empty;

            FileInfo file;
            if (seqn == 1)
            {
                // When the style has the XX watermark set, XX images are tried first. For type 1
                // they are searched from index 4 down to 0, and the first existing file is taken.
                bool isExistXXWaterMark = DownLoadImage.Instance.CheckXXWaterMark(site, styleID);
                if (isExistXXWaterMark)
                {
                    if (type == 1)
                    {
                        for (int i = 4; i >= 0; i--)
                        {
                            path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0750_0352.jpg", styleID, "XX", i.ToString(), "1");

                            if (File.Exists(path1))
                            {

                                result = path1;
                                break;
                            }
                        }
                    }
                    // path1 is passed whether or not the loop found a file, and for types other
                    // than 1 it is still empty here. The returned string replaces result,
                    // including the value the loop set.
                    result = DownLoadImage.Instance.CompressTaoBaoPhotoBySite(PDDSetting.UNION_MALL_ID, styleID, path1, path1, false);
                    if (String.IsNullOrEmpty(result))
                    {
                        if (type == 2)
                            path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0750_0352.jpg", styleID, colorID, "0", "3");///3 白底图
                        if (File.Exists(path1))
                        {
                            result = DownLoadImage.Instance.CompressTaoBaoPhotoBySite(PDDSetting.UNION_MALL_ID, styleID, path1, path1, false);
                        }
                        else
                        {
                            path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0750_0352.jpg", styleID, colorID, "1", "3");///3 白底图
                            if (File.Exists(path1))
                            {
                                result = DownLoadImage.Instance.CompressTaoBaoPhotoBySite(PDDSetting.UNION_MALL_ID, styleID, path1, path1, false);
                            }
                        }
                    }
                }
                // Type 2 tries this colour's images with index 0, then index 1, and suffix 3. An
                // existing file overwrites any result from the watermark step.
                if (type == 2)
                {
                    path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0750_0352.jpg", styleID, colorID, "0", "3");///3 白底图
                    if (File.Exists(path1))
                    {
                        result = DownLoadImage.Instance.CompressTaoBaoPhotoBySite(PDDSetting.UNION_MALL_ID, styleID, path1, path1, false);
                    }
                    else
                    {
                        path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0750_0352.jpg", styleID, colorID, "1", "3");///3 白底图
                        if (File.Exists(path1))
                        {
                            result = DownLoadImage.Instance.CompressTaoBaoPhotoBySite(PDDSetting.UNION_MALL_ID, styleID, path1, path1, false);
                        }
                    }
                }
                // Type 1 searches further only when path1 does not name an existing file, trying
                // index 0 and then index 1 with suffix 1.
                if (type == 1)
                {
                    if (!File.Exists(path1))
                    {
                        path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0750_0352.jpg", styleID, colorID, "0", "1");///3 白底图
                        if (File.Exists(path1))
                        {
                            result = DownLoadImage.Instance.CompressTaoBaoPhotoBySite(PDDSetting.UNION_MALL_ID, styleID, path1, path1, false);
                        }
                        else
                        {
                            path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0750_0352.jpg", styleID, colorID, "1", "1");///3 白底图
                            if (File.Exists(path1))
                            {
                                result = DownLoadImage.Instance.CompressTaoBaoPhotoBySite(PDDSetting.UNION_MALL_ID, styleID, path1, path1, false);
                            }
                        }
                    }
                }

                // 主图片采用第一张图片类型进行选取
                if (type == 3)
                {
                    // For type 3 with the first-picture setting on and nothing found yet, the
                    // colour's _1_2_1 750×352 image is tried first.
                    bool gFirstPic = UMProductBLL.Instance.ChecktaobaoFirstpicplace(styleID);
                    if (gFirstPic && string.IsNullOrEmpty(result) && seqn == 1)
                    {
                        path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_0750_0352.jpg", styleID, colorID, "1");///单品图优护待
                        if (File.Exists(path1))
                        {
                            result = DownLoadImage.Instance.CompressTaoBaoPhotoBySite(PDDSetting.UNION_MALL_ID, styleID, path1, path1, false);
                        }
                    }

                    // Otherwise this colour's image at index seqn, which is 1 here, is tried, and
                    // then the first _1_2_1 file of any colour in the style folder. With no match
                    // at all, the method returns an empty string at once.
                    if (string.IsNullOrEmpty(result))
                    {
                        path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_0750_0352.jpg", styleID, colorID, seqn);///单品图优护待
                        if (File.Exists(path1))
                        {
                            result = DownLoadImage.Instance.CompressTaoBaoPhotoBySite(PDDSetting.UNION_MALL_ID, styleID, path1, path1, false);
                        }
                        else
                        {
                            string[] files = Directory.GetFiles(@"\\files.example\productphoto\" + styleID + @"\", @"*_1_2_1_0750_0352.jpg");
                            if (files.Length > 0)
                            {
                                path1 = files[0];

                            }
                            else
                            {
                                result = "";
                                return result;
                            }
                            result = DownLoadImage.Instance.CompressTaoBaoPhotoBySite(PDDSetting.UNION_MALL_ID, styleID, path1, path1, false);



                        }
                    }

                }


                //如果没有找到色对应的图，从online选择商品图组合
                if (String.IsNullOrEmpty(result))
                {
                    // Last resort for slot 1. The style's colours are ordered with onhandSort and
                    // tried one by one for type 1 or type 3, and the first colour giving an
                    // existing file ends the loop. Type 2 has no candidates in this loop.
                    List<UmSkun> inventories = UMProductBLL.Instance.GetStyleWSInvy(styleID, site, 3);
                    List<UmSkun> newInv = UMProductBLL.Instance.GetStyleColr(inventories);
                    newInv.Sort(new onhandSort());
                    foreach (UmSkun sku in newInv)
                    {

                        if (type == 1)
                        {
                            path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0750_0352.jpg", styleID, sku.ColorID, "0", "1");
                            if (File.Exists(path1))
                            {
                                result = DownLoadImage.Instance.CompressTaoBaoPhotoBySite(PDDSetting.UNION_MALL_ID, styleID, path1, path1, false);
                            }
                            else
                            {
                                path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0750_0352.jpg", styleID, sku.ColorID, "1", "1");
                                if (File.Exists(path1))
                                {
                                    result = DownLoadImage.Instance.CompressTaoBaoPhotoBySite(PDDSetting.UNION_MALL_ID, styleID, path1, path1, false);
                                }
                            }
                        }
                        else if (type == 3)
                        {
                            path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_1_{2}_{3}_0750_0352.jpg", styleID, sku.ColorID, "2", "1"); // 过年版水印图
                            if (File.Exists(path1))
                            {
                                result = DownLoadImage.Instance.CompressTaoBaoPhotoBySite(PDDSetting.UNION_MALL_ID, styleID, path1, path1, false);
                            }
                        }

                        // The compression call can return a string that names no existing file.
                        // Such a value is reset to empty so the loop moves on to the next colour.
                        if (!(File.Exists(result)))
                            result = "";


                        if (!string.IsNullOrEmpty(result))
                        {
                            break;
                        }
                    }
                }

            }
            else
            {

                // Carousel callers pass 2 to 6, so seqn becomes 1 to 5 here. The SKU picture call
                // passes 7, which becomes 6.
                seqn = seqn - 1;

                // With the XX watermark set, XX 1000×1000 images are searched from index 4 down to
                // 0. The result is then compressed in place. If it is empty afterwards, this
                // colour's suffix-3 images with index 0 and then index 1 are compressed into
                // same-named 0800_0800 files.
                bool isExistXXWaterMark = DownLoadImage.Instance.CheckXXWaterMark(site, styleID);
                if (isExistXXWaterMark)
                {
                    for (int i = 4; i >= 0; i--)
                    {
                        path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, "XX", i.ToString(), "1");
                        if (File.Exists(path1))
                        {
                            result = path1;
                            break;
                        }
                    }
                    result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, result, result, false);
                    if (String.IsNullOrEmpty(result))
                    {
                        path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "3");///3 白底图
                        if (File.Exists(path1))
                        {
                            string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "3");///3 白底图
                            result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                        }
                        else
                        {
                            path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "3");///3 白底图
                            if (File.Exists(path1))
                            {
                                string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "3");///3 白底图
                                result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                            }
                        }
                    }
                }

                // For KID-brand styles, slot 2 is folded into slot 1, which sends it through the
                // width-based resizing below.
                string style = Tools.Instance.CheckBrand(styleID);
                if (style.ToUpper() == "KID" && seqn == 2)
                    seqn = 1;


                // When nothing has been found yet, suffix 3 is tried with index 0 and then index
                // 1. If the last path tried does not exist, suffix 1 is tried with index 0 and
                // then index 1. Each file found is compressed into the matching 0800_0800 name.
                if (string.IsNullOrEmpty(result))
                {
                    path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "3");///3 白底图

                    if (File.Exists(path1))
                    {
                        string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "3");///3 白底图
                        result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                    }
                    else
                    {
                        path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "3");///3 白底图
                        if (File.Exists(path1))
                        {
                            string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "3");///3 白底图                            
                            result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                        }
                    }
                    if (!File.Exists(path1))
                    {
                        path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "1");///3 白底图
                        if (File.Exists(path1))
                        {
                            string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "1");///3 白底图
                            result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                        }
                        else
                        {
                            path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "1");///3 白底图
                            if (File.Exists(path1))
                            {
                                string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "1");///3 白底图                              
                                result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                            }
                        }
                    }


                    // 主图片如果设置过则采用第一张图片类型进行选取
                    bool gFirstPic = UMProductBLL.Instance.ChecktaobaoFirstpicplace(styleID);
                    // With the first-picture setting on and slot 1 still empty, the colour's
                    // _1_2_1 image is used. result is empty here, so File.Exists(result) is false
                    // and the target gets the plain 0800_0800 name rather than the _B2C one.
                    if (gFirstPic && string.IsNullOrEmpty(result) && seqn == 1)
                    {
                        path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, "1");///单品图优护待
                        if (File.Exists(path1))
                        {
                            string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, "1");///3 白底图
                            if (!File.Exists(result))
                                temp = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");///3 白底图
                            result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                        }

                    }
                }


                // Next comes the colour's single-product image at index seqn, compressed into a
                // _B2C target, and failing that the first _1_2_1 image of any colour, compressed
                // in place. When no file matches, an empty string is returned before the colour
                // fallback below.
                if (string.IsNullOrEmpty(result))
                {

                    path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);///单品图优护待
                    if (File.Exists(path1))
                    {
                        string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);///3 白底图
                        result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                    }
                    else
                    {
                        string[] files = Directory.GetFiles(@"\\files.example\productphoto\" + styleID + @"\", @"*_1_2_1_1000_1000.jpg");
                        if (files.Length > 0)
                        {
                            path1 = files[0];

                        }
                        else
                        {
                            result = "";
                            return result;
                        }
                        result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, path1, false);



                    }


                }


                if (string.IsNullOrEmpty(result))
                {
                    // Colour fallback for 1000×1000 sources, ordered by onhandSort. For each
                    // colour it tries suffix 1 with index 0, then index 1, then the _1_2_1 source,
                    // which is compressed into a _1_1_1 _B2C target.
                    List<UmSkun> inventories = UMProductBLL.Instance.GetStyleWSInvy(styleID, site, 3);
                    List<UmSkun> newInv = UMProductBLL.Instance.GetStyleColr(inventories);
                    newInv.Sort(new onhandSort());
                    foreach (UmSkun sku in newInv)
                    {
                        path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, sku.ColorID, "0", "1");///3 白底图
                        if (File.Exists(path1))
                        {
                            string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, sku.ColorID, "0", "1");///3 白底图
                            result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                        }
                        else
                        {
                            path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, sku.ColorID, "1", "1");///3 白底图
                            if (File.Exists(path1))
                            {
                                string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, sku.ColorID, "1", "1");///3 白底图                               
                                result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                            }
                            else
                            {
                                path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_1_{2}_{3}_1000_1000.jpg", styleID, sku.ColorID, "2", "1"); // 过年版水印图
                                if (File.Exists(path1))
                                {
                                    string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_1_{2}_{3}_0800_0800_B2C.jpg", styleID, sku.ColorID, "1", "1"); // 亲-商品主图
                                    result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                                }
                            }
                        }



                        // As in slot 1, a returned string that names no existing file is cleared
                        // so the next colour is tried.
                        if (!(File.Exists(result)))
                            result = "";


                        if (!string.IsNullOrEmpty(result))
                        {
                            break;
                        }





                    }
                }


                // Slot 1 is normalized against its pixel width: only 500, 800 or 1000 wide images
                // are regenerated at that square size. The image is closed once its width is read.
                if (seqn == 1)
                {

                    // If result is still empty, the same single-product and any-colour search runs
                    // again. Here an empty compression result also returns at once, because
                    // Image.FromFile below needs a real file.
                    if (string.IsNullOrEmpty(result))
                    {

                        path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);///单品图优护待
                        if (File.Exists(path1))
                        {
                            string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);///3 白底图
                            result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                        }
                        else
                        {
                            string[] files = Directory.GetFiles(@"\\files.example\productphoto\" + styleID + @"\", @"*_1_2_1_1000_1000.jpg");
                            if (files.Length > 0)
                            {
                                path1 = files[0];

                            }
                            else
                            {
                                result = "";
                                return result;
                            }
                            result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, path1, false);
                            if (result == "") return result;

                        }
                    }

                    Image image1 = Image.FromFile(result, false);
                    int imageWidth = image1.Width;
                    image1.Dispose();
                    string path = result;
                    // The regeneration gets styleID joined with colorID as its key, along with
                    // seqn, true and site. A width other than these three leaves result as the
                    // compressed file.
                    if (imageWidth == 500)
                    {
                        result = DownLoadImage.Instance.GenTaobaoPhoto(styleID + colorID, result, 500, 500, seqn, true, site);
                    }
                    if (imageWidth == 800)
                    {
                        result = DownLoadImage.Instance.GenTaobaoPhoto(styleID + colorID, result, 800, 800, seqn, true, site);
                    }
                    if (imageWidth == 1000)
                        result = DownLoadImage.Instance.GenTaobaoPhoto(styleID + colorID, result, 1000, 1000, seqn, true, site);

                    // 500 * 1024 is 512,000 bytes. A file at or above that size gets one more
                    // compression call on its own path, and the path returned stays unchanged.
                    file = new FileInfo(result);

                    if (file.Length >= 500 * 1024)
                    {
                        // 产生缩略图
                        DownLoadImage.Instance.CompressTaobaoPhoto(result);
                    }
                }
                else
                {


                    // Slot 6 comes only from seqn 7, the SKU picture call. It is mapped to 1, so
                    // it ends at the final 500×500 lookup with index 1.
                    if (seqn == 6) seqn = 1;
                    // Slot 2, from carousel seqn 3, tries suffix 1 with index 1, then with index
                    // 0, then the colour's _1_2_2 image. Any existing file overwrites a result
                    // found earlier.
                    if (seqn == 2)
                    {
                        path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "1");///3 白底图
                        if (File.Exists(path1))
                        {
                            string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "1", "1");///3 白底图                            
                            result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                        }
                        else
                        {
                            path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "1");///3 白底图
                            if (File.Exists(path1))
                            {
                                string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800.jpg", styleID, colorID, "0", "1");///3 白底图
                                result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                            }
                            else
                            {
                                path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, "2");///单品图优护待
                                if (File.Exists(path1))
                                {
                                    string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "2");///单品图优护待
                                    result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                                }
                            }
                        }

                    }
                    else if (style.ToUpper() != "KID")
                    {
                        // For non-KID styles, slot 5 uses the colour's _1_2_1 source, compressed
                        // into a 0800_0800 name. If that source is missing, the earlier result
                        // stands.
                        if (seqn == 5)
                        {
                            path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_1_1000_1000.jpg", styleID, colorID);///单品图优护待
                            if (File.Exists(path1))
                            {
                                string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");///单品图优护待
                                result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                            }
                        }
                        else if (seqn == 3 || seqn == 4)
                        {
                            // Slots 3 and 4 take the file at index seqn-1 from this colour's
                            // _1_2_?_1000_1000 matches, so slot 3 needs at least three matches and
                            // takes the third. With too few matches the method returns an empty
                            // string, discarding any earlier result.
                            string[] files2 = Directory.GetFiles(@"\\files.example\productphoto\" + styleID + @"\", @"" + colorID + @"_1_2_?_1000_1000.jpg");
                            if (files2.Length > seqn - 1)
                            {
                                result = files2[seqn - 1];
                                file = new FileInfo(result);
                                // A file over 500,000 bytes is compressed into the matching
                                // 0800_0800 name. If that call returns empty, result is still set
                                // to the 0800_0800 name.
                                if (file.Length > 500000)
                                {
                                    string strFile = result.Replace(@"1000_1000", @"0800_0800");
                                    string oldresult = strFile;
                                    result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, result, strFile, false);
                                    if (result == "") result = oldresult;
                                }

                                if (result != "")
                                {
                                    file = new FileInfo(result);
                                    // If the file is still over 500,000 bytes, it is
                                    // re-thumbnailed from result at 800×800 into a GUID-named temp
                                    // file. The quality drops by 5 each pass (95, 90, 85 and so
                                    // on) until the temp file is under 500,000 bytes, and the temp
                                    // file is then copied over result and deleted.
                                    if (file.Length > 500000)
                                    {
                                        string tFileName = Guid.NewGuid().ToString();
                                        string fileTempPath = @"\\files.example\e-shop\photostemp\" + tFileName + ".jpg";
                                        int qlevel = 100;
                                        while (file.Length >= 500000)
                                        {
                                            qlevel -= 5;
                                            ImageChange imgchange = new ImageChange();
                                            imgchange.Thumbnail(result, fileTempPath, 800 / 1, 800 / 1, qlevel, ImageChange.ImgThumbnailType.FIXLEFT);
                                            file = new FileInfo(fileTempPath);
                                        }
                                        File.Copy(fileTempPath, result, true);
                                        File.Delete(fileTempPath);
                                    }
                                }


                            }
                            else
                            {
                                result = "";
                                return result;
                            }



                        }
                        else
                        {

                            // The remaining non-KID slot, 1 coming from seqn 6, uses the colour's
                            // 500×500 image at index seqn, compressed onto the same name. When
                            // that file is missing, the earlier result stands.
                            path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_0500_0500.jpg", styleID, colorID, seqn);///单品图优护待
                            if (File.Exists(path1))
                            {
                                string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_0500_0500.jpg", styleID, colorID, seqn);///单品图优护待
                                result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                            }

                        }

                    }
                    else
                    {
                        // KID styles skip the slot-specific rules. Slots 3 to 5, and slot 1 coming
                        // from seqn 7, use the 500×500 image at index seqn.
                        path1 = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_0500_0500.jpg", styleID, colorID, seqn);///单品图优护待
                        if (File.Exists(path1))
                        {
                            string temp = string.Format(@"\\files.example\productphoto\{0}\{1}_1_2_{2}_0500_0500.jpg", styleID, colorID, seqn);///单品图优护待
                            result = DownLoadImage.Instance.CompressTaoBaoPhoto(styleID, path1, temp, false);
                        }
                    }

                }

            }


            return result;
        }

        /// <summary>
        /// Lays the item out as a label-and-value table and a SKU table, then saves both as
        /// styleid.xlsx. Type 2 chooses the colour-and-size subfolder, and any other value the main
        /// folder. An existing file of that name is deleted first.
        /// </summary>
        public void ConvertItemToExcel(PDDItem item, int type)
        {
            string styleid = item.styleid;
            string fileName = styleid + ".xlsx";
            string directory = @"D:\PDDProduct\";
            if (type == 2)
                directory = @"D:\PDDProduct\补色补码\";
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            string filePath = directory + fileName;

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }


            DataTable dt = new DataTable();
            // The column count is the longest of the carousel, colour, detail photo and size
            // lists, plus one label column. Main photos are not counted, but the five carousel
            // entries from both callers already give six columns, room for three main photos. For
            // example, 8 detail photos and 4 colours give 9 columns, F0 to F8.
            int columnCount = item.carouselPhotos.Length;
            if (columnCount < item.colors.Length)
            {
                columnCount = item.colors.Length;
            }
            if (columnCount < item.descripotionPhotos.Length)
            {
                columnCount = item.descripotionPhotos.Length;
            }
            if (columnCount < item.sizes.Length)
            {
                columnCount = item.sizes.Length;
            }
            for (int i = 0; i < columnCount + 1; i++)
                dt.Columns.Add("F" + i);

            // Row order and label text matter. ExportExcel finds the main photo and carousel rows
            // by exact label and sets the height of the row after each of them.
            DataRow row = dt.NewRow();
            row[0] = "商品分类";
            row[1] = "";
            dt.Rows.Add(row);
            row = dt.NewRow();
            row[0] = "商品标题";
            row[1] = item.title;
            dt.Rows.Add(row);
            row = dt.NewRow();
            row[0] = "商品市场价";
            row[1] = item.marketPrice;
            dt.Rows.Add(row);
            row = dt.NewRow();
            row[0] = "商品描述";
            row[1] = item.description;
            dt.Rows.Add(row);
            row = dt.NewRow();
            row[0] = "商品主图";
            for (int i = 0; i < item.mainPhoto.Length; i++)
            {
                row[i + 1] = item.mainPhoto[i].ToString();
            }
            dt.Rows.Add(row);

            // Each path row repeats the values of the row above it. Its label does not match
            // ExportExcel's picture labels exactly, so the paths are written as text while the row
            // above becomes embedded pictures.
            row = dt.NewRow();
            row[0] = "商品主图路径";
            for (int i = 0; i < item.mainPhoto.Length; i++)
            {
                row[i + 1] = item.mainPhoto[i].ToString();
            }
            dt.Rows.Add(row);

            row = dt.NewRow();
            row[0] = "轮播图片";
            for (int i = 0; i < item.carouselPhotos.Length; i++)
            {
                row[i + 1] = item.carouselPhotos[i].ToString();
            }
            dt.Rows.Add(row);

            row = dt.NewRow();
            row[0] = "轮播图片路径";
            for (int i = 0; i < item.carouselPhotos.Length; i++)
            {
                row[i + 1] = item.carouselPhotos[i].ToString();
            }
            dt.Rows.Add(row);

            row = dt.NewRow();
            // Detail photos, including the local size chart JPEG, are written as text only,
            // because ExportExcel embeds pictures only for the main photo and carousel rows.
            row[0] = "商品详情图";
            for (int i = 0; i < item.descripotionPhotos.Length; i++)
            {
                row[i + 1] = item.descripotionPhotos[i].ToString();
            }
            dt.Rows.Add(row);
            row = dt.NewRow();
            row[0] = "色号";
            for (int i = 0; i < item.colors.Length; i++)
            {
                row[i + 1] = item.colors[i].ToString();
            }
            dt.Rows.Add(row);
            row = dt.NewRow();
            row[0] = "尺码";
            for (int i = 0; i < item.sizes.Length; i++)
            {
                row[i + 1] = item.sizes[i].ToString();
            }
            dt.Rows.Add(row);
            row = dt.NewRow();
            row[0] = "商家编码";
            row[1] = item.styleid;
            dt.Rows.Add(row);
            row = dt.NewRow();
            row[0] = "总库存";
            row[1] = item.totalInvy;
            dt.Rows.Add(row);
            row = dt.NewRow();
            row[0] = "团购人数";
            row[1] = item.packNum;
            dt.Rows.Add(row);
            row = dt.NewRow();
            row[0] = "单次限量";
            row[1] = item.packCount;
            dt.Rows.Add(row);
            row = dt.NewRow();
            row[0] = "限购次数";
            row[1] = item.pakcLimited;
            dt.Rows.Add(row);

            // Column order must stay as it is: ExportExcel widens index 6 for the SKU picture path
            // and formats column A as text for the SKU codes.
            DataTable skuDt = new DataTable();
            skuDt.Columns.Add("skun");
            skuDt.Columns.Add("色号");
            skuDt.Columns.Add("尺码");
            skuDt.Columns.Add("库存");
            skuDt.Columns.Add("单买价");
            skuDt.Columns.Add("团购价");
            skuDt.Columns.Add("sku图片");
            for (int i = 0; i < item.skus.Length; i++)
            {
                DataRow skur = skuDt.NewRow();
                skur[0] = item.skus[i].skun;
                skur[1] = item.skus[i].colorName;
                skur[2] = item.skus[i].SizeName;
                skur[3] = item.skus[i].invy;
                skur[4] = item.skus[i].singlePrice;
                skur[5] = item.skus[i].packPrice;
                skur[6] = item.skus[i].skuPic;
                // After each SKU row is added, GetSku is called with the mall ID and that SKU
                // code.
                skuDt.Rows.Add(skur);

                //PDD获取售价产品属性
                UMProductBLL.Instance.GetSku(PDDSetting.UNION_MALL_ID, item.skus[i].skun, "", "0");
            }
            // dt always has 16 rows here, so ExportExcel does not hit its early return for an
            // empty table.
            ExportExcel(dt, skuDt, filePath);

        }

        /// <summary>
        /// 生成商品主图
        /// </summary>
        /// <param name="styleid"></param>
        public void genPDDMainPhoto(string styleid)
        {
            Tools tools = new Tools();
            string defaultcolor = string.Empty;
            // defaultcolor starts empty, so the UpdateImage setting is always read first, and the
            // style's default colour is used only when the setting is empty.
            if (string.IsNullOrEmpty(defaultcolor))
                defaultcolor = UMProductBLL.Instance.GetStyleSetting(PDDSetting.UNION_MALL_ID, styleid, "UpdateImage"); //默认色
            if (string.IsNullOrEmpty(defaultcolor))
                defaultcolor = UMProductBLL.Instance.GetStyleDefaultColr(styleid);  //默认色
            int gender = 0;
            if (!Tools.Instance.CheckStyleGender(styleid.Substring(0, 11)))
                gender = 1;
            else
                gender = 0;

            // Every source matching one pattern writes the same target, so when '?' matches
            // several files, the last one returned wins. The A7? sources become suffix-1 images.
            string[] files = Directory.GetFiles(@"\\files.example\photosource\" + styleid, "phcolr" + defaultcolor + "A7?.jpg");
            foreach (string source in files)
            {
                string targetName = defaultcolor + "_2_" + gender.ToString() + "_1_0750_0352.jpg";
                string targetPath = @"\\files.example\productphoto\" + styleid + @"\" + targetName;
                tools.Edit(source, targetPath, 750, 352, false, true, true);
            }

            // The C7? sources become suffix-3 images, which GetPhotoPath tries for type 2 and
            // ahead of suffix 1 in several fallbacks.
            files = Directory.GetFiles(@"\\files.example\photosource\" + styleid, "phcolr" + defaultcolor + "C7?.jpg");
            foreach (string source in files)
            {
                string targetName = defaultcolor + "_2_" + gender.ToString() + "_3_0750_0352.jpg";
                string targetPath = @"\\files.example\productphoto\" + styleid + @"\" + targetName;
                tools.Edit(source, targetPath, 750, 352, false, true, true);
            }

            // The single 17 source becomes the colour's _1_2_1 750×352 image, which GetPhotoPath's
            // type 3 path and its any-colour search look for.
            files = Directory.GetFiles(@"\\files.example\photosource\" + styleid, "phcolr" + defaultcolor + "17.jpg");
            foreach (string source in files)
            {
                string targetName = defaultcolor + "_1_2_1_0750_0352.jpg";
                string targetPath = @"\\files.example\productphoto\" + styleid + @"\" + targetName;
                tools.Edit(source, targetPath, 750, 352, false, true, true);
            }
        }

        /// <summary>
        /// Writes dt to the first worksheet and skuDt to a second worksheet added after it, embeds
        /// pictures for the main photo and carousel rows, and saves a copy to savePath.
        /// </summary>
        protected void ExportExcel(DataTable dt, DataTable skuDt, string savePath)
        {
            // An empty dt returns before Excel is started. skuDt may be empty, which gives a SKU
            // sheet with headers only.
            if (dt == null || dt.Rows.Count == 0)
                return;
            // A new Excel instance is started for each export. The finally block quits it even
            // when writing throws.
            Microsoft.Office.Interop.Excel.Application xlApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
            if (xlApp == null)
            {
                return;
            }
            try
            {
            System.Globalization.CultureInfo currentCi = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The thread culture is switched to en-US before any workbook call, and everything
            // below runs under it.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            Microsoft.Office.Interop.Excel.Workbooks workbooks = xlApp.Workbooks;
            Microsoft.Office.Interop.Excel.Workbook workbook = workbooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);
            Microsoft.Office.Interop.Excel.Worksheet worksheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Worksheets[1];

            //写入标题
            for (int i = 0; i < dt.Columns.Count; i++)
            {

                (worksheet).Cells[1, i + 1] = dt.Columns[i].ColumnName;

                // Row 1 holds the F0, F1 and further column names, shaded with colour index 15.
                // Data rows therefore start at sheet row 2.
                Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, i + 1];
                range.Interior.ColorIndex = 15;

            }

            // Column B of every data row is set to text format before values are written, so
            // titles, prices and codes are stored as typed.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Microsoft.Office.Interop.Excel.Range range2 = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[i + 2, 2];
                range2.NumberFormat = "@";
                range2.NumberFormatLocal = "@"; //设置单元格格式为text 
            }

            // These positions are filled while rows are written and used afterwards to place
            // pictures.
            int picrow = 0;
            int piccol = 0;
            List<String> mainPicName = new List<string>();
            int carouselRow = 0;
            int carouselcol = 0;
            List<String> carouselPhotos = new List<string>();

            long totalCount = dt.Rows.Count;
            long rowRead = 0;
            float percent = 0;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // On an exact label match, the loop records the row and the first value column
                    // (j+2 when the label is in column 1) and writes the label. It collects the
                    // row's non-empty values other than the label and breaks, so those values are
                    // not written as text as well.
                    if (dt.Rows[i][j].ToString() == "商品主图")
                    {
                        picrow = i + 2;
                        piccol = j + 2;
                        try
                        {
                            (worksheet).Cells[i + 2, j + 1] = dt.Rows[i][j].ToString();
                        }
                        catch
                        {
                            (worksheet).Cells[i + 2, j + 1] = (dt.Rows[i][j].ToString().Replace("=", ""));
                        }

                        foreach (Object obj in dt.Rows[i].ItemArray)
                        {
                            if (obj.ToString() != "商品主图" && obj.ToString() != "")
                            {
                                mainPicName.Add(obj.ToString());
                            }
                        }

                        break;
                    }

                    // The carousel row is handled the same way. Its empty slots are dropped here,
                    // so its pictures shift left over any missing ones.
                    if (dt.Rows[i][j].ToString() == "轮播图片")
                    {
                        carouselRow = i + 2;
                        carouselcol = j + 2;
                        try
                        {
                            (worksheet).Cells[i + 2, j + 1] = dt.Rows[i][j].ToString();
                        }
                        catch
                        {
                            (worksheet).Cells[i + 2, j + 1] = (dt.Rows[i][j].ToString().Replace("=", ""));
                        }


                        foreach (Object obj in dt.Rows[i].ItemArray)
                        {
                            if (obj.ToString() != "轮播图片" && obj.ToString() != "")
                            {
                                carouselPhotos.Add(obj.ToString());
                            }
                        }
                        break;
                    }



                    // A value that Excel rejects is written again with every '=' removed, because
                    // a leading '=' makes Excel read the text as a formula.
                    try
                    {
                        (worksheet).Cells[i + 2, j + 1] = dt.Rows[i][j].ToString();
                    }
                    catch
                    {
                        (worksheet).Cells[i + 2, j + 1] = (dt.Rows[i][j].ToString().Replace("=", ""));
                    }
                }
                rowRead++;
                percent = (((float)(100 * rowRead)) / (float)totalCount);
            }
            var range3 = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[picrow, piccol];

            float left = 0;
            float t = 0;
            int k = 0;

            // Main pictures go into consecutive cells to the right of the label. Each cell is set
            // to width 25 and height 70, and each picture is 150×70 at the cell's top-left.
            // AddPicture gets the path string, so each entry must name a file that can be read.
            foreach (String picname in mainPicName)
            {
                range3 = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[picrow, piccol + k];
                range3.ColumnWidth = 25;
                range3.RowHeight = 70;
                left = (float)Convert.ToDecimal(range3.Left);
                t = (float)Convert.ToDecimal(range3.Top);
                (worksheet).Shapes.AddPicture(picname, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoCTrue, left, t, 150, 70);
                k++;
            }


            // The row below the main photos, its path row, gets height 50.
            var range4 = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[picrow + 1, piccol];
            range4.RowHeight = 50;
            int j1 = 0;
            // Carousel pictures are 100×100 in cells 100 high, placed from the first value column
            // to the right.
            foreach (String picname in carouselPhotos)
            {
                range3 = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[carouselRow, carouselcol + j1];
                range3.ColumnWidth = 25;
                range3.RowHeight = 100;
                left = (float)Convert.ToDecimal(range3.Left);
                t = (float)Convert.ToDecimal(range3.Top);
                (worksheet).Shapes.AddPicture(picname, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoCTrue, left, t, 100, 100);

                j1++;
            }
            int l = dt.Columns.Count;
            // Widths set through row-2 cells apply to the whole columns, so every column of the
            // main sheet ends at width 25.
            for (int k1 = 0; k1 < l; k1++)
            {
                range3 = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[2, k1 + 1];
                range3.ColumnWidth = 25;
            }
            var range5 = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[carouselRow + 1, carouselcol];
            range5.RowHeight = 50;
            Object Nothing = System.Reflection.Missing.Value;

            // Missing.Value fills the optional arguments. The SKU sheet is inserted after the
            // first sheet.
            Microsoft.Office.Interop.Excel.Worksheet skuWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Worksheets.Add(Nothing, worksheet, Nothing, Nothing);


            //输出SKU列表
            totalCount = skuDt.Rows.Count;
            rowRead = 0;
            percent = 0;

            for (int i = 0; i < skuDt.Columns.Count; i++)
            {

                (skuWorkSheet).Cells[1, i + 1] = skuDt.Columns[i].ColumnName;
                Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)skuWorkSheet.Cells[1, i + 1];
                range.Interior.ColorIndex = 15;
                range.NumberFormat = "@";
                range.NumberFormatLocal = "@"; //设置单元格格式为text 
                range.ColumnWidth = 20;
                // Index 6 is the SKU picture column, widened to 70 so the path fits.
                if (i == 6)
                {
                    range.ColumnWidth = 70;
                }
            }
            for (int i = 0; i < skuDt.Rows.Count; i++)
            {
                // Column A holds the SKU codes. Text format keeps them as typed, for example a
                // code starting with 0 keeps its leading zero.
                Microsoft.Office.Interop.Excel.Range range2 = (Microsoft.Office.Interop.Excel.Range)skuWorkSheet.Cells[i + 2, 1];
                range2.NumberFormat = "@";
                range2.NumberFormatLocal = "@"; //设置单元格格式为text 
            }
            // The same '=' retry as on the main sheet applies to each SKU cell.
            for (int i = 0; i < skuDt.Rows.Count; i++)
            {

                for (int j = 0; j < skuDt.Columns.Count; j++)
                {

                    try
                    {

                        (skuWorkSheet).Cells[i + 2, j + 1] = skuDt.Rows[i][j].ToString();
                    }
                    catch
                    {

                        (skuWorkSheet).Cells[i + 2, j + 1] = (skuDt.Rows[i][j].ToString().Replace("=", ""));
                    }
                }

                rowRead++;
                percent = (((float)(100 * rowRead)) / (float)totalCount);
            }
            // Selecting the first sheet makes it the active sheet in the saved copy.
            worksheet.Select(Type.Missing);

            // SaveCopyAs writes the file; the workbook is then closed and Excel is quit.
            workbook.SaveCopyAs(savePath);
            workbook.Close(false, Type.Missing, Type.Missing);
            return;
            }
            finally
            {
                // DisplayAlerts is turned off before Quit so that no prompt holds up the shutdown.
                // Quit runs whether or not the save succeeded.
                xlApp.DisplayAlerts = false;
                xlApp.Quit();
            }
        }

    }
}
