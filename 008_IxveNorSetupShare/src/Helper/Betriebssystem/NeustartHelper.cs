/*
 * Detects a pending Windows restart from three registry values and forces an immediate restart
 * through shutdown.exe. Each registry read has its own try block, so one failing read does not
 * stop the others and an unreadable value counts as no restart. The restart method starts shutdown
 * and polls for five seconds to see whether shutdown has begun. After that it shows a message
 * unless silent is set.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace IxveNor.Setup.Share.Helper.Betriebssystem
{
    public static class NeustartHelper
    {
        /// <summary>
        /// Zeigt anhand der Registry an, ob ein Neustart ausgeführt werden muss.
        /// </summary>
        public static bool SystemNeustartErforderlich
        {
            get
            {
                bool istUpdateAusstehend = false;
                bool istWindowsNeustartAusstehend1 = false;
                bool istWindowsNeustartAusstehend2 = false;

                try
                {
                    var statusUpdateExe = Convert.ToString(Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Updates", "UpdateExeVolatile", "0"));
                    // Only the strings 1, 2 or 3 count. The default "0" applies when the value is
                    // missing, and a missing key gives null, which Convert.ToString turns into an
                    // empty string.
                    istUpdateAusstehend = (statusUpdateExe == "1" || statusUpdateExe == "2" || statusUpdateExe == "3");
                }
                catch (Exception)
                {
                }

                try
                {
                    // The value only has to exist to count, whatever it contains.
                    istWindowsNeustartAusstehend1 = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Component Based Servicing", "RebootRequired", null) != null;
                }
                catch (Exception)
                {
                }
                try
                {
                    istWindowsNeustartAusstehend2 = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\WindowsUpdate\\Auto Update", "RebootRequired", null) != null;
                }
                catch (Exception)
                {
                }

                return istUpdateAusstehend | istWindowsNeustartAusstehend1 | istWindowsNeustartAusstehend2;
            }
        }

        /// <summary>
        /// Führt einen Neustart durch.
        /// </summary>
        public static void FuehreNeustartAus(string text, Action wennHeruntergefahrenWird, bool silent)
        {
            string shutdownCommand = @"shutdown.exe";
            // -r restarts, -f closes running applications without asking, and -t 0 removes the
            // delay.
            string shutdownArgument = @"-r -f -t 0";

            Process.Start(new ProcessStartInfo
            {
                FileName = shutdownCommand,
                Arguments = shutdownArgument,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            });

            var timer = new Stopwatch();
            timer.Start();

            // This busy-waits without sleeping. While Environment.HasShutdownStarted is true, the
            // callback runs on every pass, so it can be invoked many times within the five
            // seconds.
            while (timer.Elapsed < TimeSpan.FromSeconds(5))
            {
                if (Environment.HasShutdownStarted)
                {
                    wennHeruntergefahrenWird.Invoke();
                }
            }

            timer.Stop();

            if (!silent)
            {
                // Reached only after the five-second wait, and skipped in silent mode.
                MessageBox.Show(text, "IxveNor Setup", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }
    }
}
