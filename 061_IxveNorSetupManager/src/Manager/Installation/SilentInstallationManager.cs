/*
 * Runs a complete installation without user interaction, driven by the start parameters and the
 * runtime configuration. StartSilentInstallation first checks its preconditions: the silent flag,
 * an install path or INI file, a found installation and a minimum standard XML version. It then
 * uses the two private helpers to validate the database password and look for open processes.
 * After that it calls the installation manager's steps in a fixed order, rereading the shared
 * cancel flag in RuntimeConfiguration between steps. Any exception is logged and ends the run with
 * false.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Arguments;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using IxveNor.Translation.Text;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Manager.Installation
{
	/// <summary>
	/// Stellt einen Manager für die stille Installationen bereit
	/// </summary>
	public class SilentInstallationManager
	{
		private ILogger Logger { get; }

		private ISetupRuntimeConfiguration RuntimeConfiguration { get; }

		private IFileSystemManager FileSystemManager { get; }

		private IExternProgramsManager ExternProgramsManager { get; }

		private IOpenProcessesManager OpenProcessesManager { get; }

		private IInstallationManager InstallationManager { get; }

		private IBackupManager BackupManager { get; }

		private IRuntimeVariablesManager RuntimeVariablesManager { get; }

		/// <summary>
		/// Erstellt die Instanz des <see cref="SilentInstallationManager"/>
		/// </summary>
		public SilentInstallationManager(
			ILogger logger,
			ISetupRuntimeConfiguration setupRuntimeConfiguration,
			IFileSystemManager fileSystemManager,
			IExternProgramsManager externProgramsManager,
			IOpenProcessesManager openProcessesManager,
			IInstallationManager installationManager,
			IBackupManager backupManager,
			IRuntimeVariablesManager runtimeVariablesManager)
		{
			Logger = logger;
			RuntimeConfiguration = setupRuntimeConfiguration;
			FileSystemManager = fileSystemManager;
			ExternProgramsManager = externProgramsManager;
			OpenProcessesManager = openProcessesManager;
			InstallationManager = installationManager;
			BackupManager = backupManager;
			RuntimeVariablesManager = runtimeVariablesManager;
		}

		/// <summary>
		/// Returns true without any check when the setup names no database product, or when that
		/// product is not among the selected external products. Otherwise the password must meet
		/// the requirements before the database settings are encrypted, and a failed check returns
		/// false.
		/// </summary>
		private async Task<bool> EncryptDatabaseSettings(
			InstallerSetup setupConfig,
			InstallerArguments startParameter,
			IInstallationOptions options)
		{
			var dbProduct = setupConfig.DatabaseSettings?.Name;
			if (!(dbProduct is object))
			{
				return true;
			}

			var dbTarget = RuntimeConfiguration.GetSelectedExternProducts().FirstOrDefault(x => x.Name == dbProduct);
			if (dbTarget != null)
			{
				Logger.LogInformation("Prüfe die eingestellten Werte für die Installation des SQL Servers");
				// The standard password from the setup configuration is used unless an INI-driven
				// run supplies a non-empty SqlPassword in the installation options.
				string password = RuntimeConfiguration.GetSetupConfiguration().DatabaseSettings.StandardPassword;

				if (startParameter.AutomaticInstallWithIniFile)
				{
					if (!string.IsNullOrEmpty(options.SqlPassword))
					{
						password = options.SqlPassword;
					}
				}

				if (!(await ExternProgramsManager.SqlPasswordMetRequirments(password)))
				{
					Logger.LogError("Das gegebene Passwort für die Installation des SQL Servers entspricht nicht den Systemrichtlinien für Passwörter.");
					return false;
				}

				await InstallationManager.EncryptDatabaseSettings();
			}

			return true;
		}

		/// <summary>
		/// Runs only when the setup configuration asks for it. A null result counts as no open
		/// processes, and any entry makes the method return false. installPath is used only in the
		/// log message.
		/// </summary>
		private async Task<bool> TestOpenProcesses(InstallerSetup setupConfig, IComparablePath installPath)
		{
			if (setupConfig.CheckOpenProcesses)
			{
				Logger.LogInformation("Prüfe offene Prozesse für das Installationsverzeichnis '{installPath}'.", installPath);
				var entries = await OpenProcessesManager.GetOpenProcesses();
				if (entries is object && entries.Any())
				{
					Logger.LogError("Es sind noch Prozesse im Installationsverzeichnis geöffnet die eine Installation verhindern.");
					return false;
				}
			}

			return true;
		}

		public async Task<bool> StartSilentInstallation()
		{
			try
			{
				var startParameter = RuntimeConfiguration.GetStartparameter();
				if (!startParameter.Silent)
				{
					Logger.LogError("Der Silent Parameter wurde nicht gesetzt, darum wird die stille Installation nicht ausgeführt");
					return false;
				}

				// At least one source for the install path must exist: the explicit parameter or
				// an INI file.
				if (string.IsNullOrEmpty(startParameter.AutomaticInstallationInstallPath) && !startParameter.AutomaticInstallWithIniFile)
				{
					Logger.LogError("Weder wurde ein Installationspfad per Parameter angegeben, noch eine INI-Datei mit den nötigen Informationen bereitgestellt, darum wird die stille Installation nicht ausgeführt");
					return false;
				}

				var setupConfig = RuntimeConfiguration.GetSetupConfiguration();
				// This is the main path from the installation options. It is null when no path is
				// marked as main.
				string installPathString = RuntimeConfiguration.GetInstallationOptions().InstallationsPath.FirstOrDefault(x => x.IsMainPath)?.Path;
				InstallationInformation installInformation = null;
				// Without an explicit path, the options' main path is written back into the start
				// parameters, so the selection step below runs with it.
				if (string.IsNullOrEmpty(startParameter.AutomaticInstallationInstallPath))
				{
					startParameter.AutomaticInstallationInstallPath = installPathString;
				}

				if (!string.IsNullOrEmpty(startParameter.AutomaticInstallationInstallPath))
				{
					installPathString = startParameter.AutomaticInstallationInstallPath;
					// If selection via the start parameters fails, an empty
					// InstallationInformation is used. If selection succeeds but no information
					// was stored while packages are selected, an empty one is also used.
					// installInformation stays null only when no path exists at all, or when
					// selection succeeded with neither information nor selected packages.
					if (!await InstallationManager.SelectInstallationViaStartparameter())
					{
						installInformation = new InstallationInformation();
					}
					else
					{
						installInformation = RuntimeConfiguration.GetInstallationInformation();
						if (installInformation is null && RuntimeConfiguration.GetSelectedPackageSettings().Any())
						{
							installInformation = new InstallationInformation();
						}
					}
				}

				if (string.IsNullOrEmpty(installPathString))
				{
					Logger.LogError("Es wurde kein Pfad für die Installation korrekt eingelesen.");
					return false;
				}

				if (installInformation is null)
				{
					Logger.LogError("Es wurde keine Installation gefunden.");
					return false;
				}

				if (installInformation.IsServerInstallation && installInformation.HasStandardXml && !string.IsNullOrEmpty(setupConfig.MinimumStandardXmlVersion))
				{
					// int.Parse throws on a non-numeric setting, and the outer catch turns that
					// into false. Example: a minimum of 5 against an installed standard XML
					// version of 4 stops the run.
					if (int.Parse(setupConfig.MinimumStandardXmlVersion) > installInformation.GetStandardXmlVersion())
					{
						var minVersion = RuntimeConfiguration.GetSetupConfiguration().MinimumVersionAsText;
						Logger.LogError("Das Update ist erst ab Version {minVersion} möglich. Bitte installieren Sie mindestens die Version {minVersion} und reorganisieren Sie die Mandanten, bevor Sie das Update auf diese Version erneut starten.", minVersion, minVersion);
						return false;
					}
				}

				var installPath = new ComparablePath(installPathString);
				var options = RuntimeConfiguration.GetInstallationOptions();

				// Passwort für Datenbank verschlüsseln
				if (!await EncryptDatabaseSettings(setupConfig, startParameter, options))
				{
					return false;
				}

				// offene fremde Dateien testen
				if (!await TestOpenProcesses(setupConfig, installPath))
				{
					return false;
				}

				// Installation durchführen
				Logger.LogInformation("Beginne Installation");

				// The log file moves to Setup\Protokoll below the install path only after all
				// checks have passed, and only when the logger is a SetupLogger.
				if (Logger is SetupLogger setupLogger)
				{
					var logTargetPath = installPath.Combine("Setup", "Protokoll");
					Logger.LogInformation("Verschiebe Logdatei nach: {logTargetPath}", logTargetPath);
					await setupLogger.ChangeLoggerTargetDirectory(FileSystemManager, logTargetPath);
				}

				if (options.CreateSystemRestorePoint)
				{
					Logger.LogInformation("Erstelle Systemwiederherstellungspunkt");
					// A non-empty result message means the restore point could not be created, and
					// the run stops.
					var resultMessage = await ExternProgramsManager.CreateRestorePoint($"{Branding.CompanyName} Setup {DateTime.Now}");
					if (!string.IsNullOrEmpty(resultMessage))
					{
						Logger.LogError("Fehler beim Erstellen des Systemwiederherstellungspunktes aufgetreten");
						Logger.LogError(resultMessage);
						return false;
					}
				}

				await InstallationManager.WriteSetupLand();

				if (!RuntimeConfiguration.GetStartparameter().NoBackup)
				{
					Logger.LogInformation("Erstelle Sicherung");
					await InstallationManager.BackupRegistry();
					Logger.LogInformation("Sicherung erfolgreich erstellt");
				}

				// From here on, the cancel flag is checked between steps, since it lives in the
				// shared runtime configuration. Once it is set, the method returns false and no
				// later step runs.
				if (RuntimeConfiguration.InstallationWasCanceled())
				{
					return false;
				}

				// A failure here and in several later steps is only logged and the run continues.
				// Only a failed product installation aborts the run.
				if (!await InstallationManager.InstallExternPrograms())
				{
					Logger.LogError("Fehler bei der Installation eines externen Programmes");
				}

				if (RuntimeConfiguration.InstallationWasCanceled())
				{
					return false;
				}

				// Callback for files blocked by a process: every such file is answered with
				// AddToSkipList without asking anyone. Task.Yield keeps the callback asynchronous.
				async Task<FileIsBlockedResult> getFileIsBlockedAction(IComparablePath filePath, BlockingProcess blockingProcesse)
				{
					await Task.Yield();
					return FileIsBlockedResult.AddToSkipList;
				}

				// Functions run in three phases. Before-and-at-start functions run here,
				// after-but-not-at-end functions run after the products, and after-and-at-end
				// functions run as the last step.
				await InstallationManager.ExecuteFunctions(f => f.ExecuteAtInstallation && f.Before && f.AtStart);

				if (!await InstallationManager.InstallProducts(getFileIsBlockedAction))
				{
					// A failed product installation sets the cancel flag to false before the
					// method returns false.
					RuntimeConfiguration.SetInstallationWasCanceled(false);
					return false;
				}

				await InstallationManager.ExecuteFunctions(f => f.ExecuteAtInstallation && f.After && !f.AtEnd);

				if (RuntimeConfiguration.InstallationWasCanceled())
				{
					return false;
				}

				if (!await InstallationManager.FinishIndependentProductInstallation())
				{
					Logger.LogError("Fehler bei der Beendigung einer selbständigen Produktinstallation");
				}

				if (RuntimeConfiguration.InstallationWasCanceled())
				{
					return false;
				}

				if (!await InstallationManager.RemoveObsoleteOldFiles())
				{
					Logger.LogError("Fehler beim entfernen nicht mehr benötigter Dateien");
				}

				if (RuntimeConfiguration.InstallationWasCanceled())
				{
					return false;
				}

				if (!await InstallationManager.FinishInstallation())
				{
					Logger.LogError("Fehler bei der Beendigung der Installation");
				}

				if (RuntimeConfiguration.InstallationWasCanceled())
				{
					return false;
				}

				if (!await InstallationManager.CreateUninstall())
				{
					Logger.LogError("Fehler beim Erstellen der Deinstallationsinformationen");
				}

				if (RuntimeConfiguration.InstallationWasCanceled())
				{
					return false;
				}

				var info = RuntimeConfiguration.GetInstallationInformation();
				// Setup files and partner data are copied unless the installation is marked
				// single-instance. Missing information counts as not single-instance.
				if (info is null || !info.IsSingleInstanceSetup)
				{
					await InstallationManager.CopySetupToTarget();
					await InstallationManager.CopyPartnerData();
				}

				if (RuntimeConfiguration.InstallationWasCanceled())
				{
					return false;
				}

				if (!await BackupManager.TryDeleteSkippedFilesAndDirectories())
				{
					Logger.LogError("Fehler beim Versuch übersprungene Dateien zu entfernen");
				}

				await InstallationManager.ExecuteFunctions(f => f.ExecuteAtInstallation && f.After && f.AtEnd);

				// The installation is marked done only when every step was reached without a
				// cancel or an exception.
				InstallationManager.SetInstallationDone();
				return true;
			}
			catch (Exception ex)
			{
				Logger.LogError(ex, "Schwerwiegender Fehler bei der stillen Installation");
			}

			return false;
		}
	}
}
