using System.IO.Pipes;
using IxveNor.Setup.Share.Models.Serialisierung;

namespace IxveNor.Setup.Share.Interfaces
{
    /// <summary>
    /// A single pipe connection that exchanges serialized PipeModel messages.
    /// </summary>
    public interface INamedPipesInstance
    {
        NamedPipeServerStream PipeServer { get; set; }

        /// <summary>
        /// testMode lets callers run the read without a real pipe partner.
        /// </summary>
        PipeModel Read(NamedPipeServerStream server, IExternalMethods methoden, bool testMode);

        /// <summary>
        /// With throwExceptionOnTimeout false, the write gives up when the other side does not
        /// connect in time instead of waiting for it.
        /// </summary>
        void Write(object objekt, IExternalMethods methoden, bool testMode = false, bool throwExceptionOnTimeout = true);

        /// <summary>
        /// The name overload tags the payload so the receiver can tell message kinds apart.
        /// </summary>
        void Write(string name, object objekt, IExternalMethods methoden, bool testMode);
    }
}
