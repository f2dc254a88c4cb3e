/*
 * Checks a signature against the exact text that was signed.
 */
namespace IxveNor.Translation.Signing
{
    internal interface ITranslationSignature
    {
        bool Validate(string jsonDocument, byte[] signature);
    }
}
