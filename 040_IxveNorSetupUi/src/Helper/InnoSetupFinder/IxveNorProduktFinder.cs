/*
 * Detects Inno Setup and InstallShield installations and adds them to a list of known
 * installations. Run reads the SharedDLLs registry value names once. It hands GlobalRes DLL paths
 * to GlobalResDllProdukteFinder and Uninst.ico paths to PlantafelFinder.
 * FuegeInnoSetupInstallationenHinzu then groups the found products by folder into one Installation
 * per folder. FuegeSLmobileInstallationHinzu reads a single fixed Uninstall registry entry
 * instead. Both extension methods skip paths already in the list and add to it directly, so each
 * new instance number is chosen with the earlier additions already present.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IxveNor.Setup.Share.Helper.Setup;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Helper.InnoSetupFinder
{
    public static class IxveNorProduktFinder
    {
        #region Methoden

        /// <summary>
        ///     Nicht vollständige Liste von Produkten und Mitteln, die von der GlobalResDll gefunden werden können
        /// </summary>
        public static IReadOnlyCollection<string> ProdukteFindbarDurchGlobalResDll()
        {
            // A new read-only list is built on each call. Its entries are matched as substrings of
            // exe file names.
            return new ReadOnlyCollection<string>(new List<string>
            {
                "AuftragInt", "AuftragChSQL", "WawiIntern", "WawiSQL", "VertriebChSQL", "WwVertriebSQL", "ReweChSQL", "FibuSQL", "ReweSQL", "KasseSQL", "KabuChSQL", "LeistungChSQL", "ArtikelmanagerCHSQL", "ArtikelmanagerSQL", "LohnChSQL"
            });
        }

        public static List<ProduktFinder> ProduktFinder()
        {
            // Run checks this list before each finder, so removing an entry here switches that
            // search off.
            return new List<ProduktFinder>
            {
                Ui.Helper.InnoSetupFinder.ProduktFinder.GlobalResDllProdukteFinder, Ui.Helper.InnoSetupFinder.ProduktFinder.PlantafelFinder
            };
        }

        private static List<InnoSetupInstallation> Run(ISetupExternalMethods externeMethoden)
        {
            var installierteProduktListe = new List<InnoSetupInstallation>();

            try
            {
                // One registry read serves all three names. The result is split again by substring
                // below, so the GlobalRes search only gets DLL entries and the Plantafel search
                // only gets Uninst.ico entries.
                var registryKeyReturnWerte = RegistryKeyHelper.HoleRegistrySharedDllsFuerDateiNamen(externeMethoden, new[]
                {
                    "GlobalRes.dll", "GlobalResXP.dll", "Uninst.ico"
                });

                if (ProduktFinder().Contains(Ui.Helper.InnoSetupFinder.ProduktFinder.GlobalResDllProdukteFinder))
                {
                    // Produkte über GlobalRes.dll finden
                    installierteProduktListe.AddRange(GlobalResDllProdukteFinder.Start(externeMethoden, registryKeyReturnWerte.Where(x => x.Contains("GlobalRes.dll") || x.Contains("GlobalResXP.dll")).Select(x => new ComparablePath(x))));
                }

                if (ProduktFinder().Contains(Ui.Helper.InnoSetupFinder.ProduktFinder.PlantafelFinder))
                {
                    // Plantafel finden
                    installierteProduktListe.AddRange(PlantafelFinder.Start(externeMethoden, registryKeyReturnWerte.Where(x => x.Contains("Uninst.ico"))));
                }

                return installierteProduktListe;
            }
            catch (Exception e)
            {
                // Products the finders added before the exception are still returned.
                externeMethoden?.Logging?.Exception("Fehler beim Suchen von Produkten in SharedDLLs", e);
            }

            return installierteProduktListe;
        }

        #endregion

        #region Erweiterungsmethoden

        public static void FuegeInnoSetupInstallationenHinzu(this List<Installation> installierteSuiten, ISetupExternalMethods externeMethoden)
        {
            externeMethoden.Logging.Log("Ermittle Inno-Setup Installationen");
            // Entries without a path are dropped, and the rest are grouped by the folder of their
            // exe, so all products found in one folder become one Installation.
            foreach (var gruppe in Run(externeMethoden).Where(x => !string.IsNullOrWhiteSpace(x?.Pfad?.NormalizedPath)).GroupBy(x => x.Pfad?.GetDirectoryName()))
            {
                var firstItem = gruppe.First();
                var pfadRoot = firstItem.Pfad?.GetDirectoryName();

                // This is also true when installierteSuiten is null, because a null result is not
                // false, so nothing is added. An existing installation with the same path likewise
                // skips the group.
                if (installierteSuiten?.Exists(x => !ComparablePath.IsNullOrEmpty(x.Installationspfad) && x.Installationspfad.IsEqual(pfadRoot)) != false)
                {
                    continue;
                }

                // Version is the largest first token compared as a number: "10.1" beats
                // "9.0". A group with only Elster entries gets a null Version.
                var installation = new Installation
                {
                    Installationsdatum = gruppe.Max(x => x.InstalliertAm), Installationspfad = pfadRoot, AppDataPfad = pfadRoot, Instanznummer = VorhandeneInstallationenHelper.FreieInstanznummer(installierteSuiten).ToString(), Version = gruppe.Where(x => x.Name != null && !x.Name.ToLower().StartsWith("elster")).Select(x => x.Version.Split(' ').First()).OrderByDescending(v => new Version(v)).FirstOrDefault(), HatStandardXml = gruppe.Any(x => x.HatStandardXml), ServerInstallation = gruppe.Any(x => !x.IstArbeitsplatzInstallation)
                };
                // Takes the lowest Standard.xml version among entries that have one, e.g. 12 and
                // 15 give 12. It is int.MaxValue when none has one.
                installation.StandardXmlVersion = installation.HatStandardXml ? gruppe.Where(x => x.HatStandardXml).Min(x => x.StandardXmlVersion) : int.MaxValue;
                installation.IstSuiteZuEinerAltenInstallation = true;
                // A single CH entry makes the whole installation CH; otherwise it is D.
                installation.Sprachversion = gruppe.Any(x => x.Sprachversion == "CH") ? "CH" : "D";

                externeMethoden.Logging.Log($"Inno-Setup Installation in {installation.Installationspfad} gefunden");

                foreach (var item in gruppe)
                {
                    // Only the first space-separated token is parsed, so "10.1 Build 5" becomes
                    // Version 10.1 before VersionHelper shortens it.
                    var version = VersionHelper.ToShortString(new Version(item.Version.Split(' ').First()));
                    installation.InstallierteProdukteInfos.Add(new PackageInfo(item.Name, item.Name, version, item.InterneVersion, null));
                }

                // Adding inside the loop lets the Exists check and FreieInstanznummer for the next
                // group see this installation.
                installierteSuiten.Add(installation);
            }
        }

        public static void FuegeSLmobileInstallationHinzu(this List<Installation> installierteSuiten, string setupSprachversion, ISetupExternalMethods externeMethoden)
        {
            externeMethoden.Logging.Log("Ermittle InstallShield Installationen");
            // Reads a fixed uninstall entry in the 32-bit registry view. If the key or
            // InstallLocation is absent, nothing is added.
            var key = externeMethoden.Registry.OpenSubKey("Software\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{03A839FC-06CD-4AA8-8CF4-BBF01C06B261}");
            if (key != null && key.GetValue("InstallLocation") != null)
            {
                var pfadRoot = new ComparablePath(key.GetValue("InstallLocation").ToString());

                if (installierteSuiten?.Exists(x => !ComparablePath.IsNullOrEmpty(x.Installationspfad) && x.Installationspfad.IsEqual(pfadRoot)) != false)
                {
                    return;
                }

                var installationDate = key.GetValue("InstallDate").ToString();
                var cultures = System.Globalization.CultureInfo.InvariantCulture;
                // InstallDate must be eight digits in year, month, day order. Any other value, or
                // a missing one, throws out of this method before anything is added.
                var formatedDate = DateTime.ParseExact(installationDate, "yyyyMMdd", cultures);

                // Recorded as a single server installation without Standard.xml, with int.MaxValue
                // as its Standard.xml version. Its language comes from the running setup, not from
                // the registry.
                var installation = new Installation
                {
                    Installationsdatum = formatedDate, Installationspfad = pfadRoot, AppDataPfad = externeMethoden.GetAppDataPath(pfadRoot), Instanznummer = VorhandeneInstallationenHelper.FreieInstanznummer(installierteSuiten).ToString(), Version = key.GetValue("DisplayVersion").ToString(), HatStandardXml = false, ServerInstallation = true, StandardXmlVersion = int.MaxValue, IstSuiteZuEinerAltenInstallation = true, IstEinzelInstallation = true, EinzelInstallationsName = "IxveNor.Mobil", Sprachversion = setupSprachversion, OffeneProzessePruefen = false, KopiereSetupExeBeiServerinstallation = false
                };

                externeMethoden.Logging.Log($"InstallShield Installation in {installation.Installationspfad} gefunden");

                // Hier ist der DisplayName, DisplayVersion und Version gleich, da in der Uninstall Registry keine detaillierteren Angaben gemacht sind.
                installation.InstallierteProdukteInfos.Add(new PackageInfo(key.GetValue("DisplayName").ToString(), key.GetValue("DisplayName").ToString(), key.GetValue("DisplayVersion").ToString(), key.GetValue("Version").ToString(), null));

                installierteSuiten.Add(installation);
            }
        }

        #endregion
    }
}
