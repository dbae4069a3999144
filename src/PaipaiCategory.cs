/*
 * Pulls Paipai category data over the open API and stores each entry through
 * UMCategoryBLL.InsertCategory under the Paipai mall id. DownLoad imports only the shop's own
 * categories, which arrive wrapped in a script callback that filterStr strips before the JSON is
 * parsed. GetStandCategory walks the navigation tree through nested loops up to four levels deep
 * by calling loadCategory. loadCategory flattens each reply with string replacements and reads it
 * with regexes rather than a JSON parser. It also recurses by itself into directory entries whose
 * ids appear in PaipaiSetting.ALLOW_CATEGORY, so a list it returns can already hold deeper levels.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnionMallBll;
using static UnionMallEntity.UMProductDS;


namespace UnionMallSync
{
    public class PaipaiCategory : Handler, ISyncCategory
    {
        /// <summary>
        /// Runs against text whose quotes and spaces have already been removed, so it matches a run
        /// such as errorCode:0, and captures the digits before the comma.
        /// </summary>
        private Regex _errorcode = new Regex("errorCode:(\\d*),");
        /// <summary>
        /// Each lazy group stops at the next literal label, so one match covers one navigation
        /// entry in the flattened text, e.g. navigationId:X,navigationName:AB,isClass:0,navProp:...
        /// </summary>
        private Regex _categoryPattern = new Regex("navigationId:(.*?),navigationName:(.*?),isClass:(.*?),navProp:(.*?)");
        private Regex _customerCategoryPattern = new Regex("categoryId:(.*?),categoryCode:(.*?),parentId:(.*?),sequence:(.*?),picLink:(.*?),itemCount:(.*?),level:(.*?),hasLeaf:(.*?),categoryLink:(.*?),desc:(.*?)");


        #region ISyncCategory 成员

        /// <summary>
        /// Only shop categories are imported here; the navigation tree is loaded only when
        /// GetStandCategory is called directly.
        /// </summary>
        public void DownLoad()
        {
            GetCustomerCategory();
        }

        public void Upload()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region 接口之外

        /// <summary>
        /// An IsClass of "0" marks a directory that is expanded one level further; any other value
        /// is treated as a leaf. Below the first level, each entry is inserted before its own
        /// children are requested, and every row gets the ParentID that loadCategory set to the id
        /// it was asked for. Because loadCategory appends descendants of allowed directories to its
        /// result, these loops also visit and insert those deeper entries.
        /// </summary>
        public void GetStandCategory()
        {
            List<category> cate = loadCategory("500788");//取一级类目

            UMCategoryDataTable dt = new UMCategoryDataTable();
            foreach (category c in cate)
            {
                if (c.IsClass == "0")//是目录
                {
                    List<category> cate2 = loadCategory(c.NavigationId);//取二级类目
                    foreach (category c2 in cate2)
                    {
                        UMCategoryBLL.Instance.InsertCategory(PaipaiSetting.UNION_MALL_ID, c2.NavigationId, c2.NavigationName, 0, false, c2.ParentID);

                        if (c2.IsClass == "0")//是目录
                        {
                            List<category> cate3 = loadCategory(c2.NavigationId);//取三级类目
                            foreach (category c3 in cate3)
                            {
                                UMCategoryBLL.Instance.InsertCategory(PaipaiSetting.UNION_MALL_ID, c3.NavigationId, c3.NavigationName, 0, false, c3.ParentID);

                                if (c3.IsClass == "0")//是目录
                                {
                                    List<category> cate4 = loadCategory(c3.NavigationId);//取四级类目
                                    foreach (category c4 in cate4)
                                    {
                                        UMCategoryBLL.Instance.InsertCategory(PaipaiSetting.UNION_MALL_ID, c4.NavigationId, c4.NavigationName, 0, false, c4.ParentID);
                                    }
                                }
                            }
                        }                        
                    }
                }
                // Reached for every first-level entry, directory or not, and only after its whole
                // subtree has been handled, so parents at this level are written after their
                // children.
                UMCategoryBLL.Instance.InsertCategory(PaipaiSetting.UNION_MALL_ID, c.NavigationId, c.NavigationName, 0, false, c.ParentID);
            }
        }

        /// <summary>
        /// 获取店内商品分类
        /// </summary>
        public void GetCustomerCategory()
        {
            

            // sellerUin selects whose shop categories are listed; the charset, format and pureData
            // values equal those in PaipaiSetting but are written out here.
            List<FormField> paras = new List<FormField>();
            paras.Add(new StringField("charset", "utf-8"));
            paras.Add(new StringField("format", "json"));
            paras.Add(new StringField("pureData", "1"));
            paras.Add(new StringField("sellerUin", PaipaiSetting.QQid.ToString()));

            string result = string.Empty;
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/shop/getShopCategoryList.xhtml", paras, null);
            // Example:
            // try{getShopCategoryListSuccess({...});}catch(e1){try{getShopCategoryListFail(e1);}catch(e2){}}
            // becomes {...}. Text wrapped any other way stays as it is, and JObject.Parse throws
            // on it.
            result = filterStr(result);
            JObject JA = JObject.Parse(result);

            // A reply without errorCode makes the JObject indexer return null, so ToString throws;
            // any code other than 0 skips the import with no log.
            if (JA["errorCode"].ToString().Trim() == "0")
            {
                JArray jarray = (JArray)JA["shopCategoryList"];

                for (int i = 0; i < jarray.Count; i++)
                {
                    // The desc field supplies the stored name, and the 1 marks these rows as shop
                    // categories, against the 0 that GetStandCategory passes for navigation
                    // categories.
                    UMCategoryBLL.Instance.InsertCategory(PaipaiSetting.UNION_MALL_ID, jarray[i]["categoryId"].ToString(), (string)jarray[i]["desc"], 1, false, jarray[i]["parentId"].ToString());
                }
            }
        }

        /// <summary>
        /// Returns the children of one navigation id as a flat list, each with ParentID set to the
        /// requested id, and descendants of allowed directories placed right after their parent.
        /// The list is empty when the reply has no errorCode field or no entry matches the pattern.
        /// </summary>
        public List<category> loadCategory(string category)
        {
            #region

            List<FormField> paras = new List<FormField>();
            paras.Add(new StringField("charset", "utf-8"));
            paras.Add(new StringField("format", "json"));
            paras.Add(new StringField("pureData", "1"));
            paras.Add(new StringField("uin", PaipaiSetting.QQid.ToString())); 

            paras.Add(new StringField("navigationId", category));

            string result = string.Empty;
            result = PaiPaiApi.Instance.InvokeOpenApi("http://api.paipai.com/attr/getNavigationChildList.xhtml", paras, null);
            // Quotes become spaces and then every space is dropped, so "navigationName":"A B"
            // turns into navigationName:AB; values lose their inner spaces along with the quotes.
            result = result.Replace('\"', ' ');
            result = result.Replace("\r\n", "" );
            result = result.Replace(" ", "");

            Match m = _errorcode.Match(result);

            List<category> cate = new List<category>();

            // Parsing depends only on an errorCode field being present; the captured digits are
            // not compared here.
            if (m.Success)
            {


                
                
                Match cm = _categoryPattern.Match(result);



                while (cm.Success)
                {
                    category c = new category();
                    c.NavigationId = cm.Groups[1].Value;
                    c.NavigationName = cm.Groups[2].Value;
                    c.IsClass = cm.Groups[3].Value;
                    c.NavProp = cm.Groups[4].Value;
                    c.ParentID = category;
                    cm = cm.NextMatch();
                    cate.Add(c);

                    // Wrapping the id in parentheses keeps partial ids from matching: id 2050
                    // looks for (2050), which the entry (20501) does not contain. Each recursive
                    // call is another API request, and its results go into the same list.
                    if (c.IsClass.ToUpper() == "0" && PaipaiSetting.ALLOW_CATEGORY.Contains("(" + c.NavigationId.Trim() + ")"))
                    {

                        cate.AddRange(loadCategory(c.NavigationId));
                    }

                }

                
            }
            return cate;
            #endregion
        }



        /// <summary>
        /// Holder for one navigation entry; loadCategory fills only the public fields.
        /// </summary>
        public class category
        {
            public category() { }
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

        /// <summary>
        /// Removes fixed callback wrappers by exact text, one Replace for each prefix and one for
        /// each suffix. A wrapper with other spacing or another callback name is left in place.
        /// </summary>
        private string filterStr(string result)
        {
            string str = string.Empty;
            str = result;
            str = str.Replace("try{modifyItemPicSuccess(", "");
            str = str.Replace(");}catch(e1){try{modifyItemPicFail(e1);}catch(e2){}}", "");
            str = str.Replace("try{modifyItemStateSuccess(", "");
            str = str.Replace(");}catch(e1){try{modifyItemStateFail(e1);}catch(e2){}}", "");
            str = str.Replace("try{modifyItemSuccess(", "");
            str = str.Replace(");}catch(e1){try{modifyItemFail(e1);}catch(e2){}}", "");
            str = str.Replace("try{modifyItemSuccess(", "");
            str = str.Replace(");}catch(e1){try{modifyItemFail(e1);}catch(e2){}}", "");
            str = str.Replace("try{getItemSuccess(", "");
            str = str.Replace(");}catch(e1){try{getItemFail(e1);}catch(e2){}}", "");
            str = str.Replace("try{getShopCategoryListSuccess(", "");
            str = str.Replace(");}catch(e1){try{getShopCategoryListFail(e1);}catch(e2){}}", "");
            return str;
        }

        #endregion
    }
}
