/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding. Text becomes UTF-8 bytes
 * and ciphertext becomes Base64, so the result fits on one text line. The key arrives as a hex
 * string and the IV as raw bytes; both are set at construction and reused by every call.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

using UnityEngine;

namespace Assets.Script.Framework.Util.File
{
    public class Crypter
    {
        private RijndaelManaged _aes;

        public Crypter(string i_key, byte[] i_iv)
        {
            //init Aes
            _aes = new RijndaelManaged();
            _aes.Mode = CipherMode.CBC;
            _aes.Padding = PaddingMode.PKCS7;
            // The key must be 16, 24 or 32 bytes, that is 32, 48 or 64 hex digits, or setting Key
            // throws.
            _aes.Key = fromHexString(i_key);
            _aes.IV = i_iv;

        }

        public string encrypt(string i_value)
        {
            string encypted = string.Empty;
            // Null or whitespace-only input yields an empty string rather than ciphertext, so such
            // values come back from decrypt as empty.
            if(i_value != null && i_value.Trim() != string.Empty)
            {
                ICryptoTransform encryptor = _aes.CreateEncryptor();

                byte[] valueBytes = Encoding.UTF8.GetBytes(i_value);
                byte[] result = encryptor.TransformFinalBlock(valueBytes, 0, valueBytes.Length);

                encypted = Convert.ToBase64String(result);
            }
            return encypted;
        }


        public string decrypt(string i_value)
        {
            string decypted = string.Empty;
            if(i_value != null && i_value.Trim() != string.Empty)
            {
                ICryptoTransform decryptor = _aes.CreateDecryptor();

                // Input that is not valid Base64 makes this call throw a FormatException.
                byte[] valueBytes = Convert.FromBase64CharArray(i_value.ToCharArray(), 0, i_value.Length);
                byte[] result = decryptor.TransformFinalBlock(valueBytes, 0, valueBytes.Length);

                decypted = Encoding.UTF8.GetString(result);
            }
            return decypted;
        }

        private byte[] fromHexString(string i_hexString)
        {
            if (i_hexString == null || i_hexString.Trim() == string.Empty)
            {
                return new byte[0];
            }

            byte[] raw = new byte[i_hexString.Length / 2];
            char[] chars = i_hexString.ToCharArray();
            for (var i = 0; i < chars.Length; i += 2)
            {
                // Reads two hex digits per byte, for example "0aff" gives {0x0A, 0xFF}.
                raw[i / 2] = (byte)(Convert.ToInt32(Convert.ToString(chars[i]) + chars[i + 1], 16));
            }
            return raw;
        }
    }
}
