/*
 * Wraps either an Installation or an EinmaligeInstallation as one entry of a selectable list and
 * turns it into display strings: a name, a version and an installation type joined in DisplayText,
 * plus a deduplicated list of installed programs with their versions. Each constructor sets only
 * one of the two sources, and almost every getter branches on which one is null. Both constructors
 * listen for culture changes of the localization engine and re-raise change notifications so that
 * bindings read the translated text again. Running WechsleSuiteCommand raises WechsleSuiteEvent
 * with the path and instance number of the wrapped installation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Controls.SlListBox.Interface;
using IxveNor.Setup.Share.Helper.Setup;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Controls.Models
{
    public class SuiteEintragViewModel : ISlListBoxItemViewModel, INotifyPropertyChanged
    {
        #region Properties

        public Installation Installation { get; set; }
        public EinmaligeInstallation EinmaligeInstallation { get; set; }
        public CultureInfo AnzeigeKultur { get; set; }
        /// <summary>
        /// Fallback used by FuegeUebersetzungHinzu: it maps a package id to another key when the id
        /// itself has no translation, so names can still be shown after a change of language.
        /// </summary>
        private Func<string, string> NamensermittlungFuerSprachwechsel { get; set; }
        #endregion

        #region Kontruktoren

        public SuiteEintragViewModel(Installation installation, CultureInfo anzeigeKultur, Func<string, string> namensermittlungFuerSprachwechsel)
        {
            IstLetztesElement = false;
            WechsleSuiteCommand = new RelayCommand(WechsleSuite);

            Installation = installation;
            AnzeigeKultur = anzeigeKultur;
            NamensermittlungFuerSprachwechsel = namensermittlungFuerSprachwechsel;

            // Nothing is cached: the getters translate on every read, so raising these two
            // notifications is enough to refresh the shown text after a culture change.
            WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.PropertyChanged +=
                (sender, args) =>
                {
                    if (args.PropertyName == "Culture")
                    {
                        OnPropertyChanged("DisplayText");
                        OnPropertyChanged("InstallierteProgrammeInfos");
                    }
                };
        }

        public SuiteEintragViewModel(EinmaligeInstallation installation, CultureInfo anzeigeKultur, Func<string, string> namensermittlungFuerSprachwechsel)
        {
            IstLetztesElement = false;
            WechsleSuiteCommand = new RelayCommand(WechsleSuite);

            EinmaligeInstallation = installation;
            AnzeigeKultur = anzeigeKultur;
            NamensermittlungFuerSprachwechsel = namensermittlungFuerSprachwechsel;

            WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.PropertyChanged +=
                (sender, args) =>
                {
                    if (args.PropertyName == "Culture")
                    {
                        OnPropertyChanged("DisplayText");
                        OnPropertyChanged("InstallierteProgrammeInfos");
                    }
                };
        }
        #endregion

        #region Ereignisse

        public event PropertyChangedEventHandler PropertyChanged;
        public event WechsleSuiteEventHandler WechsleSuiteEvent;

        public delegate void WechsleSuiteEventHandler(ComparablePath instanzInstallationsPfad, string instanznummer);

        #endregion

        #region Methoden

        public bool IstLetztesElement { get; set; }
        public bool ZuSuiteWechselnMoeglich { get; set; }
        public ICommand WechsleSuiteCommand { get; }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void WechsleSuite(object objekt)
        {
            // Prefers Installation and falls back to EinmaligeInstallation; if neither is set,
            // both values are null and the handlers receive nulls.
            var instanzInstallationspfad = Installation?.Installationspfad ?? EinmaligeInstallation?.Installationspfad;
            var instanznummer = Installation?.Instanznummer ?? EinmaligeInstallation?.Instanznummer;

            WechsleSuiteEvent?.Invoke(instanzInstallationspfad, instanznummer);
        }

        /// <summary>
        /// These getters read EinmaligeInstallation whenever Installation is null, so they depend
        /// on one of the two being set.
        /// </summary>
        public ComparablePath Installationspfad => Installation == null ? EinmaligeInstallation.Installationspfad : Installation.Installationspfad;
        public string Sprachversion => Installation == null ? EinmaligeInstallation.Sprachversionen : Installation.Sprachversion;
        /// <summary>
        /// For an EinmaligeInstallation entry this always yields "False"; DisplayText only parses
        /// the value for Installation entries.
        /// </summary>
        public string IstServerInstallation => Installation?.ServerInstallation.ToString() ?? false.ToString();
        
        public string AlternativeInstanzBezeichnung
        {
            get
            {
                if (Installation == null)
                {
                    // Only the first non-empty list is used, and only its first entry names the
                    // instance; with all lists empty the result is "IxveNor " with a trailing
                    // space.
                    var text = string.Empty;
                    if (EinmaligeInstallation.InstallierteProdukteInfos.Any())
                    {
                        text = UebersetzungsHelper.HoleAnzeigename(EinmaligeInstallation.InstallierteProdukteInfos?.FirstOrDefault()?.Id);
                    }
                    else if(EinmaligeInstallation.InstalliertePackagesInfos.Any())
                    {
                        text = UebersetzungsHelper.HoleAnzeigename(EinmaligeInstallation.InstalliertePackagesInfos?.FirstOrDefault()?.Id);
                    }
                    else if (EinmaligeInstallation.InstallierteMsiPackagesInfos.Any())
                    {
                        text = UebersetzungsHelper.HoleAnzeigename(EinmaligeInstallation.InstallierteMsiPackagesInfos?.FirstOrDefault()?.Typ);
                    }

                    return "IxveNor " + text;
                }

                var uebersetzung = UebersetzungsHelper.Uebersetzung("IxveNorAlternativText");
                // Uses the formatted alternative text only when the installation has an
                // alternative name and the translation for the format is non-empty; otherwise it
                // uses the plain suite text.
                return Installation.HatAlternativName && !string.IsNullOrEmpty(uebersetzung) ? string.Format(uebersetzung, UebersetzungsHelper.HoleAnzeigename(Installation.AlternativName)) : UebersetzungsHelper.Uebersetzung("IxveNorSuiteText");
            }
        }

        public string KomponentenVersion
        {
            get
            {
                // Suites belonging to an old installation show the long version form and all
                // others the short form; the version of an EinmaligeInstallation is shown
                // unchanged. Installation.Version must be parseable by the Version constructor,
                // which throws on malformed input.
                return Installation == null ? EinmaligeInstallation.Version : Installation.IstSuiteZuEinerAltenInstallation ? VersionHelper.ToLongString(new Version(Installation.Version)) : VersionHelper.ToShortString(new Version(Installation.Version));
            }
        }

        public string DisplayText 
        {
            get
            {
                var bezeichnung = AlternativeInstanzBezeichnung ?? string.Empty;
                var version = KomponentenVersion ?? string.Empty;

                var installationsart = string.Empty;
                
                bool IstServerInstallation;
                // The installation type in brackets is only added for Installation entries; an
                // EinmaligeInstallation entry ends in "version " with a trailing space, because
                // the three parts are always joined with spaces.
                if (EinmaligeInstallation == null && bool.TryParse(this.IstServerInstallation, out IstServerInstallation))
                {
                    installationsart = "(" + UebersetzungsHelper.Uebersetzung(IstServerInstallation
                        ? "InstallationsartServerEinzelplatzKurzText"
                        : "InstallationsartArbeitsplatzKurzText") + ")";
                }

                return bezeichnung + " " + version + " " + installationsart;
            }
        }

        /// <summary>
        /// As in AlternativeInstanzBezeichnung, only the first non-empty list is read. Product and
        /// package entries are filtered on Installiert and AnzeigeInProduktAuflistung and carry a
        /// version. MSI entries are all taken, without filtering and without a version, and an
        /// unresolved name of theirs is not dropped.
        /// </summary>
        private IEnumerable<string> GetEinmaligeInstallationProgrammInfos()
        {
            List<string> programme = new List<string>();
            if (EinmaligeInstallation.InstallierteProdukteInfos.Any())
            {
                EinmaligeInstallation.InstallierteProdukteInfos.Where(x => x.Installiert && x.AnzeigeInProduktAuflistung).ToList().ForEach(x => FuegeUebersetzungHinzu(programme, x.Id, x.Version));
            }
            else if (EinmaligeInstallation.InstalliertePackagesInfos.Any())
            {
                foreach (var paket in EinmaligeInstallation.InstalliertePackagesInfos.Where(x => x.Installiert && x.AnzeigeInProduktAuflistung))
                {
                    FuegeUebersetzungHinzu(programme, paket.Id, paket.Version);
                }
            }
            else if (EinmaligeInstallation.InstallierteMsiPackagesInfos.Any())
            {
                programme.AddRange(EinmaligeInstallation.InstallierteMsiPackagesInfos.Select(paket => UebersetzungsHelper.HoleAnzeigename(paket.Typ)));
            }

            // Distinct removes repeated strings, for example two entries whose translated name and
            // cleaned version both match.
            return programme.Distinct();
        }

        /// <summary>
        /// Unlike the one-time variant, products and packages are both added here, and a null list
        /// counts as empty.
        /// </summary>
        private IEnumerable<string> GetInstallationProgrammInfos()
        {
            List<string> programme = new List<string>();

            if (Installation.InstallierteProdukteInfos?.Any() ?? false)
            {
                Installation.InstallierteProdukteInfos.Where(x => x.Installiert && x.AnzeigeInProduktAuflistung).ToList().ForEach(x => FuegeUebersetzungHinzu(programme, x.Id, x.Version));
            }

            if (Installation.InstalliertePackagesInfos?.Any() ?? false)
            {
                foreach (var paket in Installation.InstalliertePackagesInfos.Where(x => x.Installiert && x.AnzeigeInProduktAuflistung))
                {
                    FuegeUebersetzungHinzu(programme, paket.Id, paket.Version);
                }
            }

            return programme.Distinct();
        }

        /// <summary>
        /// Returns a new sequence on every read, so the culture notification makes a binding
        /// rebuild the list with the current translations.
        /// </summary>
        public IEnumerable<string> InstallierteProgrammeInfos => EinmaligeInstallation == null ? GetInstallationProgrammInfos() : GetEinmaligeInstallationProgrammInfos();

        /// <summary>
        /// Adds the translated name plus a shortened version to namen, or nothing at all when no
        /// usable name can be found.
        /// </summary>
        private void FuegeUebersetzungHinzu(List<string> namen, string packageIdName, string version)
        {
            var anzeigeName = UebersetzungsHelper.HoleAnzeigename(packageIdName);

            // A name beginning with "Key:" means no translation was found for the id, so the id is
            // mapped through the fallback function and the result is translated once more.
            if (anzeigeName?.StartsWith("Key:") == true)
            {
                var ermittelterName = NamensermittlungFuerSprachwechsel?.Invoke(packageIdName);
                // With no fallback function, or when it returns null, the name becomes null and
                // the entry is skipped below.
                anzeigeName = ermittelterName == null ? null : UebersetzungsHelper.HoleAnzeigename(ermittelterName);
            }

            // Entries with an empty name or one that is still unresolved are left out instead of
            // showing a raw key.
            if (string.IsNullOrEmpty(anzeigeName) || anzeigeName?.StartsWith("Key:") == true)
            {
                return;
            }

            // Only the text before the first space is kept: "5.1.2 Build 7" becomes " 5.1.2", and
            // a blank version adds nothing.
            var versionCleaned = string.IsNullOrWhiteSpace(version) ? string.Empty : " " + version.Split(' ').First();

            namen.Add(anzeigeName + versionCleaned);
        }

        #endregion
    }
}
