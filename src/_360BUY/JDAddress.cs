/*
 * Holds one postal address as public fields. The parameterless constructor leaves the strings null
 * and the IDs zero, and the full constructor copies each argument into its field unchanged.
 */
namespace UnionMallSync._360BUY
{
    public class JDAddress
    {
        public JDAddress() { }
        /// <summary>
        /// The two int IDs come between the string arguments, not at the end, so positional callers
        /// must follow this order.
        /// </summary>
        public JDAddress(string ZipCode, string Nation, string Province, string City, int CityID, string District, int DistrictID, string Address)
        {
            this.zipcode = ZipCode;
            this.nation = Nation;
            this.province = Province;
            this.city = City;
            this.district = District;
            this.address = Address;
            this.cityID = CityID;
            this.districtID = DistrictID;
        }

        public string zipcode;
        public string nation;
        public string province;
        public string city;
        public string district;
        public string address;
        public int cityID;
        public int districtID;
    }
}
