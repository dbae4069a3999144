/*
 * Keeps the channel's stored on-sale records in step with a merchant back office by scraping its
 * HTML pages. DownLoad runs downAll, which logs in, walks the item search pages to collect item
 * codes and style prices, then checks stored tags against that list and drops stored prices for
 * styles no longer seen. Every request goes through the proxy session that Login creates, so Login
 * must run before any fetch. Stat carries a login or page-fetch failure back to downAll, which
 * then stops early.
 */
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Tiger.Web;
using UnionMallBll;

namespace UnionMallSync.YouLe
{
    public class YouLeOnSale : Handler, ISyncOnSale
    {
        /// <summary>
        /// Run status: set from Login in downAll and cleared by GetUrlStr when a page cannot be
        /// fetched after three tries; downAll reads it after each stage.
        /// </summary>
        private bool Stat = true;
        /// <summary>
        /// Session proxy, replaced on each Login; GetUrlStr and GetItem send every request through
        /// it.
        /// </summary>
        private SimpleProxy _px = null;
        /// <summary>
        /// Reads the total page count from the list footer, e.g. a footer containing 共 12 页 yields
        /// 12; only one to four digits are matched.
        /// </summary>
        private Regex pagePattern = new Regex(@"共 (\d{1,4}) 页");
        /// <summary>
        /// Matches one product row of the list table: group 1 is the item page link and group 2 the
        /// item code; the pattern expects one line because fetched pages have their lines trimmed
        /// and joined.
        /// </summary>
        private Regex productItem = new Regex(
            @"<tbody><tr><td >.*?</td><td ><a href=""(.*?)"" .*?>.*?</td><td >.*?</td><!-- <td >.*?</td> --><td >(.*?)</td><td >.*?</td><td >.*?</td><td >.*?</td><td >.*?</td><td.*?>(.*?)</td><td.*?></td></tr></tbody>");

        private Regex productPrice = new Regex(@"<span class=""totalPrice bigNum .*?"">(.*?)</span>");

        #region ISyncOnSale 成员
        public void DownLoad()
        {
            downAll();
        }
        public void Upload()
        {
        }
        public void GetOnSaleInvy(string styleID)
        {

        }

        public void GetRate()
        {
        }
        public void GetRate(string orderid)
        {
        }

        public void GetLogisticsTrace()
        {
        }

        public void GetLogisticsTrace(string orderid)
        {
        }

        #endregion

        public void downAll()
        {
            Log("YouLe在售商品列表获取开始");
            Stat = Login();
            if (Stat)
            {
                List<string> OnSaleList = new List<string>();
                // Fills the list with every item code found under state 0, storing new tags and
                // style prices along the way.
                OnSaleList = GetSkunList(OnSaleList, "0");
                // Stat may have been cleared by a failed page fetch inside GetSkunList, and then
                // no stored records are removed.
                if (Stat)
                {
                    #region  读YouLeSetting.UNION_MALL_ChannelID商城的在售
                    // Each stored tag whose code was not seen in the list is searched by code;
                    // only when the page reports 没有符合条件的商品 is the tag removed.
                    DataTable dt = UMOnSaleBLL.Instance.SelectTagSaleOnChannel(YouLeSetting.UNION_MALL_ChannelID.ToString(), "", "SLTAG");
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            string ss = row[0].ToString();
                            if (!OnSaleList.Contains(ss))
                            {
                                string result = GetUrlStr(1, ss, "0");
                                if (string.IsNullOrEmpty(result))
                                {
                                    Login();//重连接
                                    result = GetUrlStr(1, ss, "0");
                                }
                                if (result.Contains("没有符合条件的商品")) //不在在售列表似乎已经删除
                                    UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(YouLeSetting.UNION_MALL_ChannelID.ToString(), ss, "SLTAG");
                                else
                                    OnSaleList.Add(ss);//若出售中,也写入防重复用
                            }
                        }
                    }
                    #endregion
                    #region 读YouLeSetting.UNION_MALL_ID在售价格表,删除已不在售的款
                    dt = UMOnSaleBLL.Instance.SelectPriceOnSaleByStyle(YouLeSetting.UNION_MALL_ID, "", "");
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            // bl stays true unless some on-sale code begins with this style ID.
                            bool bl = true;
                            string ss = row[1].ToString();

                            foreach (string i in OnSaleList)
                            {
                                // The style ID is the first 11 characters of an item code, the
                                // same cut GetSkunList uses, so code ABCDEFGHIJK01 counts for
                                // style ABCDEFGHIJK.
                                string hh = i.Substring(0, 11);
                                if (ss == hh)
                                {
                                    bl = false;
                                    break;
                                }
                            }
                            if (bl)
                                UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(YouLeSetting.UNION_MALL_ID, ss, "", System.DateTime.Now.ToString());
                        }
                    }
                    #endregion
                    Log("YouLe在售商品列表获取结束");
                }
            }
            else
                Log("YouLe后台登录失败", "F");
        }

        /// <summary>
        /// Starts a fresh proxy session and posts the user name and password from app settings. The
        /// login counts as successful only when the final response address, after any redirect,
        /// contains jsessionid; a null response or any exception gives false, and exceptions are
        /// logged as failures.
        /// </summary>
        public bool Login()
        {
            _px = new SimpleProxy();
            string url = "http://merchant2.ule.tom.com//seller/validateLogin.do";
            IDictionary<string, string> ps = new Dictionary<string, string>();
            ps.Add("userEmail", System.Configuration.ConfigurationManager.AppSettings["YouLeOnSaleUser"]);
            ps.Add("passwd", System.Configuration.ConfigurationManager.AppSettings["YouLeOnSalePassword"]);
            try
            {
                HttpWebResponse response = _px.Init(url, ps, Encoding.UTF8);
                if (response == null)
                {
                    return false;
                }
                string responseUrl = response.ResponseUri.ToString();
                if (responseUrl.Contains("jsessionid"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                Log(ex.Message, "F");
                return false;
            }
        }
        /// <summary>
        /// Walks every search page for one item state and returns the list it was given with new
        /// codes appended, each also stored as a tag. Unless the state is 100, each style's item
        /// page is fetched once per call and its price stored; a style whose price is not found is
        /// retried on its next row. If the page count cannot be read, nothing is walked.
        /// </summary>
        private List<string> GetSkunList(List<string> SkunList, string itemState)
        {
            Log("YouLe商品列表" + itemState + "获取开始");
            List<string> ProductPriceDoneList = new List<string>();
            string result = GetUrlStr(1, "", itemState);
            Match mc = pagePattern.Match(result);
            if (mc.Success)
            {
                int total = int.Parse(mc.Groups[1].Value);
                // Pages are numbered from 1, so a count of 3 fetches pages 1, 2 and 3; page 1 is
                // fetched again here.
                for (int i = 1; i <= total; i++)
                {
                    result = GetUrlStr(i, "", itemState);
                    if (string.IsNullOrEmpty(result)) //连接已经失踪
                    {
                        Login(); //重新登录;
                        result = GetUrlStr(i, "", itemState);
                    }
                    Match mcInner = productItem.Match(result);
                    while (mcInner.Success)
                    {
                        string urlItem = mcInner.Groups[1].Value.Trim();
                        string CID = mcInner.Groups[2].Value.Trim();
                        string SID = CID.Substring(0, 11);
                        if (!SkunList.Contains(CID))
                        {
                            UMOnSaleBLL.Instance.AddTagSaleOnChannel(YouLeSetting.UNION_MALL_ChannelID.ToString(), CID, "SLTAG");
                            SkunList.Add(CID);
                        }
                        if (!ProductPriceDoneList.Contains(SID) && itemState != "100")
                        {
                            string ResultITEM = GetItem(urlItem);

                            Match mcPrice = productPrice.Match(ResultITEM);
                            if (mcPrice.Success)
                            {
                                string price = mcPrice.Groups[1].Value;
                                UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(YouLeSetting.UNION_MALL_ID, SID, price, "", System.DateTime.Now.ToString());
                                ProductPriceDoneList.Add(SID);
                            }

                        }
                        mcInner = mcInner.NextMatch();
                    }
                }
            }
            else
            {
                Log("无法获取YouLe商品列表" + itemState);
            }
            return SkunList;
        }

        /// <summary>
        /// Builds the search address from page, code filter and item state and tries up to three
        /// times. Lines are trimmed and joined with no separator, which the single-line patterns
        /// rely on. After three failures it logs the address and error, clears Stat and returns
        /// whatever text was gathered, empty when nothing was read.
        /// </summary>
        private string GetUrlStr(int page, string sku, string itemState)
        {
            bool errored = true;
            string ErrMessage = string.Empty;
            string url = string.Format(
                "http://merchant2.ule.tom.com/mitem/merchantItemSearch.do?method=searchItemList&currentPage={0}&itemName=&sku={1}&storageStart=&storageEnd=&itemState={2}",
                page, sku, itemState);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    HttpWebResponse response = _px.GetResource(url);
                    System.IO.Stream resStream = response.GetResponseStream();
                    System.IO.TextReader tr = new System.IO.StreamReader(resStream);
                    string line;
                    do
                    {
                        line = tr.ReadLine();
                        if (line != null) sb.Append(line.Trim());
                    } while (line != null);
                    resStream.Close();
                    errored = false;
                    break;
                }
                catch (System.Exception ex)
                {
                    ErrMessage = ex.Message;
                }
            }
            if (errored)
            {
                Log(url + "网页获取出错" + ErrMessage, "F");
                Stat = false;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Fetches an item page with the same three tries and line joining as GetUrlStr, but a
        /// failure is only logged and leaves Stat unchanged.
        /// </summary>
        private string GetItem(string url)
        {
            bool errored = true;
            string ErrMessage = string.Empty;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    HttpWebResponse response = _px.GetResource(url);
                    System.IO.Stream resStream = response.GetResponseStream();
                    System.IO.TextReader tr = new System.IO.StreamReader(resStream);
                    string line;
                    do
                    {
                        line = tr.ReadLine();
                        if (line != null) sb.Append(line.Trim());
                    } while (line != null);
                    resStream.Close();
                    errored = false;
                    break;
                }
                catch (System.Exception ex)
                {
                    ErrMessage = ex.Message;
                }
            }
            if (errored)
            {
                Log(url + "网页获取出错" + ErrMessage, "F");

            }
            return sb.ToString();
        }

        #region ISyncOnSale 成员


        public void DownloadInventory(string keywords)
        {
        }

        #endregion

    }
}
