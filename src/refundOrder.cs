/*
 * Holds three public string fields for one refund, set together by the three-argument constructor
 * or left null otherwise.
 */
using UnionMallSync;
using UnionMallBll;
using UnionMallEntity;
using System.Windows.Forms;

namespace UnionMallSync
{
    public class refundOrder
    {
        public refundOrder()
        {
        }
        /// <summary>
        /// Copies each argument into its matching field as given, with no check for null or empty
        /// values.
        /// </summary>
        public refundOrder(string Refundid, string Tid, string Title)
        {
            this.refundid = Refundid;
            this.tid = Tid;
            this.title = Title;

        }
        public  string refundid;
        public string tid;
        public string title;
    }
}
