/*
 * Builds signed translation files for tests: each instance owns a fresh RSA key pair, WriteFile
 * signs with the private key, Validate checks through SignatureHash with the public key, and
 * NewDirectory gives each test its own temporary folder.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using IxveNor.Translation.Signing;

namespace IxveNor.Tests.Translation
{
    /// <summary>
    /// Writes a three-line translation file signed with a key pair generated for the test run;
    /// the product's embedded key never accepts it.
    /// </summary>
    internal class TestKeySignature : ITranslationSignature
    {
        public TestKeySignature()
        {
            // PersistKeyInCsp false keeps the 1024-bit key out of any stored key container, so the
            // pair lives only as these two strings.
            using (var rsa = new RSACryptoServiceProvider(1024) { PersistKeyInCsp = false })
            {
                PrivateKey = rsa.ToXmlString(true);
                PublicKey = rsa.ToXmlString(false);
            }
        }

        public string PrivateKey { get; }

        public string PublicKey { get; }

        public bool Validate(string jsonDocument, byte[] signature)
        {
            return SignatureHash.IsContentValid(jsonDocument, signature, PublicKey);
        }

        public string WriteFile(string directory, string identifier, string entries, string signedEntries = null)
        {
            string header = "{\"Identifier\":\"" + identifier + "\"}";
            string content = "{\"Dictionary\":[" + entries + "]}";
            // The signed text is the header joined directly to the dictionary line; passing
            // signedEntries signs a different dictionary than the one written, so the file's
            // signature no longer matches its content.
            byte[] signature = SignatureHash.GetSignedHashFromContent(header + "{\"Dictionary\":[" + (signedEntries ?? entries) + "]}", PrivateKey);
            string path = Path.Combine(directory, identifier + ".i18n");
            File.WriteAllLines(path, new[] { header, content, "{\"Signature\":\"" + Convert.ToBase64String(signature) + "\"}" });
            return path;
        }

        public static string NewDirectory()
        {
            // The N format gives 32 hex digits without hyphens; nothing here deletes the folder.
            string directory = Path.Combine(Path.GetTempPath(), "ixvenor-i18n-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            return directory;
        }
    }
}
