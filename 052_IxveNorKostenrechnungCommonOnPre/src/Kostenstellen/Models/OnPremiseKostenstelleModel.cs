/*
 * Extends KostenstelleModel: the constructor forwards kostenstelle, bezeichnung, kostenstellenTyp
 * and gesperrtAb to the base class and keeps zusatz, verteilungsSchema and three flags in settable
 * properties of its own.
 */
using IxveNor.Kostenrechnung.Common.Kostenstellen.Enums;
using IxveNor.Kostenrechnung.Common.Kostenstellen.Models;

namespace IxveNor.Kostenrechnung.Common.OnPremise.Kostenstellen.Models
{
    public class OnPremiseKostenstelleModel : KostenstelleModel
    {
        public OnPremiseKostenstelleModel(
            string kostenstelle,
            string bezeichnung,
            KostenstellenTyp kostenstellenTyp,
            string zusatz,
            string verteilungsSchema,
            DateOnly? gesperrtAb,
            bool kostenstelleVerteilen,
            bool jahreswechselOhneSaldo,
            bool skontofaehig)
            : base(kostenstelle, bezeichnung, kostenstellenTyp, gesperrtAb)
        {
            // These assignments run after the base constructor has finished, so base members are
            // already set when the five local properties are filled.
            KostenstelleVerteilen = kostenstelleVerteilen;
            JahreswechselOhneSaldo = jahreswechselOhneSaldo;
            Skontofaehig = skontofaehig;
            Zusatz = zusatz;
            VerteilungsSchema = verteilungsSchema;
        }

        public bool KostenstelleVerteilen { get; set; }
        public bool JahreswechselOhneSaldo { get; set; }
        public bool Skontofaehig { get; set; }
        public string Zusatz { get; set; }
        public string VerteilungsSchema { get; set; }
    }
}
