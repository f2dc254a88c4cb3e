/*
 * Gives the daily-rate manager its Mandantenland by reading the injected provider synchronously;
 * the context and the cancellation token are ignored, and a missing value throws instead of
 * yielding a default.
 */
using IxveNor.Abstractions;
using IxveNor.Waehrung.Business.OnPremise.Tageskurse;
using IxveNor.Common.Interfaces;

namespace IxveNor.Waehrung.Modul.Rechnungswesen.Net.Tageskurse;

internal class OnPremiseTageskursManagerDependencies(
    IMandantenLandProvider mandantenLandProvider)
    : OnPremiseTageskursManager.IDependencies
{
    private IMandantenLandProvider MandantenLandProvider { get; } = mandantenLandProvider;

    public Task<MandantenLand> GetMandantenLandAsync(
        IContext context,
        CancellationToken cancellationToken)
    {
        var landOrNull = MandantenLandProvider.GetMandantenLand();
        if (!landOrNull.HasValue)
        {
            throw new MandantenlandNichtGesetztException();
        }

        // Returns an already-completed task, since the lookup does no asynchronous work.
        return Task.FromResult(landOrNull.Value);
    }
}
