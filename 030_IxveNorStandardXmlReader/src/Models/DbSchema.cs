/*
 * Holds the combined schema that XmlRepository.ReadDbSchema fills: tables, blobkeys and value sets
 * with their info, plus SQL scripts. The constructor starts every list empty, so code that fills
 * it can add entries without null checks.
 */
using System.Collections.Generic;

namespace IxveNor.StandardXmlReader.Models
{
    public class DbSchema
    {
        public DbSchema()
        {
            Tabellen = new List<TabelleMitInfo>();
            Blobkeys = new List<BlobkeyMitInfo>();
            Enums = new List<FeldwerteMitInfo>();
            SqlSkripte = new List<SqlSkript>();
        }

        public IList<TabelleMitInfo> Tabellen { get; set; }
        public IList<BlobkeyMitInfo> Blobkeys { get; set; }
        public IList<FeldwerteMitInfo> Enums { get; set; }
        public IList<SqlSkript> SqlSkripte { get; set; }
    }
}
