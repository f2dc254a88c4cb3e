using IxveNor.Setup.Share.Download;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
namespace IxveNor.Setup.Share.Models.External
{
    /// <summary>
    /// Downloads with WebClient; its progress events are passed on as DownloadFortschritt with this
    /// object as sender, and setting Abgebrochen from a handler cancels the download. The async
    /// members go through FileDownloader.
    /// </summary>
    public class DownloadMethods : IDownload
    {
        public DownloadMethods(ILogging logging)
        {
            Logging = logging;
        }

        private ILogging Logging { get; }

        public event DownloadProgressChangedEventHandler DownloadFortschritt;

        /// <summary>
        /// Free for the caller, e.g. the window model the progress handler updates.
        /// </summary>
        public object StatusObjekt { get; set; }

        public Exception Fehler { get; set; }

        /// <summary>
        /// Set to true to cancel the running download; reset when a download starts.
        /// </summary>
        public bool Abgebrochen { get; set; }

        /// <summary>
        /// Size from a HEAD request; -1 when the server does not tell it or the request fails.
        /// </summary>
        public long GetDownloadSize(string url)
        {
            try
            {
                var request = WebRequest.Create(url);
                request.Method = "HEAD";
                using (var response = request.GetResponse())
                {
                    return response.ContentLength;
                }
            }
            catch (Exception e)
            {
                Fehler = e;
                return -1;
            }
        }

        /// <summary>
        /// Blocks until the download has finished, failed or been cancelled; true only when it
        /// finished. On a UI thread the messages keep being pumped, so the events reach it there.
        /// </summary>
        public bool DownloadDatei(string url, ComparablePath zielPfad, Action<string, Exception> logging)
        {
            Fehler = null;
            Abgebrochen = false;
            var fertig = false;
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadProgressChanged += (sender, e) =>
                    {
                        DownloadFortschritt?.Invoke(this, e);
                        if (Abgebrochen)
                        {
                            client.CancelAsync();
                        }
                    };
                    client.DownloadFileCompleted += (sender, e) =>
                    {
                        Fehler = e.Error;
                        Abgebrochen |= e.Cancelled;
                        fertig = true;
                    };
                    logging?.Invoke($"Lade '{url}' nach '{zielPfad}' herunter", null);
                    client.DownloadFileAsync(new Uri(url), zielPfad?.NormalizedPath);
                    while (!fertig)
                    {
                        if (SynchronizationContext.Current != null) Application.DoEvents();
                        Thread.Sleep(10);
                    }
                }
            }
            catch (Exception e)
            {
                Fehler = e;
            }

            if (Fehler != null)
            {
                logging?.Invoke($"Fehler beim Herunterladen von '{url}': {Fehler.Message}", Fehler);
            }
            else if (Abgebrochen)
            {
                logging?.Invoke($"Herunterladen von '{url}' abgebrochen", null);
            }
            return Fehler == null && !Abgebrochen;
        }

        public Task DownloadAsync(string url, FileInfo destinationFile, CancellationToken cancellationToken, FileDownloader.ProgressCallback progressCallback)
        {
            return new FileDownloader(Logging).DownloadFileAsync(url, destinationFile, cancellationToken, progressCallback);
        }

        public Task<int> GetFileSizeAsync(string url)
        {
            return new FileDownloader(Logging).GetFileSizeAsync(url);
        }
    }
}
