/*
 * Syncs a Taobao shop's on-sale data into local tables through UMOnSaleBLL: prices scraped from a
 * brand shop search page, per-site SKU stock, buyer ratings and logistics traces. DownLoad runs
 * GetOnSaleSkuList_new, which gets outer ids from the sync web service via GetItemsNew and reads
 * each search page with GetHtml. GetOnSaleInvy and DownloadInventory reach GetOnSaleInvyBySite,
 * which clears a site's stock and refills it style by style through GetOnSaleInvybyStyle. Site
 * codes 96, 97 and 98 each select one product helper. The errmsg field is shared state that the
 * helpers receive by ref.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.Net;
using System.IO;
using System.Data;
using System.Collections;
using System.Configuration;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;
using UnionMallBll;
using Tiger;
using Tiger.Common;
using System.ServiceModel;
using Tiger.Web;
using UnionMallSync.MIBERA;
using UnionMallSync.TBC2C;


namespace UnionMallSync
{
    /// <summary>
    /// Taobao服务器在售商品更新与淘宝计划前防控处理
    /// </summary>
    public class TaobaoOnSale : Handler, ISyncOnSale
    {
        #region 辅助
        /// <summary>
        /// Replaced with a new SimpleProxy on every GetHtml call, so no proxy state carries from
        /// one page to the next.
        /// </summary>
        private SimpleProxy _px = null;
        /// <summary>
        /// Code page 936 (GBK) is the encoding GetHtml uses to read every fetched page.
        /// </summary>
        private Encoding _enc = System.Text.Encoding.GetEncoding(936);
        /// <summary>
        /// Shared across methods. GetItemsNew and the product helpers receive it by ref,
        /// GetOnSaleSkuList appends sub-error messages to it, and GetOnSaleInvyBySite resets it
        /// before each site load. The style and SKU methods pass it on without resetting it.
        /// </summary>
        string errmsg = string.Empty;

        /// <summary>
        /// One helper per site code: TbProduct serves 96, teldatixProduct 97 and c2cProduct 98, as
        /// chosen in GetOnSaleInvyBySite and GetOnSaleInvybyStyle. GetOnSaleInvybySku uses
        /// TbProduct only.
        /// </summary>
        TaobaoProduct TbProduct = new TaobaoProduct();
        MIBERAProduct teldatixProduct = new MIBERAProduct();
        TBC2CProduct c2cProduct = new TBC2CProduct();

        #endregion

        #region ISyncOnSale 实现

        /// <summary>
        /// Runs only the web-service scan GetOnSaleSkuList_new between two log lines;
        /// GetOnSaleSkuList is not called here.
        /// </summary>
        public void DownLoad()
        {
            Log("开始执行onsale_download");
            GetOnSaleSkuList_new();
            Log("结束执行onsale_download");
        }


        public void Upload()
        {

        }


        #endregion

        /// <summary>
        /// 店铺在售商品
        /// </summary> 

        //淘宝 
        private void GetOnSaleSkuList()
        {
            // Pages through on-sale items with the TOP client, 100 per page. For each item with an
            // outer id it scrapes a price, then fetches the item's SKUs to store stock and tags.
            // skulist gathers each SKU outer id with stock above zero, once.
            List<string> skulist = new List<string>();

            // Cleared by any failed page or failed SKU fetch. Tags and prices are removed at the
            // end only after a scan in which every page and item fetch succeeded, so a partial
            // scan removes nothing.
            bool isok = true;

            ItemsOnsaleGetRequest client = new ItemsOnsaleGetRequest();
            client.Fields = "num_iid,outer_id,price";
            client.IsTaobao = true;
            client.PageSize = 100;
            // Starts at 0 because the loop increments before each call, so the first request asks
            // for page 1.
            client.PageNo = 0;

            // The normal exit is a page with no items. A page that fails all three tries is
            // logged, marks isok false, and the loop moves on to the next page.
            while (true)
            {
                client.PageNo = client.PageNo + 1;
                bool req = false;
                string msg = string.Empty;
                var items = new List<Item>();

                // Up to three tries per page. An error response or an exception leads to another
                // try; a success breaks out with the items. A session for UNION_MALL_ID is looked
                // up again on every try.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        var response = TaobaoAPI.Instance.TopClient.Execute(client, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));

                        if (response.IsError)
                        {
                            Log("Taobao GetOnSaleSkuList error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                            errmsg += response.SubErrMsg;

                            // Mail is sent only when the SendEmailStat app setting is exactly Y,
                            // and once per failed try, so one page can send up to three mails.
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>淘宝 运行GetOnSaleSkuList方法时出错:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("出错信息:" + response.SubErrMsg);
                                sb.AppendLine("</br>");
                                sb.AppendLine("详细参数: ");
                                sb.AppendLine("</br>");
                                sb.AppendLine(client.Fields);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作人:" + System.Environment.UserName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作机号:" + System.Environment.MachineName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");
                                // The from, to and copy lists come from GetEmailRole with role
                                // codes F, T and C for the mall id.
                                SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID,"F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID,"T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID,"C"), "淘宝 运行GetOnSaleSkuList方法时出错", sb.ToString());
                            }
                        }
                        else
                        {
                            items = response.Items;
                            req = true;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        msg = ex.Message;
                    }
                }

                if (req)
                {
                    // An empty page marks the end of the on-sale list and is the only normal way
                    // out of the paging loop.
                    if (items.Count == 0)
                    {
                        break;
                    }

                    foreach (var item in items)
                    {
                        ItemSellerGetRequest reqc = new ItemSellerGetRequest();
                        reqc.Fields = "sku.outer_id,sku.quantity,desc";
                        reqc.NumIid = item.NumIid;

                        // Items without an outer id are skipped entirely: no price scrape and no
                        // SKU fetch.
                        if (!string.IsNullOrEmpty(item.OuterId))
                        {
                            string skuid = item.OuterId;
                            // Only the first eight characters go into the search keyword. For
                            // example, the outer id ABCDEFGH1234 searches for ABCDEFGH, while ids
                            // shorter than eight are used whole.
                            if (skuid.Length >= 8)
                                skuid = skuid.Substring(0, 8);

                            string purl = "http://brandshop.example/category.htm?orderType=hotsell_desc&viewType=list&keyword={0}";
                            purl = string.Format(purl, skuid);
                            string body = GetHtml(purl);

                            // Captures 3 to 7 characters after the yen sign inside the
                            // after-discount span. Only the first match on the page is stored,
                            // under the item's full outer id, with the current local time as text.
                            // A failed fetch returns empty text, which simply yields no match.
                            string tag = @"<span class=""after-discount""><span class=""symbol"">&yen;</span><span class=""value"">(.{3,7})</span>";
                            Regex cp = new Regex(tag, RegexOptions.IgnoreCase);
                            MatchCollection matchs = cp.Matches(body);
                            if (matchs.Count > 0)
                            {
                                string p = matchs[0].Groups[1].ToString();
                                UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(TaobaoSetting.UNION_MALL_ID, item.OuterId, p, "", DateTime.Now.ToString());
                            }

                            Item sitem = new Item();
                            bool isok2 = false;
                            // Same three-try pattern as the page fetch; the mail also names the
                            // item's num_iid and the requested fields.
                            for (int i = 0; i < 3; i++)
                            {
                                try
                                {
                                    var response = TaobaoAPI.Instance.TopClient.Execute(reqc, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                                    if (response.IsError)
                                    {
                                        Log("Taobao GetOnSaleSkuList error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                        errmsg += response.SubErrMsg;

                                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                        {
                                            StringBuilder sb = new StringBuilder();
                                            sb.AppendLine("<span>淘宝 运行GetOnSaleSkuList方法时出错:");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("出错信息:" + response.SubErrMsg);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("详细参数: ");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品Iid= " + reqc.NumIid);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("其他参数: " + reqc.Fields);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作人:" + System.Environment.UserName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作机号:" + System.Environment.MachineName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</span>");
                                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行GetOnSaleSkuList方法时出错", sb.ToString());
                                        }
                                    }
                                    else
                                    {
                                        sitem = response.Item;
                                        isok2 = true;
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    msg = ex.Message;
                                }
                            }

                       

                            if (isok2)
                            {
                                // Every SKU with an outer id has its stock saved, including zero
                                // stock. Only SKUs with positive stock join skulist and get the
                                // SLTAG tag, and the Contains check keeps each one to a single tag
                                // call.
                                foreach (Sku sku in sitem.Skus)
                                {
                                    string outerid = sku.OuterId;
                                    int q = (int)sku.Quantity;
                                    if (!string.IsNullOrEmpty(outerid))
                                    {

                                        UMOnSaleBLL.Instance.SaveOnSaleInvy(TaobaoSetting.UNION_MALL_CHANNEL, outerid, q, "");
                                        if (q > 0)
                                        {
                                            if (!skulist.Contains(outerid))
                                            {
                                                skulist.Add(outerid);
                                                UMOnSaleBLL.Instance.AddTagSaleOnChannel(TaobaoSetting.UNION_MALL_CHANNEL, outerid, "SLTAG");
                                            }
                                        }
                                    }
                                }

                                // The item description is checked for the text Poster Active. A
                                // match tags the item's own outer id, not a SKU id, with SPOST.
                                string des = sitem.Desc;
                                if (des.Contains("Poster Active"))
                                {
                                    UMOnSaleBLL.Instance.AddTagSaleOnChannel(TaobaoSetting.UNION_MALL_CHANNEL, item.OuterId, "SPOST");
                                }
                            }
                            else
                            {
                                // msg holds the latest exception text seen on this page, which may
                                // be empty when the tries failed with error responses only.
                                Log(item.OuterId + "TaobaoSku获取失败" + msg, "F");
                                isok = false;
                            }
                        }
                    }
                }
                else
                {
                    Log("Taobao在售商品列表第" + client.PageNo + "页获取失败" + msg, "F");
                    isok = false;
                }
            }


            if (isok)
            {
                //标记删除在售商品
                var xdt = new DataTable();
                // Any outer id still tagged SLTAG in the database (column 0) but absent from this
                // scan's skulist loses the tag. This brings the tags in line with the SKUs seen
                // with stock.
                xdt = UMOnSaleBLL.Instance.SelectTagSaleOnChannel(TaobaoSetting.UNION_MALL_CHANNEL, "", "SLTAG");
                if (xdt != null)
                {
                    foreach (DataRow drow in xdt.Rows)
                    {
                        string outerid = drow[0].ToString();
                        if (!skulist.Contains(outerid))
                            UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(TaobaoSetting.UNION_MALL_CHANNEL, outerid, "SLTAG");
                    }
                }

                //标记删除在售商品价格
                xdt = UMOnSaleBLL.Instance.SelectPriceOnSaleByStyle(TaobaoSetting.UNION_MALL_ID);
                if (xdt != null)
                {

                    // A stored price row, with its style id in column 1, is kept when that id
                    // equals the first 11 characters of some SKU in skulist. isexists ends true
                    // when no SKU matched, and then the price is removed.
                    foreach (DataRow drow in xdt.Rows)
                    {
                        bool isexists = true;
                        string sid = drow[1].ToString();
                        foreach (string sku in skulist)
                        {
                            // Example: SKU ABCDEFGHIJK0123 (15 characters) gives style
                            // ABCDEFGHIJK, matching the 11-character style ids that GetOnSaleInvy
                            // tells apart by length.
                            string sty = sku.Substring(0, 11);
                            if (sid == sty)
                            {
                                isexists = false;
                                break;
                            }
                        }
                        if (isexists)
                            UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(TaobaoSetting.UNION_MALL_ID, sid, "", DateTime.Now.ToString());
                    }
                }

            }

        }

        //mallid成品款
        public void SaveMallIDBySkuID(string skuID)
        {
            // Asks the sync web service for SKUs with this outer id. It then inserts one
            // dbo.tbonsale row per returned SKU, with styleid set to the given id, type 99 and
            // property set to the SKU id.
            var rel = new Top.Api.Request.SkusCustomGetRequest();
            rel.OuterId = skuID;
            rel.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";

            var ws = new UnionMallSync.tmallsync.SyncServiceClient();
            var res = ws.SkusCustomGetExecute(rel, TaobaoSetting.UNION_MALL_NAME,string.Empty, string.Empty, string.Empty,string.Empty);
            foreach (var sku in res.Skus)
            {
                // Single quotes in skuID are doubled so the value stays inside its quoted SQL
                // literal; a null skuID is stored as an empty string.
                string sqlstr = string.Format(@"insert dbo.tbonsale ( styleid, type, property )     VALUES ('{0}','{1}','{2}'  )", (skuID ?? string.Empty).Replace("'", "''"), "99", sku.SkuId);
                DBClient.NonQuery(sqlstr);
            }


        }


        // 全部sku
        private void GetOnSaleSkuList_new()
        {

            List<string> skulist = new List<string>();

            try
            {
                // If GetItemsNew throws, skulist stays empty and no page is scraped; its error
                // text is kept only in the errmsg field.
                skulist = GetItemsNew(UnionMallSync.tmallsync.Approve_Status.ONSALE, ref errmsg);
            }
            catch (Exception) { }

            // Unlike GetOnSaleSkuList, this scan only scrapes and stores prices: it saves no stock
            // and sets or removes no tags.
            foreach (var item in skulist)
            {
                string outerid = item;
                // Same eight-character keyword rule as GetOnSaleSkuList; the price is still stored
                // under the full outer id.
                if (outerid.Length >= 8)
                    outerid = outerid.Substring(0, 8);

                string purl = "http://brandshop.example/category.htm?orderType=hotsell_desc&viewType=list&keyword={0}";
                purl = string.Format(purl, outerid);
                string body = GetHtml(purl);

                // The optional space before class lets the span match with or without a space
                // there; otherwise this is the same price pattern as in GetOnSaleSkuList.
                string tag = @"<span class=""after-discount""><span class=""symbol"">&yen;</span><span ?class=""value"">(.{3,7})</span>";
                Regex cp = new Regex(tag, RegexOptions.IgnoreCase);
                MatchCollection matchs = cp.Matches(body);
                if (matchs.Count > 0)
                {
                    string p = matchs[0].Groups[1].ToString();
                    UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(TaobaoSetting.UNION_MALL_ID, item, p, "", DateTime.Now.ToString());
                }
            }



        }

        /// <summary>
        /// Pages through items with the given approve status via the sync web service, 100 per
        /// page. It returns the distinct outer ids of items whose embedded seller response parsed
        /// without error. Ids collected before a failure are still returned.
        /// </summary>
        public List<string> GetItemsNew(UnionMallSync.tmallsync.Approve_Status stat, ref string errmsg)
        {

            List<string> slist = new List<string>();

            // Page numbers here are zero-based, unlike the TOP paging in GetOnSaleSkuList.
            int page = 0;

            while (true)
            {
                try
                {

                    List<Item> items = new List<Item>();
                    // A new service client is created for every page.
                    var wsclient = new UnionMallSync.tmallsync.SyncServiceClient();
                    var itemresp = wsclient.GetItems(stat, page, 100, TaobaoSetting.UNION_MALL_NAME);

                    // An error response does not stop paging. errmsg is overwritten with the
                    // message, a mail goes out if SendEmailStat is Y, and the page check below
                    // still runs.
                    if (itemresp.IsError)
                    {
                        errmsg = itemresp.ErrMsg;

                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>淘宝 运行ItemsOnsaleGetResponse时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + itemresp.ErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("error code: " + itemresp.ErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人: " + System.Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号: " + System.Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            SystemFunction.SendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemsOnsaleGetResponse方法时出错", sb.ToString());
                        }
                    }
                    else
                    {
                        foreach (UnionMallSync.tmallsync.GetItemResponse gp in itemresp.Items)
                        {
                            // Each entry carries a raw TOP item response, which is parsed into
                            // ItemSellerGetResponse. Entries reporting an error or lacking an
                            // outer id are skipped, and Contains keeps the list free of
                            // duplicates.
                            var it = TopUtils.ParseResponse<ItemSellerGetResponse>(gp.ItemResponse);
                            if (!it.IsError)
                            {
                                if (it.Item.OuterId != null)
                                {
                                    if (!slist.Contains(it.Item.OuterId))
                                        slist.Add(it.Item.OuterId);
                                }

                            }
                        }
                    }


                    // Count is the total and the division is integer, so the last page index is
                    // Count / 100. For example, 250 items gives 2, so pages 0 to 2 are read; 200
                    // also gives 2, reading a third, empty page; 0 stops after page 0.
                    if (page >= itemresp.Count / 100) { break; }
                    else
                    {
                        page++;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends paging. Its message is added to errmsg only if not
                    // already there, then logged.
                    if (!errmsg.Contains(ex.Message))
                        errmsg = errmsg + ex.Message + " ";
                    Log(ex.Message, "F");
                    break;
                }
            }

            return slist;
        }

        #region 库存下载与淘宝计划防守
        /// <summary>
        /// 按站点下载线上库存量并做淘宝计划前防守
        /// </summary>
        /// <param name="siteID"></param>
        public void GetOnSaleInvyBySite(string siteID, bool check = true)
        {
            // An empty site id falls back to UNION_MALL_CHANNEL. Only 96, 97 and 98 pick a product
            // helper; any other id leaves the item list empty, so that site's stock is cleared and
            // nothing is refilled.
            string sid = string.Empty;
            if (string.IsNullOrEmpty(siteID))
            {
                sid = TaobaoSetting.UNION_MALL_CHANNEL;
            }
            else
            {
                sid = siteID;
            }

            // Stock for the site is cleared only after the item list is read without error.
            errmsg = string.Empty;
            List<Item> items = new List<Item>();
            if (sid == "96")
            {
                items = TbProduct.GetOnSaleItems(ref errmsg);
            }
            if (sid == "97")
            {
                items = teldatixProduct.GetOnSaleItems(ref errmsg);
            }
            if (sid == "98")
            {
                items = c2cProduct.GetOnSaleItems(ref errmsg);
            }
            if (!string.IsNullOrEmpty(errmsg))
            {
                return;
            }
            UMOnSaleBLL.Instance.ClearOnSaleInvy(sid);


            int onsalenum = 0;
            // Each on-sale item's outer id is treated as a style id and re-read through
            // GetOnSaleInvybyStyle, which saves the SKU stock for the resolved site.
            foreach (var item in items)
            {
                GetOnSaleInvybyStyle(item.OuterId, sid);
                onsalenum = onsalenum + 1;
            }

            // DownloadInventory passes false to skip CheckOnSaleInvy; GetOnSaleInvy passes true.
            if (check)
            {
                UMOnSaleBLL.Instance.CheckOnSaleInvy(sid);
            }
        }



        /// <summary>
        /// 按站点，按成品款式下载线上库存
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="siteID"></param>
        /// <param name="containInstock">是否要下载仓库中商品的sku</param>
        public void GetOnSaleInvybyStyle(string styleID, string siteID, bool containInstock = false)
        {
            // Looks the style up with the site's helper and saves each SKU's stock via
            // SaveOnSaleInvy2 under the item's outer id. errmsg is passed on without a reset, so
            // earlier text stays in it.
            if (string.IsNullOrEmpty(siteID))
            {
                siteID = TaobaoSetting.UNION_MALL_CHANNEL;
            }

            List<Item> items = new List<Item>();
            if (siteID == "96")
            {
                items = TbProduct.GetSearchItem(styleID, ref errmsg, false);
            }
            if (siteID == "97")
            {
                items = teldatixProduct.GetSearchItem(styleID, ref errmsg, false);
            }
            if (siteID == "98")
            {
                items = c2cProduct.GetSearchItem(styleID, ref errmsg, false);
            }


            // A null list from the helper is treated as no items, as is a site id other than 96,
            // 97 or 98.
            if (items != null)
            {
                foreach (Item item in items)
                {
                    string appstate = item.ApproveStatus;
                    // Items with approve status instock are skipped unless containInstock is true;
                    // GetOnSaleInvyBySite always uses the default of false.
                    if (appstate == "instock" && !containInstock)
                    {
                        continue;
                    }

                    if (item.Skus != null && item.Skus.Count > 0)
                    {
                        foreach (Sku sku in item.Skus)
                        {
                            string outerid = sku.OuterId;
                            int q = (int)sku.Quantity;
                            UMOnSaleBLL.Instance.SaveOnSaleInvy2(siteID, outerid, q, item.OuterId);
                        }
                    }
                    else
                    {
                        TaobaoProduct p = new TaobaoProduct();
                    }
                }
            }
        }


        /// <summary>
        /// Always queries through TbProduct and saves under UNION_MALL_CHANNEL, whatever the site.
        /// Each returned SKU is saved under the requested id rather than its own outer id.
        /// </summary>
        public void GetOnSaleInvybySku(string skunID)
        {
            List<Sku> skus = TbProduct.GetSku(skunID, ref errmsg);
            foreach (Sku sku in skus)
            {

                int q = (int)sku.Quantity;
                UMOnSaleBLL.Instance.SaveOnSaleInvy(TaobaoSetting.UNION_MALL_CHANNEL, skunID, q);
            }
        }

        /// <summary>
        /// Fetches a page through a new SimpleProxy with up to three tries, reading it as code page
        /// 936. If every try fails, the failure is logged and the text read so far is returned,
        /// which is empty when no response arrived.
        /// </summary>
        private string GetHtml(string url)
        {
            // Stays true until a read completes; it decides whether the failure is logged after
            // the loop.
            bool req = true;
            string msg = string.Empty;
            StringBuilder sb = new StringBuilder();

            _px = new SimpleProxy();

            for (int i = 0; i < 3; i++)
            {
                try
                {
                    HttpWebResponse w = _px.GetResource(url);

                    Stream s = w.GetResponseStream();
                    TextReader reader = new StreamReader(s, _enc);
                    string zeile;
                    do
                    {
                        zeile = reader.ReadLine();
                        if (zeile != null)
                        {
                            // Lines are trimmed and joined with no separator, so markup split
                            // across lines becomes one run that the price patterns can match.
                            sb.Append(zeile.Trim());
                        }
                    }
                    while (zeile != null);
                    s.Close();

                    req = false;
                    break;
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                }
            }

            if (req)
                Log(url + "网页获取出错" + msg, "F");
            // Tabs are also removed from inside lines, not just at their ends.
            return sb.ToString().Replace("\t", "");
        }
        #endregion


        //拉取交易单评价信息
        public void GetTradeRate()
        {

            // Reads ratings received in the buyer role, 100 per page. The window runs from
            // midnight two days ago to midnight today, because parsing the yyyy-MM-dd text drops
            // the time; a run at 15:00 gives 00:00 two days earlier to 00:00 that same day.
            Top.Api.Request.TraderatesGetRequest m_req = new Top.Api.Request.TraderatesGetRequest();
            m_req.Fields = "tid,oid,role,nick,result,created,rated_nick,item_title,item_price,content,reply,num_iid";
            m_req.RateType = "get";
            m_req.Role = "buyer";
            m_req.PageNo = 1;
            m_req.PageSize = 100;

            DateTime stime;
            DateTime etime;
            stime = DateTime.Parse(DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd"));
            m_req.StartDate = stime;
            etime = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            m_req.EndDate = etime;
            m_req.UseHasNext = true;

            // The first call's ratings are not saved; the loop always runs at least once and asks
            // for page 1 again.
            Top.Api.Response.TraderatesGetResponse m_rsp = TaobaoAPI.Instance.TopClient.Execute(m_req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));

            // page starts at 1 and rises after each pass; paging stops once a response has HasNext
            // false.
            int page = 1;
            do
            {
                Log("页数:" + page.ToString());
                // The request is rebuilt and the dates recomputed on every page, so a run that
                // crosses midnight shifts the window between pages.
                m_req = new Top.Api.Request.TraderatesGetRequest();
                m_req.Fields = "tid,oid,role,nick,result,created,rated_nick,item_title,item_price,content,reply,num_iid";
                m_req.RateType = "get";
                m_req.Role = "buyer";
                m_req.PageNo = page;
                m_req.PageSize = 100;
                stime = DateTime.Parse(DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd"));
                m_req.StartDate = stime;
                etime = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                m_req.EndDate = etime;
                m_req.UseHasNext = true;
                m_rsp = TaobaoAPI.Instance.TopClient.Execute(m_req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));

                // A parse or save failure for one rating is swallowed so the rest of the page
                // still saves. ValidScore is stored as Y or N, and Created and ItemPrice are
                // parsed from text.
                foreach (Top.Api.Domain.TradeRate tradeRate in m_rsp.TradeRates)
                {
                    try
                    {
                        UMOnSaleBLL.Instance.Save_TradeRate(TaobaoSetting.UNION_MALL_CHANNELID, tradeRate.NumIid.ToString(), tradeRate.ValidScore?"Y":"N", tradeRate.Tid.ToString(), tradeRate.Oid.ToString()
                            , tradeRate.Role, tradeRate.Nick, tradeRate.Result, DateTime.Parse(tradeRate.Created), tradeRate.RatedNick, tradeRate.ItemTitle
                            , decimal.Parse(tradeRate.ItemPrice), tradeRate.Content, tradeRate.Reply);
                    }
                    catch
                    {
                    }
                }

                page++;
            } while (m_rsp.HasNext);
        }

        public void SearchLogisticsTrace(string tid, string orderid="")
        {

            Top.Api.Request.LogisticsTraceSearchRequest m_req = new Top.Api.Request.LogisticsTraceSearchRequest();
            // tid must parse as a long. This happens before the try block, so a bad tid throws to
            // the caller.
            m_req.Tid = long.Parse(tid);
            m_req.SellerNick = TaobaoSetting.UNION_MALL_NAME;

            // Errors from the call or the saves inside this block are swallowed, so a failed order
            // does not stop the batch loop in the parameterless overload.
            try
            {
                Top.Api.Response.LogisticsTraceSearchResponse m_rsp = TaobaoAPI.Instance.TopClient.Execute<Top.Api.Response.LogisticsTraceSearchResponse>(m_req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                if (!m_rsp.IsError)
                {
                    string delivered = string.Empty;
                    // Every trace step is saved with its parsed time, but only the last step's
                    // description decides the delivered text.
                    for (int i = 0; i < m_rsp.TraceList.Count; i++)
                    {
                        UMOnSaleBLL.Instance.Save_LogisticesTraceList(TaobaoSetting.UNION_MALL_CHANNELID, orderid, tid, DateTime.Parse(m_rsp.TraceList[i].StatusTime), m_rsp.TraceList[i].StatusDesc);
                        if (i == m_rsp.TraceList.Count - 1)
                        {
                            // 签收 is tested first. 未妥投 is tested before 妥投 because it contains that
                            // text: a last step with 未妥投 leaves delivered empty, while 妥投 alone
                            // gives 对方已签收.
                            if (m_rsp.TraceList[i].StatusDesc.Contains("签收"))
                            {
                                delivered = "对方已签收";
                            }
                            else if (m_rsp.TraceList[i].StatusDesc.Contains("未妥投"))
                            {
                                delivered = string.Empty;
                            }
                            else if (m_rsp.TraceList[i].StatusDesc.Contains("妥投"))
                            {
                                delivered = "对方已签收";
                            }
                            else
                            {
                                delivered = string.Empty;
                            }
                        }
                    }
                    // The summary is saved even when the trace list is empty; delivered then stays
                    // empty.
                    UMOnSaleBLL.Instance.Save_LogisticsTrace(TaobaoSetting.UNION_MALL_CHANNELID, orderid, tid, m_rsp.OutSid, m_rsp.CompanyName, delivered);
                }
            }
            catch
            {

            }

        }

        public void SearchLogisticsTrace()
        {
            Log("SearchLogisticsTrace begin");
            // Fetches pending trace rows with status W. Each row's tid, orderid and hasnext are
            // cast to string, so they must hold strings.
            List<IDictionary> lst = UMOnSaleBLL.Instance.GetTraceProcess(TaobaoSetting.UNION_MALL_CHANNELID, "W");
            bool hasnext = false;
            foreach (IDictionary dic in lst)
            {
                SearchLogisticsTrace((string)dic["tid"], (string)dic["orderid"]);
                // Only the hasnext value of the last row in the batch decides whether another
                // batch is fetched; an empty batch leaves it false, which ends the run.
                hasnext = (string)dic["hasnext"] == "N" ? false : true;
            }
            // Repeats the fetch-and-process pass of the first batch, checking hasnext again after
            // each batch.
            while (hasnext)
            {
                hasnext = false;
                lst = UMOnSaleBLL.Instance.GetTraceProcess(TaobaoSetting.UNION_MALL_CHANNELID, "W");
                foreach (IDictionary dic in lst)
                {
                    SearchLogisticsTrace((string)dic["tid"], (string)dic["orderid"]);
                    hasnext = (string)dic["hasnext"] == "N" ? false : true;
                }
            }
            Log("SearchLogisticsTrace end");
        }

        public void DownloadInventory(string keywords)
        {
            // keywords is split on |. brand is set only when there is exactly one part; with
            // several parts it stays empty.
            string[] keyslist = keywords.Split('|');
            string keystr = string.Empty;
            string brand = string.Empty;

            if (keyslist.Length == 1)
            {
                brand = keyslist[0];
            }

            // Single quotes in brand are doubled, and that site's uninvy rows are deleted before
            // the reload.
            keystr = string.Format("delete uninvy where unsite='{0}'", brand.Replace("'", "''"));
            DBClient.NonQuery(keystr, Tools.tiger13eshopconn);
            // The whole keywords string, not brand, is the site id, and false skips
            // CheckOnSaleInvy. Example: 96 deletes uninvy rows for 96, reloads site 96, then sends
            // the inventory mail for 96.
            GetOnSaleInvyBySite(keywords, false);
            Tools.Instance.SendMail_CheckInventory(brand, "");
        }
        public void GetOnSaleInvy(string styleID)
        {

            // Dispatches by form: empty or ALL reloads the default site with checking, 11
            // characters is a style id, and 15 is a SKU id. Any other length does nothing.
            if (string.IsNullOrEmpty(styleID) || styleID == "ALL")
            {
                styleID = "";
                GetOnSaleInvyBySite("", true);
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

        #region ISyncOnSale 成员


        public void GetRate()
        {

        }

        #endregion

        #region ISyncOnSale 成员


        public void GetRate(string orderid)
        {
            // Only empty or ALL pulls trade rates; a specific order id does nothing.
            if (string.IsNullOrEmpty(orderid) || orderid == "ALL")
            {
                GetTradeRate();
            }
        }

        #endregion

        #region ISyncOnSale 成员


        public void GetLogisticsTrace()
        {
            // Same as calling GetLogisticsTrace with ALL: runs the batch trace over pending rows.
            SearchLogisticsTrace();
        }

        #endregion

        #region ISyncOnSale 成员


        public void GetLogisticsTrace(string orderid)
        {
            // Empty or ALL runs the batch trace; any other value is used as the tid, with an empty
            // order id.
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
    }
}
