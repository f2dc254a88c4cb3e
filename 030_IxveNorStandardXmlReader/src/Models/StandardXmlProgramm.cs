/*
 * Converts program names from the XML to StandardXmlProgramm values and back. GetPrograms converts
 * each name through GetProgramEnum, which matches case-insensitively and yields Unknown for
 * anything unrecognized. GetProgramText returns the upper-case name. The two round-trip, including
 * Unknown to an empty string and back. GetValidPrograms lists the five concrete programs, leaving
 * out Standard, Alle_Db and Unknown.
 */
using System;
using System.Collections.Generic;

namespace IxveNor.StandardXmlReader.Models
{
    public enum StandardXmlProgramm
    {
        /// <summary>
        /// Unknown is -1 and no member has 0, so default(StandardXmlProgramm) matches no named
        /// value.
        /// </summary>
        Unknown = -1,
        Fakt = 1,
        Kasse = 2,
        Rewe = 3,
        ArtikelMan = 4,
        LohnCh = 5,
        Standard = 6,
        Alle_Db = 7,
    }

    public static class StandardXmlProgramCollector
    {
        public static List<StandardXmlProgramm> GetPrograms(List<string> programmStrings)
        {
            var programs = new List<StandardXmlProgramm>();
            // Keeps input order and duplicates; each string yields exactly one entry, so the
            // result has as many items as the input.
            foreach (var programmString in programmStrings)
            {
                programs.Add(GetProgramEnum(programmString));
            }

            return programs;
        }

        public static StandardXmlProgramm GetProgramEnum(string programmString)
        {
            // special case, the name contains a space and cannot be parsed as enum
            if (programmString.Equals("ALLE DB", StringComparison.OrdinalIgnoreCase))
            {
                return StandardXmlProgramm.Alle_Db;
            }

            // TryParse with ignoreCase maps "rewe" or "REWE" to Rewe. It also accepts numeric
            // text, so "3" becomes Rewe, and an empty string fails and gives Unknown.
            if (!Enum.TryParse(programmString, true, out StandardXmlProgramm programm))
            {
                return StandardXmlProgramm.Unknown;
            }

            return programm;
        }

        /// <summary>
        /// Builds a new list on each call, so callers may change it without side effects.
        /// </summary>
        public static List<StandardXmlProgramm> GetValidPrograms()
        {
            return new List<StandardXmlProgramm>
            {
                StandardXmlProgramm.Fakt,
                StandardXmlProgramm.Kasse,
                StandardXmlProgramm.Rewe,
                StandardXmlProgramm.ArtikelMan,
                StandardXmlProgramm.LohnCh,
            };
        }

        /// <summary>
        /// Text values match what GetProgramEnum accepts: "ALLE DB" goes through the special case,
        /// and the others parse back ignoring case.
        /// </summary>
        public static string GetProgramText(this StandardXmlProgramm standardXmlProgramm)
        {
            switch (standardXmlProgramm)
            {
                case StandardXmlProgramm.Unknown:
                    return string.Empty;
                case StandardXmlProgramm.Fakt:
                    return "FAKT";
                case StandardXmlProgramm.Kasse:
                    return "KASSE";
                case StandardXmlProgramm.Rewe:
                    return "REWE";
                case StandardXmlProgramm.ArtikelMan:
                    return "ARTIKELMAN";
                case StandardXmlProgramm.LohnCh:
                    return "LOHNCH";
                case StandardXmlProgramm.Standard:
                    return "STANDARD";
                case StandardXmlProgramm.Alle_Db:
                    return "ALLE DB";
                default:
                    // Reached for numbers that match no member, for example 0 from
                    // default(StandardXmlProgramm).
                    throw new ArgumentOutOfRangeException(nameof(standardXmlProgramm), standardXmlProgramm.ToString());
            }
        }
    }
}
