/*
 * Holds a brand record as three string properties: name, brand id and global identifier.
 */
namespace UnionMallSync.LazadaNew.Bean
{
	public class LazadaBrand
	{
		public string name
		{
			get;
			set;
		}

		public string brand_id
		{
			get;
			set;
		}

		public string global_identifier
		{
			get;
			set;
		}
	}
}
