namespace IxveNor.Setup.Share.Models.Setup
{
    /// <summary>
    /// One payload file of an external component, found by its source path.
    /// </summary>
    public class Payload
    {
        /// <summary>
        ///  Quellpfad um die Datei zu finden.
        /// </summary>
        public ComparablePath Quellpfad { get; set; }
    }
}
