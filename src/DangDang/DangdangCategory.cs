/*
 * Imports the platform's category tree and the shop's own categories into the union-mall store.
 * DownLoad runs GetCategory and then GetCustomerCategory. Each fetches XML, gets its root from
 * GetCategoryXmlRoot, parses CategoryInfo objects with attributes and options, and then inserts
 * categories, properties and property values in a second pass. GetCategory(string) follows the
 * same path but keeps only the category whose ID matches its argument. Both category passes also
 * add fixed-number properties when a category carries a special-attribute code.
 */
using System;
using System.Collections.Generic;
using UnionMallEntity;
using System.Xml;

namespace UnionMallSync.DangDang
{
    /// <summary>
    /// Only the download side of the category sync is implemented here; Upload is empty, so data
    /// only flows into the store.
    /// </summary>
    public class DangdangCategory : Handler, ISyncCategory
    {

        #region ISyncCategories Members
        /// <summary>
        /// In-memory form of one CategoryInfo XML element, built during parsing and read by the
        /// insert pass.
        /// </summary>
        public class CategoryInfo
        {
            public string categoryID;
            public string categoryName;
            /// <summary>
            /// Null when the element has no standardAttribute child; the insert pass checks for
            /// this before adding properties.
            /// </summary>
            public List<AttributeInfo> AttributeList;
            /// <summary>
            /// Trimmed specialAttribute text. It is assigned only inside the standardAttribute
            /// branch, so a category without standard attributes keeps null here and gets no
            /// special properties.
            /// </summary>
            public string specialAttribute;
        }

        public class AttributeInfo
        {
            public string AttributeName;
            /// <summary>
            /// Parsed from fillType; zero becomes false and any other value becomes true in the
            /// flag passed to InsertProperty.
            /// </summary>
            public short FillType;
            /// <summary>
            /// Stays null when the attribute has no optionInfo element, which makes the insert pass
            /// skip value insertion for it.
            /// </summary>
            public List<OptionInfo> OptionList;
        }

        public class OptionInfo
        {
            public string Option;
        }

        public void DownLoad()
        {
            GetCategory();
            GetCustomerCategory();
        }
        #endregion

        public void Upload()
        {
        }

        /// <summary>
        /// Imports every platform category. Parsing finishes before any insert, so a malformed
        /// element throws before anything is written.
        /// </summary>
        private void GetCategory()
        {
            IDictionary<string, string> apiparams = new Dictionary<string, string>();
            string xmlStr = DangdangAPI.Instance.apiclick("dangdang.shop.ddcategory.get", apiparams, null);
            XmlNode root = GetCategoryXmlRoot(xmlStr);
            // The DDCategory child of the root holds the CategoryInfo elements; if it is absent,
            // objnodes is null and the loop below throws.
            XmlNode objnodes = root.SelectSingleNode("DDCategory");

            List<CategoryInfo> catList = new List<CategoryInfo>();
            foreach (XmlNode oinfo in objnodes.SelectNodes("CategoryInfo"))
            {
                CategoryInfo cat = new CategoryInfo();
                // SelectSingleNode returns null for a missing categoryID or categoryName, so the
                // InnerText access throws and aborts the whole import.
                cat.categoryID = oinfo.SelectSingleNode("categoryID").InnerText.Trim();
                cat.categoryName = oinfo.SelectSingleNode("categoryName").InnerText.Trim();
                XmlNode objnode = oinfo.SelectSingleNode("standardAttribute");
                if (objnode != null)
                {
                    if (oinfo.SelectSingleNode("specialAttribute") != null)
                        cat.specialAttribute = oinfo.SelectSingleNode("specialAttribute").InnerText.Trim();
                    else
                        cat.specialAttribute = string.Empty;
                    List<AttributeInfo> attrList = new List<AttributeInfo>();
                    foreach (XmlNode sinfo in objnode.SelectNodes("standardAttributeInfo"))
                    {
                        AttributeInfo attr = new AttributeInfo();
                        attr.AttributeName = sinfo.SelectSingleNode("standardAttributeName").InnerText.Trim();
                        // short.Parse throws on empty or non-numeric fillType text, which also
                        // aborts the import before the insert pass.
                        attr.FillType = short.Parse(sinfo.SelectSingleNode("fillType").InnerText.Trim());
                        List<OptionInfo> oplist = new List<OptionInfo>();
                        XmlNode oinfonode = sinfo.SelectSingleNode("optionInfo");
                        if (oinfonode != null)
                        {
                            foreach (XmlNode opinfo in oinfonode.SelectNodes("option"))
                            {
                                OptionInfo op = new OptionInfo();
                                op.Option = opinfo.InnerText.Trim();
                                oplist.Add(op);
                            }
                            attr.OptionList = oplist;
                        }
                        attrList.Add(attr);
                    }
                    cat.AttributeList = attrList;
                }

                catList.Add(cat);
            }


            //插入分类
            foreach (CategoryInfo cat in catList)
            {
                // Platform categories pass 0 and "0" here, whereas GetCustomerCategory passes 1
                // and an empty string.
                UnionMallBll.UMCategoryBLL.Instance.InsertCategory(DangdangSetting.UNION_MALL_ID, cat.categoryID, cat.categoryName, 0, false, "0");

                if (cat.AttributeList != null)
                {
                    int pos = 1;
                    foreach (var at in cat.AttributeList)
                    {
                        //插入属性
                        pos = Tools.Instance.GetDangDdangPropertyNum(cat.categoryID, at.AttributeName, "");
                        // pos is the number looked up just above from the category ID and
                        // attribute name. It is used both as the property ID string and as the
                        // trailing integer argument, and it is the parent key for this attribute's
                        // values.
                        UnionMallBll.UMPropertyBLL.Instance.InsertProperty(DangdangSetting.UNION_MALL_ID,
                            cat.categoryID, pos.ToString(), at.AttributeName, "0",
                            at.FillType == 0 ? false : true, false, false, 0, false, pos, "");

                        //插入属性值
                        if (at.OptionList != null)
                        {
                            int icount = 1;
                            foreach (var ol in at.OptionList)
                            {
                                // Options whose text is X in any letter case never become property
                                // values.
                                if (ol.Option.ToUpper() == "X")
                                {
                                    continue;
                                }
                                // Each value number is looked up from the category ID, the option
                                // text and the parent property number. It then serves as both the
                                // value ID string and the integer argument.
                                icount = Tools.Instance.GetDangDdangPropertyNum(cat.categoryID, ol.Option, pos.ToString());
                                UnionMallBll.UMPropertyBLL.Instance.InsertPropValue(DangdangSetting.UNION_MALL_ID,
                                    cat.categoryID, pos.ToString(), icount.ToString(), ol.Option, "", false, "N", icount, 0);
                                icount++;
                            }
                        }
                        pos++;
                    }
                }

                // Special attributes add properties with fixed numbers instead of looked-up ones.
                if(!string.IsNullOrEmpty(cat.specialAttribute))
                {
                    // A three-character code adds only the fixed 501 colour property; any longer
                    // code adds that property plus a second one.
                    if(cat.specialAttribute.Length == 3)
                    {
                        UnionMallBll.UMPropertyBLL.Instance.InsertProperty(DangdangSetting.UNION_MALL_ID,
                            cat.categoryID, "501", "颜色", "0",
                            true, true, true, 0, false, 501, "");
                    }
                    else
                    {
                        string attnm = string.Empty;

                        // The three characters at zero-based index 4 carry the second property's
                        // code. For example, if Substring(4, 3) is "503", the property gets ID
                        // "503", integer 503 and the name set here. A code that matches none of
                        // the five checks still produces a property, but with an empty name.
                        if (cat.specialAttribute.Substring(4, 3) == "503")
                            attnm = "尺码";

                        if (cat.specialAttribute.Substring(4, 3) == "504")
                            attnm = "胸围";

                        if (cat.specialAttribute.Substring(4, 3) == "502")
                            attnm = "鞋码";

                        if (cat.specialAttribute.Substring(4, 3) == "513")
                            attnm = "童装尺码";

                        if (cat.specialAttribute.Substring(4, 3) == "512")
                            attnm = "童鞋码";

                        //插入属性
                        UnionMallBll.UMPropertyBLL.Instance.InsertProperty(DangdangSetting.UNION_MALL_ID,
                            cat.categoryID, "501", "颜色", "0",
                            true, true, true, 0, false, 501, "");

                        // int.Parse reads the same three characters for the integer argument, so a
                        // non-numeric code throws here.
                        UnionMallBll.UMPropertyBLL.Instance.InsertProperty(DangdangSetting.UNION_MALL_ID,
                            cat.categoryID, cat.specialAttribute.Substring(4, 3), attnm, "0",
                            true, false, true, 0, false, int.Parse(cat.specialAttribute.Substring(4, 3)), "");
                    }
                }
            }
        }


        /// <summary>
        /// 获取当当分类
        /// </summary>
        /// <param name="catg"></param>
        public void GetCategory(string catg)
        {
            // Downloads the full category list on each call and filters it locally. Parsing and
            // insertion then proceed exactly as in the parameterless overload.
            IDictionary<string, string> apiparams = new Dictionary<string, string>();
            string xmlStr = DangdangAPI.Instance.apiclick("dangdang.shop.ddcategory.get", apiparams, null);
            XmlNode root = GetCategoryXmlRoot(xmlStr);
            XmlNode objnodes = root.SelectSingleNode("DDCategory");

            List<CategoryInfo> catList = new List<CategoryInfo>();
            foreach (XmlNode oinfo in objnodes.SelectNodes("CategoryInfo"))
            {
                CategoryInfo cat = new CategoryInfo();
                cat.categoryID = oinfo.SelectSingleNode("categoryID").InnerText.Trim();
                cat.categoryName = oinfo.SelectSingleNode("categoryName").InnerText.Trim();
                // Only categories whose trimmed ID equals catg reach the insert pass; if none
                // match, nothing is written.
                if (cat.categoryID != catg)
                {
                    continue;
                }
                XmlNode objnode = oinfo.SelectSingleNode("standardAttribute");
                if (objnode != null)
                {
                    if (oinfo.SelectSingleNode("specialAttribute") != null)
                        cat.specialAttribute = oinfo.SelectSingleNode("specialAttribute").InnerText.Trim();
                    else
                        cat.specialAttribute = string.Empty;
                    List<AttributeInfo> attrList = new List<AttributeInfo>();
                    foreach (XmlNode sinfo in objnode.SelectNodes("standardAttributeInfo"))
                    {
                        AttributeInfo attr = new AttributeInfo();
                        attr.AttributeName = sinfo.SelectSingleNode("standardAttributeName").InnerText.Trim();
                        attr.FillType = short.Parse(sinfo.SelectSingleNode("fillType").InnerText.Trim());
                        List<OptionInfo> oplist = new List<OptionInfo>();
                        XmlNode oinfonode = sinfo.SelectSingleNode("optionInfo");
                        if (oinfonode != null)
                        {
                            foreach (XmlNode opinfo in oinfonode.SelectNodes("option"))
                            {
                                OptionInfo op = new OptionInfo();
                                op.Option = opinfo.InnerText.Trim();
                                oplist.Add(op);
                            }
                            attr.OptionList = oplist;
                        }
                        attrList.Add(attr);
                    }
                    cat.AttributeList = attrList;
                }

                catList.Add(cat);
            }


            //插入分类
            foreach (CategoryInfo cat in catList)
            {
                UnionMallBll.UMCategoryBLL.Instance.InsertCategory(DangdangSetting.UNION_MALL_ID, cat.categoryID, cat.categoryName, 0, false, "0");

                if (cat.AttributeList != null)
                {
                    int pos = 1;
                    foreach (var at in cat.AttributeList)
                    {
                        //插入属性
                        pos = Tools.Instance.GetDangDdangPropertyNum(cat.categoryID, at.AttributeName, "");
                        UnionMallBll.UMPropertyBLL.Instance.InsertProperty(DangdangSetting.UNION_MALL_ID,
                            cat.categoryID, pos.ToString(), at.AttributeName, "0",
                            at.FillType == 0 ? false : true, false, false, 0, false, pos, "");

                        //插入属性值
                        if (at.OptionList != null)
                        {
                            int icount = 1;
                            foreach (var ol in at.OptionList)
                            {
                                if (ol.Option.ToUpper() == "X")
                                {
                                    continue;
                                }
                                icount = Tools.Instance.GetDangDdangPropertyNum(cat.categoryID, ol.Option, pos.ToString());
                                UnionMallBll.UMPropertyBLL.Instance.InsertPropValue(DangdangSetting.UNION_MALL_ID,
                                    cat.categoryID, pos.ToString(), icount.ToString(), ol.Option, "", false, "N", icount, 0);
                                icount++;
                            }
                        }
                        pos++;
                    }
                }

                if (!string.IsNullOrEmpty(cat.specialAttribute))
                {
                    if (cat.specialAttribute.Length == 3)
                    {
                        UnionMallBll.UMPropertyBLL.Instance.InsertProperty(DangdangSetting.UNION_MALL_ID,
                            cat.categoryID, "501", "颜色", "0",
                            true, true, true, 0, false, 501, "");
                    }
                    else
                    {
                        string attnm = string.Empty;

                        if (cat.specialAttribute.Substring(4, 3) == "503")
                            attnm = "尺码";

                        if (cat.specialAttribute.Substring(4, 3) == "504")
                            attnm = "胸围";

                        if (cat.specialAttribute.Substring(4, 3) == "502")
                            attnm = "鞋码";

                        if (cat.specialAttribute.Substring(4, 3) == "513")
                            attnm = "童装尺码";

                        if (cat.specialAttribute.Substring(4, 3) == "512")
                            attnm = "童鞋码";

                        //插入属性
                        UnionMallBll.UMPropertyBLL.Instance.InsertProperty(DangdangSetting.UNION_MALL_ID,
                            cat.categoryID, "501", "颜色", "0",
                            true, true, true, 0, false, 501, "");

                        UnionMallBll.UMPropertyBLL.Instance.InsertProperty(DangdangSetting.UNION_MALL_ID,
                            cat.categoryID, cat.specialAttribute.Substring(4, 3), attnm, "0",
                            true, false, true, 0, false, int.Parse(cat.specialAttribute.Substring(4, 3)), "");
                    }
                }
            }
        }

        /// <summary>
        /// Reads the shop's own category list from a separate endpoint and inserts each entry as a
        /// flat category with no properties.
        /// </summary>
        private void GetCustomerCategory()
        {
            #region 获取需要的分类
            string url = "http://api.dangdang.com/v2/getShopCategory.php?gShopID=YOUR_SHOP_ID&";
            string psw = "YOUR_SHOP_ID" + "YOUR_APP_SECRET" + "20131111";
            // The MD5 of the concatenated values is appended as validateString; the URL already
            // ends with an ampersand, so the parameter joins correctly.
            string validateString = DangdangAPI.GetMD5(psw);
            url += "validateString=" + validateString;

            string xmlstr = DangdangAPI.getPageSource(url);
            // The page source is parsed the same way as the API response, and the root's
            // ShopCategory child holds the entries.
            XmlNode root = GetCategoryXmlRoot(xmlstr);
            XmlNode objnodes = root.SelectSingleNode("ShopCategory");
            foreach (XmlNode oinfo in objnodes.SelectNodes("ShopCategoryInfo"))
            {
                string shopCategoryID = oinfo.SelectSingleNode("shopCategoryID").InnerText.Trim();
                string shopCategoryName = oinfo.SelectSingleNode("shopCategoryName").InnerText.Trim();

                // Shop categories pass 1 and an empty string where platform categories pass 0 and
                // "0".
                UnionMallBll.UMCategoryBLL.Instance.InsertCategory(DangdangSetting.UNION_MALL_ID,
                    shopCategoryID, shopCategoryName, 1, false, "");
            }
            #endregion
        }

        /// <summary>
        /// Loads the response into an XmlDocument and returns its document element by selecting its
        /// own name. Empty or malformed text makes LoadXml throw XmlException, which reaches the
        /// caller.
        /// </summary>
        private System.Xml.XmlNode GetCategoryXmlRoot(string response)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(response);
            string root = doc.DocumentElement.Name;
            XmlNode rootNode = doc.SelectSingleNode(root);
            return rootNode;
        }
    }
}
