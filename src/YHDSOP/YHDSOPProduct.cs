/*
 * Keeps a product catalogue in step with the mall's open API: it creates or extends products,
 * pushes stock, prices and description HTML, and downloads categories, attributes and SKU mappings
 * into the local stores behind UMProductBLL, UMCategoryBLL and UMPropertyBLL. Every remote call
 * builds a string dictionary whose "method" entry names the API operation and sends it through
 * YHDSOPAPI.Instance.apiclick, optionally with a list of local files. Replies are parsed as JSON
 * and judged by response.errorCount or by substrings such as "updateCount":1. Failures go to the
 * inherited Log with the "F" flag and are mailed to the F/T/C roles from Tools.GetEmailRole.
 * UploadProduct chains DownSKUN, then MaintainProduct or UploadNewProduct, then the verify
 * submission, so the local SKU mapping decides which branch runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallEntity;
using UnionMallSync.MALLHTML;
using UnionMallBll;
using Tiger.Common;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using ImageEit;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading;

namespace UnionMallSync.YHDSOP
{
    /// <summary>
    /// The ISyncProduct entry points are DownloadSku, UpdatePrice, UpdateOnhand, UpdateDesc and
    /// UploadProduct; the other public and private members are the steps they call. No instance
    /// state is kept between calls: everything is read from the BLL singletons or the API on each
    /// call.
    /// </summary>
    public class YHDSOPProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// The type argument is not read; this overload only refreshes the category attribute
        /// definitions through GetNormalProp.
        /// </summary>
        public void DownloadSku(string type) {
            GetNormalProp();
        }

        /// <summary>
        /// The error text gathered by Updateprices is held in a local and dropped, so callers see
        /// results only through the log and the mails.
        /// </summary>
        public void UpdatePrice(string styleID)
        {
            // errmsg only exists to satisfy the ref parameter; nothing reads it afterwards.
            string errmsg = "";
            Updateprices(styleID, ref errmsg);
        }

        public void UpdateOnhand(string styleID)
        {
            string errmsg = "";
            // A trimmed 15-character ID is treated as a single SKUN and only that SKU's stock is
            // sent. Anything else is taken as a style and its first 11 characters select every SKU
            // of it, so the ID must have at least 11 characters.
            if (styleID.Trim().Length == 15) UpdateSKUinvy(styleID, ref errmsg);
            else UpdateStyleinvy(styleID, ref errmsg);
        }

        public void UpdateDesc(string styleID)
        {
            string errmsg = "";
            // "all" in any letter case and with surrounding spaces selects every style returned by
            // GetStyleArr for this mall. Each call overwrites errmsg, so only the outcome of the
            // last style remains in it.
            if (styleID.ToUpper().Trim() == "ALL")
            {
                List<string> style = new List<string>();
                style = UMProductBLL.Instance.GetStyleArr(YHDSOPSetting.UNION_MALL_ID);
                if (style.Count > 0)
                {
                    Log("一共更新队列:" + style.Count.ToString());
                    for (int i = 0; i < style.Count; i++)
                    {
                        // The logged position is the zero-based loop index, so the first style is
                        // reported as 0.
                        Log("更新第" + i.ToString());
                        UpdateProductDesc(style[i], ref errmsg);
                    }
                }
            }
            else
            {
                UpdateProductDesc(styleID, ref errmsg);
            }
        }

        public void UploadProduct(string styleID)
        {
            // DownSKUN runs first so that the local SKU table reflects what the mall already holds
            // for this style; GetSku then decides between extending an existing product and
            // creating a new one.
            DownSKUN(styleID);
            DataTable skuns = UMProductBLL.Instance.GetSku(YHDSOPSetting.UNION_MALL_ID, styleID);
            if (skuns.Rows.Count > 0)
            {
                // Rows exist, so the style is already on the mall: missing colours and sizes are
                // added as child products, and the product is then resubmitted for verification.
                MaintainProduct(styleID);
                sumbitProduct(styleID);
            }
            else {
                // No mapped SKUs: the product is created, submitted, and DownSKUN runs again so
                // the IDs the mall assigned to the new children are stored locally.
                UploadNewProduct(styleID);
                sumbitProduct(styleID);
                DownSKUN(styleID);
            }
        }

        /// <summary>
        /// This parameterless overload has an empty body.
        /// </summary>
        public void DownloadSku()
        {

        }

        public void DownSKUN()
        {
            // An empty style ID adds no outerIdList filter, so the download walks every serial
            // product in the shop.
            DownSKUN("");
        }
        /// <summary>
        /// 下载SKUN号
        /// </summary>
        public void DownSKUN(string styleid)
        {
            // The first page is requested with 100 rows. The outerIdList filter is added only for
            // an 11-character style ID; any other length falls back to listing everything.
            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("method", "yhd.serial.products.search");
            parameter.Add("curPage", "1");
            parameter.Add("pageRows", "100");
            if (styleid != "" && styleid.Length == 11)
            {
                parameter.Add("outerIdList", styleid);
            }
            string strResult = YHDSOPAPI.Instance.apiclick(parameter, null);
            // A not-found reply marks the style as "CANCEL" through SaveStyleOutID and ends the
            // method. This happens before any JSON parsing, so the check is a plain substring test
            // on the raw reply.
            if (strResult.Contains("yhd.serial.products.search.prod_not_found"))
            {
                UMProductBLL.Instance.SaveStyleOutID(YHDSOPSetting.UNION_MALL_ID, "", styleid, "", "CANCEL");
                return;
            }
            try
            {
                JObject response = (JObject)JObject.Parse(strResult)["response"];
                // Numeric fields come through Tools.Instance.Analysis before int.Parse. A
                // non-numeric value throws and lands in the outer catch, which logs the failure
                // and abandons the whole download.
                int errorCount = int.Parse(Tools.Instance.Analysis(response["errorCount"].ToString()));
                if (errorCount == 0)
                {
                    int total = int.Parse(Tools.Instance.Analysis(response["totalCount"].ToString()));
                    // Page count is total / 100 + 1 in integer arithmetic: 250 products give 3
                    // pages, and 200 also give 3.
                    int pageCount = (total / 100) + 1;
                    for (int j = 1; j <= pageCount; j++)
                    {
                        // The list is read from the current response object. The paging block at
                        // the end of the loop swaps in the next page's response before the next
                        // pass.
                        JArray list = JArray.Parse(response["serialProductList"]["serialProduct"].ToString());
                        foreach (JObject product in list)
                        {
                            // Entries without a productCode are skipped. For the rest, the parent
                            // productId is used to fetch the child SKUs separately, because the
                            // search reply does not carry them.
                            if (product["productCode"] == null) continue;
                            string outid = Tools.Instance.Analysis(product["productCode"].ToString());
                            string productID = Tools.Instance.Analysis(product["productId"].ToString());
                            JArray skuns = GetSerialProductInfo(productID);
                            // A null list means the detail call failed or reported errors (see
                            // GetSerialProductInfo), and the product is passed over silently.
                            if (skuns == null) continue;
                            foreach (JObject sku in skuns)
                            {
                                string jsonsku = sku.ToString();
                                string skun = "";
                                // A child without an outerId throws on the ToString call and is
                                // skipped by the catch.
                                try { skun = Tools.Instance.Analysis(sku["outerId"].ToString()); }
                                catch { continue; }
                                //去头去尾
                                if (skun.Length == 12)
                                {
                                    // A 12-character outer ID is passed through ChangeBarcodeSkun
                                    // before the 15-character test below. Any other length is left
                                    // as it is and checked unchanged.
                                    skun = Tools.Instance.ChangeBarcodeSkun(skun);
                                }
                                // Only 15-character SKUNs are recorded. Any other value triggers a
                                // mail naming the product code and the bad SKUN, and the child is
                                // skipped, so its stock can never be pushed until the outer code
                                // on the mall is corrected.
                                if (skun.Length != 15 || string.IsNullOrEmpty(skun))
                                {
                                    //错误提示
                                    StringBuilder err = new StringBuilder();
                                    // The body is HTML, using span and break tags, because
                                    // SystemFunction.SendMail receives it as the mail content.
                                    err = err.AppendLine("<span>" + YHDSOPSetting.UNION_MALL_ID + "上款出错:");
                                    err = err.AppendLine("</br>");
                                    err = err.AppendLine(YHDSOPSetting.UNION_MALL_ID + "商品编码:" + outid);
                                    err = err.AppendLine("</br>");
                                    err = err.AppendLine("SKUN:" + skun);
                                    err = err.AppendLine("</br>");
                                    err = err.AppendLine("商品的外部编码可能有误,请修改完整,不然不能更新库存,谢谢!");
                                    err = err.AppendLine("</span>");
                                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "F"),
                                        Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "C"),
                                        YHDSOPSetting.UNION_MALL_ID + "上款出错",
                                      err.ToString());
                                    continue;
                                }
                                else
                                {
                                    try
                                    {
                                        // The child's own productId becomes the SKU ID. The
                                        // detail-page URL is reduced to the part after the item
                                        // path prefix, so only the item suffix is stored.
                                        string SKUID = Tools.Instance.Analysis(sku["productId"].ToString());
                                        string canSale = Tools.Instance.Analysis(sku["canSale"].ToString());
                                        string suburl = Tools.Instance.Analysis(sku["prodDetailUrl"].ToString()).
                                            Replace("http://item.yhd.com/item/", "");
                                        // The mall's canSale flag is inverted on the way in: "1"
                                        // is stored as "0" and every other value as "1". The row
                                        // is written by the six-argument GetSku overload together
                                        // with the parent productId.
                                        if (canSale == "1")
                                            UMProductBLL.Instance.GetSku(YHDSOPSetting.UNION_MALL_ID, skun, SKUID, "0",
                                                productID,
                                                suburl);
                                        else
                                            UMProductBLL.Instance.GetSku(YHDSOPSetting.UNION_MALL_ID, skun, SKUID, "1",
                                                productID,
                                                suburl);
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                }
                            }
                        }
                        // The next page is requested without the outerIdList filter, even when a
                        // single style was asked for. On the last pass this still requests page j
                        // + 1.
                        if (pageCount > 1)
                        {   //再次请求新的sku列表
                            parameter = new Dictionary<string, string>();
                            parameter.Add("method", "yhd.serial.products.search");
                            parameter.Add("curPage", (j + 1).ToString());
                            parameter.Add("pageRows", "100");
                            strResult = YHDSOPAPI.Instance.apiclick(parameter, null);
                            response = (JObject)JObject.Parse(strResult)["response"];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only exceptions reach the log here; a non-zero errorCount on the first page ends
                // the method without any message.
                Log(ex.ToString(), "F");
            }
        }
        /// <summary>
        /// 获取ONSALESTYLE
        /// </summary>
        /// <returns></returns>
        private List<string> getInvyStyle()
        {
            // Runs yhd_onsalestyle on the tiger13eshop connection and returns its style column in
            // row order. SyncSKUN treats this list as the set of products allowed to stay on sale.
            string _connString15 = Tools.tiger13eshopconn;
            List<string> capAl = new List<string>();

            DataTable dt = DBClient.GetDBData("yhd_onsalestyle", _connString15).Tables[0] as DataTable;
            foreach (DataRow one in dt.Rows)
            {
                capAl.Add(one["style"].ToString());
            }
            return capAl;
        }

        public void SyncSKUN()
        {
            // The on-sale list is loaded once up front, and each page of mall products is checked
            // against it.
            List<string> styles = getInvyStyle();

            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("method", "yhd.serial.products.search");
            parameter.Add("curPage", "1");
            parameter.Add("pageRows", "100");
            string strResult = YHDSOPAPI.Instance.apiclick(parameter, null);
            // Unlike DownSKUN, there is no try block here, so a malformed reply or a missing field
            // throws out to the caller.
            JObject response = (JObject)JObject.Parse(strResult)["response"];
            int errorCount = int.Parse(Tools.Instance.Analysis(response["errorCount"].ToString()));
            if (errorCount == 0)
            {
                int total = int.Parse(Tools.Instance.Analysis(response["totalCount"].ToString()));
                int pageCount = (total / 100) + 1;
                for (int j = 1; j <= pageCount; j++)
                {
                    JArray list = JArray.Parse(response["serialProductList"]["serialProduct"].ToString());
                    foreach (JObject product in list)
                    {
                        if (product["productCode"] == null) continue;
                        string outid = Tools.Instance.Analysis(product["productCode"].ToString());
                        string productID = Tools.Instance.Analysis(product["productId"].ToString());
                        // The parent product's outerId is compared as it stands, with no length
                        // normalisation, against the style strings from yhd_onsalestyle.
                        string skuN = Tools.Instance.Analysis(product["outerId"].ToString());
                        // List.Contains uses exact, case-sensitive string equality, so a style
                        // with different spacing or case counts as not on sale and is taken down.
                        if (!styles.Contains(skuN))
                        {
                            //下架
                            Shelvesdown(skuN);
                        }
                    }
                    // Paging works as in DownSKUN: page j + 1 is fetched at the end of each pass
                    // and replaces response for the next iteration.
                    if (pageCount > 1)
                    {   //再次请求新的sku列表
                        parameter = new Dictionary<string, string>();
                        parameter.Add("method", "yhd.serial.products.search");
                        parameter.Add("curPage", (j + 1).ToString());
                        parameter.Add("pageRows", "100");
                        strResult = YHDSOPAPI.Instance.apiclick(parameter, null);
                        response = (JObject)JObject.Parse(strResult)["response"];
                    }
                }
            }
        }
        /// <summary>
        /// 下架
        /// </summary>
        /// <param name="styleid"></param>
        public void Shelvesdown(string styleid)
        {
            // Asks the mall to take the product with this outer ID off the shelf.
            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("method", "yhd.product.shelvesdown.update");
            parameter.Add("outerId", styleid);
            string strResult = YHDSOPAPI.Instance.apiclick(parameter, null);
            // Only a reply containing "updateCount":1 is treated as success. Only then is
            // yhd_upsalestyle run locally, so a failed takedown leaves the local record unchanged.
            if (strResult.Contains("\"updateCount\":1"))
            {
                string _connString15 = Tools.tiger13eshopconn;
                // The style is embedded in the command text, so single quotes are doubled and null
                // becomes empty before concatenation.
                DBClient.NonQuery("yhd_upsalestyle '" + (styleid ?? "").Replace("'", "''") + "'", _connString15);
            }
        }
        /// <summary>
        /// 获取序列商品详细信息
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public JArray GetSerialProductInfo(string productID)
        {
            // Returns the serialChildProdList.serialChildProd array for one parent product, or
            // null when errorCount is non-zero or anything in parsing throws. DownSKUN relies on
            // that null to skip the product.
            JArray skuns = null;
            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("method", "yhd.serial.product.get");
            parameter.Add("productId", productID);
            string strResult = YHDSOPAPI.Instance.apiclick(parameter, null);
            // Every backslash is removed from the raw reply before parsing, so escaped characters
            // inside strings reach the JSON parser without their escapes.
            strResult = strResult.Replace("\\", "");
            try
            {
                JObject response = (JObject)JObject.Parse(strResult)["response"];
                int errorCount = int.Parse(Tools.Instance.Analysis(response["errorCount"].ToString()));
                if (errorCount == 0)
                {
                    skuns = JArray.Parse(response["serialChildProdList"]["serialChildProd"].ToString());
                }
            }
            catch { skuns = null; }
            return skuns;
        }

        private void UpdateSKUinvy(string SKUN, ref string err)
        {
            // The SKUN's first 11 characters select the whole style with flag 2. Only the entry
            // whose SkunID equals the full SKUN is pushed; if none matches, nothing is sent.
            List<UmSkun> OnhandSkuns = UMProductBLL.Instance.GetStyleWSInvy(SKUN.Substring(0, 11), YHDSOPSetting.UNION_MALL_ID, 2);
            Log("可更新库存数:" + OnhandSkuns.Count.ToString());
            for (int i = 0; i < OnhandSkuns.Count; i++)
            {
                if (OnhandSkuns[i].SkunID==SKUN) UpdateSKUinvybySkuid(OnhandSkuns[i],ref err);
            }
        }

        public void UpdateStyleinvy(string style, ref string err)
        {
            // The whole style's stock rows go out in one call per mall product ID, grouped by
            // UpdateSKUinvybystyle.
            List<UmSkun> OnhandSkuns = UMProductBLL.Instance.GetStyleWSInvy(style.Substring(0, 11), YHDSOPSetting.UNION_MALL_ID, 2);
            Log("可更新库存数:" + OnhandSkuns.Count.ToString());
            UpdateSKUinvybystyle(OnhandSkuns, ref err);
        }

        /// <summary>
        /// 更新一号店的SKU库存数量
        /// </summary>
        /// <param name="OnhandSkuns"></param>
        /// <param name="errmsg"></param>
        public void UpdateSKUinvybystyle(List<UmSkun> OnhandSkuns, ref string errmsg)
        {
            // errmsg is cleared on entry, so any text the caller passed in is lost. Afterwards it
            // only accumulates failure replies from this call.
            errmsg = "";
            Log("可更新库存数:" + OnhandSkuns.Count.ToString());


            string invy = "";
            List<string> SkuIDs = new List<string>();
            // Collects the distinct SkuItemIDs in first-seen order. Each ID becomes one stock
            // request carrying all SKUNs that share it.
            for (int i = 0; i < OnhandSkuns.Count; i++)
            {
                if (!SkuIDs.Contains(OnhandSkuns[i].SkuItemID)) SkuIDs.Add(OnhandSkuns[i].SkuItemID);
            }
            foreach(string SkuID in SkuIDs){

                List<UmSkun> skuns = new List<UmSkun>();

                for (int i = 0; i < OnhandSkuns.Count; i++)
                {
                    if (OnhandSkuns[i].SkuItemID == SkuID) skuns.Add(OnhandSkuns[i]);
                }
                invy ="";
                for (int i = 0; i < skuns.Count; i++)
                {
                    // Each SKUN adds "SKUN:21615:onhand," to the list. For SKUNs A with 3 and B
                    // with 0 the list is "A:21615:3,B:21615:0,", and the trailing comma is sent as
                    // is.
                    invy = invy + skuns[i].SkunID+":21615:" + skuns[i].Onhand.ToString()+",";
                }
                IDictionary<string, string> invyProp = new Dictionary<string, string>();
                invyProp.Add("method", "yhd.serial.products.stock.update");
                invyProp.Add("productId", SkuID);
                invyProp.Add("outerStockList", invy);
                string strResult = YHDSOPAPI.Instance.apiclick(invyProp, null);
                // When the reply carries the visit-frequency error, the same request is retried
                // once after a 60-second sleep. A second refusal is handled as an ordinary failure
                // below.
                if (strResult.Contains("yhd.visit.error.min_pre_visit_over"))
                {
                    Thread.Sleep(60000);
                    strResult = YHDSOPAPI.Instance.apiclick(invyProp, null);
                }
                Log("更新库存返回:" + strResult);
                try
                {
                    JObject response = (JObject)JObject.Parse(strResult)["response"];
                    int errorCount = int.Parse(Tools.Instance.Analysis(response["errorCount"].ToString()));
                    // On success every SKUN in the group is logged through SaveInvyLog with "Y"
                    // and its TimeStamp. Onhand goes through ToString and int.Parse, so a
                    // non-integer value would throw into the catch below.
                    if (errorCount == 0)
                    {
                        for (int j = 0; j < skuns.Count; j++)
                        {
                            UMProductBLL.Instance.SaveInvyLog(YHDSOPSetting.UNION_MALL_CHANNELID, skuns[j].SkunID, skuns[j].TimeStamp,
                                int.Parse(skuns[j].Onhand.ToString()), "Y", "");
                            Log("更新:" + skuns[j].SkunID + "成功,库存:" + skuns[j].Onhand);
                        }
                    }
                    else
                    {
                        // On an error reply, errmsg gains the raw reply and the error count, and
                        // one mail lists the whole stock string for the group.
                        errmsg = errmsg + strResult + ""+",共出错SKU个数:"+errorCount.ToString();
                        StringBuilder err = new StringBuilder();
                        err = err.AppendLine("<span>" + YHDSOPSetting.UNION_MALL_ID + "更新库存出错:");
                        err = err.AppendLine("</br>");
                        err = err.AppendLine("错误信息:更新:失败,库存:" + invy);
                        err = err.AppendLine("</br>");
                        err = err.AppendLine(strResult);
                        err = err.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "F"),
                            Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "T"),
                            Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "C"),
                            YHDSOPSetting.UNION_MALL_ID + "更新库存出错", err.ToString());

                    }

                }
                catch (Exception ex)
                {
                    // A parse failure marks every SKUN of the group as "F" with the raw reply,
                    // then mails the stock string together with the exception.
                    for (int j = 0; j < skuns.Count; j++)
                    {
                        UMProductBLL.Instance.SaveInvyLog(YHDSOPSetting.UNION_MALL_CHANNELID, skuns[j].SkunID, skuns[j].TimeStamp, int.Parse(skuns[j].Onhand.ToString()), "F", strResult);
                        Log("更新:" + skuns[j].SkunID + "失败,库存:" + skuns[j].Onhand, "F");
                    }
                    StringBuilder err = new StringBuilder();
                    err = err.AppendLine("<span>" + YHDSOPSetting.UNION_MALL_ID + "更新库存出错:");
                    err = err.AppendLine("</br>");
                    err = err.AppendLine("错误信息:更新:失败,库存:" + invy);
                    err = err.AppendLine("</br>");
                    err = err.AppendLine(strResult+ex.ToString());
                    err = err.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "C"),
                        YHDSOPSetting.UNION_MALL_ID + "更新库存出错", err.ToString());
                }
            }
        }
        /// <summary>
        /// 按SKUID更新库存
        /// </summary>
        /// <param name="onhand"></param>
        /// <param name="errmsg"></param>
        private void  UpdateSKUinvybySkuid(UmSkun onhand, ref string errmsg)
        {
            // Single-SKU form of the stock push: the same method and the same "SKUN:21615:onhand"
            // entry, but without a trailing comma.
            IDictionary<string, string> invyProp = new Dictionary<string, string>();
            invyProp.Add("method", "yhd.serial.products.stock.update");
            invyProp.Add("productId", onhand.SkuItemID);
            invyProp.Add("outerStockList", onhand.SkunID + ":21615:" + onhand.Onhand.ToString());
            string strResult = YHDSOPAPI.Instance.apiclick(invyProp, null);
            // Same one-time retry after 60 seconds on the visit-frequency error as in the grouped
            // push.
            if (strResult.Contains("yhd.visit.error.min_pre_visit_over"))
            {
                Thread.Sleep(60000);
                strResult = YHDSOPAPI.Instance.apiclick(invyProp, null);
            }
            Log("更新库存返回:" + strResult);
            try
            {
                JObject response = (JObject)JObject.Parse(strResult)["response"];
                int errorCount = int.Parse(Tools.Instance.Analysis(response["errorCount"].ToString()));
                if (errorCount == 0)
                {
                    UMProductBLL.Instance.SaveInvyLog(YHDSOPSetting.UNION_MALL_CHANNELID, onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "Y", "");
                    Log("更新:" + onhand.SkunID + "成功,库存:" + onhand.Onhand);
                }
                else
                {
                    // An error reply is logged as "F" in SaveInvyLog with the raw text and mailed.
                    // The raw reply is also appended to errmsg, which the caller may have already
                    // filled.
                    errmsg = errmsg + strResult;
                    UMProductBLL.Instance.SaveInvyLog(YHDSOPSetting.UNION_MALL_CHANNELID, onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "F", strResult);
                    Log("更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand, "F");
                    StringBuilder err = new StringBuilder();
                    err = err.AppendLine("<span>" + YHDSOPSetting.UNION_MALL_ID + "更新库存出错:");
                    err = err.AppendLine("</br>");
                    err = err.AppendLine("错误信息:更新:"+onhand.SkunID+"失败,库存:" + onhand.Onhand);
                    err = err.AppendLine("</br>");
                    err = err.AppendLine(strResult);
                    err = err.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "C"),
                        YHDSOPSetting.UNION_MALL_ID + "更新库存出错", err.ToString());

                }
            }
            catch (Exception ex)
            {
                // A parse failure is recorded the same way as an error reply; the exception text
                // is added only to the mail.
                UMProductBLL.Instance.SaveInvyLog(YHDSOPSetting.UNION_MALL_CHANNELID, onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "F", strResult);
                Log("更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand, "F");
                StringBuilder err = new StringBuilder();
                err = err.AppendLine("<span>" + YHDSOPSetting.UNION_MALL_ID + "更新库存出错:");
                err = err.AppendLine("</br>");
                err = err.AppendLine("错误信息:更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand);
                err = err.AppendLine("</br>");
                err = err.AppendLine(strResult + ex.ToString());
                err = err.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "F"),
                    Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "C"),
                    YHDSOPSetting.UNION_MALL_ID + "更新库存出错", err.ToString());
            }
        }

        public  void Updateprices(string style, ref string errmsg)
        {
            // All SKUs of the style (first 11 characters, flag 2) are priced one by one. The
            // style's original price is formatted with two decimals and sent as the market price
            // for every SKU.
            List<UmSkun> OnhandSkuns = UMProductBLL.Instance.GetStyleWSInvy(style.Substring(0, 11), YHDSOPSetting.UNION_MALL_ID, 2);
            Log("可更新价格数:" + OnhandSkuns.Count.ToString());
            string MarketPrice = UMProductBLL.Instance.GetstyleOriPrice(YHDSOPSetting.UNION_MALL_ID,
                style.Substring(0, 11)).ToString("f2");
            for (int i = 0; i < OnhandSkuns.Count; i++)
            {
                UpdatePricebyskun(OnhandSkuns[i], MarketPrice,ref errmsg);
            }
        }
        /// <summary>
        /// 指定skun更新价格
        /// </summary>
        /// <param name="onhand"></param>
        /// <param name="marketprice"></param>
        /// <param name="errmsg"></param>
        public void UpdatePricebyskun(UmSkun onhand, string marketprice,ref string errmsg)
        {
            // Convert.ToDecimal throws if Price is not numeric. That happens before any request is
            // sent and outside the try, so the exception leaves Updateprices and stops the
            // remaining SKUs.
            decimal SkuPrice=Convert.ToDecimal(onhand.Price);
            string MarketPrice = marketprice;

            // The request sends the SKUN as outerId and the Price string exactly as stored; only
            // the market price has been reformatted.
            IDictionary<string, string> invyProp = new Dictionary<string, string>();
            invyProp.Add("method", "yhd.product.price.update");
            invyProp.Add("outerId", onhand.SkunID);
            invyProp.Add("price", onhand.Price);
            invyProp.Add("marketPrice", MarketPrice);
            string strResult = YHDSOPAPI.Instance.apiclick(invyProp, null);
            try
            {
                JObject response = (JObject)JObject.Parse(strResult)["response"];
                int errorCount = int.Parse(Tools.Instance.Analysis(response["errorCount"].ToString()));
                if (errorCount == 0)
                {
                    Log("更新:" + onhand.SkunID + "成功,价格:" + onhand.Price);
                }
                else
                {
                    // Each failure appends to errmsg without a separator, so messages for several
                    // SKUNs run together.
                    errmsg = errmsg + "更新:" + onhand.SkunID + "失败,价格:" + onhand.Price;
                    Log("更新:" + onhand.SkunID + "失败,价格:" + onhand.Price, "F");
                    StringBuilder err = new StringBuilder();
                    err = err.AppendLine("<span>" + YHDSOPSetting.UNION_MALL_ID + "更新价格出错:");
                    err = err.AppendLine("</br>");
                    err = err.AppendLine("错误信息:更新:" + onhand.SkunID + "失败,价格:" + onhand.Price);
                    err = err.AppendLine("</br>");
                    err = err.AppendLine(strResult);
                    err = err.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "F"),
                        Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "C"),
                        YHDSOPSetting.UNION_MALL_ID + "更新价格出错", err.ToString());

                }
            }
            catch (Exception ex)
            {
                Log("更新:" + onhand.SkunID + "失败,价格:" + onhand.Price, "F");
                StringBuilder err = new StringBuilder();
                err = err.AppendLine("<span>" + YHDSOPSetting.UNION_MALL_ID + "更新价格出错:");
                err = err.AppendLine("</br>");
                err = err.AppendLine("错误信息:更新:" + onhand.SkunID + "失败,价格:" + onhand.Price);
                err = err.AppendLine("</br>");
                err = err.AppendLine(strResult + ex.ToString());
                err = err.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "F"),
                    Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "C"),
                    YHDSOPSetting.UNION_MALL_ID + "更新价格出错", err.ToString());
            }
        }

        /// <summary>
        /// Reads the child categories of parentCateID. isparent is true when categoryIsLeaf is "1",
        /// so recursion descends into entries whose flag is not "1".
        /// </summary>
        private void downloadCatg(string parentCateID)
        {
            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("method", "yhd.category.products.get");
            parameter.Add("categoryParentId", parentCateID);
            string strResult = YHDSOPAPI.Instance.apiclick(parameter, null);

            JObject response = (JObject)JObject.Parse(strResult)["response"];
            response = JObject.Parse(response["categoryInfoList"].ToString());
            JArray catgs = (JArray)response["categoryInfo"];
            for (int i = 0; i < catgs.Count; i++)
            {
                string cid = Tools.Instance.Analysis(catgs[i]["categoryId"].ToString()).Trim();
                string cname = Tools.Instance.Analysis(catgs[i]["categoryName"].ToString()).Trim();
                // Any categoryIsLeaf value other than "1" is treated as having children and
                // triggers another request.
                bool isparent = (Tools.Instance.Analysis(catgs[i]["categoryIsLeaf"].ToString()) == "1") ? true : false;
                if (!isparent)
                {
                    downloadCatg(cid);
                }
                // Each category is stored at level 0 with its parent ID. Because the recursive
                // call runs before the insert, a branch's descendants are stored before the branch
                // itself.
                UMCategoryBLL.Instance.InsertCategory(YHDSOPSetting.UNION_MALL_ID, cid, cname, 0, false, parentCateID);
            }
        }
        /// <summary>
        /// Fills the category table from seven fixed root IDs, one recursive walk each.
        /// </summary>
        private void downloadAllCatg()
        {
            downloadCatg("974159");
            downloadCatg("954742");
            downloadCatg("954872");
            downloadCatg("954948");
            downloadCatg("955035");
            downloadCatg("961006");
            downloadCatg("970254");
        }
        private void GetNormalProp()
        {
            // Only level-0 categories are read. Rows with ucvisb "N", root rows and rows that
            // already have an EshopCategoryID are skipped, so attributes are fetched only for
            // visible, unmapped, non-root categories.
            UMProductDS.UMCategoryDataTable dt = UMCategoryBLL.Instance.GetCategory(YHDSOPSetting.UNION_MALL_ID, 0);
            foreach (UMProductDS.UMCategoryRow dr in dt.Rows)
            {
                string cid = dr["CategoryID"].ToString();
                if ( dr["ucvisb"].ToString() == "N") continue;
                if (dr["IsRoot"].ToString() == "Y") continue;
                if (dr["EshopCategoryID"].ToString().Trim( )!= "") continue;
                PropertiesAdd(cid);
            }
        }
        private void PropertiesAdd(string cid)
        {
            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("method", "yhd.category.attribute.get");
            parameter.Add("categoryId", cid);
            string strResult = YHDSOPAPI.Instance.apiclick(parameter, null);
            // A reply containing errInfoList is treated as "no attributes" and nothing is stored.
            if (strResult.Contains("errInfoList")) return;
            JObject response = (JObject)JObject.Parse(strResult)["response"];
            response = JObject.Parse(response["categoryAttributeInfoList"].ToString());
            JArray prps = (JArray)response["categoryAttributeInfo"];
            for (int i = 0; i < prps.Count; i++)
            {
                string propcode = Tools.Instance.Analysis(prps[i]["attributeId"].ToString());
                string propname = Tools.Instance.Analysis(prps[i]["attributeName"].ToString());
                
                // required is set when isMustEnter equals "0", exactly as written, and is passed
                // on to InsertProperty.
                bool required = (Tools.Instance.Analysis(prps[i]["isMustEnter"].ToString()) == "0") ? true : false;
                string tags = Tools.Instance.Analysis(prps[i]["editType"].ToString());
                int tag;
                // editType "1" becomes tag 1 and "2" becomes tag 2. Every other value, including a
                // missing one, becomes 4.
                if (tags=="1") tag=1;    //文本输入框
                else if (tags == "2") tag=2;//下拉列表单选框
                else tag=4;  //多选框

                UMPropertyBLL.Instance.InsertProperty(YHDSOPSetting.UNION_MALL_ID, cid, propcode, propname, "",
                    required, false, false, tag, false, 0, "");
                //有枚举值的
                JObject vals = JObject.Parse(prps[i]["attributeItemInfoList"].ToString());
                // Attributes without enumerated values have no attributeItemInfo array, so vas is
                // null and only the attribute row itself is stored.
                JArray vas = (JArray)vals["attributeItemInfo"];
                if (vas != null)
                {
                    for (int j = 0; j < vas.Count; j++)
                    {
                        string itemid = Tools.Instance.Analysis(vas[j]["itemId"].ToString());
                        string itemLabel = Tools.Instance.Analysis(vas[j]["itemLabel"].ToString());
                        // Each enumerated value is stored under the category and attribute code,
                        // with its itemId as code and itemLabel as text.
                        UMPropertyBLL.Instance.InsertPropValue(YHDSOPSetting.UNION_MALL_ID, cid, propcode, itemid,
                            itemLabel, "", false, "N", 0, 0);
                    }
                }
            }
        }
        /// <summary>
        /// 获取自营品牌馆分类
        /// </summary>
        private void GetCustomerCategory()
        {
            // Loads the merchant's own category list and stores each entry at level 1 with an
            // empty parent.
            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("method", "yhd.category.merchant.products.get");
            parameter.Add("categoryParentId", "510512");
            parameter.Add("categoryParentId", "543881");
            string strResult = YHDSOPAPI.Instance.apiclick(parameter, null);

            JObject response = (JObject)JObject.Parse(strResult)["response"];
            response = JObject.Parse(response["merchantCategoryInfoList"].ToString());
            JArray catgs = (JArray)response["merchantCategoryInfo"];
            for (int i = 0; i < catgs.Count; i++)
            {
                string cid = Tools.Instance.Analysis(catgs[i]["merchantCategoryId"].ToString()).Trim();
                // The stored name comes from categorySearchName, not from a display-name field.
                string cname = Tools.Instance.Analysis(catgs[i]["categorySearchName"].ToString()).Trim();
                UMCategoryBLL.Instance.InsertCategory(YHDSOPSetting.UNION_MALL_ID, cid, cname, 1, false, "");
            }
        }
        /// <summary>
        /// Uploads one local file to the picture space under a fixed picture category and returns
        /// the raw reply text. Callers read the URL out of that text themselves.
        /// </summary>
        private string UploadImage(string filestring)
        {
            string strResult = string.Empty;
            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("method", "yhd.pic.space.pics.upload");
            parameter.Add("picCategoryId", "582193");
            List<string> fileList = new List<string>();
            fileList.Add(filestring);

            strResult = YHDSOPAPI.Instance.apiclick(parameter, fileList);
            return strResult;
        }

        /// <summary>
        /// Uploads up to PicCount photos of one colour from the style's folder on the shared photo
        /// store and returns their URLs joined by ";". An empty string is returned when the folder
        /// is missing or nothing succeeds.
        /// </summary>
        public string genPhotobyColor(string CurColor, string style, int PicCount)
        {
            string ColorPhotoURLs = string.Empty;
            string p_bigfilepath = @"\\fileserver.example\productphoto\";
            string dir = p_bigfilepath + style;
            // Only 800 by 800 JPEGs whose names start with the colour code followed by an
            // underscore are picked up.
            string ColorP = CurColor + "_*_0800_0800.jpg";
            if (Directory.Exists(dir))
            {
                int rolln = 1;
                string[] ColorJP = Directory.GetFiles(dir, ColorP);
                foreach (string one in ColorJP)
                {
                    FileInfo fi = new FileInfo(one);
                    string resutmssg = string.Empty;
                    // Files over 200000 bytes are skipped and not counted. Files within the limit
                    // count toward PicCount whether or not their upload succeeds.
                    if (fi.Length <= 200000)
                    {
                        resutmssg = UploadImage(one);
                        if (resutmssg.Contains("success"))
                        {
                            JObject ht = JObject.Parse(resutmssg);
                            resutmssg = Tools.Instance.Analysis(ht["url"].ToString());
                            if (resutmssg != "")
                            {
                                ColorPhotoURLs = ColorPhotoURLs + resutmssg + ";";
                            }
                        }
                        rolln++;
                    }
                    // rolln starts at 1, so with PicCount 3 the loop stops after the third counted
                    // file.
                    if (rolln > PicCount)
                    {
                        break;
                    }
                }
            }

            // Removes the trailing ";" left by the join; a single-URL result keeps its text
            // without the separator.
            if (ColorPhotoURLs.Length > 1) ColorPhotoURLs = ColorPhotoURLs.Substring(0, ColorPhotoURLs.Length - 1);
            return ColorPhotoURLs;
        }

        /// <summary>
        /// Submits the style for platform review. The reply is not checked, so a rejected
        /// submission goes unreported.
        /// </summary>
        private void sumbitProduct(string styleID)
        {
            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("method", "yhd.products.verify.submit");
            parameter.Add("outerIdList", styleID);
            string strResult = YHDSOPAPI.Instance.apiclick(parameter, null);
        }
        private void UploadNewProduct(string styleID)
        {
            YHDSOP prods = new YHDSOP();
            string scolorid = string.Empty;
            string colorArrcolor = UMProductBLL.Instance.UMProduct_getDFcolor(styleID);
            MALLHTML.WS getc = new MALLHTML.WS();
            // The description HTML is built for the style's default colour. CheckHtml then swaps
            // the shop's own image links for picture-space URLs before the HTML is sent.
            String html = getc.GetHtml(YHDSOPSetting.UNION_MALL_ID, styleID, colorArrcolor);

            bool exists = false;
            html = CheckHtml(html, ref exists);
            prods.productDescription = html;
            prods.productType = 0;//type可以为0或1（实物或虚拟）
            string cateID = UMCategoryBLL.Instance.GetItemDefaultCategory(YHDSOPSetting.UNION_MALL_ID, styleID);
            // The default category must parse as a long. If it does not, the product is not
            // created and a mail reports the missing category.
            if (!long.TryParse(cateID, out  prods.categoryId))
            {
                Log(styleID + "没有选择" + YHDSOPSetting.UNION_MALL_NAME + "Category", "F");
                SendMail("一号店SOP 更新商品" + styleID + "时出错：", styleID + "没有选择" + YHDSOPSetting.UNION_MALL_NAME + "Category");
                return;
            }
            string customcateids = UMCategoryBLL.Instance.GetItemCustomerCategory(YHDSOPSetting.UNION_MALL_ID, styleID);
            // Several category IDs are passed on as a comma-separated list.
            prods.merchantCategoryId = customcateids;////string, 否, merchantCategoryId:Long型分类ID。为了商品能出现在跟多的地方。最大支持五个归属类目。分类ID以逗号分隔
            // Local brand codes are mapped to fixed mall brand IDs; any code not listed falls back
            // to the last ID.
            string brandid = UMProductBLL.Instance.UMProduct_getDFbrand(styleID);
            if (brandid == "BLS")
                brandid = "911403";
            else if (brandid == "KID")
                brandid = "978080";
            else if (brandid == "LAD")
                brandid = "978081";
            else if (brandid == "GIB")
                brandid = "985932";
            else
                brandid = "947604";
            prods.brandId = Convert.ToInt64(brandid);

            List<KeyValuePair<string, string>> allcolorIDs = new List<KeyValuePair<string, string>>();//预先就定义的颜色ID
            List<KeyValuePair<string, string>> allsizeIDs = new List<KeyValuePair<string, string>>();
            string colorAttribute = string.Empty;
            string sizeAttribute = string.Empty;
            // General attributes become prodAttributeInfoList. The row whose prprop is 型号 supplies
            // the outerId sent to the mall; without such a row the style ID itself is used.
            DataTable dt = UMPropertyBLL.Instance.GetALIEXPRESSProductProps(styleID, YHDSOPSetting.UNION_MALL_ID);
            prods.prodAttributeInfoList = GenProperty(dt);
            DataRow[] dtr = dt.Select("prprop = '型号'");
            string outerid = styleID;
            if (dtr.Length != 0)
            {
                outerid = dtr[0]["proptn"].ToString();
            }
            DataSet dtset = new DataSet();
            dtset = UMPropertyBLL.Instance.GetALIEXPRESSProductProps(styleID);

            // The props DataSet must have at least three tables (colours, sizes, inventory) and at
            // least one size row. Otherwise the product is not created and a stock mail is sent.
            if (dtset.Tables.Count < 3 || dtset.Tables[1].Rows.Count < 1)
            {
                Log(styleID + "没有" + YHDSOPSetting.UNION_MALL_NAME + "库存", "F");
                SendMail("一号店SOP 更新商品" + styleID + "时出错：", styleID + "没有" + YHDSOPSetting.UNION_MALL_NAME + "库存");
                return;
            }
            DataTable colorproperty = dtset.Tables[0];
            DataTable sizeproperty = dtset.Tables[1];
            DataTable invyproperty = dtset.Tables[2];
            List<KeyValuePair<string, string>> colorimgs = new List<KeyValuePair<string,string>>();

            // GenSalesProperty builds one record per inventory SKU. Through the ref parameters it
            // adds every SKU's stock into virtualStockNum and lists the style-colour pairs whose
            // images must be uploaded afterwards.
            string skuattr = GenSalesProperty(cateID, colorproperty, sizeproperty, invyproperty, ref prods.virtualStockNum,ref colorimgs);
            // An empty result means the category exposes neither a colour nor a size attribute.
            if (skuattr == "")
            {
                Log(styleID + "没有选择" + YHDSOPSetting.UNION_MALL_NAME + "选择颜色尺码属性", "F");
                SendMail("一号店SOP 更新商品" + styleID + "时出错：", styleID + "后台没有选择" + YHDSOPSetting.UNION_MALL_NAME + "颜色尺码属性");
                return;
            }

            prods.serialAttributesInfoList = skuattr;
            // An empty special title stops the upload before anything is sent.
            prods.productCname = UMProductBLL.Instance.GetStyleTitleSpecial(YHDSOPSetting.UNION_MALL_ID, styleID, 0, 0);
            if (string.IsNullOrEmpty(prods.productCname))
            {
                Log(styleID + "没有选择" + YHDSOPSetting.UNION_MALL_NAME + "Name", "F");
                SendMail("一号店SOP 更新商品" + styleID + "时出错：", styleID + "EO没有填写" + YHDSOPSetting.UNION_MALL_NAME + "英文商品名称");
                return;
            }

            // Market price is capped at sale price / 0.3. With a sale price of 100 the cap is
            // 333.33; Convert.ToInt32 rounds that to 333, and GetSpecificPrice(333) replaces a
            // market price of 399.
            prods.productMarketPrice = Convert.ToDecimal(UMProductBLL.Instance.GetstyleOriPrice(YHDSOPSetting.UNION_MALL_ID, styleID).ToString("f2"));
            prods.productSalePrice = Convert.ToDecimal(UMProductBLL.Instance.GetstylePrice(YHDSOPSetting.UNION_MALL_ID, styleID).ToString("f2"));//这里我们要打30折
            decimal f = prods.productSalePrice / Convert.ToDecimal(0.3);
            if (prods.productMarketPrice > f)
            prods.productMarketPrice = UMProductBLL.Instance.GetSpecificPrice((decimal)Convert.ToInt32(f));
            DataTable pg = UMProductBLL.Instance.GetPackageSize(YHDSOPSetting.UNION_MALL_ID, styleID);
            // Weight comes from the first package row, so the style needs at least one package
            // entry or this line throws.
            prods.weight = Convert.ToDecimal(pg.Rows[0]["sgrossweight"]);

            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("productDescription", prods.productDescription);
            parameter.Add("productType", prods.productType.ToString());
            parameter.Add("categoryId", prods.categoryId.ToString());
            parameter.Add("merchantCategoryIdList", prods.merchantCategoryId.ToString());  //增加属性归属类目
            parameter.Add("productCname", prods.productCname.ToString());
            parameter.Add("brandId", prods.brandId.ToString());
            parameter.Add("outerId", outerid);
            parameter.Add("productMarketPrice", prods.productMarketPrice.ToString());
            parameter.Add("productSalePrice", prods.productSalePrice.ToString());
            parameter.Add("weight", prods.weight.ToString());
            parameter.Add("virtualStockNum", prods.virtualStockNum.ToString());  //增加库存信息
            parameter.Add("canSale", prods.canSale.ToString());
            parameter.Add("electronicCerticate", prods.electronicCerticate);
            // prods.prodAttributeInfoList is sent under the prodAttributeItemInfoList key; the two
            // field names differ.
            parameter.Add("prodAttributeItemInfoList", prods.prodAttributeInfoList);//一般属性
            parameter.Add("serialAttributesInfoList", prods.serialAttributesInfoList);//增加sku属性
            parameter.Add("method", "yhd.serial.product.add");
            string strResult = YHDSOPAPI.Instance.apiclick(parameter, null);
            // A reply with "updateCount":1 or containing the service-failure text is treated as
            // accepted, and images are then uploaded for each colour.
            if (strResult.Contains("\"updateCount\":1") || strResult.Contains("调用服务失败"))
            {
                foreach (KeyValuePair<string, string> kv in colorimgs)
                {
                    string styleAndcolor = kv.Key;
                    string scid = kv.Value;
                    // The key holds 13 characters: the first 11 are the style and characters 11-12
                    // are the colour code. Up to five images are uploaded per colour.
                    UploadProductImage(styleAndcolor.Substring(11, 2), styleAndcolor.Substring(0, 11), scid, 5);
                }
            }
            else
            {
                // Any other reply is read as an error list, and the first errDetailInfo's errorDes
                // is mailed. A reply without that structure throws here.
                JObject jb = JObject.Parse(strResult);
                jb = (JObject)jb["response"];
                jb = (JObject)jb["errInfoList"];
                JArray jarr = (JArray)jb["errDetailInfo"];
                string mssg = Tools.Instance.Analysis(jarr[0]["errorDes"].ToString());
                Log(styleID + "没有选择" + YHDSOPSetting.UNION_MALL_NAME + "Name", "F");
                SendMail("一号店SOP 上款" + styleID + "失败：", mssg);
                return;
            }
        }

        #region 上传产品图
        /// <summary>
        /// Removes the images attached to one colour item of the product. MaintainProduct calls it
        /// before re-uploading, so the colour's images are replaced rather than appended.
        /// </summary>
        private void DeleteProductImage(string CurColor, string style,string colorid)
        {
            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("method", "yhd.serial.prodimg.del");
            parameter.Add("outerId", style);
            parameter.Add("itemId",colorid);
            string strResult = YHDSOPAPI.Instance.apiclick(parameter, null);
        }
        /// <summary>
        /// Collects up to about PicCount local photos for one colour, watermarks and re-encodes
        /// each into a local working folder, and sends them all in one upload request tied to the
        /// product's outer ID and colour item ID.
        /// </summary>
        private void UploadProductImage(string CurColor, string style, string colorid, int PicCount)
        {
            string ColorPhotoURLs = string.Empty;
            ImageChange im = new ImageChange();
            string luoge=@"C:\YHDSOPfile\MainProduct";//大图的地址
            string sourcepathLogo = @"\\fileserver.example\workpage\yihaodian\LOGO_YHD.png";
            if (!Directory.Exists(luoge))
            {
                Directory.CreateDirectory(luoge);
                File.SetAttributes(luoge, File.GetAttributes(luoge));
            }
            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("method", "yhd.serial.product.img.upload");
            parameter.Add("outerId", style);
            parameter.Add("itemId", colorid);
            List<string> fileList = new List<string>();
            string p_bigfilepath = @"\\fileserver.example\productphoto\";
            string dir = p_bigfilepath + style.Substring(0, 11);
            // Three name patterns are searched in order, with a shared counter: the "_2_*_3" shots
            // first, then "_2_*_1", then every B2C file of the colour. The last pattern also
            // matches files taken in the first two passes.
            string ColorP = CurColor + "_*_0800_0800_B2C.jpg";
            string ColorPCoord = CurColor + "_2_*_3_0800_0800_B2C.jpg";
            string ColorPAltcoord = CurColor + "_2_*_1_0800_0800_B2C.jpg"; 
            if (Directory.Exists(dir))
            {
                int rolln = 1;
                string[] ColorJPCoord = Directory.GetFiles(dir, ColorPCoord);
                foreach (string one in ColorJPCoord)
                {
                    FileInfo fi = new FileInfo(one);
                    string resutmssg = string.Empty;
                    // Source files above 1000000 bytes are skipped and not counted.
                    if (fi.Length <= 1000000)
                    {
                        string upfile = one;
                        // The logo is stamped onto a copy saved in the working folder under the
                        // original file name. The thumbnail step below reads that working copy and
                        // writes a "_new.jpg" file next to it, and that file is the one uploaded.
                        if (MarkToImage(upfile, sourcepathLogo, luoge + "\\" + fi.Name))
                            upfile = luoge + "\\" + fi.Name;
                        Image sourceImage = Image.FromFile(upfile);
                        upfile = luoge + "\\" + fi.Name;
                        // The thumbnail keeps the source's height and width; 70 and AUTO are
                        // passed to ImageChange unchanged.
                        im.Thumbnail(upfile,
                            upfile.Replace(".jpg", "_new.jpg"),
                            sourceImage.Height,
                            sourceImage.Width, 70, ImageChange.ImgThumbnailType.AUTO);
                        fileList.Add(upfile.Replace(".jpg", "_new.jpg"));
                        rolln++;
                    }
                    // The counter starts at 1 and carries over from one pass to the next, so the
                    // number of files is limited across all three patterns together.
                    if (rolln > PicCount)
                    {
                        break;
                    }
                }
                ColorJPCoord = Directory.GetFiles(dir, ColorPAltcoord);
                foreach (string one in ColorJPCoord)
                {
                    FileInfo fi = new FileInfo(one);
                    string resutmssg = string.Empty;
                    if (fi.Length <= 1000000)
                    {
                        string upfile = one;
                        if (MarkToImage(upfile, sourcepathLogo, luoge + "\\" + fi.Name))
                            upfile = luoge + "\\" + fi.Name;
                        Image sourceImage = Image.FromFile(upfile);
                        upfile = luoge + "\\" + fi.Name;
                        im.Thumbnail(upfile,
                            upfile.Replace(".jpg", "_new.jpg"),
                            sourceImage.Height,
                            sourceImage.Width, 70, ImageChange.ImgThumbnailType.AUTO);
                        fileList.Add(upfile.Replace(".jpg", "_new.jpg"));
                        rolln++;
                    }
                    if (rolln > PicCount)
                    {
                        break;
                    }
                }

                ColorJPCoord = Directory.GetFiles(dir, ColorP);
                foreach (string one in ColorJPCoord)
                {
                    FileInfo fi = new FileInfo(one);
                    string resutmssg = string.Empty;
                    if (fi.Length <= 1000000)
                    {
                        string upfile = one;
                        if (MarkToImage(upfile, sourcepathLogo, luoge + "\\" + fi.Name))
                            upfile = luoge + "\\" + fi.Name;
                        Image sourceImage = Image.FromFile(upfile);
                        upfile = luoge + "\\" + fi.Name;
                        im.Thumbnail(upfile,
                            upfile.Replace(".jpg", "_new.jpg"),
                            sourceImage.Height,
                            sourceImage.Width, 70, ImageChange.ImgThumbnailType.AUTO);
                        fileList.Add(upfile.Replace(".jpg", "_new.jpg"));
                        rolln++;
                    }
                    if (rolln > PicCount)
                    {
                        break;
                    }
                }
            }

            // One request carries every collected file. If the photo folder is missing, the list
            // is empty and the request is still sent; the reply is not inspected.
            string strResult = YHDSOPAPI.Instance.apiclick(parameter, fileList);
        }
        #endregion

        #region 检查描述
        /// <summary>
        /// 检查并替换描述里面的图片
        /// </summary>
        /// <param name="html"></param>
        public string CheckHtml(string html,ref bool exists)
        {
            // Matches absolute links on the shop's own image and www hosts ending in .jpg or gif,
            // case-insensitive. Each match is treated as an image to rehost.
            string pattern = @"http://(images|www).(e-)?selbevo.com\S*[^'""\s>](?:\.jpg|gif)";
            Regex r = new Regex(pattern, RegexOptions.IgnoreCase);
            MatchCollection mc = r.Matches(html);
            // HTML with no matching link is returned unchanged, and the working folder is not
            // created.
            if (mc.Count < 1) return html;

            string luoge = @"C:\YHDSOPfile";//大图的地址
            ImageChange im = new ImageChange();
            if (!Directory.Exists(luoge))
            {
                Directory.CreateDirectory(luoge);
                File.SetAttributes(luoge, File.GetAttributes(luoge));
            }
            foreach (Match m in mc)
            {
                string img = m.ToString();
                //检查图片库里是否有
                string imgfromArr = UMProductBLL.Instance.UionMall_getImagesrc(img, YHDSOPSetting.UNION_MALL_ID);
                if (imgfromArr != "")
                {
                    html = html.Replace(img, imgfromArr);
                }
                else
                {
                    // The link is turned into a file path on the shared photo store: slashes are
                    // reversed, the host prefixes are swapped for the share root, the material
                    // path segment is shortened and %20 becomes a space.
                    img = img.Replace("/", "\\");
                    img = img.Replace(@"http:\\images.e-selbevo.com", @"\\fileserver.example");
                    img = img.Replace(@"http:\\images.selbevo.com", @"\\fileserver.example");
                    img = img.Replace(@"http:\\www.e-selbevo.com", @"\\fileserver.example");
                    img = img.Replace(@"http:\\www.selbevo.com", @"\\fileserver.example");
                    img = img.Replace(@"materiel\BRAND\CN\workpage", @"workpage");
                    img = img.Replace("%20", " ");
                    string photomssg = string.Empty;
                    System.IO.FileInfo fi = new System.IO.FileInfo(img);
                    string upfile = img;
                    // Files of 100000 bytes or more are re-encoded through a thumbnail at the same
                    // dimensions into the working folder, and that copy is uploaded. Smaller files
                    // are uploaded straight from the share.
                    if (fi.Length >= 100000)
                    {
                        Image sourceImage = Image.FromFile(upfile);
                        upfile = luoge + "\\" + fi.Name;
                        im.Thumbnail(img, upfile,
                            sourceImage.Height, sourceImage.Width, 70, ImageChange.ImgThumbnailType.AUTO);
                    }
                    photomssg = UploadImage(upfile);
                    // On a reply with picUrlList, the new URL is cached against the original link
                    // and every occurrence of the link in the HTML is replaced. Any other reply
                    // sets exists to true and leaves the link as it was.
                    if (photomssg.Contains("picUrlList"))
                    {
                        JObject ht = JObject.Parse(photomssg);
                        ht = (JObject)ht["response"];
                        photomssg = Tools.Instance.Analysis(ht["picUrlList"].ToString());
                        if (photomssg != "")
                        {
                            //假如成功了,需要记录最新的路径
                            UMProductBLL.Instance.UionMall_updateUploadIamge(m.ToString(), photomssg, YHDSOPSetting.UNION_MALL_ID);
                            html = html.Replace(m.ToString(), photomssg);
                        }
                    }
                    else exists = true;
                }
            }
            return html;
        }

        /// <summary>
        /// Draws the logo bitmap at its natural size in the bottom-left corner of the image and
        /// saves the result as PNG to InSavePath. Returns false only when the drawing or saving
        /// throws; a failure to load either bitmap throws to the caller.
        /// </summary>
        public bool MarkToImage(string InUploadImagePath, string inLogoImagePath, string InSavePath)
        {
            bool IsSuccess = true;
            Bitmap UploadImage = new Bitmap(InUploadImagePath);

            Graphics g = Graphics.FromImage(UploadImage);

            GraphicsPath gp = new GraphicsPath();
            Bitmap LogoImage = new Bitmap(inLogoImagePath);//水印

            try
            {
                // The destination rectangle starts at y = image height minus logo height. For an
                // 800-pixel-high image and a 100-pixel logo the logo covers rows 700 to 799 from x
                // = 0.
                g.DrawImage(
                LogoImage,
                new Rectangle(0, UploadImage.Height - LogoImage.Height, LogoImage.Width, LogoImage.Height),
                0,
                0,
                LogoImage.Width,
                LogoImage.Height,
                GraphicsUnit.Pixel);
                string ChangeFilePath = InSavePath;
                UploadImage.Save(ChangeFilePath, ImageFormat.Png);
            }
            catch (Exception)
            {
                IsSuccess = false;
            }
            finally
            {
                gp.Dispose();
                UploadImage.Dispose();
                LogoImage.Dispose();
            }
            return IsSuccess;
        }
        #endregion

        #region 生成一号店产品销售属性
        /// <summary>
        ///  生成一号店产品销售属性
        /// </summary>
        /// <param name="_colrdt"></param>
        /// <param name="_sizedt"></param>
        /// <param name="_invydt"></param>
        /// <param name="invy"></param>
        /// <returns></returns>
        private string GenSalesProperty(string cateID,DataTable _colrdt, DataTable _sizedt, DataTable _invydt, ref long invy, ref List<KeyValuePair<string, string>> ColorImages)
        {
            // Maps each local colour and size to an item ID of the category's sales attributes,
            // then writes one comma-separated record per inventory row. It also adds every row's
            // stock into invy and fills ColorImages.
            string jsonString = string.Empty;
            List<KeyValuePair<string, string>> colorIDs = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> sizeIDs = new List<KeyValuePair<string, string>>();
            string selectcolorid = string.Empty;
            string selectsizeid = string.Empty;
            GetsalesProperties(cateID, ref colorIDs, ref sizeIDs,ref selectcolorid,ref selectsizeid);
            // Both attribute IDs are empty when the category reply had errors or listed no sales
            // attributes; the caller treats "" as a missing setup.
            if (selectcolorid == "" && selectsizeid == "") return "";

            List<KeyValuePair<string, string>> selectcolorIDs = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> selectsizeIDs = new List<KeyValuePair<string, string>>();
            foreach (DataRow colorrow in _colrdt.Rows)
            {
                string cid = colorrow["tcolor"].ToString();
                string ccnm = colorrow["tcsname"].ToString();
                KeyValuePair<string, string> t;
                foreach (KeyValuePair<string, string> colorID in colorIDs)
                {
                    // A mall colour is chosen when its label contains the local short name
                    // (tcsname) and no other local colour has taken that item yet, so each mall
                    // colour item is assigned at most once.
                    if (colorID.Value.Contains(ccnm))
                    {
                        t = selectcolorIDs.Find(p => p.Value == colorID.Key);
                        if (t.Key == null)
                        {
                            selectcolorIDs.Add(new KeyValuePair<string, string>(cid, colorID.Key));
                            break;
                        }
                    }
                }
                //没找到和cid一致的
                t = selectcolorIDs.Find(p => p.Key == cid);
                // Without a label match, the local colour takes the first mall colour item not yet
                // used. The label then has no bearing on the choice; only the requirement that
                // item IDs are not reused remains.
                if (t.Key == null)
                {
                    foreach (KeyValuePair<string, string> colorID in colorIDs)
                    {
                        t = selectcolorIDs.Find(p => p.Value == colorID.Key);
                        if (t.Key == null)
                        {
                            selectcolorIDs.Add(new KeyValuePair<string, string>(cid, colorID.Key));
                            break;
                        }
                    }
                }
            }
            foreach (DataRow sizerow in _sizedt.Rows)
            {
                string sid = sizerow["tsize"].ToString();
                // Size codes are normalised to the mall's labels before matching: the listed
                // numeric heights get "cm" ("100" becomes "100cm"), and XXL, XXXL, XXS and XXXS
                // become 2XL, 3XL, 2XS and 3XS.
                string ssnm = sizerow["tsizecode"].ToString();
                //一号店的内部码规格
                if (ssnm == "60" || ssnm == "70" || ssnm == "80" || ssnm == "90" || ssnm == "100" || ssnm == "110" ||
                    ssnm == "120" || ssnm == "130" || ssnm == "140" || ssnm == "155" || ssnm == "165") ssnm = ssnm + "cm";
                if (ssnm == "XXL") ssnm = "2XL";
                else if (ssnm == "XXXL") ssnm = "3XL";
                else if (ssnm == "XXS") ssnm = "2XS";
                else if (ssnm == "XXXS") ssnm = "3XS";
                int sizecodel = ssnm.Trim().Length;
                KeyValuePair<string, string> t = new KeyValuePair<string, string>();
                foreach (KeyValuePair<string, string> sizeID in sizeIDs)
                {
                    string sc = sizeID.Value.Trim();
                    // Labels shorter than the local code are skipped early. Sizes only match by
                    // exact equality of the trimmed label, and each mall size item is used once.
                    if (sc.Length < sizecodel) continue;
                    if (sc == ssnm)
                    {
                        t = selectsizeIDs.Find(p => p.Value == sizeID.Key);
                        if (t.Key == null)
                        {
                            selectsizeIDs.Add(new KeyValuePair<string, string>(sid, sizeID.Key));
                            break;
                        }
                    }
                }
            }

            List<KeyValuePair<string, string>> colorsize = new List<KeyValuePair<string, string>>();
            List<string> colorids = new List<string>();
            // Only the first in-stock colour whose tspstyle is "Y" gets the image flag "1"; every
            // other record carries "0".
            bool ColorSpec = false;////是否有特定颜色号作为综合属性图--Y为是
            foreach (DataRow dr in _invydt.Rows)
            {
                string tsku = dr["tsku"].ToString();
                string opric = Convert.ToDecimal(dr["opric"]).ToString("f2");
                string npric = Convert.ToDecimal(dr["npric"]).ToString("f2");
                // Stock below 1, including negative values, is sent as "0".
                string skuinvy = Convert.ToInt32(dr["invy"]) >= 1 ? dr["invy"].ToString() : "0";
                string colorcode = dr["skucolor"].ToString();
                string sizecode = dr["skusize"].ToString();
                string sizeitemid = string.Empty;
                string colorcn= string.Empty;
                string colorid= string.Empty;
                string sizeen=string.Empty;
                string sizeid=string.Empty;
                string colorimg = "0";
                // The same 0.3 cap as for the product price, applied per SKU: with npric 50 and
                // opric 199 the cap is 166.67, which rounds to 167, and opric becomes
                // GetSpecificPrice(167).
                Decimal ff = Convert.ToDecimal(npric) / Convert.ToDecimal(0.3);
                if (Convert.ToDecimal(opric) > ff) opric = UMProductBLL.Instance.GetSpecificPrice((decimal)Convert.ToInt32(ff)).ToString();
                invy = invy + Convert.ToInt32(skuinvy);
                // The colour and size codes are placed inside quotes in a DataTable.Select filter
                // expression.
                DataRow[] dtrs = _colrdt.Select("tcolor ='" + colorcode + "'");
                if (dtrs.Length != 0)
                {
                    colorcn = dtrs[0]["tcsname"].ToString().Replace(",", "");
                    //彩色种类
                    if (!ColorSpec && dtrs[0]["tspstyle"].ToString().Trim() == "Y" && skuinvy != "0")
                    {
                        colorimg = "1";
                        ColorSpec = true;
                    }
                }
                dtrs = _sizedt.Select("tsize ='" + sizecode + "'");
                if (dtrs.Length != 0)
                {
                    sizeen = dtrs[0]["tsizedesc"].ToString().Trim();
                    sizeid = dtrs[0]["tsizecode"].ToString().Trim();// 一号店的内部码规格
                }

                string selectcolorId = string.Empty;
                // A colour or size without a mapping leaves its ID empty, and the record is still
                // written with the empty field.
                KeyValuePair<string, string> t = selectcolorIDs.Find(p => p.Key == colorcode);
                if (t.Key != null)
                {
                    colorid = t.Value;//一号店要求这个输入的值一样
                    colorids.Add(t.Key);
                }
                t = selectsizeIDs.Find(p => p.Key == sizecode);
                if (t.Key != null)
                {
                    sizeitemid = t.Value;//一号店要求这个输入的值一样
                }
                //这样再来存放需要上图片的种类 SKUN+颜色ID
                if (!ColorImages.Contains( 
                    new KeyValuePair<string,string>(tsku.Substring(0,13),colorid))) 
                    ColorImages.Add(new KeyValuePair<string,string> (tsku.Substring(0, 13),colorid));

                string skw = string.Empty;
                // Record layout is
                // colourID:colourName:sizeItemID:marketPrice:salePrice:stock:SKU:imageFlag, for
                // example "101:Red:205:166.67:50.00:3:ABCDEFGHIJK01M:0".
                skw = colorid + ":" + colorcn + ":" + sizeitemid + ":" + opric + ":" + npric + ":" + skuinvy + ":" + tsku + ":" + colorimg + ",";

                jsonString += skw;
            }
            if (jsonString.Length > 0)
            {
                // The trailing comma is removed; with no inventory rows the result stays "" and
                // the caller reports a missing colour/size setup.
                jsonString = jsonString.Substring(0, jsonString.Length - 1);
            }
            return jsonString;
        }
        /// <summary>
        /// Every attribute whose name contains 色 is treated as a colour and all others as sizes.
        /// When several attributes fall on one side, the last one's ID is kept, but the items of
        /// all of them are added to the same list.
        /// </summary>
        private void GetsalesProperties(string cid, ref List<KeyValuePair<string, string>> colorIDs, ref List<KeyValuePair<string, string>> sizeIDs, ref string selectcolorid, ref string selectsizeid)
        {
            colorIDs = new List<KeyValuePair<string, string>>();
            sizeIDs = new List<KeyValuePair<string, string>>();
            selectcolorid = string.Empty;
            selectsizeid = string.Empty;
            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("method", "yhd.category.serial.attribute.get");
            parameter.Add("categoryId", cid);
            string strResult = YHDSOPAPI.Instance.apiclick(parameter, null);
            // Any reply reporting exactly one error returns with empty lists and IDs, which
            // callers read as "no sales attributes".
            if (strResult.Contains("\"errorCount\":1")) return;
            JObject response = (JObject)JObject.Parse(strResult)["response"];
            response = (JObject)response["serialAttributeInfoList"];
            JArray attrs = (JArray)response["serialAttributeInfo"];

            for (int i = 0; i < attrs.Count; i++)
            {
                string attrid = Tools.Instance.Analysis(attrs[i]["attributeId"].ToString());
                string attr=Tools.Instance.Analysis(attrs[i]["attributeName"].ToString());
                if (attr.Contains("色"))
                {
                    selectcolorid = attrid;
                    JObject vals = (JObject)attrs[i]["attributeItemInfoList"];
                    // An attribute without items gives a null array and adds nothing, but its ID
                    // is still recorded as selected.
                    JArray vas = (JArray)vals["attributeItemInfo"];
                    if (vas != null)
                    {
                        for (int j = 0; j < vas.Count; j++)
                        {
                            string itemid = Tools.Instance.Analysis(vas[j]["itemId"].ToString());
                            string itemLabel = Tools.Instance.Analysis(vas[j]["itemLabel"].ToString());
                            colorIDs.Add(new KeyValuePair<string, string>(itemid, itemLabel));
                        }
                    }
                }
                else
                {
                    selectsizeid = attrid;
                    JObject vals = (JObject)attrs[i]["attributeItemInfoList"];
                    JArray vas = (JArray)vals["attributeItemInfo"];
                    if (vas != null)
                    {
                        for (int j = 0; j < vas.Count; j++)
                        {
                            string itemid = Tools.Instance.Analysis(vas[j]["itemId"].ToString());
                            string itemLabel = Tools.Instance.Analysis(vas[j]["itemLabel"].ToString());
                            sizeIDs.Add(new KeyValuePair<string, string>(itemid, itemLabel));
                        }
                    }

                }
            }
        }
        #endregion

        #region 生成一般属性
        /// <summary>
        /// Joins the general attributes into one comma-separated string. Rows with an empty proptn
        /// are skipped. A prtncd of "4" becomes a JSON-looking object holding proptn as the value;
        /// any other prtncd is written as "propcd:prtncd".
        /// </summary>
        private string GenProperty(DataTable property)
        {
            string jsonString = string.Empty;
            foreach (DataRow one in property.Rows)
            {
                if (one["proptn"].ToString().Trim() == "") continue;
                string propid = one["propcd"].ToString();
                string js = one["prtncd"].ToString();
                string js1 = string.Empty;
                if (js == "4")
                {
                    js = one["proptn"].ToString();
                    // proptn is inserted without escaping, so a quote in the value becomes part of
                    // the text. A mixed result looks like "12:3,{"attributeId":
                    // "15","attributeValue": "cotton"}".
                    js1 = "{\"attributeId\": \"" + propid + "\",\"attributeValue\": \"" + js + "\"},";
                }
                else js1 = propid + ":" + js + ",";
                jsonString += js1;
            }
            if (jsonString.Length > 0)
            {
                jsonString = jsonString.Substring(0, jsonString.Length - 1);
            }
            return jsonString;
        }
        #endregion   

        #region 补色补码
        /// <summary>
        /// 补色补码
        /// </summary>
        /// <param name="styleID"></param>
        private void MaintainProduct(string styleID)
        {
            // Adds the inventory rows of an existing product as child products, one request per
            // colour group, then replaces each colour's images.
            string cateID = UMCategoryBLL.Instance.GetItemDefaultCategory(YHDSOPSetting.UNION_MALL_ID, styleID);
            DataSet dtset = new DataSet();
            // This DataSet is read from tables 1 to 3 (colours, sizes, inventory); table 0 is not
            // used here.
            dtset = UMPropertyBLL.Instance.GetUMProductProps(styleID, YHDSOPSetting.UNION_MALL_ID);

            // A missing inventory table or an empty one is only logged, and the method carries on.
            if (dtset.Tables.Count < 3 || dtset.Tables[3].Rows.Count < 1)
            {
                Log(styleID + "没有" + YHDSOPSetting.UNION_MALL_NAME + "库存", "F");
            }
            DataTable colorproperty = dtset.Tables[1];
            DataTable sizeproperty = dtset.Tables[2];
            DataTable invyproperty = dtset.Tables[3];
            List<KeyValuePair<string, string>> colorimgs = new List<KeyValuePair<string, string>>();
            // This overload returns one record string per local colour, or null when the category
            // has no sales attributes.
            List<string> skuattrArr = GenSalesProperty( cateID, styleID, colorproperty, sizeproperty, invyproperty,ref colorimgs);
            if (skuattrArr == null)
            {
                Log(styleID + "没有选择" + YHDSOPSetting.UNION_MALL_NAME + "选择颜色尺码属性", "F");
                SendMail("一号店SOP 更新商品" + styleID + "时出错：", styleID + "后台没有选择" + YHDSOPSetting.UNION_MALL_NAME + "颜色尺码属性");
                return;
            }
            // Each colour group is sent in its own childProducts.add call, so one failing colour
            // is mailed without stopping the others.
            foreach (string skuattr in skuattrArr)
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("method", "yhd.serial.childProducts.add");
                parameter.Add("outerId", styleID);
                parameter.Add("serialChildProductsList", skuattr);
                string strResult = YHDSOPAPI.Instance.apiclick(parameter, null);
                if (strResult.Contains("\"updateCount\":1") || strResult.Contains("调用服务失败"))
                {
                }
                else {
                    JObject jb = JObject.Parse(strResult);
                    jb = (JObject)jb["response"];
                    jb = (JObject)jb["errInfoList"];
                    JArray jarr = (JArray)jb["errDetailInfo"];
                    string mssg = Tools.Instance.Analysis(jarr[0]["errorDes"].ToString());
                    Log(styleID + "没有选择" + YHDSOPSetting.UNION_MALL_NAME + "Name", "F");
                    SendMail("一号店SOP 补色补码" + styleID + "失败：", mssg);
                }
            }

            //这里上颜色属性图,这是上款不需要删除掉,但是补色补码需要
            foreach(KeyValuePair<string,string> colorimg in colorimgs)
            {
                string styleAndcolor=colorimg.Key;
                string scid=colorimg.Value;
                // Each colour's images are deleted and then uploaded again, up to five files.
                DeleteProductImage(styleAndcolor.Substring(11, 2), styleAndcolor.Substring(0, 11), scid);
                UploadProductImage(styleAndcolor.Substring(11, 2), styleAndcolor.Substring(0, 11), scid, 5);
            }
        }
        /// <summary>
        /// Reads the product's serial attributes from the mall and appends (colour code, colour
        /// item ID) pairs taken from customProperties. The string is split on ";" into entries and
        /// on ":" into fields.
        /// </summary>
        private void productAttribute(string style, ref List<KeyValuePair<string, string>> existColors)
        {
            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("method", "yhd.serial.product.attribute.get");
            parameter.Add("outerId", style);
            string strResult = YHDSOPAPI.Instance.apiclick(parameter, null);
            // A reply reporting exactly one error leaves existColors unchanged, so no colours
            // count as already present.
            if (strResult.Contains("\"errorCount\":1")) return;
            JObject response = (JObject)JObject.Parse(strResult)["response"];
            response = (JObject)response["prodSerialAttributeInfo"];
            string hb = Tools.Instance.Analysis(response["customProperties"].ToString());
            string[] hbar = hb.Split(';');
            foreach (string haha in hbar)
            {
                // Field 2 holds the colour text. "null" or anything shorter than three characters
                // is skipped, otherwise its first two characters become the colour code; field 1
                // is the item ID. "a:301:05x" gives ("05", "301").
                string colorcode = haha.Split(':')[2];
                if (colorcode == "null" || colorcode.Length < 3)
                {
                    continue;
                }
                string colorid = haha.Split(':')[1];
                existColors.Add(new KeyValuePair<string, string>(haha.Split(':')[2].Substring(0, 2), colorid));
            }
        }
        private List<string> GenSalesProperty(string cateID,string  styleid,DataTable _colrdt, DataTable _sizedt, DataTable _invydt, ref List<KeyValuePair<string, string>> ColorImages)
        {
            // Unlike the single-string overload, records are grouped by colour and use a different
            // layout, and colours already on the mall seed both the image list and the colour
            // mapping.
            List<string> skuattrArr = new List<string>();
            string jsonString = string.Empty;
            List<KeyValuePair<string, string>> colorIDs = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> sizeIDs = new List<KeyValuePair<string, string>>();
            string selectcolorid = string.Empty;
            string selectsizeid = string.Empty;
            List<KeyValuePair<string, string>> existColors = new List<KeyValuePair<string, string>>();
            productAttribute(styleid, ref existColors);
            foreach (KeyValuePair<string, string> existColor in existColors)
            {
                // Colours already on the mall are queued for image replacement with the key style
                // + code, so their images are refreshed too.
                ColorImages.Add(new KeyValuePair<string, string>(styleid+existColor.Key, existColor.Value));
            }
            GetsalesProperties(cateID, ref colorIDs, ref sizeIDs, ref selectcolorid, ref selectsizeid);
            if (selectcolorid == "" && selectsizeid == "") return null;

            List<KeyValuePair<string, string>> selectcolorIDs = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> selectsizeIDs = new List<KeyValuePair<string, string>>();

            // Seeding selectcolorIDs with the existing pairs keeps their local codes bound to
            // their current mall item IDs and stops those item IDs from going to a new colour.
            selectcolorIDs.AddRange(existColors);//这样才会去上颜色属性的图
            foreach (DataRow colorrow in _colrdt.Rows)
            {
                string cid = colorrow["tcolor"].ToString();
                string ccnm = colorrow["tcsname"].ToString();
                KeyValuePair<string, string> t;
                foreach (KeyValuePair<string, string> colorID in colorIDs)
                {
                    if (colorID.Value.Contains(ccnm))
                    {
                        t = selectcolorIDs.Find(p => p.Value == colorID.Key);
                        if (t.Key == null)
                        {
                            selectcolorIDs.Add(new KeyValuePair<string, string>(cid, colorID.Key));
                            break;
                        }
                    }
                }
                //没找到和cid一致的
                t = selectcolorIDs.Find(p => p.Key == cid);
                if (t.Key == null)
                {
                    foreach (KeyValuePair<string, string> colorID in colorIDs)
                    {
                        t = selectcolorIDs.Find(p => p.Value == colorID.Key);
                        if (t.Key == null)
                        {
                            selectcolorIDs.Add(new KeyValuePair<string, string>(cid, colorID.Key));
                            break;
                        }
                    }
                }
            }
            foreach (DataRow sizerow in _sizedt.Rows)
            {
                string sid = sizerow["tsize"].ToString();
                string ssnm = sizerow["tsizecode"].ToString();
                //一号店的内部码规格
                if (ssnm == "60" || ssnm == "70" || ssnm == "80" || ssnm == "90" || ssnm == "100" || ssnm == "110" ||
                    ssnm == "120" || ssnm == "130" || ssnm == "140" || ssnm == "155" || ssnm == "165") ssnm = ssnm + "cm";
                if (ssnm == "XXL") ssnm = "2XL";
                else if (ssnm == "XXXL") ssnm = "3XL";
                else if (ssnm == "XXS") ssnm = "2XS";
                else if (ssnm == "XXXS") ssnm = "3XS";
                int sizecodel = ssnm.Trim().Length;
                KeyValuePair<string, string> t = new KeyValuePair<string, string>();
                foreach (KeyValuePair<string, string> sizeID in sizeIDs)
                {
                    string sc = sizeID.Value.Trim();
                    if (sc.Length < sizecodel) continue;
                    if (sc == ssnm)
                    {
                        t = selectsizeIDs.Find(p => p.Value == sizeID.Key);
                        if (t.Key == null)
                        {
                            selectsizeIDs.Add(new KeyValuePair<string, string>(sid, sizeID.Key));
                            break;
                        }
                    }
                }
            }

            List<KeyValuePair<string, string>> colorsize = new List<KeyValuePair<string, string>>();
            List<string> colorids = new List<string>();
            //按照颜色分组
            DataTable grouptb = _invydt.DefaultView.ToTable(true, "skucolor");
            // The distinct skucolor values come from a DefaultView copy with distinct set, so each
            // colour forms one group in first-seen order.
            foreach (DataRow group in grouptb.Rows)
            {
                string groupcolor = group["skucolor"].ToString();
                jsonString = string.Empty;
                DataRow[] groupRows = _invydt.Select("skucolor ='" + groupcolor + "'");
                if (groupRows.Length != 0)
                {
                    foreach (DataRow dr in groupRows)
                    {
                        string tsku = dr["tsku"].ToString();
                        string opric = Convert.ToDecimal(dr["opric"]).ToString("f2");
                        string npric = Convert.ToDecimal(dr["npric"]).ToString("f2");
                        string invy = Convert.ToInt32(dr["invy"]) >= 1 ? dr["invy"].ToString() : "0";
                        string colorcode = dr["skucolor"].ToString();
                        string sizecode = dr["skusize"].ToString();
                        string sizeitemid = string.Empty;
                        string colorcn = string.Empty;
                        string colorid = string.Empty;
                        string sizeen = string.Empty;
                        string sizeid = string.Empty;
                        string colorimg = "0";
                        string imageUrls = string.Empty;
                        string ExtensionPros = "0";
                        Decimal ff = Convert.ToDecimal(npric) / Convert.ToDecimal(0.3);
                        if (Convert.ToDecimal(opric) > ff) opric = UMProductBLL.Instance.GetSpecificPrice((decimal)Convert.ToInt32(ff)).ToString();
                        DataRow[] dtrs = _colrdt.Select("tcolor ='" + colorcode + "'");
                        if (dtrs.Length != 0)
                        {
                            // This record uses the long colour description (tcolordesc); the
                            // single-string overload uses tcsname.
                            colorcn = dtrs[0]["tcolordesc"].ToString().Replace(",", "");
                        }
                        dtrs = _sizedt.Select("tsize ='" + sizecode + "'");
                        if (dtrs.Length != 0)
                        {
                            sizeen = dtrs[0]["tsizedesc"].ToString().Trim();//有英文
                            sizeid = dtrs[0]["tsizecode"].ToString().Trim();// 一号店的内部码规格
                        }

                        string selectcolorId = string.Empty;
                        KeyValuePair<string, string> t = selectcolorIDs.Find(p => p.Key == colorcode);
                        if (t.Key != null)
                        {
                            colorid = t.Value;//一号店要求这个输入的值一样
                            colorids.Add(t.Key);
                        }
                        t = selectsizeIDs.Find(p => p.Key == sizecode);
                        if (t.Key != null)
                        {
                            sizeitemid = t.Value;//一号店要求这个输入的值一样
                        }
                        //这样再来存放需要上图片的种类 SKUN+颜色ID
                        if (!ColorImages.Contains(
                            new KeyValuePair<string, string>(tsku.Substring(0, 13), colorid)))
                            ColorImages.Add(new KeyValuePair<string, string>(tsku.Substring(0, 13), colorid));


                        string skw = string.Empty;
                        // The last field pairs each sales attribute with its item and text, for
                        // example "11_101_Red;12_205_M" with colour attribute 11 and size
                        // attribute 12.
                        imageUrls = selectcolorid + "_" + colorid + "_" + colorcn + ";" + selectsizeid + "_" + sizeitemid + "_" + sizeid;
                        // Layout is
                        // SKU:0:colourName:colourID:sizeItemID:marketPrice:salePrice:stock:0:attributes,
                        // and the image flag is fixed at "0" here.
                        skw = tsku + ":" + ExtensionPros + ":" + colorcn + ":" + colorid + ":" + sizeitemid + ":" + opric + ":" + npric + ":" + invy + ":" + colorimg + ":" + imageUrls + ",";

                        jsonString += skw;
                    }
                }
                // After the trailing comma is trimmed, each non-empty group adds one string; a
                // list with no strings still counts as success to MaintainProduct.
                if (jsonString.Length > 0)
                {
                    jsonString = jsonString.Substring(0, jsonString.Length - 1);
                    skuattrArr.Add(jsonString);
                }
                
            }
            
            return skuattrArr;
        }
        #endregion

        #region 更新内页
        public void UpdateProductDesc(string styleID, ref string errmsg)
        {
            try
            {
                Log("开始更新内页:" + styleID);
                string colorArrcolor = UMProductBLL.Instance.UMProduct_getDFcolor(styleID);
                MALLHTML.WS getc = new MALLHTML.WS();
                // The HTML is built and its images rehosted exactly as in UploadNewProduct, then
                // sent alone through the product update method keyed by the style as outerId.
                String html = getc.GetHtml(YHDSOPSetting.UNION_MALL_ID, styleID, colorArrcolor);
                bool exists = false;
                html = CheckHtml(html, ref exists);
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("method", "yhd.product.update");
                parameter.Add("outerId", styleID);
                parameter.Add("productDescription", html);
                string strResult = YHDSOPAPI.Instance.apiclick(parameter, null);
                JObject jb = JObject.Parse(strResult);
                // Success needs response.errorCount to be "0". A reply without that field throws,
                // is caught below, and ends up in errmsg and a mail.
                if (jb["response"]["errorCount"].ToString().Trim() == "0")
                {
                    Log("更新内页成功" + styleID);
                    errmsg = "";
                }
                else
                {
                    // On failure errmsg holds the raw reply; on an exception it holds only the
                    // message, while the mail and log get the full exception text.
                    errmsg = strResult;
                    SendMail(YHDSOPSetting.UNION_MALL_ID + "更新内页出错:" + styleID, strResult);
                    Log("更新内页失败,错误信息:" + strResult);
                }
            }
            catch (Exception ex)
            {
                errmsg = (ex.Message);
                SendMail(YHDSOPSetting.UNION_MALL_ID + "更新内页出错:" + styleID, ex.ToString());
                Log("更新内页失败,错误信息:" + ex.ToString());
            }
        }
        #endregion

        #region 发送邮件
        public void SendMail(string Title, string Message)
        {
            // Angle brackets are stripped from the message so raw replies cannot add tags to the
            // HTML mail body. The title is used unchanged, both in the body and as the subject.
            Message = Message.Replace("<", "");
            Message = Message.Replace(">", "");
            StringBuilder err = new StringBuilder();
            err = err.AppendLine("<span>" + Title + ":");
            err = err.AppendLine("</br>");
            err = err.AppendLine("出错信息:");
            err = err.AppendLine("</br>");
            err = err.AppendLine(Message);
            err = err.AppendLine("</br>");
            // The current user and machine name are appended so the mail shows which account and
            // host ran the sync.
            err = err.AppendLine("操作人:" + Environment.UserName);
            err = err.AppendLine("</br>");
            err = err.AppendLine("操作机号:" + Environment.MachineName);
            err = err.AppendLine("</br>");
            err = err.AppendLine("</span>");
            string errmsg = err.ToString();
            SystemFunction.SendMail(Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "F"),
            Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "T"),Tools.Instance.GetEmailRole(YHDSOPSetting.UNION_MALL_ID, "C"),
            Title, errmsg);
        }
        #endregion

        /// <summary>
        /// Holds the fields of a new product while UploadNewProduct assembles it; only some of them
        /// are copied into the request. Defaults: productType 0, virtualStockNum 0, canSale 1 and
        /// electronicCerticate "否".
        /// </summary>
        public class YHDSOP
        {
            public long categoryId;
            public string productCname;
            public string productSubTitle;
            public string productNamePrefix;
            public long brandId;
            public string outerId;
            public decimal productMarketPrice;
            public decimal productSalePrice;
            public decimal subsidyAmount;
            public decimal weight;
            public string productDescription;
            public string imgUrls;
            public string bookTitle;
            public string recommended;
            public string authorIntroduction;
            public string catalog;
            public string digest;
            public string contentIntroduction;
            public string mediaReport;
            /// <summary>
            /// Holds the comma-separated merchant category ID list, sent as merchantCategoryIdList.
            /// </summary>
            public string merchantCategoryId;
            public string prodAttributeInfoList;
            public string prodAttributeItemInfoList;
            public string serialAttributesInfoList;
            public int productType = 0;
            /// <summary>
            /// Filled through ref by GenSalesProperty as the sum of all SKU stock values, and sent
            /// as virtualStockNum.
            /// </summary>
            public long virtualStockNum = 0L;
            public int canSale = 1;
            public string electronicCerticate = "否";
        }

    }
}
