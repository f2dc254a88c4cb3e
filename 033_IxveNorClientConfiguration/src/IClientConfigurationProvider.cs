namespace IxveNor.Client.Configuration;

/// <summary>
/// Configuration provider.
/// </summary>
public interface IClientConfigurationProvider
{
    /// <summary>
    /// This method will reload the configuration from configured source (usually a file).
    /// </summary>
    void ReloadClientConfiguration();
}
