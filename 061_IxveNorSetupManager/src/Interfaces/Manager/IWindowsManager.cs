using IxveNor.Setup.Models;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    /// <summary>
    /// Provides methods to interact with the Windows environment.
    /// </summary>
    public interface IWindowsManager
    {
        /// <summary>
        /// Reports whether the current user holds the administrator role.
        /// </summary>
        bool HasUserAdminRole();
        /// <summary>
        /// Reports whether the running operating system satisfies the given Windows version
        /// requirement.
        /// </summary>
        bool IsOperatingSystemValid(Windowsversion version);
    }
}
