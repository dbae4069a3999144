/*
 * Updates existing Taobao listings, found by style ID, from the mall's own product records.
 * ItemUpdateALL builds the title, description, category, seller categories and properties from BLL
 * lookups, then updates each matching listing. It falls back to AddSkuInExistsItem on one specific
 * SKU-price sub-error, and refreshes images afterwards. UpdatSubStock hands each on-sale and
 * inventory listing's OuterId to ItemUpdateSub_stock, which sends only the SubStock value.
 * UpdateInstockQtyToZero zeroes SKU quantities, and Updateprop adds SKUs. Errors accumulate in the
 * caller's errmsg string, are logged with level "F", and may be mailed.
 */
namespace UnionMallSync.TBC2C
{
    using Top.Api;
    using Top.Api.Domain;
    using Top.Api.Request;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Resources;
    using System.Text;
    using UnionMallBll;
    using UnionMallEntity;
    using Top.Api.Response;
    using Top.Api.Util;
    using System.Net.Mail;
    using System.Net.Mime;
    using UnionMallSync.TBC2C;
    using UnionMallSync.tmallsync;
    using ImageItem = UnionMallSync.tmallsync.ImageItem;
    public partial class TBC2CProduct : Handler, ISyncProduct
    {
        private string Errmsg = string.Empty;
        private int Del = 0;
        /// <summary>
        /// Builds one update from the style's current data and applies it to every listing
        /// GetSearchItem returns for styleID. Only listings whose Cid equals the computed category
        /// are updated. API errors are appended to errmsg without duplicates, so the caller reads
        /// one accumulated message.
        /// </summary>
        public void ItemUpdateALL(string styleID,ref string errmsg)
        {
            string _title;
            string OuterId;
            string Price;
            string skuqittys;
            long cid;
            string productpricce;
            string propStr;
            string currencypricce;
            string _desc = string.Empty;
            string props;
            string _Img;
            ArrayList al = new ArrayList();
            bool enHist;
            string s;
            // An empty category string becomes 999, which makes the check below return before any
            // other lookup or API call. A non-numeric value makes long.Parse throw out of this
            // method. Example: "" gives cid 999 and an early return; "50013618" gives cid 50013618
            // and continues.
            cid = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(TBC2CSetting.UNION_MALL_ID, styleID) == "" ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(TBC2CSetting.UNION_MALL_ID, styleID));
            if(cid==999)
                return;
            skuqittys = UMCategoryBLL.Instance.GetItemCustomerCategory(TBC2CSetting.UNION_MALL_ID, styleID);
            // The price is formatted with two decimals, so 199 becomes "199.00". OuterId is built
            // from the same call and trimmed of ".00", giving "199", while 199.5 stays "199.50".
            Price = UMProductBLL.Instance.GetstyleOriPrice(TBC2CSetting.UNION_MALL_ID, styleID).ToString("f2");
            OuterId = UMProductBLL.Instance.GetstyleOriPrice(TBC2CSetting.UNION_MALL_ID, styleID).ToString("f2");
            OuterId = OuterId.Replace(".00", "");
            float old = float.Parse(Price) / float.Parse(OuterId);
            OuterId = OuterId.Replace(".00", "");            
            string BackOrderDate = UMProductBLL.Instance.GetStyleBackOrderDate(styleID);
            // A title from GetStyleTitleSpecial wins. Only when it is null or empty is one
            // composed from the title head, the style name and the first 8 characters of styleID,
            // then passed through Tools.GetTitle with price and back-order date. On that path
            // styleID needs at least 8 characters or Substring throws.
            _title = UMProductBLL.Instance.GetStyleTitleSpecial(TBC2CSetting.UNION_MALL_ID, styleID, 0, 0);
            if (string.IsNullOrEmpty(_title))
            {
                _title = UMProductBLL.Instance.GetStyleTitleHead(styleID, TBC2CSetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
                _title = Tools.Instance.GetTitle(TBC2CSetting.UNION_MALL_ID, _title, OuterId, Price, BackOrderDate, styleID);
            }

            _Img = UMProductBLL.Instance.GetStyleSetting(TBC2CSetting.UNION_MALL_ID, styleID, "UpdateImage");
            if (string.IsNullOrEmpty(_Img)) _Img = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            string _imgPath = this.GetPhotoPath(styleID, _Img, 1, false, 0);
            UnionMallSync.MALLHTML.WS mallweb = new UnionMallSync.MALLHTML.WS();
            _desc = mallweb.GetHtml(TBC2CSetting.UNION_MALL_ID, styleID, "");
            _desc = _desc.Replace("\n", "");

            // props, productpricce and currencypricce start as the category's custom input pids,
            // an empty input string and the style-specific custom props. The enHist branch below
            // decides how they are extended.
            props = UMPropertyBLL.Instance.GetItemCustomerProps(TBC2CSetting.UNION_MALL_ID, cid.ToString());
            productpricce = "";

            currencypricce = UMPropertyBLL.Instance.GetItemCustomerProps(TBC2CSetting.UNION_MALL_ID, cid.ToString(), styleID);//特例分类属性
            // enHist queries GetbrandStatu with property 20000 and value 29485, the same pair
            // Default_Props holds, and selects which branch below shapes the properties.
            enHist = UMPropertyBLL.Instance.GetbrandStatu(TBC2CSetting.UNION_MALL_ID, "20000", cid.ToString(), "29485");

            // s is the category's mandatory props followed by the style's own props, joined with
            // no separator added between them.
            s = UMPropertyBLL.Instance.GetProductMustProps(cid.ToString());
            string s1 = UMPropertyBLL.Instance.GetProductProps(TBC2CSetting.UNION_MALL_ID, styleID);
            s = s + s1;
            // When enHist is false, 20000 is appended to the input pids and the fixed text becomes
            // the input string. For the four listed categories a 型号 entry from the first 8
            // characters of styleID is added too, with ';' separators in productpricce and ':' in
            // currencypricce.
            if (!enHist)
            {
                props = props + "20000";
                productpricce = "Selbevo/norverex";
                currencypricce = currencypricce + "20000:Selbevo/norverex";
                if (cid == 50013618 || cid == 50013617 || cid == 50013619 || cid == 50017668)
                {
                    productpricce = productpricce + ";型号;" + styleID.Substring(0, 8) + ";";
                    currencypricce = currencypricce + ":型号:" + styleID.Substring(0, 8);
                }
            }
            else
            {
                // Because s already ends with s1, this holds exactly when s is empty, and nothing
                // changes. Otherwise, if s lacks Default_Props, s is prefixed with Default_Props,
                // props, ':', productpricce (empty on this path) and ';'. Example: props "123", s
                // "1:2" gives "20000:29485;123:;1:2".
                if (s == "" && s1 == "")
                {
                }
                else
                {
                    if(!s.Contains(TBC2CSetting.Default_Props))
                        s = TBC2CSetting.Default_Props + props + ":" + productpricce + ";" + s;
                }
            }
            // A null result or an empty styleID only logs, and an empty list does nothing. API
            // errors and exceptions from the update call are caught per listing, so later listings
            // are still tried.
            List<Top.Api.Domain.Item> tmpitems = GetSearchItem(styleID,ref errmsg,true);
            if (!string.IsNullOrEmpty(styleID) && tmpitems != null)
            {
                if (tmpitems.Count > 0)
                {
                    foreach (Item tmpitem in tmpitems)
                    {
                        // A listing in another category is not moved. The change is only logged
                        // with old and new Cid, and neither update nor image refresh runs for it.
                        if (tmpitem.Cid != cid)
                        {
                            long _iid = tmpitem.NumIid;
                            Log(tmpitem.Cid + "更改为" + cid, "F");
                        }
                        else
                        {
                            long _iid = tmpitem.NumIid;
                            ItemUpdateRequest _request = new ItemUpdateRequest();
                            _request.NumIid = _iid;
                            _request.Title = _title;
                            _request.Desc = _desc;
                            _request.SellerCids = skuqittys;
                            _request.Barcode = "";
                            _request.SkuBarcode = "";
                            // _props merges the listing's current properties with the new ones and
                            // is what the request sends.
                            string[] arrays = s.Split(';');
                            string _props = tmpitem.Props;
                            // Each ';'-separated part of s is appended only when the listing's
                            // props do not already contain it as a substring, so existing values
                            // are kept. Empty parts from a trailing ';' are skipped because every
                            // string contains "". Example: props "1:2", s "1:2;3:4;" gives
                            // "1:2;3:4".
                            foreach (string str in arrays)
                            {
                                if (!_props.Contains(str))
                                {
                                    _props = _props + ";" + str;
                                }
                            }
                            _request.Props = _props;
                            _request.InputPids = props;
                            _request.InputStr = productpricce;

                            ImageItem Smallidt = new ImageItem();
                            if (File.Exists(_imgPath))
                            {
                                FileInfo file = new System.IO.FileInfo(_imgPath);
                                FileItem imagefile = new FileItem(file);
                                _request.Image = imagefile;
                                Smallidt.FileName = file.Name;
                                Smallidt.ImageUrl = ConvertUrl(_imgPath);
                            }

                            try
                            {
                                // Built fields are passed positionally together with fixed values
                                // for freight payer, approve status, stuff status and the numeric
                                // arguments, and the shop is named by UNION_MALL_NAME. The order
                                // must match ItemUpdateExecute2's parameter list.
                                Top.Api.Response.ItemUpdateResponse response_gg2 = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(
                                    _request.NumIid.Value,
                                    _request.Title,
                                    _request.Price,
                                    _request.SkuQuantities,
                                    _request.SkuPrices,
                                    _request.SkuPrices,
                                    _request.SkuOuterIds,
                                    _request.Props,
                                    _request.InputStr,
                                    _request.InputPids,
                                    _request.PropertyAlias,
                                    _request.ChangeProp, 
                                    _request.Desc,
									"",
                                    _request.IsOffline,
                                    Freight_Payer.empty,
                                    Approve_Status.ALL,
                                    0L,
                                    _request.SellPoint,
                                    _request.DescModules,
                                    _request.Barcode,
                                    _request.SkuBarcode,
                                    0L,
                                    "",
                                    "",
                                    7L,
                                    _request.SellerCids,
                                    Stuff_Status.EMPTY,
                                    _request.LocationState,
                                    _request.LocationCity,
                                    TBC2CSetting.UNION_MALL_NAME
                                    );
                                // ErrMsg is appended only if that text is not already in errmsg,
                                // so repeated failures across listings leave one entry.
                                if (response_gg2.IsError)
                                {
                                    if (!errmsg.Contains(response_gg2.ErrMsg)) errmsg = errmsg + response_gg2.ErrMsg + " ";

                                    // This exact sub-error text, compared after Trim, sends this
                                    // listing to AddSkuInExistsItem instead of logging and
                                    // mailing. A null SubErrMsg falls through to the logging
                                    // branch.
                                    if (response_gg2.SubErrMsg!=null&&response_gg2.SubErrMsg.Trim() == "传入的sku价格不合法")
                                    {
                                        //处理现有商品添加SKU
                                        this.AddSkuInExistsItem(_iid, ref errmsg);
                                    }
                                    else
                                    {
                                        Log("Taobao 更新自定义Catetory error msg:" + response_gg2.ErrMsg + "; error code: " + response_gg2.ErrCode, "F");
                                        // Mail goes out only when the SendEmailStat app setting
                                        // equals "Y" exactly; a missing key yields null and no
                                        // mail.
                                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                        {
                                            // The HTML body puts a </br> after each line and
                                            // carries the sub-error, the request's title, NumIid,
                                            // description, seller categories and the current user
                                            // and machine names.
                                            StringBuilder contents = new StringBuilder();
                                            contents.AppendLine("<span>TALRIBEX 运行ItemUpdateResponse时出错:");
                                            contents.AppendLine("</br>");
                                            contents.AppendLine("出错信息:" + response_gg2.SubErrMsg);
                                            contents.AppendLine("</br>");
                                            contents.AppendLine("详细参数: ");
                                            contents.AppendLine("</br>");
                                            contents.AppendLine("商品名称: " + _request.Title);
                                            contents.AppendLine("</br>");
                                            contents.AppendLine("商品Cid= " + _request.NumIid);
                                            contents.AppendLine("</br>");
                                            contents.AppendLine("商品描述: " + _request.Desc);
                                            contents.AppendLine("</br>");
                                            contents.AppendLine("SellerCids: " + _request.SellerCids);
                                            contents.AppendLine("</br>");
                                            contents.AppendLine("操作人:" + System.Environment.UserName);
                                            contents.AppendLine("</br>");
                                            contents.AppendLine("操作机号:" + System.Environment.MachineName);
                                            contents.AppendLine("</br>");
                                            contents.AppendLine("</span>");

                                            // Recipients come from three GetEmailRole lookups for
                                            // this mall, with codes "F", "T" and "C" passed to
                                            // ErrSendMail in that order.
                                            ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"),
                                                Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"),
                                                Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"),
                                                "TALRIBEX 运行ItemUpdateResponse方法时出错", contents.ToString());
                                        }
                                    }

                                }
                            }
                            catch (Exception ex)
                            {
                                // Exceptions from the call are recorded once in errmsg and logged,
                                // but unlike the API-error path no mail is sent.
                                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                                Log("更新自定义Catetory" + ex.Message, "F");
                            }

                            // The image refresh sits after the try block, so it runs for every
                            // same-category listing whether or not the update succeeded.
                            this.ItemImageUpdate(styleID, ref errmsg);
                        }
                    }
                }
                else
                {
                }

            }
            else
            {
                Log(styleID + "在" + TBC2CSetting.UNION_MALL_NAME + "更新属性或类目Error", "F");
            }
        }
        /// <summary>
        /// type is passed unchanged as the SubStock value. On-sale listings go first, then
        /// inventory listings. Each OuterId is searched again as a style ID, so every listing that
        /// search returns is updated.
        /// </summary>
        public void UpdatSubStock(int type,ref string errmsg)
        {
            List<Top.Api.Domain.Item> items = this.GetOnSaleItems(ref errmsg);
            foreach (Top.Api.Domain.Item item in items)
            { 
                ItemUpdateSub_stock(item.OuterId, type, ref errmsg);
            }

            items = this.GetInventoryItems(ref errmsg);
            foreach (Top.Api.Domain.Item item in items)
            {
                ItemUpdateSub_stock(item.OuterId, type, ref errmsg);
            }
        }
        /// <summary>
        /// Sends a minimal update for each listing found by styleID: only NumIid and SubStock carry
        /// data, every string argument is empty and the other arguments hold fixed values. Each
        /// listing has its own try block, so one exception does not stop the rest.
        /// </summary>
        public void ItemUpdateSub_stock(string styleID, int type, ref string errmsg)
        {
            List<Top.Api.Domain.Item> tmpitems = GetSearchItem(styleID, ref errmsg, true);
            if (!string.IsNullOrEmpty(styleID) && tmpitems != null)
            {
                if (tmpitems.Count > 0)
                {
                    foreach (Item tmpitem in tmpitems)
                    {
                        ItemUpdateRequest _request = new ItemUpdateRequest();
                        try
                        {
                            _request.NumIid = tmpitem.NumIid;

                            _request.SubStock = type;
                            ItemUpdateResponse response_gg2 = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(
                                _request.NumIid.Value,
                                "",
                                "",
                                "",
                                "",
                                "",
                                "",
                                "",
                                "",
                                "",
                                "",
                                "", 
                                "",
								"",
                                "",
                                Freight_Payer.empty,
                                Approve_Status.ALL,
                                0L,
                                "",
                                "",
                                "",
                                "",
                                _request.SubStock.Value,
                                "",
                                "",
                                0L,
                                "",
                                Stuff_Status.EMPTY,
                                "",
                                "",
                                TBC2CSetting.UNION_MALL_NAME
                                );

                            // Unlike ItemUpdateALL, this path adds SubErrMsg rather than ErrMsg to
                            // errmsg, and only when it is non-null and not yet present. The log
                            // line still records ErrMsg and ErrCode.
                            if (response_gg2.IsError)
                            {
                                Log("TBC2C UpdateSubStock error msg:" + response_gg2.ErrMsg + "; error code: " + response_gg2.ErrCode, "F");
                                if (response_gg2.SubErrMsg != null && !errmsg.Contains(response_gg2.SubErrMsg)) errmsg = errmsg + response_gg2.SubErrMsg + " ";
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    // Title and Desc are not assigned on this request, so those
                                    // mail lines show whatever the request holds by default.
                                    StringBuilder contents = new StringBuilder();
                                    contents.AppendLine("<span>TBC2C 调用ItemUpdateSub_stock方法时出错:");
                                    contents.AppendLine("</br>");
                                    contents.AppendLine("出错信息: " + response_gg2.SubErrMsg);
                                    contents.AppendLine("</br>");
                                    contents.AppendLine("详细参数: ");
                                    contents.AppendLine("</br>");
                                    contents.AppendLine("商品Sku= " + styleID);
                                    contents.AppendLine("</br>");
                                    contents.AppendLine("商品Iid= " + _request.NumIid);
                                    contents.AppendLine("</br>");
                                    contents.AppendLine("商品Title: " + _request.Title);
                                    contents.AppendLine("</br>");
                                    contents.AppendLine("商品Desc: " + _request.Desc);
                                    contents.AppendLine("</br>");
                                    contents.AppendLine("操作人: " + System.Environment.UserName);
                                    contents.AppendLine("</br>");
                                    contents.AppendLine("操作机号: " + System.Environment.MachineName);
                                    contents.AppendLine("</br>");
                                    contents.AppendLine("</span>");

                                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"),
                                        Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"),
                                        Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"),
                                        "TBC2C 调用ItemUpdateDesc方法时出错", contents.ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions here are added to errmsg, logged, and mailed when mail is enabled.
                            if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                            Log("TBC2C UpdateSubStock " + ex.Message, "F");
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder contents = new StringBuilder();
                                contents.AppendLine("<span>TBC2C 调用ItemUpdateSub_stock方法时出错:");
                                contents.AppendLine("</br>");
                                contents.AppendLine("出错信息: " + ex.Message);
                                contents.AppendLine("</br>");
                                contents.AppendLine("操作人: " + System.Environment.UserName);
                                contents.AppendLine("</br>");
                                contents.AppendLine("操作机号: " + System.Environment.MachineName);
                                contents.AppendLine("</br>");
                                contents.AppendLine("</span>");

                                ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"),
                                    Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"),
                                    Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"),
                                    "TBC2C 调用ItemUpdateDesc方法时出错", contents.ToString());
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Sets each SKU of the given Item to quantity zero through SkuQuantityUpdate, with a fresh
        /// Guid and its own errmsg per call. A null Item does nothing. An exception, including one
        /// from a null Skus list, stops the remaining SKUs and sends a mail without checking
        /// SendEmailStat.
        /// </summary>
        public void UpdateInstockQtyToZero(Top.Api.Domain.Item styleID)
        {
            try
            { 
               if (styleID!=null)
                {
                    foreach (Top.Api.Domain.Sku sku in styleID.Skus)
                    {
                        string errmsg = string.Empty;
                        SkuQuantityUpdate(sku.NumIid, sku.OuterId, 0, System.Guid.NewGuid(), ref errmsg, 1);//taobao 下架把库存更新为0
                    }
                    
                }  
                }
            catch(Exception ex)
            {
                StringBuilder contents = new StringBuilder();
                contents.AppendLine("<span>TBC2C 下架商品库存更新为0出错:"+styleID);
                contents.AppendLine("</br>");
                contents.AppendLine("出错信息:" + ex.Message);
                contents.AppendLine("</br>");
                contents.AppendLine("详细参数: ");
                contents.AppendLine("</br>");
                contents.AppendLine("操作人:" + System.Environment.UserName);
                contents.AppendLine("</br>");
                contents.AppendLine("操作机号:" + System.Environment.MachineName);
                contents.AppendLine("</br>");
                contents.AppendLine("</span>");

                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"),
                    Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"),
                    "TBC2C 下架商品库存更新为0出错", contents.ToString());
            }

        }
        
        #region Sku
        /// <summary>
        /// Runs AddSkuInExistsItem on every listing GetSearchItem finds for styleID, with messages
        /// accumulating in err. An empty styleID, a null result or an empty list does nothing and
        /// logs nothing.
        /// </summary>
        public void Updateprop(string styleID,ref string err)
        {
            List<Top.Api.Domain.Item> tmpitems = GetSearchItem(styleID, ref err, true);
            if (!string.IsNullOrEmpty(styleID) && tmpitems != null)
            {
                if (tmpitems.Count > 0)
                {
                    foreach (Item tmpitem in tmpitems)
                    {
                        AddSkuInExistsItem(tmpitem.NumIid,ref err);
                    }
                }
            }
        }

        #endregion


    }
}
