using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces.Archive
{
    /// <summary>
    /// Model zum Übertragen in Eintrag-Methode der SetupFileDatabase
    /// </summary>
    public interface IProductFile
    {
        /// <summary>
        /// Bedingung, die vor dem Übertragen der Datei vom System geprüft und als Wahr zurückgegeben werden muss.
        /// </summary>
        string Bedingung { get; set; }

        /// <summary>
        /// When true, a failure to transfer this file does not stop the installation.
        /// </summary>
        bool DarfUebersprungenWerden { get; set; }

        /// <summary>
        /// When true, the target file is marked read-only.
        /// </summary>
        bool Schreibschutz { get; set; }

        /// <summary>
        /// Key under which the file content is stored in the database.
        /// </summary>
        string FileIdentifier { get; set; }

        ComparablePath ZielPfad { get; set; }
        ComparablePath ZielDateiName { get; set; }
    }
}
