/*
 * Wraps file and directory work behind the injected system manager, logs failures and mostly turns
 * them into booleans, enum codes, nulls or empty results instead of exceptions. Operations that
 * create or delete paths poll for the expected state every DefaultWaitingTime until
 * DefaultTimeOut, while reads, writes and file deletes retry the failing call on the same timer.
 * Rights checks go through a create, write, read and delete cycle on a test file, and free-space
 * checks may resolve a UNC share to a local folder through WMI and DNS first. It also derives
 * app-data paths, MD5-based identifiers and XML attribute values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.Manager
{
	public class FileSystemManager : IFileSystemManager
	{
		private ILogger Logger { get; }

		private ISystemManager SystemManager { get; }

		private ICheckSumManager CheckSumManager { get; }

		/// <summary>
		/// Upper bound for every polling and retry loop here; with the 100 ms step, 5 s allows
		/// about 50 attempts.
		/// </summary>
		protected TimeSpan DefaultTimeOut { get; set; } = TimeSpan.FromSeconds(5);

		/// <summary>
		/// Pause between polls or retries, and also the unit that a tries count is multiplied by.
		/// </summary>
		protected TimeSpan DefaultWaitingTime { get; set; } = TimeSpan.FromMilliseconds(100);

		public FileSystemManager(ILogger logger, ISystemManager systemManager, ICheckSumManager checkSumManager)
		{
			Logger = logger;
			SystemManager = systemManager;
			CheckSumManager = checkSumManager;
		}

		/// <summary>
		/// A path not marked as a directory is rebuilt with a trailing backslash before the
		/// existence check.
		/// </summary>
		public bool DirectoryExists(IComparablePath path)
		{
			if (!path.IsDirectory)
			{
				path = new ComparablePath($@"{path.NormalizedPath}\");
			}

			return SystemManager.DoesPathExist(path, false);
		}

		/// <summary>
		/// Unlike PathExists, any exception from the check is logged and reported as false rather
		/// than thrown.
		/// </summary>
		public bool FileExists(IComparablePath path)
		{
			var returnValue = false;

			try
			{
				returnValue = SystemManager.DoesPathExist(path, false);
			}
			catch (Exception exception)
			{
				Logger.LogError(exception, "Fehler beim Prüfen ob der Pfad '{path}' existiert.", path);
			}

			return returnValue;
		}

		public bool PathExists(IComparablePath path)
		{
			return SystemManager.DoesPathExist(path, false);
		}

		/// <summary>
		/// Returns the result of a second existence check after creating, so false also covers a
		/// create call that did not throw but left nothing behind.
		/// </summary>
		public bool EnsurePathExists(IComparablePath path)
		{
			try
			{
				if (!SystemManager.DoesPathExist(path, false))
				{
					SystemManager.CreateDirectory(path);
				}

				return SystemManager.DoesPathExist(path, false);
			}
			catch (Exception exception)
			{
				Logger.LogError(exception, "Fehler beim anlegen des Verzeichnisses: {path}", path.NormalizedPath);
			}

			return false;
		}

		public async Task<bool> FileExistsAsync(IComparablePath path)
		{
			await Task.Yield();
			return FileExists(path);
		}

		/// <summary>
		/// Maps an installation under Program Files to the same relative path under the common
		/// application data folder; other or empty paths come back unchanged.
		/// </summary>
		public IComparablePath GetAppDataPath(IComparablePath installationPath)
		{
			if (ComparablePath.IsNullOrEmpty(installationPath))
			{
				return installationPath;
			}

			// Removing " (x86)" gives the shared prefix of both Program Files folders, so the
			// prefix check matches either one.
			var programFilesPath = GetSpecialFolderPath(Environment.SpecialFolder.ProgramFilesX86);
			var unifiedProgramFilesPath = programFilesPath?.Remove(" (x86)");
			if (installationPath.StartsWith(unifiedProgramFilesPath))
			{
				// The x86 folder is trimmed first, before its shorter prefix, so that " (x86)" is
				// not left at the front of the relative part.
				var fullInstallationPath = installationPath.TrimFromStart(programFilesPath).TrimFromStart(unifiedProgramFilesPath);
				var appDataPath = GetSpecialFolderPath(Environment.SpecialFolder.CommonApplicationData)?.Combine(fullInstallationPath);
				Logger.LogDebug("AppDataPfad ermittelt: {appDataPfad}", appDataPath);
				return appDataPath;
			}

			return installationPath;
		}

		public IComparablePath GetSpecialFolderPath(Environment.SpecialFolder folder)
		{
			return new ComparablePath(Environment.GetFolderPath(folder));
		}

		/// <summary>
		/// Lists files of the directory part of the given path, so a file path searches its folder;
		/// an empty path, a missing directory part or a directory that does not exist give an empty
		/// list.
		/// </summary>
		public IEnumerable<IComparablePath> GetFilesInDirectory(IComparablePath path, string pattern, SearchOption searchOption = SearchOption.AllDirectories)
		{
			var results = new List<IComparablePath>();

			if (path.IsEmptyOrWhitespace())
			{
				return results;
			}

			var directory = path.GetDirectoryName();
			if (directory.IsEmptyOrWhitespace())
			{
				return results;
			}

			if (!SystemManager.DoesPathExist(directory, false))
			{
				return results;
			}

			var files = SystemManager.GetFilesFromDirectory(directory.NormalizedPath, pattern, searchOption);
			foreach (var file in files)
			{
				results.Add(new ComparablePath(file));
			}

			return results;
		}

		public FileVersionInfo GetFileVersionInfo(IComparablePath filePath)
		{
			return FileVersionInfo.GetVersionInfo(filePath.NormalizedPath);
		}

		public string ProductName(FileVersionInfo fileVersionInfo)
		{
			return fileVersionInfo?.ProductName;
		}

		/// <summary>
		/// A null argument yields null; string.Empty is returned only when reading the property
		/// throws.
		/// </summary>
		public string LegalCopyright(FileVersionInfo fileVersionInfo)
		{
			try
			{
				return fileVersionInfo?.LegalCopyright;
			}
			catch (Exception)
			{
			}

			return string.Empty;
		}

		public DateTime GetCreationDate(IComparablePath executable)
		{
			return SystemManager.GetFileCreationDate(executable);
		}

		public IComparablePath DirectoryRoot(IComparablePath path)
		{
			return new ComparablePath(SystemManager.GetDirectoryRoot(path));
		}

		public async Task<bool> DirectoryCreateAsync(IComparablePath path)
		{
			try
			{
				if (SystemManager.DoesPathExist(path, false))
				{
					return true;
				}

				return await CreateDirectoryAsync(path);
			}
			catch (Exception exception)
			{
				Logger.LogError(exception, "Fehler beim anlegen des Verzeichnisses: {path}", path.NormalizedPath);
			}

			return false;
		}

		/// <summary>
		/// Checks rights in the directory of the given path, not in the path itself, by creating,
		/// writing, reading back and deleting a Test.txt there.
		/// </summary>
		public async Task<FileSystemRightsError> CheckRightsAsync(IComparablePath path)
		{
			var created = await CreateDirectoryAsync(path.GetDirectoryName());
			if (!created)
			{
				return FileSystemRightsError.PathNotAvailable;
			}

			var testFile = path.GetDirectoryName().Combine("Test.txt");
			var fileWasWritten = false;

			try
			{
				//Datei anlegen
				var isCreated = await CreateFileAsync(testFile);

				if (!isCreated)
				{
					return FileSystemRightsError.FilePathDoesNotExist;
				}

				//Datei schreiben
				SystemManager.WriteAllTextToFile(testFile, "Test");
				fileWasWritten = true;

				//Datei lesen
				if (SystemManager.ReadAllTextFromFile(testFile) != "Test")
				{
					return FileSystemRightsError.ReadAccessDenied;
				}

				//Datei löschen
				var isDeleted = await DeleteFileAsync(testFile);
				if (!isDeleted)
				{
					return FileSystemRightsError.DeleteAccessDenied;
				}

				return FileSystemRightsError.NoError;
			}
			catch (Exception exception)
			{
				Logger.LogError(exception, $"Fehler beim Testen der Dateirechte in '{path.NormalizedPath}'");

				// fileWasWritten splits the failure: an exception before the write counts as
				// missing write access, and one after it is blamed on creation or deletion.
				return fileWasWritten ? FileSystemRightsError.CreateOrDeleteAccessDenied : FileSystemRightsError.WriteAccessDenied;
			}
		}

		/// <summary>
		/// Ensures the parent directory exists, creates and closes the file, then polls until it is
		/// visible.
		/// </summary>
		public async Task<bool> CreateFileAsync(IComparablePath testFile)
		{
			// Verzeichnis anlegen, wenn nicht vorhanden
			var dirCreated = await CreateDirectoryAsync(testFile.GetDirectoryName());
			if (!dirCreated)
			{
				return false;
			}

			using (var file = SystemManager.CreateFile(testFile))
			{
				file.Close();
			}

			var waiting = TimeSpan.Zero;
			while (!SystemManager.DoesPathExist(testFile, false))
			{
				await Task.Delay(DefaultWaitingTime);
				waiting = waiting.Add(DefaultWaitingTime);
				// The check runs after each delay, so with the defaults the loop gives up after 51
				// waits (5.1 s), once waiting exceeds 5 s.
				if (waiting > DefaultTimeOut)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns NotEnoughSpace only when a non-zero free-space figure is below neededSpace; an
		/// unknown drive or an exception is forgiven for paths that stay UNC after local
		/// resolution.
		/// </summary>
		public async Task<FileSystemRightsError> CheckSpaceAsync(IComparablePath path, long neededSpace)
		{
			var rootPath = SystemManager.GetDirectoryRoot(path);

			try
			{
				var systemDrive = SystemManager.GetSystemDrive(rootPath);
				if (systemDrive == null)
				{
					// A path that still starts with a double backslash after ToLocalPath is a
					// remote share without a usable drive, so the check is skipped.
					if (ToLocalPath(path).StartsWith("\\\\"))
					{
						return FileSystemRightsError.NoError;
					}

					return FileSystemRightsError.GetAvailableFreeSpaceFailed;
				}

				var freeSpace = SystemManager.GetDriveAvailableFreeSpace(systemDrive);
				Logger.LogDebug("Speicherplatz für Laufwerk '{root}' wurde mit {availableSpace} Byte ermittelt", rootPath, freeSpace);
				// A reported 0 bytes is treated as an unreliable reading and passes the check
				// instead of failing it.
				if (freeSpace == 0L)
				{
					Logger.LogDebug("Die Prüfung für den Speicherplatz wird übersprungen da kein realistischer Wert (0 Byte) für den verfügbaren Speicherplatz ermittelt werden konnte");
					return FileSystemRightsError.NoError;
				}

				if (freeSpace < neededSpace)
				{
					return FileSystemRightsError.NotEnoughSpace;
				}
			}
			catch (Exception exception)
			{
				Logger.LogError(exception, "Fehler bei der Ermittlung des verfügbaren Speicherplatzes auf '{root}'", rootPath);

				if (ToLocalPath(path).StartsWith("\\\\"))
				{
					return FileSystemRightsError.NoError;
				}

				return FileSystemRightsError.GetAvailableFreeSpaceFailed;
			}

			await Task.Yield();
			return FileSystemRightsError.NoError;
		}

		/// <summary>
		/// Sums the lengths of all files below the folder; a file whose size cannot be read counts
		/// as 0 and is logged as a warning.
		/// </summary>
		public async Task<long> GetDirectorySize(string updatePath)
		{
			await Task.Yield();
			return SystemManager.GetFilesFromDirectory(updatePath, "*", SearchOption.AllDirectories).Sum(x =>
			{
				try
				{
					return new FileInfo(x).Length;
				}
				catch (Exception ex)
				{
					Logger.LogWarning(ex, "Fehler beim ermitteln der Dateigröße von '{file}'", x);
					return 0L;
				}
			});
		}

		/// <summary>
		/// Returns null at once for a missing file; otherwise retries opening for reading (others
		/// may still read and write) until the timeout.
		/// </summary>
		public async Task<Stream> ReadFileAsStream(IComparablePath filePath, int? tries = null)
		{
			if (!SystemManager.DoesPathExist(filePath, false))
			{
				return null;
			}

			var waiting = TimeSpan.Zero;
			// A tries count replaces the default timeout with tries × 100 ms; tries = 3 gives 300
			// ms, so attempts run at 0, 100 and 200 ms.
			var timeout = tries.HasValue ? TimeSpan.FromMilliseconds(DefaultWaitingTime.TotalMilliseconds * tries.Value) : DefaultTimeOut;

			while (waiting < timeout)
			{
				try
				{
					return SystemManager.CreateFileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				}
				catch (Exception exception)
				{
					Logger.LogError(exception, "Die Datei {filePath} konnte nicht als Stream geöffnet werden.", filePath);
				}

				await Task.Delay(DefaultWaitingTime);
				waiting = waiting.Add(DefaultWaitingTime);
			}

			return null;
		}

		/// <summary>
		/// Null means the file could not be opened, while an empty string means it was opened but
		/// reading failed.
		/// </summary>
		public async Task<string> ReadFile(IComparablePath filePath)
		{
			var stream = await ReadFileAsStream(filePath);
			if (stream == null)
			{
				return null;
			}

			var content = string.Empty;

			try
			{
				// ReadFileContentAsync schließt nicht den Stream
				content = await SystemManager.ReadFileContentAsync(stream);
				stream.Close();
				return content;
			}
			catch (Exception exception)
			{
				Logger.LogError(exception, "Die Datei konnte aufgrund einer Ausnahme nicht gelesen werden");
				stream.Close();
			}

			return content;
		}

		/// <summary>
		/// Refuses to write a missing file unless mode is FileMode.Create, and never writes null or
		/// empty content.
		/// </summary>
		public async Task<bool> WriteFile(IComparablePath filePath, string content, FileMode mode, int? tries = null)
		{
			if (!SystemManager.DoesPathExist(filePath, false) && mode != FileMode.Create)
			{
				Logger.LogWarning("Die Datei '{filePath}' wird nicht geschrieben da sie nicht existiert und auch nicht angelegt werden soll", filePath);
				return false;
			}

			if (string.IsNullOrEmpty(content))
			{
				Logger.LogWarning("Die Datei '{filePath}' wird nicht geschrieben da kein Inhalt angegeben wurde", filePath);
				return false;
			}

			var waiting = TimeSpan.Zero;
			var timeout = tries.HasValue ? TimeSpan.FromMilliseconds(DefaultWaitingTime.TotalMilliseconds * tries.Value) : DefaultTimeOut;

			// Only the last failure is kept and logged once after all retries are used up.
			Exception exception = null;

			while (waiting < timeout)
			{
				try
				{
					await SystemManager.WriteFileContentAsync(filePath, mode, content);
					return true;
				}
				catch (Exception ex)
				{
					exception = ex;
				}

				await Task.Delay(DefaultWaitingTime);
				waiting = waiting.Add(DefaultWaitingTime);
			}

			if (exception != null)
			{
				Logger.LogError(exception, "Fehler beim schreiben des Dateiinhaltes nach '{filePath}'", filePath);
			}

			return false;
		}

		/// <summary>
		/// A file that is already missing counts as deleted.
		/// </summary>
		public async Task<bool> DeleteFile(IComparablePath path, int? tries = null)
		{
			Logger.LogDebug("Lösche Datei '{path}'", path);

			if (!SystemManager.DoesPathExist(path, false))
			{
				return true;
			}

			var waiting = TimeSpan.Zero;
			var timeout = tries.HasValue ? TimeSpan.FromMilliseconds(DefaultWaitingTime.TotalMilliseconds * tries.Value) : DefaultTimeOut;

			while (waiting < timeout)
			{
				try
				{
					// The read-only flag is cleared on every attempt, since a read-only file would
					// fail to delete.
					GetFileInfo(path).IsReadOnly = false;
					SystemManager.DeleteFile(path);
					return true;
				}
				catch (Exception exception)
				{
					Logger.LogError(exception, "Die Datei '{path}' konnte aufgrund einer Ausnahme nicht gelöscht werden", path);
				}

				await Task.Delay(DefaultWaitingTime);
				waiting = waiting.Add(DefaultWaitingTime);
			}

			return false;
		}

		/// <summary>
		/// Builds missing ancestors recursively from the root downward before creating the
		/// requested directory; an empty path counts as success.
		/// </summary>
		private async Task<bool> CreateDirectoryAsync(IComparablePath path)
		{
			if (ComparablePath.IsNullOrEmpty(path))
			{
				return true;
			}

			var parentDirectory = path?.GetParent();
			if (!SystemManager.DoesPathExist(parentDirectory, false))
			{
				await CreateDirectoryAsync(parentDirectory);
			}

			SystemManager.CreateDirectory(path);

			var waiting = TimeSpan.Zero;
			while (!SystemManager.DoesPathExist(parentDirectory, false))
			{
				await Task.Delay(DefaultWaitingTime);
				waiting = waiting.Add(DefaultWaitingTime);
				if (waiting > DefaultTimeOut)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Deletes the file once and then polls until it is gone, returning false when it is still
		/// present after the timeout.
		/// </summary>
		private async Task<bool> DeleteFileAsync(IComparablePath testFile)
		{
			if (!SystemManager.DoesPathExist(testFile, false))
			{
				return true;
			}

			GetFileInfo(testFile).IsReadOnly = false;
			SystemManager.DeleteFile(testFile);
			var waiting = TimeSpan.Zero;
			while (SystemManager.DoesPathExist(testFile, false))
			{
				await Task.Delay(DefaultWaitingTime);
				waiting = waiting.Add(DefaultWaitingTime);
				if (waiting > DefaultTimeOut)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// A missing directory counts as deleted; otherwise one delete call is followed by polling
		/// until the path disappears.
		/// </summary>
		public async Task<bool> DeleteDirectory(IComparablePath fullPath, bool recursive = false)
		{
			Logger.LogDebug("Lösche Verzeichnis '{fullPath}' {rec}", fullPath, recursive ? "rekursiv" : "");

			if (!SystemManager.DoesPathExist(fullPath, false))
			{
				return true;
			}

			try
			{
				SystemManager.DeleteDirectory(fullPath, recursive);
				var waiting = TimeSpan.Zero;
				while (SystemManager.DoesPathExist(fullPath, false))
				{
					await Task.Delay(DefaultWaitingTime);
					waiting = waiting.Add(DefaultWaitingTime);
					if (waiting > DefaultTimeOut)
					{
						return false;
					}
				}

				return true;
			}
			catch (Exception exception)
			{
				Logger.LogError(exception, "Fehler beim{rec} Löschen des Verzeichnisses '{fullPath}'", recursive ? " rekursiven" : "", fullPath);
			}

			return false;
		}

		public DirectoryInfo GetDirectoryInfo(IComparablePath path)
		{
			return new DirectoryInfo(path.NormalizedPath);
		}

		public FileInfo GetFileInfo(IComparablePath path)
		{
			return new FileInfo(path.NormalizedPath);
		}

		public DateTime? GetFileCreationTime(IComparablePath path)
		{
			try
			{
				return new FileInfo(path.NormalizedPath).CreationTime;
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Joins the checksum from the checksum manager and the file size with an underscore;
		/// separator characters are removed from the size text.
		/// </summary>
		public async Task<string> CreateMd5HashIdentifier(IComparablePath filepath)
		{
			var fileSize = SystemManager.GetFileSize(filepath).ToString()
				.Replace(".", string.Empty)
				.Replace(",", string.Empty);
			return await CheckSumManager.GetCheckSum(filepath) + "_" + fileSize;
		}

		public async Task<byte[]> GetFileContent(IComparablePath path)
		{
			// The whole file is read into one buffer sized by the stream length, so its size is
			// limited to what fits in an int.
			using var fsSource = SystemManager.OpenFileToRead(path);

			var result = new byte[fsSource.Length];
			await fsSource.ReadAsync(result, 0, (int)fsSource.Length);
			return result;
		}

		/// <summary>
		/// Gives the lowercase hex MD5 of the bytes, an underscore and the byte count, e.g. 32 hex
		/// characters followed by "_1024" for a 1024-byte array.
		/// </summary>
		public string CreateMd5HashIdentifier(byte[] content)
		{
			var fileSize = content.Length.ToString()
				.Replace(".", string.Empty)
				.Replace(",", string.Empty);

			using var md5 = MD5.Create();
			using var stream = new MemoryStream(content);
			return BitConverter.ToString(md5.ComputeHash(stream))
					   .Replace("-", "")
					   .ToLowerInvariant() + "_" + fileSize;
		}

		public async Task<bool> CopyFile(IComparablePath from, IComparablePath to)
		{
			try
			{
				Logger.LogDebug("Kopiere Datei von '{from}' nach '{to}'", from, to);
				// The true argument permits overwriting an existing target.
				SystemManager.CopyFile(from, to, true);
			}
			catch (Exception exception)
			{
				Logger.LogError(exception, "Fehler beim kopieren der Datei von '{from}' nach '{to}'", from, to);
				return false;
			}

			await Task.Yield();

			return true;
		}

		/// <summary>
		/// Finds the base directory for a pattern path by walking the pattern's segments from last
		/// to first against the shortest of the given paths.
		/// </summary>
		public ComparablePath GetBaseDirectoryOfDirectories(List<ComparablePath> paths, IComparablePath baseDirectoryWithPattern)
		{
			if (!paths.Any())
			{
				return new ComparablePath();
			}

			// A pattern without ".." that ends in "**" needs no matching, so its base is the
			// pattern minus "**".
			if (!baseDirectoryWithPattern.Contains("..") && baseDirectoryWithPattern.EndsWith("**"))
			{
				return baseDirectoryWithPattern.Remove("**") as ComparablePath;
			}

			var patternDirectories = baseDirectoryWithPattern.GetDirectories().Reverse();

			// The path with the fewest segments is used as the starting point for matching.
			var pureDirectory = paths.Select(x => x.GetDirectories()).OrderBy(x => x.Length).First().ToArray();

			//Muster als Vergleichsfund zu kurz
			if (pureDirectory.Length > patternDirectories.Count())
			{
				return baseDirectoryWithPattern.Remove("**") as ComparablePath;
			}

			// "**" segments are skipped, each ".." drops the last segment, and the walk stops at
			// the first pattern segment equal to the current last segment. Example: pattern a\b\..
			// with path a\b\c drops c at "..", then stops at "b", giving a\b.
			foreach (var patternDirectory in patternDirectories)
			{
				if (patternDirectory == "**")
				{
					continue;
				}

				if (patternDirectory == "..")
				{
					pureDirectory = pureDirectory.Take(pureDirectory.Length - 1).ToArray();
					continue;
				}

				if (pureDirectory.Last() == patternDirectory)
				{
					break;
				}
			}

			return new ComparablePath().Combine(pureDirectory) as ComparablePath;
		}

		/// <summary>
		/// Reads only the document's root element; elementName must be lowercase because the
		/// element name is lowercased before comparing.
		/// </summary>
		public string ReadXmlAttributeValue(IComparablePath path, string elementName, string attributeName)
		{
			string returnValue = null;

			try
			{
				using (var reader = new XmlTextReader(path?.NormalizedPath) { DtdProcessing = DtdProcessing.Prohibit })
				{
					reader.MoveToContent();

					if (reader.NodeType == XmlNodeType.Element && reader.Name.ToLower() == elementName)
					{
						returnValue = reader.GetAttribute(attributeName);
					}

					// An empty attribute becomes null and any other value is trimmed; any
					// exception, including one from a DTD, which is prohibited, also gives null.
					returnValue = string.IsNullOrEmpty(returnValue) ? null : returnValue.Trim();
				}
			}
			catch
			{
				returnValue = null;
			}

			return returnValue;
		}

		public async Task<bool> MoveFile(IComparablePath sourcePath, IComparablePath targetPath)
		{
			try
			{
				// An existing target is removed first because File.Move with two arguments throws
				// when the destination exists; a failed delete then surfaces as that exception and
				// a false result.
				if (File.Exists(targetPath.NormalizedPath))
				{
					await DeleteFile(targetPath);
				}

				Logger.LogDebug("Verschiebe Datei von '{a}' nach '{b}'", sourcePath, targetPath);
				File.Move(sourcePath.NormalizedPath, targetPath.NormalizedPath);
				return true;
			}
			catch (Exception exception)
			{
				Logger.LogError(exception, "Fehler beim verschieben der Datei von '{from}' nach '{to}'", sourcePath, targetPath);
				return false;
			}
		}

		/// <summary>
		/// Still-UNC results of the local resolution step are passed through ConvertUncToLocalPath,
		/// which may replace them with a local folder.
		/// </summary>
		private IComparablePath ToLocalPath(IComparablePath startPath)
		{
			var result = startPath.ResolveIfLocalUNCPath(startPath);
			if (result != null && result.StartsWith(@"\\"))
			{
				ConvertUncToLocalPath(ref result);
			}

			return result;
		}

		/// <summary>
		/// Replaces \\server\share\rest with the share's local folder plus rest, but only when the
		/// server is this machine; in every other case, including exceptions, the original path is
		/// restored.
		/// </summary>
		private void ConvertUncToLocalPath(ref IComparablePath path)
		{
			var alternative = path;

			try
			{
				path = path?.Remove(@"\\");
				var directories = path?.GetDirectories();
				// At least server and share segments are needed to look up a share.
				if (directories == null || (directories != null && directories.Length < 2))
				{
					path = alternative;
					return;
				}

				// Backslashes and single quotes are escaped because the share name is placed
				// inside a quoted WQL string.
				var shareName = directories[1]?.Replace(@"\", @"\\").Replace("'", @"\'");
				var scope = $@"\\{directories[0]}\root\cimv2";
				var query = $"Select * From Win32_Share Where Name = '{shareName}'";
				var localPath = string.Empty;
				var server = string.Empty;

				var managementObjects = SystemManager.GetManagementObjects(scope, query);
				// If several shares are returned, the last one's path and server win; with none,
				// server stays empty and the original path is kept.
				foreach (ManagementObject share in managementObjects)
				{
					localPath = share["path"].ToString();
					server = share.Scope.Path.Server;
				}

				// Remaining segments are appended with a single separator, e.g. share data at
				// D:\Data with segments apps and x gives D:\Data\apps\x.
				if (directories.Length > 2)
				{
					for (var i = 2; i < directories.Length; i++)
					{
						localPath = localPath?.EndsWith(@"\") == true ? localPath + directories[i] : localPath + @"\" + directories[i];
					}
				}

				if (!string.IsNullOrEmpty(server) && IsLocalIpAddress(server))
				{
					path = new ComparablePath(localPath);
					return;
				}

				path = alternative;
			}
			catch (Exception)
			{
				path = alternative;
			}
		}

		/// <summary>
		/// A host counts as local when any of its resolved addresses is a loopback address or one
		/// of this machine's own addresses; resolution errors give false.
		/// </summary>
		private bool IsLocalIpAddress(string host)
		{
			try
			{
				// get host IP addresses
				var hostIPs = Dns.GetHostAddresses(host);
				// get local IP addresses
				var localIPs = Dns.GetHostAddresses(Dns.GetHostName());

				// test if any host IP equals to any local IP or to localhost
				foreach (var hostIp in hostIPs)
				{
					// is localhost
					if (IPAddress.IsLoopback(hostIp))
					{
						return true;
					}

					// is local address
					if (localIPs.Contains(hostIp))
					{
						return true;
					}
				}
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Opens an existing file with FileStream's default access and sharing; the caller owns and
		/// must dispose the stream.
		/// </summary>
		public FileStream GetFileStream(IComparablePath path)
		{
			return new FileStream(path.NormalizedPath, FileMode.Open);
		}
	}
}
