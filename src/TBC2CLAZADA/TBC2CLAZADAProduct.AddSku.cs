/*
 * Synchronizes an existing Taobao item with local stock: it lists an item for sale, delists it, or
 * rebuilds its whole SKU matrix. AddSkuInExistsItem reads the item through GetItem and maps its
 * property entries onto the category's color and size slots from normalColrIDS and normalSizeIDS.
 * It fills free slots with local colors and sizes from GetStyleWSInvy, removes old SKUs through
 * SkuDel and sends parallel comma lists of quantities, prices and outer ids to ItemUpdate.
 * Failures are appended to the caller's ref errmsg, logged, and mailed when the SendEmailStat
 * setting is "Y". GetSkuWithholdQty supplies withheld stock, which is subtracted from on-hand
 * quantities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing.Imaging;
using System.Text;

using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;

using UnionMallBll;

namespace UnionMallSync.TBC2CLAZADA
{
    public partial class TBC2CLAZADAProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Puts item IID on sale with the given quantity through the item listing API. styleID is
        /// used only in log and mail text. Failures never throw out of this method; they are added
        /// to errmsg so that one string can collect messages across many calls.
        /// </summary>
        public void ItemListing(long IID, int quantity, string styleID, ref string errmsg)
        {
            ItemUpdateListingRequest listingReq = new ItemUpdateListingRequest();
            listingReq.NumIid = IID;
            listingReq.Num = quantity;
            try
            {
                // The call goes through the shared TaobaoClient singleton under the configured
                // mall name. A thrown exception skips the response handling and goes to the catch
                // below.
                ItemUpdateListingResponse listingResp = TaobaoClient.Instance.SyncClient.ItemUpdateListingExecute(listingReq, TBC2CLAZADASetting.UNION_MALL_NAME, "", "", "", "");

                // An API-level failure comes back as IsError rather than an exception. ErrMsg and
                // ErrCode go only to the "F" log, while only SubErrMsg is added to errmsg.
                if (listingResp.IsError)
                {
                    Log("Taobao ItemListing error msg:" + listingResp.ErrMsg + "; error code: " + listingResp.ErrCode, "F");
                    // The null check is required because string.Contains throws on a null
                    // argument. The Contains test on errmsg keeps a message that is already
                    // present from being appended twice. Each appended message ends with a space.
                    if (listingResp.SubErrMsg != null && !errmsg.Contains(listingResp.SubErrMsg))
                        errmsg = errmsg + listingResp.SubErrMsg + " ";
                    // Mail goes out only when the setting is exactly "Y". A missing key reads as
                    // null and sends nothing.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        // The body is an HTML fragment with a </br> break after each field: the
                        // error text, the style, the IID, the quantity, the OS user name and the
                        // machine name.
                        StringBuilder errbd = new StringBuilder();
                        errbd.AppendLine("<span>TBC2C 运行ItemListing方法时出错:");
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("出错信息:" + listingResp.SubErrMsg);
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("详细参数: ");
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("商品SKU= " + styleID);
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("商品IID= " + listingReq.NumIid);
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("商品quantity: " + listingReq.Num);
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("操作人:" + Environment.UserName);
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("操作机号:" + Environment.MachineName);
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("</span>");
                        // Each of the three recipient arguments comes from GetEmailRole for this
                        // mall id, chosen by the role codes "F", "T" and "C".
                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"),
                                  Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"),
                                  Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"),
                                  "TBC2C 运行ItemListing方法时出错", errbd.ToString());
                    }

                }
                Log(styleID + "商品上架成功", "");
            }
            catch (Exception e)
            {
                // Exception messages follow the same rule as API messages: they are appended with
                // a trailing space unless errmsg already contains them.
                if (!errmsg.Contains(e.Message))
                    errmsg = errmsg + e.Message + " ";
                // The log text puts the numeric IID directly in front of the message, with no
                // separator.
                Log(IID + e.Message, "F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder errbd = new StringBuilder();
                    errbd.AppendLine("<span>TBC2C 运行ItemListing方法时出错:");
                    errbd.AppendLine("</br>");
                    errbd.AppendLine("出错信息:" + e.Message);
                    errbd.AppendLine("</br>");
                    errbd.AppendLine("详细参数: ");
                    errbd.AppendLine("</br>");
                    errbd.AppendLine("商品SKU= " + styleID);
                    errbd.AppendLine("</br>");
                    errbd.AppendLine("商品IID= " + listingReq.NumIid);
                    errbd.AppendLine("</br>");
                    errbd.AppendLine("商品quantity: " + listingReq.Num);
                    errbd.AppendLine("</br>");
                    errbd.AppendLine("操作人:" + Environment.UserName);
                    errbd.AppendLine("</br>");
                    errbd.AppendLine("操作机号:" + Environment.MachineName);
                    errbd.AppendLine("</br>");
                    errbd.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"),
                              Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"),
                              Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"),
                              "TBC2C 运行ItemListing方法时出错", errbd.ToString());
                }
            }
        }

        /// <summary>
        /// Takes item IID off sale. OuterID is used only in messages. Unlike ItemListing, a
        /// successful delisting also sends a mail, and that mail does not depend on SendEmailStat.
        /// </summary>
        public void itemDelisting(long IID, string OuterID, ref string errmsg)
        {
            // Holds only the success text. Error paths report through errmsg and the log instead.
            string msg = string.Empty;
            try
            {
                ItemUpdateDelistingRequest delistingReq = new ItemUpdateDelistingRequest();
                delistingReq.NumIid = IID;
                ItemUpdateDelistingResponse delistingResp = TaobaoClient.Instance.SyncClient.ItemUpdateDelistingExecute(delistingReq, TBC2CLAZADASetting.UNION_MALL_NAME, "", "", "", "");
                // On an API error, ErrMsg and ErrCode are logged and the deduplicated SubErrMsg is
                // added to errmsg, as in ItemListing.
                if (delistingResp.IsError)
                {
                    Log("Taobao itemDelisting error msg:" + delistingResp.ErrMsg + "; error code: " + delistingResp.ErrCode, "F");
                    if (delistingResp.SubErrMsg != null && !errmsg.Contains(delistingResp.SubErrMsg))
                        errmsg = errmsg + delistingResp.SubErrMsg + " ";

                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder errbd = new StringBuilder();
                        errbd.AppendLine("<span>TBC2C 运行 ItemUpdateDelistingResponse时出错:");
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("出错信息:" + delistingResp.SubErrMsg);
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("详细参数: ");
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("商品SKU= " + OuterID);
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("商品IID= " + delistingReq.NumIid);
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("操作人:" + Environment.UserName);
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("操作机号:" + Environment.MachineName);
                        errbd.AppendLine("</br>");
                        errbd.AppendLine("</span>");
                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"),
                                  Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"),
                                  Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"),
                                  "TBC2C 运行 ItemUpdateDelistingResponse时出错", errbd.ToString());

                    }
                }
                else
                {
                    // The success notice is mailed without checking SendEmailStat and is then
                    // logged at the default level.
                    msg = OuterID + " 商品下架成功";
                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"),
                                 Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"),
                                 Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"),
                                 "TBC2C 运行 ItemUpdateDelistingResponse时成功", msg.ToString());

                    Log(msg);
                    
                }
            }
            catch (Exception e)
            {

                if (!errmsg.Contains(e.Message))
                    errmsg = errmsg + e.Message + " ";
                Log(IID + e.Message, "F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder errbd = new StringBuilder();
                    errbd.AppendLine("<span>TBC2C 运行 ItemUpdateDelistingResponse时出错:");
                    errbd.AppendLine("</br>");
                    errbd.AppendLine("出错信息:" + e.Message);
                    errbd.AppendLine("</br>");
                    errbd.AppendLine("详细参数: ");
                    errbd.AppendLine("</br>");
                    errbd.AppendLine("商品SKU= " + OuterID);
                    errbd.AppendLine("</br>");
                    // The catch uses the IID parameter because delistingReq is declared inside the
                    // try block and is out of scope here.
                    errbd.AppendLine("商品IID= " + IID);
                    errbd.AppendLine("</br>");
                    errbd.AppendLine("操作人:" + Environment.UserName);
                    errbd.AppendLine("</br>");
                    errbd.AppendLine("操作机号:" + Environment.MachineName);
                    errbd.AppendLine("</br>");
                    errbd.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"),
                              Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"),
                              Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"),
                              "TBC2C 运行 ItemUpdateDelistingResponse时出错", errbd.ToString());
                }
            }
        }

        /// <summary>
        /// Rebuilds the SKU set of an existing item from local inventory. The steps run in this
        /// order: mark the slots the item already uses, assign local colors and sizes to slots,
        /// delete SKUs whose property pairs are being replaced, build the new property and SKU
        /// lists, merge in product properties and size labels, then call ItemUpdate. Barcode, SKU
        /// image and inventory-log updates run only if ItemUpdate succeeds.
        /// </summary>
        public void AddSkuInExistsItem(long IID, ref string errmsg)
        {
            //根据商品款号和色号获取颜色PID和VID；如果该款式在tbc2c不存在则删除，这边不要再上架
            Item modItem = GetItem(IID, ref errmsg);
            // A null item ends the method after an "F" log entry, before any SKU is deleted or the
            // item is updated.
            if (modItem == null)
            {
                Log("该款式已经在TBC2C删除，请重新上款", "F");
                return;
            }
            // A null Props becomes empty so the later Split and Replace calls still work.
            // color_key is rewritten step by step into the final property string passed to
            // ItemUpdate.
            string color_key = modItem.Props ?? string.Empty;

            string title = modItem.Title;
            string price = modItem.Price;
            string hasshow = string.Empty;
            string stockQty = string.Empty;
            string sku_prices = string.Empty;
            string item_props = string.Empty;
            string outter_id = modItem.OuterId;
            string color_prop = string.Empty;
            string newprice = string.Empty;
            // color_key starts out as the item's properties, one colorStatus entry each.
            string[] colorStatus = color_key.Split(';');
            string sku_outter_id = string.Empty;
            string description = modItem.Desc;
            long cid = modItem.Cid;
            string sourceStyle = "";//原款号
            string fakeStyle = "";//虚拟款号
            string goodStyle = "";
            // When a split-style record exists it supplies the source style and a trimmed fake
            // style. Otherwise the item's own outer id serves as the source style.
            System.Collections.IDictionary styleProperty = UnionMallBll.UMProductBLL.Instance.GetSplitStyleProperty(TBC2CLAZADASetting.UNION_MALL_ID, outter_id);
            if (styleProperty != null)
            {
                sourceStyle = (string)styleProperty["sourcestyle"];
                fakeStyle = ((string)styleProperty["fakestyle"]).Trim();
                price = styleProperty["defaultprice"].ToString();
            }
            else
            {
                sourceStyle = outter_id;
            }
            // goodStyle is the fake style when that is non-empty, otherwise the source style. It
            // selects the price and the product properties fetched later.
            goodStyle = string.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle;
            // This price is used for the item and for every SKU, formatted to two decimals; for
            // example 199.5 becomes "199.50". It replaces any default price read above.
            price = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(TBC2CLAZADASetting.UNION_MALL_ID, goodStyle).ToString("f2");
            string styleBrand = UnionMallBll.UMProductBLL.Instance.GetStyleBrand(modItem.OuterId);
            // A null SKU list becomes an empty one, so every later count check sees zero. The
            // CmpClassName comparer sets the order in which existing SKUs are searched during
            // deletion.
            List<Sku> skus = modItem.Skus ?? new List<Sku>();
            skus.Sort(new CmpClassName());
            List<PropImg> PropImgs = modItem.PropImgs;
            //Top范围款式编码获取库存
            List<UnionMallBll.UmSkun> ws_skus = UnionMallBll.UMProductBLL.Instance.GetStyleWSInvy(modItem.OuterId, TBC2CLAZADASetting.UNION_MALL_ID, 3);

            #region 获取款在TBC2C的颜色分类和款式分类
            // Both lists hold the category's available slots. Each IDS carries a property id and
            // value id, and Status marks how the slot is used during this run.
            List<IDS> colrList = normalColrIDS(modItem.Cid.ToString());
            List<IDS> sizeList = normalSizeIDS(modItem.Cid.ToString());
            // A slot is marked "U" when one of the item's property entries contains both its PID
            // and its VID. Only the first matching color slot and the first matching size slot per
            // entry are marked. Matching is by substring, so a VID of "2" also matches an entry
            // that contains "23".
            foreach (string str in colorStatus)
            {
                foreach (IDS ids in colrList)
                {
                    if (str.Contains(ids.ColrPID) && str.Contains(ids.ColrVID))
                    {
                        ids.Status = "U";
                        break;
                    }
                }
                foreach (IDS ids in sizeList)
                {
                    if (str.Contains(ids.SizePID) && str.Contains(ids.SizeVID))
                    {
                        ids.Status = "U";
                        break;
                    }
                }
            }
            // StatusSort sets the order in which the loops below look for the first free color
            // slot, so it decides which slots receive new colors.
            colrList.Sort(new StatusSort());
            #endregion

            #region 查找并标识原系统对应的颜色、款式信息
            //在系统对应款式编码库存中如果没有TBC2C颜色分类中的颜色和款式则直接跳过，原型配的法则如果TBC2C存在原来相同颜色则继续有则更新上去，没有找到空白的覆盖进去 
            List<UmSkun> ini_skus = UnionMallBll.UMProductBLL.Instance.GetStyleColr(ws_skus);
            // For category 50009032 every inventory row is used instead of the GetStyleColr
            // result. Slots are then compared by color plus size rather than by color plus style,
            // so each slot stands for one color-size pair.
            if (modItem.Cid == 50009032)
            {
                ini_skus = ws_skus;
            }
            // onhandSort decides which local colors claim free slots first, which matters once the
            // slots run out.
            ini_skus.Sort(new onhandSort());
            foreach (UmSkun p in ini_skus)
            {
                // exitsColor becomes true when some slot already carries this local color (with
                // the same size or style, depending on the category); in that case the slot is
                // left unchanged.
                bool exitsColor = false;
                bool exitsSize = false;
                foreach (IDS ids in colrList)
                {
                    if (modItem.Cid == 50009032)
                    {
                        if (ids.ColrID == p.ColorID && ids.SizeID == p.SizeID)
                        {
                            exitsColor = true;

                        }
                    }
                    else
                    {
                        if (ids.ColrID == p.ColorID && ids.StyleID == p.StyleID)
                        {
                            exitsColor = true;

                        }
                    }
                }
                if (!exitsColor)
                {
                    // Otherwise the first slot still marked "N" or "U" is claimed and set to "Y".
                    // If no such slot remains, this color gets no slot.
                    foreach (IDS ids in colrList)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            if (modItem.Cid == 50009032)
                            {
                                ids.ColrID = p.ColorID;
                                // For category 50009032 the slot name joins the color and size
                                // names because the slot represents both.
                                ids.ColrName = p.ColorName + p.SizeName;
                                ids.Status = "Y";
                                ids.StyleID = p.StyleID;
                                ids.SizeID = p.SizeID;
                            }
                            else
                            {
                                ids.ColrID = p.ColorID;
                                ids.ColrName = p.ColorName;
                                ids.Status = "Y";
                                ids.StyleID = p.StyleID;
                            }
                            break;

                        }
                    }

                }
            }
            // The second pass runs over every inventory row in sizeSort order. It adds colors by
            // color id alone, without checking the style, and then maps each row's size onto a
            // size slot.
            ws_skus.Sort(new sizeSort());
            foreach (UmSkun p in ws_skus)
            {
                bool exitsColor = false;
                bool existsize = false;
                foreach (IDS ids in colrList)
                {
                    if (ids.ColrID == p.ColorID)
                    {
                        exitsColor = true;
                    }
                }
                if (!exitsColor)
                {
                    foreach (IDS ids in colrList)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.ColrID = p.ColorID;
                            ids.ColrName = p.ColorName;
                            ids.Status = "Y";
                            break;
                        }
                    }
                }

                foreach (IDS ids in sizeList)
                {
                    // A size slot matches when its SizeID equals the row's size, or when getSizeId
                    // maps the slot's name for this outer id to that size. A free slot is claimed;
                    // a slot already marked "Y" just counts as found.
                    if (ids.SizeID == p.SizeID || Tools.Instance.getSizeId(outter_id, ids.SizeName) == p.SizeID)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.SizeID = p.SizeID;
                            ids.SizeName = p.SizeName;
                            ids.Status = "Y";
                            existsize = true;
                            break;
                        }
                        else
                        {
                            existsize = true;
                            break;
                        }

                    }
                }
                // A size with no matching slot is placed in one of two steps. First, for the KID
                // brand outside the five listed categories, it goes to a free slot whose name
                // equals the first three characters of the size name. Second, if that fails, it
                // goes to the first free slot.
                if (!existsize)
                {
                    if (styleBrand == "KID")
                    {
                        if (((modItem.Cid != 50024824) && (modItem.Cid != 50006584) && (modItem.Cid != 50006993) && (modItem.Cid != 50006217) && (modItem.Cid != 50006998)))
                        {
                            foreach (IDS ids in sizeList)
                            {
                                // The length guard lets names shorter than three characters
                                // compare whole; for example "110cm" is compared as "110", while
                                // "M" stays "M".
                                if (ids.SizeName == (p.SizeName.Length >= 3 ? p.SizeName.Substring(0, 3) : p.SizeName))
                                {
                                    if (ids.Status == "N" || ids.Status == "U")
                                    {
                                        ids.SizeID = p.SizeID;
                                        ids.SizeName = p.SizeName;
                                        ids.Status = "Y";
                                        existsize = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (!existsize)
                    {
                        foreach (IDS ids in sizeList)
                        {
                            if (ids.Status == "N" || ids.Status == "U")
                            {
                                ids.SizeID = p.SizeID;
                                ids.SizeName = p.SizeName;
                                ids.Status = "Y";
                                break;
                            }
                        }
                    }
                }
            }
            #endregion

            #region 循环Sku，若TBC2C有则更新，没有则添加
            // deleteList gathers property strings in the form "colorPID:colorVID;sizePID:sizeVID".
            // It pairs each color still marked "U" with every "Y" or "U" size, and each size still
            // marked "U" with every "Y" or "U" color. A slot still "U" here matched the item but
            // received no local color or size.
            ArrayList deleteList = new ArrayList();
            foreach (IDS ids in colrList)
            {
                // The sizeList.Count guard keeps color-only items out of this loop. Those items
                // get plain "PID:VID" strings below, and only for the three listed categories.
                if (ids.Status == "U" && sizeList.Count != 0)
                {
                    foreach (IDS ids2 in sizeList)
                    {
                        if (ids2.Status == "Y" || ids2.Status == "U")
                            deleteList.Add(ids.ColrPID + ":" + ids.ColrVID + ";" + ids2.SizePID + ":" + ids2.SizeVID);
                    }

                }
            }
            foreach (IDS ids in sizeList)
            {
                if (ids.Status == "U")
                {
                    foreach (IDS ids2 in colrList)
                    {
                        if (ids2.Status == "Y" || ids2.Status == "U")
                            deleteList.Add(ids2.ColrPID + ":" + ids2.ColrVID + ";" + ids.SizePID + ":" + ids.SizeVID);
                    }

                }
            }
            if (sizeList.Count == 0 && (modItem.Cid == 50009032 || modItem.Cid == 50007003 || modItem.Cid == 50009047))
            {
                foreach (IDS ids in colrList)
                {
                    if (ids.Status == "U")
                    {
                        deleteList.Add(ids.ColrPID + ":" + ids.ColrVID);
                    }
                }
            }
            // For each string in deleteList, the first SKU whose Properties equals it exactly is
            // handled. num counts the SKUs still present, and the loop stops once it reaches zero.
            if (skus.Count > 0)
            {
                bool existsize = false;
                int num = skus.Count;
                for (int i = 0; i < deleteList.Count; i++)
                {
                    if (num == 0)
                    {
                        break;
                    }
                    //删除并且添加颜色
                    string addprivate = deleteList[i].ToString();
                    Del = 0;
                    for (int j = 0; j < skus.Count; j++)
                    {
                        if (skus[j].Properties == addprivate)
                        {

                            String hSProperties = skus[j].Properties;
                            long hSQuantity = skus[j].Quantity;
                            String hSOuterId = skus[j].OuterId;
                            // For the KID brand and the three listed categories, one new SKU is
                            // added through SkuAdd before the last remaining SKU is deleted.
                            // existsize keeps the result, so after one successful add no further
                            // add is tried in this method.
                            if (num == 1 && existsize == false)
                            {
                                if (styleBrand == "KID" || (modItem.Cid == 50009032 || modItem.Cid == 50007003 || modItem.Cid == 50009047))
                                {
                                    foreach (IDS ids in colrList)
                                    {
                                        string skuOuterID = null;
                                        long skuQuantity = 0;
                                        string v1Properties = null;
                                        if (ids.Status == "Y")
                                        {
                                            if (sizeList.Count > 0)
                                            {
                                                foreach (IDS ids2 in sizeList)
                                                {
                                                    if (ids2.Status == "Y")
                                                    {
                                                        // The outer id is StyleID, then ColrID, then SizeID,
                                                        // looked up as SkunID in inventory. The size loop
                                                        // stops at the first size with nonzero stock, but
                                                        // v1Properties keeps the last pair tried even if its
                                                        // stock was zero.
                                                        skuOuterID = ids.StyleID + ids.ColrID + ids2.SizeID;
                                                        v1Properties = ids.ColrPID + ":" + ids.ColrVID + ";" + ids2.SizePID + ":" + ids2.SizeVID;
                                                        foreach (UmSkun p in ws_skus)
                                                        {
                                                            if (skuOuterID == p.SkunID)
                                                            {
                                                                skuQuantity = p.Onhand;
                                                                break;
                                                            }
                                                        }
                                                        if (skuQuantity != 0)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                // For color-only items, the outer id plus the color
                                                // id is compared with the first 13 characters of
                                                // each SkunID. When a row matches, the full SkunID
                                                // becomes the SKU outer id.
                                                skuOuterID = modItem.OuterId + ids.ColrID;
                                                v1Properties = ids.ColrPID + ":" + ids.ColrVID;
                                                foreach (UmSkun p in ws_skus)
                                                {
                                                    if (skuOuterID == p.SkunID.Substring(0, 13))
                                                    {
                                                        skuOuterID = p.SkunID;
                                                        skuQuantity = p.Onhand;
                                                        break;
                                                    }
                                                }
                                                if (skuQuantity == 0)
                                                {
                                                    // A color with no stock is skipped, so SkuAdd is
                                                    // tried on the next "Y" color instead.
                                                    continue;
                                                }

                                            }
                                        }
                                        if (v1Properties != null)
                                        {
                                            existsize = SkuAdd(IID, v1Properties, price, skuQuantity, skuOuterID, ref errmsg);
                                        }
                                        if (existsize)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            bool bFlag = false;
                            // The quantity passed is one more than the SKU's current quantity. On
                            // failure this property string is left and the search moves to the
                            // next one; SkuDel receives the skus list by ref. On success one fewer
                            // SKU remains and the search moves to the next property string.
                            bFlag = SkuDel(modItem.NumIid, hSProperties, (int)(hSQuantity + 1), hSOuterId, ref skus, ref errmsg);
                            if (bFlag == false)
                            {
                                break;
                            }
                            else
                            {
                                num--;
                                break;
                            }
                        }
                    }
                }
            }

            #endregion

            #region 组织颜色、款式信息、库存，准备更新TBC2C数据
            // This pass builds item_props as "PID:VID:alias;" and color_prop as "PID:VID;" for
            // colors and sizes marked "Y". Colors are capped by colorNum <= 20, so at most 21
            // colors are included (counts 0 to 20).
            int colorNum = 0;
            String v2Properties = string.Empty;
            foreach (IDS ids in colrList)
            {
                if (ids.Status == "Y")
                {
                    if (colorNum <= 20)
                    {
                        // The alias is the color id, two spaces, then the color name.
                        item_props += ids.ColrPID + ":" + ids.ColrVID + ":" + ids.ColrID + "  " + ids.ColrName + ";";
                        color_prop += ids.ColrPID + ":" + ids.ColrVID + ";";
                        if (modItem.Cid == 50000671)
                        {
                            // Only for category 50000671: each color pair plus a fixed ":28320"
                            // suffix is collected into v2Properties, which is passed as the last
                            // ItemUpdate argument.
                            v2Properties = v2Properties + ids.ColrPID + ":" + ids.ColrVID + ":28320;";
                        }
                    }
                    colorNum++;
                }
                // Every original property entry containing this slot's PID is removed from
                // color_key, both with and without its trailing ";". The first Replace handles
                // middle entries and the second handles the last one. color_key then keeps only
                // the item's other properties.
                for (int i = 0; i < colorStatus.Length; i++)
                {
                    if (colorStatus[i].Contains(ids.ColrPID))
                    {
                        color_key = color_key.Replace(colorStatus[i] + ";", "");
                        color_key = color_key.Replace(colorStatus[i], "");
                    }
                }
            }
            foreach (IDS ids in sizeList)
            {
                if (ids.Status == "Y")
                {
                    item_props += ids.SizePID + ":" + ids.SizeVID + ":" + ids.SizeName + ";";
                    color_prop += ids.SizePID + ":" + ids.SizeVID + ";";
                }

                for (int i = 0; i < colorStatus.Length; i++)
                {
                    if (colorStatus[i].Contains(ids.SizePID))
                    {
                        color_key = color_key.Replace(colorStatus[i] + ";", "");
                        color_key = color_key.Replace(colorStatus[i], "");
                    }
                }
            }
            // Category 50006993 gets one fixed extra property pair. The same pair is appended to
            // every SKU key below, so the keys match the item properties.
            if (modItem.Cid == 50006993)
            {
                item_props = item_props + "20017:7661002:4-8岁;";
                color_prop = color_prop + "20017:7661002;";
            }

            // The second colors-by-sizes pass fills four parallel comma lists: SKU property keys,
            // quantities, prices and SKU outer ids. Position n in each list describes the same
            // SKU. The same 21-color cap applies.
            colorNum = 0;
            foreach (IDS ids in colrList)
            {
                if (ids.Status == "Y")
                {
                    if (colorNum <= 20)
                    {
                        if (sizeList.Count > 0)
                        {
                            foreach (IDS ids2 in sizeList)
                            {
                                if (ids2.Status == "Y")
                                {
                                    string skuOuterID;
                                    string quantity = "0";
                                    skuOuterID = ids.StyleID + ids.ColrID + ids2.SizeID;

                                    if (modItem.Cid == 50006993)
                                    {
                                        sku_outter_id = sku_outter_id + ids.ColrPID + ":" + ids.ColrVID + ";" + ids2.SizePID + ":" + ids2.SizeVID + ";20017:7661002,";
                                    }
                                    else
                                    {
                                        sku_outter_id = sku_outter_id + ids.ColrPID + ":" + ids.ColrVID + ";" + ids2.SizePID + ":" + ids2.SizeVID + ",";
                                    }
                                    foreach (UmSkun p in ws_skus)
                                    {
                                        if (skuOuterID == p.SkunID)
                                        {
                                            // Quantity is on-hand stock minus the SKU's withheld
                                            // quantity, with a floor of zero. For example, on-hand
                                            // 5 with 2 withheld gives "3", and on-hand 1 with 3
                                            // withheld gives "0". A SKU with no inventory row
                                            // keeps "0". Each match makes one remote call.
                                            int withHolQty = GetSkuWithholdQty(skuOuterID);
                                            quantity = (int.Parse(p.Onhand.ToString()) - withHolQty < 0 ? 0 : int.Parse(p.Onhand.ToString()) - withHolQty).ToString();
                                            break;
                                        }
                                    }

                                    stockQty = stockQty + quantity + ",";
                                    sku_prices = sku_prices + price + ",";
                                    newprice = newprice + skuOuterID + ",";
                                }
                            }
                        }
                        else
                        {
                            string skuOuterID;
                            string quantity = "0";
                            // Color-only SKUs take on-hand stock as it is, without subtracting
                            // withheld quantity. Category 50009032 matches the full outer id built
                            // from color and size.
                            if (modItem.Cid == 50009032)
                            {
                                skuOuterID = modItem.OuterId + ids.ColrID + ids.SizeID;
                                sku_outter_id = sku_outter_id + ids.ColrPID + ":" + ids.ColrVID + ",";
                                foreach (UmSkun p in ws_skus)
                                {
                                    if (skuOuterID == p.SkunID)
                                    {
                                        skuOuterID = p.SkunID;
                                        quantity = p.Onhand.ToString();
                                        break;
                                    }
                                }

                            }
                            else
                            {
                                skuOuterID = modItem.OuterId + ids.ColrID;
                                sku_outter_id = sku_outter_id + ids.ColrPID + ":" + ids.ColrVID + ",";
                                foreach (UmSkun p in ws_skus)
                                {
                                    // As in the replacement step above, the first 13 characters of
                                    // SkunID must equal the outer id plus color id. The matched
                                    // full SkunID becomes the SKU outer id.
                                    if (skuOuterID == p.SkunID.Substring(0, 13))
                                    {
                                        skuOuterID = p.SkunID;
                                        quantity = p.Onhand.ToString();
                                        break;
                                    }
                                }
                            }

                            stockQty = stockQty + quantity + ",";
                            sku_prices = sku_prices + price + ",";
                            newprice = newprice + skuOuterID + ",";
                        }
                    }
                    colorNum++;
                }
            }
            #endregion

            #region 更新至TBC2C
            // Trailing separators are removed so that every list has exactly one entry per element
            // and the lists stay aligned.
            if (item_props.EndsWith(";"))
                item_props = item_props.Substring(0, item_props.Length - 1);
            if (color_prop.EndsWith(";"))
                color_prop = color_prop.Substring(0, color_prop.Length - 1);
            if (stockQty.EndsWith(","))
                stockQty = stockQty.Substring(0, stockQty.Length - 1);
            if (sku_prices.EndsWith(","))
                sku_prices = sku_prices.Substring(0, sku_prices.Length - 1);
            if (newprice.EndsWith(","))
                newprice = newprice.Substring(0, newprice.Length - 1);
            if (sku_outter_id.EndsWith(","))
                sku_outter_id = sku_outter_id.Substring(0, sku_outter_id.Length - 1);
            // The remaining original properties are joined with the new color and size pairs. For
            // example, "a:1" and "b:2;c:3" give "a:1;b:2;c:3", and an empty color_key gives the
            // new pairs alone.
            if (color_key.EndsWith(";"))
                color_key += color_prop;
            else
            {
                if (color_key.Length == 0)
                    color_key += color_prop;
                else
                    color_key = color_key + ";" + color_prop;

            }

            //商品属性1
            string brandStr = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TBC2CLAZADASetting.UNION_MALL_ID, cid.ToString());
            //商品属性2
            string brandStr2 = "";
            //衣帽类商品的品牌
            bool clotheBrandStr = UnionMallBll.UMPropertyBLL.Instance.GetbrandStatu(TBC2CLAZADASetting.UNION_MALL_ID, "20000", cid.ToString(), "29485"); ;
            // When GetbrandStatu returns false, "20000" is added to the property id list and a
            // fixed brand text becomes the custom value. Otherwise the configured Default_Props
            // are appended to color_key instead.
            if (!clotheBrandStr)
            {
                brandStr += "20000";
                brandStr2 = "Selbevo/norverex";
            }
            else
                //其他商品的品牌
                color_key = color_key + ";" + TBC2CLAZADASetting.Default_Props + "";
            // hasshow keeps brandStr2 as it stands here, before the additions below, for the check
            // on category 50013618.
            hasshow = brandStr2;

            #region 原来的属性去掉, 添加获取新的属性

            #region 获取新属性
            string productProps = UnionMallBll.UMPropertyBLL.Instance.GetProductProps(TBC2CLAZADASetting.UNION_MALL_ID, goodStyle);
            #endregion

            // Each "pid:vid" from the product properties is merged into color_key. If the pid is
            // absent, the pair is appended. If the pid is present with another vid, each entry
            // containing the pid is replaced; for example, "1:5;2:6" with "2:7" becomes "1:5;2:7".
            // If the pair is already there, nothing changes. Tests are substring-based.
            string[] propsArr = productProps.Split(';');
            foreach (string var in propsArr)
            {
                if (var == "")
                {
                    continue;
                }
                string[] adiProps = var.Split(':');
                if (string.IsNullOrEmpty(var))
                {
                    continue;
                }
                // A trailing ";" is removed before each append so the appended pair does not
                // create an empty entry.
                if (color_key.LastIndexOf(';') == color_key.Length - 1)
                    color_key = color_key.Substring(0, color_key.Length - 1);
                if (!color_key.Contains(adiProps[0]))
                {
                    color_key = color_key + ";" + var;
                }
                else if (color_key.Contains(adiProps[0]) && !color_key.Contains(adiProps[1]))
                {
                    String[] t = color_key.Split(';');
                    foreach (String t2 in t)
                    {
                        if (t2.Contains(adiProps[0]))
                        {
                            color_key = color_key.Replace(t2, var);
                        }
                    }
                }
            }
            #endregion

            #region 根据ITEM_CATEGORY上传性别;码等信息，可自动扩展商品ITEM_CATEGORY_SIZE_TYPE
            //判断性别`
            string mySize = item_props;

            #region 速卖通的加上依据地区分的码数
            string myTag = "";
            int codeType = 0;
            if (cid != 50009032)
            {
                mySize += ";";
                int gendertype = 0;

                if (Tools.Instance.CheckStyleGender(modItem.OuterId.Substring(0, 11)) == false)
                    gendertype = 0;
                else
                    gendertype = 1;

                codeType = Tools.Instance.CheckStylePlace(modItem.OuterId.Substring(0, 11));

                if (gendertype == 0)
                {
                    // gendertype 0 uses this table when codeType is 30 or 40; gendertype 1 uses
                    // its first table only for 30.
                    if (codeType == 30 || codeType == 40)//欧码160/70A,165/74A,170/80A,175/84A,180/90A,180/94A
                    {
                        // Longer names are replaced before names they end with. After a
                        // replacement the text ends in ");", so "大码;" can no longer match inside
                        // "加加大码(180/94A);", and "小码;" cannot match inside an already labelled
                        // "加小码".
                        mySize = mySize.Replace("加加大码;", "加加大码(180/94A);");
                        mySize = mySize.Replace("加大码;", "加大码(180/90A);");
                        mySize = mySize.Replace("加小码;", "加小码(160/70A);");
                        mySize = mySize.Replace("大码;", "大码(175/84A);");
                        mySize = mySize.Replace("中码;", "中码(170/80A);");
                        mySize = mySize.Replace("小码;", "小码(165/74A);");
                    }
                    else//美码85,88,92,96,100,104,112
                    {
                        mySize = mySize.Replace("加加大码;", "加加大码(180/112A);");
                        mySize = mySize.Replace("加大码;", "加大码(180/104A);");
                        mySize = mySize.Replace("加小码;", "加小码(160/84A);");
                        mySize = mySize.Replace("大码;", "大码(175/100A);");
                        mySize = mySize.Replace("中码;", "中码(170/96A);");
                        mySize = mySize.Replace("小码;", "小码(165/92A);");
                    }
                }
                else
                {
                    if (codeType == 30)//欧码150/56A,155/58A,160/64A,165/68A,170/74A,175/80A
                    {
                        mySize = mySize.Replace("加加大码;", "加加大码(175/80A);");
                        mySize = mySize.Replace("加大码;", "加大码(170/74A);");
                        mySize = mySize.Replace("加小码;", "加小码(150/56A);");
                        mySize = mySize.Replace("大码;", "大码(165/68A);");
                        mySize = mySize.Replace("中码;", "中码(160/64A);");
                        mySize = mySize.Replace("小码;", "小码(155/58A);");
                    }
                    else//美码 76,84,88,92,92,100,104
                    {
                        mySize = mySize.Replace("加加大码;", "加加大码(175/104A);");
                        mySize = mySize.Replace("加大码;", "加大码(170/100A);");
                        mySize = mySize.Replace("加小码;", "加小码(150/76A);");
                        mySize = mySize.Replace("大码;", "大码(165/92A);");
                        mySize = mySize.Replace("中码;", "中码(160/88A);");
                        mySize = mySize.Replace("小码;", "小码(155/84A);");
                    }
                }
                // Removes the ";" added above. item_props itself had no trailing separator after
                // the earlier trimming.
                item_props = mySize.Substring(0, mySize.Length - 1);
            }
            else
            {
                // For category 50009032 only "均码" gets a fixed length label, and no separator
                // handling is needed.
                mySize = mySize.Replace("均码", "均码 123CM");
                item_props = mySize;
            }



            #endregion
            #endregion
            // For category 50013618, property id 13729570 is added with the item's outer id as its
            // value, unless the brand text already contains "型号" or the id list already holds that
            // id.
            if (cid == 50013618 && !hasshow.Contains("型号"))
            {
                if (!brandStr.Contains("13729570"))
                {
                    brandStr += ",13729570";
                    brandStr2 = brandStr2 + "," + modItem.OuterId;
                }
            }
            //增加款级别属性
            string styleInfo = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomStyleProps(TBC2CLAZADASetting.UNION_MALL_ID, cid.ToString(), modItem.OuterId);
            // The custom style properties arrive as "ids|values". For the two listed categories
            // the ids join brandStr and the values join brandStr2, so the two lists stay in step.
            string[] styleInfoProps = styleInfo.Split('|');
            if (modItem.Cid == 50006846 || modItem.Cid == 50008882)
            {
                if (brandStr.Length > 0)
                    brandStr = brandStr + "," + styleInfoProps[0];
                else
                    brandStr += styleInfoProps[0];
                if (brandStr2.Length > 0)
                    brandStr2 = brandStr2 + "," + styleInfoProps[1];
                else
                    brandStr2 += styleInfoProps[1];
            }
            bool blUpdate;
            //旧的SKU都要先删除
            if (skus.Count > 0 && styleBrand != "KID")
            {
                // Apart from the KID brand, every SKU left after the deletion pass is passed to
                // SkuDel before the update, and each result is discarded.
                for (int i = 0; i < skus.Count; i++)
                {
                    String hSProperties = skus[i].Properties;
                    long hSQuantity = skus[i].Quantity;
                    String hSOuterId = skus[i].OuterId;
                    bool bFlag = false;
                    bFlag = SkuDel(modItem.NumIid, hSProperties, (int)(hSQuantity + 1), hSOuterId, ref skus, ref errmsg);

                }

            }
            // The item is updated with the merged properties, the four parallel SKU lists, the
            // custom property ids and values, and v2Properties. Its boolean result gates all of
            // the follow-up steps.
            blUpdate = ItemUpdate(modItem.NumIid, modItem.OuterId, title, price, stockQty, sku_prices, sku_outter_id, color_key
            , brandStr2, brandStr, item_props, newprice, description, ref errmsg, v2Properties);
            if (blUpdate)
            {
                //更新商品条形码
                ItemUpdateBarcode(outter_id);
                //更新Sku
                SkuImageUpdate(outter_id, ref errmsg);

                #region 库存缓存表数据(为了人工添款中类目调整类)
                // After a successful update, each inventory row is logged under the channel id
                // with its time stamp and on-hand quantity, marked "Y".
                foreach (UmSkun p in ws_skus)
                {
                    UnionMallBll.UMProductBLL.Instance.SaveInvyLog(TBC2CLAZADASetting.UNION_MALL_CHANNELID, p.SkunID, p.TimeStamp, int.Parse(p.Onhand.ToString()), "Y", "");
                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// 获取SKU的预扣库存数量
        /// </summary>
        private int GetSkuWithholdQty(string skuID)
        {
            // Stays 0 when the query fails, returns no SKUs, or has no SKU with exactly this outer
            // id. A zero therefore leaves on-hand stock unreduced.
            int iRet = 0;

            // Queries the SKUs by outer id with the listed fields. The first returned SKU whose
            // OuterId equals skuID supplies the withheld quantity.
            SkusCustomGetRequest req = new SkusCustomGetRequest();
            req.OuterId = skuID;
            req.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
            SkusCustomGetResponse resp = TaobaoClient.Instance.SyncClient.SkusCustomGetExecute2(req
                   , TBC2CLAZADASetting.UNION_MALL_NAME
                   );
            if (!resp.IsError && resp.Skus != null)
            {
                foreach (Sku d in resp.Skus)
                {
                    if (d.OuterId == skuID)
                    {
                        // The withheld quantity is converted through its string form into an int.
                        iRet = int.Parse(d.WithHoldQuantity.ToString());
                        break;
                    }
                }
            }
            else
                iRet = 0;
            return iRet;
        }
    }
}
