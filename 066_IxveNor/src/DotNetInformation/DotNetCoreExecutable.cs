/*
 * Builds the expected path of dotnet.exe under the 64-bit or 32-bit Program Files folder, or
 * returns null when that folder can't be found; the FileInfo may point to a missing file, so
 * callers check Exists.
 */
using System;
using System.IO;

namespace IxveNor.DotNetInformation
{
    public static class DotNetCoreExecutable
    {
        // Find dotnet.exe in Program Files. 
        public static FileInfo GetDotNetExeFileOrNull(bool is64bit)
        {
            var programFilesFolder = GetProgramFilesFolder(is64bit);
            if (string.IsNullOrWhiteSpace(programFilesFolder))
            {
                return null;
            }

            return new FileInfo(Path.Combine(programFilesFolder, "dotnet", "dotnet.exe"));
        }

        private static string GetProgramFilesFolder(bool is64bit)
        {
            if (is64bit)
            {
                if (!Environment.Is64BitOperatingSystem)
                {
                    return null;
                }

                // ProgramW6432 names the 64-bit Program Files folder even when read from a 32-bit
                // process.
                return Environment.GetEnvironmentVariable("ProgramW6432");
            }
            else
            {
                // 32 bit
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            }
        }
    }
}
