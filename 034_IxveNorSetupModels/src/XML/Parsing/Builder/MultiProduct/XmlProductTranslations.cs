/*
 * Translations filtered by variant and localization; both lists are XmlIgnore, so they stay null
 * after XML reading unless set in code.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct {
  public class XmlProductTranslations : XmlVariantLocalization {

    [XmlIgnore]
    public List<KeyValuePair> DisplayNames { get; set; }

    [XmlIgnore]
    public List<KeyValuePair> Descriptions { get; set; }
  }
}
