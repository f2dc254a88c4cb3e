/*
 * Its Einstellungen is typed IPackageSetupEinstellungen and hides the base member of the same
 * name, which is typed PackageSetupEinstellungen.
 */
namespace IxveNor.Setup.Share.Interfaces.Packages
{
    public interface IBuilderPackageEinstellung : IPackageEinstellungen
    {
        IPackageSetupEinstellungen Einstellungen { get; set; }
    }
}
