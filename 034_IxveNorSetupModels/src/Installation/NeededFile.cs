using LiteDB;

namespace IxveNor.Setup.Models.Installation
{
    /// <summary>
    /// One payload file of an extern product, found by its source path.
    /// </summary>
    public class NeededFile
    {
        [BsonField("Quellpfad")]
        public ComparablePath SourcePath { get; set; }
    }
}
