/*
 * Describes one product file to install. It holds a condition string, a skip flag, a
 * write-protection flag, the identifier of the stored file, and its target folder and file name.
 */
using Newtonsoft.Json;
using IxveNor.Setup.Share.Enum.Builder;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Archive
{
    public class ProductFile : IProductFile
    {
        public string Bedingung { get; set; }

        public bool DarfUebersprungenWerden { get; set; }

        public bool Schreibschutz { get; set; }
        
        public string FileIdentifier { get; set; }

        public ComparablePath ZielPfad { get; set; }

        public ComparablePath ZielDateiName { get; set; }
    }
}
