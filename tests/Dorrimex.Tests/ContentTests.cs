/*
 * Scans a fresh temp folder with a real Collector and checks deletion, the largest-files list,
 * folder browsing, duplicate selection, a cancelled content check and search syntax parsing. Write
 * lays out the files, Scan builds the element tree and Element finds one element by full path.
 * Scan replaces the static IoC.GetInstance so that ILogger requests get the test's logger, and
 * Dispose restores the saved delegate and deletes the folder. DuplicatesViewModel's private
 * methods are reached by reflection on an instance made without its constructor.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Caliburn.Micro;
using Dorrimex.Core;
using Dorrimex.Core.FileSystem;
using Dorrimex.Framework.FileSystem;
using Dorrimex.Framework.Logging;
using Dorrimex.Services.Implementations;
using Dorrimex.ViewModels.Content;
using Serilog;
using Xunit;
using ILogger = Dorrimex.Framework.Logging.ILogger;

namespace Dorrimex.Tests
{
    public class ContentTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a new folder name, so tests never share files, and the scan
        /// covers exactly this tree.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N"));
        private readonly ILogger _logger = new SerilogAdapter(new LoggerConfiguration().CreateLogger());
        /// <summary>
        /// The static delegate as found, kept so that Dispose can undo the swap Scan makes.
        /// </summary>
        private readonly Func<Type, string, object> _getInstance = IoC.GetInstance;

        public void Dispose()
        {
            IoC.GetInstance = _getInstance;
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        [Fact]
        public void PermanentDeleteRemovesTheFileFromDiskElementsGroupAndFolderSize()
        {
            var file = Write("d1/same.txt", "hello");
            Write("d1/other.txt", "abc");
            Write("d2/same.txt", "hello");
            Write("d3/same.txt", "hello");
            var collector = Scan();
            // The three same.txt copies, 5 bytes each, are grouped as duplicates; d1 also holds
            // the 3-byte other.txt, so the tree totals 18 bytes.
            collector.PickDuplicates(new DuplicatorSettings(true, false, false, false, false, 0, 0), CancellationToken.None, null);
            var element = Element(collector, file);
            var group = element.DuplicateGroup;

            // As OperationalViewModel.DeleteElements does after the user's confirmations.
            var needCheck = !FileSystemHelper.DeleteFile(new[] { file }, false);
            collector.DeleteElements(new[] { element }, false, needCheck, false, out var deleted);

            Assert.False(File.Exists(file));
            Assert.Equal(new[] { element }, deleted);
            Assert.DoesNotContain(element, collector.AllElements);
            Assert.Null(element.DuplicateGroup);
            // The group keeps the other two copies, 2 × 5 = 10 bytes; d1 keeps only other.txt at 3
            // bytes, and the root drops from 18 to 13.
            Assert.Equal(2, group.Duplicates.Count);
            Assert.Equal(10, group.Size);
            Assert.Equal(3, Element(collector, Path.Combine(_root, "d1")).Size);
            Assert.Equal(13, Element(collector, _root).Size);

            // A folder goes with the files under it, which leave their group too.
            var folder = Element(collector, Path.Combine(_root, "d2"));
            // The folder goes from disk first, then from the collector. deleted lists d2 and its
            // same.txt, the group keeps one copy, and the root falls by 5, from 13 to 8.
            FileSystemHelper.DeleteFile(new[] { folder.FullName }, false);
            collector.DeleteElements(new[] { folder }, true, false, false, out deleted);

            Assert.Equal(new[] { "d2", "same.txt" }, deleted.Select(e => e.Name).OrderBy(n => n));
            Assert.Single(group.Duplicates);
            Assert.Equal(8, Element(collector, _root).Size);

            // A folder listed before a file inside it: the file has gone with the folder.
            var d3 = Element(collector, Path.Combine(_root, "d3"));
            // Here the collector alone drops d3, with no disk deletion. It reports the file once
            // although both the file and its folder are passed, which leaves only other.txt's 3
            // bytes.
            collector.DeleteElements(new[] { d3, Element(collector, Path.Combine(_root, "d3", "same.txt")) }, true, false, false, out deleted);

            Assert.Equal(new[] { "d3", "same.txt" }, deleted.Select(e => e.Name).OrderBy(n => n));
            Assert.Equal(3, Element(collector, _root).Size);
        }

        [Fact]
        public void RefreshTopListsTheLargestFilesFirstAndGrowsOrTrims()
        {
            Write("a/big.txt", "1234567");
            Write("a/b/mid.txt", "12345");
            Write("small.txt", "123");
            var collector = Scan();

            // The files hold 7, 5 and 3 bytes, and the list holds files only, largest first. A
            // count of 5 therefore shows all three, and a count of 1 trims to big.txt and sets
            // TopNumber to 1.
            collector.RefreshTop(2);
            Assert.Equal(new[] { "big.txt", "mid.txt" }, collector.TopElements.Select(e => e.Name));

            collector.RefreshTop(5);
            Assert.Equal(new[] { "big.txt", "mid.txt", "small.txt" }, collector.TopElements.Select(e => e.Name));

            collector.RefreshTop(1);
            Assert.Equal("big.txt", Assert.Single(collector.TopElements).Name);
            Assert.Equal(1, collector.TopNumber);
        }

        [Fact]
        public void BrowsingIntoAFolderAndBackShowsItsChildren()
        {
            Write("a/b/deep.txt", "12345");
            Write("a/one.txt", "abc");
            Write("top.txt", "x");
            var collector = Scan();
            // The calls ExplorerViewModel makes: its constructor, BrowseDown and BrowseUp.
            collector.RefreshContent(true);
            var root = (DirectoryElement)Assert.Single(collector.ContentElements[0]);
            var a = (DirectoryElement)Element(collector, Path.Combine(_root, "a"));

            collector.SetContent(root.ChildElements, 0);
            collector.SetContent(a.ChildElements, 0);
            Assert.Equal(new[] { "b", "one.txt" }, collector.ContentElements[0].Select(e => e.Name).OrderBy(n => n));

            // Going up passes the parent's children, so the root's list of a and top.txt comes
            // back.
            collector.SetContent(((DirectoryElement)a.Parent).ChildElements, 0);
            Assert.Equal(new[] { "a", "top.txt" }, collector.ContentElements[0].Select(e => e.Name).OrderBy(n => n));

            // A null list brings back the single root element.
            collector.SetContent(null, 0);
            Assert.Same(root, Assert.Single(collector.ContentElements[0]));
        }

        /// <summary>
        /// The rules are DuplicatesViewModel's; its constructor builds WPF collection views, which
        /// cannot be made here, so the rule it runs for every Select* action is called directly.
        /// </summary>
        [Fact]
        public void SelectionRulesKeepOneCopyAndCheckTheOthers()
        {
            // Made one after another and modified in the opposite order, in the future: where no
            // creation time is kept, .NET gives the earlier of the change and modification times.
            var copies = new[] { "d1", "d2", "d3" }.Select((folder, i) =>
            {
                // The 20 ms pause keeps the three creation times apart. The last write times
                // become now + 3, + 2 and + 1 days for d1, d2 and d3.
                Thread.Sleep(20);
                var path = Write(folder + "/same.txt", "hello");
                File.SetLastWriteTime(path, DateTime.Now.AddDays(3 - i));
                return path;
            }).ToList();
            string first = copies[0], third = copies[2];
            var collector = Scan();
            collector.PickDuplicates(new DuplicatorSettings(true, false, false, false, false, 0, 0), CancellationToken.None, null);
            var group = Assert.Single(collector.Duplicates);
            // Made without running the constructor, so this works only as long as SelectCopies
            // reads no state that the constructor sets.
            var viewModel = (DuplicatesViewModel)RuntimeHelpers.GetUninitializedObject(typeof(DuplicatesViewModel));
            var selectCopies = typeof(DuplicatesViewModel).GetMethod("SelectCopies", BindingFlags.NonPublic | BindingFlags.Instance);
            var criteria = selectCopies.GetParameters()[1].ParameterType;

            string Kept(string criterion)
            {
                // The arguments are the groups, the parsed criterion and false. Afterwards two
                // copies must be checked, and the one left unchecked must not be checkable.
                selectCopies.Invoke(viewModel, new[] { new[] { group }, Enum.Parse(criteria, criterion), false });
                Assert.Equal(2, group.DuplicatesCheckedCount);
                var kept = Assert.Single(group.Duplicates, d => !d.IsChecked);
                Assert.False(kept.IsCheckable);
                return kept.FullName;
            }

            // By creation, whether it is kept or taken from the change time, d1 is earliest and d3
            // latest. By modification, d1 is latest (+3 days) and d3 earliest (+1). Each line
            // pairs a criterion with the copy left unchecked.
            Assert.Equal(third, Kept("EarliestByCreation"));
            Assert.Equal(first, Kept("LatestByCreation"));
            Assert.Equal(first, Kept("EarliestByModification"));
            Assert.Equal(third, Kept("LatestByModification"));
        }

        [Fact]
        public void ACancelledContentCheckTurnsTheGroupsNotificationsBackOn()
        {
            Write("d1/same.txt", "hello");
            Write("d2/same.txt", "hello");
            var collector = Scan();
            collector.PickDuplicates(new DuplicatorSettings(true, false, false, false, false, 0, 0), CancellationToken.None, null);
            var group = Assert.Single(collector.Duplicates);
            var viewModel = (DuplicatesViewModel)RuntimeHelpers.GetUninitializedObject(typeof(DuplicatesViewModel));
            var check = typeof(DuplicatesViewModel).GetMethod("CheckDuplicates", BindingFlags.NonPublic | BindingFlags.Instance);
            // An empty array of the fourth parameter's generic argument type, so the call gets an
            // empty collection there.
            var noStats = Array.CreateInstance(check.GetParameters()[3].ParameterType.GetGenericArguments()[0], 0);

            // The token is already cancelled. Reflection wraps whatever the method throws in
            // TargetInvocationException, so the cancellation is read from InnerException.
            var error = Assert.Throws<TargetInvocationException>(() => check.Invoke(viewModel, new object[] { group, null, new CancellationToken(true), noStats }));

            Assert.IsAssignableFrom<OperationCanceledException>(error.InnerException);
            Assert.True(group.Duplicates.IsNotifying);
        }

        [Fact]
        public void SearchSyntaxCommandBetweenWordsKeepsThemApart()
        {
            var syntax = new SearchSyntax(new SearchSyntaxCommand[] { new ScSyntaxCommand() });

            // The command's word is taken out, and the words on either side are joined with one
            // space.
            syntax.Parse("my sc:filterbypath docs");

            Assert.Equal("filterbypath", Assert.Single(syntax.Commands).Value);
            Assert.Equal("my docs", syntax.OutputString);
        }

        private string Write(string relative, string content)
        {
            // Relative paths use '/', which becomes the platform separator; missing folders are
            // created, and the full path is returned.
            var path = Path.Combine(_root, relative.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        private static ElementBase Element(Collector collector, string path) => collector.AllElements.Single(e => e.FullName == path);

        /// <summary>
        /// A scan of the temp folder as MainViewModel starts it; only the layer factory is the
        /// test's, since drive letters do not exist here.
        /// </summary>
        private Collector Scan()
        {
            // Element metadata logs through IoC when the shell is missing, as it is here.
            IoC.GetInstance = (type, key) => type == typeof(ILogger) ? _logger : _getInstance(type, key);
            // Only the logger, layer factory, event aggregator and startup arguments are given;
            // the other collaborators are null.
            var collector = new Collector(_logger, new FolderLayerFactory(_logger), null, null, new EventAggregator(), null, null, new StartupArgs(_logger));
            collector.ScanData(new[] { _root }, new CollectingParameters(), CancellationToken.None, new ScanProgress(null, null, null, null, null));
            return collector;
        }

        private class FolderLayerFactory : IFsLayerFactory
        {
            private readonly ILogger _logger;

            public FolderLayerFactory(ILogger logger)
            {
                _logger = logger;
            }

            /// <summary>
            /// Every path becomes one layer on DotNetDriver, with the fixed values DEVICE and an
            /// empty string, whatever the path.
            /// </summary>
            public IFsLayer InitializeLayer(string path) => new FsLayer(path, "DEVICE", "", new DotNetDriver(_logger), null);
        }
    }
}
