/*
 * Signs and verifies GBK-encoded text with DSA keys loaded from key files, and posts form-encoded
 * data over HTTP. Signatures move between the 40-byte r||s output of DSACryptoServiceProvider,
 * written as 80 hex digits, and a marked form that adds a prefix and a separator between r and s.
 * CreateDigest runs Sign, then ByteArrayToHex, then inserts the marks; ValifyDigest removes them
 * with ReconstructJavaDsaSignature before Verify converts the hex back with HexToByteArray. Init
 * is the entry point for posting: it clears the cookie container, then PostData builds the request
 * with CreateRequest and the body with GenRequestParams and EncodeFormPart. Callers share one
 * instance through Instance, so its cookie container carries over between requests.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Text;
using Tiger.Web;
using Tiger.Common;
using System.Security.Cryptography;

namespace UnionMallSync._3G
{
    public class _3GAPI
    {
        private CookieContainer _cookies = null;

        private DSACryptoServiceProvider privateDsa = new DSACryptoServiceProvider();

        private static DSACryptoServiceProvider publicDsa;

        private static _3GAPI instance = null;
        private static readonly object padlock = new object();
        /// <summary>
        /// Creates the single instance lazily on first access. Every get takes the lock, so
        /// concurrent first calls still produce only one object.
        /// </summary>
        public static _3GAPI Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new _3GAPI();
                    }
                    return instance;
                }
            }
        }



        /// <summary>
        /// 加上java格式的FLAG
        /// </summary>
        /// <param name="signature"></param>
        /// <returns></returns>
         public string AddJavaDsaMark(string signature)
                {
                    // Expects 80 hex digits, r followed by s. It inserts 0214 after the first 40
                    // digits and 302C0214 in front, then upper-cases the whole string, giving 92
                    // characters.
                    return signature.Insert(40, "0214").Insert(0, "302C0214").ToUpper();
                }

        /// <summary>
        ///  去掉java签名中的标志,生成不带标志的签名
        /// </summary>
        /// <param name="digest"></param>
        /// <returns></returns>
            public string ReconstructJavaDsaSignature(string javaSignature){
                //去掉前4位标志
                string newsignature = javaSignature.Substring(4);
                //去掉第2个0214之前的所有内容
                newsignature = RemoveFrontMark(newsignature);
                //取出rlength
                string rSignature = newsignature.Substring(0,40);
                //去掉第1个0214之前的内容
                string sSignature =RemoveFrontMark(newsignature.Substring(40));
                // Trace for an unpadded input of 302C0214 + r + 0214 + s: dropping four characters
                // leaves 0214 + r + 0214 + s, and RemoveFrontMark strips the leading mark. The
                // first 40 digits are then r, and the rest goes through RemoveFrontMark again to
                // give s, so the result is 80 digits.
                return rSignature + sSignature;
            }

        /// <summary>
             /// 去掉第一个0214前的所有内容
        /// </summary>
        /// <param name="signature"></param>
        /// <returns></returns>
            private string RemoveFrontMark(string signature){
                //读取长度
                string lengthString = signature.Substring(0,4);
                // The four-character mark is read as a decimal number and compared with 214. Each
                // unit of difference is one byte, or two hex digits, so 0214 needs no change, 0215
                // drops two leading digits and 0213 gets two leading zeros.
                int length =int.Parse(lengthString);
                //R或者S值的部分
                signature = signature.Substring(4);
                int dvalue = length - 214;
                if (dvalue > 0){
                    signature =signature.Substring(dvalue*2);
                }else if(dvalue < 0){
                    for (int i=0;i<-dvalue*2;i++){
                        signature ="0"+signature;
                    }	
                }
                return signature;
            }

            public string CreateDigest(string rgbData){
                // Signs the GBK bytes so the result matches ValifyDigest, which also uses GBK. The
                // marks are then added in the same way as AddJavaDsaMark.
                string signature = Sign(rgbData,Encoding.GetEncoding("GBK"));
                return signature.Insert(40,"0214").Insert(0,"302C0214").ToUpper();
            }

     /// <summary>
      /// 生成签名值
     /// </summary>
     /// <param name="rgbData"></param>
     /// <param name="encoding"></param>
     /// <returns></returns>
      private string Sign (string rgbData,Encoding encoding){
                string privateKeyPath = _3GSetting.PrivateKeyPath;
                // The private key is read from the configured path and imported again on every
                // call, replacing the privateDsa field before signing.
                privateDsa = LoadDsaByKey (privateKeyPath,true);
                byte[] signbuffer;
                string signature;
                 lock(privateDsa){
                    signbuffer = privateDsa.SignData(encoding.GetBytes(rgbData));
                 }
                 signature = ByteArrayToHex(signbuffer);
                 return signature;
     }

    /// <summary>
     /// 将数组转换为字符串string
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
        private string ByteArrayToHex(byte[] data){
            	StringBuilder sb = new StringBuilder();
                 
                 for (int i = 0; i <data.Length; i++)
                 {
                     // Each byte becomes two lowercase hex digits, so {0x0A, 0xFF} gives 0aff.
                     sb.Append(data[i].ToString("x2"));
                 }
                 return sb.ToString();
        }


        /// <summary>
        /// 验证签名值是否正确
        /// </summary>
        /// <param name="signSource"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public  bool ValifyDigest(string source,string digest){
              // The incoming digest must be in the marked form. After the marks are removed, the
              // plain hex r||s is checked against the source text encoded as GBK.
              string signature = ReconstructJavaDsaSignature(digest);
              return Verify(source,signature,Encoding.GetEncoding("GBK"));
        }

        /// <summary>
        /// 使用公钥验证签名,此方法在对端利用
        /// </summary>
        /// <param name="rgbData"></param>
        /// <param name="signature"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
       private bool Verify (string rgbData,string signature,Encoding encoding ){
                   string publicKeyPath = _3GSetting.PublicKeyPath;
                   // Reloads the public key from its configured path on every call and stores it
                   // in the static field shared across the class.
                   publicDsa = LoadDsaByKey(publicKeyPath,false);
                    lock(publicDsa){
                    return publicDsa.VerifyData(encoding.GetBytes(rgbData),HexToByteArray(signature));
                    }
       }


        /// <summary>
        /// 将16进制字符串变成数组
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        private byte[] HexToByteArray(string hexString) {
            	// Reads two hex digits per byte in either case, so 0AFF gives {10, 255}. Integer
            	// division halves the length, so an odd final digit is ignored.
            	byte[] data = new byte[hexString.Length/2];
                 for (int i = 0; i < data.Length; i++)
                 {
                     data[i] = Convert.ToByte(hexString.Substring(i*2, 2), 16);
                 }
                 return data;
        }

      /// <summary>
      /// 加载一个签名算法实现
      /// </summary>
      /// <param name="keyPath"></param>
      /// <param name="isPrivateKey"></param>
      /// <returns></returns>
       private DSACryptoServiceProvider LoadDsaByKey(string keyPath,bool isPrivateKey) {
                AsnKeyParser parser = new AsnKeyParser(keyPath);
                DSAParameters dasParam;
                 if (isPrivateKey)
                 {
                     dasParam = parser.ParseDSAPrivateKey();
                 }
                 else
                 {
                     dasParam = parser.ParseDSAPublicKey();
                 }
                 CspParameters cspParam = new  CspParameters();
                 cspParam.ProviderType = 3;
                 cspParam.KeyNumber = 2;
                 // The private and the public key are both imported into a container with this
                 // same name, and PersistKeyInCsp keeps the imported key in that container.
                 cspParam.KeyContainerName = "DSA Key";
                 DSACryptoServiceProvider dsa = new DSACryptoServiceProvider(cspParam);
                 dsa.PersistKeyInCsp = true;
                 dsa.ImportParameters(dasParam);
                 return dsa;
        }

        private HttpWebResponse PostData(string destUri, IDictionary<string, string> parameters, Encoding enc) {
            HttpWebResponse response = null;
            HttpWebRequest request = CreateRequest(destUri);

            request.Method = "POST";
            byte[] data = enc.GetBytes(GenRequestParams(parameters));
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = data.Length;

            // ContentLength comes from the encoded bytes, so it matches what enc produced for any
            // non-ASCII characters kept by EncodeFormPart.
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(data, 0, data.Length);
            requestStream.Close();

            // GetResponse throws for HTTP error statuses and network failures. On success the
            // caller gets the open response and must read and close it.
            response = (HttpWebResponse)request.GetResponse();
            return response;
        }

        private HttpWebRequest CreateRequest(string destUri) {
            // Constructing the Uri throws for a malformed address before any request is created.
            Uri u = new Uri(destUri);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(destUri);
            //初始化cookies
            if (_cookies == null) _cookies = new CookieContainer();
            //加载cookies信息
            request.CookieContainer = _cookies;

            //设定自动重定向
            request.AllowAutoRedirect = true;
            //设定UA头信息，模拟浏览器行为
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1; .NET CLR 2.0.50727)";
            //设定HTTP 请求包 头信息内容
            request.Accept = "text/xml,application/xml,application/xhtml+xml,text/html;q=0.9,text/plain;q=0.8,image/png,*/*;q=0.5";

            return request;
        }
        public HttpWebResponse Init(string uri, IDictionary<string, string> parameters, Encoding enc)
        {
            HttpWebResponse response = null;
            try
            {
                // Clearing the field makes CreateRequest start a new cookie container, so cookies
                // from earlier calls are not sent.
                _cookies = null;
                response = PostData(uri, parameters, enc);
            }
            catch (Exception)
            {
            }
            // Any exception during the post is caught here, so a null return means the request did
            // not succeed.
            return response;
        }

 

        private string GenRequestParams(IDictionary<string, string> ps) {
            // A null or empty dictionary gives an empty body.
            if (ps == null || ps.Count == 0) return "";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (string key in ps.Keys) {
                if (sb.Length > 0) {
                    sb.Append("&");
                }
                // Pairs are joined with & in the dictionary's enumeration order; for example {a:
                // "x y", b: "1&2"} gives a=x+y&b=1%262.
                sb.AppendFormat("{0}={1}", EncodeFormPart(key), EncodeFormPart(ps[key]));
            }
            return sb.ToString();
        }

        private static string EncodeFormPart(string s) {
            if (s == null) return "";
            StringBuilder sb = new StringBuilder();
            foreach (char c in s) {
                // ASCII letters, digits and - _ . * pass through unchanged. Characters above 127
                // are also kept as they are and become bytes only when PostData applies its
                // encoding.
                if (c > 127 || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')
                    || c == '-' || c == '_' || c == '.' || c == '*') {
                    // 非ASCII字符保持原样，由请求编码转换为字节
                    sb.Append(c);
                } else if (c == ' ') {
                    sb.Append('+');
                } else {
                    // Any other ASCII character becomes % plus its two-digit hex code, so &
                    // becomes %26 and = becomes %3D.
                    sb.Append('%').Append(((int)c).ToString("X2"));
                }
            }
            return sb.ToString();
        }
    }
}
