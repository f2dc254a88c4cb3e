/*
 * Holds the fixed file names of the XML inputs read for code generation (standard, intern, info,
 * composition, Daten and Mandant) and the names and suffixes of the generated C# files, as
 * compile-time constants.
 */
using IxveNor.StandardXmlReader.Generator;

namespace IxveNor.StandardXmlReader
{
    public static class Constants
        {
            public const string StandardXmlFilename = @"Standard.xml";
            public const string StandardInfoXmlFilename = @"StandardInfo.xml";
            public const string StandardInternXmlFilename = @"StandardIntern.xml";
            public const string StandardInternInfoXmlFilename = @"StandardInternInfo.xml";
            public const string StandardCompositionXmlFilename = @"StandardComposition.xml";
            public const string DatenXmlFilename = @"Daten.xml";
            public const string MandantXmlFilename = @"Mandant.xml";
            /// <summary>
            /// Suffix for generated C# files; it begins with a dot.
            /// </summary>
            public const string AutoFileSuffix = @".Generated.cs";
            /// <summary>
            /// A complete file name rather than a suffix, so it names one output file.
            /// </summary>
            public const string TableInformationsFileName = @"TableInformations.Generated.cs";
            public const string TableInformationsInternFileName = @"TableInformationsIntern.Generated.cs";
            /// <summary>
            /// Unlike AutoFileSuffix, this has no leading dot before "TableName".
            /// </summary>
            public const string TableNameAutoFileSuffix = @"TableName.Generated.cs";
            public const string DatabaseContextAutoFileSuffix = @".Context.Generated.cs";
            public const string TableKonstanten = @"StandardXmlVersion";
        }
}
