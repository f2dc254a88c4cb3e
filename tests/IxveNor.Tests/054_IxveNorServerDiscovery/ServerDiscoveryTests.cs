/*
 * Checks that a BaseServerDiscovery subclass receives a UDP datagram, passes its bytes and sender
 * to the message handler, and stops running once its token is cancelled. The test sets up the UDP
 * client and handler in its own subclass, starts Run, sends to the bound port and waits with a
 * time limit for Run to finish.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IxveNor.ServerDiscovery;
using Xunit;

namespace IxveNor.Tests.ServerDiscovery
{
    public class ServerDiscoveryTests
    {
        /// <summary>
        /// Supplies the UdpClient and MessageHandler that the base's Run works with.
        /// </summary>
        private class TestServerDiscovery : BaseServerDiscovery<string>
        {
            public TestServerDiscovery(MessageHandlerDelegate<string> messageHandler)
            {
                // Port 0 on loopback lets the operating system pick a free port, so parallel tests
                // do not clash.
                UdpClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
                MessageHandler = messageHandler;
            }

            /// <summary>
            /// The port is read from the bound socket so the sender knows where to send.
            /// </summary>
            public int Port => ((IPEndPoint)UdpClient.Client.LocalEndPoint).Port;
        }

        [Fact]
        public async Task ReceivesDatagramAndStops()
        {
            using var cts = new CancellationTokenSource();
            string received = null;
            // The handler cancels the token after the first datagram, which is what ends Run.
            using var discovery = new TestServerDiscovery((buffer, endPoint) =>
            {
                received = Encoding.UTF8.GetString(buffer);
                cts.Cancel();
                return Task.CompletedTask;
            });

            var run = discovery.Run(cts.Token);
            using (var sender = new UdpClient())
            {
                var data = Encoding.UTF8.GetBytes("SERVER?");
                await sender.SendAsync(data, data.Length, new IPEndPoint(IPAddress.Loopback, discovery.Port));
            }

            // Task.Delay puts a limit of five seconds on the wait, so a Run that never ends fails
            // the test instead of hanging it; Assert.Same shows that Run finished first.
            Assert.Same(run, await Task.WhenAny(run, Task.Delay(5000)));
            Assert.Equal("SERVER?", received);
            // IsRunning is false once Run has returned after the cancellation.
            Assert.False(discovery.IsRunning);
        }
    }
}
