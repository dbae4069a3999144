/*
 * Pushes styles and stock from the internal product data to the Yahoo mall supplier API, and pulls
 * the mall's product list back into the local SKU mapping. Listing works per color: UploadProduct
 * validates category, spec table, price, description and title, then for each color creates a
 * proposal, uploads images under the returned proposal id, posts the merchandise JSON, submits it
 * and records the proposal in the database. Stock sync reads local on-hand figures, asks the API
 * for its quantity per mall product id and sends only the difference. Every API helper follows the
 * same order: encrypt the JSON body, take a timestamp, sign the cipher text with it, then POST all
 * three together. Many sync members of the class throw NotSupportedException, so callers reaching
 * them fail at once rather than doing nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallBll;
using Tiger.Common;
using System.Drawing;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using System.Net;

namespace UnionMallSync.YahooMall
{
    /// <summary>
    /// The working paths are UploadProduct with the three result lists, UpdateOnhand(string) with
    /// the stock helpers, ImportIID, and GetYahooAllItem. Many of the other public members only
    /// throw NotSupportedException.
    /// </summary>
    public class YahooMallProduct : Handler, ISyncProduct
    {

        //不再使用
        public void DownloadSku()
        {
            // A caller going through ISyncProduct gets NotSupportedException from this member, so
            // any batch that calls it for this mall stops at this point.
            throw new NotSupportedException();
        }

        //方法没有使用到
        public void DownloadSku(string type)
        {
            throw new NotSupportedException();
        }

        #region 免运降价之差额退款
        /// <summary>
        /// 不再使用yahoo直接降价
        /// </summary>
        public void FreeShipping()
        {
            throw new NotSupportedException();
        }


        //不再使用yahoo直接降价
        public void FreeShipping(string styleID)
        {
            throw new NotSupportedException();
        }

        #endregion

        //不再使用
        public string GetHtml(string styleID)
        {
            throw new NotSupportedException();
        }

        public string GetImgUrl(string filename, string name)
        {
            throw new NotSupportedException();
        }

        public System.Collections.IDictionary GetStylItem(string styleID)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 物流方式
        /// </summary>
        public void Shipping()
        {
            throw new NotSupportedException();
        }

        //不再使用
        public void Shipping(string styleID)
        {
            throw new NotSupportedException();
        }


        //不再使用
        public void UpdateCategory(string styleID)
        {
            throw new NotSupportedException();
        }

        //不再使用
        public void UpdateDesc()
        {
            throw new NotSupportedException();
        }

        //不再使用
        public void UpdateDesc(string styleID)
        {
            throw new NotSupportedException();
        }

        //已经停用
        public void UpdateImage(string styleID)
        {
            throw new NotSupportedException();
        }

        //已经停用
        public void UpdateImageByProp()
        {
            throw new NotSupportedException();
        }

        public void UpdateImageByProp(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UpdateOnhand()
        {
            // Only the per-style overload below performs a stock sync. This form throws, so
            // callers have to pass style ids one at a time.
            throw new NotSupportedException();
        }


        public void UpdateOnhand(string styleID)
        {
            // errmsg collects per-SKU failures from UpdateStyleInvy through ref. This overload
            // neither returns nor logs it, so failure details reach only the log calls and
            // SaveInvyLog entries made inside that method.
            string errmsg = string.Empty;
            // Only ids of 11 or 15 characters are synced, and both lengths go to the same call,
            // which cuts the id to its first 11 characters. A 15-character id therefore syncs the
            // style named by its first 11 characters. Any other length returns without doing
            // anything.
            if (styleID.Length == 11)
            {
                UpdateStyleInvy(styleID, ref errmsg);
            }
            else if (styleID.Length == 15)
            {
                UpdateStyleInvy(styleID, ref errmsg);
            }
        }


        //目前没有实现的方法 价格不修改
        public void UpdatePrice()
        {
            throw new NotSupportedException();
        }
        //目前没有实现的方法
        public void UpdatePrice(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UpdateProperties(string styleID)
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
        //yahoo重写此方法
        public void UploadProduct(string styleID, ref List<string> errmsglist, ref List<string> statlist, ref List<string> stylelist)
        {
            // A 13-character id is split into an 11-character style and a 2-character color code.
            // For example, eleven characters followed by 05 give colorId 05 and restrict the
            // upload to that color. An id of any other length uploads every color found and keeps
            // styleID whole.
            string colorId = "";
            if (styleID.Length == 13)
            {
                colorId = styleID.Substring(11);
                styleID = styleID.Substring(0, 11);
            }
            // Returns one row per SKU of the style, carrying color, size and on-hand. Everything
            // built below, from the color list to the merchandise entries, comes from this list.
            // An empty list ends the call with a single failure entry.
            List<UmSkun> list = UMProductBLL.Instance.GetStyleShopee(styleID, YahooMallSetting.UNION_MALL_ID);  //获得款式库存数量,获得sku

            // Distinct colors kept in first-seen order. colorList pairs each color id with its
            // display name, and colorIdList is the membership check that keeps duplicates out when
            // several sizes share a color.
            List<KeyValuePair<string, string>> colorList = new List<KeyValuePair<string, string>>();
            List<string> colorIdList = new List<string>();
            foreach (UmSkun skun in list)
            {
                if (!colorIdList.Contains(skun.ColorID))
                {
                    if (colorId == "")
                    {
                        colorIdList.Add(skun.ColorID);
                        KeyValuePair<string, string> kv = new KeyValuePair<string, string>(skun.ColorID, skun.ColorName);
                        colorList.Add(kv);
                    }
                    else {
                        // When a color is requested, only the first SKU matching it is taken and
                        // the loop stops, so colorList holds at most one entry. A color id that no
                        // SKU carries leaves colorList empty; if every check below then passes,
                        // the per-color loop adds no result entries at all.
                        if (colorId == skun.ColorID)
                        {
                            colorIdList.Add(skun.ColorID);
                            KeyValuePair<string, string> kv = new KeyValuePair<string, string>(skun.ColorID, skun.ColorName);
                            colorList.Add(kv);
                            break;
                        }
                    }
                }
            }
            // Each validation failure and each processed color append one entry to errmsglist,
            // statlist and stylelist together. This keeps the three lists index-aligned: the
            // message, the status text, and the style or style-plus-color it refers to.
            if (list.Count > 0)
            {

                // The default category is looked up twice. An empty result becomes the sentinel
                // 999, which the next check treats as no category chosen. A non-numeric result
                // makes int.Parse throw out of the method.
                int itemCategory = int.Parse((UMCategoryBLL.Instance.GetItemDefaultCategory(YahooMallSetting.UNION_MALL_ID, styleID) == string.Empty) ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(YahooMallSetting.UNION_MALL_ID, styleID));
                if (itemCategory == 999)
                {
                    Log(styleID.Substring(0, 11) + "没有选择" + YahooMallSetting.UNION_MALL_NAME + "Category", "");
                    string errmesg = styleID.Substring(0, 11) + "没有选择" + YahooMallSetting.UNION_MALL_NAME + "Category";
                    string yes = "上款失败";
                    errmsglist.Add(errmesg);
                    statlist.Add(yes);
                    stylelist.Add(styleID);
                }
                else
                {
                    int propose;
                    int itemSpecId = 0;
                    // The spec-table setting is read under the rule site id and must be two
                    // numbers joined by P. For example, 12P345 yields propose 12 and itemSpecId
                    // 345. Null, empty or P-less text fails the style, and int.Parse throws if
                    // either part is not numeric.
                    string s = UMCategoryBLL.Instance.GetItemDefaultCategory(YahooMallSetting.UNION_MALL_IDRule, styleID);
                    if (string.IsNullOrEmpty(s) || !s.Contains("P"))
                    {
                        Log(styleID.Substring(0, 11) + "没有选择" + YahooMallSetting.UNION_MALL_NAME + "规格表", "");
                        string errmesg = styleID.Substring(0, 11) + "没有选择" + YahooMallSetting.UNION_MALL_NAME + "规格表";
                        string yes = "上款失败";
                        errmsglist.Add(errmesg);
                        statlist.Add(yes);
                        stylelist.Add(styleID);
                    }
                    else
                    {
                        string[] strArray = s.Split(new char[] { 'P' });
                        propose = int.Parse(strArray[0]);
                        itemSpecId = int.Parse(strArray[1]);
                        // The style's top-level category, read with the same 999 sentinel for
                        // empty, must equal the number before P. An itemSpecId of 0 is rejected as
                        // well; when valid, that value becomes the cluster id sent with the
                        // merchandise.
                        int checkCategory = int.Parse((UMCategoryBLL.Instance.GetTopCategory(YahooMallSetting.UNION_MALL_ID, styleID, 0) == string.Empty) ? "999" : UMCategoryBLL.Instance.GetTopCategory(YahooMallSetting.UNION_MALL_ID, styleID, 0));
                        if (checkCategory != propose || itemSpecId == 0)
                        {
                            Log(styleID.Substring(0, 11) + "没有选择" + YahooMallSetting.UNION_MALL_NAME + "Category", "");
                            string errmesg = styleID.Substring(0, 11) + "规格表和商品类别不一致" + YahooMallSetting.UNION_MALL_NAME + "Category";
                            string yes = "上款失败";
                            errmsglist.Add(errmesg);
                            statlist.Add(yes);
                            stylelist.Add(styleID);
                        }
                        else
                        {
                            decimal stylePrice = new decimal();
                            if (stylePrice == decimal.Zero)
                            {
                                // The price is read for the style with the code TW. Zero counts as
                                // no price and fails the style before any API call is made.
                                stylePrice = UMProductBLL.Instance.GetstylePrice(YahooMallSetting.UNION_MALL_ID, styleID, "TW");
                            }
                            if (stylePrice == decimal.Zero)
                            {
                                Log(styleID.Substring(0, 11) + "没有选择" + YahooMallSetting.UNION_MALL_NAME + "Price", "");
                                string errmesg = styleID.Substring(0, 11) + "价格为0" + YahooMallSetting.UNION_MALL_NAME + "Price";
                                string yes = "上款失败";
                                errmsglist.Add(errmesg);
                                statlist.Add(yes);
                                stylelist.Add(styleID);
                            }
                            else
                            {
                               
                                string desc = "";
                              
                                    // The description is tried in TC first and falls back to CN
                                    // when empty. The two Replace calls then strip fixed
                                    // boilerplate sentences, so a description made only of them
                                    // counts as empty and fails the style.
                                    desc = UMProductBLL.Instance.GetStyleDescNew(styleID, "TC");
                                if (string.IsNullOrEmpty(desc))
                                {
                                    desc = UMProductBLL.Instance.GetStyleDescNew(styleID, "CN");
                                }

                                desc = desc.Replace("※門市價格和官網價格可能因活動週期有所不同。","");
                                desc = desc.Replace("『此款為Beau Monde 彼爾夢(BM)-佐丹奴旗下休閒平價品牌』", "");
                                if (string.IsNullOrEmpty(desc))
                                {
                                    string errmesg = styleID + "没有选择" + YahooMallSetting.UNION_MALL_NAME + "产品描述";
                                    string yes = "上款失败";
                                    errmsglist.Add(errmesg);
                                    statlist.Add(yes);
                                    stylelist.Add(styleID);
                                }
                                else
                                {
                                    //获得产品名称 选用seourl规则为省略色系id
                                    string seourl = "";
                                 
                                    // Title sources are tried in order: the name lookup under a
                                    // fixed brand key, then the mall-specific special title, then
                                    // the style name followed by the first 8 characters of the
                                    // style id. The first non-empty value wins.
                                    if (string.IsNullOrEmpty(seourl))
                                    {
                                        seourl = UMProductBLL.Instance.GetstyleNameShopee(styleID, "SELBEVO");
                                    }
                                    if (string.IsNullOrEmpty(seourl))
                                    {
                                        seourl = UMProductBLL.Instance.GetStyleTitleSpecial(YahooMallSetting.UNION_MALL_ID, styleID, 0, 0);
                                    }
                                    if (string.IsNullOrEmpty(seourl))
                                    {
                                        seourl = UMProductBLL.Instance.GetStyleTitleHead(styleID, YahooMallSetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
                                        seourl = UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);

                                    }
                                    if (string.IsNullOrEmpty(seourl))
                                    {
                                        string errmesg = styleID + "没有设置产品名称";
                                        string yes = "上款失败";
                                        errmsglist.Add(errmesg);
                                        statlist.Add(yes);
                                        stylelist.Add(styleID);
                                    }
                                    else
                                    {
                                        // The title is normalized by turning the underscore after
                                        // the brand prefix into a hyphen. It then serves as the
                                        // base of each color's seourl and name. For example, title
                                        // T with color 05 named Navy gives seourl T-05 and name
                                        // T-05 Navy.
                                        seourl = seourl.Replace("SELBEVO_", "SELBEVO-");
                                        // For each color the steps run strictly in order: create
                                        // the proposal, upload main, detail, inline and size
                                        // images, post the merchandise, submit, then record. If
                                        // any step fails, a failure entry is appended and the loop
                                        // moves to the next color. A proposal already created for
                                        // that color is not withdrawn by this code.
                                        foreach (KeyValuePair<string, string> kv in colorList)
                                        {
                                            //创建产品profo
                                            ItemPageProposal profo = new ItemPageProposal()
                                            {
                                                brand = "SELBEVO",
                                                largevolume = false,
                                                needrecycle = false,
                                                needinstall = false,
                                                gift = false,
                                                fclforsale = false,
                                                proposalID = 1,
                                                qtyperbox = 666,
                                                proposalDueDate = DateTime.Now.ToString("yyyy-MM-dd"),
                                                startdate = DateTime.Now.ToString("yyyy-MM-dd"),
                                                enddate = DateTime.Now.AddYears(3).ToString("yyyy-MM-dd"),
                                                deliveryinfo = new Deliveryinfo()
                                                {
                                                    type = 0,
                                                    shipdate = "1900-01-01",
                                                    dayship = 7
                                                },
                                                volumeinfo = new Volumeinfo(),
                                                deliverType = 2,
                                                merchandiseSpecType = 1,
                                                safetystock = 1,
                                                purchaselimit = 5,
                                                classclass = 1,
                                                title = "",
                                                model = "",
                                                productCategoryId = itemCategory,
                                                itemCategoryID = itemCategory,
                                                proposeSub = propose,
                                                desc = desc
                                                
                                            };

                                            //添加产品细则
                                            profo.price =  (int)stylePrice;
                                            // The price is the style price truncated to whole
                                            // units, and the cost is 87 percent of it, truncated
                                            // again. For example, 1299.90 gives price 1299 and
                                            // cost (int)1130.13 = 1130. The suggested price equals
                                            // the price.
                                            profo.cost = (int)(profo.price *  0.87);
                                            profo.suggestedprice = profo.price;
                                            profo.seourl = seourl + "-" + kv.Key;
                                            profo.name = seourl + "-" + kv.Key + " " + kv.Value;

                                            // The proposal JSON carries the fixed values set
                                            // above: today as the proposal due date and start
                                            // date, an end date three years out (all in
                                            // yyyy-MM-dd), and the validated category number in
                                            // both category fields.
                                            string jsonpro = ChangeObjectTojson(profo);

                                            // The property is named classclass because class is a
                                            // C# keyword. This text replacement renames the key to
                                            // class in the serialized JSON before it is sent.
                                            jsonpro =  jsonpro.Replace("classclass", "class");


                                            // Holds the proposal id returned by getItemPage. Every
                                            // later image, merchandise and submit request for this
                                            // color is addressed to it, so the proposal must be
                                            // created before any upload.
                                            int proposalDueDate = getItemPage(jsonpro);


                                            // Four fixed local folders supply the images: main
                                            // images, detail images, inline images and size
                                            // charts. The searches below build their file patterns
                                            // from the style id and, for main and inline images,
                                            // the color code.
                                            string png1000 = "D:\\電子商務部\\1000\\";
                                          
                                            string png800 = "D:\\電子商務部\\細部圖\\";
                                        
                                            string png600 = "D:\\電子商務部\\600\\";
                                           
                                            string sizeimg = "D:\\電子商務部\\尺寸表\\";

                                     
                                            // Main and inline images are matched by the style's
                                            // first 8 characters plus the color code. Detail and
                                            // size images match those 8 only, so every color
                                            // shares them.
                                            // File patterns are case-insensitive.
                                            string[] pngsArr1000 = System.IO.Directory.GetFiles(png1000, styleID.Substring(0, 8) + kv.Key + "*");  //查找文件时 不区分大小写
                                            string[] pngsArr800 = System.IO.Directory.GetFiles(png800, styleID.Substring(0, 8) + "*");
                                            string[] pngsArr600 = System.IO.Directory.GetFiles(png600, styleID.Substring(0, 8) + kv.Key + "*");
                                            // Size charts match the first 8 characters followed by
                                            // -s, for example ABCDEFGH-s1.jpg. Only the first
                                            // match is uploaded further down.
                                            string[] sizeimgArr = System.IO.Directory.GetFiles(sizeimg, styleID.Substring(0, 8) + "-s*");

                                            // These lists keep the image names as uploaded, in
                                            // upload order. They feed the image group and the
                                            // description blocks, which are built only after every
                                            // required upload has succeeded.
                                            List<string> img1000list = new List<string>();
                                            List<string> img800list = new List<string>();
                                            List<string> img600list = new List<string>();

                                            string imgFileSize = "";

                                            #region 上传主图
                                            // Main images are required. If none are found, or any
                                            // upload fails, the color is skipped. Uploading stops
                                            // at the first failure, and images already sent before
                                            // it are not removed.
                                            if (pngsArr1000.Length != 0)
                                            {
                                                bool isSucess = true;
                                                foreach (string imgpath in pngsArr1000)
                                                {
                                                    int index = imgpath.LastIndexOf("\\");
                                                    imgJson img = new imgJson();
                                                    // The upload name is the file name after the last
                                                    // backslash, so a path ending in a folder and
                                                    // AB05-1.jpg sends AB05-1.jpg. The image group later
                                                    // refers to the image by this same name.
                                                    img.name = imgpath.Substring(index + 1);
                                                    img.content = ImgToBase64(imgpath);
                                                    string imgjs = ChangeObjectTojson(img);
                                                    bool issu = UpLoadImg(proposalDueDate, imgjs);
                                                    if (!issu)
                                                    {
                                                        isSucess = false;
                                                        break;
                                                    }
                                                    else
                                                    {

                                                        img1000list.Add(img.name);
                                                    }

                                                }
                                                if (!isSucess)
                                                {
                                                    string errmesg = styleID + kv.Key + "上传主图失败";
                                                    string yes = "上款失败";
                                                    errmsglist.Add(errmesg);
                                                    statlist.Add(yes);
                                                    stylelist.Add(styleID + kv.Key);
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                string errmesg = styleID + kv.Key + "没有找到主图";
                                                string yes = "上款失败";
                                                errmsglist.Add(errmesg);
                                                statlist.Add(yes);
                                                stylelist.Add(styleID + kv.Key);
                                                continue;
                                            }
                                            #endregion

                                            #region 上传细部图
                                            // Detail images are required too and follow the same
                                            // stop-on-first-failure rule. Because they match the
                                            // style's first 8 characters only, each color's
                                            // proposal receives its own upload of the whole set.
                                            if (pngsArr800.Length != 0)
                                            {
                                                bool isSucess = true;
                                                foreach (string imgpath in pngsArr800)
                                                {
                                                    int index = imgpath.LastIndexOf("\\");
                                                    imgJson img = new imgJson();
                                                    img.name = imgpath.Substring(index + 1);
                                                    img.content = ImgToBase64(imgpath);
                                                    string imgjs = ChangeObjectTojson(img);
                                                    bool issu = UpLoadImg(proposalDueDate, imgjs);
                                                    if (!issu)
                                                    {
                                                        isSucess = false;
                                                        break;
                                                    }
                                                    else
                                                    {

                                                        img800list.Add(img.name);

                                                    }


                                                }
                                                if (!isSucess)
                                                {
                                                    string errmesg = styleID + kv.Key + "上传细部图失败";
                                                    string yes = "上款失败";
                                                    errmsglist.Add(errmesg);
                                                    statlist.Add(yes);
                                                    stylelist.Add(styleID + kv.Key);
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                string errmesg = styleID + "没有找到细部图";
                                                string yes = "上款失败";
                                                errmsglist.Add(errmesg);
                                                statlist.Add(yes);
                                                stylelist.Add(styleID + kv.Key);
                                                continue;
                                            }
                                            #endregion

                                            #region 上传内文图
                                            if (pngsArr600.Length != 0)
                                            {
                                                bool isSucess = true;
                                                foreach (string imgpath in pngsArr600)
                                                {
                                                    int index = imgpath.LastIndexOf("\\");
                                                    imgJson img = new imgJson();
                                                    img.name = "I" + imgpath.Substring(index + 1);
                                                    img.content = ImgToBase64(imgpath);
                                                    string imgjs = ChangeObjectTojson(img);
                                                    bool issu = UpLoadImg(proposalDueDate, imgjs);
                                                    if (!issu)
                                                    {
                                                        isSucess = false;
                                                        break;
                                                    }
                                                    else
                                                    {

                                                        img600list.Add(img.name);

                                                    }


                                                }
                                                if (!isSucess)
                                                {
                                                    string errmesg = styleID + kv.Key + "上传内文图失败";
                                                    string yes = "上款失败";
                                                    errmsglist.Add(errmesg);
                                                    statlist.Add(yes);
                                                    stylelist.Add(styleID + kv.Key);
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                // With no inline images, a single empty name is
                                                // added so that img600list[0] exists when the
                                                // description blocks are built. The first block then
                                                // carries an empty image source.
                                                img600list.Add("");
                                            }
                                            #endregion



                                            #region 上传尺寸图

                                            // Only the first size-chart match is uploaded, with no
                                            // retry here beyond the attempts inside UpLoadImg. A
                                            // missing chart or a failed upload skips the color.
                                            if (sizeimgArr.Length != 0)
                                            {
                                                bool isSucess = true;
                                                string imgpath = sizeimgArr[0];
                                                int index = imgpath.LastIndexOf("\\");
                                                imgJson img = new imgJson();
                                                img.name = imgpath.Substring(index + 1);
                                                img.content = ImgToBase64(imgpath);
                                                string imgjs = ChangeObjectTojson(img);
                                                bool issu = UpLoadImg(proposalDueDate, imgjs);
                                                if (!issu)
                                                {
                                                    isSucess = false;
                                                }
                                                else
                                                {

                                                    // imgFileSize keeps the uploaded chart's name and
                                                    // becomes the image of the last description block.
                                                    imgFileSize = img.name;

                                                }


                                                if (!isSucess)
                                                {
                                                    string errmesg = styleID + kv.Key + "上传尺寸图失败";
                                                    string yes = "上款失败";
                                                    errmsglist.Add(errmesg);
                                                    statlist.Add(yes);
                                                    stylelist.Add(styleID + kv.Key);
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                string errmesg = styleID + kv.Key + "没有找到尺寸图";
                                                string yes = "上款失败";
                                                errmsglist.Add(errmesg);
                                                statlist.Add(yes);
                                                stylelist.Add(styleID + kv.Key);
                                                continue;
                                            }

                                            #endregion

                                            YahooNewItem newItem = new YahooNewItem();

                                            // Main image order works as follows. The first name
                                            // containing MD, in any letter case, is placed first,
                                            // and the names without MD follow from 2 in upload
                                            // order. For example, A.jpg, BMD.jpg, C.jpg give BMD
                                            // 1, A 2, C 3. With no MD name, the images are
                                            // numbered 1, 2, 3 as uploaded.
                                            List<Images> images  = new List<Images>() ;

                                            bool hasmb = false;

                                            foreach (string imgurl in img1000list) {
                                                if (imgurl.ToUpper().Contains("MD"))
                                                {
                                                    Images img = new Images();
                                                    img.name = imgurl;
                                                    img.order = 1;
                                                    images.Add(img);
                                                    hasmb = true;
                                                    break;
                                                }
                                            }


                                            if (hasmb)
                                            {
                                                int orderCount = 2;
                                                foreach (string imgurl in img1000list)
                                                {
                                                    if (!imgurl.ToUpper().Contains("MD"))
                                                    {
                                                        Images img = new Images();
                                                        img.name = imgurl;
                                                        img.order = orderCount;
                                                        images.Add(img);
                                                        orderCount++;
                                                    }
                                                }
                                            }
                                            else {

                                                for (int i = 1; i <= img1000list.Count; i++) {

                                                    Images imgs = new Images();
                                                    imgs.name = img1000list[i-1];
                                                    imgs.order = i;
                                                    images.Add(imgs);
                                                }

                                            }




                                            // The main images form a single group with id 1, and
                                            // every merchandise entry below points to that group
                                            // through imgagegroup.
                                            ImageGroups imageGroup = new ImageGroups();
                                            imageGroup.id = 1;
                                            imageGroup.images = images.ToArray();
                                            List<ImageGroups> imggroups = new List<ImageGroups>();
                                            imggroups.Add(imageGroup);

                                            // The cluster carries the spec-table id and an
                                            // attribute list. The list holds the style's stored
                                            // attributes, then a color attribute whose value is
                                            // the family from CheckColorAttr, then a brand
                                            // attribute with a fixed value.
                                            Cluster cluster = new Cluster();
                                            cluster.id = itemSpecId;


                                            //获得款式的属性集合
                                            List<Attr1> attrs = GetStyleAttributesYahoo(styleID, "SC", YahooMallSetting.UNION_MALL_IDRule);//hardcode

                                            Attr1 sttr = new Attr1();
                                            sttr.name = "顏色";
                                            
                                            List<string> strs = new List<string>() { CheckColorAttr(kv.Value) };
                                            sttr.values = strs.ToArray();
                                            attrs.Add(sttr);

                                            Attr1 sttr1 = new Attr1();
                                            sttr1.name = "品牌";
                                            List<string> strs1 = new List<string>() { "SELBEVO" };
                                            sttr1.values = strs1.ToArray();
                                            attrs.Add(sttr1);
                                            cluster.attrs = attrs.ToArray();

                                            // Sizes form the first-layer attribute. Each SKU of
                                            // this color adds one size value and one merchandise
                                            // entry, so both arrays come out in the same order and
                                            // with the same length.
                                            Attr stylesize = new Attr();
                                            stylesize.name = "尺寸";
                                            List<Value> szLs = new List<Value>();


                                            List<Merchandises> merlist = new List<Merchandises>();

                                            foreach (UmSkun skumm in list)
                                            {
                                                if (skumm.ColorID == kv.Key)
                                                {

                                                    Merchandises merch = new Merchandises();
                                                    merch.quantity = (int)skumm.Onhand;
                                                    merch.imgagegroup = 1;
                                                    // The part number is the first 8 characters of the
                                                    // style, plus the color id, plus the size id; for
                                                    // example, ABCDEFGH, 05 and L give ABCDEFGH05L. The
                                                    // SKU's on-hand is cast to int and sent as the
                                                    // quantity.
                                                    merch.pn = skumm.StyleID.Substring(0, 8) + skumm.ColorID + skumm.SizeID;
                                                    merch.firstlayerclusterattrvalue = skumm.SizeName;

                                                    merch.barcode = "";
                                                    Value szValues = new Value();
                                                    szValues.value = skumm.SizeName;
                                                    szLs.Add(szValues);
                                                    merlist.Add(merch);

                                                }
                                            }


                                            stylesize.values = szLs.ToArray();
                                            cluster.firstLayerAttr = stylesize;

                                            Warranty warr = new Warranty();
                                            warr.period = 1;
                                            warr.scope = 2;

                                            List<Copywriter> copywr = new List<Copywriter>();

                                            Copywriter copyw1 = new Copywriter();
                                            // The first description block carries the title and
                                            // the description with every hyphen removed. It is
                                            // paired with the first inline image, or with the
                                            // empty name added when none were found.
                                            copyw1.title = seourl;

                                            copyw1.desc = desc.Replace("-", "");
                                            // Gender sets the title style. MEN, in any letter
                                            // case, gives a bold blue centered title; anything
                                            // else gives a non-bold pink one.
                                            string sexpp = UMProductBLL.Instance.GetGender(styleID);


                                            Titlestyle titlestyle1 = new Titlestyle();

                                            if (sexpp.ToUpper() == "MEN")
                                            {
                                                titlestyle1.Align = "center";
                                                titlestyle1.Size = "12pt";
                                                titlestyle1.IsBold = true;
                                                titlestyle1.Color = "#0000cc";
                                            }
                                            else {
                                                titlestyle1.Align = "center";
                                                titlestyle1.Size = "12pt";
                                                titlestyle1.IsBold = false;
                                                titlestyle1.Color = "#fa6b81";
                                            }
                                           

                                            // One description style, centered gray 12pt text, is
                                            // shared by every block built below, along with the
                                            // title style chosen above.
                                            Descstyle descstyle1 = new Descstyle();
                                            descstyle1.Align = "center";
                                            descstyle1.Size = "12pt";
                                            descstyle1.IsBold = false;
                                            descstyle1.Color = "#999999";


                                            copyw1.descstyle = descstyle1;
                                            copyw1.titlestyle = titlestyle1;

                                            copyw1.layout = 1;
                                            copyw1.imagealign = "Center";

                                            copyw1.imageSource = img600list[0];
                                            copywr.Add(copyw1);
                                            // Each further inline image gets its own block with
                                            // empty title and text, kept in upload order.
                                            if (img600list.Count > 1)
                                            {
                                                for (int i = 1; i < img600list.Count; i++)
                                                {
                                                    Copywriter cppp1 = new Copywriter();
                                                    cppp1.descstyle = descstyle1;
                                                    cppp1.titlestyle = titlestyle1;
                                                    cppp1.title = "";
                                                    cppp1.desc = "";
                                                    cppp1.layout = 1;
                                                    cppp1.imagealign = "Center";

                                                    cppp1.imageSource = img600list[i];
                                                    copywr.Add(cppp1);
                                                }
                                            }

                                            // The detail section opens with a fixed notice as its
                                            // text and the first detail image. img800list always
                                            // has an entry here, because a color without detail
                                            // images, or with a failed detail upload, has already
                                            // been skipped.
                                            Copywriter copyw11 = new Copywriter();
                                            copyw11.descstyle = descstyle1;
                                            copyw11.titlestyle = titlestyle1;
                                            copyw11.title = "";
                                            copyw11.desc = "▼ 商品細部圖僅供參考，購買時請以主要銷售賣場顏色為主";
                                            copyw11.layout = 1;
                                            copyw11.imagealign = "Center";
                                            copyw11.imageSource = img800list[0];
                                            copywr.Add(copyw11);
                                            if (img800list.Count > 1)
                                            {
                                                for (int i = 1; i < img800list.Count; i++)
                                                {
                                                    Copywriter cppp2 = new Copywriter();
                                                    cppp2.descstyle = descstyle1;
                                                    cppp2.titlestyle = titlestyle1;
                                                    cppp2.title = "";
                                                    cppp2.desc = "";
                                                    cppp2.layout = 1;
                                                    cppp2.imagealign = "Center";

                                                    cppp2.imageSource = img800list[i];
                                                    copywr.Add(cppp2);
                                                }
                                            }
                                            // The size chart is the final block, so the page reads
                                            // in this order: title and text, inline images, detail
                                            // images, size chart.
                                            Copywriter copyw2 = new Copywriter();
                                            copyw2.descstyle = descstyle1;
                                            copyw2.titlestyle = titlestyle1;

                                            copyw2.title = "";
                                            copyw2.desc = "";
                                            copyw2.layout = 1;
                                            copyw2.imagealign = "Center";
                                            copyw2.imageSource = imgFileSize;
                                            copywr.Add(copyw2);

                                            newItem.copywriter = copywr.ToArray();
                                            newItem.imageGroups = imggroups.ToArray();
                                            //添加sku的集合
                                            newItem.merchandises = merlist.ToArray() ;
                                            newItem.cluster = cluster;

                                            newItem.warranty = warr;

                                            // The whole item (description blocks, image group,
                                            // merchandise, cluster and warranty) is serialized
                                            // with the data-contract serializer and posted to the
                                            // proposal's merchandise endpoint.
                                            string sku = ChangeObjectTojson(newItem);


                                            #region 创建sku
                                            bool skuResult = uploadSku(sku, proposalDueDate);
                                            if (!skuResult)
                                            {
                                                string errmesg = styleID + kv.Key + "建立商品失败";
                                                string yes = "上款失败";
                                                errmsglist.Add(errmesg);
                                                statlist.Add(yes);
                                                stylelist.Add(styleID + kv.Key);
                                                continue;
                                            }
                                            #endregion


                                            #region 提交生成请求
                                            // Submitting asks the API to build the item from the
                                            // proposal. Only after it succeeds are the style and
                                            // proposal id stored with flag Y, so proposals that
                                            // failed at an earlier step are never recorded.
                                            bool commitResult = submitItem(proposalDueDate);
                                            if (!commitResult)
                                            {
                                                string errmesg = styleID + kv.Key + "建立商品失败";
                                                string yes = "上款失败";
                                                errmsglist.Add(errmesg);
                                                statlist.Add(yes);
                                                stylelist.Add(styleID + kv.Key);
                                                continue;
                                            }
                                            else {
                                                InsertYahooItem(styleID, proposalDueDate, "Y");
                                            }
                                            #endregion

                                            // A success entry means only that the proposal was
                                            // submitted; the final outcome is not checked here.
                                            // The message includes the price used, so it can be
                                            // reviewed.
                                            string errmesg1 = styleID + kv.Key + "提交成功请等待结果,检查价格为："+ stylePrice;
                                            string yes1 = "上款成功";
                                            errmsglist.Add(errmesg1);
                                            statlist.Add(yes1);
                                            stylelist.Add(styleID + kv.Key);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // No SKU rows means there is nothing to build, so the style gets a single failure
                // entry and no API call is made.
                string errmesg = styleID + "此款式查询木有库存记录";
                string yes = "上款失败";
                errmsglist.Add(errmesg);
                statlist.Add(yes);
                stylelist.Add(styleID);
            }
        }

        /// <summary>
        /// Stores the style, proposal id and a status flag through the stored procedure
        /// AddYahooItem. All three are sent as fixed-length char parameters, so the int proposal id
        /// goes as text; for example, 12345 is sent as a char(10) value.
        /// </summary>
        public void InsertYahooItem(string style, int proposalId,string canx)
        {
            string cmdText = "AddYahooItem";
            List<System.Data.SqlClient.SqlParameter> pList = new List<System.Data.SqlClient.SqlParameter>();
            pList.Add(new System.Data.SqlClient.SqlParameter("@style", System.Data.SqlDbType.Char, 15)
            {
                Value = style
            });
            pList.Add(new System.Data.SqlClient.SqlParameter("@proposalId", System.Data.SqlDbType.Char, 10)
            {
                Value = proposalId
            });
            pList.Add(new System.Data.SqlClient.SqlParameter("@canx", System.Data.SqlDbType.Char, 15)
            {
                Value = canx
            });
            DBClient.NonQuery(cmdText, pList.ToArray(), UMTools.tiger13eshopconn);

        }


        /// <summary>
        /// Submits a finished proposal. The body holds only a callback address. Any non-null
        /// response counts as success, and its content is not inspected.
        /// </summary>
        public bool submitItem(int proposalId)
        {
            YahooMallAPI ss = new YahooMallAPI();
            string pageindex = "https://tw.scm.yahooapis.com/scmapi/api/ItemPageProposal/" + proposalId + "/Submit";

            string jsonString = @"{""callback"":""http://appsfunc.selbevo.example/YahooMall/return.aspx""}";

            // The signature is computed over the cipher text and the timestamp, and both are then
            // passed to PostHttp together with it, so the three values must come from the same
            // request.
            string cc = ss.getCipherText(jsonString);


            int stime = ss.getTimestamp();

            string sign = ss.getSignature(cc, stime);

            string jsonS = cc;
            JObject ja = YahooMallAPI.PostHttp(pageindex, jsonS, sign, stime);

            if (ja != null)
            {

                return true;
            }
            else
            {

                return false;
            }

        }


        /// <summary>
        /// Posts the item JSON to the proposal's merchandise endpoint using the same encrypt,
        /// timestamp, sign and post order. Success means PostHttp returned a non-null object; its
        /// content is not checked.
        /// </summary>
        public bool uploadSku(string json, int proposalId)
        {
            YahooMallAPI ss = new YahooMallAPI();
            string pageindex = "https://tw.scm.yahooapis.com/scmapi/api/ItemPageProposal/" + proposalId + "/Merchandise";

            string jsonString = json;


            string cc = ss.getCipherText(jsonString);


            int stime = ss.getTimestamp();

            string sign = ss.getSignature(cc, stime);

            string jsonS = cc;
            JObject ja = YahooMallAPI.PostHttp(pageindex, jsonS, sign, stime);

            if (ja != null)
            {

                return true;
            }
            else
            {

                return false;
            }

        }

        /// <summary>
        /// Maps a simplified-Chinese color name to a traditional-Chinese color-family label by
        /// substring tests. The order matters because compound names are tested before their parts:
        /// a name containing 桃红 returns the peach-red family and one containing 粉红 the pink family,
        /// never the plain red family.
        /// </summary>
        public string CheckColorAttr(string colorName) {

            if (colorName.Contains("桃红")) {
                return "桃紅色系";
            }
            else if (colorName.Contains("金属"))
            {
                return "金屬色系";
            }
            else if (colorName.Contains("粉红"))
            {
                return "粉紅色系";
            }
            else if (colorName.Contains("红"))
            {
                return "紅色系";
            }
            else if (colorName.Contains("黄"))
            {
                return "黃色系";
            }
            else if (colorName.Contains("蓝"))
            {
                return "藍色系";
            }
            else if (colorName.Contains("绿"))
            {
                return "綠色系";
            }
            else {

                // The remaining families are tested in list order, and the first hit wins; for
                // example, 咖啡灰 matches 咖啡 first and gives 咖啡色系. A name that matches nothing,
                // including an empty one, defaults to the black family.
                string[] colorCheck = new string[]{
                      "咖啡","黑","白","灰","杏","橘","紫","多","米" 
                };

                string colorCat = "黑色系";


                foreach (string chk in colorCheck) {
                    if (colorName.Contains(chk))
                    {
                        colorCat = chk + "色系";
                        break;
                    }
                }
                return colorCat;
            
            }


        }



        /// <summary>
        /// Reads the style's property rows for one language and site through
        /// UMVGetProductPropertyBySite. Each row becomes an attribute with a single value. Rows
        /// whose property contains 顏色 are left out, and UploadProduct appends its own color
        /// attribute afterwards.
        /// </summary>
        public List<Attr1> GetStyleAttributesYahoo(string styleID, string lang, string site)
        {
            string cmdText = "UMVGetProductPropertyBySite";
            List<System.Data.SqlClient.SqlParameter> pList = new List<System.Data.SqlClient.SqlParameter>();
            pList.Add(new System.Data.SqlClient.SqlParameter("@styleID", System.Data.SqlDbType.Char, 11)
            {
                Value = styleID
            });
            pList.Add(new System.Data.SqlClient.SqlParameter("@langID", System.Data.SqlDbType.Char, 2)
            {
                Value = lang
            });
            pList.Add(new System.Data.SqlClient.SqlParameter("@site", System.Data.SqlDbType.VarChar, 15)
            {
                Value = site
            });
            // Only the first result table is read. The style id parameter is char(11), so a longer
            // id is cut to its first 11 characters by the parameter size.
            DataTable table = Tiger.Common.DBClient.GetDBData(cmdText, pList.ToArray(), UMTools.tiger13eshopconn).Tables[0];

            List<Attr1> attr1s = new List<Attr1>();

            foreach (System.Data.DataRow dr in table.Rows)
            {
                //不是顏色直接加入添加
                if (!dr["propertydesc"].ToString().Contains("顏色"))
                {
                    Attr1 attr = new Attr1();
                    // Names lose every asterisk, and the gender label 適穿性別 is renamed 適用性別. Values
                    // drop every 生, so 男生 becomes 男 and 女生 becomes 女. Rows sharing a property name
                    // produce separate attributes.
                    attr.name = dr["propertydesc"].ToString().Replace("*", "");
                    attr.name = attr.name.Replace("適穿性別", "適用性別");
                    Value values = new Value();
                    List<string> ss = new List<string>();

                    ss.Add(dr["optiondesc"].ToString().Replace("生", ""));
                    attr.values = ss.ToArray();
                    attr1s.Add(attr);
                }
            }
            return attr1s;

        }

        /// <summary>
        /// 建立商品提案并返回提案编号
        /// </summary>
        /// <param name="json"></param>
        public int getItemPage(string json)
        {
            // Creates a proposal from the proposal JSON and returns the response's proposalId
            // field as an int. The reply is expected to contain proposalId as an integer, and
            // every later request for that color is addressed by this id.
            YahooMallAPI ss = new YahooMallAPI();
            string pageindex = "https://tw.scm.yahooapis.com/scmapi/api/ItemPageProposal";

            string jsonString = json;



            string cc = ss.getCipherText(jsonString);


            int stime = ss.getTimestamp();

            string sign = ss.getSignature(cc, stime);

            string jsonS = cc;
            JObject ja = YahooMallAPI.PostHttp(pageindex, jsonS, sign, stime);


            int proposalId = int.Parse(ja["proposalId"].ToString());

            return proposalId;

        }

        //图片转换成base64
        public string ImgToBase64( string imgPath)
        {

            // Re-encodes any readable image as JPEG before converting to Base64. A PNG file is
            // therefore sent as JPEG bytes while its upload name keeps the original extension. The
            // stream is rewound to position 0 and read into an array of its full length.
            Bitmap bmp = new Bitmap(imgPath);
            MemoryStream ms = new MemoryStream();
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            byte[] arr = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(arr, 0, (int)ms.Length);
            ms.Close();
            return Convert.ToBase64String(arr);
        }


        /// <summary>
        /// Posts one image JSON to the proposal's material endpoint, trying up to five times and
        /// returning true on the first non-null response. The cipher text, timestamp and signature
        /// are made once, so every retry resends identical values.
        /// </summary>
        public bool UpLoadImg(int proId, string json)
        {

            YahooMallAPI yahooSKU = new YahooMallAPI();

            string pageindex =
                "https://tw.scm.yahooapis.com/scmapi/api/ItemPageProposal/" + proId + "/Material";

            string jsonString = (string)json;



            string cc = yahooSKU.getCipherText(jsonString);


            int stime = yahooSKU.getTimestamp();

            string sign = yahooSKU.getSignature(cc, stime);

            string jsonS = cc;
            JObject imgRep = null;
            int i = 0;
            while (i < 5)
            {
                imgRep = YahooMallAPI.PostHttp(pageindex, jsonS, sign, stime);
                if (imgRep != null)
                {
                    return true;
                }
                i++;
            }

            if (imgRep == null)
            {

                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns text of the form ,"images":{...}, where the object has keys 1 and 2, each
        /// holding an array of two entries with a fixed file name and order 1. The returned text
        /// depends only on the fixed imgOrd values, not on the contents of imgGroup.
        /// </summary>
        public string AppImages(string[] imgGroup)
        {

            int[] imgOrd = { 1, 2 };


            JObject jb = new JObject();


            for (int groupCount = 1; groupCount <= imgGroup.Length; groupCount++)
            {

                JArray jArr = new JArray();
                foreach (int o in imgOrd)
                {

                    JObject jb1 = new JObject
                                                    {
                                {"name", "1-1000.jpg"},
                                {"order", groupCount},

                                };
                    jArr.Add(jb1);


                }
            }



            foreach (int gpCount in imgOrd)
            {

                JArray jArr = new JArray();


                foreach (int o in imgOrd)
                {

                    JObject jb1 = new JObject
                                                                    {
                                {"name", "1-1000.jpg"},
                                {"order", 1},

                                };

                    jArr.Add(jb1);


                }

                jb.Add(gpCount.ToString(), jArr);
            }




            string imgGr = jb.ToString();

            return ",\"images\":" + imgGr + @"";

        }

        /// <summary>
        /// 实体类转成Json字符串
        /// </summary>
        /// <param name="obj">实体类对象</param>
        /// <returns>Json字符串</returns>
        public static string ChangeObjectTojson(object obj)
        {
            // Serializes with DataContractJsonSerializer using the object's runtime type, then
            // decodes the written bytes as UTF-8. Every request body in this class goes through
            // this method, except the small JSON strings built by hand for submit, stock and
            // product-list calls.
            DataContractJsonSerializer serialier = new DataContractJsonSerializer(obj.GetType());
            MemoryStream ms = new MemoryStream();
            serialier.WriteObject(ms, obj);
            byte[] json = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(json, 0, (int)ms.Length);
            return Encoding.UTF8.GetString(json);
        }






        //重写更新过的库存
        public void UpdateStyleInvy(string styleID, ref string errmsg)
        {
            // Syncs every SKU of a style. The dataset from GetStyleWSInvy_TWII supplies SKU rows
            // in its second table and SKUs to leave alone in its third. For each remaining SKU,
            // the API quantity is read and only the difference is sent.
            Log(YahooMallSetting.UNION_MALL_NAME + ":" + styleID + "开始更新库存");
            // The id is cut to 11 characters, so a 15-character id from UpdateOnhand syncs the
            // style named by its first 11.
            styleID = SystemFunction.Left(styleID, 11);
            Log(YahooMallSetting.UNION_MALL_NAME + ":截取后的styleid" + styleID);
            DataSet ds = new DataSet();
            ds = UMProductBLL.Instance.GetStyleWSInvy_TWII(styleID, YahooMallSetting.UNION_MALL_ID);
            if (ds != null)
            {
                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    string skuid = dr["skun"].ToString();
                    // The third table works as a skip list. A SKU listed there in the sku column
                    // is neither compared nor updated, and no log entry is written for it.
                    DataRow[] sstsRow = ds.Tables[2].Select("sku='" + skuid + "'");
                    if (sstsRow.Count() > 0)
                    {
                        continue;
                    }
                    else
                    {
                        string iid = dr["prodid"].ToString().Trim();
                        // onhd must parse as an int, or the whole style stops with an exception.
                        // prodid is the mall's product id, used for both the read and the update
                        // call.
                        int onhand = int.Parse(dr["onhd"].ToString());
                        Log(YahooMallSetting.UNION_MALL_NAME + ":" + skuid + " 开始发送查看库存请求");
                        int yahoonhand = GetSkuOnhandQty(iid);
                        Log(YahooMallSetting.UNION_MALL_NAME + ":" + skuid + " 查看库存请求完成");
                        // The update call takes a delta, not a target: local 10 with mall 7 gives
                        // +3, and local 2 with mall 5 gives -3. Zero means no request is sent, and
                        // the log then records the on-hand figure instead of a delta.
                        int updateqty = onhand - yahoonhand;
                        if (updateqty != 0)
                        {
                            Log(YahooMallSetting.UNION_MALL_NAME + ":" + skuid + "开始更新库存,原库存:" + yahoonhand + ",现库存:" + onhand + ",更新数量:" + updateqty);
                            Log(YahooMallSetting.UNION_MALL_NAME + ":" + skuid + " 开始发送库存更新请求");
                            string error = UpdateSkuQty(iid, updateqty);
                            Log(YahooMallSetting.UNION_MALL_NAME + ":" + skuid + " 库存更新请求完成");
                            if (!string.IsNullOrEmpty(error))
                            {
                                // errmsg accumulates across SKUs and keeps whatever the caller
                                // passed in. The failure log entry stores this accumulated text,
                                // not just this SKU's error.
                                errmsg = errmsg + skuid + " update qty error " + error + ";";
                                Log(skuid + " update qty error " + error + ";", "F");
                                UMProductBLL.Instance.SaveInvyLog(YahooMallSetting.UNION_MALL_CHANNELID, skuid, Guid.Empty, updateqty, "F", errmsg);
                                Log(YahooMallSetting.UNION_MALL_NAME + ":" + skuid + "库存库存更新失败,原库存:" + yahoonhand + ",现库存:" + onhand, "F");
                            }
                            else
                            {
                                UMProductBLL.Instance.SaveInvyLog(YahooMallSetting.UNION_MALL_CHANNELID, skuid, Guid.Empty, updateqty, "Y", "");
                                Log(YahooMallSetting.UNION_MALL_NAME + ":" + skuid + "库存库存更新成功,原库存:" + yahoonhand + ",现库存:" + onhand, "Y");
                            }
                        }
                        else
                        {
                            UMProductBLL.Instance.SaveInvyLog(YahooMallSetting.UNION_MALL_CHANNELID, skuid, Guid.Empty, onhand, "Y", "库存与yahoo后台一致,不更新");
                            Log(YahooMallSetting.UNION_MALL_NAME + ":" + skuid + "库存没有变化,原库存:" + yahoonhand + ",现库存:" + onhand + ",更新数量:" + updateqty);
                        }
                    }
                }
            }
            Log(YahooMallSetting.UNION_MALL_NAME + ":" + styleID + "更新库存结束", "Y");
            // A style-level log entry with quantity 0 and status Y is written at the end of every
            // call, including when the dataset was null or some SKUs failed.
            UMProductBLL.Instance.SaveInvyLog(YahooMallSetting.UNION_MALL_CHANNELID, styleID, Guid.Empty, 0, "Y", "库存与yahoo后台一致,不更新");
        }






        public void UpdateSkuInvy(string skuID, ref string errmsg)
        {
            // Syncs one SKU. It loads the whole style by the first 11 characters of the SKU id,
            // then acts only on rows whose skun equals the given id exactly. The skip-list table
            // is not consulted here, so a SKU listed there is still updated.
            string sid = SystemFunction.Left(skuID, 11);
            DataSet ds = new DataSet();
            ds = UMProductBLL.Instance.GetStyleWSInvy_TWII(sid, YahooMallSetting.UNION_MALL_ID);
            bool isfind = false;
            foreach (DataRow dr in ds.Tables[1].Rows)
            {
                string skuid = dr["skun"].ToString();
                if (skuid == skuID)
                {
                    isfind = true;
                    string iid = dr["prodid"].ToString().Trim();
                    int onhand = int.Parse(dr["onhd"].ToString());
                    // The same delta rule applies as in the style sync. For example, local 4 with
                    // mall 6 sends -2, and an equal count sends nothing and only writes a log
                    // entry.
                    int updateqty = onhand - GetSkuOnhandQty(iid);
                    if (updateqty != 0)
                    {
                        string error = UpdateSkuQty(iid, updateqty);
                        if (!string.IsNullOrEmpty(error))
                        {
                            errmsg = errmsg + skuid + " update qty error " + error + ";";
                            Log(skuid + " update qty error " + error + ";", "F");
                            UMProductBLL.Instance.SaveInvyLog(YahooMallSetting.UNION_MALL_CHANNELID, skuid, Guid.Empty, updateqty, "F", error);
                        }
                        else
                        {
                            UMProductBLL.Instance.SaveInvyLog(YahooMallSetting.UNION_MALL_CHANNELID, skuid, Guid.Empty, updateqty, "Y", "");
                        }
                    }
                    else
                    {
                        UMProductBLL.Instance.SaveInvyLog(YahooMallSetting.UNION_MALL_CHANNELID, skuid, Guid.Empty, onhand, "F", "库存与yahoo后台一致,不更新");
                    }
                }
            }
        }

        /// <summary>
        /// Asks the stock endpoint for one product's quantity. The id is inserted unquoted, so it
        /// must be numeric text for the body to be valid JSON; for example, 12345 gives
        /// {"ProductId":12345}. Qty is read as a long and narrowed to int.
        /// </summary>
        private int GetSkuOnhandQty(string IID)
        {
            YahooMallAPI yahooSKU = new YahooMallAPI();
            string pageindex = "https://tw.scm.yahooapis.com/scmapi/api/GdStock/GetQty";
            string jsonString = "{\"ProductId\":" + IID + "}";

            string cc = yahooSKU.getCipherText(jsonString);


            int stime = yahooSKU.getTimestamp();

            string sign = yahooSKU.getSignature(cc, stime);

            string jsonS = cc;
            JObject ja = YahooMallAPI.PostHttp(pageindex, jsonS, sign, stime);


            long skuqty = (long)ja["Qty"];
            return (int)skuqty;
        }

        /// <summary>
        /// Sends a quantity delta for one product. The reply's Message becomes the returned error
        /// string: either of the two success texts becomes empty, and any other text is returned as
        /// it is. Callers treat a non-empty result as a failure.
        /// </summary>
        private string UpdateSkuQty(string IID, int Qty)
        {
            YahooMallAPI yahooSKU = new YahooMallAPI();
            string pageindex = "https://tw.scm.yahooapis.com/scmapi/api/GdStock/UpdateQty";
            string jsonString = "{\"ProductId\":" + IID + ",\"Qty\":" + Qty.ToString() + "}";

            string cc = yahooSKU.getCipherText(jsonString);


            int stime = yahooSKU.getTimestamp();

            string sign = yahooSKU.getSignature(cc, stime);

            string jsonS = cc;
            JObject ja = YahooMallAPI.PostHttp(pageindex, jsonS, sign, stime);


            long skuqty = (long)ja["UpdateQty"];
            string m = (string)ja["Message"];
            if (m == "Success") { m = string.Empty; }
            if (m == "更新成功") { m = string.Empty; }
            return m;
        }



        /// <summary>
        /// Set Product Status to Expired
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string ImportIID(string filename)
        {
            // Imports a spreadsheet of mall products. The file name must contain a dot after its
            // first character, and the file must exist; otherwise nothing happens. The returned
            // string is empty in every case.
            string result = string.Empty;
            int num = filename.IndexOf(".");
            if (num > 0)
            {
                string str = filename;
                if (File.Exists(str))
                {
                    FileInfo fi = new FileInfo(filename);

                    DataSet ds = Tools.Instance.ConvertDT(str);



                    DataRow[] drs = ds.Tables["sheet1$"].Select();
                    // Runs es_updateSkuState with this mall and state D before any row is
                    // processed. GetSku then registers each row, so the order has to stay: state
                    // change first, then import.
                    string cmdText = "es_updateSkuState 'Yahoomall','D'";
                    Tiger.Common.DBClient.NonQuery(cmdText, Tools.tiger13eshopconn);
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        string salePrice = dr["商品序號"].ToString();
                        string styleid = dr["供應商料號"].ToString().Trim();
                        // Only 12-character supplier part numbers are used. They are split as 8 +
                        // 4 with 001 inserted, so ABCDEFGH1234 gives color id ABCDEFGH001 and
                        // style ABCDEFGH0011234. The product serial column is passed to GetSku in
                        // two argument positions.
                        if (styleid.Length == 12)
                        {
                            string colorid = styleid.Substring(0, 8) + "001";
                            styleid = styleid.Substring(0, 8) + "001" + styleid.Substring(8, 4);
                            UMProductBLL.Instance.GetSku(YahooMallSetting.UNION_MALL_ID, styleid, salePrice, "0", salePrice, colorid);
                        }
                    }
                    if (true)
                    {
                        // The processed file is renamed in its own folder with a completion
                        // prefix, so it is not picked up again under its original name.
                        File.Move(filename, Path.GetDirectoryName(filename) + @"\(已完成)" + Path.GetFileName(filename));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 获取Yahoo上所有的款式
        /// </summary>
        public void GetYahooAllItem()
        {
            YahooMallAPI yahooSKU = new YahooMallAPI();
            // Requests the supplier product list for products dated from four days ago through
            // tomorrow; a run on the 10th, for example, covers the 6th through the 11th. The
            // request names a callback page.
            string startdate = DateTime.Now.AddDays(-4).ToString("yyyy-MM-dd");
            string enddate = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
            string callurl = "http://appsfunc.selbevo.example/YahooMall/GetAllItemReturn.aspx";
            string pageindex = "https://tw.scm.yahooapis.com/scmapi/api/Supplier/GetSupplierProduct";
            string jsonString = "{\"ProductDateStart\":\"" + startdate + "\",\"ProductDateEnd\":\"" + enddate + "\",\"CallbackURL\":\"" + callurl + "\"}";

            string cc = yahooSKU.getCipherText(jsonString);


            int stime = yahooSKU.getTimestamp();

            string sign = yahooSKU.getSignature(cc, stime);

            string jsonS = cc;
            JObject ja = YahooMallAPI.PostHttp(pageindex, jsonS, sign, stime);
            // Waits about five seconds while pumping the Windows Forms message queue with
            // Application.DoEvents, so the UI keeps responding during the pause.
            DateTime time = DateTime.Now.AddSeconds(5.0);
            while (DateTime.Now.Ticks <= time.Ticks)
            {
                Application.DoEvents();
            }


            string aa = "GetYahooExcel";

            // The file list is read back from the database through GetYahooExcel. FileList is
            // flattened by removing brackets, line breaks and double quotes, so a one-element list
            // ["u"] becomes u, which is then downloaded.
            string resultget = Tiger.Common.DBClient.GetScalar(aa, UMTools.tiger13eshopconn).ToString();

            string json = ((object)Newtonsoft.Json.Linq.JObject.Parse(resultget).SelectToken("FileList")).ToString();
            json = json.Replace("[", "").Replace("]", "").Replace("\r\n", "").Replace("\"", "");
            string date = DateTime.Now.ToString("yyyy-MM-dd");

            DownLoadExcel(json.Trim(),date);



            time = DateTime.Now.AddSeconds(5.0);
            while (DateTime.Now.Ticks <= time.Ticks)
            {
                Application.DoEvents();
            }
        // The download target and the CSV read here are the same fixed share path, so this step
        // reads the file that was just written.
        string fileSavePath = @"\\fileserver.example\materiel\syncYahoo\GetAllYahooItem.csv";
            if (File.Exists(fileSavePath))
            {
                FileInfo fi = new FileInfo(fileSavePath);

                DataTable ds = OpenCSV(fileSavePath);

                foreach (DataRow dr in ds.Rows)
                {
                    string salePrice = dr["商品序號"].ToString();
                    string styleid = dr["供應商料號"].ToString().Trim();

                    if (styleid.Length == 12)
                    {
                        string colorid = styleid.Substring(0, 8) + "001";
                        styleid = styleid.Substring(0, 8) + "001" + styleid.Substring(8, 4);
                        // GetSku failures are swallowed per row, so one bad row neither stops the
                        // others nor gets logged. The log line is written only after a successful
                        // call.
                        try
                        {
                            UMProductBLL.Instance.GetSku(YahooMallSetting.UNION_MALL_ID, styleid, salePrice, "0", salePrice, colorid);
                            Log("yahooMall 拉款式ID：" + styleid + "ID为：" + salePrice);
                        }
                        catch { }

                    }
                }
            }
        }

        public void DownLoadExcel(string url, string date)
        {
            // Streams the response body to the fixed CSV path in 1024-byte chunks, overwriting any
            // earlier file. The date argument does not change where the file goes.
            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(url);
            HttpWebResponse ws = wr.GetResponse() as HttpWebResponse;
            System.IO.Stream st = ws.GetResponseStream();
            System.IO.Stream so = new FileStream(@"\\fileserver.example\materiel\syncYahoo\GetAllYahooItem.csv", FileMode.Create);
            byte[] by = new byte[1024];
            int osize = st.Read(by, 0, (int)by.Length);
            while (osize > 0)
            {
                so.Write(by, 0, osize);
                osize = st.Read(by, 0, (int)by.Length);
            }
            so.Close();
            st.Close();
        }




        /// <summary>
        /// 将CSV文件的数据读取到DataTable中
        /// </summary>
        /// <param name="filePath">CSV文件路径</param>
        /// <returns></returns>
        public static DataTable OpenCSV(string filePath)
        {
            // Reads a UTF-8 CSV: the first line gives the column names, and each later line gives
            // one row. Lines are split on every comma, fields beyond the header count are ignored,
            // and a line with fewer fields throws IndexOutOfRangeException.
            Encoding encoding = Encoding.UTF8;
            DataTable dt = new DataTable();
            FileStream fs = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            StreamReader sr = new StreamReader(fs, encoding);

            //记录每次读取的一行记录
            string strLine = "";
            //记录每行记录中的各字段内容
            string[] aryLine = null;
            string[] tableHead = null;
            //标示列数
            int columnCount = 0;
            //标示是否是读取的第一行
            bool IsFirst = true;
            //逐行读取CSV中的数据
            while ((strLine = sr.ReadLine()) != null)
            {
                if (IsFirst == true)
                {
                    tableHead = strLine.Split(',');
                    IsFirst = false;
                    columnCount = tableHead.Length;
                    //创建列
                    for (int i = 0; i < columnCount; i++)
                    {

                        DataColumn dc = new DataColumn(tableHead[i]);
                        dt.Columns.Add(dc);
                    }
                }
                else
                {
                    aryLine = strLine.Split(',');
                    DataRow dr = dt.NewRow();
                    for (int j = 0; j < columnCount; j++)
                    {
                        dr[j] = aryLine[j];
                    }
                    dt.Rows.Add(dr);
                }
            }
            if (aryLine != null && aryLine.Length > 0)
            {
                // The sort applies only to the table's DefaultView, so callers looping over Rows
                // see file order. It is set only when at least one data row was read.
                dt.DefaultView.Sort = tableHead[0] + " " + "asc";
            }


            sr.Close();
            fs.Close();
            return dt;
        }


    }
}
