/*
 * Keeps an AliExpress store in step with local style data through the AliExpress open API and a
 * JST stock service. It downloads store categories and their non-SKU attributes into local tables.
 * It builds product posts from several parts: description HTML with re-hosted images, a mobile
 * image list, attribute JSON, SKU JSON made from color, size and stock tables, and watermarked
 * main photos. It also pushes per-SKU stock. Most edits first find the store product id for a
 * style through LoadSkuIIDList or GetSku, read the live product with GetCurAliExpressProductItem,
 * merge fresh local data into that AliExpress object and send it back. Several request paths
 * refresh the token and resend once when the reply asks for user authorization. UpdateOnhand
 * chooses its path from the ISSERVER setting, and UpdateOnhand_new chooses from USINGJUSHUITAN;
 * most failures are logged and mailed rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallSync;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Data;
using Newtonsoft.Json.Linq;
using UnionMallBll;
using Tiger.Common;
using UnionMallEntity;
using System.IO;
using ImageEit;
namespace UnionMallSync.AliExpress
{
    /// <summary>
    /// 速卖通项目
    /// </summary>
    public class ALiExpressProduct : Handler, ISyncProduct
    {

        /// <summary>
        /// Connection string for every direct DBClient call in this class: the GetHtml SKU list,
        /// the category procedure, the eslres1 translation inserts and the ChangeCatgID scalar
        /// query.
        /// </summary>
        private string constring = Tools.tiger13eshopconn;
        /// <summary>
        /// Photo路径
        /// </summary>
        private string tiger15PhotoPath = @"\\fileserver.example\productphoto\";
        /// <summary>
        /// 本地临时目录，用于处理图片
        /// </summary>
        private string localfile = @"C:\Aliexpressfile\MainProduct";
        /// <summary>
        /// Logo图路径
        /// </summary>
        private string logofile = @"\\fileserver.example\workpage\yihaodian\logo-800-aliexpress.png";

        /// <summary>
        /// Shared result slot for product posts and edits. UpdateOnhand(string) and the
        /// one-argument UploadNewProduct replace it with a fresh ErrMsg. UploadNewProduct and
        /// updateInvy set IsError and copy the API's error_message into it when a post or edit is
        /// refused, so callers read it after those calls.
        /// </summary>
        public ErrMsg error = new ErrMsg();

        /// <summary>
        /// Pixel formats for which MarkToImage draws on a new 32bpp ARGB bitmap instead of the
        /// loaded one. Graphics.FromImage cannot create a drawing surface on an indexed bitmap.
        /// </summary>
        private static System.Drawing.Imaging.PixelFormat[] indexedPixelFormats = { System.Drawing.Imaging.PixelFormat.Undefined, System.Drawing.Imaging.PixelFormat.Undefined, System.Drawing.Imaging.PixelFormat.Format16bppArgb1555, System.Drawing.Imaging.PixelFormat.Format1bppIndexed, System.Drawing.Imaging.PixelFormat.Format4bppIndexed, System.Drawing.Imaging.PixelFormat.Format8bppIndexed };

        /// <summary>
        /// 全渠道同步
        /// </summary>
        /// <param name="type"></param>
        public void DownloadSku(string type)
        {
            // The type argument is not used. Every call runs the full JST mapping scan, and the
            // list it returns is dropped here, so the effect comes only from the GetSku writes
            // made for each mapping.
            JstGetProductPlat();
        }
        /// <summary>
        /// 免邮（1.0没有）
        /// </summary>
        public void FreeShipping()
        {


        }

        /// <summary>
        /// 导入类目常规属性
        /// </summary>
        public void UpdateOnhand()
        {
            // Despite its name, this overload imports the non-SKU attributes of every visible
            // category. Stock is pushed by the overload that takes a style code.
            GetNormalProp();
        }

        /// <summary>
        /// Pushes current stock for a style (11 characters) or a single SKU (15 characters, whose
        /// first 11 are its style). Stock rows (sku, onhand) are read with up to five attempts and
        /// the store product id is looked up. Then either each row is matched by skuCode to the
        /// live product and sent through editSingleSkuStockII, or, when USINGJUSHUITAN is not N, it
        /// is sent through JstUpdateonhand. Returns false for a bad length, a failed stock read or
        /// a missing product id. Failed SKUs are only listed in message, and the method still
        /// returns true.
        /// </summary>
        public bool UpdateOnhand_new(string style, ref string message)
        {
            DataTable dt = null;//商品编码的库存table
            string styleid = "";
            string getinvyerrmessage = string.Empty;
            // A 15-character code is one SKU. Stock is read for its 11-character style prefix, so
            // dt holds every SKU of that style, and the filters below pick out only the row equal
            // to the full code.
            if (style.Length == 15)
            {
                styleid = style.Substring(0, 11);
                int i = 0;
                bool b = false;
                // At most five attempts. A null table counts as a failure and is retried at once,
                // while an exception first waits about three seconds. The loop ends as soon as a
                // table comes back or i reaches 5.
                while (!b && i < 5)
                {
                    try
                    {
                        dt = UMProductBLL.Instance.GetInvy_Aliexpress(styleid);
                        if (dt == null)
                        {
                            getinvyerrmessage = "取库存SQL返回结果为空";
                            i++;
                        }
                        else
                        {
                            getinvyerrmessage = "";
                            b = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Busy-waits three seconds while Application.DoEvents keeps processing
                        // Windows messages, so the calling UI thread keeps handling events during
                        // the pause instead of freezing as it would under Thread.Sleep.
                        System.DateTime time = DateTime.Now.AddSeconds(3);
                        while (DateTime.Now.Ticks < time.Ticks)
                        {
                            Application.DoEvents();
                        }
                        getinvyerrmessage = ex.Message;
                        i++;
                    }
                }
                
                // This holds text only when the final attempt failed, because a successful read
                // clears it. Earlier failures followed by a success therefore do not stop the
                // update.
                if (getinvyerrmessage.Length > 0)
                {
                    Log(style + "更新库存出错。错误信息：" + getinvyerrmessage.ToString(),"F");
                    SendMail("速卖通 更新商品" + style + "时出错：", "款号：" + style + "。错误信息：" + getinvyerrmessage.ToString() + "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName);
                    return false;
                }

            }
            else if (style.Length == 11)
            {
                // Same retry rules as the single-SKU branch, but stock is read for the style
                // itself, and every SKU row of the style is pushed below.
                styleid = style;
                int i = 0;
                bool b = false;
                while (!b && i < 5)
                {
                    try
                    {
                        dt = UMProductBLL.Instance.GetInvy_Aliexpress(style);
                        if (dt == null)
                        {
                            getinvyerrmessage = "取库存SQL返回结果为空";
                            i++;
                        }
                        else
                        {
                            getinvyerrmessage = "";
                            b = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        System.DateTime time = DateTime.Now.AddSeconds(3);
                        while (DateTime.Now.Ticks < time.Ticks)
                        {
                            Application.DoEvents();
                        }
                        getinvyerrmessage = ex.Message;
                        i++;
                    }
                }

                if (getinvyerrmessage.Length > 0)
                {
                    Log(style + "更新库存出错。错误信息：" + getinvyerrmessage.ToString(), "F");
                    SendMail("速卖通 更新商品" + style + "时出错：", "款号：" + style + "。错误信息：" + getinvyerrmessage.ToString() + "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName);
                    return false;
                }
            }
            else
            {
                // Any other length, including an empty code, is rejected before any database or
                // API call. A null style would already have thrown at the Length test.
                message = "款号不符合11位或15位";
                Log(style + "更新库存出错。错误信息：" + message, "F");
                return false;
            }

            if (dt == null)
            {
                message = "获取库存的table为空";
                Log(style + "更新库存。信息：" + message);
                return false;
            }
            // The first id in the list is used as the store product id for the whole style. The
            // JST branch also calls LoadSkuIIDList for each SKU code to get that SKU's own store
            // id.
            List<string> liiid = UMProductBLL.Instance.LoadSkuIIDList(AliExpressSetting.UNION_MALL_ID, styleid);
            if (liiid == null || liiid.Count == 0)
            {
                message = "该款没有商品编码";
                Log(style + "更新库存。信息：" + message);
                return false;
            }

            string productID = liiid[0];
            string errmessage = "";

            // A missing USINGJUSHUITAN key makes ToString throw on null. The catch turns that into
            // N, which selects the direct AliExpress path.
            string useJustshuitan = "N";
            try
            {
                useJustshuitan = System.Configuration.ConfigurationManager.AppSettings["USINGJUSHUITAN"].ToString();
            }
            catch (Exception)
            {
                useJustshuitan = "N";
            }

            //请求该商品的详细信息
            if (useJustshuitan == "N")
            {
                // The live product is needed so local SKU codes can be turned into the store's SKU
                // ids. When the reply carried an exception, errmsg holds it and the update stops
                // before any stock is sent.
                AliExpress aliExpressItem = GetCurAliExpressProductItem(productID);
                if (aliExpressItem.errmsg != null)
                {
                    message = aliExpressItem.errmsg;
                    Log(style + "更新库存。信息：" + message, "F");
                    return false;
                }
                // aeopAeProductSKUs holds the JSON text of the live SKU array. Each element
                // supplies skuCode, which is compared with the local code, and id, which is sent
                // as the skuId.
                JArray jarrySku = JArray.Parse(aliExpressItem.aeopAeProductSKUs.ToString());
                // For each local stock row the live SKUs are scanned, and only the first one with
                // the same skuCode is updated. Rows with no live SKU are skipped without a log.
                // For example, a 15-character code updates one SKU even though dt covers its whole
                // style.
                foreach (System.Data.DataRow item in dt.Rows)
                {
                    string skucode = item["sku"].ToString();
                    string invy = item["onhand"].ToString();
                    // This local shadows the error field. editSingleSkuStockII writes its reply
                    // text here, but only the SKU code of a failure is kept, in errmessage.
                    string error = "";
                    foreach (JObject jojt in jarrySku)
                    {
                        string aliskucode = jojt["skuCode"].ToString();
                        string aliskuid = jojt["id"].ToString();
                        if (style.Length == 15)
                        {
                            if (skucode == style && style == aliskucode)
                            {
                                bool requestSuccess = editSingleSkuStockII(productID, aliskuid, invy, ref error);
                                if (!requestSuccess)
                                    errmessage = errmessage + skucode + ",";
                                break;
                            }
                        }
                        else if (style.Length == 11)
                        {
                            if (skucode == aliskucode)
                            {
                                bool requestSuccess = editSingleSkuStockII(productID, aliskuid, invy, ref error);
                                if (!requestSuccess)
                                    errmessage = errmessage + skucode + ",";
                                break;
                            }
                        }


                    }
                }
            }
            else
            {
                // The JST path does not read the live product. Each SKU is mapped to its store SKU
                // id through LoadSkuIIDList, and the style's product id goes as the shop item id.
                // onhand must be a plain integer, or int.Parse throws out of the method.
                foreach (System.Data.DataRow item in dt.Rows)
                {
                    string skucode = item["sku"].ToString();
                    string invy = item["onhand"].ToString();
                    if (style.Length == 15)
                    {
                        if (style == skucode)
                        {
                            // For a single SKU, a missing mapping fails the whole call with a
                            // message. In the style branch below, such SKUs are skipped with
                            // continue.
                            List<string> skuII = UMProductBLL.Instance.LoadSkuIIDList(AliExpressSetting.UNION_MALL_ID, skucode);
                            if (skuII == null || skuII.Count == 0)
                            {
                                message = "该sku没有商品编码";
                                Log(style + "更新库存。信息：" + message);
                                return false;
                            }
                            bool requestSuccess = JstUpdateonhand(liiid[0],skuII[0], int.Parse(invy));
                            if (!requestSuccess)
                                errmessage = errmessage + skucode + ",";
                            break;
                        }
                    }
                    else if (style.Length == 11)
                    {
                        // Selects every row of the style by its first 11 characters, so each stock
                        // row's SKU code must be at least 11 characters long or Substring throws.
                        if (skucode.Substring(0, 11) == style)
                        {
                            List<string> skuII = UMProductBLL.Instance.LoadSkuIIDList(AliExpressSetting.UNION_MALL_ID, skucode);
                            if (skuII == null || skuII.Count == 0)
                                continue;
                            bool requestSuccess = JstUpdateonhand(liiid[0],skuII[0], int.Parse(invy));
                            if (!requestSuccess)
                                errmessage = errmessage + skucode + ",";
                        }
                    }
                }
            }

            // Partial failure still returns true. message then lists the failed SKU codes, each
            // followed by a comma; an empty message means every SKU that was matched and sent
            // succeeded.
            if (errmessage.Length > 0)
            {
                message = "更新库存成功,失败sku:" + errmessage;
                Log(style + "更新库存。信息：" + message);
            }
            else
                message = "";
            return true;
        }

        /// <summary>
        /// Sets ipmSkuStock for one store SKU through api.editSingleSkuStock. Returns true only
        /// when the JSON reply's success reads true in any case. An internal-server-error text or
        /// an empty stackTrace reply fails at once with a log and a mail. Any reply containing
        /// error_code fails. SKU Mismatched, ProductCantBeEdited and is in auditing errors are
        /// logged without a mail, while other errors are mailed too. msg receives the raw reply on
        /// every failure except a parse exception.
        /// </summary>
        public bool editSingleSkuStockII(string productId, string skuId, string ipmSkuStock, ref string msg)
        {
            IDictionary<string, string> parameters = new Dictionary<string, String>();
            parameters.Add("productId", productId);
            parameters.Add("skuId", skuId);
            parameters.Add("ipmSkuStock", ipmSkuStock);

            string apiname = "param2/1/aliexpress.open/api.editSingleSkuStock/";
            string errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
            if (errmessage.Contains("内部服务器错误") || errmessage == "{\"stackTrace\":[]}")
            {
                msg = errmessage;
                Log(skuId + "|" + productId + "|更新库存。信息：" + msg);
                SendMail("速卖通 更新商品" + skuId + "时出错：", "款号：" + skuId + "|" + productId + "。错误信息：" + msg + "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName);
                return false;
            }
            int j = 0;
            bool b = false;
            // When the reply asks for user authorization, the same request is simply sent again,
            // up to five more times. This loop does not call refreshNewToken, unlike
            // updateProductDesc and editProductSKU.
            while (errmessage.Contains("Request need user authorized") && j < 5)
            {
                errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
                j++;
            }
            // Any reply text containing error_code is a failure, whatever its success field says.
            // This test runs after the authorization resends, on the last reply received.
            if (errmessage.Contains("error_code"))
            {
                msg = errmessage;
                // Severity rule: a SKU mismatch is only logged. ProductCantBeEdited and is in
                // auditing are logged only. Every other error_code reply is both mailed and
                // logged.
                if (!errmessage.Contains("SKU Mismatched"))
                {
                    if (errmessage.Contains("ProductCantBeEdited") || errmessage.Contains("is in auditing"))
                    {
                        Log(skuId + "|" + productId + "|更新库存出错。信息：" + msg);
                    }
                    else
                    {
                        SendMail("速卖通 更新商品" + skuId + "时出错：", "款号：" + skuId + "|" + productId + "。错误信息：" + msg + "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName);
                        Log(skuId + "|" + productId + "|更新库存出错。信息：" + msg);
                    }
                }
                else
                {

                    Log(skuId + "|" + productId + "|更新库存出错。信息：" + msg, "F");
                }
                return false;
            }
            else
            {
                try
                {
                    // A reply with no success field makes jo["success"] null, so ToString throws.
                    // Like a non-JSON reply, that lands in the catch below, which logs and mails
                    // the reply with the exception text.
                    JObject jo = JObject.Parse(errmessage);
                    string success = jo["success"].ToString();
                    if (success.ToUpper() == "TRUE")
                    {
                        return true;
                    }
                    else
                    {
                        msg = errmessage;
                        Log(skuId + "|" + productId + "|更新库存出错。返回：" + errmessage + "。", "F");
                        SendMail("速卖通 更新商品" + skuId + "时出错：",  "款号：" + skuId + "|" + productId + "。返回：" + errmessage + "。</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName);
                        return false;
                    }
                }
                catch (Exception ex)
                {

                    Log(skuId + "|" + productId + "|更新库存出错。返回：" + errmessage + "。信息：" + ex.ToString(), "F");
                    SendMail("速卖通 更新商品" + skuId + "时出错：",  "款号：" + skuId + "|" + productId + "。返回：" + errmessage + "。错误信息：" + ex.ToString() + "</br>操作人: " + Environment.UserName + "</br>操作机号: " + Environment.MachineName);
                    return false;
                }
            }

        }


        /// <summary>
        /// 刷新商品内页描述
        /// </summary>
        /// <param name="styleid"></param>
        /// <returns></returns>
        public bool updateProductByKey(string styleid)
        {

            // The first 11 characters select the store product, but the full styleid is passed on
            // and used for the color and description lookup. An empty id list makes liiid[0]
            // throw, so the style must already be listed.
            string styleID = styleid.Substring(0, 11);
            List<string> liiid = UMProductBLL.Instance.LoadSkuIIDList(AliExpressSetting.UNION_MALL_ID, styleID);
            string productID = liiid[0];
            bool bpropsdesc = updateProductDesc(styleid, productID, "detail");

            return bpropsdesc;
        }


        /// <summary>
        /// 更新商品单个字段
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="productID"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        public bool updateProductDesc(string styleID, string productID, string method)
        {
            // The failure text is kept only in this local, so callers see just the boolean result.
            string errm = string.Empty;
            IDictionary<string, string> parameters = new Dictionary<string, String>();
            parameters.Add("productId", productID);
            // The field name is sent under fiedName and its new content under fiedvalue, exactly
            // as spelled here. method is both the API field name and the key that
            // getUpdatevalueByKey switches on.
            parameters.Add("fiedName", method);
            // Any key other than detail produces an empty value, and that empty value is still
            // sent.
            string value = getUpdatevalueByKey(method, styleID);
            parameters.Add("fiedvalue", value);
            string apiname = "param2/1/aliexpress.open/api.editSimpleProductFiled/";
            string errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);

            if (errmessage.Contains("内部服务器错误") || errmessage == "{\"stackTrace\":[]}")
            {
                errm = errmessage;
                return false;
            }
            // One authorization retry: refreshNewToken(true) is called, and the request is sent
            // again with a rebuilt dictionary holding the same three values.
            if (errmessage.Contains("Request need user authorized"))
            {
                parameters = new Dictionary<string, String>();
                parameters.Add("productId", productID);
                parameters.Add("fiedName", method);
                parameters.Add("fiedvalue", value);
                AliExpressAPI.Instance.refreshNewToken(true);
                errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
            }
            if (errmessage.Contains("error_code"))
            {
                errm = errmessage;
                return false;
            }
            else
            {
                // Only the two server-error forms and error_code replies are filtered above, so
                // any other non-JSON text, or JSON without a success field, throws here.
                JObject jo = JObject.Parse(errmessage); ;
                string success = jo["success"].ToString();
                if (success.ToUpper() == "TRUE")
                {
                    return true;
                }
                else
                {
                    errm = errmessage;
                    return false;
                }
            }
        }

        /// <summary>
        /// 获取对应参数名称的内容
        /// </summary>
        /// <param name="key"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public string getUpdatevalueByKey(string key, string param)
        {
            string value = string.Empty;
            // Only the detail key produces content. Other keys fall to the default and return an
            // empty string.
            switch (key)
            {
                case "detail":
                    //产品内页描述
                    {
                        // param is the style code. Its default color decides which color's
                        // description GetHtmlDesc renders for the store.
                        string colrcode = UMProductBLL.Instance.UMProduct_getDFcolor(param);
                        string styleHtml = UMProductBLL.GetHtmlDesc(AliExpressSetting.UNION_MALL_ID, param, colrcode, "");
                        bool exists = false;
                        // Fix-ups run in this order: the font family becomes arial, then single
                        // Chinese size characters become Latin letters, then two attribute-spacing
                        // repairs, then 750px becomes 100%. Replace changes every occurrence in
                        // the page, including ordinary text. For example, 加大 becomes XL, because 加
                        // turns into X before 大 turns into L, and 均码 becomes Fcm.
                        styleHtml = styleHtml.Replace("微软雅黑, 宋体", "arial");
                        styleHtml = styleHtml.Replace("码", "cm");
                        styleHtml = styleHtml.Replace("加", "X");
                        styleHtml = styleHtml.Replace("大", "L");
                        styleHtml = styleHtml.Replace("小", "S");
                        styleHtml = styleHtml.Replace("均", "F");
                        styleHtml = styleHtml.Replace("width=:", "width:");
                        styleHtml = styleHtml.Replace("style=\" ", "style=\"");
                        styleHtml = styleHtml.Replace("750px", "100%");
                        // CheckHtml replaces image links on the matching hosts with uploaded store
                        // copies. Its exists flag is not read here.
                        styleHtml = CheckHtml(styleHtml, ref exists);
                        value = styleHtml;
                        break;
                    }
                default:
                    value = "";
                    break;
            }
            return value;
        }

        /// <summary>
        /// 更新SKU
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public string updateSKUs(string styleID)
        {
            string errm = string.Empty;
            // Needs at least 11 characters. The full styleID, not this prefix, is used later for
            // the category and stock lookups.
            string styleid = styleID.Substring(0, 11);
            List<string> liiid = UMProductBLL.Instance.LoadSkuIIDList(AliExpressSetting.UNION_MALL_ID, styleid);
            // An empty list returns this text. Otherwise the result is errm from editProductSKU:
            // empty on success, and also empty when updateProductSKUs stops at the category or
            // stock check, which only logs.
            if (liiid.Count == 0)
                return "该款式还没有上款";
            string productID = liiid[0];

            updateProductSKUs(styleID, productID, ref errm);

            return errm;
        }
        /// <summary>
        /// 更新SKU
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="productID"></param>
        /// <param name="errm"></param>
        public void updateProductSKUs(string styleID, string productID, ref string errm)
        {
            // Only categoryId and aeopAeProductSKUs of this object are filled and used here.
            ALiExpressProduct.AliExpress item = new ALiExpressProduct.AliExpress();

            //获取pid里面的catid
            string CateID = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(AliExpressSetting.UNION_MALL_ID, styleID);
            // The style's default local category is mapped to a store category row through
            // GetIDandKeyword. Rows[0] throws when no mapping row exists, and a non-numeric CagID
            // fails the TryParse below, which logs and mails.
            System.Data.DataTable dt = UnionMallBll.UMProductBLL.Instance.GetIDandKeyword("AliExpress", CateID);
            CateID = dt.Rows[0]["CagID"].ToString();
            if (!int.TryParse(CateID, out item.categoryId))
            {
                Log(styleID + "没有选择" + AliExpressSetting.UNION_MALL_NAME + "Category", "F");
                SendMail("速卖通 更新商品" + styleID + "时出错：", styleID + "没有选择" + AliExpressSetting.UNION_MALL_NAME + "Category");
            }
            else
            {
                //获取库存
                System.Data.DataSet invyds = new System.Data.DataSet();
                // Expects three tables, in order: the style's colors, its sizes and per-SKU stock.
                // Fewer tables, or no color rows, only logs, and the SKU list on the store stays
                // as it was.
                invyds = UnionMallBll.UMPropertyBLL.Instance.GetALIEXPRESSProductProps(styleID);
                if (invyds.Tables.Count < 3 || invyds.Tables[0].Rows.Count == 0)
                {
                    Log(styleID + "没有" + AliExpressSetting.UNION_MALL_NAME + "库存");
                }
                else
                {
                    DataTable colrdt = invyds.Tables[0];
                    DataTable sizedt = invyds.Tables[1];
                    DataTable invydt = invyds.Tables[2];

                    //生成sku
                    string skus = GenSalesProperty(item.categoryId.ToString(), colrdt, sizedt, invydt);
                    //失败的话，重新生成
                    int i = 1;
                    // GenSalesProperty returns an empty string when the category's color and size
                    // attributes cannot be read or when no SKU has at least 5 in stock. While the
                    // result stays empty it is called up to five more times with the same tables.
                    while (i <= 5)
                    {
                        if (skus != "")
                            break;
                        skus = GenSalesProperty(item.categoryId.ToString(), colrdt, sizedt, invydt);
                        i++;
                    }

                    item.aeopAeProductSKUs = skus;

                    // errm, passed by reference, carries the reply text back to updateSKUs when
                    // the edit is refused. The boolean result is not used here.
                    bool issixses = editProductSKU(productID, item.aeopAeProductSKUs, ref errm);
                }
            }
        }


        /// <summary>
        /// Replaces a product's SKU list through api.editProductCidAttIdSku. Returns false with msg
        /// set to the reply for an internal-server-error text, an empty stackTrace reply, or any
        /// reply containing error_code. An authorization request gets one token refresh and one
        /// resend. Any other reply counts as success without being parsed.
        /// </summary>
        public bool editProductSKU(string productId, string productSkus, ref string msg)
        {
            IDictionary<string, string> parameters = new Dictionary<string, String>();
            parameters.Add("productId", productId);
            parameters.Add("productSkus", productSkus);
            string apiname = "param2/1/aliexpress.open/api.editProductCidAttIdSku/";
            string errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
            if (errmessage.Contains("内部服务器错误") || errmessage == "{\"stackTrace\":[]}")
            {
                msg = errmessage;
                return false;
            }
            if (errmessage.Contains("Request need user authorized"))
            {
                parameters = new Dictionary<string, String>();
                parameters.Add("productId", productId);
                parameters.Add("productSkus", productSkus);
                AliExpressAPI.Instance.refreshNewToken(true);
                errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
            }
            if (errmessage.Contains("error_code"))
            {
                msg = errmessage;
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// 更新库存
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateOnhand(string styleID)
        {
            // The shared error is reset for every style, so a previous style's failure does not
            // carry over into this run.
            error = new ErrMsg();

            // ISSERVER = Y selects the stock-only path UpdateOnhand_new, whose message is dropped.
            // Any other value, or a missing key (caught as N), runs updateInvy, which re-sends the
            // whole product with freshly built SKUs.
            string isServer = "N";
            try
            {
                isServer = System.Configuration.ConfigurationManager.AppSettings["ISSERVER"].ToString();
            }
            catch (Exception)
            {
                isServer = "N";
            }
            if (isServer == "Y")
            {
                string Message = string.Empty;
                UpdateOnhand_new(styleID, ref Message);

            }
            else
            {
                updateInvy(styleID);
            }
        }

        /// <summary>
        /// Styles that GetSku already links to store products are re-sent through updateInvy for
        /// each product id. Only a style with no link is posted as a new product.
        /// </summary>
        public void UploadProduct(string styleID)
        {
            UploadNewProduct(styleID);
        }

        /// <summary>
        /// 下载款式
        /// </summary>
        public void DownloadSku()
        {
            // Runs the full JST mapping scan. The ALL argument is passed along but not used by
            // that overload.
            DownloadSku("ALL");
        }

        public void UpdateCategory(string styleID)
        {
            // styleID is not used; every call walks the fixed root category trees again.
            downloadAllCatg();
        }

        public void UpdateProperties(string styleID)
        {
            // styleID is not used; every call re-imports attributes for every visible non-root
            // category.
            GetNormalProp();
        }


        public string GetHtml(string styleID)
        {
            // strsql is handed to GetDBData as the command text. Each row pairs a local code
            // (GIOSKU) with a store product id (AliSKU), and updateProductHtml re-renders that
            // product's description. styleID is not used, and the return value is always an empty
            // string.
            string strsql = "AliexpressSKU";
            DataTable dt = Tiger.Common.DBClient.GetDBData(strsql, constring).Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                string giosku = dr["GIOSKU"].ToString();
                string alisku = dr["AliSKU"].ToString();
                updateProductHtml(giosku, alisku);
            }


            return "";
        }

        /// <summary>
        /// Probes the API with a child-category query. A reply whose text contains 401 forces a
        /// refresh with refreshNewToken(true), and refreshNewToken(false) is called afterwards on
        /// every path.
        /// </summary>
        private void CheckAPItoken()
        {
            IDictionary<string, string> parameters = new Dictionary<string, String>();
            parameters.Add("cateId", "311");
            string apiname = "param2/1/aliexpress.open/api.getChildrenPostCategoryById/";
            string errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);

            // This is a plain substring test, so 401 appearing anywhere in the reply text also
            // triggers the forced refresh.
            if (errmessage.Contains("401"))//token过期，自动刷新
            {
                AliExpressAPI.Instance.refreshNewToken(true);
            }
            AliExpressAPI.Instance.refreshNewToken(false);
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal built with
        /// string.Format. For example, O'Neil becomes O''Neil. A null value stays null, and
        /// string.Format renders it as an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Walks the store category tree below parentCateID depth first. A non-leaf node's children
        /// are fetched and stored before the node itself. Each node is saved twice: through
        /// InsertCategory with ids cut to their last 8 characters, and through the
        /// Um_ALIEXPRESS_DownLoadCategory procedure with the full id, the English name and the cut
        /// id.
        /// </summary>
        private void downloadCatg(string parentCateID)
        {

            // Runs before each child-list request, and the recursion makes one request per node
            // whose children are fetched.
            CheckAPItoken();

            IDictionary<string, string> parameters = new Dictionary<string, String>();
            parameters.Add("cateId", parentCateID);
            string apiname = "param2/1/aliexpress.open/api.getChildrenPostCategoryById/";
            string errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
            // A reply that is not JSON throws here. A JSON reply without aeopPostCategoryList ends
            // this branch without a log.
            JObject jop = JObject.Parse(errmessage);
            JArray jar = (JArray)jop["aeopPostCategoryList"];
            if (jar == null) return;

            for (int n = 0; n < jar.Count; n++)
            {
                string ali_cateid = Tools.Instance.Analysis(jar[n]["id"].ToString()).Trim();
                JObject jocateid = JObject.Parse(jar[n]["names"].ToString());
                string ali_catecn = Tools.Instance.Analysis(jocateid["zh"].ToString());
                string ali_cateen = Tools.Instance.Analysis(jocateid["en"].ToString());
                // The English name goes into the SQL text without SqlText, so its apostrophes are
                // removed instead of escaped. For example, Women's Dresses becomes Women Dresses,
                // and a lone apostrophe is dropped.
                ali_cateen = ali_cateen.Replace("'s", "").Replace("'", "");
                bool isleaf = Tools.Instance.Analysis(jar[n]["isleaf"].ToString().ToUpper()) == "TRUE";
                //查找子节点
                if (!isleaf)
                {
                    downloadCatg(ali_cateid);
                }

                string sCateID = ali_cateid;
                string sParentID = parentCateID;
                // Ids longer than 8 characters keep only their last 8 for the local tables; for
                // example, 123456789 becomes 23456789. The parent id is cut the same way, so the
                // stored parent links match the stored ids.
                if (ali_cateid.Length > 8)
                    sCateID = ali_cateid.Substring(ali_cateid.Length - 8, 8);
                if (sParentID.Length > 8)
                    sParentID = sParentID.Substring(sParentID.Length - 8, 8);

                UMCategoryBLL.Instance.InsertCategory(AliExpressSetting.UNION_MALL_ID, sCateID, ali_catecn, 0, false, sParentID);


                string sql = "Um_ALIEXPRESS_DownLoadCategory '{0}','{1}','{2}'";
                // Only the two ids go through SqlText. The English name relies on the apostrophe
                // removal above.
                sql = string.Format(sql, SqlText(ali_cateid), ali_cateen, SqlText(sCateID));
                Tiger.Common.DBClient.NonQuery(sql, constring);
            }
        }


        private void downloadAllCatg()
        {
            // The roots are walked one after another, and each call stores the whole subtree below
            // its root.
            downloadCatg("200000343"); // 女装
            downloadCatg("200000297"); // 男装
            downloadCatg("311");	   // 鞋子
            downloadCatg("200000345"); // 配饰
        }

        private void GetNormalProp()
        {
            // GetCategory is called with 0. Its rows carry the stored, possibly shortened category
            // id plus the ucvisb and IsRoot flags read below.
            UnionMallEntity.UMProductDS.UMCategoryDataTable catedt = UnionMallBll.UMCategoryBLL.Instance.GetCategory(AliExpressSetting.UNION_MALL_ID, 0);
            foreach (UnionMallEntity.UMProductDS.UMCategoryRow cate in catedt.Rows)
            {
                string old_cid = cate["CategoryID"].ToString();
                // Categories flagged ucvisb = N and root categories are skipped, so attributes are
                // fetched only for visible non-root categories.
                if (cate["ucvisb"].ToString() == "N")
                    continue;
                if (cate["IsRoot"].ToString() == "Y")
                    continue;
                // The stored id is turned back into the store's category id by the SQL function
                // before the attribute request is sent.
                string cid = ChangeCatgID(old_cid);

                PropertiesAdd(cid);
            }
        }

        /// <summary>
        /// Imports a category's non-SKU attributes, those whose sku flag is false, together with
        /// their option values, into the local property tables. An English name is added to eslres1
        /// only when no EN row exists for the key. Attributes with sku true are not stored here;
        /// GetsalesProperties reads them from the API whenever SKUs are built.
        /// </summary>
        private void PropertiesAdd(string cid)
        {
            CheckAPItoken();

            IDictionary<string, string> parameters = new Dictionary<string, String>();
            parameters.Add("cateId", cid);
            string apiname = "param2/1/aliexpress.open/api.getAttributesResultByCateId/";
            string errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
            // A reply without the text attributes, such as an error, skips this category without a
            // log.
            if (!errmessage.Contains("attributes")) return;
            JObject jop = JObject.Parse(errmessage);

            JArray jar = (JArray)jop["attributes"];
            for (int n = 0; n < jar.Count; n++)
            {
                string Sku = Tools.Instance.Analysis(jar[n]["sku"].ToString());
                if (Sku.ToLower() == "false")
                {
                    string ali_propid = Tools.Instance.Analysis(jar[n]["id"].ToString());
                    JObject jo = JObject.Parse(jar[n]["names"].ToString());
                    string propcn = Tools.Instance.Analysis(jo["zh"].ToString());
                    string propen = Tools.Instance.Analysis(jo["en"].ToString());
                    propen = propen.Replace("'s", "").Replace("'", "");
                    bool isReq = Tools.Instance.Analysis(jar[n]["required"].ToString()) == "true";
                    string showtype = Tools.Instance.Analysis(jar[n]["attributeShowTypeValue"].ToString());
                    // Show types map to local property types: list_box and radio give 1, check_box
                    // gives 2, and every other show type gives 4.
                    int ptype;
                    if (showtype == "list_box" || showtype == "radio")
                        ptype = 1;
                    else if (showtype == "check_box")
                        ptype = 2;
                    else
                        ptype = 4;

                    // Shortened to the last 8 characters, matching how downloadCatg stored the
                    // category, so the properties attach to the stored category row.
                    string sCateID = cid;
                    if (cid.Length > 8)
                        sCateID = cid.Substring(cid.Length - 8, 8);

                    UMPropertyBLL.Instance.InsertProperty(AliExpressSetting.UNION_MALL_ID, sCateID, ali_propid, propcn, "", isReq, false, false, ptype, false, 0, "");
                    //加入属性英文翻译
                    string strsql = "if not exists( select * from eslres1 where lrlkey = 'ALIEXPRESS_PROPERTY_NAME_' + '{0}' and  lriden = 'EN') insert eslres1(lriden,lrlkey,lrlval) values('EN','ALIEXPRESS_PROPERTY_NAME_'+'{0}','{1}')";
                    // The insert is guarded by if not exists, so a re-import keeps the first
                    // English text stored for a key. The id passes through SqlText, while the
                    // English name only had its apostrophes removed.
                    strsql = string.Format(strsql, SqlText(ali_propid), propen);
                    Tiger.Common.DBClient.NonQuery(strsql, constring);

                    //导入属性选项值
                    JArray jarval = (JArray)jar[n]["values"];
                    // Option values are imported only for attributes that carry a values array.
                    // Each option gets the same guarded English translation row, under a separate
                    // key prefix.
                    if (jarval != null)
                    {
                        for (int v = 0; v < jarval.Count; v++)
                        {
                            string rval = Tools.Instance.Analysis(jarval[v]["id"].ToString());
                            JObject joval = JObject.Parse(jarval[v]["names"].ToString());
                            string rvalcn = Tools.Instance.Analysis(joval["zh"].ToString());
                            string rvalen = Tools.Instance.Analysis(joval["en"].ToString());
                            rvalen = rvalen.Replace("'s", "").Replace("'", "");
                            // Option rows are keyed by the shortened category id, the attribute id
                            // and the option id, matching the attribute row inserted above.
                            UMPropertyBLL.Instance.InsertPropValue(AliExpressSetting.UNION_MALL_ID, sCateID, ali_propid, rval, rvalcn, "", false, "N", 0, 0);
                            //导入属性选项的英文翻译
                            strsql = "if not exists( select * from eslres1 where lrlkey = 'ALIEXPRESS_PROPERTYOPTION_NAME_' + '{0}' and  lriden = 'EN') insert eslres1(lriden,lrlkey,lrlval) values('EN','ALIEXPRESS_PROPERTYOPTION_NAME_'+'{0}','{1}')";
                            strsql = string.Format(strsql, SqlText(rval), rvalen);
                            Tiger.Common.DBClient.NonQuery(strsql, constring);
                        }
                    }

                }
            }
        }


        private void postAeProduct()
        {
            IDictionary<string, string> parameters = new Dictionary<string, String>();
            parameters.Add("templateId", "-1");
            string apiname = "param2/1/aliexpress.open/api.queryPromiseTemplateById/";
            string errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
        }

        private void getFreightSettingByTemplateQuery()
        {
            IDictionary<string, string> parameters = new Dictionary<string, String>();
            parameters.Add("templateId", "100170741");
            string apiname = "param2/1/aliexpress.open/api.getFreightSettingByTemplateQuery/";
            string errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
        }


        private string ChangeCatgID(string CatgID)
        {
            // The id is quoted through SqlText, and the function's single scalar result is
            // returned as text.
            string sql = "select dbo.fn_ALIEXPRESS_ChangeCatgID('{0}')";
            sql = string.Format(sql, SqlText(CatgID));
            string ret = Tiger.Common.DBClient.GetScalar(sql, constring).ToString();
            return ret;
        }

        private void UploadNewProduct(string styleID)
        {
            // Resets the shared error. When GetSku lists store product ids (ukusku) for the style,
            // each one is refreshed through updateInvy. Only a style with no ids is posted as a
            // new product, through the two-argument overload with an empty id.
            error = new ErrMsg();

            DataTable jschkdt = UnionMallBll.UMProductBLL.Instance.GetSku(AliExpressSetting.UNION_MALL_ID, styleID);
            if (jschkdt.Rows.Count > 0)
            {
                foreach (DataRow item in jschkdt.Rows)
                {
                    string key = item["ukusku"].ToString().Trim();

                    updateInvy(styleID, key);
                }
            }
            else
                UploadNewProduct(styleID, "");
        }

        /// <summary>
        /// 新增商品
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="productId"></param>
        private void UploadNewProduct(string styleID, string productId)
        {
            // Fields not set below keep the class defaults and are sent as they are, for example
            // promiseTemplateId 0, isImageDynamic true, packageType false and wsValidNum 30.
            ALiExpressProduct.AliExpress item = new ALiExpressProduct.AliExpress();

            // Checks the token once before the many API calls that build and post the product.
            CheckAPItoken();

            string curcolor = string.Empty;
            curcolor = UnionMallBll.UMProductBLL.Instance.UMProduct_getDFcolor(styleID);

            // The description, the mobile pictures and the main photos are all chosen by the
            // default color, so a style without one stops here with a log and a mail.
            if (curcolor == "")
            {
                Log(styleID + "没有选择" + AliExpressSetting.UNION_MALL_NAME + " 默认颜色","F");
                SendMail("速卖通 更新商品" + styleID + "时出错：", styleID + "没有选择" + AliExpressSetting.UNION_MALL_NAME + " 默认颜色");
            }
            else
            {
                UnionMallSync.MALLHTML.WS tws = new UnionMallSync.MALLHTML.WS();
                string styleHtml = UMProductBLL.GetHtmlDesc(AliExpressSetting.UNION_MALL_ID, styleID, curcolor, "");

                bool exists = false;
                // Same fix-ups as getUpdatevalueByKey, in the same order, so new listings and
                // detail refreshes render alike.
                styleHtml = styleHtml.Replace("微软雅黑, 宋体", "arial");
                styleHtml = styleHtml.Replace("码", "cm");
                styleHtml = styleHtml.Replace("加", "X");
                styleHtml = styleHtml.Replace("大", "L");
                styleHtml = styleHtml.Replace("小", "S");
                styleHtml = styleHtml.Replace("均", "F");
                styleHtml = styleHtml.Replace("width=:", "width:");
                styleHtml = styleHtml.Replace("style=\" ", "style=\"");
                styleHtml = styleHtml.Replace("750px", "100%");
                styleHtml = CheckHtml(styleHtml, ref exists);
                item.detail = styleHtml;
                item.deliveryTime = 5;



                // The mobile description comes back as image file paths joined by '|'. Empty
                // segments are skipped, and each path is uploaded, with up to three attempts per
                // file.
                string styleHtmlMobile = UMProductBLL.GetHtmlDesc(AliExpressSetting.UNION_MALL_ID + "_MOBILE", styleID, curcolor, "");

                string[] arrhtml = styleHtmlMobile.Split('|');
                List<string> arrpic = new List<string>();
                foreach (string shtml in arrhtml)
                {
                    if (shtml.Length == 0)
                    {
                        continue;
                    }
                    System.IO.FileInfo fi = new System.IO.FileInfo(shtml);
                    bool relbool = false;
                    int numy = 0;
                    string retur_value = "";

                    // An attempt counts as a success when UploadImage returns any non-empty text,
                    // even an error reply; only empty results are retried. UploadImage itself
                    // makes up to six calls, so one file can be sent up to 18 times.
                    while (!relbool && numy < 3)
                    {
                        retur_value = this.UploadImage(shtml, fi.Name);

                        if (retur_value.Length > 0)
                        {
                            relbool = true;
                        }
                        else
                        {
                            numy++;
                        }
                    }

                    if (retur_value.Length > 0)
                        arrpic.Add(retur_value);
                }
                //源信息
                string strjson = string.Empty;
                // Doubled braces are literal JSON braces in string.Format. Each upload reply
                // supplies height, url and width, and targetUrl is left empty.
                string jsonConten = "{{\"height\":{0},\"imgUrl\":\"{1}\",\"width\":{2},\"targetUrl\":\"{3}\"}}";

                foreach (string jostr in arrpic)
                {

                    // Every collected reply is parsed as JSON, so a non-empty reply that is not
                    // JSON throws here and stops the post.
                    JObject jo = JObject.Parse(jostr);
                    string jsoninfo = string.Format(jsonConten, jo["height"].ToString(), jo["url"].ToString(), jo["width"].ToString(), "");
                    strjson += jsoninfo;
                    strjson += ",";
                }
                // The trailing comma is trimmed, then the list is wrapped as one single-column
                // image block. With no images the result is {"mobileDetail":[{"col": 1,"images":
                // [],"type": "image"}]}.
                if (strjson.Length > 0)
                    strjson = strjson.Substring(0, strjson.Length - 1);
                strjson = "[{\"col\": 1,\"images\": [" + strjson + "],\"type\": \"image\"}]";
                strjson = "{\"mobileDetail\":" + strjson + "}";
                item.mobileDetail = strjson;

                // Same category mapping as updateProductSKUs. dt is kept because its KeyWord
                // column is used for the keyword further down.
                string CateID = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(AliExpressSetting.UNION_MALL_ID, styleID);
                System.Data.DataTable dt = UnionMallBll.UMProductBLL.Instance.GetIDandKeyword("AliExpress", CateID);
                CateID = dt.Rows[0]["CagID"].ToString();
                if (!int.TryParse(CateID, out item.categoryId))
                {
                    Log(styleID + "没有选择" + AliExpressSetting.UNION_MALL_NAME + "Category", "F");
                    SendMail("速卖通 更新商品" + styleID + "时出错：", styleID + "没有选择" + AliExpressSetting.UNION_MALL_NAME + "Category");
                }
                else
                {
                    List<KeyValuePair<string, string>> newSKU = new List<KeyValuePair<string, string>>();

                    List<KeyValuePair<string, string>> sortSKU = new List<KeyValuePair<string, string>>();


                    string pic, freigth;
                    string sizeKey = string.Empty;

                    //获取catid对应的属性添加到产品中

                    string productProperty = string.Empty;

                    // This overload returns the style's chosen attribute values. GenProperty turns
                    // them into the attribute JSON array for the store category, always including
                    // an attribute 2 entry.
                    DataTable ProductProps = UnionMallBll.UMPropertyBLL.Instance.GetALIEXPRESSProductProps(styleID, AliExpressSetting.UNION_MALL_ID);
                    item.aeopAeProductPropertys = GenProperty(ProductProps, CateID);
                    // When the style has a 型号 attribute, its value replaces the style code as the
                    // key saved with the new product id.
                    DataRow[] drmax = ProductProps.Select("prprop = '型号'");
                    string styleDesc = styleID;
                    if (drmax.Length != 0)
                    {
                        styleDesc = drmax[0]["proptn"].ToString();
                    }

                    //加载库存
                    System.Data.DataSet invyds = new System.Data.DataSet();
                    // This overload returns three tables (colors, sizes, per-SKU stock), which
                    // GenSalesProperty consumes below.
                    invyds = UnionMallBll.UMPropertyBLL.Instance.GetALIEXPRESSProductProps(styleID);
                    if (invyds.Tables.Count < 3 || invyds.Tables[0].Rows.Count < 1)
                    {
                        Log(styleID + "没有" + AliExpressSetting.UNION_MALL_NAME + "库存","F");
                        SendMail("速卖通 更新商品" + styleID + "时出错：", styleID + "没有" + AliExpressSetting.UNION_MALL_NAME + "库存");
                    }
                    else
                    {
                        DataTable colrdt = invyds.Tables[0];
                        DataTable sizedt = invyds.Tables[1];
                        DataTable invydt = invyds.Tables[2];

                        //生成sku
                        string skus = GenSalesProperty(CateID, colrdt, sizedt, invydt);
                        // Line breaks are removed from the SKU JSON before it is sent.
                        if (skus.Contains("\r\n"))
                            skus = skus.Replace("\r\n", "");
                        // Empty means the category has neither a color nor a size sale attribute,
                        // or no SKU has at least 5 in stock. Both cases are reported as missing
                        // color and size choices.
                        if (skus == "")
                        {
                            Log(styleID + "没有选择" + AliExpressSetting.UNION_MALL_NAME + "选择颜色尺码属性","F");
                            SendMail("速卖通 更新商品" + styleID + "时出错：", styleID + "后台没有选择" + AliExpressSetting.UNION_MALL_NAME + "颜色尺码属性");


                        }
                        else
                        {
                            item.aeopAeProductSKUs = skus;

                            // An empty title stops the post with a log and a mail. No product is
                            // created without it.
                            item.subject = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(AliExpressSetting.UNION_MALL_ID, styleID, 0, 0);
                            if (string.IsNullOrEmpty(item.subject))
                            {
                                Log(styleID + "没有选择" + AliExpressSetting.UNION_MALL_NAME + "Name", "F");
                                SendMail("速卖通 更新商品" + styleID + "时出错：", styleID + "EO没有填写" + AliExpressSetting.UNION_MALL_NAME + "英文商品名称");
                            }
                            else
                            {
                                // The keyword comes from the same category mapping row that
                                // supplied the store category.
                                item.keyword = dt.Rows[0]["KeyWord"].ToString();
                                
                                // The style price is formatted with two decimals in the current
                                // culture; for example, 129.5 is sent as 129.50. GenSalesProperty
                                // gives every SKU this same price.
                                item.productPrice = UnionMallBll.UMProductBLL.Instance.GetstylePrice(AliExpressSetting.UNION_MALL_ID, styleID).ToString("f2");
                                item.freightTemplateId = "228777361";


                                // Asks genPhotobyColor for up to five main photos of the default
                                // color. It returns their uploaded URLs joined by ';'.
                                item.imageURLs = genPhotobyColor(curcolor, styleID, 5);

                                item.productUnit = "100000015";
                                DataTable freigh = UnionMallBll.UMProductBLL.Instance.GetPackageSize(AliExpressSetting.UNION_MALL_ID, styleID);
                                // Package size comes from the first GetPackageSize row. Each
                                // column must convert to an int, and an empty table throws at
                                // Rows[0].
                                item.packageLength = Convert.ToInt32(freigh.Rows[0]["slength"]);
                                item.packageWidth = Convert.ToInt32(freigh.Rows[0]["swidth"]);
                                item.packageHeight = Convert.ToInt32(freigh.Rows[0]["sheight"]);
                                //包装尺寸上限
                                if (item.packageLength > 47) item.packageLength = 47;
                                // Each dimension is capped on its own: for example, 60 x 40 x 5 is
                                // sent as 47 x 37 x 3, and values under the caps pass unchanged.
                                if (item.packageWidth > 37) item.packageWidth = 37;
                                if (item.packageHeight > 3) item.packageHeight = 3;
                                item.grossWeight = freigh.Rows[0]["sgrossweight"].ToString();
                                // Fixed bulk settings are sent with every new listing: bulkOrder 3
                                // and bulkDiscount 5.
                                item.bulkOrder = 3;
                                item.bulkDiscount = 5;

                                #region 调用增改的API
                                string errmessage = string.Empty;
                                // Every field is sent as a string. categoryId is the parsed store
                                // category, and the attribute and SKU JSON built above go in as
                                // text.
                                IDictionary<string, string> parameters = new Dictionary<string, String>();
                                parameters.Add("detail", item.detail);
                                parameters.Add("mobileDetail", item.mobileDetail);
                                parameters.Add("aeopAeProductSKUs", item.aeopAeProductSKUs);
                                parameters.Add("deliveryTime", item.deliveryTime.ToString());
                                parameters.Add("promiseTemplateId", item.promiseTemplateId.ToString());
                                parameters.Add("categoryId", item.categoryId.ToString());
                                parameters.Add("subject", item.subject);
                                parameters.Add("keyword", item.keyword);
                                parameters.Add("productPrice", item.productPrice);
                                parameters.Add("freightTemplateId", item.freightTemplateId);
                                parameters.Add("isImageDynamic", item.isImageDynamic);
                                parameters.Add("imageURLs", item.imageURLs);
                                parameters.Add("productUnit", item.productUnit);
                                parameters.Add("packageType", item.packageType);
                                parameters.Add("packageLength", item.packageLength.ToString());
                                parameters.Add("packageWidth", item.packageWidth.ToString());
                                parameters.Add("packageHeight", item.packageHeight.ToString());
                                parameters.Add("grossWeight", item.grossWeight.ToString());
                                parameters.Add("aeopAeProductPropertys", item.aeopAeProductPropertys.ToString());
                                parameters.Add("wsValidNum", item.wsValidNum.ToString());
                                parameters.Add("bulkOrder", item.bulkOrder.ToString());
                                parameters.Add("bulkDiscount", item.bulkDiscount.ToString());
                                parameters.Add("src", "isv");
                                string productMethod = "param2/1/aliexpress.open/api.postAeProduct/";
                                //已上款过的情况
                                if (productId.Trim() != "")
                                {
                                    // A non-empty product id switches the call to editAeProduct
                                    // and adds productId. The one-argument overload passes an
                                    // empty id, so its calls post new products.
                                    productMethod = "param2/1/aliexpress.open/api.editAeProduct/";
                                    parameters.Add("productId", productId);
                                }
                                string re = string.Empty;
                                int i1 = 0;
                                bool b = false;
                                // At most two attempts. A reply counts as a success only if its
                                // text contains productId. An exception from apiclick is swallowed
                                // and counted as an attempt.
                                while (!b && i1 < 2)
                                {
                                    try
                                    {
                                        re = AliExpressAPI.Instance.apiclick(productMethod, parameters);
                                        if (re.Contains("productId"))
                                        {
                                            b = true;
                                        }
                                        else
                                        {
                                            i1++;
                                        }
                                    }
                                    catch
                                    {
                                        b = false;
                                        i1++;
                                    }
                                }
                                // On success the new product id is read from the reply and saved
                                // against styleDesc, which is the 型号 value or the style code.
                                if (re.Contains("productId"))
                                {
                                    #region 返回产品ID
                                    JObject jo = JObject.Parse(re);
                                    productId = Tools.Instance.Analysis(jo["productId"].ToString());
                                    UnionMallBll.UMProductBLL.Instance.SaveStyleOutID(AliExpressSetting.UNION_MALL_ID, "", styleDesc, productId);
                                    #endregion
                                }
                                else
                                {
                                    // On failure the reply is expected to be JSON carrying
                                    // error_message. That text is copied into the shared error for
                                    // the caller to read.
                                    error.IsError = true;
                                    JObject jo = JObject.Parse(re);
                                    error.ErrMessage = jo["error_message"].ToString();
                                }
                                #endregion
                            }
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Builds the JSON array of SKUs for a product. It loads the category's color and size sale
        /// attributes and gives each local color and size a distinct store value id: by name where
        /// possible, otherwise the first unused one. It then writes one object per stock row with
        /// price, stock, an on-sale flag, property ids, a color picture and skuCode. Returns an
        /// empty string when the category has neither attribute, or when no row has at least 5 in
        /// stock.
        /// </summary>
        private string GenSalesProperty(string cateID, DataTable _colrdt, DataTable _sizedt, DataTable _invydt)
        {
            bool isSKUOnline = false;//判断这款是否能够上架
            string ret = string.Empty;
            List<KeyValuePair<string, string>> colorIDs = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> sizeIDs = new List<KeyValuePair<string, string>>();
            //颜色属性ID
            string selectcolorid = string.Empty;
            //尺码属性ID
            string selectsizeid = string.Empty;
            GetsalesProperties(cateID, ref colorIDs, ref sizeIDs, ref selectcolorid, ref selectsizeid);
            // GetsalesProperties clears both ids first, so an unreadable attribute reply also ends
            // up here and yields an empty string.
            if (selectcolorid == "" && selectsizeid == "")
                ret = "";
            else
            {
                List<KeyValuePair<string, string>> colorvidIDs = new List<KeyValuePair<string, string>>();
                List<KeyValuePair<string, string>> sizevidIDs = new List<KeyValuePair<string, string>>();
                // First pass: a store color whose Chinese name contains the local name (tcsname)
                // is taken, unless another local color already holds it. Second pass: a color
                // still unmatched takes the first unused store value. For example, local 红 matches
                // 酒红色 if that value comes first. An empty local name matches any value. Once the
                // store values run out, later colors stay unmapped and their stock rows are
                // skipped below.
                foreach (DataRow item in _colrdt.Rows)
                {
                    string crcode = item["tcolor"].ToString();
                    string crname = item["tcsname"].ToString();
                    //颜色属性里面的颜色对应
                    KeyValuePair<string, string> kvp = new KeyValuePair<string, string>();
                    foreach (KeyValuePair<string, string> colorID in colorIDs)
                    {

                        if (colorID.Value.Contains(crname))
                        {
                            kvp = colorvidIDs.Find(p => p.Value == colorID.Key);
                            // KeyValuePair is a struct, so Find returns the default pair with a
                            // null Key when nothing matches. A null Key is the not-found test used
                            // throughout this method.
                            if (kvp.Key == null)
                            {
                                colorvidIDs.Add(new KeyValuePair<string, string>(crcode, colorID.Key));
                                break;
                            }
                        }
                    }
                    //如果没有找到对应的相近颜色，取第一个未使用的
                    kvp = colorvidIDs.Find(p => p.Key == crcode);
                    if (kvp.Key == null)
                    {
                        foreach (KeyValuePair<string, string> colorID in colorIDs)
                        {
                            kvp = colorvidIDs.Find(p => p.Value == colorID.Key);
                            if (kvp.Key == null)
                            {
                                colorvidIDs.Add(new KeyValuePair<string, string>(crcode, colorID.Key));
                                break;
                            }
                        }
                    }
                }

                // Sizes match by exact name, not by containment. 均码 is first renamed 单一码. For size
                // attribute 200000463 the local code also goes through getSizeName, so 02 is
                // compared as M. Store names shorter than the local text are skipped. Sizes left
                // unmatched take the first unused store value, as colors do.
                foreach (DataRow item in _sizedt.Rows)
                {
                    string crcode = item["tsize"].ToString();
                    string sizecode = item["tsizecode"].ToString();
                    //特殊尺码匹配
                    if (sizecode == "均码")
                        sizecode = "单一码";
                    // Only this size attribute id compares by letter sizes. Other categories
                    // compare the raw local size text against the store's Chinese names.
                    if (selectsizeid == "200000463")
                        sizecode = getSizeName(sizecode.Trim());
                    int ischar = sizecode.Trim().Length;
                    //尺码属性里面的尺码对应

                    KeyValuePair<string, string> kvp = new KeyValuePair<string, string>();
                    foreach (KeyValuePair<string, string> sizeID in sizeIDs)
                    {
                        string acsizecode = sizeID.Value.Trim();
                        if (acsizecode.Length < ischar)
                            continue;
                        if (acsizecode == sizecode)
                        {
                            kvp = sizevidIDs.Find(p => p.Value == sizeID.Key);
                            if (kvp.Key == null)
                            {
                                sizevidIDs.Add(new KeyValuePair<string, string>(crcode, sizeID.Key));
                                break;
                            }
                        }
                    }
                    kvp = sizevidIDs.Find(p => p.Key == crcode);
                    if (kvp.Key == null)
                    {
                        foreach (KeyValuePair<string, string> sizeID in sizeIDs)
                        {
                            kvp = sizevidIDs.Find(p => p.Value == sizeID.Key);
                            if (kvp.Key == null)
                            {
                                sizevidIDs.Add(new KeyValuePair<string, string>(crcode, sizeID.Key));
                                break;
                            }
                        }
                    }
                }
                // Caches the uploaded picture URL per color code, so each color's photo is
                // uploaded once even when several sizes share it.
                List<KeyValuePair<string, string>> cphoto = new List<KeyValuePair<string, string>>();
                List<string> colorselectcode = new List<string>();
                List<string> sizeselectcode = new List<string>();
                // Needs at least one stock row, or Rows[0] throws. One price, looked up by the
                // first row's 11-character style prefix, is used for every SKU.
                string curstyle = _invydt.Rows[0]["tsku"].ToString().Substring(0, 11);

                string p_price = UnionMallBll.UMProductBLL.Instance.GetstylePrice(AliExpressSetting.UNION_MALL_ID, curstyle).ToString("f2");
                foreach (DataRow item in _invydt.Rows)
                {
                    string cursku = item["tsku"].ToString();
                    string curstylecode = cursku.Substring(0, 11);
                    string p_pricesn = p_price;
                    string p_invy = item["invy"].ToString();
                    // A SKU counts as on sale only with 5 or more in stock. For example, invy 4
                    // sends skuStock false with ipmSkuStock 4, while invy 5 sends true. invy must
                    // be an integer, or Convert.ToInt32 throws.
                    string p_invyonline = Convert.ToInt32(p_invy) >= 5 ? "true" : "false"; 
                    string colorcode = item["skucolor"].ToString();
                    string sizecode = item["skusize"].ToString();
                    string skuImage = string.Empty;
                    string skuSize = string.Empty;
                    string sizeVid = string.Empty;
                    // Fragments are assembled as text, so their order and commas matter: price,
                    // stock count, on-sale flag, then aeopSKUProperty, then skuCode last with no
                    // comma. Values are inserted without JSON escaping.
                    string skuCode = "\"skuCode\":\"" + cursku + "\"";
                    string p_tag_price = "\"skuPrice\":\"" + p_pricesn + "\",";
                    string p_invystate = "\"skuStock\":" + p_invyonline + ",";
                    string p_invysum = "\"ipmSkuStock\":" + p_invy + ",";

                    // This is set before the color check below, so a row later skipped for lack of
                    // a color mapping still counts toward the product having stock.
                    if (p_invyonline == "true")
                        isSKUOnline = true;
                    DataRow[] dr = _colrdt.Select("tcolor ='" + colorcode + "'");
                    if (dr.Length != 0)
                    {
                        // The color row's tcolordesc becomes the SKU's custom color name
                        // (propertyValueDefinitionName) in the JSON below.
                        skuImage = dr[0]["tcolordesc"].ToString();
                        KeyValuePair<string, string> kvp = cphoto.Find(p => p.Key == colorcode);
                        if (kvp.Key != null)
                            sizeVid = kvp.Value;
                        else
                        {
                            // sizeVid holds the color photo URL here. With a count of 1,
                            // genPhotobyColor skips back views and stops after the first
                            // successful front upload, so it returns at most one URL.
                            sizeVid = genPhotobyColor(colorcode, curstylecode, 1);
                            cphoto.Add(new KeyValuePair<string, string>(colorcode, sizeVid));
                        }
                    }

                    dr = _sizedt.Select("tsize ='" + sizecode + "'");
                    if (dr.Length != 0)
                        skuSize = dr[0]["tsizecode"].ToString().Trim();
                    string tempStr = string.Empty;
                    KeyValuePair<string, string> kvpCorlor = colorvidIDs.Find(p => p.Key == colorcode);

                    if (kvpCorlor.Key != null)
                    {
                        string colorVid = kvpCorlor.Value;
                        // With no size attribute, each SKU instead takes the next store color not
                        // yet used by an earlier SKU, which keeps the SKUs distinct. The mapped
                        // color is kept once every store color is used.
                        if (selectsizeid == "")//没有尺码属性时，每个SKU取不同的颜色
                        {
                            foreach (KeyValuePair<string, string> colorID in colorIDs)
                            {
                                if (!colorselectcode.Contains(colorID.Key))
                                {
                                    colorVid = colorID.Key;
                                    colorselectcode.Add(colorID.Key);
                                    break;
                                }
                            }
                        }
                        string color1 = "{\"skuPropertyId\":" + selectcolorid + ",\"propertyValueId\":" + colorVid + ",\"propertyValueDefinitionName\":\"" + skuImage + "\",\"skuImage\":\"" + sizeVid + "\"},";
                        // The color entry carries the store color value id, the uploaded picture
                        // URL, the local color description and the color attribute id, followed by
                        // a comma that is trimmed below.
                        color1 = "{\"propertyValueId\":" + colorVid + ",\"skuImage\":\"" + sizeVid + "\",\"propertyValueDefinitionName\":\"" + skuImage + "\",\"skuPropertyId\":" + selectcolorid + "},";
                        tempStr += color1;
                        sizeselectcode.Add(kvpCorlor.Key);
                    }
                    else
                    {
                        continue;
                    }
                    // The row's skusize is looked up among the tsize keys stored in sizevidIDs. An
                    // unmapped size leaves only the color entry in the SKU.
                    KeyValuePair<string, string> kvpsize = sizevidIDs.Find(p => p.Key == sizecode);
                    if (kvpsize.Key != null)
                    {
                        string sizeskuId = "{\"propertyValueId\":" + kvpsize.Value + ",\"skuPropertyId\":" + selectsizeid + "},";
                        // For category 200000298 the size entry also carries a custom name, taken
                        // from getSizeName of the local size key.
                        if (cateID == "200000298")
                        {
                            sizeskuId = "{\"propertyValueId\":" + kvpsize.Value + ",\"skuPropertyId\":" + selectsizeid + ",\"propertyValueDefinitionName\":\"" + getSizeName(kvpsize.Key) + "\"},";
                        }
                        tempStr += sizeskuId;
                    }

                    // Drops the comma after the last property entry, then wraps the entries as the
                    // aeopSKUProperty array.
                    if (tempStr.Length > 0)
                        tempStr = tempStr.Substring(0, tempStr.Length - 1);
                    tempStr = "\"aeopSKUProperty\":[" + tempStr + "],";

                    string retstring = string.Empty;
                    // One SKU comes out as, for example,
                    // {"skuPrice":"99.00","ipmSkuStock":6,"skuStock":true,"aeopSKUProperty":[...],"skuCode":"..."},
                    // followed by a comma that is trimmed after the loop.
                    retstring = "{" + p_tag_price + p_invysum + p_invystate + tempStr + skuCode + "},";


                    ret += retstring;
                }


                if (ret.Length > 0)
                    ret = ret.Substring(0, ret.Length - 1);
                ret = "[" + ret + "]";

                // Even a fully built list is discarded when no row reached 5 in stock. The callers
                // treat that empty result as a failure to retry, report or act on by taking the
                // product offline.
                if (!isSKUOnline)
                    ret = "";
            }
            return ret;
        }
        /// <summary>
        /// 获取类目的颜色和尺码销售属性
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="colorIDs"></param>
        /// <param name="sizeIDs"></param>
        /// <param name="selectcolorid"></param>
        /// <param name="selectsizeid"></param>
        private void GetsalesProperties(string cid, ref List<KeyValuePair<string, string>> colorIDs, ref List<KeyValuePair<string, string>> sizeIDs, ref string selectcolorid, ref string selectsizeid)
        {
            // All four outputs are reset first, so an unreadable reply leaves empty lists and ids,
            // which GenSalesProperty reads as no sale attributes.
            colorIDs = new List<KeyValuePair<string, string>>();
            sizeIDs = new List<KeyValuePair<string, string>>();
            selectcolorid = string.Empty;
            selectsizeid = string.Empty;
            IDictionary<string, string> parameters = new Dictionary<string, String>();
            parameters.Add("cateId", cid);
            string apiname = "param2/1/aliexpress.open/api.getAttributesResultByCateId/";
            string errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
            if (!errmessage.Contains("attributes")) return;
            JObject jop = JObject.Parse(errmessage);

            JArray jar = (JArray)jop["attributes"];
            for (int n = 0; n < jar.Count; n++)
            {
                string Sku = Tools.Instance.Analysis(jar[n]["sku"].ToString());
                string ali_propid = Tools.Instance.Analysis(jar[n]["id"].ToString());
                // Among attributes with sku true, one whose Chinese name contains 色 is taken as
                // color. One containing 尺, or named exactly 儿童美码 or 皮带长, is taken as size. When
                // several qualify, the last one sets the id, while the value lists keep collecting
                // from all of them.
                if (Sku.ToLower() == "true")
                {
                    JObject jo = JObject.Parse(jar[n]["names"].ToString());
                    string propcn = Tools.Instance.Analysis(jo["zh"].ToString());
                    //颜色属性
                    if (propcn.Contains("色"))
                    {
                        selectcolorid = ali_propid;
                        JArray jarval = (JArray)jar[n]["values"];
                        if (jarval != null)
                        {
                            for (int v = 0; v < jarval.Count; v++)
                            {
                                // Each value is kept as (store value id, Chinese name).
                                // GenSalesProperty matches local colors and sizes against that
                                // name.
                                string rval = Tools.Instance.Analysis(jarval[v]["id"].ToString());
                                JObject joval = JObject.Parse(jarval[v]["names"].ToString());
                                string rvalcn = Tools.Instance.Analysis(joval["zh"].ToString());
                                colorIDs.Add(new KeyValuePair<string, string>(rval, rvalcn));
                            }
                        }
                    }
                    else if (propcn.Contains("尺") || propcn == "儿童美码" || propcn == "皮带长")
                    {
                        selectsizeid = ali_propid;
                        JArray jarval = (JArray)jar[n]["values"];
                        if (jarval != null)
                        {
                            for (int v = 0; v < jarval.Count; v++)
                            {
                                string rval = Tools.Instance.Analysis(jarval[v]["id"].ToString());
                                JObject joval = JObject.Parse(jarval[v]["names"].ToString());
                                string rvalcn = Tools.Instance.Analysis(joval["zh"].ToString());
                                sizeIDs.Add(new KeyValuePair<string, string>(rval, rvalcn));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns the style's chosen attributes into the attribute JSON array. Rows with an empty
        /// proptn are skipped. A stored value code 4, unless the text is 其它, sends proptn as free
        /// text in attrValue. Attribute 2 is resolved by its English value name. Other attributes
        /// use the stored value id if the category offers it, otherwise the category's first value.
        /// When attribute 2 yields nothing, a fixed value id for attribute 2 is appended.
        /// </summary>
        private string GenProperty(DataTable property, string CateID)
        {
            bool isneedBranch = false;
            string retstring = string.Empty;
            foreach (DataRow key in property.Rows)
            {
                if (key["proptn"].ToString().Trim() == "")
                    continue;
                string propID = key["propcd"].ToString();
                string propValueID = key["prtncd"].ToString();
                string curretstring = string.Empty;
                // For example, propcd 10 with prtncd 4 and proptn Cotton yields {"attrNameId":
                // "10","attrValue": "Cotton"}, with a trailing comma.
                if (propValueID == "4" && key["proptn"].ToString() != "其它")
                {
                    propValueID = key["proptn"].ToString();
                    curretstring = "{\"attrNameId\": \"" + propID + "\",\"attrValue\": \"" + propValueID + "\"},";
                }
                else
                {
                    // Attribute 2 is looked up by the English value name SELBEVO instead of the
                    // stored value.
                    if (propID == "2")
                    {
                        curretstring = GetPropertiesBycID(CateID, propID, "", "SELBEVO");
                        if (curretstring != "")
                            isneedBranch = true;
                    }
                    else
                        curretstring = GetPropertiesBycID(CateID, propID, propValueID, "");
                }

                retstring += curretstring;
            }

            // Added whenever attribute 2 was not resolved above. Combined with the resolved case,
            // the returned array is never empty.
            if (!isneedBranch)
            {
                string curbrand = string.Empty;
                curbrand = "{\"attrNameId\":\"2\",\"attrValueId\":\"201457533\"},";
                retstring += curbrand;
            }

            // Drops the trailing comma and wraps the entries in brackets to form the JSON array
            // sent as aeopAeProductPropertys.
            if (retstring.Length > 0)
            {
                retstring = retstring.Substring(0, retstring.Length - 1);
                retstring = "[" + retstring + "]";
            }
            return retstring;
        }

        /// <summary>
        /// Finds attribute pid in the category's attribute list and returns one JSON fragment
        /// ending in a comma. With a name, the first value whose upper-cased English name equals it
        /// wins at once, so name must be upper case. Otherwise the value whose id equals vid is
        /// chosen, falling back to the first value. Returns empty when the reply lacks attributes,
        /// the attribute is absent, or it has no values array.
        /// </summary>
        private string GetPropertiesBycID(string cid, string pid, string vid, string name)
        {
            string result = string.Empty;
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("cateId", cid);
            string apiname = "param2/1/aliexpress.open/api.getAttributesResultByCateId/";

            string errmessage = string.Empty;

            errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);

            if (!errmessage.Contains("attributes")) return "";

            JObject jop = JObject.Parse(errmessage);
            JArray jar = (JArray)jop["attributes"];
            for (int n = 0; n < jar.Count; n++)
            {
                string ali_propid = Tools.Instance.Analysis(jar[n]["id"].ToString());
                if (ali_propid != pid) continue;
                JArray jarval = (JArray)jar[n]["values"];
                if (jarval != null)
                {
                    string retcode = string.Empty;
                    for (int v = 0; v < jarval.Count; v++)
                    {
                        string rval = Tools.Instance.Analysis(jarval[v]["id"].ToString());
                        JObject joval = JObject.Parse(jarval[v]["names"].ToString());
                        string rvalcn = Tools.Instance.Analysis(joval["zh"].ToString());
                        string rvalen = Tools.Instance.Analysis(joval["en"].ToString());
                        // The name test runs before the vid test for every value, so with both
                        // given, a name match anywhere in the list beats an earlier vid match.
                        if (rvalen.ToUpper() == name && name != "")
                        {
                            result = "{\"attrNameId\": \"" + ali_propid + "\",\"attrValueId\": \"" + rval + "\"},";
                            return result;
                        }
                        if (vid != "" && rval == vid)
                        {
                            retcode = vid;
                            break;
                        }

                    }
                    // Fallback: for example, a stored vid 361 that the category no longer offers
                    // is replaced by the first offered value id.
                    if (retcode == "")
                        retcode = Tools.Instance.Analysis(jarval[0]["id"].ToString());
                    result = "{\"attrNameId\": \"" + ali_propid + "\",\"attrValueId\": \"" + retcode + "\"},";
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Maps local size codes to store size names. 00 through 05 become XS through XXL, child
        /// codes 80 through 165 become ages, 99 stays 均码, and any other text is returned unchanged.
        /// </summary>
        private string getSizeName(string sizeID)
        {
            string retsize = string.Empty;
            switch (sizeID)
            {
                case "00"://特号
                    retsize = "XS"; break;
                case "01"://小号
                    retsize = "S"; break;
                case "02"://中号
                    retsize = "M"; break;
                case "03"://大号
                    retsize = "L"; break;
                case "04"://加大号
                    retsize = "XL"; break;
                case "05"://加加大号
                    retsize = "XXL"; break;
                case "80":
                    retsize = "8岁"; break;
                case "90":
                    retsize = "9岁"; break;
                case "100":
                    retsize = "10岁"; break;
                case "110":
                    retsize = "11岁"; break;
                case "120":
                    retsize = "12岁"; break;
                case "130":
                    retsize = "13岁"; break;
                case "140":
                    retsize = "14岁"; break;
                case "155":
                    retsize = "15岁"; break;
                case "165":
                    retsize = "16岁"; break;
                case "99"://均码
                    retsize = "均码"; break;
                default:
                    retsize = sizeID;
                    break;
            }
            return retsize;
        }
        /// <summary>
        /// 将描述中的原图片地址替换为上传后的图片地址
        /// </summary>
        /// <param name="html"></param>
        /// <param name="exists"></param>
        /// <returns></returns>
        public string CheckHtml(string html, ref bool exists)
        {
            //原路径图片正则表达式
            string pattern = @"http://(images|www).(e-)?selbevo.com\S*[^'""\s>](?:\.jpg|gif)";
            // Case-insensitive match of absolute .jpg or gif image links on the old web hosts.
            // Each match is then replaced by a store-hosted URL.
            System.Text.RegularExpressions.Regex oldregex = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.MatchCollection matches = oldregex.Matches(html);
            // When nothing matches, the HTML is returned untouched and exists keeps the value
            // passed in.
            if (matches.Count < 1) 
                return html;

            // Local work folder for re-encoded copies, created on first use.
            string strdir = @"C:\Aliexpressfile";
            ImageChange imgch = new ImageChange();
            if (!System.IO.Directory.Exists(strdir))
            {
                System.IO.Directory.CreateDirectory(strdir);
                System.IO.File.SetAttributes(strdir, System.IO.File.GetAttributes(strdir));
            }
            foreach (System.Text.RegularExpressions.Match c in matches)
            {
                string newvalue = c.ToString();
                // An image uploaded before is looked up first. A stored store URL replaces the
                // link directly, so each source image is uploaded only once across pages.
                string srcstr = UnionMallBll.UMProductBLL.Instance.ALIEXPRESS_getImagesrc(newvalue);
                if (srcstr != "")
                {
                    html = html.Replace(newvalue, srcstr);
                    continue;
                }
                // Otherwise the URL is turned into a path on the file share. Slashes become
                // backslashes, the web host prefixes become the share, the workpage segment is
                // shortened, and %20 becomes a space.
                newvalue = newvalue.Replace("/", @"\");
                newvalue = newvalue.Replace(@"http:\\images.e-selbevo.com", @"\\fileserver.example");
                newvalue = newvalue.Replace(@"http:\\www.e-selbevo.com", @"\\fileserver.example");
                newvalue = newvalue.Replace(@"http:\\www.selbevo.com", @"\\fileserver.example");
                newvalue = newvalue.Replace(@"materiel\GIO\CN\workpage", @"workpage");
                newvalue = newvalue.Replace(@"%20", " ");

                string retur_value = string.Empty;
                System.IO.FileInfo fi = new System.IO.FileInfo(newvalue);
                string picpath = newvalue;
                // Files of 100000 bytes or more are re-encoded through ImageChange.Thumbnail into
                // the work folder, using the image's own height and width and the value 70.
                // Smaller files are uploaded straight from the share.
                if (fi.Length >= 100000)
                {
                    System.Drawing.Image thumbimg = System.Drawing.Image.FromFile(picpath);
                    picpath = strdir + "\\" + fi.Name;
                    imgch.Thumbnail(newvalue, picpath, thumbimg.Height, thumbimg.Width, 70, ImageChange.ImgThumbnailType.Cut); ;
                }

                retur_value = this.UploadImage(picpath, fi.Name);
                // A reply containing ErrorCode:202015 triggers one more re-encode of the
                // work-folder copy, this time with 80, and one more upload.
                if (retur_value.Contains("ErrorCode:202015") )
                {
                    System.Drawing.Image thumbimg = System.Drawing.Image.FromFile(picpath);
                    picpath = strdir + "\\" + fi.Name;
                    imgch.Thumbnail(picpath, picpath, thumbimg.Height, thumbimg.Width, 80, ImageChange.ImgThumbnailType.Cut); ;
                    retur_value = this.UploadImage(picpath, fi.Name);
                }

                // Only a reply containing success is parsed for its url. exists is set whenever
                // the reply lacks success, so callers can tell that at least one link still points
                // at the original host.
                if (retur_value.Contains("success"))
                {
                    JObject jo = JObject.Parse(retur_value);
                    retur_value = Tools.Instance.Analysis(jo["url"].ToString());
                    if (retur_value != "")
                    {
                        // Records the pair of original link and store URL, which the lookup above
                        // uses on later pages.
                        UnionMallBll.UMProductBLL.Instance.ALIEXPRESS_updateUploadIamge(c.ToString(), retur_value);
                        html = html.Replace(c.ToString(), retur_value);
                    }
                }
                else exists = true;
            }

            return html;
        }

        /// <summary>
        /// 更新跨品类商品
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="productId"></param>
        private void UploadMartinProduct(string styleID, string productId)
        {

            AliExpress martinproduct = GetCurAliExpressProductItem(productId);



        }

        /// <summary>
        /// 获取速卖通产品
        /// </summary>
        /// <returns></returns>
        public AliExpress GetCurAliExpressProductItem(string productId)
        {
            // Reads a product by id and copies its fields into a new AliExpress object. keyword,
            // freightTemplateId, isImageDynamic and mobileDetail are not read, so edits built from
            // this object send a null keyword and the default freight template unless the caller
            // sets them.
            AliExpress item = new AliExpress();

            IDictionary<string, string> parameters = new Dictionary<string, String>();
            string apiname = "param2/1/aliexpress.open/api.findAeProductById/";
            parameters.Add("productId", productId);
            string errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);

            // Parsed before the error check, so a reply that is not JSON throws out of this
            // method.
            JObject jo = JObject.Parse(errmessage);

            string errcontent = string.Empty;

            // IndexOf > 0 means the word appears after the first character. The exception value is
            // returned in errmsg, and every other field stays at its default.
            if (errmessage.IndexOf("exception") > 0)
            {
                errcontent = jo["exception"].ToString();
                item = new AliExpress();
                item.errmsg = errcontent;
                return item;
            }

            item.detail = jo["detail"].ToString();
            item.aeopAeProductSKUs = jo["aeopAeProductSKUs"].ToString();
            item.deliveryTime = Convert.ToInt32(jo["deliveryTime"].ToString());
            item.promiseTemplateId = Convert.ToInt64(jo["promiseTemplateId"].ToString());
            item.categoryId = Convert.ToInt32(jo["categoryId"].ToString());
            // Text values have quotes stripped, after first removing a literal
            // backslash-r-backslash-n sequence followed by a quote.
            item.subject = jo["subject"].ToString().Replace("\\r\\n\"", "").Replace("\"", "");
            try
            {
                // groupId, bulkOrder and bulkDiscount are read inside empty catches, so a missing
                // or non-numeric value leaves 0.
                item.groupId = Convert.ToInt32(jo["groupId"].ToString());
            }
            catch { }

            item.productPrice = jo["productPrice"].ToString().Replace("\\r\\n\"", "").Replace("\"", "");
            item.imageURLs = jo["imageURLs"].ToString().Replace("\\r\\n\"", "").Replace("\"", "");
            item.isPackSell = jo["isPackSell"].ToString();
            item.productUnit = jo["productUnit"].ToString();
            item.packageType = jo["packageType"].ToString();
            // The remaining numeric fields have no guard. A missing field makes ToString throw on
            // null, and a non-numeric value makes Convert throw.
            item.packageLength = Convert.ToInt32( jo["packageLength"].ToString());
            item.packageWidth = Convert.ToInt32(jo["packageWidth"].ToString());
            item.packageHeight = Convert.ToInt32(jo["packageHeight"].ToString());
            item.grossWeight = jo["grossWeight"].ToString().Replace("\\r\\n\"", "").Replace("\"", "");
            item.aeopAeProductPropertys = jo["aeopAeProductPropertys"].ToString();
            item.wsValidNum = Convert.ToInt32(jo["wsValidNum"].ToString());
            try
            {
                item.bulkOrder = Convert.ToInt32(jo["bulkOrder"].ToString());
            }
            catch { }
            try
            {
                item.bulkDiscount = Convert.ToInt32(jo["bulkDiscount"].ToString());
            }
            catch { }
            item.productStatusType = jo["productStatusType"].ToString();   //上架为 onSelling
            return item;

        }

        /// <summary>
        /// 下载产品SKU库存
        /// </summary>
        public void LoadInvy(string siteID)
        {
            Log("获取在售款式库存");
            // An empty style argument asks for every product id of the store. Blank ids are
            // skipped, and each remaining product's SKU stock is copied into the on-sale records.
            List<string> liistyle = UMProductBLL.Instance.LoadSkuIIDList(AliExpressSetting.UNION_MALL_ID, "");

            for (int i = 0; i < liistyle.Count; i++)
            {
                if (liistyle[i] == "")
                    continue;
                LoadSKUInvy(liistyle[i], siteID);
            }
        }

        /// <summary>
        /// 下载指定款式的库存
        /// </summary>
        /// <param name="siteID"></param>
        /// <param name="styleID"></param>
        public void LoadInvyByStyle(string siteID,string styleID)
        {
            Log("获取在售款式库存");

            // Only the product ids linked to this style are read. Blank ids are not filtered here.
            List<string> liistyle = UMProductBLL.Instance.LoadSkuIIDList(AliExpressSetting.UNION_MALL_ID, styleID);
            for (int i = 0; i < liistyle.Count; i++)
            {
                LoadSKUInvy(liistyle[i], siteID);
            }
        }

        /// <summary>
        /// Copies each live SKU's ipmSkuStock into SaveOnSaleInvy2 under siteID, or under the
        /// store's channel id when siteID is null or empty. Products not in onSelling status are
        /// skipped. Every exception is swallowed, so a failure part-way leaves the earlier SKUs
        /// saved and the later ones unsaved.
        /// </summary>
        public void LoadSKUInvy(string productId, string siteID)
        {
            try
            {
                AliExpress aliExpressItem = GetCurAliExpressProductItem(productId);

                if (aliExpressItem.productStatusType != "onSelling") return;

                JArray jarry = JArray.Parse(aliExpressItem.aeopAeProductSKUs.ToString());

                string usesiteId = string.Empty;
                if (string.IsNullOrEmpty(siteID))
                {
                    usesiteId = AliExpressSetting.UNION_MALL_CHANNELID.ToString();
                }
                else
                {
                    usesiteId = siteID;
                }

                for (int i = 0; i < jarry.Count; i++)
                {
                    string skucode = jarry[i]["skuCode"].ToString();
                    string invy = jarry[i]["ipmSkuStock"].ToString();
                    UMOnSaleBLL.Instance.SaveOnSaleInvy2(usesiteId, skucode, Convert.ToInt32(invy), "");
                }
            }
            catch { }
        }

        /// <summary>
        /// Re-sends the whole product for every store product id GetSku lists for the style,
        /// through the two-argument overload. With no ids it only logs.
        /// </summary>
        public void updateInvy(string styleID)
        {

            Log(AliExpressSetting.UNION_MALL_NAME+" 开始更新库存:" + styleID);
            DataTable jschkdt = UnionMallBll.UMProductBLL.Instance.GetSku(AliExpressSetting.UNION_MALL_ID, styleID);
            if (jschkdt.Rows.Count > 0)
            {
                foreach (DataRow item in jschkdt.Rows)
                {
                    string key = item["ukusku"].ToString().Trim();
                    updateInvy(styleID, key);
                }

            }
            else
            {
                Log(styleID + "系统没有匹配"+ AliExpressSetting.UNION_MALL_NAME+"sku");
            }
        }


        /// <summary>
        /// Same lookup as updateInvy, but each product gets only the stock-only updateInvyNew,
        /// which leaves the description, photos and SKU layout untouched.
        /// </summary>
        public void updateInvyOnly(string styleID)
        {

            Log(AliExpressSetting.UNION_MALL_NAME + " 开始更新库存:" + styleID);
            DataTable jschkdt = UnionMallBll.UMProductBLL.Instance.GetSku(AliExpressSetting.UNION_MALL_ID, styleID);
            if (jschkdt.Rows.Count > 0)
            {
                foreach (DataRow item in jschkdt.Rows)
                {
                    string key = item["ukusku"].ToString().Trim();
                    updateInvyNew(styleID, key);
                }

            }
            else
            {
                Log(styleID + "系统没有匹配" + AliExpressSetting.UNION_MALL_NAME + "sku");
            }
        }

        /// <summary>
        ///  更新阿里店铺库存
        /// </summary>
        public void updateInvy(string styleID, string productId)
        {
            // Starts from the live product, so fields not rebuilt below are sent back as the store
            // has them: price, package type, bulk settings, gross weight, promise template and
            // wsValidNum. freightTemplateId is not read, so the class default is sent.
            AliExpress item = GetCurAliExpressProductItem(productId);

            // A failed read, shown by exception text in the reply, is logged and mailed as a
            // failed listing, and nothing is edited.
            if (item.errmsg!=null)
            {
                Log("上款失败:" + styleID + "上款失败", "F");
                StringBuilder htmlstr = new StringBuilder();
                htmlstr.AppendLine("<span>" + AliExpressSetting.UNION_MALL_ID + "上款出错:");
                htmlstr.AppendLine("</br>");
                htmlstr.AppendLine("错误信息:" + styleID + "上款失败:");
                htmlstr.AppendLine("</br>");
                htmlstr.AppendLine(item.errmsg);
                htmlstr.AppendLine("</br>");
                htmlstr.AppendLine("如是以前有上过的款式，请联系程序员先删款再重上。");
                htmlstr.AppendLine("</br>");
                htmlstr.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "F"),
                    Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "C"),
                    AliExpressSetting.UNION_MALL_ID + "上款出错", htmlstr.ToString());
                return;
            }

            string curcolor = string.Empty;
            curcolor = UnionMallBll.UMProductBLL.Instance.UMProduct_getDFcolor(styleID);

            // On the two named hosts the description and mobile pictures are not rebuilt. detail
            // keeps the live text, and mobileDetail stays null.
            if (Environment.MachineName.ToUpper() != "BATCHHOST.EXAMPLE" && Environment.MachineName.ToUpper() != "RELAYHOST.EXAMPLE")
            {
                string styleHtml = UMProductBLL.GetHtmlDesc(AliExpressSetting.UNION_MALL_ID, styleID, curcolor, "");
                bool exists = false;
                // Same fix-ups as the other description builders, except that 均 is left unchanged
                // here.
                styleHtml = styleHtml.Replace("微软雅黑, 宋体", "arial");
                styleHtml = styleHtml.Replace("码", "cm");
                styleHtml = styleHtml.Replace("加", "X");
                styleHtml = styleHtml.Replace("大", "L");
                styleHtml = styleHtml.Replace("小", "S");
                styleHtml = styleHtml.Replace("width=:", "width:");
                styleHtml = styleHtml.Replace("style=\" ", "style=\"");
                styleHtml = styleHtml.Replace("750px", "100%");
                styleHtml = CheckHtml(styleHtml, ref exists);


                //加载英文描述信息
                string realContent = UMProductBLL.Instance.GetDescByKEY("ES_STYLEDESC_" + styleID, "EN");
                // The English description stored under ES_STYLEDESC_ plus the style code gets
                // inline styles on its overview heading, list and items. It is then appended after
                // the HTML inside a div with font-size 0px.
                realContent = realContent.Replace("<p><b>overview</b></p>", "<p style=\"margin-top:0px;margin-bottom:0px;-webkit-margin-before:0em;-webkit-margin-after:0em;\"><b style=\"font-weight:bold; font-size:18px; line-height:28px ; font-family:Arial;\">Overview</b></p>");
                realContent = realContent.Replace("<ul>", "<ul style=\"margin-top:0px;margin-bottom:0px;-webkit-margin-before:0em;-webkit-margin-after:0em;-webkit-padding-start:0px; margin-left:0px;\">");
                realContent = realContent.Replace("<li>", "<li style=\"list-style-type:none; font-family:Arial; font-size:17px; line-height:24px;\">");
                item.detail = styleHtml+"<div style =\"font-size: 0px;\">" + realContent + "</div>";


                // Mobile pictures as in UploadNewProduct, but with up to five attempts per file
                // instead of three.
                string styleHtmlMobile = UMProductBLL.GetHtmlDesc(AliExpressSetting.UNION_MALL_ID + "_MOBILE", styleID, curcolor, "");

                string[] arrhtml = styleHtmlMobile.Split('|');
                List<string> arrpic = new List<string>();
                foreach (string shtml in arrhtml)
                {
                    if (shtml.Length == 0)
                    {
                        continue;
                    }
                    System.IO.FileInfo fi = new System.IO.FileInfo(shtml);
                    bool relbool = false;
                    int numy = 0;
                    string retur_value = "";

                    while (!relbool && numy < 5)
                    {
                        retur_value = this.UploadImage(shtml, fi.Name);

                        if (retur_value.Length > 0)
                        {
                            relbool = true;
                        }
                        else
                        {
                            numy++;
                        }
                    }

                    if (retur_value.Length > 0)
                        arrpic.Add(retur_value);
                }
                //源信息
                string strjson = string.Empty;
                string jsonConten = "{{\"height\":{0},\"imgUrl\":\"{1}\",\"width\":{2},\"targetUrl\":\"{3}\"}}";

                foreach (string jostr in arrpic)
                {

                    JObject jo = JObject.Parse(jostr);
                    string jsoninfo = string.Format(jsonConten, jo["height"].ToString(), jo["url"].ToString(), jo["width"].ToString(), "");
                    strjson += jsoninfo;
                    strjson += ",";
                }
                if (strjson.Length > 0)
                    strjson = strjson.Substring(0, strjson.Length - 1);
                strjson = "[{\"col\": 1,\"images\": [" + strjson + "],\"type\": \"image\"}]";
                strjson = "{\"mobileDetail\":" + strjson + "}";
                item.mobileDetail = strjson;
            }


            // The title is always replaced. An empty title is sent as it is here, whereas
            // UploadNewProduct stops on one.
            item.subject = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(AliExpressSetting.UNION_MALL_ID, styleID, 0, 0);


            /** 重新刷新SKu **/
            List<KeyValuePair<string, string>> colorIDs = new List<KeyValuePair<string, string>>();

            List<KeyValuePair<string, string>> sizeIDs = new List<KeyValuePair<string, string>>();

            string retskus = string.Empty;
            string pic, freigth;




            // Same category mapping as the other builders. A non-numeric CagID returns with a log
            // and a mail before any stock or SKU work.
            string CateID = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(AliExpressSetting.UNION_MALL_ID, styleID);
            System.Data.DataTable dt = UnionMallBll.UMProductBLL.Instance.GetIDandKeyword("AliExpress", CateID);
            CateID = dt.Rows[0]["CagID"].ToString();
            if (!int.TryParse(CateID, out item.categoryId))
            {
                Log(styleID + "没有选择" + AliExpressSetting.UNION_MALL_NAME + "Category", "F");
                SendMail("速卖通 更新商品" + styleID + "时出错：", styleID + "没有选择" + AliExpressSetting.UNION_MALL_NAME + "Category");
                return;
            }
            else
            {
                item.keyword = dt.Rows[0]["KeyWord"].ToString();

                //加载库存
                DataSet invyds = new DataSet();
                invyds = UnionMallBll.UMPropertyBLL.Instance.GetALIEXPRESSProductProps(styleID);
                // Fewer than three tables, or no color rows, takes the product offline. Only a
                // failed offline call is mailed.
                if (invyds.Tables.Count < 3 || invyds.Tables[0].Rows.Count == 0)
                {
                    Log(styleID + "没有" + AliExpressSetting.UNION_MALL_NAME + "库存");
                    //强制下架
                    if(!OffLineProduct(productId))
                    {
                        SendMail("速卖通 商品下架" + styleID + "时出错：", "速卖通 商品下架" + styleID + "时出错："); 
                    }
                }
                else
                {
                    DataTable colrdt = invyds.Tables[0];
                    DataTable sizedt = invyds.Tables[1];
                    DataTable invydt = invyds.Tables[2];

                    //生成sku
                    string skus = GenSalesProperty(item.categoryId.ToString(), colrdt, sizedt, invydt);
                    //失败的话，重新生成
                    int i = 1;
                    // While the result stays empty, the SKU list is built up to five more times
                    // with the same tables.
                    while (i <= 5)
                    {
                        if (skus != "")
                            break;
                        skus = GenSalesProperty(item.categoryId.ToString(), colrdt, sizedt, invydt);
                        i++;
                    }
                    // Still empty after the retries: logged and taken offline, and the product
                    // edit is skipped.
                    if (skus == "")
                    {
                        Log(styleID + "没有选择" + AliExpressSetting.UNION_MALL_NAME + "选择颜色尺码属性", "F");
                        if(!OffLineProduct(productId))
                        {
                        }

                    }
                    else
                    {
                        #region 产品属性里面attrNameId = 2的专用判断
                        // Edits attribute 2 inside the live attribute JSON text. The text is split
                        // on '{', and each piece is tested for "attrNameId": 2 followed by CRLF,
                        // the indented form JToken.ToString produces on Windows. A free-text value
                        // gets a fixed brand text, a value id gets a fixed id, and the pieces are
                        // joined again with '{'.
                        bool isBrandLine = false;
                        string[] cachaPropArray = item.aeopAeProductPropertys.Split('{');
                        for (int i1 = 0; i1 < cachaPropArray.Length; i1++)
                        {
                            // A match needs attrNameId to be the last property of its object; a
                            // following property would put a comma before the line break.
                            if (cachaPropArray[i1].IndexOf("\"attrNameId\": 2\r\n") > 0)
                            {
                                if (cachaPropArray[i1].IndexOf("attrValue") > 0 && cachaPropArray[i1].IndexOf("attrValueId") < 0)
                                {
                                    // '{' is put back and the trailing '},' shortened so the piece
                                    // parses as one object. After editing, its braces are stripped
                                    // and '},' is appended, so the piece fits again between the
                                    // '{' separators.
                                    JObject ctstr = JObject.Parse("{" + cachaPropArray[i1].Replace("},", "}"));
                                    ctstr["attrValue"] = "Selbevo";
                                    string temstr = ctstr.ToString();
                                    temstr = temstr.Replace("{", "").Replace("}", "},");
                                    cachaPropArray[i1] = temstr;
                                }
                                else if (cachaPropArray[i1].IndexOf("attrValueId") > 0)
                                {
                                    bool haveLaststr = false;
                                    // The last object of the array ends with ']'. That is removed
                                    // before parsing and put back as '}]' afterwards.
                                    if (cachaPropArray[i1].IndexOf("]") > 0) haveLaststr = true;
                                    JObject ctstr = JObject.Parse("{" + (!haveLaststr ? cachaPropArray[i1].Replace("},", "}") : cachaPropArray[i1].Replace("},", "}").Replace("]", "")));
                                    ctstr["attrValueId"] = 201457533;
                                    string temstr = ctstr.ToString();
                                    if (haveLaststr)
                                    {
                                        temstr = temstr.Replace("{", "").Replace("}", "}]");
                                    }
                                    else
                                    {
                                        temstr = temstr.Replace("{", "").Replace("}", "},");
                                    }

                                    cachaPropArray[i1] = temstr;
                                }
                            }
                            if (cachaPropArray[i1].IndexOf("\"attrNameId\": 200044261\r\n") > 0)
                            {
                                isBrandLine = true;
                            }
                        }
                        string newColoString = string.Join("{", cachaPropArray);
                        item.aeopAeProductPropertys = newColoString;
                        #endregion
                        item.aeopAeProductSKUs = skus;
                        item.imageURLs = genPhotobyColor(curcolor, styleID, 5);

                        // A live delivery time of 7 is lowered to 5. Other values are kept.
                        if (item.deliveryTime.ToString() == "7")
                            item.deliveryTime = 5;
                        //包装尺寸上限
                        if (item.packageLength > 47) item.packageLength = 47;
                        if (item.packageWidth > 37) item.packageWidth = 37;
                        if (item.packageHeight > 3) item.packageHeight = 3;


                        IDictionary<string, string> parameters = new Dictionary<string, String>();
                        parameters.Add("detail", item.detail);
                        parameters.Add("mobileDetail", item.mobileDetail);
                        parameters.Add("aeopAeProductSKUs", item.aeopAeProductSKUs);
                        parameters.Add("deliveryTime", item.deliveryTime.ToString());
                        parameters.Add("promiseTemplateId", item.promiseTemplateId.ToString());
                        parameters.Add("categoryId", item.categoryId.ToString());
                        parameters.Add("subject", item.subject);
                        parameters.Add("keyword", item.keyword);
                        parameters.Add("productPrice", item.productPrice);
                        parameters.Add("freightTemplateId", item.freightTemplateId);
                        parameters.Add("isImageDynamic", item.isImageDynamic);
                        parameters.Add("imageURLs", item.imageURLs);
                        parameters.Add("isPackSell", item.isPackSell);
                        parameters.Add("productUnit", item.productUnit);
                        parameters.Add("packageType", item.packageType);
                        parameters.Add("packageLength", item.packageLength.ToString());
                        parameters.Add("packageWidth", item.packageWidth.ToString());
                        parameters.Add("packageHeight", item.packageHeight.ToString());
                        parameters.Add("grossWeight", item.grossWeight.ToString());
                        parameters.Add("aeopAeProductPropertys", item.aeopAeProductPropertys.ToString());
                        parameters.Add("wsValidNum", item.wsValidNum.ToString());
                        parameters.Add("bulkOrder", item.bulkOrder.ToString());
                        parameters.Add("bulkDiscount", item.bulkDiscount.ToString());
                        parameters.Add("src", "isv");
                        //调用API接口处理所有变化的东西
                        string APIResult = string.Empty;
                        string productMethod = "param2/1/aliexpress.open/api.editAeProduct/";
                        parameters.Add("productId", productId);
                        string errmessage = AliExpressAPI.Instance.apiclick(productMethod, parameters);

                        // Server-error replies end the method with no log, no mail and no change
                        // to the shared error.
                        if (errmessage.Contains("内部服务器错误") || errmessage == "{\"stackTrace\":[]}")
                        {
                            return;
                        }
                        // One token refresh and resend, using a rebuilt parameter dictionary.
                        if (errmessage.Contains("Request need user authorized"))
                        {
                            parameters = new Dictionary<string, String>();
                            parameters.Add("detail", item.detail);
                            parameters.Add("aeopAeProductSKUs", item.aeopAeProductSKUs);
                            parameters.Add("deliveryTime", item.deliveryTime.ToString());
                            parameters.Add("promiseTemplateId", item.promiseTemplateId.ToString());
                            parameters.Add("categoryId", item.categoryId.ToString());
                            parameters.Add("subject", item.subject);
                            parameters.Add("keyword", item.keyword);
                            parameters.Add("productPrice", item.productPrice);
                            parameters.Add("freightTemplateId", item.freightTemplateId);
                            parameters.Add("isImageDynamic", item.isImageDynamic);
                            parameters.Add("imageURLs", item.imageURLs);
                            parameters.Add("isPackSell", item.isPackSell);
                            parameters.Add("productUnit", item.productUnit);
                            parameters.Add("packageType", item.packageType);
                            parameters.Add("packageLength", item.packageLength.ToString());
                            parameters.Add("packageWidth", item.packageWidth.ToString());
                            parameters.Add("packageHeight", item.packageHeight.ToString());
                            parameters.Add("grossWeight", item.grossWeight.ToString());
                            parameters.Add("aeopAeProductPropertys", item.aeopAeProductPropertys.ToString());
                            parameters.Add("wsValidNum", item.wsValidNum.ToString());
                            parameters.Add("bulkOrder", item.bulkOrder.ToString());
                            parameters.Add("bulkDiscount", item.bulkDiscount.ToString());
                            parameters.Add("src", "isv");

                            AliExpressAPI.Instance.refreshNewToken(true);
                            errmessage = AliExpressAPI.Instance.apiclick(productMethod, parameters);
                        }
                        // Parsed before the error_code test, so a reply that is not JSON throws
                        // here.
                        JObject jo = JObject.Parse(errmessage);
                        if (errmessage.Contains("error_code"))
                        {
                            StringBuilder htmlstr = new StringBuilder();
                            htmlstr.AppendLine("<span>" + AliExpressSetting.UNION_MALL_ID + "更新库存出错:");
                            htmlstr.AppendLine("</br>");
                            htmlstr.AppendLine("错误信息:更新:" + styleID + "失败,库存:");
                            htmlstr.AppendLine("</br>");
                            htmlstr.AppendLine(errmessage);
                            htmlstr.AppendLine("</br>");
                            htmlstr.AppendLine("</br>");
                            htmlstr.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "C"),
                                AliExpressSetting.UNION_MALL_ID + "更新库存出错", htmlstr.ToString());
                        }
                        else
                        {
                            // After a successful edit, a size chart is set from GetSizeGroupKey.
                            // With two or more entries, the second one is the chart id, and an
                            // empty entry is sent as -1. errmessage is overwritten by that reply,
                            // but success is still judged from jo, the edit reply.
                            string productsizemethod = "param2/1/aliexpress.open/api.setSizeChart/";
                            parameters = new Dictionary<string, String>();
                            parameters.Add("productId", productId);
                            string result3 = string.Empty;
                            string result4 = string.Empty;
                            List<string> listsize = UMProductBLL.Instance.GetSizeGroupKey(CateID, styleID, "00");
                            if (listsize.Count > 1)
                            {
                                result3 = listsize[0] == "" ? "自定义" : listsize[0];
                                result4 = listsize[1] == "" ? "-1" : listsize[1];
                                parameters.Add("sizechartId", result4);
                                errmessage = AliExpressAPI.Instance.apiclick(productsizemethod, parameters);
                            }
                            else if (listsize.Count == 0)
                            {
                            }

                            // On success every stock row gets an invy log entry with its timesp
                            // GUID and count. timesp must parse as a GUID and invy as an int, or
                            // this throws.
                            if (jo["success"].ToString().ToUpper() == "TRUE")
                            {
                                // invyCount sums the pushed stock; for example, rows of 3, 0 and 2
                                // give 5. A total of 0 makes the offline call below.
                                int invyCount = 0;
                                for (int i1 = 0; i1 < invydt.Rows.Count; i1++)
                                {
                                    Guid timespGuid = new Guid(invydt.Rows[i1]["timesp"].ToString());
                                    UMProductBLL.Instance.SaveInvyLog(AliExpressSetting.UNION_MALL_CHANNELID, invydt.Rows[i1]["tsku"].ToString(), timespGuid, Int32.Parse(invydt.Rows[i1]["invy"].ToString()), "Y", "");
                                    invyCount += int.Parse(invydt.Rows[i1]["invy"].ToString());
                                }
                                Log("更新:" + styleID + "成功");
                                try
                                {
                                    if (invyCount == 0)
                                        OffLineProduct(productId);
                                }
                                catch (Exception)
                                { }
                                OnLineProduct(productId);
                            }
                            else
                            {
                                // The edit was refused: the API's error_message goes into the
                                // shared error, and the reply is mailed.
                                Log("更新:" + styleID + "失败", "F");
                                error.IsError = true;
                                error.ErrMessage = jo["error_message"].ToString();
                                //错误日志，发送邮件
                                StringBuilder htmlstr = new StringBuilder();
                                htmlstr.AppendLine("<span>" + AliExpressSetting.UNION_MALL_ID + "更新库存出错:");
                                htmlstr.AppendLine("</br>");
                                htmlstr.AppendLine("错误信息:更新:" + styleID + "失败,库存:");
                                htmlstr.AppendLine("</br>");
                                htmlstr.AppendLine(errmessage);
                                htmlstr.AppendLine("</br>");
                                htmlstr.AppendLine("</br>");
                                htmlstr.AppendLine("</span>");
                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "F"),
                                    Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "C"),
                                    AliExpressSetting.UNION_MALL_ID + "更新库存出错", htmlstr.ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 批量更新在售商品的SKU库存
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="productId"></param>
        public void updateInvyNew(string styleID, string productId)
        {
            AliExpress item = GetCurAliExpressProductItem(productId);
            // Only products in onSelling status are updated. Others return without a log.
            if (item.productStatusType != "onSelling") return;
            JArray jarrySku = JArray.Parse(item.aeopAeProductSKUs.ToString());

            string CateID = UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(AliExpressSetting.UNION_MALL_ID, styleID);
            System.Data.DataTable dt = UnionMallBll.UMProductBLL.Instance.GetIDandKeyword("AliExpress", CateID);
            CateID = dt.Rows[0]["CagID"].ToString();

            DataSet invyds = new DataSet();
            invyds = UnionMallBll.UMPropertyBLL.Instance.GetALIEXPRESSProductProps(styleID);
            if (invyds.Tables.Count < 3 || invyds.Tables[0].Rows.Count == 0)
            {
                Log(styleID + "没有" + AliExpressSetting.UNION_MALL_NAME + "库存");
                if (!OffLineProduct(productId))
                {
                    SendMail("速卖通 商品下架" + styleID + "时出错：", "速卖通 商品下架" + styleID + "时出错：");
                }
            }
            else
            {
                DataTable colrdt = invyds.Tables[0];
                DataTable sizedt = invyds.Tables[1];
                DataTable invydt = invyds.Tables[2];

                StringBuilder skuStocks = new StringBuilder();
                // Each live SKU is matched to exactly one stock row by tsku. Zero or several
                // matches skip that SKU. The result maps store SKU id to stock, for example
                // {"12345":6,"12346":0}.
                foreach (JObject jojt in jarrySku)
                {
                    string skucode = jojt["skuCode"].ToString();
                    DataRow[] dr = invydt.Select("tsku = '" + skucode + "'");
                    if (dr.Length == 1)
                    {
                        skuStocks.Append("\"" + jojt["id"].ToString() + "\":" + dr[0]["invy"].ToString() + ",");
                    }
                }
                // If no SKU matched, the builder is empty and nothing is sent.
                if (skuStocks.Length == 0)
                {
                    Log(AliExpressSetting.UNION_MALL_NAME + ":" + styleID + "没有匹配的SKU库存");
                    return;
                }
                // Drops the trailing comma and adds braces. Parsing checks that the text is
                // well-formed JSON before it is sent, so a non-numeric invy throws here.
                string stockjson = "{" + skuStocks.ToString().Substring(0, skuStocks.ToString().Length - 1) + "}";
                JObject jostock = JObject.Parse(stockjson);

                IDictionary<string, string> parameters = new Dictionary<string, String>();
                parameters.Add("productId", productId);
                parameters.Add("skuStocks", stockjson);
                string apiname = "param2/1/aliexpress.open/api.editMutilpleSkuStocks/";
                string errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
                // Server-error replies end the update with no log.
                if (errmessage.Contains("内部服务器错误") || errmessage == "{\"stackTrace\":[]}")
                    return;
                if (errmessage.Contains("Request need user authorized"))
                {
                    parameters = new Dictionary<string, String>();
                    parameters.Add("productId", productId);
                    parameters.Add("skuStocks", stockjson);
                    AliExpressAPI.Instance.refreshNewToken(true);
                    errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
                }
                JObject jo = JObject.Parse(errmessage);
                // A refused update returns without a log or mail.
                if (errmessage.Contains("error_code"))
                {
                    return;
                }
                if (jo["success"].ToString().ToUpper() == "TRUE")
                {
                    // Full success is logged only when modifyCount equals the number of live SKUs.
                    // For example, 5 live SKUs with 4 matched and updated are logged as partial,
                    // and the logged text is the reply's productId field.
                    if (jo["modifyCount"].ToString() == jarrySku.Count.ToString())
                    {
                        Log(AliExpressSetting.UNION_MALL_NAME + ":" + styleID + "更新库存成功");
                    }
                    else
                    {
                        string failsku = jo["productId"].ToString();
                        Log(AliExpressSetting.UNION_MALL_NAME + ":" + styleID + "以下SKU更新库存失败:" + failsku);
                    }
                }
            }
        }

        /// <summary>
        /// 更新产品内页
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="productId"></param>
        public void updateProductHtml(string styleID, string productId)
        {
            AliExpress item = GetCurAliExpressProductItem(productId);

            string curcolor = string.Empty;
            curcolor = UnionMallBll.UMProductBLL.Instance.UMProduct_getDFcolor(styleID);
            UnionMallSync.MALLHTML.WS tws = new UnionMallSync.MALLHTML.WS();
            // The description here comes from the MALLHTML web service instead of GetHtmlDesc, and
            // it gets a shorter fix-up list before CheckHtml.
            string styleHtml = tws.GetHtml(AliExpressSetting.UNION_MALL_ID, styleID, curcolor);
            bool exists = false;
            styleHtml = styleHtml.Replace("微软雅黑, 宋体", "arial");
            styleHtml = styleHtml.Replace("码", "cm");
            styleHtml = styleHtml.Replace("加", "X");
            styleHtml = styleHtml.Replace("大", "L");
            styleHtml = styleHtml.Replace("小", "S");
            styleHtml = CheckHtml(styleHtml, ref exists);
            item.detail = styleHtml;

            // Re-sends the live product with only detail changed. mobileDetail, isPackSell and src
            // are not sent, and keyword is null because the live read does not fill it.
            IDictionary<string, string> parameters = new Dictionary<string, String>();
            parameters.Add("detail", item.detail);
            parameters.Add("aeopAeProductSKUs", item.aeopAeProductSKUs);
            parameters.Add("deliveryTime", item.deliveryTime.ToString());
            parameters.Add("promiseTemplateId", item.promiseTemplateId.ToString());
            parameters.Add("categoryId", item.categoryId.ToString());
            parameters.Add("subject", item.subject);
            parameters.Add("keyword", item.keyword);
            parameters.Add("productPrice", item.productPrice);
            parameters.Add("freightTemplateId", item.freightTemplateId);
            parameters.Add("isImageDynamic", item.isImageDynamic);
            parameters.Add("imageURLs", item.imageURLs);
            parameters.Add("productUnit", item.productUnit);
            parameters.Add("packageType", item.packageType);
            parameters.Add("packageLength", item.packageLength.ToString());
            parameters.Add("packageWidth", item.packageWidth.ToString());
            parameters.Add("packageHeight", item.packageHeight.ToString());
            parameters.Add("grossWeight", item.grossWeight.ToString());
            parameters.Add("aeopAeProductPropertys", item.aeopAeProductPropertys.ToString());
            parameters.Add("wsValidNum", item.wsValidNum.ToString());
            parameters.Add("bulkOrder", item.bulkOrder.ToString());
            parameters.Add("bulkDiscount", item.bulkDiscount.ToString());
            string productMethod = "param2/1/aliexpress.open/api.editAeProduct/";
            parameters.Add("productId", productId);
            string errmessage = AliExpressAPI.Instance.apiclick(productMethod, parameters);

            // Only server-error texts are filtered, and no token retry is made. A JSON reply
            // without success throws at the indexer.
            if (errmessage.Contains("内部服务器错误") || errmessage.Contains("远程服务器返回错误"))
                return;

            JObject jo = JObject.Parse(errmessage);
            if (jo["success"].ToString().ToUpper() == "TRUE")
            {
                Log("更新:" + styleID + "成功");
            }
            else
            {
                Log("更新:" + styleID + "失败", "F");
                StringBuilder htmlstr = new StringBuilder();
                htmlstr.AppendLine("<span>" + AliExpressSetting.UNION_MALL_ID + "更新产品内页出错:");
                htmlstr.AppendLine("</br>");
                htmlstr.AppendLine("错误信息:更新:" + styleID + "失败,产品内页:");
                htmlstr.AppendLine("</br>");
                htmlstr.AppendLine(errmessage);
                htmlstr.AppendLine("</br>");
                htmlstr.AppendLine("</br>");
                htmlstr.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "F"),
                    Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "C"),
                    AliExpressSetting.UNION_MALL_ID + "更新产品内页出错", htmlstr.ToString());
            }
        }

        /// <summary>
        /// Sends api.offlineAeProduct for productIDs. When the reply contains success, that field
        /// parsed as true or false is returned, and either outcome is logged.
        /// </summary>
        private bool OffLineProduct(string productIDs)
        {
            bool bResult = true;
            IDictionary<string, string> parameters = new Dictionary<string, String>();
            string apiname = "param2/1/aliexpress.open/api.offlineAeProduct/";
            parameters.Add("productIds", productIDs);
            string errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
            if (errmessage.Contains("success"))
            {
                JObject jo = JObject.Parse(errmessage);
                string result = Tools.Instance.Analysis(jo["success"].ToString()).Trim();
                bResult = (result.ToLower() == "true");
                if (bResult == false)
                {
                    Log("速卖通 商品下架" + productIDs + "时出错：" + errmessage, "F");
                }
                else
                {
                    Log("速卖通 商品下架" + productIDs + "成功" + errmessage);
                }
            }
            else
                Log("速卖通 商品下架" + productIDs + "时出错：" + errmessage, "F");
            return bResult;
        }
        /// <summary>
        /// Same as OffLineProduct, but it calls api.onlineAeProduct to put the products back on
        /// sale.
        /// </summary>
        private bool OnLineProduct(string productIDs)
        {

            bool bResult = true;
            IDictionary<string, string> parameters = new Dictionary<string, String>();
            string apiname = "param2/1/aliexpress.open/api.onlineAeProduct/";
            parameters.Add("productIds", productIDs);
            string errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
            if (errmessage.Contains("success"))
            {
                JObject jo = JObject.Parse(errmessage);
                string result = Tools.Instance.Analysis(jo["success"].ToString()).Trim();
                bResult = (result.ToLower() == "true");
                if (bResult == false)
                    Log("速卖通 商品上架" + productIDs + "时出错：" + errmessage, "F");
                else
                {
                    Log("速卖通 商品上架" + productIDs + "成功" + errmessage);

                }
            }
            else
                Log("速卖通 商品上架" + productIDs + "时出错：" + errmessage, "F");
            return bResult;
            
        }

        /// <summary>
        /// Collects photos of one color from the style's photo folder. Each photo gets the logo, is
        /// re-encoded and uploaded as a temporary image, and the URLs are returned joined by ';'.
        /// Back views, tried only when PicCount &gt; 1, add at most one URL. Front views are then
        /// uploaded until PicCount of them succeed or the files run out. Files over 1000000 bytes
        /// are skipped, and a missing folder returns an empty string.
        /// </summary>
        public string genPhotobyColor(string CurColor, string style, int PicCount)
        {
            ImageChange ic = new ImageChange();
            string colorphoto = string.Empty;
            string aliPath = localfile + "\\" + style;
            //创建临时文件夹
            if (!System.IO.Directory.Exists(aliPath))
            {
                //新建文件夹
                System.IO.Directory.CreateDirectory(aliPath);
                //将文件属性设为普通
                System.IO.File.SetAttributes(aliPath, System.IO.File.GetAttributes(aliPath));
            }

            string mainpic = tiger15PhotoPath + style;
            // Search patterns where ? matches one character. For example, color 01 front view
            // index 5 matches 01_1_2_5_0800_0800.jpg, and its back views follow the second
            // pattern.
            string whiteTop = CurColor + "_1_2_?_0800_0800.jpg";
            string whiteBack = CurColor + "_2_?_3_0800_0800.jpg";
            int picindex = 1;
            if (System.IO.Directory.Exists(mainpic))
            {
                string[] filepath;
                if (PicCount > 1)
                {
                    // If no plain back view exists, the _B2C variant of the pattern is tried
                    // instead.
                    filepath = System.IO.Directory.GetFiles(mainpic, whiteBack);
                    if (filepath.Length < 1)
                        filepath = System.IO.Directory.GetFiles(mainpic, whiteBack.Replace(".jpg", "_B2C.jpg"));
                    foreach (string flstyle in filepath)
                    {
                        System.IO.FileInfo fi = new System.IO.FileInfo(flstyle);
                        string retur_value = string.Empty;
                        if (fi.Length > 1000000)
                        {
                            continue;
                        }
                        else
                        {
                            string picpath = flstyle;
                            // The logo copy is written under the same file name in the style's
                            // work folder, encoded as PNG even though the name ends in .jpg.
                            if (MarkToImage(picpath, logofile, aliPath + "\\" + fi.Name)) picpath = aliPath + "\\" + fi.Name;
                            System.Drawing.Image thumbimg = System.Drawing.Image.FromFile(picpath);
                            picpath = aliPath + "\\" + fi.Name;
                            // Thumbnail writes a _new.jpg beside it at the image's own height and
                            // width. That file is the one uploaded.
                            ic.Thumbnail(picpath, picpath.Replace(".jpg", "_new.jpg"), thumbimg.Height, thumbimg.Width, 70, ImageChange.ImgThumbnailType.Cut); ;
                            retur_value = UploadTempImage(picpath.Replace(".jpg", "_new.jpg"), fi.Name);
                            bool relbool = false;
                            int numy = 0;

                            // One upload plus up to five more while the reply lacks success.
                            // UploadTempImage itself repeats empty replies up to six times per
                            // call.
                            while (!relbool && numy < 5)
                            {
                                if (retur_value.Contains("success"))
                                {
                                    relbool = true;
                                    break;
                                }
                                retur_value = UploadTempImage(picpath.Replace(".jpg", "_new.jpg"), fi.Name);
                                numy++;
                            }

                            if (retur_value.Contains("success"))
                            {
                                JObject jo = JObject.Parse(retur_value);
                                retur_value = Tools.Instance.Analysis(jo["url"].ToString());

                                if (retur_value != "")
                                {
                                    colorphoto += retur_value + ";";
                                    break;
                                }
                            }
                            else
                            {
                            }

                            // In the back-view loop picindex also grows after a failed upload, so
                            // failures count toward PicCount there.
                            picindex++;
                        }
                        if (picindex > PicCount)
                        {
                            break;
                        }
                    }
                }

                filepath = System.IO.Directory.GetFiles(mainpic, whiteTop);
                int reputecount = filepath.Length;
                // The _B2C front views are read, and they replace the plain ones only when there
                // are more of them than plain ones; otherwise the plain list is used.
                string[] b2cpath = System.IO.Directory.GetFiles(mainpic, whiteTop.Replace(".jpg", "_B2C.jpg"));
                if (b2cpath.Length > reputecount) filepath = b2cpath;
                foreach (string flstyle in filepath)
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(flstyle);
                    string retur_value = string.Empty;
                    if (fi.Length > 1000000)
                    {
                        continue;
                    }
                    else
                    {
                        string picpath = flstyle;
                        if (MarkToImage(picpath, logofile, aliPath + "\\" + fi.Name)) picpath = aliPath + "\\" + fi.Name;
                        System.Drawing.Image thumbimg = System.Drawing.Image.FromFile(picpath);
                        picpath = aliPath + "\\" + fi.Name;
                        ic.Thumbnail(picpath, picpath.Replace(".jpg", "_new.jpg"), thumbimg.Height, thumbimg.Width, 70, ImageChange.ImgThumbnailType.Cut);
                        
                        retur_value = UploadTempImage(picpath.Replace(".jpg", "_new.jpg"), fi.Name);
                        bool relbool = false;
                        int numy = 0;

                        while (!relbool && numy < 5)
                        {
                            if (retur_value.Contains("success"))
                            {
                                relbool = true;
                                break;
                            }
                            retur_value = UploadTempImage(picpath.Replace(".jpg", "_new.jpg"), fi.Name);
                            numy++;
                        }

                        if (retur_value.Contains("success"))
                        {
                            JObject jo = JObject.Parse(retur_value);
                            retur_value = Tools.Instance.Analysis(jo["url"].ToString());

                            if (retur_value != "")
                            {
                                colorphoto += retur_value + ";";
                            }
                            // In the front-view loop picindex grows only after a successful
                            // upload, so only successes count toward PicCount.
                            picindex++;
                        }
                        else
                        {
                        }
                    }
                    if (picindex > PicCount)
                    {
                        break;
                    }
                }
            }
            // Drops the final ';'. For example, two URLs come back as url1;url2.
            if (colorphoto.Length > 1)
                colorphoto = colorphoto.Substring(0, colorphoto.Length - 1);
            return colorphoto;
        }

        /// <summary>
        /// Draws the logo in the bottom-left corner at its own pixel size and saves the result as
        /// PNG to InSavePath. Returns false when drawing or saving throws. Exceptions while loading
        /// either image happen before the try and reach the caller.
        /// </summary>
        public bool MarkToImage(string InUploadImagePath, string inLogoImagePath, string InSavePath)
        {
            bool ret_ok = true;
            System.Drawing.Bitmap
                        bmp = new System.Drawing.Bitmap(InUploadImagePath);
            System.Drawing.Image
                        img = System.Drawing.Image.FromFile(InUploadImagePath);
            if (IsPixelFormatIndexed(img.PixelFormat))
            {
                bmp = new System.Drawing.Bitmap(img.Width, img.Height,
                           System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            }
            System.Drawing.Graphics
                        g = System.Drawing.Graphics.FromImage(bmp);
            System.Drawing.Drawing2D.GraphicsPath
                        path = new System.Drawing.Drawing2D.GraphicsPath();
            System.Drawing.Bitmap
                        logoImage = new System.Drawing.Bitmap(inLogoImagePath);

            try
            {
                // The destination starts at x 0 and y equal to the image height minus the logo
                // height. For example, an 800-pixel-high photo with an 80-pixel logo gets the logo
                // drawn from y 720 down to the bottom edge.
                g.DrawImage(logoImage,
                    new System.Drawing.Rectangle(
                        0, bmp.Height - logoImage.Height,
                        logoImage.Width, logoImage.Height),
                    0, 0, logoImage.Width, logoImage.Height,
                    System.Drawing.GraphicsUnit.Pixel);
                string
                    savePath = InSavePath;
                bmp.Save(savePath, System.Drawing.Imaging.ImageFormat.Png);
            }
            catch (System.Exception)
            {
                ret_ok = false;
            }
            finally
            {
                // The bitmap and the logo are released even when drawing fails, so their files are
                // not left locked for the next step.
                path.Dispose();
                bmp.Dispose();
                logoImage.Dispose();
            }
            return ret_ok;
        }

        /// <summary>
        /// Linear search of indexedPixelFormats. Returns true when the format equals any listed
        /// entry.
        /// </summary>
        private static bool IsPixelFormatIndexed(System.Drawing.Imaging.PixelFormat imgPixelFormat)
        {
            foreach (System.Drawing.Imaging.PixelFormat pf in indexedPixelFormats)
            {
                if (pf.Equals(imgPixelFormat))
                    return true;
            }

            return false;
        }


        /// <summary>
        /// 上传临时图片
        /// </summary>
        /// <param name="filestring"></param>
        /// <param name="filename"></param>
        private string UploadTempImage(string filestring, string filename)
        {
            string retstring = string.Empty;
            IDictionary<string, string> parameters = new Dictionary<string, String>();
            parameters.Add("srcFileName", filename);
            string method = "param2/1/aliexpress.open/api.uploadTempImage/";

            AliExpressAPI.FileItem fileitem = new AliExpressAPI.FileItem(filestring);

            int irec = 0;

            // Up to six tries (irec 0 through 5). An exception rebuilds the parameters and counts
            // as an empty reply. The first non-empty reply is returned, even one that reports an
            // error.
            while (irec <= 5)
            {
                try
                {
                    retstring = AliExpressAPI.Instance.apiclickImage(method, parameters, filestring);
                }
                catch (Exception)
                {
                    parameters = new Dictionary<string, String>();
                    parameters.Add("srcFileName", filename);
                    retstring = "";
                }
                if (retstring.Length > 0)
                {
                    break;
                }
                irec++;
            }

            return retstring;
        }




        /// <summary>
        /// 上传
        /// </summary>
        /// <param name="filestring"></param>
        /// <param name="filename"></param>
        private string UploadImage(string filestring, string filename)
        {
            string retstring = string.Empty;
            IDictionary<string, string> parameters = new Dictionary<string, String>();

            AliExpressAPI smapi = new AliExpressAPI();
            string method = "param2/1/aliexpress.open/api.uploadImage4SDK";
            method = "param2/1/aliexpress.open/api.uploadTempImage";

            // srcFileName keeps the leading backslash from LastIndexOf; for example, C:\dir\a.jpg
            // sends \a.jpg. The path must contain a backslash.
            parameters.Add("srcFileName", filestring.Substring(filestring.LastIndexOf(@"\")));
            int irec = 0;

            // Six tries, sleeping two seconds after each exception, so a failing upload can block
            // the calling thread for about twelve seconds.
            while (irec <= 5)
            {
                try
                {
                    retstring = AliExpressAPI.Instance.apiclickImage(method, parameters, filestring);
                }
                catch (Exception)
                {
                    System.Threading.Thread.Sleep(2000);
                    retstring = "";
                }
                if (retstring.Length > 0)
                {
                    break;
                }
                irec++;
            }

            return retstring;
        }


        public void DownSKUN()
        {
            CheckAPItoken();

            IDictionary<string, string> parameters = new Dictionary<string, String>();
            //获取sku
            string method = "param2/1/aliexpress.open/api.findProductInfoListQuery/";
            //获取库存表信息

            DataTable invytable = UMProductBLL.Instance.GetSku(AliExpressSetting.UNION_MALL_ID, "");
            List<string> itemidlist = new List<string>();//存放在售商品ID
            string wrongItemid = string.Empty;
            for (int i = 1; i <= 35; i++)
            {
                parameters = new Dictionary<string, String>();
                //在售状态
                parameters.Add("productStatusType", "onSelling");
                parameters.Add("currentPage", i.ToString());
                string errmessage = AliExpressAPI.Instance.apiclick(method, parameters);
                JObject jo = JObject.Parse(errmessage);

                JArray jar = (JArray)jo["aeopAEProductDisplayDTOList"];
                for (int n = 0; n < jar.Count; n++)
                {
                    string tid = Tools.Instance.Analysis(jar[n]["productId"].ToString()).Trim();
                    if (!itemidlist.Contains(tid))
                        itemidlist.Add(tid);
                    wrongItemid += "'" + tid + "',";
                }
            }
            if (invytable.Rows.Count > 0)
            {
                foreach (DataRow item in invytable.Rows)
                {
                    string key = item["ukusku"].ToString().Trim();
                    if (!itemidlist.Contains(key))
                    {
                        IDictionary<string, string> parameters1 = new Dictionary<string, String>();
                        string method1 = "param2/1/aliexpress.open/api.findAeProductById/";
                        parameters1.Add("productId", "32216226319");
                        string errmessage = AliExpressAPI.Instance.apiclick(method1, parameters1);

                        JObject jo = JObject.Parse(errmessage);
                    }
                }
            }
        }

        public void NotInStore(string style)
        {
            IDictionary<string, string> parameters = new Dictionary<string, String>();
            string apiname = "param2/1/aliexpress.open/api.offlineAeProduct/";
            parameters.Add("productIds", "100010424;");
            string errmessage = AliExpressAPI.Instance.apiclick(apiname, parameters);
            JObject jo = JObject.Parse(errmessage);
        }

        public string searchProductSKU(string productID)
        {
            string retvalue = string.Empty;
            IDictionary<string, string> parameters = new Dictionary<string, String>();
            //获取在线的商品
            parameters.Add("productStatusType", "onSelling");
            //增加product过滤
            parameters.Add("productId", productID);
            string method = "param2/1/aliexpress.open/api.findProductInfoListQuery/";
            string errmessage = AliExpressAPI.Instance.apiclick(method, parameters);
            return retvalue;
        }


        /// <summary>
        /// 获取聚水潭商品与店铺商品的对应关系
        /// </summary>
        public List<KeyValuePair<string, string>> JstGetProductPlat()
        {
            DateTime sttime = DateTime.Now;
            List<JToken> itemlist = new List<JToken>();


            // Scans JST SKU mappings by modification time from a fixed start. Each window covers
            // 240 minutes and the next starts 238 minutes later, so consecutive windows overlap by
            // two minutes. Pages of 30 are read within a window until has_next is not True.
            int page_index = 1;
            DateTime starttime = new DateTime(2018, 1, 1);
            DateTime endtime = System.DateTime.Now;
            string method = "skumap.query";
            bool ret = false;
            while (!ret)
            {
                IDictionary<string, string> parameters = new Dictionary<string, String>();
                parameters.Add("page_index", page_index.ToString());
                parameters.Add("page_size", "30");
                parameters.Add("modified_begin", starttime.ToString("yyyy-MM-dd HH:mm:ss"));
                
                // The window end is always 240 minutes after its start, even when that lies in the
                // future.
                parameters.Add("modified_end", starttime.AddMinutes(240).ToString("yyyy-MM-dd HH:mm:ss"));
                string url = JST_AliexpressAPI.Instance.CreatePostUrl(method);
                string responseBody = JST_AliexpressAPI.Instance.post(url, parameters,false);
                // A rate-limit reply waits six seconds while pumping messages, then retries the
                // same page and window.
                if(responseBody.Contains("调用频次超过限制"))//访问太密集了，等待6秒
                {
                    DateTime pttime = DateTime.Now.AddSeconds(6);
                    
                    while (System.DateTime.Now.Ticks < pttime.Ticks)
                    {
                        //让系统处理Windows消息
                        Application.DoEvents();
                    }
                    continue;
                }
                JObject opt = JObject.Parse(responseBody);
                // A failed reply ends the scan with the mappings collected so far.
                if (opt["issuccess"].ToString() == "False")
                {
                    Log(method + " 返回失败：" + responseBody, "F");
                    ret = true;
                    break;
                }
                // A null datas block means the window is empty. The scan moves to the next window
                // at page 1 after two seconds, or stops once the window start is more than a day
                // ahead of now.
                if (responseBody.Contains("\"datas\":null"))
                {
                    if (starttime > DateTime.Now.AddDays(1))
                    {
                        ret = true;
                        break;
                    }
                    page_index = 1;
                    starttime = starttime.AddMinutes(238);
                    DateTime pttime = DateTime.Now.AddSeconds(2);
                    while (System.DateTime.Now.Ticks < pttime.Ticks)
                    {
                        //让系统处理Windows消息
                        Application.DoEvents();
                    }
                    continue;
                }
                JArray ja = (JArray)opt["datas"];
                foreach (var jtosk in ja)
                {
                    if (!itemlist.Contains(jtosk))
                        itemlist.Add(jtosk);
                }
                // has_next is compared with the text True. Any other value closes the window and
                // moves on, as the empty-window case does.
                if (opt["has_next"].ToString() == "True")
                {
                    page_index++;
                    DateTime pttime = DateTime.Now.AddSeconds(2);
                    while (System.DateTime.Now.Ticks < pttime.Ticks)
                    {
                        //让系统处理Windows消息
                        Application.DoEvents();
                    }
                }
                else
                {
                    if (starttime > DateTime.Now.AddDays(1))
                    {
                        ret = true;
                        break;
                    }
                    page_index = 1;
                    DateTime pttime = DateTime.Now.AddSeconds(2);
                    while (System.DateTime.Now.Ticks < pttime.Ticks)
                    {
                        //让系统处理Windows消息
                        Application.DoEvents();
                    }
                    starttime = starttime.AddMinutes(238);
                }
            }
            List<KeyValuePair<string, string>> itemlistpass = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> itemlist_error = new List<KeyValuePair<string, string>>();
            DateTime curtime = DateTime.Now;
            foreach (JToken jt in itemlist)
            {
                // sku_id must have at least 11 characters, because its prefix is used as the style
                // below. enabled true is stored as 0 and false as 1.
                string skuid = jt["sku_id"].ToString();
                string shopiid = jt["shop_i_id"].ToString();
                string shopskuid = jt["shop_sku_id"].ToString();
                string iid = jt["i_id"].ToString();
                string enabled = jt["enabled"].ToString().ToLower() == "true" ? "0" : "1";
                // When the ERP item id equals the shop item id, the SKU's 11-character prefix is
                // used as the item id instead.
                if (iid == shopiid)
                    iid = skuid.Substring(0, 11);
                if (enabled == "1")
                {
                }
                if (shopiid == skuid.Substring(0, 11))
                {
                }
                // Each mapping is written at SKU level. Enabled mappings are also written at item
                // level, with the item and shop item ids in the SKU positions.
                UnionMallBll.UMProductBLL.Instance.GetSku(AliExpressSetting.UNION_MALL_CHANNELID, iid, skuid, shopiid, shopskuid, enabled);
                //处理SKU为绑定状态下的情况
                if (enabled == "0")
                    UnionMallBll.UMProductBLL.Instance.GetSku(AliExpressSetting.UNION_MALL_CHANNELID, "", iid, "", shopiid, enabled);
                // itemlistpass collects distinct pairs of style prefix and shop item id for
                // enabled mappings. KeyValuePair compares by value, so repeated mappings are added
                // only once.
                if (!itemlistpass.Contains(new KeyValuePair<string, string>(skuid.Substring(0, 11), shopiid)) && enabled == "0" && skuid != "参数为空")
                {
                    itemlistpass.Add(new KeyValuePair<string, string>(skuid.Substring(0, 11), shopiid));
                }
                else
                {
                    itemlist_error.Add(new KeyValuePair<string, string>(skuid, shopiid));
                }
            }
            return itemlistpass;
        }
        [Obsolete("不需要")]
        public void JstGetProduct()
        {
            List<JToken> itemlist = new List<JToken>();
            int page_index = 1;
            DateTime starttime = System.DateTime.Now;
            string method = "skumap.query";
            bool ret = false;
            while (!ret)
            {
                IDictionary<string, string> parameters = new Dictionary<string, String>();
                parameters.Add("page_index", page_index.ToString());
                parameters.Add("page_size", "50");
                parameters.Add("modified_begin", starttime.AddDays(-6).ToString("yyyy-MM-dd HH:mm:ss"));
                parameters.Add("modified_end", starttime.ToString("yyyy-MM-dd HH:mm:ss"));
                string url = JST_AliexpressAPI.Instance.CreatePostUrl(method);
                string responseBody = JST_AliexpressAPI.Instance.post(url, parameters,false);
                JObject opt = JObject.Parse(responseBody);
                if (opt["issuccess"].ToString() == "False")
                {
                    continue;
                }
                if (responseBody.Contains("\"datas\":null"))
                {
                    if (starttime < new DateTime(2015, 1, 1))
                    {
                        ret = true;
                        break;
                    }
                    page_index = 1;
                    starttime = starttime.AddDays(-6);
                    continue;
                }
                JArray ja = (JArray)opt["datas"];
                foreach (var jtosk in ja)
                {
                    if (!itemlist.Contains(jtosk))
                        itemlist.Add(jtosk);
                }
                if (opt["has_next"].ToString() == "True")
                {
                    page_index++;
                }
                else
                {
                    if (starttime < new DateTime(2010, 1, 1))
                    {
                        ret = true;
                        break;
                    }
                    page_index = 1;
                    starttime = starttime.AddDays(-6);
                }
            }
            foreach (JToken jt in itemlist)
            {
                string shopid = jt["shop_id"].ToString();
                string skuid = jt["sku_id"].ToString();
                string iid = jt["i_id"].ToString();
                string shopskuid = jt["shop_sku_id"].ToString();
                string shopiid = jt["shop_i_id"].ToString();
                string enabled = jt["enabled"].ToString().ToLower() == "true" ? "0" : "1";
            }
        }

        [Obsolete("不需要")]
        public void DownloadProductFromMall()
        {
            string method = "sku.source.query";
            IDictionary<string, string> parameters = new Dictionary<string, String>();
            parameters.Add("shop_id", "10110059");
            parameters.Add("modified_begin", System.DateTime.Now.AddDays(-6).ToString("yyyy-MM-dd HH:mm:ss"));
            parameters.Add("modified_end", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            parameters.Add("page_index", "1");
            parameters.Add("page_size", "50");
            string url = JST_AliexpressAPI.Instance.CreatePostUrl(method);
            string responseBody = JST_AliexpressAPI.Instance.post(url, parameters,false);
        }
        /// <summary>
        /// 更新聚水潭商品库存
        /// </summary>
        /// <param name="skuID"></param>
        /// <param name="Qty"></param>
        /// <returns></returns>
        public bool JstUpdateonhand(string skuID, int Qty)
        {
            // Posts stock.upload.plate with a fixed shop_id, sku_id and qty. The reply is not
            // inspected, and true is returned once post returns.
            bool ret = false;
            //调用的接口名
            string method = "stock.upload.plate";
            Dictionary<String, String> paramsMap = new Dictionary<string, string>();
            paramsMap.Add("shop_id", "10110059");
            paramsMap.Add("sku_id", skuID);
            paramsMap.Add("qty", Qty.ToString());

            string url = JST_AliexpressAPI.Instance.CreatePostUrl(method);
            string responseBody = JST_AliexpressAPI.Instance.post(url, paramsMap, true);
            ret = true;
            return ret;
        }

        /// <summary>
        /// 更新聚水潭商品库存
        /// </summary>
        /// <param name="shopiid"></param>
        /// <param name="shopSkuIID"></param>
        /// <param name="Qty"></param>
        /// <returns></returns>
        public bool JstUpdateonhand(string shopiid, string shopSkuIID, int Qty)
        {
            // Same stock call, keyed by shop item id and shop SKU id instead of the ERP SKU id.
            bool ret = false;
            //调用的接口名
            string method = "stock.upload.plate";
            Dictionary<String, String> paramsMap = new Dictionary<string, string>();
            paramsMap.Add("shop_id", "10110059");
            paramsMap.Add("shop_i_id", shopiid);
            paramsMap.Add("shop_sku_id", shopSkuIID);
            paramsMap.Add("qty", Qty.ToString());
            string url = JST_AliexpressAPI.Instance.CreatePostUrl(method);
            string responseBody = JST_AliexpressAPI.Instance.post(url, paramsMap, true);
            // Success means only that the reply text contains 成功. Any other reply, including an
            // error message, returns false.
            if (responseBody.Contains("成功"))
            {
                ret = true;
            }
            else
            {
                ret = false;
            }

            return ret;
        }
        /// <summary>
        /// 聚水潭的指定库存同步ERP
        /// </summary>
        /// <param name="skuID"></param>
        public void JstOnhandUploadERP(string skuID)
        {

            //调用的接口名
            string method = "inventory.upload";
            // Sends inventory.upload for one SKU with quantity 0 and the current time as modified.
            // The reply is not read.
            Dictionary<String, String> paramsMap = new Dictionary<string, string>();
            paramsMap.Add("sku_id", skuID);
            paramsMap.Add("qty", "0");
            paramsMap.Add("modified", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            string url = JST_AliexpressAPI.Instance.CreatePostUrl(method);
            string responseBody = JST_AliexpressAPI.Instance.post(url, paramsMap, true);
        }
        /// <summary>
        /// 聚水潭的指定商品同步ERP
        /// </summary>
        /// <param name="styleID"></param>
        public void JstProductUploadERP(string styleID)
        {
            //调用的接口名
            string method = "item.upload";
            Dictionary<String, String> paramsMap = new Dictionary<string, string>();
            paramsMap.Add("shop_id", "14585");
            paramsMap.Add("i_id", "01115900001");
            paramsMap.Add("shop_i_id", "115900ali");
            paramsMap.Add("name", "束腿慢跑裤");
            paramsMap.Add("sale_price", "123");
            paramsMap.Add("enabled", "1");
            paramsMap.Add("brand_name", "示例品牌");
            paramsMap.Add("market_price", "150");

            StringBuilder productSku = new StringBuilder();
            Dictionary<String, String> dicMap = new Dictionary<string, string>();
            dicMap.Add("sku_id", "011159000010101");
            dicMap.Add("shop_sku_id", "1159000101ali");
            dicMap.Add("name", "慢跑裤01色01码");
            dicMap.Add("sale_price", "123");
            dicMap.Add("color", "黑色");
            dicMap.Add("properties_name", "颜色");
            dicMap.Add("properties_value", "黑色");
            dicMap.Add("pic", "");
            dicMap.Add("pic_big", "");
            dicMap.Add("enabled", "1");
            dicMap.Add("market_price", "150");
            dicMap.Add("brand_name", "示例品牌");
            string tempStr = JST_AliexpressAPI.Instance.BuildQueryPara(dicMap);
            productSku.Append("{" + tempStr + "}");

            //skus 业务参数 

            paramsMap.Add("skus", "[" + productSku.ToString() + "]");
            string url = JST_AliexpressAPI.Instance.CreatePostUrl(method);
            string responseBody = JST_AliexpressAPI.Instance.post(url, paramsMap, true);
        }
        /// <summary>
        /// Every &lt; and &gt; is removed from the message, so the &lt;/br&gt; breaks that callers
        /// include come out as /br. The message is wrapped with title, user and machine lines and
        /// sent to the F, T and C role addresses from GetEmailRole.
        /// </summary>
        public void SendMail(string Title, string Message)
        {
            Message = Message.Replace("<", "");
            Message = Message.Replace(">", "");
            StringBuilder htmlstr = new StringBuilder();
            htmlstr.AppendLine("<span>" + Title + ":");
            htmlstr.AppendLine("</br>");
            htmlstr.AppendLine("出错信息:");
            htmlstr.AppendLine("</br>");
            htmlstr.AppendLine(Message);
            htmlstr.AppendLine("</br>");
            htmlstr.AppendLine("操作人:" + Environment.UserName);
            htmlstr.AppendLine("</br>");
            htmlstr.AppendLine("操作机号:" + Environment.MachineName);
            htmlstr.AppendLine("</br>");
            htmlstr.AppendLine("</span>");
            string body = htmlstr.ToString();
            //发送邮件
            SystemFunction.SendMail(Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "F"),
                    Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(AliExpressSetting.UNION_MALL_ID, "C"),
                    Title, body);
        }

        /// <summary>
        /// Mutable holder of product fields, filled by GetCurAliExpressProductItem or by the upload
        /// code and then copied field by field into request dictionaries. Initialized fields are
        /// the values sent when nothing overwrites them. errmsg is set only when a product read
        /// fails.
        /// </summary>
        public class AliExpress
        {
            public string detail;
            public int deliveryTime;
            public int categoryId;
            public string subject;
            public string keyword;
            public string productMoreKeywords1;
            public string productMoreKeywords2;
            public int groupId;
            public string productPrice;
            public bool isImageWatermark;
            public string imageURLs;
            public int packageLength;
            public int packageWidth;
            public int packageHeight;
            public string grossWeight;
            public int baseUnit;
            public int addUnit;
            public string addWeight;
            public int bulkOrder;
            public int bulkDiscount;
            public string mobileDetail;
            public string aeopAeProductSKUs;
            public string aeopAeProductPropertys;
            public string productStatusType;
            public string errmsg;
            public long promiseTemplateId = 0L;
            /// <summary>
            /// Never read from the API, so edits built from a read product send this value unless
            /// the code sets another one.
            /// </summary>
            public string freightTemplateId = "703863231";
            public string isImageDynamic = "true";
            public string productUnit = "100000015";
            public string packageType = "false";
            public int lotNum = 1;
            public string isPackSell = "false";
            public int wsValidNum = 30;
            public string src = "isv";
        }

        /// <summary>
        /// Typed shape of one aeopSKUProperty entry. GenSalesProperty writes the same fields as
        /// hand-built JSON text.
        /// </summary>
        public class aeopSKUProperty
        {
            public int skuPropertyId;
            public int propertyValueId;
            public string propertyValueDefinitionName;
            public string skuImage;
        }

        /// <summary>
        /// Typed shape of part of a SKU entry. The SKU JSON sent to the API is built as text in
        /// GenSalesProperty.
        /// </summary>
        public class aeopAeProductSKUs
        {
            public string skuPrice;
            public string skuCode;
            public string skuStock;
        }
    }
}
