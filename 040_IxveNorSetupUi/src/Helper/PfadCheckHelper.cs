/*
 * Validates the chosen installation target before setup continues. It runs three stages in order,
 * and each one stops the chain on failure. First, the installation path and every directory-type
 * variable of the packages and features to install are checked for format and existence, and
 * missing ones are created. Second, the target path is checked for write access and for overlap
 * with existing installations. Third, disk space on the target and temp drives is estimated. Every
 * question to the user goes through the injected dialogFunc delegate, and all state is read from
 * the Engine passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Models;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace IxveNor.Setup.Ui.Helper
{
    /// <summary>
    /// Stateless helper with no fields of its own, so each call works only on the Engine and
    /// delegates it receives.
    /// </summary>
    public static class PfadCheckHelper
    {
        /// <summary>
        /// Methode zur Prüfung der angegebenen Pfade hinsichtlich Güligkeit
        /// der Pfadangaben und Speicher- und Verfügbarkeitsprufung
        /// </summary>
        public static bool CheckPfade(Engine engine, Func<string, string, System.Windows.Forms.MessageBoxButtons, System.Windows.Forms.MessageBoxIcon, DialogResult> dialogFunc, Func<ComparablePath> fileBrowserDialog)
        {
            try
            {
                // The order matters because CheckPfadeVerwendbar can create missing directories.
                // The later stages then enumerate and test a directory that exists instead of
                // failing on a missing one.
                if (CheckPfadeVerwendbar(engine, dialogFunc))
                {
                    engine.Methoden.Logging.Log("Es haben alle Pfade die Prüfungen bestanden.");
                    engine.Methoden.Logging.Log("Prüfe ob die Pfade genutzt werden können.");
                    if (CheckObZielpfadBenutztWerdenKann(engine, dialogFunc))
                    {
                        engine.Methoden.Logging.Log("Die Pfade können alle genutzt werden.");
                        // The space check decides the final result once the first two stages have
                        // passed.
                        return CheckSpeicherplatz(engine, fileBrowserDialog, dialogFunc);
                    }
                }
            }
            catch (Exception ex)
            {
                // The ArgumentExceptions that CheckSpeicherplatz throws when the user answers No,
                // or in silent mode, end up here as well, so the caller only ever sees false
                // rather than an exception.
                engine.Methoden.Logging.Exception("Fehler beim der Prüfung der Pfade.", ex);
            }

            engine.Methoden.Logging.Log("Die Pfade haben nicht alle Prüfungen bestanden.");
            return false;//Wenn hier angekommen, hat was nicht gepasst
        }

        /// <summary>
        /// Sums the archive sizes of the packages to install and the size of existing files they
        /// would overwrite. It then checks free space, with one combined requirement if temp and
        /// target share a drive and split requirements if they do not.
        /// </summary>
        private static bool CheckSpeicherplatz(Engine engine, Func<ComparablePath> fileBrowserDialog, Func<string, string, System.Windows.Forms.MessageBoxButtons, System.Windows.Forms.MessageBoxIcon, DialogResult> dialogFunc)
        {
            engine.Methoden.Logging.Log("Prüfe Verzeichnisse hinsichtlich Speicherplatz");
            long gesPackageGroesse = 0;
            long largestPackage = 0;
            ComparablePath direcotyRoot;
            ComparablePath targetRoot;
            // 52428800 bytes is 50 * 1024 * 1024, a 50 MB reserve added to every requirement
            // below; Setupgroesse is counted in on the target drive.
            long securityspacessize = 52428800, sicherungsVerzeichnisGroesse = 0, verzeichnisGroesse = engine.Methoden.Setupgroesse;
            engine.Methoden.Logging.Log("Ermittle zu sichernde Dateien");
            // Files are gathered per enumerated directory with TopDirectoryOnly, so each directory
            // contributes only the files it holds directly.
            List<ComparablePath> ermittelteFilesInInstallationsverzeichnis = new List<ComparablePath>();
            // Starts as Yes so the outer catch blocks pass exceptions on only after the user has
            // answered a dialog with No.
            var messageBoxResult = DialogResult.Yes;
            try
            {
                // An exception that reaches the outer catch while messageBoxResult is still Yes
                // stops the enumeration, and the check continues with the files gathered so far.
                foreach (var verzeichnis in engine.Methoden.FileSystem.EnumerateDirectories(engine.Installationsoptionen.Installationspfad))
                {
                    try
                    {
                        var files = engine.Methoden.FileSystem.DirectoryGetFiles(verzeichnis, "*.*", System.IO.SearchOption.TopDirectoryOnly, true);
                        ermittelteFilesInInstallationsverzeichnis.AddRange(files);
                    }
                    catch (Exception verzExc)
                    {
                        // Silent mode cannot ask, so the read error is raised again as an
                        // ArgumentException carrying the original message and inner exception.
                        if (engine.MitSilentParamaterGestartet)
                            throw new ArgumentException(verzExc.Message, verzExc.InnerException);
                        var message = UebersetzungsHelper.Uebersetzung("OrdnerKannNichtAusgelesenWerden");
                        // Yes skips this unreadable directory and continues with the next one; No
                        // aborts the whole check through CheckPfade's catch.
                        messageBoxResult = dialogFunc.Invoke(string.Format(message, verzeichnis), UebersetzungsHelper.Uebersetzung("ZugriffVerweigert"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                        if (messageBoxResult == DialogResult.No)
                            throw new ArgumentException(verzExc.Message, verzExc.InnerException);
                    }
                }
            }
            catch (Exception exc)
            {
                if (messageBoxResult != DialogResult.Yes)
                    throw new ArgumentException(exc.Message, exc.InnerException);
            }
            engine.Methoden.Logging.Log("Anzahl: " + ermittelteFilesInInstallationsverzeichnis.Count);
            // Without packages all sizes stay 0, so only the setup size and the 50 MB reserve are
            // required.
            if (engine.Packages != null)
                foreach (Package package in PackageHelper.ZuInstallieren(engine.Packages, true))
                {
                    var archivInfo = package.ArchivInfo;
                    // Packages without archive information add nothing to any size.
                    if (archivInfo == null) continue;
                    if (archivInfo.Groesse > largestPackage)
                        largestPackage = archivInfo.Groesse;
                    gesPackageGroesse += archivInfo.Groesse;
                    // The per-file lookup only runs when there are existing files and the archive
                    // lists files. Only target paths already present in the directory add to
                    // sicherungsVerzeichnisGroesse.
                    if (ermittelteFilesInInstallationsverzeichnis.Any() && archivInfo.Dateien.Any())
                        foreach (ComparablePath path in InstallationsHelper.HoleDateiZielPfade(package, engine))
                            try
                            {
                                // Contains relies on ComparablePath's equality to match a package
                                // target path against the enumerated files.
                                if (ermittelteFilesInInstallationsverzeichnis.Contains(path))
                                    try
                                    {
                                        sicherungsVerzeichnisGroesse += engine.Methoden.FileSystem.Size(path);
                                    }
                                    catch (Exception fileExc)
                                    {
                                        if (engine.MitSilentParamaterGestartet)
                                            throw new ArgumentException(fileExc.Message, fileExc.InnerException);
                                        // Same Yes/No handling as for unreadable directories, but
                                        // for a single file whose size cannot be read.
                                        messageBoxResult = dialogFunc.Invoke(string.Format(UebersetzungsHelper.Uebersetzung("DateiNichtLesbar"), path), UebersetzungsHelper.Uebersetzung("ZugriffVerweigert"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                                        if (messageBoxResult == DialogResult.No)
                                            throw new ArgumentException(fileExc.Message, fileExc.InnerException);
                                    }
                            }
                            catch (Exception exc)
                            {
                                // An error while a Yes answer stands skips just this path; after a
                                // No it is passed on.
                                if (messageBoxResult != DialogResult.Yes)
                                    throw new ArgumentException(exc.Message, exc.InnerException);
                            }
                }

            // Integer division truncates, so for example 1.9 MB is logged as 1MB; these values are
            // only used for logging.
            engine.Methoden.Logging.Log($"Installationsgröße: {(gesPackageGroesse / 1024 / 1024)}MB");
            engine.Methoden.Logging.Log($"Größtes Package: {(largestPackage / 1024 / 1024)}MB");
            engine.Methoden.Logging.Log($"Sicherungsgröße: {(sicherungsVerzeichnisGroesse / 1024 / 1024)}MB");
            engine.Methoden.Logging.Log($"Setupgröße: {(verzeichnisGroesse / 1024 / 1024)}MB");

            // Falls back to Path.GetTempPath() when the FileSystem abstraction returns no temp
            // path.
            direcotyRoot = engine.Methoden.FileSystem.DirectoryRoot(engine.Methoden.FileSystem.TempPath() ?? new ComparablePath(Path.GetTempPath()));
            targetRoot = engine.Methoden.FileSystem.DirectoryRoot(engine.Installationsoptionen.Installationspfad);

            engine.Methoden.Logging.Log($"Installationlaufwerk: {targetRoot}");
            engine.Methoden.Logging.Log($"Templaufwerk: {direcotyRoot}");

            // When temp and target share a drive, everything must fit on it at once. Example:
            // packages 300 MB, largest 120 MB, existing files 80 MB, setup 40 MB plus the 50 MB
            // reserve give 590 MB. An empty temp root also leads to the split branch below.
            if (!ComparablePath.IsNullOrEmpty(direcotyRoot) && direcotyRoot.IsEqual(targetRoot))
            {
                var spaceToCheck = gesPackageGroesse + largestPackage + sicherungsVerzeichnisGroesse + verzeichnisGroesse + securityspacessize;
                if (!TesteLaufwerksGroesse(engine, targetRoot, spaceToCheck))
                {
                    engine.Methoden.Logging.Log("Speicherplatz: Nicht Ok");
                    // Silent mode fails at once; interactively the user may continue with Yes
                    // despite the warning.
                    if (engine.MitSilentParamaterGestartet)
                        return false;
                    if (dialogFunc.Invoke(UebersetzungsHelper.Uebersetzung("WahrscheinlichNichtGenuegendSpeicherplatz").Replace("{lineBreak}", Environment.NewLine), UebersetzungsHelper.Uebersetzung("Achtung"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == DialogResult.No)
                        return false;
                }

                // The temp requirement is passed as 0 here because the largest package and the
                // existing file size are already part of spaceToCheck on this shared drive.
                FileHelper.PruefeTempPfad(engine.Methoden, 0, s => UebersetzungsHelper.Uebersetzung(s), fileBrowserDialog);
            }
            else
            {
                // The existing files are subtracted because they already occupy the target drive.
                // With the example numbers the target needs 300 - 80 + 40 + 50 = 310 MB, and the
                // temp drive needs 80 + 120 + 50 = 250 MB.
                var spaceToCheck = gesPackageGroesse - sicherungsVerzeichnisGroesse + verzeichnisGroesse + securityspacessize;
                var tempSpace = sicherungsVerzeichnisGroesse + largestPackage + securityspacessize;
                if (!TesteLaufwerksGroesse(engine, targetRoot, spaceToCheck))
                {
                    engine.Methoden.Logging.Log("Speicherplatz: Nicht Ok");
                    if (engine.MitSilentParamaterGestartet)
                        return false;
                    if (dialogFunc.Invoke(UebersetzungsHelper.Uebersetzung("WahrscheinlichNichtGenuegendSpeicherplatz").Replace("{lineBreak}", Environment.NewLine), UebersetzungsHelper.Uebersetzung("Achtung"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == DialogResult.No)
                        return false;
                }

                // The temp drive is checked separately against tempSpace, and the file browser
                // delegate is handed on to FileHelper.
                FileHelper.PruefeTempPfad(engine.Methoden, tempSpace, s => UebersetzungsHelper.Uebersetzung(s), fileBrowserDialog);
            }

            engine.Methoden.Logging.Log("Speicherplatz: Ok");
            return true;
        }

        /// <summary>
        /// Asks FileHelper whether root has benoetigt bytes free. On any result other than Ok it
        /// queries the real free space and reports the shortfall through engine.Methoden.ShowDialog
        /// rather than dialogFunc.
        /// </summary>
        private static bool TesteLaufwerksGroesse(Engine engine, ComparablePath root, long benoetigt)
        {
            engine.Methoden.Logging.Log("Prüfe Laufwerksgröße von " + root?.ToString());

            var result = FileHelper.TestVerfuegbarenSpeicher(engine.Methoden.FileSystem, root, engine.Methoden.Logging.Log,
                engine.Methoden.Logging.Exception, benoetigt);

            engine.Methoden.Logging.Log("Prüfungsergebnis: " + result);
            if (result != TempFolderChangeResult.Ok)
            {
                var availableSpace = engine.Methoden.FileSystem.GetAvailableSpaceOnDrive(root, engine.Methoden.Logging.Log,
                    engine.Methoden.Logging.Exception);
                // Shortfall is needed minus available; for example, 590 MB needed with 400 MB free
                // gives 190 MB.
                long? notAvailableSpace = -(availableSpace - benoetigt);

                var fehlerString = UebersetzungsHelper.Uebersetzung("HinweisBenoetigtInMb");
                // If the translation is missing, a literal format string is used so the MB value
                // is still shown.
                engine.Methoden.ShowDialog(UebersetzungsHelper.Uebersetzung("HinweisNichtGenuegendSpeicherplatzVorhanden") + "\r\n" + string.Format(fehlerString ?? "Benötigt {0}MB", notAvailableSpace / 1024 / 1024),
                    UebersetzungsHelper.Uebersetzung("HinweisNichtGenuegendSpeicherplatzVorhandenCaption"), System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                engine.Methoden.Logging.Log("Es wird mehr Speicherplatz benötigt: " + notAvailableSpace / 1024 / 1024 + " MB");
                return false;
            }
            engine.Methoden.Logging.Log("Die Laufwerksgröße erfüllt die Bedingungen");
            return true;
        }

        /// <summary>
        /// Checks the installation path against two lists of existing installation paths. It then
        /// tests write access, and blocks overlap only for new installations.
        /// </summary>
        private static bool CheckObZielpfadBenutztWerdenKann(Engine engine, Func<string, string, System.Windows.Forms.MessageBoxButtons, System.Windows.Forms.MessageBoxIcon, DialogResult> dialogFunc)
        {
            engine.Methoden.Logging.Log("Prüfe ob Pfadüberlappungen mit anderen Installationen exisitieren.");
            var pfadMitEnde = engine.Installationsoptionen.Installationspfad;
            // If there are no known installations, the list is null, and that null is passed on to
            // CheckObPfadMitAnderenUeberlappt.
            var bestehendeInstallationspfade = engine.VorhandeneInstallationen?.Select(s => s.Installationspfad).ToList();
            var istZielpfadMitVorhandenInstallationenVorhanden =
                PfadHelper.CheckObPfadMitAnderenUeberlappt(pfadMitEnde, bestehendeInstallationspfade);
            engine.Methoden.Logging.Log("Ergebnis: " + (istZielpfadMitVorhandenInstallationenVorhanden ? "Ja" : "Nein"));

            engine.Methoden.Logging.Log("Prüfe ob Pfadüberlappungen mit anderen eigenständigen Installationen exisitieren.");
            // Holds the same Installationspfad value as pfadMitEnde; only the comparison list
            // differs.
            var pfadOhneEnde = engine.Installationsoptionen.Installationspfad;
            var bestehendeEinmaligeInstallationspfade = engine.VorhandeneEinmaligeInstallationen?.Select(s => s.Installationspfad).ToList();
            var istZielpfadMitEinmaligenInstallationenVorhanden =
                   PfadHelper.CheckObPfadMitAnderenUeberlappt(pfadOhneEnde, bestehendeEinmaligeInstallationspfade);
            engine.Methoden.Logging.Log("Ergebnis: " + (istZielpfadMitEinmaligenInstallationenVorhanden ? "Ja" : "Nein"));

            engine.Methoden.Logging.Log("Prüfe ob Schreibzugriff erlaubt ist.");
            // Write access is tested before the overlap result is used. A folder that cannot be
            // used fails for updates as well as for new installations.
            var ordnerVerwendbarCode = FileHelper.TesteOrder(engine.Methoden.FileSystem, engine.Installationsoptionen.Installationspfad, engine.Methoden.Logging.Log,
                engine.Methoden.Logging.Exception, 0);

            if (ordnerVerwendbarCode != TempFolderChangeResult.Ok)
            {
                // The warning text is built by FileHelper from the specific result code, so each
                // failure reason gets its own message.
                var text = FileHelper.GeneriereHinweisText(engine.Methoden, ordnerVerwendbarCode, s => UebersetzungsHelper.Uebersetzung(s), 0);
                dialogFunc.Invoke(text
                    , UebersetzungsHelper.Uebersetzung("ZielpfadInVerwendungMessageBoxTitel"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                engine.Methoden.Logging.Log("Auf das Zielverzeichnis kann nicht zugegriffen werden.");
                return false;
            }

            // Overlap only blocks a new installation; an update may target a path that overlaps
            // existing installations.
            if (engine.Installationsoptionen.IstNeuinstallation &&
                (istZielpfadMitVorhandenInstallationenVorhanden || istZielpfadMitEinmaligenInstallationenVorhanden))
            {

                // When a translation is missing, the resource key itself is shown; this fallback
                // pattern is used by all dialogs in this class.
                var hinweisText = UebersetzungsHelper.Uebersetzung("ZielpfadInVerwendungMessageBoxText") ?? "ZielpfadInVerwendungMessageBoxText";
                dialogFunc.Invoke(hinweisText
                    , UebersetzungsHelper.Uebersetzung("ZielpfadInVerwendungMessageBoxTitel"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                engine.Methoden.Logging.Log("Der Zielpfad ist bereits in Verwendung.");
                return false;
            }
            engine.Methoden.Logging.Log("Der Zielpfad kann verwendet werden.");
            return true;
        }

        /// <summary>
        /// The flag starts with the result for the installation path and is then combined with the
        /// result for each directory variable. It stays false once any check fails.
        /// </summary>
        private static bool CheckPfadeVerwendbar(Engine engine, Func<string, string, System.Windows.Forms.MessageBoxButtons, System.Windows.Forms.MessageBoxIcon, DialogResult> dialogFunc)
        {
            try
            {
                engine.Methoden.Logging.Log("Prüfe Installationspfad: " + engine.Installationsoptionen.Installationspfad);
                var installationspfad = CheckPfad(engine.Methoden, dialogFunc, engine.Installationsoptionen.Installationspfad, true);
                engine.Methoden.Logging.Log("Ergebnis: " + (installationspfad ? "Ok" : "Fehler"));
                if (engine.Packages != null)
                    foreach (var variables in PackageHelper.AllePackagesUndFeatures(PackageHelper.ZuInstallieren(engine.Packages, false)).Where(x => x.Variablen != null && x.Variablen.Any(y => y.IstVerzeichnis)))
                    {
                        // Grouping by name checks each variable name once, even when several
                        // definitions share it. ErmittleVariablenWert resolves the group to a
                        // single value.
                        foreach (var variable in variables.Variablen.Where(x => x.IstVerzeichnis).GroupBy(x => x.Name))
                        {
                            engine.Methoden.Logging.Log("Prüfe Verzeichnis: " + variable.Key);
                            ComparablePath Pfad = new ComparablePath(variable.ToList().ErmittleVariablenWert<string>(variables.Variablen, engine.Methoden, !engine.MitIniDateiEinstellungenGestartet && !engine.MitInstallationsPfadParamterGestartet));
                            engine.Methoden.Logging.Log("Ergebnis: " + Pfad);
                            // An unresolvable value fails the check and leaves this feature's
                            // loop; the break at the end of the outer loop then stops all further
                            // features.
                            if (ComparablePath.IsNullOrEmpty(Pfad))
                            {
                                engine.Methoden.Logging.Log("Der Pfad konnte nicht ermittelt werden.");
                                installationspfad = false;
                                break;
                            }
                            engine.Methoden.Logging.Log("Ersetze Werte in Pfad");
                            // Placeholders in the resolved value are replaced with setup values
                            // before the path is validated.
                            Pfad = new ComparablePath(SetupVariablenHelper.ErsetzePfadVariablenDurchWerteAusDemSetup(engine, Pfad?.NormalizedPath));
                            engine.Methoden.Logging.Log("Ergebnis: " + Pfad);
                            // The path counts as changeable only if every definition in the group
                            // allows changes, which decides whether the user is asked before
                            // creation. A failed check does not stop the inner loop, so the
                            // feature's remaining variables are still checked.
                            if (
                                !CheckPfad(engine.Methoden, dialogFunc, Pfad,
                                    variable.All(x => x.AenderbarInSetup)))
                                installationspfad = false;
                        }

                        // If the installation path already failed, the first feature's variables
                        // are still checked before this break.
                        if (!installationspfad)
                        {
                            engine.Methoden.Logging.Log("Es haben nicht alle Pfade die Prüfungen bestanden.");
                            break;
                        }
                    }

                return installationspfad;
            }
            catch (Exception exc)
            {
                // Any unexpected error makes the paths unusable instead of being passed to the
                // caller.
                engine.Methoden.Logging.Exception("Fehler bei der Prüfung der Verzeichnisverwendbarkeit.", exc);
                return false;
            }
        }

        /// <summary>
        /// Validates the format first, then existence. Creation is attempted only when the path is
        /// missing and no dialog was shown yet.
        /// </summary>
        private static bool CheckPfad(IExternalMethods methoden, Func<string, string, System.Windows.Forms.MessageBoxButtons, System.Windows.Forms.MessageBoxIcon, DialogResult> dialogFunc, ComparablePath pfad, bool istAenderbar)
        {
            methoden.Logging.Log("Prüfe ob der Pfad valide ist");
            if (!IstValidPfad(methoden, dialogFunc, pfad))
                return false;//Pfad ist ungültig
            methoden.Logging.Log("Der Pfad ist valide.");
            bool messageBoxWurdeGeoeffnet = false;
            methoden.Logging.Log("Prüfe ob der Pfad existiert.");
            // CheckObPfadExistert returns false both for a missing path and for an error. The ref
            // flag marks the case where the drive root is missing and the user was already warned,
            // so no creation prompt follows.
            if (!CheckObPfadExistert(methoden, dialogFunc, pfad, ref messageBoxWurdeGeoeffnet))
            {
                //Pfad existiert nicht.
                if (messageBoxWurdeGeoeffnet)
                    return false;
                methoden.Logging.Log("Das Verzeichnis existiert.");
                methoden.Logging.Log("Prüfe ob der Pfad angelegt werden kann.");
                // Returns false if the user declines or if creation fails.
                if (!UserFragenUndPfadAnlegen(methoden, dialogFunc, pfad, istAenderbar))
                    return false;
                methoden.Logging.Log("Der Pfad wurde erfolgreich angelegt.");
            }
            methoden.Logging.Log("Der Pfad ist Ok.");
            return true; // Alles geprüft
        }

        /// <summary>
        /// For a changeable path, asks Yes/No first. No returns false with no further dialog, and a
        /// failed creation shows an error dialog. A fixed path is created without asking, and a
        /// failure there returns false silently apart from the log.
        /// </summary>
        private static bool UserFragenUndPfadAnlegen(IExternalMethods methoden, Func<string, string, System.Windows.Forms.MessageBoxButtons, System.Windows.Forms.MessageBoxIcon, DialogResult> dialogFunc, ComparablePath pfad, bool istAenderbar)
        {
            if (istAenderbar)
            {
                string messageBoxText = UebersetzungsHelper.Uebersetzung("ZielpfadAnlegenFrage") ?? "ZielpfadAnlegenFrage";
                if (dialogFunc.Invoke(string.Format(messageBoxText.Replace("{lineBreak}", Environment.NewLine), pfad),
                        UebersetzungsHelper.Uebersetzung("GruppenTitelInstallationsPfad"),
                        System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) ==
                    DialogResult.Yes)
                {
                    try
                    {
                        methoden.Logging.Log(string.Format("Versuche den Pfad ({0}) anzulegen.", pfad));
                        methoden.FileSystem.DirectoryCreate(pfad);
                        // Existence is checked again after creating, so the result reflects the
                        // actual file system rather than the absence of an exception.
                        return methoden.FileSystem.DirectoryExists(pfad);
                    }
                    catch (Exception exc)
                    {
                        methoden.Logging.Exception("Fehler beim anlegen des Pfades", exc);
                    }
                }
                else
                {
                    return false;
                }
                // Reached only when DirectoryCreate or DirectoryExists threw after the user
                // agreed.
                messageBoxText = UebersetzungsHelper.Uebersetzung("ZielpfadInvalidFehler") ?? "ZielpfadInvalidFehler";
                dialogFunc.Invoke(messageBoxText.Replace("{lineBreak}", Environment.NewLine),
                    UebersetzungsHelper.Uebersetzung("GruppenTitelInstallationsPfad"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            else
            {
                try
                {
                    methoden.Logging.Log(string.Format("Versuche den Pfad ({0}) anzulegen.", pfad));
                    methoden.FileSystem.DirectoryCreate(pfad);
                    return methoden.FileSystem.DirectoryExists(pfad);
                }
                catch (Exception exc)
                {
                    methoden.Logging.Exception("Fehler beim anlegen des Pfades", exc);
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the drive root before the full path so that a missing drive gets its own message
        /// and sets messageBoxWurdeGeoeffnet.
        /// </summary>
        private static bool CheckObPfadExistert(IExternalMethods methoden, Func<string, string, System.Windows.Forms.MessageBoxButtons, System.Windows.Forms.MessageBoxIcon, DialogResult> dialogFunc, ComparablePath pfad, ref bool messageBoxWurdeGeoeffnet)
        {
            try
            {
                var root = methoden.FileSystem.DirectoryRoot(pfad);
                methoden.Logging.Log(string.Format("Prüfe ob das Rootverzeichnis ({0}) existiert.", root));
                if (!methoden.FileSystem.DirectoryExists(root))
                {
                    //Dieses Verzeichnis gibts nicht mal!!!! Grrrr...
                    string messageBoxText = UebersetzungsHelper.Uebersetzung("ZielpfadFehler") ?? "ZielpfadFehler";
                    dialogFunc.Invoke(messageBoxText, UebersetzungsHelper.Uebersetzung("GruppenTitelInstallationsPfad"),
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    messageBoxWurdeGeoeffnet = true;
                    methoden.Logging.Log("Das Rootverzeichnis existiert nicht.");
                    return false;
                }
                // True only if the full directory exists; a missing folder on an existing drive
                // returns false without a dialog.
                return methoden.FileSystem.DirectoryExists(pfad);
            }
            catch (Exception exc)
            {
                // Errors are logged and return false without setting the flag, so CheckPfad goes
                // on to try creating the path.
                methoden.Logging.Exception("Fehler bei der Prüfung.", exc);
            }
            return false;
        }

        /// <summary>
        /// Methode die das Format eines Pfades prüft
        /// </summary>
        private static bool IstValidPfad(IExternalMethods methoden, Func<string, string, System.Windows.Forms.MessageBoxButtons, System.Windows.Forms.MessageBoxIcon, DialogResult> dialogFunc, ComparablePath pfad)
        {
            // Four checks run in order: invalid characters, length, normalization, then
            // rootedness. The first failure shows its warning and returns false.
            try
            {
                methoden.Logging.Log("Prüfe ob der Pfad ungültige Zeichen enthält.");
                // For a null pfad the expression is null, which is not -1, so a null path is
                // rejected here as containing invalid characters.
                if (pfad?.NormalizedPath.IndexOfAny(Path.GetInvalidPathChars()) != -1)
                {
                    // The warning is formatted with the full set of invalid characters so the user
                    // can see which ones are not allowed.
                    string messageBoxText = string.Format((UebersetzungsHelper.Uebersetzung("ZielpfadZeichenFehler") ?? "ZielpfadZeichenFehler").Replace("{lineBreak}", Environment.NewLine), new string(Path.GetInvalidPathChars()));
                    dialogFunc.Invoke(messageBoxText,
                        UebersetzungsHelper.Uebersetzung("GruppenTitelInstallationsPfad"),
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    methoden.Logging.Log("Der Pfad enthält ungültige Zeichen.");
                    return false;
                }
                methoden.Logging.Log("Der Pfad enthält keine ungültige Zeichen.");
                methoden.Logging.Log("Prüfe ob der Pfad eine gültige Länge besitzt.");
                // 260 characters is the classic Windows MAX_PATH length.
                if (pfad?.NormalizedPath.Length > 260)
                {
                    //Pfad ist ungültig zu lang
                    string messageBoxText = UebersetzungsHelper.Uebersetzung("ZielpfadZuLangFehler") ?? "ZielpfadZuLangFehler";
                    dialogFunc.Invoke(messageBoxText,
                        UebersetzungsHelper.Uebersetzung("GruppenTitelInstallationsPfad"),
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    methoden.Logging.Log("Der Pfad ist zu lang.");
                    return false;
                }
                methoden.Logging.Log("Der Länge des Pfades ist ok.");
                methoden.Logging.Log("Prüfe ob der Pfad gültig ist.");
                // If Path.GetFullPath changes the length by more than one character, the input was
                // relative or not normalized. For example, "C:\Programme\..\X" (17 characters)
                // becomes "C:\X" (4), a difference of 13, so it is rejected.
                if (Math.Abs((Path.GetFullPath(pfad?.NormalizedPath)?.Length ?? 0) - (pfad?.NormalizedPath.Length ?? 0)) > 1)
                {
                    //Pfad ist ungültig
                    string messageBoxText = UebersetzungsHelper.Uebersetzung("ZielpfadInvalidFehler") ?? "ZielpfadInvalidFehler";
                    dialogFunc.Invoke(messageBoxText.Replace("{lineBreak}", Environment.NewLine),
                        UebersetzungsHelper.Uebersetzung("GruppenTitelInstallationsPfad"),
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    methoden.Logging.Log("Der Pfad ist ungültig.");
                    return false;
                }
                methoden.Logging.Log("Der Pfad ist generell gültig.");
                methoden.Logging.Log("Prüfe ob der Pfad absolut ist.");
                // A path that survived the normalization test can still be unrooted, so this check
                // rejects it explicitly.
                if (!Path.IsPathRooted(pfad?.NormalizedPath))
                {
                    //Absoluter Pfad??
                    string messageBoxText = UebersetzungsHelper.Uebersetzung("ZielpfadInvalidFehler") ?? "ZielpfadInvalidFehler";
                    dialogFunc.Invoke(messageBoxText.Replace("{lineBreak}", Environment.NewLine),
                        UebersetzungsHelper.Uebersetzung("GruppenTitelInstallationsPfad"),
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    methoden.Logging.Log("Der Pfad ist nicht absolut.");
                    return false;
                }
                methoden.Logging.Log("Der Pfad ist absolut.");
                return true;
            }
            catch (Exception exc)
            {
                // Path.GetFullPath and the other Path calls can throw for malformed input. Here,
                // unlike in the checks above, the message is formatted with the path itself.
                string messageBoxText = UebersetzungsHelper.Uebersetzung("ZielpfadInvalidFehler") ?? "ZielpfadInvalidFehler";
                dialogFunc.Invoke(string.Format(messageBoxText.Replace("{lineBreak}", Environment.NewLine), pfad),
                   UebersetzungsHelper.Uebersetzung("GruppenTitelInstallationsPfad"),
                   System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                methoden.Logging.Exception("Allgemeiner Fehler bei der Pfadprüfung.", exc);
            }
            return false;
        }
    }
}
