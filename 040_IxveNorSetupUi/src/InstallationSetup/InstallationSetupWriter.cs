/*
 * Writes and removes a JSON file named installation.setup inside an installation directory, going
 * through the injected file system and passing the logger's exception handler to each call.
 * WriteFile builds an InstallationSetupFile with a normalized land code. It adds the data
 * directory only when that differs from the installation directory, and it serializes with nulls
 * ignored so the key is absent otherwise. Both operations locate the file through
 * GetInstallationSetupFile.
 */
using Newtonsoft.Json;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;
using System;
using System.IO;


namespace IxveNor.Setup.Ui.InstallationSetup
{
	public class InstallationSetupWriter
	{
        public InstallationSetupWriter(IFileSystem fileSystem, ILogging logging)
		{
			FileSystem = fileSystem;
			Logging = logging;
		}

		public IFileSystem FileSystem { get; }
		public ILogging Logging { get; }

        public void WriteFile(DirectoryInfo installationDirectory, DirectoryInfo installationDataDirectory, string setupLand)
        {
			var installationSetup = new InstallationSetupFile
			{
				SetupLand = AdjustSetupLand(setupLand),
			};

            // The comparison ignores case and trailing slashes, so C:\App\ and c:\app count as
            // equal and no data directory is written.
            if(!IsDirectoryEqual(installationDirectory, installationDataDirectory))
            {
				installationSetup.InstallationDataDirectory = installationDataDirectory.FullName;
            }

			var installationSetupFile = GetInstallationSetupFile(installationDirectory);			
			var content = JsonConvert.SerializeObject(installationSetup, new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Ignore,
			});
			FileSystem.WriteAllText(new ComparablePath(installationSetupFile.FullName), content, Logging.Exception);
		}

		public void RemoveFile(DirectoryInfo installationDirectory)
		{
			var installationSetupFile = GetInstallationSetupFile(installationDirectory);
            var path = new ComparablePath(installationSetupFile.FullName);
			// Deletes only when present, so removing a missing file does nothing.
			if (FileSystem.Exists(path, Logging.Exception))
            {
				FileSystem.Delete(path, Logging.Exception, null);
			}
		}

		/// <summary>
		/// Turns "d" or "D" into "de" and lowercases any other code, so "AT" becomes "at".
		/// </summary>
		public static string AdjustSetupLand(string kuerzel)
		{
			if(string.Equals(kuerzel, "d", StringComparison.OrdinalIgnoreCase))
			{
				kuerzel = "de";
			}

			return kuerzel.ToLower();
		}

		public FileInfo GetInstallationSetupFile(DirectoryInfo installationDirectory)
		{
			return new FileInfo(Path.Combine(installationDirectory.FullName, "installation.setup"));
		}

		private bool IsDirectoryEqual(DirectoryInfo directoryA, DirectoryInfo directoryB)
		{
			// Trim directory separator characters.
			var charsToTrim = new[] {
				'/',
				'\\',
			};

			// ToLowerInvariant keeps the comparison independent of the current culture.
			return (directoryA.FullName.TrimEnd(charsToTrim).ToLowerInvariant() == directoryB.FullName.TrimEnd(charsToTrim).ToLowerInvariant());
		}
	}
}
