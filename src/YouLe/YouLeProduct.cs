/*
 * Synchronizes one union mall channel's products with the YouLe merchant API. A style's data is
 * assembled from the product, category and property business layers and from the photo share, then
 * flattened into delimited strings. From there it is posted to the API, written into a dated
 * tab-separated export file, or used to push stock per SKU. GetYLitemS builds the item model,
 * GetStyleIDItem (exposed as GetStylItem) turns it into a dictionary keyed by field name, and
 * uploadStyle, uploadStyleDesc and GetUploadItem consume that dictionary, while stock rows flow
 * through UpdateAllInventory and UpdateInventoryByStyle into updateInvyBySkun and loadSkunStatus
 * copies remote storage back locally. API failures are logged with flag "F" and, when the
 * SendEmailStat app setting is "Y", mailed through SendMail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallBll;
using System.IO;
using System.Data;
using Newtonsoft.Json.Linq;
using System.Configuration;
using Tiger.Common;
using System.Web;

namespace UnionMallSync.YouLe
{
    /// <summary>
    /// Only the onhand, description, upload, SKU download and item lookup members carry logic here;
    /// every call reads the channel identity from YouLeSetting and this class keeps no fields of
    /// its own, so any instance behaves like any other.
    /// </summary>
    public class YouLeProduct : Handler, ISyncProduct
    {

        public void DownloadSku(string type)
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

        public void UpdatePrice(string styleID)
        {
        }

        /// <summary>
        /// Pushes every pending SKU row for this mall, the same run UpdateOnhand("ALL") starts.
        /// </summary>
        public void UpdateOnhand()
        {
            UpdateAllInventory();
        }

        public void UpdateOnhand(string styleID)
        {
            // The literal "ALL" selects the full pending-stock run; any other value is taken as
            // one style ID and goes through updateStyle, which uploads the style instead when no
            // remote item ID is on record for it.
            if (styleID == "ALL")
                UpdateAllInventory();
            else
                  updateStyle(styleID);

        }

        public void UpdateDesc()
        {
            
        }

        public void UpdateDesc(string styleID)
        {
             
            // Sends only the description change request; when the style lacks a default category
            // or a store category, uploadStyleDesc logs and mails instead of calling the API.
            uploadStyleDesc(styleID);

        }

        public void UpdateImage(string styleID)
        {
        }

        public void UploadProduct()
        { 
            // This path does not call the API: it writes the pending upload styles into the dated
            // export file under the ULEItem settings path.
            GetUploadItem();            
        }

        public void UploadProduct(string styleID) 
        {
            // With "ALL" the export file is written; a single style is posted through uploadStyle
            // alone, without the separate description request that updateStyle also makes.
            if (styleID == "ALL")
                GetUploadItem();            
            else
                  uploadStyle(styleID);
        }

        public void DownloadSku()
        {
            //下载邮乐状态为YES的商品，把数量更新至UulSkun表
          loadSkunStatus();

           
        }

        public void UpdateCategory(string styleID)
        { 
            
        }

        public void UpdateProperties(string styleID)
        { 
        }

        public string GetImgUrl(string filename, string name) 
        {
            //其他联盟网店有用
            throw new NotSupportedException();
        }

        public IDictionary GetStylItem(string styleID)
        { 
            // Returns an empty dictionary when the style has no default category or no SKUs, so
            // callers test Count before reading keys; building it also saves each SKU's onhand as
            // a side effect.
            return GetStyleIDItem(styleID) ;
        }

        public void UpdateImageByProp(string styleID)
        { 
        }

        public void UpdateImageByProp()
        {
            
        }         

        #region 更新邮乐商城 （前台页面上款调用、库存更新调用、下款）
        /// <summary>
        /// Builds the item model for one style, or returns null when the style has no default
        /// category for this mall or the stock query returns no SKUs. Every SKU's onhand is written
        /// back through SaveItemInvy before the SKU count is checked, so each call records
        /// inventory, including calls made only to read the dictionary.
        /// </summary>
        private YouLeItem GetYLitemS(string styleID)
        {
            string allCategory, price;
            int sprice;
            string Name = string.Empty;
            string desc;
            string categoryid; 
            YouLeItem ie = new YouLeItem(); 
            
            // An empty default category becomes the sentinel "999", which ends the build with
            // null; when a category exists the lookup is issued twice.
            categoryid = UMCategoryBLL.Instance.GetItemDefaultCategory(YouLeSetting.UNION_MALL_ID, styleID) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(YouLeSetting.UNION_MALL_ID, styleID);
            if (categoryid == "999")
            {
                ie = null;
                return ie;                 
            } 
            allCategory = UMCategoryBLL.Instance.GetItemCustomerCategoryName(YouLeSetting.UNION_MALL_ID, styleID);
            
            // Formatted with no decimals, so an original price of 199.4 becomes "199"; the sale
            // price below goes through the same formatting before int.Parse turns it back into a
            // number.
            price = UMProductBLL.Instance.GetstyleOriPrice(YouLeSetting.UNION_MALL_ID, styleID).ToString("f0");
            price = price.Replace(".00", "");
            desc = UMProductBLL.Instance.GetStyleDesc(styleID);
            sprice = int.Parse(UMProductBLL.Instance.GetSpecificPrice(UMProductBLL.Instance.GetstylePrice(YouLeSetting.UNION_MALL_ID, styleID)).ToString("f0"));

            string property = UMPropertyBLL.Instance.GetPaiPaiProductProps(YouLeSetting.UNION_MALL_ID, styleID);
            
             
            //读取款的sku
            List<UmSkun> skunList = UMProductBLL.Instance.GetStyleWSInvy(styleID, YouLeSetting.UNION_MALL_ID, 3); //0 未开通的sku,3 正常sku

            List<YouLeItemColr> colrs = new List<YouLeItemColr>();
            List<YouLeItemSize> sizes = new List<YouLeItemSize>();
            List<YouLeItemSkun> skuns = new List<YouLeItemSkun>();
            List<YouLeItemPicture> pics = new List<YouLeItemPicture>();

            // One output entry per SKU, in the order the query returns them; inventory is kept as
            // the text of Onhand and parsed back for the local save.
            foreach (UmSkun ul in skunList)
            {
                string skuID = ul.SkunID;
                string inventory = ul.Onhand.ToString();
                YouLeItemSkun item = new YouLeItemSkun();
                item.SkunID = skuID;
                item.Inventory = inventory;
                skuns.Add(item);
                UMProductBLL.Instance.SaveItemInvy(YouLeSetting.UNION_MALL_ID, skuID, int.Parse(inventory));
            }
            ie.SkunList = skuns;
            YouLeItemColr colr;
            bool ifExist = false;
            // Distinct colors by ColorID, first occurrence wins; the display name is ID, a space
            // and the name, so ColorID "01" with ColorName "Red" gives "01 Red".
            foreach (UmSkun ul in skunList)
            {
                string id, na;
                ifExist = false;
                id = ul.ColorID;
                na =ul.ColorName;
                 
                foreach (YouLeItemColr c in colrs)
                {
                    if (c.ItemColorID == id)
                    {
                        ifExist = true;
                        break;
                    }
                }
                if (!ifExist)
                {
                    colr = new YouLeItemColr(); 
                    colr.ItemColorID = id;
                    colr.ItemColorName = id + " " + na;
                    colrs.Add(colr);
                }                
            }
            ie.ColorList = colrs;

            YouLeItemSize yus;
            // Distinct sizes by SizeID, first occurrence wins, with the size name kept exactly as
            // the SKU row carries it.
            foreach (UmSkun ul in skunList)
            {
                string id, na;
                ifExist = false;
                id = ul.SizeID;
                na = ul.SizeName;

                foreach (YouLeItemSize c in sizes)
                {
                    if (c.ItemSizeID == id)
                    {
                        ifExist = true;
                        break;
                    }
                }
                if (!ifExist)
                {
                    yus = new YouLeItemSize();
                    yus.ItemSizeID = id;
                    yus.ItemSizeName = na;
                    sizes.Add(yus);
                }
            }
            ie.SizeList = sizes;



            // Only a style with SKUs gets its title, prices, description and pictures; otherwise
            // the partly filled item is dropped and null is returned.
            if (skunList.Count > 0)
            {
                // The title is head text, style name and the first eight characters of the style
                // ID, with every ampersand removed; a style ID shorter than eight characters makes
                // Substring throw.
                Name = UMProductBLL.Instance.GetStyleTitleHead(styleID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
                if(Name.Contains("&"))
                    Name = Name.Replace("&", "");

                string fstcol = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                // The HTML description is built around the style's default color, which also
                // selects the default pictures below.
                desc = UMProductBLL.GetHtmlDesc(YouLeSetting.UNION_MALL_ID, styleID, fstcol, desc);

                ie.Name = Name;
                ie.Sku = styleID;
                ie.StoreCategoryId = allCategory;
                ie.Attribute = property;
                ie.Price = price;
                ie.SalePrice = sprice.ToString();
                ie.CategoryId = categoryid;
                ie.Desc = desc;

                // Pictures are read from a UNC share and published by rewriting the share prefix
                // into the image host URL and turning backslashes into slashes.
                string path = "\\\\photoserver.example\\productphoto\\" + styleID;
                YouLeItemPicture picItem = new YouLeItemPicture();
                string filename = string.Empty;
                
                //图片 规格 默认图片
                filename = string.Concat(fstcol + "_*_", "0800_1000.jpg");
                // The file pattern is default color, an underscore, any text, then
                // "_0800_1000.jpg"; when the style's folder is missing, Pictures is left however
                // YouLeItem initializes it.
                if (Directory.Exists(path))
                { 
                    string[] files = Directory.GetFiles(path, filename);

                    List<YouLeItemPicture> picList = new List<YouLeItemPicture>();

                    // Picture IDs are 1-based positions in whatever order Directory.GetFiles
                    // returns the matches.
                    int pictureID = 1;                    

                    foreach (string file in files)
                    {
                        FileInfo fileInfo = new FileInfo(file);
                         
                        picItem = new YouLeItemPicture();
                        picItem.productID = styleID;
                        picItem.pictureID = pictureID.ToString();
                        picItem.pictureUrl = fileInfo.FullName.Replace("\\\\photoserver.example\\", "http://images.shop.example/").Replace("\\", "/");
                        picList.Add(picItem);
                        pictureID++;
                    }
                    ie.Pictures = picList;
                }

                // Color pictures are not checked against the share: one URL per color is composed
                // from a fixed name pattern, with the color ID doubling as the picture ID.
                foreach (YouLeItemColr c in colrs)
                {
                    picItem = new YouLeItemPicture();
                    picItem.pictureID = c.ItemColorID;
                    picItem.productID = styleID;
                    picItem.pictureUrl = "http://images.shop.example/productphoto/" + styleID + "/" + c.ItemColorID + "_1_2_1_0800_1000.jpg";
                    pics.Add(picItem);
                }
                ie.ColrPictures = pics;

            }
            else
            {
                ie = null;
            }
            return ie;
        }
        #endregion

        #region 修改商品信息

        private void ItemUpdateInvy(string styleID)
        {
        }

        /// <summary>
        /// Sets one SKU's remote storage through itemStorageUpdateBySKU and records the outcome in
        /// the inventory log under the row's timestamp GUID; only on success is the local item
        /// inventory updated, so a rejected call leaves the local figure as it was.
        /// </summary>
        private void updateInvyBySkun(string skunID,string inventory,Guid Timestamp)
        {
            
          Hashtable  parameters = new Hashtable();
          parameters.Add("itemSku", skunID);
          parameters.Add("itemStorage", inventory);
          string sendmessage = "merchant/itemStorageUpdateBySKU.do?";
          // The returned text must be JSON carrying returnCode and returnMessage; JObject.Parse
          // throws on anything else and the exception reaches the caller.
          string message = YouLeAPI.ConvertEncryptUrl(sendmessage, parameters);
          JObject jObject = JObject.Parse(message);


          string ErrLogCode = string.Empty;
          //returnCode 返回码(具体参考返回码对应关系)
          if (Tools.Instance.Analysis(jObject["returnCode"].ToString()) != "0000")
          {
              // A response saying no listed item was found is not mailed, but it still falls
              // through to the failure log below; this test reads the raw token rather than the
              // Analysis result.
              if (!jObject["returnMessage"].ToString().Contains("未找到相关的上架商品"))
              {
                  string returnMessage = Tools.Instance.Analysis(jObject["returnMessage"].ToString());
                  string returnCode = Tools.Instance.Analysis(jObject["returnCode"].ToString());

                  // The mail goes out only when the SendEmailStat app setting is exactly "Y"; an
                  // absent setting counts as off.
                  if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                  {
                      StringBuilder sb = new StringBuilder();
                      sb.AppendLine("出错信息:" + returnMessage);
                      sb.AppendLine("</br>");
                      sb.AppendLine("Error Code: " + returnCode);
                      sb.AppendLine("</br>");
                      sb.AppendLine("详细参数: ");
                      sb.AppendLine("</br>");
                      sb.AppendLine("商品Skun= " + skunID);
                      sb.AppendLine("</br>");
                      sb.AppendLine("商品库存数= " + inventory);
                      sb.AppendLine("</br>");
                      SendMail("邮乐 运行updateInvyBySkun方法时出错", sb.ToString());
                  }


              }

              // int.Parse runs here as well, so a non-integer inventory string throws before the
              // failure is written.
              UMProductBLL.Instance.SaveInvyLog(YouLeSetting.UNION_MALL_ChannelID, skunID, Timestamp, int.Parse(inventory), "F", "更新库存失败" + message);

              // The log key has the form skun|inventory|timestamp;, so SKU "A1" with inventory "5"
              // gives "A1|5|" followed by the GUID text and ";".
              ErrLogCode = skunID + "|" + inventory + "|" + Timestamp.ToString() + ";";
              Log(YouLeSetting.UNION_MALL_ID + "更新库存失败" + message + ":" + ErrLogCode, "F");
          }
          //returnCode=0000 返回码，0000代表成功
          //returnMessage=操作成功 返回结果，操作成功或操作失败或具体的失败原因。
          //resultsCode=SUCCESS 成功或失败，SUCCESS代表成功；FAIL代表失败
          else
          {
              // Local inventory is written only after the API accepted the value, keeping the
              // local figure equal to what the mall holds.
              UMProductBLL.Instance.SaveItemInvy(YouLeSetting.UNION_MALL_ID, skunID,int.Parse(inventory));
              UMProductBLL.Instance.SaveInvyLog(YouLeSetting.UNION_MALL_ChannelID, skunID, Timestamp, int.Parse(inventory), "Y", "");
              ErrLogCode = skunID + "|" + inventory + "|" + Timestamp.ToString() + ";";

              Log(YouLeSetting.UNION_MALL_ID + "更新库存成功" + ErrLogCode, "");
          }
        }

        /// <summary>
        /// Style-level variant of the stock update through itemStorageUpdate; unlike
        /// updateInvyBySkun it writes no inventory log entry and no local figure, only the failure
        /// log and optional mail.
        /// </summary>
        private void updateInvyByItem(string styleID, string inventory)
        {
            Hashtable parameters = new Hashtable();
            parameters.Add("itemId", styleID);
            parameters.Add("itemStorage", inventory);
            string sendmessage = "merchant/itemStorageUpdate.do?";
            string message = YouLeAPI.ConvertEncryptUrl(sendmessage, parameters);
            JObject jObject = JObject.Parse(message);

            //returnCode 返回码(具体参考返回码对应关系)
            if (Tools.Instance.Analysis(jObject["returnCode"].ToString()) != "0000")
            {
                //0000 操作成功
                //0001 签名错误
                //0002 签名参数不能为空
                //0003 随机时间戳不能为空
                //0004 商家用户名不能为空
                //0005 商家用户ID验证失败
                //0006 时间戳验证失败
                //0007 参数错误,请先检查参数是否为空，如都不为空请联系技术处理
                //8888 内部异常,请稍后重试操作

                if (!jObject["returnMessage"].ToString().Contains("未找到相关的上架商品"))
                {
                    string returnMessage = Tools.Instance.Analysis(jObject["returnMessage"].ToString());
                    string returnCode = Tools.Instance.Analysis(jObject["returnCode"].ToString());

                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("出错信息:" + returnMessage);
                        sb.AppendLine("</br>");
                        sb.AppendLine("Error Code: " + returnCode);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品SKU= " + styleID);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品库存数= " + inventory);
                        sb.AppendLine("</br>");
                        SendMail("邮乐 运行updateInvyByItem方法时出错", sb.ToString());
                    }


                }

                Log( message, "F");
            }
        }

        /// <summary>
        /// Reads the remote item list page by page and records each listed SKU through
        /// UpdateUleSkunStatus with state "Y" and its remote storage. The first, unpaged call is
        /// used only to read itemTotal.
        /// </summary>
        private void loadSkunStatus()
        {

            string sendmessage = "merchant/itemGetAll.do";
            string message = YouLeAPI.ConvertNormalUrl(sendmessage, null);
            JObject jObject = JObject.Parse(message);
            //returnCode 返回码
            if (Tools.Instance.Analysis(jObject["returnCode"].ToString()) != "0000")
            {
                Log("下载款式：" + message, "F");
            }
            else
            {
                int pageCount = 0;

                JObject JObjGetByKeyWord = (JObject)jObject["getItemList"];
                // Pages of 200 items: an itemTotal of 450 gives 450 / 200 + 1 = 3 pages, numbered
                // from 1.
                pageCount = int.Parse(Tools.Instance.Analysis(JObjGetByKeyWord["itemTotal"].ToString())) / 200 + 1;
                for (int i = 1; i <= pageCount; i++)
                {
                    //组建下载款参数
                    Hashtable parameters = new Hashtable();
                    parameters.Add("pageNo", i);
                    parameters.Add("pageSize", "200");
                    sendmessage = "merchant/itemGetAll.do?";
                    message = YouLeAPI.ConvertNormalUrl(sendmessage, parameters);
                    jObject = null;
                    jObject = JObject.Parse(message);
                    // A failed page is logged and skipped, so the remaining pages are still read.
                    if (Tools.Instance.Analysis(jObject["returnCode"].ToString()) != "0000")
                    {
                        Log("下载款式：" + message, "F");
                        continue;
                    }
                    else
                    {
                        JObjGetByKeyWord = (JObject)jObject["getItemList"];
                        // Each element must carry itemSku and itemStoreage; a non-numeric storage
                        // value makes int.Parse throw and ends the whole download.
                        JArray data = (JArray)JObjGetByKeyWord["item"];

                        for (int j = 0; j < data.Count; j++)
                        {
                            //上架状况
                            string skuID = string.Empty;
                            //邮乐上下架状态
                            string itemState = string.Empty;
                            //数量
                            int itemStoreage = 0;

                            skuID = Tools.Instance.Analysis(data[j]["itemSku"].ToString());
                            // Every SKU returned by this listing is stored as "Y"; no state field
                            // from the response is read.
                            itemState = "Y";
                            itemStoreage = int.Parse(Tools.Instance.Analysis(data[j]["itemStoreage"].ToString()));
                            UMProductBLL.Instance.UpdateUleSkunStatus(skuID, itemState, itemStoreage);

                        }
                    }

                }
            }
        }


        #endregion

        #region 获取商品
        /// <summary>
        /// Flattens the item model into the string dictionary shared by the upload, description and
        /// export paths; all values are strings, and an empty dictionary stands for "no item".
        /// </summary>
        private IDictionary GetStyleIDItem(string styleID)
        {
            IDictionary listItems = new Hashtable();
            YouLeItem item = GetYLitemS(styleID);

            if (item != null)
            {
                listItems.Add("Name", item.Name); //Title
                listItems.Add("Desc", item.Desc);
                listItems.Add("Ori", item.Price);
                listItems.Add("Cur", item.SalePrice);
                listItems.Add("Category", item.CategoryId);
                listItems.Add("CustomerCategory", item.StoreCategoryId);


                string skus = string.Empty, skuNames = string.Empty, skunS = string.Empty, skunInvyS = string.Empty, pics = string.Empty, colrPics = string.Empty, picLists = string.Empty;

                string ids = string.Empty, sizeSNameS = string.Empty, picStr = string.Empty, ulepics = string.Empty, colrlist = string.Empty;
                string psku = string.Empty, skuid = string.Empty;
                int j;

                //颜色
                foreach (YouLeItemColr c in item.ColorList)
                {
                    // Colrs and colrlist keep a trailing pipe while ColrNames is trimmed: color
                    // "01" named "01 Red" gives Colrs "01|", ColrNames "01色 01 Red" and colrlist
                    // "01 Red|".
                    skus = skus + c.ItemColorID + "|";
                    skuNames = skuNames + c.ItemColorID + "色 " + c.ItemColorName + "|";
                    colrlist = colrlist + c.ItemColorName + "|";
                }
                if (skuNames.Length > 0)
                {
                    skuNames = skuNames.Substring(0, skuNames.Length - 1);
                }

                listItems.Add("Colrs", skus);
                listItems.Add("ColrNames", skuNames);
                listItems.Add("colrlist", colrlist);

                //尺码
                skus = string.Empty;
                skuNames = string.Empty;
                foreach (YouLeItemSize s in item.SizeList)
                {
                    // Same shape for sizes: sizeS keeps its trailing pipe, while sizeNameS joins
                    // ID and name with no separator and is trimmed.
                    skus = skus + s.ItemSizeID + "|";
                    skuNames = skuNames + s.ItemSizeID + s.ItemSizeName + "|";
                }
                if (skuNames.Length > 0)
                {
                    skuNames = skuNames.Substring(0, skuNames.Length - 1);
                }

                listItems.Add("sizeS", skus);
                listItems.Add("sizeNameS", skuNames);


                //sku sku的库存                   
                skus = string.Empty;
                // SKUs are grouped by their first 13 characters: consecutive SKUs sharing that
                // prefix are joined with commas and a new prefix opens a pipe-separated group, so
                // A and B sharing a prefix followed by C give "A,B|C". The two characters after
                // the prefix are looked up as the size ID, so every SkunID needs at least 15
                // characters or Substring throws.
                foreach (YouLeItemSkun sk in item.SkunList)
                {
                    // skuid stays empty until the first SKU, which starts each string without a
                    // leading separator.
                    if (skuid == string.Empty)
                    {
                        skunS = skunS + sk.SkunID;
                        skunInvyS = skunInvyS + sk.Inventory;
                        psku = sk.SkunID.Substring(0, 13);
                        skuid = sk.SkunID;

                        sizeSNameS = sizeSNameS + GetSizeName( skuid.Substring(13, 2), item.SizeList);
                    }
                    else
                    {
                        // Only adjacency counts: a prefix seen earlier but interrupted by another
                        // one opens a new group instead of rejoining the old one.
                        if (sk.SkunID.Substring(0, 13) == psku)
                        {
                            skunS = skunS + "," + sk.SkunID;
                            skunInvyS = skunInvyS + "," + sk.Inventory;
                            psku = sk.SkunID.Substring(0, 13);
                            skuid = sk.SkunID;
                            sizeSNameS = sizeSNameS + "," + GetSizeName(skuid.Substring(13, 2), item.SizeList);
                        }
                        else
                        {
                            skunS = skunS + "|" + sk.SkunID;
                            skunInvyS = skunInvyS + "|" + sk.Inventory;
                            psku = sk.SkunID.Substring(0, 13);
                            skuid = sk.SkunID;
                            sizeSNameS = sizeSNameS + "|" + GetSizeName(skuid.Substring(13, 2), item.SizeList);
                        }
                    }
                }
                listItems.Add("skunS", skunS);
                listItems.Add("skunInvyS", skunInvyS);
                listItems.Add("sizeSNameS", sizeSNameS);

                // ipics counts the default pictures and sets how many ulepics names each color
                // gets below.
                int ipics = 0;
                //商品图片
                foreach (YouLeItemPicture p in item.Pictures)
                {
                    // Each picture becomes "id:url;", trailing semicolon included, and colrPics
                    // below uses the same form.
                    pics = pics + p.pictureID + ":" + p.pictureUrl + ";";
                    ipics++;
                }
                listItems.Add("pics", pics);

                //颜色图片
                foreach (YouLeItemPicture p in item.ColrPictures)
                {
                    colrPics = colrPics + p.pictureID + ":" + p.pictureUrl + ";";
                }
                listItems.Add("colrPics", colrPics);


                // Per color, front pictures (_2_) come before main pictures (_1_), each followed
                // by a comma, and the color closes with a pipe; when the style's photo folder is
                // missing, no color contributes anything.
                foreach (YouLeItemColr c in item.ColorList)
                {
                    string path = "\\\\photoserver.example\\productphoto\\" + styleID;
                    picStr = string.Empty;
                    if (Directory.Exists(path))
                    {
                        //正面                         
                        picStr = string.Concat(c.ItemColorID + "_2_*_", "0800_1000.jpg");
                        string[] pics2 = Directory.GetFiles(path, picStr);
                        foreach (string file in pics2)
                        {
                            FileInfo fileInfo = new FileInfo(file);
                            picLists += fileInfo.FullName.Replace("\\\\photoserver.example\\", "http://images.shop.example/");
                            picLists += ",";
                        }


                        //主图                        
                        picStr = string.Concat(c.ItemColorID + "_1_*_", "0800_1000.jpg");
                        string[] pics1 = Directory.GetFiles(path, picStr);
                        foreach (string file in pics1)
                        {
                            FileInfo fileInfo = new FileInfo(file);
                            picLists += fileInfo.FullName.Replace("\\\\photoserver.example\\", "http://images.shop.example/");
                            picLists += ",";
                        }

                        picLists += "|"; ;
                    }
                }
                // Cleanup turns backslashes into slashes, drops the comma before each pipe and
                // removes the last character: one color with files a and b goes from "a,b,|" to
                // "a,b|" to "a,b".
                picLists = picLists.Replace("\\", "/");
                picLists = picLists.Replace(",|", "|");
                if (picLists.Length > 0)
                {
                    picLists = picLists.Substring(0, picLists.Length - 1);
                }

                listItems.Add("picList", picLists);


                // Names are styleID + colorID + "_" + index + ".jpg" with indexes 0 to ipics - 1;
                // style S with colors 01 and 02 and two pictures gives
                // "S01_0.jpg,S01_1.jpg|S02_0.jpg,S02_1.jpg|", trailing pipe kept.
                foreach (YouLeItemColr c in item.ColorList)
                {
                    for (j = 0; j < ipics; j++)
                    {
                         
                        ids = c.ItemColorID;
                        ulepics = ulepics + styleID + ids + "_" + j.ToString() + ".jpg,";
                    }
                    ulepics += "|";
                }
                ulepics = ulepics.Replace(",|", "|");
                listItems.Add("ulepics", ulepics);

                //html地址
                listItems.Add("ulehtml", styleID + "_des.htm");
            }

            return listItems;
        }
        #endregion

        #region 获得商品尺码名称

        /// <summary>
        /// Linear search of the style's sizes; an unknown ID yields an empty name rather than an
        /// error.
        /// </summary>
        private string GetSizeName(string sizeID, List<YouLeItemSize> sizes)
        {
            string name = string.Empty;
            foreach (YouLeItemSize item in sizes)
            {
                if (item.ItemSizeID == sizeID)
                {
                    name = item.ItemSizeName;
                    break;
                }
            }
            return name;
        }
        #endregion

        #region 处理数据层数据发送给邮乐上
        /// <summary>
        /// Pushes each pending row from GetYouLeItem; a row whose rstamp is not GUID text makes the
        /// Guid constructor throw, and nothing here catches it, so the rows after it are not sent.
        /// </summary>
        private void UpdateAllInventory()
        {
            DataTable style = UMProductBLL.Instance.GetYouLeItem(YouLeSetting.UNION_MALL_ID);

            if (style != null)
            {
                foreach (DataRow dr in style.Rows)
                {
                    updateInvyBySkun(dr["skunid"].ToString(), dr["newinventory"].ToString(), new Guid(dr["rstamp"].ToString()));
                }
            }
        }

        /// <summary>
        /// Same as UpdateAllInventory, limited to the pending rows of one style.
        /// </summary>
        private void UpdateInventoryByStyle(string styleID)
        {
            DataTable style = UMProductBLL.Instance.GetYouLeItem(YouLeSetting.UNION_MALL_ID, styleID);

            if (style != null)
            {
                foreach (DataRow dr in style.Rows)
                {
                    updateInvyBySkun(dr["skunid"].ToString(), dr["newinventory"].ToString(), new Guid(dr["rstamp"].ToString()));
                }
            }
        }



        /// <summary>
        /// Writes one tab-separated line per pending upload style into path + yyyyMMdd + ".CSV",
        /// overwriting a file from the same day, in UTF-16 (Encoding.Unicode). InsertYouLeItem runs
        /// only after the whole file was written; any exception on the way is logged by its message
        /// and skips that call.
        /// </summary>
        private void GetUploadItem()
        {
            string path = UnionMallSync.Properties.Settings.Default.ULEItem;
            string filename = string.Empty;
            string str = string.Empty;

            DataTable extra = UMProductBLL.Instance.GetYouLeUploadItem();

            if (extra != null)
            {
                if (extra.Rows.Count > 0)
                {
                    // The settings value is used as a prefix with no separator added, so it must
                    // end with a directory separator for the file to land inside the folder.
                    filename = path + DateTime.Today.ToString("yyyyMMdd") + ".CSV";

                    try
                    {
                        StreamWriter writer = null;

                        writer = new StreamWriter(filename, false, System.Text.Encoding.Unicode);

                        // Fifteen header columns, matching the fifteen fields appended per row
                        // below.
                        str = "款号\t颜色\t颜色名称\t尺码\t尺码名称\tSkunID\tSKUN Inventory\t原价\t现价\t默认产品图\t颜色产品图\tULEPic\tULEHtml\tTitle\tDescription";


                        writer.WriteLine(str);

                        IDictionary id;
                        foreach (DataRow dr in extra.Rows)
                        {
                            // A new instance per row; with no fields of its own it gives the same
                            // result as calling GetStylItem on this instance.
                            YouLeProduct s = new YouLeProduct();

                            id = s.GetStylItem(dr["styleID"].ToString());
                            // Styles that yield an empty dictionary are left out of the file.
                            if(id.Count>0)
                            {
                                str = string.Empty;
                                // Style ID, SKU list and SKU inventory fields get an extra pipe
                                // before their tab.
                                str = dr["styleID"].ToString() + "|\t";
                                str = str + id["Colrs"].ToString() + "\t";
                                str = str + id["ColrNames"].ToString() + "\t";
                                str = str + id["sizeS"].ToString() + "\t";
                                str = str + id["sizeSNameS"].ToString() + "\t";
                                str = str + id["skunS"].ToString() + "|\t";


                                str = str + id["skunInvyS"].ToString() + "|\t";
                                str = str + id["Ori"].ToString() + "\t";
                                str = str + id["Cur"].ToString() + "\t";
                                str = str + id["pics"].ToString() + "\t";
                                str = str + id["colrPics"].ToString() + "\t";
                                str = str + id["ulepics"].ToString() + "\t";
                                str = str + id["ulehtml"].ToString() + "\t";
                                str = str + id["Name"].ToString() + "\t";
                                // Line breaks and tabs in the description become spaces, so each
                                // style stays on one line and the column count holds.
                                str = str + id["Desc"].ToString().Replace("\r", " ").Replace("\n", " ").Replace("\t", " ") + "\t";
                                if (str != string.Empty)
                                    writer.WriteLine(str);
                            }
                            
                        }
                        writer.Dispose();
                        writer.Close();

                        // Reached only when every row was written without an exception.
                        UMProductBLL.Instance.InsertYouLeItem();
                    }
                    catch (Exception ex)
                    {
                        Log(ex.Message,"F");
                    }
                }
                else
                {
                    Log( "没有数据保存", "F");
                }
            }
            else
            {
                Log( "没有数据保存", "F");
            }
        }
        #endregion

        #region 商品款式上下架
        /// <summary>
        /// Requests a description change for one style through itemApplyModifyDesc. It checks the
        /// dictionary, then the mall category, then the store category, and on each failure logs
        /// "F" and optionally mails instead of calling the API; after an accepted request GetSku is
        /// called with "0".
        /// </summary>
        private void uploadStyleDesc(string styleID)
        {
            IDictionary id = GetStylItem(styleID);
            if (id.Count > 0)
            {
                Hashtable parameters = new Hashtable();
                string desc = id["Desc"].ToString();
                // CRLF pairs are removed, not replaced, before the text is URL-encoded as UTF-8.
                desc = desc.Replace("\r\n", "");
                parameters.Add("itemNumber", styleID);
                parameters.Add("itemDescription", HttpUtility.UrlEncode(desc, Encoding.GetEncoding("UTF-8")));

                // Category "999" is the same sentinel GetYLitemS uses for a missing default
                // category.
                if (string.IsNullOrEmpty(id["Category"].ToString()) || id["Category"].ToString() == "999")
                {
                    Log("没有选择邮乐商城子分类", "F");
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("出错信息:没有选择邮乐商城子分类");
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品SKU= " + styleID);
                        sb.AppendLine("</br>");
                        SendMail("邮乐 运行uploadStyleDesc方法时出错", sb.ToString());
                    }
                }
                else if (string.IsNullOrEmpty(id["CustomerCategory"].ToString()))
                {
                    Log("没有选择邮乐示例品牌店铺分类", "F");
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("出错信息:没有选择邮乐示例品牌店铺分类");
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品SKU= " + styleID);
                        sb.AppendLine("</br>");
                        SendMail("邮乐 运行uploadStyleDesc方法时出错", sb.ToString());
                    }
                }
                else
                { 
                    //加签规则
                    //商品修改概要描述信息待审核
                    string content = string.Concat("itemNumber=", styleID);
                    // Only itemNumber=styleID is signed with the app secret; the description
                    // itself is not part of the signature.
                    string sign = ule.tomshopping.signature.Hmacmd5.getUleSignature(content, YouLeSetting.Appsecret);
                    parameters.Add("sign", sign);
                    string mess = "merchant/itemApplyModifyDesc.do";


                    // The reply must be JSON; JObject.Parse throws otherwise and nothing in this
                    // method catches it.
                    string strReturn = YouLeAPI.PostAndGetResourceII(mess, parameters);
                    JObject jObject = JObject.Parse(strReturn);
                    //returnCode 返回码(具体参考返回码对应关系)
                    if (Tools.Instance.Analysis(jObject["returnCode"].ToString()) != "0000")
                    {
                        //0000 操作成功
                        //0001 签名错误
                        //0002 签名参数不能为空
                        //0003 随机时间戳不能为空
                        //0004 商家用户名不能为空
                        //0005 商家用户ID验证失败
                        //0006 时间戳验证失败
                        //0007 参数错误,请先检查参数是否为空，如都不为空请联系技术处理
                        //8888 内部异常,请稍后重试操作

                        string returnMessage = Tools.Instance.Analysis(jObject["returnMessage"].ToString());
                        string returnCode = Tools.Instance.Analysis(jObject["returnCode"].ToString());

                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("出错信息:" + returnMessage);
                            sb.AppendLine("</br>");
                            sb.AppendLine("Error Code: " + returnCode);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine("商品SKU= " + styleID);
                            sb.AppendLine("</br>");
                            if (!string.IsNullOrEmpty(id["Name"].ToString()))
                            {
                                sb.AppendLine("商品名称： " + id["Name"].ToString());
                                sb.AppendLine("</br>");
                            }
                            SendMail("邮乐 运行uploadStyleDesc方法时出错", sb.ToString());
                        }

                    }

                    // The return code is tested again to split the failure log from the success
                    // step; on failure the raw reply is logged.
                    if (Tools.Instance.Analysis(jObject["returnCode"].ToString()) != "0000")
                    {

                        Log(strReturn, "F");
                    }
                    //returnCode=0000 返回码，0000代表成功
                    //returnMessage=操作成功 返回结果，操作成功或操作失败或具体的失败原因。
                    //resultsCode=SUCCESS 成功或失败，SUCCESS代表成功；FAIL代表失败
                    else
                    {
                        // Called with "0" after an accepted request; uploadStyle does the same
                        // after itemAdd succeeds.
                        UMProductBLL.Instance.GetSku(YouLeSetting.UNION_MALL_ID, styleID, "0");
                    }
                }
            }
            else
            {
                // Reached when GetYLitemS produced no item, which covers both a missing default
                // category and a style without SKUs.
                Log("没有选择邮乐商城分类", "F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("出错信息:没有选择邮乐商城分类");
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品SKU= " + styleID);
                    sb.AppendLine("</br>");
                    SendMail("邮乐 运行uploadStyleDesc方法时出错", sb.ToString());
                }
            }
        }

        /// <summary>
        /// Posts a new style through itemAdd using the flattened dictionary: color names, per-SKU
        /// size names, prices, grouped SKUs with their inventories, and the picture list. Weight
        /// "2", itemDCId "148", tax rate "0.17" and package count "1" are fixed values sent with
        /// every style.
        /// </summary>
        private void uploadStyle(string styleID)
        {
            IDictionary id = GetStylItem(styleID);
            if (id.Count > 0)
            {
                Hashtable parameters = new Hashtable();
                string skuColr = id["colrlist"].ToString();
                parameters.Add("itemColor", skuColr);
                string sizeSNameS = id["sizeSNameS"].ToString();
                parameters.Add("itemStandard", sizeSNameS);
                parameters.Add("itemName", id["Name"].ToString());
                parameters.Add("itemPrice", id["Ori"].ToString());
                parameters.Add("itemSalePrice", id["Cur"].ToString());
                parameters.Add("itemStorage", id["skunInvyS"].ToString());
                parameters.Add("itemWeight", "2");
                parameters.Add("itemPictures", id["picList"].ToString());
                parameters.Add("itemDCId", "148");
                parameters.Add("itemCategoryId", id["Category"].ToString());

                if (string.IsNullOrEmpty(id["Category"].ToString()) || id["Category"].ToString() == "999")
                {
                    Log("没有选择邮乐商城子分类", "F");
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("出错信息:没有选择邮乐商城子分类");
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品SKU= " + styleID);
                        sb.AppendLine("</br>");
                        SendMail("邮乐 运行UploadStyle 上款时出错", sb.ToString());
                    }
                }
                else
                {
                    // itemStoreCategory is added before its emptiness check; when it is empty the
                    // request is never sent, so the extra entry has no effect.
                    parameters.Add("itemStoreCategory", id["CustomerCategory"].ToString());
 
                    if (string.IsNullOrEmpty(id["CustomerCategory"].ToString()))
                    {
                        Log("没有选择邮乐示例品牌店铺分类", "F");
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("出错信息:没有选择邮乐示例品牌店铺分类");
                            sb.AppendLine("</br>");
                            sb.AppendLine("商品SKU= " + styleID);
                            sb.AppendLine("</br>");
                            SendMail("邮乐 运行UploadStyle 上款时出错", sb.ToString());
                        }
                    }
                    else
                    {
                        // itemSkus and itemStorage use the same comma and pipe grouping from
                        // GetStyleIDItem, so their positions line up SKU by SKU.
                        parameters.Add("itemSkus", id["skunS"].ToString());
                        parameters.Add("itemNumber", styleID);
                        parameters.Add("itemBrand", "示例品牌");
                        string desc = id["Desc"].ToString();
                        desc = desc.Replace("\r\n", "");
                        parameters.Add("itemDescription", HttpUtility.UrlEncode(desc, Encoding.GetEncoding("UTF-8")));
                        parameters.Add("taxRate", "0.17");
                        parameters.Add("packageCount", "1");
                        parameters.Add("nationalStandardNum", "");
                        parameters.Add("itemAttribute", "");
                        parameters.Add("isDisplayColorImg", "1");

                        //签名规则
                        string content = "itemName=" + id["Name"].ToString() + "&itemSalePrice=" + id["Cur"].ToString() + "&itemStorage=" + id["skunInvyS"].ToString() + "&itemWeight=2&itemPictures=" + id["picList"].ToString() + "&itemCategoryId=" + id["Category"].ToString() + "&itemDCId=148&itemStoreCategory=" + id["CustomerCategory"].ToString() + "&itemSkus=" + id["skunS"].ToString() + "&itemNumber=" + styleID + "&taxRate=0.17&packageCount=1";
                        // The signed string is built separately from the parameter table, in a
                        // fixed order, and covers only some of the fields, so a change to any
                        // signed value has to be made both in the table and in this string.
                        string sign = ule.tomshopping.signature.Hmacmd5.getUleSignature(content, YouLeSetting.Appsecret);
                        parameters.Add("sign", sign);

                        //3.4.2 系统新增款式接口 merchant/itemAdd.do 规则为加签
                        string mess = "merchant/itemAdd.do";


                        // PostAndGetResourceII returns the reply text; a non-JSON reply makes
                        // JObject.Parse throw out of this method.
                        string strReturn = YouLeAPI.PostAndGetResourceII(mess, parameters);
                        JObject jObject = JObject.Parse(strReturn);
                        //returnCode 返回码(具体参考返回码对应关系)
                        if (Tools.Instance.Analysis(jObject["returnCode"].ToString()) != "0000")
                        {
                            //0000 操作成功
                            //0001 签名错误
                            //0002 签名参数不能为空
                            //0003 随机时间戳不能为空
                            //0004 商家用户名不能为空
                            //0005 商家用户ID验证失败
                            //0006 时间戳验证失败
                            //0007 参数错误,请先检查参数是否为空，如都不为空请联系技术处理
                            //8888 内部异常,请稍后重试操作

                            string returnMessage = Tools.Instance.Analysis(jObject["returnMessage"].ToString());
                            string returnCode = Tools.Instance.Analysis(jObject["returnCode"].ToString());

                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("出错信息:" + returnMessage);
                                sb.AppendLine("</br>");
                                sb.AppendLine("Error Code: " + returnCode);
                                sb.AppendLine("</br>");
                                sb.AppendLine("详细参数: ");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品SKU= " + styleID);
                                sb.AppendLine("</br>");
                                if (!string.IsNullOrEmpty(id["Name"].ToString()))
                                {
                                    sb.AppendLine("商品名称： " + id["Name"].ToString());
                                    sb.AppendLine("</br>");
                                }
                                if (!string.IsNullOrEmpty(id["Category"].ToString()))
                                {
                                    sb.AppendLine("邮乐示例品牌店铺分类Category= " + id["Category"].ToString());
                                    sb.AppendLine("</br>");
                                }
                                SendMail("邮乐 运行UploadStyle 上款时出错", sb.ToString());
                            }
                        }



                        //returnCode=0000 新增商品时响应
                        //returnMessage=item add success! 新增商品结果描述
                        //resultsCode=SUCCESS  新增结果SUCCESS=成功  FAIL=失败
                        //item_id  商品ID
                        if (Tools.Instance.Analysis(jObject["returnCode"].ToString()) != "0000")
                        {

                            Log(strReturn, "F");
                        }
                        //returnCode=0000 返回码，0000代表成功
                        //returnMessage=操作成功 返回结果，操作成功或操作失败或具体的失败原因。
                        //resultsCode=SUCCESS 成功或失败，SUCCESS代表成功；FAIL代表失败
                        else
                        {
                            //发图成功后额外处理
                            UMProductBLL.Instance.GetSku(YouLeSetting.UNION_MALL_ID, styleID, "0");
                        }
                    }
                }
            }
            else
            {
                // Reached when GetYLitemS produced no item, which covers both a missing default
                // category and a style without SKUs.
                Log("没有选择邮乐商城分类", "F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("出错信息:没有选择邮乐商城分类");
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品SKU= " + styleID);
                    sb.AppendLine("</br>");
                    SendMail("邮乐 运行UploadStyle 上款时出错", sb.ToString());
                }
            }
        }

        /// <summary>
        /// A style with no remote item ID on record is uploaded first and then gets its description
        /// request; a style that has an ID only gets its pending SKU stock pushed.
        /// </summary>
        private void updateStyle(string styleID)
        {
            if (string.IsNullOrEmpty(UMProductBLL.Instance.LoadSkuIID(YouLeSetting.UNION_MALL_ID, styleID)))
            {
                uploadStyle(styleID);
                uploadStyleDesc(styleID);
            }
            else
            {
                UpdateInventoryByStyle(styleID);
            }
        }
        #endregion

        #region 发送错误邮件
        /// <summary>
        /// Wraps title and message in an HTML span together with the current user and machine name.
        /// It then sends through SystemFunction.SendMail to three recipient sets, looked up for
        /// this mall by the role codes "F", "T" and "C".
        /// </summary>
        public void SendMail(string Title, string Message)
        {
            StringBuilder strMessage = new StringBuilder();
            strMessage.AppendLine("<span>" + Title + ":");
            strMessage.AppendLine("</br>");
            strMessage.AppendLine(Message);
            strMessage.AppendLine("</br>");
            strMessage.AppendLine("操作人:" + Environment.UserName);
            strMessage.AppendLine("</br>");
            strMessage.AppendLine("操作机号:" + Environment.MachineName);
            strMessage.AppendLine("</br>");
            strMessage.AppendLine("</span>");
            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(YouLeSetting.UNION_MALL_ID, "F"),
            Tools.Instance.GetEmailRole(YouLeSetting.UNION_MALL_ID, "T"),
            Tools.Instance.GetEmailRole(YouLeSetting.UNION_MALL_ID, "C"),
            Title, strMessage.ToString());
        }
        #endregion






        /// <summary>
        /// Always throws NotSupportedException, so callers on this channel get no generated HTML
        /// from here.
        /// </summary>
        public string GetHtml(string styleID)
        {
            throw new NotSupportedException();
        }
    }
}
