/*
 * One SKU with its stock count kept as text.
 */
namespace UnionMallSync.RedBaby
{
	public class RedBabyItemSkun
	{
		public string SkunID;

		public string Inventory;
	}
}
