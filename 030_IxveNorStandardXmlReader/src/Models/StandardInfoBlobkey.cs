/*
 * Describes a blob key by Name, Bezeichnung and ApiBezeichnung, plus the strings OrmGuidZeile,
 * OrmGuidZeileLesend and OrmGuidTabelle; the debugger shows Bezeichnung.
 */
using System.Diagnostics;

namespace IxveNor.StandardXmlReader.Models
{
    [DebuggerDisplay("{Bezeichnung,nq}")]
    public class StandardInfoBlobkey
    {
        public string Name { get; set; }

        public string Bezeichnung { get; set; }

        public string ApiBezeichnung { get; set; }

        public string OrmGuidZeile { get; set; }

        public string OrmGuidZeileLesend { get; set; }

        public string OrmGuidTabelle { get; set; }
    }
}
