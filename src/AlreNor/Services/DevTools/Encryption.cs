/*
 * Turns a score or string into a Base64 token with Rijndael in CBC mode, a fixed key and an IV
 * derived from a timestamp, and checks such tokens. The output depends only on the input and the
 * timestamp, so CheckEncryption encrypts again and compares strings; both sides must use the same
 * timestamp.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using AlreNor.Services.DevTools.Cache;

namespace AlreNor.Services.DevTools 
{
    public static class Encryption
    {
        private const string ENCRYPTION_KEY = "ENCRYPTION_KEY_PLACEHOLDER";
        
        public static string Encrypt(int score, double timestamp = 0)
        {
            return Encrypt(string.Empty + score, timestamp);
        }
        
        public static string Encrypt(string str, double timestamp = 0)
        {
            // The cast drops any fraction of the timestamp; 0 makes GetIV use the DataCache
            // timestamp instead.
            string iv = GetIV((long) timestamp);
            
            // Zero padding fills the input up to whole 16-byte blocks: score 42 becomes "42", 2
            // bytes, one block, then 24 Base64 characters.
            var rij = new RijndaelManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.Zeros,
                KeySize = 128,
                BlockSize = 128
            };
 
            byte[] ivArray = Encoding.UTF8.GetBytes(iv);
            byte[] tmpKey = Encoding.UTF8.GetBytes(ENCRYPTION_KEY);
            // The key's UTF-8 bytes go into a 32-byte buffer: longer keys are cut at 32 bytes, and
            // shorter ones leave the remaining bytes zero.
            byte[] key = new byte[32];
            
            int size = tmpKey.Length;
            if (size > key.Length)
            {
                size = key.Length;
            }

            Array.Copy(tmpKey, key, size);
            
            
            rij.Key = key;
            rij.IV = ivArray;
            
            ICryptoTransform encryptor = rij.CreateEncryptor();
 
            byte[] inputStr = Encoding.UTF8.GetBytes(str);
            
            byte[] result = encryptor.TransformFinalBlock(inputStr, 0, inputStr.Length);
            return Convert.ToBase64String(result);
        }

        public static bool CheckEncryption(int score, string encryptedString, double timestamp)
        {
            return CheckEncryption(string.Empty + score, encryptedString, timestamp);
        }
        
        /// <summary>
        /// With timestamp 0 the IV follows the current DataCache timestamp, so such a check only
        /// matches while that timestamp's last eight digits stay unchanged.
        /// </summary>
        public static bool CheckEncryption(string str, string encryptedString, double timestamp)
        {
            string encryptionStr = Encrypt(str, timestamp);
            return encryptedString == encryptionStr;
        }
        
        /// <summary>
        /// Example: 1712345678 gives the last eight characters "12345678", the letters "BCDEFGHI"
        /// and the IV "BCDEFGHIBCDEFGHI", which is 16 bytes for the 128-bit block. A non-digit
        /// character becomes 'A'.
        /// </summary>
        private static string GetIV(long timestamp = 0)
        {
            string str = string.Empty + (timestamp == 0 ? GetTimeStamp() : timestamp);
            string iv = string.Empty;
            if (str.Length < 8)
            {
                return string.Empty;
            }
            
            int j = str.Length - 1;
            for (int i = 0; i < 8; i++)
            {
                if (!Int32.TryParse(string.Empty + str[j - i], out int res))
                {
                    res = 0;
                }
                iv = GetCharFromInt(res) + iv;
            }
 
            return iv + iv;
        }

        public static double GetTimeStamp()
        {
            var timeStamp = DataCache.GetTimeStamp();
            return timeStamp;
        }


        private static string GetCharFromInt(int i)
        {
            switch (i)
            {
                case 0:
                    return "A";
                case 1:
                    return "B";
                case 2:
                    return "C";
                case 3:
                    return "D";
                case 4:
                    return "E";
                case 5:
                    return "F";
                case 6:
                    return "G";
                case 7:
                    return "H";
                case 8:
                    return "I";
                case 9:
                    return "J";
                default:
                    return "A";
            }
        }
        
        
    }

}
