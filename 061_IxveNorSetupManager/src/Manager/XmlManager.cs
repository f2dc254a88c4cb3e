/*
 * Wraps XmlSerializer and XDocument for reading and writing XML. DeserialzeFromStream logs any
 * failure and returns default(T), which is null for reference types, while LoadXDocument and
 * SerialzeToStream let exceptions reach the caller.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Models.Interfaces;
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace IxveNor.Setup.Manager.Manager
{
    public class XmlManager : IXmlManager
    {
        #region Constructors

        public XmlManager(ILogger logger)
        {
            Logger = logger;
        }

        #endregion Constructors

        #region Properties

        private ILogger Logger { get; }

        #endregion Properties

        #region Methods

        public T DeserialzeFromStream<T>(Stream stream)
        {
            try
            {
                // The serializer is built for the requested T, so the root element in the stream
                // must match that type or Deserialize throws into the catch.
                var serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(stream);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Fehler beim deserialisieren eines Streams");
            }

            return default(T);
        }

        public XDocument LoadXDocument(IComparablePath path)
        {
            // A null path passes null to XDocument.Load, which throws.
            return XDocument.Load(path?.NormalizedPath);
        }

        public Stream SerialzeToStream(object obj)
        {
            var serializer = new XmlSerializer(obj.GetType());
            MemoryStream memoryStream = new MemoryStream();
            serializer.Serialize(memoryStream, obj);
            // Rewinds to the start so the returned stream can be read directly. The stream is not
            // disposed here, so the caller owns it.
            memoryStream.Position = 0;
            return memoryStream;
        }

        #endregion Methods
    }
}
