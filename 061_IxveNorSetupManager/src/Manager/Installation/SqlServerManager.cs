/*
 * Holds in memory the outcome of one SQL Server installation attempt, the path of its log and
 * whether a hint was recorded, for later reading through the getters. Status stays null until
 * SetInstallationStatus is called, which is how WasTryedToInstall tells an attempt apart from
 * none.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.Manager.Installation
{
	public class SqlServerManager : ISqlServerManager
	{
		private ILogger Logger { get; }

		private bool? Status { get; set; }

		private IComparablePath ProtocollPath { get; set; }

		private bool HasHint { get; set; }

		/// <summary>
		/// Erstellt die Instanz des <see cref="ISqlServerManager"/>
		/// </summary>
		/// <param name="logger">Der logger</param>
		public SqlServerManager(ILogger logger)
		{
			Logger = logger;
		}

		/// <inheritdoc/>
		public void SetProtocoll(IComparablePath targetPath)
		{
			ProtocollPath = targetPath;
		}

		/// <inheritdoc/>
		public void SetInstallationStatus(bool success)
		{
			Status = success;
		}

		/// <inheritdoc/>
		public bool WasTryedToInstall()
		{
			return Status != null;
		}

		/// <inheritdoc/>
		public bool GetInstallationSucceded()
		{
			// Returns false both for a failed attempt and for no attempt at all; WasTryedToInstall
			// tells the two apart.
			if (Status != null)
			{
				return (bool)Status;
			}

			return false;
		}

		/// <inheritdoc/>
		public IComparablePath GetProtocollPath()
		{
			return ProtocollPath;
		}

		/// <inheritdoc/>
		public void SetHasHint()
		{
			// One-way flag: nothing in this class resets it once it is set.
			HasHint = true;
		}

		/// <inheritdoc/>
		public bool GetHasHint()
		{
			return HasHint;
		}
	}
}
