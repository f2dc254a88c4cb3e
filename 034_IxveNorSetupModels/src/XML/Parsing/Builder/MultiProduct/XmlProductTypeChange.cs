/*
 * Groups repeated Wechsel elements under one variant and localization filter.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct {
  public class XmlProductTypeChange : XmlVariantLocalization {
    [XmlElement("Wechsel")]
    public List<XmlTypeChange> TypeChange { get; set; }
  }
}
