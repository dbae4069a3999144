/*
 * Publishes a product style as a new on-sale Taobao item, and deletes or adds single SKUs on items
 * that already exist. Problems are reported through the errmsg string passed by reference, the Log
 * method and, when enabled, an error mail. ItemAdd builds the item from UnionMallBll lookups:
 * category, price, title, properties, HTML description and main photo. It sends one
 * ItemAddExecute2 call, and on success passes the new NumIid to the SKU, extra-image, SKU-refresh
 * and picture-update steps. SkuDel repeats a SKU deletion while the platform reports a timed ban,
 * treats some known messages as done, and mails a report when it gives up. SkuAdd sends one SKU
 * add request, and two private helpers turn a category's colour or size sales property into lists
 * of IDS entries.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.IO;
using System.Net.Mail;
using System.Threading;
using System.Net;

using UnionMallBll;
using UnionMallEntity;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Parser;
using Top.Api.Domain;
using Top.Api.Util;
using System.Configuration;
using System.Web.Script.Serialization;

using UnionMallSync.tmallsync;
using ImageItem = UnionMallSync.tmallsync.ImageItem;




namespace UnionMallSync.TBC2CLAZADA
{
    public partial class TBC2CLAZADAProduct : Handler, ISyncProduct
    {
        #region ISyncProduct 成员
        /// <summary>
        /// styleID arrives as the full ware code, which is kept in warecode and sent as OuterId. It
        /// is cut to its first 11 characters for lookups, so a code shorter than 11 characters
        /// throws before any try block. norPropstat decides whether the style's derived properties
        /// are appended to the item properties. Nothing is returned; failures are appended to
        /// errmsg, and a missing category stops the method before anything is sent.
        /// </summary>
        public void ItemAdd(string styleID, bool norPropstat, ref string errmsg)
        {
            string title = string.Empty;
            long Cid;
            string OriPrice;
            string colr = string.Empty;
            // Price starts at "0" so the check below can tell whether a split-style price was
            // found.
            string Price = "0";
            string desc;
            string pid = string.Empty;
            string PropertyAlias;
            string inputStr;
            string imgpath;
            float bi;
            string warecode = styleID;
            styleID = styleID.Substring(0, 11);
            string Tstyle = string.Empty;
            string realstyle = string.Empty, fakestyleid = string.Empty, stylekey = string.Empty;
            //判断该款式是否为一拖多
            IDictionary getSplitStyle = UnionMallBll.UMProductBLL.Instance.GetSplitStyleProperty(TBC2CLAZADASetting.UNION_MALL_ID, styleID);
            // When a split-style row exists, it seeds the colour, title and price used below. A
            // non-empty Tstyle marks the split case for the title rewrite and the photo path.
            if (getSplitStyle != null)
            {
                Tstyle = styleID;
                realstyle = (string)getSplitStyle["sourcestyle"];
                fakestyleid = ((string)getSplitStyle["fakestyle"]).Trim();
                colr = (string)getSplitStyle["defaultcolor"];
                title = (string)getSplitStyle["title"];
                // defaultprice must be a decimal in the row or the cast throws; it is formatted
                // with two decimals, e.g. 129.5 becomes "129.50".
                Price = ((decimal)getSplitStyle["defaultprice"]).ToString("f2");
            }
            else
            {
                realstyle = styleID;
            }
            // stylekey is fakestyle when present, otherwise the real style. Category, price, title
            // and photo lookups use it, while customer props, default colour and the HTML
            // description use the 11-character styleID.
            stylekey = string.IsNullOrEmpty(fakestyleid) ? realstyle : fakestyleid;
            try
            {
                // The category lookup runs twice. An empty result becomes the sentinel 999, and a
                // non-numeric result throws into the outer catch, which appends the message to
                // errmsg.
                Cid = long.Parse(UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(TBC2CLAZADASetting.UNION_MALL_ID, stylekey) == string.Empty ? "999" : UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(TBC2CLAZADASetting.UNION_MALL_ID, stylekey));
                // Because 999 is the sentinel, a stored category of 999 is also reported as not
                // chosen.
                if (Cid == 999)
                {
                    Log(styleID + "没有选择" + TBC2CLAZADASetting.UNION_MALL_NAME + "Category", "F");
                    errmsg += "没有选择" + TBC2CLAZADASetting.UNION_MALL_NAME + "Category";
                    return;
                }
                string sellerCids = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(TBC2CLAZADASetting.UNION_MALL_ID, stylekey);
                // Without a split-style price, the style's original price is used, so a normal
                // style is listed at its original price.
                if (decimal.Parse(Price) == 0)
                {
                    Price = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(TBC2CLAZADASetting.UNION_MALL_ID, stylekey).ToString("f2");
                }
                OriPrice = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(TBC2CLAZADASetting.UNION_MALL_ID, string.IsNullOrEmpty(fakestyleid) ? realstyle : fakestyleid).ToString("f2");
                // Only the ".00" text is removed, so 199.00 becomes "199" while 199.50 stays
                // "199.50"; the float parse below accepts both.
                OriPrice = OriPrice.Replace(".00", "");
                // Ratio of selling price to original price; float division by an original price of
                // 0 gives infinity or NaN rather than throwing.
                bi = float.Parse(Price) / float.Parse(OriPrice);
                string BackOrderDate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(stylekey);

                if (string.IsNullOrEmpty(title))
                {
                    title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(TBC2CLAZADASetting.UNION_MALL_ID, stylekey, 0, 0);
                }
                // For a split style, the title fetched for stylekey names the source style's
                // 8-character prefix. The fakestyle and real-style prefixes are both replaced by
                // the requested style's prefix, which needs both codes to have at least 8
                // characters.
                if (!string.IsNullOrEmpty(Tstyle) && !string.IsNullOrEmpty(title))
                {
                    if (!string.IsNullOrEmpty(fakestyleid))
                        title = title.Replace(fakestyleid.Substring(0, 8), Tstyle.Substring(0, 8));
                    title = title.Replace(realstyle.Substring(0, 8), Tstyle.Substring(0, 8));
                }

                // With no stored title, one is built from the title head, the style name and the
                // first 8 characters of styleID. It is then passed to Tools.GetTitle with both
                // prices and the back-order date.
                if (string.IsNullOrEmpty(title))
                {
                    title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(stylekey, TBC2CLAZADASetting.UNION_MALL_ID) +
                           UnionMallBll.UMProductBLL.Instance.GetStyleName(stylekey) + styleID.Substring(0, 8);
                    title = Tools.Instance.GetTitle(TBC2CLAZADASetting.UNION_MALL_ID ,title, OriPrice, Price, BackOrderDate ,styleID);
                }



                inputStr = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TBC2CLAZADASetting.UNION_MALL_ID, Cid.ToString(),styleID);
                // Colour fallback order: the split-style default colour, then the UpdateImage
                // style setting for the full ware code, then the style's default colour.
                if (string.IsNullOrEmpty(colr)) colr = UnionMallBll.UMProductBLL.Instance.GetStyleSetting(TBC2CLAZADASetting.UNION_MALL_ID, warecode, "UpdateImage");
                if (string.IsNullOrEmpty(colr)) colr = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleID);//为了包含“UpdateImage”
                // The fourth argument is true only for a split style. The path is checked with
                // File.Exists before upload, so a missing photo only leaves the main image off.
                imgpath = GetPhotoPath(stylekey, colr, 1, string.IsNullOrEmpty(Tstyle) ? false : true, 0);

                UnionMallSync.MALLHTML.WS html = new MALLHTML.WS();
                // The description HTML comes from the MALLHTML web service for the 11-character
                // styleID, and its newlines are removed before sending.
                desc = html.GetHtml(TBC2CLAZADASetting.UNION_MALL_ID, styleID, "");
                desc = desc.Replace("\n", ""); 

                // pid uses the two-argument GetItemCustomerProps, unlike inputStr above, which is
                // also filtered by styleID.
                pid = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TBC2CLAZADASetting.UNION_MALL_ID, Cid.ToString());
                PropertyAlias = "";

                //查询是否该品牌
                bool Bstat = UnionMallBll.UMPropertyBLL.Instance.GetbrandStatu(TBC2CLAZADASetting.UNION_MALL_ID, "20000", Cid.ToString(), "29485");
                string skupropial = "";
                // Bstat is true when the category has value 29485 of property 20000. Without it,
                // styles starting "03" add value 29534 of property 20000 to the props only. Other
                // styles send property 20000 as a custom input with the fixed alias text.
                if (!Bstat)
                {
                    if (styleID.Substring(0, 2) == "03")//c运饰品
                    {
                        skupropial = "20000:29534;";
                    }
                    else
                    {
                        pid += "20000;";
                        PropertyAlias += "Selbevo/norverex;";
                        inputStr += "20000:Selbevo/norverex";

                    }
                }
                //补新规则
                if (Cid == 50013618 || Cid == 50013617 || Cid == 50013619 || Cid == 50017668)
                {
                    // For the four listed categories, property 13729570 is filled with the
                    // 11-character styleID unless pid already names it. These additions use a
                    // comma in pid and a semicolon in inputStr.
                    if (!pid.Contains("13729570"))//波鞋新规则
                    {
                        pid += ",13729570";
                        PropertyAlias += "," + styleID;
                        inputStr += ";13729570:" + styleID;//补充新规则
                    }
                }

                //获取属性-String
                string strProductProp = UnionMallBll.UMPropertyBLL.Instance.GetProductMustProps(Cid.ToString());
                //获取派生属性-String
                string StrProductSkuProp;
                // When norPropstat is false, only the category's mandatory properties are sent.
                if (norPropstat)
                    StrProductSkuProp = UnionMallBll.UMPropertyBLL.Instance.GetProductProps(TBC2CLAZADASetting.UNION_MALL_ID, stylekey);
                else
                    StrProductSkuProp = string.Empty;

                // The derived properties are appended directly after the mandatory ones, with no
                // separator inserted.
                strProductProp = strProductProp + StrProductSkuProp;
                if (pid.Length > 0)
                {
                    // Drops one trailing semicolon from pid, e.g. "20000;" becomes "20000".
                    if (pid.Substring(pid.Length - 1, 1) == ";")
                        pid = pid.Substring(0, pid.Length - 1);
                }
                
                //增加自定义属性
                string customp = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomStyleProps(TBC2CLAZADASetting.UNION_MALL_ID, Cid.ToString(), styleID);
                // The custom property text is split on '|' into pids and alias, and both halves
                // are appended with commas for the two listed categories. If the text has no '|',
                // reading index 1 throws into the outer catch, which appends the message without
                // logging.
                string[] custompsplit = customp.Split('|');
                if (Cid == 50006846 || Cid == 50008882)
                {
                    if (pid.Length > 0)
                        pid += "," + custompsplit[0];
                    else
                        pid += custompsplit[0];
                    if (PropertyAlias.Length > 0)
                        PropertyAlias += "," + custompsplit[1];
                    else
                        PropertyAlias += custompsplit[1];
                }


                #region ItemAddRequest
                // Exceptions from building or sending the request are logged with the style and
                // added to errmsg once.
                try
                {
                   
                    ItemAddRequest req = new ItemAddRequest();
                    req.Cid = Cid;//商品所属的叶子类目id，必须为叶子类目id
                    req.OuterId = warecode;//商品的外部id
                    //该属性值是系统属性、用户属性、销售属性中的属性ID的组合
                    req.InputPids = pid;
                    req.InputStr = PropertyAlias;//用户自行输入自定义属性名和属性值
                    //在售onsale,库中instock
                    req.ApproveStatus = "onsale";
                    req.HasDiscount = false;
             
                    // With a brand, the configured default props lead, followed by the mandatory
                    // and derived properties; skupropial is used only in the no-brand branch.
                    if (Bstat)//判断品牌
                    {
                        req.Props = TBC2CLAZADASetting.Default_Props + strProductProp;
                    }
                    else
                    {
                        // Without a brand, Props is set only when some property text exists.
                        // Otherwise it stays null unless the "03" branch below adds SKU
                        // properties to it.
                        if (strProductProp != "" || StrProductSkuProp != string.Empty)

                            req.Props = strProductProp + skupropial;//商品属性的组成id和value组合
                    }
                    req.Num = 1;//商品数量
                    req.Price = Price;//商品价格

                    req.Type = "fixed";//商品类型fixed & auction
                    req.StuffStatus = "new";//商品属性 new & second
                    req.Title = title;//商品标题，最多20汉字
                    req.Desc = desc;//商品描述

                    req.LocationState = "广东";//省份
                    req.LocationCity = "广州";//城市
                    req.FreightPayer = "buyer";//运费承担方buyer，seller
                    req.PostageId = TBC2CLAZADASetting.PostageID;//运费模板ID
                    req.HasInvoice = true;//是否有发票
                    req.ValidThru = 14;//橱窗推荐时间
                    req.HasWarranty = false;//是否有保修
                    req.HasShowcase = true;//是否是橱窗推荐
                    req.HasDiscount = false;//会员打折
                    req.AuctionPoint = 5;//返点比例

                    req.SellerCids = sellerCids; //上架时发布到出售中的自定义目录
                    req.SubStock = 2;
                    // Ware codes starting "03" are published with their SKUs in the same call.
                    // Each of the four entries returned by AddSkuInExistsItemProp must hold a
                    // value, or ToString throws.
                    if (warecode.Substring(0, 2) == "03")
                    {
                        IDictionary skuInfo = AddSkuInExistsItemProp(warecode, Cid, Price);
                        req.SkuOuterIds = skuInfo["outids"].ToString();
                        req.SkuQuantities = skuInfo["skuQutys"].ToString();
                        req.SkuPrices = skuInfo["skuPrices"].ToString();
                        req.SkuProperties = skuInfo["skuProps"].ToString();
                        // Every SKU property pair must also appear in Props. Groups are split on
                        // ',' and pairs on ';', and a pair is appended with ';' unless Props
                        // already contains it as text. Example: "1:10;2:20,1:10;2:21" adds
                        // "1:10;", "2:20;" and "2:21;" once each. A null Props starts from the
                        // first pair, and empty pairs are skipped once Props has text.
                        string[] skuGroups = req.SkuProperties.Split(',');
                        foreach (string skuGroup in skuGroups)
                        {
                            string[] propPairs = skuGroup.Split(';');
                            foreach (string propPair in propPairs)
                            {
                                if (req.Props == null || !req.Props.Contains(propPair))
                                {
                                    req.Props += propPair + ";";
                                }
                            }
                        }
                    }
                    // The ImageItem stays empty when the photo file is missing, and req.Image then
                    // stays null, which the error mail uses to add the missing-photo tip.
                    ImageItem image = new ImageItem();
                    if (File.Exists(imgpath))
                    {
                        FileInfo imageFile2 = new FileInfo(imgpath);
                        FileItem fileitem2 = new FileItem(imageFile2);
                        req.Image = fileitem2;
                        image.FileName = imageFile2.Name;
                        image.ImageUrl = ConvertUrl(imgpath);
                    }

                    // The sell point is the special title of type 1 for the first 11 characters of
                    // stylekey. Failing that, it is the style description with all line breaks
                    // removed, if GetLength reports at most 150. A longer description leaves the
                    // sell point empty.
                    string st = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(TBC2CLAZADASetting.UNION_MALL_ID, stylekey.Substring(0,11), 1, 0);
                    if(string.IsNullOrEmpty(st))
                    {
                        string DescSp = UnionMallBll.UMProductBLL.Instance.GetStyleDesc(stylekey.Substring(0, 11));
                        if (Tools.Instance.GetLength(DescSp) > 150) { }
                        else
                        {
                            st = DescSp; st = st.Replace("\r\n", ""); st = st.Replace("\r", ""); st = st.Replace("\n", "");
                        }
                    }
                    req.SellPoint = st;
                    // The call takes fixed NEW stuff status and ONSALE approve status rather than
                    // the request's strings. Unset nullable fields become "" or 0, the freight
                    // payer text is mapped case-insensitively to the enum, and the mall name and
                    // host name are passed last.
                    ItemAddResponse rsp=TaobaoClient.Instance.SyncClient.ItemAddExecute2(req.Num.Value, req.Price, req.Type, Stuff_Status.NEW, req.Title, req.Desc, req.LocationState, req.LocationCity, req.Cid.Value, Approve_Status.ONSALE,
                           req.Props, (req.FreightPayer.ToUpper() == "BUYER") ? Freight_Payer.BUYER : Freight_Payer.SELLER, req.ValidThru.Value, (req.HasInvoice == null ? "" : req.HasInvoice.Value.ToString()),
                           (req.HasWarranty == null ? "" : req.HasWarranty.Value.ToString()),
                           (req.HasShowcase == null ? "" : req.HasShowcase.Value.ToString()), req.SellerCids,
                           (req.HasDiscount == null ? "" : req.HasDiscount.Value.ToString()),
                           req.PostageId == null ? 0 : req.PostageId.Value,
                           image, req.AuctionPoint == null ? 0 : req.AuctionPoint.Value,
                           req.PropertyAlias == null ? "" : req.PropertyAlias, req.InputPids == null ? "" : req.InputPids,
                           req.SkuProperties == null ? "" : req.SkuProperties,
                           req.SkuQuantities == null ? "" : req.SkuQuantities,
                           req.SkuPrices == null ? "" : req.SkuPrices,
                           req.SkuOuterIds == null ? "" : req.SkuOuterIds,
                           req.OuterId,
                           req.ProductId == null ? 0 : req.ProductId.Value,
                           req.InputStr == null ? "" : req.InputStr,
                           req.SellPromise == null ? "" : req.SellPromise.Value.ToString(),
                           req.SubStock == null ? 0 : req.SubStock.Value,
                           req.ChangeProp == null ? "" : req.ChangeProp,
                           req.SellPoint == null ? "" : req.SellPoint,
                           req.DescModules == null ? "" : req.DescModules,
                           req.IsOffline == null ? "" : req.IsOffline,
                           req.Barcode == null ? "" : req.Barcode,
                           req.SkuBarcode == null ? "" : req.SkuBarcode,
                           TBC2CLAZADASetting.UNION_MALL_NAME, System.Net.Dns.GetHostName());
                    
                            

                    // On failure, SubErrMsg falls back to ErrMsg and is added to errmsg once. It
                    // is mailed when SendEmailStat is "Y", except when the message contains "重复"
                    // (duplicate).
                    if (rsp.IsError)
                    {

                        Log("Taobao ItemAdd error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        if (rsp.SubErrMsg == null) rsp.SubErrMsg = rsp.ErrMsg;
                        if (!errmsg.Contains(rsp.SubErrMsg)) errmsg += rsp.SubErrMsg + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            if (!(rsp.SubErrMsg.Contains("重复")))
                            {
                                StringBuilder body = new StringBuilder();
                                body.AppendLine("<span>TBC2C 运行ItemAddResponse时出错:");
                                body.AppendLine("</br>");
                                body.AppendLine("出错信息:" + rsp.SubErrMsg);
                                body.AppendLine("</br>");
                                if (null==req.Image)
                                {
                                    body.AppendLine("</br>");
                                    body.AppendLine("TIPS :该款号的默认颜色" + colr + "色在imagehost.example上找不到??_1_2_1_1000_1000的实物图");
                                    body.AppendLine("</br>");

                                }
                                body.AppendLine("详细参数: ");
                                body.AppendLine("</br>");
                                body.AppendLine("商品名称: " + req.Title);
                                body.AppendLine("</br>");
                                body.AppendLine("商品Cid= " + req.Cid);
                                body.AppendLine("</br>");
                                body.AppendLine("商品OuterId= " + req.OuterId);
                                body.AppendLine("</br>");
                                body.AppendLine("商品Type: " + req.Type);
                                body.AppendLine("</br>");
                                body.AppendLine("商品新旧程度: " + req.StuffStatus);
                                body.AppendLine("</br>");
                                body.AppendLine("商品价格: " + req.Price + "元");
                                body.AppendLine("</br>");
                                body.AppendLine("商品所在地: 广东广州");
                                body.AppendLine("</br>");
                                body.AppendLine("商品描述: " + req.Desc);
                                body.AppendLine("</br>");
                                body.AppendLine("操作人:" + Environment.UserName);
                                body.AppendLine("</br>");
                                body.AppendLine("操作机号:" + Environment.MachineName);
                                body.AppendLine("</br>");
                                body.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemAddResponse方法时出错", body.ToString());
                            }
                        }
                    }
                    else
                    {
                        // Once the item exists, its SKUs are added by NumIid before the extra
                        // images are uploaded.
                        AddSkuInExistsItem(rsp.Item.NumIid, ref errmsg);
                        int newpicnum = 2;
                        // Image slots 2 to 10 are tried in order. newpicnum starts at 2 and rises
                        // with each non-empty result, so the loop stops after four successful
                        // uploads. For example, successes at j = 2, 3, 5 and 7 end it at j = 7.
                        for (int j = 2; j <= 10; j++)
                        {
                                string IsItemAddSuccess = ItemImangeUpload(rsp.Item.NumIid, stylekey, colr, j, ref errmsg, getSplitStyle==null?false:true, newpicnum);//是否上传主图
                            if (!string.IsNullOrEmpty(IsItemAddSuccess))
                            {
                                newpicnum++;
                            }
                            if (newpicnum == 6)
                            {
                                break;
                            }
                        }
                        //更新taobao的SKU数据到LZ
                        if (rsp.Item.OuterId == null)
                        {
                            // Both branches refresh the SKU data for the 11-character style with
                            // the same call.
                            UnionMallBll.UMProductBLL.Instance.GetSku( TBC2CLAZADASetting.UNION_MALL_ID,styleID,string.Empty);
                        }
                        else
                            UnionMallBll.UMProductBLL.Instance.GetSku(TBC2CLAZADASetting.UNION_MALL_ID, styleID,string.Empty);
                        // The picture update receives the new NumIid as text together with
                        // stylekey.
                        UpdateItemPPWWPic( rsp.Item.NumIid.ToString() , stylekey);
                    }


                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                    Log(styleID + ex.Message, "F");
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Failures before the request block, such as category, price or property lookups,
                // are appended here without the duplicate check or a log entry.
                errmsg += ex.Message + " ";
            }


        }
        #endregion

        //下架库存为0或不够一套的SKU
        public void UpdateDelistingInvy(ref string errmsg)
        {

            List<Top.Api.Domain.Item> items = GetInventoryItems(ref errmsg);
            items.Clear();
            //先删Sku
            foreach (Top.Api.Domain.Item item in items)
            {
                // Items whose OuterId is "Y" are skipped; the others are passed to
                // updateSkuInvyNew with 1 as the third argument.
                if (item.OuterId != "Y")
                {
                    try
                    {
                        updateSkuInvyNew(item.OuterId, ref errmsg, 1);
                    }
                    catch
                    {
                        // The catch adds nothing to errmsg and moves on, so one failing item does
                        // not stop the rest.
                        continue;
                    }
                }
            }
        }
        //获取标配属性
        private List<IDS> normalColrIDS(string categoryID)
        {
            List<IDS> ids = new List<IDS>();
            // Sale properties come from the parent mall UNION_MALL_FATER for the given category.
            UMProductDS.UMPropertyDataTable propDT = UnionMallBll.UMPropertyBLL.Instance.GetSaleProp(TBC2CLAZADASetting.UNION_MALL_FATER, categoryID);
            if (propDT.Rows.Count > 0)
            {
                UMProductDS.UMPropertyOptionDataTable optionDT = new UMProductDS.UMPropertyOptionDataTable();
                foreach (UMProductDS.UMPropertyRow p in propDT.Rows)
                {
                    // Only the colour sales property's options are kept; if several rows qualify,
                    // the last one's options replace the earlier ones.
                    if (p.IsSalesProperty == "Y" && p.IsColorProperty == "Y")
                    {
                        optionDT = UnionMallBll.UMPropertyBLL.Instance.GetValues(TBC2CLAZADASetting.UNION_MALL_FATER, p.PropertyID, categoryID);
                    }
                }
                if (optionDT.Rows.Count > 0)
                {
                    foreach (UMProductDS.UMPropertyOptionRow opt in optionDT.Rows)
                    {
                        // Each option becomes an IDS with only the colour ids set and Status "N".
                        IDS id = new IDS();
                        id.ColrPID = opt.PropertyID;
                        id.ColrVID = opt.OptionID;
                        id.Status = "N";
                        ids.Add(id);
                    }
                }
            }
            // The list is empty when no property or option matches.
            return ids;
        }
        //获取尺码属性
        private List<IDS> normalSizeIDS(string categoryID)
        {
            List<IDS> ids = new List<IDS>();
            UMProductDS.UMPropertyDataTable propDT = UnionMallBll.UMPropertyBLL.Instance.GetSaleProp(TBC2CLAZADASetting.UNION_MALL_FATER, categoryID);
            if (propDT.Rows.Count > 0)
            {
                UMProductDS.UMPropertyOptionDataTable optionDT = new UMProductDS.UMPropertyOptionDataTable();
                foreach (UMProductDS.UMPropertyRow p in propDT.Rows)
                {
                    // The size property is a sales property whose colour flag is blank after
                    // trimming; the same last-match-wins rule applies.
                    if (p.IsSalesProperty == "Y" && p.IsColorProperty.Trim() == "")
                    {
                        optionDT = UnionMallBll.UMPropertyBLL.Instance.GetValues(TBC2CLAZADASetting.UNION_MALL_FATER, p.PropertyID, categoryID);
                    }
                }
                if (optionDT.Rows.Count > 0)
                {
                    foreach (UMProductDS.UMPropertyOptionRow opt in optionDT.Rows)
                    {
                        // Size entries also carry the option's display name.
                        IDS id = new IDS();
                        id.SizePID = opt.PropertyID;
                        id.SizeVID = opt.OptionID;
                        id.SizeName = opt.Name;
                        id.Status = "N";
                        ids.Add(id);
                    }
                }
            }
            return ids;
        }
        /// <summary>
        /// Deletes the SKU with the given properties from item IID, sending num as ItemNum, and
        /// returns true when the SKU was removed or treated as gone. skus is replaced with the
        /// item's current SKUs only on the quantity error. On success, errmsg is cleared
        /// completely, including text the caller added before.
        /// </summary>
        public bool SkuDel(long IID, string props, int num, string sku, ref List<Sku> skus, ref string errmsg)
        {
            string ErrMsg = string.Empty;
            ItemSkuDeleteRequest itemskudeleteReq = new ItemSkuDeleteRequest();
            itemskudeleteReq.NumIid = IID;
            itemskudeleteReq.Properties = props;
            itemskudeleteReq.ItemNum = num;
            bool Isdel = false;

            int bancount = 0;
            // The outer loop gives up after five failed rounds. bancount rises on an error
            // response, and an exception without a known message leaves Isdel false and also
            // raises bancount.
            while (!Isdel && bancount < 5)
            {
                try
                {
                    // Each round sends the delete once and then handles a timed ban.
                    ItemSkuDeleteResponse itemskudeleteResp = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(itemskudeleteReq,
                        TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.TOP_INTERFACE_URL, TBC2CLAZADASetting.APP_KEY, TBC2CLAZADASetting.APP_SERCET, TBC2CLAZADASetting.TOP_SESSION);
                    // Up to five ban waits per round. When the space-stripped SubErrMsg contains
                    // "Thisbanwilllastfor", the wait in seconds is read at index 18: two digits if
                    // the stripped text is longer than 30 characters, one otherwise. For example,
                    // "12" at indexes 18 and 19 sleeps 12 seconds before retrying. Any other
                    // error, or a success, leaves the loop.
                    for (int i = 0; i < 5; i++)
                    {

                        if (itemskudeleteResp.IsError)
                        {
                            string errstr = itemskudeleteResp.SubErrMsg;
                            errstr = errstr.Replace(" ", "");
                            if (errstr.Contains("Thisbanwilllastfor"))
                            {
                                int bt = errstr.Length > 30 ? int.Parse(errstr.Substring(18, 2)) : int.Parse(errstr.Substring(18, 1));
                                Thread.Sleep(bt * 1000);
                                itemskudeleteResp = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(itemskudeleteReq,
                                                             TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.TOP_INTERFACE_URL, TBC2CLAZADASetting.APP_KEY, TBC2CLAZADASetting.APP_SERCET, TBC2CLAZADASetting.TOP_SESSION);
                                if (!itemskudeleteResp.IsError)
                                {
                                    break;
                                }
                            }
                            else
                                break;
                        }
                        else
                            break;
                    }

                    if (itemskudeleteResp.IsError)
                    {
                        // A "no SKU record for these properties" reply counts as already deleted.
                        if (itemskudeleteResp.SubErrMsg.Contains("您所传入的属性找不到对应的sku记录"))
                            Isdel = true;
                        else
                        {
                            // On a "listed quantity must be greater than 0" reply, the item's SKUs
                            // are reloaded into skus and passed to LastSkuUpdate. If that returns
                            // true, the delete is sent again.
                            if (itemskudeleteResp.SubErrMsg.Contains("上架的数量必须大于0"))
                            {
                                Item item = GetItem(IID, ref errmsg);
                                skus = item.Skus;
                                bool isd = LastSkuUpdate(IID, props, num, sku, skus, ref errmsg);
                                if (isd)
                                {
                                    itemskudeleteResp = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(itemskudeleteReq,
                                        TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.TOP_INTERFACE_URL, TBC2CLAZADASetting.APP_KEY, TBC2CLAZADASetting.APP_SERCET, TBC2CLAZADASetting.TOP_SESSION);
                                    isd = !itemskudeleteResp.IsError || itemskudeleteResp.SubErrMsg.Contains("您所传入的属性找不到对应的sku记录");
                                }
                                Isdel = isd;
                            }
                            else
                            {
                                // Other errors increment Del and keep the message for the mail.
                                Del++;
                                ErrMsg = itemskudeleteResp.SubErrMsg;
                            }
                            Isdel = false;
                        }
                        // Every error response uses up one of the five rounds.
                        bancount++;
                    }
                    else
                    {
                        Isdel = true;
                    }
                }
                catch (Exception ex)
                {
                    if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                    Log(IID + " -- " + ex.Message, "F");
                    // These three exact messages (zero quantity, SKU not found, no matching
                    // product) call itemDelisting for the item and SKU and end the loop as done.
                    if (ex.Message == "isv.item-update-service-error:FORBIDDEN_QUANTITY_ZERO_ERROR:上架的数量必须大于0" ||
                        ex.Message == "isv.invalid-parameter:sku-properties:您所传入的属性找不到对应的sku记录" ||
                        ex.Message == "isv.item-update-service-error:IC_CHECKSTEP_SPU_NOT_EXIST:您发布的商品无对应产品，请登录“TBC2C网”先行发布产品")
                    {
                        itemDelisting(IID, sku, ref errmsg);
                        Isdel = true;
                    }
                    else
                        Isdel = false;
                    ErrMsg = ex.Message;
                    bancount++;
                }
            }
            // When the rounds run out, the last error is mailed if SendEmailStat is "Y". A tip is
            // added for the size-height attribute error or the generic system error.
            if (!Isdel)
            {
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder body = new StringBuilder();
                    body.AppendLine("<span>TBC2C 运行ItemSkuDeleteResponse时出错:");
                    body.AppendLine("</br>");
                    body.AppendLine("出错信息:" + ErrMsg);
                    body.AppendLine("</br>");
                    body.AppendLine("详细参数: ");
                    body.AppendLine("</br>");
                    body.AppendLine("商品SKU= " + sku);
                    body.AppendLine("</br>");
                    body.AppendLine("商品IID= " + itemskudeleteReq.NumIid);
                    body.AppendLine("</br>");
                    if (ErrMsg.Contains("建议身高(尺码)"))
                    {
                        body.AppendLine("TIPS: 请在EO上对该款的扩展属性中的TBC2C相关的“建议身高尺码”填选完整");
                        body.AppendLine("</br>");
                    }
                    else if (ErrMsg.Contains("系统错误，请稍后再试"))
                    {
                        body.AppendLine("TIPS: 错误原因为本次更新库存遇到无法删除的sku。若此邮件重复出现，请前往淘宝后台删除改商品所有sku，再执行更新库存");
                        body.AppendLine("</br>");
                    }
                    body.AppendLine("商品属性: " + itemskudeleteReq.Properties);
                    body.AppendLine("</br>");
                    body.AppendLine("操作人:" + Environment.UserName);
                    body.AppendLine("</br>");
                    body.AppendLine("操作机号:" + Environment.MachineName);
                    body.AppendLine("</br>");
                    body.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行ItemSkuDeleteResponse时出错", body.ToString());
                }
            }
            else
                errmsg = "";
            if (Isdel)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Adds one SKU with the given properties, price, quantity and outer id to item IID, and
        /// returns true only on a non-error response.
        /// </summary>
        public bool SkuAdd(long IID, string properties, string price, long Invy, string OuterID, ref string errmsg)
        {
            ItemSkuAddRequest req = new ItemSkuAddRequest();
            req.NumIid = IID;
            req.Properties = properties;
            req.Quantity = Invy;
            req.OuterId = OuterID;
            req.Price = price;

            try
            {
                ItemSkuAddResponse response = TaobaoClient.Instance.SyncClient.ItemSkuAddExecute2(req, TBC2CLAZADASetting.UNION_MALL_NAME);

                if (response.IsError)
                {
                    Log("Taobao SkuAdd error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // The duplicate check looks at SubErrMsg alone, while the added text is
                    // prefixed with OuterID and "SkuAdd"; a null SubErrMsg adds nothing.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg += OuterID + " SkuAdd " + response.SubErrMsg + " ";
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder body = new StringBuilder();
                        body.AppendLine("<span>TBC2C 运行SkuAdd方法时出错:");
                        body.AppendLine("</br>");
                        body.AppendLine("出错信息:" + response.SubErrMsg);
                        body.AppendLine("</br>");
                        body.AppendLine("详细参数: ");
                        body.AppendLine("</br>");
                        body.AppendLine("商品Iid= " + req.NumIid);
                        body.AppendLine("</br>");
                        body.AppendLine("商品Skun= " + req.OuterId);
                        body.AppendLine("</br>");
                        body.AppendLine("商品Properties： " + req.Properties);
                        body.AppendLine("</br>");
                        body.AppendLine("商品库存： " + req.Quantity);
                        body.AppendLine("</br>");
                        body.AppendLine("操作人:" + Environment.UserName);
                        body.AppendLine("</br>");
                        body.AppendLine("操作机号:" + Environment.MachineName);
                        body.AppendLine("</br>");
                        body.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行SkuAdd方法时出错", body.ToString());
                    }
                    return false;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                // Exceptions are added to errmsg once, logged with the OuterID, and return false.
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                Log(OuterID + ex.Message, "F");
                return false;
            }
        }


    }
}
