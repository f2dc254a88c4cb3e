/*
 * Carries out the individual setup actions that packages describe: version checks of a standard
 * XML file, removing folders and files, registering and unregistering DLLs and assemblies,
 * starting and stopping a Windows service, running programs, setting folder permissions and
 * copying a database setup log. Most actions are extension methods on their action model. They
 * resolve the model's path by replacing setup and package variables, check the server-only flag
 * and an optional condition, and then act through the engine's file system, logging and process
 * helpers. Programs are started through one private launcher. Each action skips its system change
 * when engine.TestMode is set, and most failures are logged rather than thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using IxveNor.Cryptography;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Helper.Funktionen;
using IxveNor.Setup.Share.Models.Archive;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Models;
using FileSystemAccessRule = System.Security.AccessControl.FileSystemAccessRule;
using IdentityReference = System.Security.Principal.IdentityReference;

namespace IxveNor.Setup.Ui.Helper
{
	public static class SetupFunktionenHelper
	{
		#region Öffentlich

		/// <summary>
		/// Dispatches the two actions that need no model data beyond the engine; any other enum
		/// value falls through the switch and does nothing.
		/// </summary>
		public static void FuehreFunktionAus(SetupFunktionen funktion, Engine engine)
		{
			switch (funktion)
			{
				case SetupFunktionen.DatenOrdnerZugriffsrechteAnpassen:
					DatenOrdnerZugriffsrechteAnpassen(engine);
					break;
				case SetupFunktionen.SqlServerProtokollKopieren:
					KopiereSqlServerProtokoll(engine);
					break;
			}
		}

		/// <summary>
		/// Returns true for all three skip cases (test mode, a server-only check on a non-server
		/// install, a fresh installation), so callers treat a skipped check as passed. Every
		/// failure path reports the same key "StandardXmlFehler" with the file name through
		/// addProtokoll and returns false.
		/// </summary>
		public static bool PruefeXmlVersion(this PruefeXmlVersion funktion, Engine engine, Action<string, string?> addProtokoll)
		{
			if (engine.TestMode)
			{
				engine.Methoden.Logging.Log($"Prüfung der Standard.xml Version wird übersprungen. Grund: TestModus");
				return true;
			}
			if (funktion.NurWennServerInstallation && !engine.Installationsoptionen.ServerInstallation)
			{
				engine.Methoden.Logging.Log($"Prüfung der Standard.xml Version wird übersprungen. Grund: Serverinstallation");
				return true;
			}
			if (engine.Installationsoptionen.IstNeuinstallation)
			{
				engine.Methoden.Logging.Log($"Prüfung der Standard.xml Version wird übersprungen. Grund: Neuinstallation");
				return true;
			}
			// Path variables are resolved from the setup only, not from a package, unlike the
			// package-bound actions below.
			var dateipfad = new ComparablePath(SetupVariablenHelper.ErsetzePfadVariablenDurchWerteAusDemSetup(engine, funktion.DateiPfad?.NormalizedPath));
			if (ComparablePath.IsNullOrEmpty(dateipfad))
			{
				engine.Methoden.Logging.Log($"Der Datei-Pfad zur Ausführung der Funktion {funktion.Name} wurde nicht übergeben.");
				addProtokoll($"StandardXmlFehler", dateipfad?.GetFileName()?.NormalizedPath);
				return false;
			}
			engine.Methoden.Logging.Log($"Der Datei-Pfad zur Ausführung wurde ermittelt: {dateipfad}");
			if (!engine.Methoden.FileSystem.Exists(dateipfad))
			{
				engine.Methoden.Logging.Log($"Die Datei \"{dateipfad}\" wurde nicht gefunden.");
				addProtokoll($"StandardXmlFehler", dateipfad?.GetFileName()?.NormalizedPath);
				return false;
			}
			var version = funktion.Version;
			if (string.IsNullOrEmpty(version))
			{
				engine.Methoden.Logging.Log($"Die Versionsnummer zur Ausführung der Funktion {funktion.Name} wurde nicht übergeben.");
				addProtokoll($"StandardXmlFehler", dateipfad?.GetFileName()?.NormalizedPath);
				return false;
			}
			engine.Methoden.Logging.Log($"Auf zu prüfende Version: " + version);
			var dateiVersion = engine.Methoden.HoleStandardXmlVersion(dateipfad);
			if (string.IsNullOrWhiteSpace(dateiVersion))
			{
				engine.Methoden.Logging.Log($"Die Dateiversion der Datei \"{dateipfad}\" konnte nicht ermittelt werden.");
				addProtokoll($"StandardXmlFehler", dateipfad?.GetFileName()?.NormalizedPath);
				return false;
			}
			engine.Methoden.Logging.Log($"Ermittelte Version: " + dateiVersion);
			// The comparison is an exact, case-sensitive string match, so "1.2" and "1.2.0" count
			// as different versions and the check fails.
			if (dateiVersion != version)
			{
				engine.Methoden.Logging.Log($"Die Dateiversion ({dateiVersion}) der Datei \"{dateipfad}\" stimmt nicht mit der erwarteten Version ({version}) überein.");
				addProtokoll($"StandardXmlFehler", dateipfad?.GetFileName()?.NormalizedPath);
				return false;
			}
			engine.Methoden.Logging.Log($"Prüfung der Standard.xml Version erfolgreich.");
			return true;
		}

		/// <summary>
		/// Resolves the folder, optionally appends Ordnername, then backs up and deletes every file
		/// below it before trying to delete the folder itself. The server-only check comes after
		/// path resolution, so an unresolvable path is logged even on installs where the action
		/// would be skipped.
		/// </summary>
		public static void EntferneOrdner(this EntferneOrdner funktion, Engine engine, Package package)
		{
			var pfad = new ComparablePath(SetupVariablenHelper.ErsetzeVariablenDurchWert(engine, funktion.Pfad?.NormalizedPath, package));
			if (ComparablePath.IsNullOrEmpty(pfad))
			{
				engine.Methoden.Logging.Log($"Pfad ({funktion.Pfad}) zur Ausführung der Funktion {funktion.Name} nicht gefunden");
				return;
			}
			if (!string.IsNullOrEmpty(funktion.Ordnername))
			{
				pfad = pfad?.Combine(funktion.Ordnername);
			}
			if (ComparablePath.IsNullOrEmpty(pfad))
			{
				return;
			}
			if (funktion.NurWennServerInstallation && !engine.Installationsoptionen.ServerInstallation)
			{
				return;
			}
			if (!engine.Methoden.FileSystem.DirectoryExists(pfad))
			{
				engine.Methoden.Logging.Log($"Der Pfad ist nicht vorhanden: {pfad}");
				return;
			}
			engine.Methoden.Logging.Log($"Entferne Ordner: {pfad}");
			// Test mode returns after the "Entferne Ordner" log line, so the log still shows which
			// folder would have been removed.
			if (engine.TestMode)
			{
				return;
			}
			var alleDateienAbsolut = engine.Methoden.FileSystem.DirectoryGetFiles(pfad, "*.*", SearchOption.AllDirectories, true);
			foreach (var datei in alleDateienAbsolut)
			{
				// A file whose extension is in IgnoreFileExtensions is neither backed up nor
				// deleted. A null list means no extension is ignored.
				if (funktion.IgnoreFileExtensions?.Contains(datei?.GetExtension()) ?? false)
				{
					engine.Methoden.Logging.Log($"Überspringe Datei {datei}, aufgrund ihrer Dateiendung.");
					continue;
				}
				// The backup is taken before any delete attempt, so a file that later fails to
				// delete has still been backed up.
				engine.Methoden.FileDatabase.BackupFile(engine.Installationsoptionen.Installationspfad, datei, SetupFileDatabase.BackupFileType.File, engine.Methoden.Logging.Log);
				// When removal is not mandatory, the callback logs a skip and returns false. The
				// result of Delete is ignored and the file is never put on the skipped-deletion
				// list.
				if (!funktion.MussErfolgreichSein)
				{
					engine.Methoden.FileSystem.Delete(datei, engine.Methoden.Logging.Exception,
						() =>
						{
							engine.Methoden.Logging.Log($"Überspringe entfernen der Datei {datei}, da das entfernen nicht als Pflicht markiert wurde.");
							return false;
						});
					continue;
				}
				// When removal is mandatory, the callback returns true. A false result from Delete
				// leads to the log line and the skipped-deletion entry below, and the loop moves
				// on to the next file.
				if (engine.Methoden.FileSystem.Delete(datei, engine.Methoden.Logging.Exception, () => true))
				{
					continue;
				}

				engine.Methoden.Logging.Log($"Datei {datei}, konnte nicht entfernt werden. Fahre mit der nächsten Datei fort.");
				engine.Methoden.FileSystem.AddSkippedFileDeletions(datei);
			}
			// Only files directly in the folder are counted here. A folder whose remaining files
			// sit only in subfolders still passes this check and goes on to DirectoryDelete.
			var alleDateienRelative = engine.Methoden.FileSystem.DirectoryGetFiles(pfad, "*.*", SearchOption.TopDirectoryOnly);
			if (!alleDateienRelative.Any())
			{
				engine.Methoden.FileSystem.DirectoryDelete(pfad, engine.Methoden.Logging.Exception);
			}
		}

		/// <summary>
		/// Builds the DLL path from Pfad and Dateiname and runs regsvr32 with /s (no message boxes)
		/// and /u (unregister). The quotes around the path keep paths with spaces intact. No
		/// server-only flag or condition is checked here.
		/// </summary>
		public static void DeregistriereDll(this DeregistriereDll funktion, Engine engine, Package package)
		{
			#region Dateigröße bestimmen
			var dateipfad = new ComparablePath(SetupVariablenHelper.ErsetzeVariablenDurchWert(engine, funktion.Pfad?.NormalizedPath, package));
			if (ComparablePath.IsNullOrEmpty(dateipfad))
			{
				engine.Methoden.Logging.Log($"Pfad ({funktion.Pfad}) zur Ausführung der Funktion {funktion.Name} nicht gefunden");
				return;
			}
			dateipfad = dateipfad?.Combine(funktion.Dateiname);
			#endregion
			try
			{
				engine.Methoden.Logging.Log($"Deregistriere Dll {dateipfad}");
				// A bare file name takes the launcher's branch for executables without a folder,
				// so regsvr32.exe is started without a file existence check.
				FuehreDateiAus(new ComparablePath("regsvr32.exe"), "/s /u \"" + dateipfad + "\"", engine);
			}
			catch (Exception ex)
			{
				engine.Methoden.Logging.Exception($"Fehler bei der Deregistrierung: {ex}", ex);
			}
		}

		/// <summary>
		/// Same path building as DeregistriereDll, but without /u, so regsvr32 registers the DLL
		/// silently.
		/// </summary>
		public static void RegistriereDll(this RegistriereDll funktion, Engine engine, Package package)
		{
			#region Dateigröße bestimmen
			var dateipfad = new ComparablePath(SetupVariablenHelper.ErsetzeVariablenDurchWert(engine, funktion.Pfad?.NormalizedPath, package));
			if (ComparablePath.IsNullOrEmpty(dateipfad))
			{
				engine.Methoden.Logging.Log($"Pfad ({funktion.Pfad}) zur Ausführung der Funktion {funktion.Name} nicht gefunden");
				return;
			}
			dateipfad = dateipfad?.Combine(funktion.Dateiname);
			#endregion
			try
			{
				engine.Methoden.Logging.Log($"Registriere Dll {dateipfad}");
				FuehreDateiAus(new ComparablePath("regsvr32.exe"), "/s \"" + dateipfad + "\"", engine);
			}
			catch (Exception ex)
			{
				engine.Methoden.Logging.Exception($"Fehler bei der Registrierung: {ex}", ex);
			}
		}

		/// <summary>
		/// Handles only the exact, case-sensitive Aktion values "Start" and "Stop"; any other value
		/// does nothing. The controller targets the local computer by name, and all errors,
		/// including an unknown service name, are caught and logged.
		/// </summary>
		public static void WindowsServiceAktion(this WindowsServiceAktion funktion, Engine engine)
		{
			try
			{
				var service = new ServiceController
				{
					ServiceName = funktion.ServiceName,
					MachineName = System.Windows.Forms.SystemInformation.ComputerName
				};
				// The controller is created before this test-mode return, but its Status is not
				// read before it, so test mode never queries the service.
				if (engine.TestMode)
				{
					return;
				}
				switch (funktion.Aktion)
				{
					case "Start":
						// A service already running or starting is left alone. In the pending case
						// this returns without waiting for the start to finish.
						if (service.Status.Equals(ServiceControllerStatus.Running))
						{
							return;
						}
						if (service.Status.Equals(ServiceControllerStatus.StartPending))
						{
							return;
						}
						service.Start();
						// WaitForStatus without a timeout blocks until the service reaches
						// Running, so a service that never starts holds up the setup here.
						service.WaitForStatus(ServiceControllerStatus.Running);
						break;
					case "Stop":
						if (service.Status.Equals(ServiceControllerStatus.Stopped))
						{
							return;
						}
						if (service.Status.Equals(ServiceControllerStatus.StopPending))
						{
							return;
						}
						service.Stop();
						service.WaitForStatus(ServiceControllerStatus.Stopped);
						break;
				}
			}
			catch (Exception ex)
			{
				engine.Methoden.Logging.Exception($"Fehler bei einer Windows-Service aktion: {ex}", ex);
			}
		}

		/// <summary>
		/// Registers a .NET assembly with RegAsm.exe from the framework folder named by
		/// FrameworkVersion. The else branch runs both when the file is missing and when
		/// FrameworkVersion is empty, and both cases log the same "path does not exist" message.
		/// </summary>
		public static void RegistriereAssembly(this RegistriereAssembly funktion, Package package, Engine engine)
		{
			#region Dateigröße bestimmen
			var dateipfad = new ComparablePath(SetupVariablenHelper.ErsetzeVariablenDurchWert(engine, funktion.Pfad?.NormalizedPath, package));
			if (ComparablePath.IsNullOrEmpty(dateipfad))
			{
				engine.Methoden.Logging.Log($"Pfad ({funktion.Pfad}) zur Ausführung der Funktion {funktion.Name} nicht gefunden");
				return;
			}
			dateipfad = dateipfad?.Combine(funktion.Dateiname);
			#endregion
			if (!ComparablePath.IsNullOrEmpty(dateipfad))
			{
				if (!string.IsNullOrEmpty(funktion.FrameworkVersion) && engine.Methoden.FileSystem.Exists(dateipfad))
				{
					try
					{
						// This default is overwritten whenever FrameworkVersion is non-null.
						// Inside this branch that is always the case, because the outer condition
						// already requires a non-empty value.
						var dotnetVersion = Microsoft.Build.Utilities.TargetDotNetFrameworkVersion.Version45;
						if (funktion.FrameworkVersion != null)
						{
							// Enum.Parse needs a TargetDotNetFrameworkVersion member name such as
							// "Version45". An unknown name throws, and the catch below logs it.
							dotnetVersion = (Microsoft.Build.Utilities.TargetDotNetFrameworkVersion)Enum.Parse(typeof(Microsoft.Build.Utilities.TargetDotNetFrameworkVersion), funktion.FrameworkVersion);
						}
						var frameworkRoot = new ComparablePath(Microsoft.Build.Utilities.ToolLocationHelper.GetPathToDotNetFramework(dotnetVersion));
						engine.Methoden.Logging.Log($"Registriere Assembly {dateipfad} via {funktion.FrameworkVersion} in {frameworkRoot}");
						// StartParameter is appended after the quoted assembly path as it stands.
						// Unlike FuehreDateiAus, no variables are replaced in it.
						FuehreDateiAus(frameworkRoot?.Combine("RegAsm.exe"), string.Format("\"{0}\" {1}", dateipfad, funktion.StartParameter), engine);
					}
					catch (Exception ex)
					{
						engine.Methoden.Logging.Exception($"Fehler bei der Registrierung einer Assembly: {ex}", ex);
					}
				}
				else
				{
					engine.Methoden.Logging.Log($"Der Pfad existiert nicht: {dateipfad}");
				}
			}
		}

		/// <summary>
		/// Deletes one file after the server-only and condition checks. The file goes on the
		/// skipped-deletion list only when the private EntferneDatei returns false, which happens
		/// only on an exception.
		/// </summary>
		public static void EntferneDatei(this EntferneDatei funktion, Package package, Engine engine)
		{
			#region Dateigröße bestimmen
			var dateipfad = new ComparablePath(SetupVariablenHelper.ErsetzeVariablenDurchWert(engine, funktion.Pfad?.NormalizedPath, package));
			if (ComparablePath.IsNullOrEmpty(dateipfad))
			{
				engine.Methoden.Logging.Log($"Pfad ({funktion.Pfad}) zur Ausführung der Funktion {funktion.Name} nicht gefunden");
				return;
			}
			if (funktion.NurWennServerInstallation && !engine.Installationsoptionen.ServerInstallation)
			{
				return;
			}
			#endregion
			if (IstBedingungErfuellt(funktion.Bedingung, package, engine))
			{
				dateipfad = dateipfad?.Combine(funktion.Dateiname?.NormalizedPath);
				if (!ComparablePath.IsNullOrEmpty(dateipfad) && !EntferneDatei(dateipfad, engine))
				{
					engine.Methoden.FileSystem.AddSkippedFileDeletions(dateipfad);
				}
			}
		}

		/// <summary>
		/// Runs a program given by Pfad and Dateiname. Variables are replaced in both the path and
		/// StartParameter before the shared launcher is called.
		/// </summary>
		public static void FuehreDateiAus(this FuehreDateiAus funktion, Package package, Engine engine)
		{
			#region Dateigröße bestimmen
			var dateipfad = new ComparablePath(SetupVariablenHelper.ErsetzeVariablenDurchWert(engine, funktion.Pfad?.NormalizedPath, package));
			if (ComparablePath.IsNullOrEmpty(dateipfad))
			{
				engine.Methoden.Logging.Log($"Pfad ({funktion.Pfad}) zur Ausführung der Funktion {funktion.Name} nicht gefunden");
				return;
			}
			dateipfad = dateipfad?.Combine(funktion.Dateiname);
			#endregion
			// Since && binds tighter than ||, this passes when the path is non-empty and the
			// action is not COM-only, or when COM registration is requested and the action is
			// COM-only. In the second case an empty path is not caught here; the launcher returns
			// on it instead.
			if (!ComparablePath.IsNullOrEmpty(dateipfad) && !funktion.NurWennComServerRegistrierung || engine.Installationsoptionen.SollComServerRegistrieren && funktion.NurWennComServerRegistrierung)
			{
				if (funktion.NurWennServerInstallation && !engine.Installationsoptionen.ServerInstallation)
				{
					return;
				}
				if (IstBedingungErfuellt(funktion.Bedingung, package, engine))
				{
					var startparameter = SetupVariablenHelper.ErsetzeVariablenDurchWert(engine, funktion.StartParameter, package);
					FuehreDateiAus(dateipfad, startparameter, engine);
				}
			}
		}

		#endregion
		#region Intern

		/// <summary>
		/// Shared launcher for all program starts. It strips single quotes from both ends of the
		/// arguments (for example "'-x'" becomes "-x") and turns null into an empty string, then
		/// starts the process unless in test mode. Every exception is logged, never thrown.
		/// </summary>
		private static void FuehreDateiAus(ComparablePath dateipfad, string argumente, Engine engine)
		{
			try
			{
				argumente = argumente?.TrimStart('\'')?.TrimEnd('\'') ?? string.Empty;
				engine.Methoden.Logging.Log($"Führe Datei \"{dateipfad}\" mit Argumenten \"{argumente}\" aus..");
				if (ComparablePath.IsNullOrEmpty(dateipfad))
				{
					engine.Methoden.Logging.Log("Der Dateipfad ist leer.");
					return;
				}
				// True when the path is just a file name such as "regsvr32.exe". Such a path is
				// started without checking that it exists, and its lookup is left to the process
				// start.
				var executableIsNotFileName = dateipfad?.GetFileName()?.IsEqual(dateipfad) == true;
				if (engine.Methoden.FileSystem.Exists(dateipfad) || executableIsNotFileName)
				{
					if (!engine.TestMode)
					{
						// In test mode the "Führe Datei" log line above is still written, but no
						// process is started.
						engine.Methoden.StarteUndLoggeProzess(DefaultStartInfo(dateipfad, argumente), engine.Methoden.Logging.Exception);
					}
				}
				else
				{
					engine.Methoden.Logging.Log($"Fehler beim Ausführen der Datei: {dateipfad} nicht gefunden");
				}
			}
			catch (Exception ex)
			{
				engine.Methoden.Logging.Exception($"Fehler beim Ausführen der Datei: {dateipfad}  -> " + ex.Message, ex);
			}
		}

		/// <summary>
		/// UseShellExecute must be false for the redirection of all three streams to work.
		/// CreateNoWindow and the hidden style keep console programs from showing a window.
		/// </summary>
		private static ProcessStartInfo DefaultStartInfo(ComparablePath dateiname, string argumente) => new ProcessStartInfo(dateiname?.NormalizedPath, argumente)
		{
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			RedirectStandardInput = true,
			UseShellExecute = false,
			CreateNoWindow = true,
			WindowStyle = ProcessWindowStyle.Hidden
		};

		/// <summary>
		/// Returns true both after a delete and when the file does not exist (which is only
		/// logged), and false only when an exception was caught. Callers therefore treat a missing
		/// file as removed.
		/// </summary>
		private static bool EntferneDatei(ComparablePath dateipfad, Engine engine)
		{
			engine.Methoden.Logging.Log($"Entferne Datei {dateipfad}");
			try
			{
				if (!ComparablePath.IsNullOrEmpty(dateipfad) && engine.Methoden.FileSystem.Exists(dateipfad))
				{
					if (!engine.TestMode)
					{
						engine.Methoden.FileSystem.Delete(dateipfad);
					}
				}
				else
				{
					engine.Methoden.Logging.Log($"Fehler beim Entfernen der Datei: {dateipfad} nicht gefunden");
				}
				return true;
			}
			catch (Exception ex)
			{
				engine.Methoden.Logging.Exception($"Fehler beim Entfernen der Datei: {dateipfad}  -> " + ex.Message, ex);
			}
			return false;
		}

		/// <summary>
		/// An empty or null condition counts as met. Otherwise the package variables are merged
		/// with the setup variables and the condition is evaluated against them. The result's Key
		/// is the outcome and its Value an error text, which is logged only when the condition
		/// fails.
		/// </summary>
		private static bool IstBedingungErfuellt(string? bedingung, Package package, Engine engine)
		{
			if (string.IsNullOrEmpty(bedingung))
			{
				return true;
			}
			var ergebnis = InstallationsBedingung.BedingungErfuelltMitError(SetupVariablenHelper.AddiereSetupVariablen(package.Variablen, SetupVariablenHelper.SetupVariablenListe(engine), engine), bedingung, engine.Methoden);
			var result = ergebnis.Key;
			var error = ergebnis.Value;
			if (!result && !string.IsNullOrEmpty(error))
			{
				engine.Methoden.Logging.Log("Fehler bei der Auswertung der Bedingung " + bedingung + ": " + error);
			}
			return result;
		}

		/// <summary>
		/// Erteilt der Gruppe "Benutzer" Vollzugriff auf den Datenordner und alle Unterordner; der Ordner wird bei Bedarf angelegt.
		/// </summary>
		private static void DatenOrdnerZugriffsrechteAnpassen(Engine engine)
		{
			try
			{
				engine.Methoden.Logging.Log($"Erteile Schreibrechte für Gruppe \"Benutzer\" des Ordners \"{engine.Installationsoptionen.AppDataPfad}\".");
				if (engine.TestMode)
				{
					return;
				}
				// The returned directory is checked again and created if missing, so the
				// permission change below always has an existing folder to work on.
				var directory = engine.Methoden.FileSystem.DirectoryCreate(engine.Installationsoptionen.AppDataPfad);
				if (!directory.Exists)
				{
					directory.Create();
				}
				// Object and container inheritance without propagation flags makes the rule apply to
				// the folder itself and to the files and subfolders beneath it.
				var accessRule = new FileSystemAccessRule(
					new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null).Translate(typeof(System.Security.Principal.NTAccount)),
					System.Security.AccessControl.FileSystemRights.FullControl,
					System.Security.AccessControl.InheritanceFlags.ObjectInherit | System.Security.AccessControl.InheritanceFlags.ContainerInherit,
					System.Security.AccessControl.PropagationFlags.None,
					System.Security.AccessControl.AccessControlType.Allow);
				// The ACL is read, extended and written back. AddAccessRule adds the rule
				// alongside the rules already on the folder rather than replacing them.
				var directorySecurity = directory.GetAccessControl();
				directorySecurity.AddAccessRule(accessRule);
				directory.SetAccessControl(directorySecurity);
				engine.Methoden.Logging.Log("Schreibrechte für Benutzer des Ordners \"" + directory.FullName + "\" erfolgreich erteilt.");
			}
			catch (Exception e)
			{
				engine.Methoden.Logging.Exception($"DatenOrdnerZugriffsrechteAnpassen mit Fehler beendet.", e);
			}
		}

		/// <summary>
		/// Kopiert das SqlServer-Installations-Protokoll ins ixvenor-Setup-Logs-Verzeichnis.
		/// Das Protokoll liegt im Ordner \"C:\Program Files (x86)\Microsoft SQL Server\120\Setup Bootstrap\Log\Summary.txt\".
		/// </summary>
		private static void KopiereSqlServerProtokoll(Engine engine)
		{
			try
			{
				if (engine.TestMode)
				{
					return;
				}
				// The source is a fixed absolute path. If no file is there, only a "not found"
				// line is logged and the method goes on to log the instance details.
				var fi = engine.Methoden.FileSystem.GetFileInfo(new ComparablePath(@"C:\Program Files (x86)\Microsoft SQL Server\120\Setup Bootstrap\Log\Summary.txt"));
				engine.Methoden.Logging.Log("Suche Sqlserverprotokoll-Datei \"" + fi.FullName + "\"..");
				if (fi.Exists)
				{
					// The copy goes next to the setup's own log file. With no log file path, the
					// copy is skipped silently.
					var dirName = engine.Methoden.Logging.LogFilePfad?.GetDirectoryName();
					if (dirName is not null)
					{
						// The target name embeds the source file's creation time, and CopyTo with
						// overwrite true replaces a copy with the same name.
						var destFileInfo = dirName?.Combine($"Setup_Protokoll_{fi.CreationTime:yyyyMMddhhmmss}_SQLServer.txt")?.GetFileInfo();
						engine.Methoden.Logging.Log("Kopiere Sqlserverprotokoll nach \"" + destFileInfo?.FullName + "\"..");
						fi.CopyTo(destFileInfo?.FullName, true);
						engine.Methoden.Logging.Log("Kopieren des Sqlserverprotokolls erfolgreich beendet.");
					}
				}
				else
				{
					engine.Methoden.Logging.Log("Sqlserverprotokoll-Datei \"" + fi.FullName + "\" nicht gefunden.");
				}
				var standardinstanzName = engine.Setupinformationen.DatenbankEinstellungen.StandardInstanzname;
				// The password itself is never logged: "****" only shows that the user changed it,
				// and the placeholder text shows that the default is in use.
				var standardSaPasswort = !string.IsNullOrEmpty(engine.Setupinformationen.DatenbankEinstellungen.GeaendertesSqlPasswortVomNutzer) ? "****" : "(Standardpasswort)";
				engine.Methoden.Logging.Log("Sql Server Instanzname = " + standardinstanzName + ", Passwort = " + standardSaPasswort);

			}
			catch (Exception e)
			{
				engine.Methoden.Logging.Exception($"SqlServerProtokollKopieren mit Fehler beendet.", e);
			}
		}

		#endregion
	}
}
