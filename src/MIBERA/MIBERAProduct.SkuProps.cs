/*
 * Matches a style's stock SKUs against a category's colour and size sale-property options and
 * returns the option pairs, stock quantities, prices and SKU ids that a listing needs. The two
 * private helpers load the category's colour options and size options as IDS records with status
 * "N". The main method then claims free options ("N" or "U") for each stock colour and size,
 * switching them to "Y" and copying the stock ids and names onto them. Only options left at "Y"
 * produce output, so the claiming passes must finish before the output lists are built. The result
 * is a Hashtable of four comma-separated lists that run in parallel, one position per SKU.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnionMallEntity;
using Tiger.EShop.Entity;
using UnionMallSync;
using UnionMallBll;
namespace UnionMallSync.MIBERA
{
    public partial class MIBERAProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Returns a map whose keys "skuProps", "skuQutys", "skuPrices" and "outids" hold
        /// comma-separated lists aligned by position, so entry i of each list describes the same
        /// SKU. The same price string is repeated for every SKU. Category 50009032 follows its own
        /// paths throughout: each colour option carries one colour-size stock row, and its SKU ids
        /// are built from style, colour and size even when the category has no size options.
        /// </summary>
        public IDictionary AddSkuInExistsItemProp(string style, long cid, string price)
        {
            //颜色 尺寸 数量 属性

            string itemProps = "";//当前商品属性

            string streNum = string.Empty;
            string strepri = string.Empty;
            string skuProp = string.Empty;
            string outIDs = string.Empty;
            string streQty = "";

            string colorMallProp = string.Empty;

            // itemProps is empty at this point, so the split yields a single empty entry. The
            // later Replace calls and the final join all work on this same string.
            string[] itemPropArr = itemProps.Split(';');

            string brand = UMProductBLL.Instance.GetStyleBrand(style);


            // Stock rows for the style. This list is later sorted in place and searched by SkunID
            // to fill in quantities.
            List<UmSkun> productSkus = UMProductBLL.Instance.GetStyleWSInvy(style, MIBERASetting.UNION_MALL_ID, 3);
            List<IDS> normalColorIDs = normalColrIDS(cid.ToString());
            List<IDS> normalSizeIDs = normalSizeIDS(cid.ToString());

            // An option whose property id and value id both occur in one property entry is marked
            // "U". The claiming passes below treat "U" the same as "N".
            foreach (string propv in itemPropArr)
            {


                foreach (IDS ids in normalColorIDs)
                {
                    if (propv.Contains(ids.ColrPID) && propv.Contains(ids.ColrVID))
                    {
                        ids.Status = "U";
                        break;
                    }
                }
                foreach (IDS ids in normalSizeIDs)
                {
                    if (propv.Contains(ids.SizePID) && propv.Contains(ids.SizeVID))
                    {
                        ids.Status = "U";
                        break;
                    }
                }
            }
            // Colour options are reordered by StatusSort before claiming, so the first free option
            // in this order is the one that a new colour takes.
            normalColorIDs.Sort(new StatusSort());
            List<UmSkun> skucs = UMProductBLL.Instance.GetStyleColr(productSkus);

            // For category 50009032 the full stock list replaces the per-colour list, so each
            // colour-size row is matched on its own. skucs is then the same list object as
            // productSkus, and onhandSort reorders productSkus as well.
            if (cid == 50009032)
            {
                skucs = productSkus;
            }

            skucs.Sort(new onhandSort());
            foreach (UmSkun skunc in skucs)
            {
                Boolean isEx = false;
                Boolean isEx1 = false;
                // A stock colour counts as already placed if some option holds its colour id
                // together with its style id, or together with its size id in category 50009032.
                foreach (IDS ids in normalColorIDs)
                {
                    if ((cid == 50009032))
                    {
                        if (ids.ColrID == skunc.ColorID && ids.SizeID == skunc.SizeID)
                        {
                            isEx = true;
                        }
                    }
                    else
                    {
                        if (ids.ColrID == skunc.ColorID && ids.StyleID == skunc.StyleID)
                        {
                            isEx = true;
                        }
                    }

                }
                // Otherwise the first free option in the current order takes the stock colour and
                // becomes "Y". In 50009032 the option's name joins the colour and size names, so
                // colour "Red" and size "S" give "RedS".
                if (!isEx)
                {
                    foreach (IDS ids in normalColorIDs)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            if (cid == 50009032)
                            {
                                ids.ColrID = skunc.ColorID;
                                ids.ColrName = skunc.ColorName + skunc.SizeName;
                                ids.Status = "Y";
                                ids.StyleID = skunc.StyleID;
                                ids.SizeID = skunc.SizeID;
                            }
                            else
                            {
                                ids.ColrID = skunc.ColorID;
                                ids.ColrName = skunc.ColorName;
                                ids.Status = "Y";
                                ids.StyleID = skunc.StyleID;
                            }
                            break;
                        }
                    }
                }
            }
            // skus is the same list object as productSkus, so sizeSort reorders productSkus in
            // place. This second pass visits every stock row, not one row per colour.
            List<UmSkun> skus = productSkus;

            skus.Sort(new sizeSort());
            foreach (UmSkun skun in skus)
            {
                Boolean isEx = false;
                Boolean isEx1 = false;
                // Here a colour counts as placed by colour id alone, ignoring style id. An
                // unplaced colour takes the first free option as above, but no style id is copied
                // onto it.
                foreach (IDS ids in normalColorIDs)
                {
                    if (ids.ColrID == skun.ColorID)
                    {
                        isEx = true;
                    }
                }
                if (!isEx)
                {
                    foreach (IDS ids in normalColorIDs)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.ColrID = skun.ColorID;
                            ids.ColrName = skun.ColorName;
                            ids.Status = "Y";
                            break;
                        }
                    }
                }
                // A size option matches by its stored size id, or by the id that Tools.getSizeId
                // derives from itemProps and the option's name. The first match ends the search: a
                // free option is claimed and becomes "Y", while an option already at "Y" only
                // records that the size is covered, so two stock rows with one size id share one
                // option.
                foreach (IDS ids in normalSizeIDs)
                {
                    if (ids.SizeID == skun.SizeID || Tools.Instance.getSizeId(itemProps, ids.SizeName) == skun.SizeID)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.SizeID = skun.SizeID;
                            ids.SizeName = skun.SizeName;
                            ids.Status = "Y";
                            isEx1 = true;
                            break;
                        }
                        else
                        {
                            isEx1 = true;
                            break;
                        }
                    }
                }
                // A size that found no option by id gets two more tries. Kids' styles outside the
                // listed categories match on the first three characters of the stock size name,
                // or on the whole name if it is shorter than three characters. After that, any free
                // size option is used.
                if (!isEx1)
                {
                    if (brand == "KID" && (cid != 50024824) && (cid != 50006584) && (cid != 50006993) && (cid != 50006217) && (cid != 50006998))
                    {
                        foreach (IDS ids in normalSizeIDs)
                        {
                            if (ids.SizeName == (skun.SizeName.Length >= 3 ? skun.SizeName.Substring(0, 3) : skun.SizeName))
                            {
                                if (ids.Status == "N" || ids.Status == "U")
                                {
                                    ids.SizeID = skun.SizeID;
                                    ids.SizeName = skun.SizeName;
                                    ids.Status = "Y";
                                    isEx1 = true;
                                    break;
                                }
                            }
                        }
                    }
                    // As a last resort the stock size takes the first free option, whatever its
                    // name. If no option is free, the size gets no option.
                    if (!isEx1)
                    {
                        foreach (IDS ids in normalSizeIDs)
                        {
                            if (ids.Status == "N" || ids.Status == "U")
                            {
                                ids.SizeID = skun.SizeID;
                                ids.SizeName = skun.SizeName;
                                ids.Status = "Y";
                                break;
                            }
                        }
                    }
                }
            }
            ArrayList colorProps = new ArrayList();
            foreach (IDS colorId in normalColorIDs)
            {
                if (colorId.Status == "U" && normalSizeIDs.Count != 0)
                {
                    foreach (IDS sizeId in normalSizeIDs)
                    {
                        if (sizeId.Status == "Y" || sizeId.Status == "U")
                            colorProps.Add(colorId.ColrPID + ":" + colorId.ColrVID + ";" + sizeId.SizePID + ":" + sizeId.SizeVID);
                    }
                }
            }
            foreach (IDS sizeId in normalSizeIDs)
            {
                if (sizeId.Status == "U")
                {
                    foreach (IDS colorId in normalColorIDs)
                    {
                        if (colorId.Status == "Y" || colorId.Status == "U")
                            colorProps.Add(colorId.ColrPID + ":" + colorId.ColrVID + ";" + sizeId.SizePID + ":" + sizeId.SizeVID);
                    }
                }
            }

            if (normalSizeIDs.Count == 0 && (cid == 50009032 || cid == 50007003 || cid == 50009047))
            {
                foreach (IDS colorId in normalColorIDs)
                {
                    if (colorId.Status == "U")
                    {
                        colorProps.Add(colorId.ColrPID + ":" + colorId.ColrVID);
                    }
                }
            }
            int intColor = 0;
            string colorPropsTmp = string.Empty;

            // Only the first 21 "Y" colour options (intColor 0 through 20) are written to
            // colorMallProp and skuProp. Later ones are still counted but skipped.
            foreach (IDS id in normalColorIDs)
            {
                if (id.Status == "Y")
                {
                    if (intColor <= 20)
                    {
                        colorMallProp += id.ColrPID + ":" + id.ColrVID + ":" + id.ColrID + "  " + id.ColrName + ";";
                        skuProp += id.ColrPID + ":" + id.ColrVID + ";";
                        if (cid == 50000671)
                        {
                            colorPropsTmp += id.ColrPID + ":" + id.ColrVID + ":28320;";
                        }
                    }
                    intColor++;
                }
                // Any entry of the original itemProps split that contains this colour property id
                // is removed from itemProps, first together with its trailing ";" and then bare,
                // so the entry is removed whether or not it was the last one.
                for (int i = 0; i < itemPropArr.Length; i++)
                {
                    if (itemPropArr[i].Contains(id.ColrPID))
                    {
                        itemProps = itemProps.Replace(itemPropArr[i] + ";", "");
                        itemProps = itemProps.Replace(itemPropArr[i], "");
                    }
                }
            }
            // Sizes have no count limit. Each "Y" size adds "pid:vid:name;" to colorMallProp and
            // "pid:vid;" to skuProp, and entries holding its property id are stripped from
            // itemProps in the same way as colours.
            foreach (IDS id in normalSizeIDs)
            {
                if (id.Status == "Y")
                {
                    colorMallProp += id.SizePID + ":" + id.SizeVID + ":" + id.SizeName + ";";
                    skuProp += id.SizePID + ":" + id.SizeVID + ";";
                }

                for (int i = 0; i < itemPropArr.Length; i++)
                {
                    if (itemPropArr[i].Contains(id.SizePID))
                    {
                        itemProps = itemProps.Replace(itemPropArr[i] + ";", "");
                        itemProps = itemProps.Replace(itemPropArr[i], "");
                    }
                }

            }

            // Emits one SKU per claimed colour and claimed size, capped at the same 21 colours.
            // For example, two "Y" colours and three "Y" sizes give six entries in each of the
            // four lists, in colour-major order.
            intColor = 0;
            foreach (IDS id in normalColorIDs)
            {
                if (id.Status == "Y")
                {
                    if (intColor <= 20)
                    {
                        if (normalSizeIDs.Count > 0)
                        {
                            foreach (IDS idSize in normalSizeIDs)
                            {
                                if (idSize.Status == "Y")
                                {
                                    string skuID = "";
                                    string sukQty = "0";
                                    // The SKU id is the colour option's style id, colour id and
                                    // size id joined as text. Its quantity is the Onhand value of
                                    // the stock row with exactly that SkunID, or "0" when no row
                                    // matches.
                                    skuID = id.StyleID + id.ColrID + idSize.SizeID;
                                    streNum += id.ColrPID + ":" + id.ColrVID + ";" + idSize.SizePID + ":" + idSize.SizeVID + ",";
                                    foreach (UmSkun skun in productSkus)
                                    {
                                        if (skuID == skun.SkunID)
                                        {
                                            sukQty = skun.Onhand.ToString();
                                            break;
                                        }
                                    }
                                    streQty += sukQty + ",";
                                    strepri += price + ",";
                                    outIDs += skuID + ",";
                                }
                            }
                        }
                        else
                        {
                            // Without size options, category 50009032 builds its id from style,
                            // colour id and the size id copied onto the colour option, and needs
                            // an exact match. Other categories compare style plus colour id with
                            // the first 13 characters of each SkunID and, on a match, use that
                            // full SkunID.
                            string skuID;
                            string sukQty = "0";
                            if (cid == 50009032)
                            {
                                skuID = style + id.ColrID + id.SizeID;
                                streNum += id.ColrPID + ":" + id.ColrVID + ",";
                                foreach (UmSkun skun in productSkus)
                                {
                                    if (skuID == skun.SkunID)
                                    {
                                        skuID = skun.SkunID;
                                        sukQty = skun.Onhand.ToString();
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                skuID = style + id.ColrID;
                                streNum += id.ColrPID + ":" + id.ColrVID + ",";
                                foreach (UmSkun skun in productSkus)
                                {
                                    // Substring(0, 13) throws ArgumentOutOfRangeException for any
                                    // SkunID shorter than 13 characters that is reached before a
                                    // match.
                                    if (skuID == skun.SkunID.Substring(0, 13))
                                    {
                                        skuID = skun.SkunID;
                                        sukQty = skun.Onhand.ToString();
                                        break;
                                    }
                                }
                            }
                            streQty += sukQty + ",";
                            strepri += price + ",";
                            outIDs += skuID + ",";
                        }

                        // intColor only rises inside the cap check, so once it passes 20 every
                        // later colour is skipped.
                        intColor++;
                    }
                }
            }

            // Each list was built with a separator after every item. Dropping the last separator
            // leaves, for example, "a,b" instead of "a,b,", and empty lists stay empty.
            if (colorMallProp.EndsWith(";"))
                colorMallProp = colorMallProp.Substring(0, colorMallProp.Length - 1);
            if (skuProp.EndsWith(";"))
                skuProp = skuProp.Substring(0, skuProp.Length - 1);
            if (streQty.EndsWith(","))
                streQty = streQty.Substring(0, streQty.Length - 1);
            if (strepri.EndsWith(","))
                strepri = strepri.Substring(0, strepri.Length - 1);
            if (outIDs.EndsWith(","))
                outIDs = outIDs.Substring(0, outIDs.Length - 1);

            if (streNum.EndsWith(","))
                streNum = streNum.Substring(0, streNum.Length - 1);


            // When itemProps is empty it does not end in ";", so the result is ";" followed by
            // skuProp.
            if (itemProps.EndsWith(";"))
                itemProps += skuProp;
            else
            {
                itemProps = itemProps + ";" + skuProp;
            }
            // Stored product property settings are read as "pid:vid" pairs separated by ";". A
            // pair whose pid text does not occur in itemProps is appended. A pair whose pid occurs
            // but whose vid does not replaces every itemProps entry containing the pid. A pair
            // that is fully present is left alone. Matching is by substring, so a pid that is part
            // of a longer id also counts as present.
            string selPropsSetting = UMPropertyBLL.Instance.GetProductProps(MIBERASetting.UNION_MALL_ID, style);
            string[] propsSetting = selPropsSetting.Split(';');
            foreach (string keyvalue in propsSetting)
            {
                string[] tmps = keyvalue.Split(':');
                if (string.IsNullOrEmpty(keyvalue))
                {
                    continue;
                }
                else if (!itemProps.Contains(tmps[0]))
                {
                    itemProps += ";" + keyvalue;
                }
                else if (itemProps.Contains(tmps[0]) && !itemProps.Contains(tmps[1]))
                {
                    string[] itemarrs = itemProps.Split(';');
                    foreach (string kvs in itemarrs)
                    {
                        if (kvs.Contains(tmps[0]))
                        {
                            itemProps = itemProps.Replace(kvs, keyvalue);
                        }
                    }
                }

            }


            string[] itemArr = itemProps.Split(';');
            if (itemArr.Length > 38)
            {

            }


            string tcolorMallProp = colorMallProp;

            int checkColor = 0;
            if (cid != 50009032)
            {
                if (!Tools.Instance.CheckStyleGender(style.Substring(0, 11)))
                {
                    checkColor = 0;
                }
                else
                {
                    checkColor = 1;
                }
                int checkPlace = Tools.Instance.CheckStylePlace(style.Substring(0, 11));
                if (checkColor == 0)
                {
                    if (checkPlace == 30 || checkPlace == 40)
                    {
                        // Each label is matched with its trailing ";" and the longest labels are
                        // replaced first. "大码;" is also the end of "加大码;" and "加加大码;", so those
                        // two are rewritten first; afterwards the bracket sits before the ";" and
                        // the shorter pattern no longer matches them. "小码;" comes after "加小码;" for
                        // the same reason.
                        tcolorMallProp = tcolorMallProp.Replace("加加大码;", "加加大码(180/94A);");
                        tcolorMallProp = tcolorMallProp.Replace("加大码;", "加大码(180/90A);");
                        tcolorMallProp = tcolorMallProp.Replace("加小码;", "加小码(160/70A);");
                        tcolorMallProp = tcolorMallProp.Replace("大码;", "大码(175/84A);");
                        tcolorMallProp = tcolorMallProp.Replace("中码;", "中码(170/80A);");
                        tcolorMallProp = tcolorMallProp.Replace("小码;", "小码(165/74A);");
                    }
                    else
                    {
                        tcolorMallProp = tcolorMallProp.Replace("加加大码;", "加加大码(180/112A);");
                        tcolorMallProp = tcolorMallProp.Replace("加大码;", "加大码(180/104A);");
                        tcolorMallProp = tcolorMallProp.Replace("加小码;", "加小码(160/84A);");
                        tcolorMallProp = tcolorMallProp.Replace("大码;", "大码(175/100A);");
                        tcolorMallProp = tcolorMallProp.Replace("中码;", "中码(170/96A);");
                        tcolorMallProp = tcolorMallProp.Replace("小码;", "小码(165/92A);");
                    }

                }
                else
                {
                    // Same replacement order as above. Here only checkPlace 30 selects the first
                    // table, whereas the other branch also groups 40 with 30.
                    if (checkPlace == 30)
                    {
                        tcolorMallProp = tcolorMallProp.Replace("加加大码;", "加加大码(175/80A);");
                        tcolorMallProp = tcolorMallProp.Replace("加大码;", "加大码(170/74A);");
                        tcolorMallProp = tcolorMallProp.Replace("加小码;", "加小码(150/56A);");
                        tcolorMallProp = tcolorMallProp.Replace("大码;", "大码(165/68A);");
                        tcolorMallProp = tcolorMallProp.Replace("中码;", "中码(160/64A);");
                        tcolorMallProp = tcolorMallProp.Replace("小码;", "小码(155/58A);");
                    }
                    else
                    {
                        tcolorMallProp = tcolorMallProp.Replace("加加大码;", "加加大码(175/104A);");
                        tcolorMallProp = tcolorMallProp.Replace("加大码;", "加大码(170/100A);");
                        tcolorMallProp = tcolorMallProp.Replace("加小码;", "加小码(150/76A);");
                        tcolorMallProp = tcolorMallProp.Replace("大码;", "大码(165/92A);");
                        tcolorMallProp = tcolorMallProp.Replace("中码;", "中码(160/88A);");
                        tcolorMallProp = tcolorMallProp.Replace("小码;", "小码(155/84A);");
                    }
                }
                colorMallProp = tcolorMallProp;
            }
            else
            {
                // This label is replaced without a ";" anchor, so every occurrence of "均码" gains
                // the suffix.
                tcolorMallProp = tcolorMallProp.Replace("均码", "均码 123CM");
                colorMallProp = tcolorMallProp;
            }

            // Callers must read the map with these exact key spellings.
            IDictionary attrsMap = new Hashtable();

            attrsMap.Add("skuQutys", streQty);
            attrsMap.Add("skuPrices", strepri);
            attrsMap.Add("skuProps", streNum);
            attrsMap.Add("outids", outIDs);

            return attrsMap;
        }

        /// <summary>
        /// Loads the category's colour options. Among the sale properties under
        /// MIBERASetting.UNION_MALL_FATER it takes the one flagged as both a sales and a colour
        /// property, and each of its options becomes an IDS with ColrPID, ColrVID and status "N".
        /// If several properties qualify, mpod is overwritten in the loop, so the last one's
        /// options are used. If none qualifies, the empty table gives an empty list.
        /// </summary>
        private List<IDS> normalColrIDS(string categoryID)
        {
            List<IDS> returnIds = new List<IDS>();
            UMProductDS.UMPropertyDataTable umMalProp = UMPropertyBLL.Instance.GetSaleProp(MIBERASetting.UNION_MALL_FATER, categoryID);
            if (umMalProp.Rows.Count > 0)
            {
                UMProductDS.UMPropertyOptionDataTable mpod = new UMProductDS.UMPropertyOptionDataTable();
                foreach (UMProductDS.UMPropertyRow ump in umMalProp.Rows)
                {
                    if (ump.IsSalesProperty == "Y" && ump.IsColorProperty == "Y")
                    {
                        mpod = UMPropertyBLL.Instance.GetValues(MIBERASetting.UNION_MALL_FATER, ump.PropertyID, categoryID);
                    }
                }
                if (mpod.Rows.Count > 0)
                {
                    foreach (UMProductDS.UMPropertyOptionRow row in mpod.Rows)
                    {
                        IDS ids = new IDS();
                        ids.ColrPID = row.PropertyID;
                        ids.ColrVID = row.OptionID;
                        ids.Status = "N";
                        returnIds.Add(ids);
                    }
                }
            }
            return returnIds;
        }
        /// <summary>
        /// Works like the colour loader, but uses the sales property whose IsColorProperty is blank
        /// after trimming, and also copies each option's name into SizeName. It runs its own
        /// GetSaleProp query rather than sharing the colour loader's result.
        /// </summary>
        private List<IDS> normalSizeIDS(string categoryID)
        {
            List<IDS> returnIds = new List<IDS>();
            UMProductDS.UMPropertyDataTable umMalProp = UMPropertyBLL.Instance.GetSaleProp(MIBERASetting.UNION_MALL_FATER, categoryID);
            if (umMalProp.Rows.Count > 0)
            {
                UMProductDS.UMPropertyOptionDataTable mpod = new UMProductDS.UMPropertyOptionDataTable();
                foreach (UMProductDS.UMPropertyRow ump in umMalProp.Rows)
                {
                    if (ump.IsSalesProperty == "Y" && ump.IsColorProperty.Trim() == "")
                    {
                        mpod = UMPropertyBLL.Instance.GetValues(MIBERASetting.UNION_MALL_FATER, ump.PropertyID, categoryID);
                    }
                }
                if (mpod.Rows.Count > 0)
                {
                    foreach (UMProductDS.UMPropertyOptionRow row in mpod.Rows)
                    {
                        IDS ids = new IDS();
                        ids.SizePID = row.PropertyID;
                        ids.SizeVID = row.OptionID;
                        ids.SizeName = row.Name;
                        ids.Status = "N";
                        returnIds.Add(ids);
                    }
                }
            }
            return returnIds;
        }
    }
}
