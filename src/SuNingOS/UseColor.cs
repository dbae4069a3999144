/*
 * Plain data holder pairing a Suning color value with its standard color ID. The two-argument
 * constructor sets both properties, and the parameterless one leaves both null.
 */
namespace UnionMallSync.SuNingOS
{
    public class UseColor
    {
        private string _colorName;
        /// <summary>
        /// 苏宁商品的某个颜色值
        /// </summary>
        public string ColorName
        {
            get { return _colorName; }
            set { _colorName = value; }
        }

        private string _useColorID;
        /// <summary>
        /// 苏宁的颜色标准值
        /// </summary>
        public string UseColorID
        {
            get { return _useColorID; }
            set { _useColorID = value; }
        }
        public UseColor() { }
        public UseColor(string cName, string uColorID)
        {
            this.ColorName = cName;
            this.UseColorID = uColorID;
        }
    }
}
