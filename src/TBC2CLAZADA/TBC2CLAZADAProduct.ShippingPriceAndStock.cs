/*
 * Synchronizes a style's Taobao listings with local data: images, who pays freight, price checks,
 * SKU stock quantities and full item edits. Most entry points take a style ID and find its online
 * items with GetSearchItem, or work on the on-sale and inventory lists. They then act on each item
 * through shared helpers: SkuFreeShip for freight, SkusUpdate for batched stock, ItemUpdate for
 * full edits, and the listing and delisting calls. Most errors are appended to the caller's ref
 * errmsg, logged with flag "F", and mailed as an HTML summary when the SendEmailStat app setting
 * is "Y". The bulk freight and on-sale stock methods wrap each item in its own try, so one failing
 * item does not stop the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using UnionMallBll;
using UnionMallEntity;

namespace UnionMallSync.TBC2CLAZADA
{
    public partial class TBC2CLAZADAProduct : Handler, ISyncProduct
    {
        #region 商品更新

        /// <summary>
        /// 图片更新
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="sort"></param>
        public void ItemImageUpdate(string styleID, int sort, ref string errmsg)
        {

            List<Top.Api.Domain.Item> taobaoItems = GetSearchItem(styleID, ref errmsg);
            // A null result or an empty styleID falls to the outer else and an empty list to the
            // inner else; both write the same "not listed" log line.
            if (!string.IsNullOrEmpty(styleID) && taobaoItems != null)
            {
                if (taobaoItems.Count > 0)
                {
                    foreach (Top.Api.Domain.Item items in taobaoItems)
                    {
                        long taoBaoItemId = 0;
                        string taobaoColor = string.Empty;
                        string rlstyle = string.Empty;
                        string oldstyle = string.Empty;
                        string fakestyle = string.Empty;
                        string styleOrFakeStyel = string.Empty;
                        // The split-style lookup depends only on styleID, so every item gets the
                        // same data. A non-null result supplies the source style, fake style and
                        // default color from the dictionary.
                        IDictionary WrapStyle = UMProductBLL.Instance.GetSplitStyleProperty(TBC2CLAZADASetting.UNION_MALL_ID, styleID);
                        if (WrapStyle != null)
                        {
                            rlstyle = styleID;
                            oldstyle = (string)WrapStyle["sourcestyle"];
                            fakestyle = ((string)WrapStyle["fakestyle"]).Trim();
                            taobaoColor = (string)WrapStyle["defaultcolor"];
                        }
                        else
                        {
                            // For a style that is not split, the style itself is the source style,
                            // with no fake style or preset color.
                            oldstyle = styleID;
                        }
                        // The upload name prefers the fake style when one is set; e.g. fakestyle
                        // "" with oldstyle "AB123" gives "AB123".
                        styleOrFakeStyel = (string.IsNullOrEmpty(fakestyle)) ? oldstyle : fakestyle;
                        taoBaoItemId = items.NumIid;
                        // Colors are tried in order: the split-style default color, then the
                        // style's "UpdateImage" setting, then the style's default color. Each step
                        // runs only while the value is still empty.
                        if (string.IsNullOrEmpty(taobaoColor))
                            taobaoColor = UMProductBLL.Instance.GetStyleSetting(TBC2CLAZADASetting.UNION_MALL_ID, styleID, "UpdateImage");
                        if (string.IsNullOrEmpty(taobaoColor))
                            taobaoColor = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                        List<Top.Api.Domain.ItemImg> imgs = items.ItemImgs;
                        //删除图片
                        if (sort == 0)  //除主图外，其他图片全部重新上传一次
                        {
                            //得到图片数组
                            for (int i = 0; i < imgs.Count; i++)
                            {
                                // With sort 0, every image except position 0 (the main image) is
                                // deleted. Only images with a positive Id are sent to
                                // ItemImageDel.
                                if (i != 0)
                                {
                                    if (imgs[i].Id > 0)
                                        ItemImageDel(taoBaoItemId, imgs[i].Id, ref errmsg);
                                }
                            }
                        }
                        else  //除主图外，只删除其中当前更新的那一张图片
                        {
                            //得到图片数组
                            if (imgs.Count >= 6)
                            {
                                // For a single-slot update, one image is removed only when six or
                                // more exist, and it is the last image in the list. errmsg is then
                                // cleared, which also drops anything earlier calls had appended.
                                ItemImageDel(taoBaoItemId, imgs[imgs.Count - 1].Id, ref errmsg);
                                errmsg = "";
                            }
                        }
                        //上传图片
                        int index = 1;
                        if (sort == 0)
                        {
                            for (int i = 1; i <= 10; i++)
                            {
                                // A style or fake style shorter than 11 characters is used whole.
                                // Upload slots 1 to 10 are tried, and index
                                // counts successful uploads starting from 1.
                                string url = this.ItemImangeUpload(taoBaoItemId, styleOrFakeStyel.Length > 11 ? styleOrFakeStyel.Substring(0, 11) : styleOrFakeStyel, taobaoColor, i, ref errmsg, (WrapStyle == null ? false : true), index);
                                // A non-empty URL counts as a successful upload.
                                if (!string.IsNullOrEmpty(url))
                                {
                                    index++;
                                }
                                // index starts at 1, so six successful uploads bring it to 7 and
                                // end the loop. E.g. if slots 1, 2, 4, 5, 6 and 8 succeed, slots 9
                                // and 10 are never tried; with fewer than six successes all ten
                                // slots are tried.
                                if (index == 7)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // A single-image update uploads only slot sort, passes sort as the
                            // position as well, and does not check the returned URL.
                            index = sort;
                            // The boolean argument tells the upload whether the style is a split
                            // style.
                            string url = this.ItemImangeUpload(taoBaoItemId, styleOrFakeStyel.Length > 11 ? styleOrFakeStyel.Substring(0, 11) : styleOrFakeStyel, taobaoColor, sort, ref errmsg, (WrapStyle == null ? false : true), index);
                        }
                    }
                }
                else
                {
                    this.Log(styleID + "在" + TBC2CLAZADASetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                this.Log(styleID + "在" + TBC2CLAZADASetting.UNION_MALL_NAME + "没有上款", "F");
            }
        }

        #region 运费
        /// <summary>
        /// 修改所有款式包邮
        /// </summary>
        public string UpdateOnSaleFreeShipping(ref string errmsg)
        {
            string result = string.Empty;
            try
            {
                // If this returns null, reading Count throws and the outer catch returns the
                // exception message instead.
                List<Top.Api.Domain.Item> instockItems = this.GetOnSaleItems(ref errmsg);
                if (instockItems.Count > 0)
                {
                    foreach (Top.Api.Domain.Item vi in instockItems)
                    {
                        try
                        {
                            // "seller" makes SkuFreeShip skip PostageId, so the 0 here is never
                            // sent; the empty title leaves the listing title unchanged.
                            this.SkuFreeShip(vi.NumIid, "seller", 0, vi.OuterId, string.Empty, ref errmsg);
                        }
                        catch (Exception einstock)
                        {
                            // A failing item is logged with its outer ID and the loop moves on to
                            // the next item.
                            Log(vi.OuterId + einstock.Message, "F");
                        }
                    }
                }
                // The success text is returned even when some items failed; those failures show
                // only in the log and errmsg.
                result = result = "全场免运费更新成功";
            }
            catch (Exception e)
            {
                result = e.Message;
            }
            return result;
        }

        /// <summary>
        /// 修改SKU的包邮
        /// </summary>
        /// <param name="IID"></param>
        /// <param name="freight_payer">卖家商为seller</param>
        /// <returns></returns>
        public string SkuFreeShip(long IID, string freight_payer, long postage_id, string OutID, string Title, ref string errmsg)
        {
            string result = string.Empty;

            // The request object only gathers values for ItemUpdateExecute2. Fields never set
            // here, such as Price or Props, reach the call as "" or 0.
            Top.Api.Request.ItemUpdateRequest item = new Top.Api.Request.ItemUpdateRequest();
            item.NumIid = IID;
            item.FreightPayer = freight_payer;

            if (Title != string.Empty)
                item.Title = Title;
            // A postage template is sent only when the buyer pays; for "seller" PostageId stays
            // unset and 0 is passed.
            if (freight_payer != "seller")
            {
                item.PostageId = postage_id;
            }
            try
            {
                // The freight payer maps case-insensitively: "buyer" or "BUYER" gives BUYER and
                // any other value gives SELLER. Approve status ALL and stuff status NEW are fixed
                // for this call.
                Top.Api.Response.ItemUpdateResponse result1 = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(
                    item.NumIid.Value,
                    item.Title == null ? "" : item.Title,
                    item.Price == null ? "" : item.Price,
                    item.SkuQuantities == null ? "" : item.SkuQuantities,
                    item.SkuPrices == null ? "" : item.SkuPrices,
                    item.SkuProperties == null ? "" : item.SkuProperties,
                    item.SkuOuterIds == null ? "" : item.SkuOuterIds,
                    item.Props == null ? "" : item.Props,
                    item.InputStr == null ? "" : item.InputStr,
                    item.InputPids == null ? "" : item.InputPids,
                    item.PropertyAlias == null ? "" : item.PropertyAlias,
                    item.ChangeProp == null ? "" : item.ChangeProp,
                    item.Desc == null ? "" : item.Desc,
                    item.HasDiscount.HasValue ? item.HasDiscount.Value.ToString() : "",
                    item.IsOffline == null ? "" : item.IsOffline,
                    item.FreightPayer.ToUpper() == "BUYER" ? tmallsync.Freight_Payer.BUYER : tmallsync.Freight_Payer.SELLER,
                    tmallsync.Approve_Status.ALL,
                    item.PostageId.HasValue ? item.PostageId.Value : 0L,
                    item.SellPoint == null ? "" : item.SellPoint,
                    item.DescModules == null ? "" : item.DescModules,
                    item.Barcode == null ? "" : item.Barcode,
                    item.SkuBarcode == null ? "" : item.SkuBarcode,
                    item.SubStock.HasValue ? item.SubStock.Value : 0L,
                    item.HasWarranty.HasValue ? item.HasWarranty.Value.ToString() : "",
                    item.HasInvoice.HasValue ? item.HasInvoice.Value.ToString() : "",
                    item.ValidThru.HasValue ? item.ValidThru.Value : 0L,
                    item.SellerCids == null ? "" : item.SellerCids,
                    tmallsync.Stuff_Status.NEW,
                    item.LocationState == null ? "" : item.LocationState,
                    item.LocationCity == null ? "" : item.LocationCity,
                    TBC2CLAZADASetting.UNION_MALL_NAME
                );
                // An error response is logged and reported but leaves result unchanged. The method
                // therefore returns an empty string both on success and on an API error; only an
                // exception produces non-empty text.
                if (result1.IsError)
                {
                    Log("Taobao SkuFreeShip error msg:" + result1.ErrMsg + "; error code: " + result1.ErrCode, "F");
                    // The sub-error is appended only if errmsg does not already contain it, so a
                    // bulk run over many items keeps one copy of a repeated message.
                    if (result1.SubErrMsg != null && !errmsg.Contains(result1.SubErrMsg)) errmsg = errmsg + result1.SubErrMsg + " ";
                    //添加错误邮件信息
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        System.Text.StringBuilder detail = new System.Text.StringBuilder();
                        detail.AppendLine("<span>TBC2C 运行SkuFreeShip方法时出错:");
                        detail.AppendLine("</br>");
                        detail.AppendLine("出错信息:" + result1.SubErrMsg);
                        detail.AppendLine("</br>");
                        detail.AppendLine("详细参数: ");
                        detail.AppendLine("</br>");
                        detail.AppendLine("商品SKU= " + item.OuterId);
                        detail.AppendLine("</br>");
                        detail.AppendLine("商品Iid= " + item.NumIid);
                        detail.AppendLine("</br>");
                        detail.AppendLine("邮费支付方: " + item.FreightPayer);
                        detail.AppendLine("</br>");
                        detail.AppendLine("操作人:" + Environment.UserName);
                        detail.AppendLine("</br>");
                        detail.AppendLine("操作机号:" + Environment.MachineName);
                        detail.AppendLine("</br>");
                        detail.AppendLine("</span>");
                        // Recipients come from three email role lists, looked up with codes "F",
                        // "T" and "C" for this mall ID.
                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行SkuFreeShip方法时出错", detail.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                // An exception from the call is added to errmsg with the same duplicate check,
                // returned as the result, and logged with the item's outer ID.
                if (!errmsg.Contains(e.Message)) errmsg = errmsg + e.Message + " ";
                result = e.Message.ToString();
                this.Log("运费修改失败" + OutID + e.Message, "F");
            }
            return result;
        }

        /// <summary>
        /// 修改运输方式
        /// </summary>
        /// <param name="freeShipping"></param>
        public void UpdateShipping(string styleID, bool freeShipping, ref string errmsg)
        {
            List<Top.Api.Domain.Item> taobaoItems = GetSearchItem(styleID, ref errmsg);
            //标记商品上款在淘宝上存在
            if (!string.IsNullOrEmpty(styleID) && taobaoItems != null)
            {
                if (taobaoItems.Count > 0)
                {
                    // freeShipping true makes the seller pay. False makes the buyer pay under the
                    // configured postage template, which SkuFreeShip sends only in the buyer case.
                    string freight_payer = freeShipping ? "seller" : "buyer";
                    long postage_id = TBC2CLAZADASetting.PostageID;
                    foreach (Top.Api.Domain.Item item in taobaoItems)
                    {
                        // Exceptions from the API call are caught inside SkuFreeShip, so each
                        // found item is attempted even without a try here.
                        SkuFreeShip(item.NumIid, freight_payer, postage_id, item.OuterId, string.Empty, ref errmsg);
                    }
                }
                else
                {
                    this.Log(styleID + "在" + TBC2CLAZADASetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                this.Log(styleID + "在" + TBC2CLAZADASetting.UNION_MALL_NAME + "没有上款", "F");
            }
        }

        /// <summary>
        /// 修改所有款式邮费
        /// </summary>
        public string UpdateOnSaleShipping(ref string errmsg)
        {
            string result = string.Empty;
            try
            {
                List<Top.Api.Domain.Item> instockItems = this.GetOnSaleItems(ref errmsg);
                if (instockItems.Count > 0)
                {
                    foreach (Top.Api.Domain.Item vi in instockItems)
                    {
                        try
                        {
                            // Every on-sale item is switched to buyer-paid freight with the
                            // configured postage template.
                            this.SkuFreeShip(vi.NumIid, "buyer", TBC2CLAZADASetting.PostageID, vi.OuterId, string.Empty, ref errmsg);
                        }
                        catch (Exception einstock)
                        {
                            Log(vi.OuterId + einstock.Message, "F");
                        }
                    }
                }
                result = result = "全场收取运费更新成功";
            }
            catch (Exception e)
            {
                result = e.Message;
                // An outer failure is logged here as well as returned.
                this.Log("全场收取运费" + result, "F");
            }
            return result;
        }
        #endregion

        #region 价格

        /// <summary>
        /// 更新单个款在taobao的价格
        /// </summary>
        public void ItemUpdatePrice(string styleID, ref string errmsg)
        {
            string orgsty = string.Empty;
            string rlstyle = string.Empty;
            string fakestyle = string.Empty;
            string styleOrFakeStyel = string.Empty;
            decimal tbcprice = 0;
            // For a split style the dictionary supplies source style, fake style and default
            // price; otherwise the style is its own source.
            IDictionary wrapStyle = UMProductBLL.Instance.GetSplitStyleProperty(TBC2CLAZADASetting.UNION_MALL_ID, styleID);
            if (wrapStyle != null)
            {
                orgsty = styleID;
                rlstyle = (string)wrapStyle["sourcestyle"];
                fakestyle = ((string)wrapStyle["fakestyle"]).Trim();
                tbcprice = (decimal)wrapStyle["defaultprice"];
            }
            else
            {
                rlstyle = styleID;
            }
            styleOrFakeStyel = (string.IsNullOrEmpty(fakestyle)) ? rlstyle : fakestyle;
            // A true upload state for "updateprice" blocks price changes for this style. Here and
            // on the later paths errmsg is replaced, not appended.
            if (UMProductBLL.Instance.GetUploadStat(TBC2CLAZADASetting.UNION_MALL_ID, "updateprice", styleID))
            {
                errmsg = styleID + "已设置不能更新价格";
                return;
            }
            //检查款式再淘宝上的吊牌价格是否符合EO价格
            bool IsTrueEOPrice = false;
            // The tag price online must match the EO price before the method goes further.
            IsTrueEOPrice = UMProductBLL.Instance.CheckTaobaoPriceOnlineandEO(styleID);
            if (!IsTrueEOPrice)
            {
                errmsg = styleID + "吊牌价有误,不能更新价格";
                Log("吊牌价有误,不能更新价格");
                return;
            }
            errmsg = styleID + "不能更新价格";
            Log("不能更新价格");
        }

        /// <summary>
        /// 重新设置款式价格
        /// </summary>
        /// <param name="errmsg"></param>
        private void ItemUpdatePriceAll(ref string errmsg)
        {
            // Runs ItemUpdatePrice for each on-sale item and then for each inventory item, using
            // the item's outer ID as the style ID.
            List<Top.Api.Domain.Item> onSaleItems = GetOnSaleItems(ref errmsg);

            foreach (Top.Api.Domain.Item item in onSaleItems)
            {
                // ItemUpdatePrice assigns errmsg instead of appending, so after both loops errmsg
                // holds only the last style's message.
                ItemUpdatePrice(item.OuterId, ref errmsg);
            }
            List<Top.Api.Domain.Item> inventoryItems = GetInventoryItems(ref errmsg);
            foreach (Top.Api.Domain.Item item in inventoryItems)
            {
                ItemUpdatePrice(item.OuterId, ref errmsg);
            }
        }

        #endregion 价格

        #endregion 商品更新

        /// <summary>
        /// 更新sku级库存
        /// </summary>
        public string UpdateInvy_All(ref string errmsg)
        {
            string result = string.Empty;
            // The two stages have separate try blocks, so the warehouse stage runs even if the
            // on-sale stage throws. result joins both outcomes, e.g. "<error text>更新仓库库存成功".
            try
            {
                UpdateOnsaleInvy(ref errmsg);
                result = "更新在售款式库存成功";
            }
            catch (Exception e)
            {
                result += e.Message;
                Log(result, "F");
            }
            try
            {
                UpdateDelistingInvy(ref errmsg);
                result += "更新仓库库存成功";
            }
            catch (Exception e)
            {
                result += e.Message;
                Log(result, "F");
            }
            return result;
        }

        #region 款的上架下架库存更新

        /// <summary>
        /// Replaces stock (ivyType 1) for each on-sale item by its outer ID and skips items whose
        /// outer ID is "Y". An exception from one item is swallowed so the next item is still
        /// processed.
        /// </summary>
        private void UpdateOnsaleInvy(ref string errmsg)
        {
            List<Top.Api.Domain.Item> onSaleItems = GetOnSaleItems(ref errmsg);
            foreach (Top.Api.Domain.Item item in onSaleItems)
            {
                if (item.OuterId != "Y")
                {
                    try
                    {
                        updateSkuInvyNew(item.OuterId, ref errmsg, 1);
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Matches a style's Taobao SKUs to warehouse SKUs by outer ID and SkunID, pushes
        /// quantities in batches through SkusUpdate, then lists or delists the item based on its
        /// status and totals. A style with no online item is added instead.
        /// </summary>
        public void updateSkuInvyNew(string styleID, ref string errmsg, int ivyType = 1)  //ivyType 1替换 2增加 3减少
        {
            List<Top.Api.Domain.Item> taobaoItems = GetSearchItem(styleID, ref errmsg);
            //标记商品上款在淘宝上存在
            if (!string.IsNullOrEmpty(styleID) && taobaoItems != null)
            {
                if (taobaoItems.Count > 0)
                {
                    foreach (Top.Api.Domain.Item products in taobaoItems)
                    {
                        List<Top.Api.Domain.Sku> listsku = products.Skus;
                        List<Top.Api.Domain.Sku> noExistsSkus = new List<Top.Api.Domain.Sku>();
                        List<Top.Api.Domain.Sku> existsSkus = new List<Top.Api.Domain.Sku>();
                        List<UnionMallBll.UmSkun> deleteSkuns = new List<UnionMallBll.UmSkun>();
                        long ItemId = products.NumIid;
                        // A style flagged "Delisting" whose item is not already in stock is
                        // delisted, and break ends processing of any further items for this style.
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TBC2CLAZADASetting.UNION_MALL_ID, styleID, "Delisting") && products.ApproveStatus != "instock")
                        {
                            this.itemDelisting(products.NumIid, styleID, ref errmsg);
                            break;
                        }
                        string status = products.ApproveStatus;
                        // Warehouse SKUs with their Onhand quantities; they drive both the
                        // matching below and the listing total.
                        List<UnionMallBll.UmSkun> wsInvy = UMProductBLL.Instance.GetStyleWSInvy(styleID, TBC2CLAZADASetting.UNION_MALL_ID, 3);
                        if (wsInvy.Count > 0 || wsInvy.Count == 0)
                        {
                            //取出存在上款但过季节款中没有的sku
                            foreach (Top.Api.Domain.Sku taoskun in listsku)
                            {
                                // Each online SKU is looked up by outer ID. A match copies
                                // warehouse Onhand into the SKU's Quantity and goes to existsSkus;
                                // otherwise the SKU goes to noExistsSkus.
                                bool IsNotExists = true;
                                foreach (UnionMallBll.UmSkun wsum in wsInvy)
                                {
                                    if (taoskun.OuterId == wsum.SkunID)
                                    {
                                        taoskun.Quantity = wsum.Onhand;
                                        existsSkus.Add(taoskun);
                                        IsNotExists = false;
                                        break;
                                    }
                                }
                                if (IsNotExists)
                                {
                                    noExistsSkus.Add(taoskun);
                                }
                            }
                            //筛选出编辑中款式的款
                            foreach (UnionMallBll.UmSkun wsInvySkun in wsInvy)
                            {
                                // The reverse pass collects warehouse SKUs with no online
                                // counterpart into deleteSkuns; only its count is used afterwards.
                                bool valueIsExists = true;
                                foreach (Top.Api.Domain.Sku taoskun in listsku)
                                {
                                    if (taoskun.OuterId == wsInvySkun.SkunID)
                                    {
                                        valueIsExists = false;
                                        break;
                                    }
                                }
                                if (valueIsExists)
                                {
                                    deleteSkuns.Add(wsInvySkun);
                                }
                            }
                            // When GetStatBytaobao11 is false, a mismatch in either direction
                            // rebuilds the item's SKUs with AddSkuInExistsItem instead of pushing
                            // quantities.
                            if (!UMProductBLL.Instance.GetStatBytaobao11(styleID))
                            {
                                if (deleteSkuns.Count > 0 || noExistsSkus.Count > 0)
                                {
                                    AddSkuInExistsItem(ItemId, ref errmsg);
                                }
                                else
                                {
                                    if (existsSkus.Count > 0)
                                    {
                                        string skus = string.Empty;
                                        for (int i = 0; i < existsSkus.Count; i++)
                                        {
                                            string outid = existsSkus[i].OuterId;
                                            // The withheld quantity is subtracted and the result
                                            // floored at 0; e.g. Quantity 5 with 7 withheld sends
                                            // 0, and Quantity 12 with 2 withheld sends 10.
                                            int temqty = GetSkuWithholdQty(outid);
                                            string qty = ((existsSkus[i].Quantity - temqty) < 0 ? 0 : (existsSkus[i].Quantity - temqty)).ToString();
                                            // Batches hold 19 entries. Entries 0 to 18 accumulate;
                                            // at i 19 the first 19 are sent and entry 19 starts
                                            // the next batch; the last index sends the rest. 25
                                            // SKUs give a call of 19 then a call of 6, and 1 SKU
                                            // gives a single call at i 0.
                                            if (i % 19 == 0 && i != 0)
                                            {
                                                SkusUpdate(ItemId, ivyType, skus);
                                                skus = outid + ":" + qty + ";";
                                                Log(skus);
                                            }
                                            else
                                            {
                                                // Each SKU is written as "outerId:qty;", so a batch
                                                // reads like "A1:3;A2:0;".
                                                skus += outid + ":" + qty + ";";
                                            }
                                            if (i == existsSkus.Count - 1)
                                            {
                                                SkusUpdate(ItemId, ivyType, skus);
                                                Log(skus);
                                            }
                                        }
                                        if (noExistsSkus.Count > 0)
                                        {
                                            skus = string.Empty;
                                            for (int i = 0; i < noExistsSkus.Count; i++)
                                            {
                                                string outid = noExistsSkus[i].OuterId;
                                                string qty = "0";
                                                if (i % 19 == 0 && i != 0)
                                                {
                                                    SkusUpdate(ItemId, ivyType, skus);
                                                    Log(skus);
                                                    skus = outid + ":" + qty + ";";
                                                }
                                                else
                                                {
                                                    skus += outid + ":" + qty + ";";
                                                }
                                                if (i == noExistsSkus.Count - 1)
                                                {
                                                    SkusUpdate(ItemId, ivyType, skus);
                                                    Log(skus);
                                                }
                                            }
                                        }
                                        // An item currently in stock is listed with quantity 10
                                        // after its quantities are pushed.
                                        if (status == "instock")
                                            ItemListing(ItemId, 10, styleID, ref errmsg);
                                    }
                                    else if (noExistsSkus.Count > 0)
                                    {
                                        itemDelisting(ItemId, styleID, ref errmsg);
                                    }
                                }
                            }
                            else
                            {
                                // When GetStatBytaobao11 is true, matched quantities are pushed as
                                // they are, with no withholding deduction and no SKU rebuild.
                                string skus = string.Empty;
                                if (existsSkus.Count > 0)
                                {
                                    for (int i = 0; i < existsSkus.Count; i++)
                                    {
                                        string outid = existsSkus[i].OuterId;
                                        string qty = existsSkus[i].Quantity.ToString();
                                        if (i % 19 == 0 && i != 0)
                                        {
                                            SkusUpdate(ItemId, ivyType, skus);
                                            skus = outid + ":" + qty + ";";
                                            Log(skus);
                                        }
                                        else
                                        {
                                            skus += outid + ":" + qty + ";";
                                        }
                                        if (i == existsSkus.Count - 1)
                                        {
                                            SkusUpdate(ItemId, ivyType, skus);
                                            Log(skus);
                                        }
                                    }
                                }
                                if (noExistsSkus.Count > 0)
                                {
                                    bool isUpdateSuccess = false;
                                    skus = string.Empty;
                                    // Online SKUs with no warehouse match are set to 0 in the same
                                    // batches of 19.
                                    for (int i = 0; i < noExistsSkus.Count; i++)
                                    {
                                        string outid = noExistsSkus[i].OuterId;
                                        string qty = "0";
                                        if (i % 19 == 0 && i != 0)
                                        {
                                            isUpdateSuccess = SkusUpdate(ItemId, ivyType, skus);
                                            Log(skus);
                                            skus = outid + ":" + qty + ";";
                                        }
                                        else
                                        {
                                            skus += outid + ":" + qty + ";";
                                        }
                                        if (i == noExistsSkus.Count - 1)
                                        {
                                            isUpdateSuccess = SkusUpdate(ItemId, ivyType, skus);
                                            Log(skus);
                                        }
                                    }
                                    // isUpdateSuccess holds only the value from the last
                                    // SkusUpdate call, and delisting follows when that value is
                                    // true.
                                    if (isUpdateSuccess)
                                    {
                                        this.itemDelisting(ItemId, styleID, ref errmsg);
                                    }
                                }
                            }
                            // For an in-stock item, the summed warehouse Onhand decides listing.
                            // E.g. onhand 3, 0 and 4 give 7 and ItemListing gets 7; a total of 0
                            // leaves the item in stock.
                            if (status == "instock")
                            {
                                int totalOnHand = 0;
                                foreach (UmSkun wsum in wsInvy)
                                {
                                    totalOnHand += (int)wsum.Onhand;
                                }
                                if (totalOnHand > 0)
                                {
                                    //仓库已满足上架的数量，需要上架
                                    this.ItemListing(ItemId, totalOnHand, styleID, ref errmsg);
                                }
                            }
                            //收集库存日志
                            foreach (UmSkun wsum in wsInvy)
                            {
                                // Every warehouse SKU's onhand and timestamp is logged for the
                                // channel with flag "Y", whether or not it matched an online SKU.
                                UMProductBLL.Instance.SaveInvyLog(TBC2CLAZADASetting.UNION_MALL_CHANNELID, wsum.SkunID, wsum.TimeStamp, int.Parse(wsum.Onhand.ToString()), "Y", "");
                            }
                            // Pending onhand movements for the style on this channel are cancelled
                            // after each item is processed.
                            TSDK.UMSDKClient.CancelOnhandMovementByStyle(TBC2CLAZADASetting.UNION_MALL_CHANNELID, styleID);
                        }
                        else
                        {
                            if (status == "onsale")
                                this.itemDelisting(ItemId, styleID, ref errmsg);
                        }
                    }
                }
                else
                {
                    // When the style has no online item, ItemAdd is called with true instead of
                    // updating.
                    ItemAdd(styleID, true, ref errmsg);
                }
            }
            else
            {
                // A null search result or an empty styleID only logs an error.
                this.Log(styleID + "在" + TBC2CLAZADASetting.UNION_MALL_NAME + "更新库存Error", "F");
            }
        }

        /// <summary>
        /// 使用SKUS更新商品信息，调用外部SKUS更新方法
        /// </summary>
        /// <param name="IID"></param>
        /// <param name="type"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool SkusUpdate(long IID, long type, string parameter)
        {
            bool result = false;
            // The type field carries the caller's ivyType (1 replace, 2 add, 3 reduce), and the
            // parameter is the "outerId:qty;" batch string.
            Top.Api.Request.SkusQuantityUpdateRequest item = new Top.Api.Request.SkusQuantityUpdateRequest();
            item.NumIid = IID;
            item.Type = type;
            item.OuteridQuantities = parameter;
            // The request goes out whole with the mall name for this channel.
            Top.Api.Response.SkusQuantityUpdateResponse skus = TaobaoClient.Instance.SyncClient.SkusQuantityUpdateExecute2(item, TBC2CLAZADASetting.UNION_MALL_NAME);
            result = skus.IsError;
            // The parameter is logged whatever the response; callers log their batches as well.
            this.Log(parameter);

            return result;
        }

        #endregion 款的上架下架库存更新

        /// <summary>
        /// Sends a full item edit through ItemUpdateOldExecute using the raw arguments; the
        /// ItemUpdateRequest built first only feeds IID and property alias into the error mail. On
        /// success it cancels stock movements for OutID and refreshes the description when desc is
        /// set. Returns true only when the call succeeds without an exception.
        /// </summary>
        public bool ItemUpdate(long IID, string OutID, string Title, string price, string skuQutys, string skuPrices, string skuProps, string props, string inputstr, string inputpids, string propertyalias, string outids, string desc, ref string errmsg, string changeprops = "")
        {
            bool result = false;

            int length = 0;

            Top.Api.Request.ItemUpdateRequest item = new Top.Api.Request.ItemUpdateRequest();
            item.NumIid = IID;
            item.Price = price;
            item.SkuPrices = skuPrices;
            item.SkuQuantities = skuQutys;
            item.SkuProperties = skuProps;
            item.Props = props;
            item.InputStr = inputstr;
            item.InputPids = inputpids;
            item.PropertyAlias = propertyalias;
            item.ChangeProp = changeprops;
            item.SkuOuterIds = outids;
            item.HasDiscount = false;
            // The entities &quot;, &ldquo; and &rdquo; become plain double quotes, and the API
            // call receives the cleaned Title; an empty Title is passed through as "".
            if (Title != string.Empty)
            {
                Title = Title.Replace("&quot;", "\"");
                Title = Title.Replace("&ldquo;", "\"");
                Title = Title.Replace("&rdquo;", "\"");
                item.Title = Title;
            }
            length = item.PropertyAlias == null ? 0 : item.PropertyAlias.Length;

            try
            {
                // The alias sent to Taobao has every "色" and space removed, e.g. "红色 大" becomes
                // "红大". item.PropertyAlias keeps the original text, so the mail reports the
                // unstripped alias and its length.
                propertyalias = propertyalias.Replace("色", "");
                propertyalias = propertyalias.Replace(" ", "");
                Top.Api.Response.ItemUpdateResponse skus = TaobaoClient.Instance.SyncClient.ItemUpdateOldExecute(IID, OutID, Title, price, skuQutys, skuPrices, skuProps, props, inputstr, inputpids, propertyalias, outids, desc, changeprops,TBC2CLAZADASetting.UNION_MALL_NAME);
                if (skus.IsError)
                {
                    Log("Taobao ItemUpdate error msg:" + skus.ErrMsg + (skus.SubErrMsg != null ? skus.SubErrMsg : string.Empty) + "; error code: " + skus.ErrCode, "F");
                    // The sub-error is appended when present and new. Otherwise ErrMsg is
                    // appended, which also happens when errmsg already contains the sub-error.
                    if (skus.SubErrMsg != null && !errmsg.Contains(skus.SubErrMsg)) errmsg = errmsg + skus.SubErrMsg + " "; else errmsg = errmsg + skus.ErrMsg + " ";
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        string subErrMsg = string.Empty;
                        // A sub-error containing IC_CHECKSTEP_SKU_PROP is replaced in the mail by
                        // advice to delete all SKUs in the Taobao back end and run the stock
                        // update again.
                        if (skus.SubErrMsg.Contains("IC_CHECKSTEP_SKU_PROP"))
                        {
                            subErrMsg = "更新款式SKU时遇到问题，请手动在淘宝后台删除所有sku后在执行一次更新库存";
                        }
                        else
                            subErrMsg = skus.SubErrMsg;
                        System.Text.StringBuilder detail = new System.Text.StringBuilder();
                        detail.AppendLine("<span>TBC2C 运行ItemUpdate方法时出错:");
                        detail.AppendLine("</br>");
                        detail.AppendLine("出错信息:" + subErrMsg);
                        detail.AppendLine("</br>");
                        detail.AppendLine("详细参数: ");
                        detail.AppendLine("</br>");
                        detail.AppendLine("商品IID= " + item.NumIid);
                        detail.AppendLine("</br>");
                        detail.AppendLine("商品OuterId= " + OutID);
                        detail.AppendLine("</br>");
                        // Outer IDs that are null or shorter than 15 characters add a tip that SKU
                        // merchant codes are incomplete. The later tips are chosen by matching
                        // text in the sub-error.
                        if (outids == null || outids.Length < 15)
                        {
                            detail.AppendLine("</br>");
                            detail.AppendLine("TIPS: 该款式Skun的商家编码没有填写完整，请将其补完");
                            detail.AppendLine("</br>");
                        }
                        if (skus.SubErrMsg.Contains("宝贝销售属性出错（销售属性和商品属性不一致）"))
                        {
                            detail.AppendLine("</br>");
                            detail.AppendLine("TIPS: 该款式在EO中的扩展属性未勾选完整");
                            detail.AppendLine("</br>");
                        }
                        if (skus.SubErrMsg.Contains("传入的sku价格不合法"))
                        {
                            detail.AppendLine("</br>");
                            detail.AppendLine("TIPS:请按照esstps表中的价格统一该款式在TBC2C上每个Skun的价格");
                            detail.AppendLine("</br>");
                        }
                        if (skus.SubErrMsg.Contains("别名超过长度限制（总长度不能超过512字节）"))
                        {
                            detail.AppendLine("</br>");
                            detail.AppendLine("商品属性别名： " + item.PropertyAlias);
                            detail.AppendLine("</br>");
                            // The reported length is the string's character count.
                            detail.AppendLine("商品属性别名总长度= " + item.PropertyAlias.Length + "字节");
                            detail.AppendLine("</br>");
                        }
                        detail.AppendLine("操作人: " + Environment.UserName);
                        detail.AppendLine("</br>");
                        detail.AppendLine("操作机号: " + Environment.MachineName);
                        detail.AppendLine("</br>");
                        detail.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemUpdate方法时出错", detail.ToString());
                    }
                }
                else
                {
                    // On success the method returns true, records OutID through InsertFireCow, and
                    // refreshes the description only when desc is neither null nor empty.
                    Log("sku " + outids + "数量 " + skuQutys, "");
                    result = true;
                    //直接在WMS中操作的款，放到萤火虫询价表中
                    UMProductBLL.Instance.InsertFireCow(TBC2CLAZADASetting.UNION_MALL_ID, OutID);
                    if (desc != string.Empty && desc!=null)
                    {
                        ItemUpdateDesc(OutID, ref errmsg);
                    }
                }
            }
            catch (Exception e)
            {
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    System.Text.StringBuilder detail = new System.Text.StringBuilder();
                    detail.AppendLine("<span>TBC2C 运行ItemUpdate方法时出错:");
                    detail.AppendLine("</br>");
                    detail.AppendLine("出错信息:" + e.Message);
                    detail.AppendLine("</br>");
                    detail.AppendLine("详细参数: ");
                    detail.AppendLine("</br>");
                    detail.AppendLine("商品IID= " + item.NumIid);
                    detail.AppendLine("</br>");
                    detail.AppendLine("商品OuterId= " + OutID);
                    detail.AppendLine("</br>");
                    detail.AppendLine("操作人: " + Environment.UserName);
                    detail.AppendLine("</br>");
                    detail.AppendLine("操作机号: " + Environment.MachineName);
                    detail.AppendLine("</br>");
                    detail.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemUpdate方法时出错", detail.ToString());
                }
                // The exception text is appended once. The log line carries props, inputstr,
                // inputpids and the alias as far as it was stripped before the failure.
                if (!errmsg.Contains(e.Message)) errmsg = errmsg + e.Message + " ";
                Log(OutID + "-props" + props + "-inputstr" + inputstr + "-inputpids" + inputpids + "-propalias" + propertyalias + e.Message, "F");
                result = false;
            }
            if (result)
            {
                // Pending onhand movements are cancelled only after a successful update, with
                // OutID used as the style.
                TSDK.UMSDKClient.CancelOnhandMovementByStyle(TBC2CLAZADASetting.UNION_MALL_CHANNELID, OutID);
            }
            return result;
        }
    }
}
