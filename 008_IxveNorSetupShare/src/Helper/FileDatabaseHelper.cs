/*
 * Builds an identifier for a file from the MD5 hash of its content and its size, both read through
 * the given IFileSystem.
 */
namespace IxveNor.Setup.Share.Helper
{
    using System.IO;
    using System.Security.Cryptography;

    using IxveNor.Setup.Share.Enum.Builder;
    using IxveNor.Setup.Share.Interfaces;
    using IxveNor.Setup.Share.Models.Setup;

    public static class FileDatabaseHelper
    {
        #region Public Methods

        public static string CreateMd5HashIdentifier(IFileSystem fileSystem, ComparablePath filepath)
        {
            var fileSize = fileSystem.Size(filepath);
            string hash;
            using (var md5 = MD5.Create())
            {
                using (FileStream stream = fileSystem.OpenRead(filepath))
                {
                    hash = System.BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                }
            }

            // The result is 32 lowercase hex digits, an underscore and the size with any dot or
            // comma removed; for example, a 1024-byte file gives the hash followed by "_1024".
            hash = hash + "_" + fileSize.ToString().Replace(".", string.Empty).Replace(",", string.Empty);
            return hash;
        }

        #endregion Public Methods
    }
}
