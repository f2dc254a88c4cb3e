/*
 * Root of the info form of the DBSchema document: tables with field descriptions, blob keys and
 * value definitions, each under its own wrapper. It shares root name and namespace with the other
 * schema roots, so the chosen type decides the shape read.
 */
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    [XmlRoot(ElementName = "DBSchema", Namespace = "http://www.ixvenor.de")]
    public class StandardInfoXml
    {
        [XmlArray("Tabellen")]
        [XmlArrayItem("Tabelle")]
        public StandardInfoTabelle[] Tabellen { get; set; }

        [XmlArray("Blobkeys")]
        [XmlArrayItem("Blobkey")]
        public StandardInfoBlobkey[] Blobkeys { get; set; }

        [XmlArray("Feldwertedefinitionen")]
        [XmlArrayItem("Feldwerte")]
        public StandardInfoFeldwerte[] Feldwertedefinitionen { get; set; }
    }
}
