/*
 * Exposes a single call that returns an OperatingSystem description.
 */
using System;

namespace IxveNor.Setup.Share.Interfaces
{
    public interface ISystem 
    {
        OperatingSystem GetOperatingSystem();
    }
}
