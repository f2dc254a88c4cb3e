/*
 * Public translation surface. It covers translating text for the current language, switching and
 * validating languages, listing the identifiers offered per region, and mapping a culture to its
 * identifier. It also sets the file directory and the logger, and raises LanguageChanged when the
 * language is switched.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using IxveNor.Translation.Logger;

namespace IxveNor.Translation
{
    public interface ITranslation
    {
        string Translate(string text);

        event EventHandler<CultureInfo> LanguageChanged;

        string GetDisplayName(string identifier);

        IReadOnlyDictionary<string, string> GetTranslations(string identifier, string contextPrefix = null);

        void SetTranslationFileDirectory(string directory);

        LanguageValidationCode SetLanguage(string identifier);

        LanguageValidationCode ValidateLanguage(string identifier);

        string GetDefaultIdentifier(string region);

        IEnumerable<string> GetStandardIdentifiers(string region);

        IEnumerable<string> GetLizenzFreeIdentifiers(string region);

        void SetLogger(ITranslationLogger logger);

        string GetLanguageIdentifier(CultureInfo cultureInfo);

        string GetLanguageIdentifier();
    }
}
