using IxveNor.Setup.Models.XML;
using System.Collections.Generic;

namespace IxveNor.Setup.Manager.Interfaces.Manager.Build
{
    /// <summary>
    /// Provides environment specific methods for the installation.
    /// </summary>
    public interface IEnvironmentManager
    {
        /// <summary>
        /// InitFromFile loads environment values from the working directory before the getters are
        /// used.
        /// </summary>
        void InitFromFile(string workingDirectory);
        /// <summary>
        /// Sets the working directory for the process.
        /// </summary>
        void SetWorkingDirectory();
        string GetEnvironmentVariable(string variableName);
        IEnumerable<Variable> GetEnvironmentVariables();
    }
}
