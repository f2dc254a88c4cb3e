using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.Interfaces.Manager.Installation
{
    /// <summary>
    /// Reads the setup's own databases: its configuration, icons, slide show and the stored
    /// files.
    /// </summary>
    public interface IInstallationLiteDbManager
    {
        InstallerSetup GetSetupConfiguration();

        List<Icon> GetIcons(string kuerzel);

        List<SlideShowElement> GetSlideShowElements(CultureInfo cultureInfo, string kuerzel);

        Task<FileExtractionResult> ExtractFile(IComparablePath databasePath, IComparablePath fileTargetPath, string fileIdentifier);
    }
}
