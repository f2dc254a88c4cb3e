/*
 * Fixed catalogue of supported languages and regions. Identifiers are the names Deutsch-DE,
 * Deutsch-AT, Deutsch-CH, English, Français and Italiano, and regions are DE, AT and CH. The
 * methods map regions to default and offered identifiers and identifiers to display names. They
 * also convert between identifiers, older culture names such as de-CH and the LegacySprache enum.
 * Every comparison goes through IsSame, so matching ignores case.
 */
using System;
using System.Collections.Generic;

namespace IxveNor.Translation
{
    public static class StandardLanguageManager
    {
        /// <summary>
        /// TranslationFileRepository treats this as the source language, which needs no translation
        /// file.
        /// </summary>
        public const string DeutschDE = "Deutsch-DE";

        public const string DeutschCH = "Deutsch-CH";

        public const string DeutschAT = "Deutsch-AT";

        public const string Englisch = "English";

        public const string Franzoesisch = "Français";

        public const string Italienisch = "Italiano";

        /// <summary>
        /// Region codes accepted, case-insensitively, by the region-based methods.
        /// </summary>
        private const string RegionDE = "DE";

        private const string RegionCH = "CH";

        private const string RegionAT = "AT";

        private const string DisplaNameDeutsch = "Deutsch";

        /// <summary>
        /// Culture names accepted by the conversion methods, grouped by language.
        /// </summary>
        private const string LegacyDEDE = "de-DE";

        private const string LegacyDEAT = "de-AT";

        private const string LegacyDECH = "de-CH";

        private const string LegacyEN = "en";

        private const string LegacyENGB = "en-GB";

        private const string LegacyENUS = "en-US";

        private const string LegacyFR = "fr";

        private const string LegacyFRCH = "fr-CH";

        private const string LegacyFRFR = "fr-FR";

        private const string LegacyIT = "it";

        private const string LegacyITCH = "it-CH";

        private const string LegacyITIT = "it-IT";

        /// <summary>
        /// All three German variants share the display name Deutsch; any other value, including
        /// null or an unknown name, comes back unchanged.
        /// </summary>
        public static string GetDisplayName(string identifier)
        {
            if (IsSame(identifier, DeutschDE) || IsSame(identifier, DeutschAT) || IsSame(identifier, DeutschCH))
            {
                return DisplaNameDeutsch;
            }

            return identifier;
        }

        /// <summary>
        /// Region is matched case-insensitively, so de gives Deutsch-DE; any other region,
        /// including null, throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetDefaultIdentifier(string region)
        {
            if (IsSame(region, RegionDE))
            {
                return DeutschDE;
            }

            if (IsSame(region, RegionAT))
            {
                return DeutschAT;
            }

            if (IsSame(region, RegionCH))
            {
                return DeutschCH;
            }

            throw new ArgumentOutOfRangeException(nameof(region), region, "Region unbekannt");
        }

        /// <summary>
        /// This is an iterator, so nothing runs, and an unknown region does not throw, until the
        /// result is enumerated. A known region yields four identifiers: its German variant first,
        /// then English, Français and Italiano.
        /// </summary>
        public static IEnumerable<string> GetStandardIdentifiers(string region)
        {
            if (IsSame(region, RegionDE))
            {
                yield return DeutschDE;
            }
            else if (IsSame(region, RegionAT))
            {
                yield return DeutschAT;
            }
            else if (IsSame(region, RegionCH))
            {
                yield return DeutschCH;
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(region), region, "Region unbekannt");
            }

            yield return Englisch;
            yield return Franzoesisch;
            yield return Italienisch;
        }

        /// <summary>
        /// Also deferred until enumeration. DE and AT yield only their German variant, while CH
        /// yields all four languages.
        /// </summary>
        public static IEnumerable<string> GetLizenzFreeIdentifiers(string region)
        {
            if (IsSame(region, RegionDE))
            {
                yield return DeutschDE;
            }
            else if (IsSame(region, RegionAT))
            {
                yield return DeutschAT;
            }
            else if (IsSame(region, RegionCH))
            {
                yield return DeutschCH;
                yield return Englisch;
                yield return Franzoesisch;
                yield return Italienisch;
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(region), region, "Region unbekannt");
            }
        }

        /// <summary>
        /// Several culture names fold into one identifier, e.g. en, en-GB and en-US all give
        /// English; an unrecognised name is returned as is.
        /// </summary>
        public static string ConvertLegacyCultureToIdentifier(string legacyCulture)
        {
            if (IsSame(LegacyDEDE, legacyCulture))
            {
                return DeutschDE;
            }

            if (IsSame(LegacyDEAT, legacyCulture))
            {
                return DeutschAT;
            }

            if (IsSame(LegacyDECH, legacyCulture))
            {
                return DeutschCH;
            }

            if (IsSame(LegacyENGB, legacyCulture) || IsSame(LegacyENUS, legacyCulture) || IsSame(LegacyEN, legacyCulture))
            {
                return Englisch;
            }

            if (IsSame(LegacyFRCH, legacyCulture) || IsSame(LegacyFRFR, legacyCulture) || IsSame(LegacyFR, legacyCulture))
            {
                return Franzoesisch;
            }

            if (IsSame(LegacyITCH, legacyCulture) || IsSame(LegacyITIT, legacyCulture) || IsSame(LegacyIT, legacyCulture))
            {
                return Italienisch;
            }

            return legacyCulture;
        }

        /// <summary>
        /// Each identifier maps to one fixed culture, so round trips lose detail: fr-FR becomes
        /// Français and then fr-CH. Unknown identifiers, including null, fall back to de-DE.
        /// </summary>
        public static string ConvertIdentifierToLegacyCulture(string identifier)
        {
            if (IsSame(DeutschDE, identifier))
            {
                return LegacyDEDE;
            }

            if (IsSame(DeutschAT, identifier))
            {
                return LegacyDEAT;
            }

            if (IsSame(DeutschCH, identifier))
            {
                return LegacyDECH;
            }

            if (IsSame(Englisch, identifier))
            {
                return LegacyENGB;
            }

            if (IsSame(Franzoesisch, identifier))
            {
                return LegacyFRCH;
            }

            if (IsSame(Italienisch, identifier))
            {
                return LegacyITCH;
            }

            return LegacyDEDE;
        }

        /// <summary>
        /// Uses the same culture groups as ConvertLegacyCultureToIdentifier, but unknown names give
        /// null rather than the input.
        /// </summary>
        public static LegacySprache? ConvertLegacyCultureToLegacySprache(string legacyCulture)
        {
            if (IsSame(LegacyDEDE, legacyCulture))
            {
                return LegacySprache.DEU;
            }

            if (IsSame(LegacyDEAT, legacyCulture))
            {
                return LegacySprache.DAT;
            }

            if (IsSame(LegacyDECH, legacyCulture))
            {
                return LegacySprache.DCH;
            }

            if (IsSame(LegacyENGB, legacyCulture) || IsSame(LegacyENUS, legacyCulture) || IsSame(LegacyEN, legacyCulture))
            {
                return LegacySprache.ENG;
            }

            if (IsSame(LegacyFRCH, legacyCulture) || IsSame(LegacyFRFR, legacyCulture) || IsSame(LegacyFR, legacyCulture))
            {
                return LegacySprache.FRT;
            }

            if (IsSame(LegacyITCH, legacyCulture) || IsSame(LegacyITIT, legacyCulture) || IsSame(LegacyIT, legacyCulture))
            {
                return LegacySprache.ITT;
            }

            return null;
        }

        /// <summary>
        /// Ordinal and case-insensitive. Two nulls count as equal, but every constant here is
        /// non-null, so a null argument never matches.
        /// </summary>
        private static bool IsSame(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Implicit values follow declaration order, ENG being 0 and DCH 5, so reordering members
        /// changes their numbers.
        /// </summary>
        public enum LegacySprache
        {
            ENG,

            FRT,

            ITT,

            DEU,

            DAT,

            DCH,
        }
    }
}
