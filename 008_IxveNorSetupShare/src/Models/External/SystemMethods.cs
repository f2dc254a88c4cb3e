/*
 * Returns the running operating system's version information from Environment.OSVersion to callers
 * of ISystem.
 */
using IxveNor.Setup.Share.Interfaces;
using System;
namespace IxveNor.Setup.Share.Models.External
{
    public class SystemMethods : ISystem
    {
        public OperatingSystem GetOperatingSystem()
        {
            return Environment.OSVersion;
        }
    }
}
