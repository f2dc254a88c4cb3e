/*
 * Builds the full paths of the XML and script files from one data directory that subclasses
 * supply. Standard, intern, info and composition files lie in the Update folder under the data
 * directory, and scripts lie in Update/Skripte. Daten.xml and each Mandant.xml lie in a SYSTEM
 * folder next to the data directory. Every instance method passes DataDirectory.FullName to a
 * static method of the same name, so callers that only have a path string get the same results.
 */
using System.IO;
using IxveNor.StandardXmlReader.Helper;

namespace IxveNor.StandardXmlReader
{
    public abstract class XmlLocator : IXmlLocator
    {
        private const string DirectoryNameDaten = "DATEN";
        private const string DirectoryNameUpdate = "Update";
        private const string DirectoryNameSkripte = "Skripte";
        private const string DirectoryNameSystem = "SYSTEM";

        public abstract DirectoryInfo DataDirectory { get; }

        public string GetDatenXmlFullFileName() => GetDatenXmlFullFileName(DataDirectory.FullName);

        /// <summary>
        /// Parent steps up one level: for data path /app/data the file is
        /// /app/SYSTEM/DATEN/Daten.xml. The data path must therefore have a parent directory.
        /// </summary>
        public static string GetDatenXmlFullFileName(string dataPath)
            => Path.Combine(new DirectoryInfo(dataPath).Parent.FullName, DirectoryNameSystem, DirectoryNameDaten,
                "Daten.xml");

        public string GetMandantXmlFullFileName(string mandantFolderName) =>
            GetMandantXmlFullFileName(DataDirectory.FullName, mandantFolderName);

        /// <summary>
        /// Follows the same parent rule: mandant folder "M01" under data path /app/data gives
        /// /app/SYSTEM/M01/Mandant.xml.
        /// </summary>
        public static string GetMandantXmlFullFileName(string dataPath, string mandantFolderName)
            => Path.Combine(new DirectoryInfo(dataPath).Parent.FullName, DirectoryNameSystem, mandantFolderName,
                "Mandant.xml");

        public string GetStandardCompositionXmlFullFileName() => GetStandardCompositionXmlFullFileName(DataDirectory.FullName);

        public static string GetStandardCompositionXmlFullFileName(string dataPath)
            => Path.Combine(dataPath, DirectoryNameUpdate, "StandardComposition.xml");

        public string GetStandardInfoXmlFullFileName() => GetStandardInfoXmlFullFileName(DataDirectory.FullName);

        public static string GetStandardInfoXmlFullFileName(string dataPath)
            => Path.Combine(dataPath, DirectoryNameUpdate, "StandardInfo.xml");

        public string GetStandardXmlFullFileName() => GetStandardXmlFullFileName(DataDirectory.FullName);

        public static string GetStandardXmlFullFileName(string dataPath)
            => Path.Combine(dataPath, DirectoryNameUpdate, "Standard.xml");

        public string GetInternInfoXmlFullFileName() => GetInternInfoXmlFullFileName(DataDirectory.FullName);

        public static string GetInternInfoXmlFullFileName(string dataPath)
            => Path.Combine(dataPath, DirectoryNameUpdate, "StandardInternInfo.xml");

        public string GetInternXmlFullFileName() => GetInternXmlFullFileName(DataDirectory.FullName);

        public static string GetInternXmlFullFileName(string dataPath)
            => Path.Combine(dataPath, DirectoryNameUpdate, "StandardIntern.xml");

        public string GetScriptFullFileName(string scriptName) => GetScriptFullFileName(DataDirectory.FullName, scriptName);

        /// <summary>
        /// scriptName is given without an extension, and ".sql" is added: "Init" becomes
        /// Update/Skripte/Init.sql under the data path.
        /// </summary>
        public static string GetScriptFullFileName(string dataPath, string scriptName)
            => Path.Combine(dataPath, DirectoryNameUpdate, DirectoryNameSkripte, scriptName + ".sql");

        /// <summary>
        /// These two take an explicit path instead of DataDirectory, so they can check a directory
        /// other than the configured one.
        /// </summary>
        public bool ExistsStandardXml(string dataPath) => File.Exists(GetStandardXmlFullFileName(dataPath));
        public bool ExistsStandardInfoXml(string dataPath) => File.Exists(GetStandardInfoXmlFullFileName(dataPath));
    }
}
