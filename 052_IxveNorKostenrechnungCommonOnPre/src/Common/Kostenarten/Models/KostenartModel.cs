/*
 * Carries a cost type's key and name; the constructor stores both exactly as given, null or empty
 * included, and either can be reassigned later.
 */
namespace IxveNor.Kostenrechnung.Common.Kostenarten.Models
{
    /// <summary>
    /// Shared cost-type model: key and name.
    /// </summary>
    public class KostenartModel
    {
        public KostenartModel(string kostenart, string bezeichnung)
        {
            Kostenart = kostenart;
            Bezeichnung = bezeichnung;
        }

        public string Kostenart { get; set; }
        public string Bezeichnung { get; set; }
    }
}
