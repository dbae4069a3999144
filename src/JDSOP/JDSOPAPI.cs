namespace UnionMallSync.JDSOP
{
    /// <summary>
    /// 京东SOP店接口：JD open-platform requests (JDFLASHAPI: invokeApi, GetMD5, GetTimeStamp),
    /// signed with this store's keys.
    /// </summary>
    public class JDSOPAPI : JDFLASH.JDFLASHAPI
    {
        /// <summary>
        /// 生成url
        /// </summary>
        public new string GetUrlApi2(string mothod, string param_json)
        {
            return GetUrlApi2(JDSOPSetting.Url, JDSOPSetting.client_id, JDSOPSetting.client_secret, JDSOPSetting.token, JDSOPSetting.Versions.V2.Number, mothod, param_json);
        }

        /// <summary>
        /// The answer as the server sent it (no clean-up of blanks and backslashes).
        /// </summary>
        public bool invokeApi(string strUrl, ref string outputXML)
        {
            return invokeApi(strUrl, ref outputXML, false);
        }
    }
}
