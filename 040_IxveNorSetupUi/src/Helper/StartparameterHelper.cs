using System;
using System.Linq;
using System.Text;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Helper
{
    /// <summary>
    /// Rebuilds the install path from the command line when a path with spaces was split over
    /// several arguments.
    /// </summary>
    public static class StartparameterHelper
    {
        /// <summary>
        /// Prüft, ob hinter dem /Dir=... mehr als ein Kommandozeilenargument steht und fügt diese dann zum Installations-Pfad hinzu
        /// Beispielstart:  setupDE_20_10_x86_prg dir=c:\temp\Das ist die 1. Grobprüfung- Test (der neue Setup)
        /// </summary>
        public static ComparablePath HoleInstallPath(string[] args)
        {
            var sbDir = new StringBuilder();

            foreach (var arg in args)
            {
                if (IxveNor.Setup.Share.Helper.StartParameterHelper.WaehleInstallationspfad(arg))
                {
                    // Cuts the "/<InstallPath>=" prefix by its length, which assumes the matching
                    // argument starts with exactly that text.
                    var installPath = arg.Substring(("/" + Share.Enum.StartParameter.InstallPath + "=").Length);
                    // An argument that starts with a quote was passed whole, so no further
                    // arguments are joined onto it.
                    var hasQuote = arg?.StartsWith("\"") == true;
                    sbDir.Append(installPath.Trim('"').Trim());

                    if (hasQuote)
                    {
                        break;
                    }

                    continue;
                }

                // Once a path is collected, the next argument starting with "/" ends it, because
                // it is the next start parameter.
                if (!string.IsNullOrEmpty(sbDir.ToString()) && arg?.StartsWith("/") == true)
                {
                    //wurde der installationpath gefunden und nun geht der zweite Starparameter los dann wollen wir nicht weiter gehen
                    break;
                }

                // Each following part is joined with a single space, e.g. "c:\temp\Das" and "ist"
                // become "c:\temp\Das ist".
                if (!string.IsNullOrEmpty(sbDir.ToString()) && arg?.TrimStart(' ')?.StartsWith("/") == false)
                {
                    string pfadteil = arg.TrimEnd('\"').TrimEnd();
                    if (pfadteil?.StartsWith(" ") == false)
                    {
                        pfadteil = " " + pfadteil;
                    }

                    sbDir.Append(pfadteil);
                }
            }


            // With no matching argument the path is built from an empty string.
            var path = new ComparablePath(sbDir.ToString());
            return path;
        }

    }
}
