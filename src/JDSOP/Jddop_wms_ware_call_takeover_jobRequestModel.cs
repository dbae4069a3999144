/*
 * Plain data holders for an order. JDOrder carries the order's identifiers, creation time and
 * money amounts, and links one list of JDOrderItem lines, one JDContact and one JDAddress. Each
 * class has an empty constructor for setting fields one by one, and a full constructor that copies
 * each argument into its matching field with no checks or calculations.
 */
using System;
using System.Collections.Generic;
namespace UnionMallSync.JDSOP
{
    public class JDOrder
    {
        public string jdID = string.Empty;
        public string eshopID = string.Empty;
        /// <summary>
        /// This is evaluated when an instance is created, so an order built with the empty
        /// constructor gets the local clock time at creation. The full constructor then overwrites
        /// it with the given value.
        /// </summary>
        public DateTime createTime = DateTime.Now;
        public decimal productMoney;
        public decimal shipCost;
        public decimal faceShipCost;
        public decimal paymentMoney;
        public decimal balance;
        public decimal discount;
        /// <summary>
        /// This stays null until assigned. With the empty constructor, itemList, contact and
        /// address all remain null, so readers must check them before use.
        /// </summary>
        public List<JDOrderItem> itemList;
        public JDContact contact;
        public JDAddress address;

        public JDOrder() { }

        public JDOrder(string JDID, string EshopID, DateTime CreateTime, decimal ProductMoney, decimal ShipCost, decimal FaceShipCost, decimal PaymentMoney, decimal Balance, decimal Discount,
                       List<JDOrderItem> ItemList, JDContact Contact, JDAddress Address)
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
            // This stores the caller's list reference, not a copy, so later changes to that list
            // show up in this order.
            itemList = ItemList;
            contact = Contact;
            address = Address;
        }

    }
    public class JDOrderItem
    {
        public string itemID;
        public string itemName;
        public decimal itemPrice;
        public decimal itemDiscount;
        public int quantity;
        public string skunid;

        public JDOrderItem() { }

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
    public class JDContact
    {
        public string username;
        public string area;
        public string telephone;
        public string mobile;
        public string email;

        public JDContact() { }

        public JDContact(string UserName, string Area, string Telephone, string Mobile, string Email)
        {
            username = UserName;
            area = Area;
            telephone = Telephone;
            mobile = Mobile;
            email = Email;
        }
    }
    public class JDAddress
    {
        public string zipcode;
        public string nation;
        public string province;
        public string city;
        public string district;
        public string address;
        public int cityID;
        public int districtID;

        public JDAddress() { }

        /// <summary>
        /// The argument order differs from the field order: each ID follows its name, and the
        /// street address comes last, so positional callers must match this order.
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
