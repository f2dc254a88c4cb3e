/*
 * Reads the integer "version" attribute of the Standard.xml that belongs to a program file.
 * HoleStandardXmlPfad first looks in Daten\Update below the file's own folder. It then tries a
 * folder of the same name under the common application data folder. HoleVersion turns every
 * failure into -1.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Helper.InnoSetupFinder
{
    public static class StandardXmlHelper
    {
        #region Methoden

        public static int HoleVersion(IExternalMethods externeMethoden, ComparablePath filePath)
        {
            try
            {
                // Standard.xml holen
                var standardXmlPfad = HoleStandardXmlPfad(externeMethoden, filePath);

                // Version auslesen
                var xmlDoc = externeMethoden.Xml.LoadXDocument(standardXmlPfad);
                // A missing root, missing file, unparsable XML or non-numeric attribute all end in
                // the catch and return -1. A missing attribute falls through to the same -1.
                if (xmlDoc.Root == null)
                {
                    throw new XmlException("Root von Standard.xml konnte nicht gefunden werden");
                }

                var version = xmlDoc.Root.Attribute("version");
                if (version != null)
                {
                    return int.Parse(version.Value, NumberStyles.Number, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
            }

            return -1;
        }

        private static ComparablePath HoleStandardXmlPfad(IExternalMethods externeMethoden, ComparablePath filePath)
        {
            // filePath is treated as a file, e.g. "...\Suite\app.exe", and its folder "...\Suite"
            // is checked first.
            var directoryName = filePath?.GetDirectoryName();

            if (ComparablePath.IsNullOrEmpty(directoryName))
            {
                throw new DirectoryNotFoundException("Konnte den DirectoryName aus dem Standard.xml-Pfad nicht lesen");
            }

            // Standard xml in selbem Verzeichnis
            var checkPath = directoryName?.Combine(@"Daten\Update\Standard.xml");
            if (externeMethoden.FileSystem.Exists(checkPath))
            {
                return checkPath;
            }

            // Standard.xml im ProgramData-Verzeichnis suchen wenn nicht direkt im selben Pfad vorhanden
            var programDataPath = externeMethoden.FileSystem.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)?.Combine(directoryName?.GetFileName());
            checkPath = programDataPath?.Combine(@"Daten\Update\Standard.xml");
            if (externeMethoden.FileSystem.Exists(checkPath))
            {
                return checkPath;
            }

            throw new FileNotFoundException("Standard.xml wurde nicht gefunden");
        }

        #endregion
    }
}
