/*
 * Searches each entry of Locations in turn on a background task for a file whose name matches
 * TargetFileName, ignoring case, and returns the first hit. Inside each directory, its own files
 * are checked before the search recurses depth-first into its subdirectories. A directory that
 * can't be listed is recorded in UnavailableLocations and skipped rather than ending the search.
 * Once cancellation is seen, the search unwinds and returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrimex.Framework
{
    internal sealed class FileCrawler
    {
        /// <summary>
        /// Both listing attempts below can fail for the same directory, and the set keeps that path
        /// once. It is never cleared, so repeated searches on one instance accumulate paths.
        /// </summary>
        private readonly HashSet<string> _unavailableLocations;

        public FileCrawler()
        {
            Locations = new List<string>();
            _unavailableLocations = new HashSet<string>();
        }

        /// <summary>
        /// Paths that likely to contain the target file.
        /// </summary>
        public IList<string> Locations { get; set; }

        /// <summary>
        /// Exact name of the target file.
        /// </summary>
        public string TargetFileName { get; set; }

        /// <summary>
        /// Paths that cannot not be accessed.
        /// </summary>
        public IReadOnlyCollection<string> UnavailableLocations => _unavailableLocations;

        /// <summary>
        /// Traverses <see cref="Locations"/> and returns the first file that matches <see cref="TargetFileName"/>.
        /// </summary>
        /// <param name="ct">Indicating whether cancel operation was requested.</param>
        /// <returns>Determined file, or <c>null</c> otherwise.</returns>
        public Task<FileInfo> SearchFileAsync(CancellationToken ct)
        {
            return Task.Run(() =>
            {
                foreach (var location in Locations)
                {
                    if (ct.IsCancellationRequested)
                        break;

                    var foundFile = FindFile(location, TargetFileName, ct);
                    if (foundFile != null)
                        return foundFile;
                }

                return null;
            }, ct);
        }

        private FileInfo FindFile(string path, string fileName, CancellationToken ct)
        {
            FileInfo[] filesInPath = null;
            // Expansion is applied at every level, so a location such as "%ProgramFiles%\App"
            // resolves before it is listed.
            path = Environment.ExpandEnvironmentVariables(path);
            try
            {
                filesInPath = new DirectoryInfo(path).GetFiles();
            }
            catch (Exception)
            {
                _unavailableLocations.Add(path);
            }

            if (filesInPath != null)
                foreach (var file in filesInPath)
                {
                    if (ct.IsCancellationRequested)
                        break;
                    // The comparison is ordinal and ignores case, so "App.EXE" matches a target of
                    // "app.exe".
                    if (file.Name.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                        return file;
                }

            // Subdirectories are listed in a separate try, so a directory whose files couldn't be
            // read can still be descended into if listing its subfolders succeeds.
            string[] paths = null;
            try
            {
                paths = Directory.GetDirectories(path);
            }
            catch (Exception)
            {
                _unavailableLocations.Add(path);
            }

            if (paths != null)
                foreach (var newPath in paths)
                {
                    var foundFile = FindFile(newPath, fileName, ct);
                    if (ct.IsCancellationRequested)
                        break;
                    if (foundFile != null)
                        return foundFile;
                }

            return null;
        }
    }
}
