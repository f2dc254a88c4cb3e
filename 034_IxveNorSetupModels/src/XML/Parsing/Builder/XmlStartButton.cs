/*
 * A start button with a Url, an exe path and a comma-separated Variante attribute, exposed in
 * split form through Variants.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlStartButton
    {
        [XmlAttribute("Variante")]
        public string VariantString { get; set; }

        public IEnumerable<string> Variants {
            get {
                if (!string.IsNullOrEmpty(VariantString))
                {
                    // Splits on commas and drops entries starting with '!', so "A,!B,C" yields A
                    // and C. Entries are not trimmed, so "A, C" yields " C", and the split runs
                    // again on each enumeration.
                    return VariantString.Split(',').Where(x => !x.StartsWith("!"));
                }
                return Enumerable.Empty<string>();
            }
        }

        [XmlAttribute("Url")]
        public string Url { get; set; }
        [XmlAttribute("ExePfad")]
        public string ExePath { get; set; }
    }
}
