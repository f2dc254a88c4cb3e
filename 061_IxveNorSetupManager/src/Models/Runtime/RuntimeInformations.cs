/*
 * Holds the setup's runtime state: executing directory, language identifier, culture name and
 * setup file path. Each value is set through the constructor or a setter and read back by a
 * getter. Logging is optional, because only one constructor takes a logger. SetSetupPath must
 * succeed before GetSetupDirectory is called.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.Models.Runtime
{
    public class RuntimeInformations : IRuntimeInformations
    {
        private IComparablePath ExecutingPath { get; set; }

        private IComparablePath SetupExecutingFilePath { get; set; }

        private string LanguageIdentifier { get; set; }

        private string CultureName { get; set; }

        private ILogger Logger { get; set; }

        /// <summary>
        /// Leaves Logger null, so the setters log nothing; CultureName stays null until
        /// SetLocalization runs.
        /// </summary>
        public RuntimeInformations(string executingPath, string languageIdentifier)
        {
            ExecutingPath = new ComparablePath(executingPath);
            LanguageIdentifier = languageIdentifier;
        }

        public RuntimeInformations(ILogger logger, string executingPath, string languageIdentifier)
        {
            ExecutingPath =new ComparablePath(executingPath);
            LanguageIdentifier = languageIdentifier;
            Logger = logger;

        }

        public IComparablePath GetExecutingDirectory()
        {
            return ExecutingPath;
        }

        public string GetLanguageIdentifier()
        {
            return LanguageIdentifier;
        }

        public string GetLocalizationName()
        {
            return CultureName;
        }

        public void SetLocalization(string languageIdentifier, string cultureName)
        {
            Logger?.LogDebug("SetLocalization: {param}", languageIdentifier);
            LanguageIdentifier = languageIdentifier;
            CultureName = cultureName;

        }

        public IComparablePath GetSetupDirectory()
        {
            // SetupExecutingFilePath starts out null, so this needs an earlier successful
            // SetSetupPath. It returns the folder that holds the setup file, not the file itself.
            return SetupExecutingFilePath.GetDirectoryName();
        }

        public void SetExecutingDirectory(IComparablePath workingDirectory)
        {
            Logger?.LogDebug("SetExecutingDirectory: {param}", workingDirectory);
            ExecutingPath = workingDirectory;
        }

        public bool SetSetupPath(IComparablePath filePath)
        {
            // Null or blank paths are refused with false and leave the previously stored path
            // unchanged.
            if (filePath == null || filePath.IsEmptyOrWhitespace())
            { 
                return false;
            }

            SetupExecutingFilePath = filePath;
            return true;
        }

        public IComparablePath GetSetupPath()
        {
            return SetupExecutingFilePath;
        }
    }
}
