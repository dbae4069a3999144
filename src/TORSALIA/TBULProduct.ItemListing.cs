/*
 * Pushes product changes for one style to Taobao in two ways: one call lists an item with a given
 * quantity, the other rewrites title, description, seller categories and properties on every
 * matching listed item. ItemUpdateALL reads its data from the UnionMallBll business layers, a
 * description web service and a local photo file, then builds one ItemUpdateRequest per matching
 * item and calls the shared TaobaoClient.Instance.SyncClient. Both methods collect error texts in
 * the caller's errmsg instead of throwing for API errors. When the SendEmailStat app setting is
 * "Y", both send an HTML error mail to the F, T and C role lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Web;
using Top.Api.Domain;


namespace UnionMallSync.TORSALIA
{
    public partial class TBULProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Lists item IID with the given quantity under the mall account in
        /// TBULSetting.UNION_MALL_NAME; styleID is only used in log and mail text. API errors and
        /// exceptions are reported through Log, errmsg and optional mail.
        /// </summary>
        public void ItemListing(long IID, int quantity, string styleID, ref string errmsg)
        {

            // Built before the try block so the catch block can still read NumIid and Num for its
            // mail body.
            Top.Api.Request.ItemUpdateListingRequest upload = new Top.Api.Request.ItemUpdateListingRequest();
            upload.NumIid = IID;
            upload.Num = quantity;

            try
            {
                Top.Api.Response.ItemUpdateListingResponse response = TaobaoClient.Instance.SyncClient.ItemUpdateListingExecute(upload, TBULSetting.UNION_MALL_NAME, "", "", "", "");
                if (response.IsError)
                {
                    // Level "F" is the level this file uses for every error log entry.
                    Log("Taobao ItemListing error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");

                    // errmsg accumulates texts separated by a trailing space, and a text already
                    // contained in errmsg is not appended again, so repeated failures of one kind
                    // appear once.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg += response.SubErrMsg + " ";
                    // Mail goes out only when the setting equals "Y" exactly; a missing key gives
                    // null, so no mail is sent.
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        // The mail body is HTML: a span with a line per field, split by </br>
                        // tags, carrying the style ID, item ID, quantity, user name and machine
                        // name.
                        StringBuilder sub = new StringBuilder();
                        sub.AppendLine("<span>TBUL 运行ItemListing方法时出错:");
                        sub.AppendLine("</br>");
                        sub.AppendLine("出错信息:" + response.SubErrMsg);
                        sub.AppendLine("</br>");
                        sub.AppendLine("详细参数: ");
                        sub.AppendLine("</br>");
                        sub.AppendLine("商品SKU= " + styleID);
                        sub.AppendLine("</br>");
                        sub.AppendLine("商品IID= " + upload.NumIid);
                        sub.AppendLine("</br>");
                        sub.AppendLine("商品quantity: " + upload.Num);
                        sub.AppendLine("</br>");
                        sub.AppendLine("操作人:" + System.Environment.UserName);
                        sub.AppendLine("</br>");
                        sub.AppendLine("操作机号:" + System.Environment.MachineName);
                        sub.AppendLine("</br>");
                        sub.AppendLine("</span>");
                        // Recipients come from three role lookups for this mall (F, T and C),
                        // passed in that order to ErrSendMail together with the subject.
                        ErrSendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL 运行ItemListing方法时出错", sub.ToString());
                    }
                }
                Log(styleID + "商品上架成功", "");
            }
            catch (Exception ex)
            {
                // Same deduplicating append as for API errors, here using the exception message.
                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                // The item ID is prefixed with no separator, so ID 123 and message "Timeout" log
                // as "123Timeout".
                Log(IID + ex.Message, "F");
                // Same mail body as the API error case, except that the error line carries the
                // exception message.
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sub = new StringBuilder();
                    sub.AppendLine("<span>TBUL 运行ItemListing方法时出错:");
                    sub.AppendLine("</br>");
                    sub.AppendLine("出错信息:" + ex.Message);
                    sub.AppendLine("</br>");
                    sub.AppendLine("详细参数: ");
                    sub.AppendLine("</br>");
                    sub.AppendLine("商品SKU= " + styleID);
                    sub.AppendLine("</br>");
                    sub.AppendLine("商品IID= " + upload.NumIid);
                    sub.AppendLine("</br>");
                    sub.AppendLine("商品quantity: " + upload.Num);
                    sub.AppendLine("</br>");
                    sub.AppendLine("操作人:" + System.Environment.UserName);
                    sub.AppendLine("</br>");
                    sub.AppendLine("操作机号:" + System.Environment.MachineName);
                    sub.AppendLine("</br>");
                    sub.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL 运行ItemListing方法时出错", sub.ToString());
                }
            }
        }

        /// <summary>
        /// ItemUpdateAll
        /// </summary>
        public void ItemUpdateALL(string styleID, ref string errmsg)
        {
            // Updates every listed item of this style whose category matches the style's default
            // category. Data gathering (category, prices, title, image path, description, property
            // strings) runs once before the item search, then one update call per matching item
            // follows.
            string strtitle = string.Empty;
            string returnDesc = string.Empty;
            string strprice, stroriprice;
            long iCid;

            string customerCategory;
            string backorderdate;
            float discountRate;

            // An empty default category becomes the value 999, which the next line treats as "no
            // category"; any non-numeric category text makes long.Parse throw out of this method.
            iCid = long.Parse(UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(TBULSetting.UNION_MALL_ID, styleID) == string.Empty ? "999" : UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(TBULSetting.UNION_MALL_ID, styleID));

            // Returns with nothing logged and errmsg unchanged, so the caller cannot see that no
            // update happened.
            if (iCid == 999) return;

            customerCategory = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(TBULSetting.UNION_MALL_ID, styleID);

            // Prices are formatted with two decimals, for example 199 becomes "199.00".
            strprice = UnionMallBll.UMProductBLL.Instance.GetstylePrice(TBULSetting.UNION_MALL_ID, styleID).ToString("f2");
            stroriprice = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(TBULSetting.UNION_MALL_ID, styleID).ToString("f2");
            // Whole prices lose their decimals ("199.00" becomes "199"), while "199.50" stays
            // unchanged; float.Parse on the next line accepts both forms.
            stroriprice = stroriprice.Replace(".00", "");

            // For example a price of "159.20" and an original price of "199" give 0.8.
            discountRate = (float.Parse(strprice) / float.Parse(stroriprice));
            stroriprice = stroriprice.Replace(".00", "");
            backorderdate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(styleID);

            // When a special title exists for this style it is used as is and skips the built
            // title below.
            strtitle = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(TBULSetting.UNION_MALL_ID, styleID, 0, 0);
            if (string.IsNullOrEmpty(strtitle))
            {
                // Substring(0, 8) needs a style ID of at least eight characters, otherwise it
                // throws; the same holds for every later Substring(0, 8) in this method.
                strtitle = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(styleID, TBULSetting.UNION_MALL_ID) + UnionMallBll.UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
                // The built title passes through Tools.GetTitle together with both prices, the
                // back order date and the style ID.
                strtitle = Tools.Instance.GetTitle(TBULSetting.UNION_MALL_ID, strtitle, stroriprice, strprice, backorderdate, styleID);
            }

            // A per-style "UpdateImage" setting picks the color whose photo is uploaded; without
            // it the style's default color is used.
            string strDefaultColr = UnionMallBll.UMProductBLL.Instance.GetStyleSetting(TBULSetting.UNION_MALL_ID, styleID, "UpdateImage");
            if (string.IsNullOrEmpty(strDefaultColr)) strDefaultColr = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleID);

            #region 图片处理 帮助
            string uploadStyle1stPicPath = ""; //1st upload     Top.Api.Util.FileItem
            // Only the first photo of that color is used; the path may point to a missing file,
            // which is checked before upload.
            uploadStyle1stPicPath = TaobaoProduct.GetPhotoPath(TBULSetting.UNION_MALL_ID, styleID, strDefaultColr, 1, false, "");
            #endregion

            UnionMallSync.MALLHTML.WS webService = new UnionMallSync.MALLHTML.WS();
            // Newlines are removed from the description returned by the web service before it is
            // put on the request.
            returnDesc = webService.GetTaoBaoSuggestStyles(styleID);
            returnDesc = returnDesc.Replace("\n", "");

            string customerProps = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TBULSetting.UNION_MALL_ID, iCid.ToString());
            string strInputStr = styleID.Substring(0, 8);
            string inputProps = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TBULSetting.UNION_MALL_ID, iCid.ToString(), styleID);

            // The category's must-have properties and the product's own properties are joined with
            // no separator, so they split apart on ';' only if one of the strings supplies it.
            string Props = UnionMallBll.UMPropertyBLL.Instance.GetProductMustProps(iCid.ToString()); //商品要有的属性 必备
            string aProps = UnionMallBll.UMPropertyBLL.Instance.GetProductProps(TBULSetting.UNION_MALL_ID, styleID);
            Props += aProps;

            // These comma-separated input property IDs pair by position with the comma-separated
            // texts in strInputStr, sent as InputPids and InputStr.
            customerProps = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TBULSetting.UNION_MALL_ID, iCid.ToString()); //品牌属性，但要加上 型号 属性-SOLDARIO
            strInputStr = styleID.Substring(0, 8);

            #region 品牌必须要这里有
            // When this check fails, the pid 20000 and its text are added to both lists below so
            // they stay paired by position.
            bool brandstatu = UnionMallBll.UMPropertyBLL.Instance.GetbrandStatu(TBULSetting.UNION_MALL_ID, "20000", iCid.ToString(), "658588667"); //获取品牌属性
            if (!brandstatu) //若属性无时
            {
                // For example, style "ABCD1234XY" gives InputPids ending in ",20000" and InputStr
                // "ABCD1234,SOLDARIO/torvano".
                customerProps += ",20000";
                strInputStr += ",SOLDARIO/torvano";
                inputProps += ";20000:SOLDARIO/torvano";
                // Only these four category IDs get the extra model segment built from the first
                // eight characters of the style ID.
                if (iCid == 50013618 || iCid == 50013617 || iCid == 50013619 || iCid == 50017668)
                {
                    strInputStr = strInputStr + ";型号;" + styleID.Substring(0, 8) + ";";
                    inputProps = inputProps + ":型号:" + styleID.Substring(0, 8);
                }
            }
            #endregion

            // Looks up the items already listed for this style; errors from the search are added
            // to errmsg by GetSearchItem.
            List<Top.Api.Domain.Item> itemList = GetSearchItem(styleID, ref errmsg);

            // An empty list passes this check but runs no update and logs nothing; only a null
            // list or an empty style ID reaches the error log below.
            if (!string.IsNullOrEmpty(styleID) && itemList != null)
            {
                if (itemList.Count > 0)
                {
                    foreach (Top.Api.Domain.Item itemQuery in itemList)
                    {
                        // Items whose category differs from the default category are only logged
                        // and not updated.
                        if (itemQuery.Cid != iCid)
                        {
                            Log(itemQuery.Cid + "更改为" + iCid, "F");
                        }
                        else
                        {
                            #region 更新产品信息
                            long numIid = itemQuery.NumIid;
                            Top.Api.Request.ItemUpdateRequest itemUpload = new Top.Api.Request.ItemUpdateRequest();
                            itemUpload.NumIid = numIid;
                            itemUpload.Title = strtitle;
                            itemUpload.Desc = returnDesc;
                            itemUpload.SellerCids = customerCategory;
                            // Barcodes are set to empty strings on every update.
                            itemUpload.Barcode = "";
                            itemUpload.SkuBarcode = "";
                            itemUpload.Cid = iCid;
                            string mustprops = Props;

                            // Required properties are "pid:vid" pairs separated by ';'.
                            string[] mproperty = mustprops.Split(';');
                            // Merging starts from the item's current properties, so properties not
                            // in the required list are kept.
                            string dbProperties = itemQuery.Props;

                            // For each required "pid:vid" pair: if the pid is absent, the pair is
                            // appended. If the pid is present with another value, the entry
                            // containing it is replaced. Example: current "3:4;7:8" with required
                            // "3:5" becomes "3:5;7:8". Matching compares the pid part of each
                            // "pid:vid" entry exactly.
                            foreach (string property in mproperty)
                            {
                                // Splitting comes before the empty check; an empty entry, such as
                                // the one after a trailing ';', is then skipped.
                                string[] pid = property.Split(':');
                                if (string.IsNullOrEmpty(property))
                                {
                                    continue;
                                }
                                // The pid is compared exactly against the part before ':' of each
                                // current entry, so pid "2" does not match an entry "20:5".
                                if (!dbProperties.Split(';').Any(p => p.Split(':')[0] == pid[0]))
                                {
                                    dbProperties = dbProperties + ";" + property;
                                }
                                else if (dbProperties.Contains(pid[0]) && !dbProperties.Contains(pid[1]))
                                {
                                    // Replacement also needs the required vid text to be absent
                                    // from the whole current string, so required "3:5" leaves
                                    // "3:4;7:15" unchanged because "5" occurs in "15".
                                    string[] items = dbProperties.Split(';');
                                    for (int i = 0; i < items.Length; i++)
                                    {
                                        if (items[i].Split(':')[0] == pid[0])
                                        {
                                            items[i] = property;
                                            // The string is rebuilt after every replaced entry, so
                                            // each entry with that pid ends up as the required
                                            // pair.
                                            dbProperties = string.Join(";", items);
                                        }
                                    }
                                }
                            }
                            itemUpload.Props = dbProperties;

                            // The brand-adjusted lists from above go onto the request here.
                            itemUpload.InputPids = customerProps;
                            itemUpload.InputStr = strInputStr;

                            UnionMallSync.tmallsync.ImageItem imageItem = new UnionMallSync.tmallsync.ImageItem();
                            // The image is attached only when the photo file exists; otherwise the
                            // update runs without one.
                            if (File.Exists(uploadStyle1stPicPath))
                            {
                                FileInfo fileInfo = new FileInfo(uploadStyle1stPicPath);
                                Top.Api.Util.FileItem fileItem = new Top.Api.Util.FileItem(fileInfo);
                                itemUpload.Image = fileItem;
                                imageItem.FileName = fileInfo.Name;
                                imageItem.ImageUrl = ConvertUrl(fileItem.GetFileName());
                            }

                            try
                            {
                                // Request fields not assigned in this method, such as Price and
                                // SkuQuantities, are passed at their defaults; the mall account
                                // name selects the shop.
                                Top.Api.Response.ItemUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(
                                    itemUpload.NumIid.Value
                                    , itemUpload.Title
                                    , itemUpload.Price
                                    , itemUpload.SkuQuantities
                                    , itemUpload.SkuPrices
                                    , itemUpload.SkuPrices
                                    , itemUpload.SkuOuterIds
                                    , itemUpload.Props
                                    , itemUpload.InputStr
                                    , itemUpload.InputPids
                                    , itemUpload.PropertyAlias
                                    , itemUpload.ChangeProp
                                    , ""
                                    , ""
                                    , itemUpload.IsOffline
                                    , UnionMallSync.tmallsync.Freight_Payer.empty
                                    , UnionMallSync.tmallsync.Approve_Status.ALL
                                    , 0L
                                    , itemUpload.SellPoint
                                    , itemUpload.DescModules
                                    , itemUpload.Barcode
                                    , itemUpload.SkuBarcode
                                    , 0L
                                    , ""
                                    , ""
                                    , 7L
                                    , itemUpload.SellerCids
                                    , UnionMallSync.tmallsync.Stuff_Status.EMPTY
                                    , itemUpload.LocationState
                                    , itemUpload.LocationCity
                                    , TBULSetting.UNION_MALL_NAME);

                                // An error response adds ErrMsg to errmsg, then either retries
                                // through TmallItemUpdate or is logged and mailed.
                                if (response.IsError)
                                {
                                    if (!errmsg.Contains(response.ErrMsg)) errmsg += response.ErrMsg + " ";
                                    // When the trimmed sub-error reports an invalid SKU price, the
                                    // item is handed to TmallItemUpdate by its outer ID; this case
                                    // is neither logged nor mailed.
                                    if (response.SubErrMsg != null && response.SubErrMsg.Trim() == "传入的sku价格不合法")
                                    {
                                        TmallItemUpdate(itemQuery.OuterId, ref errmsg);
                                    }
                                    else
                                    {
                                        // Other API errors are logged at level "F" and, when mail
                                        // is enabled, mailed with title, item ID, description and
                                        // seller categories.
                                        Log("Taobao 更新自定义Catetory error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                        //记录异常数据
                                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                        {
                                            StringBuilder sub = new StringBuilder();
                                            sub.AppendLine("<span>TBUL 运行ItemUpdateResponse时出错:");
                                            sub.AppendLine("</br>");
                                            sub.AppendLine("出错信息:" + response.SubErrMsg);
                                            sub.AppendLine("</br>");
                                            sub.AppendLine("详细参数: ");
                                            sub.AppendLine("</br>");
                                            sub.AppendLine("商品名称: " + itemUpload.Title);
                                            sub.AppendLine("</br>");
                                            sub.AppendLine("商品Cid= " + itemUpload.NumIid);
                                            sub.AppendLine("</br>");
                                            sub.AppendLine("商品描述: " + itemUpload.Desc);
                                            sub.AppendLine("</br>");
                                            sub.AppendLine("SellerCids: " + itemUpload.SellerCids);
                                            sub.AppendLine("</br>");
                                            sub.AppendLine("操作人:" + System.Environment.UserName);
                                            sub.AppendLine("</br>");
                                            sub.AppendLine("操作机号:" + System.Environment.MachineName);
                                            sub.AppendLine("</br>");
                                            sub.AppendLine("</span>");
                                            // Same F, T and C recipients as in ItemListing, with
                                            // the ItemUpdateResponse subject.
                                            ErrSendMail(Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"), "TBUL 运行ItemUpdateResponse方法时出错", sub.ToString());
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Exceptions from the update call are collected and logged, so the
                                // loop continues with the next item.
                                if (!errmsg.Contains(ex.Message)) errmsg += ex.Message + " ";
                                Log("更新自定义Catetory" + ex.Message, "F");
                            }
                            // Runs after each matched item whatever the update outcome, because it
                            // sits outside the try block; with several matching items it runs once
                            // for each.
                            ItemImageUpdate(styleID, ref errmsg);

                            #endregion
                        }
                    }
                }
            }
            else
            {
                // Reached when the style ID is empty or the item search returned null.
                Log(styleID + "在" + TBULSetting.UNION_MALL_NAME + "更新属性或类目Error", "F");

            }
        }

    }
}
