/*
 * Root of the main DBSchema document, holding blob keys, tables and SQL scripts, with version and
 * changeToken written as attributes.
 */
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    [XmlRoot(ElementName = "DBSchema", Namespace = "http://www.ixvenor.de")]
    public class StandardXml
    {
        public Blobkeys Blobkeys { get; set; }

        public Tabellen Tabellen { get; set; }

        /// <summary>
        /// SqlSkripte starts empty, so the element is written only when it holds at least one
        /// script.
        /// </summary>
        public bool SqlSkripteSpecified => SqlSkripte?.Items?.Count > 0;

        public SqlSkripte SqlSkripte { get; set; } = new SqlSkripte();

        [XmlAttribute("version")]
        public int Version { get; set; }

        [XmlAttribute("changeToken")]
        public string ChangeToken { get; set; }
    }
}
