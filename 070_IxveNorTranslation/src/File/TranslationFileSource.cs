/*
 * Thin wrapper over System.IO. ReadTranslationFile gives null for a missing file and otherwise a
 * lazily read line sequence. FindTranslationFiles lists *.i18n files in the given directory only,
 * not in subdirectories.
 */
using System.Collections.Generic;
using System.IO;

namespace IxveNor.Translation.File
{
    internal class TranslationFileSource : ITranslationFileSource
    {
        public IEnumerable<string> ReadTranslationFile(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
            {
                return null;
            }

            return System.IO.File.ReadLines(fileName);
        }

        public string[] FindTranslationFiles(string directory)
        {
            return Directory.GetFiles(directory, "*.i18n");
        }

        public bool IsDirectoryAvailable(string path)
        {
            return Directory.Exists(path);
        }
    }
}
