/*
 * Pulls a marketplace's category tree over its open API and stores each node through UMCategoryBLL
 * under WEIKEDUOSetting.UNION_MALL_ID. DownLoad runs GetStandCategory, which calls loadCategory
 * for a fixed root id and then again for each child flagged IsClass "0", reaching four levels
 * below the root. loadCategory flattens the reply text and extracts nodes with regular
 * expressions, while GetCustomerCategory strips a script wrapper with filterStr and reads the
 * reply as JSON. The nested category class carries one node between these steps, with ParentID set
 * to the id that was queried.
 */
using System;
using System.Collections.Generic;
using UnionMallEntity.UMProductDSTableAdapters;
using UnionMallBll;
using UnionMallEntity;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace UnionMallSync.WEIKEDUO
{
    public class WEIKEDUOCategory:Handler,ISyncCategory
    {
        /// <summary>
        /// Needs a comma after the digits, so a reply whose last field is errorCode does not match.
        /// </summary>
        Regex _errorcode = new Regex(@"errorCode:(\d*),");
        /// <summary>
        /// Applied to text with quotes, spaces and CRLF removed; each lazy group stops at the next
        /// field name, so for navigationId:7,navigationName:Shoes,isClass:0,navProp:... group 1 is
        /// 7, group 2 is Shoes and group 3 is 0.
        /// </summary>
        Regex _categoryPattern = new Regex(@"navigationId:(.*?),navigationName:(.*?),isClass:(.*?),navProp:(.*?)");

        Regex _customerCategoryPattern = new Regex(@"categoryId:(.*?),categoryCode:(.*?),parentId:(.*?),sequence:(.*?),picLink:(.*?),itemCount:(.*?),level:(.*?),hasLeaf:(.*?),categoryLink:(.*?),desc:(.*?)");

            /// <summary>
            /// Only the standard tree is fetched here; GetCustomerCategory is not called.
            /// </summary>
            public void DownLoad()
            {
                GetStandCategory();
            }

            public void Upload()
            {
            }

            /// <summary>
            /// 得到标准的商品类目信息
            /// </summary>
            public void GetStandCategory()
            {                               
                // Level-one nodes come back with ParentID set to this root id.
                List<category> clsCategory = loadCategory("500788");
                UMProductDS.UMCategoryDataTable clsCategoryData = new UMProductDS.UMCategoryDataTable();                

                // Each level-one node is inserted only after its whole subtree, so children reach
                // InsertCategory before their parent row.
                foreach (category c in clsCategory)
                {
                    // Children are requested only for nodes whose IsClass is "0"; other nodes are
                    // stored without a further lookup.
                    if (c.IsClass == "0")
                    {
                        List<category> s = loadCategory(c.NavigationId);

                        foreach (category c2 in s)
                        {
                            //第二层
                            UMCategoryBLL.Instance.InsertCategory(WEIKEDUOSetting.UNION_MALL_ID, c2.NavigationId, c2.NavigationName, 0, false, c2.ParentID);

                            //第三层
                            if (c2.IsClass == "0")
                            {
                                List<category> s2 = loadCategory(c2.NavigationId );

                                foreach (category c3 in s2)
                                {
                                    UMCategoryBLL.Instance.InsertCategory(WEIKEDUOSetting.UNION_MALL_ID, c3.NavigationId, c3.NavigationName, 0, false, c3.ParentID);

                                    if (c3.IsClass == "0")
                                    {
                                        // Deepest level fetched: its nodes are inserted without
                                        // checking IsClass, so nothing below them is loaded.
                                        List<category> s3 = loadCategory(c3.NavigationId );

                                        foreach (category ca3 in s3)
                                        {
                                            UMCategoryBLL.Instance.InsertCategory(WEIKEDUOSetting.UNION_MALL_ID, ca3.NavigationId, ca3.NavigationName, 0, false, ca3.ParentID);
                                        }
                                    }
                                }
                            }
                        }                        
                    }

                    //第一层
                    UMCategoryBLL.Instance.InsertCategory(WEIKEDUOSetting.UNION_MALL_ID, c.NavigationId, c.NavigationName, 0, false, c.ParentID);
                }
            }

            /// <summary>
            /// 得到用户自定义的商品类目信息
            /// </summary>
            public void GetCustomerCategory()
            {
                List<FormField> list = new List<FormField>();

                list.Add(new StringField("charset", "utf-8"));
                list.Add(new StringField("format", "json"));
                // pureData is "0" here and "1" in loadCategory, and only this reply is passed
                // through filterStr before parsing.
                list.Add(new StringField("pureData", "0"));
                // The shop is sent as sellerUin here, while loadCategory sends the same QQid as
                // uin.
                list.Add(new StringField("sellerUin", WEIKEDUOSetting.QQid.ToString()));

                string strResult = string.Empty;
                strResult = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.paipai.com/shop/getShopCategoryList.xhtml", list, null);

                //去除返回值中的 try{..开始讲json 返回对象主体
                strResult = filterStr(strResult);

                // Parse throws if any wrapper text is left around the JSON object after filterStr.
                JObject ja = JObject.Parse(strResult);

                // A reply without errorCode makes the indexer return null and ToString throw; any
                // code other than "0" inserts nothing.
                if (ja["errorCode"].ToString().Trim() == "0")
                {
                    JArray ja2 = (JArray)ja["shopCategoryList"];

                    for (int i = 0; i < ja2.Count; i++)
                    {
                        // Customer categories pass 1 where the standard tree passes 0; the name
                        // comes from desc, and the string cast yields null when that field is
                        // absent.
                        UMCategoryBLL.Instance.InsertCategory(WEIKEDUOSetting.UNION_MALL_ID, ja2[i]["categoryId"].ToString(), (string)ja2[i]["desc"],1, false, ja2[i]["parentId"].ToString());                        
                    }
                }
            }

            /// <summary>
            /// Returns an empty list when the reply has no errorCode field or no node matches, so
            /// the callers' loops skip that branch.
            /// </summary>
            public List<category> loadCategory(string category)
            {
                List<FormField> list = new List<FormField>();

                list.Add(new StringField("charset", "utf-8"));
                list.Add(new StringField("format", "json"));
                list.Add(new StringField("pureData", "1"));
                list.Add(new StringField("uin", WEIKEDUOSetting.QQid.ToString()));
                list.Add(new StringField("navigationId", category));

                string strResult = string.Empty;
                strResult = WEIKEDUOApi.Instance.InvokeOpenApi("http://api.paipai.com/attr/getNavigationChildList.xhtml", list, null);
                // Quotes become spaces and are then removed along with all other spaces, so a name
                // such as Home Decor comes back as HomeDecor.
                strResult = strResult.Replace('"', ' ');
                strResult=strResult.Replace("\r\n","");
                strResult=strResult.Replace(" ", "");

                Match m = _errorcode.Match(strResult);
                List<category> clsCategory = new List<category>();

                // Only the presence of errorCode is checked, not its value, so nodes are read from
                // a reply whatever code it carries.
                if (m.Success)
                {
                    Match m1 = _categoryPattern.Match(strResult);
                    while (m1.Success)
                    {
                        category c = new category();
                        c.NavigationId = m1.Groups[1].Value;
                        c.NavigationName = m1.Groups[2].Value;
                        c.IsClass = m1.Groups[3].Value;
                        c.NavProp = m1.Groups[4].Value;

                        // ParentID is the id that was queried.
                        c.ParentID = category;

                        m1 = m1.NextMatch();

                        clsCategory.Add(c);
                    }
                }

                return clsCategory;
            }

            /// <summary>
            /// Removes the success-callback prefix and the try/catch suffix for each listed call
            /// name, leaving the bare JSON argument; a reply with any other wrapper is returned
            /// unchanged.
            /// </summary>
            private string filterStr(string result)
            {
                 string reStr=string.Empty;

                reStr = result;
                reStr = reStr.Replace("try{modifyItemPicSuccess(", "");
                reStr = reStr.Replace(");}catch(e1){try{modifyItemPicFail(e1);}catch(e2){}}", "");

                reStr = reStr.Replace("try{modifyItemStateSuccess(", "");
                reStr = reStr.Replace(");}catch(e1){try{modifyItemStateFail(e1);}catch(e2){}}", "");

                reStr = reStr.Replace("try{modifyItemSuccess(", "");
                reStr = reStr.Replace(");}catch(e1){try{modifyItemFail(e1);}catch(e2){}}", "");

                reStr = reStr.Replace("try{modifyItemSuccess(", "");
                reStr = reStr.Replace(");}catch(e1){try{modifyItemFail(e1);}catch(e2){}}", "");

                reStr = reStr.Replace("try{getItemSuccess(", "");
                reStr = reStr.Replace(");}catch(e1){try{getItemFail(e1);}catch(e2){}}", "");

                reStr = reStr.Replace("try{getShopCategoryListSuccess(", "");
                reStr = reStr.Replace(");}catch(e1){try{getShopCategoryListFail(e1);}catch(e2){}}", "");

                return reStr;
            }

            /// <summary>
            /// Holds one node's fields as the strings captured from the reply; loadCategory fills
            /// the public fields, and these are the ones the callers read.
            /// </summary>
            public class category
            {
                private string navigationId;
                private string navigationName;
                private string isClass;
                private string navProp;
                public string NavigationId;
                public string NavigationName;
                public string IsClass;
                public string NavProp;
                public string ParentID;
            }
  }
}
