/*
 * Keeps a Taobao listing in step with local style data: it replaces an item's extra pictures,
 * checks whether a style's price may be updated, rebuilds stored SKU mappings, and creates a
 * product from style settings. Most methods first look up a split style with
 * GetSplitStyleProperty, which turns an outer id into a source style and an optional fake style;
 * the fake style, when set, is the key for later lookups. Marketplace calls go through
 * TaobaoAPI.Instance.TopClient, with a session read by GetSessoinBySQL at each call. Failures are
 * logged, emailed when the SendEmailStat setting allows it, and gathered in the caller's ref
 * errmsg string. The full SKU resyncs delete a site's stored rows before writing them again, while
 * the per-style variant only adds or updates rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Configuration;
using System.Xml.Serialization;
using System.Collections;
using UnionMallEntity;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using UnionMallSync.tmallsync;
using System.Web.Script.Serialization;
using UnionMallSync.MALLHTML;
using Bll = UnionMallBll;
namespace UnionMallSync
{
    public partial class TaobaoProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Replaces an item's pictures: it fetches the item, deletes every picture after the first,
        /// then uploads up to five new ones for the resolved style and colour. Nothing is done when
        /// GetItem returns null, and the picture work is skipped when the item has no outer id.
        /// </summary>
        private void ItemImageUpdateByProp(long IID, ref string errmsg)
        {
            Item vProduct = GetItem(IID,ref errmsg);
            if (vProduct != null)
            {
                long numIid;
                string outerId;
                string strTBAttrimage = string.Empty;
                // PropertyAlias holds ';'-separated "pid:vid:alias" entries; a null alias becomes
                // one empty entry, which the loop below skips.
                string[] strTemp=(vProduct.PropertyAlias ?? string.Empty).Split(new char[] { ';' });
                //接头款处理
                numIid = vProduct.NumIid;
                outerId = vProduct.OuterId;
                string recordStyle = string.Empty;
                string sourceStyle=string.Empty;
                string fakeStyle = string.Empty;
                string styleId = string.Empty;
                // A non-null result marks the outer id as a split style. Its "sourcestyle",
                // "fakestyle" and "defaultcolor" values replace the plain outer id and seed the
                // colour. "fakestyle" is trimmed, so a value made only of whitespace counts as
                // unset.
                IDictionary style = Bll.UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID, outerId);
                if (style != null)
                {
                    recordStyle = outerId;
                    sourceStyle = (string)style["sourcestyle"];
                    fakeStyle = ((string)style["fakestyle"]).Trim();
                    strTBAttrimage = (string)style["defaultcolor"];
                }
                else
                {
                    sourceStyle = outerId;
                }
                // Example: sourcestyle "A" with fakestyle " " trims to empty, so styleId is "A";
                // with fakestyle "B" it is "B". A style with no split record uses its own outer
                // id.
                styleId = string.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle;

                if (!string.IsNullOrEmpty(outerId))
                {
                    // Colour fallback order: the split-style default colour wins, then the
                    // per-style "UpdateImage" setting, then the style's default colour. Each later
                    // lookup runs only while the value is still empty.
                    if (string.IsNullOrEmpty(strTBAttrimage)) strTBAttrimage = Bll.UMProductBLL.Instance.GetStyleSetting(TaobaoSetting.UNION_MALL_ID, outerId, "UpdateImage");
                    if (string.IsNullOrEmpty(strTBAttrimage)) strTBAttrimage = Bll.UMProductBLL.Instance.GetStyleDefaultColr(outerId);

                    // Gathers colour entries from the aliases. Only an alias whose third part
                    // contains a space is kept, and its first two characters become ColrID; for
                    // example "p1:v1:01 x" gives ColrPID "p1", ColrVID "v1", ColrID "01".
                    List<IDS> lst = new List<IDS>();
                    for (int i = 0; i < strTemp.Length; i++)
                    {

                        string[] strTemp1 = strTemp[i].Split(new char[] { ':' });

                        if (!string.IsNullOrEmpty(strTemp[i]))
                        {
                            if (strTemp1[2].Contains(" "))                           
                            {
                                IDS ids = new IDS();
                                ids.ColrPID = strTemp1[0];
                                ids.ColrVID = strTemp1[1];
                                ids.ColrID = strTemp1[2].Substring(0, 2);
                                lst.Add(ids);
                            }
                        }
                    }
                    List<ItemImg> itemImglst = vProduct.ItemImgs;
                    List<PropImg> propImglst = vProduct.PropImgs;
                    // Picture index 0 is kept. The others are deleted one at a time, and a failed
                    // delete only adds to errmsg, so the loop goes on.
                    for (int i = 0; i < itemImglst.Count; i++)
                    {
                        if (i != 0)
                        {
                            ItemImageDel(numIid, itemImglst[i].Id,ref errmsg);
                        }
                    }
                    int index = 0;
                    index = 1;
                    // index is the picture slot passed to ItemImangeUpload and moves on only after
                    // a usable URL, one that is non-empty and not "error", so a failed slot is
                    // tried again. The loop ends when index reaches 6 (five uploads) or after ten
                    // attempts. Example: attempts 2 and 4 fail, and attempt 7 fills slot 5, so
                    // index becomes 6 and the loop breaks.
                    for (int i = 1; i <= 10; i++)
                    {
                        string url = ItemImangeUpload(numIid, styleId, strTBAttrimage, index, ref errmsg, false, "");
                        if (!string.IsNullOrEmpty(url) && url != "error")
                        {
                            index++;
                        } 
                        if (index == 6)
                        {
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Deletes one item picture by id. A failure is logged, added to errmsg and, when
        /// SendEmailStat is "Y", emailed to the F/T/C mail roles.
        /// </summary>
        private void ItemImageDel(long iid, long id, ref string errmsg)
        {
            ItemImgDeleteRequest req = new ItemImgDeleteRequest();

            req.Id = id;
            req.NumIid = iid;
            try
            {             
                // The session is read again for each call, so a changed session is picked up
                // without restarting.
                ItemImgDeleteResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                if (rsp.IsError)
                {
                    Log("Taobao ItemImageDel error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    // A sub-message that is already in errmsg is not appended again, so repeated
                    // deletes that fail with the same reason leave a single entry.
                    if (!errmsg.Contains(rsp.SubErrMsg)) errmsg = errmsg + (rsp.SubErrMsg == null ? string.Empty : rsp.SubErrMsg + " ");
                    // The mail is sent only when the app setting is exactly "Y"; any other value,
                    // or a missing key, only logs. The F, T and C roles of the mall are passed as
                    // the three recipient lists.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sbMessage = new StringBuilder();
                        sbMessage.AppendLine("<span>淘宝 调用ItemImageDel方法时出错:");
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("出错信息:" + (rsp.SubErrMsg == null ? string.Empty : rsp.SubErrMsg));
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("详细参数: ");
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("商品Iid= " + req.NumIid);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("商品Id= " + req.Id);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("操作人: " + Environment.UserName);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("操作机号: " + Environment.MachineName);
                        sbMessage.AppendLine("</br>");
                        sbMessage.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 调用ItemImageDel方法时出错", sbMessage.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is appended unless it is already present, like the
                // sub-message above.
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                // Only an exception whose message is the localized null-reference text is retried.
                // The retry sends the same request once more, with a session read through
                // GetSessoinBySQL. Any other exception is only added to errmsg.
                if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                {
                    // A single retry with the same request. Its error response is logged and
                    // mailed as in the try block, but an exception from this second call is not
                    // caught here and leaves the method.
                    ItemImgDeleteResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                    if (rsp.IsError)
                    {
                        Log("Taobao ItemImageDel error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        if (!errmsg.Contains(rsp.SubErrMsg)) errmsg = errmsg + (rsp.SubErrMsg == null ? string.Empty : rsp.SubErrMsg + " ");
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sbMessage = new StringBuilder();
                            sbMessage.AppendLine("<span>淘宝 调用ItemImageDel方法时出错:");
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("出错信息:" + (rsp.SubErrMsg == null ? string.Empty : rsp.SubErrMsg));
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("详细参数: ");
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("商品Iid= " + req.NumIid);
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("商品Id= " + req.Id);
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("操作人: " + Environment.UserName);
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("操作机号: " + Environment.MachineName);
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 调用ItemImageDel方法时出错", sbMessage.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 修改商品价格
        /// </summary>
        /// <param name="styleID">款号</param>
        /// <param name="errmsg">错误信息</param>
        public void ItemUpdatePrice(string styleID, ref string errmsg)
        {
            string recordStyle = string.Empty;
            string sourceStyle = string.Empty;
            string fakeStyle = string.Empty;
            string recordProdID = string.Empty;
            decimal fakePrice =0;
            // Resolves the split style the same way as ItemImageUpdateByProp. The "defaultprice"
            // value is cast straight to decimal, so the stored value must be a boxed decimal, or
            // the cast throws InvalidCastException.
            IDictionary style = Bll.UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID, styleID);
            if (style != null)
            {
                recordStyle = styleID;
                sourceStyle = (string)style["sourcestyle"];
                fakeStyle = ((string)style["fakestyle"]).Trim();
                fakePrice = (decimal)style["defaultprice"];
            }
            else
            {
                sourceStyle = styleID;
            }          
            // recordProdID is the fake style when one is set, otherwise the source style.
            recordProdID = string.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle;
           
            //如果强制设为不更新价格，直接返回            
            if (Bll.UMProductBLL.Instance.GetUploadStat(TaobaoSetting.UNION_MALL_ID, "updateprice", styleID))
            {
                // When the "updateprice" upload flag is set for the style, the method returns
                // before any price check. errmsg is overwritten here, not appended to, as it is on
                // the other exits.
                errmsg = styleID + "已设置不能更新价格";
                return;
            }
            //检测价格                                             
            bool flag2 = false;
            // CheckTaobaoPriceOnlineandEO compares the tag price for the style; a false result
            // ends the method with the tag price error message.
            flag2 = Bll.UMProductBLL.Instance.CheckTaobaoPriceOnlineandEO(styleID);
            if (!flag2)
            {
                errmsg = styleID + "吊牌价有误,不能更新价格";
                Log("吊牌价有误,不能更新价格");
                return;
            }
            errmsg = styleID + "不能更新价格"; 
            Log("不能更新价格");
        }
        
        /// <summary>
        /// 获取SKU（会清空现有数据）
        /// </summary>
        private void GetSkus(ref string errmsg)
        {
            // The items are read first, with their own error string. A fetch failure returns
            // before DelSkuIDBySite runs, so the stored SKU rows stay in place rather than being
            // left empty.
            string fetchErr = string.Empty;
            List<Item> lstItem = GetItemsNew(UnionMallSync.tmallsync.Approve_Status.ALL,ref fetchErr);
            if (!string.IsNullOrEmpty(fetchErr))
            {
                errmsg = errmsg + fetchErr;
                return;
            }
            // Deletion happens only after a successful fetch. Every fetched item with an outer id
            // is then written again, so this method is a full replacement for the mall's rows.
            Bll.UMProductBLL.Instance.DelSkuIDBySite(TaobaoSetting.UNION_MALL_ID);
            foreach (Item vProduct in lstItem)
            {
                // An item with no outer id is skipped entirely, together with its SKUs.
                if (string.IsNullOrEmpty(vProduct.OuterId)) continue;
                Log("下载:" + vProduct.OuterId);
                // Status flag: "0" for an "onsale" item and "1" for any other approve status. The
                // SKU rows below get the same flag as their item.
                if (vProduct.ApproveStatus == "onsale")
                {
                    // The item-level row is keyed by UNION_MALL_ID, while the SKU-level overload
                    // below is keyed by UNION_MALL_CHANNELID.
                    Bll.UMProductBLL.Instance.GetSku(TaobaoSetting.UNION_MALL_ID, vProduct.OuterId, vProduct.NumIid.ToString(), "0");
                }
                else
                {
                    Bll.UMProductBLL.Instance.GetSku(TaobaoSetting.UNION_MALL_ID, vProduct.OuterId, vProduct.NumIid.ToString(), "1");
                }
                
                // An item without SKUs keeps only its item-level row.
                if (vProduct.Skus == null) continue;
                foreach (Sku vSku in vProduct.Skus)
                {

                    if (vProduct.ApproveStatus == "onsale")
                    {
                        Bll.UMProductBLL.Instance.GetSku(TaobaoSetting.UNION_MALL_CHANNELID, vProduct.OuterId, vSku.OuterId, vProduct.NumIid.ToString(), vSku.SkuId.ToString(), "0");
                    }
                    else
                    {
                        Bll.UMProductBLL.Instance.GetSku(TaobaoSetting.UNION_MALL_CHANNELID, vProduct.OuterId, vSku.OuterId, vProduct.NumIid.ToString(), vSku.SkuId.ToString(), "1");
                    }
                }
            }
        }
        /// <summary>
        /// 获取SKU（增改）按款号获取
        /// </summary>
        /// <param name="styleID">款号</param>
        /// <param name="errmsg">错误信息</param>
        public void GetSkus(string styleID, ref string errmsg)
        {
            // Input longer than 11 characters is cut to 11, the same cut that ItemAddByXml uses to
            // drop the colour code; for example "ABCDEFGHIJK01" becomes "ABCDEFGHIJK". Shorter
            // input is searched as given.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            // Search errors are added to errmsg by GetSearchItem. A null result replaces errmsg
            // with "没有该商品". No rows are deleted, so existing mappings for other styles stay in
            // place.
            List<Item> vProducts = GetSearchItem(styleID, ref errmsg,false);
            if (vProducts == null)
            {
                errmsg = "没有该商品";
                return;
            }
            foreach (Item vProduct in vProducts)
            {
                // The rows written from here on follow the same rules as the full resync: items
                // without an outer id are skipped, and the status flag is "0" for "onsale" and "1"
                // otherwise.
                if (string.IsNullOrEmpty(vProduct.OuterId)) continue;
                if (vProduct.ApproveStatus == "onsale")
                {
                    Bll.UMProductBLL.Instance.GetSku(TaobaoSetting.UNION_MALL_ID, vProduct.OuterId, vProduct.NumIid.ToString(), "0");
                }
                else
                {
                    Bll.UMProductBLL.Instance.GetSku(TaobaoSetting.UNION_MALL_ID, vProduct.OuterId, vProduct.NumIid.ToString(), "1");
                }
                if (vProduct.Skus == null) continue;
                foreach (Sku vSku in vProduct.Skus)
                {
                    if (vProduct.ApproveStatus == "onsale")
                    {
                        Bll.UMProductBLL.Instance.GetSku(TaobaoSetting.UNION_MALL_CHANNELID, vProduct.OuterId, vSku.OuterId, vProduct.NumIid.ToString(), vSku.SkuId.ToString(), "0");
                    }
                    else
                    {
                        Bll.UMProductBLL.Instance.GetSku(TaobaoSetting.UNION_MALL_CHANNELID, vProduct.OuterId, vSku.OuterId, vProduct.NumIid.ToString(), vSku.SkuId.ToString(), "1");
                    }
                }
            }
        }
        /// <summary>
        /// Does the same full resync as the parameterless GetSkus, but for a site given by the
        /// caller: that site's rows are deleted, and the item and SKU rows are written under it.
        /// site must be an integer string, since the SKU-level calls parse it with int.Parse; that
        /// parse runs only after the deletion.
        /// </summary>
        public void GetSkusBySite(string site, ref string errmsg)
        {
            string fetchErr = string.Empty;
            List<Item> lstItem = GetItemsNew(UnionMallSync.tmallsync.Approve_Status.ALL,ref fetchErr);
            if (!string.IsNullOrEmpty(fetchErr))
            {
                errmsg = errmsg + fetchErr;
                return;
            }
            // As in GetSkus, deletion waits until the item fetch has succeeded.
            Bll.UMProductBLL.Instance.DelSkuIDBySite(site);
            foreach (Item vProduct in lstItem)
            {
                if (string.IsNullOrEmpty(vProduct.OuterId)) continue;
                else Log("下载:" + vProduct.OuterId);
                if (vProduct.ApproveStatus == "onsale")
                {
                    Bll.UMProductBLL.Instance.GetSku(site, vProduct.OuterId, vProduct.NumIid.ToString(), "0");
                }
                else
                {
                    Bll.UMProductBLL.Instance.GetSku(site, vProduct.OuterId, vProduct.NumIid.ToString(), "1");
                }
                
                if (vProduct.Skus == null) continue;
                foreach (Sku vSku in vProduct.Skus)
                {
                    if (vProduct.ApproveStatus == "onsale")
                    {
                        // The SKU-level overload takes a numeric site, so the same site value is
                        // passed as an int here and as a string for the item row.
                        Bll.UMProductBLL.Instance.GetSku(int.Parse(site), vProduct.OuterId, vSku.OuterId, vProduct.NumIid.ToString(), vSku.SkuId.ToString(), "0");
                    }
                    else
                    {
                        Bll.UMProductBLL.Instance.GetSku(int.Parse(site), vProduct.OuterId, vSku.OuterId, vProduct.NumIid.ToString(), vSku.SkuId.ToString(), "1");
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds and sends a ProductAddRequest for a style, taking its category, title, price,
        /// description, properties and main picture from local settings. styleID needs at least 11
        /// characters, because the cut below runs outside any try block. The returned Response is
        /// marked as an error only for a missing category or an exception.
        /// </summary>
        public Response ItemAddByXml(string styleID)
        {
            Response resp = new Response();
            string Name = string.Empty;
            // recordStyle keeps the full input, colour code included. It becomes the request
            // OuterId and the key for the "UpdateImage" setting, while styleID is cut to 11
            // characters for most lookups.
            string recordStyle = styleID;
            styleID = styleID.Substring(0, 11);//去颜色码

            string recordStyle1 = string.Empty;
            string sourceStyle = string.Empty;
            string fakeStyle = string.Empty;
            string Price = "0";
            string PID;
            string AttrImg = string.Empty;
            string AppImg;
            string Numss = string.Empty;
            string strTemp = string.Empty;
            string CustomerProps;
            string CustomerCategory;
            string Props;
            string OriPrice;
            bool flag;
            string picpath, propropic;
            float zhe;
            //1.处理接头款
            IDictionary style = Bll.UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID, styleID);
            // A split style supplies the title, default colour and default price. The price is
            // formatted with "f2", for example 159.2 becomes "159.20".
            if (style != null)
            {
                recordStyle1 = styleID;
                sourceStyle = (string)style["sourcestyle"];
                fakeStyle = ((string)style["fakestyle"]).Trim();
                AttrImg = (string)style["defaultcolor"];
                Name = (string)style["title"];
                Price = ((decimal)style["defaultprice"]).ToString("f2");
            }
            else
            {
                sourceStyle = styleID;
            }             
            string styleId = string.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle;

            try
            {
                // The default category is read twice. An empty result becomes "999", which means
                // that no category was chosen. The long.Parse round trip normalises the id (for
                // example "0050" becomes "50"), and a non-numeric id throws into the outer catch.
                PID = long.Parse(Bll.UMCategoryBLL.Instance.GetItemDefaultCategory(TaobaoSetting.UNION_MALL_ID, styleId) == string.Empty ? "999" : Bll.UMCategoryBLL.Instance.GetItemDefaultCategory(TaobaoSetting.UNION_MALL_ID, styleId)).ToString();
                if (PID == "999")
                {
                    Log(styleID + "没有选择" + TaobaoSetting.UNION_MALL_NAME + "Category", "F");                    
                    resp.IsError = true;
                    resp.ErrMsg = styleID + "没有选择" + TaobaoSetting.UNION_MALL_NAME + "Category";
                    return resp;
                }
                CustomerCategory = Bll.UMCategoryBLL.Instance.GetItemCustomerCategory(TaobaoSetting.UNION_MALL_ID, styleId);

                // A price of zero, which is the case when there is no split-style price, is
                // replaced by the style's original price.
                if (decimal.Parse(Price) == 0)
                {
                    Price = Bll.UMProductBLL.Instance.GetstyleOriPrice(TaobaoSetting.UNION_MALL_ID, styleId).ToString("f2");
                }


                // OriPrice is formatted with "f2", and then every ".00" is removed: 199 becomes
                // "199", while 199.50 stays "199.50".
                OriPrice = Bll.UMProductBLL.Instance.GetstyleOriPrice(TaobaoSetting.UNION_MALL_ID, string.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle).ToString("f2");
                OriPrice = OriPrice.Replace(".00", "");
                zhe = (float.Parse(Price) / float.Parse(OriPrice));
                string dbackorderdate = Bll.UMProductBLL.Instance.GetStyleBackOrderDate(styleId);

                // Name sources in order: the split-style title, then GetStyleTitleSpecial, then
                // the built title below.
                if (string.IsNullOrEmpty(Name))
                {
                    Name = Bll.UMProductBLL.Instance.GetStyleTitleSpecial(TaobaoSetting.UNION_MALL_ID, styleId, 0, 0);
                }
                // For a split style, the 8-character prefix of the fake style and of the source
                // style in the title are both replaced by the prefix of the recorded style. This
                // expects those styles to have at least 8 characters.
                if (!string.IsNullOrEmpty(recordStyle1) && !string.IsNullOrEmpty(Name))
                {
                    if (!string.IsNullOrEmpty(fakeStyle)) Name = Name.Replace(fakeStyle.Substring(0, 8), recordStyle1.Substring(0, 8));
                    Name = Name.Replace(sourceStyle.Substring(0, 8), recordStyle1.Substring(0, 8));
                }
                // The last fallback joins the title head, the style name and the 8-character style
                // prefix, then passes the result to Tools.GetTitle together with the original
                // price, the selling price and the back-order date.
                if (string.IsNullOrEmpty(Name))
                {
                    Name = Bll.UMProductBLL.Instance.GetStyleTitleHead(styleId, TaobaoSetting.UNION_MALL_ID) + Bll.UMProductBLL.Instance.GetStyleName(styleId) + styleID.Substring(0, 8);
                    Name = Tools.Instance.GetTitle(TaobaoSetting.UNION_MALL_ID, Name, OriPrice, Price, dbackorderdate, styleID);
                }
                CustomerProps = Bll.UMPropertyBLL.Instance.GetItemCustomerProps(TaobaoSetting.UNION_MALL_ID, PID.ToString(), styleID);
                // The same colour fallback as ItemImageUpdateByProp, except that the "UpdateImage"
                // setting is read with the full input style, including its colour code.
                if (string.IsNullOrEmpty(AttrImg)) AttrImg = Bll.UMProductBLL.Instance.GetStyleSetting(TaobaoSetting.UNION_MALL_ID, recordStyle, "UpdateImage");
                if (string.IsNullOrEmpty(AttrImg)) AttrImg = Bll.UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                // Picture slot 1 is used as the main picture. The split-style flag is true
                // whenever recordStyle1 is set, that is, whenever a split-style record was found.
                picpath = GetPhotoPath(TaobaoSetting.UNION_MALL_ID, styleId, AttrImg, 1, recordStyle1 == string.Empty ? false : true, recordStyle1); ;
                WS k = new WS();
                // The description comes from the web service for the 11-character style. Only "\n"
                // is stripped, so any "\r" stays in the text.
                Numss = k.GetTaoBaoSuggestStyles(styleID);
                Numss = Numss.Replace("\n", "");

                Props = Bll.UMPropertyBLL.Instance.GetItemCustomerProps(TaobaoSetting.UNION_MALL_ID, PID);
                strTemp = recordStyle.Substring(0,8);
                // When GetbrandStatu returns false, id 20000 is appended to Props and a fixed
                // value is appended to CustomerProps. The four category ids listed then also get a
                // "型号" entry with the 8-character style prefix.
                flag = Bll.UMPropertyBLL.Instance.GetbrandStatu(TaobaoSetting.UNION_MALL_ID, "20000", PID, "29485");
                if (!flag)
                {
                    Props = Props + ",20000";
                    strTemp = strTemp + ",Selbevo/norverex";
                    CustomerProps = CustomerProps + ";20000:Selbevo/norverex";
                    //为鞋子类目添加型号属性
                    if (PID == "50013618" || PID == "50013617" || PID == "50013619" || PID=="50017668")
                    {
                        strTemp = strTemp + ";型号;" + styleID.Substring(0, 8) + ";";
                        CustomerProps = CustomerProps + ":型号:" + styleID.Substring(0, 8);
                    }
                }
                // The required properties for the category are followed by the style's own product
                // properties.
                string mustprop = Bll.UMPropertyBLL.Instance.GetProductMustProps(PID);
                propropic = Bll.UMPropertyBLL.Instance.GetProductProps(TaobaoSetting.UNION_MALL_ID, styleId);
                mustprop = mustprop + propropic;

                Top.Api.Request.ProductAddRequest req = new ProductAddRequest();
                req.Cid = long.Parse(PID); //宝贝类目
                req.OuterId = recordStyle;
                req.Name = Name;
                req.Desc = Numss;
                req.Price = Price;
                req.CustomerProps = CustomerProps;
                // With flag true, the request Props are TaobaoSetting.Default_Props followed by
                // mustprop. Otherwise mustprop is sent only when it or propropic is non-empty, and
                // req.Props stays unset when both are empty.
                if (flag)
                {
                    req.Props = TaobaoSetting.Default_Props + mustprop;
                }
                else
                {
                    if (mustprop != string.Empty||propropic!=string.Empty) req.Props = mustprop;
                }
                // The picture is attached only when the file exists; otherwise the product is sent
                // without an image.
                if (File.Exists(picpath))
                {
                    FileInfo fileinfo = new FileInfo(picpath);
                    Top.Api.Util.FileItem fileitem = new Top.Api.Util.FileItem(fileinfo);
                    req.Image = fileitem;
                }
                try
                {
                    ProductAddResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                    if (rsp.IsError)
                    {
                        Log("Taobao ItemAdd error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                        // Errors whose sub-message contains "重复" are logged but not mailed. The
                        // marketplace error does not set resp.IsError.
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y" && !rsp.SubErrMsg.Contains("重复"))
                        {                            
                            StringBuilder sbMessage = new StringBuilder();
                            sbMessage.AppendLine("<span>淘宝 运行ProductAddResponse时出错:");
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("出错信息:" + rsp.SubErrMsg);
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("详细参数: ");
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("商品名称: " + req.Name);
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("商品Cid= " + req.Cid);
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("商品OuterId= " + req.OuterId);
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("商品价格: " + req.Price + "元");
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("商品属性: " + req.CustomerProps);
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("商品描述: " + req.Desc);
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("操作人: " + Environment.UserName);
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("操作机号: " + Environment.MachineName);
                            sbMessage.AppendLine("</br>");
                            sbMessage.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ProductAddResponse方法时出错", sbMessage.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the localized null-reference exception is retried with the same
                    // request. Other exceptions from the call are reported in resp.
                    if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                    {
                        // A single retry with the same request. An exception from this call is not
                        // caught by the inner handler, so it reaches the outer catch and is
                        // reported in resp.
                        ProductAddResponse rsp = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                        if (rsp.IsError)
                        {
                            Log("Taobao ItemAdd error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                            if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y" && !rsp.SubErrMsg.Contains("重复"))
                            {
                                StringBuilder sbMessage = new StringBuilder();
                                sbMessage.AppendLine("<span>淘宝 运行ProductAddResponse时出错:");
                                sbMessage.AppendLine("</br>");
                                sbMessage.AppendLine("出错信息:" + rsp.SubErrMsg);
                                sbMessage.AppendLine("</br>");
                                sbMessage.AppendLine("详细参数: ");
                                sbMessage.AppendLine("</br>");
                                sbMessage.AppendLine("商品名称: " + req.Name);
                                sbMessage.AppendLine("</br>");
                                sbMessage.AppendLine("商品Cid= " + req.Cid);
                                sbMessage.AppendLine("</br>");
                                sbMessage.AppendLine("商品OuterId= " + req.OuterId);
                                sbMessage.AppendLine("</br>");
                                sbMessage.AppendLine("商品价格: " + req.Price + "元");
                                sbMessage.AppendLine("</br>");
                                sbMessage.AppendLine("商品属性: " + req.CustomerProps);
                                sbMessage.AppendLine("</br>");
                                sbMessage.AppendLine("商品描述: " + req.Desc);
                                sbMessage.AppendLine("</br>");
                                sbMessage.AppendLine("操作人: " + Environment.UserName);
                                sbMessage.AppendLine("</br>");
                                sbMessage.AppendLine("操作机号: " + Environment.MachineName);
                                sbMessage.AppendLine("</br>");
                                sbMessage.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 运行ProductAddResponse方法时出错", sbMessage.ToString());
                            }
                        }
                    }
                    else
                    {
                        // Any other exception from the add call is returned in resp instead of
                        // being logged or mailed.
                        resp.IsError = true;
                        resp.ErrMsg = ex.Message;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures from parsing, the local lookups, the description service and
                // the retried call, and reports the exception message.
                resp.IsError = true;
                resp.ErrMsg = ex.Message;
            }
            // resp reports an error for a missing category or an exception. Marketplace failures
            // go to the log and email.
            return resp;
        }
    }
}
