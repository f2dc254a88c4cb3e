/*
 * Declares the resolving of variable references, from a string or from a list of variables, and
 * the evaluation or syntax check of conditions against the variables supplied; ignoreIfNotFound
 * defaults to false where it appears.
 */
using IxveNor.Setup.Models.XML;
using System.Collections.Generic;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    public interface IRuntimeVariablesManager
    {
        string GetValue(IEnumerable<Variable> toResolve, IEnumerable<Variable> variables, bool ignoreIfNotFound = false);
        bool ConditionMet(string condition, IEnumerable<Variable> packageVariables, bool ignoreIfNotFound = false);
        string GetValue(string toResolve, IEnumerable<Variable> additionalVariablesForResolving, bool ignoreIfNotFound = false);
        bool TestConditionSyntax(string condition, IEnumerable<Variable> availableVariables);
    }
}
