using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json.Linq;
using Tiger.Common;
using System.IO;
using DownLoadPhoto;
using UnionMallSync.LazadaNew.Bean;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using UnionMallBll;
using System.Linq;

namespace UnionMallSync.LazadaNew
{
    /// <summary>
    /// Implements ISyncProduct on top of Handler, whose Log method receives the messages written
    /// here. Its only field is marketId, and every method builds its own LazadaProduct clients and
    /// database lookups.
    /// </summary>
    public class LazadaNewProduct :Handler, ISyncProduct
    {
        /// <summary>
        /// Market code of the upload flow that is running. UploadImage with three arguments and
        /// MatchHtmlContentByColor build their LazadaProduct client from it, so it must be set
        /// before SetSku uploads images.
        /// </summary>
        private string marketId;

        #region  对外接口




        /// <summary>
        /// Pulls SKU statuses for each market in the fixed order MY, SG, TH, ID. An exception that
        /// escapes one market is logged with flag F, mailed, and then ends the loop, so the markets
        /// after it wait for the next run. Errors that the API reports through errMsg are handled
        /// inside the per-status worker and do not reach this catch.
        /// </summary>
        public void DownloadSku()
        {
            string[] markets = new string[] { "MY", "SG", "TH", "ID" };
            foreach (string market in markets)
            {
                try
                {
                    AutoDownloadSkuByMarket(market);
                }
                catch (Exception ex)
                {
                    // The mail title names the site and the market. The body carries the full
                    // exception text, including the stack trace that Exception.ToString adds.
                    string errTitle = LazadaSetting.site + "_" + market + "自动拉sku出错";
                    string errMsg = " 自动拉sku失败 <br /> 原因:" + ex.ToString();
                    Log(errMsg, "F");
                    // Sender and recipient come from GetEmailRole with F and T for the configured
                    // site, and the CC is empty. ErrSendMail swallows mail failures, so a failed
                    // send does not hide the logged error.
                    ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", errTitle, errMsg);
                    break;
                }
            }
        }
        /// <summary>
        /// Runs the same market loop as the parameterless overload, with the same rule that the
        /// first exception is logged and mailed and then stops the loop.
        /// </summary>
        public void DownloadSku(string type)
        {
            string[] markets = new string[] { "MY", "SG", "TH", "ID" };
            foreach (string market in markets)
            {
                try
                {
                    AutoDownloadSkuByMarket(market);
                }
                catch (Exception ex)
                {
                    string errTitle = LazadaSetting.site + "_" + market + "自动拉sku出错";
                    string errMsg = " 自动拉sku失败 <br /> 原因:" + ex.ToString();
                    Log(errMsg, "F");
                    ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", errTitle, errMsg);
                    break;
                }
            }
        }


        /// <summary>
        /// Pushes stock for one style or SKU code to every market. Unlike DownloadSku, an exception
        /// in one market is only logged and the loop goes on to the next market. AutoUpdateOnhand
        /// itself returns early with a log line when the code was never uploaded in a market.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            string[] markets = new string[] { "MY", "SG", "TH", "ID" };
            foreach (string market in markets)
            {
                try
                {
                    AutoUpdateOnhand(market, styleID);
                }
                catch (Exception ex)
                {
                    string content = ex.ToString();
                    Log(content, "F");
                }
            }
        }

        /// <summary>
        /// Refreshes the prices of all active styles market by market. An exception in one market
        /// is logged with flag F and the next market still runs.
        /// </summary>
        public void UpdatePrice()
        {
            string[] markets = new string[] { "MY", "SG", "TH", "ID" };
            foreach (string market in markets)
            {
                try
                {
                    UpdatePriceByMarketID(market);
                }
                catch (Exception ex)
                {
                    string content = ex.ToString();
                    Log(content, "F");
                }
            }
        }


        public void UploadProduct(string styleID)
        {

        }
        #endregion

        public void UpdateImage(string styleID)
        {

        }
        /// <summary>
        /// Refreshes stock for every active style in each market. As in UpdatePrice, a market that
        /// throws is logged and the next market is tried.
        /// </summary>
        public void UpdateOnhand()
        {
            string[] markets = new string[] { "MY", "SG", "TH", "ID" };
            foreach (string market in markets)
            {
                try
                {
                    UpdataOnhandByMarket(market);
                }
                catch (Exception ex)
                {
                    string content = ex.ToString();
                    Log(content, "F");
                }
            }
        }
        public void UpdatePrice(string styleID)
        {

        }
        #region 实现IHandler内部函数



        /// <summary>
        /// 获取上款排除商品并更新库存
        /// </summary>
        public void UpdataOnhandByMarket(string market)
        {
            // Reads the active styles of the market from the first table of Lazada_ActiveStyle and
            // updates them one at a time. There is no per-style catch, so an exception from one
            // style stops the rest of the market and reaches UpdateOnhand, which logs it.
            DataSet dt = UMProductBLL.Instance.Lazada_ActiveStyle(market);
            DataTable dtable = dt.Tables[0];
            foreach (DataRow row in dtable.Rows)
            {
                // This is a direct cast, so the first column must hold a non-null string; a DBNull
                // value throws InvalidCastException and ends the market.
                string styleID = (string)row[0];
                AutoUpdateOnhand(market, styleID);
            }
        }
        /// <summary>
        /// 按各状态拉取该市场的sku并更新本地记录
        /// </summary>
        /// <param name="market"></param>
        public void AutoDownloadSkuByMarket(string market)
        {
            // Queries the seven status filters one after another, in the listed order ending with
            // live. A filter whose request reports an error returns early from its own call and
            // does not stop the filters after it.
            AutoDownloadSkuByMarket(market, "inactive");
            AutoDownloadSkuByMarket(market, "deleted");
            AutoDownloadSkuByMarket(market, "image-missing");
            AutoDownloadSkuByMarket(market, "pending");
            AutoDownloadSkuByMarket(market, "rejected");
            AutoDownloadSkuByMarket(market, "sold-out");
            AutoDownloadSkuByMarket(market, "live");
        }
        /// <summary>
        /// 按指定状态拉取该市场的sku并更新本地记录
        /// </summary>
        /// <param name="market"></param>
        public void AutoDownloadSkuByMarket(string market, string filter)
        {
            // Builds a market-specific client and asks for the products under one status filter;
            // the 7 is passed to GetProducts as it stands. A non-empty errMsg afterwards counts as
            // failure.
            LazadaProduct lazdaProduct = new LazadaProduct(market);
            string site = "LAZADA_" + market;
            Response responsess = new Response();
            string errMsg = string.Empty;
            LazadaProductBean pdt = lazdaProduct.GetProducts(filter, 7, ref errMsg);
            // A failed request is written to the log, mailed, and ends the method before any local
            // row is touched, so the statuses stored for that filter stay as they were.
            if (errMsg.Length > 0)
            {
                string errMsgToEmail = " 自动拉sku失败 <br /> 原因:" + errMsg;
                string ContentMsg = LazadaSetting.site + " " + market + " AutoDownloadSkuByMarket 下载商品编码失败 :" + errMsg;
                GetWriteLog("", ContentMsg, false);
                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "_" + market + " AutoDownloadSkuByMarket自动拉sku出错", errMsgToEmail);
                return;
            }
            try
            {
                // The product list and each product's SKU list may be null, so both levels are
                // checked before iterating. Every SKU found is written under the market code with
                // its seller SKU, shop SKU and status, and the second argument is always empty
                // here.
                if (pdt.products != null)
                {
                    foreach (UnionMallSync.LazadaNew.Bean.Product p in pdt.products)
                    {
                        if (p.skus != null)
                        {
                            foreach (UnionMallSync.LazadaNew.Bean.Sku s in p.skus)
                            {
                                UMProductBLL.Instance.Lazada_UpdateSkun(market, s.SellerSku, string.Empty, s.ShopSku, s.Status);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while rows are written is mailed and logged. Rows written before
                // it stay written, and the method still reaches the completion log below.
                string comMsg = ex.Message + "\t" + errMsg + "\t";
                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", LazadaSetting.site + "_" + market + " AutoDownloadSkuByMarket自动拉sku出错", comMsg);
                GetWriteLog("", comMsg, false);
            }
            // This completion line is logged with an empty flag whether or not the loop above
            // threw.
            string content = LazadaSetting.site + "_" + market + " 自动拉sku<br />";
            Log(content, "");
        }



        /// <summary>
        /// 根据Sku列表手工拉Sku，主要添加失败后手工工具使用
        /// </summary>
        /// <param name="market"></param>
        /// <param name="skuList"></param>
        public void AutoDownloadSkuBySkuList(string market, List<string> skuList)
        {
            // Manual re-pull for a list of codes. The codes are expanded first, and then each of
            // the seven status filters is queried with the whole expanded list. A filter that
            // reports an error and any exception while rows are written are passed over without a
            // log line or mail, so the next filter still runs.
            List<string> skuFilters = new List<string>();
            skuFilters.Add("inactive");
            skuFilters.Add("deleted");
            skuFilters.Add("image-missing");
            skuFilters.Add("pending");
            skuFilters.Add("rejected");
            skuFilters.Add("sold-out");
            skuFilters.Add("live");
            // One client serves all seven filter requests.
            LazadaProduct lazdaProduct = new LazadaProduct(market);
            string market_lazada = "LAZADA_" + market;
            List<string> allUploadskuList = new List<string>();
            foreach (var skuCode in skuList)
            {
                // Codes are trimmed first. An 11-character code is treated as a style and replaced
                // by the uploaded SKUs that the database returns for it under the LAZADA_ site
                // name. Any other length is passed on as a single SKU. An 11-character style with
                // no uploaded rows adds nothing.
                var sku = skuCode.Trim();
                if (sku.Length == 11)
                {
                    //为了找出下架的sku
                    DataTable uploadDataTable = UMProductBLL.Instance.UMProduct_Lazada_UploadSkuWithStyle(market_lazada, sku);
                    if (uploadDataTable != null && uploadDataTable.Rows.Count > 0)
                    {
                        foreach (DataRow dr in uploadDataTable.Rows)
                        {
                            // Only the first column of each returned row is used, converted to
                            // text.
                            allUploadskuList.Add(dr[0].ToString());
                        }
                    }
                }
                else
                {
                    allUploadskuList.Add(sku);
                }
            }

            // Each filter is a separate request with the same expanded list. Duplicates in the
            // input are not removed, so a code listed twice is sent twice.
            foreach (var skuFilter in skuFilters)
            {

                Response responsess = new Response();
                string errMsg = string.Empty;
                // A non-empty errMsg makes the loop go straight to the next filter, so no status
                // is written for this one.
                LazadaProductBean pdt = lazdaProduct.GetProducts(allUploadskuList, skuFilter, ref errMsg);
                if (errMsg.Length > 0)
                {
                    continue;
                }
                try
                {
                    if (pdt.products != null)
                    {
                        foreach (UnionMallSync.LazadaNew.Bean.Product p in pdt.products)
                        {
                            if (p.skus != null)
                            {
                                foreach (UnionMallSync.LazadaNew.Bean.Sku s in p.skus)
                                {
                                    UMProductBLL.Instance.Lazada_UpdateSkun(market, s.SellerSku, string.Empty, s.ShopSku, s.Status);
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {

                }
            }
        }


        /// <summary>
        /// 根据styleID更新库存
        /// </summary>
        /// <param name="market"></param>
        /// <param name="styleID"></param>
        public void AutoUpdateOnhand(string market, string styleID)
        {
            // Stock push for one style (11 characters) or one SKU (15 characters). The style's
            // inventory and uploaded SKUs are read, one Product is built per colour, and each
            // colour is sent in its own UpdateProductQuantity call, so a failure in one colour
            // does not stop the next. Failures are logged and mailed, and over-sold SKUs are
            // retried with raised quantities.
            string site = "LAZADA_" + market;
            string styleToCheck = string.Empty;
            // For a 15-character code, the first 11 characters give the style. Inventory and SKU
            // lookups then run for the whole style, and the loops below keep only the SKU equal to
            // the full code.
            if (styleID.Length == 15)
            {
                styleToCheck = styleID.Substring(0, 11);
                // For a single SKU the upload check gets the SKU as its second argument and an
                // empty third argument; for a style the order is reversed.
                bool isUploaded = Tools.Instance.Lazada_IsUpload(market, styleID, string.Empty);
                if (!isUploaded)
                {
                    // A code that was never uploaded is logged with the success flag and skipped,
                    // so batch runs over active styles do not raise mail for it.
                    string content = site + " AutoUpdateOnhand 自动更新库存 " + styleID + " 失败：还没上款";
                    GetWriteLog(styleID, content, true);
                    return;
                }
            }
            else
            {
                styleToCheck = styleID;
                bool isUploaded = Tools.Instance.Lazada_IsUpload(market, string.Empty, styleID);
                if (!isUploaded)
                {
                    string content = site + " AutoUpdateOnhand 自动更新库存 " + styleID + " 失败 原因：还没上款";
                    GetWriteLog(styleID, content, true);
                    return;
                }
            }
            Response response = new Response();
            //已建立该商品库存信息
            DataTable invyTable = UMProductBLL.Instance.Lazada_GetInvy(styleToCheck);
            // Lazada_GetInvy may return null, and then it is retried up to three more times, four
            // calls at most. errNum goes 0, 1, 2, 3, and the loop breaks at 3 with the table still
            // null, which leads to the failure log below.
            int errNum = 0;
            while (invyTable == null)
            {
                if (errNum == 3)
                {
                    break;
                }
                invyTable = UMProductBLL.Instance.Lazada_GetInvy(styleToCheck);
                errNum++;
            }
            if (invyTable == null)
            {
                string content = site + " AutoUpdateOnhand 自动更新库存 " + styleID + " 失败 原因:无法获得库存信息";
                GetWriteLog(styleID, content, false);
                return;
            }
            //获得该款上架sku
            DataSet nowSku = UMProductBLL.Instance.Lazada_Getsku(market, styleToCheck);
            if (nowSku == null)
            {

                string content = site + " AutoUpdateOnhand 自动更新库存 " + styleID + " 失败 原因:无法获得SKU信息";
                GetWriteLog(styleID, content, false);
                return;
            }
            DataTable colors = nowSku.Tables[1];
            DataTable skuTable = nowSku.Tables[0];
            //款式+颜色
            foreach (DataRow row in colors.Rows)
            {
                // Builds one Product per colour that holds only that colour's SKUs, so each colour
                // is pushed and reported on its own.
                Product pt = new Product();
                pt.skus = new List<Sku>();
                // Colour codes are compared as plain text against the color column of the SKU
                // table.
                string colorCode = row["color"].ToString();
                foreach (DataRow skuRow in skuTable.Rows)
                {
                    string color = skuRow["color"].ToString();
                    string sku = skuRow["sku"].ToString();
                    //根据颜色构造sku和库存信息，相同颜色才放到一起
                    if (colorCode != color)
                    {
                        continue;
                    }
                    //要上传的sku是一个颜色，刚好跟需要下载的颜色比较
                    if (styleID.Length == 15)
                    {
                        // For a single-SKU request only the row equal to the code is kept, and the
                        // inner loop ends once it is added. For a style, every SKU row of the
                        // colour is taken in the else branch.
                        if (sku == styleID)
                        {
                            Sku itemSku = new Sku();
                            // Looks up inventory with a DataTable.Select filter. A SKU with no
                            // inventory row is pushed with quantity 0, and when several rows
                            // match, only the first onhand value is used.
                            DataRow[] dr = invyTable.Select("sku = '" + sku + "'");
                            if (dr.Length == 0)
                            {
                                itemSku.quantity = "0";
                                itemSku.SellerSku = sku;
                            }
                            foreach (DataRow invyRow in dr)
                            {
                                string quantity = invyRow["onhand"].ToString();
                                itemSku.quantity = quantity;
                                itemSku.SellerSku = sku;
                                break;
                            }
                            // SellerSku is set on both paths above, so this guard only drops a row
                            // whose sku value is empty.
                            if (itemSku.SellerSku == null || itemSku.SellerSku.Length == 0)
                            {
                                continue;
                            }
                            pt.skus.Add(itemSku);
                            break;
                        }
                    }
                    else
                    {
                        Sku itemSku = new Sku();
                        DataRow[] dr = invyTable.Select("sku = '" + sku + "'");
                        if (dr.Length == 0)
                        {
                            itemSku.quantity = "0";
                            itemSku.SellerSku = sku;
                        }
                        foreach (DataRow invyRow in dr)
                        {
                            string quantity = invyRow["onhand"].ToString();
                            itemSku.quantity = quantity;
                            itemSku.SellerSku = sku;
                            break;
                        }
                        if (itemSku.SellerSku == null || itemSku.SellerSku.Length == 0)
                        {
                            continue;
                        }
                        pt.skus.Add(itemSku);
                    }
                }
                // A colour with an empty SKU list, such as every colour but one for a single-SKU
                // request, sends nothing.
                if (pt.skus.Count > 0)
                {
                    // A space-separated SKU list used in the start and success log lines.
                    string updateOnHandContent = string.Empty;
                    foreach (UnionMallSync.LazadaNew.Bean.Sku sku in pt.skus)
                    {
                        updateOnHandContent += sku.SellerSku + " ";
                    }
                    GetWriteLog(styleID, site + " AutoUpdateOnhand 开始更新库存: " + updateOnHandContent);
                    string errMsg = string.Empty;
                    // The client is created per colour, after the SKU list is known, so a colour
                    // with nothing to send makes no client.
                    LazadaProduct lazdaProduct = new LazadaProduct(market);
                    // UpdateProductQuantity returns success and fills errMsg on failure. The text
                    // is searched for over-sale before the boolean is examined, so an over-sale
                    // reply always takes the retry branch.
                    bool bule = lazdaProduct.UpdateProductQuantity(pt.skus, ref errMsg);
                    // When the platform refuses a quantity as over-sold, errMsg is expected to be
                    // JSON with a detail array of seller_sku and message entries. JObject.Parse
                    // throws if the text is not JSON, and that exception leaves this method and is
                    // logged by the caller.
                    if (errMsg.Contains("stock over sale"))
                    {
                        //如果库存超卖处理一次，如果还是超卖按原定库存处理
                        JArray arry = (JArray)JObject.Parse(errMsg)["detail"];
                        List<string> errSkuList = new List<string>();
                        Dictionary<string, string> modifySkuDict = new Dictionary<string, string>();
                        // Collects only the SKUs whose message names over-sale. Other failures in
                        // the same detail array are not retried.
                        foreach (JObject job in arry)
                        {
                            string seller_sku = job["seller_sku"].ToString();
                            string message = job["message"].ToString();
                            if (message.Contains("stock over sale"))
                            {
                                errSkuList.Add(seller_sku);
                            }
                        }
                        // For each over-sold SKU, a retry chain starts at warehouse stock plus
                        // one. Each chain resends the colour's full SKU list, including quantities
                        // already raised by earlier chains.
                        foreach (string errSkuStr in errSkuList)
                        {
                            foreach (UnionMallSync.LazadaNew.Bean.Sku sku in pt.skus)
                            {
                                if (sku.SellerSku == errSkuStr)
                                {
                                    // modifySkuDict keeps the warehouse quantity from before the
                                    // bump, because UpdataErrorStock writes the raised quantity
                                    // back into pt.skus. The mails and logs below use it to show
                                    // both numbers.
                                    string stock = sku.quantity;
                                    string errsku = sku.SellerSku;
                                    modifySkuDict.Add(errsku, stock);
                                    //+1 处理
                                    bule = UpdataErrorStock(market, pt, errsku, Convert.ToInt16(stock) + 1, 0, ref errMsg);
                                    break;
                                }
                            }
                        }
                        // bule now holds the result of the last retry chain that ran. When it is
                        // false, the failure is logged and mailed, with the warehouse quantity
                        // from modifySkuDict shown where one was recorded.
                        if (!bule)
                        {
                            // For a single-SKU request, pt.skus holds just that SKU, so its first
                            // entry is the one reported.
                            if (styleID.Length == 15)
                            {
                                string errMsgToEmail = site + " 更新库存<br />";
                                string sku = pt.skus[0].SellerSku;
                                string stock = pt.skus[0].quantity;
                                // A bumped SKU is reported with its warehouse quantity; any other
                                // SKU keeps the quantity in pt.skus.
                                if (modifySkuDict.Keys.Contains(sku))
                                {
                                    stock = modifySkuDict[sku];
                                }
                                errMsgToEmail += "sku : " + styleID + " 库存件数:" + stock + " 失败 <br /> 原因:" + errMsg;
                                errMsg = site + " AutoUpdateOnhand 更新库存 " + styleID + " 失败:" + errMsg;
                                GetWriteLog(styleID, errMsg, false);
                                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", site + "自动更新库存出错", errMsgToEmail);
                            }
                            else
                            {
                                string errMsgToEmail = string.Empty;
                                errMsgToEmail = site + "更新库存:<br />";
                                foreach (UnionMallSync.LazadaNew.Bean.Sku sku in pt.skus)
                                {
                                    string errSku = sku.SellerSku;
                                    string stock = sku.quantity;
                                    // Same substitution per SKU: a bumped SKU shows its warehouse
                                    // quantity instead of the raised one.
                                    if (modifySkuDict.Keys.Contains(errSku))
                                    {
                                        stock = modifySkuDict[errSku];
                                    }
                                    errMsgToEmail += errSku + " 库存件数:" + stock + " 失败<br />";
                                }
                                errMsgToEmail += "原因：" + errMsg;
                                errMsg = site + " AutoUpdateOnhand 更新库存 " + styleID + " 失败:" + errMsg;
                                GetWriteLog(styleID, errMsg, false);
                                ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", site + "自动更新库存出错", errMsgToEmail);
                            }
                        }
                        else
                        {
                            // After a successful retry, each SKU whose quantity was raised gets
                            // its own log line and mail, showing the warehouse stock next to the
                            // quantity now sent to the platform.
                            string errMsgToEmail = site + " 更新库存<br />";
                            foreach (UnionMallSync.LazadaNew.Bean.Sku sku in pt.skus)
                            {
                                errMsgToEmail += "sku : " + sku.SellerSku + " 库存件数:" + sku.quantity + " 成功";
                                if (modifySkuDict.Keys.Contains(sku.SellerSku))
                                {
                                    string content = site + " AutoUpdateOnhand 更新库存 " + styleID + " 成功: 仓库库存:" + modifySkuDict[sku.SellerSku] + ",管理后台库存:" + sku.quantity + ",管理后台占用库存:" + sku.quantity;
                                    GetWriteLog(styleID, content, true);
                                    ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", site + "自动更新库存成功", content);
                                }
                            }
                            GetWriteLog(styleID, " AutoUpdateOnhand 更新库存 成功: " + updateOnHandContent);
                        }
                    }
                    else if (!bule)
                    {
                        // A failure without over-sale is not retried. The SKU list and the
                        // platform error are logged and mailed, and a single-SKU request reports
                        // only its one SKU.
                        if (styleID.Length == 15)
                        {
                            string errMsgToEmail = site + " 更新库存<br />";
                            string sku = pt.skus[0].SellerSku;
                            string stock = pt.skus[0].quantity;
                            errMsgToEmail += "sku : " + styleID + " 库存件数:" + stock + " 失败 <br /> 原因:" + errMsg;
                            errMsg = site + " AutoUpdateOnhand 更新库存 " + styleID + " 失败:" + errMsg;
                            GetWriteLog(styleID, errMsg, false);
                            ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", site + "自动更新库存出错", errMsgToEmail);
                        }
                        else
                        {
                            string errMsgToEmail = string.Empty;
                            errMsgToEmail = site + "更新库存:<br />";
                            foreach (UnionMallSync.LazadaNew.Bean.Sku sku in pt.skus)
                            {
                                string errSku = sku.SellerSku;
                                string stock = sku.quantity;
                                errMsgToEmail += errSku + " 库存件数:" + stock + " 失败<br />";
                            }
                            errMsgToEmail += "原因：" + errMsg;
                            errMsg = site + " AutoUpdateOnhand 更新库存 " + styleID + " 失败:" + errMsg;
                            GetWriteLog(styleID, errMsg, false);
                            ErrSendMail(Tools.Instance.GetEmailRole(LazadaSetting.site, "F"), Tools.Instance.GetEmailRole(LazadaSetting.site, "T"), "", site + "自动更新库存出错", errMsgToEmail);
                        }
                    }
                    else
                    {
                        // Plain success: only a progress log line with the SKU list is written.
                        string errMsgToEmail = site + " 更新库存<br />";
                        foreach (UnionMallSync.LazadaNew.Bean.Sku sku in pt.skus)
                        {
                            errMsgToEmail += "sku : " + sku.SellerSku + " 库存件数:" + sku.quantity + " 成功";
                        }
                        GetWriteLog(styleID, " AutoUpdateOnhand 更新库存 成功: " + updateOnHandContent);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the quantity of one SKU inside product.skus and resends the whole colour. It
        /// recurses with the quantity plus one while the call fails and the error text still names
        /// that SKU. tryTime runs from 0 to 5, so there are at most six attempts; starting from
        /// onhand 3, the quantities tried are 4, 5, 6, 7, 8 and 9. The last raised quantity stays
        /// in product.skus, and msg holds the last error.
        /// </summary>
        private bool UpdataErrorStock(string market, Product product, string sku, int stock, int tryTime, ref string msg)
        {

            // 修改库存重试
            foreach (UnionMallSync.LazadaNew.Bean.Sku saleSku in product.skus)
            {
                // Every entry with this seller SKU is changed. The other SKUs of the colour are
                // resent with whatever quantities they hold.
                if (saleSku.SellerSku == sku)
                {
                    saleSku.quantity = stock.ToString();
                }
            }
            LazadaProduct lazdaProduct = new LazadaProduct(market);
            bool bule = lazdaProduct.UpdateProductQuantity(product.skus, ref msg);
            if (!bule)
            {
                // Stops early when the latest error no longer mentions this SKU, for example when
                // another SKU or a different error is now reported.
                if (tryTime < 5 && msg.Contains(sku))
                {
                    bule = UpdataErrorStock(market, product, sku, stock + 1, tryTime + 1, ref msg);
                }
            }
            return bule;
        }

        /// <summary>
        /// 更新价格
        /// </summary>
        public void UpdatePriceByMarketID(string marketid)
        {
            // Reads the active styles in the same way as UpdataOnhandByMarket and updates their
            // prices one at a time. An exception from one style ends the rest of the market and
            // reaches UpdatePrice.
            DataSet dt = UMProductBLL.Instance.Lazada_ActiveStyle(marketid);
            DataTable dtable = dt.Tables[0];
            foreach (DataRow row in dtable.Rows)
            {
                string styleID = (string)row[0];
                UpdatePriceByStyleID(marketid, styleID);
            }
        }
        /// <summary>
        /// 更新价格
        /// </summary>
        public Response UpdatePriceByStyleID(string market, string styleID)
        {

            // Sets the list price and special price for every uploaded SKU of an 11-character
            // style, with one call per colour. Codes longer than 11 characters are refused. The
            // price row supplies the end of the special price, and the amounts come from
            // GetLazadaPrice, keyed by the upper-cased market code.
            Response response = new Response();
            if (styleID.Length > 11)
            {
                string content = LazadaSetting.site + "_" + market + " 更新价格 " + styleID + " 失败:请输入11位款号";
                return GetWriteLog(response, styleID, content, false);
            }
            // These are the price rows of the style in this market; only the endDate of the first
            // row is read below.
            DataTable gps = UMProductBLL.Instance.Lazada_GetPirceByStyle(styleID, market, LazadaSetting.site);
            Dictionary<string, string> oldPrices = new Dictionary<string, string>();
            Dictionary<string, string> salesPrices = new Dictionary<string, string>();
            // GetLazadaPrice fills its second argument with regular prices and its third with sale
            // prices. With the arguments in this order, salesPrices receives regular prices and
            // oldPrices receives sale prices. The lines below read them that way, so price gets
            // the regular price and SalePrice gets the sale price.
            GetLazadaPrice(styleID, salesPrices, oldPrices);
            if (gps == null || gps.Rows.Count == 0)
            {
                string content = LazadaSetting.site + "_" + market + " 更新价格 " + styleID + " 失败:当前market:" + market + " 渠道没有价格";
                return GetWriteLog(response, styleID, content, false);
            }
            //款式+颜色
            DataSet ds = UMProductBLL.Instance.Lazada_Getsku(market, styleID);
            // A null DataSet is logged as a success, because a style that is not uploaded has
            // nothing to price.
            if (ds == null)
            {
                string content = LazadaSetting.site + "_" + market + " 更新价格 " + styleID + "失败:还没上款";
                return GetWriteLog(response, styleID, content, true);
            }
            DataTable colors = ds.Tables[1];
            DataTable skuTable = ds.Tables[0];
            foreach (DataRow row in colors.Rows)
            {
                Product pt = new Product();
                pt.skus = new List<Sku>();
                string colorCode = row["color"].ToString();
                foreach (DataRow skuRow in skuTable.Rows)
                {
                    string sku = skuRow["sku"].ToString();
                    string color = skuRow["color"].ToString();
                    if (color != colorCode)
                    {
                        continue;
                    }
                    Sku itemSku = new Sku();
                    DataRow gp = gps.Rows[0];
                    // The special price runs from now until the price row's endDate, both
                    // formatted as yyyy-MM-dd HH:mm. Convert.ToDateTime throws when endDate is
                    // empty or not a date, and a market missing from the price dictionaries throws
                    // KeyNotFoundException.
                    string startTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    string endTime = gp["endDate"].ToString();
                    string oldprice = salesPrices[market.ToUpper()].ToString();
                    string saleprice = oldPrices[market.ToUpper()].ToString();
                    DateTime aa = Convert.ToDateTime(endTime);
                    endTime = aa.ToString("yyyy-MM-dd HH:mm");
                    itemSku.SellerSku = sku;
                    itemSku.price = oldprice;
                    itemSku.SalePrice = saleprice;
                    itemSku.SaleStartDate = startTime;
                    itemSku.SaleEndDate = endTime;
                    pt.skus.Add(itemSku);
                }
                if (pt.skus.Count > 0)
                {
                    string aa = string.Empty;
                    LazadaProduct lazdaProduct = new LazadaProduct(market);
                    // Each colour is a separate UpdateProductPrice call. A colour that fails is
                    // logged with its SKU list and the error, and the loop goes on to the next
                    // colour.
                    bool bule = lazdaProduct.UpdateProductPrice(pt, ref aa);
                    if (bule)
                    {
                        string content = string.Empty;
                        foreach (UnionMallSync.LazadaNew.Bean.Sku sku in pt.skus)
                        {
                            content += sku.SellerSku + " ";
                        }
                    }
                    else
                    {
                        string message = string.Empty;
                        foreach (UnionMallSync.LazadaNew.Bean.Sku sku in pt.skus)
                        {
                            message += sku.SellerSku + " ";
                        }
                        string content = LazadaSetting.site + "_" + market + " UpdatePriceByStyleID 更新价格 " + message + " 失败:" + aa;
                        GetWriteLog(response, styleID, content, false);
                        continue;
                    }
                }
            }
            // IsError ends false whenever the loop completes. Failures of single colours are
            // reported through the log rows written above.
            response.IsError = false;
            return response;

        }



        /// <summary>
        /// Creates a style on the platform for one market, with one create call per colour. The
        /// steps run in order: category (mapped for markets other than MY), English name, size and
        /// colour attributes of the category, inventory, upload rows, prices, per-colour upload
        /// items with associate SKUs, and description HTML. Then, for each colour, come the SKUs,
        /// the attributes and the CreateProduct call. A missing prerequisite returns an error
        /// Response at once. A colour whose name cannot be matched, or whose create call fails, is
        /// counted as failed while the other colours still run.
        /// </summary>
        public Response UploadNewProduct(string market, string styleId)
        {
            // Must be set before SetSku runs, because the three-argument UploadImage builds its
            // client from marketId.
            marketId = market;
            List<string> errMsgList = new List<string>();
            Response response = new Response();
            // One image cache for the whole call, keyed by colour code.
            LazadaNewImageUtil imageUtil = new LazadaNewImageUtil();
            imageUtil.imageList = new List<KeyValuePair<string, List<LazadaNewItemImage>>>();
            UnionMallSync.LazadaNew.Bean.Product product = new UnionMallSync.LazadaNew.Bean.Product();
            /******************根据款号查找商品信息********************/
            string cateId = string.Empty;
            string primary_category_name = string.Empty;
            // GetCateInfo gives the category of the base site. For other markets it is translated
            // by LAZADACategoryChange, which returns an empty string when no mapping row exists;
            // the length check below catches that case.
            cateId = GetCateInfo(styleId);
            // The market code is compared upper-cased, so my and MY both keep the base-site
            // category.
            if (market.ToUpper() != "MY")
            {
                cateId = LAZADACategoryChange(cateId, market);
            }
            if (cateId.Length == 0)
            {
                string errMsg = LazadaSetting.site + "上新款 " + styleId + " 没有选择category!";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleId, errMsg, false);
            }

            Dictionary<string, string> primary_category_names = new Dictionary<string, string>();
            // This is the category name for the style in this market. The primary_category_names
            // dictionary is passed on empty.
            primary_category_name = UMLazadaProductBll.Instance.GetLazadaPrimaryCategoryName(market, styleId);
            string model = string.Empty;
            // GetName returns an empty string only when the name table is null, and that case
            // stops the upload here.
            string name = GetName(styleId, ref model);
            if (name.Length == 0)
            {
                string errMsg = LazadaSetting.site + "上新款" + styleId + "请填写EN名字";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleId, errMsg, false);
            }
            // The category attributes are narrowed to size and color_family entries. A normal
            // category needs at least two of them; with fewer, the parent category is tried once.
            // A special category skips this count, so it may continue with only a colour attribute
            // or none, and in that case the colour check below stops it.
            List<LazadaCategoryAttributes> attributes = GetSizeColorByAPI(cateId, market);
            bool isSpecailCate = CheckIsSpecailCate(cateId);
            if (!isSpecailCate)
            {
                if (attributes == null || attributes.Count < 2)
                {
                    string parentCate = GetParentCate(cateId, LazadaSetting.site);
                    attributes = GetSizeColorByAPI(parentCate, market);
                    if (attributes == null || attributes.Count < 2)
                    {
                        string errMsg = LazadaSetting.site + "上款失败 " + styleId + "失败!请查看该cate:" + cateId + "是否已经有效";
                        errMsgList.Add(errMsg);
                        return GetWriteLog(response, styleId, errMsg, false);
                    }
                }
            }

            // Attribute names are matched by substring, and a later attribute overwrites an
            // earlier one of the same kind. A name containing both words counts as size. sizeAtt
            // may stay null, and SetSku then leaves the size empty.
            LazadaCategoryAttributes sizeAtt = null;
            LazadaCategoryAttributes colorAtt = null;
            foreach (LazadaCategoryAttributes att in attributes)
            {
                if (att.name.Contains("size"))
                {
                    sizeAtt = att;
                }
                else if (att.name.Contains("color"))
                {
                    colorAtt = att;
                }

            }
            // A colour attribute is required, because both the colour family of each SKU and the
            // colour name of each colour are chosen from its options.
            if (colorAtt == null)
            {
                string errMsg = LazadaSetting.site + "上新款 " + styleId + "失败,原因：获取不了颜色";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleId, errMsg, false);
            }
            // Lazada_GetInvy is called only once here, without the retry loop of AutoUpdateOnhand.
            DataTable invyTable = UMProductBLL.Instance.Lazada_GetInvy(styleId);
            if (invyTable == null)
            {
                string errMsg = LazadaSetting.site + "上新款 " + styleId + "失败,原因：获取库存失败";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleId, errMsg, false);
            }
            // The log site key is LazadaSetting.site followed by _NEW_ and the upper-cased market.
            // The same key stores and reads the style's associate SKU below.
            string lazadaLogSite = LazadaSetting.site + "_NEW_" + market.ToUpper();
            // The result must contain at least three tables. Row 0 of the first table is read
            // later for its property string, so that table must not be empty.
            DataSet uploadListDataSet = UMLazadaProductBll.Instance.GetUploadSkuListNew(styleId, lazadaLogSite, market);
            //里面存放尺寸信息 反射库
            DataTable uploadType = uploadListDataSet.Tables[0];
            //存放所有SKU信息
            DataTable skuDataTable = uploadListDataSet.Tables[1];
            //颜色编码信息
            DataTable colorDataTable = uploadListDataSet.Tables[2];
            Dictionary<string, string> oldPrices = new Dictionary<string, string>();
            Dictionary<string, string> salesPrices = new Dictionary<string, string>();
            // With this argument order, regular prices land in salesPrices and sale prices in
            // oldPrices. A market missing from the price rows makes the lookups in the colour loop
            // throw KeyNotFoundException.
            GetLazadaPrice(styleId, salesPrices, oldPrices);
            //构造新上款商品对象
            List<LazadaNewUploadItem> uploadList = new List<LazadaNewUploadItem>();
            // Builds one upload item per colour row. rowList receives every SKU row of the style,
            // not just this colour's, and is filtered by colorCode when the SKUs are built.
            // lazadaskus holds only this colour's SKUs and feeds the associate-SKU calculation.
            foreach (DataRow colorRow in colorDataTable.Rows)
            {
                LazadaNewUploadItem colorImageItem = new LazadaNewUploadItem();
                colorImageItem.rowList = new List<DataRow>();
                colorImageItem.lazadaskus = new List<Sku>();
                string colorCode = colorRow["colorCode"].ToString();

                //颜色副本的编号
                colorImageItem.color = colorCode;
                //of this color
                DataRow[] skus = skuDataTable.Select("colorcode='" + colorCode + "'");
                //szie row
                foreach (DataRow sizeRow in skuDataTable.Rows)
                {
                    colorImageItem.rowList.Add(sizeRow);
                }
                foreach (DataRow skuRow in skus)
                {
                    Sku lazadaSku = new Sku();
                    lazadaSku.SellerSku = skuRow["sku"].ToString().Trim();

                    colorImageItem.lazadaskus.Add(lazadaSku);
                }
                colorImageItem.colorName = colorRow["colorName"].ToString();
                colorImageItem.colorType = colorRow["colorType"].ToString();
                uploadList.Add(colorImageItem);
            }
            // Maps each seller SKU of every colour to its associate SKU, using the rules in
            // SetstyleWithAssociateSku. The map is complete before the first create call.
            Dictionary<string, string> styleWithAssociateSkuDict = SetstyleWithAssociateSku(uploadList);
            LazadaNewHtml totalHtml = new LazadaNewHtml();
            foreach (LazadaNewUploadItem item in uploadList)
            {
                // Seeds one empty HTML entry per colour. Gethtml replaces the list with generated
                // HTML keyed by the same colour codes.
                totalHtml.htmlList.Add(new KeyValuePair<string, string>(item.color, string.Empty));
            }
            string hightLight = string.Empty;
            // The description is tried in this order: the market-specific endpoint; the shared
            // endpoint when no highlight came back; then the GB market on both endpoints when the
            // style is unknown, signalled by the text null. The highlight becomes
            // short_description and is required.
            string desc = Gethtml(totalHtml, market, "EN", styleId, false, ref hightLight);
            if (hightLight.Length == 0)
            {
                desc = Gethtml(totalHtml, market, "EN", styleId, true, ref hightLight);
            }
            if (desc == "null")
            {
                desc = Gethtml(totalHtml, "GB", "EN", styleId, false, ref hightLight);
            }
            if (desc == "null")
            {
                desc = Gethtml(totalHtml, "GB", "EN", styleId, true, ref hightLight);
            }
            // This case returns directly without GetWriteLog, so no log row is written for it.
            if (hightLight.Length == 0)
            {
                response.ErrMsg = styleId + "上款失败，缺少关键关键字描述（short_description）";
                response.IsError = true;
                return response;
            }
            // MatchHtmlContent copies the first colour's HTML, with its images migrated, into
            // normalHtml. That single description is sent for every colour.
            MatchHtmlContent(market, totalHtml);
            if (totalHtml.normalHtml == null || totalHtml.normalHtml.Length == 0)
            {
                response.ErrMsg = styleId + "上款失败，缺少内页";
                response.IsError = true;
                return response;
            }
            //Not Failed Count
            string addSuccessColor = string.Empty;
            //Failed Count
            string addFailedColor = string.Empty;

            //merge item and html
            foreach (LazadaNewUploadItem item in uploadList)
            {
                List<string> successSellerSkuList = new List<string>();
                string name_ms = name;
                Product pt = new Product();
                pt.primary_category = cateId;
                pt.primary_category_name = primary_category_name;
                pt.primary_category_names = primary_category_names;
                pt.skus = new List<Sku>();
                // As in UpdatePriceByStyleID, salesPrices holds regular prices and oldPrices holds
                // sale prices, so price gets the regular price and SalePrice the sale price. The
                // Sku also carries both dictionaries, crossed the same way, so the template rows
                // put the regular price under price and the sale price under special_price.
                string salePrice = salesPrices[market.ToUpper()].ToString();
                string oldPrice = oldPrices[market.ToUpper()].ToString();
                //添加attributes
                foreach (DataRow sizeRow in item.rowList)
                {
                    string sku = sizeRow["sku"].ToString().Trim();
                    string colorName = sizeRow["colorName"].ToString().Trim();
                    string colorCode = sizeRow["colorCode"].ToString().Trim();
                    // rowList holds the rows of every colour, so rows of other colours are skipped
                    // here.
                    if (colorCode != item.color)
                    {
                        continue;
                    }
                    // The special price runs from now for one year.
                    Sku itemSku = new Sku()
                    {
                        SalePrices = oldPrices,
                        OldPrices = salesPrices,
                        price = salePrice,
                        SalePrice = oldPrice,
                        SaleStartDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                        SaleEndDate = DateTime.Now.AddYears(1).ToString("yyyy-MM-dd HH:mm")
                    };

                    string successSku = string.Empty;
                    // SetSku fills in package data, quantity, images, size and colour family. It
                    // returns false only when a size attribute exists and the size cannot be
                    // mapped. The whole style then stops with that message, including colours
                    // already created earlier in this loop.
                    bool isExist = SetSku(sizeRow, itemSku, name, styleId, sizeAtt, colorAtt, imageUtil, invyTable, ref successSku, true);
                    if (!isExist)
                    {
                        errMsgList.Add(successSku);
                        return GetWriteLog(response, styleId, successSku, false);
                    }
                    // A SKU without any uploaded image stops the whole upload.
                    if (itemSku.imageList == null || itemSku.imageList.Count == 0)
                    {
                        string noImageMsg = styleId + "该款缺少图片";
                        errMsgList.Add(successSku);
                        errMsgList.Add(noImageMsg);
                        return GetWriteLog(response, styleId, noImageMsg, false);
                    }

                    pt.skus.Add(itemSku);
                    successSellerSkuList.Add(sku);
                }
                // The colour type must match one of the colour attribute's options. A colour with
                // no match is counted as failed and skipped before any call is made.
                string sColor = GetColorNameByAttributes(item.colorType, colorAtt);
                if (sColor.Length == 0)
                {
                    addFailedColor += item.color + ",";
                    continue;
                }
                pt.attributes = new Attributes();

                // These fixed attributes are the same for every colour. The dictionary overload of
                // addProductProperty replaces uploadAttrs with them and then forces
                // listed_year_season.
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("name", name_ms);
                dict.Add("name_ms", name_ms);
                dict.Add("short_description", hightLight);
                dict.Add("std_search_keywords", "Selbevo");
                dict.Add("brand", "Selbevo");
                // The model is the first 8 characters of the style, so a style shorter than 8
                // characters throws here.
                string modelValue = styleId.Substring(0, 8);
                dict.Add("model", modelValue);
                dict.Add("warranty_type", "No Warranty");
                dict.Add("color_family", sColor);
                dict.Add("description", totalHtml.normalHtml);
                dict.Add("description_en", totalHtml.normalHtml);
                addProductProperty(dict, ref pt);
                // The property string of the upload type adds attributes or overrides earlier
                // ones, in the form key:value with entries separated by semicolons.
                string property = uploadType.Rows[0]["property"].ToString();
                addProductProperty(property, ref pt);
                //能关联原始款
                string result = string.Empty;
                Dictionary<string, DataTable> dtExcels = new Dictionary<string, DataTable>();
                CreateUploadTemplateDataTable(pt, styleWithAssociateSkuDict, ref dtExcels, ref errMsgList);
                string lazadaLogAssociateSku = LazadaSetting.site + "_NEW_" + market.ToUpper();
                LazadaProduct lazdaProduct = new LazadaProduct(market);
                string assoSku = string.Empty;
                // A stored associate SKU for the style is passed to CreateProduct. When none is
                // stored and the create succeeds, the first SKU of this colour is stored as the
                // style's associate SKU. The value is written back after a failed call as well.
                assoSku = UMLazadaProductBll.Instance.GetLazadaAssociateSku(lazadaLogAssociateSku, styleId);
                bool bule = lazdaProduct.CreateProduct(pt, assoSku, ref result);
                if (bule && string.IsNullOrEmpty(assoSku))
                {
                    assoSku = pt.skus[0].SellerSku;
                }
                UMLazadaProductBll.Instance.InsertLazadaAssociateSku(lazadaLogAssociateSku, styleId, assoSku);
                if (!bule)
                {
                    result = LazadaSetting.site + "上新款 " + styleId + "失败,原因:" + result;
                    addFailedColor += item.color + ",";
                    GetWriteLog(response, styleId, result, false);
                    continue;
                }
                else
                {
                    foreach (string sellerSku in successSellerSkuList)
                    {
                        UMProductBLL.Instance.Lazada_UpdateSkun(market, sellerSku, string.Empty, string.Empty, string.Empty);
                    }
                    addSuccessColor += item.color + ",";
                }
            }
            // The summary counts colours with GetCountByStr. IsError ends false even when every
            // colour failed, and the summary is logged with flag Y.
            response.ErrMsg = styleId + "上传完成,需要上传颜色的总数:" + uploadList.Count;
            if (addSuccessColor.Length > 0)
            {
                string countStr = response.ErrMsg + " 成功的颜色数:" + GetCountByStr(addSuccessColor);
                errMsgList.Add(countStr);
                response.ErrMsg = countStr;
            }
            if (addFailedColor.Length > 0)
            {
                string counStr = response.ErrMsg + " 失败的颜色数:" + GetCountByStr(addFailedColor) + " 失败颜色:" + addFailedColor;
                errMsgList.Add(counStr);
                response.ErrMsg = counStr;
            }
            response.IsError = false;
            UMProductBLL.Instance.LazadaLog(styleId, "Y", response.ErrMsg);
            return response;
        }
        /// <summary>
        /// Counts the entries in a comma-terminated list: the trailing character is dropped and the
        /// rest is split on commas, so A,B, gives 2. Text with no comma, including an empty string,
        /// gives 0.
        /// </summary>
        public int GetCountByStr(string content)
        {
            if (content.Length == 0)
            {
                return 0;
            }
            if (!content.Contains(","))
            {
                return 0;
            }
            content = content.Substring(0, content.Length - 1);
            string[] guids = content.Split(new[] { ',' });
            return guids.Length;
        }
        /// <summary>
        /// Merges key:value pairs, separated by semicolons, into uploadAttrs; a later pair replaces
        /// an earlier one with the same key. Empty segments, such as the one after a trailing
        /// semicolon, are skipped. The value is the part between the first and second colon, and a
        /// segment with no colon throws IndexOutOfRangeException. uploadAttrs must already exist,
        /// which the dictionary overload ensures. listed_year_season is then forced to 2018,
        /// overriding any value from the string.
        /// </summary>
        private void addProductProperty(string property, ref Product product)
        {
            string[] propertyKeyValues = property.Split(new[] { ';' });
            foreach (string propertyKeyVal in propertyKeyValues)
            {
                if (propertyKeyVal.Length == 0)
                {
                    continue;
                }
                string[] keyVal = propertyKeyVal.Split(new[] { ':' });
                string key = keyVal[0];
                string val = keyVal[1];
                if (product.uploadAttrs.ContainsKey(key))
                {
                    product.uploadAttrs[key] = val;
                }
                else
                {
                    product.uploadAttrs.Add(key, val);
                }
            }
            //最优先级
            if (product.uploadAttrs.ContainsKey("listed_year_season"))
            {
                product.uploadAttrs["listed_year_season"] = "2018";
            }
            else
            {
                product.uploadAttrs.Add("listed_year_season", "2018");
            }


        }
        /// <summary>
        /// Replaces uploadAttrs with a fresh dictionary built from the given pairs. It must
        /// therefore run before the string overload, which adds to the existing dictionary.
        /// listed_year_season is forced to 2018 here as well.
        /// </summary>
        private void addProductProperty(Dictionary<string, string> attributes, ref Product product)
        {
            product.uploadAttrs = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> keyVal in attributes)
            {
                if (product.uploadAttrs.ContainsKey(keyVal.Key))
                {
                    product.uploadAttrs[keyVal.Key] = keyVal.Value;
                }
                else
                {
                    product.uploadAttrs.Add(keyVal.Key, keyVal.Value);
                }
            }
            if (product.uploadAttrs.ContainsKey("listed_year_season"))
            {
                product.uploadAttrs["listed_year_season"] = "2018";
            }
            else
            {
                product.uploadAttrs.Add("listed_year_season", "2018");
            }


        }
        /// <summary>
        /// Returns the HTML entries of one colour, with their images re-uploaded and the fixed
        /// 880px and 750px widths turned into 100%.
        /// </summary>
        private List<KeyValuePair<string, string>> MatchHtmlContentByColor(LazadaNewHtml htmlModel, string targetColor)
        {
            List<KeyValuePair<string, string>> returnValue = new List<KeyValuePair<string, string>>();
            foreach (KeyValuePair<string, string> item in htmlModel.htmlList)
            {
                if (item.Key != targetColor)
                {
                    continue;
                }
                string htmlContent = item.Value;
                // Uses the marketId field for the upload client, so the calling flow must have set
                // it.
                ChangHtmlLink(marketId, ref htmlContent);
                if (htmlContent.Contains("880px"))
                {
                    htmlContent = htmlContent.Replace("880px", "100%");
                }
                if (htmlContent.Contains("750px"))
                {
                    htmlContent = htmlContent.Replace("750px", "100%");
                }
                returnValue.Add(new KeyValuePair<string, string>(item.Key, htmlContent));
            }
            return returnValue;
        }
        /// <summary>
        /// 将html中的图片上传到平台并替换链接
        /// </summary>
        public void ChangHtmlLink(string market, ref string htmlContent)
        {
            // Finds the links to the product image host in the HTML and turns each one into the
            // matching path on the photo file share, with slashes flipped and the host replaced.
            // Each file is uploaded through the market's client, and every occurrence of the link
            // is replaced with the returned URL.
            LazadaProduct lazadaProduct = new LazadaProduct(market);
            string reg = @"http://images.brand-shop.example\S*[^'""\s>](?:\.jpg|gif)";
            Regex r = new Regex(reg, RegexOptions.IgnoreCase);
            MatchCollection mc = r.Matches(htmlContent);
            if (mc.Count > 0)
            {
                for (int i = 0; i < mc.Count; i++)
                {
                    Match ma = mc[i];
                    string link = ma.ToString();
                    string oriImage = link;
                    string errMsg = string.Empty;
                    oriImage = oriImage.Replace("/", @"\");
                    oriImage = oriImage.Replace(@"http:\\images.brand-shop.example", @"\\photoserver.example");
                    // An empty result, or one containing error, means the upload failed, and the
                    // old link stays in the HTML.
                    string imageUrl = lazadaProduct.UploadImage(oriImage, ref errMsg);
                    if (imageUrl.Length == 0)
                    {
                        continue;
                    }
                    // The error test ignores case.
                    if (imageUrl.ToLower().Contains("error"))
                    {
                        continue;
                    }
                    LazadaNewItemImage itemImage = new LazadaNewItemImage();
                    if (itemImage != null)
                    {
                        string imageReplace = imageUrl;
                        htmlContent = htmlContent.Replace(link, imageReplace);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces links in the same way as ChangHtmlLink, but each matched URL is passed as it
        /// stands to MigrateImage instead of being read from the file share. A null result is
        /// skipped just like an empty one.
        /// </summary>
        public void ChangHtmlLinkWithUrl(string market, ref string htmlContent)
        {
            LazadaProduct lazadaProduct = new LazadaProduct(market);
            string reg = @"http://images.brand-shop.example\S*[^'""\s>](?:\.jpg|gif)";
            Regex r = new Regex(reg, RegexOptions.IgnoreCase);
            MatchCollection mc = r.Matches(htmlContent);
            if (mc.Count > 0)
            {
                for (int i = 0; i < mc.Count; i++)
                {
                    Match ma = mc[i];
                    string link = ma.ToString();
                    string oriImage = link;
                    string errMsg = string.Empty;
                    string imageUrl = lazadaProduct.MigrateImage(oriImage, ref errMsg);
                    if ((imageUrl == null) || imageUrl.Length == 0)
                    {
                        continue;
                    }
                    if (imageUrl.ToLower().Contains("error"))
                    {
                        continue;
                    }
                    LazadaNewItemImage itemImage = new LazadaNewItemImage();
                    if (itemImage != null)
                    {
                        string imageReplace = imageUrl;
                        htmlContent = htmlContent.Replace(link, imageReplace);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the first option, in the attribute's order, that equals the colour type ignoring
        /// case, contains it, is contained in it, or shares gray or grey with it. The tests run per
        /// option, so an earlier weaker match wins over a later exact one. For Dark Grey with
        /// options Black and Grey the result is Grey; for Blue with options Light Blue and Blue it
        /// is Light Blue. An empty colour type matches the first option, because every name
        /// contains the empty string.
        /// </summary>
        private string GetColorNameByAttributes(string curColorName, LazadaCategoryAttributes colorAttribute)
        {
            foreach (CategoryOptions options in colorAttribute.options)
            {
                if (options.name.ToLower() == curColorName.ToLower())
                {
                    return options.name;
                }
                if (options.name.ToLower().Contains(curColorName.ToLower()))
                {
                    return options.name;
                }
                if (curColorName.ToLower().Contains(options.name.ToLower()))
                {
                    return options.name;
                }
                if (curColorName.ToLower().Contains("gray") || curColorName.ToLower().Contains("grey"))
                {
                    if (options.name.ToLower().Contains("gray") || options.name.ToLower().Contains("grey"))
                    {
                        return options.name;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside the quoted arguments of the procedure
        /// calls below; for example, O'Neil becomes O''Neil. A null value becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs UMProduct_Lazada_GetCateID for the style and the configured site and returns the
        /// trimmed cate column of the first row. A result with no rows throws
        /// IndexOutOfRangeException.
        /// </summary>
        private string GetCateInfo(string styleID)
        {
            string sql = "UMProduct_Lazada_GetCateID '" + SqlText(styleID) + "','" + SqlText(LazadaSetting.site) + "'";
            DataTable cateDataTable = DBClient.GetDBData(sql).Tables[0];
            DataRow cateRow = cateDataTable.Rows[0];
            return cateRow["cate"].ToString().Trim();
        }

        /// <summary>
        /// Maps a base-site category to the given market through the LAZADACategoryChange
        /// procedure. An empty result set is caught and gives an empty string, which callers treat
        /// as no category.
        /// </summary>
        private string LAZADACategoryChange(string cateID, string market)
        {
            string sql = "LAZADACategoryChange '" + SqlText(cateID) + "','" + SqlText(market) + "'";
            DataTable cateDataTable = DBClient.GetDBData(sql).Tables[0];
            try
            {
                DataRow cateRow = cateDataTable.Rows[0];
                return cateRow["uccgid"].ToString().Trim();
            }
            catch (Exception ex)
            {
                return "";
            }

        }

        /// <summary>
        /// Builds the product name from the brand, type, midName and style columns, each trimmed
        /// and joined by spaces. A style of 11 or more characters is cut to its first 8, so
        /// ABCDEFGH123 appears as ABCDEFGH. model receives the type. A null table gives an empty
        /// name, while an empty table throws.
        /// </summary>
        private string GetName(string styleID, ref string model)
        {
            DataTable gps = UMProductBLL.Instance.Lazada_GetNameByStyle(styleID);
            if (gps == null)
            {
                return string.Empty;
            }
            DataRow gp = gps.Rows[0];
            string brand = gp["brand"].ToString().Trim();
            string type = gp["type"].ToString().Trim();
            string midName = gp["midName"].ToString().Trim();
            string style = gp["style"].ToString().Trim();
            if (style.Length >= 11)
            {
                style = style.Substring(0, 8);
            }
            string name = brand + " " + type + " " + midName + " " + style;
            model = type;
            return name;
        }
        //判断是否为特殊类目
        private bool CheckIsSpecailCate(string cateID)
        {
            // Only the exact text Y in the result column marks a special category. The first row
            // must exist.
            string sql = "UMProduct_Lazada_IsSpecialCate '" + SqlText(cateID) + "'";
            DataTable cateDataTable = DBClient.GetDBData(sql).Tables[0];
            string isSpecial = cateDataTable.Rows[0]["result"].ToString();

            return isSpecial == "Y" ? true : false;
        }

        /// <summary>
        /// Returns the cateID column of the first row from UMProduct_lazada_GetFatherCate, so the
        /// query must return a row.
        /// </summary>
        private string GetParentCate(string cateid, string site)
        {
            string sql = "UMProduct_lazada_GetFatherCate '" + SqlText(cateid) + "','" + SqlText(site) + "'";
            DataTable cateDataTable = DBClient.GetDBData(sql).Tables[0];
            return cateDataTable.Rows[0]["cateID"].ToString();
        }

        /// <summary>
        /// Fetches the category attributes for the market and keeps those whose name contains size
        /// or color_family, skipping null or nameless entries. It returns an empty list rather than
        /// null when the API gives nothing, so callers see that case as fewer than two attributes.
        /// </summary>
        private List<LazadaCategoryAttributes> GetSizeColorByAPI(string cateID, string market)
        {
            LazadaProduct lazadaProduct = new LazadaProduct(market);
            string aa = string.Empty;
            var products = lazadaProduct.GetCategoryAttributes(cateID, ref aa);
            List<LazadaCategoryAttributes> returnAttributes = new List<LazadaCategoryAttributes>();
            if (products != null)
            {
                foreach (LazadaCategoryAttributes attr in products)
                {
                    if (attr == null || string.IsNullOrEmpty(attr.name))
                    {
                        continue;
                    }

                    if (attr.name.Contains("size") || attr.name.Contains("color_family"))
                    {
                        returnAttributes.Add(attr);
                    }
                }
            }
            return returnAttributes;

        }

        /// <summary>
        /// Fills one Sku from an upload row: seller SKU, package dimensions and weight, quantity,
        /// tax class, package text, images when uploadImage is set, size and colour family.
        /// Quantity starts from the row's invy column and is replaced by the first onhand value
        /// from invyTable when that table has the SKU. It returns false with message set only when
        /// a size attribute exists and the size cannot be mapped.
        /// </summary>
        private bool SetSku(DataRow row, Sku skuModel, string productName, string styleID, LazadaCategoryAttributes sizeAtt, LazadaCategoryAttributes colorAtt, LazadaNewImageUtil imageUtil, DataTable invyTable, ref string message, bool uploadImage = true)
        {
            string sku = row["sku"].ToString().Trim();
            string colorName = row["colorName"].ToString().Trim();
            string colorType = row["colorType"].ToString().Trim();
            string length = row["length"].ToString().Trim();
            string height = row["height"].ToString().Trim();
            string width = row["width"].ToString().Trim();
            string onhand = row["invy"].ToString().Trim();
            string weight = row["weight"].ToString().Trim();
            string sizeName = row["sizeName"].ToString().Trim();
            string colorCode = row["colorCode"].ToString();


            skuModel.SellerSku = sku;
            skuModel.package_width = width;
            skuModel.package_length = length;
            skuModel.package_weight = weight;
            skuModel.package_width = width;
            skuModel.package_height = height;
            skuModel.quantity = onhand;

            skuModel.tax_class = "default";
            // The package text is derived from the product name; see GetPackageContent.
            skuModel.package_content = GetPackageContent(productName, colorName, sizeName);

            // When several inventory rows match, the first one wins.
            DataRow[] dr = invyTable.Select("sku = '" + sku + "'");
            if (dr.Length != 0)
            {
                foreach (DataRow invyRow in dr)
                {
                    string qu = invyRow["onhand"].ToString();
                    skuModel.quantity = qu;
                    break;
                }
            }
            // Duplicate URLs are removed while the order is kept, so the first image stays the
            // main image in the template.
            if (uploadImage)
            {
                skuModel.imageList = new List<string>();
                // The three-argument GetImage starts a fresh cache on each call, so each SKU runs
                // the photo editing and upload for its colour again.
                skuModel.imageList = GetImage(styleID, colorCode, imageUtil);
                List<string> distImageList = new List<string>();
                foreach (string distImage in skuModel.imageList)
                {
                    if (!distImageList.Contains(distImage))
                    {
                        distImageList.Add(distImage);
                    }
                }
                skuModel.imageList = distImageList;
            }


            // Without a size attribute the size stays unset, and no error is raised.
            if (sizeAtt != null)
            {
                string size = GetSize(sizeName, sizeAtt);
                if (size.Length == 0)
                {
                    message = LazadaSetting.site + "上新款 " + sku + "获取尺码失败!尺码:" + sizeName + "找不到对应";
                    return false;
                }
                skuModel.size = size;

            }
            if (colorAtt != null)
            {
                string color_family = GetColor(colorType, colorAtt);
                if (color_family.Length == 0)
                {
                    color_family = colorName;
                }
                // The colour family is the colour code followed by the chosen option or the row's
                // colour name; for example, code 01 with option Red gives 01Red.
                color_family = colorCode + color_family;
                skuModel.color_family = color_family;
            }

            return true;
        }
        /// <summary>
        /// Maps a size name to a size option. FREE, in any case, takes the first option containing
        /// one size. A numeric size takes an option containing waist whose text without Waist:
        /// equals it, so 30 matches Waist:30. Otherwise, options containing int are compared after
        /// upper-casing and removing INT:, and all other options after upper-casing. The size name
        /// itself is not upper-cased, so a size name in lower-case letters never matches. An empty
        /// result means no match.
        /// </summary>
        private string GetSize(string sizeName, LazadaCategoryAttributes sizeAtt)
        {
            int number = 0;
            bool isNum = isNumberic(sizeName, out number);
            if (sizeName.ToUpper() == "FREE")
            {
                foreach (CategoryOptions op in sizeAtt.options)
                {
                    if (op.name.ToLower().Contains("one size"))
                    {
                        return op.name;
                    }
                }
            }
            if (isNum)
            {
                foreach (CategoryOptions op in sizeAtt.options)
                {
                    if (op.name.ToLower().Contains("waist"))
                    {
                        string optionName = op.name.Replace("Waist:", "");
                        if (optionName == sizeName)
                        {
                            return op.name;
                        }
                    }
                }
            }


            foreach (CategoryOptions op in sizeAtt.options)
            {
                //新加属性 近视目 如果是Size:后面加上int 那么size中的int代表的就是 近视目的度数
                if (op.name.ToLower().Contains("int"))
                {
                    string optionName = op.name.ToUpper().Replace("INT:", "");
                    if (sizeName == optionName)
                    {
                        return op.name;
                    }
                }
                else
                {

                    string optionName = op.name.ToUpper();
                    if (sizeName == optionName)
                    {
                        return op.name;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 是否是数字  
        /// 判断一个字符串是否为合法数字(指示是否允许出现小数点)
        /// </summary>
        /// <param name="message">待判断的字符串</param>
        /// <param name="result">输出int型参数</param>
        /// <returns>是整数返回true,不是整数返回false</returns>
        public bool isNumberic(string message, out int result)
        {
            // Accepts digits only, with no sign or decimal point, so 30 passes while 30.5 and -1
            // fail and result stays -1. A digit run too large for int makes int.Parse throw
            // OverflowException.
            Regex rex = new Regex(@"^\d+$");
            result = -1;
            if (rex.IsMatch(message))
            {
                result = int.Parse(message);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// An exact case-insensitive match comes first, then the first option containing not
        /// specified, and otherwise an empty string, in which case SetSku uses the row's colour
        /// name.
        /// </summary>
        private string GetColor(string colorFamily, LazadaCategoryAttributes colorAtt)
        {
            foreach (CategoryOptions op in colorAtt.options)
            {
                if (colorFamily.ToLower() == op.name.ToLower())
                {
                    return op.name;
                }
            }
            foreach (CategoryOptions op in colorAtt.options)
            {
                if (op.name.ToLower().Contains("not specified"))
                {
                    return op.name;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Turns the image records of a colour into their URLs, skipping null records. The cache
        /// argument is replaced by a new empty one before UploadImage runs, so that call always
        /// edits and uploads the colour's photos.
        /// </summary>
        private List<string> GetImage(string styleID, string colorCode, LazadaNewImageUtil imageUtil)
        {
            //1.downloadphoto
            //2.尺寸调整800*800
            //3.加logo
            //4.upload
            imageUtil = new LazadaNewImageUtil();
            List<LazadaNewItemImage> imageList = UploadImage(styleID, colorCode, imageUtil);
            if (imageList == null)
                return null;

            List<string> returnImageList = new List<string>();
            foreach (LazadaNewItemImage item in imageList)
            {
                if (item == null)
                    continue;
                returnImageList.Add(item.imageUrl);
            }
            return returnImageList;
        }

        /// <summary>
        /// Works like the three-argument overload, but keeps the caller's cache and calls the
        /// four-argument UploadImage with an explicit market, so all SKUs of one colour share one
        /// set of uploads.
        /// </summary>
        private List<string> GetImage(string market, string styleID, string colorCode, LazadaNewImageUtil imageUtil)
        {
            //1.downloadphoto
            //2.尺寸调整800*800
            //3.加logo
            //4.upload
            List<LazadaNewItemImage> imageList = UploadImage(market, styleID, colorCode, imageUtil);
            if (imageList == null)
                return null;

            List<string> returnImageList = new List<string>();
            foreach (LazadaNewItemImage item in imageList)
            {
                if (item == null)
                    continue;
                returnImageList.Add(item.imageUrl);
            }
            return returnImageList;
        }

        /// <summary>
        /// Returns the cached images of a colour when the cache already has them. Otherwise it
        /// tries photo sequences 1 to 5: each path from GetPhotoPathByLazada is resized to 800 by
        /// 800 with the logo into a lazada_ file, shrunk below 1 MiB, and uploaded through the
        /// marketId client. The resulting list, up to five images and possibly empty, is cached
        /// under the colour and returned.
        /// </summary>
        private List<LazadaNewItemImage> UploadImage(string styleID, string colorCode, LazadaNewImageUtil imageUtil)
        {
            LazadaProduct lazdaProduct = new LazadaProduct(marketId);
            foreach (KeyValuePair<string, List<LazadaNewItemImage>> image in imageUtil.imageList)
            {
                if (image.Key == colorCode)
                {
                    return image.Value;
                }
            }
            List<LazadaNewItemImage> items = new List<LazadaNewItemImage>();
            List<string> imageUrlList = new List<string>();
            for (int i = 0; i < 5; i++)
            {
                // Sequence numbers are 1-based: i from 0 to 4 gives 1 to 5.
                string imageUrl = Tools.GetPhotoPathByLazada(ref imageUrlList, LazadaSetting.site, styleID, colorCode, i + 1);
                imageUrl = Change2LazadaName(imageUrl, styleID, colorCode, i + 1);
                // The size step runs before the empty-path test. With an empty path it fails
                // inside its own retry loop, and the sequence is then skipped by the test below.
                fitImageSize(imageUrl);
                if (imageUrl.Length == 0 || imageUrl == "")
                {
                    continue;
                }
                string errMsg = string.Empty;
                string errUruk = lazdaProduct.UploadImage(imageUrl, ref errMsg);
                // An empty URL gets one more upload attempt; a second empty result skips the
                // image.
                if (errUruk.Length == 0)
                {
                    errUruk = lazdaProduct.UploadImage(imageUrl, ref errMsg);
                }
                if (errUruk.Length == 0)
                {
                    continue;
                }
                LazadaNewItemImage item = new LazadaNewItemImage();
                item.imageUrl = errUruk;
                items.Add(item);
            }

            KeyValuePair<string, List<LazadaNewItemImage>> colorItem = new KeyValuePair<string, List<LazadaNewItemImage>>(colorCode, items);
            // The new list is cached under the colour and found again by the same search. The
            // earlier search found no entry for this colour, so the entry found here is the one
            // just added.
            imageUtil.imageList.Add(colorItem);
            foreach (KeyValuePair<string, List<LazadaNewItemImage>> image in imageUtil.imageList)
            {
                if (image.Key == colorCode)
                {
                    return image.Value;
                }
            }
            return null;
        }
        /// <summary>
        /// Writes an 800 by 800 copy of the source photo with the logo applied, named lazada_ plus
        /// colour and sequence, in the style's folder on the photo share, and returns that path.
        /// The edit is tried up to six times, with index 0 to 5. An empty string is returned when
        /// all attempts fail, and UploadImage treats that as no image.
        /// </summary>
        private string Change2LazadaName(string oriImage, string styleID, string colorID, int seqn)
        {
            int index = 0;
            while (true)
            {
                try
                {
                    string targetImgae = @"\\photoserver.example\productphoto\{0}\lazada_{1}_{2}.jpg";
                    string logoPath = @"\\photoserver.example\workpage\LazadaLogo\logo.png";
                    string targetUrl = string.Format(targetImgae, styleID, colorID, seqn);
                    ImageEditorNew editImage = new ImageEditorNew();
                    editImage.Edit(oriImage, targetUrl, 800, 800, false, false, logoPath);
                    return targetUrl;
                }
                catch
                {
                    if (index == 5)
                    {
                        break;
                    }
                    index++;
                }
            }
            return "";
        }
        /// <summary>
        /// Re-encodes the file in place while it is larger than 1 MiB (1,048,576 bytes), lowering
        /// the quality by 5 each pass: 95, 90, 85 and so on. Any exception, including one from a
        /// missing or empty path, restarts the attempt with the quality already reached, up to six
        /// attempts, after which the file is left as it is.
        /// </summary>
        private void fitImageSize(string filepath, int qualitity = 95)
        {
            int index = 0;
            while (true)
            {
                try
                {
                    FileInfo fileInfo = new FileInfo(filepath);
                    while (fileInfo.Length > 1 * 1024 * 1024)
                    {
                        ImageMagic.Instance.ConvertImage(filepath, filepath, qualitity);
                        fileInfo = new FileInfo(filepath);
                        qualitity -= 5;
                    }
                }
                catch
                {
                    if (index == 5)
                    {
                        break;
                    }
                    index++;
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Works like the three-argument version, but uses a client per image for the given market,
        /// makes no upload retry, and stores the colour code on each image. An image is added
        /// whenever UploadImage returns non-null, so an empty URL can be added too.
        /// </summary>
        private List<LazadaNewItemImage> UploadImage(string market, string styleID, string colorCode, LazadaNewImageUtil imageUtil)
        {
            foreach (KeyValuePair<string, List<LazadaNewItemImage>> image in imageUtil.imageList)
            {
                if (image.Key == colorCode)
                {
                    return image.Value;
                }
            }
            List<LazadaNewItemImage> items = new List<LazadaNewItemImage>();
            List<string> imageUrlList = new List<string>();
            for (int i = 0; i < 5; i++)
            {
                string imageUrl = Tools.GetPhotoPathByLazada(ref imageUrlList, LazadaSetting.site, styleID, colorCode, i + 1);
                if (imageUrl.Length == 0 || imageUrl == "")
                {
                    continue;
                }
                string errMsg = string.Empty;
                string oriSite = imageUrl;
                oriSite = oriSite.Replace("\\", "/");
                oriSite = oriSite.Replace("//photoserver.example", "http://images.brand-shop.example");
                string stringUrl = imageUrl.Replace(@"\", "/");
                // stringUrl is replaced by the edited lazada_ copy, so the resized file is what
                // gets uploaded.
                stringUrl = Change2LazadaName(imageUrl, styleID, colorCode, i + 1);
                fitImageSize(stringUrl);
                LazadaProduct lazadaProduct = new LazadaProduct(market);
                string fileName = lazadaProduct.UploadImage(stringUrl, ref errMsg);
                if (fileName != null)
                {
                    LazadaNewItemImage item = new LazadaNewItemImage();
                    item.imageUrl = fileName;
                    item.colorCode = colorCode;
                    items.Add(item);
                }
            }

            KeyValuePair<string, List<LazadaNewItemImage>> colorItem = new KeyValuePair<string, List<LazadaNewItemImage>>(colorCode, items);
            imageUtil.imageList.Add(colorItem);
            foreach (KeyValuePair<string, List<LazadaNewItemImage>> image in imageUtil.imageList)
            {
                if (image.Key == colorCode)
                {
                    return image.Value;
                }
            }
            return null;
        }
        /// <summary>
        /// Builds the package text: the title in parentheses followed by x1, then a fixed tag label
        /// followed by x1.
        /// </summary>
        private string GetPackageContent(string title, string colorName, string size)
        {
            string name = title;
            string style = "Selbevo's Tag";
            //当(产品1)x01， color x01， tag x01
            string pkg = "( " + name + " )x1 " + style + "x1";
            return pkg;
        }
        /// <summary>
        /// Sends a mail through SystemFunction.SendMail and swallows any exception, so a mail
        /// failure never interrupts a sync loop. The caller gets no sign that sending failed.
        /// </summary>
        private void ErrSendMail(string from, string to, string CC, string errTitle, string errMsg)
        {
            try
            {
                SystemFunction.SendMail(from, to, CC, errTitle, errMsg);

            }
            catch
            {

            }
        }
        #endregion
        #region 上传日志
        /// <summary>
        /// Logs with an empty flag on success and F on failure, fills the Response, and writes a
        /// LazadaLog row flagged Y or N. The Response gets IsError, ErrMsg, MailTitle set to the
        /// message, and Parameter set to the style. The same object is returned, so callers can
        /// return it directly.
        /// </summary>
        private Response GetWriteLog(Response response, string style, string msg, bool isSuccess)
        {
            if (isSuccess)
            {
                Log(msg, "");
            }
            else
            {
                Log(msg, "F");
            }
            if (isSuccess)
            {
                response.IsError = false;
            }
            else
            {
                response.IsError = true;
            }
            response.ErrMsg = msg;
            response.MailTitle = msg;
            response.Parameter = style;
            string flag = isSuccess ? "Y" : "N";
            UMProductBLL.Instance.LazadaLog(style, flag, msg);
            return response;
        }

        /// <summary>
        /// Used for progress lines: it calls Log without a flag and writes a LazadaLog row with an
        /// empty flag.
        /// </summary>
        private void GetWriteLog(string style, string msg)
        {
            Log(msg);
            UMProductBLL.Instance.LazadaLog(style, "", msg);
        }

        /// <summary>
        /// Writes the same log and LazadaLog rows as the Response overload, without touching a
        /// Response.
        /// </summary>
        private void GetWriteLog(string style, string msg, bool isSuccess)
        {
            if (isSuccess)
            {
                Log(msg, "");
            }
            else
            {
                Log(msg, "F");
            }
            string flag = isSuccess ? "Y" : "N";
            UMProductBLL.Instance.LazadaLog(style, flag, msg);
        }
        #endregion
        /// <summary>
        /// Reads a text file with the system default encoding and joins the lines without
        /// separators, so line breaks are lost.
        /// </summary>
        public string Read(string path)
        {
            StreamReader sr = new StreamReader(path, Encoding.Default);
            StringBuilder sb = new StringBuilder();
            String line;
            while ((line = sr.ReadLine()) != null)
            {
                sb.Append(line.ToString());
            }
            return sb.ToString();
        }
        #region 关联SKU

        /// <summary>
        /// 计算款色对应的sku
        /// </summary>
        /// <param name="uploadList"></param>
        /// <returns></returns>
        public Dictionary<string, string> SetstyleWithAssociateSku(List<LazadaNewUploadItem> uploadList)
        {
            // Chooses an associate SKU for each colour item that has SKUs. A colour type met for
            // the first time takes the first anchor in sellerSkuList, or its own first SKU when
            // that list is empty. A colour type met again takes the first anchor it has not used
            // yet; when it has used them all, it takes its own first SKU, which also becomes a new
            // anchor. With items Red [A1], Blue [B1] and Red [C1], Red gets A1 and Blue gets A1,
            // and the second Red finds A1 used, so C1 becomes a new anchor.
            Dictionary<string, List<string>> colorAssociateSku = new Dictionary<string, List<string>>();
            Dictionary<string, string> resultAssociateSku = new Dictionary<string, string>();
            List<string> sellerSkuList = new List<string>();
            for (int i = 0; i < uploadList.Count; i++)
            {
                LazadaNewUploadItem lazadaUploadItem = uploadList[i];
                string colorType = lazadaUploadItem.colorType;
                List<Sku> skus = lazadaUploadItem.lazadaskus;
                string aassociatedSKu = string.Empty;
                if (skus.Count > 0)
                {
                    if (colorAssociateSku.ContainsKey(colorType))
                    {
                        List<string> existList = colorAssociateSku[colorType];
                        // existList is the same list object held in colorAssociateSku, so the
                        // additions made below through either name change that colour type's list
                        // of used anchors. Except also drops duplicates.
                        IEnumerable<string> exceptSku = sellerSkuList.Except(existList);
                        List<string> exceptSkuList = exceptSku.ToList<string>();
                        if (exceptSkuList.Count > 0)
                        {
                            aassociatedSKu = exceptSkuList[0];
                            colorAssociateSku[colorType].Add(aassociatedSKu);
                        }
                        else
                        {
                            aassociatedSKu = skus[0].SellerSku;
                            sellerSkuList.Add(aassociatedSKu);
                            colorAssociateSku[colorType].Add(aassociatedSKu);
                        }
                        string curSku = skus[0].SellerSku;
                        // The colour's own first SKU is also recorded as used for this colour
                        // type.
                        existList.Add(curSku);
                    }
                    else
                    {
                        List<string> curList = new List<string>();
                        if (sellerSkuList.Count > 0)
                        {
                            aassociatedSKu = sellerSkuList[0];
                            curList.Add(aassociatedSKu);
                        }
                        else
                        {
                            aassociatedSKu = skus[0].SellerSku;
                            curList.Add(aassociatedSKu);
                            sellerSkuList.Add(aassociatedSKu);
                        }
                        colorAssociateSku.Add(colorType, curList);
                    }
                    // Writes the chosen anchor into every SKU of the item and into the result map.
                    SetUploadListItemAssociateSku(lazadaUploadItem, resultAssociateSku, aassociatedSKu);
                }
            }
            return resultAssociateSku;
        }
        /// <summary>
        /// Stamps associateSku on each SKU of the item and records the mapping from SellerSku to
        /// associateSku. An existing key is removed and added again, so the last item to claim a
        /// SKU wins.
        /// </summary>
        public void SetUploadListItemAssociateSku(LazadaNewUploadItem uploadListitem, Dictionary<string, string> styleWithAssociateSkuDict, string associateSku)
        {
            int count = uploadListitem.lazadaskus.Count;
            for (int i = 0; i < count; i++)
            {
                uploadListitem.lazadaskus[i].associateSku = associateSku;
                if (styleWithAssociateSkuDict.ContainsKey(uploadListitem.lazadaskus[i].SellerSku))
                {
                    styleWithAssociateSkuDict.Remove(uploadListitem.lazadaskus[i].SellerSku);
                }
                styleWithAssociateSkuDict.Add(uploadListitem.lazadaskus[i].SellerSku, associateSku);
            }
        }
        #endregion
        #region HTML
        /// <summary>
        /// Per-colour working record of the upload flows. color is the colour code, rowList holds
        /// the upload rows (filtered by colour when read), lazadaskus holds the colour's SKUs used
        /// for associate SKUs, and exist is a flag that UpdateProductHtml checks for N.
        /// </summary>
        public class LazadaNewUploadItem
        {
            public string color { get; set; }
            public List<DataRow> rowList { get; set; }
            public string colorName { get; set; }
            public string exist { get; set; }
            public string colorType { get; set; }
            public List<Sku> lazadaskus { get; set; }
        }
        /// <summary>
        /// Holds the description HTML. htmlList keeps one entry per colour code, and normalHtml
        /// keeps the single description sent for all colours.
        /// </summary>
        public class LazadaNewHtml
        {
            /// <summary>
            /// htmlList starts empty, so callers can add colour entries at once.
            /// </summary>
            public LazadaNewHtml()
            {
                htmlList = new List<KeyValuePair<string, string>>();
            }
            public string normalHtml { get; set; }
            public List<KeyValuePair<string, string>> htmlList { get; set; }
        }
        /// <summary>
        /// One uploaded image: the platform URL, plus the colour code when the four-argument
        /// UploadImage produced it.
        /// </summary>
        public class LazadaNewItemImage
        {
            public string imageUrl { get; set; }
            public string colorCode { get; set; }
        }
        /// <summary>
        /// Image cache for one upload flow: a list of pairs of colour code and image list, which
        /// UploadImage searches in order.
        /// </summary>
        public class LazadaNewImageUtil
        {
            public LazadaNewImageUtil()
            {
                imageList = new List<KeyValuePair<string, List<LazadaNewItemImage>>>();
            }
            public List<KeyValuePair<string, List<LazadaNewItemImage>>> imageList { get; set; }
        }
        /// <summary>
        /// 根据需要生成html
        /// </summary>
        /// <param name="lazdaHtml"></param>
        public string Gethtml(LazadaNewHtml lazdaHtml, string market, string langID, string styleID, bool isHK, ref string hightlight)
        {
            // Fetches the style from a GetStyle REST endpoint, either the market's own path or,
            // with isHK set, the shared path, and fills lazdaHtml and hightlight from it. It
            // returns the text null when the service answers with a null result, leaving
            // hightlight and the HTML untouched, and Y otherwise. Network errors from GetResponse
            // and unexpected JSON throw to the caller.
            string width = "750";
            #region 测试final接口
            string url = string.Empty;
            if (!isHK)
            {
                url = "https://appsite.brand-shop.example/AppSite" + market + "/SVC/AppsFunc.svc/rest/GetStyle?";
            }
            else
            {
                url = "https://appsite.brand-shop.example/SVC/AppsFunc.svc/rest/GetStyle?";
            }
            // Query parameters are appended as given, without URL encoding.
            url = url + "styleID=" + styleID + "&";
            url = url + "langID=" + langID + "&";
            url = url + "customerToken=" + "00000000-0000-0000-0000-000000000000";
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            request.KeepAlive = true;// 是否保持连接
            // Expect100Continue is a process-wide ServicePointManager setting, so this line also
            // affects every later request made in the process.
            ServicePointManager.Expect100Continue = false;
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream myResponseStream = response.GetResponseStream();
            StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.GetEncoding("utf-8"));
            string data = myStreamReader.ReadToEnd();
            myStreamReader.Close();
            response.Close();
            #endregion
            #region 准正式接口
            // This is an exact text comparison; any other form of a null result goes on to JSON
            // parsing.
            if (data == "{\"GetStyleResult\":null}")
            {
                return "null";
            }
            JObject rootJsonObject = JObject.Parse(data);
            //取根对象元素Result
            JObject resultJsonObject = (JObject)rootJsonObject["GetStyleResult"];
            // The Description becomes the highlight. When it contains >, the text after the last >
            // is removed, every occurrence of it and not only the trailing one. Then the p, b and
            // br tags and the word overview are stripped. For <p>Soft knit</p>note, the tail note
            // is removed and the highlight is Soft knit.
            string highlightold = resultJsonObject["Description"].ToString();
            if (highlightold.Contains(">"))
            {
                string[] highlightList = highlightold.Split(new[] { '>' });
                string getEnd = highlightList[highlightList.Length - 1];
                if (getEnd.Length > 0)
                {
                    highlightold = highlightold.Replace(getEnd, "");
                }
                hightlight = highlightold.Replace("<p>", "").Replace("</p>", "").Replace("<b>", "").Replace("</b>", "").Replace("<br>", "")
                        .Replace("</br>", "").Replace("</ br>", "").Replace("overview", "");
            }
            else
            {
                hightlight = highlightold.Replace("<p>", "").Replace("</p>", "").Replace("<b>", "").Replace("</b>", "").Replace("<br>", "")
                        .Replace("</br>", "").Replace("</ br>", "").Replace("overview", "");
            }

            // The SealPhotos array must be present in the JSON. When it is empty, per-colour HTML
            // is built from the photo share. Otherwise, only the seal photos whose file exists on
            // the share are placed in one block shared by all colours.
            JArray sealPhotos = (JArray)resultJsonObject["SealPhotos"];
            List<string> imageUrlList = new List<string>();
            //logic 1 如果没有封面图逻辑，重新生成html
            if (sealPhotos.Count == 0)
            {
                SetLazadaHtmlByColorDetails(width, styleID, lazdaHtml, resultJsonObject);
            }
            else
            {
                //logic 2 如果有封面图，验证封面图url是否可用，如果不可用重新生成html
                foreach (var item in sealPhotos)
                {
                    string sealImageUrl = (string)item;
                    string sealImage = sealImageUrl.ToString();
                    if (GetUrlError(sealImage))
                    {
                        imageUrlList.Add(sealImage);
                    }
                }
                // The market is passed on so ChangHtmlLink can upload the images of the shared
                // block through that market's client.
                SetLazadaHtmlBySealPhotos(market, lazdaHtml, styleID, width, imageUrlList);
            }
            // The response is already closed after reading; closing again has no effect.
            response.Close();
            return "Y";

            #endregion
        }
        /// <summary>
        /// Maps a product image URL to its path on the photo share and returns true when that file
        /// exists; Gethtml keeps the URL only in that case.
        /// </summary>
        private bool GetUrlError(string curl)
        {
            string photoPath = curl.Replace("http://images.brand-shop.example/", "\\\\photoserver.example\\").Replace("/", "\\");
            if (File.Exists(photoPath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 一个款式共用一个封面图html
        /// </summary>
        /// <param name="lazadahtml"></param>
        public void SetLazadaHtmlBySealPhotos(string market, LazadaNewHtml lazadahtml, string styeID, string width, List<string> imageUrls)
        {
            // Builds one image block from the given URLs, each in a div of the given pixel width.
            // Then, for every colour, it wraps the block in that colour's head and foot HTML,
            // replaces the CJK font list with arial, turns 880px and 750px into 100%, and stores
            // the results in place of htmlList.
            StringBuilder sb = new StringBuilder();
            foreach (string imageUrl in imageUrls)
            {
                string bigImage = ChangedSmallImageByUrl(imageUrl);
                sb.Append("<div style=\"width: " + width + "px\">");
                sb.Append("<img src=\"" + imageUrl + "\" style=\"width:" + width + "px;\">");
                sb.Append("</div>");
            }
            string htmlContent = sb.ToString();
            // The links of the shared block are uploaded once, before the per-colour loop, so
            // every colour reuses the same uploaded URLs; the head and foot are uploaded per
            // colour.
            ChangHtmlLink(market, ref htmlContent);
            List<KeyValuePair<string, string>> resultList = new List<KeyValuePair<string, string>>();
            foreach (var item in lazadahtml.htmlList)
            {
                string colorCode = item.Key;
                string htmlHead = GetHtmlHead(styeID, width + "px");
                string htmlFooot = GetHtmlFoot(colorCode, styeID, width + "px");
                ChangHtmlLink(market, ref htmlHead);
                ChangHtmlLink(market, ref htmlFooot);
                string result = htmlHead + htmlContent + htmlFooot;
                result = result.Replace("微软雅黑, 宋体", "arial");
                if (result.Contains("880px"))
                {
                    result = result.Replace("880px", "100%");
                }
                if (result.Contains("750px"))
                {
                    result = result.Replace("750px", "100%");
                }
                resultList.Add(new KeyValuePair<string, string>(colorCode, result));
            }
            lazadahtml.htmlList = resultList;
        }
        /// <summary>
        /// Looks for a 0750 variant of a product photo on the share. The file name, without .jpg or
        /// .png, is split on underscores; the last two parts must be numbers, and the text before
        /// them forms a prefix searched as *prefix* in the style folder. For AB_C_12_3.jpg the
        /// prefix is AB_C_, and a file AB_C_0750_1.jpg in that folder is returned as a URL. Any
        /// parse failure, missing folder or missing match returns the input URL.
        /// </summary>
        public string ChangedSmallImageByUrl(string oriImageUrl)
        {
            try
            {
                string uncImage = @"\\photoserver.example\productphoto\";
                string relativePath = oriImageUrl;
                relativePath = relativePath.Replace("http://images.brand-shop.example/productphoto/", "");
                string[] relativeArr = relativePath.Split(new[] { '/' });
                string styleID = relativeArr[0];
                string source = relativeArr[1];
                source = source.Replace(".jpg", "");
                source = source.Replace(".png", "");
                string[] sourceArr = source.Split(new[] { '_' });
                string endSource = sourceArr[sourceArr.Length - 1];
                string cid = sourceArr[sourceArr.Length - 2];
                //styleID_seqn_colorID_scode_edtcate+imageCount_imageType.jpg
                string las = source.Replace(cid + "_" + endSource, "");
                int iendSource = Convert.ToInt32(endSource);
                int iseqn = Convert.ToInt32(cid);
                string strDir = uncImage + styleID;

                //本地查找这张图的Endsource
                string fileExpress = "*" + las + "*";
                if (Directory.Exists(strDir))
                {
                    string[] files = Directory.GetFiles(strDir, fileExpress);
                    if (files.Length == 0)
                    {
                        return oriImageUrl;
                    }
                    string findPhotoName = string.Empty;
                    foreach (string file in files)
                    {
                        string findPhotoFileName = file.Replace(@"\\photoserver.example\productphoto\" + styleID + @"\" + las, "");
                        bool isFind = findPhotoFileName.StartsWith("0750");
                        if (isFind)
                        {
                            string classification = file.Replace(@"\\photoserver.example\productphoto\" + styleID + @"\", "http://images.brand-shop.example/productphoto/" + styleID + "/");
                            return classification;
                        }
                    }
                }
                return oriImageUrl;
            }
            catch (Exception ex)
            {
                return oriImageUrl;
            }

        }
        /// <summary>
        /// 单色模板Lazada HTML
        /// </summary>
        /// <param name="width"></param>
        /// <param name="styleID"></param>
        /// <param name="lazadaHtml"></param>
        /// <param name="styleObj"></param>
        public void SetLazadaHtmlByColorDetails(string width, string styleID, LazadaNewHtml lazadaHtml, JObject styleObj)
        {
            // For each colour, collects photos from the style folder: every prospect file, aimed
            // at two, and up to five field photos, with extra field photos filling any prospect
            // shortfall. One prospect and eight field files give changeCount 1 and six field
            // photos, seven in total. No prospect files and four field files give those four. A
            // missing style folder makes Directory.GetFiles throw.
            List<KeyValuePair<string, string>> resultList = new List<KeyValuePair<string, string>>();
            //放2个前景图
            int prospectImageNumber = 2;
            //放5个场景图
            int fieldImageNumber = 5;
            foreach (KeyValuePair<string, string> item in lazadaHtml.htmlList)
            {
                List<string> imageList = new List<string>();
                string colorCode = item.Key;
                string styleDirectory = @"\\photoserver.example\productphoto\" + styleID;
                // Prospect files are named with the colour code, 2, one character, any text and
                // 0800_1000, followed by anything before .jpg. Field files have 1 in the second
                // position and end exactly in 0800_1000.jpg.
                string prospectFile = colorCode + "_2_?_*_0800_1000*.jpg";
                string fieldFile = colorCode + "_1_?_*_0800_1000.jpg";
                string[] prospectFiles = Directory.GetFiles(styleDirectory, prospectFile);
                foreach (string color in prospectFiles)
                {
                    imageList.Add(color);
                }
                int changeCount = 0;
                // changeCount is the number of the two prospect slots left empty; it stays 0 when
                // there are two or more prospect files.
                if (prospectImageNumber - imageList.Count >= 1)
                {
                    changeCount = prospectImageNumber - imageList.Count;
                }
                string[] fieldFiles = Directory.GetFiles(styleDirectory, fieldFile);
                if (fieldFiles.Length < fieldImageNumber)
                {
                    foreach (string color in fieldFiles)
                    {
                        imageList.Add(color);
                    }
                }
                else
                {
                    if (changeCount > 0)
                    {
                        // With enough field files, five plus the shortfall are taken; otherwise
                        // all of them are.
                        if (fieldFiles.Length >= fieldImageNumber + changeCount)
                        {
                            for (int i = 0; i < fieldImageNumber + changeCount; i++)
                            {
                                imageList.Add(fieldFiles[i]);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < fieldFiles.Length; i++)
                            {
                                imageList.Add(fieldFiles[i]);
                            }
                        }

                    }
                    else
                    {
                        for (int i = 0; i < fieldImageNumber; i++)
                        {
                            imageList.Add(fieldFiles[i]);
                        }
                    }
                }


                List<string> imageURLlist = new List<string>();
                foreach (string image in imageList)
                {
                    // A share path becomes a URL: the share prefix is replaced by the image host,
                    // and backslashes become slashes.
                    string path = image.Replace(@"\\photoserver.example", "http://images.brand-shop.example").Replace(@"\", "/");
                    imageURLlist.Add(path);
                }
                StringBuilder sb = new StringBuilder();
                foreach (string imageUrl in imageURLlist)
                {
                    sb.Append("<div style=\"width: " + width + "px\">");
                    sb.Append("<img src=\"" + imageUrl + "\" style=\"width:" + width + "px;\">");
                    // Each image div is followed by a line break tag, unlike the seal-photo block.
                    sb.Append("</div></br>");
                }
                string htmlHead = GetHtmlHead(styleID, width + "px");
                string htmlFooot = GetHtmlFoot(colorCode, styleID, width + "px");
                string htmlContent = htmlHead + sb.ToString() + htmlFooot;
                htmlContent = htmlContent.Replace("微软雅黑, 宋体", "arial");

                if (htmlContent.Contains("880px"))
                {
                    htmlContent = htmlContent.Replace("880px", "100%");
                }
                if (htmlContent.Contains("750px"))
                {
                    htmlContent = htmlContent.Replace("750px", "100%");
                }
                KeyValuePair<string, string> result = new KeyValuePair<string, string>(colorCode, htmlContent);
                resultList.Add(result);
            }
            lazadaHtml.htmlList = resultList;
        }
        /// <summary>
        /// Delegates to ProductHtmlDesc.GetOldSize with width text such as 750px.
        /// </summary>
        public string GetHtmlHead(string styleID, string width)
        {
            ProductHtmlDesc phd = new ProductHtmlDesc();
            string desc = phd.GetOldSize(styleID, width);
            return desc;
        }
        /// <summary>
        /// Delegates to ProductHtmlDesc.GetProductDetailImage for the colour and style.
        /// </summary>
        private string GetHtmlFoot(string color, string styleID, string width)
        {
            ProductHtmlDesc phd = new ProductHtmlDesc();
            string desc = phd.GetProductDetailImage(color, styleID, width); ;
            return desc;
        }
        #endregion
        #region 新版上传商品部分
        /// <summary>
        /// Appends one row per SKU to each table in dtExcels, keyed by market, and puts the table
        /// back under its key. The keys are copied first because dtExcels is changed inside the
        /// loop. Cells are written through WriteIntoUploadTemplateDataTableColoum, which records a
        /// missing column as an error instead of throwing.
        /// </summary>
        private void CreateUploadTemplateDataTable(Product product, Dictionary<string, string> styleWithAssociateSkuDict, ref Dictionary<string, DataTable> dtExcels, ref List<string> errMsgList)
        {
            Dictionary<string, DataTable> dtTempExcels = new Dictionary<string, DataTable>();
            foreach (string key in dtExcels.Keys)
            {
                dtTempExcels.Add(key, dtExcels[key]);
            }
            foreach (string key in dtTempExcels.Keys)
            {
                DataTable targetDataTable = dtTempExcels[key];
                if (product != null && product.skus != null && product.skus.Count > 0)
                {
                    for (int i = 0; i < product.skus.Count; i++)
                    {
                        Sku skuItem = product.skus[i];
                        DataRow newDataRow = targetDataTable.NewRow();
                        //关联SKU  关均按照 颜色+类型(鞋的鞋码，pant的腰长，上衣的大小） association_sku can different
                        try
                        {
                            // The dictionary indexer throws KeyNotFoundException for a SKU with no
                            // associate SKU. The catch only records it, and the row is still
                            // built.
                            string associateSku = styleWithAssociateSkuDict[skuItem.SellerSku];
                            WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "AssociatedSku", associateSku, ref newDataRow, ref errMsgList);

                        }
                        catch (Exception ex)
                        {
                            errMsgList.Add(key + "\t" + skuItem.SellerSku + "\t 无法获得AssociatedSku " + ex.Message);
                        }
                        //类目
                        try
                        {
                            // primary_category_names is indexed by the table key. A missing name
                            // records an error and skips this SKU's row entirely.
                            WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "PrimaryCategory", product.primary_category_names[key], ref newDataRow, ref errMsgList);
                        }
                        catch (Exception ex)
                        {
                            errMsgList.Add(key + "\t" + skuItem.SellerSku + "\t 无法获得PrimaryCategory " + ex.Message);
                            continue;
                        }

                        // The product-level attributes are written into every SKU row.
                        Dictionary<string, string> skuAtts = product.uploadAttrs;
                        if (skuAtts != null)
                        {
                            foreach (KeyValuePair<string, string> content in skuAtts)
                            {
                                WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, content.Key, content.Value, ref newDataRow, ref errMsgList);
                            }
                        }
                        WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "SellerSku", skuItem.SellerSku, ref newDataRow, ref errMsgList);

                        //价格信息
                        try
                        {
                            // price takes the regular price, and special_price takes the sale
                            // price rounded to a whole number, so 123.45 becomes 123. A key
                            // missing from either dictionary skips the row.
                            WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "price", skuItem.OldPrices[key], ref newDataRow, ref errMsgList);
                            string priceData = skuItem.SalePrices[key];
                            string price = decimal.Parse(priceData).ToString("0");
                            WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "special_price", price, ref newDataRow, ref errMsgList);
                        }
                        catch (Exception ex)
                        {
                            errMsgList.Add(key + "\t" + skuItem.SellerSku + "\t 无法获得价格信息 " + ex.Message);
                            continue;
                        }

                        WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "package_content", skuItem.package_content, ref newDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "package_height", skuItem.package_height, ref newDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "package_length", skuItem.package_length, ref newDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "package_weight", skuItem.package_weight, ref newDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "package_width", skuItem.package_width, ref newDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "quantity", skuItem.quantity, ref newDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "size", skuItem.size, ref newDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "special_from_date", skuItem.SaleStartDate, ref newDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "special_to_date", skuItem.SaleEndDate, ref newDataRow, ref errMsgList);
                        WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "tax_class", skuItem.tax_class, ref newDataRow, ref errMsgList);
                        List<string> images = skuItem.imageList;
                        if (images != null)
                        {
                            // At most eight images are written: the first goes to MainImage and
                            // the rest to Image2 through Image8.
                            for (int j = 1; j <= images.Count; j++)
                            {
                                if (j > 8)
                                {
                                    break;
                                }
                                else
                                {
                                    string imageName = images[j - 1];
                                    if (j == 1)
                                    {
                                        WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "MainImage", imageName, ref newDataRow, ref errMsgList);
                                    }
                                    else
                                    {
                                        newDataRow["Image" + j] = imageName;
                                        WriteIntoUploadTemplateDataTableColoum(key, skuItem.SellerSku, "Image" + j, imageName, ref newDataRow, ref errMsgList);
                                    }
                                }
                            }
                        }
                        // The row is added even when some of its cells failed to write.
                        targetDataTable.Rows.Add(newDataRow);
                    }
                }
                // Puts the filled table back under its key; it is the same table object that was
                // already there.
                if (dtExcels.ContainsKey(key))
                {
                    dtExcels.Remove(key);
                    dtExcels.Add(key, targetDataTable);
                }
                else
                {
                    dtExcels.Add(key, targetDataTable);
                }
            }
        }
        /// <summary>
        /// Writes one cell. A missing column, or a value the column cannot take, is added to
        /// errMsgList as market, SKU and message separated by tabs, and the row is left without
        /// that value.
        /// </summary>
        public void WriteIntoUploadTemplateDataTableColoum(string markert, string sellerSku, string columnName, string uploadDate, ref DataRow uploadDataRow, ref List<string> errMsgList)
        {
            try
            {
                uploadDataRow[columnName] = uploadDate;
            }
            catch (Exception ex)
            {
                errMsgList.Add(markert + "\t" + sellerSku + "\t" + ex.Message);
                return;
            }
        }
        /// <summary>
        /// 更新商品信息
        /// </summary>
        /// <param name="market"></param>
        /// <param name="styleId"></param>
        /// <returns></returns>
        public Response UpdateProduct(string market, string styleId)
        {
            // Adds to an existing style the colours and sizes that are not yet on the platform.
            // Preparation matches UploadNewProduct, but the style must already have an associate
            // SKU, SKUs listed by Lazada_GetExistSku are left out, colours with nothing new are
            // dropped, and no description or short_description is sent.
            marketId = market;
            List<string> errMsgList = new List<string>();
            Response response = new Response();
            LazadaNewImageUtil imageUtil = new LazadaNewImageUtil();
            imageUtil.imageList = new List<KeyValuePair<string, List<LazadaNewItemImage>>>();
            UnionMallSync.LazadaNew.Bean.Product product = new UnionMallSync.LazadaNew.Bean.Product();
            /******************根据款号查找商品信息********************/
            string cateId = string.Empty;
            string primary_category_name = string.Empty;
            cateId = GetCateInfo(styleId);
            if (market.ToUpper() != "MY")
            {
                cateId = LAZADACategoryChange(cateId, market);
            }
            if (cateId.Length == 0)
            {
                string errMsg = LazadaSetting.site + "更新商品 " + styleId + " 没有选择category!";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleId, errMsg, false);
            }
            Dictionary<string, string> primary_category_names = new Dictionary<string, string>();
            primary_category_name = UMLazadaProductBll.Instance.GetLazadaPrimaryCategoryName(market, styleId);


            string model = string.Empty;
            string name = GetName(styleId, ref model);
            if (name.Length == 0)
            {
                string errMsg = LazadaSetting.site + "更新商品" + styleId + "请填写EN名字";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleId, errMsg, false);
            }
            List<LazadaCategoryAttributes> attributes = GetSizeColorByAPI(cateId, market);
            bool isSpecailCate = CheckIsSpecailCate(cateId);
            if (!isSpecailCate)
            {
                if (attributes == null || attributes.Count < 2)
                {
                    string parentCate = GetParentCate(cateId, LazadaSetting.site);
                    attributes = GetSizeColorByAPI(parentCate, market);
                    if (attributes == null || attributes.Count < 2)
                    {
                        string errMsg = LazadaSetting.site + "更新颜色 " + styleId + "失败!请查看该cate:" + cateId + "是否已经有效";
                        errMsgList.Add(errMsg);
                        return GetWriteLog(response, styleId, errMsg, false);
                    }
                }
            }
            LazadaCategoryAttributes sizeAtt = null;
            LazadaCategoryAttributes colorAtt = null;
            foreach (LazadaCategoryAttributes att in attributes)
            {

                if (att.name.Contains("size"))
                {
                    sizeAtt = att;
                }
                else if (att.name.Contains("color"))
                {
                    colorAtt = att;
                }
            }
            if (colorAtt == null)
            {
                string errMsg = LazadaSetting.site + "更新商品 " + styleId + "失败,原因：获取不了颜色";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleId, errMsg, false);
            }
            string lazadaLogSite = LazadaSetting.site + "_NEW_" + market.ToUpper();
            //Get lazada Style Id
            string assoSku = string.Empty;
            assoSku = UMLazadaProductBll.Instance.GetLazadaAssociateSku(lazadaLogSite, styleId);
            // Without a stored associate SKU there is no existing product to join, so the update
            // stops here.
            if (assoSku.Length == 0)
            {
                string errMsg = LazadaSetting.site + "更新商品 " + styleId + "失败,原因:该款式没有关联sku";
                return GetWriteLog(response, styleId, errMsg, false);
            }

            // A null list is logged as a success, with the style treated as not uploaded yet.
            DataTable invyTable = UMProductBLL.Instance.Lazada_GetExistSku(market, styleId);
            if (invyTable == null)
            {
                string errMsg = LazadaSetting.site + "更新商品 " + styleId + "失败,原因:该款式还没上款";
                return GetWriteLog(response, styleId, errMsg, true);
            }
            List<string> existList = new List<string>();
            foreach (DataRow dr in invyTable.Rows)
            {
                // This is a direct string cast, so the first column must not be DBNull.
                string sku = (string)dr[0];
                existList.Add(sku);
            }
            DataTable invyStockTable = UMProductBLL.Instance.Lazada_GetInvy(styleId);
            if (invyStockTable == null)
            {
                string errMsg = LazadaSetting.site + "更新商品 " + styleId + "失败,原因：获取库存失败";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleId, errMsg, false);
            }
            DataSet uploadListDataSet = UMLazadaProductBll.Instance.GetUploadSkuListNew(styleId, lazadaLogSite, market);
            //里面存放尺寸信息 反射库
            DataTable uploadType = uploadListDataSet.Tables[0];
            //存放所有SKU信息
            DataTable skuDataTable = uploadListDataSet.Tables[1];
            //颜色编码信息
            DataTable colorDataTable = uploadListDataSet.Tables[2];
            Dictionary<string, string> oldPrices = new Dictionary<string, string>();
            Dictionary<string, string> salesPrices = new Dictionary<string, string>();
            // With this argument order, regular prices land in salesPrices and sale prices in
            // oldPrices, as in UploadNewProduct.
            GetLazadaPrice(styleId, salesPrices, oldPrices);
            //构造新上款商品对象
            List<LazadaNewUploadItem> uploadList = new List<LazadaNewUploadItem>();
            foreach (DataRow colorRow in colorDataTable.Rows)
            {
                LazadaNewUploadItem colorImageItem = new LazadaNewUploadItem();
                colorImageItem.rowList = new List<DataRow>();
                colorImageItem.lazadaskus = new List<Sku>();
                string colorCode = colorRow["colorCode"].ToString();

                //颜色副本的编号
                colorImageItem.color = colorCode;
                //of this color
                DataRow[] skus = skuDataTable.Select("colorcode='" + colorCode + "'");
                //szie row
                foreach (DataRow sizeRow in skuDataTable.Rows)
                {
                    colorImageItem.rowList.Add(sizeRow);
                }
                foreach (DataRow skuRow in skus)
                {
                    Sku lazadaSku = new Sku();
                    string skuCode = skuRow["sku"].ToString().Trim();
                    // SKUs already uploaded are left out here, and the row loop below keeps only
                    // rows whose SKU is in lazadaskus.
                    if (existList.Contains(skuCode))
                    {
                        continue;
                    }
                    lazadaSku.SellerSku = skuCode;
                    colorImageItem.lazadaskus.Add(lazadaSku);
                }
                colorImageItem.colorName = colorRow["colorName"].ToString();
                colorImageItem.colorType = colorRow["colorType"].ToString();
                // Only colours with at least one new SKU are processed, so associate SKUs and the
                // colour count in the summary cover those colours alone.
                if (colorImageItem.lazadaskus.Count > 0)
                {
                    uploadList.Add(colorImageItem);
                }
            }
            //替换有可能更换的SKU
            Dictionary<string, string> styleWithAssociateSkuDict = SetstyleWithAssociateSku(uploadList);
            //Not Failed Count
            string updateSuccessColor = string.Empty;
            //Failed Count
            string updateFailedColor = string.Empty;

            LazadaNewHtml normalHtmlModel = new LazadaNewHtml();
            //merge item and html
            foreach (LazadaNewUploadItem item in uploadList)
            {
                List<string> successSellerSkuList = new List<string>();
                string name_ms = name;
                Product pt = new Product();
                pt.primary_category = cateId;
                pt.primary_category_name = primary_category_name;
                pt.primary_category_names = primary_category_names;
                pt.skus = new List<Sku>();
                string salePrice = salesPrices[market.ToUpper()].ToString();
                string oldPrice = oldPrices[market.ToUpper()].ToString();

                //添加attributes
                foreach (DataRow sizeRow in item.rowList)
                {
                    string sku = sizeRow["sku"].ToString().Trim();
                    string colorName = sizeRow["colorName"].ToString().Trim();
                    string colorCode = sizeRow["colorCode"].ToString().Trim();
                    if (colorCode != item.color)
                    {
                        continue;
                    }
                    // rowList holds all rows of the style, and this check drops the sizes that
                    // already exist.
                    bool isExistNewStyleId = false;
                    foreach (Sku existSku in item.lazadaskus)
                    {
                        if (existSku.SellerSku == sku)
                        {
                            isExistNewStyleId = true;
                            break;
                        }
                    }
                    if (!isExistNewStyleId)
                    {
                        continue;
                    }
                    Sku itemSku = new Sku()
                    {
                        SalePrices = oldPrices,
                        OldPrices = salesPrices,
                        price = salePrice,
                        SalePrice = oldPrice,
                        SaleStartDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                        SaleEndDate = DateTime.Now.AddYears(1).ToString("yyyy-MM-dd HH:mm")
                    };

                    string successSku = string.Empty;
                    bool isExist = SetSku(sizeRow, itemSku, name, styleId, sizeAtt, colorAtt, imageUtil, invyStockTable, ref successSku, true);
                    if (!isExist)
                    {
                        errMsgList.Add(successSku);
                        // A size that cannot be mapped stops the whole update, including colours
                        // already sent earlier in the loop.
                        return GetWriteLog(response, styleId, successSku, false);
                    }
                    if (itemSku.imageList == null || itemSku.imageList.Count == 0)
                    {
                        string errMsg = styleId + "该款缺少图片";
                        errMsgList.Add(successSku);
                        errMsgList.Add(errMsg);
                        return GetWriteLog(response, styleId, errMsg, false);
                    }
                    pt.skus.Add(itemSku);
                    successSellerSkuList.Add(sku);
                }
                string sColor = GetColorNameByAttributes(item.colorType, colorAtt);
                if (sColor.Length == 0)
                {
                    updateFailedColor += item.color + ",";
                    continue;
                }
                pt.attributes = new Attributes();
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("name", name_ms);
                dict.Add("name_ms", name_ms);
                dict.Add("std_search_keywords", "Selbevo");
                dict.Add("brand", "Selbevo");
                string modelValue = styleId.Substring(0, 8);
                dict.Add("model", modelValue);
                dict.Add("warranty_type", "No Warranty");
                dict.Add("color_family", sColor);
                addProductProperty(dict, ref pt);
                string property = uploadType.Rows[0]["property"].ToString();
                addProductProperty(property, ref pt);
                //能关联原始款
                string result = string.Empty;
                Dictionary<string, DataTable> dtExcels = new Dictionary<string, DataTable>();
                CreateUploadTemplateDataTable(pt, styleWithAssociateSkuDict, ref dtExcels, ref errMsgList);
                LazadaProduct lazdaProduct = new LazadaProduct(market);
                bool bule = lazdaProduct.CreateProduct(pt, assoSku, ref result);
                if (bule && string.IsNullOrEmpty(assoSku))
                {
                    assoSku = pt.skus[0].SellerSku;
                }
                // The associate SKU is written back after every colour, whether the call failed or
                // not.
                UMLazadaProductBll.Instance.InsertLazadaAssociateSku(lazadaLogSite, styleId, assoSku);
                if (!bule)
                {
                    result = LazadaSetting.site + "更新商品 " + styleId + "失败,原因:" + result;
                    updateFailedColor += item.color + ",";
                    GetWriteLog(response, styleId, result, false);
                    continue;
                }
                else
                {
                    foreach (string sellerSku in successSellerSkuList)
                    {
                        //remove unUpload flag
                        UMProductBLL.Instance.Lazada_UpdateSkun(market, sellerSku, string.Empty, string.Empty, string.Empty);
                    }
                    updateSuccessColor += item.color + ",";
                }
            }
            // The summary counts colours in the same way as UploadNewProduct, and IsError ends
            // false.
            response.ErrMsg = styleId + "上传完成,需要上传颜色的总数:" + uploadList.Count;

            if (updateSuccessColor.Length > 0)
            {
                string countStr = response.ErrMsg + " 成功的颜色数:" + GetCountByStr(updateSuccessColor);
                errMsgList.Add(countStr);
                response.ErrMsg = countStr;
            }
            if (updateFailedColor.Length > 0)
            {
                string countStr = response.ErrMsg + " 失败的颜色数:" + GetCountByStr(updateFailedColor) + " 失败颜色:" + updateFailedColor;
                errMsgList.Add(countStr);
                response.ErrMsg = countStr;
            }
            response.IsError = false;
            UMProductBLL.Instance.LazadaLog(styleId, "Y", response.ErrMsg);
            return response;
        }
        #endregion
        #region 删除Lazada款色
        /// <summary>
        /// 删除styleID开头的所有商品
        /// </summary>
        /// <param name="market"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public Response DeleteProduct(string market, string style)
        {
            // Removes all uploaded SKUs of a style in one market. Table 0 of Lazada_GetProductInfo
            // lists colour codes and table 1 lists SKUs. A SKU is chosen when its first 13
            // characters equal the style plus the colour, so with an 11-character style the colour
            // code has 2 characters. Any exception, including one from a SKU shorter than 13
            // characters, is caught and logged as a failed delete.
            Response response = new Response();
            string lazadaLogSite = "LAZADA_" + market;
            try
            {
                DataSet ds = UMProductBLL.Instance.Lazada_GetProductInfo(style, lazadaLogSite);
                if (ds == null)
                {
                    return GetWriteLog(response, style, "删除失败:没上传过lazada", false);
                }
                LazadaProduct lazadaProduct = new LazadaProduct(market);
                List<string> skusToRemove = new List<string>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string color = dr["colorCode"].ToString();
                    foreach (DataRow row in ds.Tables[1].Rows)
                    {
                        string sku = row["sku"].ToString();
                        if (style + color == sku.Substring(0, 13))
                        {
                            skusToRemove.Add(sku);
                        }
                    }
                }
                // When no SKU matches, nothing is removed or deleted locally, and the Response
                // still reports success.
                if (skusToRemove.Count > 0)
                {
                    string aa = string.Empty;
                    // All matching SKUs go in one RemoveProduct call. Only after it succeeds are
                    // the local SKU rows and the stored associate SKU deleted.
                    bool bule = lazadaProduct.RemoveProduct(skusToRemove, ref aa);
                    if (!bule)
                    {
                        return GetWriteLog(response, style, "删除失败:" + aa, false);
                    }
                    string lazadaLogNew = "LAZADA_NEW_" + market;
                    GetWriteLog(response, style, "RemoveProduct 删除成功", false);
                    UMProductBLL.Instance.Lazada_DeleteProductSku(style, market);
                    UMProductBLL.Instance.UMProduct_Lazada_DeleteAssociateSku(lazadaLogNew, style);
                    Console.WriteLine("Lazada_DeleteProductSku   " + style + "   " + market);
                }
                response.IsError = false;
                return response;
            }
            catch (Exception ex)
            {
                return GetWriteLog(response, style, "删除失败:" + ex.ToString(), false);
            }
        }
        #endregion
        #region 更换商品图片
        /// <summary>
        /// 商品更换图片
        /// </summary>
        /// <param name="market"></param>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public Response UpdateImageByStyleID(string market, string styleID)
        {
            // Replaces the images of a style (11 characters) or of one colour of it (13
            // characters, style plus colour). A 15-character SKU is refused. A colour code is
            // checked against the given market, while a full style is checked against MY.
            // SetImages is called once per colour, and the first failure returns at once.
            Response response = new Response();

            if (styleID.Length == 15)
            {
                string content = LazadaSetting.site + "更新图片失败 " + styleID + "请输入11位或13位";
                return GetWriteLog(response, styleID, content, false);
            }
            string styleCode = string.Empty;
            if (styleID.Length == 13)
            {
                styleCode = styleID.Substring(0, 11);
                // For a colour code, the first 11 characters are the style, and the upload check
                // receives them as a style.
                bool isUpload = Tools.Instance.Lazada_IsUpload(market, string.Empty, styleCode);
                if (!isUpload)
                {
                    string content = LazadaSetting.site + "更新图片失败 " + styleID + "还没上款";
                    return GetWriteLog(response, styleID, content, true);
                }
            }
            else
            {
                styleCode = styleID;
                bool isUpload = Tools.Instance.Lazada_IsUpload("MY", string.Empty, styleID);
                if (!isUpload)
                {
                    string content = LazadaSetting.site + "更新图片失败 " + styleID + "还没上款";
                    return GetWriteLog(response, styleID, content, true);
                }
            }
            //款式+颜色
            DataSet ds = UMProductBLL.Instance.Lazada_Getsku(market, styleCode);
            if (ds == null)
            {
                string content = LazadaSetting.site + "更新图片 " + styleCode + "失败:还没上款";
                return GetWriteLog(response, styleID, content, true);
            }
            LazadaNewImageUtil imageUtil = new LazadaNewImageUtil();
            DataTable colors = ds.Tables[1];
            DataTable skuTable = ds.Tables[0];
            foreach (DataRow row in colors.Rows)
            {
                Product pt = new Product();
                pt.skus = new List<Sku>();
                string colorCode = row["color"].ToString();
                //上传款色更换一次图
                foreach (DataRow skuRow in skuTable.Rows)
                {
                    string sku = skuRow["sku"].ToString();
                    string color = skuRow["color"].ToString();

                    if (color != colorCode)
                    {
                        continue;
                    }
                    if (styleID.Length == 13)
                    {
                        // For a colour code, only SKUs whose colour gives exactly that code are
                        // kept; other colours get no images and no call.
                        if (styleID != styleCode + color)
                        {
                            continue;
                        }
                    }
                    Sku itemSku = new Sku();
                    itemSku.SellerSku = sku;
                    itemSku.imageList = new List<string>();
                    // The four-argument GetImage with the shared cache lets every size of a colour
                    // reuse one set of uploads.
                    itemSku.imageList = GetImage(market, styleCode, color, imageUtil);
                    if (itemSku.imageList == null)
                    {
                        string errMsg = LazadaSetting.site + "更新图片失败 " + colorCode + "图片不齐全";
                        return GetWriteLog(response, styleID, errMsg, false);
                    }
                    pt.skus.Add(itemSku);
                }
                if (pt.skus.Count > 0)
                {
                    string aa = string.Empty;
                    LazadaProduct lazdaProduct = new LazadaProduct(market);
                    bool bule = lazdaProduct.SetImages(pt, ref aa);
                    if (bule)
                    {
                    }
                    else
                    {
                        string content = LazadaSetting.site + "更新图片 " + styleID + "失败:" + aa;
                        return GetWriteLog(response, styleID, content, false);
                    }
                }
            }
            response.IsError = false;
            return response;
        }
        #endregion
        #region 更新内页
        public Response UpdateProductHtml(string market, string styleID)
        {
            // Rebuilds the description and short description for every existing colour of a style
            // and sends them. The HTML comes from Gethtml with the same fallbacks as
            // UploadNewProduct. The links in each colour's HTML are uploaded through
            // ChangHtmlLink, and MatchHtmlContent then picks the first colour's HTML as the shared
            // description. Colours flagged exist N are skipped, and the first colour that fails
            // ends the method with IsError true.
            Response response = new Response();
            marketId = market;
            string cateId = string.Empty;
            cateId = GetCateInfo(styleID);
            if (cateId.Length == 0)
            {
                string errMsg = LazadaSetting.site + "更新商品 " + styleID + "没有选择category!";
                return GetWriteLog(response, styleID, errMsg, false);
            }

            string lazadaLogSite = "LAZADA_" + market;
            DataSet uploadListDataSet = UMProductBLL.Instance.Lazada_GetSkuInfoByStyleID(lazadaLogSite, styleID);
            DataTable itemTable = uploadListDataSet.Tables[0];
            DataTable skuTable = uploadListDataSet.Tables[1];
            DataTable colorTable = uploadListDataSet.Tables[2];
            DataRow itemRow = uploadListDataSet.Tables[3].Rows[0];
            string error = itemRow["message"].ToString();
            if (error.Length > 0)
            {
                string errCode = string.Empty;
                // A non-empty message in table 3 aborts the update. The codes come from the last
                // table of the set and are joined with a comma after each.
                DataTable messageTable = uploadListDataSet.Tables[uploadListDataSet.Tables.Count - 1];
                if (messageTable != null && messageTable.Rows.Count > 0)
                {
                    foreach (DataRow row in messageTable.Rows)
                    {
                        errCode = errCode + row["errValue"].ToString() + ",";
                    }
                }
                string errMsg = LazadaSetting.site + "更新内页 " + styleID + "失败,原因:" + error + " code:" + errCode;
                return GetWriteLog(response, styleID, errMsg, false);
            }
            DataTable invyTable = UMProductBLL.Instance.Lazada_GetExistSku(market, styleID);
            if (invyTable == null)
            {
                string errMsg = LazadaSetting.site + "更新内页 " + styleID + "失败,原因:该款式还没上款";
                return GetWriteLog(response, styleID, errMsg, true);
            }
            List<LazadaNewUploadItem> uploadItemList = new List<LazadaNewUploadItem>();
            //构造新上款商品对象
            foreach (DataRow colorRow in colorTable.Rows)
            {
                LazadaNewUploadItem itemList = new LazadaNewUploadItem();
                itemList.rowList = new List<DataRow>();
                //颜色副本的编号
                string colorCode = colorRow["colorCode"].ToString();
                string exist = colorRow["exist"].ToString();
                itemList.exist = exist;
                itemList.color = colorCode;
                // Every SKU row is stored for each colour and filtered by colorCode later.
                foreach (DataRow sizeRow in skuTable.Rows)
                {
                    string color = colorRow["colorCode"].ToString();
                    itemList.rowList.Add(sizeRow);
                }
                itemList.colorName = colorRow["colorName"].ToString();
                uploadItemList.Add(itemList);
            }
            LazadaNewHtml totalHtml = new LazadaNewHtml();
            foreach (LazadaNewUploadItem item in uploadItemList)
            {
                totalHtml.htmlList.Add(new KeyValuePair<string, string>(item.color, string.Empty));
            }
            string hightLight = string.Empty;
            string content = Gethtml(totalHtml, market, "EN", styleID, false, ref hightLight);
            if (hightLight.Length == 0)
            {
                content = Gethtml(totalHtml, market, "EN", styleID, true, ref hightLight);
            }
            if (content == "null")
            {
                content = Gethtml(totalHtml, "GB", "EN", styleID, false, ref hightLight);
            }
            if (content == "null")
            {
                content = Gethtml(totalHtml, "GB", "EN", styleID, true, ref hightLight);
            }
            List<KeyValuePair<string, string>> dd = new List<KeyValuePair<string, string>>();
            foreach (KeyValuePair<string, string> item in totalHtml.htmlList)
            {
                string htmlContent = item.Value;
                ChangHtmlLink(market, ref htmlContent);
                // The widths are replaced without the Contains checks used elsewhere, which gives
                // the same result.
                htmlContent = htmlContent.Replace("880px", "100%");
                htmlContent = htmlContent.Replace("750px", "100%");
                dd.Add(new KeyValuePair<string, string>(item.Key, htmlContent));
            }
            totalHtml.htmlList = dd;
            // MatchHtmlContent then runs ChangHtmlLinkWithUrl on the first colour's HTML. That
            // only affects links the upload above left in place, and the result is stored as
            // normalHtml.
            MatchHtmlContent(market, totalHtml);
            //merge item and html
            foreach (LazadaNewUploadItem item in uploadItemList)
            {
                // exist comes from the colour table, and only colours not marked N get an update.
                if (item.exist == "N")
                {
                    continue;
                }
                List<string> successSellerSkuList = new List<string>();
                Product pt = new Product();
                pt.primary_category = cateId;
                pt.skus = new List<Sku>();
                //添加attributes
                foreach (DataRow sizeRow in item.rowList)
                {
                    string sku = sizeRow["sku"].ToString().Trim();
                    string colorName = sizeRow["colorName"].ToString().Trim();
                    string colorCode = sizeRow["colorCode"].ToString().Trim();
                    if (colorCode != item.color)
                    {
                        continue;
                    }
                    if (item.exist == "N")
                    {
                        continue;
                    }
                    Sku itemSku = new Sku();
                    itemSku.SellerSku = sku;
                    pt.skus.Add(itemSku);
                    successSellerSkuList.Add(sku);
                }
                pt.uploadAttrs = new Dictionary<string, string>();
                pt.uploadAttrs.Add("description", totalHtml.normalHtml);
                pt.uploadAttrs.Add("short_description", hightLight);
                LazadaProduct lazdaProduct = new LazadaProduct(market);
                string result = string.Empty;
                // One UpdateProductHtml call is made per colour, with its SKU list and the shared
                // description.
                bool bule = lazdaProduct.UpdateProductHtml(pt, ref result);
                if (!bule)
                {
                    result = LazadaSetting.site + "更新内页 " + styleID + "失败,原因:" + result;
                    GetWriteLog(response, styleID, result, false);
                    return response;
                }
            }
            response.IsError = false;
            return response;
        }
        #endregion
        #region 获取新上架款式与即将下架的款式
        /// <summary>
        /// 获取新上架的款式
        /// </summary>
        /// <param name="site"></param>
        /// <returns></returns>
        public List<string> GetNewStlyeList(string site)
        {
            // Returns the first column of each row as text, in table order. The table must not be
            // null, because it is iterated directly.
            DataTable maintainStyleListTable = UMProductBLL.Instance.Lazada_GetNewStyleListNew(site);
            List<string> styleIDList = new List<string>();
            foreach (DataRow dr in maintainStyleListTable.Rows)
            {
                string styleID = dr[0].ToString();
                styleIDList.Add(styleID);
            }
            return styleIDList;
        }
        /// <summary>
        /// 获得即将下架款式
        /// </summary>
        /// <param name="site"></param>
        /// <returns></returns>
        public List<string> GetMainTainList(string site)
        {
            // Applies the same conversion as GetNewStlyeList to the maintain-list query.
            DataTable maintainStyleListTable = UMProductBLL.Instance.Lazada_GetMaintainStyleListNew(site);
            List<string> styleIDList = new List<string>();
            foreach (DataRow dr in maintainStyleListTable.Rows)
            {
                string styleID = dr[0].ToString();
                styleIDList.Add(styleID);
            }
            return styleIDList;
        }
        #endregion
        #region 更新商品副本属性信息
        /// <summary>
        /// Resends the attributes, prices, package data and stock of every SKU of a style, without
        /// images or description. Preparation matches UploadNewProduct. SetSku runs with
        /// uploadImage false, and for each colour UpdateProperty is called with the stored
        /// associate SKU. A colour whose name has no match, or whose call fails, is counted as
        /// failed while the rest continue.
        /// </summary>
        public Response UpdateProductProperty(string market, string styleId)
        {
            marketId = market;
            List<string> errMsgList = new List<string>();
            Response response = new Response();
            LazadaNewImageUtil imageUtil = new LazadaNewImageUtil();
            imageUtil.imageList = new List<KeyValuePair<string, List<LazadaNewItemImage>>>();
            UnionMallSync.LazadaNew.Bean.Product product = new UnionMallSync.LazadaNew.Bean.Product();
            /******************根据款号查找商品信息********************/
            string cateId = string.Empty;
            string primary_category_name = string.Empty;
            cateId = GetCateInfo(styleId);
            if (market.ToUpper() != "MY")
            {
                cateId = LAZADACategoryChange(cateId, market);
            }
            if (cateId.Length == 0)
            {
                string errMsg = LazadaSetting.site + "更新属性 " + styleId + " 没有选择category!";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleId, errMsg, false);
            }
            Dictionary<string, string> primary_category_names = new Dictionary<string, string>();
            primary_category_name = UMLazadaProductBll.Instance.GetLazadaPrimaryCategoryName(market, styleId);
            string model = string.Empty;
            string name = GetName(styleId, ref model);
            if (name.Length == 0)
            {
                string errMsg = LazadaSetting.site + "更新属性" + styleId + "请填写EN名字";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleId, errMsg, false);
            }
            List<LazadaCategoryAttributes> attributes = GetSizeColorByAPI(cateId, market);
            bool isSpecailCate = CheckIsSpecailCate(cateId);
            if (!isSpecailCate)
            {
                if (attributes == null || attributes.Count < 2)
                {
                    string parentCate = GetParentCate(cateId, LazadaSetting.site);
                    attributes = GetSizeColorByAPI(parentCate, market);
                    if (attributes == null || attributes.Count < 2)
                    {
                        string errMsg = LazadaSetting.site + "更新属性 " + styleId + "失败!请查看该cate:" + cateId + "是否已经有效";
                        errMsgList.Add(errMsg);
                        return GetWriteLog(response, styleId, errMsg, false);
                    }
                }
            }

            LazadaCategoryAttributes sizeAtt = null;
            LazadaCategoryAttributes colorAtt = null;
            foreach (LazadaCategoryAttributes att in attributes)
            {
                if (att.name.Contains("size"))
                {
                    sizeAtt = att;
                }
                else if (att.name.Contains("color"))
                {
                    colorAtt = att;
                }
            }
            if (colorAtt == null)
            {
                string errMsg = LazadaSetting.site + "更新属性 " + styleId + "失败,原因：获取不了颜色";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleId, errMsg, false);
            }
            // The inventory is loaded for SetSku's quantity lookup.
            DataTable invyTable = UMProductBLL.Instance.Lazada_GetInvy(styleId);
            if (invyTable == null)
            {
                string errMsg = LazadaSetting.site + "更新属性 " + styleId + "失败,原因：获取库存失败";
                errMsgList.Add(errMsg);
                return GetWriteLog(response, styleId, errMsg, false);
            }
            string lazadaLogSite = LazadaSetting.site + "_NEW_" + market.ToUpper();
            DataSet uploadListDataSet = UMLazadaProductBll.Instance.GetUploadSkuListNew(styleId, lazadaLogSite, market);
            //里面存放尺寸信息 反射库
            DataTable uploadType = uploadListDataSet.Tables[0];
            //存放所有SKU信息
            DataTable skuDataTable = uploadListDataSet.Tables[1];
            //颜色编码信息
            DataTable colorDataTable = uploadListDataSet.Tables[2];
            Dictionary<string, string> oldPrices = new Dictionary<string, string>();
            Dictionary<string, string> salesPrices = new Dictionary<string, string>();
            GetLazadaPrice(styleId, salesPrices, oldPrices);
            //构造新上款商品对象
            List<LazadaNewUploadItem> uploadList = new List<LazadaNewUploadItem>();
            foreach (DataRow colorRow in colorDataTable.Rows)
            {
                LazadaNewUploadItem colorImageItem = new LazadaNewUploadItem();
                colorImageItem.rowList = new List<DataRow>();
                colorImageItem.lazadaskus = new List<Sku>();
                string colorCode = colorRow["colorCode"].ToString();

                //颜色副本的编号
                colorImageItem.color = colorCode;
                //of this color
                DataRow[] skus = skuDataTable.Select("colorcode='" + colorCode + "'");
                //szie row
                foreach (DataRow sizeRow in skuDataTable.Rows)
                {
                    colorImageItem.rowList.Add(sizeRow);
                }
                foreach (DataRow skuRow in skus)
                {
                    Sku lazadaSku = new Sku();
                    lazadaSku.SellerSku = skuRow["sku"].ToString().Trim();
                    colorImageItem.lazadaskus.Add(lazadaSku);
                }
                colorImageItem.colorName = colorRow["colorName"].ToString();
                colorImageItem.colorType = colorRow["colorType"].ToString();
                uploadList.Add(colorImageItem);
            }
            //替换有可能更换的SKU
            Dictionary<string, string> styleWithAssociateSkuDict = SetstyleWithAssociateSku(uploadList);
            //Not Failed Count
            string updateSuccessColor = string.Empty;
            //Failed Count
            string updateFailedColor = string.Empty;

            LazadaNewHtml normalHtmlModel = new LazadaNewHtml();
            //merge item and html
            foreach (LazadaNewUploadItem item in uploadList)
            {
                List<string> successSellerSkuList = new List<string>();
                string name_ms = name;
                Product pt = new Product();
                pt.primary_category = cateId;
                pt.primary_category_name = primary_category_name;
                pt.primary_category_names = primary_category_names;
                pt.skus = new List<Sku>();
                string salePrice = salesPrices[market.ToUpper()].ToString();
                string oldPrice = oldPrices[market.ToUpper()].ToString();

                //添加attributes
                foreach (DataRow sizeRow in item.rowList)
                {
                    string sku = sizeRow["sku"].ToString().Trim();
                    string colorName = sizeRow["colorName"].ToString().Trim();
                    string colorCode = sizeRow["colorCode"].ToString().Trim();
                    if (colorCode != item.color)
                    {
                        continue;
                    }
                    Sku itemSku = new Sku()
                    {
                        SalePrices = oldPrices,
                        OldPrices = salesPrices,
                        price = salePrice,
                        SalePrice = oldPrice,
                        SaleStartDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                        SaleEndDate = DateTime.Now.AddYears(1).ToString("yyyy-MM-dd HH:mm")
                    };

                    string successSku = string.Empty;
                    // With uploadImage false, imageList stays null, so the template rows get no
                    // image cells.
                    bool isExist = SetSku(sizeRow, itemSku, name, styleId, sizeAtt, colorAtt, imageUtil, invyTable, ref successSku, false);
                    if (!isExist)
                    {
                        errMsgList.Add(successSku);
                        return GetWriteLog(response, styleId, successSku, false);
                    }
                    pt.skus.Add(itemSku);
                    successSellerSkuList.Add(sku);
                }
                string sColor = GetColorNameByAttributes(item.colorType, colorAtt);
                if (sColor.Length == 0)
                {
                    updateFailedColor += item.color + ",";
                    continue;
                }
                pt.attributes = new Attributes();

                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("name", name_ms);
                dict.Add("name_ms", name_ms);
                dict.Add("std_search_keywords", "Selbevo");
                dict.Add("brand", "Selbevo");
                string modelValue = styleId.Substring(0, 8);
                dict.Add("model", modelValue);
                dict.Add("warranty_type", "No Warranty");
                dict.Add("color_family", sColor);
                addProductProperty(dict, ref pt);
                string property = uploadType.Rows[0]["property"].ToString();
                addProductProperty(property, ref pt);
                string result = string.Empty;
                Dictionary<string, DataTable> dtExcels = new Dictionary<string, DataTable>();
                CreateUploadTemplateDataTable(pt, styleWithAssociateSkuDict, ref dtExcels, ref errMsgList);
                LazadaProduct lazdaProduct = new LazadaProduct(market);
                string lazadaLogAssociateSku = LazadaSetting.site + "_NEW_" + market.ToUpper();
                // When no associate SKU is stored and the update succeeds, the first SKU of this
                // colour is stored as the style's associate SKU.
                string lazadaAssociateSku = UMLazadaProductBll.Instance.GetLazadaAssociateSku(lazadaLogAssociateSku, styleId);
                // UpdateProperty takes the place of CreateProduct here, with the same template and
                // associate-SKU handling.
                bool bule = lazdaProduct.UpdateProperty(pt, lazadaAssociateSku, ref result);
                if (bule && string.IsNullOrEmpty(lazadaAssociateSku))
                {
                    lazadaAssociateSku = pt.skus[0].SellerSku;
                }
                UMLazadaProductBll.Instance.InsertLazadaAssociateSku(lazadaLogAssociateSku, styleId, lazadaAssociateSku);
                if (!bule)
                {
                    result = LazadaSetting.site + "更新属性 " + styleId + "失败,原因:" + result;
                    updateFailedColor += item.color + ",";
                    GetWriteLog(response, styleId, result, false);
                    continue;
                }
                else
                {
                    foreach (string sellerSku in successSellerSkuList)
                    {
                        //remove price changed Flag
                        UMProductBLL.Instance.Lazada_UpdateSkun(market, sellerSku, string.Empty, string.Empty, string.Empty);
                    }
                    updateSuccessColor += item.color + ",";
                }
            }
            response.ErrMsg = styleId + "属性更新完成,需要更新颜色的总数:" + uploadList.Count;
            if (updateSuccessColor.Length > 0)
            {
                string countStr = response.ErrMsg + " 成功的颜色数:" + GetCountByStr(updateSuccessColor);
                errMsgList.Add(countStr);
                response.ErrMsg = countStr;
            }
            if (updateFailedColor.Length > 0)
            {
                string countStr = response.ErrMsg + " 失败的颜色数:" + GetCountByStr(updateFailedColor) + " 失败颜色:" + updateFailedColor;
                errMsgList.Add(countStr);
                response.ErrMsg = countStr;
            }
            response.IsError = false;
            UMProductBLL.Instance.LazadaLog(styleId, "Y", response.ErrMsg);
            return response;
        }
        #endregion
        #region 复制商品至副本商品
        /// <summary>
        /// Delegates to the business layer with the style code.
        /// </summary>
        public void CopyLazadaPropertyToFakeStyle(string style)
        {
            UMProductBLL.Instance.CopyLazadaPropertyToFakeStyle(style);
        }
        /// <summary>
        /// Sets normalHtml from the first htmlList entry, after migrating its image links through
        /// ChangHtmlLinkWithUrl, and stops once normalHtml is non-empty. If the first entry is
        /// empty, the next one is tried, and a normalHtml that is already set is kept. The return
        /// value is always an empty string.
        /// </summary>
        public string MatchHtmlContent(string market, LazadaNewHtml html)
        {
            string htmlContent = string.Empty;
            foreach (KeyValuePair<string, string> item in html.htmlList)
            {

                if (html.normalHtml != null && html.normalHtml.Length > 0)
                {
                    break;
                }
                string value = item.Value;
                ChangHtmlLinkWithUrl(market, ref value);
                html.normalHtml = value;
            }
            return string.Empty;
        }
        #endregion
        #region 获取lazada货币
        /// <summary>
        /// Fills one entry per market row, keyed by psmakt: the regular price psopri goes into
        /// oldPrices and the sale price psnpri into salePrices. The sale price is raised to at
        /// least 20% of the regular price, so a regular price of 100 with a sale price of 15 gives
        /// 20. For ID and TH both prices are rounded to whole numbers, so 99.6 becomes 100. A
        /// market that appears twice throws ArgumentException, and non-numeric prices throw
        /// FormatException.
        /// </summary>
        public void GetLazadaPrice(string styleID, Dictionary<string, string> oldPrices, Dictionary<string, string> salePrices)
        {
            DataSet ds = UMLazadaProductBll.Instance.GetLazadaProductPrice(styleID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows != null)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string key = dr["psmakt"].ToString();
                    double sale = double.Parse(dr["psnpri"].ToString());
                    double oriPrice = double.Parse(dr["psopri"].ToString());
                    if (oriPrice * 0.2 > sale)
                    {
                        sale = oriPrice * 0.2;
                    }
                    if (key == "ID" || key == "TH")
                    {
                        sale = double.Parse(sale.ToString("0"));
                        oriPrice = double.Parse(oriPrice.ToString("0"));
                    }
                    salePrices.Add(key, sale.ToString());
                    oldPrices.Add(key, oriPrice.ToString());
                }
            }
        }
        #endregion
        /// <summary>
        /// 根据没有上传的款式去查询，是否属于上架款式,批量处理，防止单个处理频率过快
        /// </summary>
        public void LazadaUndownloadSku()
        {
            // Takes the SKUs flagged as not downloaded, groups them by market through the uksite
            // column (LAZADA_ plus the market), and re-pulls them five at a time. For example, 12
            // SKUs in one market give calls with 5, 5 and 2. The batch list is cleared after each
            // call and reused; AutoDownloadSkuBySkuList reads it only while it runs.
            DataTable ds = UMProductBLL.Instance.LazadaUndownloadSku();
            string[] markets = new string[] { "MY", "SG", "TH", "ID" };
            string sitePrex = "LAZADA_";
            foreach (string market in markets)
            {
                string site = sitePrex + market;
                // This is a Select filter on uksite, so rows whose site is none of the four
                // markets are never processed.
                DataRow[] skuList = ds.Select("uksite='" + site + "'");
                List<string> skus = new List<string>();
                for (int i = 0; i < skuList.Length; i++)
                {
                    DataRow skuDataRow = skuList[i];
                    // ukgsku values are trimmed before batching, and AutoDownloadSkuBySkuList
                    // trims them again.
                    string skucode = skuDataRow["ukgsku"].ToString().Trim();
                    skus.Add(skucode);
                    if (skus.Count == 5)
                    {
                        AutoDownloadSkuBySkuList(market, skus);
                        skus.Clear();
                    }
                }
                if (skus.Count > 0)
                {
                    AutoDownloadSkuBySkuList(market, skus);
                }
            }
        }
    }
}
