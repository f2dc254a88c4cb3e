/*
 * Describes a value set with ORM and API names, a flags marker, an internal marker and its values.
 */
using System.Collections.Generic;

namespace IxveNor.StandardXmlReader.Models
{
    public class FeldwerteMitInfo
    {
        public string OrmName { get; set; }
        public string ApiName { get; set; }

        public bool IsFlags { get; set; }

        public bool IsIntern { get; set; }

        public IReadOnlyList<StandardInfoFeldwert> Values { get; set; }
    }
}
