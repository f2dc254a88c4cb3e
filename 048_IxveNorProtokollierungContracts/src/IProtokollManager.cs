/*
 * Contract for a service that asynchronously saves a typed log, and reads or sets a yes/no flag
 * for each category on whether its logs should be saved.
 */
using System.Threading;
using System.Threading.Tasks;

namespace IxveNor.Protokollierung.Contracts
{
    public interface IProtokollManager
    {
        Task SaveProtokollAsync<T>(Protokoll<T> protokoll, CancellationToken cancellationToken)
            where T : BaseProtokollEintrag;

        Task<bool> GetProtokollSpeichernAsync(ProtokollKategorie protokollKategorie,
            CancellationToken cancellationToken);

        Task SetProtokollSpeichernAsync(ProtokollKategorie protokollKategorie, bool sollSpeichern,
            CancellationToken cancellationToken);
    }
}
