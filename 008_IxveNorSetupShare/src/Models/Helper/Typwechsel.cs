namespace IxveNor.Setup.Share.Models.Helper
{
    /// <summary>
    /// A package whose type changed: the package type Von is now installed as Auf.
    /// </summary>
    public class Typwechsel
    {
        public string Von { get; set; }

        public string Auf { get; set; }
    }
}
