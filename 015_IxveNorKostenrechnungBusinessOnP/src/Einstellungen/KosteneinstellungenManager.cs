/*
 * Answers requests for the cost settings model by handing each call, with its context and
 * cancellation token, straight to the injected repository.
 */
using IxveNor.Common.Interfaces;
using IxveNor.Kostenrechnung.Common.OnPremise.Einstellungen.Interfaces;
using IxveNor.Kostenrechnung.Common.OnPremise.Einstellungen.Model;

namespace IxveNor.Kostenrechnung.Business.OnPremise.Einstellungen;

internal class KosteneinstellungenManager : IKosteneinstellungenManager
{
    public KosteneinstellungenManager(IKosteneinstellungenRepository repository)
    {
        Repository = repository;
    }

    private IKosteneinstellungenRepository Repository { get; }

    /// <summary>
    /// Returns the repository's task as is, without awaiting it, so its results and exceptions
    /// reach the caller unchanged.
    /// </summary>
    public Task<KosteneinstellungenModel> GetKosteneinstellungenModelAsync(IContext context, CancellationToken cancellationToken)
    {
        return Repository.GetKosteneinstellungenModelAsync(context, cancellationToken);
    }
}
