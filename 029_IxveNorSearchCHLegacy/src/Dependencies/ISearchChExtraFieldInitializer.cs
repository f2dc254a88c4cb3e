/*
 * Contract for initializing an entity's extra fields from either of two databases.
 */
using IxveNor.Erp.Core.BaseEntities;

namespace IxveNor.SearchCH.Legacy.Dependencies
{
    public interface ISearchChExtraFieldInitializer
    {
        void InitializeExtraFields(BaseEntity entity, bool isJahrDatenbank);
    }
}
