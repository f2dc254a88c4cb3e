using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.XML;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    /// <summary>
    /// Provides functionality to execute functions.
    /// </summary>
    public interface IFunctionsManager
    {
        /// <summary>
        /// Executes a setup start function and returns its result.
        /// </summary>
        /// <param name="function">The setup start function to execute.</param>
        /// <param name="variables">Available variables</param>
        /// <param name="defaultValue">Returned value if the function is not set.</param>
        Task<object> ExecuteSetupStartFunction(SetupFunktionen function, object defaultValue, IEnumerable<Variable> variables = null);

        /// <summary>
        /// Returns the value returned by the function execution. A function must provide one variable in the Out-Section.
        /// </summary>
        /// <param name="function">The function to execute.</param>
        /// <param name="variables">The additional variables which can be needed by the functions.</param>
        string ExecuteFunctionAndReturnValue(SetupFunction function, IEnumerable<Variable> variables);

        /// <summary>
        /// Executes a number of functions
        /// </summary>
        /// <param name="functions">The functions which shall be executed</param>
        /// <param name="variables">List of variables which shall be replaced in the functions</param>
        Task<bool> ExecuteFunctions(IEnumerable<SetupFunction> functions, IEnumerable<Variable> variables);

        /// <summary>
        /// Executes functions.
        /// </summary>
        /// <param name="functions">The functions which shall be executed</param>
        /// <param name="variables">List of variables which shall be replaced in the functions</param>
        /// <param name="checkFunction">The function which decides wether to execute a function or not.</param>
        Task<bool> ExecuteFunctions(IEnumerable<SetupFunction> functions, IEnumerable<Variable> variables, Func<ExecuteCheckResult, Task<bool>> checkFunction);

        /// <summary>
        /// Executes a number of functions
        /// </summary>
        /// <param name="functions">The functions which shall be executed</param>
        /// <param name="targetFilePath">The path of the target configuration file.</param>
        /// <param name="variables">List of variables which shall be replaced in the functions</param>
        Task<bool> ExecuteFunctionsWithPath(IEnumerable<SetupFunction> functions, IComparablePath targetFilePath, IEnumerable<Variable> variables);

        /// <summary>
        /// Determines the install path.
        /// </summary>
        /// <param name="installPath">The known install path</param>
        /// <param name="variables">Some variables which may contain values for the installation path. Should contain the selected new value.</param>
        ComparablePath DetermineInstallPath(ComparablePath installPath, IEnumerable<Variable> variables = null);
    }
}
