/*
 * Plain data holders for product listings and orders, plus two comparers over Order. BUYQQITEM and
 * Order expose public fields with no logic, and their list and dictionary fields start empty so
 * items can be added at once. OrderCompare treats orders with the same deal_code as equal.
 * CompareOrder sorts orders by parsed pay_time, earliest first.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnionMallEntity;
namespace UnionMallSync
{
    public class BUYQQITEM
    {
        public string metaclass_id = string.Empty;
        public string name = string.Empty;
        public string detail_desc = string.Empty;
        public int market_price = 0;
        public int price = 0;
        public string custom_class_id = string.Empty;
        public string arrt = string.Empty;
        public int buy_limit = 0;
        /// <summary>
        /// imageList, properties and stockList start as empty collections, so readers see null only
        /// if a caller assigns it.
        /// </summary>
        public List<ProductImage> imageList = new List<ProductImage>();
        /// <summary>
        /// A non-generic Hashtable, so keys and values are untyped objects and need casts when
        /// read.
        /// </summary>
        public IDictionary properties = new System.Collections.Hashtable();
        public List<StockItem> stockList = new List<StockItem>();
        /// <summary>
        /// 折扣
        /// </summary>
        public int qqDiscount1 = 9474;
        public int qqDiscount = 100 * 100;

        public string productCode;
        public string localCode;
        public string color;
        public string colorName;
        public string colarrt;

        public string size;
        public string sizeName;
        public string sizearrt;
        public Int64 onhand;
        public Guid TimeStamp;
        public string gsku;
        public string usku;
        public string stockInfo;
        public string sellerPayFreight;
    }

    /// <summary>
    /// 订单
    /// </summary>
    public class Order
    {
        public string buyer_uin;
        public string buyer_name;
        public string create_time;//下单时间
        public string pay_time;//支付时间
        public string deal_code;
        public string shiparea;
        public string rtnOLDID;

        public string end_time;
        public string receive_name;
        public string receive_mobile;
        public string receive_tel;
        public string receive_postcode;
        public string province;
        public string city;
        public string district = string.Empty;
        public string receive_addr;
        public decimal freight;
        public decimal totalCash;

        public string alyPayID;

        public string uid;
        public string shop;
        public string crid;
        public string employee;
        public bool ReturnOrder = false;
        public bool DangdangCOD = false;
        public bool IsCod = false;
        public decimal CodPrice = 0;
        public bool IsStepPay = false;
        public decimal StepPaycash = 0;
        public string genOrderError=string.Empty;
         public string ErrorMsg = string.Empty;

        public string buyerRemark=string.Empty;
        public string Remark=string.Empty;
        public string rtnID =string.Empty;
        public string order_stat=string.Empty;
        public string order_stat_mark=string.Empty;
         /// <summary>
        /// 物流公司名称
        /// </summary>
        public string express_Name;
        /// <summary>
        /// 物流公司代码
        /// </summary>
        public string express_Code;
        /// <summary>
        /// 物流公司电话
        /// </summary>
        public string express_Tel;
        /// <summary>
        /// 物流单号
        /// </summary>
        public string express_Number;
        /// <summary>
        /// Starts empty, and each Order gets its own list.
        /// </summary>
        public List<OrderItem> item_list = new List<OrderItem>();
        public string receive_info = "";
        public string pay_type = "";
        public string dealPayTypeDesc=string.Empty;
        public int whoPayShippingfee = 2;
        public decimal paidCash = 0;
        public decimal cuponfee =0;
        public decimal cuponfee_nocalc = 0;
        public decimal cuponfee_nocalc2 = 0;
        public string invoice_info = string.Empty;
        public string invo_title = "";
        /// <summary>
        /// E店系统订单号
        /// </summary>
        public string eshopOrderID;
        /// <summary>
        /// 联盟销售明细的订单号
        /// </summary>
        public string orderItemIds;
        public string marketID = string.Empty;
        public string MallOrderStatus;
        public bool usedcouper = false;
        public bool storeorder = false;
        public string storename = string.Empty;
        public string _MallID;
        public string ParentOrderID = "";
        public string CATCH = string.Empty;
        public string _OrderID = string.Empty;
        public string _Cfrom = string.Empty;
        public string orderResponse = string.Empty;
    }

    /// <summary>
    /// 订单比较器类
    /// </summary>
    public class OrderCompare : IEqualityComparer<Order>
    {
        #region IEqualityComparer<Order> 成员

        public bool Equals(Order x, Order y)
        {
            // Only deal_code is compared, so two orders with the same code are equal whatever
            // their other fields hold; a null argument throws.
            return x.deal_code == y.deal_code;
        }

        public int GetHashCode(Order obj)
        {
            // Order declares no ToString, so this hashes the type name and every order gets the
            // same hash. Hashed collections and Distinct then rely on Equals, which compares
            // deal_code.
            return obj.ToString().ToLower().GetHashCode();
        }

        #endregion
    }


    /// <summary>
    /// 排序
    /// </summary>
    public class CompareOrder : IComparer<Order>
    {
        #region IComparer<Order> 成员

        public int Compare(Order x, Order y)
        {
            // DateTime.Parse uses the current culture, and a null or unparsable pay_time throws,
            // so every order being sorted needs a valid pay time.
            DateTime dt_x=DateTime.Parse(x.pay_time);
            DateTime dt_y=DateTime.Parse(y.pay_time);
            if ( dt_x== dt_y)
            {
                return 0;
            }
            else
            {
                // A later x returns 1 and an earlier x returns -1, which gives ascending order by
                // pay time.
                return DateTime.Parse(x.pay_time) > DateTime.Parse(y.pay_time) ? 1 : -1;//升序 从小到大
                
            }
        }
        #endregion
    }
}
