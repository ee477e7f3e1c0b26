using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace talnenia.Common
{
    public static class LockBoxFactory
    {
        /// <summary>
        /// AES with a 256-bit key, the SHA-256 of the key text in UTF-8. A random IV is written
        /// before the cipher bytes, and the whole is returned as Base64.
        /// </summary>
        public static string EncryptStringToString(string text, string key)
        {
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                aes.GenerateIV();
                using (var ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var buffer = Encoding.UTF8.GetBytes(text);
                        cs.Write(buffer, 0, buffer.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }
    }
}
