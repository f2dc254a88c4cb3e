using System.Collections.Generic;
using System.Threading.Tasks;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;

namespace IxveNor.Setup.Manager.Interfaces.Manager.Installation
{
    /// <summary>
    /// Finds and removes installations made by the old Inno Setup.
    /// </summary>
    public interface ILegacyManager
    {
        IEnumerable<LegacyInstallationInformation> FindInnoSetupCobraInstallations();

        Task<bool> RemoveOldCobraInstallation(IComparablePath installPath);
    }
}
