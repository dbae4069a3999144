/*
 * Syncs product codes and stock levels between local product data and the VJIA platform's SOAP
 * services. Stock pushes start at UpdateOnhand, which sends an 11-character code to a whole-style
 * update and any other code to a single-SKU update. Both build a "code,quantity" string joined by
 * "|" and a matching item list, then hand them to UpdateInvy. UpdateInvy encrypts the string,
 * sends it through a lazily created StorageSyncService that later calls reuse, and logs a result
 * for each item. Product downloads go from DownloadSku to GetProductInfo, which pages through the
 * remote product list for a recent date window, decrypts each product's fields and saves them
 * locally. For the on-sale download, the channel's on-sale stock is cleared before paging and
 * checked afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallSync.VJIA;
using UnionMallBll;
using Tiger.Common;
using UnionMallSync.VjiaGetProductInfo;
using UnionMallSync.VjiaUploadInvy3;
using UnionMallSync.VjiaUploadInvy;
using System.Xml;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
namespace UnionMallSync.VJIASOP
{
    /// <summary>
    /// VJIA商品更新
    /// </summary>
    public class VJIASOPProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Chooses by code length: an 11-character code is treated as a style and all its SKUs are
        /// pushed, and any other length as one SKU.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            if (styleID.Length == 11)
            {
                UpdateStyleInvy(styleID);
            }
            else
            {
                UpdateSkuInvy(styleID);
            }
        }

        /// <summary>
        /// VJIA下载商品编码
        /// </summary>
        public void DownloadSku()
        {
            // Exceptions from the download are logged with the "F" flag here and do not reach the
            // caller.
            try
            {
                 GetProductInfo(1);
                
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), "F"); 
            }
            
        }
        /// <summary>
        /// The match ignores case: "ALL" downloads every product (type 3) and "SALE" the on-sale
        /// list (type 1). Any other value does nothing. Unlike the parameterless overload, this one
        /// lets exceptions propagate.
        /// </summary>
        public void DownloadSku(string type)
        {
            if(type.ToUpper()=="ALL")
            GetProductInfo(3);
            if(type.ToUpper()=="SALE")
            GetProductInfo(1);
        }
        /// <summary>
        /// The service and its header are created together on the first use of SSS, then reused by
        /// every later UpdateInvy call on this instance.
        /// </summary>
        private VjiaUploadInvy3.StorageSyncService _storagesyncservice = null;
        private VjiaUploadInvy3.MySoapHeader _myheader = null;

        /// <summary>
        /// On first access, attaches a SOAP header carrying the configured user name and password,
        /// so every stock call made through this property uses it.
        /// </summary>
        private VjiaUploadInvy3.StorageSyncService SSS
        {
            get
            {
                if (_storagesyncservice == null)
                {
                    _storagesyncservice = new VjiaUploadInvy3.StorageSyncService();
                    _myheader = new VjiaUploadInvy3.MySoapHeader();
                    _myheader.Uname = VJIASOPSetting.HeadUname;
                    _myheader.Password = VJIASOPSetting.HeadPassword;
                    _storagesyncservice.MySoapHeaderValue = _myheader;
                }
                return _storagesyncservice;
            }
        }


        /// <summary>
        /// 更新库存
        /// </summary>
        /// <param name="styleID">商品编码</param>
        public void UpdateStyleInvy(string styleID)
        {
            // Entries come back already filtered by InvyFilter for this mall. An empty list means
            // the loop never runs and nothing is sent.
            List<UmSkun> ZENRATORSku = UMProductBLL.Instance.GetStyleWSInvy(styleID, VJIASOPSetting.UNION_MALL_ID, VJIASOPSetting.InvyFilter);
            string parameter = string.Empty;
            List<VJIA.uItem> items = new List<VJIA.uItem>();
            for (int i = 0; i < ZENRATORSku.Count; i++)
            {
                // The remote code is the first 8 plus the last 4 characters of the local SKU. The
                // items keep the full SkunID for the result log.
                string skuid = SystemFunction.Left(ZENRATORSku[i].SkunID, 8) + SystemFunction.Right(ZENRATORSku[i].SkunID, 4);
                string onhand = ZENRATORSku[i].Onhand.ToString();
                Guid timestamp = ZENRATORSku[i].TimeStamp;
                // Sends batches of 19. When i reaches 19, 38 and so on, the batch built so far is
                // sent and a new one starts with the current SKU. For 40 SKUs, indices 0–18, 19–37
                // and 38–39 go out as three calls.
                if (i % 19 == 0 && i != 0)
                {
                    UpdateInvy(parameter, items);
                    items = new List<VJIA.uItem>();
                    parameter = skuid + "," + onhand;
                    items.Add(new VJIA.uItem(ZENRATORSku[i].SkunID, int.Parse(onhand), timestamp));
                }
                else
                {
                    // Only the very first entry has no leading "|". Later batches are restarted
                    // directly in the branch above.
                    if (i != 0)
                    {
                        parameter = parameter + "|" + skuid + "," + onhand;
                    }else
                    { parameter = parameter + skuid + "," + onhand; }
                    items.Add(new VJIA.uItem(ZENRATORSku[i].SkunID, int.Parse(onhand), timestamp)); 
                }
                // The last element flushes the final batch, which may be partial.
                if (i == ZENRATORSku.Count - 1)
                {
                    UpdateInvy(parameter, items); 
                }
            }
            
        }
        /// <summary>
        /// 更新单个sku库存
        /// </summary>
        /// <param name="sku"></param>
        public void UpdateSkuInvy(string sku)
        {
            string parameter = string.Empty;
            // Looks up the style by the first 11 characters, then picks the exact SKU. If nothing
            // matches, no request is sent.
            List<UmSkun> ZENRATORSku = UMProductBLL.Instance.GetSkuWSInvy(SystemFunction.Left(sku, 11), VJIASOPSetting.UNION_MALL_ID, VJIASOPSetting.InvyFilter);
            string skuid = string.Empty;
            int onhand = 0;
            Guid timestamp;
            List<VJIA.uItem> items = new List<VJIA.uItem>();
            foreach (UmSkun u in ZENRATORSku)
            {
                if (u.SkunID == sku)
                {
                    onhand = int.Parse(u.Onhand.ToString());
                    timestamp = u.TimeStamp;
                    // Uses the same 8+4 remote code as the style update. For example, a
                    // 15-character SKU keeps characters 1–8 and 12–15.
                    skuid = SystemFunction.Left(sku, 8) + SystemFunction.Right(sku, 4);
                    parameter = SystemFunction.Left(sku, 8) + SystemFunction.Right(sku, 4) + "," + onhand;
                    items.Add(new VJIA.uItem(sku, int.Parse(onhand.ToString()), timestamp));
                    UpdateInvy(parameter, items);
                    // Stops at the first match, so duplicate rows for one SKU are sent only once.
                    break;
                }
            }
        }

        /// <summary>
        /// Sends one batch and records the outcome for each item. The success, rejection and
        /// exception paths all write a log row per item and never rethrow.
        /// </summary>
        public void UpdateInvy(string parameter, List<VJIA.uItem> items)
        {
            string s = string.Empty;
            try
            {
                string session = parameter;
                // The plain "code,qty|code,qty" string is encrypted with the configured key and IV
                // before it is sent.
                session = Tools.Instance.Encode(session, VJIASOPSetting.Key, VJIASOPSetting.IV);
                string message = SSS.StorageSync(VJIASOPSetting.SupplierId, session);
                // Success is judged only by the returned text containing a result code of 0. Any
                // other reply counts as a failure.
                if (!message.Contains("<resultcode>0</resultcode>"))
                {

                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>" + VJIASOPSetting.UNION_MALL_ID + "同步库存错误信息:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("错误信息:" + message);
                    sb.AppendLine("</br>");
                    sb.AppendLine("参数:" + parameter);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    // A reply reporting partial failure ("部分失败") is still logged per item but
                    // sends no mail.
                    if (!message.Contains("部分失败"))
                    {
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "C"),
                        VJIASOPSetting.UNION_MALL_ID + "同步库存错误信息", sb.ToString());
                    }
                    
                    s = string.Empty;
                    foreach (uItem item in items)
                    {
                        // Every item in the batch is marked "F" with the reply and the plain
                        // parameter, even when the reply reports only partial failure.
                        UMProductBLL.Instance.SaveInvyLog(VJIASOPSetting.UNION_MALL_ChannelID, item.SkunID, item.TimeStamp, item.Onhand, "F", "错误信息:" + message + ",参数:" + parameter);
                        s = s + item.SkunID + "|" + item.Onhand.ToString() + "|" + item.TimeStamp.ToString() + ";";
                    }
                    Log("库存更新失败" + message + s, "F");
                }
                else
                {
                    s = string.Empty;
                    foreach (uItem item in items)
                    {
                        // Each item is marked "Y". The summary string holds SkunID|qty|timestamp
                        // for each item.
                        UMProductBLL.Instance.SaveInvyLog(VJIASOPSetting.UNION_MALL_ChannelID, item.SkunID, item.TimeStamp, item.Onhand, "Y", "");
                        s = s + item.SkunID + "|" + item.Onhand.ToString() + "|" + item.TimeStamp.ToString() + ";";
                    }
                    Log(s);
                }
            }
            catch (Exception ex)
            {
                // Unlike a rejected reply, an exception always sends the mail.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span>" + VJIASOPSetting.UNION_MALL_ID + "同步库存错误信息:");
                sb.AppendLine("</br>");
                sb.AppendLine("错误信息:" + ex.Message);
                sb.AppendLine("</br>");
                sb.AppendLine("参数:" + parameter);
                sb.AppendLine("</br>");
                sb.AppendLine("操作人:" + System.Environment.UserName);
                sb.AppendLine("</br>");
                sb.AppendLine("操作机号:" + System.Environment.MachineName);
                sb.AppendLine("</br>");
                sb.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "F"),
                Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "T"),
                Tools.Instance.GetEmailRole(VJIASOPSetting.UNION_MALL_ID, "C"),
                VJIASOPSetting.UNION_MALL_ID + "同步库存错误信息", sb.ToString());
                s = string.Empty;
                foreach (uItem item in items)
                {
                    UMProductBLL.Instance.SaveInvyLog(VJIASOPSetting.UNION_MALL_ChannelID, item.SkunID, item.TimeStamp, item.Onhand, "F", "错误信息:" + ex.Message + ",参数:" + parameter);
                    s = s + item.SkunID + "|" + item.Onhand.ToString() + "|" + item.TimeStamp.ToString() + ";";
                }
                Log("库存更新失败" + s, "F");
            }
            

        }

        /// <summary>
        /// Type 1 reads the "up" list and rebuilds the channel's on-sale stock, type 2 reads "down"
        /// and type 3 reads "all". Any other value falls back to "up" without the on-sale handling.
        /// </summary>
        public void GetProductInfo(int type=1)
        {
            Log("下载商品编码开始:" + type.ToString());
            GetProductInfoService gpis = new GetProductInfoService();
            UnionMallSync.VjiaGetProductInfo.MySoapHeader m_header = new UnionMallSync.VjiaGetProductInfo.MySoapHeader();
            m_header.Uname = VJIASOPSetting.HeadUname;
            m_header.Password = VJIASOPSetting.HeadPassword;

            string key = VJIASOPSetting.Key;
            string iv = VJIASOPSetting.IV;
            string supplierId = VJIASOPSetting.SupplierId;
            string parameter = string.Empty;
            parameter = Tools.Instance.Encode(parameter, key, iv);
            gpis.MySoapHeaderValue = m_header;
            // The query window runs from midnight three days ago to midnight tomorrow, sent as
            // culture-formatted date strings.
            DateTime if_date = System.DateTime.Now.Date;
            string skuTypeStr = "up";
            if (type==1)
            {
                skuTypeStr = "up";
            }
            if (type == 2)
            {
                skuTypeStr = "down";
            }
            if (type == 3)
            {
                skuTypeStr = "all";
            }
            // This first request for page 1, with a page size of 100, is used only to read
            // allpagenum. The loop below requests page 1 again.
            string s = gpis.GetProductInfo(supplierId, "1", "100", skuTypeStr, if_date.AddDays(-3).ToString(), if_date.AddDays(1).ToString(), "all");
            // If the reply says there is nothing to process ("没有可处理的商品"), no pages are read. For
            // type 1 the final on-sale check still runs, though the clear is skipped.
            if (!s.Contains("没有可处理的商品"))
            {
                XmlNode xn = Tools.Instance.GetXmlRoot(s);

                int allpage = int.Parse(xn.SelectSingleNode("resultdetail").SelectSingleNode("allpagenum").InnerText.ToString());

                if (type == 1)
                {
                    // Clearing before paging means the table afterwards holds only what this run
                    // saved. A page that fails leaves it partly filled.
                    UMOnSaleBLL.Instance.ClearOnSaleInvy(VJIASOPSetting.UNION_MALL_ChannelID.ToString());
                }
                            
                for (int i = 1; i <= allpage; i++)
                {
                    s = gpis.GetProductInfo(supplierId, i.ToString(), "100", skuTypeStr, if_date.AddDays(-3).ToString(), if_date.AddDays(1).ToString(), "all");
                    // Each page must report full success ("全部成功"). Otherwise the method logs the
                    // page number and returns at once, skipping the on-sale check and the end log.
                    if (s.Contains("全部成功"))
                    {
                        xn = Tools.Instance.GetXmlRoot(s);
                        XmlNode productListXn = xn.SelectSingleNode("resultdetail").SelectSingleNode("productlist");
                        if (productListXn.SelectSingleNode("product") != null)
                        {
                            foreach (XmlNode productXn in productListXn.SelectNodes("product"))
                            {

                                // Each field is DES-decrypted with the same key and IV. Spaces are
                                // stripped from the barcode, and a barcode of exactly 12
                                // characters is passed through ChangeBarcodeSkun.
                                string barcode = Tools.Instance.DesDecode(productXn.SelectSingleNode("barcode").InnerText.ToString(), key, iv).Replace(" ", "");
                                if (barcode.Length == 12)
                                {
                                    barcode = Tools.Instance.ChangeBarcodeSkun(barcode);
                                }
                                string sku = Tools.Instance.DesDecode(productXn.SelectSingleNode("sku").InnerText.ToString(), key, iv);
                                // The onsale and fororder fields must decrypt to a boolean and an
                                // integer, or Parse throws and ends the whole download.
                                bool onOffSale = bool.Parse(Tools.Instance.DesDecode(productXn.SelectSingleNode("onsale").InnerText.ToString(), key, iv));
                                int availableQty = int.Parse(Tools.Instance.DesDecode(productXn.SelectSingleNode("fororder").InnerText.ToString(), key, iv));
                                string productCode = Tools.Instance.DesDecode(productXn.SelectSingleNode("productcode").InnerText.ToString(), key, iv);
                                // An on-sale product is saved with "0" and an off-sale one with
                                // "1".
                                if (type != 1)
                                UMProductBLL.Instance.GetSku(VJIASOPSetting.UNION_MALL_ID, barcode, sku, onOffSale?"0":"1", productCode);
                                else
                                {
                                    // Type 1 also records the available quantity for each barcode
                                    // before saving the SKU.
                                    UMOnSaleBLL.Instance.SaveOnSaleInvy(VJIASOPSetting.UNION_MALL_ChannelID.ToString(), barcode, availableQty, "");
                                    UMProductBLL.Instance.GetSku(VJIASOPSetting.UNION_MALL_ID, barcode, sku, onOffSale ? "0" : "1", productCode);
                                }
                            }
                        }
                    }
                    else
                    {
                        Log("下载商品编码第" + i + "页获取失败:" + s, "F");
                        return;
                    }
                }
            }

            if (type == 1)
            {
                // Runs after all pages succeed, or when the first reply reports no products.
                UMOnSaleBLL.Instance.CheckOnSaleInvy(VJIASOPSetting.UNION_MALL_ChannelID.ToString());
            }
            Log("下载商品编码结束:" + type.ToString());
        }
    }
}
