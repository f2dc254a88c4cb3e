using IxveNor.Setup.Models.Setup;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    /// <summary>
    /// Provides a method to get the proccesses that is keeping a file open. Usefull to fix promblems like "File is open in another process".
    /// </summary>
    public interface IOpenProcessesManager
    {
        /// <summary>
        /// Returns the processes that are keeping the wanted files open.
        /// </summary>
        Task<List<OpenProcess>> GetOpenProcesses();
    }
}
