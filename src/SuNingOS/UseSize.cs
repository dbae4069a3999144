/*
 * Plain data holder pairing a size name with a size ID. The two-argument constructor assigns sName
 * to SizeName and uSizeID to UseSizeID, and the parameterless one leaves both null.
 */
namespace UnionMallSync.SuNingOS
{
    public class UseSize
    {
        private string _sizeName;
        /// <summary>
        /// 苏宁尺码的标准值
        /// </summary>
        public string SizeName
        {
            get { return _sizeName; }
            set { _sizeName = value; }
        }

        private string _useSizeID;
        /// <summary>
        /// 苏宁规定的商品尺码
        /// </summary>
        public string UseSizeID
        {
            get { return _useSizeID; }
            set { _useSizeID = value; }
        }
        public UseSize()
        {
        }
        public UseSize(string sName, string uSizeID)
        {
            this.SizeName = sName;
            this.UseSizeID = uSizeID;
        }

    }
}
