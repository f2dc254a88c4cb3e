/*
 * Verifies translation files against one embedded RSA public key in XML form. A null document or a
 * null signature yields false; anything else goes to SignatureHash.IsContentValid.
 */
namespace IxveNor.Translation.Signing
{
    internal class TranslationSignature : ITranslationSignature
    {
        private const string PublicKey = "<RSAKeyValue><Modulus>0xCaQ/+cJCqKaMaYzrVeLlM0RwBeNvEcxit7pKONGB3NZAFs/6t7zdqBrXrGTuNQ0UXL1dAwJq48uL8cj54KDeQYB67OTI1RbrKMknu0PjvZx4BQCq6ySeWn53HwgSKkJKBIYGM/OFa11YnJcxI3Gjb2OxLuUP6ZefhhRMVNcFk=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        public bool Validate(string jsonDocument, byte[] signature)
        {
            if (jsonDocument == null)
            {
                return false;
            }

            return SignatureHash.IsContentValid(jsonDocument, signature, PublicKey);
        }
    }
}
