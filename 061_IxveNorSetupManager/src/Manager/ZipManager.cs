/*
 * Opens and writes zip archives through Ionic.Zip, using IFileSystemManager for existence checks
 * and folder creation. Open passes a ZipFile for an existing file to a callback and returns false
 * when the file is missing or when opening or the callback throws. Save replaces one named entry
 * in an archive and creates the archive and its folder when needed. Errors are logged rather than
 * thrown.
 */
using Ionic.Zip;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Models.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Manager
{
    public class ZipManager : IZipManager
    {
        #region Constructors

        public ZipManager(ILogger logger, IFileSystemManager fileSystemManager)
        {
            this.FileSystemManager = fileSystemManager;
            Logger = logger;
        }

        #endregion Constructors

        #region Properties

        private IFileSystemManager FileSystemManager { get; }
        private ILogger Logger { get; }

        #endregion Properties

        #region Methods

        public async Task<bool> Open(IComparablePath path, Action<ZipFile> openedAction)
        {
            // A missing file returns false without any log entry.
            if (!this.FileSystemManager.FileExists(path)) return false;

            try
            {
                Logger.LogDebug("Öffne Zip-Archiv in '{path}'.", path);
                var zip = new ZipFile(path.NormalizedPath);
                // The callback runs synchronously inside the try, so an exception it throws is
                // logged and turns the result into false.
                openedAction.Invoke(zip);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Die Datei '{path}' konnte nicht geöffnet werden.", path);
            }

            await Task.Yield();
            return false;
        }

        public async Task<bool> Save(IComparablePath configPath, string entryName, Stream xmlStream)
        {
            try
            {
                if (!this.FileSystemManager.DirectoryExists(configPath.GetDirectoryName()))
                {
                    await this.FileSystemManager.DirectoryCreateAsync(configPath.GetDirectoryName());
                }

                // On a path that does not exist yet, this starts an empty archive that Save then
                // writes to that path.
                using (ZipFile zipFile = new ZipFile(configPath.NormalizedPath))
                {
                    if (zipFile.ContainsEntry(entryName))
                    {
                        // AddEntry throws when the name is already present, so the old entry has
                        // to be removed first.
                        zipFile.RemoveEntry(entryName);
                    }

                    var entry = zipFile.AddEntry(entryName, xmlStream);
                    // The archive reads xmlStream only at this point, so the stream must stay open
                    // and positioned at the XML data until Save returns.
                    zipFile.Save();
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Fehler beim erzeugen der Zip-Datei '{configPath}'", configPath);
            }

            return false;
        }

        #endregion Methods
    }
}
