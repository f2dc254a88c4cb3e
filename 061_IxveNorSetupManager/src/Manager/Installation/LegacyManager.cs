/*
 * Finds and removes an older installation recorded under a fixed uninstall key in the Windows
 * registry, using only the registry and the file system. FindInnoSetupCobraInstallations wraps the
 * single registry lookup done in GetInnoSetupCobraInstallation into a list.
 * RemoveOldCobraInstallation removes the registry uninstall entry first and then the two
 * uninstaller files in the given directory. The public methods share no state beyond the managers
 * injected in the constructor.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Manager.Installation
{
	/// <summary>
	/// Der LegacyManager bietet Funktionen für die Arbeit mit alten Setups in der Registry
	/// </summary>
	public class LegacyManager : ILegacyManager
	{
		private ILogger Logger { get; }

		private ILegacyRegistryManager LegacyRegistryManager { get; }

		private IFileSystemManager FileSystemManager { get; }

		private IXmlManager XmlManager { get; }

		/// <summary>
		/// Erstellt eine neue Instanz des LegacyManagers
		/// </summary>
		public LegacyManager(
			ILogger logger,
			ILegacyRegistryManager registryManager,
			IFileSystemManager fileSystemManager,
			IXmlManager xmlManager
			)
		{
			Logger = logger;
			LegacyRegistryManager = registryManager;
			FileSystemManager = fileSystemManager;
			XmlManager = xmlManager;
		}

		/// <summary>
		/// Sucht nach Installationen durch Inno Setup Cobra 2020
		/// </summary>
		public IEnumerable<LegacyInstallationInformation> FindInnoSetupCobraInstallations()
		{
			// The list holds zero or one entry and is never null, so callers can enumerate it
			// without a null check.
			var resultList = new List<LegacyInstallationInformation>();

			var cobraInformation = GetInnoSetupCobraInstallation();
			if (cobraInformation != null)
			{
				resultList.Add(cobraInformation);
			}

			return resultList;
		}

		/// <summary>
		/// Entfernt die Cobra Installation
		/// </summary>
		public async Task<bool> RemoveOldCobraInstallation(IComparablePath installPath)
		{
			// The registry entry goes before the files. Each file is deleted only if it exists, so
			// missing files are not an error, and the method returns true in every case that does
			// not throw.
			LegacyRegistryManager.RemoveUninstallInnoSetupEntry(installPath);

			var file = installPath.Combine("unins000.exe");
			if (FileSystemManager.FileExists(file))
			{
				await FileSystemManager.DeleteFile(file);
			}

			file = installPath.Combine("unins000.dat");
			if (FileSystemManager.FileExists(installPath.Combine("unins000.dat")))
			{
				await FileSystemManager.DeleteFile(file);
			}

			return true;
		}

		private LegacyInstallationInformation GetInnoSetupCobraInstallation()
		{
			var cobraUninstallerKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\IxveNor Warenwirtschaftsanbindung für cobra Adress/CRM PLUS 2020_is1\";

			// The 64-bit registry view is opened explicitly, so the key is read there even from a
			// 32-bit process. If OpenSubKey finds no such key it returns null, and the method then
			// returns null.
			var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
			var cobraKey = localMachine.OpenSubKey(cobraUninstallerKey, RegistryKeyPermissionCheck.ReadSubTree);
			if (cobraKey != null)
			{
				// The install path comes from the "Inno Setup: App Path" value. If that value is
				// missing or not a string, the cast yields null, which is passed to ComparablePath
				// as it is.
				ComparablePath installationpath = new ComparablePath((cobraKey.GetValue("Inno Setup: App Path") as string));
				var version = cobraKey.GetValue("DisplayVersion") as string;
				var installDate = cobraKey.GetValue("InstallDate") as string;

				// InstallDate is read as yyyyMMdd and rebuilt as dd.MM.yyyy 00:00:00 for the
				// German culture parser. If the value is missing, the string has only dots and the
				// time, parsing fails, and the current time is used instead.
				var parsedInstallDate = DateTime.TryParse((installDate != null ? installDate.Substring(6, 2) : string.Empty) + "." + (installDate != null ? installDate.Substring(4, 2) : string.Empty) + "." + (installDate != null ? installDate.Substring(0, 4) : string.Empty) + " 00:00:00", new CultureInfo("de-DE"), DateTimeStyles.None, out var installationDate);
				if (!parsedInstallDate)
				{
					installationDate = DateTime.Now;
				}

				// The same DisplayVersion string fills both Version and InternVersion.
				return new LegacyInstallationInformation()
				{
					Installationspath = installationpath,
					Version = version,
					ProductName = "Cobra",
					Installationdate = installationDate,
					InternVersion = version,
					IsCobra = true
				};
			}

			return null;
		}
	}
}
