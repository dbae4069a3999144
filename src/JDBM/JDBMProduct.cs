/*
 * Syncs products of the JDBM mall with the 360buy open API: stock pushes, SKU id lookup and
 * description updates. Most other ISyncProduct members throw NotSupportedException. Stock work
 * runs from UpdateOnhand through updateonhandAll, UpdateOnhandbyStyle or UpdateOnhandBySku to
 * APIupdateInvy, which calls 360buy.sku.stock.update and records the result through UMProductBLL.
 * When no mall SKU id is stored for a local item, the style and SKU paths first query
 * 360buy.sku.custom.get by outer_id. Each call builds a new JDBMAPI, sends a JSON string built by
 * concatenation and parses the reply with JObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using UnionMallBll;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnionMallEntity;

namespace UnionMallSync.JDBM
{
    public class JDBMProduct : Handler, ISyncProduct
    {
        #region ISyncProduct 成员

        /// <summary>
        /// Takes a type argument and does nothing; the parameterless DownloadSku performs the SKU
        /// id download.
        /// </summary>
        public void DownloadSku(string type)
        {
            
        }

        /// <summary>
        /// 读取商品描述
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public string GetHtml(string styleID)
        {
            return loadHtml(styleID);
        }
       

        public void FreeShipping()
        {
            throw new NotSupportedException();
        }

        public void FreeShipping(string styleID)
        {
            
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
            // Same work as UpdateOnhand("ALL"): every style listed for this mall.
            updateonhandAll();
        }

        public void UpdateOnhand(string styleID)
        {

            // Dispatches on the form of styleID. "all" in any letter case runs every style, a
            // value of exactly 15 characters is treated as one SKU code, and anything else as a
            // style code. A null styleID throws NullReferenceException at ToUpper.
            if (styleID.ToUpper() == "ALL")
                updateonhandAll();
            else if (styleID.Length == 15)
                UpdateOnhandBySku(styleID);
            else
                UpdateOnhandbyStyle(styleID);
        }

        public void UpdateDesc()
        {
            throw new NotSupportedException();
        }

        public void UpdateDesc(string styleID)
        {
            // The bool returned by updatehtmldesc is dropped, so the caller gets no success or
            // failure from this call.
            updatehtmldesc(styleID);
        }

        public void UpdateImage(string styleID)
        {
            throw new NotSupportedException();
        }

        public void UploadProduct()
        {
        }

        public void UploadProduct(string styleID)
        {
            throw new NotSupportedException();
        }

        public void DownloadSku()
        {
            // Looks up and stores 360buy SKU ids for every style of this mall through
            // saveJDIDByStyle.
            saveJDID();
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

        public IDictionary GetStylItem(string styleID)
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

        #endregion
        
        /// <summary>
        /// 更新外埠描述
        /// </summary>
        /// <param name="styleid"></param>
        /// <returns></returns>
        private bool updatehtmldesc(string styleid)
        {
            // Starts true and becomes false if any row's reply lacks ware_update_response or
            // carries a code other than "0". Later rows still run after a failure, and an empty
            // table returns true.
            bool Success = true;
            DataTable dt = UMProductBLL.Instance.JD_Getwaid(styleid).Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                // ukusty is inserted unquoted as ware_id in the JSON below, so it must be numeric
                // text for the JSON to parse.
                string id = dr["ukusty"].ToString().Trim();
                MALLHTML.WS g_mallhtml = new MALLHTML.WS();
                string api360 = "360buy.ware.update";
                // The HTML is fetched with the parent mall id and the given style, not the row.
                // Every row of the same style therefore sends the same notes.
                string html = g_mallhtml.Get360BuyAllHtml(JDBMSetting.UNION_MALL_ID_Fater, styleid);
                // Line breaks and tabs are dropped, double quotes become single quotes and "#" is
                // removed. The HTML is pasted inside a JSON string literal built by concatenation,
                // so a remaining double quote would end the notes value early.
                html = html.Replace("\r\n", "");
                html = html.Replace("\n", "");
                html = html.Replace("\t", "");
                html = html.Replace("\r", "");
                html = html.Replace("\"", "'");
                html = html.Replace("#", "");
                string jsonArr = "{\"ware_id\": " + id + ",\"notes\":\"" + html + "\"}";


                JDBMAPI jdApi = new JDBMAPI();
                string RequestUrl = jdApi.GetUrlApi2(api360, jsonArr);
                string result = string.Empty;
                jdApi.invokeApi(RequestUrl, ref result, true);
                // Indexing a JObject by a missing key gives null, which the next test treats as a
                // failure.
                JObject item = ((JObject)JObject.Parse(result)["ware_update_response"]);

                if (item == null || Tools.Instance.Analysis(item["code"].ToString()) != "0")
                    Success = false;
            }
            return Success;

        }

        /// <summary>
        /// 获取产品描述
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        private string loadHtml(string styleID)
        {
            // Joins the stored style description and the style's default colour into the mall HTML
            // through UMProductBLL.GetHtmlDesc for mall id JDBM.
            string desc = UMProductBLL.Instance.GetStyleDesc(styleID);
            string colorid = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            string html = UMProductBLL.GetHtmlDesc(JDBMSetting.UNION_MALL_ID, styleID, colorid, desc);
            return html;
        }

        private void saveJDID()
        {
            List<String> styles = new List<string>();

            // Each listed style goes to saveJDIDByStyle in turn; an empty list does nothing.
            styles = UMProductBLL.Instance.GetStyleArr(JDBMSetting.UNION_MALL_ID);
            if (styles.Count > 0)
            {
                foreach (string style in styles)
                {
                    saveJDIDByStyle(style);
                }
            }
        }

        /// <summary>
        /// 获取商品ID
        /// </summary>
        /// <param name="styleid"></param>
        public void saveJDIDByStyle(string styleid)
        {
            // Rows come from GetYouLeItem. The trimmed skunid of each row is sent as the 360buy
            // outer_id.
            DataTable dt = UMProductBLL.Instance.GetYouLeItem(JDBMSetting.UNION_MALL_ID, styleid);

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row has its own try, so a failed request or parse for one skunid is
                    // recorded and the loop moves on to the next row.
                    try
                    {
                        #region 查不到JD产品ID再查

                        {


                            string api360 = "360buy.sku.custom.get";
                            string fields = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                            // Asks for the listed fields of the SKU whose outer_id equals the
                            // trimmed skunid.
                            string jsonArr = "{\"fields\":\"" + fields + "\",\"outer_id\":\"" + dr["skunid"].ToString().Trim() + "\"}";

                            JDBMAPI jdApi = new JDBMAPI();
                            string RequestUrl = jdApi.GetUrlApi2(api360, jsonArr);
                            string result = string.Empty;
                            jdApi.invokeApi(RequestUrl, ref result, true);
                            // The raw reply text is searched for error_response. When it is
                            // absent, the reply is read as sku_custom_get_response.
                            if (!result.Contains("error_response"))
                            {

                                JObject item = ((JObject)JObject.Parse(result)["sku_custom_get_response"]);
                                if (Tools.Instance.Analysis(item["code"].ToString()) == "0")
                                {

                                    // A non-empty sku object that has a sku_id links the local
                                    // skunid to the returned ids. An empty sku marks the skunid
                                    // with status "1" through SaveJDSkuStat. A code other than "0"
                                    // does neither.
                                    if (!string.IsNullOrEmpty(Tools.Instance.Analysis(item["sku"].ToString())))
                                    {
                                        JObject items = (JObject)item["sku"];
                                        if (!string.IsNullOrEmpty(Tools.Instance.Analysis(items["sku_id"].ToString())))
                                        {

                                            // GetSku gets the mall id, the trimmed skunid, the
                                            // returned sku_id and "0". SaveStyleOutID gets the
                                            // mall id, ware_id, skunid and sku_id.
                                            UMProductBLL.Instance.GetSku(JDBMSetting.UNION_MALL_ID, dr["skunid"].ToString().Trim(), Tools.Instance.Analysis(items["sku_id"].ToString()), "0");
                                            UMProductBLL.Instance.SaveStyleOutID(JDBMSetting.UNION_MALL_ID, Tools.Instance.Analysis(items["ware_id"].ToString()), dr["skunid"].ToString().Trim(), Tools.Instance.Analysis(items["sku_id"].ToString()));
                                        }
                                    }
                                    else//没有这个skunid
                                    {
                                        UMProductBLL.Instance.SaveJDSkuStat(JDBMSetting.UNION_MALL_ID, dr["skunid"].ToString().Trim(), "1");//没有做同步的skun
                                    }
                                }


                            }
                            else
                            {
                                // The zh_desc text of the error reply goes to the log with flag F;
                                // nothing is saved for the row.
                                JObject item = ((JObject)JObject.Parse(result)["error_response"]);
                                Log(dr["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(item["zh_desc"].ToString()), "F");
                            }

                        }


                        #endregion

                    }

                    catch (Exception ex)
                    {

                        // Exceptions go both to the log and to SaveLog, keyed by mall id and
                        // skunid.
                        Log(dr["skunid"].ToString().Trim() + "提取SKU:" + ex.Message, "F");
                        UMProductBLL.Instance.SaveLog(JDBMSetting.UNION_MALL_ID, dr["skunid"].ToString().Trim(), "提取SKU " + ex.Message);
                    }

                }
            }
        }

        /// <summary>
        /// 更新所有库存
        /// </summary>
        private void updateonhandAll()
        {
            // Runs UpdateOnhandbyStyle for each style listed for this mall; each style handles its
            // own row errors.
            List<string> styles = new List<string>();
            styles = UMProductBLL.Instance.GetStyleArr(JDBMSetting.UNION_MALL_ID); 
            if (styles.Count > 0)
            {
                foreach (string style in styles)
                {
                    UpdateOnhandbyStyle(style);
                }
            }
        }

        private void UpdateOnhandbyStyle(string style)
        {

            // Loads the style's items with the arguments "N" and 2. Each row must carry skun,
            // onhand and rstamp, and rstamp must parse as a Guid, or the row ends in the catch.
            DataTable dt = UMProductBLL.Instance.UpLoadItem(JDBMSetting.UNION_MALL_ID, style, "N",2);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        // Gets the stored mall SKU ids for the skun. If there is at least one, the
                        // stock is pushed once per ukusku and no lookup request is made.
                        DataTable mallIds = UMProductBLL.Instance.GetMallIDDT(JDBMSetting.UNION_MALL_ID, dr["skun"].ToString());
                         if (mallIds.Rows.Count>0)
                         {
                             foreach (DataRow mallIdRow in mallIds.Rows)
                             {
                                 APIupdateInvy(mallIdRow["ukusku"].ToString(), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid( dr["rstamp"].ToString()));
                             }
                         }
                         else
                         {
                        #region 查不到再查
                        // No stored id: the SKU is found by outer_id = skun, stock is pushed to
                        // the returned sku_id, and ware_id and sku_id are saved for the trimmed
                        // skun. A code other than "0" or an empty sku ends the row without a log
                        // entry.
                        string api360 = "360buy.sku.custom.get";
                        string fields = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                        string jsonArr = "{\"fields\":\"" + fields + "\",\"outer_id\":\"" + dr["skun"].ToString() + "\"}";

                        JDBMAPI jdApi = new JDBMAPI();
                        string RequestUrl = jdApi.GetUrlApi2(api360, jsonArr);
                        string result = string.Empty;
                        jdApi.invokeApi(RequestUrl, ref result, true);
                        if (!result.Contains("error_response"))
                        {

                            JObject item = ((JObject)JObject.Parse(result)["sku_custom_get_response"]);
                            if (Tools.Instance.Analysis(item["code"].ToString()) == "0")
                            {

                                if (!string.IsNullOrEmpty(Tools.Instance.Analysis(item["sku"].ToString())))
                                {
                                    JObject items = (JObject)item["sku"];
                                    APIupdateInvy(Tools.Instance.Analysis(items["sku_id"].ToString()), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                                    UMProductBLL.Instance.SaveStyleOutID(JDBMSetting.UNION_MALL_ID, Tools.Instance.Analysis(items["ware_id"].ToString()), dr["skun"].ToString().Trim(), Tools.Instance.Analysis(items["sku_id"].ToString()));

                                }
                            }

                        }
                        else
                        {
                            // An API error is logged and mailed, using addresses from
                            // Tools.GetEmailRole for JDBM with the keys F, T and C.
                            JObject item = ((JObject)JObject.Parse(result)["error_response"]);
                            Log(dr["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(item["zh_desc"].ToString()), "F");

                            string strs = string.Empty;
                            strs = dr["skunid"].ToString().Trim() + "更新库存失败,提取SKU：</br>错误信息：" + Tools.Instance.Analysis(item["zh_desc"].ToString());
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("JDBM", "F"), Tools.Instance.GetEmailRole("JDBM", "T"), Tools.Instance.GetEmailRole("JDBM", "C"), "JDBM更新库存失败API出错", strs);
                        }

                        #endregion
                        }
                    }
                    catch (Exception  ex)
                    {

                        // Any exception in the row, such as a bad Guid, a failed request or a
                        // failed parse, is logged and mailed, and then the next row runs.
                        Log(dr["skun"].ToString()+"提取京东ID出错 " + ex.Message, "F");
                        string strs = string.Empty;
                        strs = dr["skun"].ToString().Trim() + "更新库存失败,提取京东ID出错：</br>错误信息：" + ex.Message.ToString();
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("JDBM", "F"), Tools.Instance.GetEmailRole("JDBM", "T"), Tools.Instance.GetEmailRole("JDBM", "C"), 
                            "JDBM更新库存失败API出错", strs);
                    }

                }
            }
        }
        private void UpdateOnhandBySku(string skun)
        {
            // The first 11 characters of the 15-character SKU code select the style. Only rows
            // whose skun contains the full code are processed, so "ABCDEFGHIJK0102" loads style
            // "ABCDEFGHIJK" and keeps the rows with that skun.
            DataTable dt = UMProductBLL.Instance.UpLoadItem(JDBMSetting.UNION_MALL_ID, skun.Substring(0, 11), "N", 2);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        if (dr["skun"].ToString().Contains(skun))
                        {

                            // Same two paths as UpdateOnhandbyStyle: push to each stored ukusku,
                            // or look the SKU up by outer_id and save the returned ids.
                            DataTable mallIds = UMProductBLL.Instance.GetMallIDDT(JDBMSetting.UNION_MALL_ID, dr["skun"].ToString());
                            if (mallIds.Rows.Count > 0)
                            {
                                foreach (DataRow mallIdRow in mallIds.Rows)
                                {
                                    APIupdateInvy(mallIdRow["ukusku"].ToString(), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                                }
                            }
                            else
                            {
                        #region 查不到再查
                        {

                        string api360 = "360buy.sku.custom.get";
                        string fields = "sku_id,shop_id,ware_id,status,attributes,stock_num,jd_price,cost_price,market_price,outer_id,created,modified";
                        string jsonArr = "{\"fields\":\"" + fields + "\",\"outer_id\":\"" + dr["skun"].ToString() + "\"}";

                        JDBMAPI jdApi = new JDBMAPI();
                        string RequestUrl = jdApi.GetUrlApi2(api360, jsonArr);
                        string result = string.Empty;
                        jdApi.invokeApi(RequestUrl, ref result, true);
                        if (!result.Contains("error_response"))
                        {

                            JObject item = ((JObject)JObject.Parse(result)["sku_custom_get_response"]);
                            if (Tools.Instance.Analysis(item["code"].ToString()) == "0")
                            {

                                if (!string.IsNullOrEmpty(Tools.Instance.Analysis(item["sku"].ToString())))
                                {
                                    JObject items = (JObject)item["sku"];
                                    APIupdateInvy(Tools.Instance.Analysis(items["sku_id"].ToString()), dr["onhand"].ToString(), dr["skun"].ToString(), new Guid(dr["rstamp"].ToString()));
                                    UMProductBLL.Instance.SaveStyleOutID(JDBMSetting.UNION_MALL_ID, Tools.Instance.Analysis(items["ware_id"].ToString()), dr["skun"].ToString().Trim(), Tools.Instance.Analysis(items["sku_id"].ToString()));

                                }
                            }

                        }
                        else
                        {
                            JObject item = ((JObject)JObject.Parse(result)["error_response"]);
                            Log(dr["skunid"].ToString().Trim() + "提取SKU:" + Tools.Instance.Analysis(item["zh_desc"].ToString()), "F");

                            string strs = string.Empty;
                            strs = dr["skunid"].ToString().Trim() + "更新库存失败,提取SKU失败</br>错误信息：" + Tools.Instance.Analysis(item["zh_desc"].ToString());
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("JDBM", "F"), Tools.Instance.GetEmailRole("JDBM", "T"), Tools.Instance.GetEmailRole("JDBM", "C"), "JDBM更新库存失败API出错", strs);

                        }

                        }
                        #endregion
                            }
                        }

                    }
                    catch (Exception ex)
                    {

                        // Unlike the style path, exceptions here are only logged, not mailed.
                        Log(dr["skun"].ToString() + "提取京东ID出错 " + ex.Message, "F");
                    }

                }
            }
        }
        /// <summary>
        /// 提交库存更新API
        /// </summary>
        /// <param name="mallid"></param>
        /// <param name="onhand"></param>
        private void APIupdateInvy(string mallid, string onhand, string skunid, Guid stamp)
        {
            #region 200410081583015010 Fields
            //detail	商品详情	N
            //outer_id	商家外部编码(可以用来当唯一的标识来用)	Y
            //ware_id	商品编号	N
            //skus	商品中的SKU集合	N
            //sku	SKU信息	N
            //sku_id	SKU编号	N
            //properties	Sku的销售属性组合字符串（格式是p1:v1;p2:v2）	N
            //market_price	京东价，单位为：元，精确到分	N
            //jd_price	京东价，单位为：元，精确到分	N
            //stock_num	库存数量	Y
            //sku_outer_id	SKU商家外部编码(可以用来当唯一的标识来用)	Y
            //created	创建时间，格式:yyyy-MM-dd HH:mm:ss	N
            //modified	修改时间，格式:yyyy-MM-dd HH:mm:ss	N
            #endregion
            if (!string.IsNullOrEmpty(mallid))
            {
                // Reached only when mallid is non-empty; otherwise the method returns without a
                // request, log or save.
                string api360 = "360buy.sku.stock.update";

                // quantity is sent as a JSON string taken from onhand unchanged. sku_id is the
                // 360buy SKU id and outer_id is the local skun.
                string jsonArr = "{\"outer_id\":\"" + skunid + "\",\"quantity\":\"" + onhand.ToString() + "\",\"sku_id\":\"" + mallid + "\"}";

                JDBMAPI jdApi = new JDBMAPI();
                string RequestUrl = jdApi.GetUrlApi2(api360, jsonArr);
                string result = string.Empty;
                jdApi.invokeApi(RequestUrl, ref result, true);
                if (!result.Contains("error_response"))
                {
                       
                    JObject item = ((JObject)JObject.Parse(result)["ware_sku_stock_update_response"]);
                    // On code "0", the quantity is saved as the item's stock, and a "Y" row with
                    // the given stamp goes to the stock log for UNION_MALL_CHANNEL.
                    if (Tools.Instance.Analysis(item["code"].ToString()) == "0")
                    {
                        Log(skunid + "商城ID" + mallid + "更新成功 库存为" + onhand.ToString()+" 时间戳:"+ stamp.ToString());
                        // int.Parse needs onhand to be plain integer text such as "12". "12.0"
                        // throws FormatException after the API has already accepted the update,
                        // and the exception reaches the caller's catch.
                        UMProductBLL.Instance.SaveItemInvy(JDBMSetting.UNION_MALL_ID, skunid, int.Parse(onhand.ToString()));
                        UMProductBLL.Instance.SaveInvyLog(int.Parse(JDBMSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand.ToString()),"Y", "");
                    }
                    else
                    {
                        Log(skunid + "更新库存失败 " + Tools.Instance.Analysis(item["code"].ToString()), "F"+" 时间戳:" + stamp.ToString());
                        UMProductBLL.Instance.SaveInvyLog(int.Parse(JDBMSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand.ToString()),"F", "更新库存失败 " + Tools.Instance.Analysis(item["code"].ToString()));
                        // A failure whose zh_desc says the SKU does not belong to this merchant
                        // (不属于这个商家) is logged and saved as "F" but not mailed.
                        if (! ( Tools.Instance.Analysis(item["zh_desc"].ToString().Trim()).Contains("不属于这个商家")))
                        {
                            string strs = string.Empty;
                            strs = skunid + "更新库存失败,更新库存量为："+onhand+"</br>错误信息：" + Tools.Instance.Analysis(item["code"].ToString());
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("JDBM", "F"), Tools.Instance.GetEmailRole("JDBM", "T"), Tools.Instance.GetEmailRole("JDBM", "C"), "JDBM更新库存失败API出错", strs.ToString());
                        }

                    }

                }
                else
                {
                    JObject item = ((JObject)JObject.Parse(result)["error_response"]);
                    Log(skunid + "更新库存失败 " + Tools.Instance.Analysis(item["zh_desc"].ToString()), "F" + " 时间戳:" + stamp.ToString());
                    UMProductBLL.Instance.SaveInvyLog(int.Parse(JDBMSetting.UNION_MALL_CHANNEL), skunid, stamp, int.Parse(onhand.ToString()),"F", "更新库存失败 " + Tools.Instance.Analysis(item["zh_desc"].ToString()));
                    
                    
                   // For an error_response reply, mail is also skipped when zh_desc says the SKU
                   // was already deleted (已经删除).
                   if (!( Tools.Instance.Analysis(item["zh_desc"].ToString().Trim()).Contains("不属于这个商家")|| Tools.Instance.Analysis(item["zh_desc"].ToString().Trim()).Contains("已经删除")))
                    {
                        string strs = string.Empty;
                        strs = skunid + "更新库存失败,更新库存量为："+onhand.ToString()+"</br>错误信息：" + Tools.Instance.Analysis(item["zh_desc"].ToString());
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("JDBM", "F"), Tools.Instance.GetEmailRole("JDBM", "T"), Tools.Instance.GetEmailRole("JDBM", "C"), "JDBM更新库存失败API出错", strs);
                    }
                   
                }
            }
        }

    }
}
