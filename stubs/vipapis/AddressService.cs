// Stand-in for vipapis.address (AddressServiceClient, ProvinceWarehouse, Is_Show_GAT) of VIP's
// service client library: getProvinceWarehouse calls vipapis.address.AddressService through the
// thread's OSP invocation context and reads the result list.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Osp.Sdk.Context;

namespace vipapis.address
{
    public enum Is_Show_GAT
    {
        Y,
        N
    }

    public class ProvinceWarehouse
    {
        public string province_id { get; set; }

        public string province_name { get; set; }
    }
}

namespace vipapis.address.AddressServiceHelper
{
    public class AddressServiceClient
    {
        public List<ProvinceWarehouse> getProvinceWarehouse(Is_Show_GAT is_show_gat)
        {
            JObject args = new JObject();
            args["is_show_gat"] = is_show_gat.ToString();
            JToken result = Factory.GetInstance().Call("vipapis.address.AddressService", "1.0.0", "getProvinceWarehouse", args);
            return result == null ? new List<ProvinceWarehouse>() : result.ToObject<List<ProvinceWarehouse>>();
        }
    }
}
