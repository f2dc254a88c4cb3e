/*
 * View model for one entry in the installation path list. It keeps the path text and reports each
 * new value to the owner through ChangeAction as a ComparablePath. It picks which of two path
 * displays is visible from Aenderbar. It supplies localized title and hint texts and announces
 * them again when LocalizeDictionary's culture changes. A non-empty ExtraTitel replaces the
 * localized title and selects the short hint.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Controls.SlListBox.Interface;
using WPFLocalizeExtension.Engine;

namespace IxveNor.Setup.Ui.Controls.Installationspfade
{
    public class InstallationspfadeListenEintragViewModel : ISlListBoxItemViewModel, INotifyPropertyChanged
    {
        private string pfad;
        private string ExtraTitel { get; set; }
        private bool Aenderbar { get; set; }

        private Action<ComparablePath> ChangeAction { get; set; }

        public InstallationspfadeListenEintragViewModel(ComparablePath pfad, bool aenderbar, Action<ComparablePath> changeAction, string extraTitel = "")
        {
            this.ChangeAction = changeAction;
            // ChangeAction is assigned first, so setting Pfad here already invokes it once with
            // the normalized initial path.
            this.Pfad = pfad.NormalizedPath;

            Aenderbar = aenderbar;
            IstLetztesElement = false;
            this.ExtraTitel = extraTitel;

            // Only the two culture-dependent texts are announced again on a culture change.
            LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Culture")
                {
                    OnPropertyChanged(nameof(ZielpfadNichtAenderbarHint));
                    OnPropertyChanged(nameof(Installationstitel));
                }
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Installationstitel
        {
            get
            {
                if (!string.IsNullOrEmpty(ExtraTitel))
                {
                    return ExtraTitel;
                }

                return UebersetzungsHelper.Uebersetzung("GruppenTitelInstallationsPfad");
            }
        }

        public string ZielpfadNichtAenderbarHint
        {
            get
            {
                if (!string.IsNullOrEmpty(ExtraTitel))
                {
                    return UebersetzungsHelper.Uebersetzung("ZielpfadNichtAenderbarHintKurz");
                }

                return UebersetzungsHelper.Uebersetzung("ZielpfadNichtAenderbarHint");
            } 
        }

        public Visibility StatischePfadAnzeigeVisibility
        {
            get
            {
                // The two visibility properties are always opposite; Hidden rather than Collapsed
                // keeps the layout space of the display that is not shown.
                if (!Aenderbar)
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
        }

        public Visibility AenderbarePfadAnzeigeVisibility
        {
            get
            {
                if (!Aenderbar)
                {
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        public string Pfad
        {
            get
            {
                return pfad;
            }
            set
            {
                // The field is updated before the callback runs, so a ChangeAction that reads Pfad
                // sees the new value.
                this.pfad = value;
                this.ChangeAction?.Invoke(new ComparablePath(this.pfad));
            }
        }

        /// <summary>
        /// Starts false from the constructor; changes are not announced through PropertyChanged.
        /// </summary>
        public bool IstLetztesElement { get; set; }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
