/*
 * Rebuilds the on-sale stock list for the Union Mall channel from items listed on Taobao. Each
 * full refresh reads the on-sale items through the TBC2CLAZADAProduct field. It then clears the
 * channel's stored stock, saves one row per SKU of every item, and finally checks the list. The
 * errmsg field is shared across these calls and filled by reference from the product reads. Only
 * the on-sale inventory methods have bodies; the other interface members throw
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Web;
using System.Web.Security;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Drawing.Imaging;
using System.Resources;
using UnionMallBll;
using UnionMallEntity;
using Top.Api.Util;
using UnionMallSync.TBC2CLAZADA;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Domain;

namespace UnionMallSync.TBC2CLAZADA
{
    public class TBC2CLAZADAOnSale : Handler, ISyncOnSale
    {
        /// <summary>
        /// Written by reference inside TbProduct calls. GetOnSaleInvy and GetOnSaleInvyBysite reset
        /// it before reading.
        /// </summary>
        string errmsg = string.Empty;

        public void DownLoad()
        {
            throw new NotImplementedException();
        }

        public void Upload()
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

        public void GetOnSaleInvy(string styleID)
        {
            // Routes on styleID. Null, empty or "ALL" runs the full channel refresh. An
            // 11-character value, for example "ABC12345678", reads that one style into the default
            // channel. Any other length does nothing.
            if (string.IsNullOrEmpty(styleID) || styleID == "ALL")
            {
                styleID = "";
                this.GetOnSaleInvy();
            }
            else if (styleID.Length == 11)
            {
                this.GetOnSaleInvybyStyle(styleID, "");
            }
        }

        /// <summary>
        /// Reads the items on sale first; only when that read reports no error is the channel's
        /// stock list cleared, refilled item by item, then checked.
        /// </summary>
        public void GetOnSaleInvyBysite(string siteID)
        {
            //获取商品库存。Start
            errmsg = string.Empty;
            List<Item> ItemAllList = TbProduct.GetOnSaleItems(ref errmsg);
            // Returning here leaves the existing stock rows untouched, so a failed read never
            // clears the channel.
            if (!string.IsNullOrEmpty(errmsg))
            {
                return;
            }
            UMOnSaleBLL.Instance.ClearOnSaleInvy(TBC2CLAZADASetting.UNION_MALL_CHANNEL);
            foreach (Top.Api.Domain.Item Item in ItemAllList)
            {
                // Each item is looked up again by its OuterId (its style code) so that its SKUs
                // are fetched and saved to the given site.
                GetOnSaleInvybyStyle(Item.OuterId, siteID);
            }
            UMOnSaleBLL.Instance.CheckOnSaleInvy(TBC2CLAZADASetting.UNION_MALL_CHANNEL);
        }

        public void GetOnSaleInvy()
        {

            //获取商品库存。Start
            errmsg = string.Empty;
            List<Item> ItemAllList = TbProduct.GetOnSaleItems(ref errmsg);
            if (!string.IsNullOrEmpty(errmsg))
            {
                return;
            }
            // Clearing must come before the per-style saves so that SKUs no longer on sale do not
            // remain. Checking runs only after every item has been saved.
            UMOnSaleBLL.Instance.ClearOnSaleInvy(TBC2CLAZADASetting.UNION_MALL_CHANNEL);
            foreach (Top.Api.Domain.Item Item in ItemAllList)
            {
                GetOnSaleInvybyStyle(Item.OuterId, "");
            }
            UMOnSaleBLL.Instance.CheckOnSaleInvy(TBC2CLAZADASetting.UNION_MALL_CHANNEL);
        }
        /// <summary>
        /// Field initializers run before the constructor, so this instance exists before any method
        /// can use it.
        /// </summary>
        TBC2CLAZADAProduct TbProduct = new TBC2CLAZADAProduct();
        public void GetOnSaleInvybyStyle(string styleID, string siteID)
        {
            // An empty siteID falls back to the channel code, which is the same key that Clear and
            // Check use in the full refresh.
            if (String.IsNullOrEmpty(siteID))
            {
                siteID = TBC2CLAZADASetting.UNION_MALL_CHANNEL;
            }
            //获取商品库存。Start
            List<Item> ItemAllList = TbProduct.GetSearchItem(styleID, ref errmsg);
            foreach (Top.Api.Domain.Item Item in ItemAllList)
            {
                // Items without SKUs, whether the list is null or empty, save nothing.
                if (Item.Skus != null)
                {
                    if (Item.Skus.Count > 0)
                    {
                        foreach (Top.Api.Domain.Sku Sku in Item.Skus)
                        {
                            string ApiSKU = Sku.OuterId;
                            // The SKU's quantity is converted to int before it is saved, and the
                            // parent item's OuterId is stored alongside it.
                            int ApiQty = (int)Sku.Quantity;
                            UMOnSaleBLL.Instance.SaveOnSaleInvy(siteID, ApiSKU, ApiQty, Item.OuterId);
                        }
                    }
                }
            }
        }

        public void DownloadInventory(string keywords)
        {
            throw new NotImplementedException();
        }
    }
}
