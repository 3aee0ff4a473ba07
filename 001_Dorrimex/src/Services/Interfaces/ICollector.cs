/*
 * Declares the service that turns disks and target paths into element collections, finds duplicate
 * groups and deletes elements. It exposes bindable collections that update the views. ScanData and
 * PickDuplicates take a cancellation token and a progress sink, so both can be stopped and
 * reported on while they run.
 */
using Dorrimex.Core;
using Dorrimex.Core.FileSystem;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Caliburn.Micro;
using System.Collections.Generic;
using System.Threading;

namespace Dorrimex.Services.Interfaces
{
    interface ICollector
    {
        DiskElement Disk { get; }
        RecycleBinElement RecycleBin { get; }
        bool AllElementsInOne { get; }
        DuplicatorState DuplicatorState { get; set; }
        DuplicatorSettings DuplicatorSettings { get; }
        bool HasElements { get; }
        int TopNumber { get; }

        BindableCollection<DiskElement> Disks { get; }
        ICollection<ElementBase> AllElements { get; }
        BindableCollection<ElementBase> TopElements { get; }
        BindableCollection<BindableCollection<ElementBase>> ContentElements { get; }
        BindableCollection<DuplicatesGroupBase> Duplicates { get; }
        List<Exclusion> Exclusions { get; }

        void FindDisks();
        void RefreshDataSummary();
        void EmptyRecycleBin();

        void ScanData(string[] targetPaths, CollectingParameters collectionParameters, CancellationToken ct, IScanProgress progress);
        void PickDuplicates(DuplicatorSettings settings, CancellationToken ct, IStepProgress progress);
        /// <summary>
        /// deletedElements is an out parameter, so any implementation must assign it before
        /// returning normally, even when nothing was deleted.
        /// </summary>
        void DeleteElements(IEnumerable<ElementBase> elements, bool includeNested, bool checkExistenceBefore, bool toRecycleBin, out ICollection<ElementBase> deletedElements);
        void RefreshPercents(bool runAsync);
        /// <summary>
        /// forceSort and showDirs default to false, so RefreshTop(n) leaves both off.
        /// </summary>
        void RefreshTop(int topNumber, bool forceSort = false, bool showDirs = false);
        void RefreshContent(bool allInOne);
        void SetContent(IList<ElementBase> elements, int destinationIndex);
    }
}
