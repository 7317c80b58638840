/*
 * Converts UTF-8 text to Base64 ciphertext and back using the platform DES provider in its default
 * CBC mode. The key is supplied on each call, while the IV is fixed for the instance. Both methods
 * normalise the key to 8 characters in the same way, so a string encrypted with a given key and IV
 * decrypts only with the same pair.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/**
 * .net的DES/CBC/PKCS5Padding实现类,支持中文
 */
public class DES
{
    
        /// <summary>
        /// IV given to every encryptor and decryptor this instance creates. It is shared by all
        /// calls and is never copied or checked here.
        /// </summary>
        private byte[] keyvi;
        public DES(byte[] keyvi)
        {
            this.keyvi = keyvi;
        }

        public string DesEncrypt(string normalTxt, string EncryptKey)//直接用8位字节码
        {
            byte[] M_btOutput = System.Text.Encoding.UTF8.GetBytes(normalTxt);

            // Short keys are left-padded with '0' and long ones are cut to their first 8
            // characters. For example, "abc" becomes "00000abc" and "abcdefghij" becomes
            // "abcdefgh".
            byte[] M_btEncryptKey = System.Text.Encoding.UTF8.GetBytes(EncryptKey.PadLeft(8, '0').Substring(0, 8));

            using (MemoryStream M_msEncrypt = new MemoryStream())
            {
                DESCryptoServiceProvider M_DES = new DESCryptoServiceProvider();
                CryptoStream M_csEncrypt = new CryptoStream(M_msEncrypt, M_DES.CreateEncryptor(M_btEncryptKey, keyvi), CryptoStreamMode.Write);

                M_csEncrypt.Write(M_btOutput, 0, M_btOutput.Length);
                // Pads and writes the last block. Without this call the memory stream would hold
                // no final block, and ToArray would return truncated ciphertext.
                M_csEncrypt.FlushFinalBlock();

                return Convert.ToBase64String(M_msEncrypt.ToArray());
            }
        }

        public string DesDecrypt(string securityTxt, string EncryptKey)
        {
            try
            {
                byte[] M_btOutput = Convert.FromBase64String(securityTxt);
                // Uses the same key normalisation as DesEncrypt, so a key the encryptor padded or
                // cut maps to the same 8 characters here.
                byte[] M_btEncryptKey = System.Text.Encoding.UTF8.GetBytes(EncryptKey.PadLeft(8, '0').Substring(0, 8));

                using (MemoryStream M_msEncrypt = new MemoryStream())
                {
                    DESCryptoServiceProvider M_DES = new DESCryptoServiceProvider();
                    CryptoStream M_csEncrypt = new CryptoStream(M_msEncrypt, M_DES.CreateDecryptor(M_btEncryptKey, keyvi), CryptoStreamMode.Write);

                    M_csEncrypt.Write(M_btOutput, 0, M_btOutput.Length);
                    M_csEncrypt.FlushFinalBlock();

                    return Encoding.UTF8.GetString(M_msEncrypt.ToArray());
                }
            }
            catch (Exception)
            {
                // Any failure, such as bad Base64, a wrong key or IV, or invalid padding, returns
                // an empty string. Callers therefore cannot tell a failure from an empty
                // plaintext.
                return string.Empty;
            }
        }
}
