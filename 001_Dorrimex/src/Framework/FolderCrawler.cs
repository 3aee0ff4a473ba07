/*
 * Searches each entry of Locations in turn on a background task for a directory named
 * TargetFolderName, ignoring case, and returns the first hit. Each directory's immediate
 * subfolders are compared by name before any of them is searched, so a shallower match wins over a
 * deeper one in an earlier branch. The location roots themselves are never compared, only their
 * descendants. Folders that can't be listed go into UnavailableLocations, and after cancellation
 * the search returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrimex.Framework
{
    internal sealed class FolderCrawler
    {
        /// <summary>
        /// Holds each failing path once, even when both listings of it fail. The set persists
        /// across searches on the same instance.
        /// </summary>
        private readonly HashSet<string> _unavailableLocations;

        public FolderCrawler()
        {
            Locations = new List<string>();
            _unavailableLocations = new HashSet<string>();
        }

        /// <summary>
        /// Paths that likely to contain the target folder.
        /// </summary>
        public IList<string> Locations { get; set; }

        /// <summary>
        /// Exact name of the target folder.
        /// </summary>
        public string TargetFolderName { get; set; }

        /// <summary>
        /// Paths that cannot not be accessed.
        /// </summary>
        public IReadOnlyCollection<string> UnavailableLocations => _unavailableLocations;

        /// <summary>
        /// Traverses <see cref="Locations"/> and returns the first folder that matches <see cref="TargetFolderName"/>.
        /// </summary>
        /// <param name="ct">Indicating whether cancel operation was requested.</param>
        /// <returns>Determined folder, or <c>null</c> otherwise.</returns>
        public Task<DirectoryInfo> SearchFolderAsync(CancellationToken ct)
        {
            return Task.Run(() =>
            {
                foreach (var location in Locations)
                {
                    if (ct.IsCancellationRequested)
                        break;

                    var foundFolder = FindFolder(location, TargetFolderName, ct);
                    if (foundFolder != null)
                        return foundFolder;
                }

                return null;
            }, ct);
        }

        private DirectoryInfo FindFolder(string path, string folderName, CancellationToken ct)
        {
            DirectoryInfo[] dirsInPath = null;
            // Environment variables are expanded at every recursion level, not only in the roots
            // from Locations.
            path = Environment.ExpandEnvironmentVariables(path);
            try
            {
                dirsInPath = new DirectoryInfo(path).GetDirectories();
            }
            catch (Exception)
            {
                _unavailableLocations.Add(path);
            }

            if (dirsInPath != null)
                foreach (var dir in dirsInPath)
                {
                    if (ct.IsCancellationRequested)
                        break;
                    // With Locations holding "C:\A" and a target of "data", "C:\A\Data" is
                    // returned here without descending into any subfolder.
                    if (dir.Name.Equals(folderName, StringComparison.OrdinalIgnoreCase))
                        return dir;
                }

            // The same subfolders are listed a second time as paths to recurse into. The first
            // listing is used only for name matching.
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
                    var foundFolder = FindFolder(newPath, folderName, ct);
                    if (ct.IsCancellationRequested)
                        break;
                    if (foundFolder != null)
                        return foundFolder;
                }

            return null;
        }
    }
}
