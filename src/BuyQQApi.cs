using System;

namespace UnionMallSync
{
    public class BuyQQApi
    {
        private static BuyQQClient instance = null;
        private static readonly System.Object padlock = new System.Object();

        /// <summary>
        /// instance is reset before the lock, so every read builds and returns a new BuyQQClient.
        /// </summary>
        public static BuyQQClient Instance
        {
            get
            {
                instance = null;
                lock (padlock)
                {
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
