using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using IxveNor.Setup.Ui.Controls.Helper;

namespace IxveNor.Setup.Ui.Helper
{
    /// <summary>
    /// Hilfe zur Ermittlung von offenen Prozessen beim Programstart
    /// </summary>
    public static class OffeneProcessErkennungsHelper
    {
        /// <summary>
        /// Gibt die Liste der offenen Processe zurück, welche sich im Installationsverzeichniss befinden
        /// </summary>
        public static List<string> HoleListeOffenerProcesseVonZuInstallierendenProgramme(List<Package> packages, ComparablePath installationspfad, ComparablePath appDataInstallationspfad)
        {
            // Holds each package display name at most once, however many of its processes are
            // running.
            List<string> progs = new List<string>();

            // Both roots are normalized the same way as the process directory so the Contains
            // checks compare like with like.
            installationspfad = PfadHelper.NormalisierePfad(installationspfad);
            appDataInstallationspfad = PfadHelper.NormalisierePfad(appDataInstallationspfad);

            //Über die zu installierenden Pakete iterieren

            foreach (Package pack in packages
                .ZuInstallieren(true)
                .Where(x => x.OffeneProzessePruefen && x.ArchivInfo?.AusfuehrbareDateien != null && x.ArchivInfo.AusfuehrbareDateien.Any()))
            {
                //Über die ausfürbaren Dateien iterieren

                foreach (ComparablePath ausfPath in pack.ArchivInfo.AusfuehrbareDateien)
                {
                    //Offene Prozesse anhand ausfürbarer Dateien holen
                    foreach (Process prog in Process.GetProcessesByName(ausfPath?.GetFileNameWithoutExtension()?.NormalizedPath))
                    {
                        // One process that exits or denies access must not abort the scan of the
                        // rest.
                        try
                        {
                            string programmPfad = ProcessExecutablePath(prog);

                            if (string.IsNullOrWhiteSpace(programmPfad)) //Schutz vor x64->x64 Zugriff Fehlern
                                continue;

                            // The directory is mapped to a local path before normalizing so it can
                            // match the install roots.
                            ComparablePath exeDirectory =
                                PfadHelper.NormalisierePfad(
                                    PfadHelper.ErmittleLokalenPfad(new ComparablePath(Path.GetDirectoryName(programmPfad))));

                            // Only processes inside the install folder or the AppData install
                            // folder count; a same-named program elsewhere is ignored.
                            if (!exeDirectory.Contains(installationspfad) && !exeDirectory.Contains(appDataInstallationspfad)) continue;

                            var paketAnzeigename = UebersetzungsHelper.HoleAnzeigename(pack.Id, null, false);

                            if (!progs.Contains(paketAnzeigename))
                                progs.Add(UebersetzungsHelper.HoleAnzeigename(pack.Id, null,false));
                        }
                        catch (Exception) { }
                    }
                }
            }

            return progs;
        }

        /// <summary>
        /// Hole die Prozess ausführbare Datei
        /// </summary>
        private static string ProcessExecutablePath(Process process)
        {

            // Darüber bekommst du nur einen Prozess im Adminmodus, wenn du das Programm im Adminmodus ausführst, deswegen vorher schon versuch mainmodule -> verringerong von Fehlern

            try
            {
                // MainModule is tried first; when it throws, the WMI query is the fallback.
                return process.MainModule.FileName;
            }
            catch
            {
                // Get Process Id für x64->x64 Verbindungen
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ExecutablePath, ProcessID FROM Win32_Process");

                // Every process is listed and matched by id, because the query carries no filter.
                foreach (ManagementObject item in searcher.Get())
                {
                    object id = item["ProcessID"];
                    object path = item["ExecutablePath"];

                    // Rows with a null path are skipped; the ids of all others are compared as
                    // strings.
                    if (path != null)
                    {
                        if (id.ToString() == process.Id.ToString())
                        {
                            return path.ToString();
                        }
                    }
                }
            }

            // An empty result makes the caller skip this process.
            return string.Empty;
        }
    }
}
