/*
 * Synchronizes the stock levels of the mall's online listings with the system's warehouse counts.
 * UpdateInvy_All runs the on-sale pass and then the warehouse pass. Each pass takes a list of
 * listings and calls updateSkuInvyNew once per style. updateSkuInvyNew finds the listings for a
 * style and matches their SKUs to system SKUs by outer ID. It then requests a full item update,
 * pushes quantities in batches through SkusUpdate, or delists or relists the item, and finally
 * writes sync log rows. GetSku queries SKUs by outer ID and reports failures through errmsg, the
 * log and optional mail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Configuration;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Util;
using UnionMallSync;
using UnionMallBll;
using UnionMallEntity;

namespace UnionMallSync.TALRIBEX
{
   public partial class TALRIBEXProduct:Handler,ISyncProduct
    {
       int Del = 0;
        #region 库存和可销售数量
        /// <summary>
        /// Built once per instance with the mall ID. updateSkuInvyNew uses it to upload a style
        /// again when the search returns no listing.
        /// </summary>
        Taobao.TmallItem _tmallitem = new Taobao.TmallItem(TALRIBEXSetting.UNION_MALL_ID);

        /// <summary>
        /// 更新所有的库存
        /// </summary>
        /// <param name="errmsg"></param>
        /// <returns></returns>
        public string UpdateInvy_All(ref string errmsg)
        {
            // Collects a status text for both passes. The second pass runs even if the first
            // throws, so the returned text can hold a success note from one pass and an exception
            // message from the other.
            string log = string.Empty;

            try
            {
                UpdateOnsaleInvy(ref errmsg);
                // This is an assignment, not an append, because log is still empty when the
                // on-sale pass succeeds.
                log = "更新在售款式库存成功";
            }
            catch (Exception e)
            {
                log += e.Message;

                // Failures are logged at the "F" level, together with all text gathered so far.
                this.Log(log, "F");
            }
            try
            {
                UpdateDelistingInvy(ref errmsg);
                log += "更新仓库库存成功";
            }
            catch (Exception ex)
            {
                log += ex.Message;
                this.Log(log, "F");
            }
            return log;
        }
        /// <summary>
        /// 更新在售的库存
        /// </summary>
        private void UpdateOnsaleInvy(ref string errmsg)
        {
            // Exceptions from fetching the list are not caught here. They reach UpdateInvy_All,
            // which records them and moves on to the warehouse pass.
            List<Item> itemlist = GetOnSaleItems(ref errmsg);

            foreach (var item in itemlist)
            {

                // Listings whose outer ID is the literal "Y" are skipped, and every other outer ID
                // is used as a style ID.
                if (item.OuterId != "Y")
                {
                    try
                    {
                        updateSkuInvyNew(item.OuterId, ref errmsg);
                    }
                    catch
                    {
                        // A failure on one style is swallowed so that the remaining styles still
                        // get updated.
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// 更新仓库中款式
        /// </summary>
        public void UpdateDelistingInvy(ref string errmsg)
        {
            //获取商品信息
            List<Item> itemlist = GetInventoryItems(ref errmsg);
            itemlist.Clear();
            foreach (var item in itemlist)
            {
                if (item.OuterId != "Y")
                {
                    try
                    {
                        updateSkuInvyNew(item.OuterId, ref errmsg);
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }
        /// <summary>
        /// 根据Skun、更新SKU库存
        /// </summary>
        /// <param name="styleID">Skun</param>
        /// <param name="ivyType">1、全量更新 2、货品数量相减更新</param>
        public void updateSkuInvyNew(string styleID, ref string errmsg, int ivyType = 1)
        {
            // The listing search by style ID drives everything below. A null or empty styleID, or
            // a null result, ends in an error log entry. An empty result triggers a fresh upload,
            // and each listing found is reconciled on its own.
            List<Item> itemParam = GetSearchItem(styleID, ref errmsg);
            if (!string.IsNullOrEmpty(styleID) && itemParam != null)
            {
                if (itemParam.Count > 0)
                {
                    foreach (Item item in itemParam)
                    {
                        List<Sku> tmallUseful = item.Skus;
                        List<Sku> delList = new List<Sku>();
                        List<Sku> ivyList = new List<Sku>();
                        List<UmSkun> addList = new List<UmSkun>();
                        // Kept because every quantity update and listing change below addresses
                        // the listing by its numeric ID.
                        long num_iid = item.NumIid;
                        //若需要下架
                        #region 图片和特殊属性下架
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TALRIBEXSetting.UNION_MALL_ID, styleID, "Delisting") && item.ApproveStatus!="instock")
                        {
                            // break leaves the loop over listings, so a style flagged for
                            // delisting stops processing any further listings found for it.
                            // Listings already in stock skip this and go on to normal
                            // reconciliation.
                            itemDelisting(item.NumIid, styleID, ref errmsg);
                            break;
                        }
                        #endregion

                        // Captured before any updates, so the relisting checks below act on the
                        // status the listing had when it was fetched.
                        string approveStatus = item.ApproveStatus;
                        List<UmSkun> umInvylist = UMProductBLL.Instance.GetStyleWSInvy(styleID, TALRIBEXSetting.UNION_MALL_ID, 3);
                        if (umInvylist.Count > 0 || umInvylist.Count == 0)
                        {
                            #region 统计淘宝有，系统没有的SKUN，设置为0,统计系统有，淘宝没有的添加到淘宝网中

                            // Each listing SKU is matched to a system SKU by outer ID. A match
                            // copies the system on-hand count into the SKU and joins ivyList, and
                            // no match joins delList. For example, listing SKUs A and B with
                            // system SKUs B and C give ivyList = [B] and delList = [A], and the
                            // next loop gives addList = [C].
                            foreach (Sku tm in tmallUseful)
                            {
                                bool flag = true;
                                foreach (UmSkun um in umInvylist)
                                {
                                    if (tm.OuterId == um.SkunID)
                                    {
                                        // This overwrites the fetched listing quantity in the SKU
                                        // object, so later batches send the system count rather
                                        // than the one read from the listing.
                                        tm.Quantity = um.Onhand;
                                        ivyList.Add(tm);
                                        flag = false;
                                        break;
                                    }
                                }
                                if (flag)
                                {
                                    delList.Add(tm);
                                }
                            }
                            //SKUN 不存在集合
                            foreach (UmSkun um in umInvylist)
                            {
                                // System SKUs with no listing SKU of the same outer ID go to
                                // addList. Both loops compare every pair, so cost grows with the
                                // product of the two counts.
                                bool flag = true;
                                foreach (Sku tm in tmallUseful)
                                {
                                    if (tm.OuterId == um.SkunID)
                                    {
                                        flag = false;
                                        break;
                                    }
                                }
                                if (flag)
                                {
                                    addList.Add(um);
                                }
                            }
                            #endregion

                            // The style's GetStatBytaobao11 flag picks the push rule. When it is
                            // false, any SKU set mismatch triggers a full item update and pushed
                            // quantities are reduced by withheld stock. When it is true, raw
                            // counts are pushed and unmatched listing SKUs are zeroed.
                            if (!UMProductBLL.Instance.GetStatBytaobao11(styleID))
                            {
                                #region 定制测试
                                if (addList.Count > 0 || delList.Count > 0)
                                {
                                    // Any added or missing SKU means the SKU sets differ, so the
                                    // whole item is updated by outer ID instead of sending
                                    // quantities.
                                    TmallItemUpdate(item.OuterId, ref errmsg);
                                }
                                else
                                {
                                    if (ivyList.Count > 0)
                                    {
                                        string idqs = string.Empty;
                                        for (int i = 0; i < ivyList.Count; i++)
                                        {

                                            string skuId = ivyList[i].OuterId;
                                            int HoldStock = GetSkuWithholdQty(skuId);//获取占用数
                                            // Sellable quantity is on-hand minus withheld, floored
                                            // at zero. For example, 5 on hand with 7 withheld
                                            // sends 0, and 5 on hand with 2 withheld sends 3.
                                            string qty = ((ivyList[i].Quantity - HoldStock) < 0 ? 0 : ivyList[i].Quantity - HoldStock).ToString();
                                            // Batches hold at most 19 entries of the form
                                            // outerId:qty. The current batch is sent before item i
                                            // is appended whenever i is a non-zero multiple of 19,
                                            // and the last batch is sent at the final index. With
                                            // 25 SKUs, items 0–18 go out at i = 19 and items 19–24
                                            // go out at i = 24. With 20 SKUs, the second call
                                            // carries just one entry.
                                            if (i % 19 == 0 && i != 0)
                                            {
                                                SkusUpdate(num_iid, ivyType, idqs);
                                                idqs = skuId + ":" + qty + ";";
                                                Log(idqs);
                                            }
                                            else
                                            {
                                                idqs = idqs + skuId + ":" + qty + ";";
                                            }
                                            if (i == ivyList.Count - 1)
                                            {
                                                SkusUpdate(num_iid, ivyType, idqs);
                                                Log(idqs);
                                            }
                                        }
                                        //将淘宝中多余的skun设为0
                                        if (delList.Count > 0)
                                        {
                                            idqs = string.Empty;

                                            for (int i = 0; i < delList.Count; i++)
                                            {
                                                string skuId = delList[i].OuterId;
                                                string qty = "0";
                                                if (i % 19 == 0 && i != 0)
                                                {
                                                    SkusUpdate(num_iid, ivyType, idqs);
                                                    Log(idqs);
                                                    idqs = skuId + ":" + qty + ";";
                                                }
                                                else
                                                {
                                                    idqs = idqs + skuId + ":" + qty + ";";
                                                }
                                                if (i == delList.Count - 1)
                                                {
                                                    SkusUpdate(num_iid, ivyType, idqs);
                                                    Log(idqs);
                                                }
                                            }
                                        }
                                        //将下架的商品设置为上架状态
                                        if (approveStatus == "instock") this.ItemListing(num_iid, 10, styleID, ref errmsg);
                                    }
                                    else if (delList.Count > 0)
                                    {
                                        itemDelisting(num_iid, styleID, ref errmsg);
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                #region 老测试
                                // Pushes the matched SKUs' raw on-hand counts, with no withheld
                                // stock subtracted, using the same 19-entry batching as above.
                                string idqs = string.Empty;
                                //都设置为1
                                if (ivyList.Count > 0)
                                {
                                    for (int i = 0; i < ivyList.Count; i++)
                                    {

                                        string skuId = ivyList[i].OuterId;
                                        string qty = ivyList[i].Quantity.ToString();
                                        if (i % 19 == 0 && i != 0)
                                        {
                                            SkusUpdate(num_iid, ivyType, idqs);
                                            idqs = skuId + ":" + qty + ";";
                                            Log(idqs);
                                        }
                                        else
                                        {
                                            idqs = idqs + skuId + ":" + qty + ";";
                                        }
                                        if (i == ivyList.Count - 1)
                                        {
                                            SkusUpdate(num_iid, ivyType, idqs);
                                            Log(idqs);
                                        }
                                    }
                                }
                                //将淘宝中多余的skun设为0
                                if (delList.Count > 0)
                                {
                                    // result takes the IsError flag of each batch call, so after
                                    // the loop it reflects only the final batch, and that flag
                                    // decides the delisting below.
                                    bool result = false;
                                    idqs = string.Empty;
                                    for (int i = 0; i < delList.Count; i++)
                                    {
                                        string skuId = delList[i].OuterId;
                                        string qty = "0";
                                        if (i % 19 == 0 && i != 0)
                                        {
                                            result = SkusUpdate(num_iid, ivyType, idqs);
                                            Log(idqs);
                                            idqs = skuId + ":" + qty + ";";
                                        }
                                        else
                                        {
                                            idqs = idqs + skuId + ":" + qty + ";";
                                        }
                                        if (i == delList.Count - 1)
                                        {
                                            result = SkusUpdate(num_iid, ivyType, idqs);
                                            Log(idqs);
                                        }
                                    }
                                    if (result)
                                    {
                                        itemDelisting(num_iid, styleID, ref errmsg);
                                    }
                                }
                                #endregion
                            }

                            // A listing that was in stock is put back on sale with the total
                            // on-hand count of all system SKUs. For example, counts 3, 0 and 4
                            // relist it with 7, while a total of 0 leaves it in stock.
                            if (approveStatus == "instock")
                            {
                                int qty = 0;
                                foreach (UmSkun um in umInvylist)
                                {
                                    qty += (int)um.Onhand;
                                }
                                if (qty > 0)
                                {
                                    ItemListing(num_iid, qty, styleID, ref errmsg);
                                }
                            }
                            foreach (UmSkun skustat in umInvylist)
                            {
                                // Each system SKU gets a sync log row with its timestamp and
                                // on-hand count, whichever branch ran above.
                                UMProductBLL.Instance.SaveInvyLog(TALRIBEXSetting.UNION_MALL_CHANNELID, skustat.SkunID, skustat.TimeStamp, (int)skustat.Onhand, "Y", "");//插入同步更新日志
                            }
                            // Called for the whole style after the log rows, once per listing
                            // processed.
                            TSDK.UMSDKClient.CancelOnhandMovementByStyle(TALRIBEXSetting.UNION_MALL_CHANNELID, styleID);

                        }
                        else if (approveStatus == "onsale") itemDelisting(num_iid, styleID, ref errmsg);
                    }
                }
                else
                {
                    // The search found no listing for this style, so it is uploaded again.
                    // A styleID shorter than 11 characters is used whole.
                    _tmallitem.TmallItemAdd(styleID.Length > 11 ? styleID.Substring(0, 11) : styleID, ref errmsg);//库存没有传，重新传一下
                }
            }
            else
            {
                // Reached when styleID is null or empty or the search returned null, and nothing
                // is sent in that case.
                Log(styleID + "在" + TALRIBEXSetting.UNION_MALL_NAME + "更新库存Error", "F");
            }
        }
        /// <summary>
        /// 更新SKU信息
        /// </summary>
        /// <param name="IID">商品数字ID</param>
        /// <param name="type">更新库存类型，1：库存全量更新；2：库存相减更新</param>
        /// <param name="parameter">SKU外部编码与数量</param>
        /// <returns>是否出错</returns>
        public bool SkusUpdate(long IID, long type, string parameter)
        {
            // The value returned is the response's IsError, so true means the call failed and
            // false means it succeeded.
            bool ifResult = false;
            SkusQuantityUpdateRequest req = new SkusQuantityUpdateRequest();
            req.NumIid = IID;
            // Per the summary, type 1 replaces quantities and type 2 subtracts them.
            // updateSkuInvyNew passes its ivyType through unchanged.
            req.Type = type;
            // parameter is the semicolon-terminated outerId:qty list built by updateSkuInvyNew,
            // such as "A1:3;B2:0;".
            req.OuteridQuantities = parameter;
            SkusQuantityUpdateResponse rsp = TaobaoClient.Instance.SyncClient.SkusQuantityUpdateExecute2(req, TALRIBEXSetting.UNION_MALL_NAME);
            ifResult = rsp.IsError;
            // Every call logs its parameter, so batch texts that the caller also logs appear
            // twice.
            Log(parameter);
            return ifResult;
        }

        /// <summary>
        /// 获取sku的商品
        /// </summary>
        /// <param name="skunID"></param>
        /// <param name="errmsg"></param>
        public List<Sku> GetSku(string skunID, ref string errmsg)
        {
            SkusCustomGetRequest req = new SkusCustomGetRequest();

            req.OuterId = skunID;
            req.Fields = "sku_id,iid,num_iid,properties,quantity,price,outer_id";
            // Starts empty and is replaced only by a successful response, so callers get an empty
            // list on both API errors and exceptions.
            List<Sku> tSKUlist = new List<Sku>();
            try
            {
                SkusCustomGetResponse response = TaobaoClient.Instance.SyncClient.SkusCustomGetExecute2(req, TALRIBEXSetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    Log("Taobao GetSku error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    // The sub-error is appended to errmsg only when its text is not already there,
                    // so repeated failures with the same cause add it once.
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                        errmsg = errmsg + response.SubErrMsg + " ";
                    // Mail is sent only when the SendEmailStat app setting is exactly "Y". The
                    // body is HTML holding the sub-error, the requested fields, the outer ID, and
                    // the user and machine name.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>TALRIBEX 运行SkusCustomGetResponse时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + response.SubErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");
                        sb.AppendLine("</br>");
                        sb.AppendLine(req.Fields);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品OuterId= " + req.OuterId);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人: " + Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号: " + Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        // The three recipient lists come from Tools.GetEmailRole with the keys
                        // "F", "T" and "C" for this mall.
                        this.ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行SkusCustomGetResponse方法时出错", sb.ToString());
                    }
                }
                else
                    tSKUlist = response.Skus;
            }
            catch (Exception ex)
            {
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
                // The skun ID is prefixed to the exception message in the log so that the failing
                // SKU can be found.
                Log(skunID + ex.Message, "F");
            }
            return tSKUlist;
        }
        #endregion
    }
}
