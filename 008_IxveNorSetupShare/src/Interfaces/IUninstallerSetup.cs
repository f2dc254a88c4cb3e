namespace IxveNor.Setup.Share.Interfaces
{
    /// <summary>
    /// Setup settings of an uninstall run.
    /// </summary>
    public interface IUninstallerSetup : ISetup
    {
    }
}
