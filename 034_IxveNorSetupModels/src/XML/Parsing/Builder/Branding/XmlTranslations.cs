/*
 * XML form of one text in six locales, each read from a child element named by its culture code. A
 * locale whose element is missing stays null.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  public class XmlTranslations{
    [XmlElement("de-DE")]
    public XmlTranslationElement DeDE { get; set; }

    [XmlElement("de-AT")]
    public XmlTranslationElement DeAT { get; set; }

    [XmlElement("de-CH")]
    public XmlTranslationElement DeCH { get; set; }

    [XmlElement("en-GB")]
    public XmlTranslationElement EnGB { get; set; }
     
    [XmlElement("fr-CH")]
    public XmlTranslationElement FrCH { get; set; }
     
    [XmlElement("it-CH")]
    public XmlTranslationElement ItCH { get; set; }
  }
}
