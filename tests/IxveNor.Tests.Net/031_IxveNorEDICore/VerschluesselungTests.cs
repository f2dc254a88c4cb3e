/*
 * Resolves the EDI encryption service from a container built with AddEDICore, then checks an
 * encrypt and decrypt round trip with a generated vector and the hashing of licence keys.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using IxveNor.EDI.Core;
using IxveNor.EDI.Core.Kryptografie;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace IxveNor.Tests.Net.EDI.Core
{
    public class VerschluesselungTests
    {
        private static IVerschlüsselung Resolve() =>
            new ServiceCollection().AddEDICore().BuildServiceProvider().GetRequiredService<IVerschlüsselung>();

        [Fact]
        public void EncryptsAndDecryptsWithRandomVector()
        {
            var verschluesselung = Resolve();
            var vector = verschluesselung.GeneriereVector();

            var cipher = verschluesselung.Verschlüsseln("Lieferschein 4711", vector);

            // The generated vector is 16 bytes long.
            Assert.Equal(16, vector.Length);
            Assert.NotEqual("Lieferschein 4711", cipher);
            Assert.Equal("Lieferschein 4711", verschluesselung.Entschlüsseln(cipher, vector));
        }

        [Fact]
        public void LicenceKeyHashIgnoresCaseAndNull()
        {
            var verschluesselung = Resolve();
            // The expected hash is SHA-256 over the upper-case ASCII bytes, Base64 encoded, so the
            // lower-case key must give the same text.
            var expected = Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes("ABC-123")));

            Assert.Equal(expected, verschluesselung.ErzeugeHash("abc-123"));
            // A null key gives null rather than an exception.
            Assert.Null(verschluesselung.ErzeugeHash(null));
        }
    }
}
