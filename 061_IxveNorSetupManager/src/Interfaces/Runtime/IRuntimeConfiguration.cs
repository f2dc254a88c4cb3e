using System.Collections.Generic;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;

namespace IxveNor.Setup.Manager.Interfaces.Runtime
{
    /// <summary>
    /// What installer and uninstaller both know at runtime: the setup configuration, the
    /// installation worked on, the chosen options and the setup variables.
    /// </summary>
    public interface IRuntimeConfiguration
    {
        InstallerSetup GetSetupConfiguration();
        List<Icon> GetIcons();
        InstallationInformation GetInstallationInformation();
        IInstallationOptions GetInstallationOptions();
        IEnumerable<Variable> GetSetupVariables();
    }
}
