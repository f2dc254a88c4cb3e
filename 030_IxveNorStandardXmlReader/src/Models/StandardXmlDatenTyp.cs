using System;
using System.Collections.Generic;

namespace IxveNor.StandardXmlReader.Models
{
    public static class StandardXmlDatenTypExtensions
    {
        /// <summary>
        /// Lists the only allowed default values for a type. Types that have no entry accept any
        /// default.
        /// </summary>
        private static readonly Dictionary<StandardXmlDatenTyp, HashSet<string>> AllowedDefaultValues = new Dictionary<StandardXmlDatenTyp, HashSet<string>>
        {
            {
                StandardXmlDatenTyp.Boolean,
                new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    "True",
                    "False",
                    "0",
                    "1",
                }
            },
        };

        /// <summary>
        /// True for Memo, Blob and Image. Note that this is a different set from HasLength.
        /// </summary>
        public static bool HasMaxLength(this StandardXmlDatenTyp standardXmlDatenTyp)
        {
            return standardXmlDatenTyp == StandardXmlDatenTyp.Memo || standardXmlDatenTyp == StandardXmlDatenTyp.Blob || standardXmlDatenTyp == StandardXmlDatenTyp.Image;
        }

        /// <summary>
        /// Determines if a user may specify a length via XML.
        /// </summary>
        public static bool HasLength(this StandardXmlDatenTyp standardXmlDatenTyp)
        {
            return standardXmlDatenTyp == StandardXmlDatenTyp.String || standardXmlDatenTyp == StandardXmlDatenTyp.Bytes || standardXmlDatenTyp == StandardXmlDatenTyp.Decimal;
        }

        /// <summary>
        /// Determines if a user may specify a data type via XML.
        /// </summary>
        public static bool IsAllowedForUserXml(this StandardXmlDatenTyp standardXmlDatenTyp)
        {
            switch (standardXmlDatenTyp)
            {
                case StandardXmlDatenTyp.Boolean:
                case StandardXmlDatenTyp.Date:
                case StandardXmlDatenTyp.DateTime:
                case StandardXmlDatenTyp.Decimal:
                case StandardXmlDatenTyp.Integer:
                case StandardXmlDatenTyp.Memo:
                case StandardXmlDatenTyp.SmallInt:
                case StandardXmlDatenTyp.String:
                case StandardXmlDatenTyp.Time:
                case StandardXmlDatenTyp.UniqueIdentifier:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Return true if the given <paramref name="standardXmlDatenTyp"/> explicitly allows the given default <paramref name="value"/> to be used from XML.
        /// </summary>
        public static bool IsAllowedAsDefaultValue(this StandardXmlDatenTyp standardXmlDatenTyp, string value)
        {
            // A null value is never checked against the list. For Boolean, "true" and "1" pass
            // because matching ignores case, while "yes" fails.
            if (value != null && AllowedDefaultValues.TryGetValue(standardXmlDatenTyp, out var allowedValues))
            {
                return allowedValues.Contains(value);
            }

            // Just return true for all types which have no restrictions.
            return true;
        }
    }
}
