/*
 * Encrypts strings to Base64 and decrypts them back, using one static key shared by every instance
 * plus a vector the caller supplies. Callers keep the vector from GeneriereVector and pass that
 * same one to Entschlüsseln.
 */
using IxveNor.Cryptography;
using System;
using System.Security.Cryptography;
using System.Text;

namespace IxveNor.EDI.Core.Kryptografie
{
    public class Verschlüsselung : IVerschlüsselung
    {
        private static readonly byte[] key;

        static Verschlüsselung()
        {
            key = Encoding.ASCII.GetBytes("REPLACE_WITH_32_BYTE_KEY_0000000");
        }

        public string Verschlüsseln(string eingabe, byte[] vector) => AesEncryption.EncryptStringToBase64(eingabe, key, vector);

        public string Entschlüsseln(string eingabe, byte[] vector) => AesEncryption.DecryptBase64ToString(eingabe, key, vector);

        /// <summary>
        /// Upper-casing first makes the hash case-insensitive, so "ab12" and "AB12" give the same
        /// Base64 SHA-256 digest; null input returns null.
        /// </summary>
        public string ErzeugeHash(string lizenzKey) => lizenzKey != null ? Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(lizenzKey.ToUpper()))) : null;

        public byte[] GeneriereVector() => RandomNumberGenerator.GetBytes(16);
    }
}
