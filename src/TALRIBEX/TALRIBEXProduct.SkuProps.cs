/*
 * Fits one style's stock colours and sizes into a category's predefined colour and size option
 * slots, then builds the per-SKU lists a listing needs. The two private loaders turn the
 * category's sale properties into IDS slot lists marked "N". AddSkuInExistsItemProp then claims
 * slots for stock colours and sizes, marking them "Y", in passes whose order comes from the
 * StatusSort, onhandSort and sizeSort comparers. Claimed colours are paired with claimed sizes, or
 * stand alone when the category has no size property. For each pair, its property IDs, its stock
 * quantity, the given price and a composed outer ID go into four comma-separated strings returned
 * in a Hashtable. The Status values on the shared IDS objects carry state between passes, so the
 * claiming loops must run before the list-building loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnionMallBll;
using UnionMallEntity;
using static UnionMallEntity.UMProductDS;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Domain;

namespace UnionMallSync.TALRIBEX
{
    public partial class TALRIBEXProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Returns four comma-separated lists aligned by position: skuQutys holds on-hand counts,
        /// skuPrices holds the price argument once per SKU, skuProps holds property:option pairs
        /// and outids holds composed stock IDs. Stock comes from GetStyleWSInvy for UNION_MALL_ID,
        /// and slots come from category cid; several cid values switch branches. With no stock
        /// rows, or no colour slots, all four strings come back empty, because only slots marked
        /// "Y" are listed.
        /// </summary>
        public IDictionary AddSkuInExistsItemProp(string style, long cid,string price)
        {
            //Get Normal Skue
            string finaSkuPropddd = "";
            //Quantity
            string skuQutys = string.Empty;
            //Sku properties
            string SizesId = string.Empty;
            //SKU
            string skuValue = string.Empty;
            //Price
            string styleIds = string.Empty;
            //Skue outer_ID
            string outids = string.Empty;
            string normalSkuProp = string.Empty;
            string[] sku = finaSkuPropddd.Split(';');


            // Only compared with "KID", to allow the name-prefix fallback in the size pass.
            string brandCode = UMProductBLL.Instance.GetStyleBrand(style);
            // Stock rows for the style, each with colour, size and style IDs, names, SkunID and
            // Onhand; every quantity lookup below searches this list.
            List<UmSkun> skunewList = UMProductBLL.Instance.GetStyleWSInvy(style, TALRIBEXSetting.UNION_MALL_ID, 3);
            // Both slot lists are built fresh on each call, and every pass below changes their IDS
            // objects in place.
            List<IDS> normalColr = normalColrIDS(cid.ToString());
            List<IDS> normalSize = normalSizeIDS(cid.ToString());
            // Marks a slot "U" when an entry mentions both its property ID and its option ID; the
            // first match in each list ends that list's search for the entry.
            foreach (string s in sku)
            {
                foreach (IDS ids in normalColr)
                {
                    if (s.Contains(ids.ColrPID) && s.Contains(ids.ColrVID))
                    { ids.Status = "U";
                      break;
                    }
                }
                foreach (IDS ids in normalSize)
                {
                    if (s.Contains(ids.SizePID) && s.Contains(ids.SizeVID))
                    { ids.Status = "U";
                        break;
                    }
                }
            }
            // Reorders colour slots with StatusSort before any are claimed, so which free slot a
            // stock colour takes follows that comparer; size slots keep loader order.
            normalColr.Sort(new StatusSort());
            // GetStyleColr gives the rows used for colour claiming; for cid 50009032 the full
            // stock list is used instead, so each colour-and-size row can get its own colour slot.
            List<UmSkun> umSkuList = UMProductBLL.Instance.GetStyleColr(skunewList);
            if (cid == 50009032)
            {
                umSkuList = skunewList;
            }
            // onhandSort decides which stock rows claim slots first; this matters once slots run
            // out, since later rows find no free slot and are left out.
            umSkuList.Sort(new onhandSort());
            // First pass: a stock row takes the first slot marked "N" or "U", unless some slot
            // already holds its colour together with its StyleID, or, for cid 50009032, its
            // SizeID. A taken slot becomes "Y" and no later pass in this method reassigns it.
            foreach (UmSkun skun in umSkuList)
            {
                bool temp = false;
                bool tempS = false;
                        foreach (IDS ids in normalColr)
                        {
                            // Here colour slots stand for colour-and-size pairs, so both IDs must
                            // match; a row with ColorID "02" and SizeID "L" is new unless a slot
                            // holds exactly "02" and "L".
                            if (cid == 50009032)
                            {
                                if (ids.ColrID == skun.ColorID && ids.SizeID == skun.SizeID)
                                {
                                    temp = true;
                                }
                            }
                            else
                            {
                                if (ids.ColrID == skun.ColorID && ids.StyleID == skun.StyleID)
                                {
                                    temp = true;
                                }
                            }
                        }
                if (temp == false)
                {
                    foreach (IDS ids in normalColr)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            if (cid == 50009032)
                            {
                                ids.ColrID = skun.ColorID;
                                // The slot name joins both names, so ColorName "Red" and SizeName
                                // "M" give "RedM".
                                ids.ColrName = skun.ColorName + skun.SizeName;
                                ids.Status = "Y";
                                ids.StyleID = skun.StyleID;
                                ids.SizeID = skun.SizeID;
                            }
                            else
                            {
                                ids.ColrID = skun.ColorID;
                                ids.ColrName = skun.ColorName;
                                ids.Status = "Y";
                                ids.StyleID = skun.StyleID;
                            }
                            break;
                        }
                    }

                }



            }

            // This is the same list object as skunewList, so sizeSort also reorders skunewList,
            // which for cid 50009032 is the list claimed from above.
            List<UmSkun> umSkuList2 = skunewList;


            umSkuList2.Sort(new sizeSort());

            // Second pass over every stock row. It first adds any colour the first pass did not
            // place, matching on ColrID alone and leaving StyleID unset, then places the row's
            // size in a size slot.
            foreach (UmSkun skun2 in umSkuList2)
            {
                bool temp = false;
                bool tempS = false;
                foreach (IDS ids in normalColr)
                {
                    if (ids.ColrID == skun2.ColorID)
                    {
                        temp = true;
                    }
                }
                if (temp == false)
                {
                    foreach (IDS ids in normalColr)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.ColrID = skun2.ColorID;
                            ids.ColrName = skun2.ColorName;
                            ids.Status = "Y";
                            break;
                        }
                    }

                }


                // A slot matches when its SizeID equals the row's SizeID, or when Tools.getSizeId
                // gives that ID for the slot's name. A free matching slot is claimed; one already
                // claimed still counts as a match, so a size shared by several colours uses one
                // slot.
                foreach (IDS ids in normalSize)
                {
                    if (ids.SizeID == skun2.SizeID || Tools.Instance.getSizeId(normalSkuProp, ids.SizeName) == skun2.SizeID)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.SizeID = skun2.SizeID;
                            ids.SizeName = skun2.SizeName;
                            ids.Status = "Y";
                            tempS = true;
                            break;
                        }
                        else
                        {
                            tempS = true;
                            break;
                        }
                    }
                }
                // No slot matched. The size is placed by name prefix for KID styles outside the
                // five listed categories, failing that in the first free slot, and it is dropped
                // when no slot is free.
                if (tempS == false)
                {
                    // This KID-only fallback matches an option name against the first three
                    // characters of the stock size name. A size name shorter than 3 characters is
                    // compared whole.
                    if (brandCode == "KID" && cid != 50024824 && cid != 50006584 && cid != 50006993 && cid != 50006217 && cid!=50006998)
                    {
                        foreach (IDS ids in normalSize)
                        {
                            // For example, stock size name "120/60" is compared as "120".
                            if (ids.SizeName == (skun2.SizeName.Length >= 3 ? skun2.SizeName.Substring(0, 3) : skun2.SizeName))
                            {

                                if (ids.Status == "N" || ids.Status == "U")
                                {
                                    ids.SizeID = skun2.SizeID;
                                    ids.SizeName = skun2.SizeName;
                                    ids.Status = "Y";
                                    tempS = true;
                                    break;
                                }
                            }
                        }

                    }
                    if (tempS == false)
                    {
                        // Last resort: the first free slot in list order takes the stock size name
                        // and ID, while its option ID stays the category's own.
                        foreach (IDS ids in normalSize)
                        {
                            if (ids.Status == "N" || ids.Status == "U")
                            {
                                ids.SizeID = skun2.SizeID;
                                ids.SizeName = skun2.SizeName;
                                ids.Status = "Y";
                                break;
                            }
                        }
                    }
                }
            }



            ArrayList arr = new ArrayList();
            foreach (IDS ids in normalColr)
            {
                if (ids.Status == "U")
                {
                    if (normalSize.Count != 0)
                    {
                        foreach (IDS id in normalSize)
                        {
                            if(id.Status=="Y"||id.Status=="U")
                            arr.Add(ids.ColrPID + ":" + ids.ColrVID + ";" + id.SizePID + ":" + id.SizeVID);
                        }
                    }
                }
            }
            foreach (IDS ids in normalSize)
            {
                if (ids.Status == "U")
                {
                    foreach (IDS id in normalColr)
                    {
                        if (id.Status == "Y" || id.Status == "U")
                            arr.Add(id.ColrPID + ":" + id.ColrVID + ";" + ids.SizePID + ":" + ids.SizeVID);
                    }
                }
            }
            if (normalSize.Count == 0)
            {
                if (cid == 50009032 || cid == 50007003 || cid == 50009047)
                {
                    foreach (IDS id in normalColr)
                    {
                        if ( id.Status == "U")
                        { arr.Add(id.ColrPID + ":" + id.ColrVID); }
                    }
                }
            }
            int count = 0;
            string temppros = string.Empty;
            foreach (IDS ids in normalColr)
            {
                if (ids.Status == "Y")
                {
                    if(count<=20)
                    {
                    normalSkuProp += ids.ColrPID + ":" + ids.ColrVID + ":" + ids.ColrID + "  " + ids.ColrName + ";";
                    skuValue += ids.ColrPID + ":" + ids.ColrVID + ";";
                    if (cid == 50000671)
                    {
                        temppros = temppros + ids.ColrPID + ":" + ids.ColrVID + ":28320;";
                    }
                    }count++;
                }
                for (int i = 0; i < sku.Length; i++)
                {
                    if (sku[i].Contains(ids.ColrPID))
                    {
                        finaSkuPropddd=finaSkuPropddd.Replace(sku[i] + ";", "");
                        finaSkuPropddd=finaSkuPropddd.Replace(sku[i], "");
                    }
                }
            }
            foreach (IDS ids in normalSize)
            {
                if (ids.Status == "Y")
                {
                    normalSkuProp += ids.SizePID + ":" + ids.SizeVID + ":" + ids.SizeName + ";";
                    skuValue += ids.SizePID + ":" + ids.SizeVID + ";";
                }
                for (int i = 0; i < sku.Length; i++)
                {
                    if (sku[i].Contains(ids.SizePID))
                    {
                        finaSkuPropddd=finaSkuPropddd.Replace(sku[i] + ";", "");
                        finaSkuPropddd=finaSkuPropddd.Replace(sku[i], "");
                    }
                }
            }
            // Builds the four returned lists, walking colours in sorted order and, inside each
            // colour, sizes in loader order, so each colour's SKUs sit next to each other.
            int count1 = 0;
            foreach (IDS ids in normalColr)
            {
                if (ids.Status == "Y")
                {
                    // count1 rises only for claimed colours and is checked before it is
                    // incremented, so colours 0 through 20 pass; 25 claimed colours give entries
                    // for the first 21 only.
                    if(count1<=20)
                    {
                    if (normalSize.Count > 0)
                    {
                        foreach (IDS ids2 in normalSize)
                        {
                            if (ids2.Status == "Y")
                            {
                                string tempid = "";
                                string qty = "0";
                                // The stock ID is the plain concatenation of the three IDs:
                                // StyleID "A1", ColrID "02" and SizeID "L" give "A102L", which
                                // must equal a SkunID exactly.
                                tempid = ids.StyleID + ids.ColrID + ids2.SizeID;
                                // Inside a pair, colour and size are joined by ';', and SKUs are
                                // separated by ','; for example "p1:v1;p2:v2,p1:v1;p3:v3".
                                SizesId = SizesId + ids.ColrPID + ":" + ids.ColrVID + ";" + ids2.SizePID + ":" + ids2.SizeVID + ",";
                                // A pair with no stock row keeps quantity "0" but is still listed,
                                // because every claimed colour is paired with every claimed size.
                                foreach (UmSkun skun in skunewList)
                                {
                                    if (tempid == skun.SkunID)
                                    {
                                        qty = skun.Onhand.ToString();break;
                                    }
                                    
                                }
                                skuQutys = skuQutys + qty + ",";
                                styleIds = styleIds + price + ",";
                                outids = outids + tempid + ",";
                            }
                        }
                    }
                    else
                    {

                        // With no size property, each claimed colour slot is one SKU.
                        string tempid = "";
                        string qty = "0";
                        if (cid == 50009032)
                        {
                            // The slot carries its own SizeID from the first pass, so the stock ID
                            // is style + colour + size, matched exactly.
                            tempid = style + ids.ColrID + ids.SizeID;
                            SizesId = SizesId + ids.ColrPID + ":" + ids.ColrVID + ",";
                            foreach (UmSkun skun in skunewList)
                            {
                                if (tempid == skun.SkunID)
                                {
                                    tempid = skun.SkunID;
                                    qty = skun.Onhand.ToString();
                                    break;
                                }

                            }
                       }
                        else
                        {
                        // Matches the first stock row whose first 13 characters equal style +
                        // colour and reports that row's full SkunID; a SkunID shorter than 13
                        // characters makes Substring throw. With no match, the prefix itself is
                        // reported with quantity 0.
                        tempid = style + ids.ColrID;
                        SizesId = SizesId + ids.ColrPID + ":" + ids.ColrVID + ",";
                           foreach (UmSkun skun in skunewList)
                           {
                               if (tempid == skun.SkunID.Substring(0,13))
                               {
                                   tempid = skun.SkunID;
                                   qty = skun.Onhand.ToString();
                                   break;
                               }

                           }
                       }
                        
                        // Each SKU appends exactly one entry to every list, which keeps the four
                        // strings aligned by index.
                        skuQutys = skuQutys + qty + ",";
                        styleIds = styleIds + price + ",";
                        outids = outids + tempid + ",";

                    }
                        count1++;
                    }
                }
            }

            if (normalSkuProp.EndsWith(";"))
                normalSkuProp = normalSkuProp.Substring(0, normalSkuProp.Length - 1);
            if (skuValue.EndsWith(";"))
                skuValue = skuValue.Substring(0, skuValue.Length - 1);
            // Drops the separator left by the last append; a list that is still empty stays empty.
            if (skuQutys.EndsWith(","))
                skuQutys = skuQutys.Substring(0, skuQutys.Length - 1);
            if (styleIds.EndsWith(","))
                styleIds = styleIds.Substring(0, styleIds.Length - 1);
            if (outids.EndsWith(","))
                outids = outids.Substring(0, outids.Length - 1);
            if (SizesId.EndsWith(","))
                SizesId = SizesId.Substring(0, SizesId.Length - 1);


            if (finaSkuPropddd.EndsWith(";"))
                finaSkuPropddd= finaSkuPropddd + skuValue;
            else{
                finaSkuPropddd = finaSkuPropddd +";"+ skuValue;
                }
            string FinaprodProp = UMPropertyBLL.Instance.GetProductProps(TALRIBEXSetting.UNION_MALL_ID, style);
            string[] Ke_prop = FinaprodProp.Split(';');
            foreach (string o in Ke_prop)
            {
                string[] oo = o.Split(':');
                if (string.IsNullOrEmpty(o))
                {
                    continue;
                }
                if (!finaSkuPropddd.Contains(oo[0]))
                {

                    finaSkuPropddd = finaSkuPropddd + ";" + o;
                }
                else if (finaSkuPropddd.Contains(oo[0]) && !finaSkuPropddd.Contains(oo[1]))
                {
                    string[] temp = finaSkuPropddd.Split(';');
                    foreach (string t in temp)
                    {
                        if (t.Contains(oo[0]))
                        {
                            finaSkuPropddd = finaSkuPropddd.Replace(t, o);
                        }
                    }
                }
            }

            string strNormalSkuProp = normalSkuProp;
            int iPlace = 0;


            if (cid != 50009032)
            {

                int iGender = 0;
                if (!Tools.Instance.CheckStyleGender(style.Substring(0, 11)))
                    //判断性别为男
                    iGender = 0;
                else
                    //判断性别为女
                    iGender = 1;
                iPlace = Tools.Instance.CheckStylePlace(style.Substring(0, 11));

                //男
                if (iGender == 0)
                {
                    if (iPlace == 30 || iPlace == 40)
                    {
                        strNormalSkuProp = strNormalSkuProp.Replace("加加大码;", "加加大码(180/94A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("加大码;", "加大码(180/90A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("加小码;", "加小码(160/70A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("大码;", "大码(175/84A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("中码;", "中码(170/80A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("小码;", "小码(165/74A);");
                    }
                    else
                    {
                        strNormalSkuProp = strNormalSkuProp.Replace("加加大码;", "加加大码(180/112A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("加大码;", "加大码(180/104A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("加小码;", "加小码(160/84A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("大码;", "大码(175/100A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("中码;", "中码(170/96A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("小码;", "小码(165/92A);");
                    }
                }
                //女
                else
                {
                    if (iPlace == 30)
                    {
                        strNormalSkuProp = strNormalSkuProp.Replace("加加大码;", "加加大码(175/80A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("加大码;", "加大码(170/74A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("加小码;", "加小码(150/56A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("大码;", "大码(165/68A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("中码;", "中码(160/64A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("小码;", "小码(155/58A);");
                    }
                    else
                    {
                        strNormalSkuProp = strNormalSkuProp.Replace("加加大码;", "加加大码(175/104A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("加大码;", "加大码(170/100A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("加小码;", "加小码(150/76A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("大码;", "大码(165/92A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("中码;", "中码(160/88A);");
                        strNormalSkuProp = strNormalSkuProp.Replace("小码;", "小码(155/84A);");
                    }
                }

                normalSkuProp = strNormalSkuProp;
            }
            else
            {
                strNormalSkuProp = strNormalSkuProp.Replace("均码", "均码 123CM");
                normalSkuProp = strNormalSkuProp;
            }

            Hashtable htProductRV = new Hashtable();

            // skuPrices is filled from styleIds, which holds the price argument repeated once per
            // SKU, not style IDs.
            htProductRV.Add("skuQutys", skuQutys);
            htProductRV.Add("skuPrices", styleIds);
            htProductRV.Add("skuProps", SizesId);
            htProductRV.Add("outids", outids);

            return htProductRV;
        }
        /// <summary>
        /// Builds the colour slot list for a category. Among its sale properties under
        /// UNION_MALL_FATER, the options of the last property flagged as both sales and colour
        /// become IDS slots holding property and option IDs, status "N" and no name. The list is
        /// empty when no such property or option exists.
        /// </summary>
        private List<IDS> normalColrIDS(string categoryID)
        {
            #region Color
            List<IDS> normalColrIDs = new List<IDS>();
            UMPropertyDataTable dt = UMPropertyBLL.Instance.GetSaleProp(TALRIBEXSetting.UNION_MALL_FATER, categoryID);
            if (dt.Rows.Count > 0)
            {
                // Starts as an empty table, so the count check below holds when no property
                // qualifies; each qualifying property replaces it, which leaves the last one's
                // options.
                UMPropertyOptionDataTable dtValue = new UMPropertyOptionDataTable();
                foreach (UMPropertyRow row in dt.Rows)
                {
                    if (row.IsSalesProperty == "Y" && row.IsColorProperty == "Y")
                    {
                        dtValue = UMPropertyBLL.Instance.GetValues(TALRIBEXSetting.UNION_MALL_FATER, row.PropertyID, categoryID);
                    }
                }
                if (dtValue.Rows.Count > 0)
                {
                    foreach (UMPropertyOptionRow row in dtValue.Rows)
                    {
                        IDS ids = new IDS();
                        ids.ColrPID = row.PropertyID;
                        ids.ColrVID = row.OptionID;
                        ids.Status = "N";
                        normalColrIDs.Add(ids);
                    }
                }
            }
            #endregion


            return normalColrIDs;
        }

        /// <summary>
        /// Works like the colour loader, but reads the last sales property whose IsColorProperty is
        /// blank. Its slots also take the option Name as SizeName, which the size pass compares
        /// with stock size names.
        /// </summary>
        private List<IDS> normalSizeIDS(string categoryID)
        {
            #region Size
            List<IDS> normalSizeIDs = new List<IDS>();
            UMPropertyDataTable dt = UMPropertyBLL.Instance.GetSaleProp(TALRIBEXSetting.UNION_MALL_FATER, categoryID);
            if (dt.Rows.Count > 0)
            {
                // Starts empty so that no qualifying property gives an empty list rather than a
                // failure; a later qualifying property overwrites an earlier one.
                UMPropertyOptionDataTable dtValue = new UMPropertyOptionDataTable();
                foreach (UMPropertyRow row in dt.Rows)
                {
                    if (row.IsSalesProperty == "Y" && row.IsColorProperty.Trim() == "")
                    {
                        dtValue = UMPropertyBLL.Instance.GetValues(TALRIBEXSetting.UNION_MALL_FATER, row.PropertyID, categoryID);

                    }
                }
                if (dtValue.Rows.Count > 0)
                {
                    foreach (UMPropertyOptionRow row in dtValue.Rows)
                    {
                        IDS ids = new IDS();
                        ids.SizePID = row.PropertyID;
                        ids.SizeVID = row.OptionID;
                        ids.SizeName = row.Name;
                        ids.Status = "N";
                        normalSizeIDs.Add(ids);
                    }
                }
            }
            #endregion


            return normalSizeIDs;
        }
    }
}
