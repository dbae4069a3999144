namespace UnionMallSync.JDWomen
{
    /// <summary>
    /// 京东女装接口：JD open-platform requests (JDFLASHAPI: invokeApi, GetMD5, GetTimeStamp),
    /// signed with this store's keys.
    /// </summary>
    public class JDWomenAPI : JDFLASH.JDFLASHAPI
    {
        /// <summary>
        /// 生成url
        /// </summary>
        public new string GetUrlApi2(string mothod, string param_json)
        {
            return GetUrlApi2(JDWomenSetting.Url, JDWomenSetting.client_id, JDWomenSetting.client_secret, JDWomenSetting.token, JDWomenSetting.Versions.V2.Number, mothod, param_json);
        }
    }
}
