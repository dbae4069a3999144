/*
 * Encrypts and decrypts text with Rijndael in CBC mode, using a base64 key and IV given once. Text
 * becomes bytes through the given code page, and ciphertext travels as base64. Decode reverses
 * Encode only with the same key, IV and code page. Null or empty input returns an empty string in
 * both directions.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace UnionMallSync.YahooMall
{
    public class AES
    {
        private RijndaelManaged _rjManaged;
        private byte[] _initVectorBytes;
        private byte[] _keyBytes;
        private int _codePage;

        /// <summary>
        /// Invalid base64 in the key or IV throws FormatException here. The key length picks the
        /// key size, and the IV must match the default 128-bit block.
        /// </summary>
        public AES(string base64Key, string base64InitVector, int codePage)
        {
            _rjManaged = new RijndaelManaged();
            _rjManaged.Mode = CipherMode.CBC;
            _keyBytes = Convert.FromBase64String(base64Key);
            _initVectorBytes = Convert.FromBase64String(base64InitVector);
            _codePage = codePage;
        }

        public string Encode(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return "";
            }
            else
            {
                ICryptoTransform enc = _rjManaged.CreateEncryptor(_keyBytes, _initVectorBytes);
                MemoryStream memory = new MemoryStream();
                CryptoStream cstream = new CryptoStream(memory, enc, CryptoStreamMode.Write);
                Encoding encoder = Encoding.GetEncoding(_codePage);

                byte[] inputBuffer = encoder.GetBytes(plainText);
                cstream.Write(inputBuffer, 0, inputBuffer.Length);
                // FlushFinalBlock pads and writes the last block; reading memory before it would
                // miss that block.
                cstream.FlushFinalBlock();

                byte[] outputBuffer = memory.ToArray();
                memory.Close();
                cstream.Close();

                string chipherText = Convert.ToBase64String(outputBuffer);

                return chipherText;
            }
        }

        public string Decode(string chipherText)
        {
            if (string.IsNullOrEmpty(chipherText))
            {
                return "";
            }
            else
            {
                ICryptoTransform dec = _rjManaged.CreateDecryptor(_keyBytes, _initVectorBytes);
                byte[] inputBuffer = Convert.FromBase64String(chipherText);
                MemoryStream memory = new MemoryStream(inputBuffer);
                CryptoStream cstream = new CryptoStream(memory, dec, CryptoStreamMode.Read);
                // Plaintext after padding removal is never longer than the ciphertext, so a buffer
                // of input length suffices. Read can return fewer bytes than asked, hence the loop
                // until it returns 0.
                byte[] outputBuffer = new byte[inputBuffer.Length];
                int decryptCount = 0;
                int readCount;
                while ((readCount = cstream.Read(outputBuffer, decryptCount, outputBuffer.Length - decryptCount)) > 0)
                {
                    decryptCount += readCount;
                }
                // Only the decrypted byte count is copied, so the unused tail of the buffer is not
                // decoded into text.
                byte[] resizedOutputBuffer = new byte[decryptCount];
                Array.Copy(outputBuffer, resizedOutputBuffer, decryptCount);
                memory.Close();
                cstream.Close();
                Encoding encoder = Encoding.GetEncoding(_codePage);


                string plainText = encoder.GetString(resizedOutputBuffer);

                return plainText;
            }
        }
    }
}
