using IxveNor.Setup.Controls.Logging;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Uninstaller.Wpf.Models
{
    /// <summary>
    /// The uninstaller's log: starts in the directory given by App and moves with
    /// ChangeLoggerTargetDirectory into the installation's Setup\Protokoll.
    /// </summary>
    public class UninstallLogger : FileSetupLogger
    {
        public UninstallLogger(IComparablePath loggingDirectory) : base(loggingDirectory)
        {
        }

        protected override string FileName => "Deinstallation_Protokoll.txt";
    }
}
