/*
 * Gathers the install paths of the regular and one-time existing installations. For each path, it
 * looks for Setup\Setupinformationen.info, loads that file and passes the result to the file
 * database for saving. Empty paths, missing files and files that fail to load are logged and
 * skipped, and so is the installation the current setup options target. A second entry point asks
 * the file database to update stored information for older installations, using the engine's
 * packages, the setup's package settings and the icons.
 */
using System.Collections.Generic;
using System.Linq;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Models;

namespace IxveNor.Setup.Ui.Helper
{
    public static class DeinstallationsHelper
    {
        public static void SichereAlleInstallationsinformationen(Engine engine)
        {
            // Regular installations come first and one-time installations are appended. Duplicates
            // are not removed, so a path present in both lists is checked and saved twice.
            List<ComparablePath> pfadliste =
                engine.VorhandeneInstallationen.Select(x => x.Installationspfad).ToList();
            pfadliste.AddRange(
                engine.VorhandeneEinmaligeInstallationen.Select(x => x.Installationspfad));

            engine.Methoden.Logging.Log($"Weitere Installationen: {pfadliste.Count}");

            foreach (var pfad in pfadliste)
            {
                // A null or empty path is skipped before any logging, so the "Weitere
                // Installationen" count can be higher than the number of paths actually checked.
                if (ComparablePath.IsNullOrEmpty(pfad)) continue;
                engine.Methoden.Logging.Log($"Prüfe Sicherung für Deinstallation von '{pfad}'");

                // For a path such as C:\IxveNorTest, the file looked for is the
                // Setupinformationen.info inside its Setup subfolder.
                var installationsinfospfad = pfad?.Combine("Setup", "Setupinformationen.info");
                engine.Methoden.Logging.Log($"Prüfe Existenz von '{installationsinfospfad}'");
                if (!engine.Methoden.FileSystem.Exists(installationsinfospfad, engine.Methoden.Logging.Exception))
                {
                    engine.Methoden.Logging.Log("Der Pfad existiert nicht");
                    continue;
                }

                engine.Methoden.Logging.Log($"Lade Informationen aus '{installationsinfospfad}'");
                var installationsinfos =
                    InstallationsHelper.LadeInstallationsinformationen(engine, installationsinfospfad);

                if (installationsinfos == null)
                {
                    engine.Methoden.Logging.Log("Keine Informationen gefunden");
                    continue;
                }

                // This comparison comes after loading, so the install target is still read and
                // logged but is never saved. If there are no options or the option path is empty,
                // no path is excluded.
                if (engine.Installationsoptionen != null && !ComparablePath.IsNullOrEmpty(engine.Installationsoptionen.Installationspfad))
                {
                    if (pfad?.IsEqual(engine.Installationsoptionen.Installationspfad) == true) continue;
                }

                engine.Methoden.Logging.Log($"Sichere Installation falls nötig '{pfad}'");
                engine.Methoden.FileDatabase.SaveInstallation(installationsinfos, engine.Methoden.Logging);
            }
        }

        public static void AktualisiereDeinstallationsinformationen(Engine engine)
        {
            engine.Methoden.FileDatabase.UpdateInstallationsinformationenFuerAeltereInstallationen(
                engine.Packages, engine.Setupinformationen.Packages, engine.Icons, engine.Methoden.Logging);
        }
    }
}
