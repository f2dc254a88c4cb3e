using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  /// <summary>
  /// Parsing-Klasse für das NET4-Setup
  /// beinhaltet die Setup-Farben
  /// </summary>
  public class Colors {
    /// <summary>
    /// Colour values are kept as raw strings from the file and are not validated here.
    /// </summary>
    public string Main { get; set; }
    public string Setup { get; set; }
    public string Konfigurator { get; set; }
    public string Web { get; set; }
  }
}
