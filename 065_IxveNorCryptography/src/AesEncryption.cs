/*
 * Encrypts strings with AES in CBC mode with PKCS7 padding and returns the cipher text as Base64.
 * GenerateKey and GenerateVector turn strings into the key and vector bytes. Both encryption and
 * decryption build their algorithm through CreateAes, so a text only decrypts with the same key
 * and vector it was encrypted with.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IxveNor.Cryptography
{
    /// <summary>
    /// AES-CBC with PKCS7 padding of UTF-8 text; cipher text as Base64.
    /// </summary>
    public static class AesEncryption
    {
        /// <summary>
        /// SHA-256 always yields 32 bytes, so any passphrase, even an empty one, becomes a valid
        /// AES-256 key.
        /// </summary>
        public static byte[] GenerateKey(string key)
        {
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
        }

        /// <summary>
        /// The bytes are used unchanged, so CreateEncryptor accepts them only if they are 16 bytes,
        /// the AES block size, as with a 16-character ASCII string.
        /// </summary>
        public static byte[] GenerateVector(string vector)
        {
            return Encoding.UTF8.GetBytes(vector);
        }

        public static string EncryptStringToBase64(string plainText, byte[] key, byte[] iv)
        {
            using (var aes = CreateAes())
            using (var encryptor = aes.CreateEncryptor(key, iv))
            using (var memoryStream = new MemoryStream())
            {
                // The inner usings must end before ToArray: disposing the CryptoStream writes the
                // final padded block. PKCS7 always adds padding, so 5 bytes of text give 16 bytes
                // of cipher (24 Base64 characters), and 16 bytes give 32.
                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                using (var writer = new StreamWriter(cryptoStream, new UTF8Encoding(false)))
                {
                    writer.Write(plainText);
                }
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        public static string DecryptBase64ToString(string cipherText, byte[] key, byte[] iv)
        {
            using (var aes = CreateAes())
            using (var decryptor = aes.CreateDecryptor(key, iv))
            using (var memoryStream = new MemoryStream(Convert.FromBase64String(cipherText)))
            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
            using (var reader = new StreamReader(cryptoStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }
    }
}
