/*
 * File-system access for translation files: reading lines, listing candidates, checking
 * directories.
 */
using System.Collections.Generic;
using System.IO;

namespace IxveNor.Translation.File
{
    internal interface ITranslationFileSource
    {
        IEnumerable<string> ReadTranslationFile(string fileName);

        string[] FindTranslationFiles(string directory);

        bool IsDirectoryAvailable(string path);
    }
}
