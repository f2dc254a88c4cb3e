using IxveNor.Setup.Models.Enums.Builder;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.XML.Parsing.Builder.Branding;
using System;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    /// <summary>
    /// Manages the (de-/)compression (of the Zip-files).
    /// </summary>
    public interface ICompressManager
    {
        /// <summary>
        /// Extracts an archive into the target directory; the result tells whether it succeeded
        /// instead of throwing.
        /// </summary>
        Task<bool> DecompressFile(IComparablePath path, IComparablePath targetDirectory);

        /// <summary>
        /// Compresses a file into an compressed archive.
        /// </summary>
        /// <param name="sourceFileName">The path of a file or directory in which the installation files are located.</param>
        /// <param name="targetFileName">The complete target filename.</param>
        /// <param name="innerArchiveFileName">The complete target filename for the inner archive.</param>
        /// <returns><c>true</c> if the operation was a success else <c>false</c>.</returns>
        Task<bool> CompressFile(IComparablePath sourceFileName, IComparablePath targetFileName, string innerArchiveFileName);

        /// <summary>
        /// Set Compression behavior.
        /// </summary>
        /// <param name="level">Choosen compression level.</param>
        /// <param name="method">Choosen compression method.</param>
        /// <param name="wordSize">The choosen compression wordSize.</param>
        void SetCompression(CompressionLevel level, CompressionMethod method, int? wordSize);

        /// <summary>
        /// Compresses and creates the self extracting archive from the given information.
        /// </summary>
        /// <param name="sourceDirectory">The directory containing the files.</param>
        /// <param name="targetFileName">The final filename.</param>
        /// <param name="version">The version of the package to store as attribute of the exe file.</param>
        /// <param name="branding">Branding data for the package.</param>
        /// <returns><c>true</c> if the operation was a success else <c>false</c>.</returns>
        Task<bool> CreateSelfExtractingArchive(IComparablePath sourceDirectory, string targetFileName, Version version, Branding branding);
    }
}
