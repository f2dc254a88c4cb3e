/*
 * Icon database that is created from a language version and a list of product icon paths, and is
 * later read back as icons from a stream.
 */
using System.Collections.Generic;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces.Archive
{
    public interface IIconFileDatabase: IFileDatabase
    {
        ComparablePath Pfad { get; }

        void CreateIconFileDatabase(XmlSprachversion sprachversion, List<ComparablePath> produktIcons);

        List<Icon> GetAllIcons(System.IO.Stream stream);
    }
}
