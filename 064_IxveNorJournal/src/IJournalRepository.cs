/*
 * Storage-level contract that JournalManager forwards its Stapel journal deletion calls to.
 */
using System.Threading;
using System.Threading.Tasks;

namespace IxveNor.Journal
{
    public interface IJournalRepository
    {
        Task DeleteStapelJournalAsync(string databaseName, int stapelId, int? satz, CancellationToken cancellationToken);
    }
}
