/*
 * Plain data holders for one order: JDOrder carries the money totals, a list of JDOrderItem lines,
 * one JDContact and one JDAddress, all as public fields. Each class has an empty constructor that
 * leaves its fields at their defaults, and a full constructor that copies each argument into the
 * matching field with no checks or computation. Callers therefore build the items, contact and
 * address first and pass them in.
 */
using System;
using System.Collections.Generic;

namespace UnionMallSync.JDWomen
{
    /// <summary>
    /// 京东订单
    /// </summary>
    public class JDOrder
    {
        /// <summary>
        /// Leaves jdID and eshopID empty, createTime at the moment of construction, the amounts at
        /// zero, and itemList, contact and address null until they are set.
        /// </summary>
        public JDOrder()
        {

        }

        /// <summary>
        /// Stores every argument as given, so paymentMoney is not derived from productMoney and
        /// shipCost here. ItemList is kept by reference, so later changes to that list also show in
        /// this order.
        /// </summary>
        public JDOrder(string JDID, string EshopID, DateTime CreateTime, decimal ProductMoney, decimal ShipCost, decimal FaceShipCost, decimal PaymentMoney, decimal Balance, decimal Discount, List<JDOrderItem> ItemList, JDContact Contact, JDAddress Address)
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
            itemList = ItemList;
            contact = Contact;
            address = Address;
        }

        //京东订单号
        public string jdID = string.Empty;
        /// <summary>
        /// 商城的订单号
        /// </summary>
        public string eshopID = string.Empty;
        /// <summary>
        /// 创建订单时间
        /// </summary>
        public DateTime createTime = DateTime.Now;
        //账户应该付的商品总额
        public decimal productMoney;
        //运费
        public decimal shipCost;
        //应付运费
        public decimal faceShipCost;
        //账户应该付的费用（productMoney+shipCost)
        public decimal paymentMoney;
        //账户里余额抵扣的金额
        public decimal balance;
        //优惠金额
        public decimal discount;
        //订单下得商品列表
        public List<JDOrderItem> itemList;
        //订单联系人
        public JDContact contact;
        //订单收货人地址
        public JDAddress address;
    }

    /// <summary>
    /// 京东订单商品
    /// </summary>
    public class JDOrderItem
    {
        /// <summary>
        /// Leaves the strings null and the price, discount and quantity at zero.
        /// </summary>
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

        public string itemID;
        public string itemName;
        public decimal itemPrice;
        public decimal itemDiscount;
        public int quantity;
        public string skunid;

    }

    /// <summary>
    /// 京东订单联系人
    /// </summary>
    public class JDContact
    {
        public JDContact()
        {

        }

        /// <summary>
        /// Copies the five contact strings as given, so a null argument stays null.
        /// </summary>
        public JDContact(string UserName, string Area, string Telephone, string Mobile, string Email)
        {
            username = UserName;
            area = Area;
            telephone = Telephone;
            mobile = Mobile;
            email = Email;
        }

        public string username;
        public string area;
        public string telephone;
        public string mobile;
        public string email;
    }

   
    /// <summary>
    /// 京东订单收货人地址
    /// </summary>
    public class JDAddress
    {
        public JDAddress()
        {

        }

        /// <summary>
        /// CityID and DistrictID follow their names in the argument list, and each value goes to
        /// its matching field whatever order the assignments run in.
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
        //邮编
        public string zipcode;
        //国家
        public string nation;
        //省份
        public string province;
        //城市
        public string city;
        //城市编码
        public int cityID;
        //县
        public string district;
        //区域ID
        public int districtID;
        //街道地址
        public string address;
    }
}
