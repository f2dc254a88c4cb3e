/*
 * Starting and stopping a named log run goes through PerformanceLogger.Instance, which the test
 * expects to be a DebugLogger that enables no level and returns null from Trace.
 */
using System;
using IxveNor.Erp.PerformanceLogging;
using IxveNor.Erp.PerformanceLogging.Logging;
using Xunit;

namespace IxveNor.Tests.Erp.PerformanceLogging
{
    public class ProcessingLogModelTests
    {
        [Fact]
        public void LogStartAndStopRunThroughTheDiscardingInstance()
        {
            ProcessingLogModel.LogStart("Rechnungslauf");
            ProcessingLogModel.LogStop("Rechnungslauf", new DateTime(2026, 1, 2, 13, 4, 5));

            Assert.IsType<DebugLogger>(PerformanceLogger.Instance);
            // Not even the Fatal level is enabled.
            Assert.False(PerformanceLogger.Instance.IsEnabled(IxveNor.Logging.LogLevel.Fatal));
            Assert.Null(PerformanceLogger.Instance.Trace());
        }
    }
}
