using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct {
  /// <summary>
  /// For Texts that contain no attribute and only Text.
  /// Like Include Texts
  /// </summary>
  public class XmlTexts : XmlVariantLocalization {
    /// <summary>
    /// The element's inner text becomes the name; the filter attributes still apply.
    /// </summary>
    [XmlText]
    public string Name { get; set; }
  }
}
