/*
 * XML form of one product translation: the product name as an attribute, with Anzeigename and
 * Beschreibung child elements.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  public class XmlNamedProductTranslation{

    [XmlAttribute("Name")]
    public string Name { get; set; }

    [XmlElement("Anzeigename")]
    public XmlTranslations DisplayNames { get; set; }

    [XmlElement("Beschreibung")]
    public XmlTranslations Descriptions { get; set; }
  }
}
