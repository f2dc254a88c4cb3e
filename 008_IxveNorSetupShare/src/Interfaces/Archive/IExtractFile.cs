using IxveNor.Setup.Share.Models.Setup;
namespace IxveNor.Setup.Share.Interfaces.Archive
{
    /// <summary>
    /// Model zum Übertragen in Extrahier-Methode der SetupFileDatabase
    /// </summary>
    public interface IExtractFile
    {
        /// <summary>
        /// Package type; the file is looked up within this package's data.
        /// </summary>
        string PackageTyp { get; set; }

        ComparablePath ZielPfad { get; set; }

        ComparablePath ZielDateiname { get; set; }

        /// <summary>
        /// Key of the file in the file database.
        /// </summary>
        string FileIdentifier { get; set; }

        /// <summary>
        /// Intermediate location used before the file reaches its target.
        /// </summary>
        ComparablePath TempPfad { get; set; }
    }
}
