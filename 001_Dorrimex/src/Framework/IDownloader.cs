/*
 * Downloads from a URI or copies a local file to a path, reporting progress as long values and
 * honoring cancellation; GetSizeAsync returns a nullable size.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrimex.Framework
{
    internal interface IDownloader
    {
        Task<long?> GetSizeAsync(Uri uri, CancellationToken ct);

        Task DownloadFileAsync(Uri uri, string filePath, IProgress<long> progress, bool usePercentage, CancellationToken ct);

        Task CopyLocalFileAsync(string sourceFilePath, string destFilePath, IProgress<long> progress, CancellationToken ct);
    }
}
