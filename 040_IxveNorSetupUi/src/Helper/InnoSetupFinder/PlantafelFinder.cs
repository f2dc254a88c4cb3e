/*
 * Finds Plantafel installations from the Uninst.ico paths listed in SharedDLLs. For each path it
 * goes from the icon's folder up one level, looks there for "Ixvenor Plantafel.exe" and reads its
 * product data through FinderHelper. Only complete entries are kept. A failure for one path yields
 * no entry for it and does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Helper.InnoSetupFinder
{
    public static class PlantafelFinder
    {
        #region Methoden

        /// <summary>
        ///     Holt alle Plantafel Installationen die ueber den Uninst.ico Pfad gefunden werden koennen.
        /// </summary>
        public static ICollection<InnoSetupInstallation> Start(IExternalMethods externeMethoden, IEnumerable<string> uninstIcoPfade)
        {
            var installierteProduktListe = new List<InnoSetupInstallation>();
            try
            {
                if (uninstIcoPfade != null)
                {
                    foreach (var pfad in uninstIcoPfade)
                    {
                        var plantafel = FindePlantafelImOrdner(externeMethoden, pfad);
                        if (plantafel != null)
                        {
                            installierteProduktListe.Add(plantafel);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return installierteProduktListe;
        }

        private static InnoSetupInstallation FindePlantafelImOrdner(IExternalMethods externeMethoden, string uninstIcoPfad)
        {
            try
            {
                var directoryName = Path.GetDirectoryName(uninstIcoPfad);
                if (string.IsNullOrWhiteSpace(directoryName))
                {
                    return null;
                }

                // The exe is expected one level above the icon's folder:
                // "...\Plantafel\Uninst\Uninst.ico" leads to a search in "...\Plantafel". A folder
                // without a parent makes GetParent return null, which ends in the catch below and
                // returns null.
                var bin = new ComparablePath(Directory.GetParent(directoryName).FullName);
                var exe = externeMethoden.FileSystem.DirectoryGetFiles(bin, "Ixvenor Plantafel.exe", SearchOption.TopDirectoryOnly, true).FirstOrDefault();
                // Only the first file found is used.
                if (string.IsNullOrWhiteSpace(exe.NormalizedPath))
                {
                    return null;
                }

                var informationen = FinderHelper.HoleIxveNorProduktInfos(externeMethoden, exe, false);
                // Like the GlobalRes search, entries lacking Name, Version or path are discarded.
                if (informationen == null || informationen.HatLeerePflichtwerte())
                {
                    return null;
                }

                return informationen;
            }
            catch (Exception)
            {
            }

            return null;
        }

        #endregion
    }
}
