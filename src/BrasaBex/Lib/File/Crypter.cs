/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding: encrypt turns UTF-8 bytes
 * into Base64 ciphertext and decrypt reverses it. The key is parsed from a hex string and the IV
 * is used as given, the same for every call.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace BrasaBex.Lib.File
{
    public class Crypter
    {

        private RijndaelManaged _aes;

        public Crypter(string i_key, byte[] i_iv)
        {
            _aes = new RijndaelManaged();
            _aes.Mode = CipherMode.CBC;
            _aes.Padding = PaddingMode.PKCS7;
            // The hex key must decode to 16, 24 or 32 bytes (32, 48 or 64 hex characters), or the
            // Key setter throws.
            _aes.Key = fromHexString(i_key);
            _aes.IV = i_iv;
        }

        public string encrypt(string i_value)
        {
            string encryptedValue = String.Empty;
            // Null, empty or whitespace-only input returns String.Empty without encrypting, so a
            // string of spaces does not round-trip.
            if (i_value != null && i_value.Trim() != String.Empty)
            {
                ICryptoTransform cTransform = _aes.CreateEncryptor();
                byte[] valueBytes = UTF8Encoding.UTF8.GetBytes(i_value);
                // Transform the specified region of bytes array to resultArray
                byte[] resultArray =
                  cTransform.TransformFinalBlock(valueBytes, 0, valueBytes.Length);
                encryptedValue = Convert.ToBase64String(resultArray);
            }
            return encryptedValue;
        }

        public string decrypt(string i_value)
        {
            string decryptedValue = String.Empty;
            if (i_value != null && i_value.Trim() != String.Empty)
            {
                ICryptoTransform cTransform = _aes.CreateDecryptor();
                byte[] valueBytes = Convert.FromBase64CharArray(i_value.ToCharArray(), 0, i_value.Length);
                // Transform the specified region of bytes array to resultArray
                byte[] resultArray =
                  cTransform.TransformFinalBlock(valueBytes, 0, valueBytes.Length);
                decryptedValue = UTF8Encoding.UTF8.GetString(resultArray);
            }
            return decryptedValue;
        }

        private byte[] fromHexString(string i_hexString)
        {
            if (i_hexString == null || i_hexString.Trim() == String.Empty)
            {
                return new byte[] { };
            }
            byte[] bytes = new byte[i_hexString.Length / 2];
            char[] c = i_hexString.ToCharArray();
            // Two hex characters make one byte, for example "0aff" becomes {10, 255}; an odd
            // length throws when c[i + 1] runs past the end.
            for(int i = 0; i < c.Length; i += 2) {
                bytes[i/2] = Convert.ToByte(Convert.ToString(c[i]) + c[i + 1], 16);
            }
            return bytes;
        }
    }
}
