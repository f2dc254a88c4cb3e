/*
 * Declares a factory class that adds no members of its own.
 */
namespace IxveNor.ServerDiscovery
{
    public class ServerDiscoveryFactory: IServerDiscoveryFactory
    {
    }
}
