/*
 * Checks that each non-table change log entry type reports its fixed, versioned change log type
 * name.
 */
using IxveNor.BusinessEventSystem.NonTableChangeLogEntries;
using IxveNor.BusinessEventSystem.NonTableChangeLogEntries.v1.Erp;
using Xunit;

namespace IxveNor.Tests.BusinessEventSystem
{
    public class NonTableChangeLogEntryTests
    {
        /// <summary>
        /// Calls the static interface member through the type parameter, so no entry instance is
        /// needed.
        /// </summary>
        private static string Name<T>() where T : INonTableChangeLogEntryDto => T.GetChangeLogTypeName();

        [Fact]
        public void EachEntryNamesItsChangeLogType()
        {
            Assert.Equal("CloudServices.CustomerPortal.ConfigSyncCompleted.v1", Name<CustomerPortalConfigSyncCompletedEntry>());
            Assert.Equal("CloudServices.CustomerPortal.InitialDataSyncCompleted.v1", Name<CustomerPortalInitialDataSyncCompletedEntry>());
        }
    }
}
