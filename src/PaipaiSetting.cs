/*
 * Holds process-wide static settings for the Paipai sync, which PaipaiCategory and PaipaiProperty
 * read directly. They cover credentials, the seller number, the mall id that tags stored rows, the
 * allowed category list and request format values. The public fields are plain mutable statics;
 * the access token alone goes through a property, GetToken, which caches the first value it gets.
 */
using System;

namespace UnionMallSync
{
    public class PaipaiSetting
    {
        #region 拍拍开放平台基本参数

        public static string SPID = "YOUR_SPID";

        public static string SecretKey = "YOUR_SECRET_KEY";

        public static string TOKEN = "YOUR_TOKEN";

        /// <summary>
        /// Sent as text through ToString in the uin and sellerUin form fields.
        /// </summary>
        public static int QQid = 10000;

        public static string appOAuthID = "YOUR_OAUTH_APP_ID";

        public static string secretOAuthKey = "YOUR_OAUTH_SECRET_KEY";

        #endregion

        #region 业务相关参数
        /// <summary>
        /// Cache behind GetToken; it stays null until the first read.
        /// </summary>
        private static string _accessToken;

        /// <summary>
        /// 获得Token
        /// </summary>
        public static string GetToken
        {
            get
            {
                // An empty config value leaves the cache empty, so the setting is read again on
                // the next call.
                if (string.IsNullOrEmpty(_accessToken))
                {
                    try
                    {
                        // A missing PAIPAI key makes AppSettings return null and ToString throw,
                        // which falls through to the built-in accessToken.
                        _accessToken = System.Configuration.ConfigurationManager.AppSettings["PAIPAI"].ToString();
                    }
                    catch (Exception ex)
                    {
                        _accessToken = accessToken;
                    }
                }
                return _accessToken;
            }
        }

        /// <summary>
        /// Value GetToken caches when the PAIPAI setting cannot be read.
        /// </summary>
        private static string accessToken = "YOUR_ACCESS_TOKEN";

        /// <summary>
        /// 联盟的ID号（拍拍）
        /// </summary>
        public static string UNION_MALL_ID = "PAIPAI";

        /// <summary>
        /// 联盟渠道号（拍拍）
        /// </summary>
        public static int UNION_MALL_CHANNELID = 2;

        /// <summary>
        /// 联盟店铺名(店铺最新名称，后续用Sync专业更新)
        /// </summary>
        public static string UNION_MALL_NAME = "";

        /// <summary>
        /// 允许落地的商品分类编号
        /// </summary>
        public static string ALLOW_CATEGORY = "(201780),(20501),(21001),(211681),(22001),(22501),(27158),(34167),(34527),(6001),(6017)";

        /// <summary>
        /// 页面字符编码，可以是UTF-8/GB2312
        /// </summary>
        public static string Charset = "utf-8";
        /// <summary>
        /// 返回数据格式
        /// </summary>
        public static string Format = "json";
        /// <summary>
        /// 是否输出格式化数据（"1"输出，其他情况下输出正常）
        /// </summary>
        public static string PureData = "1";
        #endregion

    }
}
