/*
 * Syncs listings of one shop on the Taobao Top API with the store's own stock data.
 * AddSkuInExistsItem reads a listing and maps stock colors and sizes onto the category's color and
 * size property slots. A shared Status field on those slots tracks them: "N" or "U" means free,
 * "Y" means taken by stock. It then deletes SKUs whose slots stay unused, rebuilds the whole SKU
 * set in one ItemUpdate call, and refreshes images and stock logs. GetItemsNew pages listings out
 * of a sync service; the GetSkus overloads use it, or a style search, to write listing and SKU IDs
 * through UMProductBLL. GetSkuWithholdQty supplies the platform's withheld quantity, which is
 * subtracted from stock when SKU quantities are built.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Configuration;
using UnionMallSync.tmallsync;
using UnionMallBll;
using UnionMallEntity;
using UnionMallSync;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Domain;
using Top.Api.Util;
namespace UnionMallSync.MIBERA
{
    public partial class MIBERAProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Rebuilds the SKUs of listing IID from store stock in stages: match slots, delete stale
        /// SKUs, build alias and SKU lists, update the listing, then refresh images and logs.
        /// Several calls append to errmsg along the way.
        /// </summary>
        public void AddSkuInExistsItem(long IID, ref string errmsg)
        {
            Item item = GetItem(IID, ref errmsg);
            // If the listing cannot be read, a failure is logged and nothing else is touched.
            if (item == null)
            {
                Log("该款式已经在TBBSX删除，请重新上款", "F");
                return;
            }
            string props = item.Props;
            string title = item.Title;
            string price = item.Price;
            String quantitys = string.Empty;
            String prices = string.Empty;
            String outerids = string.Empty;
            String inputstr = item.InputStr;
            String itemoutids = item.OuterId;
            String inputpid = item.InputPids;
            String sProps = string.Empty;
            String skus_Outers = string.Empty;
            // sArray keeps the original "pid:vid" segments of the listing. Later removals change
            // props but keep scanning this original array.
            string[] sArray = props.Split(';');
            string outer_ids = string.Empty;
            string description = item.Desc;
            long itemsCid = item.Cid;
            string itembrand = UMProductBLL.Instance.GetStyleBrand(item.OuterId);
            // A listing without SKUs gets an empty list, so the delete stage below is skipped
            // instead of failing.
            List<Sku> skuss = item.Skus ?? new List<Sku>();
            skuss.Sort(new CmpClassName());
            List <PropImg> propimgs = item.PropImgs;

            //获取店铺库存
            var UMskuns = UMProductBLL.Instance.GetStyleWSInvy(item.OuterId, MIBERASetting.UNION_MALL_ID, 3);

            //TBBSX店铺没有编码规则，必须从OIS读出颜色、尺码信息
            List<IDS> nomalcolr_Ids = normalColrIDS(item.Cid.ToString());
            // The loop marks "U" each slot whose PID and VID both occur in some current segment.
            // The test is substring-based, and the breaks mean one segment marks at most one color
            // slot and one size slot.
            List<IDS> nomalsize_Ids = normalSizeIDS(item.Cid.ToString());
            foreach (string p in sArray)
            {
                foreach (var nms in nomalcolr_Ids)
                {
                    if (p.Contains(nms.ColrPID) && p.Contains(nms.ColrVID))
                    {
                        nms.Status = "U";
                        break;
                    }
                }

                foreach (var nss in nomalsize_Ids)
                {
                    if (p.Contains(nss.SizePID) && p.Contains(nss.SizeVID))
                    {
                        nss.Status = "U";
                        break;
                    }

                }
            }
            // StatusSort decides the order of color slots, and with it which free slot is taken
            // first in both passes below.
            nomalcolr_Ids.Sort(new StatusSort());

            // The first pass uses GetStyleColr's result. Category 50009032 uses the raw stock rows
            // instead, so each color+size row can claim its own color slot.
            List<UmSkun> UMOwnSkuns = UMProductBLL.Instance.GetStyleColr(UMskuns);
            if (itemsCid == 50009032L)//童装不以资料表为依据，以店铺里已存在的skun为基础增改数据
            {
                UMOwnSkuns = UMskuns;
            }
            UMOwnSkuns.Sort(new onhandSort());

            // A slot already holding the row's color (plus same style, or same size for 50009032)
            // is reused; otherwise the first free slot takes the row's color and turns "Y".
            // Example: stock colors A and B with free slots s1 and s2 give s1=A and s2=B; a third
            // color C finds no free slot and is dropped.
            foreach (UmSkun umsun in UMOwnSkuns)
            {
                bool colrExt = false;
                bool sizeExt = false;
                foreach (IDS ic in nomalcolr_Ids)
                {
                    if (itemsCid == 50009032L)
                    {
                        if (ic.ColrID == umsun.ColorID && ic.SizeID == umsun.SizeID)
                        {
                            colrExt = true;
                        }
                    }
                    else
                    {
                        if (ic.ColrID == umsun.ColorID && ic.StyleID == umsun.StyleID)
                        {
                            colrExt = true;
                        }
                    }
                }

                if (colrExt == false)
                {
                    foreach (IDS ic in nomalcolr_Ids)
                    {
                        if (ic.Status == "N" || ic.Status == "U")
                        {
                            if (itemsCid == 50009032L)
                            {
                                ic.ColrID = umsun.ColorID;
                                // For 50009032 the slot name is the color name followed by the
                                // size name, and the size ID is kept on the color slot, matching
                                // the check above.
                                ic.ColrName = umsun.ColorName + umsun.SizeName;
                                ic.Status = "Y";
                                ic.StyleID = umsun.StyleID;
                                ic.SizeID = umsun.SizeID;
                            }
                            else
                            {
                                ic.ColrID = umsun.ColorID;
                                ic.ColrName = umsun.ColorName;
                                ic.Status = "Y";
                                ic.StyleID = umsun.StyleID;
                            }
                            break;
                        }
                    }
                }
            }

            // UMOwnSkuns2 is the same list object as UMskuns, so this sort also reorders UMskuns
            // for every later loop.
            List<UmSkun> UMOwnSkuns2 = UMskuns;
            UMOwnSkuns2.Sort(new sizeSort());
            // The second pass goes over every stock row. Colors match by ColrID alone; an
            // unmatched color takes the first free slot, but unlike the first pass its StyleID is
            // left as it was.
            foreach (UmSkun umsun in UMOwnSkuns2)
            {
                bool colrExt = false;
                bool sizeExt = false;
                foreach (IDS ic in nomalcolr_Ids)
                {
                    if (ic.ColrID == umsun.ColorID)
                    {
                        colrExt = true;
                    }
                }

                if (colrExt == false)
                {
                    foreach (IDS ic in nomalcolr_Ids)
                    {
                        if (ic.Status == "N" || ic.Status == "U")
                        {
                            ic.ColrID = umsun.ColorID;
                            ic.ColrName = umsun.ColorName;
                            ic.Status = "Y";
                            break;
                        }
                    }
                }

                // A size matches by SizeID, or when Tools.getSizeId maps the slot's name for this
                // style to the row's SizeID. A free match takes the stock size and turns "Y"; a
                // match already "Y" only counts as found, so one slot serves every row of that
                // size.
                foreach (IDS ic in nomalsize_Ids)
                {
                    if (ic.SizeID == umsun.SizeID || Tools.Instance.getSizeId(itemoutids, ic.SizeName) == umsun.SizeID)
                    {
                        if (ic.Status == "N" || ic.Status == "U")
                        {
                            ic.SizeID = umsun.SizeID;
                            ic.SizeName = umsun.SizeName;
                            ic.Status = "Y";
                            sizeExt = true;
                            break;
                        }
                        else
                        {
                            sizeExt = true;
                            break;
                        }
                    }
                }

                if (sizeExt == false)
                {
                    // For KID-brand styles outside the listed categories, sizes also match on the
                    // first three characters of the stock size name. A SizeName shorter than
                    // three characters is compared whole.
                    if (itembrand == "KID" && (item.Cid != 50024824L && item.Cid != 50006584L && item.Cid != 50006993L && item.Cid != 50006217L && item.Cid != 50006998L))
                    {
                        foreach (IDS ic in nomalsize_Ids)
                        {
                            if (ic.SizeName == (umsun.SizeName.Length >= 3 ? umsun.SizeName.Substring(0, 3) : umsun.SizeName))
                            {
                                if (ic.Status == "N" || ic.Status == "U")
                                {
                                    ic.SizeID = umsun.SizeID;
                                    ic.SizeName = umsun.SizeName;
                                    ic.Status = "Y";
                                    sizeExt = true;
                                    break;
                                }
                            }
                        }

                    }
                    // As a last resort the first free size slot takes the stock size. If no slot
                    // is free, the size is dropped.
                    if (sizeExt == false)
                    {
                        foreach (IDS ic in nomalsize_Ids)
                        {
                            if (ic.Status == "N" || ic.Status == "U")
                            {
                                ic.SizeID = umsun.SizeID;
                                ic.SizeName = umsun.SizeName;
                                ic.Status = "Y";
                                break;
                            }
                        }
                    }
                }
            }

            // arrProps collects the property strings of SKUs to delete: every pairing that
            // involves a slot still "U", that is, on the listing but claimed by no stock row.
            // Example: color c1 still "U" with sizes s1 "Y" and s2 "N" queues only
            // "c1pid:c1vid;s1pid:s1vid".
            ArrayList arrProps = new ArrayList();

            foreach (IDS c in nomalcolr_Ids)
            {
                if (c.Status == "U" && nomalsize_Ids.Count != 0)
                {
                    foreach (IDS s in nomalsize_Ids)
                    {
                        if (s.Status == "Y" || s.Status == "U")
                            arrProps.Add(c.ColrPID + ":" + c.ColrVID + ";" + s.SizePID + ":" + s.SizeVID);
                    }
                }
            }

            // A "U" color paired with a "U" size is queued by both loops, so that string appears
            // twice in arrProps.
            foreach (IDS s in nomalsize_Ids)
            {
                if (s.Status == "U")
                {
                    foreach (IDS c in nomalcolr_Ids)
                    {
                        if (c.Status == "Y" || c.Status=="U")
                            arrProps.Add(c.ColrPID + ":" + c.ColrVID + ";" + s.SizePID + ":" + s.SizeVID);
                    }
                }
            }

            //下架款删除全部规格，新增一个规格
            if (nomalsize_Ids.Count == 0 && (itemsCid == 50009032L || itemsCid == 50007003L || itemsCid==50009047L))
            {
                // With no size slots, the three categories in the condition queue SKUs by the
                // color segment alone.
                foreach (IDS c in nomalcolr_Ids)
                {
                    if (c.Status == "U")
                    {
                        arrProps.Add(c.ColrPID + ":" + c.ColrVID);
                    }
                }
            }

            // count tracks how many listing SKUs remain; once it reaches zero, the remaining
            // queued strings are ignored.
            if (skuss.Count > 0)
            {

                bool isAdd = false;
                int count = skuss.Count;
                for (int i = 0; i < arrProps.Count; i++)
                {
                    if (count == 0)
                        break;
                    string prop = arrProps[i].ToString();
                    Del = 0;
                    // Each queued string deletes at most one SKU, because the inner loop breaks
                    // after the first matching SKU whether or not the delete worked.
                    for (int j = 0; j < skuss.Count; j++)
                    {
                        if (skuss[j].Properties == prop)
                        {
                            string prop1 = skuss[j].Properties;
                            Int64 quantity = skuss[j].Quantity;
                            string skus_Outer = skuss[j].OuterId;
                            // Before the last remaining SKU is deleted, KID-brand styles and the
                            // three listed categories first add one SKU from a "Y" color, once
                            // only while no add has succeeded.
                            if (count == 1 && !isAdd)
                            {
                                if (itembrand == "KID" || itemsCid == 50009032L || itemsCid == 50007003L || itemsCid == 50009047L)
                                {
                                    foreach (IDS a in nomalcolr_Ids)
                                    {
                                        string addskun = null;
                                        long onhand = 0;
                                        string addskuprop = null;
                                        if (a.Status == "Y")
                                        {
                                            // With sizes, the candidate SKU is
                                            // StyleID+ColrID+SizeID, looked up among stock rows.
                                            // The first "Y" size with nonzero stock is used; if
                                            // none has stock, addskuprop stays on the last "Y"
                                            // size tried, with onhand 0.
                                            if (nomalsize_Ids.Count > 0)
                                            {
                                                foreach (IDS b in nomalsize_Ids)
                                                {
                                                    if (b.Status == "Y")
                                                    {
                                                        addskun = a.StyleID + a.ColrID + b.SizeID;
                                                        addskuprop = a.ColrPID + ":" + a.ColrVID + ";" + b.SizePID + ":" + b.SizeVID;
                                                        foreach (UmSkun umsun in UMskuns)
                                                        {
                                                            if (addskun == umsun.SkunID)
                                                            {
                                                                onhand = umsun.Onhand;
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
                                                // Without sizes, OuterId+ColrID is compared with the
                                                // first 13 characters of each stock SkunID and
                                                // replaced by the full SkunID on a match. A color
                                                // with no stock is skipped.
                                                addskun = item.OuterId + a.ColrID;
                                                addskuprop = a.ColrPID + ":" + a.ColrVID;
                                                foreach (UmSkun umsun in UMskuns)
                                                {
                                                    if (addskun == umsun.SkunID.Substring(0, 13))
                                                    {
                                                        addskun = umsun.SkunID;
                                                        onhand = umsun.Onhand;
                                                        break;
                                                    }
                                                }

                                                if (onhand == 0)
                                                {
                                                    continue;
                                                }

                                            }
                                        }

                                        // Colors that are not "Y" leave addskuprop null and add
                                        // nothing. The color loop ends at the first SkuAdd that
                                        // succeeds.
                                        if (addskuprop != null)
                                        {
                                            isAdd = SkuAdd(IID, addskuprop, price, onhand, addskun, ref errmsg);
                                        }

                                        if (isAdd)
                                            break;
                                    }
                                }
                            }

                            bool issuccess = false;
                            // Deletes with quantity + 1. If the delete fails, this property is
                            // left and the loop moves on to the next one. skuss is passed by
                            // reference.
                            issuccess = SkuDel(item.NumIid, prop1, (int)quantity + 1, skus_Outer, ref skuss, ref errmsg);
                            if (!issuccess)
                                break;
                            else
                            {
                                count--;
                                break;

                            }
                        }
                    }
                }
            }

            // Only the first 21 "Y" colors (ic1 from 0 through 20) go into aliases, SKU lists and
            // images; later "Y" colors are counted but left out.
            int ic1 = 0;
            String str_color = String.Empty;
            foreach (IDS id in nomalcolr_Ids)
            {
                if (id.Status == "Y")
                {
                    if (ic1 <= 20)
                    {
                        // The alias form is "pid:vid:colorID  colorName;", with two spaces between
                        // ID and name. skus_Outers collects plain "pid:vid;" segments that are
                        // later appended to props.
                        sProps += id.ColrPID + ":" + id.ColrVID + ":" + id.ColrID + "  " + id.ColrName + ";";
                        skus_Outers += id.ColrPID + ":" + id.ColrVID + ";";
                        if (itemsCid == 50000671L)
                        {
                            // For category 50000671, str_color gets each color's "pid:vid" with
                            // the fixed suffix 28320; it is passed as the last argument of
                            // ItemUpdate.
                            str_color += id.ColrPID + ":" + id.ColrVID + ":28320;";
                        }
                    }
                    ic1++;
                }
                // For every color slot, whatever its status, old segments containing its PID are
                // removed from props. The ";"-terminated form goes first, then the bare form left
                // at the end. Example: with PID 7, props "1:2;3:4;7:9" loses "7:9" and becomes
                // "1:2;3:4;".
                for (int k = 0; k < sArray.Length; k++)
                {
                    if (sArray[k].Contains(id.ColrPID))
                    {
                        props = props.Replace(sArray[k] + ";", "");
                        props = props.Replace(sArray[k], "");
                    }
                }
            }

            // Every "Y" size is added, with no cap, in the form "pid:vid:sizeName;". Old size
            // segments are removed from props the same way as colors.
            foreach (IDS id in nomalsize_Ids)
            {
                if (id.Status == "Y")
                {
                    sProps += id.SizePID + ":" + id.SizeVID + ":" + id.SizeName + ";";
                    skus_Outers += id.SizePID + ":" + id.SizeVID + ";";
                }
                for (int k = 0; k < sArray.Length; k++)
                {
                    if (sArray[k].Contains(id.SizePID))
                    {
                        props = props.Replace(sArray[k] + ";", "");
                        props = props.Replace(sArray[k], "");
                    }
                }
            }


            // Category 50006993 appends one fixed property pair to the aliases and skus_Outers;
            // the SKU loop also appends it to every SKU property string.
            if (itemsCid == 50006993L)
            {
                //童袜添加单双规格
                sProps = sProps + "20017:7661002:4-8岁;";
                skus_Outers = skus_Outers + "20017:7661002;";
            }
            // outer_ids, quantitys, prices and outerids are built in lockstep: each SKU appends
            // exactly one entry to each, so the Nth entries describe the same SKU. With sizes this
            // gives (Y colors, up to 21) × (Y sizes) entries; for example 3 × 4 gives 12.
            ic1 = 0;
            foreach (IDS ic in nomalcolr_Ids)
            {
                if (ic.Status == "Y")
                {
                    if (ic1 > 20)
                    {
                        continue;
                    }

                    if (nomalsize_Ids.Count > 0)
                    {
                        foreach (IDS s in nomalsize_Ids)
                        {
                            if (s.Status == "Y")
                            {
                                string skunOuterId;
                                string quantity = "0";
                                // The SKU outer ID is StyleID+ColrID+SizeID. A SKU with no
                                // matching stock row keeps quantity "0".
                                skunOuterId = ic.StyleID + ic.ColrID + s.SizeID;
                                if (itemsCid == 50006993L)
                                {
                                    outer_ids += ic.ColrPID + ":" + ic.ColrVID + ";" + s.SizePID + ":" + s.SizeVID + ";20017:7661002,";
                                }
                                else
                                {
                                    outer_ids += ic.ColrPID + ":" + ic.ColrVID + ";" + s.SizePID + ":" + s.SizeVID + ",";
                                }
                                foreach (UmSkun umsun in UMskuns)
                                {
                                    if (skunOuterId == umsun.SkunID)
                                    {
                                        int withholdquantity = GetSkuWithholdQty(skunOuterId);
                                        // Quantity is stock minus the platform's withheld count,
                                        // floored at zero. Example: stock 5 and withheld 2 give
                                        // "3"; stock 1 and withheld 3 give "0". Each matched SKU
                                        // makes one platform call.
                                        quantity = (int.Parse(umsun.Onhand.ToString()) - withholdquantity) < 0 ? "0" : (int.Parse(umsun.Onhand.ToString()) - withholdquantity).ToString();
                                        break;
                                    }
                                }
                                quantitys += quantity + ",";
                                prices += price + ",";
                                outerids += skunOuterId + ",";
                            }
                        }
                    }
                    else
                    {
                        string skunOuterId;
                        string quantity = "0";
                        // Without sizes, 50009032 looks for the exact SkunID
                        // OuterId+ColrID+SizeID. Other categories prefix-match OuterId+ColrID
                        // against the first 13 characters of SkunID and take the full SkunID. Here
                        // the quantity is raw stock, with no withheld count subtracted.
                        if (itemsCid == 50009032L)
                        {
                            skunOuterId = item.OuterId + ic.ColrID + ic.SizeID;
                            outer_ids += ic.ColrPID + ":" + ic.ColrVID + ",";
                            foreach (UmSkun umsun in UMskuns)
                            {
                                if (skunOuterId == umsun.SkunID)
                                {
                                    skunOuterId = umsun.SkunID;
                                    quantity = umsun.Onhand.ToString();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            skunOuterId = item.OuterId + ic.ColrID;
                            outer_ids += ic.ColrPID + ":" + ic.ColrVID + ",";
                            foreach (UmSkun umsun in UMskuns)
                            {
                                if (skunOuterId == umsun.SkunID.Substring(0, 13))
                                {
                                    skunOuterId = umsun.SkunID;
                                    quantity = umsun.Onhand.ToString();
                                    break;
                                }
                            }
                        }
                        quantitys += quantity + ",";
                        prices += price + ",";
                        outerids += skunOuterId + ",";
                     }
                    ic1++;
                }
            }

            // Each list drops one trailing separator; an empty list stays empty.
            if (skus_Outers.EndsWith(";")) skus_Outers = skus_Outers.Substring(0, skus_Outers.Length - 1);
            if (quantitys.EndsWith(",")) quantitys = quantitys.Substring(0, quantitys.Length - 1);
            if (prices.EndsWith(",")) prices = prices.Substring(0, prices.Length - 1);
            if (outerids.EndsWith(",")) outerids = outerids.Substring(0, outerids.Length - 1);
            if (outer_ids.EndsWith(",")) outer_ids = outer_ids.Substring(0, outer_ids.Length - 1);

            // The new SKU property segments are joined to the remaining props with exactly one
            // ";".
            if (props.EndsWith(";"))
                props = props + skus_Outers;
            else
            {
                props = props + ";" + skus_Outers;
            }

            // Stored product properties come as "pid:vid" entries separated by ";". A PID absent
            // from props is appended; a PID present with another value has every segment
            // containing that PID replaced by the stored entry. Both checks are substring tests on
            // the whole props string.
            string addprops = UnionMallBll.UMPropertyBLL.Instance.GetProductProps(MIBERASetting.UNION_MALL_ID, item.OuterId);
            string[] arraddProps = addprops.Split(';');
            foreach (string addprop in arraddProps)
            {
                string[] arradd = addprop.Split(':');
                if (string.IsNullOrEmpty(addprop))
                {
                    continue;
                }
                if (!props.Contains(arradd[0]))
                {
                    props = props + ";" + addprop;
                }
                else if (props.Contains(arradd[0]) && !props.Contains(arradd[1]))
                {
                    string[] arrpropsline = props.Split(';');
                    foreach (string propsline in arrpropsline)
                    {
                        if (propsline.Contains(arradd[0]))
                        {
                            props = props.Replace(propsline, addprop);
                        }
                    }
                }
            }

            // Size aliases get a body-measure suffix chosen by the gender check and by the show
            // type of the first 11 characters of OuterId. Flag 0 uses the first table for show
            // type 30 or 40; flag 1 uses it only for 30.
            String modelProps = sProps;
            int itemShowType = 0;
            if (itemsCid != 50009032L)
            {
                int itemGenter = 0;
                if (!Tools.Instance.CheckStyleGender(item.OuterId.Substring(0,11)))
                    itemGenter = 0;
                else itemGenter = 1;
                itemShowType = Tools.Instance.CheckStylePlace(item.OuterId.Substring(0, 11));
                if (itemGenter == 0)//男款
                {
                    if (itemShowType == 30 || itemShowType == 40)
                    {
                        // Longer names are replaced first because "大码;" is the tail of "加大码;" and
                        // "加加大码;". Once "加大码;" becomes "加大码(180/90A);" it no longer ends in ";",
                        // so the later "大码;" replacement skips it. "小码;" after "加小码;" works the
                        // same way.
                        modelProps = modelProps.Replace("加加大码;", "加加大码(180/94A);");
                        modelProps = modelProps.Replace("加大码;", "加大码(180/90A);");
                        modelProps = modelProps.Replace("加小码;", "加小码(160/70A);");
                        modelProps = modelProps.Replace("大码;", "大码(175/84A);");
                        modelProps = modelProps.Replace("中码;", "中码(170/80A);");
                        modelProps = modelProps.Replace("小码;", "小码(165/74A);");
                    }
                    else
                    {
                        modelProps = modelProps.Replace("加加大码;", "加加大码(180/112A);");
                        modelProps = modelProps.Replace("加大码;", "加大码(180/104A);");
                        modelProps = modelProps.Replace("加小码;", "加小码(160/84A);");
                        modelProps = modelProps.Replace("大码;", "大码(175/100A);");
                        modelProps = modelProps.Replace("中码;", "中码(170/96A);");
                        modelProps = modelProps.Replace("小码;", "小码(165/92A);");
                    }
                }
                else //女款
                {
                    if (itemShowType == 30)
                    {
                        modelProps = modelProps.Replace("加加大码;", "加加大码(175/80A);");
                        modelProps = modelProps.Replace("加大码;", "加大码(170/74A);");
                        modelProps = modelProps.Replace("加小码;", "加小码(150/56A);");
                        modelProps = modelProps.Replace("大码;", "大码(165/68A);");
                        modelProps = modelProps.Replace("中码;", "中码(160/64A);");
                        modelProps = modelProps.Replace("小码;", "小码(155/58A);");
                    }
                    else
                    {
                        modelProps = modelProps.Replace("加加大码;", "加加大码(175/104A);");
                        modelProps = modelProps.Replace("加大码;", "加大码(170/100A);");
                        modelProps = modelProps.Replace("加小码;", "加小码(150/76A);");
                        modelProps = modelProps.Replace("大码;", "大码(165/92A);");
                        modelProps = modelProps.Replace("中码;", "中码(160/88A);");
                        modelProps = modelProps.Replace("小码;", "小码(155/84A);");
                    }
                }
                sProps = modelProps;
            }
            else
            {
                // Only category 50009032 reaches here. This Replace has no ";", so every
                // occurrence of "均码" in the aliases changes.
                modelProps = modelProps.Replace("均码", "均码 123CM");
                sProps = modelProps;
            }
            // The trailing ";" of the property aliases is dropped only now: the size names above
            // are matched with it, the last one too.
            if (sProps.EndsWith(";")) sProps = sProps.Substring(0, sProps.Length - 1);

            // One ItemUpdate sends the title, price, SKU lists, merged props, aliases and
            // str_color. Everything after it runs only when the update reports success.
            bool issccess = ItemUpdate(item.NumIid, item.OuterId, title, price, quantitys, prices, outerids, props, inputstr, inputpid, sProps, outer_ids, description, ref errmsg, str_color);
            if (issccess)
            {
                ItemUpdateBarcode(itemoutids);

                // Every existing property image is deleted one by one. Images are then uploaded
                // for the first 21 "Y" colors; for 50009032 this happens only when the aliases
                // contain "均码".
                if (propimgs.Count > 0)
                {
                    for (int k = 0; k < propimgs.Count; k++)
                    {
                        SkuImageDel(IID, propimgs[k].Id, ref errmsg);
                    }
                }

                if (itemsCid != 50009032L)
                {
                    ic1 = 0;
                    foreach (IDS ic in nomalcolr_Ids)
                    {
                        if (ic.Status == "Y")
                        {
                            if (ic1 <= 20)
                            {
                                SkuImageUpload(item.NumIid, ic.StyleID, ic.ColrID, ic.ColrPID + ":" + ic.ColrVID, ref errmsg);
                            }
                            ic1++;
                        }
                    }
                }
                else if (itemsCid == 50009032L && sProps.Contains("均码"))
                {
                    ic1 = 0;
                    foreach (IDS ic in nomalcolr_Ids)
                    {
                        if (ic.Status == "Y")
                        {
                            if (ic1 <= 20)
                            {
                                SkuImageUpload(item.NumIid, ic.StyleID, ic.ColrID, ic.ColrPID + ":" + ic.ColrVID, ref errmsg);
                            }
                            ic1++;
                        }
                    }
                }

                    // Each stock row gets an inventory log entry with its stock count and
                    // timestamp, flagged "Y".
                    foreach (UmSkun umsun in UMskuns)
                    {
                        UMProductBLL.Instance.SaveInvyLog(MIBERASetting.UNION_MALL_CHANNELID, umsun.SkunID, umsun.TimeStamp, int.Parse(umsun.Onhand.ToString()), "Y","");
                    }
                
            }
        }
        /// <summary>
        /// 获取在售商品SKU和在库商品SKU存入数据库
        /// </summary>
        /// <returns></returns>
        private void GetSkus(ref string errmsg)
        {
            // Reads every listing from the sync service, then clears all stored IDs for this site
            // before writing them again. If the fetch reports an error, nothing is cleared.
            string fetchErr = string.Empty;
            List<Item> items = GetItemsNew(Approve_Status.ALL, ref fetchErr);
            if (!string.IsNullOrEmpty(fetchErr))
            {
                errmsg = errmsg + fetchErr;
                return;
            }
            // The stored IDs for this site are cleared before being written again; listings
            // without OuterId are skipped.
            UMProductBLL.Instance.DelSkuIDBySite(MIBERASetting.UNION_MALL_ID);
            foreach (Item item in items)
            {
                if (string.IsNullOrEmpty(item.OuterId))
                {
                    continue;
                }
                // The listing-level record is written under UNION_MALL_ID with "0" for on sale and
                // "1" otherwise.
                if (item.ApproveStatus == "onsale")
                {
                    UMProductBLL.Instance.GetSku(MIBERASetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "0");
                }
                else
                {
                    UMProductBLL.Instance.GetSku(MIBERASetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "1");
                }


                if (item.Skus == null)
                {
                    continue;
                }
                // SKU-level records are written under UNION_MALL_CHANNELID with the same status
                // flag.
                foreach (Sku sku in item.Skus)
                {
                    if (item.ApproveStatus == "onsale")
                    {
                        UMProductBLL.Instance.GetSku(MIBERASetting.UNION_MALL_CHANNELID, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "0");
                    }
                    else
                    {
                        UMProductBLL.Instance.GetSku(MIBERASetting.UNION_MALL_CHANNELID, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "1");
                    }
                }
            }
        }
        /// <summary>
        /// 获取某款式的SKU信息存入数据库
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public void GetSkus(string styleID, ref string errmsg)
        {
            // Only the first 11 characters of the style ID are searched. Unlike the other
            // overload, this one clears nothing before writing.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            List<Item> items = GetSearchItem(styleID, ref errmsg, true);
            // A null search result ends the call with nothing written.
            if (items == null) return;
            foreach (Item item in items)
            {
                if (string.IsNullOrEmpty(item.OuterId))
                {
                    continue;
                }
                if (item.ApproveStatus == "onsale")
                {
                    UMProductBLL.Instance.GetSku(MIBERASetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "0");
                }
                else
                {
                    UMProductBLL.Instance.GetSku(MIBERASetting.UNION_MALL_ID, item.OuterId, item.NumIid.ToString(), "1");
                }

                if (item.Skus == null)
                {
                    continue;
                }
                foreach (Sku sku in item.Skus)
                {
                    if (item.ApproveStatus == "onsale")
                    {
                        UMProductBLL.Instance.GetSku(MIBERASetting.UNION_MALL_CHANNELID, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "0");
                    }
                    else
                    {
                        UMProductBLL.Instance.GetSku(MIBERASetting.UNION_MALL_CHANNELID, item.OuterId, sku.OuterId, item.NumIid.ToString(), sku.SkuId.ToString(), "1");
                    }
                }
            }
        }

        /// <summary>
        /// 从调度应用中获取并返回指定状态的item
        /// </summary>
        /// <param name="stat"></param>
        /// <returns></returns>
        public List<Item> GetItemsNew(Approve_Status stat, ref string errmsg)
        {
            // Listings are requested in pages of 100 from the sync service, with i as the page
            // index.
            List<Item> rslt = new List<Item>();
            int i = 0;
            while (true)
            {
                try
                {
                    SyncServiceClient client = new SyncServiceClient();
                    GetItemsResponse rsp = client.GetItems(stat, i, 100, MIBERASetting.UNION_MALL_NAME);
                    // An error response replaces errmsg with its message instead of appending.
                    // When the SendEmailStat setting is "Y", an HTML error mail is also sent;
                    // paging still continues by rsp.Count.
                    if (rsp.IsError)
                    {
                        errmsg = rsp.ErrMsg;
                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                        {

                            StringBuilder msg = new StringBuilder();//错误信息
                            msg.AppendLine("<span>MIBERA 运行ItemsOnsaleGetResponse时出错:");
                            msg.AppendLine("</br>");
                            msg.AppendLine("出错信息:" + rsp.ErrMsg);
                            msg.AppendLine("</br>");
                            msg.AppendLine("error code: " + rsp.ErrMsg);
                            msg.AppendLine("</br>");
                            msg.AppendLine("详细参数: ");
                            msg.AppendLine("</br>");
                            msg.AppendLine("</br>");
                            msg.AppendLine("操作人: " + Environment.UserName);
                            msg.AppendLine("</br>");
                            msg.AppendLine("操作机号: " + Environment.MachineName);
                            msg.AppendLine("</br>");
                            msg.AppendLine("</span>");


                            ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"),
                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"),
                                Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"),
                                "MIBERA 运行ItemsOnsaleGetResponse方法时出错", msg.ToString());
                        }
                    }
                    else
                    {
                        foreach (GetItemResponse item in rsp.Items)
                        {
                            // Each entry holds a raw item response parsed with TopUtils; entries
                            // that parse as errors are skipped.
                            ItemSellerGetResponse itemRes = TopUtils.ParseResponse<ItemSellerGetResponse>(item.ItemResponse);

                            if (!itemRes.IsError)
                            {
                                // Listings created 24 or more months ago are dropped when their
                                // status is instock, in any letter case.
                                if (DateTime.Parse(itemRes.Item.Created) <= DateTime.Now.AddMonths(-24))
                                {
                                    //普通款已经下架、以及导入的促销下架款
                                    if (itemRes.Item.ApproveStatus.ToLower() == "instock")
                                    {
                                        continue;
                                    }
                                }
                                // The duplicate check uses List.Contains, so it follows Item's
                                // equality.
                                if (!rslt.Contains(itemRes.Item))
                                    rslt.Add(itemRes.Item);
                            }
                        }
                    }
                    // Paging stops once i reaches rsp.Count / 100 in integer division. A count of
                    // 250 gives 2, so pages 0, 1 and 2 are read; 200 also reads page 2; 99 reads
                    // only page 0.
                    if (i >= rsp.Count / 100)
                    {
                        break;
                    }
                    i++;
                }
                catch (Exception ex)
                {
                    // An exception ends paging. Its message is appended to errmsg once and logged,
                    // and the listings gathered so far are returned.
                    if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                    Log(ex.Message, "F");
                    break;
                }
            }
            return rslt;
        }

        /// <summary>
        /// 获取sku在淘宝端的withcount和库存
        /// </summary>
        /// <param name="skuID"></param>
        /// <returns></returns>
        private int GetSkuWithholdQty(string skuID)
        {
            // Queries platform SKUs by outer ID and returns the WithHoldQuantity of the first SKU
            // whose OuterId equals skuID exactly. An error response, a null list or no exact match
            // all give 0.
            int rtn = 0;
            SkusCustomGetRequest req = new SkusCustomGetRequest();
            req.OuterId = skuID;
            req.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
            SkusCustomGetResponse rtnSku = TaobaoClient.Instance.SyncClient.SkusCustomGetExecute2(req, MIBERASetting.UNION_MALL_NAME);
            if (!rtnSku.IsError && rtnSku.Skus != null)
            {
                foreach (Sku itemSku in rtnSku.Skus)
                {
                    if (itemSku.OuterId == skuID)
                    {
                        rtn = int.Parse(itemSku.WithHoldQuantity.ToString());
                        break;
                    }
                }
            }
            else
            {
                rtn = 0;
            }
            return rtn;
        }
    }

}
