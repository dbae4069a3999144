/*
 * Publishes a style to the MOMO mall and keeps the mall's stock in step with local stock, through
 * MOMOAPI calls and the local unskun table. updateItem builds one Product_AddMain per colour from
 * UMProductBLL and UMCategoryBLL lookups. For each colour it has CreateZip pack the images,
 * serialises the item with ChangeObjectTojson, submits both and appends one entry to each of three
 * parallel result lists. Stock sync runs from AllUpdateOnhand or UpdateOnhand into
 * UpdateStyleInvy, which refreshes the stored mall codes and then sends the gap between local
 * on-hand and mall quantity for each mall SKU. ShangJia and XiaJia flip a style's ukunum flag
 * between 1 and 0, and AllUpdateOnhand and test read only rows where it is 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Newtonsoft.Json.Linq;

using UnionMallBll;

namespace UnionMallSync.MOMO
{
   /// <summary>
   /// ISyncProduct implementation for this mall; operations with no implementation here throw
   /// NotSupportedException, so a caller sending such an operation to this class gets an exception
   /// instead of a silent no-op.
   /// </summary>
   public class MOMOProduct:Handler,ISyncProduct
    {
        /// <summary>
        /// The type argument is ignored; both DownloadSku overloads run the same full download
        /// through DownLoadSKU.
        /// </summary>
        public void DownloadSku(string type)
        {
            this.DownLoadSKU();
        }

        /// <summary>
        /// This and the other members below that throw are ISyncProduct operations with no
        /// implementation for this mall.
        /// </summary>
        public void FreeShipping()
        {
            throw new NotSupportedException();
        }

        public void FreeShipping(string styleID)
        {
            throw new NotSupportedException();
        }

        public void Shipping()
        {
            throw new NotSupportedException();
        }

        public void Shipping(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UpdatePrice()
        {
            throw new NotSupportedException();
        }

        public void UpdatePrice(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UpdateOnhand()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Stages the images of one style colour in a local folder under the names the upload
        /// expects, zips the folder and returns the zip as a Base64 string, which updateItem passes
        /// to AddItemNew. Every name starts with the first eight characters of styleID followed by
        /// colorID. updateItem passes batchSupNo, which is already prefix plus colour, so cutting
        /// it to eight characters gives back the prefix. Example: styleID "ABCDEFGHRD" with colorID
        /// "RD" gives the key "ABCDEFGHRD", so main images become ABCDEFGHRD_B.jpg,
        /// ABCDEFGHRD_B1.jpg and so on. A styleID shorter than eight characters makes Substring
        /// throw.
        /// </summary>
        public string CreateZip(string styleID,string colorID)
        {
            // The staging folder and the zip path are fixed, so two calls running at once would
            // share and delete each other's files.
            string path = @"D:\MOMOIMG";
            DirectoryInfo myfolder = Directory.CreateDirectory(path);
            // A call that threw leaves its images behind: they are cleared before this colour's.
            foreach (FileInfo old in myfolder.GetFiles()) old.Delete();
            // Main images and thumbnails are matched on prefix plus colour, while detail images
            // and size charts are matched on the prefix alone, so every colour of a style gets the
            // same detail and size-chart files.
            string StyleImagePath = @"\\10.30.20.50\電子商務部\website\1000\";
            string detailImagePath = @"\\10.30.20.50\電子商務部\website\細部圖\";
            string thumbnailPath = @"\\10.30.20.50\電子商務部\website\600\";
            string ModelPath = @"\\10.30.20.50\電子商務部\website\尺寸表\";

            //拷贝文件
            string[] imglist = Directory.GetFiles(StyleImagePath, styleID.Substring(0, 8) + colorID + "*");
            string[] detailImglist = Directory.GetFiles(detailImagePath, styleID.Substring(0, 8) + "*");
            string[] thumbnaillist = Directory.GetFiles(thumbnailPath, styleID.Substring(0, 8) + colorID + "*");
            // Size charts are the files whose names start with the prefix followed by "-s".
            string[] Modellist = Directory.GetFiles(ModelPath, styleID.Substring(0, 8) + "-s*");
            // containsMD and index decide which main image becomes the unnumbered _B file and
            // where the numbering of the others starts.
            bool containsMD = false;
            int index = 0;


            foreach (string img in imglist)
            {
                // The test runs on the upper-cased full path, not just the file name, so "md" in
                // any case anywhere in the path counts; the first such file in GetFiles order is
                // the one used.
                if (img.ToUpper().Contains("MD"))
                {
                    
                    FileInfo file = new FileInfo(img);
                    file.CopyTo(path + "\\" + styleID.Substring(0, 8) + colorID + "_B.jpg", true);

                    containsMD = true;
                    index = 1;
                    break;
                }
            }
            // With an MD image, the other files are numbered from 1 in GetFiles order. Files
            // containing MD are skipped here, so a second MD file is not copied at all. Example:
            // A.jpg, X_MD.jpg and C.jpg give X_MD as _B, A as _B1 and C as _B2.
            if (containsMD == true)
            {
                foreach (string img in imglist)
                {
                    if (!img.ToUpper().Contains("MD"))
                    {

                        FileInfo file = new FileInfo(img);
                        file.CopyTo(path + "\\" + styleID.Substring(0, 8) + colorID + "_B" + index + ".jpg", true);
                        index = index + 1;

                    }
                }
            }
            else
            {
                // With no MD image, the first file becomes _B and file i becomes _B followed by i.
                // Directory.GetFiles does not promise an order, so which image leads depends on
                // the file system. Example: three files give _B, _B1 and _B2.
                for (int i = 0; i < imglist.Length; i++)
                {

                    if (i == 0)
                    {
                        FileInfo file = new FileInfo(imglist[i]);
                        file.CopyTo(path + "\\" + styleID.Substring(0, 8) + colorID + "_B.jpg", true);
                    }
                    else
                    {
                        FileInfo file = new FileInfo(imglist[i]);
                        file.CopyTo(path + "\\" + styleID.Substring(0, 8) + colorID + "_B" + i + ".jpg", true);
                    }
                }
            }

            // Thumbnails, detail images and size charts share one running counter that starts
            // again at 1, so their names run on without gaps. Example: two thumbnails, three
            // detail images and one size chart give _0_1 to _0_2, _0_3 to _0_5, and _0_6.
            index = 1;
            foreach (string img in thumbnaillist)
            {
                FileInfo file = new FileInfo(img);
                file.CopyTo(path + "\\" + styleID.Substring(0, 8) + colorID + "_0_" + index + ".jpg", true);
                index = index + 1;
                
            }
            foreach (string img in detailImglist)
            {
                FileInfo file = new FileInfo(img);
                file.CopyTo(path + "\\" + styleID.Substring(0, 8) + colorID + "_0_" + index + ".jpg", true);
                index = index + 1;
            }
            foreach (string img in Modellist)
            {
                FileInfo file = new FileInfo(img);
                file.CopyTo(path + "\\" + styleID.Substring(0, 8) + colorID + "_0_" + index + ".jpg", true);
                index = index + 1;
            }
            
            // The zip is written beside the folder, not inside it, so it does not include itself;
            // the true argument makes FastZip recurse into subfolders.
            ICSharpCode.SharpZipLib.Zip.FastZip FastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
            FastZip.CreateZip(@"D:\MOMOIMG.zip", path, true, "");
            // The whole archive is read into memory, and Base64 makes the returned string about
            // four thirds the size of the zip.
            string result = Convert.ToBase64String(File.ReadAllBytes(@"D:\MOMOIMG.zip"));
            // Both the folder and the zip are removed only after the bytes are read. An exception
            // before this point leaves them behind; the next call clears the folder first and
            // overwrites the zip.
            Directory.Delete(path, true);
            File.Delete(@"D:\MOMOIMG.zip");
            return result;

        }

        /// <summary>
        /// Only IDs of 11 or 15 characters are synced. Both lengths go to UpdateStyleInvy, which
        /// keeps the first 11; any other length returns with nothing done or logged. errmsg is
        /// passed by value, so failure text added inside UpdateStyleInvy is not seen here.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            string errmsg = string.Empty;
            if (styleID.Length == 11)
            {
                UpdateStyleInvy(styleID, errmsg);
            }
            else if(styleID.Length==15)
            {
                UpdateStyleInvy(styleID, errmsg);
            }
        }

        public void UpdateDesc()
        {
            throw new NotSupportedException();
        }

        public void UpdateDesc(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UpdateImage(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UploadProduct()
        {
            throw new NotSupportedException();
        }

        public void UploadProduct(string styleID)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Same full download as DownloadSku(string).
        /// </summary>
        public void DownloadSku()
        {
            DownLoadSKU();
        }

        public void UpdateCategory(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UpdateProperties(string styleID)
        {
            throw new NotSupportedException();
        }

        public string GetImgUrl(string filename, string name)
        {
            throw new NotSupportedException();
        }
        public IDictionary GetStylItem(string styleID)
        {
            throw new NotSupportedException();
        }
        public void UpdateImageByProp(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UpdateImageByProp()
        {
            throw new NotSupportedException();
        }
        public string GetHtml(string styleID)
        {
            throw new NotSupportedException();
        }

       

        #region 方法 AddItem(string styleId) 添加商品
        /// <summary>
        /// 添加商品
        /// </summary>
        /// <param name="styleId"></param>
        public void AddItem(string styleId)
        {
            // Form fields for an upload, holding the mall ID under the key gshopID; MOMOFile is
            // the key and value pair declared at the end of this class.
            List<MOMOFile> FilePath = new List<MOMOFile>();
            FilePath.Add(new MOMOFile("gshopID", MOMOSetting.UNION_MALL_ID));
            string ErrMsg = string.Empty;
            string errmsg = string.Empty;
            string errMsgReceiveTo = string.Empty;
            bool FlagNotIncludeAccount = false;

            try
            {
                MOMOAPI.Product_AddMain item = new MOMOAPI.Product_AddMain();
                if (item == new MOMOAPI.Product_AddMain())
                {
                    // Styles whose brand lookup returns KID or LAD leave here before any message
                    // is built.
                    string isKidItem = UnionMallBll.UMProductBLL.Instance.GetStyleBrand(styleId);
                    if (isKidItem == "KID" || isKidItem == "LAD") return;
                    ErrMsg = styleId + "没有选择" + MOMOSetting.UNION_MALL_NAME + "Category";
                    if (!string.IsNullOrEmpty(ErrMsg))
                    {
                        System.Text.StringBuilder message = new System.Text.StringBuilder();
                        message.AppendLine("<span>MOMO 添加商品" + styleId + "时出错:");
                        message.AppendLine("</br>");
                        message.AppendLine("出错信息:" + ErrMsg);
                        message.AppendLine("</br>");
                        message.AppendLine();
                        message.AppendLine("</br>");
                        message.AppendLine("操作人:" + Environment.UserName);
                        message.AppendLine("</br>");
                        message.AppendLine("操作机号:" + Environment.MachineName);
                        message.AppendLine("</br>");
                        message.AppendLine("</span>");
                    }
                    return;
                }
                if (item.detailInfo == null)
                {
                }
            }
            catch (Exception ex)
            {
                
            }
        }
        #endregion
        /// <summary>
        /// Maps a local colour name to the mall's colour code by testing substrings in a fixed
        /// order and returning the code of the first match, so the order is part of the mapping.
        /// Two-character terms are tested before the single characters they contain: "杏米色" returns
        /// "6" from 杏米 before 杏 ("18") or 米 ("1") is tried, and 肤裸 wins over 肤. A name that matches
        /// nothing gets "7", the same code as 黑. A null colorName throws on Contains.
        /// </summary>
        public string getMOMOColorID(string colorName)
        {
            if (colorName.Contains("萤光"))
            {
                return "22";
            }
            else if (colorName.Contains("渐层"))
            {
                return "21";
            }
            else if (colorName.Contains("肤裸"))
            {
                return "16";
            }
            else if (colorName.Contains("卡其"))
            {
                return "12";
            }
            else if (colorName.Contains("杏米"))
            {
                return "6";
            }
            else if (colorName.Contains("银"))
            {
                return "2";
            }
            else if (colorName.Contains("紫"))
            {
                return "3";
            }
            else if (colorName.Contains("金"))
            {
                return "4";
            }else if (colorName.Contains("绿"))
            {
                return "5";
            }
            else if (colorName.Contains("黑"))
            {
                return "7";
            }            
            else if (colorName.Contains("粉"))
            {
                return "24";
            }
            else if (colorName.Contains("桃"))
            {
                return "14";
            }
            else if (colorName.Contains("红"))
            {
                return "8";
            }
            else if (colorName.Contains("肤"))
            {
                return "9";
            }
            else if (colorName.Contains("橘"))
            {
                return "11";
            }
            else if (colorName.Contains("灰"))
            {
                return "13";
            }
            else if (colorName.Contains("白"))
            {
                return "15";
            }
            else if (colorName.Contains("蓝"))
            {
                return "16";
            }
            else if (colorName.Contains("其他"))
            {
                return "17";
            }
            else if (colorName.Contains("杏"))
            {
                return "18";
            }
            else if (colorName.Contains("咖"))
            {
                return "19";
            }
            else if (colorName.Contains("黄"))
            {
                return "23";
            }
            else if (colorName.Contains("米"))
            {
                return "1";
            }
            else
            {
                return "7";
            }
        }

        /// <summary>
        /// Reads a style's mall attributes from the UMVGetProductPropertyBySite procedure for one
        /// language and site. It folds the rows into one Property per pmid, in order of first
        /// appearance, with chosenItemNo holding that pmid's option_optionid values joined by tabs.
        /// Example: rows (P1,a), (P2,c), (P1,b) give P1 with "a\tb" and P2 with "c". Each new pmid
        /// rescans the whole table, so the cost grows with the square of the row count.
        /// </summary>
        public List<MOMOAPI.Property> GetStyleAttributesShopee(string styleID, string lang,string site)
        {
            string LogDesc = string.Empty;

            string StrSql_UMVGetProductPropertyBySite = @"UMVGetProductPropertyBySite";

            List<SqlParameter> Paras = new List<SqlParameter>();
            // styleID is sent as fixed-length char(11), matching the 11-character style IDs used
            // in the rest of this class.
            Paras.Add(new SqlParameter("@styleID", SqlDbType.Char, 11) { Value = styleID });
            Paras.Add(new SqlParameter("@langID", SqlDbType.Char, 2) { Value = lang });
            Paras.Add(new SqlParameter("@site", SqlDbType.VarChar, 15) { Value = site });
            DataTable dt = Tiger.Common.DBClient.GetDBData(StrSql_UMVGetProductPropertyBySite, Paras.ToArray(),UMTools.tiger13eshopconn).Tables[0];
            List<MOMOAPI.Property> shopeepropList = new List<MOMOAPI.Property>();
            List<string> pmidList = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                string pmid = dr["pmid"].ToString();
                if (!pmidList.Contains(pmid))
                {
                    MOMOAPI.Property shopprop = new MOMOAPI.Property();
                    foreach (DataRow dr1 in dt.Rows)
                    {
                        if (dr1["pmid"].ToString() == pmid)
                        {
                            shopprop.indexNo = dr1["pmid"].ToString();
                            shopprop.chosenItemNo = shopprop.chosenItemNo+dr1["option_optionid"].ToString()+"\t";
                        }
                    }
                    // The current row always matches its own pmid, so at least one value ending in
                    // a tab was added and LastIndexOf finds that tab. Removing it and trimming
                    // leaves the values joined by single tabs.
                    int index = shopprop.chosenItemNo.LastIndexOf("\t");
                    shopprop.chosenItemNo = shopprop.chosenItemNo.Remove(index, 1);
                    shopprop.chosenItemNo = shopprop.chosenItemNo.Trim();
                    shopeepropList.Add(shopprop);
                    pmidList.Add(pmid);
                }
            }

            return shopeepropList;
        }

        /// <summary>
        /// MOMO上架
        /// </summary>
        /// <param name="promID"></param>
        /// <param name="errmsglist"></param>
        /// <param name="statlist"></param>
        /// <param name="promlist"></param>
        public void ShangJia(string promID, ref List<string> errmsglist, ref List<string> statlist, ref List<string> promlist)
        {
            // Changes the style's MOMO rows from ukunum 1 to 0 in the local table only; no mall
            // call is made. It reports success whatever number of rows changed, and appends one
            // entry to each list so the three indexes stay aligned. A null promID matches an empty
            // style in the query but is still added to promlist as null.
            string sql = "UPDATE  unskun  SET  ukunum = 0,modifytime = GETDATE()  WHERE  uksite='MOMO'   AND  ukunum = 1 AND  ukusty ='" + (promID ?? string.Empty).Replace("'", "''") + "'";
            Tiger.Common.DBClient.NonQuery(sql, UMTools.tiger13eshopconn);
            promlist.Add(promID);
            statlist.Add("成功");
            errmsglist.Add("");

        }

        /// <summary>
        /// MOMO下架
        /// </summary>
        /// <param name="promID"></param>
        /// <param name="errmsglist"></param>
        /// <param name="statlist"></param>
        /// <param name="promlist"></param>
        public void XiaJia(string promID, ref List<string> errmsglist, ref List<string> statlist, ref List<string> promlist)
        {
            // Reverse of ShangJia: flips rows from 0 to 1, which takes them out of what
            // AllUpdateOnhand and test read, and reports success in the same three aligned lists.
            string sql = "UPDATE  unskun  SET  ukunum = 1,modifytime = GETDATE()  WHERE  uksite='MOMO'   AND  ukunum = 0 AND  ukusty ='" + (promID ?? string.Empty).Replace("'", "''") + "'";
            Tiger.Common.DBClient.NonQuery(sql, UMTools.tiger13eshopconn);
            promlist.Add(promID);
            statlist.Add("成功");
            errmsglist.Add("");

        }

        #region 方法 updateItem(string styleID, ref List<string> errmsglist, ref List<string> statlist, ref List<string> stylelist)  商品修改
        /// <summary>
        /// 商品修改
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="errmsglist"></param>
        /// <param name="statlist"></param>
        /// <param name="stylelist"></param>
        public void updateItem(string styleID,ref List<string> errmsglist, ref List<string> statlist, ref List<string> stylelist)
        {
            // A 13-character ID is an 11-character style followed by a 2-character colour, and
            // limits the upload to that colour: "ABCDEFGHIJK07" gives the style "ABCDEFGHIJK" and
            // the colour "07". Any other length is used whole as the style, with all its colours.
            string colorPic = "";
            if (styleID.Length == 13)
            {
                colorPic = styleID.Substring(11);
                styleID = styleID.Substring(0, 11);
            }
            MOMOAPI.Product_AddMain item = new MOMOAPI.Product_AddMain();
            string posTitle = "";
            string errmsg = string.Empty;
            string errMsgReceiveTo = string.Empty;
            long SelbevoCategoryiID = 0;
            bool FlagNotIncludeAccount = false;
            string Posdesc = "";
            string desc1 = "";
            string desc2 = "";
            string desc3 = "";
            string desc11 = "";
            // Collects distinct size names and colour pairs in the order the SKUs arrive. Sizes
            // are taken from every SKU even when one colour is selected, so the size line lists
            // all sizes of the style.
            List<UmSkun> skunListAll = UMProductBLL.Instance.GetStyleShopee(styleID, MOMOSetting.UNION_MALL_ID);
            List<KeyValuePair<string,string>> colorList = new List<KeyValuePair<string,string>>();
            List<string> colorIDList = new List<string>();
            List<string> sizeIDList = new List<string>();
            foreach (var skun in skunListAll)
            {
                if(!sizeIDList.Contains(skun.SizeName))
                {
                    sizeIDList.Add(skun.SizeName);
                }
                if (!colorIDList.Contains(skun.ColorID))
                {
                    if(colorPic=="")
                    {
                        colorIDList.Add(skun.ColorID);
                        KeyValuePair<string, string> kv = new KeyValuePair<string, string>(skun.ColorID, skun.ColorName);
                        colorList.Add(kv);
                    }
                    else
                    {
                        if(colorPic==skun.ColorID)
                        {
                            colorIDList.Add(skun.ColorID);
                            KeyValuePair<string, string> kv = new KeyValuePair<string, string>(skun.ColorID, skun.ColorName);
                            colorList.Add(kv);
                        }
                    }
                }
            }
           
            // An empty default category becomes the marker 999, which fails the upload below. A
            // non-empty value must parse as a long or long.Parse throws, and the lookup runs twice
            // when it returns a value.
            SelbevoCategoryiID = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(MOMOSetting.UNION_MALL_ID_Stan, styleID) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(MOMOSetting.UNION_MALL_ID_Stan, styleID));


            if (SelbevoCategoryiID == 999)
            {
                string ErrMsg = styleID + "没有选择" + MOMOSetting.UNION_MALL_NAME + "业绩馆架";
                string RET = "上款失败";
                errmsglist.Add(ErrMsg);
                statlist.Add(RET);
                stylelist.Add(styleID);
                return;
            }

            
            // All categories the style is filed under for this mall; every one except the default
            // is sent as a repeat category.
            List<string> CategoryList = UMCategoryBLL.Instance.GetCategoryList(MOMOSetting.UNION_MALL_ID, styleID, 0);

            #region 基本資料
            if (string.IsNullOrEmpty(posTitle))
            {
                // The title comes from the SELBEVO name with its "SELBEVO_" prefix stripped. If
                // that is empty, the title head plus the style name is used.
                posTitle =UMProductBLL.Instance.GetstyleNameShopee(styleID, "SELBEVO").Replace("SELBEVO_", "");
            }
            if (string.IsNullOrEmpty(posTitle))
            {
                posTitle = UMProductBLL.Instance.GetStyleTitleHead(styleID) + " " + UMProductBLL.Instance.GetStyleName(styleID);
            }

           
            
            // The escaped title is what both supGoodsName_salePoint and the goods specification
            // carry.
            if(posTitle.Contains("&"))posTitle = posTitle.Replace("&", "&amp;");

            string origindetail = UMProductBLL.Instance.GetStyleDesc(styleID);
            string temp = "";
           // The TC description is preferred and CN is the fallback. Two fixed shop notices are
           // then cut out, and a description that is empty after that fails the upload.
           temp= UMProductBLL.Instance.GetStyleDescNew(styleID, "TC");
            
            if (string.IsNullOrEmpty(temp))
            {
                temp =UMProductBLL.Instance.GetStyleDescNew(styleID, "CN");
            }
            temp = temp.Replace("※門市價格和官網價格可能因活動週期有所不同。", "");
            temp = temp.Replace("『此款為Brightline 明線(BL)-樂森旗下休閒平價品牌』", "");
            if (string.IsNullOrEmpty(temp))
            {
                string ErrMsg = styleID + "没有选择" + MOMOSetting.UNION_MALL_NAME + "产品描述";
                string RET = "上款失败";
                errmsglist.Add(ErrMsg);
                statlist.Add(RET);
                stylelist.Add(styleID);
                return;
            }

            
            // A leading dash and the dash at the start of each later line are dropped. desc11 is
            // taken before "(T-shirt)" is removed, so detailInfo keeps that text while the short
            // content does not.
            if (temp.IndexOf('-') == 0)
            {
                temp = temp.Substring(1);
            }
            temp = temp.Replace("\n-", "\n");
             desc11 = temp;
            temp = temp.Replace("(T-shirt)", "");
                    
                    
            Posdesc = "";
            // Builds the short content text from the first three segments before "<br>". Text
            // left after the last marker is the last segment.
            for (int i = 0; i < 3 && temp != ""; i++)
            {
                int desclength = temp.IndexOf("<br>");
                if (desclength < 0) desclength = temp.Length;
                    
                // Segments longer than 15 characters are cut to their first 14, and a segment of
                // exactly 15 stays whole. Example: "abc<br>\r\ndefghijklmnopqrst" yields "abc" and
                // then "defghijklmnopq".
                if (temp.Substring(0, desclength).Length > 15)
                {
                    Posdesc = Posdesc + temp.Substring(0, desclength).Substring(0, 14) + "\r\n";
                }
                else
                {
                    Posdesc =Posdesc+temp.Substring(0, desclength)+"\r\n";
                }
                // Moves past the segment, the four characters of "<br>" and two more; in the
                // example above this skips "<br>\r\n". Math.Min keeps the start within the text,
                // so the last segment leaves temp empty and ends the loop.
                temp = temp.Substring(Math.Min(desclength + 6, temp.Length));

            }
            KeyValuePair<string, string> priceList = UMProductBLL.Instance.GetMoMoPrice(styleID);
            string outPrice = priceList.Value;
            string originPrice=priceList.Key;
            
          
                   
            item.supGoodsName_brand = "20160808155727161";
            // "SELBEVO" is removed from the sale-point name; the goods specification below puts
            // "SELBEVO " in front of the title itself.
            item.supGoodsName_salePoint = posTitle.Replace("SELBEVO", "");
            item.headline = "";
            item.content = Posdesc;
            item.detailInfo = desc11;
            item.mainCategoryCode = SelbevoCategoryiID.ToString();
            item.webBrandNo = "20160808155727161";
            item.buyPrice = (Convert.ToDouble(outPrice) * 0.85).ToString();
            item.salePrice = outPrice;
            item.custPrice =originPrice;
            
            #endregion
            #region 其它参数
            // Repeat categories leave out the default category, which is compared as the text of
            // its long value.
            List<MOMOAPI.repeatCategoryID> repeatCategoryIDList=new List<MOMOAPI.repeatCategoryID>();
            foreach (string category in CategoryList)
            {
                if (category != SelbevoCategoryiID.ToString())
                {
                    MOMOAPI.repeatCategoryID repeatCategoryID = new MOMOAPI.repeatCategoryID();
                    repeatCategoryID.repeatCategory = category;
                    repeatCategoryIDList.Add(repeatCategoryID);
                }
            }
            item.repeatCategoryList = repeatCategoryIDList;
            // Fixed values sent the same way for every style and colour; none of them comes from a
            // lookup.
            item.originCode = "0086";
            item.width = "10";
            item.height = "2";
            item.length = "20";
            item.weight = "0.2";
            item.hasAs = "無";
            item.asDays = "";
            item.asNote = "";
            item.saleUnit = "";
            item.isCommission = "否";
            item.isAcceptTravelCard = "否";
            item.trustBankCode = "";
            item.outplaceSeq = "S110-1010040003";
            item.saleNotice = "";
            item.ecEntpReturnSeq = "";
            item.agreed_delivery_yn = "";
            item.isPrompt = "否";
            item.goodsType = "01";
            item.temperatureType = "常溫";
            item.isIncludeInstall = "否";
            item.recycleItem = "";
            item.isGift = "否";
            item.isECWarehouse = "否";
            item.drugGoodsCode = "";
            item.comments = "";
            item.isPointReachDate = "否";
            item.routeMainGroup = "";
            item.routeSubGroup = "";
            item.routeBranchName = "";
            item.etkPromoSdate = "";
            item.etkPromoEdate = "";
            item.outplaceSeqRtn = "";
            item.giftDesc = "";
            #endregion
            #region
            // Sizes are joined with semicolons, so S, M and L give "S;M;L". With no SKUs the
            // string is empty and Remove throws ArgumentOutOfRangeException, ending the call with
            // no list entries.
            string size = "";
            
            foreach (string str in sizeIDList)
            {
                size = size + str + ";";
            }
            size = size.Remove(size.Length - 1, 1); 
            List<MOMOAPI.Property> shopeepropList = GetStyleAttributesShopee(styleID, "SC", MOMOSetting.UNION_MALL_ID_Stan);
            // Missing attributes fail the upload, except for category 1305300203, which is also
            // the category that gets no colour attribute below.
            if (shopeepropList.Count == 0 && SelbevoCategoryiID!=1305300203)
            {
                string ErrMsg = styleID + "没有选择" + MOMOSetting.UNION_MALL_NAME + "属性";
                string RET = "上款失败";
                errmsglist.Add(ErrMsg);
                statlist.Add(RET);
                stylelist.Add(styleID);
                return;
            }
            #endregion
            #region skun
            string fabric = "";
            fabric = UMProductBLL.Instance.Getfabric(styleID);
            // The same item is reused for every colour. Each pass overwrites the colour-dependent
            // fields before submitting, and each colour gets its own entry in the three result
            // lists, keyed as style plus colour.
            foreach (KeyValuePair<string, string> colorKVP in colorList)
            {
                // indexList is rebuilt from a copy of the attribute list on each pass, so colour
                // attributes from earlier colours do not pile up; for category 1305300203 it is
                // never assigned in this loop.
                if (SelbevoCategoryiID != 1305300203)
                {
                    MOMOAPI.Property shopee = new MOMOAPI.Property();
                    shopee.indexNo = "20171226055823094";
                    shopee.chosenItemNo = getMOMOColorID(colorKVP.Value);
                    item.indexList = new List<MOMOAPI.Property>(shopeepropList);
                    item.indexList.Add(shopee);
                }
                // batchSupNo is the eight-character prefix plus colour; it is both the batch
                // number sent and the name key CreateZip uses.
                item.batchSupNo = styleID.Substring(0, 8) + colorKVP.Key;
                item.supGoodsName_serial = colorKVP.Key + " " + colorKVP.Value;
                // Lists brand, item number, title with colour, every size, and fabric only when
                // Getfabric returns text, followed by fixed return and colour notes.
                string goodsSpec = "◆品牌:SELBEVO\r\n";
                goodsSpec = goodsSpec + "◆貨號:" + styleID.Substring(0, 8) + colorKVP.Key + "\r\n";
                goodsSpec = goodsSpec + "◆品名:SELBEVO " + posTitle + "(" + colorKVP.Key + " " + colorKVP.Value + ")\r\n";
                goodsSpec = goodsSpec + "◆尺寸:" + size + "\r\n";
                if(!string.IsNullOrEmpty(fabric))
                {
                    goodsSpec = goodsSpec + "◆成分:" + fabric + "\r\n";
                }
                goodsSpec += "\r\n";
                goodsSpec += "◆SELBEVO官方旗艦館僅提供退貨服務，如需更換尺寸請您退貨後重新訂購。\r\n◆產品顏色因每台螢幕顏色的不同，多少會有些微色差，以實品為主.。\r\n◆退貨條件：商品有如需退換貨請保持商品完整，商品必須為『全新未經使用』狀態且完整包裝（包含購買商品、附件、贈品等)";

                

                item.goodsSpec = goodsSpec;
                item.colSeq1 = "004";
                item.colSeq2 = "001";
                List<MOMOAPI.itemDetail> itemDetialList = new List<MOMOAPI.itemDetail>();
                // Only SKUs of this colour with stock above zero are listed, each numbered prefix
                // plus colour plus SizeID; a colour with no stock is still submitted, with an
                // empty list.
                foreach (UmSkun skun in skunListAll)
                {
                    if (skun.Onhand > 0)
                    {
                        if (skun.ColorID == colorKVP.Key)
                        {
                            MOMOAPI.itemDetail itemDetail = new MOMOAPI.itemDetail();
                            itemDetail.entpGoodsNo = styleID.Substring(0, 8) + colorKVP.Key + skun.SizeID;
                            itemDetail.colDetail1 = skun.ColorName;
                            itemDetail.colDetail2 = skun.SizeName;
                            itemDetail.prepareQty = skun.Onhand.ToString();
                            itemDetail.internationalNo = "";
                            itemDetialList.Add(itemDetail); 
                        }
                    }
                }
                // CreateZip runs before submission. An exception from it or from the API call ends
                // updateItem with no entry for this colour and no attempt at any later colour.
                string imgPath = CreateZip(item.batchSupNo,colorKVP.Key);


                item.singleItemList = itemDetialList;

                string json = ChangeObjectTojson(item);
                string result = MOMOAPI.Instance.AddItemNew(json, imgPath);
                JObject oAddJson = JObject.Parse(result);
                JObject order = (JObject)oAddJson["resultInfo"];
                // A resultInfo.failCnt of "0" means success; any other count records the raw
                // response text as the error message.
                string failcount = order["failCnt"].ToString();
                if (failcount == "0")
                {
                    string ErrMsg = "请检查价格为："+item.salePrice;
                    string RET = "提报成功";
                    errmsglist.Add(ErrMsg);
                    statlist.Add(RET);
                    stylelist.Add(styleID + colorKVP.Key);
                }
                else
                {
                    string ErrMsg = result;
                    string RET = "上款失败";
                    errmsglist.Add(ErrMsg);
                    statlist.Add(RET);
                    stylelist.Add(styleID + colorKVP.Key);
                }
            }
           
            #endregion
        }
        #endregion

        
        /// <summary>
        /// Serialises with DataContractJsonSerializer, so the object's type must be one that
        /// serialiser can write. The whole stream is copied into an array and decoded as UTF-8.
        /// </summary>
        public static string ChangeObjectTojson(object obj)
        {
            System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(obj.GetType());
            MemoryStream stream = new MemoryStream();
            serializer.WriteObject(stream, obj);
            byte[] dataBytes = new byte[stream.Length];
            stream.Position = 0;
            stream.Read(dataBytes, 0, (int)stream.Length);
            return System.Text.Encoding.UTF8.GetString(dataBytes);
        }
        #region 方法 DownLoadSKU()下载MOMO商品号
        /// <summary>
        /// Queries goods with every filter empty and stores each ENTP_GOOD_NO and GOODS_CODE pair
        /// with flag "1", the same flag UpdateStyleInvy uses for its second query.
        /// </summary>
        public void DownLoadSKU()
        {
            Log(MOMOSetting.UNION_MALL_NAME + "开始下载商品编码");
            List<MOMOAPI.Product_GetMain_Simple> GoodsList = new List<MOMOAPI.Product_GetMain_Simple>();

            GoodsList = MOMOAPI.Instance.Product_queryGoodsBasicData("", "", "", "");
            for (int i = 0; i < GoodsList.Count; i++)
            {
                UMProductBLL.Instance.SaveYahooSkunTiger13(MOMOSetting.UNION_MALL_ID,GoodsList[i].ENTP_GOOD_NO.ToString() , GoodsList[i].GOODS_CODE, "1");
            }
        }
        #endregion

        #region 方法 AllUpdateOnhand()所有库存同步
        /// <summary>
        /// Syncs each distinct ukgsty among MOMO rows whose ukunum is 0. An exception for one style
        /// is swallowed so that later styles still run, and UpdateOnhand then ignores values that
        /// are not 11 or 15 characters long.
        /// </summary>
        public void AllUpdateOnhand()
        {
            string sql = "SELECT DISTINCT  ukgsty FROM  unskun  WHERE uksite = 'MOMO' and   ukunum = 0 ";

            DataTable dt = Tiger.Common.DBClient.GetDBData(sql, UMTools.tiger13eshopconn).Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                string style = dr["ukgsty"].ToString();

                try
                {
                    UpdateOnhand(style);
                }
                catch (Exception ex)
                {
                }
            }
        }
        #endregion

        /// <summary>
        /// For each distinct ukusty among MOMO rows with ukunum 0, calls cynetraCheckSkuFunc with
        /// the trimmed value and collects the non-empty replies; a value whose call throws is
        /// skipped.
        /// </summary>
        public List<string> test()
        {
            string sql = " SELECT DISTINCT  ukusty FROM  unskun  WHERE uksite = 'MOMO' and   ukunum = 0";

            DataTable dt = Tiger.Common.DBClient.GetDBData(sql, UMTools.tiger13eshopconn).Tables[0];
            List<string> result = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                string item = dr["ukusty"].ToString();
                try
                {
                   string re= MOMOAPI.Instance.cynetraCheckSkuFunc(item.Trim(), "", "", "");
                   if(!string.IsNullOrEmpty(re))
                   {
                       result.Add(re);
                   }
                }
                catch (Exception ex)
                {

                }

            }
            return result;
        }
     
       

        #region 方法 UpdateStyleInvy(string style, string errmsg)  按款来同步库存
        /// <summary>
        /// 按款来同步库存
        /// </summary>
        /// <param name="style"></param>
        /// <param name="errmsg"></param>
        public void UpdateStyleInvy(string style, string errmsg)
        {
            // Cuts the ID to 11 characters, so callers must pass at least 11. errmsg is a value
            // parameter: text appended to it here stays local, and outcomes reach the caller only
            // through the log.
            style = style.Substring(0, 11);
            int New_oumnum = 0; int NewOnHandQty = 0;
            string chg_flag = string.Empty;
            Log("款号：" + style + "==>>" + MOMOSetting.UNION_MALL_NAME + "开始库存更新", "");
            //下载编码
            try
            {
                List<MOMOAPI.Product_GetMain_Simple> GoodsList = new List<MOMOAPI.Product_GetMain_Simple>();

                // Refreshes the stored mall codes for the eight-character prefix before syncing.
                // Results of the "00" query are saved with flag "0", then results of the "11"
                // query not already seen are saved with flag "1", so a code returned by both keeps
                // "0". A failure here is logged, and syncing goes on with whatever is stored.
                GoodsList = MOMOAPI.Instance.Product_queryGoodsBasicData("", "", style.Substring(0, 8), "00");
                List<string> numberList = new List<string>();

                for (int i = 0; i < GoodsList.Count; i++)
                {

                    numberList.Add(GoodsList[i].ENTP_GOOD_NO);
                    UMProductBLL.Instance.SaveYahooSkunTiger13(MOMOSetting.UNION_MALL_ID, GoodsList[i].ENTP_GOOD_NO.ToString(), GoodsList[i].GOODS_CODE, "0");

                }

                GoodsList = new List<MOMOAPI.Product_GetMain_Simple>();
                GoodsList = MOMOAPI.Instance.Product_queryGoodsBasicData("", "", style.Substring(0, 8), "11");
                for (int i = 0; i < GoodsList.Count; i++)
                {
                    if (numberList.IndexOf(GoodsList[i].ENTP_GOOD_NO) >= 0)
                    {
                        continue;
                    }

                    numberList.Add(GoodsList[i].ENTP_GOOD_NO);
                    UMProductBLL.Instance.SaveYahooSkunTiger13(MOMOSetting.UNION_MALL_ID, GoodsList[i].ENTP_GOOD_NO.ToString(), GoodsList[i].GOODS_CODE, "1");
                }
            }
            catch (Exception ex)
            {
                Log("款号：" + style + "==>>" + MOMOSetting.UNION_MALL_NAME + "下载商品编码出错，继续更新库存", "");
            }


            DataSet ds_style = new DataSet();
            // A null result means the style is not listed for this mall. Otherwise table 0 holds
            // one row per product with prodid, and table 1 holds the SKU rows with ssku and onhd;
            // both are copied before use.
            ds_style = UMProductBLL.Instance.GetStyleWSInvy_TWII(style, MOMOSetting.UNION_MALL_ID);
            if (ds_style == null)
            {
                errmsg = errmsg + style + "在" + MOMOSetting.UNION_MALL_NAME + "没有上款";
                Log(style + "在" + MOMOSetting.UNION_MALL_NAME + "没有上款", "F");
                return;
            }
            DataTable dt_sty = ds_style.Tables[0].Copy();
            DataTable dtskun = ds_style.Tables[1].Copy();
            try
            {
                // hasSearchList spans all products of the style, so a SKU handled under one prodid
                // counts as searched under any later one.
                List<string> hasSearchList = new List<string>();
                //以后端款号来循环
                foreach (DataRow dr in dt_sty.Rows)
                {
                    NewOnHandQty = 0; New_oumnum = 0; chg_flag = "";
                    //得到MOMO的库存
                    List<MOMOAPI.Product_GetMain> GoodsQtyList = new List<MOMOAPI.Product_GetMain>();
                    // For each product, the mall quantities are fetched along with the SKU list
                    // recorded locally for that prodid through getSkuFromMOMOID.
                    GoodsQtyList = MOMOAPI.Instance.Product_QueryGoodsQty(dr["prodid"].ToString().Trim(), "", "", "", "", "", "", "", "");
                    List<string> oldNumberList = getSkuFromMOMOID(dr["prodid"].ToString().Trim());
                    for (int j = 0; j < GoodsQtyList.Count; j++)
                    {
                        NewOnHandQty = 0; New_oumnum = 0;
                        // SKUs are matched on ssku only; zero matching rows or several fall to the
                        // else branch.
                        DataRow[] drs = dtskun.Select("ssku='" + GoodsQtyList[j].ENTP_GOODS_NO.Trim() + "'");
                        if (drs.Length == 1)
                        {
                            // An empty onhd counts as 0, and a negative one is raised to 0. The
                            // amount sent is local minus mall quantity: local 5 with mall 8 sends
                            // -3, and local -2 with mall 3 also sends -3.
                            NewOnHandQty = int.Parse(drs[0]["onhd"].ToString() == "" ? "0" : drs[0]["onhd"].ToString());
                            if (NewOnHandQty < 0) NewOnHandQty = 0;
                            New_oumnum = NewOnHandQty - int.Parse(GoodsQtyList[j].ORDER_COUNSEL_QTY);
                            hasSearchList.Add(GoodsQtyList[j].ENTP_GOODS_NO);
                        }
                        else
                        {
                            // A mall SKU with no single local row, and not in the list from
                            // getSkuFromMOMOID, is driven to zero by sending minus its mall
                            // quantity, once: it counts as searched, so the second pass skips it.
                            // SKUs in that list are left unchanged.
                            if(!oldNumberList.Contains(GoodsQtyList[j].ENTP_GOODS_NO))
                            {
                                New_oumnum = 0 - Convert.ToInt32(GoodsQtyList[j].ORDER_COUNSEL_QTY.ToString());
                                hasSearchList.Add(GoodsQtyList[j].ENTP_GOODS_NO);
                            }
                        }
                        // A zero difference is logged as unchanged and makes no API call; any
                        // other value is sent as the change amount, together with the mall's
                        // current quantity.
                        if (New_oumnum > 0) chg_flag = "add";
                        else if (New_oumnum < 0)
                        { chg_flag = "del"; }
                        else
                        {
                            Log(GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存没有变化!数量为：" + NewOnHandQty.ToString(), "");
                            continue;
                        }
                        // A false reply is logged as a failure and an exception is caught here, so
                        // one SKU's failure does not stop the rest of the product.
                        try
                        {
                            Log(GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存更新开始", "");

                            //开始更新库存
                            if (MOMOAPI.Instance.Product_changeGoodsQty(GoodsQtyList[j].GOODS_CODE, GoodsQtyList[j].GOODS_NAME, GoodsQtyList[j].GOODSDT_CODE, GoodsQtyList[j].GOODSDT_INFO, GoodsQtyList[j].ORDER_COUNSEL_QTY, New_oumnum.ToString(), GoodsQtyList[j].BALJU_CHG_FLAG))
                                Log(GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存更新成功!数量为：" + NewOnHandQty.ToString(), "");
                            else
                            {
                                errmsg = errmsg + GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存更新失败";
                                Log(GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存更新失败", "F");
                            }
                        }
                        catch (Exception ex)
                        {
                            errmsg = errmsg + GoodsQtyList[j].GOODSDT_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "更新库存失败==>>" + ex.ToString();
                            Log(GoodsQtyList[j].GOODSDT_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "更新库存失败==>>" + ex.ToString(), "F");
                        }
                    }
                    // A second pass over SKUs that the first pass did not search. Those not in
                    // the old list are zeroed.
                    for (int j = 0; j < GoodsQtyList.Count; j++)
                    {
                        if (!hasSearchList.Contains(GoodsQtyList[j].ENTP_GOODS_NO))
                        {
                            if(!oldNumberList.Contains(GoodsQtyList[j].ENTP_GOODS_NO))
                            {
                                New_oumnum = 0 - Convert.ToInt32(GoodsQtyList[j].ORDER_COUNSEL_QTY.ToString());
                                if (New_oumnum > 0) chg_flag = "add";
                                else if (New_oumnum < 0)
                                { chg_flag = "del"; }
                                else
                                {
                                    Log(GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存没有变化!数量为：" + NewOnHandQty.ToString(), "");
                                    continue;
                                }
                                try
                                {
                                    Log(GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存更新开始", "");

                                    //开始更新库存
                                    if (MOMOAPI.Instance.Product_changeGoodsQty(GoodsQtyList[j].GOODS_CODE, GoodsQtyList[j].GOODS_NAME, GoodsQtyList[j].GOODSDT_CODE, GoodsQtyList[j].GOODSDT_INFO, GoodsQtyList[j].ORDER_COUNSEL_QTY, New_oumnum.ToString(), GoodsQtyList[j].BALJU_CHG_FLAG))
                                        Log(GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存更新成功!数量为：" + NewOnHandQty.ToString(), "");
                                    else
                                    {
                                        errmsg = errmsg + GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存更新失败";
                                        Log(GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存更新失败", "F");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    errmsg = errmsg + GoodsQtyList[j].GOODSDT_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "更新库存失败==>>" + ex.ToString();
                                    Log(GoodsQtyList[j].GOODSDT_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "更新库存失败==>>" + ex.ToString(), "F");
                                }
                            }
                        }
                    }
                    // Logged once per product row, not once per style.
                    Log(style + MOMOSetting.UNION_MALL_NAME + "库存更新结束", "");

                }
            }
            catch (Exception ex)
            {
                // An exception outside the per-SKU try, such as a non-numeric mall quantity, stops
                // the remaining products of the style and is only logged.
                Log(style + MOMOSetting.UNION_MALL_NAME + "库存更新出错:" + ex.ToString(), "");
            }
            return;
        }
        #endregion
        /// <summary>
        /// Runs the MOMO_GetSkuListByproid procedure for site MOMO and one prodid and returns its
        /// ukusku values in row order; an empty result gives an empty list.
        /// </summary>
        public List<string> getSkuFromMOMOID(string prodid)
        {
            string sql = "MOMO_GetSkuListByproid 'MOMO','" + (prodid ?? string.Empty).Replace("'", "''") + "'";
            DataTable dt = Tiger.Common.DBClient.GetDBData(sql, UnionMallBll.UMTools.tiger13eshopconn).Tables[0];
            List<string> styleList = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                string ukusku = dr["ukusku"].ToString();
                styleList.Add(ukusku);
            }
            return styleList;
        }

        #region 方法 UpdateSkuInvy(string skuID, string errmsg) 更新SKU库存
        /// <summary>
        /// 更新SKU库存
        /// </summary>
        /// <param name="skuID"></param>
        /// <param name="errmsg"></param>
        public void UpdateSkuInvy(string skuID, string errmsg)
        {

            int New_oumnum = 0; int NewOnHandQty = 0;
            string chg_flag = string.Empty;

            // Takes the style from the first 11 characters of the SKU. For every SKU row whose
            // skun equals skuID, it fetches the mall quantities of that row's product and syncs
            // every SKU of that product, not only the one requested.
            string style = skuID.Substring(0, 11);
            Log("款号：" + style + "==>>" + MOMOSetting.UNION_MALL_NAME + "开始库存更新", "");

            DataSet ds_style = new DataSet();
            ds_style = UMProductBLL.Instance.GetStyleWSInvy_TWII(style, MOMOSetting.UNION_MALL_ID);
            if (ds_style == null)
            {
                errmsg = errmsg + style + "在" + MOMOSetting.UNION_MALL_NAME + "没有上款";
                Log(style + "在" + MOMOSetting.UNION_MALL_NAME + "没有上款", "F");
            }
            else
            {
                DataTable dt_sty = ds_style.Tables[0].Copy();
                DataTable dtskun = ds_style.Tables[1].Copy();
                foreach (DataRow dr in dtskun.Rows)
                {
                    if (skuID == dr["skun"].ToString())
                    {
                        NewOnHandQty = 0; New_oumnum = 0; chg_flag = "";
                        //得到MOMO的库存
                        List<MOMOAPI.Product_GetMain> GoodsQtyList = new List<MOMOAPI.Product_GetMain>();
                        GoodsQtyList = MOMOAPI.Instance.Product_QueryGoodsQty(dr["prodid"].ToString().Trim(), "", "", "", "", "", "", "", "");
                        for (int j = 0; j < GoodsQtyList.Count; j++)
                        {
                            // Here a match needs both prodid and ssku. A mall SKU without exactly
                            // one match is driven to zero by sending minus its mall quantity, with
                            // no exemption list as in UpdateStyleInvy.
                            DataRow[] drs = dtskun.Select("prodid='" + GoodsQtyList[j].GOODS_CODE.Trim() + "' and ssku='" + GoodsQtyList[j].ENTP_GOODS_NO.Trim() + "'");
                            if (drs.Length == 1)
                            {
                                NewOnHandQty = int.Parse(drs[0]["onhd"].ToString() == "" ? "0" : drs[0]["onhd"].ToString());
                                if (NewOnHandQty < 0) NewOnHandQty = 0;
                                New_oumnum = NewOnHandQty - int.Parse(GoodsQtyList[j].ORDER_COUNSEL_QTY);
                            }
                            else
                            {
                                New_oumnum = 0 - Convert.ToInt32(GoodsQtyList[j].ORDER_COUNSEL_QTY.ToString());
                            }

                            // As in UpdateStyleInvy, a zero difference is logged and skipped
                            // without an API call.
                            if (New_oumnum > 0) chg_flag = "add";
                            else if (New_oumnum < 0)
                            { chg_flag = "del"; }
                            else
                            {
                                Log(GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存没有变化!数量为：" + NewOnHandQty.ToString(), "");
                                continue;
                            }
                            try
                            {
                                Log(GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存更新开始", "");

                                //开始更新库存
                                if (MOMOAPI.Instance.Product_changeGoodsQty(GoodsQtyList[j].GOODS_CODE, GoodsQtyList[j].GOODS_NAME, GoodsQtyList[j].GOODSDT_CODE, GoodsQtyList[j].GOODSDT_INFO, GoodsQtyList[j].ORDER_COUNSEL_QTY, New_oumnum.ToString(), GoodsQtyList[j].BALJU_CHG_FLAG))
                                    Log(GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存更新成功!数量为：" + NewOnHandQty.ToString(), "");
                                else
                                {
                                    errmsg = errmsg + GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存更新失败";
                                    Log(GoodsQtyList[j].GOODS_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "库存更新失败", "F");
                                }
                            }
                            catch (Exception ex)
                            {
                                errmsg = errmsg + GoodsQtyList[j].GOODSDT_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "更新库存失败==>>" + ex.ToString();
                                Log(GoodsQtyList[j].GOODSDT_CODE.Trim() + "( " + GoodsQtyList[j].GOODSDT_CODE.Trim() + ")在" + MOMOSetting.UNION_MALL_NAME + "更新库存失败==>>" + ex.ToString(), "F");
                            }
                        }
                        // There is no outer try here, so a parse failure outside the per-SKU try
                        // goes up to the caller.
                        Log(style + MOMOSetting.UNION_MALL_NAME + "库存更新结束", "");

                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Strips angle brackets from the message so it cannot open or close tags in the HTML body.
        /// It wraps the text with the title, current user and machine name, then sends it to the
        /// addresses GetEmailRole returns for roles F, T and C, passed in that order.
        /// </summary>
        public void SendMail(string Title, string Message)
        {
            #region mail

            Message = Message.Replace("<", "");
            Message = Message.Replace(">", "");
            
            System.Text.StringBuilder message = new System.Text.StringBuilder();
            message.AppendLine("<span>" + Title + ":");
            message.AppendLine("</br>");
            message.AppendLine("出错信息:");
            message.AppendLine("</br>");
            message.AppendLine(Message);
            message.AppendLine("</br>");
            message.AppendLine("操作人:" + Environment.UserName);
            message.AppendLine("</br>");
            message.AppendLine("操作机号:" + Environment.MachineName);
            message.AppendLine("</br>");
            message.AppendLine("</span>");
            string Detail = message.ToString();
           
            
            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(MOMOSetting.UNION_MALL_ID, "F"),
                Tools.Instance.GetEmailRole(MOMOSetting.UNION_MALL_ID, "T"),
                Tools.Instance.GetEmailRole(MOMOSetting.UNION_MALL_ID, "C"), Title, Detail);
            #endregion
        }

        /// <summary>
        /// Plain key and value pair, used for the gshopID field in AddItem.
        /// </summary>
        public class MOMOFile
        {
            public string Key;
            public string Value;
            public MOMOFile() { }
            public MOMOFile(string key, string value)
            {
                this.Key = key;
                this.Value = value;
            }
        }
    }
}
