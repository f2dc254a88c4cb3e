/*
 * Copies partner data into the target system, but only for server installations. A "Partner"
 * folder next to the engine's start path is mirrored recursively into the installation path's
 * "Partner" folder. Then the "*.cbm" and "*.fhd" files found in the program folder are copied into
 * the AppData "Daten" folder. All file access goes through methoden.FileSystem, which receives
 * methoden.Logging.Exception for copy errors.
 */
using System.Collections.Generic;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Helper
{
    public static class PartnerDatenHelper
    {
        public static void KopierePartnerDaten(ComparablePath engineStartPfad, Installationsoptionen optionen, IExternalMethods methoden)
        {
            // Non-server installations return here without touching the file system.
            if (!optionen.ServerInstallation)
                return;
            // With a null start path, both the program folder and the Partner path stay null and
            // are passed on as null.
            var programmVerzeichnis = engineStartPfad?.GetDirectoryName();
            var promtPartnerPfad = programmVerzeichnis?.Combine("Partner");
            if (methoden.FileSystem.DirectoryExists(promtPartnerPfad))
            {
                KopierePartnerOrdner(promtPartnerPfad, optionen.Installationspfad?.Combine("Partner"), methoden);
            }

            var listePfadeDatenGefunden = new List<ComparablePath>();
            listePfadeDatenGefunden.AddRange(methoden.FileSystem.DirectoryGetFiles(programmVerzeichnis, "*.cbm", logExceptions: true));
            listePfadeDatenGefunden.AddRange(methoden.FileSystem.DirectoryGetFiles(programmVerzeichnis, "*.fhd", logExceptions: true));
            foreach (var pfadeDatenGefunden in listePfadeDatenGefunden)
            {
                if (string.IsNullOrWhiteSpace(pfadeDatenGefunden?.NormalizedPath))
                    continue;
                // The target is built and created inside the loop, so "Daten" is only created when
                // at least one usable file was found.
                var zielVerzeichnis = optionen.AppDataPfad?.Combine("Daten");
                if (!methoden.FileSystem.DirectoryExists(zielVerzeichnis))
                    methoden.FileSystem.DirectoryCreate(zielVerzeichnis);
                // Each file keeps its name: for example, a "Kunde.cbm" in the program folder
                // becomes "Daten\Kunde.cbm" under the AppData path.
                methoden.FileSystem.Copy(pfadeDatenGefunden, zielVerzeichnis?.Combine(pfadeDatenGefunden?.GetFileName()), true, methoden.Logging.Exception);
            }
        }

        /// <summary>
        /// Mirrors the tree by copying this level's files, then recursing into each subfolder with
        /// a target named after it.
        /// </summary>
        private static void KopierePartnerOrdner(ComparablePath quellPfad, ComparablePath zielPfad, IExternalMethods methoden)
        {
            // The target folder is created first so that the file copies below have a destination.
            if (!methoden.FileSystem.DirectoryExists(zielPfad))
                methoden.FileSystem.DirectoryCreate(zielPfad);

            var dateiListe = methoden.FileSystem.DirectoryGetFiles(quellPfad, logExceptions: true);
            foreach (var datei in dateiListe)
            {
                var zielDateiPfad = zielPfad?.Combine(datei?.GetFileName());
                methoden.FileSystem.Copy(datei, zielDateiPfad, true, methoden.Logging.Exception);
            }

            var unterVerzeichnisListe = methoden.FileSystem.GetDirectories(quellPfad);
            foreach (var unterverzeichnis in unterVerzeichnisListe)
            {
                var zielUnterverzeichnis = zielPfad?.Combine(unterverzeichnis?.GetFileName());
                KopierePartnerOrdner(unterverzeichnis, zielUnterverzeichnis, methoden);
            }
        }
    }
}
