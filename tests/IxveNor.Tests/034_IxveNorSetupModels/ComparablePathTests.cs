/*
 * Pins down how ComparablePath normalises, compares and splits paths, all through its
 * NormalizedPath. Construction trims blanks, collapses doubled separators, drops a trailing
 * separator and completes a bare drive letter, while the leading double backslash of a UNC path is
 * kept. Equality, hashing and the prefix, suffix and substring checks ignore case, so the type
 * works as a dictionary key for file paths. Further tests cover Combine, the parent and file-name
 * helpers, and ResolveIfLocalUNCPath.
 */
using System.Collections.Generic;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;
using Xunit;

namespace IxveNor.Tests.Setup.Models
{
    public class ComparablePathTests
    {
        [Fact]
        public void NormalisesSeparatorsDrivesAndUncPaths()
        {
            var directory = new ComparablePath(@" C:\Programme\\IxveNor\ ");
            Assert.Equal(@"C:\Programme\IxveNor", directory.NormalizedPath);
            // A last segment without an extension counts as a directory, unless the constructor is
            // told the path is a file, as LIESMICH shows below.
            Assert.True(directory.IsDirectory);
            Assert.Equal(@"C:\", new ComparablePath("C:").NormalizedPath);
            // The drive-relative form C:Daten is read as rooted at C:\.
            Assert.Equal(@"C:\Daten", new ComparablePath("C:Daten").NormalizedPath);
            // Only the UNC prefix keeps two backslashes. A doubled separator later in the path
            // collapses to one.
            Assert.Equal(@"\\srv\share\a.txt", new ComparablePath(@"\\srv\\share\a.txt").NormalizedPath);
            Assert.False(new ComparablePath(@"C:\a\b.txt").IsDirectory);
            Assert.False(new ComparablePath(@"C:\a\LIESMICH", true).IsDirectory);
            // A path read back from LiteDB only gets its NormalizedPath set.
            Assert.True(new ComparablePath { NormalizedPath = @"C:\a\b" }.IsDirectory);
            // NormalizePath reapplies the rules to a value that was assigned directly.
            Assert.Equal(@"C:\a\b", new ComparablePath { NormalizedPath = @"C:\a\\b\" }.NormalizePath().NormalizedPath);
        }

        [Fact]
        public void PathsDifferingOnlyInCaseAreOneKey()
        {
            // Equal paths must also hash equally, so the differently cased path finds the same
            // dictionary entry.
            var iniFiles = new Dictionary<IComparablePath, int> { [new ComparablePath(@"C:\Programme\IxveNor\Finanz.ini")] = 1 };
            Assert.True(iniFiles.ContainsKey(new ComparablePath(@"c:\programme\ixvenor\FINANZ.INI")));
        }

        [Fact]
        public void ComparesIgnoringCaseAndSeparators()
        {
            var path = new ComparablePath(@"C:\Programme\IxveNor\App.exe");
            // IsEqual normalises the string first, so case and doubled separators do not matter.
            Assert.True(path.IsEqual(@"c:\programme\\ixvenor\APP.EXE"));
            Assert.True(path.Equals(new ComparablePath(@"C:\PROGRAMME\IxveNor\app.exe")));
            Assert.True(path.StartsWith(@"c:\programme"));
            Assert.True(path.Contains(new ComparablePath("ixvenor")));
            Assert.True(path.EndsWith("app.exe"));
            // TrimFromStart removes a prefix regardless of case, here c:\programme\, and leaves a
            // relative path.
            Assert.Equal(@"IxveNor\App.exe", path.TrimFromStart(@"c:\programme\").NormalizedPath);
            Assert.False(path.IsEqual(@"C:\Programme\IxveNor"));
            Assert.True(ComparablePath.IsNullOrEmpty(null));
            // A blank path counts as empty, just like null.
            Assert.True(ComparablePath.IsNullOrEmpty(new ComparablePath(" ")));
        }

        [Fact]
        public void CombinesParts()
        {
            // Separators at the joins are merged and null parts are skipped.
            Assert.Equal(@"C:\a\b\c.txt", new ComparablePath(@"C:\a\").Combine(@"\b", null, "c.txt").NormalizedPath);
            // An empty starting path gives a relative result.
            Assert.Equal(@"b\c.txt", new ComparablePath().Combine("b", "c.txt").NormalizedPath);
            Assert.Equal(@"C:\x", new ComparablePath(@"C:\").Combine("x").NormalizedPath);
            // A rooted part replaces everything before it.
            Assert.Equal(@"D:\b", new ComparablePath(@"C:\a").Combine(@"D:\b").NormalizedPath);
        }

        [Fact]
        public void FindsParentDirectoryAndFileParts()
        {
            var file = new ComparablePath(@"C:\a\b\Setup.EXE");
            Assert.Equal(@"C:\a\b", file.GetDirectoryName().NormalizedPath);
            Assert.Equal(@"C:\a", file.GetParent().NormalizedPath);
            Assert.Equal("Setup.EXE", file.GetFileName().NormalizedPath);
            Assert.Equal("Setup", file.GetFileNameWithoutExtension().NormalizedPath);
            // GetExtension lowercases the extension and includes the dot by default. Passing false
            // drops the dot.
            Assert.Equal(".exe", file.GetExtension());
            Assert.Equal("exe", file.GetExtension(false));
            Assert.Equal(@"C:\a\b\Setup", file.PathWithoutExtension);
            // The root keeps its backslash as the first entry.
            Assert.Equal(new[] { @"C:\", "a", "b" }, file.GetDirectories());

            var directory = new ComparablePath(@"C:\a\b");
            // For a directory path GetDirectoryName returns the same instance, while GetParent
            // goes up one level.
            Assert.Same(directory, directory.GetDirectoryName());
            Assert.Equal(@"C:\a", directory.GetParent().NormalizedPath);
            Assert.Equal(@"C:\", new ComparablePath(@"C:\a").GetParent().NormalizedPath);
            Assert.True(directory.GetFileName().IsEmptyOrWhitespace());
            // For UNC paths the server and share together form the root.
            Assert.Equal(@"\\srv\share", new ComparablePath(@"\\srv\share\dir\f.txt").GetParent().NormalizedPath);
            Assert.Equal(@"\\srv\share\dir", new ComparablePath(@"\\srv\share\dir\f.txt").GetDirectoryName().NormalizedPath);
            // A dot in an inner folder name does not make the path a file. Only the last segment
            // decides.
            Assert.True(new ComparablePath(@"C:\IxveNor.Setup\bin").IsDirectory);
            // Forward slashes are kept as they are and split the same way as backslashes.
            var slashes = new ComparablePath("/tmp/setup/x.txt");
            Assert.Equal("/tmp/setup", slashes.GetDirectoryName().NormalizedPath);
            Assert.Equal("/tmp", slashes.GetParent().NormalizedPath);
            Assert.Equal("x.txt", slashes.GetFileName().NormalizedPath);
        }

        [Fact]
        public void LocalUncResolutionKeepsPathsThatAreNoMappedDrive()
        {
            var local = new ComparablePath(@"C:\Programme\IxveNor");
            // A local drive path comes back equal to itself.
            Assert.True(local.ResolveIfLocalUNCPath(local).IsEqual(local));
            var unc = new ComparablePath(@"\\srv\share\IxveNor");
            // A UNC path that no local drive maps to is returned unchanged. Null gives null.
            Assert.Equal(@"\\srv\share\IxveNor", local.ResolveIfLocalUNCPath(unc).NormalizedPath);
            Assert.Null(local.ResolveIfLocalUNCPath(null));
        }
    }
}
