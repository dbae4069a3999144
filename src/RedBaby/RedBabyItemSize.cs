/*
 * One size of a style: its ID and display name.
 */
namespace UnionMallSync.RedBaby
{
	public class RedBabyItemSize
	{
		public string ItemSizeID;

		public string ItemSizeName;
	}
}
