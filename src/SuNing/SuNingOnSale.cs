/*
 * Scrapes the selling price of each SKU from its product page and stores it. DownLoad runs
 * downPriceBySku, which reads SKU rows from UMOnSaleBLL and passes each row's snusku value to
 * searchPrice. searchPrice loads each page in the one shared WebBrowser, waits for it, reads the
 * mainPrice element and saves the first price found. The other interface members throw
 * NotImplementedException.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using UnionMallBll;

namespace UnionMallSync.SuNing
{
    public class SuNingOnSale : Handler, ISyncOnSale
    {
        /// <summary>
        /// Every navigation in searchPrice uses this one control, so pages load one after another.
        /// A WebBrowser control needs an STA thread with a running message loop, which the wait
        /// loop supplies through Application.DoEvents.
        /// </summary>
        WebBrowser myBrowser = new WebBrowser();

        public void DownLoad()
        {
            this.downPriceBySku();
        }

        public void Upload()
        {
            throw new NotImplementedException();
        }

        public void GetOnSaleInvy(string styleID)
        {
            throw new NotImplementedException();
        }

        public void GetRate()
        {
            throw new NotImplementedException();
        }

        public void GetRate(string orderid)
        {
            throw new NotImplementedException();
        }

        public void GetLogisticsTrace()
        {
            throw new NotImplementedException();
        }

        public void GetLogisticsTrace(string orderid)
        {
            throw new NotImplementedException();
        }



        #region 下载实际售价
        public void downPriceBySku()
        {
            myBrowser.ScriptErrorsSuppressed = true;
            DataTable dtsku = new DataTable();
            dtsku = UMOnSaleBLL.Instance.UN_searchPrice(SuNingSOPSetting.UNION_MALL_ID, "").Tables[0];
            foreach (DataRow drsku in dtsku.Rows)
            {
                // A snusku value may hold several SKUs separated by commas; searchPrice splits
                // them, so a value of 101,102 loads two pages.
                searchPrice(drsku["snusku"].ToString().Trim());
            }
        }
        private void searchPrice(string styleid)
        {
            myBrowser.ScriptErrorsSuppressed = true;
            string[] skuid;
            skuid = styleid.Split(',');
            string url = string.Empty;
            for (int i = 0; i < skuid.Length; ++i)
            {
                string taogView = string.Empty;
                url = @"http://www.suning.com/emall/prd_10052_10051_-7_{0}_.html";
                url = string.Format(url, skuid[i]);
                myBrowser.Navigate(url, string.Empty, null, "pragma: no-cache");
                // Pumps the message loop until the page finishes loading. A page that does not
                // complete within the time limit is stopped and that SKU is skipped.
                DateTime deadline = DateTime.Now.AddSeconds(60);
                while (true)
                {
                    if (myBrowser.ReadyState != WebBrowserReadyState.Complete)
                    {
                        if (DateTime.Now > deadline)
                            break;
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                        continue;
                    }
                    else
                        break;
                }
                // The wait loop exits either on completion or on timeout, and only a timeout
                // leaves this state incomplete. Stopping the load keeps the stalled page from
                // finishing while the next SKU navigates.
                if (myBrowser.ReadyState != WebBrowserReadyState.Complete)
                {
                    myBrowser.Stop();
                    continue;
                }
                // A page with this title is the site's error page, so no price is read for that
                // SKU.
                if (myBrowser.DocumentTitle == "出错啦！")
                    continue;
                //判断label颜色,或者区域是否存在

                HtmlElement he = myBrowser.Document.GetElementById("mainPrice");

                // If the page has no mainPrice element, nothing is stored for that SKU.
                if (he != null)
                {
                    string price = he.InnerText;
                    // Thousands separators are dropped. The first match, such as
                    // 199.00, is stored as text.
                    Regex regex = new Regex(@"\d[\d,]*\.\d{2}");
                    Match m = regex.Match(price);
                    // Text without a two-decimal amount, such as 199 on its own, does not match
                    // and leaves the SKU unpriced.
                    if (m.Success)
                    {
                        price = m.ToString().Replace(",", "");
                        // The price is saved per SKU with the current local time as text and an
                        // empty fourth argument; element text of ¥1,299.00 is stored as 1299.00.
                        UnionMallBll.UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(SuNingSOPSetting.UNION_MALL_ID, skuid[i], price, "", System.DateTime.Now.ToString());
                    }
                }
            }
        }
        #endregion


        public void DownloadInventory(string keywords)
        {
            throw new NotImplementedException();
        }
    }
}
