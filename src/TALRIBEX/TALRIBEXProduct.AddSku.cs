/*
 * Adds a style's warehouse colours and sizes to a listing that already exists on the mall, and
 * rewrites the listing's variants to match. AddSkuInExistsItem reads the listing and fits
 * warehouse stock onto the category's fixed colour and size slots through their Status flags. It
 * then deletes matching variants, rebuilds the property and variant strings and sends one
 * ItemUpdate. When the update succeeds it calls ItemUpdateBarcode, replaces the colour images and
 * logs quantities. GetItemsNew pages through listings, GetSkus uses it to rebuild the stored
 * listing and variant ids, and GetSkuWithholdQty supplies the held quantity subtracted from
 * warehouse stock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using UnionMallSync;
using UnionMallBll;
using UnionMallEntity;
using UnionMallSync.tmallsync;
using Top.Api.Request;
using Top.Api.Response;

namespace UnionMallSync.TALRIBEX
{
    public partial class TALRIBEXProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Slot Status drives the whole method. After the marking pass, U means the slot's pid and
        /// vid occur in the listing's current props, and Y means a warehouse colour or size was
        /// written into the slot. N and U both count as free, so a U slot can be taken over by a
        /// warehouse colour and become Y. Every remote call receives errmsg by ref, so their
        /// messages collect in it.
        /// </summary>
        public void AddSkuInExistsItem(long IID, ref string errmsg)
        {

            // With no listing, the method logs and ends before any remote change or stored log is
            // made.
            Top.Api.Domain.Item item = GetItem(IID, ref errmsg);
            if (item == null)
            {
                Log("该款式已经在TBBM删除，请重新上款", "F");
                return;
            }

            // itemProperty starts as the listing's full props. It is edited in place below: old
            // colour and size entries are stripped, the new pairs are appended, and the stored
            // props are merged in.
            string itemProperty = item.Props;
            string itemTitle = item.Title;
            string itemPrice = item.Price;
            // itemQuantity, itemPrice_skus and itemOuter_id_skus grow as comma lists with one
            // entry per new variant, in the same order as itemProperty_new. The nth quantity,
            // price and property pair therefore belong to the nth variant code.
            string itemQuantity = string.Empty;
            string itemPrice_skus = string.Empty;
            string itemOuter_id_skus = String.Empty;
            string inputstr = item.InputStr;
            string itemOuterID = item.OuterId;
            string input_pids = item.InputPids;
            string new_product_props = String.Empty;
            string new_product_inputValue = String.Empty;

            // Clean up old parameters
            string[] propertyOld = itemProperty.Split(';');
            // Collects the warehouse codes of the new variants, comma-separated, in the same order
            // as the lists above.
            string itemProperty_new = string.Empty;

            string itemDesc = item.Desc;
            long cid = item.Cid;

            // b holds the style's brand code from the store. It is only compared with KID, which
            // turns on the size-name fallback and the add-before-last-delete step.
            string b = UMProductBLL.Instance.GetStyleBrand(item.OuterId);

            // A listing with no variants gets an empty list, so the delete pass below is skipped.
            // The CmpClassName sort fixes the order in which existing variants are searched for
            // each planned property string.
            List<Top.Api.Domain.Sku> skusListStyle = item.Skus ?? new List<Top.Api.Domain.Sku>();
            skusListStyle.Sort(new CmpClassName());
            // The listing's current property images are kept so they can be deleted after a
            // successful update.
            List<Top.Api.Domain.PropImg> proplistStyle = item.PropImgs;

            //取得要上架的WS库存
            List<UmSkun> WSInvyList = UMProductBLL.Instance.GetStyleWSInvy(item.OuterId, TALRIBEXSetting.UNION_MALL_ID, 3);


            //正常颜色和尺码
            List<IDS> ColrIDSs = normalColrIDS(item.Cid.ToString());
            // ColrIDSs and SizeIDSs are the category's fixed slots, and each carries a pid and
            // vid. Warehouse colours and sizes from WSInvyList are written into these slots, and
            // every later props, variant and image string is built from them.
            List<IDS> SizeIDSs = normalSizeIDS(item.Cid.ToString());

            

            // 准备属性  颜色
            foreach (string s in propertyOld)
            {
                // Each old props entry marks at most the first colour slot and the first size slot
                // whose pid and vid both occur in it. Matching is by substring, not by exact pair.
                // Example: the entry 10:25 marks a slot with pid 10 and vid 25, but a slot with
                // pid 1 and vid 2 also matches it.
                foreach (IDS ids in ColrIDSs)
                {
                    if (s.Contains(ids.ColrPID) && s.Contains(ids.ColrVID))
                    {
                        ids.Status = "U";
                        break;
                    }
                }
                foreach (IDS ids in SizeIDSs)
                {
                    if (s.Contains(ids.SizePID) && s.Contains(ids.SizeVID))
                    {
                        ids.Status = "U";
                        break;
                    }
                }
            }

            


            // New warehouse colours always take the first free slot in list order, so the order
            // StatusSort leaves decides which slot each colour lands in.
            ColrIDSs.Sort(new StatusSort());
            //取得WS库存和颜色
            List<UmSkun> wsSkuns = UMProductBLL.Instance.GetStyleColr(WSInvyList);
            // For this category the colour slots hold colour and size together, so every warehouse
            // entry is used instead of the list from GetStyleColr. wsSkuns then becomes the same
            // list object as WSInvyList, so the onhandSort below reorders WSInvyList too.
            if (item.Cid == 50009032)
            {
                wsSkuns = WSInvyList;
            }

            // The onhandSort order decides which warehouse colours claim free slots first. When
            // the slots run out, later entries get no slot and are not listed.
            wsSkuns.Sort(new onhandSort());
            //判断WS第一个颜色是否存在！
            foreach (UmSkun skun in wsSkuns)//颜色
            {
                // A warehouse entry counts as present when some slot already holds its ColrID with
                // the same StyleID, or with the same SizeID in the combined category. A present
                // entry changes no slot.
                bool cols = false;//判断是否有找到
                bool foundColr = false;
                foreach (IDS ids in ColrIDSs)
                {
                    if (item.Cid == 50009032)
                    {
                        if (ids.ColrID == skun.ColorID && ids.SizeID == skun.SizeID)
                        {
                            cols = true;
                        }

                    }
                    else
                    {
                        if (ids.ColrID == skun.ColorID && ids.StyleID == skun.StyleID)
                        {
                            cols = true;
                        }
                    }
                }
                if (!cols)//没有找到
                {
                    // Otherwise the entry takes the first free slot, N or U. Example: with slots
                    // [U, N], the U slot comes first in list order, is overwritten with the
                    // warehouse colour and becomes Y. In the combined category the name joins
                    // colour and size, and SizeID is stored on the colour slot.
                    foreach (IDS ids in ColrIDSs)
                    {
                        if (ids.Status == "N" || ids.Status == "U")//未定义
                        {
                            if (item.Cid == 50009032)
                            {
                                ids.ColrID = skun.ColorID;
                                ids.ColrName = skun.ColorName + skun.SizeName;
                                ids.Status = "Y";//已经定义
                                ids.StyleID = skun.StyleID;
                                ids.SizeID = skun.SizeID;
                            }
                            else
                            {
                                ids.ColrID = skun.ColorID;
                                ids.ColrName = skun.ColorName;
                                ids.Status = "Y";//已经定义
                                ids.StyleID = skun.StyleID;
                            }
                            break;
                        }
                    }
                }
            }


            // wsSkunsSize is WSInvyList itself, not a copy, so the sizeSort reorders WSInvyList
            // for every later loop that reads it.
            List<UmSkun> wsSkunsSize = WSInvyList;
            wsSkunsSize.Sort(new sizeSort());


            // This second pass walks every warehouse entry. It first gives a slot to any colour
            // still missing by ColrID alone, here without setting StyleID, and then places the
            // entry's size.
            foreach (UmSkun skun in wsSkunsSize)//颜色
            {
                bool cols = false;//判断是否有找到
                bool foundSize = false;
                foreach (IDS ids in ColrIDSs)
                {
                    if (ids.ColrID == skun.ColorID)
                    {
                        cols = true;
                    }
                }
                if (!cols)//没有找到
                {
                    foreach (IDS ids in ColrIDSs)
                    {
                        if (ids.Status == "N" || ids.Status == "U")//未定义
                        {
                            ids.ColrID = skun.ColorID;
                            ids.ColrName = skun.ColorName;
                            ids.Status = "Y";//已经定义
                            break;
                        }
                    }
                }

                // A size slot matches when its SizeID equals the entry's, or when Tools.getSizeId
                // maps the slot's SizeName for this style to that SizeID. The first match ends the
                // search and counts as found even if the slot is already Y, so one warehouse size
                // never claims two slots.
                foreach (IDS ids in SizeIDSs)//尺码
                {
                    if (ids.SizeID == skun.SizeID || Tools.Instance.getSizeId(itemOuterID, ids.SizeName) == skun.SizeID)
                    {
                        if (ids.Status == "N" || ids.Status == "U")//未定义
                        {
                            ids.SizeID = skun.SizeID;
                            ids.SizeName = skun.SizeName;
                            ids.Status = "Y";//已经定义
                            foundSize = true;
                            break;
                        }
                        foundSize = true;
                        break;
                    }
                }
                if (!foundSize)
                {
                    // In the KID brand, outside the listed categories, an unmatched size tries a
                    // slot whose name equals the first three characters of the warehouse size
                    // name. A SizeName shorter than three characters is compared whole.
                    if (b == "KID" && item.Cid != 50024824 && item.Cid != 50006584 && item.Cid != 50006993 && item.Cid != 50006217 && item.Cid != 50006998)
                    {
                        foreach (IDS ids in SizeIDSs)
                        {
                            if (ids.SizeName == (skun.SizeName.Length >= 3 ? skun.SizeName.Substring(0, 3) : skun.SizeName))
                            {
                                if (ids.Status == "N" || ids.Status == "U")//未定义
                                {
                                    ids.SizeID = skun.SizeID;
                                    ids.SizeName = skun.SizeName;
                                    ids.Status = "Y";//已经定义
                                    foundSize = true;
                                    break;
                                }
                            }
                        }
                    }
                    // A size still unmatched takes the first free size slot. When no free slot is
                    // left, that size is not listed.
                    if (!foundSize)
                    {
                        foreach (IDS ids in SizeIDSs)
                        {
                            if (ids.Status == "N" || ids.Status == "U")//未定义
                            {
                                ids.SizeID = skun.SizeID;
                                ids.SizeName = skun.SizeName;
                                ids.Status = "Y";//已经定义
                                break;
                            }
                        }
                    }
                }
            }

            //准备新的Tmall产品属性 skus 规划出要加入的SKUS
            ArrayList skupList = new ArrayList();
            #region  规划出要加入的SKUS

            // The plan pairs each colour slot still marked U with every Y or U size, then pairs
            // each U size with every Y or U colour. A U colour with a U size is listed twice.
            // These strings are the ones searched for among the existing variants in the delete
            // pass.
            foreach (IDS colrids in ColrIDSs)
            {
                if (colrids.Status == "U" && SizeIDSs.Count != 0)
                {
                    foreach (IDS sizeids in SizeIDSs)
                    {
                        if (sizeids.Status == "Y" || sizeids.Status == "U") skupList.Add(colrids.ColrPID + ":" + colrids.ColrVID + ";" + sizeids.SizePID + ":" + sizeids.SizeVID);
                    }
                }
            }

            foreach (IDS sizeids in SizeIDSs)
            {
                if (sizeids.Status == "U")
                {
                    foreach (IDS colrids in ColrIDSs)
                    {
                        if (colrids.Status == "Y" || colrids.Status == "U") skupList.Add(colrids.ColrPID + ":" + colrids.ColrVID + ";" + sizeids.SizePID + ":" + sizeids.SizeVID);
                    }
                }
            }
            // Single-property variants are planned only for these three categories and only when
            // there are no size slots. Each one is built from a U colour's pid:vid.
            if (SizeIDSs.Count == 0 && (item.Cid == 50009032 || item.Cid == 50007003 || item.Cid == 50009047))
            {
                foreach (IDS colrids in ColrIDSs)
                {
                    if (colrids.Status == "U")
                    {
                        skupList.Add(colrids.ColrPID + ":" + colrids.ColrVID);
                    }
                }
            }

            #endregion

            // p counts existing variants not yet deleted. It starts at the listing's variant count
            // and drops by one for each successful SkuDel. The pass ends when p reaches zero or
            // the plan runs out. Each planned string is compared exactly with Properties, and only
            // the first equal variant is handled.
            if (skusListStyle.Count > 0)
            {
                bool action = false;
                int p = skusListStyle.Count;

                for (int j = 0; j < skupList.Count; j++)
                {
                    if (p == 0) break;
                    string skup = skupList[j].ToString();
                    Del = 0;
                    for (int k = 0; k < skusListStyle.Count; k++)
                    {
                        #region

                        if (skusListStyle[k].Properties == skup)
                        {
                            string skuProperty = skusListStyle[k].Properties;
                            long skuQ = skusListStyle[k].Quantity;
                            string skuOuter_id = skusListStyle[k].OuterId;

                            // When one variant remains, for KID or these three categories, the
                            // method first tries to add one new variant. If that add succeeds, the
                            // listing is not left with none once this delete succeeds. action
                            // records the success and stops any further attempts.
                            if (p == 1)
                            {
                                if (!action)
                                {
                                    if (b == "KID" || item.Cid == 50009032 || item.Cid == 50007003 || item.Cid == 50009047)
                                    {
                                        foreach (IDS ids in ColrIDSs)
                                        {
                                            string sku = null;
                                            long onHand = 0;
                                            string skuP = null;
                                            if (ids.Status == "Y")
                                            {
                                                // With sizes, the method picks the first Y size
                                                // whose code StyleID+ColrID+SizeID has nonzero
                                                // stock. If no size has stock, sku and skuP keep the
                                                // last Y size and SkuAdd is still called with 0.
                                                // Example: sizes S with 0 and M with 4 give M with
                                                // quantity 4.
                                                if (SizeIDSs.Count > 0)
                                                {
                                                    foreach (IDS ids1 in SizeIDSs)
                                                    {
                                                        if (ids1.Status == "Y")
                                                        {
                                                            sku = ids.StyleID + ids.ColrID + ids1.SizeID;
                                                            skuP = ids.ColrPID + ":" + ids.ColrVID + ";" + ids1.SizePID + ":" + ids1.SizeVID;
                                                            foreach (UmSkun skn in WSInvyList)
                                                            {
                                                                if (sku == skn.SkunID)
                                                                {
                                                                    onHand = skn.Onhand;
                                                                    break;
                                                                }
                                                            }
                                                            if (onHand != 0)
                                                            {
                                                                break;
                                                            }
                                                        }

                                                    }

                                                }
                                                else
                                                {
                                                    // Without sizes, a warehouse code matches when its
                                                    // first 13 characters equal OuterId plus ColrID, and
                                                    // the full code is then used. A colour with no match
                                                    // or no stock is skipped. Each SkunID must be at
                                                    // least 13 characters long, or Substring throws.
                                                    sku = itemOuterID + ids.ColrID;
                                                    skuP = ids.ColrPID + ":" + ids.ColrVID;

                                                    foreach (UmSkun skn in WSInvyList)
                                                    {
                                                        if (sku == skn.SkunID.Substring(0, 13))
                                                        {
                                                            sku = skn.SkunID;
                                                            onHand = skn.Onhand;
                                                            break;
                                                        }
                                                    }

                                                    if (onHand == 0) continue;
                                                }

                                            }

                                            // skuP stays null for slots that are not Y, so only Y
                                            // colours are tried. The loop stops at the first add
                                            // that succeeds.
                                            if (skuP != null)
                                            {
                                                action = SkuAdd(IID, skuP, itemPrice, onHand, sku, ref errmsg);
                                            }

                                            if (action)
                                            {
                                                break;
                                            }

                                        }
                                    }
                                }
                            }

                            bool ac = false;
                            // The quantity passed is one more than the variant's current stock.
                            // When SkuDel returns false, this property is left and the loop moves
                            // on to the next one.
                            ac = SkuDel(item.NumIid, skuProperty, (int)skuQ + 1, skuOuter_id, ref skusListStyle, ref errmsg);
                            if (!ac)
                            { break; }
                            else
                            {
                                p--;
                                break;
                            }
                        }

                        #endregion
                    }

                }

            }

            #region

            // Only the first 21 Y colours (i from 0 through 20) go into the new props. Later Y
            // colours still advance i but are left out. The SKU loop and the image upload apply
            // the same limit, which keeps props, variants and images for the same colours.
            int i = 0;
            string inputColor = string.Empty;
            foreach (IDS ids in ColrIDSs)
            {
                if (ids.Status == "Y")
                {
                    if (i <= 20)
                    {
                        // Each colour adds pid:vid:ColrID, two spaces and ColrName to
                        // new_product_props, and pid:vid to the input values. Example: pid 10, vid
                        // 25, ColrID 05 and name X give 10:25:05  X;.
                        new_product_props = new_product_props + ids.ColrPID + ":" + ids.ColrVID + ":" + ids.ColrID + "  " + ids.ColrName + ";";
                        new_product_inputValue = new_product_inputValue + ids.ColrPID + ":" + ids.ColrVID + ";";
                        if (item.Cid == 50000671)
                        {
                            // For this category each colour also adds its pid:vid with a fixed
                            // suffix to inputColor, which is passed to ItemUpdate.
                            inputColor = inputColor + ids.ColrPID + ":" + ids.ColrVID + ":28320;";
                        }

                    }
                    i++;
                }
                // Every colour slot, whatever its status, strips each old entry containing its pid
                // from itemProperty. The entry is removed first with its trailing ; and then bare,
                // which covers the last entry. Containment is by substring, so an entry whose
                // value text contains the pid is stripped as well.
                for (int k = 0; k < propertyOld.Length; k++)
                {
                    if (propertyOld[k].Contains(ids.ColrPID))
                    {
                        itemProperty = itemProperty.Replace(propertyOld[k] + ";", "");
                        itemProperty = itemProperty.Replace(propertyOld[k], "");
                    }
                }
            }
            // Every Y size is added as pid:vid:SizeName; with no count limit, and the old size
            // entries are stripped in the same way as the colour entries.
            foreach (IDS ids in SizeIDSs)
            {
                if (ids.Status == "Y")
                {
                    new_product_props = new_product_props + ids.SizePID + ":" + ids.SizeVID + ":" + ids.SizeName + ";";
                    new_product_inputValue = new_product_inputValue + ids.SizePID + ":" + ids.SizeVID + ";";
                }
                for (int k = 0; k < propertyOld.Length; k++)
                {
                    if (propertyOld[k].Contains(ids.SizePID))
                    {
                        itemProperty = itemProperty.Replace(propertyOld[k] + ";", "");
                        itemProperty = itemProperty.Replace(propertyOld[k], "");
                    }
                }
            }

            // This category always gets the fixed extra property in both strings. The SKU loop
            // adds the same pair to each variant's property string so the two agree.
            if (item.Cid == 50006993)
            {
                new_product_props += "20017:7661002:4-8岁;";
                new_product_inputValue += "20017:7661002;";
            }

            i = 0;
            foreach (IDS ids in ColrIDSs)
            {
                if (ids.Status == "Y")
                {
                    if (i <= 20)
                    {
                        if (SizeIDSs.Count > 0)
                        {
                            #region 两个规格

                            // The loop makes one variant for each Y colour and Y size. Its code is
                            // StyleID+ColrID+SizeID, its property string is the colour pair and
                            // the size pair, and its quantity is warehouse Onhand minus the
                            // platform's held quantity for that code, floored at 0. Example:
                            // Onhand 5 with 2 held gives 3, and Onhand 5 with 7 held gives 0. A
                            // code absent from the warehouse gets 0.
                            foreach (IDS ids1 in SizeIDSs)
                            {
                                if (ids1.Status == "Y")
                                {
                                    string sku;
                                    string quantity_str = "0";
                                    sku = ids.StyleID + ids.ColrID + ids1.SizeID;
                                    if (item.Cid == 50006993)
                                    {
                                        itemOuter_id_skus = itemOuter_id_skus + ids.ColrPID + ":" + ids.ColrVID + ";" + ids1.SizePID + ":" + ids1.SizeVID + ";20017:7661002,";
                                    }
                                    else
                                    {
                                        itemOuter_id_skus = itemOuter_id_skus + ids.ColrPID + ":" + ids.ColrVID + ";" + ids1.SizePID + ":" + ids1.SizeVID + ",";
                                    }
                                    foreach (UmSkun skn in WSInvyList)
                                    {
                                        if (sku == skn.SkunID)
                                        {
                                            // One remote request is made for each matched variant,
                                            // so the cost grows with colours times sizes.
                                            int lockQty = GetSkuWithholdQty(sku);
                                            quantity_str = ((int.Parse(skn.Onhand.ToString()) - lockQty) < 0 ? 0 : (int.Parse(skn.Onhand.ToString()) - lockQty)).ToString();
                                            break;
                                        }
                                    }
                                    itemQuantity = itemQuantity + quantity_str + ",";
                                    // Every variant gets the listing's own price.
                                    itemPrice_skus = itemPrice_skus + itemPrice + ",";
                                    itemProperty_new = itemProperty_new + sku + ",";
                                }
                            }

                            #endregion
                        }
                        else
                        {
                            #region 一个规格
                            string sku;
                            string quantity_str = "0";
                            // Single-property variants use Onhand as it is, with no held quantity
                            // subtracted. In this category the code is OuterId+ColrID+SizeID,
                            // built with the SizeID stored on the colour slot, and it must match
                            // exactly.
                            if (item.Cid == 50009032)
                            {
                                sku = itemOuterID + ids.ColrID + ids.SizeID;
                                itemOuter_id_skus = itemOuter_id_skus + ids.ColrPID + ":" + ids.ColrVID + ",";

                                foreach (UmSkun skn in WSInvyList)
                                {
                                    if (sku == skn.SkunID)
                                    {
                                        sku = skn.SkunID;
                                        quantity_str = skn.Onhand.ToString();
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Otherwise the first warehouse code whose first 13 characters
                                // equal OuterId+ColrID is used in full. With no match, the shorter
                                // code is sent with quantity 0.
                                sku = itemOuterID + ids.ColrID;
                                itemOuter_id_skus = itemOuter_id_skus + ids.ColrPID + ":" + ids.ColrVID + ",";

                                foreach (UmSkun skn in WSInvyList)
                                {
                                    if (sku == skn.SkunID.Substring(0, 13))
                                    {
                                        sku = skn.SkunID;
                                        quantity_str = skn.Onhand.ToString();
                                        break;
                                    }
                                }
                            }
                            itemQuantity = itemQuantity + quantity_str + ",";
                            itemPrice_skus = itemPrice_skus + itemPrice + ",";
                            itemProperty_new = itemProperty_new + sku + ",";


                            #endregion
                        }
                        i++;
                    }
                }
            }

            #endregion

            #region  replace last “;”,and add new property

            // The lists were built with a trailing separator. Trimming it once here leaves
            // well-formed lists, and an empty list stays empty.
            if (new_product_inputValue.EndsWith(";")) new_product_inputValue = new_product_inputValue.Substring(0, new_product_inputValue.Length - 1);
            if (itemQuantity.EndsWith(",")) itemQuantity = itemQuantity.Substring(0, itemQuantity.Length - 1);
            if (itemPrice_skus.EndsWith(",")) itemPrice_skus = itemPrice_skus.Substring(0, itemPrice_skus.Length - 1);
            if (itemProperty_new.EndsWith(",")) itemProperty_new = itemProperty_new.Substring(0, itemProperty_new.Length - 1);
            if (itemOuter_id_skus.EndsWith(",")) itemOuter_id_skus = itemOuter_id_skus.Substring(0, itemOuter_id_skus.Length - 1);
            // The new colour and size pairs are appended to the stripped props. If itemProperty is
            // empty at this point, it does not end with ;, so the result starts with ;.
            if (itemProperty.EndsWith(";")) itemProperty += new_product_inputValue;
            else itemProperty = itemProperty + ";" + new_product_inputValue;
            // Stored props for this style are merged in as pid:vid entries. A pid absent from
            // itemProperty is appended. A pid present with a different vid has every entry
            // containing the pid replaced. Example: itemProperty 20000:3;122:5 with stored 122:7
            // gives 20000:3;122:7. s4[1] is read only when the pid text is found, and it throws if
            // the entry has no colon.
            string s1 = UMPropertyBLL.Instance.GetProductProps(TALRIBEXSetting.UNION_MALL_ID, item.OuterId);
            string[] s2 = s1.Split(';');
            foreach (string s3 in s2)
            {

                string[] s4 = s3.Split(':');
                if (string.IsNullOrEmpty(s3)) continue;
                if (!itemProperty.Contains(s4[0]))
                {
                    itemProperty = itemProperty + ";" + s3;
                }
                else if (itemProperty.Contains(s4[0]) && !itemProperty.Contains(s4[1]))
                {
                    string[] s5 = itemProperty.Split(';');
                    foreach (string s6 in s5)
                    {
                        if (s6.Contains(s4[0]))
                        {
                            itemProperty = itemProperty.Replace(s6, s3);
                        }
                    }
                }

            }

            string new_product_props_new = new_product_props;
            int ageType = 0;
            if (item.Cid != 50009032)
            {
                int isBig = 0;
                if (!Tools.Instance.CheckStyleGender(item.OuterId.Substring(0, 11))) isBig = 0;
                else isBig = 1;

                ageType = Tools.Instance.CheckStylePlace(item.OuterId.Substring(0, 11));
                if (isBig == 0)
                {

                    if (ageType == 30 || ageType == 40)
                    {
                        // Replacements run longest name first because each shorter name is the
                        // tail of a longer one. Replacing 大码; before 加大码; would turn 加大码; into 加大码
                        // followed by the 大码 values. Once a longer name is replaced it no longer
                        // ends in ;, so the shorter patterns skip it.
                        new_product_props_new = new_product_props_new.Replace("加加大码;", "加加大码(180/94A);");
                        new_product_props_new = new_product_props_new.Replace("加大码;", "加大码(180/90A);");
                        new_product_props_new = new_product_props_new.Replace("加小码;", "加小码(160/70A);");
                        new_product_props_new = new_product_props_new.Replace("大码;", "大码(175/84A);");
                        new_product_props_new = new_product_props_new.Replace("中码;", "中码(170/80A);");
                        new_product_props_new = new_product_props_new.Replace("小码;", "小码(165/74A);");
                    }
                    else
                    {
                        new_product_props_new = new_product_props_new.Replace("加加大码;", "加加大码(180/112A);");
                        new_product_props_new = new_product_props_new.Replace("加大码;", "加大码(180/104A);");
                        new_product_props_new = new_product_props_new.Replace("加小码;", "加小码(160/84A);");
                        new_product_props_new = new_product_props_new.Replace("大码;", "大码(175/100A);");
                        new_product_props_new = new_product_props_new.Replace("中码;", "中码(170/96A);");
                        new_product_props_new = new_product_props_new.Replace("小码;", "小码(165/92A);");
                    }
                }
                else
                {
                    // For isBig 1, only ageType 30 selects the third table. ageType 40 falls to
                    // the fourth, unlike the isBig 0 branch.
                    if (ageType == 30)
                    {
                        new_product_props_new = new_product_props_new.Replace("加加大码;", "加加大码(175/80A);");
                        new_product_props_new = new_product_props_new.Replace("加大码;", "加大码(170/74A);");
                        new_product_props_new = new_product_props_new.Replace("加小码;", "加小码(150/56A);");
                        new_product_props_new = new_product_props_new.Replace("大码;", "大码(165/68A);");
                        new_product_props_new = new_product_props_new.Replace("中码;", "中码(160/64A);");
                        new_product_props_new = new_product_props_new.Replace("小码;", "小码(155/58A);");
                    }
                    else
                    {
                        new_product_props_new = new_product_props_new.Replace("加加大码;", "加加大码(175/104A);");
                        new_product_props_new = new_product_props_new.Replace("加大码;", "加大码(170/100A);");
                        new_product_props_new = new_product_props_new.Replace("加小码;", "加小码(150/76A);");
                        new_product_props_new = new_product_props_new.Replace("大码;", "大码(165/92A);");
                        new_product_props_new = new_product_props_new.Replace("中码;", "中码(160/88A);");
                        new_product_props_new = new_product_props_new.Replace("小码;", "小码(155/84A);");
                    }
                }
                new_product_props = new_product_props_new;
            }
            else
            {
                // The combined category only gets a suffix on its one-size name. The image step
                // after the update tests new_product_props for 均码.
                new_product_props_new = new_product_props_new.Replace("均码", "均码 123CM");
                new_product_props = new_product_props_new;
            }
            // The trailing ";" of the props is dropped only now: the size names above are matched
            // with it, the last one too.
            if (new_product_props.EndsWith(";")) new_product_props = new_product_props.Substring(0, new_product_props.Length - 1);

            // One ItemUpdate sends the rebuilt props, the four parallel variant lists and the new
            // property names together. Nothing after this runs unless it returns true.
            bool result = ItemUpdate(item.NumIid, item.OuterId, itemTitle, itemPrice, itemQuantity, itemPrice_skus,
                itemOuter_id_skus, itemProperty, inputstr, input_pids, new_product_props, itemProperty_new, itemDesc, ref errmsg, inputColor);

            if (result)
            {
                // After a successful update, barcodes are refreshed for every listing found by
                // this OuterId. All old property images are then deleted before images are
                // uploaded for the new Y colours.
                ItemUpdateBarcode(itemOuterID);
                if (proplistStyle.Count > 0)
                {
                    for (int p = 0; p < proplistStyle.Count; p++)
                    {
                        SkuImageDel(IID, proplistStyle[p].Id, ref errmsg);
                    }
                }

                // Images go to the same first 21 Y colours used in the props. The combined
                // category uploads them only when its props contain the one-size name.
                if (item.Cid != 50009032)
                {
                    i = 0;
                    foreach (IDS ids in ColrIDSs)
                    {
                        if (ids.Status == "Y")
                        {
                            if (i <= 20)
                            {
                                SkuImageUpload(item.NumIid, ids.StyleID, ids.ColrID, ids.ColrPID + ":" + ids.ColrVID, ref errmsg);
                            }
                            i++;
                        }
                    }
                }
                else if (item.Cid == 50009032 && new_product_props.Contains("均码"))
                {
                    i = 0;
                    foreach (IDS ids in ColrIDSs)
                    {
                        if (ids.Status == "Y")
                        {
                            if (i <= 20)
                            {
                                SkuImageUpload(item.NumIid, ids.StyleID, ids.ColrID, ids.ColrPID + ":" + ids.ColrVID, ref errmsg);
                            }
                            i++;
                        }
                    }
                }
                // A quantity log entry marked Y is saved for every warehouse entry of the style,
                // including entries that got no slot.
                foreach (UmSkun skun in WSInvyList)
                {
                    //保存数量变动LOG
                    UMProductBLL.Instance.SaveInvyLog(TALRIBEXSetting.UNION_MALL_CHANNELID, skun.SkunID, skun.TimeStamp, int.Parse(skun.Onhand.ToString()), "Y","");
                }
            }

            #endregion
        }

        /// <summary>
        /// Rebuilds the stored listing and variant ids for this mall. Existing ids are cleared
        /// after the fetch, unless the fetch reports an error. "0" marks on-sale listings and "1"
        /// all others.
        /// </summary>
        private void GetSkus(ref string errmsg)
        {
            string fetchErr = string.Empty;
            // All approve statuses are fetched. GetItemsNew leaves out listings created 24 or more
            // months ago with approve status instock, so those are not stored again after the
            // clear.
            List<Top.Api.Domain.Item> itemsonsale = GetItemsNew(Approve_Status.ALL, ref fetchErr);
            if (!string.IsNullOrEmpty(fetchErr))
            {
                errmsg = errmsg + fetchErr;
                return;
            }
            // The clear runs only after a fetch with no error text, so a failed fetch leaves the
            // previous ids in place.
            UMProductBLL.Instance.DelSkuIDBySite(TALRIBEXSetting.UNION_MALL_ID);
            foreach (Top.Api.Domain.Item item in itemsonsale)
            {
                // Listings without an OuterId are skipped. Each listing is stored under the mall
                // id with its NumIid. Each of its variants is stored under the channel id with the
                // variant's OuterId and SkuId. Both kinds are flagged 0 or 1 by approve status.
                if (!string.IsNullOrEmpty(item.OuterId))
                {
                    if (item.ApproveStatus == "onsale")
                    {
                        UMProductBLL.Instance.GetSku(TALRIBEXSetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "0");
                    }
                    else
                    {
                        UMProductBLL.Instance.GetSku(TALRIBEXSetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "1");
                    }

                    if (item.Skus != null)
                    {
                        foreach (Top.Api.Domain.Sku sku in item.Skus)
                        {
                            if (item.ApproveStatus == "onsale")
                            {
                                UMProductBLL.Instance.GetSku(TALRIBEXSetting.UNION_MALL_CHANNELID, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "0");
                            }
                            else
                            {
                                UMProductBLL.Instance.GetSku(TALRIBEXSetting.UNION_MALL_CHANNELID, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "1");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches listings 100 per page, with count as the page index. If a page throws, the loop
        /// stops and the listings read so far are returned.
        /// </summary>
        public List<Top.Api.Domain.Item> GetItemsNew(Approve_Status stat, ref string errmsg)
        {

            List<Top.Api.Domain.Item> items = new List<Top.Api.Domain.Item>();
            // count is the zero-based page index, sent with a page size of 100.
            int count = 0;
            while (true)
            {
                try
                {
                    List<Top.Api.Domain.Item> item = new List<Top.Api.Domain.Item>();
                    SyncServiceClient sc = new SyncServiceClient();
                    // A new client is created for each page.
                    GetItemsResponse result = sc.GetItems(stat, count, 100, TALRIBEXSetting.UNION_MALL_NAME);
                    // An error page replaces errmsg with its message and may send mail, but it
                    // does not end the loop by itself. Only the page check below or an exception
                    // ends it.
                    if (result.IsError)
                    {
                        errmsg = result.ErrMsg;
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<span>TALRIBEX 运行ItemsOnsaleGetResponse时出错:");
                            sb.AppendLine("</br>");
                            sb.AppendLine("出错信息:" + result.ErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("error code: " + result.ErrMsg);
                            sb.AppendLine("</br>");
                            sb.AppendLine("详细参数: ");
                            sb.AppendLine("</br>");
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作人: " + Environment.UserName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("操作机号: " + Environment.MachineName);
                            sb.AppendLine("</br>");
                            sb.AppendLine("</span>");
                            ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F")
                            , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T")
                            , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 运行ItemsOnsaleGetResponse方法时出错", sb.ToString());
                        }
                    }
                    else
                    {
                        foreach (GetItemResponse Itemres in result.Items)
                        {
                            Top.Api.Response.ItemSellerGetResponse entity = Top.Api.Util.TopUtils.ParseResponse<Top.Api.Response.ItemSellerGetResponse>(Itemres.ItemResponse);
                            if (!entity.IsError)
                            {
                                //创建超过两年且已下架的商品不再处理
                                if ((DateTime.Parse(entity.Item.Created) <= DateTime.Now.AddMonths(-24) && entity.Item.ApproveStatus.ToLower() == "instock"))
                                {
                                    continue;
                                }
                                if (!items.Contains(entity.Item)) items.Add(entity.Item);

                            }

                        }
                    }
                    // Integer division sets the last page index. Example: a total of 250 gives 2,
                    // so pages 0, 1 and 2 are read. A total of 200 also gives 2, and page 2 may be
                    // empty. A total below 100 reads only page 0.
                    if (count >= (result.Count / 100))
                    {
                        break;
                    }
                    count += 1;
                }
                catch (Exception e)
                {
                    // Each distinct message is added once, then the loop ends with the listings
                    // gathered so far.
                    if (!errmsg.Contains(e.Message)) errmsg = errmsg + e.Message + " ";
                    Log(e.Message, "F");
                    break;
                }
            }

            return items;


        }

        /// <summary>
        /// Looks up variants by outer code and returns the held quantity of the first one whose
        /// OuterId equals skuID exactly. An error response, no variants or no exact match gives 0.
        /// The value passes through int.Parse, so a held quantity beyond int range throws.
        /// </summary>
        private int GetSkuWithholdQty(string skuID)
        {
            int qty = 0;
            Top.Api.Request.SkusCustomGetRequest req = new SkusCustomGetRequest();
            req.OuterId = skuID;
            req.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
            Top.Api.Response.SkusCustomGetResponse result = TaobaoClient.Instance.SyncClient.SkusCustomGetExecute2(req, TALRIBEXSetting.UNION_MALL_NAME);
            if (!result.IsError && result.Skus != null)
            {
                foreach (Top.Api.Domain.Sku skuEntity in result.Skus)
                {
                    if (skuEntity.OuterId == skuID)
                    {
                        qty = int.Parse(skuEntity.WithHoldQuantity.ToString());
                        break;
                    }
                }
            }
            else
            {
                qty = 0;
            }
            return qty;
        }

        /// <summary>
        /// Finds every listing for the style and, for each listing with variants, sends the variant
        /// ids and their barcodes in one request. The returned Request is the one created at the
        /// start and is not filled in. Failures reach only the log and mail, and err1 stays within
        /// this call.
        /// </summary>
        public Request ItemUpdateBarcode(string styleID)
        {
            Request req = new Request();
            string err1 = "";
            List<Top.Api.Domain.Item> entitys = GetSearchItem(styleID, ref err1);

            if (!string.IsNullOrEmpty(styleID) && entitys != null)
            {
                if (entitys.Count > 0)
                {
                    foreach (Top.Api.Domain.Item itemEntity in entitys)
                    {
                        //取得skus Barcode
                        string skusBarcodeList = "";
                        string stylelist = "";
                        string Ridlist = "";
                        if (itemEntity.Skus == null)
                            continue;
                        // Both lists keep a trailing comma and follow the variant order. The
                        // barcodes from GetSkusBarcode must come back in the order of the outer
                        // codes passed, so they line up with Ridlist.
                        foreach (Top.Api.Domain.Sku sk in itemEntity.Skus)
                        {
                            stylelist = stylelist + sk.OuterId + ",";
                            Ridlist += sk.SkuId + ",";
                        }
                        skusBarcodeList = UMProductBLL.Instance.GetSkusBarcode(stylelist);
                        ItemBarcodeUpdateRequest re = new ItemBarcodeUpdateRequest();
                        try
                        {
                            string itemError = string.Empty;
                            re.ItemId = itemEntity.NumIid;
                            re.SkuIds = Ridlist;
                            re.SkuBarcodes = skusBarcodeList;
                            ItemBarcodeUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemBarcodeUpdateExecute2(re, TALRIBEXSetting.UNION_MALL_NAME);

                            // An error response adds its sub-message to err1, or its main message
                            // when there is no sub-message. It mails only when SendEmailStat is Y.
                            if (response.IsError)
                            {
                                Log("Taobao ItemUpdateBarcode error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");
                                if (response.SubErrMsg != null)
                                {
                                    if (!err1.Contains(response.SubErrMsg)) err1 = err1 + response.SubErrMsg + " ";
                                }
                                else
                                {
                                    if (!err1.Contains(response.ErrMsg)) err1 = err1 + response.ErrMsg + " ";
                                }
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    StringBuilder sb = new StringBuilder();
                                    sb.AppendLine("<span>TALRIBEX 调用ItemUpdateBarcode方法时出错:");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("出错信息: " + response.ErrMsg + " " + (response.SubErrMsg ?? string.Empty));
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("详细参数: ");
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Sku= " + styleID);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Iid= " + re.ItemId);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("商品Desc: " + re.SkuBarcodes);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作人: " + Environment.UserName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("操作机号: " + Environment.MachineName);
                                    sb.AppendLine("</br>");
                                    sb.AppendLine("</span>");
                                    ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 调用ItemUpdateBarcode方法时出错", sb.ToString());
                                }
                            }
                        }

                        catch (Exception e)
                        {
                            if (!err1.Contains(e.Message)) err1 = err1 + e.Message + " ";
                            // This matches the localized null-reference message text. Only that
                            // case is retried, once, after 30 seconds; an exception from the retry
                            // is added to err1. Every other exception is mailed without checking
                            // SendEmailStat.
                            if (e.Message.Contains("未将对象引用设置到对象的实例"))
                            {
                                System.Threading.Thread.Sleep(30000);
                                try
                                {
                                ItemBarcodeUpdateResponse ee = TaobaoClient.Instance.SyncClient.ItemBarcodeUpdateExecute2(re, TALRIBEXSetting.UNION_MALL_NAME);
                                if (ee.IsError)
                                {
                                    Log("Taobao ItemUpdateBarcode error msg:" + ee.ErrMsg + "; error code: " + ee.ErrCode, "F");
                                    // In the retry, an error without a sub-message is only logged
                                    // and mailed, not added to err1.
                                    if (ee.SubErrMsg != null)
                                    {
                                        if (!err1.Contains(ee.SubErrMsg)) err1 = err1 + ee.SubErrMsg + " ";
                                    }
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        sb.AppendLine("<span>TALRIBEX 调用ItemUpdateBarcode方法时出错:");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("出错信息: " + ee.ErrMsg + " " + (ee.SubErrMsg ?? string.Empty));
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("详细参数: ");
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Sku= " + styleID);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Iid= " + re.ItemId);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("商品Desc: " + re.SkuBarcodes);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作人: " + Environment.UserName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("操作机号: " + Environment.MachineName);
                                        sb.AppendLine("</br>");
                                        sb.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F")
                                        , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T")
                                        , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 调用ItemUpdateBarcode方法时出错", sb.ToString());
                                    }
                                }
                                }
                                catch (Exception retryEx)
                                {
                                    if (!err1.Contains(retryEx.Message)) err1 = err1 + retryEx.Message + " ";
                                }
                            }
                            else
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("<span>TALRIBEX 调用ItemUpdateBarcode方法时出错:");
                                sb.AppendLine("</br>");
                                sb.AppendLine("出错信息: " + e.Message);
                                sb.AppendLine("</br>");
                                sb.AppendLine("详细参数: ");
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Sku= " + styleID);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Iid= " + re.ItemId);
                                sb.AppendLine("</br>");
                                sb.AppendLine("商品Desc: " + re.SkuBarcodes);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作人: " + Environment.UserName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("操作机号: " + Environment.MachineName);
                                sb.AppendLine("</br>");
                                sb.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F")
                                , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T")
                                , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 调用ItemUpdateBarcode方法时出错", sb.ToString());
                            }
                        }

                    }
                }

            }
            else
            {
                // This branch is reached when styleID is empty or the search returned null. An
                // empty list reaches neither branch and nothing happens. This mail is sent without
                // checking SendEmailStat.
                Log(styleID + "在" + TALRIBEXSetting.UNION_MALL_NAME + "没有上款", "F");
                ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F")
                      , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T")
                      , Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"), "TALRIBEX 调用ItemUpdateBarcode方法时出错", styleID + "在" + TALRIBEXSetting.UNION_MALL_NAME + "没有上款");
            }
            return req;
        }
    }
}
