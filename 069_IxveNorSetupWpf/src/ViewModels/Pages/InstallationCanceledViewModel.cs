/*
 * Final page of a cancelled run: building it logs the cancellation and sets the exit code, and the
 * page shows the reason, opens the protocol file and closes the main window.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Translation.Text;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    /// <summary>
    /// Last page after a cancelled installation (by the user or after an error); the setup ends
    /// with the matching exit code.
    /// </summary>
    public class InstallationCanceledViewModel : BaseViewModel
    {
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        private IUserProtocollLogger UserProtocollLogger { get; }
        private IExternProgramsManager ExternProgramsManager { get; }

        public ICommand CloseCommand { get; }

        public InstallationCanceledViewModel(ILogger logger, ISetupRuntimeConfiguration configuration, IUserProtocollLogger userProtocollLogger, IExternProgramsManager externProgramsManager)
        {
            RuntimeConfiguration = configuration;
            UserProtocollLogger = userProtocollLogger;
            ExternProgramsManager = externProgramsManager;
            CloseCommand = new RelayCommand(o => Application.Current.MainWindow?.Close());

            logger.LogInformation("Die Installation wurde abgebrochen");
            // The exit code is set when the page is built, not when it closes: ManualAbort if the
            // user cancelled, otherwise AutomaticAbort.
            configuration.SetExitCode(configuration.InstallationWasCanceledByUser() ? ExitCode.ManualAbort : ExitCode.AutomaticAbort);
        }

        /// <summary>
        /// Evaluated on every read, so the text follows the current translation.
        /// </summary>
        public string CancelReason => RuntimeConfiguration.InstallationWasCanceledByUser()
            ? Uebersetzung.TT("Die Installation wurde vom Benutzer abgebrochen")
            : Uebersetzung.TT("Die Installation wurde automatisch wegen eines Fehlers abgebrochen");

        public void OpenProtocoll()
        {
            // Opens the file the protocol logger reports as its protocol path.
            ExternProgramsManager.OpenFile(UserProtocollLogger.GetProtocollPath());
        }

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Raising the change makes bindings read CancelReason again in the new language.
            OnPropertyChanged(nameof(CancelReason));
        }
    }
}
