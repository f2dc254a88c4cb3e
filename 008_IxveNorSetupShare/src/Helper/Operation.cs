namespace IxveNor.Setup.Share.Helper
{
    /// <summary>
    /// Definiert eine Operation für Gleichheit, etc.
    /// </summary>
    public enum Operation
    {
        /// <summary>
        /// Unbekannt is the default value 0, for when no comparison has been set.
        /// </summary>
        Unbekannt,
        Gleich,
        Ungleich,
        Groesser,
        GroesserGleich,
        Kleiner,
        KleinerGleich
    }
}
