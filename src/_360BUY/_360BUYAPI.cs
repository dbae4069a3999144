namespace UnionMallSync._360BUY
{
    /// <summary>
    /// 京东男装接口：JD open-platform requests (JDFLASHAPI: invokeApi, GetMD5, GetTimeStamp),
    /// signed with this store's keys.
    /// </summary>
    public class _360BUYAPI : JDFLASH.JDFLASHAPI
    {
        /// <summary>
        /// 生成url
        /// </summary>
        public new string GetUrlApi2(string mothod, string param_json)
        {
            return GetUrlApi2(_360BUYSetting.Url, _360BUYSetting.client_id, _360BUYSetting.client_secret, _360BUYSetting.token, _360BUYSetting.Versions.V2.Number, mothod, param_json);
        }
    }
}
