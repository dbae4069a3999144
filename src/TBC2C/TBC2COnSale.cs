/*
 * Rebuilds the stored on-sale inventory for the mall channel from the items listed online. The
 * full refresh first fetches every on-sale item. If that fetch reports no error, it clears the
 * channel's stored rows, then saves one row per SKU of each item's style, then runs the channel
 * check. A single style can also be refreshed without the clear and check steps. The upload,
 * rating, logistics and download members throw NotImplementedException.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

using Top.Api.Domain;
using UnionMallBll;

namespace UnionMallSync.TBC2C
{
    public class TBC2COnSale : Handler, ISyncOnSale
    {
        /// <summary>
        /// Error text filled by the TBC2CProduct calls through ref. It is shared across the
        /// methods, so each full refresh resets it first.
        /// </summary>
        private string errmsg = string.Empty;

        private TBC2CProduct TbProduct = new TBC2CProduct();

        public void DownLoad()
        {
            throw new System.NotImplementedException();
        }

        public void Upload()
        {
            throw new System.NotImplementedException();
        }

        public void GetRate()
        {
            throw new System.NotImplementedException();
        }

        public void GetRate(string orderid)
        {
            throw new System.NotImplementedException();
        }

        public void GetLogisticsTrace()
        {
            throw new System.NotImplementedException();
        }

        public void GetLogisticsTrace(string orderid)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Empty or "ALL" runs the full refresh. An 11-character value refreshes only that style,
        /// with the default site. Any other length does nothing. For example, "ALL" calls
        /// GetOnSaleInvy().
        /// </summary>
        public void GetOnSaleInvy(string styleID)
        {
            if (string.IsNullOrEmpty(styleID) || styleID == "ALL")
            {
                styleID = ""; //ALL都传空值
                GetOnSaleInvy();
            }
            else if (styleID.Length == 11)
            {
                GetOnSaleInvybyStyle(styleID, "");
            }
        }

        /// <summary>
        /// Works like GetOnSaleInvy, but each saved row goes under the given siteID; an empty
        /// siteID falls back to the channel.
        /// </summary>
        public void GetOnSaleInvyBysite(string siteID)
        {
            errmsg = string.Empty;
            List<Item> items = TbProduct.GetOnSaleItems(ref errmsg);
            // Returning before ClearOnSaleInvy keeps the previously stored inventory when the item
            // listing fails.
            if (!string.IsNullOrEmpty(errmsg))
            {
                return;
            }

            // Clear, save for every style, then check: this order makes the check see only rows
            // written in this pass.
            UMOnSaleBLL.Instance.ClearOnSaleInvy(TBC2CSetting.UNION_MALL_CHANNEL);
            foreach (Item item in items)
            {
                GetOnSaleInvybyStyle(item.OuterId, siteID);
            }

            UMOnSaleBLL.Instance.CheckOnSaleInvy(TBC2CSetting.UNION_MALL_CHANNEL);
        }

        public void GetOnSaleInvy()
        {
            errmsg = string.Empty;
            List<Item> items = TbProduct.GetOnSaleItems(ref errmsg);
            if (!string.IsNullOrEmpty(errmsg))
            {
                return;
            }

            UMOnSaleBLL.Instance.ClearOnSaleInvy(TBC2CSetting.UNION_MALL_CHANNEL);
            foreach (Item item in items)
            {
                GetOnSaleInvybyStyle(item.OuterId, "");
            }

            UMOnSaleBLL.Instance.CheckOnSaleInvy(TBC2CSetting.UNION_MALL_CHANNEL);
        }

        /// <summary>
        /// Saves one row per SKU for every item that GetSearchItem finds for the style. Items with
        /// a null or empty SKU list save nothing.
        /// </summary>
        public void GetOnSaleInvybyStyle(string styleID, string siteID)
        {
            if (string.IsNullOrEmpty(siteID))
            {
                siteID = TBC2CSetting.UNION_MALL_CHANNEL;
            }

            // Whatever GetSearchItem writes into errmsg is not checked here; the loop runs over
            // whatever list is returned.
            List<Item> items = TbProduct.GetSearchItem(styleID, ref errmsg, true);
            foreach (Item item in items)
            {
                //对应款号下面对应多个SKU,多个SKU有部分在架购，全部均在售。
                if (item.Skus != null)
                {
                    if (item.Skus.Count > 0)
                    {
                        foreach (Sku sku in item.Skus)
                        {
                            string skuCode = sku.OuterId;
                            // Casts the SKU quantity to int before saving.
                            int qty = (int)sku.Quantity;

                            // Each row is keyed by site and SKU code and also stores the parent
                            // item's OuterId as the style.
                            UMOnSaleBLL.Instance.SaveOnSaleInvy(siteID, skuCode, qty, item.OuterId);
                        }
                    }
                    else
                    {
                        //没有ＳＫＵ
                    }

                }
                else
                {
                    //没有ＳＫＵ
                }
            }
        }

        public void DownloadInventory(string keywords)
        {
            throw new System.NotImplementedException();
        }
    }
}
