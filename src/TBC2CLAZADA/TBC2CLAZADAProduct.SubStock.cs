/*
 * Pushes local style data onto existing Taobao listings for the TBC2C mall and sets their
 * stock-deduction mode. ItemUpdateALL gathers the category, seller categories, price, title, main
 * photo, HTML description and property strings from the business layer, finds the listings for the
 * style through GetSearchItem, sends one ItemUpdateExecute2 call per listing whose category
 * matches, and then refreshes that listing's images. UpdatSubStock walks the on-sale and warehouse
 * listings and passes each outer id to ItemUpdateSub_stock, which sends only the item id and the
 * sub-stock value. Errors are added once each to the shared errmsg string, logged, and mailed when
 * SendEmailStat is "Y".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Collections;
using System.Configuration;

using Aop =LeFeng.POP.OpenAPI;
using tigerCom = Tiger.Common;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;

using System.IO;

namespace UnionMallSync.TBC2CLAZADA
{
    public partial class TBC2CLAZADAProduct : Handler, ISyncProduct
    {
        #region "Variables..."

        private String Errmsg = String.Empty;

        private int Del = 0;

        #endregion "Variables"

        #region "ItemUpdateALL"

        /// <summary>
        /// Rebuilds the title, description, photo, seller categories and props for every listing of
        /// styleID and sends them as one update per listing. errmsg must not be null because
        /// Contains is called on it, and a message already present in it is not added again.
        /// </summary>
        public void ItemUpdateALL(string styleID, ref string errmsg)
        {
            string title = "";
            string sellerCids = string.Empty;
            string photo = "";
            long cid;

            string Price;

           
            string CustomerProps = "";
            string tCustomerProps = "";
            string InputPids;
            string InputString = "";
            string htmlCode = string.Empty;
            string supplierCode = "";

            bool isbrandID;
            string FProp = "";
            string ZProp = "";
            string AProp = "";
            string HtmlPath = "";
            string ext = "";
            float PriceChu;

            System.Collections.ArrayList ItemImgtLists = new System.Collections.ArrayList();

            //获取对应淘宝的默认类目[不能处理多类目对应，而且长款毛衣对应不同的类目-要对应多个类目。在YN类目表中要处理这个问题]            
            cid = long.Parse(UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(TBC2CLAZADASetting.UNION_MALL_ID, styleID) == String.Empty ? "999" : UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(TBC2CLAZADASetting.UNION_MALL_ID, styleID));
            // The line above turns an empty default category into 999. A style with no mapped
            // category therefore returns here before any API call, and nothing is added to errmsg.
            if(cid == 999) return;
            //获取对应淘宝的刊登类目
            sellerCids = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(TBC2CLAZADASetting.UNION_MALL_ID, styleID);
            //原价
            string oriPrice = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(TBC2CLAZADASetting.UNION_MALL_ID, styleID).ToString("f2");
            // Price and oriPrice come from the same lookup, each formatted with two decimals.
            // Removing ".00" only changes whole amounts: 120.00 becomes "120", so PriceChu is
            // 120/120 = 1, while 99.50 stays "99.50".
            Price = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(TBC2CLAZADASetting.UNION_MALL_ID, styleID).ToString("f2");
            Price = Price.Replace(".00", "");
            PriceChu = float.Parse(oriPrice) / float.Parse(Price);
            Price = Price.Replace(".00", "");

            string backdate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(styleID);

            //获得商品标题前半段
            title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(TBC2CLAZADASetting.UNION_MALL_ID, styleID, 0, 0);
            // A special title stored for the style is used as it is. Otherwise the title head, the
            // style name and the first eight characters of styleID are joined and passed to
            // Tools.GetTitle with both prices and the back-order date. On that path styleID must
            // be at least eight characters long, or Substring throws.
            if (String.IsNullOrEmpty(title))
            {
                title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(styleID, TBC2CLAZADASetting.UNION_MALL_ID) +
                             UnionMallBll.UMProductBLL.Instance.GetStyleName(styleID) +
                             styleID.Substring(0, 8);
                title = Tools.Instance.GetTitle(TBC2CLAZADASetting.UNION_MALL_ID, title, Price, oriPrice, backdate, styleID);
            }
            //获得商品导入图片
            photo = UnionMallBll.UMProductBLL.Instance.GetStyleSetting(TBC2CLAZADASetting.UNION_MALL_ID, styleID, "UpdateImage");
            // The UpdateImage style setting picks the photo, with the style's default colour as
            // the fallback. GetPhotoPath turns that into the local file path that is later checked
            // with File.Exists before upload.
            if (String.IsNullOrEmpty(photo))
                photo = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleID);

            photo = GetPhotoPath(styleID, photo, 1, false, 0);

            UnionMallSync.MALLHTML.WS webHtml = new UnionMallSync.MALLHTML.WS();
            htmlCode = webHtml.GetHtml(TBC2CLAZADASetting.UNION_MALL_ID, styleID, "");
            // Newlines are removed from the description HTML before it is sent as Desc.
            htmlCode = htmlCode.Replace("\n", "");
            //自定义销售属性===============[Style=20000 的SKU表示是自定义属性SKU,对应的value则按实际搭配的情况设置尺码对应的qty与iid]
            //必填属性[SKU属性]
            CustomerProps = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TBC2CLAZADASetting.UNION_MALL_ID, cid.ToString());//比如：20000:29475
            //选填属性[Title属性]
            InputString = "";
            //比如20000:29475;20000:32258298
            tCustomerProps = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TBC2CLAZADASetting.UNION_MALL_ID, cid.ToString(), styleID);

            isbrandID = UnionMallBll.UMPropertyBLL.Instance.GetbrandStatu(TBC2CLAZADASetting.UNION_MALL_ID, "20000", cid.ToString(), "29485");
            FProp = UnionMallBll.UMPropertyBLL.Instance.GetProductMustProps(cid.ToString());
            AProp = UnionMallBll.UMPropertyBLL.Instance.GetProductProps(TBC2CLAZADASetting.UNION_MALL_ID, styleID);
            // ZProp is the category's required props followed by the style's own props, and it is
            // the list later merged into each listing's current Props. In the else branch below,
            // AProp is already part of ZProp, so the test amounts to ZProp being non-empty. If
            // ZProp then lacks Default_Props, it is rebuilt as Default_Props + CustomerProps + ":"
            // + InputString + ";" + ZProp. InputString is still empty there, so with CustomerProps
            // "20000:29475" the front becomes "20000:29485;20000:29475:;".
            ZProp = FProp + AProp;
            // When the brand check fails, the brand is sent as free input. "20000" is appended to
            // CustomerProps, which later becomes InputPids, and the brand text becomes
            // InputString. For the four listed categories a model label and the first eight
            // characters of styleID are added as well. ZProp keeps its fetched value in this
            // branch.
            if (!isbrandID)
            {
                    CustomerProps = CustomerProps + "20000";
                    InputString = "Selbevo/恒岳";
                    tCustomerProps = tCustomerProps + "20000:Selbevo/恒岳";
                    if (cid == 50013618 || cid == 50013617 || cid == 50013619 || cid == 50017668)
                    {
                        InputString = InputString + ";型号;" + styleID.Substring(0, 8) + ";";
                        tCustomerProps += ":型号:" + styleID.Substring(0, 8);
                    }
            }
            else
               if (ZProp != string.Empty || AProp != string.Empty)
                    if (!ZProp.Contains(TBC2CLAZADASetting.Default_Props))
                        ZProp = TBC2CLAZADASetting.Default_Props + CustomerProps + ":" + InputString + ";" + ZProp;

            //是否指定了淘宝商品的iid<是否已经上传商品>
            List<Top.Api.Domain.Item> Items = GetSearchItem (styleID, ref errmsg);
            // A null search result or an empty styleID goes to the log in the else branch. An
            // empty list sends nothing and logs nothing.
            if (!String.IsNullOrEmpty(styleID) && Items != null)
            {
                if (Items.Count > 0)
                {
                   foreach (Top.Api.Domain.Item tbItem in Items)
                        {
                            // A listing whose Taobao category differs from the mapped cid is only
                            // logged with the old and new cid. It gets no field update and no
                            // image refresh.
                            if (tbItem.Cid != cid)
                            {
                                long iid = tbItem.NumIid;
                                Log(tbItem.Cid + "更改为" + cid, "F");
                            }
                            else
                            {
                                long iid = tbItem.NumIid;
                                //调用淘宝API，按styleID更新对应的商品标题，描述，属性等信息。
                                ItemUpdateRequest req = new ItemUpdateRequest();
                                req.NumIid = iid;
                                req.Title = title;
                            req.Desc = htmlCode;
                                //自定义类目比如：20000000321
                                req.SellerCids = sellerCids;
                            req.Barcode = "";
                            req.SkuBarcode = "";

                                // strProps merges the listing's current props with the new ones,
                                // and req.Props is set to the merged value.
                                String[] PropS=ZProp.Split(new char[] { ';' });
                                string strProps  = tbItem.Props;
                            // Contains is a plain substring test. An empty segment, such as the
                            // one after a trailing ';', is always found and adds nothing, and a
                            // pair whose text already appears inside Props is not added again.
                            // Example: Props "a:1" with ZProp "a:1;b:2;" gives "a:1;b:2".
                            foreach (string s in PropS)
                            {
                                if (!strProps.Contains(s))
                                {
                                    strProps = strProps + ";" + s;
                                }
                            }
                                req.Props = strProps;
                                req.InputPids = CustomerProps;
                                req.InputStr=InputString;
                            UnionMallSync.tmallsync.ImageItem imgItemFront = new UnionMallSync.tmallsync.ImageItem();
                            // The main image is attached only when the photo file exists locally;
                            // otherwise the update goes out without Image. imgItemFront gets the
                            // file name and the URL form from ConvertUrl.
                            if (File.Exists(photo))
                            {
                                FileInfo OneFile = new FileInfo(photo);
                                FileItem onefileitem = new FileItem(OneFile);
                                req.Image = onefileitem;
                                imgItemFront.FileName = OneFile.Name;
                                imgItemFront.ImageUrl = ConvertUrl(photo);
                            }
                            try
                            {
                                // The positional call passes the request fields set above plus
                                // fixed values: the empty freight payer, Approve_Status.ALL,
                                // zeros, 7L, the empty stuff status, and the mall nick last.
                                // Fields never set on req, such as Price and the SKU lists, are
                                // passed with their unset values.
                                ItemUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(
                                   req.NumIid.Value
                                    ,req.Title
                                    ,req.Price
                                    ,req.SkuQuantities
                                    ,req.SkuPrices
                                    ,req.SkuPrices
                                    , req.SkuOuterIds
                                    , req.Props
                                    , req.InputStr
                                    , req.InputPids
                                    , req.PropertyAlias
                                    , req.ChangeProp
                                    , req.Desc
                                    , ""
                                    , req.IsOffline
                                    , UnionMallSync.tmallsync.Freight_Payer.empty
                                    , UnionMallSync.tmallsync.Approve_Status.ALL
                                    , 0
                                    , req.SellPoint
                                    , req.DescModules
                                    , req.Barcode
                                    , req.SkuBarcode
                                    , 0
                                    , ""
                                    , "", 7L
                                    , req.SellerCids
                                    , UnionMallSync.tmallsync.Stuff_Status.EMPTY
                                    , req.LocationState
                                    , req.LocationCity
                                    , TBC2CLAZADASetting.UNION_MALL_NAME);
                                // On an API error, ErrMsg is added to errmsg once. The
                                // invalid-SKU-price sub-error is handled by calling
                                // AddSkuInExistsItem for this listing instead of logging and
                                // mailing. Any other error is logged and, when SendEmailStat is
                                // "Y", mailed to this mall's F, T and C roles.
                                if (response.IsError)
                                {
                                    if (!errmsg.Contains(response.ErrMsg)) errmsg = errmsg + response.ErrMsg + " ";
                                    if (response.SubErrMsg != null && response.SubErrMsg.Trim() == "传入的sku价格不合法")
                                    {
                                        this.AddSkuInExistsItem(iid, ref errmsg);
                                    }
                                    else
                                    {
                                        Log("Taobao 更新自定义Catetory error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                        //发送邮件通知相关人员
                                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                        {
                                            StringBuilder sbContext = new StringBuilder(); ;
                                            sbContext.AppendLine("<span>TALRIBEX 运行" + "ItemUpdateResponse" + "时出错:");
                                            sbContext.AppendLine("</br>");
                                            sbContext.AppendLine("出错信息:" + response.SubErrMsg);
                                            sbContext.AppendLine("</br>");
                                            sbContext.AppendLine("详细参数: ");
                                            sbContext.AppendLine("</br>");
                                            sbContext.AppendLine("商品名称: " + req.Title);
                                            sbContext.AppendLine("</br>");
                                            sbContext.AppendLine("商品Cid= " +req.NumIid);
                                            sbContext.AppendLine("</br>");
                                            sbContext.AppendLine("商品描述: " + req.Desc);
                                            sbContext.AppendLine("</br>");
                                            sbContext.AppendLine("SellerCids: " + req.SellerCids);
                                            sbContext.AppendLine("</br>");
                                            sbContext.AppendLine("操作人:" + Environment.UserName);
                                            sbContext.AppendLine("</br>");
                                            sbContext.AppendLine("操作机号:" + Environment.MachineName);
                                            sbContext.AppendLine("</br>");
                                            sbContext.AppendLine("</span>");
                                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"),
                                           Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemUpdateResponse方法时出错", sbContext.ToString());
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                 // An exception from the update is recorded and logged but does
                                 // not stop the loop, so the image step below still runs.
                                 if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                                 Log("更新自定义Catetory" + ex.Message, "F");
                            }

                            // Runs for every listing whose category matched, whether its update
                            // succeeded, failed or threw. With several matching listings it is
                            // called once per listing with the same styleID.
                            ItemImageUpdate(styleID, ref errmsg);
                            }
                        }
                }
            }
            else
            {
                // Reached only when GetSearchItem returns null or styleID is empty; the case is
                // logged and errmsg is not changed here.
                Log(styleID + "在" + TBC2CLAZADASetting.UNION_MALL_NAME + "更新属性或类目Error", "F");
            }
        }
        #endregion "End of ItemUpdateALL"

        #region "UpdatSubStock"
        /// <summary>
        /// 更新淘宝仓库中有Barcode的SKU的库存-到店模式
        /// 淘宝仓库给所有SKU一个库存数,以支持与订单创建顺序的吻合.若遇到现有库存数不够,宝贝会自动下架.
        /// 已下架宝贝对应的SKU库存设置为0,超卖时宝贝也会下架.
        /// </summary>

        public void UpdatSubStock(int type, ref string errmsg)
        {
            //调用淘宝AP读取在售商品，更新这些SKU对SSIinv库存表的反写【再下单就不能多下了】
            List<Top.Api.Domain.Item> Items = GetOnSaleItems(ref errmsg);
            // Both lists must be non-null because foreach runs on them directly. Each listing's
            // OuterId is used as the styleID, so ItemUpdateSub_stock searches again and updates
            // every listing returned for that outer id. A listing found in both lists, or one that
            // shares an outer id with another, is updated more than once.
            foreach (Top.Api.Domain.Item item in Items)
            {
                this.ItemUpdateSub_stock(item.OuterId, type, ref errmsg);
            }
            //调用淘宝AP读取在仓库商品，更新这些SKU对SSIinv库存表的反写【设置为0不能下单】
            Items = GetInventoryItems(ref errmsg);
            // The warehouse pass gets the same type value as the on-sale pass.
            foreach (Top.Api.Domain.Item item in Items)
            {
                this.ItemUpdateSub_stock(item.OuterId, type, ref errmsg);
            }
        }

        /// <summary>
        /// Sends sub_stock = type to each listing found for styleID. Apart from the mall nick at
        /// the end, every text argument is an empty string, so only the item id and SubStock carry
        /// values. A null result, an empty styleID or an empty list sends nothing.
        /// </summary>
        public void ItemUpdateSub_stock(string styleID, int type, ref string errmsg)
        {
            System.Collections.Generic.List<Top.Api.Domain.Item> Items = GetSearchItem(styleID, ref errmsg);
            if (!String.IsNullOrEmpty(styleID) && Items != null)
            {
                if (Items.Count > 0)
                {
                    foreach (Top.Api.Domain.Item tbItem in Items)
                    {

                        ItemUpdateRequest Item = new ItemUpdateRequest();
                        try
                        {
                            Item.NumIid = tbItem.NumIid;
                            Item.SubStock = type;

                            ItemUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(
                               Item.NumIid.Value
                                , ""
                                , ""
                                , ""
                                , ""
                                , ""
                                , ""
                                , ""
                                , ""
                                , ""
                                , ""
                                , ""
                                , ""
                                , ""
                                , ""
                                , UnionMallSync.tmallsync.Freight_Payer.empty
                                , UnionMallSync.tmallsync.Approve_Status.ALL
                                , 0
                                , ""
                                , ""
                                , ""
                                , ""
                                , Item.SubStock.Value
                                , ""
                                , ""
                                , 0
                                , ""
                                , UnionMallSync.tmallsync.Stuff_Status.EMPTY
                                , ""
                                , ""
                                , TBC2CLAZADASetting.UNION_MALL_NAME);
                            // Here SubErrMsg, not ErrMsg, is added to errmsg, and only when it is
                            // non-null and not already present. ErrMsg and ErrCode go to the log.
                            if (response.IsError)
                            {
                                Log("TBC2C UpdateSubStock error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";
                                //发送邮件通知相关人员
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder sbContext = new StringBuilder(); ;
                                    sbContext.AppendLine("<span>" + TBC2CLAZADASetting.UNION_MALL_ID + " 调用ItemUpdateSub_stock方法时出错:");
                                    sbContext.AppendLine("</br>");
                                    sbContext.AppendLine("出错信息: " + response.SubErrMsg);
                                    sbContext.AppendLine("</br>");
                                    sbContext.AppendLine("详细参数: ");
                                    sbContext.AppendLine("</br>");
                                    sbContext.AppendLine("商品Sku= " + styleID);
                                    sbContext.AppendLine("</br>");
                                    sbContext.AppendLine("商品Iid= " + Item.NumIid);
                                    sbContext.AppendLine("</br>");
                                    sbContext.AppendLine("商品Title: " + Item.Title);
                                    sbContext.AppendLine("</br>");
                                    sbContext.AppendLine("商品Desc: " + Item.Desc);
                                    sbContext.AppendLine("</br>");
                                    sbContext.AppendLine("操作人: " + Environment.UserName);
                                    sbContext.AppendLine("</br>");
                                    sbContext.AppendLine("操作机号: " + Environment.MachineName);
                                    sbContext.AppendLine("</br>");
                                    sbContext.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"),
                                   Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), TBC2CLAZADASetting.UNION_MALL_ID + " 调用ItemUpdateDesc方法时出错", sbContext.ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception for one listing is recorded, logged and mailed when
                            // SendEmailStat is "Y". The loop then continues with the next listing.
                            if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                            Log("TBC2C UpdateSubStock " + ex.Message, "F");
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder sbContext = new StringBuilder(); ;
                                sbContext.AppendLine("<span>" + TBC2CLAZADASetting.UNION_MALL_ID + " 调用ItemUpdateSub_stock方法时出错:");
                                sbContext.AppendLine("</br>");
                                sbContext.AppendLine("出错信息: " + ex.Message);
                                sbContext.AppendLine("</br>");
                                sbContext.AppendLine("操作人: " + Environment.UserName);
                                sbContext.AppendLine("</br>");
                                sbContext.AppendLine("操作机号: " + Environment.MachineName);
                                sbContext.AppendLine("</br>");
                                sbContext.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), TBC2CLAZADASetting.UNION_MALL_ID + " 调用ItemUpdateDesc方法时出错", sbContext.ToString());
                            }
                        }
                    }
                }
            }
        }
        #endregion "End of ItemUpdateStatus"

        /// <summary>
        /// 更新下架商品的SSIinv中的库存为0
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateInstockQtyToZero(Top.Api.Domain.Item styleID)
        {
            // Sets each SKU of the given item to quantity 0 through SkuQuantityUpdate. Each call
            // gets the SKU's NumIid and OuterId, a new Guid and a final argument of 1. Each call
            // also gets its own empty errmsg, which is discarded afterwards, so failures reported
            // that way are not collected. A null item does nothing. An item whose Skus is null
            // throws inside the try and ends in the mail below.
            try
            {
                if (styleID != null)
                {
                    foreach (Top.Api.Domain.Sku tbItem in styleID.Skus)
                    {
                        string errmsg = string.Empty;
                        SkuQuantityUpdate(tbItem.NumIid, tbItem.OuterId, 0, Guid.NewGuid(), ref errmsg, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch mails without checking SendEmailStat. Recipients come from the F, T
                // and C roles of TaobaoSetting.UNION_MALL_ID, and the item's ToString output goes
                // into the first line of the text.
                StringBuilder sbContext = new StringBuilder(); ;
                sbContext.AppendLine("<span>" + TBC2CLAZADASetting.UNION_MALL_ID + " 下架商品库存更新为0出错:" + styleID);
                sbContext.AppendLine("</br>");
                sbContext.AppendLine("出错信息:" + ex.Message);
                sbContext.AppendLine("</br>");
                sbContext.AppendLine("详细参数: ");
                sbContext.AppendLine("</br>");
                sbContext.AppendLine("操作人:" + Environment.UserName);
                sbContext.AppendLine("</br>");
                sbContext.AppendLine("操作机号:" + Environment.MachineName);
                sbContext.AppendLine("</br>");
                sbContext.AppendLine("</span>");
                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), TBC2CLAZADASetting.UNION_MALL_ID + " 下架商品库存更新为0出错", sbContext.ToString());
            }
        }

        #region "Updateprop"
        /// <summary>
        /// Calls AddSkuInExistsItem for every listing found for styleID, so the SKU additions run
        /// against each listing that shares that style. A null result or an empty styleID does
        /// nothing.
        /// </summary>
        public void Updateprop(string styleID, ref string err)
        {
            // 1.验证数据有效性

            // 2.调用淘宝API进行操作
            System.Collections.Generic.List<Top.Api.Domain.Item> Items = GetSearchItem(styleID, ref err);
            if (!String.IsNullOrEmpty(styleID) && Items != null)
            {
                if (Items.Count > 0)
                {
                    foreach (Top.Api.Domain.Item tbItem in Items)
                    {
                        this.AddSkuInExistsItem(tbItem.NumIid, ref err);
                    }
                }
            }
        }
        #endregion "End of Updateprop"
    }
}
