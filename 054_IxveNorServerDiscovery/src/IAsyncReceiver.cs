/*
 * Declares the async callback for each received datagram and its sender, and a disposable stop and
 * status contract.
 */
using System;
using System.Threading.Tasks;

namespace IxveNor.ServerDiscovery
{
    public delegate Task MessageHandlerDelegate<T>(byte[] buffer, System.Net.IPEndPoint endPoint);

    public interface IServerDiscovery<T> : IDisposable
        where T : class
    {
        void Stop();

        bool IsRunning { get; }
    }
}
