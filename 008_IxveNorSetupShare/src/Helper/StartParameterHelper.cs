/*
 * Extension methods that report whether a command-line switch is present in a list or array of
 * arguments. Each builds the switch as a slash followed by the StartParameter value's text and
 * compares whole arguments ignoring case. A switch that differs only in case matches, while one
 * with extra text after it does not.
 */
using System.Collections.Generic;
using System.Linq;

using IxveNor.Setup.Share.Enum;

namespace IxveNor.Setup.Share.Helper
{
    public static class StartParameterHelper
    {
        #region Public Methods

        public static bool MussTempfadWaehlen(this List<string> args)
        {
            // args must not be null, because Enumerable.Contains throws ArgumentNullException on a
            // null source.
            return args.Contains(("/" + StartParameter.TemppfadAuswahl).ToString(), System.StringComparer.InvariantCultureIgnoreCase);
        }

        public static bool TestModusAktiv(this List<string> args)
        {
            return args.Contains(("/" + StartParameter.TestMode).ToString(), System.StringComparer.InvariantCultureIgnoreCase);
        }

        public static bool TestModusAktiv(this string[] args)
        {
            return args.Contains($"/{StartParameter.TestMode}", System.StringComparer.InvariantCultureIgnoreCase);
        }

        public static bool IsSilent(this List<string> args)
        {
            return args.Contains(("/" + StartParameter.Silent).ToString(), System.StringComparer.InvariantCultureIgnoreCase);
        }

        public static bool IsSilent(this string[] args)
        {
            return args.Contains($"/{StartParameter.Silent}", System.StringComparer.InvariantCultureIgnoreCase);
        }

        public static bool IsUninstall(this List<string> args)
        {
            return args.Contains(("/" + StartParameter.Uninstall).ToString(), System.StringComparer.InvariantCultureIgnoreCase);
        }

        public static bool IsUninstall(this string[] args)
        {
            return args.Contains($"/{StartParameter.Uninstall}", System.StringComparer.InvariantCultureIgnoreCase);
        }

        public static bool ManualDeleteFiles(this string[] args)
        {
            return args.Contains($"/{StartParameter.DateienNichtEntfernen}", System.StringComparer.InvariantCultureIgnoreCase);
        }

        public static bool WaehleInstallationspfad(this string arg)
        {
            // Checks one argument for a prefix made of a slash, the InstallPath text and "=", so
            // the path value follows the equals sign; a null argument gives false.
            return arg?.StartsWith("/" + StartParameter.InstallPath + "=", System.StringComparison.InvariantCultureIgnoreCase) ?? false;
        }

        public static bool OhneSicherung(this string[] args)
        {
            // Lowering the switch text makes no difference here, since the comparer ignores case
            // anyway.
            return args.Contains(("/" + StartParameter.NoBackup).ToLower(), System.StringComparer.InvariantCultureIgnoreCase);
        }

        #endregion Public Methods
    }
}
