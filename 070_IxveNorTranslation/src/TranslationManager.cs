/*
 * Implements ITranslation on top of the file repository. The active language comes from the
 * current thread's culture when it is an IxveNorCultureInfo, otherwise from LastLanguage, which
 * SetLanguage updates. Translate looks the text up in that language's cached table; failing that,
 * it retries with any context suffix removed, then returns the text itself. GetTranslations
 * exposes a language's table, optionally narrowed to one context prefix, with that prefix stripped
 * from the keys.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using IxveNor.Translation.File;
using IxveNor.Translation.Logger;
using IxveNor.Translation.Models;

namespace IxveNor.Translation
{
    internal class TranslationManager : ITranslation
    {
        /// <summary>
        /// The same marker TranslationFileReader puts between German text and context when it
        /// builds keys.
        /// </summary>
        private const string ContextTrennzeichen = "^°";

        /// <summary>
        /// Fallback language for threads whose culture was not set through SetLanguage.
        /// </summary>
        private string LastLanguage = StandardLanguageManager.DeutschDE;

        public TranslationManager(ITranslationFileRepository repository)
        {
            this.Repository = repository;
        }

        public event EventHandler<CultureInfo> LanguageChanged;

        private ITranslationFileRepository Repository { get; }

        private ITranslationLogger Logger { get; set; }

        public string Translate(string text)
        {
            // Null becomes an empty string; whitespace-only text is returned unchanged and never
            // looked up.
            if (string.IsNullOrWhiteSpace(text))
            {
                return text ?? string.Empty;
            }

            try
            {
                string identifier = this.GetLanguageIdentifier();
                TranslationData data = this.Repository.GetTranslationData(identifier);
                // Only a Valid table is used; any other outcome falls through to the
                // context-stripping fallback.
                if (data != null && data.ValidationCode == LanguageValidationCode.Valid)
                {
                    if (data.GermanToForeignLanguage.TryGetValue(text, out string translation))
                    {
                        return translation;
                    }
                }
            }
            catch (Exception exception)
            {
                this.Logger?.Error(exception);
            }

            return this.GetTextWithoutContext(text);
        }

        /// <summary>
        /// Cuts at the first marker and translates the part before it, e.g. Öffnen^°Menu with no
        /// exact entry becomes Translate(Öffnen). The cut text holds no marker, so the recursion
        /// goes at most one level deep; an empty remainder, as for ^°Menu, returns empty.
        /// </summary>
        private string GetTextWithoutContext(string text)
        {
            int startContext = text.IndexOf(ContextTrennzeichen, StringComparison.Ordinal);
            if (startContext >= 0)
            {
                string textWithoutContext = text.Substring(0, startContext);
                return this.Translate(textWithoutContext);
            }

            return text;
        }

        /// <summary>
        /// A null identifier or a missing table gives an empty dictionary.
        /// </summary>
        public IReadOnlyDictionary<string, string> GetTranslations(string identifier, string contextPrefix = null)
        {
            if (identifier == null)
            {
                return new Dictionary<string, string>();
            }

            ConcurrentDictionary<string, string> germanToForeignLanguage = this.Repository.GetTranslationData(identifier)?.GermanToForeignLanguage;
            if (germanToForeignLanguage == null)
            {
                return new Dictionary<string, string>();
            }

            if (string.IsNullOrWhiteSpace(contextPrefix))
            {
                // Without a prefix the cached table itself is returned, not a copy.
                return germanToForeignLanguage;
            }

            string contextPrefixDot = contextPrefix + ".";
            string contextTrennzeichenContextPrefixDot = ContextTrennzeichen + contextPrefixDot;

            // Keys lacking the marker followed by prefix and dot become a null key and are
            // filtered out below. ToDictionary throws if two rewritten keys coincide.
            return germanToForeignLanguage
                .Select(t =>
                {
                    string translationKey = t.Key;
                    int indexOfContext = translationKey.IndexOf(contextTrennzeichenContextPrefixDot, StringComparison.Ordinal);
                    if (indexOfContext < 0)
                    {
                        return default(KeyValuePair<string, string>);
                    }

                    // For prefix Menu the marker sits at 5 in Datei^°Menu.Open; removing 5
                    // characters from index 7 drops Menu. and gives Datei^°Open.
                    string identifierWithAfterIdentifierRemoved = translationKey.Remove(indexOfContext + ContextTrennzeichen.Length, contextPrefixDot.Count());
                    // Nothing left after the marker, as Datei^°Menu. becoming Datei^°, so the
                    // marker is cut too, giving Datei.
                    if (indexOfContext + ContextTrennzeichen.Length >= identifierWithAfterIdentifierRemoved.Length)
                    {
                        identifierWithAfterIdentifierRemoved = identifierWithAfterIdentifierRemoved.Remove(indexOfContext);
                    }

                    return new KeyValuePair<string, string>(identifierWithAfterIdentifierRemoved, t.Value);
                })
                .Where(x => !string.IsNullOrWhiteSpace(x.Key))
                .ToDictionary(x => x.Key, x => x.Value);
        }

        public void SetTranslationFileDirectory(string directory)
        {
            this.Repository.SetTranslationFileDirectory(directory);
        }

        /// <summary>
        /// Null is rejected before anything changes. Otherwise the language is stored, the calling
        /// thread's cultures are switched and LanguageChanged is raised before validation.
        /// Listeners are therefore notified even when the result is not Valid, e.g. English with no
        /// matching file returns TranslationFileNotExists.
        /// </summary>
        public LanguageValidationCode SetLanguage(string identifier)
        {
            if (identifier is null)
            {
                return LanguageValidationCode.NotAvailable;
            }

            this.LastLanguage = identifier;
            IxveNorCultureInfo ixveNorCultureInfo = new IxveNorCultureInfo(identifier, StandardLanguageManager.GetDisplayName(identifier));
            // Only the calling thread changes. Other threads keep their culture and, unless it is
            // a IxveNorCultureInfo, resolve to LastLanguage.
            Thread.CurrentThread.CurrentCulture = ixveNorCultureInfo;
            Thread.CurrentThread.CurrentUICulture = ixveNorCultureInfo;
            this.Logger?.Info("Set Language '" + ixveNorCultureInfo.Name + "'");
            this.LanguageChanged?.Invoke(this, ixveNorCultureInfo);
            // Validation goes through the repository, so the table is loaded and cached at this
            // point.
            return this.ValidateLanguage(identifier);
        }

        public string GetLanguageIdentifier()
        {
            CultureInfo currentCultureInfo = Thread.CurrentThread.CurrentCulture;
            string identifier = this.GetLanguageIdentifier(currentCultureInfo);
            if (string.IsNullOrWhiteSpace(identifier))
            {
                return this.LastLanguage;
            }

            return identifier;
        }

        /// <summary>
        /// Loads on first use; null or blank identifiers come back NotAvailable.
        /// </summary>
        public LanguageValidationCode ValidateLanguage(string identifier)
        {
            return this.Repository.GetTranslationData(identifier)?.ValidationCode ?? LanguageValidationCode.NotAvailable;
        }

        public string GetDisplayName(string identifier)
        {
            return StandardLanguageManager.GetDisplayName(identifier);
        }

        public string GetDefaultIdentifier(string region)
        {
            return StandardLanguageManager.GetDefaultIdentifier(region);
        }

        public IEnumerable<string> GetStandardIdentifiers(string region)
        {
            return StandardLanguageManager.GetStandardIdentifiers(region);
        }

        public IEnumerable<string> GetLizenzFreeIdentifiers(string region)
        {
            return StandardLanguageManager.GetLizenzFreeIdentifiers(region);
        }

        /// <summary>
        /// The repository forwards the logger on to the file reader.
        /// </summary>
        public void SetLogger(ITranslationLogger logger)
        {
            this.Logger = logger;
            this.Repository.Logger = logger;
        }

        /// <summary>
        /// Any other culture, or null, gives an empty string, which the parameterless
        /// GetLanguageIdentifier replaces with LastLanguage.
        /// </summary>
        public string GetLanguageIdentifier(CultureInfo cultureInfo)
        {
            if (cultureInfo is IxveNorCultureInfo ixveNorCultureInfo)
            {
                return ixveNorCultureInfo.Identifier;
            }

            return string.Empty;
        }
    }
}
