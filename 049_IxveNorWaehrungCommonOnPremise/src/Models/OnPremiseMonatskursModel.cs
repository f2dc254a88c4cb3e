/*
 * Subclasses MonatskursModel unchanged and exposes only a parameterless constructor.
 */
using IxveNor.Waehrung.Common.Monatskurse.Models;

namespace IxveNor.Waehrung.Common.OnPremise.Models;

public class OnPremiseMonatskursModel : MonatskursModel
{
    public OnPremiseMonatskursModel() { }
}
