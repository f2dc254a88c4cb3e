using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces.Archive
{
    /// <summary>
    /// Model zum Übertragen in Extrahier-Methode der SetupFileDatabase
    /// </summary>
    public interface IExtractPackageDatabase
    {
        /// <summary>
        /// Package type whose database is extracted to TempPfad.
        /// </summary>
        string PackageTyp { get; set; }  

        ComparablePath TempPfad { get; set; }
    }
}
