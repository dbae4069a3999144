/*
 * One colour of a style: its ID and display name.
 */
namespace UnionMallSync.RedBaby
{
	public class RedBabyItemColr
	{
		public string ItemColorID;

		public string ItemColorName;
	}
}
