/*
 * Asks the Windows Restart Manager which processes hold one file. WhoIsLocking opens a session
 * under a fresh GUID key and registers the path as its only resource. It reads the affected
 * processes in two RmGetList calls and turns their ids into Process objects. The session is ended
 * in a finally block whether the listing succeeds or throws. The structs mirror the native layouts
 * the P/Invoke declarations expect, so their field order and sizes must stay as they are.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.WindowsTools
{
    /// <summary>
    /// Finds the processes that hold a file open, through the Windows Restart Manager. Off Windows
    /// the native library is missing and the call throws.
    /// </summary>
    public static class FileUtil
    {
        private const int RmRebootReasonNone = 0;
        /// <summary>
        /// Buffer lengths without the closing null character; the struct adds one to each.
        /// </summary>
        private const int CchRmMaxAppName = 255;
        private const int CchRmMaxSvcName = 63;
        /// <summary>
        /// Win32 ERROR_MORE_DATA: the caller's buffer is too small for the result.
        /// </summary>
        private const int ErrorMoreData = 234;

        /// <summary>
        /// The Restart Manager names a process by its id together with its start time.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;

            /// <summary>
            /// ByValTStr with SizeConst puts a fixed-length character array inline; with
            /// CharSet.Unicode these are UTF-16 characters, as in the native struct.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CchRmMaxAppName + 1)]
            public string strAppName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CchRmMaxSvcName + 1)]
            public string strServiceShortName;

            public int ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;

            /// <summary>
            /// Marshalled as a 4-byte Win32 BOOL, not a 1-byte bool, so the struct size matches.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmRegisterResources(uint pSessionHandle, uint nFiles, string[] rgsFilenames, uint nApplications, [In] RM_UNIQUE_PROCESS[] rgApplications, uint nServices, string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo, [In, Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);

        /// <summary>
        /// The processes that currently lock the file; empty when none does.
        /// </summary>
        public static List<Process> WhoIsLocking(ComparablePath path)
        {
            // A fresh key for each call gives each call its own session.
            var key = Guid.NewGuid().ToString();
            var processes = new List<Process>();

            // A non-zero result is a Win32 error code and no session exists yet, which is why this
            // check stands before the try block.
            var res = RmStartSession(out var handle, 0, key);
            if (res != 0)
            {
                throw new Exception("Could not begin restart session. Unable to determine file locker.");
            }

            try
            {
                uint pnProcInfo = 0;
                uint lpdwRebootReasons = RmRebootReasonNone;
                var resources = new[] { path.ToString() };

                // Only the file is registered: zero applications and zero services, passed as null
                // arrays.
                res = RmRegisterResources(handle, (uint)resources.Length, resources, 0, null, 0, null);
                if (res != 0)
                {
                    throw new Exception("Could not register resource.");
                }

                // The first call asks for the number of entries, the second fetches them.
                res = RmGetList(handle, out var pnProcInfoNeeded, ref pnProcInfo, null, ref lpdwRebootReasons);
                // With a capacity of 0, ERROR_MORE_DATA means at least one process holds the file;
                // a result of 0 means none does, and the empty list is returned.
                if (res == ErrorMoreData)
                {
                    var processInfo = new RM_PROCESS_INFO[pnProcInfoNeeded];
                    // On input pnProcInfo is the array's capacity; on output it is the number of
                    // entries written. For example, needed = 2 gives an array of 2 and a capacity
                    // of 2.
                    pnProcInfo = pnProcInfoNeeded;

                    res = RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, processInfo, ref lpdwRebootReasons);
                    if (res != 0)
                    {
                        throw new Exception("Could not list processes locking resource.");
                    }

                    // Bounded by the count from the second call, which may be lower than the array
                    // length.
                    for (var i = 0; i < pnProcInfo; i++)
                    {
                        try
                        {
                            processes.Add(Process.GetProcessById(processInfo[i].Process.dwProcessId));
                        }
                        catch (ArgumentException)
                        {
                            // the process has ended meanwhile
                        }
                    }
                }
                else if (res != 0)
                {
                    throw new Exception("Could not list processes locking resource. Failed to get size of result.");
                }
            }
            finally
            {
                // Runs after success and after every exception thrown above, so the session handle
                // is always released.
                RmEndSession(handle);
            }

            return processes;
        }
    }
}
