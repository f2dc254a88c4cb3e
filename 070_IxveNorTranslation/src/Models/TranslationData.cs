/*
 * Lookup table from German key, optionally with a context suffix, to translated text. It also
 * holds the load outcome, which stays NotAvailable until a loader sets it.
 */
using System;
using System.Collections.Concurrent;

namespace IxveNor.Translation.Models
{
    public class TranslationData
    {
        public ConcurrentDictionary<string, string> GermanToForeignLanguage { get; }
            = new ConcurrentDictionary<string, string>(StringComparer.Ordinal);

        public LanguageValidationCode ValidationCode { get; set; } = LanguageValidationCode.NotAvailable;
    }
}
