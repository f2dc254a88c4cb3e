using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;

namespace IxveNor.Setup.Ui.Controls.Models
{
    /// <summary>
    /// Entry of the finish page for an installed program that can be started from there.
    /// StartenCommand starts ExePfad in its folder; a failure goes to the given exception log.
    /// </summary>
    public class ProgrammStartenListenEintragViewModel : ProgrammListenEintragViewModel
    {
        private readonly Action<string, Exception> logException;

        public ProgrammStartenListenEintragViewModel(List<Icon> icons, string id, ComparablePath iconPfad, Action<string, Exception> logException)
            : base(icons, id, iconPfad)
        {
            this.logException = logException;
            StartenCommand = new RelayCommand(Starten);
        }

        public string ExePfad { get; set; }

        public Visibility StartenButtonVisible { get; set; }

        public ICommand StartenCommand { get; }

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
    }
}
