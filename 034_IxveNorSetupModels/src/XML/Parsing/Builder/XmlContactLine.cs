using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    /// <summary>
    /// One contact line; a line with a Url becomes a link.
    /// </summary>
    public class XmlContactLine
    {
        [XmlAttribute("Text")] public string Text { get; set; }

        [XmlAttribute("Url")] public string Url { get; set; }
    }
}
