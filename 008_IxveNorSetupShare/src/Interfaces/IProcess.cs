using System.Diagnostics;

namespace IxveNor.Setup.Share.Interfaces
{
    /// <summary>
    /// Process start wrapper so that launching external programs can be replaced in tests.
    /// </summary>
    internal interface IProcess
    {
        /// <summary>
        /// startet Prozess mit der übertragenen Startinfo
        /// </summary>
        /// <param name="startInfo"></param>
        /// <param name="logging"></param>
        /// <returns></returns>
        int Start(ProcessStartInfo startInfo, System.Action<string, System.Exception> logging);
    }
}
