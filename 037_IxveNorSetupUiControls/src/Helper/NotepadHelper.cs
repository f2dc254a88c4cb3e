/*
 * Opens Notepad as a separate process and uses user32 calls on its windows. They can set the
 * window title and put a message string into its Edit child control, so text can be shown without
 * a custom window.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace IxveNor.Setup.Ui.Controls.Helper
{
    public static class NotepadHelper
    {
        [DllImport("user32.dll")]
        private static extern int SetWindowText(IntPtr hWnd, string text);

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("User32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int uMsg, int wParam, string lParam);

        public static void ShowMessage(string message = null, string title = null)
        {
            Process p = Process.Start(new ProcessStartInfo("notepad.exe"));

            if (p != null)
            {
                // Blocks until Notepad is idle for input, so its main window handle exists before
                // it is used.
                p.WaitForInputIdle();

                if (!string.IsNullOrEmpty(title))
                {
                    SetWindowText(p.MainWindowHandle, title);
                }

                if (!string.IsNullOrEmpty(message))
                {
                    // A zero child-after handle starts the search at the first child of class
                    // Edit.
                    IntPtr child = FindWindowEx(p.MainWindowHandle, new IntPtr(0), "Edit", null);
                    SendMessage(child, 0x000C, 0, message);
                }
            }
        }
    }
}
