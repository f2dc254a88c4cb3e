/*
 * Read-only view of one selectable existing installation, with the command that selects it and a
 * hook to refresh language-dependent text.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace IxveNor.Setup.Controls.Interfaces
{
    public interface IInstallationSelection
    {
        string DisplayText { get; }
        string InstallationPath { get; }
        string Localization { get; }
        string InstallationType { get; }
        IEnumerable<string> PackageInformations { get; }
        bool IsOldestInstallation { get; }
        ICommand SelectCommand { get; }
        bool IsEnabled { get; }

        void OnLanguageChanged();
    }
}
