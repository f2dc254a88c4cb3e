/*
 * Contract for turning Search.CH transfer data into an initialized extra-field entity.
 */
using IxveNor.SearchCH.Transfer;
using IxveNor.Erp.Core.BaseEntities;

namespace IxveNor.SearchCH.Legacy.Factories
{
    public interface IExtraFieldEntityFactory
    {
        ExtraFieldEntity CreateExtraFieldEntity(TransferData transferData);
    }
}
