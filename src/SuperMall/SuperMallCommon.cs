/*
 * Groups fixed string codes for the SuperMall channel into static classes: product kind, product
 * status, order filter, shipping method, date kind, order status, cancel reason and return status.
 * Each public property is read-only and returns a private static field set to a literal. In every
 * class here the returned string equals the property name, e.g. ProductStatus.OnlineLowstock
 * returns "OnlineLowstock".
 */
namespace UnionMallSync.SuperMall
{
    /// <summary>
    ///商品分类
    /// </summary>
    public static class ProductType
    {
        /// <summary>
        /// 单品
        /// </summary>
        public static string Addon
        {
            get
            {
                return _Addon;
            }
        }

        /// <summary>
        /// 同享品（赠品）
        /// </summary>
        public static string Freebie
        {
            get
            {
                return _Freebie;
            }
        }


        /// <summary>
        /// These fields are private and nothing in this class assigns them after initialisation, so
        /// the properties always return these literals.
        /// </summary>
        private static string _Addon = "Addon";
        private static string _Freebie = "Freebie";
    }

    /// <summary>
    /// 商品状态
    /// </summary>
    public static class ProductStatus
    {
        /// <summary>
        /// 商品上线
        /// </summary>
        public static string Online
        {
            // Each getter returns its private field, so changing a code means editing only the
            // field initialiser below.
            get
            {
                return _Online;
            }
        }

        /// <summary>
        /// 商品库存不足
        /// </summary>
        public static string OnlineLowstock
        {
            get
            {
                return _OnlineLowstock;
            }
        }

        /// <summary>
        /// 商品无库存
        /// </summary>
        public static string OnlineNostock
        {
            get
            {
                return _OnlineNostock;
            }
        }

        /// <summary>
        /// 线上购物线下自提
        /// </summary>
        public static string Offline
        {
            get
            {
                return _Offline;
            }
        }

        /// <summary>
        /// 下线
        /// </summary>
        public static string NotOnline
        {
            get
            {
                return _NotOnline;
            }
        }
       
        /// <summary>
        /// The three Online values share the prefix "Online", so only a whole-string comparison
        /// tells them apart.
        /// </summary>
        private static string _Online = "Online";
        private static string _OnlineLowstock = "OnlineLowstock";
        private static string _OnlineNostock = "OnlineNostock";
        private static string _Offline = "Offline";
        private static string _NotOnline = "NotOnline";
    }

    /// <summary>
    /// 订单状态
    /// </summary>
    public static class OrderType
    {
        /// <summary>
        /// 全部
        /// </summary>
        public static string All
        {
            get
            {
                return _All;
            }
        }

        /// <summary>
        /// 未发货
        /// </summary>
        public static string NonShipping
        {
            get
            {
                return _NonShipping;
            }
        }

        /// <summary>
        /// 已发货
        /// </summary>
        public static string Shipping
        {
            get
            {
                return _Shipping;
            }
        }

        /// <summary>
        /// 未关闭
        /// </summary>
        public static string NonClose
        {
            get
            {
                return _NonClose;
            }
        }

        /// <summary>
        /// OrderType.All is "All" in mixed case, while OrderStatus, CancelReason and ReturnStatus
        /// use "ALL"; the two differ under an ordinal comparison.
        /// </summary>
        private static string _All = "All";
        /// <summary>
        /// This NonClose has the same text as ReturnStatus.NonClose, so the value alone does not
        /// show which filter it belongs to.
        /// </summary>
        private static string _NonShipping = "NonShipping";
        private static string _Shipping = "Shipping";
        private static string _NonClose = "NonClose";
    }
    /// <summary>
    /// 送货方式
    /// </summary>
    public static class ShippingType
    {
        /// <summary>
        /// 上门配送
        /// </summary>
        public static string HomeDelivery
        {
            get
            {
                return _HomeDelivery;
            }
        }

        /// <summary>
        /// 门店自提
        /// </summary>
        public static string StoreDelivery
        {
            get
            {
                return _StoreDelivery;
            }
        }

        /// <summary>
        /// HomeDelivery and StoreDelivery are the only two delivery codes this class offers.
        /// </summary>
        private static string _HomeDelivery = "HomeDelivery";
        private static string _StoreDelivery = "StoreDelivery";
    }

    /// <summary>
    /// 日期类型
    /// </summary>
    public static class DateType
    {
        /// <summary>
        /// 下单时间
        /// </summary>
        public static string TransferDate
        {
            get
            {
                return _TransferDate;
            }
        }

        /// <summary>
        /// 最后发货时间
        /// </summary>
        public static string LastShippingDate
        {
            get
            {
                return _LastShippingDate;
            }
        }

        /// <summary>
        /// Only two date kinds are defined here, TransferDate and LastShippingDate.
        /// </summary>
        private static string _TransferDate = "TransferDate";
        private static string _LastShippingDate = "LastShippingDate";
    }

    /// <summary>
    /// 退单状态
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
        /// 等待超级店长审核
        /// </summary>
        public static string NEW
        {
            get
            {
                return _NEW;
            }
        }

        /// <summary>
        ///  已取消
        /// </summary>
        public static string CANCEL
        {
            get
            {
                return _CANCEL;
            }
        }

        /// <summary>
        /// Upper-case codes, unlike the mixed-case OrderType values; NEW and CANCEL are returned
        /// exactly as written here.
        /// </summary>
        private static string _ALL = "ALL";
        private static string _NEW = "NEW";
        private static string _CANCEL = "CANCEL";
    }

    /// <summary>
    ///退单原因 （只用于超级店长数据导入使用）
    /// </summary>
    public static class CancelReason
    {
        /// <summary>
        ///全部
        /// </summary>
        public static string ALL
        {
            get
            {
                return _ALL;
            }
        }

        /// <summary>
        ///买家取消订单
        /// </summary>
        public static string CancelByBuyer
        {
            get
            {
                return _CancelByBuyer;
            }
        }

        /// <summary>
        /// 交易超时
        /// </summary>
        public static string Overdue
        {
            get
            {
                return _Overdue;
            }
        }

        /// <summary>
        ///卖家取消订单
        /// </summary>
        public static string CancelBySeller
        {
            get
            {
                return _CancelBySeller;
            }
        }

        /// <summary>
        ///其他
        /// </summary>
        public static string Others
        {
            get
            {
                return _Others;
            }
        }
        /// <summary>
        /// CancelReason.ALL has the same text "ALL" as OrderStatus.ALL and ReturnStatus.ALL, so the
        /// value alone does not tell which class it came from.
        /// </summary>
        private static string _ALL = "ALL";
        private static string _CancelByBuyer = "CancelByBuyer";
        private static string _Overdue = "Overdue";
        private static string _CancelBySeller = "CancelBySeller";
        private static string _Others = "Others";

    }
    /// <summary>
    /// 退货状态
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
        /// 未关闭
        /// </summary>
        public static string NonClose
        {
            get
            {
                return _NonClose;
            }
        }

        /// <summary>
        /// 已关闭
        /// </summary>
        public static string Close
        {
            get
            {
                return _Close;
            }
        }

        /// <summary>
        ///交易取消
        /// </summary>
        public static string Cancel
        {
            get
            {
                return _Cancel;
            }
        }
        /// <summary>
        /// ReturnStatus mixes an upper-case ALL with the mixed-case NonClose, Close and Cancel, so
        /// callers must match each value's exact case.
        /// </summary>
        private static string _ALL = "ALL";
        private static string _NonClose = "NonClose";
        private static string _Close = "Close";
        private static string _Cancel = "Cancel";
    }
}
