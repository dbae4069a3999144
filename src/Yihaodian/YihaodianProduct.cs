/*
 * Synchronises products between the 一号店 store and the local union-mall records, using the
 * YHDProductMerchant web service client and UnionMallBll. DownloadSku first pulls merchant
 * products from roughly the last seven days and maps each one to a 15-character SKU, taken from
 * its outerId or parsed from the product name by GetSkun. It then reads SKU and product-code pairs
 * from Excel files in a configured folder. UpdateOnhand pushes warehouse stock one style at a
 * time: it reconciles each product's outerId with the SKU derived from its name, sends all stock
 * in one batch, then takes zero-stock items off the shelf. Problems are collected into a list and
 * sent as one HTML mail through SendMail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Net.Mail;
using Tiger.Common;
using System.IO;
using System.Text.RegularExpressions;

namespace UnionMallSync.Yihaodian
{
    /// <summary>
    ///一号店商品
    /// </summary>
    public class YihaodianProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Assigned from the YIHAODIANFile setting inside DownloadSku, just before the Excel stage
        /// reads that folder.
        /// </summary>
        private string _fileDirectory = string.Empty;

        public void DownloadSku(string type)
        {
        }

        public string GetHtml(string styleID)
        {
            return convertHtml(styleID);
        }

        public void UpdateOnhand(string styleID)
        {
            // "ALL" is a literal switch value, and any other string is passed on as a style ID.
            if (styleID == "ALL")
                updateAllInvy();
            else
                updateSkuInvy(styleID);
        }

        /// <summary>
        /// Runs two stages in order. The API stage collects its problems in errList and mails them
        /// before the Excel stage starts. Problems in the Excel stage are only logged, and that
        /// stage is outside the try block.
        /// </summary>
        public void DownloadSku()
        {
            Log("YIHAODIAN API拉款程序开始:");
            string message = string.Empty;
            List<string> errList = new List<string>();
            try
            {
                YHDProductMerchant.productMerchantRequest yihaodianRequest = new YHDProductMerchant.productMerchantRequest();
                // The window starts seven days back plus one hour, truncated to the whole hour.
                // Run at 14:37, it starts at 15:00:00 seven days earlier and ends at 14:37 plus
                // the current seconds.
                yihaodianRequest.startDateTime = DateTime.Now.AddDays(-7).AddHours(1).ToString("yyyyMMddHH0000");
                yihaodianRequest.endDateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                yihaodianRequest.checkCode = YihaodianSetting.CHECKCODE;

                YHDProductMerchant.ProductOperatorServiceAopImplService yihaodianService = new YHDProductMerchant.ProductOperatorServiceAopImplService();
                YHDProductMerchant.productMerchantResponse yihaodianResponse = yihaodianService.getProductMerchant(yihaodianRequest); //获得产品列表

                // Errors returned by the API are recorded, but any product list in the same
                // response is still processed.
                if (yihaodianResponse.errInfos != null)
                {
                    foreach (YHDProductMerchant.errDetailInfo item in yihaodianResponse.errInfos)
                    {
                        message = "YIHAODIAN API拉款出错:" + item.errorCode + " " + item.errorDes;
                        errList.Add(message);
                        Log(message);
                    }
                }

                if (yihaodianResponse.productMerchantList != null)
                {
                    Log("YIHAODIAN API拉款数量:" + yihaodianResponse.productMerchantList.Length);
                    foreach (YHDProductMerchant.productMerchant item in yihaodianResponse.productMerchantList)
                    {
                        if (!string.IsNullOrEmpty(item.outerId))
                        {
                            // A 15-character outerId is recorded with flag "1". Any other length
                            // is only reported.
                            if (item.outerId.Length == 15)
                            {
                                UnionMallBll.UMProductBLL.Instance.GetSku(YihaodianSetting.UNION_MALL_ID, item.outerId, item.productCode, "1");
                            }
                            else
                            {
                                errList.Add(item.productCname + ":" + item.outerId + " SKU长度错误");
                            }
                        }
                        else
                        {
                            // With no outerId, the SKU is derived from the product name. It is
                            // written back to 一号店 as the outerId before it is recorded locally, so
                            // both sides carry the same value.
                            string sk = GetSkun(item.productCname);
                            if (!string.IsNullOrEmpty(sk))
                            {
                                OrderController oc = new OrderController();
                                // The 15 characters are split 11/2/2 (style, colour, size) for
                                // CheckSkun. The length test runs first, so Substring never sees a
                                // shorter string.
                                if (sk.Length == 15 && oc.CheckSkun(sk.Substring(0, 11), sk.Substring(11, 2), sk.Substring(13, 2)))
                                {
                                    if (updateOutID(sk, item.id, item.productId))
                                        UnionMallBll.UMProductBLL.Instance.GetSku(YihaodianSetting.UNION_MALL_ID, sk, item.productCode, "1");
                                    else
                                        errList.Add(item.productCname + ":" + sk + " SKU更新失败");
                                }
                                else
                                {
                                    errList.Add(item.productCname + ":" + sk + " 名称不符合标准，SKU生成失败");
                                }
                            }
                            else
                            {
                                errList.Add(item.productCname + ":缺少SKU");
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception ends the API loop early, but the mail step and the Excel stage
                // below still run.
                Log("YIHAODIAN API拉款出错" + ex.Message);
                errList.Add("YIHAODIAN API拉款出错" + ex.Message);
            }
            // Mail goes out only when at least one problem was collected. Each entry is followed
            // by an HTML line break.
            if (errList.Count > 0)
            {
                StringBuilder text = new StringBuilder();
                text.AppendLine("</br>");
                foreach (string err in errList)
                {
                    text.AppendLine(err);
                    text.AppendLine("</br>");
                }
                SendMail("一号店 API拉款出错", text.ToString());
            }
            Log("YIHAODIAN API拉款程序结束");
            _fileDirectory = UnionMallSync.Properties.Settings.Default.YIHAODIANFile;
            Log("YIHAODIAN拉款程序开始:");

            List<YihaodianProductItem> yihaodian = GetYihaodianProductItem(_fileDirectory);
            Log("YIHAODIAN款式数量:" + yihaodian.Count);
            foreach (YihaodianProductItem item in yihaodian)
            {
                Log("YIHAODIAN拉款开始:");
                // Excel rows are recorded with flag "0", while API rows use "1". Rows lacking
                // either value are logged and skipped.
                if (!string.IsNullOrEmpty(item.sku) && !string.IsNullOrEmpty(item.yihaodianProductId))
                {
                    UnionMallBll.UMProductBLL.Instance.GetSku(YihaodianSetting.UNION_MALL_ID, item.sku, item.yihaodianProductId, "0");
                    Log("YIHAODIAN拉款完成");
                }
                else
                {
                    Log("YIHAODIAN拉款出错:条码（Ean-13）或商品编码为空！");
                }
            }
            Log("YIHAODIAN拉款程序结束");

        }

        /// <summary>
        /// 获得文件下的所有文件
        /// </summary>
        public List<YihaodianProductItem> GetYihaodianProductItem(string location)
        {
            List<YihaodianProductItem> yihaodianProductItem = new List<YihaodianProductItem>();
            // Subdirectories are returned too. The File.Exists check below filters them out.
            string[] strFiles = Directory.GetFileSystemEntries(location);
            foreach (string url in strFiles)
            {
                // Files already marked with the "(已完成)" prefix are skipped.
                if (Path.GetFileName(url).StartsWith("(已完成)"))
                {
                    continue;
                }

                // This is the first dot in the whole path, so a dot in a directory name moves the
                // extension test to that point.
                int index = url.IndexOf(".");

                if (index > 0)
                {
                    // A Contains test, so both .xls and .xlsx files pass.
                    if (url.Substring(index, url.Length - index).Contains(".xls"))
                    {
                        string path = url;
                        if (File.Exists(path))
                        {
                            DataTable dt = ExcelToTable(path);//调用ExcelToTable方法转换                         
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                YihaodianProductItem item = new YihaodianProductItem();
                                // The column headers must match these names exactly. The DataRow
                                // indexer throws when a column is missing.
                                item.yihaodianProductId = dt.Rows[i]["商品编码"].ToString();
                                item.sku = dt.Rows[i]["条码（Ean-13）"].ToString();
                                yihaodianProductItem.Add(item);
                            }
                        }
                    }
                }
            }
            return yihaodianProductItem;
        }

        /// <summary>
        /// Excel转换成DataTable
        /// </summary>
        /// <param name="filePath">excel物理路径</param>
        public DataTable ExcelToTable(string filePath)
        {
            // A missing file yields an empty table with no columns.
            DataTable dt = new DataTable();
            if (File.Exists(filePath))
            {
                string strCoon = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filePath + ";Extended Properties=Excel 8.0;";
                System.Data.OleDb.OleDbConnection MyConn = new System.Data.OleDb.OleDbConnection(strCoon);
                try
                {
                    MyConn.Open();
                }
                catch
                {
                    // If the Jet 4.0 provider cannot open the file, ACE 12.0 is tried, with the
                    // "Excel 12.0 Xml" property for .xlsx and "Excel 8.0" otherwise. A failure
                    // here propagates to the caller.
                    strCoon = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties=" + (Path.GetExtension(filePath).ToLower() == ".xlsx" ? "\"Excel 12.0 Xml\"" : "Excel 8.0") + ";";
                    MyConn = new System.Data.OleDb.OleDbConnection(strCoon);
                    MyConn.Open();
                }
                // The first connection is used only to list the sheets and is then closed. Each
                // sheet is read through a new connection, which the adapter's Fill opens and
                // closes itself.
                DataTable sheetsName = MyConn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, null);
                MyConn.Close();
                for (int i = 0; i < sheetsName.Rows.Count; i++)
                {
                    string tableName = sheetsName.Rows[i]["Table_Name"].ToString();
                    // Table names ending in "_" are skipped, so only names without that suffix are
                    // queried.
                    if (!tableName.EndsWith("_"))
                    {
                        string strCom = string.Format("select * from [{0}]", tableName);
                        System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(strCom, new System.Data.OleDb.OleDbConnection(strCoon));
                        System.Data.OleDb.OleDbDataAdapter myDataAdapter = new System.Data.OleDb.OleDbDataAdapter(myCommand);
                        // Every sheet is filled into the same table, so rows from all sheets are
                        // appended and the columns are merged.
                        myDataAdapter.Fill(dt);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// 处理html
        /// </summary>
        private string convertHtml(string styleID)
        {
            // The style description and default colour are fetched first, and GetHtmlDesc builds
            // the final HTML from them for this mall.
            string colrDesc = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(styleID);
            string colrid = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleID);

            colrDesc = UnionMallBll.UMProductBLL.GetHtmlDesc(YihaodianSetting.UNION_MALL_ID, styleID, colrid, colrDesc);
            return colrDesc;
        }

        public void updateAllInvy()
        {
            List<string> errlist = new List<string>();
            DataTable dt = UnionMallBll.UMProductBLL.Instance.GetSku(YihaodianSetting.UNION_MALL_ID, "");
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Only rows flagged "1" in ukunum are pushed.
                    string needupdate = dr["ukunum"].ToString().Trim();
                    if (needupdate == "1")
                    {
                        string skuid = dr["ukgsku"].ToString().Trim();
                        // The style is the first 11 characters of the 15-character SKU. Two SKUs
                        // such as 12345678901 + 05 + 32 and 12345678901 + 06 + 34 give one style.
                        string styleid = skuid.Substring(0, 11);
                        // Here errlist only remembers styles already handled, so updateSkuInvy
                        // runs once per style however many of its SKUs are flagged.
                        if (!errlist.Contains(styleid))
                        {
                            updateSkuInvy(styleid);
                            errlist.Add(styleid);
                        }
                    }
                }
            }
        }

        public void updateSkuInvy(string styleID)
        {
            List<string> errlist = new List<string>();
            DataTable dt = UnionMallBll.UMProductBLL.Instance.GetSku(YihaodianSetting.UNION_MALL_ID, styleID);
            if (dt != null)
            {
                // Warehouse stock for the whole style is fetched once and matched to each SKU
                // below by SkunID.
                List<UnionMallBll.UmSkun> invylist = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(styleID, YihaodianSetting.UNION_MALL_ID, 3);
                List<YHDProductMerchant.productMerchant> list = new List<YHDProductMerchant.productMerchant>();
                List<YHDProductMerchant.productMerchant> downList = new List<YHDProductMerchant.productMerchant>();
                foreach (DataRow dr in dt.Rows)
                {
                    string skuid = dr["ukgsku"].ToString().Trim();
                    string productcode = dr["ukusku"].ToString().Trim();
                    // Each local row costs one remote lookup by product code.
                    YHDProductMerchant.productMerchant yhdSku = GetProductMerchant(productcode);

                    if (yhdSku == null)
                    {
                        // When the product code is not found on 一号店, the row is passed back with
                        // flag "0" and gets no stock update.
                        UnionMallBll.UMProductBLL.Instance.GetSku(YihaodianSetting.UNION_MALL_ID, skuid, productcode, "0");
                    }
                    else
                    {
                        // When the remote outerId differs from the local SKU, the remote value is
                        // recorded locally.
                        if (skuid != yhdSku.outerId)
                        {
                            UnionMallBll.UMProductBLL.Instance.GetSku(YihaodianSetting.UNION_MALL_ID, yhdSku.outerId, productcode, "1");
                        }
                        string newskuid = GetSkun(yhdSku.productCname);
                        // A remote outerId ending in "99" keeps that size code. A name-derived
                        // 123456789010532 becomes 123456789010599. An empty result fails the
                        // length test and is left alone.
                        if (yhdSku.outerId != null && yhdSku.outerId.EndsWith("99") && newskuid.Length >= 13)
                            newskuid = newskuid.Substring(0, 13) + "99";
                        // Only a valid 15-character SKU that differs from the current outerId
                        // triggers a rename on 一号店.
                        if (newskuid.Length == 15 && newskuid != yhdSku.outerId)
                        {
                            OrderController oc = new OrderController();
                            if (oc.CheckSkun(newskuid.Substring(0, 11), newskuid.Substring(11, 2), newskuid.Substring(13, 2)))
                            {
                                if (updateOutID(newskuid, yhdSku.id, yhdSku.productId))
                                {
                                    UnionMallBll.UMProductBLL.Instance.GetSku(YihaodianSetting.UNION_MALL_ID, newskuid, yhdSku.productCode, "1");
                                    Log(yhdSku.productCname + ":" + yhdSku.outerId + "修改为" + newskuid);
                                    // The in-memory outerId is updated after a successful rename,
                                    // so the stock match and the batch below use the new SKU.
                                    yhdSku.outerId = newskuid;
                                }
                                else
                                {
                                    errlist.Add(yhdSku.productCname + ":" + yhdSku.outerId + "修改为" + newskuid + "失败");
                                    Log(yhdSku.productCname + ":" + yhdSku.outerId + "修改为" + newskuid + "失败", "F");
                                }
                            }
                            else
                            {
                                errlist.Add(yhdSku.productCname + ":" + newskuid + "名称不符合标准，SKU生成失败");
                                Log(yhdSku.productCname + ":" + newskuid + "名称不符合标准，SKU生成失败", "F");
                            }
                        }
                        // The stock is reset first, so a SKU with no warehouse match is sent as 0.
                        yhdSku.productMerchantStockNum = 0;
                        foreach (UnionMallBll.UmSkun invy in invylist)
                        {
                            if (yhdSku.outerId == invy.SkunID)
                            {
                                yhdSku.productMerchantStockNum = invy.Onhand;
                                break;
                            }
                        }

                        list.Add(yhdSku);
                        // Zero-stock items that are still on sale are queued for the shelf-down
                        // call after the stock batch.
                        if (yhdSku.productMerchantStockNum == 0 && yhdSku.canSale == 1)
                        {
                            downList.Add(yhdSku);
                        }
                    }
                }
                if (list.Count > 0)
                {

                    YHDProductMerchant.productMerchantRequest yihaodianRequest = new YHDProductMerchant.productMerchantRequest();
                    yihaodianRequest.checkCode = YihaodianSetting.CHECKCODE;

                    YHDProductMerchant.ProductOperatorServiceAopImplService yihaodianService = new YHDProductMerchant.ProductOperatorServiceAopImplService();
                    YHDProductMerchant.productMerchant[] productMerchants = new YHDProductMerchant.productMerchant[list.Count];
                    int i = 0;
                    YHDProductMerchant.productMerchantResponse updateUpDownResponse;
                    foreach (YHDProductMerchant.productMerchant product in list)
                    {
                        productMerchants[i++] = product;
                    }
                    yihaodianRequest.productMerchantList = productMerchants;
                    // All SKUs of the style are sent in one updateProductStock call.
                    YHDProductMerchant.productMerchantResponse yihaodianResponse = yihaodianService.updateProductStock(yihaodianRequest);

                    if (yihaodianResponse.errorCount > 0)
                    {
                        string resultlog = string.Empty;
                        foreach (YHDProductMerchant.errDetailInfo err in yihaodianResponse.errInfos)
                        {
                            // Errors with code E_PROD_010 are neither logged nor mailed.
                            if (err.errorCode != "E_PROD_010")
                            {
                                foreach (UnionMallBll.UmSkun invy in invylist)
                                {
                                    // The failing SKU is found by searching the error's pkInfo
                                    // text for each SkunID. Only the first match is logged with
                                    // status "F".
                                    if (err.pkInfo.Contains(invy.SkunID))
                                    {
                                        UnionMallBll.UMProductBLL.Instance.SaveInvyLog(YihaodianSetting.UNION_MALL_ChannelID, invy.SkunID, invy.TimeStamp, (int)invy.Onhand, "F", "库存更新出错:" + err.errorCode + " " + err.errorDes + " " + err.pkInfo);
                                        resultlog += invy.SkunID + "|" + invy.Onhand + "|" + invy.TimeStamp + ";";
                                        break;
                                    }
                                }
                                errlist.Add("库存更新出错:" + err.errorCode + " " + err.errorDes + " " + err.pkInfo);
                            }
                        }
                        if (!string.IsNullOrEmpty(resultlog)) Log("库存更新失败" + resultlog, "F");
                    }
                    // When updateCount is positive, every item in the batch is logged with "Y" and
                    // its pushed stock is saved locally.
                    if (yihaodianResponse.updateCount > 0)
                    {
                        string resultdate = string.Empty;
                        foreach (YHDProductMerchant.productMerchant dt1 in list)
                        {
                            foreach (UnionMallBll.UmSkun invy in invylist)
                            {
                                if (dt1.outerId == invy.SkunID)
                                {
                                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(YihaodianSetting.UNION_MALL_ChannelID, invy.SkunID, invy.TimeStamp, (int)invy.Onhand, "Y", "");
                                    resultdate += invy.SkunID + "|" + invy.Onhand + "|" + invy.TimeStamp + ";";
                                    break;
                                }
                            }
                            UnionMallBll.UMProductBLL.Instance.SaveItemInvy(YihaodianSetting.UNION_MALL_ID, dt1.outerId, (int)dt1.productMerchantStockNum);
                        }
                        Log(resultdate);
                    }
                    if (downList.Count > 0)
                    {
                        YHDProductMerchant.productMerchant[] productMerchants2 = new YHDProductMerchant.productMerchant[downList.Count];
                        i = 0;
                        foreach (YHDProductMerchant.productMerchant product in downList)
                        {
                            productMerchants2[i++] = product;
                        }
                        // The same request object is reused with its list replaced, so the check
                        // code carries over to the shelf-down call.
                        yihaodianRequest.productMerchantList = productMerchants2;
                        updateUpDownResponse = yihaodianService.shelvesDownProduct(yihaodianRequest);

                        if (updateUpDownResponse.errorCount > 0)
                        {
                            foreach (YHDProductMerchant.errDetailInfo err in updateUpDownResponse.errInfos)
                            {
                                errlist.Add("下架出错:" + err.errorCode + " " + err.errorDes + " " + err.pkInfo);
                                Log("下架出错:" + err.errorCode + " " + err.errorDes + " " + err.pkInfo, "F");
                            }
                        }
                        if (updateUpDownResponse.updateCount > 0)
                        {
                            foreach (YHDProductMerchant.productMerchant product in downList)
                            {
                                Log("下架成功 " + product.outerId);
                            }

                        }

                    }

                }

                // All problems for the style go out in one mail.
                if (errlist.Count > 0)
                {
                    StringBuilder text = new StringBuilder();
                    text.AppendLine("</br>");
                    foreach (string err in errlist)
                    {
                        text.AppendLine(err);
                        text.AppendLine("</br>");
                    }
                    SendMail("一号店 库存更新 发生错误", text.ToString());
                }
            }
        }

        public YHDProductMerchant.productMerchant GetProductMerchant(string productCode)
        {
            // Queries by product code alone. The first returned item is used when the response has
            // no errors and a list; otherwise the result is null.
            YHDProductMerchant.productMerchant productMerchant = new YHDProductMerchant.productMerchant();
            productMerchant.productCode = productCode;
            //设置请求条件

            YHDProductMerchant.productMerchantRequest yihaodianRequest = new YHDProductMerchant.productMerchantRequest();
            yihaodianRequest.checkCode = YihaodianSetting.CHECKCODE;
            yihaodianRequest.productMerchant = productMerchant;

            YHDProductMerchant.ProductOperatorServiceAopImplService yihaodianService = new YHDProductMerchant.ProductOperatorServiceAopImplService();
            YHDProductMerchant.productMerchantResponse yihaodianResponse = yihaodianService.getProductMerchant(yihaodianRequest);

            if (yihaodianResponse.errorCount == 0 && yihaodianResponse.productMerchantList != null)
            {
                return yihaodianResponse.productMerchantList[0];
            }
            else
                return null;
        }

        public bool updateOutID(string SkunID, long ID, long productID)
        {
            YHDProductMerchant.productMerchant productMerchant = new YHDProductMerchant.productMerchant();
            productMerchant.outerId = SkunID;
            productMerchant.id = ID;
            // The Specified flags must be true or the serializer omits the id fields.
            productMerchant.idSpecified = true;
            productMerchant.productId = productID;
            productMerchant.productIdSpecified = true;

            YHDProductMerchant.productMerchant[] productMerchants = new YHDProductMerchant.productMerchant[] { productMerchant };
            YHDProductMerchant.productMerchantRequest yihaodianRequest = new YHDProductMerchant.productMerchantRequest();
            yihaodianRequest.checkCode = YihaodianSetting.CHECKCODE;
            yihaodianRequest.productMerchantList = productMerchants;

            YHDProductMerchant.ProductOperatorServiceAopImplService yihaodianService = new YHDProductMerchant.ProductOperatorServiceAopImplService();
            YHDProductMerchant.productMerchantResponse yihaodianResponse = yihaodianService.changeProductOuterId(yihaodianRequest);
            // Success means the response carries no errInfos at all.
            if (yihaodianResponse.errInfos != null)
                return false;
            else
                return true;
        }

        public string GetSkun(string productName)
        {
            string skun = string.Empty;
            // The name must contain "norverex" followed by an 11-digit style; the text after it
            // gives colour and size separated by spaces.
            Regex reg = new Regex(@".*?norverex.*?(\d{11})(.*)");
            Match match = reg.Match(productName);

            if (match.Success)
            {
                string style = match.Groups[1].ToString();
                string rem = match.Groups[2].ToString().Trim();
                // The text after the style is split on single spaces: the first part is the colour
                // code, and the size comes from the third part when present. For example, "05 Red
                // L" gives colour 05 and size L.
                string[] parts = rem.Split(' ');
                string colr = parts[0];
                string size = string.Empty;
                if (parts.Length > 2)
                {
                    size = parts[2];
                }
                else if (parts.Length > 1)
                {
                    string colrName = UnionMallBll.UMProductBLL.Instance.GetStyleColrName(style, colr);
                    size = parts[1].Replace(colrName, "");
                }
                else
                {
                    // A single part has no size, so an empty string is returned.
                    return skun;
                }
                // The size text is mapped to the style's size ID, and the SKU is style + colour +
                // size ID.
                size = Tools.Instance.getSizeId(style, size);
                skun = style + colr + size;
            }
            return skun;
        }

        public void SendMail(string Title, string Message)
        {
            // The body wraps the title and message in a span and adds the current user and machine
            // names, separated by HTML line breaks.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("<span>" + Title + ":");
            sb.AppendLine("</br>");
            sb.AppendLine("出错信息:" + Message);
            sb.AppendLine("</br>");
            sb.AppendLine("操作人:" + Environment.UserName);
            sb.AppendLine("</br>");
            sb.AppendLine("操作机号:" + Environment.MachineName);
            sb.AppendLine("</br>");
            sb.AppendLine("</span>");

            // The three address arguments come from GetEmailRole with the role codes "F", "T" and
            // "C" for this mall.
            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(YihaodianSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(YihaodianSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(YihaodianSetting.UNION_MALL_ID, "C"), Title, sb.ToString());

        }

        /// <summary>
        ///一号店商品类
        /// </summary>
        public class YihaodianProductItem
        {
            /// <summary>
            /// Filled from the barcode column of the Excel sheet.
            /// </summary>
            public string sku = string.Empty;
            public string yihaodianProductId = string.Empty;
        }
    }
}
