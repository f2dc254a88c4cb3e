/*
 * Variant and localization data: settable raw strings beside read-only sequences of localizations,
 * variants and excluded variants.
 */
using System.Collections.Generic;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct.Interfaces
{
    public interface IXmlVariantLocalization
    {
        string LocalizationString { get; set; }
        IEnumerable<string> Localizations { get; }
        string VariantString { get; set; }
        IEnumerable<string> Variants { get; }
        IEnumerable<string> NotInVariants { get; }
    }
}
