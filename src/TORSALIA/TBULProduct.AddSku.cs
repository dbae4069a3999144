/*
 * Brings an existing listing's colour and size SKUs into line with current stock, and reads
 * listings back from the platform. AddSkuInExistsItem loads the listing and maps its property
 * pairs onto colour and size slots from normalColrIDS and normalSizeIDS. Stock rows then claim
 * slots, SKUs whose slots no stock row claimed are deleted, and parallel property, quantity, price
 * and outer-id lists are rebuilt and sent in one ItemUpdate. After that, barcodes are refreshed
 * through ItemUpdateBarcode and colour images are replaced. Slot state lives only in each IDS
 * Status: "U" marks a slot the listing used, "Y" one claimed by stock, and "N" or "U" count as
 * free. GetItemsNew pages through listings for GetSkus, which clears and rebuilds the stored SKU
 * ids for the site, and GetSkuWithholdQty supplies the held quantity that is subtracted from
 * stock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using UnionMallBll;
using UnionMallEntity;
using System.Threading;
using System.Configuration;
using Top.Api.Util;
using Top.Api;
using UnionMallSync.tmallsync;


namespace UnionMallSync.TORSALIA
{
    public partial class TBULProduct : Handler, ISyncProduct
    {
        #region public void AddSkuInExistsItem(long IID, ref string errmsg)
        /// <summary>
        /// Runs in a fixed order: slot marking from the listing, colour pass, size pass, deletion
        /// of unclaimed SKUs, list building, property merge, size-name rewrite, then the update and
        /// its follow-ups. Each pass reads the Status values left by the one before, so reordering
        /// the passes changes which SKUs survive. errmsg collects text from the platform calls
        /// along the way.
        /// </summary>
        public void AddSkuInExistsItem(long IID, ref string errmsg)
        {
            // When no listing comes back, the method only writes a log line; nothing below runs,
            // so no stock or SKU data is touched.
            Top.Api.Domain.Item item = GetItem(IID, ref errmsg);
            if (item == null)
            {
                Log("该款式已经在TBUL删除，请重新上款", "F");
            }
            else
            {
                string Props = item.Props;
                string Title = item.Title;
                string Price = item.Price;
                string Quantity = string.Empty;
                string Price1 = string.Empty;
                string brand = string.Empty;
                string InputStr = item.InputStr;
                string OuterId = item.OuterId;
                string InputPids = item.InputPids;
                string skuIDs = string.Empty;
                string newProps = string.Empty;
                // arr stays the unmodified split of the listing's property string. Props itself is
                // edited further down, but matching and removal always test against these original
                // pairs.
                string[] arr = Props.Split(';');
                string skuOuterIds = string.Empty;
                string Desc = item.Desc;
                long Cid = item.Cid;
                // Season is only compared with "KID" below. That value turns on the
                // three-character size fallback and the add-before-last-delete step.
                string Season = UMProductBLL.Instance.GetStyleBrand(item.OuterId); //提取品牌
                // A listing without SKUs gets an empty list, so the sort works and the delete pass
                // further down is simply skipped.
                System.Collections.Generic.List<Top.Api.Domain.Sku> _skus = item.Skus ?? new System.Collections.Generic.List<Top.Api.Domain.Sku>();
                _skus.Sort(new CmpClassName());
                System.Collections.Generic.List<Top.Api.Domain.PropImg> piList = item.PropImgs;
                // skulist holds the stock rows (SkunID, ColorID, SizeID, Onhand, TimeStamp) that
                // every later pass reads. It is also the list that gets sorted in place at the
                // size pass.
                List<UmSkun> skulist = UMProductBLL.Instance.GetStyleWSInvy(item.OuterId, TBULSetting.UNION_MALL_ID, 3);

                // Each slot carries a fixed PID:VID plus IDs, a name and a Status. The passes
                // below overwrite a slot's IDs and name in place, so a slot keeps its property
                // value while it may come to hold a different stock colour or size.
                List<IDS> Cids = normalColrIDS(item.Cid.ToString());
                List<IDS> Sids = normalSizeIDS(item.Cid.ToString());

                // For each property pair on the listing, the first colour slot and the first size
                // slot whose PID and VID both occur in the pair text are marked "U". The check is
                // a substring test on the pair text, not an exact comparison of the pair.
                foreach (string arrStr in arr)
                {
                    foreach (IDS col in Cids)
                    {
                        if (arrStr.Contains(col.ColrPID) && arrStr.Contains(col.ColrVID))
                        {
                            col.Status = "U";
                            break;
                        }
                    }
                    foreach (IDS col in Sids)
                    {
                        if (arrStr.Contains(col.SizePID) && arrStr.Contains(col.SizeVID))
                        {
                            col.Status = "U";
                            break;
                        }
                    }
                }
                // StatusSort fixes the order of the colour slots before any free slot is claimed.
                // The colour passes below always take the first free slot in this order.
                Cids.Sort(new StatusSort());
                // GetStyleColr reduces the stock rows to colours. For cid 50009032 the whole row
                // list is used instead, so each colour-size row takes its own colour slot, and
                // that slot is named colour name plus size name.
                List<UmSkun> umskun = UMProductBLL.Instance.GetStyleColr(skulist);
                if (Cid == 50009032)
                {
                    umskun = skulist;
                }
                // onhandSort decides which stock colour claims a free slot first. Once no free
                // slot is left, later colours in this order get none and are left out of the
                // update.
                umskun.Sort(new onhandSort());
                foreach (UmSkun con in umskun)
                {
                    bool existsColor = false;
                    bool updateColor = false;
                    #region 更新颜色
                    // A colour already sits in a slot when ColrID and StyleID both match, or
                    // ColrID and SizeID for cid 50009032. Such a slot keeps whatever status it
                    // had.
                    foreach (IDS colrid in Cids)
                    {
                        if (Cid == 50009032)
                        {
                            if ((colrid.ColrID == con.ColorID) && colrid.SizeID == con.SizeID)
                            {
                                existsColor = true;
                            }
                        }
                        else
                        {
                            if ((colrid.ColrID == con.ColorID) && colrid.StyleID == con.StyleID)
                            {
                                existsColor = true;
                            }
                        }
                    }
                    if (!existsColor)
                    {
                        // The first slot in status "N" or "U" is taken and turned to "Y". When a
                        // "U" slot is reused, the listing's existing PID:VID now carries the stock
                        // colour, so SKUs on that value are not queued for deletion later.
                        foreach (IDS colrid in Cids)
                        {
                            if (colrid.Status == "N" || colrid.Status == "U")
                            {
                                if (Cid == 50009032)
                                {
                                    colrid.ColrID = con.ColorID;
                                    colrid.ColrName = con.ColorName + con.SizeName;
                                    colrid.Status = "Y";
                                    colrid.StyleID = con.StyleID;
                                    colrid.SizeID = con.SizeID;
                                }
                                else
                                {
                                    colrid.ColrID = con.ColorID;
                                    colrid.ColrName = con.ColorName;
                                    colrid.Status = "Y";
                                    colrid.StyleID = con.StyleID;
                                }
                                break;
                            }
                        }
                    }

                    #endregion
                }

                // umskunSize is the same list object as skulist, so sizeSort reorders skulist
                // itself. The first-match lookups over skulist later on run in this order. For cid
                // 50009032, umskun was this same list too.
                List<UmSkun> umskunSize = skulist;
                umskunSize.Sort(new sizeSort());
                foreach (UmSkun usize in umskunSize)
                {
                    bool existsColor = false;
                    bool existsSize = false;
                    #region 更新尺寸
                    // Here a colour counts as present by ColrID alone, unlike the colour pass. A
                    // colour given a slot here gets no StyleID, and its SKU keys built later start
                    // with an empty StyleID.
                    foreach (IDS colrid in Cids)
                    {
                        if (colrid.ColrID == usize.ColorID)
                        {
                            existsColor = true;
                        }
                    }
                    if (!existsColor)
                    {
                        foreach (IDS colrid in Cids)
                        {
                            if (colrid.Status == "N" || colrid.Status == "U")
                            {
                                colrid.ColrID = usize.ColorID;
                                colrid.ColrName = usize.ColorName;
                                colrid.Status = "Y";
                                break;
                            }
                        }
                    }

                    // A size slot matches when its SizeID equals the row's, or when
                    // Tools.Instance.getSizeId maps the slot's name to that SizeID for this style.
                    // A matching slot that is already "Y" still counts as found, so a size shared
                    // by several colours claims only one slot.
                    foreach (IDS szid in Sids)
                    {
                        if (szid.SizeID == usize.SizeID || Tools.Instance.getSizeId(OuterId, szid.SizeName) == usize.SizeID)
                        {
                            if (szid.Status == "N" || szid.Status == "U")
                            {
                                szid.SizeID = usize.SizeID;
                                szid.SizeName = usize.SizeName;
                                szid.Status = "Y";
                                existsSize = true;
                                break;
                            }
                            else
                            {
                                existsSize = true;
                                break;
                            }
                        }
                    }
                    if (!existsSize)
                    {
                        // KID styles outside the listed cids get one more chance: a slot whose
                        // name equals the first three characters of the stock size name. A shorter
                        // size name is compared whole.
                        if (Season == "KID" && item.Cid != 50024824 && item.Cid != 50006584 && item.Cid != 50006993 && item.Cid != 50006217 && item.Cid != 50006998)
                        {
                            foreach (IDS szid in Sids)
                            {
                                // Example: a stock size named "110cm" compares as "110", while a
                                // name of two characters is compared whole.
                                if (szid.SizeName == (usize.SizeName.Length >= 3 ? usize.SizeName.Substring(0, 3) : usize.SizeName))
                                {
                                    if (szid.Status == "N" || szid.Status == "U")
                                    {
                                        szid.SizeID = usize.SizeID;
                                        szid.SizeName = usize.SizeName;
                                        szid.Status = "Y";
                                        existsSize = true;
                                        break;
                                    }
                                }
                            }
                        }
                        // As a last resort, the first free size slot is overwritten with this
                        // size. When no slot is free, the size is dropped and gets no SKU.
                        if (!existsSize)
                        {
                            foreach (IDS szid in Sids)
                            {
                                if (szid.Status == "N" || szid.Status == "U")
                                {
                                    szid.SizeID = usize.SizeID;
                                    szid.SizeName = usize.SizeName;
                                    szid.Status = "Y";
                                    break;
                                }
                            }
                        }
                    }
                    #endregion
                }
                // After both passes, a slot still "U" was used by the listing and claimed by no
                // stock row. Each such colour is paired with every "Y" or "U" size, then each such
                // size with every "Y" or "U" colour. Example: colour c "U", sizes s1 "U" and s2
                // "Y" give c;s1, c;s2 and then c;s1 again.
                ArrayList propsSkuId = new ArrayList();
                foreach (IDS col in Cids)
                {
                    if (col.Status == "U")
                    {
                        foreach (IDS sz in Sids)
                        {
                            if (sz.Status == "Y" || sz.Status == "U")
                                propsSkuId.Add(col.ColrPID + ":" + col.ColrVID + ";" + sz.SizePID + ":" + sz.SizeVID);
                        }
                    }
                }

                foreach (IDS sz in Sids)
                {
                    if (sz.Status == "U")
                    {
                        foreach (IDS col in Cids)
                        {
                            if (col.Status == "Y" || col.Status == "U")
                                propsSkuId.Add(col.ColrPID + ":" + col.ColrVID + ";" + sz.SizePID + ":" + sz.SizeVID);
                        }
                    }
                }
                // For cids 50009032, 50007003 and 50009047 with no size slots, SKUs are keyed by
                // colour alone, so each unclaimed colour is queued as a plain PID:VID.
                if (Sids.Count == 0 && (Cid == 50009032 || Cid == 50007003 || Cid == 50009047))
                {
                    foreach (IDS col in Cids)
                    {
                        if (col.Status == "U")
                        {
                            propsSkuId.Add(col.ColrPID + ":" + col.ColrVID);
                        }
                    }
                }
                // delskuCount starts at the listing's SKU count and drops by one for each
                // successful SkuDel. The pass stops once it reaches zero, and a SKU is only
                // touched when its Properties equal the queued string exactly.
                if (_skus.Count > 0)
                {
                    //删除SKU                
                    bool bo = false;
                    int delskuCount = _skus.Count;
                    for (int i = 0; i < propsSkuId.Count; i++)
                    {
                        if (delskuCount == 0)
                        {
                            break;
                        }
                        string prop = propsSkuId[i].ToString();
                        Del = 0;
                        for (int j = 0; j < _skus.Count; j++)
                        {
                            if (_skus[j].Properties == prop)
                            {
                                string properties = _skus[j].Properties;
                                long quantity = _skus[j].Quantity;
                                string skuOuterId = _skus[j].OuterId;
                                // Before the listing's last counted SKU is deleted, KID styles and
                                // the three listed cids first add a SKU built from a "Y" colour.
                                // bo turns true after one successful SkuAdd, so later deletions go
                                // straight to SkuDel.
                                if (delskuCount == 1 && !bo)
                                {
                                    if (Season == "KID" || Cid == 50009032 || Cid == 50007003 || Cid == 50009047)
                                    {
                                        foreach (IDS col in Cids)
                                    {
                                        string szskun = null;
                                        long onhand = 0;
                                        string prop1 = null;
                                        if (col.Status == "Y")//添加至少一个颜色
                                        {
                                                // The key is StyleID+ColrID+SizeID. The loop takes
                                                // the first "Y" size whose stock row has nonzero
                                                // Onhand. When none has stock, the last "Y" size
                                                // checked is kept with onhand 0 and is still sent to
                                                // SkuAdd.
                                                if (Sids.Count > 0)
                                                {
                                                    foreach (IDS szid in Sids)
                                                    {
                                                        if (szid.Status == "Y")
                                                        {
                                                            szskun = col.StyleID + col.ColrID + szid.SizeID;
                                                            prop1 = col.ColrPID + ":" + col.ColrVID + ";" + szid.SizePID + ":" + szid.SizeVID;
                                                            foreach (UmSkun usku in skulist)
                                                            {
                                                                if (szskun == usku.SkunID)
                                                                {
                                                                    onhand = usku.Onhand;
                                                                    break;
                                                                }
                                                            }
                                                            if (onhand != 0)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // The key OuterId+ColrID is compared with the first
                                                    // 13 characters of each SkunID, and the matched full
                                                    // SkunID becomes the new SKU's outer id. A colour
                                                    // whose matched onhand is 0 is skipped and no add is
                                                    // tried for it.
                                                    szskun = item.OuterId + col.ColrID;
                                                    prop1 = col.ColrPID + ":" + col.ColrVID;
                                                    foreach (UmSkun usku in skulist)
                                                    {
                                                        if (szskun == usku.SkunID.Substring(0, 13))
                                                        {
                                                            szskun = usku.SkunID;
                                                            onhand = usku.Onhand;
                                                            break;
                                                        }
                                                    }
                                                    if (onhand == 0)
                                                    {
                                                        continue;
                                                    }
                                                }
                                        }
                                        // prop1 stays null for a colour that is not "Y", so no add
                                        // is attempted for that colour.
                                        if (prop1 != null)
                                        {
                                            bo = SkuAdd(IID, prop1, Price, onhand, szskun, ref errmsg);
                                        }
                                        if (bo)
                                        {
                                            break;
                                        }
                                    }
                                }
                                }
                                bool result = false;
                                // The quantity passed is one above the SKU's stock. When a delete
                                // fails, this property string is left. When it succeeds, the loop
                                // moves to the next property string.
                                result = SkuDel(item.NumIid, properties, (int)quantity + 1, skuOuterId, ref _skus, ref errmsg);
                                if (!result)
                                    break;
                                else
                                {
                                    delskuCount--;
                                    break;
                                }
                            }
                        }
                    }
                }
                // Count <= 20 lets Count 0 through 20 pass, so at most 21 "Y" colours enter skuIDs
                // and newProps. The stock lists and image uploads below use the same cap and the
                // same slot order, so the lists stay aligned. Each skuIDs entry reads
                // "PID:VID:ColrID  Name;".
                int Count = 0;
                string imgstr = string.Empty;
                foreach (IDS col in Cids)
                {
                    if (col.Status == "Y")
                    {
                        if (Count <= 20)
                        {
                            skuIDs = skuIDs + col.ColrPID + ":" + col.ColrVID + ":" + col.ColrID + "  " + col.ColrName + ";";
                            newProps = newProps + col.ColrPID + ":" + col.ColrVID + ";";
                            if (Cid == 50000671)
                            {
                                // For cid 50000671, imgstr pairs each included colour with the
                                // fixed value shown and is passed as the last ItemUpdate argument.
                                imgstr = imgstr + col.ColrPID + ":" + col.ColrVID + ":28320;";
                            }
                        }
                        Count++;
                    }
                    // Every original pair containing any colour slot's PID is cut from Props,
                    // whatever that slot's status, so newProps replaces the whole colour set.
                    // Example: cutting "C:3" from "A:1;B:2;C:3" finds no "C:3;", so the second
                    // Replace leaves "A:1;B:2;", and the trailing ";" is handled when newProps is
                    // appended.
                    for (int i = 0; i < arr.Length; i++)
                    {
                        if (arr[i].Contains(col.ColrPID))
                        {
                            Props = Props.Replace(arr[i] + ";", "");
                            Props = Props.Replace(arr[i], "");
                        }
                    }
                }
                // Every "Y" size slot is included here, with no count cap.
                foreach (IDS sz in Sids)
                {
                    if (sz.Status == "Y")
                    {
                        skuIDs = skuIDs + sz.SizePID + ":" + sz.SizeVID + ":" + sz.SizeName + ";";
                        newProps = newProps + sz.SizePID + ":" + sz.SizeVID + ";";
                    }
                    for (int i = 0; i < arr.Length; i++)
                    {
                        if (arr[i].Contains(sz.SizePID))
                        {
                            Props = Props.Replace(arr[i] + ";", "");
                            Props = Props.Replace(arr[i], "");
                        }
                    }
                }
                // For cid 50006993, the fixed pair is added to skuIDs and newProps, and the same
                // pair is appended to every SKU combination in the stock lists below.
                if (Cid == 50006993)
                {
                    skuIDs += "20017:7661002:4-8岁;";
                    newProps += "20017:7661002;";
                }

                #region 获取库存信息
                // This builds five lists in step: brand holds each SKU's property combination,
                // Quantity its stock, Price1 the item price repeated, and skuOuterIds its key.
                // Entries at the same comma position describe one SKU, in "Y" colour then "Y" size
                // order.
                Count = 0;
                foreach (IDS col in Cids)
                {
                    if (col.Status == "Y")
                    {
                        if (Count <= 20)
                        {
                            if (Sids.Count > 0)
                            {
                                foreach (IDS szid in Sids)
                                {
                                    if (szid.Status == "Y")
                                    {
                                        string szskun;
                                        string Qty = "0";
                                        szskun = col.StyleID + col.ColrID + szid.SizeID;
                                        if (Cid == 50006993)
                                        {
                                            brand = brand + col.ColrPID + ":" + col.ColrVID + ";" + szid.SizePID + ":" + szid.SizeVID + ";20017:7661002,";
                                        }
                                        else
                                        {
                                            brand = brand + col.ColrPID + ":" + col.ColrVID + ";" + szid.SizePID + ":" + szid.SizeVID + ",";
                                        }
                                        foreach (UmSkun usku in skulist)
                                        {
                                            if (szskun == usku.SkunID)
                                            {
                                                // The held quantity is subtracted and the result is
                                                // floored at 0. Example: Onhand 5 with 2 held gives
                                                // "3", and Onhand 5 with 7 held gives "0". Each size
                                                // combination makes one GetSkuWithholdQty request.
                                                int withholdQty = GetSkuWithholdQty(szskun);
                                                Qty = (int.Parse(usku.Onhand.ToString()) - withholdQty < 0 ? 0 : int.Parse(usku.Onhand.ToString()) - withholdQty).ToString();
                                                break;
                                            }
                                        }
                                        Quantity = Quantity + Qty + ",";
                                        Price1 = Price1 + Price + ",";
                                        skuOuterIds = skuOuterIds + szskun + ",";
                                    }
                                }
                            }
                            else
                            {
                                string szskun;
                                string Qty = "0";
                                // Without size slots, the quantity is the raw Onhand with nothing
                                // subtracted. Cid 50009032 needs an exact key match, while other
                                // cids match on the first 13 characters of SkunID. When no row
                                // matches, the built key is kept and the quantity stays "0".
                                if (Cid == 50009032)
                                {
                                    szskun = item.OuterId + col.ColrID + col.SizeID;
                                    brand = brand + col.ColrPID + ":" + col.ColrVID + ",";
                                    foreach (UmSkun usku in skulist)
                                    {
                                        if (szskun == usku.SkunID)
                                        {
                                            szskun = usku.SkunID;
                                            Qty = usku.Onhand.ToString();
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    szskun = item.OuterId + col.ColrID;
                                    brand = brand + col.ColrPID + ":" + col.ColrVID + ",";
                                    foreach (UmSkun usku in skulist)
                                    {
                                        if (szskun == usku.SkunID.Substring(0, 13))
                                        {
                                            szskun = usku.SkunID;
                                            Qty = usku.Onhand.ToString();
                                            break;
                                        }
                                    }
                                }
                                Quantity = Quantity + Qty + ",";
                                Price1 = Price1 + Price + ",";
                                skuOuterIds = skuOuterIds + szskun + ",";
                            }
                            Count++;
                        }
                    }
                }
                #endregion

                // Trailing separators are dropped so every list ends on its last entry. newProps
                // is joined to the trimmed Props with exactly one ";".
                if (newProps.EndsWith(";")) newProps = newProps.Substring(0, newProps.Length - 1);
                if (Quantity.EndsWith(",")) Quantity = Quantity.Substring(0, Quantity.Length - 1);
                if (Price1.EndsWith(",")) Price1 = Price1.Substring(0, Price1.Length - 1);
                if (skuOuterIds.EndsWith(",")) skuOuterIds = skuOuterIds.Substring(0, skuOuterIds.Length - 1);
                if (brand.EndsWith(",")) brand = brand.Substring(0, brand.Length - 1);
                if (Props.EndsWith(";")) Props = Props + newProps;
                else Props = Props + ";" + newProps;

                // Stored property pairs are merged into Props. A PID not found in Props is
                // appended, and a PID found but with a different VID has every Props segment
                // containing it replaced. Example: Props "A:1;B:2" with stored "B:3;D:4" becomes
                // "A:1;B:3;D:4". Both tests are substring tests on the whole Props text.
                string Propstr2 = UMPropertyBLL.Instance.GetProductProps(TBULSetting.UNION_MALL_ID, item.OuterId);
                string[] arr2 = Propstr2.Split(';');
                foreach (string str in arr2)
                {
                    string[] arr3 = str.Split(':');
                    if (string.IsNullOrEmpty(str))
                    {
                        continue;
                    }
                    if (!Props.Contains(arr3[0]))
                    {
                        Props = Props + ";" + str;
                    }
                    else if (Props.Contains(arr3[0]) && !Props.Contains(arr3[1]))
                    {
                        string[] arr4 = Props.Split(';');
                        foreach (string st in arr4)
                        {
                            if (st.Contains(arr3[0]))
                            {
                                Props = Props.Replace(st, str);
                            }
                        }
                    }
                }
                #region 尺码转换

                string skuIDs2 = skuIDs;
                int in1 = 0;
                int A1 = 0;
                if (Cid != 50009032)
                {

                    if (!Tools.Instance.CheckStyleGender(item.OuterId.Substring(0, 11))) in1 = 0; else in1 = 1;
                    A1 = Tools.Instance.CheckStylePlace(item.OuterId.Substring(0, 11));
                    if (in1 == 0)
                    {
                        if (A1 == 30 || A1 == 40)
                        {
                            // The longest names go first because each Replace consumes the ";"
                            // after the name. Example: "加大码;" becomes "加大码(180/90A);", so the
                            // later "大码;" rule no longer matches it. If "大码;" ran first, it would
                            // rewrite the tail of "加大码;" with the wrong figures.
                            skuIDs2 = skuIDs2.Replace("加加大码;", "加加大码(180/94A);");
                            skuIDs2 = skuIDs2.Replace("加大码;", "加大码(180/90A);");
                            skuIDs2 = skuIDs2.Replace("加小码;", "加小码(160/70A);");
                            skuIDs2 = skuIDs2.Replace("大码;", "大码(175/84A);");
                            skuIDs2 = skuIDs2.Replace("中码;", "中码(170/80A);");
                            skuIDs2 = skuIDs2.Replace("小码;", "小码(165/74A);");
                        }
                        else
                        {
                            skuIDs2 = skuIDs2.Replace("加加大码;", "加加大码(180/112A);");
                            skuIDs2 = skuIDs2.Replace("加大码;", "加大码(180/104A);");
                            skuIDs2 = skuIDs2.Replace("加小码;", "加小码(160/84A);");
                            skuIDs2 = skuIDs2.Replace("大码;", "大码(175/100A);");
                            skuIDs2 = skuIDs2.Replace("中码;", "中码(170/96A);");
                            skuIDs2 = skuIDs2.Replace("小码;", "小码(165/92A);");
                        }
                    }
                    else
                    {
                        if (A1 == 30)
                        {
                            skuIDs2 = skuIDs2.Replace("加加大码;", "加加大码(175/80A);");
                            skuIDs2 = skuIDs2.Replace("加大码;", "加大码(170/74A);");
                            skuIDs2 = skuIDs2.Replace("加小码;", "加小码(150/56A);");
                            skuIDs2 = skuIDs2.Replace("大码;", "大码(165/68A);");
                            skuIDs2 = skuIDs2.Replace("中码;", "中码(160/64A);");
                            skuIDs2 = skuIDs2.Replace("小码;", "小码(155/58A);");
                        }
                        else
                        {
                            skuIDs2 = skuIDs2.Replace("加加大码;", "加加大码(175/104A);");
                            skuIDs2 = skuIDs2.Replace("加大码;", "加大码(170/100A);");
                            skuIDs2 = skuIDs2.Replace("加小码;", "加小码(150/76A);");
                            skuIDs2 = skuIDs2.Replace("大码;", "大码(165/92A);");
                            skuIDs2 = skuIDs2.Replace("中码;", "中码(160/88A);");
                            skuIDs2 = skuIDs2.Replace("小码;", "小码(155/84A);");
                        }
                    }
                    skuIDs = skuIDs2;
                }
                else 
                {
                    // For cid 50009032 there is no gender or place lookup: every occurrence of
                    // "均码" gets the suffix, with or without a following ";".
                    skuIDs2 = skuIDs2.Replace("均码", "均码 123CM");
                    skuIDs = skuIDs2;
                }
                // The trailing ";" of skuIDs is dropped only now: the size names above are matched
                // with it, the last one too.
                if (skuIDs.EndsWith(";")) skuIDs = skuIDs.Substring(0, skuIDs.Length - 1);
                #endregion
                // All edits go out in this single ItemUpdate. Barcodes, images and the inventory
                // log are only touched when it succeeds.
                bool bl = ItemUpdate(item.NumIid, item.OuterId, Title, Price, Quantity, Price1, brand, Props, InputStr, InputPids, skuIDs, skuOuterIds, Desc, ref errmsg, imgstr);
                if (bl)
                {
                    // Barcodes are refreshed after the SKU update, so the SKUs read back by
                    // ItemUpdateBarcode's search are the updated ones.
                    ItemUpdateBarcode(OuterId);
                    #region 删除图片，上传图片
                    // All existing property images are deleted by id, without checking each
                    // result. Images are then uploaded for the same first 21 "Y" colours that went
                    // into skuIDs.
                    if (piList.Count > 0)
                    {
                        for (int i = 0; i < piList.Count; i++)
                        {
                            SkuImageDel(IID, piList[i].Id, ref errmsg);
                        }
                    }
                    if (Cid != 50009032)
                    {
                        Count = 0;
                        foreach (IDS col in Cids)
                        {
                            if (col.Status == "Y")
                            {
                                if (Count <= 20)
                                {
                                    SkuImageUpload(item.NumIid, col.StyleID, col.ColrID, col.ColrPID + ":" + col.ColrVID, ref errmsg);
                                }
                                Count++;
                            }
                        }
                        
                    }
                    else if (Cid == 50009032 && skuIDs.Contains("均码"))
                    {
                        Count = 0;
                        foreach (IDS col in Cids)
                        {
                            if (col.Status == "Y")
                            {
                                if (Count <= 20)
                                {
                                    SkuImageUpload(item.NumIid, col.StyleID, col.ColrID, col.ColrPID + ":" + col.ColrVID, ref errmsg);
                                }
                                Count++;
                            }
                        }
                    }
                    #endregion
                    //ITEM修改，保存 库存日志
                    foreach (UmSkun skunv in skulist)
                    {
                        UMProductBLL.Instance.SaveInvyLog(TBULSetting.UNION_MALL_CHANNELID, skunv.SkunID, skunv.TimeStamp, int.Parse(skunv.Onhand.ToString()), "Y", "");
                    }
                }
            }
        }
        #endregion

        #region 获取所有在售状态的商品列表
        /// <summary>
        /// Rebuilds the stored SKU ids for this site from every listing. The site's records are
        /// cleared before the rebuild, and each listing with an OuterId is recorded with "0" when
        /// on sale or "1" otherwise. Listing records use UNION_MALL_ID, while SKU records use
        /// UNION_MALL_CHANNELID.
        /// </summary>
        private void GetSkus(ref string errmsg)
        {
            string fetchErr = string.Empty;
            // fetchErr holds only this fetch's error, so text already present in errmsg does not
            // trigger the early return.
            List<Top.Api.Domain.Item> Itemlist = GetItemsNew(Approve_Status.ALL, ref fetchErr);
            // Returning before DelSkuIDBySite leaves the stored records as they were when the
            // listing fetch fails.
            if (!string.IsNullOrEmpty(fetchErr))
            {
                errmsg = errmsg + fetchErr;
                return;
            }
            UMProductBLL.Instance.DelSkuIDBySite(TBULSetting.UNION_MALL_ID);
            foreach (Top.Api.Domain.Item it in Itemlist)
            {
                #region 判断商品OuterID是否为空
                if (string.IsNullOrEmpty(it.OuterId))
                { continue; }
                #endregion

                #region 查询是否已经有该商品,更新中获取商品状态信息
                if (it.ApproveStatus == "onsale")
                {
                    UMProductBLL.Instance.GetSku(TBULSetting.UNION_MALL_ID, it.OuterId, it.NumIid.ToString(), "0");
                }
                else
                {
                    UMProductBLL.Instance.GetSku(TBULSetting.UNION_MALL_ID, it.OuterId, it.NumIid.ToString(), "1");
                }
                // A listing without SKUs gets only its item-level record.
                if (it.Skus == null)
                { continue; }
                #endregion

                foreach (Top.Api.Domain.Sku sku in it.Skus)
                {
                    #region 查询是否有该商品、商品SKU，在更新获取状态
                    if (it.ApproveStatus == "onsale")
                    {
                        UMProductBLL.Instance.GetSku(TBULSetting.UNION_MALL_CHANNELID, it.OuterId, sku.OuterId, it.NumIid.ToString(), sku.SkuId.ToString(), "0");
                    }
                    else
                    {
                        UMProductBLL.Instance.GetSku(TBULSetting.UNION_MALL_CHANNELID, it.OuterId, sku.OuterId, it.NumIid.ToString(), sku.SkuId.ToString(), "1");
                    }
                    #endregion
                }

            }
        }
        #endregion

        #region 获取新平台商品列表
        /// <summary>
        /// 获取商品列表
        /// </summary>
        /// <param name="stat"></param>
        /// <returns></returns>
        public List<Top.Api.Domain.Item> GetItemsNew(Approve_Status stat, ref string errmsg)
        {
            // Collects listings page by page, 100 per request. Each entry's raw text is parsed by
            // TopUtils.ParseResponse into an ItemSellerGetResponse, and entries that parse as
            // errors are skipped.
            List<Top.Api.Domain.Item> items = new List<Top.Api.Domain.Item>();
            int start = 0;
            while (true)
            {
                try
                {
                    List<Top.Api.Domain.Item> itemList = new List<Top.Api.Domain.Item>();
                    SyncServiceClient client = new SyncServiceClient();
                    // A new client is created for each page. start advances by one per call.
                    GetItemsResponse response = client.GetItems(stat,  start, 100,TBULSetting.UNION_MALL_NAME);
                    if (response.IsError)
                    {
                        // On a service error, errmsg is overwritten rather than appended, and the
                        // page still reaches the paging test on response.Count.
                        errmsg = response.ErrMsg;
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {
                            System.Text.StringBuilder bodystr = new StringBuilder();
                            bodystr.AppendLine("<span>TBUL 运行ItemsOnsaleGetResponse时出错:");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("出错信息:" + response.ErrMsg);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("error code: " + response.ErrMsg);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("详细参数: ");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作人: " + Environment.UserName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("操作机号: " + Environment.MachineName);
                            bodystr.AppendLine("</br>");
                            bodystr.AppendLine("</span>");
                            ErrSendMail(
                             Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"),
                             Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"),
                             Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"),
                             "TBUL 运行ItemsOnsaleGetResponse方法时出错",
                             bodystr.ToString()
                             );
                        }
                        
                    }
                    else
                    {
                        foreach (GetItemResponse r1 in response.Items)
                        {
                            Top.Api.Response.ItemSellerGetResponse r = TopUtils.ParseResponse<Top.Api.Response.ItemSellerGetResponse>(r1.ItemResponse);
                            if (!r.IsError)
                            {
                                // In-stock listings created 24 or more months before now are
                                // dropped, while on-sale listings are kept at any age.
                                if (DateTime.Parse(r.Item.Created) <= DateTime.Now.AddMonths(-24) && r.Item.ApproveStatus.ToLower() == "instock")
                                    continue; //判断是否超过二年的商品
                                // Contains uses the Item's Equals, so a listing is only skipped
                                // when it is equal by that test to one already gathered.
                                if (!items.Contains(r.Item)) items.Add(r.Item);
                            }
                        }
                        
                    }
                    // Paging continues while start < Count/100 with integer division. Example:
                    // Count 250 gives 2, so calls run with start 0, 1 and 2, three pages in all.
                    // Count 100 gives 1, so there are two calls.
                    if (start < ((int)response.Count / 100))
                    {
                        start++;
                        continue;
                    }
                    else
                        break;
                }
                catch (Exception e)
                {
                    // An exception adds its message once, is logged, and ends the loop. The
                    // listings gathered so far are still returned.
                    if (!errmsg.Contains(e.Message)) errmsg = errmsg + e.Message + " ";
                    Log(e.Message, "F");
                    break;
                }
            }
            return items;
        }
        #endregion

        /// <summary>
        /// 返回实时库存扣除分配库存
        /// </summary>
        /// <param name="skuID"></param>
        /// <returns></returns>
        private int GetSkuWithholdQty(string skuID)
        {
            // Queries SKUs by outer id and returns WithHoldQuantity of the first SKU whose OuterId
            // equals skuID exactly. An error response, null Skus or no exact match gives 0.
            int withHoldQuantity = 0;
            Top.Api.Request.SkusCustomGetRequest req = new Top.Api.Request.SkusCustomGetRequest();
            req.OuterId = skuID;
            req.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
            Top.Api.Response.SkusCustomGetResponse rsp = TaobaoClient.Instance.SyncClient.SkusCustomGetExecute2(req, TBULSetting.UNION_MALL_NAME);
            if (!rsp.IsError && rsp.Skus != null)
            {
                foreach (Top.Api.Domain.Sku sku in rsp.Skus)
                {
                    if (sku.OuterId == skuID)
                    {
                        withHoldQuantity = int.Parse(sku.WithHoldQuantity.ToString());
                        break;
                    }
                }
            }
            else
            {
                withHoldQuantity = 0;
            }
            return withHoldQuantity;
        }

        /// <summary>
        /// For every listing found for the style, sends the barcodes of all its SKUs in one
        /// request. skuIds and skuOuterIds come from the same SKU loop, so positions line up, and
        /// the barcode string comes from GetSkusBarcode on the outer-id list. An empty styleID or a
        /// null search result is logged and mailed; an empty list does nothing.
        /// </summary>
        public Request ItemUpdateBarcode(string styleID)
        {
            Request request = new Request();
            string errMsg = "";
            List<Top.Api.Domain.Item> items = GetSearchItem(styleID, ref errMsg);
           
            // GetSearchItem is called before styleID is checked, so it also runs for an empty
            // style.
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Top.Api.Domain.Item item in items)
                    {
                        string shuBar = "";
                        string skuOuterIds = "";
                        string skuIds = "";
                        if (item.Skus == null)
                            continue;
                        foreach (Top.Api.Domain.Sku sku in item.Skus)
                        {
                            // Both lists keep a trailing comma and are passed on with it.
                            skuOuterIds = skuOuterIds + sku.OuterId + ",";
                            skuIds += sku.SkuId + ",";
                        }
                        shuBar = UMProductBLL.Instance.GetSkusBarcode(skuOuterIds);
                        Top.Api.Request.ItemBarcodeUpdateRequest req1 = new Top.Api.Request.ItemBarcodeUpdateRequest();
                        try
                        {
                            string msg = string.Empty;
                            req1.ItemId = item.NumIid;
                            req1.SkuIds = skuIds;
                            req1.SkuBarcodes = shuBar;
                            Top.Api.Response.ItemBarcodeUpdateResponse rsp1 = TaobaoClient.Instance.SyncClient.ItemBarcodeUpdateExecute2(req1, TBULSetting.UNION_MALL_NAME);
                            // An error response is logged. SubErrMsg is preferred over ErrMsg, and
                            // each text is added to errMsg only once. Mail goes out only when
                            // SendEmailStat is "Y".
                            if (rsp1.IsError)
                            {
                                Log("Taobao ItemUpdateBarcode error msg:" + rsp1.ErrMsg + "; error code: " + rsp1.ErrCode, "F");
                                if (rsp1.SubErrMsg != null)
                                {
                                    if (!errMsg.Contains(rsp1.SubErrMsg)) errMsg = errMsg + rsp1.SubErrMsg + " ";
                                }
                                else
                                {
                                    if (!errMsg.Contains(rsp1.ErrMsg)) errMsg = errMsg + rsp1.ErrMsg + " ";
                                }
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    System.Text.StringBuilder bodystr = new StringBuilder();
                                    bodystr.AppendLine("<span>TBUL 调用ItemUpdateBarcode方法时出错:");
                                    bodystr.AppendLine("</br>");
                                    bodystr.AppendLine("出错信息: " + rsp1.ErrMsg + " " + rsp1.SubErrMsg);
                                    bodystr.AppendLine("</br>");
                                    bodystr.AppendLine("详细参数: ");
                                    bodystr.AppendLine("</br>");
                                    bodystr.AppendLine("商品Sku= " + styleID);
                                    bodystr.AppendLine("</br>");
                                    bodystr.AppendLine("商品Iid= " + req1.ItemId);
                                    bodystr.AppendLine("</br>");
                                    bodystr.AppendLine("商品Desc: " + req1.SkuBarcodes);
                                    bodystr.AppendLine("</br>");
                                    bodystr.AppendLine("操作人: " + Environment.UserName);
                                    bodystr.AppendLine("</br>");
                                    bodystr.AppendLine("操作机号: " + Environment.MachineName);
                                    bodystr.AppendLine("</br>");
                                    bodystr.AppendLine("</span>");
                                    ErrSendMail(
                                     Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"),
                                     Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"),
                                     Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"),
                                     "TBUL 调用ItemUpdateBarcode方法时出错",
                                     bodystr.ToString()
                                     );
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            if (!errMsg.Contains(e.Message)) errMsg = errMsg + e.Message + " ";
                            // When the exception message is the platform's null-reference text,
                            // the method waits 30 seconds and tries the same request once more; an
                            // exception from that retry is added to errMsg.
                            // Any other exception is mailed whatever the SendEmailStat setting is.
                            if (e.Message.Contains("未将对象引用设置到对象的实例"))
                            {
                                Thread.Sleep(30000);
                                try
                                {
                                Top.Api.Response.ItemBarcodeUpdateResponse rsp1 = TaobaoClient.Instance.SyncClient.ItemBarcodeUpdateExecute2(req1, TBULSetting.UNION_MALL_NAME);
                                if (rsp1.IsError)
                                {
                                    Log("Taobao ItemUpdateBarcode error msg:" + rsp1.ErrMsg + "; error code: " + rsp1.ErrCode, "F");
                                    // In the retry, an error response adds only SubErrMsg to
                                    // errMsg, never ErrMsg.
                                    if (rsp1.SubErrMsg != null)
                                    {
                                        if (!errMsg.Contains(rsp1.SubErrMsg)) errMsg = errMsg + rsp1.SubErrMsg + " ";
                                    }
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        System.Text.StringBuilder bodystr = new StringBuilder();
                                        bodystr.AppendLine("<span>TBUL 调用ItemUpdateBarcode方法时出错:");
                                        bodystr.AppendLine("</br>");
                                        bodystr.AppendLine("出错信息: " + rsp1.ErrMsg + " " + rsp1.SubErrMsg);
                                        bodystr.AppendLine("</br>");
                                        bodystr.AppendLine("详细参数: ");
                                        bodystr.AppendLine("</br>");
                                        bodystr.AppendLine("商品Sku= " + styleID);
                                        bodystr.AppendLine("</br>");
                                        bodystr.AppendLine("商品Iid= " + req1.ItemId);
                                        bodystr.AppendLine("</br>");
                                        bodystr.AppendLine("商品Desc: " + req1.SkuBarcodes);
                                        bodystr.AppendLine("</br>");
                                        bodystr.AppendLine("操作人: " + Environment.UserName);
                                        bodystr.AppendLine("</br>");
                                        bodystr.AppendLine("操作机号: " + Environment.MachineName);
                                        bodystr.AppendLine("</br>");
                                        bodystr.AppendLine("</span>");
                                        ErrSendMail(
                                         Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"),
                                         Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"),
                                         Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"),
                                         "TBUL 调用ItemUpdateBarcode方法时出错",
                                         bodystr.ToString()
                                         );
                                    }
                                }
                                }
                                catch (Exception retryEx)
                                {
                                    if (!errMsg.Contains(retryEx.Message)) errMsg = errMsg + retryEx.Message + " ";
                                }
                            }
                            else
                            {
                                System.Text.StringBuilder bodystr = new StringBuilder();
                                bodystr.AppendLine("<span>TBUL 调用ItemUpdateBarcode方法时出错:");
                                bodystr.AppendLine("</br>");
                                bodystr.AppendLine("出错信息: " + e.Message);
                                bodystr.AppendLine("</br>");
                                bodystr.AppendLine("详细参数: ");
                                bodystr.AppendLine("</br>");
                                bodystr.AppendLine("商品Sku= " + styleID);
                                bodystr.AppendLine("</br>");
                                bodystr.AppendLine("商品Iid= " + req1.ItemId);
                                bodystr.AppendLine("</br>");
                                bodystr.AppendLine("商品Desc: " + req1.SkuBarcodes);
                                bodystr.AppendLine("</br>");
                                bodystr.AppendLine("操作人: " + Environment.UserName);
                                bodystr.AppendLine("</br>");
                                bodystr.AppendLine("操作机号: " + Environment.MachineName);
                                bodystr.AppendLine("</br>");
                                bodystr.AppendLine("</span>");
                                ErrSendMail(
                                 Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"),
                                 Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"),
                                 Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"),
                                 "TBUL 调用ItemUpdateBarcode方法时出错",
                                 bodystr.ToString()
                                 );
                            }
                        }
                    }
                }
            }
            else
            {
                // This mail is sent whatever the SendEmailStat setting is.
                Log(styleID + "在" + TBULSetting.UNION_MALL_NAME + "没有上款", "F");
                ErrSendMail(
                           Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "F"),
                           Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "T"),
                           Tools.Instance.GetEmailRole(TBULSetting.UNION_MALL_ID, "C"),
                           "TBUL 调用ItemUpdateBarcode方法时出错",
                           styleID + "在" + TBULSetting.UNION_MALL_NAME + "没有上款"
                           );
            }

            return request;
        }
    }
}
