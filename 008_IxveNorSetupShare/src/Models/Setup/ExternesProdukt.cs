/*
 * Describes an external component for the setup: a condition, a source path, an install command,
 * display and download data, license and icon paths, and lists of actions. These actions cover
 * service actions, DLL and assembly registration, XML version checks, file execution, and file or
 * folder removal. It also carries archive information, payloads and variables.
 */
using System.Collections.Generic;
using IxveNor.Setup.Share.Helper.Funktionen;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Serialisierung;

namespace IxveNor.Setup.Share.Models.Setup
{
    public class ExternesProdukt
    {
        public ExternesProdukt()
        {
        }

        /// <summary>
        /// Copies four values from the component: StartParameter becomes InstallCommand and
        /// Anzeigename becomes AlternativerAnzeigename. All lists stay null. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public ExternesProdukt(BenoetigteKomponente einstellungen)
        {
            Bedingung = einstellungen.Bedingung;
            Quellpfad = einstellungen.QuellPfad;
            InstallCommand = einstellungen.StartParameter;
            AlternativerAnzeigename = einstellungen.Anzeigename;
        }


        /// <summary>
        /// Set from the component's Anzeigename; it is separate from DisplayName and from the
        /// Anzeigenamen list.
        /// </summary>
        public string AlternativerAnzeigename { get; set; }

        public string Bedingung { get; set; }

        public List<KeyValuePair> Anzeigenamen { get; set; }

        public List<KeyValuePair> Beschreibungen { get; set; }

        /// <summary>
        ///  Quellpfad um die Datei zu finden.
        /// </summary>
        public ComparablePath Quellpfad { get; set; }

        public string DownloadName { get; set; }

        public string DownloadDescription { get; set; }

        public string DownloadUrl { get; set; }

        public ComparablePath Icon { get; set; }

        public ComparablePath LizenzDateiName { get; set; }

        public string InstallCommand { get; set; }

        public List<SetupFunktion> Funktionen { get; set; }

        public List<WindowsServiceAktion> WindowsServiceAktionen { get; set; }

        public List<RegistriereDll> RegistriereDll { get; set; }

        public List<RegistriereAssembly> RegistriereAssembly { get; set; }

        public List<PruefeXmlVersion> PruefeXmlVersion { get; set; }

        public List<FuehreDateiAus> FuehreDateiAus { get; set; }

        public List<EntferneOrdner> EntferneOrdner { get; set; }

        public List<EntferneDatei> EntferneDatei { get; set; }

        public List<DeregistriereDll> DeregistriereDll { get; set; }

        public bool SichtbaresPackage { get; set; }

        public bool ImmerInstallieren { get; set; }

        public string DisplayName { get; set; }

        public bool Nur64Bit { get; set; }

        public ArchiveInfo ArchivInfo { get; set; }

        public string Name { get; set; }

        public int Position { get; set; }

        public bool MussInstalliertSein { get; set; }

        /// <summary>
        /// Each payload carries only a source path.
        /// </summary>
        public List<Payload> Payloads { get; set; }

        public List<Models.Helper.XmlVariable> Variablen { get; set; }
    }
}
