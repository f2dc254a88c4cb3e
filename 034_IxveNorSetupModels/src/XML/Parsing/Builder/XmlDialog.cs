using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    /// <summary>
    /// One wizard dialog named in the setup definition.
    /// </summary>
    public class XmlDialog
    {
        [XmlAttribute("Name")] public string Name { get; set; }
    }
}
