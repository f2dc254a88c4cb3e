/*
 * Carries the Id and Length of a stored LiteDB file.
 */
using LiteDB;

namespace IxveNor.Setup.Share.Models.Archive
{
    public class LiteDatabaseFileInfo
    {
        public LiteDatabaseFileInfo()
        {
        }

        public LiteDatabaseFileInfo(LiteFileInfo<string> info)
        {
            // A null info leaves Id null and Length 0.
            if (info == null)
            {
                return;
            }
            
            Id = info.Id;
            Length = info.Length;
        }

        public string Id { get; set; }
        public long Length { get; set; }
    }
}
