/*
 * Wraps a script list; XmlElement writes each item as a SqlSkript element straight inside the
 * parent, with no extra wrapper.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    public class SqlSkripte
    {
        [XmlElement("SqlSkript")]
        public List<SqlSkript> Items { get; set; } = new List<SqlSkript>();
    }
}
