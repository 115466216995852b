using System;
using System.Security.Cryptography;
using System.Text;

namespace SystemModel.DisposeModel
{
    /// <summary>
    /// AES in ECB mode with PKCS7 padding; the key is the key text's UTF-8 bytes, cut or padded with
    /// zero bytes to 32; plain text UTF-8, cipher text Base64.
    /// </summary>
    public class AESHelper
    {
        /// <summary>Encrypts; null (a reply not built yet, as in BillAccountMzBack) as empty text.</summary>
        public static string AesJiaMi(string plain, string key)
        {
            using (ICryptoTransform encryptor = CreateAes(key).CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(plain ?? "");
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>Decrypts.</summary>
        public static string AesJieMi(string cipher, string key)
        {
            using (ICryptoTransform decryptor = CreateAes(key).CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(cipher);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static Aes CreateAes(string key)
        {
            byte[] keyBytes = new byte[32];
            byte[] given = Encoding.UTF8.GetBytes(key);
            Array.Copy(given, keyBytes, Math.Min(given.Length, keyBytes.Length));
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = keyBytes;
            return aes;
        }
    }
}
