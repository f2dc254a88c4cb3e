using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  /// <summary>
  /// Parsing-Object für das NET4-Setup
  /// beinhaltet die Farben, die im Setup verwendet werden
  /// </summary>
  public class XmlSetupColors {
    /// <summary>
    /// Main colour read from the "Hauptfarbe" attribute.
    /// </summary>
    [XmlAttribute("Hauptfarbe")]
    public string Main { get; set; }
    
    [XmlAttribute("Setup")]
    public string Setup { get; set; }

    [XmlAttribute("Konfigurator")]
    public string Konfigurator { get; set; }

    [XmlAttribute("Web")]
    public string Web { get; set; }
  }
}
