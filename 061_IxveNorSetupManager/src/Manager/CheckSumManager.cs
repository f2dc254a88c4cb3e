/*
 * Computes a file's MD5 digest as 32 lowercase hex characters, reading the file through the system
 * manager. Any failure while opening or hashing yields an empty string instead of an exception.
 */
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Models.Interfaces;

using System.Security.Cryptography;

namespace IxveNor.Setup.Manager.Manager
{
    public class CheckSumManager : ICheckSumManager
    {
        private ISystemManager SystemManager { get; }

        public CheckSumManager(ISystemManager systemManager)
        {
            this.SystemManager = systemManager;
        }

        public async Task<string> GetCheckSum(IComparablePath path)
        {
            try
            {
                using (var md5 = MD5.Create())
                {
                    using (var stream = this.SystemManager.OpenFileToRead(path))
                    {
                        string hash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                        return hash;
                    }
                }
            }
            catch
            {
            }

            // Only reached after a failure; a successful hash returns synchronously.
            await Task.Yield();
            return string.Empty;
        }
    }
}
