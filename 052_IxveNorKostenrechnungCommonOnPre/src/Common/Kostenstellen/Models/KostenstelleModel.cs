/*
 * Holds one cost centre as four settable properties. The constructor copies its arguments into
 * them without checks, so null strings and a null GesperrtAb are stored as given.
 */
using IxveNor.Kostenrechnung.Common.Kostenstellen.Enums;

namespace IxveNor.Kostenrechnung.Common.Kostenstellen.Models
{
    /// <summary>
    /// Shared cost-centre model: key, name, type and block date.
    /// </summary>
    public class KostenstelleModel
    {
        /// <summary>
        /// Every property is set here, and each can be changed afterwards through its setter.
        /// </summary>
        public KostenstelleModel(string kostenstelle, string bezeichnung, KostenstellenTyp kostenstellenTyp, DateOnly? gesperrtAb)
        {
            Kostenstelle = kostenstelle;
            Bezeichnung = bezeichnung;
            KostenstellenTyp = kostenstellenTyp;
            GesperrtAb = gesperrtAb;
        }

        public string Kostenstelle { get; set; }
        public string Bezeichnung { get; set; }
        public KostenstellenTyp KostenstellenTyp { get; set; }
        public DateOnly? GesperrtAb { get; set; }
    }
}
