/*
 * File entries from XmlFiles plus the Funktionsland and Variante attributes, split with the same
 * comma rules as XmlVariantLocalization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct.Interfaces;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct {
  /// <summary>
  /// For Product-Files
  /// </summary>
  public class XmlProductFiles : XmlFiles, IXmlVariantLocalization {
    [XmlAttribute("Funktionsland")]
    public string LocalizationString { get; set; }
    public IEnumerable<string> Localizations {
      get {
        return string.IsNullOrEmpty(LocalizationString) ? Enumerable.Empty<string>() : LocalizationString.Split(',');
      }
    }

    [XmlAttribute("Variante")]
    public string VariantString { get; set; }
    public IEnumerable<string> Variants {
      get {
        // Example: VariantString "A,!B,C" gives Variants A and C and NotInVariants B; parts are
        // not trimmed, so "A, B" yields " B".
        return string.IsNullOrEmpty(VariantString) ? Enumerable.Empty<string>() : VariantString.Split(',').Where(x => !x.StartsWith("!"));
      }
    }

    public IEnumerable<string> NotInVariants {
      get {
        // TrimStart removes every leading '!', so "!!B" counts as B.
        return string.IsNullOrEmpty(VariantString) ? Enumerable.Empty<string>() : VariantString.Split(',').Where(x => x.StartsWith("!")).Select(x => x.TrimStart('!'));
      }
    }
  }
}
