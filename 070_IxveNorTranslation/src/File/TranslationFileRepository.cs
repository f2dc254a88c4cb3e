/*
 * Caches one TranslationData per language identifier, compared case-insensitively, and loads it on
 * first request by scanning the set directory for a file whose header identifier matches. Changing
 * the directory clears the cache, so later requests search the new place. Failed lookups are
 * cached too, so a file added later is found only after SetTranslationFileDirectory or ClearCache.
 */
using System;
using System.Collections.Concurrent;
using IxveNor.Translation.Logger;
using IxveNor.Translation.Models;

namespace IxveNor.Translation.File
{
    internal class TranslationFileRepository : ITranslationFileRepository
    {
        private ITranslationLogger _logger;

        public TranslationFileRepository(ITranslationFileReader reader, ITranslationFileSource source)
        {
            this.Reader = reader;
            this.Source = source;
            this.ClearCache();
        }

        /// <summary>
        /// Setting the logger passes it on to the reader as well, so both log to the same place.
        /// </summary>
        public ITranslationLogger Logger
        {
            get
            {
                return this._logger;
            }
            set
            {
                this._logger = value;
                this.Reader.Logger = value;
            }
        }

        private ITranslationFileReader Reader { get; }

        private ITranslationFileSource Source { get; }

        public string TranslationFileDirectory { get; private set; }

        private readonly ConcurrentDictionary<string, TranslationData> TranslationDataCollection
            = new ConcurrentDictionary<string, TranslationData>(StringComparer.OrdinalIgnoreCase);

        public void SetTranslationFileDirectory(string directory)
        {
            this.ClearCache();
            this.TranslationFileDirectory = directory;
        }

        /// <summary>
        /// Blank or null identifiers get a fresh NotAvailable instance that is never cached.
        /// </summary>
        public TranslationData GetTranslationData(string identifier)
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                return new TranslationData();
            }

            // GetOrAdd may run LoadTranslationData more than once when threads race on the same
            // key, but only one result is stored.
            return this.TranslationDataCollection.GetOrAdd(identifier, this.LoadTranslationData);
        }

        public void ClearCache()
        {
            this.TranslationDataCollection.Clear();
            this.Logger?.Info("TranslationCache geleert.");
        }

        private TranslationData LoadTranslationData(string identifier)
        {
            try
            {
                // Deutsch-DE needs no file: an empty Valid table makes Translate give back the
                // German input, with any context stripped.
                if (identifier.Equals(StandardLanguageManager.DeutschDE, StringComparison.OrdinalIgnoreCase))
                {
                    return new TranslationData
                    {
                        ValidationCode = LanguageValidationCode.Valid,
                    };
                }

                this.Logger?.Info("Search TranslationFile (" + identifier + ") in '" + this.TranslationFileDirectory + "'");

                // If no directory was ever set this is null and GetFiles throws; the catch turns
                // that into TranslationFileNotExists.
                string[] translationFiles = this.Source.FindTranslationFiles(this.TranslationFileDirectory);

                // Each candidate is opened once for its header and, on a match, again for the full
                // load; the first match in listing order wins.
                foreach (string translationFile in translationFiles)
                {
                    string translationIdentifier = this.Reader.LoadTranslationIdentifier(translationFile);
                    if (identifier.Equals(translationIdentifier, StringComparison.OrdinalIgnoreCase))
                    {
                        return this.Reader.LoadTranslation(translationFile);
                    }
                }
            }
            catch (Exception exception)
            {
                this.Logger?.Error(exception);
            }

            return new TranslationData
            {
                ValidationCode = LanguageValidationCode.TranslationFileNotExists,
            };
        }
    }
}
