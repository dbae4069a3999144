/*
 * Refreshes the stored on-sale stock for the YouGou channel from the remote inventory query.
 * GetOnSaleInvy starts DownloadOnsaleInvy only for an empty style ID or "ALL". The download clears
 * the channel's saved stock, asks once for the total count, then pages through the listed items.
 * It saves each item's quantity under a rewritten style ID and finally calls CheckOnSaleInvy.
 */
using System.Collections.Generic;
using UnionMallBll;
using UnionMallEntity;
using Tiger.Common;
using Newtonsoft.Json.Linq;

namespace UnionMallSync.YouGou
{
    public class YouGouOnSale : Handler, ISyncOnSale
    {
        /// <summary>
        /// Any other style ID does nothing here.
        /// </summary>
        public void GetOnSaleInvy(string styleID)
        {
            //获取库存
            if (string.IsNullOrEmpty(styleID) || styleID == "ALL")
                DownloadOnsaleInvy();
        }

        /// <summary>
        /// 获取销售库存数据
        /// </summary>
        public void DownloadOnsaleInvy()
        {
            // The clear happens before any request. If the first query fails, nothing is saved,
            // yet CheckOnSaleInvy still runs.
            UMOnSaleBLL.Instance.ClearOnSaleInvy(YouGouSetting.UNION_MALL_ChannelID.ToString());

            List<FormField> data1 = new List<FormField>();

            int page_index = 1;
            int page_size = 50;
            data1.Add(new FormField("page_index", page_index.ToString()));
            data1.Add(new FormField("page_size", page_size.ToString()));
            data1.Add(new FormField("commodity_status", "2"));

            // This first call is used only to read total_count. Page 1 is requested again inside
            // the loop.
            var result = YouGouAPI.Instance.Upload(data1, "yougou.inventory.query");
            if (!result.IsError)
            {
                JObject o = JObject.Parse(result.ReturnStr);

                int total = int.Parse(Tools.Instance.Analysis(o["total_count"].ToString()));
                // Integer division gives the page count as total / page_size + 1. 120 items give 2
                // + 1 = 3 pages, and exactly 100 items also give 3, the last of which may hold no
                // items for the inner loop.
                for (int i = 1; i <= total / page_size + 1; i++)
                {

                    // Upload appended its common fields to this list, so the list is cleared
                    // before each page's fields are added again.
                    data1.Clear();
                    data1.Add(new FormField("page_index", i.ToString()));
                    data1.Add(new FormField("page_size", page_size.ToString()));
                    data1.Add(new FormField("commodity_status", "2"));//1 待审核 2 已上架 3 已锁定 4 已下架 5 全部

                    // A failed page is logged and skipped.
                    result = YouGouAPI.Instance.Upload(data1, "yougou.inventory.query");
                    if (result.IsError)
                    {
                        Log("下载库存出错：第" + i + "页 " + result.ReturnStr, "F");
                        continue;
                    }

                    o = JObject.Parse(result.ReturnStr);
                    JArray jar = (JArray)o["items"];

                    for (int k = 0; k < jar.Count; k++)
                    {
                        var styleID = Tools.Instance.Analysis(jar[k]["third_party_code"].ToString());
                        // The stored style ID joins SystemFunction.Left(code, 8), the literal
                        // "001" and SystemFunction.Right(code, 4).
                        styleID = SystemFunction.Left(styleID, 8) + "001" + SystemFunction.Right(styleID, 4);
                        var qty = int.Parse(Tools.Instance.Analysis(jar[k]["total_stock_quantity"].ToString()));
                        UMOnSaleBLL.Instance.SaveOnSaleInvy(YouGouSetting.UNION_MALL_ChannelID.ToString(), styleID, qty, "");
                    }
                }
            }

            UMOnSaleBLL.Instance.CheckOnSaleInvy(YouGouSetting.UNION_MALL_ChannelID.ToString());
        }

    }
}
