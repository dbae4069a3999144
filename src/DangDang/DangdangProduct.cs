/*
 * Keeps a Dangdang shop listing in step with local product data. For a style or SKU code it reads
 * titles, prices, categories, stock and photos through the business-layer singletons, writes a
 * request XML file into a dated folder, and posts that file to the Dangdang API. Each reply is
 * judged by searching its text for known success or error phrases. The public interface methods
 * route by code length and by whether a Dangdang item ID is already stored: new styles go through
 * AddItem, and listed ones go through UpdateItem, which can fall back to delete-and-add. GetItem
 * assembles the item object, CreateXmlByColor turns it into the file for each call type, and
 * accepted replies are recorded back through UMProductBLL. Failures in the publish and update
 * workflows are reported by mail or log rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Data;
using System.Xml;
using System.IO;
using UnionMallBll;
using UnionMallEntity;
using Tiger.Common;

namespace UnionMallSync.DangDang
{
    /// <summary>
    /// Implements the sync interface for one mall channel; the channel ID, shop ID and app key all
    /// come from DangdangSetting, and Log is inherited from the Handler base because it is not
    /// declared here. Most public members only choose which private workflow to run.
    /// </summary>
    public  class DangdangProduct :Handler, ISyncProduct
    {
        #region ISyncProduct 成员

        public string GetHtml(string styleID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The type argument is not read; every call runs the same full download of the shop's
        /// listings and their SKU mappings.
        /// </summary>
        public void DownloadSku(string type)
        {
            downloadskun();
        }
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
        /// Prices are pushed in batch only for codes that already have a stored Dangdang mapping;
        /// an unmapped style goes through the full UpdateItem path instead, which adds the item
        /// when no Dangdang item ID can be found for it.
        /// </summary>
        public void UpdatePrice(string styleID)
        {
            // Only the first 11 characters of the trimmed code are used, so a 15-character SKU
            // code is reduced to its 11-character style code. A code shorter than 11 characters
            // makes Substring throw ArgumentOutOfRangeException, and nothing here catches it.
            string itemID = GetItemID(styleID.Trim().Substring(0, 11));
            if (!string.IsNullOrEmpty(itemID))
                UpdatePriceItems(styleID.Trim().Substring(0, 11));
            else
                UpdateItem(styleID.Trim().Substring(0, 11));
        }

        public void UpdateOnhand()
        {
            //修改sku库存
            throw new NotImplementedException();
        }

        /// <summary>
        /// Routes a stock update by the length of the trimmed code: 15 characters is treated as a
        /// single SKU, 11 characters with a stored mapping as a whole style whose SKUs are pushed
        /// one by one, and anything else, including an unmapped 11-character style, as a full item
        /// update.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            string itemID = GetItemID(styleID);
            //商品
            if (styleID.Trim().Length == 15)
            {
                bool onsale = false;
                // onsale comes back true only when the SKU was found in the local stock list.
                // result is false when Dangdang did not report success for the stock call.
                bool result = UpdateOnhandBySku(styleID, itemID, ref  onsale);
                if (!result)
                {
                    // A failed push for a SKU that exists locally leads to a full update of its
                    // style, taken from the first 11 characters, so the listing is rebuilt from
                    // current data. A SKU missing locally has already been set to zero on Dangdang
                    // and gets no further action.
                    if (onsale)
                    {
                        UpdateItem(SystemFunction.Left(styleID, 11));
                    }
                }
            }
            //结合包
            else if (styleID.Trim().Length == 11 && !string.IsNullOrEmpty(itemID))
            {
                bool existsinvy = false;
                // Every SKU returned for the style is pushed with its own on-hand count and
                // timestamp.
                bool result = UpdateOnhandBystyle(styleID, itemID, ref  existsinvy);
            }
            else
            {
                // Codes of other lengths and 11-character styles without a stored mapping are
                // rebuilt through UpdateItem, which adds the item when Dangdang has no item ID for
                // it.
                UpdateItem(styleID);
            }
            //修改sku库存
        }

        public void UpdateDesc()
        {
            //修改描述，包括图片描述
            throw new NotImplementedException();
        }

        /// <summary>
        /// Description changes go through the full item update, which resends the whole detail XML,
        /// including the HTML description, and then re-uploads the picture package.
        /// </summary>
        public void UpdateDesc(string styleID)
        {
            //修改描述，包括图片描述
            UpdateItem(styleID);
        }

        /// <summary>
        /// Only the picture package is rebuilt and uploaded; item fields are not resent.
        /// </summary>
        public void UpdateImage(string styleID)
        {
            //修改图片
            UploadItemPic(styleID);
        }


        /// <summary>
        /// New and taken-down styles share the update path: UpdateItem adds the item when no
        /// Dangdang item ID is found and otherwise resends its details.
        /// </summary>
        public void UploadProduct(string styleID)
        {
            //上传商品（新品和下架产品）
            UpdateItem(styleID);
        }

        public void DownloadSku()
        {
            //下载所有商品skun，与erp比对
            throw new NotImplementedException();
        }


        /// <summary>
        /// Only the public-column request is sent for the style; the category value GetItem builds
        /// is not part of that request.
        /// </summary>
        public void UpdateCategory(string styleID)
        {
            UpdatePublicColumns(styleID);
        }

        public void UpdateProperties(string styleID)
        {
            //修改sku属性（颜色、size）会直接修改图片路径
            throw new NotImplementedException();
        }

        public string GetImgUrl(string filename, string name)
        {
            throw new NotImplementedException();
        }

        public System.Collections.IDictionary GetStylItem(string styleID)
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


        public void UploadProduct()
        {
            throw new NotImplementedException();
        }
        #endregion


        #region 实现接口

        /// <summary>
        /// 添加商品
        /// </summary>
        /// <param name="styleID"></param>
        private void AddItem(string styleID)
        {
            // Publishes a style as a new Dangdang item. It builds the item from local data, writes
            // the addItems XML and posts it with dangdang.item.add. On an accepted reply it sets
            // the public columns and uploads the picture package. Errors are reported by mail
            // rather than thrown to the caller.
            List<DangDangFiled> parameters = new List<DangDangFiled>();
            parameters.Add(new DangDangFiled("gShopID", DangdangSetting.ShopId));
            string str = string.Empty;
            string addxmlpath = string.Empty;
            string addxml = string.Empty;
            bool hasCrePics = false;
            try
            {
                // GetItem returns null when the style has no mall category, and it has already
                // logged and mailed that case before returning.
                DangDangItem item = GetItem(styleID, "addItems");
                if (item == null)
                {
                    string brand = UMProductBLL.Instance.GetStyleBrand(styleID);
                    // Styles of brand KID or LAD stop here without a second mail.
                    if (brand == "KID" || brand == "LAD")
                        return;
                    // str is never empty at this point, so the mail below is always built. It goes
                    // to a fixed recipient list instead of the role-based list that SendMail
                    // reads.
                    str =  styleID + "没有选择" + DangdangSetting.UNION_MALL_NAME + "Category";
                    if (!string.IsNullOrEmpty(str))
                    {
                        StringBuilder body = new StringBuilder();
                        body.AppendLine("<span>" +"当当 添加商品" + styleID + "时出错:");
                        body.AppendLine("</br>");
                        body.AppendLine("出错信息:" + str);
                        body.AppendLine("</br>");
                        body.AppendLine();
                        body.AppendLine("</br>");
                        body.AppendLine("操作人:" + System.Environment.UserName);
                        body.AppendLine("</br>");
                        body.AppendLine("操作机号:" + System.Environment.MachineName);
                        body.AppendLine("</br>");
                        body.AppendLine("</span>");
                        SystemFunction.SendMail("eshop@mail.example", "staff1@mail.example;staff2@mail.example;staff3@mail.example;staff4@mail.example;staff5@mail.example",
                            "", "当当 添加商品" + styleID + "时出错", body.ToString());
                    }

                    return;
                }
                // SpecilaItemInfo is null when GetItem stopped early for an addItems call because
                // no SKU has stock, so an item with nothing on hand is never published by this
                // method.
                if (item.SpecilaItemInfo == null)
                    return;
                string xmlstr = string.Empty;
                // CreateXmlByColor returns key/value pairs; only xml and xmlpath are read here,
                // and the path names the file on disk that is uploaded as the addItems request. A
                // null return makes the foreach throw, and the catch below turns that into a mail.
                List<DangDangFiled> lstAdds = CreateXmlByColor(item, "addItems", ref xmlstr);
                foreach (DangDangFiled addd in lstAdds)
                {
                    if (addd.Key == "xml")
                        addxml = addd.Value;
                    if (addd.Key == "xmlpath")
                        addxmlpath = addd.Value;
                }
                IDictionary<string, string> dic = new Dictionary<string, string>();
                IDictionary<string, DANGDANGFiles> dicf = new Dictionary<string, DANGDANGFiles>();
                dicf.Add("addItems", new DANGDANGFiles(addxmlpath));
                // The request body is the XML file itself, sent under the addItems key; the plain
                // parameter dictionary stays empty.
                str = DangdangAPI.Instance.apiclick("dangdang.item.add", dic, dicf);
                // Besides the success message, replies saying the name, the brand and model, or
                // the barcode already exists are also accepted. Re-adding a style that Dangdang
                // already holds therefore still goes on to set columns and pictures instead of
                // mailing an error.
                if (!(str.Contains("发布商品成功") || str.Contains("商品名称：此商品名称已存在") || str.Contains("品牌型号:此品牌和型号/货号已存在") || str.Contains("条形码：此条形码已存在")))
                {
                    SendMail("当当 发布商品" + styleID + "时出错", "</br>" +  str);
                    return;
                }
                hasCrePics = true;
                // Public columns and then pictures follow only after an accepted add.
                UploadItemsPublicColumns(item);
                // The picture upload rebuilds the item through GetItem with setItemsPics, which
                // looks the Dangdang item ID up again; UploadItemPic returns without uploading
                // when that lookup finds none yet.
                if (!string.IsNullOrEmpty(addxmlpath)&hasCrePics)
                    UploadItemPic(styleID);
            }
            catch (Exception exc)
            {
                // Any exception is reduced to its message plus the last API reply in a mail. This
                // includes ones from GetItem's data lookups, from XML building or from the API
                // call.
                SendMail("当当 发布商品" + styleID + "时出错", exc.Message + "</br>"+ str);
            }
        }

        /// <summary>
        /// 更新商品
        /// </summary>
        /// <param name="styleID"></param>
        private void UpdateItem(string styleID)
        {
            // Resends a listed style's full detail through dangdang.item.detail.update. A missing
            // item ID turns the call into AddItem. A reply saying the sale attributes must not
            // change leads to deleting the item and adding it again, and any other failure is
            // retried once. Pictures are re-uploaded afterwards. When the XML marked the item for
            // take-down, the marked item is deleted last.
            List<DangDangFiled> parameters = new List<DangDangFiled>();
            parameters.Add(new DangDangFiled("gShopID", DangdangSetting.ShopId));
            string str = string.Empty;
            string updatexmlpath = string.Empty;
            string updatexml = string.Empty;
            string deletstr = string.Empty;
            try
            {
                // The updateItems method name matters to GetItem only in that it is not addItems,
                // so styles without stock still get their full SKU list here.
                DangDangItem item = GetItem(styleID, "updateItems");
                if (item == null)
                {
                    string brand = UMProductBLL.Instance.GetStyleBrand(styleID);
                    if (brand == "KID" || brand == "LAD")
                        return;
                    str = styleID + "没有选择" + DangdangSetting.UNION_MALL_NAME + "Category";
                    // Unlike AddItem, this path logs the missing category with the F flag and
                    // mails through the role-based SendMail.
                    Log(str, "F");
                    SendMail("当当 更新商品" + styleID + "时出错", str);
                    return;
                }
                // An empty item ID means neither the local mapping nor the barcode searches in
                // GetStyleItemID found the item on Dangdang. The style is then added instead, and
                // the picture and take-down steps below are skipped by the return.
                if (string.IsNullOrEmpty(item.itemID))
                {
                    //做一次增加操作
                    AddItem(styleID);
                    return;
                }
                //因为有价格和库存的分开更新，所以要依据库存情况控制上下架
                string xmlstr = string.Empty;
                // The updateItemsDetail name selects the update block of CreateXmlByColor.
                // Building that block can already delete a local SKU mapping when every mapped SKU
                // carries the take-down marker, and in that case deleting holds the Dangdang item
                // ID to remove.
                List<DangDangFiled> lstAdds = CreateXmlByColor(item, "updateItemsDetail", ref xmlstr);
                foreach (DangDangFiled addd in lstAdds)
                {
                    if (addd.Key == "xml")
                        updatexml = addd.Value;
                    if (addd.Key == "xmlpath")
                        updatexmlpath = addd.Value;
                    if (addd.Key == "deleting")
                        deletstr = addd.Value;
                }

                IDictionary<string, string> dic = new Dictionary<string, string>();
                IDictionary<string, DANGDANGFiles> dicf = new Dictionary<string, DANGDANGFiles>();
                dicf.Add("updateItemsDetail", new DANGDANGFiles(updatexmlpath));
                // Success is judged by the same phrase used for adding; the file goes under the
                // updateItemsDetail key with no plain parameters.
                str = DangdangAPI.Instance.apiclick("dangdang.item.detail.update", dic, dicf);
                if (!str.Contains("发布商品成功"))
                {
                    // This reply means the color or size attributes differ from what Dangdang
                    // stored. The detail update cannot change them, so the item is deleted and
                    // published anew.
                    if (str.Contains("销售属性：修改后的商品销售属性必须与修改前保持一致"))
                    {
                        //重新上传
                        IDictionary<string, string> dicdel = new Dictionary<string, string>();
                        dicdel.Add("it", item.itemID);
                        string result = DangdangAPI.Instance.apiclick("dangdang.items.delete", dicdel, dicf);
                        // Local SKU mappings are cleared only when Dangdang confirms the delete,
                        // so AddItem below stores fresh ones. If the delete failed, the add below
                        // still runs.
                        if (result.Contains("删除商品成功"))
                        {
                            for (int i = 0; i < item.SpecilaItemInfo.Count; i++)
                            {
                                // Each SKU's stored mapping is cleared by that SKU's outer item ID
                                // under this mall's ID.
                                UMProductBLL.Instance.DelSkuIDByStyle(DangdangSetting.UNION_MALL_ID, item.SpecilaItemInfo[i].outerItemID);
                            }


                        }
                        //此处增加一个延迟
                        System.Threading.Thread.Sleep(5000);
                        // After the five-second pause the style is published again through
                        // AddItem. This method then returns without its own picture step, because
                        // AddItem uploads pictures after an accepted add.
                        AddItem(styleID);
                        return;
                    }
                    else
                    {
                        //对当当来说，这个一般是库存原因导致的，重新发送
                        str = DangdangAPI.Instance.apiclick("dangdang.item.detail.update", dic, dicf);
                        // A second identical post is made, and only a failure of that retry is
                        // mailed. Public columns are not set on this path, even when the retry
                        // succeeds.
                        if (!str.Contains("发布商品成功"))
                        {
                            SendMail("当当 更新商品" + styleID + "时出错", "</br>" + str);
                        }
                    }
                }
                else
                {
                    // Public columns are set only after a first-try success.
                    UploadItemsPublicColumns(item);
                }

            }
            catch (Exception exc)
            {
                SendMail("当当 更新商品" + styleID + "时出错", exc.Message + "</br>" + str);
            }
            // Pictures are re-uploaded after every update that got past the early returns,
            // including one whose try block threw, so a failed detail update still refreshes the
            // photos.
            UploadItemPic(styleID);
            // The take-down delete runs only when an XML file path was produced and the XML
            // builder recorded an item ID under deleting. It comes after the picture upload, and
            // its reply is not checked.
            if (!string.IsNullOrEmpty(updatexmlpath))
            {
                if (string.IsNullOrEmpty(deletstr))
                {
                }
                else
                {
                    //用于删除上传的上下架
                    DeletingItem(deletstr);
                }
            }
        }
        /// <summary>
        /// 更新详情
        /// </summary>
        /// <param name="styleID"></param>
        private void UpdateItemDesc(string styleID)
        {
            List<DangDangFiled> parameters = new List<DangDangFiled>();
            parameters.Add(new DangDangFiled("gShopID", DangdangSetting.ShopId));
            string str = string.Empty;
            string updatexmlpath = string.Empty;
            string updatexml = string.Empty;
            string deletstr = string.Empty;
            try
            {
                DangDangItem item = GetItem(styleID, "updateItems");
                if (item == null)
                {
                    string brand = UMProductBLL.Instance.GetStyleBrand(styleID);
                    if (brand == "KID" || brand == "LAD")
                        return;
                    str = styleID + "没有选择" + DangdangSetting.UNION_MALL_NAME + "Category";
                    Log(str, "F");
                    SendMail("当当 更新商品" + styleID + "时出错", str);
                    return;
                }
                if (string.IsNullOrEmpty(item.itemID))
                {
                    //做一次增加操作
                    AddItem(styleID);
                    return;
                }
                //因为有价格和库存的分开更新，所以要依据库存情况控制上下架
                string xmlstr = string.Empty;
                List<DangDangFiled> lstAdds = CreateXmlByColor(item, "UpdateItemDesc", ref xmlstr);
                foreach (DangDangFiled addd in lstAdds)
                {
                    if (addd.Key == "xml")
                        updatexml = addd.Value;
                    if (addd.Key == "xmlpath")
                        updatexmlpath = addd.Value;
                    if (addd.Key == "deleting")
                        deletstr = addd.Value;
                }

                IDictionary<string, string> dic = new Dictionary<string, string>();
                IDictionary<string, DANGDANGFiles> dicf = new Dictionary<string, DANGDANGFiles>();
                dicf.Add("updateItemsDetail", new DANGDANGFiles(updatexmlpath));
                str = DangdangAPI.Instance.apiclick("dangdang.item.detail.update", dic, dicf);
                if (!str.Contains("发布商品成功"))
                {
                    if (str.Contains("销售属性：修改后的商品销售属性必须与修改前保持一致"))
                    {
                        //重新上传
                        IDictionary<string, string> dicdel = new Dictionary<string, string>();
                        dicdel.Add("it", item.itemID);
                        string result = DangdangAPI.Instance.apiclick("dangdang.items.delete", dicdel, dicf);
                        if (result.Contains("删除商品成功"))
                        {
                            for (int i = 0; i < item.SpecilaItemInfo.Count; i++)
                            {
                                UMProductBLL.Instance.DelSkuIDByStyle(DangdangSetting.UNION_MALL_ID, item.SpecilaItemInfo[i].outerItemID);
                            }


                        }
                        //此处增加一个延迟
                        System.Threading.Thread.Sleep(5000);
                        AddItem(styleID);
                        return;
                    }
                    else
                    {
                        //对当当来说，这个一般是库存原因导致的，重新发送
                        str = DangdangAPI.Instance.apiclick("dangdang.item.detail.update", dic, dicf);
                        if (!str.Contains("发布商品成功"))
                        {
                            SendMail("当当 更新商品" + styleID + "时出错", "</br>" + str);
                        }
                    }
                }
                UploadItemsPublicColumns(item);
            }
            catch (Exception exc)
            {
                SendMail("当当 更新商品" + styleID + "时出错", exc.Message + "</br>" + str);
            }
            UploadItemPic(styleID);
            if (!string.IsNullOrEmpty(updatexmlpath))
            {
                if (string.IsNullOrEmpty(deletstr))
                {
                }
                else
                {
                    //用于删除上传的上下架
                    DeletingItem(deletstr);
                }
            }
        }
        /// <summary>
        /// 更新价格
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdatePriceItems(string styleID)
        {
            // Pushes every SKU price of a style to dangdang.items.price.update in batches of 11,
            // each written to its own numbered file. For 25 SKUs the loop writes styleID_1.xml
            // with SKUs 0 to 10, styleID_2.xml with 11 to 21 and styleID_3.xml with 22 to 24, and
            // it stops once loopcount reaches 25. An empty list still sends one file with an empty
            // ItemsList before the check below ends the loop.
            List<UmSkun> lstSkun = UMProductBLL.Instance.GetStyleWSInvy(styleID, DangdangSetting.UNION_MALL_ID, 2);
            int fileCount=0;
            int loopcount = 0;
            while (true)
            {
                //生成一个XML文件
                XmlDocument xmlDoc = new XmlDocument();
                // Every batch is a new document with the GBK declaration and the
                // updateMultiItemsStock function ID, stamped with the current time.
                XmlNode node = xmlDoc.CreateXmlDeclaration("1.0", "GBK", null);
                xmlDoc.AppendChild(node);
                XmlElement root = xmlDoc.CreateElement("request");
                XmlElement e1 = xmlDoc.CreateElement("functionID");
                e1.InnerText = "updateMultiItemsStock";
                root.AppendChild(e1);
                e1 = xmlDoc.CreateElement("time");
                e1.InnerText = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                root.AppendChild(e1);
                e1 = xmlDoc.CreateElement("ItemsList");
                XmlElement e2 = null;
                // loopcount carries over between batches, so each inner loop resumes at the first
                // SKU not yet sent, while updatecount starts again from zero for every file.
                int updatecount = 0;
                for (int i = loopcount; i < lstSkun.Count; i++)
                {
                    XmlElement node2 = xmlDoc.CreateElement("ItemUpadteInfo");
                    //sku
                    e2 = xmlDoc.CreateElement("outerItemID");
                    e2.InnerText = lstSkun[i].SkunID;
                    node2.AppendChild(e2);
                    e2 = xmlDoc.CreateElement("unitPrice");
                    // decimal.Parse uses the current culture, and a price that does not parse
                    // throws here. This happens outside the try below, so it ends the whole method
                    // instead of only the batch.
                    e2.InnerText = decimal.Parse(lstSkun[i].Price).ToString("f2");
                    node2.AppendChild(e2);
                    e1.AppendChild(node2);
                    loopcount++;
                    updatecount++;
                    // The count check runs after the SKU has been added, so a batch closes at 11
                    // entries rather than 10.
                    if (updatecount > 10)
                    {
                        break;
                    }
                }
                root.AppendChild(e1);
                xmlDoc.AppendChild(root);
                fileCount++;
                // Batch files go into a prices subfolder of the day's folder and are named by
                // style and batch number. A rerun for the same style on the same day therefore
                // replaces the earlier files.
                string spath = Properties.Settings.Default.DangDangItem + DateTime.Today.ToString("yyyyMMdd") + @"\prices\";
                string dhtmlpath = string.Empty;
                if (!Directory.Exists(spath))
                {
                    //不存在则创建该文件夹
                    Directory.CreateDirectory(spath);
                }
                spath += styleID + "_" + fileCount.ToString()+".xml";
                xmlDoc.Save(spath);
                try
                {

                    //调用API修改商品价格
                    IDictionary<string, string> dp = new Dictionary<string, string>();
                    IDictionary<string, DANGDANGFiles> dpFiles = new Dictionary<string, DANGDANGFiles>();
                    dpFiles.Add("multiItemsInfo", new DANGDANGFiles(spath));
                    string msg = DangdangAPI.Instance.apiclick("dangdang.items.price.update", dp, dpFiles);
                    // A reply saying the item does not exist is treated as done without a retry.
                    // Any other non-success is posted once more, and only that retry's outcome is
                    // logged or mailed, so a first-try success leaves no log entry.
                    if (!(msg.Contains("操作成功") || msg.Contains("这个商品不存在")))
                    {
                        msg = DangdangAPI.Instance.apiclick("dangdang.items.price.update", dp, dpFiles);
                        if (!msg.Contains("操作成功"))
                        {
                            SendMail("当当 更新商品" + styleID + "价格时出错", "</br>" + msg);
                            Log("更新商品" + styleID + "价格时出错", "F");
                        }
                        else
                        {
                            Log("更新商品" + styleID + "价格成功");
                        }
                    }
                }
                catch (Exception priceexc)
                {
                    // An exception in one batch is mailed and logged. The loop still moves on to
                    // the next batch, because loopcount was already advanced while the file was
                    // built.
                    SendMail("当当 更新商品" + styleID + "价格时出错", "</br>" + priceexc.ToString());
                    Log("更新商品" + styleID + "价格时出错:" + priceexc.ToString(), "F");
                }
                if (loopcount >= lstSkun.Count)
                    break;
            }
            
        }

        public void UpdatePriceItem(string styleID)
        {
            // Sends the price of each listed SKU one at a time through the URL-based endpoint
            // instead of the batch file upload. Each SKU gets a fresh stat flag, so each is tried
            // on its own. The item's marketPrice goes as the market price for every SKU; GetItem
            // fills it with the style's original price, with a zero fraction dropped.
            List<DangDangFiled> parameters = new List<DangDangFiled>();
            parameters.Add(new DangDangFiled("gShopID", DangdangSetting.ShopId));
            string str = string.Empty;
            string updatexmlpath = string.Empty;
            string updatexml = string.Empty;
            string deletstr = string.Empty;
            try
            {
                DangDangItem item = GetItem(styleID, "updateItems");
                if (item == null)
                {
                    string brand = UMProductBLL.Instance.GetStyleBrand(styleID);
                    if (brand == "KID" || brand == "LAD")
                        return;
                    str = styleID + "没有选择" + DangdangSetting.UNION_MALL_NAME + "Category";
                    Log(str, "F");
                    SendMail("当当 更新价格" + styleID + "时出错", str);
                    return;
                }
                // A style with no Dangdang item ID is added instead of priced.
                if (string.IsNullOrEmpty(item.itemID))
                {
                    //做一次增加操作
                    AddItem(styleID);
                    return;
                }
                if (item.SpecilaItemInfo.Count > 0)
                {
                    for (int i = 0; i < item.SpecilaItemInfo.Count; i++)
                    {
                        // SKUs without their own Dangdang item ID are skipped, since they have no
                        // listing to price.
                        if (string.IsNullOrEmpty(item.SpecilaItemInfo[i].itemID))
                        {
                            continue;
                        }
                        else
                        {
                            string skun = item.SpecilaItemInfo[i].outerItemID;
                            string oprice = item.marketPrice;
                            string nprice = item.SpecilaItemInfo[i].unitePrice;
                            bool stat = false;
                            UpdateSkuPrice(skun, oprice, nprice, ref stat);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are only logged with the F flag; this path sends no mail.
                Log(exc.ToString(),"F");
            }


        }

        private bool UpdateSkuInvy(string skun, int invy, Guid Timestamp)
        {
            // Sets the absolute stock of one SKU on Dangdang through dangdang.item.stock.update,
            // passing the SKU code as oit and the count as stk. On success the local stock row is
            // updated and a Y log row is written. On failure only an F log row carrying the raw
            // reply is written. The returned flag tells the caller whether Dangdang reported
            // success.
            bool result = false;
            IDictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("oit", skun);
            dic.Add("stk", invy.ToString());
            string updateinvyresult = DangdangAPI.Instance.apiclick("dangdang.item.stock.update", dic, null);
            // This one error text is treated as a passing fault and the call is tried once more.
            // Other failures are only logged.
            if (updateinvyresult.Contains("系统错误，建议清理浏览器缓存，稍后重试"))
                updateinvyresult = DangdangAPI.Instance.apiclick("dangdang.item.stock.update", dic, null);
            string message = string.Empty;
            if (updateinvyresult.Contains("操作成功"))
            {
                //更新AVJ_ITEM的时间外，再更新AVJ_SKU中库存
                UMProductBLL.Instance.SaveItemInvy(DangdangSetting.UNION_MALL_ID, skun, invy);
                // The timestamp is stored with the log row; UpdateOnhandBySku passes Guid.Empty
                // when the SKU is missing locally and its stock is forced to zero.
                UMProductBLL.Instance.SaveInvyLog(DangdangSetting.UNION_MALL_ChannelID, skun, Timestamp, invy, "Y", "");
                message = skun + "|" + invy + "|" + Timestamp.ToString() + ";";
                Log(DangdangSetting.UNION_MALL_ID + "库存更新成功:更新数量为:(" + invy.ToString() + ")" + message);
                result = true;
            }
            else
            {
                //将erp库存更新日志写入表中
                UMProductBLL.Instance.SaveInvyLog(DangdangSetting.UNION_MALL_ChannelID, skun, Timestamp, invy, "F", updateinvyresult);
                message = skun + "|" + invy + "|" + Timestamp.ToString() + ";";
                Log(DangdangSetting.UNION_MALL_ID + "库存更新失败" + message + "ErrMSG:" + updateinvyresult, "F");
                result = false;
            }
            return result;

        }

        private void UpdateSkuPrice(string skun, string oprice, string nprice, ref bool stat)
        {
            // stat guards against repeat work: once it is true the call does nothing, and the
            // caller owns its value between calls.
            if (!stat)
            {
                string priceResult = SendSkuPrice(skun, oprice, nprice);
                if (!(priceResult.Contains("操作成功") ||
                    priceResult.Contains("这个商品不存在")))
                {
                }
                // A 403 operation code is handled in two steps. The price lowered to 80 percent is
                // posted first. After that lowered post succeeds and a ten-second wait passes, the
                // intended price is posted again. For an intended price of 199.00 the first post
                // sends 159.20.
                if (priceResult.Contains("<operCode>403</operCode>"))
                {
                    //需要将设定的价格减20%再发布
                    decimal price = decimal.Parse(nprice) * 0.8m;
                    string reducedResult = SendSkuPrice(skun, oprice, price.ToString("f2"));
                    // If the lowered post fails, stat stays false and the intended price is not
                    // sent.
                    if (reducedResult.Contains("操作成功"))
                    {
                        //每隔10秒重试一次
                        System.Threading.Thread.Sleep(10000);
                        // The reply of this final post is not checked; stat becomes true
                        // regardless of its outcome.
                        SendSkuPrice(skun, oprice, nprice);
                        stat = true;
                    }
                }
                else
                {
                    // Any reply other than 403 counts as finished here, including failures;
                    // SendSkuPrice has already waited out the rate-limit reply.
                    stat = true;
                }
            }

        }

        private string SendSkuPrice(string skun, string oprice, string nprice)
        {
            // validateString is the MD5 of shop ID, market price, SKU code, new price and app key
            // joined in that order. The same strings must appear in the query and in the hash, so
            // changing how a value is formatted in only one of the two places breaks the
            // signature.
            string priceStr = "gShopID=" + DangdangSetting.ShopId + "&marketPrice="
                        + oprice + "&oit=" + skun + "&pr=" + nprice + "&validateString="
                        + DangdangAPI.GetMD5(DangdangSetting.ShopId + oprice + skun + nprice + DangdangSetting.App_Key);
            string priceResult = DangdangAPI.getPageSource("http://api.dangdang.com/v2/updateItemsInfo.php?" + priceStr);
            if (priceResult.Contains("您的访问频率过高"))
            {
                System.Threading.Thread.Sleep(10000);
                // The method calls itself after each ten-second pause for as long as the reply
                // carries the rate-limit text, and it returns the first reply that does not.
                return SendSkuPrice(skun, oprice, nprice);
            }
            return priceResult;
        }

        /// <summary>
        /// 更新商品图片
        /// </summary>
        /// <param name="styleID"></param>
        private void UploadItemPic(string styleID)
        {
            // Uploads the picture package of a listed style. GetItem with setItemsPics gathers up
            // to eight product pictures and one picture per color. CreateXmlByColor writes the
            // XML, copies the images next to it and packs the folder into a RAR archive. Each
            // archive path is then posted to dangdang.items.pics.set.
            List<DangDangFiled> parameters = new List<DangDangFiled>();
            parameters.Add(new DangDangFiled("gShopID", DangdangSetting.ShopId));

            string str = string.Empty;
            try
            {
                DangDangItem item = GetItem(styleID, "setItemsPics");
                // Styles without a mall category or without a Dangdang item ID get no upload,
                // because the picture XML must name the item it belongs to.
                if (item == null || string.IsNullOrEmpty(item.itemID))
                    return;
                string updatexml = string.Empty;
                List<DangDangFiled> lstAdds = CreateXmlByColor(item, "setItemsPics", ref updatexml);
                string updatexmlpath = string.Empty;
                string updatexml1 = string.Empty;
                foreach (DangDangFiled addd in lstAdds)
                {
                    if (addd.Key == "xml")
                        updatexml1 = addd.Value;
                    if (addd.Key == "xmlpath")
                        updatexmlpath = addd.Value;
                }
                // xmlpath is a semicolon-terminated list of archive paths, such as one archive
                // path followed by a semicolon. Split therefore yields the path plus a trailing
                // empty entry, which the check below skips.
                string[] lstPics = updatexmlpath.Split(';');
                for (int i = 0; i < lstPics.Length; i++)
                {
                    if (!string.IsNullOrEmpty(lstPics[i].ToString()))
                    {
                        IDictionary<string, string> dic = new Dictionary<string, string>();
                        IDictionary<string, DANGDANGFiles> dicf = new Dictionary<string, DANGDANGFiles>();
                        dicf.Add("setItemsPics", new DANGDANGFiles(lstPics[i]));
                        str = DangdangAPI.Instance.apiclick("dangdang.items.pics.set", dic, dicf);
                        // Each archive whose reply lacks the success text produces its own mail;
                        // later archives are still sent.
                        if (!str.Contains("操作成功"))
                        {
                            SendMail("当当 更新商品" + styleID + "图片时出错", "</br>" + str);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                SendMail("当当 更新商品" + styleID + "图片时出错", exc.Message + "</br>" + str);
            }
        }
        /// <summary>
        /// 更新公共栏目
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdatePublicColumns(string styleID)
        {
            // Builds the item only to learn its item ID and brand for the public-column XML. A
            // style without a mall category is dropped silently here, though GetItem itself has
            // already logged and mailed it.
            DangDangItem item = GetItem(styleID, "setItemsPublicColumns");
            if (item == null)
                return;
            UploadItemsPublicColumns(item);
        }

        private void UploadItemsPublicColumns(DangDangItem ItemInfo)
        {
            List<DangDangFiled> parameters = new List<DangDangFiled>();
            parameters.Add(new DangDangFiled("gShopID", DangdangSetting.ShopId));
            string xmlstr = string.Empty;
            // The item must already carry its Dangdang item ID, since the XML sends only itemID
            // and the public-column entry.
            List<DangDangFiled> lstAdds = CreateXmlByColor(ItemInfo, "setItemsPublicColumns", ref xmlstr);
            string updatexmlpath = string.Empty;
            foreach (DangDangFiled addd in lstAdds)
            {
                if (addd.Key == "xmlpath")
                    updatexmlpath = addd.Value;
            }
            IDictionary<string, string> dic = new Dictionary<string, string>();
            IDictionary<string, DANGDANGFiles> dicf = new Dictionary<string, DANGDANGFiles>();
            dicf.Add("multiItemsPublicColumns", new DANGDANGFiles(updatexmlpath));
            string resultstr = DangdangAPI.Instance.apiclick("dangdang.items.publiccolumns.set", dic, dicf);
            // One retry is made. The barcode named in the messages is the style code that GetItem
            // stored as itemBarcode. A first-try success writes no log entry.
            if (!resultstr.Contains("操作成功"))
            {
                resultstr = DangdangAPI.Instance.apiclick("dangdang.items.publiccolumns.set", dic, dicf);
                if (!resultstr.Contains("操作成功"))
                {
                    SendMail("当当 更新商品" + ItemInfo.itemBarcode + "公共栏目TOP8时出错", "</br>" + resultstr);
                    Log("更新商品" + ItemInfo.itemBarcode + "公共栏目TOP8时出错", "F");
                }
                else
                {
                    Log("更新商品" + ItemInfo.itemBarcode + "公共栏目TOP8成功");
                }

            }
        }

        #endregion

        #region 辅助函数

        /// <summary>
        /// 获取添加/修改的商品，收集条码，品牌，类别，颜色，sku等信息
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        private DangDangItem GetItem(string styleID, string method)
        {
            // Collects everything Dangdang needs for one style from the local business layer:
            // category, attributes, title, prices, brand, sale attribute labels and SKU rows with
            // stock and prices, plus the picture files for setItemsPics. The method argument
            // changes how much is built. addItems stops after the header when nothing is in stock,
            // and setItemsPics also gathers pictures. The result is null only when no mall
            // category is set.
            DangDangItem item = new DangDangItem();
            string itemBarcode;
            string itemName;
            string itemDeatil;
            // An empty default category is replaced by 999 before parsing, so an unset category
            // becomes 999 and is rejected just below. A category string that is not numeric makes
            // long.Parse throw to the caller. The lookup runs twice, once for the test and once
            // for the value.
            long category=long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(DangdangSetting.UNION_MALL_ID, styleID)==string.Empty?"999":UMCategoryBLL.Instance.GetItemDefaultCategory(DangdangSetting.UNION_MALL_ID, styleID));//mall category
            if (category == 999)
            {
                DataTable dtStyle = UMProductBLL.Instance.GetUploadItem(DangdangSetting.UNION_MALL_ID, styleID, "");
                Log(styleID + "没有选择" + DangdangSetting.UNION_MALL_NAME + "Category", "F");
                SendMail("当当 更新商品" + styleID + "时出错：", styleID + "没有选择" + DangdangSetting.UNION_MALL_NAME + "Category");
                return null;
            }
            string attribute = UMCategoryBLL.Instance.GetItemCustomerCategory(DangdangSetting.UNION_MALL_ID, styleID);
            // Commas are removed from the customer category before it is stored as
            // shopCategoryID1.
            attribute = attribute.Replace(",", "");
            DataTable props = UMPropertyBLL.Instance.GetProductPropsDT(DangdangSetting.UNION_MALL_ID, styleID);
            string attributes = string.Empty;
            if (props != null)
            {
                // Only property rows whose Category equals the mall category are kept, each
                // written as Name>>Value followed by a semicolon. For rows Fabric/Cotton and
                // Collar/Round the string becomes Fabric>>Cotton;Collar>>Round; and the trailing
                // semicolon is cut off when item.attribute is set.
                foreach (DataRow dr in props.Rows)
                {
                    if (category == long.Parse(dr["Category"].ToString()))
                        attributes += dr["PropName"].ToString().Trim() + ">>" + dr["ValueName"].ToString().Trim() + ";";
                }
            }
            string shopCategoryID1 = UMCategoryBLL.Instance.GetItemCustomerCategoryName(DangdangSetting.UNION_MALL_ID, styleID);
            string price = UMProductBLL.Instance.GetstylePrice(DangdangSetting.UNION_MALL_ID, styleID).ToString("f2");
            string orgprice = UMProductBLL.Instance.GetstyleOriPrice(DangdangSetting.UNION_MALL_ID, styleID).ToString("f2");
            // Because two decimals are forced first, Replace drops only a zero fraction: 199.00
            // becomes 199, while 199.50 stays as it is. The result serves as both stockPrice and
            // marketPrice.
            orgprice = orgprice.Replace(".00", "");
            string BackOrderDate = UMProductBLL.Instance.GetStyleBackOrderDate(styleID);
            // The special title is looked up by the 11-character style code. If it is empty, a
            // title is formed from the title head, the style name and the first 8 characters of
            // the code. A code shorter than 11 characters makes Substring throw.
            itemName = UMProductBLL.Instance.GetStyleTitleSpecial(DangdangSetting.UNION_MALL_ID, styleID.Substring(0, 11), 0, 0);
            if (string.IsNullOrEmpty(itemName))
            {
                itemName = UMProductBLL.Instance.GetStyleTitleHead(styleID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
            }
            itemName = Tools.Instance.GetDangDangTitle(itemName, orgprice, price, BackOrderDate);
            // Item fields are concatenated straight into XML text by CreateXmlByColor, so an
            // ampersand in the title is turned into &amp; here to keep the request parseable.
            if (itemName.Contains("&"))
                itemName = itemName.Replace("&", "&amp;");
            itemDeatil = UMProductBLL.Instance.GetStyleDesc(styleID);
            string defaultcolor = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            MALLHTML.WS desc = new MALLHTML.WS();
            // The HTML from the description web service is what goes into itemDetail; the plain
            // style description is kept separately as defaultDetail.
            string itemdescHtml = desc.GetHtml(DangdangSetting.UNION_MALL_ID, styleID, "");
            string itemBrand = string.Empty;
            itemBrand = UMProductBLL.Instance.GETbranbydangdang(styleID, DangdangSetting.UNION_MALL_ID);
            UMProductDS.UMPropertyDataTable dt;
            // Sale properties of the category decide the attribute labels. Property 501 supplies
            // the color label. Any other property supplies the size label and also sets salecatg,
            // which getSizeName uses to choose between size tables. When several non-501 rows
            // exist, the last one wins.
            dt = UMPropertyBLL.Instance.GetSaleProp(DangdangSetting.UNION_MALL_ID, category.ToString());
            item.brn = itemBrand;
            item.itemBarcode = styleID;
            item.itemName = itemName;
            item.classificationCode1 = category.ToString();
            item.model = styleID.Trim();//商品型号，对于服装一般是样式编码
            item.stockPrice = orgprice;
            item.marketPrice = orgprice;
            item.itemDetail = itemdescHtml;

            if (string.IsNullOrEmpty(attributes)) item.attribute = "";
            else item.attribute = attributes.Substring(0, attributes.Length - 1);
            item.shopCategoryID1 = attribute;
            item.shopCategoryID2 = "";
            // expresstype comes from the style's freight template setting; when it is true,
            // CreateXmlByColor adds the named freight template to add and update requests.
            item.expresstype = UMProductBLL.Instance.GetTbdstySetting(DangdangSetting.UNION_MALL_ID, styleID, "FreightTemplate");
            string salecatg="";
            for (int i = 0; i < dt.Count; i++)
            {
                if (dt[i].PropertyID == "501")
                    item.specialColrName = dt[i].PropertyName;
                else
                {
                    item.specialSizeName = dt[i].PropertyName;
                    salecatg = dt[i].PropertyID;
                }
            }

            item.defaultColor = defaultcolor;
            item.defaultDetail = itemDeatil;

            // The stock list is fetched with the same arguments that UpdatePriceItems uses, so the
            // listing and the price batches work from the same SKU rows.
            List<UmSkun> lstWSInvys = UMProductBLL.Instance.GetStyleWSInvy(styleID, DangdangSetting.UNION_MALL_ID, 2);
            // The item is marked on sale as soon as one SKU has positive stock; otherwise
            // itemState keeps whatever value the item object starts with.
            if (lstWSInvys.Count > 0)
            {
                foreach (var invyitem in lstWSInvys)
                {
                    if (invyitem.Onhand > 0)
                    {
                        item.itemState = "上架";
                        break;
                    }
                }
            }
            if (item.itemState != "上架" && method == "addItems")
            {
                //没有上架的产品isdisable属性为1，上传后会下架的，此情况不需要上传所有图片和sku
                return item;
            }
            List<DangDangItemAttribute> lstSPEs = new List<DangDangItemAttribute>();
            //判断默认颜色是否存在，如果不存在的话，就选择现货颜色最多的颜色作为默认颜色
            bool existdefaultcolor = true;

            //以下只有在上架的情况才要处理，目的是准备属于本item的sku信息
            foreach (UmSkun skun in lstWSInvys)
            {
                // existdefaultcolor is cleared as soon as any SKU has the default color. It
                // therefore ends true only when the default color is absent from the stock list,
                // and in that case the loop below replaces the default with the color holding the
                // most stock.
                if (item.defaultColor == skun.ColorID)
                {
                    existdefaultcolor = false;
                    break;
                }
            }
            // Every method name passed by this class reaches this block, since none of them is
            // deleteItems.
            if (method != "deleteItems")
            {
                /*删除商品只要itembarcode这个字段就可以，不用深入，而且需要即时删除，不用等料规划的处理*/
                decimal maxcount = 0;
                foreach (UmSkun skun in lstWSInvys)
                {
                    // The item ID is looked up SKU by SKU until one lookup succeeds.
                    // GetStyleItemID may call the Dangdang list API, so an unmapped style can cost
                    // up to two remote searches for each SKU.
                    if (string.IsNullOrEmpty(item.itemID))
                        item.itemID = GetStyleItemID(skun.SkunID, styleID);
                    string scolor;
                    //获取该sku的itemid，以便不用重新添加，这部分可以解决有时图片没有传成功的问题
                    string skunitemID = UMProductBLL.Instance.LoadSkuIID(DangdangSetting.UNION_MALL_ID, skun.SkunID);
                    // A SKU without its own stored item ID gets one from the mapping table only
                    // when the style itself is known on Dangdang. Otherwise it stays empty, which
                    // marks the SKU as not yet listed in the price and picture steps.
                    if (string.IsNullOrEmpty(skunitemID))
                    {
                        if (string.IsNullOrEmpty(item.itemID))
                        {
                            skunitemID = string.Empty;
                        }
                        else
                        {
                            skunitemID = GetItemID(skun.SkunID);
                        }
                    }
                    // scolor holds the SKU's CN channel price formatted with two decimals, and it
                    // is passed as the fourth constructor argument.
                    scolor = UMProductBLL.Instance.GetSkunPrice(DangdangSetting.UNION_MALL_ID, skun.SkunID, "CN").ToString("f2");
                    if (skun.Onhand == 0)
                    {
                        // Color text is the color code and name joined by a space, for example 10
                        // Navy, and it is empty when the SKU has no color name. The size slot gets
                        // the raw size name, and getSizeName supplies the mapped size further
                        // along.
                        lstSPEs.Add(new DangDangItemAttribute(
                            string.IsNullOrEmpty(skun.ColorName) ? string.Empty : skun.ColorID + " " + skun.ColorName,
                            string.IsNullOrEmpty(skun.SizeName) ? string.Empty : skun.SizeName,
                            0, scolor, skun.SkunID, skun.ColorID, this.GetColorSeries(styleID, skun.ColorID), getSizeName(skun.SizeID,salecatg), skunitemID));
                    }
                    else
                    {
                        lstSPEs.Add(new DangDangItemAttribute(
                           string.IsNullOrEmpty(skun.ColorName) ? string.Empty : skun.ColorID + " " + skun.ColorName,
                           string.IsNullOrEmpty(skun.SizeName) ? string.Empty : skun.SizeName,
                           skun.Onhand, scolor, skun.SkunID, skun.ColorID, this.GetColorSeries(styleID, skun.ColorID), getSizeName(skun.SizeID, salecatg), skunitemID));
                    }
                    //处理默认颜色不存在的情况
                    if (!string.IsNullOrEmpty(skun.ColorID) & existdefaultcolor)
                    {
                        if (skun.Onhand>maxcount)
                        {
                            item.defaultColor = skun.ColorID;
                            maxcount = skun.Onhand;
                        }
                    }
                }
                foreach (DangDangItemAttribute colrname in lstSPEs)
                {
                    // Picture requests for a listed item leave this loop at once, so color names
                    // there keep their full text.
                    if (method == "setItemsPics" && !string.IsNullOrEmpty(item.itemID))
                    {
                        break;
                    }
                    // Encoding.Default is the system code page, so the byte length depends on the
                    // machine; under a double-byte Chinese code page each Chinese character counts
                    // as 2 bytes. Names over 20 bytes first lose every 色 character and, if still
                    // too long, every slash. Nothing shortens them further after that.
                    int icolr = System.Text.Encoding.Default.GetByteCount(colrname.colrName);
                    if (icolr > 20)
                    {
                        icolr = System.Text.Encoding.Default.GetByteCount(colrname.colrName);
                        if (icolr > 20)
                        {
                            colrname.colrName = colrname.colrName.Replace("色", "");
                            icolr = System.Text.Encoding.Default.GetByteCount(colrname.colrName);
                            if (icolr > 20)
                                colrname.colrName = colrname.colrName.Replace("/", "");
                        }

                    }
                }
            }

            // The SKU list is attached for every method that reaches this point, even when it is
            // empty.
            item.SpecilaItemInfo = lstSPEs;
            //准备图片
            if (method == "setItemsPics")
            {
                DangDangItemPic itempic = new DangDangItemPic();
                // Pictures are read from a shared photo folder named after the style; when that
                // folder is missing, no product picture slot is filled.
                string dir = @"\\photohost.example\productphoto\" + styleID;
                string filename = string.Empty;
                // 找出所有的JPG格式的文件名
                if (Directory.Exists(dir))
                {
                    // Fills up to 8 product picture slots by walking five file-name patterns in
                    // order: two with the XX prefix, then three with the default color. Within a
                    // pattern the numbers 1, 2, 3 and so on are tried until one file is missing,
                    // which moves the search on to the next pattern. With XX_2_0_1 and XX_2_0_2
                    // present and XX_2_0_3 missing, slots 1 and 2 are filled and the search
                    // continues with XX_2_1_1.
                    int fileCou = 1;
                    int sCount = 1;
                    while (fileCou <= 8)
                    {
                        if (sCount > 5)
                            break;
                        int count = 1;
                        while (true)
                        {
                            if (fileCou > 8)
                                break;

                            if (sCount == 1)
                                filename = "XX_2_0_" + count.ToString() + "_0500_0500.jpg";
                            if (sCount == 2)
                                filename = "XX_2_1_" + count.ToString() + "_0500_0500.jpg";
                            if (sCount == 3)
                                filename = item.defaultColor + "_2_0_" + count.ToString() + "_0500_0500.jpg";
                            if (sCount == 4)
                                filename = item.defaultColor + "_2_1_" + count.ToString() + "_0500_0500.jpg";
                            if (sCount >= 5)
                                filename = item.defaultColor + "_1_2_" + count.ToString() + "_0500_0500.jpg";
                            string pictureOne = dir + @"\" + filename;
                            if (File.Exists(pictureOne))
                            {
                                FileInfo file1 = new FileInfo(pictureOne);
                                // Size is whole kilobytes by integer division, so a 290000-byte
                                // file gives 283 and is too large. Such a file is swapped for the
                                // 0352_0440 version of the same picture if that one is under 280.
                                // When neither fits, the slot stays empty but still counts toward
                                // the 8, since fileCou advances for every existing file.
                                long filedx = file1.Length / 1024;
                                if (filedx < 280)
                                {
                                    itempic.productPic[fileCou - 1] = pictureOne;
                                }
                                else
                                {
                                    pictureOne = pictureOne.Replace("0500_0500", "0352_0440");
                                    if (File.Exists(pictureOne))
                                    {
                                        file1 = new FileInfo(pictureOne);
                                        filedx = file1.Length / 1024;
                                        if (filedx < 280)
                                        {
                                            itempic.productPic[fileCou - 1] = pictureOne;
                                        }
                                    }
                                }



                                fileCou += 1;
                            }
                            else
                            {
                                sCount++;
                                break;
                            }
                            count++;
                        }
                    }
                }

                // colorlist keeps one entry per color code in first-seen order, with the color
                // code and color name joined by a space as its value; that value becomes the
                // attribute value in the picture XML.
                List<DangDangFiled> colorlist = new List<DangDangFiled>();
                foreach (UmSkun skun in lstWSInvys)
                {
                    bool isin = false;
                    foreach (DangDangFiled cl in colorlist)
                    {
                        if (skun.ColorID == cl.Key)
                        {
                            isin = true;
                            break;
                        }
                        else
                            isin = false;
                    }
                    if (!isin)
                    {
                        colorlist.Add(new DangDangFiled(skun.ColorID, skun.ColorID + " " + skun.ColorName));
                    }
                }
                List<DangDangFiled> itemIDlist = new List<DangDangFiled>();
                List<DangDangFiled> seriescolorlist = new List<DangDangFiled>();
                // For each color, the first SKU that carries a Dangdang item ID supplies that
                // color's item ID, which is empty when no SKU has one. The first SKU's color
                // series is kept for the color. Both lists are keyed by color code.
                foreach (DangDangItemAttribute skun in lstSPEs)
                {
                    bool isin = false;
                    bool isinitem = false;
                    string itemID = string.Empty;
                    foreach (DangDangFiled cl in itemIDlist)
                    {
                        if (cl.Key == skun.colrID)
                        {
                            isin = true;
                            break;
                        }
                        else
                            isin = false;
                    }
                    if (!isin)
                    {
                        foreach (DangDangItemAttribute s in lstSPEs)
                        {
                            if (s.colrID == skun.colrID && !string.IsNullOrEmpty(s.itemID))
                            {
                                itemID = s.itemID;
                                break;
                            }
                            else
                            {
                                itemID = string.Empty;
                            }
                        }
                    }
                    if (!isin)
                    {
                        itemIDlist.Add(new DangDangFiled(skun.colrID, itemID));
                    }
                    foreach (DangDangFiled scl in seriescolorlist)
                    {
                        if (scl.Key == skun.colrID)
                        {
                            isinitem = true;
                            break;
                        }
                        else
                            isinitem = false;
                    }
                    if (!isinitem)
                    {
                        seriescolorlist.Add(new DangDangFiled(skun.colrID, skun.colorSeries));
                    }
                }
                List<DangDangColrPic> colrPics = new List<DangDangColrPic>();
                // Each color gets one picture, searched in this order: any file matching the color
                // code followed by _2_?_1_0500_0500.jpg, then the exact _1_2_1_0500_0500.jpg name,
                // then the two 0400_0500 names. Directory.GetFiles throws
                // DirectoryNotFoundException when the photo folder is missing, and the caller's
                // catch handles it.
                foreach (DangDangFiled cl in colorlist)
                {
                    bool hasitemid = false;
                    foreach (DangDangFiled cm in itemIDlist)
                    {
                        if (cm.Key == cl.Key)
                        {
                            foreach (DangDangFiled cs in seriescolorlist)
                            {
                                if (cs.Key == cl.Key)
                                {
                                    string spath = string.Empty;
                                    spath = cl.Key + "_2_?_1_0500_0500.jpg";
                                    string[] files = Directory.GetFiles(dir, spath);
                                    if (files.Length > 0)
                                    {
                                        // Only the first match from GetFiles is used. The entry
                                        // records the color text, the picture path, the color's
                                        // item ID, the color code and its series.
                                        colrPics.Add(new DangDangColrPic(cl.Value, files[0], cm.Value, cs.Key, cs.Value));
                                        hasitemid = true;
                                        break;
                                    }
                                    else
                                    {
                                        spath = dir + @"\" + cl.Key + "_1_2_1_0500_0500.jpg";
                                        if (File.Exists(spath))
                                        {
                                            colrPics.Add(new DangDangColrPic(cl.Value, spath, cm.Value, cs.Key, cs.Value));
                                            hasitemid = true;
                                            break;
                                        }
                                        else
                                        {
                                            spath = dir + @"\" + cl.Key + "_2_?_1_0400_0500.jpg";
                                            if (File.Exists(spath))
                                            {
                                                colrPics.Add(new DangDangColrPic(cl.Value, spath, cm.Value, cs.Key, cs.Value));
                                                hasitemid = true;
                                                break;
                                            }
                                            else
                                            {
                                                spath = dir + @"\" + cl.Key + "_1_2_1_0400_0500.jpg";
                                                if (File.Exists(spath))
                                                {
                                                    colrPics.Add(new DangDangColrPic(cl.Value, spath, cm.Value, cs.Key, cs.Value));
                                                    hasitemid = true;
                                                    break;
                                                }
                                            }

                                        }
                                    }


                                }
                            }
                            if (hasitemid)
                            {
                                break;
                            }
                        }
                    }
                }
                itempic.specialPicInfo = colrPics;
                item.ItemPicInfo = itempic;
            }
            return item;
        }
        /// <summary>
        /// 通过sku绝对方式更新库存
        /// </summary>
        /// <param name="sku"></param>
        /// <param name="itemID"></param>
        /// <param name="exists"></param>
        /// <returns></returns>
        public bool UpdateOnhandBySku(string sku, string itemID, ref bool exists)
        {
            // Pushes the absolute stock of one SKU. The stock list is requested with the SKU code
            // in the style position and searched for an exact SkunID match, and the found on-hand
            // count is cast to int, dropping any fraction. A SKU absent from the list is set to
            // zero on Dangdang with an empty timestamp. exists reports whether the SKU was found,
            // and the return value reports whether Dangdang accepted the stock.
            string styleid = SystemFunction.Left(sku, 11);
            bool result = false;
            exists = false;
            int invy = 0;
            //获取商品的ASIN个数和库存
            List<UmSkun> skunlist = UMProductBLL.Instance.GetStyleWSInvy(sku, DangdangSetting.UNION_MALL_ID, 2);
            foreach (UmSkun item in skunlist)
            {
                //库存存在
                if (item.SkunID == sku)
                {
                    result = UpdateSkuInvy(item.SkunID, (int)item.Onhand, item.TimeStamp);
                    invy = (int)item.Onhand;
                    exists = true;
                    break;
                }
            }
            if (!exists)
            {
                //库存不存在，直接更新为0
                result = UpdateSkuInvy(sku, 0, Guid.Empty);
            }
            return result;

        }
        /// <summary>
        /// 绝对方式更新库存
        /// </summary>
        /// <param name="sku"></param>
        /// <param name="itemID"></param>
        /// <param name="exists"></param>
        /// <returns></returns>
        public bool UpdateOnhandBystyle(string sku, string itemID, ref bool exists)
        {
            // Pushes every SKU returned for the code with its own count and timestamp. The return
            // value reflects only the last SKU pushed and is false for an empty list, and exists
            // is left false in every case.
            string styleid = SystemFunction.Left(sku, 11);
            bool result = false;
            exists = false;
            int invy = 0;
            //获取商品的ASIN个数和库存
            List<UmSkun> skunlist = UMProductBLL.Instance.GetStyleWSInvy(sku, DangdangSetting.UNION_MALL_ID, 2);
            foreach (UmSkun item in skunlist)
            {
                result = UpdateSkuInvy(item.SkunID, (int)item.Onhand, item.TimeStamp);
                invy = (int)item.Onhand;
            }
            return result;

        }
        /// <summary>
        /// 生成XML
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private List<DangDangFiled> CreateXml(DangDangItem item, string method)
        {
            List<DangDangFiled> param = new List<DangDangFiled>();

            StringBuilder sbuilder = new StringBuilder();
            sbuilder.Append("<?xml version='1.0' encoding='GBK'?>");
            sbuilder.Append("<request>");
            sbuilder.Append("<functionID>");
            sbuilder.Append(method);
            sbuilder.Append("</functionID>");
            sbuilder.Append("<time>");
            sbuilder.Append(DateTime.Now.ToString("yyyyMMdd hh:mm:ss"));
            sbuilder.Append("</time>");
            if (method == "addItems")
            {
                string strdetail = item.itemDetail.Replace("/r/n", "");
                strdetail="<![CDATA["+strdetail+"]]>";
                sbuilder.Append("<ItemsList>");
                sbuilder.Append("<ItemAddInfo>");
                //商品条码，条码会出现在详情页（目前开放50个）
                sbuilder.Append("<itemBarcode>" + item.itemBarcode + "</itemBarcode>");
                //能够给顾客明确指示的商品名称，和详情页标题中的商品名称保持一致。
                sbuilder.Append("<itemName>" + item.itemName + "</itemName>");
                //分类编码1
                sbuilder.Append("<classificationCode1>" + item.classificationCode1 + "</classificationCode1>");
                //分类编码2
                sbuilder.Append("<classificationCode2>" + item.classificationCode2 + "</classificationCode2>");
                //商品的品牌名
                sbuilder.Append("<brand>" + item.brand + "</brand>");
                //商品型号
                sbuilder.Append("<model>" + item.model + "</model>");
                //商品属性，在商品详情页“商品参数”中展示除条码、描述、品牌、商家编码的所有公共属性。
                sbuilder.Append("<attribute>" + item.attribute + "</attribute>");
                //商品描述，商品详情。
                sbuilder.Append("<itemDetail>" + strdetail + "</itemDetail>");
                //成本价格，单位为人民币“元”
                sbuilder.Append("<stockPrice>" + item.stockPrice + "</stockPrice>");
                //原始零售价格，单位为人民币“元”
                sbuilder.Append("<marketPrice>" + item.marketPrice + "</marketPrice>");
                //如果为1，则会员价=商品原价*9折。如果为2，则会员价取用最优惠的促销活动的会员价。如果为0或者其它值（包括不传该参数），会员价=商品原价。
                sbuilder.Append("<vipPriceType>" + item.vipPriceType + "</vipPriceType>");
                //商家自定义类目1，详情页“店内分类”码，用于商家管理商品分类
                sbuilder.Append("<shopCategoryID1>" + item.shopCategoryID1 + "</shopCategoryID1>");
                //商家自定义类目2，详情页“店内分类”码，用于商家管理商品分类
                sbuilder.Append("<shopCategoryID2>" + item.shopCategoryID2 + "</shopCategoryID2>");
                //商品的销售状态（上架/下架）
                sbuilder.Append("<itemState>" + item.itemState + "</itemState>");
                //商品保修类型：免费保修（"guaranteeFree"）/有价保修（"guaranteeCharge"）
                sbuilder.Append("<guaranteeRepairType>" + item.guaranteeRepairType + "</guaranteeRepairType>");
                //商品退换类型
                sbuilder.Append("<guaranteeReturnType>" + item.guaranteeReturnType + "</guaranteeReturnType>");
                foreach (DangDangItemAttribute strSPE in item.SpecilaItemInfo)
                {
                    string specialAttribute = string.Empty;
                    specialAttribute = item.specialColrName + ">>" + strSPE.colrName + ";" + item.specialSizeName + ">>" + strSPE.sizeName;
                    sbuilder.Append("<SpecilaItemInfo>");
                    sbuilder.Append("<specialAttribute>" + specialAttribute + "</specialAttribute>");
                    sbuilder.Append("<stockCount>" + strSPE.stockCount + "</stockCount>");
                    sbuilder.Append("<unitPrice>" + strSPE.unitePrice + "</unitPrice>");
                    sbuilder.Append("<outerItemID>" + strSPE.outerItemID + "</outerItemID>");
                    sbuilder.Append("</SpecilaItemInfo>");
                }
                sbuilder.Append("</ItemAddInfo>");
                sbuilder.Append("</ItemsList>");
                sbuilder.Append("</request>");
            }
            string spath = Properties.Settings.Default.DangDangItem + DateTime.Today.ToString("yyyyMMdd") + @"\";
            string dhtmlpath = string.Empty;
            if (!Directory.Exists(spath))
            {
                //不存在则创建该文件夹
                Directory.CreateDirectory(spath);
            }
            dhtmlpath = spath + item.model.Trim() + ".XML";
            try
            {
                System.IO.StreamWriter sw = null;
                sw = new StreamWriter(dhtmlpath, false, System.Text.Encoding.GetEncoding("GB2312"));
                sw.WriteLine(sbuilder.ToString());
                sw.Dispose();
                sw.Close();
            }
            catch (Exception e)
            {
                Log(item.model + "创建XML失败" + e.Message, "F");
            }
            param.Add(new DangDangFiled("method", method));
            param.Add(new DangDangFiled("xml", sbuilder.ToString()));
            param.Add(new DangDangFiled("xmlpath", dhtmlpath));
            return param;
        }
        /// <summary>
        /// 根据颜色生成XML
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private List<DangDangFiled> CreateXmlByColor(DangDangItem item, string method, ref string xmlStr)
        {
            // Writes the request XML for one call type and returns key/value pairs for the caller.
            // Picture requests get method, an empty xml and xmlpath holding the archive list;
            // every other type gets method, xml, xmlpath and deleting. Field values are
            // concatenated in without escaping, except that the attribute and the detail HTML are
            // wrapped in CDATA. A file or archive error is logged and the method returns null.
            List<DangDangFiled> param = new List<DangDangFiled>();
            List<DangDangFiled> lstColrItem = new List<DangDangFiled>();
            bool isin = false;
            string deletingStr = string.Empty;
            foreach (DangDangItemAttribute strSPE in item.SpecilaItemInfo)
            {
                foreach (DangDangFiled cl in lstColrItem)
                {
                    if (cl.Key == strSPE.colrID)
                    {
                        isin = true;
                        break;
                    }
                    else
                        isin = false;
                }
                if (!isin)
                    lstColrItem.Add(new DangDangFiled(strSPE.colrID, strSPE.colrName));
            }
            List<DangDangFiled> param1 = new List<DangDangFiled>();
            StringBuilder sbuilder = new StringBuilder();
            sbuilder.Append("<?xml version='1.0' encoding='GBK'?>");
            sbuilder.Append("<request>");
            sbuilder.Append("<functionID>");
            sbuilder.Append(method);
            sbuilder.Append("</functionID>");
            sbuilder.Append("<time>");
            sbuilder.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            sbuilder.Append("</time>");
            if (method == "addItems")
            {
                sbuilder.Append("<ItemsList>");
                string strdetail = item.itemDetail;
                strdetail = strdetail.Replace("/r/n", "");
                // Wrapping the detail in CDATA lets its HTML markup pass through the request
                // without being parsed as XML.
                strdetail = "<![CDATA[" + strdetail + "]]>";
                sbuilder.Append("<ItemAddInfo>");
                sbuilder.Append("<itemBarcode>" + item.itemBarcode + "</itemBarcode>");
                sbuilder.Append("<itemName>" + item.itemName + "</itemName>");
                sbuilder.Append("<itemSubhead></itemSubhead>");
                sbuilder.Append("<classificationCode1>" + item.classificationCode1 + "</classificationCode1>");
                sbuilder.Append("<classificationCode2>" + item.classificationCode2 + "</classificationCode2>");
                sbuilder.Append("<brand>" + item.brand + "</brand>");
                sbuilder.Append("<model>" + item.model + "</model>");
                sbuilder.Append("<attribute><![CDATA["+ item.attribute+"]]></attribute>");
                sbuilder.Append("<itemDetail>" + strdetail + "</itemDetail>");
                sbuilder.Append("<stockPrice>" + item.stockPrice + "</stockPrice>");
                sbuilder.Append("<marketPrice>" + item.marketPrice + "</marketPrice>");
                sbuilder.Append("<vipPriceType>" + item.vipPriceType + "</vipPriceType>");
                sbuilder.Append("<shopCategoryID1>" + item.shopCategoryID1 + "</shopCategoryID1>");
                sbuilder.Append("<shopCategoryID2>" + item.shopCategoryID2 + "</shopCategoryID2>");
                sbuilder.Append("<itemState>" + item.itemState + "</itemState>");
                sbuilder.Append("<guaranteeRepairType>" + item.guaranteeRepairType + "</guaranteeRepairType>");
                sbuilder.Append("<guaranteeReturnType>" + item.guaranteeReturnType + "</guaranteeReturnType>");
                // Cash on delivery is requested for every added item, and the freight template is
                // named only when expresstype is true.
                sbuilder.Append("<is_cod>是</is_cod>");
                if (item.expresstype)
                    sbuilder.Append("<templateName>1元包郵</templateName>");
                // Each SKU gets two attribute strings built from the same labels.
                // specialAttributeClass pairs them with the SKU's colorSeries and sizeSeries, and
                // specialAttribute pairs them with its color text and size name. With labels Color
                // and Size, series Red and 165/88A, color text 10 Navy and size M, they read
                // Color>>Red;Size>>165/88A and Color>>10 Navy;Size>>M once the trailing semicolon
                // is removed.
                foreach (DangDangItemAttribute strSPE in item.SpecilaItemInfo)
                {
                    string specialAttributeClass = string.Empty;
                    if (!string.IsNullOrEmpty(item.specialColrName))
                        specialAttributeClass += item.specialColrName + ">>" + strSPE.colorSeries + ";";
                    if (!string.IsNullOrEmpty(item.specialSizeName))
                        specialAttributeClass += item.specialSizeName + ">>" + strSPE.sizeSeries + ";";
                    specialAttributeClass = specialAttributeClass.Substring(0, specialAttributeClass.Length - 1);
                    sbuilder.Append("<SpecilaItemInfo>");
                    sbuilder.Append("<specialAttributeClass>" + specialAttributeClass + "</specialAttributeClass>");
                    specialAttributeClass = string.Empty;
                    if (!string.IsNullOrEmpty(item.specialColrName))
                        specialAttributeClass += item.specialColrName + ">>" + strSPE.colrName + ";";
                    if (!string.IsNullOrEmpty(item.specialSizeName))
                        specialAttributeClass += item.specialSizeName + ">>" + strSPE.sizeName + ";";
                    specialAttributeClass = specialAttributeClass.Substring(0, specialAttributeClass.Length - 1);
                    sbuilder.Append("<specialAttribute>" + specialAttributeClass + "</specialAttribute>");
                    sbuilder.Append("<specialAttributeSeq></specialAttributeSeq>");
                    sbuilder.Append("<stockCount>" + strSPE.stockCount + "</stockCount>");
                    sbuilder.Append("<unitPrice>" + strSPE.unitePrice + "</unitPrice>");
                    sbuilder.Append("<outerItemID>" + strSPE.outerItemID + "</outerItemID>");
                    sbuilder.Append("</SpecilaItemInfo>");
                }
                sbuilder.Append("</ItemAddInfo>");
                sbuilder.Append("</ItemsList>");
                sbuilder.Append("</request>");
            }
            if (method == "updateItemsDetail")
            {
                sbuilder.Append("<ItemsList>");
                sbuilder.Append("<ItemUpadteInfo>");
                string strdetail = item.itemDetail;
                strdetail = strdetail.Replace("/r/n", "");
                strdetail = "<![CDATA["+strdetail+"]]>";
                // A SKU is marked for take-down by stock 1 together with price 9999.
                // itemonsaleornot ends true only when every SKU that has a Dangdang item ID
                // carries that marker; the first unmarked one resets it and stops the scan, and
                // with no such SKU it stays false. With two marked SKUs, deletingStr holds the
                // item ID of the later one.
                bool itemonsaleornot = false;
                foreach (DangDangItemAttribute strSPE in item.SpecilaItemInfo)
                {
                    if (!string.IsNullOrEmpty(strSPE.itemID))
                    {
                        if (strSPE.stockCount == 1 && strSPE.unitePrice == "9999")//上下架
                        {
                            itemonsaleornot = true;
                            deletingStr = strSPE.itemID;
                        }
                        else
                        {
                            itemonsaleornot = false;
                            deletingStr = string.Empty;
                            break;
                        }
                    }
                }
                // The item ID leads the update block so Dangdang knows which listing to replace;
                // the remaining header fields repeat those of the add block.
                sbuilder.Append("<itemID>" + item.itemID + "</itemID>");
                sbuilder.Append("<itemBarcode>" + item.itemBarcode + "</itemBarcode>");
                sbuilder.Append("<itemName>" + item.itemName + "</itemName>");
                sbuilder.Append("<itemSubhead></itemSubhead>");
                sbuilder.Append("<classificationCode1>" + item.classificationCode1 + "</classificationCode1>");
                sbuilder.Append("<classificationCode2>" + item.classificationCode2 + "</classificationCode2>");
                sbuilder.Append("<brand>" + item.brand + "</brand>");
                sbuilder.Append("<model>" + item.model + "</model>");
                sbuilder.Append("<attribute><![CDATA[" + item.attribute + "]]></attribute>");
                sbuilder.Append("<itemDetail>" + strdetail + "</itemDetail>");
                sbuilder.Append("<stockPrice>" + item.stockPrice + "</stockPrice>");
                sbuilder.Append("<marketPrice>" + item.marketPrice + "</marketPrice>");
                sbuilder.Append("<vipPriceType>" + item.vipPriceType + "</vipPriceType>");
                sbuilder.Append("<shopCategoryID1>" + item.shopCategoryID1 + "</shopCategoryID1>");
                sbuilder.Append("<shopCategoryID2>" + item.shopCategoryID2 + "</shopCategoryID2>");
                // When the item is marked, the itemState1 value is sent, and the local mapping of
                // deletingStr is removed right now, before Dangdang has answered the request.
                if (itemonsaleornot)
                {
                    sbuilder.Append("<itemState>" + item.itemState1 + "</itemState>");
                    UMProductBLL.Instance.DelSkuIDByID(DangdangSetting.UNION_MALL_ID, deletingStr);
                }
                else
                {
                    sbuilder.Append("<itemState>" + item.itemState + "</itemState>");
                }
                sbuilder.Append("<guaranteeRepairType>" + item.guaranteeRepairType + "</guaranteeRepairType>");
                sbuilder.Append("<guaranteeReturnType>" + item.guaranteeReturnType + "</guaranteeReturnType>");
                sbuilder.Append("<is_cod>是</is_cod>");
                if (item.expresstype)
                    sbuilder.Append("<templateName>1元包郵</templateName>");
                foreach (DangDangItemAttribute strSPE in item.SpecilaItemInfo)
                {
                    string specialAttributeClass = string.Empty;
                    if (!string.IsNullOrEmpty(item.specialColrName))
                        specialAttributeClass += item.specialColrName + ">>" + strSPE.colorSeries + ";";
                    if (!string.IsNullOrEmpty(item.specialSizeName))
                        specialAttributeClass += item.specialSizeName + ">>" + strSPE.sizeSeries + ";";
                    specialAttributeClass = specialAttributeClass.Substring(0, specialAttributeClass.Length - 1);
                    sbuilder.Append("<SpecilaItemInfo>");
                    sbuilder.Append("<specialAttributeClass>" + specialAttributeClass + "</specialAttributeClass>");
                    specialAttributeClass = string.Empty;
                    if (!string.IsNullOrEmpty(item.specialColrName))
                        specialAttributeClass += item.specialColrName + ">>" + strSPE.colrName + ";";
                    if (!string.IsNullOrEmpty(item.specialSizeName))
                        specialAttributeClass += item.specialSizeName + ">>" + strSPE.sizeName + ";";
                    specialAttributeClass = specialAttributeClass.Substring(0, specialAttributeClass.Length - 1);
                    sbuilder.Append("<specialAttribute>" + specialAttributeClass + "</specialAttribute>");
                    sbuilder.Append("<specialAttributeSeq></specialAttributeSeq>");

                    sbuilder.Append("<stockCount>" + strSPE.stockCount + "</stockCount>");
                    // For a marked item every SKU's unit price is replaced by the item's
                    // stockPrice; otherwise each SKU keeps its own price.
                    if (itemonsaleornot)
                        sbuilder.Append("<unitPrice>" + item.stockPrice + "</unitPrice>");
                    else
                        sbuilder.Append("<unitPrice>" + strSPE.unitePrice + "</unitPrice>");
                    sbuilder.Append("<outerItemID>" + strSPE.outerItemID + "</outerItemID>");
                    sbuilder.Append("</SpecilaItemInfo>");
                }
                sbuilder.Append("</ItemUpadteInfo>");
                sbuilder.Append("</ItemsList>");
                sbuilder.Append("</request>");
            }
            // The picture XML names images by file name only, because the images are copied next
            // to it and shipped together in one archive. Colors without a Dangdang item ID are
            // left out of SpecialPicList.
            if (method == "setItemsPics")
            {
                //添加商品成功之后，根据颜色再生成XML
                sbuilder.Append("<PicsList>");
                sbuilder.Append("<ProductPicsInfo>");
                sbuilder.Append("<itemID>" + item.itemID + "</itemID>");
                // All 8 productPic elements are written, and a slot without a picture gives an
                // empty element.
                for (int i = 1; i <= 8; i++)
                {
                    sbuilder.Append("<productPic" + i + ">");
                    string imagePath = item.ItemPicInfo.productPic[i - 1];
                    if (!string.IsNullOrEmpty(imagePath))
                    {
                        sbuilder.Append(Path.GetFileName(imagePath));
                    }

                    sbuilder.Append("</productPic" + i + ">");
                }
                sbuilder.Append("<SpecialPicList>");
                foreach (DangDangColrPic strSPE in item.ItemPicInfo.specialPicInfo)
                {
                    if (!string.IsNullOrEmpty(strSPE.itemID))
                    {
                        sbuilder.Append("<SpecialPicInfo>");
                        sbuilder.Append("<specialAttributeValue>" + strSPE.specialAttributeValue + "</specialAttributeValue>");
                        string itempic = Path.GetFileName(strSPE.ItemPic);
                        sbuilder.Append("<ItemPic>" + itempic + "</ItemPic>");
                        sbuilder.Append("</SpecialPicInfo>");
                    }
                }
                sbuilder.Append("</SpecialPicList>");
                sbuilder.Append("</ProductPicsInfo>");
                sbuilder.Append("</PicsList>");
                sbuilder.Append("</request>");
            }
            if (method == "setItemsPublicColumns")
            {
                sbuilder.Append("<ItemsList>");
                sbuilder.Append("<ItemUpadteInfo>");
                sbuilder.Append("<itemID>" + item.itemID + "</itemID>");
                // Every brand value, the default included, writes the same top8>>0 column entry.
                switch (item.brn)
                {
                    case "GIOMEN":
                        sbuilder.Append("<publicColumnList>top8>>0</publicColumnList>");
                        break;
                    case "GIOWOMEN":
                        sbuilder.Append("<publicColumnList>top8>>0</publicColumnList>");
                        break;
                    case "BLSMEN":
                        sbuilder.Append("<publicColumnList>top8>>0</publicColumnList>");
                        break;
                    case "BLSWOMEN":
                        sbuilder.Append("<publicColumnList>top8>>0</publicColumnList>");
                        break;
                    case "KIDMEN":
                        sbuilder.Append("<publicColumnList>top8>>0</publicColumnList>");
                        break;
                    case "KIDWOMEN":
                        sbuilder.Append("<publicColumnList>top8>>0</publicColumnList>");
                        break;
                    default:
                        sbuilder.Append("<publicColumnList>top8>>0</publicColumnList>");
                        break;
                }
                sbuilder.Append("</ItemUpadteInfo>");
                sbuilder.Append("</ItemsList>");
                sbuilder.Append("</request>");
            }
            if (method == "UpdateItemDesc")
            {
                sbuilder.Append("<ItemsList>");
                sbuilder.Append("<ItemUpadteInfo>");
                string strdetail = item.itemDetail;
                strdetail = strdetail.Replace("/r/n", "");
                strdetail = "<![CDATA[" + strdetail + "]]>";
                bool itemonsaleornot = false;
                foreach (DangDangItemAttribute strSPE in item.SpecilaItemInfo)
                {
                    if (!string.IsNullOrEmpty(strSPE.itemID))
                    {
                        if (strSPE.stockCount == 1 && strSPE.unitePrice == "9999")//上下架
                        {
                            itemonsaleornot = true;
                            deletingStr = strSPE.itemID;
                        }
                        else
                        {
                            itemonsaleornot = false;
                            deletingStr = string.Empty;
                            break;
                        }
                    }
                }
                sbuilder.Append("<itemID>" + item.itemID + "</itemID>");
                sbuilder.Append("<itemBarcode>" + item.itemBarcode + "</itemBarcode>");
                sbuilder.Append("<itemName>" + item.itemName + "</itemName>");
                sbuilder.Append("<itemSubhead></itemSubhead>");
                sbuilder.Append("<classificationCode1>" + item.classificationCode1 + "</classificationCode1>");
                sbuilder.Append("<classificationCode2>" + item.classificationCode2 + "</classificationCode2>");
                sbuilder.Append("<brand>" + item.brand + "</brand>");
                sbuilder.Append("<model>" + item.model + "</model>");
                sbuilder.Append("<attribute><![CDATA[" + item.attribute + "]]></attribute>");
                sbuilder.Append("<itemDetail>" + strdetail + "</itemDetail>");
                sbuilder.Append("<stockPrice>" + item.stockPrice + "</stockPrice>");
                sbuilder.Append("<marketPrice>" + item.marketPrice + "</marketPrice>");
                sbuilder.Append("<vipPriceType>" + item.vipPriceType + "</vipPriceType>");
                sbuilder.Append("<shopCategoryID1>" + item.shopCategoryID1 + "</shopCategoryID1>");
                sbuilder.Append("<shopCategoryID2>" + item.shopCategoryID2 + "</shopCategoryID2>");
                if (itemonsaleornot)
                {
                    sbuilder.Append("<itemState>" + item.itemState1 + "</itemState>");
                    UMProductBLL.Instance.DelSkuIDByID(DangdangSetting.UNION_MALL_ID, deletingStr);
                }
                else
                {
                    sbuilder.Append("<itemState>" + item.itemState + "</itemState>");
                }
                sbuilder.Append("<guaranteeRepairType>" + item.guaranteeRepairType + "</guaranteeRepairType>");
                sbuilder.Append("<guaranteeReturnType>" + item.guaranteeReturnType + "</guaranteeReturnType>");
                sbuilder.Append("<is_cod>是</is_cod>");
                if (item.expresstype)
                    sbuilder.Append("<templateName>1元包郵</templateName>");
                sbuilder.Append("</ItemUpadteInfo>");
                sbuilder.Append("</ItemsList>");
                sbuilder.Append("</request>");
            }
            // Picture requests get a folder per model under the day's folder, because that folder
            // is archived whole. Other types share the day's folder, where add and detail-update
            // files for one model share one name, so a later call on the same day replaces the
            // earlier file.
            string spath;
            if (method == "setItemsPics")
                spath = Properties.Settings.Default.DangDangItem + DateTime.Today.ToString("yyyyMMdd") + @"\" + item.model + @"\";
            else
                spath = Properties.Settings.Default.DangDangItem + DateTime.Today.ToString("yyyyMMdd") + @"\";
            string dhtmlpath = string.Empty;
            if (!Directory.Exists(spath))
            {
                //不存在则创建该文件夹
                Directory.CreateDirectory(spath);
            }
            if (method == "setItemsPics")
                dhtmlpath = spath + "PHOTO_" + item.model.Trim() + ".XML";
            else if (method == "setItemsPublicColumns")
                dhtmlpath = spath + "Columns_" + item.model.Trim() + ".XML";
            else
                dhtmlpath = spath + item.model.Trim() + ".XML";
            try
            {
                System.IO.StreamWriter sw = null;
                // The file is written as GB2312 while its declaration names GBK. The writer is
                // opened with append set to false, so an existing file is replaced.
                sw = new StreamWriter(dhtmlpath, false, System.Text.Encoding.GetEncoding("GB2312"));
                sw.WriteLine(sbuilder.ToString());
                sw.Dispose();
                sw.Close();
                string filestr = string.Empty;
                string path = string.Empty;
                if (method == "setItemsPics")
                {
                    for (int i = 1; i <= 8; i++)
                    {
                        string imagePath = item.ItemPicInfo.productPic[i - 1];
                        if (!string.IsNullOrEmpty(imagePath))
                        {
                            Tools.Instance.CopyFile(imagePath, spath, spath + Path.GetFileName(imagePath));
                        }
                    }
                    foreach (DangDangColrPic strSPE in item.ItemPicInfo.specialPicInfo)
                    {
                        if (!string.IsNullOrEmpty(strSPE.itemID))
                        {
                            //2012-10-15当当要求必须最新的图这样才能用互助通贴图，否则找不到响应图片会失败
                            Tools.Instance.CopyFile(strSPE.ItemPic, spath, spath + Path.GetFileName(strSPE.ItemPic));
                        }
                    }
                    // An older archive of the same name is deleted first. The whole folder, XML
                    // and copied images, is then packed into the model's rar file, and its path is
                    // returned with a trailing semicolon.
                    if (File.Exists(spath + item.model.Trim() + ".rar"))
                        File.Delete(spath + item.model.Trim() + ".rar");
                    Tools.Instance.RARsave(spath, spath + item.model.Trim());
                    path = path + spath + item.model.Trim() + ".rar;";
                }
                if (method == "setItemsPics")
                {
                    param.Add(new DangDangFiled("method", method));
                    param.Add(new DangDangFiled("xml", filestr));
                    param.Add(new DangDangFiled("xmlpath", path));
                }
                else
                {
                    param.Add(new DangDangFiled("method", method));
                    param.Add(new DangDangFiled("xml", sbuilder.ToString()));
                    param.Add(new DangDangFiled("xmlpath", dhtmlpath));
                    param.Add(new DangDangFiled("deleting", deletingStr));
                }
                // xmlStr receives the built XML for every type, while the returned xml value stays
                // empty for picture requests.
                xmlStr = sbuilder.ToString();
                return param;
            }
            catch (Exception e)
            {
                // Callers read the returned list with foreach, so a null return raises an
                // exception inside the caller.
                Log(item.model + "创建XML失败" + e.Message, "F");
                return null;
            }
        }
        /// <summary>
        /// 获取item ID
        /// </summary>
        /// <param name="skunID"></param>
        /// <returns></returns>
        private string GetItemID(string skunID)
        {
            // Returns the unionsku value of the stored mapping for the code, or an empty string
            // when no mapping row exists. Callers pass both SKU codes and style codes.
            IDictionary dic;
            string itemID = string.Empty;
            string asin = string.Empty;
            dic = UMProductBLL.Instance.GetSkunASIN(DangdangSetting.UNION_MALL_ID, skunID, "");
            if (dic.Count > 0)
            {
                itemID = dic["unionsku"].ToString();
                asin = dic["unionasin"].ToString();
                return itemID;
            }
            else
            {
                return string.Empty;
            }
        }

        public List<string> GetItemList(string stat="9999")
        {
            // Lists the shop's item IDs filtered by its, which defaults to 9999. One call reads
            // pageTotal, then pages 1 to pageTotal are fetched and their item IDs are collected
            // without duplicates, so page 1 is requested twice. A reply without totalInfo or
            // ItemsList throws.
            List<string> lstItem = new List<string>();
            //检测总件数，计算出所需调用次数
            DangdangAPI api = new DangdangAPI();
            IDictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("its", stat);
            string result = api.apiclick("dangdang.items.list.get", dic, null);
            XmlDocument xmldoc = new XmlDocument();
            // A null XmlResolver stops the parser from fetching external DTDs or entities named in
            // the reply.
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(result);
            int totalpages = int.Parse(xmldoc.DocumentElement["totalInfo"]["pageTotal"].InnerText);
            for (int i = 1; i <= totalpages; i++)
            {
                dic = new Dictionary<string, string>();
                dic.Add("p", i.ToString());
                dic.Add("its", stat);
                result = api.apiclick("dangdang.items.list.get", dic, null);
                xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(result);
                XmlNodeList lst = xmldoc.DocumentElement["ItemsList"].SelectNodes("ItemInfo");
                for (int j = 0; j < lst.Count; j++)
                {
                    string itemid = lst[j].SelectSingleNode("itemID").InnerText;
                    if(!lstItem.Contains(itemid))
                    lstItem.Add(itemid);
                }
            }
            return lstItem;
        }


        public string GetStyleItemID(string skuID, string styleID)
        {
            // Finds the Dangdang item ID of a style. A stored mapping for the SKU wins, and its
            // unionasin value is returned, not the unionsku value that GetItemID returns.
            // Otherwise the shop's items are searched by bar_code equal to the style code, first
            // without and then with datatype 8991, and the itemID of the first ItemInfo is taken.
            // A rate-limit reply, an empty reply or a parse failure gives an empty string.
            IDictionary dic;
            string itemID = string.Empty;
            string asin = string.Empty;
            string strItemID = string.Empty;
            dic = UMProductBLL.Instance.GetSkunASIN(DangdangSetting.UNION_MALL_ID, skuID, "");
            if (dic.Count > 0)
            {
                itemID = dic["unionsku"].ToString();
                asin = dic["unionasin"].ToString();
                strItemID = asin;
            }
            else
            {
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("bar_code", styleID);
                string resultstr = DangdangAPI.Instance.apiclick("dangdang.items.list.get", parameters, null);
                // A reply mentioning access frequency returns empty at once, skipping the second
                // search; GetItem then tries again with the next SKU.
                if (resultstr.Contains("频率"))
                {
                    return string.Empty;
                }
                try
                {
                    if (!string.IsNullOrEmpty(resultstr))
                    {
                        XmlNode rootNode = Tools.Instance.GetXmlRoot(resultstr);
                        XmlNode nodeProducts = rootNode.SelectSingleNode("ItemsList");
                        if (nodeProducts != null)
                        {
                            XmlNode nodeProduct = nodeProducts.SelectSingleNode("ItemInfo");
                            if (nodeProduct.SelectSingleNode("itemID") != null)
                            {
                                strItemID = nodeProduct.SelectSingleNode("itemID").InnerText.ToString();
                            }
                            else
                                strItemID = string.Empty;
                        }
                        else
                            strItemID = string.Empty;
                    }
                    else
                    {
                        strItemID = string.Empty;
                    }
                }
                catch
                {
                    strItemID = string.Empty;
                }
                if (string.IsNullOrEmpty(strItemID))
                {
                    parameters = new Dictionary<string, string>();
                    parameters.Add("datatype", "8991");
                    parameters.Add("bar_code", styleID);
                    resultstr = DangdangAPI.Instance.apiclick("dangdang.items.list.get", parameters, null);
                    if (resultstr.Contains("频率"))
                    {
                        return string.Empty;
                    }
                    try
                    {
                        if (!string.IsNullOrEmpty(resultstr))
                        {
                            XmlNode rootNode = Tools.Instance.GetXmlRoot(resultstr);
                            XmlNode nodeProducts = rootNode.SelectSingleNode("ItemsList");
                            if (nodeProducts != null)
                            {
                                XmlNode nodeProduct = nodeProducts.SelectSingleNode("ItemInfo");
                                if (nodeProduct.SelectSingleNode("itemID") != null)
                                {
                                    strItemID = nodeProduct.SelectSingleNode("itemID").InnerText.ToString();
                                }
                                else
                                    strItemID = string.Empty;
                            }
                            else
                                strItemID = string.Empty;
                        }
                        else
                        {
                            strItemID = string.Empty;
                        }
                    }
                    catch
                    {
                        strItemID = string.Empty;
                    }
                }
            }
            return strItemID;
        }

        public void SaveUploadStyleXml(string xml)
        {
            // Records SKU mappings from a saved add-item reply. The text is first cleaned of "- "
            // markers and of the two spaces before the declaration so it parses. For each
            // SpecialItemInfo under Result/ItemsIDList/ItemIDInfo, the SKU code, its subItemID and
            // the parent itemID are stored through GetSku with status 0. A reply without Result is
            // ignored, while one with Result but no ItemsIDList or ItemIDInfo throws.
            if (!string.IsNullOrEmpty(xml))
            {
                xml = xml.Replace("- ", "");
                xml = xml.Replace("  <?xml", "<?xml");
                XmlNode resultNode = Tools.Instance.GetXmlRoot(xml);
                XmlNode nodeProduct = resultNode.SelectSingleNode("Result");
                if (nodeProduct != null)
                {
                    XmlNode productItem = nodeProduct.SelectSingleNode("ItemsIDList");
                    productItem = productItem.SelectSingleNode("ItemIDInfo");
                    if (productItem.SelectSingleNode("itemID") != null)
                    {
                        string itemID = productItem.SelectSingleNode("itemID").InnerText.ToString().Replace("\r\n", "").Trim();
                        XmlNodeList nodeSKUs = productItem.SelectNodes("SpecialItemInfo");
                        foreach (XmlNode nodeItem in nodeSKUs)
                        {
                            string skun = nodeItem.SelectSingleNode("outerItemID").InnerText.ToString().Replace("\r\n", "").Trim();
                            string subItemID = nodeItem.SelectSingleNode("subItemID").InnerText.ToString().Replace("\r\n", "").Trim();
                            UMProductBLL.Instance.GetSku(DangdangSetting.UNION_MALL_ID, skun, subItemID, "0", itemID);
                        }
                    }
                }
            }
        }

        public void SaveUpdateStyleXml(string xml)
        {
            // Does the same processing as SaveUploadStyleXml, so update replies store their
            // mappings with status 0 as well.
            if (!string.IsNullOrEmpty(xml))
            {
                xml = xml.Replace("- ", "");
                xml = xml.Replace("  <?xml", "<?xml");
                XmlNode resultNode = Tools.Instance.GetXmlRoot(xml);
                XmlNode nodeProduct = resultNode.SelectSingleNode("Result");
                if (nodeProduct != null)
                {
                    XmlNode productItem = nodeProduct.SelectSingleNode("ItemsIDList");
                    productItem = productItem.SelectSingleNode("ItemIDInfo");
                    if (productItem.SelectSingleNode("itemID") != null)
                    {
                        string itemID = productItem.SelectSingleNode("itemID").InnerText.ToString().Replace("\r\n", "").Trim();
                        XmlNodeList nodeSKUs = productItem.SelectNodes("SpecialItemInfo");
                        foreach (XmlNode nodeItem in nodeSKUs)
                        {
                            string skun = nodeItem.SelectSingleNode("outerItemID").InnerText.ToString().Replace("\r\n", "").Trim();
                            string subItemID = nodeItem.SelectSingleNode("subItemID").InnerText.ToString().Replace("\r\n", "").Trim();
                            UMProductBLL.Instance.GetSku(DangdangSetting.UNION_MALL_ID, skun, subItemID, "0", itemID);
                        }
                    }
                }
            }
        }

        private void SaveMallID()
        { 
            
        }

        public void Setpublicsection()
        {
            // Sets the top8>>0 public column on every listed item, in batches of up to 50. Each
            // batch is written to the same fixed file before it is posted. With no items the loop
            // never runs and nothing is sent.
            List<string> items = GetItemList("9999");
            string file = "D:\\UnionMall\\DangDangItem\\secsion.xml";
            int j = 1;
            int count = 0;
            count = items.Count;
            while (j <= count)
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode node = xmlDoc.CreateXmlDeclaration("1.0", "GBK", null);
                xmlDoc.AppendChild(node);
                XmlElement root = xmlDoc.CreateElement("request");
                XmlElement e1 = xmlDoc.CreateElement("functionID");
                e1.InnerText = "dangdang.items.publiccolumns.set";
                root.AppendChild(e1);
                e1 = xmlDoc.CreateElement("time");
                e1.InnerText = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                root.AppendChild(e1);
                e1 = xmlDoc.CreateElement("ItemsList");
                XmlElement e2 = null;
                int counter = 0;
                // counter is the smaller of 50 and the items left. For 120 items, j starts batches
                // at 1, 51 and 101, giving 50, 50 and 20 IDs, and stops at 121.
                counter = (count - j + 1) > 50 ? 50 : (count - j + 1);
                for (int i = 0; i < counter; i++)
                {
                    XmlElement node2 = xmlDoc.CreateElement("ItemUpadteInfo");
                    //sku
                    e2 = xmlDoc.CreateElement("itemID");
                    e2.InnerText = items[j - 1];
                    node2.AppendChild(e2);
                    e2 = xmlDoc.CreateElement("publicColumnList");
                    e2.InnerText = "top8>>0";
                    node2.AppendChild(e2);
                    e1.AppendChild(node2);
                    j++;
                }
                root.AppendChild(e1);
                xmlDoc.AppendChild(root);
                // Save replaces the previous batch's file, so only the last batch remains on disk
                // afterwards.
                xmlDoc.Save(file);
                DangdangAPI api = new DangdangAPI();
                IDictionary<string, string> param = new Dictionary<string, string>();
                IDictionary<string, DANGDANGFiles> filelist = new Dictionary<string, DANGDANGFiles>();
                filelist.Add("multiItemsPublicColumns", new DANGDANGFiles(file));
                string response = api.apiclick("dangdang.items.publiccolumns.set", param, filelist);

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                // The reply is only loaded as XML; a reply that does not parse throws and ends the
                // remaining batches.
                doc.LoadXml(response);
                if (response.Contains("失败"))
                {
                }

            }

        }

        private void downloadskun()
        {
            // Rebuilds the local SKU mappings from Dangdang. Pages of datatype 8990 listings are
            // read, and each item is fetched with dangdang.item.get. Every SKU in its detail is
            // then stored through GetSku with status 0 if the item is on sale and 1 otherwise.
            DangdangAPI api = new DangdangAPI();
            IDictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("datatype", "8990");
            string result = api.apiclick("dangdang.items.list.get", dic, null);
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(result);
            int totalpages = int.Parse(xmldoc.DocumentElement["totalInfo"]["pageTotal"].InnerText);
            for (int i = 1; i <= totalpages; i++)
            {
                Log("开始下载第"+i.ToString()+"页");
                dic = new Dictionary<string, string>();
                dic.Add("p", i.ToString());
                dic.Add("datatype", "8990");
                result = api.apiclick("dangdang.items.list.get", dic, null);
                xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(result);
                XmlNodeList lst = xmldoc.DocumentElement["ItemsList"].SelectNodes("ItemInfo");
                bool retried = false;
                for (int j = 0; j < lst.Count; j++)
                {
                    string stat = "";
                    string itemid = lst[j].SelectSingleNode("itemID").InnerText;
                    IDictionary<string, string> param = new Dictionary<string, string>();
                    param.Add("it", itemid);
                    string response = api.apiclick("dangdang.item.get", param, null);
                    if (response.Contains("建议清理浏览器缓存") || string.IsNullOrEmpty(response.Trim()))
                    {
                        // When the reply is empty or is the cache error, the same item is asked
                        // for once more by stepping j back, and then skipped.
                        if (!retried)
                        {
                            retried = true;
                            j--;
                        }
                        else
                            retried = false;
                        continue;
                    }
                    // Clearing the flag after a good reply gives the next item its own single
                    // retry. For example, when item 3 fails, j steps back to 2 and the loop asks
                    // for item 3 again; a second failure leaves j at 3, so the loop moves on to
                    // item 4.
                    retried = false;
                    XmlDocument xmldoc2 = new XmlDocument();
                    xmldoc2.XmlResolver = null;
                    xmldoc2.LoadXml(response);
                    XmlElement root = xmldoc2.DocumentElement;
                    stat = root.SelectSingleNode("ItemDetail").SelectSingleNode("itemState").InnerText;
                    XmlNodeList spNode = root.SelectSingleNode("ItemDetail").SelectNodes("SpecilaItemInfo");
                    for (int n = 0; n < spNode.Count; n++)
                    {
                        string skun = spNode[n].SelectSingleNode("outerItemID").InnerText;
                        string subitem = spNode[n].SelectSingleNode("subItemID").InnerText;
                        // Status 0 marks SKUs of on-sale items, and 1 marks SKUs of items in any
                        // other state.
                        if (stat == "上架")
                        {
                            UMProductBLL.Instance.GetSku(DangdangSetting.UNION_MALL_ID, skun, subitem, "0", itemid);
                        }
                        else
                        {
                            UMProductBLL.Instance.GetSku(DangdangSetting.UNION_MALL_ID, skun, subitem, "1", itemid);
                        }
                    }  
                }
            }
        
        }

        private string  DeletingItem(string deletingStr)
        {
            // Deletes a Dangdang item by its ID and returns the raw reply, which UpdateItem does
            // not read.
            IDictionary<string, string> param = new Dictionary<string, string>();
            param.Add("it", deletingStr);
            string deletingResult = DangdangAPI.Instance.apiclick("dangdang.items.delete", param, null);
            return deletingResult;
        }

        private string GetItemDetailByColor(string detail, string styleID, string colorID, string defaultColor)
        {
            string strdetail = string.Empty;
            if (!string.IsNullOrEmpty(defaultColor))
                strdetail = detail.Replace("http://images.shop.example/productphoto/" + styleID + "/" + defaultColor, "http://images.shop.example/productphoto/" + styleID + "/" + colorID);
            else
                strdetail = detail;
            return strdetail;
        }

        private void DangDangLog(string styleID, string resultStr)
        {
            Log("");
        }

        //////////////////////////////////////////
        /// 这些方法是为从原来上传过的产品打上COD标识而写的
        //////////////////////////////////////////


        private XmlNode GetNoCODlist(string page)
        {
            // Queries one page of items through the URL-based search endpoint with fixed datatype,
            // is_cod and its values. The signature is the MD5 of 8990, shop ID, 9995, 9999, page
            // and app key concatenated in that order, so the query and the hash must carry the
            // same values.
            string body = "datatype=8990&gShopID=" + DangdangSetting.ShopId
                + "&is_cod=9995&its=9999&p="
                + page+"&validateString="
                + DangdangAPI.GetMD5("8990" + DangdangSetting.ShopId + "99959999" + page + DangdangSetting.App_Key);
            string resultstr = DangdangAPI.getPageSource("http://api.dangdang.com/v2/searchItems.php?" + body);
            XmlDocument xmld = new XmlDocument();
            xmld.XmlResolver = null;
            xmld.LoadXml(resultstr);
            string ss=xmld.DocumentElement.Name;
            // Selecting the node named after the document element returns the root itself,
            // whatever its name is.
            XmlNode xn = xmld.SelectSingleNode(ss);
            return xn;
        }

        public void DangDangSetCOD()
        {
            // Collects the distinct item IDs from every page of that search, fetching page 1 twice
            // because the first call only reads pageTotal. It then writes one
            // updateMultiItemsCODInfo request that sets is_COD to 是 for all of them to a fixed
            // local file.
            XmlNode nodes1 = GetNoCODlist("1");
            int pages = int.Parse(nodes1.SelectSingleNode("totalInfo").SelectSingleNode("pageTotal").InnerText);
            List<string> lstitems = new List<string>();
            //获取分页的itemID
            for (int i = 0; i < pages; i++)
            {
                nodes1 = GetNoCODlist((i + 1).ToString());
                XmlNodeList itemlist2 = nodes1.SelectSingleNode("ItemsList").SelectNodes("ItemInfo");
                foreach (XmlNode item in itemlist2)
                {
                    string iID = item.SelectSingleNode("itemID").InnerText.Trim();
                    if (!lstitems.Contains(iID))
                    {
                        lstitems.Add(iID);
                    }
                }
            }
            //生成文件
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode node = xmlDoc.CreateXmlDeclaration("1.0", "GBK", null);
            xmlDoc.AppendChild(node);
            XmlElement root = xmlDoc.CreateElement("request");
            XmlElement e1 = xmlDoc.CreateElement("functionID");
            e1.InnerText = "updateMultiItemsCODInfo";
            root.AppendChild(e1);
            e1 = xmlDoc.CreateElement("time");
            e1.InnerText = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            root.AppendChild(e1);
            e1 = xmlDoc.CreateElement("ItemsList");
            XmlElement e2 = null;
            for (int i = 0; i < lstitems.Count; i++)
            {
                XmlElement node2 = xmlDoc.CreateElement("ItemUpadteInfo");
                e2 = xmlDoc.CreateElement("itemID");
                e2.InnerText = lstitems[i];
                node2.AppendChild(e2);
                e2 = xmlDoc.CreateElement("is_COD");
                e2.InnerText = "是";
                node2.AppendChild(e2);
                e1.AppendChild(node2);
            }
            root.AppendChild(e1);
            xmlDoc.AppendChild(root);
            xmlDoc.Save("D:\\UnionMall\\DangDangItem\\COD.xml");
        }




        private string GetColorSeries(string style, string colr)
        {
            // Maps the stored color series of a style color to a Dangdang color group name ending
            // in 色. Any value not listed, an empty one included, falls back to 白色, just as 其他
            // does.
            string on = UMProductBLL.Instance.GetColorSeries(style, colr);
            switch (on)
            {
                case "其他":
                    on = "白色";
                    break;
                case "白":
                    on = "白色";
                    break;
                case "灰":
                    on = "灰色";
                    break;
                case "黑":
                    on = "黑色";
                    break;
                case "卡其":
                    on = "粉色";
                    break;
                case "红":
                    on = "红色";
                    break;
                case "粉红":
                    on = "粉色";
                    break;
                case "紫":
                    on = "紫色";
                    break;
                case "橙":
                    on = "橙色";
                    break;
                case "黄":
                    on = "黄色";
                    break;
                case "绿":
                    on = "绿色";
                    break;
                case "蓝":
                    on = "蓝色";
                    break;
                case "银":
                    on = "白色";
                    break;
                case "棕色":
                    on = "棕色";
                    break;
                case "深灰":
                    on = "灰色";
                    break;
                case "金":
                    on = "橙色";
                    break;
                default:
                    on = "白色";
                    break;
            }
            return on;
        }

        private string GetSizeSeries(string sizename)
        {
            return sizename;
        }

        public void SendMail(string Title, string Message)
        {
            // Angle brackets are removed from the message, so raw XML replies show as text instead
            // of being read as HTML tags; the body's own tags are added after this step.
            Message = Message.Replace("<", "");
            Message = Message.Replace(">", "");
            StringBuilder body = new StringBuilder();
            body.AppendLine("<span>" + Title + ":");
            body.AppendLine("</br>");
            body.AppendLine("出错信息:");
            body.AppendLine("</br>");
            body.AppendLine(Message);
            body.AppendLine("</br>");
            body.AppendLine("操作人:" + System.Environment.UserName);
            body.AppendLine("</br>");
            body.AppendLine("操作机号:" + System.Environment.MachineName);
            body.AppendLine("</br>");
            body.AppendLine("</span>");
            string bodystr = body.ToString();
            // The first three address arguments come from this mall's role settings F, T and C, in
            // that order.
            SystemFunction.SendMail(Tools.Instance.GetEmailRole(DangdangSetting.UNION_MALL_ID, "F"),
                Tools.Instance.GetEmailRole(DangdangSetting.UNION_MALL_ID, "T"),
                Tools.Instance.GetEmailRole(DangdangSetting.UNION_MALL_ID, "C"), Title, bodystr);
        }

        /// <summary>
        /// 获取服装尺码
        /// </summary>
        /// <param name="sizeID">尺码编码</param>
        /// <param name="salecatg">销售属性</param>
        /// <returns>尺码名称</returns>
        private string getSizeName(string sizeID, string salecatg)
        {
            // Translates a two-digit size code into the size text Dangdang expects, with the table
            // chosen by salecatg: 513 gives centimetre lengths, 502 gives numeric sizes 36 to 41,
            // and any other value gives height/chest sizes. For code 03 the result is 150cm, 39 or
            // 165/88A respectively. Codes 10 to 17 give centimetre heights whatever salecatg is.
            // Code 99 gives 160cm以上 for 513 and 均码 otherwise. Unknown codes give 55cm for 513, the
            // code itself for 502 and 均码 otherwise.
            string SizeName = string.Empty;
            switch (sizeID)
            {
                case "00":
                    if (salecatg == "513")
                        SizeName = "55cm";
                    else if (salecatg == "502")
                        SizeName = ("36");
                    else
                        SizeName = "155以下";
                    break;
                case "01":
                    if (salecatg == "513")
                        SizeName = "110cm";
                    else if (salecatg == "502")
                        SizeName = ("37");
                    else
                        SizeName = "155/80A";
                    break;
                case "02":
                    if (salecatg == "513")
                        SizeName = "130cm";
                    else if (salecatg == "502")
                        SizeName = ("38");
                    else
                        SizeName = "160/84A";
                    break;
                case "03":
                    if (salecatg == "513")
                        SizeName = "150cm";
                    else if (salecatg == "502")
                        SizeName = ("39");
                    else
                        SizeName = "165/88A";
                    break;
                case "04":
                    if (salecatg == "513")
                        SizeName = "160cm";
                    else if (salecatg == "502")
                        SizeName = ("40");
                    else
                        SizeName = "170/92A";
                    break;
                case "05":
                    if (salecatg == "513")
                        SizeName = "160cm以上";
                    else if (salecatg == "502")
                        SizeName = ("41");
                    else
                        SizeName = "175/96A";
                    break;
                case "10":
                    SizeName = ("100cm");
                    break;
                case "11":
                    SizeName = ("110cm");
                    break;
                case "12":
                    SizeName = ("120cm");
                    break;
                case "13":
                    SizeName = ("130cm");
                    break;
                case "14":
                    SizeName = ("140cm");
                    break;
                case "15":
                    SizeName = ("150cm");
                    break;
                case "16":
                    SizeName = ("160cm");
                    break;
                case "17":
                    SizeName = ("160cm以上");
                    break;
                case "99":
                    if (salecatg == "513")
                        SizeName = "160cm以上";
                    else if (salecatg == "502")
                        SizeName = ("均码");
                    else
                        SizeName = "均码";
                    break;
                default:
                    if (salecatg == "513")
                        SizeName = "55cm";
                    else if (salecatg == "502")
                        SizeName = sizeID;
                    else
                        SizeName = "均码";
                    break;
            }
            return SizeName;
        }
        private string tiger13 = Tools.tiger13eshopconn;
        #endregion
    }
}
