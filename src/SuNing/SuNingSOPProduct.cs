/*
 * Synchronises a marketplace shop with the local union-mall database through the marketplace's
 * JSON open API and its SDK client. Categories, item parameters and SKU codes are pulled down into
 * the BLL tables, and stock and prices are pushed up one SKU at a time. The ISyncProduct members
 * are the entry points and each one hands off to a private worker. Stock and price pushes read the
 * SKUs of an 11-character style prefix from UMProductBLL.GetStyleWSInvy, call the SDK for each
 * SKU, log the outcome and mail the mall's configured recipients on failure. Listing a new style
 * builds the item JSON by string concatenation, reusing cached marketplace image URLs from a
 * database table and uploading only images with no stored URL. Two Excel Interop routines write
 * price and stock sheets to configured folders.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using System.Data;

using UnionMallBll;
using UnionMallEntity;
using UnionMallEntity.UMProductDSTableAdapters;
using Tiger.Common;
using System.IO;
using UnionMallSync.Properties;

namespace UnionMallSync.SuNing
{
    /// <summary>
    /// The class has no fields, so nothing carries over between calls and each public entry point
    /// can run on its own. Every API call, database write and file operation runs synchronously on
    /// the calling thread.
    /// </summary>
    public class SuNingSOPProduct : Handler, ISyncProduct
    {

         #region ISyncProduct 成员

        /// <summary>
        /// The type argument is not read; every call runs the full paged download in Downloadskuns.
        /// </summary>
        public void DownloadSku(string  type)
        {
            Downloadskuns();
        }

        /// <summary>
        /// This overload calls no price API; it writes the follow-price Excel sheet through
        /// GenUploadPrice. The style overload below is the one that pushes prices to the
        /// marketplace for each SKU.
        /// </summary>
        public void UpdatePrice()
        {
            GenUploadPrice();
        }

        public void UpdatePrice(string styleID)
        {
            Log("更新价格开始" + styleID);
            // UpdatePricebystyle takes the first 11 characters of styleID, so a full 15-character
            // SKU id still updates every SKU of its style.
            UpdatePricebystyle(styleID);
            Log("更新价格结束" + styleID);
        }

        public void UpdateOnhand()
        {
            // This overload changes no stock. It re-reads item parameters for every visible
            // category and stores them as properties and property values.
            GetNormalProp();//正常增加 属性
        }

        public void UpdateOnhand(string styleID)
        {
            Log("开始更新库存:" + styleID);
            // A 15-character id is treated as a single SKU and only that SKU's stock is pushed.
            // Any other length is cut to its first 11 characters and every SKU of that style is
            // pushed. Example: "ABCDEFGHIJK0012" updates one SKU, while "ABCDEFGHIJK01" becomes
            // style "ABCDEFGHIJK". The id must have at least 11 characters, or Substring throws
            // ArgumentOutOfRangeException.
            if (styleID.Length == 15) 
            UpdateSKUinvy(styleID);
            else
            UpdateStyleinvy(styleID.Substring(0,11));
            Log("结束更新库存:" + styleID);
        }

        #endregion

        /// <summary>
        /// Sends one raw request with the given method and body, then asks HttpUtil to upload a
        /// model photo for a fixed product code. The raw result and the local list are not used
        /// afterwards.
        /// </summary>
        private void testapi(string appMethod, string resparams)
        {
            SuNingSOPApics.HttpUtil Checkprovideritem = new SuNingSOPApics.HttpUtil();

            string result = Checkprovideritem.invokeApi(appMethod, resparams);

            int fileid = 1;
            List<string> imagepathList = new List<string>();

            // fileid is passed by ref, so uploadmodelphtoto can change it; it starts at 1.
            Checkprovideritem.uploadmodelphtoto("0107368500109", ref fileid);
        }

      



        #region 属性

       /// <summary>
       /// Pages through the shop's custom categories, 10 per page, and stores each code and name
       /// pair as a category of this mall with parent 0. Page 1 is fetched first to learn
       /// pageTotal, and the second loop then requests pages 2 to pageTotal. Example: with
       /// pageTotal 3, the loop fetches pages 2 and 3, so three requests are made in all.
       /// </summary>
       private void downloadCatg()
        {
            String appMethod = "suning.custom.category.query";
            String pageparms = "{\"sn_request\": {\"sn_body\": {\"category\": {\"pageNo\": \"1\",\"pageSize\": \"10\",\"categoryName\": \"\"}}}} ";
            SuNingSOPApics.HttpUtil Checkprovideritem = new SuNingSOPApics.HttpUtil();
            string queryresult = Checkprovideritem.invokeApi(appMethod, pageparms);


            //部分参数返回值: 其他参数返回值可参考接口文档

            var checkprovideritem_obj = JObject.Parse(queryresult);
            var sn_responseContent_obj = (JObject)(checkprovideritem_obj["sn_responseContent"]);

            JObject sn_head = (JObject)sn_responseContent_obj["sn_head"];
            JObject sn_body = (JObject)sn_responseContent_obj["sn_body"];
            int PageTota = 0;
            // pageTotal controls the later loop. A value of 0 or 1 means only this first page is
            // processed.
            PageTota = Convert.ToInt32(Tools.Instance.Analysis(sn_head["pageTotal"].ToString()));
            JArray checkversion = (JArray)sn_body["category"];
            for (int i = 0; i < checkversion.Count; i++)
            {
                string categoryCode = Tools.Instance.Analysis(checkversion[i]["categoryCode"].ToString());
                string categoryName = Tools.Instance.Analysis(checkversion[i]["categoryName"].ToString());



                // Each category is inserted with parent 0, the flag false and an empty trailing
                // string; how a repeated code is handled is up to InsertCategory.
                UMCategoryBLL.Instance.InsertCategory(SuNingSOPSetting.UNION_MALL_ID, categoryCode, categoryName, 0, false, "");
            }
            for (int p = 2; p <= PageTota; p++)
            {
                 // Only pageNo changes between requests, and a new HttpUtil is created for each
                 // page.
                 pageparms = "{\"sn_request\": {\"sn_body\": {\"category\": {\"pageNo\": \"" + p.ToString() + "\",\"pageSize\": \"10\",\"categoryName\": \"\"}}}} ";
                 Checkprovideritem = new SuNingSOPApics.HttpUtil();
                 queryresult = Checkprovideritem.invokeApi(appMethod, pageparms);
                 checkprovideritem_obj = JObject.Parse(queryresult);
                 sn_responseContent_obj = (JObject)(checkprovideritem_obj["sn_responseContent"]);

                 sn_head = (JObject)sn_responseContent_obj["sn_head"];
                 sn_body = (JObject)sn_responseContent_obj["sn_body"];

                 checkversion = (JArray)sn_body["category"];
                for (int i = 0; i < checkversion.Count; i++)
                {
                    string categoryCode = Tools.Instance.Analysis(checkversion[i]["categoryCode"].ToString());
                    string categoryName = Tools.Instance.Analysis(checkversion[i]["categoryName"].ToString());

                    UMCategoryBLL.Instance.InsertCategory(SuNingSOPSetting.UNION_MALL_ID, categoryCode, categoryName, 0, false, "");
                }
            }

          
        }
       
       /// <summary>
       /// Requests item parameters for every category of this mall under parent 0 whose ucvisb
       /// column is not "N". Only the exact value "N" hides a category; empty or any other value
       /// counts as visible. The categories are handled one after another, and each one makes its
       /// own paged API calls through PropertiesAdd.
       /// </summary>
       private void GetNormalProp()
       {
           UMProductDS.UMCategoryDataTable categorys = UMCategoryBLL.Instance.GetCategory(SuNingSOPSetting.UNION_MALL_ID, 0);
           foreach (UMProductDS.UMCategoryRow dr in categorys.Rows)
           {

               string cid = dr["CategoryID"].ToString();
               if (dr["ucvisb"].ToString() != "N")
               {
                   PropertiesAdd(cid);
               }
           }

           UMProductDS.UMPropertyDataTable table = UMPropertyBLL.Instance.GetProperties(SuNingSOPSetting.UNION_MALL_ID,false);
           foreach (UMProductDS.UMPropertyRow dr in table.Rows)
           {

               string cid = dr["CategoryID"].ToString();
               string pid = dr["PropertyID"].ToString();
           }

       }

       /// <summary>
       /// Loads the item parameters of one category and keeps only those whose template description
       /// equals the fixed default-template text. Each kept parameter is stored as a property, and
       /// each of its options is stored as a property value under the same cid and parID. Pages
       /// after the first are fetched in the loop at the bottom with the same handling.
       /// </summary>
       private void PropertiesAdd(string cid)
       {
           String appMethod = "suning.custom.itemparameters.query";
           String pageparms = "{\"sn_request\": {\"sn_body\": {\"itemParameters\": {\"pageNo\": \"1\",\"pageSize\": \"10\",\"categoryCode\": \"" + cid + "\"}}}}";
           SuNingSOPApics.HttpUtil Checkprovideritem = new SuNingSOPApics.HttpUtil();
           string queryresult = Checkprovideritem.invokeApi(appMethod, pageparms);
           // This is a plain substring test on the raw reply, done before parsing. An
           // invalid-category reply therefore returns here and is never parsed for a sn_body.
           if(queryresult.Contains("biz.custom.item.invalid-biz:categoryCode"))
               return ;
               
           //部分参数返回值: 其他参数返回值可参考接口文档

           var checkprovideritem_obj = JObject.Parse(queryresult);
           var sn_responseContent_obj = (JObject)(checkprovideritem_obj["sn_responseContent"]);

           JObject sn_head = (JObject)sn_responseContent_obj["sn_head"];
           JObject sn_body = (JObject)sn_responseContent_obj["sn_body"];
           int PageTota = 0;
           // pageTotal comes from the head of page 1; a value of 1 or less leaves the loop over
           // later pages empty.
           PageTota = Convert.ToInt32(Tools.Instance.Analysis(sn_head["pageTotal"].ToString()));
           JArray itemParameters = (JArray)sn_body["itemParameters"];
           for (int i = 0; i < itemParameters.Count; i++)
           {
               string parCode = Tools.Instance.Analysis(itemParameters[i]["paraTemplateDesc"].ToString());
               // The template description must match exactly. Parameters from other templates on
               // the same page are skipped, so a category may end up with no stored properties at
               // all.
               if (parCode == "商品缺省参数模板")
               {
                   string parID = Tools.Instance.Analysis(itemParameters[i]["parCode"].ToString());
                   string parName = Tools.Instance.Analysis(itemParameters[i]["parName"].ToString());
                   int parType;
                   // Only the literal "X" marks the parameter as mandatory; empty or any other
                   // value means optional.
                   bool ismust = Tools.Instance.Analysis(itemParameters[i]["isMust"].ToString()) == "X" ? true : false;
                   // API types "1" and "2" are stored unchanged, and every other value, including
                   // "3" and empty, is stored as type 4. Example: parType "3" is saved as 4.
                   if (Tools.Instance.Analysis(itemParameters[i]["parType"].ToString()) == "1")
                       parType = 1;
                   else if (Tools.Instance.Analysis(itemParameters[i]["parType"].ToString()) == "2")
                       parType = 2;
                   else
                       parType = 4;

                   // The property row is written before its option values, which are stored under
                   // the same cid and parID.
                   UMPropertyBLL.Instance.InsertProperty(SuNingSOPSetting.UNION_MALL_ID, cid, parID, parName, "", ismust, false, false, parType, false, 0, ""); 

          //07             属性参数必填标识, X 表示 必填 如果为空，表示选填
      //08             属性类型; 1 表示文本框 2 表示单选框 3 表示多选框

                   JArray parOption = (JArray)itemParameters[i]["parOption"];
                   // A parameter with no parOption array stores the property alone, with no
                   // values.
                   if (parOption != null)
                       for (int j = 0; j < parOption.Count; j++)
                       {
                           string parOptionCode = Tools.Instance.Analysis(parOption[j]["parOptionCode"].ToString());
                           string parOptionDesciption = Tools.Instance.Analysis(parOption[j]["parOptionDesc"].ToString());

                           UMPropertyBLL.Instance.InsertPropValue(SuNingSOPSetting.UNION_MALL_ID, cid, parID, parOptionCode, parOptionDesciption, "", false, "N", 0, 0); 
                       }

               }
           }
           // Pages 2 to pageTotal repeat the page-1 handling for the same category. They have no
           // invalid-category check of their own, since page 1 has already passed it.
           for (int pageid = 2; pageid <= PageTota; pageid++)
           {
               pageparms = "{\"sn_request\": {\"sn_body\": {\"itemParameters\": {\"pageNo\": \"" + pageid.ToString() + "\",\"pageSize\": \"10\",\"categoryCode\": \"" + cid + "\"}}}}";
               Checkprovideritem = new SuNingSOPApics.HttpUtil();
               queryresult = Checkprovideritem.invokeApi(appMethod, pageparms);
               checkprovideritem_obj = JObject.Parse(queryresult);
               sn_responseContent_obj = (JObject)(checkprovideritem_obj["sn_responseContent"]);

               sn_head = (JObject)sn_responseContent_obj["sn_head"];
               sn_body = (JObject)sn_responseContent_obj["sn_body"];
               itemParameters = (JArray)sn_body["itemParameters"];
               for (int i = 0; i < itemParameters.Count; i++)
               {
                   string parCode = Tools.Instance.Analysis(itemParameters[i]["paraTemplateDesc"].ToString());
                   if (parCode == "商品缺省参数模板")
                   {
                       string parID = Tools.Instance.Analysis(itemParameters[i]["parCode"].ToString());
                       string parName = Tools.Instance.Analysis(itemParameters[i]["parName"].ToString());
                       int parType;
                       // The same mandatory and type mapping as on page 1 applies, so a property
                       // gets the same flags whichever page it arrives on.
                       bool ismust = Tools.Instance.Analysis(itemParameters[i]["isMust"].ToString()) == "X" ? true : false;
                       //49         parType; 1 表示文本框 2 表示单选框 3 表示多选框
                       if (Tools.Instance.Analysis(itemParameters[i]["parType"].ToString()) == "1")
                           parType = 1;
                       else if (Tools.Instance.Analysis(itemParameters[i]["parType"].ToString()) == "2")
                           parType = 2;
                       else
                           parType = 4;

                       UMPropertyBLL.Instance.InsertProperty(SuNingSOPSetting.UNION_MALL_ID, cid, parID, parName, "", ismust, false, false, parType, false, 0, "");

                       JArray parOption = (JArray)itemParameters[i]["parOption"];
                       if (parOption != null)
                           for (int j = 0; j < parOption.Count; j++)
                           {
                               string parOptionCode = Tools.Instance.Analysis(parOption[j]["parOptionCode"].ToString());
                               string parOptionDesciption = Tools.Instance.Analysis(parOption[j]["parOptionDesc"].ToString());

                               UMPropertyBLL.Instance.InsertPropValue(SuNingSOPSetting.UNION_MALL_ID, cid, parID, parOptionCode, parOptionDesciption, "", false, "N", 0, 0); 

                           }

                   }
               }
           }

       }

    
        #endregion

        #region  下载商品编码

         
        /// <summary>
        /// Fetches one product's detail and records each child item as a SKU link with status "0"
        /// under the given product code. If the raw reply lacks the text itemDetail, the method
        /// returns without recording anything.
        /// </summary>
        private void DownLoadSKUbyWareid(string wareid)
       {


           String appMethod = "suning.custom.itemdetail.query";
           String pageparms = "{\"sn_request\": {\"sn_body\": {\"itemDetail\": {\"productCode\": \"" + wareid + "\"}}}} ";
           SuNingSOPApics.HttpUtil Checkprovideritem = new SuNingSOPApics.HttpUtil();
           string queryresult = Checkprovideritem.invokeApi(appMethod, pageparms);

         
           // The text check runs before parsing, so a reply without itemDetail never reaches the
           // casts below.
           if (!queryresult.Contains("itemDetail"))
               return;
           //部分参数返回值: 其他参数返回值可参考接口文档

           var checkprovideritem_obj = JObject.Parse(queryresult);
           var sn_responseContent_obj = (JObject)(checkprovideritem_obj["sn_responseContent"]);

           JObject sn_head = (JObject)sn_responseContent_obj["sn_head"];
           JObject sn_body = (JObject)sn_responseContent_obj["sn_body"];

           JObject itemDetail = (JObject)sn_body["itemDetail"];

           // childItem is iterated directly, so the detail must contain that array.
           JArray childItem = (JArray)itemDetail["childItem"];

           for (int i = 0; i < childItem.Count; i++)
           {
               string skun = Tools.Instance.Analysis(childItem[i]["itemCode"].ToString());
               string skunID = Tools.Instance.Analysis(childItem[i]["productCode"].ToString());
               string barcode = Tools.Instance.Analysis(childItem[i]["barcode"].ToString());
               // A 12-character barcode gets "001" inserted after its eighth character, which
               // makes it 15 characters. Example: "AAAAAAAA1234" becomes "AAAAAAAA0011234".
               if (barcode.Length == 12)
                   barcode = barcode.Substring(0, 8)+"001"+barcode.Substring(8, 4);

               // The barcode replaces the item code only when the item code is not 15 characters
               // long and the barcode is. Fifteen characters is the SKU length the rest of this
               // class relies on, for example in UpdateOnhand and Downloadskuns.
               if(skun.Length!=15 && barcode.Length==15)
               skun=barcode;
               // Status "0" is the same value Downloadskuns passes for items that are on sale, and
               // the product code passed in becomes the parent id.
               UMProductBLL.Instance.GetSku(SuNingSOPSetting.UNION_MALL_ID, skun, skunID, "0", wareid);
               
           }

       }

        /// <summary>
        /// Reads every ukusku stored under site "suningsop1" that does not already appear as a
        /// ukusty under site "suningsop". Each one is then fetched through DownLoadSKUbyWareid in
        /// turn, so each row costs one API call.
        /// </summary>
        private void DownLoadSKU()
        {
            DataTable dt = Tiger.Common.DBClient.GetDBData("select ukusku from unskun where uksite = 'suningsop1' and ukusku not in(select ukusty from unskun where uksite = 'suningsop' )").Tables[0];

            foreach (DataRow dr in dt.Rows)
            {
                String skun = dr["ukusku"].ToString();
                DownLoadSKUbyWareid(skun);
            }
        }
        #endregion

        #region 更新库存
      


        /// <summary>
        /// 更新SKU库存
        /// </summary>
        /// <param name="SKUN"></param>
        private void UpdateSKUinvy(string SKUN)
        {
            // Loads every SKU of the style given by the first 11 characters, then pushes stock
            // only for the row whose SkunID equals the full id. The count logged below is that of
            // the whole style, not the single SKU.
            List<UmSkun> onhands = new List<UmSkun>();
                onhands = UMProductBLL.Instance.GetStyleWSInvy(SKUN.Substring(0, 11), SuNingSOPSetting.UNION_MALL_ID,2);
            Log("可更新库存数:" + onhands.Count.ToString());
            for (int i = 0; i < onhands.Count; i++)
            {
                // If no row matches the id, nothing is pushed and no failure is logged.
                if(onhands[i].SkunID==SKUN)
                UpdateSKUinvybySkuid(onhands[i]);
            }
        }


        /// <summary>
        /// 更新款式下所有SKU库存
        /// </summary>
        /// <param name="style"></param>
        private void UpdateStyleinvy(string style)
        {
            List<UmSkun> onhands = new List<UmSkun>();
            // UpdateOnhand already cuts the id to 11 characters, so this Substring leaves it
            // unchanged; it still needs at least 11 characters.
            onhands = UMProductBLL.Instance.GetStyleWSInvy(style.Substring(0, 11), SuNingSOPSetting.UNION_MALL_ID, 2);
            Log("可更新库存数:" + onhands.Count.ToString());
            for (int i = 0; i < onhands.Count; i++)
            {
                // Each SKU is pushed with its own API call, and a failure on one SKU does not stop
                // the rest.
                UpdateSKUinvybySkuid(onhands[i]);
            }
        }

        /// <summary>
        /// Sets the marketplace stock of one item to the local Onhand, then writes an inventory log
        /// row marked "Y" or "F". On failure it also mails an HTML report. The log row uses the
        /// local SkunID and TimeStamp, while the request uses the marketplace item id.
        /// </summary>
        private void UpdateSKUinvybySkuid(UmSkun onhand)
        {

            suning_api_sdk.BizRequest.CustomInventoryRequest.InventoryModifyRequest re = new suning_api_sdk.BizRequest.CustomInventoryRequest.InventoryModifyRequest();
            // productCode takes SkuItemID, the marketplace item id, not the local SkunID that
            // appears in the logs and mails.
            re.productCode = onhand.SkuItemID;
            re.destInvNum =onhand.Onhand.ToString();
            suning_api_sdk.BizResponse.CustomInventoryResponse.InventoryModifyResponse response =
                            SuNingSOPApics.Instance.Client.Execute<suning_api_sdk.BizResponse.CustomInventoryResponse.InventoryModifyResponse>(re);
            // The SDK call sits before the try block, so the catch below only covers reading the
            // reply, logging and mailing, not Execute itself.
            try
            {
                Log("更新库存返回:" + (response.result == null ? "N" : response.result.ToUpper()));
                // A null result counts as "N"; only "Y", in any letter case, is treated as
                // success.
                if ((response.result == null ? "N" : response.result.ToUpper()) == "Y")
                {
                    // Onhand is turned into text and parsed back with int.Parse, so the log stores
                    // it as an integer together with the SKU's TimeStamp.
                    UMProductBLL.Instance.SaveInvyLog(int.Parse(SuNingSOPSetting.UNION_MALL_CHANNEL), onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "Y", "");
                    Log("更新:" + onhand.SkunID + "成功,库存:" + onhand.Onhand);
                }
                else
                {
                    // On failure the error code is read from respError. If respError is null here,
                    // the exception is handled by the catch, which logs the row with an empty code
                    // instead.
                    UMProductBLL.Instance.SaveInvyLog(int.Parse(SuNingSOPSetting.UNION_MALL_CHANNEL), onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "F", response.respError.error_code);
                    Log("更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand, "F");
                    StringBuilder oBuilder = new StringBuilder();
                    oBuilder.AppendLine("<span>" + SuNingSOPSetting.UNION_MALL_ID + "更新库存出错:");
                    oBuilder.AppendLine("</br>");
                    oBuilder.AppendLine("错误信息:" + "更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand);
                    oBuilder.AppendLine("</br>");
                    oBuilder.AppendLine(response.respError.error_code);
                    oBuilder.AppendLine("</span>");


                    // The mall's mail roles "F", "T" and "C" are looked up and passed in that
                    // order; the subject names the mall and the body is the HTML built above.
                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "F"),
                   Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "C"),
                   "" + SuNingSOPSetting.UNION_MALL_ID + "更新库存出错", oBuilder.ToString());
                }
            }
            catch (Exception pe)
            {
                // Both response and respError are checked for null, so the failure log and mail
                // still go out, with an empty code if needed.
                string errorCode = (response == null || response.respError == null) ? "" : response.respError.error_code;
                UMProductBLL.Instance.SaveInvyLog(int.Parse(SuNingSOPSetting.UNION_MALL_CHANNEL), onhand.SkunID, onhand.TimeStamp, int.Parse(onhand.Onhand.ToString()), "F", errorCode);
                Log("更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand, "F");
                StringBuilder oBuilder = new StringBuilder();
                oBuilder.AppendLine("<span>" + SuNingSOPSetting.UNION_MALL_ID + "更新库存出错:");
                oBuilder.AppendLine("</br>");
                oBuilder.AppendLine("错误信息:" + "更新:" + onhand.SkunID + "失败,库存:" + onhand.Onhand);
                oBuilder.AppendLine("</br>");
                // The mail body in this branch carries the full exception text after the error
                // code.
                oBuilder.AppendLine(errorCode + pe.ToString());
                oBuilder.AppendLine("</span>");

                Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "F"),
                Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "T"),
                Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "C"),
                "" + SuNingSOPSetting.UNION_MALL_ID + "更新库存出错", oBuilder.ToString());
            }
        }
    
        #endregion

        #region 更新到价格

        /// <summary>
        /// Pushes the local price of every SKU in the style, one API call per SKU. Each price is
        /// formatted with two decimals. A failed SKU is mailed, and the loop then moves on to the
        /// next one.
        /// </summary>
        public void UpdatePricebystyle(string style)
        {
             

            List<UmSkun> onhands = new List<UmSkun>();
            onhands = UMProductBLL.Instance.GetStyleWSInvy(style.Substring(0, 11), SuNingSOPSetting.UNION_MALL_ID, 2);;
            Log("需更新价格数:" + onhands.Count.ToString());
        
            for (int i = 0; i < onhands.Count; i++)
            {

                suning_api_sdk.BizRequest.CustomPriceRequest.PriceUpdateRequest re = new suning_api_sdk.BizRequest.CustomPriceRequest.PriceUpdateRequest();
                re.productCode = onhands[i].SkuItemID;
                // The price is parsed as a decimal and formatted with "f2". Example: "129.5" is
                // sent as "129.50". A value that cannot be parsed throws before any request is
                // made for this SKU.
                re.price = decimal.Parse(onhands[i].Price).ToString("f2");
                suning_api_sdk.BizResponse.CustomPriceResponse.PriceUpdateResponse response =
                    SuNingSOPApics.Instance.Client.Execute<suning_api_sdk.BizResponse.CustomPriceResponse.PriceUpdateResponse>(re);
                // A null reply is retried: maxtimeout counts 1 to 11 and the loop breaks once it
                // passes 10. That allows 11 retries, so at most 12 calls in total for one SKU.
                int maxtimeout = 0;
                while (response == null)
                {
                    response =
                    SuNingSOPApics.Instance.Client.Execute<suning_api_sdk.BizResponse.CustomPriceResponse.PriceUpdateResponse>(re);
                    maxtimeout++;
                    if (maxtimeout > 10)
                        break;
                }
                // When every retry came back null, a mail reports the SKU and its price, and
                // continue skips the reply handling for this SKU.
                if (response == null)
                {
               
                        StringBuilder oBuilder1 = new StringBuilder();
                        oBuilder1.AppendLine("<span>" + SuNingSOPSetting.UNION_MALL_ID + "更新价格出错:");
                        oBuilder1.AppendLine("</br>");
                        oBuilder1.AppendLine("错误信息:" + "更新:" + onhands[i].SkunID + "失败,价格:" + onhands[i].Price);
                        oBuilder1.AppendLine("</br>");
                        oBuilder1.AppendLine("网络无法链接，尝试10次都报错");
                        oBuilder1.AppendLine("</span>");

                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "F"),
                     Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "T"),
                      Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "C"),
                     "" + SuNingSOPSetting.UNION_MALL_ID + "更新价格出错", oBuilder1.ToString());
                        continue;

                }

                Log("更新价格返回:" + (response.result == null ? "N" : response.result));

                try
                {
                    // Uses the same success rule as the stock push: a null result counts as "N",
                    // and only "Y" in any letter case passes.
                    if ((response.result == null ? "N" : response.result.ToUpper()) != "Y")
                    {
                        // A failed price push is only logged and mailed; unlike stock, no
                        // inventory log row is written.
                        Log("更新价格失败:" + response.respError.error_code, "F");

                        StringBuilder oBuilder = new StringBuilder();
                        oBuilder.AppendLine("<span>" + SuNingSOPSetting.UNION_MALL_ID + "更新价格出错:");
                        oBuilder.AppendLine("</br>");
                        oBuilder.AppendLine("错误信息:" + "更新:" + onhands[i].SkunID + "失败,价格:" + onhands[i].Price);
                        oBuilder.AppendLine("</br>");
                        oBuilder.AppendLine(response.respError.error_code);
                        oBuilder.AppendLine("</span>");


                        Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "F"),
                       Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "T"),
                        Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "C"),
                       "" + SuNingSOPSetting.UNION_MALL_ID + "更新价格出错", oBuilder.ToString());
                    }
                    else
                    {
                        Log(onhands[i].SkunID + "更新价格成功" + onhands[i].Price);
                    }
                   
                }
                catch (Exception pe)
                {
                    // The mail body joins respError's code and the exception text, and the same
                    // pair is then written to the failure log.
                    StringBuilder oBuilder = new StringBuilder();
                    oBuilder.AppendLine("<span>" + SuNingSOPSetting.UNION_MALL_ID + "更新价格出错:");
                    oBuilder.AppendLine("</br>");
                    oBuilder.AppendLine("错误信息:" + "更新:" + onhands[i].SkunID + "失败,价格:" + onhands[i].Price);
                    oBuilder.AppendLine("</br>");
                    oBuilder.AppendLine(response.respError.error_code + pe.ToString());
                    oBuilder.AppendLine("</span>");


                    Tiger.Common.SystemFunction.SendMail(Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "F"),
                   Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "T"),
                    Tools.Instance.GetEmailRole(SuNingSOPSetting.UNION_MALL_ID, "C"),
                   "" + SuNingSOPSetting.UNION_MALL_ID + "更新价格出错", oBuilder.ToString());
                         Log("更新价格失败:" +response.respError.error_code+ pe.ToString(), "F");

                }
            }

         }

        #endregion

        #region 统一下载商品编码
        /// <summary>
        /// Walks every page of items with status "2", 50 per page. For each child item with a
        /// 15-character code, it queries the sale record to decide whether to store the SKU as on
        /// sale ("0") or off sale ("1"). Each qualifying child costs one extra API call, so the run
        /// time grows with the number of SKUs.
        /// </summary>
        public void Downloadskuns()
        {
            

            Log("开始下载商品编码");


            String appMethod = "suning.custom.item.query";
            String pageparms = "{\"sn_request\": {\"sn_body\": {\"item\": {\"status\": \"2\",\"pageNo\":\"1\",\"pageSize\":\"50\"}}}}";
            SuNingSOPApics.HttpUtil Checkprovideritem = new SuNingSOPApics.HttpUtil();
            
            string queryresult = Checkprovideritem.invokeApi(appMethod, pageparms);
            var checkprovideritem_obj = JObject.Parse(queryresult);
            var sn_responseContent_obj = (JObject)checkprovideritem_obj["sn_responseContent"];

            // This object holds sn_head, not the body; only pageTotal is read from it.
            JObject sn_body = (JObject)sn_responseContent_obj["sn_head"];

            // pageTotal is parsed directly, so a missing or non-numeric value throws before any
            // page is processed.
            int PageTota = int.Parse(sn_body["pageTotal"].ToString());

            Log("page一共:" + PageTota.ToString());
            int page = 0;
            if (PageTota > 0)
            {
                // Page 1 is requested again inside the loop, because the first call only supplied
                // pageTotal. Example: with pageTotal 3, pages 1, 2 and 3 are requested here.
                for (int i = 0; i < PageTota; i++)
                {
                    page++;
                    // appMethod is reset at the top of each page because the per-SKU sale query
                    // below overwrites it.
                    appMethod = "suning.custom.item.query";
                    pageparms = "{\"sn_request\": {\"sn_body\": {\"item\": {\"status\": \"2\",\"pageNo\":\"" + page.ToString() +"\",\"pageSize\":\"50\"}}}}";
                    Log("第" + page.ToString() + "页");
                    // Each page gets up to five attempts. A failed call or parse is swallowed and
                    // retried, and the first success leaves the loop.
                    for (int retry = 0; retry < 5; retry++)
                    {
                        try
                        {
                            queryresult = Checkprovideritem.invokeApi(appMethod, pageparms);
                            //部分参数返回值: 其他参数返回值可参考接口文档
                            checkprovideritem_obj = JObject.Parse(queryresult);
                            sn_responseContent_obj = (JObject)checkprovideritem_obj["sn_responseContent"];
                            break;
                        }
                        catch
                        {

                        }
                    }
                    JObject sn_body1 = (JObject)sn_responseContent_obj["sn_body"];
                    JArray item = (JArray)sn_body1["item"];
                    foreach (JObject testjarray in item)                                   //此查询必须是(JObject)解析才可以获取value值
                    {
                        string productCode = Tools.Instance.Analysis(testjarray["productCode"].ToString());
                        JArray childItem = (JArray)testjarray["childItem"];
                        // Items without a childItem array are skipped entirely.
                        if (childItem == null)
                            continue;
                        foreach (JObject testjarray1 in childItem)
                        {

                            string skun = Tools.Instance.Analysis(testjarray1["itemCode"].ToString());
                            string skunID = Tools.Instance.Analysis(testjarray1["productCode"].ToString());
                            // Children with an empty item code or product code, or with an item
                            // code that is not exactly 15 characters, are not recorded.
                            if (string.IsNullOrEmpty(skun) || string.IsNullOrEmpty(skunID) || skun.Length != 15)
                                continue;

                            appMethod = "suning.custom.item.get";
                            pageparms = "{\"sn_request\": {\"sn_body\": {\"itemSale\": {\"productCode\": \"" + skunID + "\"}}}}";
                            // The sale query gets the same five-attempt rule as the page query.
                            for (int j = 0; j < 5; j++)
                            {
                                try
                                {
                                    queryresult = Checkprovideritem.invokeApi(appMethod, pageparms);
                                    checkprovideritem_obj = JObject.Parse(queryresult);
                                    sn_responseContent_obj = (JObject)checkprovideritem_obj["sn_responseContent"];
                                    break;
                                }
                                catch
                                {

                                }
                            }
                            sn_body1 = (JObject)sn_responseContent_obj["sn_body"];
                            if (sn_body1 != null)
                            {
                                // Only the first entry of the itemSale array is read, for both the
                                // status and the quantity.
                                string saleStatus = Tools.Instance.Analysis(((JObject)((JArray)sn_body1["itemSale"])[0])["saleStatus"].ToString());
                                int invQty = int.Parse(Tools.Instance.Analysis( ((JObject)((JArray)sn_body1["itemSale"])[0])["invQty"].ToString()));
                                
                                // A SKU is recorded as on sale only when saleStatus is "1" and
                                // invQty is above 0. Example: saleStatus "1" with invQty 0 is
                                // stored as "1", off sale.
                                if (saleStatus == "1" && invQty>0)
                                {
                                    UMProductBLL.Instance.GetSku(SuNingSOPSetting.UNION_MALL_ID, skun, skunID, "0", productCode);
                                    Log("录入在售商品编码:" + skun + "|" + skunID);
                                   
                                }
                                else
                                {
                                    // Every SKU that is not both on sale and in stock is still
                                    // recorded, with status "1", so the local table keeps a link
                                    // for it.
                                    UMProductBLL.Instance.GetSku(SuNingSOPSetting.UNION_MALL_ID, skun, skunID, "1", productCode);
                                    Log("录入下架商品编码:" + skun + "|" + skunID);
                                   
                                }
                            }
                            else
                            {
                                // A sale reply without sn_body also stores the SKU with status
                                // "1".
                                UMProductBLL.Instance.GetSku(SuNingSOPSetting.UNION_MALL_ID, skun, skunID, "1", productCode);
                                Log("录入下架商品编码:" + skun + "|" + skunID);
                                
                            }
                           
                        }
                    }
                }
            }
            Log("完成下载商品编码");
        }
        #endregion



        #region 更新款式
       

        /// <summary>
        /// Builds and submits a new item for one style from the five result sets of
        /// UnionMall_SN_GetNewStyleInfo. In order, these are the style header, colours, sizes, the
        /// sales rows per SKU, and the normal properties. If the reply contains applyCode, that
        /// code is passed to DownLoadSKUbyWareid to record the new child items.
        /// </summary>
        private void UpdateNewProduct(string styleid)
        {
            // The style id goes through QuoteSql before it is appended to the procedure call text.
            string SkuSql="UnionMall_SN_GetNewStyleInfo '"+QuoteSql(styleid)+"'";
            DataSet ds = Tiger.Common.DBClient.GetDBData(SkuSql);

            DataTable StyleDataTable = ds.Tables[0];
            DataTable ColorDataTable =ds.Tables[1];
            DataTable SizeDatatable = ds.Tables[2];
            DataTable SalesPropertyTable = ds.Tables[3];
            DataTable NormalPropertyTable=ds.Tables[4];

            String styleinfo = string.Empty;
            // Only the first row of the style table is read, so the procedure must return at least
            // one row there.
            string tstyle = StyleDataTable.Rows[0]["tstyle"].ToString();
            string tdcolor = StyleDataTable.Rows[0]["tdcolor"].ToString();
            string  TBRANDNAME =StyleDataTable.Rows[0]["tbrandname"].ToString();
            String tbstyle = tstyle + tdcolor;
            // The product name is the brand name, then the style name, then the first eight
            // characters of tstyle.
            string productname = TBRANDNAME + StyleDataTable.Rows[0]["vjstylename"].ToString() + tstyle.Substring(0, 8); ;
            string sellpoint = StyleDataTable.Rows[0]["vjstyledesc"].ToString();
            string categoryCode =StyleDataTable.Rows[0]["ucid"].ToString();
            string brandCode = StyleDataTable.Rows[0]["tbndcode"].ToString();
            string freightTemplateId = "376672c58ca64dd49487007c6763ef31";
            string afterSaleServiceDec = "本商家商品保证正品行货，严格按照国家三包政策提供售后服务，因质量问题或实物与描述不符产生的退换货服务运费由本店承担。";
            string saleSet = "1";
            // The normal-property parameters and the sales parameters are built as separate
            // fragments and end up in different places in the item.
            string Pars = GenProperty(NormalPropertyTable);
            string html = UnionMallBll.UMProductBLL.GetHtmlDesc("SUNING", tstyle, "", "", true); ;
            bool Exists=false;
        // CheckHtml runs a second time only when the first pass set Exists, which happens when an
        // upload reply had no picUrl. There is no third pass.
        html=CheckHtml(html,ref Exists);
        if (Exists)
            html = CheckHtml(html, ref Exists);
            // The description HTML is sent as Base64 of its UTF-8 bytes, so quotes and line breaks
            // in it cannot break the hand-built JSON.
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(html);
            string introduction = Convert.ToBase64String(buffer);

            string SalesProperty = GenSalesProperty(categoryCode,ColorDataTable, SizeDatatable, SalesPropertyTable);

            // Each fragment ends with a comma. The childItem fragment appended last has none, so
            // it closes the item object.
            string temp = "\"productName\": \"" + productname + "\",";
            styleinfo += temp;
            temp = "\"categoryCode\": \"" + categoryCode + "\",";
            styleinfo += temp;
            temp = "\"brandCode\": \"" + brandCode + "\",";
            styleinfo += temp;
            temp = "\"freightTemplateId\": \"" + freightTemplateId + "\",";
            styleinfo += temp;
            temp = "\"sellPoint\": \"" + sellpoint + "\",";
            styleinfo += temp;
            temp = "\"packingList\": [{\"packingListName\": \"件\",\"packingListQty\": \"1\"}],";
            styleinfo += temp;
            temp = "\"afterSaleServiceDec\": \"" + afterSaleServiceDec + "\",";
            styleinfo += temp;
            temp = "\"saleSet\": \"" + saleSet + "\",";
            styleinfo += temp;
            temp = "\"introduction\": \"" + introduction + "\",";
            styleinfo += temp;
            temp = "\"pars\": ["+Pars+"],";
            styleinfo += temp;

            styleinfo += SalesProperty;


            String appMethod = "suning.custom.item.add";
            
            String pageparms = "{\"sn_request\": { \"sn_body\": {\"item\": { " + styleinfo + "}}}}";
            SuNingSOPApics.HttpUtil Checkprovideritem = new SuNingSOPApics.HttpUtil();

            string queryresult = Checkprovideritem.invokeApi(appMethod, pageparms);

            // Success is detected by the text applyCode appearing in the raw reply; any other
            // reply is dropped without a log.
            if (queryresult.Contains("applyCode"))
            {
                var checkprovideritem_obj = JObject.Parse(queryresult);
                var sn_responseContent_obj = (JObject)(checkprovideritem_obj["sn_responseContent"]);
                JObject sn_body = (JObject)sn_responseContent_obj["sn_body"];
                    sn_body=(JObject)sn_body["item"];
                string applyCode= Tools.Instance.Analysis(sn_body["applyCode"].ToString());

                DownLoadSKUbyWareid(applyCode);
            }

            
        }

        /// <summary>
        /// Turns each normal-property row into a parCode/parValue object, where the value is prtncd
        /// except when prtncd is "4", in which case it is proptn. Objects are joined with commas
        /// and the last comma is cut off. Example: rows (A, "1") and (B, "4", proptn "x") give
        /// {"parCode": "A","parValue": "1"},{"parCode": "B","parValue": "x"}.
        /// </summary>
        private string GenProperty(DataTable property)
        {
            String des = string.Empty;
            foreach(DataRow dr in property.Rows)
            {
                  string proid= dr["propcd"].ToString();
                  string type = dr["prtncd"].ToString();
                  if (type =="4"){
                  type = dr["proptn"].ToString();
                  }

       string temp = "{\"parCode\": \"" + proid + "\",\"parValue\": \"" + type + "\"},";
       des = des + temp;
            }
            des = des.Substring(0, des.Length - 1);

            return  des;
        }

        /// <summary>
        /// 查询款式属性信息
        /// </summary>
        /// <param name="cid" ></param>
        /// <param name="colorIDs"></param>
        /// <param name="sizeIDs"></param>
        /// <param name="selectcolorid"></param>
        /// <param name="selectsizeid"></param>
        /// <param name="fillcolorid"></param>
        /// <param name="fillsizeid"></param>
        private void GetsalesProperties(string cid, ref List<KeyValuePair<String, String>> colorIDs, ref List<KeyValuePair<String, String>> sizeIDs, ref string selectcolorid, ref string selectsizeid, ref string fillcolorid, ref string fillsizeid)
        {

            // The ref outputs are reset first, so values held by the caller never mix with this
            // category's. Only parameters from the general template are considered, and matching
            // is done on the characters 色 (colour) and 尺 (size) in the parameter name.
            colorIDs = new List<KeyValuePair<string, string>>();
            sizeIDs = new List<KeyValuePair<string, string>>();
            selectcolorid = string.Empty;
            fillcolorid = string.Empty;
            selectsizeid = string.Empty;
            fillsizeid = string.Empty;

            String appMethod = "suning.custom.itemparameters.query";
            String pageparms = "{\"sn_request\": {\"sn_body\": {\"itemParameters\": {\"pageNo\": \"1\",\"pageSize\": \"10\",\"categoryCode\": \"" + cid + "\"}}}}";
            SuNingSOPApics.HttpUtil Checkprovideritem = new SuNingSOPApics.HttpUtil();
            string queryresult = Checkprovideritem.invokeApi(appMethod, pageparms);


            //部分参数返回值: 其他参数返回值可参考接口文档

            var checkprovideritem_obj = JObject.Parse(queryresult);
            var sn_responseContent_obj = (JObject)(checkprovideritem_obj["sn_responseContent"]);

            JObject sn_head = (JObject)sn_responseContent_obj["sn_head"];
            JObject sn_body = (JObject)sn_responseContent_obj["sn_body"];
            int PageTota = 0;
            // Page 1 supplies pageTotal; the loop further down applies the same matching to pages
            // 2 to pageTotal.
            PageTota = Convert.ToInt32(Tools.Instance.Analysis(sn_head["pageTotal"].ToString()));
            JArray itemParameters = (JArray)sn_body["itemParameters"];
            // Matching "通用参数模板" parameters on page 1 and on pages 2..pageTotal fill the colour
            // and size outputs below.
            for (int i = 0; i < itemParameters.Count; i++)
            {
                string parCode = Tools.Instance.Analysis(itemParameters[i]["paraTemplateDesc"].ToString());
                if (parCode == "通用参数模板")
                {
                    string parID = Tools.Instance.Analysis(itemParameters[i]["parCode"].ToString());
                    string parName = Tools.Instance.Analysis(itemParameters[i]["parName"].ToString());
                    //37         parCode; 参数模板编号 苏宁统一分配一个唯一值给到参数模板，同时一个参数模板可以挂靠多个品类；一类商品如果挂靠多个参数模板，则以下返回值取第一个
            //38         paraTemplateDesc;参数模板描述
            //39         parCode; 属性参数编码
            //40         parName; 属性参数名称
            //41         parOption; 属性参数值，指下拉参数值 indexCode;167工厂型号 checkType 0  参数域特征值: 0-文本框 1-单选 2-复选 3-下拉 如果该值不传或者为空、null,则按文本框处理，其他 值按上述域特征值的定义值进行返回；例如确定为复选，则返回2
            //42         indexCode;索引属性 是 0 正常属性 1 销售属性 3 关键属性

                    string parType = Tools.Instance.Analysis(itemParameters[i]["parType"].ToString());
                    JArray parOption = (JArray)itemParameters[i]["parOption"];
                    // parType "2" supplies both the option list and the select id. parType "3"
                    // supplies only the id under which the free text for colour or size is sent.
                    if (parType == "2")
                    {
                        // Colour is tested before size, so a name that contains both characters
                        // counts only as colour.
                        if (parName.Contains("色"))
                        {
                            selectcolorid = parID;
                            if (parOption != null)
                                for (int j = 0; j < parOption.Count; j++)
                                {
                                    string parOptionCode = Tools.Instance.Analysis(parOption[j]["parOptionCode"].ToString());
                                    string parOptionDesc = Tools.Instance.Analysis(parOption[j]["parOptionDesc"].ToString());
                                    colorIDs.Add(new KeyValuePair<string, string>(parOptionCode, parOptionDesc));
                                }
                        }
                        else if (parName.Contains("尺"))
                        {
                            selectsizeid = parID;
                            if (parOption != null)
                                for (int j = 0; j < parOption.Count; j++)
                                {
                                    string parOptionCode = Tools.Instance.Analysis(parOption[j]["parOptionCode"].ToString());
                                    string parOptionDesc = Tools.Instance.Analysis(parOption[j]["parOptionDesc"].ToString());
                                    sizeIDs.Add(new KeyValuePair<string, string>(parOptionCode, parOptionDesc));
                                }
                        }
                    }
                    else if (parType == "3")
                    {
                        if (parName.Contains("色"))
                            fillcolorid = parID;
                        else if (parName.Contains("尺"))
                            fillsizeid = parID;
                    }
                }
            }
            // Later pages keep adding to the same lists. A later match overwrites a select or fill
            // id found earlier, so the last match wins.
            for (int pageid = 2; pageid <= PageTota; pageid++)
            {
                pageparms = "{\"sn_request\": {\"sn_body\": {\"itemParameters\": {\"pageNo\": \"" + pageid.ToString() + "\",\"pageSize\": \"10\",\"categoryCode\": \"" + cid + "\"}}}}";
         
                Checkprovideritem = new SuNingSOPApics.HttpUtil();
                queryresult = Checkprovideritem.invokeApi(appMethod, pageparms);

                checkprovideritem_obj = JObject.Parse(queryresult);
                sn_responseContent_obj = (JObject)(checkprovideritem_obj["sn_responseContent"]);

                sn_head = (JObject)sn_responseContent_obj["sn_head"];
                sn_body = (JObject)sn_responseContent_obj["sn_body"];
                itemParameters = (JArray)sn_body["itemParameters"];
                for (int i = 0; i < itemParameters.Count; i++)
                {
                    string parCode = Tools.Instance.Analysis(itemParameters[i]["paraTemplateDesc"].ToString());
                    if (parCode == "通用参数模板")
                    {
                        string parID = Tools.Instance.Analysis(itemParameters[i]["parCode"].ToString());
                        string parName = Tools.Instance.Analysis(itemParameters[i]["parName"].ToString());
                        string parType = Tools.Instance.Analysis(itemParameters[i]["parType"].ToString());
                        //37         parCode; 参数模板编号 苏宁统一分配一个唯一值给到参数模板，同时一个参数模板可以挂靠多个品类；一类商品如果挂靠多个参数模板，则以下返回值取第一个
                        //38         paraTemplateDesc;参数模板描述
                        //39         parCode; 属性参数编码
                        //40         parName; 属性参数名称
                        //41         parOption; 属性参数值，指下拉参数值 indexCode;167工厂型号 checkType 0  参数域特征值: 0-文本框 1-单选 2-复选 3-下拉 如果该值不传或者为空、null,则按文本框处理，其他 值按上述域特征值的定义值进行返回；例如确定为复选，则返回2
                        //42         indexCode;索引属性 是 0 正常属性 1 销售属性 3 关键属性

                        if (parType=="2")
                        {
                            JArray parOption =(JArray)  itemParameters[i]["parOption"];
                            if (parName.Contains("色"))
                            {
                                selectcolorid = parID;
                                if (parOption != null)
                                    for (int j = 0; j < parOption.Count; j++)
                                    {
                                        string parOptionCode = Tools.Instance.Analysis(parOption[j]["parOptionCode"].ToString());
                                        string parOptionDesciption = Tools.Instance.Analysis(parOption[j]["parOptionDesc"].ToString());

                                        colorIDs.Add(new KeyValuePair<string, string>(parOptionCode, parOptionDesciption));
                              
                                    }
                            }
                            else if (parName.Contains("尺"))
                            {
                                selectsizeid = parID;
                                if (parOption != null)
                                    for (int j = 0; j < parOption.Count; j++)
                                    {
                                        string parOptionCode = Tools.Instance.Analysis(parOption[j]["parOptionCode"].ToString());
                                        string parOptionDesciption = Tools.Instance.Analysis(parOption[j]["parOptionDesc"].ToString());

                                        sizeIDs.Add(new KeyValuePair<string, string>(parOptionCode, parOptionDesciption));

                                    }
                            }
                        }
                        else if (parType == "3")
                        {
                            JArray parOption = (JArray)itemParameters[i]["parOption"];
                            if (parName.Contains("色"))
                            {
                                fillcolorid = parID;
                            }
                            else if (parName.Contains("尺"))
                            {
                                fillsizeid = parID;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 拼装SKU信息
        /// </summary>
        /// <param name="ucid"></param>
        /// <param name="_colrdt"></param>
        /// <param name="_sizedt"></param>
        /// <param name="_invydt"></param>
        /// <returns></returns>
        private string GenSalesProperty(string ucid, DataTable _colrdt, DataTable _sizedt, DataTable _invydt)
        {
            String des = string.Empty;
            // Builds the childItem array: one object per sales row with code, barcode, price,
            // stock, alert level, image URLs and colour and size parameters. First it maps each
            // local colour and size to a distinct marketplace option code taken from
            // GetsalesProperties. It then turns each SKU row into JSON, using those mappings and
            // the photos of its colour.
            List<KeyValuePair<String, String>> colorIDs = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<String, String>> sizeIDs = new List<KeyValuePair<string, string>>();
            string selectcolorid = string.Empty; ;
            string selectsizeid = string.Empty; ;
            string fillcolorid = string.Empty; ;
            string fillsizeid = string.Empty; ;
            GetsalesProperties(ucid, ref colorIDs, ref sizeIDs, ref selectcolorid, ref selectsizeid, ref fillcolorid, ref fillsizeid);

            List<KeyValuePair<String, String>> colorValIDs = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<String, String>> sizeValIDs = new List<KeyValuePair<string, string>>();

            // Each local colour first takes the first option whose description contains the
            // colour's short name and that no other colour has taken yet. If nothing matches, it
            // takes the first option still free. Example: with options (10, "dark red") and (11,
            // "navy blue") and local colours C1 "blue" and C2 "green", C1 takes 11 by text and C2
            // takes 10 as the first free option.
            foreach(DataRow dr in _colrdt.Rows)
            {
                string crcode = dr["tcolor"].ToString();
                string clrvalue = dr["tcsname"].ToString();

                KeyValuePair<String, String> curKey = new KeyValuePair<string, string>();
                foreach (KeyValuePair<String, String> colorID in colorIDs)
                {
                    if (colorID.Value.Contains(clrvalue))
                    {
                        curKey = colorValIDs.Find(p =>
                        {
                            return p.Value == colorID.Key;
                        });
                        // KeyValuePair is a struct, so Find returns the default with a null Key
                        // when nothing matches. A null Key therefore means the option is still
                        // free.
                        if (curKey.Key == null)
                        {
                            colorValIDs.Add(new KeyValuePair<string, string>(crcode, colorID.Key));
                            break;
                        }
                    }
                }


                curKey= colorValIDs.Find(p =>
                  {
                      return p.Key == crcode;
                  });
                // The fallback runs only when the text match gave this colour no option. If every
                // option is already taken, the colour stays unmapped and its SKUs carry no colour
                // parameters.
                if (curKey.Key == null)
                    foreach (KeyValuePair<String, String> colorID in colorIDs)
                    {
                        curKey = colorValIDs.Find(p =>
                        {
                            return p.Value == colorID.Key;
                        });
                        if (curKey.Key == null)
                        {
                            colorValIDs.Add(new KeyValuePair<string, string>(crcode, colorID.Key));
                            break;
                        }
                    }

            }

      
            // Sizes match by prefix: the trimmed local size code must equal the start of the
            // option description. Example: code "L" matches "L(175/92A)" but not "XL". An empty
            // code matches the first free option.
            foreach (DataRow dr in _sizedt.Rows)
            {
                string crcode = dr["tsize"].ToString();
                string clrvalue = dr["tsizecode"].ToString();
                int clrlength = clrvalue.Trim().Length;


                KeyValuePair<String, String> curKey = new KeyValuePair<string, string>();
                foreach (KeyValuePair<String, String> sizeID in sizeIDs)
                {
            

                    // Descriptions shorter than the code are skipped, so Substring never reads
                    // past their end.
                    if (sizeID.Value.Length < clrlength)
                        continue;

                    if (sizeID.Value.Substring(0, clrlength) == clrvalue.Trim())
                    {
                        curKey = sizeValIDs.Find(p =>
                        {
                            return p.Value == sizeID.Key;
                        });
                        if (curKey.Key==null){
                            sizeValIDs.Add(new KeyValuePair<string, string>(crcode, sizeID.Key));
                            break;
                        }
                    }
                }

                 // The same first-free fallback as for colours applies when no prefix matched.
                 curKey = sizeValIDs.Find(p =>{return p.Key == crcode;});
                if (curKey.Key == null)
                    foreach (KeyValuePair<String, String> sizeID in sizeIDs)
                    {
                        curKey = sizeValIDs.Find(p =>
                        {
                            return p.Value == sizeID.Key;
                        });

                        if (curKey.Key == null)
                        {
                            sizeValIDs.Add(new KeyValuePair<string, string>(crcode, sizeID.Key));
                            break;
                        }

                    }
               
            }

            // photoTable collects image rows across all SKUs in this call, so each colour's photos
            // are looked up and uploaded once rather than once per SKU.
            DataTable photoTable = new DataTable();
           
            foreach (DataRow dr in _invydt.Rows)
            {
                
            string skucode = dr["tsku"].ToString();
            // The style is the first 11 characters of the SKU code, which is also the photo folder
            // name passed to genPhotofolderbyColor.
            string styleid = skucode.Substring(0, 11);
            string price= Convert.ToDecimal(dr["npric"]).ToString("f2");
            string skuqty =dr["invy"].ToString();
            string colorcode = dr["skucolor"].ToString();
            string sizecode = dr["skusize"].ToString();

          string skun= string.Empty;
          string skuattrName = string.Empty;
           string  skuattrVid = string.Empty;
          string otherurls = string.Empty;

           skun = "\"itemCode\": \"" + skucode + "\",";
           // The SKU code is sent as both itemCode and barcode.
           string barcode = "\"barcode\": \"" + skucode + "\",";
           string thionhaiprice = "\"price\": \"" + price + "\",";
           string thionhaistock=  "\"invQty\": \"" + skuqty + "\",";
           // Every SKU gets the same alertQty of 2.
           string thionhaiwarn="\"alertQty\":\"2\",";


           // The colour code is put into a DataTable filter expression, so a quote inside it would
           // break the filter syntax.
           DataRow[] rt = _colrdt.Select("tcolor ='" + colorcode + "'");
           if (rt.Length != 0)
           {
               // The colour's tcsnam column becomes the free-text colour value sent under
               // fillcolorid.
               skuattrVid = rt[0]["tcsnam"].ToString();
               // When the table is still empty, this colour's photos are loaded at once and the
               // Select below finds them. When it already holds other colours, a miss goes to the
               // else branch, which loads this colour and selects again.
               if (photoTable.Rows.Count == 0)
                   photoTable.Merge(genPhotofolderbyColor(colorcode,styleid));

               DataRow[] rtJPG = photoTable.Select("colrid ='" + colorcode + "'");
               if (rtJPG.Length != 0)
               {
                   int imgid = 1;
                   foreach (DataRow dr1 in rtJPG)
                   {
                       // Keys are numbered img1Url, img2Url and so on in row order. Each one ends
                       // with a comma because the pars array always follows.
                       otherurls = otherurls + "\"img" + imgid.ToString() + "Url\": \"" + dr1["imageurl"].ToString() + "\",";
                       imgid++;
                   }
               }
               else {
                   photoTable.Merge(genPhotofolderbyColor(colorcode, styleid));

                   rtJPG = photoTable.Select("colrid ='" + colorcode + "'");
                   if (rtJPG.Length != 0)
                   {
                       int imgid = 1;
                       foreach (DataRow dr1 in rtJPG)
                       {
                           otherurls = otherurls + "\"img" + imgid.ToString() + "Url\": \"" + dr1["imageurl"].ToString() + "\",";
                           imgid++;
                       }
                   }
               }
           }
            
            rt = _sizedt.Select("tsize ='" + sizecode + "'");
           if (rt.Length != 0)
               skuattrName = rt[0]["tsizedesc"].ToString();
           

            string pars="";
           // Colour adds two parameters: the mapped option code under the select id and the colour
           // text under the fill id. They are added only when the colour got a mapping above, and
           // the same rule applies to size.
           KeyValuePair<String, String> colorinfo = colorValIDs.Find(p =>
           {
               return p.Key == colorcode;
           });
           if (colorinfo.Key != null)
           {
               string temp = "{\"parCode\": \"" + selectcolorid + "\",\"parValue\": \"" + colorinfo.Value + "\"},";
               pars += temp;

               temp = "{\"parCode\": \"" + fillcolorid + "\",\"parValue\": \"" + skuattrVid + "\"},";
               pars += temp;
           }

           KeyValuePair<String, String> sizeinfo = sizeValIDs.Find(p =>{return p.Key == sizecode;});
            if (sizeinfo.Key != null)
            {
                string temp = "{\"parCode\": \"" + selectsizeid + "\",\"parValue\": \"" + sizeinfo.Value + "\"},";
                pars += temp;
                // The size free-text object has no trailing comma because it is always last. If no
                // size is mapped, the colour block's trailing comma is trimmed before the array is built.
                temp = "{\"parCode\": \"" + fillsizeid + "\",\"parValue\": \"" + skuattrName + "\"}";
                pars += temp;
            }
   
            // If neither colour nor size was mapped, pars becomes an empty array.
            pars = pars.TrimEnd(',');
            pars = "\"pars\": ["+pars+"]";


            String sku = string.Empty;
                 // Each SKU object ends with a comma; the last one is cut off after the loop.
                 sku = "{"+skun + barcode +thionhaiprice + thionhaistock + thionhaiwarn+otherurls + pars+"},";
            des = des + sku;
            }
            
            // Cuts the trailing comma after the last SKU object, which assumes the sales table
            // returned at least one row.
            des = des.Substring(0, des.Length - 1);
            des = "\"childItem\": [" + des + "]";
            return des;
        }
        /// <summary>
        /// Collects up to five images for one colour from the style's photo folder, matching file
        /// names of the form colour_*_0800_0800_B2C.jpg, and returns rows of (colrid, imageurl). A
        /// file reuses the cached URL from getImagesrc when there is one. Otherwise the file is
        /// uploaded as Base64, and the picUrl that comes back is cached with updateUploadIamge. If
        /// the folder does not exist, an empty table with both columns is returned.
        /// </summary>
        public DataTable genPhotofolderbyColor(string CurColor,string style)
        {
        
            SuNingSOPApics.HttpUtil gethttp = new SuNingSOPApics.HttpUtil();

            string appMethod = "suning.custom.npic.add";
            DataTable re = new DataTable();
            DataColumn[] dcs = new DataColumn[2];
            dcs[0] = new DataColumn("colrid", typeof(string));
            dcs[1] = new DataColumn("imageurl", typeof(string));
         
            re.Columns.AddRange(dcs);

            // Photos are read from a fixed share root, and the style code is appended as the
            // folder name.
            string filepath1 = @"\\photos.example\productphoto\";

            string selectphotos = filepath1 + style;
            string imgstring = CurColor + "_*_0800_0800_B2C.jpg";
            if (Directory.Exists(selectphotos))
            {
                int curImgindex = 1;
                String[] files = Directory.GetFiles(selectphotos, imgstring);
                foreach (String file in files)
                {
                    FileInfo fi = new FileInfo(file);
                    string picurl = string.Empty;
                    // Files larger than 500000 bytes are skipped and do not count towards the
                    // five.
                    if (fi.Length > 500000)
                        continue;
                    // The file path is registered in the image table before the lookup. An empty
                    // lookup result means no marketplace URL is stored yet.
                    insertUploadIamge(file);
                    string gethttpresult = getImagesrc(file);
                    if (gethttpresult != ""   )
                    {
                        picurl = gethttpresult;
                    }
                #region 开始上传文件 netholeapichk
                    if (picurl =="")
	      {
              byte[] allbyte = GetBytesByImagePath(file);
                string content = Convert.ToBase64String(allbyte);
                string pageparms1 = "{\"sn_request\": {\"sn_body\": {\"addNPic\": {\"picContent\": \""+content+"\" }}}}";

                    string gethttpresult1 = gethttp.invokeApi(appMethod, pageparms1);
                    // The reply is parsed only when it contains the text picUrl. Otherwise picurl
                    // stays empty, nothing is cached, and the row below gets an empty URL.
                    if (gethttpresult1.Contains("picUrl"))
                    {
                        var checkprovideritem_obj = Newtonsoft.Json.Linq.JObject.Parse(gethttpresult1);
                        var sn_responseContent_obj = (Newtonsoft.Json.Linq.JObject)checkprovideritem_obj["sn_responseContent"];
                        sn_responseContent_obj = (Newtonsoft.Json.Linq.JObject)sn_responseContent_obj["sn_body"];
                        sn_responseContent_obj = (Newtonsoft.Json.Linq.JObject)sn_responseContent_obj["addNPic"];

                        picurl = Tools.Instance.Analysis(sn_responseContent_obj["picUrl"].ToString());

                        if (picurl != "")
                        {
                            updateUploadIamge(file, picurl);
                        }

                    }
                   
	      }
               
                // A row is added even when no URL was obtained, so the SKU object receives an
                // empty imgNUrl entry for that file.
                DataRow dr= re.NewRow();
                dr[0] = CurColor;
                dr[1] = picurl;
                re.Rows.Add(dr);
                curImgindex++;
                #endregion
                    // curImgindex starts at 1 and goes up with each added row, so the break after
                    // the fifth row caps the result at five images.
                    if (curImgindex > 5)
                        break;

                }
       
            }
         
            return re;
        }

       
        #endregion


        #region HTML 特殊字符处理
        public static byte[] GetBytesByImagePath(string strFile)
        {
            byte[] photoBytes = null;
            // Opens the file read-only and reads it whole; the length is cast to int for
            // ReadBytes.
            using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    photoBytes = br.ReadBytes((int)fs.Length);
                }
            }
            return photoBytes;
        }

        /// <summary>
        /// Removes several fixed store names from the description HTML. It then replaces every
        /// image link matched by the host pattern and ending in .jpg or gif with a marketplace
        /// picture URL: a cached URL if one is stored, otherwise the file is read from the mapped
        /// share path and uploaded. exists is set to true when an upload reply has no picUrl and is
        /// never reset here, so the caller must pass false.
        /// </summary>
        public string CheckHtml(string html,ref bool exists)
        {
            SuNingSOPApics.HttpUtil gethttp = new SuNingSOPApics.HttpUtil();
            string appMethod = "suning.custom.npic.add";
            html = html.Replace("卓越", @"");
            html = html.Replace("淘宝", @"");
            html = html.Replace("京东", @"");
            html = html.Replace("天猫", @"");
            html = html.Replace("凡客", @"");

            string matchPattern = "http://(images|www).brandshop.example\\S*[^\'\"\\s>](?:\\.jpg|gif)";
            Regex matchRegex = new Regex(matchPattern, RegexOptions.IgnoreCase);

            MatchCollection matches = matchRegex.Matches(html);

            // HTML with no matching links comes back with only the word removals applied.
            if (matches.Count < 1)
                return html;

            foreach (Match match in matches)
            {
                string path = match.ToString();
                // Every link is registered in the image table before the cache lookup, whether or
                // not it is already known.
                insertUploadIamge(match.ToString());
                string gethttpresult = getImagesrc(path);
                if (gethttpresult != "" )
                    html = html.Replace(path, gethttpresult);
                else 
                {
                    // A link with no cached URL is turned into a share path: slashes become
                    // backslashes, the web host prefix becomes the share root, one folder segment
                    // is shortened, and %20 becomes a space.
                    path = path.Replace("/", "\\");
                    path = path.Replace(@"http:\\images.brandshop.example", @"\\photos.example");
                    path = path.Replace(@"http:\\www.brandshop.example", @"\\photos.example");
                    path = path.Replace(@"materiel\BRD\CN\workpage", @"workpage");
                    path = path.Replace("%20"," ");
                    byte[] allbyte = GetBytesByImagePath(path);
                string content = Convert.ToBase64String(allbyte);
                string pageparms1 = "{\"sn_request\": {\"sn_body\": {\"addNPic\": {\"picContent\": \""+content+"\" }}}}";

                
                    string gethttpresult1 = gethttp.invokeApi(appMethod, pageparms1);
                    if (gethttpresult1.Contains("picUrl"))
                    {
                        var checkprovideritem_obj = Newtonsoft.Json.Linq.JObject.Parse(gethttpresult1);
                        var sn_responseContent_obj = (Newtonsoft.Json.Linq.JObject)checkprovideritem_obj["sn_responseContent"];
                        sn_responseContent_obj = (Newtonsoft.Json.Linq.JObject)sn_responseContent_obj["sn_body"];
                        sn_responseContent_obj = (Newtonsoft.Json.Linq.JObject)sn_responseContent_obj["addNPic"];

                        string picurl = Tools.Instance.Analysis(sn_responseContent_obj["picUrl"].ToString());
                        if (picurl != "")
                        {

                            // Every occurrence of the link in the HTML is replaced, and the
                            // mapping is cached so later runs find it through getImagesrc.
                            html=html.Replace(match.ToString(), picurl);
                           updateUploadIamge(match.ToString(), picurl);
                        }
                        
                    }
                    else
                        exists = true;
                }
            }
            return html;
        }
        #endregion

        #region 新苏宁更新图片

        /// <summary>
        /// Registers an image source (a file path or URL) in the image table through a stored
        /// procedure.
        /// </summary>
        public void insertUploadIamge(string giourl)
        {

           string sql = "SN_insertUploadIamge '" + QuoteSql(giourl) + "'";

            DBClient.NonQuery(sql);

        }
        /// <summary>
        /// Stores the marketplace URL returned for an uploaded image against its source.
        /// </summary>
        public void updateUploadIamge(string giourl,string snurl)
        {

            string sql = "SN_updateUploadIamge '" + QuoteSql(giourl) +"','"+QuoteSql(snurl)+ "'";

            DBClient.NonQuery(sql);

        }

        /// <summary>
        /// Returns the stored marketplace URL for a source as text; callers treat an empty string
        /// as not uploaded yet.
        /// </summary>
        public string getImagesrc(string giourl)
        {

            string sql = "SN_getImagesrc '" + QuoteSql(giourl) + "'";

            return DBClient.GetScalar(sql).ToString();

        }

        /// <summary>
        /// Doubles single quotes so the value stays inside the quoted procedure argument, and turns
        /// null into an empty string. Example: a'b becomes a''b.
        /// </summary>
        private static string QuoteSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
        #endregion


        #region 生成价格文件
        /// <summary>
        /// Writes this mall's follow-price rows to a new .xls file under the PriceFollow setting
        /// plus the mall id. The sheet has two merged title lines, a header in row 3 and one row
        /// per record from row 4. Excel is quit in the finally block, even when a step fails.
        /// </summary>
        private void GenUploadPrice()
        {
            Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
            if (excel == null)
            {
                return;
            }
            try
            {
            //定义保存文件地址
            string path = Settings.Default.PriceFollow;
            string saveFile = string.Empty;
            string filePath = string.Empty;
            path = path + SuNingSOPSetting.UNION_MALL_ID+"\\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // The file name is yyyyMMdd followed by the hour and minute without padding. Example:
            // 9:05 adds "95".
            saveFile = path + DateTime.Now.ToString("yyyyMMdd") + DateTime.Now.Hour.ToString() +DateTime.Now.Minute.ToString()+ ".xls";
            //创建新的Excel工作簿
            Microsoft.Office.Interop.Excel.Workbooks workbooks = excel.Workbooks;
            Microsoft.Office.Interop.Excel.Workbook workbook = workbooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);


            //创建新的Excel工作表
            Microsoft.Office.Interop.Excel.Worksheet worksheet = workbook.Worksheets[1] as Microsoft.Office.Interop.Excel.Worksheet;
            // All cells are set to text format ("@"), so codes keep their leading zeros.
            worksheet.Cells.NumberFormatLocal = "@";//批量设置文件格式为文本
            excel.DisplayAlerts = false;//设置execel提示

            //对Excel工作表赋值
            worksheet.Cells[1, 1] = "示例商贸公司商品价格函（常规机）";
            Microsoft.Office.Interop.Excel.Range range = worksheet.Cells[1, 1] as Microsoft.Office.Interop.Excel.Range;
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment=Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;

            worksheet.Cells[2, 1] = "广州苏宁易购电子商务有限公司：                                   日期： " + DateTime.Now.Year.ToString() + " 年  " + DateTime.Now.Month.ToString() + " 月  " + DateTime.Now.Day.ToString() + " 日";
            range = worksheet.Cells[2, 1] as Microsoft.Office.Interop.Excel.Range;
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
            range.Font.Bold = true;

            // Merges columns 1 to 5 of row 1 and then of row 2, so each title spans the five data
            // columns.
            worksheet = rangeMerge(worksheet, 1, 1, 1, 5);
            worksheet = rangeMerge(worksheet, 2, 1, 2, 5);

            worksheet.Cells[3, 1] = "商品编码";
            range = worksheet.Cells[3, 1] as Microsoft.Office.Interop.Excel.Range;
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;

            worksheet.Cells[3, 2] = "货号";
            range = worksheet.Cells[3, 2] as Microsoft.Office.Interop.Excel.Range;
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;

            worksheet.Cells[3, 3] = "商品名称";
            range = worksheet.Cells[3, 3] as Microsoft.Office.Interop.Excel.Range;
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;

            worksheet.Cells[3, 4] = "供价";
            range = worksheet.Cells[3, 4] as Microsoft.Office.Interop.Excel.Range;
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;

            worksheet.Cells[3, 5] = "类型";
            range = worksheet.Cells[3, 5] as Microsoft.Office.Interop.Excel.Range;
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;

            DataTable dt = UMProductBLL.Instance.GetFollowPriceDB(SuNingSOPSetting.UNION_MALL_ID);

            // Data starts at row 4, under the two title rows and the header row.
            int row = 4;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // "as string" gives null for any value that is not a string, leaving the cell
                // empty; the price cell receives the raw value.
                worksheet.Cells[row, 1] = dt.Rows[i]["mallid"] as string;
                worksheet.Cells[row, 2] = dt.Rows[i]["skun"] as string;
                worksheet.Cells[row, 3] = dt.Rows[i]["productName"] as string;
                worksheet.Cells[row, 4] = dt.Rows[i]["price"];
                worksheet.Cells[row, 5] = dt.Rows[i]["malltype"] as string;

                range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[row, 1];
                range.EntireColumn.AutoFit();
                range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[row, 2];
                range.EntireColumn.AutoFit();
                range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[row, 3];
                range.EntireColumn.AutoFit();
                range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[row, 4];
                range.EntireColumn.AutoFit();
                range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[row, 5];
                range.EntireColumn.AutoFit(); 
                row++;
            }
           
            //转存并退出
            worksheet.SaveAs(saveFile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            workbook.Close(Type.Missing, Type.Missing, Type.Missing);
            }
            finally
            {
                // QuitExcel runs in finally, so the Excel process is closed whether saving
                // succeeded or not.
                Tools.Instance.QuitExcel(excel);
            }
        }
        #endregion

        #region 生成库存文件
        /// <summary>
        /// Writes one stock row per item of the mall into the SuNingItem folder as yyyyMMdd.xls, so
        /// there is one file name per day. Each row holds the item id, a fixed warehouse code, 0 in
        /// column 4, newinventory in column 5, and "0" or "2" in column 6 depending on whether
        /// newinventory is zero. Column 2 is left empty.
        /// </summary>
        private void GenUpdateOnhand()
        {
            Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
            if (excel == null)
            {
                return;
            }
            //定义保存文件地址
            string path = Settings.Default.SuNingItem;
            string saveFile = string.Empty;
            string filePath = string.Empty;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            saveFile = path + DateTime.Now.ToString("yyyyMMdd")  + ".xls";
            //创建新的Excel工作簿
            Microsoft.Office.Interop.Excel.Workbooks workbooks = excel.Workbooks;
            Microsoft.Office.Interop.Excel.Workbook workbook = workbooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);


            //创建新的Excel工作表
            Microsoft.Office.Interop.Excel.Worksheet worksheet = workbook.Worksheets[1] as Microsoft.Office.Interop.Excel.Worksheet;
            // The sheet gets a fixed name, set before the header cells are written.
            worksheet.Name = "zsnb2cinvupload";
            worksheet.Cells.NumberFormatLocal = "@";//批量设置文件格式为文本
            excel.DisplayAlerts = false;//设置execel提示

            //对Excel工作表赋值
            worksheet.Cells[1, 1] = "苏宁商品编码";
            Microsoft.Office.Interop.Excel.Range range = worksheet.Cells[1, 1] as Microsoft.Office.Interop.Excel.Range;
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;


            worksheet.Cells[1, 2] = "商品名称";
            range = worksheet.Cells[1, 2] as Microsoft.Office.Interop.Excel.Range;
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
            range.Font.Bold = true;

            worksheet.Cells[1, 3] = "苏宁仓库代码";
            range = worksheet.Cells[1, 3] as Microsoft.Office.Interop.Excel.Range;
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;

            worksheet.Cells[1, 4] = "供应商在库可供库存";
            range = worksheet.Cells[1, 4] as Microsoft.Office.Interop.Excel.Range;
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;

            worksheet.Cells[1, 5] = "供应商在途可供库存";
            range = worksheet.Cells[1, 5] as Microsoft.Office.Interop.Excel.Range;
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;

            worksheet.Cells[1, 6] = "供应商在途到库时间";
            range = worksheet.Cells[1, 6] as Microsoft.Office.Interop.Excel.Range;
            range.Interior.ColorIndex = 15;
            range.EntireColumn.AutoFit();
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.Font.Bold = true;

            DataTable dt = UMProductBLL.Instance.GetYouLeItem(SuNingSOPSetting.UNION_MALL_ID);

            // Data starts in row 2, directly under the header.
            int beginrow = 2;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string skuItemid = dt.Rows[i]["skunid"].ToString().Trim();
                worksheet.Cells[beginrow, 1] = skuItemid;
                worksheet.Cells[beginrow, 3] = "FE03";
                worksheet.Cells[beginrow, 4] = "0";
                // The (int) cast unboxes the value, so newinventory must be an Int32 column; any
                // other type throws InvalidCastException.
                worksheet.Cells[beginrow, 5] = (int)dt.Rows[i]["newinventory"] ;
                // Example: newinventory 0 writes "0" in column 6, and any other value writes "2".
                if ((int)dt.Rows[i]["newinventory"] == 0)
                    worksheet.Cells[beginrow, 6] = "0";
                else
                    worksheet.Cells[beginrow, 6] = "2"; 

                range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[beginrow, 1];
                range.EntireColumn.AutoFit();
                range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[beginrow, 2];
                range.EntireColumn.AutoFit();
                range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[beginrow, 3];
                range.EntireColumn.AutoFit();
                range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[beginrow, 4];
                range.EntireColumn.AutoFit();
                range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[beginrow, 5];
                range.EntireColumn.AutoFit();
                range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[beginrow, 6];
                range.EntireColumn.AutoFit();
               
                beginrow++;
            }
            
            //转存并退出
            worksheet.SaveAs(saveFile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            workbook.Close(Type.Missing, Type.Missing, Type.Missing);

            excel.Quit();
        }
        #endregion


        #region excel基础功能
        /// <summary>
        /// 格式化当前单元格
        /// </summary>
        /// <param name="range">单元格</param>
        /// <returns>格式化后的单元格</returns>
        private Microsoft.Office.Interop.Excel.Range ranReset(Microsoft.Office.Interop.Excel.Range range)
        {
            //设置列宽度为自动
            range.EntireColumn.AutoFit();
            //设置单元格内容水平位置为居中
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            //返回格式化之后的单元格
            return range;
        }

        /// <summary>
        /// 创建单元格合并
        /// </summary>
        /// <param name="worksheet">工作簿</param>
        /// <param name="begincol">开始列</param>
        /// <param name="beginrow">开始行</param>
        /// <param name="endcol">结束列</param>
        /// <param name="endrow">结束行</param>
        /// <returns></returns>
        private Microsoft.Office.Interop.Excel.Worksheet rangeMerge(Microsoft.Office.Interop.Excel.Worksheet worksheet, int begincol, int beginrow, int endcol, int endrow)
        {
            // Cells is indexed by row and then column, so begincol and endcol act as rows, and
            // beginrow and endrow act as columns. Example: (1, 1, 1, 5) covers row 1, columns 1 to
            // 5.
            Microsoft.Office.Interop.Excel.Range range = worksheet.get_Range(worksheet.Cells[begincol, beginrow], worksheet.Cells[endcol, endrow]);
            range.Select();
            // Merge(false) joins the whole block into one cell instead of merging each row on its
            // own.
            range.Merge(false);
            return worksheet;
        }
        #endregion
    }
}
