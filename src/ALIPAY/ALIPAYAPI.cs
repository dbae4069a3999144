/*
 * Signs and sends logistics-bill requests to the payment gateway and checks its replies. CreatUrl
 * drops empty parameters, sorts the rest with BubbleSort, hashes them with the shared key through
 * GetMD5 and returns the request URL. VerifySign fetches that URL, parses the XML reply into
 * name=value strings, rebuilds an expected signature the same way and compares it with the
 * returned sign. Verify separately asks the gateway about a notify_id, and ErrorMessage maps
 * gateway error codes to text. All settings are read from the static ALIPAYSetting fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using System.IO;
using Tiger.Common;
using System.Xml;
using Tiger.EShop.BusinessLogic;
using Tiger.EShop.Entity;


namespace UnionMallSync.ALIPAY
{
    public class ALIPAYAPI
    {
        private static ALIPAYAPI instance = null;
        private static readonly object padlock = new object();


        public static ALIPAYAPI Instance
        {
            get
            {
                // The field is cleared inside the lock, so every read builds a new instance and
                // the null check always succeeds; callers never share one object.
                lock (padlock)
                {
                    instance = null;
                    if (instance == null)
                    {
                        instance = new ALIPAYAPI();
                    }
                    return instance;
                }
            }
        } 

        //md5加密
        public static string GetMD5(string s)
        {
            MD5 md5 = new MD5CryptoServiceProvider();

            // Hashes the gb2312 bytes of s, the same charset sent as _input_charset, so a
            // signature over Chinese text depends on that encoding.
            byte[] cryptoByte = md5.ComputeHash(Encoding.GetEncoding("gb2312").GetBytes(s));

            StringBuilder sb = new StringBuilder(32);
            for (int i = 0; i < cryptoByte.Length; i++)
            {
                // Each byte becomes lowercase hex padded to two digits, e.g. 0x0A gives "a" and
                // then "0a", so the 16-byte hash always yields 32 characters.
                sb.Append(cryptoByte[i].ToString("x").PadLeft(2, '0'));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Sorts r in place by ordinal order and returns the same array. Each outer pass walks from
        /// the end down to i, carrying the smallest remaining string to position i, and a pass with
        /// no swap ends the loop early. Ordinal order puts "_input_charset=..." (underscore 0x5F)
        /// before lowercase names such as "logistics_code=...".
        /// </summary>
        public static string[] BubbleSort(string[] r)
        { //基于冒泡排序算法的字符串排序
            for (int i = 0; i < r.Length; i++)
            {
                bool IsSorted = false; //设已排序标志
                for (int j = r.Length - 2; j >= i; j--)
                {
                    if (string.CompareOrdinal(r[j + 1], r[j]) < 0)
                    {
                        string temp = r[j + 1];
                        r[j + 1] = r[j];
                        r[j] = temp;
                        IsSorted = true; //表示有交换，尚未排好序
                    }
                }
                if (!IsSorted)
                    break; //本趟排序中无交换，已排好序，终止算法
            }
            return r;
        } 

        //创建Url路径
        public static string CreatUrl(string timestamp,string ord_id_ext,string logistics_bill_no,string logistics_code)
        {
            string[] pre_var_array = 
		    {
                "service="+ALIPAYSetting.Service,
                "partner="+ALIPAYSetting.Partner,
                "_input_charset="+ALIPAYSetting.Input_Charset,
                "ord_id_ext="+ord_id_ext, //支付宝订单号
                "logistics_bill_no="+logistics_bill_no,  //物流运单号
                "logistics_code="+logistics_code //物流公司代码
            };

            //过滤掉空的参数
            List<string> notemptylist = new List<string>();
            for (int i = 0; i < pre_var_array.Length; i++)
            {
                // A pair with an empty value, such as "logistics_code=", splits into one part and
                // is dropped, while a value that itself contains "=" still gives two or more parts
                // and is kept.
                string[] list = pre_var_array[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                if (list.Length < 2)
                    continue;
                notemptylist.Add(pre_var_array[i]);
            }
            //开始排序
            var arraysort = BubbleSort(notemptylist.ToArray()); 

            //验签参数
            StringBuilder chkSB = new StringBuilder();
            // Joins the sorted pairs with "&" and no trailing separator. The key is then appended
            // with no separator before hashing, e.g. "a=1&b=2" followed directly by the key.
            for (int i = 0; i < arraysort.Length; i++)
            {
                if (i == arraysort.Length - 1)
                {
                    chkSB.Append(arraysort[i]);
                    break;
                }
                chkSB.Append(arraysort[i] + "&");
            }
            chkSB.Append(ALIPAYSetting.Key);
            string sign =  GetMD5(chkSB.ToString());


            StringBuilder urlSB=new StringBuilder();
            urlSB.Append(ALIPAYSetting.Gateway);
            // The URL lists the pairs in their declared order, not the sorted order, since only
            // the signed text needs sorting. sign and sign_type are not part of that text.
            foreach (var item in notemptylist)
            {
                urlSB.Append(item + "&"); 
            }
            urlSB.Append("sign=" + sign + "&sign_type=" + ALIPAYSetting.Sign_Type);
            return urlSB.ToString();
        } 

        /// <summary>
        /// Only the first line of the reply counts, and it must equal "true" exactly. A caught
        /// exception replaces result with its message, so a failed request goes through the same
        /// comparison instead of being thrown. timeout is in milliseconds, as
        /// HttpWebRequest.Timeout expects.
        /// </summary>
        public bool Verify(string notify_id, int timeout)
        {
            string result = "";
            //ali服务器地址字符串
            string verifyUrl = ALIPAYSetting.Gateway + "service=" + ALIPAYSetting.Service + "&partner="+ALIPAYSetting.Partner+"&notify_id=" + notify_id; 

            //使用httpRequest提交，获得返回结果，是否由ali发出传回的字符串
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(verifyUrl);
                request.Timeout = timeout;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Stream stream = response.GetResponseStream();
                    using (StreamReader reader = new StreamReader(stream, Encoding.Default))
                    {
                        StringBuilder stringBuilder = new StringBuilder();
                        //只会读一次
                        if (reader.Peek() != -1)
                            stringBuilder.Append(reader.ReadLine());
                        result = stringBuilder.ToString();
                    }
                }

            }
            catch (Exception ex)
            {
                result = ex.Message;//获取错误
            }

            return (result == "true" ? true : false);
        }


        /// <summary>
        /// Codes that match no case, including null, return an empty string.
        /// </summary>
        public string ErrorMessage(string errorcode)
        {
            string error="";
            switch (errorcode)
            {
                case "ILLEGAL_SIGN":
                    {
                        error = "签名不正确";
                        break;
                    }
                case "SYSTEM_ERROR":
                    {
                        error = "系统异常";
                        break;
                    }
                case "ILLEGAL_ARGUMENT":
                    {
                        error = "非法参数";
                        break;
                    }
                case "ORDER_NOT_EXIST":
                    {
                        error = "订单不存在";
                        break;
                    }
                case "DATA_NOT_CONSISTENCY":
                    {
                        error = "接口请求数据不一致";
                        break;
                    }
                case "EXTERFACE_INVOKE_CONTEXT_EXPIRED":
                    {
                        error = "外部接口调用上下文过期";
                        break;
                    }

            }
            return error;
        }


        /// <summary>
        /// parameterlist is the request URL built by CreatUrl, fetched with GET. A null or empty
        /// URL returns false without a request, and request or XML errors are not caught here. err
        /// is set only for an is_success F reply that has an error element.
        /// </summary>
        public bool VerifySign(string parameterlist, ref string err)
        {
            string sign_on = string.Empty;
            string sign_down = string.Empty;
            string result = string.Empty;
            bool flag = false;
            //被调用方系统将返回内容的形式为XML格式的同步执行结果
            List<string> listxml = new List<string>();
            if (!string.IsNullOrEmpty(parameterlist))
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(parameterlist);
                using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
                using (Stream s = res.GetResponseStream())
                using (XmlTextReader reader = new XmlTextReader(s))
                {
                reader.DtdProcessing = DtdProcessing.Prohibit;
                reader.XmlResolver = null;
                //提取返回xml文件中的参数
                while (reader.Read())
                {
                    // For each start tag other than the root, the very next node supplies the
                    // value, so <is_success>T</is_success> becomes "is_success=T".
                    if (reader.NodeType == XmlNodeType.Element && reader.Name != "alipay".ToLower())
                    {
                        string name = reader.Name;
                        if (reader.Read())
                        {
                            listxml.Add(name + "=" + reader.Value);
                        }
                    }
                }
                }
                //判断sign参数签名
                foreach (var item in listxml)
                {
                    // "sign=abc" gives "abc" and "is_success=T" gives "T". "sign_type=MD5" does
                    // not contain "sign=" and is not taken. The scan stops once both values are
                    // found.
                    if (item.Contains("sign="))
                        sign_on = item.Substring(5, item.Length - 5);
                    if (item.Contains("is_success="))
                        result = item.Substring(11, item.Length - 11);
                    if (!string.IsNullOrEmpty(sign_on) && !string.IsNullOrEmpty(result))
                        break;
                }

                // On failure, the whole error pair, e.g. "error=ILLEGAL_SIGN", is copied into err,
                // and the expected signature is built from errmsg followed by the key.
                if (result == "F")
                {
                    string errmsg = string.Empty;
                    foreach (var item in listxml)
                    {
                        if (item.Contains("error="))
                        {
                            err = item;
                            break;
                        }
                    }

                    StringBuilder sb = new StringBuilder();
                    sb.Append(errmsg + ALIPAYSetting.Key);
                    sign_down = GetMD5(sb.ToString());
                }

                if (result == "T")
                {
                    // On success, only pairs containing "ord_id" are signed, in ordinal order and
                    // joined by "&". At least one must exist, because Remove on an empty builder
                    // throws ArgumentOutOfRangeException.
                    var strlist = BubbleSort(listxml.ToArray());
                    StringBuilder sb = new StringBuilder();
                    foreach (var item in strlist)
                    {
                        if(item.Contains("ord_id"))
                         sb.Append(item + "&");
                    }
                    sb.Remove(sb.Length - 1, 1);
                    sb.Append(ALIPAYSetting.Key);
                    sign_down = GetMD5(sb.ToString());
                }
                // A result other than "T" or "F" leaves sign_down empty, and a reply without a
                // sign never passes.
                if (!string.IsNullOrEmpty(sign_on.Trim()) && sign_on.Trim() == sign_down.Trim())
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }

            return flag;
               
        }
         
    }
}
