/*
 * Links a file name to a stored file through FileIdentifier, keyed by an identifier built from
 * that name.
 */
using System;
using System.Linq;
using LiteDB;

namespace IxveNor.Setup.Share.Models.Archive
{
    public class FilePayload
    {
        public FilePayload()
        {
        }
        public FilePayload(string fileName)
        {
            // Keeps only letters and digits of the bare file name and lowercases them, so
            // "Icon-Home_2.png" becomes "iconhome2png". Names that differ only in other characters
            // therefore share one identifier.
            FileName = System.IO.Path.GetFileName(fileName);
            var identifier = FileName.ToCharArray().ToList();
            identifier = Array.FindAll(identifier.ToArray(), char.IsLetterOrDigit).ToList();
            PayloadIdentifier = new string(identifier.ToArray()).ToLower();
        }
        public string FileName { get; set; }
        
        public string FileIdentifier { get; set; }
        
        /// <summary>
        /// Used as the LiteDB document id, so there can be only one payload per identifier in a
        /// collection.
        /// </summary>
        [BsonId]
        public string PayloadIdentifier { get; set; }

        public bool IsCompressed { get; set; }
    }
}
