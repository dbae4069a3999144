/*
 * Pulls the remote category tree and per-category attribute clusters and stores them through
 * UMCategoryBLL and UMPropertyBLL. GetCustomerCategory fetches the flat category list, derives the
 * distinct top and middle levels from its rows and inserts all three levels. It then fetches the
 * clusters of each distinct top-level id and records them under the mall id with "Rule" appended.
 * GetCustomerProperty reads sub ids for that Rule key back, or takes one given id, and inserts
 * each cluster's attributes and their values. Each fetch builds its own signed, encrypted request,
 * calls DoGet and deserializes the decrypted JSON into the nested classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using UnionMallBll;

namespace UnionMallSync.YahooMall
{
    public class YahooMallCategory
    {

        /// <summary>
        /// One row of the category list, naming a leaf (child) together with its middle level
        /// (parent) and top level (sub); derived entries reuse this class with only child,
        /// childname and parent filled.
        /// </summary>
        public class Category
        {
            public int sub;
            public string subname;

            public int parent;
            public string parentname;

            public int child;
            public string childname;

        }

        // 获取商品类别
        public void GetCustomerCategory()
        {
            

            // The whole list comes from one call; if the text does not deserialize, the exception
            // leaves this method before anything is inserted.
            Category[] oCategory = GetChannelCategory();


            List<Category> subCategory = new List<Category>();

            // sList and pList hold ids as strings to record which top and middle ids already have
            // an entry, so each is inserted once even though every leaf row repeats them.
            List<string> sList = new List<string>();
            List<string> pList = new List<string>();
            List<Category> pCategory = new List<Category>();

            foreach (Category c in oCategory)
            {
                // Rows whose parent or child name contains this text are skipped entirely, so
                // their sub and parent ids are not recorded from that row either.
                if (c.parentname.Contains("不顯示") || c.childname.Contains("不顯示"))
                {
                    continue;
                }
                if (!sList.Contains(c.sub.ToString()))
                {
                    sList.Add(c.sub.ToString());
                    Category ssc = new Category();
                    ssc.child = c.sub;
                    ssc.childname = c.subname;
                    // Top-level entries get parent 0, which makes them roots of the stored tree.
                    ssc.parent = 0;
                    subCategory.Add(ssc);
                }

                if (!pList.Contains(c.parent.ToString()))
                {
                    pList.Add(c.parent.ToString());
                    Category ppc = new Category();
                    ppc.child = c.parent;
                    ppc.childname = c.parentname;
                    // A middle entry takes the sub id of the first row that introduced it; later
                    // rows with the same parent id but another sub add nothing.
                    ppc.parent = c.sub;
                    pCategory.Add(ppc);
                }



                // Leaves are inserted inside the loop, before the top and middle entries, which
                // follow from the collected lists.
                UMCategoryBLL.Instance.InsertCategory(YahooMallSetting.UNION_MALL_ID, c.child.ToString(), c.childname, 1, false, c.parent.ToString());
            }
            foreach (Category c in subCategory)
            {
                UMCategoryBLL.Instance.InsertCategory(YahooMallSetting.UNION_MALL_ID, c.child.ToString(), c.childname, 1, false, c.parent.ToString());
            }
            foreach (Category c in pCategory)
            {
                UMCategoryBLL.Instance.InsertCategory(YahooMallSetting.UNION_MALL_ID, c.child.ToString(), c.childname, 1, false, c.parent.ToString());
            }

            #region 屬性對應

            foreach (string s in sList)
            {
                // One cluster request per distinct top-level id; each cluster is stored with an id
                // such as "12P5" for sub 12 and cluster id 5, parented to the sub id.
                Cluster[] oCluster = GetCluster(s);
                foreach (Cluster cc in oCluster)
                {
                    UMCategoryBLL.Instance.InsertCategory(YahooMallSetting.UNION_MALL_ID + "Rule", s + "P" + cc.id.ToString(), cc.name, 0, false, s);
                }
            }

            #endregion


            #region Cluster

            foreach (Category c in subCategory)
            {
                // Top-level entries are also stored under the Rule key, next to their clusters;
                // GetCustomerProperty later passes this same key to GetSiteSubCatg.
                UMCategoryBLL.Instance.InsertCategory(YahooMallSetting.UNION_MALL_ID + "Rule", c.child.ToString(), c.childname, 0, false, c.parent.ToString());
            }




            #endregion

            // MessageBox.Show is modal, so the method returns only after the box is dismissed and
            // must run where a WinForms dialog can be shown.
            MessageBox.Show("DONE");
        }
        /// <summary>
        /// Shape of one cluster in the response; each attrs entry has a name and a values array
        /// that may be null.
        /// </summary>
        public class Cluster
        {
            public string id;
            public string name;
            public attrs[] attrs;
        }
        public class attrs
        {
            public string name;
            public string[] values;
        }

        /// <summary>
        /// 榜對照表
        /// </summary>
        /// <param name="subid"></param>
        /// <returns></returns>
        public Cluster[] GetCluster(string subid)
        {
            // Uses a fresh API object, not the shared Instance; the encrypted empty string only
            // feeds the signature, because DoGet sends no body.
            YahooMallAPI YahooMallAPI = new YahooMallAPI();
            string url = "https://tw.scm.yahooapis.com/SCMAPI/api/StructuredData/Clusters/" + subid;
            string requestJson = "";
            string cipherText = YahooMallAPI.getCipherText(requestJson);
            int timestamp = YahooMallAPI.getTimestamp();
            string signature = YahooMallAPI.getSignature(cipherText, timestamp);
            string body = cipherText;

            string oJson = YahooMallAPI.DoGet(url, body, signature, timestamp);

            // Expects a JSON array; the exception message DoGet returns on failure is not such an
            // array, so deserialization throws then.
            Cluster[] cluster = Newtonsoft.Json.JsonConvert.DeserializeObject<Cluster[]>(oJson);

            return cluster;
        }

        public void GetCustomerProperty(string cc)
        {
            List<string> sList = new List<string>();
            // A non-empty cc limits the run to that one sub id; otherwise every sub id that
            // GetSiteSubCatg returns for the Rule key is processed.
            if (!string.IsNullOrEmpty(cc))
            {
                sList.Clear();
                sList.Add(cc);
            }
            else
            {
                sList = UMCategoryBLL.Instance.GetSiteSubCatg(YahooMallSetting.UNION_MALL_ID + "Rule");
            }
            foreach (string s in sList)
            {
                Cluster[] oCluster = GetCluster(s);
                if (oCluster.Length == 0)
                {
                    continue;
                }
                for (int c = 0; c < oCluster.Length; c++)
                {
                    string attr = "";
                    int attrPosType = 2; //0=顏色 1=尺碼 2=其他商品屬性
                    for (int i = 0; i < oCluster[c].attrs.Length; i++)
                    {
                        bool hasImage = false;
                        bool isColor = false;
                        bool isOption = true;
                        // Attributes named exactly 品牌 or 尺寸 are not stored, but the skip still
                        // uses up index i, so the stored ids and sort orders can have gaps.
                        if (oCluster[c].attrs[i].name == "品牌" || oCluster[c].attrs[i].name == "尺寸")
                        {
                            continue;
                        }                        
                        // Names containing 顏色 get hasImage and isColor set; isOption stays true
                        // and attrPosType stays 2 for every attribute.
                        if (oCluster[c].attrs[i].name.Contains("顏色"))
                        {
                            hasImage = true;
                            isColor = true;
                        }
                        // The property id is "1000" followed by the cluster index and attribute
                        // index, so cluster 1, attribute 2 gives "100012". It is stored under the
                        // cluster key s + "P" + cluster id, such as "12P5", with i + 1 as the sort
                        // order.
                        UMPropertyBLL.Instance.InsertProperty(
                            YahooMallSetting.UNION_MALL_ID + "Rule",
                            s + "P" + oCluster[c].id,
                            "1000" + c.ToString() + i.ToString(), 
                            oCluster[c].attrs[i].name,
                            "", 
                            isOption, 
                            hasImage, 
                            isColor, 
                            attrPosType, 
                            false, 
                            i + 1, 
                            attr);
                        if (oCluster[c].attrs[i].values != null)
                        {
                            for (int t = 0; t < oCluster[c].attrs[i].values.Length; t++)
                            {
                                // Each value id appends index t to the property id, so value 3 of
                                // "100012" becomes "1000123"; the value text is passed twice, and
                                // t is passed as the order.
                                UMPropertyBLL.Instance.InsertPropValue(
                                    YahooMallSetting.UNION_MALL_ID + "Rule",
                                    s + "P" + oCluster[c].id,
                                    "1000" + c.ToString() + i.ToString(), "1000" + c.ToString() + i.ToString() + t.ToString(),
                                    oCluster[c].attrs[i].values[t],
                                    oCluster[c].attrs[i].values[t],
                                    false,
                                    "", 
                                    t,
                                    attrPosType);
                            }
                        }
                        
                    }

                }
            }

            MessageBox.Show("Done");
        }





        /// <summary>
        /// 取得商品類別
        /// </summary>
        /// <returns></returns>
        public Category[] GetChannelCategory()
        {
            // Same signing steps as GetCluster, against the Category/ItemPage path;
            // GetCustomerCategory consumes the resulting array.
            YahooMallAPI YahooMallAPI = new YahooMallAPI();
            string url = "https://tw.scm.yahooapis.com/scmapi/api/Category/ItemPage";
            string requestJson = "";
            string cipherText = YahooMallAPI.getCipherText(requestJson);
            int timestamp = YahooMallAPI.getTimestamp();
            string signature = YahooMallAPI.getSignature(cipherText, timestamp);
            string body = cipherText;

            string oJson = YahooMallAPI.DoGet(url, body, signature, timestamp);

            Category[] decodData = Newtonsoft.Json.JsonConvert.DeserializeObject<Category[]>(oJson);
            
            return decodData;
            
        }


        /// <summary>
        /// 取得商品類別
        /// </summary>
        /// <returns></returns>
        public Category[] GetChannelMerchandise()
        {
            // Matches GetChannelCategory except for the Category/Merchandise path, and
            // deserializes into the same Category shape.
            YahooMallAPI YahooMallAPI = new YahooMallAPI();
            string url = "https://tw.scm.yahooapis.com/scmapi/api/Category/Merchandise";
            string requestJson = "";
            string cipherText = YahooMallAPI.getCipherText(requestJson);
            int timestamp = YahooMallAPI.getTimestamp();
            string signature = YahooMallAPI.getSignature(cipherText, timestamp);
            string body = cipherText;

            string oJson = YahooMallAPI.DoGet(url, body, signature, timestamp);

            Category[] decodData = Newtonsoft.Json.JsonConvert.DeserializeObject<Category[]>(oJson);

            return decodData;
        }
    }
}
