/*
 * Computes an uppercase hex MD5 of UTF-8 text, and pulls a quoted attribute value out of a node's
 * outer XML by plain string search rather than XML parsing.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace UnionMallSync.RedBaby
{
    public class RedBabyAPI
    {
        public static string GetRedBabyMD5(string sDataIn)
        {
            MD5CryptoServiceProvider iMD5 = new MD5CryptoServiceProvider();
            byte[] oBytes = System.Text.Encoding.UTF8.GetBytes(sDataIn);
            //运行加密
            byte[] oMD5Hash = iMD5.ComputeHash(oBytes);
            //释放资源
            iMD5.Clear();
            //调整格式
            string m_strEncrypt = "";
            for (int i = 0; i < oMD5Hash.Length; i++)
            {
                // Each byte gives two hex digits, e.g. 0x0A becomes "a" then "0a", so 16 bytes
                // yield 32 characters.
                m_strEncrypt += oMD5Hash[i].ToString("x").PadLeft(2, '0');
            }
            return m_strEncrypt.ToUpper();
        }

        public static String getDetailFromXml(XmlNode root, String title)
        {
            String contain = root.OuterXml.ToString();

            int len = title.Length;
            // Skips the title plus two characters, the = and opening quote, to reach the value.
            int indexFirst = contain.IndexOf(title) + len + 2;
            int lastPos = contain.IndexOf("\"", indexFirst);
            String receiver_name = contain.Substring(indexFirst, lastPos - indexFirst);
            return receiver_name;
        }
    }
}
