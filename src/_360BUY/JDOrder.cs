/*
 * Groups one order's money amounts, its line items, contact and address into a single object.
 * Nothing computes or checks one amount against another.
 */
using System;
using System.Collections.Generic;

namespace UnionMallSync._360BUY
{
    public class JDOrder
    {
        public JDOrder() { }
        /// <summary>
        /// ItemList, Contact and Address are stored by reference, so later changes the caller makes
        /// to those objects show up in this order.
        /// </summary>
        public JDOrder(string JDID, string EshopID, DateTime CreateTime, decimal ProductMoney, decimal ShipCost, decimal FaceShipCost, decimal PaymentMoney, decimal Balance, decimal Discount, List<JDOrderItem> ItemList, JDContact Contact, JDAddress Address)
        {
            this.jdID = JDID;
            this.eshopID = EshopID;
            this.createTime = CreateTime;
            this.productMoney = ProductMoney;
            this.shipCost = ShipCost;
            this.faceShipCost = FaceShipCost;
            this.paymentMoney = PaymentMoney;
            this.balance = Balance;
            this.discount = Discount;
            this.itemList = ItemList;
            this.contact = Contact;
            this.address = Address;

        }

        /// <summary>
        /// These initializers run before either constructor body, so the empty constructor keeps
        /// blank IDs and the local creation time, while the full one overwrites them.
        /// </summary>
        public string jdID = string.Empty;
        public string eshopID = string.Empty;
        public DateTime createTime=DateTime.Now;
        public decimal productMoney;
        public decimal shipCost;
        public decimal faceShipCost;
        public decimal paymentMoney;
        public decimal balance;
        public decimal discount;
        /// <summary>
        /// Stays null unless the full constructor supplies a list.
        /// </summary>
        public List<JDOrderItem> itemList;

        public JDContact contact;
        public JDAddress address;
    }
}
