using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  /// <summary>
  /// Parsing-Klasse für das NET4-Setup
  /// beinhaltet die Url die zur hilfe führt
  /// </summary>
  public class Help {
    /// <summary>
    /// Help link stored as a raw string.
    /// </summary>
    public string Url { get; set; }
  }
}
