/*
 * Declares an IniFile class with no fields or methods in the QNotifier namespace.
 */
namespace QNotifier
{
    public class IniFile
    {
    }
}
