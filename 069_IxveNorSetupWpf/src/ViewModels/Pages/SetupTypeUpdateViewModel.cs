using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Translation.Text;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    /// <summary>
    /// Kind of an existing server installation whose workplace flag was never recorded (chosen on
    /// the installation choice, which already made it the installation to update): with or
    /// without the workplace programs. The options keep it as the first server installation.
    /// </summary>
    public class SetupTypeUpdateViewModel : SetupTypeViewModel
    {
        public SetupTypeUpdateViewModel(IAppManager appManager, ILogger logger, ISetupRuntimeConfiguration configuration)
            : base(appManager, logger, configuration)
        {
        }

        public string InstallationPath => RuntimeConfiguration.GetInstallationInformation()?.InstallationspathAsString;

        protected override void CreateSetupTypes()
        {
            SetupTypes.Clear();
            AddSetupType(Uebersetzung.TT("Server + Arbeitsplatzinstallation"), true, true);
            AddSetupType(Uebersetzung.TT("Serverinstallation"), true, false);
        }
    }
}
