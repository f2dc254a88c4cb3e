/*
 * Describes a Windows requirement: one Mindestversion element plus any number of repeated Ausnahme
 * elements, each read as an XmlVersionElement.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlWindows
    {
        [XmlElement("Mindestversion")]
        public XmlVersionElement MinimumVersion { get; set; }
        [XmlElement("Ausnahme")]
        public List<XmlVersionElement> Exceptions { get; set; }
    }
}
