/*
 * Groups repeated IniFile elements under one variant and localization filter.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct {
  public class XmlProductIniFiles : XmlVariantLocalization{
    [XmlElement("IniFile")]
    public List<XmlIniFile> IniFile { get; set; }
  }
}
