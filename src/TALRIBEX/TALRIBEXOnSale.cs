/*
 * Downloads marketplace data for the TALRIBEX shop into the database through UMOnSaleBLL. It
 * covers prices scraped from the shop's search page for each on-sale outer id, sellable stock per
 * SKU, buyer reviews from the last two days, and logistics traces of orders waiting in a queue.
 * The ISyncOnSale entry points choose a full or targeted run from an id argument and hand off to
 * the helpers below. Item and SKU reads go through a shared TALRIBEXProduct, and error text
 * collects in the shared errmsg field, which those calls change by reference. Review and logistics
 * calls use TaobaoAPI's TopClient with the shop's session.
 */
using System;

using System.Collections.Generic;

using System.Configuration;

using System.Linq;

using System.Text;

using UnionMallBll;

using System.Text.RegularExpressions;

using Tiger.Common;

using Tiger.Web;

using Top.Api.Response;

using System.Net;


using UnionMallSync.Taobao;

using Top.Api.Domain;

using UnionMallSync.tmallsync;

using Top.Api;

using Top.Api.Request;

using System.IO;

using System.Collections;

using Top.Api.Util;



namespace UnionMallSync.TALRIBEX
{
    public class TALRIBEXOnSale : Handler, ISyncOnSale
    {

        //下载商品信息
        public void DownLoad()
        {
            // Only the price download runs here; stock, reviews and traces each have their own
            // entry point.
            Log("开始执行onsale_download");

            GetOnSaleSkuList_new();
            Log("结束执行onsale_download");
        }



        /// <summary>
        /// Shared by every method. GetOnSaleInvy() resets it, while the others append to it or
        /// overwrite it, so it can carry text from earlier calls on the same instance.
        /// </summary>
        private string errmsg = string.Empty;

        /// <summary>
        /// Shared product helper for item and SKU reads; delisting creates a separate instance.
        /// </summary>
        private TALRIBEXProduct TbProduct = new TALRIBEXProduct();

        #region 下载商品库存信息

        public void GetOnSaleInvy(string styleID)
        {
            // The id's length chooses the scope: empty or ALL refreshes every on-sale style, 11
            // characters is treated as a style id, 15 as a SKU id, and any other length does
            // nothing.
            if (string.IsNullOrEmpty(styleID) || styleID == "ALL")
            {
                styleID = "";
                GetOnSaleInvy();
            }
            else if (styleID.Length == 11)
            {
                GetOnSaleInvybyStyle(styleID);
            }
            else if (styleID.Length == 15)
            {
                GetOnSaleInvybySku(styleID);
            }
        }
        #endregion

        #region 下载商品评论
        /// <summary>
        /// Does nothing; reviews are fetched only through the orderid overload.
        /// </summary>
        public void GetRate()
        {
        }

        public void GetRate(string orderid)
        {
            // Only a full run is supported; a specific order id is ignored.
            if (string.IsNullOrEmpty(orderid) || orderid == "ALL")
            {
                GetTradeRate();
            }
        }
        #endregion

        #region 获取物流信息
        public void GetLogisticsTrace()
        {
            SearchLogisticsTrace();
        }

        public void GetLogisticsTrace(string orderid)
        {
            if (string.IsNullOrEmpty(orderid) || orderid == "ALL")
            {
                SearchLogisticsTrace();
            }
            else
            {
                // The order id is passed as the tid, so it must parse as a long, and the stored
                // orderid is empty.
                SearchLogisticsTrace(orderid, "");
            }
        }
        #endregion


        #region 获取商品上架状态为onsale的款色众总
        /// <summary>
        /// For each on-sale outer id, searches the shop page and stores the first discounted price
        /// it finds.
        /// </summary>
        private void GetOnSaleSkuList_new()
        {
            List<string> list = new List<string>();
            try
            {
                // A throw from the read is swallowed, which leaves an empty list and so saves no
                // prices.
                list = GetItemsNew(Approve_Status.ONSALE, ref errmsg);
            }
            catch { }

            foreach (var item in list)
            {
                string search = item;
                // The keyword is cut to eight characters, e.g. ABC1234567X becomes ABC12345, so
                // the page can list other styles sharing that prefix; only the first price match
                // on the page is used.
                if (search.Length >= 8) search = search.Substring(0, 8);
                string url = @"http://shop.example/category.htm?orderType=hotsell_desc&viewType=list&keyword={0}";
                url = string.Format(url, search);
                string retHtml = GetHtml(url);
                // Captures 3 to 7 characters of the discounted price after the yen sign; the
                // optional space before class lets both spacings match.
                string cmpstr = @"<span class=""after-discount""><span class=""symbol"">&yen;</span><span ?class=""value"">(.{3,7})</span>";
                Regex r = new Regex(cmpstr, RegexOptions.IgnoreCase);
                MatchCollection m1 = r.Matches(retHtml);
                if (m1.Count > 0)
                {
                    string reg_pidPrice = m1[0].Groups[1].ToString();
                    // The captured text is saved as the price, with the current time as a string;
                    // a page with no match saves nothing for that style.
                    UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(TALRIBEXSetting.UNION_MALL_ID, item, reg_pidPrice, "", DateTime.Now.ToString());
                }
            }
        }


        /// <summary>
        /// Returns the distinct, non-null outer ids of all items in the given approval state, read
        /// 100 per page.
        /// </summary>
        public List<string> GetItemsNew(Approve_Status stat, ref string errmsg)
        {
            List<string> list = new List<string>();

            int pageindex = 0;
            // Pages of 100 are fetched until pageindex reaches Count / 100. For example Count 250
            // reads pages 0, 1 and 2. If a page throws, the loop stops and the outer ids read so
            // far are returned.
            while (true)
            {
                try
                {
                    List<Item> items = new List<Item>();

                    // A new client is created for every page.
                    SyncServiceClient client = new SyncServiceClient();

                    GetItemsResponse response = client.GetItems(stat, pageindex, 100, TALRIBEXSetting.UNION_MALL_NAME);

                    // An error page overwrites errmsg and mails when enabled, and the loop still
                    // uses that response's Count for the stop check.
                    if (response.IsError)
                    {
                        errmsg = response.ErrMsg;
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            //判断是否开关打开
                            //发送邮件
                            StringBuilder body = new StringBuilder();
                            body.AppendLine("<span>淘宝 运行ItemsOnsaleGetResponse时出错:");
                            body.AppendLine("</br>");
                            body.AppendLine("出错信息:" + response.ErrMsg);
                            body.AppendLine("</br>");
                            body.AppendLine("error code: " + response.ErrMsg);
                            body.AppendLine("</br>");
                            body.AppendLine("详细参数: ");
                            body.AppendLine("</br>");
                            body.AppendLine("</br>");
                            body.AppendLine("操作人: " + System.Environment.UserName);
                            body.AppendLine("</br>");
                            body.AppendLine("操作机号: " + System.Environment.MachineName);
                            body.AppendLine("</br>");
                            body.AppendLine("</span>");

                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemsOnsaleGetResponse方法时出错", body.ToString());
                        }
                    }
                    else
                    {
                        foreach (var item in response.Items)
                        {
                            // Each item arrives as a raw TOP response string and is parsed here;
                            // parsed responses marked as errors are skipped.
                            ItemSellerGetResponse rsp = Top.Api.Util.TopUtils.ParseResponse<ItemSellerGetResponse>(item.ItemResponse);

                            if (!rsp.IsError)
                            {
                                if (rsp.Item.OuterId != null)
                                {
                                    // Contains keeps each outer id once, even when several items
                                    // share it.
                                    if (!list.Contains(rsp.Item.OuterId))
                                        list.Add(rsp.Item.OuterId);
                                }
                            }
                        }
                    }

                    //分批解析，因为淘宝认为PageNo需要从1开始解析
                    if (pageindex >= (response.Count / 100))
                    {
                        break;
                    }
                    pageindex++;
                }
                catch (Exception err)
                {
                    // Exception text is appended only if errmsg does not already hold it, so the
                    // same failure is not repeated.
                    if (!errmsg.Contains(err.Message)) errmsg = errmsg + err.Message + " ";
                    Log(err.Message, "F");
                    break;
                }
            }
            return list;
        }
        #endregion

        #region 通过访问网页获取价格
        private Tiger.Web.SimpleProxy _px = null;
        /// <summary>
        /// Code page 936 is GBK, which the page bytes are decoded with.
        /// </summary>
        private Encoding _enc = Encoding.GetEncoding(936);
        /// <summary>
        /// Fetches a page with up to three attempts. After three failures it logs the last error
        /// message and returns what was collected, an empty string when nothing was read.
        /// </summary>
        private string GetHtml(string url)
        {
            bool needretry = true;
            string errmsg = string.Empty;

            StringBuilder sb = new StringBuilder();

            // A new proxy replaces the field on every call.
            _px = new SimpleProxy();

            for (int i = 0; i < 3; i++)
            {
                try
                {
                    HttpWebResponse resp = _px.GetResource(url);

                    //获取返回流
                    Stream stream = resp.GetResponseStream();

                    TextReader tr = new StreamReader(stream, _enc);

                    string str;

                    do
                    {
                        str = tr.ReadLine();
                        // Lines are trimmed and joined with no separator, and tabs are stripped on
                        // return, so the price regex can match spans that were split across lines.
                        if (str != null) sb.Append(str.Trim());
                    }
                    while (str != null);

                    stream.Close();

                    needretry = false;
                    break;
                }
                catch (Exception ex)
                {
                    errmsg = ex.Message;
                    continue;
                }
            }
            // needretry stays true only when all three attempts threw.
            if (needretry) Log(url + "网页获取出错" + errmsg, "F");

            return sb.ToString().Replace("\t", "");
        }
        #endregion

        #region 按SKU获取产品可售量
        public void GetOnSaleInvy()
        {
            // The channel stock table is cleared only after the items on sale are read without
            // error, and CheckOnSaleInvy runs only after every style has been saved.
            errmsg = string.Empty;
            // errmsg was reset just before, so only text added by this read stops the run.
            List<Item> styles = TbProduct.GetOnSaleItems(ref errmsg);
            if (!string.IsNullOrEmpty(errmsg))
            {
                return;
            }

            UMOnSaleBLL.Instance.ClearOnSaleInvy(TALRIBEXSetting.UNION_MALL_CHANNEL);
            foreach (var item in styles)
            {
                // Styles are re-read one by one, so during a full refresh any style found with no
                // SKUs is delisted.
                GetOnSaleInvybyStyle(item.OuterId);
            }
            UMOnSaleBLL.Instance.CheckOnSaleInvy(TALRIBEXSetting.UNION_MALL_CHANNEL);
        }

        public void GetOnSaleInvybyStyle(string styleID)
        {
            // One style id can return several items; each is handled on its own.
            List<Item> items = TbProduct.GetSearchItem(styleID, ref errmsg);

            foreach (var item in items)
            {
                //先判断是否无SKU，如果无SKU则判断为下架商品
                if (item.Skus.Count > 0)
                {
                    foreach (var sku in item.Skus)
                    {

                        //取样品的总库存数量
                        string sampleskuid = sku.OuterId;
                        // Quantity is cast to int and saved under the SKU's outer id, with the
                        // item's outer id as the style.
                        int num = (int)sku.Quantity;

                        UMOnSaleBLL.Instance.SaveOnSaleInvy(TALRIBEXSetting.UNION_MALL_CHANNEL, sampleskuid, num, item.OuterId);
                    }
                }
                else
                {
                    // An item with no SKUs is taken off sale through a new TALRIBEXProduct, and
                    // its errors go to the shared errmsg.
                    TALRIBEXProduct itembll = new TALRIBEXProduct();
                    itembll.itemDelisting(item.NumIid, item.OuterId,ref errmsg);
                }
            }

        }

        /// <summary>
        /// Every returned SKU is saved under the requested skunID with an empty style, so the same
        /// id is saved once per returned SKU; an empty lookup saves nothing.
        /// </summary>
        public void GetOnSaleInvybySku(string skunID)
        {
            List<Sku> skus = TbProduct.GetSku(skunID,ref errmsg);

            foreach (Sku sku in skus)
            {
                //取样品的总库存数量
                int num = (int)sku.Quantity;

                UMOnSaleBLL.Instance.SaveOnSaleInvy(TALRIBEXSetting.UNION_MALL_CHANNEL, skunID, num, "");
            }
        }
        #endregion

        #region 下载商品评论信息
        /// <summary>
        /// Saves buyer reviews received between midnight two days ago and midnight today. For
        /// example, a run at 15:00 on day D covers D-2 00:00 to D 00:00.
        /// </summary>
        public void GetTradeRate()
        {
            #region 调用评论API接口
            TraderatesGetRequest req = new TraderatesGetRequest();
            //需返回的字段列表  可选值：Rate结构体中的所有字段均可返回；多个字段用“,”分隔
            req.Fields = "tid,oid,role,nick,result,created,rated_nick,item_title,item_price,content,reply,num_iid";
            //评价方向  参数值Get表示查询别人给你的 Give表示查询你给别人的
            req.RateType = "get";
            //卖家作为评价者还是被评价者  您查询的评价数据作为买家还是卖家 buyer: 买家 seller: 卖家
            req.Role = "buyer";
            //起始页码数  默认1
            req.PageNo = 1L;
            //每页条数  默认20(强烈建议采用默认，降低沟通成本)
            req.PageSize = 100L;
            //开始日期  格式:yyyy-MM-dd HH:mm:ss起始时间必须在截止时间早30天之内
            req.StartDate = DateTime.Parse(DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd"));
            //截止日期  格式:yyyy-MM-dd HH:mm:ss截止时间必须在当前时间之前,且与起始时间之间必须小于30天
            req.EndDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            //true 需要返回是否有下一页 false 不需要返回是否有下一页（默认）
            req.UseHasNext = true;

            // The first page's reviews are never saved; the loop always runs at least once.
            TraderatesGetResponse response = TaobaoClient.Instance.SyncClient.TraderatesGetExcute(req, TALRIBEXSetting.UNION_MALL_NAME);
            // i numbers the pages for both the log and the PageNo of each request, starting at 1.
            int i = 1;
            do
            {
                Log("页数:" + i.ToString());
                req = new TraderatesGetRequest();
                req.Fields = "tid,oid,role,nick,result,created,rated_nick,item_title,item_price,content,reply,num_iid";
                req.RateType = "get";
                req.Role = "buyer";
                req.PageNo = i;
                req.PageSize = 100L;
                req.StartDate = DateTime.Parse(DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd"));
                req.EndDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                req.UseHasNext = true;
                // Each page goes through TaobaoAPI's TopClient with the shop session, and paging
                // continues while the response reports HasNext.
                response = TaobaoAPI.Instance.TopClient.Execute(req, TALRIBEXSetting.TOP_SESSION);
                foreach (var rate in response.TradeRates)
                {
                    //参数valid_score 如果为false 是中评 否则好评
                    try
                    {
                        // ValidScore true is stored as Y and anything else as N. A rate whose date
                        // or price fails to parse, or whose save throws, is skipped silently.
                        UMOnSaleBLL.Instance.Save_TradeRate(TALRIBEXSetting.UNION_MALL_CHANNELID, rate.NumIid.ToString(), rate.ValidScore == true ? "Y" : "N", rate.Tid.ToString(),
                            rate.Oid.ToString(), rate.Role, rate.Nick, rate.Result,
                            DateTime.Parse(rate.Created), rate.RatedNick, rate.ItemTitle,
                            decimal.Parse(rate.ItemPrice), rate.Content, rate.Reply);
                    }
                    catch { }
                }
                i++;
            } while (response.HasNext);
            #endregion
        }
        #endregion

        #region 获取包裹物流节点
        /// <summary>
        /// Works through orders in the W state returned by GetTraceProcess, in batches. The hasnext
        /// value of the last row in a batch decides whether another batch is fetched; any value
        /// other than N asks for more.
        /// </summary>
        public void SearchLogisticsTrace()
        {
            Log("SearchLogisticsTrace begin");
            List<IDictionary> dict_list1 = UMOnSaleBLL.Instance.GetTraceProcess(TALRIBEXSetting.UNION_MALL_CHANNELID, "W");
            bool hasnext = false;
            foreach (var dict in dict_list1)
            {
                SearchLogisticsTrace((string)dict["tid"], (string)dict["orderid"]);
                hasnext = (string)dict["hasnext"] == "N" ? false : true;
            }

            // An empty batch leaves hasnext false, which ends the loop.
            while (hasnext)
            {
                hasnext = false;
                List<IDictionary> dict_list = UMOnSaleBLL.Instance.GetTraceProcess(TALRIBEXSetting.UNION_MALL_CHANNELID, "W");
                foreach (var dict in dict_list)
                {
                    SearchLogisticsTrace((string)dict["tid"], (string)dict["orderid"]);
                    hasnext = (string)dict["hasnext"] == "N" ? false : true;
                }
            }
            Log("SearchLogisticsTrace end");
        }

        /// <summary>
        /// tid is parsed before the try, so a non-numeric tid throws to the caller. Errors after
        /// that are swallowed, and an error response saves nothing.
        /// </summary>
        public void SearchLogisticsTrace(string tid, string orderid = "")
        {
            LogisticsTraceSearchRequest req = new LogisticsTraceSearchRequest();
            req.Tid = long.Parse(tid);
            req.SellerNick = TALRIBEXSetting.UNION_MALL_NAME;
            try
            {
                LogisticsTraceSearchResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TALRIBEXSetting.TOP_SESSION);

                if (!response.IsError)
                {
                    string sign_date = string.Empty;
                    for (int i = 0; i < response.TraceList.Count; i++)
                    {
                        //保存每条物流信息
                        UMOnSaleBLL.Instance.Save_LogisticesTraceList(TALRIBEXSetting.UNION_MALL_CHANNELID, orderid, tid, DateTime.Parse(response.TraceList[i].StatusTime), response.TraceList[i].StatusDesc);
                        if (i == response.TraceList.Count - 1)
                        {
                            // 未妥投 contains 妥投, so it has to be tested first; a last node reading
                            // 未妥投 leaves the status empty.
                            if (response.TraceList[i].StatusDesc.Contains("签收"))
                            {
                                sign_date = "对方已签收";
                            }
                            else if (response.TraceList[i].StatusDesc.Contains("未妥投"))
                            {
                                sign_date = string.Empty;
                            }
                            else if (response.TraceList[i].StatusDesc.Contains("妥投"))
                            {
                                sign_date = "对方已签收";
                            }
                            else
                            {
                                sign_date = string.Empty;
                            }
                        }
                    }
                    //保存物流主信息
                    UMOnSaleBLL.Instance.Save_LogisticsTrace(TALRIBEXSetting.UNION_MALL_CHANNELID, orderid, tid, response.OutSid, response.CompanyName, sign_date);
                }
            }
            catch
            {
            }
        }
        #endregion
    }

}
