/*
 * Wraps the Microsoft.Win32 save and open file dialogs behind IWin32DialogService. Each method
 * builds a dialog, shows it modally and reports the chosen path through an out parameter,
 * returning whether the user confirmed.
 */
using IxveNor.EDI.Client.Core;

namespace IxveNor.EDI.UIService.Win32
{
    internal class Win32DialogService: IWin32DialogService
    {


        public Win32DialogService()
        {
        }

        public bool DateiSpeichernPfadAuswählen(string titel, string filter, string dateiname, string standarddateiendung, out string dateipfad)
        {

            // The out value is set first so a cancelled dialog still yields a defined empty path.
            dateipfad = string.Empty;

            var datei = new Microsoft.Win32.SaveFileDialog()
            {
                Title = titel,
                Filter = filter,
                FileName = dateiname,
                DefaultExt = standarddateiendung
            };

            var result = datei.ShowDialog();

            // ShowDialog returns a nullable bool, so only true counts as confirmation; false or
            // null leave the path empty.
            if(result == true)
            {
                dateipfad = datei.FileName;
            }

            return result == true;
        }

        public bool DateiÖffnenPfadAuswählen(string titel, string filter, out string dateipfad)
        {

            dateipfad = string.Empty;

            var datei = new Microsoft.Win32.OpenFileDialog()
            {
                Title = titel,
                Filter = filter,
                CheckFileExists = true,
                Multiselect = false
            };


            var result = datei.ShowDialog();

            if (result == true)
            {
                dateipfad = datei.FileName;
            }

            return result == true;
        }
    }
}
