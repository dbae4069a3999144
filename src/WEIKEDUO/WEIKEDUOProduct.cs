/*
 * Pushes styles from the local product layer to a remote shop's item API and reads the shop's
 * listings back. Entry points from UnionMallSync.ISyncProduct take a style code and build a single
 * PPITEM through GetPPitemS_all or GetPPitemS_all_onhand, using category, prices, SKU inventory
 * and photo-share images. They then find the item's remote id (the stored mapping from LoadSkuIID,
 * else a remote search by local code) and send stock and prices, attributes, title and
 * description, shipping, images and listing state through the form builders in the API function
 * region. Most remote calls go through WEIKEDUOApi.Instance.InvokeOpenApi and succeed only when
 * the reply's JSON errorCode is "0"; failures go to Log, HTML email and paipaierrlog, and per-SKU
 * outcomes go to SaveInvyLog. Remote ids and listing states are written back with GetSku ("0"
 * listed, "1" delisted, "X" deleted), and no instance fields are kept, while style codes are cut
 * to their first 11 characters throughout, so shorter codes throw.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using Top.Api.Request;
using Top.Api.Response;
using System.Diagnostics;
using System.Configuration;
using Newtonsoft.Json.Linq;
using Top.Api.Util;

namespace UnionMallSync.WEIKEDUO
{

    /// <summary>
    /// Implements the sync contract for this mall. Members with empty bodies do nothing here, and
    /// GetStylItem returns null while GetHtml and GetImgUrl throw NotSupportedException. The
    /// remaining style-code overloads delegate to the Style* methods, which drive the private
    /// weigou* and PaiPai* helpers in turn.
    /// </summary>
    public class WEIKEDUOProduct : Handler, UnionMallSync.ISyncProduct
    {
        /// <summary>
        /// The type argument is ignored. Listings are refreshed first for remote item state "2" and
        /// then for "1", so when an item shows up in both passes, the state from the second pass is
        /// the one left stored.
        /// </summary>
        public void DownloadSku(string type)
        {
            GetSkus("2");
            GetSkus("1");
        }

        public System.Collections.IDictionary GetStylItem(string styleID)
        {
            return null;
        }

        public void UploadProduct()
        {
        }

        public string GetHtml(string styleID)
        {
            throw new NotSupportedException();
        }

        public string GetImgUrl(string filename, string name)
        {
            throw new NotSupportedException();
        }

        public void UpdateImageByProp(string styleID)
        {

        }

        public void UpdateImageByProp()
        {

        }

        public void FreeShipping()
        {

        }

        /// <summary>
        /// Switches an already-listed style to seller-paid shipping; StyleFreeShipping works out
        /// the remote item id from the first 11 characters of the code.
        /// </summary>
        public void FreeShipping(string styleID)
        {
            StyleFreeShipping(styleID, true);
        }

        public void Shipping()
        {

        }

        /// <summary>
        /// Same path as FreeShipping(styleID) but with free set to false, so PaseShip sends the
        /// buyer-paid transport type together with template "10".
        /// </summary>
        public void Shipping(string styleID)
        {
            StyleFreeShipping(styleID, false);
        }

        public void UpdatePrice()
        {

        }

        /// <summary>
        /// Prices travel inside the stockstr payload built by PasetoModifyPrice, so a price refresh
        /// is the same call as a stock refresh and also re-applies listing state from total stock.
        /// </summary>
        public void UpdatePrice(string styleID)
        {
            StyleUpdateOnhand_new_all(styleID);
        }

        public void UpdateOnhand()
        {

        }

        /// <summary>
        /// Updates stock, per-SKU prices and listing state; a style that the shop does not yet
        /// carry is uploaded when it has stock.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            StyleUpdateOnhand_new_all(styleID);
        }

        /// <summary>
        /// Full upload with free shipping; isupload is passed on to GetPPitemS_all unchanged.
        /// </summary>
        public void UploadProduct(string styleID)
        {
            StyleUpload_all(styleID, true, true);
        }

        public void DownloadSku()
        {
        }

        public void UpdateDesc()
        {
        }

        /// <summary>
        /// StyleUpdateDesc runs the stock refresh first and then pushes title and description for
        /// items with a stored id.
        /// </summary>
        public void UpdateDesc(string styleID)
        {

            StyleUpdateDesc(styleID);
        }

        /// <summary>
        /// Only items whose remote id can be found get their main pictures re-sent.
        /// </summary>
        public void UpdateImage(string styleID)
        {
            StyleUpdateImage(styleID);
        }

        /// <summary>
        /// The category is sent as leafClassId inside the properties call, so category and
        /// attribute updates share one path.
        /// </summary>
        public void UpdateCategory(string styleID)
        {
            StyleUpdateProperties(styleID);
        }

        public void UpdateProperties(string styleID)
        {
            StyleUpdateProperties(styleID);
        }



        /// <summary>
        /// Uploads or refreshes one style end to end. For each item it sums stock and finds the
        /// remote id. An item the shop already has gets stock, then properties, and only if
        /// properties succeed: title and description, shipping, images and listing state. An item
        /// the shop lacks is created through paipaiAddItem when it has stock. fre picks free or
        /// buyer-paid shipping. The return value is the shipping or create result, or false when no
        /// item could be built.
        /// </summary>
        public bool StyleUpload_all(string styleID, bool fre, bool isupload)
        {

            bool b = true;
            // GetPPitemS_all returns null when the style has no default category for this mall;
            // otherwise it returns a list holding exactly one item, so the loop body runs once.
            List<PPITEM> itemList = this.GetPPitemS_all(styleID, isupload);
            if (itemList != null)
            {
                if (itemList.Count > 0)
                {
                    foreach (PPITEM item in itemList)
                    {
                        // Total stock over all SKUs decides later whether the item is put on sale
                        // or taken down, and whether an item the shop does not have is created at
                        // all. For example, SKUs with 0, 3 and 2 units give 5, so the item is
                        // listed.
                        int int_tatonhand = 0;
                        for (int i = 0; i < item.stockList.Count; i++)
                        {
                            int_tatonhand = int_tatonhand + item.stockList[i].Stock;
                        }
                        // The stored mapping is keyed by the local code with the "GIO-" prefix
                        // removed; an empty result means no id has been saved for this mall.
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(WEIKEDUOSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                        {
                            // With nothing stored, the shop is searched by the local code that
                            // PasetoAdd sent as defStockId at creation. A hit is saved with state
                            // "1", so the next run finds it through LoadSkuIID without searching
                            // again.
                            string searchcode = this.GetSearchItemID(item.localCode);
                            if (!string.IsNullOrEmpty(searchcode))
                            {
                                item.productCode = searchcode;
                                UnionMallBll.UMProductBLL.Instance.GetSku(WEIKEDUOSetting.UNION_MALL_ID, item.localCode, searchcode, "1");
                                this.Log("搜索在售是否包含该款号:" + searchcode);
                            }
                        }
                        if (!string.IsNullOrEmpty(item.productCode))
                        {

                            // Stock and prices go first, and a failure here does not stop the
                            // later steps; weigouModifyStock falls back to per-SKU updates by
                            // itself.
                            this.weigouModifyStock(item);
                            // Attributes gate all later steps: when the properties call fails,
                            // title, description, shipping, images and listing state stay as they
                            // are, and b keeps its previous value.
                            if (weigouModifyProperties(item))
                            {
                                weigouModifyDesc(item);
                                // b comes from the shipping call, so failures in the description
                                // or image updates do not change the returned value.
                                if (fre)
                                {
                                    b = this.weigouFreeShipping(item);
                                }
                                else
                                {
                                    b = this.weigouShipping(item);
                                }
                                // Main pictures are sent before the listing change, so a newly
                                // listed item already carries the current picture set.
                                this.weigouSetImage(item);
                                // Listing follows total stock: any stock lists the item and zero
                                // takes it down. On success weigouModifyProductStatus also stores
                                // state "0" or "1" through GetSku.
                                if (int_tatonhand > 0)
                                    this.weigouModifyProductStatus(item.productCode, "IS_FOR_SALE", item.localCode.Replace("GIO-", ""));
                                else
                                    this.weigouModifyProductStatus(item.productCode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));

                            }
                        }
                        else
                        {
                            //add item
                            if (int_tatonhand > 0)
                            {
                                // When the shop has no item and total stock is zero, nothing is
                                // sent and b stays true.
                                b = this.paipaiAddItem(item);
                            }

                        }
                    }

                }
                else
                    b = false;
            }
            else
            {
                // Reached only when the item list is null, which the builder returns for a style
                // without a default category. The failure is emailed and written to the error log
                // with the style code as the detail.
                b = false;
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 运行全色全码上款方法 更新时出错:");
                builder.AppendLine("</br>");
                builder.AppendLine("出错信息: " + "获取商品上款列表出错");
                builder.AppendLine("</br>");
                builder.AppendLine("出错码:");
                builder.AppendLine("</br>");
                builder.AppendLine("详细参数: " + styleID);
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: ");
                builder.AppendLine("</br>");
                builder.AppendLine("商品SKU: ");
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                "微客多API出错", builder.ToString());
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(styleID, "", "获取商品上款列表出错");
            }

            return b;

        }



        /// <summary>
        /// Re-sends the main picture list for a style. GetPPitemS_all_onhand is used because it
        /// collects images without fetching the title or HTML. Items with no remote id, neither
        /// stored nor found by search, are skipped silently.
        /// </summary>
        public void StyleUpdateImage(string styleID)
        {
            List<PPITEM> list = GetPPitemS_all_onhand(styleID);
            if (list != null)
            {
                if (list.Count > 0)
                {
                    foreach (PPITEM item in list)
                    {
                        // Same two-step id lookup as the upload path: stored mapping first, then a
                        // shop search whose hit is saved with state "1".
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(WEIKEDUOSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                        {
                            string searchcode = this.GetSearchItemID(item.localCode);
                            if (!string.IsNullOrEmpty(searchcode))
                            {
                                item.productCode = searchcode;
                                UnionMallBll.UMProductBLL.Instance.GetSku(WEIKEDUOSetting.UNION_MALL_ID, item.localCode, searchcode, "1");
                                this.Log("搜索在售是否包含该款号:" + searchcode);
                            }
                        }
                        if (!string.IsNullOrEmpty(item.productCode))
                        {
                            weigouSetImage(item);
                        }
                    }

                }
            }

        }


        /// <summary>
        /// Refreshes stock, per-SKU prices and listing state for a style, or uploads the style when
        /// the shop has no item yet and there is stock. Nothing happens when the builder returns
        /// null or an empty list.
        /// </summary>
        public void StyleUpdateOnhand_new_all(string styleID)
        {
            List<PPITEM> list = GetPPitemS_all_onhand(styleID);
            if (list != null)
            {
                if (list.Count > 0)
                {
                    foreach (PPITEM item in list)
                    {
                        // These category ids, including the "999" placeholder the builder uses for
                        // an empty category, block the update. An email naming the style is sent,
                        // and return leaves the whole method, not just this item.
                        if (item.metaclass_id == "34503" || item.metaclass_id == "27597" || item.metaclass_id == "34504" || item.metaclass_id == "999")
                        {
                            StringBuilder builder = new StringBuilder();
                            builder.AppendLine("<span>微客多 运行更新库存全色全码方法 更新时出错:");
                            builder.AppendLine("</br>");
                            builder.AppendLine("出错信息: " + "该款式在EO的CATALOG中没有选择正确的“微客多标准”");
                            builder.AppendLine("</br>");
                            builder.AppendLine("出错码:4097");
                            builder.AppendLine("</br>");
                            builder.AppendLine("详细参数: ");
                            builder.AppendLine("</br>");
                            builder.AppendLine("商品名称: " + item.name);
                            builder.AppendLine("</br>");
                            builder.AppendLine("商品SKU: " + item.localCode);
                            builder.AppendLine("</br>");
                            builder.AppendLine("操作人: " + System.Environment.UserName);
                            builder.AppendLine("</br>");
                            builder.AppendLine("操作机号: " + System.Environment.MachineName);
                            builder.AppendLine("</br>");
                            builder.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                            Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                            Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                             "微客多 "+item.localCode +"的款式没有选择正确的CATALOG", builder.ToString());
                            return;
                        }

                        // Id lookup as in StyleUpload_all; a search hit is recorded as delisted
                        // until the listing call below changes it.
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(WEIKEDUOSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                        {
                            string searchcode = this.GetSearchItemID(item.localCode);
                            if (!string.IsNullOrEmpty(searchcode))
                            {
                                item.productCode = searchcode;
                                UnionMallBll.UMProductBLL.Instance.GetSku(WEIKEDUOSetting.UNION_MALL_ID, item.localCode, searchcode, "1");
                                this.Log("搜索在售是否包含该款号:" + searchcode);
                            }
                        }
                        // The shop has no item, so it is created through StyleUpload_all with free
                        // shipping only when stock is positive; zero stock skips the item. The
                        // 11-character cut matches the local code the builder already set.
                        if (string.IsNullOrEmpty(item.productCode))
                        {
                            int onhand = 0;
                            for (int i = 0; i < item.stockList.Count; i++)
                            {
                                onhand += item.stockList[i].Stock;
                            }
                            if (onhand > 0)
                                StyleUpload_all(item.localCode.Trim().Substring(0, 11), true, true);
                            else
                                continue;
                        }
                        else
                        {
                            // The item exists, so stock and prices are always sent first. Total
                            // stock then picks listing (above zero) or delisting (zero); for
                            // example, 0 + 0 units takes the item down.
                            int onhand = 0;
                            for (int i = 0; i < item.stockList.Count; i++)
                            {
                                onhand += item.stockList[i].Stock;
                            }
                            if (onhand > 0)
                            {
                                weigouModifyStock(item);
                                this.weigouModifyProductStatus(item.productCode, "IS_FOR_SALE", item.localCode.Replace("GIO-", ""));
                            }

                            else
                            {
                                weigouModifyStock(item);
                                this.weigouModifyProductStatus(item.productCode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));
                            }
                        }
                    }
                    return;
                }
            }
        }


        /// <summary>
        /// Sets the shipping mode on a style by its first 11 characters, without building an item.
        /// The remote id comes from the stored mapping or from a search. When both are empty,
        /// PaiPaiShipping is still called with an empty id, and a shop reply saying the item cannot
        /// be found counts as success there.
        /// </summary>
        public void StyleFreeShipping(string styleid, bool free = false)
        {
            styleid = styleid.Substring(0, 11);
            string productcode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(WEIKEDUOSetting.UNION_MALL_ID, styleid);

            if (string.IsNullOrEmpty(productcode))
            {
                string searchcode = this.GetSearchItemID(styleid);
                if (!string.IsNullOrEmpty(searchcode))
                {
                    productcode = searchcode;
                    UnionMallBll.UMProductBLL.Instance.GetSku(WEIKEDUOSetting.UNION_MALL_ID, styleid, searchcode, "1");
                    this.Log("搜索在售是否包含该款号:" + searchcode);
                }
            }

            // The bool result of PaiPaiShipping is not passed on, because this method returns
            // void.
            this.PaiPaiShipping(productcode, free);
        }

        /// <summary>
        /// Looks up a shop item whose default stock id equals the given code. It returns the first
        /// item id after Tools.Instance.Analysis, or an empty string when errorCode is not "0" or
        /// the reply holds no items. It serves as the fallback whenever the stored mapping is
        /// empty, and paipaiAddItem uses it to detect an item that already exists.
        /// </summary>
        public string GetSearchItemID(string styleID)
        {
            string s_return = string.Empty;
            List<FormField> formFields = new List<FormField>();
            // Both seller fields carry the main account id from WEIKEDUOSetting.QQid.
            formFields.Add(new StringField("uin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("defStockId", styleID));
            formFields.Add(new StringField("startIndex", "0"));
            // One page of up to 50 results is requested; only the first entry is read.
            formFields.Add(new StringField("pageSize", "50"));
            string result = string.Empty;
            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgQueryItemList.xhtml", formFields);

            // JObject.Parse throws on a non-JSON reply, and a reply without errorCode throws when
            // ToString is called on the null token; nothing in this method catches either.
            JObject jo = JObject.Parse(result.ToString());
            JArray ja = (JArray)jo["o2oItemInfos"];
            if (((object)jo["errorCode"]).ToString().Trim() == "0")
            {
                // The loop breaks after the first element, so it acts as "take the first item, if
                // any".
                for (int i = 0; i < ja.Count; i++)
                {
                    s_return = Tools.Instance.Analysis(((object)ja[i]["itemId"]).ToString());
                    break;
                }
            }

            return s_return;

        }

        private void PaiPaiModifyStockbysku(PPITEM Item)
        {
            string result = string.Empty;
            for (int i = 0; i < Item.stockList.Count; i++)
            {
                List<FormField> formFields = PasetoModifyStock(Item.stockList[i], Item.productCode);
                result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.paipai.com/item/modifyItemStock.xhtml", formFields);
                JObject jo = JObject.Parse(result.ToString());
                if (((object)jo["errorCode"]).ToString().Trim() == "0")
                {
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(WEIKEDUOSetting.UNION_MALL_CHANNELID, Item.stockList[i].Sku, Item.stockList[i].TimeStamp, Item.stockList[i].Stock, "Y", "");
                    this.Log("库存更新成功：" + Item.stockList[i].Sku + "  " + Item.stockList[i].Stock);
                }
                else
                {
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(WEIKEDUOSetting.UNION_MALL_CHANNELID, Item.stockList[i].Sku, Item.stockList[i].TimeStamp, Item.stockList[i].Stock, "F", "出错信息:" + Tools.Instance.Analysis(((object)jo["errorMessage"]).ToString().Trim()));
                    this.Log("库存更新成功：" + Item.stockList[i].Sku + "  " + Item.stockList[i].Stock + "  " + Tools.Instance.Analysis(((object)jo["errorMessage"]).ToString().Trim()));
                }
            }
        }

        /// <summary>
        /// Per-SKU fallback for when the whole-item stock update fails. It reads the stock ids the
        /// shop currently holds for the item and sends one update per id: the local count when the
        /// SKU exists locally, otherwise 0. For example, remote ids A, B and C with local SKUs A=4
        /// and C=1 send A=4, B=0 and C=1, so stock the local layer no longer lists is set to zero
        /// on the shop.
        /// </summary>
        public void weigoumodifyStockbySKU(PPITEM item)
        {
            List<string> list = GetOnsaleStocklist(item.productCode);

            foreach (string sku in list)
            {
                StockItem product = null;
                // A linear search by SKU code finds the local entry; the first entry with the same
                // code wins.
                for (int i = 0; i < item.stockList.Count; i++)
                {
                    if (sku == item.stockList[i].Sku)
                    {
                        product = item.stockList[i];
                        break;
                    }
                }

                if (product == null)
                {
                    // A placeholder with zero stock, so a stock id that only the shop has is set
                    // to 0; its empty descriptive fields are never sent.
                    product = new StockItem(sku, "", "", 0, 0);
                }

                // Logs the code and count before each call, so the log shows which SKU a later
                // failure belongs to.
                this.Log("单独SKU库存更新：" + product.Sku + "|" + product.Stock.ToString());
                List<FormField> formFields = new List<FormField>();
                formFields.Add(new StringField("charset", WEIKEDUOSetting.Charset));//编码
                formFields.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));//卖家id
                formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
                formFields.Add(new StringField("itemId", item.productCode));//
                formFields.Add(new StringField("skuId", product.Sku));//
                formFields.Add(new StringField("num", product.Stock.ToString()));//																				
                string result = "";
                result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgUpdateItemStock.xhtml", formFields);
                JObject jo = JObject.Parse(result);
                // Each SKU gets its own inventory log row; a failure stores the raw reply text as
                // the message.
                if (((object)jo["errorCode"]).ToString().Trim() != "0")
                {
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(WEIKEDUOSetting.UNION_MALL_CHANNELID, product.Sku, product.TimeStamp, product.Stock, "F", result);
                }
                else
                {
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(WEIKEDUOSetting.UNION_MALL_CHANNELID, product.Sku, product.TimeStamp, product.Stock, "Y", "");
                }
            }
        }

        /// <summary>
        /// Returns the distinct stock ids the shop holds for an item, in reply order, or an empty
        /// list when errorCode is not "0". The stock data in newData is itself a JSON document
        /// embedded as a quoted string, so it is unwrapped before it is parsed.
        /// </summary>
        public List<string> GetOnsaleStocklist(string productcode)
        {
            List<string> list = new List<string>();
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", WEIKEDUOSetting.Charset));//编码
            formFields.Add(new StringField("uin", WEIKEDUOSetting.QQid.ToString()));//卖家id
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("itemId", productcode));//
            string result = string.Empty;
            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgGetItemMultiStock.xhtml", formFields);
            // Line breaks are removed from the reply before parsing.
            result = result.Replace("\r\n", "");

            JObject jo = JObject.Parse(result);
            if (((object)jo["errorCode"]).ToString().Trim() == "0")
            {
                // After AnalysisPaipai, the text is cut to what lies between the first and last
                // double quote: x"{stockJsonStr:[...]}"y leaves {stockJsonStr:[...]}, whose
                // stockJsonStr property holds the SKU array. Text with no quote makes LastIndexOf
                // return -1, and Substring then throws ArgumentOutOfRangeException.
                string stoskjson = Tools.Instance.AnalysisPaipai(((object)jo["newData"]).ToString());
                stoskjson = stoskjson.Substring(stoskjson.IndexOf("\"") + 1);
                stoskjson = stoskjson.Substring(0, stoskjson.LastIndexOf("\""));

                JObject stockjson = JObject.Parse(stoskjson);
                JArray skulist = JArray.Parse(((object)stockjson["stockJsonStr"]).ToString());
                for (int j = 0; j < skulist.Count; j++)
                {
                    string stockid = ((object)skulist[j]["stockId"]).ToString().Trim();
                    stockid = Tools.Instance.Analysis(stockid);
                    // A stock id that repeats in the reply is kept once.
                    if (!list.Contains(stockid))
                        list.Add(stockid);

                }
            }

            return list;
        }

        /// <summary>
        /// Maps each stock id on the shop item to the shop's SKU id. The ids are read from the item
        /// detail's stockstr, with the same quote unwrapping as GetOnsaleStocklist. The map is
        /// empty when errorCode is not "0". PasetoModifyPrice uses it to tell the shop which
        /// existing SKU each local row updates.
        /// </summary>
        public Dictionary<string, string> GetOnsaleStock(string productcode)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string resultproductcode = string.Empty;

            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", WEIKEDUOSetting.Charset));//编码
            formFields.Add(new StringField("uin", WEIKEDUOSetting.QQid.ToString()));//卖家id
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("itemid", productcode));//
            string result = string.Empty;
            // This endpoint takes the id as lower-case itemid, unlike the itemId used by the other
            // item calls.
            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgQueryItemDetail.xhtml", formFields);
            result = result.Replace("\r\n", "");

            JObject jo = JObject.Parse(result);
            if (((object)jo["errorCode"]).ToString().Trim() == "0")
            {
                // The rest of the reply is read from the detail object.
                jo = (JObject)jo["detail"];
                resultproductcode = ((object)jo["itemid"]).ToString().Trim();
                resultproductcode = Tools.Instance.Analysis(resultproductcode);
                string stoskjson = Tools.Instance.AnalysisPaipai(((object)jo["stockstr"]).ToString());
                stoskjson = stoskjson.Substring(stoskjson.IndexOf("\"") + 1);
                stoskjson = stoskjson.Substring(0, stoskjson.LastIndexOf("\""));

                JObject stockjson = JObject.Parse(stoskjson);
                JArray skulist = JArray.Parse(((object)stockjson["stockJsonStr"]).ToString());
                for (int j = 0; j < skulist.Count; j++)
                {
                    string stockid = ((object)skulist[j]["stockId"]).ToString().Trim();
                    stockid = Tools.Instance.Analysis(stockid);
                    string skuid = Tools.Instance.Analysis(((object)skulist[j]["skuId"]).ToString().Trim());
                    // When a stock id repeats, the first SKU id is kept.
                    if (!dic.ContainsKey(stockid))
                        dic.Add(stockid, skuid);

                }
            }

            return dic;
        }

        /// <summary>
        /// Sends the market price and the full SKU list (price, count, colour and size per stock
        /// id) in one item update. On failure it always falls back to per-SKU stock updates. The
        /// failure is logged, emailed and written as "F" inventory rows only when errorCode is
        /// outside the listed set and the SendEmailStat app setting is "Y". On success every SKU
        /// gets a "Y" inventory row.
        /// </summary>
        private void weigouModifyStock(PPITEM Item)
        {
            // Building the fields already calls the shop once, through GetOnsaleStock, to find
            // existing SKU ids.
            List<FormField> formFields = PasetoModifyPrice(Item);
            string result = string.Empty;
            string stocklist = string.Empty;
            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgUpdateItem.xhtml", formFields);
            // filterStr strips the callback wrapper some replies carry, so what remains parses as
            // JSON.
            result = this.filterStr(result);
            JObject jo = JObject.Parse(result);
            if (((object)jo["errorCode"]).ToString().Trim() != "0")
            {
                this.weigoumodifyStockbySKU(Item);
                // For the listed error codes, or when mail is switched off in config, this method
                // reports nothing, and only the per-SKU fallback writes inventory rows.
                if (((object)jo["errorCode"]).ToString().Trim() != "4097" && ((object)jo["errorCode"]).ToString().Trim() != "681" && ((object)jo["errorCode"]).ToString().Trim() != "8192" && ((object)jo["errorCode"]).ToString().Trim() != "50003" && ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {

                    this.Log(result, "F");
                    string s_error = string.Empty;
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>微客多 运行weigouModifyStock方法 更新价格时出错:");

                    builder.AppendLine("</br>");
                    s_error = ((object)jo["errorMessage"]).ToString().Trim();
                    s_error = Tools.Instance.Analysis(s_error);
                    builder.AppendLine("出错信息:" + s_error);
                    builder.AppendLine("</br>");
                    s_error = ((object)jo["errorCode"]).ToString().Trim();
                    s_error = Tools.Instance.Analysis(s_error);
                    builder.AppendLine("出错码:" + s_error);
                    builder.AppendLine("</br>");
                    builder.AppendLine("详细参数: ");
                    builder.AppendLine("</br>");
                    builder.AppendLine("商品名称: " + Item.name);
                    builder.AppendLine("</br>");
                    builder.AppendLine("商品SKU: " + Item.localCode);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作人: " + System.Environment.UserName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作机号: " + System.Environment.MachineName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("</span>");
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                            Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                            Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                            "微客多 运行PaiPaiModifyStock方法 更新库存价格时出错", builder.ToString());
                    foreach (StockItem item in Item.stockList)
                    {
                        UnionMallBll.UMProductBLL.Instance.SaveInvyLog(WEIKEDUOSetting.UNION_MALL_CHANNELID, item.Sku, item.TimeStamp, item.Stock, "F", "出错信息:" + Tools.Instance.Analysis(((object)jo["errorMessage"]).ToString().Trim()));
                        // Builds a trace of "SKU|stock|timestamp;" entries, one per SKU, for the
                        // log line.
                        stocklist = stocklist + item.Sku + "|" + item.Stock.ToString() + "|" + item.TimeStamp.ToString() + ";";

                    }

                    this.Log("库存更新失败：" + stocklist, "F");


                }
            }
            else
            {
                foreach (StockItem item in Item.stockList)
                {
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(WEIKEDUOSetting.UNION_MALL_CHANNELID, item.Sku, item.TimeStamp, item.Stock, "Y", "");
                    stocklist = stocklist + item.Sku + "|" + item.Stock.ToString() + "|" + item.TimeStamp.ToString() + ";";

                }

                this.Log("库存更新成功：" + stocklist);

            }
        }

        /// <summary>
        /// Sends attributes and the leaf category for an existing item. On a non-zero errorCode it
        /// logs and emails the raw reply and returns false. StyleUpload_all uses this result to
        /// decide whether the remaining updates run.
        /// </summary>
        private bool weigouModifyProperties(PPITEM Item)
        {
            bool flg = true;
            List<FormField> formFields = PasetoModifyProperties(Item);
            string result = string.Empty;
            // The raw reply also goes to the debug output, prefixed with the local code.
            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgUpdateItem.xhtml", formFields);
            Debug.WriteLine(Item.localCode + "   " + result);
            JObject jo = JObject.Parse(result);
            if (((object)jo["errorCode"]).ToString().Trim() != "0")
            {
                this.Log(result, "F");
                flg = false;

                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 运行weigouModifyProperties方法 更新时出错:");
                builder.AppendLine("</br>");
                builder.AppendLine("出错信息: " + result);
                builder.AppendLine("</br>");
                builder.AppendLine("出错码:" + ((object)jo["errorCode"]).ToString().Trim());
                builder.AppendLine("</br>");
                builder.AppendLine("详细参数: ");
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: " + Item.name);
                builder.AppendLine("</br>");
                builder.AppendLine("商品SKU: " + Item.localCode.Trim().Replace("GIO-", ""));
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                                "微客多API出错", builder.ToString());

            }
            return flg;

        }

        /// <summary>
        /// Makes two separate item updates: the title from PasetoModifyTitle first, then the HTML
        /// description. A failed title update is reported but does not stop the description update.
        /// Each failure is logged, emailed and written to paipaierrlog.
        /// </summary>
        private void weigouModifyDesc(PPITEM Item)
        {
            List<FormField> formFields2 = PasetoModifyTitle(Item);

            string result = string.Empty;

            // The title reply is parsed without filterStr, so a wrapped reply would make
            // JObject.Parse throw.
            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgUpdateItem.xhtml", formFields2);
            JObject jo = JObject.Parse(result);
            if (((object)jo["errorCode"]).ToString().Trim() != "0")
            {
                this.Log(result, "F");
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 运行weigouModifyTitle方法 更新时出错:");
                builder.AppendLine("</br>");
                builder.AppendLine("出错信息: " + result);
                builder.AppendLine("</br>");
                builder.AppendLine("出错码:" + ((object)jo["errorCode"]).ToString().Trim());
                builder.AppendLine("</br>");
                builder.AppendLine("详细参数: ");
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: " + Item.name);
                builder.AppendLine("</br>");
                builder.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                "微客多运行API出错", builder.ToString());

                // Line-break tags and double quotes are removed from the shop's message before it
                // goes into the error log.
                string s_error = ((object)jo["errorMessage"]).ToString().Trim();
                s_error = s_error.Replace("<br/>", "");
                s_error = s_error.Replace("\"", "");
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, s_error);
            }


            // The description is rewritten in place on the item before it is sent. Corner brackets
            // and the right single quote are dropped, apostrophes become double quotes, and
            // parentheses become spaces, so "(A)" turns into " A ". paipaiAddItem applies the same
            // rewrite before creating an item.
            Item.detail_desc = Item.detail_desc.Replace("「", "");
            Item.detail_desc = Item.detail_desc.Replace("」", "");
            Item.detail_desc = Item.detail_desc.Replace("’", "");
            Item.detail_desc = Item.detail_desc.Replace("'", "\"");
            Item.detail_desc = Item.detail_desc.Replace("(", " ");
            Item.detail_desc = Item.detail_desc.Replace(")", " ");
            List<FormField> formFields = PasetoModifyDesc(Item);



            string result2 = string.Empty;


            // The description is sent in its own request, after the title request has finished.
            result2 = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgUpdateItem.xhtml", formFields);
            JObject jo2 = JObject.Parse(result2);
            if (((object)jo2["errorCode"]).ToString().Trim() != "0")
            {
                this.Log(result2, "F");
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 运行weigouModifyDesc方法 更新时出错:");
                builder.AppendLine("</br>");
                builder.AppendLine("出错信息: " + result2);
                builder.AppendLine("</br>");
                builder.AppendLine("出错码:" + ((object)jo2["errorCode"]).ToString().Trim());
                builder.AppendLine("</br>");
                builder.AppendLine("详细参数: ");
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: " + Item.name);
                builder.AppendLine("</br>");
                builder.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                "微客多API出错", builder.ToString());

                string s_error = ((object)jo2["errorMessage"]).ToString().Trim();
                s_error = s_error.Replace("<br/>", "");
                s_error = s_error.Replace("\"", "");
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, s_error);
            }

        }

        /// <summary>
        /// Switches the item to seller-paid shipping with the fields from PasetoFreeShip. On a
        /// non-zero errorCode it returns false, then logs, emails and writes an error-log entry.
        /// </summary>
        private bool weigouFreeShipping(PPITEM Item)
        {
            bool flg = true;
            List<FormField> formFields = PasetoFreeShip(Item);
            string result = string.Empty;
            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgUpdateItem.xhtml", formFields);
            JObject jo = JObject.Parse(result);
            if (((object)jo["errorCode"]).ToString().Trim() != "0")
            {
                flg = false;
                this.Log(result, "F");
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 运行weigouFreeShipping改为免运费 更新时出错:");
                builder.AppendLine("</br>");
                builder.AppendLine("出错信息: " + result);
                builder.AppendLine("</br>");
                builder.AppendLine("出错码:");
                builder.AppendLine("</br>");
                builder.AppendLine("详细参数: " + Item.localCode);
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: ");
                builder.AppendLine("</br>");
                builder.AppendLine("商品SKU: " + Item.localCode);
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                "微客多API出错", builder.ToString());
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode, "", "更新为免运费出错");

            }
            return flg;


        }

        /// <summary>
        /// Shipping update by bare item id, used by the style-level StyleFreeShipping. The free
        /// flag selects the PaseShip fields. When a failed reply's text contains the shop's "item
        /// not found" message, the method returns true without reporting.
        /// </summary>
        private bool PaiPaiShipping(string productcode, bool free)
        {
            bool flg = true;
            List<FormField> formFields = PaseShip(productcode, free);
            string result = string.Empty;
            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgUpdateItem.xhtml", formFields);
            JObject jo = JObject.Parse(result);
            if (((object)jo["errorCode"]).ToString().Trim() != "0")
            {
                if (result.Contains("找不到商品"))
                    return flg;

                flg = false;
                this.Log(result, "F");
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 运行改为免运费 更新时出错:");
                builder.AppendLine("</br>");
                builder.AppendLine("出错信息: " + result);
                builder.AppendLine("</br>");
                builder.AppendLine("出错码:");
                builder.AppendLine("</br>");
                builder.AppendLine("详细参数: " + productcode);
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: ");
                builder.AppendLine("</br>");
                builder.AppendLine("商品SKU: " + productcode);
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                "微客多API出错", builder.ToString());
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(productcode, "", "更新运费出错");

            }
            this.Log("更新运费成功");
            return flg;


        }

        /// <summary>
        /// The buyer-paid counterpart of weigouFreeShipping, built from PasetoShip with transport
        /// type "0" and template "10".
        /// </summary>
        private bool weigouShipping(PPITEM Item)
        {

            bool flg = true;
            List<FormField> formFields = PasetoShip(Item);
            string result = string.Empty;
            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgUpdateItem.xhtml", formFields);
            JObject jo = JObject.Parse(result);
            if (((object)jo["errorCode"]).ToString().Trim() != "0")
            {
                flg = false;
                this.Log(result, "F");
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 运行weigouShipping改为有运费 更新时出错:");
                builder.AppendLine("</br>");
                builder.AppendLine("出错信息: " + result);
                builder.AppendLine("</br>");
                builder.AppendLine("出错码:");
                builder.AppendLine("</br>");
                builder.AppendLine("详细参数: " + Item.localCode);
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: ");
                builder.AppendLine("</br>");
                builder.AppendLine("商品SKU: " + Item.localCode);
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                "微客多API出错", builder.ToString());
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode, "", "更新为有运费出错");

            }
            return flg;


        }



        private bool PaiPaiUploadStockImage(PPITEM Item)
        {
            bool flg = true;
            for (int i = 0; i < Item.stockimageList.Count; i++)
            {
                bool result_bol = false;
                for (int k = 0; k < 2; k++)
                {
                    if (result_bol)
                    {
                        break;
                    }
                    List<FormField> formFields = PasetoModifyStocPic(Item, i);
                    IDictionary<string, FileItem> files = new Dictionary<string, FileItem>();
                    files = PasetoModifyStockPic2(Item, i);
                    string result = string.Empty;
                    result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.paipai.com/item/uploadItemStockImage.xhtml", formFields, files);
                    result = this.filterStr(result);
                    JObject jo = JObject.Parse(result);
                    if (((object)jo["errorCode"]).ToString().Trim() != "0")
                    {
                        if (i == 0)
                            flg = false;
                        this.Log(result, "F");
                        if (((object)jo["errorCode"]).ToString().Trim() == "681")
                        {
                            if (k == 0)
                            {
                                this.weigouModifyProperties(Item);
                            }
                            if (((object)jo).ToString().Trim().Contains("商品属性不完整") && k > 0)
                            {
                                Debug.WriteLine(Item.localCode + "\n");
                            }
                        }
                        else
                        {
                            StringBuilder builder = new StringBuilder();
                            builder.AppendLine("<span>微客多 运行PaiPaiUploadStockImage方法 更新时出错:");
                            builder.AppendLine("</br>");
                            builder.AppendLine("出错信息: " + result);
                            builder.AppendLine("</br>");
                            builder.AppendLine("出错码:" + ((object)jo["errorCode"]).ToString().Trim());
                            builder.AppendLine("</br>");
                            builder.AppendLine("详细参数: " + "i=" + i + "次，J=" + k + "次");
                            builder.AppendLine("</br>");
                            builder.AppendLine("商品名称: " + Item.name);
                            builder.AppendLine("</br>");
                            builder.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                            builder.AppendLine("</br>");
                            builder.AppendLine("操作人: " + System.Environment.UserName);
                            builder.AppendLine("</br>");
                            builder.AppendLine("操作机号: " + System.Environment.MachineName);
                            builder.AppendLine("</br>");
                            builder.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                            Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                            Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                            "微客多API出错", builder.ToString());

                        }
                        UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, result);

                    }
                    else
                    {
                        flg = true;
                        result_bol = true;
                    }
                }
            }
            return flg;



        }
        private bool PaiPaiUploadImage(PPITEM Item)
        {
            bool flg = true;
            if (Item.imageList.Count == 0)
            {
                flg = false;
                this.Log(Item.localCode + "没有图片", "F");
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 运行PaiPaiUploadImage方法 更新时出错:");
                builder.AppendLine("</br>");
                builder.AppendLine("出错信息: " + Item.localCode + "没有图片");
                builder.AppendLine("</br>");
                builder.AppendLine("出错码:");
                builder.AppendLine("</br>");
                builder.AppendLine("详细参数: " + Item.localCode + "没有图片");
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: " + Item.name);
                builder.AppendLine("</br>");
                builder.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                "微客多API出错", builder.ToString());
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, Item.localCode + "没有图片");
                return flg;
            }

            for (int i = 0; i < Item.imageList.Count; i++)
            {
                int int_for = 0;
                bool result_bol = false;

                if (i == 0)
                    int_for = 5;
                else
                    int_for = 1;


                for (int j = 0; j < int_for; j++)
                {
                    if (result_bol && i == 0)
                    {
                        break;
                    }
                    List<FormField> formFields = PasetoModifyPic(Item, i);
                    IDictionary<string, FileItem> files = new Dictionary<string, FileItem>();
                    files = PasetoModifyPic2(Item, i);
                    string result = string.Empty;
                    result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.paipai.com/item/modifyItemPic.xhtml", formFields, files);
                    result = this.filterStr(result);
                    JObject jo = JObject.Parse(result);
                    if (((object)jo["errorCode"]).ToString().Trim() != "0")
                    {
                        if (i == 0)
                            flg = false;

                        result_bol = false;
                        this.Log(result, "F");
                        if (int_for == 5 && ((object)jo["errorCode"]).ToString().Trim() == "681")
                        {
                            if (j == 0)
                            {
                                this.weigouModifyProperties(Item);
                            }
                            if (((object)jo).ToString().Trim().Contains("商品属性不完整") && j > 0)
                            {
                                Debug.WriteLine(Item.localCode + "\n");
                            }
                        }
                        else
                        {
                            StringBuilder builder = new StringBuilder();
                            builder.AppendLine("<span>微客多 运行PaiPaiUploadImage方法 更新时出错:");
                            builder.AppendLine("</br>");
                            builder.AppendLine("出错信息: " + result);
                            builder.AppendLine("</br>");
                            builder.AppendLine("出错码:" + ((object)jo["errorCode"]).ToString().Trim());
                            builder.AppendLine("</br>");
                            builder.AppendLine("详细参数: " + "i=" + i + "次，J=" + j + "次");
                            builder.AppendLine("</br>");
                            builder.AppendLine("商品名称: " + Item.name);
                            builder.AppendLine("</br>");
                            builder.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                            builder.AppendLine("</br>");
                            builder.AppendLine("操作人: " + System.Environment.UserName);
                            builder.AppendLine("</br>");
                            builder.AppendLine("操作机号: " + System.Environment.MachineName);
                            builder.AppendLine("</br>");
                            builder.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                            Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                            Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                            "微客多API出错", builder.ToString());

                        }
                        UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, result);

                    }
                    else
                    {
                        result_bol = true;
                        flg = true;
                    }
                }
            }
            return flg;
        }

        /// <summary>
        /// Sends the item's main pictures. With no images, it reports and returns false without
        /// calling the shop. Otherwise PasetoSetPic uploads each local file and passes the returned
        /// values in one update as uploadPicInfo1, uploadPicInfo2 and so on.
        /// </summary>
        private bool weigouSetImage(PPITEM Item)
        {
            bool flg = true;
            if (Item.imageList.Count == 0)
            {
                flg = false;
                this.Log(Item.localCode + "没有图片", "F");
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 运行PaiPaiUploadImage方法 更新时出错:");
                builder.AppendLine("</br>");
                builder.AppendLine("出错信息: " + Item.localCode + "没有图片");
                builder.AppendLine("</br>");
                builder.AppendLine("出错码:");
                builder.AppendLine("</br>");
                builder.AppendLine("详细参数: " + Item.localCode + "没有图片");
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: " + Item.name);
                builder.AppendLine("</br>");
                builder.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                "微客多API出错", builder.ToString());
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, Item.localCode + "没有图片");
                return flg;
            }

            // Building the fields already uploads every picture, so a failed update can leave
            // uploaded files behind with no item pointing at them.
            List<FormField> formFields = PasetoSetPic(Item);
            string result = string.Empty;
            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgUpdateItem.xhtml", formFields);
            result = this.filterStr(result);
            JObject jo = JObject.Parse(result);
            // errorCode "50003" counts like "0" here: it neither fails the call nor triggers a
            // report.
            if (((object)jo["errorCode"]).ToString().Trim() != "0" && ((object)jo["errorCode"]).ToString().Trim() != "50003")
            {
                flg = false;
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 运行weigouSetImage方法 更新时出错:");
                builder.AppendLine("</br>");
                builder.AppendLine("出错信息: " + result);
                builder.AppendLine("</br>");
                builder.AppendLine("出错码:" + ((object)jo["errorCode"]).ToString().Trim());
                builder.AppendLine("</br>");
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: " + Item.name);
                builder.AppendLine("</br>");
                builder.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                "微客多API出错", builder.ToString());
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, result);
            }
            return flg;



        }



        private bool weigouSetColorImage(PPITEM Item)
        {
            bool flg = true;
            if (Item.stockimageList.Count == 0)
            {
                flg = false;
                this.Log(Item.localCode + "没有颜色图片", "F");
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 运行weigouSetColorImage方法 更新时出错:");
                builder.AppendLine("</br>");
                builder.AppendLine("出错信息: " + Item.localCode + "没有图片");
                builder.AppendLine("</br>");
                builder.AppendLine("出错码:");
                builder.AppendLine("</br>");
                builder.AppendLine("详细参数: " + Item.localCode + "没有图片");
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: " + Item.name);
                builder.AppendLine("</br>");
                builder.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                "微客多API出错", builder.ToString());
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, Item.localCode + "没有图片");
                return flg;
            }

            for (int i = 0; i < Item.stockimageList.Count; i++)
            {

                List<FormField> formFields = PasetoSetColorPic(Item, i);
                string result = string.Empty;
                result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgUpdateItem.xhtml", formFields);
                result = this.filterStr(result);
                JObject jo = JObject.Parse(result);
                if (((object)jo["errorCode"]).ToString().Trim() != "0" && ((object)jo["errorCode"]).ToString().Trim() != "50003")
                {
                    flg = false;
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("<span>微客多 运行PaiPaiUploadImage方法 更新时出错:");
                    builder.AppendLine("</br>");
                    builder.AppendLine("出错信息: " + result);
                    builder.AppendLine("</br>");
                    builder.AppendLine("出错码:" + ((object)jo["errorCode"]).ToString().Trim());
                    builder.AppendLine("</br>");
                    builder.AppendLine("</br>");
                    builder.AppendLine("商品名称: " + Item.name);
                    builder.AppendLine("</br>");
                    builder.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作人: " + System.Environment.UserName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("操作机号: " + System.Environment.MachineName);
                    builder.AppendLine("</br>");
                    builder.AppendLine("</span>");
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                    Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                    Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                    "微客多API出错", builder.ToString());
                    UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, result);
                }
            }
            return flg;



        }

        /// <summary>
        /// Lists or delists one item. Status "IS_IN_STORE" calls the delist endpoint, and any other
        /// value calls the list endpoint. On success the mapping is saved under styleid, which
        /// callers pass without the "GIO-" prefix, with state "0" for "IS_FOR_SALE" and "1"
        /// otherwise. Failures are only logged and emailed.
        /// </summary>
        public void weigouModifyProductStatus(string IID, string Status, string styleid)
        {
            List<FormField> formFields = PasetoModifyProductStatus(IID);
            string result = string.Empty;
            if (Status == "IS_IN_STORE")
                result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgDownItem.xhtml", formFields);
            else
                result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgUpItem.xhtml", formFields);
            // The reply may carry a callback wrapper, so it is unwrapped before parsing.
            result = this.filterStr(result);
            JObject jo = JObject.Parse(result);
            if (((object)jo["errorCode"]).ToString().Trim() != "0")
            {
                this.Log(result, "F");
                string s_error = string.Empty;
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 运行weigouModifyProductStatus上下架方法 出错:");
                builder.AppendLine("</br>");
                s_error = ((object)jo["errorMessage"]).ToString().Trim();
                s_error = Tools.Instance.Analysis(s_error);
                builder.AppendLine("出错信息:" + s_error);
                builder.AppendLine("</br>");
                s_error = ((object)jo["errorCode"]).ToString().Trim();
                s_error = Tools.Instance.Analysis(s_error);
                builder.AppendLine("出错码:" + s_error);
                builder.AppendLine("</br>");
                builder.AppendLine("详细参数: ");
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: ");
                builder.AppendLine("</br>");
                builder.AppendLine("商品SKU: " + IID);
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                "微客多上架出错", builder.ToString());

            }
            else
            {
                // The stored state follows the requested Status, not the endpoint's reply.
                if (Status == "IS_FOR_SALE")
                    UnionMallBll.UMProductBLL.Instance.GetSku(WEIKEDUOSetting.UNION_MALL_ID, styleid, IID, "0");
                else
                    UnionMallBll.UMProductBLL.Instance.GetSku(WEIKEDUOSetting.UNION_MALL_ID, styleid, IID, "1");
                this.Log("上下架操作成功:" + styleid + "状态:" + Status);
            }
        }



        /// <summary>
        /// Creates a shop item for a style that has none and returns true when the item exists
        /// afterwards. Zero total stock returns false before any call. If the create call fails but
        /// a search by local code now finds an item, that item is adopted as if it had been
        /// created. On success the id is stored as listed, the member discount is set, the item is
        /// listed, and each SKU's stored stock is reset to 0 with a "Y" inventory row.
        /// </summary>
        private bool paipaiAddItem(PPITEM item)
        {
            bool flg = false;
            int int_tatonhand = 0;
            for (int i = 0; i < item.stockList.Count; i++)
            {
                int_tatonhand += item.stockList[i].Stock;
            }
            // This guard repeats the caller's check, so the method can also be called on its own.
            if (int_tatonhand == 0)
                return flg;
            item.detail_desc = item.detail_desc.Replace("「", "");
            item.detail_desc = item.detail_desc.Replace("」", "");
            item.detail_desc = item.detail_desc.Replace("’", "");
            item.detail_desc = item.detail_desc.Replace("'", "\"");
            item.detail_desc = item.detail_desc.Replace("(", " ");
            item.detail_desc = item.detail_desc.Replace(")", " ");
            List<FormField> formFields = PasetoAdd(item);
            bool b = false;
            bool skufalse = false;
            string result = string.Empty;
            string skustr = "";
            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgAddItem.xhtml", formFields);
            string s_itemcode = string.Empty;
            JObject jo = JObject.Parse(result);
            if (((object)jo["errorCode"]).ToString().Trim() != "0")
            {
                // A failed create is followed by a search, so an item that already carries this
                // local code is reused rather than reported.
                skustr = GetSearchItemID(item.localCode);
                if (!string.IsNullOrEmpty(skustr))
                {
                    skufalse = true;
                }
            }

            // The non-short-circuit | evaluates both operands; either a zero errorCode or an item
            // found by search counts as success.
            if (((object)jo["errorCode"]).ToString().Trim() == "0" | skufalse)
            {
                flg = true;
                string itemcode = "", stylecode = "";
                // An adopted item keeps the raw local code as stylecode, while a fresh one uses
                // the code after Analysis with "GIO-" removed.
                if (skufalse)
                {
                    itemcode = skustr;
                    stylecode = item.localCode;
                }
                else
                {
                    stylecode = item.localCode;
                    // The new item id is read from itemInfo.itemId in the create reply and
                    // normalised with Analysis.
                    itemcode = ((object)jo["itemInfo"]["itemId"]).ToString().Trim();
                    itemcode = Tools.Instance.Analysis(itemcode);
                    stylecode = Tools.Instance.Analysis(stylecode);
                    stylecode = stylecode.Replace("GIO-", "");

                }
                item.productCode = itemcode;
                // The mapping is stored as listed ("0") before the listing call runs;
                // weigouModifyProductStatus then stores the same state again on success.
                UnionMallBll.UMProductBLL.Instance.GetSku(WEIKEDUOSetting.UNION_MALL_ID, stylecode, itemcode, "0");
                // The discount update runs before listing, and its failure is only logged.
                this.PaiPaiModifyItemDiscount(item);
                // Only an adopted item gets its description and pictures pushed here; a freshly
                // created item already received its description in the create call.
                if (skufalse)
                {
                    this.weigouModifyDesc(item);
                    this.weigouSetImage(item);
                }
                // An empty item id after a successful step is emailed with the style code.
                if (itemcode == "" || itemcode == null)
                {
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"), "微客多上款出错", "没有商城编码，款号：" + stylecode);
                }
                // With no item id, the item is delisted by local code through the older state
                // endpoint; otherwise it is listed by id.
                if (itemcode == "" || itemcode == null)
                    this.PaiPaiModifyProductStatus2(stylecode, "IS_IN_STORE");
                else
                    this.weigouModifyProductStatus(itemcode, "IS_FOR_SALE", item.localCode.Replace("GIO-", ""));
                foreach (StockItem obsstylesku in item.stockList)
                {
                    // Stored stock for each SKU is reset to 0 after the upload, and a "Y" row
                    // records the count that was sent.
                    UnionMallBll.UMProductBLL.Instance.SaveItemInvy(WEIKEDUOSetting.UNION_MALL_ID, obsstylesku.Sku, 0);
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(WEIKEDUOSetting.UNION_MALL_CHANNELID, obsstylesku.Sku, obsstylesku.TimeStamp, obsstylesku.Stock, "Y", "");
                    s_itemcode = s_itemcode + obsstylesku.Sku + "|" + obsstylesku.Stock.ToString() + "|" + obsstylesku.TimeStamp.ToString() + ";";
                    this.Log("库存更新成功：" + s_itemcode);
                }
            }
            else
            {
                // On failure every SKU gets an "F" row with the shop's message, followed by a log
                // entry, an email and an error-log entry holding the raw reply.
                foreach (StockItem obsstylesku in item.stockList)
                {
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(WEIKEDUOSetting.UNION_MALL_CHANNELID, obsstylesku.Sku, obsstylesku.TimeStamp, obsstylesku.Stock, "F", "出错信息:" + Tools.Instance.Analysis(((object)jo["errorMessage"]).ToString().Trim()));
                    s_itemcode = s_itemcode + obsstylesku.Sku + "|" + obsstylesku.Stock.ToString() + "|" + obsstylesku.TimeStamp.ToString() + ";";
                    this.Log("库存更新失败：" + s_itemcode, "F");
                }

                this.Log(result, "F");
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 运行paipaiAddItem方法 更新时出错:");
                builder.AppendLine("</br>");
                builder.AppendLine("出错信息: " + result);
                builder.AppendLine("</br>");
                builder.AppendLine("出错码:" + ((object)jo["errorCode"]).ToString().Trim());
                builder.AppendLine("</br>");
                builder.AppendLine("详细参数: ");
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: " + item.name);
                builder.AppendLine("</br>");
                builder.AppendLine("商品SKU: " + item.localCode);
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                                   Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                                   Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                                   "微客多API出错", builder.ToString());
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(item.localCode.Replace("GIO-", "").Trim(), item.productCode, result);

            }
            return flg;
        }
        /// <summary>
        /// Sends the market price and the member discount chosen by PasetoModityDiscount; failures
        /// are only written to the log.
        /// </summary>
        private void PaiPaiModifyItemDiscount(PPITEM Item)
        {
            List<FormField> formFields = PasetoModityDiscount(Item);
            string result = string.Empty;
            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgUpdateItem.xhtml", formFields);
            JObject jo = JObject.Parse(result);
            if (((object)jo["errorCode"]).ToString().Trim() != "0")
            {
                this.Log(result, "F");
            }
        }

        /// <summary>
        /// Changes item state by local code rather than item id; paipaiAddItem uses it when no item
        /// id is known. Failures are emailed but not logged.
        /// </summary>
        private void PaiPaiModifyProductStatus2(string IID, string Status)
        {
            List<FormField> formFields = PasetoModifyProductStatus2(IID, Status);
            string result = string.Empty;

            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.paipai.com/item/modifyItemState.xhtml", formFields);
            result = this.filterStr(result);
            JObject jo = JObject.Parse(result);
            if (((object)jo["errorCode"]).ToString().Trim() != "0")
            {
                string s_error = string.Empty;
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 运行上下架方法2出错:");
                builder.AppendLine("</br>");
                s_error = ((object)jo["errorMessage"]).ToString().Trim();
                s_error = Tools.Instance.Analysis(s_error);
                builder.AppendLine("出错信息:" + s_error);
                builder.AppendLine("</br>");
                s_error = ((object)jo["errorCode"]).ToString().Trim();
                s_error = Tools.Instance.Analysis(s_error);
                builder.AppendLine("出错码:" + s_error);
                builder.AppendLine("</br>");
                builder.AppendLine("详细参数: ");
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: ");
                builder.AppendLine("</br>");
                builder.AppendLine("商品SKU: " + IID);
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                "微客多 上下架方法2出错", builder.ToString());

            }
        }

        /// <summary>
        /// Pages through the shop's items in the given state and stores each item's id and state
        /// against its stock id with the "GIO-" prefix removed. A first query reads totalNum; if
        /// its errorCode is not "0", the method stops with a failure log. Each page holds 40 items.
        /// </summary>
        public void GetSkus(string itemstate)
        {
            this.Log("微客多开始更新SKU", "");
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", WEIKEDUOSetting.Charset));//字符集,支持gb2312和utf8
            formFields.Add(new StringField("format", WEIKEDUOSetting.Format));//返回的数据格式，xml或者json,默认xml
            formFields.Add(new StringField("uin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("pageSize", "40"));//分页大小
            formFields.Add(new StringField("startIndex", "50"));//分页数
            formFields.Add(new StringField("itemState", itemstate));//--		OPTIONAL 商品状态
            string result = string.Empty;
            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgQueryItemList.xhtml", formFields);
            JObject jo = JObject.Parse(result);
            string s_return = Tools.Instance.Analysis(((object)jo["errorCode"]).ToString());
            // totalNum is parsed before errorCode is checked, so a reply without a numeric total
            // throws even in the failure case.
            long long_it = long.Parse(Tools.Instance.Analysis(((object)jo["totalNum"]).ToString()));

            if (s_return == "0")
            {
                // The page count is total/40 + 1 with integer division: 85 items give pages 1 to
                // 3, and exactly 80 also give pages 1 to 3.
                for (int page = 1; page <= (long_it / 40) + 1; page++)
                {
                    List<FormField> formFields2 = new List<FormField>();
                    formFields2.Add(new StringField("charset", WEIKEDUOSetting.Charset));//字符集,支持gb2312和utf8
                    formFields2.Add(new StringField("format", WEIKEDUOSetting.Format));//返回的数据格式，xml或者json,默认xml
                    formFields2.Add(new StringField("uin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
                    formFields2.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
                    formFields2.Add(new StringField("pageSize", "40"));//分页大小
                    // startIndex carries the page number, starting at 1.
                    formFields2.Add(new StringField("startIndex", page.ToString()));//分页数
                    formFields2.Add(new StringField("itemState", itemstate));//--		OPTIONAL 商品状态
                    string result2 = string.Empty;
                    result2 = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.weigou.qq.com/wgwitem/wgQueryItemList.xhtml", formFields2);
                    // Each page reply goes through AnalysisPaipai before parsing.
                    result2 = Tools.Instance.AnalysisPaipai(result2);
                    JObject jo2 = JObject.Parse(result2);
                    JArray ja2 = (JArray)jo2["o2oItemInfos"];
                    for (int i = 0; i < ja2.Count; i++)
                    {
                        string skuid = string.Empty;
                        string productCode = string.Empty;
                        string state = string.Empty;
                        skuid = Tools.Instance.Analysis(((object)ja2[i]["stockId"]).ToString());
                        // Stripping the prefix makes the key match the one LoadSkuIID looks up
                        // elsewhere in this class.
                        skuid = skuid.Replace("GIO-", "");
                        productCode = Tools.Instance.Analysis(((object)ja2[i]["itemId"]).ToString());
                        state = Tools.Instance.Analysis(((object)ja2[i]["itemState"]).ToString());
                        // When state "9" is requested, every returned item is stored as deleted
                        // ("X"). Otherwise the item's own itemState decides: "2" is stored as
                        // listed ("0"), and anything else as delisted ("1").
                        if (itemstate == "9")
                        {
                            UnionMallBll.UMProductBLL.Instance.GetSku(WEIKEDUOSetting.UNION_MALL_ID, skuid, productCode, "X");
                            this.Log("更新SKU:" + skuid + "||" + productCode + "为删除状态（X）", "");

                        }
                        else if (state == "2")
                        {
                            UnionMallBll.UMProductBLL.Instance.GetSku(WEIKEDUOSetting.UNION_MALL_ID, skuid, productCode, "0");
                            this.Log("更新SKU:" + skuid + "||" + productCode + "为上架状态（0）", "");

                        }
                        else
                        {
                            UnionMallBll.UMProductBLL.Instance.GetSku(WEIKEDUOSetting.UNION_MALL_ID, skuid, productCode, "1");
                            this.Log("更新SKU:" + skuid + "||" + productCode + "为下架状态（1）", "");
                        }
                    }
                }
                this.Log("微客多更新SKU结束", "");
            }
            else
            {
                this.Log("微客多更新SKU失败", "F");
            }

        }

        /// <summary>
        /// Refreshes stock first through UpdateOnhand, then rebuilds the full item with title and
        /// HTML and pushes title and description for items whose id is stored. Unlike the upload
        /// path it does not search the shop, so a style without a stored mapping is only logged as
        /// not uploaded.
        /// </summary>
        public void StyleUpdateDesc(string styleID, bool upload = false)
        {
            // The stock refresh may itself upload the style when the shop lacks it and it has
            // stock; in that case the lookup below finds the new id.
            this.UpdateOnhand(styleID);
            List<PPITEM> list = GetPPitemS_all(styleID, upload);
            if (list != null)
            {
                if (list.Count > 0)
                {
                    foreach (PPITEM item in list)
                    {
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(WEIKEDUOSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                            this.Log(item.localCode.Replace("GIO-", "") + "没有上传", "F");
                        else
                            this.weigouModifyDesc(item);
                    }

                }
            }
        }

        /// <summary>
        /// Re-sends attributes and the leaf category for a style with a stored item id; styles
        /// without one are logged and skipped.
        /// </summary>
        private void StyleUpdateProperties(string styleID)
        {

            List<PPITEM> list = GetPPitemS_all(styleID);
            if (list != null)
            {
                if (list.Count > 0)
                {
                    foreach (PPITEM item in list)
                    {
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(WEIKEDUOSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                            this.Log(item.localCode.Replace("GIO-", "") + "没有上传", "F");
                        else
                            this.weigouModifyProperties(item);
                    }

                }
            }

        }

        public void GetExpressNo()
        {
            List<FormField> formFields = new List<FormField>();

            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID

            formFields.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
            formFields.Add(new StringField("charset", "utf-8"));//编码
            formFields.Add(new StringField("format", "xml"));
            string result = "";
            result = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.paipai.com/shop/getFreightList.xhtml", formFields);
        }

        /// <summary>
        /// Sends shop-level SKU prices for one style. Rows come from a stored procedure called with
        /// shop and style, with single quotes doubled. Each row becomes {"shopId":…, "itemId":…,
        /// "stockCode":…, "price":…} with the price in cents, and itemId is left out when no remote
        /// id is known. The array is posted in one InvokeApi2 call, whose reply is judged by
        /// errCode rather than errorCode.
        /// </summary>
        public void SendShopItem(string shop, string style)
        {
            string tiger6 = Tools.tiger0;
            // Doubling single quotes keeps each argument inside its quoted literal in the
            // procedure call text.
            DataTable dt = Tiger.Common.DBClient.GetDBData("UM_WEIKEDUO_GetSkunPrice '" + (shop ?? "").Replace("'", "''") + "','" + (style ?? "").Replace("'", "''") + "'", tiger6).Tables[0];
            string productcode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(WEIKEDUOSetting.UNION_MALL_ID, style);
            if (string.IsNullOrEmpty(productcode))
            {
                string searchcode = this.GetSearchItemID(style);
                if (!string.IsNullOrEmpty(searchcode))
                {
                    productcode = searchcode;
                    UnionMallBll.UMProductBLL.Instance.GetSku(WEIKEDUOSetting.UNION_MALL_ID, style, searchcode, "1");
                    this.Log("搜索在售是否包含该款号:" + searchcode);
                }
            }
            string stockstr = "";
            string sku = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // The price is converted to whole cents: 59.9 becomes "5990".
                string pricenew = ((decimal.Parse(dt.Rows[i]["price"].ToString()) * 100).ToString("f0"));
                sku = sku + "{\"shopId\":\"" + shop + "\",";
                // itemId is added only when a remote id was found, so rows for a style the shop
                // does not carry identify the SKU by stockCode alone.
                if (!string.IsNullOrEmpty(productcode))
                    sku = sku + "\"itemId\":\"" + productcode + "\",";
                sku = sku + "\"stockCode\":\"" + dt.Rows[i]["esku"].ToString() + "\",\"price\":" + pricenew + "},";
            }
            // Drops the trailing comma after the last object before the list is wrapped in
            // brackets.
            sku = sku.Substring(0, sku.Length - 1);
            stockstr = "[" + sku + "]";

            var result = WEIKEDUOApi.Instance.InvokeApi2("http://wkd.qq.com/mgmt/item/importShopItemStock.xhtml", stockstr);
            var json = JObject.Parse(result);
            if (Tools.Instance.Analysis(((object)json["errCode"]).ToString()) != "0")
            {
                string s_error = string.Empty;
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<span>微客多 同步多仓多价出错:");
                builder.AppendLine("</br>");
                builder.AppendLine("商品: " + style);
                builder.AppendLine("</br>");
                builder.AppendLine("出错信息:" + result);
                builder.AppendLine("</br>");
                builder.AppendLine("详细参数: " + stockstr);
                builder.AppendLine("</br>");
                builder.AppendLine("商品名称: ");
                builder.AppendLine("</br>");
                builder.AppendLine("操作人: " + System.Environment.UserName);
                builder.AppendLine("</br>");
                builder.AppendLine("操作机号: " + System.Environment.MachineName);
                builder.AppendLine("</br>");
                builder.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(WEIKEDUOSetting.UNION_MALL_ID, "C"),
                                "微客多 上下架方法2出错", builder.ToString());
            }



        }





        #region API function
        /// <summary>
        /// Builds a single-SKU stock update. The item is named by itemId when one is given,
        /// otherwise by the first 11 characters of the SKU as the item's local code.
        /// </summary>
        public static List<FormField> PasetoModifyStock(StockItem product, string itemId = "")
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));//卖家ID

            if (!string.IsNullOrEmpty(itemId.Trim()))
                formFields.Add(new StringField("itemId", itemId));
            else
                formFields.Add(new StringField("itemLocalCode", product.Sku.Substring(0, 11)));
            formFields.Add(new StringField("stockLocalCode", product.Sku));
            formFields.Add(new StringField("stockPrice", product.Price.ToString()));
            formFields.Add(new StringField("stockLocalCode", product.Stock.ToString()));

            return formFields;
        }

        /// <summary>
        /// Builds the whole-item stock and price update. stockstr has the form
        /// {stockJsonStr:[...]}, with one object per local SKU holding the item id, seller id,
        /// status "2", price in cents, count, stock id, and an attr of colour and size. skuId is
        /// added only when GetOnsaleStock shows the shop already has that stock id, so new SKUs are
        /// sent without one. With no local SKUs, stockstr is left out and only the market price is
        /// sent.
        /// </summary>
        public List<FormField> PasetoModifyPrice(PPITEM Item)
        {

            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));
            formFields.Add(new StringField("itemId", Item.productCode));

            formFields.Add(new StringField("marketPrice", Item.market_price.ToString()));
            string stockjson = "";
            Dictionary<string, string> dicsku = GetOnsaleStock(Item.productCode);
            if (Item.stockList.Count > 0)
            {


                for (int i = 0; i < Item.stockList.Count; i++)
                {
                    string skusingle = "";
                    // Matching is by the local SKU code, which must equal the stock id the shop
                    // returned.
                    if (dicsku.ContainsKey(Item.stockList[i].Sku))
                    {
                        skusingle = "{\"itemId\":\"" + Item.productCode + "\",\"sellerUin\":\"" + WEIKEDUOSetting.QQid.ToString() + "\",\"status\":\"2\",\"skuId\":\"" + dicsku[Item.stockList[i].Sku] + "\",\"price\":\"" + Item.stockList[i].Price.ToString() + "\",\"num\":\"" + Item.stockList[i].Stock.ToString() + "\",\"stockId\":\"" + Item.stockList[i].Sku + "\"," +
                           "\"attr\":\"颜色:" + Item.stockList[i].ColorDesc + "|尺码:" + Item.stockList[i].SizeDesc + "\"}";
                    }
                    else
                    {
                        skusingle = "{\"itemId\":\"" + Item.productCode + "\",\"sellerUin\":\"" + WEIKEDUOSetting.QQid.ToString() + "\",\"status\":\"2\",\"price\":\"" + Item.stockList[i].Price.ToString() + "\",\"num\":\"" + Item.stockList[i].Stock.ToString() + "\",\"stockId\":\"" + Item.stockList[i].Sku + "\"," +
                          "\"attr\":\"颜色:" + Item.stockList[i].ColorDesc + "|尺码:" + Item.stockList[i].SizeDesc + "\"}";
                    }
                    stockjson = stockjson + skusingle + ",";
                }

                // The trailing comma is removed, line breaks are stripped and backslashes become
                // forward slashes, because the values are joined into the JSON text without
                // escaping.
                stockjson = "[" + stockjson.Substring(0, stockjson.Length - 1) + "]";
                stockjson = stockjson.Replace("\r\n", "");
                stockjson = stockjson.Replace("\\", "/");
                stockjson = "{stockJsonStr:" + stockjson + "}";
                formFields.Add(new StringField("stockstr", stockjson));
            }
            return formFields;
        }

        /// <summary>
        /// Attributes come from product.arrt and the category from metaclass_id. City and province
        /// are fixed codes here, while PasetoAdd uses the item's own.
        /// </summary>
        public static List<FormField> PasetoModifyProperties(PPITEM product)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));
            formFields.Add(new StringField("itemId", product.productCode));
            formFields.Add(new StringField("classAttr", product.arrt));
            formFields.Add(new StringField("leafClassId", product.metaclass_id));
            formFields.Add(new StringField("city", "2801"));
            formFields.Add(new StringField("province", "28"));
            return formFields;
        }

        /// <summary>
        /// Title-only update; the description goes in the separate call built by PasetoModifyDesc.
        /// </summary>
        public static List<FormField> PasetoModifyTitle(PPITEM product)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("itemId", product.productCode));

            formFields.Add(new StringField("title", product.name));

            return formFields;

        }

        /// <summary>
        /// Description-only update that carries the HTML as already rewritten by the caller.
        /// </summary>
        public static List<FormField> PasetoModifyDesc(PPITEM product)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", WEIKEDUOSetting.Charset)); //字符集,支持gb2312和utf8
            formFields.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("itemId", product.productCode));

            formFields.Add(new StringField("desc", product.detail_desc));

            return formFields;

        }

        /// <summary>
        /// Used by weigouFreeShipping; it also sends codId "0".
        /// </summary>
        public static List<FormField> PasetoFreeShip(PPITEM product)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", WEIKEDUOSetting.Charset));//字符集,支持gb2312和utf8
            formFields.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("itemId", product.productCode));

            formFields.Add(new StringField("transportType", "1"));//运费类型 1代表卖家承担运费
            formFields.Add(new StringField("sendType", "0"));//	发货时间类型0(正常经营日19：00前订单24小时内发货)，7（正常经营日，订单7天内发货）

            formFields.Add(new StringField("codId", "0"));//不参加货到付款

            return formFields;
        }

        /// <summary>
        /// Used by weigouShipping when StyleUpload_all is called with fre set to false.
        /// </summary>
        public static List<FormField> PasetoShip(PPITEM product)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", WEIKEDUOSetting.Charset));//字符集,支持gb2312和utf8
            formFields.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("itemId", product.productCode));
            formFields.Add(new StringField("transportType", "0"));//运费类型 1代表卖家承担运费
            formFields.Add(new StringField("transporttemplateid", "10"));//运费模板ID
            formFields.Add(new StringField("sendType", "0"));//	发货时间类型0(正常经营日19：00前订单24小时内发货)，7（正常经营日，订单7天内发货）
            return formFields;
        }

        /// <summary>
        /// Used by PaiPaiShipping: free sends transport type "1", otherwise type "2" with template
        /// "10".
        /// </summary>
        public static List<FormField> PaseShip(string productcode, bool free)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", WEIKEDUOSetting.Charset));//字符集,支持gb2312和utf8
            formFields.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("itemId", productcode));
            if (free)
            {
                formFields.Add(new StringField("transportType", "1"));//运费类型 1代表卖家承担运费
                formFields.Add(new StringField("sendType", "0"));//	发货时间类型0(正常经营日19：00前订单24小时内发货)，7（正常经营日，订单7天内发货）
            }
            else
            {
                formFields.Add(new StringField("transportType", "2"));//运费类型 1代表卖家承担运费
                formFields.Add(new StringField("transporttemplateid", "10"));//运费模板ID
                formFields.Add(new StringField("sendType", "0"));//	发货时间类型0(正常经营日19：00前订单24小时内发货)，7（正常经营日，订单7天内发货）
            }
            return formFields;
        }

        /// <summary>
        /// Fields for a colour picture. stockStr names the colour as "颜色:" followed by the colour
        /// description at the given index.
        /// </summary>
        public static List<FormField> PasetoModifyStocPic(PPITEM product, int index, bool isnew = false)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", WEIKEDUOSetting.Charset));//字符集,支持gb2312和utf8
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
            formFields.Add(new StringField("itemId", product.productCode));
            formFields.Add(new StringField("itemLoadCode", product.localCode));
            formFields.Add(new StringField("stockStr", "颜色:" + product.stockimageList[index]._color));

            return formFields;
        }

        /// <summary>
        /// Returns the file to upload as "pic" for one colour image, shrinking it first when it is
        /// over the size limit. When isnew is true, the dictionary stays empty.
        /// </summary>
        public static IDictionary<string, FileItem> PasetoModifyStockPic2(PPITEM product, int index, bool isnew = false)
        {
            IDictionary<string, FileItem> files = new Dictionary<string, FileItem>();
            if (!isnew)
            {
                FileInfo f = new FileInfo(product.stockimageList[index]._imagePath);
                // The size estimate in KB is bytes/1024 plus a margin of 5 (3 after resizing). For
                // example, 200,000 bytes gives 195 + 5 = 200, which is above 120, so a resized
                // copy is made.
                long llng_len = long.Parse(f.Length.ToString()) / 1024 + 5;
                // The resized copy is written beside the source with "_120K" before the extension,
                // so a.jpg becomes a_120K.jpg.
                string s_path = product.stockimageList[index]._imagePath.Replace(".jpg", "_120K.jpg").Replace(".jpeg", "_120K.jpeg");
                int int_set = 95;
                if (llng_len > 120)
                {
                    ImageEit.ImageChange l_ImageChange = new ImageEit.ImageChange();
                    l_ImageChange.Thumbnail(product.stockimageList[index]._imagePath, s_path, 0, 800, int_set, ImageEit.ImageChange.ImgThumbnailType.WH);
                    f = new FileInfo(s_path);
                    llng_len = long.Parse(f.Length.ToString()) / 1024 + 3;
                    // Quality starts at 95 and drops by 5 on each pass. Each pass re-renders from
                    // the source image at width 800, until the estimate reaches 120 or less: 95,
                    // 90, 85 and so on.
                    while (llng_len > 120)
                    {
                        int_set = int_set - 5;
                        f = new FileInfo(s_path);
                        if (llng_len > 120)
                        {
                            l_ImageChange.Thumbnail(product.stockimageList[index]._imagePath, s_path, 0, 800, int_set, ImageEit.ImageChange.ImgThumbnailType.WH);
                        }
                        f = new FileInfo(s_path);
                        llng_len = long.Parse(f.Length.ToString()) / 1024 + 3;
                    }
                    files.Add("pic", new FileItem(new FileInfo(s_path)));
                }
                else
                {
                    files.Add("pic", new FileItem(new FileInfo(product.stockimageList[index]._imagePath)));
                }
            }
            return files;
        }

        /// <summary>
        /// Fields for a main-picture upload by index. When isnew is false, the picture is also
        /// shrunk to a "_120K" copy by the same rules as PasetoModifyPic2, while the file itself is
        /// attached by PasetoModifyPic2.
        /// </summary>
        public static List<FormField> PasetoModifyPic(PPITEM product, int index, bool isnew = false)
        {

            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", WEIKEDUOSetting.Charset));//字符集,支持gb2312和utf8
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
            formFields.Add(new StringField("itemId", product.productCode));
            formFields.Add(new StringField("itemLoadCode", product.localCode));
            formFields.Add(new StringField("index", index.ToString()));

            if (!isnew)
            {
                FileInfo f = new FileInfo(product.imageList[index].ImagePath);
                long llng_len = long.Parse(f.Length.ToString()) / 1024 + 5;
                string s_path = product.imageList[index].ImagePath.Replace(".jpg", "_120K.jpg").Replace(".jpeg", "_120K.jpeg");
                int int_set = 95;
                if (llng_len > 120)
                {
                    ImageEit.ImageChange l_ImageChange = new ImageEit.ImageChange();
                    l_ImageChange.Thumbnail(product.imageList[index].ImagePath, s_path, 0, 800, int_set, ImageEit.ImageChange.ImgThumbnailType.WH);
                    f = new FileInfo(s_path);
                    llng_len = long.Parse(f.Length.ToString()) / 1024 + 3;
                    while (llng_len > 120)
                    {
                        int_set = int_set - 5;
                        f = new FileInfo(s_path);
                        if (llng_len > 120)
                        {
                            l_ImageChange.Thumbnail(product.imageList[index].ImagePath, s_path, 0, 800, int_set, ImageEit.ImageChange.ImgThumbnailType.WH);
                        }
                        f = new FileInfo(s_path);
                        llng_len = long.Parse(f.Length.ToString()) / 1024 + 3;
                    }
                }
            }

            return formFields;
        }

        //上传图片链接
        public static List<FormField> PasetoSetPic(PPITEM product)
        {
            // Each main picture is uploaded through UploadPhoto_paipai with the local code, and
            // the returned value is sent as uploadPicInfo1, uploadPicInfo2 and onward in list
            // order. AddProductImage limits the list to five entries.
            List<FormField> formFields = new List<FormField>();

            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID

            formFields.Add(new StringField("itemId", product.productCode));

            for (int i = 0; i < product.imageList.Count; i++)
            {
                formFields.Add(new StringField("uploadPicInfo" + (i + 1).ToString(), UnionMallBll.ProductHtmlDesc.Instance.UploadPhoto_paipai(product.imageList[i].ImagePath, product.localCode)));
            }
            return formFields;
        }

        //上传颜色图片链接
        public static List<FormField> PasetoSetColorPic(PPITEM product, int index)
        {
            // One colour image per request: stockAttrImgs is "colour|uploaded value;" for the
            // given index.
            List<FormField> formFields = new List<FormField>();

            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID

            formFields.Add(new StringField("itemId", product.productCode));
            string stockAttrImgs = "";
            stockAttrImgs = stockAttrImgs + product.stockimageList[index]._color + "|" + UnionMallBll.ProductHtmlDesc.Instance.UploadPhoto_paipai(product.stockimageList[index]._imagePath, product.localCode) + ";";
            formFields.Add(new StringField("stockAttrImgs", stockAttrImgs));

            return formFields;
        }

        /// <summary>
        /// Applies the same shrinking as PasetoModifyStockPic2 to a main picture; either the source
        /// file or its "_120K" copy is attached as "pic".
        /// </summary>
        public static IDictionary<string, FileItem> PasetoModifyPic2(PPITEM product, int index)
        {

            IDictionary<string, FileItem> files = new Dictionary<string, FileItem>();
            FileInfo f = new FileInfo(product.imageList[index].ImagePath);
            long llng_len = long.Parse(f.Length.ToString()) / 1024 + 5;
            string s_path = product.imageList[index].ImagePath.Replace(".jpg", "_120K.jpg").Replace(".jpeg", "_120K.jpeg");
            int int_set = 95;
            if (llng_len > 120)
            {
                ImageEit.ImageChange l_ImageChange = new ImageEit.ImageChange();
                l_ImageChange.Thumbnail(product.imageList[index].ImagePath, s_path, 0, 800, int_set, ImageEit.ImageChange.ImgThumbnailType.WH);
                f = new FileInfo(s_path);
                llng_len = long.Parse(f.Length.ToString()) / 1024 + 3;
                while (llng_len > 120)
                {
                    int_set = int_set - 5;
                    f = new FileInfo(s_path);
                    if (llng_len > 120)
                    {
                        l_ImageChange.Thumbnail(product.imageList[index].ImagePath, s_path, 0, 800, int_set, ImageEit.ImageChange.ImgThumbnailType.WH);
                    }
                    f = new FileInfo(s_path);
                    llng_len = long.Parse(f.Length.ToString()) / 1024 + 3;
                }

                files.Add("pic", new FileItem(new FileInfo(s_path)));
            }
            else
            {
                files.Add("pic", new FileItem(new FileInfo(product.imageList[index].ImagePath)));
            }
            return files;
        }

        /// <summary>
        /// itemList holds a single item id; the list or delist endpoint is chosen by the caller.
        /// </summary>
        public static List<FormField> PasetoModifyProductStatus(string IID)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", WEIKEDUOSetting.Charset));
            formFields.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("itemList", IID));
            return formFields;
        }

        /// <summary>
        /// Fields for creating an item. The location comes from the item, and defStockId is the
        /// local code that GetSearchItemID later queries. Shipping is buyer-paid with template
        /// "10". stockstr has the same shape as in PasetoModifyPrice, but without itemId or skuId,
        /// because the shop assigns them.
        /// </summary>
        public static List<FormField> PasetoAdd(PPITEM Item)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", WEIKEDUOSetting.Charset));//字符集,支持gb2312和utf8
            formFields.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("title", Item.name));
            formFields.Add(new StringField("city", Item.cityID.ToString()));
            formFields.Add(new StringField("province", Item.provinceId.ToString()));

            formFields.Add(new StringField("classAttr", Item.arrt));
            formFields.Add(new StringField("leafClassId", Item.metaclass_id));

            formFields.Add(new StringField("buyLimit", "0"));//每个用户每次下单数限制
            formFields.Add(new StringField("defStockId", Item.localCode));//本地编码
            formFields.Add(new StringField("sendType", "0"));//发货时间类型
            formFields.Add(new StringField("transportType", "2"));//运费类型  2为买家承担运费
            formFields.Add(new StringField("transporttemplateid", "10"));//运费模板ID

            formFields.Add(new StringField("marketPrice", Item.market_price.ToString()));
            string stockjson = "";
            // Without SKUs, no stockstr is sent and the item is created from the other fields
            // alone.
            if (Item.stockList.Count > 0)
            {

                for (int i = 0; i < Item.stockList.Count; i++)
                {
                    string skusingle = "";
                    // Each SKU object carries the price in cents and the current on-hand count, so
                    // the new item starts with local stock.
                    skusingle = "{\"sellerUin\":\"" + WEIKEDUOSetting.QQid.ToString() + "\",\"status\":\"2\",\"price\":\"" + Item.stockList[i].Price.ToString() + "\",\"num\":\"" + Item.stockList[i].Stock.ToString() + "\",\"stockId\":\"" + Item.stockList[i].Sku + "\"," +
                       "\"attr\":\"颜色:" + Item.stockList[i].ColorDesc + "|尺码:" + Item.stockList[i].SizeDesc + "\"}";

                    stockjson = stockjson + skusingle + ",";
                }

                stockjson = "[" + stockjson.Substring(0, stockjson.Length - 1) + "]";
                stockjson = stockjson.Replace("\r\n", "");
                stockjson = stockjson.Replace("\\", "/");
                stockjson = "{stockJsonStr:" + stockjson + "}";
                formFields.Add(new StringField("stockstr", stockjson));
            }
            return formFields;
        }

        public static List<FormField> PasetoModityDiscount(PPITEM Item)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", WEIKEDUOSetting.Charset));//字符集,支持gb2312和utf8
            formFields.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("itemId", Item.productCode));

            formFields.Add(new StringField("marketPrice", Item.market_price.ToString()));
            // The selling price is compared with the market price, both in cents. 15900 / 19900 is
            // about 0.80, below 0.95, so qqDiscount is sent; 19000 / 19900 is about 0.955, so
            // qqDiscount1 is sent. A zero market price throws DivideByZeroException.
            if (decimal.Parse(Item.price.ToString()) / decimal.Parse(Item.market_price.ToString()) < 0.95M)
            {
                formFields.Add(new StringField("qqVipDiscount", Item.qqDiscount.ToString()));
            }
            else
            {
                formFields.Add(new StringField("qqVipDiscount", Item.qqDiscount1.ToString()));
            }

            return formFields;
        }

        /// <summary>
        /// The item is addressed by local code, and the state string is passed through unchanged.
        /// </summary>
        public static List<FormField> PasetoModifyProductStatus2(string IID, string Status)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", WEIKEDUOSetting.Charset));
            formFields.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));//卖家ID
            formFields.Add(new StringField("subUin", WEIKEDUOSetting.QQid.ToString()));//子账号，主账号传0，子账号传子账号ID
            formFields.Add(new StringField("itemLocalCode", IID));
            formFields.Add(new StringField("itemState", Status));//OPTIONAL 商品状态

            return formFields;
        }
        #endregion

        /// <summary>
        /// Builds the single item for a style, or returns null when no default category is set for
        /// this mall. It gathers attributes, prices in cents, SKUs with stock, the title, the HTML
        /// description, brand and size properties, and pictures.
        /// </summary>
        private List<PPITEM> GetPPitemS_all(string styleID, bool isupload = true)
        {
            string classattr, price;
            int dbprice;
            string metaclassid;

            List<PPITEM> list = new List<PPITEM>();

            // Every lookup uses the first 11 characters of styleID, so longer codes are accepted
            // and cut.
            string defaultCategory = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(WEIKEDUOSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            // An empty category maps to "999" and returns null; callers either do nothing or
            // report it as a failure.
            metaclassid = defaultCategory == string.Empty ? "999" : defaultCategory;
            if (metaclassid == "999")
            {
                list = null;
                return list;
            }

            classattr = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(WEIKEDUOSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            // Market price in cents as text: a GetstyleOriPrice value of 199.00 gives "19900".
            price = (UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(WEIKEDUOSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0");
            price = price.Replace(".00", "");
            // Base selling price in cents, later raised to the highest SKU price.
            dbprice = int.Parse((UnionMallBll.UMProductBLL.Instance.GetstylePrice(WEIKEDUOSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0"));

            string arrt = UnionMallBll.UMPropertyBLL.Instance.GetPaiPaiProductProps(WEIKEDUOSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            string arrt2 = UnionMallBll.UMPropertyBLL.Instance.GetPaiPaiMustProductProps(metaclassid,styleID);
            // The attribute string is the mall's product properties followed by the properties the
            // leaf category requires; the second lookup takes the full styleID.
            arrt += arrt2;

            List<UnionMallBll.UmSkun> list_sku = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID.Substring(0, 11), WEIKEDUOSetting.UNION_MALL_ID, 5);
            IDictionary product_detaildesc = new Hashtable();
            PPITEM Item = new PPITEM();
            string colors = string.Empty;
            string productName;
            // Title preference: the special title first. If that is empty or longer than 30
            // characters, title head + style name + space + 11-character code is used. If that is
            // still over 30, the code is cut to 8 characters.
            productName = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(WEIKEDUOSetting.UNION_MALL_ID, styleID.Substring(0, 11), 0,0);
            if (string.IsNullOrEmpty(productName) || productName.Length > 30)
            {
                productName = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(styleID.Substring(0, 11)) + UnionMallBll.UMProductBLL.Instance.GetStyleName(styleID.Substring(0, 11)) + " " + styleID.Substring(0, 11);
                if (productName.Length > 30)
                {
                    productName = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(styleID.Substring(0, 11)) + UnionMallBll.UMProductBLL.Instance.GetStyleName(styleID.Substring(0, 11)) + " " + styleID.Substring(0, 8);
                }
            }

            string s_bd = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(styleID.Substring(0, 11));
            // GetTitle receives prices in whole units as text: "19900" cut by two characters gives
            // "199", and a dbprice of 15950 gives 159 by integer division.
            productName = Tools.Instance.GetTitle(WEIKEDUOSetting.UNION_MALL_ID, productName, price.Substring(0, price.Length - 2), (dbprice / 100).ToString(), s_bd, styleID.Substring(0, 11));



            UnionMallSync.MALLHTML.WS cp_Web = new UnionMallSync.MALLHTML.WS();
            // The HTML description is fetched only by this builder; GetPPitemS_all_onhand leaves
            // it empty.
            string htmlcontent = cp_Web.GetHtml(WEIKEDUOSetting.UNION_MALL_ID, styleID.Substring(0, 11), "");

            Item.name = productName;
            Item.localCode = styleID.Substring(0, 11);
            Item.custom_class_id = classattr;
            Item.arrt = arrt;
            Item.market_price = int.Parse(price);
            Item.metaclass_id = metaclassid;
            Item.detail_desc = htmlcontent;

            // The brand property is chosen by keywords in the title, with the last value as the
            // default.
            if (productName.Contains("佐丹奴男童") || productName.Contains("佐丹奴女童"))
                Item.properties.Add("品牌", "佐丹奴KID");
            else if (productName.Contains("佐丹奴男装") || productName.Contains("佐丹奴女装"))
                Item.properties.Add("品牌", "norverex");
            else if (productName.Contains("佐丹奴BSX男装") || productName.Contains("佐丹奴BSX女装"))
                Item.properties.Add("品牌", "佐丹奴BSX");
            else
                Item.properties.Add("品牌", "norverex");

            // "货号" holds the 11-character local code.
            Item.properties.Add("货号", Item.localCode);
           
            foreach (UnionMallBll.UmSkun obsStyleSku in list_sku)
            {
                int singleprice;
                // Each SKU's price is taken in cents, and dbprice ends as the maximum of the style
                // price and all SKU prices. For example, style 15900 with SKUs at 15900 and 16900
                // gives 16900, which PasetoModityDiscount compares with the market price.
                singleprice = int.Parse((UnionMallBll.UMProductBLL.Instance.GetSkunPrice(WEIKEDUOSetting.UNION_MALL_ID, obsStyleSku.SkunID, "CN") * 100).ToString("f0"));
                if (dbprice < singleprice)
                    dbprice = singleprice;
                // The colour text is the colour id followed by the colour name, and stock is the
                // on-hand count cast to int.
                StockItem sitem = new StockItem(obsStyleSku.SkunID, obsStyleSku.ColorID + obsStyleSku.ColorName, obsStyleSku.SizeName, singleprice, (int)obsStyleSku.Onhand, obsStyleSku.TimeStamp);
                Item.stockList.Add(sitem);
                if (colors.Length != 0)
                {
                    colors += "&";
                }
                // Despite the variable name, this joins size names with "&", such as "S&M&L",
                // which is stored as the size property.
                colors += obsStyleSku.SizeName;
            }

            Item.price = dbprice;

            Item.properties.Add("尺码", colors);
            // Main pictures come first, then one picture per colour; both read the photo share and
            // leave their lists empty when the style folder does not exist.
            AddProductImage(Item, styleID.Substring(0, 11),"*");
            AddProductStockImage(Item);
            list.Add(Item);

            return list;
        }

        /// <summary>
        /// Builds the same item as GetPPitemS_all but without the special title or HTML. Name and
        /// description stay empty, so the brand falls to the default, and the item suits stock,
        /// price and picture updates only.
        /// </summary>
        private List<PPITEM> GetPPitemS_all_onhand(string styleID, bool isupload = true)
        {
            string classattr, price;
            int dbprice;
            string metaclassid;

            List<PPITEM> list = new List<PPITEM>();

            string defaultCategory = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(WEIKEDUOSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            metaclassid = defaultCategory == string.Empty ? "999" : defaultCategory;
            if (metaclassid == "999")
            {
                list = null;
                return list;
            }

            classattr = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(WEIKEDUOSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            price = (UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(WEIKEDUOSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0");
            price = price.Replace(".00", "");
            string htmlcontent = "";
            dbprice = int.Parse((UnionMallBll.UMProductBLL.Instance.GetstylePrice(WEIKEDUOSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0"));

            string arrt = UnionMallBll.UMPropertyBLL.Instance.GetPaiPaiProductProps(WEIKEDUOSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            string arrt2 = UnionMallBll.UMPropertyBLL.Instance.GetPaiPaiMustProductProps(metaclassid, styleID);
            arrt += arrt2;

            List<UnionMallBll.UmSkun> list_sku = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID.Substring(0, 11), WEIKEDUOSetting.UNION_MALL_ID, 5);
            PPITEM Item = new PPITEM();
            string colors = string.Empty;

            string s_bd = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(styleID.Substring(0, 11));
            // With an empty name, none of the brand keyword checks below match.
            string productName ="";

            Item.name = productName;
            Item.localCode = styleID.Substring(0, 11);
            Item.custom_class_id = classattr;
            Item.arrt = arrt;
            Item.market_price = int.Parse(price);
            Item.metaclass_id = metaclassid;
            Item.detail_desc = htmlcontent;

            if (productName.Contains("佐丹奴男童") || productName.Contains("佐丹奴女童"))
                Item.properties.Add("品牌", "佐丹奴KID");
            else if (productName.Contains("佐丹奴男装") || productName.Contains("佐丹奴女装"))
                Item.properties.Add("品牌", "norverex");
            else if (productName.Contains("佐丹奴BSX男装") || productName.Contains("佐丹奴BSX女装"))
                Item.properties.Add("品牌", "佐丹奴BSX");
            else
                Item.properties.Add("品牌", "norverex");

            Item.properties.Add("货号", Item.localCode);

            foreach (UnionMallBll.UmSkun obsStyleSku in list_sku)
            {
                int singleprice;
                singleprice = int.Parse((UnionMallBll.UMProductBLL.Instance.GetSkunPrice(WEIKEDUOSetting.UNION_MALL_ID, obsStyleSku.SkunID, "CN") * 100).ToString("f0"));
                if (dbprice < singleprice)
                    dbprice = singleprice;
                StockItem sitem = new StockItem(obsStyleSku.SkunID, obsStyleSku.ColorID + obsStyleSku.ColorName, obsStyleSku.SizeName, singleprice, (int)obsStyleSku.Onhand, obsStyleSku.TimeStamp);
                Item.stockList.Add(sitem);
                if (colors.Length != 0)
                {
                    colors += "&";
                }
                colors += obsStyleSku.SizeName;
            }

            Item.price = dbprice;

            Item.properties.Add("尺码", colors);
            AddProductImage(Item, styleID.Substring(0, 11),"*");
            AddProductStockImage(Item);
            list.Add(Item);

            return list;
        }

        /// <summary>
        /// Collects up to five main pictures for a style from its photo folder: one lead picture,
        /// then detail pictures. Files that cannot be turned into a ProductImage are skipped.
        /// </summary>
        private static void AddProductImage(PPITEM product, string styleCode,string colorCode)
        {

            string foldpath = "\\\\photos.example\\productphoto\\" + styleCode;
            // The colour used in the patterns is the style's default colour from the product
            // layer.
            colorCode = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleCode);
            string filter = colorCode + "_2_*3_" + "0800_0800*_120K.jpg";
            if (!Directory.Exists(foldpath))
            {
                return;
            }

            List<string> list = new List<string>();
            // The lead picture is tried with three patterns in turn: the default colour with a
            // resized "_120K" file, the default colour with any 800x800 file, then any colour. The
            // first match Directory.GetFiles returns is taken, and that order is not guaranteed.
            string[] str_colorhead2 = Directory.GetFiles(foldpath, filter);
            if (str_colorhead2.Length == 0)
            {
                filter = colorCode + "_2_*3_" + "0800_0800*.jpg";
                str_colorhead2 = Directory.GetFiles(foldpath, filter);
            }
            if (str_colorhead2.Length == 0)
            {
                filter = "*" + "_2_1_3" + "0800_0800*.jpg";
                str_colorhead2 = Directory.GetFiles(foldpath, filter);
            }
            if (str_colorhead2.Length != 0)
            {
                list.Add(str_colorhead2[0]);
            }

            // Detail pictures are the default-colour files ending in "_B2C.jpg", or, if none
            // exist, the same files for any colour.
            filter = colorCode + "_1*" + "0800_0800_B2C.jpg";
            str_colorhead2 = Directory.GetFiles(foldpath, filter);
            if (str_colorhead2.Length == 0)
            {
                filter = "*_1*" + "0800_0800_B2C.jpg";
                str_colorhead2 = Directory.GetFiles(foldpath, filter);
            }
            if (str_colorhead2.Length != 0)
            {
                foreach (string str_string in str_colorhead2)
                {
                    // Each detail picture is replaced by its "_120K" sibling when that file
                    // exists.
                    string s_mm = str_string.Replace(".jpg", "_120K.jpg");
                    if (File.Exists(s_mm))
                        list.Add(s_mm);
                    else
                        list.Add(str_string);
                }
            }

            int int_j = 0;
            foreach (string fileName in list)
            {
                try
                {
                    // int_j counts only pictures actually added, so entries that fail do not use
                    // up one of the five slots.
                    if (int_j >= 5)
                    {
                        break;
                    }
                    FileInfo f = new FileInfo(fileName);
                    ProductImage productImage = new ProductImage(f.FullName);
                    product.imageList.Add(productImage);
                    int_j++;
                }
                catch
                {
                }
            }

        }

        /// <summary>
        /// Adds one colour picture per colour of the item's SKUs. The colour code is characters 12
        /// and 13 of the SKU, so every SKU must be at least 13 characters long. The folder name
        /// comes from the first 11 characters.
        /// </summary>
        private static void AddProductStockImage(PPITEM product)
        {
            string color = "";
            for (int j = 0; j < product.stockList.Count; j++)
            {
                string styleCode = product.stockList[j].Sku.Substring(0, 11);
                string colorCode = product.stockList[j].Sku.Substring(11, 2);
                string colorDesc = product.stockList[j].ColorDesc;
                string foldpath = "\\\\photos.example\\productphoto\\" + styleCode;
                // A lookup runs only when the colour differs from the previous SKU's, so
                // consecutive SKUs of the same colour share one picture; the SKU order from the
                // builder decides how often a colour is looked up.
                if (color != colorCode)
                {
                    color = colorCode;
                    string restr = colorCode + "_1_2_1" + "_0800_0800*_120K.jpg";
                    // When the style folder does not exist, the whole method ends, not just this
                    // colour.
                    if (!Directory.Exists(foldpath))
                    {
                        return;
                    }
                    // Four patterns run from most to least specific, with and without "_120K". The
                    // first match is stored with the colour description, which later labels the
                    // picture.
                    string[] imagepath = Directory.GetFiles(foldpath, restr);
                    if (imagepath.Length == 0)
                    {
                        restr = colorCode + "_1_*" + "0800_0800*.jpg";
                        imagepath = Directory.GetFiles(foldpath, restr);
                    }
                    if (imagepath.Length == 0)
                    {
                        restr = colorCode + "_*_*" + "0800_0800*_120K.jpg";
                        imagepath = Directory.GetFiles(foldpath, restr);
                    }
                    if (imagepath.Length == 0)
                    {
                        restr = colorCode + "_*_*" + "0800_0800*.jpg";
                        imagepath = Directory.GetFiles(foldpath, restr);
                    }
                    if (imagepath.Length > 0)
                        product.stockimageList.Add(new StockImage(imagepath[0], colorDesc));
                }
            }
        }

        /// <summary>
        /// Removes the success-callback prefix, and the matching catch suffix, that the shop wraps
        /// around some replies: try{modifyItemSuccess({...});}catch(...) becomes {...}. Replies
        /// without a wrapper pass through unchanged.
        /// </summary>
        private string filterStr(string result)
        {
            string strlog = string.Empty;
            strlog = result;
            strlog = strlog.Replace("try{modifyItemPicSuccess(", "");
            strlog = strlog.Replace(");}catch(e1){try{modifyItemPicFail(e1);}catch(e2){}}", "");
            strlog = strlog.Replace("try{modifyItemStateSuccess(", "");
            strlog = strlog.Replace(");}catch(e1){try{modifyItemStateFail(e1);}catch(e2){}}", "");
            strlog = strlog.Replace("try{modifyItemSuccess(", "");
            strlog = strlog.Replace(");}catch(e1){try{modifyItemFail(e1);}catch(e2){}}", "");
            strlog = strlog.Replace("try{modifyItemSuccess(", "");
            strlog = strlog.Replace(");}catch(e1){try{modifyItemFail(e1);}catch(e2){}}", "");
            strlog = strlog.Replace("try{getItemSuccess(", "");
            strlog = strlog.Replace(");}catch(e1){try{getItemFail(e1);}catch(e2){}}", "");
            return strlog;
        }

    }
}
