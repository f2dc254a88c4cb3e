/*
 * Entry type with no fields; its static method returns a constant, versioned change-log type name.
 */
namespace IxveNor.BusinessEventSystem.NonTableChangeLogEntries.v1.Erp;

public class CustomerPortalInitialDataSyncCompletedEntry : INonTableChangeLogEntryDto
{
    public static string GetChangeLogTypeName()
    {
        return "CloudServices.CustomerPortal.InitialDataSyncCompleted.v1";
    }
}
