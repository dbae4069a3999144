/*
 * Gathers on-sale data for the mall channel and writes it to the union-mall tables: discounted
 * prices scraped from the shop's search pages, per-SKU stock, trade ratings and logistics traces.
 * Item lists come page by page from a sync service, and stock and SKU data come through TbProduct.
 * Ratings and traces come straight from the Top API, and each result is passed to UMOnSaleBLL for
 * storage. The errmsg field is shared and filled by reference across calls. Most failures are
 * logged or swallowed rather than thrown, so a run carries on past bad items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Configuration;
using System.Web;
using System.Text.RegularExpressions;
using System.Timers;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Domain;
using Top.Api.Util;
using Tiger.Web;
using Tiger.Common;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;

namespace UnionMallSync.MIBERA
{
    public class MIBERAOnSale :Handler, ISyncOnSale
    {
        /// <summary>
        /// Shared error text that the methods below append to by reference. The whole-stock runs
        /// reset it before reading; without that reset, an earlier error would stop the next run at
        /// its check.
        /// </summary>
        private string errmsg = string.Empty;
        /// <summary>
        /// Replaced with a new proxy on every GetHtml call.
        /// </summary>
        private SimpleProxy _px = null;
        /// <summary>
        /// Text encoding used to read the fetched pages.
        /// </summary>
        private Encoding _enc = Encoding.GetEncoding(936);
        private MIBERAProduct TbProduct = new MIBERAProduct();

        public void DownLoad()
        {
            Log("开始执行onsale_download");
            GetOnSaleSkuList_new();
            Log("结束执行onsale_download");
        }

        public void Upload()
        {
        }

        /// <summary>
        /// Routes by the shape of the id. Empty or "ALL" reloads the whole channel stock, an
        /// 11-character id is read as a style, and a 15-character id is read as a SKU. For example,
        /// a 12-character id matches no branch and nothing happens.
        /// </summary>
        public void GetOnSaleInvy(string styleID)
        {
            if (String.IsNullOrEmpty(styleID) || styleID == "ALL")
            {
                styleID = "";
                GetOnSaleInvy();
            }
            else if (styleID.Length == 11)
            {
                GetOnSaleInvybyStyle(styleID, "");
            }
            else if (styleID.Length == 15)
            {
                GetOnSaleInvybySku(styleID);
            }
        }

        public void GetRate()
        {
        }

        /// <summary>
        /// Only an empty id or "ALL" fetches ratings; any specific order id does nothing.
        /// </summary>
        public void GetRate(string orderid)
        {
            if (String.IsNullOrEmpty(orderid) || orderid == "ALL")
            {
                GetTradeRate();
            }
        }

        public void GetLogisticsTrace()
        {
            SearchLogisticsTrace();
        }

        public void GetLogisticsTrace(string orderid)
        {
            if (String.IsNullOrEmpty(orderid) || orderid == "ALL")
            {
                SearchLogisticsTrace();
            }
            else
            {
                // A single trace is fetched with the given id used as the trade id and no order
                // id.
                SearchLogisticsTrace(orderid);
            }
        }

        /// <summary>
        /// 从天猫已上架(onsale)的商品获取货号，并在上架表中写入其天猫的价格
        /// </summary>
        private void GetOnSaleSkuList_new()
        {
            List<string> items = new List<string>();

            try
            {
                // A thrown failure leaves the list empty, so no prices are written; errors
                // reported by the service land in errmsg instead.
                items = GetItemsNew(tmallsync.Approve_Status.ONSALE, ref errmsg);
            }
            catch { }
            
            foreach (string outerid in items)
            {
                string searchKeyword = outerid;
                // The keyword is the first 8 characters of the outer id. For example, "ABCDEFGHIJ"
                // searches "ABCDEFGH"; shorter ids are used whole.
                if (searchKeyword.Length >= 8)
                    searchKeyword = searchKeyword.Substring(0, 8);

                string url = "http://shop.example/category.htm?orderType=hotsell_desc&viewType=list&keyword={0}";
                url = string.Format(url, searchKeyword);
                string plantxt = GetHtml(url);

                // Captures 3 to 7 characters of the discounted price, and the space before class
                // is optional. Only the first match on the page is stored, as the price for the
                // whole outer id; a page with no match writes nothing.
                string pattern = "<span class=\"after-discount\"><span class=\"symbol\">&yen;</span><span ?class=\"value\">(.{3,7})</span>";
                Regex r = new Regex(pattern, RegexOptions.IgnoreCase);
                MatchCollection m = r.Matches(plantxt);
                if (m.Count > 0)
                {
                    string after_discount = m[0].Groups[1].ToString();
                    UnionMallBll.UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(MIBERASetting.UNION_MALL_ID, outerid, after_discount, "", DateTime.Now.ToString());
                }
            }
        }

        /// <summary>
        /// Collects the distinct, non-null outer ids of items in the given approval status, 100 per
        /// page. An error reported for a page goes to errmsg and is optionally mailed, but paging
        /// still moves on using the returned count.
        /// </summary>
        public List<string> GetItemsNew(tmallsync.Approve_Status stat, ref string errmsg)
        {
            
            List<string> items = new List<string>();
            int page = 0;

            while (true)
            {
                try
                {
                    List<Item> tempitems = new List<Item>();
                    tmallsync.SyncServiceClient tc = new tmallsync.SyncServiceClient();
                    tmallsync.GetItemsResponse result = tc.GetItems(stat, page, 100, MIBERASetting.UNION_MALL_NAME);

                    if (result.IsError)
                    {
                        errmsg = result.ErrMsg;
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>淘宝TBBSX 运行ItemsOnsaleGetResponse时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + result.ErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("error code: " + result.ErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人: " + Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号: " + Environment.MachineName);
                            sb.AppendLine("</br>");

                            sb.AppendLine("</span>");

                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                           Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                           Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                            "淘宝TBBSX 运行ItemsOnsaleGetResponse方法时出错",
                            sb.ToString());
                        }
                    }
                    else
                    {
                        foreach (tmallsync.GetItemResponse item in result.Items)
                        {
                            ItemSellerGetResponse itemResponse = TopUtils.ParseResponse<ItemSellerGetResponse>(item.ItemResponse);
                            if (!itemResponse.IsError)
                            {
                                if (itemResponse.Item.OuterId != null)
                                {
                                    // A linear Contains check keeps ids unique, so an id that
                                    // appears on several pages is added once.
                                    if (!items.Contains(itemResponse.Item.OuterId))
                                        items.Add(itemResponse.Item.OuterId);
                                }
                            }
                        }
                    }

                    
                    // Pages are zero-based with 100 items each, so this stops after page
                    // Count/100; e.g. Count 250 reads pages 0, 1 and 2. If a call throws, the loop
                    // stops and the items read so far are returned.
                    if (page >= result.Count / 100)
                    {
                        break;
                    }
                    page++;
                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message))
                        errmsg = errmsg + ex.Message + " ";
                    Log(ex.Message, "F");
                    break;
                }
            }

            return items;
        }

        /// <summary>
        /// Tries up to 3 times and stops after the first read that completes. Lines are trimmed and
        /// joined with no separator and tabs are removed, so the price pattern sees the page as one
        /// line. If every try fails, the last error message is logged.
        /// </summary>
        private string GetHtml(string url)
        {
            bool err = true;
            string errmsg = string.Empty;

            StringBuilder emailcontent = new StringBuilder();
            _px = new SimpleProxy();
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    HttpWebResponse web = _px.GetResource(url);
                    Stream objStream = web.GetResponseStream();
                    TextReader objReader = new StreamReader(objStream, this._enc);
                    string sLine = "";
                    do
                    {
                        sLine = objReader.ReadLine();
                        if (sLine != null) emailcontent.Append(sLine.Trim());
                    }
                    while (sLine != null);
                    objStream.Close();
                    err = false;
                }
                catch (Exception ex)
                {
                    errmsg = ex.Message;
                    continue;
                }

                break;
            }

            if (err) Log(url + "网页获取出错" + errmsg, "F");

            return emailcontent.ToString().Replace("\t", "");
        }

        /// <summary>
        /// 取得淘宝当前所有上架商品的库存(SKU的sku_outer_id，quantity)
        /// </summary>
        public void GetOnSaleInvy()
        {
            // The channel's stored stock is cleared once the on-sale items are read without error
            // and checked after every item is saved; the order of these steps must be kept.
            errmsg = string.Empty;
            // A non-empty errmsg after this read means the item list cannot be relied on, so the
            // stored stock is left untouched.
            List<Item> On_sale_Products = TbProduct.GetOnSaleItems(ref errmsg);
            if (!string.IsNullOrEmpty(errmsg))
            {
                return;
            }

            UnionMallBll.UMOnSaleBLL.Instance.ClearOnSaleInvy(MIBERASetting.UNION_MALL_CHANNEL);

            foreach (Item item in On_sale_Products)
            {
                GetOnSaleInvybyStyle(item.OuterId, "");
            }
            UnionMallBll.UMOnSaleBLL.Instance.CheckOnSaleInvy(MIBERASetting.UNION_MALL_CHANNEL);
        }

        /// <summary>
        /// Follows the same steps as GetOnSaleInvy, but stock rows are saved under siteID, while
        /// clearing and checking still use the channel constant.
        /// </summary>
        public void GetOnSaleInvyBysite(string siteID)
        {
            errmsg = string.Empty;
            List<Item> On_sale_Products = TbProduct.GetOnSaleItems(ref errmsg);
            if (!string.IsNullOrEmpty(errmsg))
            {
                return;
            }

            UnionMallBll.UMOnSaleBLL.Instance.ClearOnSaleInvy(MIBERASetting.UNION_MALL_CHANNEL);
            foreach (Item item in On_sale_Products)
            {
                GetOnSaleInvybyStyle(item.OuterId, siteID);
            }
            UnionMallBll.UMOnSaleBLL.Instance.CheckOnSaleInvy(MIBERASetting.UNION_MALL_CHANNEL);
        }

        /// <summary>
        /// Saves each SKU's quantity, keyed by the SKU outer id, together with the item's outer id.
        /// An empty siteID falls back to the channel. Items with no SKUs are taken off sale instead
        /// of being saved.
        /// </summary>
        public void GetOnSaleInvybyStyle(string styleID, string siteID)
        {
            if (string.IsNullOrEmpty(siteID))
            {
                siteID = MIBERASetting.UNION_MALL_CHANNEL;
            }

            List<Item> items = TbProduct.GetSearchItem(styleID, ref errmsg, true);

            foreach (Item item in items)
            {
                if (item.Skus.Count > 0)
                {
                    foreach (Sku sku in item.Skus)
                    {
                        string outterid = sku.OuterId;
                        // The quantity is cast to int before it is stored.
                        int qty = (int)sku.Quantity;
                        UnionMallBll.UMOnSaleBLL.Instance.SaveOnSaleInvy(siteID, outterid, qty, item.OuterId);
                    }
                }
                else
                {
                    //如果不存在SKU则下架处理
                    MIBERAProduct itemproduct = new MIBERAProduct();
                    itemproduct.itemDelisting(item.NumIid, item.OuterId, ref errmsg);
                }
            }
        }

        public void GetOnSaleInvybySku(string skunID)
        {
            List<Sku> skulist = TbProduct.GetSku(skunID, ref errmsg);
            foreach (Sku sku in skulist)
            {
                // The row is keyed by the requested id rather than the SKU's own outer id, and the
                // item id is left empty.
                string outterid = skunID;
                int qty = (int)sku.Quantity;
                UnionMallBll.UMOnSaleBLL.Instance.SaveOnSaleInvy(MIBERASetting.UNION_MALL_CHANNEL, outterid, qty, "");
            }
        }

        /// <summary>
        /// Requests ratings, 100 per page, for the window from midnight two days ago to midnight
        /// today. For example, a run at 15:00 on the 10th covers the 8th at 00:00 to the 10th at
        /// 00:00.
        /// </summary>
        public void GetTradeRate()
        {
            TraderatesGetRequest req = new TraderatesGetRequest();
            req.Fields = "tid,oid,role,nick,result,created,rated_nick,item_title,item_price,content,reply,num_iid";
            req.RateType = "get";
            req.Role = "buyer";
            req.PageNo = 1L;
            req.PageSize = 100L;

            DateTime StartDate;
            DateTime EndDate;

            StartDate = DateTime.Parse(DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd"));
            req.StartDate = StartDate;
            EndDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            req.EndDate = EndDate;
            req.UseHasNext = true;

            TraderatesGetResponse response = TaobaoClient.Instance.SyncClient.TraderatesGetExcute(req,MIBERASetting.UNION_MALL_NAME);

            // The first response's ratings are never saved; the loop always runs at least once.
            // Inside the loop, page 1 is requested again through a different client, followed by
            // later pages.
            int pg = 1;
            do
            {
                Log("页数:" + pg.ToString());
                req = new TraderatesGetRequest();
                req.Fields = "tid,oid,role,nick,result,created,rated_nick,item_title,item_price,content,reply,num_iid";
                req.RateType = "get";
                req.Role = "buyer";
                req.PageNo = pg;
                req.PageSize = 100L; 
                StartDate = DateTime.Parse(DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd"));
                req.StartDate = StartDate;
                EndDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                req.EndDate = EndDate;
                req.UseHasNext = true;
                // Paging follows HasNext on each response, and pg grows by 1 per page.
                response = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));
                foreach (TradeRate rate in response.TradeRates)
                {
                    // A rating that fails to parse or save is skipped. For example, an ItemPrice
                    // that decimal.Parse rejects drops only that one rating.
                    try
                    {
                        UnionMallBll.UMOnSaleBLL.Instance.Save_TradeRate(MIBERASetting.UNION_MALL_CHANNELID, rate.NumIid.ToString(), rate.ValidScore ? "Y" : "N", rate.Tid.ToString(), rate.Oid.ToString(),
                            rate.Role, rate.Nick, rate.Result, DateTime.Parse(rate.Created), rate.RatedNick, rate.ItemTitle, decimal.Parse(rate.ItemPrice), rate.Content, rate.Reply);
                    }

                    catch
                    { }
                }
                pg++;
            } while (response.HasNext);
        }

        /// <summary>
        /// Works through the trades that GetTraceProcess returns for status "W", fetching another
        /// batch while the last row's hasnext is not "N".
        /// </summary>
        public void SearchLogisticsTrace()
        {
            Log("SearchLogisticsTrace begin");
            List<IDictionary> items = UnionMallBll.UMOnSaleBLL.Instance.GetTraceProcess(MIBERASetting.UNION_MALL_CHANNELID, "W");
            bool hasnext = false;

            foreach (IDictionary item in items)
            {
                SearchLogisticsTrace((string)item["tid"], (string)item["orderid"]);
                // Only the last row of each batch decides whether another batch is fetched. An
                // empty batch leaves the flag false, which ends the loop.
                hasnext = ((string)item["hasnext"] == "N" ? false : true);
            }

            while (hasnext)
            {
                hasnext = false;
                items = UnionMallBll.UMOnSaleBLL.Instance.GetTraceProcess(MIBERASetting.UNION_MALL_CHANNELID, "W");
                foreach (IDictionary item in items)
                {
                    SearchLogisticsTrace((string)item["tid"], (string)item["orderid"]);
                    hasnext = ((string)item["hasnext"] == "N" ? false : true);
                }
            }


            Log("SearchLogisticsTrace end");
        }

        /// <summary>
        /// The tid must parse as a long. That parse sits outside the try, so a bad tid throws to
        /// the caller, while API and save errors are swallowed.
        /// </summary>
        public void SearchLogisticsTrace(string tid, string orderid = "")
        {
            LogisticsTraceSearchRequest req = new LogisticsTraceSearchRequest();
            req.Tid = long.Parse(tid);
            req.SellerNick = MIBERASetting.UNION_MALL_NAME;

            try
            {
                LogisticsTraceSearchResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(MIBERASetting.UNION_MALL_ID));
                if (!response.IsError)
                {
                    string sendstate = string.Empty;

                    // Every trace step is saved, but the delivery state comes only from the last
                    // step; an empty list leaves the state empty.
                    for (int i = 0; i < response.TraceList.Count; i++)
                    {
                        UnionMallBll.UMOnSaleBLL.Instance.Save_LogisticesTraceList(MIBERASetting.UNION_MALL_CHANNELID, orderid, tid,
                            DateTime.Parse(response.TraceList[i].StatusTime), response.TraceList[i].StatusDesc);

                        if (i == response.TraceList.Count - 1)
                        {
                            // Order matters here: the second phrase contains the third, so it must
                            // be tested first. Otherwise such a step would get the same state as
                            // the first branch.
                            if (response.TraceList[i].StatusDesc.Contains("签收"))
                            {
                                sendstate = @"对方已签收";
                            }
                            else if (response.TraceList[i].StatusDesc.Contains("未妥投"))
                            {
                                sendstate = string.Empty;
                            }
                            else if (response.TraceList[i].StatusDesc.Contains("妥投"))
                            {
                                sendstate = @"对方已签收";
                            }
                            else
                            {
                                sendstate = string.Empty;
                            }
                        }
                    }

                    // The trade's waybill number, carrier name and derived state are saved after
                    // all steps, and only when the response has no error.
                    UnionMallBll.UMOnSaleBLL.Instance.Save_LogisticsTrace(MIBERASetting.UNION_MALL_CHANNELID, orderid, tid, 
                        response.OutSid, response.CompanyName, sendstate);
                }
            }
            catch
            {
            }

        }

        public void DownloadInventory(string keywords)
        {
        }
    }
}
