namespace UnionMallSync.SELVONIX
{
    /// <summary>
    /// 京东BSX店接口：JD open-platform requests (JDFLASHAPI: invokeApi, GetMD5, GetTimeStamp),
    /// signed with this store's keys.
    /// </summary>
    public class SELVONIXAPI : JDFLASH.JDFLASHAPI
    {
        /// <summary>
        /// 生成url
        /// </summary>
        public new string GetUrlApi2(string mothod, string param_json)
        {
            return GetUrlApi2(SELVONIXSetting.Url, SELVONIXSetting.client_id, SELVONIXSetting.client_secret, SELVONIXSetting.token, SELVONIXSetting.Versions.V2.Number, mothod, param_json);
        }
    }
}
