/*
 * Bulk level and trace override; defaults to Error with tracing off.
 */
namespace IxveNor.Logging.Configuration
{
    public class SimpleLoggerConfiguration
    {
        public bool TraceEnabled { get; set; }

        public LogLevel LogLevel { get; set; } = LogLevel.Error;
    }
}
