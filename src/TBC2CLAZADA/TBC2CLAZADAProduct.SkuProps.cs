/*
 * Pushes SKU data for a style to its Taobao items through the Top API client, and builds the SKU
 * lists used to add SKUs to an existing item. ItemUpdateBarcode finds the items for a style, joins
 * each item's SKU ids and outer ids, and sends the barcodes that UMProductBLL returns.
 * UpdateSkuQuantity maps a SKU code through split-style data, then resyncs the whole style,
 * updates one SKU quantity, or delists the item. AddSkuInExistsItemProp assigns inventory rows to
 * color and size property slots by their Status flags and returns parallel comma-joined lists.
 * Failures are gathered into an error message string and logged, and are mailed when the
 * SendEmailStat setting is Y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using UnionMallEntity;
using UnionMallBll;
using System.Collections;
using Top.Api.Domain;
using Top.Api.Request;
using System.Configuration;
using System.Windows.Forms;


namespace UnionMallSync.TBC2CLAZADA
{
    public partial class TBC2CLAZADAProduct : Handler, ISyncProduct
	{		
		#region 上款后的首次货品条形码上传
        /// <summary>
        /// 上款后的首次货品条形码上传
        /// </summary>
        /// <returns></returns>
        public UnionMallBll.MM.Request ItemUpdateBarcode(string styleID)
        {
            // Returned exactly as created. The caller learns the outcome only from the log and the
            // error mails.
            UnionMallBll.MM.Request urequest = new UnionMallBll.MM.Request();
            // Local accumulator that GetSearchItem may also append to. Each failure text is added
            // only when errmsg does not already contain it, so a message repeated across items is
            // recorded once.
            string errmsg = "";
            // The lookup runs before styleID is checked. A null result sends control to the "not
            // listed" branch at the end of the method.
            List<Top.Api.Domain.Item> searchItem = GetSearchItem(styleID, ref errmsg);
            // An empty styleID or a null search result both lead to the log-and-mail branch below.
            // An empty but non-null list skips all work without any message.
            if ((!string.IsNullOrEmpty(styleID)) && (searchItem != null))
            {
                if (searchItem.Count > 0)
                {
                    #region 循环Item
                    // The try/catch sits inside this loop, so a failure on one item is recorded
                    // and the next item is still processed.
                    foreach (var item in searchItem)
                    {
                        // skuOutIds and skuIds are built in the same loop, so the i-th outer id,
                        // the i-th SKU id and the i-th barcode returned for them all refer to the
                        // same SKU.
                        string skubarcode = "";
                         string skuOutIds = "";
                        string skuIds = "";
                        // When an item has no SKUs, both lists stay empty and the barcode request
                        // is still sent with empty SKU ids.
                        if (item.Skus != null)
                        {
                            foreach(var sk in item.Skus)
                            {
                                // Every id is followed by a comma. Two SKUs with outer ids A and B
                                // give "A,B,", and the string is passed on without trimming.
                                skuOutIds += sk.OuterId + ",";
                                skuIds += sk.SkuId + ",";
                            }
                        }
                        //获取规定每个SKU的内容
                        skubarcode = UMProductBLL.Instance.GetSkusBarcode(skuOutIds);
                        //执行ItemUpdateBarcode
                        ItemBarcodeUpdateRequest req = new ItemBarcodeUpdateRequest();
                        // Only the platform call and its error reporting are inside the try. The
                        // request object is created before it, so the catch can still read
                        // req.ItemId and req.SkuBarcodes for the mail.
                        try
                        {
                            string errorMsg = string.Empty;
                            req.ItemId = item.NumIid;
                            req.SkuIds = skuIds;
                            req.SkuBarcodes = skubarcode;
                            // Errors reported by the platform come back on the response and are
                            // checked through IsError. Thrown exceptions go to the catch below.
                            var itemupdate = TaobaoClient.Instance.SyncClient.ItemBarcodeUpdateExecute2(req, TBC2CLAZADASetting.UNION_MALL_NAME);
                            if (itemupdate.IsError)
                            {
                                Log("Taobao ItemUpdateBarcode error msg:" + itemupdate.ErrMsg + "; error code: "+ itemupdate.ErrCode,"F");
                                // When SubErrMsg is present, it is recorded in place of ErrMsg.
                                // Only one of the two texts is added per failure.
                                if (itemupdate.SubErrMsg != null)
                                {
                                    if (itemupdate.SubErrMsg != null && !errmsg.Contains(itemupdate.SubErrMsg)) errmsg += itemupdate.SubErrMsg + " ";
                                }
                                else
                                {
                                    if (!errmsg.Contains(itemupdate.ErrMsg)) errmsg += itemupdate.ErrMsg + " ";
                                }
                                // ConfigurationManager yields null for a missing key, so the mail
                                // is sent only when the setting exists and is exactly "Y".
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    // The mail body is HTML with </br> separators. It carries the
                                    // error texts, the style passed in, the item id, the barcode
                                    // string, and the current user and machine name.
                                    StringBuilder strerr = new StringBuilder();
                                    strerr.AppendLine("<span>TBC2C 调用ItemUpdateBarcode方法时出错:");
                                    strerr.AppendLine("</br>");
                                    strerr.AppendLine("出错信息: " + itemupdate.ErrMsg + " " + (itemupdate.SubErrMsg == null ? string.Empty : itemupdate.SubErrMsg));
                                    strerr.AppendLine("</br>");
                                    strerr.AppendLine("详细参数: ");
                                    strerr.AppendLine("</br>");
                                    strerr.AppendLine("商品Sku= " + styleID);
                                    strerr.AppendLine("</br>");
                                    strerr.AppendLine("商品Iid= " + req.ItemId);
                                    strerr.AppendLine("</br>");
                                    strerr.AppendLine("商品Desc: " + req.SkuBarcodes);
                                    strerr.AppendLine("</br>");
                                    strerr.AppendLine("操作人: " + Environment.UserName);
                                    strerr.AppendLine("</br>");
                                    strerr.AppendLine("操作机号: " + Environment.MachineName);
                                    strerr.AppendLine("</br>");
                                    strerr.AppendLine("</span>");
                                    // Sender, recipients and copy lists come from
                                    // Tools.GetEmailRole for this mall, using the role codes F, T
                                    // and C.
                                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateBarcode方法时出错", strerr.ToString());
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            // Every caught exception is recorded first, whichever branch follows.
                            if (!errmsg.Contains(e.Message)) errmsg += e.Message + " ";
                            // This matches the Chinese wording of the .NET null-reference message.
                            // Other exception types, and the same exception under another UI
                            // language, go to the else branch instead.
                            if (e.Message.Contains("未将对象引用设置到对象的实例"))
                            {
                                // Blocks the calling thread for 30 seconds before a single retry.
                                Thread.Sleep(30000);
                                // If the retry throws again, the exception is recorded and the
                                // remaining items in searchItem are still processed.
                                try
                                {
                                // The retry reuses the same req, so the item id, SKU ids and
                                // barcodes are identical to the first attempt.
                                var itemupdate = TaobaoClient.Instance.SyncClient.ItemBarcodeUpdateExecute2(req, TBC2CLAZADASetting.UNION_MALL_NAME);
                                if (itemupdate.IsError)
                                {
                                    Log("Taobao ItemUpdateBarcode error msg:" + itemupdate.ErrMsg + "; error code: " + itemupdate.ErrCode, "F");
                                    // Only SubErrMsg is recorded on a failed retry. When it is
                                    // null, the failure appears only in the log line and the
                                    // optional mail.
                                    if (itemupdate.SubErrMsg != null)
                                    {
                                        if (!errmsg.Contains(itemupdate.SubErrMsg)) errmsg += itemupdate.SubErrMsg + " ";
                                    }
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder strerr = new StringBuilder();
                                        strerr.AppendLine("<span>TBC2C 调用ItemUpdateBarcode方法时出错:");
                                        strerr.AppendLine("</br>");
                                        strerr.AppendLine("出错信息: " + itemupdate.ErrMsg + " " + (itemupdate.SubErrMsg == null ? string.Empty : itemupdate.SubErrMsg));
                                        strerr.AppendLine("</br>");
                                        strerr.AppendLine("详细参数: ");
                                        strerr.AppendLine("</br>");
                                        strerr.AppendLine("商品Sku= " + styleID);
                                        strerr.AppendLine("</br>");
                                        strerr.AppendLine("商品Iid= " + req.ItemId);
                                        strerr.AppendLine("</br>");
                                        strerr.AppendLine("商品Desc: " + req.SkuBarcodes);
                                        strerr.AppendLine("</br>");
                                        strerr.AppendLine("操作人: " + Environment.UserName);
                                        strerr.AppendLine("</br>");
                                        strerr.AppendLine("操作机号: " + Environment.MachineName);
                                        strerr.AppendLine("</br>");
                                        strerr.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateBarcode方法时出错", strerr.ToString());
                                    }
                                }
                                }
                                catch (Exception retryEx)
                                {
                                    if (!errmsg.Contains(retryEx.Message)) errmsg += retryEx.Message + " ";
                                }
                            }
                            else
                            {
                                // Any exception other than the null-reference case is mailed
                                // unconditionally, without checking SendEmailStat.
                                StringBuilder strerr = new StringBuilder();
                                strerr.AppendLine("<span>TBC2C 调用ItemUpdateBarcode方法时出错:");
                                strerr.AppendLine("</br>");
                                strerr.AppendLine("出错信息: "+ e.Message);
                                strerr.AppendLine("</br>");
                                strerr.AppendLine("详细参数: ");
                                strerr.AppendLine("</br>");
                                strerr.AppendLine("商品Sku= " + styleID);
                                strerr.AppendLine("</br>");
                                strerr.AppendLine("商品Iid= " + req.ItemId);
                                strerr.AppendLine("</br>");
                                strerr.AppendLine("商品Desc: " + req.SkuBarcodes);
                                strerr.AppendLine("</br>");
                                strerr.AppendLine("操作人: "+ Environment.UserName);
                                strerr.AppendLine("</br>");
                                strerr.AppendLine("操作机号: " + Environment.MachineName);
                                strerr.AppendLine("</br>");
                                strerr.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateBarcode方法时出错", strerr.ToString());
                            }
                        }
                    }
                    #endregion
                }
            }
            else
            {
                // The log entry and the mail say the style is not listed on this mall. Both are
                // sent regardless of SendEmailStat.
                Log(styleID + "在" + TBC2CLAZADASetting.UNION_MALL_NAME + "没有上款", "F");
                ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateBarcode方法时出错", styleID + "在" + TBC2CLAZADASetting.UNION_MALL_NAME + "没有上款");
            }
            return urequest;
        }

        #endregion
		
		#region 条目转换
        /// <summary>
        /// 条目转换
        /// </summary>
        /// <param name="style"></param>
        /// <param name="cid"></param>
        /// <param name="price"></param>
        /// <returns></returns>
        public IDictionary AddSkuInExistsItemProp(string style, long cid, string price)
        {
            // props starts empty and is built up later in the method. Pieces matching a slot's PID
            // are removed from it, custom color and size pairs are appended, and then product
            // properties are merged in.
            string props = "";//设置默认属性名
            // skuQutys, skuPrices, skuProps and skuOutIds receive exactly one entry per SKU in the
            // same loop. Index i of each list therefore describes the same SKU.
            string skuQutys = string.Empty;
            string skuPrices = string.Empty;
            string skuProps = string.Empty;
            // newProps stays empty and is passed only to Tools.getSizeId during size matching.
            string newProps = "";
            string skuOutIds = "";
            // inputCustomCpv collects pid:vid pairs, and inputStr collects pid:vid:name entries
            // for values that carry custom names.
            string inputCustomCpv = string.Empty;
            string inputStr = string.Empty;
            //获取增加的条目规范属性集
            string[] arrDelProps = props.Split(';');
            //获取每个色码的库存数量
            string pstyle_brand = UMProductBLL.Instance.GetStyleBrand(style);
            // Inventory rows of the style for this mall. This list drives both slot assignment and
            // stock lookup.
            List<UmSkun> wholeSkuns = UMProductBLL.Instance.GetStyleWSInvy(style, TBC2CLAZADASetting.UNION_MALL_ID, 3);
            // Slot lists for the category. A slot with Status N or U can still be claimed, a
            // claimed slot becomes Y, and U also marks a slot matched against props.
            List<IDS> colorIDS = normalColrIDS(cid.ToString());
            List<IDS> sizeIDS = normalSizeIDS(cid.ToString());
            foreach (string arrstr in arrDelProps)
            {
                foreach (IDS colrIDS in colorIDS)
                {
                    // A property piece marks a slot U only when it contains both the slot's PID
                    // and its VID as substrings. The break stops one piece from marking more than
                    // one slot.
                    if (arrstr.Contains(colrIDS.ColrPID) && arrstr.Contains(colrIDS.ColrVID))
                    {
                        colrIDS.Status = "U";
                        break;
                    }
                }
                foreach (IDS szeIDS in sizeIDS)
                {
                    if (arrstr.Contains(szeIDS.SizePID) && arrstr.Contains(szeIDS.SizeVID))
                    {
                        szeIDS.Status = "U";
                        break;
                    }
                }
            }
            // StatusSort sets the order in which color slots are handed out below, so it decides
            // which free slot each color receives.
            colorIDS.Sort(new StatusSort());
            // Color-level rows derived from the inventory by GetStyleColr. The first pass below
            // gives each of them a color slot.
            List<UmSkun> skunColr = UMProductBLL.Instance.GetStyleColr(wholeSkuns);
            //如果类目为休闲鞋
            if (cid == 50009032)
            {
                // For category 50009032, every inventory row is used. Each color-size pair then
                // takes its own color slot, with the size stored in that slot as well.
                skunColr = wholeSkuns;
            }
            // onhandSort decides which rows are placed first. When there are fewer free slots than
            // rows, the rows at the end get no slot and later produce no SKU.
            skunColr.Sort(new onhandSort());
            foreach (UmSkun sk in skunColr)
            {
                // bl becomes true when some slot already holds this row, so the row is not placed
                // twice.
                bool bl = false;
                bool blg = false;
                foreach (IDS ids in colorIDS)
                {
                    //如果类目为休闲鞋
                    if (cid == 50009032)
                    {
                        if (ids.ColrID == sk.ColorID && ids.SizeID == sk.SizeID)
                        {
                            bl = true;
                        }
                    }
                    else
                    {
                        // Outside category 50009032, a row counts as placed when a slot has the
                        // same color id and style id.
                        if (ids.ColrID == sk.ColorID && ids.StyleID == sk.StyleID)
                        {
                            bl = true;
                        }
                    }
                }
                if (!bl)
                {
                    foreach (IDS ids in colorIDS)
                    {
                        // The first slot whose Status is N or U is claimed. A U slot is
                        // overwritten with this row's color and becomes Y.
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            //如果类目为休闲鞋
                            if (cid == 50009032)
                            {
                                ids.ColrID = sk.ColorID;
                                // Color name and size name are joined with no separator. For
                                // example, "Red" and "M" give "RedM".
                                ids.ColrName = sk.ColorName + sk.SizeName;
                                ids.Status = "Y";
                                ids.StyleID = sk.StyleID;
                                ids.SizeID = sk.SizeID;
                            }
                            else
                            {
                                ids.ColrID = sk.ColorID;
                                ids.ColrName = sk.ColorName;
                                ids.Status = "Y";
                                ids.StyleID = sk.StyleID;
                            }
                            // The break limits each row to one slot.
                            break;
                        }
                    }
                }
            }
            // skunSize refers to the same list object as wholeSkuns. Sorting it also reorders
            // wholeSkuns for the stock lookups further down.
            List<UmSkun> skunSize = wholeSkuns;
            skunSize.Sort(new sizeSort());
            // Second pass over every inventory row. A color that has no slot yet gets one, matched
            // on color id only, and each row's size is then placed in a size slot.
            foreach (UmSkun sk in skunSize)
            {
                bool bl = false;
                bool bls = false;
                foreach (IDS ids in colorIDS)
                {
                    if (ids.ColrID == sk.ColorID)
                    {
                        bl = true;
                    }
                }
                if (!bl)
                {
                    foreach (IDS ids in colorIDS)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            // This pass sets only the color id and name. The slot's StyleID keeps
                            // its previous value, which the SKU id built later still uses.
                            ids.ColrID = sk.ColorID;
                            ids.ColrName = sk.ColorName;
                            ids.Status = "Y";
                            break;
                        }
                    }
                }
                foreach (IDS ids in sizeIDS)
                {
                    /*如果码ID相同或者适宜UmSizeMap转换获取的AIID相同*/
                    if (ids.SizeID == sk.SizeID || Tools.Instance.getSizeId(newProps, ids.SizeName) == sk.SizeID)
                    {
                        // A size matched by id or through getSizeId claims a free slot. If the
                        // matching slot is already filled, the size still counts as placed and is
                        // not added again.
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.SizeID = sk.SizeID;
                            ids.SizeName = sk.SizeName;
                            ids.Status = "Y";
                            bls = true;
                            break;
                        }
                        else
                        {
                            bls = true;
                            break;
                        }
                    }
                }
                // No slot matched this size. It goes to the KID fallback first and then to the
                // first free slot.
                if (!bls)
                {
                    #region KID切割SizeName处理
                    // The trimmed-name matching applies only to brand KID and only outside the
                    // five listed categories.
                    if (pstyle_brand == "KID" && cid != 50024824 && cid != 50006584 && cid != 50006993
                        && cid != 50006217 && cid != 50006998)
                    {
                        foreach (IDS ids in sizeIDS)
                        {
                            // The slot name is compared with the first three characters of the
                            // size name. "110/56" is compared as "110", while names shorter than
                            // three characters are compared whole.
                            if (ids.SizeName == (sk.SizeName.Length >= 3 ? sk.SizeName.Substring(0, 3) : sk.SizeName))
                            {
                                if (ids.Status == "N" || ids.Status == "U")
                                {
                                    ids.SizeID = sk.SizeID;
                                    ids.SizeName = sk.SizeName;
                                    ids.Status = "Y";
                                    bls = true;
                                    break;
                                }
                            }
                        }
                    }
                    #endregion

                    // Final fallback: the first free slot takes the size. When no slot is free,
                    // the size is left out and none of its SKUs is built.
                    if (!bls)
                    {
                        foreach (IDS ids in sizeIDS)
                        {
                            if (ids.Status == "N" || ids.Status == "U")
                            {
                                ids.SizeID = sk.SizeID;
                                ids.SizeName = sk.SizeName;
                                ids.Status = "Y";
                                break;
                            }
                        }
                    }
                }
            }

            #region 编写规格属性串

            //编织销售属性串
            ArrayList ar = new ArrayList();
            //两个都不等于0，则表示有颜色和码属性
            foreach (IDS ids in colorIDS)
            {
                // Pairs each U color with every Y or U size. The next loop pairs each U size with
                // every Y or U color.
                if (ids.Status == "U" && sizeIDS.Count != 0)
                {
                    foreach (IDS szeIds in sizeIDS)
                    {
                        if (szeIds.Status == "Y" || szeIds.Status == "U")
                            ar.Add(ids.ColrPID + ":" + ids.ColrVID + ";" + szeIds.SizePID + ":" + szeIds.SizeVID);
                    }
                }
            }

            //只有码属性，尺码为裸体表示没码没颜色，所谓的均码
            foreach (IDS szeIds in sizeIDS)
            {
                if (szeIds.Status == "U")
                {
                    foreach (IDS ids in colorIDS)
                    {
                        if (ids.Status == "Y" || ids.Status == "U")
                            ar.Add(ids.ColrPID + ":" + ids.ColrVID + ";" + szeIds.SizePID + ":" + szeIds.SizeVID);
                    }
                }
            }

            //如果两个都为零,有可能是配件，无名鞋
            if (sizeIDS.Count == 0 && (cid == 50009032 || cid == 50007003 || cid == 50009047))
            {
                foreach (IDS ids in colorIDS)
                {
                    if (ids.Status == "U")
                    {
                        ar.Add(ids.ColrPID + ":" + ids.ColrVID);
                    }
                }
            }
            #endregion

            #region 编写规格值（自定义输入型）串

            #region 修改计数器，超过20款不新建值
            //修改计数器，超过20款不新建值
            int count = 0;
            #endregion
            // Collects a color pid:vid with a fixed third part for category 50000671 only.
            string suitProps = string.Empty;
            foreach (IDS colorids in colorIDS)
            {
                if (colorids.Status == "Y")
                {
                    // count starts at 0 and the test is <= 20, so up to 21 Y colors (counts 0 to
                    // 20) get custom values. The counter keeps rising after that.
                    if (count <= 20)
                    {
                        inputStr = inputStr + colorids.ColrPID + ":" + colorids.ColrVID + ":" + colorids.ColrID + "  " + colorids.ColrName + ";";
                        inputCustomCpv += colorids.ColrPID + ":" + colorids.ColrVID + ";";
                        //商务服特列
                        if (cid == 50000671)
                        {
                            // Each color adds one entry with the fixed value 28320 appended.
                            suitProps += colorids.ColrPID + ":" + colorids.ColrVID + ":28320;";
                        }
                    }
                    count++;
                }
                // Removes from props every piece containing this color's PID, both the form
                // followed by ";" and the bare form, so the custom pairs added later take their
                // place.
                for (int c = 0; c < arrDelProps.Length; c++)
                {
                    if (arrDelProps[c].Contains(colorids.ColrPID))
                    {
                        props = props.Replace(arrDelProps[c] + ";", "");
                        props = props.Replace(arrDelProps[c], "");
                    }
                }
            }
            foreach (IDS sizeids in sizeIDS)
            {
                if (sizeids.Status == "Y")
                {
                    inputStr = inputStr + sizeids.SizePID + ":" + sizeids.SizeVID + ":" + sizeids.SizeName + ";";
                    inputCustomCpv += sizeids.SizePID + ":" + sizeids.SizeVID + ";";
                }
                for (int c = 0; c < arrDelProps.Length; c++)
                {
                    // Same removal for size PIDs. Each Y size also adds its pid:vid and name in
                    // the lines just above.
                    if (arrDelProps[c].Contains(sizeids.SizePID))
                    {
                        props = props.Replace(arrDelProps[c] + ";", "");
                        props = props.Replace(arrDelProps[c], "");
                    }
                }
            }
            //TEST商务服-童装加《适合年龄》这个ProPV
            if (cid == 50006993)
            {
                // Category 50006993 always gets this fixed pair. It matches the pair appended to
                // each SKU property below.
                inputStr += "20017:7661002:4-8岁;";
                inputCustomCpv += "20017:7661002;";
            }
            #endregion

            #region 修改计数器，超过20款取消sku库存这个值的设置
            // The counter is reset, so the SKU lists are also limited to 21 Y colors.
            count = 0;
            #endregion
            foreach (IDS ids in colorIDS)
            {
                if (ids.Status == "Y")
                {
                    if (count <= 20)
                    {
                        // With size slots, one SKU is built per Y color and Y size. For example, 2
                        // colors and 3 sizes give 6 entries in each list.
                        if (sizeIDS.Count > 0)
                        {
                            foreach (IDS szeIds in sizeIDS)
                            {
                                if (szeIds.Status == "Y")
                                {
                                    string skuid;
                                    //售罄时应该显示0
                                    string instk = "0";

                                    //278147C22513F
                                    skuid = ids.StyleID + ids.ColrID + szeIds.SizeID;
                                    //商务服特列 --非必要特例
                                    if (cid == 50006993)
                                    {
                                        // For category 50006993, each SKU's property string also
                                        // carries the fixed pair 20017:7661002, the same pair
                                        // added to inputStr above.
                                        skuProps = skuProps + ids.ColrPID + ":" + ids.ColrVID + ";" + szeIds.SizePID + ":" + szeIds.SizeVID + ";20017:7661002,";
                                    }
                                    else
                                    {
                                        skuProps = skuProps + ids.ColrPID + ":" + ids.ColrVID + ";" + szeIds.SizePID + ":" + szeIds.SizeVID + ",";
                                    }
                                    foreach (UmSkun sk in wholeSkuns)
                                    {
                                        if (skuid == sk.SkunID)
                                        {
                                            // Reserved quantity is subtracted from stock and the
                                            // result is held at zero or above. Onhand 10 with 3
                                            // withheld gives 7, while onhand 5 with 8 withheld
                                            // gives 0.
                                            int withholdQty = this.GetSkuWithholdQty(skuid);
                                            int tempQty = int.Parse(sk.Onhand.ToString()) - withholdQty < 0 ? 0 : int.Parse(sk.Onhand.ToString()) - withholdQty;
                                            instk = tempQty.ToString();
                                            break;
                                        }
                                    }
                                    // instk stays "0" when no inventory row has this SKU id, so
                                    // the SKU is still listed with zero stock.
                                    skuQutys = skuQutys + instk + ",";
                                    skuPrices = skuPrices + price + ",";
                                    skuOutIds = skuOutIds + skuid + ",";
                                }
                            }
                        }
                        else
                        {
                            // Without size slots, one SKU is built per Y color. The id starts from
                            // the style argument instead of the slot's StyleID.
                            string skuid;
                            string instk = "0";
                            //如果类目为休闲鞋
                            if (cid == 50009032)
                            {
                                //278147C22513F
                                skuid = style + ids.ColrID + ids.SizeID;
                                // Only the color pair goes into skuProps, and the size id, if any,
                                // lives in the color slot itself. In this path onhand is used as
                                // is.
                                skuProps = skuProps + ids.ColrPID + ":" + ids.ColrVID + ",";
                                foreach (UmSkun sk in wholeSkuns)
                                {
                                    if (skuid == sk.SkunID)
                                    {
                                        skuid = sk.SkunID;
                                        instk = sk.Onhand.ToString();
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                //278147C22513F
                                skuid = style + ids.ColrID;
                                // The skuid here is style plus color, and the full id of the first
                                // matching inventory row replaces it.
                                skuProps = skuProps + ids.ColrPID + ":" + ids.ColrVID + ",";
                                foreach (UmSkun sk in wholeSkuns)
                                {
                                    // Compares the first 13 characters of each inventory SKU id
                                    // with style plus color. The first row of that color therefore
                                    // supplies both the outer id and the quantity.
                                    if (skuid == sk.SkunID.Substring(0, 13))
                                    {
                                        skuid = sk.SkunID;
                                        instk = sk.Onhand.ToString();
                                        break;
                                    }
                                }
                            }


                            skuQutys = skuQutys + instk + ",";
                            skuPrices = skuPrices + price + ",";
                            skuOutIds = skuOutIds + skuid + ",";
                        }
                        // Incremented only inside the count <= 20 block, so this loop stops
                        // building SKUs after 21 colors.
                        count++;
                    }
                }
            }
            //清除inputStr中多于的分号
            if (inputStr.EndsWith(";")) inputStr = inputStr.Substring(0, inputStr.Length - 1);
            // Trailing separators are removed so the lists split cleanly. For example, "5,0,"
            // becomes "5,0".
            if (inputCustomCpv.EndsWith(";")) inputCustomCpv = inputCustomCpv.Substring(0, inputCustomCpv.Length - 1);
            if (skuQutys.EndsWith(",")) skuQutys = skuQutys.Substring(0, skuQutys.Length - 1);
            if (skuPrices.EndsWith(",")) skuPrices = skuPrices.Substring(0, skuPrices.Length - 1);
            if (skuOutIds.EndsWith(",")) skuOutIds = skuOutIds.Substring(0, skuOutIds.Length - 1);
            if (skuProps.EndsWith(",")) skuProps = skuProps.Substring(0, skuProps.Length - 1);


            #region 正常数据下的修改上下页
            // The custom color and size pairs are appended to props with exactly one ";" between
            // the two parts.
            if (props.EndsWith(";"))
                props += inputCustomCpv;//如果以;结尾，那么直接增加款的颜色属性值
            else
            {
                props += ";" + inputCustomCpv;
            }
            #endregion

            #region 补属性
            // Product properties come as "pid:vid;pid:vid". A pid missing from props is appended.
            // A pid present with a different value has its props piece replaced. For example,
            // props "11:22" with "11:33" becomes "11:33", and then "44:55" gives "11:33;44:55".
            string ss = UMPropertyBLL.Instance.GetProductProps(TBC2CLAZADASetting.UNION_MALL_ID, style);
            string[] f = ss.Split(';');
            foreach (string ff in f)
            {
                // The split comes before the empty check. Empty pieces, such as the one left by a
                // trailing ";", are skipped.
                string[] sss = ff.Split(':');
                if (string.IsNullOrEmpty(ff))
                {
                    continue;
                }
                if (!props.Contains(sss[0]))
                {
                    props += ";" + ff;
                }
                else
                {
                    // The checks are substring tests on the whole props string. The replace swaps
                    // every piece containing the pid for the new pid:vid piece.
                    if (props.Contains(sss[0]) && !props.Contains(sss[1]))
                    {
                        string[] fff = props.Split(';');
                        foreach (string f1 in fff)
                        {
                            if (f1.Contains(sss[0]))
                            {
                                props = props.Replace(f1, ff);
                            }
                        }
                    }
                }
            }
            #endregion

            #region 尺码描述内容转换
            // Outside category 50009032, the gender check and the place code together choose one
            // of four tables of size labels to append to the size names in inputStr.
            int istylegender, istyleplace = 0;
            if (cid != 50009032)
            {
                // The checks use only the first 11 characters of the style. A false gender check
                // gives 0 and selects the first pair of tables.
                if (!Tools.Instance.CheckStyleGender(style.Substring(0, 11)))
                    istylegender = 0;
                else
                    istylegender = 1;
                //检验货品来货地
                istyleplace = Tools.Instance.CheckStylePlace(style.Substring(0, 11));
                if (istylegender == 0)
                {
                    // With gender 0, place codes 30 and 40 share one table. With gender 1, only
                    // code 30 gets its own table.
                    if (istyleplace == 30 || istyleplace == 40)
                    {
                        // Order matters because the short names are suffixes of the long ones.
                        // Replacing "大码;" first would also change "加加大码;" and "加大码;". Once a long
                        // name gains its "(...);" suffix, it no longer ends in "大码;", so later
                        // replacements skip it. The same holds for "加小码;" before "小码;".
                        inputStr = inputStr.Replace("加加大码;", "加加大码(180/94A);");
                        inputStr = inputStr.Replace("加大码;", "加大码(180/90A);");
                        inputStr = inputStr.Replace("加小码;", "加小码(160/70A);");
                        inputStr = inputStr.Replace("大码;", "大码(175/84A);");
                        inputStr = inputStr.Replace("中码;", "中码(170/80A);");
                        inputStr = inputStr.Replace("小码;", "小码(165/74A);");
                    }
                    else
                    {
                        inputStr = inputStr.Replace("加加大码;", "加加大码(180/112A);");
                        inputStr = inputStr.Replace("加大码;", "加大码(180/104A);");
                        inputStr = inputStr.Replace("加小码;", "加小码(160/84A);");
                        inputStr = inputStr.Replace("大码;", "大码(175/100A);");
                        inputStr = inputStr.Replace("中码;", "中码(170/96A);");
                        inputStr = inputStr.Replace("小码;", "小码(165/92A);");
                    }
                }
                else
                {
                    if (istyleplace == 30)
                    {
                        inputStr = inputStr.Replace("加加大码;", "加加大码(175/80A);");
                        inputStr = inputStr.Replace("加大码;", "加大码(170/74A);");
                        inputStr = inputStr.Replace("加小码;", "加小码(150/56A);");
                        inputStr = inputStr.Replace("大码;", "大码(165/68A);");
                        inputStr = inputStr.Replace("中码;", "中码(160/64A);");
                        inputStr = inputStr.Replace("小码;", "小码(155/58A);");
                    }
                    else
                    {
                        inputStr = inputStr.Replace("加加大码;", "加加大码(175/104A);");
                        inputStr = inputStr.Replace("加大码;", "加大码(170/100A);");
                        inputStr = inputStr.Replace("加小码;", "加小码(150/76A);");
                        inputStr = inputStr.Replace("大码;", "大码(165/92A);");
                        inputStr = inputStr.Replace("中码;", "中码(160/88A);");
                        inputStr = inputStr.Replace("小码;", "小码(155/84A);");
                    }
                }
            }
            else
            {
                // Category 50009032 changes only this one size label.
                inputStr = inputStr.Replace("均码", "均码 123CM");
            }
            #endregion

            // Only these four lists are returned. They all have one comma-separated entry per SKU,
            // in the same order.
            IDictionary idc = new Hashtable();
            idc.Add("skuQutys", skuQutys);
            idc.Add("skuPrices", skuPrices);
            idc.Add("skuProps", skuProps);
            idc.Add("outids", skuOutIds);
            return idc;
        }
        #endregion

        #region lastskuupdate
        /// <summary>
        /// 修改最后一个sku的数量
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
            // One request is sent, so ok ends at 0 or 1. The method returns true only when the
            // platform accepts the update.
            int ok = 0;
            int error = 0;
            string lastprops = string.Empty;
            string lastprice = string.Empty;
            string lastouterid = string.Empty;
            // Takes the first SKU that is not the given outer id and has quantity 0, and reuses
            // its properties, price and outer id. The request therefore changes only that SKU's
            // quantity to num. If no SKU qualifies, all three fields stay empty strings.
            foreach (var lastsku in skus)
            {
                if (lastsku.OuterId != sku && lastsku.Quantity == 0)
                {
                    lastprops = lastsku.Properties;
                    lastprice = lastsku.Price;
                    lastouterid = lastsku.OuterId;
                    break;
                }

            }

            ItemSkuUpdateRequest req = new ItemSkuUpdateRequest();
            req.NumIid = iid;
            req.OuterId = lastouterid;
            req.Quantity = num;
            req.Properties = lastprops;
            req.Price = lastprice;

            try
            {
                // This overload passes the endpoint, app key, secret and session explicitly, all
                // taken from TBC2CLAZADASetting.
                var result = TaobaoClient.Instance.SyncClient.ItemSkuUpdateExecute(req, TBC2CLAZADASetting.UNION_MALL_NAME, TBC2CLAZADASetting.TOP_INTERFACE_URL,
                   TBC2CLAZADASetting.APP_KEY, TBC2CLAZADASetting.APP_SERCET, TBC2CLAZADASetting.TOP_SESSION);
                if (result.IsError)
                {
                    if (result.SubErrMsg != null && !errmsg.Contains(result.SubErrMsg)) errmsg += result.SubErrMsg + " ";
                    // error is 0 on the only pass, so sending the mail depends only on
                    // SendEmailStat.
                    if (error == 0 && ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder strerr = new StringBuilder();
                        strerr.AppendLine("<span>TBC2C 运行LastSkuUpdate时出错:");
                        strerr.AppendLine("</br>");
                        strerr.AppendLine("出错信息:" + result.SubErrMsg);
                        strerr.AppendLine("</br>");
                        strerr.AppendLine("详细参数: ");
                        strerr.AppendLine("</br>");
                        // The first 11 characters of the first SKU's outer id stand as the style
                        // code in the mail.
                        strerr.AppendLine("商品SKU= " + skus[0].OuterId.Substring(0, 11));
                        strerr.AppendLine("</br>");
                        strerr.AppendLine("商品IID= " + req.NumIid);
                        strerr.AppendLine("</br>");
                        // When the platform sub-message contains this fixed text, the mail adds a
                        // tip line about the remaining stock total.
                        if (result.SubErrMsg.Contains("宝贝含有销售属性，不能直接修改商品数量"))
                        {
                            strerr.AppendLine("TIPS: 运行SkuDel方法删除Skun后,该款式其他Skuns的总库存之和为0，上架数量不能少于0");
                            strerr.AppendLine("</br>");
                        }
                        strerr.AppendLine("操作人:" + Environment.UserName);
                        strerr.AppendLine("</br>");
                        strerr.AppendLine("操作机号:" + Environment.MachineName);
                        strerr.AppendLine("</br>");
                        strerr.AppendLine("</span>");
                        error++;
                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行LastSkuUpdate时出错", strerr.ToString());
                    }
                }
                else
                    ok++;


            }
            catch (System.Exception e)
            {
                // An exception is recorded, optionally mailed, and ends the method with false.
                if (!errmsg.Contains(e.Message)) errmsg += e.Message + " ";
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder strerr = new StringBuilder();
                    strerr.AppendLine("<span>TBC2C 运行LastSkuUpdate时出错:");
                    strerr.AppendLine("</br>");
                    strerr.AppendLine("出错信息:" + e.Message);
                    strerr.AppendLine("</br>");
                    strerr.AppendLine("详细参数: ");
                    strerr.AppendLine("</br>");
                    strerr.AppendLine("商品SKU= " + skus[0].OuterId.Substring(0, 11));
                    strerr.AppendLine("</br>");
                    strerr.AppendLine("商品IID= " + req.NumIid);
                    strerr.AppendLine("</br>");
                    strerr.AppendLine("操作人:" + Environment.UserName);
                    strerr.AppendLine("</br>");
                    strerr.AppendLine("操作机号:" + Environment.MachineName);
                    strerr.AppendLine("</br>");
                    strerr.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CLAZADASetting.UNION_MALL_ID, "C"), "TBC2C 运行LastSkuUpdate时出错", strerr.ToString());
                }
                return false;
            }

            if (ok != 0)
                return true;
            else
                return false;
        }
        #endregion

        #region 更新款库存
        /// <summary>
        /// 更新款库存
        /// </summary>
        /// <param name="skunID"></param>
        /// <param name="errmsg"></param>
        public void UpdateSkuQuantity(string skunID, ref string errmsg)
        {
            // The code reads skunID by position: characters 0-10 are the style, 11-12 the color
            // and 13-14 the size. The id must therefore be at least 15 characters long.
            string FindStyle = skunID.Substring(0, 11);
            string style = string.Empty;
            string inputStyle = string.Empty;
            string actualStyle = string.Empty;
            string useStyle = string.Empty;
            // Split-style data for this style code, or null when the style is not split. In that
            // case the code itself is the actual style.
            IDictionary idc = UMProductBLL.Instance.GetSplitStyleProperty(TBC2CLAZADASetting.UNION_MALL_ID, FindStyle);
            if (idc != null)
            {
                style = FindStyle;
                actualStyle = (string)idc["sourcestyle"];
                inputStyle = ((string)idc["fakestyle"]).Trim();
                List<SplitColr> listColr = (List<SplitColr>)idc["colors"];
                foreach (SplitColr sc in listColr)
                {
                    // When a split entry matches this style and color, skunID is rebuilt. Its fake
                    // style and color are used when the fake style is non-empty, otherwise its
                    // source style and color, followed by the original size part.
                    if (sc.SplitStyle == skunID.Substring(0, 11) && sc.SplitColor == skunID.Substring(11, 2))
                    {
                        skunID = (string.IsNullOrEmpty(sc.FakeStyle)? sc.SourceStyle : sc.FakeStyle) + (string.IsNullOrEmpty(sc.FakeStyle) ? sc.SourceColor : sc.FakeColor) + skunID.Substring(13, 2);
                        break;
                    }
                }
            }
            else
            {
                actualStyle = FindStyle;
            }
            useStyle = string.IsNullOrEmpty(inputStyle) ? actualStyle : inputStyle;
            // The items are searched by the original 11-character code, not by the rebuilt skunID.
            List<Top.Api.Domain.Item> searchItem = GetSearchItem(FindStyle, ref errmsg);
            if ((!string.IsNullOrEmpty(FindStyle)) && (searchItem != null))
            {
                if (searchItem.Count > 0)
                {
                    #region 循环Item
                    foreach (var item in searchItem)
                    {
                        #region props解析
                        // FindStyle is replaced by the item's outer id, so the delisting check and
                        // the inventory reads use the platform's code.
                        FindStyle = item.OuterId;
                        List<Top.Api.Domain.Sku> skus = item.Skus;
                        long iid = item.NumIid;
                        #endregion
                        // A style marked Delisting that is not in stock is delisted. The break
                        // also stops any remaining items from being processed.
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TBC2CLAZADASetting.UNION_MALL_ID, FindStyle, "Delisting") && item.ApproveStatus != "instock")
                        {
                            itemDelisting(item.NumIid, FindStyle, ref errmsg); break;
                        }
                        string itemAllotStatus = item.ApproveStatus;
                        List<UmSkun> wholeSkuns = UMProductBLL.Instance.GetStyleWSInvy(FindStyle, TBC2CLAZADASetting.UNION_MALL_ID, 3);
                        if (wholeSkuns.Count > 0)
                        {
                            // An in-stock item, or one without SKUs, gets a full style inventory
                            // resync through updateSkuInvy instead of a single SKU update.
                            if (itemAllotStatus == "instock" || item.Skus == null || item.Skus.Count == 0)
                            {
                                updateSkuInvy(FindStyle, ref errmsg);
                            }
                            else
                            {
                                bool b = false;
                                foreach (UmSkun sk in wholeSkuns)
                                {
                                    // The match uses the possibly rebuilt skunID. When found, its
                                    // onhand and timestamp are sent.
                                    if (sk.SkunID == skunID)
                                    {
                                        SkuQuantityUpdate(iid, skunID, sk.Onhand, sk.TimeStamp, ref errmsg, 1);
                                        b = true;
                                        break;
                                    }
                                }
                                if (!b)
                                {
                                    // No inventory row for the SKU sends quantity 0 with
                                    // Guid.Empty as the timestamp.
                                    SkuQuantityUpdate(iid, skunID, 0, Guid.Empty, ref errmsg, 1);
                                }
                            }
                        }
                        else
                        {
                            #region 容错处理
                            // An empty inventory read is retried once after 5 seconds. The item is
                            // delisted only when it is on sale and the second read is also empty.
                            Thread.Sleep(5000);
                            wholeSkuns = UMProductBLL.Instance.GetStyleWSInvy(FindStyle, TBC2CLAZADASetting.UNION_MALL_ID, 3);
                            if (itemAllotStatus == "onsale" && wholeSkuns.Count == 0)
                            {
                                Log("延迟5秒后,连续2次获取库存均为0,所以执行下架操作");
                                itemDelisting(iid, FindStyle, ref errmsg);
                            }
                            #endregion
                        }
                    }
                    #endregion
                }
                else
                {
                    #region 记录没有查询到的款
                    // No matching items: the style is recorded through Tools.InsertUnexeh under
                    // these fixed tags. FindStyle still holds the searched code here, because the
                    // loop never ran.
                    Tools.Instance.InsertUnexeh(TBC2CLAZADASetting.UNION_MALL_ID, "Product", "UpdateOnhand", FindStyle.Substring(0, 11));
                    #endregion
                }
            }
            else
            {
                // Reached when the code is empty or the search returned null.
                Log(FindStyle + "在" + TBC2CLAZADASetting.UNION_MALL_NAME + "更新库存Error,在商城找不到款式", "");
            }
        }
        #endregion
    }
}
