/*
 * Checks the fixed language tables of StandardLanguageManager: identifiers per region, display
 * names, and conversion between identifiers and legacy culture names.
 */
using System;
using System.Linq;
using IxveNor.Translation;
using Xunit;

namespace IxveNor.Tests.Translation
{
    public class StandardLanguageManagerTests
    {
        [Fact]
        public void RegionTablesListLanguagesPerRegion()
        {
            // Region codes match regardless of case, so "at" finds Deutsch-AT; CH and DE list the
            // same four languages apart from the German variant.
            Assert.Equal("Deutsch-AT", StandardLanguageManager.GetDefaultIdentifier("at"));
            Assert.Equal(new[] { "Deutsch-CH", "English", "Français", "Italiano" }, StandardLanguageManager.GetStandardIdentifiers("CH"));
            Assert.Equal(new[] { "Deutsch-DE", "English", "Français", "Italiano" }, StandardLanguageManager.GetStandardIdentifiers("DE"));
            // DE has only Deutsch-DE free of license, while CH has all four.
            Assert.Equal(new[] { "Deutsch-DE" }, StandardLanguageManager.GetLizenzFreeIdentifiers("DE"));
            Assert.Equal(4, StandardLanguageManager.GetLizenzFreeIdentifiers("CH").Count());
            // The display name drops the region and ignores case.
            Assert.Equal("Deutsch", StandardLanguageManager.GetDisplayName("deutsch-ch"));
            Assert.Equal("English", StandardLanguageManager.GetDisplayName("English"));
        }

        [Fact]
        public void UnknownRegionThrows()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => StandardLanguageManager.GetDefaultIdentifier("FR"));
            // GetStandardIdentifiers checks the region only when enumerated, so the exception
            // comes from ToList and not from the call. GetDefaultIdentifier throws at once, and a
            // null region also throws.
            var lazy = StandardLanguageManager.GetStandardIdentifiers("FR");
            Assert.Throws<ArgumentOutOfRangeException>(() => lazy.ToList());
            Assert.Throws<ArgumentOutOfRangeException>(() => StandardLanguageManager.GetLizenzFreeIdentifiers(null).ToList());
        }

        [Fact]
        public void LegacyCulturesMapBothWays()
        {
            // Known cultures map without regard to case, and unknown ones such as es-ES pass
            // through unchanged. The way back is not a round trip: English gives en-GB, and an
            // unknown identifier gives de-DE.
            Assert.Equal("English", StandardLanguageManager.ConvertLegacyCultureToIdentifier("en-US"));
            Assert.Equal("Deutsch-CH", StandardLanguageManager.ConvertLegacyCultureToIdentifier("DE-ch"));
            Assert.Equal("es-ES", StandardLanguageManager.ConvertLegacyCultureToIdentifier("es-ES"));
            Assert.Equal("en-GB", StandardLanguageManager.ConvertIdentifierToLegacyCulture("English"));
            Assert.Equal("it-CH", StandardLanguageManager.ConvertIdentifierToLegacyCulture("Italiano"));
            Assert.Equal("de-DE", StandardLanguageManager.ConvertIdentifierToLegacyCulture("Español"));
            Assert.Equal(StandardLanguageManager.LegacySprache.FRT, StandardLanguageManager.ConvertLegacyCultureToLegacySprache("fr-FR"));
            // A culture without a legacy language gives null.
            Assert.Null(StandardLanguageManager.ConvertLegacyCultureToLegacySprache("es-ES"));
        }
    }
}
