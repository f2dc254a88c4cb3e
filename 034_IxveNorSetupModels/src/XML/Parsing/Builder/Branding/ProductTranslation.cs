/*
 * Holds one product's display names and descriptions as lists of KeyValuePair entries.
 */
using System.Collections.Generic;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  public class ProductTranslation {
    public List<KeyValuePair> DisplayNames { get; set; }
    public List<KeyValuePair> Descriptions { get; set; }
  }
}
