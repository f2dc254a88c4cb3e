using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace IxveNor.Setup.Manager.Manager.Installation
{
    /// <summary>
    /// Finds the process that started another one, through the process' basic information
    /// (NtQueryInformationProcess).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ParentProcess
    {
        // These members must match PROCESS_BASIC_INFORMATION.
        internal IntPtr Reserved1;
        internal IntPtr PebBaseAddress;
        internal IntPtr Reserved2_0;
        internal IntPtr Reserved2_1;
        internal IntPtr UniqueProcessId;
        internal IntPtr InheritedFromUniqueProcessId;

        [DllImport("ntdll.dll")]
        private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass, ref ParentProcess processInformation, int processInformationLength, out int returnLength);

        /// <summary>
        /// The parent of the process with this id; null when it no longer runs.
        /// </summary>
        public static Process GetParentProcess(int id)
        {
            var process = Process.GetProcessById(id);
            var basicInformation = new ParentProcess();
            var status = NtQueryInformationProcess(process.Handle, 0, ref basicInformation, Marshal.SizeOf(basicInformation), out _);
            if (status != 0)
            {
                throw new System.ComponentModel.Win32Exception(status);
            }

            try
            {
                return Process.GetProcessById(basicInformation.InheritedFromUniqueProcessId.ToInt32());
            }
            catch (ArgumentException)
            {
                // The parent process is not running anymore.
                return null;
            }
        }
    }
}
