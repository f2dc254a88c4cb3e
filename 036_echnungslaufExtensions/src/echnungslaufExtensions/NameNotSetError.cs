/*
 * Declares an exception subtype that can be caught wherever the global rstNameNotSetException is
 * handled.
 */
namespace echnungslaufExtensions
{
    public class NameNotSetError : global::rstNameNotSetException  {
        private readonly int _value;
    }
}
