/*
 * Builds one shared ITranslation in the static constructor. A single TranslationFileSource is
 * handed to both the reader and the repository, and TranslationSignature checks the files. Callers
 * reach it through Instance.
 */
using System.Collections.Concurrent;
using System.Text.Encodings.Web;
using System.Text.Json;
using IxveNor.Translation.File;
using IxveNor.Translation.Models;
using IxveNor.Translation.Signing;

namespace IxveNor.Translation
{
    public static class AppTranslation
    {
        static AppTranslation()
        {
            var translationFileSource = new TranslationFileSource();
            var signing = new TranslationSignature();

            Instance = new TranslationManager(new TranslationFileRepository(new TranslationFileReader(translationFileSource, signing), translationFileSource));
        }

        public static ITranslation Instance { get; }
    }
}
