/*
 * Reads INI files into section/entry collections, looks up typed values and product flags in them,
 * and writes package-defined INI entries to disk. Writing goes through the engine's shared
 * GefundenerIniDateiInhalt collection. New or changed values are merged there first, so later
 * packages see earlier writes, and only then sent to the engine's INI file service. Data directory
 * replacement and the SQLSERVER rewrite both depend on whether the engine was started with INI
 * file settings. Reading and writing both log each step through the engine's logging.
 */
using IxveNor.Cryptography;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Models;
using System;
using System.IO;
using System.Linq;

namespace IxveNor.Setup.Ui.Helper
{
    public static class IniDateiHelper
    {
        /// <summary>
        /// Runs the single-file overload below for every file in the collection. A null collection
        /// is ignored, and the keys are copied with ToList before the loop starts.
        /// </summary>
        public static void ErsetzeDatenverzeichnis(this IniFileContentFromPath gefundenerIniDateiInhalt, Engine engine)
        {
            if (engine.MitIniDateiEinstellungenGestartet == false || string.IsNullOrEmpty(engine.Setupinformationen?.IniDatenverzeichnis))
            {
                return;
            }
            gefundenerIniDateiInhalt?.Keys.ToList().ForEach(path =>
            {
                ErsetzeDatenverzeichnis(gefundenerIniDateiInhalt[path], engine);
            });
        }


        /// <summary>
        /// Replaces the value of the "pfad" key in the "daten" section with the engine's INI data
        /// directory. Section and key names are compared case-insensitively, and the key keeps its
        /// original spelling. Nothing is done unless the engine was started with INI settings and
        /// the directory is non-empty.
        /// </summary>
        public static void ErsetzeDatenverzeichnis(this IniFileContent iniFileContent, Engine engine)
        {
            if (engine.MitIniDateiEinstellungenGestartet == false || string.IsNullOrEmpty(engine.Setupinformationen?.IniDatenverzeichnis))
            {
                return;
            }
            foreach (var abschnitt in iniFileContent.Keys)
            {
                if (abschnitt.ToLower() == "daten")
                {
                    var schluesselWertPaare = iniFileContent[abschnitt];
                    // The section is rebuilt into a new list rather than edited during ForEach,
                    // which keeps the entry order. Clear and AddRange then swap the contents in
                    // place, so other holders of the same section list see the change.
                    var neueEintraege = new IniFileSection();
                    schluesselWertPaare.ForEach(schluesselWertPaar =>
                    {
                        if (schluesselWertPaar.Key.ToLower() == "pfad")
                        {
                            engine.Methoden.Logging.Log("Ersetze Datenpfad für Ini-Datei von " + schluesselWertPaar.Value + " in " + engine.Setupinformationen.IniDatenverzeichnis + ".");
                            neueEintraege.Add(new IniFileEntry(schluesselWertPaar.Key, engine.Setupinformationen.IniDatenverzeichnis));
                        }
                        else
                        {
                            neueEintraege.Add(schluesselWertPaar);
                        }
                    });

                    schluesselWertPaare.Clear();
                    schluesselWertPaare.AddRange(neueEintraege);
                }
            }
        }

        /// <summary>
        /// Builds an IniFileContent with one element per section name that the INI service reports,
        /// holding that section's entries. A file without sections gives an empty result, not null.
        /// </summary>
        public static IniFileContent LiesIniDatei(ComparablePath iniDateiPfad, EngineBase engine)
        {
            engine.Methoden.Logging.Log($"Lese Ini-Datei \"{iniDateiPfad}\".");

            var ergebnis = new IniFileContent();

            var abschnitte = engine.Methoden.IniFile.HoleAbschnittNamen(iniDateiPfad);

            if (abschnitte.Any())
            {
                var delimiter = ", ";
                engine.Methoden.Logging.Log($"Gefundene Abschnitte in der Ini-Datei: {string.Join(delimiter, abschnitte)}.");

                abschnitte.ForEach(sektion =>
                {
                    engine.Methoden.Logging.Log("Lese Abschnitt: " + sektion + ".");
                    var werte = engine.Methoden.IniFile.HoleWerte(sektion, iniDateiPfad);
                    // The values may be null, so only the logging is guarded. The section is still
                    // added with whatever HoleWerte returned, including null.
                    werte?.ForEach(eintrag =>
                    {
                        engine.Methoden.Logging.Log("Wert " + eintrag.Key + " gefunden: " + eintrag.Value + ".");
                    });

                    ergebnis.Add(sektion, werte);

                    engine.Methoden.Logging.Log("Lesen des Abschnittes " + sektion + " beendet.");
                });
            }
            else
            {
                engine.Methoden.Logging.Log("Keine Abschnitte in der Ini-Datei gefunden.");
            }

            engine.Methoden.Logging.Log($"Lesen der Ini-Datei \"{iniDateiPfad}\" beendet.");

            return ergebnis;
        }

        /// <summary>
        /// Writes every IniFiles entry of the package whose condition holds. Each entry is merged
        /// into the engine's found-content cache, keyed by resolved path, then section, then key,
        /// before the single value is written to disk.
        /// </summary>
        public static void SchreibeIniDatei(this Package package, Engine engine)
        {
            engine.Methoden.Logging.Log("Schreibe Ini-Dateien");

            if (package.IniFiles == null || package.IniFiles.Count < 1)
            {
                engine.Methoden.Logging.Log("Keine Ini-Datei zum anlegen definiert gefunden");
                return;
            }

            var existingItems = engine.GefundenerIniDateiInhalt;
            // The first package or feature anywhere in the package tree that has database
            // settings. It decides how SQLSERVER values are written further down.
            var packageWithDbSettings = PackageHelper.AllePackagesUndFeatures(engine.Packages).FirstOrDefault(x => x.DatenbankEinstellungen != null);

            foreach (var iniEintrag in package.IniFiles)
            {
                var pfad = Path.Combine(SetupVariablenHelper.ErsetzePfadVariablenDurchWerteAusDemSetup(engine, iniEintrag.Directory), iniEintrag.Name);
                var section = iniEintrag.Section;
                engine.Methoden.Logging.Log("Starte Schreiben der Ini-Datei \"" + iniEintrag.Name + "\" - \"" + pfad + "\" - \"" + iniEintrag.Section + "\" - \"" + iniEintrag.Key + "\" - \"" + iniEintrag.Value + "\"");

                // An entry is skipped only if the path, the section and the key (ignoring case)
                // already exist and Overwrite is false. A missing file or section never causes a
                // skip.
                if (existingItems.ContainsKey(pfad) && existingItems[pfad].ContainsKey(section) && existingItems[pfad][section].Any(x => string.Equals(x.Key, iniEintrag.Key, StringComparison.OrdinalIgnoreCase)) && !iniEintrag.Overwrite)
                {
                    engine.Methoden.Logging.Log("Ini-Eintrag \"" + iniEintrag.Key + "\" bereits vorhanden und soll nicht überschrieben werden - überspringe Schreiben der Ini-Datei.");
                    continue;
                }

                var bedingungErfuellt = true;
                if (string.IsNullOrEmpty(iniEintrag.Condition) == false)
                {
                    bedingungErfuellt = InstallationsBedingung.BedingungErfuellt(iniEintrag.Condition, SetupVariablenHelper.SetupVariablenListe(engine), engine.Methoden);
                }

                if (bedingungErfuellt)
                {
                    if (existingItems.ContainsKey(pfad) == false)
                    {
                        // The cache entries are created on demand, so writing a file that was
                        // never read still registers it for later lookups.
                        existingItems.Add(pfad, new IniFileContent());
                    }

                    var item = existingItems[pfad];
                    if (item.ContainsKey(section) == false)
                    {
                        item.Add(section, new IniFileSection());
                    }

                    var section2 = item[section];
                    var eintrag = section2.FirstOrDefault(item1 => item1.Key == iniEintrag.Key);
                    if (eintrag == null)
                    {
                        // Single quotes in the defined value become double quotes before setup
                        // variables are substituted, so 'abc' is stored as "abc".
                        eintrag = new IniFileEntry(iniEintrag.Key, SetupVariablenHelper.ErsetzeVariablenDurchWert(engine, iniEintrag.Value.Replace('\'', '\"'), package));
                        section2.Add(eintrag);
                    }
                    else
                    {
                        eintrag.Value = SetupVariablenHelper.ErsetzeVariablenDurchWert(engine, iniEintrag.Value.Replace('\'', '\"'), package);
                    }

                    try
                    {
                        if (engine.TestMode)
                        {
                            // In test mode the cache has already been updated, but nothing is
                            // written to disk and the closing log line is skipped.
                            continue;
                        }
                        var value = eintrag.Value;
                        // Applies only when the engine was not started with INI settings. If no
                        // database package is planned for installation, every SQLSERVER value is
                        // written as an empty quoted string. Otherwise the Name key gets a local
                        // prefix: "INST" is stripped to INST and written as "(local)\INST".
                        if (section == "SQLSERVER" && engine.MitIniDateiEinstellungenGestartet == false)
                        {
                            var dbSystemSetup = packageWithDbSettings;
                            if (dbSystemSetup == null || dbSystemSetup.GeplanterStatus != GeplanterStatus.Installieren)
                            {
                                value = "\"\"";
                            }
                            else
                            {
                                if (eintrag.Key == "Name")
                                {
                                    value = value.Trim('"').Trim('\'');
                                    value = "\"(local)\\" + value + "\"";
                                }
                            }

                        }

                        engine.Methoden.Logging.Log("Beende Schreiben der Ini-Datei \"" + iniEintrag.Name + "\" - \"" + pfad + "\" - \"" + iniEintrag.Section + "\" - \"" + iniEintrag.Key + "\" - \"" + iniEintrag.Value + "\"");

                        engine.Methoden.IniFile.SchreibeIniDateiWert(section, eintrag.Key, value, new ComparablePath(pfad));
                    }
                    catch (Exception ex)
                    {
                        engine.Methoden.Logging.Log($"Fehler beim Schreiben der Ini-Datei \"{iniEintrag.Name}\" - \"{iniEintrag.Section}\" - \"{iniEintrag.Key}\"\r\n{ex}");
                    }
                }
            }
        }

        /// <summary>
        /// Returns standardWert if the section is missing or no key equals wertName exactly.
        /// Otherwise the matched value is trimmed of spaces and quotes. A value that is blank or
        /// equals platzHalter (ignoring case) falls back to standardWert.ToString(). The result is
        /// converted with Convert.ChangeType, so with Typ int, the value ' "42" ' yields 42.
        /// </summary>
        public static Typ HoleIniWert<Typ>(this IniFileContent iniFileContent, string abschnittName, string wertName, Typ standardWert, string platzHalter = null)
        {
            IniFileSection abschnitt = null;
            if (iniFileContent.ContainsKey(abschnittName))
            {
                abschnitt = iniFileContent[abschnittName];
            }

            string gefundenerWert = null;
            if (abschnitt == null || abschnitt.All(entry => entry.Key != wertName))
            {
                return standardWert;
            }

            gefundenerWert = abschnitt.First(wp => wp.Key.Equals(wertName, StringComparison.InvariantCultureIgnoreCase)).Value?.Trim().Trim('"').Trim();
            gefundenerWert = !string.IsNullOrWhiteSpace(gefundenerWert) && (string.IsNullOrWhiteSpace(platzHalter) || !gefundenerWert.Equals(platzHalter, StringComparison.InvariantCultureIgnoreCase)) ? gefundenerWert : standardWert.ToString();

            return (Typ)Convert.ChangeType(gefundenerWert, typeof(Typ));
        }

        /// <summary>
        /// Looks in the Produkte section for the first key that packageId starts with (ignoring
        /// case). Key "ABC" matches package "abc.Client". A value of "true" or "false", quoted or
        /// not, is returned. Any other value throws a FormatException. With no section or no
        /// matching key the result is true, so products are selected by default.
        /// </summary>
        public static bool HoleProduktAuswahl(this IniFileContent iniFileContent, string packageId)
        {
            if (iniFileContent.ContainsKey("Produkte"))
            {
                var abschnitt = iniFileContent["Produkte"];
                var produkt = abschnitt?.FirstOrDefault(p => packageId?.StartsWith(p.Key, StringComparison.InvariantCultureIgnoreCase) ?? false);
                if (produkt != null)
                {
                    if (bool.TryParse(produkt.Value.Trim('"'), out var wert))
                    {
                        return wert;
                    }
                    throw new FormatException($"Der Wert für das Produkt \"{produkt.Key}\" ist kein booleischer Wert");
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the same prefix match as HoleProduktAuswahl, but only reports whether a key exists.
        /// The result is false for an empty id, a missing section or a null section.
        /// </summary>
        public static bool IstProduktVorhanden(this IniFileContent iniFileContent, string packageId)
        {
            if (!string.IsNullOrEmpty(packageId))
            {
                if (iniFileContent.ContainsKey("Produkte"))
                {
                    var abschnitt = iniFileContent["Produkte"];
                    if (abschnitt == null)
                    {
                        return false;
                    }

                    return abschnitt.Any(p => packageId?.StartsWith(p.Key, StringComparison.InvariantCultureIgnoreCase) ?? false);
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves the directory variables and appends the file name, in the same way
        /// SchreibeIniDatei builds its cache key.
        /// </summary>
        public static ComparablePath GetRealPathFromIniFileDefinition(IniFileDefinition iniFileDefinition, Engine engine)
        {
            return new ComparablePath(Path.Combine(SetupVariablenHelper.ErsetzePfadVariablenDurchWerteAusDemSetup(engine, iniFileDefinition.Directory), iniFileDefinition.Name));
        }
    }
}
