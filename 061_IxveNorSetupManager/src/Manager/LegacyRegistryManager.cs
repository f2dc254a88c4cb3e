/*
 * Removes leftover uninstall registrations of earlier installers from HKEY_LOCAL_MACHINE, visiting
 * the 64-bit and then the 32-bit registry view. One method deletes Inno Setup uninstall entries
 * whose recorded application path equals a given path. The other deletes fixed values or subkeys
 * left by a mobile InstallShield installation. Both log and swallow any exception, so a registry
 * error stops the remaining work without reaching the caller.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.Manager
{
	public class LegacyRegistryManager : ILegacyRegistryManager
	{
		private ILogger Logger { get; }

		public LegacyRegistryManager(ILogger logger)
		{
			Logger = logger;
		}

		public void RemoveUninstallInnoSetupEntry(IComparablePath path)
		{
			try
			{
				var localMachine = RegistryHive.LocalMachine;
				// Both views are needed because 32-bit installers on 64-bit Windows write into a
				// redirected node; on a 32-bit system the 64-bit view falls back to the 32-bit
				// one.
				var registryViews = new[] { RegistryView.Registry64, RegistryView.Registry32 };
				foreach (var x in registryViews)
				{
					var localKey = RegistryKey.OpenBaseKey(localMachine, x);

					if (localKey == null)
					{
						Logger.LogDebug("Registry-Hive '{hive}' wurde nicht gefunden.", localMachine);
						return;
					}

					// The key is opened writable so that matching child keys can be deleted.
					var uninstallKey = localKey.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\", RegistryKeyPermissionCheck.ReadWriteSubTree);

					if (uninstallKey == null)
					{
						Logger.LogDebug("Uninstall SubKey konnte nicht geöffnet werden.");
						return;
					}

					foreach (var key in uninstallKey.GetSubKeyNames())
					{
						var subKey = uninstallKey.OpenSubKey(key);

						// Only keys carrying this Inno Setup value are considered; all others are
						// skipped.
						if (subKey.GetValueNames().Contains("Inno Setup: App Path"))
						{
							// A match is decided by ComparablePath equality rather than by
							// comparing raw strings.
							var entryPath = new ComparablePath(subKey.GetValue("Inno Setup: App Path")?.ToString());
							if (entryPath.Equals(path))
							{
								Logger.LogDebug("Entferne Inno Setup Uninstall Eintrage für den Pfad '{path}'", path);
								subKey.Close();
								// DeleteSubKey throws when the key has child keys, and that
								// exception ends the whole method through the catch.
								uninstallKey.DeleteSubKey(key);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex, "Fehler beim entfernen des Uninstall Registry Schlüssels für die Inno-Setup Installation in '{path}'", path);
			}
		}

		/// <summary>
		/// Deletes named values, or subkeys of that name, in both registry views. A key or value that is
		/// missing is skipped silently.
		/// </summary>
		public void RemoveMobileInstallShieldEntries()
		{
			try
			{
				Logger.LogDebug("Entferne Registrykeys der Installshield Mobile Installation");
				var localMachine = RegistryHive.LocalMachine;
				var registryViews = new[] { RegistryView.Registry64, RegistryView.Registry32 };
				// Each entry maps a parent key path to a name that is removed as a value if one
				// exists, otherwise as a whole subkey tree.
				var deleteKeysWithValues = new System.Collections.Generic.Dictionary<string, string>()
				{
					{ "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\", "{03A839FC-06CD-4AA8-8CF4-BBF01C06B261}" },
					{ "SOFTWARE\\IxveNor Software", "SL.mobile" }
				};
				foreach (var view in registryViews)
				{
					var localKey = RegistryKey.OpenBaseKey(localMachine, view);
					if (localKey == null)
					{
						Logger.LogDebug("Registry-Hive '{hive}' wurde nicht gefunden.", localMachine);
						continue;
					}
					foreach (var pair in deleteKeysWithValues)
					{
						// OpenSubKey gives null for a missing parent, and the null-conditional
						// checks then skip that entry.
						var subKey = localKey.OpenSubKey(pair.Key, true);
						if (subKey?.GetValueNames().Contains(pair.Value) == true)
						{
							subKey.DeleteValue(pair.Value);
						}
						else if (subKey?.GetSubKeyNames().Contains(pair.Value) == true)
						{
							subKey.DeleteSubKeyTree(pair.Value);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex, "Fehler beim entfernen des Uninstall Registry Schlüssels für die Mobile Install Shield Installation");
			}
		}
	}
}
