/*
 * Pushes changes for a style's store items through the Top API: main image, freight payer and
 * postage, member discount, prices, and moving items between warehouse and sale. Public entry
 * points either search the items of one style with GetSearchItem or fetch the whole on-sale list.
 * They then loop over the items and call a per-item worker that sends one update. Workers report
 * problems by appending to the caller's ref errmsg string, skipping text it already contains,
 * logging with flag "F", and mailing a report when the SendEmailStat app setting is "Y". Split
 * styles take their source style, fake style, default color and price from a split-style row, and
 * style keys sent to the store are cut to 11 characters.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Web.Services;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using System.Linq;
using System.Collections;

using System.Linq.Expressions;
using UnionMallBll;
using System.Net.Mail;
namespace UnionMallSync.MIBERA
{
    public partial class MIBERAProduct : Handler, ISyncProduct
    {
        #region 更新主图  1条
        /// <summary>
        /// Re-uploads the main image of every store item of the style. An empty style, a null
        /// search result and an empty list all log the same "not listed" message and upload
        /// nothing.
        /// </summary>
        public void ItemMainPicUpdate(string styleID, ref string errmsg)
        {

            List<Item> item = GetSearchItem(styleID, ref errmsg, true);
            if (!String.IsNullOrEmpty(styleID) && item!=null)
            {
                if (item.Count > 0)
                {   string defaultcolr=string.Empty;
                    string fakestyleid = string.Empty;
                    string tempstyle = string.Empty;
                    string sourcestyle = string.Empty;
                    // A split-style row maps this style onto a source style and a fake style and
                    // may carry its own default color; without a row the style is its own source.
                    IDictionary splistyle = UMProductBLL.Instance.GetSplitStyleProperty(MIBERASetting.UNION_MALL_ID, styleID);
                    if (splistyle != null)
                    {
                        tempstyle = styleID;
                        sourcestyle = (string)splistyle["sourcestyle"];
                        // The fake style is trimmed because its length decides the 11-character
                        // cut at upload time; an empty value falls back to the source style two
                        // steps below.
                        fakestyleid = ((string)splistyle["fakestyle"]).Trim();
                        defaultcolr =(string) splistyle["defaultcolor"];
                    }
                    else
                    {
                        sourcestyle = styleID;
                    }
                    // Example: with no split row, style "ABC123" gives source and fake style
                    // "ABC123", so the upload key is the style itself.
                    fakestyleid = String.IsNullOrEmpty(fakestyleid) ? sourcestyle : fakestyleid;
                    foreach (Item item1 in item)
                    {
                        long IIDstr;
                        IIDstr = item1.NumIid;
                        // The color is resolved once and reused for later items: the split-row
                        // color first, then the style's "UpdateImage" setting, then the style's
                        // default color.
                        if (String.IsNullOrEmpty(defaultcolr)) defaultcolr = UMProductBLL.Instance.GetStyleSetting(MIBERASetting.UNION_MALL_ID, styleID, "UpdateImage");
                        if (String.IsNullOrEmpty(defaultcolr)) defaultcolr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                        
                        List<ItemImg> itemImgs = item1.ItemImgs;
                        // The image key is the first 11 characters of the fake style id, and a fake
                        // or source style id shorter than 11 characters is used whole. The last
                        // argument tells the upload whether this is a split style.
                        string ret = ItemImangeUpload(IIDstr, fakestyleid.Length > 11 ? fakestyleid.Substring(0,11) : fakestyleid, defaultcolr, 1, ref errmsg, splistyle != null);
                                
                    }
                }
                else
                {
                    Log(styleID + "在" + MIBERASetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                Log(styleID + "在" + MIBERASetting.UNION_MALL_NAME + "没有上款", "F");
            }
        }
        #endregion
        #region 单条 设置免运费
        /// <summary>
        /// Switches every on-sale item to seller-paid freight. A failing item is logged and the
        /// loop goes on, so the success text is returned even when some items failed; their
        /// messages are in errmsg. A failure fetching the list, including a null list whose Count
        /// throws, returns the exception message instead.
        /// </summary>
        public string UpdateOnSaleFreeShipping(ref string errmsg)
        {
            string ret = string.Empty;
            try
            {
                List<Item> item = GetOnSaleItems(ref errmsg);
                if (item.Count > 0)
                {
                    foreach (Item itemsingle in item)
                    {
                        try
                        {
                            // Postage 0 is passed because SkuFreeShip sends postage 0 for
                            // seller-paid freight whatever id it gets.
                            SkuFreeShip(itemsingle.NumIid, "seller", 0L, itemsingle.OuterId, string.Empty, ref errmsg);
                        }
                        catch (Exception ex)
                        {
                            Log(itemsingle.OuterId + ex.Message, "F");
                        }
                    }
                }
                ret = "全场免运费更新成功";
            }
            catch (Exception ex)
            {
                ret = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Sets who pays freight for one item through the half-update call keyed by its outer id.
        /// Returns an empty string when the call ran, even if the store reported an error, which
        /// then only lands in errmsg. Returns the exception message when it threw. errmsg must not
        /// be null, since Contains is called on it.
        /// </summary>
        public string SkuFreeShip(Int64 IID, string freight_payer, long postage_id, string OutID, string Title, ref string errmsg)
        {
            string ret = string.Empty;   
            // This request is never sent; it only supplies the item id and freight payer printed
            // in the error mail.
            ItemUpdateRequest req = new ItemUpdateRequest();
            req.NumIid = IID;
            req.FreightPayer = freight_payer;
            if (Title != string.Empty) req.Title = Title;
            if (freight_payer != "seller")
            {
                req.PostageId = postage_id;
            }
            
            try
            {
                Dictionary<string, object> para = new Dictionary<string, object>();
                // freight_payer is sent as "1" in every call. The freight_payer argument only
                // picks the postage_id: the given id for any payer other than "seller", 0 for
                // "seller".
                para.Add("freight_payer","1");
                if (freight_payer!="seller")
                {
                    para.Add("postage_id", postage_id);
                }
                else
                {
                    para.Add("postage_id",0L);
                }
                // Errmsg is shared instance state; clearing it first means the length check below
                // sees only what this half-update reported.
                Errmsg = string.Empty;
                TmallItemUpdateHalf(OutID,para, ref Errmsg);
                if (Errmsg.Length>0)
                {
                    Log("Taobao SkuFreeShip error msg:" + Errmsg, "F");

                    // Messages are merged by substring: if errmsg already holds "timeout " a new
                    // "timeout" is not added again.
                    if (!errmsg.Contains(Errmsg))
                        errmsg = errmsg + Errmsg + " ";
                    // The mail goes to the addresses returned for roles "F", "T" and "C" of this
                    // mall, with the item id, payer, user and machine name.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder strmsg = new StringBuilder();
                        strmsg.AppendLine("<span>MIBERA 运行SkuFreeShip方法时出错:");
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("出错信息:" + Errmsg);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("详细参数: ");
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("商品SKU= " + req.OuterId);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("商品Iid= " + req.NumIid);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("邮费支付方: " + req.FreightPayer);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("操作人:" + System.Environment.UserName);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("操作机号:" + System.Environment.MachineName);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("</span>");
                        
                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行SkuFreeShip方法时出错", strmsg.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
                ret = ex.Message.ToString();
                Log("运费修改失败" + OutID + ex.Message, "F");
            }
            return ret;
        }
        /// <summary>
        /// Sends a partial update of the item identified by the style key with the fields in para.
        /// Store errors are appended to errmsg and mailed when enabled. Exceptions from the client
        /// are not caught here and reach the caller; for SkuFreeShip that is its own catch.
        /// </summary>
        public void TmallItemUpdateHalf(string styleID,Dictionary<string, object> para,ref string errmsg)
        {
            // Keys longer than 11 characters are cut, e.g. "ABC12345678XY" becomes "ABC12345678",
            // the same cut used for image upload keys.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            Response res=_tmallitem.TmallItemUpdateHalf(styleID,para);
            if (res.IsError)
            {
                // When no sub-message is given, the top-level error message is copied into
                // SubErrMsg so the merge and the mail both have text.
                if (res.SubErrMsg == null) res.SubErrMsg = res.ErrMsg;
                if (!errmsg.Contains(res.SubErrMsg))
                    errmsg = errmsg + res.SubErrMsg + " ";
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder strmsg = new StringBuilder();
                    strmsg.AppendLine("<span>淘宝BSX 运行TmallItemUpdateHalf时出错:");
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("出错信息:" + res.SubErrMsg);
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("详细参数: StyleID=" + styleID);
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("操作人:" + System.Environment.UserName);
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("操作机号:" + System.Environment.MachineName);
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "淘宝BSX 运行TmallItemUpdateHalf方法时出错", strmsg.ToString());
                }
            }
        }
        /// <summary>
        /// Sets the freight payer for every store item of one style: true means seller-paid, false
        /// buyer-paid with the configured postage id. SkuFreeShip sends postage 0 in the seller
        /// case, so PostageID only matters when freeShipping is false.
        /// </summary>
        public void UpdateShipping(string styleID,bool freeShipping,ref string errmsg)
        {
            List<Item> item = GetSearchItem(styleID, ref errmsg, true);
            if (!String.IsNullOrEmpty(styleID) && item != null)
            {
                if (item.Count > 0)
                {
                    string freightpayer = freeShipping ? "seller" : "buyer";
                    foreach (Item itemsingle in item)
                    {
                        SkuFreeShip(itemsingle.NumIid, freightpayer, MIBERASetting.PostageID, itemsingle.OuterId,string.Empty, ref errmsg);
                    }
                }
                else
                {
                    Log(styleID + "在" + MIBERASetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                Log(styleID + "在" + MIBERASetting.UNION_MALL_NAME + "没有上款", "F");
            }
 
        }
        /// <summary>
        /// Turns the member-discount flag on or off for every store item of the style, one
        /// HaveDiscount call per item; missing items only produce a log line.
        /// </summary>
        public void Updatediscount(string styleID, bool discount, ref string errmsg)//单件打折设置
        {
            List<Item> item = GetSearchItem(styleID, ref errmsg, true);
            if (!String.IsNullOrEmpty(styleID) && item != null)
            {
                if (item.Count > 0)
                {
                    foreach (Item itemsingle in item)
                    {
                        HaveDiscount(itemsingle.NumIid, discount, itemsingle.OuterId, ref errmsg);
                    }
                }
                else
                {
                    Log(styleID + "在" + MIBERASetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                Log(styleID + "在" + MIBERASetting.UNION_MALL_NAME + "没有上款", "F");
            }
        }
        /// <summary>
        /// Sends a full item update in which only the item id and the discount flag are set on the
        /// request. Returns an empty string when the call ran, even after a store error, and the
        /// exception message when it threw.
        /// </summary>
        public string HaveDiscount(Int64 IID, bool discount, string OutID, ref string errmsg)
        {
            string ret = string.Empty;
            ItemUpdateRequest req = new ItemUpdateRequest();
            req.NumIid = IID;
            req.HasDiscount = discount;
            try
            {
                // Each request field is passed as its empty default when null: strings as "",
                // numbers as 0. FreightPayer maps null to Freight_Payer.ALL, "BUYER" in any case
                // to BUYER and any other value to SELLER. Approve status ALL and stuff status
                // EMPTY are fixed, and HasDiscount is sent as its bool text "True" or "False".
                ItemUpdateResponse reqd = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(req.NumIid.Value, req.Title==null?"":req.Title, req.Price==null?"":req.Price, req.SkuQuantities==null?"":req.SkuQuantities, req.SkuPrices==null?"":req.SkuPrices, req.SkuProperties==null?"":req.SkuProperties, req.SkuOuterIds == null ? "" : req.SkuOuterIds, req.Props==null?"":req.Props,
                   req.InputStr==null?"":req.InputStr, req.InputPids==null?"":req.InputPids, req.PropertyAlias==null?"":req.PropertyAlias, req.ChangeProp==null?"":req.ChangeProp, req.Desc==null?"":req.Desc, req.HasDiscount==null? "":req.HasDiscount.Value.ToString(), req.IsOffline==null?"":req.IsOffline,
                   req.FreightPayer == null ? UnionMallSync.tmallsync.Freight_Payer.ALL : req.FreightPayer.ToUpper() == "BUYER" ? tmallsync.Freight_Payer.BUYER : tmallsync.Freight_Payer.SELLER, tmallsync.Approve_Status.ALL, req.PostageId == null ? 0 : req.PostageId.Value, req.SellPoint == null ? "" : req.SellPoint, req.DescModules == null ? "" : req.DescModules, req.Barcode == null ? "" : req.Barcode,
                       req.SkuBarcode == null ? "" : req.SkuBarcode, req.SubStock == null ? 0 : req.SubStock.Value, req.HasWarranty == null ? "" : req.HasWarranty.Value.ToString(), req.HasInvoice == null ? "" : req.HasInvoice.Value.ToString(), req.ValidThru == null ? 0 : req.ValidThru.Value,
                       req.SellerCids == null ? "" : req.SellerCids, tmallsync.Stuff_Status.EMPTY, req.LocationState == null ? "" : req.LocationState, req.LocationCity == null ? "" : req.LocationCity, MIBERASetting.UNION_MALL_NAME);
                if (reqd.IsError)
                {
                    Log("Taobao SkuFreeShip error msg:" + reqd.ErrMsg + "; error code: " + reqd.ErrCode, "F");

                    // A store error without a sub-message is logged but adds nothing to errmsg.
                    if (reqd.SubErrMsg != null && !errmsg.Contains(reqd.SubErrMsg))
                        errmsg = errmsg + reqd.SubErrMsg + " ";
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder strmsg = new StringBuilder();
                        strmsg.AppendLine("<span>MIBERA 运行HaveDiscount方法时出错:");
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("出错信息:" + reqd.SubErrMsg);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("详细参数: ");
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("商品SKU= " + req.OuterId);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("商品Iid= " + req.NumIid);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("邮费支付方: " + req.FreightPayer);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("操作人:" + System.Environment.UserName);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("操作机号:" + System.Environment.MachineName);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("</span>");

                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行SkuFreeShip方法时出错", strmsg.ToString());
                    }
                }
            }
            catch (Exception ex)
            {

                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
                ret = ex.Message.ToString();
                Log("设置会员折扣失败" + OutID + ex.Message, "F");
            }
            return ret;
        }
        
        /// <summary>
        /// 全场收取运费
        /// </summary>
        public string UpdateOnSaleShipping(ref string errmsg)
        {
            // Same flow as UpdateOnSaleFreeShipping, but the buyer pays with the configured
            // postage id. Here a failure fetching the list is also logged before its message is
            // returned.
            string ret = string.Empty;
            try
            {
                List<Item> item = GetOnSaleItems(ref errmsg);
                if (item.Count > 0)
                {
                    foreach (Item itemsingle in item)
                    {
                        try
                        {
                            SkuFreeShip(itemsingle.NumIid, "buyer", MIBERASetting.PostageID, itemsingle.OuterId,string.Empty, ref errmsg);
                        }
                        catch (Exception ex)
                        {
                            Log(itemsingle.OuterId + ex.Message, "F");
                        }
                    }
                }
                ret = "全场收取运费更新成功";
            }
            catch (Exception ex)
            {
                ret = ex.Message;
                Log("全场收取运费" + ret, "F");
            }
            return ret;
        }
        #endregion

        #region 单条修改价格
        /// <summary>
        /// Reprices every store item of the style. The item price becomes the lowest of the style
        /// price and the SKU prices, and each SKU gets its own price. The old price text in the
        /// description is replaced by the new one. Styles flagged "updateprice" in the upload
        /// status are left alone.
        /// </summary>
        public void ItemUpdatePrice(string styleID, ref string errmsg)
        {
            string unitstyle = string.Empty;
            string sourcestyle = string.Empty;
            string fakestyleid = string.Empty;
            decimal oldprice;
            oldprice = 0;

            IDictionary splistyle = UMProductBLL.Instance.GetSplitStyleProperty(MIBERASetting.UNION_MALL_ID, styleID);
            if (splistyle != null)
            {

                unitstyle = styleID;
                sourcestyle = (string)splistyle["sourcestyle"];
                fakestyleid = ((string)splistyle["fakestyle"]).Trim();
                // A split style brings its own default price. Unboxing throws InvalidCastException
                // unless the stored value is a decimal, and a 0 here is later treated as not set.
                oldprice = (decimal)splistyle["defaultprice"];
            }
            else
            {
                sourcestyle = styleID;
                
            }
            fakestyleid = String.IsNullOrEmpty(fakestyleid) ? sourcestyle : fakestyleid;
            // When this returns true the style is not repriced. errmsg is assigned here, not
            // appended, so any earlier text in it is replaced by this message.
            if (UMProductBLL.Instance.GetUploadStat(MIBERASetting.UNION_MALL_ID, "updateprice", styleID))
            {
                errmsg = styleID + "已设置不能更新价格";

            }
            else
            {
                List<Item> item = GetSearchItem(styleID, ref errmsg, true);
                if (!String.IsNullOrEmpty(styleID) && item!=null)
                {
                    if (item.Count > 0)
                    {
                        foreach (Item itemsingle in item)
                        {
                            Int64 IIDstr;
                            string styles;
                            string styleID1;
                            string propertyalias;
                            string props;
                            decimal itemPrice;
                            string itemprice1 = string.Empty;
                            string itemprice2 = string.Empty;
                            string itemprice3 = string.Empty;
                            string itemprice4 = string.Empty;
                            styles = string.Empty;
                            styleID1 = string.Empty;
                            IIDstr = itemsingle.NumIid;
                            styles = itemsingle.OuterId;
                            styleID1 = itemsingle.Title;
                            string inputstr = itemsingle.InputStr;
                            string inputpids = itemsingle.InputPids;
                            propertyalias = itemsingle.PropertyAlias;
                            props = itemsingle.Props;
                            // The current item price must parse as a decimal; a FormatException is
                            // not caught here. The value is only used to find its text in the
                            // description.
                            itemPrice =decimal.Parse(itemsingle.Price);
                            // oldprice is declared outside the item loop, so once looked up and
                            // lowered it carries over to later items of the same style.
                            if (oldprice == decimal.Zero)
                            {
                                oldprice = UMProductBLL.Instance.GetstylePrice(MIBERASetting.UNION_MALL_ID, fakestyleid);
                            }
                            string itemdes = itemsingle.Desc;
                            decimal skunprice;
                            List<Sku> skuArr = itemsingle.Skus;
                            for (int count = 0; count < skuArr.Count; count++)
                            {
                                string skun;
                                skun = string.Empty;
                                skun = skuArr[count].OuterId;

                                
                                // Split styles with a positive default price give every SKU that
                                // price; other styles look up each SKU's own price for "CN".
                                if (splistyle != null && oldprice > 0)
                                {
                                    skunprice = oldprice;
                                }
                                else
                                {
                                    skunprice = UMProductBLL.Instance.GetSkunPrice(MIBERASetting.UNION_MALL_ID, skun, "CN");
                                }
                                // Running minimum: with a style price of 299.00 and SKU prices
                                // 279.00 and 259.00, oldprice ends at 259.00, which becomes the
                                // item price.
                                if (oldprice > skunprice) oldprice = skunprice;

                                // The four lists are built in parallel in SKU order and joined by
                                // commas, with none after the last. Two SKUs give prices
                                // "279.00,259.00", with their properties, outer ids and quantities
                                // at the same positions, so position i in every list is the same
                                // SKU.
                                if (count < skuArr.Count - 1)
                                {
                                    itemprice1 = itemprice1 + String.Format("{0:f2}", skunprice) + ",";
                                    itemprice2 = itemprice2 + skuArr[count].Properties + ",";
                                    itemprice3 = itemprice3 + skuArr[count].OuterId + ",";
                                    itemprice4 = itemprice4 + skuArr[count].Quantity.ToString() + ",";

                                }
                                else
                                {
                                    itemprice1 = itemprice1 + String.Format("{0:f2}", skunprice);
                                    itemprice2 = itemprice2 + skuArr[count].Properties;
                                    itemprice3 = itemprice3 + skuArr[count].OuterId;
                                    itemprice4 = itemprice4 + skuArr[count].Quantity.ToString();
                                }
                            }

                            // Every occurrence of the old price text is replaced: with an item
                            // price of 299 and a new price of 259.00, each "299.00" in the
                            // description becomes "259.00".
                            itemdes = itemdes.Replace(itemPrice.ToString("F2"), oldprice.ToString("F2"));
                            // Argument order matters here: quantities come before prices and
                            // properties, and the outer-id list follows the property alias.
                            ItemUpdate(IIDstr, styles, styleID1, String.Format("{0:f2}", oldprice), itemprice4, itemprice1, itemprice2, props, inputstr, inputpids, propertyalias, itemprice3, itemdes, ref errmsg);
                        }
                    }
                    else
                    {
                        Log(styleID + "在" + MIBERASetting.UNION_MALL_NAME + "没有上款", "F");
                    }
                }
                else
                {
                    Log(styleID + "在" + MIBERASetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
        }
        #endregion
        #region 控制台修改 商品搜索正常销售价格 0 条 
        /// <summary>
        /// Sends a full update of item price, SKU quantities, prices, properties, outer ids and
        /// description. Returns true only when the store accepts it. After success it also pushes
        /// the description update by outer id and cancels the style's on-hand movements for this
        /// channel. Errors are merged into errmsg, logged, and mailed with hints when enabled.
        /// </summary>
        public bool ItemUpdate(Int64 IID,string OutID, string Title, string price, string skuQutys, string skuPrices, string skuProps, string props, string inputstr, string inputpids, string propertyalias, string outids,string desc, ref string errmsg, string changeprops = "")
        {
            bool ret = false;
            int alias_length = 0;
            // This request object is not what gets sent; the update call takes the parameters
            // directly, and req only feeds the mail text.
            ItemUpdateRequest req = new ItemUpdateRequest();
            req.NumIid = IID;
            req.Price = price;
            req.SkuPrices = skuPrices;
            req.SkuQuantities = skuQutys;
            req.SkuProperties = skuProps;
            req.Props = props;
            req.InputStr = inputstr;
            req.InputPids = inputpids;
            req.PropertyAlias = propertyalias;
            req.ChangeProp = changeprops;
            req.SkuOuterIds = outids;
            req.HasDiscount = false;
            // HTML entities for quotes in the title become plain double quotes before sending, so
            // &ldquo;Summer&rdquo; is sent with ordinary quote marks.
            if (Title != string.Empty) { Title = Title.Replace("&quot;", "\""); Title = Title.Replace("&ldquo;", "\""); Title = Title.Replace("&rdquo;", "\""); req.Title = Title; }
            alias_length = req.PropertyAlias == null ? 0 : req.PropertyAlias.Length;
            try
            {
                ItemUpdateResponse reqd =TaobaoClient.Instance.SyncClient.ItemUpdateOldExecute(IID, OutID, Title, price, skuQutys, skuPrices, skuProps, props, inputstr, inputpids, propertyalias, outids, desc, changeprops, MIBERASetting.UNION_MALL_NAME);
                if (reqd.IsError)
                {
                    Log("Taobao ItemUpdate error msg:" + reqd.ErrMsg + (reqd.SubErrMsg ?? string.Empty) + "; error code: " + reqd.ErrCode, "F");
                    // The sub-message is added when present and new. Otherwise the top-level
                    // message is added, which also happens when the sub-message was already in
                    // errmsg.
                    if (reqd.SubErrMsg!=null && !errmsg.Contains(reqd.SubErrMsg))
                        errmsg = errmsg + reqd.SubErrMsg + " ";
                    else 
                        errmsg = errmsg + reqd.ErrMsg + " ";

                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder strmsg = new StringBuilder();
                        strmsg.AppendLine("<span>MIBERA 运行ItemUpdate方法时出错:");
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("出错信息:" + reqd.SubErrMsg);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("详细参数: ");
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("商品IID= " + req.NumIid);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("商品OuterId= " + OutID);
                        strmsg.AppendLine("</br>");
                        // An outer-id list shorter than 15 characters, or none at all, adds a hint
                        // that the SKU merchant codes are incomplete.
                        if (outids==null || outids.Length<15)
                        {
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("TIPS: 该款式Skun的商家编码没有填写完整，请将其补完");
                            strmsg.AppendLine("</br>");
                        }
                        // Known store error texts add hints for sale properties that do not match
                        // item properties and for an invalid SKU price. A property alias over the
                        // 512-byte limit is also matched, and its hint prints the alias and its
                        // length.
                        if (reqd.SubErrMsg.Contains("宝贝销售属性出错（销售属性和商品属性不一致）"))
                        {
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("TIPS: 该款式在EO中的扩展属性未勾选完整");
                            strmsg.AppendLine("</br>");
                        }
                        if (reqd.SubErrMsg.Contains("传入的sku价格不合法"))
                        {
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("TIPS:请按照esstps表中的价格统一该款式在TBBSX上每个Skun的价格");
                            strmsg.AppendLine("</br>");
                        }
                        if (reqd.SubErrMsg.Contains("别名超过长度限制（总长度不能超过512字节）"))
                        {
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("商品属性别名： " + req.PropertyAlias);
                            strmsg.AppendLine("</br>");
                            strmsg.AppendLine("商品属性别名总长度= " + req.PropertyAlias.Length + "字节");
                            strmsg.AppendLine("</br>");
                        }
                        strmsg.AppendLine("操作人: " + System.Environment.UserName);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("操作机号: " + System.Environment.MachineName);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("</span>");

                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemUpdate方法时出错", strmsg.ToString());
                    }
                }
                else
                {
                    Log("sku " + outids + "数量 " + skuQutys, "");
                    ret = true;
                    // The description is pushed again by outer id whenever desc is not the empty
                    // string; a null desc also passes this check.
                    if (desc != string.Empty) { TmallItemUpdateDesc(OutID,ref errmsg); }
                }
            }
            catch (Exception ex)
            {
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder strmsg = new StringBuilder();
                    strmsg.AppendLine("<span>MIBERA 运行ItemUpdate方法时出错:");
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("出错信息:" + ex.Message);
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("详细参数: ");
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("商品IID= " + req.NumIid);
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("商品OuterId= " + OutID);
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("操作人: " + System.Environment.UserName);
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("操作机号: " + System.Environment.MachineName);
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemUpdate方法时出错", strmsg.ToString());
                }
                
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
                Log(OutID + "-props" + props + "-inputstr" + inputstr + "-inputpids" + inputpids + "-propalias" + propertyalias + ex.Message, "F");
                ret = false;
            }
            // Movement cancellation runs only after a successful update and outside the try, so an
            // exception from it reaches the caller.
            if (ret)
            {
                TSDK.UMSDKClient.CancelOnhandMovementByStyle(MIBERASetting.UNION_MALL_CHANNELID, OutID);
            }
            return ret;
        }
        /// <summary>
        /// Reprices on-sale items first and then warehouse items, each by its outer id, sharing one
        /// errmsg across all calls. Each ItemUpdatePrice runs its own search for the style.
        /// </summary>
        private void ItemUpdatePriceAll(ref string errmsg)//设置价格
        {
            List<Item> Onitem = GetOnSaleItems(ref errmsg);
            foreach (Item itemsingle in Onitem)
            {
                ItemUpdatePrice(itemsingle.OuterId, ref errmsg);
            }
            List<Item> instocked = GetInventoryItems(ref errmsg);
            foreach (Item itemsingle in instocked)
            {
                ItemUpdatePrice(itemsingle.OuterId, ref errmsg);
            }
        }
        #endregion
        #region 控制台修改 商品搜索仓库出售价格 0条
        /// <summary>
        /// Takes off sale every store item of the style whose approve status is not "INSTOCK",
        /// compared case-insensitively. errmsg is local and discarded, so failures only show in
        /// logs and mails.
        /// </summary>
        public void iteminstock(string style)
        {
            string errmsg = "";
            List<Item> item = GetSearchItem(style, ref errmsg, true);
            if (!String.IsNullOrEmpty(style) && item != null)
            {
                if (item.Count > 0)
                {
                    foreach (Item itemsingle in item)
                    {
                        if (itemsingle.ApproveStatus.ToUpper() != "INSTOCK")
                        {
                            itemDelisting(itemsingle.NumIid, style, ref errmsg);
                        }
                    }
                }
            }
        }
        #endregion
        #region 修改淘宝单品资料 2条
        /// <summary>
        /// Takes one item off sale. On success the result is logged, and a success mail is sent
        /// whatever SendEmailStat says. Errors are merged into errmsg, logged, and mailed only when
        /// the setting is "Y".
        /// </summary>
        public void itemDelisting(Int64 IID,string OuterID, ref string errmsg)
        {
            string ret = string.Empty;
            try
            {
                ItemUpdateDelistingRequest req = new ItemUpdateDelistingRequest();
                req.NumIid = IID;
                ItemUpdateDelistingResponse reqd = TaobaoClient.Instance.SyncClient.ItemUpdateDelistingExecute(req, MIBERASetting.UNION_MALL_NAME, "", "", "", "");
                if (reqd.IsError)
                {
                    Log("Taobao itemDelisting error msg:" + reqd.ErrMsg + "; error code: " + reqd.ErrCode, "F");

                    if (reqd.SubErrMsg != null && !errmsg.Contains(reqd.SubErrMsg))
                        errmsg = errmsg + reqd.SubErrMsg + " ";
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder strmsg = new StringBuilder();
                        strmsg.AppendLine("<span>MIBERA 运行 ItemUpdateDelistingResponse时出错:");
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("出错信息:" + reqd.SubErrMsg);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("详细参数: ");
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("商品SKU= " + OuterID);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("商品IID= " + req.NumIid);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("操作人:" + System.Environment.UserName);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("操作机号:" + System.Environment.MachineName);
                        strmsg.AppendLine("</br>");
                        strmsg.AppendLine("</span>");

                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行 ItemUpdateDelistingResponse时出错", strmsg.ToString());
                    }
                }
                else
                {
                    ret = OuterID + " 商品下架成功";
                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行 ItemUpdateDelistingResponse时成功", ret.ToString());
                    Log(ret);
                }
            }
            catch (Exception ex)
            {
                
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
                Log(IID + ex.Message, "F");

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder strmsg = new StringBuilder();
                    strmsg.AppendLine("<span>MIBERA 运行 ItemUpdateDelistingResponse时出错:");
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("出错信息:" + ex.Message);
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("详细参数: ");
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("商品SKU= " + OuterID);
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("商品IID= " + IID);
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("操作人:" + System.Environment.UserName);
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("操作机号:" + System.Environment.MachineName);
                    strmsg.AppendLine("</br>");
                    strmsg.AppendLine("</span>");

                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行 ItemUpdateDelistingResponse时出错", strmsg.ToString());
                }
            }
        }
        #endregion
        /// <summary>
        /// Puts every warehouse item of the style back on sale, listing it with the total quantity
        /// of all its SKUs; an item without SKUs is listed with 0. errmsg is local, so failures are
        /// not returned to any caller.
        /// </summary>
        public void itemonsale(string style)
        {
            string errmsg = "";
            List<Item> item = GetSearchItem(style, ref errmsg, true);
            if (!String.IsNullOrEmpty(style) && item != null)
            {
                if (item.Count > 0)
                {
                    foreach (Item itemsingle in item)
                    {
                        if (itemsingle.ApproveStatus.ToUpper() == "INSTOCK")
                        {
                            int quanity = 0;                            
                            for (int count = 0; itemsingle.Skus != null && count < itemsingle.Skus.Count; count++)
                            {
                                // Each quantity goes through its text into int, so a value beyond
                                // int range throws OverflowException. Example: SKU quantities 3, 0
                                // and 5 give a listing quantity of 8.
                                quanity = quanity + int.Parse(itemsingle.Skus[count].Quantity.ToString());
                            }
                            ItemListing(itemsingle.NumIid,quanity, style, ref errmsg);  
                            
                        }
                    }
                }
            }
        }
    }
}
