/*
 * Declares one asynchronous method that yields a KosteneinstellungenModel for an IContext, with
 * cancellation passed through.
 */
using IxveNor.Common.Interfaces;
using IxveNor.Kostenrechnung.Common.OnPremise.Einstellungen.Model;

namespace IxveNor.Kostenrechnung.Common.OnPremise.Einstellungen.Interfaces
{
    public interface IKosteneinstellungenManager
    {
        Task<KosteneinstellungenModel> GetKosteneinstellungenModelAsync(IContext context, CancellationToken cancellationToken);
    }
}
