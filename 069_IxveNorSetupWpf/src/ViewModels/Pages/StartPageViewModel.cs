using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    /// <summary>
    /// First page of the installer: searches the existing installations while it is shown; its
    /// view then goes on to the installation choice, which skips to the setup type or the program
    /// selection when there is nothing to choose.
    /// </summary>
    public class StartPageViewModel : BaseViewModel
    {
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }

        private ILogger Logger { get; }

        public StartPageViewModel(ILogger logger, ISetupRuntimeConfiguration configuration)
        {
            Logger = logger;
            RuntimeConfiguration = configuration;
        }

        public async Task<bool> LoadInstallations()
        {
            Logger.LogInformation("Suche vorhandene Installationen");
            await RuntimeConfiguration.LoadInstallations();
            Logger.LogInformation("{count} Installation(en) gefunden", RuntimeConfiguration.GetInstallations().Count());
            return true;
        }
    }
}
