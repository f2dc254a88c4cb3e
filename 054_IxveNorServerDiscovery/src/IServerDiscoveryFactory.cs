namespace IxveNor.ServerDiscovery
{
    /// <summary>
    /// Contract of <see cref="ServerDiscoveryFactory"/>; like the factory it declares no members.
    /// </summary>
    public interface IServerDiscoveryFactory
    {
    }
}
