/*
 * Runs the scanning pipeline over a small real folder tree in a unique temp directory. The .NET
 * driver walks the tree and tags exclusions, and a collector resolved from a SimpleInjector
 * container sums folder sizes and groups duplicates. A snapshot written during a scan is read back
 * through the snapshot driver, and the private NTFS conversion step is checked by reflection.
 * Because Caliburn's static IoC.GetInstance is pointed at the container, Dispose restores the
 * captured original and deletes both temp folders. Paths in assertions are written with slashes,
 * and P turns them into the platform separator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Caliburn.Micro;
using Dorrimex.Core;
using Dorrimex.Core.FileSystem;
using Dorrimex.Core.FileSystem.Ntfs;
using Dorrimex.Core.FileSystem.Ntfs.Internal;
using Dorrimex.Core.FileTypes;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.Conditions;
using Dorrimex.Framework.Licensing;
using Dorrimex.Framework.Logging;
using Calnovik.Client.Licensing;
using Calnovik.Client.Licensing.LicenseStores;
using Dorrimex.Services.Implementations;
using Dorrimex.Services.Interfaces;
using Serilog;
using SimpleInjector;
using Xunit;
using ILogger = Dorrimex.Framework.Logging.ILogger;

namespace Dorrimex.Tests
{
    public class ScanTests : IDisposable
    {
        private static readonly char Sep = Path.DirectorySeparatorChar;
        private readonly string _root = Path.Combine(Path.GetTempPath(), "scan-" + Guid.NewGuid().ToString("N"));
        private readonly string _snapshots = Path.Combine(Path.GetTempPath(), "snap-" + Guid.NewGuid().ToString("N"));
        private readonly ILogger _logger = new SerilogAdapter(new LoggerConfiguration().CreateLogger());
        /// <summary>
        /// Captured when the instance is built, so Dispose can restore the static locator and later
        /// tests are not served by this test's container.
        /// </summary>
        private readonly Func<Type, string, object> _getInstance = IoC.GetInstance;

        public void Dispose()
        {
            IoC.GetInstance = _getInstance;
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
            if (Directory.Exists(_snapshots)) Directory.Delete(_snapshots, true);
        }

        [Fact]
        public void DotNetDriverReturnsEveryEntryWithSizesParentsAndSkipCodes()
        {
            MakeTree();

            // Keys are paths relative to the root, so the root itself has the empty string as its
            // key.
            var entries = new DotNetDriver(_logger).TraverseDown(_root, Parameters(), CancellationToken.None, Progress())
                .ToDictionary(e => e.FullName.Substring(_root.Length).TrimStart(Sep));

            // Excluded entries are still returned with a skip code, but inner.txt inside the
            // excluded skip folder is never visited, so it has no entry.
            Assert.Equal(new[] { "", ".hidden", "a", P("a/b"), P("a/b/deep.txt"), P("a/one.txt"), "empty.txt", "skip", "x.tmp" },
                entries.Keys.OrderBy(k => k, StringComparer.Ordinal));
            // Only the root lacks a parent; Same shows that every other entry holds a reference to
            // its parent's entry object.
            Assert.Null(entries[""].Parent);
            Assert.Same(entries["a"], entries[P("a/b")].Parent);
            Assert.Same(entries[P("a/b")], entries[P("a/b/deep.txt")].Parent);
            // The sizes are the lengths of the ASCII text written: five characters in deep.txt and
            // three in one.txt.
            Assert.Equal(5UL, entries[P("a/b/deep.txt")].Size);
            Assert.Equal(3UL, entries[P("a/one.txt")].Size);
            Assert.Null(entries[P("a/one.txt")].SkipCode);
            // Both pattern exclusions report FilterByPath, whether the pattern hits a folder (the
            // separator plus skip pattern) or a file (*.tmp).
            Assert.Equal(SkipCode.FilterByPath, entries["skip"].SkipCode);
            Assert.Equal(SkipCode.FilterByPath, entries["x.tmp"].SkipCode);
            // .hidden is caught by the Hidden attribute condition, and empty.txt by the
            // size-equals-0 condition.
            Assert.Equal(SkipCode.FilterByAttributes, entries[".hidden"].SkipCode);
            Assert.Equal(SkipCode.FilterBySize, entries["empty.txt"].SkipCode);
        }

        [Fact]
        public void CollectorSumsFolderSizesAndFillsExclusions()
        {
            MakeTree();
            var collector = MakeCollector();

            collector.ScanData(new[] { _root }, Parameters(), CancellationToken.None, Progress());

            var elements = collector.AllElements.ToDictionary(e => e.FullName);
            var root = (DirectoryElement)elements[_root];
            // Only kept files count: 3 bytes of one.txt plus 5 bytes of deep.txt gives 8; x.tmp,
            // .hidden, empty.txt and skip add nothing.
            Assert.Equal(8, root.Size);
            Assert.Equal(8, elements[Path.Combine(_root, "a")].Size);
            Assert.Equal(5, elements[Path.Combine(_root, P("a/b"))].Size);
            // Five elements: root, a, a/b and the two kept files. Excluded entries are not
            // elements.
            Assert.Equal(5, elements.Count);
            Assert.True(collector.HasElements);
            var reasons = collector.Exclusions.ToDictionary(e => Path.GetFileName(e.FullName), e => e.SkipCode);
            // The four exclusions are skip, x.tmp, .hidden and empty.txt; inner.txt is not among
            // them because its folder was never entered.
            Assert.Equal(4, reasons.Count);
            Assert.Equal(SkipCode.FilterByPath, reasons["skip"]);
            Assert.Equal(SkipCode.FilterByAttributes, reasons[".hidden"]);
            Assert.Equal(SkipCode.FilterBySize, reasons["empty.txt"]);
            // All four excluded entries sit directly in the root, so the root holds all of them.
            Assert.Equal(4, root.Exclusions.Count);
            // No snapshot argument was passed, so no snapshot folder was created.
            Assert.False(Directory.Exists(_snapshots));
        }

        [Fact]
        public void CollectorScansANestedPathOnceAndKeepsAPathThatOnlySharesItsPrefix()
        {
            MakeTree();
            // ab shares its leading characters with a but is not inside it, so it has to survive
            // the removal of nested sources.
            Write("ab/c/x.txt", "xy");
            var collector = MakeCollector();

            // a/b lies inside a and comes first in the list; it must be scanned once as part of a,
            // not twice. New CollectingParameters carries no exclusions.
            collector.ScanData(new[] { Path.Combine(_root, P("a/b")), Path.Combine(_root, "a"), Path.Combine(_root, P("ab/c")) },
                new CollectingParameters(), CancellationToken.None, Progress());

            // The root is missing because it was not a source, and only ab/c was asked for under
            // ab.
            Assert.Equal(new[] { "a", P("a/b"), P("a/b/deep.txt"), P("a/one.txt"), P("ab/c"), P("ab/c/x.txt") },
                collector.AllElements.Select(e => e.FullName.Substring(_root.Length + 1)).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void PickDuplicatesGroupsCopiesByNameAndSizeOrByContent()
        {
            Write("d1/same.txt", "hello");
            Write("d2/same.txt", "hello");
            Write("d3/same.txt", "jello");
            Write("d3/single.txt", "only one");
            // Size and name must not run together: 12 + "3a.txt" against 123 + "a.txt".
            Write("d4/3a.txt", new string('x', 12));
            Write("d5/a.txt", new string('x', 123));
            var collector = MakeCollector();
            collector.ScanData(new[] { _root }, new CollectingParameters(), CancellationToken.None, Progress());

            // A limit of 4096 MB is 2^32 bytes: all these files are under it.
            collector.PickDuplicates(new DuplicatorSettings(true, false, false, false, true, 0, 4096), CancellationToken.None, null);
            // The three same.txt files, each 5 bytes, form the one group even though d3's text
            // differs; 3a.txt (12 bytes) and a.txt (123 bytes) stay apart.
            var byName = Assert.Single(collector.Duplicates);
            Assert.Equal(3, byName.Duplicates.Count);
            Assert.Equal(DuplicatorState.HasDuplicates, collector.DuplicatorState);

            // These settings group by content, so jello in d3 no longer matches hello, leaving
            // only d1 and d2.
            collector.PickDuplicates(new DuplicatorSettings(true, false, true, false, false, 0, 0), CancellationToken.None, null);
            var byContent = Assert.Single(collector.Duplicates);
            Assert.Equal(new[] { P("d1/same.txt"), P("d2/same.txt") },
                byContent.Duplicates.Select(d => d.FullName.Substring(_root.Length + 1)).OrderBy(n => n));
        }

        /// <summary>
        /// Reading a volume's MFT needs Windows; the records read are turned into entries by
        /// the step called here.
        /// </summary>
        [Fact]
        public void NtfsRecordsUnderAFolderWhoseParentIsOutOfTheMftAreLeftOut()
        {
            // Each record has one name with the index of its parent record; index 0 is the root
            // record.
            FileRecord? NewRecord(string name, uint parent, FileAttributes attributes) =>
                new FileRecord { Names = new[] { new FileName(name, parent) }, Attributes = attributes, Size = 1 };
            // lost names parent 9, which no record has, so lost is dropped, and so is inside.txt,
            // whose parent is record 1 (lost). kept.txt sits directly under record 0.
            var records = new[] { NewRecord(".", 0, FileAttributes.Directory), NewRecord("lost", 9, FileAttributes.Directory),
                NewRecord("inside.txt", 1, FileAttributes.Normal), NewRecord("kept.txt", 0, FileAttributes.Normal) };
            // The step is private and reached by name, so renaming it makes this test fail at run
            // time.
            var convert = typeof(NtfsDriver).GetMethod("ConvertToFileSystemEntries", BindingFlags.NonPublic | BindingFlags.Instance);

            var entries = (IReadOnlyList<FileSystemEntry>)convert.Invoke(new NtfsDriver(_logger), new object[] { _root, records, CancellationToken.None, Progress() });

            // The root record's entry is named after the scanned path, not ".".
            Assert.Equal(new[] { _root, Path.Combine(_root, "kept.txt") }, entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void SnapshotSavedByTheScanLoadsTheSameEntriesAndParents()
        {
            MakeTree();
            // The snapshot command-line argument makes the scan also write a CSV snapshot into
            // this test's snapshot folder.
            var collector = MakeCollector(StartupArgs.CmdSnapshot);
            collector.ScanData(new[] { _root }, Parameters(), CancellationToken.None, Progress());
            // A second walk with the same parameters gives the reference list to compare the
            // snapshot with.
            var walked = new DotNetDriver(_logger).TraverseDown(_root, Parameters(), CancellationToken.None, Progress());

            // The scan is expected to write exactly one snapshot file.
            var file = Assert.Single(Directory.GetFiles(_snapshots, "*" + CsvFileSystemSnapshot.SnapshotFileExtension));
            var loaded = new SnapshotDriver(new CsvFileSystemSnapshot(_logger, _snapshots))
                .TraverseDown(file, null, CancellationToken.None, Progress()).ToDictionary(e => e.FullName);

            Assert.Equal(walked.Count, loaded.Count);
            foreach (var entry in walked)
            {
                var copy = loaded[entry.FullName];
                // Parents are compared by full name because the loaded entries are separate
                // objects.
                Assert.Equal(entry.Parent?.FullName, copy.Parent?.FullName);
                // The tuples compare all the stored fields in one assertion, so any field lost on
                // the way through the CSV fails here.
                Assert.Equal((entry.Size, entry.Attributes, entry.SkipCode, entry.CreationTime, entry.ChangeTime),
                    (copy.Size, copy.Attributes, copy.SkipCode, copy.CreationTime, copy.ChangeTime));
            }
        }

        private static string P(string path) => path.Replace('/', Sep);

        private void Write(string relative, string content)
        {
            var path = Path.Combine(_root, P(relative));
            // Creates any missing parent folders, so a single call can place a file deep in the
            // tree.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        /// <summary>
        /// Two kept files in nested folders, and one file or folder for each exclusion: a folder
        /// by pattern (with a file inside that must not be listed), a file by pattern, a hidden
        /// file (on Linux a name starting with a dot) and an empty file.
        /// </summary>
        private void MakeTree()
        {
            Write("a/one.txt", "abc");
            Write("a/b/deep.txt", "12345");
            Write("skip/inner.txt", "inner");
            Write("x.tmp", "tmp");
            Write(".hidden", "h");
            Write("empty.txt", "");
        }

        /// <summary>
        /// Built as MainViewModel.Scan builds them, with the exclusions the settings can ask for.
        /// </summary>
        private static CollectingParameters Parameters()
        {
            // The last two arguments are the excluded file and folder patterns. The folder pattern
            // uses the platform separator, so it matches on any OS.
            var fileTypes = new FileTypeManager(null, null, "*.tmp", "*" + Sep + "skip");
            // ThinningFactor is 15 as in the scan; any entry with the Hidden flag is excluded, and
            // so is any file whose size equals 0.
            return new CollectingParameters
            {
                ThinningFactor = 15,
                ExcludedDirPatterns = fileTypes.GetAllExcludedFolders(),
                ExcludedFilePatterns = fileTypes.GetAllExcludedFiles(),
                ExcludedFileAttributes = new ConditionGroup<Enum>(new Condition<Enum>[] { new FlagsCondition(FileAttributes.Hidden) }, CheckEnum.AtLeastOne),
                ExcludedFileSizes = new ConditionGroup<long>(new[] { new IntegerCondition(NumberOperationEnum.Equals, 0) }, CheckEnum.AtLeastOne),
            };
        }

        /// <summary>
        /// Progress with no callbacks, so reporting does nothing.
        /// </summary>
        private static ScanProgress Progress() => new ScanProgress(null, null, null, null, null);

        /// <summary>
        /// Registered as AppBootstrapper registers them, with IoC pointed at the container as the
        /// bootstrapper does; only the layer factory differs, since drive letters do not exist
        /// here: it hands out a real layer over the .NET driver.
        /// </summary>
        private ICollector MakeCollector(params string[] args)
        {
            var container = new Container();
            container.RegisterInstance(_logger);
            container.RegisterSingleton<IStartupArgs, StartupArgs>();
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterSingleton<IWindowManager, WindowManagerEx>();
            container.RegisterSingleton<INotificationService, NotificationService>();
            // Unlike LicenseTests, this licence manager uses the real machine id and the store's
            // default location.
            container.RegisterSingleton(() => new ProductLicenseManager(Global.PublicKey, Global.MachineId, new FileLicenseStore()) as IProductLicenseManager);
            container.RegisterSingleton<ILicense, Framework.Licensing.License>();
            container.RegisterInstance<IFsLayerFactory>(new FolderLayerFactory(_logger));
            // Registered as transient, so every resolve gets a new snapshot writer aimed at this
            // test's folder.
            container.Register<IFileSystemSnapshot>(() => new CsvFileSystemSnapshot(_logger, _snapshots));
            container.Register<ICollector, Collector>();
            // Anything resolved through Caliburn's IoC now comes from this container; keys are
            // ignored.
            IoC.GetInstance = (type, key) => container.GetInstance(type);
            // Initialised before the collector is resolved, so the collector sees the snapshot
            // argument when one is given.
            container.GetInstance<IStartupArgs>().Init(args);
            return container.GetInstance<ICollector>();
        }

        private class FolderLayerFactory : IFsLayerFactory
        {
            private readonly ILogger _logger;

            public FolderLayerFactory(ILogger logger)
            {
                _logger = logger;
            }

            /// <summary>
            /// Each layer wraps the .NET driver over the given path, with a placeholder device name
            /// and an empty third argument.
            /// </summary>
            public IFsLayer InitializeLayer(string path) => new FsLayer(path, "DEVICE", "", new DotNetDriver(_logger), null);
        }
    }
}
