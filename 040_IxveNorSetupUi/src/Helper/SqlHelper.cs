/*
 * Checks a password against the Windows password policy through the Netapi32 function
 * NetValidatePasswordPolicy, and offers SecureString helpers. ValidatePassword copies the password
 * into a BSTR inside NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG, marshals that struct to unmanaged
 * memory and calls the API as a password-change check. It then reads ValidationStatus from the
 * output buffer and frees every buffer in a finally block. PasswortEntsprichtRichtlinien turns the
 * returned status into a yes or no answer.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Runtime.InteropServices;
using System.Security;
using IxveNor.Setup.Ui.Models;

namespace IxveNor.Setup.Ui.Helper
{
    public static class SqlHelper
    {
        #region NetStructsAndEnums

        /// <summary>
        /// Only the status codes the code compares against are listed. Any other value returned by
        /// the API still fits the uint and falls through to the final return of
        /// PasswortEntsprichtRichtlinien.
        /// </summary>
        public enum NET_API_STATUS : uint
        {
            NERR_Success = 0,
            NERR_BadPassword = 2203,
            NERR_PasswordTooShort = 2245,
            NERR_PasswordTooLong = 2703,
            NERR_PasswordNotComplexEnough = 2704,
        }

        private enum NET_VALIDATE_PASSWORD_TYPE
        {
            NetValidateAuthentication = 1,
            NetValidatePasswordChange,
            NetValidatePasswordReset
        }

        /// <summary>
        /// Sequential layout keeps the field order the native call expects; reordering or adding
        /// fields in these structs shifts every following offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct NET_VALIDATE_PERSISTED_FIELDS
        {
            public UInt32 PresentFields;
            public System.Runtime.InteropServices.ComTypes.FILETIME PasswordLastSet;
            public System.Runtime.InteropServices.ComTypes.FILETIME BadPasswordTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME LockoutTime;
            public UInt32 BadPasswordCount;
            public UInt32 PasswordHistoryLength;
            public IntPtr PasswordHistory;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct NET_VALIDATE_PASSWORD_HASH
        {
            public uint Length;
            public IntPtr Hash;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG
        {
            public NET_VALIDATE_PERSISTED_FIELDS InputPersistedFields;
            public IntPtr ClearPassword;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string UserAccountName;
            public NET_VALIDATE_PASSWORD_HASH HashedPassword;
            /// <summary>
            /// Marshalled as one byte to match the native BOOLEAN, instead of the default four-byte
            /// BOOL.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public Boolean PasswordMatched;

        }

        private struct NET_VALIDATE_OUTPUT_ARG
        {
            public NET_VALIDATE_PERSISTED_FIELDS ChangedPersistedFields;
            public NET_API_STATUS ValidationStatus;
        }

        #endregion NetStructsAndEnums

        #region NetPinvoke

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern NET_API_STATUS NetValidatePasswordPolicyFree(ref IntPtr OutputArg);

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern NET_API_STATUS NetValidatePasswordPolicy(
            [MarshalAs(UnmanagedType.LPWStr)] string ServerName,
            IntPtr Qualifier,
            NET_VALIDATE_PASSWORD_TYPE ValidationType,
            IntPtr InputArg,
            ref IntPtr OutputArg);

        #endregion NetPinvoke

        /// <summary>
        /// Returns false if either argument is null, so two null strings are not equal, and skips
        /// the copy when the lengths differ. Otherwise both are copied to BSTRs, read into managed
        /// strings and compared ordinally with string.Equals. The finally block zeroes and frees
        /// whichever BSTR was created, even if the second copy throws.
        /// </summary>
        public static bool SecureStringEqual(this SecureString secureString1, SecureString secureString)
        {
            if (secureString1 == null || secureString == null)
            {
                return false;
            }

            if (secureString1.Length != secureString.Length)
            {
                return false;
            }


            IntPtr valuePtr1 = IntPtr.Zero;
            IntPtr valuePtr2 = IntPtr.Zero;

            try
            {
                valuePtr1 = Marshal.SecureStringToBSTR(secureString1);
                valuePtr2 = Marshal.SecureStringToBSTR(secureString);

                string string1 = Marshal.PtrToStringBSTR(valuePtr1);
                string string2 = Marshal.PtrToStringBSTR(valuePtr2);

                return string1.Equals(string2);
            }
            finally
            {
                // Zero-out the unmanaged memory during the SecureString, otherwise we expose a memory leak where it is garbage collected.
                if (valuePtr1 != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(valuePtr1);
                }

                if (valuePtr2 != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(valuePtr2);
                }
            }
        }

        /// <summary>
        /// Only the four listed failure codes give false; NERR_Success and every other status,
        /// including values outside the enum, give true.
        /// </summary>
        public static bool PasswortEntsprichtRichtlinien(NET_API_STATUS status)
        {
            switch (status)
                {
                    case NET_API_STATUS.NERR_Success:
                        return true;
                    case NET_API_STATUS.NERR_BadPassword:
                    case NET_API_STATUS.NERR_PasswordNotComplexEnough:
                    case NET_API_STATUS.NERR_PasswordTooLong:
                    case NET_API_STATUS.NERR_PasswordTooShort:
                        return false;
                }

            return true;
        }

        /// <summary>
        /// Copies the contents into an unmanaged Unicode buffer, builds a managed string from it
        /// and zero-frees the buffer in finally; the returned string is an ordinary managed copy.
        /// </summary>
        public static string SecureStringToString(this SecureString value)
        {
            IntPtr valuePtr = IntPtr.Zero;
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

        /// <summary>
        /// Both public overloads pass null for the other form, so SetzeInputPointer sets
        /// ClearPassword from exactly one source.
        /// </summary>
        public static NET_API_STATUS ValidatePassword(this Engine engine, string password)
        {
            return ValidatePassword(engine, password, null);
        }

        public static NET_API_STATUS ValidatePassword(this Engine engine, System.Security.SecureString password)
        {
            return ValidatePassword(engine, null, password);
        }

        /// <summary>
        /// The result has two layers: a failing call status is returned as is, while a successful
        /// call returns the policy verdict stored in the output structure. Any exception is logged
        /// and reported as NERR_Success, so PasswortEntsprichtRichtlinien then accepts the
        /// password.
        /// </summary>
        private static NET_API_STATUS ValidatePassword(this Engine engine, string password, System.Security.SecureString passwordSecure)
        {
            NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG inputArgs = new NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG();
            IntPtr outputPtr = IntPtr.Zero;
            IntPtr inputPtr = IntPtr.Zero;

            try
            {
                SetzeInputPointer(password, passwordSecure, ref inputArgs, ref inputPtr);

                //The server name is not needed bevause we are doing a local machine validation
                NET_API_STATUS status = NetValidatePasswordPolicy(inputPtr, ref outputPtr);
                // The output buffer is read only when the call itself succeeded; otherwise the
                // call status is returned without touching outputPtr.
                if (status == NET_API_STATUS.NERR_Success)
                {
                    return HoleValidationStatus(outputPtr);
                }

                return status;
            }
            catch (Exception ex)
            {
                // Wir können die Validierung bei einem Problem nicht durchführen, also sagen wir, es ist OK.
                engine.Methoden.Logging.Exception("Passwort Validierung konnte nicht durchgeführt werden..Fehler: " + ex, ex);
                return NET_API_STATUS.NERR_Success;
            }
            finally
            {
                // Runs on success, early return and exception alike. FreeVariables skips any
                // pointer still at zero, for example when SetzeInputPointer threw before
                // allocating.
                FreeVariables(outputPtr, inputPtr, inputArgs);
            }
        }

        /// <summary>
        /// A null or empty plain password with no SecureString leaves ClearPassword at zero. The
        /// struct is taken by ref so that the caller's copy keeps the BSTR pointer, which
        /// FreeVariables later zero-frees.
        /// </summary>
        private static void SetzeInputPointer(
            string password,
            System.Security.SecureString passwordSecure,
            ref NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG inputArgs,
            ref IntPtr inputPointer)
        {
            // PasswordMatched muss hier angehakt werden, ansonsten kann die Validierung nicht durchgeführt werden.
            // (sonst bekommt man die Folgemeldung: "Due to beeing executed in the wrong NDR format, the validation of the password couldn't be verified.")
            inputArgs.PasswordMatched = true;

            if (!String.IsNullOrEmpty(password))
            {
                inputArgs.ClearPassword = Marshal.StringToBSTR(password);
            }

            if (passwordSecure != null)
            {
                inputArgs.ClearPassword = Marshal.SecureStringToBSTR(passwordSecure);
            }

            // The struct is copied into newly allocated unmanaged memory; fDeleteOld is false
            // because that memory holds no earlier structure to release.
            inputPointer = Marshal.AllocHGlobal(Marshal.SizeOf(inputArgs));
            Marshal.StructureToPtr(inputArgs, inputPointer, false);
        }

        private static NET_API_STATUS HoleValidationStatus(IntPtr outputPointer)
        {
            NET_VALIDATE_OUTPUT_ARG outputArgs = (NET_VALIDATE_OUTPUT_ARG)Marshal.PtrToStructure(outputPointer, typeof(NET_VALIDATE_OUTPUT_ARG));
            return outputArgs.ValidationStatus;
        }

        /// <summary>
        /// inputArgs arrives by value but carries the BSTR pointer that SetzeInputPointer stored,
        /// so the password buffer is zeroed and freed here. The output is released with the API's
        /// own free function and the input block with FreeHGlobal.
        /// </summary>
        private static void FreeVariables(IntPtr outputPointer, IntPtr inputPointer, NET_VALIDATE_PASSWORD_CHANGE_INPUT_ARG inputArgs)
        {
            if (outputPointer != IntPtr.Zero)
            {
                NetValidatePasswordPolicyFree(ref outputPointer);
            }

            if (inputArgs.ClearPassword != IntPtr.Zero)
            {
                Marshal.ZeroFreeBSTR(inputArgs.ClearPassword);
            }

            if (inputPointer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(inputPointer);
            }
        }

        /// <summary>
        ///     Enables .NET to marshall the call
        /// </summary>
        private static NET_API_STATUS NetValidatePasswordPolicy(IntPtr InputArg, ref IntPtr OutputArg)
        {
            //Local machine validation - use ConnectedServer for domain controler
            //and only pass the computer name if the user is not in a domain.
            return NetValidatePasswordPolicy(
                UserPrincipal.Current.Context.ConnectedServer,
                IntPtr.Zero,
                NET_VALIDATE_PASSWORD_TYPE.NetValidatePasswordChange,
                InputArg,
                ref OutputArg);
        }
    }
}
