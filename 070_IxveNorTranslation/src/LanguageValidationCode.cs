/*
 * Outcome of loading a language; NotAvailable is TranslationData's default.
 */
namespace IxveNor.Translation
{
    public enum LanguageValidationCode
    {
        Valid,

        TranslationFileNotExists,

        DataDoesNotMatchSignature,

        NotAvailable,
    }
}
