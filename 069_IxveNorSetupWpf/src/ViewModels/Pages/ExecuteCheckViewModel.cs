/*
 * Runs the installation manager's preliminary check and navigates on its outcome: to the
 * installation path check on success, back to the previous page otherwise. The callback passed in
 * shows a warning when the server version is lower than the setup's, and reports false for that
 * result.
 */
using System;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Translation.Text;
using System.Threading.Tasks;
using System.Windows;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class ExecuteCheckViewModel : BaseViewModel
    {
        public ExecuteCheckViewModel(IInstallationManager installationManager, IMessageBoxManager messageBoxManager, IAppManager appManager)
        {
            MessageBoxManager = messageBoxManager;
            InstallationManager = installationManager;
            AppManager = appManager;
        }

        private IMessageBoxManager MessageBoxManager { get; }

        private IInstallationManager InstallationManager { get; }

        private IAppManager AppManager { get; }

        public async Task ExecuteCheck()
        {
            
            // Returns false only for InvalidServerVersion, after awaiting the warning box. Every
            // other check result is accepted as true.
            Func<ExecuteCheckResult, Task<bool>> action = async (ExecuteCheckResult checkResult) =>
            {
                if (checkResult == ExecuteCheckResult.InvalidServerVersion)
                {
                    await MessageBoxManager.Show(
                            Uebersetzung.TT(
                                "Die Version des IxveNor Servers ist kleiner als die des Setups. Das Update kann nicht durchgeführt werden."),
                            Uebersetzung.TT("Hinweis"),
                            MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                    return false;
                }
                return true;
            };

            // Navigation depends only on the manager's boolean result, not on the callback's
            // answer directly.
            if (await this.InstallationManager.ExecuteCheck(action))
            {
                this.AppManager.NavigateTo<CheckInstallationPathsViewModel>();
            }
            else
            {
                this.AppManager.NavigateToPreviousView();
            }
        }
    }
}
