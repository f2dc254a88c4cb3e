/*
 * Groups repeated RegistryValue elements under one variant and localization filter.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct {
  public class XmlProductRegistryValue : XmlVariantLocalization {
    [XmlElement("RegistryValue")]
    public List<XmlRegistryValue> RegistryKeys { get; set; }
  }
}
