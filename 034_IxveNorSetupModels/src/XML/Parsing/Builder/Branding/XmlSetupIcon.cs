using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  /// <summary>
  /// Parsing-Object für das NET4-Setup
  /// beinhaltet die Datei, die zum Icon des Setups wird
  /// </summary>
  public class XmlSetupIcon {
    /// <summary>
    /// Path to the file used as the setup's icon.
    /// </summary>
    [XmlAttribute("Pfad")]
    public string Path { get; set; }
  }
}
