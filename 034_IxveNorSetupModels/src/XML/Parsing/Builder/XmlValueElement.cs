/*
 * Adds a string read from the Wert attribute to the inherited XmlVariantLocalization data.
 */
using System.Xml.Serialization;
using IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlValueElement : XmlVariantLocalization
    {
        [XmlAttribute("Wert")]
        public string Value { get; set; }
    }
}
