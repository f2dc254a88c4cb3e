using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    /// <summary>
    /// One setup action named in the setup definition.
    /// </summary>
    public class XmlAction
    {
        [XmlAttribute("Name")] public string Name { get; set; }
    }
}
