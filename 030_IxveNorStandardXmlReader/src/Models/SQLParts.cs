/*
 * Splits a SQL statement into select, from, where and order lists of lines. Each Specified
 * property pairs with its list, so a part is written only when its list exists and has entries.
 */
using System.Collections.Generic;

namespace IxveNor.StandardXmlReader.Models
{
    public class SqlParts
    {
        public List<string> SelectPart { get; set; }

        public bool SelectPartSpecified => SelectPart?.Count > 0;

        public List<string> FromPart { get; set; }

        public bool FromPartSpecified => FromPart?.Count > 0;

        public List<string> WherePart { get; set; }

        public bool WherePartSpecified => WherePart?.Count > 0;

        public List<string> OrderPart { get; set; }

        public bool OrderPartSpecified => OrderPart?.Count > 0;
    }
}
