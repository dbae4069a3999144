/*
 * Keeps a Shopee shop in step with the local style and stock database through Shopee's partner API
 * v1: it lists styles as one Shopee item per colour, pushes per-SKU stock, and records Shopee item
 * and variation ids in local tables. The stock pass first pages through the shop's online items
 * (ShopeeItemOnline → CompareItem → GetItemDetail) and registers unknown items' variations in
 * unskun. It then compares database on-hand with the stock returned by item/get for each
 * registered style and calls update_variation_stock only where they differ. Uploading assembles a
 * Shopeeitem from SKU rows, attributes, description, price, name and images, serialises it with
 * ChangeObjectTojson and posts it to item/add; the returned item_id is stored through
 * InsertShopeeItem and InsertUnskun. The Shopee requests built here carry partner_id, shopid and a
 * Unix timestamp from GetTimeStamp, and outcomes go to Log, SaveInvyLog or three parallel ref
 * lists supplied by the caller.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Tiger.Common;
using UnionMallBll;
using UnionMallEntity;

namespace UnionMallSync.Shopee
{
    /// <summary>
    /// Log is called throughout without qualification and is not declared here, so it comes from
    /// the Handler base chain; ShopeeSetting supplies the partner and shop ids and the site and
    /// channel ids passed to the database layer.
    /// </summary>
    public class ShopeeProduct : Handler
    {
        #region UpdateInvyIm

        /// <summary>
        /// Full stock pass: registers newly listed Shopee items first, then reconciles the stock of
        /// each distinct ukgsty value recorded for site Shopee in unskun. An exception raised while
        /// handling one style is caught, so the loop moves on to the next style.
        /// </summary>
        public void AllUpdateOnhand()
        {
            // Runs before the query below so that variations of items listed since the last pass
            // are already in unskun when the styles are read.
            ShopeeItemOnline();

            // DISTINCT keeps a style that has many SKU rows from being reconciled more than once
            // in a pass.
            DataTable dt = DBClient.GetDBData("SELECT DISTINCT  ukgsty FROM  unskun  WHERE uksite = 'Shopee'", UMTools.tiger13eshopconn).Tables[0];

            foreach (DataRow dr in dt.Rows)
            {
                string styleid = dr["ukgsty"].ToString();
                // A NULL column is DBNull, whose ToString is empty, so such rows are skipped here.
                if (!string.IsNullOrEmpty(styleid))
                {
                    try
                    {
                        // Each style costs one item/get request per Shopee item plus one update
                        // per changed SKU.
                        UpdateOnhand(styleid);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Reconciles Shopee stock for one style. The DataSet is read as two tables: Tables[0]
        /// gives the Shopee item ids (prodid) of the style and Tables[1] its SKU rows with skun,
        /// prodid and onhd. For each item the live variations come from item/get and are matched to
        /// SKU rows by variation_sku equal to skun; only differing quantities are pushed. Nothing
        /// here catches exceptions, so parse or API errors propagate to the caller.
        /// </summary>
        public void UpdateOnhand(string styleID)
        {
            // Passes the id through SystemFunction.Left with 11, the width of the @styleID
            // parameters used in this class, before the style lookup.
            styleID = SystemFunction.Left(styleID, 11);
            DataSet ds = new DataSet();
            ds = UMProductBLL.Instance.GetStyleWSInvy_TWII(styleID, ShopeeSetting.UNION_MALL_ID);
            // Set once any variation of any item of the style matches a SKU row and never reset
            // between items, so one match anywhere suppresses the final not-found log.
            bool isFinded = false;

            // A null DataSet is logged as a style that was not found and nothing is sent to
            // Shopee.
            if (ds == null)
            {
                Log("Shopee更新库存错误信息：Shopee 没有找到对应款" + styleID);
            }
            else
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Convert.ToInt64 throws if prodid is empty or not numeric, which ends the
                    // style.
                    long itemid = Convert.ToInt64(dr["prodid"]);
                    // One item/get request per Shopee item; each array element supplies
                    // variation_sku, stock and variation_id.
                    JArray ja = GetInvyShopee(itemid);

                    // Narrows the SKU rows to those of this item; itemid is numeric, so the quoted
                    // filter value cannot break the expression.
                    DataRow[] dw = ds.Tables[1].Select("prodid = '" + itemid + "'");
                    for (int i = 0; i < ja.Count; i++)
                    {
                        foreach (DataRow item in dw)
                        {
                            // Exact, case-sensitive match between the database SKU code and the
                            // variation SKU set at upload time; variations with no matching row
                            // are left untouched.
                            if (item["skun"].ToString() == ja[i]["variation_sku"].ToString())
                            {
                                string skucode = item["skun"].ToString();
                                isFinded = true;
                                // int.Parse throws on an empty or non-numeric quantity, ending
                                // this style; when called from AllUpdateOnhand the exception is
                                // caught there.
                                int dbskuqty = int.Parse(item["onhd"].ToString());
                                int shopeeqty = int.Parse(ja[i]["stock"].ToString());

                                // The difference drives only the change check and the logs:
                                // database 12 and Shopee 9 give var 3, and the database quantity
                                // 12, not 3, is what is sent below.
                                int var = dbskuqty - shopeeqty;
                                if (var != 0)
                                {
                                    string errMsg = "";
                                    long variationid = long.Parse(ja[i]["variation_id"].ToString());
                                    // errMsg stays empty on success and holds the raw response
                                    // text otherwise, which selects the branch below.
                                    UpdateShopeeInvy(dbskuqty, variationid, itemid, ref errMsg);
                                    if (!string.IsNullOrEmpty(errMsg))
                                    {
                                        // The failure log records the difference, not the quantity
                                        // that was sent.
                                        UMProductBLL.Instance.SaveInvyLog(ShopeeSetting.UNION_MALL_CHANNELID, skucode, Guid.Empty, var, "F", errMsg);

                                        Log("Shopee更新库存错误信息：" + styleID + ":" + errMsg, "F");
                                    }
                                    else
                                    {
                                        UMProductBLL.Instance.SaveInvyLog(ShopeeSetting.UNION_MALL_CHANNELID, skucode, Guid.Empty, var, "Y", "");

                                        Log("Shopee更新库存成功:" + ja[i]["variation_sku"].ToString());
                                    }
                                }
                                else
                                {
                                    // Unchanged stock is logged with status F and the database
                                    // quantity rather than the zero difference.
                                    UMProductBLL.Instance.SaveInvyLog(ShopeeSetting.UNION_MALL_CHANNELID, skucode, Guid.Empty, dbskuqty, "F", "库存与Shopee后台一致,不更新");

                                    Log("Shopee库存无需更新:" + ja[i]["variation_sku"].ToString());
                                }
                            }
                        }
                    }
                }
                if (!isFinded)
                {
                    Log("Shopee更新库存错误信息：Shopee 没有找到对应款" + styleID);
                }
            }
        }

        #endregion UpdateInvyIm

        #region UploadProduct

        /// <summary>
        /// Lists one Shopee item per colour of a style and reports every outcome through the three
        /// ref lists, which grow together: each outcome appends one entry to errmsglist, statlist
        /// and stylelist, so one index describes one result. styleID may be an 11-character style
        /// or a 13-character style plus colour; in the second case only that colour is listed.
        /// Checks run in order (already uploaded, SKU rows, category, description, price, name,
        /// per-colour upload state, images), and the first failing check ends that style or colour
        /// with a failure entry.
        /// </summary>
        public void UploadProduct(string styleID, ref List<string> errmsglist, ref List<string> statlist, ref List<string> stylelist)
        {
            // A "Y" from CheckShopeeItem for the given id stops the whole call before any lookup.
            string stat = CheckStyleHaveUpload(styleID);
            if (stat == "Y")
            {
                string errmsg = styleID + "已上过款";
                string stats = "上款失败";
                errmsglist.Add(errmsg);
                statlist.Add(stats);
                stylelist.Add(styleID);
            }
            else
            {
                string color = "";
                // A 13-character id is split into an 11-character style and a 2-character colour,
                // e.g. "ABC1234567805" gives style "ABC12345678" and colour "05"; ids of other
                // lengths are used whole with no colour filter.
                if (styleID.Length == 13)
                {
                    color = styleID.Substring(11);
                    styleID = styleID.Substring(0, 11);
                }

                // SKU rows of the style; the colour, size, price and on-hand values used below all
                // come from these rows.
                List<UmSkun> skun = UMProductBLL.Instance.GetStyleShopee(styleID, ShopeeSetting.UNION_MALL_ID);
                List<KeyValuePair<string, string>> ls = new List<KeyValuePair<string, string>>();
                List<string> cs = new List<string>(); //色号
                // Collects distinct colours in first-seen order as (ColorID, ColorName) pairs;
                // with a colour filter only the matching colour is added and the scan stops at it,
                // so a filter colour with no rows leaves ls empty and the colour loop later
                // uploads nothing and appends no entry.
                foreach (var item in skun)
                {
                    if (!cs.Contains(item.ColorID))
                    {
                        if (color == "")
                        {
                            cs.Add(item.ColorID);
                            KeyValuePair<string, string> kv = new KeyValuePair<string, string>(item.ColorID, item.ColorName);
                            ls.Add(kv);
                        }
                        else
                        {
                            if (color == item.ColorID)
                            {
                                cs.Add(item.ColorID);
                                KeyValuePair<string, string> kv = new KeyValuePair<string, string>(item.ColorID, item.ColorName);
                                ls.Add(kv);
                                break;
                            }
                        }
                    }
                }

                if (skun.Count > 0)
                {
                    int cateid = 0;
                    string desc = "";
                    string name = "";
                    decimal price = 0;

                    #region 商品分类获取

                    // An empty default category becomes the sentinel 999, which the check below
                    // reports as missing; a non-numeric category makes int.Parse throw out of the
                    // method.
                    cateid = int.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(ShopeeSetting.UNION_MALL_ID, styleID) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(ShopeeSetting.UNION_MALL_ID, styleID));

                    if (cateid == 999)
                    {
                        Log(styleID.Substring(0, 11) + "没有选择" + ShopeeSetting.UNION_MALL_NAME + "Category", "");
                        string errmsg = styleID.Substring(0, 11) + "没有选择" + ShopeeSetting.UNION_MALL_NAME + "Category";
                        string stats = "上款失败";
                        errmsglist.Add(errmsg);
                        statlist.Add(stats);
                        stylelist.Add(styleID);
                    }
                    else
                    {
                        List<attributes> sattrr = new List<attributes>();
                        //整理品牌等属性
                        sattrr = GetStyleAttributesShopee(styleID, "TC", ShopeeSetting.UNION_MALL_ID).ToList();
                        // The brand attribute for the category is appended after the style's own
                        // TC attributes, so both are sent in the item's attributes array;
                        // ShopeeGetBranAttributes throws if its lookup returns no rows.
                        attributes satt = ShopeeGetBranAttributes(cateid.ToString());
                        sattrr.Add(satt);
                        #endregion 商品分类获取
                        // The TC description is preferred and the CN one is the fallback when TC
                        // is null or empty.
                        desc = UMProductBLL.Instance.GetStyleDescNew(styleID, "TC");
                        if (string.IsNullOrEmpty(desc))
                        {
                            desc = UMProductBLL.Instance.GetStyleDescNew(styleID, "CN");
                        }
                        // Markup and a fixed store notice are removed before the emptiness check,
                        // so a description made only of them counts as missing.
                        desc = desc.Replace("<br>", "");
                        desc = desc.Replace("※門市價格和官網價格可能因活動週期有所不同。", "");
                        if (string.IsNullOrEmpty(desc))
                        {
                            string errmsg = styleID + "没有选择" + ShopeeSetting.UNION_MALL_NAME + "产品描述";
                            string stats = "上款失败";
                            errmsglist.Add(errmsg);
                            statlist.Add(stats);
                            stylelist.Add(styleID);
                        }
                        else
                        {
                            // Price is the style price from GetstylePrice; zero fails the style,
                            // and a non-zero value also fills variations that carry no price of
                            // their own.
                            if (price == 0)
                            {
                                price = UMProductBLL.Instance.GetstylePrice(ShopeeSetting.UNION_MALL_ID, styleID);
                            }
                            if (price == 0)
                            {
                                Log(styleID.Substring(0, 11) + "没有选择" + ShopeeSetting.UNION_MALL_NAME + "Price", "");
                                string errmsg = styleID.Substring(0, 11) + "价格为0" + ShopeeSetting.UNION_MALL_NAME + "Price";
                                string stats = "上款失败";
                                errmsglist.Add(errmsg);
                                statlist.Add(stats);
                                stylelist.Add(styleID);
                            }
                            else
                            {
                                // Name fallback chain: the Shopee name for SELBEVO, then the
                                // special title, then a title composed by Tools.GetTitle; a name
                                // still empty after all three fails the style.
                                if (string.IsNullOrEmpty(name))
                                {
                                    name = UMProductBLL.Instance.GetstyleNameShopee(styleID, "SELBEVO");
                                }
                                if (string.IsNullOrEmpty(name))
                                {
                                    name = UMProductBLL.Instance.GetStyleTitleSpecial(ShopeeSetting.UNION_MALL_ID, styleID, 0, 0);
                                }
                                if (string.IsNullOrEmpty(name))
                                {
                                    name = UMProductBLL.Instance.GetStyleTitleHead(styleID, ShopeeSetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
                                    name = UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
                                    // GetTitle receives the style name followed by the first eight
                                    // characters of the style id, together with the price as text.
                                    name = Tools.Instance.GetTitle(ShopeeSetting.UNION_MALL_ID, name, "", price.ToString(), "", styleID);
                                }
                                if (string.IsNullOrEmpty(name))
                                {
                                    string errmsg = styleID + "没有设置产品名称";
                                    string stats = "上款失败";
                                    errmsglist.Add(errmsg);
                                    statlist.Add(stats);
                                    stylelist.Add(styleID);
                                }
                                else
                                {
                                    // One Shopee item per colour; a failure for one colour appends
                                    // its entry and the loop continues with the next colour.
                                    foreach (var item in ls)//跑色号
                                    {
                                        //检查色号是否有上款过
                                        string itemstat;
                                        // Upload state is checked per style-plus-colour key, the
                                        // same key that InsertShopeeItem stores after a successful
                                        // add.
                                        itemstat = CheckStyleHaveUpload(styleID + item.Key);
                                        if (itemstat == "Y")
                                        {
                                            string errmsg = styleID + item.Key + "色已上过款";
                                            string stats = "上款失败";
                                            errmsglist.Add(errmsg);
                                            statlist.Add(stats);
                                            stylelist.Add(styleID);
                                        }
                                        else
                                        {
                                            // 获取色号数量
                                            long qty = 0;
                                            string skuid = "";
                                            string[] images = new string[1];

                                            // 运输方式
                                            logistics[] logs = GetLogisticsHaveSelect();

                                            //款式名称
                                            string itemname = name + "-" + item.Key + " " + item.Value;

                                            if (string.IsNullOrEmpty(skuid))
                                            {
                                                // item_sku is the style plus colour key, e.g. 11 + 2
                                                // characters.
                                                skuid = styleID + item.Key;
                                            }

                                            // 尺码 颜色
                                            List<variations> varis = new List<variations>();
                                            // Builds one variation per SKU row of this colour,
                                            // named by its size.
                                            foreach (var lists in skun)
                                            {
                                                //如果此lists是色号里的skun则存储价格
                                                if (lists.ColorID == item.Key)
                                                {
                                                    variations vn = new variations();
                                                    vn.name = lists.SizeName;
                                                    // A SKU's own price wins over the style price;
                                                    // decimal.Parse throws on a non-numeric one.
                                                    if (!string.IsNullOrEmpty(lists.Price))
                                                    {
                                                        vn.price = decimal.Parse(lists.Price);
                                                    }
                                                    else
                                                    {
                                                        vn.price = price;
                                                    }
                                                    vn.stock = lists.Onhand;
                                                    // variation_sku is StyleID + ColorID + SizeID; the
                                                    // stock sync later compares this value with skun, so
                                                    // the two must agree for that SKU's stock to be
                                                    // updated.
                                                    vn.variation_sku = lists.StyleID + lists.ColorID + lists.SizeID;
                                                    // The item stock is the sum of its variations, e.g.
                                                    // sizes with 3, 0 and 5 on hand give 8.
                                                    varis.Add(vn);
                                                    //都加后还有记录总数
                                                    qty += lists.Onhand;
                                                }
                                            }

                                            Shopeeitem si = new Shopeeitem();

                                            //获取图片
                                            string[] imgs = UMProductBLL.Instance.GetShopeeImgURl(styleID, item.Key, "TW");
                                            List<images> limgs = new List<images>();

                                            // Without images this colour fails and the loop
                                            // continues; the entry uses the style-plus-colour id.
                                            if (imgs.Length == 0)
                                            {
                                                string errmsg = styleID.Substring(0, 11) + "此款" + item.Key + "色没有找到productphoto上传的图片";
                                                string stats = "上款失败";
                                                errmsglist.Add(errmsg);
                                                statlist.Add(stats);
                                                stylelist.Add(styleID + item.Key);
                                            }
                                            else
                                            {
                                                foreach (string img in imgs)
                                                {
                                                    images img1 = new images();
                                                    img1.url = img;
                                                    limgs.Add(img1);
                                                }

                                                // Weight and package dimensions are not set here and
                                                // keep the defaults declared on Shopeeitem.
                                                si.attributes = sattrr.ToArray();
                                                si.category_id = cateid;
                                                si.name = itemname;
                                                si.description = desc;
                                                si.price = price;
                                                si.variations = varis.ToArray();
                                                si.stock = qty;
                                                si.item_sku = skuid;
                                                si.images = limgs.ToArray();
                                                si.logistics = logs;
                                                si.partner_id = ShopeeSetting.partner_id;
                                                si.shopid = ShopeeSetting.shopId;
                                                // The timestamp is taken just before serialising, in
                                                // whole Unix seconds.
                                                si.timestamp = GetTimeStamp();

                                                // The class has no data-contract attributes, so
                                                // DataContractJsonSerializer writes its public
                                                // fields as JSON keys under their own names.
                                                string json = ChangeObjectTojson(si);

                                                string url = "https://partner.shopeemobile.com/api/v1/item/add";
                                                // item/add is sent as a raw JSON body through
                                                // ShopeeApi.HttpPost rather than the
                                                // parameter-dictionary call used by the other
                                                // requests.
                                                string result = ShopeeApi.HttpPost(url, null, json, "application/json", "application/json");

                                                // Success is recognised only by this text in the
                                                // response; anything else is reported as a failure
                                                // with the raw response as the message.
                                                if (result.Contains("Add item success"))
                                                {
                                                    try
                                                    {
                                                        // Reading the response as a flat string dictionary
                                                        // throws when any value is a nested object or array,
                                                        // which moves the work to the catch block that pulls
                                                        // item_id out of the text.
                                                        Dictionary<string, string> list = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);

                                                        foreach (var lists in list)
                                                        {
                                                            if (lists.Key == "item_id")
                                                            {
                                                                // Stores the style-plus-colour to item id mapping,
                                                                // then reads the new item's variations back and
                                                                // records them in unskun.
                                                                InsertShopeeItem(styleID + item.Key, lists.Value);
                                                                InsertUnskun(lists.Value);
                                                                string errmsg = "";
                                                                string stats = "上款成功";
                                                                errmsglist.Add(errmsg);
                                                                statlist.Add(stats);
                                                                stylelist.Add(styleID + item.Key);
                                                                break;
                                                            }
                                                        }
                                                        // A response containing warning adds a second entry
                                                        // for the same colour after the success entry.
                                                        if (result.Contains("warning"))
                                                        {  //有些没有写入数据库原因是有warning
                                                            string errmsg = result;
                                                            string stats = "上款成功,但有错误";
                                                            errmsglist.Add(result);
                                                            statlist.Add(stats);
                                                            stylelist.Add(styleID + item.Key);
                                                        }
                                                    }
                                                    catch  //json解析不了
                                                    {
                                                        // The item_add response carries "item_id" followed
                                                        // by optional spaces. The id is the run of digits
                                                        // that follows them.
                                                        int strindex = result.IndexOf("\"item_id\":");
                                                        string itemid = "";
                                                        if (strindex >= 0)
                                                        {
                                                            // 10 is the length of the quoted key plus colon; for
                                                            // a response holding "item_id": 123456, the digits
                                                            // are read up to the comma, giving "123456".
                                                            int start = strindex + 10;
                                                            while (start < result.Length && result[start] == ' ') start++;
                                                            int end = start;
                                                            while (end < result.Length && char.IsDigit(result[end])) end++;
                                                            itemid = result.Substring(start, end - start);
                                                        }
                                                        // Without a digit run nothing is stored; on this
                                                        // path an entry is appended only when the response
                                                        // contains warning.
                                                        if (itemid != "")
                                                        {
                                                            InsertShopeeItem(styleID + item.Key, itemid);
                                                            InsertUnskun(itemid);
                                                        }
                                                        if (result.Contains("warning"))
                                                        {  //有些没有写入数据库原因是有warning
                                                            string errmsg = result;
                                                            string stats = "上款成功,但有错误";
                                                            errmsglist.Add(errmsg);
                                                            statlist.Add(stats);
                                                            stylelist.Add(styleID + item.Key);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // The whole response text becomes the error message
                                                    // for this colour.
                                                    string errmsg = result;
                                                    string stats = "上款失败";
                                                    errmsglist.Add(errmsg);
                                                    statlist.Add(stats);
                                                    stylelist.Add(styleID + item.Key);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // No SKU rows for the style: one failure entry with the style id.
                    string errmsg = styleID + "此款式查询木有库存记录";
                    string stats = "上款失败";
                    errmsglist.Add(errmsg);
                    statlist.Add(stats);
                    stylelist.Add(styleID);
                }
            }
        }

        /// <summary>
        /// Records each variation of a newly listed item in unskun, keyed by variation_sku with its
        /// variation id and the item id, under the site id from ShopeeSetting.
        /// </summary>
        public void InsertUnskun(string itemid)
        {
            List<DetailID> sdl = GetItemDetail(itemid);
            foreach (DetailID item in sdl)
            {
                InsertShopeeUnskun(ShopeeSetting.UNION_MALL_ID, item.variation_sku, item.variation_ID, itemid);
            }
        }

        #endregion UploadProduct

        #region 以下是助手函数

        /// <summary>
        /// Variation id and SKU of one Shopee variation, both kept as the text that item/get
        /// returned.
        /// </summary>
        public class DetailID
        {
            public string variation_ID;
            public string variation_sku;
        }

        /// <summary>
        /// Manual form of UpdateOnhand that reports into the ref lists instead of the log. Only the
        /// first 11 characters of skuID are used, so every matched SKU of that style is reconciled,
        /// not just the one given. A pushed change adds an entry whose status carries the signed
        /// difference (database 5, Shopee 8 gives -3), a failure adds the raw response, and
        /// unchanged SKUs go only to SaveInvyLog and add no entry.
        /// </summary>
        public void UpdateSkuInvyByHand(string skuID, ref List<string> errmsglist, ref List<string> statlist, ref List<string> stylelist)
        {
            string styleID = SystemFunction.Left(skuID, 11);
            DataSet ds = new DataSet();
            ds = UMProductBLL.Instance.GetStyleWSInvy_TWII(styleID, ShopeeSetting.UNION_MALL_ID);
            bool isFinded = false;

            // A style that the lookup does not find (null DataSet) is reported below as not found.
            if (ds != null)
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Convert.ToInt64 throws on an empty or non-numeric prodid; nothing in this method
                // catches it.
                long itemid = Convert.ToInt64(dr["prodid"]);
                JArray ja = GetInvyShopee(itemid);

                DataRow[] dw = ds.Tables[1].Select("prodid = '" + itemid + "'");
                for (int i = 0; i < ja.Count; i++)
                {
                    foreach (DataRow item in dw)
                    {
                        if (item["skun"].ToString() == ja[i]["variation_sku"].ToString())
                        {
                            string skucode = item["skun"].ToString();

                            isFinded = true;
                            int dbskuqty = int.Parse(item["onhd"].ToString());
                            // Both quantities must be integers; a non-numeric value throws out of
                            // the method.
                            int shopeeqty = int.Parse(ja[i]["stock"].ToString());

                            int var = dbskuqty - shopeeqty;
                            if (var != 0)
                            {
                                string errMsg = "";
                                long variationid = long.Parse(ja[i]["variation_id"].ToString());
                                UpdateShopeeInvy(dbskuqty, variationid, itemid, ref errMsg);

                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    UMProductBLL.Instance.SaveInvyLog(ShopeeSetting.UNION_MALL_CHANNELID, skucode, Guid.Empty, var, "F", errMsg);
                                    errmsglist.Add(errMsg);
                                    stylelist.Add(skucode);
                                    statlist.Add("更新库存错误");
                                }
                                else
                                {
                                    UMProductBLL.Instance.SaveInvyLog(ShopeeSetting.UNION_MALL_CHANNELID, skucode, Guid.Empty, var, "Y", "");

                                    // errMsg is empty here and is still added, so the three lists
                                    // stay index-aligned.
                                    errmsglist.Add(errMsg);
                                    stylelist.Add(skucode);
                                    statlist.Add("成功更新" + var + "件");
                                }
                            }
                            else
                            {
                                // As in UpdateOnhand, unchanged stock is logged with status F and
                                // the database quantity.
                                UMProductBLL.Instance.SaveInvyLog(ShopeeSetting.UNION_MALL_CHANNELID, skucode, Guid.Empty, dbskuqty, "F", "库存与Shopee后台一致,不更新");
                            }
                        }
                    }
                }
            }
            // If nothing matched, including the null DataSet case, one not-found entry is added
            // with the style id rather than the SKU id.
            if (!isFinded)
            {
                errmsglist.Add("");
                stylelist.Add(styleID);
                statlist.Add("没有找到此款式");
            }
        }

        /// <summary>
        /// Sets the stock of one variation through update_variation_stock, sending the given
        /// quantity as is. errmsg is cleared only when the response parses as a JSON object whose
        /// item value, if present, is an object; a response containing error, an unparseable body
        /// or a non-object item leaves the raw response in errmsg.
        /// </summary>
        public void UpdateShopeeInvy(int stock, long variation_id, long itemid, ref string errmsg)
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            list.Add("item_id", itemid);
            list.Add("variation_id", variation_id);
            list.Add("stock", stock);
            list.Add("timestamp", GetTimeStamp());
            list.Add("partner_id", ShopeeSetting.partner_id);
            list.Add("shopid", ShopeeSetting.shopId);
            string url = "https://partner.shopeemobile.com/api/v1/items/update_variation_stock";
            // Exceptions from the request call are not caught here and reach the stock sync
            // caller.
            string result = ShopeeApi.Instance.apiclick(url, list);

            // The substring test matches error anywhere in the response text.
            if (result.Contains("error"))
            {
                errmsg = result;
            }
            else
            {
                try
                {
                    // The parse and the cast act as the success check; the item object itself is
                    // not read.
                    JObject jObject = JObject.Parse(result);
                    JObject item = (JObject)jObject["item"];
                    errmsg = "";
                }
                catch
                {
                    errmsg = result;
                }
            }
        }

        /// <summary>
        /// Returns the variations array of one item from item/get. Parsing and cast errors are not
        /// caught and propagate to the stock sync callers.
        /// </summary>
        public JArray GetInvyShopee(long itemid)
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            list.Add("item_id", itemid);
            list.Add("timestamp", GetTimeStamp());
            list.Add("partner_id", ShopeeSetting.partner_id);
            list.Add("shopid", ShopeeSetting.shopId);
            string url = "https://partner.shopeemobile.com/api/v1/item/get";
            string result = ShopeeApi.Instance.apiclick(url, list);

            // JObject.Parse throws if the response is not a JSON object.
            JObject jObject = JObject.Parse(result);
            JObject item = (JObject)jObject["item"];
            JArray varitations = (JArray)item["variations"];

            return varitations;
        }

        #endregion 以下是助手函数

        // not use

        public void UploadProduct(string styleID)
        {
        }

        #region 上传商品,一个色号一个商品,即如此pt620088211,pt620088417，此款鞋为两个items

        /// <summary>
        /// Posts an already serialised item to item/add and, when the success text appears, stores
        /// the returned item_id against styleID; other responses are not recorded.
        /// </summary>
        private void DoWithSKUN(string json, string styleID)
        {
            //POST Http请求
            string url = "https://partner.shopeemobile.com/api/v1/item/add";
            string result = ShopeeApi.HttpPost(url, null, json, "application/json", "application/json");

            //判断上传成功后写入数据库
            if (result.Contains("Add item success"))
            {
                Dictionary<string, string> list = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);

                foreach (KeyValuePair<string, string> kv in list)
                {
                    if (kv.Key == "item_id")
                    {
                        InsertShopeeItem(styleID, kv.Value);
                        break;
                    }
                }
            }
            else
            {
            }
        }

        #endregion 上传商品,一个色号一个商品,即如此pt620088211,pt620088417，此款鞋为两个items

        #region 获取属性列表

        /// <summary>
        /// Reads the style's attribute rows from UMVGetProductPropertyBySite for a language and
        /// site, mapping pmid to attributes_id and optiondesc to value. A blank or non-numeric pmid
        /// makes long.Parse throw. UploadProduct calls it with language TC.
        /// </summary>
        public attributes[] GetStyleAttributesShopee(string styleID, string lang, string site)
        {
            //Loading function data to DS
            string sqllam = "UMVGetProductPropertyBySite";
            List<SqlParameter> sqlParameterlam = new List<SqlParameter>();
            SqlParameter sqlparamlam1 = new SqlParameter("@styleID", SqlDbType.Char, 11);
            sqlparamlam1.Value = styleID;
            sqlParameterlam.Add(sqlparamlam1);

            SqlParameter sqlparamlam2 = new SqlParameter("@langID", SqlDbType.Char, 2);
            sqlparamlam2.Value = lang;
            sqlParameterlam.Add(sqlparamlam2);

            SqlParameter sqlparamlam3 = new SqlParameter("@site", SqlDbType.VarChar, 15);
            sqlparamlam3.Value = site;
            sqlParameterlam.Add(sqlparamlam3);

            // Only the first result set is read.
            DataTable dt = DBClient.GetDBData(sqllam, sqlParameterlam.ToArray(), UMTools.tiger13eshopconn).Tables[0];

            List<attributes> lists = new List<attributes>();
            foreach (DataRow dr in dt.Rows)
            {
                attributes att = new attributes();
                att.attributes_id = long.Parse(dr["pmid"].ToString());
                att.value = dr["optiondesc"].ToString();
                lists.Add(att);
            }

            return lists.ToArray();
        }

        /// <summary>
        /// One attribute as sent in item/add; its field names are the JSON keys written by
        /// ChangeObjectTojson.
        /// </summary>
        public class attributes
        {
            public long attributes_id;
            public string value;
        }

        #endregion 获取属性列表

        #region 获取Shopee品牌属性

        /// <summary>
        /// ShopeeGetBranID returns two result sets: the attribute id comes from the first row of
        /// the first (umppid) and the value from the first row of the second (umonam). Either set
        /// being empty makes Rows[0] throw.
        /// </summary>
        public attributes ShopeeGetBranAttributes(string cateID)
        {
            string sql = "ShopeeGetBranID";
            List<SqlParameter> sqlparamli = new List<SqlParameter>();
            SqlParameter sqlparam1 = new SqlParameter("@cateID", SqlDbType.Char, 11);
            sqlparam1.Value = cateID;
            sqlparamli.Add(sqlparam1);

            DataSet ds = DBClient.GetDBData(sql, sqlparamli.ToArray(), UMTools.tiger13eshopconn);

            DataTable dt = ds.Tables[0];
            DataTable olddt = ds.Tables[1];

            attributes att = new attributes();
            // Convert.ToInt32 limits the id to the int range before it is widened to long.
            att.attributes_id = Convert.ToInt32(dt.Rows[0]["umppid"]);
            att.value = olddt.Rows[0]["umonam"].ToString();

            return att;
        }

        #endregion 获取Shopee品牌属性

        #region 操作数据库信息

        /// <summary>
        /// Records which Shopee item id belongs to a style key; UploadProduct passes style plus
        /// colour, 13 characters within the varchar(15) limit.
        /// </summary>
        public void InsertShopeeItem(string styleID, string itemID)
        {
            string sql = "InsertShopeeItem";
            List<SqlParameter> sqlparamli = new List<SqlParameter>();
            SqlParameter sqlparam1 = new SqlParameter("@styleID", SqlDbType.VarChar, 15);
            sqlparam1.Value = styleID;
            sqlparamli.Add(sqlparam1);

            SqlParameter sqlparam2 = new SqlParameter("@itemID", SqlDbType.VarChar, 20);
            sqlparam2.Value = itemID;
            sqlparamli.Add(sqlparam2);
            DBClient.NonQuery(sql, sqlparamli.ToArray(), UMTools.tiger13eshopconn);
        }

        public void InsertShopeeUnskun(string site, string styleID, string varid, string itemid)
        {
            string sql = "InsertShopeeUnskunNew";

            List<SqlParameter> sqlparamli = new List<SqlParameter>();
            SqlParameter sqlparam1 = new SqlParameter("@skun", SqlDbType.VarChar, 15);
            sqlparam1.Value = styleID;
            sqlparamli.Add(sqlparam1);

            SqlParameter sqlparam2 = new SqlParameter("@itemid", SqlDbType.VarChar, 15);
            sqlparam2.Value = itemid;
            sqlparamli.Add(sqlparam2);

            SqlParameter sqlparam3 = new SqlParameter("@site", SqlDbType.VarChar, 15);
            sqlparam3.Value = site;
            sqlparamli.Add(sqlparam3);

            SqlParameter sqlparam4 = new SqlParameter("@varid", SqlDbType.VarChar, 15);
            sqlparam4.Value = varid;
            sqlparamli.Add(sqlparam4);

            DBClient.NonQuery(sql, sqlparamli.ToArray(), UMTools.tiger13eshopconn);
        }

        #endregion 操作数据库信息

        #region 将StyleShopee实体对象转变成json字符串

        /// <summary>
        /// Serialises with DataContractJsonSerializer into a memory stream, rewinds it and decodes
        /// the bytes as UTF-8, the encoding the serializer writes by default. The rewind is needed
        /// because WriteObject leaves the position at the end, where Read would copy no bytes.
        /// </summary>
        public static string ChangeObjectTojson(object obj)
        {
            DataContractJsonSerializer serialize = new DataContractJsonSerializer(obj.GetType()); //传入类型为StyleShopee实体对象
            MemoryStream ms = new MemoryStream();
            serialize.WriteObject(ms, obj);    //写成json流
            byte[] json = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(json, 0, (int)ms.Length);
            string str_json = Encoding.UTF8.GetString(json);  //转为字符串

            return str_json;
        }

        #endregion 将StyleShopee实体对象转变成json字符串

        #region 属性对象

        /// <summary>
        /// Request body for item/add. Every public field is serialised under its own name, so
        /// renaming a field changes the JSON key sent, and unset arrays are written as null. The
        /// weight and package defaults (0.2 and 28 × 16 × 3) apply to every uploaded colour because
        /// UploadProduct does not set them.
        /// </summary>
        public class Shopeeitem
        {
            public int category_id;
            public string name;
            public string description;
            public decimal price;
            public long stock;
            public string item_sku = "";
            public variations[] variations;
            public images[] images;
            public attributes[] attributes;
            public logistics[] logistics;
            public float weight = 0.2f;
            public int package_length = 28;
            public int package_width = 16;
            public int package_height = 3;
            public int partner_id;
            public int shopid;
            public int timestamp;
        }

        /// <summary>
        /// One size of an item; variation_sku is the key later used to match stock rows.
        /// </summary>
        public class variations
        {
            public string name;
            public long stock;
            public decimal price;
            public string variation_sku;
        }

        public class images
        {
            public string url;
        }

        /// <summary>
        /// Logistics channel entry of an item; fee, size and free-shipping flag default to 0, 0 and
        /// false unless set.
        /// </summary>
        public class logistics
        {
            public int logistic_id;
            public bool enabled;
            public float shipping_fee = 0.0f;
            public int size_id = 0;
            public bool is_free = false;
        }

        public class categories
        {
            public int category_id;
            public int parent_id;
            public int category_name;
            public int has_children;
        }

        public class wholesales
        {
            public int min;
            public int max;
            public float unit_price;
        }

        public class GetAttributes
        {
            public int attribute_id;
            public int attribute_name;
            public bool is_mandatory;
            public string attribute_type;
            public string input_type;
            public string[] option;
        }

        //Shopee 元件属性设定
        public attributes[] GetAttributesFuc(int cateid)
        {
            // Gets a category's attributes and turns the response into a bare array by removing
            // the attributes key and the first and last characters, e.g. {"attributes":[...]}
            // becomes [...]. This relies on attributes being the only top-level key; other keys
            // leave text that does not deserialise as an array.
            Dictionary<string, object> list = new Dictionary<string, object>();
            list.Add("category_id", cateid);
            list.Add("timestamp", GetTimeStamp());
            list.Add("partner_id", ShopeeSetting.partner_id);
            list.Add("shopid", ShopeeSetting.shopId);
            string url = "https://partner.shopeemobile.com/api/v1/item/attributes/get";
            string result = ShopeeApi.Instance.apiclick(url, list);
            result = result.Replace("\"attributes\":", "");
            result = result.Remove(0, 1);
            result = result.Remove(result.Length - 1, 1);

            attributes[] att = JsonConvert.DeserializeObject<attributes[]>(result);

            return att;
        }

        #endregion 属性对象

        //get Logistics
        public static logistics[] GetLogistics()
        {
            // Same stripping as GetAttributesFuc applied to the logistics key, so the response
            // must hold only that key; partner and shop ids are sent as int here.
            Dictionary<string, object> list = new Dictionary<string, object>();
            list.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            list.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            list.Add("timestamp", GetTimeStamp());
            string url = "https://partner.shopeemobile.com/api/v1/logistics/channel/get";
            string result = ShopeeApi.Instance.apiclick(url, list);
            result = result.Replace("\"logistics\":", "");
            result = result.Remove(0, 1);
            result = result.Remove(result.Length - 1, 1);

            logistics[] log = JsonConvert.DeserializeObject<logistics[]>(result);

            return log;
        }

        /// <summary>
        /// Fixed pair of channels, both enabled, not free, with shipping fee 60; UploadProduct
        /// attaches this array to every colour rather than the list from GetLogistics.
        /// </summary>
        public static logistics[] GetLogisticsHaveSelect()
        {
            List<logistics> liper = new List<logistics>();
            logistics log = new logistics();
            log.logistic_id = 39304;
            log.is_free = false;
            log.shipping_fee = 60.0F;
            log.enabled = true;
            liper.Add(log);
            logistics log1 = new logistics();
            log1.logistic_id = 30005;
            log1.enabled = true;
            log1.is_free = false;
            log1.shipping_fee = 60.0F;
            liper.Add(log1);
            return liper.ToArray();
        }

        /// <summary>
        /// Whole seconds since the Unix epoch, truncated by the int cast; e.g. 90.7 seconds after
        /// the epoch gives 90. Subtraction ignores DateTime.Kind, so converting Now to UTC is what
        /// makes the count UTC-based.
        /// </summary>
        public static int GetTimeStamp()
        {
            int timeStamp = 0;
            DateTime dateStart = new DateTime(1970, 1, 1);
            TimeSpan toNow = DateTime.Now.ToUniversalTime() - dateStart;
            timeStamp = (int)toNow.TotalSeconds;
            return timeStamp;
        }

        /// <summary>
        /// Stock update keyed by item id through UpdateSkuQty, processing the SKU rows from
        /// Tables[1] of the style DataSet. Errors are appended to errmsg as the SKU, the text
        /// update qty error, the response and a semicolon, so one call can report several SKUs.
        /// </summary>
        public void UpdateInvy(string styleID, ref string errmsg)
        {
            Log(ShopeeSetting.UNION_MALL_NAME + ":" + styleID + "开始更新库存");
            styleID = SystemFunction.Left(styleID, 11);
            Log(ShopeeSetting.UNION_MALL_NAME + ":截取后的styleid" + styleID);
            DataSet sds = new DataSet();
            sds = UMProductBLL.Instance.GetStyleWSInvy_TWII(styleID, ShopeeSetting.UNION_MALL_ID);
            if (sds != null)
            {
                foreach (DataRow dr in sds.Tables[1].Rows)
                {
                    string skuid = dr["skun"].ToString();
                    DataRow[] dr3 = sds.Tables[2].Select("sku='" + skuid + "'");
                    //检查是否已经作过了
                    if (dr3.Count() > 0)
                    {
                        continue;
                    }
                    // The item id is trimmed before use as the request's item_id.
                    string iid = dr["prodid"].ToString().Trim();
                    int dbqty = int.Parse(dr["onhd"].ToString());
                    Log(ShopeeSetting.UNION_MALL_NAME + ":" + skuid + " 开始发送查看库存请求");
                    int shopeqty = 0;

                    Log(ShopeeSetting.UNION_MALL_NAME + ":" + skuid + " 查看库存请求完成");

                    int temp = 1;
                    if (temp != 0)
                    {
                        Log(ShopeeSetting.UNION_MALL_NAME + ":" + skuid + "开始更新库存,原库存:" + shopeqty + ",现库存:" + dbqty + ",更新数量:" + temp);
                        Log(ShopeeSetting.UNION_MALL_NAME + ":" + skuid + " 开始发送库存更新请求");
                        string res = UpdateSkuQty(iid, temp);
                        Log(ShopeeSetting.UNION_MALL_NAME + ":" + skuid + " 库存更新请求完成");
                        if (!string.IsNullOrEmpty(res))
                        {
                            errmsg += skuid + " update qty error " + res + ";";
                            Log(skuid + " update qty error " + res + ";", "F");
                            // SaveInvyLog receives the accumulated errmsg, which also holds errors
                            // of earlier SKUs in this call.
                            UMProductBLL.Instance.SaveInvyLog(ShopeeSetting.UNION_MALL_CHANNELID, skuid, Guid.Empty, temp, "F", errmsg);
                            Log(ShopeeSetting.UNION_MALL_NAME + ":" + skuid + "库存库存更新失败,原库存:" + shopeqty + ",现库存:" + dbqty, "F");
                        }
                        else
                        {
                            UMProductBLL.Instance.SaveInvyLog(ShopeeSetting.UNION_MALL_CHANNELID, skuid, Guid.Empty, temp, "Y", "");
                            Log(ShopeeSetting.UNION_MALL_NAME + ":" + skuid + "库存库存更新成功,原库存:" + shopeqty + ",现库存:" + dbqty, "Y");
                        }
                    }
                    else
                    {
                        UMProductBLL.Instance.SaveInvyLog(ShopeeSetting.UNION_MALL_CHANNELID, skuid, Guid.Empty, dbqty, "Y", "库存与yahoo后台一致,不更新");
                        Log(ShopeeSetting.UNION_MALL_NAME + ":" + skuid + "库存没有变化,原库存:" + shopeqty + ",现库存:" + dbqty + ",更新数量:" + temp);
                    }
                }
            }
            Log(ShopeeSetting.UNION_MALL_NAME + ":" + styleID + "更新库存结束", "Y");

            UMProductBLL.Instance.SaveInvyLog(ShopeeSetting.UNION_MALL_CHANNELID, styleID, Guid.Empty, 0, "Y", "库存与yahoo后台一致,不更新");
        }

        //更新sku库存
        //好像是更新库存协议都是跟新全库存
        private string UpdateSkuQty(string IID, int Qty)
        {
            // Item-level stock update; returns an empty string on success and the raw response
            // when it contains bad request or error_para, which is also logged. Item id and stock
            // are sent as strings.
            Dictionary<string, object> list = new Dictionary<string, object>();
            string url = "https://partner.shopeemobile.com/api/v1/items/update_stock";
            ShopeeApi apipro = new ShopeeApi();
            list.Add("partner_id", ShopeeSetting.partner_id);
            list.Add("shopid", ShopeeSetting.shopId);
            list.Add("timestamp", GetTimeStamp());

            list.Add("item_id", IID);
            list.Add("stock", Qty.ToString());

            string result = ShopeeApi.Instance.apiclick(url, list);

            if (result.Contains("bad request") || result.Contains("error_para"))
            {
                Log(ShopeeSetting.UNION_MALL_NAME + ":" + IID + " update stock response " + result, "F");
            }
            else
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Sends a request to an external service and shows yes or no in a message box, using the
        /// same failure substrings as UpdateSkuQty.
        /// </summary>
        public void test()
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            //这个属性名是必须的
            list.Add("format", "1");
            list.Add("key", "YOUR_API_KEY");
            list.Add("ip", "203.0.113.10");
            list.Add("dtype", "json");
            string url = "http://v.juhe.cn/weather/ip";
            string result = ShopeeApi.Instance.apiclick(url, list);

            if (result.Contains("bad request") || result.Contains("error_para"))
            {
                MessageBox.Show("no");
            }
            else
            {
                MessageBox.Show("yes");
            }
        }

        /// <summary>
        /// Scalar from CheckShopeeItem for a style or style-plus-colour key; callers treat "Y" as
        /// already uploaded.
        /// </summary>
        public string CheckStyleHaveUpload(string styleID)
        {
            //Loading function data to DS
            string sql = "CheckShopeeItem";
            List<SqlParameter> sqlparamli = new List<SqlParameter>();
            SqlParameter sqlparam1 = new SqlParameter("@styleID", SqlDbType.Char, 15);
            sqlparam1.Value = styleID;
            sqlparamli.Add(sqlparam1);

            string str = DBClient.GetScalar(sql, sqlparamli.ToArray(), UMTools.tiger13eshopconn).ToString();
            return str;
        }

        /// <summary>
        /// Distinct ukusty values of Shopee rows in unskun; CompareItem treats them as item ids
        /// already registered.
        /// </summary>
        public List<string> ShopeeAddItemList()
        {
            DataTable dt = DBClient.GetDBData("SELECT DISTINCT  ukusty FROM  unskun  WHERE uksite = 'Shopee'", UMTools.tiger13eshopconn).Tables[0];

            List<string> ls = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                ls.Add(dr["ukusty"].ToString());
            }

            return ls;
        }

        //取结果
        public void ShopeeItemOnline(int page = 0)
        {
            // Reads one page of the shop's item list, 100 per page at offset 100 × page (page 2
            // starts at 200), registers items not yet known, and recurses while more is true, one
            // stack level per page.
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            param.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            param.Add("timestamp", GetTimeStamp());
            param.Add("pagination_entries_per_page", 100);
            param.Add("pagination_offset", 100 * page);
            string url = "https://partner.shopeemobile.com/api/v1/items/get";
            string result = ShopeeApi.Instance.apiclick(url, param);

            JObject jObject = JObject.Parse(result);
            // items and more are rewrapped as single-property objects and read back; a missing
            // property leaves the JProperty null and the wrap throws.
            JProperty jProperty = jObject.Property("items");

            JObject j1 = JObject.Parse("{" + jProperty.ToString() + "}");
            JArray ja = (JArray)j1["items"];
            List<string> OrderQIS = new List<string>();
            if (ja.Count > 0)
            {
                foreach (JObject jObject1 in ja)
                {
                    OrderQIS.Add(jObject1["item_id"].ToString());
                }
            }
            List<string> oldIDlist;
            // The known-id list is reread from the database for every page.
            oldIDlist = ShopeeAddItemList();
            CompareItem(OrderQIS, oldIDlist);

            JProperty jProperty1 = jObject.Property("more");

            JObject j2 = JObject.Parse("{" + jProperty1.ToString() + "}");
            // The bool cast throws if more is not a boolean.
            bool hasmore = (bool)j2["more"];
            if (hasmore)
            {
                ShopeeItemOnline(page + 1);
            }
        }

        /// <summary>
        /// For each online item id absent from the known list, fetches its variations and inserts
        /// one unskun row per variation. Contains is a linear search, so the cost grows with both
        /// list sizes.
        /// </summary>
        public void CompareItem(List<string> ordersnList, List<string> orderIdList)
        {
            foreach (string item in ordersnList)
            {
                //如果oldidlist不包含此读出来的订单id就是新数据
                if (!orderIdList.Contains(item))
                {
                    List<DetailID> sdl = GetItemDetail(item);
                    foreach (DetailID itemsku in sdl)
                    {
                        InsertShopeeUnskun(ShopeeSetting.UNION_MALL_ID, itemsku.variation_sku, itemsku.variation_ID, item);
                    }
                }
            }
        }

        /// <summary>
        /// ordersn carries a Shopee item id, as both callers pass item ids; long.Parse throws on
        /// non-numeric text. Returns the id and SKU of each variation in the order item/get lists
        /// them.
        /// </summary>
        public List<DetailID> GetItemDetail(string ordersn)
        {
            List<DetailID> dslist = new List<DetailID>();
            Dictionary<string, object> param = new Dictionary<string, object>();

            param.Add("partner_id", Convert.ToInt32(ShopeeSetting.partner_id));
            param.Add("shopid", Convert.ToInt32(ShopeeSetting.shopId));
            param.Add("timestamp", GetTimeStamp());
            param.Add("item_id", long.Parse(ordersn));

            string url = "https://partner.shopeemobile.com/api/v1/item/get";
            string result = ShopeeApi.Instance.apiclick(url, param);

            JObject jObject = JObject.Parse(result);
            JObject j1 = (JObject)jObject["item"];
            // A missing item or variations property makes the lookup or the loop throw, which
            // propagates to the caller.
            JArray ja = (JArray)j1["variations"];
            foreach (JObject variations in ja)
            {
                DetailID did = new DetailID();
                did.variation_ID = variations["variation_id"].ToString();
                did.variation_sku = variations["variation_sku"].ToString();
                dslist.Add(did);
            }

            return dslist;
        }
    }
}
