using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  /// <summary>
  /// Parsing-Klasse für das NET4-Setup
  /// beinhaltet die Daten zum verwendeten Logo
  /// </summary>
  public class Logo {
    /// <summary>
    /// Size and margin stay strings as read from the attributes; callers parse them.
    /// </summary>
    public ComparablePath Path { get; set; }
    public string Height { get; set; }
    public string Width { get; set; }
    public string Margin { get; set; }
  }
}
