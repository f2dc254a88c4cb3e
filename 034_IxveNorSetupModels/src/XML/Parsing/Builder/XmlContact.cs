using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    /// <summary>
    /// Contact bar of a branding or language version: text lines and icon links, repeated
    /// without a wrapper element.
    /// </summary>
    public class XmlContact
    {
        [XmlElement("Zeile")] public List<XmlContactLine> Lines { get; set; }

        [XmlElement("Icon")] public List<XmlIcon> Icons { get; set; }
    }
}
