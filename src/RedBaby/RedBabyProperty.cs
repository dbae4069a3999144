/*
 * Property sync handler for this mall. Both interface methods throw NotSupportedException, so
 * nothing is synced.
 */
using UnionMallBll;

namespace UnionMallSync.RedBaby
{
	public class RedBabyProperty : global::UnionMallSync.Handler, global::UnionMallSync.ISyncProperty
	{
		public void DownLoad()
		{
			throw new System.NotSupportedException();
		}

		public void Upload()
		{
			throw new System.NotSupportedException();
		}
	}
}
