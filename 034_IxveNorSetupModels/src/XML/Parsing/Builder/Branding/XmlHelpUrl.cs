using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  /// <summary>
  /// Parsing-Klasse für das NET4-Setup
  /// beinhaltet die Url die zur hilfe führt
  /// </summary>
  public class XmlHelpUrl {
    /// <summary>
    /// Read from the "Url" attribute.
    /// </summary>
    [XmlAttribute("Url")]
    public string Url { get; set; }
  }
}
