/*
 * Pulls category data from the LEFENG API and stores it through the union-mall category and
 * property layers or in the lfcasn table. DownLoad runs only GetCustomerCategory, which first
 * inserts the top-level directory entries and then, from the same response, each item's child
 * directories under that item's pid, all at level 1. downloadColor and downloadSize write colors
 * and sizes into lfcasn with lftype 0 and 1. downloadcatg stores authorized categories at level 0.
 * GetNormalProp asks for categories with the same level 0 and passes each one that survives its
 * filters to PropertiesAdd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tiger.Common;

namespace UnionMallSync.LEFENG
{
    /// <summary>
    /// Category sync for LEFENG that supports the download direction only.
    /// </summary>
    public class LEFENGCategory : Handler,ISyncCategory
    {
        /// <summary>
        /// Only the supplier's backend directory is fetched here; colors, sizes, authorized
        /// categories and properties are not.
        /// </summary>
        public void DownLoad()
        {
            GetCustomerCategory();
        }

        public void Upload()
        {
            // Every upload attempt throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Connection string used only by the raw SQL writes to lfcasn.
        /// </summary>
        string constring = Tools.tiger13eshopconn;

        /// <summary>
        /// 下载色值
        /// </summary>
        private void downloadColor()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // The dictionary is empty, so the method name alone selects what the API returns.
            string result = LEFENGApi.Instance.ClientPOST("lefeng.item.init.sku.color", dictionary);

            JObject jdata = (JObject)((JObject)JObject.Parse(result))["sku_color_response"];
            JArray jcategories = (JArray)jdata["sku_colors"];
            for (int i = 0, j = jcategories.Count; i < j; i++)
            {
                string id = Tools.Instance.Analysis(jcategories[i]["id"].ToString()).Trim();
                string name = Tools.Instance.Analysis(jcategories[i]["name"].ToString()).Trim();
                // The if not exists guard inserts each (lflfid, lftype) pair once, so repeated
                // downloads add no duplicates, but a renamed entry keeps its old name. The N
                // prefix stores the name as Unicode.
                string sql = "if not exists (select * from lfcasn where lflfid = '{0}' and lftype = '{1}') insert lfcasn (lflfid,lfname,lftype) values('{0}',N'{2}','{1}')";
                // Single quotes are doubled so a value such as O'Neil becomes O''Neil inside the
                // SQL literal. lftype 0 marks colors.
                sql = string.Format(sql, id.Replace("'", "''"), "0", name.Replace("'", "''"));
                DBClient.NonQuery(sql, constring);
            }
        }

        /// <summary>
        /// 下载尺码
        /// </summary>
        private void downloadSize()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            string result = LEFENGApi.Instance.ClientPOST("lefeng.item.init.sku.size", dictionary);

            JObject jdata = (JObject)((JObject)JObject.Parse(result))["sku_size_response"];
            JArray jcategories = (JArray)jdata["sku_sizes"];
            for (int i = 0, j = jcategories.Count; i < j; i++)
            {
                string id = Tools.Instance.Analysis(jcategories[i]["id"].ToString()).Trim();
                string name = Tools.Instance.Analysis(jcategories[i]["name"].ToString()).Trim();
                string sql = "if not exists (select * from lfcasn where lflfid = '{0}' and lftype = '{1}') insert lfcasn (lflfid,lfname,lftype) values('{0}',N'{2}','{1}')";
                // lftype 1 marks sizes, so the same id can be stored once as a color and once as a
                // size.
                sql = string.Format(sql, id.Replace("'", "''"), "1", name.Replace("'", "''"));
                DBClient.NonQuery(sql, constring);
            }
        }

        /// <summary>
        /// 授权品牌下载类目
        /// </summary>
        private void downloadcatg()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            string result = LEFENGApi.Instance.ClientPOST("lefeng.itemcats.authorize.get", dictionary);

            JObject jdata = (JObject)((JObject)JObject.Parse(result))["auth_brands_cats_response"];
            JArray jcategories = (JArray)jdata["cats"];
            for (int i = 0, j = jcategories.Count; i < j; i++)
            {
                string cid = Tools.Instance.Analysis(jcategories[i]["cid"].ToString()).Trim();
                string name = Tools.Instance.Analysis(jcategories[i]["name"].ToString()).Trim();
                string parentid = Tools.Instance.Analysis(jcategories[i]["parent_cid"].ToString()).Trim();
                // True only when is_parent_cid is exactly "1"; this value is passed as the leaf
                // argument.
                bool CategoryIsLeaf = (Tools.Instance.Analysis(jcategories[i]["is_parent_cid"].ToString()) == "1");

                // Level 0 keeps these authorized categories apart from the level 1 directory
                // entries written by GetCustomerCategory.
                UnionMallBll.UMCategoryBLL.Instance.InsertCategory(LEFENGSetting.UNION_MALL_ID,
                    cid,
                    name,
                    0,
                    CategoryIsLeaf,
                    parentid);
            }
        }

        /// <summary>
        /// normal类目下载标签属性值
        /// </summary>
        private void GetNormalProp()
        {
            UnionMallEntity.UMProductDS.UMCategoryDataTable dt = UnionMallBll.UMCategoryBLL.Instance.GetCategory(LEFENGSetting.UNION_MALL_ID, 0);
            foreach (UnionMallEntity.UMProductDS.UMCategoryRow row in dt.Rows)
            {
                string cid = row["CategoryID"].ToString();
                // Hidden rows, root rows and rows already mapped to an EshopCategoryID are
                // skipped, so only visible, unmapped, non-root categories get properties.
                if (row["ucvisb"].ToString() == "N") continue;
                if (row["IsRoot"].ToString() == "Y") continue;
                if (row["EshopCategoryID"].ToString().Trim() != "") continue;
                PropertiesAdd(cid);
            }
        }


        private void PropertiesAdd(string cid)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // The category id is sent under the key "lastid".
            dictionary.Add("lastid", cid);
            string result = LEFENGApi.Instance.ClientPOST("lefeng.item.init.product.spec", dictionary);
            // Any response text containing errInfoList skips this category without throwing, so
            // one failing category does not stop the loop in GetNormalProp.
            if (result.Contains("errInfoList")) return;
            JObject jdata = (JObject)((JObject)JObject.Parse(result))["directory_spec_response"];
            JArray jcategories = (JArray)jdata["directory_spec_vos"];

            for (int i = 0, j = jcategories.Count; i < j; i++)
            {
                string propid = Tools.Instance.Analysis(jcategories[i]["id"].ToString());
                string propname = Tools.Instance.Analysis(jcategories[i]["name"].ToString());
                // Every property is stored with order 1 and no alias flag.
                int orders = 1;
                bool isAlis = false;
                UnionMallBll.UMPropertyBLL.Instance.InsertProperty(LEFENGSetting.UNION_MALL_ID,
                    cid, propid, propname, "", isAlis, false, false, orders, false, 0, "");

                // The values array is read back from its string form.
                JArray jpec_values_vos = JArray.Parse(jcategories[i]["values"].ToString());
                if (jpec_values_vos != null)
                {
                    for (int k = 0; k < jpec_values_vos.Count; k++)
                    {
                        string valueAlias = Tools.Instance.Analysis(jpec_values_vos[k].ToString());
                        // Value ids are positional: for values ["Red","Blue"], k = 0 gives id "1"
                        // and k = 1 gives "2". If the API changes the order of values, their ids
                        // change too.
                        UnionMallBll.UMPropertyBLL.Instance.InsertPropValue(LEFENGSetting.UNION_MALL_ID,
                            cid, propid, (k + 1).ToString(), valueAlias, "", false, "N", 0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// 下载供应商后台的后台类目。
        /// </summary>
        private void GetCustomerCategory()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();            
            string result = LEFENGApi.Instance.ClientPOST("lefeng.item.init.directory", dictionary);


            // The response is used twice: shop_direcory_vos for top-level entries, and item for
            // children.
            JObject jdata = (JObject)((JObject)JObject.Parse(result))["directory_response"];
            JArray jcategories = (JArray)jdata["shop_direcory_vos"];
            for (int i = 0, j = jcategories.Count; i < j; i++)
            {
                string cid = Tools.Instance.Analysis(jcategories[i]["id"].ToString()).Trim();
                string name = Tools.Instance.Analysis(jcategories[i]["name"].ToString()).Trim();

                // Top-level entries get level 1, leaf false and an empty parent id.
                UnionMallBll.UMCategoryBLL.Instance.InsertCategory(LEFENGSetting.UNION_MALL_ID,
                    cid,
                    name,
                    1,
                    false,
                    "");
            }

            // Each item carries a parent pid and its child_directory array, so children are linked
            // to parents inserted by the first loop.
            jcategories = (JArray)jdata["item"];
            for (int i = 0, j = jcategories.Count; i < j; i++)
            {
                string pid = Tools.Instance.Analysis(jcategories[i]["pid"].ToString()).Trim();
                JArray jchild_directory = JArray.Parse(jcategories[i]["child_directory"].ToString());
                if (jchild_directory != null)
                {
                    for (int l = 0; l < jchild_directory.Count; l++)
                    {
                        // Child ids and names are not trimmed, unlike the top-level ones above.
                        string cid = Tools.Instance.Analysis(jchild_directory[l]["id"].ToString());
                        string name = Tools.Instance.Analysis(jchild_directory[l]["name"].ToString());
                        UnionMallBll.UMCategoryBLL.Instance.InsertCategory(LEFENGSetting.UNION_MALL_ID,
                            cid,
                            name,
                            1,
                            false,
                            pid);
                    }
                }
            }
        }
    }
}
