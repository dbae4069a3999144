/*
 * Keeps SKU stock on the marketplace in line with local warehouse stock for one mall channel,
 * through the Top API clients. UpdateSkuQuantity and updateSkuInvy read the listed items for a
 * style via GetSearchItem and match platform SKUs to local rows from GetStyleWSInvy by outer id.
 * They push quantities through SkuQuantityUpdate or SkuUpdate, and list, delist or add items when
 * stock or special properties call for it. SkuAdd and SkuDel change the SKU set, and SkuDel falls
 * back to LastSkuUpdate when the platform refuses to leave an item at zero stock. All methods
 * share a ref errmsg that collects error text without repeats, and they mail error reports when
 * the SendEmailStat app setting is Y.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Top.Api.Domain;
using UnionMallBll;
using UnionMallEntity;
using UnionMallSync.Taobao;
using System.Text;
using System.Configuration;

namespace UnionMallSync.TALRIBEX
{
    public partial class TALRIBEXProduct : Handler,ISyncProduct
    {
        #region Sku新增
        /// <summary>
        /// Adds one SKU to listed item IID with the given properties, price, stock and outer id,
        /// and returns true only when the platform reports no error. errmsg must not be null,
        /// because Contains is called on it in both the error path and the exception path.
        /// </summary>
        public bool SkuAdd(long IID,string properties, string price, long Invy, string OuterID,ref string errmsg)
        {
            Top.Api.Request.ItemSkuAddRequest req = new Top.Api.Request.ItemSkuAddRequest();
            req.NumIid = IID;
            req.Properties = properties;
            req.Quantity = Invy;
            req.OuterId = OuterID;
            req.Price = price;
            try
            {

                // The request goes through the sync client with the mall name. A response with
                // IsError is handled below, while a thrown exception goes to the catch and also
                // returns false.
                Top.Api.Response.ItemSkuAddResponse response = TaobaoClient.Instance.SyncClient.ItemSkuAddExecute2(req, TALRIBEXSetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    //当生成SKU失败，不再执行该次操作
                    Log("Taobao SkuAdd error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // The sub-error is appended only when its text is not already in errmsg, so
                    // several SKUs failing for the same cause add one message. The outer id is
                    // prefixed to show which SKU failed.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                        errmsg = errmsg + OuterID + " SkuAdd " + response.SubErrMsg + " ";
                    // Mail is sent only when the SendEmailStat app setting is exactly "Y". Any
                    // other value or a missing key skips it, and the log entry above is written
                    // either way.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder stb = new StringBuilder();
                        stb.AppendLine("<span>TALRIBEX 运行SkuAdd方法时出错:");
                        stb.AppendLine("</br>");
                        stb.AppendLine("出错信息:" + response.SubErrMsg);
                        stb.AppendLine("</br>");
                        stb.AppendLine("详细参数: ");
                        stb.AppendLine("</br>");
                        stb.AppendLine("商品Iid= " + req.NumIid);
                        stb.AppendLine("</br>");
                        stb.AppendLine("商品Skun= " + req.OuterId);
                        stb.AppendLine("</br>");
                        stb.AppendLine("商品Properties： " + req.Properties);
                        stb.AppendLine("</br>");
                        stb.AppendLine("商品库存： " + req.Quantity);
                        stb.AppendLine("</br>");
                        stb.AppendLine("操作人:" + Environment.UserName);
                        stb.AppendLine("</br>");
                        stb.AppendLine("操作机号:" + Environment.MachineName);
                        stb.AppendLine("</br>");
                        stb.AppendLine("</span>");
                        // Recipients come from GetEmailRole for the mall id with roles F, T and C,
                        // in that order, followed by the subject and the HTML body built above.
                        ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行SkuAdd方法时出错", stb.ToString());
                    }
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Exception messages are deduplicated the same way as sub-errors, but without the
                // outer-id prefix; the log line keeps the outer id.
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
                Log(OuterID + ex.Message, "F");
                return false;
            }
        }
        #endregion

        #region Sku删除
        /// <summary>
        /// Deletes the SKU with properties props from item IID, passing num as the item quantity;
        /// sku is the outer id used in messages and when a spare SKU is chosen. Returns true when
        /// the SKU is gone or already absent. skus receives the item's current SKU list only on the
        /// zero-quantity path.
        /// </summary>
        public bool SkuDel(long IID, string props, int num, string sku, ref List<Top.Api.Domain.Sku> skus, ref string errmsg)
        {
            Top.Api.Request.ItemSkuDeleteRequest rep = new Top.Api.Request.ItemSkuDeleteRequest();
            rep.NumIid = IID;
            rep.Properties = props;
            rep.ItemNum = num;

            try
            {

                // Unlike SkuAdd, this call passes the interface URL, app key, secret and session
                // from the settings explicitly.
                Top.Api.Response.ItemSkuDeleteResponse res = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(rep, TALRIBEXSetting.UNION_MALL_NAME, TALRIBEXSetting.TOP_INTERFACE_URL, TALRIBEXSetting.APP_KEY, TALRIBEXSetting.APP_SERCET,TALRIBEXSetting.TOP_SESSION);

                if (res.IsError)
                {
                    // A SKU the platform cannot find counts as deleted, so success is returned
                    // without a log entry or mail.
                    if (res.SubErrMsg.Contains("您所传入的属性找不到对应的sku记录"))
                        return true;

                    // The platform refuses a delete that would leave the listed item with a total
                    // quantity of 0. The fix is to give a spare zero-stock SKU quantity num (it keeps
                    // its own outer id), then retry the delete once. The retry runs only if that
                    // update succeeds.
                    if (res.SubErrMsg.Contains("上架的数量必须大于0"))
                    {
                        // The item is fetched again so that the spare SKU is chosen from current
                        // quantities, and the fetched list is handed back to the caller through
                        // skus.
                        Item item = GetItem(IID, ref errmsg);
                        skus = item.Skus;
                        bool reValue = LastSkuUpdate(IID, props, num, sku, skus, ref errmsg);

                        //更新完该款的最后一个SKUN后，执行删除款式Sku方法
                        if (reValue)
                        {
                            //更新完该款的最后一个SKUN后，执行删除款式Sku方法
                            res = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(rep, TALRIBEXSetting.UNION_MALL_NAME, TALRIBEXSetting.TOP_INTERFACE_URL, TALRIBEXSetting.APP_KEY, TALRIBEXSetting.APP_SERCET,TALRIBEXSetting.TOP_SESSION);
                            // The second delete counts as success when it removes the SKU or when
                            // the SKU is by then missing. If LastSkuUpdate failed, no second
                            // delete is sent and false is returned.
                            reValue = !res.IsError || res.SubErrMsg.Contains("您所传入的属性找不到对应的sku记录");
                        }
                        return reValue;
                    }
                    // Del is incremented on every other error response and is not reset in this
                    // method, so the count carries across calls on this instance.
                    Del++;

                    Log("Taobao SkuDel error msg:" + res.ErrMsg + "; error code: " + res.ErrCode, "F");
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder stb = new StringBuilder();
                        stb.AppendLine("<span>TALRIBEX 运行ItemSkuDeleteResponse时出错:");
                        stb.AppendLine("</br>");
                        stb.AppendLine("出错信息:" + res.SubErrMsg);
                        stb.AppendLine("</br>");
                        stb.AppendLine("详细参数: ");
                        stb.AppendLine("</br>");
                        stb.AppendLine("商品SKU= " + sku);
                        stb.AppendLine("</br>");
                        stb.AppendLine("商品IID= " + rep.NumIid);
                        stb.AppendLine("</br>");
                        // When the sub-error mentions the suggested height (size) attribute, the
                        // mail adds a hint to complete that extended attribute for the style.
                        if (res.SubErrMsg.Contains("建议身高(尺码)"))
                        {
                            stb.AppendLine("TIPS: 请在EO上对该款的扩展属性中的TBBM相关的“建议身高尺码”填选完整");
                            stb.AppendLine("</br>");
                        }
                        stb.AppendLine("商品属性: " + rep.Properties);
                        stb.AppendLine("</br>");
                        stb.AppendLine("操作人:" + Environment.UserName);
                        stb.AppendLine("</br>");
                        stb.AppendLine("操作机号:" + Environment.MachineName);
                        stb.AppendLine("</br>");
                        stb.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemSkuDeleteResponse时出错", stb.ToString());
                    }
                    // After more than two such failures have built up in Del, later failures
                    // return true so the caller carries on; before that, false is returned.
                    // Example: on the third failure Del becomes 3, which is greater than 2, so
                    // true is returned.
                    if (Del > 2)
                        return true;
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
                // The exception path logs the item id instead of the SKU id, after recording the
                // message in errmsg once.
                Log(IID + " -- " + ex.Message, "F");
                //上架数量必须大于0/您所传入的属性找不到对应的sku记录
                if (ex.Message == "isv.item-update-service-error:FORBIDDEN_QUANTITY_ZERO_ERROR:上架的数量必须大于0" ||
                     ex.Message == "isv.invalid-parameter:sku-properties:您所传入的属性找不到对应的sku记录" ||
                     ex.Message == "isv.item-update-service-error:IC_CHECKSTEP_SPU_NOT_EXIST:您发布的商品无对应产品，请登录“TBBM网”先行发布产品")
                {
                    // For the three platform messages matched exactly above (zero listed quantity,
                    // SKU not found, no matching product), the whole item is delisted and the
                    // delete is reported as done. Any other exception returns false.
                    itemDelisting(IID, sku, ref errmsg);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 最后一个Sku的数量更新
        /// </summary>
        /// <param name="iid"></param>
        /// <param name="props"></param>
        /// <param name="num"></param>
        /// <param name="sku"></param>
        /// <param name="skus"></param>
        /// <param name="errmsg"></param>
        /// <returns></returns>
        private bool LastSkuUpdate(long iid, string props, int num, string sku, List<Top.Api.Domain.Sku> skus, ref string errmsg)
        {
            //需要修改库存的最后一个SKU，其他Sku库存相加不为0
            int sucess = 0;
            // sucess counts successful updates and sucess_num counts mails sent; with a single
            // update call in this method, each of them ends as 0 or 1.
            int sucess_num = 0;
            string prop = string.Empty;
            string price = string.Empty;
            string outerId = string.Empty;

            // Picks the first SKU whose outer id differs from the one being deleted and whose
            // quantity is 0, and the loop stops at that match. Example: with SKUs A(0), B(5), C(0)
            // and sku A, C is chosen.
            foreach (Top.Api.Domain.Sku item in skus)
            {
                if (item.OuterId != sku && item.Quantity == 0)
                {
                    prop = item.Properties;
                    price = item.Price;
                    outerId = item.OuterId;
                    break;
                }
            }

            // The chosen SKU keeps its properties, price and outer id and only its quantity
            // becomes num. After the delete, the item's total quantity is therefore at least num
            // instead of 0.
            Top.Api.Request.ItemSkuUpdateRequest req = new Top.Api.Request.ItemSkuUpdateRequest();
            req.NumIid = iid;
            req.OuterId = outerId;
            req.Quantity = num;
            req.Properties = prop;
            req.Price = price;

            try
            {
                Top.Api.Response.ItemSkuUpdateResponse res = TaobaoClient.Instance.SyncClient.ItemSkuUpdateExecute(req, TALRIBEXSetting.UNION_MALL_NAME, TALRIBEXSetting.TOP_INTERFACE_URL, TALRIBEXSetting.APP_KEY, TALRIBEXSetting.APP_SERCET, TALRIBEXSetting.TOP_SESSION);
                if (res.IsError)
                {
                    if (res.SubErrMsg != null && !errmsg.Contains(res.SubErrMsg))
                        errmsg = errmsg + res.SubErrMsg + " ";
                    // sucess_num lets this call send at most one error mail. The hint is added
                    // when the platform says the item has sale attributes and its quantity cannot
                    // be changed directly.
                    if (sucess_num == 0 && ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder stb = new StringBuilder();
                        stb.AppendLine("<span>TALRIBEX 运行LastSkuUpdate时出错:");
                        stb.AppendLine("</br>");
                        stb.AppendLine("出错信息:" + res.SubErrMsg);
                        stb.AppendLine("</br>");
                        stb.AppendLine("详细参数: ");
                        stb.AppendLine("</br>");
                        // The SKU line shows the first 11 characters of the first SKU's outer id
                        // as the style part. This needs skus to be non-empty and that outer id to
                        // have at least 11 characters.
                        stb.AppendLine("商品SKU= " + skus[0].OuterId.Substring(0, 11));
                        stb.AppendLine("</br>");
                        stb.AppendLine("商品IID= " + req.NumIid);
                        stb.AppendLine("</br>");
                        if (res.SubErrMsg.Contains("宝贝含有销售属性，不能直接修改商品数量"))
                        {
                            stb.AppendLine("TIPS: 运行SkuDel方法删除Skun后,该款式其他Skuns的总库存之和为0，上架数量不能少于0");
                            stb.AppendLine("</br>");
                        }
                        stb.AppendLine("操作人:" + Environment.UserName);
                        stb.AppendLine("</br>");
                        stb.AppendLine("操作机号:" + Environment.MachineName);
                        stb.AppendLine("</br>");
                        stb.AppendLine("</span>");
                        sucess_num++;
                        ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行LastSkuUpdate时出错", stb.ToString());
                    }
                }
                else sucess++;
            }
            catch (System.Exception ex)
            {
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";

                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder stb = new StringBuilder();
                    stb.AppendLine("<span>TALRIBEX 运行LastSkuUpdate时出错:");
                    stb.AppendLine("</br>");
                    stb.AppendLine("出错信息:" + ex.Message);
                    stb.AppendLine("</br>");
                    stb.AppendLine("详细参数: ");
                    stb.AppendLine("</br>");
                    stb.AppendLine("商品SKU= " + skus[0].OuterId.Substring(0, 11));
                    stb.AppendLine("</br>");
                    stb.AppendLine("商品IID= " + req.NumIid);
                    stb.AppendLine("</br>");
                    stb.AppendLine("操作人:" + Environment.UserName);
                    stb.AppendLine("</br>");
                    stb.AppendLine("操作机号:" + Environment.MachineName);
                    stb.AppendLine("</br>");
                    stb.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行LastSkuUpdate时出错", stb.ToString());
                }
                // An exception returns false at once, after recording its message in errmsg and,
                // if enabled, mailing it.
                return false;
            }
            //成功则退出
            if (sucess != 0)
                return true;
            // True comes back only when the single update response had no error.
            return false;
        }
        #endregion

        /// <summary>
        /// Pushes the local stock of one SKU id to the platform. The id's first 11 characters are
        /// the style, the next two the colour, and two more follow from index 13, so the id needs
        /// at least 15 characters. For split styles the id is first mapped to the fake or source
        /// style and colour.
        /// </summary>
        public void UpdateSkuQuantity(string skunID,ref string errmsg)
        {
            //如果款式被设置为拆码(UMSpecialProperty Type=Spilt)，判断输入的skun是否在拆码表中，
            //若是，用FakeStyle和FakeColor(无假码时用SourceStyle和SourceColor)替代SplitStyle和SplitColor
            string Style = skunID.Substring(0, 11);//拆码后的Style，若款号未保存在fakestyle，则是真实Style
            string RealStyle = string.Empty;    //拆码后Style真实的款号
            string SalesStyle = string.Empty;   //Style或FakeStyle
            string FakeStyle = string.Empty;    //拆码后Style的假码
            // A non-null dictionary means the style has split data. Its sourcestyle, fakestyle and
            // colors entries are read by key and cast, so each entry must exist with that type.
            IDictionary spiltdic = UMProductBLL.Instance.GetSplitStyleProperty(TALRIBEXSetting.UNION_MALL_ID, Style);
            List<Item> items;
            if (spiltdic != null){
                RealStyle = (string)spiltdic["sourcestyle"];
                FakeStyle = ((string)spiltdic["fakestyle"]).Trim();
                List<SplitColr> SplitList = (List<SplitColr>)spiltdic["colors"];
                foreach (SplitColr sp in SplitList)
                {
                    // A split entry matches when its split style equals characters 0–10 and its
                    // split colour equals characters 11–12 of the id. The new id keeps the two
                    // characters from index 13 and puts FakeStyle+FakeColor in front, or
                    // SourceStyle+SourceColor when FakeStyle is empty. Example: with FakeStyle
                    // empty, the id becomes SourceStyle, then SourceColor, then the original
                    // characters 13–14.
                    if (sp.SplitStyle == skunID.Substring(0, 11) && sp.SplitColor == skunID.Substring(11, 2))
                    {
                        skunID = (string.IsNullOrEmpty(sp.FakeStyle) ? sp.SourceStyle : sp.FakeStyle) 
                            + (string.IsNullOrEmpty(sp.FakeStyle) ? sp.SourceColor : sp.FakeColor) + skunID.Substring(13, 2);

                        break;
                    }
                }
            }
            else
            {
                RealStyle = Style;
            }
            // SalesStyle is the trimmed fake style when one is set, and the real style otherwise.
            SalesStyle = string.IsNullOrEmpty(FakeStyle) ? RealStyle : FakeStyle;

            // Items are searched by the style taken from the incoming id, not by the rewritten id,
            // so a split style finds its own listing.
            items = GetSearchItem(Style,ref errmsg);

            // A null search result or an empty style only writes a log entry. An empty list
            // instead creates the item through _tmallitem.TmallItemAdd, using the first 11
            // characters of Style.
            if (!string.IsNullOrEmpty(Style) && items != null) {
                if (items.Count > 0)
                {
                    foreach (Top.Api.Domain.Item it in items)
                    {
                        //当TBBM上的款号首尾存在空格时，需要在赋值Style
                        Style = it.OuterId;
                        //Sku集合
                        List<Top.Api.Domain.Sku> skun = it.Skus;
                        //商品Id
                        long iid = it.NumIid;
                        //款式特殊处理
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TALRIBEXSetting.UNION_MALL_ID, Style, "Delisting") && it.ApproveStatus != "instock")
                        {
                            // A style flagged Delisting whose item is not in stock is delisted,
                            // and the loop stops, so later items in the search result are not
                            // processed.
                            itemDelisting(it.NumIid, Style, ref errmsg);
                            break;
                        }
                        //商品上下架状态
                        string pro = it.ApproveStatus;

                        //款式下sku库存
                        List<UmSkun> sku = UMProductBLL.Instance.GetStyleWSInvy(Style, TALRIBEXSetting.UNION_MALL_ID, 3);
                        // Local stock rows come from GetStyleWSInvy, called with the style, the
                        // mall id and 3.
                        if (sku.Count > 0)
                        {
                            // An in-stock item goes through updateSkuInvy, which re-syncs every
                            // SKU of the style and may list it. An item on sale updates only this
                            // SKU.
                            if (pro == "instock")
                            {
                                updateSkuInvy(Style, ref errmsg);
                            }
                            else
                            {
                                bool isUpdated = false;
                                foreach (UmSkun s in sku)
                                {
                                    if (s.SkunID == skunID)
                                    {
                                        // The update uses Type 1, so SkuQuantityUpdate first
                                        // subtracts the platform's withheld quantity from Onhand.
                                        SkuQuantityUpdate(iid, skunID, s.Onhand, s.TimeStamp, ref errmsg, 1);
                                        isUpdated = true;
                                        break;
                                    }
                                }
                                //传入款号不在库存中时，库存更新为0
                                if (!isUpdated)
                                {
                                    // A SKU with no local stock row is set to 0 with an empty
                                    // timestamp, so the platform stops offering stock the
                                    // warehouse does not hold.
                                    SkuQuantityUpdate(iid, skunID, 0, System.Guid.Empty, ref errmsg, 1);
                                }
                            }
                        }
                        //款式下无任何sku
                        else
                        {
                            // When the style has no local stock at all, an item on sale is
                            // delisted and an in-stock item is left as it is.
                            if (pro == "onsale")
                                itemDelisting(iid, Style, ref errmsg);
                        }
                    }
                }
                else
                {
                    // No listed item was found for the style, so the item is added from the
                    // style's first 11 characters.
                    _tmallitem.TmallItemAdd(Style.Substring(0, 11), ref errmsg);
                }
            }
            else
            {
                Log(Style + "在" + TALRIBEXSetting.UNION_MALL_NAME + "更新库存Error", "F");
            }
        }

        /// <summary>
        /// 更新TBBM网上sku上的库存信息
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="errmsg"></param>
        public void updateSkuInvy(string styleID, ref string errmsg)
        {
            // Only the first 11 characters are kept, so a full SKU id can be passed in place of a
            // style.
            if (styleID.Length > 11)
                styleID = styleID.Substring(0, 11);

            List<Top.Api.Domain.Item> items = GetSearchItem(styleID,ref errmsg);
            // Both a null result and an empty list lead to TmallItemAdd for the style; the loop
            // runs only when items are found.
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Top.Api.Domain.Item it in items)
                    {
                        // styleID is replaced by the item's own outer id, so later lookups and
                        // calls use the style exactly as the platform stores it.
                        styleID = it.OuterId;
                        //Sku集合
                        List<Top.Api.Domain.Sku> skun = it.Skus;

                        //商品Id
                        long iid = it.NumIid;

                        //款式特殊处理
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TALRIBEXSetting.UNION_MALL_ID, styleID, "Delisting") && it.ApproveStatus != "instock")
                        {
                            // As in UpdateSkuQuantity, a flagged style that is not in stock is
                            // delisted and the remaining items are skipped.
                            itemDelisting(it.NumIid, styleID, ref errmsg);
                            break;
                        }
                        //商品上下架状态
                        string pro = it.ApproveStatus;

                        //款式下sku库存
                        List<UmSkun> sku = UMProductBLL.Instance.GetStyleWSInvy(styleID, TALRIBEXSetting.UNION_MALL_ID, 3);
                        if (sku.Count > 0)
                        {
                            // Each platform SKU takes the Onhand of the local row with the same
                            // outer id, and that row is marked Status Y; a platform SKU with no
                            // local row is set to 0. NumIid is copied onto every SKU for the
                            // SkuUpdate call below. Example: with platform SKUs X and Y and local
                            // rows X(4) and Z(2), X becomes 4, Y becomes 0, and Z stays unmarked.
                            foreach (Top.Api.Domain.Sku s in skun)
                            {
                                bool flag = false;
                                foreach (UmSkun ss in sku)
                                {
                                    s.NumIid = iid;
                                    if (s.OuterId == ss.SkunID)
                                    {
                                        s.Quantity = (long)ss.Onhand;
                                        ss.Status = "Y";
                                        flag = true;
                                        break;
                                    }
                                }
                                if (!flag)
                                    s.Quantity = 0;
                            }

                            //taobao需要
                            if (skun.Count != 1 || skun[0].Quantity != 0)
                            {
                                //添加库存更新日志，方便检查错误
                                string skuStr = string.Empty;

                                foreach (Top.Api.Domain.Sku s in skun)
                                {
                                    Guid timeStamp = Guid.Empty;

                                    // The timestamp of the matching local row goes into the
                                    // inventory log. A platform SKU without a local row logs an
                                    // empty Guid.
                                    foreach (UmSkun ss in sku)
                                    {
                                        if (s.OuterId == ss.SkunID)
                                        {
                                            timeStamp = ss.TimeStamp;
                                            break;
                                        }
                                    }

                                    // SkuUpdate returns false without sending anything when the
                                    // SKU has no outer id, and that shows up as N in the log
                                    // string.
                                    bool upResult = SkuUpdate(s.NumIid, s.Properties, s.Quantity, s.OuterId, timeStamp, ref errmsg);

                                    // Each entry reads outer id|quantity|timestamp|Y or N,
                                    // followed by a semicolon, so one log line lists every SKU
                                    // sent for the item.
                                    skuStr = skuStr + s.OuterId + "|" + s.Quantity.ToString() + "|" + timeStamp.ToString() + "|" + (upResult ? "Y" : "N") + ";";
                                }
                                Log("库存更新成功 更新为" + skuStr);
                            }

                            // For an in-stock item, the listing quantity is the sum of Onhand over
                            // the rows marked Y above. With X(4) and Z(2) from the earlier
                            // example, only X counts, and 4 is passed to ItemListing.
                            if (pro == "instock")
                            {
                                //更改状态
                                int i = 0;
                                foreach (UmSkun ss in sku)
                                {
                                    if (ss.Status == "Y")
                                    {
                                        i = i + (int)ss.Onhand;
                                    }
                                }
                                if (i > 0)
                                {
                                    ItemListing(iid, i, styleID, ref errmsg);
                                }
                                else
                                {
                                    //查找到库存信息但所有库存为0时，传递参数1，上架商品
                                    i = 1;
                                    // When the matched rows add up to 0, ItemListing is still
                                    // called, with a quantity of 1.
                                    if(sku.Count > 0)
                                    {
                                        ItemListing(iid, i, styleID, ref errmsg);
                                    } 
                                    // This log line is written whenever the matched total was 0,
                                    // whether or not the listing call ran.
                                    Log(styleID + "商品已经下架", "");
                                }
                            }

                            // A local row still having an empty Status matched no platform SKU.
                            // TmallItemUpdate is then called once for the item's outer id, and the
                            // break keeps it to a single call per item.
                            foreach (UmSkun s in sku)
                            {
                                if (s.Status == string.Empty)
                                {
                                    TmallItemUpdate(it.OuterId, ref errmsg);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // With no local stock for the style, an item on sale is delisted.
                            if (pro == "onsale")
                                itemDelisting(iid, styleID, ref errmsg);
                        }
                    }
                }
                else//增加天猫商品更新
                {
                    // No listed item exists for the style, so it is added through _tmallitem.
                    _tmallitem.TmallItemAdd(styleID,ref errmsg);

                }
            }
            else//增加天猫商品更新
            {
                _tmallitem.TmallItemAdd(styleID, ref errmsg);
            }
        }

        /// <summary>
        /// 更新Sku库存
        /// </summary>
        /// <param name="IID">商品ID</param>
        /// <param name="properties">sku的属性</param>
        /// <param name="Invy">数量</param>
        /// <param name="OuterID">Outer</param>
        /// <param name="Timestamp">Sku的timestamp</param>
        /// <returns>是否成功</returns>
        public bool SkuUpdate(long IID, string properties, long Invy, string OuterID, Guid Timestamp, ref string errmsg)
        {
            // Sends Invy as the quantity of the SKU with OuterID on item IID, with up to five
            // attempts, and returns true once an attempt succeeds. Every attempt writes an
            // inventory log row with the timestamp: Y on success, F on failure. When OuterID is
            // null or empty, nothing is sent and false is returned.
            bool blnSucess = false;
            Top.Api.Request.ItemQuantityUpdateRequest req = new Top.Api.Request.ItemQuantityUpdateRequest();
            req.NumIid = IID;
            req.Quantity = Invy;
            req.OuterId = OuterID;
            int reTryTime = 0;
            if (OuterID != string.Empty && OuterID != null)
            {
                //当商品更新失败后会重新更新库存
                for (int i = 0; i < 5; i++)
                {

                    try
                    {
                        // The sync client receives empty strings for URL, key, secret and session
                        // here, unlike SkuDel, which passes them from the settings.
                        Top.Api.Response.ItemQuantityUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemQuantityUpdateExecute(req, TALRIBEXSetting.UNION_MALL_NAME, "", "", "", "");
                        if (response.IsError)
                        {
                            Log("Taobao SkuUpdate error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                            if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                                errmsg = errmsg + OuterID + " SkuUpdate " + response.SubErrMsg + " ";
                            UMProductBLL.Instance.SaveInvyLog(TALRIBEXSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", "Taobao SkuUpdate error msg:" + response.ErrMsg + "; error code: " + response.ErrCode);
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                // The immediate resend and the mail below both sit inside the
                                // SendEmailStat check, so they happen only when mail is on.
                                // Sub-errors about no matching product, sale-attribute errors and
                                // zero listed quantity skip both, and the loop goes on to the next
                                // attempt.
                                if (!response.SubErrMsg.Contains("无对应产品") &&
                                    !response.SubErrMsg.Contains("宝贝销售属性出错") &&
                                    !response.SubErrMsg.Contains("上架的数量必须大于0"))
                                {
                                    if (response.SubErrMsg.Contains("未授权发布此类目的商品") ||
                                        response.SubErrMsg.Contains("API调用远程连接错误") ||
                                        response.SubErrMsg.Contains("系统错误，请稍后再试"))
                                    {
                                        // For unauthorised category, remote connection and
                                        // system-busy messages, the same request is resent at once
                                        // through TaobaoAPI's TopClient with the session. A
                                        // success there logs Y, sets the result and ends the loop.
                                        response = TaobaoAPI.Instance.TopClient.Execute(req, TALRIBEXSetting.TOP_SESSION);
                                        if (!response.IsError)
                                        {
                                            UMProductBLL.Instance.SaveInvyLog(TALRIBEXSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "Y", "");
                                            blnSucess = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Messages about brand-sale and promotion periods, during
                                        // which the platform blocks stock edits, are not mailed.
                                        if (!response.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") &&
                                            !response.SubErrMsg.Contains("在活动期间禁止减少库存"))
                                        {
                                            StringBuilder stb = new StringBuilder();
                                            stb.AppendLine("<span>TALRIBEX 运行更新库存ItemQuantityUpdateRequest时出错:");
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("出错信息:" + response.SubErrMsg);
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("详细参数: ");
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("商品Iid= " + req.NumIid);
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("商品OuterId= " + req.OuterId);
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("商品库存： " + req.Quantity);
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("操作人:" + Environment.UserName);
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("操作机号:" + Environment.MachineName);
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("</span>");
                                            ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemSkuUpdateResponse时出错", stb.ToString());
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            UMProductBLL.Instance.SaveInvyLog(TALRIBEXSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "Y", "");
                            blnSucess = true;
                            break;
                        }
                        //增加错误次数，超过次数时记录日志
                        reTryTime += 1;
                        if (reTryTime > 5)
                        {
                            UMProductBLL.Instance.SaveInvyLog(TALRIBEXSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", response.SubErrMsg + "   " + response.SubErrCode);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        if(!errmsg.Contains(ex.Message))
                            errmsg = errmsg + ex.Message + " ";
                        Log(OuterID + ex.Message, "F");
                        UMProductBLL.Instance.SaveInvyLog(TALRIBEXSetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", ex.Message);

                        // A thrown exception writes an F log row and continues with the next
                        // attempt. For the zero listed quantity exception, the whole item is also
                        // delisted first.
                        if (ex.Message == "isv.item-update-service-error:FORBIDDEN_QUANTITY_ZERO_ERROR:上架的数量必须大于0")
                        {
                            itemDelisting(IID, OuterID, ref errmsg);
                        }
                    }
                }
            }
            return blnSucess;
        }

        //taobao更新库存
        public bool SkuQuantityUpdate(long IID, string OuterID, long Quantity, Guid TimeStamp, ref string errmsg, int Type = 1)
        {
            // Sets the platform quantity of SKU OuterID on item IID, with up to five attempts, and
            // returns true on success or when the SKU does not exist. With Type 1, the platform's
            // withheld quantity is first taken off Quantity.
            bool blnSucess = false;

            int withHoldQty = 0;
            //ItemQuantityUpdate 这个接口无法获取WithHoldQuantity 因此调用SkuCustomGet接口先获取WithHoldQuantity
            if (Type == 1)
            {
                Top.Api.Request.SkusCustomGetRequest reqWithHoldQty = new Top.Api.Request.SkusCustomGetRequest();
                reqWithHoldQty.OuterId = OuterID;
                reqWithHoldQty.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
                // A custom SKU query by outer id asks for with_hold_quantity. The call sits
                // outside the try block, so an exception here reaches the caller; a null Skus list
                // is treated as empty and leaves Quantity unchanged.
                Top.Api.Response.SkusCustomGetResponse resWithHoldQty = TaobaoAPI.Instance.TopClient.Execute(reqWithHoldQty, TALRIBEXSetting.TOP_SESSION);

                foreach (Top.Api.Domain.Sku s in resWithHoldQty.Skus ?? new List<Top.Api.Domain.Sku>())
                {
                    if (s.OuterId == OuterID)
                    {
                        withHoldQty = int.Parse(s.WithHoldQuantity.ToString());
                        // Example: local 10 with 3 withheld sends 7. Local 2 with 5 withheld gives
                        // -3, which is raised to 0.
                        Quantity = Quantity - withHoldQty;

                        if (Quantity < 0)
                        {
                            Quantity = 0;
                        }

                        break;
                    }
                }
            }
            Top.Api.Request.ItemQuantityUpdateRequest req = new Top.Api.Request.ItemQuantityUpdateRequest();
            req.NumIid = IID;
            req.Quantity = Quantity;
            req.OuterId = OuterID;
            int reTryTime = 0;
            if (OuterID != string.Empty && OuterID != null)//判断skun不为空
            {
                //当商品更新失败后会重新更新库存
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        // Unlike SkuUpdate, every attempt here goes through TaobaoAPI's TopClient
                        // with the session.
                        Top.Api.Response.ItemQuantityUpdateResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TALRIBEXSetting.TOP_SESSION);
                        if (response.IsError)
                        {
                            //传入的sku的属性找不到对应的sku记录
                            //1、如果数量为0,则返回TRUE
                            //2、如果数量大于0，则说明该款未上架，则创建该款，则返回TRUE
                            if (response.SubErrMsg.Contains("传入的sku的属性找不到对应的sku记录"))
                            {
                                //Quantity大于0，则创建该SKUN
                                if (Quantity > 0)
                                {
                                    //创建该SKU
                                    TmallItemUpdate(OuterID, ref errmsg);
                                }
                                blnSucess = true;
                                break;
                            }

                            Log("Taobao SkuUpdate error msg:" + response.SubErrMsg + "; error code: " + response.SubErrCode, "F");
                            // The log row falls back to ErrMsg and ErrCode when the sub-error
                            // fields are null, and it records the quantity after the withheld
                            // adjustment.
                            UMProductBLL.Instance.SaveInvyLog(TALRIBEXSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", "Taobao SkuUpdate error msg:" + (response.SubErrMsg == null ? response.ErrMsg : response.SubErrMsg) + "; error code: " + (response.SubErrCode == null ? response.ErrCode : response.SubErrCode));
                            //不记录错误信息像关闭无货产品，无对应产品等
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                // These filters match SkuUpdate's and apply only when
                                // SendEmailStat is Y. The listed sub-errors skip both the resend
                                // and the mail.
                                if (!response.SubErrMsg.Contains("无对应产品") && !response.SubErrMsg.Contains("宝贝销售属性出错")
                                    && !response.SubErrMsg.Contains("上架的数量必须大于0"))
                                {
                                    if (response.SubErrMsg.Contains("未授权发布此类目的商品") || response.SubErrMsg.Contains("API调用远程连接错误")
                                        || response.SubErrMsg.Contains("系统错误，请稍后再试"))
                                    {
                                        // The immediate resend writes a Y log row and ends the
                                        // loop when it succeeds.
                                        response = TaobaoAPI.Instance.TopClient.Execute(req, TALRIBEXSetting.TOP_SESSION);
                                        if (!response.IsError)
                                        {
                                            UMProductBLL.Instance.SaveInvyLog(TALRIBEXSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                                            Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (!response.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") &&
                                            !response.SubErrMsg.Contains("在活动期间禁止减少库存"))
                                        {
                                            StringBuilder stb = new StringBuilder();
                                            stb.AppendLine("<span>TALRIBEX 运行更新库存ItemQuantityUpdateRequest时出错:");
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("出错信息:" + response.SubErrMsg);
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("详细参数: ");
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("商品Iid= " + req.NumIid);
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("商品OuterId= " + req.OuterId);
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("商品库存： " + req.Quantity);
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("操作人:" + Environment.UserName);
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("操作机号:" + Environment.MachineName);
                                            stb.AppendLine("</br>");
                                            stb.AppendLine("</span>");
                                            ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemSkuUpdateResponse时出错", stb.ToString());
                                            // errmsg is replaced by the mail body rather than
                                            // appended to, so earlier text in it is dropped.
                                            errmsg = stb.ToString();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            UMProductBLL.Instance.SaveInvyLog(TALRIBEXSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                            Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                            blnSucess = true;
                            break;
                        }
                        //增加错误次数，超过次数时记录日志
                        reTryTime += 1;
                        if (reTryTime > 5)
                        {
                            UMProductBLL.Instance.SaveInvyLog(TALRIBEXSetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", response.SubErrMsg + "   " + response.SubErrCode);
                            blnSucess = false;
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception inside the loop ends it at once and returns false, with no
                        // log or inventory row.
                        blnSucess = false;
                        break;
                    }
                }
            }
            return blnSucess;
        }
    }
}
