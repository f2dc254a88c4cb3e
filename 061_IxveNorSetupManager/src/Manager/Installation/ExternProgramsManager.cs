/*
 * Runs the external programs and tools that the setup depends on and checks passwords against the
 * Windows password policy. Installers for bundled or downloaded products flow from
 * InstallExternProgram or InstallDownloadedFile through the product overload of InstallFile, which
 * handles the SQL Server case, into the path overload, which starts an exe or msi through
 * SystemManager and maps the exit code to a result. GetOpenProcessesInFolder and
 * GetBlockingProcess run handle.exe and parse its output, and TryKillProcess ends a process found
 * that way. Password checks go through TestPasswordAgainstPasswordPolicy, which fills a native
 * structure, calls Netapi32 and frees every unmanaged block in finally. Helper tools and packages
 * are looked up under the Required and Data folders of the executing directory, and the SQL
 * instance name is written back into the shared installation options.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Manager.Models.Runtime.Installer;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.XML;
using IxveNor.Translation.Text;

namespace IxveNor.Setup.Manager.Manager.Installation
{
    /// <summary>
    /// Keeps no state of its own beyond the injected services. Every method resolves its files
    /// relative to RuntimeInformations.GetExecutingDirectory, so handle.exe, DBChecker.exe and the
    /// packages must be placed there before these methods are called.
    /// </summary>
    public class ExternProgramsManager : IExternProgramsManager
    {
        #region private Properties

        /// <summary>
        /// The constructor stores these services without any null checks, so each one must be
        /// supplied before a method that uses it is called.
        /// </summary>
        private ILogger Logger { get; }
        private IRuntimeInformations RuntimeInformations { get; }
        private IRuntimeVariablesManager RuntimeVariablesManager { get; }
        private IRuntimeConfiguration RuntimeConfiguration { get; }
        private IRegistryManager RegistryManager { get; }
        private IFileSystemManager FileSystemManager { get; }
        private ICompressManager CompressManager { get; }
        private IUserProtocollLogger UserProtocollLogger { get; }
        private ISqlServerManager SQLServerManager { get; }
        private ISystemManager SystemManager { get; }

        /// <summary>
        /// This is the kill timeout used by TryKillProcess. Together with DefaultWaitingTime it
        /// allows about a hundred polls of 100 ms before the kill is given up.
        /// </summary>
        private TimeSpan DefaultTimeOut => TimeSpan.FromSeconds(10);
        /// <summary>
        /// This is the poll interval TryKillProcess waits between checks of HasExited.
        /// </summary>
        private TimeSpan DefaultWaitingTime => TimeSpan.FromMilliseconds(100);

        #endregion private Properties

        #region ctor

        /// <summary>
        /// The constructor only stores the services. Nothing is started or read until a method is
        /// called.
        /// </summary>
        public ExternProgramsManager(
            ILogger logger,
            IRuntimeInformations runtimeInformations,
            IRuntimeVariablesManager runtimeVariablesManager,
            IRuntimeConfiguration runtimeConfiguration,
            IRegistryManager registryManager,
            IFileSystemManager fileSystemManager,
            ICompressManager compressManager,
            IUserProtocollLogger userProtocollLogger,
            ISqlServerManager sqlServerManager,
            ISystemManager systemManager)
        {
            Logger = logger;
            RuntimeInformations = runtimeInformations;
            RuntimeVariablesManager = runtimeVariablesManager;
            RuntimeConfiguration = runtimeConfiguration;
            RegistryManager = registryManager;
            FileSystemManager = fileSystemManager;
            CompressManager = compressManager;
            UserProtocollLogger = userProtocollLogger;
            SQLServerManager = sqlServerManager;
            SystemManager = systemManager;
        }

        #endregion ctor

        /// <inheritdoc />
        public async Task<bool> StartDbCheckerAsync()
        {
            Logger.LogDebug("Starte DB-Checker");
            IComparablePath path = new ComparablePath().Combine(RuntimeInformations.GetExecutingDirectory().ToString(), "Required", "DBChecker.exe");

            // A missing checker is the only case that returns false, because StartProcessAsync
            // reports true in every path once it is called.
            if (!FileSystemManager.PathExists(path))
            {
                return false;
            }

            // Setting WorkingDirectory makes StartProcessAsync turn shell execution off, so the
            // checker is started directly instead of through the shell.
            ProcessStartInfo psi = new(path?.NormalizedPath)
            {
                WorkingDirectory = RuntimeInformations.GetExecutingDirectory().NormalizedPath
            };

            return await StartProcessAsync(psi);
        }

        /// <inheritdoc />
        [HandleProcessCorruptedStateExceptions]
        public async Task<bool> StartProcessAsync(ProcessStartInfo processStartInfo)
        {
            // The blocking Start and WaitForExit run on a pool thread, so the caller's thread is
            // not held while the process runs.
            await Task.Run(() =>
            {
                try
                {
                    Logger.LogDebug("Starte Prozess mit Pfad: {name}", processStartInfo.FileName);

                    // psi refers to the caller's object, not a copy, so the settings below change
                    // the ProcessStartInfo that was passed in.
                    ProcessStartInfo psi = processStartInfo;
                    // Shell execution, and with it the runas verb, is used only when no working
                    // directory is given. When one is set, the process starts directly and the
                    // verb has no effect.
                    psi.UseShellExecute = string.IsNullOrEmpty(processStartInfo.WorkingDirectory);
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    psi.CreateNoWindow = true;
                    psi.Verb = "runas";

                    Process process = new()
                    {
                        StartInfo = psi,
                    };
                    process.Start();
                    // The wait has no time limit. The exit code is only logged and does not affect
                    // the returned value.
                    process.WaitForExit();
                    int exitCode = process.ExitCode;

                    process.Close();
                    Logger.LogDebug("ExitCode: {exitCode}", exitCode);
                }
                catch (Exception ex)
                {
                    // Any failure, from the start or from the wait, is logged and swallowed here.
                    Logger.LogError(ex, "Fehler beim Starten einer Datei '{name}'", processStartInfo.FileName);
                }
            });

            // The result is true in every path, including after a logged failure.
            return true;
        }

        /// <inheritdoc />
        public void OpenFile(IComparablePath file)
        {
            // A missing file only produces a warning, and nothing is started.
            if (!FileSystemManager.FileExists(file))
            {
                Logger.LogWarning("Die Datei '{file}' die geöffnet werden sollte, ist nicht vorhanden", file);
                return;
            }

            Logger.LogDebug("Öffne Datei extern: {file}", file);

            // The file is started with a ProcessStartInfo that carries only its path. The method
            // neither waits for nor keeps the process.
            Process.Start(new ProcessStartInfo(file.NormalizedPath));
        }

        /// <inheritdoc />
        public async Task<bool> SqlPasswordMetRequirments(string password)
        {
            Logger.LogDebug("Prüfe ob SQL Passwort die Systemrichtlinien erfüllt");

            // The plain string is passed without a SecureString. A null or empty password leaves
            // ClearPassword at zero in the native input.
            NET_API_STATUS status = TestPasswordAgainstPasswordPolicy(password, null);
            Logger.LogDebug("Ergebnis: {status}", status);
            // Task.Yield only makes the method asynchronous. The policy check has already run
            // synchronously above.
            await Task.Yield();

            // Only the four password-quality codes handled in PasswordStateMetPasswordPolicy make
            // this false.
            bool metPasswordPolicy = PasswordStateMetPasswordPolicy(status);

            if (!metPasswordPolicy)
            {
                Logger.LogError("Passwort erfüllt die Systemrichtlinien nicht");
            }

            return metPasswordPolicy;
        }

        /// <inheritdoc />
        public NET_API_STATUS ValidatePassword(SecureString password)
        {
            Logger.LogDebug("Prüfe ob SQL Passwort gültig ist");

            // The raw status is returned without mapping, so callers decide through
            // MetPasswordPolicy whether it counts as a pass.
            NET_API_STATUS status = TestPasswordAgainstPasswordPolicy(null, password);
            Logger.LogDebug("Ergebnis: {result}", status);

            return status;
        }

        /// <inheritdoc />
        public async Task<bool> MetPasswordPolicy(NET_API_STATUS status)
        {
            await Task.Yield();
            Logger.LogDebug("Prüfe ob Status '{status}' die gültig ist.", status);

            // This applies the same mapping as SqlPasswordMetRequirments, so a status returned by
            // ValidatePassword is judged the same way.
            bool result = PasswordStateMetPasswordPolicy(status);
            Logger.LogDebug("Ergebnis: {result}", result);

            return result;
        }

        /// <inheritdoc />
        [HandleProcessCorruptedStateExceptions]
        public async Task<List<WindowsProcess>> GetOpenProcessesInFolder(params IComparablePath[] runningInFolders)
        {
            // The output handler below fills this list. If an exception occurs, whatever was found
            // up to that point is still returned.
            List<WindowsProcess> processes = new();

            try
            {
                // The pattern parses one handle.exe line. Group 1 is the text before pid:, group 2
                // the numeric id and group 3 the handle type. Group 6, the remainder after the
                // backslash-containing part, is the text used below as the path of the open
                // handle.
                Regex regEx = new("^(.*)\\s*pid: ([0-9]*)\\s*type: ([^ ]*)\\s*([^ ]{1}.*\\\\.*[ ]{1})\\s*(.*?)(.*)\\s*");
                // handle.exe is expected in the Required folder. If it is absent, the method
                // returns an empty list instead of throwing.
                IComparablePath? handlePath = new ComparablePath().Combine(RuntimeInformations.GetExecutingDirectory().ToString(), "Required", "handle.exe");

                Logger.LogInformation($"Suche offene Prozesse über '{handlePath}'", handlePath);

                if (!FileSystemManager.FileExists(handlePath))
                {
                    Logger.LogError("Handle.exe nicht gefunden. Offene Prozesse können nicht ermittelt werden");
                    return new List<WindowsProcess>();
                }

                // Each folder gets one handle.exe run. The list and its duplicate check span all
                // folders, so a process that holds files in two folders is listed once.
                foreach (IComparablePath folderPath in runningInFolders)
                {
                    // /accepteula suppresses the interactive licence prompt, which would otherwise
                    // stall the hidden run. -u adds the owning user, and -nobanner removes the
                    // header lines, leaving one line per open handle for the regex.
                    ProcessStartInfo psi = new()
                    {
                        FileName = handlePath?.NormalizedPath,
                        Arguments = $"\"{folderPath}\" /accepteula -u -nobanner",
                        Verb = "runas",
                        CreateNoWindow = true,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        UseShellExecute = false,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };

                    Process handleProcess = new()
                    {
                        StartInfo = psi
                    };

                    // The handler runs for each output line on a pool thread. A line is kept only
                    // if it matches, its path starts with the searched folder, its id is positive,
                    // and no entry with that id exists yet.
                    handleProcess.OutputDataReceived += (sender, output) =>
                    {
                        if (!string.IsNullOrWhiteSpace(output?.Data) && regEx.IsMatch(output.Data))
                        {
                            MatchCollection? matches = regEx.Matches(output.Data);

                            int processId = 0;
                            string? processName = matches[0].Groups[1].Value;
                            // If parsing fails, processId stays 0, and the check below then
                            // rejects the line.
                            int.TryParse(matches[0].Groups[2].Value, out processId);
                            ComparablePath? foundProcessPath = new(matches[0].Groups[6].Value);

                            if (!foundProcessPath.IsEmptyOrWhitespace() && foundProcessPath.StartsWith(folderPath) && processId > 0 && !processes.Any(p => p.ProcessId == processId))
                            {
                                // This flag becomes true only when the parent's main module name
                                // contains svchost, compared in lower case. Any error while
                                // looking up the parent, such as denied access to its modules,
                                // leaves it false without stopping the scan.
                                bool hasParentProcess = false;
                                try
                                {
                                    Process? res = ParentProcess.GetParentProcess(processId);
                                    if (res != null)
                                    {
                                        if (res.MainModule?.ModuleName.ToLower().Contains("svchost") ?? false)
                                        {
                                            hasParentProcess = true;
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }

                                // Only the id, the trimmed name and the parent flag are stored.
                                // The matched path is used only for the filter above.
                                processes.Add(new()
                                {
                                    ProcessId = processId,
                                    ProcessName = processName?.Trim(),
                                    HasParentProcess = hasParentProcess
                                });
                            }
                        }
                    };

                    handleProcess.Start();
                    // Asynchronous reading must begin after Start. WaitForExit without a timeout
                    // also waits until the redirected output has been drained, so every line has
                    // reached the handler before Close and before the list is returned.
                    handleProcess.BeginOutputReadLine();
                    handleProcess.WaitForExit();
                    handleProcess.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Fehler beim Abrufen laufender IxveNor-Prozesse.");
            }

            await Task.Yield();
            return processes;
        }

        /// <inheritdoc />
        public async Task<bool> InstallExternProgram(ExternProduct product)
        {
            Logger.LogDebug("Installiere externes Programm '{name}'", product.Name);
            // Only the file name of SourcePath is used. The package itself must already be in the
            // Required folder, otherwise the method returns false.
            IComparablePath path = RuntimeInformations.GetExecutingDirectory().Combine("Required", product.SourcePath.GetFileName().NormalizedPath);

            if (!FileSystemManager.PathExists(path))
            {
                return false;
            }

            // Products go through the product overload of InstallFile, which adds the SQL Server
            // handling.
            return await InstallFile(path, product);
        }

        /// <inheritdoc />
        public async Task<bool> InstallExternProgram(ExecutableFile executableFile, IEnumerable<Variable> variables)
        {
            Logger.LogDebug("Installiere externes Programm '{name}'", executableFile.DisplayName);
            // This follows the same lookup as the product overload: only the file name of
            // SourcePath is taken, and the package must be in Required.
            IComparablePath path = RuntimeInformations.GetExecutingDirectory().Combine("Required", executableFile.SourcePath.GetFileName().NormalizedPath);

            if (!FileSystemManager.PathExists(path))
            {
                return false;
            }

            // The setup variables come first, followed by the caller's. RuntimeVariablesManager
            // resolves the placeholders in Parameter against this combined list.
            var setupVarilabes = RuntimeConfiguration.GetSetupVariables();
            string parameter = RuntimeVariablesManager.GetValue(executableFile.Parameter, setupVarilabes.Concat(variables).ToList());

            // This overload skips the SQL Server handling and goes straight to the path overload.
            return await InstallFile(path, parameter);
        }

        /// <inheritdoc />
        [HandleProcessCorruptedStateExceptions]
        public async Task<IComparablePath?> DownloadFile(string url, string identifier)
        {
            // The file is always saved as the identifier plus .exe in the executing directory,
            // whatever the URL points to. For example, the identifier tool gives tool.exe.
            IComparablePath targetFilePath = RuntimeInformations.GetExecutingDirectory().Combine($"{identifier}.exe");
            Logger.LogDebug("Lade Datei '{identifier}' - '{url}' nach '{targetFilePath}' herunter", identifier, url, targetFilePath);

            // An existing file is removed first because the stream below uses FileMode.CreateNew,
            // which throws when the file already exists.
            if (FileSystemManager.FileExists(targetFilePath))
            {
                await FileSystemManager.DeleteFile(targetFilePath);
            }

            try
            {
                using HttpClient client = new();
                // ResponseHeadersRead returns as soon as the headers arrive, so the body is
                // streamed to disk instead of being buffered in memory. The client is created for
                // this call and disposed when it ends.
                var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);

                // A non-success status returns null before any file is created.
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                using (Stream stream = await response.Content.ReadAsStreamAsync())
                using (FileStream fileStream = new(targetFilePath.NormalizedPath, FileMode.CreateNew))
                {
                    // The body is copied in 8 KB chunks. A read of 0 bytes marks the end of the
                    // stream.
                    var buffer = new byte[8192];
                    while (true)
                    {
                        var read = await stream.ReadAsync(buffer, 0, buffer.Length);
                        if (read == 0)
                        {
                            break;
                        }

                        await fileStream.WriteAsync(buffer, 0, read);
                    }

                    return targetFilePath;
                }
            }
            catch (Exception ex)
            {
                // Any network or file error is logged, and the method falls through to return
                // null.
                Logger.LogError(ex, "Fehler beim herunterladen einer Datei von '{url}' nach {targetFilePath}", url, targetFilePath);
            }

            return null;
        }

        /// <inheritdoc />
        public async Task<bool> InstallDownloadedFile(IComparablePath? path, ExternProduct product)
        {
            Logger.LogDebug("Installiere heruntergeladenes Programm '{name}'", product.DisplayName);

            // A null or blank path, as DownloadFile returns on failure, gives false without
            // starting anything.
            if (path == null || path.IsEmptyOrWhitespace())
            {
                return false;
            }

            return await InstallFile(path, product);
        }

        /// <inheritdoc />
        public async Task<IComparablePath> ExtractFileDatabase()
        {
            // The packed file database is expected under Data in the executing directory.
            IComparablePath? path = RuntimeInformations.GetExecutingDirectory().Combine("Data", "FileDatabase.db");
            Logger.LogDebug("Entpacke Dateidatenbank aus Pfad '{path}'", path);

            if (!FileSystemManager.FileExists(path))
            {
                // A missing archive yields an empty path instead of null, so callers must check
                // for emptiness.
                return new ComparablePath();
            }

            IComparablePath? fileDbPath = RuntimeInformations.GetExecutingDirectory().Combine("FilesDatabase");
            // The FilesDatabase folder beside the setup is the unpack target.
            await FileSystemManager.DirectoryCreateAsync(fileDbPath);

            IComparablePath? targetFilePath = fileDbPath.Combine("temp.db");

            // An earlier temp.db is removed before unpacking into the same folder.
            if (FileSystemManager.FileExists(targetFilePath))
            {
                await FileSystemManager.DeleteFile(targetFilePath);
            }

            // A failed decompression is only logged. The temp.db path is returned either way.
            if (!await CompressManager.DecompressFile(path, fileDbPath))
            {
                Logger.LogError("Fehler beim entpacken der Dateidatenbank");
            }

            return targetFilePath;
        }

        /// <inheritdoc />
        public async Task<BlockingProcess?> GetBlockingProcess(IComparablePath path)
        {
            try
            {
                // The output handler fills this list from a pool thread. It is read only after the
                // Task.Run has finished, once handle.exe has exited and its output has been
                // drained.
                List<string> blockingResults = new();

                await Task.Run(() =>
                {
                    try
                    {
                        // The handle.exe arguments match GetOpenProcessesInFolder, but for a
                        // single path and with no check that the tool exists. A missing tool
                        // throws on Start, lands in the inner catch and leaves the list empty.
                        ProcessStartInfo psi = new()
                        {
                            FileName = new ComparablePath().Combine(RuntimeInformations.GetExecutingDirectory().ToString(), "Required", "handle.exe").NormalizedPath,
                            Arguments = $"\"{path}\" /accepteula -u -nobanner",
                            Verb = "runas",
                            CreateNoWindow = true,
                            RedirectStandardInput = true,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            UseShellExecute = false,
                            WindowStyle = ProcessWindowStyle.Hidden
                        };

                        Process handleProcess = new()
                        {
                            StartInfo = psi
                        };

                        handleProcess.OutputDataReceived += (sender, output) =>
                        {
                            if (!string.IsNullOrEmpty(output?.Data))
                            {
                                blockingResults.Add(output?.Data);
                            }
                        };

                        handleProcess.Start();
                        handleProcess.BeginOutputReadLine();
                        handleProcess.WaitForExit();
                        handleProcess.Close();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, $"Fehler beim Ermitteln blockierender Prozesse über handle.exe");
                    }
                });

                // For a line such as foo.exe pid: 1234 type: File, splitting on pid: gives the
                // name foo.exe. The last part, split on type: and trimmed, gives 1234. Lines
                // without an id that parses are skipped.
                foreach (string result in blockingResults)
                {
                    string[] splitted = result.Split(new string[] { "pid:" }, StringSplitOptions.None);
                    string processName = splitted.FirstOrDefault().TrimEnd();

                    if (int.TryParse(splitted.LastOrDefault().Split(new string[] { "type:" }, StringSplitOptions.None).First().Trim(), out int processId))
                    {
                        // The method returns on the first line that yields an id and ignores later
                        // lines. A null result means no line parsed or an error occurred.
                        return new BlockingProcess { ProcessName = processName, ProcessId = processId };
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Schwerwiegender Fehler beim ermitteln der offenen Prozesse für den Pfad '{path}'", path);
            }

            return null;
        }

        /// <inheritdoc />
        [HandleProcessCorruptedStateExceptions]
        public async Task<bool> TryKillProcess(BlockingProcess blockingProcess)
        {
            Logger.LogDebug("Versuche Prozess mit Namen '{name}' zu beenden", blockingProcess.ProcessName);

            Process? process;
            try
            {
                // GetProcessById throws ArgumentException when no process has this id. That case
                // is treated as already ended and reported as success below.
                process = Process.GetProcessById(blockingProcess.ProcessId);
            }
            catch (ArgumentException)
            {
                process = null;
            }

            try
            {
                if (process == null)
                {
                    Logger.LogWarning("Es wurde kein passender Prozess gefunden");
                    return true;
                }

                // Reading MainModule, here and in the log calls below, can throw for processes
                // whose modules are not accessible. Any such exception ends in the catch and
                // returns false.
                Logger.LogDebug("Versuche Kill für Prozess '{name}'", process.MainModule.ModuleName);

                // Kill does not wait for the process to end, so HasExited is polled afterwards.
                process.Kill();

                TimeSpan waiting = TimeSpan.Zero;

                // The loop polls every 100 ms. After the 101st wait the total reaches 10.1 s,
                // which exceeds the 10 s timeout and returns false.
                while (!process.HasExited)
                {
                    await Task.Delay(DefaultWaitingTime);
                    waiting = waiting.Add(DefaultWaitingTime);

                    if (waiting > DefaultTimeOut)
                    {
                        Logger.LogError("Der Prozess '{name}' beendete sich nicht innerhalb von {time} ms", process.MainModule.ModuleName, DefaultWaitingTime.TotalMilliseconds);
                        return false;
                    }
                }

                Logger.LogDebug("Der Prozess '{name}' wurde beendet", process.MainModule.ModuleName);
            }
            catch (Exception ex)
            {
                // GetMainModuleFileName is used because reading MainModule again could throw
                // inside this catch. It is null-safe if process is null.
                Logger.LogError(ex, "Fehler beim beenden des Prozesses '{name}'. Pfad: '{file}' auf '{machine}'", blockingProcess.ProcessName, GetMainModuleFileName(process), process?.MachineName);
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        public void CreateDesktopShortcut(string applicationPath, string workingDirectory, string targetPath, string description, string iconPath, string arguments)
        {
            Logger.LogDebug("Erstelle Desktop-Shortcut nach '{applicationPath}' für '{targetPath}'", applicationPath, targetPath);

            // ShellLink is a COM object. applicationPath becomes the shortcut's target, while
            // targetPath is the location where the shortcut file itself is written.
            IShellLink link = (IShellLink)new ShellLink();

            // setup shortcut information
            link.SetPath(applicationPath);
            link.SetDescription(description);
            link.SetWorkingDirectory(workingDirectory);

            if (!string.IsNullOrEmpty(iconPath))
            {
                // Index 0 selects the first icon in iconPath. Without an icon path, the shell's
                // default for the target applies.
                link.SetIconLocation(iconPath, 0);
            }

            // Arguments are set only when given, so an empty string leaves the shortcut without
            // arguments.
            if (!string.IsNullOrEmpty(arguments))
            {
                link.SetArguments(arguments);
            }

            // save it
            System.Runtime.InteropServices.ComTypes.IPersistFile file = (System.Runtime.InteropServices.ComTypes.IPersistFile)link;
            // Saving through IPersistFile writes the shortcut file. false means the object does
            // not adopt targetPath as its current file.
            file.Save(targetPath, false);
        }

        /// <inheritdoc />
        public async Task<string> CreateRestorePoint(string description)
        {
            // The description must stay inside cmd's double-quoted command and PowerShell's
            // single-quoted string. Quotes, percent signs and line breaks are removed, and single
            // quotes are doubled. For example, it's 50% becomes it''s 50.
            string safeDescription = Regex.Replace(description ?? string.Empty, "[\"%\r\n]", string.Empty).Replace("'", "''");
            var line = "PowerShell.exe -Command \"Checkpoint-Computer -Description '" + safeDescription + "' -RestorePointType \"MODIFY_SETTINGS\"\"";

            Process cmd = new();
            cmd.StartInfo.FileName = "cmd.exe";
            // /K keeps cmd reading commands from the redirected input. Closing that input below
            // ends the session, so WaitForExit can return.
            cmd.StartInfo.Arguments = "/K";
            cmd.StartInfo.RedirectStandardInput = true;
            cmd.StartInfo.RedirectStandardOutput = true;
            cmd.StartInfo.CreateNoWindow = true;
            cmd.StartInfo.UseShellExecute = false;
            // The console output is decoded with code page 437.
            cmd.StartInfo.StandardOutputEncoding = Encoding.GetEncoding(437);

            // Starting cmd and waiting for it happen on a pool thread, so the caller is not
            // blocked.
            await Task.Run(() =>
            {
                cmd.Start();
                cmd.StandardInput.WriteLine(line);
                cmd.StandardInput.Flush();
                cmd.StandardInput.Close();
                cmd.WaitForExit();
            });

            // The output is read only after cmd has exited, so the whole transcript is available
            // at once.
            string result = cmd.StandardOutput.ReadToEnd();

            // Empty lines and lines beginning with the current directory are dropped, which are
            // cmd's prompt and command echo. The remaining lines are joined with \n and returned
            // as the command's messages.
            List<string> lines = Regex.Split(result, "\r\n|\r|\n").Where(x => !string.IsNullOrEmpty(x) && !x.StartsWith(Directory.GetCurrentDirectory())).ToList();

            await Task.Yield();
            return string.Join("\n", lines);
        }

        /// <summary>
        /// This resolves the product's parameter. Only when the product name equals the configured
        /// database settings' name does it fill in the SQL placeholders and run the install under
        /// de-DE, restoring the previous locale afterwards.
        /// </summary>
        private async Task<bool> InstallFile(IComparablePath path, ExternProduct product)
        {
            Logger.LogDebug("{name}: Installiere Datei '{path}'", product.Name, path);

            var setupVariables = RuntimeConfiguration.GetSetupVariables();
            // The setup variables are combined with the product's own variables before the
            // placeholders in Parameter are resolved.
            string parameter = RuntimeVariablesManager.GetValue(product.Parameter, setupVariables.Concat(product.Variables).ToList());

            SqlDatabaseSettings? databaseSettings = RuntimeConfiguration.GetSetupConfiguration().DatabaseSettings;
            bool changedSystemLanguage = false;
            string systemLanguage = string.Empty;

            // Installation des SQL Servers
            if (databaseSettings != null && databaseSettings.Name == product.Name)
            {
                // This branch applies only to the product whose name matches
                // DatabaseSettings.Name. Other products install with the resolved parameter as is.
                Logger.LogDebug("{name}: Setze Datenbank-Configuration", product.Name);

                IInstallationOptions installationOptions = RuntimeConfiguration.GetInstallationOptions();

                string instanceVarName = "$SqlInstanzName$";
                string passwordVarName = "$SqlServerPassword$";

                // The chosen instance name is written into the shared installation options, so
                // later steps read the same name.
                installationOptions.SqlInstanceName = CreateInstanceName(databaseSettings.StandardInstance);
                Logger.LogDebug("{name}: Instanzname -> {instance}", product.Name, installationOptions.SqlInstanceName);

                // Both placeholders are replaced literally after variable resolution. The password
                // is taken from the installation options as entered.
                parameter = parameter.Replace(instanceVarName, installationOptions.SqlInstanceName).Replace(passwordVarName, installationOptions.SqlPassword);
                // The parameter now contains the password, so it is logged only through
                // MaskSqlPassword.
                Logger.LogDebug("{name}: Installationsparameter -> {parameter}", product.Name, MaskSqlPassword(parameter));

                systemLanguage = RegistryManager.GetSystemLocale();
                // The locale is switched only when one was read and it differs from de-DE. An
                // empty reading skips both the switch and the later restore.
                if (!string.IsNullOrEmpty(systemLanguage) && systemLanguage != "de-DE")
                {
                    changedSystemLanguage = true;

                    UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("{0}: Setze Systemsprache auf 'de-DE'", product.Name));
                    // If switching fails, the method returns false before the installer runs, and
                    // no restore is attempted.
                    if (!await ChangeSystemLanguage("de-DE"))
                    {
                        UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("{0}: Fehler beim setzen der Systemsprache auf 'de-DE'", product.Name));
                        return false;
                    }
                }
            }

            bool installResult = await InstallFile(path, parameter);

            // The locale is restored whatever the install result. A failed restore is only
            // protocolled and does not change the returned value.
            if (changedSystemLanguage)
            {
                UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("{0}: Setze Systemsprache zurück auf '{1}'", product.Name, systemLanguage));
                if (!await ChangeSystemLanguage(systemLanguage))
                {
                    UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("{0}: Fehler beim zurücksetzen der Systemsprache auf '{1}'", product.Name, systemLanguage));
                }
            }

            return installResult;
        }

        /// <summary>
        /// This starts the package and turns its exit code into a boolean. A result of 0 after the
        /// mapping below means success.
        /// </summary>
        private async Task<bool> InstallFile(IComparablePath path, string parameter)
        {
            int exitCode = 0;

            // The parameter may contain the SQL password, so it is masked before protocolling.
            UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("Starte Installation von '{0}' mit Parametern: '{1}", path, MaskSqlPassword(parameter)), true);

            // An exe runs directly, and an msi runs through msiexec /i with the quoted path. Any
            // other extension runs nothing and leaves exitCode at 0, so it counts as success.
            switch (path.GetExtension(false))
            {
                case "exe":
                    // A null parameter is passed as an empty string.
                    exitCode = await SystemManager.StartProcess(path.NormalizedPath, string.IsNullOrEmpty(parameter) ? string.Empty : parameter);

                    break;

                case "msi":
                    exitCode = await SystemManager.StartProcess("msiexec.exe", $"/i \"{path}\" {parameter}");

                    break;

                default:
                    UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Datei ist keine 'msi' oder 'exe' Datei und wird darum nicht ausgeführt"));
                    break;
            }

            try
            {
                Logger.LogInformation("ExitCode (decimal): '{exitCode}'", exitCode);

                string exitCodeHex = exitCode.ToString("X");

                // When the hex form has more than four digits, only the digits after the fourth
                // are kept. For example, -2147021886 is 80070BC2, whose tail 0BC2 is 3010. Codes
                // such as 3010 (BC2) are shorter and stay unchanged. Conversion errors are logged
                // and leave the decimal code in place.
                if (exitCodeHex.Length >= 4)
                {
                    exitCode = Convert.ToInt32(exitCodeHex.Substring(4), 16);
                }

                Logger.LogInformation("ExitCode: '{exitCode}'", exitCode);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Fehler beim Umwandeln des decimalen ExitCodes");
            }

            // 3010, 1603 and 1638 are turned into success and set a hint on SQLServerManager. 5100
            // and every other non-zero code make the install fail.
            switch (exitCode)
            {
                // Reboot belegt
                case 3010:
                    UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Hinweis: Das Installierte Produkt hat einen Neustart angefordert."));
                    exitCode = 0;
                    SQLServerManager.SetHasHint();

                    break;

                // Sonstiger schwerwiegender Fehler
                case 1603:
                    UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Hinweis: Schwerwiegender Fehler bei der Installation. Die Installation wird fortgesetzt."));
                    exitCode = 0;
                    SQLServerManager.SetHasHint();

                    break;

                // Neuere Version bereits installiert
                case 1638:
                    UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Hinweis: Eine neuere Version ist bereits installiert. Die Installation wird fortgesetzt."));
                    exitCode = 0;
                    SQLServerManager.SetHasHint();
                    break;

                // Supportproblem
                case 5100:
                    UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Das System erfüllt nicht alle Anforderungen für die Installation. Eventuell müssen noch Systemupdates installiert werden. Bitte Installieren sie das Programm manuell, nachdem der Fehler behoben wurde."));
                    exitCode = 5100;

                    break;

                default:
                    if (exitCode != 0)
                    {
                        UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("Unbehandelter ExitCode: {0}", exitCode));
                    }
                    break;
            }

            return exitCode == 0;
        }

        /// <summary>
        /// Applies a user locale through control.exe intl.cpl with a globalization XML file. The
        /// file is written next to the setup and deleted after use.
        /// </summary>
        private async Task<bool> ChangeSystemLanguage(string culture)
        {
            IComparablePath? configFile = RuntimeInformations.GetExecutingDirectory().Combine("backupLocalConfig.ini");
            IComparablePath? systemFolderPath = FileSystemManager.GetSpecialFolderPath(Environment.SpecialFolder.System);
            IComparablePath? systemControl = systemFolderPath.Combine("control.exe");
            // This argument form lets the regional options applet read its settings from the file
            // given after /f: instead of showing a dialog.
            string systemConfigParameter = $"intl.cpl,, /f:\"{configFile}\"";
            int exitCode = 0;

            // The XML targets the current user and sets the given culture as the current user
            // locale.
            string langContent = @$"<gs:GlobalizationServices xmlns:gs=""urn:longhornGlobalizationUnattend"">
                          <gs:UserList>
                            <gs:User UserID=""Current"" />
                          </gs:UserList>
                          <gs:UserLocale>
                            <gs:Locale Name=""{culture}"" SetAsCurrent=""true"" />
                          </gs:UserLocale>
                        </gs:GlobalizationServices>";
            if (await FileSystemManager.WriteFile(configFile, langContent, FileMode.Create))
            {
                // The config file is deleted after control.exe returns, whatever its exit code.
                exitCode = await SystemManager.StartProcess(systemControl?.NormalizedPath, systemConfigParameter);
                await FileSystemManager.DeleteFile(configFile);
            }
            else
            {
                // If the file cannot be written, the method returns false without starting
                // control.exe.
                Logger.LogError("Das schreiben der Konfiguration '{configFile}' für den Wechsel der Systemsprache ist fehlgeschlagen", configFile);
                return false;
            }

            // Any non-zero exit code from control.exe counts as failure.
            if (exitCode != 0)
            {
                Logger.LogError("Das setzen der Konfiguration für den Wechsel der Systemspracheliefert den ErrorCode: {exitCode}", exitCode);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Picks the next free instance name from the SQL instance names in the registry. With
        /// INST, INST2 and INST5 present in that order, maxNumber ends at 5 and the result is
        /// INST6. With no names present the result is INST, and with only INST present it is INST2.
        /// </summary>
        private string CreateInstanceName(string standardInstance)
        {
            var instanceNames = RegistryManager.GetSqlInstanceNames();
            int maxNumber = 0;

            foreach (string instanceName in instanceNames)
            {
                if (string.IsNullOrWhiteSpace(instanceName))
                {
                    continue;
                }

                // An exact match counts as number 1. Other names are compared upper-cased against
                // standardInstance as given, and their numeric suffix counts.
                if (instanceName == standardInstance)
                {
                    maxNumber = 1;
                }
                else if (instanceName.ToUpper()?.StartsWith(standardInstance) ?? false)
                {
                    if (instanceName.Length > standardInstance.Length)
                    {
                        string? numberAsString = instanceName.Substring(standardInstance.Length);

                        // A suffix that is not a number, such as in INSTX, is ignored.
                        if (!string.IsNullOrWhiteSpace(numberAsString) && int.TryParse(numberAsString, out int number))
                        {
                            if (number > maxNumber)
                            {
                                maxNumber = number;
                            }
                        }
                    }
                }
            }

            maxNumber++;

            // A result of 1 means no matching instance exists yet, so the plain name is used
            // without a number.
            return maxNumber > 1 ? $"{standardInstance}{maxNumber}" : standardInstance;
        }

        private string MaskSqlPassword(string parameter)
        {
            // Every occurrence of the configured SQL password is replaced with asterisks. With no
            // password or an empty parameter, the text is returned unchanged.
            string? sqlPassword = RuntimeConfiguration.GetInstallationOptions()?.SqlPassword;
            return string.IsNullOrEmpty(sqlPassword) || string.IsNullOrEmpty(parameter) ? parameter : parameter.Replace(sqlPassword, "********");
        }

        /// <summary>
        /// Returns null instead of throwing when the main module cannot be read, so it can be
        /// called inside TryKillProcess's catch.
        /// </summary>
        private static string? GetMainModuleFileName(Process? process)
        {
            try
            {
                return process?.MainModule?.FileName;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Prüft auf die Status, die aussagen, dass die Richtlinien eingehalten wurden
        /// </summary>
        private bool PasswordStateMetPasswordPolicy(NET_API_STATUS status)
        {
            switch (status)
            {
                case NET_API_STATUS.NERR_BadPassword:
                case NET_API_STATUS.NERR_PasswordNotComplexEnough:
                case NET_API_STATUS.NERR_PasswordTooLong:
                case NET_API_STATUS.NERR_PasswordTooShort:
                    return false;
                case NET_API_STATUS.NERR_Success:
                    return true;
                // Every other status, including access-denied or invalid-parameter errors from the
                // API, is treated as meeting the policy.
                default:
                    return true;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private NET_API_STATUS TestPasswordAgainstPasswordPolicy(string? password, SecureString? passwordSecure)
        {
            // ClearPassword starts at zero so that FreeVariables can tell whether a BSTR was
            // allocated.
            NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG inputArgs = new NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG { ClearPassword = IntPtr.Zero };
            IntPtr inputPointer = IntPtr.Zero;
            IntPtr outputPointer = IntPtr.Zero;

            try
            {
                // SetPointer takes inputArgs by ref, so the BSTR pointer it stores is visible to
                // FreeVariables in finally.
                SetPointer(password, passwordSecure, ref inputArgs, ref inputPointer);
                NET_API_STATUS result = NetValidatePasswordPolicy(inputPointer, ref outputPointer);

                // When the call itself succeeds, the verdict is read from the output structure.
                // Otherwise the call's own error code is returned.
                return result == NET_API_STATUS.NERR_Success ? GetValidationState(outputPointer) : result;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, "Passwort Validierung konnte nicht durchgeführt werden...");
                // Any exception, for example from resolving the current principal, is logged and
                // reported as NERR_Success, which counts as meeting the policy.
                return NET_API_STATUS.NERR_Success;
            }
            finally
            {
                // This runs on every path, so the output buffer, the password BSTR and the input
                // block are all released.
                FreeVariables(outputPointer, inputPointer, inputArgs);
            }
        }

        /// <summary>
        /// Erhält einen Pointer zum OutputArgs -> Convertiert in ein Status
        /// </summary>
        private static NET_API_STATUS GetValidationState(IntPtr outputPointer)
        {
            // The output pointer is read as a NET_VALIDATE_OUTPUT_ARG, and only its status is
            // used.
            NET_VALIDATE_OUTPUT_ARG request =
                (NET_VALIDATE_OUTPUT_ARG)Marshal.PtrToStructure(outputPointer, typeof(NET_VALIDATE_OUTPUT_ARG))!;

            return request.ValidationStatus;
        }

        /// <summary>
        /// Setzt den Internen Ptr auf einen InputArgument-Ptr
        /// </summary>
        private static void SetPointer(string? password, SecureString? passwordSecure, ref NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG inputArgs, ref IntPtr inputPointer)
        {
            // UserAccountName, the persisted fields and the hash keep their default values. Only
            // PasswordMatched and the password are set.
            inputArgs.PasswordMatched = true;

            if (passwordSecure != null)
            {
                // When both forms are supplied, the SecureString takes precedence over the plain
                // string.
                inputArgs.ClearPassword = Marshal.SecureStringToBSTR(passwordSecure);
            }
            else if (!string.IsNullOrEmpty(password))
            {
                inputArgs.ClearPassword = Marshal.StringToBSTR(password);
            }

            // The struct is copied into a fresh unmanaged block of its marshaled size. fDeleteOld
            // is false because the block holds nothing yet.
            inputPointer = Marshal.AllocHGlobal(Marshal.SizeOf(inputArgs));
            Marshal.StructureToPtr(inputArgs, inputPointer, false);
        }

        /// <summary>
        /// Interne Variablen wieder zurückgeben
        /// </summary>
        private static void FreeVariables(IntPtr outputPointer, IntPtr inputPointer, NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG inputArgs)
        {
            if (outputPointer != IntPtr.Zero)
            {
                // The output buffer is allocated by the API, so it is released with
                // NetValidatePasswordPolicyFree and not through Marshal.
                NetValidatePasswordPolicyFree(ref outputPointer);
            }

            if (inputArgs.ClearPassword != IntPtr.Zero)
            {
                // ZeroFreeBSTR overwrites the password text before freeing the BSTR.
                Marshal.ZeroFreeBSTR(inputArgs.ClearPassword);
            }

            if (inputPointer != IntPtr.Zero)
            {
                // The input block is freed last, after the BSTR it points to.
                Marshal.FreeHGlobal(inputPointer);
            }
        }

        #region PInvoke

        /// <summary>
        /// This releases the output structure that NetValidatePasswordPolicy allocated.
        /// </summary>
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern NET_API_STATUS NetValidatePasswordPolicyFree(ref IntPtr OutputArg);

        /// <summary>
        /// This is the native entry point. The three-argument wrapper below fills ServerName,
        /// Qualifier and ValidationType.
        /// </summary>
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern NET_API_STATUS NetValidatePasswordPolicy([MarshalAs(UnmanagedType.LPWStr)] string ServerName, IntPtr Qualifier, NET_VALIDATE_PASSWORD_TYPE ValidationType, IntPtr InputArg, ref IntPtr OutputArg);

        /// <summary>
        /// Gibt Variablen der <see cref="UserPrincipal.Current"/> nach <see cref="NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG"/>, führt diese Information an <see cref="NetValidatePasswordPolicy"/>
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private static NET_API_STATUS NetValidatePasswordPolicy(IntPtr InputArg, ref IntPtr OutputArg)
        {
            // The call uses the server of the current user's principal context, a zero Qualifier
            // and the password-change validation type.
            return NetValidatePasswordPolicy(UserPrincipal.Current.Context.ConnectedServer, IntPtr.Zero, NET_VALIDATE_PASSWORD_TYPE.NetValidatePasswordChange, InputArg, ref OutputArg);
        }

        /// <summary>
        /// The values run 1, 2 and 3 in declaration order, matching the native validation types.
        /// </summary>
        private enum NET_VALIDATE_PASSWORD_TYPE
        {
            NetValidateAuthentication = 1,
            NetValidatePasswordChange,
            NetValidatePasswordReset
        }

        /// <summary>
        /// These are status codes returned by the API or read from the output structure. The uint
        /// base matches the native status type.
        /// </summary>
        public enum NET_API_STATUS : uint
        {
            NERR_Success = 0,
            NERR_InvalidComputer = 2351,
            ERROR_ACCESS_DENIED = 5,
            ERROR_NOT_ENOUGH_MEMORY = 8,
            ERROR_INVALID_PARAMETER = 87,
            ERROR_INVALID_NAME = 123,
            ERROR_INVALID_LEVEL = 124,
            NERR_BadPassword = 2203,
            NERR_UserNotFound = 2221,
            NERR_AccountLockedOut = 2702,

            // Password Checks
            NERR_PasswordTooRecent = 2246,
            NERR_PasswordHistConflict = 2244,
            NERR_PasswordTooShort = 2245,
            NERR_PasswordTooLong = 2703,
            NERR_PasswordNotComplexEnough = 2704,
            NERR_PasswordFilterError = 2705,
            NERR_PasswordMustChange = 2701,
            NERR_PasswordExpired = 2242,
            ERROR_SESSION_CREDENTIAL_CONFLICT = 1219
        }

        /// <summary>
        /// The fields are marshaled in declaration order and must match the native persisted-fields
        /// layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NET_VALIDATE_PERSISTED_FIELDS
        {
            public uint PresentFields;
            public _FILETIME PasswordLastSet;
            public _FILETIME BadPasswordTime;
            public _FILETIME LockoutTime;
            public uint BadPasswordCount;
            public uint PasswordHistoryLength;
            public IntPtr PasswordHistory;
        }

        /// <summary>
        /// The persisted fields come first and the status after them, as GetValidationState reads
        /// it.
        /// </summary>
        private struct NET_VALIDATE_OUTPUT_ARG
        {
            public NET_VALIDATE_PERSISTED_FIELDS ChangedPersistedFields;
            public NET_API_STATUS ValidationStatus;
        }

        /// <summary>
        /// The field order must match the native change-input structure. PasswordMatched is
        /// marshaled as a single byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG
        {
            public NET_VALIDATE_PERSISTED_FIELDS InputPersistedFields;
            public IntPtr ClearPassword;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string UserAccountName;

            public NET_VALIDATE_PASSWORD_HASH HashedPassword;

            [MarshalAs(UnmanagedType.I1)]
            public bool PasswordMatched;
        }

        /// <summary>
        /// Length and pointer stay zero because no password hash is supplied.
        /// </summary>
        private struct NET_VALIDATE_PASSWORD_HASH
        {
            public uint Length;
            public IntPtr Hash;
        }

        /// <summary>
        /// This is a FILETIME split into its low and high 32-bit halves, embedded by value in the
        /// persisted fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct _FILETIME
        {
            public uint dwLowDateTime;
            public uint dwHighDateTime;
        }

        #endregion PInvoke
    }
}
