// Stand-in for Ressy's SetVersionInfo extension: it runs the caller's builder but leaves the file
// unchanged, so a setup built here keeps the version info its self-extractor stub came with.
using System;

namespace Ressy.HighLevel.Versions
{
    public static class PortableExecutableExtensions
    {
        public static void SetVersionInfo(this PortableExecutable portableExecutable, Action<VersionInfoBuilder> modify)
        {
            modify(new VersionInfoBuilder());
        }
    }
}
