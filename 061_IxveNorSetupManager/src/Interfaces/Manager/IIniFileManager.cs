/*
 * Declares reading an INI file into IniData, either awaited or blocking, and writing several files
 * at once from a map of path to data.
 */
using IniParser.Model;
using IxveNor.Setup.Models.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    public interface IIniFileManager
    {
        Task<IniData> Read(IComparablePath path);
        IniData ReadSync(IComparablePath path);
        Task<bool> Write(Dictionary<IComparablePath, IniData> newIniFileData);
    }
}
