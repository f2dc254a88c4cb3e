using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  /// <summary>
  /// Parsing-Klasse für das NET4-Setup
  /// beinhaltet alle Infos für die Kontaktdaten
  /// </summary>
  public class Contact {
    /// <summary>
    /// Contact text lines and icons come straight from the XML element lists.
    /// </summary>
    public List<XmlContactLine> Lines { get; set; }
    public List<XmlIcon> Icons { get; set; }
  }
}
