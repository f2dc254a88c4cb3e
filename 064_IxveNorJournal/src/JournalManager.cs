/*
 * Manager that passes Stapel journal deletion straight to the injected repository with no further
 * logic.
 */
using System.Threading;
using System.Threading.Tasks;

namespace IxveNor.Journal
{
    internal class JournalManager : IJournalManager
    {
        public JournalManager(IJournalRepository journalRepository)
        {
            this.JournalRepository = journalRepository;
        }

        private IJournalRepository JournalRepository { get; }

        public Task DeleteStapelJournalAsync(string databaseName, int stapelId, int? satz, CancellationToken cancellationToken)
        {
            // Arguments and cancellation token pass through unchanged, so a null satz reaches the
            // repository as no Satz filter.
            return this.JournalRepository.DeleteStapelJournalAsync(databaseName, stapelId, satz, cancellationToken);
        }
    }
}
