/*
 * Drives FileMethods against a real folder: choosing a temp folder, extracting a stream into it,
 * deleting read-only files with a skip list for a later retry, plain file and directory
 * operations, and the zip helper. xUnit creates a new instance for each test, so every test gets
 * its own folder from the constructor, and Dispose deletes that folder recursively. The Fehler
 * callback collects the exceptions the methods report instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxveNor.Setup.Share;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.External;
using IxveNor.Setup.Share.Models.Setup;
using Xunit;

namespace IxveNor.Tests.SetupShare
{
    public class FileMethodsTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format keeps parallel test instances in separate folders.
        /// </summary>
        private readonly string ordner = Path.Combine(Path.GetTempPath(), "IxveNorTest" + Guid.NewGuid().ToString("N"));

        private readonly List<Exception> fehler = new List<Exception>();

        public FileMethodsTests()
        {
            Directory.CreateDirectory(ordner);
        }

        public void Dispose()
        {
            Directory.Delete(ordner, true);
        }

        /// <summary>
        /// Builds an absolute path under ordner; Pfad() with no parts is ordner itself.
        /// </summary>
        private ComparablePath Pfad(params string[] teile) => new ComparablePath(Path.Combine(new[] { ordner }.Concat(teile).ToArray()));

        /// <summary>
        /// The text is ignored; the tests only count the collected exceptions.
        /// </summary>
        private void Fehler(string text, Exception e) => fehler.Add(e);

        [Fact]
        public void LegtTempOrdnerNurNachErfolgreicherPruefungFest()
        {
            var dateisystem = new FileMethods(true, null);
            File.WriteAllText(Pfad("datei.txt").NormalizedPath, "x");

            // On success the temp path switches to the new folder, and no files are left behind in
            // it.
            Assert.Equal(TempFolderChangeResult.Ok, dateisystem.LegeNeuenTemppfadFest(() => Pfad("neu"), s => { }, Fehler));
            Assert.Equal(Pfad("neu"), dateisystem.TempPath());
            Assert.Empty(Directory.GetFiles(Pfad("neu").NormalizedPath));

            // A folder cannot be created beneath an existing file.
            Assert.Equal(TempFolderChangeResult.VerzeichnisKonnteNichtAngelegtWerden,
                dateisystem.LegeNeuenTemppfadFest(() => Pfad("datei.txt", "unter"), s => { }, Fehler));
            // A required free space of long.MaxValue can never be met.
            Assert.Equal(TempFolderChangeResult.SpeicherplatzNichtAusreichend,
                dateisystem.LegeNeuenTemppfadFest(() => Pfad("anderer"), s => { }, Fehler, long.MaxValue));
            // Failed attempts leave the temp path at the last folder that passed.
            Assert.Equal(Pfad("neu"), dateisystem.TempPath());
            // With 0 bytes required, the current temp folder passes the test.
            Assert.True(dateisystem.TesteTemppfad(s => { }, Fehler, 0));
        }

        [Fact]
        public void EntpacktStreamInDenTempOrdnerUndEntferntIhnNurWennGewuenscht()
        {
            var daten = new byte[] { 1, 2, 3, 4 };
            foreach (var loeschen in new[] { false, true })
            {
                // The first constructor argument decides whether TryToDeleteTempFiles removes the
                // extracted file. The relative target "ui.exe" lands directly under
                // TemporaererDateipfad.
                var dateisystem = new FileMethods(loeschen, null) { TemporaererDateipfad = Pfad() };
                var datei = dateisystem.ExtractFileFromStream(new MemoryStream(daten), new ComparablePath("ui.exe"), null, s => s, null);

                Assert.Equal(Pfad("ui.exe"), datei);
                Assert.Equal(daten, File.ReadAllBytes(datei.NormalizedPath));
                dateisystem.TryToDeleteTempFiles();
                Assert.Equal(!loeschen, dateisystem.Exists(datei));
            }

            var nichtMoeglich = new List<TempFolderChangeResult>();
            File.WriteAllText(Pfad("datei.txt").NormalizedPath, "x");
            // When the target folder cannot be created, the call returns null and reports the
            // reason once through the callback rather than throwing.
            Assert.Null(new FileMethods(true, null).ExtractFileFromStream(new MemoryStream(daten), Pfad("datei.txt", "unter", "ui.exe"), null, s => s,
                (log, uebersetzung, ergebnis) => nichtMoeglich.Add(ergebnis)));
            Assert.Equal(TempFolderChangeResult.VerzeichnisKonnteNichtAngelegtWerden, Assert.Single(nichtMoeglich));
            // A null stream yields null, and Exists(null) is simply false.
            Assert.Null(new FileMethods(true, null).ExtractFileFromStream(null, new ComparablePath("ui.exe"), null, s => s, null));
            Assert.False(new FileMethods(true, null).Exists(null));
        }

        [Fact]
        public void SchreibgeschuetzteDateiWirdUebersprungenUndSpaeterGeloescht()
        {
            var dateisystem = new FileMethods(true, null);
            var datei = Pfad("geschuetzt.txt");
            var zweite = Pfad("zweite.txt");
            foreach (var pfad in new[] { datei, zweite })
            {
                File.WriteAllText(pfad.NormalizedPath, "x");
                new FileInfo(pfad.NormalizedPath).IsReadOnly = true;
            }

            // A read-only file cannot be deleted: Delete returns false and remembers the path for
            // a later retry.
            Assert.False(dateisystem.Delete(datei, Fehler));
            // The extra callback returns false, which keeps zweite off the skip list.
            Assert.False(dateisystem.Delete(zweite, Fehler, () => false));
            Assert.True(dateisystem.SkippedFileDeletionsContains(datei));
            Assert.False(dateisystem.SkippedFileDeletionsContains(zweite));

            // While the file is still read-only the retry fails again and the entry stays; once
            // the flag is cleared the retry deletes the file and drops the entry.
            dateisystem.TryDeleteSkippedFileDeletions();
            Assert.True(dateisystem.SkippedFileDeletionsContains(datei));
            new FileInfo(datei.NormalizedPath).IsReadOnly = false;
            dateisystem.TryDeleteSkippedFileDeletions();
            Assert.False(File.Exists(datei.NormalizedPath));
            Assert.False(dateisystem.SkippedFileDeletionsContains(datei));
            Assert.True(File.Exists(zweite.NormalizedPath));
            // Clears the flag so that Dispose can delete the folder recursively.
            new FileInfo(zweite.NormalizedPath).IsReadOnly = false;
        }

        [Fact]
        public void KopiertVerschiebtLegtAnUndLoeschtDateienUndOrdner()
        {
            var dateisystem = new FileMethods(true, null);
            var datei = Pfad("a", "b", "text.txt");

            // With true, the path is treated as a file path, so the folder a\b is created; Create
            // below needs that folder.
            Assert.NotNull(dateisystem.DirectoryCreate(datei, true));
            Assert.True(dateisystem.DirectoryExists(datei, true));
            Assert.True(dateisystem.Create(datei, Fehler));
            dateisystem.WriteAllText(datei, "Inhalt", Fehler);
            dateisystem.Copy(datei, Pfad("a", "kopie.txt"), false, Fehler);
            // The second copy without overwrite fails because the target now exists, and its
            // exception is the single one collected.
            dateisystem.Copy(datei, Pfad("a", "kopie.txt"), false, Fehler);
            Assert.Single(fehler);
            Assert.True(dateisystem.Move(Pfad("a", "kopie.txt"), Pfad("a", "b", "verschoben.txt"), Fehler));
            Assert.Equal("Inhalt", dateisystem.ReadAllText(Pfad("a", "b", "verschoben.txt"), Fehler));
            File.WriteAllText(Pfad("a", "b", "andere.log").NormalizedPath, "");

            // The search is recursive and filtered to *.txt, so andere.log is left out; only file
            // names are compared.
            Assert.Equal(new[] { "text.txt", "verschoben.txt" },
                dateisystem.DirectoryGetFiles(Pfad("a"), "*.txt", SearchOption.AllDirectories).Select(x => x.GetFileName().NormalizedPath).OrderBy(x => x));
            // A missing folder yields an empty result, not an exception.
            Assert.Empty(dateisystem.DirectoryGetFiles(Pfad("fehlt")));
            Assert.Equal("b", dateisystem.GetDirectories(Pfad("a")).Single().GetFileName().NormalizedPath);

            Assert.True(dateisystem.Delete(datei));
            Assert.False(dateisystem.Exists(datei));
            // Deletes folder a even though it still holds b with two files.
            dateisystem.DirectoryDelete(Pfad("a"));
            Assert.False(dateisystem.DirectoryExists(Pfad("a")));
        }

        [Fact]
        public void ZipArchivHelperPacktOrdnerUndEntpacktIhnWieder()
        {
            Directory.CreateDirectory(Pfad("quelle", "unter").NormalizedPath);
            File.WriteAllText(Pfad("quelle", "eins.txt").NormalizedPath, "1");
            File.WriteAllText(Pfad("quelle", "unter", "zwei.txt").NormalizedPath, "2");
            // A non-zip file already sits at the archive path, and compression must still succeed.
            File.WriteAllText(Pfad("archiv.zip").NormalizedPath, "alt");

            // The error text is passed as the assertion message, so a failure shows its reason.
            Assert.True(ZipArchivHelper.KomprimiereGesamtenOrdner(Pfad("quelle"), Pfad("archiv.zip"), out var fehlerText), fehlerText);
            Assert.True(ZipArchivHelper.DekomprimiereGesamtenOrdner(Pfad("archiv.zip"), Pfad("ziel"), null, out fehlerText), fehlerText);

            // The subfolder layout below the source folder is restored in the target folder.
            Assert.Equal("1", File.ReadAllText(Pfad("ziel", "eins.txt").NormalizedPath));
            Assert.Equal("2", File.ReadAllText(Pfad("ziel", "unter", "zwei.txt").NormalizedPath));
        }
    }
}
