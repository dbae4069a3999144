/*
 * Pushes products, SKUs, images, stock, prices and descriptions from the local mall database to
 * the LEFENG marketplace API, and records the IDs the platform returns. Public ISyncProduct entry
 * points route into private workers, and members with no platform counterpart throw
 * NotImplementedException. Uploading a style calls GenSalesProperty repeatedly with one shared
 * ListSkuPam list: the first SKU string it returns goes into lefeng.item.product.add, and each
 * later call yields the next unsent SKU for lefeng.item.sku.add until it returns empty. Afterwards
 * the platform SKU list is read back to upload colour images and store SKU ID pairs, and the
 * product is then put on sale. Failures are logged with level F and mailed to recipients taken
 * from Tools.Instance.GetEmailRole.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using Tiger.Common;
using System.Drawing;
using System.IO;
using System.Text;
using Tiger.EShop.Entity;
using UnionMallBll;
using UnionMallEntity;
using System.Text.RegularExpressions;
using LeFeng.POP.OpenAPI.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using Tiger.EShop.BusinessLogic;
using ImageEit;



namespace UnionMallSync.LEFENG
{
    /// <summary>
    /// Every API call goes through LEFENGApi.Instance.ClientPOST with a method name and a string
    /// dictionary, and every reply is handled as JSON text. Success is recognised either by a code
    /// of 0 or by the success message appearing in the body. Throughout the class, a style code is
    /// the first 11 characters of a SKU code, and the next two characters are read as the colour.
    /// </summary>
    public class LEFENGProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// The word ALL, in any case and with surrounding spaces, becomes an empty product ID,
        /// which makes DownSku list SKUs without a p_id filter. Any other value is passed on as the
        /// platform product ID.
        /// </summary>
        public void DownloadSku(string type)
        {
            if (type.Trim().ToUpper() == "ALL")
                DownSku("");
            else
                DownSku(type);
        }

        /// <summary>
        /// This overload and the other members below that throw have no worker in this class, so
        /// callers get NotImplementedException.
        /// </summary>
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

        /// <summary>
        /// The style is passed straight to Updateprices, which uses only its first 11 characters,
        /// so a full SKU code updates the prices of its whole style.
        /// </summary>
        public void UpdatePrice(string styleID)
        {
            Updateprices(styleID);
        }


        public void UpdateOnhand()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A trimmed length of 15 is taken as a single SKU code, and only that SKU is updated. Any
        /// other length is treated as a style, and its first 11 characters select all of its SKUs.
        /// A value shorter than 11 characters makes the Substring call in either worker throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            if (styleID.Trim().Length == 15)
                UpdateSKUinvy(styleID);
            else
                UpdateStyleinvy(styleID);
        }

        public void UpdateDesc()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// ALL, in any case and trimmed, rebuilds the description of every style that GetStyleArr
        /// returns for this mall. Any other value updates only that one style.
        /// </summary>
        public void UpdateDesc(string styleID)
        {
            if (styleID.ToUpper().Trim() == "ALL")
            {
                List<string> ArrstyleID = new List<string>();
                ArrstyleID = UMProductBLL.Instance.GetStyleArr(LEFENGSetting.UNION_MALL_ID);
                // An empty style list sends nothing and logs nothing.
                if (ArrstyleID.Count > 0)
                {
                    Log("一共更新队列:" + ArrstyleID.Count.ToString());
                    for (int i = 0; i < ArrstyleID.Count; i++)
                    {
                        // Styles whose code contains Q or D, in either case, are skipped and no
                        // update is sent for them. The counter still advances past them, so logged
                        // positions skip the numbers of skipped styles.
                        if ((ArrstyleID[i].ToUpper().Contains("Q")) ||
                            (ArrstyleID[i].ToUpper().Contains("D"))
                            )
                        { }
                        else
                        {
                            // i is zero-based, so the first style updated at position 0 logs as 0.
                            Log("更新第" + i.ToString());
                            UpdateDescProduct(ArrstyleID[i]);
                        }
                    }
                }
            }
            else
                UpdateDescProduct(styleID);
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
        /// All of the work is done in UploadNewProduct, which logs, mails and returns without
        /// throwing when required data is missing.
        /// </summary>
        public void UploadProduct(string styleID)
        {

            UploadNewProduct(styleID);
        }

        public void DownloadSku()
        {
            throw new NotImplementedException();
        }


        public void UpdateCategory(string styleID)
        {
            throw new NotImplementedException();
        }


        public void UpdateProperties(string styleID)
        {
            throw new NotImplementedException();
        }


        public string GetImgUrl(string filename, string name)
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

        /// <summary>
        /// Builds the same description HTML that UploadNewProduct sends, with the colour taken from
        /// UMProduct_getDFcolor. UpdateDescProduct takes its colour from GetStyleDefaultColr
        /// instead, so the two paths can render different colours.
        /// </summary>
        public string GetHtml(string styleID)
        {
            string colorID = UMProductBLL.Instance.UMProduct_getDFcolor(styleID);
            string desc = UMProductBLL.Instance.GetStyleDesc(styleID);
            string html = UMProductBLL.GetHtmlDesc(LEFENGSetting.UNION_MALL_ID, styleID, colorID, desc);
            return html;
        }

        /// <summary>
        /// Every early return happens before the single product.add request, so a missing category,
        /// stock, SKU mapping or name leaves nothing created on the platform. Once that request
        /// succeeds, the remaining SKUs, the images and the on-sale call follow in that order.
        /// </summary>
        private void UploadNewProduct(string styleID)
        {
            LEFENG lefeng = new LEFENG();
            string picurl = string.Empty;
            string colorID = UMProductBLL.Instance.UMProduct_getDFcolor(styleID);
            string desc = UMProductBLL.Instance.GetStyleDesc(styleID);
            string deffaultColor = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            string html = UMProductBLL.GetHtmlDesc(LEFENGSetting.UNION_MALL_ID, styleID, colorID, desc);
            bool exists = false;


            lefeng.description = html;
            lefeng.type = 0;

            string DirectoryID = UMCategoryBLL.Instance.GetItemDefaultCategory(LEFENGSetting.UNION_MALL_ID, styleID);
            // The default category must parse as an integer. An empty or non-numeric value stops
            // the upload with a log entry and a mail.
            if (!int.TryParse(DirectoryID, out lefeng.p_directory_id))
            {
                Log(styleID + "没有选择" + LEFENGSetting.UNION_MALL_NAME + "Category", "F");
                SendMail("乐峰 更新商品" + styleID + "时出错：", styleID + "没有选择" + LEFENGSetting.UNION_MALL_NAME + "Category");
                return;
            }

            string encatids = UMCategoryBLL.Instance.GetItemCustomerCategory(LEFENGSetting.UNION_MALL_ID, styleID);
            // Shop category IDs are joined without separators, so 12,34 is sent as 1234.
            lefeng.param_shop_directory = encatids.Replace(",", "");
 

            string brand = UMProductBLL.Instance.UMProduct_getDFbrand(styleID);
            // The brand codes BLS, KID and LAD map to fixed platform brand IDs. Every other code,
            // including an empty one, falls back to the last ID.
            if (brand == "BLS") brand = "4708223";
            else if (brand == "KID") brand = "4708225";
            else if (brand == "LAD") brand = "4709221";
            else brand = "4708221";

            lefeng.p_brand_id = Convert.ToInt32(brand);
                     

            List<KeyValuePair<string, string>> ColorImages = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> sizenames = new List<KeyValuePair<string, string>>();
            string materialName = string.Empty;
            string materialvalue = string.Empty;


            //Find Product Properties
            DataTable dt_property = UMPropertyBLL.Instance.GetALIEXPRESSProductProps(styleID, LEFENGSetting.UNION_MALL_ID);
            // GenProperty turns the property rows into the product_spec string. The string is
            // empty when no row has a display name.
            lefeng.product_spec = GenProperty(dt_property);

            string productID = styleID;
            DataSet dsInvy = new DataSet();
            // The dataset is read below as four tables: colour rows, size rows, inventory rows and
            // the selectable platform colour and size options, in that order.
            dsInvy = UMPropertyBLL.Instance.GetLeFengProductProps(styleID);
            // The upload stops here when the dataset has fewer than three tables or no size rows.
            if (dsInvy.Tables.Count < 3 || dsInvy.Tables[1].Rows.Count < 1)
            {
                Log(styleID + "没有" + LEFENGSetting.UNION_MALL_NAME + "库存", "F");
                SendMail("乐峰 更新商品" + styleID + "时出错：", styleID + "没有" + LEFENGSetting.UNION_MALL_NAME + "库存");
                return;
            }
            DataTable _colrdt = dsInvy.Tables[0];
            DataTable _sizedt = dsInvy.Tables[1];
            DataTable _invydt = dsInvy.Tables[2];
            DataTable _selectColr = dsInvy.Tables[3];
            // The same colorIDs and ListSkuPam instances must be passed on every later call.
            // ListSkuPam is what makes each call return a SKU that has not been sent before.
            List<KeyValuePair<string, string>> colorIDs = new List<KeyValuePair<string, string>>();
            List<string> ListSkuPam = new List<string>();

            // This first call returns one SKU string, which becomes the sku_value of the product
            // itself. An empty result means no inventory row produced an entry.
            string skuvalue = GenSalesProperty(_colrdt, _sizedt, _invydt, _selectColr, ref colorIDs, ref ListSkuPam);
            if (skuvalue == "")
            {
                Log(styleID + "没有选择" + LEFENGSetting.UNION_MALL_NAME + "选择颜色尺码属性", "F");
                SendMail("乐峰 更新商品" + styleID + "时出错：", styleID + "后台没有选择" + LEFENGSetting.UNION_MALL_NAME + "颜色尺码属性");
                return;
            }
            lefeng.sku_value = skuvalue;           
     


            // An empty title stops the upload, and the mail asks for the product name to be filled
            // in.
            lefeng.name = UMProductBLL.Instance.GetStyleTitleSpecial(LEFENGSetting.UNION_MALL_ID, styleID, 0, 0);
            if (string.IsNullOrEmpty(lefeng.name))
            {
                Log(styleID + "没有选择" + LEFENGSetting.UNION_MALL_NAME + "Name", "F");
                SendMail("乐峰 更新商品" + styleID + "时出错：", styleID + "EO没有填写" + LEFENGSetting.UNION_MALL_NAME + "英文商品名称");
                return;
            }
          
          
            // The entity fields hold prices rounded to whole units by Convert.ToInt32. For example,
            // 199.5 becomes 200 by banker's rounding to even.
            decimal marketPrice = Convert.ToDecimal(UMProductBLL.Instance.GetstyleOriPrice(LEFENGSetting.UNION_MALL_ID, styleID));
            decimal lefengPrice = Convert.ToDecimal(UMProductBLL.Instance.GetstylePrice(LEFENGSetting.UNION_MALL_ID, styleID));
            lefeng.market_price = Convert.ToInt32(marketPrice);
            lefeng.lefeng_price = Convert.ToInt32(lefengPrice);
            // low_limit is fixed at 2 for every new product.
            lefeng.low_limit = 2;
                     
            Dictionary<string, string> dicParameters = new Dictionary<string, string>();
           

            // The keys must match the parameter names of lefeng.item.product.add. Entity fields
            // are copied by name, except that both prices are sent from the decimal values rather
            // than from the rounded integers held in lefeng.
            dicParameters.Add("p_directory_id", lefeng.p_directory_id.ToString());
            dicParameters.Add("param_shop_directory", lefeng.param_shop_directory);
            dicParameters.Add("p_shop_product_id", productID);
            dicParameters.Add("name", lefeng.name);
            dicParameters.Add("p_brand_id", lefeng.p_brand_id.ToString());
            dicParameters.Add("type", lefeng.type.ToString());
            dicParameters.Add("product_type", lefeng.product_type.ToString());
            dicParameters.Add("production_place", lefeng.production_place);
            dicParameters.Add("description", lefeng.description);
            // The price is sent in cents: 199.50 is sent as "19950".
            dicParameters.Add("lefeng_price", (lefengPrice * 100).ToString("0"));
            dicParameters.Add("market_price", (marketPrice * 100).ToString("0"));
            dicParameters.Add("low_limit", lefeng.low_limit.ToString());
            dicParameters.Add("sku_value", lefeng.sku_value);
            dicParameters.Add("product_spec", lefeng.product_spec);

            string bb = LEFENGApi.Instance.ClientPOST("lefeng.item.product.add", dicParameters);

            // Success is detected by text search. It therefore depends on the reply spelling the
            // msg pair with exactly one space after the colon.
            if (bb.Contains("\"msg\": \"成功\""))
            {
                //上款成功
                JObject jcommon = (JObject)JObject.Parse(bb)["product_vo_response"];
                jcommon = (JObject)jcommon["product_vo"];
                string product_id = Tools.Instance.Analysis(jcommon["id"].ToString());
               
                // ListSkuPam already holds the SKU sent with the product, so this loop starts from
                // the second SKU. It ends when GenSalesProperty finds no unsent inventory row. A
                // failed Skuadd is mailed but does not stop the loop.
                skuvalue = GenSalesProperty(_colrdt, _sizedt, _invydt, _selectColr, ref colorIDs, ref ListSkuPam);
                while (skuvalue != "")
                {
                    Skuadd(product_id, skuvalue);
                    skuvalue = GenSalesProperty(_colrdt, _sizedt, _invydt, _selectColr, ref colorIDs, ref ListSkuPam);
                }
                // Images go up only after all SKUs exist, because GetImageSku reads the platform
                // SKU list to get the sku_id that each image is attached to. Putting the product
                // on sale comes last.
                GetImageSku(product_id);
                upsale(product_id);
            }
            else
            {
                // Failure replies carry their text under code_msg_response.msg, which is mailed as
                // the failure message.
                JObject jMallFail = JObject.Parse(bb);
                jMallFail = (JObject)jMallFail["code_msg_response"];
                string msg = Tools.Instance.Analysis(jMallFail["msg"].ToString());
                Log(styleID + "没有选择" + LEFENGSetting.UNION_MALL_NAME + "Name", "F");
                SendMail("乐峰 上款" + styleID + "失败：", msg);
                return;
            }
        }

        /// <summary>
        /// Calls lefeng.item.product.up with the platform product ID to put the product on sale. No
        /// result is returned to the caller.
        /// </summary>
        private void upsale(string product_id)
        {
            Dictionary<string, string> UpdateParameters = new Dictionary<string, string>();
            UpdateParameters.Add("p_id", product_id);

            string jsonStr1 = LEFENGApi.Instance.ClientPOST("lefeng.item.product.up", UpdateParameters);

            JObject jNumImage = (JObject)JObject.Parse(jsonStr1)["common_response"];

            if (jsonStr1.Contains("\"msg\": \"成功\","))
            {

            }
        }

        /// <summary>
        /// Adds one SKU, given as a single entry built by GenSalesProperty, to a product that
        /// already exists on the platform. Success is recognised by the message key in the body.
        /// Any other body is logged with level F and mailed in full.
        /// </summary>
        private void Skuadd(string product_id, string skuValue)
        {
            Dictionary<string, string> Skuparam = new Dictionary<string, string>();
            Skuparam.Add("product_id", product_id);
            Skuparam.Add("sku_value", skuValue);
            string jsonStr = LEFENGApi.Instance.ClientPOST("lefeng.item.sku.add", Skuparam);

            JObject jcommon = (JObject)JObject.Parse(jsonStr)["sku_vo_response"];

            if (jsonStr.Contains("\"message\": \"成功\""))
            {
                string pid = Tools.Instance.Analysis(jcommon["pid"].ToString());

            }
            else
            {
                Log(product_id + "添加SKU失败:" + jsonStr, "F");
                SendMail("乐峰 添加SKU" + product_id + "失败：", jsonStr);
            }

        }

        /// <summary>
        /// Reads only the first page of up to 100 SKUs of the product. For each SKU, the shop SKU
        /// code is split into a style (the first 11 characters) and a colour (characters 12 and
        /// 13). Up to five images are then uploaded against the platform sku_id, and the pair of
        /// shop SKU and platform IDs is stored through GetSku.
        /// </summary>
        private void GetImageSku(string productID)
        {
            Dictionary<string, string> dicParameters = new Dictionary<string, string>();
            dicParameters.Add("page_no", "1");
            dicParameters.Add("page_size", "100");
            dicParameters.Add("p_id", productID);
            string bb = LEFENGApi.Instance.ClientPOST("lefeng.item.sku.list", dicParameters);

            JObject jcommon = (JObject)JObject.Parse(bb)["sku_list_response"];

            // When the list reply is not a success, no image is uploaded and no mapping is stored,
            // and nothing is logged.
            if (Tools.Instance.Analysis(jcommon["msg"].ToString()) == "成功")
            {
                JArray byJObject = JArray.Parse(jcommon["item"].ToString());
                for (int i = 0; i < byJObject.Count; i++)
                {
                    string product_idone = Tools.Instance.Analysis(byJObject[i]["product_id"].ToString());
                    string sku_id = Tools.Instance.Analysis(byJObject[i]["sku_id"].ToString());
                    string skunid = Tools.Instance.Analysis(byJObject[i]["shop_sku_id"].ToString());
                    
                    // For example, a shop SKU whose characters 12 and 13 are 01 uploads pictures
                    // whose file names start with 01 from the folder named by its first 11
                    // characters. A shop SKU shorter than 13 characters makes Substring throw.
                    UploadProductImage(skunid.Substring(11, 2), skunid.Substring(0, 11), sku_id, 5);
                    // GetSku receives 0 as its fourth argument here, as it does in DownSku, so
                    // both paths store the mapping in the same way.
                    UMProductBLL.Instance.GetSku(LEFENGSetting.UNION_MALL_ID, skunid, sku_id, "0", product_idone);
                }
            }
        }

        /// <summary>
        /// Uploads pictures of one colour from the style's photo folder to the platform SKU given
        /// in colorid. Files are taken in three groups in priority order and named by PicNum,
        /// counting from 1. Only files of at most 1,000,000 bytes are sent; larger files are passed
        /// over without using up a number.
        /// </summary>
        private void UploadProductImage(string CurColor, string style, string colorid, int PicCount)
        {
            string strRes = string.Empty;
            ImageChange im = new ImageChange();
            string savepath = "C:\\LeFengfile\\MainProduct";
            string thumbpath = @"\\fileserver.example\workpage\yihaodian\LOGO_YHD.png";

            if (!Directory.Exists(savepath))
            {
                Directory.CreateDirectory(savepath);
                File.SetAttributes(savepath, File.GetAttributes(savepath));
            }


            //首先获取相关信息
            List<String> colorIDs = new List<string>();

            string str = @"\\fileserver.example\productphoto\";
            // style is cut to 11 characters again, so a longer code still selects the style
            // folder.
            string style_str = str + style.Substring(0, 11);
            // The first two patterns each name one exact file for the colour and differ in a
            // single field. The third replaces the middle fields with a wildcard.
            string specialpic = CurColor + "_2_" + "0" + "_" + "3" + "_" + "0800" + "_" + "0800" + "_B2C.jpg";

            string cutpic = CurColor + "_2_" + "0" + "_" + "1" + "_" + "0800" + "_" + "0800" + "_B2C.jpg";

            string othername = CurColor + "_*" + "_" + "0800" + "_" + "0800" + "_B2C.jpg";

            // When the style has no folder, nothing is uploaded and the method returns without a
            // log entry.
            if (Directory.Exists(style_str))
            {
                int PicNum = 1;
                string[] files = Directory.GetFiles(style_str, specialpic);
                foreach (string file in files)
                {
                    FileInfo f = new FileInfo(file);
                    string newimage = string.Empty;

                    if (f.Length <= 1000 * 1000)
                    {
                        string full_filename = file;
                        FileItem fObj = new FileItem(full_filename);
                        Dictionary<string, FileItem> fileparameters = new Dictionary<string, FileItem>();
                        fileparameters.Add("img_file_name", fObj);

                        //构造上传图片的参数
                        Dictionary<string, string> ImageParameter = new Dictionary<string, string>();

                        ImageParameter.Add("sku_id", colorid);
                        ImageParameter.Add("image_name", PicNum.ToString());

                        strRes = LEFENGApi.Instance.ClientPOST("lefeng.item.image.upload", ImageParameter, fileparameters);
                        PicNum++;

                    }
                    // The limit is checked after every file, so with PicCount 5 at most five files
                    // are sent, named 1 to 5.
                    if (PicNum > PicCount)
                    { break; }

                }

                string[] otherPic = Directory.GetFiles(style_str, cutpic);
                foreach (string file in otherPic)
                {
                    FileInfo f = new FileInfo(file);
                    string newimage = string.Empty;

                    if (f.Length <= 1000 * 1000)
                    {
                        string picPath = file;

                        string full_filename = picPath;
                        FileItem fObj = new FileItem(full_filename);
                        Dictionary<string, FileItem> fileparameters = new Dictionary<string, FileItem>();
                        fileparameters.Add("img_file_name", fObj);

                        //构造上传图片的参数
                        Dictionary<string, string> ImageParameter = new Dictionary<string, string>();

                        ImageParameter.Add("sku_id", colorid);
                        ImageParameter.Add("image_name", PicNum.ToString());

                        strRes = LEFENGApi.Instance.ClientPOST("lefeng.item.image.upload", ImageParameter, fileparameters);
                        PicNum++;

                    }

                    if (PicNum > PicCount)
                    { break; }

                }

                // The wildcard group is searched only while PicNum is below PicCount. With
                // PicCount 5, two earlier uploads leave PicNum at 3, so up to three more files are
                // taken from this group, named 3, 4 and 5.
                if (PicNum < PicCount)
                {
                    string[] otherFullPic = Directory.GetFiles(style_str, othername);
                    foreach (string file in otherFullPic)
                    {
                        FileInfo f = new FileInfo(file);
                        string newimage = string.Empty;

                        if (f.Length <= 1000 * 1000)
                        {
                            string picPath = file;

                            string full_filename = picPath;
                            FileItem fObj = new FileItem(full_filename);
                            Dictionary<string, FileItem> fileparameters = new Dictionary<string, FileItem>();
                            fileparameters.Add("img_file_name", fObj);

                            //构造上传图片的参数
                            Dictionary<string, string> ImageParameter = new Dictionary<string, string>();

                            ImageParameter.Add("sku_id", colorid);
                            ImageParameter.Add("image_name", PicNum.ToString());

                            strRes = LEFENGApi.Instance.ClientPOST("lefeng.item.image.upload", ImageParameter, fileparameters);
                            PicNum++;

                        }

                        if (PicNum > PicCount)
                        { break; }

                    }
                }




            }
        }

        #region 检查已经有的产品类可能出现问题
        /// <summary>
        /// Rewrites image URLs on the shop's own hosts inside the description HTML. A URL already
        /// recorded for this mall is replaced with the stored address. Any other URL is turned into
        /// a file share path, and when that file is 100,000 bytes or more a thumbnail is written to
        /// a local folder.
        /// </summary>
        public string CheckHtml(string html, ref bool exists)
        {
            // The pattern matches http URLs on the images or www host, with or without the e-
            // prefix, that end in .jpg or in gif, ignoring case.
            string patternBackground = "http://(images|www).(e-)?brandshop.example\\S*[^'\"\\s>](?:\\.jpg|gif)";
            Regex myRegexBackground = new Regex(patternBackground, RegexOptions.IgnoreCase);
            MatchCollection backgroudFilters = myRegexBackground.Matches(html);

            // HTML without such URLs is returned unchanged, and exists keeps the value the caller
            // set.
            if (backgroudFilters.Count < 1) return html;
            string saveImagePath = @"C:\YHDSOPfile";
            ImageChange im = new ImageChange();
            if (!Directory.Exists(saveImagePath))
            {
                Directory.CreateDirectory(saveImagePath);
                File.SetAttributes(saveImagePath, File.GetAttributes(saveImagePath));
            }

            foreach (Match item in backgroudFilters)
            {
                string picUrlOld = item.ToString();
                
                string picUrlNew = UMProductBLL.Instance.UionMall_getImagesrc(picUrlOld, LEFENGSetting.UNION_MALL_ID);

                // A non-empty stored address means the image was handled before, so every
                // occurrence of the old URL in the HTML is replaced.
                if (picUrlNew != "")
                {
                    html = html.Replace(picUrlOld, picUrlNew);
                }
                else
                {
                    // These steps turn the URL into a network path. Slashes become backslashes,
                    // each known host prefix becomes the file server share, one long folder
                    // segment is shortened, and %20 becomes a space.
                    picUrlOld = picUrlOld.Replace("/", @"\");
                    picUrlOld = picUrlOld.Replace("http:\\\\images.e-brandshop.example", @"\\fileserver.example");
                    picUrlOld = picUrlOld.Replace("http:\\\\www.e-brandshop.example", @"\\fileserver.example");
                    picUrlOld = picUrlOld.Replace("http:\\\\www.brandshop.example", @"\\fileserver.example");
                    picUrlOld = picUrlOld.Replace(@"materiel\BRAND\CN\workpage", "workpage");
                    picUrlOld = picUrlOld.Replace("%20", " ");

                    string picUrl = string.Empty;

                    FileInfo f = new FileInfo(picUrlOld);
                    string destImage;
                    destImage = picUrlOld;

                    // A file of 100,000 bytes or more is thumbnailed at its own height and width
                    // into the local folder under the same file name. A smaller file keeps its
                    // share path.
                    if (f.Length >= 100 * 1000)
                    {
                        Image img = Image.FromFile(destImage);
                        destImage = saveImagePath + @"\" + f.Name;
                        im.Thumbnail(picUrlOld, destImage, img.Height, img.Width, 70, ImageChange.ImgThumbnailType.CUT);
                    }

                    // picUrl is replaced in the HTML and recorded only when it holds a reply with
                    // picUrlList. Otherwise exists is set to true for this URL.
                    if (picUrl.Contains("picUrlList"))
                    {
                        JObject jcommon = JObject.Parse(picUrl);
                        jcommon = (JObject)jcommon["response"];

                        picUrl = Tools.Instance.Analysis(jcommon["picUrlList"].ToString());
                        if (picUrl != "")
                        {
                            UMProductBLL.Instance.UionMall_updateUploadIamge(item.ToString(), picUrl, LEFENGSetting.UNION_MALL_ID);
                            html = html.Replace(item.ToString(), picUrl);
                        }
                    }
                    else
                        exists = true;
                }
            }
            return html;
        }


        #endregion



        #region   MarkToImage,图片上加水印
        /// <summary>
        /// Draws the logo at the bottom-left corner of the image and saves the result as PNG to
        /// InSavePath. For an 800 by 800 image and a 100 by 40 logo, the logo covers the area from
        /// (0, 760) to (100, 800). Errors while drawing or saving return false, and both bitmaps
        /// are disposed in every case. Errors from loading either file happen before the try block
        /// and reach the caller.
        /// </summary>
        public bool MarkToImage(string InUploadImagePath, string inLogoImagePath, string InSavePath)
        {
            bool flag = true;
            Bitmap uploadImage = new Bitmap(InUploadImagePath);
            Graphics gUpload = System.Drawing.Graphics.FromImage(uploadImage);
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            Bitmap bLogo = new Bitmap(inLogoImagePath);
            try
            {
                gUpload.DrawImage(bLogo, new System.Drawing.Rectangle(0, uploadImage.Height - bLogo.Height, bLogo.Width, bLogo.Height), 0, 0, bLogo.Width, bLogo.Height, GraphicsUnit.Pixel);
                string savpath = InSavePath;
                uploadImage.Save(savpath, System.Drawing.Imaging.ImageFormat.Png);//保存图片
            }
            catch (Exception ex)
            {
                flag = false;
            }
            finally
            {
                gp.Dispose();
                uploadImage.Dispose();
                bLogo.Dispose();
            }
            return flag;
        }
        #endregion





        //编辑款式的属性
        //编辑SKU属性
        private string GenSalesProperty(DataTable _colrdt, DataTable _sizedt, DataTable _invydt, DataTable _selectColr,ref List<KeyValuePair<string, string>> ColorImages, ref List<string> ListSkuPam)
        {
            string styleSalesProp = string.Empty;
            List<KeyValuePair<string, string>> colorIDs = new List<KeyValuePair<string, string>>();//SAL01$BLU,SAL01$BRO,SAL02$DKM
            List<KeyValuePair<string, string>> sizeIDs = new List<KeyValuePair<string, string>>();
            string colorName = string.Empty;
            string sizeName = string.Empty;
            // Splits the selectable options into colour options (lftype 0) and size options (any
            // other lftype), each stored as option ID to option name.
            GetsalesProperties(_selectColr, ref colorIDs, ref sizeIDs);

            //验证颜色对照 获取ID对照集
            List<KeyValuePair<string, string>> colorControls = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> sizeControls = new List<KeyValuePair<string, string>>();

            #region Color 验证名称 获取颜色对照
            KeyValuePair<string, string> tmpKeyValue = new KeyValuePair<string, string>();
            // Each local colour gets at most one platform colour option, and no option is given to
            // two colours. An option whose name contains the local colour name is taken first;
            // failing that, the first unused option is assigned. For example, colour BLU named
            // Blue and colour RED named Red, with options C1 Blue and C2 Navy, give BLU to C1 by
            // name and RED to C2 by fallback. An empty colour name matches any option. A colour
            // stays unmapped once every option is used.
            foreach (DataRow crdr in _colrdt.Rows)//Colors
            {
                string crcode = crdr["tcolor"].ToString();
                string crname = crdr["tcsname"].ToString();
                tmpKeyValue = new KeyValuePair<string, string>();
                foreach (KeyValuePair<string, string> colorID in colorIDs)//_clorIDs SAL01$BLU
                {
                    if (colorID.Value.Contains(crname))
                    {
                        //对应的颜色是否被加入process list
                        tmpKeyValue = colorControls.Find(p=>p.Value == colorID.Key);
                        if ((null == tmpKeyValue.Key))
                        {
                            colorControls.Add(new KeyValuePair<string, string>(crcode, colorID.Key));//BLU->SAL01;
                            break;
                        }
                    }
                }
                //Color已加进去了,但是不是同样的ID
                tmpKeyValue = colorControls.Find(p => p.Key == crcode);
                if ((null == tmpKeyValue.Key))
                {
                    foreach (KeyValuePair<string, string> colorID in colorIDs)//_clorIDs SAL01$BLU
                    {
                        tmpKeyValue = colorControls.Find(p => p.Value == colorID.Key);
                        if ((null == tmpKeyValue.Key))
                        {
                            colorControls.Add(new KeyValuePair<string, string>(crcode, colorID.Key));//BLU->SAL01;
                            break;
                        }
                    }
                }
            }
            #endregion
            #region Size 和尺码品牌代码建立对照
            // Each size row is matched only to an option whose trimmed name equals its size code
            // exactly, and each option is used once. The listed numeric codes get CM appended
            // first, so code 100 matches an option named 100CM. The mapping key is the tsize
            // value, and inventory rows are later looked up against it by their skusize.
            foreach (DataRow crdr in _sizedt.Rows)//Sizes
            {
                string crname = crdr["tsize"].ToString();          //客人自定义代码
                string crcode = crdr["tsizecode"].ToString();      //可能是自己的尺码代码
                // regLen is measured before CM is appended, so for code 100 it is 3. Because the
                // match below is exact, the length check skips only names that could not match
                // anyway.
                int regLen = crcode.Trim().Length;
                if(crcode=="60"  ||
                   crcode=="70"  ||
                  crcode=="80"  ||
                  crcode=="90"  ||
                  crcode=="100"  ||
                 crcode=="110" ||
                crcode=="120" ||
                crcode=="130" ||
                crcode=="140"||
                crcode=="155" ||
                crcode=="165")
                    crcode= crcode + "CM";
                tmpKeyValue = new KeyValuePair<string, string>();
                foreach (KeyValuePair<string, string> sizeID in sizeIDs)//_sizeIDs SAL01$40
                {
                    string cmpName = sizeID.Value.Trim();
                    //1$42;2$M
                    if (cmpName.Length < regLen)
                    {
                        continue;
                    }


                    if (cmpName == crcode)
                    {
                        tmpKeyValue = sizeControls.Find(p => p.Value == sizeID.Key);

                        if ((null == tmpKeyValue.Key))
                        {
                            sizeControls.Add(new KeyValuePair<string, string>(crname, sizeID.Key));//显示:M->后台:1$42
                            break;
                        }
                    }
                }
            }
            #endregion
            //生成分组
            #region 扫描款式的颜色尺码分组 2015-12-16
       

                List<KeyValuePair<string, string>> mygropColory = new List<KeyValuePair<string, string>>();
                List<string> mygroup = new List<string>();
                // Rows are scanned in table order, and the loop stops at the first row whose entry
                // is new, so each call adds exactly one entry to ListSkuPam.
                foreach (DataRow invydr in _invydt.Rows)//库存明细
                {
                    string skusku = invydr["tsku"].ToString();
                    #region 验证尺码对应的ID。
                    string mySkuPrice = Convert.ToInt32(invydr["opric"]).ToString("f2");
                    string mySkuSprice = Convert.ToInt32(invydr["npric"]).ToString("f2");
                    // A quantity below 1, including negative stock, is sent as 0; otherwise the
                    // original text of invy is kept. For example, invy -3 gives 0 and invy 5 gives
                    // 5.
                    string myok_invy1 = Convert.ToInt32(invydr["invy"]) >= 1 ? invydr["invy"].ToString() : "0";
                    string colorcode = invydr["skucolor"].ToString();
                    string sizecode = invydr["skusize"].ToString();
                    string mycolorname = string.Empty;
                    string mysizename = string.Empty;
                    string materialName = string.Empty;
                    string materialvalue = string.Empty;

                    #region 没错
                    KeyValuePair<string, string> FindKeyValue = new KeyValuePair<string, string>();
                    //2015-12-16,将可以生成sku 进行处理
                    //验证颜色对照
                    FindKeyValue = colorControls.Find(p => p.Key == colorcode);
                    // mycolorname receives the mapped option ID, not a display name. A colour or
                    // size that has no mapping leaves its field empty in the entry.
                    if (null != FindKeyValue.Key)
                    {
                        mycolorname = FindKeyValue.Value;
                        mygroup.Add(FindKeyValue.Key);
                    }
                    //验证尺码对照
                    FindKeyValue = sizeControls.Find(p => p.Key == sizecode);
                    if (null != FindKeyValue.Key)
                    {
                        mysizename = FindKeyValue.Value;
                    }


                    // The first 13 characters of the SKU code, style plus colour, are paired with
                    // the colour option ID, and a pair already in the list is not added again. A
                    // SKU code shorter than 13 characters makes Substring throw.
                    if (!ColorImages.Contains(new KeyValuePair<string, string>(skusku.Substring(0, 13), mycolorname)))
                        ColorImages.Add(new KeyValuePair<string, string>(skusku.Substring(0, 13), mycolorname));
                    #endregion
                    #region 取颜色尺码加入列表
                   
                    string pamVales = string.Empty;
                        // For example, quantity 5, SKU code X, colour option C1 and size option S2
                        // give 5§X§C1§S2 followed by a comma, which is removed before returning.
                        // Two rows that produce the same text count as one SKU.
                        pamVales = myok_invy1 + "§" + skusku + "§" + mycolorname + "§" + mysizename + ",";
                        if (!ListSkuPam.Contains(pamVales))
                        {
                            ListSkuPam.Add(pamVales);
                            styleSalesProp = pamVales;
                            break;
                        }


                    #endregion
                    #endregion

                }

                // Removes the trailing comma. When no new row was found, styleSalesProp is still
                // empty and is returned as it is.
                if (styleSalesProp.Length > 1) styleSalesProp = styleSalesProp.Substring(0, styleSalesProp.Length - 1);
                return styleSalesProp;

                #endregion
       
        }

        /// <summary>
        /// The lists passed in are replaced by new ones, so the caller's variables end up holding
        /// only the rows of _selectColr.
        /// </summary>
        private void GetsalesProperties(DataTable _selectColr, ref List<KeyValuePair<string, string>> colorIDs, ref List<KeyValuePair<string, string>> sizeIDs)
        {
            colorIDs = new List<KeyValuePair<string, string>>();
            sizeIDs = new List<KeyValuePair<string, string>>();

            foreach (DataRow dr in _selectColr.Rows)
            {
                string lftype = dr["lftype"].ToString();
                string lflfid = dr["lflfid"].ToString();
                string lfname = dr["lfname"].ToString();

                if (lftype == "0")
                {
                    colorIDs.Add(new KeyValuePair<string, string>(lflfid, lfname));
                }
                else
                {
                    sizeIDs.Add(new KeyValuePair<string, string>(lflfid, lfname));
                }
            }
        }

        /// <summary>
        /// Joins the property rows as name:code pairs separated by $, skipping rows whose display
        /// name is blank. For example, rows (10, Cotton), (11, blank) and (12, Spring) give
        /// Cotton:10$Spring:12. With no usable row the result is empty.
        /// </summary>
        private string GenProperty(DataTable property)
        {
            string propstr = string.Empty;
            foreach (DataRow dr in property.Rows)
            {
                if (dr["proptn"].ToString().Trim() == "")
                {
                    continue;
                }
                string id = dr["propcd"].ToString();
                string shows = dr["proptn"].ToString();
                string tstr = shows + ":" + id + "$";
                propstr += tstr;
            }
            if (propstr.Length > 0)
            {
                propstr = propstr.Substring(0, propstr.Length - 1);
            }
            return propstr;
        }

        /// <summary>
        /// Walks the platform's paged SKU list, 100 per page, and stores each shop SKU code with
        /// its platform sku_id and product_id through GetSku. An empty productID lists the SKUs of
        /// all products. The next page is requested at the end of each pass, so each pass stores
        /// the page fetched by the pass before it; with total_page 3, pages 1 to 3 are stored.
        /// </summary>
        private void DownSku(string productID)
        {
           

            Dictionary<string, string> dicParameters = new Dictionary<string, string>();
            dicParameters.Add("page_no", "1");
            dicParameters.Add("page_size", "100");
            if (productID != "")
               dicParameters.Add("p_id", productID);

            string bb = LEFENGApi.Instance.ClientPOST("lefeng.item.sku.list", dicParameters);

            JObject jcommon = (JObject)JObject.Parse(bb)["sku_list_response"];

            // When the first reply is not a success, nothing is stored and no error is logged.
            if (Tools.Instance.Analysis(jcommon["msg"].ToString()) == "成功")
            {
                int pagecount = Convert.ToInt32(Tools.Instance.Analysis(jcommon["total_page"].ToString()));

                for (int i = 1; i <= pagecount; i++)
                {

                    JArray byJObject = JArray.Parse(jcommon["item"].ToString());
                    for (int j = 0; j < byJObject.Count; j++)
                    {
                        string product_idone = Tools.Instance.Analysis(byJObject[j]["product_id"].ToString());
                        string sku_id = Tools.Instance.Analysis(byJObject[j]["sku_id"].ToString());
                        string skunid = Tools.Instance.Analysis(byJObject[j]["shop_sku_id"].ToString());
                        UMProductBLL.Instance.GetSku(LEFENGSetting.UNION_MALL_ID, skunid, sku_id, "0", product_idone);
                    }

                    dicParameters = new Dictionary<string, string>();
                    dicParameters.Add("page_no", (i + 1).ToString());
                    dicParameters.Add("page_size", "100");
                    if (productID != "")
                        dicParameters.Add("p_id", productID);

                    bb = LEFENGApi.Instance.ClientPOST("lefeng.item.sku.list", dicParameters);

                    jcommon = (JObject)JObject.Parse(bb)["sku_list_response"];


                }
            }


        }

        /// <summary>
        /// Loads the mall stock of the whole style (the first 11 characters) and sends only the
        /// entry whose SkunID equals the given code exactly. With no match nothing is sent,
        /// although the logged count is that of the whole style.
        /// </summary>
        private void UpdateSKUinvy(string SKUN)
        {

            List<UmSkun> varInvys = UMProductBLL.Instance.GetStyleWSInvy(SKUN.Substring(0, 11), LEFENGSetting.UNION_MALL_ID, 2);
            Log("可更新库存数:" + varInvys.Count.ToString());
            for (int i = 0; i < varInvys.Count; i++)
            {
                if (varInvys[i].SkunID == SKUN)
                    UpdateSKUinvybySkuid((UmSkun)varInvys[i]);
            }
        }

        /// <summary>
        /// Sends every SKU of the style returned by GetStyleWSInvy, one request each, in list
        /// order.
        /// </summary>
        private void UpdateStyleinvy(string style)
        {

            List<UmSkun> varInvys = UMProductBLL.Instance.GetStyleWSInvy(style.Substring(0, 11), LEFENGSetting.UNION_MALL_ID, 2);
            Log("可更新库存数:" + varInvys.Count.ToString());
            for (int i = 0; i < varInvys.Count; i++)
            {
                UpdateSKUinvybySkuid((UmSkun)varInvys[i]);
            }
        }

        /// <summary>
        /// Sets the stock of one SKU by its shop code. outerid_quantities is code:quantity, so code
        /// X with 7 on hand is sent as X:7. Code 0 is stored as Y in the stock log. Any other code,
        /// a missing reply key or JSON that cannot be parsed is stored as F with the raw reply and
        /// mailed.
        /// </summary>
        private void UpdateSKUinvybySkuid(UmSkun onhand)
        {

            Dictionary<string, string> UpdateParameters = new Dictionary<string, string>();
            UpdateParameters.Add("type", "1");
            UpdateParameters.Add("outerid_quantities", onhand.SkunID + ":" + onhand.Onhand.ToString());

            string jsonStr = LEFENGApi.Instance.ClientPOST("lefeng.item.quantity.update", UpdateParameters);
            Log("更新库存返回:" + jsonStr);
            try
            {

                JObject jcommon = (JObject)JObject.Parse(jsonStr)["inventory_response"];

                // The code is read from inventory_response. A missing key or a non-numeric code
                // throws, and the catch below handles it as a failure.
                int statcode = int.Parse(Tools.Instance.Analysis(jcommon["code"].ToString()));
                if(statcode==0)
                {
                    //更新成功
                    UMProductBLL.Instance.SaveInvyLog(LEFENGSetting.UNION_MALL_CHANNELID, onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "Y", "");
                    Log("更新:" + onhand.SkunID + "成功,库存:" + onhand.Onhand);

                }
                else
                {
                    //更新失败
                    UMProductBLL.Instance.SaveInvyLog(LEFENGSetting.UNION_MALL_CHANNELID, onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "F", jsonStr);
                    Log("更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand, "F");
                    //更新库存出错
                    StringBuilder mailInfo = new StringBuilder();
                    mailInfo.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "更新库存出错:");
                    mailInfo.AppendLine("</br>");
                    mailInfo.AppendLine("错误信息:" + "更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand);
                    mailInfo.AppendLine("</br>");
                    mailInfo.AppendLine(jsonStr);
                    mailInfo.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F")
                        , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T")
                        , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C")
                        , LEFENGSetting.UNION_MALL_ID + "更新库存出错", mailInfo.ToString());
                }
            }
            catch (Exception ex)
            {

                UMProductBLL.Instance.SaveInvyLog(LEFENGSetting.UNION_MALL_CHANNELID, onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "F", jsonStr);
                Log("更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand, "F");
                //更新库存出错
                StringBuilder mailInfo = new StringBuilder();
                mailInfo.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "更新库存出错:");
                mailInfo.AppendLine("</br>");
                mailInfo.AppendLine("错误信息:" + "更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand);
                mailInfo.AppendLine("</br>");
                mailInfo.AppendLine(jsonStr);
                mailInfo.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F")
                    , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T")
                    , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C")
                    , LEFENGSetting.UNION_MALL_ID + "更新库存出错", mailInfo.ToString());
            }
        }

    
        /// <summary>
        /// Reads the style's original price once, formats it with two decimals and sends it as the
        /// market price of every SKU. Each SKU's own price comes from its UmSkun entry. Every SKU
        /// is a separate request, so failures are reported per SKU and the loop carries on.
        /// </summary>
        public void Updateprices(string style)
        {

            List<UmSkun> varInvys = UMProductBLL.Instance.GetStyleWSInvy(style.Substring(0, 11), LEFENGSetting.UNION_MALL_ID, 2);
            Log("可更新价格数:" + varInvys.Count.ToString());
            string marketprice = UMProductBLL.Instance.GetstyleOriPrice(LEFENGSetting.UNION_MALL_ID, style.Substring(0, 11)).ToString("f2");
            for (int i = 0; i < varInvys.Count; i++)
            {
                    UpdatePricebyskun((UmSkun)varInvys[i], marketprice);
            }
        }


        /// <summary>
        /// Prices are sent in cents: a SKU price of 199.50 is multiplied by 100 to 19950.00 before
        /// G0 formatting. decimal.Parse uses the current culture, the same culture that formatted
        /// marketprice with two decimals.
        /// </summary>
        public void UpdatePricebyskun(UmSkun onhand, string marketprice)
        {

            Dictionary<string, string> UpdateParameters = new Dictionary<string, string>();
            UpdateParameters.Add("sku_outer_ids", onhand.SkunID);
            UpdateParameters.Add("lefeng_prices", (decimal.Parse(onhand.Price) * 100).ToString("G0"));
            UpdateParameters.Add("market_prices", (decimal.Parse(marketprice) * 100).ToString("G0"));
            string jsonStr = LEFENGApi.Instance.ClientPOST("lefeng.item.price.update", UpdateParameters);
            try
            {

                // A zero code in price_update_response means success. Unlike stock updates, no log
                // row is stored, only a log line and, on failure, a mail; the mail from the catch
                // branch also includes the exception text.
                JObject jcommon = (JObject)JObject.Parse(jsonStr)["price_update_response"];

                int statcode = int.Parse(Tools.Instance.Analysis(jcommon["code"].ToString()));
                if (statcode == 0)
                {
                    Log("更新:" + onhand.SkunID + "成功,价格:" + onhand.Price);

                }
                else
                {
                    //更新失败
                    Log("更新:" + onhand.SkunID + "失败,价格:" + onhand.Price, "F");
                    //更新价格出错
                    StringBuilder mailInfo = new StringBuilder();
                    mailInfo.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID+ "更新价格出错:");
                    mailInfo.AppendLine("</br>");
                    mailInfo.AppendLine("错误信息:" + "更新:" + onhand.SkunID + "失败,价格:" + onhand.Price);
                    mailInfo.AppendLine("</br>");
                    mailInfo.AppendLine(jsonStr);
                    mailInfo.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F")
                        , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T")
                       , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C")
                        , LEFENGSetting.UNION_MALL_ID + "更新价格出错", mailInfo.ToString());
                }
            }
            catch (Exception ex)
            {

                Log("更新:" + onhand.SkunID + "失败,价格:" + onhand.Price, "F");
                //更新价格出错
                StringBuilder mailInfo = new StringBuilder();
                mailInfo.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "更新价格出错:");
                mailInfo.AppendLine("</br>");
                mailInfo.AppendLine("错误信息:" + "更新:" + onhand.SkunID + "失败,价格:" + onhand.Price);
                mailInfo.AppendLine("</br>");
                mailInfo.AppendLine(jsonStr + ex.ToString());
                mailInfo.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F")
                    , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T")
                    , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C")
                    , LEFENGSetting.UNION_MALL_ID + "更新价格出错", mailInfo.ToString());
            }
        }

        /// <summary>
        /// Removes &lt; and &gt; from the message so that its text cannot open or close tags in the
        /// HTML body. Then adds the user name and machine name of the running process. The title is
        /// used unchanged as both the heading and the subject.
        /// </summary>
        public void SendMail(string Title, string Message)
        {
            Message = Message.Replace("<", "");
            Message = Message.Replace(">", "");
            StringBuilder mailInfo = new StringBuilder();
            mailInfo.AppendLine("<span>" + Title + ":");
            mailInfo.AppendLine("</br>");
            mailInfo.AppendLine("出错信息:");
            mailInfo.AppendLine("</br>");
            mailInfo.AppendLine(Message);
            mailInfo.AppendLine("</br>");
            mailInfo.AppendLine("操作人:" + Environment.UserName);
            mailInfo.AppendLine("</br>");
            mailInfo.AppendLine("操作机号:" + Environment.MachineName);
            mailInfo.AppendLine("</br>");
            mailInfo.AppendLine("</span>");

            string sendMessage = mailInfo.ToString();
            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F")
                , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T")
                , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C")
                , Title
                , sendMessage);
        }

        /// <summary>
        /// Holds the fields of one product.add request. UploadNewProduct fills it and copies most
        /// of its fields into the parameter dictionary by name.
        /// </summary>
        public class LEFENG
        {
            /// <summary>
            /// Stays 0 until int.TryParse fills it. A failed parse also leaves it 0, but the upload
            /// stops in that case.
            /// </summary>
            public int p_directory_id = 0;
            public string param_shop_directory;
            public string slogan;
            public string p_shop_product_id;
            public string name;
            public int p_brand_id;
            public string description;
            public int lefeng_price;
            public int market_price;
            public int low_limit;
            public string sku_value;
            public string product_spec;
            public int type = 0;
            /// <summary>
            /// product_type 2 and the default production place go with every new product, because
            /// UploadNewProduct never sets them.
            /// </summary>
            public int product_type = 2;
            public string production_place = "广州";
        }

        /// <summary>
        /// Replaces the description of a product that already exists on the platform. The platform
        /// product ID comes from the ukusty column of the first row from GetMallIDDT, and when
        /// there is no row or the value is empty a mail is sent and the method stops. Only p_id and
        /// description are sent. Any reply containing code_msg_response counts as a failure.
        /// </summary>
        private void UpdateDescProduct(string style)
        {
            string pdesc = "";
            pdesc = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(style);

            string deffaultColor = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(style);
            string html = UnionMallBll.UMProductBLL.GetHtmlDesc(LEFENGSetting.UNION_MALL_ID, style, deffaultColor, pdesc);
            DataTable dt_invy = UnionMallBll.UMProductBLL.Instance.GetMallIDDT(LEFENGSetting.UNION_MALL_ID, style);
            string productID = "";
            // When no row is found, the failure is mailed but, unlike the empty-ID case, it is not
            // logged.
            if (dt_invy != null && dt_invy.Rows.Count > 0)
            {
                productID = dt_invy.Rows[0]["ukusty"].ToString();
                if (string.IsNullOrEmpty(productID))
                {
                    Log("更新:" + style + "内页失败:" + "没有商品ID", "F");
                    //更新内页出错
                    StringBuilder mailInfo = new StringBuilder();
                    mailInfo.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "更新价格出错:");
                    mailInfo.AppendLine("</br>");
                    mailInfo.AppendLine("错误信息:" + "更新:" + style + "内页失败:");
                    mailInfo.AppendLine("</br>");
                    mailInfo.AppendLine("没有商品ID");
                    mailInfo.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F")
                       , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T")
                       , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C")
                       , LEFENGSetting.UNION_MALL_ID + "更新内页失败", mailInfo.ToString());
                    return;
                }
            }
            else
            {
                //更新内页出错
                StringBuilder mailInfo = new StringBuilder();
                mailInfo.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "更新价格出错:");
                mailInfo.AppendLine("</br>");
                mailInfo.AppendLine("错误信息:" + "更新:" + style + "内页失败:");
                mailInfo.AppendLine("</br>");
                mailInfo.AppendLine("没有商品ID");
                mailInfo.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F")
                   , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T")
                   , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C")
                   , LEFENGSetting.UNION_MALL_ID + "更新内页失败", mailInfo.ToString());
                return;
            }
            Dictionary<string, string> UpdateParameters = new Dictionary<string, string>();
            UpdateParameters.Add("p_id", productID);
            UpdateParameters.Add("description", html);
            string jsonStr = LEFENGApi.Instance.ClientPOST("lefeng.item.product.update", UpdateParameters);
            JObject jcommon = new JObject();
            // The reply is parsed before the check, so a body that is not JSON throws to the
            // caller instead of being mailed.
            jcommon = JObject.Parse(jsonStr);
            if (jsonStr.Contains("code_msg_response"))
            {
                Log("更新:" + style + "内页失败:" + jsonStr, "F");
                //更新内页出错
                StringBuilder mailInfo = new StringBuilder();
                mailInfo.AppendLine("<span>" + LEFENGSetting.UNION_MALL_ID + "更新价格出错:");
                mailInfo.AppendLine("</br>");
                mailInfo.AppendLine("错误信息:" + "更新:" + style + "内页失败:");
                mailInfo.AppendLine("</br>");
                mailInfo.AppendLine(jsonStr);
                mailInfo.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "F")
                    , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "T")
                    , Tools.Instance.GetEmailRole(LEFENGSetting.UNION_MALL_ID, "C")
                    , LEFENGSetting.UNION_MALL_ID + "更新内页失败", mailInfo.ToString());
            }
            else
                Log("更新" + style + "内页成功");
        }
    }
}
