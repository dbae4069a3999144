// Stand-in for ule.tomshopping.signature.Hmacmd5 of Ule's open-platform library: the sign of a
// request is HMAC-MD5, keyed with the app secret, over the query text the caller joined
// (key=value&...), in lower-case hex.
using System.Security.Cryptography;
using System.Text;

namespace ule.tomshopping.signature
{
    public class Hmacmd5
    {
        public static string getUleSignature(string text, string secret)
        {
            using (HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes(secret)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder hex = new StringBuilder();
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
