/*
 * Groups file helpers for the setup: reading a stream into memory, clearing a read-only flag,
 * checking exclusive access to a file and validating a folder for temporary use. TesteOrder makes
 * sure the folder exists, calls TestVerfuegbarenSpeicher, then runs a create, write, read and
 * delete cycle on a probe file, and returns the first failing TempFolderChangeResult.
 * PruefeTempPfad runs the temp-path test through ISetupExternalMethods. On failure it either
 * passes the result to a caller's action or keeps asking for a new folder in dialogs whose text
 * comes from GeneriereHinweisText. The class holds no fields, so calls share no state.
 */
using System.IO;

using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Helper
{
    using System;
    using System.Windows.Forms;

    public static class FileHelper
    {
        #region Public Methods

        /// <summary>
        /// Copies everything from the stream's current position to its end into a new array, in 16
        /// KiB chunks, until Read returns 0. For example, 40,000 bytes arrive as 16,384 + 16,384 +
        /// 7,232 when each Read fills its buffer. The input stream is left open and positioned at
        /// its end.
        /// </summary>
        public static byte[] ReadStreamToByteArray(Stream input)
        {
            var buffer = new byte[16 * 1024]; // Fragment buffer size
            using (var ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Entfernt das NurLese-Attribut einer Datei.
        /// </summary>
        /// <param name="filePath">Pfad der Datei</param>
        /// <param name="logging">Optionale Logging-Methode</param>
        public static void RemoveIsReadOnlyFromFile(ComparablePath filePath, Action<string, Exception> logging = null)
        {
            // Every failure is swallowed and only reported when a logging callback is given; this
            // includes a null path, which makes the FileInfo constructor throw.
            try
            {
                var fi = new FileInfo(filePath?.NormalizedPath);
                fi.IsReadOnly = false;
            }
            catch (Exception ex)
            {
                logging?.Invoke("Fehler beim entfernen der IsReadOnly Eigenschaft", ex);
            }
        }

        /// <summary>
        /// Returns true only when the file can be opened for read/write with no sharing and is
        /// longer than zero bytes. A locked, missing or empty file, or a null path, gives false,
        /// and any exception is logged rather than rethrown.
        /// </summary>
        public static bool IsFileReady(ComparablePath sFilename, Action<string, Exception> logging = null)
        {
            try
            {
                // The read-only flag is cleared first because opening with FileAccess.ReadWrite
                // fails on a read-only file, which would look the same as a lock.
                RemoveIsReadOnlyFromFile(sFilename, logging);

                logging?.Invoke("Prüfe ob Datei geöffnet werden kann", null);
                // If the file can be opened for exclusive access it means that the file
                // is no longer locked by another process.
                using (FileStream inputStream = File.Open(sFilename?.NormalizedPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    // An empty file that opens without error falls through to the false path below
                    // and logs that it could not be opened.
                    if (inputStream.Length > 0)
                    {
                        logging?.Invoke("Datei konnte geöffnet werden", null);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                logging?.Invoke("Fehler beim Prüfen ob die Datei geöffnet werden kann", ex);
            }

            logging?.Invoke("Datei konnte nicht geöffnet werden", null);
            return false;
        }

        /// <summary>
        /// Compares the required bytes with the free space on the root of the given path's drive.
        /// The comparison is in bytes; only the log output is cut to whole MB by integer division,
        /// so 1,572,864,000 bytes logs as 1500 MB. A required size of zero or less skips the query
        /// and returns Erfolgreich.
        /// </summary>
        public static TempFolderChangeResult TestVerfuegbarenSpeicher(IFileSystem fileMethods, ComparablePath root, Action<string> logging, Action<string, Exception> exceptionLogging, long benotigterSpeicherplatz)
        {
            logging("Benötigter Speicherplatz: " + ((benotigterSpeicherplatz / 1024 / 1024)) + " MB");
            if (benotigterSpeicherplatz > 0)
            {
                var root2 = fileMethods.DirectoryRoot(root);
                logging("Verzeichnis: " + root2);
                logging("Ermittle Verfügbaren Speicherplatz.");
                var verfuegbarerSpeicherplatz = fileMethods.GetAvailableSpaceOnDrive(root2, logging, exceptionLogging);
                // The file system yields null when free space cannot be read, and this is reported
                // as its own result rather than as too little space.
                if (verfuegbarerSpeicherplatz == null)
                {
                    logging(@"Speicherplatz konnte nicht ermittelt werden");
                    return TempFolderChangeResult.VerfuegbarerSpeicherplatzKonnteNichtErmitteltWerden;
                }

                logging("Verfügbarer Speicherplatz: " + ((verfuegbarerSpeicherplatz / 1024) / 1024) + " MB");
                if (benotigterSpeicherplatz > verfuegbarerSpeicherplatz)
                {
                    return TempFolderChangeResult.SpeicherplatzNichtAusreichend;
                }
            }

            return TempFolderChangeResult.Erfolgreich;
        }

        /// <summary>
        /// Testet die Verzeichnis auf Lese-, Schreib- und Löschmöglichkeiten
        /// </summary>
        /// <param name="fileMethods"></param>
        /// <param name="ordner"></param>
        /// <param name="logging"></param>
        /// <param name="exceptionLogging"></param>
        /// <param name="benotigterSpeicherplatz">Der benötigte Speicherplatz in Bytes</param>
        /// <returns></returns>
        public static TempFolderChangeResult TesteOrder(IFileSystem fileMethods, ComparablePath ordner, Action<string> logging, Action<string, Exception> exceptionLogging, long benotigterSpeicherplatz)
        {
            logging("Prüfe Pfad: " + ordner);
            if (!fileMethods.DirectoryExists(ordner, false))
            {
                logging("Ordner existiert nicht");
                // Creation errors are only logged; the existence check that follows is what
                // decides whether the folder counts as unusable.
                try
                {
                    logging("Versuche Ordner zu erzeugen");
                    fileMethods.DirectoryCreate(pfad: ordner, isFilePath: false);
                }
                catch (Exception ex)
                {
                    exceptionLogging($"Das Verzeichnis {ordner} konnte nicht angelegt werden: {ex.Message}", ex);
                }

                if (!fileMethods.DirectoryExists(ordner, false))
                {
                    logging("Ordner konnte nicht angelegt werden");
                    return TempFolderChangeResult.VerzeichnisKonnteNichtAngelegtWerden;
                }
            }

            logging("Ordner erfolgreich angelegt");

            // Free space is checked before any file is written, so a full drive reports
            // SpeicherplatzNichtAusreichend rather than a write failure.
            var result = TestVerfuegbarenSpeicher(fileMethods, ordner, logging, exceptionLogging, benotigterSpeicherplatz);
            if (result != TempFolderChangeResult.Erfolgreich)
                {
                return result;
            }

            var datei = ordner?.Combine("Test.txt");
            logging("Prüfe Dateiaktionen  mittels " + datei);
            try
            {
                logging("Prüfe erzeugung von " + datei);
                if (!fileMethods.Create(datei, exceptionLogging))
                {
                    logging("Datei konnte nicht erzeugt werden.");
                    return TempFolderChangeResult.DateiSchreibenNichtMoeglich;
                }

                logging("Datei erfolgreich erzeugt.");
                // A successful Create is not taken on its own; the probe file must also be visible
                // afterwards.
                if (!fileMethods.Exists(datei))
                {
                    exceptionLogging($"Die Datei {datei} existiert nicht", null);
                    return TempFolderChangeResult.DateiSchreibenNichtMoeglich;
                }

                logging("Prüfen Schreiben in Datei.");
                fileMethods.WriteAllText(datei, "Test", exceptionLogging);
                logging("Prüfen Lesen aus Datei.");
                // Writing has no result check of its own, so any mismatch with the exact text
                // "Test" is reported here as DateiLesenNichtMoeglich.
                if (fileMethods.ReadAllText(datei, exceptionLogging) != "Test")
                {
                    logging("Lesen\\Schreiben nicht erfolgreich.");
                    return TempFolderChangeResult.DateiLesenNichtMoeglich;
                }

                logging("Prüfen Löschen der Datei.");
                // Beim ersten mal werden z.T. noch Handles gehalten. Deswegen testen wir zweimal.
                bool geloescht = fileMethods.Delete(datei);
                // Delete is tried at most twice. After a failed first attempt the code waits 100
                // ms and tries once more; a successful first attempt skips the second call through
                // short-circuit evaluation.
                if (!geloescht)
                    System.Threading.Thread.Sleep(100);
                if (!geloescht && !fileMethods.Delete(datei))
                {
                    logging("Löschen nicht erfolgreich.");
                    return TempFolderChangeResult.DateiLoeschenNichtMoeglich;
                }

                logging("Löschen erfolgreich.");
            }
            catch (Exception ex)
            {
                // Any exception from the probe steps maps to DateiSchreibenNichtMoeglich,
                // whichever step threw it.
                exceptionLogging($"Die Datei {datei} konnte nicht angelegt werden: {ex.Message}", ex);
                return TempFolderChangeResult.DateiSchreibenNichtMoeglich;
            }
            return TempFolderChangeResult.Erfolgreich;
        }

        /// <summary>
        /// Overload for callers that handle a failed check themselves, with no new-path function
        /// passed on. If the action is left null, the dialog loop runs with a null path function.
        /// </summary>
        public static void PruefeTempPfad(ISetupExternalMethods methoden, long groesse, Func<string, string> uebersetzung, Action<Action<string>, Func<string, string>, TempFolderChangeResult> entpackenNichtMoeglichAction = null)
        {
            PruefeTempPfad(methoden, groesse, uebersetzung, null, entpackenNichtMoeglichAction);
        }

        /// <summary>
        /// Overload for the interactive case: on failure the user is asked for a new temp folder,
        /// and neuerPfadFunc is handed to LegeNeuenTemppfadFest.
        /// </summary>
        public static void PruefeTempPfad(ISetupExternalMethods methoden, long groesse, Func<string, string> uebersetzung, Func<ComparablePath> neuerPfadFunc)
        {
            PruefeTempPfad(methoden, groesse, uebersetzung, neuerPfadFunc, null);
        }

        /// <summary>
        /// A successful first test only logs and returns. On failure, a TempFolderChangeResult is
        /// obtained separately from TesteTemppfadMitResult, because TesteTemppfad yields only a
        /// bool.
        /// </summary>
        private static void PruefeTempPfad(ISetupExternalMethods methoden, long groesse, Func<string, string> uebersetzung, Func<ComparablePath> neuerPfadFunc, Action<Action<string>, Func<string, string>, TempFolderChangeResult> entpackenNichtMoeglichAction)
        {
            methoden.Logging.Log("Prüfe temporären Pfad.");
            if (!methoden.FileSystem.TesteTemppfad(methoden.Logging.Log, methoden.Logging.Exception, groesse))
            {
                methoden.Logging.Log("Prüfung des temporären Pfades nicht erfolgreich.");
                if (entpackenNichtMoeglichAction != null)
                {
                    // When an action is given, it receives the logger, the translation function
                    // and the failure result, and the method returns without logging success.
                    entpackenNichtMoeglichAction(methoden.Logging.Log, uebersetzung, methoden.FileSystem.TesteTemppfadMitResult(methoden.Logging.Log, methoden.Logging.Exception, groesse));
                    return;
                }
                else
                {
                    var neuerPfadTest = methoden.FileSystem.TesteTemppfadMitResult(methoden.Logging.Log, methoden.Logging.Exception, groesse);
                    var hinweisText = GeneriereHinweisText(methoden, neuerPfadTest, uebersetzung, groesse);

                    methoden.ShowDialog(hinweisText, uebersetzung("HinweisAuswahlNeuesTempVerzeichnis"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // The loop exits only when LegeNeuenTemppfadFest returns Erfolgreich; each
                    // failed attempt shows a dialog describing that attempt's result and then asks
                    // again.
                    while (true)
                    {
                        var ergebnis = methoden.FileSystem.LegeNeuenTemppfadFest(neuerPfadFunc, methoden.Logging.Log, methoden.Logging.Exception, groesse);
                        if (ergebnis == TempFolderChangeResult.Erfolgreich)
                        {
                            break;
                        }

                        var ergebnisText = GeneriereHinweisText(methoden, ergebnis, uebersetzung, groesse);
                        methoden.ShowDialog(ergebnisText, uebersetzung("HinweisAuswahlNeuesTempVerzeichnis"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            methoden.Logging.Log("Prüfung des temporären Pfades erfolgreich.");
        }

        /// <summary>
        /// Hinweistext für den Nutzer im Falle eines Fehlschlagens der Methode.
        /// </summary>
        /// <param name="methoden">Die Externen Methoden</param>
        /// <param name="neuerPfadTest">Das Ergebnis des Tests</param>
        /// <param name="uebersetzung">Die Übersetzungsmethode</param>
        /// <param name="groesse">Die Mindestgröße des Speicherplatzes</param>
        /// <returns>Ein Hinweistext zur Verdeutlichung des Fehlers</returns>
        public static string GeneriereHinweisText(IExternalMethods methoden, TempFolderChangeResult neuerPfadTest, Func<string, string> uebersetzung, long groesse)
        {
            var hinweisText = string.Empty;
            // The shortfall is always measured against the drive of TempPath(), not the folder
            // that was tested, and the space query runs for every result type. If free space
            // cannot be read, the nullable difference is null and the placeholder below is
            // formatted as empty.
            var fehlderMenge = groesse - methoden.FileSystem.GetAvailableSpaceOnDrive(methoden.FileSystem.TempPath(), methoden.Logging.Log, methoden.Logging.Exception);
            switch (neuerPfadTest)
            {
                case TempFolderChangeResult.VerzeichnisKonnteNichtAngelegtWerden:
                    hinweisText = uebersetzung("HinweisVerzeichnisAnlegenNichtMoeglich");
                    break;
                case TempFolderChangeResult.DateiLesenNichtMoeglich:
                    hinweisText = uebersetzung("HinweisLesenInVerzeichnisNichtMoeglich");
                    break;
                case TempFolderChangeResult.DateiLoeschenNichtMoeglich:
                    hinweisText = uebersetzung("HinweisLoeschenInVerzeichnisNichtMoeglich");
                    break;
                case TempFolderChangeResult.DateiSchreibenNichtMoeglich:
                    hinweisText = uebersetzung("HinweisSchreibenInVerzeichnisNichtMoeglich");
                    break;
                case TempFolderChangeResult.SpeicherplatzNichtAusreichend:
                    // Bytes become whole MB by integer division: 524,288,000 needed minus
                    // 209,715,200 free gives 314,572,800, shown as 300.
                    hinweisText = string.Format(uebersetzung("HinweisSpeicherplatzNichtAusreichend"), fehlderMenge / 1024 / 1024);
                    break;
                case TempFolderChangeResult.VerfuegbarerSpeicherplatzKonnteNichtErmitteltWerden:
                    hinweisText = uebersetzung("HinweisSpeicherplatzNichtErmittelbar");
                    break;
            }

            // Results without a case, such as Erfolgreich, leave the text empty, so only a leading
            // space and the request to choose a new folder remain.
            hinweisText = hinweisText + " " + uebersetzung("HinweisNeuesVerzeichnisWaehlen");
            return hinweisText;
        }

        #endregion Public Methods
    }
}
