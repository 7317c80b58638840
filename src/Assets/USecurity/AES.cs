using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Assets.USecurity
{
    /// <summary>
    /// AES-256-CBC over UTF-8 text. The key is the SHA-256 of the key string; each message gets a
    /// fresh random IV written before the cipher text, and the whole is given as Base64 (which
    /// holds no space, ']' or NUL, so a save's head can be read up to its separator).
    /// </summary>
    public static class AES
    {
        static byte[] Key(string key)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
            }
        }

        public static string Encrypt(string text, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key(key);
                aes.GenerateIV();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                byte[] plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
                using (ICryptoTransform enc = aes.CreateEncryptor())
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    byte[] cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
                    ms.Write(cipher, 0, cipher.Length);
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Decrypts what Encrypt made with the same key. Text that is not such a message throws
        /// (FormatException or CryptographicException).
        /// </summary>
        public static string Decrypt2Str(string text, string key)
        {
            byte[] all = Convert.FromBase64String((text ?? string.Empty).Trim());
            if (all.Length < 32 || all.Length % 16 != 0)
            {
                throw new CryptographicException("AES: not an encrypted message");
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key(key);
                byte[] iv = new byte[16];
                Array.Copy(all, iv, 16);
                aes.IV = iv;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform dec = aes.CreateDecryptor())
                {
                    byte[] plain = dec.TransformFinalBlock(all, 16, all.Length - 16);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
