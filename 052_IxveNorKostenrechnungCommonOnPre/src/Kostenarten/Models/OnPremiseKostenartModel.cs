/*
 * Extends KostenartModel: kostenart and bezeichnung go to the base constructor, while the
 * KostenartTyp is kept in a settable property declared here.
 */
using IxveNor.Kostenrechnung.Common.Kostenarten.Enums;
using IxveNor.Kostenrechnung.Common.Kostenarten.Models;

namespace IxveNor.Kostenrechnung.Common.OnPremise.Kostenarten.Models
{
    public class OnPremiseKostenartModel : KostenartModel
    {
        public OnPremiseKostenartModel(
            string kostenart,
            string bezeichnung,
            KostenartTyp kostenartTyp)
            : base(kostenart, bezeichnung)
        {
            KostenartTyp = kostenartTyp;
        }

        public KostenartTyp KostenartTyp { get; set; }
    }
}
