/*
 * Extends KostentraegerModel: kostentraeger, bezeichnung, kostentraegerTyp and gesperrtAb go to
 * the base constructor, while zusatz and two flags stay here.
 */
using IxveNor.Kostenrechnung.Common.Kostentraeger.Enums;
using IxveNor.Kostenrechnung.Common.Kostentraeger.Models;

namespace IxveNor.Kostenrechnung.Common.OnPremise.Kostentraeger.Models
{
    public class OnPremiseKostentraegerModel : KostentraegerModel
    {
        public OnPremiseKostentraegerModel(
            string kostentraeger,
            string bezeichnung,
            KostentraegerTyp kostentraegerTyp,
            string zusatz,
            DateOnly? gesperrtAb,
            bool jahreswechselOhneSaldo,
            bool skontofaehig)
            : base(kostentraeger, bezeichnung, kostentraegerTyp, gesperrtAb)
        {
            // Unlike OnPremiseKostenstelleModel, there is no VerteilungsSchema or
            // KostenstelleVerteilen; only these three values are set after the base call.
            JahreswechselOhneSaldo = jahreswechselOhneSaldo;
            Skontofaehig = skontofaehig;
            Zusatz = zusatz;
        }

        public bool JahreswechselOhneSaldo { get; set; }
        public bool Skontofaehig { get; set; }
        public string Zusatz { get; set; }
    }
}
