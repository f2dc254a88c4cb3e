/*
 * Attaches DoWork and RunWorkerCompleted handlers to a given BackgroundWorker and starts it, with
 * or without an argument object.
 */
using System.ComponentModel;

namespace IxveNor.Setup.Share.Interfaces
{
    /// <summary>
    /// Kapselt die BackgroundWorker.
    /// </summary>
    public interface IBackgroundWorker
    {
        void DoWork(BackgroundWorker worker, DoWorkEventHandler handler);

        void RunComplete(BackgroundWorker worker, RunWorkerCompletedEventHandler handler);

        void RunAsync(BackgroundWorker worker);

        void RunAsync(BackgroundWorker worker, object model);
    }
}
