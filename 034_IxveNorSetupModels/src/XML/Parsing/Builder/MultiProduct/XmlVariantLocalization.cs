/*
 * Base for XML elements limited to certain localizations and variants, read from the
 * comma-separated Funktionsland and Variante attributes. Each getter splits the raw string again
 * on every call, so nothing is cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct.Interfaces;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct {
  public class XmlVariantLocalization : IXmlVariantLocalization {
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
        // Empty parts survive the split: "A,,B" gives A, an empty string and B.
        return string.IsNullOrEmpty(VariantString) ? Enumerable.Empty<string>() : VariantString.Split(',').Where(x => !x.StartsWith("!"));
      }
    }

    public IEnumerable<string> NotInVariants {
      get {
        // Only parts with a leading '!' land here, with all leading '!' removed: "A,!B" gives B.
        return string.IsNullOrEmpty(VariantString) ? Enumerable.Empty<string>() : VariantString.Split(',').Where(x => x.StartsWith("!")).Select(x => x.TrimStart('!'));
      }
    }
  }
}
