/*
 * Pushes stock changes for the MIBERA shop's items to the marketplace: it reads SKUs by outer id,
 * switches each item's sub_stock flag, and sets every SKU of an item to quantity zero.
 * UpdatSubStock walks the on-sale items and then the inventory items, and calls
 * ItemUpdateSub_stock for each outer id. ItemUpdateSub_stock searches the items and sends a half
 * update through the shared _tmallitem. Error text travels back through the caller's ref errmsg.
 * Failures are logged and, where the SendEmailStat app setting allows, mailed to the shop's mail
 * roles.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using System.Text;

using UnionMallBll;



using UnionMallSync.Taobao;

using Top.Api;

using Top.Api.Domain;

using Top.Api.Request;

using Top.Api.Response;



using Tiger.Common;

using UnionMallSync;

using System.Configuration;



namespace UnionMallSync.MIBERA
{
    public partial class MIBERAProduct : Handler, ISyncProduct
    {
        private string Errmsg = string.Empty;

        /// <summary>
        /// Looks up SKUs by their outer id and returns them, or an empty list when the call reports
        /// an error or throws. errmsg must not be null because Contains is called on it. A message
        /// is appended, followed by a space, only when errmsg does not already hold it, so repeated
        /// failures across calls don't duplicate text.
        /// </summary>
        public List<Sku> GetSku(string skunID,ref string errmsg)
        {
            SkusCustomGetRequest req = new SkusCustomGetRequest();

            req.OuterId = skunID;

            // Only these fields are requested, so other Sku properties stay unset in the returned
            // list.
            req.Fields = "sku_id,iid,num_iid,properties,quantity,price,outer_id";
            List<Sku> sku = new List<Sku>();
            try
            {
                SkusCustomGetResponse response = TaobaoClient.Instance.SyncClient.SkusCustomGetExecute2(req,MIBERASetting.UNION_MALL_NAME);
                if (response.IsError)
                {
                    Log("Taobao GetSku error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                    if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg)) errmsg = errmsg + response.SubErrMsg + " ";
                    // Mail goes out only when the SendEmailStat app setting is exactly "Y"; any
                    // other value, or a missing key, only logs.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        //判断是否开关打开
                        //发送邮件
                        StringBuilder body = new StringBuilder();
                        body.AppendLine("<span>MIBERA 运行SkusCustomGetResponse时出错:");
                        body.AppendLine("</br>");
                        body.AppendLine("出错信息:" + response.SubErrMsg);
                        body.AppendLine("</br>");
                        body.AppendLine("详细参数: ");
                        body.AppendLine("</br>");
                        body.AppendLine(req.Fields);
                        body.AppendLine("</br>");
                        body.AppendLine("商品OuterId= " + req.OuterId);
                        body.AppendLine("</br>");
                        body.AppendLine("操作人: " + System.Environment.UserName);
                        body.AppendLine("</br>");
                        body.AppendLine("操作机号: " + System.Environment.MachineName);
                        body.AppendLine("</br>");
                        body.AppendLine("</span>");

                        // GetEmailRole is asked for the F, T and C roles of MIBERA's mall id,
                        // which are passed to ErrSendMail in that order ahead of the subject and
                        // body.
                        this.ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行SkusCustomGetResponse方法时出错", body.ToString());
                    }
                }
                else
                    sku = response.Skus;
            }
            catch (Exception err)
            {
                if (!errmsg.Contains(err.Message)) errmsg = errmsg + err.Message + " ";
                // The outer id and the exception text are logged with no separator between them.
                Log(skunID+err.Message, "F");
            }
        
            return sku;
        }
        //内部使用方法及参数
        private int Del = 0;

        /// <summary>
        /// Built once per instance for MIBERA's mall id and used by ItemUpdateSub_stock for every
        /// half update.
        /// </summary>
        private UnionMallSync.Taobao.TmallItem _tmallitem = new TmallItem(MIBERASetting.UNION_MALL_ID);

        /// <summary>
        /// Sets the sub_stock flag to type on every on-sale item, then on every inventory item.
        /// Each item update overwrites errmsg, so a failure on one item can be cleared by a later
        /// success, and the final text reflects the latest outcome.
        /// </summary>
        public void UpdatSubStock(bool type, ref string errmsg)
        {
            List<Item> items = GetOnSaleItems(ref errmsg);
            foreach (Item item in items)
            {                        
                ItemUpdateSub_stock(item.OuterId, type, ref errmsg);
            }
            items = GetInventoryItems(ref errmsg);
            foreach (Item item in items)
            {
                ItemUpdateSub_stock(item.OuterId, type, ref errmsg);
            }
        }
        /// <summary>
        /// 将商品所有SKU的库存更新为0
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateInstockQtyToZero(Item styleID)
        {
            try
            {
                // A null item does nothing. Its SKUs are not re-read, so the Skus list the item
                // already carries must be filled.
                if (styleID != null)
                {

                    //根据款号获取所有SKU

                    //尺码循环
                    foreach (Sku sku in styleID.Skus)
                    {
                        // Each SKU gets a fresh error string that is dropped afterwards, so a
                        // failing SKU neither stops the loop nor reaches the caller; only
                        // exceptions reach the mail below.
                        string _errmsg = string.Empty;
                        // Quantity 0 is sent with a new Guid generated for every SKU call.
                        SkuQuantityUpdate(sku.NumIid, sku.OuterId, 0, Guid.NewGuid(), ref _errmsg, 1);
                    }
                }
            }
            catch (Exception err)
            {
                StringBuilder body = new StringBuilder();
                // styleID is an Item, so the mail text shows its ToString value, not an outer id.
                body.AppendLine("<span>MIBERA 下架商品库存更新为0出错:"+ styleID);
                body.AppendLine("</br>");
                body.AppendLine("出错信息:" + err.Message);
                body.AppendLine("</br>");
                body.AppendLine("详细参数: ");
                body.AppendLine("</br>");
                body.AppendLine("操作人:" + System.Environment.UserName);
                body.AppendLine("</br>");
                body.AppendLine("操作机号:" + System.Environment.MachineName);
                body.AppendLine("</br>");
                body.AppendLine("</span>");
                // This mail uses TaobaoSetting's mall id for its recipients, not MIBERASetting's,
                // so it goes to that shop's mail roles.
                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "MIBERA 下架商品库存更新为0出错", body.ToString());
            }
        }
        /// <summary>
        /// 按款缓存产品条码的可售谅
        /// </summary>
        /// <param name="styleID">款号</param>
        public void ItemUpdateSub_stock(string styleID, bool type, ref string errmsg)
        {
            // The search runs before the empty check below, so an empty styleID still costs one
            // search.
            List<Item> list_item = GetSearchItem(styleID, ref errmsg, true);   //传入是否需要补全TOP信息

            if (!string.IsNullOrEmpty(styleID))
                if (list_item != null)
                {
                    if (list_item.Count > 0)
                    {
                        // The update is keyed by styleID, not by the found item, so each match
                        // sends the same request; with three matches, the flag is set three times
                        // for the same style id.
                        foreach (var item in list_item)
                        {
                            Dictionary<string, object> param = new Dictionary<string, object>();
                            param.Add("sub_stock", type);
                            Response response = _tmallitem.TmallItemUpdateHalf(styleID, param);
                            if (response.IsError)
                            {
                                // errmsg is replaced, not appended, so after the loop it holds
                                // only the last response's sub-error, or is empty after a success.
                                errmsg = response.SubErrMsg;
                            }
                            else
                            {
                                errmsg = string.Empty;
                            }

                        }
                    }
                }
        }

    }
}
