/*
 * Reads and writes INI files through ini-parser, going back to disk on every call, so nothing is
 * cached between calls. Each public method loads the file with LiesIniDatei, which yields null for
 * a null path or a missing file. Every load and save gets a fresh parser from NeuerParser, so
 * reading and writing share one configuration. Reads map the parsed model to section names, an
 * IniFileSection of entries, or one value. The write changes one value in the loaded model and
 * saves the whole file back.
 */
using IniParser;
using IniParser.Model;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Setup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace IxveNor.Setup.Share.Models.External
{
    /// <summary>
    /// INI access with ini-parser, lenient like the Windows profile functions: names ignore case,
    /// duplicates and unreadable lines are tolerated, a missing file reads as empty and is created
    /// on the first write.
    /// </summary>
    public class IniFileMethods : IIniFile
    {
        public List<string> HoleAbschnittNamen(ComparablePath iniDateiPfad)
        {
            return LiesIniDatei(iniDateiPfad)?.Sections.Select(x => x.SectionName).ToList() ?? new List<string>();
        }

        /// <summary>
        /// Null when the file or the section does not exist.
        /// </summary>
        public IniFileSection HoleWerte(string abschnittName, ComparablePath iniDateiPfad)
        {
            var abschnitt = LiesIniDatei(iniDateiPfad)?.Sections.GetSectionData(abschnittName);
            if (abschnitt == null) return null;

            var werte = new IniFileSection();
            werte.AddRange(abschnitt.Keys.Select(x => new IniFileEntry(x.KeyName, x.Value)));
            return werte;
        }

        public string HoleIniDateiWert(string abschnittName, string wertName, string standardWert, ComparablePath iniDateiPfad)
        {
            var abschnitt = LiesIniDatei(iniDateiPfad)?.Sections.GetSectionData(abschnittName);
            // The '== true' turns the null from a missing file or section into false, so
            // standardWert comes back then, just as it does for a missing key.
            return abschnitt?.Keys.ContainsKey(wertName) == true ? abschnitt.Keys[wertName] : standardWert;
        }

        public bool SchreibeIniDateiWert(string abschnittName, string wertName, string wert, ComparablePath iniDateiPfad)
        {
            try
            {
                var daten = LiesIniDatei(iniDateiPfad) ?? new IniData();
                // The indexers add the section and the key when they are absent, so a value for a
                // new file or section needs no separate create step.
                daten[abschnittName][wertName] = wert;
                NeuerParser().WriteFile(iniDateiPfad.NormalizedPath, daten, Encoding.Default);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static IniData LiesIniDatei(ComparablePath iniDateiPfad)
        {
            return iniDateiPfad?.Exists() == true ? NeuerParser().ReadFile(iniDateiPfad.NormalizedPath, Encoding.Default) : null;
        }

        private static FileIniDataParser NeuerParser()
        {
            var parser = new FileIniDataParser();
            var konfiguration = parser.Parser.Configuration;
            konfiguration.CaseInsensitive = true;
            konfiguration.AllowDuplicateKeys = true;
            konfiguration.AllowDuplicateSections = true;
            konfiguration.SkipInvalidLines = true;
            // Values are written as key=value, with no spaces around the equals sign.
            konfiguration.AssigmentSpacer = string.Empty;
            return parser;
        }
    }
}
