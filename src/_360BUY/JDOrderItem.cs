/*
 * Holds one order line's ID, name, price, discount, quantity and skunid as public fields; JDOrder
 * gathers these in its itemList.
 */
namespace UnionMallSync._360BUY
{
    public class JDOrderItem
    {
        public JDOrderItem() { }
        /// <summary>
        /// Copies each argument unchanged, with no check that Quantity is positive or that
        /// ItemDiscount fits within ItemPrice.
        /// </summary>
        public JDOrderItem(string ItemID, string ItemName, decimal ItemPrice, decimal ItemDiscount, int Quantity, string SkunID)
        {
            this.itemID = ItemID;
            this.itemName = ItemName;
            this.itemPrice = ItemPrice;
            this.itemDiscount = ItemDiscount;
            this.quantity = Quantity;
            this.skunid = SkunID;
        }

        public string itemID;
        public string itemName;
        public decimal itemPrice;
        public decimal itemDiscount;
        public int quantity;
        public string skunid;
    }
}
