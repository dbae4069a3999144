/*
 * Static source ID, key and mall identity. Src and Key feed the request signatures.
 */
namespace UnionMallSync.RedBaby
{
	public class RedBabySetting
	{
		public static string Src = "YOUR_SOURCE_ID";

		public static string Key = "YOUR_API_KEY";

		public static string UNION_MALL_ID = "Redbaby";

		public static string UNION_MALL_NAME = "红孩子商城";
	}
}
