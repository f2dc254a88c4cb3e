/*
 * Collects a new SQL password twice, checks that both entries match, validates it through
 * externProgramsManager against the password policy, and on success stores it as a plain string in
 * the installation options before moving to the open-process check page. On a mismatch or a policy
 * failure it sets PasswordErrorText and raises change notification so the view can show the
 * message, and the page stays put. Password and PasswordRepeat must be set by the view before
 * GoToNextStep runs. The two helper methods copy SecureString contents into unmanaged memory and
 * zero that memory afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Manager.Manager.Installation;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Translation.Text;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class ChangeSqlPasswordViewModel : BaseViewModel
    {
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }

        private ILogger Logger { get; }

        public ChangeSqlPasswordViewModel(IAppManager appManager, ILogger logger, ISetupRuntimeConfiguration configuration, IExternProgramsManager externProgramsManager)
        {
            RuntimeConfiguration = configuration;

            Logger = logger;

            // Returns to program selection without reading or clearing the entered passwords.
            BackToOptions = new RelayCommand(o => appManager.NavigateTo<ProgramSelectorViewModel>());
            GoToNextStep = new RelayCommand(async o =>
            {
                // The match check runs before any policy check, so mismatched entries never reach
                // ValidatePassword. A null in either box also ends here, because SecureStringEqual
                // returns false for null.
                if (!SecureStringEqual(Password, PasswordRepeat))
                {
                    PasswordErrorText = Uebersetzung.TT("Die eingegebenen Passwörter stimmen nicht überein.");
                    // PasswordErrorText has a private setter that raises no notification itself,
                    // so each error path raises PropertyChanged by hand.
                    OnPropertyChanged(nameof(PasswordErrorText));
                    return;
                }

                // status is computed once and used twice: for the policy decision and, on failure,
                // to pick the message.
                var status = externProgramsManager.ValidatePassword(Password);
                if (await externProgramsManager.MetPasswordPolicy(status))
                {
                    // The conversion happens only after the policy check passed, so the options
                    // receive the plain string only for an accepted password.
                    RuntimeConfiguration.GetInstallationOptions().SqlPassword = SecureStringToString(Password);
                    appManager.NavigateTo<CheckOpenProcessesViewModel>();
                }
                else
                {
                    // Statuses not listed here set no new text, so the previous message stays
                    // while the notification still fires.
                    switch (status)
                    {
                        case ExternProgramsManager.NET_API_STATUS.NERR_PasswordNotComplexEnough:
                            PasswordErrorText = Uebersetzung.TT("Das eingegebene Passwort ist nicht komplex genug.");
                            break;
                        case ExternProgramsManager.NET_API_STATUS.NERR_BadPassword:
                            PasswordErrorText = Uebersetzung.TT("Das eingegebene Passwort ist ungültig.");
                            break;
                        case ExternProgramsManager.NET_API_STATUS.NERR_PasswordTooLong:
                            PasswordErrorText = Uebersetzung.TT("Das eingegebene Passwort ist zu lang.");
                            break;
                        case ExternProgramsManager.NET_API_STATUS.NERR_PasswordTooShort:
                            PasswordErrorText = Uebersetzung.TT("Das eingegebene Passwort ist zu kurz.");
                            break;
                    }
                    OnPropertyChanged(nameof(PasswordErrorText));
                }
            });
        }

        public ICommand BackToOptions { get; }

        public ICommand GoToNextStep { get; }

        public SecureString Password { get; set; }

        public SecureString PasswordRepeat { get; set; }

        public string PasswordErrorText { get; private set; }

        /// <summary>
        /// Copies the SecureString into unmanaged Unicode memory and builds a managed string from
        /// it. The finally block zeroes and frees that buffer whether or not the read succeeded.
        /// </summary>
        public string SecureStringToString(SecureString value)
        {
            var valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        private bool SecureStringEqual(SecureString secureString1, SecureString secureString)
        {
            if (secureString1 == null
                || secureString == null)
            {
                return false;
            }
            // The length check returns early, so lengths 8 and 9 give false without making any
            // unmanaged copies.
            if (secureString1.Length != secureString.Length)
            {
                return false;
            }

            var secureString1BstrPtr = IntPtr.Zero;
            var secureStringBstrPtr = IntPtr.Zero;
            try
            {
                secureString1BstrPtr = Marshal.SecureStringToBSTR(secureString1);
                secureStringBstrPtr = Marshal.SecureStringToBSTR(secureString);
                var str1 = Marshal.PtrToStringBSTR(secureString1BstrPtr);
                var str2 = Marshal.PtrToStringBSTR(secureStringBstrPtr);
                // string.Equals compares ordinally and is case sensitive, so "Abc" and "abc" count
                // as different.
                return str1.Equals(str2);
            }
            finally
            {
                // A pointer stays IntPtr.Zero if its conversion threw before assignment, so only
                // BSTRs that were actually allocated get zeroed and freed.
                if (secureString1BstrPtr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(secureString1BstrPtr);
                }

                if (secureStringBstrPtr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(secureStringBstrPtr);
                }
            }
        }
    }
}
