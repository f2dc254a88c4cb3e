/*
 * Fetches the FunktionsLand asynchronously, so callers await a Task for the country value.
 */
using System.Threading.Tasks;

namespace IxveNor.Abstractions
{
    public interface IFunktionsLandProvider
    {
        Task<FunktionsLand> GetFunktionsLandAsync();
    }
}
