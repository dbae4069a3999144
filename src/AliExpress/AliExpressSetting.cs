/*
 * Holds static settings for the AliExpress connection: a mall id, channel number and display name,
 * application credentials, endpoint and token URLs, and plain data classes for customs
 * declarations and sender/receiver addresses. The settings are static fields shared by the whole
 * process. The two token properties read the application config on every access and fall back to
 * built-in field values, so a config entry always takes precedence over the compiled default.
 * Nothing here performs network calls.
 */
using System;
using System.Configuration;

namespace UnionMallSync.AliExpress
{
    public class AliExpressSetting
    {
        public static string UNION_MALL_ID = "ALIEXPRESS";

        public static int UNION_MALL_CHANNELID = 42;

        public static string UNION_MALL_NAME = "全球速卖通";

        public static string AppKey = "YOUR_APP_KEY";
        public static string AppSecret = "YOUR_APP_SECRET";
        private static string _refreshToken = "YOUR_REFRESH_TOKEN";

        /// <summary>
        /// Read on every access. If the ALIREFRESH app setting exists, its value is returned.
        /// Otherwise AppSettings yields null, the ToString call throws NullReferenceException, the
        /// empty catch swallows it and _refreshToken is returned. There is no setter, so the config
        /// entry or the field is the only source.
        /// </summary>
        public static string refreshToken
        {

            get
            {
                string refreshtoken = _refreshToken;
                try
                {
                      refreshtoken = ConfigurationManager.AppSettings["ALIREFRESH"].ToString();
                   

                }
                catch (Exception ex)
                {
                }
                return refreshtoken;


            }
        }
        private static string _accessToken = "YOUR_ACCESS_TOKEN";

        /// <summary>
        /// The setter only changes _accessToken, but the getter still prefers the ALITOKEN app
        /// setting. A value assigned here is seen by readers only when ALITOKEN is absent from the
        /// config.
        /// </summary>
        public static string accessToken
        {
            set
            {
                _accessToken =  value;
            }
            get
            {
                string accesstoken = _accessToken;
                try
                {
                    // A missing ALITOKEN key makes ToString throw on null; the catch below keeps
                    // the _accessToken value read above.
                    accesstoken = ConfigurationManager.AppSettings["ALITOKEN"].ToString();
                   
                }
                catch (Exception ex)
                {
                }
                return accesstoken;


            }
        }
        public static string serverUrl = "https://hzapi.alibaba.com/openapi/";
        public static string servercode = "http://hzapi.alibaba.com/auth/authorize.htm?client_id=YOUR_APP_KEY&site=aliexpress&redirect_uri=http://shop.example&state=CODE&_aop_signature=YOUR_SIGNATURE";

        /// <summary>
        /// Ends with an empty refresh_token= parameter, so a refresh token must be appended to form
        /// a complete request.
        /// </summary>
        public static string refershurl = "https://hzapi.alibaba.com/openapi/param2/1/system.oauth2/getToken/YOUR_APP_KEY?grant_type=refresh_token&client_id=YOUR_APP_KEY&client_secret=YOUR_APP_SECRET&refresh_token=";
        public static string gettokenurl = "https://hzapi.alibaba.com/openapi/http/1/system.oauth2/getToken/YOUR_APP_KEY?grant_type=authorization_code&need_refresh_token=true&client_id=YOUR_APP_KEY&client_secret=YOUR_APP_SECRET&redirect_uri=http://shop.example&code=YOUR_AUTH_CODE";

        /// <summary>
        /// Per-item customs declaration values. Every field starts at an empty string or zero, so
        /// reading an unset property yields "" or 0 rather than null.
        /// </summary>
        public class declareproduct
        {
            private string productId = "";
            private string categoryCnDesc = "";
            private string categoryEnDesc = "";
            private int productNum = 0;
            private decimal productDeclareAmount = 0;
            private decimal productWeight = 0;
            public string ProductId { get { return productId; } set { productId = value; } }
            public string CategoryCnDesc { get { return categoryCnDesc; } set { categoryCnDesc = value; } }
            public string CategoryEnDesc { get { return categoryEnDesc; } set { categoryEnDesc = value; } }
            public int ProductNum { get { return productNum; } set { productNum = value; } }
            public decimal ProductDeclareAmount { get { return productDeclareAmount; } set { productDeclareAmount = value; } }
            public decimal ProductWeight { get { return productWeight; } set { productWeight = value; } }
        }
        /// <summary>
        /// Pairs a receiver and a sender address. Both are created up front, so the properties are
        /// non-null unless a caller assigns null.
        /// </summary>
        public class addressDTOs
        {
            private address Receiver = new address();
            private address Sender = new address();
            public address receiver { get { return Receiver; } set { Receiver = value; } }
            public address sender { get { return Sender; } set { Sender = value; } }
        }
        /// <summary>
        /// Postal and contact details for one party. Every string field starts as empty, not null,
        /// so callers can concatenate or compare without null checks.
        /// </summary>
        public class address
        {
            private string city = "";
            private string country = "";
            private string email = "";
            private string membertype = "";
            private string mobile = "";
            private string name = "";
            private string phone = "";
            private string postcode = "";
            private string province = "";
            private string streetaddress = "";
            private string trademanageid = "";
            private string county = "";

            public string City { get { return city; } set { city = value; } }
            public string Country { get { return country; } set { country = value; } }
            public string Email { get { return email; } set { email = value; } }
            public string Membertype { get { return membertype; } set { membertype = value; } }
            public string Mobile { get { return mobile; } set { mobile = value; } }
            public string Name { get { return name; } set { name = value; } }
            public string Phone { get { return phone; } set { phone = value; } }
            public string Postcode { get { return postcode; } set { postcode = value; } }
            public string Province { get { return province; } set { province = value; } }
            public string Streetaddress { get { return streetaddress; } set { streetaddress = value; } }
            public string Trademanageid { get { return trademanageid; } set { trademanageid = value; } }
            public string County { get { return county; } set { county = value; } }
        }
    }
}
