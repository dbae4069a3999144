/*
 * Keeps a seller's listings on the Paipai open API in step with the local product, category and
 * stock data read through the UnionMallBll business classes. Public entry points take a style ID
 * and build one or more PPITEM objects from local data through one of the GetPPitemS variants.
 * Each item's Paipai item code comes from the stored mapping (LoadSkuIID) or from a getItem search
 * by local code, and the PaiPai* methods then post form fields to modifyItem, addItem,
 * modifyItemPic and related endpoints. The static Paseto* and Paset* methods only assemble those
 * form fields; callers parse the JSON reply and treat an errorCode other than "0" as failure,
 * logging it, mailing it or writing the error log. Download methods walk the seller item list page
 * by page and write SKU states or on-sale stock back to the local store, and successful state
 * changes are stored through GetSku so the local state follows the last confirmed call.
 */
namespace UnionMallSync
{
    #region using
    using System;
    using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Web;
using ImageEit;
    using Tiger.Common;
    using Top.Api;
    using Top.Api.Domain;
    using Top.Api.Request;
    using Top.Api.Response;
using UnionMallBll;
using UnionMallEntity;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VirtualWare;
    #endregion

    /// <summary>
    /// 拍拍 接口
    /// </summary>
    public class PaipaiProduct : Handler, ISyncProduct
    {

        #region interface

        /// <summary>
        /// 下载type类型的SKU
        /// </summary>
        /// <param name="type"></param>
        public void DownloadSku(string type)
        {
            // The type argument is not read. Every call downloads all three item-state lists in
            // this fixed order, and each GetSkus call logs its own end or failure, so an error
            // reply on one list doesn't stop the next.
            GetSkus("10");
            GetSkus("2");
            GetSkus("1");
        }

        /// <summary>
        /// 上传款式
        /// </summary>
        public void UploadProduct()
        {

        }
        /// <summary>
        /// 下载type类型的在架商品
        /// </summary>
        /// <param name="type"></param>
        public void GetOnSaleInvy(string type)
        {
            // Mark the saved on-sale stock for this channel as the last full read; the download
            // saves its rows over it. A failed download leaves it as it was.
            UnionMallBll.UMOnSaleBLL.Instance.CheckOnSaleInvy(PaipaiSetting.UNION_MALL_CHANNELID.ToString());
            // GetOnsalesList returns false only when its first list request reports a non-zero
            // errorCode; an exception from a request or from parsing leaves this method before
            // either clean-up call.
            if (GetOnsalesList("1"))
            {
                // Runs only after GetOnsalesList has gone through every page: rows for items that
                // are no longer on sale are cleared, so they don't survive into CheckOnSaleInvy.
                UnionMallBll.UMOnSaleBLL.Instance.ClearOnSaleInvy(PaipaiSetting.UNION_MALL_CHANNELID.ToString(), "Y");
                UnionMallBll.UMOnSaleBLL.Instance.CheckOnSaleInvy(PaipaiSetting.UNION_MALL_CHANNELID.ToString());
            }
        }

        /// <summary>
        /// Public wrapper for GetStyleIDItem. It returns a Hashtable of listing fields read back
        /// from Paipai, or an empty one when no item code is stored for the style or the platform
        /// reports an error.
        /// </summary>
        public IDictionary GetStylItem(string styleID)
        {
            return GetStyleIDItem(styleID);

        }

        /// <summary>
        /// 根据StyleID修改款式图片
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateImageByProp(string styleID)
        {
        }

        /// <summary>
        /// 根据地址或名修改图片
        /// </summary>
        public void UpdateImageByProp()
        {

        }


        /// <summary>
        /// 更新所有未下柜的款式为免运费
        /// </summary>
        public void FreeShipping()
        {

        }

        /// <summary>
        /// 根据款式更改免运费
        /// </summary>
        /// <param name="styleID"></param>
        public void FreeShipping(string styleID)
        {
            // StyleFreeShipping first refreshes stock and prices through UpdateOnhand, then sets
            // free shipping on the whole-style listing.
            StyleFreeShipping(styleID);
        }

        /// <summary>
        /// 更新所有未下柜的款式为有运费
        /// </summary>
        public void Shipping()
        {

        }

        /// <summary>
        /// 根据款式更改运费
        /// </summary>
        /// <param name="styleID"></param>
        public void Shipping(string styleID)
        {
            // Counterpart of the free-shipping call: stock and prices are refreshed first, then
            // sellerPayFreight 0 is sent together with a fixed freight template for the
            // whole-style listing.
            StyleShipping(styleID);
        }

        /// <summary>
        /// 更新所有的价格
        /// </summary>
        public void UpdatePrice()
        {

        }
        /// <summary>
        /// 根据style更新价格
        /// </summary>
        /// <param name="styleID">款式ID</param>
        public void UpdatePrice(string styleID)
        {
            // Price and stock go out together: PasetoModifyPrice puts each SKU's price into the
            // stockJsonList it sends, so the stock update is also how prices change on Paipai.
            StyleUpdateOnhand_new_all(styleID);
        }
        /// <summary>
        /// 更新所有的库存
        /// </summary>
        public void UpdateOnhand()
        {

        }
        /// <summary>
        /// 根据style更新库存
        /// </summary>
        /// <param name="styleID">款式ID</param>
        public void UpdateOnhand(string styleID)
        {
            // Same path as UpdatePrice(styleID). StyleUpdateOnhand_new_all uploads the style when
            // it has stock but no known Paipai item code, and takes older listings off sale
            // afterwards.
            StyleUpdateOnhand_new_all(styleID);
        }

        /// <summary>
        /// 商品上款
        /// </summary>
        public void UploadProduct(string styleID)
        {
            // Arguments are fre = false, so the listing gets the charged-freight setting, and
            // isupload = true, which is passed on to GetPPitemS_all.
            StyleUpload_all(styleID, false, true);
        }

        /// <summary>
        /// 下载所有的SKU
        /// </summary>
        public void DownloadSku()
        {
            // Same three passes as DownloadSku(string type): items listed under state "10" are
            // stored as "X", items in the other lists as "0" or "1" according to the itemState
            // each one reports.
            GetSkus("10");
            GetSkus("2");
            GetSkus("1");
        }

        /// <summary>
        /// 更新所有款式详情
        /// </summary>
        public void UpdateDesc()
        {

        }

        /// <summary>
        /// 根据styleID更新款式详情
        /// </summary>
        /// <param name="styleID">款式ID</param>
        public void UpdateDesc(string styleID)
        {
            // StyleUpdateDesc runs UpdateOnhand first, so a description change also pushes current
            // stock and prices before the title and description are sent.
            StyleUpdateDesc(styleID);
        }

        /// <summary>
        /// 根据styleID更新款式图片
        /// </summary>
        /// <param name="styleID">款式ID</param>
        public void UpdateImage(string styleID)
        {
            // StyleUpdateImage refreshes stock first, then re-uploads the whole-style images and
            // puts the listing on sale only when its stock total is above zero.
            StyleUpdateImage(styleID);
        }


        /// <summary>
        /// 根据styleID更新类目
        /// </summary>
        /// <param name="styleID">款式ID</param>
        public void UpdateCategory(string styleID)
        {
            // Category and properties share one path: PasetoModifyProperties sends attr,
            // categoryId and classId in the same modifyItem request.
            StyleUpdateProperties(styleID);
        }

        /// <summary>
        /// 根据styleID更新款式属性
        /// </summary>
        /// <param name="styleID">款式ID</param>
        public void UpdateProperties(string styleID)
        {
            // Same call as UpdateCategory; both refresh stock through UpdateOnhand before the
            // properties are sent.
            StyleUpdateProperties(styleID);
        }
        #endregion
        /// <summary>
        /// Looks up the stored Paipai item code for the style without any request, then fetches
        /// that item with getItem. Every string field read from the reply goes through
        /// Tools.Analysis before it is stored. Keys are Title, ID, Price, PicUrl, Status,
        /// validDuration and stockCount, all as strings; the table stays empty when no code is
        /// stored or errorCode is not "0".
        /// </summary>
        private IDictionary GetStyleIDItem(string styleID)
        {
            IDictionary dictStyle = new Hashtable();
            // GetSearchItem reads only the local mapping, so a style never uploaded or never
            // downloaded gives an empty code here and no request is sent.
            string productCode = GetSearchItem(styleID);
            if (!string.IsNullOrEmpty(productCode))
            {
               
                List<FormField> formFieldsItem = new List<FormField>();
                formFieldsItem.Add(new StringField("charset", PaipaiSetting.Charset));
                formFieldsItem.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
                formFieldsItem.Add(new StringField("pureData", PaipaiSetting.PureData));
                formFieldsItem.Add(new StringField("itemCode", productCode));
                string result = string.Empty;
                ApiClient api1 = new ApiClient();
                // This call uses a new ApiClient object rather than the shared PaiPaiApi instance
                // used by the list and search methods.
                result = api1.InvokeOpenApi("http://api.paipai.com/item/getItem.xhtml", formFieldsItem);
                // The reply may come wrapped in a script callback such as getItemSuccess(...);
                // filterStr removes that wrapper so JObject.Parse receives plain JSON.
                result = filterStr(result);

                    JObject jsonGetItem = JObject.Parse(result);
                    // A missing errorCode casts to null and the ToString call then throws, so a
                    // reply without that field ends the method with an exception rather than an
                    // empty table.
                    if (((string)jsonGetItem["errorCode"]).ToString().Trim() == "0")
                    {
                        string title=((string)jsonGetItem["itemName"]).ToString().Trim();
                        title = Tools.Instance.Analysis(title);
                        dictStyle.Add("Title", title);
                        string id = ((string)jsonGetItem["itemCode"]).ToString().Trim(); 
                       id = Tools.Instance.Analysis(id);
                        dictStyle.Add("ID", id);
                        string price = ((string)jsonGetItem["itemPrice"]).ToString().Trim(); 
                       price = Tools.Instance.Analysis(price);
                        dictStyle.Add("Price", price);
                        string piclink = ((string)jsonGetItem["picLink"]).ToString().Trim(); 
                       piclink = Tools.Instance.Analysis(piclink);
                        dictStyle.Add("PicUrl", piclink);
                        string status = ((string)jsonGetItem["itemState"]).ToString().Trim(); 
                       status = Tools.Instance.Analysis(status);
                        dictStyle.Add("Status", status);
                        string validDuration = ((string)jsonGetItem["validDuration"]).ToString().Trim(); 
                       validDuration = Tools.Instance.Analysis(validDuration);
                        dictStyle.Add("validDuration", validDuration);
                        // stockCount is kept as the text Paipai returned; a caller that needs a
                        // number has to parse it.
                        string stockCount = ((string)jsonGetItem["stockCount"]).ToString().Trim(); 
                        stockCount = Tools.Instance.Analysis(stockCount);
                        dictStyle.Add("stockCount", stockCount);
                    }

            }
            return dictStyle;

        }
        /// <summary>
        /// Removes the script callback wrappers that the modifyItemPic, modifyItemState, modifyItem
        /// and getItem endpoints can put around their JSON. Each Replace deletes a literal prefix
        /// or suffix wherever it appears, so a reply without a wrapper passes through unchanged.
        /// Example: try{getItemSuccess({...});}catch(e1){try{getItemFail(e1);}catch(e2){}} becomes
        /// {...}.
        /// </summary>
        private string filterStr(string result)
        {
            string strResult = string.Empty;
            strResult = result;
            strResult = strResult.Replace("try{modifyItemPicSuccess(", "");
            strResult = strResult.Replace(");}catch(e1){try{modifyItemPicFail(e1);}catch(e2){}}", "");
            strResult = strResult.Replace("try{modifyItemStateSuccess(", "");
            strResult = strResult.Replace(");}catch(e1){try{modifyItemStateFail(e1);}catch(e2){}}", "");
            strResult = strResult.Replace("try{modifyItemSuccess(", "");
            strResult = strResult.Replace(");}catch(e1){try{modifyItemFail(e1);}catch(e2){}}", "");
            strResult = strResult.Replace("try{modifyItemSuccess(", "");
            strResult = strResult.Replace(");}catch(e1){try{modifyItemFail(e1);}catch(e2){}}", "");
            strResult = strResult.Replace("try{getItemSuccess(", "");
            strResult = strResult.Replace(");}catch(e1){try{getItemFail(e1);}catch(e2){}}", "");
            return strResult;

        }
        /// <summary>
        /// Downloads the seller's item list for one itemState and writes every listed SKU's state
        /// through UMProductBLL.GetSku. A first request is made only to read errorCode and
        /// countTotal; the items themselves are then fetched in pages of 40. Under state "10" every
        /// item is stored as "X"; otherwise an itemState of IS_FOR_SALE stores "0" and any other
        /// value stores "1".
        /// </summary>
        public void GetSkus(string itemstate)
        {
            Log("PAIPAI开始更新SKU","");
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("format", PaipaiSetting.Format));
            formFields.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("pageSize", "40"));
            // Only errorCode and countTotal are read from this first request, so the page index
            // sent here doesn't affect which items are processed; the loop below requests pages
            // from 1.
            formFields.Add(new StringField("pageIndex", "50"));
            formFields.Add(new StringField("extendInfo", "0"));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("orderType", "0"));
            formFields.Add(new StringField("itemState", itemstate));
            string result = string.Empty;
            // This first reply is parsed without AnalysisPaipai, so it has to be valid JSON as
            // received or JObject.Parse throws and the download stops.
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/sellerSearchItemList.xhtml", formFields);
            // An exception here ends the method after the start log entry, with neither an end nor
            // a failure entry written.
            JObject jsonData = JObject.Parse(result);
            string errorCode = Tools.Instance.Analysis(((string)jsonData["errorCode"]).ToString());
            if (errorCode == "0")
            {
                long Count = long.Parse(Tools.Instance.Analysis(((string)jsonData["countTotal"]).ToString()));
                // Page count is countTotal / 40 + 1 with integer division: 85 items give 2 + 1 = 3
                // pages (40, 40, 5), 80 items also give 3 pages so an exact multiple of 40 sends
                // one extra request, and 0 items still request page 1.
                for (int i = 1; i <= Count / 40 + 1; i++)
                {
                    List<FormField> formFieldsItem = new List<FormField>();
                    formFieldsItem.Add(new StringField("charset", PaipaiSetting.Charset));
                    formFieldsItem.Add(new StringField("format", PaipaiSetting.Format));
                    formFieldsItem.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
                    formFieldsItem.Add(new StringField("pureData", PaipaiSetting.PureData));
                    formFieldsItem.Add(new StringField("pageSize", "40"));
                    formFieldsItem.Add(new StringField("pageIndex", i.ToString()));
                    formFieldsItem.Add(new StringField("extendInfo", "0"));
                    formFieldsItem.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
                    formFieldsItem.Add(new StringField("orderType", "0"));
                    formFieldsItem.Add(new StringField("itemState", itemstate));
                    string result1 = string.Empty;
                    result1 = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/sellerSearchItemList.xhtml", formFieldsItem);
                   // AnalysisPaipai is applied to the whole page reply before parsing; each field
                   // value is still passed through Analysis one by one below.
                   result1 = Tools.Instance.AnalysisPaipai(result1);
                    JObject jsonGetItems = JObject.Parse(result1);
                    // If a page reply has no itemList, the cast gives null and jsonList.Count
                    // throws, stopping the whole download partway through.
                    JArray jsonList = (JArray)jsonGetItems["itemList"];
                    for (int j = 0; j < jsonList.Count; j++)
                    {
                        string styleID = string.Empty;
                        string skuID = string.Empty;
                        string itemState = string.Empty;
                        // Listings built per colour carry a "GIO-" prefix on their local code and
                        // whole-style listings don't; removing it gives the local key in both
                        // cases, since Replace leaves an unprefixed code unchanged.
                        styleID = Tools.Instance.Analysis(((string)jsonList[j]["itemLocalCode"]).ToString());
                        styleID = styleID.Replace("GIO-", "");
                        skuID = Tools.Instance.Analysis(((string)jsonList[j]["itemCode"]).ToString());
                         itemState = Tools.Instance.Analysis(((string)jsonList[j]["itemState"]).ToString());
                        // The method's parameter, the state being listed, decides the "X" case;
                        // the item's own itemState read above decides between "0" and "1" only in
                        // the other lists.
                        if (itemstate == "10")
                        {
                            UnionMallBll.UMProductBLL.Instance.GetSku(PaipaiSetting.UNION_MALL_ID, styleID, skuID, "X");
                            Log("更新SKU:" + styleID + "||" + skuID + "为删除状态（X）", "");
                        }
                        else if (itemState == "IS_FOR_SALE")
                        {
                            UnionMallBll.UMProductBLL.Instance.GetSku(PaipaiSetting.UNION_MALL_ID, styleID, skuID, "0");
                            Log("更新SKU:" + styleID + "||" + skuID + "为上架状态（0）", "");
                        }
                        else
                        {
                            UnionMallBll.UMProductBLL.Instance.GetSku(PaipaiSetting.UNION_MALL_ID, styleID, skuID, "1");
                            Log("更新SKU:" + styleID + "||" + skuID + "为下架状态（1）", "");
                        }

                    }
                }

                // Logged only after every page is done; an exception on any page leaves no end
                // entry for this state.
                Log("PAIPAI更新SKU结束", "");
            }
            else
            {
                Log("PAIPAI更新SKU失败", "F");
            }
        }
        /// <summary>
        /// Variant of GetSkus that stores states through GetSku_paipai, never writes "X", and logs
        /// only the start and the end rather than each SKU. Page counting and the 40-item page size
        /// are the same as in GetSkus.
        /// </summary>
        public void GetSkus2(string itemstate)
        {
            Log("PAIPAI开始更新SKU", "");
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("format", PaipaiSetting.Format));
            formFields.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("pageSize", "40"));
            formFields.Add(new StringField("pageIndex", "50"));
            formFields.Add(new StringField("extendInfo", "0"));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("orderType", "0"));
            formFields.Add(new StringField("itemState", itemstate));
            string result = string.Empty;
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/sellerSearchItemList.xhtml", formFields);
            JObject jsonData = JObject.Parse(result);
            string errorCode = Tools.Instance.Analysis(((string)jsonData["errorCode"]).ToString());
            if (errorCode == "0")
            {
                long Count = long.Parse(Tools.Instance.Analysis(((string)jsonData["countTotal"]).ToString()));
                // Same page arithmetic as GetSkus: countTotal / 40 + 1 requests, starting at page
                // 1.
                for (int i = 1; i <= Count / 40 + 1; i++)
                {
                    List<FormField> formFieldsItem = new List<FormField>();
                    formFieldsItem.Add(new StringField("charset", PaipaiSetting.Charset));
                    formFieldsItem.Add(new StringField("format", PaipaiSetting.Format));
                    formFieldsItem.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
                    formFieldsItem.Add(new StringField("pureData", PaipaiSetting.PureData));
                    formFieldsItem.Add(new StringField("pageSize", "40"));
                    formFieldsItem.Add(new StringField("pageIndex", i.ToString()));
                    formFieldsItem.Add(new StringField("extendInfo", "0"));
                    formFieldsItem.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
                    formFieldsItem.Add(new StringField("orderType", "0"));
                    formFieldsItem.Add(new StringField("itemState", itemstate));
                    string result1 = string.Empty;
                    // The page reply is kept in result and only its AnalysisPaipai output, in
                    // result1, is parsed.
                    result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/sellerSearchItemList.xhtml", formFieldsItem);
                    result1 = Tools.Instance.AnalysisPaipai(result);
                    JObject jsonGetItems = JObject.Parse(result1);
                    JArray jsonList = (JArray)jsonGetItems["itemList"];
                    for (int j = 0; j < jsonList.Count; j++)
                    {
                        string styleID = string.Empty;
                        string skuID = string.Empty;
                        string itemState = string.Empty;
                        styleID = Tools.Instance.Analysis(((string)jsonList[j]["itemLocalCode"]).ToString());
                         styleID = styleID.Replace("GIO-", "");
                        skuID = Tools.Instance.Analysis(((string)jsonList[j]["itemCode"]).ToString());
                        itemState = Tools.Instance.Analysis(((string)jsonList[j]["itemState"]).ToString());
                        // Only the item's own itemState is checked here, whatever list is being
                        // downloaded: IS_FOR_SALE stores "0", anything else "1".
                        if (itemState == "IS_FOR_SALE")
                        {
                            UnionMallBll.UMProductBLL.Instance.GetSku_paipai(PaipaiSetting.UNION_MALL_ID, styleID, skuID, "0");
                        }
                        else
                        {
                            UnionMallBll.UMProductBLL.Instance.GetSku_paipai(PaipaiSetting.UNION_MALL_ID, styleID, skuID, "1");
                        }



                    }
                }

                Log("PAIPAI更新SKU结束", "");
            }
            else
            {
                Log("PAIPAI更新SKU失败", "F");
            }

        }
        //获取在售列表
        public bool GetOnsalesList(string itemstate)
        {
            Log("PAIPAI开始下载在售库存", "");
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("format", PaipaiSetting.Format));
            formFields.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("pageSize", "40"));
            formFields.Add(new StringField("pageIndex", "50"));
            formFields.Add(new StringField("extendInfo", "0"));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("orderType", "0"));
            formFields.Add(new StringField("itemState", itemstate));
            string result = string.Empty;
            // This first request only supplies errorCode and countTotal; the items are read from
            // the page requests in the loop.
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/sellerSearchItemList.xhtml", formFields);
            JObject jsonData = JObject.Parse(result);
            string errorCode = Tools.Instance.Analysis(((string)jsonData["errorCode"]).ToString());
            if (errorCode == "0")
            {
                long Count = long.Parse(Tools.Instance.Analysis(((string)jsonData["countTotal"]).ToString()));
                // Pages are numbered from 1 with 40 items each; countTotal 41 gives 41 / 40 + 1 =
                // 2 requests.
                for (int i = 1; i <= Count / 40 + 1; i++)
                {
                    List<FormField> formFieldsItem = new List<FormField>();
                    formFieldsItem.Add(new StringField("charset", PaipaiSetting.Charset));
                    formFieldsItem.Add(new StringField("format", PaipaiSetting.Format));
                    formFieldsItem.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
                    formFieldsItem.Add(new StringField("pureData", PaipaiSetting.PureData));
                    formFieldsItem.Add(new StringField("pageSize", "40"));
                    formFieldsItem.Add(new StringField("pageIndex", i.ToString()));
                    formFieldsItem.Add(new StringField("extendInfo", "0"));
                    formFieldsItem.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
                    formFieldsItem.Add(new StringField("orderType", "0"));
                    formFieldsItem.Add(new StringField("itemState", itemstate));

                    string result1 = string.Empty;
                    result1 = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/sellerSearchItemList.xhtml", formFieldsItem);
                    result1 = Tools.Instance.AnalysisPaipai(result1);
                    JObject jsonGetItems = JObject.Parse(result1);
                    JArray jsonList = (JArray)jsonGetItems["itemList"];
                    for (int j = 0; j < jsonList.Count; j++)
                    {
                        string styleID = string.Empty;
                        string skuID = string.Empty;
                        string itemState = string.Empty;
                        styleID = Tools.Instance.Analysis(((string)jsonList[j]["itemLocalCode"]).ToString());
                        styleID = styleID.Replace("GIO-", "");
                        skuID = Tools.Instance.Analysis(((string)jsonList[j]["itemCode"]).ToString());
                        itemState = Tools.Instance.Analysis(((string)jsonList[j]["itemState"]).ToString());
                        // Items in any other state are skipped, so no stock is saved for them in
                        // this pass.
                        if (itemState == "IS_FOR_SALE")
                        {
                            // SaveOnsales fetches the item again by its local code as listed,
                            // one extra request per on-sale item.
                            SaveOnsales(Tools.Instance.Analysis(((string)jsonList[j]["itemLocalCode"]).ToString()));
                        }

                    }
                }

                // Reached only after every page has been processed; an exception from any request,
                // parse or save leaves the method without returning a value.
                Log("PAIPAI下载在售库存结束", "");
                return true;
            }
            else
            {
                Log("PAIPAI下载在售库存失败", "F");
                return false;
            }
        }


        /// <summary>
        /// Builds one PPITEM per colour of a style for stock and price updates only: name and
        /// detail_desc are empty and no images are added. styleID must have at least 11 characters,
        /// the style code; a 13-character ID narrows the result to the colour in its last two
        /// characters. Returns null when the style has no default Paipai category or no SKUs
        /// remain, otherwise one item per distinct ColorID.
        /// </summary>
        private List<PPITEM> GetPPitemS_onhand(string styleID,bool isupload=false)
        {
            string category;
            string pricte;
            int maxPrice;
            string title;
            string localcode = string.Empty;
            string desc;
            string customercategory, metclass, attr;
            List<PPITEM> PPItemsS = new List<PPITEM>();

            // GetItemDefaultCategory is called twice, once for the test and once for the value; an
            // empty result becomes "999", which makes this method return null before any other
            // lookup.
            metclass = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) == string.Empty ? "999" : UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (metclass == "999")
            {
                PPItemsS = null;
                return PPItemsS;
            }
            // The customer category string is copied unchanged into each item's custom_class_id.
            category = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            // Original price times 100 with no decimals: 299.00 becomes "29900". This text later
            // becomes market_price through int.Parse.
            pricte = (UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0");
            pricte = pricte.Replace(".00", "");
            desc = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(styleID.Substring(0, 11));
            // maxPrice starts at the style price in cents and is raised below to the highest SKU
            // price of each colour. It is reset to the style price for each colour.
            maxPrice = int.Parse((UnionMallBll.UMProductBLL.Instance.GetstylePrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0"));
            // Starts from the style's stored Paipai properties; the fragments below are added only
            // for exact metaclass values, and the two lines after them are added for every style.
            attr = UnionMallBll.UMPropertyBLL.Instance.GetPaiPaiProductProps(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (metclass == "34512")
            {
                attr += "6FE:80|";
            }
            if (metclass == "202021" || metclass == "202020")
                attr += "2b0:1|";

            if (metclass == "22104")
                attr += "6e:55^6e:SELBEVO|";
            if (metclass == "27605")
                attr += "66:1|4d:1|47:25|";
            if (metclass == "20571")
                attr += "2c74:8|";
            attr += "31:1|30:800|37:1b|30:200000|";
            attr += "794d:26|";
            // SKU rows for the style with stock and timestamps; this builder passes 2 as the third
            // argument, where the whole-style builders and GetPPitemS_catg pass 5.
            List<UmSkun> jsonlist = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID.Substring(0, 11), PaipaiSetting.UNION_MALL_ID, 2);
            // A 13-character ID is style (11) plus colour (2): an ID ending in "05" keeps only
            // SKUs whose ColorID is "05".
            if (styleID.Length == 13)
            {
                string colorID = styleID.Substring(11, 2);
                // Removal runs over a copy because removing from the list being enumerated would
                // make foreach throw InvalidOperationException.
                List<UmSkun> jsonlist2 = new List<UmSkun>(jsonlist);
                foreach (UmSkun s in jsonlist2)
                {
                    if (s.ColorID != colorID)
                    {
                        jsonlist.Remove(s);
                    }
                }
            }
            // Maps each distinct ColorID to the first ColorName seen for it. Hashtable doesn't
            // keep insertion order, so the items built below follow its enumeration order, not the
            // SKU order.
            IDictionary colorDict = new Hashtable();

            foreach (UmSkun s in jsonlist)
            {
                
                string colorID;
                string colorName;
                bool haveFlag = false;
                colorID = s.ColorID;
                colorName = s.ColorName;
                // A key already present sets haveFlag, so later SKUs of the same colour don't
                // replace the stored name and Add never sees a duplicate key.
                foreach (DictionaryEntry d in colorDict)
                {
                    if (d.Key.ToString() == colorID)
                    {
                        haveFlag = true;
                        break;
                    }
                }
                if (!haveFlag)
                    colorDict.Add(colorID, colorName);
            }
            // No SKUs, or none in the requested colour, leave the dictionary empty and the method
            // returns null, so callers treat "no stock rows" the same as "no category".
            if (colorDict.Count > 0)
            {
                foreach (DictionaryEntry de in colorDict)
                {
                    var product = new PPITEM();
                    string colorSizeString = string.Empty;
                    maxPrice = int.Parse((UnionMallBll.UMProductBLL.Instance.GetstylePrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0"));
                    string backOrderDate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(styleID.Substring(0, 11));
                    // Title is always empty in this builder, so the brand checks below always take
                    // the default branch.
                    title = "";
                    product.name = title;
                    // Local code is "GIO-" + the 11-character style + the colour key: 4 + 11 + 2 =
                    // 17 characters. Callers strip the prefix to look up the stored item code and
                    // take the first 15 characters for mail text.
                    product.localCode = "GIO-" + styleID.Substring(0, 11) + de.Key;
                    product.custom_class_id = category;
                    product.arrt = attr;
                    // market_price is the original price in cents parsed from pricte; a value that
                    // isn't a plain integer makes int.Parse throw.
                    product.market_price = int.Parse(pricte);
                    product.metaclass_id = metclass;
                    product.detail_desc = "";
                    if (title.Contains("依衫男童") || title.Contains("依衫女童")) product.properties.Add("品牌", "依衫KID");
                    else if (title.Contains("依衫男装") || title.Contains("依衫女装")) product.properties.Add("品牌", "依衫");
                    else if (title.Contains("依衫BSX男装") || title.Contains("依衫BSX女装")) product.properties.Add("品牌", "依衫BSX");
                    else product.properties.Add("品牌", "依衫");

                    product.properties.Add("货号", product.localCode);
                    product.properties.Add("颜色", de.Value);
                    foreach (UmSkun s in jsonlist)
                    {
                        if (s.ColorID == de.Key.ToString())
                        {
                            // Each SKU's own CN price in cents; the highest one for the colour
                            // becomes the item price. Example: style price 199.00 (19900) with SKU
                            // prices 189.00 and 209.00 gives maxPrice 20900.
                            int stockpaipai = int.Parse((UnionMallBll.UMProductBLL.Instance.GetSkunPrice(PaipaiSetting.UNION_MALL_ID, s.SkunID, "CN") * 100).ToString("f0"));
                            if (maxPrice < stockpaipai) maxPrice = stockpaipai;
                            // The StockItem takes the colour name from the dictionary, not from
                            // the SKU row, so every stock row of one item carries the same colour
                            // text.
                            var stockItem = new StockItem(s.SkunID, de.Value.ToString(), s.SizeName, stockpaipai, (int)s.Onhand, s.TimeStamp);
                            product.stockList.Add(stockItem);
                            // Sizes are joined with "&": sizes S, M and L give "S&M&L" for the
                            // size property.
                            if (colorSizeString.Length != 0) colorSizeString += "&";
                            colorSizeString += s.SizeName;
                        }
                    }
                    // The price sent is the highest SKU price and never below the style price,
                    // because maxPrice started from the style price.
                    product.price = maxPrice;
                    product.properties.Add("尺码", colorSizeString);
                    PPItemsS.Add(product);
                }
            }
            else
            {
                PPItemsS = null;
            }
            return PPItemsS;
        }


        private List<PPITEM> GetPPitemS(string styleID, bool isupload = false)
        {
            string category;
            string pricte;
            int maxPrice;
            string title;
            string localcode = string.Empty;
            string desc;
            string customercategory, metclass, attr;
            List<PPITEM> PPItemsS = new List<PPITEM>();

            // As in the other builders, an empty default category becomes "999" and ends the
            // method with null before any other lookup.
            metclass = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) == string.Empty ? "999" : UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (metclass == "999")
            {
                PPItemsS = null;
                return PPItemsS;
            }
            category = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            // Original price in cents as text; its last two characters are cut off later to give
            // GetTitle the price in whole units.
            pricte = (UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0");
            pricte = pricte.Replace(".00", "");
            desc = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(styleID.Substring(0, 11));
            maxPrice = int.Parse((UnionMallBll.UMProductBLL.Instance.GetstylePrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0"));
            attr = UnionMallBll.UMPropertyBLL.Instance.GetPaiPaiProductProps(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (metclass == "34512")
            {
                attr += "6FE:80|";
            }
            if (metclass == "202021" || metclass == "202020")
                attr += "2b0:1|";

            if (metclass == "22104")
                attr += "6e:55^6e:SELBEVO|";
            if (metclass == "27605")
                attr += "66:1|4d:1|47:25|";
            if (metclass == "20571")
                attr += "2c74:8|";
            // This fragment ends in "|" like the others, so the next fragment can follow
            // directly.
            if (metclass == "243731")
                attr += "51f:1|8ca3:1|";
            // Added for every metaclass, after the category-specific fragments.
            attr += "31:1|30:800|37:1b|30:200000|";
            attr += "794d:26|";
            List<UmSkun> jsonlist = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID.Substring(0, 11), PaipaiSetting.UNION_MALL_ID, 2);
            // Colour filter for 13-character IDs, as in GetPPitemS_onhand.
            if (styleID.Length == 13)
            {
                string colorID = styleID.Substring(11, 2);
                List<UmSkun> jsonlist2 = new List<UmSkun>(jsonlist);
                foreach (UmSkun s in jsonlist2)
                {
                    if (s.ColorID != colorID)
                    {
                        jsonlist.Remove(s);
                    }
                }
            }
            IDictionary colorDict = new Hashtable();

            foreach (UmSkun s in jsonlist)
            {
                string colorID;
                string colorName;
                bool haveFlag = false;
                colorID = s.ColorID;
                colorName = s.ColorName;
                foreach (DictionaryEntry d in colorDict)
                {
                    if (d.Key.ToString() == colorID)
                    {
                        haveFlag = true;
                        break;
                    }
                }
                if (!haveFlag)
                    colorDict.Add(colorID, colorName);
            }
            if (colorDict.Count > 0)
            {
                foreach (DictionaryEntry de in colorDict)
                {
                    var product = new PPITEM();
                    string colorSizeString = string.Empty;
                    // The title lookups run once per colour although they depend only on the
                    // style, so every item of a style gets the same title.
                    title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11), 0, 0);
                    // Titles that are empty or longer than 30 characters are rebuilt from head +
                    // name + the 11-character style code, and if still over 30, from head + name +
                    // the first 8 characters. A head and name of 25 characters give 25 + 1 + 11 =
                    // 37, so the 8-character form (34 characters) is used, which can still be over
                    // 30.
                    if (string.IsNullOrEmpty(title) || title.Length > 30)
                    {
                        
                                 title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(styleID.Substring(0, 11)) + UnionMallBll.UMProductBLL.Instance.GetStyleName(styleID.Substring(0, 11)) + " " + styleID.Substring(0, 11);
                            if(title.Length>30){
                                title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(styleID.Substring(0, 11)) + UnionMallBll.UMProductBLL.Instance.GetStyleName(styleID.Substring(0, 11)) + " " + styleID.Substring(0,8);
                            }
                    }
                    maxPrice = int.Parse((UnionMallBll.UMProductBLL.Instance.GetstylePrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0"));
                    string backOrderDate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(styleID.Substring(0, 11));
                    // GetTitle gets the original and current price in whole units: pricte "29900"
                    // becomes "299", and maxPrice 19950 / 100 becomes "199" by integer division.
                    // maxPrice is still the style price here, before SKU prices raise it. pricte
                    // must have at least two characters or Substring throws.
                    title = Tools.Instance.GetTitle(PaipaiSetting.UNION_MALL_ID, title, pricte.Substring(0, pricte.Length - 2), (maxPrice / 100).ToString(), backOrderDate, styleID.Substring(0, 11));
                    // Description HTML is built per colour from the style description, the colour
                    // key and isupload.
                    string htmlDesc = UnionMallBll.UMProductBLL.GetHtmlDesc(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11), de.Key.ToString(), desc, isupload);
                    product.name = title;
                    product.localCode = "GIO-" + styleID.Substring(0, 11) + de.Key;
                    product.custom_class_id = category;
                    product.arrt = attr;
                    product.market_price = int.Parse(pricte);
                    product.metaclass_id = metclass;
                    product.detail_desc = htmlDesc;
                    // The brand property is chosen from keywords in the final title; a title with
                    // none of them gets the default brand.
                    if (title.Contains("依衫男童") || title.Contains("依衫女童")) product.properties.Add("品牌", "依衫KID");
                    else if (title.Contains("依衫男装") || title.Contains("依衫女装")) product.properties.Add("品牌", "依衫");
                    else if (title.Contains("依衫BSX男装") || title.Contains("依衫BSX女装")) product.properties.Add("品牌", "依衫BSX");
                    else product.properties.Add("品牌", "依衫");

                    product.properties.Add("货号", product.localCode);
                    product.properties.Add("颜色", de.Value);
                    foreach (UmSkun s in jsonlist)
                    {
                        if (s.ColorID == de.Key.ToString())
                        {
                            int stockpaipai = int.Parse((UnionMallBll.UMProductBLL.Instance.GetSkunPrice(PaipaiSetting.UNION_MALL_ID, s.SkunID, "CN") * 100).ToString("f0"));
                            if (maxPrice < stockpaipai) maxPrice = stockpaipai;
                            var stockItem = new StockItem(s.SkunID, de.Value.ToString(), s.SizeName, stockpaipai, (int)s.Onhand, s.TimeStamp);
                            product.stockList.Add(stockItem);
                            if (colorSizeString.Length != 0) colorSizeString += "&";
                            colorSizeString += s.SizeName;
                        }
                    }
                    product.price = maxPrice;
                    product.properties.Add("尺码", colorSizeString);
                    // Images are picked by AddProductImage, which uses the style's default colour
                    // rather than this colour key, so every colour gets the same images.
                    AddProductImage(product, styleID.Substring(0, 11), de.Key.ToString());
                    PPItemsS.Add(product);
                }
            }
            else
            {
                PPItemsS = null;
            }
            return PPItemsS;
        }

        /// <summary>
        /// Builds a single PPITEM for the whole style, with every colour and size as a stock row,
        /// for uploads and listing-wide edits. Its localCode is the bare 11-character style code
        /// with no "GIO-" prefix. It extends the customer category, appends the required properties
        /// for the metaclass, builds the description through MALLHTML.WS and attaches both main and
        /// per-colour stock images. Returns null only when the style has no default category.
        /// </summary>
        private List<PPITEM> GetPPitemS_all(string styleID, bool isupload = true)
        {
            string category;
            string pricte;
            int maxPrice;
            string title;
            string localcode = string.Empty;
            string desc;
            string customercategory, metclass, attr;
            List<PPITEM> PPItemsS = new List<PPITEM>();

            metclass = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) == string.Empty ? "999" : UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (metclass == "999")
            {
                PPItemsS = null;
                return PPItemsS;
            }
            category = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            // The category string is extended with a trailing "156," entry, and the whole string
            // is sent as categoryId.
            category += "156,";
            pricte = (UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0");
            pricte = pricte.Replace(".00", "");
            maxPrice = int.Parse((UnionMallBll.UMProductBLL.Instance.GetstylePrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0"));
            attr = UnionMallBll.UMPropertyBLL.Instance.GetPaiPaiProductProps(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            // Required properties for the metaclass come from UMPropertyBLL, taking the place of
            // the hard-coded per-metaclass fragments used by the per-colour builders.
            string mustattr = UnionMallBll.UMPropertyBLL.Instance.GetPaiPaiMustProductProps(metclass, styleID);
            attr = attr + mustattr;
            // No colour filter is applied after this read, so a 13-character styleID still yields
            // every colour of the style.
            List<UmSkun> jsonlist = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID.Substring(0, 11), PaipaiSetting.UNION_MALL_ID, 5);
            IDictionary colorDict = new Hashtable();
            
            var product = new PPITEM();
            string colorSizeString = string.Empty;
            // Title rules are the same as in GetPPitemS: the special title, else head + name +
            // 11-character code, else head + name + 8-character prefix when longer than 30.
            title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11), 0, 0);
            if (string.IsNullOrEmpty(title) || title.Length > 30)
            {

                title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(styleID.Substring(0, 11)) + UnionMallBll.UMProductBLL.Instance.GetStyleName(styleID.Substring(0, 11)) + " " + styleID.Substring(0, 11);
                if (title.Length > 30)
                {
                    title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(styleID.Substring(0, 11)) + UnionMallBll.UMProductBLL.Instance.GetStyleName(styleID.Substring(0, 11)) + " " + styleID.Substring(0, 8);
                }
            }
            string backOrderDate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(styleID.Substring(0, 11));
            // maxPrice is the style price here; SKU prices only raise it in the loop below, after
            // the title is fixed.
            title = Tools.Instance.GetTitle(PaipaiSetting.UNION_MALL_ID, title, pricte.Substring(0, pricte.Length - 2), (maxPrice / 100).ToString(), backOrderDate, styleID.Substring(0, 11));
            UnionMallSync.MALLHTML.WS wsHtml = new UnionMallSync.MALLHTML.WS();
            // The description comes from the MALLHTML web service client rather than from
            // GetHtmlDesc, which the per-colour builders use.
            desc = wsHtml.GetHtml(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11), "");
            product.name = title;
            // Whole-style listings use the bare style code, so callers' Replace("GIO-", "") leaves
            // it unchanged and LoadSkuIID looks it up by style code.
            product.localCode = styleID.Substring(0, 11);
            product.custom_class_id = category;
            product.arrt = attr;
            product.market_price = int.Parse(pricte);
            product.metaclass_id = metclass;
            product.detail_desc = desc;
            if (title.Contains("依衫男童") || title.Contains("依衫女童")) product.properties.Add("品牌", "依衫KID");
            else if (title.Contains("依衫男装") || title.Contains("依衫女装")) product.properties.Add("品牌", "依衫");
            else if (title.Contains("依衫BSX男装") || title.Contains("依衫BSX女装")) product.properties.Add("品牌", "依衫BSX");
            else product.properties.Add("品牌", "依衫");

            product.properties.Add("货号", product.localCode);
            // An empty SKU list still produces one item, with no stock rows and an empty size
            // property, so this builder returns a list even for a style with no stock.
            foreach (UmSkun s in jsonlist)
            {
                int stockpaipai = int.Parse((UnionMallBll.UMProductBLL.Instance.GetSkunPrice(PaipaiSetting.UNION_MALL_ID, s.SkunID, "CN") * 100).ToString("f0"));
                if (maxPrice < stockpaipai) maxPrice = stockpaipai;
                // Colour text is ColorID followed by ColorName, so two colours that share a name
                // still get different colour text in the stock attributes.
                var stockItem = new StockItem(s.SkunID, s.ColorID+ s.ColorName, s.SizeName, stockpaipai, (int)s.Onhand, s.TimeStamp);
                product.stockList.Add(stockItem);
                if (colorSizeString.Length != 0) colorSizeString += "&";
                // Sizes of all colours are joined with "&", so a size shared by two colours
                // appears twice: two colours in S and M give "S&M&S&M".
                colorSizeString += s.SizeName;
            }
            product.price = maxPrice;
            product.properties.Add("尺码", colorSizeString);
            // Passing "*" doesn't widen the search: AddProductImage replaces the colour with the
            // style's default colour.
            AddProductImage(product, styleID.Substring(0, 11), "*");
            // Looks up one stock image per colour from the stock rows just added, so it must run
            // after the loop above.
            AddProductStockImage(product);
            PPItemsS.Add(product);
            return PPItemsS;
        }

        /// <summary>
        /// Same whole-style item as GetPPitemS_all but for stock, price and status work: title and
        /// description stay empty and no HTML is fetched, while images and stock images are still
        /// attached. Used by StyleUpdateOnhand_new_all, StyleUpdateImage_new and updateFproperties.
        /// </summary>
        private List<PPITEM> GetPPitemS_all_onhand(string styleID, bool isupload = true)
        {
            string category;
            string pricte;
            int maxPrice;
            string title;
            string localcode = string.Empty;
            string desc;
            string customercategory, metclass, attr;
            List<PPITEM> PPItemsS = new List<PPITEM>();

            metclass = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) == string.Empty ? "999" : UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (metclass == "999")
            {
                PPItemsS = null;
                return PPItemsS;
            }
            category = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
               pricte = (UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0");
            pricte = pricte.Replace(".00", "");
            desc = "";
            maxPrice = int.Parse((UnionMallBll.UMProductBLL.Instance.GetstylePrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0"));
            attr = UnionMallBll.UMPropertyBLL.Instance.GetPaiPaiProductProps(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            string mustattr = UnionMallBll.UMPropertyBLL.Instance.GetPaiPaiMustProductProps(metclass, styleID);
            attr = attr + mustattr;
            List<UmSkun> jsonlist = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID.Substring(0, 11), PaipaiSetting.UNION_MALL_ID, 5);
            
            var product = new PPITEM();
            string colorSizeString = string.Empty;
            string backOrderDate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(styleID.Substring(0, 11));
            // With an empty title the brand checks below always take the default branch.
            title = "";
             
            desc = "";
            product.name = title;
            product.localCode = styleID.Substring(0, 11);
            product.custom_class_id = category;
            product.arrt = attr;
            product.market_price = int.Parse(pricte);
            product.metaclass_id = metclass;
            product.detail_desc = desc;
            if (title.Contains("依衫男童") || title.Contains("依衫女童")) product.properties.Add("品牌", "依衫KID");
            else if (title.Contains("依衫男装") || title.Contains("依衫女装")) product.properties.Add("品牌", "依衫");
            else if (title.Contains("依衫BSX男装") || title.Contains("依衫BSX女装")) product.properties.Add("品牌", "依衫BSX");
            else product.properties.Add("品牌", "依衫");

            product.properties.Add("货号", product.localCode);
            foreach (UmSkun s in jsonlist)
            {
                int stockpaipai = int.Parse((UnionMallBll.UMProductBLL.Instance.GetSkunPrice(PaipaiSetting.UNION_MALL_ID, s.SkunID, "CN") * 100).ToString("f0"));
                if (maxPrice < stockpaipai) maxPrice = stockpaipai;
                var stockItem = new StockItem(s.SkunID, s.ColorID + s.ColorName, s.SizeName, stockpaipai, (int)s.Onhand, s.TimeStamp);
                product.stockList.Add(stockItem);
                if (colorSizeString.Length != 0) colorSizeString += "&";
                colorSizeString += s.SizeName;
            }
            product.price = maxPrice;
            product.properties.Add("尺码", colorSizeString);
            // Images are still collected because StyleUpdateOnhand_new_all and
            // StyleUpdateImage_new upload them from this item.
            AddProductImage(product, styleID.Substring(0, 11), "*");
            AddProductStockImage(product);
            PPItemsS.Add(product);
            return PPItemsS;
        }
        /// <summary>
        /// Per-colour builder that leaves out the stored style properties: attr holds only the
        /// metaclass fragments and the fixed tail, and metaclass 20571 gets a longer fragment than
        /// in the other builders. It sets name, properties, stock rows and images, but not price,
        /// detail_desc or the GetTitle additions.
        /// </summary>
        private List<PPITEM> GetPPitemS_free(string styleID, bool isupload = false)
        {
            string category;
            string pricte;
            int maxPrice;
            string title;
            string localcode = string.Empty;
            string desc;
            string customercategory, metclass, attr;
            List<PPITEM> PPItemsS = new List<PPITEM>();

            metclass = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) == string.Empty ? "999" : UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (metclass == "999")
            {
                PPItemsS = null;
                return PPItemsS;
            }
            category = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            pricte = (UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0");
            pricte = pricte.Replace(".00", "");
            // attr starts empty instead of from GetPaiPaiProductProps.
            attr = "";
            if (metclass == "34512")
            {
                attr += "6FE:80|";
            }
            if (metclass == "202021" || metclass == "202020")
                attr += "2b0:1|";

            if (metclass == "22104")
                attr += "6e:55^6e:SELBEVO|";
            if (metclass == "27605")
                attr += "66:1|4d:1|47:25|";
            if (metclass == "20571")
                attr += "2c74:8|37:42^37:SELBEVO|";
            if (metclass == "243731")
                attr += "51f:1|8ca3:1|";
            attr += "31:1|30:800|37:1b|30:200000|";
            attr += "794d:26|";
            List<UmSkun> jsonlist = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID.Substring(0, 11), PaipaiSetting.UNION_MALL_ID, 2);
            if (styleID.Length == 13)
            {
                string colorID = styleID.Substring(11, 2);
                List<UmSkun> jsonlist2 = new List<UmSkun>(jsonlist);
                foreach (UmSkun s in jsonlist2)
                {
                    if (s.ColorID != colorID)
                    {
                        jsonlist.Remove(s);
                    }
                }
            }
            IDictionary colorDict = new Hashtable();

            foreach (UmSkun s in jsonlist)
            {
                string colorID;
                string colorName;
                bool haveFlag = false;
                colorID = s.ColorID;
                colorName = s.ColorName;
                foreach (DictionaryEntry d in colorDict)
                {
                    if (d.Key.ToString() == colorID)
                    {
                        haveFlag = true;
                        break;
                    }
                }
                if (!haveFlag)
                    colorDict.Add(colorID, colorName);
            }
            if (colorDict.Count > 0)
            {
                foreach (DictionaryEntry de in colorDict)
                {
                    var product = new PPITEM();
                    string colorSizeString = string.Empty;
                    // Title is built per colour with the same 30-character rules, but GetTitle is
                    // not applied in this builder.
                    title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11), 0, 0);
                    if (string.IsNullOrEmpty(title) || title.Length > 30)
                    {
                        title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(styleID.Substring(0, 11)) + UnionMallBll.UMProductBLL.Instance.GetStyleName(styleID.Substring(0, 11)) + " " + styleID.Substring(0, 11);
                        if (title.Length > 30)
                        {
                            title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(styleID.Substring(0, 11)) + UnionMallBll.UMProductBLL.Instance.GetStyleName(styleID.Substring(0, 11)) + " " + styleID.Substring(0, 8);
                        }
                    }
                    product.name = title;
                    product.localCode = "GIO-" + styleID.Substring(0, 11) + de.Key;
                    product.custom_class_id = category;
                    product.arrt = attr;
                    product.market_price = int.Parse(pricte);
                    product.metaclass_id = metclass;
                    if (title.Contains("依衫男童") || title.Contains("依衫女童")) product.properties.Add("品牌", "依衫KID");
                    else if (title.Contains("依衫男装") || title.Contains("依衫女装")) product.properties.Add("品牌", "依衫");
                    else if (title.Contains("依衫BSX男装") || title.Contains("依衫BSX女装")) product.properties.Add("品牌", "依衫BSX");
                    else product.properties.Add("品牌", "依衫");

                    product.properties.Add("货号", product.localCode);
                    product.properties.Add("颜色", de.Value);
                    foreach (UmSkun s in jsonlist)
                    {
                        if (s.ColorID == de.Key.ToString())
                        {
                            // SKU prices go into the stock rows, but no maximum is taken and
                            // product.price is left unset in this builder.
                            int stockpaipai = int.Parse((UnionMallBll.UMProductBLL.Instance.GetSkunPrice(PaipaiSetting.UNION_MALL_ID, s.SkunID, "CN") * 100).ToString("f0"));
                            var stockItem = new StockItem(s.SkunID, de.Value.ToString(), s.SizeName, stockpaipai, (int)s.Onhand, s.TimeStamp);
                            product.stockList.Add(stockItem);
                            if (colorSizeString.Length != 0) colorSizeString += "&";
                            colorSizeString += s.SizeName;
                        }
                    }
                    product.properties.Add("尺码", colorSizeString);
                    AddProductImage(product, styleID.Substring(0, 11), de.Key.ToString());
                    PPItemsS.Add(product);
                }
            }
            else
            {
                PPItemsS = null;
            }
            return PPItemsS;
        }

        /// <summary>
        /// Per-colour builder for description and image work: each item has local code, category,
        /// attributes, metaclass, the per-colour HTML description and images, with no stock rows,
        /// title or prices. StyleUpdateDesc3 uses it together with PaiPaiModifyDesc2, which sends
        /// only the description.
        /// </summary>
        private List<PPITEM> GetPPitemS_pic(string styleID, bool isupload = false)
        {
            string category;
            string desc;
            string customercategory, metclass, attr;
            List<PPITEM> PPItemsS = new List<PPITEM>();

            metclass = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) == string.Empty ? "999" : UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (metclass == "999")
            {
                PPItemsS = null;
                return PPItemsS;
            }
            category = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            desc = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(styleID.Substring(0, 11));
            attr = UnionMallBll.UMPropertyBLL.Instance.GetPaiPaiProductProps(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (metclass == "34512")
            {
                attr += "6FE:80|";
            }
            if (metclass == "202021" || metclass == "202020")
                attr += "2b0:1|";

            if (metclass == "22104")
                attr += "6e:55^6e:SELBEVO|";
            if (metclass == "27605")
                attr += "66:1|4d:1|47:25|";
            if (metclass == "20571")
                attr += "2c74:8|";
            if (metclass == "243731")
                attr += "51f:1|8ca3:1|";
            attr += "31:1|30:800|37:1b|30:200000|";
            attr += "794d:26|";
            // SKU rows are read only to find the colours; none of them become stock rows on the
            // items.
            List<UmSkun> jsonlist = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID.Substring(0, 11), PaipaiSetting.UNION_MALL_ID, 2);
            if (styleID.Length == 13)
            {
                string colorID = styleID.Substring(11, 2);
                List<UmSkun> jsonlist2 = new List<UmSkun>(jsonlist);
                foreach (UmSkun s in jsonlist2)
                {
                    if (s.ColorID != colorID)
                    {
                        jsonlist.Remove(s);
                    }
                }
            }
            IDictionary colorDict = new Hashtable();

            foreach (UmSkun s in jsonlist)
            {
                string colorID;
                string colorName;
                bool haveFlag = false;
                colorID = s.ColorID;
                colorName = s.ColorName;
                foreach (DictionaryEntry d in colorDict)
                {
                    if (d.Key.ToString() == colorID)
                    {
                        haveFlag = true;
                        break;
                    }
                }
                if (!haveFlag)
                    colorDict.Add(colorID, colorName);
            }
            if (colorDict.Count > 0)
            {
                foreach (DictionaryEntry de in colorDict)
                {
                    var product = new PPITEM();
                    string colorSizeString = string.Empty;
                    // isupload is passed through to GetHtmlDesc; the description is the only field
                    // here that depends on it.
                    string htmlDesc = UnionMallBll.UMProductBLL.GetHtmlDesc(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11), de.Key.ToString(), desc, isupload);
                    product.localCode = "GIO-" + styleID.Substring(0, 11) + de.Key;
                    product.custom_class_id = category;
                    product.arrt = attr;
                    product.metaclass_id = metclass;
                    product.detail_desc = htmlDesc;
                    // As in the other builders, the images follow the style's default colour, not
                    // this colour key.
                    AddProductImage(product, styleID.Substring(0, 11), de.Key.ToString());
                    PPItemsS.Add(product);
                }
            }
            else
            {
                PPItemsS = null;
            }
            return PPItemsS;
        }
        /// <summary>
        /// Same as GetPPitemS_pic but with an empty description, so the items carry codes,
        /// category, attributes and images only.
        /// </summary>
        private List<PPITEM> GetPPitemS_pic_only(string styleID, bool isupload = false)
        {
            string category;
            string desc;
            string customercategory, metclass, attr;
            List<PPITEM> PPItemsS = new List<PPITEM>();

            metclass = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) == string.Empty ? "999" : UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (metclass == "999")
            {
                PPItemsS = null;
                return PPItemsS;
            }
            category = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            desc = "";
            attr = UnionMallBll.UMPropertyBLL.Instance.GetPaiPaiProductProps(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (metclass == "34512")
            {
                attr += "6FE:80|";
            }
            if (metclass == "202021" || metclass == "202020")
                attr += "2b0:1|";

            if (metclass == "22104")
                attr += "6e:55^6e:SELBEVO|";
            if (metclass == "27605")
                attr += "66:1|4d:1|47:25|";
            if (metclass == "20571")
                attr += "2c74:8|";
            if (metclass == "243731")
                attr += "51f:1|8ca3:1|";
            attr += "31:1|30:800|37:1b|30:200000|";
            attr += "794d:26|";
            List<UmSkun> jsonlist = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID.Substring(0, 11), PaipaiSetting.UNION_MALL_ID, 2);
            if (styleID.Length == 13)
            {
                string colorID = styleID.Substring(11, 2);
                List<UmSkun> jsonlist2 = new List<UmSkun>(jsonlist);
                foreach (UmSkun s in jsonlist2)
                {
                    if (s.ColorID != colorID)
                    {
                        jsonlist.Remove(s);
                    }
                }
            }
            IDictionary colorDict = new Hashtable();

            foreach (UmSkun s in jsonlist)
            {
                string colorID;
                string colorName;
                bool haveFlag = false;
                colorID = s.ColorID;
                colorName = s.ColorName;
                foreach (DictionaryEntry d in colorDict)
                {
                    if (d.Key.ToString() == colorID)
                    {
                        haveFlag = true;
                        break;
                    }
                }
                if (!haveFlag)
                    colorDict.Add(colorID, colorName);
            }
            if (colorDict.Count > 0)
            {
                foreach (DictionaryEntry de in colorDict)
                {
                    var product = new PPITEM();
                    string colorSizeString = string.Empty;
                    desc = "";
                    product.localCode = "GIO-" + styleID.Substring(0, 11) + de.Key;
                    product.custom_class_id = category;
                    product.arrt = attr;
                    product.metaclass_id = metclass;
                    product.detail_desc = desc;
                    AddProductImage(product, styleID.Substring(0, 11), de.Key.ToString());
                    PPItemsS.Add(product);
                }
            }
            else
            {
                PPItemsS = null;
            }
            return PPItemsS;
        }
        /// <summary>
        /// Per-colour builder like GetPPitemS with an empty description and no metaclass-243731
        /// fragment. It reads SKUs with 5 as the third argument instead of 2 and appends the fixed
        /// tail in a different order.
        /// </summary>
        private List<PPITEM> GetPPitemS_catg(string styleID, bool isupload = false)
        {
            string category;
            string pricte;
            int maxPrice;
            string title;
            string localcode = string.Empty;
            string desc;
            string customercategory, metclass, attr;
            List<PPITEM> PPItemsS = new List<PPITEM>();

            metclass = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) == string.Empty ? "999" : UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (metclass == "999")
            {
                PPItemsS = null;
                return PPItemsS;
            }
            category = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            pricte = (UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0");
            pricte = pricte.Replace(".00", "");
            desc = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(styleID.Substring(0, 11));
            maxPrice = int.Parse((UnionMallBll.UMProductBLL.Instance.GetstylePrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0"));
            attr = UnionMallBll.UMPropertyBLL.Instance.GetPaiPaiProductProps(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11));
            if (metclass == "34512")
            {
                attr += "6FE:80|";
            }
            if (metclass == "202021" || metclass == "202020")
                attr += "2b0:1|";

            if (metclass == "22104")
                attr += "6e:55^6e:SELBEVO|";
            if (metclass == "27605")
                attr += "66:1|4d:1|47:25|";
            if (metclass == "20571")
                attr += "2c74:8|";
            attr += "31:1|30:800|37:1b|";
                attr += "794d:26|30:200000|";
            // Third argument 5, as in the whole-style builders, but the result is still split per
            // colour below.
            List<UmSkun> jsonlist = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID.Substring(0, 11), PaipaiSetting.UNION_MALL_ID, 5);
            if (styleID.Length == 13)
            {
                string colorID = styleID.Substring(11, 2);
                List<UmSkun> jsonlist2 = new List<UmSkun>(jsonlist);
                foreach (UmSkun s in jsonlist2)
                {
                    if (s.ColorID != colorID)
                    {
                        jsonlist.Remove(s);
                    }
                }
            }
            IDictionary colorDict = new Hashtable();

            foreach (UmSkun s in jsonlist)
            {
                string colorID;
                string colorName;
                bool haveFlag = false;
                colorID = s.ColorID;
                colorName = s.ColorName;
                foreach (DictionaryEntry d in colorDict)
                {
                    if (d.Key.ToString() == colorID)
                    {
                        haveFlag = true;
                        break;
                    }
                }
                if (!haveFlag)
                    colorDict.Add(colorID, colorName);
            }
            if (colorDict.Count > 0)
            {
                foreach (DictionaryEntry de in colorDict)
                {
                    var product = new PPITEM();
                    string colorSizeString = string.Empty;
                    title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11), 0, 0);
                    if (string.IsNullOrEmpty(title) || title.Length > 30)
                    {
                        title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(styleID.Substring(0, 11)) + UnionMallBll.UMProductBLL.Instance.GetStyleName(styleID.Substring(0, 11)) + " " + styleID.Substring(0, 11);
                        if (title.Length > 30)
                        {
                            title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(styleID.Substring(0, 11)) + UnionMallBll.UMProductBLL.Instance.GetStyleName(styleID.Substring(0, 11)) + " " + styleID.Substring(0, 8);
                        }
                    }
                    maxPrice = int.Parse((UnionMallBll.UMProductBLL.Instance.GetstylePrice(PaipaiSetting.UNION_MALL_ID, styleID.Substring(0, 11)) * 100).ToString("f0"));
                    string backOrderDate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(styleID.Substring(0, 11));
                    // Same GetTitle inputs as GetPPitemS: the original price without its last two
                    // digits and the style price in whole units.
                    title = Tools.Instance.GetTitle(PaipaiSetting.UNION_MALL_ID, title, pricte.Substring(0, pricte.Length - 2), (maxPrice / 100).ToString(), backOrderDate, styleID.Substring(0, 11));
                    product.name = title;
                    product.localCode = "GIO-" + styleID.Substring(0, 11) + de.Key;
                    product.custom_class_id = category;
                    product.arrt = attr;
                    product.market_price = int.Parse(pricte);
                    product.metaclass_id = metclass;
                    // Description left empty, so updates built from these items carry no HTML.
                    product.detail_desc = string.Empty;
                    if (title.Contains("依衫男童") || title.Contains("依衫女童")) product.properties.Add("品牌", "依衫KID");
                    else if (title.Contains("依衫男装") || title.Contains("依衫女装")) product.properties.Add("品牌", "依衫");
                    else if (title.Contains("依衫BSX男装") || title.Contains("依衫BSX女装")) product.properties.Add("品牌", "依衫BSX");
                    else product.properties.Add("品牌", "依衫");

                    product.properties.Add("货号", product.localCode);
                    product.properties.Add("颜色", de.Value);
                    foreach (UmSkun s in jsonlist)
                    {
                        if (s.ColorID == de.Key.ToString())
                        {
                            int stockpaipai = int.Parse((UnionMallBll.UMProductBLL.Instance.GetSkunPrice(PaipaiSetting.UNION_MALL_ID, s.SkunID, "CN") * 100).ToString("f0"));
                            if (maxPrice < stockpaipai) maxPrice = stockpaipai;
                            var stockItem = new StockItem(s.SkunID, de.Value.ToString(), s.SizeName, stockpaipai, (int)s.Onhand, s.TimeStamp);
                            product.stockList.Add(stockItem);
                            if (colorSizeString.Length != 0) colorSizeString += "&";
                            colorSizeString += s.SizeName;
                        }
                    }
                    product.price = maxPrice;
                    product.properties.Add("尺码", colorSizeString);
                    AddProductImage(product, styleID.Substring(0, 11), de.Key.ToString());
                    PPItemsS.Add(product);
                }
            }
            else
            {
                PPItemsS = null;
            }
            return PPItemsS;
        }
        /// <summary>
        /// 更新库存
        /// </summary>
        /// <param name="styleID"></param>
        private void StyleUpdateOnhand(string styleID)
        {
            // paipaicheckCZ decides whether the whole-style listing is uploaded first: "0" runs
            // StyleUpload_all with free shipping, "2" with charged freight, and any other value
            // skips it. The per-colour items built next are then handled separately.
            switch (UnionMallBll.UMProductBLL.Instance.paipaicheckCZ(PaipaiSetting.UNION_MALL_ID, styleID))
            {
                case "0":
                    StyleUpload_all(styleID, true, true);
                    break;
                case "2":
                    StyleUpload_all(styleID, false, false);
                    break;
            }
            // Per-colour items from GetPPitemS; each is matched to its stored item code by its
            // local code without the "GIO-" prefix.
            List<PPITEM> PPItemsS = GetPPitemS(styleID);
            List<string> proSKU = new List<string>();
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {                                 
                        // A metaclass in this list is reported by mail and ends the loop with
                        // break, so the remaining colours of the style are not processed either.
                        if (item.metaclass_id == "34503" || item.metaclass_id == "27597" || item.metaclass_id == "34504" || item.metaclass_id == "999")
                        {
                            var sb1 = new StringBuilder();
                            sb1.AppendLine("<span>" + "拍拍 运行StyleUpdateOnhand方法 更新时出错:");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("出错信息: 该款式在EO的CATALOG中没有选择正确的“拍拍标准”");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("出错码:4097");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("详细参数: ");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("商品名称: " + item.name);
                            sb1.AppendLine("</br>");
                            // Substring(0, 15) needs a local code of at least 15 characters;
                            // per-colour codes have 17 (prefix 4 + style 11 + colour 2).
                            sb1.AppendLine("商品SKU: " + item.localCode.Substring(0, 15));
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("操作人: " + Environment.UserName);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("操作机号: " + Environment.MachineName);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                            Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                            Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍 " + item.localCode.Substring(0, 15) + "的款式没有选择正确的CATALOG", sb1.ToString());
                            break;
                        }
                                              
                        #region EO获取修改                                              
                       
                        // An empty code means no stored Paipai item for this colour; such a colour
                        // is added as a new item only when its stock total is above zero.
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                        {
                            int tempInt = 0;
                            for (int i = 0; i < item.stockList.Count; i++)
                            {
                                tempInt = tempInt + item.stockList[i].Stock;
                            }
                            if (tempInt > 0)
                                paipaiAddItem(item);
                        }
                        else
                        {
                                int tempInt = 0;
                                for (int i = 0; i < item.stockList.Count; i++)
                                {
                                    tempInt = tempInt + item.stockList[i].Stock;
                                }
                                if (tempInt > 0)
                                {
                                    // Stock and prices are sent first, then the state: IS_FOR_SALE
                                    // when the colour has stock, IS_IN_STORE when it sums to zero.
                                    PaiPaiModifyStock(item);
                                    PaiPaiModifyProductStatus(item.productCode, "IS_FOR_SALE", item.localCode.Replace("GIO-", ""));

                                }
                                else
                                {
                                    PaiPaiModifyStock(item);
                                    PaiPaiModifyProductStatus(item.productCode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));
                                }
                                #endregion
                           
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Stock-only update per colour built by GetPPitemS_onhand, with no title, description or
        /// images. A colour with stock but no stored item code is handed to StyleUpdateOnhand for
        /// the 11-character style, which may upload it and then runs its own per-colour loop; the
        /// other colours get stock, prices and a state that follows their stock total.
        /// </summary>
        public void StyleUpdateOnhand_new(string styleID)
        {
            List<PPITEM> PPItemsS = GetPPitemS_onhand(styleID);
            List<string> proSKU = new List<string>();
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                        // A metaclass in this list is mailed and break ends the loop, skipping the
                        // remaining colours.
                        if (item.metaclass_id == "34503" || item.metaclass_id == "27597" || item.metaclass_id == "34504" || item.metaclass_id == "999")
                        {
                            var sb1 = new StringBuilder();
                            sb1.AppendLine("<span>" + "拍拍 运行更新库存厉害方法 更新时出错:");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("出错信息: 该款式在EO的CATALOG中没有选择正确的“拍拍标准”");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("出错码:4097");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("详细参数: ");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("商品名称: " + item.name);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("商品SKU: " + item.localCode.Substring(0, 15));
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("操作人: " + Environment.UserName);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("操作机号: " + Environment.MachineName);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                            Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                            Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍 " + item.localCode.Substring(0, 15) + "的款式没有选择正确的CATALOG", sb1.ToString());
                            break;
                        }

                        #region EO获取修改

                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                        {
                            int tempInt = 0;
                            for (int i = 0; i < item.stockList.Count; i++)
                            {
                                tempInt = tempInt + item.stockList[i].Stock;
                            }
                            // The local code without "GIO-", trimmed, has 13 characters; its first
                            // 11 are the style, so the whole style is reprocessed once for every
                            // colour that reaches this branch.
                            if (tempInt > 0)
                                StyleUpdateOnhand(item.localCode.Replace("GIO-", "").Trim().Substring(0, 11));
                        }
                        else
                        {
                            int tempInt = 0;
                            for (int i = 0; i < item.stockList.Count; i++)
                            {
                                tempInt = tempInt + item.stockList[i].Stock;
                            }
                            if (tempInt > 0)
                            {
                                PaiPaiModifyStock(item);
                                PaiPaiModifyProductStatus(item.productCode, "IS_FOR_SALE", item.localCode.Replace("GIO-", ""));

                            }
                            else
                            {
                                PaiPaiModifyStock(item);
                                PaiPaiModifyProductStatus(item.productCode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));
                            }
                            #endregion

                        }
                    }
                }
            }
        }

 
 

        /// <summary>
        /// 更新库存
        /// </summary>
        /// <param name="styleID"></param>
        public void StyleUpdateOnhand_new_all(string styleID)
        {
         // Main stock and price path behind UpdateOnhand and UpdatePrice, working on the single
         // whole-style item. Its Paipai code comes from the stored map or a getItem search on the
         // local code. With no code and some stock the style is uploaded; with a code, stock,
         // prices, images and state are sent. Older listings from GetoldGoods_paipai are then
         // taken off sale, and a style with no category goes straight to that clean-up.
         List<PPITEM> PPItemsS = GetPPitemS_all_onhand(styleID, true);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                        // GetPPitemS_all_onhand returns one item, so break here skips the rest of
                        // that item's processing after the mail.
                        if (item.metaclass_id == "34503" || item.metaclass_id == "27597" || item.metaclass_id == "34504" || item.metaclass_id == "999")
                        {
                            var sb1 = new StringBuilder();
                            sb1.AppendLine("<span>" + "拍拍 运行更新库存全色全码方法 更新时出错:");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("出错信息: 该款式在EO的CATALOG中没有选择正确的“拍拍标准”");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("出错码:4097");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("详细参数: ");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("商品名称: " + item.name);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("商品SKU: " + item.localCode.Substring(0, 15));
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("操作人: " + Environment.UserName);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("操作机号: " + Environment.MachineName);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                            Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                            Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍 " + item.localCode.Substring(0, 15) + "的款式没有选择正确的CATALOG", sb1.ToString());
                            break;
                        }
                        #region EO获取修改
                        // For the whole-style item the local code has no prefix, so the lookup key
                        // is the 11-character style code.
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                        {
                            // Search by local code on Paipai; a hit is stored through GetSku with
                            // state "1" before any status call, so later runs find it in the local
                            // map.
                            string productCode = GetSearchItemID(item.localCode);
                            if (!string.IsNullOrEmpty(productCode))
                            {
                                item.productCode = productCode;
                                UnionMallBll.UMProductBLL.Instance.GetSku(PaipaiSetting.UNION_MALL_ID, item.localCode, productCode, "1");
                                
                                Log("搜索在售是否包含该款号:" + productCode);
                            }
                        }
                        // Still empty means the item is neither mapped locally nor found on
                        // Paipai.
                        if (string.IsNullOrEmpty(item.productCode))
                        {                          
                            int tempInt = 0;
                            for (int i = 0; i < item.stockList.Count; i++)
                            {
                                tempInt = tempInt + item.stockList[i].Stock;
                            }
                            if (tempInt > 0)
                            {                   
                                // Upload with charged freight and isupload = false; older listings
                                // are taken off sale only after this call returns.
                                StyleUpload_all(item.localCode.Replace("GIO-", "").Trim().Substring(0, 11),false,false);
                                // Rows carry ukusku, the Paipai item code, and ukgsku, the local
                                // code, of the listings selected with "X".
                                DataTable dt = Tools.Instance.GetoldGoods_paipai(item.localCode.Replace("GIO-", "").Trim().Substring(0, 11), "X");//将有效的款号先下架处理
                                foreach (DataRow dr in dt.Rows)
                                {
                                    PaiPaiModifyProductStatus(dr["ukusku"].ToString().Trim(), "IS_IN_STORE", dr["ukgsku"].ToString().Trim());
                                }
                            }
                        }
                        else
                        {
                                int tempInt = 0;
                                for (int i = 0; i < item.stockList.Count; i++)
                                {
                                    tempInt = tempInt + item.stockList[i].Stock;
                                }
                                if (tempInt > 0)
                                {
                                    // imgold is passed by reference to CheckItemStockByPIC;
                                    // PaiPaiUploadImage below runs only when it comes back true.
                                    bool imgold = false;
                                    // True when a stock-image colour is missing from the current
                                    // listing or picLin3 is absent; stock images are then uploaded
                                    // after the stock calls.
                                    bool ImgChange = CheckItemStockByPIC(item, ref imgold);
                                    // Two stock requests are sent: the first without marketPrice,
                                    // the second with it; each falls back to per-SKU updates on
                                    // its own failure.
                                    PaiPaiModifyOnlyStock(item);
                                    PaiPaiModifyStock(item);
                                    if (ImgChange)
                                        PaiPaiUploadStockImage(item);
                                    if (imgold)
                                        PaiPaiUploadImage(item);
                                    // The state is set last, after stock, prices and images are in
                                    // place.
                                    PaiPaiModifyProductStatus(item.productCode, "IS_FOR_SALE", item.localCode.Replace("GIO-", ""));

                                }
                                else
                                {
                                    PaiPaiModifyStock(item);
                                    PaiPaiModifyProductStatus(item.productCode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));
                                }
                                // Runs whether or not the item had stock, selecting older listings
                                // with "0".
                                DataTable dt = Tools.Instance.GetoldGoods_paipai(item.localCode.Replace("GIO-", "").Trim().Substring(0, 11), "0");//将无效的款号先多货号都下架处理
                                foreach (DataRow dr in dt.Rows)
                                {
                                    PaiPaiModifyProductStatus(dr["ukusku"].ToString().Trim(), "IS_IN_STORE", dr["ukgsku"].ToString().Trim());
                                }
                                #endregion
                           
                        }
                    }
                }
            }
            else
            {
                // Reached when the builder returned null, which happens when the style has no
                // default Paipai category.
                DataTable dt = Tools.Instance.GetoldGoods_paipai(styleID.Substring(0, 11), "0");//将无效的款号先多货号都下架处理
                foreach (DataRow dr in dt.Rows)
                {
                    PaiPaiModifyProductStatus(dr["ukusku"].ToString().Trim(), "IS_IN_STORE", dr["ukgsku"].ToString().Trim());
                }
            }
        }
        /// <summary>
        /// 更新款式图片
        /// </summary>
        /// <param name="styleID"></param>
        private void StyleUpdateImage(string styleID)
        {
            // The public UpdateOnhand(styleID) leads to StyleUpdateOnhand_new_all, so stock and
            // prices are pushed before the images.
            UpdateOnhand(styleID);     
           // Whole-style item with images collected by AddProductImage and stock images by
           // AddProductStockImage.
           List<PPITEM> PPItemsS = GetPPitemS_all(styleID,true);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                            Log(item.localCode.Replace("GIO-", "") + "没有上传", "F");
                        else
                        {
                            // PaiPaiUploadImage returns false when the item has no images or the
                            // first image failed all five tries; the listing is then put in store
                            // and skipped.
                            if (!PaiPaiUploadImage(item))
                            {
                                PaiPaiModifyProductStatus(item.productCode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));
                                continue;
                            }
                            else
                            {
                                int tempInt = 0;
                                for (int i = 0; i < item.stockList.Count; i++)
                                {
                                    tempInt = tempInt + item.stockList[i].Stock;
                                }
                                // With zero stock the state is not changed after a successful
                                // image upload.
                                if (tempInt > 0)
                                    PaiPaiModifyProductStatus(item.productCode, "IS_FOR_SALE", item.localCode.Replace("GIO-", ""));

                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 更新款式图片及颜色图片
        /// </summary>
        /// <param name="styleID"></param>
        public bool StyleUpdateImage_new(string styleID)
        {
            // Returns false when any item's main image upload fails; items with no code found are
            // only logged and don't affect the result.
            bool flage = true;
            List<PPITEM> PPItemsS = GetPPitemS_all_onhand(styleID, true);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                        {
                            string productCode = GetSearchItemID(item.localCode);
                            if (!string.IsNullOrEmpty(productCode))
                            {
                                item.productCode = productCode;
                                UnionMallBll.UMProductBLL.Instance.GetSku(PaipaiSetting.UNION_MALL_ID, item.localCode, productCode, "1");

                                Log("搜索在售是否包含该款号:" + productCode);
                            }
                        }
                         
                        if (string.IsNullOrEmpty(item.productCode))
                            Log(item.localCode.Replace("GIO-", "") + "没有上传", "F");
                        else
                        {
                             // Stock images are uploaded before the main images, whatever the
                             // result of this call.
                             PaiPaiUploadStockImage(item);
                            if (!PaiPaiUploadImage(item))
                            {
                                PaiPaiModifyProductStatus(item.productCode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));
                                flage = false;
                                continue;
                            }
                            else
                            {
                                int tempInt = 0;
                                for (int i = 0; i < item.stockList.Count; i++)
                                {
                                    tempInt = tempInt + item.stockList[i].Stock;
                                }
                                // Unlike StyleUpdateImage, zero stock puts the listing in store
                                // here after a successful upload.
                                if (tempInt > 0)
                                    PaiPaiModifyProductStatus(item.productCode, "IS_FOR_SALE", item.localCode.Replace("GIO-", ""));
                                else
                               PaiPaiModifyProductStatus(item.productCode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));

                            }
                        }
                    }
                }
            }
            return flage;
        }
        /// <summary>
        /// 更新款式为免运费
        /// </summary>
        /// <param name="styleID"></param>
        private void StyleFreeShipping(string styleID)
        {
            // Stock and prices are refreshed before freight is changed; the freight call's result
            // is not used here.
            UpdateOnhand(styleID);

          List<PPITEM> PPItemsS = GetPPitemS_all(styleID, true);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                            Log(item.localCode.Replace("GIO-", "") + "没有上传", "F");
                        else
                        {
                            PaiPaiFreeShipping(item);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 更新款式为有运费
        /// </summary>
        /// <param name="styleID"></param>
        private void StyleShipping(string styleID)
        {
            // Same order as StyleFreeShipping: stock refresh first, then PaiPaiShipping for the
            // mapped listing.
            UpdateOnhand(styleID);

          List<PPITEM> PPItemsS = GetPPitemS_all(styleID, true);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                            Log(item.localCode.Replace("GIO-", "") + "没有上传", "F");
                        else
                        {
                            PaiPaiShipping(item);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// 排查款式
        /// </summary>
        /// <param name="styleID"></param>
        public void checkstyle(string styleID)
        {
            // Per-colour items; PaiPaiupdateall sends the title and the description as built,
            // without the character clean-up that PaiPaiModifyDesc applies.
            List<PPITEM> PPItemsS = GetPPitemS(styleID);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                            Log(item.localCode.Replace("GIO-", "") + "没有上传", "F");
                        else
                        {
                            PaiPaiupdateall(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 款式更新详情
        /// </summary>
        /// <param name="styleID"></param>
        public void StyleUpdateDesc(string styleID, bool upload = false)
        {
            // Pushes stock and prices first; then only the title and description are sent for the
            // whole-style item, with upload passed to the builder.
            UpdateOnhand(styleID);         
           
           List<PPITEM> PPItemsS = GetPPitemS_all(styleID, upload);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                            Log(item.localCode.Replace("GIO-", "") + "没有上传", "F");
                        else
                            PaiPaiModifyDesc(item);
                    }
                }
            }
        }
        /// <summary>
        /// Description update for the whole-style item that also searches Paipai by local code when
        /// no code is stored. Returns false if the builder gives null or an empty list, or if any
        /// item still has no code; it doesn't reflect whether the title or description requests
        /// succeeded.
        /// </summary>
        public bool StyleUpdateDesc2(string styleID, bool upload = true)
        {
            bool flage = true;
            List<PPITEM> PPItemsS = GetPPitemS_all(styleID, upload);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                        {
                            string productCode = GetSearchItemID(item.localCode);
                            if (!string.IsNullOrEmpty(productCode))
                            {
                                item.productCode = productCode;
                                UnionMallBll.UMProductBLL.Instance.GetSku(PaipaiSetting.UNION_MALL_ID, item.localCode, productCode, "1");
                                Log("搜索在售是否包含该款号:" + productCode);
                            }
                        }
                        // Items with no code after the search make the result false; an item with
                        // a code counts as success here whatever PaiPaiModifyDesc does.
                        if (string.IsNullOrEmpty(item.productCode))
                            flage = false;
                        else
                            PaiPaiModifyDesc(item);
                    }
                }else
                    flage = false;
                }
            else
            flage = false;
            return flage;
        }
        /// <summary>
        /// Sends only the per-colour HTML descriptions built by GetPPitemS_pic; items without a
        /// stored code make the result false and are skipped. No Paipai search is made here.
        /// </summary>
        public bool StyleUpdateDesc3(string styleID, bool upload = false)
        {
            bool flage = true;
            List<PPITEM> PPItemsS = GetPPitemS_pic(styleID, upload);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                            flage = false;
                        else
                            PaiPaiModifyDesc2(item);
                    }
                }
                else
                    flage = false;
            }
            else
                flage = false;
            return flage;
        }
        /// <summary>
        /// 款式更新属性类目
        /// </summary>
        /// <param name="styleID"></param>
        private void StyleUpdateProperties(string styleID)
        {
            // Stock refresh first, then attr, categoryId and classId for the whole-style item;
            // items without a stored code are only logged.
            UpdateOnhand(styleID);          
           
           List<PPITEM> PPItemsS = GetPPitemS_all(styleID, true);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                            Log(item.localCode.Replace("GIO-", "") + "没有上传", "F");
                        else
                            PaiPaiModifyProperties(item);
                    }
                }
            }
        }

        /// <summary>
        /// 款式更新颜色尺码
        /// </summary>
        /// <param name="styleID"></param>
        public void StyleUpdateSizeColor(string styleID)
        {
            
            // Per-colour items; PaiPaiModifysizecolor sends one stockInfo field per SKU.
            List<PPITEM> PPItemsS = GetPPitemS(styleID);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                            Log(item.localCode.Replace("GIO-", "") + "没有上传", "F");
                        else
                            PaiPaiModifysizecolor(item);
                    }
                }
            }
        }
        /// <summary>
        /// 款式上款
        /// </summary>
        /// <param name="styleID">款式ID</param>
        public bool StyleUpload(string styleID)
        {
            
           // Upload or refresh per colour. A colour with a stored code gets stock, then
           // properties, and only if properties succeed are title, description and images sent and
           // the state set. A colour without a code is added only when it has stock. Returns false
           // only when the builder gives null or an empty list; the null case is also mailed and
           // written to the error log.
           bool flage = true;
           List<PPITEM> PPItemsS = GetPPitemS(styleID);
           if (PPItemsS != null)
           {
               if (PPItemsS.Count > 0)
               {
                   foreach (PPITEM item in PPItemsS)
                   {
                       // Stock total of the colour, summed once and used both for adding and for
                       // choosing the state.
                       int tempInt = 0;
                       for (int i = 0; i < item.stockList.Count; i++)
                       {
                           tempInt = tempInt + item.stockList[i].Stock;
                       }
                       item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                       if (!string.IsNullOrEmpty(item.productCode))
                       {
                           PaiPaiModifyStock(item);
                           // If properties fail, title, description, images and state are left as
                           // they were; the stock update above has already been sent.
                           if (PaiPaiModifyProperties(item))
                           {
                               PaiPaiModifyDesc(item);
                               if (!PaiPaiUploadImage(item))
                               {
                                   PaiPaiModifyProductStatus(item.productCode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));
                                   continue;
                               }
                               else
                               {
                                   if (tempInt > 0)
                                       PaiPaiModifyProductStatus(item.productCode, "IS_FOR_SALE", item.localCode.Replace("GIO-", ""));

                               }
                           }
                       }
                       else
                       {
                           if (tempInt > 0)
                               paipaiAddItem(item);
                       }
                   }
               }
               else
                   flage = false;
           }
           else
           {
               flage = false;
               var sb1 = new StringBuilder();
               sb1.AppendLine("<span>" + "拍拍 运行上款方法 更新时出错:");
               sb1.AppendLine("</br>");
               sb1.AppendLine("出错信息: 获取商品上款列表出错");
               sb1.AppendLine("</br>");
               sb1.AppendLine("出错码:");
               sb1.AppendLine("</br>");
               sb1.AppendLine("详细参数: " + styleID);
               sb1.AppendLine("</br>");
               sb1.AppendLine("商品名称: ");
               sb1.AppendLine("</br>");
               sb1.AppendLine("商品SKU: ");
               sb1.AppendLine("</br>");
               sb1.AppendLine("操作人: " + Environment.UserName);
               sb1.AppendLine("</br>");
               sb1.AppendLine("操作机号: " + Environment.MachineName);
               sb1.AppendLine("</br>");
               sb1.AppendLine("</span>");

               Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                    Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                    Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());
                // The error log gets the styleID with an empty item code.
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(   styleID, "", "获取商品上款列表出错");
           }
           return flage;
        }

        /// <summary>
        /// Upload or refresh of the whole-style item; fre chooses free or charged freight and
        /// isupload goes to GetPPitemS_all. With a known or found code it sends stock, properties,
        /// then title and description, freight, stock images, main images and state; with no code
        /// and some stock it adds the item. The result follows the last freight or add call, or is
        /// false when nothing was built. Older listings selected with "0" are taken off sale at the
        /// end in every case.
        /// </summary>
        public bool StyleUpload_all(string styleID, bool fre, bool isupload)
        {


            bool flage = true;
            List<PPITEM> PPItemsS = GetPPitemS_all(styleID, isupload);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                         int tempInt = 0;
                        for (int i = 0; i < item.stockList.Count; i++)
                        {
                            tempInt = tempInt + item.stockList[i].Stock;
                        }
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                        {
                            string productCode = GetSearchItemID(item.localCode);
                            if (!string.IsNullOrEmpty(productCode))
                            {
                                item.productCode = productCode;
                                // A found code is stored with state "1"; PaiPaiModifyProductStatus
                                // below stores "0" or "1" again once its state call succeeds.
                                UnionMallBll.UMProductBLL.Instance.GetSku(PaipaiSetting.UNION_MALL_ID, item.localCode, productCode, "1");
                                Log("搜索在售是否包含该款号:" + productCode);
                            }
                        }
                        if (!string.IsNullOrEmpty(item.productCode))
                        {
                            PaiPaiModifyStock(item);

                            // Everything after this depends on the property update; a failure
                            // leaves description, freight, images and state untouched for this
                            // run.
                            if (PaiPaiModifyProperties(item))
                            {
                                
                                PaiPaiModifyDesc(item);
                                if (fre)
                                {
                                    // flage takes the freight result; the image and state calls
                                    // below don't change it.
                                    flage = PaiPaiFreeShipping(item); 
                                }
                                else
                                {
                                    flage = PaiPaiShipping(item);
                                }
                                // Stock images go before the main images; their result is not
                                // checked here.
                                PaiPaiUploadStockImage(item);
                                // When the main images fail the listing is put in store and
                                // continue skips the stock-based state below.
                                if (!PaiPaiUploadImage(item))
                                {
                                    PaiPaiModifyProductStatus(item.productCode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));
                                 continue;
                                }
                                else
                                {
                                    if (tempInt > 0)
                                        PaiPaiModifyProductStatus(item.productCode, "IS_FOR_SALE", item.localCode.Replace("GIO-", ""));
                                    else PaiPaiModifyProductStatus(item.productCode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));
                                }
                            }
                        }
                        else
                        {
                            if (tempInt > 0)
                            {
                                // With zero stock nothing is sent and flage keeps its value.
                                flage = paipaiAddItem(item);//先上款 成功后才能下架无效货号

                            }
                        } 
                    }
                }
                else
                    flage = false;
            }
            else
            {
                flage = false;
                var sb1 = new StringBuilder();
                sb1.AppendLine("<span>" + "拍拍 运行全色全码上款方法 更新时出错:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错信息: 获取商品上款列表出错");
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错码:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("详细参数: " + styleID);
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品名称: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品SKU: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作人: " + Environment.UserName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作机号: " + Environment.MachineName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(styleID, "", "获取商品上款列表出错");
            }
            // Runs after every branch, including the null-builder case and a failed add, so older
            // listings of the style are put in store each time.
            DataTable dt = Tools.Instance.GetoldGoods_paipai(styleID.Substring(0, 11), "0");//将无效的款号先多货号都下架处理
            foreach (DataRow dr in dt.Rows)
            {
                PaiPaiModifyProductStatus(dr["ukusku"].ToString().Trim(), "IS_IN_STORE", dr["ukgsku"].ToString().Trim());
            }
            return flage;
        }
        #region 上下架
        /// <summary>
        /// 更新款式为有运费
        /// </summary>
        /// <param name="Item"></param>
        private bool PaiPaiShipping(PPITEM Item)
        {
            // Sends sellerPayFreight 0 with freightId 10 through modifyItem; a non-zero errorCode
            // logs the reply, mails it, writes the error log and returns false.
            bool flage = true;
            List<FormField> paietoshipform = PasetoShip(Item);
            string result = string.Empty;
            ApiClient api1 = new ApiClient();
            result = api1.InvokeOpenApi("http://api.paipai.com/item/modifyItem.xhtml", paietoshipform);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
            {
                flage = false;
                Log(result, "F");
                var sb1 = new StringBuilder();
                sb1.AppendLine("<span>" + "拍拍 运行改为有运费 更新时出错:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错信息: " + result);
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错码:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("详细参数: " + Item.localCode);
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品名称: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品SKU: " + Item.localCode);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作人: " + Environment.UserName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作机号: " + Environment.MachineName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());


                UnionMallBll.UMProductBLL.Instance.paipaierrlog( Item.localCode, "", "更新为有运费出错");
            }
            return flage;
        }
        /// <summary>
        /// 更新款式为免运费
        /// </summary>
        /// <param name="Item"></param>
        private bool PaiPaiFreeShipping(PPITEM Item)
        {
            // Same as PaiPaiShipping but with sellerPayFreight 1 and no freight template.
            bool flage = true;
            List<FormField> paietoshipform = PasetoFreeShip(Item);
            string result = string.Empty;
            ApiClient api1 = new ApiClient();
            result = api1.InvokeOpenApi("http://api.paipai.com/item/modifyItem.xhtml", paietoshipform);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
            {
                flage = false;
                Log(result, "F");
                var sb1 = new StringBuilder();
                sb1.AppendLine("<span>" + "拍拍 运行改为免运费 更新时出错:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错信息: " + result);
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错码:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("详细参数: " + Item.localCode);
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品名称: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品SKU: " + Item.localCode);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作人: " + Environment.UserName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作机号: " + Environment.MachineName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("</span>");
                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());


                UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode, "", "更新为免运费出错");
            }
            return flage;
        }
        #endregion
        #region windows图片库管理
        /// <summary>
        /// 获取相册列表。
        /// </summary>
        /// <param name="style"></param>
        public void paipaiphotolist(string style)
        {
            // Lists the album root, then for each directory whose Name contains "image" lists its
            // subdirectories and stores each child's name and ID with the parent ID through
            // insertpaipaipath. Only one level below those directories is read, and an error reply
            // at either level is skipped silently.
            List<FormField> formFields = PasetPhotoList("/");
            string result = string.Empty;
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/album/getPaiPaiAlbumList.xhtml", formFields);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() == "0")
            {
                JArray jsonList = (JArray)jsonData["directories"];
                for (int i = 0; i < jsonList.Count; i++)
                {
                    // Quotes are stripped from Name and ID; a missing field throws at ToString and
                    // stops the whole listing.
                    string Name = ((string)jsonList[i]["Name"]).ToString().Trim().Replace("\"", "");
                    string ID = ((string)jsonList[i]["ID"]).ToString().Trim().Replace("\"", "");
                    int SubDirNum = int.Parse(((string)jsonList[i]["SubDirNum"]).ToString().Trim().Replace("\"", ""));
                    if (Name.Contains("image"))
                    {
                        formFields = PasetPhotoList("/" + ID + "/");
                        result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/album/getPaiPaiAlbumList.xhtml", formFields);
                        JObject jsonData1 = JObject.Parse(result);
                        if (((string)jsonData1["errorCode"]).ToString().Trim() == "0")
                        {
                            JArray jsonList1 = (JArray)jsonData1["directories"];
                            for (int j = 0; j < jsonList1.Count; j++)
                            {
                                string Name1 = ((string)jsonList1[j]["Name"]).ToString().Trim().Replace("\"", "");
                                string ID1 = ((string)jsonList1[j]["ID"]).ToString().Trim().Replace("\"", "");
                                Tools.Instance.insertpaipaipath(Name1, ID1, ID);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        ///  上传图片到PDC
        /// </summary>
        /// <param name="path"></param>
        /// <param name="styl"></param>
        /// <returns></returns>
        public List<string> PaiPaiUploadPhoto(string path, string styl)
        {
            // html serves both the lookup of an earlier upload and the saving of the new mapping;
            // styl must have at least 11 characters.
            UnionMallBll.ProductHtmlDesc html = new UnionMallBll.ProductHtmlDesc(PaipaiSetting.UNION_MALL_ID, styl.Substring(0, 11), "", "");

            List<string> imgList = new List<string>();
            // A non-empty value is a URL saved by an earlier upload of the same path for this
            // channel, so no new request is made.
            string image = html.GethavePhotoURL(path, PaipaiSetting.UNION_MALL_CHANNELID, "");//解决重复路径多次上图问题。
            if (!string.IsNullOrEmpty(image))
            {
                imgList.Add(image);
            }
            else
            {
                
                
                List<FormField> formFields = PasetUploadPhoto(path, styl);

                string result = string.Empty;
                // Upload through the shared client, with the file attached as a FileField inside
                // formFields.
                result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/album/uploadPaiPaiAlbumImage.xhtml", formFields);


                JObject jsonData = JObject.Parse(result);

                // On error the list comes back empty after the mail; no exception is raised.
                if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
                {
                    var sb1 = new StringBuilder();
                    sb1.AppendLine("<span>" + "拍拍 运行PaiPaiUploadImag方法 更新时出错:");
                    sb1.AppendLine("</br>");
                    sb1.AppendLine("出错信息: " + result);
                    sb1.AppendLine("</br>");
                    sb1.AppendLine("出错码:" + ((string)jsonData["errorCode"]).ToString().Trim());
                    sb1.AppendLine("</br>");
                    sb1.AppendLine("详细参数:上传图片出错 ");
                    sb1.AppendLine("</br>");
                    sb1.AppendLine("商品名称: " + styl);
                    sb1.AppendLine("</br>");
                    sb1.AppendLine("图片路径: " + path);
                    sb1.AppendLine("</br>");
                    sb1.AppendLine("操作人: " + Environment.UserName);
                    sb1.AppendLine("</br>");
                    sb1.AppendLine("操作机号: " + Environment.MachineName);
                    sb1.AppendLine("</br>");
                    sb1.AppendLine("</span>");

                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                         Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                         Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());
                }
                else
                {
                    JArray jsonGetPictures = (JArray)jsonData["Pictures"];
                    foreach (JObject jsonGetPicturesData in jsonGetPictures)
                    {
                        // Substring(2) drops the first two characters of the local path and
                        // backslashes become slashes before the fixed prefix is added: a path
                        // \\srv\dir\a.jpg gives srv/dir/a.jpg.
                        string htmlpath = path.Trim().Substring(2);
                        htmlpath = htmlpath.Replace("\\", "/");
                        htmlpath = "http://images.e-selbevo.example" + htmlpath;
                        // The mapping of local path, platform URL and web path is what
                        // GethavePhotoURL finds on the next call for the same path.
                        html.SavePhotoURL(path, jsonGetPicturesData["URL"].ToString().Trim(), htmlpath, PaipaiSetting.UNION_MALL_CHANNELID);
                        imgList.Add(jsonGetPicturesData["URL"].ToString().Trim());
                    }
                }
              

            }
            return imgList;
        }
        /// <summary>
        /// Uploads one file to a given album path, passing the file through the dictionary overload
        /// of InvokeOpenApi rather than as a FileField. Returns the platform URLs of the uploaded
        /// pictures, or an empty list on error; nothing is saved for reuse.
        /// </summary>
        public List<string> PaiPaiUploadPhotoPhone(string path, string uplodapath)
        {

           List<string> imgList = new List<string>();
                    List<FormField> formFields = PasetUploadPhotoPhone(path, uplodapath);
                    System.Collections.Generic.IDictionary<string, PaipaiFileItems> fileDataList = new System.Collections.Generic.Dictionary<string, PaipaiFileItems>();
                    fileDataList = PasetUploadPhotoPic(path);
                    string result = string.Empty;
                    result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/album/uploadPaiPaiAlbumImage.xhtml", formFields,fileDataList);


                    JObject jsonData = JObject.Parse(result);

                    if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
                    {
                        var sb1 = new StringBuilder();
                        sb1.AppendLine("<span>" + "拍拍 运行PaiPaiUploadImag方法 更新时出错:");
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("出错信息: " + result);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("出错码:" + ((string)jsonData["errorCode"]).ToString().Trim());
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("详细参数:上传图片出错 ");
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("商品名称: " + path);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("图片路径: " + path);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("操作人: " + Environment.UserName);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("操作机号: " + Environment.MachineName);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("</span>");

                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                             Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                             Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());
                    }
                    else
                    {
                        JArray jsonGetPictures = (JArray)jsonData["Pictures"];
                        foreach (JObject jsonGetPicturesData in jsonGetPictures)
                        {
                            string htmlpath = path.Trim().Substring(2);
                            htmlpath = htmlpath.Replace("\\", "/");
                            htmlpath = "http://images.e-selbevo.example" + htmlpath;
                            imgList.Add(jsonGetPicturesData["URL"].ToString().Trim());
                        }
                    }
            
            return imgList;
        }

        #endregion
        #region 修改属性
        /// <summary>
        /// 更新商品属性类目
        /// </summary>
        /// <param name="Item"></param>
        private bool PaiPaiModifyProperties(PPITEM Item)
        {
            // Sends attr, categoryId, classId and a fixed cityId through modifyItem and returns
            // false on a non-zero errorCode after logging and mailing. PaiPaiUploadImage and
            // PaiPaiUploadStockImage call it on error 681 before their next try.
            bool flage = true;
            List<FormField> paietoscformform = PasetoModifyProperties(Item);
            string result = string.Empty;
            ApiClient api1 = new ApiClient();
            result = api1.InvokeOpenApi("http://api.paipai.com/item/modifyItem.xhtml", paietoscformform);
            // Writes every reply to the debug output next to the local code, whatever the result.
            System.Diagnostics.Debug.WriteLine(Item.localCode + "   " + result);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
            {
                Log(result, "F");
                flage = false;
                var sb1 = new StringBuilder();
                sb1.AppendLine("<span>" + "拍拍 运行PaiPaiModifyProperties方法 更新时出错:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错信息: " + result);
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错码:" + ((string)jsonData["errorCode"]).ToString().Trim());
                sb1.AppendLine("</br>");
                sb1.AppendLine("详细参数: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品名称: " + Item.name);
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品SKU: " + Item.localCode.Trim().Replace("GIO-", ""));
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作人: " + Environment.UserName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作机号: " + Environment.MachineName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());
            }
            return flage;
        }
        #endregion
        /// <summary>
        ///修改属性颜色尺码
        /// </summary>
        /// <param name="Item"></param>
        private bool PaiPaiModifysizecolor(PPITEM Item)
        {
            // Sends one stockInfo field per SKU through the shared PaiPaiApi client; an error is
            // logged, mailed and returned as false.
            bool flage = true;
            List<FormField> paietoscformform = PasetoModifysizecolor(Item);
            string result = string.Empty;
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/modifyItem.xhtml", paietoscformform);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
            {
                Log(result, "F");
                flage = false;

                var sb1 = new StringBuilder();
                sb1.AppendLine("<span>" + "拍拍 运行PaiPaiModifysizecolor方法 更新时出错:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错信息: " + result);
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错码:" + ((string)jsonData["errorCode"]).ToString().Trim());
                sb1.AppendLine("</br>");
                sb1.AppendLine("详细参数: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品名称: " + Item.name);
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品SKU: " + Item.localCode.Trim().Replace("GIO-", ""));
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作人: " + Environment.UserName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作机号: " + Environment.MachineName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());
            }
            return flage;

        }
        /// <summary>
        /// 根据sku更新库存
        /// </summary>
        /// <param name="code">搜索code</param>
        /// <param name="stockLocalCode">sku</param>
        /// <param name="invy">库存</param>
        public void PaiPaimodifyStockbySKU(string code, string stockLocalCode, int invy, string localcode)
        {
            // Sets the count of one stock entry: the item is addressed by its Paipai code when
            // code is non-empty, otherwise by localcode. The outcome is written to the stock log
            // as "Y", or as "F" with the reply text.
            Log("单独SKU库存更新：" + stockLocalCode + "|" + invy.ToString());
            List<FormField> paiformform = new List<FormField>();
            paiformform.Add(new StringField("charset", PaipaiSetting.Charset));
            paiformform.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            paiformform.Add(new StringField("pureData", PaipaiSetting.PureData));
            if (!string.IsNullOrEmpty(code))
                paiformform.Add(new StringField("itemCode", code));
            else
                paiformform.Add(new StringField("itemLocalCode", localcode));
            paiformform.Add(new StringField("stockLocalCode", stockLocalCode));
            paiformform.Add(new StringField("stockCount", invy.ToString()));
            String result = "";
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/modifyItemStock.xhtml", paiformform);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
            {
                UnionMallBll.UMProductBLL.Instance.SaveInvyLog(PaipaiSetting.UNION_MALL_CHANNELID, stockLocalCode, System.Guid.Empty, invy, "F", result);
            }
            else
            {
                UnionMallBll.UMProductBLL.Instance.SaveInvyLog(PaipaiSetting.UNION_MALL_CHANNELID, stockLocalCode, System.Guid.Empty, invy, "Y","");
            }

        }
        /// <summary>
        /// 根据产品颜色尺码更新库存－paipai自身尺码影响库存
        /// </summary>
        /// <param name="item"></param>
        public void PaiPaimodifyStockbySKU(PPITEM item)
        {
            // Fallback used when a whole stock request fails: every SKU that the listing on Paipai
            // currently has is sent one by one. A SKU missing from the local stock rows is sent
            // with count 0; platform SKUs A, B and C with local rows for A and B send the counts
            // of A and B and 0 for C.
            List<string> items= GetOnsaleStocklist(item.productCode);
            foreach (string sku in items)
            {
                StockItem inven = null;
                for (int i = 0; i < item.stockList.Count; i++)
                {
                    if (sku == item.stockList[i].Sku)
                    { inven = item.stockList[i]; break; }
                }
                if (inven == null)
                {
                    inven = new StockItem(sku, "", "", 0, 0);
                }

                Log("单独SKU库存更新：" + inven.Sku + "|" + inven.Stock.ToString());
                List<FormField> paiformform = new List<FormField>();
                paiformform.Add(new StringField("charset", PaipaiSetting.Charset));
                paiformform.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
                paiformform.Add(new StringField("pureData", PaipaiSetting.PureData));
                // The item code is preferred; the local code is used only when no item code is
                // known.
                if (!string.IsNullOrEmpty(item.productCode))
                    paiformform.Add(new StringField("itemCode", item.productCode));
                else
                    paiformform.Add(new StringField("itemLocalCode", item.localCode));
                paiformform.Add(new StringField("stockLocalCode", inven.Sku));
                paiformform.Add(new StringField("stockCount", inven.Stock.ToString()));
                String result = "";
                result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/modifyItemStock.xhtml", paiformform);
                JObject jsonData = JObject.Parse(result);
                if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
                {
                    // Each SKU's outcome is logged separately, so one failed SKU doesn't stop the
                    // others.
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(PaipaiSetting.UNION_MALL_CHANNELID, inven.Sku, inven.TimeStamp, inven.Stock, "F", result);
                    Log("更新:" + inven.Sku + "失败,库存:" + inven.Stock, "F");
                }
                else
                {
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(PaipaiSetting.UNION_MALL_CHANNELID, inven.Sku, inven.TimeStamp, inven.Stock, "Y", "");
                    Log("更新:" + inven.Sku + "成功,库存:" + inven.Stock);
                }
            }
        }

        #region 库存明细
        /// <summary>
        /// 设置保修时间7天
        /// </summary>
        /// <param name="style">返回sku</param>
        /// <returns></returns>
        public bool paipaiset7day(string style, bool used = false)
        {
            // Resolves the item code like the other update paths (stored map, then a getItem
            // search that stores state "1") and then sends the return setting. Returns true when
            // no code is found, since nothing is sent; returns false only when Paipai reports an
            // error.
            bool flage = true;
            PPITEM item = new PPITEM();
            item.localCode = style;
            item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
            if (string.IsNullOrEmpty(item.productCode))
            {
                string productCode = GetSearchItemID(item.localCode);
                if (!string.IsNullOrEmpty(productCode))
                {
                    item.productCode = productCode;
                    UnionMallBll.UMProductBLL.Instance.GetSku(PaipaiSetting.UNION_MALL_ID, item.localCode, productCode, "1");
                    Log("搜索在售是否包含该款号:" + productCode);
                }
            }
            if (!string.IsNullOrEmpty(item.productCode))
            {
                flage = PaiPaiModify7days(item, used);
            }

            return flage;
        }

        /// <summary>
        /// 更新7天保修
        /// </summary>
        /// <param name="Item"></param>
        private bool PaiPaiModify7days(PPITEM Item, bool used = false)
        {
            // Sends freeReturn through modifyItem; the reply is unwrapped with filterStr and only
            // errorCode is checked, with no log or mail.
            bool flage = true;
            List<FormField> paiformform = Pasetoguarantee7Days(Item, used);
            string result = string.Empty;
            ApiClient api1 = new ApiClient();
            result = api1.InvokeOpenApi("http://api.paipai.com/item/modifyItem.xhtml", paiformform);
           result = filterStr(result);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
            {
                flage = false;
            }
            return flage;

        }
        /// <summary>
        /// 更新商品价格stockJsonList价格库存
        /// </summary>
        /// <param name="Item"></param>
        private void PaiPaiModifyStock(PPITEM Item)
        {
            // Sends market price, the QQ member discount and a stockJsonList for rows that have
            // stock or are at index 0. On error it first retries per SKU through
            // PaiPaimodifyStockbySKU(Item), mails unless the code is 4097, 681 or 8192 or
            // SendEmailStat isn't "Y", and logs every row as failed. On success every row is
            // logged as "Y".
            List<FormField> paiformform = PasetoModifyPrice(Item);
            string result = string.Empty;
            string message = string.Empty;
            ApiClient api1 = new ApiClient();
            result = api1.InvokeOpenApi("http://api.paipai.com/item/modifyItem.xhtml", paiformform);
            result = filterStr(result);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
            {
                Log(result, "F");
                // The per-SKU fallback writes its own log rows; the loop below then also logs
                // every row as "F" with this request's error message.
                PaiPaimodifyStockbySKU(Item);

                // These three codes skip the mail only; the fallback and the failure log still
                // run.
                if (((string)jsonData["errorCode"]).ToString().Trim() != "4097" && ((string)jsonData["errorCode"]).ToString().Trim() != "681" && ((string)jsonData["errorCode"]).ToString().Trim() != "8192")
                {
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        string errormsg = string.Empty;
                        var sb1 = new StringBuilder();
                        sb1.AppendLine("<span>" + "拍拍 运行PaiPaiModifyStock方法 更新价格时出错:");
                        sb1.AppendLine("</br>");
                        errormsg = ((string)jsonData["errorMessage"]).ToString().Trim();
                        errormsg = Tools.Instance.Analysis(errormsg);
                        sb1.AppendLine("出错信息:" + errormsg);
                        sb1.AppendLine("</br>");
                        errormsg = ((string)jsonData["errorCode"]).ToString().Trim();
                        errormsg = Tools.Instance.Analysis(errormsg);
                        sb1.AppendLine("出错码:" + errormsg);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("详细参数: ");
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("商品名称: " + Item.name);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("商品SKU: " + Item.localCode);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("操作人: " + Environment.UserName);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("操作机号: " + Environment.MachineName);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("</span>");

                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                             Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                             Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍 运行PaiPaiModifyStock方法 更新库存价格时出错", sb1.ToString());
                    }
                }


                // message collects one "sku|stock|timestamp;" entry per row and is logged once
                // after the loop.
                foreach (StockItem ii in Item.stockList)
                {
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(PaipaiSetting.UNION_MALL_CHANNELID, ii.Sku, ii.TimeStamp, ii.Stock, "F", "出错信息:" + Tools.Instance.Analysis(((string)jsonData["errorMessage"]).ToString().Trim()));
                    message += ii.Sku + "|" + ii.Stock.ToString() + "|" + ii.TimeStamp.ToString() + ";";
                }
                Log("库存更新失败：" + message, "F");
            }
            else
            {
                foreach (StockItem ii in Item.stockList)
                {
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(PaipaiSetting.UNION_MALL_CHANNELID, ii.Sku, ii.TimeStamp, ii.Stock, "Y", "");
                    message += ii.Sku + "|" + ii.Stock.ToString() + "|" + ii.TimeStamp.ToString() + ";";
                }
                Log("库存更新成功：" + message);
            }

        }
        /// <summary>
        /// Same flow as PaiPaiModifyStock but built by PasetoModifyOnlyStock, which leaves out
        /// marketPrice; the mail text is the same as in that method.
        /// </summary>
        private void PaiPaiModifyOnlyStock(PPITEM Item)
        {
            List<FormField> paiformform = PasetoModifyOnlyStock(Item);
            string result = string.Empty;
            string message = string.Empty;
            ApiClient api1 = new ApiClient();
            result = api1.InvokeOpenApi("http://api.paipai.com/item/modifyItem.xhtml", paiformform);
            result = filterStr(result);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
            {
                Log(result, "F");
                PaiPaimodifyStockbySKU(Item);

                if (((string)jsonData["errorCode"]).ToString().Trim() != "4097" && ((string)jsonData["errorCode"]).ToString().Trim() != "681" && ((string)jsonData["errorCode"]).ToString().Trim() != "8192")
                {
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        string errormsg = string.Empty;
                        var sb1 = new StringBuilder();
                        sb1.AppendLine("<span>" + "拍拍 运行PaiPaiModifyStock方法 更新价格时出错:");
                        sb1.AppendLine("</br>");
                        errormsg = ((string)jsonData["errorMessage"]).ToString().Trim();
                        errormsg = Tools.Instance.Analysis(errormsg);
                        sb1.AppendLine("出错信息:" + errormsg);
                        sb1.AppendLine("</br>");
                        errormsg = ((string)jsonData["errorCode"]).ToString().Trim();
                        errormsg = Tools.Instance.Analysis(errormsg);
                        sb1.AppendLine("出错码:" + errormsg);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("详细参数: ");
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("商品名称: " + Item.name);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("商品SKU: " + Item.localCode);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("操作人: " + Environment.UserName);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("操作机号: " + Environment.MachineName);
                        sb1.AppendLine("</br>");
                        sb1.AppendLine("</span>");

                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                             Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                             Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍 运行PaiPaiModifyStock方法 更新库存价格时出错", sb1.ToString());
                    }
                }


                foreach (StockItem ii in Item.stockList)
                {
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(PaipaiSetting.UNION_MALL_CHANNELID, ii.Sku, ii.TimeStamp, ii.Stock, "F", "出错信息:" + Tools.Instance.Analysis(((string)jsonData["errorMessage"]).ToString().Trim()));
                    message += ii.Sku + "|" + ii.Stock.ToString() + "|" + ii.TimeStamp.ToString() + ";";
                }
                Log("库存更新失败：" + message, "F");
            }
            else
            {
                foreach (StockItem ii in Item.stockList)
                {
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(PaipaiSetting.UNION_MALL_CHANNELID, ii.Sku, ii.TimeStamp, ii.Stock, "Y", "");
                    message += ii.Sku + "|" + ii.Stock.ToString() + "|" + ii.TimeStamp.ToString() + ";";
                }
                Log("库存更新成功：" + message);
            }

        }
        #endregion
        #region 修改款式状态
        /// <summary>
        /// 修改款式状态 -- 上、下架款式
        /// </summary>
        /// <param name="IID"></param>
        /// <param name="Status"></param>
        public void PaiPaiModifyProductStatus(string IID, string Status, string styleid)
        {
            // Sets itemState by Paipai item code. On success the new state is stored through
            // GetSku for styleid: IS_FOR_SALE stores "0", any other state "1". On error the reply
            // is logged and mailed and the stored state stays as it was.
            List<FormField> paiformform = PasetoModifyProductStatus(IID, Status);
            string result = string.Empty;
            ApiClient api1 = new ApiClient();
            result = api1.InvokeOpenApi("http://api.paipai.com/item/modifyItemState.xhtml", paiformform);
            result = filterStr(result);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
            {
                Log(result, "F");
                string errormsg = string.Empty;
                var sb1 = new StringBuilder();
                sb1.AppendLine("<span>" + "拍拍 运行上下架方法 出错:");
                sb1.AppendLine("</br>");
                errormsg = ((string)jsonData["errorMessage"]).ToString().Trim();
                errormsg = Tools.Instance.Analysis(errormsg);
                sb1.AppendLine("出错信息:" + errormsg);
                sb1.AppendLine("</br>");
                errormsg = ((string)jsonData["errorCode"]).ToString().Trim();
                errormsg = Tools.Instance.Analysis(errormsg);
                sb1.AppendLine("出错码:" + errormsg);
                sb1.AppendLine("</br>");
                sb1.AppendLine("详细参数: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品名称: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品SKU: " + IID);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作人: " + Environment.UserName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作机号: " + Environment.MachineName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍上架出错", sb1.ToString());
            }
            else
            {
                if (Status == "IS_FOR_SALE")
                    UnionMallBll.UMProductBLL.Instance.GetSku(PaipaiSetting.UNION_MALL_ID, styleid, IID, "0");
                else
                    UnionMallBll.UMProductBLL.Instance.GetSku(PaipaiSetting.UNION_MALL_ID, styleid, IID, "1");
                Log("上下架操作成功:" + styleid + "状态:" + Status);
            }
        }
        /// <summary>
        /// 上下架方法２
        /// </summary>
        /// <param name="IID"></param>
        /// <param name="Status"></param>
        private void PaiPaiModifyProductStatus2(string IID, string Status)
        {
            // Same state change addressed by itemLocalCode instead of the item code; errors are
            // mailed but not logged, and nothing is stored on success. paipaiAddItem uses it when
            // an add reply has no item code.
            List<FormField> paiformform = PasetoModifyProductStatus2(IID, Status);
            string result = string.Empty;
            ApiClient api1 = new ApiClient();
            result = api1.InvokeOpenApi("http://api.paipai.com/item/modifyItemState.xhtml", paiformform);
            result = filterStr(result);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
            {
                string errormsg = string.Empty;
                var sb1 = new StringBuilder();
                sb1.AppendLine("<span>" + "拍拍 运行上下架方法2出错:");
                sb1.AppendLine("</br>");
                errormsg = ((string)jsonData["errorMessage"]).ToString().Trim();
                errormsg = Tools.Instance.Analysis(errormsg);
                sb1.AppendLine("出错信息:" + errormsg);
                sb1.AppendLine("</br>");
                errormsg = ((string)jsonData["errorCode"]).ToString().Trim();
                errormsg = Tools.Instance.Analysis(errormsg);
                sb1.AppendLine("出错码:" + errormsg);
                sb1.AppendLine("</br>");
                sb1.AppendLine("详细参数: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品名称: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品SKU: " + IID);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作人: " + Environment.UserName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作机号: " + Environment.MachineName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍 上下架方法2出错", sb1.ToString());

            }
        }
        #endregion
        /// <summary>
        /// 更新款式
        /// </summary>
        /// <param name="Item"></param>
        private void PaiPaiupdateall(PPITEM Item)
        {
            // Sends the title through modifyItem and then the detail description through
            // modifyItemDetailInfo. The second request is sent even when the first failed; each
            // failure is mailed and written to the error log with <br/> and quotes removed from
            // the message.
            List<FormField> paiformform = PasetoModifyTitle(Item);
            string result = string.Empty;
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/modifyItem.xhtml", paiformform);
            bool flage = false;

            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
            {
                
                var sb1 = new StringBuilder();
                sb1.AppendLine("<span>" + "拍拍 运行PaiPaiModifyTitle方法 更新时出错:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错信息: " + result);
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错码:" + ((string)jsonData["errorCode"]).ToString().Trim());
                sb1.AppendLine("</br>");
                sb1.AppendLine("详细参数: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品名称: " + Item.name);
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作人: " + Environment.UserName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作机号: " + Environment.MachineName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍运行API出错", sb1.ToString());
                string errm = ((string)jsonData["errorMessage"]).ToString().Trim();
                errm = errm.Replace("<br/>", "");
                errm = errm.Replace("\"", "");
                UnionMallBll.UMProductBLL.Instance.paipaierrlog( Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, errm);
            }
            List<FormField> paiformform1 = PasetoModifyDesc(Item);
            string result1 = string.Empty;
            result1 = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/modifyItemDetailInfo.xhtml", paiformform1);
            JObject jsonData1 = JObject.Parse(result1);
            if (((string)jsonData1["errorCode"]).ToString().Trim() != "0")
            {
                var sb1 = new StringBuilder();
                sb1.AppendLine("<span>" + "拍拍 运行PaiPaiModifyDesc方法 更新时出错:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错信息: " + result1);
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错码:" + ((string)jsonData1["errorCode"]).ToString().Trim());
                sb1.AppendLine("</br>");
                sb1.AppendLine("详细参数: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品名称: " + Item.name);
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作人: " + Environment.UserName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作机号: " + Environment.MachineName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());

                string errm = ((string)jsonData1["errorMessage"]).ToString().Trim();
                errm = errm.Replace("<br/>", "");
                errm = errm.Replace("\"", "");
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, errm);
            }
        }
        /// <summary>
        /// 更新款式详情
        /// </summary>
        /// <param name="Item"></param>
        private void PaiPaiModifyDesc(PPITEM Item)
        {
            // Same two requests as PaiPaiupdateall, title then description, with failures also
            // logged. Before the description goes out, single quotes become double quotes and
            // parentheses become spaces; the change is made on Item.detail_desc itself, so the
            // caller's item keeps the edited text.
            List<FormField> paiformform = PasetoModifyTitle(Item);
            string result = string.Empty;
            ApiClient api1 = new ApiClient();
            result = api1.InvokeOpenApi("http://api.paipai.com/item/modifyItem.xhtml", paiformform);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
            {
                Log(result, "F");
                var sb1 = new StringBuilder();
                sb1.AppendLine("<span>" + "拍拍 运行PaiPaiModifyTitle方法 更新时出错:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错信息: " + result);
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错码:" + ((string)jsonData["errorCode"]).ToString().Trim());
                sb1.AppendLine("</br>");
                sb1.AppendLine("详细参数: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品名称: " + Item.name);
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作人: " + Environment.UserName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作机号: " + Environment.MachineName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍运行API出错", sb1.ToString());
                string errm = ((string)jsonData["errorMessage"]).ToString().Trim();
                errm = errm.Replace("<br/>", "");
                errm = errm.Replace("\"", "");
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, errm);
            }

            Item.detail_desc = Item.detail_desc.Replace("'", "\""); 
            Item.detail_desc = Item.detail_desc.Replace("(", " ");
            Item.detail_desc = Item.detail_desc.Replace(")", " ");
            List<FormField> paiformform1 = PasetoModifyDesc(Item);
            string result1 = string.Empty;
            ApiClient api2 = new ApiClient();
            result1 = api2.InvokeOpenApi("http://api.paipai.com/item/modifyItemDetailInfo.xhtml", paiformform1);
            JObject jsonData1 = JObject.Parse(result1);
            if (((string)jsonData1["errorCode"]).ToString().Trim() != "0")
            {
                Log(result1, "F");
                var sb1 = new StringBuilder();
                sb1.AppendLine("<span>" + "拍拍 运行PaiPaiModifyDesc方法 更新时出错:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错信息: " + result1);
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错码:" + ((string)jsonData1["errorCode"]).ToString().Trim());
                sb1.AppendLine("</br>");
                sb1.AppendLine("详细参数: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品名称: " + Item.name);
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作人: " + Environment.UserName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作机号: " + Environment.MachineName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());
                string errm = ((string)jsonData1["errorMessage"]).ToString().Trim();
                errm = errm.Replace("<br/>", "");
                errm = errm.Replace("\"", "");
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, errm);
            }
        }
        private void PaiPaiModifyDesc2(PPITEM Item)
        {
            // Description-only update with the same quote and parenthesis clean-up as
            // PaiPaiModifyDesc; the title is not sent.
            Item.detail_desc = Item.detail_desc.Replace("'", "\"");
            Item.detail_desc = Item.detail_desc.Replace("(", " ");
            Item.detail_desc = Item.detail_desc.Replace(")", " ");
            List<FormField> paiformform1 = PasetoModifyDesc(Item);
            string result1 = string.Empty;
            ApiClient api2 = new ApiClient();
            result1 = api2.InvokeOpenApi("http://api.paipai.com/item/modifyItemDetailInfo.xhtml", paiformform1);
            JObject jsonData1 = JObject.Parse(result1);
            if (((string)jsonData1["errorCode"]).ToString().Trim() != "0")
            {
                Log(result1, "F");
                var sb1 = new StringBuilder();
                sb1.AppendLine("<span>" + "拍拍 运行自动上传图片方法 更新时出错:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错信息: " + result1);
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错码:" + ((string)jsonData1["errorCode"]).ToString().Trim());
                sb1.AppendLine("</br>");
                sb1.AppendLine("详细参数: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品名称: " + Item.name);
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作人: " + Environment.UserName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作机号: " + Environment.MachineName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());
                string errm = ((string)jsonData1["errorMessage"]).ToString().Trim();
                errm = errm.Replace("<br/>", "");
                errm = errm.Replace("\"", "");
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, errm);
            }
        }

        /// <summary>
        /// 新上款
        /// </summary>
        /// <param name="item"></param>
        private bool paipaiAddItem(PPITEM item)
        {
            // Creates a new Paipai item from a PPITEM and returns false without any request when
            // the stock total is 0. On success the new code is stored with state "0", images,
            // discount and stock images are sent, and the item goes in store if the main images
            // fail. On failure every row is logged "F", the reply is mailed and written to the
            // error log, and false is returned.
            bool flage = false;
            int stocknum = 0;
            for (int j = 0; j < item.stockList.Count; j++)
            {
                stocknum += item.stockList[j].Stock;
            }
            if (stocknum == 0) return flage;
            // Removes the corner brackets and the right single quote, turns ' into " and
            // parentheses into spaces; the edits stay on item.detail_desc for the caller.
            item.detail_desc = item.detail_desc.Replace("「", "");
            item.detail_desc = item.detail_desc.Replace("」", "");
            item.detail_desc = item.detail_desc.Replace("’", "");
            item.detail_desc = item.detail_desc.Replace("'", "\"");
            item.detail_desc = item.detail_desc.Replace("(", " ");
            item.detail_desc = item.detail_desc.Replace(")", " ");
            
            List<FormField> paiformform = PasetoAdd(item);
            bool imgold = false;
            string result = string.Empty;
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/addItem.xhtml", paiformform);
            string message = string.Empty;
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() == "0")
            {
                flage = true;
                // Codes in the reply pass through Analysis; the local code loses its "GIO-" prefix
                // before it is stored.
                string productcode = ((string)jsonData["itemCode"]).ToString().Trim(); 
                    productcode =  Tools.Instance.Analysis(productcode);
                    string localCode = ((string)jsonData["itemLocalCode"]).ToString().Trim();
                    localCode = Tools.Instance.Analysis(localCode);
                    localCode = localCode.Replace("GIO-", "");

                item.productCode = productcode;
                // Stored before any further call, so the mapping exists even if the image upload
                // fails.
                UnionMallBll.UMProductBLL.Instance.GetSku(PaipaiSetting.UNION_MALL_ID, localCode, productcode, "0");
                // True when the main images were accepted; false later puts the new item in store.
                imgold = PaiPaiUploadImage(item);
                // Discount: qqDiscount when price / market_price is below 0.95, qqDiscount1
                // otherwise; the result is only logged on error.
                PaiPaiModifyItemDiscount(item);//添加折扣信息
                PaiPaiUploadStockImage(item);
                // An empty item code in a success reply is reported by mail; the state change
                // below then addresses the item by local code.
                if (productcode == "" || productcode == null)
                {
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍上款出错", "没有商城编码，款号：" + localCode);
                }
               
                if (!imgold)
                {
                    if (productcode == "" || productcode == null)
                    {
                        // Addressed by local code because the reply gave no item code.
                        PaiPaiModifyProductStatus2(localCode, "IS_IN_STORE");
                    }
                    else
                        PaiPaiModifyProductStatus(productcode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));
                }
                UnionMallBll.UMProductBLL.Instance.SaveItemInvy(PaipaiSetting.UNION_MALL_ID, localCode, 0);
                foreach (StockItem ii in item.stockList)
                {
                    UnionMallBll.UMProductBLL.Instance.SaveItemInvy(PaipaiSetting.UNION_MALL_ID, ii.Sku, 0);
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(PaipaiSetting.UNION_MALL_CHANNELID, ii.Sku, ii.TimeStamp, ii.Stock, "Y", "");
                    message += ii.Sku + "|" + ii.Stock.ToString() + "|" + ii.TimeStamp.ToString() + ";";
                    // The log line is written inside the loop with the growing message, so three
                    // SKUs give three lines, the last listing all three.
                    Log("库存更新成功：" + message);
                }
            }
            else
            {
                foreach (StockItem ii in item.stockList)
                {
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(PaipaiSetting.UNION_MALL_CHANNELID, ii.Sku, ii.TimeStamp, ii.Stock, "F", "出错信息:" + Tools.Instance.Analysis(((string)jsonData["errorMessage"]).ToString().Trim()));
                    message += ii.Sku + "|" + ii.Stock.ToString() + "|" + ii.TimeStamp.ToString() + ";";
                    Log("库存更新失败：" + message, "F");
                }
                Log(result, "F");
                var sb1 = new StringBuilder();
                sb1.AppendLine("<span>" + "拍拍 运行paipaiAddItem方法 更新时出错:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错信息: " + result);
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错码:" + ((string)jsonData["errorCode"]).ToString().Trim());
                sb1.AppendLine("</br>");
                sb1.AppendLine("详细参数: ");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品名称: " + item.name);
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品SKU: " + item.localCode);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作人: " + Environment.UserName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作机号: " + Environment.MachineName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(item.localCode.Replace("GIO-", "").Trim(), item.productCode, result);
                return false;
            }
            return flage;

        }

        /// <summary>
        /// 更新图片
        /// </summary>
        /// <param name="Item"></param>
        private bool PaiPaiUploadImage(PPITEM Item)
        {
            
            // Uploads each image in imageList by index through modifyItemPic. Image 0 gets up to
            // five tries and stops at its first success; every other image gets one try. The
            // result follows image 0 only. With no images it mails, logs and returns false at
            // once.
            bool flage = true;
            if(Item.imageList.Count==0)
            {
                flage = false;
                Log(Item.localCode + "没有图片", "F");
                var sb1 = new StringBuilder();
                sb1.AppendLine("<span>" + "拍拍 运行PaiPaiUploadImage方法 更新时出错:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错信息: " + Item.localCode + "没有图片");
                sb1.AppendLine("</br>");
                sb1.AppendLine("出错码:");
                sb1.AppendLine("</br>");
                sb1.AppendLine("详细参数: " + Item.localCode + "没有图片");
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品名称: " + Item.name);
                sb1.AppendLine("</br>");
                sb1.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作人: " + Environment.UserName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("操作机号: " + Environment.MachineName);
                sb1.AppendLine("</br>");
                sb1.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                     Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());
                UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, Item.localCode + "没有图片");
                return flage;
            }
            // Index 0 is sent first; later images are still sent when image 0 never succeeded.
            for (int i = 0; i < Item.imageList.Count; i++)
            {
                int j = 0;
                bool flag = false;
                // j is the try count: 5 for the first image, 1 for the rest.
                if (i == 0)
                    j = 5;
                else
                    j = 1;
                for (int k = 0; k < j; k++)
                {
                    // flag holds the last try's outcome; for image 0 a success ends the retries.
                    if (flag && i == 0)
                    {
                        break;
                    }
                    // PasetoModifyPic shrinks a large file on disk as a side effect, and
                    // PasetoModifyPic2 repeats the same size check to attach the file, choosing
                    // the _120K copy when the original is over the limit.
                    List<FormField> paiformform = PasetoModifyPic(Item, i);
                    System.Collections.Generic.IDictionary<string, PaipaiFileItems> fileDataList = new System.Collections.Generic.Dictionary<string, PaipaiFileItems>();
                    fileDataList = PasetoModifyPic2(Item, i);
                    string result = string.Empty;
                    result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/modifyItemPic.xhtml", paiformform,fileDataList);
                    result = filterStr(result);
                    JObject jsonData = JObject.Parse(result);
                    if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
                    {
                        if (i == 0)
                            flage = false;
                        flag = false;
                        Log(result, "F");
                        // Error 681 on image 0: the first try re-sends the properties before the
                        // next try, and later 681 tries only write the local code to debug output.
                        // Other errors, and 681 on later images, are mailed.
                        if (j == 5 && ((string)jsonData["errorCode"]).ToString().Trim() == "681")
                        {//商品属性不完整
                            if (k == 0 ){
                                PaiPaiModifyProperties(Item);
                            }
                            if (result.Contains("商品属性不完整") && k > 0)
                            {
                                System.Diagnostics.Debug.WriteLine(Item.localCode + "\n");
                            }
                        }
                        else
                        {
                            var sb1 = new StringBuilder();
                            sb1.AppendLine("<span>" + "拍拍 运行PaiPaiUploadImage方法 更新时出错:");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("出错信息: " + result);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("出错码:" + ((string)jsonData["errorCode"]).ToString().Trim());
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("详细参数: "+"i="+i+"次，J="+k+"次");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("商品名称: " + Item.name);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("操作人: " + Environment.UserName);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("操作机号: " + Environment.MachineName);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("</span>");

                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                                 Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                                 Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());
                        }
                        // Every failed try goes to the error log, including tries followed by a
                        // successful one.
                        UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, result);

                    }
                    else
                    {
                        flag = true;
                        // Only a success of image 0 sets the result back to true after an
                        // earlier failed attempt of image 0.
                        if (i == 0)
                            flage = true;
                    }
                }
            }
            return flage;
        }
        /// <summary>
        /// 更新服装库存到图片尺码
        /// </summary>
        /// <param name="Item"></param>
        /// <returns></returns>
        private bool PaiPaiUploadStockImage(PPITEM Item)
        {

            // Uploads one stock image per colour in stockimageList, with up to two tries each.
            // Error 681 triggers a property update on the first try; other errors are mailed, and
            // every failure goes to the error log. The result is set by the latest outcome: an
            // image-0 failure sets false, any success sets true. An empty list returns true.
            bool flage = true;
            for (int i = 0; i < Item.stockimageList.Count; i++)
            {
                bool flag = false;
                for (int k = 0; k < 2; k++)
                {
                    if (flag)
                    {
                        break;
                    }
                    List<FormField> paiformform = PasetoModifyStocPic(Item, i);
                    System.Collections.Generic.IDictionary<string, PaipaiFileItems> fileDataList = new System.Collections.Generic.Dictionary<string, PaipaiFileItems>();
                    fileDataList = PasetoModifyStockPic2(Item, i);
                    string result = string.Empty;
                    result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/uploadItemStockImage.xhtml", paiformform, fileDataList);
                    result = filterStr(result);
                    JObject jsonData = JObject.Parse(result);
                    if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
                    {
                        if (i == 0)
                            flage = false;
                        Log(result, "F");
                        if (((string)jsonData["errorCode"]).ToString().Trim() == "681")
                        {//商品属性不完整
                            if (k == 0)
                            {
                                PaiPaiModifyProperties(Item);
                            }
                            if (result.Contains("商品属性不完整") && k > 0)
                            {
                                System.Diagnostics.Debug.WriteLine(Item.localCode + "\n");
                            }
                        }
                        else
                        {
                            var sb1 = new StringBuilder();
                            sb1.AppendLine("<span>" + "拍拍 运行PaiPaiUploadStockImage方法 更新时出错:");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("出错信息: " + result);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("出错码:" + ((string)jsonData["errorCode"]).ToString().Trim());
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("详细参数: " + "i=" + i + "次，J=" + k + "次");
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("商品名称: " + Item.name);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("商品SKU: " + Item.localCode.Replace("GIO-", ""));
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("操作人: " + Environment.UserName);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("操作机号: " + Environment.MachineName);
                            sb1.AppendLine("</br>");
                            sb1.AppendLine("</span>");

                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "F"),
                                                                 Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "T"),
                                                                 Tools.Instance.GetEmailRole(PaipaiSetting.UNION_MALL_ID, "C"), "拍拍API出错", sb1.ToString());
                        }
                        UnionMallBll.UMProductBLL.Instance.paipaierrlog(Item.localCode.Replace("GIO-", "").Trim(), Item.productCode, result);

                    }
                    else
                    {
                        flage = true;
                        flag = true;
                    }
                }
                
            }
            return flage;
        }
        /// <summary>
        /// 设置折扣
        /// </summary>
        /// <param name="Item"></param>
        private void PaiPaiModifyItemDiscount(PPITEM Item)
        {
            // Sends marketPrice and the QQ member discount through modifyItem; an error is only
            // logged.
            List<FormField> paiformform = PasetoModityDiscount(Item);
            string result = string.Empty;
            ApiClient api1 = new ApiClient();
            result = api1.InvokeOpenApi("http://api.paipai.com/item/modifyItem.xhtml", paiformform);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() != "0")
            {
                Log(result, "F");
            }
        }
        #region PP
        /// <summary>
        /// 获取在售表单
        /// </summary>
        /// <returns></returns>
        public static List<FormField> PasetoOnsale(string pageIndex)
        {
            // Form for the seller list query: itemState 1, page size 40, at the given page. The
            // Paseto and Paset builders only read PaipaiSetting and their arguments and make no
            // requests.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("format", PaipaiSetting.Format));
            formFields.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("pageSize", "40"));
            formFields.Add(new StringField("pageIndex", pageIndex));
            formFields.Add(new StringField("extendInfo", "0"));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("orderType", "0"));
            formFields.Add(new StringField("itemState", "1"));
            return formFields;
        }
        /// <summary>
        /// 获取上款表单
        /// </summary>
        /// <param name="Item"></param>
        /// <returns></returns>
        public static List<FormField> PasetoAdd(PPITEM Item)
        {
            // Form for addItem. Every stock row goes into stockJsonList with its price, count, SKU
            // and a colour and size attr, whatever its count; two rows give [{...},{...}] once the
            // trailing comma is cut. CR LF pairs are removed and backslashes become slashes across
            // the JSON text. With no stock rows the field is left out.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemName", Item.name));
            formFields.Add(new StringField("attr", Item.arrt));
            formFields.Add(new StringField("categoryId", Item.custom_class_id));
            formFields.Add(new StringField("classId", Item.metaclass_id));
            // These fields come from PPITEM members that none of the builders in this class
            // assign.
            formFields.Add(new StringField("validDuration", Item.valid_duration.ToString()));
            formFields.Add(new StringField("autoReload", Item.auto_reload.ToString()));
            formFields.Add(new StringField("itemState", Item.item_state));
            formFields.Add(new StringField("buyLimit", Item.buy_limit.ToString()));
            formFields.Add(new StringField("detailInfo", Item.detail_desc));
            formFields.Add(new StringField("freightId", Item.shippingfee_template_id));
            formFields.Add(new StringField("itemLocalCode", Item.localCode));
            formFields.Add(new StringField("invoiceItem", Item.flag_invoice.ToString()));
            formFields.Add(new StringField("guaranteeCompensation", Item.guarantee_genuine.ToString()));
            formFields.Add(new StringField("guarantee7Days", Item.guarantee_7day.ToString()));
            formFields.Add(new StringField("guarantee14Days", Item.guarantee_14day.ToString()));

            string stockJsonLists = "";//上架库存的sku
            if (Item.stockList.Count > 0)
            {
                for (int i = 0; i < Item.stockList.Count; i++)
                {
                    string stockJsonList = "";
                        stockJsonList = "{\"price\":\"" + Item.stockList[i].Price.ToString() + "\",\"num\":\"" + Item.stockList[i].Stock.ToString() + "\",\"stockId\":\"" + Item.stockList[i].Sku + "\",\"attr\":\"颜色:" + Item.stockList[i].ColorDesc + "|尺码:" + Item.stockList[i].SizeDesc + "\"}";
                        stockJsonLists = stockJsonLists + stockJsonList + ",";
                }
                stockJsonLists = "[" + stockJsonLists.Substring(0, stockJsonLists.Length - 1) + "]";
                stockJsonLists = stockJsonLists.Replace("\r\n", "");
                stockJsonLists = stockJsonLists.Replace("\\", "/");
                formFields.Add(new StringField("stockJsonList", stockJsonLists));
            }
            return formFields;

        }
        /// <summary>
        /// 7天保修
        /// </summary>
        /// <param name="Item"></param>
        /// <returns></returns>
        public static List<FormField> Pasetoguarantee7Days(PPITEM Item, bool used = false)
        {
            // freeReturn is "1" when used is true, otherwise "0"; the item is addressed by both
            // its code and its local code.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("itemCode", Item.productCode));
            formFields.Add(new StringField("itemLoadCode", Item.localCode));
            if (used)
                formFields.Add(new StringField("freeReturn", "1"));
            else
                formFields.Add(new StringField("freeReturn", "0"));
            return formFields;
        }
        /// <summary>
        /// 更新图片
        /// </summary>
        /// <param name="product"></param>
        /// <param name="index"></param>
        /// <param name="isnew"></param>
        /// <returns></returns>
        public static List<FormField> PasetoModifyPic(PPITEM product, int index,bool isnew=false)
        {
            // Form for modifyItemPic at the given image index. When isnew is false it also makes a
            // compressed copy of a large image next to the original; the file itself is attached
            // by PasetoModifyPic2.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("itemCode", product.productCode));
            formFields.Add(new StringField("itemLoadCode", product.localCode));
            formFields.Add(new StringField("index", index.ToString()));
            if (!isnew)
            {
                FileInfo oldfile = new FileInfo(product.imageList[index].ImagePath);
                // Size estimate is kilobytes plus 5: a 200 KB file gives 205, over 120, so
                // ImageChange.Thumbnail writes a copy at quality 95 to the _120K name.
                long filesize = long.Parse(oldfile.Length.ToString()) / 1024 + 5;
                // Only .jpg and .jpeg names get the _120K suffix; another extension leaves newpath
                // equal to the original path.
                string newpath = product.imageList[index].ImagePath.Replace(".jpg", "_120K.jpg").Replace(".jpeg", "_120K.jpeg");
                int percen = 95;
                if (filesize > 120)
                {
                    ImageEit.ImageChange eit = new ImageEit.ImageChange();
                    eit.Thumbnail(product.imageList[index].ImagePath, newpath, 0, 800, percen, ImageEit.ImageChange.ImgThumbnailType.WHBB);
                    oldfile = new FileInfo(newpath);
                    filesize = long.Parse(oldfile.Length.ToString()) / 1024 + 3;
                    // Quality drops by 5 per pass and the copy is rebuilt from the original until
                    // the estimate, kilobytes plus 3, is 120 or less: 95, 90, 85 and so on.
                    while (filesize > 120)
                    {
                        percen = percen - 5;
                        oldfile = new FileInfo(newpath);
                        if (filesize > 120)
                        {
                            eit.Thumbnail(product.imageList[index].ImagePath, newpath, 0, 800, percen, ImageEit.ImageChange.ImgThumbnailType.WHBB);
                        }
                        oldfile = new FileInfo(newpath);
                        filesize = long.Parse(oldfile.Length.ToString()) / 1024 + 3;
                    }
                }
            }
            return formFields;
        }
        /// <summary>
        /// Builds the "pic" file part for modifyItemPic: the original when its estimate (kilobytes
        /// plus 5) is 120 or less, otherwise the _120K copy rebuilt by the same quality-stepping
        /// loop as PasetoModifyPic.
        /// </summary>
        public static System.Collections.Generic.IDictionary<string, PaipaiFileItems>   PasetoModifyPic2(PPITEM product, int index)
        {
            System.Collections.Generic.IDictionary<string, PaipaiFileItems> fileDataList = new System.Collections.Generic.Dictionary<string, PaipaiFileItems>();
            FileInfo oldfile = new FileInfo(product.imageList[index].ImagePath);
                long filesize = long.Parse(oldfile.Length.ToString()) / 1024 + 5;
                string newpath = product.imageList[index].ImagePath.Replace(".jpg", "_120K.jpg").Replace(".jpeg", "_120K.jpeg");
                int percen = 95;
                if (filesize > 120)
                {
                    ImageEit.ImageChange eit = new ImageEit.ImageChange();
                    eit.Thumbnail(product.imageList[index].ImagePath, newpath, 0, 800, percen, ImageEit.ImageChange.ImgThumbnailType.WHBB);
                    oldfile = new FileInfo(newpath);
                    filesize = long.Parse(oldfile.Length.ToString()) / 1024 + 3;
                    while (filesize > 120)
                    {
                        percen = percen - 5;
                        oldfile = new FileInfo(newpath);
                        if (filesize > 120)
                        {
                            eit.Thumbnail(product.imageList[index].ImagePath, newpath, 0, 800, percen, ImageEit.ImageChange.ImgThumbnailType.WHBB);
                        }
                        oldfile = new FileInfo(newpath);
                        filesize = long.Parse(oldfile.Length.ToString()) / 1024 + 3;
                    }
                    fileDataList.Add("pic", new PaipaiFileItems(new System.IO.FileInfo(newpath)));
                }
                else
                {
                    fileDataList.Add("pic", new PaipaiFileItems(new System.IO.FileInfo(product.imageList[index].ImagePath)));
                }
            return fileDataList;
        }
        /// <summary>
        /// 更新款式图片
        /// </summary>
        /// <param name="product"></param>
        /// <param name="index"></param>
        /// <param name="isnew"></param>
        /// <returns></returns>
        public static System.Collections.Generic.IDictionary<string, PaipaiFileItems> PasetoModifyStockPic2(PPITEM product, int index, bool isnew = false)
        {
            // Same compression rule for a stock image; when isnew is true the dictionary comes
            // back empty and no file is attached.
            System.Collections.Generic.IDictionary<string, PaipaiFileItems> fileDataList = new System.Collections.Generic.Dictionary<string, PaipaiFileItems>();
            
            if (!isnew)
            {
                FileInfo oldfile = new FileInfo(product.stockimageList[index]._imagePath);
                long filesize = long.Parse(oldfile.Length.ToString()) / 1024 + 5;
                string newpath = product.stockimageList[index]._imagePath.Replace(".jpg", "_120K.jpg").Replace(".jpeg", "_120K.jpeg");
                int percen = 95;
                if (filesize > 120)
                {
                    ImageEit.ImageChange eit = new ImageEit.ImageChange();
                    eit.Thumbnail(product.stockimageList[index]._imagePath, newpath, 0, 800, percen, ImageEit.ImageChange.ImgThumbnailType.WHBB);
                    oldfile = new FileInfo(newpath);
                    filesize = long.Parse(oldfile.Length.ToString()) / 1024 + 3;
                    while (filesize > 120)
                    {
                        percen = percen - 5;
                        oldfile = new FileInfo(newpath);
                        if (filesize > 120)
                        {
                            eit.Thumbnail(product.stockimageList[index]._imagePath, newpath, 0, 800, percen, ImageEit.ImageChange.ImgThumbnailType.WHBB);
                        }
                        oldfile = new FileInfo(newpath);
                        filesize = long.Parse(oldfile.Length.ToString()) / 1024 + 3;
                    }
                    fileDataList.Add("pic", new PaipaiFileItems(new System.IO.FileInfo(newpath)));
                }
                else
                {
                    fileDataList.Add("pic", new PaipaiFileItems(new System.IO.FileInfo(product.stockimageList[index]._imagePath)));
                }
            }
            return fileDataList;
        }
        /// <summary>
        /// Form for uploadItemStockImage: stockStr names the colour the picture belongs to, using
        /// the same colour text as the item's stock rows.
        /// </summary>
        public static List<FormField> PasetoModifyStocPic(PPITEM product, int index, bool isnew = false)
        {
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("itemCode", product.productCode));
            formFields.Add(new StringField("itemLoadCode", product.localCode));
            formFields.Add(new StringField("stockStr", "颜色:" + product.stockimageList[index]._color));
            return formFields;
        }
        /// <summary>
        /// 更新title
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public static List<FormField> PasetoModifyTitle(PPITEM product)
        {
            // Title-only form for modifyItem; no charset field is sent with it.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemCode", product.productCode));
            formFields.Add(new StringField("itemName", product.name));
            return formFields;
        }
        /// <summary>
        /// 更新style页面
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public static List<FormField> PasetoModifyDesc(PPITEM product)
        {
            // Description form for modifyItemDetailInfo; detail_desc is sent as it stands, so any
            // clean-up has to happen before this call.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemCode", product.productCode));
            formFields.Add(new StringField("detailInfo", product.detail_desc));
            return formFields;
        }
        /// <summary>
        /// 设置品牌等属性
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
 
        public static List<FormField> PasetoModifyProperties(PPITEM product)
        {
            // Property form for modifyItem with a fixed cityId; no charset or sellerUin is
            // included.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemCode", product.productCode));
            formFields.Add(new StringField("attr", product.arrt));
            formFields.Add(new StringField("categoryId", product.custom_class_id));
            formFields.Add(new StringField("classId", product.metaclass_id));
            formFields.Add(new StringField("cityId", "2801"));
                return formFields;
        }
        public static List<FormField> PasetoModifysizecolor(PPITEM product)
        {
            // One stockInfo field per SKU as price,count,colour|size,sku with the colour and size
            // labels, so three SKUs give three fields with the same name.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemCode", product.productCode));
            if (product.stockList.Count > 0)
            {
                for (int j = 0; j < product.stockList.Count; j++)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.Append(product.stockList[j].Price.ToString() + "," + product.stockList[j].Stock.ToString());
                    sb.Append(",颜色:" + product.stockList[j].ColorDesc + "|尺码:" + product.stockList[j].SizeDesc + "," + product.stockList[j].Sku);
                    formFields.Add(new StringField("stockInfo", sb.ToString()));
                }
            }
            return formFields;
        }
        public static List<FormField> PasetoModifyProperties(PPITEM product, string fre)
        {
            // Overload that sets only sellerPayFreight from fre, with no freight template.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemCode", product.productCode));
            formFields.Add(new StringField("sellerPayFreight", fre));//0有运费，1免运费
            return formFields;
        }
        /// <summary>
        /// 设置运费字段如果是免运费请将该字段设置为１ 否者默认为非免运费
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public static List<FormField> PasetoFreeShip(PPITEM product)
        {
            // Free-shipping form: sellerPayFreight 1 with no freight template.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemCode", product.productCode));
            formFields.Add(new StringField("sellerPayFreight", "1"));
            return formFields;
        }

  
        /// <summary>
        /// 上传图片到windows空间
        /// </summary>
        /// <param name="path"></param>
        /// <param name="styl"></param>
        /// <returns></returns>
        public static List<FormField> PasetUploadPhoto(string path, string styl)
        {
            // Upload form for a fixed album path; the file goes in as a FileField and its name is
            // the first 11 characters of styl followed by the file's own name.
            List<FormField> formFields = new List<FormField>();
            System.IO.FileInfo nFileInfo = new System.IO.FileInfo(path);
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("path", "/dce98495-e32d-4a5a-896c-02e57f5cfefa/"));
            formFields.Add(new FileField("pic", path));
            formFields.Add(new StringField("fileName", styl.Substring(0, 11) + nFileInfo.Name));
            return formFields;
        }
        public static List<FormField> PasetUploadPhotoPhone(string path, string UploadPath)
        {
            // Form for an upload to a chosen album path; the file is attached separately by
            // PasetUploadPhotoPic.
            List<FormField> formFields = new List<FormField>();
            System.IO.FileInfo nFileInfo = new System.IO.FileInfo(path);
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("path", UploadPath));
            formFields.Add(new StringField("fileName",  nFileInfo.Name));
            return formFields;
        }
        public static System.Collections.Generic.IDictionary<string, PaipaiFileItems> PasetUploadPhotoPic(string path)
        {
            System.Collections.Generic.IDictionary<string, PaipaiFileItems> fileDataList = new System.Collections.Generic.Dictionary<string, PaipaiFileItems>();
            fileDataList.Add("pic", new PaipaiFileItems(new System.IO.FileInfo(path)));
            return fileDataList;
        }
        /// <summary>
        /// 获取windwos空间相册列表
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<FormField> PasetPhotoList(string path)
        {
            // Album list form for one path: "/" for the root or "/<id>/" for a child, as
            // paipaiphotolist builds it.
            List<FormField> formFields = new List<FormField>();
            System.IO.FileInfo nFileInfo = new System.IO.FileInfo(path);
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("path", path));
            return formFields;
        }

        /// <summary>
        /// 更改运费为有运费
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public static List<FormField> PasetoShip(PPITEM product)
        {
            // Charged-freight form: sellerPayFreight 0 together with freightId 10.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemCode", product.productCode));
            formFields.Add(new StringField("sellerPayFreight", "0"));//0有运费，1免运费
            formFields.Add(new StringField("freightId", "10"));
            return formFields;
        }

        /**
         * 商品折扣调价格
         */
        public static List<FormField> PasetoModityDiscount(PPITEM Item)
        {
            // Discount choice: price 15000 with market price 20000 gives 0.75, below 0.95, so
            // qqDiscount is sent; 19500 / 20000 = 0.975 sends qqDiscount1. A market price of 0
            // makes the division throw DivideByZeroException.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemCode", Item.productCode));
            formFields.Add(new StringField("marketPrice", Item.market_price.ToString()));//标称价格
            if (decimal.Parse(Item.price.ToString()) / decimal.Parse(Item.market_price.ToString()) < decimal.Parse("0.95"))
                formFields.Add(new StringField("qqVipDiscount", Item.qqDiscount.ToString()));//QQ会员折扣
            else
            formFields.Add(new StringField("qqVipDiscount", Item.qqDiscount1.ToString()));//QQ会员折扣
            return formFields;

        }
        /// <summary>
        /// 更改价格
        /// </summary>
        /// <param name="Item"></param>
        /// <returns></returns>
        public static List<FormField> PasetoModifyPrice(PPITEM Item)
        {
            // Same discount choice as PasetoModityDiscount, plus a stockJsonList of the rows that
            // qualify.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemCode", Item.productCode));
            formFields.Add(new StringField("marketPrice", Item.market_price.ToString()));//标称价格

            if (decimal.Parse(Item.price.ToString()) / decimal.Parse(Item.market_price.ToString()) < decimal.Parse("0.95"))
                formFields.Add(new StringField("qqVipDiscount", Item.qqDiscount.ToString()));//QQ会员折扣


            else
                formFields.Add(new StringField("qqVipDiscount", Item.qqDiscount1.ToString()));//QQ会员折扣
             string stockJsonLists = "";//上架库存的sku
             if (Item.stockList.Count > 0)
             {
                 for (int i = 0; i < Item.stockList.Count; i++)
                 {
                     string stockJsonList = "";
                     // A row goes in when it has stock or is the first row: counts 0, 3, 0 give
                     // entries for rows 0 and 1 only, so the list is never empty when rows exist.
                     if (Item.stockList[i].Stock > 0 || i == 0)//这边会有脏款号，但是加上这样的判断又会导致款号只剩1款1码的情况
                     {
                         stockJsonList = "{\"price\":\"" + Item.stockList[i].Price.ToString() + "\",\"num\":\"" + Item.stockList[i].Stock.ToString() + "\",\"stockId\":\"" + Item.stockList[i].Sku + "\",\"attr\":\"颜色:" + Item.stockList[i].ColorDesc + "|尺码:" + Item.stockList[i].SizeDesc + "\"}";
                         stockJsonLists = stockJsonLists + stockJsonList + ",";
                     }
                 }
                 // Row 0 is always included, so there is always a trailing comma to cut before the
                 // brackets are added.
                 stockJsonLists = "[" + stockJsonLists.Substring(0, stockJsonLists.Length - 1) + "]";
                 stockJsonLists = stockJsonLists.Replace("\r\n", "");
                 stockJsonLists = stockJsonLists.Replace("\\", "/");
                 formFields.Add(new StringField("stockJsonList", stockJsonLists));
             }
            return formFields;
        }
        public static List<FormField> PasetoModifyOnlyStock(PPITEM Item)
        {
            // Same as PasetoModifyPrice without marketPrice.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemCode", Item.productCode));

            if (decimal.Parse(Item.price.ToString()) / decimal.Parse(Item.market_price.ToString()) < decimal.Parse("0.95"))
                formFields.Add(new StringField("qqVipDiscount", Item.qqDiscount.ToString()));//QQ会员折扣


            else
                formFields.Add(new StringField("qqVipDiscount", Item.qqDiscount1.ToString()));//QQ会员折扣
            string stockJsonLists = "";//上架库存的sku
            if (Item.stockList.Count > 0)
            {
                for (int i = 0; i < Item.stockList.Count; i++)
                {
                    string stockJsonList = "";
                    if (Item.stockList[i].Stock > 0 || i == 0)//这边会有脏款号，但是加上这样的判断又会导致款号只剩1款1码的情况
                    {
                        stockJsonList = "{\"price\":\"" + Item.stockList[i].Price.ToString() + "\",\"num\":\"" + Item.stockList[i].Stock.ToString() + "\",\"stockId\":\"" + Item.stockList[i].Sku + "\",\"attr\":\"颜色:" + Item.stockList[i].ColorDesc + "|尺码:" + Item.stockList[i].SizeDesc + "\"}";
                        stockJsonLists = stockJsonLists + stockJsonList + ",";
                    }
                }
                stockJsonLists = "[" + stockJsonLists.Substring(0, stockJsonLists.Length - 1) + "]";
                stockJsonLists = stockJsonLists.Replace("\r\n", "");
                stockJsonLists = stockJsonLists.Replace("\\", "/");
                formFields.Add(new StringField("stockJsonList", stockJsonLists));
            }
            return formFields;
        }
        /// <summary>
        /// 上、下架 商品
        /// </summary>
        /// <param name="IID"></param>
        /// <param name="Status"></param>
        /// <returns></returns>
        public static List<FormField> PasetoModifyProductStatus(string IID, string Status)
        {
            // State form addressed by itemCode.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemCode", IID));
            formFields.Add(new StringField("itemState", Status));
            return formFields;
        }
        public static List<FormField> PasetoModifyProductStatus2(string IID, string Status)
        {
            // State form addressed by itemLocalCode.
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemLocalCode", IID));
            formFields.Add(new StringField("itemState", Status));
            return formFields;
        }
        #endregion
        /// <summary>
        /// 获取拍拍商品的编码
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        private string GetSearchItem(string styleID)
        {
            
            // Reads only the local map; no request goes to Paipai.
            string productCode=  UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, styleID);

            return productCode;
        }
        /// <summary>
        /// 获取拍拍商品的编码
        /// </summary>
        /// <param name="itemCode"></param>
        /// <returns></returns>
        public string GetSearchItemByPaipai(string itemCode)
        {
            // Fetches an item by Paipai code and returns the code from the reply, or an empty
            // string on error.
            string productCode = string.Empty;
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemCode", itemCode));
            string result = string.Empty;
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/getItem.xhtml", formFields);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() == "0")
            {
                productCode = ((string)jsonData["itemCode"]).ToString().Trim();
                productCode = Tools.Instance.Analysis(productCode);

            }
            return productCode;
        }
        /// <summary>
        /// 获取paipai的sku
        /// </summary>
        /// <param name="style"></param>
        public string SaveOnsales(string style)
        {
            // Fetches an item by local code and stores every stockLocalCode with its stockCount
            // through SaveOnSaleInvy; a stockCount that isn't an integer makes int.Parse throw.
            // The returned string stays at its initial empty value.
            string productCode = string.Empty;
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemLocalCode", style));
            string result = string.Empty;
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/getItem.xhtml", formFields);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() == "0")
            {
                JArray jsonList = (JArray)jsonData["stockList"];
                for (int i = 0; i < jsonList.Count; i++)
                {
                    string skuID = Tools.Instance.Analysis(((string)jsonList[i]["stockLocalCode"]).ToString());
                    int stock =int.Parse( Tools.Instance.Analysis(((string)jsonList[i]["stockCount"]).ToString()));
                    UnionMallBll.UMOnSaleBLL.Instance.SaveOnSaleInvy(PaipaiSetting.UNION_MALL_CHANNELID.ToString(), skuID, stock,"");

                    
                }

              
            }
            return productCode;
        }
        /// <summary>
        /// 获取拍拍商品的编码
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public string GetSearchItemID(string styleID)
        {
            // Paipai search by local code: returns the item code, or an empty string when
            // errorCode isn't "0". Callers store a hit with GetSku state "1".
            string productCode = string.Empty;
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemLocalCode", styleID));
            string result = string.Empty;
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/getItem.xhtml", formFields);
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() == "0")
            {
                productCode = ((string)jsonData["itemCode"]).ToString().Trim();
                productCode = Tools.Instance.Analysis(productCode);

            }
            return productCode;
        }
        /// <summary>
        /// 获取拍拍sku列表
        /// </summary>
        /// <param name="productcode"></param>
        /// <returns></returns>
        public List<string> GetOnsaleStocklist(string productcode)
        {
            // Returns the distinct stockLocalCode values of a Paipai item in reply order; CR LF
            // and backslashes are removed from the reply before parsing. An error reply gives an
            // empty list.
            List<string> stockList = new List<string>();
            string productCode = string.Empty;
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemCode",productcode));
            string result = string.Empty;
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/getItem.xhtml", formFields);
            result = result.Replace("\r\n", "");
            result = result.Replace("\\", "/");
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() == "0")
            {
                productCode = ((string)jsonData["itemCode"]).ToString().Trim();
                productCode = Tools.Instance.Analysis(productCode);

                JArray jsonList = (JArray)jsonData["stockList"];
                for (int i = 0; i < jsonList.Count; i++)
                {
                    string skuID = ((string)jsonList[i]["stockLocalCode"]).ToString().Trim();
                    skuID = Tools.Instance.Analysis(skuID);
                    if (!stockList.Contains(skuID))
                        stockList.Add(skuID);
                }

            }
            return stockList;
        }

        public bool CheckItemStockByPIC(PPITEM item, ref bool imges)
        {
            // Returns true when some stock-image colour text doesn't appear anywhere in the
            // getItem reply, or when picLin3 is missing; callers use true to upload stock images
            // again.
            bool flage = false;


            string productCode = string.Empty;
            List<FormField> formFields = new List<FormField>();
        formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("itemCode", item.productCode));
            string result = string.Empty;
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/getItem.xhtml", formFields);
            result = result.Replace("\r\n", "");
            result = result.Replace("\\", "/");
            JObject jsonData = JObject.Parse(result);
            if (((string)jsonData["errorCode"]).ToString().Trim() == "0")
            {
                productCode = ((string)jsonData["itemCode"]).ToString().Trim();
                productCode = Tools.Instance.Analysis(productCode);


                JArray jsonList = (JArray)jsonData["stockList"];
                int stocklistcount = jsonList.Count;
                for (int i = 0; i < item.stockimageList.Count; i++)
                {
                    // Substring test on the whole reply text, so a colour name found in any field
                    // counts as present.
                    if (!result.Contains(item.stockimageList[i]._color))
                    {
                        flage = true;
                        break;
                    }
                }
                try
                {
                    // A missing field casts to null and ToString throws, which the catch turns
                    // into true. A present field leaves the colour check result as it is.
                    string imgl = ((string)jsonData["picLin3"]).ToString().Trim();
                }
                catch
                {
                    flage = true;
                }
            }
            return flage;
        }

        /// <summary>
        /// 获取在优化库中款式下的所有图片
        /// </summary>
        /// <param name="product"></param>
        /// <param name="styleCode">款式代码</param>
        /// <param name="colorCode">颜色代码</param>
        private static void AddProductImage(PPITEM product, string styleCode, string colorCode)
        {
            // Images come from the style's folder on the photo share; a missing folder returns
            // with imageList left empty.
            string path1 = @"\\photos.example\productphoto\" + styleCode;
            // The colour argument is replaced with the style's default colour, so callers passing
            // a colour key or "*" get the same images.
            colorCode = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleCode);
            // Cover search: first a _120K file of the default colour, then its full-size file,
            // then the full-size pattern for any colour; only the first match is kept.
            string fileName = colorCode + "_2_*3_" + "0800_0800*_120K.jpg";    //Eo默认格式, 首先应有一张封面图。 封面图使用最新的， 然后再使用系统默认图片格式相关的图片
            if (!Directory.Exists(path1))
            {
                return;
            }
            List<string> fileList = new List<string>();
            string[] files = System.IO.Directory.GetFiles(path1,
                                fileName);
            if (files.Length == 0)
            {
                fileName = colorCode + "_2_1_3_" + "0800_0800*.jpg";
                files = System.IO.Directory.GetFiles(path1,
                           fileName);
            }
            if (files.Length == 0)
            {
                fileName = "*_2_1_30800_0800*.jpg";
                files = System.IO.Directory.GetFiles(path1,
                               fileName);
            }
            if (files.Length != 0)
            {
                fileList.Add(files[0]);
            }
            // Other images: the default colour's B2C files, or every colour's B2C files when that
            // colour has none.
            fileName = colorCode + "_1*0800_0800_B2C.jpg";
            files = System.IO.Directory.GetFiles(path1,
                          fileName);
            if (files.Length == 0)
            {
                fileName = "*_1*0800_0800_B2C.jpg";
                files = System.IO.Directory.GetFiles(path1,
                          fileName);
            }
            if (files.Length != 0)
            {
                foreach (string f in files)
                {
                    // A _120K copy is used when it exists and was created within the last three
                    // days; an older or missing copy falls back to the original file.
                    string fp = f.Replace(".jpg","_120K.jpg");
                    if (File.Exists(fp))
                    {
                        FileInfo fi = new FileInfo(fp);
                        if (fi.CreationTime > DateTime.Now.AddDays(-3))
                            fileList.Add(fp);
                        else
                            fileList.Add(f);
                    }
                    else
                        fileList.Add(f);
                }
            }
            int i = 0;
            foreach (string fileName1 in fileList)
            {
                // A file that fails here is skipped without counting toward the limit of five.
                try
                {
                    // At most five images are kept: the cover plus the first four others in
                    // GetFiles order.
                    if (i >= 5)
                    {
                        break;
                    }
                    FileInfo info = new FileInfo(fileName1);
                    ProductImage productImage = new ProductImage(info.FullName);
                    product.imageList.Add(productImage);
                    i++;
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// 获取在优化库中款式下各颜色的库存图片
        /// </summary>
        /// <param name="product"></param>
        private static void AddProductStockImage(PPITEM product)
        {
           
            // Picks one stock image per colour in stock row order. A new colour is noticed only
            // when it differs from the previous row's colour, so rows have to be grouped by
            // colour.
            string currentcolorid = string.Empty;
            for (int i = 0; i < product.stockList.Count; i++)
            {
                // SKU layout: characters 0 to 10 are the style and 11 to 12 the colour, so a SKU
                // shorter than 13 characters throws here.
                string styleCode = product.stockList[i].Sku.Substring(0, 11), colorCode = product.stockList[i].Sku.Substring(11, 2), colorid = product.stockList[i].ColorDesc;
                 string path1 = @"\\photos.example\productphoto\" + styleCode;
                if(currentcolorid!=colorCode)
                {
                    currentcolorid=colorCode;
                        string fileName = colorCode + "_1_2_1_" + "0800_0800*_120K.jpg";
                        if (!Directory.Exists(path1))
                        {
                            // A missing style folder ends the method, keeping the stock images of
                            // colours already handled.
                            return;
                        }
                        string[] files = System.IO.Directory.GetFiles(path1,
                                            fileName);
                        if (files.Length != 0)
                        {
                            FileInfo info = new FileInfo(files[0]);
                            // A _120K match older than three days is dropped and the search moves
                            // on to full-size files.
                            if (info.CreationTime < DateTime.Now.AddDays(-3))
                            {
                                files = new string[0];
                            }
                        }
                        if (files.Length == 0)
                        {
                            fileName = colorCode + "_1_" + "*" + "0800_0800*.jpg";
                            files = System.IO.Directory.GetFiles(path1,
                                       fileName);
                        }
                        if (files.Length == 0)
                        {
                            fileName = colorCode + "_*_" + "*" + "0800_0800*_120K.jpg";
                            files = System.IO.Directory.GetFiles(path1,
                                       fileName);
                            if (files.Length != 0)
                            {

                                FileInfo info = new FileInfo(files[0]);
                                if (info.CreationTime < DateTime.Now.AddDays(-3))
                                {
                                    files = new string[0];
                                }
                            }
                        }
                        if (files.Length == 0)
                        {
                            fileName = colorCode + "_*_" + "*" + "0800_0800*.jpg";
                            files = System.IO.Directory.GetFiles(path1,
                                       fileName);
                        }
                        if (files.Length == 0)
                        {
                            // Last resort: any .jpg whose name starts with the colour code and an
                            // underscore.
                            fileName = colorCode + "_" + "*.jpg";
                            files = System.IO.Directory.GetFiles(path1,
                                       fileName);
                        }
                        // The image is tied to the row's ColorDesc, which PasetoModifyStocPic
                        // sends as the colour.
                        if (files.Length != 0)
                            product.stockimageList.Add(new StockImage(files[0], colorid));

                }

            }
        }

        /// <summary>
        /// 更新款式属性 上下架款式
        /// </summary>
        /// <param name="stylid"></param>
        /// <returns></returns>
        public bool updateallstyle(string stylid)
        {
            // Per-colour refresh of mapped items: properties, then title and description, images
            // and a stock-based state. Returns false when nothing was built, when any item has no
            // stored code, or when its main images fail; a property failure alone doesn't change
            // the result.
            bool flage = true;
            List<PPITEM> PPItemsS = GetPPitemS(stylid);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                         item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                            flage = false;
                        else
                        {
                            if (PaiPaiModifyProperties(item))
                            {
                                PaiPaiModifyDesc(item);
                                if (!PaiPaiUploadImage(item))
                                {
                                    flage = false;
                                    PaiPaiModifyProductStatus(item.productCode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));
                                    continue;
                                }
                                else
                                {
                                    int tempInt = 0;
                                    for (int i = 0; i < item.stockList.Count; i++)
                                    {
                                        tempInt = tempInt + item.stockList[i].Stock;
                                    }
                                    if (tempInt > 0)
                                        PaiPaiModifyProductStatus(item.productCode, "IS_FOR_SALE", item.localCode.Replace("GIO-", ""));
                                    else
                                        PaiPaiModifyProductStatus(item.productCode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));
                                }
                            }
                        }
                    }
                }
                else
                    flage = false;
            }
            else
                flage = false;
            return flage;
        }

        /// <summary>
        /// 更新拍拍属性
        /// </summary>
        /// <param name="stylid"></param>
        /// <returns></returns>
        public bool updateVproperties(string stylid)
        {
            // Sends properties for the whole-style item, finding its code by search when none is
            // stored. The result is the property call's result, or false when no code is found or
            // nothing was built.
            bool flage = true;
            List<PPITEM> PPItemsS = GetPPitemS_all(stylid, true);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                         item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                        { 
                             string productCode = GetSearchItemID(item.localCode);
                            if (!string.IsNullOrEmpty(productCode))
                            {
                                item.productCode = productCode;
                                UnionMallBll.UMProductBLL.Instance.GetSku(PaipaiSetting.UNION_MALL_ID, item.localCode, productCode, "1");
                                Log("搜索在售是否包含该款号:" + productCode);
                            }
                        }
                        if (string.IsNullOrEmpty(item.productCode))
                            flage = false;
                        else
                        {

                            flage = PaiPaiModifyProperties(item);
                        }
                    }
                }
                else
                    flage = false;
            }
            else
                flage = false;
            return flage;
        }

        /// <summary>
        /// 更新拍拍免运费和运费
        /// </summary>
        /// <param name="stylid"></param>
        /// <returns></returns>
        public bool updateFproperties(string stylid,bool fre)
        {
            // Sets the state from the stock total and then the freight for the whole-style item.
            // With zero stock the item goes in store and freight isn't sent; otherwise it goes on
            // sale and fre picks free (true) or charged freight, whose result becomes the return
            // value.
            bool flage = true;
            List<PPITEM> PPItemsS = GetPPitemS_all_onhand(stylid, true);
            if (PPItemsS != null)
            {
                if (PPItemsS.Count > 0)
                {
                    foreach (PPITEM item in PPItemsS)
                    {
                        item.productCode = UnionMallBll.UMProductBLL.Instance.LoadSkuIID(PaipaiSetting.UNION_MALL_ID, item.localCode.Replace("GIO-", ""));
                        if (string.IsNullOrEmpty(item.productCode))
                        {
                            string productCode = GetSearchItemID(item.localCode);
                            if (!string.IsNullOrEmpty(productCode))
                            {
                                item.productCode = productCode;
                                UnionMallBll.UMProductBLL.Instance.GetSku(PaipaiSetting.UNION_MALL_ID, item.localCode, productCode, "1");
                                Log("搜索在售是否包含该款号:" + productCode);
                            }
                        }
                        if (string.IsNullOrEmpty(item.productCode))
                            flage = false;
                        else
                    {
                        int tempInt = 0;
                        for (int i = 0; i < item.stockList.Count; i++)
                        {
                            tempInt = tempInt + item.stockList[i].Stock;
                        }
                        if (tempInt > 0)
                        {
                            PaiPaiModifyProductStatus(item.productCode, "IS_FOR_SALE", item.localCode.Replace("GIO-", ""));
                        }
                        else
                        {
                            PaiPaiModifyProductStatus(item.productCode, "IS_IN_STORE", item.localCode.Replace("GIO-", ""));
                            continue;
                        }
                        if (fre)
                        {
                            flage = PaiPaiFreeShipping(item);
                        }
                        else
                        {
                            flage = PaiPaiShipping(item);
                        }
                    }
                    }
                }
                else
                    flage = false;
            }
            else
                flage = false;
            return flage;
        }
    }
}
