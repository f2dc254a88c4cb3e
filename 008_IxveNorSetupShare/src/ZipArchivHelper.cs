/*
 * Compresses a whole folder into a zip file, or extracts a zip into a folder. Both methods catch
 * every exception and return false with the exception text in fehler; on success, fehler is empty.
 */
using System;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Share.Models.External;

namespace IxveNor.Setup.Share
{
    public static class ZipArchivHelper
    {
        public static bool KomprimiereGesamtenOrdner(ComparablePath ordnerName, ComparablePath zipDateiName, out string fehler)
        {
            try
            {
                var fileMethods = new FileMethods(true, null);
                // An existing zip file is deleted first, so the archive is built from scratch.
                if (fileMethods?.Exists(zipDateiName, null) == true)
                {
                    fileMethods.Delete(zipDateiName, null, null);
                }

                var archive = new ZipMethods().CreateZipArchive(null);
                archive.AddDirectory(ordnerName);
                archive.Save(zipDateiName);
                fehler = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                fehler = ex.ToString();
                return false;
            }
        }

        public static bool DekomprimiereGesamtenOrdner(ComparablePath zipDateiName, ComparablePath zielOrdnerName, ILogging logging, out string fehler)
        {
            try
            {
                // All entries are extracted into the target folder.
                new ZipMethods().OpenZipArchvie(zipDateiName, logging).ExtractAll(zielOrdnerName);
                fehler = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                fehler = ex.ToString();
                return false;
            }
        }
    }
}
