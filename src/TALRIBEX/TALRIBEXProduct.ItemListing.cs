/*
 * Pushes listing and attribute changes for one style to Taobao through the shared TaobaoClient
 * sync client, as part of the TALRIBEX product handler. ItemListing puts an item on sale with a
 * given stock count. ItemUpdateALL gathers category, price, title, description, property and photo
 * data from the UnionMall business layers, finds the existing listings for the style and resends
 * each matching one as a full item update, then hands off to TmallItemUpdate or ItemImageUpdate.
 * Both methods report failures the same way: they append to the caller's errmsg by reference
 * without repeating a message already there, log with the "F" flag, and may send an HTML email.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;

using UnionMallEntity;
using UnionMallBll;
using UnionMallSync.tmallsync;
using TopSdk =Top.Api.Util;
using Top.Api.Util;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Domain;

using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;
using ImageEit;

using ImageItem = UnionMallSync.tmallsync.ImageItem;
namespace UnionMallSync.TALRIBEX
{
    public partial class TALRIBEXProduct : Handler, ISyncProduct
    {
        #region 淘宝上架、下框、更新方法

        /// <summary>
        /// Lists the item numbered IID with quantity as its stock. errmsg gathers messages across
        /// calls: each message is added only when errmsg does not already contain it, followed by a
        /// space. errmsg must be non-null, because both the error branch and the catch block call
        /// errmsg.Contains on it.
        /// </summary>
        public void ItemListing(long IID, int quantity, string styleID, ref string errmsg)
        {
            //此方法调用下架和调用上架的方法区别就在于库存数量是输入的库存数量，而不是零
            ItemUpdateListingRequest req = new ItemUpdateListingRequest();
            // 商品数字ID。
            req.NumIid = IID;
            //购买数量。用于库存计数，类型为Initial Inventory时：商品上架时的初始库存。
            req.Num = quantity;
            try
            {
                // API-level failures are read from rep.IsError below, while exceptions thrown by
                // the call itself go to the catch block.
                ItemUpdateListingResponse rep = TaobaoClient.Instance.SyncClient.ItemUpdateListingExecute(req,
                    TALRIBEXSetting.UNION_MALL_NAME, "", "", "", "");
                // ErrMsg and ErrCode go only to the log; only SubErrMsg reaches errmsg, and only
                // when it is non-null and not already present.
                if (rep.IsError)
                {
                    Log("Taobao ItemListing error msg:" + rep.ErrMsg + "; error code: " + rep.ErrCode, "F");
                    if (rep.SubErrMsg != null && !errmsg.Contains(rep.SubErrMsg)) errmsg = errmsg + rep.SubErrMsg + " ";
                    // A mail goes out only when the SendEmailStat app setting is exactly "Y"; a
                    // missing setting reads as null and sends nothing.
                    if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {
                        // The body is HTML wrapped in one span, with a "</br>" line after each
                        // field: error text, style, numeric ID, quantity, and the Windows user and
                        // machine that ran the sync.
                        StringBuilder mailBody = new StringBuilder();
                        mailBody.AppendLine("<span>TALRIBEX 运行ItemListing方法时出错:");
                        mailBody.AppendLine("</br>");
                        mailBody.AppendLine("出错信息:" + rep.SubErrMsg);
                        mailBody.AppendLine("</br>");
                        mailBody.AppendLine("详细参数: ");
                        mailBody.AppendLine("</br>");
                        mailBody.AppendLine("商品SKU= " + styleID);
                        mailBody.AppendLine("</br>");
                        mailBody.AppendLine("商品IID= " + req.NumIid);
                        mailBody.AppendLine("</br>");
                        mailBody.AppendLine("商品quantity: " + req.Num);
                        mailBody.AppendLine("</br>");
                        mailBody.AppendLine("操作人:" + Environment.UserName);
                        mailBody.AppendLine("</br>");
                        mailBody.AppendLine("操作机号:" + Environment.MachineName);
                        mailBody.AppendLine("</br>");
                        mailBody.AppendLine("</span>");
                        // Recipients come from this mall's three email roles "F", "T" and "C",
                        // passed to ErrSendMail in that order.
                        ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"),
                            "TALRIBEX 运行ItemListing方法时出错", mailBody.ToString());
                    }
                }
                Log(styleID + "商品上架成功", "");
            }
            catch (Exception ex)
            {
                // Exceptions from the call land here; the message gets the same de-duplication as
                // the API error path, and the log entry puts the raw IID directly before the
                // message with no separator.
                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                Log(IID + ex.Message, "F");
                // Same mail as the API error branch, but it reports ex.Message instead of the
                // sub-error message.
                if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {
                    StringBuilder mailBody = new StringBuilder();
                    mailBody.AppendLine("<span>TALRIBEX 运行ItemListing方法时出错:");
                    mailBody.AppendLine("</br>");
                    mailBody.AppendLine("出错信息:" + ex.Message);
                    mailBody.AppendLine("</br>");
                    mailBody.AppendLine("详细参数: ");
                    mailBody.AppendLine("</br>");
                    mailBody.AppendLine("商品SKU= " + styleID);
                    mailBody.AppendLine("</br>");
                    mailBody.AppendLine("商品IID= " + req.NumIid);
                    mailBody.AppendLine("</br>");
                    mailBody.AppendLine("商品quantity: " + req.Num);
                    mailBody.AppendLine("</br>");
                    mailBody.AppendLine("操作人:" + Environment.UserName);
                    mailBody.AppendLine("</br>");
                    mailBody.AppendLine("操作机号:" + Environment.MachineName);
                    mailBody.AppendLine("</br>");
                    mailBody.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"),
                        "TALRIBEX 运行ItemListing方法时出错", mailBody.ToString());
                }
            }
        }

        /// <summary>
        /// Rebuilds and resends the listing data for every Taobao item found for styleID whose
        /// category equals the style's default category. Returns before any request when no default
        /// category exists; items in another category are only logged. styleID needs at least 8
        /// characters, since its first 8 are taken with Substring.
        /// </summary>
        public void ItemUpdateALL(string styleID, ref string errmsg)
        {
            #region 更新淘宝自定义Catetory，Props
            	
            string title;
            string descHtml;
            string desc;
            long cid;

            // 这里是快取工作，与更新无关
            ArrayList markColorImage = new ArrayList();

            // An empty default category becomes "999", which the next line treats as "none" and
            // exits on. A non-numeric category would make long.Parse throw, and nothing in this
            // method catches that.
            cid = long.Parse(UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(TALRIBEXSetting.UNION_MALL_ID, styleID) == string.Empty ? "999" : UnionMallBll.UMCategoryBLL.Instance.GetItemDefaultCategory(TALRIBEXSetting.UNION_MALL_ID, styleID));

            if (cid == 999) return;

            string categoryStr;
            // categoryStr holds the shop's own category IDs for the style and is sent unchanged as
            // SellerCids.
            categoryStr = UnionMallBll.UMCategoryBLL.Instance.GetItemCustomerCategory(TALRIBEXSetting.UNION_MALL_ID, styleID);

            string newprice;
            string oldprice;
            // Both prices are formatted with two decimals, e.g. 199 gives "199.00"; the original
            // price then drops ".00", so "299.00" becomes "299" while "299.50" stays as is.
            newprice = UnionMallBll.UMProductBLL.Instance.GetstylePrice(TALRIBEXSetting.UNION_MALL_ID, styleID).ToString("f2");
            oldprice = UnionMallBll.UMProductBLL.Instance.GetstyleOriPrice(TALRIBEXSetting.UNION_MALL_ID, styleID).ToString("f2");
            oldprice = oldprice.Replace(".00", "");
            float newoldprice = float.Parse(newprice) / float.Parse(oldprice);
            oldprice = oldprice.Replace(".00", "");

            string mMallBackorderdate = UnionMallBll.UMProductBLL.Instance.GetStyleBackOrderDate(styleID);

            // A stored special title wins; only when it is null or empty is one built from the
            // title head, the style name and the first 8 characters of styleID, then passed
            // through Tools.GetTitle with both prices and the backorder date.
            title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleSpecial(TALRIBEXSetting.UNION_MALL_ID, styleID, 0, 0);

            if (string.IsNullOrEmpty(title))
            {
                title = UnionMallBll.UMProductBLL.Instance.GetStyleTitleHead(styleID, TALRIBEXSetting.UNION_MALL_ID) + UnionMallBll.UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
                title = Tools.Instance.GetTitle(TALRIBEXSetting.UNION_MALL_ID,
                       title,
                       oldprice,
                       newprice,
                       mMallBackorderdate,
                       styleID);
            }

            string itemColor;
            // The "UpdateImage" style setting picks the photo colour; without it the style's
            // default colour is used.
            itemColor = UnionMallBll.UMProductBLL.Instance.GetStyleSetting(TALRIBEXSetting.UNION_MALL_ID, styleID, "UpdateImage");

            if (string.IsNullOrEmpty(itemColor)) itemColor = UnionMallBll.UMProductBLL.Instance.GetStyleDefaultColr(styleID);

            string sPhotoPath;
            // The path is resolved once for the style; whether the file exists is checked later,
            // per item.
            sPhotoPath = TaobaoProduct.GetPhotoPath(TALRIBEXSetting.UNION_MALL_ID, styleID, itemColor, 1, false, "");



            UnionMallSync.MALLHTML.WS ws = new MALLHTML.WS();
            // The description comes from the WS service with every newline removed before it is
            // sent as Desc.
            desc = ws.GetTaoBaoSuggestStyles(styleID);
            desc = desc.Replace("\n", "");

            string inputPids;
            string title2;
            string props;
            string props2;
            string styleCode;
            bool bstatu;
            string stylemustprops;
            string styleprops;
            // inputPids and styleCode are sent as InputPids and InputStr, the custom property IDs
            // and their input values.
            inputPids = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TALRIBEXSetting.UNION_MALL_ID, cid.ToString());
            styleCode = styleID.Substring(0, 8);
            title2 = UnionMallBll.UMPropertyBLL.Instance.GetItemCustomerProps(TALRIBEXSetting.UNION_MALL_ID, cid.ToString(), styleID);
            // When this brand status is false, pid 20000 is appended to inputPids and its literal
            // value to styleCode, so both comma lists grow by one entry in the same position.
            bstatu = UnionMallBll.UMPropertyBLL.Instance.GetbrandStatu(TALRIBEXSetting.UNION_MALL_ID, "20000", cid.ToString(), "29485");
            stylemustprops = UnionMallBll.UMPropertyBLL.Instance.GetProductMustProps(cid.ToString());
            styleprops = UnionMallBll.UMPropertyBLL.Instance.GetProductProps(TALRIBEXSetting.UNION_MALL_ID, styleID);
            stylemustprops += styleprops;
            if (!bstatu)
            {
                inputPids = inputPids + ",20000";
                styleCode = styleCode + ",Selbevo/norverex";
                title2 = title2 + ";20000:Selbevo/norverex";
                // For these four categories styleCode also gets a model entry built from the first
                // 8 characters of styleID.
                if (cid == 50013618 || cid == 50013617 || cid==50013619 || cid ==50017668)
                {
                    styleCode = styleCode + ";型号;" + styleID.Substring(0, 8) + ";";
                    title2 = title2 + ":型号:" + styleID.Substring(0, 8);
                }

            }
            else if ((stylemustprops != string.Empty || styleprops != string.Empty) && stylemustprops.Contains(TALRIBEXSetting.Default_Props) == false)
                stylemustprops = TALRIBEXSetting.Default_Props + inputPids + ":" + styleCode + ";" + stylemustprops;


            // A null result falls to the final else and is logged; an empty list does nothing.
            List<Item> mItemList = GetSearchItem(styleID, ref errmsg);
            if (!string.IsNullOrEmpty(styleID) && mItemList != null)
            {
                if (mItemList.Count > 0)
                {
                    foreach (Item item in mItemList)
                    {
                        // Only items already in the default category are updated; others are
                        // logged in the else branch.
                        if (item.Cid == cid)//更新
                        {
                            long iid = item.NumIid;
                            //更新宝贝信息，大类目需要物流信息，因此要求大类目必须有物流属性
                            ItemUpdateRequest req = new ItemUpdateRequest();
                            

                            req.NumIid = iid;
                            req.Title = title;
                            req.Desc = desc;
                            //商家自定义类目
                            req.SellerCids = categoryStr;
                            req.Barcode = "";
                            req.SkuBarcode = "";


                            //判断变换属性
                            string[] sPropsArr = stylemustprops.Split(new Char[] { ';' });
                            string sProps = item.Props;
                            foreach (string sValue in sPropsArr)
                            {
                                //没有该属性，则添加
                                if (!sProps.Contains(sValue))
                                {
                                    sProps += ";" + sValue;
                                }
                            }
                            req.Props = sProps;
                            req.InputPids = inputPids;
                            req.InputStr = styleCode;

                            ImageItem imageItem = new ImageItem();

                            // 类目图片 && 快取
                            if (File.Exists(sPhotoPath))
                            {
                                FileInfo fileInfo = new FileInfo(sPhotoPath);
                                Top.Api.Util.FileItem fileItem = new Top.Api.Util.FileItem(fileInfo);
                                req.Image = fileItem;
                                imageItem.FileName = fileInfo.Name;
                                imageItem.ImageUrl = ConvertUrl(fileItem.GetFileName());
                            }

                            try
                            {
                                // Arguments are positional, so their order must match
                                // ItemUpdateExecute2's parameters exactly; fields never set on req
                                // pass along whatever req holds by default, next to the fixed
                                // freight, approval and stuff-status values.
                                ItemUpdateResponse rep = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(
                                    req.NumIid.Value,
                                    req.Title,
                                    req.Price,
                                    req.SkuQuantities,
                                    req.SkuPrices,
                                    req.SkuPrices,
                                    req.SkuOuterIds,
                                    req.Props,
                                    req.InputStr,
                                    req.InputPids,
                                    req.PropertyAlias,
                                    req.ChangeProp,
                                    req.Desc,
                                    "",
                                    req.IsOffline,
                                    Freight_Payer.empty,
                                    Approve_Status.ALL,
                                    0,
                                    req.SellPoint,
                                    req.DescModules,
                                    req.Barcode,
                                    req.SkuBarcode,
                                    0,
                                    "",
                                    "",
                                    7,
                                    req.SellerCids,
                                    Stuff_Status.EMPTY,
                                    req.LocationState,
                                    req.LocationCity,

                                    TALRIBEXSetting.UNION_MALL_NAME);
                                if (rep.IsError)
                                {
                                    if (!errmsg.Contains(rep.ErrMsg)) errmsg = errmsg + rep.ErrMsg + " ";
                                    // A sub-error equal to this exact invalid-SKU-price message
                                    // sends the item's OuterId to TmallItemUpdate instead of
                                    // logging and mailing; the text must match after trimming.
                                    if ( rep.SubErrMsg != null && rep.SubErrMsg.Trim().ToString()=="传入的sku价格不合法")
                                    {
                                        TmallItemUpdate(item.OuterId, ref errmsg);
                                    }
                                    else
                                    {
                                        Log("Taobao 更新自定义Catetory error msg:" + rep.ErrMsg + "; error code: " + rep.ErrCode, "F");
                                        // Gated by the same SendEmailStat setting; this mail lists
                                        // title, ID, description and SellerCids.
                                        if (System.Configuration.ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                        {
                                            StringBuilder mailBody = new StringBuilder();
                                            mailBody.AppendLine("<span>TALRIBEX 运行ItemUpdateResponse时出错:");
                                            mailBody.AppendLine("</br>");
                                            mailBody.AppendLine("出错信息:" + rep.SubErrMsg);
                                            mailBody.AppendLine("</br>");
                                            mailBody.AppendLine("详细参数: ");
                                            mailBody.AppendLine("</br>");
                                            mailBody.AppendLine("商品名称: " + req.Title);
                                            mailBody.AppendLine("</br>");
                                            mailBody.AppendLine("商品Cid= " + req.NumIid);
                                            mailBody.AppendLine("</br>");
                                            mailBody.AppendLine("商品描述: " + req.Desc);
                                            mailBody.AppendLine("</br>");
                                            mailBody.AppendLine("SellerCids: " + req.SellerCids);  
                                            mailBody.AppendLine("</br>");
                                            mailBody.AppendLine("操作人:" + Environment.UserName);
                                            mailBody.AppendLine("</br>");
                                            mailBody.AppendLine("操作机号:" + Environment.MachineName);
                                            mailBody.AppendLine("</br>");
                                            mailBody.AppendLine("</span>");
                                            ErrSendMail(Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(TALRIBEXSetting.UNION_MALL_ID, "C"),
                                                "TALRIBEX 运行ItemUpdateResponse方法时出错", mailBody.ToString());
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Exceptions here are only added to errmsg and logged; no mail is
                                // sent and the loop continues.
                                if (!errmsg.Contains(ex.Message)) errmsg = errmsg + ex.Message + " ";
                                Log("更新自定义Catetory" + ex.Message, "F");
                            }

                            // Outside the try block, so the image update runs for every matching
                            // item, whether the item update succeeded, returned an error or threw.
                            ItemImageUpdate(styleID, ref errmsg);
                        }
                        else
                        {
                            long iid = item.NumIid;
                            // A category mismatch is only recorded as old then new category; the
                            // item itself is not changed.
                            Log(item.Cid + "更改为" + cid, "F");
                        }
                    }


                    #endregion

                }
                else
                {
                }

            }
            else
            {
                // Reached when the search returned null or styleID is empty.
                Log(styleID + "在" + TALRIBEXSetting.UNION_MALL_NAME + "更新属性或类目"+ "Error", "F");
            }


        }

        #endregion
    }
}
