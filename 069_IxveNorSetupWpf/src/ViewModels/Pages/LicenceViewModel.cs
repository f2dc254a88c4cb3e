/*
 * A WPF page view model that shows the licence-consent sentence and decides where setup goes after
 * the user accepts. LoadLicenceText formats a translated sentence that contains marker words, then
 * splits it on those markers. The pieces become a vertical run of text blocks with underlined,
 * clickable links in between. One link shows the embedded licence text in a multi-line message
 * box, and the other opens an extern product's licence file. GoToNextStep sends the user to the
 * password-change page only when the configured database product is selected and its standard
 * password fails the requirements check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.MessageBox;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Translation.Text;
using static IxveNor.Translation.Text.Uebersetzung;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class LicenceViewModel : BaseViewModel
    {
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        private ILogger Logger { get; }
        private IExternProgramsManager ExternProgramsManager { get; }
        private IRuntimeInformations RuntimeInformations { get; }
        private IFileSystemManager FileSystemManager { get; }
        private IMessageBoxManager MessageBoxManager { get; }
        /// <summary>
        /// LoadLicenceText fills this panel. It appends children rather than replacing them, so
        /// each call adds a further set of text blocks.
        /// </summary>
        public WrapPanel LicenceText { get; private set; } = new WrapPanel { Orientation = Orientation.Vertical };

        public LicenceViewModel(
            IAppManager appManager,
            ILogger logger,
            ISetupRuntimeConfiguration configuration,
            IExternProgramsManager externProgramsManager,
            IRuntimeInformations runtimeInformations,
            IFileSystemManager fileSystemManager,
            IMessageBoxManager messageBoxManager)
        {
            this.RuntimeConfiguration = configuration;
            this.Logger = logger;
            this.ExternProgramsManager = externProgramsManager;
            this.RuntimeInformations = runtimeInformations;
            this.FileSystemManager = fileSystemManager;
            this.MessageBoxManager = messageBoxManager;

            this.BackToOptions = new RelayCommand(o =>
            {
                appManager.NavigateTo<ProgramSelectorViewModel>();
            });

            // Routing order: with no database name configured, or no selected extern product of
            // that exact name, setup goes straight to CheckOpenProcesses. Only then is the
            // password checked, so the check runs only when the database product is really being
            // installed.
            this.GoToNextStep = new RelayCommand(async o =>
            {
                var dbProduct = RuntimeConfiguration.GetSetupConfiguration().DatabaseSettings?.Name;
                if (dbProduct == null)
                {
                    appManager.NavigateTo<CheckOpenProcessesViewModel>();
                    return;
                }

                var externDbProduct = RuntimeConfiguration.GetSelectedExternProducts().FirstOrDefault(x => x.Name == dbProduct);
                if (externDbProduct == null)
                {
                    appManager.NavigateTo<CheckOpenProcessesViewModel>();
                    return;
                }

                // Reaching this line means the Name read above was non-null, which requires
                // DatabaseSettings to be non-null, and the null-forgiving operator relies on that.
                var sqlMetRequirments = await ExternProgramsManager.SqlPasswordMetRequirments(RuntimeConfiguration.GetSetupConfiguration().DatabaseSettings!.StandardPassword!);
                if (!sqlMetRequirments)
                {
                    appManager.NavigateTo<ChangeSqlPasswordViewModel>();
                    return;
                }

                appManager.NavigateTo<CheckOpenProcessesViewModel>();
            });
        }

        public async Task<bool> LoadLicenceText()
        {
            var setup = RuntimeConfiguration.GetSetupConfiguration();
            // The company name falls back to the text of the first sidebar line, or to an empty
            // string if the sidebar has no lines.
            string companyName = setup.LanguageSettings.AlternativeCompanyName;
            if (string.IsNullOrEmpty(companyName))
            {
                companyName = setup.LanguageSettings.Sidebar.Lines.FirstOrDefault()?.Text ?? string.Empty;
            }

            string kuerzel = setup.LanguageSettings.Kuerzel;
            string cultureName = RuntimeInformations.GetLocalizationName();

            // This query is lazy, so each Any or FirstOrDefault call, including the one in the
            // click handler, asks GetSelectedExternProducts again at that moment.
            IEnumerable<ExternProduct> externProductsWithLicence = RuntimeConfiguration.GetSelectedExternProducts().Where(x => !string.IsNullOrEmpty(x.LicenceFilePath?.NormalizedPath));
            // The display name must match the culture name exactly as a key. A product without
            // that key adds an empty string, and the names are later joined with a bare comma.
            IEnumerable<string> missingThirdPartyLicenceTexts = externProductsWithLicence.Select(x => x.DisplayNames.FirstOrDefault(y => y.Key == cultureName)?.Value ?? string.Empty);

            // SLLINK and FLINK are placeholders that stand where the links go. Splitting on SLLINK
            // gives the text before and after the first link. For example, "You agree to the
            // SLLINK of Acme." yields "You agree to the " and " of Acme.". If a translation drops
            // the marker, the split has one element, and before and after are both the whole
            // sentence.
            string[] str1 = ((externProductsWithLicence.Any() ?
                Uebersetzung.FormatTT("Indem Sie fortfahren, erklären Sie sich mit den {1} der {0} sowie mit den {2} von {3} einverstanden.", companyName, "SLLINK", "FLINK", string.Join(",", missingThirdPartyLicenceTexts)) : Uebersetzung.FormatTT("Indem Sie fortfahren, erklären Sie sich mit den {1} der {0} einverstanden.", companyName, "SLLINK")).Split(new string[] { "SLLINK" }, StringSplitOptions.None));

            string before = str1.First().Trim();
            string after = str1.Last().Trim();

            LicenceText.Children.Add(new TextBlock { Text = before });

            TextBlock lizenzText = new TextBlock
            {
                Text = TT("Lizenz- und Nutzungsbedingungen"),
                TextDecorations = new TextDecorationCollection(new List<TextDecoration>
                {
                    new TextDecoration(TextDecorationLocation.Underline, new Pen(new SolidColorBrush(Color.FromRgb(0, 159, 218)), 1), 0, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended)
                }),
                Foreground = new SolidColorBrush(Color.FromRgb(0, 159, 218)),
                Cursor = Cursors.Hand
            };

            lizenzText.MouseLeftButtonDown += (s, e) =>
            {
                string caption = TT("Lizenz- und Nutzungsbedingungen IxveNor-Software");
                // The licence file is read again on every click, not cached.
                string licenceFileText = ReadLicenseFile(kuerzel, cultureName);
                // Lines are split only on CRLF, so a resource with LF-only line endings appears as
                // a single line.
                MessageBoxManager.ShowMultiLineMessage(licenceFileText.Split(new string[] { "\r\n" }, StringSplitOptions.None), caption, (IEnumerable<MessageBoxAdditionalButton>)null);
            };

            LicenceText.Children.Add(lizenzText);

            // This early return skips OnPropertyChanged, so the panel is filled without a change
            // notification.
            if (!externProductsWithLicence.Any())
            {
                LicenceText.Children.Add(new TextBlock { Text = after });
                return true;
            }

            // The text after the first link is split again on FLINK. If FLINK is missing, the
            // split has one element, so before equals after. Clearing after then stops the same
            // text from being shown twice.
            string[] temp = after.Split(new string[] { "FLINK" }, StringSplitOptions.None);
            before = temp.First().Trim();
            after = temp.Last().Trim();

            if (before == after)
            {
                after = string.Empty;
            }

            LicenceText.Children.Add(new TextBlock { Text = before });

            TextBlock fremdText = new TextBlock
            {
                Text = TT("Lizenzbedingungen"),
                TextDecorations = new TextDecorationCollection(new List<TextDecoration>
                {
                    new TextDecoration(TextDecorationLocation.Underline, new Pen(new SolidColorBrush(Color.FromRgb(0, 159, 218)), 1), 0, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended)
                }),
                Foreground = new SolidColorBrush(Color.FromRgb(0, 159, 218)),
                Cursor = Cursors.Hand
            };

            fremdText.MouseLeftButtonDown += (s, e) =>
            {
                // Only the first product's licence file can be opened, although several product
                // names may appear in the sentence. The path is the executing directory, then
                // "Required", then that product's normalized licence path.
                var basePath = new ComparablePath().Combine(new string[]
                {
                    this.RuntimeInformations.GetExecutingDirectory().ToString(),
                    "Required",
                    externProductsWithLicence.FirstOrDefault()!.LicenceFilePath?.NormalizedPath!
                });

                // If the file does not exist, the click does nothing and the user sees no message.
                if (!this.FileSystemManager.PathExists(basePath))
                {
                    return;
                }

                ExternProgramsManager.OpenFile(basePath);
            };

            LicenceText.Children.Add(fremdText);
            if (!string.IsNullOrEmpty(after))
            {
                LicenceText.Children.Add(new TextBlock { Text = after });
            }

            OnPropertyChanged(nameof(LicenceText));
            // Task.Yield is the method's only await, so every path returns true to the caller.
            await Task.Yield();

            return true;
        }

        public ICommand BackToOptions { get; }
        public ICommand GoToNextStep { get; }

        /// <summary>
        /// Maps the language key and culture to a resource suffix. Key "CH" with culture "it-IT"
        /// gives "it-CH", and "CH" with a null or German culture gives "de-CH". Any other key gives
        /// "de-DE" whatever the culture is.
        /// </summary>
        private string ReadLicenseFile(string languageKey, string culture)
        {
            string resourcePath = string.Empty;

            if (languageKey == "CH")
            {
                if (culture?.StartsWith("fr") == true)
                {
                    resourcePath = $"fr-CH";
                }
                else if (culture?.StartsWith("it") == true)
                {
                    resourcePath = $"it-CH";
                }
                else
                {
                    resourcePath = $"de-CH";
                }
            }
            else
            {
                resourcePath = $"de-DE";
            }

            // For example, key "CH" with culture "fr-CH" reads
            // "IxveNor.Setup.Wpf.Lizenztexte.Lizenzbedingungen_fr-CH.txt". A missing resource
            // yields null, which the StreamReader constructor rejects with ArgumentNullException.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream($"IxveNor.Setup.Wpf.Lizenztexte.Lizenzbedingungen_{resourcePath}.txt"))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
