using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Controls.SlListBox.Interface;
using WPFLocalizeExtension.Engine;

namespace IxveNor.Setup.Ui.Controls.Models
{
    /// <summary>
    /// Entry of the finish page for an installed program that can be started from there.
    /// StartenCommand starts ExePfad in its folder; a failure goes to the given exception log.
    /// </summary>
    public class ProgrammStartenListenEintragViewModel : ISlListBoxItemViewModel, INotifyPropertyChanged
    {
        private readonly List<Icon> icons;
        private readonly string id;
        private readonly ComparablePath iconPfad;
        private readonly Action<string, Exception> logException;

        public ProgrammStartenListenEintragViewModel(List<Icon> icons, string id, ComparablePath iconPfad, Action<string, Exception> logException)
        {
            this.icons = icons;
            this.id = id;
            this.iconPfad = iconPfad;
            this.logException = logException;
            StartenCommand = new RelayCommand(Starten);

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

        public string ExePfad { get; set; }

        public Visibility StartenButtonVisible { get; set; }

        public ICommand StartenCommand { get; }

        public string KomponentenName => UebersetzungsHelper.HoleAnzeigename(id);

        public BitmapImage Icon => IconHelper.HoleKomponentenIcon(icons, iconPfad);

        private void Starten(object parameter)
        {
            try
            {
                Process.Start(new ProcessStartInfo(ExePfad) { WorkingDirectory = Path.GetDirectoryName(ExePfad) });
            }
            catch (Exception e)
            {
                logException?.Invoke($"Fehler beim Starten von {ExePfad}", e);
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
