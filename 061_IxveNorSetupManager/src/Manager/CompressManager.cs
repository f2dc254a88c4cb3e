/*
 * Drives the 7-Zip command-line tool and the Windows copy command to extract archives, pack one
 * file into an archive and build a self-extracting setup executable. SetCompression stores switch
 * text in CompressionParameter, which CompressFile appends to its add command, so it should be
 * called before compressing. Every external step runs through StartProcessAsync, which treats exit
 * code zero as success, and each public method returns false at the first failed step.
 * CreateSelfExtractingArchive packs a directory, stamps version resources into the SFX stub, then
 * joins stub, config and archive into one file.
 */
using Microsoft.Extensions.Logging;
using Ressy;
using Ressy.HighLevel.Versions;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Enums.Builder;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.XML.Parsing.Builder.Branding;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Manager
{
    public class CompressManager : ICompressManager
    {
        private IRuntimeInformations RuntimeInformations { get; }

        private IFileSystemManager FileSystemManager { get; }

        private ISystemManager SystemManager { get; }

        private ILogger Logger { get; }

        /// <summary>
        /// Holds the 7-Zip switches built by SetCompression; CompressFile appends it as-is, and a
        /// null value interpolates as nothing.
        /// </summary>
        private string CompressionParameter { get; set; }

        public CompressManager(ILogger logger, IRuntimeInformations runtimeInformations,
            IFileSystemManager fileSystemManager, ISystemManager systemManager)
        {
            Logger = logger;
            RuntimeInformations = runtimeInformations;
            FileSystemManager = fileSystemManager;
            SystemManager = systemManager;
        }

        /// <summary>
        /// Looks for the tool under Required in the executing directory and returns false without
        /// logging when it is absent. The e command extracts every entry flat into targetDirectory,
        /// dropping folder paths, and -aoa overwrites existing files without prompting.
        /// </summary>
        public async Task<bool> DecompressFile(IComparablePath path, IComparablePath targetDirectory)
        {
            var extractorPath = RuntimeInformations.GetExecutingDirectory()
                .Combine("Required", "7zr.exe");
            if (!FileSystemManager.FileExists(extractorPath))
                return false;

            if (!await StartProcessAsync(extractorPath.NormalizedPath, $"e \"{path}\" -o\"{targetDirectory}\" -aoa"))
            {
                Logger.LogDebug($"Fehler beim Entpacken der Datei '{{path}}' nach '{{targetDirectory}}'", path, targetDirectory);
                return false;
            }
            return true;
        }

        public void SetCompression(CompressionLevel level, CompressionMethod method, int? wordSize)
        {
            // The level's numeric value becomes -mx, and any level above zero adds an 8 MB
            // dictionary, so a level of 9 gives "-mx=9 -md=8m" after the method switch. Level 0
            // leaves only a trailing space.
            CompressionParameter = $"-m0={method} -mx={(long)level} {(level > 0 ? "-md=8m" : "")}";
            if (wordSize.HasValue)
            {
                // The word size is passed to 7-Zip as its fast-bytes switch.
                CompressionParameter += $" -mfb={wordSize}";
            }
            Logger.LogDebug($"Setze Komprimierung '{{param}}'", CompressionParameter);
        }

        public async Task<bool> CompressFile(IComparablePath sourceFileName, IComparablePath targetFileName, string innerArchiveFileName)
        {
            // Here the tool is expected directly in the executing directory, not under Required.
            IComparablePath extractorPath =
                RuntimeInformations.GetExecutingDirectory().Combine("7zr.exe");
            if (!SystemManager.DoesPathExist(extractorPath))
                return false;

            var startTime = DateTime.Now;
            if (!await StartProcessAsync(extractorPath.NormalizedPath, $"a \"{targetFileName}\" \"{sourceFileName}\" {CompressionParameter}"))
            {
                return false;
            }
            // Only minutes and seconds of the elapsed time are shown, so 75 seconds prints 01:15.
            Logger.LogInformation("    - Kompressionsdauer: " + new DateTime((DateTime.Now - startTime).Ticks).ToString("mm:ss"));

            // rn renames the entry stored under the source file's name inside the archive to
            // innerArchiveFileName.
            if (!await StartProcessAsync(extractorPath.NormalizedPath, $"rn \"{targetFileName}\" \"{sourceFileName?.GetFileName()}\" {innerArchiveFileName}"))
            {
                return false;
            }
            return true;
        }

        public async Task<bool> CreateSelfExtractingArchive(IComparablePath sourceDirectory, string targetFileName, Version version, Branding branding)
        {
            var startTime = DateTime.Now;
            // Runs with sourceDirectory as working directory, so Setup.7z is created there holding
            // everything in that directory, stored uncompressed (-mx=0).
            if (!await StartProcessAsync(sourceDirectory.Combine("Required", "7zr.exe").NormalizedPath, "a Setup.7z * -mx=0", sourceDirectory))
            {
                return false;
            }
            Logger.LogInformation("      - Kompressionsdauer: " + new DateTime((DateTime.Now - startTime).Ticks).ToString("mm:ss"));

            var builder = RuntimeInformations.GetExecutingDirectory();

            try
            {
                var companyName = branding.CompanyName ?? "IxveNor";
                Logger.LogInformation("      - Setze Datei bzw. Produktversion: '{version}'", version);
                Logger.LogInformation("      - Setze Firmnename: '{companyName}'", companyName);

                var r = new PortableExecutable(builder.Combine("7zIxveNor.sfx").NormalizedPath);
                var assemblyVersionInfoWithoutRevision = new Version(version.Major, version.Minor, version.Build, 0);
                r.SetVersionInfo(v => v
                    .SetAttribute(VersionAttributeName.CompanyName, companyName + " Software")
                    .SetAttribute(VersionAttributeName.FileDescription, companyName + " Setup")
                    .SetAttribute(VersionAttributeName.ProductName, companyName+" Setup")
                    .SetAttribute(VersionAttributeName.LegalCopyright, $"Copyright (c) {DateTime.Now.Year} {companyName} Software")
                    .SetFileVersion(assemblyVersionInfoWithoutRevision)
                    .SetProductVersion(version.Revision == -1 ? assemblyVersionInfoWithoutRevision : version));
            }
            catch (Exception e)
            {
                // The failure is only logged; the method goes on and the stub is still used with
                // whatever version data it already had.
                Logger.LogError(e, "Fehler beim setzen der Version '{version}' Datei bzw. Produktversion in der Setup Exe Datei '{path}'", version, builder.Combine("7zIxveNor.sfx"));
            }

            // copy /b joins the files byte for byte in this order: stub, then Setup.config, then
            // Setup.7z, the layout a 7-Zip SFX stub reads at startup. Setup.7z resolves against
            // sourceDirectory, the working directory.
            if (!await StartProcessAsync("C:\\Windows\\System32\\CMD.exe",
                $"/c copy /b \"{builder.Combine("7zIxveNor.sfx")}\" + \"{builder.Combine("Setup.config")}\" + Setup.7z \"{targetFileName}\"",
                sourceDirectory))
            {
                return false;
            }
            return true;
        }

        private async Task<bool> StartProcessAsync(string filename, string arguments, IComparablePath? workingDirectory = default)
        {
            // The blocking wait for exit runs on a pool thread so the awaiting caller is not held.
            var success = await Task.Run(() =>
            {
                try
                {
                    var startInfo = new ProcessStartInfo
                    {
                        FileName = filename,
                        Verb = "runas",
                        CreateNoWindow = true,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = false,
                        Arguments = arguments,
                        UseShellExecute = false,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };
                    if (workingDirectory != null)
                    {
                        startInfo.WorkingDirectory = workingDirectory.NormalizedPath;
                    }
                    // Both streams are redirected and read asynchronously; only stderr lines are
                    // logged, while stdout is drained and discarded.
                    startInfo.RedirectStandardError = true;
                    startInfo.RedirectStandardOutput = true;
                    var process = new Process
                    {
                        StartInfo = startInfo,
                    };

                    process.ErrorDataReceived += (sender, output) =>
                    {
                        if (!string.IsNullOrEmpty(output?.Data))
                        {
                            Logger.LogInformation(output?.Data);
                        }
                    };
                    process.Start();
                    process.BeginErrorReadLine();
                    process.BeginOutputReadLine();
                    process.WaitForExit();
                    var exitCode = process.ExitCode;
                    process.Close();
                    return exitCode == 0;
                }
                catch (Exception e)
                {
                    // Covers failures such as a missing executable; the error is logged and the
                    // step counts as failed.
                    Logger.LogError(e, $"Fehler beim Starten einer Datei '{{filename}}'", filename);
                    return false;
                }
            });
            // Every call site treats a false result as a failed step; this method returns false
            // when the process cannot be started or exits with a non-zero code.
            return success;
        }
    }
}
