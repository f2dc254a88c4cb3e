/*
 * Contract for deleting journal data linked to a Stapel, optionally one Satz.
 */
using System.Threading;
using System.Threading.Tasks;

namespace IxveNor.Journal
{
    public interface IJournalManager
    {
        Task DeleteStapelJournalAsync(string databaseName, int stapelId, int? satz, CancellationToken cancellationToken);
    }
}
