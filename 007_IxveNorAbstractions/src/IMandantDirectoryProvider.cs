/*
 * Returns the Mandant directory as a DirectoryInfo, whose Exists property callers can check.
 */
using System.IO;

namespace IxveNor.Abstractions
{
    public interface IMandantDirectoryProvider
    {
        DirectoryInfo GetMandantDirectory();
    }
}
