/*
 * Keeps the variants (SKUs) and stock levels of marketplace items in step with local warehouse
 * stock rows, using the Top API request types. UpdateSkuQuantity and updateSkuInvy search
 * marketplace items by an 11-character style code and match each variant's outer id against stock
 * rows from UMProductBLL. They then push quantities through SkuQuantityUpdate or SkuUpdate, delist
 * or relist items, or hand the style to _tmallitem when no item is found. SkuAdd and SkuDel add
 * and remove single variants, and SkuDel relies on LastSkuUpdate to move stock onto another
 * variant when a removal would leave the item at zero. Errors are added to the caller's errmsg
 * string, logged and, when the SendEmailStat app setting is "Y", mailed as HTML to addresses from
 * Tools.Instance.GetEmailRole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using UnionMallBll;
using System.Collections;
using System.Configuration;
using Top.Api.Domain;
using UnionMallEntity;
using UnionMallSync.Taobao;

using TORSALIASetting = UnionMallSync.TORSALIA.TBULSetting;
namespace UnionMallSync.TORSALIA
{
    /// <summary>
    /// 抛单类
    /// </summary>
    public partial class TBULProduct : Handler, ISyncProduct
    {

        #region //增加SKU
        /// <summary>
        /// Adds one variant to item IID with the given property string, price, quantity and outer
        /// id, and returns true only when the response has no error. Sub-error texts and exception
        /// messages are appended to errmsg only when not already present, so one errmsg shared by
        /// many calls does not collect duplicates. errmsg must be non-null, because Contains is
        /// called on it in both the error path and the catch block.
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

                // This call goes through the shared sync client and passes only the mall name,
                // whereas SkuDel passes the interface url, key, secret and session as well.
                ItemSkuAddResponse rsp = TaobaoClient.Instance.SyncClient.ItemSkuAddExecute2(req, TORSALIASetting.UNION_MALL_NAME);
                if (rsp.IsError)
                {
                    Log("Taobao SkuAdd error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    // The outer id is put in front of the sub-error so a reader can tell which
                    // variant failed when several calls write to the same errmsg.
                    if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg))
                        errmsg += OuterID + " SkuAdd " + rsp.SubErrMsg + " ";

                    // Mail goes out only when the setting equals exactly "Y". A missing key reads
                    // as null from AppSettings, so no mail is sent.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sbMessage = new StringBuilder();
                        sbMessage.AppendLine("<span>TORSALIA 运行SkuAdd方法时出错:");
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("出错信息:" + rsp.SubErrMsg);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("详细参数: ");
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("商品Iid= " + req.NumIid);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("商品Skun= " + req.OuterId);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("商品Properties： " + req.Properties);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("商品库存： " + req.Quantity);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("操作人:" + Environment.UserName);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("操作机号:" + Environment.MachineName);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("</span>");
                        // GetEmailRole is asked for the "F", "T" and "C" roles of this mall. The
                        // three results are passed to ErrSendMail in that order, followed by the
                        // subject and the HTML body built above.
                        ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"), "TORSALIA 运行SkuAdd方法时出错", sbMessage.ToString());
                    }
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown. They become a false return, and callers learn of
                // the failure only through that return value and errmsg.
                if (!errmsg.Contains(ex.Message))
                    errmsg += ex.Message + " ";
                Log(OuterID + ex.Message, "F");
                return false;
            }
        }
        #endregion

        #region //删除SKU
        /// <summary>
        /// Deletes one variant. "Not found" counts as success. If the marketplace refuses because
        /// the item would be left with zero quantity, another zero-stock variant first gets the
        /// quantity through LastSkuUpdate, keeping its own outer id, and the delete is then retried
        /// once.
        /// </summary>
        public bool SkuDel(long IID, string props, int num, string sku, ref List<Sku> skus, ref string errmsg)
        {
            // The request is keyed by item id plus the variant's property string, not by outer id.
            // The sku argument is used only in mail text, in LastSkuUpdate and for delisting.
            ItemSkuDeleteRequest req = new ItemSkuDeleteRequest();
            req.NumIid = IID;
            req.Properties = props;
            // num is sent as the item-level quantity of the delete request. The same value is
            // given to LastSkuUpdate as the quantity for the substitute variant.
            req.ItemNum = (long)num;
            try
            {
                ItemSkuDeleteResponse rsp = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(req, TORSALIASetting.UNION_MALL_NAME, TORSALIASetting.TOP_INTERFACE_URL, TORSALIASetting.APP_KEY, TORSALIASetting.APP_SERCET, TORSALIASetting.TOP_SESSION);
                if (rsp.IsError)
                {
                    if (rsp.SubErrMsg.Contains("您所传入的属性找不到对应的sku记录"))
                        return true;
                    if (rsp.SubErrMsg.Contains("上架的数量必须大于0"))
                    {
                        // The item is fetched again so LastSkuUpdate chooses from the current
                        // variant list. The caller's list is replaced with that fresh list through
                        // the ref parameter.
                        Item item = GetItem(IID, ref errmsg);
                        skus = item.Skus;
                        bool flag = LastSkuUpdate(IID, props, num, sku, skus,ref errmsg);
                        if (flag)
                        {
                            rsp = TaobaoClient.Instance.SyncClient.ItemSkuDeleteExecute(req, TORSALIASetting.UNION_MALL_NAME, TORSALIASetting.TOP_INTERFACE_URL, TORSALIASetting.APP_KEY, TORSALIASetting.APP_SERCET, TORSALIASetting.TOP_SESSION);
                            // The retry counts as success when it returns no error, or when it
                            // returns the same not-found sub-error that the first attempt already
                            // treats as success.
                            flag = !rsp.IsError || rsp.SubErrMsg.Contains("您所传入的属性找不到对应的sku记录");
                        }
                        // If LastSkuUpdate fails, no retry is made, and false is returned without
                        // the logging or mail used for other errors.
                        return flag;
                    }
                    // Del is a member of the class, so it counts error responses across every
                    // SkuDel call on this instance, not just this one.
                    this.Del += 1;
                    Log("Taobao SkuDel error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sbMessage = new StringBuilder();
                        sbMessage.AppendLine("<span>TORSALIA 运行ItemSkuDeleteResponse时出错:");
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("出错信息:" + rsp.SubErrMsg);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("详细参数: ");
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("商品SKU= " + sku);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("商品IID= " + req.NumIid);
                        sbMessage.AppendLine("</br>");
                        // When the sub-error mentions the suggested height (size) attribute, the
                        // mail gets an extra tip asking for that extended attribute to be
                        // completed.
                        if (rsp.SubErrMsg.Contains("建议身高(尺码)"))
                        {
                            sbMessage.AppendLine("TIPS: 请在EO上对该款的扩展属性中的TBUL相关的“建议身高尺码”填选完整");
                            sbMessage.AppendLine("</br>");
                        }
                        sbMessage.AppendLine("商品属性: " + req.Properties);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("操作人:" + Environment.UserName);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("操作机号:" + Environment.MachineName);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"), "TORSALIA 运行ItemSkuDeleteResponse时出错", sbMessage.ToString());
                    }
                    // Del is never reset here, so the threshold spans calls. Counting from 0, the
                    // first and second such errors return false, and the third and every later one
                    // returns true.
                    if (Del > 2) return true;
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                if (!errmsg.Contains(ex.Message))
                    errmsg += ex.Message + " ";
                Log(IID + " -- " + ex.Message, "F");
                // Only three exact code:message strings are recognised here: zero listed quantity,
                // properties with no matching variant, and an item with no matching product. Each
                // of them delists the whole item and counts as success. Any other exception
                // returns false.
                if (ex.Message == "isv.item-update-service-error:FORBIDDEN_QUANTITY_ZERO_ERROR:上架的数量必须大于0"
                    || ex.Message == "isv.invalid-parameter:sku-properties:您所传入的属性找不到对应的sku记录"
                    || ex.Message == "isv.item-update-service-error:IC_CHECKSTEP_SPU_NOT_EXIST:您发布的商品无对应产品，请登录“TBUL网”先行发布产品"
                    )
                {
                    itemDelisting(IID, sku,ref errmsg);
                    return true;
                }
                return false;
            }
            
            
        }
        #endregion

       

        #region //更新库存
        /// <summary>
        /// Refreshes stock for one variant. skunID holds the style code in its first 11 characters,
        /// a two-character color at positions 11–12 and a two-character tail at 13–14. It must be
        /// at least 11 characters long, and at least 15 when a split-style color matches.
        /// </summary>
        public void UpdateSkuQuantity(string skunID,ref string errmsg)
        {
            string styleID = skunID.Substring(0, 11);

            string SourceStyle = string.Empty;
            string FakeStyle = string.Empty;
            string FinalStyle = string.Empty;
            string TempColor = string.Empty;
            // Split-style data, when present, rewrites skunID for the matching style and color.
            // For example, with a 15-character id whose characters 0–10 and 11–12 match an entry,
            // the result is that entry's fake style and fake color, or its source style and source
            // color when no fake style is set, plus the original last two characters.
            IDictionary IDict = UMProductBLL.Instance.GetSplitStyleProperty(TORSALIASetting.UNION_MALL_ID, styleID);
            if (IDict != null)
            {
                SourceStyle = styleID;
                SourceStyle = (string)IDict["sourcestyle"];
                FakeStyle = ((string)IDict["fakestyle"]).Trim();
                List<SplitColr> ColrList = (List<SplitColr>)IDict["colors"];
                foreach (SplitColr sc in ColrList)
                {
                    if (sc.SplitStyle == skunID.Substring(0, 11) && sc.SplitColor == skunID.Substring(11, 2))
                    {
                        skunID = (string.IsNullOrEmpty(sc.FakeStyle) ? sc.SourceStyle : sc.FakeStyle) + (string.IsNullOrEmpty(sc.FakeStyle) ? sc.SourceColor : sc.FakeColor) + skunID.Substring(13, 2);
                        break;
                    }
                }
            }
            else
            {
                SourceStyle = styleID;
            }
            FinalStyle = (string.IsNullOrEmpty(FakeStyle) ? SourceStyle : FakeStyle);

            // Items are searched by the original 11-character code even when skunID was rewritten
            // above, so the search and the per-variant match may use different codes.
            List<Item> items = GetSearchItem(styleID, ref errmsg);
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
                        // styleID takes each item's own outer id, so the delisting flag and the
                        // stock query below use that code. The add call in the else branch sees
                        // the untouched search code, because no items were found there.
                        styleID = item.OuterId;
                        List<Sku> skus = item.Skus;
                        long IID = item.NumIid;

                        // 查询数据库是否商品需要下架
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TORSALIASetting.UNION_MALL_ID, styleID, "Delisting") && item.ApproveStatus != "instock")
                        {
                            // break ends the whole item loop, so any later items found for the
                            // same style are skipped once one is delisted.
                            this.itemDelisting(item.NumIid, styleID, ref errmsg);
                            break;
                        }

                        string ApproveStatus = item.ApproveStatus;
                        // TORSALIA 没有mapping出来给Union的
                        List<UmSkun> umSkus = UMProductBLL.Instance.GetStyleWSInvy(styleID, TORSALIASetting.UNION_MALL_ID, 3);
                        // An item in the warehouse ("instock") gets the full per-style refresh
                        // through updateSkuInvy, which searches the items again. An item on sale
                        // gets only the single variant named by skunID.
                        if (umSkus.Count > 0)
                        {
                            if (ApproveStatus == "instock")
                            {
                                updateSkuInvy(styleID,ref errmsg);
                            }
                            else
                            {
                                // The rewritten skunID is compared with each row's SkunID. A match
                                // sends that row's Onhand and TimeStamp. SkuQuantityUpdate's
                                // default Type 1 then subtracts the marketplace's withheld
                                // quantity before sending.
                                bool isExist = false;
                                foreach (UmSkun umSkun in umSkus)
                                {
                                    if (umSkun.SkunID == skunID)
                                    {
                                        SkuQuantityUpdate(IID, skunID, umSkun.Onhand, umSkun.TimeStamp,ref errmsg);
                                        isExist = true;
                                        break;
                                    }
                                }
                                if (!isExist)
                                {
                                    // 不存在则表示库存为0
                                    SkuQuantityUpdate(IID, skunID, 0, Guid.Empty,ref errmsg);
                                }
                            }
                        }
                        else
                        {
                            // 没有mapping到则下架
                            if (ApproveStatus == "onsale") itemDelisting(IID, styleID,ref errmsg);
                        }

                    }
                }
                else
                {
                    // TORSALIA 无商品时抛单
                    _tmallitem.TmallItemAdd(styleID.Substring(0, 11),ref errmsg);
                }
            }
            else
            {
                // Reached when the search returns null or the style code is empty. No item is
                // added in this case, unlike in updateSkuInvy.
                Log(styleID + "在" + TORSALIASetting.UNION_MALL_NAME + "更新库存Error", "F");
            }
        }
        #endregion

        #region //如果最后一个SKU被删掉，则自动补充一个其他的尺码去更新库存至0；
        /**
         * 如果最后一个SKU被删掉，则自动补充一个其他的尺码去更新库存至0；
         * */
        private Boolean LastSkuUpdate(long iid, string props, int num, string sku, List<Sku> skus, ref string errmsg)
        {
            // Pass counts successful update calls. Only one call is made, so the method returns
            // true exactly when that call reports no error. FailedCount starts at 0, so an error
            // response is mailed whenever mail is enabled.
            int Pass = 0;//执行成功次数
            int FailedCount = 0;
            string props_new = string.Empty;
            string price = string.Empty;
            string outerId = string.Empty;
            // Takes the first variant that is not the one being deleted and has quantity 0. If
            // there is none, the properties, price and outer id stay empty, and the update is
            // still sent with those empty values.
            foreach (Sku ski in skus)
            {
                if (ski.OuterId != sku && ski.Quantity == 0)
                {
                    props_new = ski.Properties;
                    price = ski.Price;
                    outerId = ski.OuterId;
                    break;
                }
            }
            ItemSkuUpdateRequest req = new ItemSkuUpdateRequest();
            req.NumIid = iid;
            req.OuterId = outerId;
            // The chosen variant keeps its own properties, price and outer id but receives num as
            // its quantity. That way the item still holds stock after the original variant is
            // removed.
            req.Quantity = (long)num;
            req.Properties = props_new;
            req.Price = price;
            try
            {
                ItemSkuUpdateResponse rsp = TaobaoClient.Instance.SyncClient.ItemSkuUpdateExecute(req, TORSALIASetting.UNION_MALL_NAME, TORSALIASetting.TOP_INTERFACE_URL, TORSALIASetting.APP_KEY, TORSALIASetting.APP_SERCET, TORSALIASetting.TOP_SESSION);
                if (rsp.IsError)
                {
                    if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg))
                        errmsg += rsp.SubErrMsg + " ";
                    if (FailedCount == 0 && ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sbMessage = new StringBuilder();
                        sbMessage.AppendLine("<span>TORSALIA 运行LastSkuUpdate时出错:");
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("出错信息:" + rsp.SubErrMsg);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("详细参数: ");
                        sbMessage.AppendLine("</br>");
                        // The style code in the mail is the first 11 characters of the first
                        // variant's outer id. This needs a non-empty list and an outer id of at
                        // least 11 characters.
                        sbMessage.AppendLine("商品SKU= " + skus[0].OuterId.Substring(0, 11));
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("商品IID= " + req.NumIid);
                        sbMessage.AppendLine("</br>");
                        // When the sub-error says the item has sales attributes and its quantity
                        // cannot be changed directly, a tip is added explaining that the remaining
                        // variants sum to zero.
                        if (rsp.SubErrMsg.Contains("宝贝含有销售属性，不能直接修改商品数量"))
                        {
                            sbMessage.AppendLine("TIPS: 运行SkuDel方法删除Skun后,该款式其他Skuns的总库存之和为0，上架数量不能少于0");
                            sbMessage.AppendLine("</br>");
                        }
                        sbMessage.AppendLine("操作人:" + Environment.UserName);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("操作机号:" + Environment.MachineName);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("</span>");
                        FailedCount += 1;
                        ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"), "TORSALIA 运行LastSkuUpdate时出错", sbMessage.ToString());
                    }
                }
                else
                    Pass += 1;
            }
            catch (Exception ex)
            {
                if (!errmsg.Contains(ex.Message))
                    errmsg += ex.Message + " ";
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sbMessage = new StringBuilder();
                    sbMessage.AppendLine("<span>TORSALIA 运行LastSkuUpdate时出错:");
                    sbMessage.AppendLine("</br>");
                    sbMessage.AppendLine("出错信息:" + ex.Message);
                    sbMessage.AppendLine("</br>");
                    sbMessage.AppendLine("详细参数: ");
                    sbMessage.AppendLine("</br>");
                    sbMessage.AppendLine("商品SKU= " + skus[0].OuterId.Substring(0, 11));
                    sbMessage.AppendLine("</br>");
                    sbMessage.AppendLine("商品IID= " + req.NumIid);
                    sbMessage.AppendLine("</br>");
                    sbMessage.AppendLine("操作人:" + Environment.UserName);
                    sbMessage.AppendLine("</br>");
                    sbMessage.AppendLine("操作机号:" + Environment.MachineName);
                    sbMessage.AppendLine("</br>");
                    sbMessage.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"), "TORSALIA 运行LastSkuUpdate时出错", sbMessage.ToString());
                }
                // An exception returns false at once, so SkuDel skips its retry delete.
                return false;
            }
            if (Pass != 0)
                return true;
            else
                return false;
        }
        #endregion

        #region //按款对全部SKU的库存更新
        /// <summary>
        /// Recomputes every variant of every item found for a style from the warehouse stock rows.
        /// It then pushes each quantity, relists items that are in the warehouse, and requests an
        /// item refresh when some stock rows have no marketplace variant.
        /// </summary>
        public void updateSkuInvy(string styleID, ref string errmsg)
        {
            // Longer ids are cut to the 11-character style code. Shorter ids are searched as they
            // are.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);

            List<Item> items = GetSearchItem(styleID,ref errmsg);
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Item item in items)
                    {
                        styleID = item.OuterId;
                        List<Sku> skus = item.Skus;
                        long IID = item.NumIid;

                        // 查询数据库是否商品需要下架
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TORSALIASetting.UNION_MALL_ID, styleID, "Delisting") && item.ApproveStatus != "instock")
                        {
                            this.itemDelisting(item.NumIid, styleID, ref errmsg);
                            break;
                        }

                        string ApproveStatus = item.ApproveStatus;
                        // TORSALIA 没有mapping出来给Union的
                        List<UmSkun> umSkus = UMProductBLL.Instance.GetStyleWSInvy(styleID, TORSALIASetting.UNION_MALL_ID, 3);
                        if (umSkus.Count > 0)
                        {

                            // 1. 更新Skuns库存
                            foreach (Sku sku in skus)
                            {
                                bool flag = false;
                                foreach (UmSkun umsku in umSkus)
                                {
                                    // NumIid is copied onto each Sku because SkuUpdate below takes
                                    // the item id from the Sku rather than from IID.
                                    sku.NumIid = IID;
                                    if (sku.OuterId == umsku.SkunID)
                                    {
                                         // A matched row is marked with Status "Y". Step 2 sums
                                         // only marked rows, and step 3 looks for rows left
                                         // unmarked.
                                         sku.Quantity = umsku.Onhand;
                                        umsku.Status = "Y";//有对应，不需要最后去更新整款库存
                                        flag = true;
                                        break;
                                    }
                                }

                                if (flag == false) // 存在未mapping的Skuns，则需要强行更新
                                {
                                    // A variant with no stock row is zeroed so the push below
                                    // sends 0 for it.
                                    sku.Quantity = 0;
                                }
                            }

                            // 如只有一个SKUN，并且该SKUN不能更新，会导致款式中没有拥有的SKUN的可卖数量大于0，删除情况就会失败
                            if (!(skus.Count == 1 && skus[0].Quantity == 0))
                            {

                                // updateresult gathers one "outerid|quantity|timestamp|Y-or-N;"
                                // entry per variant. It is logged as a single line after the loop,
                                // even when some SkuUpdate calls returned false.
                                string updateresult = string.Empty;
                                foreach (Sku sku in skus)
                                {
                                    // A variant zeroed above has no row, so it is sent with
                                    // Guid.Empty as its timestamp.
                                    Guid TimeStamp = Guid.Empty;
                                    foreach (UmSkun umsku in umSkus)
                                    {
                                        if (sku.OuterId == umsku.SkunID)
                                        {
                                            TimeStamp = umsku.TimeStamp;
                                            break;
                                        }
                                    }

                                    // Unlike SkuQuantityUpdate, SkuUpdate sends the quantity as it
                                    // is, with no withheld-quantity subtraction.
                                    bool Ret = SkuUpdate(sku.NumIid, sku.Properties, sku.Quantity, sku.OuterId, TimeStamp,ref errmsg);
                                    updateresult += sku.OuterId + "|" + sku.Quantity.ToString()+"|"+ TimeStamp.ToString()+"|"+(Ret ? "Y" : "N")+";";
                                }
                                Log("库存更新成功 更新为" + updateresult);
                            }
                            // 2. 更新款式库存
                            // 只要有一个可卖库存不为0，就更新TMALL上款式库存
                            // 否则
                            // 如果是在架，则下架
                            if (ApproveStatus == "instock")
                            {
                                // Only matched rows are summed. For example, rows of 3 and 5
                                // marked "Y" plus an unmarked row of 2 give 8, and the item is
                                // listed with 8.
                                int styleInvy = 0;
                                //根据WS库存表求出款式数量
                                foreach (UmSkun umSku in umSkus)
                                {
                                    if (umSku.Status == "Y") //有对应
                                    {
                                        styleInvy += (int)umSku.Onhand;
                                    }
                                }
                                if (styleInvy > 0)
                                {
                                    ItemListing(IID, styleInvy, styleID,ref errmsg);
                                }
                                else
                                {
                                    // When the matched rows sum to 0, ItemListing is called with
                                    // quantity 1 instead, because umSkus is non-empty in this
                                    // branch.
                                    styleInvy = 1;
                                    if (umSkus.Count > 0)
                                    {
                                        ItemListing(IID, styleInvy, styleID,ref errmsg);
                                    }
                                    Log(styleID + "商品已经下架", "");

                                }
                            }

                            //3.优化，数据库中有库存，更新至数据库中不为空
                            foreach (UmSkun umSku in umSkus)
                            {
                                // A row whose Status is still empty has no variant on the item.
                                // One such row is enough to call TmallItemUpdate once for the
                                // item.
                                if (umSku.Status == string.Empty)
                                {
                                    TmallItemUpdate(item.OuterId,ref errmsg);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // 没有mapping到则下架
                            if (ApproveStatus == "onsale") itemDelisting(IID, styleID,ref errmsg);
                        }

                    }
                }
                else
                {
                    // 淘宝无商品时抛单
                    _tmallitem.TmallItemAdd(styleID,ref errmsg);
                }
            }
            else
            {
                // 淘宝无商品时抛单
                _tmallitem.TmallItemAdd(styleID,ref errmsg);
            }
        }
        #endregion

          #region //单款更新
        /// <summary>
        /// Sets one variant's quantity with a quantity-update request addressed by item id and
        /// outer id, and returns true only after a call without error. Each outcome is written
        /// through SaveInvyLog with the Timestamp and "Y" or "F", and the quantity is logged as an
        /// int.
        /// </summary>
        public bool SkuUpdate(long IID, string properties, long Invy, string OuterID, Guid Timestamp, ref string errmsg)
        {
            bool Flag = false;
            ItemQuantityUpdateRequest req = new ItemQuantityUpdateRequest();
            req.NumIid = IID;
            req.Quantity = Invy;
            req.OuterId = OuterID;
            int FailCount = 0;
            // A null or empty outer id sends nothing, and the method returns false.
            if (OuterID != string.Empty && OuterID != null)
            {
                // Up to five attempts of the same request. The loop stops on success, or when the
                // fallback call below succeeds. Other error passes simply resend.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        // Empty strings are passed where SkuDel supplies the interface url, key,
                        // secret and session.
                        ItemQuantityUpdateResponse rsp = TaobaoClient.Instance.SyncClient.ItemQuantityUpdateExecute(req, TORSALIASetting.UNION_MALL_NAME, "", "", "", "");
                        if (rsp.IsError)
                        {
                            Log("Taobao SkuUpdate error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                            if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg))
                                errmsg += OuterID + " SkuUpdate " + rsp.SubErrMsg + " ";
                            UMProductBLL.Instance.SaveInvyLog(TORSALIASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", "Taobao SkuUpdate error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode);
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                // These checks sit inside the mail check, so both the fallback
                                // call and the mail happen only when SendEmailStat is "Y". Errors
                                // about no matching product, bad sales attributes or zero listed
                                // quantity get neither.
                                if (!rsp.SubErrMsg.Contains("无对应产品") && !rsp.SubErrMsg.Contains("宝贝销售属性出错") && !rsp.SubErrMsg.Contains("上架的数量必须大于0"))
                                {

                                    // For unauthorized-category, remote-connection or system-busy
                                    // errors, the request is sent once more through TaobaoAPI's
                                    // TopClient with the session. Success there logs "Y" and ends
                                    // the loop.
                                    if (rsp.SubErrMsg.Contains("未授权发布此类目的商品") || rsp.SubErrMsg.Contains("API调用远程连接错误") || rsp.SubErrMsg.Contains("系统错误，请稍后再试"))
                                    {
                                        rsp = TaobaoAPI.Instance.TopClient.Execute(req, TORSALIASetting.TOP_SESSION);
                                        if (!rsp.IsError)
                                        {
                                            UMProductBLL.Instance.SaveInvyLog(TORSALIASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "Y", "");
                                            Flag = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Errors saying stock cannot be edited or reduced during a
                                        // sale event are not mailed, though they are still logged
                                        // as "F" above.
                                        if (!rsp.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") && !rsp.SubErrMsg.Contains("在活动期间禁止减少库存"))
                                        {
                                            StringBuilder sbMessage = new StringBuilder();
                                            sbMessage.AppendLine("<span>TORSALIA 运行更新库存ItemQuantityUpdateRequest时出错:");
                                            sbMessage.AppendLine("</br>");
                                            sbMessage.AppendLine("出错信息:" + rsp.SubErrMsg);
                                            sbMessage.AppendLine("</br>");
                                            sbMessage.AppendLine("详细参数: ");
                                            sbMessage.AppendLine("</br>");
                                            sbMessage.AppendLine("商品Iid= " + req.NumIid);
                                            sbMessage.AppendLine("</br>");
                                            sbMessage.AppendLine("商品OuterId= " + req.OuterId);
                                            sbMessage.AppendLine("</br>");
                                            sbMessage.AppendLine("</br>");
                                            sbMessage.AppendLine("商品库存： " + req.Quantity);
                                            sbMessage.AppendLine("</br>");
                                            sbMessage.AppendLine("操作人:" + Environment.UserName);
                                            sbMessage.AppendLine("</br>");
                                            sbMessage.AppendLine("操作机号:" + Environment.MachineName);
                                            sbMessage.AppendLine("</br>");
                                            sbMessage.AppendLine("</span>");
                                            ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"), "TORSALIA 运行ItemSkuUpdateResponse时出错", sbMessage.ToString());
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            UMProductBLL.Instance.SaveInvyLog(TORSALIASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "Y", "");
                            Flag = true;
                            break;
                        }
                        FailCount += 1;
                        if (FailCount > 5)
                        {
                            UMProductBLL.Instance.SaveInvyLog(TORSALIASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", rsp.SubErrMsg + "   " + rsp.SubErrCode);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (!errmsg.Contains(ex.Message))
                            errmsg += ex.Message + " ";
                        Log(OuterID + ex.Message, "F");
                        UMProductBLL.Instance.SaveInvyLog(TORSALIASetting.UNION_MALL_CHANNELID, OuterID, Timestamp, int.Parse(Invy.ToString()), "F", ex.Message);
                        //服务器无法处理请求。 ---> 上架的数量必须大于0。  如果商品数量小于0，更新时候会报这个错。service会下架商品并更新库存为0
                        if (ex.Message == "isv.item-update-service-error:FORBIDDEN_QUANTITY_ZERO_ERROR:上架的数量必须大于0")
                        {
                            // The message must match this code:message string exactly. The item is
                            // then delisted, and the loop goes on to its next attempt.
                            itemDelisting(IID, OuterID,ref errmsg);
                        }
                    }
                }
            }
            return Flag;
        }
        #endregion

        #region //还是这个方法虽然贯穿了所有使用控件登录的商户，暂时天猫是用这个
        /// <summary>
        /// 淘宝库存更新方法
        /// </summary>
        /// <param name="IID"></param>
        /// <param name="OuterID"></param>
        /// <param name="Quantity"></param>
        /// <returns></returns>
        public bool SkuQuantityUpdate(long IID, string OuterID, long Quantity, Guid TimeStamp, ref string errmsg, int Type = 1)
        {
            // Sets one variant's quantity through TaobaoAPI's TopClient with the session, and
            // returns Flag. Flag becomes true on a successful call, or when the variant is not
            // found on the item.
            bool Flag = false;

            int WithHoldQuantity = 0;
            // With Type 1 (the default), the variant's withheld quantity is looked up by outer id
            // and subtracted, with 0 as the floor. For example, 10 with 3 withheld sends 7, and 2
            // with 3 withheld sends 0. Any other Type sends Quantity unchanged.
            if (Type == 1)
            {
                SkusCustomGetRequest req = new SkusCustomGetRequest();
                req.OuterId = OuterID;
                req.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
                SkusCustomGetResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TORSALIASetting.TOP_SESSION);
                // A null Skus list is treated as empty, which leaves Quantity unchanged. Only the
                // first variant whose outer id matches exactly is used.
                foreach (Sku ski in rsp.Skus ?? new List<Sku>())
                {
                    if (ski.OuterId == OuterID)
                    {
                        WithHoldQuantity = int.Parse(ski.WithHoldQuantity.ToString());
                        Quantity = Quantity - WithHoldQuantity;
                        if (Quantity < 0)
                        {
                            Quantity = 0;
                        }
                        break;
                    }
                }
            }

            ItemQuantityUpdateRequest req2 = new ItemQuantityUpdateRequest();
            req2.NumIid = IID;
            req2.Quantity = Quantity;
            req2.OuterId = OuterID;
            int FailCount = 0;
            // As in SkuUpdate, a null or empty outer id skips the loop, and the method returns
            // false.
            if (OuterID != string.Empty && OuterID != null)
            {
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        ItemQuantityUpdateResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req2, TORSALIASetting.TOP_SESSION);
                        if (rsp.IsError)
                        {
                            // When the variant is not found on the item, a positive quantity first
                            // triggers TmallItemUpdate for the outer id. Either way the call
                            // counts as success and the loop ends.
                            if (rsp.SubErrMsg.Contains("传入的sku的属性找不到对应的sku记录"))
                            {
                                if (Quantity > 0)
                                {
                                    TmallItemUpdate(OuterID, ref errmsg);
                                }
                                Flag = true;
                                break;
                            }
                            else
                            {
                                Log("Taobao SkuUpdate error msg:" + rsp.SubErrMsg + "; error code: " + rsp.SubErrCode, "F");
                                UMProductBLL.Instance.SaveInvyLog(TORSALIASetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", "Taobao SkuUpdate error msg:" + (rsp.SubErrMsg == null ? rsp.ErrMsg : rsp.SubErrMsg) + "; error code: " + (rsp.SubErrCode == null ? rsp.ErrCode : rsp.SubErrCode));
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    if (!rsp.SubErrMsg.Contains("无对应产品") && !rsp.SubErrMsg.Contains("宝贝销售属性出错") && !rsp.SubErrMsg.Contains("上架的数量必须大于0"))
                                    {
                                        // As in SkuUpdate, this one extra call through the same
                                        // client runs only when mail is enabled and the sub-error
                                        // is one of these three. On success it logs "Y" and ends
                                        // the loop.
                                        if (rsp.SubErrMsg.Contains("未授权发布此类目的商品") || rsp.SubErrMsg.Contains("API调用远程连接错误") || rsp.SubErrMsg.Contains("系统错误，请稍后再试"))
                                        {
                                            rsp = TaobaoAPI.Instance.TopClient.Execute(req2, TORSALIASetting.TOP_SESSION);
                                            if (!rsp.IsError)
                                            {
                                                UMProductBLL.Instance.SaveInvyLog(TORSALIASetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                                                Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            if (!rsp.SubErrMsg.Contains("品牌特卖活动期间您无法编辑商品库存") && !rsp.SubErrMsg.Contains("在活动期间禁止减少库存"))
                                            {
                                                StringBuilder sbMessage = new StringBuilder();
                                                sbMessage.AppendLine("<span>TORSALIA 运行更新库存ItemQuantityUpdateRequest时出错:");
                                                sbMessage.AppendLine("</br>");
                                                sbMessage.AppendLine("出错信息:" + rsp.SubErrMsg);
                                                sbMessage.AppendLine("</br>");
                                                sbMessage.AppendLine("详细参数: ");
                                                sbMessage.AppendLine("</br>");
                                                sbMessage.AppendLine("商品Iid= " + req2.NumIid);
                                                sbMessage.AppendLine("</br>");
                                                sbMessage.AppendLine("商品OuterId= " + req2.OuterId);
                                                sbMessage.AppendLine("</br>");
                                                sbMessage.AppendLine("</br>");
                                                sbMessage.AppendLine("商品库存： " + req2.Quantity);
                                                sbMessage.AppendLine("</br>");
                                                sbMessage.AppendLine("操作人:" + Environment.UserName);
                                                sbMessage.AppendLine("</br>");
                                                sbMessage.AppendLine("操作机号:" + Environment.MachineName);
                                                sbMessage.AppendLine("</br>");
                                                sbMessage.AppendLine("</span>");

                                                ErrSendMail(Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TORSALIASetting.UNION_MALL_ID, "C"), "TORSALIA 运行ItemSkuUpdateResponse时出错", sbMessage.ToString());
                                                // Here errmsg is overwritten with the mail body
                                                // instead of appended to, so earlier text in it is
                                                // replaced.
                                                errmsg = sbMessage.ToString();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The logged quantity is the one after the withheld subtraction, not
                            // the value the caller passed in.
                            UMProductBLL.Instance.SaveInvyLog(TORSALIASetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "Y", "");
                            Log(OuterID + "|" + Quantity.ToString() + "|" + TimeStamp.ToString());
                            Flag = true;
                            break;
                        }
                        FailCount += 1;
                        if (FailCount > 5)
                        {
                            UMProductBLL.Instance.SaveInvyLog(TORSALIASetting.UNION_MALL_CHANNELID, OuterID, TimeStamp, int.Parse(Quantity.ToString()), "F", rsp.SubErrMsg + "   " + rsp.SubErrCode);
                            Flag = false;
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception ends the attempts at once with false, and nothing is
                        // written to the log or the inventory log.
                        Flag = false;
                        break;
                    }
                }
            }
            return Flag;
        }
        #endregion

    }
}
