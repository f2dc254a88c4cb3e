/*
 * Reads the version resource of a product executable and turns it into an InnoSetupInstallation
 * with name, version, description, creation time, language variant and a workstation-install flag.
 * All file access goes through the IExternalMethods file system abstraction, and StandardXmlHelper
 * can optionally supply a StandardXml version number. Every exception, including those thrown
 * deliberately for a blank path, a missing file, a zero-byte file or an unknown file name, is
 * caught at the end and becomes a null result, so callers only need to test for null.
 */
using System;
using System.IO;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Helper.InnoSetupFinder
{
    public static class FinderHelper
    {
        /// <summary>
        /// Ermittelt die InfInfos (Produktname, Version, etc.) zu einem vorhandenen IxveNor-Produkt.
        /// </summary>
        public static InnoSetupInstallation HoleIxveNorProduktInfos(IExternalMethods externeMethoden,
            ComparablePath filePath, bool holeStandardXmlDaten = true)
        {

            try
            {
                if (string.IsNullOrWhiteSpace(filePath?.NormalizedPath))
                {
                    throw new ArgumentException("Exe-Pfad ist IsNullOrWhiteSpace");
                }

                // fileInfo is fetched before the existence check and is only used for the size
                // test.
                FileInfo fileInfo = externeMethoden.FileSystem.GetFileInfo(filePath);

                if (!externeMethoden.FileSystem.Exists(filePath))
                {
                    throw new FileNotFoundException("Die Exe konnte nicht gefunden werden");
                }

                if (externeMethoden.FileSystem.FileSize(fileInfo) == 0)
                {
                    throw new FileFormatException("Dateigröße der Exe ist 0 bytes!");
                }

                System.Diagnostics.FileVersionInfo fileVersionInfo = externeMethoden.FileSystem.FileVersionInfo(filePath);

                int standardXmlVersion = 0;
                bool istArbeitsplatzVersion = false;

                // When the caller passes false, standardXmlVersion stays 0 and
                // istArbeitsplatzVersion stays false.
                if (holeStandardXmlDaten)
                {
                    standardXmlVersion = StandardXmlHelper.HoleVersion(externeMethoden, filePath);

                    // -1 means no StandardXml file was found. The flag is then reset so the
                    // InnoSetupInstallation constructor receives false together with -1.
                    if (standardXmlVersion == -1)
                    {
                        //keine StandardXml-Datei number gefunden--> nehmen wir erst einmal an, dass es sich um eine Arbeitsplatz-Version der Software handelt
                        istArbeitsplatzVersion = true;
                        //nicht-gefundene StandardXml-Datei wird nicht als Fehler angezeigt
                        holeStandardXmlDaten = false;
                    }
                }

                string produktName = externeMethoden.FileSystem.ProductName(fileVersionInfo);
                string copyright = string.Empty;

                try
                {
                    copyright = externeMethoden.FileSystem.LegalCopyright(fileVersionInfo).ToUpperInvariant();
                }
                catch (Exception)
                {
                    // ignored
                }

                // Path.GetFileName returns null only for a null input. That case throws and ends
                // in a null result.
                string dllFilename = Path.GetFileName(externeMethoden.FileSystem.FileName(fileVersionInfo));
                if (dllFilename == null)
                {
                    throw new FileNotFoundException("Der Name der Exe konnte nicht ermittelt werden");
                }
                // Upper-casing both sides makes the checks below case-insensitive.
                // "AuftragInt".ToUpperInvariant() gives "AUFTRAGINT", so it can match.
                string dllName = dllFilename.ToUpperInvariant();

                // Example: a file name "chsql.dll" becomes "CHSQL.DLL", so the version counts as
                // Swiss and Sprachversion below becomes "CH". Without any of the three matches it
                // is "D".
                bool istSchweizerVersion = dllName.Contains("CHSQL") || copyright.Contains("IXVENOR SOFTWARE AG") || dllName.Contains("AuftragInt".ToUpperInvariant());

                //der Produktname in der Exe ist falsch geschrieben
                if (produktName == "Kassenbuch" && istSchweizerVersion)
                {
                    // Only the exact product name "Kassenbuch" in a Swiss version is renamed.
                    produktName = "Kassabuch";
                }

                return new InnoSetupInstallation(holeStandardXmlDaten, standardXmlVersion)
                {
                    Name = produktName,
                    Version = externeMethoden.FileSystem.FileVersion(fileVersionInfo),
                    Beschreibung = externeMethoden.FileSystem.FileDescription(fileVersionInfo),
                    InstalliertAm = externeMethoden.FileSystem.GetCreationTime(filePath),
                    Pfad = filePath,
                    Sprachversion = istSchweizerVersion ? "CH" : "D",
                    IstArbeitsplatzInstallation = istArbeitsplatzVersion
                };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
