using System.Xml;
using System.Xml.Linq;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces
{
    /// <summary>
    /// XML loading and saving by path, plus model (de)serialization.
    /// </summary>
    public interface IXml
    {
        XDocument LoadFromFile(ComparablePath pfad);

        XmlDocument Load(ComparablePath pfad);

        void Save(XmlDocument document, ComparablePath pfad);

        /// <summary>
        /// Model in XmlDatei überführen
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="fileName"></param>
        void SerializeModel<T>(T model, ComparablePath fileName);

        /// <summary>
        /// XmlDokument zu Model wandeln
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="stream"></param>
        /// <returns></returns>
        T DeserializeModelFromXmlStream<T>(System.IO.Stream stream);

        /// <summary>
        /// LoadFromFile and LoadXDocument both return an XDocument; Load returns the older
        /// XmlDocument API for callers that need it.
        /// </summary>
        XDocument LoadXDocument(ComparablePath pfad);
    }
}
