/*
 * Pushes shipping, member-discount, price and listing-state changes for TALRIBEX items to the
 * Taobao Top API through the shared TaobaoClient sync client. The style-level entry points find a
 * style's listed items with GetSearchItem. They then call one per-item worker for each match:
 * SkuFreeShip, HaveDiscount, ItemUpdate, itemDelisting or ItemListing. On an API error,
 * SkuFreeShip, HaveDiscount, ItemUpdate and itemDelisting each log at level "F", add the error
 * text to the caller's ref errmsg and mail an HTML report when the SendEmailStat app setting is
 * exactly "Y". Callers thread one errmsg string through many calls, so it gathers the messages of
 * a whole batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using Top.Api.Domain;
using Top.Api.Response;
using Top.Api.Request;
using UnionMallBll;
using System.Configuration;
using UnionMallSync.tmallsync;
using UnionMallEntity;
using Top.Api;

namespace UnionMallSync.TALRIBEX
{
    public partial class TALRIBEXProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Sets who pays freight, and optionally the title, on one item. Returns an empty string
        /// unless an exception is thrown, in which case it returns the exception message.
        /// API-reported errors go only to errmsg, the log and mail, never to the return value.
        /// errmsg must be non-null because Contains is called on it.
        /// </summary>
        public string SkuFreeShip(long IID, string freight_payer, long postage_id, string OutID, string Title, ref string errmsg)
        {
            string strmsg = string.Empty;
            // The request object only gathers values. Every field is unpacked into the long
            // positional ItemUpdateExecute2 call, with null strings sent as "" and empty nullables
            // as 0 or "".
            ItemUpdateRequest item = new ItemUpdateRequest();
            item.NumIid = IID;
            item.FreightPayer = freight_payer;
            // A null Title also passes this test, but it reaches the API as "" through the null
            // check below.
            if (Title != string.Empty)
                item.Title = Title;
            // This comparison is case-sensitive, so only exactly "seller" skips the postage
            // template, and PostageId then goes out as 0. With "buyer", TALRIBEXSetting.PostageID
            // (or whatever postage_id is passed) is sent.
            if (freight_payer != "seller")
            {
                item.PostageId = postage_id;
            }
            try
            {
                // The freight mapping in the call is case-insensitive: "buyer" or "BUYER" gives
                // Freight_Payer.BUYER, and any other text, including "seller", gives SELLER. This
                // call sends Stuff_Status.NEW and Approve_Status.ALL.
                ItemUpdateResponse result = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(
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
                    item.FreightPayer.ToUpper() == "BUYER" ? Freight_Payer.BUYER : Freight_Payer.SELLER,
                    Approve_Status.ALL,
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
                   Stuff_Status.NEW,
                   item.LocationState == null ? "" : item.LocationState,
                   item.LocationCity == null ? "" : item.LocationCity, TALRIBEXSetting.UNION_MALL_NAME);
                // IsError covers errors returned by the API. Transport or client exceptions land
                // in the catch block instead.
                if (result.IsError)
                {
                    this.Log("Taobao SkuFreeShip error msg:" + result.ErrMsg + "; error code: " + result.ErrCode, "F");
                    // The sub-error is appended only once, so repeated failures across a batch do
                    // not repeat the same text in errmsg.
                    if (result.SubErrMsg != null && !errmsg.Contains(result.SubErrMsg))
                        errmsg = errmsg + result.SubErrMsg + " ";
                   // The mail is sent only when the setting is exactly "Y". A missing setting
                   // yields null, and no mail is sent.
                   if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                   {
                       System.Text.StringBuilder str = new System.Text.StringBuilder();
                       str.AppendLine("<span>TALRIBEX 运行SkuFreeShip方法时出错:");
                       str.AppendLine("</br>");
                       str.AppendLine("出错信息:" + result.SubErrMsg);
                       str.AppendLine("</br>");
                       str.AppendLine("详细参数: ");
                       str.AppendLine("</br>");
                       // item.OuterId is never set on this request, so this line carries no value.
                       // The OutID parameter appears only in the exception log.
                       str.AppendLine("商品SKU= " + item.OuterId);
                       str.AppendLine("</br>");
                       str.AppendLine("商品Iid= " + item.NumIid);
                       str.AppendLine("</br>");
                       str.AppendLine("邮费支付方: " + item.FreightPayer);
                       str.AppendLine("</br>");
                       str.AppendLine("操作人:" + Environment.UserName);
                       str.AppendLine("</br>");
                       str.AppendLine("操作机号:" + Environment.MachineName);
                       str.AppendLine("</br>");
                       str.AppendLine("</span>");

                       // The three GetEmailRole lookups use the same mall id with role codes "F",
                       // "T" and "C", and supply the three address arguments of ErrSendMail.
                       this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行SkuFreeShip方法时出错", str.ToString());
                   }
                }
            }
            catch (Exception ex)
            {
                // Same once-only rule as for API sub-errors: an exception message already present
                // in errmsg is not added again.
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
                strmsg = ex.Message.ToString();
                this.Log("运费修改失败" + OutID + ex.Message, "F");
            }
            // An empty return value is not proof of success, because an API error with IsError set
            // still returns "".
            return strmsg;
        }

        /// <summary>
        /// Switches every listed item of a style between seller-paid (freeShipping true) and
        /// buyer-paid freight. For buyer-paid freight it uses the configured postage template
        /// TALRIBEXSetting.PostageID. The per-item return values of SkuFreeShip are discarded, so
        /// failures surface only through errmsg and the log.
        /// </summary>
        public void UpdateShipping(string styleID, bool freeShipping, ref string errmsg)
        {
            // GetSearchItem runs before styleID is checked. Its own errors are added to errmsg
            // even when styleID is empty.
            List<Item> itemlist = GetSearchItem(styleID, ref errmsg);
            // An empty styleID, a null result and (below) an empty list all produce the same "not
            // listed on this mall" log line, and no update is made.
            if (!string.IsNullOrEmpty(styleID) && itemlist != null)
            {
                if (itemlist.Count > 0)
                {
                    // Example: freeShipping true gives "seller", so SkuFreeShip sends SELLER with
                    // PostageId 0. freeShipping false gives "buyer", with BUYER and the configured
                    // PostageID.
                    string freight_payer = freeShipping ? "seller" : "buyer";
                    foreach (Item item in itemlist)
                    {
                        SkuFreeShip(item.NumIid, freight_payer, TALRIBEXSetting.PostageID, item.OuterId, string.Empty, ref errmsg);
                    }
                }
                else
                {
                    Log(styleID + "在" + TALRIBEXSetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                Log(styleID + "在" + TALRIBEXSetting.UNION_MALL_NAME + "没有上款", "F");
            }         
        }

        /// <summary>
        /// Turns member discount on or off for every listed item of a style. It uses the same
        /// lookup and the same empty or null handling as UpdateShipping.
        /// </summary>
        public void Updatediscount(string styleID, bool discount, ref string errmsg)
        {
            List<Item> itemlist = GetSearchItem(styleID, ref errmsg);
            if (!string.IsNullOrEmpty(styleID) && itemlist != null)
            {
                if (itemlist.Count > 0)
                {
                    foreach (Item item in itemlist)
                    {
                        // HaveDiscount's return value is ignored here, so only errmsg and the log
                        // record per-item failures.
                        HaveDiscount(item.NumIid, discount, item.OuterId, ref errmsg);
                    }
                }
                else
                {
                    Log(styleID + "在" + TALRIBEXSetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                Log(styleID + "在" + TALRIBEXSetting.UNION_MALL_NAME + "没有上款", "F");
            }     
        }

        /// <summary>
        /// Updates only the has-discount flag of one item. Every other field is left unset, so it
        /// is sent as "" or 0. Return value and errmsg handling follow SkuFreeShip.
        /// </summary>
        public string HaveDiscount(long IID, bool discount, string OutID, ref string errmsg)
        {
            string strmsg = string.Empty;
            ItemUpdateRequest item = new ItemUpdateRequest();
            item.NumIid = IID;
            // The flag reaches the API as bool.ToString(), that is "True" or "False".
            item.HasDiscount = discount;
            try
            {
                // FreightPayer is never set on this request, so the nested ternary always picks
                // Freight_Payer.EMPTY. This call also sends Stuff_Status.EMPTY, whereas
                // SkuFreeShip sends NEW.
                ItemUpdateResponse result = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(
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
                    item.FreightPayer == null ? Freight_Payer.EMPTY : item.FreightPayer.ToUpper() == "BUYER" ? Freight_Payer.BUYER : Freight_Payer.SELLER,
                    Approve_Status.ALL,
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
                    Stuff_Status.EMPTY,
                    item.LocationState == null ? "" : item.LocationState,
                    item.LocationCity == null ? "" : item.LocationCity, TALRIBEXSetting.UNION_MALL_NAME);
                if (result.IsError)
                {
                    // The log text names SkuFreeShip although it comes from HaveDiscount, so
                    // search the log by the mall and item rather than by method name.
                    this.Log("Taobao SkuFreeShip error msg:" + result.ErrMsg + "; error code: " + result.ErrCode, "F");
                    if (result.SubErrMsg != null && !errmsg.Contains(result.SubErrMsg))
                        errmsg = errmsg + result.SubErrMsg + " ";
                  if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                  {
                      System.Text.StringBuilder str = new System.Text.StringBuilder();
                      str.AppendLine("<span>TALRIBEX 运行HaveDiscount方法时出错:");
                      str.AppendLine("</br>");
                      str.AppendLine("出错信息:" + result.SubErrMsg);
                      str.AppendLine("</br>");
                      str.AppendLine("详细参数: ");
                      str.AppendLine("</br>");
                      str.AppendLine("商品SKU= " + item.OuterId);
                      str.AppendLine("</br>");
                      str.AppendLine("商品Iid= " + item.NumIid);
                      str.AppendLine("</br>");
                      str.AppendLine("邮费支付方: " + item.FreightPayer);
                      str.AppendLine("</br>");
                      str.AppendLine("操作人:" + Environment.UserName);
                      str.AppendLine("</br>");
                      str.AppendLine("操作机号:" + Environment.MachineName);
                      str.AppendLine("</br>");
                      str.AppendLine("</span>");

                      this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行SkuFreeShip方法时出错", str.ToString());
                  }
                }

               
            }
            catch (Exception ex)
            {
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
                strmsg = ex.Message.ToString();
                this.Log("设置会员折扣失败" + OutID + ex.Message, "F");

            }
            return strmsg;
        }

        /// <summary>
        /// Sets buyer-paid freight with the configured postage template on every on-sale item. It
        /// returns the success text whenever no exception escapes, even if some items failed.
        /// Per-item API errors appear only in errmsg.
        /// </summary>
        public string UpdateOnSaleShipping(ref string errmsg)
        {
            string strmsg = string.Empty;
            try
            {
                // If GetOnSaleItems returns null, the Count access throws. The outer catch then
                // returns and logs that exception message instead of the success text.
                List<Top.Api.Domain.Item> itemOuterIDs = this.GetOnSaleItems(ref errmsg);
                if (itemOuterIDs.Count > 0)
                {
                    foreach (Top.Api.Domain.Item item in itemOuterIDs)
                    {
                        // The per-item try keeps the loop going past one bad item. SkuFreeShip
                        // already catches its own exceptions, so this mainly guards against
                        // failures outside its try block.
                        try
                        {
                            SkuFreeShip(item.NumIid, "buyer", TALRIBEXSetting.PostageID, item.OuterId, string.Empty, ref errmsg);
                        }
                        catch (Exception ex)
                        {
                            Log(item.OuterId + ex.Message, "F");
                        }
                    }
                }
                strmsg = "全场收取运费更新成功";
            }
            catch (Exception ex)
            {
                strmsg = ex.Message;
                this.Log("全场收取运费" + strmsg, "F");
            }
            return strmsg;
        }

        /// <summary>
        /// Reprices every listed item of a style. Each SKU gets a price, the item price becomes the
        /// lowest SKU price seen, and that price also replaces the old price text in the
        /// description. Finally ItemUpdate sends everything in one call.
        /// </summary>
        public void ItemUpdatePrice(string styleID, ref string errmsg)
        {
            string styleId = string.Empty, srcademark = string.Empty, fakestyle = string.Empty, realstyle = string.Empty;
            decimal defaultprice = 0;
            // The split-style properties are optional. When present they supply the source style,
            // an optional override style and a fixed default price; when null, styleID itself is
            // the source style.
            IDictionary dic = UMProductBLL.Instance.GetSplitStyleProperty(TALRIBEXSetting.UNION_MALL_ID,styleID);
            if (dic != null)
            {
                styleId = styleID;
                srcademark = (string)dic["sourcestyle"];
                // The Trim makes a whitespace-only fakestyle count as empty, so realstyle falls
                // back to the source style.
                fakestyle = ((string)dic["fakestyle"]).Trim();
                defaultprice = (decimal)dic["defaultprice"];
            }
            else
            {
                srcademark = styleID;
            }

            // realstyle is used only to look up the style price when no default price is known.
            realstyle = string.IsNullOrEmpty(fakestyle) ? srcademark : fakestyle;
            // When the "updateprice" upload flag is set for this style, the method stops before
            // any API call. It assigns errmsg rather than appending to it, so earlier accumulated
            // messages are replaced.
            bool setprice = UMProductBLL.Instance.GetUploadStat(TALRIBEXSetting.UNION_MALL_ID, "updateprice", styleID);
            if (setprice)
            {
                errmsg = styleID + "已设置不能更新价格";
                return;
            }
            List<Item> itemlist = GetSearchItem(styleID, ref errmsg);
            if (!string.IsNullOrEmpty(styleID) && itemlist != null)
            {
                if (itemlist.Count > 0)
                {
                    foreach (Item item in itemlist)
                    {
                        // These per-item values are copied from the search result so that
                        // ItemUpdate resends the current title, properties, input fields and
                        // aliases along with the new prices.
                        long iid = 0;
                        string outerid = string.Empty, title = string.Empty, inputstr = string.Empty, inputpids = string.Empty, alias = string.Empty, props = string.Empty;
                        iid = item.NumIid;
                        outerid = item.OuterId;
                        title = item.Title;
                        inputstr = item.InputStr;
                        inputpids = item.InputPids;
                        alias = item.PropertyAlias;
                        props = item.Props;

                        // decimal.Parse throws on a null or non-numeric price, and nothing in this
                        // method catches it, so the exception reaches the caller.
                        decimal oriprice = decimal.Parse(item.Price);

                        // defaultprice is declared outside the item loop. Once it is set or
                        // lowered for one item, the next item starts from that value.
                        if (defaultprice == 0)
                        {
                            defaultprice = UMProductBLL.Instance.GetstylePrice(TALRIBEXSetting.UNION_MALL_ID, realstyle);
                        }

                        string desc = item.Desc;
                        List<Sku> skus = item.Skus;
                        string priceall = string.Empty, quanall = string.Empty, skuall = string.Empty, propertyall = string.Empty;
                        // The four comma-joined strings are parallel lists in SKU order.
                        // ItemUpdate's skuPrices, skuQutys, skuProps and outids must stay aligned
                        // index by index.
                        for (int k = 0; k < skus.Count; k++)
                        {
                            string skuid = String.Empty;
                            decimal p = 0;
                            skuid = skus[k].OuterId;
                            // With split-style properties and a positive default price, every SKU
                            // gets that same price. Otherwise each SKU's price is looked up by its
                            // outer id with the "CN" code.
                            if (dic != null && defaultprice > 0)
                            {
                                p = defaultprice;
                            }
                            else
                            {
                                p = UMProductBLL.Instance.GetSkunPrice(TALRIBEXSetting.UNION_MALL_ID, skuid, "CN");
                            }
                            // This keeps defaultprice at the minimum over all SKU prices so far.
                            // Example: style price 299.00 with SKUs at 259.00 and 279.00 gives an
                            // item price of 259.00. A SKU lookup returning 0 would bring it to 0.
                            if (defaultprice > p)
                                defaultprice = p;
                            // Every element except the last gets a trailing comma. Example: two
                            // SKUs with quantities 3 and 5 give quanall "3,5" and priceall
                            // "259.00,279.00".
                            if (k < skus.Count - 1)
                            {
                                priceall = priceall + string.Format("{0:f2}", p) + ",";
                                propertyall = propertyall + skus[k].Properties + ",";
                                skuall = skuall + skus[k].OuterId + ",";
                                quanall = quanall + skus[k].Quantity.ToString() + ",";
                            }
                            else
                            {
                                priceall += string.Format("{0:f2}", p);
                                propertyall += skus[k].Properties;
                                skuall += skus[k].OuterId;
                                quanall += skus[k].Quantity.ToString();
                            }
                        }
                        // Every occurrence of the old price, formatted with two decimals, is
                        // replaced. Example: an item priced 299 has "299.00" in its description
                        // rewritten to "259.00". Other numbers that happen to match that text are
                        // replaced too.
                        desc = desc.Replace(oriprice.ToString("F2"), defaultprice.ToString("F2")); //将详情中原来的价格替换为最低的价格
                        // The item price is sent with two decimals. changeprops is left at its
                        // default "".
                        ItemUpdate(iid, outerid, title, string.Format("{0:f2}", defaultprice), quanall, priceall, propertyall, props, inputstr, inputpids, alias, skuall, desc, ref errmsg);

                    }
                }
                else
                {
                    Log(styleID + "在" + TALRIBEXSetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                Log(styleID + "在" + TALRIBEXSetting.UNION_MALL_NAME + "没有上款", "F");
            }
        }

        /// <summary>
        /// Sends a full item update: title, price, SKU quantities, prices, properties, outer ids,
        /// props, input fields, aliases and description. It returns true only when the API reports
        /// no error. On success it may also push the description and then cancels on-hand movements
        /// for OutID.
        /// </summary>
        public bool ItemUpdate(long IID, string OutID, string Title, string price, string skuQutys, string skuPrices, string skuProps, string props, string inputstr, string inputpids, string propertyalias, string outids, string desc, ref string errmsg, string changeprops = "")
        {
            bool succ = false;
            int j = 0;
            ItemUpdateRequest item = new ItemUpdateRequest();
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
            // The request object is not passed to the API. It holds NumIid and PropertyAlias for
            // the error mail, and its other fields do not affect what is sent.
            item.HasDiscount = false;

            // A null Title also enters this branch, and the Replace call on it then throws.
            if (Title != string.Empty)
            {
                // HTML-escaped straight and curly double quotes in the title are turned into a
                // plain double quote. Example: "&ldquo;New&rdquo;" becomes "\"New\"". The modified
                // Title is what reaches the API.
                Title = Title.Replace("&quot;", "\"");
                Title = Title.Replace("&ldquo;", "\"");
                Title = Title.Replace("&rdquo;", "\"");

                item.Title = Title;
            }

            j = item.PropertyAlias == null ? 0 : item.PropertyAlias.Length;
            try
            {
                // ItemUpdateOldExecute takes the raw arguments directly, including desc and
                // changeprops. Only the cleaned Title differs from what the caller passed.
                ItemUpdateResponse result = TaobaoClient.Instance.SyncClient.ItemUpdateOldExecute(IID, OutID, Title, price, skuQutys, skuPrices, skuProps, props, inputstr, inputpids, propertyalias, outids, desc, changeprops, TALRIBEXSetting.UNION_MALL_NAME);
                if (result.IsError)
                {
                    this.Log("Taobao ItemUpdate error msg:" + result.ErrMsg + (result.SubErrMsg ?? string.Empty) + "; error code: " + result.ErrCode, "F");
                    // When the sub-error is null or already in errmsg, the general ErrMsg is
                    // appended instead, and with no duplicate check. Repeated failures can
                    // therefore add the same ErrMsg several times.
                    if (result.SubErrMsg != null && !errmsg.Contains(result.SubErrMsg))
                        errmsg += result.SubErrMsg + " ";
                    else
                        errmsg += result.ErrMsg + " ";
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        System.Text.StringBuilder str = new System.Text.StringBuilder();
                        str.AppendLine("<span>TALRIBEX 运行ItemUpdate方法时出错:");
                        str.AppendLine("</br>");
                        str.AppendLine("出错信息:" + result.SubErrMsg);
                        str.AppendLine("</br>");
                        str.AppendLine("详细参数: ");
                        str.AppendLine("</br>");
                        str.AppendLine("商品IID= " + item.NumIid);
                        str.AppendLine("</br>");
                        str.AppendLine("商品OuterId= " + OutID);
                        str.AppendLine("</br>");
                        // A null outids or one shorter than 15 characters adds a hint line to the
                        // mail body.
                        if (outids == null || outids.Length < 15)
                        {
                            str.AppendLine("</br>");
                            str.AppendLine("TIPS: 该款式Skun的商家编码没有填写完整，请将其补完");
                            str.AppendLine("</br>");
                        }
                        // The further hints are chosen by matching fixed substrings of the API
                        // sub-error, so they appear only when its wording matches exactly.
                        if (result.SubErrMsg.Contains("宝贝销售属性出错（销售属性和商品属性不一致）"))
                        {
                            str.AppendLine("</br>");
                            str.AppendLine("TIPS: 该款式在EO中的扩展属性未勾选完整");
                            str.AppendLine("</br>");
                        }
                        if (result.SubErrMsg.Contains("传入的sku价格不合法"))
                        {
                            str.AppendLine("</br>");
                            str.AppendLine("TIPS:请按照esstps表中的价格统一该款式在TBBM上每个Skun的价格");
                            str.AppendLine("</br>");
                        }
                        if (result.SubErrMsg.Contains("别名超过长度限制（总长度不能超过512字节）"))
                        {
                            str.AppendLine("</br>");
                            str.AppendLine("商品属性别名： " + item.PropertyAlias);
                            str.AppendLine("</br>");
                            str.AppendLine("商品属性别名总长度= " + item.PropertyAlias.Length + "字节");
                            str.AppendLine("</br>");
                        }
                        str.AppendLine("操作人: " + Environment.UserName);
                        str.AppendLine("</br>");
                        str.AppendLine("操作机号: " + Environment.MachineName);
                        str.AppendLine("</br>");
                        str.AppendLine("</span>");
                        this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemUpdate方法时出错", str.ToString());

                    }
                }
                else
                {
                    // A success log line with an empty level, recording the SKU outer ids and
                    // quantities that were sent.
                    this.Log("sku " + outids + "数量 " + skuQutys,"");
                    succ = true;

                    // The description push runs only for a non-empty desc. A null desc passes this
                    // test as well.
                    if(desc!=string.Empty)
                     {
                        TmallItemUpdateDesc(OutID, ref errmsg);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception path mails without the per-error hints, because there is no API
                // result to inspect.
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    System.Text.StringBuilder str = new System.Text.StringBuilder();
                    str.AppendLine("<span>TALRIBEX 运行ItemUpdate方法时出错:");
                    str.AppendLine("</br>");
                    str.AppendLine("出错信息:" + ex.Message);
                    str.AppendLine("</br>");
                    str.AppendLine("详细参数: ");
                    str.AppendLine("</br>");
                    str.AppendLine("商品IID= " + item.NumIid);
                    str.AppendLine("</br>");
                    str.AppendLine("商品OuterId= " + OutID);
                    str.AppendLine("</br>");
                    str.AppendLine("操作人: " + Environment.UserName);
                    str.AppendLine("</br>");
                    str.AppendLine("操作机号: " + Environment.MachineName);
                    str.AppendLine("</br>");
                    str.AppendLine("</span>");
                    this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemUpdate方法时出错", str.ToString());

                }
                if (!errmsg.Contains(ex.Message))
                   errmsg = errmsg + ex.Message + " ";
                // The log includes props, input fields and aliases, so the rejected payload can be
                // rebuilt from it.
                this.Log(OutID + "-props" + props + "-inputstr" + inputstr + "-inputpids" + inputpids +
                    "-propalias" + propertyalias + ex.Message, "F");
                succ = false;
            }
            // Cancelling on-hand movements for the style happens only after a successful update,
            // never after an API error or exception.
            if (succ)
            {
                TSDK.UMSDKClient.CancelOnhandMovementByStyle(TALRIBEXSetting.UNION_MALL_CHANNELID, OutID);
            }
            return succ;
        }

        /// <summary>
        /// Reprices on-sale items first and then inventory items, treating each item's OuterId as a
        /// style id for ItemUpdatePrice. Each call runs its own GetSearchItem lookup and shares one
        /// errmsg, which a blocked style overwrites.
        /// </summary>
        private void ItemUpdatePriceAll(ref string errmsg)
        {
            List<Item> itemlist = GetOnSaleItems(ref errmsg);
            foreach (Item item in itemlist)
            {
                ItemUpdatePrice(item.OuterId, ref errmsg);
            }
            List<Item> itemlistnew = GetInventoryItems(ref errmsg);
            foreach (Item item in itemlistnew)
            {
                ItemUpdatePrice(item.OuterId, ref errmsg);
            }
        }

        /// <summary>
        /// Takes every found item of the style that is not already INSTOCK off sale. The status
        /// check ignores case. errmsg is local, so lookup and delisting errors reach only the log
        /// and mail.
        /// </summary>
        public void iteminstock(string style)
        {
            string errmsg = "";
            List<Item> additemlist = GetSearchItem(style, ref errmsg);
            if (!string.IsNullOrEmpty(style) && additemlist != null)
            {
                if (additemlist.Count > 0)
                {
                    foreach (Item item in additemlist)
                    {
                        if (item.ApproveStatus.ToUpper() != "INSTOCK")
                        {
                            // The style is passed as the OuterID, so logs and mails for every item
                            // of the style show the style id.
                            itemDelisting(item.NumIid, style, ref errmsg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delists one item by its numeric id. The OuterID argument is used only in log and mail
        /// text.
        /// </summary>
        public void itemDelisting(long IID, string OuterID, ref string errmsg)
        {
            string strmsg = string.Empty;

            try
            {
                ItemUpdateDelistingRequest item = new ItemUpdateDelistingRequest();
                item.NumIid = IID;
                // The four trailing arguments are sent as empty strings.
                ItemUpdateDelistingResponse result = TaobaoClient.Instance.SyncClient.ItemUpdateDelistingExecute(item, TALRIBEXSetting.UNION_MALL_NAME, "", "", "", "");
               
                if (result.IsError)
                {
                    this.Log("Taobao itemDelisting error msg:" + result.ErrMsg + "; error code: " + result.ErrCode, "F");
                    if (result.SubErrMsg != null && !errmsg.Contains(result.SubErrMsg))
                        errmsg = errmsg + result.SubErrMsg + " ";
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        System.Text.StringBuilder str = new System.Text.StringBuilder();
                        str.AppendLine("<span>TALRIBEX 运行 ItemUpdateDelistingResponse时出错:");
                        str.AppendLine("</br>");
                        str.AppendLine("出错信息:" + result.SubErrMsg);
                        str.AppendLine("</br>");
                        str.AppendLine("详细参数: ");
                        str.AppendLine("</br>");
                        str.AppendLine("商品SKU= " + OuterID);
                        str.AppendLine("</br>");
                        str.AppendLine("商品IID= " + item.NumIid);
                        str.AppendLine("</br>");
                        str.AppendLine("操作人:" + Environment.UserName);
                        str.AppendLine("</br>");
                        str.AppendLine("操作机号:" + Environment.MachineName);
                        str.AppendLine("</br>");
                        str.AppendLine("</span>");

                        this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行 ItemUpdateDelistingResponse时出错", str.ToString());

                    }
                }
                else
                {
                    // Unlike the error paths, the success notice is mailed every time, without
                    // checking SendEmailStat, and is also logged.
                    strmsg = OuterID + " 商品下架成功";
                    ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行 ItemUpdateDelistingResponse时成功", strmsg.ToString());
                    Log(strmsg);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the numeric IID rather than the OuterID.
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
                Log(IID + ex.Message, "F");
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    System.Text.StringBuilder str = new System.Text.StringBuilder();
                    str.AppendLine("<span>TALRIBEX 运行 ItemUpdateDelistingResponse时出错:");
                    str.AppendLine("</br>");
                    str.AppendLine("出错信息:" + ex.Message);
                    str.AppendLine("</br>");
                    str.AppendLine("详细参数: ");
                    str.AppendLine("</br>");
                    str.AppendLine("商品SKU= " + OuterID);
                    str.AppendLine("</br>");
                    str.AppendLine("商品IID= " + IID);
                    str.AppendLine("</br>");
                    str.AppendLine("操作人:" + Environment.UserName);
                    str.AppendLine("</br>");
                    str.AppendLine("操作机号:" + Environment.MachineName);
                    str.AppendLine("</br>");
                    str.AppendLine("</span>");
                    this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行 ItemUpdateDelistingResponse时出错", str.ToString());

                }
            }
        }

        /// <summary>
        /// Puts every found INSTOCK item of the style back on sale. The quantity passed is the
        /// total of its SKU quantities.
        /// </summary>
        public void itemonsale(string style)
        {
            string errmsg = "";
            List<Item> additemlist = GetSearchItem(style, ref errmsg);
            if (!string.IsNullOrEmpty(style) && additemlist != null)
            {
                if (additemlist.Count > 0)
                {
                    foreach (Item item in additemlist)
                    {
                        if (item.ApproveStatus.ToUpper() == "INSTOCK")
                        {
                            int styleqty = 0;
                            // A null Skus list leaves styleqty at 0. Example: SKU quantities 3, 5
                            // and 0 give 8.
                            for (int j = 0; item.Skus != null && j < item.Skus.Count; j++)
                            {
                                // The quantity goes through text and int.Parse, so a total or
                                // single quantity beyond the int range throws.
                                styleqty = styleqty + int.Parse(item.Skus[j].Quantity.ToString());
                            }
                            ItemListing(item.NumIid, styleqty, style, ref errmsg);
                        }
                    }
                }
            }
        }        
    }
}
