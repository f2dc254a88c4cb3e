/*
 * Plain data record for a running process: id, name, associated package, parent flag and the
 * underlying Process object.
 */
using System.Diagnostics;

namespace IxveNor.Setup.Manager.Models.Runtime
{
    public class WindowsProcess
    {
        public int ProcessId { get; set; }

        public string ProcessName { get; set; }

        public string AssociatedPackage { get; set; }

        public bool HasParentProcess { get; set; }

        public Process ActualProcess { get; set; }
    }
}
