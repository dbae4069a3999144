/*
 * Synchronises a style catalogue with a Shopee shop through the partner v1 API. It lists new
 * items, pushes stock levels, and records which marketplace items and variations belong to which
 * local style. Uploading builds one Shopeeitem per colour from database lookups (category,
 * attributes, description, price, title, images), serialises it and posts it; on success the
 * returned item_id is stored, and the item's variations are fetched back and stored too. Stock
 * sync walks the shop's listing pages to register unknown items, then compares database on-hand
 * counts with each variation's marketplace stock and sends the new absolute value where they
 * differ. Every API request carries partner_id, shopid and a Unix-seconds timestamp from
 * GetTimeStamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallBll;
using System.Data;
using UnionMallEntity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using Tiger.Common;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace UnionMallSync.ShopeeTeldatix
{
    /// <summary>
    /// Holds no instance fields; each call reads its configuration from ShopeeTeldatixSetting and
    /// its data from the database or the API afresh.
    /// </summary>
    public class ShopeeTeldatixProduct : Handler
    {
        /// <summary>
        /// Refreshes marketplace stock for every style recorded for this site, one style at a time.
        /// </summary>
        public void AllUpdateOnhand()
        {
            // The paged listing sync runs first, recording variations of shop items not yet known
            // locally, before the list of styles is read.
            ShopeeItemOnline();
            // Distinct ukgsty values for this site are the styles to refresh; a style that appears
            // on many rows is processed once.
            DataTable dt = Tiger.Common.DBClient.GetDBData("SELECT DISTINCT  ukgsty FROM  unskun  WHERE uksite = 'ShopeeTeldatix'", UMTools.tiger13eshopconn).Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                string styleID = dr["ukgsty"].ToString();
                if (!string.IsNullOrEmpty(styleID))
                {
                    try
                    {
                        // Each style is isolated: any exception from the API or parsing is
                        // discarded so the remaining styles still update, and no log entry is
                        // written for it.
                        UpdateOnhand(styleID);
                    }
                    catch (Exception)
                    {
                    }

                }
            }
        }


        /// <summary>
        /// Matches each marketplace variation of a style's items against local SKUs by
        /// variation_sku equal to skun, and pushes the local on-hand count wherever the two differ.
        /// Each outcome is written to the invy log and to Log rather than returned.
        /// </summary>
        public   void UpdateOnhand(string styleID)
        {
            // Only the first 11 characters are kept as the style, so a 13-character
            // style-plus-colour code refreshes every colour of the style.
            styleID = SystemFunction.Left(styleID, 11);
            DataSet ds = new DataSet();
            // Table 0 lists the marketplace item ids (prodid) for the style and table 1 the local
            // SKU rows with prodid, skun and onhd; a null set means the style has no recorded
            // items.
            ds = UMProductBLL.Instance.GetStyleWSInvy_TWII(styleID, ShopeeTeldatixSetting.UNION_MALL_ID);
            bool findflag = false;
            if (ds == null)
            {
                Log("ShopeeBsx更新库存错误信息：Shopee 没有找到对应款" + styleID);
                // With nothing mapped, the listing sync runs again so newly created items get
                // recorded for a later call; this call itself updates nothing.
                ShopeeItemOnline();
            }
            else
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    Int64 itemid =Convert.ToInt64( dr["prodid"]);
                    // One item/get call per item returns its variations; a reply without an item
                    // object throws here and ends the whole style.
                    JArray variations = GetInvyShopee(itemid);
                  // Narrows table 1 to the rows belonging to this item, so variations are only
                  // compared with SKUs of the same item.
                  DataRow[] inveytable=  ds.Tables[1].Select("prodid = '"+itemid+"'");
                    for (int u = 0; u < variations.Count; u++)
                    {
                        foreach (DataRow dr4 in inveytable)
                        {
                            // A variation matches a local row only when variation_sku equals skun
                            // exactly; unmatched variations and unmatched rows are skipped without
                            // any log entry.
                            if (dr4["skun"].ToString() == variations[u]["variation_sku"].ToString())
                            {
                                string msg = variations[u]["variation_sku"].ToString();
                                

                                findflag = true;
                                int onhand = int.Parse(dr4["onhd"].ToString());  //esg库存
                                int old = int.Parse(variations[u]["stock"].ToString());//shopee 库存
                                // Example: onhd 5 and marketplace stock 8 give jian -3; the API
                                // receives the absolute value 5, while -3 is what the invy log
                                // records.
                                int jian = onhand - old;
                                if (jian != 0)
                                {
                                    string errmsg = "";
                                    long varid = long.Parse(variations[u]["variation_id"].ToString());
                                    // errmsg comes back empty on success and holds the raw API
                                    // response on failure, which decides the F or Y log status
                                    // below.
                                    UpdateShopeeInvy(onhand, varid, itemid, ref errmsg);

                                    if (!string.IsNullOrEmpty(errmsg))
                                    {
                                        UMProductBLL.Instance.SaveInvyLog(ShopeeTeldatixSetting.UNION_MALL_CHANNELID, msg, Guid.Empty, jian, "F", errmsg);
                                        Log("ShopeeBsx更新库存错误信息：" + styleID + ":" + errmsg, "F");
                                    }
                                    else
                                    {
                                        UMProductBLL.Instance.SaveInvyLog(ShopeeTeldatixSetting.UNION_MALL_CHANNELID, msg, Guid.Empty, jian, "Y", "");
                                        Log("ShopeeBsx更新库存成功:" + variations[u]["variation_sku"].ToString());

                                    }
                                }
                                else
                                {
                                    // When the counts already agree, the current on-hand rather
                                    // than a difference is logged, with status F and a note that
                                    // nothing was sent.
                                    UMProductBLL.Instance.SaveInvyLog(ShopeeTeldatixSetting.UNION_MALL_CHANNELID, msg, Guid.Empty, onhand, "F", "库存与Shopee后台一致,不更新");
                                    Log("ShopeeBsx库存无需更新:" + variations[u]["variation_sku"].ToString());

                                }
                            }
                        }
                      

                    }

                }
                // findflag stays false only if no variation of any item matched a local SKU.
                if (!findflag)
                {
                    Log("ShopeeBsx更新库存错误信息：ShopeeTeldatix 没有找到对应款" + styleID);
                }
            }
        }

        /// <summary>
        /// Lists a style on the shop as one item per colour; styleID is 11 characters for all
        /// colours or 13 to restrict to one colour. Each failed check appends one entry to
        /// errmsglist, statlist and stylelist and returns, keeping the three lists index-aligned;
        /// per-colour failures append and continue with the next colour.
        /// </summary>
        public void UploadProduct(string styleID, ref List<string> errmsglist, ref List<string> statlist,ref List<string> stylelist)
        {
            // CheckShopeeItem returns "Y" when this code was uploaded before; any other value lets
            // the upload proceed.
            string haveUploaded = CheckStyleHaveUpload(styleID); //是否上传过判断
            if (haveUploaded == "Y")
            {
                string errmsg = (styleID) + "已上过款";

                string stats = "上款失败";
                errmsglist.Add(errmsg);
                statlist.Add(stats);
                stylelist.Add(styleID);
            }
            else
            {
                string colorid = "";
                // Example: a 13-character code splits into its first 11 characters as the style
                // and the last two as the colour id, which then filters the colour list below.
                if (styleID.Length == 13)
                {
                    colorid = styleID.Substring(11);
                    styleID = styleID.Substring(0, 11);
                }
                //查询是否有库存
                List<UmSkun> categoryDT = UMProductBLL.Instance.GetStyleShopee(styleID, ShopeeTeldatixSetting.UNION_MALL_ID);
                List<KeyValuePair<string, string>> itemlist = new List<KeyValuePair<string, string>>();
                List<string> colorlist = new List<string>();
                // Collects distinct colour id and name pairs in first-seen order; with a colour
                // requested, only that colour is kept and the scan stops at its first SKU.
                foreach (UmSkun sku in categoryDT)
                {
                    if (!colorlist.Contains(sku.ColorID))
                    {
                        if (colorid == "")
                        {
                            colorlist.Add(sku.ColorID);
                            KeyValuePair<string, string> kvp = new KeyValuePair<string, string>(sku.ColorID, sku.ColorName);
                            itemlist.Add(kvp);
                        }
                        else
                        {
                            if (colorid == sku.ColorID)
                            {
                                colorlist.Add(sku.ColorID);
                                KeyValuePair<string, string> kvp = new KeyValuePair<string, string>(sku.ColorID, sku.ColorName);
                                itemlist.Add(kvp);
                                break;
                            }
                        }
                    }
                }

                // An empty SKU list means the stored query found no stock rows, reported in the
                // final else branch as a failure.
                if (categoryDT.Count > 0)   //有库存
                {


                    //cateid
                    int selectcateid = 0;
                    string fbdescription = "";
                    string fbtitle = "";
                    decimal pssPrice = new decimal();

                    // An empty default category becomes the sentinel 999, which is rejected next;
                    // a non-numeric category makes int.Parse throw out of the method.
                    selectcateid = int.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory("Shopee", styleID) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory("Shopee", styleID));

                    if (selectcateid == 999)
                    {
                        Log(styleID.Substring(0, 11) + "没有选择" + ShopeeTeldatixSetting.UNION_MALL_NAME + "Category", "");
                        string errmsg = styleID.Substring(0, 11) + "没有选择" + ShopeeTeldatixSetting.UNION_MALL_NAME + "Category";
                        string stats = "上款失败";
                        errmsglist.Add(errmsg);
                        statlist.Add(stats);
                        stylelist.Add(styleID);
                        return;
                    }

                  // Style attributes in TC language are extended with one brand attribute looked
                  // up for the chosen category.
                  List<attributes>    attrilist = GetStyleAttributesShopee(styleID, "TC", "Shopee").ToList();
                    //品牌 ，
                    attrilist.Add(ShopeeGetBranAttributes(selectcateid.ToString(),"TELDATIX"));
                    // The TC description is tried first, then CN; <br> tags and one fixed
                    // store-price notice are removed before the emptiness check, so a description
                    // made only of those counts as missing.
                    fbdescription = UMProductBLL.Instance.GetStyleDescNew(styleID, "TC");
                   
                    if (string.IsNullOrEmpty(fbdescription))
                    {
                        fbdescription = UMProductBLL.Instance.GetStyleDescNew(styleID, "CN");
                    }
                    fbdescription = fbdescription.Replace("<br>", "");
                    fbdescription = fbdescription.Replace("※門市價格和官網價格可能因活動週期有所不同。", "");
                    if (string.IsNullOrEmpty(fbdescription))
                    {
                        string errmsg = (styleID) + "没有选择" + ShopeeTeldatixSetting.UNION_MALL_NAME + "产品描述";

                        string stats = "上款失败";
                        errmsglist.Add(errmsg);
                        statlist.Add(stats);
                        stylelist.Add(styleID);
                        return;
                    }

                    if (pssPrice == decimal.Zero)
                    {

                        // pssPrice starts at zero, so the style price is always read from the
                        // database here; a zero result stops the upload.
                        pssPrice = UMProductBLL.Instance.GetstylePrice(ShopeeTeldatixSetting.UNION_MALL_ID, styleID);

                    }
                    if (pssPrice == decimal.Zero)
                    {
                        Log(styleID.Substring(0, 11) + "没有选择" + ShopeeTeldatixSetting.UNION_MALL_NAME + "Price", "");
                        string errmsg = styleID.Substring(0, 11) + "价格为0" + ShopeeTeldatixSetting.UNION_MALL_NAME + "Price";
                        string stats = "上款失败";
                        errmsglist.Add(errmsg);
                        statlist.Add(stats);
                        stylelist.Add(styleID);

                        return;
                    }

                    
                     // Title fallback chain: the name stored for TELDATIX, then a special title,
                     // then one built by GetTitle from the style name, the first eight characters
                     // of the style id and the price.
                     fbtitle = UMProductBLL.Instance.GetstyleNameShopee(styleID, "TELDATIX");
                    
                    if (string.IsNullOrEmpty(fbtitle))
                    {

                        fbtitle = UMProductBLL.Instance.GetStyleTitleSpecial("Shopee", styleID, 0, 0);
                       
                    }
                    if (string.IsNullOrEmpty(fbtitle))
                    {
                        fbtitle = UMProductBLL.Instance.GetStyleTitleHead(styleID, "Shopee") + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);

                        fbtitle = UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
                        fbtitle = Tools.Instance.GetTitle("Shopee", fbtitle, "", pssPrice.ToString(), "", styleID);
                    }
                    if (string.IsNullOrEmpty(fbtitle))
                    {
                        string errmsg = (styleID) + "没有设置产品名称";

                        string stats = "上款失败";
                        errmsglist.Add(errmsg);
                        statlist.Add(stats);
                        stylelist.Add(styleID);
                        return;
                    }
                    // Colours are uploaded one at a time; a colour already uploaded or without
                    // images adds a failure entry and the loop moves on.
                    foreach (KeyValuePair<string, string> kvp in itemlist)
                    {
                        string haveUploadedcolor = CheckStyleHaveUpload(styleID + kvp.Key); //是否上传过判断
                        if (haveUploadedcolor == "Y")
                        {
                            string errmsg = (styleID) +kvp.Key+ "色已上过款";

                            string stats = "上款失败";
                            errmsglist.Add(errmsg);
                            statlist.Add(stats);
                            stylelist.Add(styleID);
                            continue;
                        }
                        long stock = 0;
                        string item_sku = "";
                        string[] condition = new string[1];
                        logistics[] _logistics = GetLogisticsHaveSelect();
                        // The item name is the title, a hyphen, the colour id, a space and the
                        // colour name.
                        string updname = fbtitle + "-" + kvp.Key + " " + kvp.Value;
                        if (string.IsNullOrEmpty(item_sku))
                        {
                            item_sku = styleID + kvp.Key;
                        }

                        List<variations> _variations = new List<variations>();
                        // Each SKU of this colour becomes a variation named by its size; its own
                        // price is used when set, otherwise the style price. Item stock is the
                        // sum, so sizes holding 3, 0 and 2 give 5.
                        foreach (UmSkun sku in categoryDT)
                        {


                            if (sku.ColorID == kvp.Key)
                            {
                                variations _var = new variations();
                                _var.name = sku.SizeName;
                                if (!string.IsNullOrEmpty(sku.Price))
                                {
                                    _var.price = decimal.Parse(sku.Price);
                                }
                                else
                                {
                                    _var.price = pssPrice;
                                }
                                _var.stock = sku.Onhand;
                                // variation_sku concatenates style, colour and size ids; stock
                                // sync later compares this value with skun.
                                _var.variation_sku = sku.StyleID + sku.ColorID + sku.SizeID;
                                _variations.Add(_var);
                                stock += sku.Onhand;


                            }
                        }

                        Shopeeitem _item = new Shopeeitem();
                        // Image URLs come from the TW photo set for this colour; an empty array
                        // skips the colour with a failure entry.
                        string[] imgArry = UMProductBLL.Instance.GetShopeeImgURl(styleID, kvp.Key, "TW");
                        List<images> _images = new List<images>();
                       
                        if (imgArry.Length == 0)
                        {
                            string errmsg = styleID.Substring(0, 11) + "此款" + kvp.Key +"色"+ "没有找到productphoto上传的图片";
                            string stats = "上款失败";

                            errmsglist.Add(errmsg);
                            statlist.Add(stats);
                            stylelist.Add(styleID +kvp.Key);
                            continue;
                        }

                        foreach (string s in imgArry)
                        {
                            images _image = new images();
                            _image.url = s;
                            _images.Add(_image);
                        }
                     
                        _item.attributes = attrilist.ToArray();
                        _item.category_id = selectcateid;

                            _item.category_id = selectcateid;
                            _item.name = updname;
                            _item.description = fbdescription;

                            // The item price is the style price even when variations carry their
                            // own prices; weight and package sizes keep the Shopeeitem defaults.
                            _item.price = pssPrice;
                            _item.stock = stock;

                            _item.variations = _variations.ToArray();
                            _item.item_sku = item_sku;
                            _item.images = _images.ToArray();
                            _item.logistics = _logistics;
                            _item.attributes = attrilist.ToArray();
                            _item.partner_id = ShopeeTeldatixSetting.partner_id;
                            _item.shopid = ShopeeTeldatixSetting.shopId;
                            _item.timestamp = GetTimeStamp();
                        
                        
                        // DataContractJsonSerializer writes public fields under their own names,
                        // so the lower-case class and field names are the JSON keys the API
                        // receives; renaming one changes the request.
                        string json = ChangeObjectTojson(_item);
                        string url = "https://partner.shopeemobile.com/api/v1/item/add";
                        string result = ShopeeTeldatixApi.HttpPost(url, null, json, "application/json", "application/json");
                        // Success is recognised only by the substring "Add item success" in the
                        // reply; anything else is recorded verbatim as a failure for this colour.
                        if (result.Contains("Add item success"))
                        {
                            try
                            {
                                
                                // Deserialising into a string dictionary works only while every
                                // value is a scalar; a nested object or array throws, and the
                                // catch block then finds item_id by position instead.
                                Dictionary<string, string> dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                                foreach (KeyValuePair<string, string> kvps in dict)
                                {
                                    if (kvps.Key == "item_id")
                                    {
                                        // The item is recorded against style plus colour, then its
                                        // variations are fetched back and recorded so stock sync
                                        // can match them.
                                        InsertShopeeItem(styleID + kvp.Key, kvps.Value);
                                        InsertUnskun(kvps.Value);
                                        string errmsg = "";
                                        string stats = "上款成功";
                                        errmsglist.Add(errmsg);
                                        statlist.Add(stats);
                                        stylelist.Add(styleID + kvp.Key);
                                        break;
                                    }
                                }
                                // A reply with warnings adds a second set of entries for the same
                                // colour, holding the full response.
                                if (result.Contains("warning"))
                                {
                                    string errmsg = result;
                                    string stats = "上款成功,但有错误";
                                    errmsglist.Add(result);
                                    statlist.Add(stats);
                                    stylelist.Add(styleID + kvp.Key);
                                    
                                }
                            }
                            catch
                            {
                                
                                // Reads a fixed 10 characters after the key: when "item_id": is
                                // followed by a space the value starts 11 characters past the
                                // match, otherwise 10. Example: {"item_id": 1234567890,...} yields
                                // 1234567890.
                                int pos = result.IndexOf("\"item_id\":");
                                string itemcode = "";
                                if (result.Contains("\"item_id\": "))
                                {
                                     itemcode = result.Substring(pos + 11, 10);
                                }
                                else
                                {
                                     itemcode = result.Substring(pos + 10, 10);
                                }
                                InsertShopeeItem(styleID + kvp.Key, itemcode);
                                InsertUnskun( itemcode);
                                if (result.Contains("warning"))
                                {
                                    string errmsg = result;
                                    string stats = "上款成功,但有错误";
                                    errmsglist.Add(errmsg);
                                    statlist.Add(stats);
                                    stylelist.Add(styleID + kvp.Key);
                                }
                                else
                                {
                                    string errmsg = result;
                                    string stats = "上款成功";
                                    errmsglist.Add(errmsg);
                                    statlist.Add(stats);
                                    stylelist.Add(styleID + kvp.Key);
                                }

                            }
                        }
                        else
                        {
                            string errmsg = result;
                            string stats = "上款失败";
                            errmsglist.Add(errmsg);
                            statlist.Add(stats);
                            stylelist.Add(styleID + kvp.Key);

                        }
                    }
                }
                else
                {
                    // Reached when the SKU query returned nothing, so no category, price or title
                    // lookups were made.
                    string errmsg = styleID  + "此款式查询木有库存记录";
                string stats = "上款失败";
                errmsglist.Add(errmsg);
                statlist.Add(stats);
                    stylelist.Add(styleID);
                }
                
            }
            

          
        }
        /// <summary>
        /// Fetches the item's variations from the API and records each variation sku and id against
        /// the item id for this site.
        /// </summary>
        public void InsertUnskun(string itemid)
        {
            List<DetailID> itemlist = GetItemDetail(itemid);
            foreach (DetailID detail in itemlist)
            {
                InsertShopeeUnskun(ShopeeTeldatixSetting.UNION_MALL_ID, detail.variation_sku, detail.variation_ID, itemid);
            }
        }
        /// <summary>
        /// Same matching and update as UpdateOnhand, but each matched variation is reported as one
        /// entry in the three parallel lists instead of Log. skuID is cut to its first 11
        /// characters, so every SKU of the style is checked, not only the one passed.
        /// </summary>
        public void UpdateSkuInvyByHand(string skuID, ref List<string> errmsglist, ref List<string> statlist, ref List<string> stylelist)
        {
            string styleID = SystemFunction.Left(skuID, 11);
            DataSet ds = new DataSet();
            ds = UMProductBLL.Instance.GetStyleWSInvy_TWII(styleID, ShopeeTeldatixSetting.UNION_MALL_ID);
            bool findflag = false;
            
            // A null data set skips the loop, so findflag stays false and a single not-found entry
            // is added.
            if (ds != null)
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    Int64 itemid = Convert.ToInt64(dr["prodid"]);
                    // Exceptions from the API call or parsing are not caught here and reach the
                    // caller.
                    JArray variations = GetInvyShopee(itemid);
                    DataRow[] inveytable = ds.Tables[1].Select("prodid = '" + itemid + "'");
                    for (int u = 0; u < variations.Count; u++)
                    {
                        foreach (DataRow dr4 in inveytable)
                        {
                            if (dr4["skun"].ToString() == variations[u]["variation_sku"].ToString())
                            {
                                string msg = variations[u]["variation_sku"].ToString();


                                findflag = true;
                                int onhand = int.Parse(dr4["onhd"].ToString());  //esg库存
                                int old = int.Parse(variations[u]["stock"].ToString());//shopee 库存
                                int jian = onhand - old;
                                if (jian != 0)
                                {
                                    string errmsg = "";
                                    long varid = long.Parse(variations[u]["variation_id"].ToString());
                                    UpdateShopeeInvy(onhand, varid, itemid, ref errmsg);

                                    if (!string.IsNullOrEmpty(errmsg))
                                    {
                                        UMProductBLL.Instance.SaveInvyLog(ShopeeTeldatixSetting.UNION_MALL_CHANNELID, msg, Guid.Empty, jian, "F", errmsg);
                                        errmsglist.Add(errmsg);
                                        stylelist.Add(msg);
                                        statlist.Add("更新库存错误");
                                    }
                                    else
                                    {
                                        UMProductBLL.Instance.SaveInvyLog(ShopeeTeldatixSetting.UNION_MALL_CHANNELID, msg, Guid.Empty, jian, "Y", "");
                                        errmsglist.Add(errmsg);
                                        stylelist.Add(msg);
                                        // The status text embeds the signed difference, so a drop
                                        // from 8 to 5 reports -3.
                                        statlist.Add("成功更新"+ jian+"件");

                                    }
                                }
                                else
                                {
                                    UMProductBLL.Instance.SaveInvyLog(ShopeeTeldatixSetting.UNION_MALL_CHANNELID, msg, Guid.Empty, onhand, "F", "库存与Shopee后台一致,不更新");
                                
                                errmsglist.Add("");
                                stylelist.Add(msg);
                                statlist.Add("无需更新");

                            }
                            }
                        }


                    }

                }
                if (!findflag)
                {
                errmsglist.Add("");
                stylelist.Add(styleID);
                statlist.Add("没有找到此款式");
            }
        }

        /// <summary>
        /// Sets one variation's stock to the absolute value given, via
        /// items/update_variation_stock. errmsg ends empty on success and receives the raw response
        /// when the reply contains "error" or cannot be parsed as a JSON object.
        /// </summary>
        public void UpdateShopeeInvy(int stock, long variation_id, long itemid, ref string errmsg)
        {
            Dictionary<string, object> jsondict = new Dictionary<string, object>();
            jsondict.Add("item_id", itemid);
            jsondict.Add("variation_id", variation_id);
            jsondict.Add("stock", stock);
            jsondict.Add("timestamp", GetTimeStamp());
            jsondict.Add("partner_id", ShopeeTeldatixSetting.partner_id);
            jsondict.Add("shopid", ShopeeTeldatixSetting.shopId);
            string url = "https://partner.shopeemobile.com/api/v1/items/update_variation_stock";
            string result = ShopeeTeldatixApi.Instance.apiclick(url, jsondict, null);
            if (result.Contains("error"))
            {
                errmsg = result;
            }
            else
            {
                try
                {
                    JObject jobject = JObject.Parse(result);
                    JObject item = (JObject)jobject["item"];
                    errmsg = "";
                }
                catch
                {
                    errmsg = result;
                }
            }
        }

        /// <summary>
        /// Returns the variations array of one item from item/get; each element carries
        /// variation_sku, stock and variation_id, which the stock methods read. A reply without an
        /// item object throws; one without variations returns null.
        /// </summary>
        public JArray GetInvyShopee(long itemid)
        {
            Dictionary<string, object> jsondict = new Dictionary<string, object>();
            jsondict.Add("item_id", itemid);
            jsondict.Add("timestamp", GetTimeStamp());
            jsondict.Add("partner_id", ShopeeTeldatixSetting.partner_id);
            jsondict.Add("shopid", ShopeeTeldatixSetting.shopId);
            string url = "https://partner.shopeemobile.com/api/v1/item/get";
            string result = ShopeeTeldatixApi.Instance.apiclick(url, jsondict, null);
            JObject jobject = JObject.Parse(result);
            JObject item = (JObject)jobject["item"];
            JArray variations = (JArray)item["variations"];
            return variations;
        }

        /// <summary>
        /// Variation id and sku pair read back from item/get, both kept as strings for the
        /// stored-procedure parameters.
        /// </summary>
        public class DetailID
        {
            public string variation_ID;
            public string variation_sku;
        }
        /// <summary>
        /// Request body for item/add; field names are the JSON keys. Weight and package dimensions
        /// have fixed defaults that every upload sends.
        /// </summary>
        public   class Shopeeitem
        {
            public int category_id;
            public string item_sku = "";
            public string name;
            public string description;
            public decimal price;
            public long stock;

            public variations[] variations;
            public images[] images;
            public attributes[] attributes;
            public logistics[] logistics;
            public float weight = (float)0.2;
            public int package_length = 28;
            public int package_width = 16;
            public int package_height = 3;


            public int partner_id ;
            public int shopid ;
            public int timestamp;



        }

        /// <summary>
        /// One size within a colour item; stock is that SKU's on-hand and variation_sku its
        /// style-colour-size code.
        /// </summary>
        public  class variations
        {

            public string name;
            public long stock;
            public string variation_sku;
            public decimal price;
        }

        public class images
        {
            public string url;
     
        }

        /// <summary>
        /// Attribute id and chosen value, filled from database rows or from the API reply in
        /// GetAttributesFuc.
        /// </summary>
        public class attributes
        {
            public long attributes_id;
            public string value;
        }
        /// <summary>
        /// A shipping channel entry on an item; shipping_fee, size_id and is_free default to zero,
        /// zero and false.
        /// </summary>
        public class logistics
        {
            public int logistic_id;
            public bool enabled;
            public float shipping_fee = 0;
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
            public string attribute_type;//1 int 2 string
            public string input_type;    //dropdown, combo box, text field, text area,
            public string[] option;
        }
        public void UploadProduct(string styleID)
        {
        }
        /// <summary>
        /// Posts a prepared item JSON and stores the returned item_id for styleID; unlike
        /// UploadProduct it neither fetches variations nor reports failures.
        /// </summary>
        private void DoWithSKUN(string json,string styleID)
        {
            string url = "https://partner.shopeemobile.com/api/v1/item/add";
            string result = ShopeeTeldatixApi.HttpPost(url,null, json,"application/json", "application/json");
            if (result.Contains("Add item success"))
            {
                Dictionary<string, string> dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                foreach (KeyValuePair<string,string> kvp in dict)
                {
                    if (kvp.Key == "item_id")
                    {
                        InsertShopeeItem(styleID, kvp.Value);
                        break;
                    }
                }
            }
            else
            {
            }
        }
        /// <summary>
        /// Runs the UMVGetProductPropertyBySite procedure; each row's pmid becomes the attribute id
        /// and optiondesc the value. A non-numeric pmid makes long.Parse throw.
        /// </summary>
        public attributes[] GetStyleAttributesShopee(string styleID,string lang,string site)
        {
            string sql = "UMVGetProductPropertyBySite";
            List<SqlParameter> paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@styleID", SqlDbType.Char, 11) { Value = styleID });
            paramList.Add(new SqlParameter("@langID", SqlDbType.Char, 2) { Value = lang });
            paramList.Add(new SqlParameter("@site", SqlDbType.VarChar, 15) { Value = site });
            DataTable dt = DBClient.GetDBData(sql, paramList.ToArray(), UMTools.tiger13eshopconn).Tables[0];
            List<attributes> listAtrri = new List<attributes>();
            foreach (DataRow dr in dt.Rows)
            {
                attributes atri = new attributes();
                atri.attributes_id = long.Parse(dr["pmid"].ToString());
                atri.value = dr["optiondesc"].ToString();
                listAtrri.Add(atri);
            }
            return listAtrri.ToArray();

        }

        /// <summary>
        /// The procedure returns two result sets: the first row of the first gives the attribute id
        /// (umppid), the first row of the second its value (umonam). An empty set makes the row
        /// lookup throw, which ends the upload with an exception rather than a list entry.
        /// </summary>
        public attributes ShopeeGetBranAttributes(string cateID,string bran="selbevo")
        {
            string sql = "ShopeeGetBranID";
            List<SqlParameter> paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@cateID", SqlDbType.Char, 11) { Value = cateID });
            paramList.Add(new SqlParameter("@bran", SqlDbType.VarChar, 10) { Value = bran });
            DataSet ds = DBClient.GetDBData(sql, paramList.ToArray(), UMTools.tiger13eshopconn);
            DataTable dt = ds.Tables[0];
            DataTable dt1 = ds.Tables[1];

           attributes atri = new attributes();
            atri.attributes_id = Convert.ToInt32(dt.Rows[0]["umppid"]);
            atri.value = dt1.Rows[0]["umonam"].ToString();


            return atri;
        }

        /// <summary>
        /// Records the marketplace item id for a style or style-plus-colour code; the 15-character
        /// parameter fits the 13-character style-plus-colour form.
        /// </summary>
        public void InsertShopeeItem(string  styleID ,string itemID)
        {
            string sql = "InsertShopeeItem";
            List<SqlParameter> paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@styleID", SqlDbType.VarChar, 15) { Value = styleID });
            paramList.Add(new SqlParameter("@itemID", SqlDbType.VarChar, 20) { Value = itemID});
            DBClient.NonQuery(sql, paramList.ToArray(), UMTools.tiger13eshopconn);
            
        }
        /// <summary>
        /// Records one variation of an item for a site. Any database exception is discarded, so a
        /// failed insert neither stops the caller's loop nor is reported.
        /// </summary>
        public void InsertShopeeUnskun(string site, string styleID, string varid ,string  itemid)
        {
            try
            {
                string sql = "InsertShopeeUnskunNew";
                List<SqlParameter> paramList = new List<SqlParameter>();
                paramList.Add(new SqlParameter("@skun", SqlDbType.VarChar, 15) { Value = styleID });
                paramList.Add(new SqlParameter("@itemid", SqlDbType.VarChar, 15) { Value = itemid });
                paramList.Add(new SqlParameter("@site", SqlDbType.VarChar, 15) { Value = site });
                paramList.Add(new SqlParameter("@varid", SqlDbType.VarChar, 15) { Value = varid });
                DBClient.NonQuery(sql, paramList.ToArray(), UMTools.tiger13eshopconn);
            }
            catch
            { 
            }
            
        }

        /// <summary>
        /// Serialises into an in-memory stream, rewinds it and reads the whole buffer back as UTF-8
        /// text.
        /// </summary>
        public static string ChangeObjectTojson(object obj)
        {
            
            System.Runtime.Serialization.Json.DataContractJsonSerializer dcjs = new System.Runtime.Serialization.Json.DataContractJsonSerializer(obj.GetType());
            MemoryStream ms = new MemoryStream();
            dcjs.WriteObject(ms, obj);
            byte[] json = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(json, 0, (int)ms.Length);
            return System.Text.Encoding.UTF8.GetString(json);

        }

      /// <summary>
      /// Turns a reply shaped {"attributes":[...]} into the bare array by removing the key and the
      /// first and last characters, so {"attributes":[{...}]} becomes [{...}]; this holds only
      /// while attributes is the reply's sole property.
      /// </summary>
      public  attributes[] GetAttributesFuc( int cateid)
        {
            Dictionary<string, object> jsondict = new Dictionary<string, object>();
            jsondict.Add("category_id", cateid);
            jsondict.Add("timestamp", GetTimeStamp());
            jsondict.Add("partner_id", ShopeeTeldatixSetting.partner_id);

            jsondict.Add("shopid", ShopeeTeldatixSetting.shopId);
            string url = "https://partner.shopeemobile.com/api/v1/item/attributes/get";
            string result = ShopeeTeldatixApi.Instance.apiclick(url, jsondict, null);
            result = result.Replace("\"attributes\":", "");
            result = result.Remove(0, 1);
            result = result.Remove(result.Length - 1, 1);
            attributes[] categories = JsonConvert.DeserializeObject<attributes[]>(result);
         
            return categories;
        }

        /// <summary>
        /// Calls an external endpoint through the same client and shows yes or no in a message box
        /// depending on whether the reply holds either error marker.
        /// </summary>
        public void test()
        {
            Dictionary<string, object> jsondict = new Dictionary<string, object>();
            jsondict.Add("format", "1");
            jsondict.Add("key", "YOUR_API_KEY");
            jsondict.Add("ip", "203.0.113.10");
            jsondict.Add("dtype", "json");
            string url = "http://v.juhe.cn/weather/ip";
            string result = ShopeeTeldatixApi.Instance.apiclick(url, jsondict, null);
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
        /// Runs CheckShopeeItem and returns its scalar as text; UploadProduct treats "Y" as already
        /// uploaded.
        /// </summary>
        public string CheckStyleHaveUpload(string styleID)
        {
            string sql = "CheckShopeeItem";
            List<SqlParameter> paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@styleID", SqlDbType.Char, 15) { Value = styleID });
            string itemid = DBClient.GetScalar(sql, paramList.ToArray(), UMTools.tiger13eshopconn).ToString();
            return itemid;
        }

        /// <summary>
        /// Returns every distinct ukusty recorded for this site; CompareItem checks shop item ids
        /// against this list.
        /// </summary>
        public List<string> ShopeeAddItemList()
        {
            DataTable dt = Tiger.Common.DBClient.GetDBData("SELECT DISTINCT  ukusty FROM  unskun  WHERE uksite = 'ShopeeTeldatix'", UMTools.tiger13eshopconn).Tables[0];
            List<string> NoAddList = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                NoAddList.Add(dr["ukusty"].ToString());
            }
            return NoAddList;
        }

        /// <summary>
        /// Walks the shop's item listing 100 entries per page at offset 100 times page (page 2
        /// starts at 200), recording variations of items not yet known locally, and recurses into
        /// the next page while the reply's more flag is true. The known list is re-read from the
        /// database for every page.
        /// </summary>
        public void ShopeeItemOnline(int page=0)
        {
            Dictionary<string, object> jsondict = new Dictionary<string, object>();

            jsondict.Add("partner_id", Convert.ToInt32(ShopeeTeldatixSetting.partner_id));
           
            jsondict.Add("shopid", Convert.ToInt32(ShopeeTeldatixSetting.shopId));
            jsondict.Add("timestamp", GetTimeStamp());
            jsondict.Add("pagination_entries_per_page", 100);
            jsondict.Add("pagination_offset", 100*page);
            string url = "https://partner.shopeemobile.com/api/v1/items/get";
            string result = ShopeeTeldatixApi.Instance.apiclick(url, jsondict, null);
            JObject jobject = JObject.Parse(result);
            JProperty advertiser = jobject.Property("items");
            // The items property is re-wrapped in braces to form a standalone object, from which
            // the array is taken.
            JObject type = JObject.Parse("{" + advertiser.ToString() + "}");
            JArray orderid = (JArray)type["items"];
            List<string> orderIdList = new List<string>();
            if (orderid.Count > 0)
            {
                foreach (JObject order in orderid)
                {
                    orderIdList.Add(order["item_id"].ToString());
                }
                
            }
            List<string> NoadditemList = ShopeeAddItemList();

            CompareItem(orderIdList, NoadditemList);
            JProperty more = jobject.Property("more");
            JObject moress = JObject.Parse("{" + more.ToString() + "}");
           // The cast throws if the reply has no more property, ending the walk with an exception.
           bool morebool= (bool)moress["more"];
            if (morebool)
            {
                ShopeeItemOnline(page + 1);
            }
        }
        /// <summary>
        /// For each id in the first list missing from the second, fetches the item's variations and
        /// records each one; ids already present are left untouched. List lookups are linear, so
        /// cost grows with both list sizes.
        /// </summary>
        public void CompareItem(List<string> ordersnList, List<string> orderIdList)
        {
           
            foreach (string sss in ordersnList)
            {
                if (!orderIdList.Contains(sss))
                {
                    List<DetailID> itemlist = GetItemDetail(sss);
                    foreach (DetailID detail in itemlist)
                    {
                        InsertShopeeUnskun(ShopeeTeldatixSetting.UNION_MALL_ID, detail.variation_sku, detail.variation_ID, sss);
                    }
                }
            }
        }

         /// <summary>
         /// Reads the variations of one item via item/get and returns id and sku pairs; the id must
         /// parse as long, and an empty variations array yields an empty list.
         /// </summary>
         public  List<DetailID> GetItemDetail(string  ordersn)
        {
            List<DetailID> detailid = new List<DetailID>();
            Dictionary<string, object> jsondict = new Dictionary<string, object>();

            jsondict.Add("partner_id", Convert.ToInt32(ShopeeTeldatixSetting.partner_id));

            jsondict.Add("shopid", Convert.ToInt32(ShopeeTeldatixSetting.shopId));
            jsondict.Add("timestamp", GetTimeStamp());
            jsondict.Add("item_id", long.Parse(ordersn));
            string url = "https://partner.shopeemobile.com/api/v1/item/get";
            string result = ShopeeTeldatixApi.Instance.apiclick(url, jsondict, null);
            JObject jobject = JObject.Parse(result);
           
            JObject item = (JObject)jobject["item"];
            JArray variations = (JArray)item["variations"];
            foreach (JObject variation in variations)
            {
                DetailID detail = new DetailID();
                detail.variation_ID = variation["variation_id"].ToString();
                detail.variation_sku = variation["variation_sku"].ToString();
                detailid.Add(detail);

            }

                return detailid;
        }

        /// <summary>
        /// Applies the same key and brace stripping as GetAttributesFuc to the logistics channel
        /// list.
        /// </summary>
        public static logistics[] GetLogistics()
        {
            Dictionary<string, object> jsondict = new Dictionary<string, object>();
            jsondict.Add("partner_id", Convert.ToInt32(ShopeeTeldatixSetting.partner_id));


            jsondict.Add("shopid", Convert.ToInt32(ShopeeTeldatixSetting.shopId));
            jsondict.Add("timestamp", GetTimeStamp());
            string url = "https://partner.shopeemobile.com/api/v1/logistics/channel/get";
           
            string result = ShopeeTeldatixApi.Instance.apiclick(url, jsondict, null);
            result = result.Replace("\"logistics\":", "");
            result = result.Remove(0, 1);
            result = result.Remove(result.Length - 1, 1);
            logistics[] selections = JsonConvert.DeserializeObject<logistics[]>(result);
            return selections;
        }

        /// <summary>
        /// Builds the fixed channel list attached to every uploaded item: two channels, each
        /// enabled, not free, with shipping fee 60.
        /// </summary>
        public static logistics[] GetLogisticsHaveSelect()
        {
           List <logistics> logis=new List<logistics>();
           //SHOPEE-SPX 39304
            logistics shopeespx = new logistics();
            shopeespx.logistic_id = 39304;
            shopeespx.is_free = false;
            shopeespx.shipping_fee = 60;
            shopeespx.enabled = true;
            logis.Add(shopeespx);
            //Seller Delivery 30005 
            logistics sellerdelivery = new logistics();
            sellerdelivery.logistic_id = 30005;
            sellerdelivery.enabled = true;
            sellerdelivery.is_free = false;
            sellerdelivery.shipping_fee = 60;
            logis.Add(sellerdelivery);
            return logis.ToArray() ;
        }

        /// <summary>
        /// Seconds since the Unix epoch in UTC, truncated to int; 90.9 elapsed seconds become 90.
        /// </summary>
        public static int GetTimeStamp()
        {

            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return (int)ts.TotalSeconds;
           
           
        }

        #region 库存更新
        /// <summary>
        /// Walks every SKU row of the style in table 1 and sends an item-level stock update for its
        /// prodid, skipping SKUs listed in table 2. Each failure is appended to errmsg ending in a
        /// semicolon, so several failures accumulate in the one string; a closing log entry is
        /// saved for the style in every case.
        /// </summary>
        public void UpdateInvy(string styleID, ref string errmsg)
        {
            Log(ShopeeTeldatixSetting.UNION_MALL_NAME + ":" + styleID + "开始更新库存");
            styleID = SystemFunction.Left(styleID, 11);
            Log(ShopeeTeldatixSetting.UNION_MALL_NAME + ":截取后的styleid" + styleID);
            DataSet ds = new DataSet();
            ds = UMProductBLL.Instance.GetStyleWSInvy_TWII(styleID, ShopeeTeldatixSetting.UNION_MALL_ID);
            if (ds != null)
            {
                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    string csku = dr["skun"].ToString();
                    // A SKU whose value appears in table 2's sku column is skipped without any log
                    // entry.
                    DataRow[] drc = ds.Tables[2].Select("sku='" + csku + "'");
                    if (drc.Count() > 0)
                    {
                        continue;
                    }
                    else
                    {
                        string prodid = dr["prodid"].ToString().Trim();
                        int onhand = int.Parse(dr["onhd"].ToString());
                        Log(ShopeeTeldatixSetting.UNION_MALL_NAME + ":" + csku + " 开始发送查看库存请求");
                        int skuonhand = 0; ;
                        Log(ShopeeTeldatixSetting.UNION_MALL_NAME + ":" + csku + " 查看库存请求完成");
                        int upptqty = 1;
                        if (upptqty != 0)
                        {
                            Log(ShopeeTeldatixSetting.UNION_MALL_NAME + ":" + csku + "开始更新库存,原库存:" + skuonhand + ",现库存:" + onhand + ",更新数量:" + upptqty);
                            Log(ShopeeTeldatixSetting.UNION_MALL_NAME + ":" + csku + " 开始发送库存更新请求");
                            string errorCode = UpdateSkuQty(prodid, upptqty);
                            Log(ShopeeTeldatixSetting.UNION_MALL_NAME + ":" + csku + " 库存更新请求完成");
                            if (!string.IsNullOrEmpty(errorCode))
                            {
                                errmsg += csku + " update qty error " + errorCode + ";";
                                Log(csku + " update qty error " + errorCode + ";", "F");
                                UMProductBLL.Instance.SaveInvyLog(ShopeeTeldatixSetting.UNION_MALL_CHANNELID, csku, Guid.Empty, upptqty, "F", errmsg);
                                Log(ShopeeTeldatixSetting.UNION_MALL_NAME + ":" + csku + "库存库存更新失败,原库存:" + skuonhand + ",现库存:" + onhand, "F");
                            }
                            else
                            {
                                UMProductBLL.Instance.SaveInvyLog(ShopeeTeldatixSetting.UNION_MALL_CHANNELID, csku, Guid.Empty, upptqty, "Y", "");
                                Log(ShopeeTeldatixSetting.UNION_MALL_NAME + ":" + csku + "库存库存更新成功,原库存:" + skuonhand + ",现库存:" + onhand, "Y");
                            }
                        }
                        else
                        {
                            UMProductBLL.Instance.SaveInvyLog(ShopeeTeldatixSetting.UNION_MALL_CHANNELID, csku, Guid.Empty, onhand, "Y", "库存与yahoo后台一致,不更新");
                            Log(ShopeeTeldatixSetting.UNION_MALL_NAME + ":" + csku + "库存没有变化,原库存:" + skuonhand + ",现库存:" + onhand + ",更新数量:" + upptqty);
                        }
                    }
                }
            }
            Log(ShopeeTeldatixSetting.UNION_MALL_NAME + ":" + styleID + "更新库存结束", "Y");
            UMProductBLL.Instance.SaveInvyLog(ShopeeTeldatixSetting.UNION_MALL_CHANNELID, styleID, Guid.Empty, 0, "Y", "库存与yahoo后台一致,不更新");
        }

        /// <summary>
        /// Posts items/update_stock for one item with the quantity as a string. Returns an empty
        /// string unless the reply contains "bad request" or "error_para"; then the full reply is
        /// logged and returned, and the caller treats it as the error.
        /// </summary>
        private string UpdateSkuQty(string IID, int Qty)
        {
            Dictionary<string, object> jsondict = new Dictionary<string, object>();
            string url = "https://partner.shopeemobile.com/api/v1/items/update_stock";
            ShopeeTeldatixApi api = new ShopeeTeldatixApi();
             jsondict.Add("partner_id",ShopeeTeldatixSetting.partner_id);

            jsondict.Add("shopid", ShopeeTeldatixSetting.shopId);
            jsondict.Add("timestamp", GetTimeStamp());
            jsondict.Add("item_id", IID);
            jsondict.Add("stock", Qty.ToString());
            
            string result = ShopeeTeldatixApi.Instance.apiclick(url, jsondict, null);
            if (result.Contains("bad request") || result.Contains("error_para"))
            {
                Log(ShopeeTeldatixSetting.UNION_MALL_NAME + ":" + IID + " update stock response " + result, "F");

            }
            else
            {
                result = "";
            }
            return result;

        }

        #endregion
    }
}
