/*
 * Streams an HTTP GET response into a file, reporting progress per chunk, and reads a resource's
 * size from a HEAD response. Each call creates and disposes its own HttpClient. A non-success
 * status code becomes an HttpRequestException before any file is touched.
 */
using IxveNor.Setup.Share.Interfaces;
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace IxveNor.Setup.Share.Download
{
    public class FileDownloader
    {
        /// <summary>
        /// Receives the total size first and then the number of bytes received so far.
        /// </summary>
        public delegate void ProgressCallback(int totalByteCount, int receivedByteCount);

        public FileDownloader(ILogging logging)
        {
            Logging = logging;
        }

        public ILogging Logging { get; }

        public async Task DownloadFileAsync(string url, FileInfo destinationFile, CancellationToken cancellationToken, ProgressCallback progressCallback)
        {
            using (var httpClient = new HttpClient())
            {
                // ResponseHeadersRead returns as soon as the headers arrive, so the body is read
                // as a stream instead of being buffered whole.
                var response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"Request failed with statuscode: {response.StatusCode}");
                }

                // Null when the server sends no Content-Length header; progress then reports the bytes received so far as the total.
                int? totalContentLength = (int?)response.Content.Headers.ContentLength;
                var currentContentLength = 0;

                if (destinationFile.Exists)
                {
                    // Deleting first is required because FileMode.CreateNew throws an IOException
                    // when the file already exists.
                    destinationFile.Delete();
                }

                using (var stream = await response.Content.ReadAsStreamAsync())
                {
                    using (var fileStream = new FileStream(destinationFile.FullName, FileMode.CreateNew))
                    {
                        var buffer = new byte[8192];

                        // If cancellation is seen here between reads, the loop ends without an
                        // exception and the partial file stays on disk. Cancellation during
                        // ReadAsync or WriteAsync may throw instead.
                        while (!cancellationToken.IsCancellationRequested)
                        {
                            var bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, cancellationToken);

                            if (bytesRead == 0)
                            {
                                break;
                            }
                            else
                            {
                                currentContentLength += bytesRead;
                                // Progress is reported before the chunk is written. A 20000-byte
                                // body read in full 8192-byte chunks reports (20000, 8192),
                                // (20000, 16384) and (20000, 20000).
                                progressCallback?.Invoke(totalContentLength ?? currentContentLength, currentContentLength);

                                await fileStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);
                            }
                        }
                    }
                }
            }
        }

        public async Task<int> GetFileSizeAsync(string url)
        {
            using (var httpClient = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Head, url);
                // HEAD fetches only the headers, so no body is transferred.
                var response = await httpClient.SendAsync(request);

                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"Request failed with statuscode: {response.StatusCode}");
                }

                // 0 if the header is missing. The cast wraps values above int.MaxValue.
                return (int)(response.Content.Headers.ContentLength ?? 0);
            }
        }
    }
}
