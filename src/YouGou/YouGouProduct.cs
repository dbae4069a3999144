/*
 * Pushes local stock levels to the YouGou inventory API and pulls the mall's SKU list into the
 * local product store. Stock updates start from UpdateOnhand, which picks a whole style or a
 * single SKU by id length. Both paths read local inventory through UMProductBLL.GetStyleWSInvy and
 * send each SKU through UpdateSkuInventory, which records every attempt with SaveInvyLog. Both
 * DownloadSku overloads run GetSkus, and all other ISyncProduct members throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tiger.Common;
using UnionMallBll;
using Osp.Sdk;
using System.Collections;
using Newtonsoft.Json.Linq;

namespace UnionMallSync.YouGou
{
    public class YouGouProduct : Handler, ISyncProduct
    {
        #region ISyncProduct 成员

        public void DownloadSku(string type)
        {
            GetSkus();
        }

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
        /// An 11-character id is taken as a style and updates all of its SKUs. Any other length is
        /// taken as a SKU whose first 11 characters give the style.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            if (styleID.Length == 11)
            {
                UploadStyleInventory(styleID);
            }
            else
            {
                UploadSkuInventory(styleID);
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

        public void DownloadSku()
        {

            GetSkus();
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

        public System.Collections.IDictionary GetStylItem(string styleID)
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



        /// <summary>
        /// 用于更新SKU库存
        /// </summary>
        public string UploadSkuInventory(string skuID)
        {
            string rtnStr = String.Empty;
            string StyleID = SystemFunction.Left(skuID, 11);
            // Loads the whole style's inventory, then scans for the exact SKU; if none matches,
            // nothing is sent. The returned string is always empty.
            List<UnionMallBll.UmSkun> _myskun = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(StyleID, YouGouSetting.UNION_MALL_ID, 3);
            if (_myskun.Count > 0)
            {
                foreach (UnionMallBll.UmSkun _skun in _myskun)
                {
                    if (_skun.SkunID == skuID)
                    {
                        UpdateSkuInventory(skuID, "0", int.Parse(_skun.Onhand.ToString()), _skun.TimeStamp);
                        break;
                    }
                }
            }
            return rtnStr;
        }

        /// <summary>
        /// 用于更新款式库存
        /// </summary>
        public string UploadStyleInventory(string styleID)
        {
            string rtnStr = String.Empty;
            // Every SKU of the style is sent in its own request, one after another. An error reply
            // for one is logged and recorded but does not stop the rest.
            List<UnionMallBll.UmSkun> _myskun = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID, YouGouSetting.UNION_MALL_ID, 3);
            if (_myskun.Count > 0)
            {
                foreach (UnionMallBll.UmSkun _skun in _myskun)
                {
                    UpdateSkuInventory(_skun.SkunID, "0", int.Parse(_skun.Onhand.ToString()), _skun.TimeStamp) ;

                }
            }
            return rtnStr; 
        }


        /// <summary>
        /// 款式，SKU库存更新 
        /// </summary>
        /// <param name="skuID"></param>
        /// <param name="quantity"></param>
        public string UpdateSkuInventory(string skuID, string type, int quantity, Guid TimeStamp)
        {
            // Sends one SKU's quantity under third_party_code with the given update_type. An error
            // reply containing the mall's no-matching-goods message is only logged; other errors
            // are also mailed with the user and machine name. Every outcome goes to SaveInvyLog
            // with the channel id, the inventory row's TimeStamp and flag Y or F.
            string rtnStr = string.Empty;

            List<FormField> formFields = new List<FormField>();
            formFields.Add(new FormField("third_party_code", skuID));
            formFields.Add(new FormField("update_type", type));
            formFields.Add(new FormField("quantity", quantity.ToString()));
            err myErr = YouGouAPI.Instance.Upload(formFields, "yougou.inventory.update");

            if (myErr.IsError)
            {
                if (!myErr.ReturnStr.Contains("您发布的商品无对应货品"))
                {
                    StringBuilder strContent = new StringBuilder();
                    strContent.AppendLine("<span>" + YouGouSetting.UNION_MALL_ID + "库存更新失败:" + skuID);
                    strContent.AppendLine("</br>");
                    strContent.AppendLine(myErr.ReturnStr);
                    strContent.AppendLine("</br>");
                    strContent.AppendLine("</span>");

                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(YouGouSetting.UNION_MALL_ID, "C"), YouGouSetting.UNION_MALL_ID + "库存更新失败", strContent.ToString() + "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName);

                    Log("更新出错：" + myErr.ReturnStr, "F");
                }
                else
                {
                    Log("更新的SKU没有对应记录。错误信息：" + myErr.ReturnStr);
                }
                UMProductBLL.Instance.SaveInvyLog(YouGouSetting.UNION_MALL_ChannelID, skuID, TimeStamp, quantity, "F", "错误信息:" + myErr.ReturnStr);
            }
            else
            {
                Log("更新库存成功：" + skuID + "|" + quantity.ToString() + ";");
                UMProductBLL.Instance.SaveInvyLog(YouGouSetting.UNION_MALL_ChannelID, skuID, TimeStamp, quantity, "Y", "");
            }
            return rtnStr;
        }

        /// <summary>
        /// Walks every page of 50 from yougou.inventory.query with commodity_status "-1" and hands
        /// each item's third-party code, style and spec to GetSku. Page requests are not retried,
        /// and a failed page is logged and skipped.
        /// </summary>
        private void GetSkus()
        {
            List<FormField> formFields = new List<FormField>();

            int page_index = 1;
            int page_size = 50;
            formFields.Add(new FormField("page_index", page_index.ToString()));
            formFields.Add(new FormField("page_size", page_size.ToString()));
            formFields.Add(new FormField("commodity_status", "-1"));

            // This first request only supplies total_count; page 1 is requested again inside the
            // loop.
            err err = YouGouAPI.Instance.Upload(formFields,"yougou.inventory.query");

            if (err.IsError == false)
            {
                JObject j = JObject.Parse(err.ReturnStr);

                int pagecnt = int.Parse(Tools.Instance.Analysis(j["total_count"].ToString()));

                // Integer math gives total_count / 50 + 1 pages. 120 items mean pages 1 to 3, and
                // exactly 100 also mean 3, with an empty last page.
                for (int pagei = 1; pagei <= pagecnt / page_size + 1; pagei++)
                {


                    formFields.Clear();
                    formFields.Add(new FormField("page_index", pagei + ""));
                    formFields.Add(new FormField("page_size", page_size + ""));
                    formFields.Add(new FormField("commodity_status", "-1"));

                    err = YouGouAPI.Instance.Upload(formFields, "yougou.inventory.query");
                    if (err.IsError)
                    {
                        Log("下载SKU出错：第" + pagei + "页 " + err.ReturnStr, "F");
                        continue;
                    }


                    j = JObject.Parse(err.ReturnStr);
                    JArray items = (JArray)j["items"];

                    for (int iCount = 0; iCount < items.Count; iCount++)
                    {
                        string skunID = Tools.Instance.Analysis(items[iCount]["third_party_code"].ToString());
                        string StyleID = Tools.Instance.Analysis(items[iCount]["commodity_no"].ToString());
                        string skunspec = Tools.Instance.Analysis(items[iCount]["product_no"].ToString());
                        // The mall's third_party_code is passed as the local SKU id, together with
                        // commodity_no as style and product_no as spec.
                        UnionMallBll.UMProductBLL.Instance.GetSku(YouGouSetting.UNION_MALL_ID, skunID, skunspec, "0",StyleID.ToString());

                    }
                }

            }
            
        }

        #endregion
    }
}
