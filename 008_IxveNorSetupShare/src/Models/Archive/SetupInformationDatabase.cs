/*
 * Writes the setup description built from a builder model into a LiteDB file named
 * SetupInformationen.db in the temp folder. Installer and uninstaller variants share that path.
 * Each call deletes the existing file and inserts a single record with id 0, so the second call
 * replaces what the first wrote. Each method returns the object it stored.
 */
using System.IO;
using LiteDB;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Interfaces.Builder;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Archive
{
    public class SetupInformationDatabase : ISetupInformationDatabase, IFileDatabase
    {
        public ComparablePath Pfad { get; }

        public IInstallerSetup CreateSetupInformationDatabase(IBuilderSetup model)
        {
            // Deleting first makes the new database hold only this record, so an insert with id 0
            // cannot meet an existing document with that id.
            if (Pfad?.Exists() == true)
            {
                File.Delete(Pfad?.NormalizedPath);
            }

            using (var database = new EinbettbareLiteDatabase(Pfad?.NormalizedPath))
            {
                
                // Get setup collection
                var col = database.GetCollection<InstallerSetup>();

                var information = new InstallerSetup(model);
                // Id 0 is a fixed key, which leaves exactly one setup record in the collection.
                col.Insert(0, information);
                return information;
            }
        }

        public IUninstallerSetup CreateUninstallerSetupInformationDatabase(IBuilderSetup model)
        {
            // This is the same file the installer method writes, so an installer database written
            // earlier at this path is removed here.
            if (Pfad?.Exists() == true)
            {
                File.Delete(Pfad?.NormalizedPath);
            }

            using (var database = new EinbettbareLiteDatabase(Pfad?.NormalizedPath))
            {
                
                // Get setup collection
                var col = database.GetCollection<UninstallerSetup>();

                var information = new UninstallerSetup(model);
                col.Insert(0, information);
                return information;
            }
        }

        public SetupInformationDatabase(ComparablePath tempFolderPfad)
        {
            Pfad = tempFolderPfad?.Combine("SetupInformationen.db");
        }
    }
}
