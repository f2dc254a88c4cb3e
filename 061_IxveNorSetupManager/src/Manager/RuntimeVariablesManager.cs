/*
 * Resolves setup variables to strings and evaluates textual conditions over them. A variable's
 * value comes from a cached Result, a registry key or value, a .NET runtime version check, or a
 * literal Value that may embed other variables between variable characters. The list resolver
 * writes what it computes back into each variable's Result, so later calls reuse it. Conditions
 * are split on " OR " and " AND ", each part is parsed into name, operator and comparison text,
 * and the named variable is resolved and compared as bool, version, integer or string. Resolution
 * and condition checks call each other, since a variable's own condition must hold before it is
 * resolved and a comparison value may itself name a variable.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using IxveNor.DotNetInformation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Models.Enums.XmlVariables;

namespace IxveNor.Setup.Manager.Manager
{
    /// <summary>
    /// Keeps no per-call state of its own; everything learned is stored on the Variable objects
    /// callers pass in, so passing the same instances lets later calls reuse those results.
    /// </summary>
    public class RuntimeVariablesManager : IRuntimeVariablesManager
    {
        private ILogger Logger { get; }
        private IRegistryManager RegistryManager { get; }

        /// <summary>
        /// Each operator token includes its surrounding spaces, so "$A$=1" finds no operator and is
        /// rejected as a syntax error; "=" and "==" share one operation, as do "!=" and "&lt;&gt;".
        /// </summary>
        private readonly Dictionary<string, Operation> CompareOperations = new Dictionary<string, Operation>()
        {
            { " = ",  Operation.Gleich},
            { " == ",  Operation.Gleich},
            { " != ",  Operation.Ungleich},
            { " <> ",  Operation.Ungleich},
            { " > ",  Operation.Groesser},
            { " >= ",  Operation.GroesserGleich},
            { " < ",  Operation.Kleiner},
            { " <= ", Operation.KleinerGleich}
        };
        /// <summary>
        /// Message for FormatExceptions raised when a condition cannot be parsed or compared;
        /// through ConditionMetWithError it ends up in the debug log.
        /// </summary>
        private readonly string FormatFehler = "Syntaktischer Fehler in Bedingungsdefinition.";
        /// <summary>
        /// Template whose {0} receives a variable name that a condition refers to but that no
        /// variable matches.
        /// </summary>
        private readonly string VariableFehler = "Fehler in Bedingungsdefinition. Variable \"{0}\" nicht gefunden.";

        /// <summary>
        /// Both dependencies are stored as given; the logger takes debug and error entries, and the
        /// registry manager serves all hive and key access.
        /// </summary>
        public RuntimeVariablesManager(ILogger logger, IRegistryManager registryManager)
        {
            Logger = logger;
            RegistryManager = registryManager;
        }

        /// <summary>
        /// Uses '$' as variable character. Empty or null conditions and the literal "true" hold and
        /// "false" does not, in any letter case; anything else goes through the parser, where a
        /// syntax error or unknown variable gives false instead of an exception.
        /// </summary>
        public bool ConditionMet(string condition, IEnumerable<Variable> packageVariables, bool ignoreIfNotFound = false)
        {
            if (string.IsNullOrEmpty(condition))
            {
                return true;
            }
            if (condition.ToLower() == "true")
            {
                return true;
            }
            if (condition.ToLower() == "false")
            {
                return false;
            }

            return ConditionIsMet(condition, packageVariables, '$', ignoreIfNotFound);
        }

        /// <summary>
        /// Substitutes every "&lt;char&gt;Name&lt;char&gt;" token with the matching variable's
        /// value, e.g. "$Dir$\log" with Dir resolving to "C:\App" gives "C:\App\log". Every
        /// additional variable is resolved, even when its token is absent from the text. Tokens
        /// without a resolvable variable stay as written, and a null text comes back as null.
        /// </summary>
        public string GetValue(string toResolve, IEnumerable<Variable> additionalVariablesForResolving, bool ignoreIfNotFound = false)
        {
            var originalToResolve = toResolve;

            if (additionalVariablesForResolving != null && additionalVariablesForResolving.Any())
            {
                foreach (var variable in additionalVariablesForResolving)
                {
                    // A cached Result is used as is; otherwise the variable is resolved on its
                    // own, with the whole list available for names its value or condition refers
                    // to.
                    var variableResult = variable.Result;

                    if (variableResult == null)
                    {
                        variableResult = GetValue(new List<Variable>() { variable }, additionalVariablesForResolving, ignoreIfNotFound);
                    }


                    // Tokens are replaced in sequence order, so a value inserted earlier that
                    // contains a later variable's token gets that token replaced too.
                    var variableName = $"{variable.VariableChar}{variable.Name}{variable.VariableChar}";
                    if (variableResult != null && toResolve != null)
                    {
                        // The exact-case match is tried first; the case-insensitive regex pass
                        // only runs for variables that allow it and only when no exact match
                        // exists.
                        if (toResolve.Contains(variableName))
                        {
                            toResolve = toResolve.Replace(variableName, variableResult);
                        }
                        else if (variable.CaseInsensitiv)
                        {
                            if (toResolve.ToLower().Contains(variableName.ToLower()))
                            {
                                // The name is escaped for the pattern and "$" in the value is
                                // escaped so both are taken literally.
                                toResolve = Regex.Replace(toResolve, Regex.Escape(variableName), variableResult.Replace("$", "$$"), RegexOptions.IgnoreCase);
                            }
                        }
                    }
                }
            }

            // The debug entry is written only when the result still contains a '$'.
            if (!string.IsNullOrEmpty(toResolve) && toResolve.Contains("$"))
            {
                Logger.Log(LogLevel.Debug, "Wert '{toResolveSource}' wurde mit gegebenen Variablen aufgelöst zu '{toResolve}'", originalToResolve, toResolve);
            }

            return toResolve;
        }

        /// <summary>
        /// Treats the sequence as alternative definitions of one value and returns the first that
        /// applies, so sequence order sets priority. A candidate is skipped when its own condition
        /// fails or it yields nothing; registry lookups that miss fall through to the next
        /// candidate, except on the last, which then settles the result. Returns null for an empty
        /// sequence or when nothing applies.
        /// </summary>
        public string GetValue(IEnumerable<Variable> toResolve, IEnumerable<Variable> variables, bool ignoreIfNotFound = false)
        {
            // Any() on a null sequence throws ArgumentNullException; an empty one means nothing to
            // resolve.
            if (!toResolve.Any())
            {
                return null;
            }

            foreach (var variable in toResolve)
            {
                // The candidate's condition is checked against the full list with the candidate's
                // own variable character; a false or malformed condition moves on to the next
                // candidate.
                if (ConditionIsMet(variable.Condition, variables, variable.VariableChar, ignoreIfNotFound))
                {
                    // A directory variable whose stored Result holds no '$' or '%' counts as
                    // final; otherwise it falls through to the function, registry or value
                    // branches.
                    if (variable.IsDirectory && variable.Result != null && !variable.Result.Contains("$") && !variable.Result.Contains("%"))
                    {
                        return TrimValue(variable.Result, variable.Trim);
                    }
                    else if (variable.GetResultViaFunction)
                    {
                        // Only this function name is handled; a function variable with any other
                        // name produces no value and the loop moves on.
                        if (variable.Function == "HasDotNetMinVersion")
                        {
                            // A cached result is returned without TrimValue, while a freshly
                            // computed one is trimmed; the stored text is "True" or "False" from
                            // bool.ToString.
                            if (variable.Result != null)
                            {
                                return variable.Result;
                            }

                            variable.Result = EvaluateHasDotNetMinVersionVariable(variable).ToString();
                            return TrimValue(variable.Result, variable.Trim);
                        }
                    }
                    else if (!string.IsNullOrEmpty(variable.Key))
                    {
                        var key = variable.Key;
                        // The Root text is turned into a registry hive by the registry manager
                        // before the key is opened.
                        var root = RegistryManager.RootStringToHive(variable.Root);

                        // KeyExists yields "True" or "False", whereas condition checks on the same
                        // variable compare against "1" or "0".
                        if (variable.ResultType == RegistryKeySearchType.KeyExists)
                        {
                            var registryKey = RegistryManager.OpenKey(root, key);
                            if (registryKey == null)
                            {
                                // A missing key on any candidate but the last moves on to the next
                                // definition; only the last candidate records the negative result.
                                if (toResolve.Last() != variable)
                                {
                                    continue;
                                }

                                variable.Result = bool.FalseString;
                                return TrimValue(variable.Result, variable.Trim);
                            }

                            variable.Result = bool.TrueString;
                            return TrimValue(variable.Result, variable.Trim);
                        }

                        // KeyValue reads SearchedValue as a string; a missing key or value name
                        // stores null when this is the last candidate.
                        if (variable.ResultType == RegistryKeySearchType.KeyValue)
                        {
                            var searchedValue = variable.SearchedValue;

                            var registryKey = RegistryManager.OpenKey(root, key);
                            if (registryKey == null)
                            {
                                if (toResolve.Last() != variable)
                                {
                                    continue;
                                }

                                variable.Result = null;
                                return TrimValue(variable.Result, variable.Trim);
                            }

                            // The value name must appear among the key's value names; this
                            // sequence Contains compares names with default string equality, which
                            // is case-sensitive.
                            if (!registryKey.GetValueNames().Contains(searchedValue))
                            {
                                if (toResolve.Last() != variable)
                                {
                                    continue;
                                }

                                variable.Result = null;
                                return TrimValue(variable.Result, variable.Trim);
                            }
                            
                            // The read value goes through directory formatting before trimming, so
                            // a directory variable stores the cleaned path.
                            variable.Result = RegistryManager.GetKeyValue<string>(registryKey, searchedValue);

                            FormatiereVerzeichnisErgebnis(variable);
                            return TrimValue(variable.Result, variable.Trim);
                        }
                    }
                    else if (!string.IsNullOrEmpty(variable.Value))
                    {
                        var varNamesToResolve = new List<KeyValuePair<Variable, string?>>(); // value of valuename, to be replaced with

                        // value of variable contains variables, so we have to resolve them first.
                        var variableChars = variables.Select(x => x.VariableChar).Distinct();
                        // Of the variable characters used in the list, only the first, in list
                        // order, that occurs in Value is used to extract names; tokens written
                        // with another character stay literal.
                        if (variableChars.Any(x => variable.Value.Contains(x)))
                        {
                            var variableNames = ErmittleZuErsetzendeVariablen(variableChars.FirstOrDefault(x => variable.Value.Contains(x)), variable.Value);
                            foreach (var variablenName in variableNames)
                            {
                                // Names are matched case-sensitively here, while the condition
                                // lookup ignores case.
                                var zuErsetzendeVariablenMitSelbemnamen = variables.Where(x => x.Name == variablenName ).ToList();
                                
                                string? value;
                                // When none of the same-named variables has a Result yet, they are
                                // resolved as alternatives by the same first-applicable rule;
                                // otherwise the first cached Result wins. A name resolving to null
                                // is left out, so its token stays in the text.
                                if (zuErsetzendeVariablenMitSelbemnamen.All(x => x.Result == null))
                                {
                                    // Hier muessen wir das Ergebnis noch dort holen.
                                    value = GetValue(zuErsetzendeVariablenMitSelbemnamen, variables);
                                }
                                else
                                {
                                    value = zuErsetzendeVariablenMitSelbemnamen.FirstOrDefault(x => x.Result != null)?.Result?.ToString();
                                }

                                if (value != null)
                                {
                                    // The first same-named variable supplies the token form,
                                    // including its variable character, used in the replacement
                                    // below.
                                    varNamesToResolve.Add(new KeyValuePair<Variable, string?>(zuErsetzendeVariablenMitSelbemnamen.First(), value));
                                }
                            }
                        }

                        if (varNamesToResolve.Any(x => x.Value == null))
                        {
                            variable.Result = null;
                            return TrimValue(variable.Result, variable.Trim);
                        }

                        // Example: Value "$Root$\bin" with Root resolving to "C:\App" becomes
                        // "C:\App\bin"; an empty resolved value is skipped, leaving "$Root$" in
                        // place.
                        var toResolveNow = variable.Value;
                        foreach (var varNames in varNamesToResolve)
                        {
                            if (!string.IsNullOrEmpty(varNames.Value))
                            {
                                toResolveNow = toResolveNow.Replace($"{varNames.Key.VariableChar}{varNames.Key.Name}{varNames.Key.VariableChar}", varNames.Value);
                            }
                        }

                        variable.Result = toResolveNow;

                        // Result keeps the formatted but untrimmed text, while the caller gets the
                        // trimmed copy.
                        FormatiereVerzeichnisErgebnis(variable);
                        return TrimValue(variable.Result, variable.Trim);

                    }
                }
                continue;
            }
            // Reached when no candidate's condition holds or none of them produced a value.
            return null;
        }

        /// <summary>
        /// Checks only that a condition parses and that every name it uses exists: the callback
        /// returns true without resolving anything, so no registry, function or value lookup
        /// happens. Any exception from parsing or name lookup gives false, and a condition that
        /// splits into nothing, such as " OR ", also gives false.
        /// </summary>
        public bool TestConditionSyntax(string? condition, IEnumerable<Variable> availableVariables)
        {
            if (string.IsNullOrEmpty(condition))
            {
                return true;
            }
            if (condition.ToLower() == "true" || condition.ToLower() == "false")
            {
                return true;
            }

            var conditionResult = false;
            try
            {
                var disjunctiveOperand = condition.Split(new string[] { " OR " }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var disjunctiveCondition in disjunctiveOperand)
                {
                    // Each disjunct is checked on its own with '$' as variable character and
                    // unknown names not ignored; the last disjunct's outcome is kept.
                    conditionResult = TestCondition(disjunctiveCondition, availableVariables, '$', false, (variable, innerCondition, variables) =>
                    {
                        return true;
                    });
                }
            }
            catch (Exception)
            {
                return false;
            }

            return conditionResult;
        }

        /// <summary>
        /// Collects names enclosed by pairs of the variable character, toggling between outside and
        /// inside while scanning. With '$', "$A$\$B$\$A$" gives ["A", "B"] with duplicates removed;
        /// a trailing unmatched "$C" is dropped and "$$" yields an empty name.
        /// </summary>
        private List<string> ErmittleZuErsetzendeVariablen(char variableChar, string wert)
        {
            var varNames = new List<string>();
            var letProcess = false;

            var current = new StringBuilder();
            for (var i = 0; i < wert.Length; i++)
            {
                var currentChar = wert[i];
                if (currentChar == variableChar && !letProcess)
                {
                    letProcess = true;
                    continue;
                }
                else if (currentChar == variableChar)
                {
                    letProcess = false;

                    varNames.Add(current.ToString());
                    current = new StringBuilder();
                    continue;
                }

                if (letProcess)
                {
                    current.Append(currentChar);
                }
            }

            return varNames.Distinct().ToList();
        }

        /// <summary>
        /// Applies the RemoveFilePrefixAndGetDirectory extension to directory variables and to
        /// those formatted as cleaned-up directories; a null or empty Result is left untouched.
        /// </summary>
        private void FormatiereVerzeichnisErgebnis(Variable variable)
        {
            if (variable.IsDirectory || variable.Format == Format.DirectoryCleandedUp)
            {
                if (!string.IsNullOrEmpty(variable.Result))
                {
                    variable.Result = variable.Result.RemoveFilePrefixAndGetDirectory();
                }
            }
        }

        /// <summary>
        /// An empty condition holds; otherwise failures become false, and a false result carrying
        /// an error message is logged at debug level.
        /// </summary>
        private bool ConditionIsMet(string? condition, IEnumerable<Variable> allVariables, char variableChar, bool ignoreIfNotFound)
        {
            if (string.IsNullOrEmpty(condition))
            {
                return true;
            }

            var metWithError = ConditionMetWithError(condition, allVariables, variableChar, ignoreIfNotFound);
            var met = metWithError.Key;
            var error = metWithError.Value;

            if (!met)
            {
                if (!string.IsNullOrEmpty(error))
                {
                    Logger.LogDebug("Fehler in der Prüfung der Bedingung: {error} -> {met}", error, met);
                }
            }

            return met;
        }

        /// <summary>
        /// Catches every exception from evaluation and returns the outcome with the exception
        /// message, or with an empty string when nothing was thrown.
        /// </summary>
        private KeyValuePair<bool, string> ConditionMetWithError(string condition, IEnumerable<Variable> allVariables, char variableChar, bool ignoreIfNotFound)
        {
            var conditionResult = false;
            string errorMessage = string.Empty;

            try
            {
                conditionResult = TestCondition(condition, allVariables, variableChar, ignoreIfNotFound, ConditionMetIntern);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }

            return new KeyValuePair<bool, string>(conditionResult, errorMessage);
        }

        /// <summary>
        /// Evaluates conditions without parentheses: " OR " splits first and " AND " within each
        /// part, so AND binds tighter; the split is ordinal, so lower-case "or" and "and" are not
        /// operators. Example: "$A$ = 1 AND $B$ != x OR $C$ = true" holds when A is 1 and B is not
        /// x, or when C is true. The callback decides each comparison, letting TestConditionSyntax
        /// reuse the parsing without resolving values.
        /// </summary>
        private bool TestCondition(string condition, IEnumerable<Variable> allVariables, char variableChar, bool ignoreIfNotFound, Func<Variable, string, IEnumerable<Variable>, bool> resolvingFunction)
        {
            // These checks throw ArgumentException whose message is just the parameter name.
            if (allVariables == null)
            {
                throw new ArgumentException(nameof(allVariables));
            }
            if (string.IsNullOrEmpty(condition))
            {
                throw new ArgumentException(nameof(condition));
            }


            var disjunctiveOperand = condition.Split(new string[] { " OR " }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var disjunctiveCondition in disjunctiveOperand)
            {
                var conjunctiveOperand = disjunctiveCondition.Split(new string[] { " AND " }, StringSplitOptions.RemoveEmptyEntries);

                var conditionResult = false;
                foreach (var conjuctiveCondition in conjunctiveOperand)
                {
                    // A part that parses but has an empty name or comparison value is also treated
                    // as a syntax error.
                    if (!TryParseBedingung(conjuctiveCondition, variableChar, out string? variablenName, out var vergleichsOperator, out var vergleichsWert))
                    {
                        throw new FormatException(FormatFehler);
                    }

                    //Wir können auch alle Variablen des Systems mit dem gleichen Namen bekommen. Ansich sollten wir direkt auf den DefaultValue im Dictionary gucken, aber hier übergeben wir nur die eine Liste
                    var matchingVariables = allVariables.Where(v => v.Name.ToLower() == variablenName.ToLower()).ToList();
                    // With ignoreIfNotFound an unknown name is skipped: conditionResult keeps its
                    // value, which is false for the first part and the previous part's result
                    // otherwise.
                    if (!matchingVariables.Any() && !ignoreIfNotFound)
                    {
                        throw new FormatException(string.Format(VariableFehler, variablenName));
                    }

                    // Several variables can share a name; each is evaluated, and the last one's
                    // result counts for this part.
                    foreach (var variable in matchingVariables)
                    {
                        conditionResult = resolvingFunction(variable, conjuctiveCondition, allVariables);
                    }
                    // A false part ends this AND chain early and the next OR alternative is tried.
                    if (!conditionResult)
                    {
                        break;
                    }
                }
                if (conditionResult)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Splits one comparison such as "$Ver$ &gt;= 4.8" into name "Ver", the operator, and
        /// comparison text "4.8". The operator is the first dictionary key, in enumeration order,
        /// found in the text; the text must split into exactly two non-empty pieces, so "$A$ = 1 =
        /// 2" throws. Returns false rather than throwing when a piece is empty after trimming, as
        /// in "$$ = 1".
        /// </summary>
        private bool TryParseBedingung(string bedingung, char variableChar, out string? variablenName, out Operation vergleichsOperator, out string? vergleichsWert)
        {
            variablenName = string.Empty;
            vergleichsOperator = Operation.Unbekannt;
            vergleichsWert = string.Empty;

            string? vergleicher = CompareOperations.Keys.FirstOrDefault(x => bedingung.Contains(x));
            if (vergleicher == null)
            {
                throw new FormatException(FormatFehler);
            }

            vergleichsOperator = CompareOperations[vergleicher];

            var result = bedingung.Split(new string[] { vergleicher }, StringSplitOptions.RemoveEmptyEntries);
            if (result.Length == 2)
            {
                variablenName = result[0].Trim(variableChar);
                vergleichsWert = result[1].Trim();
            }
            else
            {
                throw new FormatException(FormatFehler);
            }

            return vergleichsOperator != (Operation.Unbekannt) && !string.IsNullOrEmpty(variablenName) && !string.IsNullOrEmpty(vergleichsWert);

        }

        /// <summary>
        /// Gets the variable's current value for one comparison. Function variables are resolved
        /// with an empty variable list and the outcome stored in Value; variables without a key
        /// compare their Value as written, with no token substitution; registry variables are read
        /// afresh on each check.
        /// </summary>
        private bool ConditionMetIntern(Variable? variable, string bedingung, IEnumerable<Variable> allVariables)
        {
            if (variable == null)
            {
                throw new ArgumentException(nameof(variable));
            }

            if (variable.GetResultViaFunction)
            {
                variable.Value = GetValue(new List<Variable>() { variable }, new List<Variable>(), false);
                return ConditionMet(variable.Name, variable.Value, bedingung, variable.VariableChar, allVariables, variable.Trim);
            }

            if (variable.Key == null)
            {
                return ConditionMet(variable.Name, variable.Value, bedingung, variable.VariableChar, allVariables, variable.Trim);
            }

            string? wert;
            var root = RegistryManager.RootStringToHive(variable.Root);
            RegistryKey? registryKey = RegistryManager.OpenKey(root, variable.Key);
            if (variable.ResultType == RegistryKeySearchType.KeyExists)
            {
                // Existence is reported as "1" or "0" here, so such a condition reads e.g.
                // "$HasKey$ = 1".
                wert = registryKey == null ? "0" : "1";
            }
            else
            {
                if (registryKey == null)
                {
                    wert = null;
                }
                else
                {
                    // A missing key or value name gives null, which the comparison treats as an
                    // empty string; other value kinds are compared through their ToString text.
                    wert = !registryKey.GetValueNames().Contains(variable.SearchedValue) ? null : registryKey.GetValue(variable.SearchedValue)?.ToString();
                }
            }

            return ConditionMet(variable.Name, wert, bedingung, variable.VariableChar, allVariables, variable.Trim);

        }

        /// <summary>
        /// The value loses surrounding single, then double quotes, and later the variable's Trim
        /// text. The comparison text is replaced by a variable's resolved value when it equals that
        /// variable's bare name, so "$A$ = B" compares against B's value, while "$A$ = $B$"
        /// compares against the literal "$B$".
        /// </summary>
        private bool ConditionMet(string? variablenName, string? wert, string bedingung, char variableChar, IEnumerable<Variable> allVariables, string valueTrim)
        {
            if (wert == null)
            {
                wert = string.Empty;
            }

            wert = wert.Trim('\'').Trim('"');

            if (!TryParseBedingung(bedingung, variableChar, out var variablenNameParsedCondition, out var vergleichsOperator, out var vergleichsWert))
            {
                return false;
            }

            // The parsed name must match the given variable's name ignoring case; a mismatch
            // throws, which makes the whole condition false.
            if (!variablenName.Equals(variablenNameParsedCondition, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new ArgumentException(string.Format(VariableFehler, variablenName));
            }

            //Wir könnte die vergleichsvariable wiederum nicht aufgeloest haben
            var vergleichsVariablen = allVariables.Where(v => v.Name.ToLower() == vergleichsWert?.ToLower()).ToList();
            if (vergleichsVariablen.Any())
            {
                vergleichsWert = GetValue(vergleichsVariablen, allVariables);
            }

            wert = TrimValue(wert, valueTrim);

            // Only an unquoted single digit goes straight to integer comparison; anything else,
            // including "10", goes through StringCompare. Example: value "12" against "> 10" fails
            // the single-digit test, is neither bool nor version, and is then compared as 12 > 10,
            // giving true.
            var regexVarName = new Regex(@"^\d$");
            bool isNumeric = !(vergleichsWert?.StartsWith("\"") ?? false) && !(vergleichsWert?.StartsWith("'") ?? false) && regexVarName.Match(vergleichsWert).Success;
            return isNumeric
                ? NumericCompare(wert, vergleichsOperator, vergleichsWert)
                : StringCompare(wert, vergleichsOperator, vergleichsWert.Trim('\'').Trim('"'));
        }

        /// <summary>
        /// Removes one occurrence of the trim text from the start and one from the end; with a
        /// double quote as trim, a quoted path loses both quotes. With trim "ab", the value "ab"
        /// becomes "" after the first removal, so the end check finds nothing. A null or empty
        /// value or trim leaves the value unchanged.
        /// </summary>
        private string TrimValue(string value, string trim)
        {
            if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(trim))
            {
                if (value?.StartsWith(trim) == true)
                {
                    value = value.Remove(0, trim.Length);
                }

                if (value?.EndsWith(trim) == true)
                {
                    value = value.Remove(value.Length - trim.Length);
                }
            }

            return value;
        }

        /// <summary>
        /// Tries interpretations in a fixed order: a bool comparison value first, then dotted
        /// versions, then string equality. Ordering operators on sides that are not both all digits
        /// throw a FormatException, which makes the whole condition false.
        /// </summary>
        private bool StringCompare(string wert, Operation operation, string vergleichsWert)
        {
            if (BoolCompare(wert, vergleichsWert, operation, out var erg))
            {
                return erg;
            }

            if (VersionCompare(wert, vergleichsWert, operation, out var ergVersion))
            {
                return ergVersion;
            }


            switch (operation)
            {
                case Operation.Gleich:
                    // Ordinal and case-sensitive, so "Yes" does not equal "yes".
                    return wert.Equals(vergleichsWert);
                case Operation.Ungleich:
                    return !wert.Equals(vergleichsWert);
                default:
                    Regex regex = new Regex(@"^\d+$");
                    if (regex.Match(vergleichsWert).Success && regex.Match(wert).Success)
                    {
                        return NumericCompare(wert, operation, vergleichsWert);
                    }
                    else
                    {
                        throw new FormatException(FormatFehler);
                    }
            }
        }

        /// <summary>
        /// Both sides must parse as 32-bit integers; a non-integer side, or one outside int range
        /// such as "3000000000", makes the result false for every operator, inequality included.
        /// </summary>
        private static bool NumericCompare(string wert, Operation operation, string vergleichsWert)
        {
            try
            {
                if (!int.TryParse(wert, out int wertInt) || !int.TryParse(vergleichsWert, out int vergleichsWertInt))
                {
                    return false;
                }

                switch (operation)
                {
                    case Operation.Gleich:
                        return wertInt == vergleichsWertInt;
                    case Operation.Ungleich:
                        return wertInt != vergleichsWertInt;
                    case Operation.Groesser:
                        return wertInt > vergleichsWertInt;
                    case Operation.GroesserGleich:
                        return wertInt >= vergleichsWertInt;
                    case Operation.Kleiner:
                        return wertInt < vergleichsWertInt;
                    case Operation.KleinerGleich:
                        return wertInt <= vergleichsWertInt;
                    default:
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Takes over whenever the comparison value parses as a bool, ignoring case, so "TRUE"
        /// works. If the value itself does not parse, the comparison still counts as handled with
        /// result false, so "$X$ != true" with X "yes" is false. Ordering operators throw.
        /// </summary>
        private bool BoolCompare(string wert, string vergleichsWert, Operation operation, out bool ergebnis)
        {
            ergebnis = false;
            if (!bool.TryParse(vergleichsWert, out bool vergleichsWertBool))
            {
                return false;
            }

            if (bool.TryParse(wert, out bool wertBool))
            {
                switch (operation)
                {
                    case Operation.Gleich:
                        ergebnis = wertBool == vergleichsWertBool;
                        break;
                    case Operation.Ungleich:
                        ergebnis = wertBool != vergleichsWertBool;
                        break;
                    default:
                        throw new FormatException(FormatFehler);
                }
            }

            return true;
        }

        /// <summary>
        /// Compares dotted versions component by component, so "1.10" &gt; "1.9" holds although it
        /// would not as text; missing components rank lower, so "1.2" is less than "1.2.0". An
        /// empty value against a non-empty comparison is handled as false. Both sides need a dot
        /// and the comparison must parse, otherwise the next interpretation is tried; a value that
        /// then fails to parse counts as handled with result false.
        /// </summary>
        private static bool VersionCompare(string wert, string vergleichsWert, Operation operation, out bool ergebnis)
        {
            if (string.IsNullOrEmpty(wert) && !string.IsNullOrEmpty(vergleichsWert))
            {
                ergebnis = false;
                return true;
            }

            ergebnis = false;

            if (!wert.Contains('.') || !vergleichsWert.Contains('.'))
            {
                return false;
            }

            Version wertVersion, vergleichsWertVersion;

            try
            {
                if (string.IsNullOrEmpty(vergleichsWert))
                {
                    return false;
                }
                else
                {
                    if (!Version.TryParse(vergleichsWert, out vergleichsWertVersion))
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }

            try
            {
                wertVersion = new Version(wert);
            }
            catch
            {
                return true;
            }

            switch (operation)
            {
                case Operation.Gleich:
                    ergebnis = wertVersion == vergleichsWertVersion;
                    break;
                case Operation.Ungleich:
                    ergebnis = wertVersion != vergleichsWertVersion;
                    break;
                case Operation.Groesser:
                    ergebnis = wertVersion > vergleichsWertVersion;
                    break;
                case Operation.GroesserGleich:
                    ergebnis = wertVersion >= vergleichsWertVersion;
                    break;
                case Operation.Kleiner:
                    ergebnis = wertVersion < vergleichsWertVersion;
                    break;
                case Operation.KleinerGleich:
                    ergebnis = wertVersion <= vergleichsWertVersion;
                    break;
            }

            return true;
        }

        /// <summary>
        /// The Version text must parse as a Version and Is64bit as a bool, with a missing Is64bit
        /// meaning false. Both go, with the Runtime text, to
        /// DotNetCoreVersionValidator.HasMinVersion; a bool parse failure or any exception logs an
        /// error and gives false.
        /// </summary>
        private bool EvaluateHasDotNetMinVersionVariable(Variable variable)
        {
            try
            {
                var version = new Version(variable.Version);
                if (!bool.TryParse(variable.Is64bit?.ToLower() ?? "false", out bool is64bit))
                {
                    Logger.LogError("Das Variablen Attribut '{name}' mit dem Wert '{bit}' konnte nicht zu Boolean konvertiert werden.", "Is64bit", variable.Is64bit);
                    return false;
                }
                Logger.LogDebug("Ermittle Version '{version}' in Runtime {runtime}", version, variable.Runtime);
                return DotNetCoreVersionValidator.HasMinVersion(variable.Runtime, version, is64bit);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Der Wert der Variablen '{name}' mithilfe der Funktion '{function}' konnte nicht ermittelt werden.", variable.Name, variable.Function);
            }

            return false;
        }

        /// <summary>
        /// The zero member is only the value TryParseBedingung sets before an operator is matched;
        /// no token maps to it.
        /// </summary>
        private enum Operation
        {
            Unbekannt = 0,
            Gleich,
            Ungleich,
            Groesser,
            GroesserGleich,
            Kleiner,
            KleinerGleich
        }
    }
}
