/*
 * Holds one order line as public fields. The constructors fill the SKU, retail price, count and
 * name, and optionally the original price and item code, while promotionID starts empty and
 * discount starts at zero.
 */
namespace UnionMallSync
{
    public class OrderItem
    {
        public string skun;
        public string item_code;
        public string item_DetailLink;
        public string item_name;
        public decimal item_originalPrice;
        public decimal item_RetailPrice;
        public decimal item_AdjustPrice;
        /// <summary>
        /// The sales detail writer reads a negative item_Count or item_RetailPrice as a return and
        /// flips both to positive on this object.
        /// </summary>
        public int item_Count;
        public decimal committion;
        public string itemOrderId;         
        public string isAddon;
        public string isFreebie;
        public string isGift;
        public string promotionID = string.Empty;
        public decimal discount = 0M;

        public OrderItem()
        {
        }

        public OrderItem(string Skun, decimal Curr, int Quty, string Name)
        {
            this.skun = Skun;
            this.item_RetailPrice = Curr;
            this.item_Count = Quty;
            this.item_name = Name;
        }

        public OrderItem(string Skun, decimal Ori, decimal Curr, int Quty, string Name)
        {
            this.skun = Skun;
            this.item_RetailPrice = Curr;
            this.item_Count = Quty;
            this.item_name = Name;
            this.item_originalPrice = Ori;
        }

        public OrderItem(string Skun, decimal Ori, decimal Curr, int Quty, string Name, string itemCode)
        {
            this.skun = Skun;
            this.item_RetailPrice = Curr;
            this.item_Count = Quty;
            this.item_name = Name;
            this.item_originalPrice = Ori;
            this.item_code = itemCode;
        }
    }
}
