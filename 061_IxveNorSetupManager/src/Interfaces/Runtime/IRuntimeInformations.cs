/*
 * Holds the running setup's paths and its language. The language identifier and the culture name
 * are set together but read separately. InstallationManager uses GetLocalizationName to pick
 * display names and GetSetupPath and GetSetupDirectory to copy setup data.
 */
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.Interfaces.Runtime
{
    /// <summary>
    /// Paths and language of the running setup.
    /// </summary>
    public interface IRuntimeInformations
    {
        IComparablePath GetExecutingDirectory();
        string GetLanguageIdentifier();
        string GetLocalizationName();
        void SetLocalization(string languageIdentifier, string cultureName);
        IComparablePath GetSetupDirectory();
        void SetExecutingDirectory(IComparablePath workingDirectory);
        /// <summary>
        /// Unlike the other setters, this one reports whether it succeeded.
        /// </summary>
        bool SetSetupPath(IComparablePath filePath);
        IComparablePath GetSetupPath();
    }
}
