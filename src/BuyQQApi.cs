/*
 * Hands out BuyQQClient objects through a static Instance property whose getter runs under a lock
 * on a private object, so concurrent readers enter it one at a time.
 */
using System;

namespace UnionMallSync
{
    public class BuyQQApi
    {
        private static BuyQQClient instance = null;
        /// <summary>
        /// Shared lock object that serializes every access to Instance.
        /// </summary>
        private static readonly System.Object padlock = new System.Object();

        public static BuyQQClient Instance
        {
            get
            {
                lock (padlock)
                {
                    instance = null;
                    if (instance == null)
                    {
                        instance = new BuyQQClient();
                    }
                    return instance;
                }
            }
        }
    }
}
