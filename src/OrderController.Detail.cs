/*
 * Turns the line items of a pulled marketplace order into OrderDetail rows, checks that each
 * product code exists and has a price, and maps stored courier codes to marketplace shipping
 * names. Each SaveOrderDetail overload walks order.item_list once and builds rows in an in-memory
 * OrderDetailDataTable. Items are validated through the CheckSkun family, priced through
 * GetstyleOriPrice, and the whole table is written with a single adapter Update at the end. Every
 * problem found along the way flags the order with wrongMark, writes a process-log entry and, when
 * SendEmailStat is "Y", mails an HTML report. AfterGenOrder and the two GetShipCode methods are
 * standalone calls that read or act on an order already stored.
 */
using LeFeng.POP.OpenAPI;
using System;
using System.Linq;
using System.Text;

namespace UnionMallSync
{
    public partial class OrderController : Handler
    {
        //判断sku是否存在
        public bool CheckSkun(string styleID, string colorID, string sizeID)
        {
            // Two-stage existence test. The concatenated style+colour+size key is tried first. If
            // that fails, the colour must exist for the style in market "CN" and the size must
            // exist for the style.
            bool flag = false;
            // Callers split a 15-character skun 11/2/2, so this key rebuilds the original skun.
            if (Tiger.EShop.BusinessLogic.ProductManager.Instance1.GetSkun(styleID + colorID + sizeID).Count > 0)
            {
                flag = true;
            }
            else
            {
                // The colour table is loaded for this style and market "CN", then searched by the
                // full market/style/colour key. FindBy returns null when no row matches.
                Tiger.EShop.Entity.ProductDS.ColorsInEshopDataTable dtColorPic = Tiger.EShop.BusinessLogic.ProductManager.Instance1.GetDTColorsInEshopByStyleID(styleID, "CN");
                if (dtColorPic.FindByMarketIDStyleIDColorID("CN", styleID, colorID) != null)
                {
                    // The size table is always fetched with the fixed "SC" argument, whatever
                    // market the colour check used.
                    Tiger.EShop.Entity.ProductDS.SizesInEshopDataTable dtSize = Tiger.EShop.BusinessLogic.ProductManager.Instance1.GetDTSizesInEshopByStyleIDForEShopOffice("SC", styleID);
                    if (dtSize.FindByStyleIDSizeID(styleID, sizeID) != null)
                        flag = true;
                }
            }
            // True either when the skun row exists directly, or when both the colour lookup and
            // the size lookup found a row.
            return flag;
        }


        //判断sku是否存在
        public bool CheckSkun_new(string styleID, string colorID, string sizeID)
        {
            // Same fallback logic as CheckSkun, except that the first stage goes through CheckSKUN
            // with the concatenated key instead of counting GetSkun results.
            bool flag = false;
            if (CheckSKUN(styleID + colorID + sizeID))
            {
                flag = true;
            }
            else
            {
                // The fallback only runs when CheckSKUN returned false. Colour and size must then
                // both be found for the result to be true.
                Tiger.EShop.Entity.ProductDS.ColorsInEshopDataTable dtColorPic = Tiger.EShop.BusinessLogic.ProductManager.Instance1.GetDTColorsInEshopByStyleID(styleID, "CN");
                if (dtColorPic.FindByMarketIDStyleIDColorID("CN", styleID, colorID) != null)
                {
                    Tiger.EShop.Entity.ProductDS.SizesInEshopDataTable dtSize = Tiger.EShop.BusinessLogic.ProductManager.Instance1.GetDTSizesInEshopByStyleIDForEShopOffice("SC", styleID);
                    if (dtSize.FindByStyleIDSizeID(styleID, sizeID) != null)
                        flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Market-aware overload that the GIO SaveOrderDetail uses. The colour table is fetched and
        /// searched with the given market, but the size table still uses "SC".
        /// </summary>
        public bool CheckSkun(string styleID, string colorID, string sizeID, string market)
        {
            bool flag = false;
            // First stage is identical to the three-argument CheckSkun. The market matters only
            // when this lookup returns no rows.
            if (Tiger.EShop.BusinessLogic.ProductManager.Instance1.GetSkun(styleID + colorID + sizeID).Count > 0)
            {
                flag = true;
            }
            else
            {
                Tiger.EShop.Entity.ProductDS.ColorsInEshopDataTable dtColorPic = Tiger.EShop.BusinessLogic.ProductManager.Instance1.GetDTColorsInEshopByStyleID(styleID, market);
                if (dtColorPic.FindByMarketIDStyleIDColorID(market, styleID, colorID) != null)
                {
                    Tiger.EShop.Entity.ProductDS.SizesInEshopDataTable dtSize = Tiger.EShop.BusinessLogic.ProductManager.Instance1.GetDTSizesInEshopByStyleIDForEShopOffice("SC", styleID);
                    if (dtSize.FindByStyleIDSizeID(styleID, sizeID) != null)
                        flag = true;
                }
            }
            return flag;
        }

        //私有函数
        private void SaveOrderDetail(Order order, string orderID, string site)
        {
            // Rows gather here and reach the database only at the Update call at the end. A
            // duplicate skun inside the same order is merged into the row created earlier instead
            // of adding a second one.
            Tiger.EShop.Entity.OrderDS.OrderDetailDataTable dt = new Tiger.EShop.Entity.OrderDS.OrderDetailDataTable();

            foreach (OrderItem item in order.item_list)
            {
                // A negative count or a negative retail price marks the line as a return. The flag
                // later sets SaleOrReturn and the sign handling.
                bool saleFlag = true;
                if (item.item_Count < 0 || item.item_RetailPrice < 0)
                {
                    saleFlag = false;
                }
                // The filter expression doubles any single quote so the skun cannot break the
                // expression, and a null skun is searched as an empty string. Only rows added
                // earlier in this loop can match.
                Tiger.EShop.Entity.OrderDS.OrderDetailRow[] dtarr = (Tiger.EShop.Entity.OrderDS.OrderDetailRow[])dt.Select("ProductID='" + (item.skun ?? string.Empty).Replace("'", "''") + "'");
                if (dtarr.Length > 0)//同一订单内存在相同skun情况时，去掉重复的skun数据，然后合并相应的数量及金额
                {
                    // This guard skips the price averaging when the merged quantity would be zero,
                    // which avoids dividing by zero. In that case the old prices stay and only Qty
                    // changes.
                    if (dtarr[0].Qty + item.item_Count != 0)
                    {
                        // Quantity-weighted average. Existing Qty 2 at 100 plus a new item with
                        // count 1, retail 90 and adjust -10 gives (200 + 80) / 3 = 93.33.
                        dtarr[0].FinialPrice = (dtarr[0].FinialPrice * (decimal)dtarr[0].Qty + item.item_Count * (item.item_RetailPrice + item.item_AdjustPrice)) / (dtarr[0].Qty + item.item_Count);//合并后金额 = (同一订单内相同skun的原有SubTotalAmount + 现SubTotalAmount ) /(同一订单内相同skun原有qty + qty)
                        dtarr[0].NewPrice = (dtarr[0].NewPrice * (decimal)dtarr[0].Qty + item.item_Count * (item.item_RetailPrice + item.item_AdjustPrice)) / (dtarr[0].Qty + item.item_Count);//合并后金额 = (同一订单内相同skun的原有SubTotalAmount + 现SubTotalAmount ) /(同一订单内相同skun原有qty + qty)
                    }
                    dtarr[0].Qty = dtarr[0].Qty + item.item_Count;
                    // SubTotalAmount is rebuilt from the merged Qty and NewPrice. A merged item
                    // skips the validation, pricing and sign steps that run below only when a row
                    // is first created.
                    dtarr[0].SubTotalAmount = dtarr[0].Qty * dtarr[0].NewPrice;

                }
                else
                {
                    // First time this skun appears in the order. The row gets brand, market,
                    // validation, price lookup and flags before it is added.
                    Tiger.EShop.Entity.OrderDS.OrderDetailRow dr = dt.NewOrderDetailRow();
                    // Brand is the first 3 characters of orderID and Market is the next 2, so
                    // orderID must be at least 5 characters long. For "ABCDE123" this gives Brand
                    // "ABC" and Market "DE".
                    dr.Brand = orderID.Substring(0, 3);
                    dr.Market = orderID.Substring(3, 2);
                    dr.OrderID = orderID;
                    // Prices start at zero and are overwritten only if the original-price lookup
                    // below succeeds.
                    dr.OriginPrice = 0;
                    dr.PackagePrice = 0;
                    // Sorts the skun into one of three branches: non-empty but not 15 characters,
                    // empty, or exactly 15. From here on item.skun must not be null, because
                    // reading Length on null throws.
                    if (item.skun.Length > 0 && item.skun.Length != 15)//skun长度不满足15位
                    {
                        // The error pattern shared by every check in this method: flag the order
                        // with wrongMark and a timestamp, then log with market (orderID characters
                        // 3–4) and brand (characters 0–2).
                        Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderID, wrongMark, DateTime.Now.ToString());
                        Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "skun号错误，原信息：" + item.skun, "拉单错误", "N");
                        // Longer codes are cut to 15 characters and shorter ones are kept as they
                        // are, so the bad value is still stored on the row.
                        dr.ProductID = item.skun.Length > 15 ? item.skun.Substring(0, 15) : item.skun;
                        // Mail goes out only when the setting is exactly "Y". A missing key reads
                        // as null, so no mail is sent.
                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            // The body is an HTML fragment separated by </br>. It carries the
                            // marketplace deal code, internal order ID, site, the bad skun and the
                            // local user and machine name.
                            StringBuilder strBuffer = new StringBuilder();
                            strBuffer.AppendLine("<span>拉单错误:");
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("商城订单:" + order.deal_code);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("订单:" + orderID);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("商城: " + site);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("skun号错误，原信息： " + item.skun);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("操作人:" + System.Environment.UserName);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("操作机号:" + System.Environment.MachineName);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("</span>");
                            // Addresses come from three GetEmailRole lookups for "ORDER" with role
                            // letters F, T and C. The subject is the error title plus the
                            // application name.
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("ORDER", "F"), Tools.Instance.GetEmailRole("ORDER", "T"), Tools.Instance.GetEmailRole("ORDER", "C"), "拉单错误" + " " + Tools.Instance.AppName() + "", strBuffer.ToString());
                        }
                       
                    }
                    else if (item.skun.Length == 0)//空的skun
                    {
                        // An empty skun is logged and mailed like a bad-length one, and the row
                        // keeps an empty ProductID.
                        Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderID, wrongMark, DateTime.Now.ToString());
                        Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "skun号为空，原信息：" + item.skun, "拉单错误", "N");
                        dr.ProductID = string.Empty;
                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder strBuffer = new StringBuilder();
                            strBuffer.AppendLine("<span>拉单错误:");
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("商城订单:" + order.deal_code);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("订单:" + orderID);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("商城: " + site);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("skun号为空，原信息： " + item.skun);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("操作人:" + System.Environment.UserName);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("操作机号:" + System.Environment.MachineName);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("ORDER", "F"), Tools.Instance.GetEmailRole("ORDER", "T"), Tools.Instance.GetEmailRole("ORDER", "C"), "拉单错误" + " " + Tools.Instance.AppName() + "", strBuffer.ToString());
                        }
                       
                    }
                    else                                                    // skun长度刚好15位
                    {
                        // A 15-character skun splits as style = characters 0–10, colour = 11–12
                        // and size = 13–14. These three parts are passed to CheckSkun_new.
                        dr.ProductID = item.skun;
                        // This one fixed skun skips the existence check. Every other 15-character
                        // skun that fails the check is still stored but reported.
                        if (item.skun != "TW0001680010102" && !CheckSkun_new(item.skun.Substring(0, 11), item.skun.Substring(11, 2), item.skun.Substring(13, 2)))            //不存在skun
                        {
                            Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderID, wrongMark, DateTime.Now.ToString());
                            Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "不存在skun：" + item.skun, "拉单错误", "N");
                            if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder strBuffer = new StringBuilder();
                                strBuffer.AppendLine("<span>拉单错误:");
                                strBuffer.AppendLine("</br>");
                                strBuffer.AppendLine("商城订单:" + order.deal_code);
                                strBuffer.AppendLine("</br>");
                                strBuffer.AppendLine("订单:" + orderID);
                                strBuffer.AppendLine("</br>");
                                strBuffer.AppendLine("商城: " + site);
                                strBuffer.AppendLine("</br>");
                                strBuffer.AppendLine("不存在skun： " + item.skun);
                                strBuffer.AppendLine("</br>");
                                strBuffer.AppendLine("操作人:" + System.Environment.UserName);
                                strBuffer.AppendLine("</br>");
                                strBuffer.AppendLine("操作机号:" + System.Environment.MachineName);
                                strBuffer.AppendLine("</br>");
                                strBuffer.AppendLine("</span>");
                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("ORDER", "F"), Tools.Instance.GetEmailRole("ORDER", "T"), Tools.Instance.GetEmailRole("ORDER", "C"), "拉单错误" + " " + Tools.Instance.AppName() + "", strBuffer.ToString());
                            }
                           
                        }
                    }
                    // Looks up the style's original price. The value selected here decides whether
                    // the row gets that price or an error report.
                    decimal styleOriPrice = 0;
                    try
                    {
                        // Market "TW" is keyed by "TW". LAZADA is keyed by site plus "_" plus the
                        // upper-cased order.marketID, and every other site by the site name alone.
                        if (dr.Market=="TW")
                        styleOriPrice = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice("TW", dr.ProductID.Substring(0, 11));
                        else
                        {
                            if (site== "LAZADA")
                                styleOriPrice = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(site+"_"+order.marketID.ToUpper(), dr.ProductID.Substring(0, 11));
                            else
                                styleOriPrice = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(site, dr.ProductID.Substring(0, 11));

                        }
                        if (styleOriPrice==0)
                        {
                            if (site == "LAZADA")
                                styleOriPrice = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(site + "_" + order.marketID.ToUpper(), dr.ProductID.Substring(0, 11));

                            styleOriPrice = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(site, dr.ProductID.Substring(0, 11));
                        }
                        // This product ID always gets the fixed original price -60, replacing any
                        // lookup result.
                        if (dr.ProductID== "010069000010199")
                        {
                            styleOriPrice = -60;
                        }
                        // Last fallback: the order's totalCash becomes the original price, so the
                        // error branch below is reached only if that is also 0.
                        if (styleOriPrice==0)
                        {
                             styleOriPrice=order.totalCash;

                        }
                    }
                    catch (Exception err)
                    {
                        // Any exception leaves styleOriPrice at the last value assigned before the
                        // throw. Examples are a ProductID shorter than 11 characters or a null
                        // marketID for LAZADA. A throw on the first lookup leaves 0.
                        string aa = err.ToString();
                    }
                    // For markets other than CN and TW, a found price only decides which branch
                    // runs. The stored value becomes retail plus adjust, so market "MY" with
                    // lookup 199, retail 150 and adjust -20 stores 130.
                    if (styleOriPrice != 0)//获取原价格
                    {
                        dr.OriginPrice = styleOriPrice;
                        dr.PackagePrice = styleOriPrice;
                        if (dr.Market != "CN" && dr.Market != "TW")
                        {
                            dr.OriginPrice = item.item_RetailPrice + item.item_AdjustPrice;
                            dr.PackagePrice = item.item_RetailPrice + item.item_AdjustPrice;

                        }
                    }
                    else//找不到原价格
                    {
                        // No price was found. Every skun except the fixed TW code is reported as
                        // an error with zero prices.
                        if (item.skun != "TW0001680010102")
                        {
                            dr.OriginPrice = 0;
                            dr.PackagePrice = 0;
                            Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderID, wrongMark, DateTime.Now.ToString());
                            Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog(orderID.Substring(3, 2), orderID.Substring(0, 3), orderID, "找不到原价钱，原信息：" + item.skun, "拉单错误", "N");
                            if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder strBuffer = new StringBuilder();
                                strBuffer.AppendLine("<span>拉单错误:");
                                strBuffer.AppendLine("</br>");
                                strBuffer.AppendLine("商城订单:" + order.deal_code);
                                strBuffer.AppendLine("</br>");
                                strBuffer.AppendLine("订单:" + orderID);
                                strBuffer.AppendLine("</br>");
                                strBuffer.AppendLine("商城: " + site);
                                strBuffer.AppendLine("</br>");
                                strBuffer.AppendLine("找不到原价钱，原信息：" + item.skun);
                                strBuffer.AppendLine("</br>");
                                strBuffer.AppendLine("操作人:" + System.Environment.UserName);
                                strBuffer.AppendLine("</br>");
                                strBuffer.AppendLine("操作机号:" + System.Environment.MachineName);
                                strBuffer.AppendLine("</br>");
                                strBuffer.AppendLine("</span>");
                                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("ORDER", "F"), Tools.Instance.GetEmailRole("ORDER", "T"), Tools.Instance.GetEmailRole("ORDER", "C"), "拉单错误" + " " + Tools.Instance.AppName() + "", strBuffer.ToString());
                            }
                           
                        }
                        else if (item.skun == "TW0001680010102")//台湾修改运费
                        {
                            // For the fixed TW skun, the item's retail price (without adjust)
                            // serves as both original and package price.
                            dr.OriginPrice = item.item_RetailPrice;
                            dr.PackagePrice = item.item_RetailPrice;
                        }
                    }
                    // Selling price is retail plus adjust, and the subtotal is that price times
                    // the count. Retail 120, adjust -20 and count 2 give 100 and 200.
                    dr.NewPrice = item.item_RetailPrice + item.item_AdjustPrice;
                    dr.FinialPrice = item.item_RetailPrice + item.item_AdjustPrice;
                    dr.Qty = item.item_Count;
                    dr.SubTotalAmount = (item.item_RetailPrice + item.item_AdjustPrice) * item.item_Count;
                    // Every row gets ShipID "ME" and an empty PromotionID, which the gift check
                    // may replace.
                    dr.ShipID = "ME";
                    dr.PromotionID = string.Empty;
                    //拉单修改
                    if (item.committion != 0)
                    {
                        // For VJIA items whose committion is non-zero and not 28, a generated
                        // promotion is written to item.promotionID only, not to the row. The
                        // length check keeps Substring(0, 11) in range.
                        if (site == "VJIA" && item.committion != 28 && item.skun.Length >= 11)
                        {
                            string aa = Tiger.EShop.BusinessLogic.SalesTransactionLogicManager.Instance.GenPromotion("CID01", item.skun.Substring(0, 11), item.committion);
                            item.promotionID = aa.Trim();
                        }
                    }
                    // Gift items are the only way this method sets the row's PromotionID, and it
                    // becomes "P".
                    if (item.isGift == "Y") dr.PromotionID = "P";
                    dr.MemberDiscountEnable = "N";  //默认不享受85折优惠
                    //是否后备支持
                    bool isBackOrder = false;
                    try
                    {
                        // This overload always checks backorder status against market "CN". Any
                        // exception is swallowed and the item is treated as a normal sale.
                        isBackOrder = Tiger.EShop.BusinessLogic.ProductManager.Instance.IsBackOrderItem(item.skun, "CN");
                    }
                    catch { }
                    dr.Type = isBackOrder ? "B" : "G";//普通销售或后备支持
                    dr.UnitPoint = 0;
                    dr.SubTotalPoint = 0;
                    // SaleOrReturn is "S" for sales and "R" for returns, following the sign rule
                    // set at the top of the loop.
                    dr.SaleOrReturn = saleFlag ? "S" : "R";
                    //如果是运费的SKUN，设定特殊值
                    if (item.skun == "010069000010199")
                    {
                        // The special skun is always typed "X" and counted as a sale, even when
                        // its count or price is negative.
                        dr.Type = "X";
                        dr.SaleOrReturn = "S";
                    }
                    // Returns are stored with non-negative magnitudes. Count -2 at retail 100
                    // becomes Qty 2, NewPrice 100 and SubTotalAmount 200, and retail -50 becomes
                    // NewPrice 50.
                    if (!saleFlag)
                    {
                        dr.Qty = dr.Qty < 0 ? -dr.Qty : dr.Qty;
                        dr.NewPrice = dr.NewPrice > 0 ? dr.NewPrice : -dr.NewPrice;
                        dr.FinialPrice = dr.FinialPrice > 0 ? dr.FinialPrice : -dr.FinialPrice;
                        dr.SubTotalAmount = dr.SubTotalAmount > 0 ? dr.SubTotalAmount : -dr.SubTotalAmount;
                        dr.OriginPrice = dr.OriginPrice > 0 ? dr.OriginPrice : -dr.OriginPrice;
                    }
                    // Runs after the sign step, so the special skun's prices and subtotal always
                    // end up negative, whatever the input signs.
                    if (item.skun == "010069000010199")
                    {
                        dr.NewPrice = -Math.Abs(dr.NewPrice);
                        dr.FinialPrice = -Math.Abs(dr.FinialPrice);
                        dr.SubTotalAmount = -Math.Abs(dr.SubTotalAmount);
                    }
                    dt.Rows.Add(dr);
                }
            }

            // One Update call writes every added row. With an empty item_list the table has no
            // rows and nothing is inserted.
            Tiger.EShop.Entity.OrderDSTableAdapters.OrderDetailTableAdapter ta = new Tiger.EShop.Entity.OrderDSTableAdapters.OrderDetailTableAdapter();
            ta.Update(dt);
        }

        /// <summary>
        /// GIO variant with an explicit market. Every item becomes its own row, with no merge of
        /// duplicate skuns. Brand is fixed to "GIO" and market to the argument, and logs use those
        /// values instead of slicing orderID.
        /// </summary>
        private void SaveOrderDetail(Order order, string orderID, string site, string market)
        {
            Tiger.EShop.Entity.OrderDS.OrderDetailDataTable dt = new Tiger.EShop.Entity.OrderDS.OrderDetailDataTable();

            foreach (OrderItem item in order.item_list)
            {
                // Same sale/return rule as the other overload. Only the sign handling at the end
                // differs.
                bool saleFlag = true;
                if (item.item_Count < 0 || item.item_RetailPrice < 0)
                {
                    saleFlag = false;
                }
                // A fresh row for every item. Two items with the same skun produce two rows here.
                Tiger.EShop.Entity.OrderDS.OrderDetailRow dr = dt.NewOrderDetailRow();
                dr.Brand = "GIO";
                dr.Market = market;
                dr.OrderID = orderID;
                dr.OriginPrice = 0;
                dr.PackagePrice = 0;

                // Items whose name contains "皮带" flag the order and log a prompt-type entry, but
                // the row is still built and saved. item_name must be non-null.
                if (item.item_name.Contains("皮带"))
                {
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderID, wrongMark, DateTime.Now.ToString());
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog(market, "GIO", orderID, "请联系顾客皮带要什么码,原信息：" + item.skun, "系统拉单提示", "N");
                    
                }





                // Same three-way skun validation as the other overload, with log entries keyed by
                // the market argument and "GIO".
                if (item.skun.Length > 0 && item.skun.Length != 15)
                {
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderID, wrongMark, DateTime.Now.ToString());
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog(market, "GIO", orderID, "skun号错误，原信息：" + item.skun, "拉单错误", "N");
                    dr.ProductID = item.skun.Length > 15 ? item.skun.Substring(0, 15) : item.skun;
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder strBuffer = new StringBuilder();
                        strBuffer.AppendLine("<span>拉单错误:");
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("商城订单:" + order.deal_code);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("订单:" + orderID);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("商城: " + site);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("skun号错误，原信息： " + item.skun);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("操作人:" + System.Environment.UserName);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("操作机号:" + System.Environment.MachineName);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("ORDER", "F"), Tools.Instance.GetEmailRole("ORDER", "T"), Tools.Instance.GetEmailRole("ORDER", "C"), "拉单错误" + " " + Tools.Instance.AppName() + "", strBuffer.ToString());
                    }
                    
                }
                else if (item.skun.Length == 0)
                {
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderID, wrongMark, DateTime.Now.ToString());
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog(market, "GIO", orderID, "skun号为空，原信息：" + item.skun, "拉单错误", "N");
                    dr.ProductID = string.Empty;
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder strBuffer = new StringBuilder();
                        strBuffer.AppendLine("<span>拉单错误:");
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("商城订单:" + order.deal_code);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("订单:" + orderID);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("商城: " + site);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("skun号为空，原信息： " + item.skun);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("操作人:" + System.Environment.UserName);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("操作机号:" + System.Environment.MachineName);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("ORDER", "F"), Tools.Instance.GetEmailRole("ORDER", "T"), Tools.Instance.GetEmailRole("ORDER", "C"), "拉单错误" + " " + Tools.Instance.AppName() + "", strBuffer.ToString());
                    }
                  
                }
                else
                {
                    dr.ProductID = item.skun;
                    // No fixed-skun bypass here. Every 15-character skun goes through the
                    // market-aware CheckSkun.
                    if (!CheckSkun(item.skun.Substring(0, 11), item.skun.Substring(11, 2), item.skun.Substring(13, 2), market))
                    {
                        Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderID, wrongMark, DateTime.Now.ToString());
                        Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog(market, "GIO", orderID, "不存在skun：" + item.skun, "拉单错误", "N");
                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder strBuffer = new StringBuilder();
                            strBuffer.AppendLine("<span>拉单错误:");
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("商城订单:" + order.deal_code);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("订单:" + orderID);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("商城: " + site);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("不存在skun： " + item.skun);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("操作人:" + System.Environment.UserName);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("操作机号:" + System.Environment.MachineName);
                            strBuffer.AppendLine("</br>");
                            strBuffer.AppendLine("</span>");
                            Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("ORDER", "F"), Tools.Instance.GetEmailRole("ORDER", "T"), Tools.Instance.GetEmailRole("ORDER", "C"), "拉单错误" + " " + Tools.Instance.AppName() + "", strBuffer.ToString());
                        }
                       
                    }
                }
                decimal styleOriPrice = 0;
                try
                {
                    // Price lookup takes site, style and market. A zero result triggers exactly
                    // one identical retry. There is no totalCash fallback.
                    styleOriPrice = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(site, dr.ProductID.Substring(0, 11), market);
                    if (styleOriPrice == 0)
                    {
                        styleOriPrice = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(site, dr.ProductID.Substring(0, 11), market);
                    }
                    // Same fixed -60 original price for this product ID as in the other overload.
                    if (dr.ProductID == "010069000010199")
                    {
                        styleOriPrice = -60;
                    }
                }
                catch
                {

                }
                // A found price is stored as is for every market. There is no override with retail
                // plus adjust as in the other overload.
                if (styleOriPrice != 0)
                {
                    dr.OriginPrice = styleOriPrice;
                    dr.PackagePrice = styleOriPrice;
                }
                else
                {
                    // A zero price, including one left at 0 because the lookup threw, is always
                    // reported here. No skun is exempt.
                    dr.OriginPrice = 0;
                    dr.PackagePrice = 0;
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveOrderPropertye(orderID, wrongMark, DateTime.Now.ToString());
                    Tiger.EShop.BusinessLogic.OrderManager.Instance.SaveDTProcessLog(market, "GIO", orderID, "找不到原价钱，原信息：" + item.skun, "拉单错误", "N");
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder strBuffer = new StringBuilder();
                        strBuffer.AppendLine("<span>拉单错误:");
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("商城订单:" + order.deal_code);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("订单:" + orderID);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("商城: " + site);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("找不到原价钱，原信息： " + item.skun);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("操作人:" + System.Environment.UserName);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("操作机号:" + System.Environment.MachineName);
                        strBuffer.AppendLine("</br>");
                        strBuffer.AppendLine("</span>");
                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole("ORDER", "F"), Tools.Instance.GetEmailRole("ORDER", "T"), Tools.Instance.GetEmailRole("ORDER", "C"), "拉单错误" + " " + Tools.Instance.AppName() + "", strBuffer.ToString());
                    }
                    
                }

                // Same selling price and subtotal arithmetic as the other overload: retail plus
                // adjust, times count.
                dr.NewPrice = item.item_RetailPrice + item.item_AdjustPrice;
                dr.FinialPrice = item.item_RetailPrice + item.item_AdjustPrice;
                dr.Qty = item.item_Count;
                dr.SubTotalAmount = (item.item_RetailPrice + item.item_AdjustPrice) * item.item_Count;
                dr.ShipID = "ME";
                dr.PromotionID = string.Empty;

                //拉单修改
                if (item.committion != 0)
                {
                    // Same VJIA promotion generation as the other overload. The result goes into
                    // item.promotionID, not the row.
                    if (site == "VJIA" && item.committion != 28 && item.skun.Length >= 11)
                    {
                        string aa = Tiger.EShop.BusinessLogic.SalesTransactionLogicManager.Instance.GenPromotion("CID01", item.skun.Substring(0, 11), item.committion);
                        item.promotionID = aa.Trim();
                    }
                }
                if (item.isGift == "Y") dr.PromotionID = "P";
                dr.MemberDiscountEnable = "N";  //默认不享受85折优惠
                //是否后备支持
                bool isBackOrder = false;
                try
                {
                    // Backorder status is checked against the given market. Exceptions are
                    // swallowed and the item counts as normal stock.
                    isBackOrder = Tiger.EShop.BusinessLogic.ProductManager.Instance.IsBackOrderItem(item.skun, market);
                }
                catch { }
                dr.Type = isBackOrder ? "B" : "G";//普通销售或后备支持
                dr.UnitPoint = 0;
                dr.SubTotalPoint = 0;
                dr.SaleOrReturn = saleFlag ? "S" : "R";
                //如果是运费的SKUN，设定特殊值
                if (item.skun == "010069000010199")
                {
                    // The special skun is typed "X" and marked as a sale. This overload has no
                    // later step that forces its prices negative.
                    dr.Type = "X";
                    dr.SaleOrReturn = "S";
                }
                // Returns here keep a positive quantity but store prices, subtotal and original
                // price as non-positive. Count -2 at retail 100 gives Qty 2, NewPrice -100 and
                // SubTotalAmount -200.
                if (!saleFlag)
                {
                    dr.Qty = dr.Qty < 0 ? -dr.Qty : dr.Qty;
                    dr.NewPrice = dr.NewPrice > 0 ? -dr.NewPrice : dr.NewPrice;
                    dr.FinialPrice = dr.FinialPrice > 0 ? -dr.FinialPrice : dr.FinialPrice;
                    dr.SubTotalAmount = dr.SubTotalAmount > 0 ? -dr.SubTotalAmount : dr.SubTotalAmount;
                    dr.OriginPrice = dr.OriginPrice > 0 ? -dr.OriginPrice : dr.OriginPrice;
                }
                // Rows are only appended. Nothing else in this loop reads them again.
                dt.Rows.Add(dr);
            }






            // All rows for the order are written in one Update after the loop.
            Tiger.EShop.Entity.OrderDSTableAdapters.OrderDetailTableAdapter ta = new Tiger.EShop.Entity.OrderDSTableAdapters.OrderDetailTableAdapter();
            ta.Update(dt);
        }

        /// <summary>
        /// Calls the header adapter's AfterGenOrder with the order ID and two empty strings, and
        /// returns its result as a string.
        /// </summary>
        public string AfterGenOrder(string orderID)
        {
            Tiger.EShop.Entity.OrderDSTableAdapters.OrderHeaderTableAdapter ta = new Tiger.EShop.Entity.OrderDSTableAdapters.OrderHeaderTableAdapter();
            return ta.AfterGenOrder(orderID, string.Empty, string.Empty).ToString();
        }

        /// <summary>
        /// Same call as the one-argument overload, but the market is passed as the third argument
        /// instead of an empty string.
        /// </summary>
        public string AfterGenOrder(string orderID, string market)
        {
            Tiger.EShop.Entity.OrderDSTableAdapters.OrderHeaderTableAdapter ta = new Tiger.EShop.Entity.OrderDSTableAdapters.OrderHeaderTableAdapter();
            return ta.AfterGenOrder(orderID, string.Empty, market).ToString();
        }

      

        /// <summary>
        /// 获取订单配送标识（淘宝）
        /// </summary>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public string GetShipCodeTaoBao(string orderid)
        {
            // Maps the order's SLEND property to a Taobao courier name. Empty values and
            // unrecognised codes keep the default "其他物流".
            Tiger.EShop.Entity.OrderDS.OrderPropertyRow slend;
            string shipType = "其他物流";
            try
            {
                // A typed DataSet FindBy returns null when no SLEND row exists. Reading Value then
                // throws, and the catch returns the default name.
                slend = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTOrderProperty_NoCache(orderid).FindByOrderIDKey(orderid, "SLEND");
                // Each comparison trims and upper-cases the stored value, so " yda " matches
                // "YDA".
                if (slend.Value.Trim().ToUpper() == "")
                {
                    shipType = "其他物流";
                }
                else if (slend.Value.Trim().ToUpper() == "YDA")
                {
                    shipType = "YUNDA";
                }
                else if (slend.Value.Trim().ToUpper() == "SFE" || slend.Value.Trim().ToUpper() == "SCE")
                {
                    // Both SFE and SCE map to SF.
                    shipType = "SF";
                }
                else if (slend.Value.Trim().ToUpper() == "EMS" || slend.Value.Trim().ToUpper() == "EMP" || slend.Value.Trim().ToUpper() == "COD")
                {
                    // EMS, EMP and COD all map to EMS.
                    shipType = "EMS";
                }
                else if (slend.Value.Trim().ToUpper() == "STO")
                {
                    shipType = "STO";
                }
                else if (slend.Value.Trim().ToUpper() == "ZTO")
                {
                    shipType = "ZTO";
                }
                else if (slend.Value.Trim().ToUpper() == "YTO")
                {
                    shipType = "YTO";
                }
                else if (slend.Value.Trim().ToUpper() == "ZJS")
                {
                    shipType = "ZJS";
                }
                else if (slend.Value.Trim().ToUpper() == "CHP")
                {
                    // CHP maps to POSTB.
                    shipType = "POSTB";
                }
                else if (slend.Value.Trim().ToUpper() == "EYB")
                {
                    shipType = "EYB";
                }
                else if (slend.Value.Trim().ToUpper() == "OVE")
                {
                    // OVE maps to "EMS国际快递". Any code not listed falls through with the default.
                    shipType = "EMS国际快递";
                }
            }
            catch
            {
                return "其他物流";
            }
            // Reached for every matched or unmatched code. Only an exception takes the early
            // return.
            return shipType;

        }

        /// <summary>
        /// Picks a Dangdang carrier code. With no SLEND row, the carrier is inferred from the
        /// tracking number sSinv. Otherwise the stored code is mapped much like the Taobao version,
        /// but with "OTHER" as the default and fewer codes.
        /// </summary>
        public string GetShipCodeDANGDANG(string orderid, string sSinv)
        {
            Tiger.EShop.Entity.OrderDS.OrderPropertyRow slend = Tiger.EShop.BusinessLogic.OrderManager.Instance.GetDTOrderProperty_NoCache(orderid).FindByOrderIDKey(orderid, "SLEND");
            // Only this branch reads sSinv. A null sSinv makes the first Regex.IsMatch throw
            // ArgumentNullException.
            if (slend == null)
            {
                //编码规则
                if (System.Text.RegularExpressions.Regex.IsMatch(sSinv, @"^[A-Z]{2}[0-9]{9}[A-Z]{2}$|[0-9]{13}") && sSinv.Length == 13 && sSinv.Substring(0, 4) != "1900" && sSinv.Substring(0, 4) != "1201")
                {
                    // The regex accepts either 2 letters, 9 digits and 2 letters, or any run of 13
                    // digits. Together with the length-13 check and the excluded prefixes 1900 and
                    // 1201, both "AB123456789CD" and "1234567890123" give EMS.
                    return "EMS";
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(sSinv, @"^[\s]*[0-9]{13}[\s]*$") && (sSinv.Substring(0, 4) == "1900" || sSinv.Substring(0, 4) == "1201"))
                {
                    // Thirteen digits starting with 1900 or 1201 give "YDA". Surrounding spaces
                    // pass the regex but then fail the prefix test.
                    return "YDA";
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(sSinv, @"^[0-9]{12}$"))
                {
                    // Exactly 12 digits give SF.
                    return "SF";
                }
                else if (sSinv.StartsWith("220007", StringComparison.Ordinal))
                {
                    // Ordinal prefix test for "220007", checked only after all the digit-pattern
                    // rules.
                    return "STO";
                }
                else
                {
                    // Any tracking number not caught by the rules above is reported as OTHER.
                    return "OTHER";
                }
            }
            else
            {
                // With a SLEND row present, this mapping returns "YUNDA" for YDA, while the
                // inference branch returns "YDA". EMP, ZTO and OVE are not listed and come back as
                // OTHER.
                string shipType = "OTHER";
                if (slend.Value.Trim().ToUpper() == "")
                {
                    shipType = "OTHER";
                }
                else if (slend.Value.Trim().ToUpper() == "YDA")
                {
                    shipType = "YUNDA";
                }
                else if (slend.Value.Trim().ToUpper() == "SFE" || slend.Value.Trim().ToUpper() == "SCE")
                {
                    shipType = "SF";
                }
                else if (slend.Value.Trim().ToUpper() == "EMS" || slend.Value.Trim().ToUpper() == "COD")
                {
                    shipType = "EMS";
                }
                else if (slend.Value.Trim().ToUpper() == "STO")
                {
                    shipType = "STO";
                }
                else if (slend.Value.Trim().ToUpper() == "YTO")
                {
                    shipType = "YTO";
                }
                else if (slend.Value.Trim().ToUpper() == "ZJS")
                {
                    shipType = "ZJS";
                }
                else if (slend.Value.Trim().ToUpper() == "CHP")
                {
                    shipType = "POSTB";
                }
                else if (slend.Value.Trim().ToUpper() == "EYB")
                {
                    shipType = "EYB";
                }
                // Unlike the Taobao version there is no try/catch here. An exception from the
                // property lookup reaches the caller.
                return shipType;
            }
        }



    }
}
