/*
 * Subclasses TageskursModel unchanged and adds only an empty parameterless constructor.
 */
using IxveNor.Waehrung.Common.Tageskurse.Models;

namespace IxveNor.Waehrung.Common.OnPremise.Tageskurse.Models;

public class OnPremiseTageskursModel : TageskursModel
{
    public OnPremiseTageskursModel()
    {

    }
}
