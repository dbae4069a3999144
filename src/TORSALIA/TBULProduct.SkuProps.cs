/*
 * Builds the per-SKU listing data for a style by fitting its stock into a category's color and
 * size property values. The category's values are loaded as slots, stock rows claim free slots,
 * and each claimed color crossed with each claimed size becomes one SKU. AddSkuInExistsItemProp
 * drives the whole flow, calling normalColrIDS and normalSizeIDS for the slot lists and
 * UMProductBLL for stock. The passes share each slot's Status: "N" when loaded, "U" when matched
 * against existing item properties, and "Y" once a stock color or size is written into it. The
 * result is a Hashtable of four comma-separated lists whose entries line up by position, one per
 * SKU.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using static UnionMallEntity.UMProductDS;
using UnionMallBll;

namespace UnionMallSync.TORSALIA
{
    public partial class TBULProduct : Handler, ISyncProduct
    {

        #region 构造sku的属性和属性值组合
        /// <summary>
        /// Returns quantities, prices, property pairs and outer ids for the SKUs of the style in
        /// category cid; price is copied unchanged into every SKU entry. The color and size passes
        /// must run before the output loop, because only slots left with Status "Y" produce
        /// entries.
        /// </summary>
        public IDictionary AddSkuInExistsItemProp(string style, long cid, string price)
        {
            // Starts empty, so the split below yields a single empty entry.
            string existItemSkuProp = "";
            string skuQtys = string.Empty, skuPrices = string.Empty;
            string needAdd = string.Empty, needAddNidi = string.Empty, outids = string.Empty;
            string subskunSizeProps = string.Empty;
            string[] exsitItemProps = existItemSkuProp.Split(';');

            string _styleBrand = UMProductBLL.Instance.GetStyleBrand(style);
            // Stock rows for the style; this list is sorted in place later and is the lookup table
            // for on-hand quantities.
            List<UmSkun> sizeOSColrIDS_Stock = UMProductBLL.Instance.GetStyleWSInvy(style, TBULSetting.UNION_MALL_ID, 3);
            // Both lists start with every slot at Status "N"; an empty list means the category has
            // no matching sales property or no values for it.
            List<IDS> colrIDS = normalColrIDS(cid.ToString());
            List<IDS> sizeIDS = normalSizeIDS(cid.ToString());
            // A slot becomes "U" when both its property id and value id occur in an entry; only
            // the first matching slot per entry is marked.
            foreach (string sku in exsitItemProps)
            {
                foreach (IDS ds in colrIDS)
                {
                    if (sku.Contains(ds.ColrPID) && sku.Contains(ds.ColrVID))
                    {
                        ds.Status = "U";
                        break;
                    }
                }
                foreach (IDS ds in sizeIDS)
                {
                    if (sku.Contains(ds.SizePID) && sku.Contains(ds.SizeVID))
                    {
                        ds.Status = "U";
                        break;
                    }
                }

            }
            // Later passes take the first slot whose Status is "N" or "U", so the order StatusSort
            // gives decides which slot each stock color lands in.
            colrIDS.Sort(new StatusSort());

            // Per-color stock rows derived from the full stock list.
            List<UmSkun> colrStockList = UMProductBLL.Instance.GetStyleColr(sizeOSColrIDS_Stock);
            // For category 50009032 every stock row is a color candidate instead, so each
            // color-size pair gets its own color slot.
            if (cid == 50009032)
            {
                colrStockList = sizeOSColrIDS_Stock;
            }
            // The onhandSort order sets which stock colors claim slots first; when free slots run
            // out, rows later in this order get none.
            colrStockList.Sort(new onhandSort());

            foreach (UmSkun skunId in colrStockList)
            {
                bool flag = false;

                // flag turns true when any slot already holds this stock color, matched on color
                // and size for category 50009032 and on color and style otherwise, so the same
                // color is not placed twice.
                foreach (IDS ds in colrIDS)
                {
                    if (cid == 50009032)
                    {
                        if (ds.ColrID == skunId.ColorID && ds.SizeID == skunId.SizeID)
                        {
                            flag = true;
                        }
                    }
                    else
                    {
                        if (ds.ColrID == skunId.ColorID && ds.StyleID == skunId.StyleID)
                        {
                            flag = true;
                        }
                    }
                   
                }
                if (flag == false)
                {
                    foreach (IDS ds in colrIDS)
                    {
                        // The first slot still "N" or "U" takes the stock color and becomes "Y"; a
                        // "U" slot is overwritten too. If every slot is already "Y", the color is
                        // dropped.
                        if (ds.Status == "N" || ds.Status == "U")
                        {
                            if (cid == 50009032)
                            {
                                ds.ColrID = skunId.ColorID;
                                // The size name is appended because in this category each color
                                // slot stands for a single color-size stock row.
                                ds.ColrName = skunId.ColorName + skunId.SizeName;
                                ds.Status = "Y";
                                ds.StyleID = skunId.StyleID;
                                ds.SizeID = skunId.SizeID;
                            }
                            else
                            {
                                ds.ColrID = skunId.ColorID;
                                ds.ColrName = skunId.ColorName;
                                ds.Status = "Y";
                                ds.StyleID = skunId.StyleID;
                            }
                           
                            break;
                        }
                    }
                }
            }

            // sizeStockList is the same list object as sizeOSColrIDS_Stock, so this sort reorders
            // the stock list itself; for category 50009032 colrStockList is that same list as
            // well.
            List<UmSkun> sizeStockList = sizeOSColrIDS_Stock;
            sizeStockList.Sort(new sizeSort());
            foreach (UmSkun skunId in sizeStockList)
            {
                bool colorflag = false;
                bool sizeflag = false;

                // Second color pass over every stock row: a color not yet in any slot takes the
                // first free slot. Unlike the first pass, StyleID is not written here, and the
                // output ids are built from the slot's StyleID.
                foreach (IDS ds in colrIDS)
                {
                    if (ds.ColrID == skunId.ColorID)
                    {
                        colorflag = true;
                    }
                }
                if (colorflag == false)
                {
                    foreach (IDS ds in colrIDS)
                    {
                        if (ds.Status == "N" || ds.Status == "U")
                        {
                            ds.ColrID = skunId.ColorID;
                            ds.ColrName = skunId.ColorName;
                            ds.Status = "Y";
                            
                            break;
                        }
                    }
                }

                foreach (IDS ds in sizeIDS)
                {
                    // A size slot matches when its SizeID equals the stock size, or when
                    // Tools.getSizeId maps the slot's name to that size. A free matched slot is
                    // claimed; an already claimed one just counts as found, so repeated stock
                    // sizes share one slot.
                    if (ds.SizeID == skunId.SizeID || (Tools.Instance.getSizeId(existItemSkuProp, ds.SizeName) == skunId.SizeID))
                    {
                        if (ds.Status == "N" || ds.Status == "U")
                        {
                            ds.SizeID = skunId.SizeID;
                            ds.SizeName = skunId.SizeName;
                            ds.Status = "Y";
                            sizeflag = true;
                            break;
                        }
                        else
                        {
                            sizeflag = true;
                            break;
                        }
                    }
                }
                // Neither id nor name matched a slot, so the size needs a new one: the prefix
                // match below is tried first, then any free slot.
                if (sizeflag == false)
                {
                    // In kids' styles outside the listed categories, a size slot is matched on the
                    // first three characters of the stock size name. A name shorter than three
                    // characters is compared whole.
                    if (_styleBrand == "KID" &&
                        cid != 50024824 &&
                        cid != 50006584 &&
                        cid != 50006993 &&
                        cid != 50006217 &&
                        cid != 50006998 
                        )
                    {
                        // Worked example: a stock size named "130CM" is compared as "130", so a
                        // free slot named "130" takes it and is renamed to "130CM".
                        foreach (IDS ds in sizeIDS)
                        {
                            if (ds.SizeName == skunId.SizeName.Substring(0, Math.Min(3, skunId.SizeName.Length)))
                            {
                                if (ds.Status == "N" || ds.Status == "U")
                                {
                                    ds.SizeID = skunId.SizeID;
                                    ds.SizeName = skunId.SizeName;
                                    ds.Status = "Y";
                                    sizeflag = true;
                                    break;
                                }
                            }
                        }
                    }

                    // Fallback: the size takes the first free slot in list order; with no free
                    // slot left the size gets no SKUs.
                    if (sizeflag == false)
                    {
                        foreach (IDS ds in sizeIDS)
                        {
                            if (ds.Status == "N" || ds.Status == "U")
                            {
                                ds.SizeID = skunId.SizeID;
                                ds.SizeName = skunId.SizeName;
                                ds.Status = "Y";
                                break;
                            }
                        }
                    }
                }
            }
            ArrayList skunList = new ArrayList();
            foreach (IDS ds in colrIDS)
            {
                if (ds.Status == "U" && (sizeIDS.Count != 0))
                {
                    foreach (IDS size in sizeIDS)
                    {
                        if (size.Status == "Y" || size.Status == "U")
                            skunList.Add(ds.ColrPID + ":" + ds.ColrVID + ";" + size.SizePID + ":" + size.SizeVID);
                    }
                }
            }
            foreach (IDS ds in sizeIDS)
            {
                if (ds.Status == "U")
                {
                    foreach (IDS colr in colrIDS)
                    {
                        if (colr.Status == "Y" || colr.Status == "U")
                            skunList.Add(colr.ColrPID + ":" + colr.ColrVID + ";" + ds.SizePID + ":" + ds.SizeVID);
                    }
                }
            }

            if (sizeIDS.Count == 0 && (!(cid != 50009032 && cid != 50007003) || cid == 50009047))
            {
                foreach (IDS ds in colrIDS)
                {
                    if (ds.Status == "U")
                    {
                        skunList.Add(ds.ColrPID + ":" + ds.ColrVID);
                    }
                }
            }
            int _colorCount = 0;
            string existColor81 = string.Empty;
            foreach (IDS ds in colrIDS)
            {
                if (ds.Status == "Y")
                {
                    if (_colorCount <= 20)
                    {
                        needAdd = needAdd + ds.ColrPID + ":" + ds.ColrVID + ":" + ds.ColrID + "  " + ds.ColrName + ";";
                        needAddNidi = needAddNidi + ds.ColrPID + ":" + ds.ColrVID + ";";
                        if (cid == 50000671)
                        {
                            existColor81 = existColor81 + ds.ColrPID + ":" + ds.ColrVID + ":28320;";
                        }
                        
                    }
                    _colorCount++;
                }
                for (int i = 0; i < exsitItemProps.Length; i++)
                {
                    if (exsitItemProps[i].Contains(ds.ColrPID))
                    {
                        existItemSkuProp = existItemSkuProp.Replace(exsitItemProps[i] + ";", "");
                        existItemSkuProp = existItemSkuProp.Replace(exsitItemProps[i], "");
                        
                    }
                }
            }

            foreach (IDS ds in sizeIDS)
            {
                if (ds.Status == "Y")
                {
                    needAdd = needAdd + ds.SizePID + ":" + ds.SizeVID + ":" + ds.SizeName + ";";
                    needAddNidi = needAddNidi + ds.SizePID + ":" + ds.SizeVID + ";";
                }
                for (int i = 0; i < exsitItemProps.Length; i++)
                {
                    if (exsitItemProps[i].Contains(ds.SizePID))
                    {
                        existItemSkuProp = existItemSkuProp.Replace(exsitItemProps[i] + ";", "");
                        existItemSkuProp = existItemSkuProp.Replace(exsitItemProps[i], "");
                        
                    }
                }
            }
            // This is the output pass, and _colorCount restarts so the same cap applies. Counts 0
            // through 20 pass, so at most 21 "Y" colors produce SKUs, taken in colrIDS order.
            // Example: with 25 claimed colors, the last 4 are counted but skipped.
            _colorCount = 0;
            foreach (IDS ds in colrIDS)
            {
                
                if (ds.Status == "Y")
                {
                    if (_colorCount <= 20)
                    {
                        if (sizeIDS.Count > 0)
                        {
                            foreach (IDS size in sizeIDS)
                            {
                                // Only sizes claimed from stock ("Y") become SKUs; slots left at
                                // "U" are skipped here.
                                if (size.Status == "Y")
                                {
                                    string _skunId = string.Empty;
                                    string stockSkun = "0";
                                    // The outer id joins StyleID, ColrID and SizeID with no
                                    // separator. For example, "S01", "C2" and "M" give "S01C2M".
                                    // It must equal a stock SkunID exactly to pick up that row's
                                    // on-hand count; otherwise the quantity stays "0".
                                    _skunId = ds.StyleID + ds.ColrID + size.SizeID;

                                    // Each SKU appends one entry to all four lists in the same
                                    // iteration, which keeps their positions aligned.
                                    subskunSizeProps = subskunSizeProps + ds.ColrPID + ":" + ds.ColrVID + ";" + size.SizePID + ":" + size.SizeVID + ",";
                                    foreach (UmSkun skunModel in sizeOSColrIDS_Stock)
                                    {
                                        if (_skunId == skunModel.SkunID)
                                        {
                                            stockSkun = skunModel.Onhand.ToString();
                                            break;
                                        }
                                    }
                                    skuQtys = skuQtys + stockSkun + ",";
                                    skuPrices = skuPrices + price + ",";
                                    outids = outids + _skunId + ",";
                                }
                            }
                        }
                        else
                        {
                            // With no size slots, each claimed color is one SKU on its own, with a
                            // property entry holding only the color pair.
                            string nidiAdd;
                            string stockSkun = "0";
                            if (cid == 50009032)
                            {
                                // The id is built from the style argument rather than the slot's
                                // StyleID, and it stays as built if no stock row matches.
                                nidiAdd = style + ds.ColrID + ds.SizeID;
                                subskunSizeProps = subskunSizeProps + ds.ColrPID + ":" + ds.ColrVID + ",";
                                foreach (UmSkun skunModel in sizeOSColrIDS_Stock)
                                {
                                    if (nidiAdd == skunModel.SkunID)
                                    {
                                        nidiAdd = skunModel.SkunID;
                                        stockSkun = skunModel.Onhand.ToString();
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // The first stock row whose first 13 characters equal style plus
                                // ColrID supplies both its full SkunID as the outer id and its
                                // quantity. With no match, the joined key stays as the outer id
                                // with quantity "0".
                                nidiAdd = style + ds.ColrID;
                                subskunSizeProps = subskunSizeProps + ds.ColrPID + ":" + ds.ColrVID + ",";
                                foreach (UmSkun skunModel in sizeOSColrIDS_Stock)
                                {
                                    if (nidiAdd == skunModel.SkunID.Substring(0,13))
                                    {
                                        nidiAdd = skunModel.SkunID;
                                        stockSkun = skunModel.Onhand.ToString();
                                        break;
                                    }
                                }
                            }
                            
                            skuQtys = skuQtys + stockSkun + ",";
                            skuPrices = skuPrices + price + ",";
                            outids = outids + nidiAdd + ",";
                        }
                        
                    }
                    _colorCount++;
                }
            }
            // Each list was built with a trailing separator; dropping it leaves an empty string
            // when nothing was appended.
            if (needAdd.EndsWith(";"))
                needAdd = needAdd.Substring(0, needAdd.Length - 1);
            if (needAddNidi.EndsWith(";"))
                needAddNidi = needAddNidi.Substring(0, needAddNidi.Length - 1);
            if (skuQtys.EndsWith(","))
                skuQtys = skuQtys.Substring(0, skuQtys.Length - 1);
            if (skuPrices.EndsWith(","))
                skuPrices = skuPrices.Substring(0, skuPrices.Length - 1);
            if (outids.EndsWith(","))
                outids = outids.Substring(0, outids.Length - 1);
            if (subskunSizeProps.EndsWith(","))
                subskunSizeProps = subskunSizeProps.Substring(0, subskunSizeProps.Length - 1);
            if (existItemSkuProp.EndsWith(";"))
                existItemSkuProp += needAddNidi;
            else
            {
                existItemSkuProp = existItemSkuProp + ";" + needAddNidi;
            }
            string _YearIDS;
            _YearIDS = UMPropertyBLL.Instance.GetProductProps(TBULSetting.UNION_MALL_ID, style);
    
            string[] _yearIDSAry = _YearIDS.Split(';');
            foreach (string item in _yearIDSAry)
            {
                string[] _itemAry = item.Split(':');
                if (string.IsNullOrEmpty(item))
                    continue;
                if (!existItemSkuProp.Contains(_itemAry[0]))
                {
                    ///不含有该属性,加入
                    existItemSkuProp = existItemSkuProp + ";" + item;
                }
                //存在属性但是值不对的,替换掉
                else if (existItemSkuProp.Contains(_itemAry[0]) && !existItemSkuProp.Contains(_itemAry[1]))
                {
                    string[] existPropAry = existItemSkuProp.Split(';');
                    foreach (string tempPropAry in existPropAry)
                    {
                        if (tempPropAry.Contains(_itemAry[0]))
                        {
                            existItemSkuProp = existItemSkuProp.Replace(tempPropAry, item);
                        }
                    }
                    
                }
            }
            //需要被替掉的字符串
            string translateNeedAdd = needAdd;
            int _sort = 0;
            if (cid != 50009032)
            {
                int _gengder = 0;
                if (!Tools.Instance.CheckStyleGender(style.Substring(0, 11)))
                    _gengder = 0;
                else
                    _gengder = 1;
                _sort = Tools.Instance.CheckStylePlace(style.Substring(0, 11));
                if (_gengder == 0)
                {
                    if (_sort == 30 || _sort == 40)
                    {
                        translateNeedAdd = translateNeedAdd.Replace("加加大码;", "加加大码(180/94A);");
                        translateNeedAdd = translateNeedAdd.Replace("加大码;", "加大码(180/90A);");
                        translateNeedAdd = translateNeedAdd.Replace("加小码;", "加小码(160/70A);");
                        translateNeedAdd = translateNeedAdd.Replace("大码;", "大码(175/84A);");
                        translateNeedAdd = translateNeedAdd.Replace("中码;", "中码(170/80A);");
                        translateNeedAdd = translateNeedAdd.Replace("小码;", "小码(165/74A);");
                    }
                    else
                    {
                        translateNeedAdd = translateNeedAdd.Replace("加加大码;", "加加大码(180/112A);");
                        translateNeedAdd = translateNeedAdd.Replace("加大码;", "加大码(180/104A);");
                        translateNeedAdd = translateNeedAdd.Replace("加小码;", "加小码(160/84A);");
                        translateNeedAdd = translateNeedAdd.Replace("大码;", "大码(175/100A);");
                        translateNeedAdd = translateNeedAdd.Replace("中码;", "中码(170/96A);");
                        translateNeedAdd = translateNeedAdd.Replace("小码;", "小码(165/92A);");
                    }
                }
                else
                {
                    if (_sort == 30)
                    {
                        translateNeedAdd = translateNeedAdd.Replace("加加大码;", "加加大码(175/80A);");
                        translateNeedAdd = translateNeedAdd.Replace("加大码;", "加大码(170/74A);");
                        translateNeedAdd = translateNeedAdd.Replace("加小码;", "加小码(150/56A);");
                        translateNeedAdd = translateNeedAdd.Replace("大码;", "大码(165/68A);");
                        translateNeedAdd = translateNeedAdd.Replace("中码;", "中码(160/64A);");
                        translateNeedAdd = translateNeedAdd.Replace("小码;", "小码(155/58A);");
                    }
                    else
                    {
                        translateNeedAdd = translateNeedAdd.Replace("加加大码;", "加加大码(175/104A);");
                        translateNeedAdd = translateNeedAdd.Replace("加大码;", "加大码(170/100A);");
                        translateNeedAdd = translateNeedAdd.Replace("加小码;", "加小码(150/76A);");
                        translateNeedAdd = translateNeedAdd.Replace("大码;", "大码(165/92A);");
                        translateNeedAdd = translateNeedAdd.Replace("中码;", "中码(160/88A);");
                        translateNeedAdd = translateNeedAdd.Replace("小码;", "小码(155/84A);");
                    }
                }
                needAdd = translateNeedAdd;
            }
            else
            {
                translateNeedAdd = translateNeedAdd.Replace("均码", "均码 123CM");
                needAdd = translateNeedAdd;
            }
            // The four values are parallel: entry i of skuQutys, skuPrices, skuProps and outids
            // describe the same SKU. The key "skuQutys" is spelled as shown, and callers must use
            // it exactly.
            IDictionary _dic = new Hashtable();
            _dic.Add("skuQutys", skuQtys);
            _dic.Add("skuPrices", skuPrices);
            _dic.Add("skuProps", subskunSizeProps);
            _dic.Add("outids", outids);
            return _dic;

        }

        /// <summary>
        /// Builds one color slot per value of the category's color sales property, each with Status
        /// "N". If several property rows are flagged both sales and color, _options is reassigned
        /// each time, so only the last one's values are used.
        /// </summary>
        private List<IDS> normalColrIDS(string categoryID)
        {
            List<IDS> _colorPropRef = new List<IDS>();//汇集颜色属性id和颜色值id
            UMPropertyDataTable _propertys = UMPropertyBLL.Instance.GetSaleProp
                (TBULSetting.UNION_MALL_FATER, categoryID);
            if (_propertys.Rows.Count > 0)
            {
                // Starts as an empty table, so the count check below sees zero rows when no
                // property qualifies.
                UMPropertyOptionDataTable _options = new UMPropertyOptionDataTable();
                foreach (UMPropertyRow _property in _propertys.Rows)
                {
                    if ((_property.IsSalesProperty == "Y" 
                        && _property.IsColorProperty == "Y"))
                    {
                        _options =UMPropertyBLL.Instance.GetValues
                            (TBULSetting.UNION_MALL_FATER, _property.PropertyID, categoryID);
                    }
                }
                if (_options.Rows.Count > 0)
                {
                    foreach (UMPropertyOptionRow _option in _options.Rows)
                    {
                        IDS _colorProp = new IDS();
                        _colorProp.ColrPID = _option.PropertyID;
                        _colorProp.ColrVID = _option.OptionID;
                        _colorProp.Status = "N";
                        _colorPropRef.Add(_colorProp);//汇集颜色属性id和颜色值id
                    }
                }
            }
            return _colorPropRef;
        }

        /// <summary>
        /// Works like normalColrIDS but for sales properties whose IsColorProperty is blank. It
        /// also copies each value's Name into SizeName, which the size passes compare against stock
        /// size names.
        /// </summary>
        private List<IDS> normalSizeIDS(string categoryID)
        {
            List<IDS> _sizePropRef = new List<IDS>();
            UMPropertyDataTable _propertys = UMPropertyBLL.Instance.GetSaleProp
                (TBULSetting.UNION_MALL_FATER, categoryID);
            if (_propertys.Rows.Count > 0)
            {
                UMPropertyOptionDataTable _options = new UMPropertyOptionDataTable();
                foreach (UMPropertyRow _property in _propertys.Rows)
                {
                    // Trimming means a whitespace-only flag also counts as a non-color property;
                    // the same last-match-wins reassignment applies here.
                    if ((_property.IsSalesProperty == "Y" 
                        && _property.IsColorProperty.Trim() == ""))
                    {
                        _options = UMPropertyBLL.Instance.GetValues
                            (TBULSetting.UNION_MALL_FATER, _property.PropertyID, categoryID);
                    }
                }
                if (_options.Rows.Count > 0)
                {
                    foreach (UMPropertyOptionRow _option in _options.Rows)
                    {
                        IDS _sizeProp = new IDS();
                        _sizeProp.SizePID = _option.PropertyID;
                        _sizeProp.SizeVID = _option.OptionID;
                        _sizeProp.SizeName = _option.Name;
                        _sizeProp.Status = "N";
                        _sizePropRef.Add(_sizeProp);
                    }
                }
            }
            return _sizePropRef;
        }
        #endregion
    }

}
