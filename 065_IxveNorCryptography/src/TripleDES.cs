/*
 * Encrypts and decrypts strings with Triple-DES under one key and vector held in static fields, so
 * every instance produces the same cipher text for the same text and can read what any other
 * instance wrote. EncryptText and DecryptText each create an encryptor or decryptor and pass the
 * bytes through the shared Transform helper.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IxveNor.Cryptography
{
    /// <summary>
    /// Triple-DES of UTF-8 text with the class's own fixed key and vector; cipher text as Base64.
    /// </summary>
    public class TripleDES
    {
        /// <summary>
        /// 24 bytes: three 8-byte DES keys.
        /// </summary>
        private static readonly byte[] Key =
        {
            0x3B, 0x1C, 0x35, 0x3F, 0x4B, 0x57, 0x5B, 0x43, 0x27, 0x3E, 0x6E, 0x5C,
            0x44, 0x7A, 0x53, 0x3D, 0x67, 0x3B, 0x7E, 0x48, 0x7B, 0x69, 0x05, 0x28
        };

        /// <summary>
        /// 8 bytes, the Triple-DES block size, as the vector requires.
        /// </summary>
        private static readonly byte[] Vector = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

        public string EncryptText(string text)
        {
            // The full name is needed because this class, also named TripleDES, hides the
            // framework type.
            using (var algorithm = System.Security.Cryptography.TripleDES.Create())
            using (var transform = algorithm.CreateEncryptor(Key, Vector))
            {
                return Convert.ToBase64String(Transform(transform, Encoding.UTF8.GetBytes(text)));
            }
        }

        public string DecryptText(string text)
        {
            using (var algorithm = System.Security.Cryptography.TripleDES.Create())
            using (var transform = algorithm.CreateDecryptor(Key, Vector))
            {
                return Encoding.UTF8.GetString(Transform(transform, Convert.FromBase64String(text)));
            }
        }

        /// <summary>
        /// Disposing the CryptoStream before ToArray flushes the last block. On encryption, for
        /// example, 3 bytes of input become one padded 8-byte block.
        /// </summary>
        private static byte[] Transform(ICryptoTransform transform, byte[] input)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(input, 0, input.Length);
                }
                return memoryStream.ToArray();
            }
        }
    }
}
