/*
 * Syncs products between the local catalogue and the mall's product API. The SKU downloads page
 * through the mall's product lists by status and save every spec locally with a status flag.
 * updateItem assembles a title, prices, category, shipping ids and description for a style and
 * submits one listing per colour. The stock updates read local on-hand figures, fetch each mall
 * product's specs and send the difference per spec. Of the interface members only
 * DownloadSku(string) and UpdateOnhand(string) do work; the others throw NotImplementedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using UnionMallBll;
using UnionMallEntity;
using Tiger.EShop.Entity;
using System.Data;


namespace UnionMallSync.SuperMall
{
    public class SuperMallProduct : Handler, ISyncProduct
    {
        #region ISyncProduct 成员

        /// <summary>
        /// 处理各类型SKU下载！-online、offline、notonline、onlinelowstock、onlinenostock
        /// </summary>
        /// <param name="type"></param>
        public void DownloadSku(string type)
        {
            // The type argument is not read: every call runs the full download of online,
            // low-stock, no-stock and offline SKUs.
            DownloadSku();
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
            //后台只做上线产品的库存更新！
            styleID = styleID.Trim();
            // The length decides the scope: 11 characters is a whole style, and 15 characters is
            // one SKU whose first 11 characters name its style. Any other length is only logged,
            // and nothing is sent to the mall.
            if (styleID.Length == 11)
                UpdateOnsaleInvy(styleID);
            else if (styleID.Length == 15)
                UpdateOnsaleSKUInvy(styleID);
            else
                Log("传入的款号不合法！款号：" + styleID);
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

        /// <summary>
        /// 上新款
        /// </summary>
        /// <param name="styleID"></param>
        /// 
        public void UploadProduct(string styleID)
        {
            throw new NotImplementedException();
        }
        #endregion



        /// <summary>
        /// Runs the status downloads in this order. Each one catches and logs its own exceptions,
        /// so a failure in one does not stop the next. GetSkusNoOline is not called from here.
        /// </summary>
        public void DownloadSku()
        {
            //下online的SKU
            GetSkusOnline();
            GetSkuOnlineLowstock();
            GetSkuOnlineNostock();
            //获取offline的SKU
            GetSkusOffline();
        }


        /// <summary>
        /// Builds the listing data for one style and submits it once per colour. Each failure
        /// appends one entry to each of errmsglist, statlist and stylelist, so the three lists stay
        /// index-aligned for the caller. A style with no SKU rows adds nothing to them.
        /// </summary>
        public void updateItem(string styleID,ref List<string> errmsglist,ref List<string> statlist,ref List<string> stylelist)
        {
            ////查询该款色stylecolor的尺码
            string os = "";
            // A 13-character code is an 11-character style plus a 2-character colour code:
            // "ABCDEFGH12301" gives style "ABCDEFGH123" and colour filter "01". With any other
            // length os stays empty and every colour of the style is uploaded.
            if (styleID.Length==13)
            {
                os = styleID.Substring(11);
                styleID = styleID.Substring(0, 11);
            }
            // Each row is one SKU of the style; the loop below derives the distinct size and
            // colour lists from them.
            List<UmSkun> skunlist = UMProductBLL.Instance.GetStyleShopee(styleID, "Shopee");
            List<KeyValuePair<string, string>> colorlist = new List<KeyValuePair<string, string>>();//款式的颜色列表

            List<string> clist = new List<string>();//保存颜色代码
            
            List<string> sizelist = new List<string>();//款式的尺码列表
          
            //写入颜色尺码信息
            foreach (UmSkun skun in skunlist)
            {
                // Sizes are collected before the colour filter is applied, so a single-colour
                // upload still sends every size of the style.
                if (!sizelist.Contains(skun.SizeName))
                {
                    sizelist.Add(skun.SizeName);
                   
                }

                // clist mirrors the keys of colorlist, so each colour is added once, in first-seen
                // order. With a filter only the matching colour ever gets in, so colorlist holds
                // at most one entry.
                if (!clist.Contains(skun.ColorID))
                {
                    //该颜色没在列表中 直接写入
                    if (os == "")
                    {
                        clist.Add(skun.ColorID);
                        KeyValuePair<string, string> c = new KeyValuePair<string, string>(skun.ColorID, skun.ColorName);
                        colorlist.Add(c);

                    }
                    else
                    {
                        if (os == skun.ColorID)
                        {
                            clist.Add(skun.ColorID);
                            KeyValuePair<string, string> c = new KeyValuePair<string, string>(skun.ColorID, skun.ColorName);
                            colorlist.Add(c);
                        }
                       
                    }
                    
                }
            }
            // An empty SKU list ends the method here: nothing is submitted and no list entry is
            // written.
            if (skunlist.Count > 0)
            {
                //下面除下面的设置外要添加选项如分期付款，和主单位

                string PayTypeId = "PayTypeId=1&PayTypeId=2&PayTypeId=4&PayTypeId=11&PayTypeId=13";
                string ShippingId = "ShippingId=2&ShippingId=80&ShippingId=82=ShippingId=86";
                string mprice, nprice;//ns
             
                string mweight = "2ex尺寸";//货物大小

                List<string> PayTypeId1=new List<string>(){"1","2","4","11","13"};
                List<string> ShippingId1 = new List<string>() { "2", "80", "82", "86" };

                // Key is sent to the mall as the listing price and Value as the original price;
                // both stay strings and are passed through as read.
                KeyValuePair<string, string> price = UMProductBLL.Instance.GetMoMoPrice(styleID);
                nprice = price.Value;//原价
                mprice = price.Key;//MOMO得价格

                string promotn_price = (Convert.ToDouble(nprice) * 0.85).ToString();//特价价格

                //价格输入没问题了 类别
                int categoryid = int.Parse(UMCategoryBLL.Instance.GetItemDefaultCategory(SuperMallSetting.UNION_MALL_ID, styleID) == string.Empty ? "999" : UMCategoryBLL.Instance.GetItemDefaultCategory(SuperMallSetting.UNION_MALL_ID, styleID));




                //product desc描述
                string desc;

              

                // 999 is the sentinel set above when no default category exists for this mall. The
                // style is then logged and recorded once as failed, and no colour is submitted.
                if (categoryid == 999)//类别没选择
                {

                    Log(styleID.Substring(0, 11) + "没有选择" + SuperMallSetting.UNION_MALL_NAME + "Category", "");
                    string errmssteg = (styleID.Substring(0, 11) + "没有选择" + SuperMallSetting.UNION_MALL_NAME + "Category");
                    string statsteg = "上款失败";
                    errmsglist.Add(errmssteg);
                    statlist.Add(statsteg);
                    stylelist.Add(styleID);
                }
                else
                {

                    // The shipping-fee ids are read from the category data under the mall id with
                    // a "_DIY" suffix and go unchanged into every colour's submit.
                    List<string> ShippingFeeId = UMCategoryBLL.Instance.GetCategoryList(SuperMallSetting.UNION_MALL_ID + "_DIY", styleID, 0);


                    //下面开始准备描述
                    //title
                    string title = "";
                    // The title is always empty at this point, so the lookup chain always starts
                    // with the SELBEVO style name and falls back in order.
                    if (string.IsNullOrEmpty(title))
                    {
                        title = UMProductBLL.Instance.GetstyleNameShopee(styleID, "SELBEVO");
                    }
                    if (string.IsNullOrEmpty(title))
                    {
                        // Second choice: the mall-specific title for this style.
                        title = UMProductBLL.Instance.GetStyleTitleSpecial(SuperMallSetting.UNION_MALL_ID, styleID, 0, 0);
                    }
                    if (string.IsNullOrEmpty(title))
                    {
                        title = UMProductBLL.Instance.GetStyleTitleHead(styleID, SuperMallSetting.UNION_MALL_ID) + UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
                        // The last fallback ends with the style name followed by the first 8
                        // characters of the style code, e.g. name "Tee" and code "ABCDEFGH123"
                        // give "TeeABCDEFGH".
                        title = UMProductBLL.Instance.GetStyleName(styleID) + styleID.Substring(0, 8);
                    }

                    // Only an underscore that directly follows this prefix is turned into a space;
                    // underscores elsewhere in the title stay.
                    title = title.Replace("SELBEVO_","SELBEVO ");

                    // The description is looked up under the TC code first, and under CN only when
                    // that comes back null or empty.
                    desc = UMProductBLL.Instance.GetStyleDescNew(styleID, "TC");
                    
                    if (string.IsNullOrEmpty(desc))
                    {
                        desc = UMProductBLL.Instance.GetStyleDescNew(styleID, "CN");
               
                    }
                    // The removals replace every occurrence and must run in this order: once
                    // hyphens are stripped, "(T-shirt)" would read "(Tshirt)" and no longer match.
                    // Removing "-" also takes hyphens out of words and numbers in the text.
                    desc = desc.Replace("<br>", "");
                    desc = desc.Replace("※門市價格和官網價格可能因活動週期有所不同。", "");
                    desc = desc.Replace("(T-shirt)", "");
                    desc = desc.Replace("-", "");
                    // Text that is empty after the removals counts as a missing description: one
                    // failure entry in each list and no submit for any colour.
                    if (string.IsNullOrEmpty(desc))
                    {
                        string errmssteg = styleID + "没有选择" + SuperMallSetting.UNION_MALL_NAME + "产品描述";
                        string statsteg = "上款失败";
                        errmsglist.Add(errmssteg);
                        statlist.Add(statsteg);
                        stylelist.Add(styleID);
                    }
                    else
                    {
                        // The first 8 characters of the style code are sent with every colour's
                        // submit; the colour itself travels only in the title.
                        string styl = styleID.Substring(0,8);
                        string basetitle = title;
                        foreach (KeyValuePair<string, string> ss in colorlist)
                        {
                            // Each colour's title is the base title plus that colour's suffix
                            // only: "T-01Red" for the first colour and "T-02Blue" for the second.
                            title = basetitle + "-" + ss.Key + ss.Value; 
                            // The submit is called twice per colour, once with a last argument of
                            // 0 and once with 1. Only the second result is kept: a colour the mall
                            // rejects is added to the lists with the mall's reply.
                            SuperMallAPI.Instance.Product_SubmitVerifyMain_New0(title, categoryid.ToString(), ShippingFeeId, mprice, nprice, promotn_price, desc, PayTypeId1, ShippingId1, mweight, sizelist, styl,  0);
                            string rsts = SuperMallAPI.Instance.Product_SubmitVerifyMain_New0(title, categoryid.ToString(), ShippingFeeId, mprice, nprice, promotn_price, desc, PayTypeId1, ShippingId1, mweight, sizelist,  styl, 1);
                            // An empty or null reply counts as failure: the text from
                            // getResponseString becomes the error entry, and the style code plus
                            // colour code, e.g. "ABCDEFGH12301", is recorded.
                            if (string.IsNullOrEmpty(rsts))
                            {
                                errmsglist.Add(SuperMallAPI.Instance.getResponseString());
                                statlist.Add("上款失败");
                                stylelist.Add(styleID + ss.Key);
                            }
                        }
                    }
                }
      
            }   
        }



        public void UpdateCategory(string styleID)
        {
            throw new NotImplementedException();
        }

        public void UpdateProperties(string styleID)
        {
            throw new NotImplementedException();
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
        /// <summary>
        /// 获取online产品列表！并创建线上SKUN
        /// </summary>
        public void GetSkusOnline()
        {
            SuperMallAPI.MainList mainlist = new SuperMallAPI.MainList();
            int pagesize = 1;
            int pageindex = 100;
            int count = 0;
            // Any exception stops the remaining pages and is logged with "F" instead of reaching
            // DownloadSku.
            try
            {
                do
                {
                    // Requests start at pagesize + count * pageindex and ask for pageindex rows
                    // each. The first request starts at row 1, the second at 101 and the third at
                    // 201. The loop ends on the first page that returns no products.
                    mainlist = SuperMallAPI.Instance.Product_GetMainList("", ProductStatus.Online, pagesize + (count * pageindex), pageindex);
                    //下一批SKU下载
                    count++;
                    if (mainlist.lstMain.Count > 0)
                    {
                        for (int i = 0; i < mainlist.lstMain.Count; i++)
                        {
                            for (int j = 0; j < mainlist.lstMain[i].lstSpec.Count; j++)
                            {
                                // Every spec of every product on the page is saved with flag "1",
                                // the same flag that the low-stock and no-stock downloads pass.
                                // Offline passes "2" and not-online passes "0".
                                UMProductBLL.Instance.SaveYahooSkunTiger13(SuperMallSetting.UNION_MALL_ID, mainlist.lstMain[i].lstSpec[j].CustomizeId, mainlist.lstMain[i].Id, "1");
                                Log("0下载" + mainlist.lstMain[i].lstSpec[j].CustomizeId);
                            }

                        }
                    }
                }
                while (mainlist.lstMain.Count > 0);
                // Reached only when every page was read without an exception.
                Log("在" + SuperMallSetting.UNION_MALL_NAME + "获取更新Online的SKUN成功！", "");
            }
            catch (Exception e)
            {
                Log("在" + SuperMallSetting.UNION_MALL_NAME + "获取更新Online的SKUN失败！" + e.ToString(), "F");
            }
        }

        /// <summary>
        /// 获取offline产品列表！并创建线下SKUN
        /// </summary>
        public void GetSkusOffline()
        {
            SuperMallAPI.MainList mainlist = new SuperMallAPI.MainList();
            int pagesize = 1;
            int pageindex = 100;
            int count = 0;
            try
            {
                do
                {
                    // Same paging as GetSkusOnline, for offline products.
                    mainlist = SuperMallAPI.Instance.Product_GetMainList("", ProductStatus.Offline, pagesize + (count * pageindex), pageindex);
                    //下一批SKU下载
                    count++;
                    if (mainlist.lstMain.Count > 0)
                    {
                        for (int i = 0; i < mainlist.lstMain.Count; i++)
                        {
                            for (int j = 0; j < mainlist.lstMain[i].lstSpec.Count; j++)
                            {
                                // Offline specs are saved with flag "2".
                                UMProductBLL.Instance.SaveYahooSkunTiger13(SuperMallSetting.UNION_MALL_ID, mainlist.lstMain[i].lstSpec[j].CustomizeId, mainlist.lstMain[i].Id, "2");
                                Log("2下载" + mainlist.lstMain[i].lstSpec[j].CustomizeId);
                            }

                        }
                    }
                }
                while (mainlist.lstMain.Count > 0);
                Log("在" + SuperMallSetting.UNION_MALL_NAME + "获取更新Offline的SKUN成功！", "");
            }
            catch (Exception e)
            {
                Log("在" + SuperMallSetting.UNION_MALL_NAME + "获取更新Offline的SKUN失败！" + e.ToString(), "F");
            }
        }

        /// <summary>
        /// 获取Pending产品列表！并创建待上线SKUN
        /// </summary>
        public void GetSkusNoOline()
        {
            SuperMallAPI.MainList mainlist = new SuperMallAPI.MainList();
            int pagesize = 1;
            int pageindex = 100;
            int count = 0;
            try
            {
                do
                {
                    // Same paging as GetSkusOnline, for products not yet online.
                    mainlist = SuperMallAPI.Instance.Product_GetMainList("",ProductStatus.NotOnline, pagesize + (count * pageindex), pageindex);
                    //下一批SKU下载
                    count++;
                    if (mainlist.lstMain.Count > 0)
                    {
                        for (int i = 0; i < mainlist.lstMain.Count; i++)
                        {
                            for (int j = 0; j < mainlist.lstMain[i].lstSpec.Count; j++)
                            {
                                // Saved with flag "0". Unlike the other downloads, no per-spec log
                                // line is written here.
                                UMProductBLL.Instance.SaveYahooSkunTiger13(SuperMallSetting.UNION_MALL_ID, mainlist.lstMain[i].lstSpec[j].CustomizeId, mainlist.lstMain[i].Id, "0");
                            }

                        }
                    }
                }
                while (mainlist.lstMain.Count > 0);
                Log("在" + SuperMallSetting.UNION_MALL_NAME + "获取更新NoOline的SKUN成功！", "");
            }
            catch (Exception e)
            {
                Log("在" + SuperMallSetting.UNION_MALL_NAME + "获取更新NoOline的SKUN失败！" + e.ToString(), "F");
            }
        }

        /// <summary>
        /// 获取OnlineLowstock产品列表！并创建待上线SKUN
        /// </summary>
        public void GetSkuOnlineLowstock()
        {
            SuperMallAPI.MainList mainlist = new SuperMallAPI.MainList();
            int pagesize = 1;
            int pageindex = 100;
            int count = 0;
            try
            {
                do
                {
                    // Same paging as GetSkusOnline, for online products with low stock.
                    mainlist = SuperMallAPI.Instance.Product_GetMainList("", ProductStatus.OnlineLowstock, pagesize + (count * pageindex), pageindex);
                    //下一批SKU下载
                    count++;
                    if (mainlist.lstMain.Count > 0)
                    {
                        for (int i = 0; i < mainlist.lstMain.Count; i++)
                        {
                            for (int j = 0; j < mainlist.lstMain[i].lstSpec.Count; j++)
                            {
                                // Passes the online flag "1", exactly as the online download does.
                                UMProductBLL.Instance.SaveYahooSkunTiger13(SuperMallSetting.UNION_MALL_ID, mainlist.lstMain[i].lstSpec[j].CustomizeId, mainlist.lstMain[i].Id, "1");
                                Log("OnlineLowstock下载" + mainlist.lstMain[i].lstSpec[j].CustomizeId);
                            }

                        }
                    }
                }
                while (mainlist.lstMain.Count > 0);
                Log("在" + SuperMallSetting.UNION_MALL_NAME + "获取更新OnlineLowstock的SKUN成功！", "");
            }
            catch (Exception e)
            {
                Log("在" + SuperMallSetting.UNION_MALL_NAME + "获取更新OnlineLowstock的SKUN失败！" + e.ToString(), "F");
            }
        }

        /// <summary>
        /// 获取OnlineNostock产品列表！并创建线上SKUN
        /// </summary>
        public void GetSkuOnlineNostock()
        {
            SuperMallAPI.MainList mainlist = new SuperMallAPI.MainList();
            int pagesize = 1;
            int pageindex = 100;
            int count = 0;
            try
            {
                do
                {
                    // Same paging as GetSkusOnline, for online products with no stock; specs are
                    // saved with flag "1" as well.
                    mainlist = SuperMallAPI.Instance.Product_GetMainList("", ProductStatus.OnlineNostock, pagesize + (count * pageindex), pageindex);
                    //下一批SKU下载
                    count++;
                    if (mainlist.lstMain.Count > 0)
                    {
                        for (int i = 0; i < mainlist.lstMain.Count; i++)
                        {
                            for (int j = 0; j < mainlist.lstMain[i].lstSpec.Count; j++)
                            {
                                UMProductBLL.Instance.SaveYahooSkunTiger13(SuperMallSetting.UNION_MALL_ID, mainlist.lstMain[i].lstSpec[j].CustomizeId, mainlist.lstMain[i].Id, "1");
                                Log("OnlineNostock下载" + mainlist.lstMain[i].lstSpec[j].CustomizeId);
                            }

                        }
                    }
                }
                while (mainlist.lstMain.Count > 0);
                Log("在" + SuperMallSetting.UNION_MALL_NAME + "获取更新OnlineNostock的SKUN成功！", "");
            }
            catch (Exception e)
            {
                Log("在" + SuperMallSetting.UNION_MALL_NAME + "获取更新OnlineNostock的SKUN失败！" + e.ToString(), "F");
            }
        }

        /// <summary>
        /// 更新上线商品的库存
        /// </summary>
        /// <param name="styl"></param>
        public void UpdateOnsaleInvy(string styl)
        {


            // i is the change to send and j the local on-hand target; both, with updcd, are reset
            // for every spec.
            int i = 0;
            int j = 0;

            string updcd = string.Empty;
            Log("款号：" + styl + "==>>" + SuperMallSetting.UNION_MALL_NAME + "库存更新开始", "");
            // Only the first 11 characters are used; a shorter value throws
            // ArgumentOutOfRangeException.
            styl = styl.Substring(0, 11);
            //SIC,EDITION,COLOR
            DataSet skudata = new DataSet();
            // Table 0 is read only for its prodid column, and table 1 for prodid, ssku and onhd.
            // Both are copied before use.
            skudata = UMProductBLL.Instance.GetStyleWSInvy_TWII(styl, SuperMallSetting.UNION_MALL_ID);
            // A null result or an empty table 0 is treated as no listing for this mall. Both cases
            // are logged with "F" and nothing else happens.
            if (skudata == null)
            {
                Log(styl + "在" + SuperMallSetting.UNION_MALL_NAME + "没有上款", "F");
            }
            else
            {
                DataTable dt = skudata.Tables[0].Copy();
                DataTable spudt = skudata.Tables[1].Copy();//上款成功的
                if (dt.Rows.Count == 0)
                {
                    Log(styl + "在" + SuperMallSetting.UNION_MALL_NAME + "没有上款", "F");
                }
                else
                {
                    List<string> prodIdlist = new List<string>();
                    // Duplicate product ids are dropped while keeping first-seen order, so each
                    // mall product is fetched and updated once.
                    foreach (DataRow dr in dt.Rows)
                    {
                        string oldprodid = dr["prodid"].ToString().Trim();
                        if (prodIdlist.IndexOf(oldprodid) >= 0)
                        { continue; }
                        else prodIdlist.Add(oldprodid);
                    }
                    foreach (string st in prodIdlist)
                    {
                        SuperMallAPI.Product_GetMain_New mainp = new SuperMallAPI.Product_GetMain_New();
                        // The mall's specs drive the loop: a local SKU row with no spec on the
                        // mall is never visited.
                        mainp = SuperMallAPI.Instance.Product_GetMain_News(st);
                        for (int pss = 0; pss < mainp.lstSpec.Count; pss++)
                        {
                            j = 0; i = 0; updcd = "";
                            DataRow[] drar = spudt.Select("prodid='" + mainp.ProductId.Trim() + "' and ssku='" + mainp.lstSpec[pss].CustomizedProductId.Trim() + "'");
                            if (drar.Length == 1)
                            {
                                 // Single match: blank on-hand counts as 0, a negative one is
                                 // raised to 0, and i is local minus mall stock. Local 5 and mall
                                 // 8 give i = -3, sent below as "del" 3 with target 5. Local 8 and
                                 // mall 5 give "add" 3 with target 8.
                                 j = int.Parse(drar[0]["onhd"].ToString() == "" ? "0" : drar[0]["onhd"].ToString());
                                 if (j <0) j = 0;
                                 i = j - int.Parse(mainp.lstSpec[pss].CurrentStock);
                            }
                            else
                            {
                                 // A SPEC with no matching local row is skipped; otherwise this
                                 // branch reads drar[0].
                                 if (drar.Length == 0) continue;
                                 // Several matching rows: the first row's on-hand is used, and the
                                 // change is 0 - j without reading the mall's stock. j = 4 gives a
                                 // "del" of 4. A negative j gives i = 0, and the spec is skipped
                                 // as unchanged.
                                 j = int.Parse(drar[0]["onhd"].ToString() == "" ? "0" : drar[0]["onhd"].ToString());
                                if (j < 0) i = 0;
                                else
                                    i = 0 - j;
                            }
                            //处理增加库存 减少库存
                            if (i > 0)
                                updcd = "add";
                            else if (i < 0)
                            {
                                updcd = "del";
                                // The amount always goes out positive; updcd carries the
                                // direction.
                                i = i * (-1);
                            }
                            else
                            {
                                // i = 0, which includes equal local and mall stock, skips the API
                                // call for this spec.
                                Log(mainp.ProductId.Trim() + "( " + mainp.lstSpec[pss].CustomizedProductId.Trim() + ")在" + SuperMallSetting.UNION_MALL_NAME + "库存没有变化!数量为：" + j, "");
                                continue;
                            }
                            // Only the API call is guarded, so one failing spec does not stop the
                            // rest. A non-numeric stock value or a failed product fetch above is
                            // not caught and ends the whole method.
                            try
                            {
                                Log(mainp.ProductId.Trim() + "( " + mainp.lstSpec[pss].CustomizedProductId.Trim() + ")在" + SuperMallSetting.UNION_MALL_NAME + "库存更新开始", "");
                                // A false return is logged as a failure with "F"; no retry is
                                // made.
                                if (SuperMallAPI.Instance.Product_UpdateStock(mainp.ProductId, mainp.lstSpec[pss].Id, mainp.lstSpec[pss].CustomizedProductId, updcd, i.ToString(), j.ToString(), "1"))
                                {
                                    Log(mainp.ProductId.Trim() + "( " + mainp.lstSpec[pss].CustomizedProductId.Trim() + ")在" + SuperMallSetting.UNION_MALL_NAME + "库存更新成功!数量为：" + j, "");
                                }
                                else
                                {
                                    Log(mainp.ProductId.Trim() + "( " + mainp.lstSpec[pss].CustomizedProductId.Trim() + ")在" + SuperMallSetting.UNION_MALL_NAME + "更新库存失败", "F");
                                }
                            }
                            catch (Exception ex)
                            {
                                Log(mainp.ProductId.Trim() + "( " + mainp.lstSpec[pss].CustomizedProductId.Trim() + ")在" + SuperMallSetting.UNION_MALL_NAME + "更新库存失败==>>" + ex.ToString(), "F");
                            }

                        }
                        // Logged once per product after all its specs, whatever their results.
                        Log(mainp.ProductId.Trim() + SuperMallSetting.UNION_MALL_NAME + "库存更新结束", "");
                    }
                }
            }
        }
        /// <summary>
        /// 更新上线商品的库存
        /// </summary>
        /// <param name="skuid"></param>
        public void UpdateOnsaleSKUInvy(string skuid)
        {
            // The value must have at least 15 characters for the substrings below, or
            // ArgumentOutOfRangeException is thrown.
            skuid = skuid.Trim();
            int i = 0;
            int j = 0;

            string updcd = string.Empty;
            Log("款号：" + skuid + "==>>" + SuperMallSetting.UNION_MALL_NAME + "库存更新开始", "");

            //处理款号
            string styl = skuid.Substring(0, 11);

            //SIC,EDITION,COLOR
            DataSet skudata = new DataSet();
            // Same data source as UpdateOnsaleInvy, except that the null and empty cases are
            // logged without "F".
            skudata = UMProductBLL.Instance.GetStyleWSInvy_TWII(styl, SuperMallSetting.UNION_MALL_ID);
            if (skudata == null)
            {
                Log(styl + "在" + SuperMallSetting.UNION_MALL_NAME + "没有上款");
            }
            else
            {
                DataTable dt = skudata.Tables[0].Copy();
                DataTable spudt = skudata.Tables[1].Copy();//上款成功的
                if (dt.Rows.Count == 0)
                {
                    Log(styl + "在" + SuperMallSetting.UNION_MALL_NAME + "没有上款");
                }
                else
                {
                   string prodid = string.Empty;
                    // The first table-1 row whose trimmed skun equals the SKU gives the mall
                    // product id. With no match, the update ends after a log line.
                    foreach (DataRow dr in spudt.Rows)
                    {
                        if (dr["skun"].ToString().Trim() == skuid.Trim())
                        {
                            prodid = dr["prodid"].ToString().Trim();
                            break;
                        }
                    }

                    if (prodid == "")
                    {
                        Log(skuid + SuperMallSetting.UNION_MALL_NAME + "在Supermall没有找到上款记录，库存更新结束", "");
                    }
                    else
                    {
                        SuperMallAPI.Product_GetMain_New mainp = new SuperMallAPI.Product_GetMain_New();
                        mainp = SuperMallAPI.Instance.Product_GetMain_News(prodid);
                        for (int pss = 0; pss < mainp.lstSpec.Count; pss++)
                        {
                            j = 0; i = 0; updcd = "";
                            //判断是不是需要更新该款库存
                            string uleskun = skuid.Substring(0, 8) + skuid.Substring(11,4);
                            if (mainp.lstSpec[pss].CustomizedProductId.Trim() != uleskun)
                            { continue; }
                            DataRow[] drar = spudt.Select("prodid='" + mainp.ProductId.Trim() + "' and ssku='" + mainp.lstSpec[pss].CustomizedProductId.Trim() + "'");
                            if (drar.Length == 1)
                            {
                                // From here the stock rules match UpdateOnsaleInvy: blank on-hand
                                // is 0, negatives are raised to 0, and for a single matching row
                                // the change is local minus mall stock.
                                j = int.Parse(drar[0]["onhd"].ToString() == "" ? "0" : drar[0]["onhd"].ToString());
                                if (j < 0) j = 0;
                                i = j - int.Parse(mainp.lstSpec[pss].CurrentStock);
                            }
                            else
                            {
                                if (drar.Length == 0) continue;
                                // Several matching rows: the first row's on-hand is used and the
                                // change is 0 - j, as in UpdateOnsaleInvy.
                                j = int.Parse(drar[0]["onhd"].ToString() == "" ? "0" : drar[0]["onhd"].ToString());
                                if (j < 0) i = 0;
                                else
                                    i = 0 - j;
                            }
                            //处理增加库存 减少库存
                            if (i > 0)
                                updcd = "add";
                            else if (i < 0)
                            {
                                updcd = "del";
                                // Sent as a positive amount with direction "del".
                                i = i * (-1);
                            }
                            else
                            {
                                Log(mainp.ProductId.Trim() + "( " + mainp.lstSpec[pss].CustomizedProductId.Trim() + ")在" + SuperMallSetting.UNION_MALL_NAME + "库存没有变化!数量为：" + j, "");
                                continue;
                            }
                            try
                            {
                                Log(mainp.ProductId.Trim() + "( " + mainp.lstSpec[pss].CustomizedProductId.Trim() + ")在" + SuperMallSetting.UNION_MALL_NAME + "库存更新开始", "");
                                // A false return or an exception is logged with "F", and the loop
                                // goes on with the next spec.
                                if (SuperMallAPI.Instance.Product_UpdateStock(mainp.ProductId, mainp.lstSpec[pss].Id, mainp.lstSpec[pss].CustomizedProductId, updcd, i.ToString(), j.ToString(), "1"))
                                {
                                    Log(mainp.ProductId.Trim() + "( " + mainp.lstSpec[pss].CustomizedProductId.Trim() + ")在" + SuperMallSetting.UNION_MALL_NAME + "库存更新成功!数量为：" + j, "");
                                }
                                else
                                {
                                    Log(mainp.ProductId.Trim() + "( " + mainp.lstSpec[pss].CustomizedProductId.Trim() + ")在" + SuperMallSetting.UNION_MALL_NAME + "更新库存失败", "F");
                                }
                            }
                            catch (Exception ex)
                            {
                                Log(mainp.ProductId.Trim() + "( " + mainp.lstSpec[pss].CustomizedProductId.Trim() + ")在" + SuperMallSetting.UNION_MALL_NAME + "更新库存失败==>>" + ex.ToString(), "F");
                            }

                        }
                        Log(mainp.ProductId.Trim() + SuperMallSetting.UNION_MALL_NAME + "库存更新结束", "");
                    }
                }
            }
        }

    }
}
