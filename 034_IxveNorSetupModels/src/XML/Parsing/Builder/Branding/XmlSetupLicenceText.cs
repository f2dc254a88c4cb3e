using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  /// <summary>
  /// Parsing-Object für das NET4-Setup
  /// beinhaltet die Rechtstexte, die für die Installation html-generiert werden
  /// </summary>
  public class XmlSetupLicenceText {
    /// <summary>
    /// Path to the legal texts that are turned into HTML during installation.
    /// </summary>
    [XmlAttribute("Pfad")]
    public string Path { get; set; }
  }
}
