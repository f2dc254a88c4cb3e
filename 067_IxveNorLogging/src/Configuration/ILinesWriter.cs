/*
 * Abstracts the sink that receives the configuration lines the INI writer produces.
 */
using System.Collections.Generic;

namespace IxveNor.Logging.Configuration
{
    public interface ILinesWriter
    {
        void WriteLines(IEnumerable<string> lines);
    }
}
