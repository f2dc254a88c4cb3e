/*
 * Wrapper parameter type; adds nothing to the inherited startup configuration.
 */
namespace IxveNor.StatistikClient.Wrapper
{
    public class ClientWrapperParameter : StartupConfiguration
    {
    }
}
