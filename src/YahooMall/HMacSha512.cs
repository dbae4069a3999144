/*
 * Computes HMAC-SHA512 signatures with a UTF-8 key and returns them as hex text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnionMallSync.YahooMall
{
    public class HMacSha512
    {
        private HMAC _hMAC;
        private Encoding _encoder;

        public HMacSha512(string key)
        {
            _encoder = new UTF8Encoding();
            byte[] keyBytes = _encoder.GetBytes(key);
            _hMAC = new HMACSHA512(keyBytes);
        }

        /// <summary>
        /// The 64-byte hash becomes 128 uppercase hex characters once BitConverter's dashes are
        /// removed.
        /// </summary>
        public string CreateHexDecimalSignature(string input)
        {
            byte[] inputBytes = _hMAC.ComputeHash(_encoder.GetBytes(input));
            string hash = BitConverter.ToString(inputBytes);
            string result = hash.Replace("-", string.Empty);

            return result;
        }
    }
}
