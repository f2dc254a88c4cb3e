/*
 * Entry type with no data whose only member returns a fixed change-log type name ending in a
 * version suffix.
 */
namespace IxveNor.BusinessEventSystem.NonTableChangeLogEntries.v1.Erp;

public class CustomerPortalConfigSyncCompletedEntry : INonTableChangeLogEntryDto
{
    public static string GetChangeLogTypeName()
    {
        return "CloudServices.CustomerPortal.ConfigSyncCompleted.v1";
    }
}
