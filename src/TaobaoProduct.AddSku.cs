/*
 * Adds the stock-keeping units held in local inventory for a style to an item already listed on
 * Taobao, and rebuilds the item's colour and size properties to match. AddSkuInExistsItem reads
 * the item and marks which of the category's colour and size slots it already uses. It then
 * assigns inventory colours and sizes to free slots and deletes SKUs whose property pairs are no
 * longer wanted; for some brands and categories it first adds one replacement SKU when the last
 * one would go. Next it builds parallel comma-separated quantity, price, outer-id and property
 * strings, merges the default product properties, and sends everything in one ItemUpdate call.
 * Barcodes, property images and inventory log rows are touched only after that call succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Top.Api.Domain;
using Top.Api.Util;
using System.Collections;
using UnionMallBll;
using UnionMallEntity;
namespace UnionMallSync
{
    public partial class TaobaoProduct : UnionMallSync.Handler, ISyncProduct
    {
        //在淘宝款式中增加sku
        public void AddSkuInExistsItem(long IID, ref string errmsg)
        {
            // 获取淘宝商品信息
            Top.Api.Domain.Item taobaoItem = GetItem(IID, ref errmsg);
            // A null item means the listing could not be read, so the method logs with flag F and
            // stops before anything is changed; errmsg holds whatever GetItem reported.
            if (taobaoItem == null)
            {
                Log("该款式已经在淘宝删除，请重新上款", "F");
                return;
            }

            // The props string is a ';'-separated list of pid:vid pairs; later steps strip the
            // colour and size pairs out of it and append the rebuilt ones.
            string originalTaobaoProps = taobaoItem.Props;

            // 获得最新的淘宝数据(尺码颜色，条码，价格，吊牌价)
            string originalTaobaoTitle = taobaoItem.Title;

            string originalTaobaoPrice = taobaoItem.Price;

            // These accumulators collect the new SKU data; quantity, price, outer id and input
            // string gain one entry per SKU in the same order, so they must stay in step.
            string timTaobaoQuantity = string.Empty;
            string timTaobaoPrice = string.Empty;
            string timTaobaoColorSizeProps = string.Empty;
            string timTaobaoOuterID = string.Empty;
            string originalTaobaoInputStr = taobaoItem.InputStr;
            string timTaobaoInputPids = string.Empty;
            string originalTaobaoInputPids = taobaoItem.InputPids;
            string timTaobaoInputStr = string.Empty;

            // 获取库存中的商品并生成淘宝sku属性
            // 淘宝款式名称
            string taobaostyleName = originalTaobaoTitle;

            //库存属性
            string[] originalTaobaoStyleProps = originalTaobaoProps.Split(new char[] { ';' });

            // 11位款式编码
            string style = taobaoItem.OuterId;
            string timStyleDesc = taobaoItem.Desc;
            Int64 cid = taobaoItem.Cid;
            string sourcestyle = "";
            string fakestyle = "";
            string inputStyle = "";
            // When a split-style record exists it supplies sourcestyle, fakestyle and a default
            // price; otherwise the item's own outer id is used as the source style.
            IDictionary result = UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID, style);
            if (result != null)
            {
                sourcestyle = (string)result["sourcestyle"];
                fakestyle = ((string)result["fakestyle"]).Trim();
                originalTaobaoPrice = result["defaultprice"].ToString();
            }
            else
            {
                sourcestyle = style;
            }
          
            // A non-empty fakestyle takes precedence over sourcestyle when the original price is
            // looked up.
            inputStyle = string.IsNullOrEmpty(fakestyle) ? sourcestyle : fakestyle;
            // This value replaces any price read above and is used for every SKU; the f2 format
            // gives two decimals, e.g. 199 becomes 199.00.
            originalTaobaoPrice = UMProductBLL.Instance.GetstyleOriPrice(TaobaoSetting.UNION_MALL_ID, inputStyle).ToString("f2");
            //获取一级品牌
            string style_brand = UMProductBLL.Instance.GetStyleBrand(taobaoItem.OuterId);
            //获得淘宝SKU
            List<Sku> originalTaobaoSkus = taobaoItem.Skus ?? new List<Sku>();
            //排序淘宝sku
            originalTaobaoSkus.Sort(new CmpClassName());
            // 淘宝颜色尺码props
            List<PropImg> colorFaceCheck = taobaoItem.PropImgs;
            // newSkuns is the inventory list that drives colour and size assignment, stock
            // quantities and the final inventory log.
            List<UmSkun> newSkuns = UMProductBLL.Instance.GetStyleWSInvy(taobaoItem.OuterId, TaobaoSetting.UNION_MALL_ID, 3);

            // Both lists hold the category's colour and size slots; each slot's Status is changed
            // in place as slots are matched and assigned below.
            List<IDS> taobaoProps = normalColrIDS(taobaoItem.Cid.ToString());
            List<IDS> taobaoSize = normalSizeIDS(taobaoItem.Cid.ToString());

            // Marks as U every slot whose pid:vid pair is already on the item; within each segment
            // only the first matching colour slot and the first matching size slot are marked.
            foreach (string temp in originalTaobaoStyleProps)
            {
                foreach (IDS colr in taobaoProps)
                {
                    // Matching uses substring containment, not equality, so a segment such as
                    // p1:v12 also contains p1:v1.
                    if (temp.Contains(colr.ColrPID) && temp.Contains(colr.ColrVID))
                    {
                        colr.Status = "U";
                        break;
                    }
                }

                foreach (IDS size in taobaoSize)
                {
                    if (temp.Contains(size.SizePID) && temp.Contains(size.SizeVID))
                    {
                        size.Status = "U";
                        break;
                    }
                }
            }

            taobaoProps.Sort(new StatusSort());
            // For category 50009032 each inventory row is kept as its own colour slot, so the
            // whole list is used; other categories use the list returned by GetStyleColr.
            List<UmSkun> sortSkuns = UMProductBLL.Instance.GetStyleColr(newSkuns);
            if (cid == 50009032L)
            {
                sortSkuns = newSkuns;
            }
            // The order produced by onhandSort decides which colours claim the free slots first.
            sortSkuns.Sort(new onhandSort());
            foreach (UmSkun item in sortSkuns)
            {
                bool isName = false;
                // A colour counts as already placed if any slot carries its ColorID together with
                // the same SizeID (category 50009032) or the same StyleID (others), whatever that
                // slot's status.
                foreach (IDS colr in taobaoProps)
                {
                    if (cid == 50009032L)
                    {
                        if (colr.ColrID == item.ColorID && colr.SizeID == item.SizeID)
                        {
                            isName = true;
                        }
                    }
                    else
                    {
                        if (colr.ColrID == item.ColorID && colr.StyleID == item.StyleID)
                        {
                            isName = true;
                        }
                    }
                }
                if (!isName)
                {
                    foreach (IDS temp in taobaoProps)
                    {
                        // Slots with status N or U are free to take; the first such slot is
                        // overwritten and set to Y, so a slot the item already used can be reused
                        // for a new colour.
                        if (temp.Status == "N" || temp.Status == "U")
                        {
                            if (cid == 50009032L)
                            {
                                temp.ColrID = item.ColorID;
                                // In category 50009032 one colour slot stands for a colour and
                                // size pair, so the size name is folded into the colour name and
                                // the SizeID is stored on the slot.
                                temp.ColrName = item.ColorName + item.SizeName;
                                temp.Status = "Y";
                                temp.StyleID = item.StyleID;
                                temp.SizeID = item.SizeID;
                            }
                            else
                            {
                                temp.ColrID = item.ColorID;
                                temp.ColrName = item.ColorName;
                                temp.Status = "Y";
                                temp.StyleID = item.StyleID;
                            }
                            break;
                        }
                    }
                }
            }

            // No copy is made: sizeSkuns and newSkuns are the same list, so this sort also
            // reorders newSkuns for every later loop that scans it for a first match.
            List<UmSkun> sizeSkuns = newSkuns;
            sizeSkuns.Sort(new sizeSort());
            foreach (UmSkun item in sizeSkuns)
            {
                bool isName = false;
                bool isNameSize = false;

                // This second pass catches colours that the GetStyleColr list did not place;
                // unlike the first pass it matches on ColorID alone and does not set StyleID.
                foreach (IDS temp in taobaoProps)
                {
                    if (temp.ColrID == item.ColorID)
                    {
                        isName = true;
                    }
                }

                if (!isName)
                {
                    foreach (IDS temp in taobaoProps)
                    {
                        if (temp.Status == "N" || temp.Status == "U")
                        {

                            temp.ColrID = item.ColorID;
                            temp.ColrName = item.ColorName;
                            temp.Status = "Y";

                            break;
                        }
                    }
                }

                foreach (IDS temp in taobaoSize)
                {
                    // A size slot matches when its SizeID equals the item's, or when getSizeId
                    // maps the slot's name for this style to that SizeID; a match that is already
                    // Y is left as it is and still counts as placed.
                    if (temp.SizeID == item.SizeID || Tools.Instance.getSizeId(style, temp.SizeName)==item.SizeID)
                    {
                        if (temp.Status == "N" || temp.Status == "U")
                        {
                            temp.SizeID = item.SizeID;
                            temp.SizeName = item.SizeName;
                            temp.Status = "Y";
                            isNameSize = true;
                            break;
                        }
                        else
                        {
                            isNameSize = true;
                            break;
                        }
                    }
                }

                // No slot matched by id or name, so the size falls through to the special kid rule
                // and then to the first free slot.
                if (!isNameSize)
                {
                    //童装尺码特殊处理
                    if (style_brand == "KID" && cid != 50024824L && cid != 50006584L && cid != 50006993L && cid != 50006217L && cid != 50006998L)
                    {
                        //特殊的3,6,9未导入
                        foreach (IDS temp in taobaoSize)
                        {
                            // Compares the slot name with at most the first three characters of
                            // the inventory size name, e.g. a five-character name is compared by
                            // its first three.
                            if (temp.SizeName == ((item.SizeName.Length >= 3) ? item.SizeName.Substring(0, 3) : item.SizeName))
                            {
                                if (temp.Status == "N" || temp.Status == "U")
                                {
                                    temp.SizeID = item.SizeID;
                                    temp.SizeName = item.SizeName;
                                    temp.Status = "Y";
                                    isNameSize = true;
                                    break;
                                }
                            }

                        }
                    }

                    // Last resort: the size takes the first slot with status N or U; if none is
                    // free the size is left without a slot.
                    if (!isNameSize)
                    {
                        //上述特殊3,6,9未导入
                        foreach (IDS temp in taobaoSize)
                        {
                            if (temp.Status == "N" || temp.Status == "U")
                            {
                                temp.SizeID = item.SizeID;
                                temp.SizeName = item.SizeName;
                                temp.Status = "Y";
                                break;
                            }
                        }
                    }
                    
                }
            }

            //淘宝中款号加上了颜色，以下为要删除的颜色属性列表
            ArrayList delStyles = new ArrayList();

            // A colour slot still U is on the item but received no inventory colour, so every
            // pairing of it with a used size (Y or U) becomes a property string to delete.
            foreach (IDS temp in taobaoProps)
            {
                if (temp.Status == "U" && taobaoSize.Count != 0)
                {
                    foreach (IDS temps in taobaoSize)
                    {
                        if (temps.Status == "Y" || temps.Status == "U")
                            delStyles.Add(temp.ColrPID + ":" + temp.ColrVID + ";" + temps.SizePID + ":" + temps.SizeVID);
                    }
                }
            }
            //淘宝中的款号加上了尺码
            foreach (IDS temp in taobaoSize)
            {
                // Likewise, a size slot still U is paired with every colour slot that is Y or U to
                // form property strings to delete.
                if (temp.Status == "U")
                {
                    foreach (IDS temps in taobaoProps)
                    {
                        if (temps.Status == "Y" || temps.Status == "U")
                            delStyles.Add(temps.ColrPID + ":" + temps.ColrVID + ";" + temp.SizePID + ":" + temp.SizeVID);
                    }
                }
            }
            //部分尺码为空，以下为要删除的颜色属性列表
            if (taobaoSize.Count == 0 && (cid == 50009032L || cid == 50007003L || cid == 50009047L))
            {
                // For these categories without sizes, SKUs carry a colour pair only, so each
                // unassigned colour is deleted by its pid:vid alone.
                foreach (IDS temp in taobaoProps)
                {
                    if (temp.Status == "U")
                    {
                        delStyles.Add(temp.ColrPID + ":" + temp.ColrVID);
                    }
                }
            }

            //遍历淘宝SKU，如果不为空，删除多余的颜色属性
            if (originalTaobaoSkus.Count > 0)
            {
                bool addsku = false;
                // i counts the SKUs still on the item; it drops by one for each successful delete,
                // and the scan ends when it reaches zero.
                int i = originalTaobaoSkus.Count;
                for (int j = 0; j < delStyles.Count; j++)
                {
                    if (i == 0)
                    {
                        break;
                    }
                    string temps = delStyles[j].ToString();
                    Del = 0;

                    for (int k = 0; k < originalTaobaoSkus.Count; k++)
                    {
                        // Only a SKU whose Properties string equals the delete string exactly is
                        // removed.
                        if (originalTaobaoSkus[k].Properties == temps)
                        {
                            string skuItem = originalTaobaoSkus[k].Properties;
                            // 虚拟库存
                            long itemQuantity = originalTaobaoSkus[k].Quantity;
                            string outerID = originalTaobaoSkus[k].OuterId;
                            // i equal to 1 means the matched SKU is the last one counted, so for
                            // these brands and categories one new SKU is added before it is
                            // deleted; addsku stops this from running again.
                            if (i == 1 && addsku == false)
                            {
                                if (style_brand == "KID" || cid == 50009032L || cid == 50007003L || cid == 50009047L)
                                {
                                    foreach (IDS temp in taobaoProps)
                                    {
                                        string tempName = null;
                                        long tempOnhand = 0;
                                        string colrstr = null;
                                        if (temp.Status == "Y")
                                        {
                                            // With sizes, the new SKU uses the first Y size whose
                                            // SKU has non-zero stock; the inventory id is StyleID
                                            // plus ColrID plus SizeID.
                                            if (taobaoSize.Count > 0)
                                            {
                                                foreach (IDS sizes in taobaoSize)
                                                {
                                                    if (sizes.Status == "Y")
                                                    {
                                                        tempName = temp.StyleID + temp.ColrID + sizes.SizeID;
                                                        colrstr = temp.ColrPID + ":" + temp.ColrVID + ";" + sizes.SizePID + ":" + sizes.SizeVID;
                                                        foreach (UmSkun item in newSkuns)
                                                        {
                                                            if (tempName == item.SkunID)
                                                            {
                                                                tempOnhand = item.Onhand;
                                                                break;
                                                            }
                                                        }
                                                        // If every Y size has zero stock, tempName and
                                                        // colrstr keep the last Y size and SkuAdd is still
                                                        // called with a quantity of zero.
                                                        if (tempOnhand != 0)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Without sizes, the first 13 characters of each
                                                // SkunID are compared with OuterId plus ColrID, and
                                                // the full SkunID becomes the new SKU's outer id.
                                                tempName = taobaoItem.OuterId + temp.ColrID;
                                                colrstr = temp.ColrPID + ":" + temp.ColrVID;

                                                foreach (UmSkun item in newSkuns)
                                                {
                                                    if (tempName == item.SkunID.Substring(0, 13))
                                                    {
                                                        tempName = item.SkunID;
                                                        tempOnhand = item.Onhand;
                                                        break;
                                                    }
                                                }
                                                // A colour with no stock is skipped here, so no SKU
                                                // is added for it.
                                                if (tempOnhand == 0) continue;
                                            }
                                        }
                                        // colrstr stays null for slots that are not Y, so SkuAdd
                                        // is called only for assigned colours.
                                        if (colrstr != null)
                                        {
                                            addsku = SkuAdd(IID, colrstr, originalTaobaoPrice, tempOnhand, tempName, ref errmsg);
                                        }
                                        // Stops at the first colour whose SKU was added; later
                                        // candidates in the delete list then take the normal
                                        // delete path.
                                        if (addsku)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }

                            bool itemDeleted = false;
                            // The listed quantity is passed one higher than the current one. If
                            // deletion fails, the SKU is left and the scan for this property string
                            // stops. If it succeeds, the list (passed by ref) may have changed, so the scan
                            // for this property string stops and the remaining count drops.
                            itemDeleted = SkuDel(taobaoItem.NumIid, skuItem, (int)itemQuantity + 1, outerID, ref originalTaobaoSkus, ref errmsg);
                            if (!itemDeleted)
                            {
                                break;
                            }
                            else
                            {
                                // Breaking out here means at most one SKU is deleted per property
                                // string.
                                i--;
                                break;
                            }
                            
                        }
                    }
                }
            }

            // colrCount caps the colours written to the update; the test colrCount <= 20 lets
            // counts 0 to 20 through, so at most 21 colours are used, and the same cap is repeated
            // below so the lists stay aligned.
            int colrCount = 0;
            string taobaoJuheSize = string.Empty;

            foreach (IDS p in taobaoProps)
            {
                if (p.Status == "Y")
                {
                    if (colrCount <= 20)
                    {
                        // Each colour entry has the form pid:vid:ColrID, two spaces, ColrName,
                        // then a semicolon; the plain pid:vid pair also goes into the new props.
                        timTaobaoInputPids = timTaobaoInputPids + p.ColrPID + ":" + p.ColrVID + ":" + p.ColrID + "  " + p.ColrName + ";";
                        timTaobaoColorSizeProps = timTaobaoColorSizeProps + p.ColrPID + ":" + p.ColrVID + ";";
                        if (cid == 50000671L)
                        {
                            // Only category 50000671 fills taobaoJuheSize, which is passed to
                            // ItemUpdate.
                            taobaoJuheSize = taobaoJuheSize + p.ColrPID + ":" + p.ColrVID + ":28320;";
                        }
                    }
                    colrCount++;
                }

                // Every segment holding this slot's pid, whatever the slot's status, is stripped
                // from the old props; the trailing-semicolon form is removed first and the bare
                // form catches the last segment, e.g. removing c:3 from a:1;b:2;c:3 leaves
                // a:1;b:2; and removing a:1 leaves b:2;c:3.
                for (int i = 0; i < originalTaobaoStyleProps.Length; i++)
                {
                    if (originalTaobaoStyleProps[i].Contains(p.ColrPID))
                    {
                        originalTaobaoProps = originalTaobaoProps.Replace(originalTaobaoStyleProps[i] + ";", "");
                        originalTaobaoProps = originalTaobaoProps.Replace(originalTaobaoStyleProps[i], "");
                    }
                }
            }
            // Sizes have no count cap; each Y size adds pid:vid:SizeName to the input pids and its
            // pair to the new props.
            foreach (IDS s in taobaoSize)
            {
                if (s.Status == "Y")
                {
                    timTaobaoInputPids = timTaobaoInputPids + s.SizePID + ":" + s.SizeVID + ":" + s.SizeName + ";";
                    timTaobaoColorSizeProps = timTaobaoColorSizeProps + s.SizePID + ":" + s.SizeVID + ";";
                }

                for (int i = 0; i < originalTaobaoStyleProps.Length; i++)
                {
                    if (originalTaobaoStyleProps[i].Contains(s.SizePID))
                    {
                        originalTaobaoProps = originalTaobaoProps.Replace(originalTaobaoStyleProps[i] + ";", "");
                        originalTaobaoProps = originalTaobaoProps.Replace(originalTaobaoStyleProps[i], "");
                    }
                }
            }
            // Category 50006993 gets one fixed extra pair in the property lists and in every SKU
            // input string below.
            if (cid == 50006993L)
            {
                timTaobaoInputPids += "20017:7661002:4-8岁;";
                timTaobaoColorSizeProps += "20017:7661002;";
            }
            // 生成更新的tb商品信息
            colrCount = 0;
            // Second pass over the same colour slots, under the same 21-colour cap, to build one
            // SKU per Y colour and Y size pairing (or per colour when the category has no sizes).
            foreach (IDS colr in taobaoProps)
            {
                if (colr.Status == "Y")
                {
                    if (colrCount <= 20)
                    {
                        if (taobaoSize.Count > 0)
                        {
                            foreach (IDS size in taobaoSize)
                            {
                                if (size.Status == "Y")
                                {
                                    string skuStrName;
                                    string skuOnhand = "0";
                                    // The SKU outer id is StyleID plus ColrID plus SizeID and must
                                    // equal an inventory SkunID exactly to pick up stock; with no
                                    // match the quantity stays 0.
                                    skuStrName = colr.StyleID + colr.ColrID + size.SizeID;
                                    if (cid == 50006993L)
                                    {
                                        timTaobaoInputStr = timTaobaoInputStr + colr.ColrPID + ":" + colr.ColrVID + ";" + size.SizePID + ":" + size.SizeVID + ";20017:7661002,";
                                    }
                                    else
                                    {
                                        timTaobaoInputStr = timTaobaoInputStr + colr.ColrPID + ":" + colr.ColrVID + ";" + size.SizePID + ":" + size.SizeVID + ",";
                                    }
                                    
                                    foreach (UmSkun item in newSkuns)
                                    {
                                        if (skuStrName == item.SkunID)
                                        {
                                            int withholdQty = GetSkuWithholdQty(skuStrName);
                                            // Stock is on-hand minus the withheld quantity,
                                            // floored at zero, e.g. 5 on hand with 2 withheld
                                            // gives 3, and 5 with 7 withheld gives 0.
                                            skuOnhand = ( int.Parse(item.Onhand.ToString()) - withholdQty < 0 ? 0 : int.Parse(item.Onhand.ToString()) - withholdQty).ToString();
                                            break;
                                        }
                                    }
                                    // Quantity, price and outer id gain one entry each per SKU, in
                                    // the same order as the input string, so the nth entries
                                    // describe the same SKU.
                                    timTaobaoQuantity = timTaobaoQuantity + skuOnhand + ",";
                                    timTaobaoPrice = timTaobaoPrice + originalTaobaoPrice + ",";
                                    timTaobaoOuterID = timTaobaoOuterID + skuStrName + ",";
                                }
                            }
                        }
                        else
                        {
                            string skuStrName;
                            string skuOnhand = "0";
                            // In category 50009032 a colour slot already carries its size, so the
                            // SKU id adds the slot's SizeID and needs an exact match; other
                            // categories match on the first 13 characters of SkunID.
                            if (cid == 50009032L)
                            {
                                skuStrName = taobaoItem.OuterId + colr.ColrID + colr.SizeID;
                                timTaobaoInputStr = timTaobaoInputStr + colr.ColrPID + ":" + colr.ColrVID + ",";
                                foreach (UmSkun item in newSkuns)
                                {
                                    if (skuStrName == item.SkunID)
                                    {
                                        skuStrName = item.SkunID;
                                        skuOnhand = item.Onhand.ToString();
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                skuStrName = taobaoItem.OuterId + colr.ColrID;
                                timTaobaoInputStr = timTaobaoInputStr + colr.ColrPID + ":" + colr.ColrVID + ",";
                                foreach (UmSkun item in newSkuns)
                            {

                                if (skuStrName == item.SkunID.Substring(0, 13))
                                {
                                    skuStrName = item.SkunID;
                                    skuOnhand = item.Onhand.ToString();
                                    break;
                                }
                            }
                            }
                      
                            timTaobaoQuantity = timTaobaoQuantity + skuOnhand + ",";
                            timTaobaoPrice = timTaobaoPrice + originalTaobaoPrice + ",";
                            timTaobaoOuterID = timTaobaoOuterID + skuStrName + ",";
                        }
                        colrCount++;
                    }
                }
            }

            // Each builder ends with one trailing separator; removing it leaves plain ';'- or
            // ','-joined lists, and empty strings stay empty.
            if (timTaobaoInputPids.EndsWith(";")) timTaobaoInputPids = timTaobaoInputPids.Substring(0, timTaobaoInputPids.Length - 1);
            if (timTaobaoColorSizeProps.EndsWith(";")) timTaobaoColorSizeProps = timTaobaoColorSizeProps.Substring(0, timTaobaoColorSizeProps.Length - 1);
            if (timTaobaoQuantity.EndsWith(",")) timTaobaoQuantity = timTaobaoQuantity.Substring(0, timTaobaoQuantity.Length - 1);
            if (timTaobaoPrice.EndsWith(",")) timTaobaoPrice = timTaobaoPrice.Substring(0, timTaobaoPrice.Length - 1);
            if (timTaobaoOuterID.EndsWith(",")) timTaobaoOuterID = timTaobaoOuterID.Substring(0, timTaobaoOuterID.Length - 1);
            if (timTaobaoInputStr.EndsWith(",")) timTaobaoInputStr = timTaobaoInputStr.Substring(0, timTaobaoInputStr.Length - 1);
            // 连接淘宝的商品属性

            //以下代码是为了解决当淘宝款式删除属性后，原来只剩原先的属性，但是不能正常上下架的问题。
            if (originalTaobaoProps.EndsWith(";"))
                originalTaobaoProps += timTaobaoColorSizeProps;
            else
            {
                // The rebuilt colour and size pairs are appended to whatever props were left after
                // stripping, with a semicolon between them.
                originalTaobaoProps = originalTaobaoProps + ";" + timTaobaoColorSizeProps;
            }
            // Default props come as ';'-separated key:value pairs and are merged into the props
            // sent to Taobao.
            string DefualtProps = UMPropertyBLL.Instance.GetProductProps(TaobaoSetting.UNION_MALL_ID, taobaoItem.OuterId);
            string[] DefualtPropArray = DefualtProps.Split(new char[] { ';' });
            foreach (string temp in DefualtPropArray)
            {
                string[] keyValue = temp.Split(new char[] { ':' });
                if (string.IsNullOrEmpty(temp))
                {
                    continue;
                }
                // A key that appears nowhere in the props is appended; when the key is present but
                // its value is not, every segment containing the key is replaced by the default
                // pair, e.g. k:v1 becomes k:v2.
                if (!originalTaobaoProps.Contains(keyValue[0]))
                {
                    originalTaobaoProps = originalTaobaoProps + ";" + temp;
                }
                else if (originalTaobaoProps.Contains(keyValue[0]) && !originalTaobaoProps.Contains(keyValue[1]))
                {
                    string[] originalProps = originalTaobaoProps.Split(new char[] { ';' });
                    foreach (string temps in originalProps)
                    {
                        if (temps.Contains(keyValue[0]))
                        {
                            originalTaobaoProps = originalTaobaoProps.Replace(temps, temp);

                        }
                    }
                }
            }

            string tempTaobaoSizeProps = timTaobaoInputPids;
            int TypeStylePlace = 0;
            if (cid != 50009032L)
            {
                // A trailing semicolon is added so that the last size name is also followed by ';'
                // and can be matched by the replacements below; it is removed again afterwards.
                tempTaobaoSizeProps += ";";
                int TypeStyle = 0;
                // Gender and place are both read from the first 11 characters of the outer id and
                // choose which set of size labels is applied.
                if (!Tools.Instance.CheckStyleGender(taobaoItem.OuterId.Substring(0,11)))
                    TypeStyle = 0;
                else
                    TypeStyle = 1;

                TypeStylePlace = Tools.Instance.CheckStylePlace(taobaoItem.OuterId.Substring(0, 11));

                if (TypeStyle == 0)
                {
                    if (TypeStylePlace == 30 || TypeStylePlace == 40)
                    {
                        // The longer names are replaced first: once a name gains its bracketed
                        // suffix it no longer ends in ';', so the shorter patterns that are part
                        // of it do not match it again.
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("加加大码;", "加加大码(180/94A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("加大码;", "加大码(180/90A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("加小码;", "加小码(160/70A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("大码;", "大码(175/84A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("中码;", "中码(170/80A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("小码;", "小码(165/74A);");
                    }
                    else
                    {
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("加加大码;", "加加大码(180/112A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("加大码;", "加大码(180/104A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("加小码;", "加小码(160/84A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("大码;", "大码(175/100A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("中码;", "中码(170/96A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("小码;", "小码(165/92A);");
                    }
                }
                else
                {
                    if (TypeStylePlace == 30)
                    {
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("加加大码;", "加加大码(175/80A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("加大码;", "加大码(170/74A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("加小码;", "加小码(150/56A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("大码;", "大码(165/68A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("中码;", "中码(160/64A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("小码;", "小码(155/58A);");
                    }
                    else
                    {
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("加加大码;", "加加大码(175/104A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("加大码;", "加大码(170/100A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("加小码;", "加小码(150/76A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("大码;", "大码(165/92A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("中码;", "中码(160/88A);");
                        tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("小码;", "小码(155/84A);");
                    }
                }

                // Drops the semicolon that was added before the replacements.
                timTaobaoInputPids = tempTaobaoSizeProps.Substring(0, tempTaobaoSizeProps.Length - 1);
            }
            else
            {
                // Category 50009032 gets only the one-size label extended, and no semicolon is
                // added or removed.
                tempTaobaoSizeProps = tempTaobaoSizeProps.Replace("均码", "均码 123CM");
                timTaobaoInputPids = tempTaobaoSizeProps;
            }

            // For category 50013618 without the model label in its input string, the fixed pid,
            // the first 8 characters of the outer id as its text, and a fixed prop pair are each
            // appended once, guarded by the pid check.
            if (cid == 50013618L && !originalTaobaoInputStr.Contains("型号"))
            {
                if (!originalTaobaoInputPids.Contains("13729570"))
                {
                    originalTaobaoInputPids = originalTaobaoInputPids + ";13729570";
                    originalTaobaoInputStr = originalTaobaoInputStr + ";" + taobaoItem.OuterId.Substring(0, 8);
                    originalTaobaoProps = originalTaobaoProps + ";13729570:58170551";
                }
            }
            // One update sends the item price, the parallel SKU lists and the rebuilt props;
            // everything that follows runs only when it reports success.
            bool Flag = ItemUpdate(taobaoItem.NumIid, taobaoItem.OuterId, taobaostyleName, originalTaobaoPrice, timTaobaoQuantity, timTaobaoPrice, timTaobaoInputStr, originalTaobaoProps, originalTaobaoInputStr, originalTaobaoInputPids, timTaobaoInputPids, timTaobaoOuterID, timStyleDesc, ref errmsg, taobaoJuheSize);
            if (Flag)
            {
                // Barcodes are updated by the style code read from the item's outer id.
                ItemUpdateBarcode(style);

                // 删除淘宝原先商品颜色尺码图片
                if (colorFaceCheck.Count > 0)
                {
                    // The image list was read from the item before the update, so every old
                    // property image is deleted by its id before the new ones are uploaded.
                    for (int s = 0; s < colorFaceCheck.Count; s++)
                    {
                        SkuImageDel(IID, colorFaceCheck[s].Id, ref errmsg);
                    }
                }

                // One colour image is uploaded for each Y colour under the same 21-colour cap;
                // category 50009032 does this only when its size labels contain the one-size
                // label.
                if (cid != 50009032L)
                {
                    //每新建一个skun就新建一个对应的颜色图片
                    colrCount = 0;
                    foreach (IDS p in taobaoProps)
                    {
                        if (p.Status == "Y")
                        {
                            if (colrCount <= 20)
                            {
                                SkuImageUpload(taobaoItem.NumIid, p.StyleID, p.ColrID, p.ColrPID + ":" + p.ColrVID, ref errmsg);
                            }
                            colrCount++;
                        }
                    }
                }
                else if (cid == 50009032L && timTaobaoInputPids.Contains("均码"))
                {
                    colrCount = 0;
                    foreach (IDS p in taobaoProps)
                    {
                        if (p.Status == "Y")
                        {
                            if (colrCount <= 20)
                            {
                                SkuImageUpload(taobaoItem.NumIid, p.StyleID, p.ColrID, p.ColrPID + ":" + p.ColrVID, ref errmsg);
                            }
                            colrCount++;
                        }
                    }
                }
                // Each inventory row read for this style is logged with flag Y and its on-hand
                // quantity, only after a successful update.
                foreach (UmSkun item in newSkuns)
                {
                    UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, item.SkunID, item.TimeStamp, int.Parse(item.Onhand.ToString()), "Y", "");
                }
            }
        }

    }
}
