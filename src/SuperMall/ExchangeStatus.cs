/*
 * Exposes exchange state codes as read-only static properties, and each returns a private static
 * string whose text matches the property name.
 */
namespace UnionMallSync.SuperMall
{
    public static class ExchangeStatus
    {
        public static string ALL
        {
            get
            {
                return _ALL;
            }
        }

        public static string NonConfirm
        {
            get
            {
                return _NonConfirm;
            }
        }

        public static string NonClose
        {
            get
            {
                return _NonClose;
            }
        }

        public static string Close
        {
            get
            {
                return _Close;
            }
        }

        /// <summary>
        /// ALL sits beside the three specific states, and Close has the same text as
        /// ActivityStatus.Finished.
        /// </summary>
        static string _ALL = "ALL";
        static string _NonConfirm = "NonConfirm";
        static string _NonClose = "NonClose";
        static string _Close = "Close";
    }
}
