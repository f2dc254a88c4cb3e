/*
 * A setup setting from XmlSetupSetting that is limited by the Funktionsland and Variante
 * attributes, split with the same comma rules as XmlVariantLocalization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct.Interfaces;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct {
  public class XmlSetupSettings : XmlSetupSetting, IXmlVariantLocalization {
    [XmlAttribute("Funktionsland")]
    public string LocalizationString { get; set; }
    public IEnumerable<string> Localizations {
      get {
        // A missing or empty attribute yields an empty sequence; "DE,AT" yields DE and AT.
        return string.IsNullOrEmpty(LocalizationString) ? Enumerable.Empty<string>() : LocalizationString.Split(',');
      }
    }

    [XmlAttribute("Variante")]
    public string VariantString { get; set; }
    public IEnumerable<string> Variants {
      get {
        // A leading '!' excludes a variant: "X,!Y" lists only X here and puts Y in NotInVariants.
        return string.IsNullOrEmpty(VariantString) ? Enumerable.Empty<string>() : VariantString.Split(',').Where(x => !x.StartsWith("!"));
      }
    }

    public IEnumerable<string> NotInVariants {
      get {
        return string.IsNullOrEmpty(VariantString) ? Enumerable.Empty<string>() : VariantString.Split(',').Where(x => x.StartsWith("!")).Select(x => x.TrimStart('!'));
      }
    }
  }
}
