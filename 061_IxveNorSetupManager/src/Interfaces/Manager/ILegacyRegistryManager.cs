/*
 * Declares removal of an Inno Setup uninstall entry tied to a path.
 */
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    public interface ILegacyRegistryManager
    {
        void RemoveUninstallInnoSetupEntry(IComparablePath path);
    }
}
