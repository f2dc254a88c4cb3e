/*
 * Contract for saving a configuration dictionary, comparing each entry against a base
 * configuration.
 */
namespace IxveNor.Logging.Configuration
{
    public interface ILogIniWriter
    {
        void Write(LoggerConfigurationDictionary dictionary, LoggerConfiguration baseConfig);
    }
}
