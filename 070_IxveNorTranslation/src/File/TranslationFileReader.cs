/*
 * Turns one translation file into TranslationData. The file is read as lines: line one is a JSON
 * header with the identifier, line two the JSON entry list, and line three a JSON object holding
 * the signature. LoadTranslationIdentifier parses only the header, so the repository can pick a
 * file cheaply. LoadTranslation checks the signature over header and content before it builds the
 * lookup table. Both methods catch every exception, log it through the optional Logger and return
 * a fallback instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using IxveNor.Translation.Logger;
using IxveNor.Translation.Models;
using IxveNor.Translation.Signing;

namespace IxveNor.Translation.File
{
    internal class TranslationFileReader : ITranslationFileReader
    {
        private static readonly JsonSerializerOptions JsonSerializerOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            IgnoreNullValues = true,
        };

        public TranslationFileReader(ITranslationFileSource source, ITranslationSignature signature)
        {
            this.Source = source;
            this.Signature = signature;
        }

        public ITranslationLogger Logger { get; set; }

        public ITranslationFileSource Source { get; }

        public ITranslationSignature Signature { get; }

        /// <summary>
        /// ValidationCode reports the outcome: TranslationFileNotExists for a missing file,
        /// DataDoesNotMatchSignature, or Valid. It stays at the default NotAvailable when parsing
        /// fails or the file has fewer than three lines, because First throws and the catch logs
        /// it.
        /// </summary>
        public TranslationData LoadTranslation(string fileName)
        {
            TranslationData translationData = new TranslationData();

            try
            {
                IEnumerable<string> linesFromFile = this.Source.ReadTranslationFile(fileName);

                if (linesFromFile == null)
                {
                    translationData.ValidationCode = LanguageValidationCode.TranslationFileNotExists;
                    return translationData;
                }

                string header = linesFromFile.First();
                string content = linesFromFile.Skip(1).First();
                string signature = linesFromFile.Skip(2).First();

                TranslationFileSignature fileSignature = JsonSerializer.Deserialize<TranslationFileSignature>(signature, JsonSerializerOptions);

                // The signed text is header and content joined with no separator, so any change to
                // either line, even in whitespace, fails the check; a null signature object fails
                // as well.
                if (fileSignature == null || !this.Signature.Validate(header + content, fileSignature.Signature))
                {
                    translationData.ValidationCode = LanguageValidationCode.DataDoesNotMatchSignature;
                    this.Logger?.Error(fileName + " konnte nicht korrekt geladen werden.");
                    return translationData;
                }

                TranslationFileDictionary translationFileDictionary =
                    JsonSerializer.Deserialize<TranslationFileDictionary>(content, JsonSerializerOptions);

                // A content line that parses to null leaves ValidationCode at NotAvailable.
                if (translationFileDictionary != null)
                {
                    // Entries with a blank translation are skipped, yet the count logged below
                    // still includes them.
                    foreach (TranslationEntry lanEntry in translationFileDictionary.Dictionary.Where(lanEntry => !string.IsNullOrWhiteSpace(lanEntry.Translated)))
                    {
                        // With a context the key becomes German + "^°" + Context, e.g. Öffnen with
                        // context Menu gives Öffnen^°Menu; TranslationManager splits on the same
                        // marker.
                        string key = string.IsNullOrEmpty(lanEntry.Context)
                            ? lanEntry.German
                            : lanEntry.German + "^°" + lanEntry.Context;
                        // TryAdd keeps the first entry for a repeated key.
                        translationData.GermanToForeignLanguage.TryAdd(key, lanEntry.Translated);
                    }

                    translationData.ValidationCode = LanguageValidationCode.Valid;
                    this.Logger?.Info(string.Format("{0} Einträge aus {1} geladen.", translationFileDictionary.Dictionary.Count, fileName));
                }
            }
            catch (Exception exception)
            {
                this.Logger?.Error(exception);
            }

            return translationData;
        }

        /// <summary>
        /// Returns null for a missing file, a header that parses to null, or any exception.
        /// </summary>
        public string LoadTranslationIdentifier(string fileName)
        {
            try
            {
                IEnumerable<string> linesFromFile = this.Source.ReadTranslationFile(fileName);

                if (linesFromFile == null)
                {
                    return null;
                }

                TranslationFileHeader fileHeader =
                    JsonSerializer.Deserialize<TranslationFileHeader>(linesFromFile.First(), JsonSerializerOptions);

                if (fileHeader != null)
                {
                    return fileHeader.Identifier;
                }
            }
            catch (Exception exception)
            {
                this.Logger?.Error(exception);
            }

            return null;
        }
    }
}
