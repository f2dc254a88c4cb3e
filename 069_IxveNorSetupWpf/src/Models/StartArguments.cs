/*
 * Turns the installer's start arguments into an InstallerArguments object, one argument after
 * another. A flag stays set once it is seen, and an /installpath argument also switches on reading
 * of the path's following pieces.
 */
using System;
using System.Collections.Generic;
using IxveNor.Setup.Manager.Arguments;

namespace IxveNor.Setup.Wpf.Models
{
    /// <summary>
    /// Reads the installer's start arguments: /silent, /installpath=&lt;path&gt; (a path with
    /// spaces may come unquoted over several arguments), /ini, /nobackup, /logdebug; case does not
    /// matter. Every other argument is handed back as not parsed.
    /// </summary>
    public static class StartArguments
    {
        public static InstallerArguments Read(IEnumerable<string> args, List<string> notParsed)
        {
            var arguments = new InstallerArguments();
            var readingPath = false;
            foreach (var arg in args)
            {
                // While a path is being read, each following argument that does not start with "/"
                // is added to it after a space, with its quotes trimmed. For example,
                // `/installpath="C:\Program` followed by `Files\App"` gives `C:\Program
                // Files\App`.
                if (readingPath && !arg.StartsWith("/"))
                {
                    arguments.AutomaticInstallationInstallPath += " " + arg.Trim('"');
                    continue;
                }

                readingPath = false;
                // Only the text before the first '=' is compared, in lower case, so "/SILENT" and
                // "/silent=1" both count as /silent.
                var name = arg.Split('=')[0].ToLowerInvariant();
                switch (name)
                {
                    case "/silent":
                        arguments.Silent = true;
                        break;
                    case "/installpath":
                        arguments.AutomaticInstallationInstallPath = arg.Substring(arg.IndexOf('=') + 1).Trim('"');
                        readingPath = true;
                        break;
                    case "/ini":
                        arguments.AutomaticInstallWithIniFile = true;
                        break;
                    case "/nobackup":
                        arguments.NoBackup = true;
                        break;
                    case "/logdebug":
                        arguments.LogDebug = true;
                        break;
                    default:
                        // Unknown switches land here, and so does any argument without "/" that
                        // comes when no path is being read.
                        notParsed.Add(arg);
                        break;
                }
            }

            return arguments;
        }
    }
}
