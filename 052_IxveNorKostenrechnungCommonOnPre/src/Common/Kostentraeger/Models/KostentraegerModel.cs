/*
 * Holds one cost object as four settable properties. The constructor copies its arguments into
 * them without checks, so null strings and a null GesperrtAb are stored as given.
 */
using IxveNor.Kostenrechnung.Common.Kostentraeger.Enums;

namespace IxveNor.Kostenrechnung.Common.Kostentraeger.Models
{
    /// <summary>
    /// Shared cost-object model: key, name, type and block date.
    /// </summary>
    public class KostentraegerModel
    {
        /// <summary>
        /// Every property is set here, and each can be changed afterwards through its setter.
        /// </summary>
        public KostentraegerModel(string kostentraeger, string bezeichnung, KostentraegerTyp kostentraegerTyp, DateOnly? gesperrtAb)
        {
            Kostentraeger = kostentraeger;
            Bezeichnung = bezeichnung;
            KostentraegerTyp = kostentraegerTyp;
            GesperrtAb = gesperrtAb;
        }

        public string Kostentraeger { get; set; }
        public string Bezeichnung { get; set; }
        public KostentraegerTyp KostentraegerTyp { get; set; }
        public DateOnly? GesperrtAb { get; set; }
    }
}
