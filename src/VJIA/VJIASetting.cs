/*
 * Holds this channel's settings as public static fields: its identity (code, name, owning shop,
 * numeric channel), two credential pairs, two RSA public keys in the .NET RSAKeyValue XML form
 * (base64 modulus and exponent), a symmetric Key/IV pair, supplier-issued identifiers and a
 * parallel set of test values. None of the fields are const or readonly. They are shared
 * process-wide and are never loaded from elsewhere, so any assignment at run time changes the
 * value seen by every later reader.
 */
namespace UnionMallSync.VJIA
{
    /// <summary>
    /// The class has no instance members; all state is static and is set only by these initializers
    /// unless some caller reassigns it.
    /// </summary>
    public class VJIASetting
    {
        public static string UNION_MALL_ID = "VJIA"; //联盟商编码
        public static string UNION_MALL_NAME = "VJIA"; //联盟商名称
        public static string UNION_MALL_SHOP = "CID01"; //所属门店编码
        /// <summary>
        /// Stored as an int while the other identity fields are strings, so callers that need it as
        /// text must convert it.
        /// </summary>
        public static int UNION_MALL_ChannelID = 6;//渠道编码
        /// <summary>
        /// A credential pair kept separate from Username/Password below and from the test-only
        /// TestName/TestPassword pair.
        /// </summary>
        public static string HeadUname = "YOUR_HEAD_USERNAME";
        public static string HeadPassword = "YOUR_HEAD_PASSWORD";
        /// <summary>
        /// 公钥
        /// </summary>
        public static string publicIdKey = 
            "<RSAKeyValue>\r\n" +
            "<Modulus>lnh5oST84LhDRr/vA5fvlLpcwapbx3S+83uTOUbZ0WwcGDVpxuy9O9hht1E9wESWDHvltIqpj57PYEtYRVyJvf9KqCTjQJnT+R2W6CKVnWwPR1T0cr1nvSMHwUB68p1pSwnvJJF8cUqkHzIsrMhOFJKrsMut8oH4FL9+/IsT9FE=</Modulus>\r\n" +
            "<Exponent>AQAB</Exponent>\r\n" +
            "</RSAKeyValue>";

        /// <summary>
        /// 公钥
        /// </summary>
        public static string PublicKey =
            "<RSAKeyValue>\r\n" +
            "<Modulus>nQswOT8AQ9KUB3pCMpcFExAKa905DjDVDzxW8PAqZzGSRqxZqv4+K+r4WGDLn0TBgrrbHbCzNsNQRs5gybG1dwW3Me3+GNF/BI046nXB8AmgjXsFF2hm9MvhK20mm32v0XA9sGfiJ10H5UJfHlMoUIsz9QcJsMMtQrJCGLYr+Uk=</Modulus>\r\n" +
            "<Exponent>AQAB</Exponent>\r\n" +
            "</RSAKeyValue>";

        /// <summary>
        /// 对文件进行加密解密的密钥.
        /// </summary>
        public static string Key = "CHANGEME";
        /// <summary>
        /// IV与Key长度必须相同.
        /// </summary>
        public static string IV = "CHANGEME";


        /// <summary>
        /// VJIA提供.
        /// </summary>
        public static string SupplierId = "YOUR_SUPPLIER_ID";
        /// <summary>
        /// VJIA提供.
        /// </summary>
        public static string SupplierSign = "YOUR_SUPPLIER_SIGN";
        /// <summary>
        /// VJIA提供.
        /// </summary>
        public static string Oper = "Sample Operator";


        /// <summary>
        /// A third credential pair. Which one a caller uses depends only on which field it reads,
        /// because nothing here selects between them.
        /// </summary>
        public static string Username = "YOUR_USERNAME";
        public static string Password = "YOUR_PASSWORD";

        /// <summary>
        /// 测试.
        /// </summary>
        public static string TestName = "TestSupplierId";
        /// <summary>
        /// 测试.
        /// </summary>
        public static string TestPassword = "TestSupplierSign";
        /// <summary>
        /// 测试. VJIA提供.
        /// </summary>
        public static string TestSupplierId = "YOUR_TEST_SUPPLIER_ID";
        /// <summary>
        /// 测试. VJIA提供.
        /// </summary>
        public static string TestKey = "CHANGEME";
        /// <summary>
        /// 测试. VJIA提供.Length=8
        /// </summary>
        public static string TestIV = "CHANGEME";
    }
}
