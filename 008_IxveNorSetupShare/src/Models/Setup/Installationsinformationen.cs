/*
 * Records one installation: paths, option flags, timestamp, instance number, versions, language,
 * SQL instance and one PackageInfo per package. The constructor copies these from the installation
 * options and builds the PackageInfo list from the per-package file and registry maps. The path
 * properties are marked XmlIgnore and mirrored by string properties under the same element names,
 * so XML carries only those strings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;

namespace IxveNor.Setup.Share.Models.Setup
{
    public class Installationsinformationen
    {
        public string EinzelInstallationsName { get; set; } = string.Empty;

        /// <summary>
        /// Initializers also apply when XmlSerializer creates the object, so a missing element
        /// leaves these true.
        /// </summary>
        public bool OffeneProzessePruefen { get; set; } = true;

        public bool KopiereSetupExeBeiServerinstallation { get; set; } = true;

        /// <summary>
        /// Parameterless constructor, which XmlSerializer needs to create instances.
        /// </summary>
        public Installationsinformationen() { }

        public Installationsinformationen(
            Installationsoptionen installationsoptionen,
            Version version,
            Version unterstuetzteElsterVersion,
            string sprachversion,
            string standardXmlVersion,
            ConcurrentDictionary<string, ConcurrentBag<ComparablePath>> angelegteDateienProPackage,
            Dictionary<string, List<RegistryValue>> angelegteRegistryKeysProPackage,
            List<Package> packages,
            Func<string, bool> bereitsInstalliert)
        {
            AppDataPfad = installationsoptionen.AppDataPfad;
            Installationspfad = installationsoptionen.Installationspfad;
            ComServerRegistrieren = installationsoptionen.SollComServerRegistrieren;
            DesktopIconsErstellen = installationsoptionen.SollDesktopSymboleErstellen;
            StartMenuIconsErstellen = installationsoptionen.SollStartMenueEintragErstellen;
            Installationsdatum = System.DateTime.Now;
            Instanznummer = installationsoptionen.Installationsinstanznummer;
            Version = version.ToString();
            UnterstuetzteElsterVersion = unterstuetzteElsterVersion.ToString();
            ServerInstallation = installationsoptionen.IstServerEinzelplatzInstallation;
            Sprachversion = sprachversion;
            // The first package with database settings supplies the SQL instance name. If there is
            // none, SqlInstanzname stays null.
            var datenbank = packages.FirstOrDefault(x => x.DatenbankEinstellungen != null);
            if (datenbank != null)
            {
                SqlInstanzname = datenbank.DatenbankEinstellungen.StandardInstanzname;
            }

            StandardXmlVersion = standardXmlVersion;

            PackageInformationen = packages.Select(x =>
            {
                // The version falls back from the package's version to its installed version, then
                // to the setup version. The internal version falls back to that result. Example:
                // Version null and InstallierteVersion 2.1 give 2.1 for both when InterneVersion
                // is null.
                var aktuelleVersion = x.Version ?? x.InstallierteVersion ?? version;
                var interneVersion = x.InterneVersion ?? aktuelleVersion;
                // A package counts as installed if the callback says so or its status is
                // Installiert. Packages missing from either map get new empty collections instead
                // of a lookup failure.
                return new PackageInfo(
                    x.Id,
                    aktuelleVersion,
                    bereitsInstalliert(x.Id) ||
                    x.AktuellerStatus == AktuellerStatus.Installiert,
                    x.IstWaehlbaresProdukt || x.IstFeature,
                    angelegteDateienProPackage.ContainsKey(x.Id) ? angelegteDateienProPackage[x.Id] : new ConcurrentBag<ComparablePath>(),
                    angelegteRegistryKeysProPackage.ContainsKey(x.Id) ? angelegteRegistryKeysProPackage[x.Id] : new List<RegistryValue>(),
                    Installationspfad,
                    AppDataPfad,
                    interneVersion);
            }).ToList();  
        }

        public bool InstallierteEigenstaendigeSuite { get; set; }

        public bool DeinstallierteEigenstaendigeSuite { get; set; }

        /// <summary>
        /// Ignored by XmlSerializer; AppDataPfadAsString is written under this name instead. The
        /// constructor sets only this property, not its string twin.
        /// </summary>
        [XmlIgnore]
        public ComparablePath AppDataPfad { get; set; }
        [XmlIgnore]
        public ComparablePath Installationspfad { get; set; }

        /// <summary>
        /// Not set by the constructor, so XML gets these paths only if these properties are
        /// assigned.
        /// </summary>
        [XmlElement(ElementName = "AppDataPfad")]
        public string AppDataPfadAsString { get; set; }
        [XmlElement(ElementName = "Installationspfad")]
        public string InstallationspfadAsString { get; set; }

        public bool ComServerRegistrieren { get; set; }

        public bool DesktopIconsErstellen { get; set; }

        public bool StartMenuIconsErstellen { get; set; }

        public DateTime Installationsdatum { get; set; }

        /// <summary>Die installierte Instanznummer.</summary>
        public string Instanznummer { get; set; }

        public string Version { get; set; }

        public string UnterstuetzteElsterVersion { get; set; }

        public bool ServerInstallation { get; set; }

        /// <summary>Die installierte Sprache.</summary>
        public string Sprachversion { get; set; }

        public string SqlInstanzname { get; set; }

        public string StandardXmlVersion { get; set; }

        public List<PackageInfo> PackageInformationen { get;  set; }

        /// <summary>
        /// Nullable, so an unset value is distinct from false.
        /// </summary>
        public bool? IstUnabhaengigesSetup { get; set; }

        public bool IstEinzelInstallation { get; set; }
    }
}
