/*
 * Holds a JD order as plain data: JDOrder carries the order identifiers, a timestamp and money
 * totals, and links to a list of JDOrderItem lines, one JDContact and one JDAddress. Each class
 * offers an empty constructor, which leaves the public fields to be set directly, and a full
 * constructor that copies each argument into its matching field. Nothing is checked or computed
 * here, so totals such as paymentMoney are not derived from the item lines.
 */
using System;
using System.Collections.Generic;

namespace UnionMallSync.SELVONIX
{
    //京东订单体
    public class JDOrder
    {
        public string jdID = string.Empty; //京东订单ID
        public string eshopID = string.Empty; //eshop单号ID
        /// <summary>
        /// Set from the local clock when the object is built; the full constructor overwrites it
        /// with the caller's value.
        /// </summary>
        public DateTime createTime = DateTime.Now;
        public decimal productMoney; //商品总额
        public decimal shipCost; //运费
        public decimal faceShipCost; //客户支付的运费
        public decimal paymentMoney; //支付总额
        public decimal balance; //余额支付额
        public decimal discount; //优惠扣减额
        /// <summary>
        /// Stays null after the parameterless constructor, as do contact and address, so code that
        /// reads them must check for null first.
        /// </summary>
        public List<JDOrderItem> itemList = null; //商品集合
        public JDContact contact = null; //联系信息
        public JDAddress address = null; //收货信息

        public JDOrder()
        {

        }

        public JDOrder(string JDID, string EshopID,DateTime CreateTime, decimal ProductMoney, decimal ShipCost, decimal FaceShipCost,
                            decimal PaymentMoney, decimal Balance, decimal Discount, List<JDOrderItem> ItemList, JDContact Contact, JDAddress Address)
        {
            jdID = JDID;
            eshopID = EshopID;
            createTime = CreateTime;
            productMoney = ProductMoney;
            shipCost = ShipCost;
            faceShipCost = FaceShipCost;
            paymentMoney = PaymentMoney;
            balance = Balance;
            discount = Discount;
            // Stores the caller's list reference rather than a copy, so later changes to that list
            // show through this order.
            itemList = ItemList;
            contact = Contact;
            address = Address;
        }
    }

    //订单详细
    public class JDOrderItem
    {
        /// <summary>
        /// Unlike jdID and eshopID, the string fields here default to null rather than empty.
        /// </summary>
        public string itemID; //订单详细ID
        public string itemName; //商品名称
        public decimal itemPrice; //商品售价
        public decimal itemDiscount; //商品折扣
        public int quantity; //商品件数
        public string skunid; //商品UNIONID

        public JDOrderItem()
        {

        }

        public JDOrderItem(string ItemID, string ItemName, decimal ItemPrice, decimal ItemDiscount, int Quantity, string SkunID)
        {
            itemID = ItemID;
            itemName = ItemName;
            itemPrice = ItemPrice;
            itemDiscount = ItemDiscount;
            quantity = Quantity;
            skunid = SkunID;
        }
    }

    //联系人信息
    public class JDContact
    {
        public string username; //收货人名称
        public string area; //电话区号
        public string telephone; //收货人电话
        public string mobile; //收货人手机
        public string email; //收货人邮箱

        public JDContact()
        {

        }

        public JDContact(string UserName, string Area, string Telephone, string Mobile, string Email)
        {
            username = UserName;
            area = Area;
            telephone = Telephone;
            mobile = Mobile;
            email = Email;
        }
    }

    //订单地址信息
    public class JDAddress
    {
        public string zipcode; //邮编
        public string nation; //国家
        public string province; //省份
        public string city; //城市
        public string district; //地区
        public string address; //地址
        public int cityID; //城市id
        public int districtID; //地点id

        public JDAddress()
        {

        }

        /// <summary>
        /// The parameter order differs from the field order: CityID follows City and DistrictID
        /// follows District, so positional callers must pass them in that order.
        /// </summary>
        public JDAddress(string ZipCode, string Nation, string Province, string City, int CityID, string District, int DistrictID, string Address)
        {

            zipcode = ZipCode;
            nation = Nation;
            province = Province;
            city = City;
            district = District;
            address = Address;
            cityID = CityID;
            districtID = DistrictID;
        }
    }
}
