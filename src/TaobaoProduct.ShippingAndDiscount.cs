/*
 * Pushes item changes to Taobao through the TOP SDK and two client wrappers: shipping payer,
 * member discount, input string and stock. UpdateShipping and Updatediscount search items by style
 * and call SkuFreeShip or HaveDiscount for each item. Those two fill a mostly empty
 * ItemUpdateRequest and unpack it into the positional ItemUpdateExecute2 call. UpdateInputstr
 * first has UploadProduct add a product record, then rewrites the item's input string. SkuUpdate
 * takes the withheld quantity off the requested stock and tries the quantity update up to five
 * times. Failures are logged, added to an errmsg string, and mailed to role-based recipients when
 * the SendEmailStat app setting is "Y".
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using System.Drawing;
using System.Text;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;
using UnionMallSync.tmallsync;

namespace UnionMallSync
{
    public partial class TaobaoProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Applies one shipping setting to every item GetOnSaleItems returns, updating each by its
        /// OuterId through TmallItemUpdateHalf. The return value is a status text, not a flag. The
        /// success text comes back even when single items failed, because per-item failures are
        /// only logged.
        /// </summary>
        public string UpdateOnSaleShipping(ref string errmsg)
        {
            string status = string.Empty;
            try
            {
                // If this returns null, reading Count throws and the outer catch returns the
                // exception message as the status. An empty list just skips the loop and still
                // reports success.
                List<Item> onSaleItems = this.GetOnSaleItems(ref errmsg);
                if (onSaleItems.Count > 0)
                {
                    foreach (Item item in onSaleItems)
                    {
                        // A failure on one item is logged with its OuterId in front of the message
                        // and the loop moves on, so one bad item does not stop the rest.
                        try
                        {
                            // A fresh dictionary per item holds the fields to change: the payer
                            // code and the postage template id from TaobaoSetting.
                            Dictionary<string, object> dictionary = new Dictionary<string, object>();
                            dictionary.Add("freight_payer", "1");
                            dictionary.Add("postage_id", TaobaoSetting.PostageID);
                            this.TmallItemUpdateHalf(item.OuterId, dictionary, ref this.Errmsg);
                        }
                        catch (Exception ex)
                        {
                            this.Log(item.OuterId + ex.Message, "F");
                        }
                    }
                }
                status = "全场收取运费更新成功";
            }
            catch (Exception ex)
            {
                // Only exceptions thrown outside the per-item handler reach here, such as a
                // failure while fetching the on-sale list.
                status = ex.Message;
                this.Log("全场收取运费" + status, "F");
            }
            return status;
        }
        /// <summary>
        /// Switches free shipping on or off for every item found for a style. freeShipping true
        /// sends payer "seller" and false sends "buyer". The configured postage id is passed in
        /// both cases, and SkuFreeShip decides whether it is actually sent. An empty title is
        /// passed, so SkuFreeShip does not set Title.
        /// </summary>
        public void UpdateShipping(string styleID, bool freeShipping, ref string errmsg)
        {
            // The search runs before styleID is checked, so it is called even for a null or empty
            // style. In that case its result is not used.
            List<Item> itemIDs = this.GetSearchItem(styleID, ref errmsg,true);
            // A missing style, a null result and an empty result (the else below) all log the same
            // not-listed message and change nothing.
            if (!string.IsNullOrEmpty(styleID) && itemIDs != null)
            {
                if (itemIDs.Count > 0)
                {
                    // Only these two lowercase strings reach SkuFreeShip from here, and its
                    // postage branch compares against "seller" exactly.
                    string freightPayer = freeShipping ? "seller" : "buyer";
                    long FreightPostageID = TaobaoSetting.PostageID;
                    foreach (Item item in itemIDs)
                    {
                        // Items are updated one at a time. A failure on one item adds to errmsg
                        // but does not stop the others, because SkuFreeShip catches its own
                        // exceptions.
                        this.SkuFreeShip(item.NumIid, freightPayer, FreightPostageID, item.OuterId, string.Empty, ref errmsg);
                    }
                }
                else
                {
                    Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "没有上款", "F");
            }
        }
        /// <summary>
        /// Sends a freight-payer change for one item. It returns an empty string unless an
        /// exception is thrown, and then it returns the exception message. An error reported in the
        /// API response is not returned: it is logged, added to errmsg and optionally mailed. OutID
        /// is used only in the exception log line.
        /// </summary>
        public string SkuFreeShip(long IID, string freight_payer, long postage_id, string OutID, string Title,ref string errmsg)
        {
            string result = string.Empty;

            // The request object only gathers values; it is never executed itself but unpacked
            // into the positional ItemUpdateExecute2 call below. Only NumIid, FreightPayer and
            // optionally Title and PostageId are set, so every other argument goes out as "" or 0.
            ItemUpdateRequest request = new ItemUpdateRequest();
            request.NumIid = IID;
            request.FreightPayer = freight_payer;

            //添加判断，防止卖家自填邮费时修改不生效
            if (Title != string.Empty)
                request.Title = Title;
            // A postage template id is set for any payer other than the exact string "seller". For
            // seller-paid items PostageId stays null and 0 is sent. Example: UpdateShipping(style,
            // false) passes "buyer", so TaobaoSetting.PostageID is sent.
            if (freight_payer != "seller")//批量设置接口自定义邮费（买家承担运费）
            {
                request.PostageId = postage_id;
            }
            try
            {
                // Each null property becomes "" or 0. The payer is matched without regard to case:
                // "buyer" or "BUYER" gives Freight_Payer.BUYER and anything else gives SELLER. A
                // null freight_payer makes ToUpper throw, and the catch below takes it.
                ItemUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(request.NumIid.Value, request.Title == null ? "" : request.Title, request.Price == null ? "" : request.Price, request.SkuQuantities == null ? "" : request.SkuQuantities, request.SkuPrices == null ? "" : request.SkuPrices, request.SkuProperties == null ? "" : request.SkuProperties, request.SkuOuterIds == null ? "" : request.SkuOuterIds, request.Props == null ? "" : request.Props, request.InputStr == null ? "" : request.InputStr, request.InputPids == null ? "" : request.InputPids, request.PropertyAlias == null ? "" : request.PropertyAlias, request.ChangeProp == null ? "" : request.ChangeProp, request.Desc == null ? "" : request.Desc, request.HasDiscount == null ? "" : request.HasDiscount.Value.ToString(), request.IsOffline == null ? "" : request.IsOffline, request.FreightPayer.ToUpper() == "BUYER" ? Freight_Payer.BUYER : Freight_Payer.SELLER, Approve_Status.ALL, request.PostageId == null ? 0 : request.PostageId.Value, request.SellPoint == null ? "" : request.SellPoint, request.DescModules == null ? "" : request.DescModules, request.Barcode == null ? "" : request.Barcode, request.SkuBarcode == null ? "" : request.SkuBarcode, request.SubStock == null ? 0 : request.SubStock.Value, request.HasWarranty == null ? "" : request.HasWarranty.Value.ToString(), request.HasInvoice == null ? "" : request.HasInvoice.Value.ToString(), request.ValidThru == null ? 0 : request.ValidThru.Value, request.SellerCids == null ? "" : request.SellerCids, Stuff_Status.EMPTY, request.LocationState == null ? "" : request.LocationState, request.LocationCity == null ? "" : request.LocationCity, TaobaoSetting.UNION_MALL_NAME);

                if (response.IsError)
                {
                    Log("Taobao SkuFreeShip error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // SubErrMsg is appended with a trailing space only when errmsg does not
                    // already contain it, so repeated failures across items add each distinct
                    // message once. errmsg must not be null here, since Contains is called on it.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";           
                    // Mail goes out only when the SendEmailStat app setting is exactly "Y"; a
                    // missing setting reads as null and skips it.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        // The body is HTML-like text with the item id, the payer, and the current
                        // OS user and machine names, so a mail shows where the run happened.
                        StringBuilder strbody = new StringBuilder();
                        strbody.AppendLine("<span>淘宝 运行SkuFreeShip方法时出错:");
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("出错信息:" + response.SubErrMsg);
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("详细参数: ");
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("商品SKU= " + request.OuterId);
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("商品Iid= " + request.NumIid);
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("邮费支付方: " + request.FreightPayer);
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("操作人:" + Environment.UserName);
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("操作机号:" + Environment.MachineName);
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行SkuFreeShip方法时出错", strbody.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Exception messages use the same once-only append into errmsg as API sub-errors,
                // and they also become the return value.
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                result = ex.Message;
                this.Log("运费修改失败" + OutID + ex.Message, "F");
            }
            return result;
        }
        /// <summary>
        /// Sets or clears member discount for every item found for a style. The search and the
        /// not-listed handling are the same as in UpdateShipping.
        /// </summary>
        public void Updatediscount(string styleID, bool discount, ref string errmsg)
        {
            List<Item> itemIDs = this.GetSearchItem(styleID, ref errmsg,true);
            if (!string.IsNullOrEmpty(styleID) && itemIDs != null)
            {
                if (itemIDs.Count > 0)
                {
                    foreach (Item item in itemIDs)
                    {
                        // Each item's result string is discarded; failures surface only through
                        // errmsg and the log.
                        this.HaveDiscount(item.NumIid, discount, item.OuterId, ref errmsg);
                    }
                }
                else
                {
                    Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "没有上款", "F");
                }
            }
            else
            {
                Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "没有上款", "F");
            }
        }
        /// <summary>
        /// Sends only the has-discount flag for one item. Like SkuFreeShip, it returns "" unless an
        /// exception is thrown, and OutID only labels the exception log line.
        /// </summary>
        public string HaveDiscount(long IID, bool discount, string OutID, ref string errmsg)
        {
            string result = string.Empty;
            ItemUpdateRequest request = new ItemUpdateRequest();
            request.NumIid = IID;
            request.HasDiscount = discount;
            try
            {
                // HasDiscount is turned into text with bool.ToString, so the call receives "True"
                // or "False". FreightPayer is never set here, so the null check picks
                // Freight_Payer.NONE, and PostageId goes out as 0.
                ItemUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(request.NumIid.Value, request.Title == null ? "" : request.Title, request.Price == null ? "" : request.Price, request.SkuQuantities == null ? "" : request.SkuQuantities, request.SkuPrices == null ? "" : request.SkuPrices, request.SkuProperties == null ? "" : request.SkuProperties, request.SkuOuterIds == null ? "" : request.SkuOuterIds, request.Props == null ? "" : request.Props, request.InputStr == null ? "" : request.InputStr, request.InputPids == null ? "" : request.InputPids, request.PropertyAlias == null ? "" : request.PropertyAlias, request.ChangeProp == null ? "" : request.ChangeProp, request.Desc == null ? "" : request.Desc, request.HasDiscount == null ? "" : request.HasDiscount.Value.ToString(), request.IsOffline == null ? "" : request.IsOffline, request.FreightPayer == null ? Freight_Payer.NONE : request.FreightPayer.ToUpper() == "BUYER" ? Freight_Payer.BUYER : Freight_Payer.SELLER, Approve_Status.ALL, request.PostageId == null ? 0 : request.PostageId.Value, request.SellPoint == null ? "" : request.SellPoint, request.DescModules == null ? "" : request.DescModules, request.Barcode == null ? "" : request.Barcode, request.SkuBarcode == null ? "" : request.SkuBarcode, request.SubStock == null ? 0 : request.SubStock.Value, request.HasWarranty == null ? "" : request.HasWarranty.Value.ToString(), request.HasInvoice == null ? "" : request.HasInvoice.Value.ToString(), request.ValidThru == null ? 0 : request.ValidThru.Value, request.SellerCids == null ? "" : request.SellerCids, Stuff_Status.EMPTY, request.LocationState == null ? "" : request.LocationState, request.LocationCity == null ? "" : request.LocationCity, TaobaoSetting.UNION_MALL_NAME);

                if (response.IsError)
                {
                    Log("Taobao SkuFreeShip error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder strbody = new StringBuilder();
                        strbody.AppendLine("<span>淘宝 运行HaveDiscount方法时出错:");
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("出错信息:" + response.SubErrMsg);
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("详细参数: ");
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("商品SKU= " + request.OuterId);
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("商品Iid= " + request.NumIid);
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("邮费支付方: " + request.FreightPayer);
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("操作人:" + Environment.UserName);
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("操作机号:" + Environment.MachineName);
                        strbody.AppendLine("</br>");
                        strbody.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行SkuFreeShip方法时出错", strbody.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                result = ex.Message;
                this.Log("设置会员折扣失败" + OutID + ex.Message, "F");
            }
            return result;
        }
        /// <summary>
        /// Re-adds the product record through UploadProduct, then shortens the item's OuterId
        /// inside its input string to its first eight characters. Returns true only when
        /// UploadProduct returned true and the update raised no API error and no exception.
        /// Example: an OuterId of "ABCD1234XY" inside the input string becomes "ABCD1234".
        /// </summary>
        public bool UpdateInputstr(Item item, ref string errmsg)
        {
            bool succeeded = true;

            ItemUpdateRequest request = new ItemUpdateRequest();
            request.NumIid = item.NumIid;
            request.InputPids = item.InputPids;
            // This runs before any try block. A null InputStr, a null OuterId or an OuterId
            // shorter than eight characters throws straight to the caller.
            request.InputStr = item.InputStr.Replace(item.OuterId, item.OuterId.Substring(0, 8));
            //重新上传删除重新创建，解决无图问题
            if (this.UploadProduct(item))
            {
                // The item update is sent only after this fixed two-second wait, which follows a
                // successful product add; a failed add skips the update entirely.
                Thread.Sleep(2000);
                System.Diagnostics.Debug.WriteLine("已经到等待2秒");
                try
                {
                    // Unlike SkuFreeShip and HaveDiscount, this runs the ItemUpdateRequest itself
                    // through the TOP client. It uses a session that GetSessoinBySQL reads for
                    // this mall id. The request carries only the three values set above.
                    ItemUpdateResponse response = TaobaoAPI.Instance.TopClient.Execute<ItemUpdateResponse>(request, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                    System.Diagnostics.Debug.WriteLine("更改货号结果:" + response.IsError.ToString() + " 错误:" + response.SubErrMsg);
                    if (response.IsError)
                    {
                        // An API error marks the run failed, and the sub-error is added to errmsg
                        // once.
                        succeeded = false;
                        Log("Taobao SkuFreeShip error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                        if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";           
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder strbody = new StringBuilder();
                            strbody.AppendLine("<span>淘宝 运行UpdateInputstr方法时出错:");
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("出错信息:" + response.SubErrMsg);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("详细参数: ");
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("商品SKU= " + item.OuterId);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("商品Iid= " + request.NumIid);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("货号: " + request.InputStr);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("操作人:" + Environment.UserName);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("操作机号:" + Environment.MachineName);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行SkuFreeShip方法时出错", strbody.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions also fail the run but, unlike API errors, are neither logged nor
                    // mailed.
                    if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                    succeeded = false;
                }
            }
            else succeeded = false;
            return succeeded;
        }
        /// <summary>
        /// Adds a product record for the item's category and calls the product-add API. The record
        /// is built from stored custom properties, the category's required properties, the item's
        /// own properties and an image file if one exists. Returns false on an exception, or on a
        /// non-duplicate API error when mail is enabled; in every other case it returns true.
        /// </summary>
        public bool UploadProduct(Item item)
        {
            string str = string.Empty;
            bool IsTrue = true;
            ProductAddRequest request = new ProductAddRequest();
            string CustomerProps = string.Empty;
            string ProductProps = string.Empty;
            string ProductBaseProps = string.Empty;
            string noneWhiteBgImg;
            string storeid = TaobaoSetting.UNION_MALL_ID;
            bool statu;
            long CID = 0;
            CID = item.Cid;
            //读取自定义属性
            CustomerProps = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TaobaoSetting.UNION_MALL_ID, CID.ToString(), item.OuterId);
            statu = UnionMallBll.UMPropertyBLL.Instance.GetbrandStatu(TaobaoSetting.UNION_MALL_ID, "20000", CID.ToString(), "29485");
            // A fixed property pair with id 20000 is always appended after a ';'. When the stored
            // custom properties are empty, the string therefore starts with ';'.
            CustomerProps = CustomerProps + ";" + "20000:Selbevo/norverex";
            // For these four category ids, the first eight characters of OuterId are added after a
            // ':' as a model entry. An OuterId shorter than eight characters throws here, outside
            // the try.
            if (CID == 50013618 || CID == 50013617 || CID == 50013619||CID==50017668)
            {
                CustomerProps = CustomerProps + ":" + "型号:" + item.OuterId.Substring(0, 8);
            }
            //读取关键属性
            ProductProps = UnionMallBll.UMPropertyBLL.Instance.GetProductMustProps(CID.ToString());
            //读取宝贝属性 
            ProductBaseProps = UnionMallBll.UMPropertyBLL.Instance.GetProductProps(TaobaoSetting.UNION_MALL_ID, item.OuterId);
            // The two property strings are joined with no separator added. Any delimiter between
            // them has to come from the end of the required-property string.
            ProductProps = ProductProps + ProductBaseProps;

            request.Cid = item.Cid;
            request.OuterId = item.OuterId;
            request.Name = item.Title;
            request.Desc = item.Desc;
            request.Price = item.Price;
            request.CustomerProps = CustomerProps;
            request.Props = ProductProps;
            // picirng is the style's UpdateImage setting. It goes with the store id and OuterId to
            // GetPhotoPath to get a file path.
            string picirng = UnionMallBll.UMProductBLL.Instance.GetStyleSetting(storeid, item.OuterId, "UpdateImage");
            noneWhiteBgImg = GetPhotoPath(storeid, item.OuterId, picirng, 1, false, "");
            // The image is attached only when that file exists on disk; otherwise the request goes
            // out without an image.
            if (File.Exists(noneWhiteBgImg))
            {
                FileInfo imgFile = new FileInfo(noneWhiteBgImg);
                FileItem imgTwo = new FileItem(imgFile);
                request.Image = imgTwo;
            }
            // For category 3035, the segments for property ids 1627740 and 1627766 are cut out of
            // Props. Each cut runs from the first "id:" through the next ';' inclusive, and
            // Replace removes every copy of that text. Example: "1627740:5;7:8;" gives start 0 and
            // the ';' at 9, so length 9-0+1=10, leaving "7:8;".
            if (item.Cid == 3035)
            {
                string newProductProps = ProductProps;
                // The cut needs "id:" with a ';' somewhere after it. If either is missing, IndexOf
                // returns -1 and Substring throws before the try below.
                if (ProductProps.Contains("1627740"))
                    newProductProps = ProductProps.Replace(ProductProps.Substring(ProductProps.IndexOf("1627740:"), ProductProps.IndexOf(";", ProductProps.IndexOf("1627740:")) - ProductProps.IndexOf("1627740:") + 1), "");
                // The presence test reads the original ProductProps while the cut works on the
                // already trimmed string, so both removals build on each other.
                if (ProductProps.Contains("1627766"))
                    newProductProps = newProductProps.Replace(newProductProps.Substring(newProductProps.IndexOf("1627766:"), newProductProps.IndexOf(";", newProductProps.IndexOf("1627766:")) - newProductProps.IndexOf("1627766:") + 1), "");
                // If the removals leave nothing, Props keeps the untrimmed string set above.
                if (!string.IsNullOrEmpty(newProductProps))
                    request.Props = newProductProps;
            }

            // Category 50010160 removes only the 1627774 segment, in the same way. newProductProps
            // starts empty, so when that id is absent, Props keeps the full string.
            if (item.Cid == 50010160)
            {
                string newProductProps = "";
                if (ProductProps.Contains("1627774"))
                    newProductProps = ProductProps.Replace(ProductProps.Substring(ProductProps.IndexOf("1627774:"), ProductProps.IndexOf(";", ProductProps.IndexOf("1627774:")) - ProductProps.IndexOf("1627774:") + 1), "");
                if (!string.IsNullOrEmpty(newProductProps))
                    request.Props = newProductProps;
            }
            try
            {
                // The add uses the same TOP client and SQL-read session as UpdateInputstr.
                ProductAddResponse response = TaobaoAPI.Instance.TopClient.Execute<ProductAddResponse>(request, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                if (response.IsError)
                {
                    Log("Taobao ItemAdd error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    if (response.SubErrMsg != null && !str.Contains(response.SubErrMsg)) str = str + response.SubErrMsg + " ";
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        // IsTrue becomes false only inside this mail branch. An error whose
                        // sub-message contains "重复", or any error while SendEmailStat is not "Y",
                        // leaves the result true, so UpdateInputstr still goes ahead. A null
                        // SubErrMsg makes Contains throw, and the catch below takes it.
                        if (!response.SubErrMsg.Contains("重复"))
                        {
                            IsTrue = false;
                            StringBuilder strbody = new StringBuilder();
                            strbody.AppendLine("<span>淘宝 运行UploadProduct时出错:");
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("出错信息:" + response.SubErrMsg);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("详细参数: ");
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("商品名称: " + request.Name);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("商品Cid= " + request.Cid);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("商品OuterId= " + request.OuterId);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("商品价格: " + request.Price + "元");
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("商品属性: " + request.CustomerProps);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("商品描述: " + request.Desc);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("操作人: " + Environment.UserName);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("操作机号: " + Environment.MachineName);
                            strbody.AppendLine("</br>");
                            strbody.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ProductAddResponse方法时出错", strbody.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception fails the upload, including a null reference thrown while reading
                // the error response.
                IsTrue = false;
                if (!str.Contains(ex.Message)) str = str + ex.Message + " ";
                // The text matched is the Chinese-locale message of NullReferenceException, and
                // only that case gets one more add attempt. The retry runs outside any try, so its
                // own exceptions reach the caller. IsTrue stays false whatever the retry returns.
                if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                {
                    ProductAddResponse response = TaobaoAPI.Instance.TopClient.Execute<ProductAddResponse>(request, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                    if (response.IsError)
                    {
                        Log("Taobao ItemAdd error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                        if (response.SubErrMsg != null && !str.Contains(response.SubErrMsg)) str = str + response.SubErrMsg + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            // The retry repeats the first attempt's logging and mail handling but
                            // leaves the result false.
                            if (!response.SubErrMsg.Contains("重复"))
                            {
                                StringBuilder strbody = new StringBuilder();
                                strbody.AppendLine("<span>淘宝 运行UploadProduct时出错:");
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("出错信息:" + response.SubErrMsg);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("详细参数: ");
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("商品名称: " + request.Name);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("商品Cid= " + request.Cid);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("商品OuterId= " + request.OuterId);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("商品价格: " + request.Price + "元");
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("商品属性: " + request.CustomerProps);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("商品描述: " + request.Desc);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("操作人: " + Environment.UserName);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("操作机号: " + Environment.MachineName);
                                strbody.AppendLine("</br>");
                                strbody.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ProductAddResponse方法时出错", strbody.ToString());
                            }
                        }
                    }
                }
            }
            return IsTrue;
        }

        /// <summary>
        /// Sets an item's stock to the requested amount minus what the platform withholds for the
        /// SKU with this outer id. Each attempt's outcome goes to the inventory log under channel,
        /// OuterID and Timestamp. Returns true only when an update succeeds. A null or empty
        /// OuterID skips both the lookup and the update, and the method returns false.
        /// </summary>
        public bool SkuUpdate(long IID, string properties, long Invy, string OuterID, Guid Timestamp, ref string errmsg)
        {
            if (OuterID != string.Empty && OuterID != null)
            {
                int WithHoldQuantity = 0; ;            
                SkusCustomGetRequest req = new SkusCustomGetRequest();
                req.OuterId = OuterID;
                // Only the fields needed to match the SKU and read its withheld count are
                // requested.
                req.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
                SkusCustomGetResponse resp = TaobaoClient.Instance.SyncClient.SkusCustomGetExecute2(req, TaobaoSetting.UNION_MALL_NAME);            
            
                if (resp.Skus != null)
                {
                    foreach (Sku sku in resp.Skus)
                    {
                        // Every SKU whose outer id equals OuterID subtracts its withheld quantity,
                        // and the result is floored at zero. Example: Invy 10 with 3 withheld
                        // gives 7; with 12 withheld gives -2, stored as 0. If several SKUs match,
                        // their withholdings are subtracted in turn.
                        if (sku.OuterId == OuterID)
                        {
                            WithHoldQuantity = int.Parse(sku.WithHoldQuantity.ToString());
                            Invy = Invy - WithHoldQuantity;
                            if (Invy < 0)
                            {
                                Invy = 0;
                            }                        
                        }                    
                    }                
                }            
            }
            bool updated = false;
            ItemQuantityUpdateRequest request = new ItemQuantityUpdateRequest();
            request.NumIid = IID;
            // Quantity is the net value after withholding, and that same value goes into every
            // inventory log entry below.
            request.Quantity= Invy;
            request.OuterId = OuterID;
            int i = 0;
            if (OuterID != string.Empty && OuterID != null)
            {
                // Up to five attempts are made, and a success breaks out of the loop. Every failed
                // attempt writes an "F" inventory log entry, so one call can log several failures
                // for the same Timestamp.
                for (int j = 0; j < 5; j++)
                {
                    try
                    {
                        // Each pass first goes through SyncClient with the mall name and four
                        // empty strings.
                        ItemQuantityUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemQuantityUpdateExecute(request, TaobaoSetting.UNION_MALL_NAME,"","","","");
                        if (response.IsError)
                        {
                            Log("Taobao SkuUpdate error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                            // The duplicate check looks only at SubErrMsg, while the appended text
                            // also carries OuterID and the method name.
                            if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + OuterID + " SkuUpdate " + response.SubErrMsg + " ";
                            // int.Parse(Invy.ToString()) needs Invy to fit in an int. A larger
                            // value throws OverflowException, and the same conversion in the catch
                            // throws again, out of the method.
                            UnionMallBll.UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", "Taobao SkuUpdate error msg:" + response.ErrMsg + "; error code: " + response.ErrCode);

                            // All of the special handling below needs SendEmailStat to be "Y".
                            // With mail off, a failed attempt is only logged, and the loop sends
                            // the same request again.
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                // These three sub-errors get no immediate retry and no mail, but
                                // the loop still repeats them.
                                if (!response.SubErrMsg.Contains("无对应产品") && !response.SubErrMsg.Contains("宝贝销售属性出错") && !response.SubErrMsg.Contains("上架的数量必须大于0"))
                                {
                                    // These three sub-errors get an immediate second try through
                                    // the other client, TaobaoAPI's TopClient with a SQL-read
                                    // session. If it succeeds, the run is logged "Y" and ends with
                                    // true; if not, the loop goes on.
                                    if (response.SubErrMsg.Contains("未授权发布此类目的商品") || response.SubErrMsg.Contains("API调用远程连接错误") || response.SubErrMsg.Contains("系统错误，请稍后再试"))
                                    {
                                        response = TaobaoAPI.Instance.TopClient.Execute<ItemQuantityUpdateResponse>(request, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                                        if (!response.IsError)
                                        {
                                            UnionMallBll.UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "Y", "");
                                            updated = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Errors from locked promotion periods and the matching
                                        // Tmall sub-code are not mailed; all others are. The
                                        // sub-code compare ignores case by uppercasing both sides,
                                        // and a null SubErrCode makes ToUpper throw into the
                                        // catch.
                                        if (!response.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") && !response.SubErrMsg.Contains("在活动期间禁止减少库存") && response.SubErrCode.ToUpper() != "isv.item-quantity-item-update-service-error-tmall".ToUpper())
                                        {
                                            StringBuilder strbody = new StringBuilder();
                                            strbody.AppendLine("<span>淘宝 运行更新库存ItemQuantityUpdateRequest时出错:");
                                            strbody.AppendLine("</br>");
                                            strbody.AppendLine("出错信息:" + response.SubErrMsg);
                                            strbody.AppendLine("</br>");
                                            strbody.AppendLine("详细参数: ");
                                            strbody.AppendLine("</br>");
                                            strbody.AppendLine("商品Iid= " + request.NumIid);
                                            strbody.AppendLine("</br>");
                                            strbody.AppendLine("商品OuterId= " + request.OuterId);
                                            strbody.AppendLine("</br>");
                                            strbody.AppendLine("</br>");
                                            strbody.AppendLine("商品库存： " + request.Quantity);
                                            strbody.AppendLine("</br>");
                                            strbody.AppendLine("操作人:" + Environment.UserName);
                                            strbody.AppendLine("</br>");
                                            strbody.AppendLine("操作机号:" + Environment.MachineName);
                                            strbody.AppendLine("</br>");
                                            strbody.AppendLine("</span>");
                                            ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemSkuUpdateResponse时出错", strbody.ToString());
                                        }
                                    }
                                }
                            } 
                        }
                        else
                        {
                            // Success writes a "Y" inventory log with the net quantity and stops
                            // the loop.
                            UnionMallBll.UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "Y", "");
                            updated = true;
                            break;
                        }
                        i++;
                        if (i > 5)
                        {
                            UnionMallBll.UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", response.SubErrMsg + "   " + response.SubErrCode);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are added to errmsg once, logged, and written as an "F"
                        // inventory entry, and then the loop tries again.
                        if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                        this.Log(OuterID + ex.Message, "F");

                        UnionMallBll.UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", ex.Message);
                        // Only this exact exception text, the zero-quantity listing error, calls
                        // itemDelisting for the item. The loop still goes on with its remaining
                        // attempts after that.
                        if (ex.Message == "isv.item-update-service-error:FORBIDDEN_QUANTITY_ZERO_ERROR:上架的数量必须大于0")
                        {
                            itemDelisting(IID, OuterID, ref errmsg);
                        }
                    }
                }
            }
            return updated;

        }
    }
}
