using System;
using Tiger.EShop.Entity;
using Tiger.EShop.Entity.AddressDSTableAdapters;

namespace Tiger.EShop.BusinessLogic
{
    /// <summary>
    /// Places (the maker's AddressLogicManager), written from its callers: the countries with their
    /// provinces, cities and districts, read from the ERP database.
    /// </summary>
    public class AddressLogicManager
    {
        private static readonly AddressLogicManager instance = new AddressLogicManager();

        public static AddressLogicManager Instance
        {
            get { return instance; }
        }

        public AddressDS GetDSEntireCountriesProvincesAndCities()
        {
            AddressDS ds = new AddressDS();
            new ProvinceTableAdapter().Fill(ds.Province);
            new CityTableAdapter().Fill(ds.City);
            new DistrictTableAdapter().Fill(ds.District);
            return ds;
        }
    }
}
