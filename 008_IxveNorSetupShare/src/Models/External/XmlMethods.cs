/*
 * Loads, saves and (de)serializes XML files addressed by ComparablePath, using XDocument,
 * XmlDocument and XmlSerializer.
 */
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
namespace IxveNor.Setup.Share.Models.External
{
    public class XmlMethods : IXml
    {
        public XDocument LoadFromFile(ComparablePath pfad)
        {
            return XDocument.Load(pfad?.NormalizedPath);
        }

        public XmlDocument Load(ComparablePath pfad)
        {
            // A null XmlResolver keeps the document from fetching external DTDs or entities while
            // it loads.
            var dokument = new XmlDocument() { XmlResolver = null };
            dokument.Load(pfad?.NormalizedPath);
            return dokument;
        }

        public void Save(XmlDocument document, ComparablePath pfad)
        {
            document.Save(pfad?.NormalizedPath);
        }

        /// <summary>
        /// A null model writes no file. Otherwise the serializer is built from the runtime type, so
        /// a derived instance keeps its own members, and the output is reloaded into an XmlDocument
        /// before saving.
        /// </summary>
        public void SerializeModel<T>(T model, ComparablePath fileName)
        {
            if (model == null) { return; }
            var dokument = new XmlDocument() { XmlResolver = null };
            var serializer = new XmlSerializer(model.GetType());

            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, model);
                stream.Position = 0;
                dokument.Load(stream);
                dokument.Save(fileName?.NormalizedPath);
                stream.Close();
            }
        }

        public T DeserializeModelFromXmlStream<T>(Stream stream)
        {
            // Uses the declared T and reads from the stream's current position.
            var serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(stream);
        }

        public XDocument LoadXDocument(ComparablePath pfad)
        {
            return XDocument.Load(pfad?.NormalizedPath);
        }
    }
}
