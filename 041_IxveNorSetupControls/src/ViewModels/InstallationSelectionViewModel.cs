/*
 * Presents one existing installation as a selectable entry. Its caption, path, language,
 * installation kind and list of installed packages come from the InstallationInformation. Names
 * are looked up in the InstallerSetup's packages for the current localization name from
 * IRuntimeInformations. The selection command and the oldest-installation flag come from the
 * creator and stay unchanged. IsEnabled decides whether the entry can be chosen by comparing the
 * installation's localization with the setup's language settings. OnLanguageChanged re-raises the
 * notifications for the texts built from localized names.
 */
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Models.Setup;
using IxveNor.Translation.Text;

using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace IxveNor.Setup.Controls.ViewModels
{
    public class InstallationSelectionViewModel : BaseViewModel, IInstallationSelection
    {
        private IRuntimeInformations RuntimeInformations { get; }
        private InstallationInformation InstallationInformation { get; }
        private InstallerSetup SetupConfiguration { get; }
        
        public InstallationSelectionViewModel(InstallerSetup setupConfiguration, InstallationInformation installationInformation, ICommand selectInstallationCommand, bool isOldestInstallation, IRuntimeInformations runtimeInformations)
        {
            RuntimeInformations = runtimeInformations;
            InstallationInformation = installationInformation;
            SetupConfiguration = setupConfiguration;
            IsOldestInstallation = isOldestInstallation;
            SelectCommand = selectInstallationCommand;
        }

        #region properties
        public string DisplayText
        {
            get
            {
                var name = AlternativeName ?? string.Empty;
                var version = InstallationInformation.Version.ToShortString();
                var type = string.Empty;
                // A null IsWorkplaceInstallation counts as false here, the same as an explicit
                // false.
                var workplaceInstallation = InstallationInformation.IsWorkplaceInstallation.HasValue && InstallationInformation.IsWorkplaceInstallation.Value;
                // Single-instance installations get no type suffix, so their text ends with a
                // space after the version. Example: a server installation that is not
                // single-instance, with IsWorkplaceInstallation null, gives the generic name, the
                // short version and "(" plus Uebersetzung.TT("Server") plus ")".
                if (!InstallationInformation.IsSingleInstanceInstallation)
                {
                    if (InstallationInformation.IsServerInstallation)
                    {
                        if (workplaceInstallation)
                        {
                            type = $"({Uebersetzung.TT("Server + Arbeitsplatz")})";
                        }
                        else
                        {
                            type = $"({Uebersetzung.TT("Server")})";
                        }
                    }
                    else if(workplaceInstallation)
                    {
                        type = $"({Uebersetzung.TT("Arbeitsplatz")})";
                    }
                }

                return name + " " + version + " " + type;
            }
        }
        
        public string AlternativeName
        {
            get
            {
                // Only a single-instance installation looks for a package whose IndependentProduct
                // name equals NameOfSingleInstanceInstallation. Every other installation, and one
                // whose package is not found, falls through to the generic name.
                if(InstallationInformation.IsSingleInstanceInstallation)
                {
                    var independentPackage = SetupConfiguration.Packages.FirstOrDefault( x => x.Configuration.IndependentProduct?.Name == InstallationInformation.NameOfSingleInstanceInstallation);
                    if (independentPackage != null)
                    {
                        // If no display name matches the current localization name, the null value
                        // concatenates as empty and the result is just "IxveNor ".
                        return "IxveNor " + independentPackage.Configuration.DisplayNames.FirstOrDefault( x => x.Key == RuntimeInformations.GetLocalizationName())?.Value;
                    }
                    
                }
                
                return Uebersetzung.TT("IxveNor Installation");
                
            }
        }

        public string InstallationPath => InstallationInformation.InstallationspathAsString;

        public string Localization => Uebersetzung.FormatTT("Sprachversion: {0}", InstallationInformation.Localization);

        /// <summary>
        /// An installation that is not a server installation gives Arbeitsplatzinstallation
        /// whatever the workplace flag says. A server installation gives Serverinstallation when
        /// IsWorkplaceInstallation is null or false, and Server + Arbeitsplatzinstallation only
        /// when it is true.
        /// </summary>
        public string InstallationType => Uebersetzung.FormatTT("Installationsart: {0}", !InstallationInformation.IsServerInstallation ? Uebersetzung.TT("Arbeitsplatzinstallation") : !InstallationInformation.IsWorkplaceInstallation.HasValue || !InstallationInformation.IsWorkplaceInstallation.Value ? Uebersetzung.TT("Serverinstallation") : Uebersetzung.TT("Server + Arbeitsplatzinstallation"));

        public IEnumerable<string> PackageInformations
        {
            get
            {
                // A new list is built on every read, so each PropertyChanged for this property
                // yields a fresh enumeration in the current language.
                var packageInfos = new List<string>();
                foreach (var package in InstallationInformation.Packages.Where(x => x.IsInstalled))
                {
                    if (package.IsVisible)
                    {
                        var packageName = package.Id;
                        var packageSettings = SetupConfiguration.Packages.FirstOrDefault(x => x.Type == package.Id);
                        // Packages whose setup settings declare an IndependentProduct are skipped.
                        // A package without setup settings shows its Id. One with settings shows
                        // its display name for the current localization name, or an empty name if
                        // none matches. The installed version follows, and the line is indented by
                        // three spaces and a dash.
                        if (packageSettings == null || packageSettings.Configuration.IndependentProduct == null)
                        {
                            var name = packageSettings != null ? packageSettings.Configuration.DisplayNames.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value ?? string.Empty : packageName;
                            packageInfos.Add($"   - {name} {package.Version}");
                        }
                    }
                }

                return packageInfos;
            }
        }
        
        #endregion
        public bool IsOldestInstallation { get; }
        public ICommand SelectCommand { get; }

        public bool IsEnabled
        {
            get
            {
                if (InstallationInformation.SupportedElsterVersion == new System.Version("0.0.0.0") && !InstallationInformation.IsLegacyInstallation)
                {
                    return true;
                }

                // Otherwise the installation's localization must equal either the setup's Kuerzel
                // or its ConvertableTo value; any other localization disables the entry.
                if (InstallationInformation.Localization == SetupConfiguration.LanguageSettings.Kuerzel)
                {
                    return true;
                }

                return SetupConfiguration.LanguageSettings.ConvertableTo == InstallationInformation.Localization;
            }
        }


        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Raises notifications for the three texts built from localized names so bindings read
            // them again after the language switch.
            OnPropertyChanged(nameof(AlternativeName));
            OnPropertyChanged(nameof(DisplayText));
            OnPropertyChanged(nameof(PackageInformations));
        }
    }
}
