using System;

namespace UnionMallSync.JDFLASH
{
    public partial class JDFLASHAPI
    {
        /// <summary>
        /// 生成url：GetUrlApi2 的签名与拼接，凭证由各店铺的设置传入
        /// (the JD stores' API classes derive from this one and sign with their own keys).
        /// </summary>
        protected static string GetUrlApi2(string url, string client_id, string client_secret, string token, string v, string mothod, string param_json)
        {
            string timestamp = GetTimeStamp();
            // Same signing order as the instance GetUrlApi2 in JDFLASHAPI.cs.
            string sign = GetMD5(//签名请求，参数顺序不能变
                                client_secret + "360buy_param_json" + param_json + "access_token" + token + "app_key" + client_id
                                + "formatjsonmethod" + mothod + "timestamp" + timestamp + "v" + v + client_secret);

            return url + "app_key=" + client_id
                       + "&access_token=" + token
                       + "&sign=" + sign
                       + "&format=json"
                       + "&timestamp=" + timestamp
                       + "&v=" + v
                       + "&method=" + mothod
                       + "&360buy_param_json=" + param_json;
        }
    }
}
