/*
 * Reads one translation file, either its header identifier alone or its signature-checked entries.
 */
using IxveNor.Translation.Logger;
using IxveNor.Translation.Models;

namespace IxveNor.Translation.File
{
    internal interface ITranslationFileReader
    {
        ITranslationLogger Logger { get; set; }

        TranslationData LoadTranslation(string fileName);

        string LoadTranslationIdentifier(string fileName);
    }
}
