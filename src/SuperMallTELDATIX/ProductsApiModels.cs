/*
 * Supplies fixed text codes for product, order, shipping, search-date, cancel, return, exchange
 * and activity values, with one static class for each kind. Each public getter only returns a
 * private static field set by its initializer. Those initializers run before any getter of the
 * class can be read, so declaring the fields after the properties does no harm. Every code equals
 * its property name except ActivityStatus.Finished, which returns "Close". The same text recurs
 * across classes, such as "ALL", "NonClose" and "Close", so a bare string does not show which
 * class it came from.
 */
namespace UnionMallSync.SuperMallTELDATIX
{ 
    /// <summary>
    /// 商品類型
    /// </summary>
    public static class ProductType
    {
        /// <summary>
        /// 加購
        /// </summary>
        public static string Addon
        {
            // The getter adds no logic: each read returns the field as stored, with no copy,
            // trimming or case change.
            get
            {
                return _Addon;
            }
        }

        /// <summary>
        /// 贈品
        /// </summary>
        public static string Freebie
        {
            get
            {
                return _Freebie;
            }
        }

        /// <summary>
        /// The fields are private but not readonly, so only code inside this class could change
        /// them, and the class as shown never does, which keeps each value fixed.
        /// </summary>
        private static string _Addon = "Addon";
        private static string _Freebie = "Freebie";
    }

    /// <summary>
    /// 商品狀態
    /// </summary>
    public static class ProductStatus
    {
        /// <summary>
        /// 上架
        /// </summary>
        public static string Online
        {
            // "Online" is also the prefix of the next two codes, so code that tells status apart
            // by prefix must compare the whole string.
            get
            {
                return _Online;
            }
        }

        /// <summary>
        /// 上架、但庫存低於安全庫存天數
        /// </summary>
        public static string OnlineLowstock
        {
            get
            {
                return _OnlineLowstock;
            }
        }

        /// <summary>
        /// 上架、但庫存為0
        /// </summary>
        public static string OnlineNostock
        {
            get
            {
                return _OnlineNostock;
            }
        }

        /// <summary>
        /// 下架
        /// </summary>
        public static string Offline
        {
            get
            {
                return _Offline;
            }
        }

        /// <summary>
        /// 未上架
        /// </summary>
        public static string NotOnline
        {
            get
            {
                return _NotOnline;
            }
        }

        /// <summary>
        /// A prefix test such as StartsWith("Online") matches these three codes but not
        /// "NotOnline", which does not start with "Online".
        /// </summary>
        private static string _Online = "Online";
        private static string _OnlineLowstock = "OnlineLowstock";
        private static string _OnlineNostock = "OnlineNostock";
        private static string _Offline = "Offline";
        private static string _NotOnline = "NotOnline";

    }

    /// <summary>
    /// 訂單狀態
    /// </summary>
    public static class OrderType
    {
        /// <summary>
        /// 全部
        /// </summary>
        public static string All
        {
            // Returns "All" in mixed case, unlike the "ALL" used by OrderStatus, CancelReason,
            // ReturnStatus, ExchangeStatus and ActivityStatus, so a case-sensitive comparison
            // treats the two as different.
            get
            {
                return _All;
            }
        }

        /// <summary>
        /// 未出貨
        /// </summary>
        public static string NonShipping
        {
            get
            {
                return _NonShipping;
            }
        }

        /// <summary>
        /// 出貨通知
        /// </summary>
        public static string Shipping
        {
            get
            {
                return _Shipping;
            }
        }

        /// <summary>
        /// 未結案
        /// </summary>
        public static string NonClose
        {
            get
            {
                return _NonClose;
            }
        }

        private static string _All = "All";
        /// <summary>
        /// "NonClose" here has the same text as ReturnStatus.NonClose and ExchangeStatus.NonClose,
        /// so the string alone does not show which kind of record it refers to.
        /// </summary>
        private static string _NonShipping = "NonShipping";
        private static string _Shipping = "Shipping";
        private static string _NonClose = "NonClose";
    }

    /// <summary>
    /// 配送方式
    /// </summary>
    public static class ShippingType
    {
        /// <summary>
        /// 宅配
        /// </summary>
        public static string HomeDelivery
        {
            get
            {
                return _HomeDelivery;
            }
        }

        /// <summary>
        /// 超商取貨
        /// </summary>
        public static string StoreDelivery
        {
            get
            {
                return _StoreDelivery;
            }
        }

        /// <summary>
        /// Only two codes are defined here, so any other shipping text matches neither property.
        /// </summary>
        private static string _HomeDelivery = "HomeDelivery";
        private static string _StoreDelivery = "StoreDelivery";
    }

    /// <summary>
    /// 搜尋日期
    /// </summary>
    public static class DateType
    {
        /// <summary>
        /// 搜尋日期-轉單日
        /// </summary>
        public static string TransferDate
        {
            get
            {
                return _TransferDate;
            }
        }

        /// <summary>
        /// 搜尋日期-最晚出貨期限
        /// </summary>
        public static string LastShippingDate
        {
            get
            {
                return _LastShippingDate;
            }
        }

        /// <summary>
        /// These values name a date field to search on; they are not dates themselves and carry no
        /// date format.
        /// </summary>
        private static string _TransferDate = "TransferDate";
        private static string _LastShippingDate = "LastShippingDate";
    }

    /// <summary>
    /// 狀態
    /// </summary>
    public static class OrderStatus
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
        /// 新建
        /// </summary>
        public static string NEW
        {
            get
            {
                return _NEW;
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public static string CANCEL
        {
            get
            {
                return _CANCEL;
            }
        }

        /// <summary>
        /// The codes are upper case, so with ordinal comparison "New" or "Cancel" match neither NEW
        /// nor CANCEL, and ReturnStatus.Cancel ("Cancel") differs from CANCEL here.
        /// </summary>
        private static string _ALL = "ALL";
        private static string _NEW = "NEW";
        private static string _CANCEL = "CANCEL";
    }

    /// <summary>
    /// 取消原因
    /// </summary>
    public static class CancelReason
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
        /// 消費者取消
        /// </summary>
        public static string CancelByBuyer
        {
            get
            {
                return _CancelByBuyer;
            }
        }

        /// <summary>
        /// 逾期未取
        /// </summary>
        public static string Overdue
        {
            get
            {
                return _Overdue;
            }
        }

        /// <summary>
        /// 商家取消
        /// </summary>
        public static string CancelBySeller
        {
            get
            {
                return _CancelBySeller;
            }
        }

        /// <summary>
        /// 其他
        /// </summary>
        public static string Others
        {
            get
            {
                return _Others;
            }
        }

        /// <summary>
        /// ALL shares its text with the ALL codes of OrderStatus, ReturnStatus, ExchangeStatus and
        /// ActivityStatus, while the other four codes are specific reasons.
        /// </summary>
        private static string _ALL = "ALL";
        private static string _CancelByBuyer = "CancelByBuyer";
        private static string _Overdue = "Overdue";
        private static string _CancelBySeller = "CancelBySeller";
        private static string _Others = "Others";
    }

    /// <summary>
    /// 退貨狀態
    /// </summary>
    public static class ReturnStatus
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
        /// 未結案
        /// </summary>
        public static string NonClose
        {
            get
            {
                return _NonClose;
            }
        }

        /// <summary>
        /// 結案
        /// </summary>
        public static string Close
        {
            get
            {
                return _Close;
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public static string Cancel
        {
            get
            {
                return _Cancel;
            }
        }

        /// <summary>
        /// Close here has the same text as ExchangeStatus.Close and as ActivityStatus.Finished.
        /// </summary>
        private static string _ALL = "ALL";
        private static string _NonClose = "NonClose";
        private static string _Close = "Close";
        private static string _Cancel = "Cancel";
    }

    /// <summary>
    /// 換貨狀態
    /// </summary>
    public static class ExchangeStatus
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
        /// 未確認
        /// </summary>
        public static string NonConfirm
        {
            // NonConfirm appears only in this class, while the other three codes also occur in
            // ReturnStatus.
            get
            {
                return _NonConfirm;
            }
        }

        /// <summary>
        /// 未結案
        /// </summary>
        public static string NonClose
        {
            get
            {
                return _NonClose;
            }
        }

        /// <summary>
        /// 結案
        /// </summary>
        public static string Close
        {
            get
            {
                return _Close;
            }
        }

        private static string _ALL = "ALL";
        private static string _NonConfirm = "NonConfirm";
        private static string _NonClose = "NonClose";
        private static string _Close = "Close";
    }

    /// <summary>
    /// 活動狀態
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
        /// 尚未開始
        /// </summary>
        public static string NotStart
        {
            get
            {
                return _NotStart;
            }
        }

        /// <summary>
        /// 進行中
        /// </summary>
        public static string OnGoing
        {
            get
            {
                return _OnGoing;
            }
        }

        /// <summary>
        /// 結束
        /// </summary>
        public static string Finished
        {
            // Returns "Close", not "Finished", because _Finished holds "Close", so a comparison
            // against the literal "Finished" will not match this value.
            get
            {
                return _Finished;
            }
        }

        private static string _ALL = "ALL";
        private static string _NotStart = "NotStart";
        private static string _OnGoing = "OnGoing";
        /// <summary>
        /// The field's name and its text differ: it stores "Close", the same text as
        /// ReturnStatus.Close and ExchangeStatus.Close.
        /// </summary>
        private static string _Finished = "Close";
    }

    /// <summary>
    /// 活動種類
    /// </summary>
    public static class ActivityType
    {
        /// <summary>
        /// 行銷活動
        /// </summary>
        public static string Promotion
        {
            get
            {
                return _Promotion;
            }
        }

        /// <summary>
        /// 購物金
        /// </summary>
        public static string Ecoupon
        {
            get
            {
                return _Ecoupon;
            }
        }

        /// <summary>
        /// Only these two activity kinds are defined, so other text matches neither property.
        /// </summary>
        private static string _Promotion = "Promotion";
        private static string _Ecoupon = "Ecoupon";
    }
}
