/*
 * Supplies the icon path, icon image and display name for a list-box item. When a package is
 * passed in, the path and name come from that package and the stored fields are ignored; otherwise
 * they come from values set through the setters. A culture change in the localization engine
 * raises a change notification for the name, so bound views read the translation again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Controls.SlListBox.Interface;
using WPFLocalizeExtension.Engine;

namespace IxveNor.Setup.Ui.Controls.Models
{
    public class KomponenteNichtEnthaltenViewModel : ISlListBoxItemViewModel, INotifyPropertyChanged
    {
        private readonly Package dummyProdukt;
        private string iconPfad;
        private string komponentenName;
        private readonly List<Icon> icons;

        public KomponenteNichtEnthaltenViewModel(List<Icon> icons, Package dummy = null)
        {
            this.icons = icons;
            dummyProdukt = dummy;
            iconPfad = null;
            komponentenName = null;

            // The handler is never removed, so the shared dictionary's event keeps this object
            // reachable for as long as the dictionary lives.
            LocalizeDictionary.Instance.PropertyChanged += (sender, args) => {
                if (args.PropertyName == "Culture") {
                    OnPropertyChanged("KomponentenName");
                }
            };
        }

        public bool IstLetztesElement { get; set; }

        public string IconPfad
        {
            // With a package present, a value set here is stored but never returned.
            get { return dummyProdukt != null ? dummyProdukt.SetupIcon.NormalizedPath : iconPfad; }
            set { iconPfad = value; }
        }

        public global::System.Windows.Media.Imaging.BitmapImage Icon {
            // The image is looked up again on every read from the current IconPfad, and no change
            // notification is raised for it.
            get { return IconHelper.HoleKomponentenIcon(this.icons, new ComparablePath(IconPfad)); }
        }

        public string KomponentenName {
            // The translation is fetched on each read, which is why raising the notification on a
            // culture change is enough to refresh it.
            get { return dummyProdukt != null ? UebersetzungsHelper.HoleAnzeigename(dummyProdukt.Id, null, false) : komponentenName; }
            set { komponentenName = value; }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
