/*
 * Collects a flat list of entries for everything under one path by walking folders depth-first
 * through System.IO, using an explicit stack instead of recursion. CreateEntry copies each item's
 * attributes, times and size and links the item to its parent entry. GetSkipCode then applies the
 * collecting filters, and only folders left without a SkipCode are pushed to be listed later. Read
 * and listing failures are recorded on the entry as a SkipCode rather than stopping the walk, so
 * one unreadable folder does not end the collection. Cancellation and progress are checked once
 * for each folder popped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Dorrimex.Core.FileSystem.Foundation;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;

namespace Dorrimex.Core.FileSystem
{
    /// <summary>
    /// Walks folders through System.IO. Works on any drive, but reads folder by folder.
    /// </summary>
    internal class DotNetDriver : IFsExplorer
    {
        private const string DriverName = "DotNetDriver";

        private readonly ILogger _logger;

        public DotNetDriver(ILogger logger)
        {
            _logger = logger;
        }

        public IReadOnlyList<FileSystemEntry> TraverseUp(IReadOnlyList<string> paths, CancellationToken ct, IStageProgress progress)
        {
            // Always throws, so this driver can only be used through TraverseDown.
            throw new NotSupportedException("The .NET driver walks down from a path; no enumerator lists paths for it.");
        }

        /// <summary>
        /// Lists everything under the path. Skipped entries are returned with their SkipCode; a
        /// skipped folder is not entered, so nothing under it is returned.
        /// </summary>
        public IReadOnlyList<FileSystemEntry> TraverseDown(string path, CollectingParameters collectingParameters, CancellationToken ct, IStageProgress progress)
        {
            progress.ReportStage(Resources.Fs_Collecting, true, DriverName);
            var root = new DirectoryInfo(path);
            // The root goes through CreateEntry but not GetSkipCode, so the exclusion filters
            // never drop the starting folder; only a failure to read it can mark it.
            var rootEntry = CreateEntry(root, null);
            var entries = new List<FileSystemEntry> { rootEntry };
            var folders = new Stack<(DirectoryInfo Info, FileSystemEntry Entry)>();
            // A root whose attributes could not be read is returned alone, marked Exception, and
            // nothing under it is listed.
            if (rootEntry.SkipCode == null)
            {
                folders.Push((root, rootEntry));
            }

            // A ThinningFactor of zero or below is raised to 1. With 10, the folders popped as
            // numbers 0, 10, 20 and so on are reported, so one path in ten reaches the progress
            // message.
            var thinningFactor = Math.Max(1, collectingParameters.ThinningFactor);
            var folderCount = 0;
            while (folders.Count > 0)
            {
                // Cancelling throws out of the method, so the entries collected so far are not
                // returned.
                ct.ThrowIfCancellationRequested();
                var (dir, dirEntry) = folders.Pop();
                // The post-increment makes the first folder popped (count 0) always reported.
                if (folderCount++ % thinningFactor == 0)
                {
                    progress.ReportMessage(dir.FullName);
                }

                FileSystemInfo[] children;
                try
                {
                    // A listing error marks the folder itself, which is already in entries, and
                    // leaves out all of its children.
                    children = dir.GetFileSystemInfos();
                }
                catch (UnauthorizedAccessException)
                {
                    dirEntry.SkipCode = SkipCode.AccessDenied;
                    continue;
                }
                catch (Exception e)
                {
                    _logger.Debug($"[DotNet Driver] Unable to list \"{dir.FullName}\": {e.Message}");
                    dirEntry.SkipCode = SkipCode.Exception;
                    continue;
                }

                foreach (var child in children)
                {
                    var entry = CreateEntry(child, dirEntry);
                    // A read failure from CreateEntry is kept, so only entries that were read
                    // cleanly go through the filters.
                    entry.SkipCode = entry.SkipCode ?? GetSkipCode(entry, collectingParameters);
                    entries.Add(entry);
                    // Files and skipped folders are added but never pushed. Because folders are
                    // popped from a stack, the last child folder listed is entered first, so the
                    // result is in depth-first order, not sorted.
                    if (entry.SkipCode == null && child is DirectoryInfo childDir)
                    {
                        folders.Push((childDir, entry));
                    }
                }
            }

            return entries;
        }

        private FileSystemEntry CreateEntry(FileSystemInfo info, FileSystemEntry parent)
        {
            // FullName and Parent are set before the try, so an entry whose attributes throw still
            // has its path and its parent link.
            var entry = new FileSystemEntry { FullName = info.FullName, Parent = parent };
            try
            {
                entry.Attributes = info.Attributes;
                entry.CreationTime = info.CreationTime;
                entry.ChangeTime = info.LastWriteTime;
                // Folders get Size 0, and a file's Length is cast to ulong.
                entry.Size = info is FileInfo file ? (ulong)file.Length : 0;
            }
            catch (Exception e)
            {
                _logger.Debug($"[DotNet Driver] Unable to read \"{info.FullName}\": {e.Message}");
                entry.SkipCode = SkipCode.Exception;
            }

            // The child relation is added even for entries that failed to read, so every returned
            // entry except the root hangs under its parent.
            parent?.Relations.Add(new FileSystemRelation(entry, RelationType.Child));
            return entry;
        }

        /// <summary>
        /// Linked folders are not followed, so their targets are not counted twice. Folders are
        /// checked against the folder patterns; files against the file patterns, attributes and
        /// sizes, in that order.
        /// </summary>
        private static SkipCode? GetSkipCode(FileSystemEntry entry, CollectingParameters cp)
        {
            if (entry.Attributes.HasFlag(FileAttributes.Directory))
            {
                if (entry.Attributes.HasFlag(FileAttributes.ReparsePoint))
                {
                    return SkipCode.ReparsePoint;
                }

                // When no folder patterns are set, a folder that is not a link always passes.
                return cp.ExcludedDirPatterns?.Check(entry.FullName) == true ? SkipCode.FilterByPath : (SkipCode?)null;
            }

            if (cp.ExcludedFilePatterns?.Check(entry.FullName) == true)
            {
                return SkipCode.FilterByPath;
            }

            if (cp.ExcludedFileAttributes?.Check(entry.Attributes) == true)
            {
                return SkipCode.FilterByAttributes;
            }

            // The first filter that matches decides the code, so a file matching both a path
            // pattern and a size filter reports FilterByPath. Size is cast back to long for the
            // size check.
            return cp.ExcludedFileSizes?.Check((long)entry.Size) == true ? SkipCode.FilterBySize : (SkipCode?)null;
        }
    }
}
