using System;
using System.Security.Cryptography;
using System.Text;

namespace WipeRegUtility.Utilities
{
    public static class Utils
    {
        /// <summary>
        /// Reads AES-256-CBC text as the vendor server sends it: Base64 of the IV followed by the
        /// cipher text, under the SHA-256 of the key text. Gives "" for a wrong key or damaged text,
        /// so the caller can stop before using a key that is not one.
        /// </summary>
        public static string Decrypt(string cipherText, string key)
        {
            try
            {
                byte[] data = Convert.FromBase64String(cipherText);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                    return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
                }
            }
            catch
            {
                return "";
            }
        }
    }
}
