/*
 * Pairs a blobkey with its info entry and an IsIntern flag; the debugger shows the blobkey's name.
 */
using System.Diagnostics;

namespace IxveNor.StandardXmlReader.Models
{
    [DebuggerDisplay("{Blobkey.Name,nq}")]
    public class BlobkeyMitInfo
    {
        public Blobkey Blobkey { get; set; }
        public StandardInfoBlobkey Info { get; set; }
        public bool IsIntern { get; set; }
    }
}
