using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  /// <summary>
  /// Parisng-Object für das NET4-Setup
  /// beinhaltet alle Daten für das verwendente Logo
  /// </summary>
  public class XmlSetupLogo {
    [XmlAttribute("Pfad")]
    public string Path { get; set; }

    /// <summary>
    /// The attribute names contain umlauts and must match the XML exactly.
    /// </summary>
    [XmlAttribute("Höhe")]
    public string Height { get; set; }

    [XmlAttribute("Breite")]
    public string Width { get; set; }

    [XmlAttribute("Margin")]
    public string Margin { get; set; }
  }
}
