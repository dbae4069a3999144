/*
 * Synchronises a store item on the Taobao open platform with this mall's own style and inventory
 * data, and takes an item off sale. AddSkuInExistsItem reads the live item, maps stock rows onto
 * the color and size property slots allowed for its category, and deletes SKUs whose property
 * pairs are no longer used. It then rebuilds the item's property, SKU, price and quantity strings
 * and sends them in a single ItemUpdate call. The slot lists from normalColrIDS and normalSizeIDS
 * carry a Status that the method's passes share: "U" means the slot is in the item's current
 * props, "Y" means it has been given a stock color or size, and "N" or "U" means it is still free.
 * itemDelisting is independent: it calls the delisting API and reports the outcome by log and
 * email.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallEntity;
using UnionMallBll;
using System.Collections;
using System.Configuration;

namespace UnionMallSync.TBC2C
{
    public partial class TBC2CProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Takes the item IID off sale. Failures never throw to the caller: API errors and
        /// exceptions are appended to errmsg and logged with level "F". The same text is added to
        /// errmsg only once, because the Contains check skips messages already present.
        /// </summary>
        public void itemDelisting(long IID, string OuterID, ref string errmsg)
        {
            string strInfo = string.Empty;

            try
            {
                // Only NumIid is set on the request. OuterID is used only in the log and email
                // texts.
                Top.Api.Request.ItemUpdateDelistingRequest req = new Top.Api.Request.ItemUpdateDelistingRequest();
                //传递参数
                req.NumIid = IID;

                Top.Api.Response.ItemUpdateDelistingResponse rsp = TaobaoClient.Instance.SyncClient.ItemUpdateDelistingExecute(req, TBC2CSetting.UNION_MALL_NAME, "", "", "", "");
                // An API-level error comes back as IsError, not as an exception, so it is handled
                // here separately from the catch block below.
                if (rsp.IsError)
                {
                    Log("Taobao itemDelisting error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode, "F");
                    // SubErrMsg may be null. In that case errmsg stays unchanged, although ErrMsg
                    // and ErrCode are still logged above.
                    if (rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg))
                        errmsg += rsp.SubErrMsg + " ";
                    // The error email is sent only when the SendEmailStat app setting is exactly
                    // "Y". A missing key reads as null and sends nothing.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder sbErrMail = new StringBuilder();
                        sbErrMail.AppendLine("<span>TBC2C 运行 ItemUpdateDelistingResponse时出错:");
                        sbErrMail.AppendLine("</br>");
                        sbErrMail.AppendLine("出错信息:" + rsp.SubErrMsg);
                        sbErrMail.AppendLine("</br>");
                        sbErrMail.AppendLine("详细参数: ");
                        sbErrMail.AppendLine("</br>");
                        sbErrMail.AppendLine("商品SKU= " + OuterID);
                        sbErrMail.AppendLine("</br>");
                        sbErrMail.AppendLine("商品IID= " + req.NumIid);
                        sbErrMail.AppendLine("</br>");
                        sbErrMail.AppendLine("操作人:" + System.Environment.UserName);
                        sbErrMail.AppendLine("</br>");
                        sbErrMail.AppendLine("操作机号:" + System.Environment.MachineName);
                        sbErrMail.AppendLine("</br>");
                        sbErrMail.AppendLine("</span>");
                        // The sender, recipient and copy addresses are looked up by the role codes
                        // "F", "T" and "C" for this mall id.
                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行 ItemUpdateDelistingResponse时出错", sbErrMail.ToString());
                    }

                }
                else
                {
                    strInfo = OuterID + " 商品下架成功";
                    // The success notice is sent without checking SendEmailStat, unlike both error
                    // paths.
                    ErrSendMail(
Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行 ItemUpdateDelistingResponse时成功", strInfo.ToString());
                    Log(strInfo);
                }

            }
            catch (Exception e)
            {
                // Exceptions thrown while building the request, calling the client or sending mail
                // all land here. They get the same dedup, log and optional email treatment as API
                // errors.
                if (!errmsg.Contains(e.Message))
                    errmsg += e.Message + " ";
                Log(IID + e.Message, "F");
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder sbErrMail = new StringBuilder();
                    sbErrMail.AppendLine("<span>TBC2C 运行 ItemUpdateDelistingResponse时出错:");
                    sbErrMail.AppendLine("</br>");
                    sbErrMail.AppendLine("出错信息:" + e.Message);
                    sbErrMail.AppendLine("</br>");
                    sbErrMail.AppendLine("详细参数: ");
                    sbErrMail.AppendLine("</br>");
                    sbErrMail.AppendLine("商品SKU= " + OuterID);
                    sbErrMail.AppendLine("</br>");
                    sbErrMail.AppendLine("商品IID= " + IID);
                    sbErrMail.AppendLine("</br>");
                    sbErrMail.AppendLine("操作人:" + System.Environment.UserName);
                    sbErrMail.AppendLine("</br>");
                    sbErrMail.AppendLine("操作机号:" + System.Environment.MachineName);
                    sbErrMail.AppendLine("</br>");
                    sbErrMail.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行 ItemUpdateDelistingResponse时出错", sbErrMail.ToString());
                }
            }

        }


        /// <summary>
        /// Rebuilds the SKUs of the existing item IID from current stock. It reads the item,
        /// assigns stock colors and sizes to property slots, and deletes or adds SKUs so the item
        /// never drops to zero SKUs during the change. It then pushes the rebuilt property and SKU
        /// strings through ItemUpdate. If that succeeds, it updates barcodes and SKU images and
        /// logs every stock row. Errors from the helper calls accumulate in errmsg.
        /// </summary>
        public void AddSkuInExistsItem(long IID, ref string errmsg)
        {

            // A null item means GetItem could not return it. Nothing else is attempted and no
            // error is added to errmsg here.
            Top.Api.Domain.Item itemResult = GetItem(IID, ref errmsg);
            if (itemResult == null)
            {
                Log("该款式已经在TBC2C删除，请重新上款", "F");
                return;
            }
            // props holds the item's "pid:vid" pairs separated by ";". arr keeps the original
            // split for matching and stripping later, while props itself is edited.
            string props = itemResult.Props ?? string.Empty;
            string title = itemResult.Title;
            string price = itemResult.Price;
            string style = string.Empty;
            string pprice = string.Empty;
            string sku = string.Empty;
            string inputstr = itemResult.InputStr;
            string outerId = itemResult.OuterId;
            string inputpids = itemResult.InputPids;
            string uprops = string.Empty;
            string uprops2 = string.Empty;
            string[] arr = props.Split(';');
            string skus = string.Empty;
            string description = itemResult.Desc;

            long Cid = itemResult.Cid;
            string PropsString = "";
            string StyleCode = "";


            // A split-style mapping, when present, supplies the source style code and a
            // replacement code used for price and product-property lookups. Without it, the item's
            // own outer id serves as both.
            IDictionary dic1 = UMProductBLL.Instance.GetSplitStyleProperty(TBC2CSetting.UNION_MALL_ID, outerId);
            if (dic1 != null)
            {
                StyleCode = (string)dic1["sourcestyle"];
                PropsString = ((string)dic1["fakestyle"]).Trim();
                price = dic1["defaultprice"].ToString();
            }
            else
            {
                StyleCode = outerId;
            }

            if (string.IsNullOrEmpty(PropsString))
            {
                PropsString = StyleCode;
            }
            // Whatever price came from the mapping, the price used from here on is the style's
            // original price, formatted with two decimals. For example, 128.5 becomes "128.50".
            price = UMProductBLL.Instance.GetstyleOriPrice(TBC2CSetting.UNION_MALL_ID, PropsString).ToString("f2");


            // s is the brand code. The value "KID" switches on the child-size fallback, the
            // add-before-delete step and keeping existing SKUs before the update.
            string s = UMProductBLL.Instance.GetStyleBrand(itemResult.OuterId);

            List<Top.Api.Domain.Sku> skuList = itemResult.Skus ?? new List<Top.Api.Domain.Sku>();
            // A null Skus list becomes an empty list, so the later Count checks are safe.
            skuList.Sort(new CmpClassName());
            List<Top.Api.Domain.PropImg> ImageList = itemResult.PropImgs;

            // skunResult holds one stock row per SKU of this style. It is shared by every later
            // pass that looks up quantities by SkunID.
            List<UmSkun> skunResult = UMProductBLL.Instance.GetStyleWSInvy(itemResult.OuterId, TBC2CSetting.UNION_MALL_ID, 3);
            List<IDS> colors = normalColrIDS(itemResult.Cid.ToString());
            List<IDS> sizes = normalSizeIDS(itemResult.Cid.ToString());
            // Marks every color and size slot whose pid and vid both occur in one of the item's
            // current prop entries as "U". Matching uses substring containment, and only the first
            // matching slot per entry is marked.
            foreach (string subprop in arr)
            {
                foreach (IDS ids in colors)
                {
                    if (subprop.Contains(ids.ColrPID) && subprop.Contains(ids.ColrVID))
                    {
                        ids.Status = "U";
                        break;
                    }
                }
                foreach (IDS ids in sizes)
                {
                    if (subprop.Contains(ids.SizePID) && subprop.Contains(ids.SizeVID))
                    {
                        ids.Status = "U";
                        break;
                    }
                }
            }
            // Slots are reordered by status before the free-slot scans below, so the order of
            // colors decides which slot each new color takes.
            colors.Sort(new StatusSort());
            List<UmSkun> colorResult = UMProductBLL.Instance.GetStyleColr(skunResult);
            // For category 50009032, every stock row is treated as its own color. Each
            // color-and-size pair then gets its own color slot, named color plus size.
            if (Cid == 50009032L)
            {
                colorResult = skunResult;
            }

            // Stock colors are taken in onhandSort order. When slots run out, the colors that come
            // last are the ones left without a slot.
            colorResult.Sort(new onhandSort());
            // For each stock color, checks whether a slot already holds it. In this category the
            // check uses the same color and size; otherwise it uses the same color and style. If
            // no slot holds it, the first free slot ("N" or "U") takes the color and becomes "Y".
            foreach (UmSkun sun in colorResult)
            {
                bool haveColor = false;
                bool haveStyle = false;
                foreach (IDS ids in colors)
                {
                    if (Cid == 50009032L)
                    {
                        if (ids.ColrID == sun.ColorID && ids.SizeID == sun.SizeID)
                        {
                            haveColor = true;
                        }
                    }
                    else
                    {
                        if (ids.ColrID == sun.ColorID && ids.StyleID == sun.StyleID)
                        {
                            haveColor = true;
                        }
                    }

                }
                if (!haveColor)
                {
                    foreach (IDS ids in colors)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            if (Cid == 50009032L)
                            {
                                ids.ColrID = sun.ColorID;
                                ids.ColrName = sun.ColorName + sun.SizeName;
                                ids.Status = "Y";
                                ids.StyleID = sun.StyleID;
                                ids.SizeID = sun.SizeID;
                            }
                            else
                            {
                                ids.ColrID = sun.ColorID;
                                ids.ColrName = sun.ColorName;
                                ids.Status = "Y";
                                ids.StyleID = sun.StyleID;
                            }
                            break;
                        }
                    }
                }
            }
            // This is the same list object as skunResult, not a copy. Sorting by sizeSort
            // therefore also reorders skunResult for every later lookup.
            List<UmSkun> sizeResult = skunResult;
            sizeResult.Sort(new sizeSort());
            foreach (UmSkun sun in sizeResult)
            {
                bool haveColor = false;
                bool haveSize = false;

                // Here a color is matched by ColrID alone. A color missing after the first pass
                // still gets a free slot, without StyleID.
                foreach (IDS ids in colors)
                {
                    if (ids.ColrID == sun.ColorID)
                    {
                        haveColor = true;
                        break;
                    }
                }
                if (!haveColor)
                {
                    foreach (IDS ids in colors)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.ColrID = sun.ColorID;
                            ids.ColrName = sun.ColorName;
                            ids.Status = "Y";
                            break;
                        }
                    }
                }
                // A size slot matches by SizeID, or by the id that getSizeId derives from the
                // slot's name for this style. A free matching slot is taken, while one already "Y"
                // only counts as found, so each size occupies one slot.
                foreach (IDS ids in sizes)
                {
                    if (ids.SizeID == sun.SizeID || Tools.Instance.getSizeId(outerId, ids.SizeName) == sun.SizeID)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.SizeID = sun.SizeID;
                            ids.SizeName = sun.SizeName;
                            ids.Status = "Y";
                            haveSize = true;
                            break;
                        }
                        else
                        {
                            haveSize = true;
                            break;
                        }

                    }
                }
                //如果是童装，尺寸范围用均码的范围去代替
                if (!haveSize)
                {
                    // For brand "KID", outside the listed categories, an unmatched size falls back
                    // to a free slot whose name equals the first three characters of the stock
                    // size name. For example, "ABCDE" is compared as "ABC", and a name shorter
                    // than three characters is compared whole.
                    if (s == "KID" && itemResult.Cid != 50024824L && itemResult.Cid != 50006584L && itemResult.Cid != 50006993L && itemResult.Cid != 50006217L && itemResult.Cid != 50006998L)
                    {
                        foreach (IDS ids in sizes)
                        {
                            if (ids.SizeName == (sun.SizeName.Length >= 3 ? sun.SizeName.Substring(0, 3) : sun.SizeName))
                            {
                                if (ids.Status == "N" || ids.Status == "U")
                                {
                                    ids.SizeID = sun.SizeID;
                                    ids.SizeName = sun.SizeName;
                                    ids.Status = "Y";
                                    haveSize = true;
                                    break;
                                }

                            }
                        }
                    }

                    // Last resort: the size takes the first free slot, whatever its name.
                    if (!haveSize)
                    {
                        foreach (IDS ids in sizes)
                        {
                            if (ids.Status == "N" || ids.Status == "U")
                            {
                                ids.SizeID = sun.SizeID;
                                ids.SizeName = sun.SizeName;
                                ids.Status = "Y";
                                break;
                            }
                        }
                    }
                }


            }
            // prop collects property pairs that are in the item's current props but were not
            // reassigned. It pairs every "U" color with each "Y" or "U" size, then every "U" size
            // with each "Y" or "U" color. These pairs are the SKUs to delete.
            ArrayList prop = new ArrayList();
            foreach (IDS light in colors)
            {
                if (light.Status == "U")
                {
                    if (sizes.Count != 0)
                        foreach (IDS doctor in sizes)
                        {
                            if (doctor.Status == "Y" || doctor.Status == "U")
                                prop.Add(light.ColrPID + ":" + light.ColrVID + ";" + doctor.SizePID + ":" + doctor.SizeVID);
                        }
                }
            }
            foreach (IDS doctor in sizes)
            {
                if (doctor.Status == "U")
                {
                    foreach (IDS light in colors)
                    {
                        if (light.Status == "Y" || light.Status == "U")
                            prop.Add(light.ColrPID + ":" + light.ColrVID + ";" + doctor.SizePID + ":" + doctor.SizeVID);
                    }
                }
            }
            // Categories without size slots have single-property SKUs, so only the leftover
            // colors' "pid:vid" is listed.
            if (sizes.Count == 0 && (Cid == 50009032L || Cid == 50007003L || Cid == 50009047L))
            {
                foreach(IDS light in colors)
                {
                    if (light.Status == "U")
                    {
                        prop.Add(light.ColrPID + ":" + light.ColrVID);
                    }
                }
            }

            // i counts the SKUs still on the item. Deletion stops when it reaches zero.
            if (skuList.Count > 0)
            {
                bool addSuccess = false;

                int i = skuList.Count;
                for (int j = 0; j < prop.Count; j++)
                {
                    if (i == 0)
                    {
                        break;
                    }
                    string sortcompare = prop[j].ToString();
                    Del = 0;
                    for (int k = 0; k < skuList.Count; k++)
                    {
                        // Only an SKU whose Properties string equals the pair exactly, in the same
                        // order and format, is deleted.
                        if (skuList[k].Properties == sortcompare)
                        {
                            String delProps = skuList[k].Properties;
                            Int64 delQuantity = skuList[k].Quantity;
                            string delouterId = skuList[k].OuterId;
                            // Before deleting the item's last SKU, one new SKU is added first, but
                            // only for "KID" or the three listed categories. addSuccess makes sure
                            // this happens at most once.
                            if (i == 1 && !addSuccess)
                            {
                                if (s == "KID" || Cid == 50009032L || Cid == 50007003L || Cid == 50009047L)
                                {
                                    foreach (IDS light in colors)
                                    {
                                        string sku3 = null;
                                        Int64 onhandTemp = 0;
                                        string PropTemp3 = null;
                                        if (light.Status == "Y")
                                        {

                                            if (sizes.Count > 0)
                                            {
                                                // Takes the first "Y" size whose stock row has
                                                // nonzero on-hand. If all are zero, the last "Y"
                                                // size's pair is still added, with quantity 0.
                                                foreach (IDS doctor in sizes)
                                                {
                                                    if (doctor.Status == "Y")
                                                    {
                                                        sku3 = light.StyleID + light.ColrID + doctor.SizeID;
                                                        PropTemp3 = light.ColrPID + ":" + light.ColrVID + ";" + doctor.SizePID + ":" + doctor.SizeVID;
                                                        foreach (UmSkun sun in skunResult)
                                                        {
                                                            if (sku3 == sun.SkunID)
                                                            {
                                                                onhandTemp = sun.Onhand;
                                                                break;
                                                            }
                                                        }
                                                        if (onhandTemp != 0)
                                                            break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Without sizes, the SKU id is found by comparing
                                                // the first 13 characters of each SkunID, so SkunIDs
                                                // here are expected to be at least 13 characters
                                                // long. Colors with no stock are skipped.
                                                sku3 = itemResult.OuterId + light.ColrID;
                                                PropTemp3 = light.ColrPID + ":" + light.ColrVID;
                                                foreach (UmSkun sun in skunResult)
                                                {
                                                    if (sku3 == sun.SkunID.Substring(0, 13))
                                                    {
                                                        sku3 = sun.SkunID;
                                                        onhandTemp = sun.Onhand;
                                                        break;
                                                    }
                                                }
                                                if (onhandTemp == 0)
                                                {
                                                    continue;
                                                }
                                            }


                                        }
                                        if (PropTemp3 != null)
                                        {
                                            // Colors are tried in slot order, and the loop stops
                                            // at the first successful add. A color that is not "Y"
                                            // leaves PropTemp3 null, so nothing is sent for it.
                                            addSuccess = SkuAdd(IID, PropTemp3, price, onhandTemp, sku3, ref errmsg);

                                        }
                                        if (addSuccess)
                                        {
                                            break;
                                        }

                                    }
                                }
                            }

                            bool delresult = false;
                            // The quantity is passed as the current quantity plus one. A failed
                            // delete leaves this property and moves on to the next one.
                            delresult = SkuDel(itemResult.NumIid, delProps, (int)delQuantity + 1, delouterId, ref skuList,ref errmsg);
                            // Either way, the inner scan ends after the first SKU that matches.
                            // Only a successful delete lowers the remaining count.
                            if (!delresult)
                            {
                                break;
                            }
                            else
                            {
                                i = i - 1;
                                break;
                            }
                        }
                    }
                }
            }
            // uprops collects "pid:vid:alias;" entries and uprops2 collects plain "pid:vid;"
            // entries. The colorCount <= 20 test admits the first 21 "Y" colors (indexes 0 to 20),
            // and later ones are skipped.
            int colorCount = 0;
            string uprops1 = string.Empty;
            foreach (IDS ids in colors)
            {
                if (ids.Status == "Y")
                {
                    if (colorCount <= 20)
                    {
                        uprops = uprops + ids.ColrPID + ":" + ids.ColrVID + ":" + ids.ColrID + "  " + ids.ColrName + ";";
                        uprops2 = uprops2 + ids.ColrPID + ":" + ids.ColrVID + ";";
                        //分销sku
                        if (Cid == 50000671L)
                        {
                            // Only category 50000671 builds uprops1, which pairs every color with
                            // the fixed value 28320. It is passed to ItemUpdate as its last
                            // argument.
                            uprops1 = uprops1 + ids.ColrPID + ":" + ids.ColrVID + ":28320" + ";";
                        }

                    }
                    colorCount++;
                }

                // Removes from props every original entry whose text contains this slot's pid, for
                // every slot, used or not. Replacing with the trailing ";" first, then without it,
                // also clears the final entry, which has no separator.
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i].Contains(ids.ColrPID))
                    {
                        props = props.Replace(arr[i] + ";", "");
                        props = props.Replace(arr[i], "");
                    }
                }
            }


            foreach (IDS ids in sizes)
            {
                if (ids.Status == "Y")
                {
                    uprops = uprops + ids.SizePID + ":" + ids.SizeVID + ":" + ids.SizeName + ";";
                    uprops2 = uprops2 + ids.SizePID + ":" + ids.SizeVID + ";";
                }
                // Size pids are stripped the same way, so afterwards props keeps only properties
                // that are neither colors nor sizes.
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i].Contains(ids.SizePID))
                    {


                        props = props.Replace(arr[i] + ";", "");
                        props = props.Replace(arr[i], "");





                    }
                }
            }
            // Category 50006993 gets the fixed property 20017:7661002 in the alias list, and the
            // same pair is added to every SKU key below.
            if (Cid == 50006993L)
            {
                uprops = uprops + "20017:7661002:4-8岁" + ";";
                uprops2 = uprops2 + "20017:7661002" + ";";
            }
            // Builds four comma-separated lists in the same order, one entry per SKU. style holds
            // quantities, sku holds prices, skus holds outer ids and pprice holds property keys.
            // Each "Y" color is paired with each "Y" size, within the same 21-color limit as
            // above.
            colorCount = 0;
            foreach (IDS ids in colors)
            {
                if (ids.Status == "Y")
                {
                    if (colorCount <= 20)
                    {
                        if (sizes.Count > 0)
                        {
                            foreach (IDS ids2 in sizes)
                            {
                                if (ids2.Status == "Y")
                                {
                                    string sku1;
                                    string onhand = "0";
                                    // The SKU outer id is style id, color id and size id
                                    // concatenated. It must equal a SkunID exactly to pick up
                                    // stock; otherwise the quantity stays "0".
                                    sku1 = ids.StyleID + ids.ColrID + ids2.SizeID;
                                    if (Cid == 50006993L)
                                    {
                                        pprice = pprice + ids.ColrPID + ":" + ids.ColrVID + ";" + ids2.SizePID + ":" + ids2.SizeVID + ";" + "20017:7661002" + ",";
                                    }
                                    else
                                    {
                                        pprice = pprice + ids.ColrPID + ":" + ids.ColrVID + ";" + ids2.SizePID + ":" + ids2.SizeVID + ",";
                                    }
                                    foreach (UmSkun sun in skunResult)
                                    {
                                        if (sku1 == sun.SkunID)
                                        {
                                            // GetSkuWithholdQty makes one API call per matched
                                            // SKU. Quantity is on-hand minus withheld, floored at
                                            // zero. For example, 10 on hand with 3 withheld gives
                                            // 7, and 5 with 7 gives 0.
                                            int withholdQty = GetSkuWithholdQty(sku1);
                                            onhand = ((int.Parse(sun.Onhand.ToString()) - withholdQty) < 0 ? 0 : int.Parse(sun.Onhand.ToString()) - withholdQty).ToString();
                                            break;
                                        }
                                    }
                                    style = style + onhand + ",";
                                    sku = sku + price + ",";
                                    skus = skus + sku1 + ",";
                                }
                            }
                        }
                        else
                        {
                            // Without size slots, each "Y" color is a single SKU and the quantity
                            // is used without subtracting withheld stock. For category 50009032
                            // the id includes the slot's SizeID and must match exactly; otherwise
                            // the 13-character prefix match is used.
                            string sku2;
                            string onhand = "0";
                            if (Cid == 50009032L)
                            {
                                sku2 = itemResult.OuterId + ids.ColrID + ids.SizeID;
                                pprice = pprice + ids.ColrPID + ":" + ids.ColrVID + ",";
                                foreach (UmSkun sun in skunResult)
                                {
                                    if (sku2 == sun.SkunID)
                                    {
                                        sku2 = sun.SkunID;
                                        onhand = sun.Onhand.ToString();
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                sku2 = itemResult.OuterId + ids.ColrID;
                                pprice = pprice + ids.ColrPID + ":" + ids.ColrVID + ",";
                                foreach (UmSkun sun in skunResult)
                                {
                                    if (sku2 == sun.SkunID.Substring(0, 13))
                                    {
                                        sku2 = sun.SkunID;
                                        onhand = sun.Onhand.ToString();
                                        break;
                                    }
                                }
                            }
                            style = style + onhand + ",";
                            sku = sku + price + ",";
                            skus = skus + sku2 + ",";
                        }
                        colorCount++;
                    }
                }
            }
            // Drops the trailing separator left by the append loops, so each list ends on its last
            // entry.
            if (uprops.EndsWith(";"))
                uprops = uprops.Substring(0, uprops.Length - 1);
            if (uprops2.EndsWith(";"))
                uprops2 = uprops2.Substring(0, uprops2.Length - 1);
            if (style.EndsWith(","))
                style = style.Substring(0, style.Length - 1);
            if (sku.EndsWith(","))
                sku = sku.Substring(0, sku.Length - 1);
            if (skus.EndsWith(","))
                skus = skus.Substring(0, skus.Length - 1);
            if (pprice.EndsWith(","))
                pprice = pprice.Substring(0, pprice.Length - 1);

            // Appends the new color and size pairs after the remaining props. A ";" is inserted
            // only when props is non-empty and does not already end with one.
            if (props.EndsWith(";"))
                props = props + uprops2;
            else
            {
                if (props.Length == 0)
                    props = props + uprops2;
                else
                    props = props + ";" + uprops2;
            }


            // inputpids and inputstr from the item are replaced by the category's custom property
            // ids. When GetbrandStatu returns false, "20000" is appended directly to the pid list,
            // with a fixed input string. Otherwise Default_Props is appended to props instead.
            string CustomerProps = UMPropertyBLL.Instance.GetItemCustomerProps(TBC2CSetting.UNION_MALL_ID, Cid.ToString());
            string Custominputstr = "";

            bool brandstatu = UMPropertyBLL.Instance.GetbrandStatu(TBC2CSetting.UNION_MALL_ID, "20000", Cid.ToString(), "29485");
            if (!brandstatu)
            {
                CustomerProps += "20000";
                Custominputstr = "Selbevo/norverex";
            }
            else
            {
                props = props + ";" + TBC2CSetting.Default_Props;
            }

            inputpids = CustomerProps;
            inputstr = Custominputstr;

            //同步厂家规定的属性数据
            string productProps = UMPropertyBLL.Instance.GetProductProps(TBC2CSetting.UNION_MALL_ID, PropsString);
            // Each "pid:vid" entry required for the product is merged into props. A pid that is
            // absent is appended. A pid that is present with a different vid has every props entry
            // containing that pid replaced. For example, props "10:1;20:2" with entry "20:5"
            // becomes "10:1;20:5".
            string[] productPropsArray = productProps.Split(';');
            foreach (string productProp in productPropsArray)
            {
                if (productProp == "")
                {
                    continue;
                }
                string[] propParts = productProp.Split(':');
                if (string.IsNullOrEmpty(productProp)) { continue; }
                // A trailing ";" is removed first so the ";" added next does not make an empty
                // entry.
                if (props.LastIndexOf(';') == props.Length - 1)
                    props = props.Substring(0, props.Length - 1);
                if (!props.Contains(propParts[0]))
                {
                    props = props + ";" + productProp;
                }
                else if (props.Contains(propParts[0]) && !props.Contains(propParts[1]))
                {
                    string[] dockprops = props.Split(';');
                    foreach (string dockprop in dockprops)
                    {
                        if (dockprop.Contains(propParts[0]))
                        {
                            props = props.Replace(dockprop, productProp);
                        }
                    }

                }
            }



            string uprops3;
            if (Cid != 50009032L)
            {
                // A ";" is added first so that even the last alias ends in ";" and can be matched
                // by the replacements. It is removed again below.
                uprops += ";";
                string area;
                int places;

                // The first 11 characters of outerId identify the style for the gender and place
                // checks, so outerId must be at least 11 characters long.
                if (!Tools.Instance.CheckStyleGender(outerId.Substring(0, 11)))
                {
                    area = "男";
                }
                else
                {
                    area = "女";
                }
                places = Tools.Instance.CheckStylePlace(outerId.Substring(0, 11));

                if (area == "男")
                {
                    if (places == 30 || places == 40)
                    {
                        // Each size label ending in ";" gets a bracketed measurement. The longer
                        // labels are replaced first because "加大码;" is a substring of "加加大码;" and
                        // "大码;" is a substring of both. Running them in the other order would
                        // annotate the wrong labels.
                        uprops3 = uprops.Replace("加加大码;", "加加大码(180/94A);").Replace("加大码;", "加大码(180/90A);").
                        Replace("加小码;", "加小码(160/70A);").Replace("大码;", "大码(175/84A);"
                        ).Replace("中码;", "中码(170/80A);").Replace("小码;", "小码(165/74A);");
                    }
                    else
                    {
                        uprops3 = uprops.Replace("加加大码;", "加加大码(180/112A);").Replace("加大码;", "加大码(180/104A);").
                        Replace("加小码;", "加小码(160/84A);").Replace("大码;", "大码(175/100A);"
                        ).Replace("中码;", "中码(170/96A);").Replace("小码;", "小码(165/92A);");
                    }

                }
                else
                {
                    // Unlike the branch above, only place 30 selects the first measurement table
                    // here; any other place value uses the second.
                    if (places == 30)
                    {
                        uprops3 = uprops.Replace("加加大码;", "加加大码(175/80A);").Replace("加大码;", "加大码(170/74A);").
                        Replace("加小码;", "加小码(150/56A);").Replace("大码;", "大码(165/68A);"
                        ).Replace("中码;", "中码(160/64A);").Replace("小码;", "小码(155/58A);");
                    }
                    else
                    {
                        uprops3 = uprops.Replace("加加大码;", "加加大码(175/104A);").Replace("加大码;", "加大码(170/100A);").
                        Replace("加小码;", "加小码(150/76A);").Replace("大码;", "大码(165/92A);"
                        ).Replace("中码;", "中码(160/88A);").Replace("小码;", "小码(155/84A);");
                    }

                }
                uprops = uprops3.Substring(0, uprops3.Length - 1);
                // Category 50013618 gets pid 13729570 with the style's outer id as its input
                // value, unless the inputs already carry it.
                if (Cid == 50013618L)
                {
                    if (!inputstr.Contains("型号"))
                    {
                        if (!inputpids.Contains("13729570"))
                        {
                            inputpids += ",13729570";
                            inputstr += "," + outerId;
                        }
                    }
                }


            }
            else
            {
                uprops3 = uprops.Replace("均码", "均码 123CM");
                uprops = uprops3;
            }


            //全棉的特殊属性处理
            string CustomStyleProps = UMPropertyBLL.Instance.GetItemCustomStyleProps(TBC2CSetting.UNION_MALL_ID, Cid.ToString(), outerId);
            // The custom style properties come as "pids|values". Both parts are needed for the two
            // categories below, and each part is appended with a comma only when the list is
            // non-empty.
            string[] CustomStyleArray = CustomStyleProps.Split('|');
            if (Cid == 50006846L || Cid == 50008882L)
            {
                if (inputpids.Length > 0)
                    inputpids = inputpids + "," + CustomStyleArray[0];
                else
                    inputpids += CustomStyleArray[0];

                if (inputstr.Length > 0)
                    inputstr = inputstr + "," + CustomStyleArray[1];
                else
                    inputstr += CustomStyleArray[1];
            }


            // For brands other than "KID", every SKU still on the item is deleted before the
            // update, so the SKU lists built above replace them completely.
            if (skuList.Count > 0 && s != "KID")
            {
                for (int j = 0; j < skuList.Count; j++)
                {
                    string delProps = skuList[j].Properties;
                    Int64 delQuantity = skuList[j].Quantity;
                    string delouterId = skuList[j].OuterId;
                    bool delresult = false;
                    delresult = SkuDel(itemResult.NumIid, delProps, (int)delQuantity + 1, delouterId, ref skuList,ref errmsg);
                }
            }
            // On success, barcodes and SKU images are refreshed and every stock row's quantity and
            // timestamp is logged with status "Y". On failure, none of these follow-up steps run.
            bool result = ItemUpdate(itemResult.NumIid, itemResult.OuterId, title, price, style, sku, pprice, props, inputstr, inputpids, uprops, skus, description, ref errmsg, uprops1);
            if (result)
            {
                ItemUpdateBarcode(outerId);
                SkuImageUpdate(outerId, ref errmsg);
                foreach (UmSkun sun in skunResult)
                {
                    UMProductBLL.Instance.SaveInvyLog(TBC2CSetting.UNION_MALL_CHANNELID, sun.SkunID, sun.TimeStamp, int.Parse(sun.Onhand.ToString()), "Y", "");
                }
            }


        }


        /// <summary>
        /// Returns the withheld quantity of the platform SKU whose OuterId equals skuID exactly. It
        /// returns 0 on an API error, a null SKU list or no match.
        /// </summary>
        private int GetSkuWithholdQty(string skuID)
        {
            int withholdQty = 0;//sku的预订量
            Top.Api.Request.SkusCustomGetRequest req = new Top.Api.Request.SkusCustomGetRequest();
            req.OuterId = skuID;
            // Only these fields are requested. with_hold_quantity is the one this method reads.
            req.Fields = "sku_id,outer_id,properties,with_hold_quantity,quantity";
            Top.Api.Response.SkusCustomGetResponse resp = TaobaoClient.Instance.SyncClient.SkusCustomGetExecute2(req, TBC2CSetting.UNION_MALL_NAME);
            if (!resp.IsError && resp.Skus != null)
            {
                foreach (Top.Api.Domain.Sku sku in resp.Skus)
                {
                    if (sku.OuterId == skuID)
                    {
                        withholdQty = int.Parse(sku.WithHoldQuantity.ToString());
                        break;
                    }
                }
            }
            else
            {
                withholdQty = 0;
            }

            return withholdQty;
        }

    }
}
