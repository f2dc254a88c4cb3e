/*
 * Validates whichever language the current thread resolves to, through GetLanguageIdentifier.
 */
namespace IxveNor.Translation
{
    public static class ITranslationExtensions
    {
        public static LanguageValidationCode ValidateLanguage(this ITranslation translation)
        {
            return translation.ValidateLanguage(translation.GetLanguageIdentifier());
        }
    }
}
