/*
 * Pushes updates to the shop's Taobao items and reads item lists back through the Top API. Three
 * update methods first fetch the shop's items with GetSearchItem, then send one ItemUpdateRequest
 * per item: ItemUpdateO2O sets the IsOffline flag, ItemUpdateInputstr rewrites the input string,
 * and UpdateProByStyle rewrites size names in PropertyAlias into labels carrying measurement
 * figures. Two list methods page through on-sale or inventory items and then fetch each item's
 * SKUs with a separate call. Failures go into the ref errmsg string where a method takes one, into
 * Log, and into an HTML mail when the SendEmailStat app setting is "Y".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Domain;
using UnionMallSync.Taobao;
using UnionMallEntity;
using System.Configuration;
using UnionMallBll;
namespace UnionMallSync
{
    public partial class TaobaoProduct : Handler, ISyncProduct
    {
        #region ISyncProduct Members
        
        /// <summary>
        /// Sends one update per shop item found for styleID and returns the outcome of the last
        /// item sent. Because ret is overwritten on each pass, two items where the first fails and
        /// the second succeeds give true, while the first failure's text stays in errmsg. An empty
        /// result list gives false with no log line; a null list or an empty styleID gives false
        /// and a log line.
        /// </summary>
        public bool ItemUpdateO2O(string styleID, string IsOffline, ref string errmsg)
        {
            // ret starts false, so it stays false when the search returns an empty list and the
            // loop never runs.
            bool ret = false;
            string title = string.Empty;
            ArrayList items = new ArrayList();
            string MStyle = string.Empty;
            string SourceStyle = string.Empty;//源码
            string MFakeStyle = string.Empty;//截取码
            string MDefaultColor = string.Empty;//默认颜色
            // 查找出所有色号的源款
            // 所有tab网站产品需要把Style分成两种，一种用于更新总站，另一种用于发布产品
            /*
             * SourceStyle = 19CE00531
             * FakeStyle = 19CE00531001
             */
            IDictionary dict = UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID, styleID);
            // A non-null dictionary from GetSplitStyleProperty supplies the split styles, the
            // default colour and the title; its fakestyle entry must be a non-null string, because
            // Trim is called on it directly and a null entry would throw.
            if (dict != null)
            {
            MStyle = styleID;
            MFakeStyle = ((string)dict["fakestyle"]).Trim();
            SourceStyle = (string)dict["sourcestyle"];
            MDefaultColor = (string)dict["defaultcolor"];
            title = (string)dict["title"];
            }
            else
            {
                // 这里防止 fakeStyle 类似于发布阶段 将数据插入 UMProduct 但是未被写入SourceStyle
                SourceStyle = styleID;
            }

            // Whichever branch ran, an empty fake style falls back to the source style, so a
            // styleID with no dictionary entry ends with both set to styleID itself.
            MFakeStyle = string.IsNullOrEmpty(MFakeStyle) ? SourceStyle : MFakeStyle;
            // The search uses the styleID passed in, not the split styles computed above.
            List<Item> ProExistTmall = GetSearchItem(styleID, ref errmsg, true);
            // A null list or an empty styleID both lead to the logged else branch at the end.
            if (!string.IsNullOrEmpty(styleID) && ProExistTmall != null)
            {
                if (ProExistTmall.Count > 0)//已存在，更新属性
                {
                    foreach (Item itemexit in ProExistTmall)
                    {
                        // NumIid picks the item to change; no outer id is sent with it.
                        Int64 itemId = itemexit.NumIid;
                        // -----------------统一更新下架和在架-------
                        ItemUpdateRequest request = new ItemUpdateRequest();
                        //修改属性和宝贝类目时不需要传入Outer id
                        request.NumIid = itemId;
                        // Only NumIid and IsOffline are set on this request, and IsOffline is
                        // passed through as the caller gave it.
                        request.IsOffline = IsOffline;
                        // The try covers only this item's call, so an exception from one item is
                        // recorded in errmsg and the loop goes on with the next item.
                        try
                        {
                        // The session comes from GetSessoinBySQL for UNION_MALL_ID and is fetched
                        // again for every item in the loop.
                        ItemUpdateResponse responseUpdate = TaobaoAPI.Instance.TopClient.Execute(request, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                        if (responseUpdate.IsError)
                        {
                            ret = false;
                            // The duplicate check looks for ErrMsg alone while the appended text
                            // is ErrMsg plus SubErrMsg, so a later item failing with the same
                            // ErrMsg adds nothing even when its SubErrMsg differs.
                            if (!errmsg.Contains(responseUpdate.ErrMsg))
                                errmsg = errmsg + responseUpdate.ErrMsg + " " + responseUpdate.SubErrMsg;

                            // 价格不合法
                            // 如果有两个sku  有一个售价小于零就会抛出错误但是 实际上下单按钮已经失效
                            if (responseUpdate.SubErrMsg != null && responseUpdate.SubErrMsg.Trim() =="传入的sku价格不合法")
                            {

                            }
                            else
                            {
                                // Every update error except the exact invalid SKU price
                                // sub-message reaches here; that one still sets ret to false and
                                // adds to errmsg, but is neither logged nor mailed.
                                Log("Taobao 更新自定义Catetory error msg:" + responseUpdate.ErrMsg + "; error code: " + responseUpdate.ErrCode, "F");
                                // Mail goes out only when the SendEmailStat app setting is exactly
                                // "Y"; a missing setting reads as null and sends nothing.
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder sb = new StringBuilder();
                                    // The body is HTML: each value is followed by a </br> line and
                                    // the whole is wrapped in a span, ending with the user name
                                    // and machine name of the running process.
                                    sb.AppendLine("<span>淘宝 运行ItemUpdateResponse时出错:");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("出错信息:" + responseUpdate.SubErrMsg);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("详细参数: ");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品名称: " + request.Title);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Cid= " + request.NumIid);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品描述: " + request.Desc);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("SellerCids: " + request.SellerCids);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作人:" + System.Environment.UserName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作机号:" + System.Environment.MachineName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("</span>");

                                    // Recipients come from three GetEmailRole calls for the same
                                    // mall id with the role codes "F", "T" and "C", passed in that
                                    // order ahead of the subject and body.
                                    ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemUpdateResponse方法时出错", sb.ToString());
                                }
                            }
                        }
                        else
                            ret = true;
                        }
                        catch (Exception ex)
                        {
                            // An exception counts as a failure for this item only; its message is
                            // added to errmsg once and logged, and a later item can still set ret
                            // back to true.
                            ret = false;
                            if (!errmsg.Contains(ex.Message))
                                errmsg =errmsg + ex.Message + " ";
                            Log("更新自定义Catetory" + ex.Message, "F");
                        }
                    }

                }
            }
            else
            {
                // Reached when styleID is empty or the search returned null; nothing is sent to
                // Taobao.
                Log(styleID + "在" + TaobaoSetting.UNION_MALL_NAME + "更新属性或类目Error", "F");
                ret = false;
            }
            // The value reflects only the last item handled; failures of earlier items show up
            // only in errmsg.
            return ret;
        }
        /// <summary>
        /// ItemUpdateInputstr()通过更新宝贝属性排序，使该款的宝贝自动排序
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="errmsg"></param>
        public void ItemUpdateInputstr(string styleID, ref string errmsg)
        {
            // styleID must be non-null and at least eight characters long, or Substring throws
            // before any search; its first eight characters form the short style written into the
            // input string below.
            string tmallStyle = styleID.Substring(0, 8); 
            // Unlike ItemUpdateO2O this method has no try block, so an exception from the search,
            // TmallItemAdd or the update call leaves the method and skips the remaining items.
            List<Item> ProExistTmall = GetSearchItem(styleID, ref errmsg, true);

            // A null search result or an empty styleID ends the method with no update and no
            // message.
            if (!string.IsNullOrEmpty(styleID) && ProExistTmall != null)
            {
                if (ProExistTmall.Count > 0)//已存在，更新属性
                {
                    foreach (Item itemexit in ProExistTmall)
                    {
                        ItemUpdateRequest request = new ItemUpdateRequest();
                        // TmallItemAdd runs with the same styleID once for each item found, before
                        // that item's update is sent, and writes into the caller's errmsg.
                        _tmallitem.TmallItemAdd(styleID, ref errmsg);
                        //修改属性和宝贝类目时不需要传入Outer id
                        request.NumIid = itemexit.NumIid;
                        // InputPids is sent back unchanged from the found item alongside the
                        // rewritten InputStr.
                        request.InputPids = itemexit.InputPids;
                        // Every occurrence of the full styleID in the current input string becomes
                        // its eight-character prefix, so ABCD12345678 becomes ABCD1234; InputStr
                        // must not be null here or Replace cannot be called.
                        request.InputStr = itemexit.InputStr.Replace(styleID, tmallStyle);
                        // Uses the same session lookup as ItemUpdateO2O, again once per item.
                        ItemUpdateResponse responseUpdate = TaobaoAPI.Instance.TopClient.Execute(request, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                        // Errors are only mailed, and only when SendEmailStat is "Y": nothing is
                        // logged, errmsg is not changed and the method returns void, so a caller
                        // cannot see a failed update.
                        if (responseUpdate.IsError)
                        {
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>淘宝 运行ItemUpdateResponse时出错:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("出错信息:" + responseUpdate.SubErrMsg);
                                sb.AppendLine("</br>");
                                sb.AppendLine("详细参数: ");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品名称: " + request.Title);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Cid= " + request.NumIid);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品描述: " + request.Desc);
                                sb.AppendLine("</br>");
                                sb.AppendLine("SellerCids: " + request.SellerCids);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作人:" + System.Environment.UserName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作机号:" + System.Environment.MachineName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");

                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemUpdateResponse方法时出错", sb.ToString());
                            }
                        }


                    }

                }
            }
        }

        /// <summary>
        /// Rewrites the size names in each item's PropertyAlias into labels carrying measurement
        /// figures, such as 中码 into 中码(170/80A), and sends the new alias back. It searches twice,
        /// first by styleid and then by each result's OuterId, and updates the items from the
        /// second search. Failed updates go only to mail.
        /// </summary>
        public  void UpdateProByStyle(string styleid)
        {
            // Local only: it collects the search messages and is dropped when the method returns.
            string errmsg = string.Empty;
            // 通过款式获得淘宝skuId
            List<Item> items = GetSearchItem(styleid,ref errmsg,true);
            // A null first search ends the method silently; an empty list also does nothing.
            if (items == null)
                return;

            // Each first-search item is used only for its OuterId, which drives a second search
            // whose results are the items actually updated.
            foreach (Item item in items)
            {

                // 通过淘宝skuId更新属性
                
                    List<Item> ProExistTmall = GetSearchItem(item.OuterId, ref errmsg, true);
                    // A null second search skips only this outer item; the loop goes on with the
                    // next one.
                    if (!string.IsNullOrEmpty(styleid) && ProExistTmall != null)
                    {
                        if (ProExistTmall.Count > 0)//已存在，更新属性
                        {
                            foreach (Item itemexit in ProExistTmall)
                            {

                                // Both flags are recomputed for every item from the first eleven
                                // characters of its OuterId, so OuterId must be at least eleven
                                // characters long or Substring throws and ends the whole method.
                                int SGender = 0;
                                int SPlace = 0;
                                // An item with no alias is skipped and gets no update call at all.
                                string shSize = itemexit.PropertyAlias;
                                if (shSize == null)
                                    continue;


                                // Every match below looks for a size name followed by ";", so a
                                // closing ";" is added when missing; otherwise the last entry
                                // could never match. Example: "1:2:中码" becomes "1:2:中码;".
                                if (!shSize.EndsWith(";"))
                                {
                                    shSize = shSize + ";";
                                }

                                if (Tools.Instance.CheckStyleGender((itemexit.OuterId).Substring(0, 11)) == false)
                                {
                                    SGender = 0;
                                }
                                else
                                {
                                    SGender = 1;
                                }
                                SPlace = Tools.Instance.CheckStylePlace((itemexit.OuterId).Substring(0, 11));
                                //在servicemarket中添加一个均码类
                                if (itemexit.Cid != 50009032)
                                { 
                                    // 更换鞋与衣服的设置(直接替换)
                                    if (shSize != null)
                                    {
                                        // 男款
                                        if (SGender == 0)
                                        {
                                            if (SPlace == 30 || SPlace==40)
                                            {
                                                // Each rewrite takes the text from the first
                                                // occurrence of the size name up to the next ";" and
                                                // replaces every occurrence of that text with the
                                                // name plus its label; when that first occurrence is
                                                // the one ending in ";" the text is the name alone,
                                                // so "1:2:中码;" becomes "1:2:中码(170/80A);".
                                                if (shSize.Contains(":加小码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":加小码"), shSize.IndexOf(";", shSize.IndexOf(":加小码")) - shSize.IndexOf(":加小码")), ":加小码(160/70A)");

                                                // The leading ":" keeps ":小码;" from matching inside
                                                // ":加小码;", and a name already followed by "(" no
                                                // longer passes its check, so running the method
                                                // again on the same item does not add a second
                                                // label.
                                                if (shSize.Contains(":小码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":小码"), shSize.IndexOf(";", shSize.IndexOf(":小码")) - shSize.IndexOf(":小码")), ":小码(165/74A)");

                                                if (shSize.Contains(":中码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":中码"), shSize.IndexOf(";", shSize.IndexOf(":中码")) - shSize.IndexOf(":中码")), ":中码(170/80A)");

                                                if (shSize.Contains(":大码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":大码"), shSize.IndexOf(";", shSize.IndexOf(":大码")) - shSize.IndexOf(":大码")), ":大码(175/84A)");

                                                if (shSize.Contains(":加大码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":加大码"), shSize.IndexOf(";", shSize.IndexOf(":加大码")) - shSize.IndexOf(":加大码")), ":加大码(180/90A)");

                                                if (shSize.Contains(":加加大码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":加加大码"), shSize.IndexOf(";", shSize.IndexOf(":加加大码")) - shSize.IndexOf(":加加大码")), ":加加大码(180/94A)");

                                                if (shSize.Contains(":加加加大码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":加加加大码"), shSize.IndexOf(";", shSize.IndexOf(":加加加大码")) - shSize.IndexOf(":加加加大码")), ":加加加大码(185/100C)");



                                                // Numeric sizes are matched without a leading ":",
                                                // so each check is on the number, 码 and ";"
                                                // together, and the same replace step then labels
                                                // it, e.g. "26码;" becomes "26码(155/64A);".
                                                if (shSize.Contains("26码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("26码"), shSize.IndexOf(";", shSize.IndexOf("26码")) - shSize.IndexOf("26码")), "26码(155/64A)");

                                                if (shSize.Contains("27码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("27码"), shSize.IndexOf(";", shSize.IndexOf("27码")) - shSize.IndexOf("27码")), "27码(160/66A)");

                                                if (shSize.Contains("28码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("28码"), shSize.IndexOf(";", shSize.IndexOf("28码")) - shSize.IndexOf("28码")), "28码(160/70A)");


                                                if (shSize.Contains("29码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("29码"), shSize.IndexOf(";", shSize.IndexOf("29码")) - shSize.IndexOf("29码")), "29码(165/72A)");

                                                if (shSize.Contains("30码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("30码"), shSize.IndexOf(";", shSize.IndexOf("30码")) - shSize.IndexOf("30码")), "30码(165/74A)");

                                                if (shSize.Contains("31码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("31码"), shSize.IndexOf(";", shSize.IndexOf("31码")) - shSize.IndexOf("31码")), "31码(170/76A)");

                                                if (shSize.Contains("32码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("32码"), shSize.IndexOf(";", shSize.IndexOf("32码")) - shSize.IndexOf("32码")), "32码(170/80A)");

                                                if (shSize.Contains("33码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("33码"), shSize.IndexOf(";", shSize.IndexOf("33码")) - shSize.IndexOf("33码")), "33码(175/82A)");

                                                if (shSize.Contains("34码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("34码"), shSize.IndexOf(";", shSize.IndexOf("34码")) - shSize.IndexOf("34码")), "34码(175/84A)");

                                                // The numeric table steps by two from 34码 upward, so
                                                // a 35码 or 37码 entry matches nothing and stays
                                                // unlabelled.
                                                if (shSize.Contains("36码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("36码"), shSize.IndexOf(";", shSize.IndexOf("36码")) - shSize.IndexOf("36码")), "36码(180/90A)");

                                                if (shSize.Contains("38码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("38码"), shSize.IndexOf(";", shSize.IndexOf("38码")) - shSize.IndexOf("38码")), "38码(180/94A)");

                                                if (shSize.Contains("40码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("40码"), shSize.IndexOf(";", shSize.IndexOf("40码")) - shSize.IndexOf("40码")), "40码(185/100C)");

                                                if (shSize.Contains("42码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("42码"), shSize.IndexOf(";", shSize.IndexOf("42码")) - shSize.IndexOf("42码")), "42码(185/104C)");

                                                if (shSize.Contains("44码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("44码"), shSize.IndexOf(";", shSize.IndexOf("44码")) - shSize.IndexOf("44码")), "44码(185/110C)");

                                                if (shSize.Contains("46码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("46码"), shSize.IndexOf(";", shSize.IndexOf("46码")) - shSize.IndexOf("46码")), "46码(185/116C)");

                                            }
                                            // 服饰
                                            else
                                            {
                                                // 服饰类别尺码
                                                if (shSize.Contains(":加小码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":加小码"), shSize.IndexOf(";", shSize.IndexOf(":加小码")) - shSize.IndexOf(":加小码")), ":加小码(160/84A)");

                                                // The labels in this table differ from the 30/40
                                                // table for the same names: 中码 gets 170/96A here and
                                                // 170/80A there.
                                                if (shSize.Contains(":小码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":小码"), shSize.IndexOf(";", shSize.IndexOf(":小码")) - shSize.IndexOf(":小码")), ":小码(165/92A)");

                                                if (shSize.Contains(":中码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":中码"), shSize.IndexOf(";", shSize.IndexOf(":中码")) - shSize.IndexOf(":中码")), ":中码(170/96A)");

                                                if (shSize.Contains(":大码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":大码"), shSize.IndexOf(";", shSize.IndexOf(":大码")) - shSize.IndexOf(":大码")), ":大码(175/100A)");

                                                if (shSize.Contains(":加大码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":加大码"), shSize.IndexOf(";", shSize.IndexOf(":加大码")) - shSize.IndexOf(":加大码")), ":加大码(180/104A)");

                                                if (shSize.Contains(":加加大码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":加加大码"), shSize.IndexOf(";", shSize.IndexOf(":加加大码")) - shSize.IndexOf(":加加大码")), ":加加大码(180/112A)");

                                            }




                                        }
                                        // 女款
                                        else
                                        {
                                            // The second group has its own figures; here 加小码 and
                                            // 23码 share the label 150/56A.
                                            if (SPlace == 30 || SPlace == 40)
                                            {


                                                // Same replace step as the first group, with the
                                                // smaller figures of this table.
                                                if (shSize.Contains(":加小码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":加小码"), shSize.IndexOf(";", shSize.IndexOf(":加小码")) - shSize.IndexOf(":加小码")), ":加小码(150/56A)");

                                                if (shSize.Contains(":小码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":小码"), shSize.IndexOf(";", shSize.IndexOf(":小码")) - shSize.IndexOf(":小码")), ":小码(155/58A)");

                                                if (shSize.Contains(":中码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":中码"), shSize.IndexOf(";", shSize.IndexOf(":中码")) - shSize.IndexOf(":中码")), ":中码(160/64A)");

                                                if (shSize.Contains(":大码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":大码"), shSize.IndexOf(";", shSize.IndexOf(":大码")) - shSize.IndexOf(":大码")), ":大码(165/68A)");

                                                if (shSize.Contains(":加大码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":加大码"), shSize.IndexOf(";", shSize.IndexOf(":加大码")) - shSize.IndexOf(":加大码")), ":加大码(170/74A)");

                                                if (shSize.Contains(":加加大码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":加加大码"), shSize.IndexOf(";", shSize.IndexOf(":加加大码")) - shSize.IndexOf(":加加大码")), ":加加大码(175/80A)");

                                                // Only this table has 23码 to 25码, and it stops at
                                                // 38码, so 40码 and larger stay unlabelled in this
                                                // branch.
                                                if (shSize.Contains("23码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("23码"), shSize.IndexOf(";", shSize.IndexOf("23码")) - shSize.IndexOf("23码")), "23码(150/56A)");

                                                if (shSize.Contains("24码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("24码"), shSize.IndexOf(";", shSize.IndexOf("24码")) - shSize.IndexOf("24码")), "24码(155/58A)");

                                                if (shSize.Contains("25码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("25码"), shSize.IndexOf(";", shSize.IndexOf("25码")) - shSize.IndexOf("25码")), "25码(155/62A)");

                                                if (shSize.Contains("26码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("26码"), shSize.IndexOf(";", shSize.IndexOf("26码")) - shSize.IndexOf("26码")), "26码(160/64A)");

                                                if (shSize.Contains("27码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("27码"), shSize.IndexOf(";", shSize.IndexOf("27码")) - shSize.IndexOf("27码")), "27码(160/66A)");

                                                if (shSize.Contains("28码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("28码"), shSize.IndexOf(";", shSize.IndexOf("28码")) - shSize.IndexOf("28码")), "28码(165/68A)");

                                                if (shSize.Contains("29码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("29码"), shSize.IndexOf(";", shSize.IndexOf("29码")) - shSize.IndexOf("29码")), "29码(165/72A)");

                                                if (shSize.Contains("30码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("30码"), shSize.IndexOf(";", shSize.IndexOf("30码")) - shSize.IndexOf("30码")), "30码(170/74A)");

                                                if (shSize.Contains("31码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("31码"), shSize.IndexOf(";", shSize.IndexOf("31码")) - shSize.IndexOf("31码")), "31码(170/76A)");

                                                if (shSize.Contains("32码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("32码"), shSize.IndexOf(";", shSize.IndexOf("32码")) - shSize.IndexOf("32码")), "32码(175/80A)");

                                                if (shSize.Contains("33码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("33码"), shSize.IndexOf(";", shSize.IndexOf("33码")) - shSize.IndexOf("33码")), "33码(175/82A)");

                                                if (shSize.Contains("34码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("34码"), shSize.IndexOf(";", shSize.IndexOf("34码")) - shSize.IndexOf("34码")), "34码(180/84B)");

                                                if (shSize.Contains("36码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("36码"), shSize.IndexOf(";", shSize.IndexOf("36码")) - shSize.IndexOf("36码")), "36码(180/90B)");

                                                if (shSize.Contains("38码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("38码"), shSize.IndexOf(";", shSize.IndexOf("38码")) - shSize.IndexOf("38码")), "38码(180/96B)");



                                            }
                                            else
                                            {
                                                if (shSize.Contains(":加小码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":加小码"), shSize.IndexOf(";", shSize.IndexOf(":加小码")) - shSize.IndexOf(":加小码")), ":加小码(150/76A)");

                                                if (shSize.Contains(":小码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":小码"), shSize.IndexOf(";", shSize.IndexOf(":小码")) - shSize.IndexOf(":小码")), ":小码(155/84A)");

                                                if (shSize.Contains(":中码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":中码"), shSize.IndexOf(";", shSize.IndexOf(":中码")) - shSize.IndexOf(":中码")), ":中码(160/88A)");

                                                if (shSize.Contains(":大码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":大码"), shSize.IndexOf(";", shSize.IndexOf(":大码")) - shSize.IndexOf(":大码")), ":大码(165/92A)");

                                                if (shSize.Contains(":加大码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":加大码"), shSize.IndexOf(";", shSize.IndexOf(":加大码")) - shSize.IndexOf(":加大码")), ":加大码(170/100A)");

                                                if (shSize.Contains(":加加大码;"))
                                                    shSize = shSize.Replace(shSize.Substring(shSize.IndexOf(":加加大码"), shSize.IndexOf(";", shSize.IndexOf(":加加大码")) - shSize.IndexOf(":加加大码")), ":加加大码(175/108A)");

                                            }


                                        }
                                    }
                                }
                                else
                                {
                                    // For Cid 50009032 only 均码 is rewritten, to "均码 123CM" with a
                                    // space rather than brackets; every other size name in that
                                    // alias is sent back unchanged.
                                    if (shSize.Contains("均码;"))
                                        shSize = shSize.Replace(shSize.Substring(shSize.IndexOf("均码"), shSize.IndexOf(";", shSize.IndexOf("均码")) - shSize.IndexOf("均码")), "均码 123CM");


                                }

                                //传递更新参数
                                ItemUpdateRequest request = new ItemUpdateRequest();

                                // The update carries only NumIid and the alias; the alias is sent
                                // even when no rule matched, in which case it can differ from the
                                // stored one only by the added ";".
                                request.NumIid = itemexit.NumIid;
                                request.PropertyAlias = shSize;
                                // ItemUpdateExecute2 takes every item field positionally: the
                                // alias sits in the eleventh position, and empty strings, zeros,
                                // Freight_Payer.empty, Approve_Status.ALL and Stuff_Status.EMPTY
                                // fill the fields this update does not set.
                                ItemUpdateResponse responseUpdate = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(request.NumIid.Value, "", "", "", "", "", "", "", "", "", request.PropertyAlias, "", "", "", "", UnionMallSync.tmallsync.Freight_Payer.empty, UnionMallSync.tmallsync.Approve_Status.ALL, 0, "", "", "", "", 0, "", "", 0, "", UnionMallSync.tmallsync.Stuff_Status.EMPTY, "", "", TaobaoSetting.UNION_MALL_NAME);
                                // A failed update is neither logged nor retried and adds nothing
                                // to errmsg; the loop simply moves on to the next item.
                                if (responseUpdate.IsError)
                                {
                                    // The mail here names the item's OuterId and the error code
                                    // instead of request fields.
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        sb.AppendLine("<span>淘宝 运行ItemUpdateResponse时出错:更新属性值");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("款号:" + itemexit.OuterId);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("出错信息:" + responseUpdate.SubErrMsg);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("error code: " + responseUpdate.ErrCode);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作人: " + System.Environment.UserName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作机号: " + System.Environment.MachineName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemsOnsaleGetResponse方法时出错", sb.ToString());
                                    }
                                }
                            }
                        }
                    }
                


            }


        }

        /// <summary>  
        /// 查询上架商品列表。支持查询可number大于0的宝贝。  
        /// </summary>  
        /// <param name="errmsg"></param>  
        /// <returns></returns>  
        public List<Item> GetOnSaleItems(ref string errmsg)
        {
            // The same request object is reused for every page; only PageNo changes between calls.
            ItemsOnsaleGetRequest request = new ItemsOnsaleGetRequest();
            List<Item> items = new List<Item>();
            // Pages 1 to 9 are requested at 200 items each, so at most 1,800 items come back; a
            // failing page is recorded and the loop still goes on to the next page.
            for (int i = 1; i < 10; i++)
            {
                // The field list includes skus, so items can arrive with SKU data that the refresh
                // loop below replaces.
                request.Fields = "approve_status,iid,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru,list_time,price,has_discount,has_invoice,has_warranty,has_showcase,modified,delist_time,postage_id,seller_cids,outer_id,input_pids,input_str,props_name,skus";
                request.PageSize = 200;
                request.PageNo = i;
                // Sorting by list_time descending puts the newest listings on the first pages, so
                // whatever lies beyond the ninth page is the oldest listings.
                request.OrderBy = "list_time:desc";
                
                try
                {
                    List<Item> itemsTmp = new List<Item>();
                    // Goes through the SyncClient wrapper with the mall name rather than through
                    // TopClient with a session, as the update methods above do.
                    ItemsOnsaleGetResponse response = TaobaoClient.Instance.SyncClient.ItemsOnsaleGetExecute2(request, TaobaoSetting.UNION_MALL_NAME);
                    if (response.IsError)
                    {
                        Log("Taobao GetOnSaleItems error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                        // The text recorded is SubErrMsg, or ErrMsg when that is null, and it is
                        // added only if errmsg does not already hold it with its trailing space.
                        if (!errmsg.Contains((response.SubErrMsg ?? response.ErrMsg) + " "))
                            errmsg = errmsg + (response.SubErrMsg ?? response.ErrMsg) + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>淘宝 运行ItemsOnsaleGetResponse时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + response.SubErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("error code: " + response.ErrCode);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine(request.Fields);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人: " + System.Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号: " + System.Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemsOnsaleGetResponse方法时出错", sb.ToString());
                        }
                    }
                    else
                    {
                        // Pages are appended in request order, so the list keeps the newest-first
                        // order across pages; a null Items list makes AddRange throw, which the
                        // catch below records like any other page error.
                        itemsTmp = response.Items;
                        if (items == null)
                            items = itemsTmp;
                        else
                            items.AddRange(itemsTmp);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are caught per page, so one failed call loses only that page's
                    // items.
                    if (!errmsg.Contains(ex.Message))
                        errmsg = errmsg + ex.Message + " ";
                    Log(ex.Message, "F");
                }
            }

            #region Execute ItemSkusGet
            // Refresh skus
            foreach (Item item in items)
            {
                int index = items.IndexOf(item);

                // Each collected item gets its own ItemSkusGet call by NumIid, so a full run of
                // 1,800 items makes 1,800 further calls after the 9 page calls.
                ItemSkusGetRequest skuRequest = new ItemSkusGetRequest();
                skuRequest.Fields = "sku_id,outer_id,num_iid,properties,status";
                skuRequest.NumIids = item.NumIid.ToString();
                ItemSkusGetResponse skuResponse = TaobaoClient.Instance.SyncClient.ItemSkusGetExecute2(skuRequest, TaobaoSetting.UNION_MALL_NAME);
                // A failed SKU response leaves the item's Skus as they came from the listing; this
                // loop has no try block, so an exception here leaves the method without returning
                // the collected items.
                if (!skuResponse.IsError)
                {
                    item.Skus = skuResponse.Skus;
                }
            }
            #endregion
            // The list is never null; it is empty when every page failed or returned nothing.
            return items;
        }
        /// <summary>  
        /// 查询库存商品列表。  
        /// </summary>  
        /// <param name="errmsg"></param>  
        /// <returns></returns>  
        public List<Item> GetInventoryItems(ref string errmsg)
        {
            // Follows the same scheme as GetOnSaleItems, nine pages of 200 sorted newest first,
            // but reads inventory items through ItemsInventoryGet.
            ItemsInventoryGetRequest request = new ItemsInventoryGetRequest();
            List<Item> items = new List<Item>();
            for (int i = 1; i < 10; i++)
            {
                // Unlike the on-sale field list this one has no skus, so each item's SKU data
                // comes only from the ItemSkusGet loop below.
                request.Fields = "approve_status,iid,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru,list_time,price,has_discount,has_invoice,has_warranty,has_showcase,modified,delist_time,postage_id,seller_cids,outer_id,props_name,input_pids,input_str";
                request.PageSize = 200;
                request.PageNo = i;
                request.OrderBy = "list_time:desc";

                try
                {
                    List<Item> itemsTmp = new List<Item>();
                    // Goes through the same SyncClient wrapper and mall name as the on-sale
                    // listing.
                    ItemsInventoryGetResponse response = TaobaoClient.Instance.SyncClient.ItemsInventoryGetExecute2(request, TaobaoSetting.UNION_MALL_NAME);
                    if (response.IsError)
                    {
                        Log("Taobao GetInventoryItems error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                        // Only SubErrMsg is added to errmsg, and a null SubErrMsg adds nothing, so
                        // an error carrying only ErrMsg appears in the log but not in errmsg.
                        if (response.SubErrMsg != null && !errmsg.Contains(response.SubErrMsg))
                            errmsg = errmsg + response.SubErrMsg + " ";
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>淘宝 运行ItemsInventoryGetResponse时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + response.SubErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine(request.Fields);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人: " + System.Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号: " + System.Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ItemsInventoryGetResponse方法时出错", sb.ToString());
                        }
                    }
                    else
                    {
                        // As in GetOnSaleItems, a null Items list makes AddRange throw and is
                        // recorded by the catch below.
                        itemsTmp = response.Items;
                        if (items == null)
                            items = itemsTmp;
                        else
                            items.AddRange(itemsTmp);
                    }
                }
                catch (Exception ex)
                {
                    // One failed page loses only its own items; the loop still tries the remaining
                    // pages.
                    if (!errmsg.Contains(ex.Message))
                        errmsg = errmsg + ex.Message + " ";
                    Log(ex.Message, "F");
                }
            }

            #region Execute ItemSkusGet
            // Refresh skus
            foreach (Item item in items)
            {

                // One ItemSkusGet call per item; a failed response leaves Skus as they came from
                // the inventory call, and an exception here is not caught and ends the method.
                ItemSkusGetRequest skuRequest = new ItemSkusGetRequest();
                skuRequest.Fields = "sku_id,outer_id,num_iid,properties,status";
                skuRequest.NumIids = item.NumIid.ToString();
                ItemSkusGetResponse skuResponse = TaobaoClient.Instance.SyncClient.ItemSkusGetExecute2(skuRequest, TaobaoSetting.UNION_MALL_NAME);
                if (!skuResponse.IsError)
                {
                    item.Skus = skuResponse.Skus;
                }
            }
            #endregion
            // The list is never null; it is empty when every page failed or returned nothing.
            return items;
        }
        #endregion
    }
}
