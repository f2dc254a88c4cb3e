/*
 * Turns one builder setup model into either installer or uninstaller setup information, and
 * exposes the database path read-only.
 */
using IxveNor.Setup.Share.Interfaces.Builder;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces.Archive
{
    public interface ISetupInformationDatabase : IFileDatabase
    {
        ComparablePath Pfad { get; }

        IInstallerSetup CreateSetupInformationDatabase(IBuilderSetup model);

        IUninstallerSetup CreateUninstallerSetupInformationDatabase(IBuilderSetup model);
    }
}
