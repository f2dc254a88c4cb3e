using IxveNor.Setup.Share.Interfaces;

namespace IxveNor.Setup.Share.Models.Packages.Instanzen
{
    /// <summary>
    /// A package installed by an MSI package, as listed under the installation's "ProductCodes"
    /// key: one subkey per product code holding the package type.
    /// </summary>
    public class PackageAusRegistry
    {
        public PackageAusRegistry()
        {
        }

        public PackageAusRegistry(IRegistry key, string productCode)
        {
            ProductCode = productCode;
            Typ = key.GetValue(nameof(Typ))?.ToString();
        }

        /// <summary>
        /// Package type (Id) of the installed package.
        /// </summary>
        public string Typ { get; set; }

        public string ProductCode { get; set; }
    }
}
