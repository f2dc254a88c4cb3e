/*
 * Base view model for the finish page's program entries: it keeps the icon list, id and icon path
 * from its constructor and works out the shown name and icon from them each time they are read. It
 * listens to the shared LocalizeDictionary, and a culture change raises PropertyChanged for
 * KomponentenName so that bindings read the name again in the new language.
 */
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
    /// What the finish page's program entries share: the translated name of the component, which
    /// follows a change of the culture, and its icon.
    /// </summary>
    public abstract class ProgrammListenEintragViewModel : ISlListBoxItemViewModel, INotifyPropertyChanged
    {
        private readonly List<Icon> icons;
        private readonly string id;
        private readonly ComparablePath iconPfad;

        protected ProgrammListenEintragViewModel(List<Icon> icons, string id, ComparablePath iconPfad)
        {
            this.icons = icons;
            this.id = id;
            this.iconPfad = iconPfad;

            LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
            {
                // Only the Culture property counts here; other changes of the dictionary raise
                // nothing.
                if (args.PropertyName == "Culture")
                {
                    OnPropertyChanged(nameof(KomponentenName));
                }
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IstLetztesElement { get; set; }

        /// <summary>
        /// Nothing is cached: each read translates the id again, so the change notification alone
        /// is enough to refresh the shown text.
        /// </summary>
        public string KomponentenName => UebersetzungsHelper.HoleAnzeigename(id);

        /// <summary>
        /// Also built on each read from the stored list and path; no notification is ever raised
        /// for it.
        /// </summary>
        public BitmapImage Icon => IconHelper.HoleKomponentenIcon(icons, iconPfad);

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
