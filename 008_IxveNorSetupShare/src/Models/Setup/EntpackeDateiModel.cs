/*
 * Carries the state of extracting one file: its source information, target folder and name,
 * progress, error text, package id, where it ended up, and separate flags for manual and automatic
 * cancellation.
 */
using IxveNor.Setup.Share.Interfaces.Archive;

namespace IxveNor.Setup.Share.Models.Setup
{
    public class EntpackeDateiModel
    {
        public IProductFile DateiInformation { get; set; }
        public ComparablePath Zielpfad { get; set; }
        public ComparablePath ZielDateiname { get; set; }
        public string Error { get; set; }
        public int Fortschritt { get; set; }
        public string PackageId { get; set; }
        public ComparablePath DateiEntpacktNach { get; set; }
        public bool ManuellerAbbruch { get; set; }
        public bool AutomatischerAbbruch { get; set; }
    }
}
