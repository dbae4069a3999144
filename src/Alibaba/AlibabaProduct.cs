using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Xml.Serialization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Security;
using System.Data;
using System.Collections;

using System.Windows.Forms;



using System.Drawing;
using System.Drawing.Imaging;
using System.Web.Configuration;


using System.Threading;
using System.Linq.Expressions;
using System.Web.Services;

using UnionMallBll;
using Tiger.Common;
using UnionMallEntity;


using DownLoadPhoto;


using Newtonsoft.Json.Linq;
using Newtonsoft.Json;




using System.Web.Hosting;

using System.Runtime.Serialization.Json;


namespace UnionMallSync.Alibaba
{
    /// <summary>
    /// Implements ISyncProduct for the 1688 marketplace. The only state kept between calls is the
    /// Errmsg field; catalogue data, inventory, cached image URLs and marketplace data are all
    /// fetched again on each call.
    /// </summary>
    public class AlibabaProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Error text shared by UpdateOnhand and UpdateProperties, which pass it by ref into the
        /// update methods, where messages are appended. Nothing in this class resets it, so on a
        /// long-lived instance the text grows across calls.
        /// </summary>
        private string Errmsg = string.Empty;
        
        
        /// <summary>
        /// The type argument plays no part: every call pages through all listed offers via
        /// GetItemNew, and the error text that GetItemNew writes to the local variable is dropped
        /// when the method returns.
        /// </summary>
        public void DownloadSku(string type)
        {
            string errmsg = "";
            this.GetItemNew(ref errmsg);
        }

        #region 方法
        /// <summary>
        /// A 15-character ID (checked after trimming) is handled as a single SKU; any other length
        /// is handled as a whole style. UpdateSkuQuantity then uses the first 11 characters as the
        /// style, and updateStyleInvy trims longer IDs to 11. Only the length test uses the trimmed
        /// value; the ID is passed on exactly as received.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
          
            if (styleID.Trim().Length == 15)
            {
                this.UpdateSkuQuantity(styleID, ref Errmsg);
                
            }
            else
            {
                this.updateStyleInvy(styleID, ref Errmsg);
            }
        }

        /// <summary>
        /// Rebuilds the marketplace offer(s) for the style from the catalogue, or uploads the style
        /// when no offer is recorded for it; see updatestyleprop.
        /// </summary>
        public void UpdateProperties(string styleID)
        {
            this.updatestyleprop(styleID, ref Errmsg);
        }
        #endregion

        /// <summary>
        /// 上款
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="errmsg"></param>
        public void uploadproduct_new(string styleID, ref string errmsg)
        {
            // Publishes a style as a new wholesale offer through alibaba.product.add. The payload
            // is a flat string dictionary in which nested parts (image, shippingInfo, skuInfos,
            // attributes, saleInfo) are JSON serialised to text. Price, title, description,
            // category attributes, images, per-SKU rows and tiered pricing all come from the
            // catalogue for the stocked SKUs that GetStyleWSInvy returns. On success the new
            // productID is read back through GetSkuns; otherwise the raw response is appended to
            // errmsg. Images are uploaded as part of building the payload, so they reach the image
            // bank even when the add call is refused.
            List<UmSkun> aSkun = UMProductBLL.Instance.GetStyleWSInvy(styleID, AlibabaSetting.UNION_MALL_ID, 3);
            // Only SKUs returned for the mall are published; an empty list skips everything and
            // replaces errmsg with a no-stock message instead of appending to it.
            if (aSkun.Count > 0)
            {
                long categoryID;
                string orgiprc;
                string prc = "0";
                string title = "";
                string desc = String.Empty;
                string colr = String.Empty;
                //单品类目主营类目
                categoryID = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(AlibabaSetting.UNION_MALL_ID, styleID) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(AlibabaSetting.UNION_MALL_ID, styleID));
                // An empty default category is mapped to the sentinel "999" and treated as not
                // chosen, so the method logs and stops before any image upload or API call. A
                // category ID that is not numeric makes long.Parse throw and the exception reaches
                // the caller.
                if (categoryID == 999)
                {
                    Log(styleID + "没有选择" + AlibabaSetting.UNION_MALL_NAME + "Category", "");
                    errmsg = errmsg + "没有选择" + AlibabaSetting.UNION_MALL_NAME + "Category";
                    return;
                }

                List<string> aCustomerCategoryList = UMCategoryBLL.Instance.GetItemCustomerCategoryList(AlibabaSetting.UNION_MALL_ID, styleID);
                
                // The back-order date is used only when the generated title is built below.
                string backOrderDate = UMProductBLL.Instance.GetStyleBackOrderDate(styleID);

                // prc starts as "0", so this branch always runs and the selling price comes from
                // the catalogue, formatted with two decimals, e.g. 199 becomes "199.00".
                if (Decimal.Parse(prc) == Decimal.Zero)
                {
                    prc = UMProductBLL.Instance.GetstylePrice(AlibabaSetting.UNION_MALL_ID, styleID).ToString("f2");
                }
                orgiprc = UMProductBLL.Instance.GetstyleOriPrice(AlibabaSetting.UNION_MALL_ID, styleID).ToString("f2");
                
                // Drops a ".00" fraction so whole prices read as integers: "199.00" becomes "199"
                // while "199.50" stays as is. Decimal.Parse below accepts both forms.
                orgiprc = orgiprc.Replace(".00", "");
                //从视图取得店铺名称styleid desc
                if (String.IsNullOrEmpty(title))
                {
                    // title starts empty, so a per-mall special title is always looked up first;
                    // the generated title below is used only when none is stored.
                    title = UMProductBLL.Instance.GetStyleTitleSpecial(AlibabaSetting.UNION_MALL_ID, styleID, 0, 0);
                }
                if (String.IsNullOrEmpty(title))
                {
                    // The generated title joins the mall's title head, the style name and the
                    // first eight characters of styleID, then lets Tools.GetTitle rework it using
                    // both prices, the back-order date and the style. styleID must be at least
                    // eight characters long or Substring throws.
                    title = UMProductBLL.Instance.GetStyleTitleHead(styleID, AlibabaSetting.UNION_MALL_ID)
                    + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);

                    title = Tools.Instance.GetTitle(AlibabaSetting.UNION_MALL_ID, title, orgiprc, prc, backOrderDate, styleID);
                }

                // Colour choice: the style's "UpdateImage" setting for this mall first, then the
                // style's default colour. This colour decides which photos become the main images
                // and the description.
                if (String.IsNullOrEmpty(colr)) colr = UMProductBLL.Instance.GetStyleSetting(AlibabaSetting.UNION_MALL_ID, styleID, "UpdateImage");
                if (String.IsNullOrEmpty(colr)) colr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                string styledesc = UMProductBLL.Instance.GetStyleDesc(styleID);
               
                // The HTML description is built for the chosen colour; line breaks are then
                // removed before the product photo links are replaced.
                desc = UMProductBLL.GetHtmlDesc(AlibabaSetting.UNION_MALL_ID, styleID, colr, styledesc);
                desc = desc.Replace("\n", "");
                // The generated HTML has its product-photo links swapped for uploaded copies
                // before it is sent to the add call.
                desc = CheckHtml(desc, styleID);

                string productFeatures = "";
                string name = "";
                string productFeaturesSku = "";
                string nameSku = "";
                // Sale-property rows for the category: type 1 supplies the attribute ID and name
                // used for colour, type 2 those used for size. Only the first row of each is read;
                // with no row the ID and name stay empty and are still sent in the SKU and
                // attribute entries below.
                DataTable dtCateBaoBei = UMPropertyBLL.Instance.GetTBSaleProp(categoryID.ToString(), 1, AlibabaSetting.UNION_MALL_ID);
                if (dtCateBaoBei.Rows.Count > 0)
                {
                    productFeatures = dtCateBaoBei.Rows[0]["upppid"].ToString();
                    name = dtCateBaoBei.Rows[0]["upname"].ToString();
                }
                dtCateBaoBei = UMPropertyBLL.Instance.GetTBSaleProp(categoryID.ToString(), 2, AlibabaSetting.UNION_MALL_ID);
                if (dtCateBaoBei.Rows.Count > 0)
                {
                    productFeaturesSku = dtCateBaoBei.Rows[0]["upppid"].ToString();
                    nameSku = dtCateBaoBei.Rows[0]["upname"].ToString();
                }

                // The add call takes string parameters only, so nested JSON parts below are added
                // as serialised text.
                IDictionary<string, string> param = new Dictionary<string, string>();
                param.Add("productType", "wholesale");
                param.Add("categoryID", categoryID.ToString());
                param.Add("subject", title);
                param.Add("description", desc);
                param.Add("language", "CHINESE");
                param.Add("periodOfValidity", "180");
                param.Add("bizType", "1");
                param.Add("pictureAuth", "false".ToLower());
                param.Add("webSite", "1688");
                DataTable aBaoBei = UMPropertyBLL.Instance.GetProductPropsDT(AlibabaSetting.UNION_MALL_ID, styleID);
                

                JObject baobei = new JObject();
                JArray baobeiArr = new JArray();
                // One attribute entry per stored property row, with the value's display name and
                // any "%" characters removed. Property must parse as a long, otherwise long.Parse
                // throws and nothing is sent.
                foreach (DataRow rowjd in aBaoBei.Rows)
                {
                    baobei = new JObject();
                    string property = rowjd["Property"].ToString();
                    string propName = rowjd["PropName"].ToString();
                    string PropValue = rowjd["PropValue"].ToString();            
                    string valueName = rowjd["ValueName"].ToString();
                    valueName = valueName.Replace("%", "");

                    baobei.Add("attributeID", JToken.FromObject(long.Parse(property)));
                    baobei.Add("attributeName", JToken.FromObject(propName));
                    baobei.Add("value", JToken.FromObject(valueName));
                    baobei.Add("isCustom", JToken.FromObject(false));
                    baobeiArr.Add(baobei);
                }

                // Attribute 1398 carries styleID. GetSkuns and GetSearchItem later read attribute
                // 1398 back as the style of an offer, so an offer without it cannot be matched to
                // local data.
                baobei = new JObject();
                baobei.Add("attributeID", JToken.FromObject(1398));
                baobei.Add("attributeName", JToken.FromObject("货号"));
                baobei.Add("value", JToken.FromObject(styleID));
                baobei.Add("isCustom", JToken.FromObject(false));
                baobeiArr.Add(baobei);

                // Attribute 2176 is always sent with the same fixed brand value, whatever the
                // style.
                baobei = new JObject();
                baobei.Add("attributeID", JToken.FromObject(2176));
                baobei.Add("attributeName", JToken.FromObject("品牌"));
                baobei.Add("value", JToken.FromObject("安途"));
                baobei.Add("isCustom", JToken.FromObject(false));
                baobeiArr.Add(baobei);

                
                List<string> imagelist = new List<string>();
                // Main images use photo positions 1 to 5 of the chosen colour. A position with no
                // file, or whose upload returns an empty URL, is skipped, so the list holds
                // between zero and five URLs.
                for (int i = 1; i < 6; i++)
                {
                    string pic = GetPhotoPath(AlibabaSetting.UNION_MALL_ID,styleID, colr, i);
                    if (pic.Length == 0)
                    {

                    }
                    else
                    {
                        FileInfo fileinfo = new FileInfo(pic);
                        string pic_url = this.UploadImageByChannelLocal(styleID, pic, fileinfo.Name, "icons", AlibabaSetting.UNION_MALL_CHANNEL);
                        if (!string.IsNullOrEmpty(pic_url))
                        {
                            imagelist.Add(pic_url);
                        }
                    }
                }

                JObject imageObj = new JObject();
                imageObj.Add("images", JToken.FromObject(imagelist));
                param.Add("image", imageObj.ToString());
                //运费
                JObject shippingInfo = new JObject();
                // Freight template and dispatch address come from AlibabaSetting; the unit weight
                // is a fixed 0.5 for every style.
                shippingInfo.Add("freightTemplateID", JToken.FromObject(AlibabaSetting.freightid));
                shippingInfo.Add("sendGoodsAddressId",JToken.FromObject(AlibabaSetting.sendGoodsID));
                shippingInfo.Add("unitWeight", JToken.FromObject(0.5));
                param.Add("shippingInfo", shippingInfo.ToString());
                //销售信息
                JObject saleInfo = new JObject();
                saleInfo.Add("supportOnlineTrade", JToken.FromObject(true));
                saleInfo.Add("mixWholeSale", JToken.FromObject(true));
                saleInfo.Add("priceAuth", JToken.FromObject(false));
                saleInfo.Add("unit", JToken.FromObject("件"));
                saleInfo.Add("minOrderQuantity", JToken.FromObject(1));
                saleInfo.Add("saleType",JToken.FromObject("normal"));


                // Total stock across all SKUs; it becomes amountOnSale and decides below whether
                // tiered prices are sent.
                long saleCount = 0;
                foreach (UmSkun iskun in aSkun)
                {
                    saleCount += iskun.Onhand;
                }

                JArray skuinfos = new JArray();
                JArray skupics = new JArray();
                List<string> colrlist = new List<string>();
                List<string> sizelist = new List<string>();

                // Caches the uploaded colour image per StyleID+ColorID, so each colour's image
                // (photo position 6) is looked up and uploaded once per call. An empty result is
                // cached too, so a colour with no image is not tried again for its other sizes.
                IDictionary<string, string> skucolrPic = new Dictionary<string, string>();
                foreach (UmSkun isku in aSkun)
                {
                    JObject skuinfo = new JObject();
                    // cargoNumber holds the local SKU ID; GetSkuns, UpdateSkuQuantity and
                    // updateStyleInvy match marketplace SKUs to local ones by this value.
                    skuinfo.Add("cargoNumber", JToken.FromObject(isku.SkunID));
                    skuinfo.Add("amountOnSale", JToken.FromObject(isku.Onhand));
                    skuinfo.Add("retailPrice", JToken.FromObject(Decimal.Parse(orgiprc)));
                    skuinfo.Add("price", JToken.FromObject(Decimal.Parse(prc)));

                    JArray colrSizeArray = new JArray();
                    JObject obj = new JObject();
                    // A colour value is the colour ID and name joined by a space, e.g. ColorID
                    // "04" and ColorName "Navy" give "04 Navy". The same text is used in the SKU
                    // attributes and in the offer-level attribute list.
                    string thisColorvalueName = (isku.ColorID + " " + isku.ColorName);
                    // Each SKU carries two attribute pairs: size under the type-2 attribute ID,
                    // then colour under the type-1 attribute ID, with the colour image when one
                    // was uploaded.
                    obj.Add("attributeID", JToken.FromObject(productFeaturesSku));
                    obj.Add("attributeValue", JToken.FromObject(isku.SizeName));
                    colrSizeArray.Add(obj);

                    obj = new JObject();
                    obj.Add("attributeID", JToken.FromObject(productFeatures));
                    obj.Add("attributeValue", JToken.FromObject(thisColorvalueName));

                    
                    string skuColrPic = "";
                    if (skucolrPic.ContainsKey(isku.StyleID + isku.ColorID))
                    {
                        skuColrPic = skucolrPic[isku.StyleID + isku.ColorID];
                    }
                    else
                    {
                        string pic = GetPhotoPath(AlibabaSetting.UNION_MALL_ID, styleID, isku.ColorID, 6);
                        if (pic.Length > 0)
                        {
                            FileInfo fileinfo = new FileInfo(pic);
                            skuColrPic = this.UploadImageByChannelLocal(styleID, pic, fileinfo.Name, "icons", AlibabaSetting.UNION_MALL_CHANNEL);
                        }
                        skucolrPic.Add(isku.StyleID + isku.ColorID, skuColrPic);
                    }
                    if (!String.IsNullOrEmpty(skuColrPic))
                    {
                        obj.Add("skuImageUrl", JToken.FromObject(skuColrPic));
                    }
                    colrSizeArray.Add(obj);

                    // Each distinct colour and each distinct size is added to the offer-level
                    // attributes once. With 2 colours in 3 sizes there are 6 SKU rows but only 2
                    // colour and 3 size attribute entries.
                    if (!colrlist.Contains(isku.StyleID + isku.ColorID))
                    {
                        obj = new JObject();
                        obj.Add("attributeID", JToken.FromObject(productFeatures));
                        obj.Add("attributeName", JToken.FromObject(name));
                        obj.Add("value", JToken.FromObject(thisColorvalueName));
                        obj.Add("isCustom", JToken.FromObject(false));
                        baobeiArr.Add(obj);
                        colrlist.Add(isku.StyleID + isku.ColorID);
                    }
                    if (!sizelist.Contains(isku.SizeID))
                    {
                        obj = new JObject();
                        obj.Add("attributeID", JToken.FromObject(productFeaturesSku));
                        obj.Add("attributeName", JToken.FromObject(nameSku));
                        obj.Add("value", JToken.FromObject(isku.SizeName));
                        obj.Add("isCustom", JToken.FromObject(false));
                        baobeiArr.Add(obj);
                        sizelist.Add(isku.SizeID);
                    }





                    skuinfo.Add("attributes", JToken.FromObject(colrSizeArray));
                    skuinfos.Add(skuinfo);

                }

                param.Add("skuInfos", skuinfos.ToString());

                // Stock of 50 units or more switches the offer to tiered quoting based on the
                // original price.
                saleInfo.Add("amountOnSale", JToken.FromObject(saleCount));
                // Tiers start at 5, 10 and 50 units at 70%, 60% and 50% of the original price; for
                // an original price of 199 that is 139.30, 119.40 and 99.50. quoteType 2 goes with
                // these tiers.
                if (saleCount >= 50)
                {
                    //有阶梯价格
                    JArray priceRanges = new JArray();

                    JObject res = new JObject();
                    res.Add("startQuantity", JToken.FromObject(5));
                    res.Add("price", JToken.FromObject(Decimal.Parse(orgiprc) * (decimal)0.7));
                    priceRanges.Add(res);


                    res = new JObject();
                    res.Add("startQuantity", JToken.FromObject(10));
                    res.Add("price", JToken.FromObject(Decimal.Parse(orgiprc) * (decimal)0.6));
                    priceRanges.Add(res);

                    res = new JObject();
                    res.Add("startQuantity", JToken.FromObject(50));
                    res.Add("price", JToken.FromObject(Decimal.Parse(orgiprc) * (decimal)0.5));
                    priceRanges.Add(res);

                    saleInfo.Add("priceRanges", JToken.FromObject(priceRanges));
                    saleInfo.Add("quoteType", JToken.FromObject(2));
                }
                else
                {
                    //无阶梯价格
                    JArray priceRanges = new JArray();
                    JObject res = new JObject();
                    res.Add("startQuantity", JToken.FromObject(1));
                    // Below 50 units there is one tier from a single unit at the selling price,
                    // sent as its "f2" text, with quoteType 1.
                    res.Add("price", JToken.FromObject(prc));
                    priceRanges.Add(res);

                    saleInfo.Add("priceRanges", JToken.FromObject(priceRanges));
                    saleInfo.Add("quoteType", JToken.FromObject(1));
                }
                param.Add("attributes", baobeiArr.ToString());
                param.Add("saleInfo", saleInfo.ToString());

                string strSearch = "";
                // Sends the add request; the response text is parsed as JSON, so a non-JSON reply
                // throws to the caller.
                strSearch = AlibabaAPI.Instance.apiclick("param2/1/com.alibaba.product/alibaba.product.add", param);
      
                JObject response = JObject.Parse(strSearch);
                // A productID in the response means the offer was created; GetSkuns then reads it
                // back and saves its offer and spec IDs locally. Any other reply is appended to
                // errmsg as raw text.
                if (response["productID"] != null)
                {
                    string offerID = response["productID"].ToString();
                    this.GetSkuns(offerID);
                }
                else
                {
                    errmsg = errmsg + strSearch;
                }




            }
            else
            {
                // Replaces errmsg rather than appending, unlike the other failure paths of this
                // method.
                errmsg = "无库存，请确认库存情况和是否设置了该款1688上款操作";
            }
        }
        /// <summary>
        /// 测试上款
        /// </summary>
        /// <param name="styleID"></param>

        public void uploadproduct_test(string styleID)
        {
            // Sends an add request whose category, subject, description, image URLs and colour and
            // size values are fixed in the code; only the stored property rows and attribute 1398
            // depend on styleID. It sends no SKU rows and no price tiers, and the parsed response
            // is neither checked nor stored.
            IDictionary<string, string> param = new Dictionary<string, string>();
            param.Add("productType", "wholesale");
            param.Add("categoryID", "1031890");
            param.Add("subject", "安途短裤男装舒适麻棉色织修身窄脚休闲五分裤01106234");
            param.Add("description", "安途短裤男装舒适麻棉色织修身窄脚休闲五分裤html");
            param.Add("language",  "CHINESE");
            param.Add("periodOfValidity","180");
            param.Add("bizType", "1");
            param.Add("pictureAuth","false".ToLower());
            param.Add("webSite","1688");


            // The five image URLs are marketplace-hosted addresses fixed in the code; no local
            // photo lookup or upload takes place.
            List<string> imagelist = new List<string>();
            //1
            string pic = "http://cbu01.alicdn.com/img/ibank/2016/481/632/3349236184_739479158.jpg";
            if (!string.IsNullOrEmpty(pic))
            {
                imagelist.Add(pic);
            }
            pic = "http://cbu01.alicdn.com/img/ibank/2016/762/058/3348850267_739479158.jpg";
            if (!string.IsNullOrEmpty(pic))
            {
                imagelist.Add(pic);
            }
            pic = "http://cbu01.alicdn.com/img/ibank/2016/711/958/3348859117_739479158.jpg";
            if (!string.IsNullOrEmpty(pic))
            {
                imagelist.Add(pic);
            }
            pic = "http://cbu01.alicdn.com/img/ibank/2016/615/658/3348856516_739479158.jpg";
            if (!string.IsNullOrEmpty(pic))
            {
                imagelist.Add(pic);
            }
            pic = "http://cbu01.alicdn.com/img/ibank/2016/438/058/3348850834_739479158.jpg";
            if (!string.IsNullOrEmpty(pic))
            {
                imagelist.Add(pic);
            }

            JObject imageObj = new JObject();
            imageObj.Add("images", JToken.FromObject(imagelist));
            param.Add("image", imageObj.ToString());

            //运费
            JObject shippingInfo = new JObject();
            shippingInfo.Add("freightTemplateID", JToken.FromObject(AlibabaSetting.freightid));
            shippingInfo.Add("sendGoodsAddressId", JToken.FromObject(AlibabaSetting.sendGoodsID));
            shippingInfo.Add("unitWeight", JToken.FromObject(0.5));
            param.Add("shippingInfo", shippingInfo.ToString());
            //销售信息
            JObject saleInfo = new JObject();
            saleInfo.Add("supportOnlineTrade", JToken.FromObject(true));
            saleInfo.Add("mixWholeSale", JToken.FromObject(true));
            saleInfo.Add("priceAuth", JToken.FromObject(false));
            saleInfo.Add("unit", JToken.FromObject("件"));
            saleInfo.Add("minOrderQuantity", JToken.FromObject(1));
            saleInfo.Add("saleType", JToken.FromObject("normal"));
            param.Add("saleInfo", saleInfo.ToString());

            // Property rows are turned into attribute entries the same way as in
            // uploadproduct_new, including removal of "%" from value names.
            DataTable aBaoBei = UMPropertyBLL.Instance.GetProductPropsDT(AlibabaSetting.UNION_MALL_ID, styleID);
            JObject baobei = new JObject();
            JArray baobeiArr = new JArray();
            foreach (DataRow rowjd in aBaoBei.Rows)
            {
                baobei = new JObject();
                string property = rowjd["Property"].ToString();
                string propName = rowjd["PropName"].ToString();
                string PropValue = rowjd["PropValue"].ToString();
                string valueName = rowjd["ValueName"].ToString();
                valueName = valueName.Replace("%", "");

                baobei.Add("attributeID", JToken.FromObject(long.Parse(property)));
                baobei.Add("attributeName", JToken.FromObject(propName));
                baobei.Add("value", JToken.FromObject(valueName));
                baobei.Add("isCustom", JToken.FromObject(false));
                baobeiArr.Add(baobei);
            }
            baobei = new JObject();
            baobei.Add("attributeID", JToken.FromObject(1398));
            baobei.Add("attributeName", JToken.FromObject("货号"));
            baobei.Add("value", JToken.FromObject(styleID));
            baobei.Add("isCustom", JToken.FromObject(false));
            baobeiArr.Add(baobei);

            baobei = new JObject();
            baobei.Add("attributeID", JToken.FromObject(2176));
            baobei.Add("attributeName", JToken.FromObject("品牌"));
            baobei.Add("value", JToken.FromObject("安途"));
            baobei.Add("isCustom", JToken.FromObject(false));
            baobeiArr.Add(baobei);

            // Fixed colour and size entries are added in place of the per-SKU colours and sizes
            // that uploadproduct_new derives from stock.
            baobei = new JObject();
            baobei.Add("attributeID", JToken.FromObject(3216));
            baobei.Add("attributeName", JToken.FromObject("颜色"));
            baobei.Add("value", JToken.FromObject("04 海军蓝/格子蓝"));
            baobei.Add("isCustom", JToken.FromObject(false));
            baobeiArr.Add(baobei);

            baobei = new JObject();
            baobei.Add("attributeID", JToken.FromObject(450));
            baobei.Add("attributeName", JToken.FromObject("尺码"));
            baobei.Add("value", JToken.FromObject("28码(160/70A)"));
            baobei.Add("isCustom", JToken.FromObject(false));
            baobeiArr.Add(baobei);


            param.Add("attributes", baobeiArr.ToString());


            string strSearch = "";
            strSearch = AlibabaAPI.Instance.apiclick("param2/1/com.alibaba.product/alibaba.product.add", param);

            JObject response = JObject.Parse(strSearch);

        }


        /// <summary>
        /// 商品发布更新
        /// </summary>
        /// <param name="styleID"></param>
        /// <param name="offerId"></param>
        public void Updateproduct(string styleID, string offerId)
        {
            // Rewrites an existing offer in full through alibaba.product.edit, using the same
            // catalogue lookups as uploadproduct_new. Here the whole product is built as one
            // JObject, keeping nested parts as objects, and sent serialised under productInfo with
            // status "online". A missing category or empty stock ends the method with at most a
            // log line; an error reply is logged and mailed, and a reply carrying productID
            // triggers GetSkuns. Failures are not returned to the caller.
            List<UmSkun> aSkun = UMProductBLL.Instance.GetStyleWSInvy(styleID, AlibabaSetting.UNION_MALL_ID, 3);
            if (aSkun.Count > 0)
            {
                long categoryID;
                string orgiprc;
                string prc = "0";
                string title = "";
                string desc = String.Empty;
                string colr = String.Empty;
                //单品类目主营类目
                categoryID = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(AlibabaSetting.UNION_MALL_ID, styleID) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(AlibabaSetting.UNION_MALL_ID, styleID));
                // Same "999" sentinel as in uploadproduct_new; here only a log line is written
                // because there is no error string to fill.
                if (categoryID == 999)
                {
                    Log(styleID + "没有选择" + AlibabaSetting.UNION_MALL_NAME + "Category", "");
                    return;
                }

                List<string> aCustomerCategoryList = UMCategoryBLL.Instance.GetItemCustomerCategoryList(AlibabaSetting.UNION_MALL_ID, styleID);

                string backOrderDate = UMProductBLL.Instance.GetStyleBackOrderDate(styleID);

                // prc starts as "0", so the catalogue selling price is always used.
                if (Decimal.Parse(prc) == Decimal.Zero)
                {
                    prc = UMProductBLL.Instance.GetstylePrice(AlibabaSetting.UNION_MALL_ID, styleID).ToString("f2");
                }
                orgiprc = UMProductBLL.Instance.GetstyleOriPrice(AlibabaSetting.UNION_MALL_ID, styleID).ToString("f2");
                
                orgiprc = orgiprc.Replace(".00", "");
                //从视图取得店铺名称styleid desc
                if (String.IsNullOrEmpty(title))
                {
                    title = UMProductBLL.Instance.GetStyleTitleSpecial(AlibabaSetting.UNION_MALL_ID, styleID, 0, 0);
                }
                if (String.IsNullOrEmpty(title))
                {
                    title = UMProductBLL.Instance.GetStyleTitleHead(styleID, AlibabaSetting.UNION_MALL_ID)
                    + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);

                    title = Tools.Instance.GetTitle(AlibabaSetting.UNION_MALL_ID, title, orgiprc, prc, backOrderDate, styleID);
                }

                if (String.IsNullOrEmpty(colr)) colr = UMProductBLL.Instance.GetStyleSetting(AlibabaSetting.UNION_MALL_ID, styleID, "UpdateImage");
                if (String.IsNullOrEmpty(colr)) colr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                string styledesc = UMProductBLL.Instance.GetStyleDesc(styleID);
               
                desc = UMProductBLL.GetHtmlDesc(AlibabaSetting.UNION_MALL_ID, styleID, colr, styledesc);
                desc = desc.Replace("\n", "");
                desc = CheckHtml(desc, styleID);

                string productFeatures = "";
                string name = "";
                string productFeaturesSku = "";
                string nameSku = "";
                DataTable dtCateBaoBei = UMPropertyBLL.Instance.GetTBSaleProp(categoryID.ToString(), 1, AlibabaSetting.UNION_MALL_ID);
                if (dtCateBaoBei.Rows.Count > 0)
                {
                    productFeatures = dtCateBaoBei.Rows[0]["upppid"].ToString();
                    name = dtCateBaoBei.Rows[0]["upname"].ToString();
                }
                dtCateBaoBei = UMPropertyBLL.Instance.GetTBSaleProp(categoryID.ToString(), 2, AlibabaSetting.UNION_MALL_ID);
                if (dtCateBaoBei.Rows.Count > 0)
                {
                    productFeaturesSku = dtCateBaoBei.Rows[0]["upppid"].ToString();
                    nameSku = dtCateBaoBei.Rows[0]["upname"].ToString();
                }

                // A JObject rather than a string dictionary, so pictureAuth goes out as a JSON
                // boolean and image, shippingInfo, skuInfos and saleInfo as nested objects inside
                // productInfo.
                JObject param = new JObject();
                //id
                param.Add("productID", offerId);
                param.Add("productType", "wholesale");
                param.Add("categoryID", categoryID.ToString());
                param.Add("subject", title);
                param.Add("description", desc);
                param.Add("language", "CHINESE");
                param.Add("periodOfValidity", "180");
                param.Add("bizType", "1");
                param.Add("pictureAuth", false);
                param.Add("webSite", "1688");
                // The edit always sets the offer to "online", so a full rewrite also lists an
                // offer that was taken down.
                param.Add("status", "online");

                DataTable aBaoBei = UMPropertyBLL.Instance.GetProductPropsDT(AlibabaSetting.UNION_MALL_ID, styleID);
                JObject baobei = new JObject();
                JArray baobeiArr = new JArray();
                // Unlike the add path, value names are sent unchanged here, with any "%" kept.
                foreach (DataRow rowjd in aBaoBei.Rows)
                {
                    baobei = new JObject();
                    string property = rowjd["Property"].ToString();
                    string propName = rowjd["PropName"].ToString();
                    string PropValue = rowjd["PropValue"].ToString();
                    string valueName = rowjd["ValueName"].ToString();

                    baobei.Add("attributeID", JToken.FromObject(long.Parse(property)));
                    baobei.Add("attributeName", JToken.FromObject(propName));
                    baobei.Add("value", JToken.FromObject(valueName));
                    baobei.Add("isCustom", JToken.FromObject(false));
                    baobeiArr.Add(baobei);
                }

                baobei = new JObject();
                baobei.Add("attributeID", JToken.FromObject(1398));
                baobei.Add("attributeName", JToken.FromObject("货号"));
                baobei.Add("value", JToken.FromObject(styleID));
                baobei.Add("isCustom", JToken.FromObject(false));
                baobeiArr.Add(baobei);

                baobei = new JObject();
                baobei.Add("attributeID", JToken.FromObject(2176));
                baobei.Add("attributeName", JToken.FromObject("品牌"));
                baobei.Add("value", JToken.FromObject("安途"));
                baobei.Add("isCustom", JToken.FromObject(false));
                baobeiArr.Add(baobei);

               
                string strSearch = "";

                List<string> imagelist = new List<string>();
                // Photo positions 1 to 5 of the chosen colour; missing files and failed uploads
                // are skipped as in uploadproduct_new.
                for (int i = 1; i < 6; i++)
                {
                    string pic = GetPhotoPath(AlibabaSetting.UNION_MALL_ID, styleID, colr, i);

                    if (pic == "")
                    {
                       
                    }
                    else
                    {
                        FileInfo fileinfo = new FileInfo(pic);
                        string pic_url = this.UploadImageByChannelLocal(styleID, pic, fileinfo.Name, "icons", AlibabaSetting.UNION_MALL_CHANNEL);
                        if (!string.IsNullOrEmpty(pic_url))
                        {
                            imagelist.Add(pic_url);
                        }
                    }
                }

                JObject imageObj = new JObject();

                imageObj.Add("images", JToken.FromObject(imagelist));
                param.Add("image", JToken.FromObject(imageObj));

                //运费

                JObject shippingInfo = new JObject();
                shippingInfo.Add("freightTemplateID", JToken.FromObject(AlibabaSetting.freightid));
                shippingInfo.Add("sendGoodsAddressId", JToken.FromObject(AlibabaSetting.sendGoodsID));
                shippingInfo.Add("unitWeight", JToken.FromObject(0.5));
                param.Add("shippingInfo", JToken.FromObject(shippingInfo));

             

                JObject saleInfo = new JObject();
                saleInfo.Add("supportOnlineTrade", JToken.FromObject(true));
                saleInfo.Add("mixWholeSale", JToken.FromObject(true));
                saleInfo.Add("priceAuth", JToken.FromObject(false));
                saleInfo.Add("unit", JToken.FromObject("件"));
                saleInfo.Add("minOrderQuantity", JToken.FromObject(1));
                saleInfo.Add("saleType", JToken.FromObject("normal"));


                long saleCount = 0;
                foreach (UmSkun iskun in aSkun)
                {
                    saleCount += iskun.Onhand;
                }

                JArray skuinfos = new JArray();
                JArray skupics = new JArray();
                List<string> colrlist = new List<string>();
                List<string> sizelist = new List<string>();

                // Per-colour image cache keyed by StyleID+ColorID, as in uploadproduct_new: one
                // lookup and upload per colour, with empty results cached too.
                IDictionary<string, string> skucolrPic = new Dictionary<string, string>();
                foreach (UmSkun isku in aSkun)
                {
                    JObject skuinfo = new JObject();
                    skuinfo.Add("cargoNumber", JToken.FromObject(isku.SkunID));
                    skuinfo.Add("amountOnSale", JToken.FromObject(isku.Onhand));
                    skuinfo.Add("retailPrice", JToken.FromObject(Decimal.Parse(orgiprc)));
                    skuinfo.Add("price", JToken.FromObject(Decimal.Parse(prc)));

                    JArray colrSizeArray = new JArray();
                    JObject obj = new JObject();
                    string thisColorvalueName = (isku.ColorID + " " + isku.ColorName);
                    obj.Add("attributeID", JToken.FromObject(productFeaturesSku));
                    obj.Add("attributeValue", JToken.FromObject(isku.SizeName));
                    colrSizeArray.Add(obj);

                    obj = new JObject();
                    obj.Add("attributeID", JToken.FromObject(productFeatures));
                    obj.Add("attributeValue", JToken.FromObject(thisColorvalueName));

                    string skuColrPic = "";
                    if (skucolrPic.ContainsKey(isku.StyleID + isku.ColorID))
                    {
                        skuColrPic = skucolrPic[isku.StyleID + isku.ColorID];
                    }
                    else
                    {
                        string pic = GetPhotoPath(AlibabaSetting.UNION_MALL_ID, styleID, isku.ColorID, 6);
                        if (pic.Length > 0)
                        {
                            FileInfo fileinfo = new FileInfo(pic);
                            skuColrPic = this.UploadImageByChannelLocal(styleID, pic, fileinfo.Name, "icons", AlibabaSetting.UNION_MALL_CHANNEL);
                        }
                        skucolrPic.Add(isku.StyleID + isku.ColorID, skuColrPic);
                    }
                    if (!String.IsNullOrEmpty(skuColrPic))
                    {
                        obj.Add("skuImageUrl", JToken.FromObject(skuColrPic));
                    }
                    colrSizeArray.Add(obj);

                    
                   


                    // Distinct colours and sizes are added to the offer attributes once each, so
                    // SKU rows can outnumber attribute entries.
                    if (!colrlist.Contains(isku.StyleID + isku.ColorID))
                    {
                        obj = new JObject();
                        obj.Add("attributeID", JToken.FromObject(productFeatures));
                        obj.Add("attributeName", JToken.FromObject(name));
                        obj.Add("value", JToken.FromObject(thisColorvalueName));
                        obj.Add("isCustom", JToken.FromObject(false));
                        baobeiArr.Add(obj);
                        colrlist.Add(isku.StyleID + isku.ColorID);
                    }
                    if (!sizelist.Contains(isku.SizeID))
                    {
                        obj = new JObject();
                        obj.Add("attributeID", JToken.FromObject(productFeaturesSku));
                        obj.Add("attributeName", JToken.FromObject(nameSku));
                        obj.Add("value", JToken.FromObject(isku.SizeName));
                        obj.Add("isCustom", JToken.FromObject(false));
                        baobeiArr.Add(obj);
                        sizelist.Add(isku.SizeID);
                    }




                    skuinfo.Add("attributes", JToken.FromObject(colrSizeArray));
                    skuinfos.Add(skuinfo);

                }


                param.Add("skuInfos", JToken.FromObject(skuinfos));

                param.Add("attributes", JToken.FromObject(baobeiArr));

                saleInfo.Add("amountOnSale", JToken.FromObject(saleCount));
                // Same pricing rule as uploadproduct_new: 50 or more units total gives tiers at 5,
                // 10 and 50 units priced at 70%, 60% and 50% of the original price; below that one
                // tier at the selling price.
                if (saleCount >= 50)
                {
                    //有阶梯价格
                    JArray priceRanges = new JArray();

                    JObject res = new JObject();
                    res.Add("startQuantity", JToken.FromObject(5));
                    res.Add("price", JToken.FromObject(Decimal.Parse(orgiprc) * (decimal)0.7));
                    priceRanges.Add(res);

                    res = new JObject();
                    res.Add("startQuantity", JToken.FromObject(10));
                    res.Add("price", JToken.FromObject(Decimal.Parse(orgiprc) * (decimal)0.6));
                    priceRanges.Add(res);

                    res = new JObject();
                    res.Add("startQuantity", JToken.FromObject(50));
                    res.Add("price", JToken.FromObject(Decimal.Parse(orgiprc) * (decimal)0.5));
                    priceRanges.Add(res);

                    saleInfo.Add("priceRanges", JToken.FromObject(priceRanges));
                    saleInfo.Add("quoteType", JToken.FromObject(2));
                }
                else
                {
                    //无阶梯价格
                    JArray priceRanges = new JArray();
                    JObject res = new JObject();
                    res.Add("startQuantity", JToken.FromObject(1));
                    res.Add("price", JToken.FromObject(prc));
                    priceRanges.Add(res);

                    saleInfo.Add("priceRanges", JToken.FromObject(priceRanges));
                    saleInfo.Add("quoteType", JToken.FromObject(1));
                }
                param.Add("saleInfo", JToken.FromObject(saleInfo));



                //上款
                IDictionary<string, string> apiParams = new Dictionary<string, string>();
                // The edit call takes the offer ID twice, as its own parameter and inside
                // productInfo.
                apiParams.Add("productID", offerId);
                apiParams.Add("productInfo", param.ToString());
                apiParams.Add("webSite", "1688");
                strSearch = "";
                strSearch = AlibabaAPI.Instance.apiclick("param2/1/com.alibaba.product/alibaba.product.edit", apiParams);
                // An error is recognised by the text "errorMsg" anywhere in the reply; the style,
                // marketplace message and offer ID are then logged and mailed to the roles
                // configured for this mall.
                if (strSearch.Contains("errorMsg"))
                {
                    JObject errorResponse = JObject.Parse(strSearch);
                    string errmsg = styleID + ":" + (string)errorResponse["errorMsg"] + ",商城ID:" + offerId ;

                    Log(styleID + AlibabaSetting.UNION_MALL_NAME + "上款失败," + errmsg, "F");
                    ErrSendMail(Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "C"), "1688 更新库存提示", errmsg.ToString());
                }
                // The reply is parsed again whether or not it held an error; GetSkuns runs only
                // when a productID is present.
                JObject response = JObject.Parse(strSearch);
                if (response["productID"] != null)
                {
                    string outid = (string)response["productID"];
                    this.GetSkuns(outid);
                }

            }
            else
            {
            }
        }

        /// <summary>
        /// Updates only the main images and the subject of an existing offer through
        /// alibaba.product.incrementModify. Prices and the back-order date are fetched solely to
        /// build the generated title. An error reply is logged and mailed; a result with a
        /// productID triggers GetSkuns.
        /// </summary>
        public void UpdateImages(string styleID, string offerId)
        {
            List<UmSkun> aSkun = UMProductBLL.Instance.GetStyleWSInvy(styleID, AlibabaSetting.UNION_MALL_ID, 3);
            if (aSkun.Count > 0)
            {
                string orgiprc;
                string prc = "0";
                string title = "";
                string colr = String.Empty;

                string backOrderDate = UMProductBLL.Instance.GetStyleBackOrderDate(styleID);

                // prc starts as "0", so the catalogue selling price is always used for the title.
                if (Decimal.Parse(prc) == Decimal.Zero)
                {
                    prc = UMProductBLL.Instance.GetstylePrice(AlibabaSetting.UNION_MALL_ID, styleID).ToString("f2");
                }
                orgiprc = UMProductBLL.Instance.GetstyleOriPrice(AlibabaSetting.UNION_MALL_ID, styleID).ToString("f2");
                
                orgiprc = orgiprc.Replace(".00", "");
                //从视图取得店铺名称styleid desc
                if (String.IsNullOrEmpty(title))
                {
                    title = UMProductBLL.Instance.GetStyleTitleSpecial(AlibabaSetting.UNION_MALL_ID, styleID, 0, 0);
                }
                if (String.IsNullOrEmpty(title))
                {
                    title = UMProductBLL.Instance.GetStyleTitleHead(styleID, AlibabaSetting.UNION_MALL_ID)
                    + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);

                    title = Tools.Instance.GetTitle(AlibabaSetting.UNION_MALL_ID, title, orgiprc, prc, backOrderDate, styleID);
                }

                if (String.IsNullOrEmpty(colr)) colr = UMProductBLL.Instance.GetStyleSetting(AlibabaSetting.UNION_MALL_ID, styleID, "UpdateImage");
                if (String.IsNullOrEmpty(colr)) colr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
             
                List<string> imagelist = new List<string>();
                // Photo positions 1 to 5 of the chosen colour; files that are missing or fail to
                // upload are left out of the image list.
                for (int i = 1; i < 6; i++)
                {
                    string pic = GetPhotoPath(AlibabaSetting.UNION_MALL_ID, styleID, colr, i);

                    if (pic == "")
                    {

                    }
                    else
                    {
                        FileInfo fileinfo = new FileInfo(pic);
                        string pic_url = this.UploadImageByChannelLocal(styleID, pic, fileinfo.Name, "icons", AlibabaSetting.UNION_MALL_CHANNEL);
                        if (!string.IsNullOrEmpty(pic_url))
                        {
                            imagelist.Add(pic_url);
                        }
                    }
                }

                JObject imageObj = new JObject();

                imageObj.Add("images", JToken.FromObject(imagelist));
                IDictionary<string, string> apiParams = new Dictionary<string, string>();
                apiParams.Add("productID", offerId);
                apiParams.Add("webSite", "1688");
                apiParams.Add("image", imageObj.ToString());
                
                apiParams.Add("subject", title);
                string strSearch = "";
                strSearch = "";
                // Only the offer ID, website, image and subject are sent, so the other offer
                // fields remain as they are on the marketplace.
                strSearch = AlibabaAPI.Instance.apiclick("param2/1/com.alibaba.product/alibaba.product.incrementModify", apiParams);
                if (strSearch.Contains("errorMsg"))
                {
                    JObject errorResponse = JObject.Parse(strSearch);
                    string errmsg = styleID + ":" + (string)errorResponse["errorMsg"] + ",商城ID:" + offerId;

                    Log(styleID + AlibabaSetting.UNION_MALL_NAME + "上款失败," + errmsg, "F");
                    ErrSendMail(Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "C"), "1688 更新库存提示", errmsg.ToString());
                }
                JObject response = JObject.Parse(strSearch);
                // The incremental call nests productID under "result", unlike the add and edit
                // calls, which return it at top level.
                if (response["result"]["productID"] != null)
                {
                    string outid = (string)response["result"]["productID"];
                    this.GetSkuns(outid);
                }

            }
            else
            {
            }
        }

        /// <summary>
        /// Publishes a style through the offer.new call, which takes one "offer" JSON with flat
        /// fields: properties keyed by attribute ID, colour and size lists joined by "|", SKU rows
        /// under skuList and colour images under skuPics. Images are uploaded with type "poster"
        /// rather than "icons", so they are cached separately from those of uploadproduct_new. When
        /// the reply reports success the first returned ID is read back through GetSkuns; a missing
        /// category stops early with a log line.
        /// </summary>
        public void uploadproduct(string styleID)
        {

            List<UmSkun> aSkun = UMProductBLL.Instance.GetStyleWSInvy(styleID, AlibabaSetting.UNION_MALL_ID, 3);
            if (aSkun.Count > 0)
            {
                long categoryID;
                string orgiprc;
                string prc = "0";
                string title = "";
                string desc = String.Empty;
                string colr = String.Empty;
                //单品类目主营类目
                categoryID = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(AlibabaSetting.UNION_MALL_ID, styleID) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(AlibabaSetting.UNION_MALL_ID, styleID));
                if (categoryID == 999)
                {
                    Log(styleID + "没有选择" + AlibabaSetting.UNION_MALL_NAME + "Category", "");
                    return;
                }

                List<string> aCustomerCategoryList = UMCategoryBLL.Instance.GetItemCustomerCategoryList(AlibabaSetting.UNION_MALL_ID, styleID);

                string backOrderDate = UMProductBLL.Instance.GetStyleBackOrderDate(styleID);

                if (Decimal.Parse(prc) == Decimal.Zero)
                {
                    // Here prc is filled from the original price, so selling price and retail
                    // price in every SKU row are the same amount.
                    prc = UMProductBLL.Instance.GetstyleOriPrice(AlibabaSetting.UNION_MALL_ID, styleID).ToString("f2");
                }
                orgiprc = UMProductBLL.Instance.GetstyleOriPrice(AlibabaSetting.UNION_MALL_ID, styleID).ToString("f2");
                
                orgiprc = orgiprc.Replace(".00", "");
                //从视图取得店铺名称styleid desc
                if (String.IsNullOrEmpty(title))
                {
                    title = UMProductBLL.Instance.GetStyleTitleSpecial(AlibabaSetting.UNION_MALL_ID, styleID, 0, 0);
                }
                if (String.IsNullOrEmpty(title))
                {
                    title = UMProductBLL.Instance.GetStyleTitleHead(styleID, AlibabaSetting.UNION_MALL_ID)
                    + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);

                    title = Tools.Instance.GetTitle(AlibabaSetting.UNION_MALL_ID, title, orgiprc, prc, backOrderDate, styleID);
                }

                if (String.IsNullOrEmpty(colr)) colr = UMProductBLL.Instance.GetStyleSetting(AlibabaSetting.UNION_MALL_ID, styleID, "UpdateImage");
                if (String.IsNullOrEmpty(colr)) colr = UMProductBLL.Instance.GetStyleDefaultColr(styleID);
                string styledesc = UMProductBLL.Instance.GetStyleDesc(styleID);
               
                desc = UMProductBLL.GetHtmlDesc(AlibabaSetting.UNION_MALL_ID, styleID, colr, styledesc);
                desc = desc.Replace("\n", "");
                desc = CheckHtml(desc, styleID);

                string productFeatures = "";
                string productFeaturesSku = "";
                DataTable dtCateBaoBei = UMPropertyBLL.Instance.GetTBSaleProp(categoryID.ToString(), 1, AlibabaSetting.UNION_MALL_ID);
                // Only the attribute IDs are read: the type-1 ID keys colour values and the type-2
                // ID keys size values in the maps below.
                if (dtCateBaoBei.Rows.Count > 0)
                {
                    productFeatures = dtCateBaoBei.Rows[0]["upppid"].ToString();
                    
                }
                dtCateBaoBei = UMPropertyBLL.Instance.GetTBSaleProp(categoryID.ToString(), 2, AlibabaSetting.UNION_MALL_ID);
                if (dtCateBaoBei.Rows.Count > 0)
                {
                    productFeaturesSku = dtCateBaoBei.Rows[0]["upppid"].ToString();

                }

                JObject param = new JObject();

                param.Add("bizType", 1);
                param.Add("supportOnlineTrade", true);
                param.Add("priceAuthOffer", false);
                param.Add("skuTradeSupport", true);
                param.Add("mixWholeSale", true);
                param.Add("pictureAuthOffer", false);
                param.Add("periodOfValidity", 180);
                param.Add("categoryID", categoryID);
                param.Add("offerDetail", desc);
                param.Add("subject", title);

                DataTable aBaoBei = UMPropertyBLL.Instance.GetProductPropsDT(AlibabaSetting.UNION_MALL_ID, styleID);
                JObject baobei = new JObject();
                // Properties form an object keyed by attribute ID, each holding the value name;
                // the same ID appearing twice makes JObject.Add throw.
                foreach (DataRow rowjd in aBaoBei.Rows)
                {
                    string property = rowjd["Property"].ToString();
                    string PropValue = rowjd["PropValue"].ToString();
                    string valueName = rowjd["ValueName"].ToString();
                    baobei.Add(property, JToken.FromObject(valueName));
                }

                // Attribute 1398 carries styleID so that GetSkuns can later link the offer back to
                // the style; 2176 carries the same fixed brand value as the other upload paths.
                baobei.Add("1398", JToken.FromObject(styleID));
                baobei.Add("2176", JToken.FromObject("安途"));

                //price
                param.Add("priceRanges", JToken.FromObject("1:"+prc));


                // Price has just been sent as a single tier written as quantity and price joined
                // by a colon, e.g. "1:199.00"; the user category list goes out as an empty array.
                JArray userCategorys = new JArray();
                param.Add("userCategorys", userCategorys);

                List<string> imagelist = new List<string>();
                // Photo positions 1 to 5 of the chosen colour, uploaded with type "poster";
                // missing files and failed uploads are skipped.
                for (int i = 1; i < 6; i++)
                {
                    string pic = GetPhotoPath(AlibabaSetting.UNION_MALL_ID, styleID, colr, i);
                    if (pic.Length == 0) continue;
                    FileInfo fileinfo = new FileInfo(pic);
                    string uploadImage = this.UploadImageByChannelLocal(styleID, pic, fileinfo.Name, "poster", AlibabaSetting.UNION_MALL_CHANNEL);




                    if (!string.IsNullOrEmpty(uploadImage))
                    {
                        imagelist.Add(uploadImage);
                    }
                }




                param.Add("imageUriList", JToken.FromObject(imagelist));

                param.Add("freightType", "T");
                param.Add("freightTemplateId", JToken.FromObject(AlibabaSetting.freightid));
                param.Add("sendGoodsAddressId", JToken.FromObject(AlibabaSetting.sendGoodsID));
                param.Add("offerWeight", 1);
                param.Add("unit", "件");

                long saleCount = 0;
                foreach (UmSkun iskun in aSkun)
                {
                    saleCount += iskun.Onhand;
                }

                JArray skuinfos = new JArray();
                JArray skupics = new JArray();
                List<string> colrlist = new List<string>();
                List<string> sizelist = new List<string>();
                string colortalbe = "";
                string sizetalble = "";
                foreach (UmSkun isku in aSkun)
                {
                    JObject skuinfo = new JObject();
                    skuinfo.Add("cargoNumber", JToken.FromObject(isku.SkunID));
                    skuinfo.Add("amountOnSale", JToken.FromObject(isku.Onhand));
                    skuinfo.Add("retailPrice", JToken.FromObject(Decimal.Parse(orgiprc)));
                    skuinfo.Add("price", JToken.FromObject(Decimal.Parse(prc)));

                    JObject specAttributes = new JObject();
                    string thisColorvalueName = (isku.ColorID + " " + isku.ColorName);
                    // Each SKU names its colour and size by attribute ID: colour "04 Navy" under
                    // the type-1 ID and the size name under the type-2 ID.
                    specAttributes.Add(productFeatures, JToken.FromObject(thisColorvalueName));
                    specAttributes.Add(productFeaturesSku, JToken.FromObject(isku.SizeName));
                    skuinfo.Add("specAttributes", JToken.FromObject(specAttributes));

                    //上传颜色图
                    if (!colrlist.Contains(isku.StyleID + isku.ColorID))
                    {
                        // The colour image is photo position 6 of that colour; on a successful
                        // upload it is added to skupics as an object mapping the colour value to
                        // its URL.
                        string pic = GetPhotoPath(AlibabaSetting.UNION_MALL_ID, styleID, isku.ColorID, 6);
                        string uploadImage = "";
                        if (pic.Length > 0)
                        {
                            FileInfo fileinfo = new FileInfo(pic);
                            uploadImage = this.UploadImageByChannelLocal(styleID, pic, fileinfo.Name, "poster", AlibabaSetting.UNION_MALL_CHANNEL);
                        }
                        if (!string.IsNullOrEmpty(uploadImage))
                        {

                            JObject pictureJson = new JObject();
                            pictureJson.Add(thisColorvalueName, JToken.FromObject(uploadImage));
                            skupics.Add(pictureJson);
                            colrlist.Add(isku.StyleID + isku.ColorID);
                        }
                        // The colour value is added to the "|"-joined colour list whenever the
                        // colour is not yet in colrlist, and colrlist receives the colour only
                        // when its image upload succeeded.
                        colortalbe = colortalbe + thisColorvalueName + "|";
                    }

                    if (!sizelist.Contains(isku.SizeID))
                    {
                        sizetalble = sizetalble + isku.SizeName + "|";
                        sizelist.Add(isku.SizeID);
                    }

                    skuinfos.Add(skuinfo);

                }

                // Removes the trailing "|": "04 Navy|34 Grey|" becomes "04 Navy|34 Grey". With no
                // SKUs the lists would be empty, but the method only gets here when stock is
                // non-empty.
                colortalbe = colortalbe.Substring(0, colortalbe.Length - 1);
                sizetalble = sizetalble.Substring(0, sizetalble.Length - 1);

                // The colour and size lists join the property object under their attribute IDs,
                // and the whole object goes out as productFeatures.
                baobei.Add(productFeatures, colortalbe);
                baobei.Add(productFeaturesSku, sizetalble);
                param.Add("productFeatures", baobei);
                param.Add("amountOnSale", saleCount);
                param.Add("skuList", JToken.FromObject(skuinfos));

                // Colour images are grouped under the colour attribute ID, mapping each colour
                // value to its image URL.
                JObject skuPicPack = new JObject();
                skuPicPack.Add(productFeatures, JToken.FromObject(skupics));
                param.Add("skuPics", skuPicPack);

               

               
                // Line breaks from JObject's indented output are removed before the offer JSON is
                // sent as a single parameter.
                string Newtmallproduct = param.ToString().Replace("\r\n", "");
                IDictionary<string, string> apiParams = new Dictionary<string, string>();
                apiParams.Add("offer", Newtmallproduct);

                string strSearch = AlibabaAPI.Instance.apiclick("param2/1/cn.alibaba.open/offer.new", apiParams);
                JObject response = JObject.Parse(strSearch);
                // The success flag is compared case-insensitively as text; on failure the method
                // ends without logging or setting an error.
                if (((string)response["result"]["success"]).ToString().ToUpper() == "TRUE")
                {
                    // toReturn holds a JSON array in string form; its first element is taken as
                    // the new offer ID.
                    string outid = ((string)((JArray)JArray.Parse(((string)response["result"]["toReturn"]).ToString()))[0]);

                    this.GetSkuns(outid);

                }
            }
        }


        /// <summary>
        /// Rewrites the description HTML so its product-photo links point at marketplace-hosted
        /// copies. Each matched link is converted into a path on the photo share, uploaded with
        /// type "poster" (or found in the upload cache), and every occurrence of that link in the
        /// HTML is replaced with the returned URL. HTML without a match is returned as it is.
        /// </summary>
        private string CheckHtml(string html, string styleID)
        {
            // Matches http links on the shop's own image hosts ending in a picture extension;
            // matching ignores case.
            string pattern = @"http://(images|www).(e-)?selbevo.com\S*[^'\"">](?:\.jpg|gif)";
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
            MatchCollection matches = regex.Matches(html);
            if (matches.Count < 1) return html;

            foreach (Match nextMatch in matches)
            {
                string imgurl = nextMatch.ToString();
                string srcImage = imgurl;
                // Turns a link into a network path: slashes become backslashes and each known host
                // prefix is replaced by the photo share, so a link ending in /a/b.jpg becomes a
                // share path ending in \a\b.jpg. A link on a host not in this list keeps its
                // "http:" prefix and is passed on as a path in that form.
                imgurl = imgurl.Replace(@"/", @"\");
                imgurl = imgurl.Replace(@"http:\\images.e-selbevo.com", @"\\photos.example");
                imgurl = imgurl.Replace(@"http:\\www.e-selbevo.com", @"\\photos.example");
                imgurl = imgurl.Replace(@"http:\\www.selbevo.com", @"\\photos.example");
                // One deep folder chain is shortened to a single "workpage" folder, so links to
                // that chain resolve to the share's own layout.
                imgurl = imgurl.Replace(@"materiel\GIO\CN\workpage", @"workpage");
                FileInfo fileinfo = new FileInfo(imgurl);

                string uploadimgAll = this.UploadImageByChannelLocal(styleID, imgurl, fileinfo.Name, "poster", AlibabaSetting.UNION_MALL_CHANNEL);
                // A failed upload returns an empty string and the original link is kept in the
                // HTML.
                if (uploadimgAll != "")
                {
                    html = html.Replace(srcImage, uploadimgAll);
                }
                else
                {
                }
            }
            return html;
        }
        /// <summary>
        /// Returns a marketplace URL for a local image file, uploading it only when no URL is
        /// cached. The cache is a database lookup keyed by file path, type and channel; on a miss
        /// the file goes to the style's image-bank album and the new URL is saved under the same
        /// key. The result is an empty string when the upload reply does not report success or its
        /// contents cannot be read.
        /// </summary>
        public string UploadImageByChannelLocal(string styleID, string key, string ID, string type, int channel)
        {
            // Path, type and channel form the cache key, so the same file uploaded as "icons" and
            // as "poster" is stored twice. Quotes in the text values are doubled by SqlText before
            // being placed into the procedure call.
            string sql = "jd_GettaobaoimgUrl '" + SqlText(key) + "','" + SqlText(type) + "'," + channel.ToString();
            DataSet info = DBClient.GetDBData(sql, Tools.tiger13eshopconn);
            if (info.Tables[0].Rows.Count > 0)
            {
                // A cache hit returns the first column of the first row without contacting the
                // marketplace.
                return info.Tables[0].Rows[0][0].ToString();
            }
            else
            {
                IDictionary<string, string> param = new Dictionary<string, string>();
                // Every upload goes into one album per style; GetalbumId creates the album when
                // the style has none yet.
                string albumId = GetalbumId(styleID);

                param.Add("albumId", albumId);
                param.Add("name", ID);
                param.Add("drawTxt", "false");
                IDictionary<string, string> fileParam = new Dictionary<string, string>();
                // The file is given as a local path under "imageBytes"; apiclick receives it as
                // the file parameter of the upload request.
                fileParam.Add("imageBytes", key);

                string strSearch = AlibabaAPI.Instance.apiclick("param2/1/cn.alibaba.open/ibank.image.upload", param,fileParam);
                JObject response = JObject.Parse(strSearch);
                try
                {
                    string url = "";
                    if (((string)response["result"]["success"]).ToString().ToUpper() == "TRUE")
                    {
                        JArray aPic = JArray.Parse(((string)response["result"]["toReturn"]).ToString());
                        url = ((string)aPic[0]["url"]);
                        // The returned URL may lack the image host; it is prefixed then so that
                        // both the caller and the cache hold a full URL.
                        if (!url.Contains("http://cbu01.alicdn.com/"))
                            url = "http://cbu01.alicdn.com/" + url;
                        // Only successful uploads are cached, so a failed file is tried again on
                        // the next call.
                        sql = "jd_updatetaobaoimg '" + SqlText(key) + "','" + SqlText(type) + "','" + SqlText(url) + "'," + channel.ToString();
                        DBClient.NonQuery(sql, Tools.tiger13eshopconn);
                    }
                    return url;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// Returns the style's image-bank album ID, first from the database and otherwise by
        /// creating an album named after the style and saving its ID. When creation fails the
        /// result is an empty string, and callers upload with that empty album ID.
        /// </summary>
        public string GetalbumId(string styleID)
        {
            string albumId = "";
            // The stored album ID is read from the "pppath" column of the first row returned for
            // this mall and style.
            DataTable jd_productalbum = DBClient.GetDBData("Umproduct_album_getpath '" + AlibabaSetting.UNION_MALL_ID + "','" + SqlText(styleID) + "'", Tools.tiger13eshopconn).Tables[0];

            if (jd_productalbum.Rows.Count > 0)
            {
                albumId = jd_productalbum.Rows[0]["pppath"].ToString();
            }
            else
            {

                IDictionary<string, string> param = new Dictionary<string, string>();
                param.Add("name", styleID);
                // A new album takes the style ID as its name; authority is sent as the fixed value
                // "1".
                param.Add("authority", "1");

                string strSearch = AlibabaAPI.Instance.apiclick("param2/1/cn.alibaba.open/ibank.album.create", param);
                JObject response = JObject.Parse(strSearch);

                if (response["result"]["success"] != null)
                {
                    if (((string)response["result"]["success"]).ToString().ToUpper() == "TRUE")
                    {
                        JArray aAlbum = JArray.Parse(((string)response["result"]["toReturn"]).ToString());
                        albumId = ((string)aAlbum[0]["albumId"]);
                        // The ID is saved only when it is non-empty, so a failed creation is tried
                        // again on the next upload for the style.
                        if (!string.IsNullOrEmpty(albumId))
                            DBClient.GetDBData("Umproduct_album_savepath '" + AlibabaSetting.UNION_MALL_ID + "','" + SqlText(styleID) + "','" + SqlText(albumId) + "'", Tools.tiger13eshopconn);
                    }
                }
            }
            return albumId;
        }

        private static string SqlText(string value)
        {
            // Doubles single quotes for use inside a quoted SQL literal, e.g. O'Neil becomes
            // O''Neil; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Picks the local image file for a style, colour and photo position (seqn), trying
        /// candidates in order and stopping at the first that exists. Files of 500000 bytes or more
        /// (600000 for the watermark set) are swapped for their 800-pixel "_B2C" variant by name.
        /// Position 1 is then regenerated through DownLoadImage.GenTaobaoPhoto and shrunk when the
        /// result is too large. Any other position ends up as the colour's "_1_2_{seqn}" file or an
        /// empty string; position 6 is read as position 1 there. An empty string means no image.
        /// </summary>
        public static string GetPhotoPath(string site, string styleID, string colorID, int seqn, bool split = false)
        {
            string imgUrl = string.Empty;
            string imgalt = string.Empty;
            FileInfo fileinfo;

            // The watermark set is tried first only when DownLoadImage reports it for this site
            // and style and split is false; split plays no other part.
            if (DownLoadPhoto.DownLoadImage.Instance.CheckXXWaterMark(site, styleID) && !split)
            {
                // Watermark images are tried from index 4 down to 0, so the highest existing index
                // wins and the loop stops at the first hit.
                for (int k = 4; k >= 0; k--)
                {
                    imgalt = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, "XX", k.ToString(), "1");
                    if (File.Exists(imgalt) && !split)
                    {
                        imgUrl = imgalt;
                        fileinfo = new FileInfo(imgalt);
                        // Size fallback: a 1000-pixel file of 600000 bytes or more is replaced by
                        // the 800-pixel "_B2C" name, and if that file is also that large, by the
                        // 500-pixel name. A 700000-byte original with a 650000-byte 800 version
                        // ends on the 500 file.
                        if (!(fileinfo.Length < 600000)) imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, "XX", k.ToString(), "1");


                        fileinfo = new FileInfo(imgUrl);
                        if (!(fileinfo.Length < 600000)) imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_0500_0500.jpg", styleID, "XX", k.ToString(), "1");

                       
                        break;
                    }
                }

                // With no watermark image, the colour's own photos of group 3 are tried, index 0
                // before index 1.
                if (string.IsNullOrEmpty(imgUrl))
                {
                    imgalt = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "3");
                    if (File.Exists(imgalt))
                    {
                        imgUrl = imgalt;
                        fileinfo = new FileInfo(imgalt);
                        if (!(fileinfo.Length < 500000)) imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, colorID, "0", "3");
                    }
                    else
                    {
                        imgalt = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "3");
                        if (File.Exists(imgalt))
                        {
                            imgUrl = imgalt;
                            fileinfo = new FileInfo(imgalt);
                            if (!(fileinfo.Length < 500000)) imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, colorID, "1", "3");
                        }
                    }

                    
                }

            }

            string brand_no = Tools.Instance.CheckBrand(styleID);
            // For styles whose brand code is "KID", position 2 is read as position 1.
            if (brand_no.ToUpper() == "KID" && seqn == 2) seqn = 1;


            // Still no image: the colour's group-3 photos are tried (index 0, then 1), and if
            // neither exists the group-1 photos in the same order.
            if (string.IsNullOrEmpty(imgUrl))
            {

                imgalt = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "3");
                if (File.Exists(imgalt))
                {
                    imgUrl = imgalt;
                    fileinfo = new FileInfo(imgalt);
                    if (!(fileinfo.Length < 500000)) imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, colorID, "0", "3");
                }
                else
                {
                    imgalt = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "3");
                    if (File.Exists(imgalt))
                    {
                        imgUrl = imgalt;
                        fileinfo = new FileInfo(imgalt);
                        if (!(fileinfo.Length < 500000))
                        {
                            imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, colorID, "1", "3");


                        }
                    }
                }

                // Reached only when neither group-3 candidate exists, because imgalt then still
                // holds the last, missing, path.
                if (!(File.Exists(imgalt)))
                {
                    imgalt = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "0", "1");
                    if (File.Exists(imgalt))
                    {
                        imgUrl = imgalt;
                        fileinfo = new FileInfo(imgalt);
                        if (!(fileinfo.Length < 500000)) imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, colorID, "0", "1");
                    }
                    else
                    {
                        imgalt = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, colorID, "1", "1");
                        if (File.Exists(imgalt))
                        {
                            imgUrl = imgalt;
                            fileinfo = new FileInfo(imgalt);
                            if (!(fileinfo.Length < 500000))
                            {
                                imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, colorID, "1", "1");
                            }
                        }
                    }
                }


                // When the style is flagged for the first-picture placement and position 1 still
                // has no image, the colour's "_1_2_1" photo is used. If it is 500000 bytes or more
                // the 800 "_B2C" file and then the plain 800 file are tried, and the result is
                // dropped when neither exists or the one found is still that large.
                bool afirstpic = UMProductBLL.Instance.ChecktaobaoFirstpicplace(styleID);
                if (afirstpic && string.IsNullOrEmpty(imgUrl) && seqn == 1)
                {

                    imgalt = string.Format(@"\\photos.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID,  "1");
                    if (File.Exists(imgalt))
                    {
                        imgUrl = imgalt;
                        fileinfo = new FileInfo(imgalt);
                        if (!(fileinfo.Length < 500000))
                        {
                            imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID,  "1");
                            if(!File.Exists(imgUrl))
                                imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_1_2_{2}_0800_0800.jpg", styleID, colorID, "1");

                            if (File.Exists(imgUrl))
                            {
                                fileinfo = new FileInfo(imgUrl);
                                if (!(fileinfo.Length < 500000))
                                    imgUrl = "";
                            }
                            else
                                imgUrl = "";
                        }
                    }
                }

            }
            // Next the colour's photo for this exact position is tried. Failing that, the first
            // file in the style folder that GetFiles returns for the "*_1_2_1_1000_1000.jpg"
            // pattern is used; with none the method returns an empty string at once.
            if (string.IsNullOrEmpty(imgUrl))
            {

                imgalt = string.Format(@"\\photos.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                if (File.Exists(imgalt))
                {
                    imgUrl = imgalt;
                    fileinfo = new FileInfo(imgalt);
                    if (!(fileinfo.Length < 500000)) imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                }
                else
                {
                    string[] imageArray = Directory.GetFiles(@"\\photos.example\productphoto\" + styleID + @"\", @"*_1_2_1_1000_1000.jpg");

                    if (imageArray.Length > 0)
                    {
                        imgUrl = imageArray[0];
                    }
                    else
                    {
                        imgUrl = "";
                        return imgUrl;
                    }
                }
            }

            if (string.IsNullOrEmpty(imgUrl))
            {

                List<UmSkun> aSkun = UMProductBLL.Instance.GetStyleWSInvy(styleID, site, 3);
                List<UmSkun> aColr = UMProductBLL.Instance.GetStyleColr(aSkun);
                aColr.Sort(new onhandSort());

                foreach (UmSkun iColr in aColr)
                {
                    imgalt = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, iColr.ColorID, "0", "1");

                    if (File.Exists(imgalt))
                    {
                        imgUrl = imgalt;
                        fileinfo = new FileInfo(imgalt);
                        if (!(fileinfo.Length < 500000)) imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, iColr.ColorID, "0", "1");
                    }
                    else
                    {
                        imgalt = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_1000_1000.jpg", styleID, iColr.ColorID, "1", "1");
                        if (File.Exists(imgalt))
                        {
                            imgUrl = imgalt;
                            fileinfo = new FileInfo(imgalt);
                            if (!(fileinfo.Length < 500000)) imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_2_{2}_{3}_0800_0800_B2C.jpg", styleID, iColr.ColorID, "1", "1");
                        }
                        else
                        {
                            imgalt = string.Format(@"\\photos.example\productphoto\{0}\{1}_1_{2}_{3}_1000_1000.jpg", styleID, iColr.ColorID, "2", "1");
                            if (File.Exists(imgalt))
                            {
                                imgUrl = imgalt;
                                fileinfo = new FileInfo(imgalt);
                                if (!(fileinfo.Length < 500000)) imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_1_{2}_{3}_0800_0800_B2C.jpg", styleID, iColr.ColorID, "1", "1");
                            }
                        }
                    }
                    if (!(File.Exists(imgUrl))) imgUrl = "";

                    if (!string.IsNullOrEmpty(imgUrl))
                    {
                        break;
                    }
                }

            }
            // Position 1 is regenerated by GenTaobaoPhoto at the source's own width (500, 800 or
            // 1000 pixels); other widths keep the path unchanged. Image.FromFile needs the chosen
            // path to exist.
            if (seqn == 1)
            {
                if (string.IsNullOrEmpty(imgUrl))
                {

                    imgalt = string.Format(@"\\photos.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                    if (File.Exists(imgalt))
                    {
                        imgUrl = imgalt;
                        fileinfo = new FileInfo(imgalt);
                        if (!(fileinfo.Length < 500000)) imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                    }
                    else
                    {
                        //颜色取不到 可能是赠品 随便取一张图
                        string[] imageArray = Directory.GetFiles(@"\\photos.example\productphoto\" + styleID + @"\", @"*_1_2_1_1000_1000.jpg");

                        if (imageArray.Length > 0)
                        {
                            imgUrl = imageArray[0];
                        }
                        else
                        {
                            imgUrl = "";
                            return imgUrl;
                        }
                    }
                }


                Image img = Image.FromFile(imgUrl, false);


                string pathsource = imgUrl;
                if (img.Width == 500)
                {
                    imgUrl = DownLoadImage.Instance.GenTaobaoPhoto(styleID + colorID, imgUrl, 500, 500, seqn, true, site ,"");
                }

                if (img.Width == 800)
                {
                    imgUrl = DownLoadImage.Instance.GenTaobaoPhoto(styleID + colorID, imgUrl, 800, 800, seqn, true, site, "");
                }

                if (img.Width == 1000) imgUrl = DownLoadImage.Instance.GenTaobaoPhoto(styleID + colorID, imgUrl, 1000, 1000, seqn, true, site, "");
                fileinfo = new FileInfo(imgUrl);

                // When the regenerated file is 512000 bytes or more it is rebuilt from the
                // original source one size smaller (1000 to 800, 800 to 500), and checked once
                // more the same way. A 1000-pixel source giving a 600000-byte result is rebuilt at
                // 800, and at 500 if that is still too large.
                if (!(fileinfo.Length < 512000))
                {
                    img = Image.FromFile(imgUrl, false);
                    if (img.Width == 1000) imgUrl = DownLoadImage.Instance.GenTaobaoPhoto(styleID + colorID, pathsource, 800, 800, seqn, true, site, "");
                    else if (img.Width == 800) imgUrl = DownLoadImage.Instance.GenTaobaoPhoto(styleID + colorID, pathsource, 500, 500, seqn, true, site, "");

                    fileinfo = new FileInfo(imgUrl);
                    if (!(fileinfo.Length < 512000))
                    {
                        img = Image.FromFile(imgUrl, false);
                        if (img.Width == 1000) imgUrl = DownLoadImage.Instance.GenTaobaoPhoto(styleID + colorID, pathsource, 800, 800, seqn, true, site, "");
                        else if (img.Width == 800) imgUrl = DownLoadImage.Instance.GenTaobaoPhoto(styleID + colorID, pathsource, 500, 500, seqn, true, site, "");

                    }

                }
                
            }
            else
            {
                // Any position other than 1 drops the result found above: only the colour's
                // "_1_2_{seqn}" file is returned (its 800 "_B2C" name when 500000 bytes or more),
                // or an empty string. Position 6, used for colour images, reads position 1's file
                // here.
                if (seqn == 6) seqn = 1;
                imgalt = string.Format(@"\\photos.example\productphoto\{0}\{1}_1_2_{2}_1000_1000.jpg", styleID, colorID, seqn);
                if (File.Exists(imgalt))
                {
                    imgUrl = imgalt;
                    fileinfo = new FileInfo(imgalt);
                    if (!(fileinfo.Length < 500000)) imgUrl = string.Format(@"\\photos.example\productphoto\{0}\{1}_1_2_{2}_0800_0800_B2C.jpg", styleID, colorID, seqn);
                }
                else
                {
                    imgUrl = string.Empty;
                }
            }

            return imgUrl;
        }

        /// <summary>
        /// Reads every marketplace offer recorded locally for a style and returns one object per
        /// offer with offerId, outid (attribute 1398), offerStatus and skuarr (the raw SKU tree).
        /// An empty list means no offer is recorded; null means an exception occurred, with its
        /// text in errmsg. Offers the API reports as errors are skipped, and errmsg keeps the
        /// message of the last such offer.
        /// </summary>
        public List<JObject> GetSearchItem(string styleID, ref string errmsg)
        {

            // A SKU or longer ID is cut to its first 11 characters so that lookups work on the
            // style.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            List<JObject> mallproducts = new List<JObject>();
            List<string> offerids = UMProductBLL.Instance.GetTBMallids(AlibabaSetting.UNION_MALL_ID, styleID);
            // No recorded offer returns an empty list rather than null; callers treat that as "not
            // uploaded yet".
            if (offerids.Count == 0)
            {
                Log(styleID + "在数据库没有上款记录");
                return new List<JObject>();
            }
            try
            {

               

                

                foreach (string aOffer in offerids)
                {
                    // Only the fields needed for stock work are requested: amount, status, the SKU
                    // tree and the property list.
                    string offerContent = OfferGET(aOffer,"amount,offerStatus,skuArray,productFeatureList");
                    

                    JObject item = new JObject();
                    JObject response = JObject.Parse(offerContent);
                    if (response["error_code"] != null)
                    {
                        errmsg = (string)response["error_message"];
                        Log(styleID + "|" + aOffer + "|调用API无法找到该款，返回信息：" + offerContent);
                    }
                    else
                    {
                        
                        // toReturn is a JSON array held as a string; the first element is the
                        // offer.
                        JObject offer = (JObject)((JArray)JArray.Parse(((string)response["result"]["toReturn"]).ToString()))[0];
                        string outerID = "";
                        string offerStatus = (string)offer["offerStatus"];
                        // outid comes from property fid 1398, the attribute the upload paths fill
                        // with the style ID; it stays empty when absent.
                        foreach (JObject ins in offer["productFeatureList"])
                        {
                            if (((string)ins["fid"]).ToString() == "1398")
                            {
                                outerID = ((string)ins["value"]).ToString();
                                break;
                            }
                        }

                        item.Add("offerId", aOffer);
                        item.Add("outid", outerID);
                        item.Add("offerStatus", offerStatus);
                        item.Add("skuarr", offer["skuArray"]);
                        mallproducts.Add(item);




                    }
                }
            }
            catch (Exception ex)
            {
                errmsg = ex.ToString();
                mallproducts = null;
            }
            return mallproducts;
        }

        /// <summary>
        /// Pages through all of the account's offers for sale, 100 per request, and reads back each
        /// one not marked deleted through GetSkuns. It stops on a reply without a total (storing
        /// that reply in errmsg), a total of 0, or an empty page.
        /// </summary>
        public void GetItemNew(ref string errmsg)
        {
            int onlineCount = 100;
            IDictionary<string,string> param = new Dictionary<string, string>();
            int i = 0;
            // Pages are requested until the marketplace reports a total of 0, returns an empty
            // page, or replies without a total.
            while (true)
            {
                // Pages are numbered from 1; the parameter dictionary is cleared so each request
                // carries only the current page.
                i++;
                param.Clear();
                param.Add("type", "SALE");
                param.Add("page", i.ToString());
                param.Add("pageSize", "100");
                param.Add("returnFields", "offerId,offerStatus");
                string strSearch = AlibabaAPI.Instance.apiclick("param2/1/cn.alibaba.open/offer.getAllOfferList", param);
                JObject response = JObject.Parse(strSearch);
                if (response["result"]["total"] == null)
                {
                    errmsg = strSearch;
                    return;
                }
                if (response["result"]["total"] != null)
                {
                    int total = int.Parse(((string)response["result"]["total"]).ToString());
                    if (total == 0) return ;

                    JArray arr = JArray.Parse(((string)response["result"]["toReturn"]).ToString());
                    if(arr.Count == 0) return ;

                    foreach (JObject item in arr)
                    {
                        string offerid = ((string)item["offerId"]).ToString();
                        string offerStatus = ((string)item["offerStatus"]).ToString();
                        // Any status containing "delete", in any case, is skipped; GetSkuns is
                        // called for each other offer on the page.
                        if (offerStatus.ToLower().Contains("delete"))
                        {
                            continue;
                        }
                        else
                        {
                            GetSkuns(offerid);
                        }
                       


                    }
                }

            }
        }

        /// <summary>
        /// 查询商品详情
        /// </summary>
        /// <param name="offerID"></param>
        /// <param name="Fields"></param>
        /// <returns></returns>
        public string OfferGET(string offerID,string Fields)
        {
            // Fetches one offer with only the requested fields, given as a comma-separated list,
            // and returns the raw response text for the caller to parse.
            IDictionary<string, string> param = new Dictionary<string, string>();
            param.Add("offerId", offerID);
            param.Add("returnFields", Fields);
            string strSearch = AlibabaAPI.Instance.apiclick("param2/1/cn.alibaba.open/offer.get", param);
            return strSearch;

        }

        /// <summary>
        /// Reads an offer back and saves its marketplace IDs locally. The offer's attribute 1398
        /// gives the local style; the offer is saved with a status flag, then each SKU child with a
        /// cargoNumber is saved with its spec ID under the same flag. Without attribute 1398
        /// nothing is saved. Exceptions from the save calls are swallowed, so one failing row does
        /// not stop the others.
        /// </summary>
        public void GetSkuns(string offerid)
        {
            //"productFeatureList":[{"fid":450,"name":"尺码","value":"XL(185/100A)"},{"fid":3216,"name":"颜色","value":"34 灰色"  
            string skunstr = OfferGET(offerid, "offerId,offerStatus,productFeatureList,skuArray");
            JObject response = JObject.Parse(skunstr);
            // A reply whose success flag is not "true" is ignored; a reply without a result throws
            // to the caller.
            if (((string)response["result"]["success"]).ToString().ToUpper() == "TRUE")
            {
                JObject offer = (JObject)((JArray)JArray.Parse(((string)response["result"]["toReturn"]).ToString()))[0];

                string outerID = "";
                string offerStatus = (string)offer["offerStatus"];
                foreach (JObject ins in offer["productFeatureList"])
                {
                    if (((string)ins["fid"]).ToString() == "1398")
                    {
                        outerID = ((string)ins["value"]).ToString();
                        break;
                    }
                }

                // Offers lacking attribute 1398 cannot be tied to a style and are left unrecorded.
                if (string.IsNullOrEmpty(outerID)) return;


                try
                {
                    // Status flag: "0" for ONLINE, "X" for any status containing "delete", "1" for
                    // everything else, e.g. an outdated offer. The offer row is saved under the
                    // mall ID and the SKU rows below under the channel ID.
                    if (offerStatus.ToUpper() == "ONLINE")
                        UMProductBLL.Instance.GetSku(AlibabaSetting.UNION_MALL_ID, outerID, offerid, "0");
                    else if (offerStatus.ToLower().Contains("delete")) UMProductBLL.Instance.GetSku(AlibabaSetting.UNION_MALL_ID, outerID, offerid, "X");
                    else UMProductBLL.Instance.GetSku(AlibabaSetting.UNION_MALL_ID, outerID, offerid, "1");
                }
                catch (Exception)
                {

                }

                // skuArray is a two-level tree; the SKUs that get saved are the children, and
                // children without a cargoNumber are skipped.
                foreach (JObject chid in (JArray)offer["skuArray"])
                {
                    foreach (JObject subSku in (JArray)chid["children"])
                    {
                        string cargoNumber = subSku["cargoNumber"] == null ? "" : ((string)subSku["cargoNumber"]).ToString();
                        if (string.IsNullOrEmpty(cargoNumber)) continue;

                        string specId = ((string)subSku["specId"]).ToString();
                        try
                        {
                            if (offerStatus.ToUpper() == "ONLINE")
                                UMProductBLL.Instance.GetSku(AlibabaSetting.UNION_MALL_CHANNEL, outerID, cargoNumber, offerid, specId, "0");
                            else if (offerStatus.ToLower().Contains("delete"))
                                UMProductBLL.Instance.GetSku(AlibabaSetting.UNION_MALL_CHANNEL, outerID, cargoNumber, offerid, specId, "X");
                            else
                                UMProductBLL.Instance.GetSku(AlibabaSetting.UNION_MALL_CHANNEL, outerID, cargoNumber, offerid, specId, "1");
                        }
                        catch (Exception)
                        {

                        }
                    }


                }

              

            }
        }

        /// <summary>
        /// Pushes the stock of one SKU to every offer that carries its style. For each offer it
        /// finds the marketplace spec matching the SKU and sends the difference between local and
        /// marketplace stock. A taken-down offer gets a full style update instead; an offer whose
        /// style has no stock is zeroed and delisted after a recheck. When no offer is recorded,
        /// the work is queued for later through InsertUnexeh.
        /// </summary>
        public void UpdateSkuQuantity(string skunId,ref string errormsg)
        {

            
            // skunId must be at least 11 characters, or Substring throws before anything else
            // runs.
            string styleID = skunId.Substring(0, 11);
            string errmsg0 = string.Empty;
            string errmsg = string.Empty;
            string offerId = string.Empty;
            string offerStatus = string.Empty;


            // The full SKU ID is passed; GetSearchItem trims it to the 11-character style itself.
            List<JObject> mallproducts = GetSearchItem(skunId, ref errormsg);

            if (!string.IsNullOrEmpty(styleID) && mallproducts != null)
            {

                if (mallproducts.Count > 0)
                {
                    foreach (JObject aProduct in mallproducts)
                    {
                        // From here on the style comes from the offer's attribute 1398, not from
                        // the SKU ID.
                        styleID = (string)aProduct["outid"];
                        string offerStatuts = (string)aProduct["offerStatus"];
                        string offerid = (string)aProduct["offerId"];

                        JArray skunarr = JArray.Parse(aProduct["skuarr"].ToString());
                        List<JObject> skunMall = new List<JObject>();
                        // Only children whose cargoNumber equals the SKU are kept, together with
                        // their spec ID and the marketplace's bookable quantity; the list is empty
                        // when the offer does not carry the SKU.
                        foreach (JObject chid in (JArray)skunarr)
                        {

                            foreach (JObject subSku in (JArray)chid["children"])
                            {
                                string cargoNumber = subSku["cargoNumber"] == null ? "" : ((string)subSku["cargoNumber"]).ToString();
                                if (string.IsNullOrEmpty(cargoNumber)) continue;

                                string specId = ((string)subSku["specId"]).ToString();
                                string canBookCount = ((string)subSku["canBookCount"]).ToString();
                                if (cargoNumber == skunId)
                                {
                                    JObject skun = new JObject();
                                    skun.Add("sku", skunId);
                                    skun.Add("spec", specId);
                                    skun.Add("qty", canBookCount);
                                    skunMall.Add(skun);
                                }
                            }
                        }


                        List<UmSkun> aSkun = UMProductBLL.Instance.GetStyleWSInvy(styleID, AlibabaSetting.UNION_MALL_ID, 3);
                        Log("更新库存:" + skunId);

                        if (aSkun.Count > 0)
                        {
                            // A taken-down offer ("outdated") gets a full stock update of the
                            // style through updateStyleInvy, which also lists the offer again.
                            if (offerStatuts == "outdated")
                            {
                                updateStyleInvy(styleID, ref errormsg);
                            }
                            else
                            {
                                bool head = false;
                                // When the SKU is in stock locally, its quantity and inventory
                                // timestamp are sent; when it is not, the marketplace is set to 0
                                // with an empty timestamp.
                                foreach (UmSkun iSkun in aSkun)
                                {
                                    if (iSkun.SkunID == skunId)
                                    {
                                        this.SkuInvyUpdate(offerid, skunMall, iSkun.Onhand, iSkun.TimeStamp, ref errormsg);
                                        head = true;
                                        break;
                                    }

                                }
                                if (!head)
                                {
                                    this.SkuInvyUpdate(offerid, skunMall, 0, Guid.Empty, ref errormsg);
                                }
                            }
                            

                        }
                        else
                        {
                            // Empty local stock for an online offer is read again after 5 seconds;
                            // only a second empty read leads to zeroing and delisting.
                            if (offerStatuts == "online" && aSkun.Count == 0)
                            {
                                Thread.Sleep(5000);
                                aSkun = UMProductBLL.Instance.GetStyleWSInvy(styleID, AlibabaSetting.UNION_MALL_ID, 3);
                                if (offerStatuts == "online" && aSkun.Count == 0)
                                {
                                    skunMall = new List<JObject>();
                                    foreach (JObject chid in (JArray)skunarr)
                                    {

                                        foreach (JObject subSku in (JArray)chid["children"])
                                        {
                                            // Unlike the matching pass above, every child is taken
                                            // here, including any without a cargoNumber; entries
                                            // that fail to read are skipped by the catch.
                                            try
                                            {
                                                string cargoNumber = subSku["cargoNumber"] == null ? "" : ((string)subSku["cargoNumber"]).ToString();
                                                string specId = ((string)subSku["specId"]).ToString();
                                                string canBookCount = ((string)subSku["canBookCount"]).ToString();
                                                JObject skun = new JObject();
                                                skun.Add("sku", cargoNumber);
                                                skun.Add("spec", specId);
                                                skun.Add("qty", canBookCount);
                                                skunMall.Add(skun);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                    // All specs of the offer are zeroed first, then the offer is
                                    // delisted, which logs and mails the outcome.
                                    this.SkuInvyUpdate(offerid, skunMall, 0, Guid.Empty, ref errormsg);

                                    Log("延迟5秒后，连续2次获取库存为0，执行下架操作");
                                    this.itemDelisting(offerid, styleID, ref errormsg);
                                }
                                
                            }
                        }

                        



                    }
                }
                else
                {
                    // No offer on record: the update is queued for this mall as an unexecuted
                    // "UpdateOnhand" task for the style.
                    Tools.Instance.InsertUnexeh(AlibabaSetting.UNION_MALL_ID, "Product", "UpdateOnhand", styleID.Substring(0, 11));
                }
            }
            else
            {
                Log(styleID + "在" + AlibabaSetting.UNION_MALL_ID + "更新库存Error,没有在商城上找到该款");
            }
            Log("结束" + skunId);
        }

        /// <summary>
        /// 更新库存
        /// </summary>
        /// <param name="styleid"></param>
        /// <param name="errmsg"></param>
        public void updateStyleInvy(string styleid,ref string errmsg)
        {
            // Pushes the stock of every SKU of a style to each offer carrying it. Each marketplace
            // SKU is matched by cargoNumber to local stock and updated one at a time, unmatched
            // ones being set to 0. A taken-down offer is listed again, and a local SKU absent from
            // the marketplace triggers a full rewrite through Updateproduct. A style with no
            // recorded offer, or a failed lookup, is uploaded through uploadproduct_new, but only
            // while errmsg is still empty.
            if (styleid.Length > 11)
            {
                styleid = styleid.Substring(0, 11);
            }
            List<JObject> mallproducts = GetSearchItem(styleid, ref errmsg);

            if (!string.IsNullOrEmpty(styleid) && mallproducts != null)
            {

                if (mallproducts.Count > 0)
                {
                    foreach (JObject aProduct in mallproducts)
                    {
                        // The style is taken from the offer's attribute 1398 for the rest of this
                        // iteration.
                        styleid = (string)aProduct["outid"];
                        string offerStatuts = (string)aProduct["offerStatus"];
                        string offerid = (string)aProduct["offerId"];

                        JArray skunarr = JArray.Parse(aProduct["skuarr"].ToString());
                        List<JObject> skunMall = new List<JObject>();
                        IDictionary<string,string> colorvalue = new Dictionary<string,string>();
                        IDictionary<string, long> colorPic = new Dictionary<string, long>();
                        Guid timeStamp = Guid.Empty;



                        List<UmSkun> aSkun = UMProductBLL.Instance.GetStyleWSInvy(styleid, AlibabaSetting.UNION_MALL_ID, 3);
                        if (aSkun.Count > 0)
                        {
                            skunMall = new List<JObject>();
                            // Collects every child with a cargoNumber as a (sku, spec, qty) entry,
                            // qty being the marketplace's bookable count as text.
                            foreach (JObject chid in (JArray)skunarr)
                            {

                                foreach (JObject subSku in (JArray)chid["children"])
                                {
                                    string cargoNumber = subSku["cargoNumber"] == null ? "" : ((string)subSku["cargoNumber"]).ToString();
                                    if (string.IsNullOrEmpty(cargoNumber)) continue;

                                    string specId = ((string)subSku["specId"]).ToString();
                                    string canBookCount = ((string)subSku["canBookCount"]).ToString();
                                    JObject skun = new JObject();
                                    skun.Add("sku", cargoNumber);
                                    skun.Add("spec", specId);
                                    skun.Add("qty", canBookCount);
                                    skunMall.Add(skun);


                                
                                }
                            }
                            // Each marketplace SKU is sent alone, so one failure does not hide the
                            // others. The result is stored in the local SKU's Status as "Y" or
                            // "N", which the completeness check below uses.
                            foreach (JObject skun in skunMall)
                            {

                                string skuncode = ((string)skun["sku"]);

                                bool head = false;
                                foreach (UmSkun iSkun in aSkun)
                                {
                                    if (iSkun.SkunID == skuncode)
                                    {
                                        head = true;
                                        List<JObject> oneSkun = new List<JObject>();
                                        oneSkun.Add(skun);
                                        bool success = this.SkuInvyUpdate(offerid, oneSkun, iSkun.Onhand, iSkun.TimeStamp, ref errmsg);
                                        iSkun.Status = success ? "Y" : "N";
                                        break;
                                    }
                                    
                                }
                                // A marketplace SKU with no local stock row is set to 0.
                                if (!head)
                                {
                                    List<JObject> oneSkun = new List<JObject>();
                                    oneSkun.Add(skun);
                                    this.SkuInvyUpdate(offerid, oneSkun, 0, Guid.Empty, ref errmsg);
                                }
                            }

                            // An offer found "outdated" is listed again after its stock has been
                            // updated.
                            if (offerStatuts == "outdated")
                            {
                                ItemListing(offerid,styleid, ref errmsg);
                            }

                            // A local SKU whose Status is still empty was never matched to a
                            // marketplace SKU, so the offer lacks it; one full rewrite through
                            // Updateproduct is run, and its failure is only logged.
                            foreach (UmSkun iSkun in aSkun)
                            {
                                if (iSkun.Status == string.Empty)
                                {
                                    //执行全量上传
                                    try
                                    {
                                        Updateproduct(styleid, offerid);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log(styleid + "|" + offerid + "|执行全量更新失败，失败信息：" + ex.ToString());
                                        
                                    }
                                    

                                    break;
                                }

                            }



                        }
                        else
                        {
                            // Empty local stock for an online offer is read again after a 2-second
                            // wait; a second empty read zeroes every spec and delists the offer.
                            if (offerStatuts == "online" && aSkun.Count == 0)
                            {
                                Thread.Sleep(2000);
                                aSkun = UMProductBLL.Instance.GetStyleWSInvy(styleid, AlibabaSetting.UNION_MALL_ID, 3);
                                if (offerStatuts == "online" && aSkun.Count == 0)
                                {
                                    skunMall = new List<JObject>();
                                    foreach (JObject chid in (JArray)skunarr)
                                    {

                                        foreach (JObject subSku in (JArray)chid["children"])
                                        {
                                            string cargoNumber = subSku["cargoNumber"] == null ? "" : ((string)subSku["cargoNumber"]).ToString();
                                            string specId = ((string)subSku["specId"]).ToString();
                                            string canBookCount = ((string)subSku["canBookCount"]).ToString();
                                            JObject skun = new JObject();
                                            skun.Add("sku", cargoNumber);
                                            skun.Add("spec", specId);
                                            skun.Add("qty", canBookCount);
                                            skunMall.Add(skun);
                                        }
                                    }
                                    this.SkuInvyUpdate(offerid, skunMall, 0, Guid.Empty, ref errmsg);

                                    Log("延迟5秒后，连续2次获取库存为0，执行下架操作");
                                    this.itemDelisting(offerid, styleid, ref errmsg);
                                }
                                

                            }
                            
                        }




                    }
                }
                else
                {
                    // With no offer on record, the style is uploaded only when GetSearchItem left
                    // errmsg empty, so a lookup error does not lead to a duplicate upload.
                    if (string.IsNullOrEmpty(errmsg))
                    {
                        //执行全量上传
                        try
                        {
                            uploadproduct_new(styleid, ref errmsg);
                        }
                        catch (Exception ex)
                        {
                            Log(styleid + "执行自动上款失败，失败信息：" + ex.ToString());
                            
                        }
                        
                    }
                }
            }
            else
            {
                // The lookup threw (null result); the upload is still tried when errmsg is empty.
                if (string.IsNullOrEmpty(errmsg))
                {
                    //执行全量上传
                    try
                    {
                        uploadproduct_new(styleid, ref errmsg);
                    }
                    catch(Exception ex)
                    {
                        Log(styleid + "执行自动上款失败，失败信息：" + ex.ToString());
                    }
                    
                }
            }
        }
        /// <summary>
        /// Rebuilds every recorded offer of the style in full through Updateproduct, refreshing
        /// properties, images, SKUs and prices together. A style with no recorded offer is uploaded
        /// instead; a failed lookup (null) does nothing.
        /// </summary>
        public void updatestyleprop(string styleid, ref string errmsg)
        {
            if (styleid.Length > 11)
            {
                styleid = styleid.Substring(0, 11);
            }
            List<JObject> mallproducts = GetSearchItem(styleid, ref errmsg);

            if (!string.IsNullOrEmpty(styleid) && mallproducts != null)
            {

                if (mallproducts.Count > 0)
                {
                    foreach (JObject aProduct in mallproducts)
                    {
                        styleid = (string)aProduct["outid"];
                        string offerStatuts = (string)aProduct["offerStatus"];
                        string offerid = (string)aProduct["offerId"];

                        JArray skunarr = JArray.Parse(aProduct["skuarr"].ToString());

                        //更新属性
                        Updateproduct(styleid, offerid);
                    }
                }
                else
                {
                    uploadproduct_new(styleid, ref errmsg);

                }

            }

        }

        /// <summary>
        /// Replaces main images and subject on every recorded offer of the style through
        /// UpdateImages. A style without an offer gets a message in errmsg, appended after "|" when
        /// errmsg already has text; a failed lookup (null) does nothing.
        /// </summary>
        public void updatestyleImages(string styleid, ref string errmsg)
        {
            if (styleid.Length > 11)
            {
                styleid = styleid.Substring(0, 11);
            }
            List<JObject> mallproducts =  GetSearchItem(styleid, ref errmsg);

            if (!string.IsNullOrEmpty(styleid) && mallproducts != null)
            {

                if (mallproducts.Count > 0)
                {
                    foreach (JObject aProduct in mallproducts)
                    {
                        styleid = (string)aProduct["outid"];
                        string offerStatuts = (string)aProduct["offerStatus"];
                        string offerid = (string)aProduct["offerId"];

                        // The SKU tree is cast to string here, so a tree stored as a JSON array
                        // rather than a string makes the cast throw.
                        JArray skunarr = JArray.Parse(((string)aProduct["skuarr"]).ToString());

                        //更新图片
                        UpdateImages(styleid, offerid);
                    }
                }
                else
                {

                    if(errmsg.Length > 0) errmsg = errmsg + "|款式没有在" + AlibabaSetting.UNION_MALL_ID + "上款";
                    else errmsg = "款式没有在" + AlibabaSetting.UNION_MALL_ID + "上款";
                }

            }

        }
        /// <summary>
        /// SKU库存更新
        /// </summary>
        /// <param name="offerId"></param>
        /// <param name="skuns"></param>
        /// <param name="onhand"></param>
        /// <param name="timeStamp"></param>
        /// <param name="errmsg0"></param>
        /// <returns></returns>
        public bool SkuInvyUpdate(string offerId, List<JObject> skuns,int onhand, Guid timeStamp,ref string errmsg0)
        {
            // Sends each (sku, spec, qty) entry as an incremental stock change for the offer: the
            // change is the local onhand minus the marketplace quantity. Each change is tried up
            // to three times with a one-second pause, then logged through SaveInvyLog as "Y" or
            // "F". The result is true when at least one entry succeeded, since success is never
            // reset to false. Failures append to errmsg0; exceptions are also mailed.
            bool success = false;
            string changmsg = string.Empty;
            
            IDictionary<string, string> param = new Dictionary<string, string>();
            foreach (JObject iskun in skuns)
            {
                
                
                string skunid = ((string)iskun["sku"]);
                
                try
                {
                    
                    

                    string specId = ((string)iskun["spec"]);

                    // An entry with a blank SKU is set to 0. onhand is the shared parameter, so
                    // once zeroed it stays 0 for every later entry in the list.
                    if (string.IsNullOrEmpty(skunid.Trim())) onhand = 0;

                    // Worked change: local onhand 7 against a marketplace quantity of 10 sends -3;
                    // onhand 12 against 10 sends +2. A quantity that is not an integer throws and
                    // is handled by the outer catch.
                    int mallqty = int.Parse(((string)iskun["qty"]));
                    int changeqty = onhand - mallqty;

                    param.Clear();
                
                    // increaceModify "true" makes stockChange a delta, so the same entry sent
                    // twice would apply it twice.
                    param.Add("webSite", "1688");
                    param.Add("increaceModify", "true");
                    JObject productStockChange = new JObject();
                    productStockChange.Add("productId", offerId);
                    JObject skuStock = new JObject();
                    skuStock.Add("skuId", specId);
                    skuStock.Add("stockChange", changeqty);
                    JArray arr = new JArray();
                    arr.Add(skuStock);
                    productStockChange.Add("skuStocks", arr);
                    param.Add("productStockChange", productStockChange.ToString());
                    string strSearch = string.Empty;
                    //库存增量变更
                    //修改子商品的库存

                    JObject response = new JObject();
                    bool isHead = false;
                    int errorCount = 0;
                    // At most three attempts; each unexpected reply or exception waits one second
                    // before the next try.
                    while (!isHead && errorCount < 3)
                    {
                        try
                        {
                            strSearch = AlibabaAPI.Instance.apiclick("param2/1/com.alibaba.product/alibaba.product.modifyStock", param);

                            // A reply is taken as well-formed only when it contains the word
                            // "success"; anything else counts as a failed attempt.
                            if (strSearch.Contains("success"))
                            {
                                response = JObject.Parse(strSearch);
                                string successText = ((string)response["success"]);

                                if (successText.ToLower().Trim() == "false")
                                {
                                    string errmes = ((string)response["errorMessage"]);
                                    // The marketplace refuses a change of 0; that refusal is
                                    // treated as success, since the stock already matches.
                                    if (errmes == "商品的库存更新数量不得为0。")
                                    {
                                        isHead = true;
                                        changmsg = "";
                                    }
                                    else if (errmes.Contains("库存小于"))
                                    {
                                        //不能设置负库存
                                        isHead = true;
                                        // A refusal because stock would fall below the allowed
                                        // amount ends the retries, and the reply is kept as the
                                        // error.
                                        changmsg = changmsg + "|" + strSearch;

                                    }
                                    else
                                    {
                                        // The pause is a busy loop that keeps processing window
                                        // messages through Application.DoEvents while the second
                                        // elapses.
                                        DateTime delay = DateTime.Now.AddSeconds(1);
                                        while (delay.Ticks > DateTime.Now.Ticks)
                                        {
                                            Application.DoEvents();
                                        }
                                        errorCount++;
                                        changmsg = "返回的结果没有预期的内容。返回结果：" + strSearch;
                                    }
                                }
                                else
                                {
                                    // A reply whose success flag is not "false" is taken as
                                    // success and clears any earlier error text.
                                    isHead = true;
                                    changmsg = "";
                                }
                            }
                            else
                            {
                                DateTime delay = DateTime.Now.AddSeconds(1);
                                while (delay.Ticks > DateTime.Now.Ticks)
                                {
                                    Application.DoEvents();
                                }
                                errorCount++;
                                changmsg = "返回的结果没有预期的内容。返回结果：" + strSearch;
                                
                            }

                        }
                        catch (Exception ex)
                        {
                            DateTime delay = DateTime.Now.AddSeconds(1);
                            while (delay.Ticks > DateTime.Now.Ticks)
                            {
                                Application.DoEvents();
                            }
                            errorCount++;
                            changmsg = ex.Message;
                            
                        }
                    }
                    // An empty changmsg means the last attempt succeeded; the new onhand and
                    // timestamp are logged with status "Y".
                    if(changmsg.Length == 0)
                    {
                        UMProductBLL.Instance.SaveInvyLog(AlibabaSetting.UNION_MALL_CHANNEL, skunid, timeStamp, onhand, "Y", "");
                        Log(skunid + "|" + onhand + "|" + changeqty.ToString() + "|" + timeStamp.ToString());
                        success = true;
                        
                    }
                    else
                    {
                        // After three failed attempts, or a negative-stock refusal, the reply text
                        // is appended to errmsg0 and logged with status "F".
                        errmsg0 = errmsg0 + skunid + "更新库存错误:" + skunid + "。错误信息：" + changmsg;
                        Log(skunid + "|" + onhand + "|" + changeqty.ToString() + "|" + skunid, "F");

                        UMProductBLL.Instance.SaveInvyLog(AlibabaSetting.UNION_MALL_CHANNEL, skunid, timeStamp, onhand, "F", changmsg);
                    }

                   
                }
                catch (Exception e)
                {
                    // Parsing errors and other exceptions for an entry are logged, mailed with the
                    // user and machine name, and saved as "F"; the loop then moves on to the next
                    // entry.
                    errmsg0 = errmsg0 + skunid + e.ToString();
                    Log(skunid + "|" + onhand + "|" + errmsg0, "F");
                    StringBuilder message = new StringBuilder();
                    message.Append("款号：" + skunid + "</br>");
                    message.Append("错误信息：" + e.ToString());
                    message.AppendLine("</br>");
                    message.Append("附加信息：" + changmsg);
                    message.AppendLine("</br>");
                    message.AppendLine("操作人: " + System.Environment.UserName);
                    message.AppendLine("</br>");
                    message.AppendLine("操作机号: " + System.Environment.MachineName);

                    ErrSendMail(Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "C"), "1688 商品更新库存出现异常", message.ToString());

                    UMProductBLL.Instance.SaveInvyLog(AlibabaSetting.UNION_MALL_CHANNEL, skunid, timeStamp, onhand, "F", errmsg0);


                }
             
            }
            // A caller passing several entries cannot tell which ones failed from this value;
            // updateStyleInvy sends one entry per call for that reason.
            return success;

        }

        //下架商品
        public void itemDelisting(string offerId,string styleId,ref string errmsg)
        {
            // Takes an offer off sale through offer.expire and mails the outcome to the mall's
            // configured roles. The errmsg parameter is not written. A reply without toReturn is
            // logged as a failure and mailed with the raw reply.
            IDictionary<string, string> param = new Dictionary<string, string>();
            param.Add("offerIds", offerId);
            string strSearch = AlibabaAPI.Instance.apiclick("param2/1/cn.alibaba.open/offer.expire", param);
            JObject response = JObject.Parse(strSearch);

            if (response["result"]["toReturn"] != null)
            {
                // toReturn is an array; the first element's isSuccess flag, compared
                // case-insensitively, decides success.
                string issuccess = ((JArray)response["result"]["toReturn"])[0]["isSuccess"].ToString();
                if (issuccess.ToUpper() == "TRUE")
                {
                    Log("下架成功");
                    StringBuilder message = new StringBuilder();
                    message.AppendLine("<span>1688商品下架成功");
                    message.AppendLine("</br>");
                    message.AppendLine("款号: " + styleId);
                    message.AppendLine("</br>");
                    message.AppendLine("商品编码: " + offerId);
                    message.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "C"), "1688 商品下架成功", message.ToString());
                }
                else
                {
                    StringBuilder message = new StringBuilder();
                    message.AppendLine("<span>1688 商品下架失败");
                    message.AppendLine("</br>");
                    message.AppendLine("款号: " + styleId);
                    message.AppendLine("</br>");
                    message.AppendLine("商品编码: " + offerId);
                    message.AppendLine("</br>");
                    message.AppendLine("错误: " + strSearch);
                    message.AppendLine("</span>");
                    ErrSendMail(Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "C"), "1688 商品下架失败", message.ToString());
                }
            }
            else
            {
                Log("下架失败:" + strSearch, "F");
                StringBuilder message = new StringBuilder();
                message.AppendLine("<span>1688 商品下架失败");
                message.AppendLine("</br>");
                message.AppendLine("款号: " + styleId);
                message.AppendLine("</br>");
                message.AppendLine("商品编码: " + offerId);
                message.AppendLine("</br>");
                message.AppendLine("错误: " + strSearch);
                message.AppendLine("</span>");
                ErrSendMail(Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "C"), "1688 商品下架失败", message.ToString());
            }
        }
        //商品上架
        public void ItemListing(string offerId,string styleId,ref string errmsg)
        {
            //offerStatus	Optional	offer的网站状态，目前可能值为：EXPIRED(已过期),OUTDATED(已下架),ONLINE(已上架)
            IDictionary<string, object> arr = new Dictionary<string,object>();
            // Lists an offer again by sending only offerStatus "online" through incrementStyle,
            // then mails the result. A single-key change like this is what allows incrementStyle
            // to fall back to a full edit on failure.
            arr.Add("offerStatus", "online");
            
            bool success = this.incrementStyle(offerId, arr, ref errmsg);
            if (success)
            {
                StringBuilder message = new StringBuilder();
                message.AppendLine("<span>1688 商品上架成功");
                message.AppendLine("</br>");
                message.AppendLine("款号: " + styleId);
                message.AppendLine("</br>");
                message.AppendLine("商品编码: " + offerId);
                message.AppendLine("</span>");
                ErrSendMail(Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "C"), "1688 商品上架成功", message.ToString());
            }
            else
            {
                StringBuilder message = new StringBuilder();
                message.AppendLine("<span>1688 商品上架失败");
                message.AppendLine("</br>");
                message.AppendLine("款号: " + styleId);
                message.AppendLine("</br>");
                message.AppendLine("商品编码: " + offerId);
                message.AppendLine("</br>");
                // On failure the error from incrementStyle is mailed; it holds the marketplace's
                // reply.
                message.AppendLine("商品编码: " + errmsg);
                message.AppendLine("</span>");
                ErrSendMail(Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "C"), "1688 商品上架失败", message.ToString());
            }

        }
        /// <summary>
        /// 增量更新商品
        /// </summary>
        /// <param name="offerId"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool incrementStyle(string offerId, IDictionary<string, object> param,ref string errmsg)
        {
            // Sends a partial offer change through offer.modify.increment and returns whether the
            // marketplace reported success. errmsg is cleared on entry and set only on final
            // failure, which is also mailed together with the parameters sent. When the change was
            // only an offerStatus and it failed, the full product is fetched, its status set to
            // "online" and written back through alibaba.product.edit.
            errmsg = "";
            bool success = false;
            JObject dataParam = new JObject();
            dataParam.Add("offerId", offerId);

            // Each entry of param becomes a top-level field next to offerId; JToken.FromObject
            // keeps strings as strings and JObjects as nested objects.
            IEnumerator<KeyValuePair<string, object>> keynum = param.GetEnumerator();
            while (keynum.MoveNext())
            {
                string key = keynum.Current.Key;
                object value = keynum.Current.Value;
                dataParam.Add(key, JToken.FromObject(value));
            }

            // Line breaks are removed so the offer JSON goes out as one line.
            string Newtalbaodata = dataParam.ToString().Replace("\r\n", "");
            IDictionary<string, string> apiParams = new Dictionary<string, string>();
            apiParams.Add("offer", Newtalbaodata);

            string strSearch = AlibabaAPI.Instance.apiclick("param2/1/cn.alibaba.open/offer.modify.increment", apiParams);
            JObject response = JObject.Parse(strSearch);
            response = JObject.Parse(strSearch);

            if (response["result"]["success"] != null)
            {
                if (((string)response["result"]["success"]).ToString().ToUpper() == "TRUE")
                    success = true;
                else
                {
                    //偶尔会出现50002的现象 用全量解决
                    success = false;
                }
            }
            else
            {
                success = false;
            }

            //50002 调用发生系统错误，建议重试
            //某些情况下增量更新失败如图片变更 使用全量试试
            if(!success)
            {
                // The fallback runs only for a change consisting solely of offerStatus; it always
                // sets the status to "online", whatever value was requested.
                if (param.Count == 1 && param.Keys.Contains("offerStatus"))
                {
                    //暂时判断只有上下架导致失败 用全量解决
                    apiParams = new Dictionary<string, string>();
                    apiParams.Add("productID", offerId);
                    apiParams.Add("webSite", "1688");
                    strSearch = AlibabaAPI.Instance.apiclick("param2/1/com.alibaba.product/alibaba.product.get", apiParams);
                    // The fetched productInfo is edited in place and sent back as a whole, so
                    // every other field keeps the marketplace's current value.
                    JObject proInfo = (JObject)((JObject)JObject.Parse(strSearch))["productInfo"];
                    proInfo["status"] = "online";
                    string proinfostr = proInfo.ToString();

                    apiParams = new Dictionary<string, string>();
                    apiParams.Add("productID", offerId);
                    // Drops the outer braces and line breaks and wraps the result in new braces:
                    // "{\r\n  \"status\": \"online\"\r\n}" becomes "{  \"status\": \"online\"}".
                    apiParams.Add("productInfo", "{" + proinfostr.Substring(1).Substring(0, proinfostr.Length - 2).Replace("\r\n", "") + "}");
                    apiParams.Add("webSite", "1688");
                    strSearch = AlibabaAPI.Instance.apiclick("param2/1/com.alibaba.product/alibaba.product.edit", apiParams);
                    JObject updateResult = JObject.Parse(strSearch);
                    

                    if(updateResult["productID"] != null)
                    {
                        // The edit counts as successful only when the returned productID,
                        // upper-cased, equals the offer ID passed in.
                        if (((string)updateResult["productID"]).ToString().ToUpper() == offerId)
                            success = true;
                        else
                        {
                            success = false;
                        }
                    }
                }
            }

            if (!success)
            {
                errmsg = "增量更新商品失败:" + strSearch;
                
                StringBuilder message = new StringBuilder();
                message.AppendLine("<span>1688 增量更新商品失败");
                message.AppendLine("</br>");
                message.AppendLine("商品编码: " + offerId);
                message.AppendLine("</br>");
                message.AppendLine("错误: " + strSearch);
                message.AppendLine("</br>");
                message.AppendLine("参数: " + dataParam.ToString());
                message.AppendLine("</span>");
                ErrSendMail(Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "F"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "T"), Tools.Instance.GetEmailRole(AlibabaSetting.UNION_MALL_ID, "C"), "1688 增量更新商品失败", message.ToString());
            }
            return success;

        }
        /// <summary>
        /// Rewrites an offer's properties, SKU list and colour images in the older flat format and
        /// sends them as an incremental change together with offerStatus "online". Prices come from
        /// each stock row's own Price and the catalogue's original price. Colour and size lists are
        /// "|"-joined and keyed by the category's sale-property IDs. The result and error text are
        /// those of incrementStyle.
        /// </summary>
        public bool AlterItem(string offerId, string styleID, List<UmSkun> onhands, ref string errmsg)
        {
            errmsg = "";
            bool success = false;
            
            IDictionary<string, object> datas = new Dictionary<string,object>();
            datas.Add("offerStatus", "online");
            string orgiprc;


            // An empty default category becomes 999 here without stopping; that value is then used
            // to look up sale properties.
            long categoryID = long.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(AlibabaSetting.UNION_MALL_ID, styleID) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(AlibabaSetting.UNION_MALL_ID, styleID));

            orgiprc = UMProductBLL.Instance.GetstyleOriPrice(AlibabaSetting.UNION_MALL_ID, styleID).ToString("f2");
            
            orgiprc = orgiprc.Replace(".00", "");

            //此代码适用> 20161214以前的款
            string productFeatures = "";
            string productFeaturesSku = "";
            DataTable dtCateBaoBei = UMPropertyBLL.Instance.GetTBSaleProp(categoryID.ToString(), 1, AlibabaSetting.UNION_MALL_ID);
            if (dtCateBaoBei.Rows.Count > 0)
            {
                productFeatures = dtCateBaoBei.Rows[0]["upppid"].ToString();

            }
            dtCateBaoBei = UMPropertyBLL.Instance.GetTBSaleProp(categoryID.ToString(), 2, AlibabaSetting.UNION_MALL_ID);
            if (dtCateBaoBei.Rows.Count > 0)
            {
                productFeaturesSku = dtCateBaoBei.Rows[0]["upppid"].ToString();

            }

            DataTable aBaoBei = UMPropertyBLL.Instance.GetProductPropsDT(AlibabaSetting.UNION_MALL_ID, styleID);


            JArray baobei = new JArray();
            JObject features = new JObject();
            // Properties are keyed by attribute ID; a duplicate ID makes JObject.Add throw.
            foreach (DataRow rowjd in aBaoBei.Rows)
            {
                string property = rowjd["Property"].ToString();
                string PropValue = rowjd["PropValue"].ToString();
                string valueName = rowjd["ValueName"].ToString();
                features.Add(property, JToken.FromObject(valueName));
            }

            // Attribute 1398 carries the style so that GetSkuns can match the offer later; 2176
            // carries the fixed brand value.
            features.Add("1398", JToken.FromObject(styleID));
            features.Add("2176", JToken.FromObject("安途"));

            JArray skunArr = new JArray();

            //类别下色号
            JArray colrPicArr = new JArray();

            List<string> colorid = new List<string>();
            List<string> sizeid = new List<string>();
            string colorstr = "";
            string sizestr = "";

            IDictionary<string, string> skucolrPic = new Dictionary<string, string>();

            foreach (UmSkun isku in onhands)
            {
                JObject partSkun = new JObject();
                partSkun.Add("cargoNumber", JToken.FromObject(isku.SkunID));
                partSkun.Add("amountOnSale", JToken.FromObject(isku.Onhand));
                partSkun.Add("retailPrice", JToken.FromObject(Decimal.Parse(orgiprc)));
                // Each SKU's price is parsed from its own Price text, so every row in onhands
                // needs a decimal price.
                partSkun.Add("price", JToken.FromObject(Decimal.Parse(isku.Price)));

                JObject skuPropJack = new JObject();
                string thisColorvalueName = (isku.ColorID + " " + isku.ColorName);
                skuPropJack.Add(productFeatures, JToken.FromObject(thisColorvalueName));
                skuPropJack.Add(productFeaturesSku, JToken.FromObject(isku.SizeName));
                partSkun.Add("specAttributes", JToken.FromObject(skuPropJack));

                string skuColrPic = "";
                // The colour image (photo position 6) is fetched and uploaded once per
                // StyleID+ColorID; the same branch records the colour in the colour list and in
                // the colour image list, so each colour appears once in both.
                if (skucolrPic.ContainsKey(isku.StyleID + isku.ColorID))
                {
                    skuColrPic = skucolrPic[isku.StyleID + isku.ColorID];
                }
                else
                {
                    string pic = AlibabaProduct.GetPhotoPath(AlibabaSetting.UNION_MALL_ID, styleID, isku.ColorID, 6);
                    FileInfo fileinfo = new FileInfo(pic);
                    skuColrPic = this.UploadImageByChannelLocal(styleID, pic, fileinfo.Name, "icons", AlibabaSetting.UNION_MALL_CHANNEL);
                    skucolrPic.Add(isku.StyleID + isku.ColorID, skuColrPic);

                    JObject colrPicJack = new JObject();
                    colrPicJack.Add(thisColorvalueName, JToken.FromObject(skuColrPic));
                    colrPicArr.Add(colrPicJack);
                    colorstr = colorstr + thisColorvalueName + "|";
                }

                //保存尺码
                if(!sizeid.Contains(isku.SizeID))
                {
                    // Each distinct SizeID adds its size name once to the "|"-joined size list.
                    sizestr = sizestr + isku.SizeName + "|";
                    sizeid.Add(isku.SizeID);
                }

                skunArr.Add(partSkun);

            }

            string colortalbe;
            string sizetalble;
            // The trailing "|" is cut: "04 Navy|34 Grey|" becomes "04 Navy|34 Grey". onhands must
            // contain at least one row, or Substring throws on the empty list.
            colortalbe = colorstr.Substring(0, colorstr.Length - 1);
            sizetalble = sizestr.Substring(0, sizestr.Length - 1);

            features.Add(productFeatures, JToken.FromObject(colortalbe));
            features.Add(productFeaturesSku, JToken.FromObject(sizetalble));
            
            // productFeatures and skuList are sent as serialised strings inside the offer, while
            // skuPics stays a nested object.
            datas.Add("productFeatures", features.ToString());
            datas.Add("skuList", skunArr.ToString());
            JObject skuPhotePack = new JObject();
            skuPhotePack.Add(productFeatures, JToken.FromObject(colrPicArr));
            datas.Add("skuPics", skuPhotePack);

            // With more than one key the full-edit fallback in incrementStyle does not apply, so a
            // failure here is returned as reported.
            success = this.incrementStyle(offerId, datas, ref errmsg);

            return success;
        }

        #region 发送邮件
        /// <summary>
        /// 错误发送邮件
        /// </summary>
        /// <param name="from">发送人</param>
        /// <param name="to">收件人</param>
        public static void ErrSendMail(string from, string to,string CC, string errTitle, string errMsg)
        {
            // Mail errors are swallowed so that a failed notification never interrupts the sync
            // work that called it.
            try
            {
                SystemFunction.SendMail(from, to, CC, errTitle, errMsg);
            }
            catch
            { }
        }
        #endregion
    }
}
