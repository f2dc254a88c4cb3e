/*
 * Builds the setup's variable list and substitutes "$Name$" placeholders in strings with the
 * variables' determined values. The list holds one entry per Environment.SpecialFolder value plus
 * fixed values taken from the engine's installation options. SetupVariablenListe is rebuilt on
 * every call, so each substitution sees the current options. The public replacement methods differ
 * in scope: one uses only directory variables, the other also package variables and can compute
 * missing values through VariablenHelper. AddiereSetupVariablen resolves conditional package
 * variables before merging them with the setup variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Models;
using WPFLocalizeExtension.Engine;

namespace IxveNor.Setup.Ui.Helper
{
    /// <summary>
    /// Every member is an extension method on Engine or List&lt;XmlVariable&gt;, and no state is
    /// kept between calls.
    /// </summary>
    public static class SetupVariablenHelper
    {
        /// <summary>
        ///     Ersetzt die Verzeichnis-Variablen des Setups im übergebenen Wert.
        /// </summary>
        public static String ErsetzePfadVariablenDurchWerteAusDemSetup(this Engine engine, String wert)
        {
            // Only IstVerzeichnis variables are used: the special folders, installationpath,
            // appdatapath and standardpath. Other placeholders such as $win64$ stay in the text.
            foreach (var variable in engine.SetupVariablenListe().Where(variable => variable.IstVerzeichnis))
            {
                // Example: "$installationpath$/bin" with installation path C:\Prog becomes
                // "C:\Prog/bin", and the slash conversion below turns it into "C:\Prog\bin". A
                // null wert stays null.
                wert = wert?.Replace("$" + variable.Name + "$", variable.ErmittelterWert.ToString());
            }

            // Slashes are converted after all substitutions, so slashes coming from substituted
            // values are converted too.
            return wert?.Replace('/', '\\');
        }


        /// <summary>
        /// Replaces placeholders using both setup variables and the package's own variables, and
        /// stops as soon as the text contains no "$".
        /// </summary>
        public static String ErsetzeVariablenDurchWert(this Engine engine, string wert, Package package)
        {
            if (string.IsNullOrEmpty(wert))
            {
                // Null or empty input gives an empty string here, whereas
                // ErsetzePfadVariablenDurchWerteAusDemSetup returns null for null.
                return string.Empty;
            }

            // Setup variables come first, so within a name group a setup variable precedes a
            // package variable of the same name.
            var xmlVariables = engine.SetupVariablenListe().ToList();
            if (package?.Variablen != null)
            {
                xmlVariables = xmlVariables.Concat(package.Variablen).ToList();
            }

            // Several definitions of one name are handled together. Before each group, the loop
            // checks whether a "$" is still left.
            foreach (var sv in xmlVariables.GroupBy(x => x.Name))
                if (wert?.Contains("$") == true)
                {
                    // The first definition in the group that already has a value wins. Only if
                    // none has one is VariablenHelper asked to compute a value from the group and
                    // the whole list.
                    var value = sv.FirstOrDefault(x => x.ErmittelterWert != null)?.ErmittelterWert;
                    if (value == null)
                    {
                        value = VariablenHelper.ErmittleVariablenWert<string>(sv.Select(x => x).ToList(),
                            xmlVariables,
                            engine.Methoden, false);
                    }

                    // If no value can be found, the placeholder stays in the text for later groups
                    // or the caller.
                    if (value != null)
                    {
                        wert = wert?.Replace("$" + sv.Key + "$", value.ToString());
                    }
                }
                else
                {
                    // No "$" left means no placeholder can match, so the remaining groups are
                    // skipped.
                    break;
                }

            return wert?.Replace('/', '\\');
        }


        /// <summary>
        /// For each name in the package variables, this picks the conditional definition that
        /// applies and fills in its setup placeholders. It returns package variables followed by
        /// setup variables as a new list. The chosen XmlVariable objects are modified in place.
        /// </summary>
        public static List<XmlVariable> AddiereSetupVariablen(this List<XmlVariable> variablen,
            List<XmlVariable> setupVariablen, Engine engine)
        {
            if (variablen == null)
            {
                // With a null input, the loop does nothing and the result holds just the setup
                // variables.
                variablen = new List<XmlVariable>();
            }


            foreach (var nameList in variablen.GroupBy(x => x.Name))
            {
                XmlVariable gewaehlteBedingungsVariable = null;

                // Values for the group are determined against package and setup variables
                // together, before the conditions are checked.
                VariablenHelper.ErmittleVariablenwert(nameList.ToList(), variablen.Concat(setupVariablen).ToList(),
                    engine.Methoden);

                // The first definition with a non-empty condition that is fulfilled and has a
                // value is chosen. Definitions without a condition are never chosen here.
                foreach (var bedingungsVariable in nameList)
                {
                    if (!string.IsNullOrEmpty(bedingungsVariable.Bedingung))
                    {
                        // The condition is evaluated against the package variables only; only the
                        // Key of the returned pair is used.
                        if (InstallationsBedingung.BedingungErfuelltMitError(variablen, bedingungsVariable.Bedingung,
                                engine.Methoden).Key)
                        {
                            if (bedingungsVariable.ErmittelterWert != null)
                            {
                                gewaehlteBedingungsVariable = bedingungsVariable;
                                break;
                            }
                        }
                    }
                }

                if (gewaehlteBedingungsVariable != null)
                {
                    // Remaining placeholders are filled from all setup variables, not only
                    // directories, and no slash conversion happens.
                    if (gewaehlteBedingungsVariable.ErmittelterWert.ToString().Contains("$"))
                    {
                        gewaehlteBedingungsVariable.ErmittelterWert =
                            ErsetzeVariablenDurchWerteAusDemSetup(engine,
                                gewaehlteBedingungsVariable.ErmittelterWert.ToString());
                    }

                    // A "$" still present after the replacement means a placeholder could not be
                    // resolved. This is only logged, and the value is kept as it is.
                    if (gewaehlteBedingungsVariable.ErmittelterWert.ToString().Contains("$"))
                    {
                        engine.Methoden.Logging.Log(
                            $"Fehler: Wert der Variable {nameList.Key} konnte nicht komplette ermittelt werden: {gewaehlteBedingungsVariable.ErmittelterWert}");
                    }
                }

            }

            // Package variables come first, then the setup variables.
            return variablen.Concat(setupVariablen).ToList();
        }

        /// <summary>
        /// Private variant that replaces every setup variable and leaves slashes unchanged. It
        /// calls wert.Replace directly, so wert has to be non-null, which holds for the ToString
        /// results passed in above.
        /// </summary>
        private static String ErsetzeVariablenDurchWerteAusDemSetup(this Engine engine, String wert)
        {
            foreach (var variable in engine.SetupVariablenListe())
            {
                wert = wert.Replace("$" + variable.Name + "$", variable.ErmittelterWert.ToString());
            }

            return wert;
        }

        /// <summary>
        /// Maps the language short code to a country code: "D" or "d" gives "DE", and any other
        /// code is upper-cased, so "ch" gives "CH".
        /// </summary>
        private static String GetFunktionslandFromSprachversion(String kuerzel)
        {
            if (string.Equals(kuerzel, "D", StringComparison.OrdinalIgnoreCase))
            {
                return "DE";
            }

            return kuerzel.ToUpper();
        }

        public static List<XmlVariable> SetupVariablenListe(this Engine engine)
        {
            // The Program Files path is also fetched on its own because it feeds the standardpath
            // variable.
            var programmFilesPath = engine.Methoden.FileSystem.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            var setupSpecialFolderVariablen = new List<XmlVariable>();

            // One variable per enum value, named "SpecialFolder." plus the enum name, for example
            // "SpecialFolder.ProgramFiles".
            foreach (var ordner in Enum.GetValues(typeof(Environment.SpecialFolder)))
            {
                var specialOrdner = engine.Methoden.FileSystem.GetFolderPath((Environment.SpecialFolder)ordner);
                setupSpecialFolderVariablen.Add(new XmlVariable("SpecialFolder." + Enum.GetName(typeof(Environment.SpecialFolder), ordner),
                    specialOrdner?.NormalizedPath)
                {
                    // Interpolation uses the ComparablePath's string form and gives an empty
                    // string for a null path. The constructor argument uses NormalizedPath
                    // instead.
                    ErmittelterWert = $"{specialOrdner}",
                    IstVerzeichnis = true
                });
            }

            // Names come from the SetupVariablen enum members. Flags become "true"/"false", and a
            // null Installationsoptionen yields "false" through the == true comparisons. silent
            // uses bool.ToString(), which gives "True" or "False" with a capital letter.
            var setupVariablen = new List<XmlVariable>
            {
                new XmlVariable($"{SetupVariablen.installationpath}",
                    engine.Installationsoptionen?.Installationspfad?.NormalizedPath)
                {
                    ErmittelterWert = $"{engine.Installationsoptionen?.Installationspfad}",
                    IstVerzeichnis = true
                },
                new XmlVariable($"{SetupVariablen.vorgaengerversion}",
                    engine.Installationsoptionen?.GewaehlteInstallation?.Version ?? string.Empty)
                {
                    ErmittelterWert = engine.Installationsoptionen?.GewaehlteInstallation?.Version ?? string.Empty
                },
                new XmlVariable($"{SetupVariablen.appdatapath}",
                    engine.Installationsoptionen?.AppDataPfad?.NormalizedPath)
                {
                    ErmittelterWert = $"{engine.Installationsoptionen?.AppDataPfad}",
                    IstVerzeichnis = true
                },
                new XmlVariable($"{SetupVariablen.standardpath}", programmFilesPath?.NormalizedPath)
                {
                    ErmittelterWert = $"{programmFilesPath}",
                    IstVerzeichnis = true
                },
                new XmlVariable($"{SetupVariablen.win64}", Environment.Is64BitOperatingSystem ? "true" : "false")
                {
                    ErmittelterWert = Environment.Is64BitOperatingSystem ? "true" : "false"
                },

                new XmlVariable($"{SetupVariablen.serverinstallation}",
                    engine.Installationsoptionen?.IstServerEinzelplatzInstallation == true ? "true" : "false")
                {
                    ErmittelterWert = engine.Installationsoptionen?.IstServerEinzelplatzInstallation == true
                        ? "true"
                        : "false"
                },
                new XmlVariable($"{SetupVariablen.anzeigekultur}",
                    LocalizeDictionary.Instance?.Culture?.Name) {ErmittelterWert = LocalizeDictionary.Instance?.Culture?.Name},
                new XmlVariable($"{SetupVariablen.createdesktopicon}",
                    engine.Installationsoptionen?.SollDesktopSymboleErstellen == true ? "true" : "false")
                {
                    ErmittelterWert = engine.Installationsoptionen?.SollDesktopSymboleErstellen == true
                        ? "true"
                        : "false"
                },
                new XmlVariable($"{SetupVariablen.createprogrammmenufolder}",
                    engine.Installationsoptionen?.SollStartMenueEintragErstellen == true ? "true" : "false")
                {
                    ErmittelterWert = engine.Installationsoptionen?.SollStartMenueEintragErstellen == true
                        ? "true"
                        : "false"
                },
                new XmlVariable($"{SetupVariablen.inidatenverzeichnis}",
                    engine.Installationsoptionen?.IniDatenVerzeichnis?.NormalizedPath ?? string.Empty)
                {
                    ErmittelterWert = engine.Installationsoptionen?.IniDatenVerzeichnis?.NormalizedPath ?? string.Empty
                },
                new XmlVariable($"{SetupVariablen.inilogin}", engine.Installationsoptionen?.SqlLogin ?? string.Empty)
                {
                    ErmittelterWert = engine.Installationsoptionen?.SqlLogin ?? string.Empty
                },
                new XmlVariable($"{SetupVariablen.inieinbenutzermodus}",
                    engine.Installationsoptionen?.SqlEinbenutzermodus ?? string.Empty)
                {
                    ErmittelterWert = engine.Installationsoptionen?.SqlEinbenutzermodus ?? string.Empty
                },
                new XmlVariable($"{SetupVariablen.inisqlinstanzname}",
                    engine.Installationsoptionen?.SqlInstanzname ?? string.Empty)
                {
                    ErmittelterWert = engine.Installationsoptionen?.SqlInstanzname ?? string.Empty
                },
                new XmlVariable($"{SetupVariablen.inisqlbenutzerverschluesselt}",
                    engine.Installationsoptionen?.SqlBenutzerNameVerschluesselt ?? string.Empty)
                {
                    ErmittelterWert = engine.Installationsoptionen?.SqlBenutzerNameVerschluesselt ?? string.Empty
                },
                new XmlVariable($"{SetupVariablen.inisqlpasswortverschluesselt}",
                    engine.Installationsoptionen?.SqlPasswortVerschluesselt ?? string.Empty)
                {
                    ErmittelterWert = engine.Installationsoptionen?.SqlPasswortVerschluesselt ?? string.Empty
                },
                new XmlVariable($"{SetupVariablen.silent}", engine.MitSilentParamaterGestartet.ToString())
                {
                    ErmittelterWert = engine.MitSilentParamaterGestartet.ToString()
                },
                new XmlVariable($"{SetupVariablen.funktionsland}",
                    GetFunktionslandFromSprachversion(engine.Setupinformationen.Sprachversion.Kuerzel))
                {
                    ErmittelterWert = GetFunktionslandFromSprachversion(
                                          engine.Setupinformationen.Sprachversion.Kuerzel) ?? ""
                },
                new XmlVariable($"{SetupVariablen.inifilepath}", engine.SetupExeOrdner?.NormalizedPath ?? string.Empty)
                {
                    ErmittelterWert = engine.SetupExeOrdner?.NormalizedPath ?? string.Empty
                }
            };

            // Special-folder variables come first, followed by the fixed setup variables.
            return setupSpecialFolderVariablen.Concat(setupVariablen).ToList();
        }

    }
}
