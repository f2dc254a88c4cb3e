/*
 * Holds one translated text, read from the element's inner text.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  public class XmlTranslationElement {
    [XmlText]
    public string Value { get; set; }  
  }
}
