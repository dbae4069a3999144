namespace UnionMallSync.JDBM
{
    /// <summary>
    /// 京东BM接口：JD open-platform requests (JDFLASHAPI: invokeApi, GetMD5, GetTimeStamp),
    /// signed with this store's keys.
    /// </summary>
    public class JDBMAPI : JDFLASH.JDFLASHAPI
    {
        /// <summary>
        /// 生成url
        /// </summary>
        public new string GetUrlApi2(string mothod, string param_json)
        {
            return GetUrlApi2(JDBMSetting.Url, JDBMSetting.client_id, JDBMSetting.client_secret, JDBMSetting.token, JDBMSetting.Versions.V2.Number, mothod, param_json);
        }
    }
}
