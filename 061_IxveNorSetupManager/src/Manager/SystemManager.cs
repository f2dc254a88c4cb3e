/*
 * Thin wrappers for file system, stream, environment, drive, process, WMI and Windows service
 * calls behind ISystemManager. Most members take an IComparablePath and pass its NormalizedPath
 * straight to System.IO. Service lookups by executable all go through GetService, which queries
 * every Win32_Service and takes the first one whose command line contains the path. The service
 * name, process id and URL are read from that one object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Manager.Installation;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.Manager
{
    /// <summary>
    /// Thin calls of the framework for files, streams, environment, drives, processes, WMI and
    /// Windows services. Errors are not caught here; the calling managers handle them.
    /// </summary>
    public class SystemManager : ISystemManager
    {
        /// <summary>
        /// A null path or an empty normalized path gives false without touching the disk.
        /// </summary>
        public bool DoesPathExist(IComparablePath path, bool isFileWithoutExtension = false)
        {
            var fullPath = path?.NormalizedPath;
            if (string.IsNullOrEmpty(fullPath))
            {
                return false;
            }

            if (File.Exists(fullPath) || Directory.Exists(fullPath))
            {
                return true;
            }

            if (!isFileWithoutExtension)
            {
                return false;
            }

            // For example, C:\App\setup with isFileWithoutExtension checks whether C:\App exists
            // and holds any file matching "setup.*", such as setup.exe or setup.ini.
            var directory = path.GetDirectoryName().NormalizedPath;
            return Directory.Exists(directory) && Directory.GetFiles(directory, path.GetFileName().NormalizedPath + ".*").Any();
        }

        public void CreateDirectory(IComparablePath path) => Directory.CreateDirectory(path.NormalizedPath);

        public DateTime GetFileCreationDate(IComparablePath path) => File.GetCreationTime(path.NormalizedPath);

        public long GetFileSize(IComparablePath path) => new FileInfo(path.NormalizedPath).Length;

        public void DeleteFile(IComparablePath path) => File.Delete(path.NormalizedPath);

        public void DeleteDirectory(IComparablePath path, bool recursive = false) => Directory.Delete(path.NormalizedPath, recursive);

        public bool CopyFile(IComparablePath sourceFile, IComparablePath destinationFile, bool shouldOverwrite)
        {
            // Returns true whenever the copy succeeds; a failure throws instead of returning
            // false.
            File.Copy(sourceFile.NormalizedPath, destinationFile.NormalizedPath, shouldOverwrite);
            return true;
        }

        /// <summary>
        /// File.Create truncates a file that already exists.
        /// </summary>
        public FileStream CreateFile(IComparablePath path) => File.Create(path.NormalizedPath);

        public FileStream OpenFileToRead(IComparablePath path) => File.OpenRead(path.NormalizedPath);

        public string[] GetFilesFromDirectory(string path, string searchPattern, SearchOption searchOption) => Directory.GetFiles(path, searchPattern, searchOption);

        public string GetDirectoryRoot(IComparablePath path) => Directory.GetDirectoryRoot(path.NormalizedPath);

        public string ReadAllTextFromFile(IComparablePath path) => File.ReadAllText(path.NormalizedPath);

        public void WriteAllTextToFile(IComparablePath path, string content) => File.WriteAllText(path.NormalizedPath, content);

        /// <summary>
        /// The drive whose root is the given root, or null when there is none (e.g. a share).
        /// </summary>
        public DriveInfo GetSystemDrive(string root)
        {
            // DriveInfo.Name has a trailing backslash, such as "C:\", so root must have one too.
            // GetDirectoryRoot gives that form, while "C:" matches nothing.
            return DriveInfo.GetDrives().FirstOrDefault(x => string.Equals(x.Name, root, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// AvailableFreeSpace counts the current user's disk quota, unlike TotalFreeSpace.
        /// </summary>
        public long GetDriveAvailableFreeSpace(DriveInfo drive) => drive.AvailableFreeSpace;

        public FileStream CreateFileStream(IComparablePath path, FileMode mode, FileAccess acccess, FileShare share)
        {
            return new FileStream(path.NormalizedPath, mode, acccess, share);
        }

        public async Task<string> ReadFileContentAsync(Stream stream)
        {
            // The reader leaves the stream open; the caller closes it.
            using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8, true, 4096, true))
            {
                // UTF-8 is the fallback, and the true flag lets a byte order mark switch the
                // encoding, for example to UTF-16.
                return await reader.ReadToEndAsync();
            }
        }

        public async Task WriteFileContentAsync(IComparablePath path, FileMode mode, string content)
        {
            // Modes such as Open or OpenOrCreate do not truncate, so shorter content leaves the
            // end of the old file in place. Create and Truncate empty it first. The StreamWriter
            // writes UTF-8 without a byte order mark.
            using (var stream = new FileStream(path.NormalizedPath, mode, FileAccess.Write))
            using (var writer = new StreamWriter(stream))
            {
                await writer.WriteAsync(content);
            }
        }

        public async Task WriteFileContentAsync(IComparablePath path, FileMode mode, Stream stream)
        {
            using (var fileStream = new FileStream(path.NormalizedPath, mode, FileAccess.Write))
            {
                // Copies from the source stream's current position to its end.
                await stream.CopyToAsync(fileStream);
            }
        }

        public string GetEnvironmentVariable(string variableName) => Environment.GetEnvironmentVariable(variableName);

        public void SetEnvironmentVariable(string key, string value) => Environment.SetEnvironmentVariable(key, value);

        public Dictionary<object, object> GetEnvironmentVariables()
        {
            // Keys and values are the variable names and values as strings, boxed as object.
            return Environment.GetEnvironmentVariables().Cast<DictionaryEntry>().ToDictionary(x => x.Key, x => x.Value);
        }

        public FileVersionInfo GetVersionInfo(IComparablePath path) => FileVersionInfo.GetVersionInfo(path.NormalizedPath);

        /// <summary>
        /// ProductVersion is null when the file has no version resource.
        /// </summary>
        public string GetFileVersionInfoProductVersion(IComparablePath path) => GetVersionInfo(path).ProductVersion;

        public byte[] CopyStreamToByteArray(Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                // Copies from the stream's current position, so a stream already read to its end
                // gives an empty array.
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        public StreamReader CreateStreamReaderFromFile(IComparablePath path) => new StreamReader(path.NormalizedPath);

        public IEnumerable<WindowsProcess> GetProcessesByName(string processName)
        {
            // Process names are given without ".exe". ToList fixes the snapshot, so each Process
            // is wrapped only once.
            return Process.GetProcessesByName(processName).Select(ToWindowsProcess).ToList();
        }

        public string GetExecutionPath(WindowsProcess process)
        {
            // Without a kept Process it is looked up by id, which throws if the process has
            // exited. MainModule can also throw when access to the process is denied.
            var actualProcess = process.ActualProcess ?? Process.GetProcessById(process.ProcessId);
            return actualProcess.MainModule?.FileName;
        }

        public WindowsProcess GetParentProcess(int processId)
        {
            var parent = ParentProcess.GetParentProcess(processId);
            return parent == null ? null : ToWindowsProcess(parent);
        }

        public OsVersion GetOsVersion()
        {
            var version = Environment.OSVersion.Version;
            return new OsVersion { Major = version.Major, Minor = version.Minor, Build = version.Build };
        }

        /// <summary>
        /// Starts the program, waits for its end and returns its exit code.
        /// </summary>
        public async Task<int> StartProcess(string fileName, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false }))
            {
                // The blocking WaitForExit runs on a thread-pool thread, so the awaiting caller's
                // thread stays free.
                await Task.Run(() => process.WaitForExit());
                return process.ExitCode;
            }
        }

        /// <summary>
        /// scope is a WMI namespace path such as \\.\root\cimv2, and query is a WQL text.
        /// </summary>
        public ManagementObjectCollection GetManagementObjects(string scope, string query)
        {
            using (var searcher = new ManagementObjectSearcher(new ManagementScope(scope), new ObjectQuery(query)))
            {
                return searcher.Get();
            }
        }

        public void ExecuteWindowsServiceAction(string serviceName, string aktion)
        {
            ExecuteWindowsServiceAction(serviceName, aktion, out _);
        }

        /// <summary>
        /// "Start" and "Stop" wait until the service has reached the state; a service already in
        /// it or on its way there is left alone. Other actions do nothing.
        /// </summary>
        public void ExecuteWindowsServiceAction(string serviceName, string aktion, out ServiceControllerStatus oldState)
        {
            using (var service = new ServiceController(serviceName))
            {
                // The state is read before any action, so a caller can later bring the service
                // back to it.
                oldState = service.Status;
                switch (aktion)
                {
                    case "Start":
                        if (oldState == ServiceControllerStatus.Running || oldState == ServiceControllerStatus.StartPending)
                        {
                            return;
                        }

                        service.Start();
                        // WaitForStatus without a timeout waits as long as the service takes and
                        // can block indefinitely.
                        service.WaitForStatus(ServiceControllerStatus.Running);
                        break;
                    case "Stop":
                        if (oldState == ServiceControllerStatus.Stopped || oldState == ServiceControllerStatus.StopPending)
                        {
                            return;
                        }

                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped);
                        break;
                }
            }
        }

        /// <summary>
        /// Gives null when no service runs the executable.
        /// </summary>
        public string GetServiceNameFromExePath(IComparablePath serviceExePath)
        {
            return GetService(serviceExePath)?["Name"]?.ToString();
        }

        public int GetServiceProcessIdFromExePath(IComparablePath serviceExePath)
        {
            // Gives 0 when no service matches; WMI also reports 0 for a stopped service.
            return Convert.ToInt32(GetService(serviceExePath)?["ProcessId"] ?? 0);
        }

        /// <summary>
        /// The first http(s) address on the service's command line; empty when it names none.
        /// </summary>
        public string GetServiceUrlFromExePath(IComparablePath serviceExePath)
        {
            var commandLine = GetService(serviceExePath)?["PathName"]?.ToString() ?? string.Empty;
            return Regex.Match(commandLine, @"https?://[^\s""]+").Value;
        }

        /// <summary>
        /// The Windows service (Win32_Service) whose command line starts the given executable.
        /// </summary>
        private ManagementBaseObject GetService(IComparablePath serviceExePath)
        {
            // Every call queries all services again; nothing is cached.
            foreach (ManagementBaseObject service in GetManagementObjects(@"\\.\root\cimv2", "SELECT Name, ProcessId, PathName FROM Win32_Service"))
            {
                var commandLine = service["PathName"]?.ToString();
                // The match is a case-insensitive substring test. A path that is part of another
                // service's command line also matches, and the first service in WMI's order wins.
                if (!string.IsNullOrEmpty(commandLine) && commandLine.IndexOf(serviceExePath.NormalizedPath, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return service;
                }
            }

            return null;
        }

        private static WindowsProcess ToWindowsProcess(Process process)
        {
            // Keeps the Process so GetExecutionPath does not have to look it up again by id.
            return new WindowsProcess { ProcessId = process.Id, ProcessName = process.ProcessName, ActualProcess = process };
        }
    }
}
