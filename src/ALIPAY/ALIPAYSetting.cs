namespace UnionMallSync.ALIPAY
{
    public class ALIPAYSetting
    {
      
        public static string Partner = "<PARTNER_ID>";//合作商id
        public static string Key = "<SECURITY_KEY>";//安全校验码
        /// <summary>
        /// The service name is signed and sent as is; it must match the logistics-sync interface.
        /// </summary>
        public static string Service = "alipay.logistics.bill.syn";//(不用修改)调用的接口名 通过顾客订单排重号修改订单的物流状态
        public static string Sign_Type = "MD5";//(不用修改)签名方式 不需要修改
        /// <summary>
        /// Must stay in line with the gb2312 encoding used by GetMD5.
        /// </summary>
        public static string Input_Charset = "gb2312"; //(不用修改)字符编码格式 目前支持 gbk 或 utf-8
        public static string Gateway = "https://mapi.alipay.com/gateway.do?"; //提交后台的url  https://mapi.alipay.com/gateway.do
        public static string UNION_MALL_ID = "ALIPAY";//系统中对联盟的ID
    }
}
