/*
 * Finds and caches translation data per language identifier within a settable directory.
 */
using IxveNor.Translation.Logger;
using IxveNor.Translation.Models;

namespace IxveNor.Translation.File
{
    internal interface ITranslationFileRepository
    {
        ITranslationLogger Logger { get; set; }

        TranslationData GetTranslationData(string identifier);

        void SetTranslationFileDirectory(string directory);
    }
}
