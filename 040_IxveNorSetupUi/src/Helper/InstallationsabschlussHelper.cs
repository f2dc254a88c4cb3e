/*
 * Cleanup steps for the end of an installation, each called separately with the engine. The
 * removal of old Programs and Features and registry entries is delegated to RegistryHelper, and
 * failures are only logged. Other steps delete "Uninstall" folders under every recorded backup
 * path and a fixed folder below Program Files (x86). Another removes listed SQL scripts from
 * template folders in the AppData Skripte directory. For server installations, the setup
 * executable is copied into AppData\Setup with length-checked retries.
 */
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Models;
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;

namespace IxveNor.Setup.Ui.Helper
{
    public static class InstallationsabschlussHelper
    {
        public static void EntferneSetupsAusProgrammeUndFeaturesVonAltenInstallationen(Engine engine)
        {
            try
            {
                RegistryHelper.EntferneSetupeintraegeAlterSetupsFuerPfad(engine.Methoden);
            }
            catch (Exception ex)
            {
                engine.Methoden.Logging.Log($"Fehler beim Entfernen alter Setupeinträge aus Programme und Funktionen: {ex}");
            }
        }

        public static void EntferneUninstallOrdner(Engine engine)
        {
            // Distinct means a backup path recorded more than once is only handled once. Deletion
            // errors are passed to the logger's Exception method.
            var alleBackupPfade = engine.Methoden.FileDatabase.GetBackUpPaths().Distinct().ToList();

            if (alleBackupPfade.Any())
            {
                foreach (var backupPfad in alleBackupPfade)
                {
                    var uninstallPfad = backupPfad?.Combine("Uninstall");

                    if (engine.Methoden.FileSystem.DirectoryExists(uninstallPfad, false))
                    {
                        engine.Methoden.FileSystem.DirectoryDelete(uninstallPfad, engine.Methoden.Logging.Exception);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes a fixed folder under the x86 Program Files directory if it exists. The path is
        /// absolute and does not depend on the setup options.
        /// </summary>
        public static void EntferneSLmobileUninstallOrdner(Engine engine)
        {
            var backupPfade = new ComparablePath(Path.Combine(@"C:\Program Files (x86)\InstallShield Installation Information", "{03A839FC-06CD-4AA8-8CF4-BBF01C06B261}"));

            if (engine.Methoden.FileSystem.DirectoryExists(backupPfade, false))
            {
                engine.Methoden.FileSystem.DirectoryDelete(backupPfade, engine.Methoden.Logging.Exception);
            }
        }

        public static void EntferneSLmobileAusProgrammeUndFeatures(Engine engine)
        {
            try
            {
                RegistryHelper.EntferneAltenSLmobileSetupeintrag(engine.Methoden);
            }
            catch (Exception ex)
            {
                engine.Methoden.Logging.Log($"Fehler beim Entfernen des alten SL.mobile Setupeintrags aus Programme und Funktionen: {ex}");
            }
        }

        public static void EntferneAlteSLmobileRegistryEintraege(Engine engine)
        {
            try
            {
                RegistryHelper.EntferneAlteSLmobileRegistryeintraege(engine.Methoden);
            }
            catch (Exception ex)
            {
                engine.Methoden.Logging.Log($"Fehler beim Entfernen der alten SL.mobile Registry-Einträge: {ex}");
            }
        }

        public static void KopiereSetupExeBeiServerinstallation(Engine engine)
        {
            var maxVersuche = 3;

            // Nothing happens unless this is a server installation.
            if (engine.Installationsoptionen.ServerInstallation)
            {
                var quellpfad = engine.SetupExePfad;

                var ziel = engine.Installationsoptionen.AppDataPfad?.Combine("Setup");
                var versuche = 0;
                var erfolgreich = false;

                // Old setup executables matching IxveNor_Setup_*.exe in the top level of the
                // target folder are deleted first. This runs even when the copy flag below is off,
                // so such an installation keeps no stale copy. A file that cannot be deleted is
                // logged and skipped.
                foreach (var zuLoeschendeDatei in engine.Methoden.FileSystem.DirectoryGetFiles(ziel, "IxveNor_Setup_*.exe", SearchOption.TopDirectoryOnly, true))
                {
                    try
                    {
                        engine.Methoden.Logging.Log($"Lösche alte Setupdatei {zuLoeschendeDatei}");
                        engine.Methoden.FileSystem.Delete(zuLoeschendeDatei);
                    }
                    catch (Exception ex)
                    {
                        engine.Methoden.Logging.Exception($"Fehler beim Löschen der alten Setupdatei {zuLoeschendeDatei}: {ex.Message}", ex);
                    }
                }

                if (engine.Setupinformationen.KopiereSetupExeBeiServerinstallation)
                {
                    // The file name combines the version and the language code, with code "D"
                    // written as "DE". For example, code "EN" gives
                    // IxveNor_Setup_{Version}_EN.exe.
                    var zieldatei = $"IxveNor_Setup_{engine.Setupinformationen.Version}_{(engine.Setupinformationen.Sprachversion.Kuerzel == "D" ? "DE" : engine.Setupinformationen.Sprachversion.Kuerzel)}.exe";

                    var zielpfad = ziel?.Combine(zieldatei);

                    // Up to maxVersuche attempts are made. An attempt counts as successful only if
                    // the copy has the same byte length as the source. A mismatched or failed copy
                    // is deleted so that the next attempt starts clean.
                    do
                    {
                        versuche++;

                        try
                        {
                            engine.Methoden.Logging.Log($"Kopiere Setup-Datei von \"{quellpfad}\" nach \"{zielpfad}\"");

                            if (!engine.Methoden.FileSystem.DirectoryExists(ziel, true))
                            {
                                engine.Methoden.FileSystem.DirectoryCreate(ziel, true);
                            }

                            engine.Methoden.FileSystem.Copy(quellpfad, zielpfad, true, engine.Methoden.Logging.Exception);

                            var fiQuelle = quellpfad?.GetFileInfo();
                            var fiKopie = zielpfad?.GetFileInfo();

                            erfolgreich = fiQuelle.Length == fiKopie.Length;

                            if (!erfolgreich)
                            {
                                if (engine.Methoden.FileSystem.Exists(zielpfad))
                                {
                                    engine.Methoden.FileSystem.Delete(zielpfad);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            engine.Methoden.Logging.Exception($"Die Datei \"{quellpfad}\" konnte nach {versuche} Kopierversuchen nicht nach \"{zielpfad}\" fehlerfrei kopiert werden.\r\\r\nFehlermeldung:\r\n{ex}", ex);

                            if (engine.Methoden.FileSystem.Exists(zielpfad))
                            {
                                engine.Methoden.FileSystem.Delete(zielpfad);
                            }
                        }
                    } while (versuche < maxVersuche && !erfolgreich);

                    // After the loop, success or the final failure is logged once.
                    engine.Methoden.Logging.Log(erfolgreich ? $"Kopieren erfolgreich beendet." : $"Die Datei \"{quellpfad}\" konnte nach {maxVersuche} Kopierversuchen nicht nach \"{zielpfad}\" fehlerfrei kopiert werden.\r\\r\nFehlermeldung:\r\n{"Die Quelldatei wurde nicht kopiert."}");
                }
            }
        }

        /// <summary>
        /// For each of the six template subfolders under AppData\Skripte, checks the year folders
        /// 2000 through 2016. The upper bound is exclusive. In each existing year folder it deletes
        /// any of the nine listed script files that are present, so at most 6 × 17 × 9 = 918 paths
        /// are checked. Missing folders or files are skipped, and delete errors are not caught
        /// here.
        /// </summary>
        public static void LoescheAlteSqlScripteInVorlagenMandantenWennVorhanden(Engine engine)
        {
            var pfad = engine.Installationsoptionen.AppDataPfad?.Combine("Skripte");

            var unterordner = new[] { "RLG", "SKR03", "SKR04", "VKMU", "VKMUF", "VKMUI" };
            var dateien = new[] { "ALABART.SQL", "ALINDEX.SQL", "ALINDEXDETAIL.SQL", "ALSABART.SQL", "ALSPIEGEL.SQL", "ALZEITRAUM.SQL", "GVORFALL.SQL", "INIFILES.SQL", "KONTEN.SQL" };

            foreach (var ordner in unterordner)
            {
                var unterpfad = pfad?.Combine(ordner);

                // Prüfen, ob Vorlagen-Mandant vorhanden ist
                if (engine.Methoden.FileSystem.DirectoryExists(unterpfad, false))
                {
                    for (var jahr = 2000; jahr < 2017; jahr++)
                    {
                        var jahrordner = unterpfad?.Combine(jahr.ToString());

                        if (engine.Methoden.FileSystem.DirectoryExists(jahrordner, false))
                        {
                            foreach (var datei in dateien)
                            {
                                var sqlDatei = jahrordner?.Combine(datei);

                                if (engine.Methoden.FileSystem.Exists(sqlDatei))
                                {
                                    engine.Methoden.FileSystem.Delete(sqlDatei);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
