/*
 * Holds one item line's _skun, quantity, unit price and amount; one constructor derives the unit
 * price from the amount.
 */
using System;
using System.Data.SqlClient;
namespace UnionMallSync.Amazon
{
    public class spitItem
    {
        public string _skun;
        public int _qty;
        public decimal _price;
        public decimal _amount;

        public spitItem()
        {
        }

        public spitItem(string Skun, int Qty, decimal Price, decimal Amount)
        {
            _skun = Skun;
            _qty = Qty;
            _price = Price;
            _amount = Amount;
        }

        public spitItem(string Skun, int Qty, decimal Amount)
        {
            _skun = Skun;
            _qty = Qty;
            // Example: amount 10 with quantity 3 gives 3.3333; a quantity of zero throws
            // DivideByZeroException.
            _price = Math.Round(Amount / Qty,4);
            _amount = Amount;
        }
    }
}
