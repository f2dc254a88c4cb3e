/*
 * Evaluates setup conditions written as text, such as "$Os$ >= 10 AND $Lang$ = 'de' OR $Force$ =
 * 'true'". A condition is first split at " OR " and each part then at " AND ". TryParseBedingung
 * turns each resulting comparison into a variable name, an operator and a comparison value. The
 * variable's current value comes from its stored Wert, a registry lookup or a .NET version check.
 * Depending on how the comparison value is quoted, it is compared as a bool, a version, plain text
 * or an integer. The public entry points differ in whether they check syntax first, throw on
 * errors, or turn errors into a logged false.
 */
namespace IxveNor.Setup.Share.Helper;

using System;
using System.Collections.Generic;
using System.Linq;

using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Interfaces;

public static class InstallationsBedingung
{
    #region Properties und Felder

    /// <summary>
    /// Message for the FormatExceptions raised on unparseable comparisons or unsupported operators.
    /// </summary>
    private const string FormatFehler = "Syntaktischer Fehler in Bedingungsdefinition.";

    /// <summary>
    /// Format string whose {0} receives the variable name that could not be matched.
    /// </summary>
    private const string VariableFehler = "Fehler in Bedingungsdefinition. Variable \"{0}\" nicht gefunden.";

    /// <summary>
    /// Operators are matched together with their surrounding spaces. So " = " does not match inside
    /// "a == b", and " &gt; " does not match inside "a &gt;= b". A comparison without spaces around
    /// its operator is not recognised.
    /// </summary>
    private static readonly Dictionary<string, Operation> vergleichsOperatoren =
        new Dictionary<string, Operation>
            {
                { " = ", Operation.Gleich },
                { " == ", Operation.Gleich },
                { " != ", Operation.Ungleich },
                { " <> ", Operation.Ungleich },
                { " > ", Operation.Groesser },
                { " >= ", Operation.GroesserGleich },
                { " < ", Operation.Kleiner },
                { " <= ", Operation.KleinerGleich }
            };

    #endregion

    /// <summary>
    /// Runs the throwing evaluation and turns any exception into its message. The pair is (false,
    /// message) on failure and (result, empty string) otherwise, so an empty Value means no error
    /// occurred.
    /// </summary>
    public static KeyValuePair<bool, string> BedingungErfuelltMitError(List<XmlVariable> variablen, string bedingung, ISetupExternalMethods methoden)
    {
        var ret = false;
        var error = string.Empty;

        try
        {
            ret = BedingungErfuellt(variablen, bedingung, methoden);
        }
        catch (Exception e)
        {
            error = e.Message;
        }

        return new KeyValuePair<bool, string>(ret, error);
    }

    /// <summary>
    /// Prüft anhand der gegebenen Variable, ob die Bedingung erfüllt ist.
    /// </summary>
    /// <param name="variable">Die zu prüfende Variable.</param>
    /// <param name="bedingung">Die zu prüfende Bedingung.</param>
    /// <param name="methoden">Das externe Check-Methode-Objekt</param>
    /// <returns>true, wenn Bedingung erfüllt ist, sonst false.</returns>
    /// <exception cref="System.FormatException"></exception>
    public static bool BedingungErfuellt(XmlVariable variable, string bedingung, ISetupExternalMethods methoden)
    {
        // Only this overload checks syntax before evaluating. The whole condition is then handed
        // to BedingungErfuelltIntern, which parses it as a single comparison.
        if (!PruefeSyntax(new List<XmlVariable> { variable }, bedingung))
        {
            throw new FormatException(FormatFehler);
        }

        return BedingungErfuelltIntern(variable, bedingung, methoden);
    }

    /// <summary>
    /// Prüft anhand des übergebenen Namens und Wertes, ob die Bedingung erfüllt ist.
    /// </summary>
    /// <param name="bedingung">Die zu prüfende Bedingung.</param>
    /// <param name="variablen">Die zu prüfenden Variablen und dessen ermittelten Werte.</param>
    /// <param name="methoden">Das externe Check-Methode-Objekt</param>
    /// <returns>true, wenn Bedingung erfüllt ist, sonst false.</returns>
    public static bool BedingungErfuellt(string? bedingung, List<XmlVariable> variablen, ISetupExternalMethods methoden)
    {
        // A null or empty condition counts as met. Otherwise nothing is thrown: an error is logged
        // together with the condition text, and the result is false.
        if (!string.IsNullOrEmpty(bedingung))
        {
            var ergebnis = BedingungErfuelltMitError(variablen, bedingung!, methoden);
            var bedErfuellt = ergebnis.Key;
            var error = ergebnis.Value;
            if (!bedErfuellt && !string.IsNullOrEmpty(error))
            {
                methoden.Logging.Log($"Fehler in der Prüfung der Bedingung: {error} -> {bedingung}");
            }
            return bedErfuellt;
        }
        return true;
    }

    /// <summary>
    /// Prüft ob die gegebenen Variablen die Bedingung erfüllen.
    /// </summary>
    /// <param name="variablen">Die Variablen und dessen Ermittelten Werte. Falls die Variablen noch nicht ermittelt sind, kann der Wert von IsNull sein.</param>
    /// <param name="bedingung">Die Bedingung, die erfüllt sein soll.</param>
    /// <returns>Gibt true zurück, wenn die Bedingung erfüllt ist, sonst false.</returns>
    /// <exception cref="System.FormatException"></exception>
    public static bool BedingungErfuellt(List<XmlVariable> variablen, string? bedingung, ISetupExternalMethods methoden)
    {
        if (variablen is null)
        {
            throw new ArgumentException(nameof(variablen));
        }

        if (string.IsNullOrEmpty(bedingung))
        {
            throw new ArgumentException(nameof(bedingung));
        }

        // Bedingungsodder
        var bedingungen = bedingung!.Split(new[] { " OR " }, StringSplitOptions.RemoveEmptyEntries);

        // Each OR group is evaluated in turn, and the first group whose parts are all met returns
        // true. Example: for "$A$ = 1 AND $B$ = 2 OR $C$ = 3" with A=1 and B=5, the first group
        // fails at B, so C decides.
        foreach (var odder in bedingungen)
        {
            // Bedingungsund
            var and = odder.Split(new[] { " AND " }, StringSplitOptions.RemoveEmptyEntries);

            var gefunden = false;

            foreach (var subBedingung in and)
            {

                // This parse throws on bad syntax. Only the variable name is used from it; the
                // full sub-condition is parsed again inside BedingungErfuelltIntern.
                if (!TryParseBedingung(subBedingung, out var variablenName, out var vergleichsOperator, out _, true))
                {
                    throw new FormatException(FormatFehler);
                }

                // Names are matched case-insensitively, and several variables may share a name.
                // The comparison counts as met as soon as any one of them satisfies it, tried in
                // list order.
                var var = variablen.Where(v => v.Name.ToLower() == variablenName!.ToLower()).ToList();

                // A name with no matching variable is a format error here, whereas PruefeSyntax
                // also accepts names of SetupVariablen members.
                if (!var.Any())
                {
                    throw new FormatException(string.Format(VariableFehler, variablenName));
                }

                foreach (var v in var)
                {
                    gefunden = BedingungErfuelltIntern(v, subBedingung, methoden);
                    if (gefunden)
                    {
                        break;
                    }
                }

                // nicht alle Bedingungen in der Und-Kombination gefunden?
                // -> direkt zur nächsten Oder-Kombination springen
                if (!gefunden)
                {
                    break;
                }
            }

            // Arrivierte man ohne Fehler bis zum Ende, 
            // wurden alle Bedingungen einer Oder-Kombination erfüllt
            if (gefunden)
            {
                // => Und-Test insgesamt gefunden
                return true;
            }
        }

        // keine erfüllte Oder-Kombination gefunden
        return false;
    }

    /// <summary>
    /// Prüft ob die Bedingung syntaktisch richtig ist.
    /// </summary>
    /// <param name="variablen">Bekannte Variablen.</param>
    /// <param name="bedingung">Bedingung.</param>
    /// <returns>Wahr, wenn die Bedingung syntaktisch richtig ist, erfasst alle Variablen.</returns>
    public static bool PruefeSyntax(List<XmlVariable> variablen, string bedingung)
    {
        if (variablen is null)
        {
            throw new ArgumentException(nameof(variablen));
        }

        // Mirrors the OR/AND splitting of the evaluation but never throws on a bad comparison:
        // TryParseBedingung runs without exceptions, and any failure returns false.
        var bedingungen = bedingung!.Split(new[] { " OR " }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var odder in bedingungen)
        {
            var and = odder.Split(new[] { " AND " }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var subBedingung in and)
            {
                if (!TryParseBedingung(subBedingung, out var variablenName, out _, out _))
                {
                    return false;
                }

                var var = variablen.FirstOrDefault(v => v?.Name.ToLower() == variablenName!.ToLower());

                // A name that is not among the given variables still passes if its lowercased form
                // is a member name of SetupVariablen.
                if (var is null && !Enum.IsDefined(typeof(SetupVariablen), variablenName!.ToLower()))
                {
                    return false;
                }
            }
        }

        return true;
    }

    private static bool BedingungErfuelltIntern(XmlVariable variable, string bedingung, ISetupExternalMethods methoden)
    {
        if (variable is null)
        {
            throw new ArgumentException(nameof(variable));
        }

        string? wert;
        // A .NET version variable is compared through its evaluated flag, and the condition is
        // false while that flag has no value. The flag's text is "True" or "False", which
        // BoolVergleich matches against a quoted 'true' or 'false'.
        if (variable is HasDotNetMinVersionVariable hasDotNetVar)
        {
            if (!hasDotNetVar.EvaluationValue.HasValue)
            {
                return false;
            }

            return BedingungErfuellt(variable.Name, hasDotNetVar.EvaluationValue.HasValue ? hasDotNetVar.EvaluationValue.Value.ToString() : null, bedingung);

        }

        // Without a registry key, the stored Wert is compared as it stands, without resolving $ or
        // % references.
        if (variable.Key is null)
        {
            return BedingungErfuellt(variable.Name, variable.Wert, bedingung);
        }

        var keyHive = RegistryHelper.RootStringToHive(variable.Root)!;
        var key = methoden.Registry.OpenKey(keyHive!, variable.Key);

        // An existence check becomes "1" or "0", so conditions compare it as a number. For
        // example, "$Key$ = 1" is met when the key opens.
        if (variable.Result == XmlVariable.RegKeySuche.Existiert)
        {
            wert = key is null ? "0" : "1";
        }
        else
        {
            // A missing key or a missing value name yields null, which the comparison later treats
            // as an empty string.
            if (key is null)
            {
                wert = null;
            }
            else
            {
                wert = !key.GetValueNames().Contains(variable.GesuchterWert) ? null : key.GetValue(variable.GesuchterWert)?.ToString();
            }
        }

        return BedingungErfuellt(variable.Name, wert, bedingung);
    }

    private static bool BedingungErfuellt(string variablenName, string? wert, string bedingung)
    {
        if (wert is null)
        {
            wert = string.Empty;
        }

        // Quotes are stripped from the actual value, so a stored "'abc'" compares equal to the
        // comparison value 'abc'.
        wert = wert.Trim('\'').Trim('\"');

        if (!TryParseBedingung(bedingung, out var variablenName2, out var vergleichsOperator, out var vergleichsWert, true))
        {
            return false;
        }

        // The sub-condition must name the same variable this value belongs to, ignoring case. A
        // mismatch raises an ArgumentException.
        if (!variablenName.Equals(variablenName2, StringComparison.InvariantCultureIgnoreCase))
        {
            throw new ArgumentException(string.Format(VariableFehler, variablenName));
        }

        // A quoted comparison value selects bool, version or string comparison; an unquoted one is
        // compared as an integer. Example: "$N$ >= 10" with value "12" gives true, while value
        // "abc" gives false.
        if (vergleichsWert?.StartsWith("\"") == true || vergleichsWert?.StartsWith("'") == true)
        {
            return StringVergleich(wert, vergleichsOperator, vergleichsWert.Trim('\'').Trim('\"'));
        }

        return NumericVergleich(wert, vergleichsOperator, vergleichsWert);
    }


    private static bool TryParseBedingung(
        string bedingung,
        out string? variablenName,
        out Operation vergleichsOperator,
        out string? vergleichsWert,
        bool raiseExceptions = false)
    {
        variablenName = string.Empty;
        vergleichsOperator = Operation.Unbekannt;
        vergleichsWert = string.Empty;

        var operatorFound = false;

        // The first operator found in dictionary order is used. The text must split around it into
        // exactly two non-empty parts, so "$A$ = 1 = 2" fails: it throws when raiseExceptions is
        // set and returns false otherwise.
        foreach (var op in vergleichsOperatoren.Keys)
        {
            if (bedingung.Contains(op))
            {
                operatorFound = true;
                vergleichsOperator = vergleichsOperatoren[op];

                var bed = bedingung.Split(new[] { op }, StringSplitOptions.RemoveEmptyEntries);
                if (bed.Length == 2)
                {
                    // Leading and trailing $ are trimmed from the name, so "$Os$" becomes "Os".
                    // The value keeps its quotes so that the caller can choose the kind of
                    // comparison.
                    variablenName = bed[0].Trim('$');
                    vergleichsWert = bed[1].Trim();
                    break;
                }

                if (raiseExceptions)
                {
                    throw new FormatException(FormatFehler);
                }

                return false;
            }
        }

        if (!operatorFound)
        {
            if (raiseExceptions)
            {
                throw new FormatException(FormatFehler);
            }

            return false;
        }

        // An empty name or an empty value returns false, even when raiseExceptions is set.
        if (vergleichsOperator == Operation.Unbekannt || string.IsNullOrEmpty(variablenName))
        {
            return false;
        }

        return !string.IsNullOrEmpty(vergleichsWert);
    }

    private static bool NumericVergleich(string wert, Operation operation, string? vergleichsWert)
    {
        try
        {
            // Both sides must parse as int. Decimals, versions or empty values therefore make
            // every operator return false, Ungleich included.
            if (!int.TryParse(wert, out var wertInt) || !int.TryParse(vergleichsWert, out var vergleichsInt))
            {
                return false;
            }

            switch (operation)
            {
                case Operation.Gleich:
                    return wertInt == vergleichsInt;

                case Operation.Ungleich:
                    return wertInt != vergleichsInt;

                case Operation.Groesser:
                    return wertInt > vergleichsInt;

                case Operation.GroesserGleich:
                    return wertInt >= vergleichsInt;

                case Operation.Kleiner:
                    return wertInt < vergleichsInt;

                case Operation.KleinerGleich:
                    return wertInt <= vergleichsInt;

                default:
                    return false;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static bool StringVergleich(string wert, Operation operation, string vergleichsWert)
    {
        // A bool comparison is tried first, then a version comparison. Only when neither applies
        // are the texts compared with case-sensitive ordinal equality, and then only Gleich and
        // Ungleich are allowed; other operators throw a FormatException.
        if (BoolVergleich(wert, vergleichsWert, operation, out bool bReturn))
        {
            return bReturn;
        }

        if (VersionVergleich(wert, vergleichsWert, operation, out bool versionRetVal))
        {
            return versionRetVal;
        }

        switch (operation)
        {
            case Operation.Gleich:
                return wert.Equals(vergleichsWert);

            case Operation.Ungleich:
                return !wert.Equals(vergleichsWert);

            default:
                throw new FormatException(FormatFehler);
        }
    }

    private static bool BoolVergleich(string wert, string vergleichsWert, Operation operation, out bool ergebnis)
    {
        ergebnis = false;

        // Returns false (not applicable) only when the comparison value is not a bool. From here
        // on the result is decided here, and an actual value that is not a bool leaves the result
        // false.
        if (!bool.TryParse(vergleichsWert, out var vBoolWert))
        {
            return false;
        }

        if (bool.TryParse(wert, out var wBoolWert))
        {
            // bool.TryParse ignores case, so "True" matches 'true'. Ordering operators raise a
            // FormatException.
            switch (operation)
            {
                case Operation.Gleich:
                    ergebnis = wBoolWert == vBoolWert;
                    break;
                case Operation.Ungleich:
                    ergebnis = !(wBoolWert == vBoolWert);
                    break;
                default:
                    throw new FormatException(FormatFehler);

            }
        }

        return true;
    }

    private static bool VersionVergleich(string wert, string vergleichsWert, Operation operation, out bool ergebnis)
    {
        ergebnis = false;

        System.Version vBoolWert;

        try
        {
            if (string.IsNullOrEmpty(vergleichsWert))
            {
                return false;
            }

            // Applies only when the comparison value parses as a version, such as '4.8'. A value
            // like 'abc' falls through to the string comparison.
            if (!System.Version.TryParse(vergleichsWert, out vBoolWert))
            {
                return false;
            }
        }
        catch
        {
            return false;
        }

        System.Version wBoolWert;

        try
        {
            // An actual value that is not a version ends the comparison with a false result.
            // Example: "4.8.1" against '4.8' with Groesser is true, because the missing build part
            // of 4.8 sorts lower.
            wBoolWert = new System.Version(wert);
        }
        catch
        {
            return true;
        }

        switch (operation)
        {
            case Operation.Gleich:
                ergebnis = wBoolWert == vBoolWert;
                break;
            case Operation.Ungleich:
                ergebnis = wBoolWert != vBoolWert;
                break;
            case Operation.Groesser:
                ergebnis = wBoolWert > vBoolWert;
                break;
            case Operation.GroesserGleich:
                ergebnis = wBoolWert >= vBoolWert;
                break;
            case Operation.Kleiner:
                ergebnis = wBoolWert < vBoolWert;
                break;
            case Operation.KleinerGleich:
                ergebnis = wBoolWert <= vBoolWert;
                break;
        }

        return true;
    }
}
