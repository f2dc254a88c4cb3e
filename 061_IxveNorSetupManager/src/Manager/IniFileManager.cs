/*
 * Reads and writes INI files through the IniParser library, using the system default encoding.
 * Failures are logged instead of thrown: a failed read yields null, and a batch write reports a
 * single success flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using IniParser;
using IniParser.Model;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.Manager
{
	public class IniFileManager : IIniFileManager
	{
		private ILogger Logger { get; set; }
		public IniFileManager(ILogger logger)
		{
			Logger = logger;
		}

		public async Task<IniData> Read(IComparablePath path)
		{
			// Yielding first makes the caller continue asynchronously before the synchronous parse
			// runs.
			await Task.Yield();

			return ReadSync(path);
		}

		public IniData ReadSync(IComparablePath path)
		{
			var parser = new FileIniDataParser();

			try
			{
				// Any exception from the parser, such as a missing file, ends in the log and a
				// null result rather than propagating.
				return parser.ReadFile(path.NormalizedPath, Encoding.Default);
			}
			catch (Exception ex)
			{
				Logger.LogError(ex, $"Fehler beim Einlesen der Ini-Datei '{path}'");
			}

			return null;
		}

		/// <summary>
		/// Each file is written independently, so one failed write does not stop the others. The
		/// result is false when any write failed.
		/// </summary>
		public async Task<bool> Write(Dictionary<IComparablePath, IniData> newIniFileData)
		{
			var parser = new FileIniDataParser();
			var written = true;
			foreach (var iniFilePath in newIniFileData.Keys)
			{
				if (newIniFileData.TryGetValue(iniFilePath, out var iniData))
				{
					try
					{
						parser.WriteFile(iniFilePath.NormalizedPath, iniData, Encoding.Default);
					}
					catch (Exception ex)
					{
						Logger.LogError(ex, $"Fehler beim Schreiben in die Ini-Datei '{iniFilePath.NormalizedPath}'");
						written = false;
					}
				}
			}

			// The yield comes after every write, so the writes themselves run synchronously before
			// the first await.
			await Task.Yield();

			return written;
		}
	}
}
