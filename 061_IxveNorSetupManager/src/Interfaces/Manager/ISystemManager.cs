/*
 * Groups file and directory, stream, drive space, environment variable, file version, process, WMI
 * query and Windows service operations behind one interface. Most paths arrive as IComparablePath,
 * though GetFilesFromDirectory and GetSystemDrive take plain strings. Synchronous and
 * Task-returning members sit side by side, and the awaited ones cover stream reading, file writing
 * and process start.
 */
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    /// <summary>
    /// Provides system relevant operations.
    /// </summary>
    public interface ISystemManager
    {
        bool DoesPathExist(IComparablePath path, bool isFileWithoutExtension = false);
        void CreateDirectory(IComparablePath path);
        DateTime GetFileCreationDate(IComparablePath path);
        long GetFileSize(IComparablePath path);
        void DeleteFile(IComparablePath path);
        /// <summary>
        /// When recursive is omitted it is false.
        /// </summary>
        void DeleteDirectory(IComparablePath path, bool recursive = false);
        bool CopyFile(IComparablePath sourceFile, IComparablePath destinationFile, bool shouldOverwrite);
        /// <summary>
        /// The returned FileStream is IDisposable and belongs to the caller, which must dispose it;
        /// OpenFileToRead and CreateFileStream return streams on the same terms.
        /// </summary>
        FileStream CreateFile(IComparablePath path);
        FileStream OpenFileToRead(IComparablePath path);
        string[] GetFilesFromDirectory(string path, string searchPattern, SearchOption searchOption);
        string GetDirectoryRoot(IComparablePath path);
        string ReadAllTextFromFile(IComparablePath path);
        void WriteAllTextToFile(IComparablePath path, string content);
        DriveInfo GetSystemDrive(string root);
        /// <summary>
        /// Takes a DriveInfo such as the one GetSystemDrive returns, so a root string from
        /// GetDirectoryRoot can be turned into a drive and then a free-space figure.
        /// </summary>
        long GetDriveAvailableFreeSpace(DriveInfo drive);
        FileStream CreateFileStream(IComparablePath path, FileMode mode, FileAccess acccess, FileShare share);
        /// <summary>
        /// The stream is supplied by the caller, for example one from OpenFileToRead, and remains
        /// the caller's to dispose.
        /// </summary>
        Task<string> ReadFileContentAsync(Stream stream);
        Task WriteFileContentAsync(IComparablePath path, FileMode mode, string content);
        Task WriteFileContentAsync(IComparablePath path, FileMode mode, Stream stream);
        string GetEnvironmentVariable(string variableName);
        void SetEnvironmentVariable(string key, string value);
        /// <summary>
        /// Keys and values come back typed as object, so callers must cast them to strings.
        /// </summary>
        Dictionary<object, object> GetEnvironmentVariables();
        FileVersionInfo GetVersionInfo(IComparablePath path);
        string GetFileVersionInfoProductVersion(IComparablePath path);
        byte[] CopyStreamToByteArray(Stream stream);
        /// <summary>
        /// StreamReader is disposable and owned by the caller.
        /// </summary>
        StreamReader CreateStreamReaderFromFile(IComparablePath path);
        IEnumerable<WindowsProcess> GetProcessesByName(string processName);
        string GetExecutionPath(WindowsProcess process);
        WindowsProcess GetParentProcess(int processId);
        OsVersion GetOsVersion();
        Task<int> StartProcess(string fileName, string arguments);
        /// <summary>
        /// Both scope and query are plain strings passed through for a System.Management query, and
        /// the returned collection is disposable.
        /// </summary>
        ManagementObjectCollection GetManagementObjects(string scope, string query);
        void ExecuteWindowsServiceAction(string serviceName, string aktion);
        /// <summary>
        /// This overload works like the one above and also hands back a ServiceControllerStatus
        /// through oldState.
        /// </summary>
        void ExecuteWindowsServiceAction(string serviceName, string aktion, out ServiceControllerStatus oldState);
        /// <summary>
        /// These three lookups all start from a service executable's path and yield its service
        /// name, process id or URL.
        /// </summary>
        string GetServiceNameFromExePath(IComparablePath serviceExePath);
        int GetServiceProcessIdFromExePath(IComparablePath serviceExePath);
        string GetServiceUrlFromExePath(IComparablePath serviceExePath);
    }
}
