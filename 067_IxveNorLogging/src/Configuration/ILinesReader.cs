/*
 * Abstracts the source of raw configuration lines that the INI reader parses.
 */
namespace IxveNor.Logging.Configuration
{
    public interface ILinesReader
    {
        string[] ReadLines();
    }
}
