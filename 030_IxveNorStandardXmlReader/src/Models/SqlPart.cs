/*
 * Holds one line of SQL as the text content of its element rather than as a child element.
 */
using System.Diagnostics;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    [DebuggerDisplay("{SQLPartZeile}")]
    public class SqlPart
    {
        [XmlText]
        public string SQLPartZeile { get; set; }
    }
}
