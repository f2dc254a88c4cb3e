/*
 * A download contract that combines an older synchronous, event-based set of members, all marked
 * Obsolete, with an async pair. The signature of DownloadAsync matches
 * FileDownloader.DownloadFileAsync and reuses its ProgressCallback.
 */
using IxveNor.Setup.Share.Models.Setup;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace IxveNor.Setup.Share.Interfaces
{
    public interface IDownload
    {
        [Obsolete("Use Async-Functions")]
        event DownloadProgressChangedEventHandler DownloadFortschritt;

        [Obsolete("Use Async-Functions")]
        object StatusObjekt { get; set; }

        [Obsolete("Use Async-Functions")]
        Exception Fehler { get; set; }

        [Obsolete("Use Async-Functions")]
        long GetDownloadSize(string url);

        [Obsolete("Use Async-Functions")]
        bool DownloadDatei(string url, ComparablePath zielPfad, Action<string, Exception> logging);

        Task DownloadAsync(string url, FileInfo destinationFile, CancellationToken cancellationToken, Download.FileDownloader.ProgressCallback progressCallback);

        /// <summary>
        /// Returns an int like FileDownloader.GetFileSizeAsync, while the obsolete GetDownloadSize
        /// returns a long.
        /// </summary>
        Task<int> GetFileSizeAsync(string url);
    }
}
