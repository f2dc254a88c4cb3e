using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static IxveNor.Setup.Share.Models.Archive.SetupFileDatabase;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Models;

namespace IxveNor.Setup.Ui.Helper
{
	public static class Sicherungshelper
	{
		public static void Wiederherstellung(Engine engine)
		{
			// Falls keine Sicherung erstellt wurde
			// wird auch nichts wiederhergestellt
			if (Program.OhneSicherung)
			{
				return;
			}

			// Files are restored before icons, and the backup store is deleted last because both
			// restore steps still read from it.
			StelleDateienWiederHer(engine);

			WiederherstellungDerDesktopicons(engine);

			// This also runs when a restore step threw an exception, since that exception leaves
			// this method before reaching this line.
			EntferneSicherungen(engine);
		}

		private static void WiederherstellungDerDesktopicons(Engine engine)
		{
			engine.Methoden.Logging.Log("Stelle Desktopicons wieder her");

			// Each icon entry either removes an icon the installation created or puts back the
			// saved one, so running the rollback twice leaves the same result.
			foreach (BackupFileModel backupInfo in engine.Methoden.FileDatabase.GetBackUps(BackupFileType.Icon))
			{
				ComparablePath iconPfad = new ComparablePath(backupInfo.Quellpfad);

				engine.Methoden.Logging.Log("Datei: " + backupInfo.Quellpfad);

				// Icon muss entfernt werden, falls es bei der Installation neu angelegt wurde
				if (backupInfo.NeuAngelegteDatei)
				{
					engine.Methoden.Logging.Log("Icon war bei Installation nicht vorhanden und wird wieder entfernt");

					// Ist die Datei nicht vorhanden, wird sie nicht gelöscht
					if (engine.Methoden.FileSystem.Exists(iconPfad))
					{
						// Datei löschen
						engine.Methoden.FileSystem.Delete(iconPfad);
					}
				}
				else
				{
					engine.Methoden.Logging.Log("Icon wird wiederhergestellt");

					// Außerdem sicherheitshalber prüfen, ob es die Datei gibt und sie löschen falls nötig
					// Hintergrund: Das Icon für Export ist im Setup SetupExport 1.x und ab 2.0 unterschiedlich (im aktuellen Branch)
					// Beim ersten Update kann es sein, dass vorher ein anderes Icon angelegt wurde,
					// welches dann nicht überschrieben wird, obwohl es nur Icons zu dieser Sicherung gibt..
					bool istVorhanden = engine.Methoden.FileSystem.Exists(iconPfad);
					// An icon that already exists is deleted first, because the extraction would
					// otherwise leave a different icon from a newer setup in place.
					if (istVorhanden)
					{
						// Datei löschen
						engine.Methoden.FileSystem.Delete(iconPfad);
					}

					engine.Methoden.FileDatabase.ExtractBackup(backupInfo, engine.Methoden.Logging.Log);
				}
			}
		}

		private static void StelleDateienWiederHer(Engine engine)
		{
			// Folders of newly created files are collected here and checked only after every file
			// is handled, so a folder counts as empty only once all its new files are gone.
			List<ComparablePath> ordnerZumLoeschenPruefen = new List<ComparablePath>();
			engine.Methoden.Logging.Log("Stelle Dateien wieder her");

			foreach (BackupFileModel backupInfo in engine.Methoden.FileDatabase.GetBackUps(BackupFileType.File))
			{
				ComparablePath dateiPfad = new ComparablePath(backupInfo.Quellpfad);

				engine.Methoden.Logging.Log("Datei: " + backupInfo.Quellpfad);

				// Datei muss gelöscht werden, falls sie bei der Installation neu angelegt wurde
				if (backupInfo.NeuAngelegteDatei)
				{
					engine.Methoden.Logging.Log("Datei war bei Installation nicht vorhanden und wird wieder entfernt");

					// Prüfen, ob es die Datei gibt und sie löschen falls nötig
					bool istVorhanden = engine.Methoden.FileSystem.Exists(dateiPfad);
					if (istVorhanden)
					{
						// Datei löschen
						engine.Methoden.FileSystem.Delete(dateiPfad);
					}

					// Besonderheit:
					// Wurden neue Ordner angelegt, müssen diese Ordner wieder entfernt werden falls sie leer sind

					// Pfad zum Ordner der Datei (Backupinfo.Quellpfad kann nicht verwendet werden, da dieses File wieder zurueckgespielt wird: Probleme bei mehrmaligem Install/Uninstall)
					ComparablePath ordnerPfad = new ComparablePath(Path.GetDirectoryName(backupInfo.Quellpfad));

					// Nur hinzufügen wenn noch nicht vorhanden
					if (!ordnerZumLoeschenPruefen.Where(x => !ComparablePath.IsNullOrEmpty(x)).Any(x => x.IsEqual(ordnerPfad)))
					{
						// Each folder is listed once, so duplicates from several new files in the
						// same folder cause one check only.
						ordnerZumLoeschenPruefen.Add(ordnerPfad);
					}
				}
				else
				{
					engine.Methoden.Logging.Log("Datei wird wiederhergestellt");

					// Außerdem sicherheitshalber prüfen, ob es die Datei gibt und sie löschen falls nötig
					// Beim ersten Update kann es sein, dass vorher eine andere Datei angelegt wurde, z.B. eine andere Konfiguration
					// Dann würde die Datei nicht wiederhergestellt, weil sie vorhanden ist.
					// Beispiel: Dateien bei dem Update 5.1 -> 5.2 der SPL: Settings.xml, DevExpress.dll (eigener Ordner vorher), LizenzInfo.txt sind betroffen
					bool istVorhanden = engine.Methoden.FileSystem.Exists(dateiPfad);
					// The existing file is deleted before extraction so that the backed-up version
					// replaces a file the installation changed or created.
					if (istVorhanden)
					{
						// Sicherheitshalber wird die Datei vorher gelöscht
						engine.Methoden.FileSystem.Delete(dateiPfad);
					}

					engine.Methoden.FileDatabase.ExtractBackup(backupInfo, engine.Methoden.Logging.Log);
				}
			}

			// Durchgehen ob der Ordner gelöscht werden muss
			foreach (ComparablePath pfad in ordnerZumLoeschenPruefen)
			{
				try
				{
					// A folder that is already gone is skipped without an error.
					if (engine.Methoden.FileSystem.DirectoryExists(pfad, false))
					{
						// Prüfung ob Ordner leer ist
						List<ComparablePath> leererOrdner = engine.Methoden.FileSystem.DirectoryGetFiles(pfad, "*.*", SearchOption.AllDirectories, true).ToList();

						// A folder is deleted only if no file remains in it or in any subfolder,
						// so a folder that still holds user data stays.
						if (!leererOrdner.Any())
						{
							// Löschen
							engine.Methoden.FileSystem.DirectoryDelete(pfad, engine.Methoden.Logging.Exception);
						}
					}
				}
				catch (Exception ex)
				{
					// A failing folder is logged and the loop continues, so one locked folder does
					// not stop the check of the others.
					engine.Methoden.Logging.Exception($"Fehler bei der Prüfung des Ordners {pfad}: {ex.Message}", ex);
				}
			}
		}

		/// <summary>
		/// Errors are logged and not passed on, so a rollback still finishes when the backup store
		/// cannot be deleted.
		/// </summary>
		public static void EntferneSicherungen(Engine engine)
		{
			try
			{
				engine.Methoden.Logging.Log("Entferne Sicherungsdatei");

				engine.Methoden.FileDatabase.DeleteBackupDatabase();
			}
			catch (Exception ex)
			{
				engine.Methoden.Logging.Exception("Fehler beim Entfernen der Sicherungen: " + ex.Message, ex);
			}
		}
	}
}
