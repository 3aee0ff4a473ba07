/*
 * Builds an in-memory model of scanned folders and files and serves it to the UI. ScanData has a
 * layer per unique target path collect entries, and turns each layer's entries into a tree of
 * elements with one root. It indexes every element in a collection kept largest first. The roots,
 * that index, and the disk and recycle-bin summaries feed the top list, the content panes, the
 * percentages and the duplicate search. PickDuplicates groups files by a stamp built from size,
 * name, date or an MD5 content hash, and DeleteElements removes elements from the index while
 * shrinking ancestor sizes and duplicate groups. ScanData must run first, since only it sets Disk,
 * RecycleBin and the roots.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dorrimex.Core;
using Dorrimex.Core.FileSystem;
using Dorrimex.Core.Messages;
using Dorrimex.Core.Notifications;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.Licensing;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.Utilities;
using Caliburn.Micro;

#endregion

namespace Dorrimex.Services.Implementations
{
    /// <summary>
    /// Keeps two views of the same elements: _treeCollection holds the root of each scanned tree,
    /// while _elementCollection indexes every file and folder by full name and by size.
    /// </summary>
    internal sealed class Collector : PropertyChangedBase, ICollector
    {
        /// <summary>
        /// Index of every scanned element, files and folders alike, enumerated from largest to
        /// smallest. It is exposed as AllElements and is the source for the top list, the duplicate
        /// search and the percentage refresh.
        /// </summary>
        private readonly UniqueElementCollection _elementCollection;
        private readonly ILogger _logger;
        private readonly IFsLayerFactory _layerFactory;
        private readonly IWindowManager _windowManager;
        private readonly ILicense _license;
        private readonly IEventAggregator _eventAggregator;
        private readonly INotificationService _notificationService;
        private readonly IFileSystemSnapshot _fileSystemSnapshot;
        private readonly IStartupArgs _startupArgs;
        /// <summary>
        /// Backing field for DuplicatorState; it starts at the enum's default until PickDuplicates
        /// sets it.
        /// </summary>
        private DuplicatorState _duplicatorState;
        /// <summary>
        /// Ready drives from the last FindDisks call, keyed by drive name. MergeAllDisksIntoOne
        /// matches scan paths against these keys by prefix, so it stays empty until FindDisks has
        /// run.
        /// </summary>
        private Dictionary<string, DriveInfo> _drives;
        /// <summary>
        /// Root element of each scanned layer, added once per dequeued entry list. DeleteElements
        /// also removes deleted elements from it, which only has an effect for roots.
        /// </summary>
        private readonly List<ElementBase> _treeCollection;
        /// <summary>
        /// Recycle bins of the scanned drives that exist, keyed by drive letter; replaced on every
        /// scan by MergeAllDisksIntoOne.
        /// </summary>
        private Dictionary<string, RecycleBinInfo> _recycleBins;
        private readonly ElementsMetadata _elementsMetadata;
        /// <summary>
        /// Cancels the previous asynchronous percentage pass when RefreshPercents starts a new one,
        /// so two passes do not keep writing percentages at once.
        /// </summary>
        private CancellationTokenSource _percentRefreshCts;
        /// <summary>
        /// Read once at construction. In demo mode, deleting and emptying the bin only move the
        /// used-space offsets of Disk and RecycleBin, so the summaries show the change.
        /// </summary>
        private readonly bool _isDemoMode;

        public Collector(ILogger logger, IFsLayerFactory layerFactory, IWindowManager windowManager,
            ILicense license, IEventAggregator eventAggregator, INotificationService notificationService, IFileSystemSnapshot fileSystemSnapshot, IStartupArgs startupArgs)
        {
            _logger = logger;
            _layerFactory = layerFactory;
            _windowManager = windowManager;
            _license = license;
            _eventAggregator = eventAggregator;
            _notificationService = notificationService;
            _fileSystemSnapshot = fileSystemSnapshot;
            _startupArgs = startupArgs;
            _isDemoMode = _startupArgs.IsDemoMode;
            _elementCollection = new UniqueElementCollection();
            _treeCollection = new List<ElementBase>();
            _elementsMetadata = new ElementsMetadata();
            _drives = new Dictionary<string, DriveInfo>();
            _recycleBins = new Dictionary<string, RecycleBinInfo>();
            Disks = new BindableCollection<DiskElement>();
            TopElements = new BindableCollection<ElementBase>();
            ContentElements = new BindableCollection<BindableCollection<ElementBase>>();
            Duplicates = new BindableCollection<DuplicatesGroupBase>();
            Exclusions = new List<Exclusion>();
            // The top list starts at 100 entries; RefreshTop overwrites this with the count it was
            // asked for.
            TopNumber = 100;
        }

        public DiskElement Disk { get; private set; }
        public RecycleBinElement RecycleBin { get; private set; }
        public BindableCollection<DiskElement> Disks { get; }

        public ICollection<ElementBase> AllElements => _elementCollection;
        public BindableCollection<ElementBase> TopElements { get; }
        public BindableCollection<BindableCollection<ElementBase>> ContentElements { get; }

        public BindableCollection<DuplicatesGroupBase> Duplicates { get; }
        public List<Exclusion> Exclusions { get; }
        public int TopNumber { get; private set; }
        public bool AllElementsInOne { get; private set; }
        /// <summary>
        /// True when at least one file was scanned or at least one path was skipped. A scan that
        /// produced folders only still counts as empty.
        /// </summary>
        public bool HasElements => _elementCollection.Any(e => !e.IsDir) || Exclusions.Any();

        public DuplicatorState DuplicatorState
        {
            get => _duplicatorState;
            set
            {
                // Assigning the current value again raises no property change and publishes no
                // message.
                if (value == _duplicatorState) return;
                _duplicatorState = value;
                NotifyOfPropertyChange();
                // Other components learn of state changes through this message, published on the
                // UI thread after the property notification.
                _eventAggregator?.PublishOnUIThreadAsync(new DuplicatorStateChangedMessage(DuplicatorState));
            }
        }

        public DuplicatorSettings DuplicatorSettings { get; private set; }

        private bool HasAdvancedLicense => _license.ProductEdition == ProductEdition.Advanced;

        /// <summary>
        /// Rebuilds the disk list and the drive map from the drives that report ready; drives that
        /// are not ready are left out of both.
        /// </summary>
        public void FindDisks()
        {
            Disks.Clear();

            var drives = DriveInfo.GetDrives().Where(x => x.IsReady).ToList();
            // Keys are drive names such as a root path, which MergeAllDisksIntoOne later compares
            // against the start of each scan path.
            _drives = drives.ToDictionary(d => d.Name, d => d);
            Disks.AddRange(drives.Select(d => new DiskElement(d)));
        }

        /// <summary>
        /// Runs in four reported stages: it sets up layers, collects entries, builds element trees,
        /// then finalizes sizes, percentages and the disk summary. Cancellation through ct can stop
        /// it during collection or tree building. All earlier scan results, including exclusions,
        /// are cleared first.
        /// </summary>
        public void ScanData(string[] targetPaths, CollectingParameters collectingParameters, CancellationToken ct, IScanProgress progress)
        {
            // A null or empty path list returns at once and leaves the previous results untouched,
            // because ResetCollections has not run yet.
            if (targetPaths?.Any() != true) return;
            ResetCollections();
            // Relative paths are made absolute so that duplicate removal and drive matching
            // compare like with like.
            targetPaths = targetPaths.Select(Path.GetFullPath).ToArray();

            progress.ReportStage(Resources.Fs_InitDeviceLayers, true);

            // Nested or repeated paths are dropped first, so no folder is collected twice. The
            // layers are then grouped by device, so each group holds the layers on one physical
            // device.
            var fsLayers = GetUniquePaths(targetPaths).Select(path => _layerFactory.InitializeLayer(path)).GroupBy(lp => lp.DeviceId).ToList();

            progress.ReportStage(Resources.Fs_Collecting, true);

            var entriesForLayers = new ConcurrentQueue<IReadOnlyList<FileSystemEntry>>();

            // With a maximum degree of one, device groups run one after another, and the layers
            // inside a group also run in order; the concurrent queue only carries the results to
            // the next stage.
            Parallel.ForEach(fsLayers, new ParallelOptions { MaxDegreeOfParallelism = 1, CancellationToken = ct }, (deviceLayers) =>
            {
                foreach (var layer in deviceLayers)
                {
                    progress.ReportDiskStarted(layer.Disk);

                    var entries = layer.Collect(collectingParameters, ct, progress);
                    entriesForLayers.Enqueue(entries);

                    progress.ReportDiskCompleted(layer.Disk);

                    // The snapshot is attempted only after the layer's progress is reported
                    // complete, and a failing snapshot is logged without stopping the scan.
                    CreateSnapshotIfNeeded(layer.Path, entries);
                }
            });

            progress.ReportStage(Resources.Fs_Projecting, false);

            // Progress for the projection stage is measured in entries. For example, two layers
            // with 300 and 700 entries give a total of 1000, and each handled entry advances it by
            // one.
            var step = new PercentageProgress(p => progress.ReportPercent((int)p));
            step.ResetTotal(entriesForLayers.Sum(e => e.Count));

            var allHandledElements = new List<ElementBase>();
            // Each dequeued list becomes one tree, so the number of roots equals the number of
            // layers that returned entries.
            while (!entriesForLayers.IsEmpty)
            {
                ct.ThrowIfCancellationRequested();
                if (entriesForLayers.TryDequeue(out var fileSystemEntries))
                {
                    var handledElements = HandleFileSystemEntries(fileSystemEntries, ct, Exclusions, step, out var rootElement);
                    allHandledElements.AddRange(handledElements);
                    _treeCollection.Add(rootElement);
                }
            }

            progress.ReportStage(Resources.Fs_Finalizing, true);

            // Folder sizes are recounted from the roots downwards before the elements enter the
            // size-sorted index, since the index places each element by its size when it is added.
            _treeCollection.Apply(rootElement => (rootElement as DirectoryElement)?.RecountSizeDown());
            // Adding throws if two elements share a full name, ignoring case, for example when two
            // layers return the same path.
            allHandledElements.Apply(he => _elementCollection.Add(he));

            // Percentages are computed synchronously here, so the scan returns with every
            // element's percentages set.
            RefreshPercents(false);
            // Needs the full paths and the roots, because in demo mode the disk's used-space
            // offset is the total size of the roots.
            MergeAllDisksIntoOne(targetPaths);

            var files = _elementCollection.Where(e => !e.IsDir).ToList();
            // Announces how many files were scanned and their summed size; folders are not
            // counted.
            OnFilesOperationComplete(FilesOperationMessage.Scanned(files.Count(), files.Sum(e => e.Size)));
        }

        /// <summary>
        /// Saves the collected entries only when snapshots were asked for at startup and the target
        /// path is not itself a snapshot. Any failure is logged as a warning and swallowed.
        /// </summary>
        private void CreateSnapshotIfNeeded(string targetPath, IReadOnlyList<FileSystemEntry> entries)
        {
            try
            {
                if (!_startupArgs.Snapshot || _fileSystemSnapshot.IsSnapshot(targetPath))
                    return;

                _fileSystemSnapshot.Save(entries);
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, "Unable to create file system snapshot.");
            }
        }

        private void ResetCollections()
        {
            _elementCollection.Clear();
            _treeCollection.Clear();
            TopElements.Clear();
            ContentElements.Clear();
            Exclusions.Clear();
        }

        /// <summary>
        /// Relies on a finished scan, since Disk and RecycleBin are set only by
        /// MergeAllDisksIntoOne.
        /// </summary>
        public void RefreshDataSummary()
        {
            RecycleBin.Refresh();
            Disk.Refresh();
            Disks.Refresh();
        }

        /// <summary>
        /// Asks for confirmation and returns on cancel or a closed dialog. A failure while emptying
        /// is logged and shown as a notification, but the demo adjustment and the summary refresh
        /// still run.
        /// </summary>
        public void EmptyRecycleBin()
        {
            var windowContext = new DialogViewModel
            {
                Title = Resources.RecycleBin_Empty_Title,
                Text = Resources.RecycleBin_Empty_Desc,
                SubmitButtonName = Resources.RecycleBin_Empty_Empty,
                DiscardButtonName = Resources.Cancel
            };

            var result = _windowManager.ShowDialog(windowContext);
            if (result != true)
                return;

            try
            {
                // Every bin of the scanned drives is emptied; an exception from one bin stops the
                // bins after it.
                _recycleBins.Values.Apply(b => b.Empty(true));
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Unable to empty Recycle Bin.");
                _notificationService.Notify(Resources.RecycleBin_Error_Empty, "", NotificationType.Error);
            }

            // In demo mode nothing is really freed, so the bin's offset is taken off the disk's
            // used space and the bin is set back to zero.
            if (_isDemoMode)
            {
                Disk.UsedSpaceOffset -= RecycleBin.UsedSpaceOffset;
                RecycleBin.UsedSpaceOffset = 0;
            }

            RefreshDataSummary();
        }

        /// <summary>
        /// Groups files that share a stamp into duplicate groups and sets DuplicatorState to
        /// HasDuplicates or NoDuplicates. Files whose stamp cannot be built are logged and left
        /// out, while cancellation ends the search with an exception. Settings are stored in
        /// DuplicatorSettings.
        /// </summary>
        public void PickDuplicates(DuplicatorSettings settings, CancellationToken ct, IStepProgress progress)
        {
            // remove checkmarks immediately if present
            UncheckCurrentDuplicates();
            Duplicates.Clear();

            DuplicatorSettings = settings;
            DuplicatorState = DuplicatorState.None;

            // The settings are in megabytes. The cast to long comes before the multiplication, so
            // large values do not overflow int; for example, 5 gives 5,242,880 bytes.
            var fileSizeUnderInBytes = (long)settings.FileSizeUnder * 1024 * 1024;
            var fileSizeOverInBytes = (long)settings.FileSizeOver * 1024 * 1024;

            // Only existing files are taken. With only IgnoreFileSizeUnder set, a file must be at
            // least the lower bound; with only IgnoreFileSizeOver set, at most the upper bound;
            // with both, inside the range; with neither, any size passes. The cast expects every
            // non-folder element to be a FileElement.
            var files = _elementCollection.Where(
                e =>
                    !e.IsDir && e.Exists &&
                    (!settings.IgnoreFileSizeUnder || settings.IgnoreFileSizeOver || e.Size >= fileSizeUnderInBytes) &&
                    (!settings.IgnoreFileSizeOver || settings.IgnoreFileSizeUnder || e.Size <= fileSizeOverInBytes) &&
                    (!settings.IgnoreFileSizeOver || !settings.IgnoreFileSizeUnder || (e.Size >= fileSizeUnderInBytes && e.Size <= fileSizeOverInBytes))).Cast<FileElement>().ToList();

            if (!files.Any())
            {
                _logger.Debug("[Duplicates] There are no elements matching specified criteria.");
                DuplicatorState = DuplicatorState.NoDuplicates;
                return;
            }

            var stamps = new ConcurrentDictionary<string, ConcurrentBag<FileElement>>();

            // Content matching reads every file, so that pass runs on one thread. Stamps from
            // metadata alone use all processors.
            var options = new ParallelOptions { MaxDegreeOfParallelism = settings.MatchByContent ? 1 : Environment.ProcessorCount, CancellationToken = ct };

            progress?.ResetTotal(files.Count);

            Parallel.ForEach(files, options, (element, state) =>
            {
                ct.ThrowIfCancellationRequested();
                try
                {
                    var stamp = GetStamp(element, settings, ct);
                    // Files with equal stamps land in the same bag. GetOrAdd keeps one bag per
                    // stamp even when threads add at once.
                    stamps.GetOrAdd(stamp, key => new ConcurrentBag<FileElement>()).Add(element);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    _logger.Warn($"[Duplicates] Unable to get stamp for \"{element.FullName}\". Reason: {ex.Message}");
                }
                // Progress advances for every file, including those whose stamp failed, so the
                // total set by ResetTotal is reached.
                progress?.ReportNext();
            });

            var duplicateGroups = new ConcurrentQueue<DuplicatesGroupBase>();

            // Only a content hash makes a group precise; groups built from size, name or date are
            // marked as possible duplicates.
            var accuracy = settings.MatchByContent ? DuplicateAccuracy.Precise : DuplicateAccuracy.Possible;

            Parallel.ForEach(stamps, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount, CancellationToken = ct }, (stamp, state) =>
            {
                ct.ThrowIfCancellationRequested();
                // A stamp shared by one file alone is not a duplicate, so only bags with two or
                // more files become groups.
                if (stamp.Value.Count > 1)
                    duplicateGroups.Enqueue(new FileDuplicatesGroup(stamp.Key, stamp.Value, accuracy));
            });

            Duplicates.AddRange(duplicateGroups);
            DuplicatorState = Duplicates.Any() ? DuplicatorState.HasDuplicates : DuplicatorState.NoDuplicates;

            // Merge calculated sizes of duplicates. At the moment, we don't redraw elements
            // because we consider that this operation has low priority
            Task.Factory.StartNew(() => _elementsMetadata.SetActuals(Duplicates), ct, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// With checkExistenceBefore, only the given elements that are no longer found on disk, and
        /// missing entries inside existing folders, are removed; otherwise all given elements are.
        /// The out list holds every element actually removed, including nested ones when
        /// includeNested is set.
        /// </summary>
        public void DeleteElements(IEnumerable<ElementBase> elements, bool includeNested, bool checkExistenceBefore, bool toRecycleBin, out ICollection<ElementBase> deletedElements)
        {
            // CheckElementsExistence returns the missing elements, not the existing ones, so this
            // keeps only what has already vanished from disk.
            var elmts = checkExistenceBefore ? CheckElementsExistence(elements).ToList() : elements.ToList();
            ICollection<ElementBase> removed = new HashSet<ElementBase>();
            elmts.ForEach(e =>
            {
                // An element not in the index, for example one already cascaded out with its
                // folder, returns false and is not added a second time.
                if (!(includeNested ? _elementCollection.Remove(e, ref removed) : _elementCollection.Remove(e)))
                    return;
                removed.Add(e);
            });

            // Materialized with ToList, so the removal from the root list runs once here and not
            // on every enumeration of deletedElements.
            deletedElements = removed.Select(e =>
            {
                _treeCollection.Remove(e);
                return e;
            }).ToList();

            // Demo mode fakes the space change: a permanent delete lowers the disk's used space,
            // while a delete to the recycle bin raises the bin's offset.
            if (_isDemoMode)
            {
                var deletedSize = deletedElements.Sum(e => e.Size);
                Disk.UsedSpaceOffset -= !toRecycleBin ? deletedSize : 0;
                RecycleBin.UsedSpaceOffset += toRecycleBin ? deletedSize : 0;
            }

            // The message counts and sizes the requested elements after the existence filter, not
            // the cascaded list.
            OnFilesOperationComplete(FilesOperationMessage.Deleted(elmts.Count, elmts.Sum(e => e.Size)));
        }

        /// <summary>
        /// Grows or shrinks the top list to topNumber, keeping the entries already shown. New
        /// entries come from the index in size-descending order, with folders left out unless
        /// showDirs is set. forceSort is not read here.
        /// </summary>
        public void RefreshTop(int topNumber, bool forceSort = false, bool showDirs = false)
        {
            // Notifications are paused during the bulk change and replaced by one Refresh, so the
            // bound view redraws once.
            TopElements.IsNotifying = false;
            if (TopElements.Count < topNumber)
                TopElements.AddRange(_elementCollection.Where(e => !TopElements.Contains(e)).Where(e => showDirs || !e.IsDir).Take(topNumber - TopElements.Count).ToList());
            else if (TopElements.Count > topNumber)
                TopElements.RemoveRange(TopElements.Skip(topNumber).Take(TopElements.Count - topNumber).ToList());
            TopElements.IsNotifying = true;
            TopElements.Refresh();

            TopNumber = topNumber;

            // Metadata for the listed elements is filled in on a background task that is not
            // awaited.
            Task.Factory.StartNew(() => _elementsMetadata.SetActuals(TopElements), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// With allInOne, one pane shows every root. Otherwise each root gets its own pane showing
        /// its children, or the file itself when the root is a file. Existing panes are discarded
        /// either way.
        /// </summary>
        public void RefreshContent(bool allInOne)
        {
            ContentElements.IsNotifying = false;
            ContentElements.Clear();
            if (allInOne)
            {
                ContentElements.Add(new BindableCollection<ElementBase>(_treeCollection));
            }
            else
            {
                foreach (var elementBase in _treeCollection)
                {
                    ContentElements.Add(new BindableCollection<ElementBase>(GetChildren(elementBase)));
                }
            }
            ContentElements.IsNotifying = true;
            ContentElements.Refresh();
            AllElementsInOne = allInOne;
        }

        /// <summary>
        /// Replaces the contents of an existing pane; a null list puts the scanned roots back into
        /// it.
        /// </summary>
        public void SetContent(IList<ElementBase> elements, int destinationIndex)
        {
            // Only an existing pane can be replaced.
            if (destinationIndex < 0 || destinationIndex >= ContentElements.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(destinationIndex),
                    $"Currently destination index must be within the interval from 0 to {ContentElements.Count - 1}.");
            }

            var targets = elements ?? _treeCollection;

            // Both the pane and the outer collection are kept quiet during the swap, then
            // refreshed once each.
            ContentElements[destinationIndex].IsNotifying = false;
            ContentElements.IsNotifying = false;
            ContentElements[destinationIndex].Clear();
            ContentElements[destinationIndex].AddRange(targets);
            ContentElements[destinationIndex].IsNotifying = true;
            ContentElements.IsNotifying = true;
            ContentElements[destinationIndex].Refresh();
            ContentElements.Refresh();

            Task.Factory.StartNew(() => _elementsMetadata.SetActuals(targets), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Returns the elements missing from disk. An existing folder is searched recursively, but
        /// a missing folder is listed alone, without its children.
        /// </summary>
        private static IEnumerable<ElementBase> CheckElementsExistence(IEnumerable<ElementBase> elements)
        {
            var notExisting = new List<ElementBase>();

            foreach (var element in elements)
            {
                if (!element.CheckExistence())
                {
                    notExisting.Add(element);
                    continue;
                }

                if (element is DirectoryElement dir)
                    notExisting.AddRange(CheckElementsExistence(dir.ChildElements));
            }

            return notExisting;
        }

        /// <summary>
        /// Selects the ready drives holding any scan path, largest drive first. It then builds the
        /// combined Disk element and a RecycleBin element over the bins on those drives that exist.
        /// </summary>
        private void MergeAllDisksIntoOne(IEnumerable<string> scanPaths)
        {
            var scanDisks = _drives
                .OrderByDescending(d => d.Value.TotalSize)
                .Where(d => scanPaths.Any(f => f.StartsWith(d.Key, StringComparison.OrdinalIgnoreCase)))
                .ToList();

            _recycleBins = scanDisks
                .Select(d => new RecycleBinInfo(d.Key))
                .Where(rb => rb.Exists)
                .ToDictionary(rbi => rbi.DriveLetter, rbi => rbi);

            // In demo mode the used-space offset starts at the total size of the scanned roots.
            Disk = new DiskElement(scanDisks.Select(d => d.Value).ToArray())
            {
                UsedSpaceOffset = _isDemoMode ? _treeCollection.Sum(e => e.Size) : 0
            };

            RecycleBin = new RecycleBinElement(_recycleBins.Values.OrderByDescending(rb => rb.AllocatedSize).ToArray());
        }

        /// <summary>
        /// Published on the calling thread, so subscribers run before the caller continues.
        /// </summary>
        private void OnFilesOperationComplete(FilesOperationMessage message)
        {
            _eventAggregator.PublishOnCurrentThreadAsync(message);
        }

        /// <summary>
        /// Root percentages are always set synchronously. Every other element is updated either on
        /// a background task or on the caller's thread.
        /// </summary>
        public void RefreshPercents(bool runAsync)
        {
            var sizeSummary = SizeSummary.Get(Disks, _treeCollection);
            _treeCollection.ForEach(elmt => elmt.RefreshPercents(sizeSummary));

            // A pass still running from an earlier call is cancelled before a new one starts,
            // since both would write the same elements.
            if (_percentRefreshCts != null && !_percentRefreshCts.IsCancellationRequested)
                _percentRefreshCts.Cancel();

            if (runAsync)
            {
                _percentRefreshCts = new CancellationTokenSource();
                var token = _percentRefreshCts.Token;
                Task.Factory.StartNew(() => UpdatePercents(token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                return;
            }

            UpdatePercents(CancellationToken.None);

            // Shares sizeSummary with the root update. When cancelled it stops between elements
            // and leaves the remaining ones with their old percentages.
            void UpdatePercents(CancellationToken ct)
            {
                foreach (var elmt in _elementCollection.Where(elmt => elmt.Parent != null))
                {
                    if (ct.IsCancellationRequested) break;
                    elmt.RefreshPercents(sizeSummary);
                }
            }
        }

        /// <summary>
        /// Clears checkmarks in the previous groups and makes their files checkable again before
        /// the groups are dropped.
        /// </summary>
        private void UncheckCurrentDuplicates()
        {
            Duplicates.Apply(dg => dg.Duplicates.Apply(d =>
            {
                d.IsChecked = false;
                d.IsCheckable = true;
            }));
        }

        private IEnumerable<ElementBase> GetChildren(ElementBase element)
        {
            if (!element.IsDir)
                return new List<ElementBase> { element };
            return ((DirectoryElement)element).ChildElements;
        }

        /// <summary>
        /// Sorting places each path ahead of the longer paths that start with it. The comparer then
        /// treats a path under one already added as equal, so only the topmost path of each nested
        /// chain is kept.
        /// </summary>
        private static IEnumerable<string> GetUniquePaths(string[] paths)
        {
            var uniquePaths = new HashSet<string>(new UniquePathComparer(true));

            foreach (var path in paths.OrderBy(p => p))
                uniquePaths.Add(path);

            return uniquePaths;
        }

        /// <summary>
        /// Builds one tree from a layer's entries, keyed by full name so each path becomes one
        /// element. Every entry advances the progress, skipped ones included. It returns every
        /// element built and throws when no element without a parent exists, for example when the
        /// list is empty.
        /// </summary>
        private static IEnumerable<ElementBase> HandleFileSystemEntries(IReadOnlyList<FileSystemEntry> fileSystemEntries, CancellationToken ct, ICollection<Exclusion> exclusions, IStepProgress progress, out ElementBase rootElement)
        {
            var handledElements = new Dictionary<string, ElementBase>();

            foreach (var fileSystemEntry in fileSystemEntries)
            {
                ct.ThrowIfCancellationRequested();
                HandleFileSystemEntry(fileSystemEntry, handledElements, element => ElementsMetadata.SetDefaults(element, false), exclusions);
                progress.ReportNext();
            }

            // The first parentless element becomes the root of this tree.
            rootElement = handledElements.Values.FirstOrDefault(e => e.Parent == null) ?? throw new Exception("Can't find root element.");
            return handledElements.Values;
        }

        /// <summary>
        /// Creates the element for an entry after creating its parent chain through recursion, so a
        /// parent always exists before its children are attached. Already built paths are returned
        /// from the dictionary. A skipped entry yields null and records an exclusion instead of an
        /// element.
        /// </summary>
        private static ElementBase HandleFileSystemEntry(FileSystemEntry fileSystemEntry, IDictionary<string, ElementBase> handledElements, Action<ElementBase> onElementHandled, ICollection<Exclusion> exclusions)
        {
            if (string.IsNullOrEmpty(fileSystemEntry.FullName))
                throw new ArgumentException("Invalid file system entry detected. File name is empty");

            // Entries reached earlier as a parent of another entry are not built twice.
            if (handledElements.TryGetValue(fileSystemEntry.FullName, out var existing))
                return existing;

            var parent = fileSystemEntry.Parent != null
                ? HandleFileSystemEntry(fileSystemEntry.Parent, handledElements, onElementHandled, exclusions)
                : null;

            var parentDir = parent as DirectoryElement;

            // A skipped path is recorded in the shared exclusion list and on every ancestor
            // folder, and no element is created for it.
            if (fileSystemEntry.SkipCode != null)
            {
                var exclusion = new Exclusion(fileSystemEntry.FullName, fileSystemEntry.SkipCode.Value);
                exclusions.Add(exclusion);
                PushExclusion(exclusion, parentDir);
                return null;
            }

            // The Directory attribute alone decides between a folder and a file element.
            var elmt = !fileSystemEntry.Attributes.HasFlag(FileAttributes.Directory) ?
                (ElementBase)new FileElement(fileSystemEntry.FullName, fileSystemEntry.Attributes, (long)fileSystemEntry.Size, fileSystemEntry.CreationTime, fileSystemEntry.ChangeTime, parent) :
                new DirectoryElement(fileSystemEntry.FullName, fileSystemEntry.Attributes, (long)fileSystemEntry.Size, fileSystemEntry.CreationTime, fileSystemEntry.ChangeTime, parent);

            parentDir?.ChildElements.Add(elmt);

            handledElements.Add(elmt.FullName, elmt);
            onElementHandled(elmt);

            return elmt;
        }

        /// <summary>
        /// Adds the exclusion to the given folder and then to each folder above it up to the root.
        /// Every parent is cast to DirectoryElement.
        /// </summary>
        private static void PushExclusion(Exclusion exclusion, DirectoryElement target)
        {
            while (true)
            {
                if (target == null) return;
                target.Exclusions.Add(exclusion);
                target = (DirectoryElement)target.Parent;
            }
        }

        /// <summary>
        /// Builds the grouping key for one file from the parts chosen in the settings. For example,
        /// a 1024-byte file named a.txt with name matching only gives "1024|a.txt|". The content
        /// hash, when asked for, is added last and reads the whole file.
        /// </summary>
        public static string GetStamp(FileElement fileElement, DuplicatorSettings settings, CancellationToken ct)
        {
            var sb = new StringBuilder();

            // Size always leads the stamp, so files of different sizes never match, even by
            // content. Each part ends with '|', which no file name holds, so parts cannot run
            // into each other (12 + "3a.txt" against 123 + "a.txt").
            sb.Append(fileElement.Size).Append('|');

            if (settings.MatchByName)
                sb.Append(fileElement.Name).Append('|');

            // Date matching also adds the file's extension, so files with equal times but
            // different extensions get different stamps.
            if (settings.MatchByModifiedDate)
            {
                sb.Append(fileElement.Extension).Append('|');
                sb.Append(fileElement.DateModified.Ticks).Append('|');
            }

            if (settings.MatchByContent)
                sb.Append(GetContentStamp(fileElement, null, ct));

            return sb.ToString();
        }

        /// <summary>
        /// Hashes the whole file and returns the digest as hyphen-separated hex byte pairs, the
        /// format of BitConverter.ToString.
        /// </summary>
        public static string GetContentStamp(FileElement fileElement, IByteProgress progress, CancellationToken ct)
        {
            return BitConverter.ToString(ComputeMd5Hash(fileElement.FullName, ct, progress));
        }

        /// <summary>
        /// Reads the file in blocks and feeds each block to MD5, reporting progress when a progress
        /// object is given. The block size comes from that object, or from
        /// ByteProgress.DefaultBlockSize otherwise.
        /// </summary>
        private static byte[] ComputeMd5Hash(string fullname, CancellationToken ct, IByteProgress progress)
        {
            var blockSize = ByteProgress.DefaultBlockSize;
            if (progress != null)
                blockSize = progress.BlockSize;

            // FileShare.ReadWrite lets the file be hashed while another process holds it open for
            // writing.
            using (var fs = new FileStream(fullname, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var md5 = MD5.Create())
            {
                long ttlBytesRead = 0;
                var buffer = new byte[blockSize];
                // The do-while reads at least once, so an empty file still passes one zero-length
                // block and gets the MD5 of no data.
                do
                {
                    ct.ThrowIfCancellationRequested();
                    var bytesRead = fs.Read(buffer, 0, blockSize);
                    // TransformBlock returns the number of bytes it processed, which builds the
                    // running total for cumulative progress reports.
                    ttlBytesRead += md5.TransformBlock(buffer, 0, bytesRead, buffer, 0);
                    if (progress != null)
                        progress.Report(progress.ReportType == ByteReportType.Increment ? bytesRead : ttlBytesRead);
                } while (fs.Position < fs.Length);
                // The final call with no bytes closes the hash; md5.Hash is only available after
                // it.
                md5.TransformFinalBlock(buffer, 0, 0);
                return md5.Hash;
            }
        }

        /// <summary>
        /// Equality for path de-duplication: two paths match when they are equal, or when one is an
        /// ancestor of the other, case-insensitively when asked.
        /// </summary>
        private class UniquePathComparer : IEqualityComparer<string>
        {
            private readonly bool _ignoreCase;

            public UniquePathComparer(bool ignoreCase)
            {
                _ignoreCase = ignoreCase;
            }

            public bool Equals(string x, string y)
            {
                if (x == null || y == null)
                    throw new ArgumentNullException();

                var comparison = _ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

                if (string.Equals(x, y, comparison))
                    return true;

                var xDepth = Depth(x);
                var yDepth = Depth(y);

                // Distinct paths of the same depth cannot be nested, so they never match.
                if (xDepth == yDepth)
                    return false;

                // Only a shallower x that prefixes y up to a separator counts as equal, so a nested
                // path is dropped when its ancestor is already in the set, while "C:\a" does not
                // take in "C:\ab\c".
                return y.StartsWith(x.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, comparison);
            }

            /// <summary>
            /// Every string gets the same hash code, so the set compares each new path with Equals
            /// against every stored path; an ancestor match could not be found through ordinary
            /// hashing.
            /// </summary>
            public int GetHashCode(string obj) => 0;

            /// <summary>
            /// Counts path segments after dropping trailing separators; for example, "C:\a\b\"
            /// becomes "C:\a\b" and yields 3.
            /// </summary>
            private static int Depth(string path) => path?.TrimEnd(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar).Length ?? 0;
        }

        /// <summary>
        /// Orders elements by size and breaks ties by full name, ignoring case; descending reverses
        /// both.
        /// </summary>
        private class BySize : IComparer<ElementBase>
        {
            private readonly bool _descending;
            public BySize(bool descending)
            {
                _descending = descending;
            }
            public int Compare(ElementBase x, ElementBase y)
            {
                var result = x.Size.CompareTo(y.Size);
                // A sorted set treats a comparison of zero as the same item, so without this
                // tie-break two different files of 10 bytes could not both be stored.
                result = result == 0 ? string.Compare(x.FullName, y.FullName, StringComparison.OrdinalIgnoreCase) : result;
                return result * (_descending ? -1 : 1);
            }
        }

        /// <summary>
        /// Keeps each element in two places: a sorted set for largest-first enumeration and a
        /// dictionary for lookup by full name, ignoring case. Both must change together. The sort
        /// key is the size, so an element's size must not change while it is in the set.
        /// </summary>
        private class UniqueElementCollection : ICollection<ElementBase>
        {
            private readonly ICollection<ElementBase> _collection;
            private readonly Dictionary<string, ElementBase> _dictionary;

            public UniqueElementCollection()
            {
                // Enumeration order comes from this set: largest element first.
                _collection = new SortedSet<ElementBase>(new BySize(descending: true));
                _dictionary = new Dictionary<string, ElementBase>(StringComparer.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Builds both structures from an existing map. Copying into a case-insensitive
            /// dictionary throws if two keys differ only by case.
            /// </summary>
            public UniqueElementCollection(IDictionary<string, ElementBase> dictionary)
            {
                if (dictionary == null) throw new ArgumentNullException(nameof(dictionary));
                _collection = new SortedSet<ElementBase>(dictionary.Values, new BySize(descending: true));
                _dictionary = new Dictionary<string, ElementBase>(dictionary, StringComparer.OrdinalIgnoreCase);
            }

            public ElementBase this[string key] => _dictionary[key];

            public IEnumerator<ElementBase> GetEnumerator() => _collection.GetEnumerator();
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

            /// <summary>
            /// Rejects a second element with the same full name, ignoring case, before touching
            /// either structure, so the two never disagree.
            /// </summary>
            public void Add(ElementBase item)
            {
                var key = GetKey(item);
                if (_dictionary.ContainsKey(key))
                    throw new ArgumentException($"An item with {key} key has already been added.", nameof(item));
                _collection.Add(item);
                _dictionary.Add(item.FullName, item);
            }

            public void Clear()
            {
                _collection.Clear();
                _dictionary.Clear();
            }

            public bool Contains(ElementBase item) => _dictionary.ContainsKey(GetKey(item));

            public void CopyTo(ElementBase[] array, int arrayIndex)
            {
                _collection.CopyTo(array, arrayIndex);
            }

            /// <summary>
            /// Removal always cascades through the children. The list of cascaded elements is kept
            /// only for this call.
            /// </summary>
            public bool Remove(ElementBase item)
            {
                ICollection<ElementBase> cascaded = new List<ElementBase>();
                return Remove(item, ref cascaded);
            }

            /// <summary>
            /// Removes the item and, for a folder, all its descendants, appending the descendants
            /// to cascaded. The item is detached from its parent, every ancestor shrinks by its
            /// size, and every removed file leaves its duplicate group. Returns false when the item
            /// is no longer indexed.
            /// </summary>
            public bool Remove(ElementBase item, ref ICollection<ElementBase> cascaded)
            {
                if (item == null) throw new ArgumentNullException(nameof(item));

                // An item already gone, e.g. cascaded out with a folder removed before it, is not
                // removed again.
                var key = GetKey(item);
                if (!_dictionary.ContainsKey(key))
                    return false;

                // Descendants are removed before the ancestor sizes change, so they are still
                // found by the sizes they had when they were added.
                var parentElement = item as DirectoryElement;
                if (parentElement != null)
                    RemoveChildElements(parentElement, ref cascaded);

                // The item is unhooked from its parent folder, but its own child list is left as
                // it was.
                var itemParent = item.Parent as DirectoryElement;
                itemParent?.ChildElements.Remove(item);

                // Must run while the item still holds its size, and before RemoveInner, since it
                // re-sorts each ancestor by its new size.
                ResetSize(item);

                // Every removed element, nested ones included, is detached from its duplicate
                // group and the group's checked count drops if it was checked, so the group counts
                // and total size stay right.
                foreach (var child in cascaded.Union(new[] {item}))
                {
                    if (child.DuplicateGroup != null)
                    {
                        if (child is FileElement file)
                        {
                            if (child.IsChecked)
                                child.DuplicateGroup.DuplicatesCheckedCount--;
                            child.DuplicateGroup.Size -= file.Size;
                            child.DuplicateGroup.Duplicates.Remove(file);
                            child.DuplicateGroup = null;
                        }
                    }
                }

                // Removed from the sorted set last, with its size unchanged, so the set can still
                // locate it.
                return RemoveInner(key, item);
            }

            public int Count => _collection.Count;
            public bool IsReadOnly => _collection.IsReadOnly;

            public bool TryGetValue(string key, out ElementBase element)
            {
                return _dictionary.TryGetValue(key, out element);
            }

            /// <summary>
            /// Empty and null full names are both rejected, since the full name is the dictionary
            /// key.
            /// </summary>
            private static string GetKey(ElementBase item)
            {
                if (string.IsNullOrEmpty(item.FullName))
                {
                    throw new NullReferenceException($"{nameof(ElementBase.FullName)} must be non NULL value.");
                }

                return item.FullName;
            }

            private bool RemoveInner(string key, ElementBase item)
            {
                // The non-short-circuit & makes the dictionary removal run even when the set
                // removal fails, so no stale key stays behind.
                return _collection.Remove(item) & _dictionary.Remove(key);
            }

            /// <summary>
            /// Walks the whole subtree depth-first, removing every descendant from both structures
            /// and listing each one in removedElmts.
            /// </summary>
            private void RemoveChildElements(DirectoryElement item, ref ICollection<ElementBase> removedElmts)
            {
                foreach (var elmt in item.ChildElements)
                {
                    RemoveInner(GetKey(elmt), elmt);
                    removedElmts.Add(elmt);
                    if (elmt is DirectoryElement parent)
                        RemoveChildElements(parent, ref removedElmts);
                }
            }

            /// <summary>
            /// Subtracts the element's size from each ancestor up to the root and recomputes
            /// percentages on the way. For example, with a 100-byte parent and a 40-byte element,
            /// the parent becomes 60 bytes and a 60-byte sibling becomes 100% of it.
            /// </summary>
            private void ResetSize(ElementBase element)
            {
                var parent = element.Parent;
                while (parent != null)
                {
                    // Each ancestor leaves the sorted set before its size changes and is re-added
                    // afterwards, keeping the size order valid.
                    _collection.Remove(parent);
                    parent.Size -= element.Size;
                    parent.SizePercent.Directory = SizePercent.GetPercentOfDirectory(parent.Size, parent.Parent?.Size);
                    _collection.Add(parent);
                    if (parent is DirectoryElement dir)
                    {
                        dir.ChildElements.Apply(elmt => elmt.SizePercent.Directory = SizePercent.GetPercentOfDirectory(elmt.Size, parent.Size));
                    }

                    parent = parent.Parent;
                }
            }
        }
    }
}
