// Entity of the ERP that loads this plugin; the plugin interface only names it.

namespace IxveNor.Erp.Entities.Crm.Standard
{
    public class VerkaufschancenCrmEntity
    {
    }
}
