using System;
using System.Data;

namespace UnionMallBll
{
    /// <summary>
    /// Provinces, cities and districts of the receivers' addresses.
    /// </summary>
    public partial class UMOrderBLL
    {
        /// <summary>
        /// The province (full name) that the address names, the longest name first; empty when none.
        /// </summary>
        public string GetProvName(string address)
        {
            return Text("select provname from um_province where country = 'CN' and strpos(@addr, shortname) > 0"
                + " order by strpos(@addr, shortname), length(shortname) desc limit 1", P("@addr", address ?? string.Empty));
        }

        /// <summary>
        /// The city of the province that the address names; empty when none.
        /// </summary>
        public string GetCityName(string address, string province)
        {
            return Text("select c.cityname from um_city c join um_province p on p.provid = c.provid"
                + " where (p.provname = @prov or p.shortname = @prov) and strpos(@addr, c.shortname) > 0"
                + " order by strpos(@addr, c.shortname), length(c.shortname) desc limit 1", P("@addr", address ?? string.Empty), P("@prov", province ?? string.Empty));
        }

        /// <summary>
        /// The city of a Taiwan postal code; empty when the code is unknown.
        /// </summary>
        public string SearchYahooCityName(int zipCode)
        {
            return Text("select c.cityname from um_district d join um_city c on c.cityid = d.cityid join um_province p on p.provid = c.provid"
                + " where p.country = 'TW' and d.zipcode = @zip limit 1", P("@zip", zipCode));
        }

        /// <summary>
        /// The id of a city abroad: by its code when one is given and known, else by its name within
        /// the province; 0 when not found.
        /// </summary>
        public int GetCityIDByCountry(string province, string city, string cityCode)
        {
            string id = string.Empty;
            if (!string.IsNullOrEmpty(cityCode))
                id = Text("select cityid from um_city where citycode = @code limit 1", P("@code", cityCode));
            if (id.Length == 0)
                id = Text("select c.cityid from um_city c join um_province p on p.provid = c.provid"
                    + " where (c.cityname = @city or c.shortname = @city) and (p.provname = @prov or p.shortname = @prov) limit 1",
                    P("@city", city ?? string.Empty), P("@prov", province ?? string.Empty));
            return id.Length == 0 ? 0 : int.Parse(id);
        }

        /// <summary>
        /// The city and district ids (cityid, distid) of an address in the country (CN, TW);
        /// distid is 0 when the district is unknown, no row when the city is.
        /// </summary>
        public DataTable GetAddressID(string country, string address, string province, string city, string district)
        {
            return Table("select c.cityid, coalesce((select d.distid from um_district d where d.cityid = c.cityid"
                + " and (d.distname = @dist or strpos(@addr, d.distname) > 0) order by d.distname = @dist desc limit 1), 0) as distid"
                + " from um_city c join um_province p on p.provid = c.provid"
                + " where p.country = @country and (p.provname = @prov or p.shortname = @prov) and (c.cityname = @city or c.shortname = @city) limit 1",
                P("@country", country), P("@addr", address ?? string.Empty), P("@prov", province ?? string.Empty), P("@city", city ?? string.Empty), P("@dist", district ?? string.Empty));
        }
    }
}
