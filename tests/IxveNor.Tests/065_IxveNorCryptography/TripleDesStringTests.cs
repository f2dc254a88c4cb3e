/*
 * Checks that a TripleDesString holds cipher text that differs from the plain text, decrypts back
 * to it, and equals any value rebuilt from the same cipher text, and that null or empty input
 * counts as empty.
 */
using IxveNor.Cryptography;
using Xunit;

namespace IxveNor.Tests.Cryptography
{
    public class TripleDesStringTests
    {
        [Fact]
        public void EncryptsAndDecryptsAndComparesByCipherText()
        {
            var value = TripleDesString.FromDecrypted("sa-Passwört 1");

            Assert.NotEqual("sa-Passwört 1", value.Encrypted);
            Assert.Equal("sa-Passwört 1", value.GetDecrypted());
            Assert.Equal(value, TripleDesString.FromEncrypted(value.Encrypted));
            Assert.False(value.IsEmpty());
        }

        [Fact]
        public void NullOrEmptyTextIsEmpty()
        {
            Assert.True(TripleDesString.FromDecrypted(null).IsEmpty());
            Assert.True(TripleDesString.FromDecrypted("").IsEmpty());
            Assert.True(TripleDesString.FromEncrypted("").IsEmpty());
            // Decrypting an encrypted null gives null, not an empty string.
            Assert.Null(TripleDesString.FromEncrypted(null).GetDecrypted());
        }
    }
}
