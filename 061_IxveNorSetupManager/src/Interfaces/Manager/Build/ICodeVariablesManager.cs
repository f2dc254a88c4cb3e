using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Models.XML.Parsing.Builder;
using System.Collections.Generic;

namespace IxveNor.Setup.Manager.Interfaces.Manager.Build
{
    /// <summary>
    /// Provides methods to calculate the value of code variables and build code variables.
    /// </summary>
    public interface ICodeVariablesManager
    {
        /// <summary>
        /// Follows the Try pattern: returns false instead of throwing when the value cannot be
        /// calculated.
        /// </summary>
        bool TryCalculateValue(string value, out string result, IEnumerable<Variable> variables = null);
        /// <summary>
        /// Runs a named builder function against the parsed setup definition.
        /// </summary>
        bool ExecuteSetupBuilderFunction(XmlSetupReadModel xmlSetup, string function, IEnumerable<Variable> variables);
    }
}
