/*
 * Holds VJIA SOP channel identity, RSA keys in .NET XML form, symmetric key strings and account
 * credentials. All of them are public static fields that are not readonly, so any code can
 * reassign them at runtime and every reader sees the change.
 */
namespace UnionMallSync.VJIASOP
{
    public class VJIASOPSetting
    {
        public static string UNION_MALL_ID = "VJIASOP";
        public static string UNION_MALL_NAME = "VJIASOP";
        public static string UNION_MALL_SHOP = "CID10";
        public static int UNION_MALL_ChannelID = 30;
        public static string PayTypeDesc = "VJIA支付";
        public static int InvyFilter = 2;
        public static string HeadUname = "YOUR_HEAD_UNAME";
        public static string HeadPassword = "YOUR_HEAD_PASSWORD";

        /// <summary>
        /// Each RSA key holds only a modulus and an exponent, so both are public keys with no
        /// private parameters.
        /// </summary>
        public static string publicIdKey = "<RSAKeyValue>\r\n<Modulus>lnh5oST84LhDRr/vA5fvlLpcwapbx3S+83uTOUbZ0WwcGDVpxuy9O9hht1E9wESWDHvltIqpj57PYEtYRVyJvf9KqCTjQJnT+R2W6CKVnWwPR1T0cr1nvSMHwUB68p1pSwnvJJF8cUqkHzIsrMhOFJKrsMut8oH4FL9+/IsT9FE=</Modulus>\r\n<Exponent>AQAB</Exponent>\r\n</RSAKeyValue>";
        public static string PublicKey = "<RSAKeyValue>\r\n<Modulus>nQswOT8AQ9KUB3pCMpcFExAKa905DjDVDzxW8PAqZzGSRqxZqv4+K+r4WGDLn0TBgrrbHbCzNsNQRs5gybG1dwW3Me3+GNF/BI046nXB8AmgjXsFF2hm9MvhK20mm32v0XA9sGfiJ10H5UJfHlMoUIsz9QcJsMMtQrJCGLYr+Uk=</Modulus>\r\n<Exponent>AQAB</Exponent>\r\n</RSAKeyValue>";
        /// <summary>
        /// Key and IV are kept as plain strings. The Test* fields below form a second set of
        /// supplier credentials, key and IV alongside these.
        /// </summary>
        public static string Key = "CHANGEME";
        public static string IV = "CHANGEME";
        public static string SupplierId = "YOUR_SUPPLIER_ID"; 
        public static string SupplierSign = "YOUR_SUPPLIER_SIGN";
        public static string Oper = "Alex Lin";
        public static string Username = "YOUR_USERNAME";
        public static string Password = "YOUR_PASSWORD";
        public static string TestName = "TestSupplierId";
        public static string TestPassword = "TestSupplierSign";
        public static string TestSupplierId = "YOUR_TEST_SUPPLIER_ID";
        public static string TestKey = "YOUR_TEST_KEY";
        public static string TestIV = "YOUR_TEST_IV";
        public static string OpenId = "YOUR_OPEN_ID";
        public static string OpenKey = "YOUR_OPEN_KEY";
    }
}
