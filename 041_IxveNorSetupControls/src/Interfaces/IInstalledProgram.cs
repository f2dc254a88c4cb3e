/*
 * Settable row model for one installed program: icon, name, status flags, a start command and a
 * sort key. Order is a string, so comparing it as text puts "10" before "9".
 */
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace IxveNor.Setup.Controls.Interfaces
{
    public interface IInstalledProgram
    {
        bool IsLastProduct { get; set; }
        BitmapImage Icon { get; set; }
        string Name { get; set; }
        string ExtraInfoText { get; set; }
        bool HasInstallationError { get; set; }
        bool ShowStatusLabel { get; set; }
        bool ShowStartButton { get; set; }
        ICommand StarteProgrammCommand { get; set; }
        string Order { get; set; }
        void OnLanguageChanged();
        bool HasHint { get; set; }
    }
}
