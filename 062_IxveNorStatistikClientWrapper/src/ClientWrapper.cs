/*
 * Builds the statistics client from a Startup configured with the given parameter and exposes its
 * operations as void methods, each forwarding to that one client instance.
 */
namespace IxveNor.StatistikClient.Wrapper
{
    public class ClientWrapper : System.IDisposable 
    {
        public ClientWrapper(ClientWrapperParameter parameter)
        {
            // Only the resolved Client is kept; the Startup goes out of scope after the
            // constructor.
            var startup = new Startup(parameter);
            Client = startup.GetService<Client>();
        }

        public void Dispose()
        {
        }

        private Client Client { get; }

        public void TransferInstallationId() => Client.TransferInstallationId();

        public void CollectGeneralData() => Client.CollectGeneralDataAsync();

        public void CollectTenantData(string mandantenNummer) => Client.CollectTenantDataAsync(mandantenNummer);

        public void CollectUserData(string benutzerKuerzel) => Client.CollectUserDataAsync(benutzerKuerzel);

        public void SendCollectedData() => Client.SendCollectedDataAsync();
    }
}
