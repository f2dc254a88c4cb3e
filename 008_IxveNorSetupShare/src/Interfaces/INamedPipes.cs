/*
 * Holds the current pipe instance and waits for or ends connections on a given server stream.
 */
using System.IO.Pipes;

namespace IxveNor.Setup.Share.Interfaces
{
    public interface INamedPipes
    {
        INamedPipesInstance Pipe { get; set; }

        void WaitForConnection(NamedPipeServerStream server);

        void Disconnect(NamedPipeServerStream server);
    }
}
