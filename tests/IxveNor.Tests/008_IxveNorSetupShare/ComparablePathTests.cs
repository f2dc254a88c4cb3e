/*
 * Shows how ComparablePath normalises path text, compares paths without regard to case and offers
 * the usual path operations on Windows-style and Unix-style input. It checks the file name,
 * extension, directory, combine, prefix test, prefix trimming and parent operations.
 */
using System.Linq;
using IxveNor.Setup.Share.Models.Setup;
using Xunit;

namespace IxveNor.Tests.SetupShare
{
    public class ComparablePathTests
    {
        [Fact]
        public void NormalisiertLaufwerkUndNetzwerkpfade()
        {
            // Example: " C:dir\\sub\ " loses its outer spaces and trailing separator, gains a
            // backslash after C:, and has the doubled separator collapsed, giving C:\dir\sub.
            Assert.Equal(@"C:\dir\sub", new ComparablePath(@" C:dir\\sub\ ").NormalizedPath);
            Assert.Equal(@"C:\", new ComparablePath("C:").NormalizedPath);
            // The leading pair of a network path is kept while the doubled separator later in the
            // path is collapsed.
            Assert.Equal(@"\\srv\share\a", new ComparablePath(@"\\srv\\share\a").NormalizedPath);
            Assert.True(ComparablePath.IsNullOrEmpty(new ComparablePath((string)null)));
        }

        [Fact]
        public void VergleichtVerbindetUndFindetElternAufUnixPfaden()
        {
            var datei = new ComparablePath("/tmp/Setup/Daten/Datei.TXT");
            var basis = new ComparablePath("/tmp/Setup");

            Assert.True(datei.Equals("/TMP/setup/daten/datei.txt"));
            // The extension comes back in lower case, while GetFileName keeps the original case.
            Assert.Equal(".txt", datei.GetExtension());
            Assert.Equal("Datei.TXT", datei.GetFileName().NormalizedPath);
            Assert.Equal("/tmp/Setup/Daten", datei.GetDirectoryName().NormalizedPath);
            Assert.True(basis.Combine("Daten", "Datei.TXT").IsEqual(datei));
            Assert.True(datei.StartsWith(basis));
            // The prefix matches without regard to case, and its separator is dropped, leaving a
            // relative path.
            Assert.Equal("Daten/Datei.TXT", datei.TrimFromStart("/TMP/SETUP").NormalizedPath);
            Assert.Equal("/tmp/Setup", new ComparablePath("/tmp/Setup/Daten").GetParent().NormalizedPath);
        }

        [Fact]
        public void PfadeNurMitAndererSchreibweiseSindEinSchluessel()
        {
            var pfade = new[] { new ComparablePath(@"C:\Programme\IxveNor"), new ComparablePath(@"c:\programme\ixvenor") };

            // Distinct relies on Equals and GetHashCode, so both must ignore case.
            Assert.Single(pfade.Distinct());
        }
    }
}
