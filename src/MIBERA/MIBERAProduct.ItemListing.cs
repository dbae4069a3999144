/*
 * Two operations of the MIBERA sync handler push product changes to the Taobao item API.
 * ItemListing re-lists one item by numeric id with a new quantity, and ItemUpdateALL rebuilds one
 * style's title, description, seller categories, properties and main image, then sends them to
 * every listed item in the same category. Both take a ref error string that callers share across
 * calls: each failure text is appended once, and repeats are skipped by a Contains check. Failures
 * are also logged with flag "F", and when the app setting allows it they are mailed as HTML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Configuration;
using System.Collections;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;
using System.Web;
using System.Drawing;
using System.Drawing.Imaging;
using UnionMallBll;
using UnionMallSync.MALLHTML;
using Tiger.EShop.Entity;
using Tiger.EShop.BusinessLogic;

namespace UnionMallSync.MIBERA
{
    public partial class MIBERAProduct :Handler,ISyncProduct
    {       
        /// <summary>
        /// Sends one listing request carrying the item id and stock count. An API error or an
        /// exception adds text to errmsg, which must not be null because Contains is called on it.
        /// The method never rethrows, so callers learn of failures only through errmsg and the log.
        /// </summary>
        public void ItemListing(long IID, int quantity, string styleID,ref string  errmsg)
        {
            ItemUpdateListingRequest req = new ItemUpdateListingRequest();          
            req.NumIid = IID;
            req.Num = quantity;
            try
            {
                ItemUpdateListingResponse rsp = TaobaoClient.Instance.SyncClient.ItemUpdateListingExecute(req, MIBERASetting.UNION_MALL_NAME, "", "", "", "");                              
                // An error response ends here without throwing, so control still reaches the log
                // call after this block.
                if (rsp.IsError)
                {
                    Log("Taobao ItemListing error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode,"F");

                    // Only the sub-error text goes into errmsg, and only when it is non-null and
                    // not already present. If the same message comes back on later calls, errmsg
                    // keeps a single copy.
                    if(rsp.SubErrMsg != null && !errmsg.Contains(rsp.SubErrMsg))
                      errmsg = errmsg + rsp.SubErrMsg + " ";

                    // Mail goes out only when SendEmailStat is exactly "Y". The comparison is
                    // ordinal, so "y" or a missing key send nothing.
                    if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                    {                        
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>MIBERA 运行ItemListing方法时出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("出错信息:" + rsp.SubErrMsg);
                        sb.AppendLine("</br>");
                        sb.AppendLine("详细参数: ");
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品SKU= " + styleID);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品IID= " + req.NumIid);
                        sb.AppendLine("</br>");
                        sb.AppendLine("商品quantity: " + req.Num);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作人:" + Environment.UserName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("操作机号:" + Environment.MachineName);
                        sb.AppendLine("</br>");
                        sb.AppendLine("</span>");
                        // The three GetEmailRole lookups for this mall, with codes "F", "T" and
                        // "C", supply ErrSendMail's first three arguments, followed by the subject
                        // and the HTML body built above.
                        ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemListing方法时出错", sb.ToString());
                    }
                }
                Log(styleID + "商品上架成功", "");
            }
            catch (Exception ex)
            {
                // Same de-duplication as for API errors, applied here to the exception message.
                if(!errmsg.Contains(ex.Message))
                  errmsg = errmsg + ex.Message + " ";
              
                // The item id is concatenated directly before the message, with no separator.
                Log(IID+ex.Message,"F");
                if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                {                    
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>MIBERA 运行ItemListing方法时出错:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("出错信息:" + ex.Message);
                    sb.AppendLine("</br>");
                    sb.AppendLine("详细参数: ");
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品SKU= " + styleID);
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品IID= " + req.NumIid);
                    sb.AppendLine("</br>");
                    sb.AppendLine("商品quantity: " + req.Num);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作人:" + Environment.UserName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("操作机号:" + Environment.MachineName);
                    sb.AppendLine("</br>");
                    sb.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemListing方法时出错", sb.ToString());
                }
            }
        }
        /// <summary>
        /// Builds every field of the update from the style's stored data, then walks the items that
        /// GetSearchItem returns for the style. Each item in the computed category is updated and
        /// then gets an image refresh. The method returns early when the style has no default
        /// category.
        /// </summary>
        public void ItemUpdateALL(string styleID,ref string  errmsg)
        {
            string title, classicId, customerId, bl;
            long cid;
            string specialPrice, oriprice, founderCost, imgUrl;
            string desp = string.Empty;
            string sellCat;
            string modelNO;
            ArrayList lmg = new ArrayList();

            // An empty default category becomes "999", which acts as a "no category" marker. For
            // example, "" parses to 999 and the method exits with nothing sent. A non-numeric
            // category string would make long.Parse throw here, outside any try.
            cid = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(MIBERASetting.UNION_MALL_ID, styleID) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(MIBERASetting.UNION_MALL_ID, styleID));
            if (cid == 999)
                return;
            sellCat = UMCategoryBLL.Instance.GetItemCustomerCategory(MIBERASetting.UNION_MALL_ID, styleID);
            founderCost = UMProductBLL.Instance.GetstylePrice(MIBERASetting.UNION_MALL_ID, styleID).ToString("f2");
            oriprice = UMProductBLL.Instance.GetstyleOriPrice(MIBERASetting.UNION_MALL_ID, styleID).ToString("f2");
            // With "f2" formatting, a whole price such as 199 becomes "199.00" and then "199". A
            // price such as 199.50 keeps both decimals.
            oriprice = oriprice.Replace(".00", "");
            float disc = float.Parse(founderCost) / float.Parse(oriprice);
            oriprice = oriprice.Replace(".00", "");
            string availabledate = UMProductBLL.Instance.GetStyleBackOrderDate(styleID);
            title = UMProductBLL.Instance.GetStyleTitleSpecial(MIBERASetting.UNION_MALL_ID, styleID, 0, 0);
            if (string.IsNullOrEmpty(title))
            {
                // The fallback title needs styleID to be at least 8 characters, since Substring(0,
                // 8) throws otherwise. GetTitle then rewrites it using the prices and the
                // back-order date.
                title = UMProductBLL.Instance.GetStyleTitleHead(styleID, MIBERASetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
                title = Tools.Instance.GetTitle(MIBERASetting.UNION_MALL_ID, title, oriprice, founderCost, availabledate, styleID);
            }
            #region //获取优先款确定款色相片
            string colorforUp = UMProductBLL.Instance.GetStyleSetting(MIBERASetting.UNION_MALL_ID, styleID, "UpdateImage");
            // The photo colour comes from the style's "UpdateImage" setting and falls back to the
            // style's default colour when that setting is empty.
            if (string.IsNullOrEmpty(colorforUp))
                colorforUp = UMProductBLL.Instance.GetStyleDefaultColr(styleID);

            imgUrl = TaobaoProduct.GetPhotoPath(MIBERASetting.UNION_MALL_ID, styleID, colorforUp, 1, false, "");
            #endregion
            WS s = new WS();
            desp = s.GetTaoBaoSuggestStyles(styleID);            
            // Newline characters are stripped from the generated description before it is sent as
            // Desc.
            desp = desp.Replace("\n", "");

            customerId = UMPropertyBLL.Instance.GetItemCustomerProps(MIBERASetting.UNION_MALL_ID, cid.ToString());            
            modelNO = styleID.Substring(0, 8);

            // bl is built and extended below, but only customerId and modelNO reach the request.
            // They become InputPids and InputStr.
            bl = UMPropertyBLL.Instance.GetItemCustomerProps(MIBERASetting.UNION_MALL_ID, cid.ToString(), styleID);
            string proMust = UMPropertyBLL.Instance.GetProductMustProps(cid.ToString());//必须项;
            string proNot = UMPropertyBLL.Instance.GetProductProps(MIBERASetting.UNION_MALL_ID, styleID);
            // Required properties for the category come first, and the style's own properties are
            // appended to them. The combined list is what gets merged into each item's current
            // Props further down.
            proMust += proNot;
            customerId = UMPropertyBLL.Instance.GetItemCustomerProps(MIBERASetting.UNION_MALL_ID, cid.ToString());            
            modelNO = styleID.Substring(0, 8);


            //品牌需要单独修改
            bool statu = UMPropertyBLL.Instance.GetbrandStatu(MIBERASetting.UNION_MALL_ID, "20000", cid.ToString(), "658588667");//类目为 运动-跑步运动，2级类目 658588667;
            // When GetbrandStatu returns false, property id 20000 is added to the input pids and a
            // brand value is added to the input string. For the four listed category ids, a model
            // entry built from the first 8 characters of styleID is also appended.
            if (!statu)
            {
                customerId += ",20000";
                modelNO += ",EULA/尤娜";
                bl += ";20000:EULA/尤娜";
                if (cid == 50013618 || cid == 50013617 || cid == 50013619 || cid == 50017668)
                {
                    modelNO += ";型号;" + styleID.Substring(0, 8) + ";";
                    bl += ":型号:" + styleID.Substring(0, 8);
                }
            }


            // The true argument is passed on to GetSearchItem. A null result or an empty styleID
            // leads to the else branch, which only logs.
            List<Top.Api.Domain.Item> color1 = GetSearchItem(styleID, ref errmsg,true);
            if (!string.IsNullOrEmpty(styleID) && color1 != null)
            {

                if (color1.Count > 0)
                {
                    foreach (Top.Api.Domain.Item items in color1)
                    {
                        // Items listed under a different category than the computed cid are only
                        // logged, with old and new id. No update or image refresh is sent for
                        // them.
                        if (!(items.Cid == cid))
                        {                                                        
                            string iid = items.NumIid.ToString();                            
                            Log(items.Cid+ "更改为" + cid,"F");
                        }
                        else
                        {
                            string iid = items.NumIid.ToString();                            
                            ItemUpdateRequest req = new ItemUpdateRequest();
                            req.NumIid = long.Parse(iid);
                            req.Title = title;
                            req.Desc = desp;                          
                            req.SellerCids = sellCat;
                            req.Barcode = "";
                            req.SkuBarcode = "";
                            req.Cid=cid;

                            #region 合并属性 只能发一次(>1更新不支持重复多次发布) 禁止商家更改
                            // Each "pid:vid" entry of proMust is merged into the item's live
                            // Props. A pid that is missing is appended. A pid that is present gets
                            // its segment replaced, unless the value text already appears
                            // somewhere in proS. For example, with proMust "1:10;2:20" and Props
                            // "1:11;3:30", the result is "1:10;3:30;2:20".
                            string[] PMl = proMust.Split(';');
                            string proS = items.Props;
                            string[] lb1 = proMust.Split(';');
                            foreach (string it in lb1)
                            {
                                string[] DaraA = it.Split(':');
                                // Empty entries, such as those produced by a trailing ';', are
                                // skipped. A non-empty entry whose pid is already present must
                                // contain a colon, because DaraA[1] is read.
                                if (string.IsNullOrEmpty(it))
                                {
                                    continue;
                                }
                                // Matching compares the pid part of each "pid:vid" entry exactly,
                                // so only an entry with the same pid counts as present.
                                if (!proS.Split(';').Any(p => p.Split(':')[0] == DaraA[0]))
                                {
                                    proS = proS + ";" + it;                                    
                                    continue;
                                }
                                // Both tests are plain substring checks on the whole property
                                // string, not per-segment comparisons. A value that appears
                                // anywhere in proS, even inside another segment, leaves the
                                // current segment unchanged.
                                if (proS.Contains(DaraA[0])&&!proS.Contains(DaraA[1]))
                                {
                                    string[] update = proS.Split(';');
                                    for (int i = 0; i < update.Length; i++)
                                    {
                                        string up = update[i];
                                        if (up.Split(':')[0] == DaraA[0])
                                        {
                                            // Every segment with this pid is replaced with
                                            // the new entry, so an existing "pid:vid" is
                                            // overwritten in place rather than duplicated.
                                            update[i] = it;
                                            proS = string.Join(";", update);
                                        }
                                    }                                    
                                    continue;
                                }
                            }                            
                            req.Props = proS;
                            #endregion
                            req.InputPids = customerId;
       
                            req.InputStr = modelNO;
                            #region 检查图片是否存在
                            tmallsync.ImageItem img = new tmallsync.ImageItem();

                            // The image is attached only when the local photo file exists.
                            // Otherwise the update goes out without an image.
                            if (File.Exists(imgUrl))
                            {
                                FileInfo info = new FileInfo(imgUrl);
                                FileItem file = new FileItem(info);
                                req.Image = file;

                                img.FileName = info.Name;
                                img.ImageUrl = ConvertUrl(imgUrl);
                            }

                            #endregion
                            try
                            {
                                // Only the fields set above carry data. The remaining request
                                // properties, such as price and SKU values, are passed as they
                                // stand on a fresh request, and a fixed 7 and the mall name
                                // complete the call.
                                ItemUpdateResponse rsp = TaobaoClient.Instance.SyncClient.ItemUpdateExecute2(req.NumIid.Value, req.Title, req.Price, req.SkuQuantities, req.SkuPrices, req.SkuPrices, req.SkuOuterIds, req.Props, req.InputStr, req.InputPids, req.PropertyAlias, req.ChangeProp, "", "", req.IsOffline, tmallsync.Freight_Payer.empty, tmallsync.Approve_Status.ALL, 0, req.SellPoint, req.DescModules, req.Barcode, req.SkuBarcode, 0, "", "", 7, req.SellerCids, tmallsync.Stuff_Status.EMPTY, req.LocationState, req.LocationCity,MIBERASetting.UNION_MALL_NAME);
                                if (rsp.IsError)
                                {
                                    if(!errmsg.Contains(rsp.ErrMsg))
                                        errmsg = errmsg + rsp.ErrMsg + " ";

                                    // When the sub-error says the SKU price is invalid, the item
                                    // is handed to TmallItemUpdate by its outer id instead of
                                    // being logged and mailed. SubErrMsg is prefixed with "" so
                                    // that a null value compares as empty.
                                    if (("" + rsp.SubErrMsg).Trim() == "传入的sku价格不合法")
                                    {
                                        TmallItemUpdate(items.OuterId,ref errmsg);
                                    }
                                    else
                                    {
                                        Log("Taobao 更新自定义Catetory" + "error msg:" + rsp.ErrMsg + "; error code: " + rsp.ErrCode,"F");

                                        if (ConfigurationManager.AppSettings["SendEmailStat"] == "Y")
                                        {                                            
                                            StringBuilder sb = new StringBuilder();
                                            sb.AppendLine("<span>MIBERA 运行ItemUpdateResponse时出错:");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("出错信息:" + rsp.SubErrMsg);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("详细参数: ");
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品名称: " + req.Title);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品Cid= " + req.NumIid);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("商品描述: " + req.Desc);
                                            sb.AppendLine("</br>");                                            
                                            sb.AppendLine("SellerCids: " +req.SellerCids );
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作人:" + Environment.UserName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("操作机号:" + Environment.MachineName);
                                            sb.AppendLine("</br>");
                                            sb.AppendLine("</span>");
                                            ErrSendMail(Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(MIBERASetting.UNION_MALL_ID, "C"), "MIBERA 运行ItemUpdateResponse方法时出错", sb.ToString());
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Exceptions from the update call are recorded here. Control still
                                // falls through to the image refresh below.
                                if(!errmsg.Contains(ex.Message))
                                    errmsg = errmsg + ex.Message + " ";

                                Log("更新自定义Catetory" + ex.Message, "F");
                            }
                            // Runs after every update attempt on a matching item, whether or not
                            // that attempt succeeded.
                            ItemImageUpdate(styleID, ref errmsg);
                        }
                    }

                    // Returns once every item has been handled. When the search returned an empty
                    // list, control skips this return and falls to the end without logging.
                    return;
                }

            }
            else
            {
                // Reached only when styleID is empty or the search returned null.
                Log(styleID + "在" + MIBERASetting.UNION_MALL_NAME + "更新属性或类目Error","F");
            }

            
        }
    }
}
