/*
 * Repository contract with the same single method signature as IKosteneinstellungenManager,
 * returning a KosteneinstellungenModel asynchronously.
 */
using IxveNor.Common.Interfaces;
using IxveNor.Kostenrechnung.Common.OnPremise.Einstellungen.Model;

namespace IxveNor.Kostenrechnung.Common.OnPremise.Einstellungen.Interfaces
{
    public interface IKosteneinstellungenRepository
    {
        Task<KosteneinstellungenModel> GetKosteneinstellungenModelAsync(IContext context, CancellationToken cancellationToken);
    }
}
