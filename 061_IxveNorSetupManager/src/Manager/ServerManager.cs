/*
 * Reads a login information file, selects the entry for a given program, asks that program's
 * application server for its info and converts the reported product version into a Version. The
 * file may hold a dictionary keyed by program name or, as a fallback, a single login object. A
 * missing file, entry, URL or server response gives null, while any exception is logged and gives
 * an empty Version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Models;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.Manager
{
	public class ServerManager : IServerManager
	{
		public ServerManager(IFileSystemManager fileSystemManager, IHttpManager httpManager, ILogger logger)
		{
			FileSystemManager = fileSystemManager;
			HttpManager = httpManager;
			Logger = logger;
		}

		private IFileSystemManager FileSystemManager { get; }
		private IHttpManager HttpManager { get; }
		private ILogger Logger { get; }

		public async Task<Version?> GetServerVersion(IComparablePath loginInformationFile, string programName)
		{
			try
			{
				// A null name becomes empty because Dictionary.ContainsKey throws on a null key.
				programName ??= string.Empty;

				if (!FileSystemManager.FileExists(loginInformationFile))
				{
					Logger.LogInformation("Die Datei " + loginInformationFile.NormalizedPath + " existiert nicht.");
					return null;
				}

				Stream fileContent = await FileSystemManager.ReadFileAsStream(loginInformationFile);

				Dictionary<string, LoginConfiguration>? loginConfigurations = null;
				try
				{
					// Versuchen als Dictionary einzulesen. Ab Version 21 gibt es Logindateien für Select Controlling und Select Zeiterfassung.
					loginConfigurations = await JsonSerializer.DeserializeAsync<Dictionary<string, LoginConfiguration>>(fileContent, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
					if (loginConfigurations == null || !loginConfigurations.Any())
					{
						Logger.LogInformation("Anmeldeinformationen sind nicht vorhanden.");
						return null;
					}
					// This check uses the dictionary's default, case-sensitive comparer, so the
					// key must match exactly.
					if (!loginConfigurations.ContainsKey(programName))
					{
						Logger.LogInformation("Das Programm " + programName + " ist in den Anmeldeinformationen nicht vorhanden.");
						return null;
					}
				}
				catch (Exception)
				{
					// Kompatibilität für Versionen vor Select Controlling
				}

				// This stays null on the dictionary path, and loginConfigurations stays null only
				// when the dictionary parse threw. The stream is then rewound because the first
				// attempt already consumed it.
				LoginConfiguration? loginConfiguration = null;
				if (loginConfigurations == null)
				{
					// Wurden die Login-Konfigurationen nicht aus einem Dictionary ausgelesen, muss versucht werden die Daten auf die aktuelle Klasse zu übertragen.
					fileContent.Position = 0;
					loginConfiguration = await JsonSerializer.DeserializeAsync<LoginConfiguration>(fileContent, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
				}

				// On the dictionary path the key was already confirmed above, so First finds a
				// match.
				LoginConfiguration? currentLoginConfiguration = loginConfiguration ?? loginConfigurations.First(x => x.Key.Equals(programName, StringComparison.InvariantCultureIgnoreCase)).Value;
				if (string.IsNullOrEmpty(currentLoginConfiguration?.ApplicationServerUrl))
				{
					Logger.LogDebug("Server-URL ist nicht vorhanden.");
					return null;
				}

				// The request is cancelled if it takes longer than ten seconds.
				using var cancellationSource = new CancellationTokenSource(TimeSpan.FromSeconds(10));
				var serverInformation = await HttpManager.ExecuteRequestAsync<ServerInformation>(currentLoginConfiguration.ApplicationServerUrl, "api/info", cancellationSource.Token);
				if (serverInformation == null)
					return null;

				// For example, "21.3 Build 1234" splits into "21.3 " and " 1234". These are
				// trimmed and joined as "21.3.1234", which gives Version 21.3.1234.
				var resultItems = serverInformation.ProductVersion.Split(new[] { "Build" }, StringSplitOptions.RemoveEmptyEntries).Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim());

				return new Version(string.Join(".", resultItems));
			}
			catch (Exception ex)
			{
				Logger.LogError(ex, "Fehler beim Auslesen der Daten für die Ermittlung der aktuellen Serverversion");
			}

			// This is reached only after an exception, and returns 0.0 rather than null.
			return new Version();
		}
	}
}
