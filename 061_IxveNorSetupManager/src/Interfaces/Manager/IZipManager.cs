using Ionic.Zip;
using IxveNor.Setup.Models.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    /// <summary>
    /// Wraps DotNetZip archives.
    /// </summary>
    public interface IZipManager
    {
        /// <summary>
        /// The archive is only open while the action runs; do not keep the ZipFile reference after
        /// the action returns.
        /// </summary>
        Task<bool> Open(IComparablePath path, Action<ZipFile> openedAction);

        /// <summary>
        /// Stores a xmlStream in a zip-file (replaces existing ones).
        /// </summary>
        /// <param name="configPath">The path to zip file.</param>
        /// <param name="entryName">The name of the inner file name.</param>
        /// <param name="xmlStream">Stream of the xml file to pack.</param>
        /// <returns><c>true</c> if the operation was a success else <c>false</c>.</returns>
        Task<bool> Save(IComparablePath configPath, string entryName, Stream xmlStream);
    }
}
