using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace IxveNor.Logging
{
    public static class ApplicationData
    {
        private static readonly string[] LoggingAssemblies =
        {
            "IxveNor.Logging",
            "NLog",
            "Microsoft.Extensions.Logging",
        };

        /// <summary>
        /// The current stack, innermost first, without the frames of the logging libraries, so the
        /// first frame is the method that logged.
        /// </summary>
        public static StackFrame[] GetCleanStackFrames()
        {
            return (new StackTrace(1, false).GetFrames() ?? Array.Empty<StackFrame>())
                .Where(x => x.GetMethod()?.DeclaringType != null && !IsLoggingAssembly(x.GetMethod().DeclaringType.Assembly))
                .ToArray();
        }

        private static bool IsLoggingAssembly(Assembly assembly)
        {
            var name = assembly.GetName().Name;
            return LoggingAssemblies.Any(x => name == x || name.StartsWith(x + "."));
        }
    }
}
