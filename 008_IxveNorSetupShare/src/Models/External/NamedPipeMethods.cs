/*
 * Server-side pipe helper that waits for and drops clients, and holds the read/write instance
 * built from both pipe names.
 */
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Serialisierung;
using System.IO.Pipes;
namespace IxveNor.Setup.Share.Models.External
{
    public class NamedPipeMethods : INamedPipes
    {
        public NamedPipeMethods(string serverPipe, string clientPipe)
        {
            Pipe = new NamedPipeInstanceMethods(serverPipe, clientPipe);
        }

        public void WaitForConnection(NamedPipeServerStream server)
        {
            server.WaitForConnection();
        }

        /// <summary>
        /// A server stream must be disconnected before it can wait for the next client.
        /// </summary>
        public void Disconnect(NamedPipeServerStream server)
        {
            server.Disconnect();
        }

        public INamedPipesInstance Pipe { get; set; }
    }
}
