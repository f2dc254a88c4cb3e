/*
 * Runs a UDP receive loop that passes each datagram's bytes and sender to a handler delegate.
 * Subclasses must set UdpClient and MessageHandler before calling Run. Stop shuts down, disposes
 * and clears the client, and IsRunning checks that same reference.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace IxveNor.ServerDiscovery
{
    public abstract class BaseServerDiscovery<T> : IServerDiscovery<T>
        where T : class
    {
        private readonly IPEndPoint _endPoint;

        protected MessageHandlerDelegate<T> MessageHandler { get; set; }

        ~BaseServerDiscovery()
        {
            Dispose(false);
        }

        /// <summary>
        /// Running means a client is held, so this becomes false once Stop clears it.
        /// </summary>
        public bool IsRunning => UdpClient != null;

        protected UdpClient UdpClient { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose stops the client; the finalizer path does nothing here.
            if (disposing)
            {
                Stop();
            }
        }

        public async Task Run(CancellationToken cancellationToken)
        {
            while (true)
            {
                // The token is checked only between datagrams, so a receive already waiting is not
                // interrupted by it.
                if (cancellationToken.IsCancellationRequested)
                {
                    Stop();
                    return;
                }

                UdpReceiveResult result = await UdpClient.ReceiveAsync();
                byte[] buffer = result.Buffer;
                IPEndPoint remoteEndPoint = result.RemoteEndPoint;
                await MessageHandler(buffer, remoteEndPoint);
            }
        }

        public void Stop()
        {
            // This check makes repeated Stop calls harmless.
            if (IsRunning)
            {
                if (UdpClient.Client != null)
                {
                    UdpClient.Client.Shutdown(SocketShutdown.Both);
                }

                UdpClient.Dispose();
                UdpClient = null;
            }
        }
    }
}
