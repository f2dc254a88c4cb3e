/*
 * Builds a currency model from eight values: five go to the WaehrungModel base constructor, and
 * the other three are assigned to inherited properties.
 */
using IxveNor.Waehrung.Common.Waehrung.Models;

namespace IxveNor.Waehrung.Common.OnPremise.Models;

public class OnPremiseWaehrungModel : WaehrungModel
{
    /// <summary>
    /// The base call passes umrechnungskurs before stelligkeit, the reverse of this constructor's
    /// parameter order.
    /// </summary>
    public OnPremiseWaehrungModel(string waehrungscode, string iSOWaehrungsCode, string bezeichnung, byte stelligkeit, string differenzGewinnKonto, string differenzVerlustKonto, double umrechnungskurs, int kalkulationseinheit) : base(waehrungscode, iSOWaehrungsCode, bezeichnung, umrechnungskurs, stelligkeit)
    {
        DifferenzGewinnKonto = differenzGewinnKonto;
        DifferenzVerlustKonto = differenzVerlustKonto;
        Kalkulationseinheit = kalkulationseinheit;
    }
}
