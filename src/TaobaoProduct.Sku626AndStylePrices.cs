/*
 * Reconciles an existing Taobao listing's colour and size SKUs with the ERP stock of its style,
 * then pushes one full item update. AddSkuInExistsItem626 first marks the category's colour and
 * size value slots that the listing already uses ("U"). It then lets each ERP colour and size
 * claim a free or used slot ("Y") and deletes listing SKUs still tied to unclaimed "U" slots,
 * adding a replacement first when the last one would go. Next it rebuilds props, custom value
 * names and the parallel SKU lists, sends ItemUpdate, and on success re-uploads colour images and
 * logs stock. The other methods export listing prices to a table, strip configured properties from
 * a style's listings, and set every SKU of an item to zero stock. Errors mostly go to Log or to
 * mails sent through ErrSendMail.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using Tiger.Common;
using UnionMallEntity;
using UnionMallBll;
using Top.Api.Util;
using System.Data.SqlClient;
using System.Collections;

/// <summary>
///商品处理
/// </summary>
namespace UnionMallSync
{
    public partial class TaobaoProduct:Handler,ISyncProduct
    {
        /// <summary>
        /// 淘宝款式添加更新规则有问题  626版
        /// </summary>
        /// <param name="IID"></param>
        /// <param name="errmsg"></param>
        public void AddSkuInExistsItem626(long IID, ref string errmsg)
        {
             // Loads the live listing. Every later step reads its props, SKUs, prop images and
             // codes, and a null result is logged with level F and ends the method before anything
             // is changed.
             Top.Api.Domain.Item ITEM = GetItem(IID, ref errmsg);

            //取款式属性
            if (ITEM == null) { Log("该款式已经在淘宝删除，请重新上款", "F"); return; }
            // strProps is rewritten below: original colour and size entries are removed, the
            // claimed pairs are appended and database properties are merged in, and the result is
            // sent as the item's props.
            string strProps = ITEM.Props; //商品属性
            string strTitle = ITEM.Title; //商品标题
            string strPrice = ITEM.Price; //商品价格
            // These comma-joined lists are built in one loop in the same order, so position n in
            // each describes the same new SKU (property string, stock, price, outer code).
            string strInventoryAll = string.Empty; //所有SKU库存
            string prcieAll = string.Empty; //所有SKU价格
            string skuOuterIDS = string.Empty; //所有SKU属性串
            string strInputStr = ITEM.InputStr; //商品别名
            string strOuterId = ITEM.OuterId; //商品编号
            string inputPids = ITEM.InputPids; //要设置的自定义属性Pid
            string inputStrAll = string.Empty; //自定义串
            string inputValues = string.Empty; //要设置的自定义属性pidvid

            // Kept from the original props, so the removal loops below test the listing's original
            // entries even while strProps is being edited.
            string[] strPropList = strProps.Split(';');
            string IIDs = string.Empty; //所有SKU商家编码
            string strDesc = ITEM.Desc; //商品描述
            var cid = ITEM.Cid;
            //==============================================================================
            //判断该款式是否是童装

            string brand = UMProductBLL.Instance.GetStyleBrand(ITEM.OuterId);
            //==============================================================================

            List<Top.Api.Domain.Sku> tmallskus1 = ITEM.Skus ?? new List<Top.Api.Domain.Sku>();  

            // The delete scan below walks the listing SKUs in this CmpClassName order.
            tmallskus1.Sort(new CmpClassName());  

            // Captured before the update. After a successful ItemUpdate, every image in this list
            // is deleted by id and colour images are uploaded again.
            List<Top.Api.Domain.PropImg> tmallpropimg = ITEM.PropImgs; 

            // ERP rows for this style code. They supply SkunID, ColorID, SizeID, StyleID and
            // Onhand for slot claiming, stock quantities and the final inventory log.
            List<UmSkun> erpskus = UMProductBLL.Instance.GetStyleWSInvy626(ITEM.OuterId, TaobaoSetting.UNION_MALL_ID);  //得到这个款号 的 所有SKUERP  数量

            //得到正常状态的  该品目下的所有颜色
            List<IDS> colrIDS = normalColrIDS(ITEM.Cid.ToString());
            //得到正常状态的  该品目下的所有尺寸
            List<IDS> sizeIDS = normalSizeIDS(ITEM.Cid.ToString());
            // Marks the slots the listing already uses as "U". The test is a substring test: a
            // slot with PID "12" and VID "5" also matches the entry "123:456", because both texts
            // occur in it.
            foreach (string ss in strPropList)
            {
                foreach (IDS ids in colrIDS)
                {
                    if (ss.Contains(ids.ColrPID) && ss.Contains(ids.ColrVID))
                    {
                        ids.Status = "U";
                        // Each property entry marks at most one colour slot and at most one size
                        // slot.
                        break;
                    }
                }
                foreach (IDS ids in sizeIDS)
                {
                    if (ss.Contains(ids.SizePID) && ss.Contains(ids.SizeVID))
                    {
                        ids.Status = "U";
                        break;
                    }
                }
            }
            // The claim loops below always take the first slot with status N or U, so this
            // StatusSort order decides which slot each ERP colour receives.
            colrIDS.Sort(new StatusSort());

            // Normally one ERP row per colour. For category 50009032 every ERP SKU is treated as
            // its own colour, so each colour+size pair takes a colour slot of its own.
            List<UmSkun> ERPskunColr = UMProductBLL.Instance.GetStyleColr(erpskus);
            if (cid == 50009032) //如果品目为袜类 那么颜色用SKU码中全部编码
            {
                ERPskunColr = erpskus;
            }
            // The onhandSort order is the order in which ERP colours claim slots. When the slots
            // run out, the colours that come later get none.
            ERPskunColr.Sort(new onhandSort());
            //1先处理颜色
            foreach (UmSkun erpsku in ERPskunColr)
            {
                //如果品目为袜类 那么颜色用SKU码中全部编码
                if (cid == 50009032)
                {
                    // In category 50009032 a colour counts as already placed only when both ColrID
                    // and SizeID match a slot.
                    bool isExitsColr = false;
                    foreach (IDS ids in colrIDS)
                    {
                        if (ids.ColrID == erpsku.ColorID && ids.SizeID == erpsku.SizeID)
                        {
                            isExitsColr = true;
                        }
                    }
                    if (!isExitsColr)
                    {
                        foreach (IDS ids in colrIDS)
                        {
                            // A "U" slot can be claimed too. Its old listing value is then
                            // overwritten and becomes "Y", so SKUs built on that value are no
                            // longer scheduled for deletion.
                            if (ids.Status == "N" || ids.Status == "U")
                            {
                                ids.ColrID = erpsku.ColorID;
                                // The name joins colour and size names, for example colour "A" and
                                // size "B" give "AB".
                                ids.ColrName = erpsku.ColorName + erpsku.SizeName;

                                ids.Status = "Y";
                                ids.StyleID = erpsku.StyleID;
                                ids.SizeID = erpsku.SizeID;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    bool isExitsColr = false;
                    foreach (IDS ids in colrIDS)
                    {
                        if (ids.ColrID == erpsku.ColorID)
                        {
                            isExitsColr = true;
                        }
                    }
                    if (!isExitsColr)
                    {
                        foreach (IDS ids in colrIDS)
                        {
                            if (ids.Status == "N" || ids.Status == "U")
                            {
                                ids.ColrID = erpsku.ColorID;
                                ids.ColrName = erpsku.ColorName;
                                ids.Status = "Y";
                                ids.StyleID = erpsku.StyleID;
                                break;
                            }
                        }
                    }
                }
            }

            // This is the same list object as erpskus, so sorting it also reorders erpskus. The
            // later first-match lookups over erpskus therefore see sizeSort order.
            List<UmSkun> ERPskunSize = erpskus;
            //2处理尺寸
            ERPskunSize.Sort(new sizeSort());
            foreach (UmSkun erpsku in ERPskunSize)
            {
                // Repeats the colour claim for every ERP SKU, so colours missed above still get a
                // slot. Slots claimed here get no StyleID.
                bool isExitsColr = false;
                bool isExitsSize2 = false;
                foreach (IDS ids in colrIDS)
                {
                    if (ids.ColrID == erpsku.ColorID)
                    {
                        isExitsColr = true;
                    }
                }
                if (!isExitsColr)
                {
                    foreach (IDS ids in colrIDS)
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.ColrID = erpsku.ColorID;
                            ids.ColrName = erpsku.ColorName;
                            ids.Status = "Y";
                            break;
                        }
                    }
                }               
                foreach (IDS ids in sizeIDS)
                {
                    // A slot matches by SizeID, or when getSizeId maps the slot's name to the ERP
                    // SizeID. A matching slot that is already "Y" is only recorded as found, so
                    // several ERP SKUs with the same size share one slot.
                    if ((ids.SizeID == erpsku.SizeID || Tools.Instance.getSizeId(strOuterId, ids.SizeName) == erpsku.SizeID))
                    {
                        if (ids.Status == "N" || ids.Status == "U")
                        {
                            ids.SizeID = erpsku.SizeID;
                            ids.SizeName = erpsku.SizeName;
                            ids.Status = "Y";
                            isExitsSize2 = true;
                            break;
                        }
                        isExitsSize2 = true;
                        break;
                    }
                }
                // Reached only when no slot matched the ERP size by id or mapped name.
                if (!isExitsSize2)
                {
                    // For the KID brand, except in the listed categories, a second try matches the
                    // slot name against the first three characters of the ERP size name.
                    // ERP size names shorter than three characters are compared whole.
                    if (brand == "KID"&&ITEM.Cid!=50024824&&ITEM.Cid!=50006584&&ITEM.Cid!=50006993&&ITEM.Cid!=50006217)//KID尺寸要绕行处理
                    {

                        foreach (IDS ids in sizeIDS)
                        {
                            if (ids.SizeName==(erpsku.SizeName.Length >= 3 ? erpsku.SizeName.Substring(0,3) : erpsku.SizeName))
                            {
                                if (ids.Status == "N" || ids.Status == "U")
                                {
                                    ids.SizeID = erpsku.SizeID;
                                    ids.SizeName = erpsku.SizeName;
                                    ids.Status = "Y";
                                    isExitsSize2 = true;
                                    break;
                                }
                            }
                        }

                    }
                    // The last fallback ignores names and takes the first N/U slot. If none is
                    // left, this ERP size gets no slot and produces no SKU.
                    if (!isExitsSize2)
                    {
                        foreach (IDS ids in sizeIDS)
                        {
                            if (ids.Status == "N" || ids.Status == "U")
                            {
                                ids.SizeID = erpsku.SizeID;
                                ids.SizeName = erpsku.SizeName;
                                ids.Status = "Y";
                                break;
                            }
                        }
                    }
                }
            }
            //得到要新增的skusIID。

            ArrayList skusIIDS = new ArrayList(); //需要添加Iid
            // Collects listing property strings to delete: each combination that includes a colour
            // or size slot still in "U" state, that is, a value the listing had and no ERP value
            // claimed.
            foreach (IDS ids in colrIDS)
            {
                if (ids.Status == "U")
                {
                    if (sizeIDS.Count != 0)
                    {
                        foreach (IDS sids in sizeIDS)
                        {
                            // Example: a "U" colour with sizes S1 "Y", S2 "U" and S3 "N" yields
                            // two strings. A pair of two "U" slots is added by both loops, so it
                            // appears twice.
                            if (sids.Status == "Y" || sids.Status == "U")
                                skusIIDS.Add(ids.ColrPID + ":" + ids.ColrVID + ";" + sids.SizePID + ":" + sids.SizeVID);
                        }
                    }
                }
            }
            foreach (IDS ids in sizeIDS)
            {
                if (ids.Status == "U")
                {
                    foreach (IDS colrIDSs in colrIDS)
                    {
                        if (colrIDSs.Status == "Y" || colrIDSs.Status == "U")
                            skusIIDS.Add(colrIDSs.ColrPID + ":" + colrIDSs.ColrVID + ";" + ids.SizePID + ":" + ids.SizeVID);
                    }
                }
            }
            // For these three categories, when there are no size slots, a listing SKU is a bare
            // colour pair, so colour-only strings are scheduled.
            if (sizeIDS.Count == 0 && (cid == 50009032 || cid == 50007003 || cid == 50009047))
            {
                foreach (IDS ids in colrIDS)
                {
                    if (ids.Status == "U")
                    {
                        skusIIDS.Add(ids.ColrPID + ":" + ids.ColrVID);
                    }
                }
            }
            //1添加更改库存和Props
            if (tmallskus1.Count > 0)
            {
                // skuOK records whether the replacement SKU was added, so it is added at most
                // once.
                bool skuOK = false; ; //添加skuiid成功
                // Counts the listing SKUs still allowed to be deleted. At 1, the next delete would
                // empty the listing, so a replacement SKU is added first, and at 0 the scan stops.
                int maxDel = tmallskus1.Count; //需要删除的头条个数
                for (int i = 0; i < skusIIDS.Count; i++)
                {
                    if (maxDel == 0)
                    {
                        break;
                    }
                    string pids = skusIIDS[i].ToString();
                    // The Del field is reset before each wanted string is scanned.
                    Del = 0;
                    for (int k = 0; k < tmallskus1.Count; k++)
                    {
                        // This is exact string equality with the listing SKU's Properties, so the
                        // built string must use the same "colour;size" order and format.
                        if (tmallskus1[k].Properties == pids)
                        {
                            string Prop = tmallskus1[k].Properties; //获取Skustring
                            long Quantity = tmallskus1[k].Quantity; //获取Skustring
                            string OuterId = tmallskus1[k].OuterId; //获取Skustring
                            //单款第一个SKU作为添加Props的入口
                            if (maxDel == 1 && skuOK == false)
                            {
                                // Only these cases get a replacement SKU. For other items the last
                                // matching SKU is deleted without one.
                                if ((brand == "KID") || cid == 50009032 || cid == 50007003 || cid == 50009047) //袜类 童袜和童鞋可以单独添加SKU
                                {
                                    foreach (IDS colrids in colrIDS)
                                    {
                                        string skuOuterID = null;
                                        long inventoryCnt = 0;
                                        string inputPidValue = null;
                                        // Only "Y" colours are tried. For any other status,
                                        // inputPidValue stays null and SkuAdd is skipped.
                                        if (colrids.Status == "Y")
                                        {
                                            //如果有尺寸 
                                            if (sizeIDS.Count > 0)
                                            {
                                                //每行循环尺寸
                                                foreach (IDS sids in sizeIDS)
                                                {
                                                    if (sids.Status == "Y") //如果是新状态的
                                                    {
                                                        // The ERP SKU code is StyleID + ColrID + SizeID,
                                                        // looked up by exact equality with SkunID.
                                                        skuOuterID = colrids.StyleID + colrids.ColrID + sids.SizeID;
                                                        inputPidValue = colrids.ColrPID + ":" + colrids.ColrVID + ";" + sids.SizePID + ":" + sids.SizeVID;
                                                        //从这款式 好几组库存里循环 找到这个sku的信息
                                                        foreach (UmSkun erpsku in erpskus)
                                                        {
                                                            if (skuOuterID == erpsku.SkunID)//绑定的sku对应的ERPSKU能Onhand
                                                            {
                                                                inventoryCnt = erpsku.Onhand;
                                                                break;
                                                            }
                                                        }
                                                        // Stops at the first "Y" size with non-zero stock.
                                                        // If every size has zero stock, the last "Y" size's
                                                        // values remain and are added with quantity 0.
                                                        if (inventoryCnt != 0)
                                                            break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Without size slots, OuterId + ColrID is compared
                                                // with the first 13 characters of each ERP code and
                                                // then replaced by the full code. A colour with no
                                                // stock found is skipped.
                                                skuOuterID = ITEM.OuterId + colrids.ColrID;
                                                inputPidValue = colrids.ColrPID + ":" + colrids.ColrVID;
                                                foreach (UmSkun erpsku in erpskus)
                                                {
                                                    if (skuOuterID == erpsku.SkunID.Substring(0, 13))//绑定的sku对应的ERPSKU能Onhand
                                                    {
                                                        skuOuterID = erpsku.SkunID;
                                                        inventoryCnt = erpsku.Onhand;
                                                        break;
                                                    }
                                                }
                                                if (inventoryCnt == 0)
                                                    continue;
                                            }
                                        }
                                        if (inputPidValue != null)
                                        {
                                            // The new SKU uses the listing price and the ERP
                                            // on-hand quantity.
                                            skuOK = SkuAdd(IID, inputPidValue, strPrice, inventoryCnt, skuOuterID, ref errmsg);
                                        }
                                        // The first successful add ends the colour loop. If every
                                        // add fails, skuOK stays false and the delete below still
                                        // runs.
                                        if (skuOK)
                                            break;
                                    }
                                }
                            }

                            bool delok = false;
                            // On a failed delete the scan gives up on this listing SKU; on success
                            // maxDel drops by one. Either way the scan moves on to the next wanted
                            // property string.
                            delok = SkuDel(ITEM.NumIid, Prop, Convert.ToInt32(Quantity) + 1, OuterId, ref tmallskus1, ref errmsg);
                            if (!delok) break;
                            else
                            {
                                maxDel--;
                                break;
                            }
                        }
                    }
                }
            }

            //============组商品属性参数===============================================

            //更改商品属性==========================
            int num = 0;
            // num counts "Y" colours only, and num <= 20 lets up to 21 of them into the custom
            // values and props.
            foreach (IDS ids in colrIDS)
            {
                if (ids.Status == "Y")
                {
                    if (num <= 20)
                    {
                        // Custom value entries take the form "PID:VID:ColrID  ColrName;", with two
                        // spaces between the colour id and the name.
                        inputStrAll += ids.ColrPID + ":" + ids.ColrVID + ":" + ids.ColrID + "  " + ids.ColrName + ";"; //自定义串
                        inputValues += ids.ColrPID + ":" + ids.ColrVID + ";";
                    }
                    num++;

                }
                // Runs for every colour slot whatever its status. Any original entry containing
                // the slot's PID is removed, first with its trailing ";" and then bare for the
                // last entry, so the claimed pairs appended later replace all old colour entries.
                for (int ss = 0; ss < strPropList.Length; ss++)
                {
                    if (strPropList[ss].Contains(ids.ColrPID))
                    {
                        strProps = strProps.Replace(strPropList[ss] + ";", "");
                        strProps = strProps.Replace(strPropList[ss], "");
                    }

                }
            }
            // Size slots have no 21-entry cap. As with colours, every original entry containing a
            // size PID is removed.
            foreach (IDS idss in sizeIDS)
            {
                if (idss.Status == "Y")
                {
                    inputStrAll += idss.SizePID + ":" + idss.SizeVID + ":" + idss.SizeName + ";";  //自定义串
                    inputValues += idss.SizePID + ":" + idss.SizeVID + ";";
                }
                for (int ss = 0; ss < strPropList.Length; ss++)
                {
                    if (strPropList[ss].Contains(idss.SizePID))
                    {
                        strProps = strProps.Replace(strPropList[ss] + ";", "");
                        strProps = strProps.Replace(strPropList[ss], "");
                    }

                }
            }


            //====================组库存-----组SKUString参数===============================
            num = 0;
            // Uses the same 21-colour cap and the same order as the custom values above, so each
            // SKU's colour pair is also present in the props.
            foreach (IDS ids in colrIDS)
            {
                if (ids.Status == "Y")
                {
                    if (num <= 20)//最多20个SKU的写入
                    {
                        if (sizeIDS.Count > 0)
                        {
                            foreach (IDS idss in sizeIDS)
                            {
                                if (idss.Status == "Y")
                                {
                                    // If no ERP row has this exact code, the SKU is sent with
                                    // stock "0".
                                    var skuOuterID = ids.StyleID + ids.ColrID + idss.SizeID;

                                    skuOuterIDS += ids.ColrPID + ":" + ids.ColrVID + ";" + idss.SizePID + ":" + idss.SizeVID + ","; //组sku属性串
                                    var qty = "0"; //组sku库存数量
                                    foreach (UmSkun erpsku in erpskus)
                                    {
                                        if (skuOuterID == erpsku.SkunID)
                                        {
                                            qty = erpsku.Onhand.ToString();
                                            break;
                                        }
                                    }
                                    strInventoryAll += qty + ",";
                                    // Every SKU gets the listing's single price.
                                    prcieAll += strPrice + ",";
                                    IIDs += skuOuterID + ",";
                                }
                            }
                        }
                        else
                        {
                            var skuOuterID = string.Empty;
                            var qty = "0";
                            // Category 50009032 builds the code from OuterId, ColrID and SizeID
                            // with an exact match, and the property string carries only the colour
                            // pair.
                            if (cid == 50009032) //袜类 全编码处理
                            {
                                skuOuterID = ITEM.OuterId + ids.ColrID + ids.SizeID;

                                skuOuterIDS += ids.ColrPID + ":" + ids.ColrVID + ","; //组sku属性串
                                foreach (UmSkun erpsku in erpskus)
                                {
                                    if (skuOuterID == erpsku.SkunID)
                                    {
                                        skuOuterID = erpsku.SkunID;
                                        qty = erpsku.Onhand.ToString();
                                        break;
                                    }
                                }                               
                            }
                            else
                            {
                                skuOuterID = ITEM.OuterId + ids.ColrID;

                                skuOuterIDS += ids.ColrPID + ":" + ids.ColrVID + ","; //组sku属性串
                                foreach (UmSkun erpsku in erpskus)
                                {
                                    // Only the first 13 characters of each ERP code are compared,
                                    // and the first match supplies the full code and its stock.
                                    if (skuOuterID == erpsku.SkunID.Substring(0, 13))
                                    {
                                        skuOuterID = erpsku.SkunID;
                                        qty = erpsku.Onhand.ToString();
                                        break;
                                    }
                                }
                            }
                            strInventoryAll += qty + ",";
                            prcieAll += strPrice + ",";
                            IIDs += skuOuterID + ",";
                        }
                    }
                    num++;
                }
            }

            // Strips the trailing separator left by each append loop.
            if (inputStrAll.EndsWith(";")) inputStrAll = inputStrAll.Substring(0, inputStrAll.Length - 1);
            if (inputValues.EndsWith(";")) inputValues = inputValues.Substring(0, inputValues.Length - 1);
            if (strInventoryAll.EndsWith(",")) strInventoryAll = strInventoryAll.Substring(0, strInventoryAll.Length - 1);
            if (prcieAll.EndsWith(",")) prcieAll = prcieAll.Substring(0, prcieAll.Length - 1);
            if (IIDs.EndsWith(",")) IIDs = IIDs.Substring(0, IIDs.Length - 1);
            if (skuOuterIDS.EndsWith(",")) skuOuterIDS = skuOuterIDS.Substring(0, skuOuterIDS.Length - 1);

            // Appends the claimed pairs with exactly one ";" between them and the remaining
            // original props.
            if (strProps.EndsWith(";")) strProps += inputValues;
            else
                strProps += ";" + inputValues;

            //组对应值串  组增加属性
            string addProps = UMPropertyBLL.Instance.GetProductProps(TaobaoSetting.UNION_MALL_ID, ITEM.OuterId);  //查找数据库 找出需要增加的属性串
            string[] productProps = addProps.Split(';');  //特性串以分号区分特性id
            foreach (string properties in productProps)
            {
                // propInput[0] is the property id and propInput[1] its value. An absent id is
                // appended. If the id is present but the value text is not, each entry containing
                // the id is replaced by the whole "pid:vid". If both are present, nothing changes.
                string[] propInput = properties.Split(':');
                if (String.IsNullOrEmpty(properties)) continue;
                if (!strProps.Contains(propInput[0]))
                {
                    strProps += ";" + properties;
                }
                else if (strProps.Contains(propInput[0]) && !strProps.Contains(propInput[1]))
                {
                    string[] strOriginalPropList = strProps.Split(';');
                    foreach (string strOriginal in strOriginalPropList)
                    {
                        if (strOriginal.Contains(propInput[0]))
                        {
                            strProps = strProps.Replace(strOriginal, properties);
                        }
                    }
                }
            }
            string[] Propertylist = strProps.Split(';');  //特性串以分号区分特性id
            // More than 38 entries aborts the method before ItemUpdate. Any SKU adds and deletes
            // made above have already been sent by then.
            if (Propertylist.Length > 38)
            {
                errmsg = "商品属性超过38个，未能更新商品:" + strOuterId;
                Log(errmsg, "F");
                return;
            }

            //==============
            string CustumInputStr = inputStrAll;

            if (cid != 50009032)
            {
                // Adds a trailing ";" so the last size label also matches the "label;" patterns
                // below. It is stripped again after the replacements.
                CustumInputStr += ";";
                var intGender = 0;
                // Gender and place are looked up from the first 11 characters of the outer code.
                if (Tools.Instance.CheckStyleGender(ITEM.OuterId.Substring(0, 11))) intGender = 1; else intGender = 0;
                int ing = Tools.Instance.CheckStylePlace(ITEM.OuterId.Substring(0, 11));
                if (intGender == 0)
                {
                    // Longer labels are replaced before the shorter labels they end with. Once
                    // "加大码;" becomes "加大码(…);", the later "大码;" pattern can no longer hit inside
                    // it.
                    if (ing == 30 || ing == 40)
                    {
                        CustumInputStr = CustumInputStr.Replace("加加大码;", "加加大码(180/94A);");
                        CustumInputStr = CustumInputStr.Replace("加大码;", "加大码(180/90A);");
                        CustumInputStr = CustumInputStr.Replace("加小码;", "加小码(160/70A);");
                        CustumInputStr = CustumInputStr.Replace("大码;", "大码(175/84A);");
                        CustumInputStr = CustumInputStr.Replace("中码;", "中码(170/80A);");
                        CustumInputStr = CustumInputStr.Replace("小码;", "小码(165/74A);");
                    }
                    else
                    {
                        CustumInputStr = CustumInputStr.Replace("加加大码;", "加加大码(180/112A);");
                        CustumInputStr = CustumInputStr.Replace("加大码;", "加大码(180/104A);");
                        CustumInputStr = CustumInputStr.Replace("加小码;", "加小码(160/84A);");
                        CustumInputStr = CustumInputStr.Replace("大码;", "大码(175/100A);");
                        CustumInputStr = CustumInputStr.Replace("中码;", "中码(170/96A);");
                        CustumInputStr = CustumInputStr.Replace("小码;", "小码(165/92A);");
                    }
                }
                else
                {
                    if (ing == 30)
                    {
                        CustumInputStr = CustumInputStr.Replace("加加大码;", "加加大码(175/80A);");
                        CustumInputStr = CustumInputStr.Replace("加大码;", "加大码(170/74A);");
                        CustumInputStr = CustumInputStr.Replace("加小码;", "加小码(150/56A);");
                        CustumInputStr = CustumInputStr.Replace("大码;", "大码(165/68A);");
                        CustumInputStr = CustumInputStr.Replace("中码;", "中码(160/64A);");
                        CustumInputStr = CustumInputStr.Replace("小码;", "小码(155/58A);");
                    }
                    else
                    {
                        CustumInputStr = CustumInputStr.Replace("加加大码;", "加加大码(175/104A);");
                        CustumInputStr = CustumInputStr.Replace("加大码;", "加大码(170/100A);");
                        CustumInputStr = CustumInputStr.Replace("加小码;", "加小码(150/76A);");
                        CustumInputStr = CustumInputStr.Replace("大码;", "大码(165/92A);");
                        CustumInputStr = CustumInputStr.Replace("中码;", "中码(160/88A);");
                        CustumInputStr = CustumInputStr.Replace("小码;", "小码(155/84A);");
                    }
                }
                // Removes the ";" that was added before the replacements.
                inputStrAll = CustumInputStr.Substring(0, CustumInputStr.Length - 1);
            }
            else
            {
                // Sock category: the one-size label gets " 123CM" appended. It is not wrapped in
                // ";" because no trailing separator was added in this branch.
                CustumInputStr = CustumInputStr.Replace("均码", "均码 123CM"); //袜类处理 把均码改成123CM
                inputStrAll = CustumInputStr;
            }
            //商品更新
            bool res = ItemUpdate(ITEM.NumIid, strOuterId, strTitle, strPrice, strInventoryAll, prcieAll, skuOuterIDS,
                strProps, strInputStr, inputPids, inputStrAll, IIDs, strDesc, ref errmsg, "");

            // Images and the inventory log are only touched when ItemUpdate succeeds.
            if (res)
            {


                //删除所有商品图片 然后再分色调接口 重新添加。
                if (tmallpropimg.Count > 0)
                {
                    // Deletes every prop image the listing had before the update, each by its id.
                    for (int i = 0; i < tmallpropimg.Count; i++)
                    {
                        SkuImageDel(IID, tmallpropimg[i].Id, ref errmsg);
                    }
                }						 
				// Uploads one image per "Y" colour, with the same 21-colour cap as the props,
				// keyed by StyleID and ColrID.
				if( cid!=50009032)
				{
					//添加图片
					num=0;
					foreach (IDS ids in colrIDS)
					{
						if (ids.Status == "Y")
						{
							if (num <= 20)
							{
								SkuImageUpload(ITEM.NumIid, ids.StyleID, ids.ColrID,
									ids.ColrPID + ":" + ids.ColrVID, ref errmsg);
							}
							 num++;
						}					
					}
				}
				else if(cid ==50009032&&inputStrAll.Contains("均码"))
				{
					//添加图片
					num=0;
					// Reached for category 50009032 only when the custom values contain the
					// one-size label. The text "均码 123CM" still contains it.
					foreach (IDS ids in colrIDS)
					{
						if (ids.Status == "Y")
						{
							if (num <= 20)
							{
								SkuImageUpload(ITEM.NumIid, ids.StyleID, ids.ColrID,
									ids.ColrPID + ":" + ids.ColrVID, ref errmsg);
							}
							 num++;
						}					
					}
				}

                // Logs every ERP row of the style with flag "Y", its TimeStamp and its Onhand as
                // an int.
                foreach (UmSkun erpsku in erpskus)
                {
                    UMProductBLL.Instance.SaveInvyLog(TaobaoSetting.UNION_MALL_CHANNELID, erpsku.SkunID, erpsku.TimeStamp, int.Parse(erpsku.Onhand.ToString()), "Y", "");
                }
            }
            //============结束===============================================
        }

        //导出淘宝活动价
        public void downloadallstyleprice(string typeid)
        {
            string strErrMsg = string.Empty;
            string Itemnumber = "";
            string ItemPrice = "";
            // A parameterised insert into dbo.tbonsale of style code, the given type id and a
            // price.
            string sql_value = @"INSERT dbo.tbonsale( styleid, type, property )VALUES  ( @styleid,@type,@property)";
            string connectionString = Tools.tiger13eshopconn;

            // Fetches the items of every approve status.
            List<Top.Api.Domain.Item> product2 = GetItemsNew(UnionMallSync.tmallsync.Approve_Status.ALL, ref strErrMsg);
            foreach (Top.Api.Domain.Item product111 in product2)
            {
                // Only items whose outer code is exactly 11 characters are exported.
                if (product111.OuterId.Length != 11) continue;
                // One row is inserted per search result, but each row uses the outer item's code
                // and price. A code matched by n results therefore inserts n identical rows.
                List<Top.Api.Domain.Item> product1 = GetSearchItem(product111.OuterId, ref strErrMsg, true);
                foreach (Top.Api.Domain.Item product in product1)
                {
                    Itemnumber = product111.OuterId;
                    ItemPrice = product111.Price;
                    // Null code, type or price values are stored as empty strings.
                    DBClient.NonQuery(sql_value, new SqlParameter[] {
                        new SqlParameter("@styleid", Itemnumber ?? string.Empty),
                        new SqlParameter("@type", typeid ?? string.Empty),
                        new SqlParameter("@property", ItemPrice ?? string.Empty) }, connectionString);
                }
            }
        }
        //批量删除淘宝属性
        public void DelPropertys(string styleID)
        {
            try
            {
                // Finds the style's listings. Error text from the search goes into the Errmsg
                // field.
                List<Top.Api.Domain.Item> modifyUpLogList = GetSearchItem(styleID, ref this.Errmsg, true);

                if (!String.IsNullOrEmpty(styleID) && modifyUpLogList != null)
                {
                    foreach (Top.Api.Domain.Item item in modifyUpLogList)
                    {
                        // Rows give the property id (umppid) and value id (umopid) to remove for
                        // this category.
                        var dataResult = UMProductBLL.Instance.GetDeletePropertysBytaobao(item.Cid.ToString());
                        string props = item.Props;
                        string new_props = item.Props;
                        foreach (DataRow row in dataResult.Tables[0].Rows)
                        {
                            string ppid = row["umppid"].ToString(); //这款要删除的属性ID
                            string pvid = row["umopid"].ToString();

                            // Only the form "pid:vid;" is matched, so a pair standing last in
                            // props with no trailing ";" is left in place.
                            if (new_props.Contains(ppid + ":" + pvid + ";"))
                            {
                                new_props = new_props.Replace(ppid + ":" + pvid + ";", "");
                            }
                        }
                        // An update is sent only when some pair was removed, and it carries just
                        // NumIid, Cid and the new Props.
                        if (props != new_props)
                        {
                            Top.Api.Request.ItemUpdateRequest req = new Top.Api.Request.ItemUpdateRequest();
                            req.NumIid = item.NumIid;
                            req.Cid = item.Cid;
                            req.Props = new_props;
                            Top.Api.Response.ItemUpdateResponse response = TaobaoAPI.Instance.TopClient.Execute(req, TaobaoSetting.GetSessoinBySQL(TaobaoSetting.UNION_MALL_ID));
                            // A failed update mails the F, T and C roles an HTML body with the
                            // error and item id, and the loop goes on to the next item.
                            if (response.IsError)
                            {
                                StringBuilder innerText = new StringBuilder();
                                innerText.AppendLine("<span>淘宝 删除属性出错:" + styleID);
                                innerText.AppendLine("</br>");
                                innerText.AppendLine("出错信息:" + response.SubErrMsg);
                                innerText.AppendLine("</br>");
                                innerText.AppendLine("详细参数: ");
                                innerText.AppendLine("</br>");
                                innerText.AppendLine("商品Iid= " + req.NumIid);
                                innerText.AppendLine("</br>");
                                innerText.AppendLine("商品styleID= " + req.OuterId);
                                innerText.AppendLine("</br>");
                                innerText.AppendLine("操作人:" + Environment.UserName);
                                innerText.AppendLine("</br>");
                                innerText.AppendLine("操作机号:" + Environment.MachineName);
                                innerText.AppendLine("</br>");
                                innerText.AppendLine("</span>");

                                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 删除属性出错", innerText.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole loop, so the remaining items are not processed, and
                // the message is mailed to the same roles.
                StringBuilder innerText = new StringBuilder();
                innerText.AppendLine("<span>淘宝 删除属性出错:" + styleID);
                innerText.AppendLine("</br>");
                innerText.AppendLine("出错信息:" + ex.Message);
                innerText.AppendLine("</br>");
                innerText.AppendLine("详细参数: ");
                innerText.AppendLine("</br>");
                innerText.AppendLine("操作人:" + Environment.UserName);
                innerText.AppendLine("</br>");
                innerText.AppendLine("操作机号:" + Environment.MachineName);
                innerText.AppendLine("</br>");
                innerText.AppendLine("</span>");

                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 删除属性出错", innerText.ToString());
            }
        }

        //淘宝下架0库存
        public void UpdateInstockQtyToZero(Top.Api.Domain.Item styleID)
        {
            try
            {
                if (styleID != null)
                {
                    // Sets each SKU's quantity to 0, one call per SKU, each with a new Guid and
                    // the item's outer code.
                    foreach (var sku in styleID.Skus)
                    {
                        var errmsg = string.Empty;
                        this.SkuQuantityUpdate(sku.NumIid, sku.OuterId, 0, Guid.NewGuid(), ref errmsg, styleID.OuterId,1);
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception stops the loop at the failing SKU and mails the error to the F, T
                // and C roles.
                StringBuilder innerText = new StringBuilder();
                innerText.AppendLine("<span>淘宝 下架商品库存更新为0出错:" + styleID);
                innerText.AppendLine("</br>");
                innerText.AppendLine("出错信息:" + ex.Message);
                innerText.AppendLine("</br>");
                innerText.AppendLine("详细参数: ");
                innerText.AppendLine("</br>");
                innerText.AppendLine("操作人:" + Environment.UserName);
                innerText.AppendLine("</br>");
                innerText.AppendLine("操作机号:" + Environment.MachineName);
                innerText.AppendLine("</br>");
                innerText.AppendLine("</span>");

                ErrSendMail(Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TaobaoSetting.UNION_MALL_ID, "C"), "淘宝 下架商品库存更新为0出错", innerText.ToString());
            }
        }

        /// <summary>
        /// Reset to 0 before each wanted property string is scanned in AddSkuInExistsItem626.
        /// </summary>
        private int Del = 0;
        
        /// <summary>
        /// Shared error buffer passed by ref to GetSearchItem in DelPropertys.
        /// </summary>
        private string Errmsg = string.Empty;

      

        /// <summary>
        /// Created with the union mall id when the instance is constructed.
        /// </summary>
        private UnionMallSync.Taobao.TmallItem _tmallitem = new UnionMallSync.Taobao.TmallItem(TaobaoSetting.UNION_MALL_ID);

        /// <summary>
        /// Static, so one image counter starting at 1 is shared by all instances.
        /// </summary>
        public static int ipicseqn = 1; //图片序号全局
    }
}
