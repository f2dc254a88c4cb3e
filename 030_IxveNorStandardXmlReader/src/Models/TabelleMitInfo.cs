/*
 * Pairs a Tabelle with a StandardInfoTabelle and an IsIntern flag; the debugger shows the inner
 * table's name.
 */
using System.Diagnostics;

namespace IxveNor.StandardXmlReader.Models
{
    [DebuggerDisplay("{Tabelle.Name,nq}")]
    public class TabelleMitInfo
    {
        public Tabelle Tabelle { get; set; }

        public StandardInfoTabelle Info { get; set; }

        public bool IsIntern { get; set; }
    }
}
