/*
 * Thin wrappers that attach DoWork and RunWorkerCompleted handlers to a BackgroundWorker and then
 * start it. Attach the handlers before calling RunAsync, so the started work reaches them.
 */
using IxveNor.Setup.Share.Interfaces;
using System.ComponentModel;
namespace IxveNor.Setup.Share.Models.External
{
    public class BackgroundWorkerMethods : IBackgroundWorker
    {
        public void DoWork(BackgroundWorker worker, DoWorkEventHandler handler)
        {
            worker.DoWork += handler;
        }

        public void RunComplete(BackgroundWorker worker, RunWorkerCompletedEventHandler handler)
        {
            worker.RunWorkerCompleted += handler;
        }

        public void RunAsync(BackgroundWorker worker)
        {
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// The model reaches the DoWork handler as DoWorkEventArgs.Argument.
        /// </summary>
        public void RunAsync(BackgroundWorker worker, object model)
        {
            worker.RunWorkerAsync(model);
        }
    }
}
