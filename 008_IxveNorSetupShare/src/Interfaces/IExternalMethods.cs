using System;
using System.Diagnostics;

namespace IxveNor.Setup.Share.Interfaces
{
    /// <summary>
    /// Schnittstelle als allgemeine Provider.
    /// </summary>
    public interface IExternalMethods
    {
        /// <summary>
        /// Groups the providers in one place, so each can be replaced as a whole.
        /// </summary>
        IFileSystem FileSystem { get; set; }

        IXml Xml { get; set; }

        IAssembly Assembly { get; set; }

        IZip Zip { get; set; }

        IJson Json { get; set; }

        ILogging Logging { get; set; }

        Process StartProcess(ProcessStartInfo info);

        /// <summary>
        /// Wartet bis der angegebene Process beendet wird.
        /// </summary>
        /// <param name="process">
        /// Der Process.
        /// </param>
        /// <returns>
        /// <para>0, wenn der Process nicht mehr läuft.</para>
        /// <para>int.MinValue wenn der Process normal beendet wurde.</para>
        /// <para>int.MinValue + 1 wenn der Process abgebrochen wurde.</para>
        /// </returns>
        int ProcessWaitForExit(Process process);

        /// <summary>
        /// Starts a process and passes its output and errors to logging. It returns an int.
        /// </summary>
        int StarteUndLoggeProzess(ProcessStartInfo info, Action<string, Exception> logging);
    }
}
