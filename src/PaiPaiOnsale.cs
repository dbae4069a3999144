/*
 * Downloads a channel's on-sale stock from PaiPai. GetOnSaleInvy brackets the download with
 * UMOnSaleBLL calls, and GetOnsalesList reads the item count, then walks the seller's item list at
 * 40 per page. For each item in sale state it calls SaveOnsales, which fetches that item's stock
 * list and saves each stock code's count under the channel ID. The DownLoad, rate and logistics
 * members have empty bodies here.
 */
using System;
using System.Collections.Generic;
using UnionMallBll;
using UnionMallEntity;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
namespace UnionMallSync
{
    public class PaipaiOnSale:Handler,ISyncOnSale
    {
        public void DownLoad()
        {
        }

        public void GetOnSaleInvy(string styleID)
        {
            // The channel's stored stock is marked as the last full read and the download saves
            // its rows over it; only a download that read every page without error then clears
            // the rows it did not save again and is checked, so a failed one leaves the stored
            // stock. styleID is not used.
            UMOnSaleBLL.Instance.CheckOnSaleInvy(PaipaiSetting.UNION_MALL_CHANNELID.ToString());
            if (GetOnsalesList("1"))
            {
                UMOnSaleBLL.Instance.ClearOnSaleInvy(PaipaiSetting.UNION_MALL_CHANNELID.ToString(), "Y");
                UMOnSaleBLL.Instance.CheckOnSaleInvy(PaipaiSetting.UNION_MALL_CHANNELID.ToString());
            }
        }


        public void GetRate()
        {
        }

        public void GetRate(string orderid)
        {
        }

        public void GetLogisticsTrace()
        {
        }

        public void GetLogisticsTrace(string orderid)
        {
        }

        /// <summary>
        /// Returns false only when the first request's errorCode is not 0. That request supplies
        /// just errorCode and countTotal, and every page is then requested again from index 1 with
        /// the same filters.
        /// </summary>
        public bool GetOnsalesList(string itemstate)
        {
            Log("PAIPAI开始下载在售库存", "");
            List<FormField> formFields = new List<FormField>();
            formFields.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields.Add(new StringField("format", PaipaiSetting.Format));
            formFields.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields.Add(new StringField("pageSize", "40"));
            formFields.Add(new StringField("pageIndex", "50"));
            formFields.Add(new StringField("extendInfo", "0"));
            formFields.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
            formFields.Add(new StringField("orderType", "0"));
            formFields.Add(new StringField("itemState", itemstate));
            string Result = string.Empty;
            Result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/sellerSearchItemList.xhtml", formFields, null);

            JObject j = JObject.Parse(Result);

            string errorCode = Tools.Instance.Analysis(j["errorCode"].ToString());

            if (errorCode == "0")
            {
                long countTotal = long.Parse(Tools.Instance.Analysis(j["countTotal"].ToString()));
                // The page count is countTotal / 40 + 1 in integer division: 85 items give 2 + 1 =
                // 3 pages, indexes 1 to 3.
                for (int k = 1; k <= (countTotal / 40 + 1); k++)
                {
                    List<FormField> formFields1 = new List<FormField>();
                    formFields1.Add(new StringField("charset", PaipaiSetting.Charset));
                    formFields1.Add(new StringField("format", PaipaiSetting.Format));
                    formFields1.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
                    formFields1.Add(new StringField("pureData", PaipaiSetting.PureData));
                    formFields1.Add(new StringField("pageSize", "40"));
                    formFields1.Add(new StringField("pageIndex", k.ToString()));
                    formFields1.Add(new StringField("extendInfo", "0"));
                    formFields1.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));
                    formFields1.Add(new StringField("orderType", "0"));
                    formFields1.Add(new StringField("itemState", itemstate));

                    string Result1 = string.Empty;
                    Result1 = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/sellerSearchItemList.xhtml", formFields1, null);

                    // Page replies pass through AnalysisPaipai before being parsed, while the
                    // first reply is parsed directly.
                    Result1 = Tools.Instance.AnalysisPaipai(Result1);

                    JObject j1 = JObject.Parse(Result1);

                    JArray jar = (JArray)j1["itemList"];

                    for (int i = 0; i < jar.Count; i++)
                    {
                        string style = string.Empty, item = string.Empty, itemstates = string.Empty;
                        style = Tools.Instance.Analysis(jar[i]["itemLocalCode"].ToString());
                        // The local code is kept as listed, with its "GIO-" prefix, so getItem
                        // finds the item.
                        item = Tools.Instance.Analysis(jar[i]["itemCode"].ToString());
                        itemstates = Tools.Instance.Analysis(jar[i]["itemState"].ToString());
                        // Only items in state IS_FOR_SALE are saved. Each one costs its own
                        // getItem request by local code, so one page can add up to 40 calls.
                        if (itemstates == "IS_FOR_SALE")
                        {
                            SaveOnsales(style);
                        }

                    }
                }
                Log("PAIPAI下载在售库存结束", "");
                return true;
            }
            else
            {
                Log("PAIPAI下载在售库存失败", "F");
                return false;
            }
        }

        public string SaveOnsales(string style)
        {
            string Result = string.Empty;

            List<FormField> formFields2 = new List<FormField>();
            formFields2.Add(new StringField("charset", PaipaiSetting.Charset));
            formFields2.Add(new StringField("uin", PaipaiSetting.QQid.ToString()));
            formFields2.Add(new StringField("pureData", PaipaiSetting.PureData));
            formFields2.Add(new StringField("itemLocalCode", style));

            string Result2 = string.Empty;
            Result2 = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/item/getItem.xhtml", formFields2, null);

            JObject j = JObject.Parse(Result2);

            // When getItem reports an error, nothing is saved for the item and nothing is logged.
            // The method's string result stays empty in every case.
            if (j["errorCode"].ToString().Trim() == "0")
            {
                JArray jar = (JArray)j["stockList"];
                for (int n = 0; n < jar.Count; n++)
                {
                    string stockLocalCode = Tools.Instance.Analysis(jar[n]["stockLocalCode"].ToString());
                    // int.Parse throws on a stock count that is not a whole number. That ends the
                    // whole download and skips the clearing step in GetOnSaleInvy.
                    int stockCount = int.Parse(Tools.Instance.Analysis(jar[n]["stockCount"].ToString()));

                    // Each stock code is saved with its count under the channel ID, with an empty
                    // last argument.
                    UMOnSaleBLL.Instance.SaveOnSaleInvy(
                   PaipaiSetting.UNION_MALL_CHANNELID.ToString(),
                    stockLocalCode,
                    stockCount,
                    ""
                    );
                }
            }

            return Result;
        }
    }
}
