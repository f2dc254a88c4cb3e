/*
 * A plain settable data holder for one row of the success page list; InstallationSuccessViewModel
 * fills it and leaves the error, hint and start members at their defaults.
 */
using System.Windows.Input;
using System.Windows.Media.Imaging;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;

namespace IxveNor.Setup.Wpf.ViewModels.Controls
{
    /// <summary>
    /// One installed program on the success page.
    /// </summary>
    public class InstalledProgramViewModel : BaseViewModel, IInstalledProgram
    {
        /// <summary>
        /// True only for the final row in position order, as set by BuildInstalledProgramsList.
        /// </summary>
        public bool IsLastProduct { get; set; }
        public BitmapImage Icon { get; set; }
        public string Name { get; set; }
        public string ExtraInfoText { get; set; }
        public bool HasInstallationError { get; set; }
        public bool ShowStatusLabel { get; set; }
        public bool ShowStartButton { get; set; }
        public ICommand StarteProgrammCommand { get; set; }
        public string Order { get; set; }
        public bool HasHint { get; set; }
    }
}
