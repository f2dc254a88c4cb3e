/*
 * Resolves the values of setup variables and caches each one in the variable's ErmittelterWert. A
 * value comes, in order of precedence, from a cached result, a .NET version check, a registry key
 * or value, or the Wert text. In Wert, $Name$ placeholders are resolved recursively from the list
 * of all variables, and %NAME% environment variables are expanded afterwards. Several variables
 * may share a name: they are tried in order, one whose Bedingung fails is skipped, and registry
 * misses fall through to the next candidate. Directory results are reduced to folder paths.
 */
namespace IxveNor.Setup.Share.Helper;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using IxveNor.DotNetInformation;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Setup;

public static class VariablenHelper
{
    /// <summary>
    /// Ermittelt die Werte für die Liste von Variablen.
    /// </summary>
    /// <param name="variablen">Liste der Variablen für die der Wert ermittelt werden soll.</param>
    /// <param name="alleVariablen">Liste aller Variablen. Kann null sein.</param>
    public static void ErmittleVariablenwert(List<XmlVariable> variablen, List<XmlVariable> alleVariablen, ISetupExternalMethods externalMethods)
    {
        // Only the first variable decides the result type. A registry existence check that is not
        // a directory is computed as bool, everything else as string. Recomputation is forced, and
        // the result is kept only in ErmittelterWert.
        var vorhandeneVariable = variablen.FirstOrDefault();
        if (vorhandeneVariable is not null)
        {
            if (!string.IsNullOrEmpty(vorhandeneVariable.Key) && vorhandeneVariable.Result == XmlVariable.RegKeySuche.Existiert && !vorhandeneVariable.IstVerzeichnis)
            {
                ErmittleVariablenWert<bool>(variablen, alleVariablen, externalMethods, true);
            }
            else
            {
                ErmittleVariablenWert<string>(variablen, alleVariablen, externalMethods, true);
            }
        }
    }

    public static T? ConvertValue<T>(object obj)
    {
        // A path is returned in its normalised text form when a string is requested. Any other
        // value is cast directly, so its stored type has to match T.
        if (obj is ComparablePath path && typeof(T) == typeof(string))
        {
            return (T)(object)path.NormalizedPath;
        }

        return (T?)obj;
    }

    /// <summary>
    /// Ermittelt den Wert für die übergebene Variable aus der Registry, Umgebungsvariable oder indem auf andere Variablen verwiesen wird.
    /// </summary>
    /// <param name="variablen">Liste der zu überprüfenden Variablen.</param>
    /// <param name="alleVariablen">Liste aller Variablen. Kann null sein.</param>
    /// <param name="neuBerechnenErzwingen">Gibt an, ob eine neu Berechnung erzwungen werden muss.</param>
    /// <returns>Der ermittelte Wert für die Variable.</returns>
    public static T? ErmittleVariablenWert<T>(this List<XmlVariable> variablen, List<XmlVariable> alleVariablen, ISetupExternalMethods externalMethods, bool neuBerechnenErzwingen = false)
    {
        if (!variablen.Any())
        {
            return default;
        }

        foreach (var variable in variablen)
        {
            // The condition is checked against all variables, so a candidate can depend on the
            // values of other variables. A null or empty Bedingung never skips a candidate.
            if (!string.IsNullOrEmpty(variable.Bedingung) && !InstallationsBedingung.BedingungErfuellt(variable.Bedingung, alleVariablen, externalMethods))
            {
                continue;
            }

            // A directory value with no remaining $ placeholder counts as final and is returned
            // even when recomputation is forced.
            if (variable.IstVerzeichnis && variable.ErmittelterWert is not null && !variable.ErmittelterWert.ToString()!.Contains('$'))
            {
                return ConvertValue<T>(variable.ErmittelterWert);
            }

            if (variable.ErmittelterWert is not null && !neuBerechnenErzwingen)
            {
                return ConvertValue<T>(variable.ErmittelterWert);
            }

            if (variable is HasDotNetMinVersionVariable hasDotNetVar)
            {
                externalMethods.Logging.Log("Evaluate HasDotNetMinVersionVariable : " + hasDotNetVar.Name);
                EvaluateHasDotNetMinVersionVariable(hasDotNetVar, externalMethods);
                return (T?)Convert.ChangeType(hasDotNetVar.EvaluationValue, typeof(T));
            }

            if (!string.IsNullOrEmpty(variable.Key))
            {
                var keyPath = variable.Key;
                var keyHive = RegistryHelper.RootStringToHive(variable.Root)!;
                switch (variable.Result)
                {
                    // Existence checks produce a value only when T is bool. For any other type the
                    // cache is cleared and the default is returned.
                    case XmlVariable.RegKeySuche.Existiert:
                        {
                            if (typeof(T) != typeof(bool))
                            {
                                variable.ErmittelterWert = null;
                                return ConvertValue<T>(variable.ErmittelterWert);
                            }
                            // A missing key moves on to the next candidate of the same name; only
                            // the last candidate records false.
                            if (externalMethods.Registry.OpenKey(keyHive, keyPath) is null)
                            {
                                if (variablen.Last() != variable)
                                {
                                    continue;
                                }

                                variable.ErmittelterWert = false;
                                return ConvertValue<T>(variable.ErmittelterWert);
                            }

                            variable.ErmittelterWert = true;
                            return ConvertValue<T>(variable.ErmittelterWert);
                        }
                    case XmlVariable.RegKeySuche.Value:
                        {
                            var searchName = variable.GesuchterWert;
                            var getterKey = externalMethods.Registry.OpenKey(keyHive, keyPath);
                            // A missing key or value name is handled like the existence case: the
                            // next candidate is tried, and only the last one stores null.
                            if (getterKey is null)
                            {
                                if (variablen.Last() != variable)
                                {
                                    continue;
                                }

                                variable.ErmittelterWert = null;
                                return ConvertValue<T>(variable.ErmittelterWert);
                            }

                            if (!getterKey.GetValueNames().Contains(searchName))
                            {
                                if (variablen.Last() != variable)
                                {
                                    continue;
                                }

                                variable.ErmittelterWert = null;
                                return ConvertValue<T>(variable.ErmittelterWert);
                            }

                            // The registry value is stored as text and, for a directory variable,
                            // reduced to its folder.
                            variable.ErmittelterWert = getterKey.GetValue(searchName)?.ToString();
                            FormatiereVerzeichnisErgebnis(variable);

                            return ConvertValue<T>(variable.ErmittelterWert);
                        }
                }
            }
            else if (!string.IsNullOrEmpty(variable.Wert))
            {
                var values = new List<KeyValuePair<string, string?>>();
                if (variable.Wert.Contains('$'))
                {
                    // Each distinct $Name$ placeholder is looked up by exact, case-sensitive name.
                    // If none of those variables has a value yet, they are resolved recursively;
                    // otherwise the first existing value is used.
                    var zuErsetzendeVariable = ErmittleZuErsetzendeVariablen(variable.Wert);
                    foreach (var variablenName in zuErsetzendeVariable)
                    {
                        var subVariables = alleVariablen?.Where(x => x.Name == variablenName).ToList() ?? new List<XmlVariable>();

                        var value = subVariables.All(x => x.ErmittelterWert is null) ? ErmittleVariablenWert<string>(subVariables, alleVariablen, externalMethods) : subVariables.FirstOrDefault(x => x.ErmittelterWert is not null)?.ErmittelterWert.ToString();
                        // Placeholders without a value are not collected, so they remain in the
                        // text unchanged.
                        if (value is not null)
                        {
                            values.Add(new KeyValuePair<string, string?>(variablenName, value));
                        }
                    }
                }

                if (values.Any(x => x.Value is null))
                {
                    variable.ErmittelterWert = null;
                    return ConvertValue<T>(variable.ErmittelterWert);
                }

                var ermWert = variable.Wert;
                foreach (var kvp in values)
                {
                    if (!string.IsNullOrEmpty(kvp.Value))
                    {
                        // Example: Wert "$Basis$\bin" with Basis resolved to "C:\App" becomes
                        // "C:\App\bin" before the %...% expansion.
                        ermWert = ermWert.Replace("$" + kvp.Key + "$", kvp.Value);
                    }
                }

                ermWert = ErsetzeUmgebungsvariablen(ermWert, externalMethods);
                variable.ErmittelterWert = ermWert;
                FormatiereVerzeichnisErgebnis(variable);

                return ConvertValue<T>(variable.ErmittelterWert);
            }
        }

        // Reached when no candidate produced a value, for example when every one was skipped by
        // its condition or had neither a key nor a Wert.
        return default;
    }

    /// <summary>
    /// Ersetzt alle Umgebungsvariablen in der Form %VAR% durch deren Wert.
    /// </summary>
    /// <param name="value">Der zu bearbeitende Wert. Kann null sein.</param>
    /// <param name="methoden">Das externe Check-Methode-Objekt</param>
    public static string? ErsetzeUmgebungsvariablen(string? value, IExternalMethods methoden)
    {
        // Text without % is returned unchanged, so the environment is read only when needed.
        if (value is null || !value.Contains('%'))
        {
            return value;
        }

        var umgebungsvariablen = methoden.FileSystem.GetEnvironmentVariables();
        if (umgebungsvariablen is null)
        {
            throw new NotImplementedException("Umgebungsvariablen konnten nicht geladen werden.");
        }

        // Names are lowercased to make the lookup case-insensitive. Entries that differ only in
        // case are joined with ';' in enumeration order.
        var umgebungsvariablenMap = new Dictionary<string, StringBuilder>();
        foreach (System.Collections.DictionaryEntry umgebung in umgebungsvariablen)
        {
            if (umgebungsvariablenMap.ContainsKey(umgebung.Key.ToString()!.ToLower()))
            {
                umgebungsvariablenMap[umgebung.Key.ToString()!.ToLower()].Append(";" + umgebung.Value?.ToString());
            }
            else
            {
                umgebungsvariablenMap.Add(umgebung.Key.ToString()!.ToLower(), new StringBuilder(umgebung.Value!.ToString()));
            }
        }

        // The lazy pattern pairs each % with the next one, so "%TEMP%\x" yields TEMP. Each
        // replacement changes every occurrence of that match at once.
        var matches = Regex.Matches(value, "%(.*?)%");
        foreach (Match match in matches)
        {
            var variable = match.ToString().ToLower().Trim('%');
            // Known names, in any case, are replaced. Unknown names starting with build are
            // removed, and any other unknown name throws with a list of all available names.
            if (umgebungsvariablenMap.ContainsKey(variable))
            {
                value = value.Replace(match.ToString(), umgebungsvariablenMap[variable].ToString());
            }
            else if (variable.StartsWith("build"))
            {
                value = value.Replace(match.ToString(), string.Empty);
            }
            else
            {
                var strvariablen = new StringBuilder("Gefundene Umgebungsvariablen:");
                foreach (System.Collections.DictionaryEntry item in umgebungsvariablen)
                {
                    strvariablen.Append("\n" + item.Key?.ToString());
                }

                throw new NotImplementedException($"{strvariablen}\nUmgebungsvariable '{variable}' wurde nicht gefunden.");
            }
        }

        return value;
    }

    public static string? RemoveFilePrefixAndGetDirectory(this string wert)
    {
        var val = wert;
        if (wert?.StartsWith("file:///", StringComparison.InvariantCultureIgnoreCase) == true)
        {
            val = val.Substring("file:///".Length);
        }
        if (wert?.StartsWith("file:\\\\\\", StringComparison.InvariantCultureIgnoreCase) == true)
        {
            val = val.Substring("file:\\\\\\".Length);
        }

        // A value with an extension is taken as a file, unless it is an existing folder such as
        // "IxveNor 24.1".
        if (Path.GetExtension(val) != string.Empty && !Directory.Exists(val))
        {
            val = Path.GetDirectoryName(val);
        }

        return val?.Replace(@"/", @"\");
    }

    private static void FormatiereVerzeichnisErgebnis(XmlVariable variable)
    {
        // Applies only to directory variables or to the directory format, and only when the value
        // is a non-empty string.
        if (variable.IstVerzeichnis || variable.Format == VariablenFormat.Verzeichnis)
        {
            if (variable.ErmittelterWert is string wert && !string.IsNullOrEmpty(wert))
            {
                variable.ErmittelterWert = RemoveFilePrefixAndGetDirectory(wert);
            }
        }
    }

    /// <summary>
    /// Collects the distinct names between pairs of $; for example, "$A$\$B$\$A$" gives A and B.
    /// Text after an unmatched $ is dropped.
    /// </summary>
    private static List<string> ErmittleZuErsetzendeVariablen(string wert)
    {
        var variablen = new List<string>();
        var inVariable = false;
        var variable = new StringBuilder();
        foreach (var c in wert)
        {
            if (c == '$' && !inVariable)
            {
                inVariable = true;
            }
            else if (c == '$' && inVariable)
            {
                inVariable = false;
                variablen.Add(variable.ToString());
                variable = new StringBuilder();
            }
            else if (inVariable)
            {
                variable.Append(c);
            }
        }

        return variablen.Distinct().ToList();
    }

    private static void EvaluateHasDotNetMinVersionVariable(HasDotNetMinVersionVariable versionVariable, ISetupExternalMethods methods)
    {
        // Errors are logged rather than thrown and leave EvaluationValue as it was.
        try
        {
            versionVariable.EvaluationValue = DotNetCoreVersionValidator.HasMinVersion(versionVariable.Runtime, versionVariable.Version, versionVariable.Is64bit);
            methods.Logging.Log($"HasMinVersion {versionVariable.Runtime}, {versionVariable.Version}, is64Bit: {versionVariable.Is64bit} >> {versionVariable.EvaluationValue}");
        }
        catch (Exception e)
        {
            methods.Logging.Exception("GetHasDotNetMinVersionVariableWert konnte nicht ermittelt werden.", e);
        }
    }
}
