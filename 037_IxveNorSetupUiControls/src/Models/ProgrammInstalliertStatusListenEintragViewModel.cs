using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Controls.SlListBox.Interface;
using WPFLocalizeExtension.Engine;

namespace IxveNor.Setup.Ui.Controls.Models
{
    /// <summary>
    /// Entry of the finish page for a program that was installed (or failed), with an optional
    /// extra line such as the database instance.
    /// </summary>
    public class ProgrammInstalliertStatusListenEintragViewModel : ISlListBoxItemViewModel, INotifyPropertyChanged
    {
        private readonly List<Icon> icons;
        private readonly string id;
        private readonly ComparablePath iconPfad;

        public ProgrammInstalliertStatusListenEintragViewModel(List<Icon> icons, string id, ComparablePath iconPfad)
        {
            this.icons = icons;
            this.id = id;
            this.iconPfad = iconPfad;

            LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Culture")
                {
                    OnPropertyChanged(nameof(KomponentenName));
                }
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IstLetztesElement { get; set; }

        public bool FehlerBeiderInstallation { get; set; }

        public string ExtraInfoText { get; set; }

        public string KomponentenName => UebersetzungsHelper.HoleAnzeigename(id);

        public BitmapImage Icon => IconHelper.HoleKomponentenIcon(icons, iconPfad);

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
