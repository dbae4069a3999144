/*
 * Syncs product listings and stock levels with the BEIBEI open API. Every request is a parameter
 * dictionary sent through BEIBEIApi.Instance.apiclick, and every reply is read as JSON carrying a
 * success flag. The SKU download pages through the warehouse listing and then the on-sale listing,
 * storing each item and its SKUs through UMProductBLL.GetSku with flag 1 or 0 respectively. Stock
 * updates enter at UpdateOnhand, which routes either to a single-SKU update or to a whole-style
 * update. Both paths find the style's platform items through GetSearchItem and ItemGet, match
 * their SKUs against the stock rows from GetStyleWSInvy, and push each quantity through
 * SkunQtyUpdate, which records every outcome with SaveInvyLog.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnionMallBll;
using UnionMallEntity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnionMallSync.BEIBEI
{
    public class BEIBEIProduct : Handler, ISyncProduct
    {
        /// <summary>
        /// Passed by ref to the stock updates and only ever appended to, so error text from every
        /// UpdateOnhand call on this instance accumulates here.
        /// </summary>
        private string _errmsg = "";
        #region ISyncProduct 成员

        /// <summary>
        /// The type argument is ignored; this overload runs the same full download as
        /// DownloadSku().
        /// </summary>
        public void DownloadSku(string type)
        {
            GetAllSkuns();
        }

        public void FreeShipping()
        {
            throw new NotImplementedException();
        }

        public void FreeShipping(string styleID)
        {
            throw new NotImplementedException();
        }

        public void Shipping()
        {
            throw new NotImplementedException();
        }

        public void Shipping(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdatePrice()
        {
            throw new NotImplementedException();
        }

        public void UpdatePrice(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateOnhand()
        {
            throw new NotImplementedException();
        }

        public void UpdateOnhand(string styleID)
        {
            // Length 15 selects the single-SKU path and every other length the style path. Both
            // cut the id to its first 11 characters, so a null id, or one shorter than 11
            // characters, makes Substring throw.
            if (styleID.Length == 15)
                UpdateSkuQuantity(styleID, ref _errmsg);
            else
                UpdateStyleQuantity(styleID, ref _errmsg);
        }

        public void UpdateDesc()
        {
            throw new NotImplementedException();
        }

        public void UpdateDesc(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateImage(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UploadProduct()
        {
            throw new NotImplementedException();
        }

        public void UploadProduct(string styleID)
        {
            throw new NotImplementedException();
        }

        public void DownloadSku()
        {
            GetAllSkuns();
        }

        public void UpdateCategory(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateProperties(string styleID)
        {

        }

        public string GetImgUrl(string filename, string name)
        {
            throw new NotImplementedException();
        }

        public IDictionary GetStylItem(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateImageByProp(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateImageByProp()
        {
            throw new NotImplementedException();
        }

        public string GetHtml(string styleID)
        {
            throw new NotImplementedException();
        }
        #endregion

        /// <summary>
        ///  获取所有SKUN项目
        ///   1、在线和仓库+通道在线和仓库
        /// </summary>
        private void GetAllSkuns()
        {
            // This first request only reads the total count; the loop below requests page 1 again.
            IDictionary<String, String> prams = new Dictionary<String, String>();
            prams.Add("method", "beibei.outer.item.warehouse.get");
            prams.Add("page_no", "1");
            prams.Add("page_size", "300");
            String apiresult = BEIBEIApi.Instance.apiclick(prams);
            // Parse throws on a reply that is not a JSON object, and nothing here catches it, so
            // the exception leaves DownloadSku and the on-sale pass is skipped.
            Newtonsoft.Json.Linq.JObject jsonobject = Newtonsoft.Json.Linq.JObject.Parse(apiresult);
            if (jsonobject["success"] != null && jsonobject["success"].ToString().ToUpper() == "TRUE")
            {
                int totalcount = int.Parse(jsonobject["count"].ToString());
                // Pages run from 1 to count/300+1 with integer division: a count of 650 gives
                // pages 1 to 3, and a count of 600 also requests 3 pages.
                for (int i = 1; i <= (totalcount / 300) + 1; i++)
                {
                    // The dictionary is cleared and refilled because Add throws on a key that is
                    // already present, so page_no cannot simply be added again.
                    prams.Clear();
                    prams.Add("method", "beibei.outer.item.warehouse.get");
                    prams.Add("page_no", i.ToString());
                    prams.Add("page_size", "300");
                    apiresult = BEIBEIApi.Instance.apiclick(prams);
                    jsonobject = Newtonsoft.Json.Linq.JObject.Parse(apiresult);
                    // A page whose reply is not successful is skipped without any log, and the
                    // loop moves on to the next page.
                    if (jsonobject["success"] != null && jsonobject["success"].ToString().ToUpper() == "TRUE")
                    {
                        if (jsonobject["data"] != null && jsonobject["data"].ToString().ToUpper() != "")
                        {
                            Newtonsoft.Json.Linq.JArray jarrdata = Newtonsoft.Json.Linq.JArray.Parse(jsonobject["data"].ToString());
                            foreach (Newtonsoft.Json.Linq.JObject jo in jarrdata)
                            {
                                string iid = jo["iid"].ToString();
                                String skuNbr = jo["goods_num"].ToString();
                                // One style-level record keyed by the mall id with flag 1 for
                                // warehouse items, then one record per SKU keyed by the channel
                                // number.
                                UMProductBLL.Instance.GetSku(BEIBEISetting.UNION_MALL_ID, skuNbr, iid, "1");
                                foreach (Newtonsoft.Json.Linq.JObject psku in jo["sku"])
                                {
                                    string skunid = psku["id"].ToString();
                                    string skun = psku["outer_id"].ToString();
                                    // Each SKU is stored with its platform id and outer_id
                                    // together with the item's goods_num and iid.
                                    UMProductBLL.Instance.GetSku(BEIBEISetting.UNION_MALL_CHANNEL, skuNbr, skun, iid, skunid, "1");
                                }
                            }
                        }
                    }
                }
            }
            // The on-sale pass runs after the warehouse pass, even when the first warehouse
            // request reports failure.
            GetOnsaleSkuns();
        }
        /// <summary>
        ///  GetOnsaleSkuns
        /// </summary>
        private void GetOnsaleSkuns()
        {
            // Uses the same paging as GetAllSkuns, but reads the on-sale listing and stores every
            // record with flag 0 instead of 1.
            IDictionary<String, String> prams = new Dictionary<String, String>();
            prams.Add("method", "beibei.outer.item.onsale.get");
            prams.Add("page_no", "1");
            prams.Add("page_size", "300");
            String apiresult = BEIBEIApi.Instance.apiclick(prams);
            Newtonsoft.Json.Linq.JObject jsonobject = Newtonsoft.Json.Linq.JObject.Parse(apiresult);
            if (jsonobject["success"] != null && jsonobject["success"].ToString().ToUpper() == "TRUE")
            {
                int totalcount = int.Parse(jsonobject["count"].ToString());
                for (int i = 1; i <= (totalcount / 300) + 1; i++)
                {
                    prams.Clear();
                    prams.Add("method", "beibei.outer.item.onsale.get");
                    prams.Add("page_no", i.ToString());
                    prams.Add("page_size", "300");
                    apiresult = BEIBEIApi.Instance.apiclick(prams);
                    jsonobject = Newtonsoft.Json.Linq.JObject.Parse(apiresult);
                    if (jsonobject["success"] != null && jsonobject["success"].ToString().ToUpper() == "TRUE")
                    {
                        if (jsonobject["data"] != null && jsonobject["data"].ToString().ToUpper() != "")
                        {
                            Newtonsoft.Json.Linq.JArray jarrdata = Newtonsoft.Json.Linq.JArray.Parse(jsonobject["data"].ToString());
                            foreach (Newtonsoft.Json.Linq.JObject jo in jarrdata)
                            {
                                string iid = jo["iid"].ToString();
                                String skuNbr = jo["goods_num"].ToString();
                                UMProductBLL.Instance.GetSku(BEIBEISetting.UNION_MALL_ID, skuNbr, iid, "0");
                                foreach (Newtonsoft.Json.Linq.JObject psku in jo["sku"])
                                {
                                    string skunid = psku["id"].ToString();
                                    string skun = psku["outer_id"].ToString();
                                    UMProductBLL.Instance.GetSku(BEIBEISetting.UNION_MALL_CHANNEL, skuNbr, skun, iid, skunid, "0");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获得款式商品列表
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        public List<Newtonsoft.Json.Linq.JObject> GetSearchItem(string styleID, ref string errmsg)
        {
            // Ids longer than 11 characters are cut to their 11-character prefix, so a
            // 15-character SKU id searches by its style.
            if (styleID.Length > 11) styleID = styleID.Substring(0, 11);
            List<Newtonsoft.Json.Linq.JObject> jsons = new List<Newtonsoft.Json.Linq.JObject>();
            // The platform item ids come from UMProductBLL, not from the API; each one is then
            // fetched with ItemGet.
            List<string> mallids = UMProductBLL.Instance.GetTBMallids(BEIBEISetting.UNION_MALL_ID, styleID);
            try
            {
                foreach (string mallid in mallids)
                {
                    Newtonsoft.Json.Linq.JObject json = ItemGet(mallid);
                    // Items that ItemGet could not read come back null and are left out, so the
                    // list can be shorter than mallids.
                    if (json != null)
                        jsons.Add(json);
                }
            }
            catch (Exception)
            {
                // Any exception discards the items already gathered and returns null, which both
                // stock updates treat as nothing to do.
                jsons = null;
            }
            return jsons;
        }

        public Newtonsoft.Json.Linq.JObject ItemGet(string iid)
        {
            Newtonsoft.Json.Linq.JObject jsobj = new Newtonsoft.Json.Linq.JObject();
            IDictionary<string, string> prams = new Dictionary<string, string>();
            prams.Add("method", "beibei.outer.item.get");
            prams.Add("iid", iid);

            // Returns the parsed data object of the item, or null when the call throws, success is
            // not TRUE, or data is missing or empty.
            try
            {
                string apiresult = BEIBEIApi.Instance.apiclick(prams);
                Newtonsoft.Json.Linq.JObject jsonobject = Newtonsoft.Json.Linq.JObject.Parse(apiresult);
                if (jsonobject["success"] != null && jsonobject["success"].ToString().ToUpper() == "TRUE")
                {
                    if (jsonobject["data"] != null && jsonobject["data"].ToString().ToUpper() != "")
                    {
                        // data is parsed as its own object, so callers read iid, goods_num and
                        // skus directly from it.
                        jsobj = Newtonsoft.Json.Linq.JObject.Parse(jsonobject["data"].ToString());
                    }
                    else
                        jsobj = null;
                }
                else
                    jsobj = null;
            }
            catch (Exception)
            {
                jsobj = null;
            }

            return jsobj;
        }

        public bool SkunQtyUpdate(Newtonsoft.Json.Linq.JObject jsku, string iid, string skun, int onhand, Guid timeStamp, ref string errmsg)
        {
            bool res = false;
            IDictionary<String, String> prams = new Dictionary<String, String>();
            try
            {
                //规则:当前库存-临时库存, delta<0 则delta=0
                int holdnum = Int32.Parse(jsku["hold_num"].ToString());
                // An absolute quantity is sent: local stock minus the SKU's hold_num, floored at
                // zero. For example, onhand 5 with hold_num 8 sends 0, and onhand 12 with hold_num
                // 2 sends 10.
                onhand = onhand - holdnum;
                if (onhand < 0)
                    onhand = 0;

                prams.Add("method", "beibei.outer.item.qty.update");
                prams.Add("iid", iid);
                prams.Add("outer_id", skun);
                prams.Add("qty", onhand.ToString());
                String apiresult = BEIBEIApi.Instance.apiclick(prams);
                Newtonsoft.Json.Linq.JObject jsonobject = Newtonsoft.Json.Linq.JObject.Parse(apiresult);
                // success is read without a null check, so a reply lacking it throws, lands in the
                // catch and is logged as a failure.
                if (jsonobject["success"].ToString().ToUpper() == "TRUE")
                {
                    res = true;
                    // The log row stores the quantity actually sent, after the hold deduction,
                    // with the caller's timestamp; callers pass Guid.Empty when no local stock row
                    // matched.
                    UMProductBLL.Instance.SaveInvyLog(BEIBEISetting.UNION_MALL_CHANNEL, skun, timeStamp, (int)onhand, "Y", "");
                    Log(skun + "|" + onhand + "|" + timeStamp.ToString());
                }
                else
                {
                    // errmsg is appended to rather than replaced, and the whole accumulated text
                    // is saved in the failure log row below.
                    errmsg += skun + "更新库存错误:" + apiresult;
                    Log("BEIBEISkunQtyUpdate|" + skun + " | " + onhand + "|" + apiresult, "F");
                    UMProductBLL.Instance.SaveInvyLog(BEIBEISetting.UNION_MALL_CHANNEL, skun, timeStamp, (int)onhand, "F", errmsg);
                }
            }
            catch (Exception ex)
            {
                // onhand here holds whatever value it had when the exception hit; if hold_num
                // failed to parse, it is still the caller's figure.
                errmsg += skun + ex.ToString();
                Log("BEIBEISkunQtyUpdate|" + skun + "|" + onhand + "|" + errmsg, "F");
                UMProductBLL.Instance.SaveInvyLog(BEIBEISetting.UNION_MALL_CHANNEL, skun, timeStamp, (int)onhand, "F", errmsg);
            }
            return res;
        }

        public bool SkunQtyIncrement(Newtonsoft.Json.Linq.JObject jsku, string iid, string skun, int onhand, Guid timeStamp, ref string errmsg)
        {
            bool res = false;
            IDictionary<String, String> prams = new Dictionary<String, String>();
            try
            {
                int gettedOnhand = Int32.Parse(jsku["num"].ToString());
                int holdnum = Int32.Parse(jsku["hold_num"].ToString());
                onhand = onhand - holdnum;
                if (onhand < 0)
                    onhand = 0;

                // A relative step is sent. For example, onhand 10 with hold_num 3 gives a target
                // of 7; with num 5 on the platform, delta is 2 and an increment of 2 is sent; with
                // num 9, delta is -2 and a decrement of 2 is sent. A delta of 0 takes the
                // decrement branch with qty 0.
                int delta = onhand - gettedOnhand;
                if (delta > 0)
                    prams.Add("method", "beibei.outer.item.qty.increment");
                else
                    prams.Add("method", "beibei.outer.item.qty.decrement");
                prams.Add("iid", iid);
                prams.Add("outer_id", skun);
                prams.Add("qty", Math.Abs(delta).ToString());
                String apiresult = BEIBEIApi.Instance.apiclick(prams);
                Newtonsoft.Json.Linq.JObject jsonobject = Newtonsoft.Json.Linq.JObject.Parse(apiresult);
                if (jsonobject["success"].ToString().ToUpper() == "TRUE")
                {
                    res = true;
                    // The log records the target after the hold deduction, not the step size that
                    // was sent.
                    UMProductBLL.Instance.SaveInvyLog(BEIBEISetting.UNION_MALL_CHANNEL, skun, timeStamp, (int)onhand, "Y", "");
                    Log(skun + "|" + onhand + "|" + onhand + "|" + timeStamp.ToString());
                }
                else
                {
                    res = false;
                    errmsg += skun + "更新库存错误:" + apiresult;
                    Log(skun + "|" + onhand + "|" + onhand + "|" + apiresult, "F");
                    UMProductBLL.Instance.SaveInvyLog(BEIBEISetting.UNION_MALL_CHANNEL, skun, timeStamp, (int)onhand, "F", errmsg);
                }
            }
            catch (Exception ex)
            {
                errmsg += skun + ex.ToString();
                Log(skun + "|" + onhand + "|" + errmsg, "F");
                UMProductBLL.Instance.SaveInvyLog(BEIBEISetting.UNION_MALL_CHANNEL, skun, timeStamp, (int)onhand, "F", errmsg);
            }
            return res;
        }

        public void UpdateSkuQuantity(string skunId, ref string errmsg)
        {
            // style serves only the emptiness check here; below it is replaced by each item's
            // goods_num.
            string style = skunId.Substring(0, 11);
            // The full SKU id is passed, and GetSearchItem reduces it to the style prefix itself.
            List<Newtonsoft.Json.Linq.JObject> jobjs = GetSearchItem(skunId, ref errmsg);
            if (!string.IsNullOrEmpty(style) && jobjs != null)
            {
                if (jobjs.Count > 0)
                {
                    foreach (Newtonsoft.Json.Linq.JObject jo in jobjs)
                    {
                        string iid = jo["iid"].ToString();
                        style = jo["goods_num"].ToString();
                        // Stock rows are loaded for each platform item by its goods_num, so each
                        // item is matched against its own rows.
                        List<UmSkun> wsinvys = UMProductBLL.Instance.GetStyleWSInvy(style, BEIBEISetting.UNION_MALL_ID, 3);
                        Log("更新库存:" + skunId);
                        if (wsinvys.Count > 0)
                        {
                            foreach (Newtonsoft.Json.Linq.JObject jskuns in jo["skus"])
                            {
                                string skun = jskuns["outer_id"].ToString();
                                // Only the SKU whose outer_id equals the requested id is updated;
                                // the break ends the scan once it has been handled.
                                if (skun == skunId)
                                {
                                    bool isFind = false;
                                    foreach (UmSkun skviny in wsinvys)
                                    {
                                        if (skviny.SkunID == skunId)
                                        {
                                            isFind = true;
                                            SkunQtyUpdate(jskuns, iid, skun, int.Parse(skviny.Onhand.ToString()), skviny.TimeStamp, ref errmsg);
                                            break;
                                        }
                                    }

                                    if (!isFind)
                                        SkunQtyUpdate(jskuns, iid, skun, 0, Guid.Empty, ref errmsg);

                                    break;
                                }
                            }
                        }
                        else //判断款式是否没有库存，或全部为0
                        {
                            // An empty stock list is read again after a 5 second pause that blocks
                            // the thread. Only a second empty result zeroes every SKU of the item;
                            // if rows appear on the retry, nothing is sent for this item.
                            System.Threading.Thread.Sleep(5000);
                            wsinvys = UMProductBLL.Instance.GetStyleWSInvy(style, BEIBEISetting.UNION_MALL_ID, 3);
                            if (wsinvys.Count == 0)
                            {
                                Log("开始整个款式更新为0:" + style);
                                foreach (Newtonsoft.Json.Linq.JObject jskuns in jo["skus"])
                                {
                                    string skun = jskuns["outer_id"].ToString();
                                    SkunQtyUpdate(jskuns, iid, skun, 0, Guid.Empty, ref errmsg);
                                }
                            }
                        }
                    }
                }
            }
        }
       
        /// <summary>
        ///更新款式库存
        /// </summary>
        /// <param name="style"></param>
        /// <param name="errmsg"></param>
        public void UpdateStyleQuantity(string style, ref string errmsg)
        {
            // stylekey serves only the emptiness check and is then replaced by each item's
            // goods_num; the style passed in must have at least 11 characters.
            string stylekey = style.Substring(0, 11);
            List<Newtonsoft.Json.Linq.JObject> jobjs = GetSearchItem(stylekey, ref errmsg);
            if (!string.IsNullOrEmpty(stylekey) && jobjs != null)
            {
                if (jobjs.Count > 0)
                {
                    foreach (Newtonsoft.Json.Linq.JObject jo in jobjs)   //款式下面所有skun库存
                    {
                        string iid = jo["iid"].ToString();
                        stylekey = jo["goods_num"].ToString();
                        List<UmSkun> wsinvys = UMProductBLL.Instance.GetStyleWSInvy(stylekey, BEIBEISetting.UNION_MALL_ID, 3);
                        Log("更新库存:" + stylekey);
                        if (wsinvys.Count > 0)
                        {
                            // Every SKU of the item is updated here, unlike UpdateSkuQuantity,
                            // which handles only the requested one.
                            foreach (Newtonsoft.Json.Linq.JObject jskuns in jo["skus"])
                            {
                                bool isFind = false;
                                string skun = jskuns["outer_id"].ToString();
                                Log("开始更新:" + skun);
                                foreach (UmSkun skviny in wsinvys)
                                {
                                    if (skun == skviny.SkunID)
                                    {
                                        isFind = true;
                                        bool res = SkunQtyUpdate(jskuns, iid, skun, int.Parse(skviny.Onhand.ToString()), skviny.TimeStamp, ref errmsg);
                                        // Status records Y or N on the in-memory stock row,
                                        // matching the result of the push.
                                        skviny.Status = res ? "Y" : "N";
                                        break;
                                    }
                                }
                                // SKUs listed on the platform but missing from local stock are
                                // zeroed with an empty timestamp.
                                if (!isFind)
                                    SkunQtyUpdate(jskuns, iid, skun, 0, Guid.Empty, ref errmsg);
                            }
                        }
                        else //判断款式是否没有库存，或全部为0
                        {
                            // Same retry as in UpdateSkuQuantity: after 5 seconds, an empty
                            // re-read zeroes the whole item, while any rows found leave it
                            // untouched.
                            System.Threading.Thread.Sleep(5000);
                            wsinvys = UMProductBLL.Instance.GetStyleWSInvy(stylekey, BEIBEISetting.UNION_MALL_ID, 3);
                            if (wsinvys.Count == 0)
                            {
                                Log("开始整个款式更新为0:" + stylekey);
                                foreach (Newtonsoft.Json.Linq.JObject jskuns in jo["skus"])   //将未操作的skun库存全部设为0
                                {
                                    string skun = jskuns["outer_id"].ToString();
                                    SkunQtyUpdate(jskuns, iid, skun, 0, Guid.Empty, ref errmsg);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
