/*
 * Asks the user what to do about a file that another process holds open, or answers Cancel without
 * asking when running silently. It first looks up the locking processes. If one is found, it
 * offers to kill the first of them (Yes), to go on without it (No) or to abort (Cancel). If none
 * is found, or the lookup fails, it falls back to a plain Retry/Cancel dialog. All texts come from
 * UebersetzungsHelper and are shown through the supplied ISetupExternalMethods, and each step is
 * reported through the two logging callbacks.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.WindowsTools;

namespace IxveNor.Setup.Ui.Extensions
{
    public static class DialogExtensions
    {
        #region Methoden

        public static DialogResult ShowFileIsBlockedDialog(this ISetupExternalMethods methods, ComparablePath path, bool isSilent, Action<string> logging, Action<string, Exception> exceptionLogging)
        {
            try
            {
                logging($"Ermittele blockierenden Prozess von '{path}'");

                // Any exception here, or from reading MainModule below, jumps to the outer catch,
                // so the caller still gets the Retry/Cancel dialog, or Cancel when silent.
                var locking = FileUtil.WhoIsLocking(path);
                if (locking.Any())
                {
                    // Only the first locking process is named and offered for termination; any
                    // further ones are ignored.
                    var process = locking.First();
                    logging("Name des blockierenden Prozesses: '" + process.MainModule.ModuleName + "'");
                    if (isSilent)
                    {
                        return DialogResult.Cancel;
                    }

                    var prozessName = process.MainModule.ModuleName;
                    var result = methods.ShowDialog(string.Format(UebersetzungsHelper.Uebersetzung("DateiIstDurchProzessGesperrt"), path, prozessName) + "\r\n" + UebersetzungsHelper.Uebersetzung("DateiIstDurchProzessGesperrtAktion") + "\r\n\r\n" + UebersetzungsHelper.Uebersetzung("DateiIstDurchProzessGesperrtJa") + "\r\n" + UebersetzungsHelper.Uebersetzung("DateiIstDurchProzessGesperrtNein") + "\r\n" + UebersetzungsHelper.Uebersetzung("DateiIstDurchProzessGesperrtAbbrechen") + "\r\n", UebersetzungsHelper.Uebersetzung("DateiIstGesperrtTitel"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Error);
                    if (result == DialogResult.Yes)
                    {
                        try
                        {
                            logging("Versuche Prozess '" + process.MainModule.ModuleName + "' zu beenden");
                            // Yes is returned even when Kill throws or the process is still
                            // running after the 5000 ms wait, so the caller has to check again
                            // whether the file is free.
                            process.Kill();
                            process.WaitForExit((int) TimeSpan.FromSeconds(5).TotalMilliseconds);
                        }
                        catch (Exception e)
                        {
                            exceptionLogging("Fehler beim beenden des Prozesses '" + prozessName + "'. Pfad: '" + process.MainModule.FileName + "' auf '" + process.MachineName + "'", e);
                        }
                    }

                    return result;
                }
            }
            catch (Exception e)
            {
                exceptionLogging("Fehler beim ermitteln des blockierenden Prozesses.", e);
            }

            if (isSilent)
            {
                return DialogResult.Cancel;
            }

            return methods.ShowDialog(string.Format(UebersetzungsHelper.Uebersetzung("DateiIstGesperrt"), path), UebersetzungsHelper.Uebersetzung("DateiIstGesperrtTitel"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
        }

        #endregion
    }
}
