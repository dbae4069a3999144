/*
 * Keeps a style's listings on the Wish marketplace in step with local product data. Public methods
 * read styles and SKUs through UMProductBLL and build titles, tags, prices, stock counts and image
 * URLs. They push these through private wrappers, each of which refills the shared ps dictionary
 * and posts it with WishAPI.Instance.apiclick to a URL taken from WishSetting. Every reply is a
 * JSON string whose code field decides success; failures are logged and, for most SKU-level calls,
 * mailed as HTML through SystemFunction.SendMail. DownloadSku rebuilds the stored marketplace ids
 * page by page. Because all wrappers share one parameter dictionary, calls on one instance must
 * run one at a time.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Tiger.Common;
using UnionMallBll;

namespace UnionMallSync.Wish
{
    public partial class WishProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// 更新价格
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdatePrice(string styleID)
        {
            // Each SKU of the style is sent on its own. A failed price update for one SKU is
            // logged and mailed inside updatePriceBysku, and the loop carries on with the next
            // SKU.
            List<UmSkun> list = UMProductBLL.Instance.GetStyleWSInvy(styleID, WishSetting.UNION_MALL_ID, 5);
            foreach (UmSkun item in list)
            {
                updatePriceBysku(item.SkunID, item.Price);
            }
        }
        /// <summary>
        /// 更新库存
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateOnhand(string styleID)
        {
            // Passed by ref into updateInventoryBySku, which appends the raw reply of every
            // recorded failure, so it collects failure text across the whole loop.
            string errmsg = "";
            Log("开始更新库存" + styleID);
            // Only the first 11 characters select the style, so either a style id or a longer SKU
            // id can be passed. A value shorter than 11 characters makes Substring throw
            // ArgumentOutOfRangeException right after the start message is logged.
            List<UmSkun> list = UMProductBLL.Instance.GetStyleWSInvy(styleID.Substring(0,11), WishSetting.UNION_MALL_ID, 5);
            foreach (UmSkun item in list)
            {
                // A 15-character value is treated as one SKU: only the list entry whose SkunID
                // equals it is pushed. Any other length pushes every SKU of the style; for
                // example, an 11-character style id updates all its colors and sizes.
                if (styleID.Length == 15)
                {
                    if (styleID == item.SkunID)
                        updateInventoryBySku(item, ref errmsg); 
                }
                else
                    updateInventoryBySku(item, ref errmsg); 
            }
            Log("结束更新库存" + styleID);
        }
        /// <summary>
        /// 更新描述
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateDesc(string styleID)
        {
            Log("开始更新描述" + styleID);
            string desc = UMProductBLL.Instance.GetStyleDesc(styleID, "EN");
            // Carriage returns are removed so line breaks reach the API as bare newlines.
            desc = desc.Replace("\r", "");
            // The stored marketplace product id for the style. When it is empty, UpdateProduct
            // sends nothing and returns an empty string, and JObject.Parse below then throws on
            // that empty reply.
            string skuid = UMProductBLL.Instance.LoadSkuIID(WishSetting.UNION_MALL_ID, styleID);
            string title = "";
            string tags = "";
            // A special title of mode 0 wins. Otherwise the title joins the title head, the style
            // name and the first 8 characters of the style id, so the fallback needs styleID to be
            // at least 8 characters long.
            title = UMProductBLL.Instance.GetStyleTitleSpecial(WishSetting.UNION_MALL_ID, styleID, 0, 0);
            if (string.IsNullOrEmpty(title))
            {
                title = (UMProductBLL.Instance.GetStyleTitleHead(styleID, WishSetting.UNION_MALL_ID)) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
            }
            // tags starts empty, so this check always passes and mode 1 of the special title is
            // always asked for.
            if (string.IsNullOrEmpty(tags))
            {
                tags = UMProductBLL.Instance.GetStyleTitleSpecial(WishSetting.UNION_MALL_ID, styleID, 1, 0);

            }
            // When no special tags exist, a fixed prefix ending in a comma is joined with the
            // customer category name, giving a comma-separated tag list.
            if (string.IsNullOrEmpty(tags))
            {
                tags = "SELBEVO,";
                string categoryname = UMCategoryBLL.Instance.GetItemCustomerCategoryName(WishSetting.UNION_MALL_ID, styleID, 0);
                tags += categoryname;
            }  
            // Only id, parent_sku, name, description and tags are non-empty here. UpdateProduct
            // leaves the empty brand, URL, UPC and image arguments out of the request, so the
            // listing's images are not touched by this call.
            string result = UpdateProduct(skuid, styleID, title, desc, tags, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            JObject ja = JObject.Parse(result);
            // The code value goes through Tools.Instance.Analysis and then int.Parse. A reply
            // without a code field, or a value that does not parse as an int, throws out of this
            // method.
            int rev = int.Parse(Tools.Instance.Analysis(ja["code"].ToString())); ;
            // A non-zero code is logged with the full reply at level F. Unlike the SKU-level
            // updates, no mail is sent here.
            if (rev != 0)
            {
                Log("更新描述失败" + result, "F");
            }
            else
                Log("更新描述成功");
            Log("结束更新描述" + styleID);
        }
        /// <summary>
        /// 更新图片
        /// </summary>
        /// <param name="styleID"></param>
        public void UpdateImage(string styleID)
        {
            Log("开始更新图片" + styleID);
            string desc = UMProductBLL.Instance.GetStyleDesc(styleID, "EN");
            desc = desc.Replace("\r", "");
            string skuid = UMProductBLL.Instance.LoadSkuIID(WishSetting.UNION_MALL_ID, styleID);
            // The style's default color picks both the main photo and the color passed to
            // GetHtmlDesc for the extra images.
            string ColrID = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            // An empty string comes back when no photo folder or matching file exists, and
            // UpdateProduct then leaves main_image out of the request.
            string mainimages = AddProductMainImage(styleID, ColrID);
            // The English description is read only to feed GetHtmlDesc, whose result is sent as
            // extra_images.
            string extra_images = UMProductBLL.GetHtmlDesc(WishSetting.UNION_MALL_ID, styleID, ColrID, desc);
            // Name, description and tags are passed empty, so this call changes only the image
            // fields and leaves the text set by UpdateDesc in place.
            string result = UpdateProduct(skuid, styleID, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, mainimages, extra_images);
            JObject ja = JObject.Parse(result);
            // Same reply handling as UpdateDesc: a non-zero code is logged at level F with the
            // reply, not mailed.
            int rev = int.Parse(Tools.Instance.Analysis(ja["code"].ToString())); ;
            if (rev != 0)
            {
                Log("更新图片失败" + result, "F");
            }
            else
                Log("更新图片成功");
            Log("结束更新图片" + styleID);

            Log("结束更新图片" + styleID);
        }
        /// <summary>
        /// 下载商品skuid
        /// </summary>
        public void DownloadSku()
        {
            Log("开始下载商品编码");
            // The stored ids for this site are deleted before any page is fetched. After a run the
            // table holds only what this listing returned, and an exception on a later page leaves
            // it with just the earlier pages.
            UMProductBLL.Instance.DelSkuIDBySite(WishSetting.UNION_MALL_ID);
            // Together with the i += 99 below, the loop starts pages at offsets 0, 100, 200 …:
            // requests of 100 products each, until a page comes back empty.
            for (int i = 0; ; i++)
            {
                // start is the running offset i and limit is 100. since is a fixed string, so
                // every run lists from the same starting point.
                string products = ListAllProducts((i).ToString(), "100", "2014-12-01");
                JObject ja = JObject.Parse(products);
                JArray data = (JArray)ja["data"];
                // A reply without a data array, or with an empty one, ends the paging.
                if (data == null || data.Count == 0)
                    break;

                for (int j = 0; j < data.Count; j++)
                {
                    // Each entry wraps the product under a Product key. Its id and parent_sku are
                    // kept for the rows written below.
                    JObject Product = (JObject)data[j]["Product"];
                    string sku = Product["id"].ToString();
                    string parent_sku = Product["parent_sku"].ToString();
                    JArray Variants = (JArray)Product["variants"];
                    // enable uses the same convention as disable below, where 1 means off. It
                    // starts at 1 and drops to 0 as soon as one variant is enabled, so the product
                    // row is marked off only when all its variants are. Example: variants with
                    // enabled False, True, False give disable 1, 0, 1 and enable 0.
                    string enable = "1";
                    //下载颜色
                    for (int z = 0; z < Variants.Count; z++)
                    {
                        JObject Variant = (JObject)Variants[z]["Variant"];
                        string skunid = Variant["sku"].ToString();
                        string id = Variant["id"].ToString();
                        // The JSON boolean converts to the string True or False, so only an
                        // explicit False marks the variant as disabled.
                        string disable = ((Variant["enabled"].ToString() == "False") ? "1" : "0");
                        if (disable == "0")
                        {
                            enable = "0";
                        }
                        // Writes one row per variant: its sku and id under the product's
                        // parent_sku and id. The returned count is not used.
                        int number = UMProductBLL.Instance.GetSku(WishSetting.UNION_MALL_CHANNELID, parent_sku, skunid, sku, id, disable);
                    }
                    // After the variants, one more row is written for the product itself.
                    // parent_sku fills both SKU arguments, the product id fills both id arguments,
                    // and the combined enable flag is passed.
                    int number1 = UMProductBLL.Instance.GetSku(WishSetting.UNION_MALL_CHANNELID, parent_sku, parent_sku, sku, sku, enable);
                }
                i += 99;
            }
            Log("结束下载商品编码");
        }

        public void UpdateImageByProp(string styleID)
        {
           

        }

        /// <summary>
        /// Lists a style on the marketplace. The first SKU creates the product together with its
        /// first variant, and each further SKU is added as a variant under parent_sku set to
        /// styleID. Replies are checked per SKU, so a failed variant is mailed and the loop goes
        /// on.
        /// </summary>
        public void addItem(string styleID)
        {
            string title = string.Empty;
            string description = string.Empty;
            string tags = string.Empty; 

            string sku = string.Empty;
            string color = string.Empty;
            string size = string.Empty;
            string inventory = string.Empty;
            string price = string.Empty;
            string shipping = string.Empty;
            string msrp = string.Empty;
            string shipping_time = string.Empty;
            string main_image = string.Empty;
            string parent_sku = string.Empty;
            string brand = string.Empty;
            string landing_page_url = string.Empty;
            string upc = string.Empty;
            string extra_images = string.Empty;

            // The default color is used only for the product's extra images. Each variant's main
            // image uses that variant's own ColorID.
            string ColrID = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
            //获取产品的具体信息
            //描述
            description = UMProductBLL.Instance.GetStyleDesc(styleID, "EN");
            // Carriage returns are stripped as in UpdateDesc.
            description = description.Replace("\r", "");
            //获取标题的特殊模式
            title = UMProductBLL.Instance.GetStyleTitleSpecial(WishSetting.UNION_MALL_ID, styleID, 0, 0);
            // Same title rule as UpdateDesc: special mode 0, else title head plus style name plus
            // the first 8 characters of the style id.
            if (string.IsNullOrEmpty(title))
            {
                title = (UMProductBLL.Instance.GetStyleTitleHead(styleID, WishSetting.UNION_MALL_ID)) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
            }
            // tags is still empty here, so mode 1 of the special title is always asked for. The
            // brand-based fallback comes later, after the brand is mapped.
            if (string.IsNullOrEmpty(tags))
            {
                tags = UMProductBLL.Instance.GetStyleTitleSpecial(WishSetting.UNION_MALL_ID, styleID, 1, 0);

            }
            List<UmSkun> skuList = null;

            brand = UMProductBLL.Instance.UMProduct_getDFbrand(styleID);

            // The original style price is formatted with two decimals and a trailing .00 is
            // removed. For example, 25 becomes 25.00 and then 25, while 25.5 stays 25.50. The
            // result is sent as msrp for every variant.
            string originaStyleprice = UMProductBLL.Instance.GetstyleOriPrice(WishSetting.UNION_MALL_ID, styleID).ToString("f2");
            originaStyleprice = originaStyleprice.Replace(".00", "");
            // The brand code from UMProduct_getDFbrand is compared upper-cased and replaced by a
            // display brand name. Any code not listed, including an empty one, falls through to
            // the default name.
            switch (brand.ToUpper())
            {
                case "GIB":
                    brand = "Beau Monde"; break;
                case "GIE":
                    brand = "Eula"; break;
                case "KID":
                    brand = "SELBEVO Junior"; break;
                case "BLS":
                    brand = "TELDATIX"; break;
                default:
                    brand = "SELBEVO"; break;
            }
            // The style id becomes parent_sku, which ties every variant created below to the same
            // product.
            parent_sku = styleID;
            // Tags fallback: the mapped brand, a comma, then the customer category name.
            if (string.IsNullOrEmpty(tags))
            {
                tags = brand + ",";
                string productl = UMCategoryBLL.Instance.GetItemCustomerCategoryName(WishSetting.UNION_MALL_ID, styleID, 0);
                tags += productl;
            }

            // Same SKU query as UpdatePrice and UpdateOnhand. An empty list creates nothing and
            // sends nothing.
            skuList = UMProductBLL.Instance.GetStyleWSInvy(styleID, WishSetting.UNION_MALL_ID, 5);
            for (int i = 0; i < skuList.Count; i++)
            {
                sku = skuList[i].SkunID;
                color = skuList[i].ColorName;
                // The local color name is mapped to the marketplace color name before sending.
                color = UMProductBLL.GetColorNameByWish(color);
                size = skuList[i].SizeName;

                // Stock is sent as the Onhand text, so a count of 0 still goes out as 0 rather
                // than being left out.
                inventory = skuList[i].Onhand.ToString();
                msrp = originaStyleprice;
                price = skuList[i].Price;
                // Shipping and shipping time are fixed values for every variant, not read from the
                // product data.
                shipping = "2";
                shipping_time = "15-30";
                // Each variant's main image is looked up by its own style and color, so variants
                // of different colors can carry different photos. An empty result leaves
                // main_image out of the request.
                main_image = AddProductMainImage(skuList[i].StyleID, skuList[i].ColorID);
                // Re-read on every pass, but only pass 0 can enter the create branch. When the
                // style already has a stored id, every SKU, the first included, goes to
                // CreateProductV instead.
                string skuid = UMProductBLL.Instance.LoadSkuIID(WishSetting.UNION_MALL_ID, styleID);
                if (i == 0 && string.IsNullOrEmpty(skuid))
                {
                    main_image = AddProductMainImage(skuList[i].StyleID, skuList[i].ColorID);
                    string htmldesc = UMProductBLL.GetHtmlDesc(WishSetting.UNION_MALL_ID, skuList[i].StyleID, ColrID, description);
                    extra_images = htmldesc;
                    // CreateProduct sends nothing without a title. It returns an empty string in
                    // that case, and JObject.Parse then throws.
                    string result = CreateProduct(title, description, tags, sku, color, size, inventory, price, shipping, msrp, shipping_time, main_image, parent_sku, brand, landing_page_url, upc, extra_images);
                    JObject ja = JObject.Parse(result);
                    // When the code is non-zero and data is 2231, the size is mapped through
                    // GetSizeNameByWish and the create is tried once more. The second reply
                    // replaces the first in both result and ja.
                    if (ja["code"].ToString() != "0" && ja["data"].ToString() == "2231")
                    {
                        size = UMProductBLL.GetSizeNameByWish(skuList[i].SizeName);
                        result = CreateProduct(title, description, tags, sku, color, size, inventory, price, shipping, msrp, shipping_time, main_image, parent_sku, brand, landing_page_url, upc, extra_images);
                        ja = JObject.Parse(result);
                    }
                    // A non-zero code with data 2227 is not reported. Any other non-zero code,
                    // including a failed retry, sends an HTML mail with the SKU, color, size and
                    // raw reply.
                    if (ja["code"].ToString() != "0" && ja["data"].ToString() != "2227")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>" + WishSetting.UNION_MALL_ID + "上款时候出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("参数:" + sku + "|" + color + "|" + size + "|");
                        sb.AppendLine("</br>");
                        sb.AppendLine("错误信息:");
                        sb.AppendLine("</br>");
                        sb.AppendLine(result);
                        sb.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "C"),
                            WishSetting.UNION_MALL_ID + "上款时候出错", sb.ToString());
                    }
                }
                else
                {
                    // Adds one variant under parent_sku. For a new style this follows the pass-0
                    // create, so the parent exists by the time later SKUs arrive, provided that
                    // create succeeded.
                    string result = CreateProductV(parent_sku, sku, color, size, inventory, price, shipping, msrp, shipping_time, main_image);
                    JObject ja = JObject.Parse(result);
                    // Same one-time size retry as the create branch.
                    if (ja["code"].ToString() != "0" && ja["data"].ToString() == "2231")
                    {
                        size = UMProductBLL.GetSizeNameByWish(skuList[i].SizeName);
                        result = CreateProductV(parent_sku, sku, color, size, inventory, price, shipping, msrp, shipping_time, main_image);
                        ja = JObject.Parse(result);
                    }
                    //创建产品拒绝的值，
                    if (ja["code"].ToString() != "0" && ja["data"].ToString() != "2227")
                    {
                        // The mail body matches the create branch, so both paths report in one
                        // format.
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>" + WishSetting.UNION_MALL_ID + "上款时候出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("参数:" + sku + "|" + color + "|" + size + "|");
                        sb.AppendLine("</br>");
                        sb.AppendLine("错误信息:");
                        sb.AppendLine("</br>");
                        sb.AppendLine(result);
                        sb.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "C"),
                            WishSetting.UNION_MALL_ID + "上款时候出错", sb.ToString());
                    }
                }
            }
        }



        public void updateItem(string styleID)
        {
        }
        /// <summary>
        /// 更新同步库存
        /// </summary>
        /// <param name="onhand"></param>
        public void updateInventoryBySku(UmSkun onhand, ref string errmsg)
        {
            // Pushes one SKU's on-hand count and records the outcome with SaveInvyLog: Y on
            // success, F with the raw reply on failure. Stock is sent as Onhand.ToString(), so 0
            // is sent rather than left out.
            Log("更新库存" + onhand.SkunID + "|" + onhand.Onhand.ToString());
            string rev = UpdateProductInventoryV(onhand.SkunID, onhand.Onhand.ToString());
            // Everything after the request sits inside the try. A reply that is not JSON, or that
            // lacks a field read below, lands in the catch and is recorded and mailed as a
            // failure.
            try
            {
                JObject ja = JObject.Parse(rev);
                int rv = int.Parse(Tools.Instance.Analysis(ja["code"].ToString()));
                if (rv == 0)
                {
                    // int.Parse of the Onhand text requires Onhand to print as an integer.
                    UMProductBLL.Instance.SaveInvyLog(WishSetting.UNION_MALL_CHANNELID, onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "Y", "");
                    Log("更新:" + onhand.SkunID + "成功,库存:" + onhand.Onhand);
                }
                else
                {
                    // IsContinue set to true means the failure still has to be recorded and
                    // mailed. The recovery path below clears it when the SKU can be created
                    // instead.
                    bool IsContinue = true;
                    string addresult = "";

                    string color = onhand.ColorName;
                    // Only data 2016 triggers recovery by creating the variant. Any other failing
                    // code goes straight to the failure report, with the unmapped color name.
                    if (ja["data"].ToString() == "2016")
                    {
                        Log("更新库存:" + onhand.SkunID + "失败,没有包含这个SKU");
                        color = UMProductBLL.GetColorNameByWish(color);
                        // An empty mapped color skips the create. Through the check at the end, it
                        // also skips the failure record and the mail, leaving only the log line
                        // above.
                        if (!string.IsNullOrEmpty(color))
                        {
                            string size = onhand.SizeName;
                            // msrp is derived as in addItem: two decimals with a trailing .00
                            // removed.
                            string msrp = UMProductBLL.Instance.GetstyleOriPrice(WishSetting.UNION_MALL_ID, onhand.StyleID).ToString("f2");
                            msrp = msrp.Replace(".00", "");
                            string shipping = "2";
                            string shipping_time = "15-30";
                            //判断是否添加成功,失败2次跳出
                            string main_image = AddProductMainImage(onhand.StyleID, onhand.ColorID);
                            // The variant is created under its style id with the current stock, so
                            // a successful create also sets the stock this call was meant to push.
                            addresult = CreateProductV(onhand.StyleID, onhand.SkunID, color, size, onhand.Onhand.ToString(), onhand.Price, shipping, msrp, shipping_time, main_image);
                            JObject id = JObject.Parse(addresult);
                            if (id["code"].ToString() != "0")
                            {
                                // Data 2231 gets one retry with the mapped size. Only a success on
                                // that retry clears IsContinue.
                                if (id["data"].ToString() == "2231")
                                {
                                    Log("添加:" + onhand.SkunID + "失败,尺码不正确");
                                    size = UMProductBLL.GetSizeNameByWish(onhand.SizeName);
                                    addresult = CreateProductV(onhand.StyleID, onhand.SkunID, color, size, onhand.Onhand.ToString(), onhand.Price, shipping, msrp, shipping_time, main_image);
                                    id = JObject.Parse(addresult);
                                    if (id["code"].ToString() == "0")
                                        IsContinue = false;
                                }
                                else if (id["data"].ToString() == "2227")
                                {
                                    // 2227 clears IsContinue, so no failure record or mail follows
                                    // for this SKU.
                                    Log("添加:" + onhand.SkunID + "失败,已经包含这个款号");
                                    IsContinue = false;
                                }
                            }
                            else
                            {
                                // A first-try create success also clears IsContinue. No Y log
                                // entry is written on this path.
                                IsContinue = false;
                            }
                        }
                    }
                    // A failure is reported only when recovery did not clear IsContinue and a
                    // color is present. The color tested is the mapped one on the 2016 path and
                    // the raw ColorName otherwise.
                    if (IsContinue && !string.IsNullOrEmpty(color))
                    {
                        // The raw reply of the inventory update, not of any create attempt, is
                        // appended to errmsg and stored in the log.
                        errmsg = errmsg + rev;
                        UMProductBLL.Instance.SaveInvyLog(WishSetting.UNION_MALL_CHANNELID, onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "F", rev);
                        Log("更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand, "F");
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("<span>" + WishSetting.UNION_MALL_ID + "更新库存出错:");
                        sb.AppendLine("</br>");
                        sb.AppendLine("错误信息:更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand);
                        sb.AppendLine("</br>");
                        sb.AppendLine(rev);
                        sb.AppendLine("</span>");
                        SystemFunction.SendMail(Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "C"),
                            WishSetting.UNION_MALL_ID + "更新库存出错", sb.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch records the F log with whatever reply text was received, and mails
                // that text together with the exception text.
                UMProductBLL.Instance.SaveInvyLog(WishSetting.UNION_MALL_CHANNELID, onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "F", rev);
                Log("更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand, "F");
                StringBuilder sb = new StringBuilder();
                 sb.AppendLine("<span>" + WishSetting.UNION_MALL_ID + "更新库存出错:");
                sb.AppendLine("</br>");
                sb.AppendLine("错误信息:更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand);
                sb.AppendLine("</br>");
                sb.AppendLine( rev + ex.ToString());
                sb.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "C"),
                    WishSetting.UNION_MALL_ID + "更新库存出错", sb.ToString());
            }
        }

        /// <summary>更新单个SKU的价格
        /// 
        /// </summary>
        /// <param name="sku"></param>
        /// <param name="price"></param>
        public void updatePriceBysku(string sku, string price)
        {
            string updatePrice;
            // Only sku and price are non-empty, so UpdateProductV sends just those two fields and
            // the variant's other attributes stay as they are. An empty sku makes it return an
            // empty string, and JObject.Parse then throws.
            updatePrice = UpdateProductV(sku, string.Empty, price, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            JObject ja = JObject.Parse(updatePrice);
            int rev = int.Parse(Tools.Instance.Analysis(ja["code"].ToString()));
            // Success is only logged. A non-zero code is logged at level F and mailed with the raw
            // reply.
            if (rev == 0)
            {
                Log("修改价格成功!" + sku + "|" + price);
            }
            else
            {
                Log("修改价格失败!" + sku + "|" + price, "F");
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span>" + WishSetting.UNION_MALL_ID + "修改价格失败:");
                sb.AppendLine("</br>");
                sb.AppendLine("错误信息:更新:" + sku + "失败,价格:" + price);
                sb.AppendLine("</br>");
                sb.AppendLine(updatePrice);
                sb.AppendLine("</span>");
                SystemFunction.SendMail(Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "C"),
                    WishSetting.UNION_MALL_ID + "更新价格出错", sb.ToString());
            }
        }       

        
        /// <summary>
        /// 单品更新运费
        /// </summary>
        /// <param name="style"></param>
        /// <param name="shipping"></param>
        public void updateShippingBySku(string style, string shipping)
        {
            // Rows come from GetUnskunList for the style, and each row's ukgsku column is the sku
            // that gets updated. Every row is sent on its own with only the shipping field set.
            DataTable dt = UMProductBLL.Instance.GetUnskunList(WishSetting.UNION_MALL_ID, style);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string updateShipping = UpdateProductV(dt.Rows[i]["ukgsku"].ToString(), string.Empty, string.Empty, shipping , string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                JObject ja = JObject.Parse(updateShipping);
                int rev = int.Parse(Tools.Instance.Analysis(ja["code"].ToString()));
                // A failure mails and the loop carries on with the next row, so one rejected row
                // does not stop the rest.
                if (rev == 0)
                {
                    Log("修改运费价格成功!" + dt.Rows[i]["ukgsku"].ToString() + "|" + shipping);
                }
                else
                {
                    Log("修改价格失败!" + dt.Rows[i]["ukgsku"].ToString() + "|" + shipping, "F");
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<span>" + WishSetting.UNION_MALL_ID + "修改运费失败:");
                    sb.AppendLine("</br>");
                    sb.AppendLine("错误信息:更新:" + dt.Rows[i]["ukgsku"].ToString() + "失败,运费价格:" + shipping);
                    sb.AppendLine("</br>");
                    sb.AppendLine(updateShipping);
                    sb.AppendLine("</span>");
                    SystemFunction.SendMail(Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(WishSetting.UNION_MALL_ID, "C"),
                        WishSetting.UNION_MALL_ID + "更新运费出错", sb.ToString());
                }
            }
        }

        /// <summary>
        /// Parameter bag shared by every API wrapper below: each wrapper clears it, refills it and
        /// passes it to apiclick. It lives on the instance, so two wrapper calls running at once on
        /// one WishProduct would mix their parameters. After a call, its contents belong only to
        /// the last request.
        /// </summary>
        private IDictionary<string, string> ps = new Dictionary<string, string>();


        //产品
        /// <summary>创建产品
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="tags"></param>
        /// <param name="sku"></param>
        /// <param name="color"></param>
        /// <param name="size"></param>
        /// <param name="inventory"></param>
        /// <param name="price"></param>
        /// <param name="shipping"></param>
        /// <param name="msrp"></param>
        /// <param name="shipping_time"></param>
        /// <param name="main_image"></param>
        /// <param name="parent_sku"></param>
        /// <param name="brand"></param>
        /// <param name="landing_page_url"></param>
        /// <param name="upc"></param>
        /// <param name="extra_images"></param>
        /// <returns></returns>
        private string CreateProduct(string name, string description, string tags, string sku, string color, string size, string inventory, string price, string shipping, string msrp, string shipping_time, string main_image, string parent_sku, string brand, string landing_page_url, string upc, string extra_images)
        {
            string results = string.Empty;
            string percent_encoded_data = string.Empty;
            string href = string.Empty;
            // Clearing first drops the previous request's keys. Without it, Add would throw on a
            // key left over from an earlier call.
            ps.Clear();
            // href serves only as an emptiness test. With an empty name, nothing is sent and an
            // empty string is returned.
            href += (string.IsNullOrEmpty(name) ? "" : "?name=" + name);
            if (string.IsNullOrEmpty(href))
            {
                results = string.Empty;
            }
            else
            {
                ps.Add("name", name);
                // Every optional field is added only when non-empty, so callers pass string.Empty
                // to leave a field out of the request.
                if (!string.IsNullOrEmpty(description))
                {
                    ps.Add("description", description);
                }
                if (!string.IsNullOrEmpty(tags))
                {
                    ps.Add("tags", tags);
                }
                if (!string.IsNullOrEmpty(sku))
                {
                    ps.Add("sku", sku);
                }
                if (!string.IsNullOrEmpty(color))
                {
                    ps.Add("color", color);
                }
                if (!string.IsNullOrEmpty(size))
                {
                    ps.Add("size", size);
                }
                if (!string.IsNullOrEmpty(inventory))
                {
                    ps.Add("inventory", inventory);
                }
                if (!string.IsNullOrEmpty(price))
                {
                    ps.Add("price", price);
                }
                if (!string.IsNullOrEmpty(shipping))
                {
                    ps.Add("shipping", shipping);
                }
                if (!string.IsNullOrEmpty(msrp))
                {
                    ps.Add("msrp", msrp);
                }
                if (!string.IsNullOrEmpty(shipping_time))
                {
                    ps.Add("shipping_time", shipping_time);
                }
                if (!string.IsNullOrEmpty(main_image))
                {
                    ps.Add("main_image", main_image);
                }
                if (!string.IsNullOrEmpty(parent_sku))
                {
                    ps.Add("parent_sku", parent_sku);
                }
                if (!string.IsNullOrEmpty(brand))
                {
                    ps.Add("brand", brand);
                }
                if (!string.IsNullOrEmpty(landing_page_url))
                {
                    ps.Add("landing_page_url", landing_page_url);
                }
                if (!string.IsNullOrEmpty(upc))
                {
                    ps.Add("upc", upc);
                }
                if (!string.IsNullOrEmpty(extra_images))
                {
                    ps.Add("extra_images", extra_images);
                }

                // The reply is returned as raw text. Callers parse it as JSON and read its code
                // and data fields.
                results = WishAPI.Instance.apiclick(WishSetting.CreateProductUrl, ps);
            }
            return results;
        }

        /// <summary>
        /// 根据ID产看产品
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        private string RetrieveProduct(string ID)
        {
            string results = string.Empty;
            ps.Clear();
            // Without an ID, nothing is sent and an empty string is returned. The value goes out
            // under the key ID.
            if (string.IsNullOrEmpty(ID))
            {
                results = string.Empty;
            }
            else
            {
                ps.Add("ID", ID);
                results = WishAPI.Instance.apiclick(WishSetting.RetrieveProductUrl, ps);
            }
            return results;
        }

        /// <summary>
        /// 更新产品
        /// </summary>
        /// <param name="id"></param>
        /// <param name="parent_sku"></param>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="tags"></param>
        /// <param name="brand"></param>
        /// <param name="landing_page_url"></param>
        /// <param name="upc"></param>
        /// <param name="main_image"></param>
        /// <param name="extra_images"></param>
        /// <returns></returns>
        private string UpdateProduct(string id, string parent_sku, string name, string description, string tags, string brand, string landing_page_url, string upc, string main_image, string extra_images)
        {
            string results = string.Empty;
            string percent_encoded_data = string.Empty;
            string href = string.Empty;
            ps.Clear();
            // id is required, as name is in CreateProduct. Every other field is optional and left
            // out when empty, which lets UpdateDesc and UpdateImage each change only their own
            // fields.
            href += (string.IsNullOrEmpty(id) ? "" : "?id=" + id);
            if (string.IsNullOrEmpty(href))
            {
                results = string.Empty;
            }
            else
            {
                ps.Add("id", id);
                if (!string.IsNullOrEmpty(parent_sku))
                {
                    ps.Add("parent_sku", parent_sku);
                }
                if (!string.IsNullOrEmpty(name))
                {
                    ps.Add("name", name);
                }
                if (!string.IsNullOrEmpty(description))
                {
                    ps.Add("description", description);
                }
                if (!string.IsNullOrEmpty(tags))
                {
                    ps.Add("tags", tags);
                }
                if (!string.IsNullOrEmpty(brand))
                {
                    ps.Add("brand", brand);
                }
                if (!string.IsNullOrEmpty(landing_page_url))
                {
                    ps.Add("landing_page_url", landing_page_url);
                }
                if (!string.IsNullOrEmpty(upc))
                {
                    ps.Add("upc", upc);
                }
                if (!string.IsNullOrEmpty(main_image))
                {
                    ps.Add("main_image", main_image);
                }
                if (!string.IsNullOrEmpty(extra_images))
                {
                    ps.Add("extra_images", extra_images);
                }
                results = WishAPI.Instance.apiclick(WishSetting.UpdateProductUrl, ps);
            }
            return results;
        }

        /// <summary>
        /// 展示所有产品
        /// </summary>
        /// <param name="start"></param>
        /// <param name="limit"></param>
        /// <param name="since"></param>
        /// <returns></returns>
        private string ListAllProducts(string start, string limit, string since)
        {
            string results = string.Empty;
            string percent_encoded_data = string.Empty;
            string href = string.Empty;
            ps.Clear();
            href += (string.IsNullOrEmpty(start) ? "" : "?start=" + start);
            // An empty start skips the parameters but not the request.
            if (string.IsNullOrEmpty(href))
            {
                results = string.Empty;
            }
            else
            {
                ps.Add("start", start);
                if (!string.IsNullOrEmpty(limit))
                {
                    ps.Add("limit", limit);
                }
                if (!string.IsNullOrEmpty(since))
                {
                    ps.Add("since", since);
                }
            }
            // Unlike the other wrappers, apiclick sits outside the else. Even an empty start sends
            // a request, with an empty parameter set because ps was just cleared.
            results = WishAPI.Instance.apiclick(WishSetting.ListAllProductUrl, ps);
            return results;
        }

        /// <summary>
        ///在Wish网站上展示产品
        /// </summary>
        /// <param name="id"></param>
        /// <param name="parent_sku"></param>
        /// <returns></returns>
        private string EnableProduct(string id, string parent_sku)
        {
            string results = string.Empty;
            string percent_encoded_data = string.Empty;
            string href = string.Empty;
            // id is required and parent_sku is optional. An empty id returns an empty string
            // without a request.
            href += (string.IsNullOrEmpty(id) ? "" : "?id=" + id);
            ps.Clear();
            if (string.IsNullOrEmpty(href))
            {
                results = string.Empty;
            }
            else
            {
                ps.Add("id", id);
                if (!string.IsNullOrEmpty(parent_sku))
                {
                    ps.Add("parent_sku", parent_sku);
                }
                results = WishAPI.Instance.apiclick(WishSetting.EnableProductUrl, ps);
            }
            return results;
        }


        /// <summary>
        /// 在wish网站上隐藏产品
        /// </summary>
        /// <param name="id"></param>
        /// <param name="parent_sku"></param>
        /// <returns></returns>
        private string DisableProduct(string id, string parent_sku)
        {
            string results = string.Empty;
            string percent_encoded_data = string.Empty;
            string href = string.Empty;
            // Same shape as EnableProduct, but it posts to DisableProductUrl.
            href += (string.IsNullOrEmpty(id) ? "" : "?id=" + id);
            ps.Clear();
            if (string.IsNullOrEmpty(href))
            {
                results = string.Empty;
            }
            else
            {
                ps.Add("id", id);
                if (!string.IsNullOrEmpty(parent_sku))
                {
                    ps.Add("parent_sku", parent_sku);
                }
                results = WishAPI.Instance.apiclick(WishSetting.DisableProductUrl, ps);
            }
            return results;
        }

        //子产品
        /// <summary>创建子产品SKU
        /// 
        /// </summary>
        /// <param name="parent_sku"></param>
        /// <param name="sku"></param>
        /// <param name="color"></param>
        /// <param name="size"></param>
        /// <param name="inventory"></param>
        /// <param name="price"></param>
        /// <param name="shipping"></param>
        /// <param name="msrp"></param>
        /// <param name="shipping_time"></param>
        /// <param name="main_image"></param>
        /// <returns></returns>
        private string CreateProductV(string parent_sku, string sku, string color, string size, string inventory, string price, string shipping, string msrp, string shipping_time, string main_image)
        {
            string results = string.Empty;
            string href = string.Empty;
            ps.Clear();
            // parent_sku is the required key; this file's callers pass the style id. sku, color,
            // size and the remaining fields are added only when non-empty.
            href += (string.IsNullOrEmpty(parent_sku) ? "" : "?parent_sku=" + parent_sku);
            if (string.IsNullOrEmpty(href))
            {
                results = string.Empty;
            }
            else
            {

                ps.Add("parent_sku", parent_sku);
                if (!string.IsNullOrEmpty(sku))
                {
                    ps.Add("sku", sku);
                }
                if (!string.IsNullOrEmpty(color))
                {
                    ps.Add("color", color);
                }
                if (!string.IsNullOrEmpty(size))
                {
                    ps.Add("size", size);
                }
                if (!string.IsNullOrEmpty(inventory))
                {
                    ps.Add("inventory", inventory);
                }
                if (!string.IsNullOrEmpty(price))
                {
                    ps.Add("price", price);
                }
                if (!string.IsNullOrEmpty(shipping))
                {
                    ps.Add("shipping", shipping);
                }
                if (!string.IsNullOrEmpty(msrp))
                {
                    ps.Add("msrp", msrp);
                }
                if (!string.IsNullOrEmpty(shipping_time))
                {
                    ps.Add("shipping_time", shipping_time);
                }
                if (!string.IsNullOrEmpty(main_image))
                {
                    ps.Add("main_image", main_image);
                }

                results = WishAPI.Instance.apiclick(WishSetting.CreateProductVUrl, ps);
            }
            return results;
        }

        /// <summary>根据子产品Sku获取产品
        /// 
        /// </summary>
        /// <param name="sku"></param>
        /// <returns></returns>
        private string RetrieveProductV(string sku)
        {
            string results = string.Empty;
            ps.Clear();
            // An empty sku returns an empty string without a request.
            if (string.IsNullOrEmpty(sku))
            {
                results = string.Empty;
            }
            else
            {
                ps.Add("sku", sku);
                results = WishAPI.Instance.apiclick(WishSetting.RetrieveProductVUrl, ps);
            }
            return results;
        }

        /// <summary>
        /// 跟新子产品SKU
        /// </summary>
        /// <param name="sku"></param>
        /// <param name="inventory"></param>
        /// <param name="price"></param>
        /// <param name="shipping"></param>
        /// <param name="enabled"></param>
        /// <param name="size"></param>
        /// <param name="color"></param>
        /// <param name="msrp"></param>
        /// <param name="shipping_time"></param>
        /// <param name="main_image"></param>
        /// <returns></returns>
        private string UpdateProductV(string sku, string inventory, string price, string shipping, string enabled, string size, string color, string msrp, string shipping_time, string main_image)
        {
            string results = string.Empty;
            string href =  string.Empty;
            // sku is required. Each of the nine optional fields goes into the request only when
            // non-empty, so updatePriceBysku and updateShippingBySku can each change a single
            // field.
            href +=  (string.IsNullOrEmpty(sku) ? "" : "?sku=" + sku);
            ps.Clear();
            if (string.IsNullOrEmpty(href))
            {
                results = string.Empty;
            }
            else
            {
                ps.Add("sku", sku);
                if (!string.IsNullOrEmpty(inventory))
                {
                    ps.Add("inventory", inventory);
                }
                if (!string.IsNullOrEmpty(price))
                {
                    ps.Add("price", price);
                }
                if (!string.IsNullOrEmpty(shipping))
                {
                    ps.Add("shipping", shipping);
                }
                if (!string.IsNullOrEmpty(enabled))
                {
                    ps.Add("enabled", enabled);
                }
                if (!string.IsNullOrEmpty(size))
                {
                    ps.Add("size", size);
                }
                if (!string.IsNullOrEmpty(color))
                {
                    ps.Add("color", color);
                }
                if (!string.IsNullOrEmpty(msrp))
                {
                    ps.Add("msrp", msrp);
                }
                if (!string.IsNullOrEmpty(shipping_time))
                {
                    ps.Add("shipping_time", shipping_time);
                }
                if (!string.IsNullOrEmpty(main_image))
                {
                    ps.Add("main_image", main_image);
                }
                results = WishAPI.Instance.apiclick(WishSetting.UpdateProductVUrl, ps);
            }
            return results;
        }

        /// <summary>列出所有子产品Sku
        /// 
        /// </summary>
        /// <param name="start"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        private string ListAllProductsV(string start, string limit)
        {
            string results = string.Empty;
            ps.Clear();
            // Here an empty start returns an empty string without sending a request, unlike
            // ListAllProducts.
            if (string.IsNullOrEmpty(start))
            {
                results = string.Empty;
            }
            else
            {
                ps.Add("start", start);
                if (!string.IsNullOrEmpty(limit))
                {
                    ps.Add("limit", limit);
                }
                results = WishAPI.Instance.apiclick(WishSetting.ListAllProductVUrl, ps);
            }
            return results;
        }

        /// <summary>
        /// 展示子产品
        /// </summary>
        /// <param name="sku"></param>
        /// <returns></returns>
        private string EnableProductV(string sku)
        {
            string results = string.Empty;
            ps.Clear();
            // An empty sku returns an empty string without a request; otherwise only the sku is
            // posted to EnableProductVUrl.
            if (string.IsNullOrEmpty(sku))
            {
                results = string.Empty;
            }
            else
            {
                ps.Add("sku", sku);
                results = WishAPI.Instance.apiclick(WishSetting.EnableProductVUrl, ps);
            }
            return results;
        }

        /// <summary>
        /// 隐藏子产品
        /// </summary>
        /// <param name="sku"></param>
        /// <returns></returns>
        private string DisableProductV(string sku)
        {
            string results = string.Empty;
            ps.Clear();
            // Mirrors EnableProductV but posts to DisableProductVUrl.
            if (string.IsNullOrEmpty(sku))
            {
                results = string.Empty;
            }
            else
            {
                ps.Add("sku", sku);
                results = WishAPI.Instance.apiclick(WishSetting.DisableProductVUrl, ps);
            }
            return results;
        }

        /// <summary>
        /// 更新子产品库存
        /// </summary>
        /// <param name="sku"></param>
        /// <param name="inventory"></param>
        /// <returns></returns>
        private string UpdateProductInventoryV(string sku, string inventory)
        {
            string results = string.Empty;
            string href = string.Empty;
            href += (string.IsNullOrEmpty(sku) ? "" : "?sku=" + sku);
            ps.Clear();
            if (string.IsNullOrEmpty(href))
            {
                results = string.Empty;
            }
            else
            {
                ps.Add("sku", sku);
                // An empty inventory leaves the key out, but 0 is a non-empty string and is sent.
                if (!string.IsNullOrEmpty(inventory))
                {
                    ps.Add("inventory", inventory);
                }
                results = WishAPI.Instance.apiclick(WishSetting.UpdateProductInventoryVUrl, ps);
            }
            return results;
        }

        /// <summary>
        /// 获取图片信息
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="ColrID"></param>
        /// <returns></returns>
        private string AddProductMainImage(string styleID, string ColrID)
        {
            string imgUrl = "";
            // The folder is the photo share root plus the style id. A missing folder returns an
            // empty string at once, without going through ConvertUrl.
            string path = @"\\photos.example\productphoto\" + styleID;

            // Patterns are tried in a fixed order and the first one with a match wins. First come
            // the _2_ names with _3_ at 1000 and then 0800, then _2_ with _1_, and last the _1_
            // names with any middle part. The ? and * are file-system wildcards for
            // Directory.GetFiles.
            string pathimg = ColrID + "_2_?_3_1000_1000.jpg";
            if (!Directory.Exists(path))
            {
                return "";
            }
            string[] filePaths = Directory.GetFiles(path, pathimg); //binFiles为返回的满足条件的文件数组

            if (filePaths.Length != 0)
            {
                // When several files match, only the first entry GetFiles returns is used.
                imgUrl = filePaths[0];
            }
            if(string.IsNullOrEmpty(imgUrl))
            {
                pathimg = ColrID + "_2_?_3_0800_0800.jpg";
                filePaths = Directory.GetFiles(path, pathimg); //binFiles为返回的满足条件的文件数组
                if (filePaths.Length != 0)
                {
                    imgUrl = filePaths[0];
                }
            }

            if(string.IsNullOrEmpty(imgUrl))
            {
                pathimg = ColrID + "_2_?_1_1000_1000.jpg";
                filePaths = Directory.GetFiles(path, pathimg); //binFiles为返回的满足条件的文件数组
                if (filePaths.Length != 0)
                {
                    imgUrl = filePaths[0];
                }
            }
            if (string.IsNullOrEmpty(imgUrl))
            {
                pathimg = ColrID + "_2_?_1_1000_1000.jpg";
                filePaths = Directory.GetFiles(path, pathimg); //binFiles为返回的满足条件的文件数组
                if (filePaths.Length != 0)
                {
                    imgUrl = filePaths[0];
                }
            }
            if (string.IsNullOrEmpty(imgUrl))
            {
                pathimg = ColrID + "_2_?_1_0800_0800.jpg";
                filePaths = Directory.GetFiles(path, pathimg); //binFiles为返回的满足条件的文件数组
                if (filePaths.Length != 0)
                {
                    imgUrl = filePaths[0];
                }
            }
            if (string.IsNullOrEmpty(imgUrl))
            {
                // The * accepts any run of characters between the color prefix and the size
                // suffix, so this is the widest pattern tried.
                pathimg = ColrID + "_1_*_1000_1000.jpg";
                filePaths = Directory.GetFiles(path, pathimg); //binFiles为返回的满足条件的文件数组
                if (filePaths.Length != 0)
                {
                    imgUrl = filePaths[0];
                }
            }
            if (string.IsNullOrEmpty(imgUrl))
            {
                pathimg = ColrID + "_1_*_0800_0800.jpg";
                filePaths = Directory.GetFiles(path, pathimg); //binFiles为返回的满足条件的文件数组
                if (filePaths.Length != 0)
                {
                    imgUrl = filePaths[0];
                }
            }
            // ConvertUrl turns the share path into a web URL. An empty imgUrl stays empty, and
            // callers then leave main_image out of their requests.
            imgUrl = ConvertUrl(imgUrl);
            return imgUrl;
        }


        /// <summary>
        /// 获取图片信息
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        private string AddProductDetailImage(string styleID)
        {
            string imgUrl = "";
            string path = @"\\photos.example\productphoto\" + styleID;
            return imgUrl;
        }


       

        /// <summary>
        /// 转换URL
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string ConvertUrl(string path)
        {
            string url = path;
            // The share root is replaced by the image host's URL prefix, then every backslash
            // becomes a forward slash. For example, root\style\file.jpg becomes the prefix
            // followed by style/file.jpg. A null path throws on Replace.
            url = path.Replace(@"\\photos.example\", "http://images.shop.example/").Replace(@"\","/");
            return url;
        }
    }
}
