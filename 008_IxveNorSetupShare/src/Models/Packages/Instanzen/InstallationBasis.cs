using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Packages.Instanzen
{
    /// <summary>
    /// Fields shared by installation types, plus helpers that read registry values and product
    /// subkeys.
    /// </summary>
    public class InstallationBasis
    {
        public InstallationBasis()
        {
            // Only the MSI package list is created here; the other lists remain null unless a
            // subclass sets them.
            InstallierteMsiPackagesInfos = new List<PackageAusRegistry>();
        }
        /// <summary>
        /// Productcode der MSI-Installation, falls diese über einen Installer erfoglte.
        /// </summary>
        public string Productcode
        {
            get;
            set;
        }

        /// <summary>
        /// Die Nummer der Installation.
        /// </summary>
        public string Instanznummer
        {
            get;
            set;
        }

        /// <summary>
        /// Installationspfad des Produktes.
        /// </summary>
        public ComparablePath Installationspfad
        {
            get;
            set;
        }

        /// <summary>
        /// Interne Versionsnummer des Produktes.
        /// </summary>
        public string InterneVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Versionsnummer des Produktes.
        /// </summary>
        public string Version
        {
            get;
            set;
        }

        /// <summary>
        /// Flag das angibt ob das Paket für die Entwickler ist, oder ein Kundenpaket.
        /// </summary>
        public bool IstIntern
        {
            get;
            set;
        }

        /// <summary>
        /// Flag das angibt ob die eigenständige Installation im Einzelmodus im Archiv generiert wurde.
        /// </summary>
        public bool IstEinzelInstallation
        {
            get;
            set;
        }

        /// <summary>
        /// Der Name des eigenständigen Produkts, falls dieses in dieser Instanz im Singleplatz-Modus installiert ist.
        /// </summary>
        public string EinzelInstallationsName
        {
            get;
            set;
        }

        /// <summary>
        /// Flag das angibt ob nach der Installation der offenen Prozesse gefragt werden soll.
        /// </summary>
        public bool OffeneProzessePruefen
        {
            get;
            set;
        }

        /// <summary>
        /// Flag das angibt ob nach der Ausführung des Server-Teils im Archiv die Setup-Dateien ins Installationsverzeichnis kopiert werden sollen.
        /// </summary>
        public bool KopiereSetupExeBeiServerinstallation
        {
            get;
            set;
        }

        /// <summary>
        /// Zeitpunkt der Installationen
        /// </summary>
        public DateTime Installationsdatum
        {
            get;
            set;
        }

        /// <summary>
        /// Liste mit Informationen von Produkten die durch MSI-Pakete installiert sind.
        /// <remarks>Muss mit <see cref="InstallierteMsiPackagesInfos"/> zusammengeführt werden.</remarks>
        /// </summary>
        public List<PackageInfo> InstallierteProdukteInfos
        {
            get;
            set;
        }

        /// <summary>
        /// Liste mit Informationen von Paketen die durch MSI-Pakete installiert sind.
        /// <remarks>Muss mit <see cref="InstallierteProdukteInfos"/> zusammengeführt werden.</remarks>
        /// </summary>
        public List<PackageAusRegistry> InstallierteMsiPackagesInfos
        {
            get;
            set;
        }

        /// <summary>
        /// Liste mit Informationen von Produkten die durch Archive installiert sind
        /// </summary> 
        public List<PackageInfo> InstalliertePackagesInfos
        {
            get;
            set;
        }

        /// <summary>
        /// Adds one product per subkey, falling back to the install version when the subkey cannot
        /// be opened.
        /// </summary>
        private void HoleInstallierteProdukte(IRegistry key, string keyName)
        {
            var version = Version;
            var name = keyName;

            var productKey = key.OpenSubKey(keyName);
            if (productKey != null)
            {
                // A subkey without a version value yields an empty string, not the fallback.
                version = HoleKeyValue(productKey, SetupRegistryWert.Version);
            }

            InstallierteProdukteInfos.Add(new PackageInfo(keyName, name, version, null, null));
        }

        /// <summary>
        /// Every subkey is treated as a product, except "ProductCodes", which holds the MSI
        /// packages.
        /// </summary>
        protected void LeseProduktEin(IRegistry key)
        {
            var subKeyNames = key.GetSubKeyNames().ToList();
            foreach (var subKeyName in subKeyNames)
            {
                if (subKeyName != "ProductCodes")
                {
                    HoleInstallierteProdukte(key, subKeyName);
                }
                else
                {
                    HoleInstallierteProductCodes(key);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the value is missing, so callers compare strings without
        /// null checks.
        /// </summary>
        protected string HoleKeyValue(IRegistry key, string keyname)
        {
            if (key.GetValueNames().Contains(keyname))
            {
                // Any value type is turned into text here, so numeric registry values come back as
                // strings too.
                return key.GetValue(keyname).ToString();
            }
            return string.Empty;
        }

        protected string HoleKeyValue(IRegistry key, SetupRegistryWert keyname)
        {
            if (key.GetValueNames().Contains(keyname.ToString()))
            {
                // Unlike the string overload, values that are not strings come back as empty
                // strings.
                return (key.GetValue(keyname.ToString()) as string) ?? string.Empty;
            }
            return string.Empty;
        }

        private void HoleInstallierteProductCodes(IRegistry key)
        {
            var productCodesKey = key.OpenSubKey("ProductCodes");
            if (productCodesKey != null)
            {
                foreach (var productCodeKey in productCodesKey.GetSubKeyNames().ToList())
                {
                    var productInfoKey = productCodesKey.OpenSubKey(productCodeKey);
                    if (productInfoKey != null)
                    {
                        InstallierteMsiPackagesInfos.Add(new PackageAusRegistry(productInfoKey, productCodeKey));
                    }
                }

                // One package whose type ends in "intern" marks the whole install as internal;
                // this is never reset to false.
                if (InstallierteMsiPackagesInfos.Any(x => x.Typ?.ToLower()?.EndsWith("intern") == true))
                {
                    IstIntern = true;
                }
            }
        }
    }
}
