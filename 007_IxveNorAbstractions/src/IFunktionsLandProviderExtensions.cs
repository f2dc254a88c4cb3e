/*
 * Awaits the provider's current FunktionsLand and reports whether it equals the given one; each
 * call asks the provider again.
 */
using System.Threading.Tasks;

namespace IxveNor.Abstractions
{
	public static class IFunktionsLandProviderExtensions
	{
		public static async Task<bool> IsFunktionsLandAsync(this IFunktionsLandProvider funktionsLandProvider, FunktionsLand funktionsLand)
		{
			var currentFunktionsLand = await funktionsLandProvider.GetFunktionsLandAsync();
			return currentFunktionsLand == funktionsLand;
		}
	}
}
