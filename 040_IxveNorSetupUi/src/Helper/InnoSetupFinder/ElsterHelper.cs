using System;
using System.IO;
using System.Text.RegularExpressions;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Helper.InnoSetupFinder
{
    public static class ElsterHelper
    {
        /// <summary>
        /// Sucht eine IxveNor Elster-Installation
        /// </summary>
        public static InnoSetupInstallation Suche(IExternalMethods externeMethoden, ComparablePath produktInstallPfad)
        {
            string fehlermeldung = null;
            InnoSetupInstallation innoInstallation = null;

            try
            {
                innoInstallation = CheckElster(externeMethoden, produktInstallPfad, out fehlermeldung);
            }
            catch (Exception)
            {
                // An empty message suppresses the log entry for exceptions.
                fehlermeldung = string.Empty;
            }

            if (!string.IsNullOrEmpty(fehlermeldung))
            {
                externeMethoden.Logging.Log(fehlermeldung);
            }

            return innoInstallation;
        }

        /// <summary>
        /// Prüft, ob eine IxveNor Elster-Installation vorhanden ist
        /// </summary>
        private static InnoSetupInstallation CheckElster(IExternalMethods externeMethoden,
            ComparablePath produktInstallationsPfad, out string fehlerMeldung)
        {
            //erst einmal bleibt der Fehlercode NoError, dann prüfen wir, ob wir den Ordner finden
            fehlerMeldung = string.Empty;

            // The module is expected in the "Elster" subfolder with an ELSTER.INI inside it.
            ComparablePath elsterPfad = produktInstallationsPfad?.Combine("Elster");

            if (!externeMethoden.FileSystem.DirectoryExists(elsterPfad))
            {
                //nein, also interessiert es uns auch nicht weiter
                fehlerMeldung = $"Elster Pfad konnte nicht gefunden werden: {elsterPfad}";
                return null;
            }

            ComparablePath elsterIniFile = elsterPfad?.Combine("ELSTER.INI");


            //jahaa, wir haben den Ordner gefunden, aber gibt es denn auch die gesuchte ELSTER.INI drin?
            if (!externeMethoden.FileSystem.Exists(elsterIniFile))
            {
                //Quatsch, es gibt zwar den Ordner aber es liegt kein benötigtes File drin.
                fehlerMeldung = $"Elster.ini konnte nicht gefunden werden: {elsterIniFile}";
                return null;
            }

            //anhand der ELSTER.INI versuchen die Version zu bestimmen
            string elsterVersion = HoleElsterVersion(elsterIniFile);

            if (elsterVersion == null)
            {
                //die gesuchte Version konnte aus der ELSTER.INI nicht gefunden werden
                fehlerMeldung = "Die Elster-Version konnte nicht ermittelt werden.";
                return null;
            }

            string innerVersion = "0.0.0";
            string[] elsterSplit = elsterVersion.Split('.');

            if (elsterSplit.Length == 3)
            {
                int erg = 0;
                int versionsNummer = 0;
                int vereinigung = 0;

                if (int.TryParse(elsterSplit[0], out erg))
                {
                    vereinigung = erg;
                }

                if (int.TryParse(elsterSplit[1], out erg))
                {
                    versionsNummer = erg;
                }

                if (int.TryParse(elsterSplit[2], out erg))
                {
                    // A part that does not parse leaves erg at 0 from the TryParse, so the result
                    // starts with 0.
                    erg = erg % 2000;
                }

                // Parts that do not parse count as 0.
                innerVersion = string.Join(".", erg, versionsNummer, vereinigung, "0");
            }

            //ein gefundene Setup zurückgeben
            return new InnoSetupInstallation
            {
                Pfad = elsterPfad,
                Version = elsterVersion,
                InterneVersion = innerVersion,
                Name = "Elstermodul",
                Beschreibung = "IxveNor Elstermodul",
                InstalliertAm = File.GetCreationTime(elsterIniFile?.NormalizedPath)
            };
        }

        /// <summary>
        /// Sucht innerhalb einer Datei nach der Versionsnummer. Gesucht wird nach Inhalt, Dateiname ist egal.
        /// </summary>
        /// <returns>elsterVersion</returns>
        private static string HoleElsterVersion(ComparablePath elsterIniFilePfad)
        {
            //der Elster.ini lesen
            using (var reader = new StreamReader(elsterIniFilePfad?.NormalizedPath))
            {
                String zeile;

                // Only the first line containing "Version" is used, and its first quoted text is
                // the result.
                while ((zeile = reader.ReadLine()) != null)
                {
                    //finde die Zeile, die die Versionsnummer enthält
                    if (zeile.Contains("Version"))
                    {
                        MatchCollection elsterVersionMatch = Regex.Matches(zeile, "\"([^\"]*)\"");
                        // That line must contain a quoted value, otherwise indexing the matches
                        // throws.
                        return elsterVersionMatch[0].ToString().Replace("\"", string.Empty);
                    }
                }
            }

            return null;
        }
    }
}
