/*
 * Database of installation-progress images that is created per language version and read from a
 * stream into image lists keyed by string.
 */
using System.Collections.Generic;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces.Archive
{
    public interface IInstallationImageFileDatabase : IFileDatabase
    {
        ComparablePath Pfad { get; }

        void CreateInstallationImageFileDatabase(XmlSprachversion sprachversion);

        Dictionary<string, List<InstallationsverlaufBild>> GetAllImages(System.IO.Stream stream);
    }
}
