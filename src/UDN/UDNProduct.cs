/*
 * Pushes stock quantities, prices and product status to the UDN platform, and pulls products under
 * review from it. Each API method rebuilds the shared m_listParam form list and posts it through
 * UDNAPI.posthttps to a path under UDNSetting.UNION_API_URL; known success replies become an empty
 * string, so any non-empty result means an error. UpdateOnhand without arguments reads UDN SKU ids
 * from the database and routes each one by length to UpdateStyleInvy or UpdateSkuInvy. Those
 * methods read warehouse stock through UMProductBLL, push it with UpdateSkuQty and log each result
 * with SaveInvyLog. DownloadSKU walks every result page and passes each product to
 * UMProductBLL.GetSku.
 */
using System;
using System.Xml;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Tiger.Common;
using UnionMallBll;
using UnionMallEntity;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using System.Net.Mime;

namespace UnionMallSync.UDN
{
    /// <summary>
    /// UDN的商品更新
    /// </summary>
    public class UDNProduct:Handler,ISyncProduct
    {
        /// <summary>
        /// Each API method replaces this shared form list with a new list before posting, so no
        /// parameters carry over between calls.
        /// </summary>
        List<KeyValuePair<string, string>> m_listParam = null;

        #region 下载货品
        /// <summary>
        /// 下载货品
        /// </summary>
        public void DownloadSku()
        {
            DownloadSKU();
        }
        #endregion

        #region 更新库存
        /// <summary>
        /// 更新库存
        /// </summary>
        public void UpdateOnhand()
        {
            // Only rows for site udn whose ukgsku is not exactly 12 characters long are refreshed
            // here.
            string sql = "SELECT ukgsku FROM  dbo.unskun WHERE uksite = 'udn' AND LEN(ukgsku) <> 12";
            DataSet ds = DBClient.GetDBData(sql, Tools.tiger13eshopconn);

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                string skuid = dr[0].ToString();
                UpdateOnhand(skuid);
            }
        }
        /// <summary>
        /// 更新库存(可以为空）
        /// </summary>
        /// <param name="styleID">styleID</param>
        public void UpdateOnhand(string styleID)
        {
            // Id collects error text from the update methods and is discarded when this method
            // returns.
            string Id = string.Empty;
            
            // An 11-character id is treated as a style; every other length, including 15 and 12,
            // goes to UpdateSkuInvy.
            if (styleID.Length == 11)
            {
                UpdateStyleInvy(styleID, ref Id);
            }
            else if (styleID.Length == 15 || styleID.Length == 12)
            {
                UpdateSkuInvy(styleID, ref Id);
            }
            else
            {
                UpdateSkuInvy(styleID, ref Id);
            }
        }
        #endregion

        #region 更新价格
        /// <summary>
        /// 更新价格
        /// </summary>
        /// <param name="styleID">styleID</param>
        public void UpdatePrice(string styleID)
        {
            string Id    = string.Empty;
            decimal onlinePrice;            
            // onlinePrice is the style's original price from UMProductBLL for the configured mall
            // and market.
            onlinePrice  = UMProductBLL.Instance.GetstyleOriPrice(UDNSetting.UNION_MALL_ID, styleID, UDNSetting.UNION_MALL_Market); 
            decimal instockPrice;
            instockPrice = default(decimal);
            decimal curPrice;
            curPrice     = default(decimal);
            // instockPrice was just set to zero, so this branch always runs: the style price is
            // read, and curPrice is 87 percent of it, so 1000 gives 870.
            if (instockPrice == decimal.Zero)
            {
                instockPrice = UMProductBLL.Instance.GetstylePrice(UDNSetting.UNION_MALL_ID, styleID, UDNSetting.UNION_MALL_Market);
                curPrice     =instockPrice * new decimal( 0.87); 
            }
            // Prices are pushed only when both looked-up prices are non-zero, and then once for
            // each IID row returned for the style.
            if (onlinePrice != decimal.Zero && instockPrice != decimal.Zero)
            {
                DataSet ds = UMProductBLL.Instance.GetStyleWSInvy_TWII(styleID, UDNSetting.UNION_MALL_ID);

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    Id = dr["IID"].ToString();
                    UpdateStylePrice(Id, onlinePrice, instockPrice, curPrice);
                }
            }

        }

        #endregion

        #region 更新款的库存
        /// <summary>
        /// 更新款的库存
        /// </summary>
        /// <param name="skuID">skuID</param>
        /// <param name="errmsg">errmsg</param>
        public void UpdateSkuInvy(string skuID, ref string errmsg)
        {
            // The style is the first 11 characters of the id, or the first 8 for a 12-character
            // id, so ABCDEFGH1234 is looked up as ABCDEFGH.
            string styleID = Tiger.Common.SystemFunction.Left(skuID, 11);
            if (skuID.Length == 12)
            {
                styleID = Tiger.Common.SystemFunction.Left(skuID, 8);
            }
            DataSet ds = new DataSet();
            ds = UMProductBLL.Instance.GetStyleWSInvy_TWII(styleID, UDNSetting.UNION_MALL_ID);
            // For a 12-character id, a missing style is retried with the suffixes 001, 002 and 003
            // in that order, stopping at the first lookup that returns data; for ABCDEFGH1234 the
            // first retry is ABCDEFGH001.
            if (ds == null && skuID.Length == 12)
            {
                ds = UMProductBLL.Instance.GetStyleWSInvy_TWII(styleID + "001", UDNSetting.UNION_MALL_ID);
            }
            if (ds == null && skuID.Length == 12)
            {
                ds = UMProductBLL.Instance.GetStyleWSInvy_TWII(styleID +"002", UDNSetting.UNION_MALL_ID);
            }
            if (ds == null && skuID.Length == 12)
            {
                ds = UMProductBLL.Instance.GetStyleWSInvy_TWII(styleID + "003", UDNSetting.UNION_MALL_ID);
            }

            //在款的ID找不到库存
            if (ds==null)
            {
                string sku = string.Empty;
                if (skuID.Length==12)
                    sku = skuID;
                else if (skuID.Contains("-"))
                    sku = skuID;
                else
                    sku = Tiger.Common.SystemFunction.Left(skuID, 8) + Tiger.Common.SystemFunction.Right(skuID, 4);

                int qty = 0;
                //更新库存
                string err = UpdateSkuQty( sku, qty);
                if (!string.IsNullOrEmpty(err))
                {
                    #region
                    // An error containing S05 is logged as success with the note that there was no
                    // stock record and 0 was set. Any other error is appended to errmsg, logged
                    // with level F and saved with status F.
                    if (err.Contains("S05"))
                    {
                        UMProductBLL.Instance.SaveInvyLog(UDNSetting.UNION_MALL_CHANNELID, skuID, Guid.Empty, qty, "Y", "没有库存记录，更新为0");
                    }
                    else
                    {
                        errmsg = errmsg + skuID + " update qty error " + err + ";";
                        Log(skuID + " update qty error " + err + ";", "F");
                        UMProductBLL.Instance.SaveInvyLog(UDNSetting.UNION_MALL_CHANNELID, skuID, Guid.Empty, qty, "F", err);

                    }
                    #endregion
                }
                else
                {
                    UMProductBLL.Instance.SaveInvyLog(UDNSetting.UNION_MALL_CHANNELID, skuID, Guid.Empty, qty, "Y", "没有库存记录，更新为0");
                }
                

            }
            else
            {
                bool f;
                f = false; 
                // A row matches when its skun equals skuID or when its first-8-plus-last-4 form
                // does, so a 12-character id matches a 15-character skun that shortens to it.
                // Every matching row is pushed with its onhd quantity.
                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    string skunID = dr["skun"].ToString();
                    if (skunID == skuID || (Tiger.Common.SystemFunction.Left(skunID, 8) + Tiger.Common.SystemFunction.Right(skunID, 4)) == skuID)
                    {
                        f = true;
                        string sku = dr["skun"].ToString().Trim();
                        sku = Tiger.Common.SystemFunction.Left(sku, 8) + Tiger.Common.SystemFunction.Right(sku, 4);
                        // For a 12-character id the id itself is sent, which equals the shortened
                        // skun whenever the row matched that way.
                        if (skuID.Length == 12)
                            sku = skuID;
                   
                        //更新库存
                        int qty = int.Parse(dr["onhd"].ToString());                        
                        string err = UpdateSkuQty(sku, qty);
                        if (!string.IsNullOrEmpty(err))
                        {
                            errmsg = errmsg + skunID + " update qty error " + err + ";";
                            Log(skunID + " update qty error " + err + ";", "F");
                            UMProductBLL.Instance.SaveInvyLog(UDNSetting.UNION_MALL_CHANNELID, skunID, Guid.Empty, qty, "F", err);
                        }
                        else
                        {
                            UMProductBLL.Instance.SaveInvyLog(UDNSetting.UNION_MALL_CHANNELID, skunID, Guid.Empty, qty, "Y", "");
                        }
                    }
                }

                // When no row matched, the SKU is pushed with 0 and logged as in the no-data case
                // above, except that a dashed id is also shortened here.
                if (f==false)
                {
                    string sku = string.Empty;
                    if (skuID.Length == 12)
                        sku = skuID;
                    else
                        sku = Tiger.Common.SystemFunction.Left(skuID, 8) + Tiger.Common.SystemFunction.Right(skuID, 4);

                    int qty = 0;
                    //更新库存
                    string err = UpdateSkuQty(sku, qty);
                    if (!string.IsNullOrEmpty(err))
                    {
                        #region
                        if (err.Contains("S05"))
                        {
                            UMProductBLL.Instance.SaveInvyLog(UDNSetting.UNION_MALL_CHANNELID, skuID, Guid.Empty, qty, "Y", "没有库存记录，更新为0");
                        }
                        else
                        {
                            errmsg = errmsg + skuID + " update qty error " + err + ";";
                            Log(skuID + " update qty error " + err + ";", "F");
                            UMProductBLL.Instance.SaveInvyLog(UDNSetting.UNION_MALL_CHANNELID, skuID, Guid.Empty, qty, "F", err);

                        }
                        #endregion
                    }
                    else
                    {
                        UMProductBLL.Instance.SaveInvyLog(UDNSetting.UNION_MALL_CHANNELID, skuID, Guid.Empty, qty, "Y", "没有库存记录，更新为0");
                    }
                }
            }
        }
        #endregion

        #region 更新款库存
        /// <summary>
        /// 更新款库存
        /// </summary>
        /// <param name="styleID">styleID</param>
        /// <param name="errmsg">errmsg</param>
        public void UpdateStyleInvy(string styleID, ref string errmsg)
        {
            DataSet ds = new DataSet();
            // This uses GetStyleWSInvy_TW, not the _TWII lookup used by UpdateSkuInvy; when it
            // returns null, nothing is pushed.
            ds = UMProductBLL.Instance.GetStyleWSInvy_TW(styleID ,UDNSetting.UNION_MALL_ID);
            if (ds != null)
            {
                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    // The pushed code is built from prodid (its first 8 plus last 4 characters),
                    // while the log entry is keyed by skun. onhd must parse as an integer, or
                    // int.Parse throws.
                    string skuID = dr["skun"].ToString();
                    //款+颜色代码0000
                    string sku = dr["prodid"].ToString().Trim();
                    sku = Tiger.Common.SystemFunction.Left(sku, 8) + Tiger.Common.SystemFunction.Right(sku, 4);

                    //更新库存
                    int qty = int.Parse(dr["onhd"].ToString()); 
                    string err = UpdateSkuQty(sku, qty);

                    if (!string.IsNullOrEmpty(err))
                    {
                        errmsg = errmsg + skuID + " update qty error " + err + ";";
                        Log(skuID + " update qty error " + err + ";", "F");
                        UMProductBLL.Instance.SaveInvyLog(UDNSetting.UNION_MALL_CHANNELID, skuID, Guid.Empty, qty, "F", err);

                    }
                    else
                    {
                        UMProductBLL.Instance.SaveInvyLog(UDNSetting.UNION_MALL_CHANNELID, skuID, Guid.Empty, qty, "Y", "");
                    }
                }
            }


        }
        #endregion

        #region 更新货品数量
        /// <summary>
        /// 更新货品数量
        /// </summary>
        /// <param name="IID">iid</param>
        /// <param name="Qty">qty</param>
        /// <returns></returns>
        public string UpdateSkuQty(string IID, int Qty)
        {
            UDNAPI vjapi = new UDNAPI();

            string url_posthttps = UDNSetting.UNION_API_URL + "/spm/SupplyChainManagement.do";

            //请求API对应的方法
            m_listParam = new List<KeyValuePair<string, string>>();
            // type 2 and the vendor id are added first. orgprodid is the text before the first
            // dash when IID has one, so AB12-XYZ sends AB12; otherwise it is the first 10
            // characters. pdbarco carries the whole IID.
            m_listParam.Add(new KeyValuePair<string, string>("type", "2"));
            m_listParam.Add(new KeyValuePair<string, string>("vndxuid", UDNSetting.vndxuid));
            //20130803 商品编码不是按第三位截取的。要特别判断
            if (IID.Contains("-"))
                m_listParam.Add(new KeyValuePair<string, string>("orgprodid", IID.Substring(0, IID.IndexOf("-"))));
            else
                m_listParam.Add(new KeyValuePair<string, string>("orgprodid", Tiger.Common.SystemFunction.Left(IID,10)));
            
            m_listParam.Add(new KeyValuePair<string, string>("specnm", ""));

            //20130706 新增需求 添加一个新的UpdateSKUQTYRequest
            m_listParam.Add(new KeyValuePair<string, string>("pdbarco", IID));
            m_listParam.Add(new KeyValuePair<string, string>("qty", Qty.ToString()));

            //访问API
            string str_posthttps = vjapi.posthttps(url_posthttps, m_listParam);
            // Success, 更新成功 and OK all count as success and become an empty string; any other
            // reply is returned unchanged as the error text.
            if (str_posthttps == "Success")
            {
                str_posthttps = string.Empty;
            }
            if (str_posthttps =="更新成功")
            {
                str_posthttps = string.Empty;
            }
            if (str_posthttps == "OK")
            {
                str_posthttps = string.Empty;
            }
            return str_posthttps;
        }
        #endregion

        #region 更新货品零售价
        /// <summary>
        /// 更新货品零售价
        /// </summary>
        /// <param name="IID">IID</param>
        /// <param name="curPrice">curPrice</param>
        /// <param name="onlinePrice">onlinePrice</param>
        /// <param name="instockPrice">instockPrice</param>
        /// <returns></returns>
        private string UpdateStylePrice(string IID, decimal curPrice,decimal onlinePrice, decimal instockPrice)
        {
            UDNAPI vjapi = new UDNAPI();

            string url_posthttps = UDNSetting.UNION_API_URL + "/spm/ProductDataExchange.do";

            //请求API对应的方法
            string cprice = vjapi.getPriceXml(IID, curPrice, onlinePrice, instockPrice);

            // The price XML from getPriceXml is sent as changePriceXml with act changePrice. Only
            // Success and 更新成功 are treated as success here, not OK.
            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("act", "changePrice"));
            m_listParam.Add(new KeyValuePair<string, string>("vndxuid", UDNSetting.vndxuid));
            m_listParam.Add(new KeyValuePair<string, string>("changePriceXml", cprice));

            //访问API
            string str_posthttps = vjapi.posthttps(url_posthttps, m_listParam);
            if (str_posthttps == "Success")
            {
                str_posthttps = string.Empty;
            }
            if (str_posthttps == "更新成功")
            {
                str_posthttps = string.Empty;
            }
            return str_posthttps;
        }
        #endregion

        #region 货品状态
        /// <summary>
        /// 货品状态其 
        /// (
        /// M：商品名称变更 P ：图片变更 MP ：商品名称及图片变更
        /// J:上架 C:下架 
        /// D2:停供
        /// U：审核中
        /// R:已审核
        /// )
        /// </summary>
        /// <param name="IID">IID</param>
        /// <param name="status">status</param>
        /// <returns></returns>
        public string UpdateStyleStatus(string IID,  string status)
        {
            UDNAPI vjapi = new UDNAPI();

            string url_posthttps = UDNSetting.UNION_API_URL + "/spm/ProductDataExchange.do";

            //请求API对应的方法
            string sstatus = vjapi.getStyleStatusXml(IID, status);

            // The status XML is built from the IID and one of the status codes listed above, then
            // sent as changeStsXml with act changeSts. As in UpdateStylePrice, only Success and
            // 更新成功 count as success.
            m_listParam = new List<KeyValuePair<string, string>>();
            m_listParam.Add(new KeyValuePair<string, string>("act", "changeSts"));
            m_listParam.Add(new KeyValuePair<string, string>("vndxuid", UDNSetting.vndxuid));
            m_listParam.Add(new KeyValuePair<string, string>("changeStsXml", sstatus));

            //访问API
            string str_posthttps = vjapi.posthttps(url_posthttps, m_listParam);
            if (str_posthttps == "Success")
            {
                str_posthttps = string.Empty;
            }
            if (str_posthttps == "更新成功")
            {
                str_posthttps = string.Empty;
            }
            return str_posthttps;
        }
        #endregion

        #region 下载SKU
        /// <summary>
        /// 下载SKU
        /// </summary> 
        public void DownloadSKU()
        {
            UDNAPI vjapi = new UDNAPI();

            string url_posthttps = UDNSetting.UNION_API_URL+"/spm/ProductQuery.do";

            m_listParam = new List<KeyValuePair<string, string>>();
            //请求API对应的方法
            m_listParam.Add(new KeyValuePair<string, string>("vndxuid", UDNSetting.vndxuid));
            // Page 1 is requested first, with pdsts U for products under review, because its reply
            // carries totalPage.
            m_listParam.Add(new KeyValuePair<string, string>("page", "1"));
            m_listParam.Add(new KeyValuePair<string, string>("pdsts", "U"));//U 审核中
            //访问API
            string str_posthttps = vjapi.posthttps(url_posthttps, m_listParam);

            XmlDocument doc = new XmlDocument();
            // Clearing XmlResolver keeps the parser from fetching external DTDs or entities while
            // it loads the reply.
            doc.XmlResolver = null;
            MemoryStream stream = new MemoryStream();
            // The reply text is turned into bytes with Encoding.Default, the system ANSI code
            // page. Its UTF-8 declaration is rewritten to GB2312 so that XmlDocument decodes those
            // bytes as GB2312 instead of UTF-8, which matches them when the system code page is
            // GB2312-compatible.
            str_posthttps = str_posthttps.Replace("encoding=\"UTF-8\"", "encoding=\"GB2312\"");
            stream = new MemoryStream(System.Text.Encoding.Default.GetBytes(str_posthttps));
            stream.Position = 0;
            doc.Load(stream);

            XmlNode node = doc["exchange"];
            // totalPage is read from page 1 only. A reply without the exchange, info or totalPage
            // element throws a NullReferenceException here.
            string tPage = node["info"]["totalPage"].InnerText.ToString();

            XmlNodeList nodelist = node["productList"].SelectNodes("product");

            foreach (XmlNode xn in nodelist)
            {
                // Each product's pdbarco and chlitpdno values are passed to UMProductBLL.GetSku
                // together with the mall id.
                string IID = xn["pdbarco"].InnerText.ToString();
                string SpType = xn["chlitpdno"].InnerText.ToString();

                //20130704 获取新增加的SKU信息

                UMProductBLL.Instance.GetSku(UDNSetting.UNION_MALL_ID, IID, SpType, "0", "");
            }

            int intpage = int.Parse(tPage);

            if (intpage > 1)
            {
                // Pages 2 through totalPage are fetched in the same way: with totalPage 3 the loop
                // requests pages 2 and 3, and with 1 or 0 nothing more is fetched.
                for (int i = 2; i < intpage + 1; i++)
                {
                    m_listParam = new List<KeyValuePair<string, string>>();

                    //请求API对应的方法
                    m_listParam.Add(new KeyValuePair<string, string>("vndxuid", UDNSetting.vndxuid));
                    m_listParam.Add(new KeyValuePair<string, string>("page", i.ToString()));
                    m_listParam.Add(new KeyValuePair<string, string>("pdsts", "U"));

                    //访问API
                    str_posthttps = vjapi.posthttps(url_posthttps, m_listParam);

                    doc = new XmlDocument();
                    doc.XmlResolver = null;
                    stream = new MemoryStream();
                    str_posthttps = str_posthttps.Replace("encoding=\"UTF-8\"", "encoding=\"GB2312\"");
                    stream = new MemoryStream(System.Text.Encoding.Default.GetBytes(str_posthttps));
                    stream.Position = 0;
                    doc.Load(stream);

                    node = doc["exchange"];

                    nodelist = node["productList"].SelectNodes("product");

                    foreach (XmlNode xn in nodelist)
                    {
                        string IID = xn["pdbarco"].InnerText.ToString();
                        string SpType = xn["chlitpdno"].InnerText.ToString();

                        //20130704 获取新增加的SKU信息

                        UMProductBLL.Instance.GetSku(UDNSetting.UNION_MALL_ID, IID, SpType, "0", "");
                    }
                }
            }
        }
        #endregion
    }
}
