/*
 * Returns a MandantenLand, or null when the implementation has none to give.
 */
namespace IxveNor.Abstractions
{
    public interface IMandantenLandProvider
    {
        MandantenLand? GetMandantenLand();
    }
}
