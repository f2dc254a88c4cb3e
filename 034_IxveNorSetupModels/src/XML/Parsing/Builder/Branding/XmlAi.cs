using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  /// <summary>
  /// Parsing-Klasse für das NET4-Setup
  /// beinhaltet die Url die zu einer AVV-Seite führt
  /// </summary>
  public class Ai {
    /// <summary>
    /// Privacy link in the merged branding model; XmlAi is the attribute-mapped counterpart.
    /// </summary>
    public string PrivacyUrl { get; set; }
  }

  /// <summary>
  /// Parsing-Klasse für das NET4-Setup
  /// beinhaltet die Url die zu einer AVV-Seite führt
  /// </summary>
  public class XmlAi {
    /// <summary>
    /// Read from the "DatenschutzUrl" attribute.
    /// </summary>
    [XmlAttribute("DatenschutzUrl")]
    public string PrivacyUrl { get; set; }
  }
}
