/*
 * Checks the condition language that InstallationsBedingung evaluates against installer variables.
 * Conditions use $Name$ placeholders, compare with =, !=, <>, <, > and >=, and combine comparisons
 * with AND and OR. Values compare as numbers, versions or text. The file also checks how syntax
 * errors and unknown variables are reported.
 */
using System;
using System.Collections.Generic;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Models.Helper;
using Xunit;

namespace IxveNor.Tests.SetupShare
{
    public class InstallationsBedingungTests
    {
        /// <summary>
        /// HasDotNetMinVersionVariable takes its value from EvaluationValue rather than from a text
        /// value.
        /// </summary>
        private static readonly List<XmlVariable> Variablen = new List<XmlVariable>
        {
            new XmlVariable("Version", "2.5.1"),
            new XmlVariable("Anzahl", "7"),
            new XmlVariable("Win64", "true"),
            new XmlVariable("Sprache", "DE"),
            new HasDotNetMinVersionVariable { Name = "DotNet", EvaluationValue = true }
        };

        /// <summary>
        /// "2.5.1" is compared as a version, so it lies below "2.10", where plain text comparison
        /// would put it above. "DE" &lt;&gt; 'de' holds, so text equality is case-sensitive.
        /// Comparing text with an unquoted 1 is false rather than an error.
        /// </summary>
        [Theory]
        [InlineData("$Anzahl$ > 5 AND $Sprache$ = 'DE'", true)]
        [InlineData("$Anzahl$ >= 8 OR $Win64$ = 'true'", true)]
        [InlineData("$Anzahl$ >= 8 AND $Win64$ = 'true'", false)]
        [InlineData("$Version$ >= '2.5' AND $Version$ < '2.10'", true)]
        [InlineData("$Sprache$ != 'EN' AND $Sprache$ <> 'de'", true)]
        [InlineData("$Win64$ = 'false'", false)]
        [InlineData("$Sprache$ = 1", false)]
        [InlineData("$DotNet$ = 'true'", true)]
        public void BedingungenMitUndOderUndVergleichsarten(string bedingung, bool erwartet)
        {
            Assert.Equal(erwartet, InstallationsBedingung.BedingungErfuellt(Variablen, bedingung, null));
        }

        [Fact]
        public void SyntaxfehlerUndUnbekannteVariablen()
        {
            // In order: a missing right side, a chained comparison, and an unknown variable are
            // rejected, while $installationpath$ counts as known without being in the list.
            Assert.False(InstallationsBedingung.PruefeSyntax(Variablen, "$Anzahl$ > 5 AND $Sprache$"));
            Assert.False(InstallationsBedingung.PruefeSyntax(Variablen, "$Anzahl$ = 1 = 2"));
            Assert.False(InstallationsBedingung.PruefeSyntax(Variablen, "$Unbekannt$ = 1"));
            Assert.True(InstallationsBedingung.PruefeSyntax(Variablen, "$installationpath$ = 'x'"));

            // BedingungErfuellt throws FormatException for a comparison without an operator,
            // including through the overload that takes a single variable.
            Assert.Throws<FormatException>(() => InstallationsBedingung.BedingungErfuellt(Variablen, "$Anzahl$ 5", null));
            Assert.Throws<FormatException>(() => InstallationsBedingung.BedingungErfuellt(new XmlVariable("Anzahl", "7"), "$Anzahl$", null));
            // The MitError variant returns a pair instead: false, and a message naming the unknown
            // variable.
            var fehler = InstallationsBedingung.BedingungErfuelltMitError(Variablen, "$Unbekannt$ = 1", null);
            Assert.False(fehler.Key);
            Assert.Contains("Unbekannt", fehler.Value);
            // An ordering comparison on text that is neither a number nor a version fails.
            Assert.False(InstallationsBedingung.BedingungErfuelltMitError(Variablen, "$Sprache$ > 'A'", null).Key);
            // Without EvaluationValue set, the variable does not count as true.
            Assert.False(InstallationsBedingung.BedingungErfuellt(new List<XmlVariable> { new HasDotNetMinVersionVariable { Name = "DotNet" } }, "$DotNet$ = 'true'", null));
        }
    }
}
