/*
 * Groups repeated Shortcut elements under one variant and localization filter.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct {
  public class XmlProductShortcuts : XmlVariantLocalization {
    [XmlElement("Shortcut")]
    public List<XmlShortcut> Shortcuts { get; set; }
  }
}
