/*
 * Builds SKU data for a style's Taobao listing by matching the style's stock rows against a
 * category's colour and size options. normalColrIDS and normalSizeIDS turn the category's option
 * lists into IDS slots with status "N". Options already present on a listing are flagged "U", and
 * slots given a stock colour or size become "Y". AddSkuInExistsItemProp runs this matching for a
 * style and returns parallel comma-separated quantity, price, property and outer-ID strings in a
 * Hashtable. AddSkuInExistsItem_new repeats the matching for each online item found for the style,
 * sends the result to ItemUpdate, and on success replaces property images and writes inventory log
 * rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using UnionMallEntity;
using UnionMallBll;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;
using Top.Api.Domain;
using System.Security.Cryptography;

namespace UnionMallSync
{
    public partial class TaobaoProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// 整理商品的SKU输出信息
        /// </summary>
        /// <param name="style"></param>
        /// <param name="cid"></param>
        /// <param name="price"></param>
        /// <returns></returns>
        public IDictionary AddSkuInExistsItemProp(string style, long cid, string price)
        {
            #region 参数初始化
            // inputPids_bak starts empty, so no listing properties exist to flag options as "U".
            // Unless an option's PID and VID are themselves empty, every slot begins free.
            string inputPids_bak = "";
            string skuQutys = string.Empty;
            string skuPrices = string.Empty;
            string skuProps = string.Empty;
            string inputStr_bak = "";
            string input_itemProp = string.Empty;
            string input_custPid = string.Empty;
            // Splitting the empty string gives one empty entry, so the loops over inputPids_ below
            // see a single "" element.
            string[] inputPids_ = inputPids_bak.Split(';');
            string out_ids = string.Empty;
            #endregion

            // The brand decides whether the KID size fallback further down applies.
            string brand = UMProductBLL.Instance.GetStyleBrand(style);
            //查询出库存
            List<UmSkun> styleskunList = UMProductBLL.Instance.GetStyleWSInvy(style, TaobaoSetting.UNION_MALL_ID,3);

            // Each loader call returns fresh IDS objects with status "N", one per option of the
            // category's colour or size sales property. The loops below change these objects in
            // place, so their final statuses and IDs carry the whole result.
            List<IDS> colrids = normalColrIDS(cid.ToString());
            List<IDS> sizeids = normalSizeIDS(cid.ToString());
            // An option is flagged "U" when a property entry contains both its PID and its VID as
            // substrings. The break stops at the first such option, so each entry flags at most
            // one colour and one size option.
            foreach (string passids in inputPids_)
            {
                //修改status为U 告诉 颜色ID 与颜色VID 跟尺码ID 与尺码VID不处理
                foreach (IDS dd in colrids)
                {
                    if (passids.Contains(dd.ColrPID) && passids.Contains(dd.ColrVID))
                    {
                        dd.Status = "U";
                        break;
                    }
                }
                foreach (IDS dd in sizeids)
                {
                    if (passids.Contains(dd.SizePID) && passids.Contains(dd.SizeVID))
                    {
                        dd.Status = "U";
                        break;
                    }
                }

            }
            // StatusSort sets the slot order before the free-slot search, so it decides which "N"
            // or "U" slot each new colour takes first.
            colrids.Sort(new StatusSort());
            //处理color
            List<UmSkun> anothercolrlist = UMProductBLL.Instance.GetStyleColr(styleskunList);
            // Category 50009032 matches on colour and size together, so every stock row stands for
            // its own colour slot instead of using the per-colour list from GetStyleColr.
            if (cid == 50009032)
            {
                anothercolrlist = styleskunList;
            }

            // onhandSort orders the colours before assignment. When stock holds more colours than
            // there are slots, the colours late in this order get no slot.
            anothercolrlist.Sort(new onhandSort());
            foreach (UmSkun tttt in anothercolrlist)
            {
                // addsku becomes true once some slot already holds this colour, so a colour is not
                // given a second slot.
                bool addsku = false;
                bool iscolradd = false;
                foreach (IDS ids in colrids)
                {
                    if (cid == 50009032)
                    {
                        // For 50009032, a slot matches a stock row only when both its colour ID
                        // and its size ID agree.
                        if (ids.ColrID == tttt.ColorID && ids.SizeID == tttt.SizeID)
                        {
                            addsku = true;
                        }
                    }
                    else
                    {
                        // Outside 50009032, a slot matches by colour ID and style ID.
                        if (ids.ColrID == tttt.ColorID && ids.StyleID == tttt.StyleID)
                        {
                            addsku = true;
                        }
                    }
                }
                // Worked example: free slots A and B with stock colours red and blue end as A=red
                // and B=blue, both "Y". A third colour would find no free slot and stay off the
                // listing.
                if (!addsku)
                {

                    foreach (IDS ids in colrids)
                    {
                        // Only slots still "N" or "U" can take a colour. The break gives the
                        // colour the first such slot in StatusSort order.
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            if (cid == 50009032)
                            {
                                ids.ColrID = tttt.ColorID;
                                // The slot name joins the colour and size names, so one colour ID
                                // in two sizes yields two slots with different names.
                                ids.ColrName = tttt.ColorName + tttt.SizeName;
                                ids.Status = "Y";
                                ids.StyleID = tttt.StyleID;
                                ids.SizeID = tttt.SizeID;
                            }
                            else
                            {
                                ids.ColrID = tttt.ColorID;
                                ids.ColrName = tttt.ColorName;
                                ids.Status = "Y";
                                ids.StyleID = tttt.StyleID;
                            }
                            break;
                        }
                    }

                }
            }
            //处理size
            List<UmSkun> anothersizellist = styleskunList;
            // anothersizellist is the same list object as styleskunList, so this sort reorders
            // styleskunList for every later loop. The sizeSort order decides which free size slot
            // each size claims in the fallbacks below.
            anothersizellist.Sort(new sizeSort());
            foreach (UmSkun tttt in anothersizellist)
            {
                // Colours are checked again for each SKU row, so a colour missing from the
                // GetStyleColr list still gets a free slot here. This pass matches by colour ID
                // only and sets no StyleID.
                bool addsku = false;
                bool isSizeadd = false;
                foreach (IDS ids in colrids)
                {
                    if (ids.ColrID == tttt.ColorID)
                    {
                        addsku = true;
                    }
                }
                if (!addsku)
                {
                    foreach (IDS ids in colrids)
                    {
                        // As in the colour pass, the first slot that is "N" or "U" takes the
                        // colour and turns "Y".
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.ColrID = tttt.ColorID;
                            ids.ColrName = tttt.ColorName;
                            ids.Status = "Y";
                            break;
                        }
                    }
                }
                foreach (IDS ids in sizeids)
                {
                    // A size option matches when its SizeID equals the row's, or when getSizeId
                    // maps the option's name to that ID. A free matching option is claimed. A
                    // matching option that is already "Y" still counts the size as placed, and
                    // nothing changes.
                    if (ids.SizeID == tttt.SizeID || Tools.Instance.getSizeId("", ids.SizeName) == tttt.SizeID)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.SizeID = tttt.SizeID;
                            ids.SizeName = tttt.SizeName;
                            ids.Status = "Y";
                            isSizeadd = true;
                            break;
                        }
                        else
                        {
                            isSizeadd = true;
                            break;

                        }
                    }
                }
                // A row whose size matched no option goes through two fallbacks: the KID name
                // comparison below, then the first free size option in list order.
                if (!isSizeadd)
                {
                    //同步童鞋时 因为童鞋showwsname包含了颜色名称 因此特殊处理
                    if (brand == "KID" && cid != 50024824 && cid != 50006584 && cid != 50006993 && cid != 50006217 && cid != 50006998)
                    {
                        foreach (IDS ids in sizeids)
                        {
                            // The option name is compared with the first three characters of the
                            // row's size name, or with the whole name when it is shorter. A
                            // five-character size name is therefore compared by its leading three
                            // characters.
                            if (ids.SizeName == (tttt.SizeName.Length >= 3 ? tttt.SizeName.Substring(0, 3) : tttt.SizeName))
                            {
                                if (ids.Status == "N" || ids.Status == "U")
                                {
                                    ids.SizeID = tttt.SizeID;
                                    ids.SizeName = tttt.SizeName;
                                    ids.Status = "Y";
                                    isSizeadd = true;
                                    break;
                                }
                            }
                        }
                    }
                    // As a last resort, the row's size takes the first free slot whatever that
                    // option's own name is. With no free slot left, the size is dropped.
                    if (!isSizeadd)
                    {
                        foreach (IDS ids in sizeids)
                        {
                            if (ids.Status == "N" || ids.Status == "U")
                            {
                                ids.SizeID = tttt.SizeID;
                                ids.SizeName = tttt.SizeName;
                                ids.Status = "Y";
                                break;
                            }
                        }
                    }
                }
            }
            ArrayList newinputs = new ArrayList();
            foreach (IDS ids in colrids)
            {
                if (ids.Status == "U" && sizeids.Count != 0)
                {
                    foreach (IDS size in sizeids)
                    {
                        if (size.Status == "Y" || size.Status == "U")
                            newinputs.Add(ids.ColrPID + ":" + ids.ColrVID + ";" + size.SizePID + ":" + size.SizeVID);
                    }
                }
            }
            foreach (IDS size in sizeids)
            {
                if (size.Status == "U")
                {
                    foreach (IDS ids in colrids)
                    {
                        if (ids.Status == "Y" || ids.Status == "U")
                            newinputs.Add(ids.ColrPID + ":" + ids.ColrVID + ";" + size.SizePID + ":" + size.SizeVID);
                    }
                }
            }
            if (sizeids.Count == 0 && (cid == 50009032 || cid == 50007003 || cid == 50009047))
            {
                foreach (IDS ids in colrids)
                {
                    if (ids.Status == "U")
                    {
                        newinputs.Add(ids.ColrPID + ":" + ids.ColrVID);
                    }
                }
            }
            // yy counts "Y" colours, and only those met while yy is 0 to 20 are written, so at
            // most 21 colours appear. Example: 25 assigned colours write the first 21 and leave yy
            // at 25.
            int yy = 0;
            string cus_id = string.Empty;
            foreach (IDS ids in colrids)
            {
                if (ids.Status == "Y")
                {

                    if (yy <= 20)
                    {
                        // Each colour entry has the form "PID:VID:ColrID  ColrName;", with two
                        // spaces between the ID and the name.
                        inputStr_bak = inputStr_bak + ids.ColrPID + ":" + ids.ColrVID + ":" + ids.ColrID + "  " + ids.ColrName + ";";
                        input_itemProp = input_itemProp + ids.ColrPID + ":" + ids.ColrVID + ";";
                        if (cid == 50000671)
                        {
                            // For category 50000671, a separate list pairs each colour's PID:VID
                            // with the fixed value 28320.
                            cus_id = cus_id + ids.ColrPID + ":" + ids.ColrVID + ":28320;";
                        }
                    }
                    yy++;
                }
                // Every original property entry that contains the colour PID as a substring is
                // removed, with or without its trailing ';'. Example: "10:1;20:2" with PID "10"
                // becomes "20:2". Because this is a substring test, an entry such as "100:5" would
                // be removed too.
                for (int hh = 0; hh < inputPids_.Length; hh++)
                {
                    if (inputPids_[hh].Contains(ids.ColrPID))
                    {
                        inputPids_bak = inputPids_bak.Replace(inputPids_[hh] + ";", "");
                        inputPids_bak = inputPids_bak.Replace(inputPids_[hh], "");
                    }
                }
            }
            // Sizes have no 21-entry limit. Each "Y" size is added as "PID:VID:SizeName;".
            foreach (IDS ids in sizeids)
            {
                if (ids.Status == "Y")
                {

                    inputStr_bak = inputStr_bak + ids.SizePID + ":" + ids.SizeVID + ":" + ids.SizeName + ";";
                    input_itemProp = input_itemProp + ids.SizePID + ":" + ids.SizeVID + ";";
                }
                for (int hh = 0; hh < inputPids_.Length; hh++)
                {
                    if (inputPids_[hh].Contains(ids.SizePID))
                    {
                        inputPids_bak = inputPids_bak.Replace(inputPids_[hh] + ";", "");
                        inputPids_bak = inputPids_bak.Replace(inputPids_[hh], "");
                    }
                }
            }
            // Category 50006993 gets one fixed extra property in both strings, and each of its SKU
            // property combinations below carries the same pair.
            if (cid == 50006993)
            {
                inputStr_bak = inputStr_bak + "20017:7661002:4-8岁;";
                input_itemProp = input_itemProp + "20017:7661002;";
            }
            #region  新增Color & size  temp
            // This pass emits one SKU for each pair of a "Y" colour (within the same 21-colour
            // limit) and a "Y" size. It appends to the quantity, price, property and outer-ID
            // strings in step, so position n in each string refers to the same SKU. Example: 2
            // colours × 3 sizes give 6 entries in each string.
            yy = 0;
            foreach (IDS ids in colrids)
            {
                if (ids.Status == "Y")
                {
                    if (yy <= 20)
                    {
                        // When the category has no size options, each colour becomes a SKU by
                        // itself in the else branch.
                        if (sizeids.Count > 0)
                        {
                            foreach (IDS size in sizeids)
                            {
                                if (size.Status == "Y")
                                {
                                    string skus = "0";
                                    // The SKU code is StyleID, ColrID and SizeID concatenated. It
                                    // must equal a stock row's SkunID exactly to pick up a
                                    // quantity; otherwise the quantity stays "0", but the code is
                                    // still written to out_ids.
                                    string skun = ids.StyleID + ids.ColrID + size.SizeID;
                                    if (cid == 50006993)
                                    {
                                        input_custPid = input_custPid + ids.ColrPID + ":" + ids.ColrVID + ";" + size.SizePID + ":" + size.SizeVID + ";20017:7661002,";
                                    }
                                    else {
                                        input_custPid = input_custPid + ids.ColrPID + ":" + ids.ColrVID + ";" + size.SizePID + ":" + size.SizeVID + ",";
                                    }
                                    foreach (UmSkun dr in styleskunList)
                                    {
                                        if (skun == dr.SkunID)
                                        {
                                            int skunUnWithholeQty = GetSkuWithholdQty(skun);
                                            // Available quantity is on-hand minus withheld,
                                            // floored at zero. On-hand 10 with 3 withheld gives 7;
                                            // on-hand 5 with 7 withheld gives 0.
                                            int skunAQty = int.Parse(dr.Onhand.ToString()) - skunUnWithholeQty < 0 ? 0 : int.Parse(dr.Onhand.ToString()) - skunUnWithholeQty;
                                            skus = skunAQty.ToString();
                                            break;
                                        }
                                    }

                                    skuQutys = skuQutys + skus + ",";
                                    // Every SKU gets the same price that was passed in.
                                    skuPrices = skuPrices + price + ",";
                                    out_ids = out_ids + skun + ",";

                                }
                            }
                        }
                        else
                        {
                            // Without size options, each colour slot is one SKU.
                            string skun;
                            string skus = "0";
                            if (cid == 50009032)
                            {
                                // For 50009032, the code is the style plus the colour and size
                                // IDs, matched exactly against SkunID.
                                skun = style + ids.ColrID + ids.SizeID;
                                input_custPid = input_custPid + ids.ColrPID + ":" + ids.ColrVID + ",";
                                foreach (UmSkun dr in styleskunList)
                                {
                                    if (skun == dr.SkunID)
                                    {
                                        skun = dr.SkunID;
                                        skus = dr.Onhand.ToString();
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Otherwise the code is the style plus the colour ID, compared
                                // with the first 13 characters of each SkunID. The first matching
                                // row supplies its full SkunID and its raw on-hand count, so one
                                // size's stock stands for the whole colour. Every SkunID checked
                                // here needs at least 13 characters, or Substring throws.
                                skun = style + ids.ColrID;
                                input_custPid = input_custPid + ids.ColrPID + ":" + ids.ColrVID + ",";
                                foreach (UmSkun dr in styleskunList)
                                {
                                    if (skun == dr.SkunID.Substring(0, 13))
                                    {
                                        skun = dr.SkunID;
                                        skus = dr.Onhand.ToString();
                                        break;
                                    }
                                }
                            }
                            skuQutys = skuQutys + skus + ",";
                            skuPrices = skuPrices + price + ",";
                            out_ids = out_ids + skun + ",";
                        }
                        yy++;
                    }
                }
            }
            // Each builder leaves a trailing separator, and these checks drop it. Empty strings
            // stay empty.
            if (inputStr_bak.EndsWith(";"))
                inputStr_bak = inputStr_bak.Substring(0, inputStr_bak.Length - 1);
            if (input_itemProp.EndsWith(";"))
                input_itemProp = input_itemProp.Substring(0, input_itemProp.Length - 1);
            if (skuQutys.EndsWith(","))
                skuQutys = skuQutys.Substring(0, skuQutys.Length - 1);
            if (skuPrices.EndsWith(","))
                skuPrices = skuPrices.Substring(0, skuPrices.Length - 1);
            if (out_ids.EndsWith(","))
                out_ids = out_ids.Substring(0, out_ids.Length - 1);
            if (input_custPid.EndsWith(","))
                input_custPid = input_custPid.Substring(0, input_custPid.Length - 1);

            // The new colour and size pairs are appended to the remaining properties with one ';'
            // between them. An empty remainder does not end in ';', so the result then starts with
            // ';'. Example: "" and "1:2;3:4" give ";1:2;3:4".
            if (inputPids_bak.EndsWith(";"))
                inputPids_bak += input_itemProp;
            else
            {
                inputPids_bak = inputPids_bak + ";" + input_itemProp;
            }
            // The style's required properties arrive as "PID:VID" entries separated by ';'. Empty
            // entries are skipped.
            string props = UMPropertyBLL.Instance.GetProductProps(TaobaoSetting.UNION_MALL_ID, style);
            string[] mustprops = props.Split(';');

            foreach (string e in mustprops)
            {
                string[] idd = e.Split(':');
                if (string.IsNullOrEmpty(e)) continue;
                // A required property whose PID appears nowhere is appended. One whose PID appears
                // but whose value does not replaces every entry that contains that PID. Both tests
                // are substring matches on the whole string, not per entry. Example: required
                // "5:1" with "5:9" present turns "5:9" into "5:1".
                if (!inputPids_bak.Contains(idd[0]))
                {
                    inputPids_bak = inputPids_bak + ";" + e;
                }
                else if (inputPids_bak.Contains(idd[0]) && !inputPids_bak.Contains(idd[1]))
                {
                    string[] t = inputPids_bak.Split(';');
                    foreach (string tt in t)
                    {
                        if (tt.Contains(idd[0]))
                        {
                            inputPids_bak = inputPids_bak.Replace(tt, e);
                            continue;
                        }
                    }
                }
            }
            #region//修改尺寸信息

            // Size labels get measurement suffixes chosen by the style's gender check and place
            // code. Both come from the first 11 characters of style, so style needs at least 11
            // characters here.
            string updateinputStr_bak = inputStr_bak;
            int place = 0;
            if (cid != 50009032)
            {
                updateinputStr_bak += ";";
                int gender = 0;
                if (!Tools.Instance.CheckStyleGender(style.Substring(0, 11))) gender = 0; else gender = 1;
                place = Tools.Instance.CheckStylePlace(style.Substring(0, 11));
                if (gender == 0)
                {
                    // With gender 0, place 30 or 40 selects this table, and any other place
                    // selects the next one.
                    if (place == 30 || place == 40)
                    {
                        // Longer labels are replaced before the shorter labels they contain, and
                        // each pattern includes the trailing ';'. Reversing the order would put
                        // the bracket for the short label inside the longer one. A ';' is added
                        // above so that the last size entry matches too, and dropped again below.
                        updateinputStr_bak = updateinputStr_bak.Replace("加加大码;", "加加大码(180/94A);");
                        // Example: "加大码;" becomes "加大码(180/90A);". The later "大码;" pattern no
                        // longer finds it, because '(' now follows 大码.
                        updateinputStr_bak = updateinputStr_bak.Replace("加大码;", "加大码(180/90A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("加小码;", "加小码(160/70A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("大码;", "大码(175/84A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("中码;", "中码(170/80A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("小码;", "小码(165/74A);");
                    }
                    else
                    {

                        updateinputStr_bak = updateinputStr_bak.Replace("加加大码;", "加加大码(180/112A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("加大码;", "加大码(180/104A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("加小码;", "加小码(160/84A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("大码;", "大码(175/100A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("中码;", "中码(170/96A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("小码;", "小码(165/92A);");


                    }
                }
                else
                {
                    // With gender 1, only place 30 selects this table. Any other place, 40
                    // included, uses the next one.
                    if (place == 30)
                    {
                        updateinputStr_bak = updateinputStr_bak.Replace("加加大码;", "加加大码(175/80A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("加大码;", "加大码(170/74A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("加小码;", "加小码(150/56A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("大码;", "大码(165/68A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("中码;", "中码(160/64A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("小码;", "小码(155/58A);");


                    }
                    else
                    {
                        updateinputStr_bak = updateinputStr_bak.Replace("加加大码;", "加加大码(175/104A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("加大码;", "加大码(170/100A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("加小码;", "加小码(150/76A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("大码;", "大码(165/92A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("中码;", "中码(160/88A);");
                        updateinputStr_bak = updateinputStr_bak.Replace("小码;", "小码(155/84A);");


                    }
                }
                // This drops the ';' added before the replacements. The string ended without ';'
                // before that, because trailing separators were trimmed earlier.
                inputStr_bak = updateinputStr_bak.Substring(0, updateinputStr_bak.Length - 1);
            }
            else
            {
                // For category 50009032, only the "均码" label changes. The pattern has no
                // separator, so every occurrence is extended.
                updateinputStr_bak = updateinputStr_bak.Replace("均码", "均码 123CM");
                inputStr_bak = updateinputStr_bak;
            }
            #endregion
            #endregion

            // The Hashtable holds four parallel comma-separated strings of equal entry count. The
            // "skuProps" key carries the per-SKU property combinations built in input_custPid, and
            // readers must use these exact keys.
            IDictionary ids1 = new Hashtable();
            ids1.Add("skuQutys", skuQutys);
            ids1.Add("skuPrices", skuPrices);
            ids1.Add("skuProps", input_custPid);
            ids1.Add("outids", out_ids);

            return ids1;
        }


        /// <summary>
        /// 上架商品的SKU
        /// </summary>
        /// <param name="style"></param>
        /// <param name="errmsg"></param>
        public void AddSkuInExistsItem_new(string style, ref string errmsg)
        {
            // For each online item found for the style, the same slot matching runs against the
            // item's own properties, and the item is updated through ItemUpdate. On success, its
            // property images are replaced and an inventory log row is written for each stock row.
            // Every remote call receives the same errmsg by reference.
            List<Top.Api.Domain.Item> list = GetSearchItem(style, ref errmsg, true);
            // When no item is found, nothing happens.
            if (list.Count > 0)
            {
                foreach (Top.Api.Domain.Item aa in list)
                {
                    long numiid = aa.NumIid;

                    // The full item is fetched again by its numeric ID. A null result is logged as
                    // deleted from Taobao, and the loop moves to the next item.
                    Top.Api.Domain.Item item = GetItem(numiid, ref errmsg);
                    if (item == null)
                    {
                        Log("该款式已经在淘宝删除，请重新上款", "F");
                        continue;
                    }
                    #region 参数初始化
                    // The item's existing Props seed inputPids_bak, so options already on the
                    // listing are flagged "U" below. OuterId serves as the style code for the
                    // stock, brand and property lookups.
                    string inputPids_bak = item.Props;
                    string title = item.Title;
                    string price = item.Price;
                    string skuQutys = string.Empty;
                    string skuPrices = string.Empty;
                    string skuProps = string.Empty;
                    string inputStr_bak = item.InputStr;
                    string encodes = item.OuterId;
                    string pids = item.InputPids;
                    string updateinputStr = string.Empty;
                    string input_itemProp = string.Empty;
                    string[] inputPids_ = inputPids_bak.Split(';');
                    string out_ids = string.Empty;
                    string desc = item.Desc;
                    long cid = item.Cid;
                    #endregion

                    #region
                    string sourceStyle = "";
                    string fakeStyle = "";
                    string styleForPrice = "";
                    // Split-style data, when present, supplies the source and fake style codes.
                    // Without it, the source style is the OuterId.
                    IDictionary dicPrice = UMProductBLL.Instance.GetSplitStyleProperty(TaobaoSetting.UNION_MALL_ID, encodes);
                    if (dicPrice != null)
                    {
                        sourceStyle = (string)dicPrice["sourcestyle"];
                        fakeStyle = ((string)dicPrice["fakestyle"]).Trim();
                        price = dicPrice["defaultprice"].ToString();
                    }
                    else
                    {
                        sourceStyle = encodes;
                    }
                    // The price lookup uses the fake style when it is non-empty, otherwise the
                    // source style. "f2" formats the result with two decimals, so 199 becomes
                    // "199.00".
                    styleForPrice = string.IsNullOrEmpty(fakeStyle) ? sourceStyle : fakeStyle;
                    price = UMProductBLL.Instance.GetstyleOriPrice(TaobaoSetting.UNION_MALL_ID, styleForPrice).ToString("f2");
                    #endregion

                    string brand = UMProductBLL.Instance.GetStyleBrand(item.OuterId);
                    List<Top.Api.Domain.Sku> skus = item.Skus ?? new List<Top.Api.Domain.Sku>();
                    skus.Sort(new CmpClassName());
                    // The item's current property images are kept so they can be deleted after a
                    // successful update.
                    List<PropImg> imgs = item.PropImgs;
                    //查询出库存
                    List<UmSkun> styleskunList = UMProductBLL.Instance.GetStyleWSInvy(item.OuterId, TaobaoSetting.UNION_MALL_ID, 3);

                    // This uses the same slot model as AddSkuInExistsItemProp: fresh "N" slots,
                    // then "U" for every option found in the item's Props.
                    List<IDS> colrids = normalColrIDS(item.Cid.ToString());
                    List<IDS> sizeids = normalSizeIDS(item.Cid.ToString());
                    foreach (string passids in inputPids_)
                    {
                        //修改status为U 告诉 颜色ID 与颜色VID 跟尺码ID 与尺码VID不处理
                        foreach (IDS dd in colrids)
                        {
                            if (passids.Contains(dd.ColrPID) && passids.Contains(dd.ColrVID))
                            {
                                dd.Status = "U";
                                break;
                            }
                        }
                        foreach (IDS dd in sizeids)
                        {
                            if (passids.Contains(dd.SizePID) && passids.Contains(dd.SizeVID))
                            {
                                dd.Status = "U";
                                break;
                            }
                        }

                    }
                    colrids.Sort(new StatusSort());
                    //处理color
                    List<UmSkun> anothercolrlist = UMProductBLL.Instance.GetStyleColr(styleskunList);
                    if (item.Cid == 50009032)
                    {
                        anothercolrlist = styleskunList;
                    }
                    anothercolrlist.Sort(new onhandSort());
                    foreach (UmSkun tttt in anothercolrlist)
                    {
                        bool addsku = false;
                        bool iscolradd = false;
                        foreach (IDS ids in colrids)
                        {
                            if (item.Cid == 50009032)
                            {
                                if (ids.ColrID == tttt.ColorID && ids.SizeID == tttt.SizeID)
                                {
                                    addsku = true;
                                }
                            }
                            else
                            {
                                // Unlike AddSkuInExistsItemProp, colours outside 50009032 match
                                // here on colour ID alone, without StyleID.
                                if (ids.ColrID == tttt.ColorID)
                                {
                                    addsku = true;
                                }
                            }
                        }
                        if (!addsku)
                        {

                            foreach (IDS ids in colrids)
                            {
                                if (ids.Status == "N" || ids.Status == "U")
                                {
                                    if (item.Cid == 50009032)
                                    {
                                        ids.ColrID = tttt.ColorID;
                                        ids.ColrName = tttt.ColorName + tttt.SizeName;
                                        ids.Status = "Y";
                                        ids.StyleID = tttt.StyleID;
                                        ids.SizeID = tttt.SizeID;
                                    }
                                    else
                                    {
                                        ids.ColrID = tttt.ColorID;
                                        ids.ColrName = tttt.ColorName;
                                        ids.Status = "Y";
                                        ids.StyleID = tttt.StyleID;
                                    }
                                    break;
                                }
                            }

                        }
                    }
                    //处理size
                    List<UmSkun> anothersizellist = styleskunList;
                    // Sorting reorders styleskunList itself, because both names point at one list.
                    // The inventory log loop at the end walks it in this order.
                    anothersizellist.Sort(new sizeSort());
                    foreach (UmSkun tttt in anothersizellist)
                    {
                        bool addsku = false;
                        bool isSizeadd = false;
                        foreach (IDS ids in colrids)
                        {
                            if (ids.ColrID == tttt.ColorID)
                            {
                                addsku = true;
                            }
                        }
                        if (!addsku)
                        {
                            foreach (IDS ids in colrids)
                            {
                                if (ids.Status == "N" || ids.Status == "U")
                                {
                                    ids.ColrID = tttt.ColorID;
                                    ids.ColrName = tttt.ColorName;
                                    ids.Status = "Y";
                                    break;
                                }
                            }
                        }
                        foreach (IDS ids in sizeids)
                        {
                            // getSizeId receives the item's OuterId here, where
                            // AddSkuInExistsItemProp passes an empty string.
                            if (ids.SizeID == tttt.SizeID || Tools.Instance.getSizeId(encodes, ids.SizeName) == tttt.SizeID)
                            {
                                if (ids.Status == "N" || ids.Status == "U")
                                {
                                    ids.SizeID = tttt.SizeID;
                                    ids.SizeName = tttt.SizeName;
                                    ids.Status = "Y";
                                    isSizeadd = true;
                                    break;
                                }
                                else
                                {
                                    isSizeadd = true;
                                    break;

                                }
                            }
                        }
                        if (!isSizeadd)
                        {
                            //同步童鞋时 因为童鞋showwsname包含了颜色名称 因此特殊处理
                            if (brand == "KID" && item.Cid != 50024824 && item.Cid != 50006584 && item.Cid != 50006993 && item.Cid != 50006217)
                            {
                                foreach (IDS ids in sizeids)
                                {
                                    if (ids.SizeName == (tttt.SizeName.Length >= 3 ? tttt.SizeName.Substring(0, 3) : tttt.SizeName))
                                    {
                                        if (ids.Status == "N" || ids.Status == "U")
                                        {
                                            ids.SizeID = tttt.SizeID;
                                            ids.SizeName = tttt.SizeName;
                                            ids.Status = "Y";
                                            isSizeadd = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (!isSizeadd)
                            {
                                foreach (IDS ids in sizeids)
                                {
                                    if (ids.Status == "N" || ids.Status == "U")
                                    {
                                        ids.SizeID = tttt.SizeID;
                                        ids.SizeName = tttt.SizeName;
                                        ids.Status = "Y";
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    ArrayList newinputs = new ArrayList();
                    foreach (IDS ids in colrids)
                    {
                        if (ids.Status == "U" && sizeids.Count != 0)
                        {
                            foreach (IDS size in sizeids)
                            {
                                if (size.Status == "Y" || size.Status == "U")
                                    newinputs.Add(ids.ColrPID + ":" + ids.ColrVID + ";" + size.SizePID + ":" + size.SizeVID);
                            }
                        }
                    }
                    foreach (IDS size in sizeids)
                    {
                        if (size.Status == "U")
                        {
                            foreach (IDS ids in colrids)
                            {
                                if (ids.Status == "Y" || ids.Status == "U")
                                    newinputs.Add(ids.ColrPID + ":" + ids.ColrVID + ";" + size.SizePID + ":" + size.SizeVID);
                            }
                        }
                    }
                    if (sizeids.Count == 0 && (item.Cid == 50009032 || item.Cid == 50007003 || item.Cid == 50009047))
                    {
                        foreach (IDS ids in colrids)
                        {
                            if (ids.Status == "U")
                            {
                                newinputs.Add(ids.ColrPID + ":" + ids.ColrVID);
                            }
                        }
                    }
                    // The same 21-colour limit applies. updateinputStr is rebuilt from the
                    // assigned slots only, in "PID:VID:ColrID  ColrName;" form, and it keeps its
                    // trailing ';'.
                    int yy = 0;
                    string cus_id = string.Empty;
                    foreach (IDS ids in colrids)
                    {
                        if (ids.Status == "Y")
                        {

                            if (yy <= 20)
                            {
                                input_itemProp = input_itemProp + ids.ColrPID + ":" + ids.ColrVID + ";";
                                updateinputStr = updateinputStr + ids.ColrPID + ":" + ids.ColrVID + ":" + ids.ColrID + "  " + ids.ColrName + ";";
                                // cus_id is built only for category 50000671 and is passed to
                                // ItemUpdate as its last argument.
                                if (item.Cid == 50000671)
                                {
                                    cus_id = cus_id + ids.ColrPID + ":" + ids.ColrVID + ":28320;";
                                }
                            }
                            yy++;
                        }
                        // The item's existing colour entries are removed from inputPids_bak by
                        // substring match on the PID. The new assignment appended below then takes
                        // their place; the size loop does the same for size entries.
                        for (int hh = 0; hh < inputPids_.Length; hh++)
                        {
                            if (inputPids_[hh].Contains(ids.ColrPID))
                            {
                                inputPids_bak = inputPids_bak.Replace(inputPids_[hh] + ";", "");
                                inputPids_bak = inputPids_bak.Replace(inputPids_[hh], "");
                            }
                        }
                    }
                    foreach (IDS ids in sizeids)
                    {
                        if (ids.Status == "Y")
                        {
                            updateinputStr = updateinputStr + ids.SizePID + ":" + ids.SizeVID + ":" + ids.SizeName + ";";
                            input_itemProp = input_itemProp + ids.SizePID + ":" + ids.SizeVID + ";";
                        }
                        for (int hh = 0; hh < inputPids_.Length; hh++)
                        {
                            if (inputPids_[hh].Contains(ids.SizePID))
                            {
                                inputPids_bak = inputPids_bak.Replace(inputPids_[hh] + ";", "");
                                inputPids_bak = inputPids_bak.Replace(inputPids_[hh], "");
                            }
                        }
                    }
                    // The SKU strings are built exactly as in AddSkuInExistsItemProp, one entry
                    // per "Y" colour and "Y" size pair, with the property combinations going into
                    // skuProps.
                    yy = 0;
                    #region  新增Color & size  temp
                    foreach (IDS ids in colrids)
                    {
                        if (ids.Status == "Y")
                        {
                            if (yy <= 20)
                            {
                                if (sizeids.Count > 0)
                                {
                                    foreach (IDS size in sizeids)
                                    {
                                        if (size.Status == "Y")
                                        {
                                            string skus1 = "0";
                                            string skun = ids.StyleID + ids.ColrID + size.SizeID;
                                            skuProps = skuProps + ids.ColrPID + ":" + ids.ColrVID + ";" + size.SizePID + ":" + size.SizeVID + ",";

                                            foreach (UmSkun dr in styleskunList)
                                            {
                                                if (skun == dr.SkunID)
                                                {
                                                    // Quantity here is the raw on-hand count. No
                                                    // withheld quantity is subtracted, as
                                                    // AddSkuInExistsItemProp does.
                                                    skus1 = dr.Onhand.ToString();
                                                    break;
                                                }
                                            }

                                            skuQutys = skuQutys + skus1 + ",";
                                            skuPrices = skuPrices + price + ",";
                                            out_ids = out_ids + skun + ",";

                                        }
                                    }
                                }
                                else
                                {
                                    string skun;
                                    string skus1 = "0";
                                    if (item.Cid == 50009032)
                                    {
                                        // The item's OuterId takes the place of the style argument
                                        // as the prefix of the SKU code.
                                        skun = item.OuterId + ids.ColrID + ids.SizeID;
                                        skuProps = skuProps + ids.ColrPID + ":" + ids.ColrVID + ",";
                                        foreach (UmSkun dr in styleskunList)
                                        {
                                            if (skun == dr.SkunID)
                                            {
                                                skun = dr.SkunID;
                                                skus1 = dr.Onhand.ToString();
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        skun = item.OuterId + ids.ColrID;
                                        skuProps = skuProps + ids.ColrPID + ":" + ids.ColrVID + ",";
                                        foreach (UmSkun dr in styleskunList)
                                        {
                                            if (skun == dr.SkunID.Substring(0, 13))
                                            {
                                                skun = dr.SkunID;
                                                skus1 = dr.Onhand.ToString();
                                                break;
                                            }
                                        }
                                    }
                                    skuQutys = skuQutys + skus1 + ",";
                                    skuPrices = skuPrices + price + ",";
                                    out_ids = out_ids + skun + ",";
                                }
                                yy++;
                            }
                        }
                    }
                    if (input_itemProp.EndsWith(";"))
                        input_itemProp = input_itemProp.Substring(0, input_itemProp.Length - 1);
                    if (skuQutys.EndsWith(","))
                        skuQutys = skuQutys.Substring(0, skuQutys.Length - 1);
                    if (skuPrices.EndsWith(","))
                        skuPrices = skuPrices.Substring(0, skuPrices.Length - 1);
                    if (out_ids.EndsWith(","))
                        out_ids = out_ids.Substring(0, out_ids.Length - 1);
                    if (skuProps.EndsWith(","))
                        skuProps = skuProps.Substring(0, skuProps.Length - 1);

                    // The merge works as in AddSkuInExistsItemProp: one ';' is added only when the
                    // remainder does not already end in one.
                    if (inputPids_bak.EndsWith(";"))
                        inputPids_bak += input_itemProp;
                    else
                    {
                        inputPids_bak = inputPids_bak + ";" + input_itemProp;
                    }
                    string props = UMPropertyBLL.Instance.GetProductProps(TaobaoSetting.UNION_MALL_ID, item.OuterId);
                    string[] mustprops = props.Split(';');

                    // Here an entry is appended only when its whole "PID:VID" text is absent. An
                    // empty entry is always contained and so is never appended. An entry whose PID
                    // is present with a different value is not replaced.
                    foreach (string e in mustprops)
                    {
                        if (!inputPids_bak.Contains(e))
                        {
                            inputPids_bak = inputPids_bak + ";" + e;
                        }
                    }
                    string[] ccc = inputPids_bak.Split(';');
                    // Splitting on ';' counts property entries, empty ones included. Above 38
                    // entries this listing is skipped and the loop moves on to the next listing.
                    if (ccc.Length > 38)
                    {
                        continue;
                    }

                    #region//修改尺寸信息

                    // The label tables match those in AddSkuInExistsItemProp. No ';' is added,
                    // because updateinputStr was never trimmed and its last entry already ends in
                    // ';'. For 50009032, the labels are left unchanged.
                    int place = 0;
                    if (item.Cid != 50009032)
                    {
                        int gender = 0;
                        if (!Tools.Instance.CheckStyleGender(item.OuterId.Substring(0, 11))) gender = 0; else gender = 1;
                        place = Tools.Instance.CheckStylePlace(item.OuterId.Substring(0, 11));
                        if (gender == 0)
                        {
                            if (place == 30 || place == 40)
                            {
                                updateinputStr = updateinputStr.Replace("加加大码;", "加加大码(180/94A);");
                                updateinputStr = updateinputStr.Replace("加大码;", "加大码(180/90A);");
                                updateinputStr = updateinputStr.Replace("加小码;", "加小码(160/70A);");
                                updateinputStr = updateinputStr.Replace("大码;", "大码(175/84A);");
                                updateinputStr = updateinputStr.Replace("中码;", "中码(170/80A);");
                                updateinputStr = updateinputStr.Replace("小码;", "小码(165/74A);");
                            }
                            else
                            {

                                updateinputStr = updateinputStr.Replace("加加大码;", "加加大码(180/112A);");
                                updateinputStr = updateinputStr.Replace("加大码;", "加大码(180/104A);");
                                updateinputStr = updateinputStr.Replace("加小码;", "加小码(160/84A);");
                                updateinputStr = updateinputStr.Replace("大码;", "大码(175/100A);");
                                updateinputStr = updateinputStr.Replace("中码;", "中码(170/96A);");
                                updateinputStr = updateinputStr.Replace("小码;", "小码(165/92A);");


                            }
                        }
                        else
                        {
                            if (place == 30)
                            {
                                updateinputStr = updateinputStr.Replace("加加大码;", "加加大码(175/80A);");
                                updateinputStr = updateinputStr.Replace("加大码;", "加大码(170/74A);");
                                updateinputStr = updateinputStr.Replace("加小码;", "加小码(150/56A);");
                                updateinputStr = updateinputStr.Replace("大码;", "大码(165/68A);");
                                updateinputStr = updateinputStr.Replace("中码;", "中码(160/64A);");
                                updateinputStr = updateinputStr.Replace("小码;", "小码(155/58A);");


                            }
                            else
                            {
                                // This table matches the first method's female table.
                                updateinputStr = updateinputStr.Replace("加加大码;", "加加大码(175/104A);");
                                updateinputStr = updateinputStr.Replace("加大码;", "加大码(170/100A);");
                                updateinputStr = updateinputStr.Replace("加小码;", "加小码(150/76A);");
                                updateinputStr = updateinputStr.Replace("大码;", "大码(165/92A);");
                                updateinputStr = updateinputStr.Replace("中码;", "中码(160/88A);");
                                updateinputStr = updateinputStr.Replace("小码;", "小码(155/84A);");


                            }
                        }
                    }

                    #endregion
                    // Both old and new property strings are passed: inputStr_bak and pids are the
                    // item's original InputStr and InputPids, and updateinputStr is the rebuilt
                    // one. A false result skips the image and inventory steps.
                    bool issuccess = ItemUpdate(item.NumIid, item.OuterId, title, price, skuQutys, skuPrices, skuProps, inputPids_bak, inputStr_bak, pids, updateinputStr, out_ids, desc, ref errmsg, cus_id);
                    #endregion

                    if (issuccess)
                    {
                        // Every old property image is deleted before new ones are uploaded.
                        if (imgs.Count > 0)
                        {
                            for (int i = 0; i < imgs.Count; i++)
                            {
                                SkuImageDel(numiid, imgs[i].Id, ref errmsg);
                            }
                        }
                        // New images are uploaded per assigned colour, for the same first 21
                        // colours that were placed in the SKUs.
                        if (item.Cid != 50009032)
                        {
                            yy = 0;
                            foreach (IDS ids in colrids)
                            {
                                if (ids.Status == "Y")
                                {

                                    if (yy <= 20)
                                    {
                                        SkuImageUpload(item.NumIid, ids.StyleID, ids.ColrID, ids.ColrPID + ":" + ids.ColrVID, ref errmsg);
                                    }
                                    yy++;
                                }
                            }
                        }
                        else if (item.Cid == 50009032 && updateinputStr.Contains("均码"))
                        {
                            yy = 0;
                            foreach (IDS ids in colrids)
                            {
                                if (ids.Status == "Y")
                                {

                                    if (yy <= 20)
                                    {
                                        SkuImageUpload(item.NumIid, ids.StyleID, ids.ColrID, ids.ColrPID + ":" + ids.ColrVID, ref errmsg);
                                    }
                                    yy++;
                                }
                            }
                        }
                        //同步库存
                        foreach (UmSkun dr in styleskunList)
                        {
                            // Every stock row is logged with its on-hand count and the flag "Y",
                            // including rows that were placed in no SKU.
                            UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, dr.SkunID, dr.TimeStamp, int.Parse(dr.Onhand.ToString()), "Y", "");
                        }
                    }
                }
            }
        }
        #region 全局参数
        /// <summary>
        /// Reads the category's sales properties and loads the options of a property flagged as
        /// both sales and colour. uO is replaced on each match, so when several properties qualify,
        /// only the last one's options are used. Each option becomes a slot with colour PID, VID
        /// and status "N".
        /// </summary>
        private List<IDS> normalColrIDS(string categoryID)
        {
            List<IDS> ids = new List<IDS>();
            UMProductDS.UMPropertyDataTable us = UMPropertyBLL.Instance.GetSaleProp(TaobaoSetting.UNION_MALL_ID, categoryID);
            // When the category has no sales properties, or no colour property among them, the
            // list stays empty. Every slot loop then does nothing, and the SKU strings come out
            // empty.
            if (us.Rows.Count > 0)
            {
                UMProductDS.UMPropertyOptionDataTable uO = new UMProductDS.UMPropertyOptionDataTable();
                foreach (UMProductDS.UMPropertyRow ur in us.Rows)
                {
                    if (ur.IsSalesProperty == "Y" && ur.IsColorProperty == "Y")
                    {
                        uO = UMPropertyBLL.Instance.GetValues(TaobaoSetting.UNION_MALL_ID, ur.PropertyID, categoryID);
                    }
                }
                if (uO.Rows.Count > 0)
                {
                    foreach (UMProductDS.UMPropertyOptionRow ur in uO.Rows)
                    {
                        IDS dd = new IDS();
                        dd.ColrPID = ur.PropertyID;
                        dd.ColrVID = ur.OptionID;
                        dd.Status = "N";
                        ids.Add(dd);
                    }
                }

            }

            return ids;

        }

        /// <summary>
        /// Works like the colour loader, but for the non-colour sales property, and also copies the
        /// option name into SizeName. The name-based matches in the size loops compare against that
        /// name until a slot is claimed and its SizeName is overwritten with the stock size name.
        /// </summary>
        private List<IDS> normalSizeIDS(string categoryID)
        {
            List<IDS> ids = new List<IDS>();
            UMProductDS.UMPropertyDataTable us = UMPropertyBLL.Instance.GetSaleProp(TaobaoSetting.UNION_MALL_ID, categoryID);
            if (us.Rows.Count > 0)
            {
                UMProductDS.UMPropertyOptionDataTable uO = new UMProductDS.UMPropertyOptionDataTable();
                foreach (UMProductDS.UMPropertyRow ur in us.Rows)
                {
                    //必须加上验证IsColorProperty=="" 的原因 是怕颜色属性被同步到排除属性中了
                    if (ur.IsSalesProperty == "Y" && ur.IsColorProperty.Trim() == "")
                    {
                        uO = UMPropertyBLL.Instance.GetValues(TaobaoSetting.UNION_MALL_ID, ur.PropertyID, categoryID);
                    }
                }
                if (uO.Rows.Count > 0)
                {
                    foreach (UMProductDS.UMPropertyOptionRow ur in uO.Rows)
                    {
                        IDS dd = new IDS();
                        dd.SizePID = ur.PropertyID;
                        dd.SizeVID = ur.OptionID;
                        dd.SizeName = ur.Name;
                        dd.Status = "N";
                        ids.Add(dd);
                    }
                }

            }
            return ids;
        }
        #endregion

    }
}
