/*
 * Maps one named Produkte group whose Produkt entries sit directly inside it, with no wrapper.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlSetupProducts
    {
        [XmlAttribute("Name")] public string Name { get; set; }

        [XmlElement("Produkt")] public List<XmlSetupProduct> Products { get; set; }
    }
}
