/*
 * Pushes listing changes for one mall's products to Taobao through the shared sync client: who
 * pays freight and which postage template applies, the member-discount flag, recomputed item and
 * SKU prices, and moving items off sale or back on sale. The public style-level methods look up
 * the style's platform items with GetSearchItem and then call a per-item method for each one. Each
 * per-item method fills an ItemUpdateRequest or passes raw values to the client, and sends unset
 * fields as "" or 0. Failures are logged, their messages are appended once to the caller's shared
 * errmsg, and an HTML mail goes out when the AppSettings key SendEmailStat is "Y".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;

using UnionMallBll;
using UnionMallEntity;

using TORSALIASetting = UnionMallSync.TORSALIA.TBULSetting;
namespace UnionMallSync.TORSALIA
{
    public partial class TBULProduct : Handler,ISyncProduct
    {
        #region 更新运费模板

        /// <summary>
        /// Sets who pays freight for one platform item and can also set a new title. A postage
        /// template is sent only when the buyer pays. Returns an empty string when the call
        /// completes, even if the platform reports an error. Only a thrown exception makes it
        /// return that exception's message. Errors reach the caller through the ref errmsg, which
        /// must be non-null because Contains is called on it.
        /// </summary>
        public string SkuFreeShip(long IID, string freight_payer, long postage_id, string OutID, string Title, ref string errmsg)
        {
            string str = string.Empty;

            ItemUpdateRequest request = new ItemUpdateRequest();
            request.NumIid = IID;
            request.FreightPayer = freight_payer;
            // An empty Title leaves request.Title null, so it is sent as "" below.
            if (Title != string.Empty)
                request.Title = Title;
            // When the seller pays, PostageId stays unset and is sent as 0, so no template is
            // attached.
            if (freight_payer != "seller")////当设置为非店家承担时才设置邮费模版
            {
                request.PostageId = postage_id;
            }

            try
            {
                // Every field this method did not set goes out as "" or 0. The freight payer is
                // mapped case-insensitively: "buyer" becomes enum value 1, and anything else,
                // including "seller", becomes 0. Approval status ALL, stuff status NEW and the
                // mall name are fixed arguments.
                ItemUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(request.NumIid.Value, request.Title == null ? "" : request.Title, request.Price == null ? "" : request.Price, request.SkuQuantities == null ? "" : request.SkuQuantities, request.SkuPrices == null ? "" : request.SkuPrices, request.SkuProperties == null ? "" : request.SkuProperties, request.SkuOuterIds == null ? "" : request.SkuOuterIds, request.Props == null ? "" : request.Props, request.InputStr == null ? "" : request.InputStr, request.InputPids == null ? "" : request.InputPids, request.PropertyAlias == null ? "" : request.PropertyAlias, request.ChangeProp == null ? "" : request.ChangeProp, request.Desc == null ? "" : request.Desc, !request.HasDiscount.HasValue ? "" : request.HasDiscount.Value.ToString(), request.IsOffline == null ? "" : request.IsOffline, (tmallsync.Freight_Payer)(request.FreightPayer.ToUpper() == "BUYER" ? 1 : 0), tmallsync.Approve_Status.ALL, !request.PostageId.HasValue ? 0 : request.PostageId.Value, request.SellPoint == null ? "" : request.SellPoint, request.DescModules == null ? "" : request.DescModules, request.Barcode == null ? "" : request.Barcode, request.SkuBarcode == null ? "" : request.SkuBarcode, !request.SubStock.HasValue ? 0 : request.SubStock.Value, !request.HasWarranty.HasValue ? "" : request.HasWarranty.Value.ToString(), !request.HasInvoice.HasValue ? "" : request.HasInvoice.Value.ToString(), !request.ValidThru.HasValue ? 0 : request.ValidThru.Value, request.SellerCids == null ? "" : request.SellerCids, tmallsync.Stuff_Status.NEW, request.LocationState == null ? "" : request.LocationState, request.LocationCity == null ? "" : request.LocationCity, TORSALIASetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    this.Log("Taobao SkuFreeShip error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // Appends the sub-error only if errmsg does not already contain it. This way
                    // repeated failures across many items add each distinct message once,
                    // separated by spaces.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";

                    #region 发送邮件
                    // A missing key reads as null and is not equal to "Y", so no mail is sent
                    // unless the setting is present and exactly "Y".
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sbMsg = new StringBuilder();
                        sbMsg.AppendLine("<span>TORSALIA 运行SkuFreeShip方法时出错:" + "");
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("出错信息:" + response.SubErrMsg);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("详细参数: ");
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("商品SKU= " + request.OuterId);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("商品Iid= " + request.NumIid);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("邮费支付方: " + request.FreightPayer);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("操作人:" + System.Environment.UserName);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("操作机号:" + System.Environment.MachineName);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("</span>");

                        // The From, To and CC arguments are the role lists "F", "T" and "C" looked
                        // up for this mall's id.
                        ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                            Tools.Instance.GetEmailRole(
                            TORSALIASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"), "TORSALIA 运行SkuFreeShip方法时出错", sbMsg.ToString());
                    }

                    #endregion

                }
            }
            catch (Exception ex)
            {
                // Exceptions follow the same rule of adding a message only once. The message is
                // also returned and logged together with the item's outer id.
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                str = ex.Message.ToString();
                this.Log("运费修改失败" + OutID + ex.Message, "F");
            }
            return str;
        }
        #endregion 更新运费模板

        #region 更新单品运费
        /// <summary>
        /// Applies one freight rule to every platform item of a style. freeShipping true makes the
        /// seller pay and sends no template. false makes the buyer pay, using the configured
        /// PostageID. SkuFreeShip return values are ignored, so failures surface only through
        /// errmsg and the log.
        /// </summary>
        public void UpdateShipping(string styleID, bool freeShipping, ref string errmsg)
        {
            //选出该款式的天猫款号ID
            List<Item> itemList = this.GetSearchItem(styleID, ref errmsg);
            #region 更新该款运费信息
            // GetSearchItem has already run by this point, even when styleID is empty. The check
            // only decides whether to loop or to log.
            if (!string.IsNullOrEmpty(styleID) && itemList != null)
            {
                if (itemList.Count > 0)
                {
                    // Example: freeShipping = true gives "seller". SkuFreeShip then skips
                    // PostageId, and the payer maps to enum value 0.
                    string freight_payer = freeShipping ? "seller" : "buyer";
                    foreach (Item item in itemList)
                    {
                        //运费更新
                        this.SkuFreeShip(item.NumIid, freight_payer, TORSALIASetting.PostageID, item.OuterId, string.Empty, ref errmsg);
                    }
                }
                else
                {
                    // An empty result and a null or empty style both log the same "not listed"
                    // message.
                    this.Log(styleID + "在" + TORSALIASetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                this.Log(styleID + "在" + TORSALIASetting.UNION_MALL_NAME + "没有上款", "F");
            }
            #endregion
        }
        #endregion 更新单品运费

        #region 更新单品会员打折
        /// <summary>
        /// 更新单品会员打折
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="discount"></param>
        public void Updatediscount(string styleID, bool discount, ref string errmsg)
        {
            //选出该款式的TBSTYLND
            List<Item> itemList = this.GetSearchItem(styleID, ref errmsg);
            #region 更新该款折扣信息
            // Same guard as UpdateShipping. A null item list or an empty style is logged as not
            // listed, and no update is sent.
            if (!string.IsNullOrEmpty(styleID) && itemList != null)
            {
                if (itemList.Count > 0)
                {
                    foreach (Item item in itemList)
                    {
                        // One update per platform item, all sharing the caller's errmsg
                        // accumulator.
                        this.HaveDiscount(item.NumIid, discount, item.OuterId, ref errmsg);
                    }
                }
                else
                {
                    this.Log(styleID + "在" + TORSALIASetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                this.Log(styleID + "在" + TORSALIASetting.UNION_MALL_NAME + "没有上款", "F");
            }
            #endregion
        }
        #endregion 更新单品会员打折

        #region 设置会员折扣
        /// <summary>
        /// 设置会员折扣
        /// </summary>
        /// <param name="IID"></param>
        /// <returns></returns>
        public string HaveDiscount(long IID, bool discount, string OutID, ref string errmsg)
        {
            // Only the item id and the discount flag are set. Every other field is sent as "" or 0
            // so that only the discount setting is targeted.
            string str = string.Empty;
            ItemUpdateRequest request = new ItemUpdateRequest();
            request.NumIid = IID;
            request.HasDiscount = discount;
            try
            {
                // The flag travels as bool.ToString(), that is "True" or "False". FreightPayer is
                // never set here, so it maps to enum value 2 rather than 0 or 1. Stuff status is
                // EMPTY here, while SkuFreeShip sends NEW.
                ItemUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(request.NumIid.Value, request.Title == null ? "" : request.Title, request.Price == null ? "" : request.Price, request.SkuQuantities == null ? "" : request.SkuQuantities, request.SkuPrices == null ? "" : request.SkuPrices, request.SkuProperties == null ? "" : request.SkuProperties, request.SkuOuterIds == null ? "" : request.SkuOuterIds, request.Props == null ? "" : request.Props, request.InputStr == null ? "" : request.InputStr, request.InputPids == null ? "" : request.InputPids, request.PropertyAlias == null ? "" : request.PropertyAlias, request.ChangeProp == null ? "" : request.ChangeProp, request.Desc == null ? "" : request.Desc, !request.HasDiscount.HasValue ? "" : request.HasDiscount.Value.ToString(), request.IsOffline == null ? "" : request.IsOffline, (tmallsync.Freight_Payer)(request.FreightPayer == null ? 2 : request.FreightPayer.ToUpper() == "BUYER" ? 1 : 0), tmallsync.Approve_Status.ALL, !request.PostageId.HasValue ? 0 : request.PostageId.Value, request.SellPoint == null ? "" : request.SellPoint, request.DescModules == null ? "" : request.DescModules, request.Barcode == null ? "" : request.Barcode, request.SkuBarcode == null ? "" : request.SkuBarcode, !request.SubStock.HasValue ? 0 : request.SubStock.Value, !request.HasWarranty.HasValue ? "" : request.HasWarranty.Value.ToString(), !request.HasInvoice.HasValue ? "" : request.HasInvoice.Value.ToString(), !request.ValidThru.HasValue ? 0 : request.ValidThru.Value, request.SellerCids == null ? "" : request.SellerCids, tmallsync.Stuff_Status.EMPTY, request.LocationState == null ? "" : request.LocationState, request.LocationCity == null ? "" : request.LocationCity,TORSALIASetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    this.Log("Taobao SkuFreeShip error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // Same accumulate-once rule for sub-errors as in SkuFreeShip.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";

                    #region 发送邮件
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sbMsg = new StringBuilder();
                        sbMsg.AppendLine("<span>TORSALIA 运行HaveDiscount方法时出错:" + "");
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("出错信息:" + response.SubErrMsg);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("详细参数: ");
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("商品SKU= " + request.OuterId);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("商品Iid= " + request.NumIid);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("邮费支付方: " + request.FreightPayer);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("操作人:" + System.Environment.UserName);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("操作机号:" + System.Environment.MachineName);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("</span>");

                        ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                         Tools.Instance.GetEmailRole(
                         TORSALIASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"), "TORSALIA 运行SkuFreeShip方法时出错", sbMsg.ToString());
                    }

                    #endregion

                }
            }
            catch (Exception ex)
            {
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                str = ex.Message.ToString();
                this.Log("设置会员折扣失败" + OutID + ex.Message, "F");
            }
            return str;
        }
        #endregion 设置会员折扣

        #region 更新所有在售商品运费
        /// <summary>
        /// Switches every on-sale item to buyer-paid freight with the configured postage template.
        /// The returned text reports success whenever the item list was fetched. Per-item failures
        /// show only in errmsg and the log, because SkuFreeShip catches its own exceptions.
        /// </summary>
        public string UpdateOnSaleShipping(ref string errmsg)
        {
            string msg = string.Empty;
            try
            {
                List<Item> items = GetOnSaleItems(ref errmsg);
                // An empty on-sale list skips the loop but still reaches the success message
                // below.
                if (items.Count > 0)
                {
                    List<Item> goodsOnSaleItems = items;
                    #region 更新该款运费信息

                    foreach (Item item in goodsOnSaleItems)
                    {
                        // Wraps each item separately so one exception cannot stop the remaining
                        // items from being updated.
                        try
                        {
                            //运费更新
                            SkuFreeShip(item.NumIid, "buyer", TORSALIASetting.PostageID, item.OuterId, string.Empty,  ref errmsg);
                        }
                        catch (Exception ex)
                        {
                            this.Log(item.OuterId + ex.Message, "F");
                        }
                    }
                    #endregion
                }
                msg = "全场收取运费更新成功";
            }
            catch (Exception ex)
            {
                // Reached when fetching the on-sale list fails. The message is returned in place
                // of the success text.
                msg = ex.Message;
                this.Log("全场收取运费" + msg, "F");
            }
            return msg;
        }
        #endregion 更新所有在售状态商品运费

        #region 更新单品价格
        /// <summary>
        /// Recomputes and pushes prices for every platform item of a style. The style may carry
        /// split properties: a source style, an optional display style and a fixed default price.
        /// If so, every SKU gets that fixed price. Otherwise each SKU's own price is looked up. The
        /// item price becomes the lowest SKU price, and the old price text in the description is
        /// rewritten to match.
        /// </summary>
        public void ItemUpdatePrice(string styleID, ref string errmsg)
        {
            string sourcestyle = string.Empty, oristyle = string.Empty, fakestyle=string.Empty,changeprops="";
            decimal defaultprice = 0;
            // A non-null dictionary marks a split style. Its source style, trimmed display style
            // and decimal default price are read by key.
            IDictionary dic = UMProductBLL.Instance.GetSplitStyleProperty(TORSALIASetting.UNION_MALL_ID, styleID);
            if (dic != null)
            {
                sourcestyle = styleID;
                oristyle = (string)dic["sourcestyle"];
                fakestyle = (dic["fakestyle"] as string).Trim();
                defaultprice = (decimal)dic["defaultprice"];
            }
            else
            {
                oristyle = styleID;
            }
            // The display style wins when it is non-empty. stylep is used only to fetch the style
            // price when no default price is known.
            string stylep = string.IsNullOrEmpty(fakestyle) ? oristyle : fakestyle;
            // A style flagged for "updateprice" is skipped. Note that errmsg is replaced here
            // rather than appended to.
            if (UMProductBLL.Instance.GetUploadStat(TORSALIASetting.UNION_MALL_ID, "updateprice", styleID))
            {
                errmsg = styleID + "已设置不能更新价格";
                return;
            }
            //选出该款式的TBSTYLND
            List<Item> itemList = this.GetSearchItem(styleID, ref errmsg);
            #region 更新该款价格信息
            if (!string.IsNullOrEmpty(styleID) && itemList != null)
            {
                if (itemList.Count > 0)
                {
                    #region 更新该款式所以未卖完的Skun数量和款号
                    foreach (Item item in itemList)
                    {
                        long numIid;
                        string outerId;
                        string title;
                        string price;
                        string inputpids,inputstr,props,propalias;
                        decimal maxprice;
                        string skuPrices  = string.Empty;                      
                        string skuProps = string.Empty;
                        string skuOuterIds = string.Empty;
                        string skuQtys = string.Empty;
                        
                        numIid = item.NumIid;
                        outerId = item.OuterId;
                        title = item.Title;
                        inputstr = item.InputStr;
                        inputpids = item.InputPids;
                        propalias = item.PropertyAlias;
                        props = item.Props;
                        // The item's current price, read as text from the platform, is kept to
                        // find and replace that amount in the description.
                        maxprice = decimal.Parse(item.Price);
                        
                        // defaultprice is declared outside the item loop. Once it is fetched or
                        // lowered, it carries over to later items of the same style instead of
                        // being looked up again.
                        if (defaultprice == 0)
                        {
                            defaultprice = UMProductBLL.Instance.GetstylePrice(TORSALIASetting.UNION_MALL_ID, stylep);
                        }

                        string description = item.Desc;
                        decimal currprice;
                        List<Sku> skuls = item.Skus;
                        for (int j = 0; j < skuls.Count; j++)
                        {
                            string skunbcode = string.Empty;
                            skunbcode = skuls[j].OuterId;
                            #region 判断最大价格
                            // Split styles with a positive default price put that price on every
                            // SKU. Otherwise the SKU's price is looked up by its outer id with the
                            // "CN" argument.
                            if (dic != null && defaultprice > 0)
                            {
                                currprice = defaultprice;
                            }
                            else
                            {
                                currprice = UMProductBLL.Instance.GetSkunPrice(TORSALIASetting.UNION_MALL_ID, skunbcode, "CN");
                            }
                            #endregion
                            // Keeps the minimum, which becomes the item price. Example: start at
                            // 199 with SKU prices 189 and 209. The first SKU lowers it to 189, the
                            // second leaves it there. The item is sent as "189.00" with skuPrices
                            // "189.00,209.00".
                            if (defaultprice > currprice)
                                defaultprice = currprice;
                            // All SKUs except the last get a trailing comma, so the four lists
                            // stay aligned position by position. An item with no SKUs sends four
                            // empty strings.
                            if (j < skuls.Count - 1)
                            {
                                skuPrices = skuPrices + String.Format("{0:f2}", currprice) + ",";
                                skuProps = skuProps + skuls[j].Properties + ",";
                                skuOuterIds = skuOuterIds + skuls[j].OuterId + ",";
                                skuQtys = skuQtys + skuls[j].Quantity.ToString() + ",";
                            }
                            else
                            {
                                skuPrices = skuPrices + String.Format("{0:f2}", currprice);
                                skuProps = skuProps + skuls[j].Properties;
                                skuOuterIds = skuOuterIds + skuls[j].OuterId;
                                skuQtys = skuQtys + skuls[j].Quantity.ToString();
                            }
                        }

                        // Example: a description containing "219.00" with an old price of 219 and
                        // a new price of 189 becomes "189.00". Only exact matches of the formatted
                        // old price are changed.
                        description = description.Replace(maxprice.ToString("F2"), defaultprice.ToString("F2"));
                        // changeprops stays "" for every item, so no property-change string is
                        // sent.
                        ItemUpdate(numIid, outerId, title, string.Format("{0:f2}", defaultprice), skuQtys,
                            skuPrices, skuProps, props, inputstr, inputpids, propalias, skuOuterIds, 
                            description, ref errmsg,changeprops);
                    }
                    #endregion
                }
                else
                {
                    this.Log(styleID + "在" + TORSALIASetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                this.Log(styleID + "在" + TORSALIASetting.UNION_MALL_NAME + "没有上款", "F");
            }
            #endregion
        }

        /// <summary>
        /// Sends a full item update: price, SKU quantities, prices, properties and outer ids, plus
        /// properties, aliases and description. It returns true only when the platform reports no
        /// error. The client call takes the raw arguments. The request object built here supplies
        /// the values shown in the error mail.
        /// </summary>
        public bool ItemUpdate(long IID, string OutID, string Title, string price, string skuQutys, string skuPrices,
            string skuProps, string props, string inputstr, string inputpids, 
            string propertyalias, string outids, string desc,ref string errmsg,string changeprops="")
        {
            bool issuccess = false;
            int len = 0;
            ItemUpdateRequest request = new ItemUpdateRequest();
            request.NumIid = IID;
            request.Price = price;
            request.SkuPrices = skuPrices;
            request.SkuQuantities = skuQutys;
            request.SkuProperties = skuProps;
            request.Props = props;
            request.InputStr = inputstr;
            request.InputPids = inputpids;
            request.PropertyAlias = propertyalias;
            request.ChangeProp = changeprops;
            request.SkuOuterIds = outids;
            request.HasDiscount = false;
            // An empty title is sent unchanged. Otherwise the quote entities &quot;, &ldquo; and
            // &rdquo; become plain double quotes before the call below, which receives the
            // rewritten Title.
            if (Title != string.Empty)
            {
                Title = Title.Replace("&quot;", "\"");
                Title = Title.Replace("&ldquo;", "\"");
                Title = Title.Replace("&rdquo;", "\"");
                request.Title = Title;
            }
            len = request.PropertyAlias == null ? 0 : request.PropertyAlias.Length;
            try
            {
                ItemUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemUpdateOldExecute(IID, OutID, Title, price, skuQutys, skuPrices, skuProps, props, inputstr, inputpids, propertyalias, outids, desc,changeprops, TORSALIASetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    this.Log("Taobao ItemUpdate error msg:" + response.ErrMsg + (response.SubErrMsg ?? string.Empty) + "; error code: " + response.ErrCode, "F");
                    // A new sub-error is appended. If the sub-error is null or already present,
                    // the top-level ErrMsg is appended instead, without the duplicate check.
                    if ( response.SubErrMsg !=null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";
                    else errmsg = errmsg + response.ErrMsg + " ";
                    #region 发送邮件
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sbMsg = new StringBuilder();
                        sbMsg.AppendLine("<span>TORSALIA 运行ItemUpdate方法时出错:" + "");
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("出错信息:" + response.SubErrMsg);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("详细参数: ");
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("商品IID= " + request.NumIid);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("商品OuterId= " + OutID);
                        sbMsg.AppendLine("</br>");

                        // Adds a hint about incomplete SKU outer ids when the joined id list is
                        // null or shorter than 15 characters.
                        if (outids == null || outids.Length < 15)
                        {
                            sbMsg.AppendLine("</br>");
                            sbMsg.AppendLine("TIPS: 该款式Skun的商家编码没有填写完整，请将其补完");
                            sbMsg.AppendLine("</br>");
                        }
                        // Each hint is chosen by matching a fixed phrase inside the platform's
                        // sub-error text.
                        if (response.SubErrMsg.Contains("宝贝销售属性出错（销售属性和商品属性不一致）"))
                        {
                            sbMsg.AppendLine("</br>");
                            sbMsg.AppendLine("TIPS: 该款式在EO中的扩展属性未勾选完整");
                            sbMsg.AppendLine("</br>");
                        }
                        if (response.SubErrMsg.Contains("传入的sku价格不合法"))
                        {
                            sbMsg.AppendLine("</br>");
                            sbMsg.AppendLine("TIPS:请按照esstps表中的价格统一该款式在TBUL上每个Skun的价格");
                            sbMsg.AppendLine("</br>");
                        }
                        // For the alias-length error, the mail includes the alias text and its
                        // Length. This is a character count, even though the label says bytes.
                        if (response.SubErrMsg.Contains("别名超过长度限制（总长度不能超过512字节）"))
                        {
                            sbMsg.AppendLine("</br>");
                            sbMsg.AppendLine("商品属性别名： " + request.PropertyAlias);
                            sbMsg.AppendLine("</br>");
                            sbMsg.AppendLine("商品属性别名总长度= " + request.PropertyAlias.Length + "字节");
                            sbMsg.AppendLine("</br>");
                        }
                        sbMsg.AppendLine("操作人: " + System.Environment.UserName);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("操作机号: " + System.Environment.MachineName);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                          Tools.Instance.GetEmailRole(
                          TORSALIASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"), "TORSALIA 运行ItemUpdate方法时出错", sbMsg.ToString());

                    }


                    #endregion

                }
                else
                {
                    // On success, logs the SKU ids and quantities that were sent, then marks the
                    // update as successful.
                    this.Log("sku " + outids + "数量 " + skuQutys, "");
                    issuccess = true;
                    // The description is followed up by a separate call keyed by the outer id, but
                    // only when a non-empty description was passed.
                    if (desc != string.Empty)
                    {
                        TmallItemUpdateDesc(OutID, ref errmsg);
                    }
                }
            }
            catch (Exception ex)
            {
                #region 发送邮件
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sbMsg = new StringBuilder();
                    sbMsg.AppendLine("<span>TORSALIA 运行ItemUpdate方法时出错:" + "");
                    sbMsg.AppendLine("</br>");
                    sbMsg.AppendLine("出错信息:" + ex.Message);
                    sbMsg.AppendLine("</br>");
                    sbMsg.AppendLine("详细参数: ");
                    sbMsg.AppendLine("</br>");
                    sbMsg.AppendLine("商品IID= " + request.NumIid);
                    sbMsg.AppendLine("</br>");
                    sbMsg.AppendLine("商品OuterId= " + OutID);
                    sbMsg.AppendLine("</br>");
                    sbMsg.AppendLine("操作人: " + System.Environment.UserName);
                    sbMsg.AppendLine("</br>");
                    sbMsg.AppendLine("操作机号: " + System.Environment.MachineName);
                    sbMsg.AppendLine("</br>");
                    sbMsg.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                      Tools.Instance.GetEmailRole(
                      TORSALIASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"), "TORSALIA 运行ItemUpdate方法时出错", sbMsg.ToString());

                }
                // The exception path sends the mail first and then adds the message to errmsg
                // once.
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";

                #endregion
                this.Log(OutID + "-props" + props + "-inputstr" + inputstr + "-inputpids" + inputpids + "-propalias" + propertyalias + ex.Message, "F");
                issuccess = false;
            }
            // Runs only after a successful update. It calls the SDK's on-hand movement cancel for
            // this mall's channel, using OutID as the style.
            if (issuccess)
            {
                TSDK.UMSDKClient.CancelOnhandMovementByStyle(TORSALIASetting.UNION_MALL_CHANNELID, OutID);
            }
            return issuccess;
        }

        /// <summary>
        /// Reprices every on-sale item and then every inventory item, treating each item's OuterId
        /// as a style id. A style flagged against price updates replaces the accumulated errmsg
        /// with its own message.
        /// </summary>
        private void ItemUpdatePriceAll(ref string errmsg)
        {
            List<Item> EOListAll = this.GetOnSaleItems(ref errmsg);
            foreach (Item EO in EOListAll)
            {
                this.ItemUpdatePrice(EO.OuterId, ref errmsg);
            }
            List<Item> EOListInventory = this.GetInventoryItems(ref errmsg);
            foreach (Item EOInventory in EOListInventory)
            {
                this.ItemUpdatePrice(EOInventory.OuterId, ref errmsg);
            }
        }

        #endregion 更新单品价格    
        #region 上架

        #region 上架下架方法
        /// <summary>
        /// Takes every item of the style that is not already in the warehouse and calls the
        /// delisting method, so it goes off sale. The case of ApproveStatus is ignored. Errors go
        /// into a local errmsg that is discarded when the method returns.
        /// </summary>
        public void iteminstock(string style)
        {
            string errmsg = "";
            List<Item> itemList = this.GetSearchItem(style, ref errmsg);
            #region 更新所有分销款的所有商品
            if (!string.IsNullOrEmpty(style) && itemList != null)
            {
                if (itemList.Count > 0)
                {
                    foreach (Item item in itemList)
                    {
                        // Items already "INSTOCK" are skipped, so running this twice sends no
                        // second delisting.
                        if (item.ApproveStatus.ToUpper() != "INSTOCK")
                        {
                            this.itemDelisting(item.NumIid, style, ref errmsg);
                        }
                    }
                }
            }
            #endregion
        }

        //下架单品
        public void itemDelisting(long IID, string OuterID, ref string errmsg)
        {
            string str = string.Empty;
            try
            {
                ItemUpdateDelistingRequest request = new ItemUpdateDelistingRequest();
                request.NumIid = IID;
                // Delists by item id only. The mall name is passed with four empty string
                // arguments.
                ItemUpdateDelistingResponse response = TaobaoClient.Instance.SyncClient.ItemUpdateDelistingExecute(request, TORSALIASetting.UNION_MALL_NAME, "", "", "", "");
                if (response.IsError)
                {
                    this.Log("Taobao itemDelisting error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // Same accumulate-once rule for sub-errors as the update methods.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";

                    #region 发送邮件
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sbMsg = new StringBuilder();
                        sbMsg.AppendLine("<span>TORSALIA 运行 ItemUpdateDelistingResponse时出错:" + "");
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("出错信息:" + response.SubErrMsg);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("详细参数: ");
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("商品SKU= " + OuterID);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("商品IID= " + request.NumIid);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("操作人:" + System.Environment.UserName);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("操作机号:" + System.Environment.MachineName);
                        sbMsg.AppendLine("</br>");
                        sbMsg.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                          Tools.Instance.GetEmailRole(
                          TORSALIASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"), "TORSALIA 运行 ItemUpdateDelistingResponse时出错", sbMsg.ToString());
                    }
                    #endregion
                }
                else
                {
                    str = OuterID + " 商品下架成功";
                    // Success also sends a mail, whatever SendEmailStat says, and then writes a
                    // log entry without the "F" flag.
                    ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                          Tools.Instance.GetEmailRole(
                          TORSALIASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"), "TORSALIA 运行 ItemUpdateDelistingResponse时成功", str.ToString());
                    this.Log(str);
                }
            }
            catch (Exception ex)
            {
                // An exception is added to errmsg, logged with the item id and, if enabled,
                // mailed.
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                this.Log(IID + ex.Message, "F");
                #region 发送邮件
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sbMsg = new StringBuilder();
                    sbMsg.AppendLine("<span>TORSALIA 运行 ItemUpdateDelistingResponse时出错:" + "");
                    sbMsg.AppendLine("</br>");
                    sbMsg.AppendLine("出错信息:" + ex.Message);
                    sbMsg.AppendLine("</br>");
                    sbMsg.AppendLine("详细参数: ");
                    sbMsg.AppendLine("</br>");
                    sbMsg.AppendLine("商品SKU= " + OuterID);
                    sbMsg.AppendLine("</br>");
                    sbMsg.AppendLine("商品IID= " + IID);
                    sbMsg.AppendLine("</br>");
                    sbMsg.AppendLine("操作人:" + System.Environment.UserName);
                    sbMsg.AppendLine("</br>");
                    sbMsg.AppendLine("操作机号:" + System.Environment.MachineName);
                    sbMsg.AppendLine("</br>");
                    sbMsg.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"),
                      Tools.Instance.GetEmailRole(
                      TORSALIASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"), "TORSALIA 运行 ItemUpdateDelistingResponse时出错", sbMsg.ToString());
                }
                #endregion
            }
        }
        //上架单品
        public void itemonsale(string style)
        {
            string errmsg = "";
            List<Item> itemList = this.GetSearchItem(style, ref errmsg);
            #region 更新所有分销款的所有商品
            if (!string.IsNullOrEmpty(style) && itemList != null)
            {
                if (itemList.Count > 0)
                {
                    foreach (Item item in itemList)
                    {
                        // Only items currently "INSTOCK", compared without regard to case, are
                        // listed. Items already on sale are left alone.
                        if (item.ApproveStatus.ToUpper() == "INSTOCK")
                        {
                            int InventoryNum = 0;
                            // Example: SKU quantities 3, 0 and 5 give 8. A null Skus list gives 0.
                            for (int i = 0; item.Skus != null && i < item.Skus.Count; i++)
                            {
                                InventoryNum += int.Parse(item.Skus[i].Quantity.ToString());
                            }

                            // The errmsg filled by ItemListing is local and is dropped when this
                            // method returns.
                            ItemListing(item.NumIid, InventoryNum, style, ref errmsg);
                        }
                    }
                }
            }
            #endregion
        }
        #endregion
        #endregion 上架
    }
}
