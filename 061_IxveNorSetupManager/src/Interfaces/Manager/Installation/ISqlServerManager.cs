using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.Interfaces.Manager.Installation
{
    /// <summary>
    /// Keeps what became of an SQL Server installation run by the setup: tried, succeeded, its
    /// protocol and whether a hint is to be shown.
    /// </summary>
    public interface ISqlServerManager
    {
        /// <summary>
        /// Sets the protocol file of the SQL Server installation.
        /// </summary>
        void SetProtocoll(IComparablePath targetPath);

        /// <summary>
        /// Records that the installation was tried and whether it succeeded.
        /// </summary>
        void SetInstallationStatus(bool success);

        bool WasTryedToInstall();

        bool GetInstallationSucceded();

        IComparablePath GetProtocollPath();

        /// <summary>
        /// Records that a hint about the SQL Server installation is to be shown.
        /// </summary>
        void SetHasHint();

        bool GetHasHint();
    }
}
