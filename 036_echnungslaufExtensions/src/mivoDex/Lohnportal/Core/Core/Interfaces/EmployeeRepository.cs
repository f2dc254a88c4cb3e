/*
 * Declares a repository contract whose single method takes a Lauf and returns a bool.
 */
using echnungslaufExtensions;
namespace mivoDex.Lohnportal.Core.Core.Interfaces 
{
    public interface EmployeeRepository {
        bool LoadNachzahlungenAsync(Lauf lauf);
    }
}
