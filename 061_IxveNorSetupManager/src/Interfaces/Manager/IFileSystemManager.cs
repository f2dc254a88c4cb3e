using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    /// <summary>
    /// Provides methods to access the filesystem.
    /// </summary>
    public interface IFileSystemManager
    {
        /// <summary>
        /// Opens a file and reads the content
        /// </summary>
        /// <param name="path">the path to the file</param>
        /// <returns>byte array containing file data</returns>
        Task<byte[]> GetFileContent(IComparablePath path);

        /// <summary>
        /// Creates an MD5 hash identifier concatenating the filename and the file content.
        /// </summary>
        /// <param name="content">The content to hash.</param>
        /// <returns>An MD5 hash.</returns>
        string CreateMd5HashIdentifier(byte[] content);

        /// <summary>
        /// Tests if the a directory exists.
        /// </summary>
        /// <param name="path">The path whose existence shall be tested.</param>
        /// <returns><c>true</c> if the directory exists, <c>false</c> otherwise.</returns>
        bool DirectoryExists(IComparablePath path);

        /// <summary>
        /// Tests if the a file exists.
        /// </summary>
        /// <param name="path">The path whose existence shall be tested.</param>
        /// <returns><c>true</c> if the file exists, <c>false</c> otherwise.</returns>
        bool FileExists(IComparablePath path);

        /// <summary>
        /// Checks to see if a path (file or directory) exists on the file system.
        /// </summary>
        bool PathExists(IComparablePath path);

        /// <summary>
        /// Creates the directory when it does not exist; <c>true</c> when it exists afterwards.
        /// </summary>
        bool EnsurePathExists(IComparablePath path);

        /// <summary>
        /// Tests if the a file exists, without blocking the caller.
        /// </summary>
        Task<bool> FileExistsAsync(IComparablePath path);

        /// <summary>
        /// Returns the path for the roaming application data.
        /// </summary>
        /// <param name="installationPath">The installation path.</param>
        IComparablePath GetAppDataPath(IComparablePath installationPath);

        /// <summary>
        /// Provides a filesytem path depending on the environment variable.
        /// </summary>
        IComparablePath GetSpecialFolderPath(Environment.SpecialFolder folder);

        /// <summary>
        /// Gets all files in a directory recursivley. A search pattern can be provided.
        /// </summary>
        /// <param name="path">The path of the fodler to search.</param>
        /// <param name="pattern">The search pattern.</param>
        /// <returns>A list of files.</returns>
        IEnumerable<IComparablePath> GetFilesInDirectory(IComparablePath path, string pattern, SearchOption searchOption = SearchOption.AllDirectories);

        /// <summary>
        /// Returns the version info of a file.
        /// </summary>
        /// <param name="filePath">The path of the file to retrieve the versioninfo from.</param>
        /// <returns>A file version info.</returns>
        FileVersionInfo GetFileVersionInfo(IComparablePath filePath);

        /// <summary>
        /// Gets the product name from file version info.
        /// </summary>
        /// <param name="fileVersionInfo">The file version info.</param>
        /// <returns>The product name.</returns>
        string ProductName(FileVersionInfo fileVersionInfo);

        /// <summary>
        /// Gets the legal copyright from file version info.
        /// </summary>
        /// <param name="fileVersionInfo">The file version info.</param>
        /// <returns>The legal copyright.</returns>
        string LegalCopyright(FileVersionInfo fileVersionInfo);

        /// <summary>
        /// Returns the creation date of a file
        /// </summary>
        /// <param name="executable">the path to the file.</param>
        /// <returns>The creation date of the file.</returns>
        DateTime GetCreationDate(IComparablePath executable);

        /// <summary>
        /// Returns the root of the path.
        /// </summary>
        /// <param name="path">The path to the directory.</param>
        /// <returns>The path of the directory root.</returns>
        IComparablePath DirectoryRoot(IComparablePath path);

        /// <summary>
        /// Creates a directory on the file system
        /// </summary>
        /// <param name="path">The path.</param>
        Task<bool> DirectoryCreateAsync(IComparablePath path);

        /// <summary>
        /// Checks the rights to the fielsystem.
        /// </summary>
        /// <param name="path">The path to the file or directory which shall be checked.</param>
        Task<FileSystemRightsError> CheckRightsAsync(IComparablePath path);

        /// <summary>
        /// Deletes a file on the file system
        /// </summary>
        /// <param name="path">File on the file system that should be removed</param>
        /// <param name="tries">If an exception occurs then the system will try to finish the deletion of the file. This number gives the number of tries the system will do this. If it is null then the num<paramref name="tries"/> will be equal to MAX_TRIES_DELETE_FILE.</param>
        Task<bool> DeleteFile(IComparablePath path, int? tries = default);

        Task<bool> CreateFileAsync(IComparablePath testFile);
        Task<FileSystemRightsError> CheckSpaceAsync(IComparablePath path, long neededSpace);
        Task<long> GetDirectorySize(string updatePath);

        /// <summary>
        /// Return the text content of the file as stream.
        /// If you want to enshure that you can use the stream after completed task, consider copying the content to a memorystream resource in accection.
        /// You need to handle the stream, so dispose it if not used.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="tries">If an exception occurs then the system will try to finish reading the file. This number gives the number of tries the system will do this. If it is null then the num<paramref name="tries"/> will be equal to MAX_TRIES_DELETE_FILE.</param>
        Task<Stream> ReadFileAsStream(IComparablePath filePath, int? tries = default);

        /// <summary>
        /// Return the text content of the file.
        /// </summary>
        /// <param name="filePath"></param>
        Task<string> ReadFile(IComparablePath filePath);

        /// <summary>
        /// Write the given text content to the file.
        /// </summary>
        /// <param name="filePath">the directory and filename to write the content.</param>
        /// <param name="content">the content to write to the file as string.</param>
        /// <param name="mode">the mode to open the file with.</param>
        /// <param name="tries">If an exception occurs then the system will try to finish writing the file. This number gives the number of tries the system will do this. If it is null then the num<paramref name="tries"/> will be equal to MAX_TRIES_DELETE_FILE.</param>
        Task<bool> WriteFile(IComparablePath filePath, string content, FileMode mode, int? tries = default);

        /// <summary>
        /// Deletes directory recursively
        /// </summary>
        /// <param name="fullPath">Directory that should be deleted</param>
        /// <param name="recursive">recursive to delete.</param>
        Task<bool> DeleteDirectory(IComparablePath fullPath, bool recursive = false);

        DirectoryInfo GetDirectoryInfo(IComparablePath path);

        /// <summary>
        /// Returns the file informations
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <returns>The file informations.</returns>
        FileInfo GetFileInfo(IComparablePath path);

        /// <summary>
        /// Returns the creation date of a file.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <returns>The creation date of the file.</returns>
        DateTime? GetFileCreationTime(IComparablePath path);

        /// <summary>
        /// Creates an MD5 hash identifier concatenating the filename and the file content.
        /// </summary>
        /// <param name="filepath">The path of the file to calculate the identifier from.</param>
        /// <returns>An MD5 hash.</returns>
        Task<string> CreateMd5HashIdentifier(IComparablePath filepath);

        /// <summary>
        /// Copies a file to a location.
        /// </summary>
        /// <param name="from">The path to the original file.</param>
        /// <param name="to">The path where to copy the file.</param>
        Task<bool> CopyFile(IComparablePath from, IComparablePath to);

        /// <summary>
        /// Gets the base directory of all directories
        /// </summary>
        /// <param name="paths">All paths.</param>
        /// <param name="baseDirectoryWithPattern">The base directory.</param>
        /// <returns>The path of the base.</returns>
        ComparablePath GetBaseDirectoryOfDirectories(List<ComparablePath> paths, IComparablePath baseDirectoryWithPattern);

        /// <summary>
        /// Reads an xml attribute value of an element inside an xml file.
        /// </summary>
        /// <param name="path">The path of the xml file.</param>
        /// <param name="elementName">The name of the element.</param>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <returns>The attribute value or <c>null</c> by error.</returns>
        string ReadXmlAttributeValue(IComparablePath path, string elementName, string attributeName);

        /// <summary>
        /// Moves a file from a source to a target.
        /// </summary>
        /// <param name="sourcePath">The path of the file to move.</param>
        /// <param name="targetPath">The target of the file.</param>
        /// <returns><c>true</c> if the move was a success else <c>false</c>.</returns>
        Task<bool> MoveFile(IComparablePath sourcePath, IComparablePath targetPath);

        /// <summary>
        /// Returns the content of the file as filestream
        /// </summary>
        /// <param name="path">The path to the file</param>
        /// <returns>FileStream containing file data</returns>
        FileStream GetFileStream(IComparablePath path);
    }
}
