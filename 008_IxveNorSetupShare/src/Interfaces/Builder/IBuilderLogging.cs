/*
 * Builder logging: messages go to the console, to a log at a given LogLevel or to a named file.
 * Warnings and errors are also collected in lists that can be fetched later.
 */
using System.Collections.Generic;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces.Builder
{
    public interface IBuilderLogging
    {
        void LogError(string logMessage);

        void Konsole(string nachricht, bool alsUeberschrift = true, bool istFehler = false, bool istWarnung = false);

        void Log(string nachricht, LogLevel level, bool isError = false);

        ComparablePath LogFile { get; }

        void LogInFile(ComparablePath fileName, string nachricht, LogLevel logLevel);

        void AddWarning(string warning);

        List<string> GetWarnings();

        void AddError(string error);

        List<string> GetErrors();
    }
}
