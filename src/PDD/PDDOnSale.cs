/*
 * Pulls the goods currently on sale from the mall API and stores price and stock for each of their
 * SKUs. Every non-error response from ItemsSearchOnsale is walked for goods_id values. Each id is
 * looked up again with ItemSearch, and every sku_list entry is saved through
 * UMOnSaleBLL.SaveOnSalePropertyByPDD together with that goods id. Goods whose detail reply lacks
 * goods_info_get_response are skipped.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Tiger.Common;
using UnionMallBll;

namespace UnionMallSync.PDD
{
    public class PDDOnSale : Handler,ISyncOnSale
    {
        public void DownLoad()
        {
            List<Response> Resp = new List<Response>();
            Resp = PDDAPI.Instance.ItemsSearchOnsale();
            foreach (Response res in Resp)
            {
                if (res.IsError)
                    continue;
                JObject htJson_item_detail = (JObject)JObject.Parse(res.JsonResponse)["goods_list_get_response"];
                JArray arrkey = (JArray)htJson_item_detail["goods_list"];

                for (int j = 0; j < arrkey.Count; j++)
                {
                    // The goods id, stored here as skun, drives the detail lookup and is also
                    // saved unchanged with every SKU row below.
                    string skun = Tools.Instance.Analysis(arrkey[j]["goods_id"].ToString());
                    Response Item_Resp = PDDAPI.Instance.ItemSearch(skun);
                    JObject Item_htJson_item_detail = (JObject)JObject.Parse(Item_Resp.JsonResponse)["goods_info_get_response"];
                    if (Item_htJson_item_detail == null)
                        continue;
                    JArray Itemarrkey = (JArray)Item_htJson_item_detail["goods_info"]["sku_list"];

                    for (int i = 0; i < Itemarrkey.Count; i++)
                    {
                        // decimal.Parse and int.Parse throw on a missing or non-numeric value.
                        // Nothing in this method catches that, so one bad SKU ends the whole
                        // download.
                        decimal group_price = decimal.Parse(Tools.Instance.Analysis(Itemarrkey[i]["group_price"].ToString()));
                        decimal Unitprice = decimal.Parse(Tools.Instance.Analysis(Itemarrkey[i]["single_price"].ToString())) ;
                        string GoodsNo = Tools.Instance.Analysis(Itemarrkey[i]["outer_id"].ToString());
                        string skuid = Tools.Instance.Analysis(Itemarrkey[i]["sku_id"].ToString());
                        int StockAmount = int.Parse(Tools.Instance.Analysis(Itemarrkey[i]["sku_quantity"].ToString()));
                        // StyleID is the leftmost 11 characters of outer_id, taken through
                        // SystemFunction.Left.
                        string StyleID = SystemFunction.Left(GoodsNo, 11);
                        UMOnSaleBLL.Instance.SaveOnSalePropertyByPDD(StyleID, GoodsNo, skun, skuid, Unitprice, group_price, StockAmount);
                    }

                }
            }
        }
    }
}
