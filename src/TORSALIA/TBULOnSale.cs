/*
 * Syncs the shop's online Taobao data into union-mall tables through UMOnSaleBLL: on-sale outer
 * ids, scraped store prices, SKU stock, buyer rates and logistics traces. DownLoad pages through
 * on-sale items via SyncServiceClient, then fetches the store search page for each outer id with
 * GetHtml and saves the first after-discount price it finds. GetOnSaleInvy picks its work from the
 * id: empty or ALL rebuilds the whole stock table, 11 characters refreshes one style, 15 refreshes
 * one SKU. The rate and trace methods call TOP through TaobaoAPI.Instance.TopClient with
 * TBULSetting.TOP_SESSION. The stock methods share the errmsg field and the TbProduct helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using System.Configuration;
using System.Windows.Forms;
using UnionMallBll;
using Top.Api.Response;
using Top.Api.Util;
using Top.Api.Domain;
using Top.Api.Request;
using Tiger.Common;
using Tiger.Web;
using Tiger.EShop.BusinessLogic;
using UnionMallSync.tmallsync;
using UnionMallEntity;

namespace UnionMallSync.TORSALIA
{
    /// <summary>
    /// 淘宝618的在线商品管理
    /// </summary>
    public class TBULOnSale : Handler, ISyncOnSale
    {
        #region 下载在线商品
        /// <summary>
        /// 下载在线商品
        /// </summary>
        public void DownLoad()
        {
            Log("开始执行onsale_download");
            //得到所有上架的商品列表
            GetOnSaleSkuList_new();
            Log("结束执行onsale_download");
        }
        #endregion

        #region 更新在线商品库存数量
        /// <summary>
        /// 更新在线商品库存数量
        /// </summary>
        /// <param name="styleID">styleID</param>
        public void GetOnSaleInvy(string styleID)
        {
            // Routing is by length only: an empty id or ALL rebuilds every style, 11 characters is
            // treated as a style id, 15 as a SKU id, and any other length does nothing.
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

        #region 更新在线商品评价
        /// <summary>
        /// 更新在线商品评价
        /// </summary>
        public void GetRate()
        {
        }

        /// <summary>
        /// Only an empty id or ALL fetches rates; any specific order id returns without doing
        /// anything, and the parameterless GetRate does nothing at all.
        /// </summary>
        public void GetRate(string orderid)
        {
            if (string.IsNullOrEmpty(orderid) || orderid == "ALL")
            {
                GetTradeRate();
            }
        }

        /// <summary>
        /// 得到物流信息
        /// </summary>
        public void GetLogisticsTrace()
        {
            SearchLogisticsTrace();
        }

        /// <summary>
        /// A specific value is passed as the trade id tid with an empty order id, so traces saved
        /// this way carry no order id.
        /// </summary>
        public void GetLogisticsTrace(string orderid)
        {
            if (string.IsNullOrEmpty(orderid) || orderid == "ALL")
            {
                SearchLogisticsTrace();
            }
            else
            {
                SearchLogisticsTrace(orderid, "");
            }
        }
        #endregion



        /// <summary>
        /// 20130326 tmall搜索方式的重复搜索不能发生
        /// </summary>
        private void GetOnSaleSkuList_new()
        {
            //得到修改时间在当天的商道的列表
            //将列表里的款取得差价
            List<string> l = new List<string>();
            // If GetItemsNew throws, l stays the empty list created above and no price is scraped;
            // errors that GetItemsNew handles itself go to the errmsg field.
            try
            {
                l = GetItemsNew(Approve_Status.ONSALE, ref errmsg);
            }
            catch
            { 
            }
            foreach (var item in l)
            {
                string styleid = item;
                // Only the first eight characters are used as the search keyword, so an
                // 11-character style such as ABCDEFGH123 is searched as ABCDEFGH; shorter ids are
                // used whole.
                if (styleid.Length >= 8)
                    styleid = styleid.Substring(0, 8);
                //具体的地址先储存起来
                string url = @"http://store.example/category.htm?orderType=hotsell_desc&viewType=list&keyword={0}";
                url = string.Format(url, styleid);
                string html = GetHtml(url);
                //<span class="after-discount"><span class="symbol">&yen;</span><span class="value">1500.00</span>
                string patten = "<span class=\"after-discount\"><span class=\"symbol\">&yen;</span><span ?class=\"value\">(.{3,7})</span>";
                Regex regex = new Regex(patten, RegexOptions.IgnoreCase);
                MatchCollection mc = regex.Matches(html);
                // Only the first match is saved, which under the hotsell_desc ordering in the URL
                // is the first listed product. It is stored under the full outer id item, not the
                // shortened keyword, and a page with no match saves nothing.
                if (mc.Count > 0)
                {
                        string ss = mc[0].Groups[1].ToString();
                        UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(TBULSetting.UNION_MALL_ID, item, ss, "", DateTime.Now.ToString());
                }
                
            }            
        }


        //得到商品列表
        public List<string> GetItemsNew(Approve_Status stat, ref string errmsg)
        {

            List<string> items = new List<string>();
            // Pages are requested from 0 with 100 items each, and outer ids are collected across
            // pages with duplicates and null ids dropped.
            int pager = 0;
            while (true)
            {
                try
                {

                    List<Item> iteml = new List<Item>();
                    SyncServiceClient s = new SyncServiceClient();

                    GetItemsResponse rep = s.GetItems(stat,
                      pager,
                      100,
                      TBULSetting.UNION_MALL_NAME);

                    if (rep.IsError)
                    {
                        errmsg = rep.ErrMsg;
                        // The alert mail is sent only when the SendEmailStat app setting is
                        // exactly Y; its three address arguments come from GetEmailRole with the
                        // role codes F, T and C.
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();

                            sb.AppendLine("<span>淘宝 运行ItemsOnsaleGetResponse时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + rep.ErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("error code: " + rep.ErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人: " + Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号: " + Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");

                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"),
                                                        Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"),
                                                        Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C")
                                                        , "淘宝 运行ItemsOnsaleGetResponse方法时出错", sb.ToString());
                        }
                    }
                    else
                    {
                        foreach (GetItemResponse it in rep.Items)
                        {

                            // Each entry carries a raw TOP response string, which is parsed into
                            // an ItemSellerGetResponse; entries whose parsed response reports an
                            // error are skipped.
                            ItemSellerGetResponse itRep = TopUtils.ParseResponse<ItemSellerGetResponse>(it.ItemResponse);

                            if (!itRep.IsError)
                            {
                                if (itRep.Item.OuterId != null)
                                {
                                    if (!items.Contains(itRep.Item.OuterId))
                                        items.Add(itRep.Item.OuterId);
                                }
                            }
                        }
                    }

                    // rep.Count / 100 is integer division. With Count 250 the last page index is
                    // 2, so pages 0, 1 and 2 are read; Count 200 also reads pages 0 to 2; Count 0
                    // reads only page 0. The check also runs after an error response.
                    if (pager >= (rep.Count / 100))
                    {
                        break;
                    }
                    pager++;
                }
                catch (Exception ex)
                {
                    // An exception ends the loop, and the items read so far are returned.
                    if (!errmsg.Contains(ex.Message))
                        errmsg = errmsg + ex.Message + " ";
                    Log(ex.Message, "F");
                    break;
                }
            }
            return items;
        }



        /// <summary>
        /// This field is replaced by a new SimpleProxy on every GetHtml call.
        /// </summary>
        SimpleProxy _px = null;

        /// <summary>
        /// This is the encoding used to decode the fetched store pages.
        /// </summary>
        Encoding _enc = Encoding.GetEncoding(936);

        //访问网页
        private string GetHtml(string url)
        {
            bool flag = true;

            string s = string.Empty;
            StringBuilder sb = new StringBuilder();
            _px = new SimpleProxy();
            // Up to three attempts are made. The first attempt that reads the whole body clears
            // flag and stops the loop, and each failure keeps only its exception message in s.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    HttpWebResponse response = _px.GetResource(url);
                    Stream stream = response.GetResponseStream();

                    TextReader reader = new StreamReader(stream, _enc);
                    //逐行处理内容
                    string o;
                    do
                    {
                        o = reader.ReadLine();
                        // Each line is trimmed and appended with no separator, so the markup
                        // becomes one run with no line breaks or indentation between tags, which
                        // the price pattern relies on. Tabs left inside lines are removed on
                        // return.
                        if (o != null) sb.Append(o.Trim());
                    } while (o != null);
                    stream.Close();
                    flag = false;
                    break;
                }
                catch (Exception ex)
                {
                    s = ex.Message;
                }
            }
            // After three failures the URL and the last message are logged with level F, and the
            // text read so far is returned, which may be empty.
            if (flag) Log(url + "网页获取出错" + s, "F");
            return sb.ToString().Replace("\t", "");
        }
        /// <summary>
        /// Shared error text for the stock methods; GetOnSaleInvy resets it, and the TbProduct
        /// calls receive it by reference.
        /// </summary>
        string errmsg = string.Empty;

        /// <summary>
        /// This product helper is reused by the stock methods for item and SKU lookups.
        /// </summary>
        TBULProduct TbProduct = new TBULProduct();
        /// <summary>
        /// 获取商城所有款的状态及库存数据
        /// </summary>
        public void GetOnSaleInvy()
        {

            //得到所有上架款的列表       
            errmsg = string.Empty;
            List<Item> l = TbProduct.GetOnSaleItems(ref errmsg);
            // Any error while listing on-sale items returns before the stock table is cleared, so
            // the previous stock data stays in place.
            if (!string.IsNullOrEmpty(errmsg))
            {
                return;
            }

            //清空库存表
            UMOnSaleBLL.Instance.ClearOnSaleInvy(TBULSetting.UNION_MALL_CHANNEL);

            //取得对应库存(取得上架的款对应库存）
            foreach (var item in l)
            {
                // This runs after the table has been cleared, so each style's SKUs are written
                // into an empty table.
                GetOnSaleInvybyStyle(item.OuterId);
            }
            // CheckOnSaleInvy is called once, only after every on-sale style has been saved.
            UMOnSaleBLL.Instance.CheckOnSaleInvy(TBULSetting.UNION_MALL_CHANNEL);
        }
        public void GetOnSaleInvybyStyle(string styleID)
        {
            //load款
            List<Item> list = TbProduct.GetSearchItem(styleID, ref errmsg);

            foreach (var item in list)
            {
                // For an item with SKUs, each SKU's quantity is saved under the SKU outer id
                // together with the item's outer id. An item with no SKUs is delisted through a
                // new TBULProduct instead.
                if (item.Skus.Count > 0)
                {

                    foreach (var l in item.Skus)
                    {
                        string skuid = l.OuterId;
                        int onhd = (int)l.Quantity;

                        //删除该SKU对应的库存数据如果有删除没有就直接写入
                        UMOnSaleBLL.Instance.SaveOnSaleInvy(TBULSetting.UNION_MALL_CHANNEL, skuid, onhd, item.OuterId);
                    }
                }
                else
                {
                    TBULProduct t = new TBULProduct();
                    t.itemDelisting(item.NumIid, item.OuterId, ref errmsg);
                }
            }
        }

        public void GetOnSaleInvybySku(string skunID)
        {
            // Every returned Sku is written under the requested id skunID with an empty style id,
            // whatever the Sku's own outer id is.
            List<Sku> list = TbProduct.GetSku(skunID, ref errmsg);

            foreach (Sku item in list)
            {

                int quantity = (int)item.Quantity;
                //删除该SKU对应的库存数据如果有删除没有就直接写入
                UMOnSaleBLL.Instance.SaveOnSaleInvy(TBULSetting.UNION_MALL_CHANNEL,skunID, quantity, "");
            }
        }

        /// <summary>
        /// 获取评价信息
        /// </summary>
        public void GetTradeRate()
        {
            int pageSize = 100;

            TraderatesGetRequest request = new TraderatesGetRequest();
            request.Fields = "tid,oid,role,nick,result,created,rated_nick,item_title,item_price,content,reply,num_iid";
            request.RateType = "get";
            request.Role = "buyer";
            request.PageNo = 1;
            request.PageSize = pageSize;
            DateTime date;

            // The range runs from midnight two days before today to midnight today. Each date is
            // formatted as yyyy-MM-dd and parsed back, which drops the time of day, so at 10:30
            // now the start is 00:00 two days ago and the end is 00:00 today.
            date = System.DateTime.Parse(System.DateTime.Now.AddDays(-1 * 2).ToString("yyyy-MM-dd"));
            request.StartDate = date;
            date = System.DateTime.Parse(System.DateTime.Now.ToString("yyyy-MM-dd"));
            request.EndDate = date;          
            request.UseHasNext = true;
            TraderatesGetResponse response = TaobaoClient.Instance.SyncClient.TraderatesGetExcute(request, TBULSetting.UNION_MALL_NAME);

            // The first response comes from the sync client; its rates are not saved. The loop
            // always runs once, starting again at page 1 through TopClient.
            int pageNo = 1;
            do
            {
                Log("页数:" + pageNo.ToString());
                request = new TraderatesGetRequest();
                request.Fields = "tid,oid,role,nick,result,created,rated_nick,item_title,item_price,content,reply,num_iid";
                request.RateType = "get";
                request.Role = "buyer";
                request.PageNo = pageNo;
                request.PageSize = pageSize;
                date = System.DateTime.Parse(System.DateTime.Now.AddDays(-1 * 2).ToString("yyyy-MM-dd"));
                request.StartDate = date;
                date = System.DateTime.Parse(System.DateTime.Now.ToString("yyyy-MM-dd"));
                request.EndDate = date;  
                request.UseHasNext = true;

                // This call goes through TaobaoAPI.Instance.TopClient, not TBULAPI, with
                // TBULSetting.TOP_SESSION. Paging continues while the response reports HasNext,
                // which UseHasNext requests.
                response = TaobaoAPI.Instance.TopClient.Execute(request, TBULSetting.TOP_SESSION);

                foreach (TradeRate rate in response.TradeRates)
                {
                    // A rate that fails to save is skipped and the rest of the page is still
                    // saved; this includes a Created or ItemPrice value that does not parse.
                    // ValidScore true is stored as Y, and false or null as N.
                    try
                    {
                        UMOnSaleBLL.Instance.Save_TradeRate(TBULSetting.UNION_MALL_CHANNELID
                            , rate.NumIid.ToString()
                            , rate.ValidScore == true ? "Y" : "N"
                            , rate.Tid.ToString()
                            , rate.Oid.ToString()
                            , rate.Role
                            , rate.Nick
                            , rate.Result
                            , DateTime.Parse(rate.Created)
                            , rate.RatedNick
                            , rate.ItemTitle
                            , decimal.Parse(rate.ItemPrice)
                            , rate.Content
                            , rate.Reply);
                    }
                    catch
                    {
                    }
                }

                pageNo++;
            } while (response.HasNext);
        }

        /// <summary>
        /// 同步所有的物流信息
        /// </summary>
        public void SearchLogisticsTrace()
        {

            Log("SearchLogisticsTrace begin");
            List<IDictionary> ord = UMOnSaleBLL.Instance.GetTraceProcess(TBULSetting.UNION_MALL_CHANNELID, "W");
            // Batches are repeated while the last row of the previous batch has hasnext other than
            // "N". An empty batch ends the loop.
            bool hasnext = false;
            // hasnext ends up holding the value from the last row of the batch only; the values
            // from earlier rows are overwritten.
            foreach (IDictionary item in ord)
            {
                SearchLogisticsTrace((string)item["tid"], (string)item["orderid"]);
                hasnext = (string)item["hasnext"] == "N" ? false : true;
            }

            while (hasnext)
            {
                hasnext = false;
                ord = UMOnSaleBLL.Instance.GetTraceProcess(TBULSetting.UNION_MALL_CHANNELID, "W");
                foreach (IDictionary item in ord)
                {
                    SearchLogisticsTrace((string)item["tid"], (string)item["orderid"]);
                    hasnext = (string)item["hasnext"] == "N" ? false : true;
                }
            }
            Log("SearchLogisticsTrace end");
        }


        public void SearchLogisticsTrace(string tid, string orderid = "")
        {
            LogisticsTraceSearchRequest request = new LogisticsTraceSearchRequest();
            // long.Parse runs before the try, so a non-numeric tid throws to the caller, while
            // failures in the API call and the saves below are swallowed.
            request.Tid = long.Parse(tid);
            request.SellerNick = TBULSetting.UNION_MALL_NAME;

            try
            {

                LogisticsTraceSearchResponse response = TaobaoAPI.Instance.TopClient.Execute(request, TBULSetting.TOP_SESSION);

                if (!response.IsError)
                {
                    // The status stays empty unless the last trace entry sets it, so an empty
                    // trace list saves an empty status.
                    string Status100002 = string.Empty;
                    //20130424 遍历物流信息保存
                    for (int i = 0; i < response.TraceList.Count; i++)
                    {
                        // Every trace entry is saved in order, with its parsed status time and its
                        // description.
                        UMOnSaleBLL.Instance.Save_LogisticesTraceList(TBULSetting.UNION_MALL_CHANNELID
                        , orderid
                        , tid
                        , DateTime.Parse(response.TraceList[i].StatusTime)
                        , response.TraceList[i].StatusDesc);


                        if (i == response.TraceList.Count - 1)
                        {
                            // Only the last entry decides the status. The 未妥投 test must come
                            // before the 妥投 test because 未妥投 contains 妥投; in the reverse order,
                            // those entries would be marked 对方已签收.
                            if (response.TraceList[i].StatusDesc.Contains("签收"))
                            {
                                Status100002 = "对方已签收";
                            }
                            else if (response.TraceList[i].StatusDesc.Contains("未妥投"))
                            {
                                Status100002 = string.Empty;
                            }
                            else if (response.TraceList[i].StatusDesc.Contains("妥投"))
                            {
                                Status100002 = "对方已签收";
                            }
                            else
                            {
                                Status100002 = string.Empty;
                            }
                        }
                    }


                    // This is saved once per successful response, after the loop, with the
                    // response's OutSid and CompanyName and the derived status.
                    UMOnSaleBLL.Instance.Save_LogisticsTrace(TBULSetting.UNION_MALL_CHANNELID
                   , orderid
                   , tid
                   , response.OutSid
                   , response.CompanyName
                   , Status100002);
                }
            }
            catch
            { }
        }
    }
}
