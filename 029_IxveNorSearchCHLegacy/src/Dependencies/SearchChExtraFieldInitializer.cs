/*
 * Initializes an entity's extra fields by reading table columns through one of two injected
 * connections: the Jahr connection when the flag is set, otherwise the Mandant connection. Apart
 * from those two connection parameters, the class keeps no state between calls.
 */
using IxveNor.Erp.Core;
using IxveNor.Erp.Core.BaseEntities;
using IxveNor.Erp.DatabaseFramework;
using IxveNor.Erp.DatabaseFramework.QueryBuilders;

namespace IxveNor.SearchCH.Legacy.Dependencies
{
    public class SearchChExtraFieldInitializer : ISearchChExtraFieldInitializer
    {
        public SearchChExtraFieldInitializer(IMandantConnectionParameter mandantConnectionParameter ,IJahrConnectionParameter jahrConnectionParameter )
        {
            MandantConnectionParameter = mandantConnectionParameter;
            JahrConnectionParameter = jahrConnectionParameter;
        }

        private IConnectionParameter MandantConnectionParameter { get; }
        private IConnectionParameter JahrConnectionParameter { get; }
        public void InitializeExtraFields(BaseEntity entity, bool isJahrDatenbank)
        {
            // A new DatabaseReader, TableColumnsReader and ObjectCache are built on every call, so
            // nothing cached while reading columns is reused by a later call.
            var extraFieldInitializer = new ExtraFieldInitializer(new TableColumnsReader(new DatabaseReader(isJahrDatenbank ? JahrConnectionParameter : MandantConnectionParameter), new ObjectCache()));
            extraFieldInitializer.InitializeExtraFields(entity);
        }
    }
}
