using System.Threading;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    /// <summary>
    /// Executes http requests.
    /// </summary>
    public interface IHttpManager
    {
        /// <summary>
        /// Executes an Http Request and returns the deserialized response.
        /// </summary>
        /// <typeparam name="TResult">The type of the returned object.</typeparam>
        /// <param name="url">The url of the webserver.</param>
        /// <param name="route">The route to the webservice.</param>
        Task<TResult> ExecuteRequestAsync<TResult>(string url, string route, CancellationToken cancellationToken);
    }
}
