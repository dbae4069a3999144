/*
 * Pushes SKU stock levels to a remote storage-sync SOAP service; the other members in the
 * ISyncProduct region either return at once or throw NotImplementedException.
 * UpdateOnhand(styleID) picks a whole-style or single-SKU update by the code's length. Both paths
 * read stock through UMProductBLL and build a pipe-separated code,quantity string plus matching
 * uItem records, then pass them to UpdateInvy. UpdateInvy encodes the string, calls the service
 * through the lazily created SSS client, records each item's outcome with SaveInvyLog, and mails a
 * report on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallSync.VJIA;
using Tiger.Common;
using UnionMallBll;
using UnionMallSync.VjiaUploadInvy3;
namespace UnionMallSync.VANCL
{
    public class VANCLSOPProduct : Handler, ISyncProduct
    {
        #region ISyncProduct Members

        public void FreeShipping()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// 原始sku信息
        /// </summary>
        /// <param name="type"></param>
        public void DownloadSku(string type)
        {

            // Does nothing and returns, unlike the parameterless DownloadSku, which throws.
            return;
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
            throw new NotImplementedException();
        }

        public void UpdateOnhand(string styleID)
        {
            // An 11-character code is treated as a style and updates all its SKUs; any other
            // length is treated as a single SKU code. A null styleID throws NullReferenceException
            // here.
            if (styleID.Length == 11)
            {
                UpdateStyleInvy(styleID);
            }
            else
            {
                UpdateSkuInvy(styleID);
            }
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

        public void UploadProduct(string styleID)
        {
            throw new NotImplementedException();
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

        public string GetHtml(string styleID)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region 库存
        StorageSyncService _storagesyncservice = null;
        MySoapHeader _myheader = null;
        /// <summary>
        /// Created on first use with the header credentials from VANCLSOPSetting attached. The same
        /// client and header then serve every later call on this instance.
        /// </summary>
        private StorageSyncService SSS
        {
            get
            {
                if (_storagesyncservice == null)
                {
                    _storagesyncservice = new StorageSyncService();
                    _myheader = new MySoapHeader();
                    _myheader.Uname = VANCLSOPSetting.HeadUname;
                    _myheader.Password = VANCLSOPSetting.HeadPassword;
                    _storagesyncservice.MySoapHeaderValue = _myheader;
                }
                return _storagesyncservice;
            }
        }

        /// <summary>
        /// 更新款库存
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateStyleInvy(string styleID)
        {
            // Reads stock for all SKUs of the style, filtered by InvyFilter, and sends it in
            // batches to UpdateInvy.
            List<UmSkun> styleWSInvy = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID, VANCLSOPSetting.UNION_MALL_ID, VANCLSOPSetting.InvyFilter);
            string parameter = string.Empty;
            List<uItem> items = new List<uItem>();
            for (int i = 0; i < styleWSInvy.Count; i++)
            {
                
                // The code sent to the service is derived from the internal SkunID, while the
                // uItem keeps the full SkunID so the log records the internal code.
                string SkunId = SystemFunction.Left(styleWSInvy[i].SkunID, 8) + SystemFunction.Right(styleWSInvy[i].SkunID, 4);
                string Onhand = styleWSInvy[i].Onhand.ToString();
                Guid TimeStamp =  styleWSInvy[i].TimeStamp;
                // Before adding item i, the open batch is sent whenever i is a nonzero multiple of
                // 19, so batches hold 19 entries. With 40 SKUs the calls cover items 0–18, 19–37,
                // then 38–39 at the final send. The item that triggers a send starts the next
                // string without a separator.
                if (i % 19 == 0 && i != 0)
                {
                    UpdateInvy(parameter, items);
                    items = new List<uItem>();
                    parameter = SkunId + "," + Onhand;
                    items.Add(new uItem(styleWSInvy[i].SkunID.ToString(), int.Parse(Onhand), TimeStamp));
                }
                else
                {
                    // Entries are joined with | and each is code,onhand; only the very first entry
                    // has no separator in front.
                    if (i != 0)
                    {
                        parameter = parameter + "|" + SkunId + "," + Onhand;
                    }
                    else
                    {
                        parameter = parameter + SkunId + "," + Onhand;
                    }
                    items.Add(new uItem(styleWSInvy[i].SkunID.ToString(), int.Parse(Onhand), TimeStamp));
                }
                // The last item always triggers a send of the open batch. An empty stock list
                // makes no call at all.
                if (i == styleWSInvy.Count - 1)
                {
                    UpdateInvy(parameter, items);
                }
            }
        }

        /// <summary>
        /// 更新SKU库存
        /// </summary>
        /// <param name="sku"></param>
        public void UpdateSkuInvy(string sku)
        {
            string parameter = string.Empty;

            // The first 11 characters of the SKU select the style whose stock list is fetched. The
            // loop then picks the entry whose SkunID equals the full SKU, and if none matches
            // nothing is sent.
            List<UmSkun> skuWsInvy = UnionMallBll.UMProductBLL.Instance.GetSkuWSInvy(SystemFunction.Left(sku, 11), VANCLSOPSetting.UNION_MALL_ID, VANCLSOPSetting.InvyFilter);
            string supplierSkunID = string.Empty;
            int Onhand = 0;
            Guid TimeStamp;
            List<uItem> items = new List<uItem>();
            foreach (UmSkun umSkun in skuWsInvy)
            {
                if (umSkun.SkunID == sku)
                {
                    Onhand = int.Parse(umSkun.Onhand.ToString());
                    TimeStamp = umSkun.TimeStamp;
                    supplierSkunID = SystemFunction.Left(sku, 8) + SystemFunction.Right(sku, 4);
                    parameter = supplierSkunID + "," + Onhand;
                    items.Add(new uItem(sku, int.Parse(Onhand.ToString()), TimeStamp));
                    // Sends a one-entry batch and stops, so a repeated SkunID in the list is sent
                    // only once.
                    UpdateInvy(parameter, items);
                    break;
                }
            }
        }

        /// <summary>
        /// 更新库存
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="items"></param>
        public void UpdateInvy(string parameter, List<uItem> items)
        {
            // Sends one batch and records its outcome per item. Success means the reply contains a
            // resultcode of 0, and then every item is logged with status Y. Any other reply, and
            // any exception, logs every item with status F and the reply or exception text. Items
            // must list the same SKUs as parameter, because the call uses parameter and the
            // logging uses items.
            string strSkus = string.Empty;
            try
            {
                string supplierId = parameter;
                // The plain string is encoded with the Key and IV settings. The result, held in
                // supplierId, goes out as the xmldata argument, while the SupplierId setting is
                // the first argument.
                supplierId = Tools.Instance.Encode(supplierId, VANCLSOPSetting.Key, VANCLSOPSetting.IV);
                string result = SSS.StorageSync(VANCLSOPSetting.SupplierId, supplierId);
                if (!result.Contains(@"<resultcode>0</resultcode>"))
                {

                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.AppendLine("<span>" + VANCLSOPSetting.UNION_MALL_ID + "同步库存错误信息:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("错误信息:" + result);
                    sb.AppendLine("</br>");
                    sb.AppendLine("参数:" + parameter);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + System.Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    // A reply mentioning partial failure (部分失败) skips the mail but still marks
                    // every item in the batch as failed.
                    if (!result.Contains("部分失败"))
                    {
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(VANCLSOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VANCLSOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VANCLSOPSetting.UNION_MALL_ID, "C"), VANCLSOPSetting.UNION_MALL_ID + "同步库存错误信息", sb.ToString());
                    }
                    strSkus = string.Empty;
                    foreach (uItem item in items)
                    {
                        UMProductBLL.Instance.SaveInvyLog(VANCLSOPSetting.UNION_MALL_ChannelID, item.SkunID, item.TimeStamp, item.Onhand, "F", "错误信息:" + result + ",参数:" + parameter);
                        strSkus += item.SkunID + "|" + item.Onhand.ToString() + "|" + item.TimeStamp.ToString() + ";";
                    }
                    Log("库存更新失败" + result + strSkus, "F");
                }
                else
                {
                    strSkus = string.Empty;
                    foreach (uItem item in items)
                    {
                        UMProductBLL.Instance.SaveInvyLog(VANCLSOPSetting.UNION_MALL_ChannelID, item.SkunID, item.TimeStamp, item.Onhand, "Y", "");
                        strSkus += item.SkunID + "|" + item.Onhand.ToString() + "|" + item.TimeStamp.ToString() + ";";
                    }
                    Log(strSkus);
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from encoding or from the SOAP call, always sends the
                // mail, unlike the reply branch, which can skip it.
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine("<span>" + VANCLSOPSetting.UNION_MALL_ID + "同步库存错误信息:");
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
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(VANCLSOPSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(VANCLSOPSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(VANCLSOPSetting.UNION_MALL_ID, "C"), VANCLSOPSetting.UNION_MALL_ID + "同步库存错误信息", sb.ToString());
                strSkus = string.Empty;
                foreach (uItem item in items)
                {
                    UMProductBLL.Instance.SaveInvyLog(VANCLSOPSetting.UNION_MALL_ChannelID, item.SkunID, item.TimeStamp, item.Onhand, "F", "错误信息:" + ex.Message + ",参数:" + parameter);
                    strSkus += item.SkunID + "|" + item.Onhand.ToString() + "|" + item.TimeStamp.ToString() + ";";
                }
                Log("库存更新失败" + strSkus, "F");
            }
        }
        #endregion
    }
}
