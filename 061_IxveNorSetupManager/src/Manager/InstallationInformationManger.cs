/*
 * Keeps installation metadata as an XML entry inside an archive located under the installation
 * folder's Setup subfolder. Read opens the archive through the zip manager, extracts the entry and
 * deserializes it, yielding null whenever the archive, the entry or the deserialization is missing
 * or fails. Merge calls Read to carry packages from the previous installation into new
 * information. Write serializes the data and saves it as that entry. Delete and Exists act on the
 * archive file itself. GetPath is the single place the archive location is derived.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;

namespace IxveNor.Setup.Manager.Manager
{
	public class InstallationInformationManger : IInstallationInformationManger
	{
		private ILogger Logger { get; }
		private IFileSystemManager FileSystemManager { get; }
		private IZipManager ZipManager { get; }

		private IXmlManager XmlManager { get; }

		public InstallationInformationManger(ILogger logger, IFileSystemManager fileSystemManager, IZipManager zipManager, IXmlManager xmlManager)
		{
			Logger = logger;
			FileSystemManager = fileSystemManager;
			ZipManager = zipManager;
			XmlManager = xmlManager;
		}

		public async Task<InstallationInformation> Read(IComparablePath installationPath)
		{
			var configPath = GetPath(installationPath);
			InstallationInformation installationInformation = null;
			Logger.LogDebug("Lese Installationsinformationen aus '{configPath}'", configPath);
			// The callback writes into the captured local, which stays null on every early return
			// or caught exception.
			await ZipManager.Open(configPath, zipArchive =>
			{
				try
				{
					if (zipArchive == null)
					{
						Logger.LogError("Kein ZipArchiv gefunden");
						return;
					}

					// The match is by suffix, so an entry in any folder of the archive, or with a
					// longer name ending in this text, also qualifies; the first match wins.
					var entry = zipArchive.Entries.FirstOrDefault(x => x.FileName.EndsWith("Setupinformationen.info"));
					if (entry == null)
					{
						Logger.LogError("Keinen Installationseintrag gefunden");
						return;
					}

					using (var memoryStream = new MemoryStream())
					{
						entry.Extract(memoryStream);
						// Extraction leaves the position at the end, so the stream is rewound or
						// the deserializer would find nothing to read.
						memoryStream.Seek(0, SeekOrigin.Begin);
						// A null or differently typed result leaves the outcome null.
						if (XmlManager.DeserialzeFromStream<InstallationInformation>(memoryStream) is not InstallationInformation result)
						{
							return;
						}

						installationInformation = result;
					}

					zipArchive.Dispose();
				}
				catch (Exception ex)
				{
					Logger.LogError(ex, "Fehler beim Lesen der Installationsinformationen.");
				}
			});

			return installationInformation;
		}

		public async Task<InstallationInformation> Merge(IComparablePath installationPath, InstallationInformation installationInformation, System.Collections.Generic.IEnumerable<PackageSettings> packageConfigs)
		{
			Logger.LogDebug("Füge neue Installationsinformationen mit denen aus '{installationPath}' zusammen", installationPath);

			// When no previous information can be read, the new information is returned unchanged.
			if (await Read(installationPath) is InstallationInformation oldInstallationInformation)
			{
				foreach (var package in oldInstallationInformation.Packages)
				{
					// Packages already present in the new information win, so old entries only
					// fill gaps.
					if (!installationInformation.Packages.Any(x => x.Id == package.Id))
					{
						var packageConfig = packageConfigs.FirstOrDefault(x => x.Type == package.Id);
						if (packageConfig != null)
						{
							installationInformation.Packages.Add(package);
						}
						else
						{
							// This is the fallback when no config has the old Id as its Type. For
							// example, old package "A" with switches A→B then A→C picks the last
							// one, so the package is renamed to "C" and added unless "C" is
							// already present. The old package object itself is modified.
							if (packageConfigs.Where(x => x.TypeSwitch != null).SelectMany(x => x.TypeSwitch).LastOrDefault(x => x.From == package.Id) is Switch typeSwitch)
							{
								if (!installationInformation.Packages.Any(x => x.Id == typeSwitch.To))
								{
									package.Id = typeSwitch.To;
									installationInformation.Packages.Add(package);
								}
							}
						}
					}
				}
			}

			return installationInformation;
		}

		public async Task<bool> Write(IComparablePath installationPath, InstallationInformation installationInformation)
		{
			Logger.LogDebug("Schreibe Installationsinformationen {installationInformation} nach '{installationPath}'", installationInformation, installationPath);
			var configPath = GetPath(installationPath);
			using (var xmlStream = XmlManager.SerialzeToStream(installationInformation))
			{
				// The entry name matches the suffix that Read searches for.
				if (!await ZipManager.Save(configPath, "Setupinformationen.info", xmlStream))
				{
					Logger.LogError("Die Installationsinformationen konnten nicht nach '{installationPath}' geschrieben werden", installationPath);

					return false;
				}
			}
			return true;
		}

		public async Task<bool> Delete(IComparablePath installationPath)
		{
			var configPath = GetPath(installationPath);
			if (FileSystemManager.FileExists(configPath))
			{
				await FileSystemManager.DeleteFile(configPath);
			}

			// True is returned whether or not a file existed.
			return true;
		}

		public async Task<bool> Exists(IComparablePath installationPath)
		{
			if (installationPath == null)
			{
				return false;
			}

			var configPath = GetPath(installationPath);
			await Task.Yield();

			return FileSystemManager.FileExists(configPath);
		}

		private IComparablePath GetPath(IComparablePath installationPath)
		{
			// The installation folder is extended with the segments Setup and
			// Setupinformationen.info; every public method goes through this.
			return installationPath.Combine("Setup", "Setupinformationen.info");
		}
	}
}
