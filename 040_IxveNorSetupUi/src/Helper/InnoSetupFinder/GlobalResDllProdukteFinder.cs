/*
 * Collects installed products by scanning the folders of the GlobalRes DLL paths taken from the
 * registry. For each path it lists the .exe files directly in that folder and keeps those whose
 * name contains an entry of IxveNorProduktFinder.ProdukteFindbarDurchGlobalResDll. It reads their
 * product data through FinderHelper and adds the results to one shared list. The first matching
 * exe of a folder also triggers a single Elster search for that folder. Exceptions are swallowed
 * at each level, so a failing folder or exe only drops its own entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Helper.InnoSetupFinder
{
    public static class GlobalResDllProdukteFinder
    {
        #region Methoden

        /// <summary>
        ///     Holt alle IxveNor-Programme die ueber den GlobalResDll Pfad gefunden werden koennen.
        /// </summary>
        public static ICollection<InnoSetupInstallation> Start(IExternalMethods externeMethoden, IEnumerable<ComparablePath> globalResDllPfade)
        {
            // The helpers fill this list in place, so whatever was added before an exception is
            // still returned.
            var installierteProduktListe = new List<InnoSetupInstallation>();
            try
            {
                if (globalResDllPfade != null)
                {
                    // Paths are not deduplicated. Two DLL paths in the same folder, such as
                    // GlobalRes.dll and GlobalResXP.dll, cause that folder to be scanned, and its
                    // products added, twice.
                    foreach (var pfad in globalResDllPfade)
                    {
                        SucheGlobalResDllPfadNachProdukte(ref installierteProduktListe, externeMethoden, pfad);
                    }
                }
            }
            catch (Exception)
            {
            }
            return installierteProduktListe;
        }

        /// <summary>
        ///     Findet Produkte im angegebenenen GlobalRes Pfad.
        /// </summary>
        private static void SucheGlobalResDllPfadNachProdukte(ref List<InnoSetupInstallation> produktListe, IExternalMethods externeMethoden, ComparablePath globalResDllPfad)
        {
            try
            {
                // Exe suchen
                var directoryName = globalResDllPfad?.GetDirectoryName();
                if (string.IsNullOrWhiteSpace(directoryName?.NormalizedPath))
                {
                    return;
                }

                // There is one flag per folder, passed by ref through each exe of the loop. The
                // Elster search therefore runs at most once per folder, and only when at least one
                // exe passes the name check.
                var elsterGesucht = false;
                foreach (var x in externeMethoden.FileSystem.DirectoryGetFiles(directoryName, "*.exe", System.IO.SearchOption.TopDirectoryOnly, true))
                {
                    SucheMitExePfadNachProdukt(ref produktListe, externeMethoden, x, directoryName, ref elsterGesucht);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///     Prueft alle Exe Pfade innerhalb des Infodir pfades und holt sich die Informationen des Exes. Zusätzlich wird der
        ///     Elster-Ordner gesucht.
        /// </summary>
        private static void SucheMitExePfadNachProdukt(ref List<InnoSetupInstallation> produktListe, IExternalMethods externeMethoden, ComparablePath produktExePfad, ComparablePath produktInstallPfad, ref bool elsterGesucht)
        {
            try
            {
                if (produktExePfad == null)
                {
                    return;
                }

                // Exe hat keinen offiziellen IxveNor Installationspfad
                if (!IstProdukteFindbarDurchGlobalResDll(produktExePfad?.GetFileName()))
                {
                    return;
                }

                if (!elsterGesucht)
                {
                    // The flag is set before searching, so a search that returns null or throws is
                    // not repeated for later exes in the same folder.
                    elsterGesucht = true;
                    var elsterInnoInstallation = ElsterHelper.Suche(externeMethoden, produktInstallPfad);
                    if (elsterInnoInstallation != null)
                    {
                        produktListe.Add(elsterInnoInstallation);
                    }
                }

                var innoInstallation = FinderHelper.HoleIxveNorProduktInfos(externeMethoden, produktExePfad, true);
                // Entries lacking Name, Version or a path are dropped, so only complete products
                // reach the list.
                if (innoInstallation == null || innoInstallation.HatLeerePflichtwerte())
                {
                    return;
                }

                produktListe.Add(innoInstallation);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///     Pruefen, ob das angegebene GlobalRes Produkt durch die GlobalRes Dll gefunden werden soll
        /// </summary>
        private static bool IstProdukteFindbarDurchGlobalResDll(ComparablePath fileName)
        {
            var globalResDllProdukteFindbar = IxveNorProduktFinder.ProdukteFindbarDurchGlobalResDll();
            // This is a plain substring match on the normalized file name: any name containing,
            // say, "FibuSQL" anywhere qualifies. The name list is rebuilt on each call.
            return !ComparablePath.IsNullOrEmpty(fileName) && globalResDllProdukteFindbar.Any(x => fileName.NormalizedPath.Contains(x));
        }

        #endregion
    }
}
