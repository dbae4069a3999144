/*
 * Holds one style's export data: title, prices, listing label, HTML description, colours, sizes,
 * SKUs with stock, and picture paths.
 */
using System.Collections.Generic;

namespace UnionMallSync.RedBaby
{
	internal class RedBabyItem
	{
		public string brand = "Selbevo/卓尚";

		public string id;

		public string name;

		public decimal ori;

		public decimal curr;

		public string property;

		/// <summary>
		/// Holds the new-listing or update label chosen by loadProduct, not the description text.
		/// </summary>
		public string upitems;

		public string desc;

		public List<RedBabyItemColr> ColorList;

		public List<RedBabyItemSize> SizeList;

		public List<RedBabyItemSkun> SkunList;

		public List<string> Pictures;

		public RedBabyItem()
		{
		}

		public RedBabyItem(string ID, string Name, string Category, decimal Ori, decimal Curr, string Property, string Desc)
		{
			id = ID;
			name = Name;
			ori = Ori;
			curr = Curr;
			property = Property;
			desc = Desc;
		}
	}
}
