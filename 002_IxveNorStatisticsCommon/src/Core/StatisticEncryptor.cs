/*
 * Encrypts and decrypts text through StatisticEntry, using the shared constant key and a vector
 * string stored with each entry. Encrypt draws a fresh 16-character vector, passes it and the key
 * through AesEncryption's derivation methods, and stores both the vector and the ciphertext.
 * Decrypt must derive key and vector from the same inputs to reverse it, so an entry is only
 * readable with the vector it was stored with.
 */
using System.Text;
using IxveNor.Cryptography;
using System.Security.Cryptography;
using System.IO;
using IxveNor.Statistics.Common.Core.Models;

namespace IxveNor.Statistics.Common.Core
{
    public static class StatisticEncryptor
    {

        /// <summary>
        /// Returns null rather than throwing when either the ciphertext or the vector is null,
        /// empty or whitespace; otherwise it derives the key and vector exactly as Encrypt does.
        /// </summary>
        public static string Decrypt(StatisticEntry statisticEntry)
        {
            if (string.IsNullOrWhiteSpace(statisticEntry.RouteStatistics) || string.IsNullOrWhiteSpace(statisticEntry.Vector))
            {
                return null;
            }
            string decryptedConfigContent = AesEncryption.DecryptBase64ToString(statisticEntry.RouteStatistics,
                                                                             AesEncryption.GenerateKey(StatisticEntry.AesKey)
                                                                             ,AesEncryption.GenerateVector(statisticEntry.Vector));
            return decryptedConfigContent;
        }

        /// <summary>
        /// Null, empty or whitespace content yields null, not an entry.
        /// </summary>
        public static StatisticEntry Encrypt(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return null;
            }
            string vector = CreateRandomVector();
            return new StatisticEntry()
            {
                Vector = vector,
                RouteStatistics = AesEncryption.EncryptStringToBase64(content,
                                                             AesEncryption.GenerateKey(StatisticEntry.AesKey),
                                                             AesEncryption.GenerateVector(vector))
            };
        }

        /// <summary>
        /// Builds a 16-character vector from cryptographic random bytes, drawn only from the 62
        /// letters and digits below.
        /// </summary>
        private static string CreateRandomVector()
        {
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] randomBytes = new byte[16];
                rng.GetBytes(randomBytes);

                const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
                string vector = "";
                for (int i = 0; i < 16; i++)
                {
                    // Each byte picks a character by remainder, e.g. byte 200 gives 200 % 62 = 14,
                    // the letter 'O'.
                    vector += chars[randomBytes[i] % chars.Length];
                }
                return vector;
            }
        }
    }
}
