/*
 * Streams data over HTTP or from a local file into a destination file in 4096-byte chunks. Before
 * each read it checks for cancellation, and after each write it reports the running total.
 * GetSizeAsync fetches only the response headers and returns Content-Length, or null when the
 * server sends none. DownloadFileAsync reports either a byte count or a whole-number percentage,
 * and the percentage mode requires a known length. Each call creates and disposes its own client
 * and streams, so calls share no state.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrimex.Framework
{
    internal class Downloader : IDownloader
    {
        /// <inheritdoc />
        public async Task<long?> GetSizeAsync(Uri uri, CancellationToken ct)
        {
            // Each call creates its own HttpClient and disposes it when done.
            using var httpClient = new HttpClient();
            // ResponseHeadersRead returns as soon as the headers arrive, so asking for the size
            // doesn't wait for or buffer the body.
            using (var response = await httpClient
                .GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, ct)
                .ConfigureAwait(false))
            {
                // A non-success status throws HttpRequestException, so a null result means only
                // that no length header was sent.
                response.EnsureSuccessStatusCode();
                return response.Content.Headers.ContentLength;
            }
        }

        /// <inheritdoc />
        public async Task DownloadFileAsync(Uri uri, string filePath, IProgress<long> progress, bool usePercentage, CancellationToken ct)
        {
            using var httpClient = new HttpClient();
            using (HttpResponseMessage response = await httpClient
                .GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();

                var totalBytes = response.Content.Headers.ContentLength;

                // This check runs before the destination file is opened, so a missing length in
                // percentage mode throws without creating or overwriting a file.
                if (usePercentage && !totalBytes.HasValue)
                    throw new Exception("Unable to provide the progress due to the lack of data about the total number of bytes.");

                // FileMode.Create replaces any existing file at filePath.
                using (Stream contentStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (Stream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    {
                        var buffer = new byte[4096];
                        long totalBytesRead = 0;
                        while (true)
                        {
                            // Stop the process if cancellation was requested.
                            ct.ThrowIfCancellationRequested();

                            // Read part of the file.
                            var bytesCount = await contentStream.ReadAsync(buffer, 0, buffer.Length, ct).ConfigureAwait(false);

                            // Continue only if there are bytes read.
                            // If 0 bytes were read, the download has been finished.
                            if (bytesCount == 0)
                                break;

                            await fileStream.WriteAsync(buffer, 0, bytesCount, ct).ConfigureAwait(false);

                            totalBytesRead += bytesCount;
                            // Percentages use integer division and round down: 3,000 of 12,000
                            // bytes gives 3000*100/12000 = 25. A zero-length body ends the loop
                            // before this division is reached.
                            if (progress != null)
                                if (usePercentage)
                                    progress.Report(totalBytesRead * 100 / totalBytes.Value);
                                else
                                    progress.Report(totalBytesRead);
                        }
                    }
            }
        }

        /// <inheritdoc />
        public async Task CopyLocalFileAsync(string sourceFilePath, string destFilePath, IProgress<long> progress, CancellationToken ct)
        {
            // File.Create overwrites the destination. Progress is always reported in bytes here,
            // and a null progress is skipped through the null-conditional call.
            using (var sourceStream = File.Open(sourceFilePath, FileMode.Open, FileAccess.Read))
                using (var destinationStream = File.Create(destFilePath))
                {
                    var buffer = new byte[4096];
                    long totalBytesRead = 0;
                    while (true)
                    {
                        // Stop the process if cancellation was requested.
                        ct.ThrowIfCancellationRequested();

                        // Read part of the file.
                        var bytesCount = await sourceStream.ReadAsync(buffer, 0, buffer.Length, ct).ConfigureAwait(false);

                        // Continue only if there are bytes read.
                        // If 0 bytes were read, the copy has been finished.
                        if (bytesCount == 0)
                            break;

                        await destinationStream.WriteAsync(buffer, 0, bytesCount, ct).ConfigureAwait(false);

                        totalBytesRead += bytesCount;
                        progress?.Report(totalBytesRead);
                    }
                }
        }
    }
}
