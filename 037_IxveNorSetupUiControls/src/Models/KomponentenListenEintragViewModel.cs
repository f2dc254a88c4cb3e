using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Controls.SlListBox.Interface;
using WPFLocalizeExtension.Engine;

namespace IxveNor.Setup.Ui.Controls.Models
{
    /// <summary>
    /// Entry of the product selection for one package (product or feature). Choosing it plans the
    /// package: install or repair, or uninstall when the setup uninstalls; not choosing it plans
    /// nothing. A product passes its choice on to its features.
    /// </summary>
    public class KomponentenListenEintragViewModel : ISlListBoxItemViewModel, INotifyPropertyChanged
    {
        private readonly List<Icon> icons;
        private readonly LaunchAction launchAction;
        private readonly string alternativerAnzeigename;
        private readonly bool istUpdate;
        private readonly bool istSprachwechsel;
        private List<KomponentenListenEintragViewModel> features = new List<KomponentenListenEintragViewModel>();

        public KomponentenListenEintragViewModel(List<Icon> icons, Package paket, LaunchAction launchAction, string alternativerAnzeigename = null, bool istUpdate = false, bool istSprachwechsel = false)
        {
            this.icons = icons;
            InstallationsPaket = paket;
            this.launchAction = launchAction;
            this.alternativerAnzeigename = alternativerAnzeigename;
            this.istUpdate = istUpdate;
            this.istSprachwechsel = istSprachwechsel;

            LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Culture")
                {
                    OnPropertyChanged(nameof(KomponentenName));
                    OnPropertyChanged(nameof(Beschreibung));
                }
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Package InstallationsPaket { get; }

        public bool IstLetztesElement { get; set; }

        /// <summary>
        /// All entries of the list, so that a choice can follow the packages' dependencies
        /// (AbhaengigeInstallation).
        /// </summary>
        public List<KomponentenListenEintragViewModel> AlleKomponentenListenEintraege { get; set; }

        /// <summary>
        /// A change of a feature's choice is announced as a change of this entry's choice too.
        /// </summary>
        public List<KomponentenListenEintragViewModel> Features
        {
            get { return features; }
            set
            {
                features = value ?? new List<KomponentenListenEintragViewModel>();
                foreach (var feature in features)
                {
                    feature.PropertyChanged += (sender, args) =>
                    {
                        if (args.PropertyName == nameof(IstAusgewaehlt))
                        {
                            OnPropertyChanged(nameof(IstAusgewaehlt));
                        }
                    };
                }
            }
        }

        public string KomponentenName => UebersetzungsHelper.HoleAnzeigename(InstallationsPaket.Id, alternativerAnzeigename);

        public string Beschreibung => UebersetzungsHelper.HoleBeschreibung(InstallationsPaket.Id);

        public BitmapImage Icon => IconHelper.HoleKomponentenIcon(icons, InstallationsPaket.SetupIcon);

        /// <summary>
        /// On uninstall every entry can be chosen. Otherwise packages that are always installed and
        /// downgrades cannot; installed packages are updated or repaired with the installation and
        /// can be chosen only when an old suite is updated without a change of language version.
        /// </summary>
        public bool IstAenderbar =>
            launchAction == LaunchAction.Uninstall
            || !InstallationsPaket.ImmerInstallieren
               && InstallationsPaket.Operation != GeplanteOperation.Downgrade
               && (InstallationsPaket.AktuellerStatus != AktuellerStatus.Installiert || istUpdate && !istSprachwechsel);

        public bool IstAusgewaehlt
        {
            get
            {
                if (launchAction == LaunchAction.Uninstall)
                {
                    return InstallationsPaket.GeplanterStatus == GeplanterStatus.Deinstallieren;
                }

                return InstallationsPaket.GeplanterStatus == GeplanterStatus.Installieren || InstallationsPaket.GeplanterStatus == GeplanterStatus.Reparieren;
            }
            set
            {
                if (value == IstAusgewaehlt)
                {
                    return;
                }

                if (!value)
                {
                    InstallationsPaket.GeplanterStatus = GeplanterStatus.Nichts;
                }
                else if (launchAction == LaunchAction.Uninstall)
                {
                    InstallationsPaket.GeplanterStatus = GeplanterStatus.Deinstallieren;
                }
                else
                {
                    InstallationsPaket.GeplanterStatus = InstallationsPaket.AktuellerStatus == AktuellerStatus.Installiert && InstallationsPaket.Operation != GeplanteOperation.Update
                                                         ? GeplanterStatus.Reparieren
                                                         : GeplanterStatus.Installieren;
                }

                OnPropertyChanged();

                foreach (var feature in Features.Where(x => x.IstAenderbar))
                {
                    feature.IstAusgewaehlt = value;
                }

                // Installing a dependent package needs the package it depends on, and dropping a
                // package drops its dependents; on uninstall it is the other way round.
                var mitzunehmen = value == (launchAction == LaunchAction.Uninstall)
                                  ? AlleKomponentenListenEintraege?.Where(x => x.InstallationsPaket.AbhaengigeInstallation == InstallationsPaket.Id)
                                  : AlleKomponentenListenEintraege?.Where(x => x.InstallationsPaket.Id == InstallationsPaket.AbhaengigeInstallation);

                foreach (var eintrag in (mitzunehmen ?? Enumerable.Empty<KomponentenListenEintragViewModel>()).Where(x => x.IstAenderbar).ToList())
                {
                    eintrag.IstAusgewaehlt = value;
                }
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
