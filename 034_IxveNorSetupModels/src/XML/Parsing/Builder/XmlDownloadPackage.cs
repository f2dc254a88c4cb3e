using System.Xml.Serialization;
using IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    /// <summary>
    /// Where an extern product is downloaded from, filtered by variant and country like its
    /// siblings.
    /// </summary>
    public class XmlDownloadPackage : XmlVariantLocalization
    {
        [XmlAttribute("Name")] public string Name { get; set; }

        [XmlAttribute("Beschreibung")] public string Description { get; set; }

        [XmlAttribute("Url")] public string Url { get; set; }
    }
}
