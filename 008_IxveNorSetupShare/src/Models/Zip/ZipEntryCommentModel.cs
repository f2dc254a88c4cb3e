/*
 * Holds settings for one zip entry: a condition, a target file name, and skip and write-protection
 * flags.
 */
namespace IxveNor.Setup.Share.Models.Zip
{
    public class ZipEntryCommentModel
    {
        public string Bedingung { get; set; }
        public string ZielDateiName { get; set; }
        public bool DarfUebersprungenWerden { get; set; }
        public bool Schreibschutz { get; set; }
    }
}
