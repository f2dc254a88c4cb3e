using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  /// <summary>
  /// Parsing-Object für das NET4-Setup
  /// beinhaltet die für den Installationsbildschirm im Setup benötigten Dateien
  /// </summary>
  public class XmlAdvertisment {
    /// <summary>
    /// Folder holding the files shown on the setup's installation screen.
    /// </summary>
    [XmlAttribute("Ordner")]
    public string Directory { get; set; }
  }
}
