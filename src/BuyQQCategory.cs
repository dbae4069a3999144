/*
 * Pulls the remote marketplace's navigation category tree and the shop's own categories, and
 * writes each node through UMCategoryBLL under BuyQQSetting.UNION_MALL_ID. DownLoad drives the XML
 * path: GetStandCategory_xml asks loadCategory_xml for the top level, then walks down to four
 * levels, calling the loader again for every node whose IsClass is "0". GetStandCategory is a JSON
 * variant built on loadCategory, which parses the response with regular expressions. Loaded nodes
 * travel as instances of the nested category class, whose ParentID is the id that was queried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnionMallBll;
using UnionMallEntity;
using System.Xml;

namespace UnionMallSync
{
    public class BuyQQCategory : Handler, ISyncCategory
    {     


        /// <summary>
        /// Only tests that an errorCode field followed by digits and a comma is present; the digits
        /// are not compared with zero.
        /// </summary>
        Regex _errorcode = new Regex(@"errorCode:(\d*),");
        /// <summary>
        /// Applied to the response after quotes, line breaks and spaces are stripped, so an entry
        /// reads navigationId:12,navigationName:Books,isClass:0,... and each lazy group stops at
        /// the next field label.
        /// </summary>
        Regex _categoryPattern = new Regex(@"navigationId:(.*?),navigationName:(.*?),isClass:(.*?),navProp:(.*?)");
        Regex _customerCategoryPattern = new Regex(@"categoryId:(.*?),categoryCode:(.*?),parentId:(.*?),sequence:(.*?),picLink:(.*?),itemCount:(.*?),level:(.*?),hasLeaf:(.*?),categoryLink:(.*?),desc:(.*?)");
    
        #region 方法


        /// <summary>
        /// Standard categories are synced through the XML loader; GetStandCategory and
        /// GetCustomerCategory are not called from here.
        /// </summary>
        public void DownLoad()
        {
            GetStandCategory_xml();
        }

        public void Upload()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Syncs standard categories through the JSON loader with InsertCategory, descending at
        /// most four levels; each first-level node is written only after its whole subtree has been
        /// written.
        /// </summary>
        public void GetStandCategory()
        {
            List<category> FirstCategories = loadCategory("0");
            UMProductDS.UMCategoryDataTable dt = new UMProductDS.UMCategoryDataTable();
            foreach (category fc in FirstCategories)
            {
                if (fc.IsClass == "0")
                {
                    // loadCategory can already append allowed descendants after each child, so a
                    // list here may hold nodes of more than one level; every node is written with
                    // its own ParentID.
                    List<category> SecondCategories = loadCategory(fc.NavigationId);
                    foreach (category sc in SecondCategories)
                    {
                        UMCategoryBLL.Instance.InsertCategory(BuyQQSetting.UNION_MALL_ID, sc.NavigationId, sc.NavigationName, 0, false, sc.ParentID);
                        if (sc.IsClass == "0")
                        {
                            List<category> ThiCategories = loadCategory(sc.NavigationId);
                            foreach (category tc in ThiCategories)
                            {
                                UMCategoryBLL.Instance.InsertCategory(BuyQQSetting.UNION_MALL_ID, tc.NavigationId, tc.NavigationName, 0, false, tc.ParentID);
                                if (tc.IsClass == "0")
                                {
                                    List<category> FouCategories = loadCategory(tc.NavigationId);
                                    foreach (category fouc in FouCategories)
                                    {
                                        UMCategoryBLL.Instance.InsertCategory(BuyQQSetting.UNION_MALL_ID, fouc.NavigationId, fouc.NavigationName, 0, false, fouc.ParentID);
                                    }
                                }
                            }
                        }

                    }
                }
                // Runs after the nested loop, so a top-level node reaches the store only once its
                // descendants have been written, whether or not it has any.
                UMCategoryBLL.Instance.InsertCategory(BuyQQSetting.UNION_MALL_ID, fc.NavigationId, fc.NavigationName, 0, false, fc.ParentID);


            }
        }

         /// <summary>
         /// Performs the same four-level walk as GetStandCategory, but over loadCategory_xml and
         /// InsertUpdateCategory; the top-level list is already reduced to ids listed in
         /// BuyQQSetting.ALLOW_CATEGORY.
         /// </summary>
         public void GetStandCategory_xml()
        {
            List<category> FirstCategories = loadCategory_xml("0");

            foreach (category fc in FirstCategories)
            {
                // IsClass "0" marks a node to expand; any other value leaves it as a leaf, and no
                // request is made for its children.
                if (fc.IsClass == "0")
                {
                    List<category> SecondCategories = loadCategory_xml(fc.NavigationId);
                    foreach (category sc in SecondCategories)
                    {
                        UMCategoryBLL.Instance.InsertUpdateCategory(BuyQQSetting.UNION_MALL_ID, sc.NavigationId, sc.NavigationName, 0, false, sc.ParentID);
                        if (sc.IsClass == "0")
                        {
                            List<category> ThiCategories = loadCategory_xml(sc.NavigationId);
                            foreach (category tc in ThiCategories)
                            {
                                UMCategoryBLL.Instance.InsertUpdateCategory(BuyQQSetting.UNION_MALL_ID, tc.NavigationId, tc.NavigationName, 0, false, tc.ParentID);
                                if (tc.IsClass == "0")
                                {
                                    List<category> FouCategories = loadCategory_xml(tc.NavigationId);
                                    foreach (category fouc in FouCategories)
                                    {
                                        UMCategoryBLL.Instance.InsertUpdateCategory(BuyQQSetting.UNION_MALL_ID, fouc.NavigationId, fouc.NavigationName, 0, false, fouc.ParentID);
                                    }
                                }
                            }
                        }

                    }
                }
                UMCategoryBLL.Instance.InsertUpdateCategory(BuyQQSetting.UNION_MALL_ID, fc.NavigationId, fc.NavigationName, 0, false, fc.ParentID);
            }
        }


        /// <summary>
        /// Fetches shop-defined categories as JSON and stores them with type 1, where the standard
        /// tree uses 0; cooperatorId and shopId are both filled from BuyQQSetting.QQid.
        /// </summary>
        public void GetCustomerCategory()
        {
            List<FormField> fields = new List<FormField>();
            fields.Add(new StringField("charset", "utf-8"));
            fields.Add(new StringField("format", "json"));
            fields.Add(new StringField("pureData", "0"));
            fields.Add(new StringField("cooperatorId", BuyQQSetting.QQid.ToString()));
            fields.Add(new StringField("shopId", BuyQQSetting.QQid.ToString()));
            string result = string.Empty;
            BuyQQClient client = new BuyQQClient();
            result = client.InvokeOpenApi("http://api.buy.qq.com/user/getShopCategory.xhtml", fields, null);
            JObject jobj = JObject.Parse(result);
            JObject jobjR = (JObject)jobj["getShopCategory"];
            // The list is processed only when getShopCategory.errorCode is "0"; any other code
            // leaves the store untouched and raises nothing. A missing getShopCategory or
            // errorCode key makes the indexer return null, and the ToString call then throws.
            if (jobjR["errorCode"].ToString().Trim() == "0")
            {
                JArray sellerCategoryList = (JArray)jobjR["categoryList"];

                for (int i = 0; i < sellerCategoryList.Count; i++)
                {
                    string sellerCategoryId = sellerCategoryList[i]["categoryId"].ToString();
                    // Embedded double quotes are removed from the name before it is stored.
                    string sellerCategoryName = sellerCategoryList[i]["categoryName"].ToString().Replace("\"", "");
                    string sellerCategoryParentId = sellerCategoryList[i]["pcategoryId"].ToString();

                    UMCategoryBLL.Instance.InsertCategory(BuyQQSetting.UNION_MALL_ID, sellerCategoryId, sellerCategoryName, 1, false, sellerCategoryParentId);
                }
            }
        }


         /// <summary>
         /// Fetches the children of one navigation id as XML; "0" requests the top level. Each
         /// child becomes a category whose ParentID is the requested id.
         /// </summary>
         public List<category> loadCategory_xml(string category)
        {
            List<FormField> fields = new List<FormField>();

            string result = string.Empty;

            result = BuyQQApi.Instance.InvokeOpenApi("http://api.buy.qq.com/attr/getNavigationChildList.xhtml?charset=utf-8&format=xml&navigationId=" + category, null, null);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(result);
            

            // childCount drives the loop, so it must not exceed the number of elements under
            // childList, or nodelist[i] is null and the field lookup throws; elements beyond the
            // count are ignored.
            int childCount = int.Parse(doc.DocumentElement["childCount"].InnerText.ToString());

            XmlNodeList nodelist = doc.DocumentElement["childList"].ChildNodes;

            List<category> list = new List<category>();
            for (int i = 0; i < childCount; i++)
            {
                category newCategory = new category();
                newCategory.NavigationId = nodelist[i]["navigationId"].InnerText.ToString().Trim();
                newCategory.NavigationName = nodelist[i]["navigationName"].InnerText.ToString().Trim();
                newCategory.IsClass = nodelist[i]["isClass"].InnerText.ToString().Trim();
                newCategory.NavProp = nodelist[i]["navProp"].InnerText.ToString().Trim();
                newCategory.ParentID = category;
                // At the top level a node is kept only if ALLOW_CATEGORY contains its id in
                // parentheses, e.g. id 123 needs "(123)"; below the top level every child is kept.
                if (category == "0" && BuyQQSetting.ALLOW_CATEGORY.Contains("("+newCategory.NavigationId.Trim() +")"))
                {
                    list.Add(newCategory);
                }
                else if(category != "0")
                    list.Add(newCategory);
            }
            return list;
        }


        /// <summary>
        /// JSON counterpart of loadCategory_xml that parses with regular expressions instead of a
        /// JSON parser. It also recurses: after each node it appends that node's own children,
        /// depth first, when its IsClass is "0" and its id appears in ALLOW_CATEGORY.
        /// </summary>
        public List<category> loadCategory(string category)
        {
            List<FormField> fields = new List<FormField>();

            string result = string.Empty;

            result = BuyQQApi.Instance.InvokeOpenApi("http://api.buy.qq.com/attr/getNavigationChildList.xhtml?format=json&navigationId=" + category, null, null);

            // Quotes become spaces and then every space is dropped, so names lose their inner
            // spaces as well; the patterns above depend on this flat text.
            result = result.Replace('"', ' ');
            result = result.Replace("\r\n", "");
            result = result.Replace(" ", "");
            Match match = _errorcode.Match(result);

            List<category> list = new List<category>();
            
            // Without an errorCode match the method returns an empty list, which also ends the
            // recursion for that branch.
            if (match.Success)
            {
                Match submatch = _categoryPattern.Match(result);

                while (submatch.Success)
                {
                    category newCategory = new category();
                    newCategory.NavigationId = submatch.Groups[1].Value;
                    newCategory.NavigationName = submatch.Groups[2].Value;
                    newCategory.IsClass = submatch.Groups[3].Value;
                    newCategory.NavProp = submatch.Groups[4].Value;
                    newCategory.ParentID = category;
                    // NextMatch continues scanning the same flattened response, so its entries are
                    // read in order.
                    submatch = submatch.NextMatch();

                   
                    list.Add(newCategory);
                    
                    if (newCategory.IsClass.ToUpper() == "0" && BuyQQSetting.ALLOW_CATEGORY.Contains("(" + newCategory.NavigationId.Trim() + ")"))
                    {
                        // The parent is added before its descendants, which gives a pre-order
                        // list; recursion depth follows the remote tree.
                        list.AddRange(loadCategory(newCategory.NavigationId));
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Plain carrier for one navigation node; all values are read and written through the
        /// public fields and kept as strings, exactly as parsed.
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
        #endregion

        /// <summary>
        /// Strips the success and failure callback wrappers of the listed operations from a
        /// script-style response, leaving the inner payload. For example,
        /// try{getItemSuccess({...});}catch(e1){try{getItemFail(e1);}catch(e2){}} becomes {...}.
        /// Text without these wrappers is returned unchanged.
        /// </summary>
        private string filterStr(string result)
        {
            string resultstr = string.Empty;
            resultstr = result;
            resultstr = resultstr.Replace("try{modifyItemPicSuccess(", "");
            resultstr = resultstr.Replace(");}catch(e1){try{modifyItemPicFail(e1);}catch(e2){}}", "");
            resultstr = resultstr.Replace("try{modifyItemStateSuccess(", "");
            resultstr = resultstr.Replace(");}catch(e1){try{modifyItemStateFail(e1);}catch(e2){}}", "");
            resultstr = resultstr.Replace("try{modifyItemSuccess(", "");
            resultstr = resultstr.Replace(");}catch(e1){try{modifyItemFail(e1);}catch(e2){}}", "");
            resultstr = resultstr.Replace("try{modifyItemSuccess(", "");
            resultstr = resultstr.Replace(");}catch(e1){try{modifyItemFail(e1);}catch(e2){}}", "");
            resultstr = resultstr.Replace("try{getItemSuccess(", "");
            resultstr = resultstr.Replace(");}catch(e1){try{getItemFail(e1);}catch(e2){}}", "");
            resultstr = resultstr.Replace("try{getShopCategoryListSuccess(", "");
            resultstr = resultstr.Replace(");}catch(e1){try{getShopCategoryListFail(e1);}catch(e2){}}", "");
            return resultstr;
        }
    }
}
