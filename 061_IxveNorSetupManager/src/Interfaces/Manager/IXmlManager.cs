/*
 * Declares XML serialization to and from streams and loading an XDocument from a path.
 */
using IxveNor.Setup.Models.Interfaces;
using System.IO;
using System.Xml.Linq;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    public interface IXmlManager
    {
        T DeserialzeFromStream<T>(Stream stream);
        XDocument LoadXDocument(IComparablePath path);
        Stream SerialzeToStream(object obj);
    }
}
