using System.Collections.Generic;
using UnionMallSync.Shopee;

namespace UnionMallSync.ShopeeTeldatix
{
    /// <summary>
    /// Shopee API calls of the TELDATIX shop: the
    /// same calls as ShopeeApi, signed with this shop's key.
    /// </summary>
    public class ShopeeTeldatixApi : ShopeeApi
    {
        public new static readonly ShopeeTeldatixApi Instance = new ShopeeTeldatixApi();

        /// <summary>
        /// 以 JSON 提交参数，返回应答文本；headers 可为 null
        /// </summary>
        public string apiclick(string url, Dictionary<string, object> parameter, Dictionary<string, string> headers)
        {
            return HttpPost(url, headers, ChangeObjectTojson(parameter), "application/json", "application/json");
        }

        public new static string HttpPost(string url, Dictionary<string, string> headers, string data, string contentType, string accept)
        {
            return Post(url, headers, data, contentType, accept, ShopeeTeldatixSetting.key);
        }
    }
}
