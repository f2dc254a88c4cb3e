/*
 * Signs and verifies text with RSA PKCS#1 v1.5 over a SHA-256 hash of the text's UTF-8 bytes, with
 * keys given as XML strings. Both sides must hash the identical string, so the reader passes
 * header and content exactly as read.
 */
using System.Security.Cryptography;
using System.Text;

namespace IxveNor.Translation.Signing
{
    public static class SignatureHash
    {
        private const string HashAlgorithm = "SHA256";

        public static byte[] GetSignedHashFromContent(string content, string privateKeyXml)
        {
            using (var rsaClient = new RSACryptoServiceProvider())
            {
                rsaClient.FromXmlString(privateKeyXml);
                // Keeps the imported private key out of the persistent key container.
                rsaClient.PersistKeyInCsp = false;
                var formatter = new RSAPKCS1SignatureFormatter(rsaClient);
                formatter.SetHashAlgorithm(HashAlgorithm);
                var hashValue = GetHash256(content);
                return formatter.CreateSignature(hashValue);
            }
        }

        public static bool IsContentValid(string content, byte[] signedHash, string publicKeyXml)
        {
            // Any null input reports invalid instead of throwing, but malformed key XML still
            // throws from FromXmlString.
            if (signedHash == null
                || content == null
                || publicKeyXml == null)
            {
                return false;
            }

            using (var rsaClient = new RSACryptoServiceProvider())
            {
                rsaClient.FromXmlString(publicKeyXml);
                var deformatter = new RSAPKCS1SignatureDeformatter(rsaClient);
                deformatter.SetHashAlgorithm(HashAlgorithm);
                var hashValue = GetHash256(content);
                return deformatter.VerifySignature(hashValue, signedHash);
            }
        }

        /// <summary>
        /// Signing and verifying both use this method, so both hash the same UTF-8 encoding.
        /// </summary>
        private static byte[] GetHash256(string message)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(message));
            }
        }
    }
}
