/*
 * Tests of UMOnSaleBLL, UMCategoryBLL and UMPropertyBLL against the eshop database behind
 * UMTools.tiger13eshopconn. Each test makes its own site, channel or style ids with NewID, so
 * every read that filters on them sees only that test's rows. Rows the BLL has no writer for are
 * put in with Exec. Stored results the BLL does not expose are read back with DBClient.GetDBData.
 * Where the checks move a record through add, change and remove steps, the asserts are placed so
 * each one pins the state after the step before it.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using Tiger.Common;
using UnionMallBll;
using UnionMallEntity;
using Xunit;
using static UnionMallSync.Tests.TestDb;

namespace UnionMallSync.Tests
{
    public class UMOnSaleCategoryPropertyTests
    {
        [Fact]
        public void PriceOnSaleIsSelectedByItsTypeUntilRemoved()
        {
            string site = NewID("S", 10);
            string style = NewID("A", 10);
            string now = DateTime.Now.ToString();
            // Two rows for the same style differ only in price type. The empty type is the one the
            // short SelectPriceOnSaleByStyle overload returns.
            UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(site, style, "199.00", "", now);
            UMOnSaleBLL.Instance.AddPriceOnSaleByStyle(site, style, "159.00", "promo", now);

            DataTable sale = UMOnSaleBLL.Instance.SelectPriceOnSaleByStyle(site);
            Assert.Single(sale.Rows);
            // Column 1 of the returned row holds the style.
            Assert.Equal(style, sale.Rows[0][1].ToString());
            Assert.Equal("199.00", sale.Rows[0]["price"].ToString());

            // Removing with the empty type leaves the "promo" row of the same style untouched.
            UMOnSaleBLL.Instance.RemovePriceOnSaleByStyle(site, style, "", now);
            Assert.Empty(UMOnSaleBLL.Instance.SelectPriceOnSaleByStyle(site, "", "").Rows);
            // The promotion price is another type and stays on sale.
            Assert.Equal("159.00", UMOnSaleBLL.Instance.SelectPriceOnSaleByStyle(site, style, "promo").Rows[0]["price"].ToString());

            // A price changed from the one kept is reported; a new one is not.
            Assert.Equal("", UMOnSaleBLL.Instance.SaveOnSalePrice(site, "113", style, "99", now));
            // The first save of a price for the style returns "". A later save with another price
            // returns text that holds the old and new values as "99 -> 89".
            Assert.Contains("99 -> 89", UMOnSaleBLL.Instance.SaveOnSalePrice(site, "113", style, "89", now));
        }

        [Fact]
        public void TagOnChannelIsSelectedUntilRemoved()
        {
            string channel = NewID("C", 10);
            string sku = NewID("K", 10);
            UMOnSaleBLL.Instance.AddTagSaleOnChannel(channel, sku, "SLTAG");
            // Adding the same tag twice still leaves one row, as the Single check below shows.
            UMOnSaleBLL.Instance.AddTagSaleOnChannel(channel, sku, "SLTAG");
            // A second tag on the same SKU is kept as a separate row.
            UMOnSaleBLL.Instance.AddTagSaleOnChannel(channel, sku, "SPOST");

            DataTable tagged = UMOnSaleBLL.Instance.SelectTagSaleOnChannel(channel, "", "SLTAG");
            Assert.Single(tagged.Rows);
            Assert.Equal(sku, tagged.Rows[0][0].ToString());

            // Removal is by tag, so the SPOST row of the same SKU survives.
            UMOnSaleBLL.Instance.RemoveTagSaleOnChannel(channel, sku, "SLTAG");
            Assert.Empty(UMOnSaleBLL.Instance.SelectTagSaleOnChannel(channel, "", "SLTAG").Rows);
            Assert.Single(UMOnSaleBLL.Instance.SelectTagSaleOnChannel(channel, sku, "SPOST").Rows);
        }

        [Fact]
        public void StockOnSaleIsClearedThenReadAgainAndChecked()
        {
            string channel = NewID("C", 10);
            UMOnSaleBLL.Instance.SaveOnSaleInvy(channel, "OLD", 7);
            // Clearing the channel removes the OLD row, which is why only two rows remain in the
            // end.
            UMOnSaleBLL.Instance.ClearOnSaleInvy(channel);
            UMOnSaleBLL.Instance.SaveOnSaleInvy(channel, "K1", 5, "A");
            // Saving the same SKU again replaces 5 with 3 rather than adding to it.
            UMOnSaleBLL.Instance.SaveOnSaleInvy(channel, "K1", 3, "A");
            UMOnSaleBLL.Instance.SaveOnSaleInvy2(channel, "K2", 2, "A");
            // SaveOnSaleInvy2 adds the two items A and B together: 2 + 4 = 6.
            UMOnSaleBLL.Instance.SaveOnSaleInvy2(channel, "K2", 4, "B");
            // After the check, every row of the channel has status "Y".
            UMOnSaleBLL.Instance.CheckOnSaleInvy(channel);

            DataTable dt = DBClient.GetDBData("select skuid, quantity, status from um_onsaleinvy where channel = @c order by skuid",
                new[] { new SqlParameter("@c", channel) }, UMTools.tiger13eshopconn).Tables[0];
            Assert.Equal(2, dt.Rows.Count);
            // The same SKU read again keeps the last quantity; SaveOnSaleInvy2 adds up its items.
            Assert.Equal(3, Convert.ToInt32(dt.Rows[0]["quantity"]));
            Assert.Equal(6, Convert.ToInt32(dt.Rows[1]["quantity"]));
            Assert.All(dt.Rows.Cast<DataRow>(), r => Assert.Equal("Y", r["status"].ToString()));
        }

        [Fact]
        public void CategoryInsertedIsTheStylesDefaultFoundAgain()
        {
            string site = NewID("S", 10);
            string style = NewID("A", 10);
            // The category 10 is a root with parent "0", and 1001 is its child.
            UMCategoryBLL.Instance.InsertCategory(site, "10", "Women", 0, true, "0");
            UMCategoryBLL.Instance.InsertCategory(site, "1001", "Dresses", 0, false, "10");
            // Inserting 1001 again with a new name does not change the stored name, as the
            // "Dresses" check below shows.
            UMCategoryBLL.Instance.InsertCategory(site, "1001", "Renamed", 0, false, "10");
            // The categories 77 and 78 are of type 1 and have no parent.
            UMCategoryBLL.Instance.InsertCategory(site, "77", "New in", 1, false, "");
            UMCategoryBLL.Instance.InsertCategory(site, "78", "Sale", 1, false, "");
            // Before the style is linked to any category, the default category is the empty
            // string.
            Assert.Equal(string.Empty, UMCategoryBLL.Instance.GetItemDefaultCategory(site, style));

            Exec("insert into um_stylecategory (site, styleid, categoryid, categorytype) values (@s, @a, '1001', 0), (@s, @a, '77', 1), (@s, @a, '78', 1), (@s, @a, '99', 0)",
                new SqlParameter("@s", site), new SqlParameter("@a", style));
            // 99 is not a category of the site, so only the inserted one is found.
            Assert.Equal("1001", UMCategoryBLL.Instance.GetItemDefaultCategory(site, style));
            // GetTopCategory goes from the style's category 1001 up to its parent 10.
            Assert.Equal("10", UMCategoryBLL.Instance.GetTopCategory(site, style, 0));
            // The style's type 1 categories come back as ids joined by commas.
            Assert.Equal("77,78", UMCategoryBLL.Instance.GetItemCustomerCategory(site, style));
            // Of the site's categories, only 1001 is listed; the root 10 and the type 1 categories
            // 77 and 78 are not.
            Assert.Equal(new[] { "1001" }, UMCategoryBLL.Instance.GetSiteChildCatg(site).ToArray());

            UMProductDS.UMCategoryDataTable mall = UMCategoryBLL.Instance.GetCategory(site, 0);
            // Type 0 holds 10 and 1001 for the site, so two rows come back.
            Assert.Equal(2, mall.Rows.Count);
            DataRow dresses = mall.Select("CategoryID = '1001'")[0];
            // InsertCategory keeps what the site has; InsertUpdateCategory replaces it.
            Assert.Equal("Dresses", dresses["CategoryName"]);
            // IsRoot is stored as a "Y"/"N" text flag.
            Assert.Equal("N", dresses["IsRoot"]);
            UMCategoryBLL.Instance.InsertUpdateCategory(site, "1001", "Renamed", 0, false, "10");
            // After InsertUpdateCategory, the style's type 0 category name reads as the new one.
            Assert.Equal("Renamed", UMCategoryBLL.Instance.GetItemCustomerCategoryName(site, style, 0));
        }

        [Fact]
        public void PropertyValueInsertedIsReadBackWithItsProperty()
        {
            string site = NewID("S", 10);
            string style = NewID("A", 10);
            // The three properties share category 50. Two of them come back from GetSaleProp
            // below, and 13021751 is the one read later as the input property.
            UMPropertyBLL.Instance.InsertProperty(site, "50", "1627207", "颜色", "0", true, true, false, 1, false, 1, "Y");
            UMPropertyBLL.Instance.InsertProperty(site, "50", "20509", "尺码", "0", true, false, false, 1, false, 2, "N");
            UMPropertyBLL.Instance.InsertProperty(site, "50", "13021751", "货号", "", false, false, false, 4, true, 3, "N");
            UMPropertyBLL.Instance.InsertPropValue(site, "50", "1627207", "28341", "黑色", "", false, "", 1, 1);
            // The values are inserted as 28341 and then 28320, but GetValues gives 28320 first.
            UMPropertyBLL.Instance.InsertPropValue(site, "50", "1627207", "28320", "白色", "", false, "", 0, 1);

            UMProductDS.UMPropertyDataTable sale = UMPropertyBLL.Instance.GetSaleProp(site, "50");
            Assert.Equal(2, sale.Rows.Count);
            UMProductDS.UMPropertyRow color = (UMProductDS.UMPropertyRow)sale.Select("IsColorProperty = 'Y'")[0];
            UMProductDS.UMPropertyOptionDataTable values = UMPropertyBLL.Instance.GetValues(site, color.PropertyID, "50");
            Assert.Equal(new[] { "28320", "28341" }, new[] { values.Rows[0]["OptionID"], values.Rows[1]["OptionID"] });
            Assert.Equal("白色", values.Rows[0]["Name"]);
            // Sale property 1 is the colour, 2 the size, 3 none.
            Assert.Equal("1627207", UMPropertyBLL.Instance.GetTBSaleProp("50", 1, site).Rows[0]["upppid"]);
            Assert.Equal("尺码", UMPropertyBLL.Instance.GetTBSaleProp("50", 2, site).Rows[0]["upname"]);
            Assert.Empty(UMPropertyBLL.Instance.GetTBSaleProp("50", 3, site).Rows);
            // GetbrandStatu is true only for a value inserted under that property and category.
            Assert.True(UMPropertyBLL.Instance.GetbrandStatu(site, "1627207", "50", "28341"));
            Assert.False(UMPropertyBLL.Instance.GetbrandStatu(site, "1627207", "50", "99999"));

            // The style's values: an option of a property, and the text of an input property.
            Exec("insert into um_stylecategory (site, styleid, categoryid, categorytype) values (@s, @a, '50', 0);"
                + " insert into um_styleproperty (site, styleid, propertyid, optionid, value) values (@s, @a, '1627207', '28341', null), (@s, @a, '13021751', '', 'A0100')",
                new SqlParameter("@s", site), new SqlParameter("@a", style));
            // Only option-valued properties appear, each as "property:option;" with a trailing
            // semicolon. The text property 13021751 is left out.
            Assert.Equal("1627207:28341;", UMPropertyBLL.Instance.GetProductProps(site, style));
            // Without a style, the ids of the input properties come back; with one, each becomes
            // "property:value".
            Assert.Equal("13021751", UMPropertyBLL.Instance.GetItemCustomerProps(site, "50"));
            Assert.Equal("13021751:A0100", UMPropertyBLL.Instance.GetItemCustomerProps(site, "50", style));
            // GetProductPropsDT pairs each of the style's options with the property name and the
            // value name.
            DataRow named = UMPropertyBLL.Instance.GetProductPropsDT(site, style).Select("Property = '1627207'")[0];
            Assert.Equal("颜色", named["PropName"]);
            Assert.Equal("黑色", named["ValueName"]);
        }
    }
}
