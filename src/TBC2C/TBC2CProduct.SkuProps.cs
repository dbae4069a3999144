/*
 * Pushes SKU data for one style from the local product store to its Taobao listings.
 * ItemUpdateBarcode and UpdateSkuQuantity first call GetSearchItem to find the listings for the
 * style. They then read barcodes or warehouse stock through UMProductBLL and send updates through
 * TaobaoClient.Instance.SyncClient, while AddSkuInExistsItemProp only builds and returns SKU lists
 * and LastSkuUpdate sends a single SKU update. Failures are gathered into a space-separated error
 * string, written with Log and mailed as HTML to the GetEmailRole addresses for roles F, T and C,
 * in most branches only when the SendEmailStat app setting is "Y". As the Substring calls in
 * UpdateSkuQuantity show, a SKU code is read as style (characters 0-10), color (11-12) and size
 * (13-14).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Threading;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;
using Top.Api.Domain;
using UnionMallSync;
using System.Web;
using TopSdkWrapper;
using UnionMallBll;
using System.Configuration;



namespace UnionMallSync.TBC2C
{
    public partial class TBC2CProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// 修改商品条形码
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public Request ItemUpdateBarcode(string styleID)
        {
            // The Request is created here and returned without being filled in; the outcome of the
            // barcode calls shows up only in Log output and error mails.
            Request request = new Request();
            // Collects distinct error texts from all listings, each followed by a space; a text
            // already contained in it is not appended again, and GetSearchItem may add to it
            // first.
            string subErrmsg = "";
            List<Item> items = GetSearchItem(styleID, ref subErrmsg, true);
            // An empty styleID or a null search result goes to the else branch, which logs and
            // mails a notice; an empty but non-null list passes this check and nothing is sent.
            if (!string.IsNullOrEmpty(styleID) && items != null)
            {
                if (items.Count > 0)
                {
                    foreach (Item itm in items)
                    {
                        String ean = "";
                        string skuids = "";
                        string outers = "";

                        // Both lists are built in the same pass, so the nth outer id and the nth
                        // SKU id belong to the same SKU, and every entry, the last included, ends
                        // with a comma. A listing with no Skus leaves both empty and the request
                        // is still sent.
                        if (itm.Skus != null)
                        {
                            foreach (Sku sku in itm.Skus)
                            {
                                outers = outers + sku.OuterId + ",";
                                skuids = skuids + sku.SkuId + ",";
                            }
                        }

                        // The barcode string comes from the local store, keyed by the comma-joined
                        // outer ids, and goes into SkuBarcodes unchanged.
                        ean = UMProductBLL.Instance.GetSkusBarcode(outers);

                        ItemBarcodeUpdateRequest ItemBarcodeRequest = new ItemBarcodeUpdateRequest();


                        try
                        {
                            String errmsg = string.Empty;
                            ItemBarcodeRequest.ItemId = itm.NumIid;
                            ItemBarcodeRequest.SkuIds = skuids;
                            ItemBarcodeRequest.SkuBarcodes = ean;

                            // This overload takes only the request and the mall name;
                            // LastSkuUpdate uses another one that is also given the URL, app key,
                            // secret and session.
                            ItemBarcodeUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemBarcodeUpdateExecute2(ItemBarcodeRequest, TBC2CSetting.UNION_MALL_NAME);

                            if (response.IsError)
                            {
                                Log("Taobao ItemUpdateBarcode error msg:" 
                                + response.ErrMsg + "; error code: " + response.ErrCode, "F");

                                // A sub-error text is preferred; the top-level ErrMsg is recorded
                                // only when no sub-error came back.
                                if (response.SubErrMsg != null )
                                {
                                    if( response.SubErrMsg != null && !subErrmsg.Contains(response.SubErrMsg) )
                                        subErrmsg = subErrmsg + response.SubErrMsg + " "; 
                                }
                                else
                                {
                                    if (!subErrmsg.Contains(response.ErrMsg))
                                        subErrmsg = subErrmsg + response.ErrMsg + " ";
                                }
                                // Mail goes out only when the SendEmailStat setting is exactly
                                // "Y"; any other value or a missing key skips it, while the Log
                                // call above always runs.
                                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                {
                                    // The HTML body lists the error text, the style, the listing
                                    // id and the barcode string (under the Desc label), plus the
                                    // account and machine running the sync.
                                    StringBuilder contentBuilder = new StringBuilder();
                                    contentBuilder.AppendLine("<span>TBC2C 调用ItemUpdateBarcode方法时出错:");
                                    contentBuilder.AppendLine("</br>");
                                    contentBuilder.AppendLine("出错信息: " + response.ErrMsg + " " + (response.SubErrMsg == null ? String.Empty : response.SubErrMsg));
                                    contentBuilder.AppendLine("</br>");
                                    contentBuilder.AppendLine("详细参数: ");
                                    contentBuilder.AppendLine("</br>");
                                    contentBuilder.AppendLine("商品Sku= " + styleID);
                                    contentBuilder.AppendLine("</br>");
                                    contentBuilder.AppendLine("商品Iid= " + ItemBarcodeRequest.ItemId);
                                    contentBuilder.AppendLine("</br>");
                                    contentBuilder.AppendLine("商品Desc: " + ItemBarcodeRequest.SkuBarcodes);
                                    contentBuilder.AppendLine("</br>");
                                    contentBuilder.AppendLine("操作人: " + System.Environment.UserName);
                                    contentBuilder.AppendLine("</br>");
                                    contentBuilder.AppendLine("操作机号: " + System.Environment.MachineName);
                                    contentBuilder.AppendLine("</br>");
                                    contentBuilder.AppendLine("</span>");
                                    // Recipients come from GetEmailRole with roles F, T and C for
                                    // this mall id, passed to ErrSendMail in that order.
                                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateBarcode方法时出错", contentBuilder.ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception text is recorded before the retry decision, so it
                            // stays in subErrmsg even when the retry succeeds.
                            if (!subErrmsg.Contains(ex.Message))
                                subErrmsg = subErrmsg + ex.Message + " ";
                            // Only an exception whose message contains this text is retried, once,
                            // after a 30 second pause. A second throw is recorded and the loop
                            // moves on to the next listing.
                            if (ex.Message.Contains("未将对象引用设置到对象的实例"))
                            {
                                Thread.Sleep(30000);
                                try
                                {
                                // The retry reuses the same request object, so the item id, SKU
                                // ids and barcodes sent are identical to the first attempt.
                                ItemBarcodeUpdateResponse response = TaobaoClient.Instance.SyncClient.ItemBarcodeUpdateExecute2(ItemBarcodeRequest, TBC2CSetting.UNION_MALL_NAME);
                                if (response.IsError)
                                {
                                    Log("Taobao ItemUpdateBarcode error msg:" + response.ErrMsg + "; error code: " + response.ErrCode, "F");

                                    // Unlike the first attempt, the retry records only a
                                    // sub-error; when SubErrMsg is null, ErrMsg reaches only the
                                    // log and the mail.
                                    if (response.SubErrMsg != null)
                                    {
                                        if (!subErrmsg.Contains(response.SubErrMsg))
                                            subErrmsg = subErrmsg + response.SubErrMsg + " ";
                                    }
                                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                    {
                                        StringBuilder contentBuilder = new StringBuilder();
                                        contentBuilder.AppendLine("<span>TBC2C 调用ItemUpdateBarcode方法时出错:");
                                        contentBuilder.AppendLine("</br>");
                                        contentBuilder.AppendLine("出错信息: " + response.ErrMsg + " " + (response.SubErrMsg == null ? String.Empty : response.SubErrMsg));
                                        contentBuilder.AppendLine("</br>");
                                        contentBuilder.AppendLine("详细参数: ");
                                        contentBuilder.AppendLine("</br>");
                                        contentBuilder.AppendLine("商品Sku= " + styleID);
                                        contentBuilder.AppendLine("</br>");
                                        contentBuilder.AppendLine("商品Iid= " + ItemBarcodeRequest.ItemId);
                                        contentBuilder.AppendLine("</br>");
                                        contentBuilder.AppendLine("商品Desc: " + ItemBarcodeRequest.SkuBarcodes);
                                        contentBuilder.AppendLine("</br>");
                                        contentBuilder.AppendLine("操作人: " + System.Environment.UserName);
                                        contentBuilder.AppendLine("</br>");
                                        contentBuilder.AppendLine("操作机号: " + System.Environment.MachineName);
                                        contentBuilder.AppendLine("</br>");
                                        contentBuilder.AppendLine("</span>");
                                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateBarcode方法时出错", contentBuilder.ToString());
                                    }
                                }
                                }
                                catch (Exception retryEx)
                                {
                                    // A failed retry is recorded in subErrmsg but not mailed.
                                    if (!subErrmsg.Contains(retryEx.Message))
                                        subErrmsg = subErrmsg + retryEx.Message + " ";
                                }
                            }
                            else
                            {
                                // Any other exception is mailed without checking SendEmailStat.
                                StringBuilder contentBuilder = new StringBuilder();
                                contentBuilder.AppendLine("<span>TBC2C 调用ItemUpdateBarcode方法时出错:");
                                contentBuilder.AppendLine("</br>");
                                contentBuilder.AppendLine("出错信息: " + ex.Message);
                                contentBuilder.AppendLine("</br>");
                                contentBuilder.AppendLine("详细参数: ");
                                contentBuilder.AppendLine("</br>");
                                contentBuilder.AppendLine("商品Sku= " + styleID);
                                contentBuilder.AppendLine("</br>");
                                contentBuilder.AppendLine("商品Iid= " + ItemBarcodeRequest.ItemId);
                                contentBuilder.AppendLine("</br>");
                                contentBuilder.AppendLine("商品Desc: " + ItemBarcodeRequest.SkuBarcodes);
                                contentBuilder.AppendLine("</br>");
                                contentBuilder.AppendLine("操作人: " + System.Environment.UserName);
                                contentBuilder.AppendLine("</br>");
                                contentBuilder.AppendLine("操作机号: " + System.Environment.MachineName);
                                contentBuilder.AppendLine("</br>");
                                contentBuilder.AppendLine("</span>");
                                ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateBarcode方法时出错", contentBuilder.ToString());
                            }
                        }
                    }
                }
            }
            else
            {
                // The same text is logged and mailed, and this mail is sent regardless of
                // SendEmailStat.
                Log(styleID + "在" + TBC2CSetting.UNION_MALL_NAME + "没有上款", "F");
                ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 调用ItemUpdateBarcode方法时出错", styleID + "在" + TBC2CSetting.UNION_MALL_NAME + "没有上款");
            }
            return request;
        }

        /// <summary>
        /// Builds the SKU lists for one style in category cid without calling Taobao. Property
        /// value slots from normalColrIDS and normalSizeIDS are claimed for the style's colors and
        /// sizes, and every claimed color is then paired with every claimed size. Returns a
        /// Hashtable with the keys skuQutys, skuPrices, skuProps and outids: comma-joined lists of
        /// equal length whose nth entries describe the same SKU. The same price string is used for
        /// every SKU.
        /// </summary>
        public IDictionary AddSkuInExistsItemProp(String style, long cid, String price)
        {
            // sysProps starts empty; later steps strip entries from it, then append
            // valuedPropNames and the product's own properties to it.
            String sysProps = "";
            string skuQutys = string.Empty;
            string skuPrices = string.Empty;
            string skuProps = string.Empty;
            string colrNames = "";
            // Gathers "pid:vid;" for each claimed color and size, so it is still empty when the
            // size pass passes it to getSizeId.
            string valuedPropNames = string.Empty;
            string[] sysPropArr = sysProps.Split(';');
            string outids = string.Empty;
            string br = UMProductBLL.Instance.GetStyleBrand(style);
            // Stock rows for the style, each carrying SkunID, color and size ids and names,
            // StyleID and Onhand; the argument 3 is passed through unchanged.
            List<UmSkun> umStyles = UMProductBLL.Instance.GetStyleWSInvy(style, TBC2CSetting.UNION_MALL_ID, 3);
            // Each IDS is one property value slot. A slot whose Status is "N" or "U" can be
            // claimed, claiming sets it to "Y", and no later pass reassigns a "Y" slot.
            List<IDS> colrCNIDSs = normalColrIDS(cid.ToString());
            List<IDS> sizeCNIDSs = normalSizeIDS(cid.ToString());
            // A slot is marked "U" when its property id and value id both occur as substrings in
            // one sysProps entry; each entry marks at most one color slot and one size slot.
            foreach (String sysProp in sysPropArr)
            {
                foreach (IDS colrIDS in colrCNIDSs)
                {
                    if (sysProp.Contains(colrIDS.ColrPID) && sysProp.Contains(colrIDS.ColrVID))
                    {
                        colrIDS.Status = "U";
                        break;
                    }
                }
                foreach (IDS sizeIDS in sizeCNIDSs)
                {
                    if (sysProp.Contains(sizeIDS.SizePID) && sysProp.Contains(sizeIDS.SizeVID))
                    {
                        sizeIDS.Status = "U";
                        break;
                    }
                }
            }
            // StatusSort fixes the order in which the claim loops below meet the slots, so it
            // decides which property value each color receives.
            colrCNIDSs.Sort(new StatusSort()); //对ids根据status进行临时排序方便后面匹配
            List<UmSkun> umColrs = UMProductBLL.Instance.GetStyleColr(umStyles);
            // For this cid the color pass runs over every stock row instead of GetStyleColr's
            // result. Each color-and-size combination then gets its own color slot, named
            // ColorName + SizeName.
            if (cid == 50009032L)
                umColrs = umStyles;
            // The onhandSort order decides which colors claim slots first; when there are more
            // colors than slots, colors later in that order get none here.
            umColrs.Sort(new onhandSort());
            foreach (UmSkun umStyle in umColrs)
            {
                bool ifFind = false;
                bool ifFind2 = false;
                // A color counts as already placed when some slot carries its ColrID and, for
                // 50009032, the same SizeID, otherwise the same StyleID.
                foreach (IDS ids in colrCNIDSs)
                {

                    if (cid == 50009032L)
                    {
                        if (ids.ColrID == umStyle.ColorID && ids.SizeID == umStyle.SizeID)
                        {
                            ifFind = true;
                        }
                    }
                    else
                    {
                        if (ids.ColrID == umStyle.ColorID && ids.StyleID == umStyle.StyleID)
                        {
                            ifFind = true;
                        }
                    }
                }
                if (!ifFind)
                {
                    // The first claimable slot in list order takes the color, and break limits it
                    // to one slot per color.
                    foreach (IDS ids in colrCNIDSs)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            if (cid == 50009032L)
                            {
                                ids.ColrID = umStyle.ColorID;
                                ids.ColrName = umStyle.ColorName + umStyle.SizeName;
                                ids.Status = "Y";
                                ids.StyleID = umStyle.StyleID;
                                ids.SizeID = umStyle.SizeID;
                            }
                            else
                            {
                                ids.ColrID = umStyle.ColorID;
                                ids.ColrName = umStyle.ColorName;
                                ids.Status = "Y";
                                ids.StyleID = umStyle.StyleID;
                            }
                            break;
                        }
                    }
                }
            }
            // umStyles1 is the same list object as umStyles, so this sort reorders umStyles too;
            // the later lookups over umStyles search by SkunID only and do not depend on the
            // order.
            List<UmSkun> umStyles1 = umStyles;
            umStyles1.Sort(new sizeSort());
            foreach (UmSkun umStyle in umStyles1)
            {
                bool ifFindColr = false;
                bool ifFindSize = false;
                // Colors the first pass left unplaced (checked here by ColrID alone) take a free
                // slot; the slot's StyleID and SizeID keep whatever values they had.
                foreach (IDS ids in colrCNIDSs)
                {
                    if (ids.ColrID == umStyle.ColorID)
                    {
                        ifFindColr = true;
                    }
                }
                if (!ifFindColr)
                {
                    foreach (IDS ids in colrCNIDSs)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.ColrID = umStyle.ColorID;
                            ids.ColrName = umStyle.ColorName;
                            ids.Status = "Y";
                            break;
                        }
                    }
                }
                // A size slot matches on SizeID or on the id getSizeId returns for the slot's
                // SizeName. A free match is claimed; a match that is already claimed only counts
                // as found, so stock rows of the same size share one slot.
                foreach (IDS ids in sizeCNIDSs)
                {
                    if (ids.SizeID == umStyle.SizeID || Tools.Instance.getSizeId(valuedPropNames, ids.SizeName) == umStyle.SizeID)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.SizeID = umStyle.SizeID;
                            ids.SizeName = umStyle.SizeName;
                            ids.Status = "Y";
                            ifFindSize = true;
                            break;
                        }
                        else
                        {
                            ifFindSize = true;
                            break;
                        }
                    }
                }
                if (!ifFindSize)
                {
                    // For brand KID outside the five listed categories, a size is also matched on
                    // the first three characters of its name, or the whole name if shorter; for
                    // example, a stock size "110/52" looks for a slot named "110".
                    if (br == "KID" && cid != 50024824L
                        && cid != 50006584L
                        && cid != 50006993L
                      && cid != 50006217L
                      && cid != 50006998L)
                    {
                        foreach (IDS ids in sizeCNIDSs)
                        {
                            if (ids.SizeName == umStyle.SizeName.Substring(0, umStyle.SizeName.Length >= 3 ? 3 : umStyle.SizeName.Length))
                            {
                                if (ids.Status == "N" || ids.Status == "U")
                                {
                                    ids.SizeID = umStyle.SizeID;
                                    ids.SizeName = umStyle.SizeName;
                                    ids.Status = "Y";
                                    ifFindSize = true;
                                    break;
                                }
                            }
                        }
                    }
                    // As a last resort, the first free size slot in list order takes the size,
                    // whatever its name.
                    if (!ifFindSize)
                    {
                        foreach (IDS ids in sizeCNIDSs)
                        {
                            if (ids.Status == "N" || ids.Status == "U")
                            {
                                ids.SizeID = umStyle.SizeID;
                                ids.SizeName = umStyle.SizeName;
                                ids.Status = "Y";
                                break;
                            }
                        }
                    }
                }
            }
            // skuProp gathers "colorPid:colorVid;sizePid:sizeVid" pairs that involve at least one
            // "U" slot, plus color-only entries for the three listed categories when there are no
            // size slots.
            ArrayList skuProp = new ArrayList();
            foreach (IDS colrIDS in colrCNIDSs)
            {
                if (colrIDS.Status == "U" && sizeCNIDSs.Count != 0)
                {
                    foreach (IDS sizeIDS in sizeCNIDSs)
                    {
                        if (sizeIDS.Status == "Y" || sizeIDS.Status == "U")
                            skuProp.Add(colrIDS.ColrPID + ":" + colrIDS.ColrVID + ";" + sizeIDS.SizePID + ":" + sizeIDS.SizeVID);
                    }
                }
            }
            foreach (IDS sizeIDS in sizeCNIDSs)
            {
                if (sizeIDS.Status == "U")
                {
                    foreach (IDS colrIDS in colrCNIDSs)
                    {
                        if (colrIDS.Status == "Y" || colrIDS.Status == "U")
                            skuProp.Add(colrIDS.ColrPID + ":" + colrIDS.ColrVID + ";" + sizeIDS.SizePID + ":" + sizeIDS.SizeVID);
                    }
                }
            }
            if (sizeCNIDSs.Count == 0 && (cid == 50009032L || cid == 50007003L || cid == 50009047L))
            {
                foreach (IDS colrIDS in colrCNIDSs)
                {
                    if (colrIDS.Status == "U")
                    {
                        skuProp.Add(colrIDS.ColrPID + ":" + colrIDS.ColrVID);
                    }
                }
            }
            // i counts claimed colors, and the test i <= 20 lets only the first 21 (i = 0 to 20)
            // into colrNames and, in the later loop, into the SKU lists.
            int i = 0;
            string valuePropName = string.Empty;
            foreach (IDS colrIDS in colrCNIDSs)
            {
                if (colrIDS.Status == "Y")
                {
                    if (i <= 20)
                    {
                        // Each entry has the form "pid:vid:colrID  name;", with two spaces between
                        // the color id and the name.
                        colrNames = colrNames + colrIDS.ColrPID + ":" + colrIDS.ColrVID + ":" + colrIDS.ColrID
                            + "  " + colrIDS.ColrName + ";";
                        valuedPropNames = valuedPropNames + colrIDS.ColrPID + ":" + colrIDS.ColrVID + ";";

                        if (cid == 50000671L)
                        {
                            valuePropName = valuePropName + colrIDS.ColrPID + ":" + colrIDS.ColrVID + ":28320;";
                        }
                    }
                    i++;
                }
                // Every sysPropArr entry that contains the slot's property id is removed from
                // sysProps, once with a following ";" and once without. This runs for every color
                // slot, claimed or not, and the size loop below does the same, so those values
                // come back only through valuedPropNames.
                for (int k = 0; k < sysPropArr.Length; k++)
                {
                    if (sysPropArr[k].Contains(colrIDS.ColrPID))
                    {
                        sysProps = sysProps.Replace(sysPropArr[k] + ";", "");
                        sysProps = sysProps.Replace(sysPropArr[k], "");
                    }
                }
            }
            foreach (IDS sizeIDS in sizeCNIDSs)
            {
                if (sizeIDS.Status == "Y")
                {
                    colrNames = colrNames + sizeIDS.SizePID + ":" + sizeIDS.SizeVID + ":" + sizeIDS.SizeName + ";";
                    valuedPropNames = valuedPropNames + sizeIDS.SizePID + ":" + sizeIDS.SizeVID + ";";
                }
                for (int k = 0; k < sysPropArr.Length; k++)
                {
                    if (sysPropArr[k].Contains(sizeIDS.SizePID))
                    {
                        sysProps = sysProps.Replace(sysPropArr[k] + ";", "");
                        sysProps = sysProps.Replace(sysPropArr[k], "");
                    }
                }
            }
            // This category gets one fixed extra property value in colrNames and valuedPropNames,
            // and below in each SKU's property string.
            if (cid == 50006993L)
            {
                colrNames += "20017:7661002:4-8岁;";
                valuedPropNames += "20017:7661002;";
            }

            i = 0;

          

            // The second pass over claimed colors keeps the same 21-color limit and builds the
            // four returned lists; every branch appends to all four at once, keeping them aligned
            // by index.
            foreach (IDS colrIDS in colrCNIDSs)
            {
                if (colrIDS.Status == "Y")
                {
                    if (i <= 20)
                    {
                        if (sizeCNIDSs.Count > 0)
                        {
                            foreach (IDS sizeIDS in sizeCNIDSs)
                            {
                                if (sizeIDS.Status == "Y")
                                {
                                    String skunid;
                                    String rest="0";
                                    // The outer id is StyleID + ColrID + SizeID, the same style,
                                    // color and size order UpdateSkuQuantity reads from SkunID.
                                    skunid= colrIDS.StyleID + colrIDS.ColrID + sizeIDS.SizeID;
                                    if (cid == 50006993L)
                                    {
                                         skuProps = skuProps + colrIDS.ColrPID + ":" + colrIDS.ColrVID + ";" + sizeIDS.SizePID + ":" + sizeIDS.SizeVID + ";20017:7661002,";
                                    }
                                    else
                                    {
                                        skuProps = skuProps + colrIDS.ColrPID + ":" + colrIDS.ColrVID + ";"
                                                     + sizeIDS.SizePID + ":" + sizeIDS.SizeVID + ",";
                                    }
                                    

                                    foreach (UmSkun umStyle in umStyles)
                                    {
                                        if (skunid == umStyle.SkunID)
                                        {
                                            // Quantity is Onhand minus the withheld quantity,
                                            // floored at zero: Onhand 5 with 2 withheld gives 3,
                                            // and with 7 withheld gives 0. A SKU with no stock row
                                            // keeps "0".
                                            int witholdQty = GetSkuWithholdQty(skunid);
                                            int onhand = int.Parse(umStyle.Onhand.ToString()) - witholdQty < 0 ? 0 : int.Parse(umStyle.Onhand.ToString()) - witholdQty;
                                            rest = onhand.ToString();
                                            break;
                                        }
                                    }
                                    skuQutys = skuQutys + rest  + ",";
                                    skuPrices = skuPrices + price + ",";
                                    outids = outids + skunid + ",";
                                }
                            }
                        }
                        else
                        {
                            String skunid;
                            string rest = "0";
                            // With no size slots, 50009032 builds the id from the style plus the
                            // slot's ColrID and SizeID, and uses Onhand as is, with nothing
                            // withheld.
                            if (cid == 50009032L)
                            {
                                skunid = style + colrIDS.ColrID + colrIDS.SizeID;
                                skuProps = skuProps + colrIDS.ColrPID + ":" + colrIDS.ColrVID + ",";
                                foreach (UmSkun umStyle in umStyles)
                                {
                                    if (skunid == umStyle.SkunID)
                                    {
                                        skunid = umStyle.SkunID;
                                        rest = umStyle.Onhand.ToString();
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Other categories match style + color against the first 13
                                // characters of SkunID. The first matching row supplies both the
                                // outer id and Onhand, so only that one size's stock counts; with
                                // no match the id stays style + color and the quantity stays "0".
                                skunid = style + colrIDS.ColrID;
                                skuProps = skuProps + colrIDS.ColrPID + ":" + colrIDS.ColrVID + ",";
                                foreach (UmSkun umStyle in umStyles)
                                {
                                    if (skunid == umStyle.SkunID.Substring(0,13))
                                    {
                                        skunid = umStyle.SkunID;
                                        rest = umStyle.Onhand.ToString();
                                        break;
                                    }
                                }
                            }  
                            skuQutys = skuQutys + rest + ",";
                            skuPrices = skuPrices + price + ",";
                            outids = outids + skunid + ",";
                        }
                        i++;
                    }
                }
            }

            // Only the single trailing separator is dropped; a list that is already empty stays
            // empty.
            if (colrNames.EndsWith(";"))
                colrNames = colrNames.Substring(0, colrNames.Length - 1);
            if (valuedPropNames.EndsWith(";"))
                valuedPropNames = valuedPropNames.Substring(0, valuedPropNames.Length - 1);
            if (skuQutys.EndsWith(","))
                skuQutys = skuQutys.Substring(0, skuQutys.Length - 1);
            if (skuPrices.EndsWith(","))
                skuPrices = skuPrices.Substring(0, skuPrices.Length - 1);
            if (outids.EndsWith(","))
                outids = outids.Substring(0, outids.Length - 1);
            if (skuProps.EndsWith(","))
                skuProps = skuProps.Substring(0, skuProps.Length - 1);


            // valuedPropNames is joined to sysProps with exactly one ";" between them; when
            // sysProps is empty the result starts with ";".
            if (sysProps.EndsWith(";"))
                sysProps = sysProps + valuedPropNames;
            else
                sysProps = sysProps + ";" + valuedPropNames;


            // Product properties come as "pid:vid" entries separated by ";", and empty entries are
            // skipped.
            string prop = UMPropertyBLL.Instance.GetProductProps(TBC2CSetting.UNION_MALL_ID, style);
            String[] props = prop.Split(';');
            foreach (String p in props)
            {
                String[] pr = p.Split(':');
                if (String.IsNullOrEmpty(p))
                {
                    continue;
                }
                // A property id not present is appended. When the id is present but its value is
                // not, every sysProps entry containing the id is replaced by the product's entry.
                // Both checks are substring tests on the whole string, so an id that occurs inside
                // a longer id or value counts as present.
                if (!sysProps.Contains(pr[0]))
                {
                    sysProps = sysProps + ";" + p;
                }
                else if (sysProps.Contains(pr[0]) && !sysProps.Contains(pr[1]))
                {
                    String[] sys = sysProps.Split(';');
                    foreach (String s in sys)
                    {
                        if (s.Contains(pr[0]))
                        {
                            sysProps = sysProps.Replace(s, p);
                        }
                    }
                }
            }

            String colors = colrNames;
            int gender = 0;
            int place = 0;
            // Outside 50009032, size names in colrNames get height/chest suffixes chosen by the
            // gender and place of the style's first 11 characters.
            if (cid != 50009032L)
            {
                if (!Tools.Instance.CheckStyleGender(style.Substring(0, 11)))
                    gender = 0;
                else
                    gender = 1;

                place = Tools.Instance.CheckStylePlace(style.Substring(0, 11));
                if (gender == 0)
                {
                    if (place == 30 || place == 40)
                    {
                        // Longer names are replaced first: "加加大码;" becomes "加加大码(...);", which no
                        // longer contains "加大码;", so each size gets exactly one suffix, and
                        // replacing "大码;" first would tag "加大码;" as well. Only names followed by
                        // ";" match, so if the last entry is a size, the stripped ";" leaves it
                        // plain.
                        colors = colors.Replace("加加大码;", "加加大码(180/94A);");
                        colors = colors.Replace("加大码;", "加大码(180/90A);");
                        colors = colors.Replace("加小码;", "加小码(160/70A);");
                        colors = colors.Replace("大码;", "大码(175/84A);");
                        colors = colors.Replace("中码;", "中码(170/80A);");
                        colors = colors.Replace("小码;", "小码(165/74A);");


                    }
                    else
                    {
                        colors = colors.Replace("加加大码;", "加加大码(180/112A);");
                        colors = colors.Replace("加大码;", "加大码(180/104A);");
                        colors = colors.Replace("加小码;", "加小码(160/84A);");
                        colors = colors.Replace("大码;", "大码(175/100A);");
                        colors = colors.Replace("中码;", "中码(170/96A);");
                        colors = colors.Replace("小码;", "小码(165/92A);");

                    }
                }
                else
                {
                    // For gender 1 the first table applies only when place is 30, while for gender
                    // 0 places 30 and 40 share it.
                    if (place == 30)
                    {
                        colors = colors.Replace("加加大码;", "加加大码(175/80A);");
                        colors = colors.Replace("加大码;", "加大码(170/74A);");
                        colors = colors.Replace("加小码;", "加小码(150/56A);");
                        colors = colors.Replace("大码;", "大码(165/68A);");
                        colors = colors.Replace("中码;", "中码(160/64A);");
                        colors = colors.Replace("小码;", "小码(155/58A);");


                    }
                    else
                    {
                        colors = colors.Replace("加加大码;", "加加大码(175/104A);");
                        colors = colors.Replace("加大码;", "加大码(170/100A);");
                        colors = colors.Replace("加小码;", "加小码(150/76A);");
                        colors = colors.Replace("大码;", "大码(165/92A);");
                        colors = colors.Replace("中码;", "中码(160/88A);");
                        colors = colors.Replace("小码;", "小码(155/84A);");

                    }
                }
                colrNames = colors;
            }
            else
            {
                // No gender or place lookup is made for 50009032; every "均码" gets " 123CM"
                // appended, whether or not a ";" follows.
                colors = colors.Replace("均码", "均码 123CM");
                colrNames = colors;
            }
            // The result holds only these four keys, all comma-joined lists aligned by index.
            IDictionary result = new Hashtable();
            result.Add("skuQutys", skuQutys);
            result.Add("skuPrices", skuPrices);
            result.Add("skuProps", skuProps);
            result.Add("outids", outids);
            return result;
        }

        /// <summary>
        /// Sends one SKU update for listing iid with quantity num, taking properties, price and
        /// outer id from the first SKU in skus whose OuterId differs from sku and whose Quantity is
        /// 0; if none qualifies, those fields go out empty. Returns true only when the call comes
        /// back without error. The error mails take the style from the first 11 characters of
        /// skus[0].OuterId.
        /// </summary>
        private bool LastSkuUpdate(long iid, string props, int num, string sku, List<Sku> skus, ref string errmsg)
        {
            // a counts successful calls and b counts mails sent; with a single call per run each
            // ends at 0 or 1, so b == 0 holds whenever it is checked.
            int a = 0;
            int b = 0;
            string tempprops = string.Empty;
            string tempprice = string.Empty;
            string tempouterid = string.Empty;

            foreach (Sku s in skus)
            {
                if (s.OuterId != sku && s.Quantity == 0)
                {
                    tempprops = s.Properties;
                    tempprice = s.Price;
                    tempouterid = s.OuterId;
                    break;
                }
            }

            ItemSkuUpdateRequest skuRequest = new ItemSkuUpdateRequest();
            skuRequest.NumIid = iid;
            skuRequest.OuterId = tempouterid;
            skuRequest.Quantity = num;
            skuRequest.Properties = tempprops;
            skuRequest.Price = tempprice;
            try
            {
                // This overload is also given the URL, the app key, and the secret and session
                // that TaobaoSetting reads for this mall id.
                ItemSkuUpdateResponse skuResponse = TaobaoClient.Instance.SyncClient.ItemSkuUpdateExecute(skuRequest, TBC2CSetting.UNION_MALL_NAME, TBC2CSetting.TOP_INTERFACE_URL, TBC2CSetting.APP_KEY, TaobaoSetting.GetSecretBySQL(TBC2CSetting.UNION_MALL_ID), TaobaoSetting.GetSessoinBySQL(TBC2CSetting.UNION_MALL_ID));

                if (skuResponse.IsError)
                {
                    
                    // Only sub-errors are recorded in errmsg; a failed response with a null
                    // SubErrMsg adds nothing here.
                    if (skuResponse.SubErrMsg != null && !errmsg.Contains(skuResponse.SubErrMsg))
                        errmsg = errmsg + skuResponse.SubErrMsg + " ";

                    if (b == 0 && ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        StringBuilder contentBuilder = new StringBuilder();
                        contentBuilder.AppendLine("<span>TBC2C 运行LastSkuUpdate时出错:");
                        contentBuilder.AppendLine("</br>");
                        contentBuilder.AppendLine("出错信息:" + skuResponse.SubErrMsg);
                        contentBuilder.AppendLine("</br>");
                        contentBuilder.AppendLine("详细参数: ");
                        contentBuilder.AppendLine("</br>");
                        contentBuilder.AppendLine("商品SKU= " + skus[0].OuterId.Substring(0,11));
                        contentBuilder.AppendLine("</br>");
                        contentBuilder.AppendLine("商品IID= " + skuRequest.NumIid);
                        contentBuilder.AppendLine("</br>");
                        // When the sub-error contains this message, the mail adds a tip: after
                        // SkuDel removes a SKU, the remaining SKUs of the style can add up to zero
                        // stock.
                        if (skuResponse.SubErrMsg.Contains("宝贝含有销售属性，不能直接修改商品数量"))
                        {
                            contentBuilder.AppendLine("TIPS: 运行SkuDel方法删除Skun后,该款式其他Skuns的总库存之和为0，上架数量不能少于0");
                            contentBuilder.AppendLine("</br>");
                        }
                        contentBuilder.AppendLine("操作人:" + System.Environment.UserName);
                        contentBuilder.AppendLine("</br>");
                        contentBuilder.AppendLine("操作机号:" + System.Environment.MachineName);
                        contentBuilder.AppendLine("</br>");
                        contentBuilder.AppendLine("</span>");
                        b++;
                        ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行LastSkuUpdate时出错", contentBuilder.ToString());
                    }
                }
                else
                {
                    a++;
                }

            }
            catch (Exception ex)
            {
                // An exception records its message, is mailed when SendEmailStat is "Y", and the
                // method returns false.
                if (!errmsg.Contains(ex.Message))
                    errmsg = errmsg + ex.Message + " ";
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder contentBuilder = new StringBuilder();
                    contentBuilder.AppendLine("<span>TBC2C 运行LastSkuUpdate时出错:");
                    contentBuilder.AppendLine("</br>");
                    contentBuilder.AppendLine("出错信息:" + ex.Message);
                    contentBuilder.AppendLine("</br>");
                    contentBuilder.AppendLine("详细参数: ");
                    contentBuilder.AppendLine("</br>");
                    contentBuilder.AppendLine("商品SKU= " + skus[0].OuterId.Substring(0, 11));
                    contentBuilder.AppendLine("</br>");
                    contentBuilder.AppendLine("商品IID= " + skuRequest.NumIid);
                    contentBuilder.AppendLine("</br>");
                    contentBuilder.AppendLine("操作人:" + System.Environment.UserName);
                    contentBuilder.AppendLine("</br>");
                    contentBuilder.AppendLine("操作机号:" + System.Environment.MachineName);
                    contentBuilder.AppendLine("</br>");
                    contentBuilder.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TBC2CSetting.UNION_MALL_ID, "C"), "TBC2C 运行LastSkuUpdate时出错", contentBuilder.ToString());
                }
                return false;
            }

            if (a > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Syncs the stock of one SKU code to every listing of its style. For a split style, the
        /// code is first mapped to the source or fake style and color. Each listing is then
        /// delisted, given a whole-style inventory update or given a single SKU quantity update,
        /// depending on its status, the Delisting flag and whether stock exists.
        /// </summary>
        public void UpdateSkuQuantity(string skunID, ref string errmsg)
        {
            bool ifDelSkun = false;
            // skunID needs at least 15 characters: style 0-10, color 11-12 and size 13-14, as the
            // Substring calls below read it.
            string skunID_local = skunID.Substring(0, 11);
            string fakeStyle = string.Empty;
            string sStyle = string.Empty;
            string tStyle = string.Empty;
            string lStyle = string.Empty;

            // Non-null for a split style; its colors list maps a split style and color to the
            // source or fake ones.
            IDictionary langDic = UMProductBLL.Instance.GetSplitStyleProperty(TBC2CSetting.UNION_MALL_ID, skunID_local);
            if (langDic != null)
            {
                fakeStyle = skunID_local;
                sStyle = (string)langDic["sourcestyle"];
                tStyle = ((string)langDic["fakestyle"]).Trim();
                List<SplitColr> splitColrs = (List<SplitColr>)langDic["colors"];
                foreach (SplitColr c in splitColrs)
                {
                    // For example, a code with color "03" and size "05" whose matching entry has
                    // an empty FakeStyle becomes SourceStyle + SourceColor + "05", otherwise
                    // FakeStyle + FakeColor + "05". Only the first matching entry is used, and
                    // with none, skunID stays unchanged.
                    if (c.SplitStyle == skunID.Substring(0, 11) && c.SplitColor == skunID.Substring(11, 2))
                    {
                        skunID = (string.IsNullOrEmpty(c.FakeStyle) ? c.SourceStyle : c.FakeStyle)
                            + (string.IsNullOrEmpty(c.FakeStyle) ? c.SourceColor : c.FakeColor) + skunID.Substring(13, 2);
                        break;
                    }
                }
            }
            else
            {
                sStyle = skunID_local;
            }

            lStyle = string.IsNullOrEmpty(tStyle) ? sStyle : tStyle;

            // The search uses the 11-character style of the incoming code, not the rewritten code.
            List<Item> items = GetSearchItem(skunID_local, ref errmsg, true);

            if (!string.IsNullOrEmpty(skunID_local) && items != null)
            {
                if (items.Count > 0)//商城有这件款,则更新
                {
                    foreach (Item item in items)
                    {
                        // From here, skunID_local holds the listing's OuterId, so this listing's
                        // stock reads, delisting and inventory updates use that id.
                        skunID_local = item.OuterId;
                        List<Sku> skus = item.Skus;
                        long iid = item.NumIid;
                        // A listing with the Delisting flag that is not in stock is delisted, and
                        // break stops the loop, so later listings from the same search are not
                        // processed.
                        if (UMProductBLL.Instance.GetStyle_Specialproperty(TBC2CSetting.UNION_MALL_ID, skunID_local, "Delisting") && item.ApproveStatus != "instock")
                        {
                            itemDelisting(item.NumIid, skunID_local, ref errmsg);
                            break;
                        }
                        else
                        {
                            string approve = item.ApproveStatus;
                            List<UmSkun> umStyles = UMProductBLL.Instance.GetStyleWSInvy(skunID_local, TBC2CSetting.UNION_MALL_ID, 3);
                            if (umStyles.Count > 0)
                            {
                                // A listing that is in stock, or has no SKUs, gets a whole-style
                                // inventory update through updateSkuInvy instead of a per-SKU one.
                                if ((approve == "instock" || item.Skus == null) || item.Skus.Count == 0)
                                {
                                    updateSkuInvy(skunID_local,ref errmsg);

                                }
                                else
                                {
                                    bool ifFound = false;

                                    // The match uses the possibly rewritten skunID, so a split
                                    // style updates the SKU under its source or fake code; the
                                    // row's TimeStamp is passed along with Onhand.
                                    foreach (UmSkun umStyle in umStyles)
                                    {
                                        if (umStyle.SkunID == skunID)
                                        {
                                            SkuQuantityUpdate(iid, skunID, umStyle.Onhand, umStyle.TimeStamp, ref errmsg, 1);
                                            ifFound = true;
                                            break;
                                        }
                                    }

                                    // A SKU with no stock row is set to quantity 0, with an empty
                                    // Guid as the timestamp.
                                    if (!ifFound)
                                    {
                                        SkuQuantityUpdate(iid, skunID, 0, Guid.Empty, ref errmsg, 1);
                                    }
                                }
                            }
                            else
                            {
                                // An empty stock read is repeated after 5 seconds; only an onsale
                                // listing whose second read is also empty is delisted, and
                                // listings in any other state are left alone.
                                System.Threading.Thread.Sleep(5000);
                                umStyles = UMProductBLL.Instance.GetStyleWSInvy(skunID_local, TBC2CSetting.UNION_MALL_ID, 3);
                                if (approve == "onsale" && umStyles.Count == 0)
                                {
                                    Log("延迟5秒后,连续2次获取库存均为0,所以执行下架操作");
                                    itemDelisting(iid, skunID_local, ref errmsg);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When the style has stock but no listing yet, an "UpdateOnhand" job for the
                    // style is queued through InsertUnexeh instead of an update now.
                    List<UmSkun> umStyles = UMProductBLL.Instance.GetStyleWSInvy(skunID_local, TBC2CSetting.UNION_MALL_ID, 3);

                    if (umStyles.Count() > 0)
                    {
                        Tools.Instance.InsertUnexeh(TBC2CSetting.UNION_MALL_ID, "Product", "UpdateOnhand", skunID_local.Substring(0, 11));
                    }
                }

                if (ifDelSkun)
                {
                    SkuImageUpdate(skunID_local, ref errmsg);
                }
            }
            else
            {
                // Reached when the style is empty or the search returned null; this case is only
                // logged, with no mail and no addition to errmsg here.
                Log(skunID_local + "在" + TBC2CSetting.UNION_MALL_NAME + "更新库存Error,在商城找不到款式", "");
            }
        }
    }
}
