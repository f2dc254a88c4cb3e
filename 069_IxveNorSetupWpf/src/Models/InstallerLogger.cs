using IxveNor.Setup.Controls.Logging;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Wpf.Models
{
    /// <summary>
    /// The installer's log: the file Installation.log, first in the logging directory, during the
    /// installation in Setup\Protokoll of the target; it is also the protocol the last pages open.
    /// </summary>
    public class InstallerLogger : FileSetupLogger
    {
        public InstallerLogger(IComparablePath loggingDirectory) : base(loggingDirectory)
        {
        }

        protected override string FileName => "Installation.log";

        public override ComparablePath GetProtocollPath()
        {
            return new ComparablePath(GetLoggerFileName());
        }
    }
}
