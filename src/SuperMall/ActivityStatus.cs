/*
 * Supplies fixed text codes for activity states and activity kinds as read-only static properties.
 * Each property returns a private static string field, and the codes carry no logic of their own.
 */
namespace UnionMallSync.SuperMall
{
    /// <summary>
    /// ALL is a state value alongside the three specific states, and it returns the text "ALL".
    /// </summary>
    public static class ActivityStatus
    {
        /// <summary>
        /// 全部
        /// </summary>
        public static string ALL
        {
            get
            {
                return _ALL;
            }
        }

        /// <summary>
        /// 未开始
        /// </summary>
        public static string NotStart
        {
            get
            {
                return _NotStart;
            }
        }

        /// <summary>
        /// 进行中
        /// </summary>
        public static string OnGoing
        {
            get
            {
                return _OnGoing;
            }
        }

        /// <summary>
        /// 已结束
        /// </summary>
        public static string Finished
        {
            get
            {
                return _Finished;
            }
        }

        static string _ALL = "ALL";
        static string _NotStart = "NotStart";
        static string _OnGoing = "OnGoing";
        /// <summary>
        /// Finished yields the text "Close" rather than "Finished", so code matching on activity
        /// state must expect that string.
        /// </summary>
        static string _Finished = "Close";

    }

    public static class ActivityType
    {
        /// <summary>
        /// 促销活动
        /// </summary>
        public static string Promotion
        {
            get
            {
                return _Promotion;
            }
        }

        /// <summary>
        /// 电子券活动
        /// </summary>
        public static string Ecoupon
        {
            get
            {
                return _Ecoupon;
            }
        }

        /// <summary>
        /// Promotion and Ecoupon each return their own property name as text.
        /// </summary>
        static string _Promotion = "Promotion";
        static string _Ecoupon = "Ecoupon";
    }
}
