/*
 * Checks that an encrypted statistics entry has a 16-character vector and decrypts back to its
 * input, and that blank input encrypts to null.
 */
using IxveNor.Statistics.Common.Core;
using IxveNor.Statistics.Common.Core.Models;
using Xunit;

namespace IxveNor.Tests.Statistics.Common
{
    public class StatisticEncryptorTests
    {
        [Fact]
        public void EncryptedEntryDecryptsWithItsVector()
        {
            var content = "{\"Kunden/Liste\":{\"CallCount\":3}}";

            var entry = StatisticEncryptor.Encrypt(content);

            Assert.Equal(16, entry.Vector.Length);
            Assert.NotEqual(content, entry.RouteStatistics);
            Assert.Equal(content, StatisticEncryptor.Decrypt(entry));
        }

        [Fact]
        public void BlankInputOrMissingVectorGivesNull()
        {
            Assert.Null(StatisticEncryptor.Encrypt(" "));
            var entry = StatisticEncryptor.Encrypt("x");
            // Only RouteStatistics is copied, so decrypting without the vector gives null.
            Assert.Null(StatisticEncryptor.Decrypt(new StatisticEntry { RouteStatistics = entry.RouteStatistics }));
        }
    }
}
