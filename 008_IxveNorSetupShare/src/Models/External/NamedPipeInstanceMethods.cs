/*
 * Moves objects between processes as JSON-serialized PipeModel values over two named pipes. Read
 * drains the inbound server pipe, while each Write connects as a client to an outbound pipe on the
 * local machine. A Write sends one model per connection and then closes it, which ends the data
 * that the other side's Read receives.
 */
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Serialisierung;
using System;
using System.IO;
using System.IO.Pipes;
namespace IxveNor.Setup.Share.Models.External
{
    public class NamedPipeInstanceMethods : INamedPipesInstance
    {
        public NamedPipeServerStream PipeServer { get; set; }

        private string ClientPipeName { get; set; }

        /// <summary>
        /// Milliseconds, used only when Write is told not to throw on timeout.
        /// </summary>
        private const int ConnectTimeout = 5000;

        /// <summary>
        /// Leaves both pipes unset. Only the two-argument constructor sets the client pipe name
        /// that Write needs.
        /// </summary>
        public NamedPipeInstanceMethods()
        {
        }

        public NamedPipeInstanceMethods(string serverPipeName, string clientPipeName)
        {
            PipeServer = new NamedPipeServerStream(serverPipeName, PipeDirection.In);
            ClientPipeName = clientPipeName;
        }

        public PipeModel Read(NamedPipeServerStream server, IExternalMethods methoden, bool testMode)
        {
            if (testMode) { methoden.Logging.Log("Beginne Lesen eines Objektes aus der Pipe.."); }

            // ReadToEnd returns only once the writer closes its end. The reader stays undisposed
            // because disposing it would also close the server stream.
            var streamReader = new StreamReader(server);

            string data = streamReader.ReadToEnd();
            PipeModel serializedPipeModel = methoden.Json.Deserialize(data);
            if (testMode) { methoden.Logging.Log("Lesen eines Objektes aus der Pipe beendet."); }
            return serializedPipeModel;
        }

        public void Write(object objekt, IExternalMethods methoden, bool testMode = false, bool throwExceptionOnTimeout = true)
        {
            if (testMode) { methoden.Logging.Log("Beginne Schreiben eines Objektes in die Pipe.."); }
            // Any failure, including a TimeoutException from the five-second connect, is logged
            // and swallowed, so the caller cannot tell whether the object arrived.
            try
            {
                using (var pipeClient = NewPipeClient())
                using (var streamWriter = new StreamWriter(pipeClient))
                {
                    // Connect with no timeout waits until the server side has created the pipe;
                    // without throwExceptionOnTimeout it gives up after ConnectTimeout.
                    if (throwExceptionOnTimeout) { pipeClient.Connect(); } else { pipeClient.Connect(ConnectTimeout); }
                    // These progress messages are logged whether or not testMode is set.
                    methoden.Logging.Log("Erstelle Pipe Model");
                    PipeModel model = new PipeModel(objekt);
                    methoden.Logging.Log("Serialisiere Model");
                    string data = methoden.Json.Serialize(model);
                    methoden.Logging.Log("Schreibe Stream");
                    streamWriter.Write(data);
                    methoden.Logging.Log("Schreiben abgeschlossen");
                }
            }
            catch (Exception ex)
            {
                methoden.Logging.Log("Fehler beim Schreiben eines Objektes");
                methoden.Logging.Log(ex.Message);
            }


            if (testMode) { methoden.Logging.Log("Schreiben eines Objektes in die Pipe beendet."); }
        }

        public void Write(string name, object objekt, IExternalMethods methoden, bool testMode)
        {
            if (testMode) { methoden.Logging.Log("Beginne Schreiben eines Objektes in die Pipe.."); }
            // Unlike the other overload, this one waits indefinitely for the server and lets every
            // exception reach the caller. The model also carries the given name.
            using (var pipeClient = NewPipeClient())
            using (var streamWriter = new StreamWriter(pipeClient))
            {
                pipeClient.Connect();
                streamWriter.Write(methoden.Json.Serialize(new PipeModel(name, objekt)));
            }
            if (testMode) { methoden.Logging.Log("Schreiben eines Objektes in die Pipe beendet."); }
        }

        private NamedPipeClientStream NewPipeClient()
        {
            return new NamedPipeClientStream(".", ClientPipeName, PipeDirection.Out);
        }
    }
}
