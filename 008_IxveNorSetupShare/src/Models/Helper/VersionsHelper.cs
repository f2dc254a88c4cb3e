using System;

namespace IxveNor.Setup.Share.Models.Helper
{
    public static class VersionsHelper
    {
        /// <summary>
        /// "1.2.3" or "1.2.3.4" as Version; null or empty gives null.
        /// </summary>
        public static Version HoleVersion(string version)
        {
            return string.IsNullOrEmpty(version) ? null : Version.Parse(version);
        }
    }
}
