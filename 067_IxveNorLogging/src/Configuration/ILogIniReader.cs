/*
 * Contract for building the logger configuration dictionary, seeded with a default entry.
 */
namespace IxveNor.Logging.Configuration
{
    public interface ILogIniReader
    {
        LoggerConfigurationDictionary ReadLoggerConfigurationDictionary(LoggerConfiguration defaultConfiguration);
    }
}
