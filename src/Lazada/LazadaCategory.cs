/*
 * Pulls Lazada category data for a market and writes it through UMLazadaProductBll. Two kinds of
 * data are handled: the category tree below the top-level fashion node, and the selectable
 * attributes with their options for one category. The tree is walked depth-first, and each node is
 * saved before its children, so a parent row always precedes its descendants. Mall ids are built
 * from the market code, and the lookups and the attribute path map MY to plain LAZADA. Failures
 * after the request are caught and printed to the console rather than raised.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnionMallSync.Lazada.bean;
using UnionMallSync.Lazada.bean.attribute;

namespace UnionMallSync.Lazada
{
    public class LazadaCategory
    {

        /// <summary>
        /// Created on the first read of Instance; later reads return the same object.
        /// </summary>
        private static LazadaCategory lazadacategory;
        private LazadaCategory()
        {
        }


        public static LazadaCategory Instance
        {
            get
            {
                if (lazadacategory == null)
                {
                    lazadacategory = new LazadaCategory();
                }
                return lazadacategory;
            }
        }

        /// <summary>
        /// 获取类目树并保存到数据库
        /// </summary>
        public void GetCategoryTree(string marketid)
        {
            // Posts GetCategoryTree with no parameters. Only top-level nodes named fashion, in any
            // letter case, are kept; the fashion node itself is not stored, and its children are
            // saved as roots.
            string action = "GetCategoryTree";
            List<KeyValuePair<string, string>> content = new List<KeyValuePair<string, string>>();
            string str = LazadaWebUtil.instance.MakeReuqestByPost(marketid, action, content);
            try
            {
                // The request runs before the try, so only parsing and saving failures are caught
                // and printed here.
                JObject jsonObject = JObject.Parse(str);
                string ads = jsonObject.ToString();
                JsonSerializerSettings setting = new JsonSerializerSettings();

                CategoryTree requestRoot = Newtonsoft.Json.JsonConvert.DeserializeObject<CategoryTree>(jsonObject.ToString());
                // A null at any level of the response ends the method with nothing saved.
                if (requestRoot != null)
                    if (requestRoot.SuccessResponse != null)
                        if (requestRoot.SuccessResponse.Body != null)
                        {
                            List<CategoryTree.ChildrenItem> Body = requestRoot.SuccessResponse.Body;
                            foreach (CategoryTree.ChildrenItem item in Body)
                            {
                                if (item.name.ToLower() == "fashion")
                                {
                                    Console.WriteLine(item.categoryId + "   " + item.name);
                                    // Here the mall id is always LAZADA_ plus the market code, so
                                    // SG gives LAZADA_SG. Unlike the lookups below, MY is not
                                    // special-cased.
                                    string mallid = "LAZADA_" + marketid ;
                                    SaveAllChildrenItems_insertOrUpdateUncatg(mallid, -1, item.children);
                                }
                            }
                        }

            }
            catch (Exception ex)
            {
                Console.WriteLine("GetCategoryTree:" + ex.Message);
            }
        }

        /// <summary>
        /// 往数据库中添加数据
        /// </summary>
        /// <param name="parentCategoryId"></param>
        /// <param name="childrenItems"></param>
        private void SaveAllChildrenItems_insertOrUpdateUncatg(string marketid, int parentCategoryId, List<CategoryTree.ChildrenItem> childrenItems)
        {

            // Depth-first: each node is saved before the walk recurses into its children, with the
            // node's own categoryId passed as their parent; -1 marks the top level.
            for (int n = 0; n < childrenItems.Count; n++)
            {
                CategoryTree.ChildrenItem item = childrenItems[n];

                insertOrUpdateUncatg(marketid, parentCategoryId, item);

                //递归调用自己  如果此次不是树节点
                if (item.children != null && item.children.Count > 0)
                {
                    SaveAllChildrenItems_insertOrUpdateUncatg(marketid, item.categoryId, item.children);
                }
            }
        }

        private void insertOrUpdateUncatg(string marketid, int parentCategoryId, CategoryTree.ChildrenItem childrenItem)
        {

            string var_parent_id = "";
            // The top-level marker -1 is stored as parent id "0"; the trailing 0 argument is the
            // same for every row.
            if (parentCategoryId == -1)
            {
                var_parent_id = "0";
            }
            else
            {
                var_parent_id = parentCategoryId.ToString();
            }
            Console.WriteLine(childrenItem.categoryId.ToString() + "   " + childrenItem.name + "     " + var_parent_id);
            UnionMallBll.UMLazadaProductBll.Instance.InsertOrUpdateLazadaCatg(marketid, childrenItem.categoryId.ToString(), childrenItem.name, var_parent_id, 0);// 更新类目
        }

        /// <summary>
        /// 往数据库中添加数据
        /// </summary>
        /// <param name="parentCategoryId"></param>
        /// <param name="childrenItems"></param>
        private void SaveAllChildrenItems(string marketid, int parentCategoryId, List<CategoryTree.ChildrenItem> childrenItems)
        {

            // Same depth-first walk as above, but each node is stored through SaveChildrenItemSql,
            // which also records the leaf and var flags.
            for (int n = 0; n < childrenItems.Count; n++)
            {
                CategoryTree.ChildrenItem item = childrenItems[n];

                SaveChildrenItemSql(marketid, parentCategoryId, item);

                //递归调用自己  如果此次不是树节点
                if (item.children != null && item.children.Count > 0)
                {
                    SaveAllChildrenItems(marketid, item.categoryId, item.children);
                }
            }
        }

        private void SaveChildrenItemSql(string marketid, int parentCategoryId, CategoryTree.ChildrenItem childrenItem)
        {
            string is_leaf = "";
            string var = "";
            string var_parent_id = "";
            // Here the top level gets an empty parent id instead of "0". The leaf and var flags
            // become Y or N, and the update flag is always N.
            if (parentCategoryId == -1)
            {
                var_parent_id = "";
            }
            else
            {
                var_parent_id = parentCategoryId.ToString();
            }
            if (childrenItem.leaf)
            {
                is_leaf = "Y";
            }
            else
            {
                is_leaf = "N";
            }
            if (childrenItem.var)
            {
                var = "Y";
            }
            else
            {
                var = "N";
            }
            string update = "N";
            UnionMallBll.UMLazadaProductBll.Instance.InsertLazadaCategoryTree(marketid, childrenItem.categoryId.ToString(), childrenItem.name, is_leaf, var, var_parent_id, update);
        }

        /// <summary>
        /// 获取所有最底层的CateGory
        /// </summary>
        public List<string> GetAllLadadaCategoryID(string marketid)
        {
            // MY maps to the mall id LAZADA; any other code becomes LAZADA_ plus the code, so TH
            // gives LAZADA_TH.
            string mallid = "LAZADA_" + marketid;
            if (marketid == "MY")
                mallid = "LAZADA";

            return UnionMallBll.UMLazadaProductBll.Instance.GetAllLazadaProperty(mallid);
        }

        /// <summary>
        /// 获取所有最底层的CateGory
        /// </summary>
        public List<string> GetAllLadadaCategoryIDByMarket(string marketid)
        {
            // Passes the market code straight through, with no mall-id mapping.
            return UnionMallBll.UMLazadaProductBll.Instance.GetAllLazadaCategoryByMarket(marketid);
        }

        /// <summary>
        /// 返回所有的GetCategoryAttributes属性
        /// </summary>
        public void GetCategoryAttributes(string marketid, string catgid, ref string msg)
        {
            string mallid = "LAZADA_" + marketid;
            if (marketid == "MY")
                mallid = "LAZADA";

            // Requests the attributes of one category, sending catgid as PrimaryCategory under the
            // raw market code; the rows are stored under the mapped mall id.
            string action = "GetCategoryAttributes";
            KeyValuePair<string, string> keyValue = new KeyValuePair<string, string>("PrimaryCategory", catgid);
            List<KeyValuePair<string, string>> content = new List<KeyValuePair<string, string>>();
            content.Add(keyValue);
            string str = LazadaWebUtil.instance.MakeReuqestByPost(marketid, action, content);
            try
            {
                JObject jsonObject = JObject.Parse(str);
                string ads = jsonObject.ToString();
                JsonSerializerSettings setting = new JsonSerializerSettings();

                LazadaAttributeResponse requestRoot = Newtonsoft.Json.JsonConvert.DeserializeObject<LazadaAttributeResponse>(jsonObject.ToString());
                if (requestRoot == null)
                    return;
                // An ErrorResponse stops the method after a console message, and msg is left
                // untouched.
                if (requestRoot.ErrorResponse != null)
                {
                    Console.WriteLine("GetCategoryAttributes失败");
                    return;
                }
                if (requestRoot.SuccessResponse != null)
                {
                    List<BodyItem> BodyItemList = requestRoot.SuccessResponse.Body;
                    List<BodyItem> BodyItemList2 = new List<BodyItem>();

                    #region 判断属性是否存在，如果不存在添加 第一步筛选属性是否是可以使用的
                    foreach (BodyItem item in BodyItemList)
                    {   //去除空option元的数据
                        // Attributes without options are dropped, so only selectable attributes
                        // reach the database step.
                        if (item.options == null || item.options.Count == 0)
                        {

                        }
                        else
                        {   //筛选有用的Body
                            // Drops fields by exact name, such as name, brand, size or quantity,
                            // or by substring, such as price, package_, warranty, delivery,
                            // number_ or special_. Only image and hazmat are matched
                            // case-insensitively. Example: warranty_type falls to the warranty
                            // substring, and Image_Main is dropped after lower-casing.
                            if (!(item.name == "short_description" || item.name == "name" || item.name == "brand" || item.name == "model" ||
                                item.name == "SellerSku" || item.name.Contains("warranty") || item.name == "name_ms" || item.name.Contains("price") ||
                                item.name.Contains("package_") || item.name == "tax_class" || item.name == "size" || item.name == "quantity" || 
                                item.name == "color_family" || item.name.Contains("number_") || item.name.Contains("delivery") || item.name.Contains("special_")
                                ||item.name.ToLower().Contains("image") || item.name.ToLower().Contains("hazmat")
                                ))
                            {
                                BodyItemList2.Add(item);
                            }
                        }

                    }
                    #endregion

                    #region 将最终的属性写进数据库
                    Console.WriteLine("catgid==" + catgid);
                    foreach (BodyItem item in BodyItemList2)
                    {
                        Console.WriteLine(item.name);
                        string origenID = string.Empty;
                        // When the attribute already exists, its stored id goes into msg. After
                        // the loop, msg therefore holds the id of the last existing attribute
                        // seen; existing attributes get no option sync.
                        bool yes = UnionMallBll.UMLazadaProductBll.Instance.IsExistLazadaProperty(mallid, catgid, item.name, ref origenID);
                        if (yes)
                        {
                            msg = origenID;
                        }
                        else
                        {   //如果该属性不存在，那么添加该记录
                            string IsMaranatory = string.Empty;
                            int IsMandatory = item.isMandatory;  //判断是否是必填的
                            // isMandatory 1 becomes Y; any other value becomes N.
                            if (IsMandatory == 1)
                                IsMaranatory = "Y";
                            else
                                IsMaranatory = "N";
                            //商品参数类型，1-多选（[5,21,11]）2-下拉（100）4-文本（Long）
                            int attrType = 0;   //属性类型
                            // Maps the Lazada input type to the local codes listed above: richText
                            // and text give 4, singleSelect gives 2, multiSelect gives 1, and any
                            // other type stays 0.
                            string sType = item.inputType;
                            if (sType == "richText")
                            {
                                attrType = 4;
                            }
                            else if (sType == "text")
                            {
                                attrType = 4;
                            }
                            else if (sType == "singleSelect")
                            {
                                attrType = 2;
                            }
                            else if (sType == "multiSelect")
                            {
                                attrType = 1;
                            }
                            string attID = UnionMallBll.UMLazadaProductBll.Instance.InsertLazadaProperty(mallid, catgid, item.name, "", IsMaranatory, attrType);

                            StringBuilder optionid = new StringBuilder();
                            // Options are written only when the insert returned an id. Each option
                            // name is inserted if it is not yet present for this mall, category
                            // and attribute.
                            if (!string.IsNullOrEmpty(attID))
                            {
                                //只有下拉表格中的才有enmu值
                                if (item.options != null)
                                {

                                    foreach (Option citem in item.options)
                                    {
                                        string orgOptionid = string.Empty;
                                        if (!UnionMallBll.UMLazadaProductBll.Instance.IsExistLazadaOption(mallid, catgid, attID, citem.name, ref orgOptionid))
                                        {
                                            UnionMallBll.UMLazadaProductBll.Instance.InsertLazadaOption(mallid, catgid, attID, item.name, citem.name, attrType, ref orgOptionid);
                                            if (!string.IsNullOrEmpty(orgOptionid))
                                            {
                                                optionid.Append(orgOptionid).Append("\t");
                                            }
                                        }
                                        else
                                        {
                                            optionid.Append(orgOptionid).Append("\t");
                                        }
                                    }
                                }


                            }
                        }
                    }
                    #endregion
                    // Runs once, after every attribute has been processed, for the whole mall id,
                    // and only when the reply was a success.
                    UnionMallBll.UMLazadaProductBll.Instance.UpdatePropertyID_LazadaProperty(mallid);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }


    }
}
