/*
 * Builds a LiteDB icon database at Icons_<Kuerzel>.db in the temp folder and reads its icons back
 * from a stream. Creation stores each icon file in FileStorage under the identifier from
 * CreateMd5HashIdentifier. It records a FilePayload that links the file name to that identifier.
 * Reading walks the payloads, loads each stored file, and returns name plus Base64 content. The
 * four-argument constructor sets the path and file system that creation needs. The logging-only
 * constructor leaves both null, which leaves GetAllIcons as the usable path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LiteDB;
using IxveNor.Setup.Share.Enum.Builder;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Interfaces.Builder;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Archive
{
    public class IconFileDatabase : IIconFileDatabase, IFileDatabase
    {
        public ComparablePath Pfad { get; }

        IFileSystem FileSystem { get; set; }
        public IconFileDatabase(IFileSystem fileSystem, ComparablePath tempFolderPfad, XmlSprachversion sprachversion, Action<string> logDebug)
        {
            Pfad = tempFolderPfad?.Combine("Icons_" + sprachversion.Kuerzel + ".db");
            LogDebug = logDebug;
            FileSystem = fileSystem;
        }

        public IconFileDatabase(Action<string> logging)
        {
            LogDebug = logging;
        }

        Action<string> LogDebug { get; set; }

        /// <summary>
        /// The database file is not deleted first, so entries from an earlier run stay and payload
        /// ids already present are skipped. LogDebug is invoked without a null check and must be
        /// set.
        /// </summary>
        public void CreateIconFileDatabase(XmlSprachversion sprachversion, List<ComparablePath> produktIcons)
        {
            var iconCounter = 0;
            using (var database = new EinbettbareLiteDatabase(Pfad?.NormalizedPath))
            {
                var col = database.GetCollection<FilePayload>();

                foreach (var kontaktIcon in sprachversion.KontaktLeiste.Icons)
                {
                    var standardpicture = kontaktIcon.Pfad?.GetFileName();
                    var hoverpicture = kontaktIcon.HoverPfad?.GetFileName();

                    // Counts from 1, so the error message names the icon's position in the contact
                    // bar.
                    iconCounter++;
                    // Both the normal and the hover icon are required. A missing name aborts the
                    // whole build with a DateiNichtGefunden error.
                    if (ComparablePath.IsNullOrEmpty(standardpicture))
                    {
                        throw ExceptionHelper.CreateTaskCanceledException(
                            $"Der Pfad für das Kontaktzeilen-Icon ({iconCounter}) in {sprachversion.Name} konnte nicht gefunden werden.", FehlerCodes.DateiNichtGefunden);
                    }

                    if (ComparablePath.IsNullOrEmpty(hoverpicture))
                    {
                        throw ExceptionHelper.CreateTaskCanceledException(
                            $"Der Pfad für das Kontaktzeilen-Hover-Icon ({iconCounter}) in {sprachversion.Name} konnte nicht gefunden werden.", FehlerCodes.DateiNichtGefunden);
                    }



                    LogDebug($"Füge Icons '{kontaktIcon.Pfad}' und '{kontaktIcon.HoverPfad}' hinzu.");

                    foreach (var iconPath in new[] {kontaktIcon.Pfad, kontaktIcon.HoverPfad})
                    {
                        //Für Icons immer die MD5-Methode anwenden
                        var md5 = FileDatabaseHelper.CreateMd5HashIdentifier(FileSystem, iconPath);
                        var filePayload = new FilePayload(iconPath?.NormalizedPath);
                        // A payload whose reduced name already exists is skipped, so the first
                        // icon with that name wins and its file is not uploaded again.
                        if (col.FindById(filePayload.PayloadIdentifier) == null)
                        {
                            database.FileStorage.Upload(md5, iconPath?.NormalizedPath);
                            filePayload.FileIdentifier = md5;
                            col.Insert(filePayload);
                        }
                    }
                }


                // Without product icons, only the contact-bar icons are stored. The method logs
                // the stored file names and returns early.
                if (produktIcons == null)
                {
                    LogDebug("Icons:");
                    foreach (var liteFileInfo in database.FileStorage.FindAll())
                    {
                        LogDebug(liteFileInfo.Filename);
                    }

                    return;
                }
                // Distinct drops repeated paths, and null or empty entries are skipped.
                foreach (var icon in produktIcons.Distinct())
                {
                    if (ComparablePath.IsNullOrEmpty(icon))
                    {
                        continue;
                    }
                    LogDebug($"Füge Icon '{icon}' hinzu.");

                    //Für Icons immer die MD5-Methode anwenden
                    var md5         = FileDatabaseHelper.CreateMd5HashIdentifier(FileSystem, icon);
                    var filePayload = new FilePayload(icon?.NormalizedPath);
                    if (col.FindById(filePayload.PayloadIdentifier) == null)
                    {
                        database.FileStorage.Upload(md5, icon?.NormalizedPath);
                        filePayload.FileIdentifier = md5;
                        col.Insert(filePayload);
                    }
                }
                LogDebug("Icons:");
                foreach (var filePayload in col.FindAll())
                {
                    LogDebug("Name: " +filePayload.FileName + ", Identifier: " + filePayload.FileIdentifier);
                }

                foreach (var liteFileInfo in database.FileStorage.FindAll())
                {
                    LogDebug("ID: " + liteFileInfo.Id + ", Name: " +liteFileInfo.Filename);
                }
            }
        }

        /// <summary>
        /// Any exception is logged and swallowed, so the caller receives the icons collected up to
        /// that point, possibly an empty list.
        /// </summary>
        public List<Icon> GetAllIcons(Stream stream)
        {
            var output = new List<Icon>();
            try
            {
                using (var database = new LiteDatabase(stream))
                {
                    var col = database.GetCollection<FilePayload>();
                    foreach (var filePayload in col.FindAll())
                    {
                        string name = filePayload.FileName;
                        var file = database.FileStorage.FindById(filePayload.FileIdentifier);
                        // A payload whose stored file is missing is logged and left out of the
                        // result.
                        if (file == null)
                        {
                            LogDebug($"Datei mit Name: '{name}' und Identifier: '{filePayload.FileIdentifier}' nicht gefunden");
                            continue;
                        }
                        byte[] data;
                        using (var stream1 = file.OpenRead())
                        {

                            data = FileHelper.ReadStreamToByteArray(stream1);
                        }
                        output.Add(new Icon(name, Convert.ToBase64String(data)));
                    }
                }
            }
            catch (Exception exception)
            {
                LogDebug($"Fehler beim Laden von Icons: {exception.Message}");

            }
            
            return output;
        }
    }
}
