using IxveNor.Setup.Models.Interfaces;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    /// <summary>
    /// Provides a method to calculate a checksum.
    /// </summary>
    public interface ICheckSumManager
    {
        /// <summary>
        /// Calculates the checksum of a file.
        /// </summary>
        /// <param name="path">The path to the file whose checksum shall be calculated.</param>
        /// <returns>A maybe empty checksum.</returns>
        Task<string> GetCheckSum(IComparablePath path);
    }
}
