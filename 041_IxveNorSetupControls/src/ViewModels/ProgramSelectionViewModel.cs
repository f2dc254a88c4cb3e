/*
 * Models a package row for the program selection. It holds the package's setup settings and
 * installed state, a planned action (SelectedOption) with texts for its checked and unchecked
 * states, and a localized name and description chosen by falling back over the configured language
 * entries. One constructor presets installed packages for uninstalling; the other takes the
 * action, changeability and checked state from its caller. SetFeaturePosition moves a row beneath
 * a parent row and indents it. Checkbox state goes through IsSelected, while CheckedChangedCommand
 * is exposed as given.
 */
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Enums;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using IxveNor.Translation.Text;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxveNor.Setup.Controls.ViewModels
{
    /// <summary>
    /// One package row in the program selection of the installer and the uninstaller, with its
    /// planned action and checkbox state.
    /// </summary>
    public class ProgramSelectionViewModel : BaseViewModel, IProgramSelection
    {
        #region fields 

        #endregion

        #region Properties
        private PackageSettings PackageSettings { get; }
        private PackageInfo PackageInfo { get;  }
        /// <summary>
        /// Stays NotIncluded unless a constructor sets it; nothing here changes it afterwards.
        /// </summary>
        public ProgramSelectionOptions SelectedOption { get; private set; } = ProgramSelectionOptions.NotIncluded;

        #endregion
        
        public ProgramSelectionViewModel(PackageSettings package, PackageInfo packageInfo, BitmapImage icon, ICommand checkedChangedCommand, IRuntimeInformations runtimeInformations)
        {
            RuntimeInformations = runtimeInformations;
            PackageSettings = package;
            PackageInfo = packageInfo;
            Icon = icon;
            // double.TryParse without a format provider uses the current culture, and an empty or
            // unparsable Position leaves the position at 0.
            double.TryParse(package.Configuration.Position, out double position);
            Position = position;
            CheckedChangedCommand = checkedChangedCommand;
            // A package that is already installed starts as a checked, changeable Uninstall row.
            // Any other package keeps NotIncluded, unchecked and unchangeable.
            if (packageInfo.IsInstalled)
            {
                SelectedOption = ProgramSelectionOptions.Uninstall;
                PlannedActionCanBeChanged = true;
                ProgramShouldBeUninstalled = true;
            }
            
        }

        /// <summary>
        /// The installer's row: the action and whether it can be changed come from the installer's
        /// comparison of the setup's package with the installed one.
        /// </summary>
        public ProgramSelectionViewModel(PackageSettings package, PackageInfo packageInfo, BitmapImage icon, ICommand checkedChangedCommand, IRuntimeInformations runtimeInformations,
            ProgramSelectionOptions selectedOption, bool plannedActionCanBeChanged, bool isSelected)
            : this(package, packageInfo, icon, checkedChangedCommand, runtimeInformations)
        {
            // Runs after the chained constructor, so these three values replace its Uninstall
            // preset for installed packages.
            SelectedOption = selectedOption;
            PlannedActionCanBeChanged = plannedActionCanBeChanged;
            ProgramShouldBeUninstalled = isSelected;
        }

        #region properties 
        public bool IsLastProduct { get; set; }
        public BitmapImage Icon { get; }

        public double Position { get; private set; }

        public StackPanel Description
        {
            get
            {
                // A new panel with new child controls is built on every read.
                var panel = new StackPanel();
                // The localized description, or the fallback text when none exists, has &amp;
                // turned into & and is split on the literal {lineBreak} marker. Example:
                // "A{lineBreak}{lineBreak}B" splits into "A", "" and "B", which gives a TextBlock,
                // a spacer and a TextBlock.
                var descriptions = (this.TryGetFirstForLocalization(PackageSettings.Configuration.Descriptions) ?? Uebersetzung.TT("Beschreibungstext nicht gefunden")).Replace("&amp;", "&").Split(new [] { "{lineBreak}" }, StringSplitOptions.None);
                foreach (var description in descriptions)
                {
                    // from http://stackoverflow.com/questions/27066608/c-sharp-textbox-line-breaks-not-displayed
                    if (string.IsNullOrWhiteSpace(description))
                    {
                        // Blank segments become a transparent Separator 10 units high that only
                        // adds vertical space between paragraphs.
                        panel.Children.Add(new Separator {Height = 10, Foreground = new SolidColorBrush(Colors.Transparent), Background = new SolidColorBrush(Colors.Transparent) });
                    }
                    else
                    {
                        panel.Children.Add(new TextBlock { Text = description, TextWrapping = TextWrapping.Wrap });
                    }
                    
                }
                return panel;
            }
        }

        /// <summary>
        /// Picks a text in three steps. First the entry whose key equals the current localization
        /// name, then the first whose key starts with the part before the first '-', then the first
        /// entry of all. Example: for "de-CH" with keys "en-US" and "de-DE", the second step
        /// returns the "de-DE" text. An empty list yields null.
        /// </summary>
        private string TryGetFirstForLocalization(List<KeyValuePair> texts)
        {
            var localization = RuntimeInformations.GetLocalizationName();
            var value = texts.FirstOrDefault(x => x.Key == localization)?.Value;
            if (value == null)
            {
                var region = localization.Split('-').First();
                value = texts.FirstOrDefault(x => x.Key.StartsWith(region))?.Value;
            }
            
            if (value == null)
            {
                value = texts.FirstOrDefault()?.Value;
            }
            return value;
        }
        
        /// <summary>
        /// Can be null when no display names are configured.
        /// </summary>
        public string Name => TryGetFirstForLocalization(PackageSettings.Configuration.DisplayNames);

        private bool ProgramShouldBeUninstalled { get; set; }
        /// <summary>
        /// Reads and writes the private ProgramShouldBeUninstalled flag; the constructors set that
        /// flag directly, without a change notification.
        /// </summary>
        public bool IsSelected 
        { 
            get => ProgramShouldBeUninstalled;
            set
            {
                ProgramShouldBeUninstalled = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        
        public bool PlannedActionCanBeChanged { get; private set; }
        #endregion
        /// <summary>
        /// Places a feature row after its parent by adding a tenth of its own Position to the
        /// parent's. Example: parent 3 and own Position "2" give 3.2, while an own Position of 10
        /// or more adds 1 or more. The row is also indented by 50.
        /// </summary>
        public void SetFeaturePosition(double parentPosition)
        {
            double.TryParse(PackageSettings.Configuration.Position, out double position); 
            Position = position / 10 + parentPosition;
            Indent = 50;
        }
        /// <summary>
        /// False when no PackageInfo is present.
        /// </summary>
        public bool IsAlreadyInstalled => PackageInfo?.IsInstalled ?? false;
        public int Indent { get; private set; }
        public string Id => PackageSettings.Type;
        public string EnabledText
        {
            get
            {
                // Downgrade has no checked text and, like NotIncluded, returns null.
                switch (SelectedOption)
                {
                    case ProgramSelectionOptions.Installed:
                        return Uebersetzung.TT("installiert");
                    case ProgramSelectionOptions.Add:
                        return Uebersetzung.TT("hinzufügen");
                    case ProgramSelectionOptions.Update:
                        return Uebersetzung.TT("aktualisieren");
                    case ProgramSelectionOptions.Repair:
                        return Uebersetzung.TT("reparieren");
                    case ProgramSelectionOptions.Uninstall:
                        return Uebersetzung.TT("deinstallieren");
                    case ProgramSelectionOptions.NotIncluded:
                    default:
                        return null;
                }
            }
        }
        public string DisabledText
        {
            get
            {
                // Every option has an unchecked text here, including Downgrade, which has none in
                // EnabledText.
                switch (SelectedOption)
                {
                    case ProgramSelectionOptions.Installed:
                        return Uebersetzung.TT("nicht installiert");
                    case ProgramSelectionOptions.Downgrade:
                        return Uebersetzung.TT("nicht möglich");
                    case ProgramSelectionOptions.Add:
                        return Uebersetzung.TT("nicht hinzufügen");
                    case ProgramSelectionOptions.Update:
                        return Uebersetzung.TT("nicht aktualisieren");
                    case ProgramSelectionOptions.Repair:
                        return Uebersetzung.TT("nicht reparieren");
                    case ProgramSelectionOptions.NotIncluded:
                        return Uebersetzung.TT("nicht enthalten");
                    case ProgramSelectionOptions.Uninstall:
                        return Uebersetzung.TT("nicht deinstallieren");
                    default:
                        return null;
                }
            }
        }

        public ICommand CheckedChangedCommand { get; }
        public IRuntimeInformations RuntimeInformations { get;  }

        #region events 
        #endregion
        #region eventhandling 
        #endregion
        #region commands 
        #endregion

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Re-raises the four properties whose texts depend on the current language.
            OnPropertyChanged(nameof(Description));
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(EnabledText));
            OnPropertyChanged(nameof(DisabledText));
        }
    }
}
