/*
 * Round-trips user settings and filter groups through JSON files in a per-test temp folder. Each
 * test writes through one service instance, then builds a fresh one on the same file and compares
 * the two. Settings are changed through the settings pages' view models where those setters need
 * no UI, and directly on the service otherwise. The filter tests check that group edits reach a UI
 * collection made beforehand, survive a save and reload, and are undone by restoring defaults. The
 * exclusion and extension tests follow settings strings through FileTypeManager into scan
 * parameters.
 */
using System;
using System.IO;
using System.Linq;
using Dorrimex.Core.FileSystem;
using Dorrimex.Core.FileTypes;
using Dorrimex.Core.Filters;
using Dorrimex.Enums;
using Dorrimex.Framework.Conditions;
using Dorrimex.Framework.Logging;
using Dorrimex.Services.Implementations;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.Settings;
using Serilog.Core;
using Xunit;

namespace Dorrimex.Tests
{
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// Logger.None throws away all output, so the services can log without a sink.
        /// </summary>
        private static readonly ILogger Log = new SerilogAdapter(Logger.None);
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        // The two stores AppBootstrapper registers: config.json for settings, filters.json for FilterService.
        private SettingsService NewSettings() =>
            new SettingsService(new PersistentService(Log, Path.Combine(_folder, "config.json")), null);

        /// <summary>
        /// Every call opens a new service on the same filters.json, which is how reloads are
        /// tested.
        /// </summary>
        private FilterService NewFilters() =>
            new FilterService(new PersistentService(Log, Path.Combine(_folder, "filters.json")), null);

        [Fact]
        public void EveryPageValueIsReadBackFromTheConfigFile()
        {
            var settings = NewSettings();
            var general = new GeneralViewModel(settings, new CultureService(Log, settings), null);
            general.FindDuplicatesByDefault = true;
            general.UseAdvancedModeByDefault = true;
            general.SaveScanSources = true;
            general.RunScanAtStartup = true;
            general.OpenContentMaximized = true;
            general.CenterWindowWhenOpeningPane = false;
            general.AnimateWindowCentering = false;

            var scan = new ScanViewModel(null, settings, null);
            scan.UseMft = false;
            scan.IgnoreHiddenFiles = false;
            scan.IgnoreProtectedSystemFiles = false;
            scan.IgnoreReadOnlyFiles = true;
            scan.IgnoreZeroByteFiles = false;
            scan.MatchByName = true;
            scan.MatchByModifiedDate = false;
            scan.MatchByContent = true;
            scan.IgnoreFileSizeUnder = false;
            scan.IgnoreFileSizeOver = true;
            // Sizes arrive as text, as they would from the page's input boxes.
            scan.FileSizeUnder = "5";
            scan.FileSizeOver = "4096";
            scan.FileSizeOver = "-1"; // not a size: the limit stays

            var advanced = new AdvancedViewModel(Log, new SerilogConfigurator(new LoggingLevelSwitch()), null, settings, new Integration(), null);
            advanced.ExeRunAction = ExeRunAction.Deny;
            advanced.AddCmRun = false;
            advanced.AddCmRunOnDrive = false;
            advanced.WarnRecycleBinSilentlyEmptied = false;
            advanced.EnableDetailedLogging = true;

            // The language, update channel, skip-UAC and proxy setters ask through dialogs, the update
            // service or Windows' data protection, so their keys are written as those pages write them.
            settings.Language = "de-DE";
            settings.UpdateChannel = "beta";
            settings.UpdateAutomatically = false;
            settings.SkipUacWarning = false;
            // The proxy values are set inside one DeferChanging scope, which is disposed before
            // the file is read back.
            using (settings.DeferChanging())
            {
                settings.ProxyType = ProxyType.Manual;
                settings.ProxyServer = "proxy.local";
                settings.ProxyPort = 3128;
                settings.ProxyUseAuth = true;
                settings.ProxyUser = "me";
            }

            // A second service on the same config.json sees only what was written to disk.
            var read = NewSettings();
            // The 4096 limit survives the later "-1".
            Assert.Equal(4096u, read.DplFileSizeOver);
            // Turning on detailed logging is stored as a Debug minimum level.
            Assert.Equal(LogLevel.Debug, read.MinimumLogLevel);
            // Every writable property of the interface must match, so a new setting that is not
            // persisted fails here under its own name; Equals copes with nulls and boxed values.
            foreach (var property in typeof(ISettingsService).GetProperties().Where(p => p.CanWrite))
                Assert.True(Equals(property.GetValue(settings), property.GetValue(read)), property.Name);
        }

        [Fact]
        public void GroupEditsReachEveryCollectionAndReloadFromFiltersFile()
        {
            var service = NewFilters();
            // Made before any edit, so the asserts below show that later edits are pushed into a
            // collection that already exists.
            var pane = service.MakeUiCollection(); // the results window's filter pane
            var images = service.Groups.Single(g => g.Id == "Images");
            var audio = service.Groups.Single(g => g.Id == "Audio");
            var mine = new FilterGroup { Name = "Mine" };
            var scratch = new FilterGroup { Name = "Scratch" };

            service.ChangeGroups(true, mine);
            service.RenameGroup(mine, "Ours");
            service.ChangeFilters(true, mine, new ExtensionFilter(new StringCondition(StringConditionType.Contains, ".bak")));
            service.ChangeFilters(true, mine, new NameFilter(new StringCondition(StringConditionType.Regex, "^~.*$")));
            service.ChangeFilters(true, images, images.Filters[0]); // already there: no second entry
            service.RenameGroup(images, "Pictures");
            // Removing one of Audio's default filters makes Audio a changed group.
            service.ChangeFilters(false, audio, audio.Filters[0]);
            service.ChangeGroups(false, service.Groups.Single(g => g.Id == "Video"));
            service.ChangeGroups(true, scratch);
            // Scratch is added and then removed, and must leave no trace in the pane or the file.
            service.ChangeGroups(false, scratch);

            // The pane must match the service group for group, in order, by name and by filter
            // count.
            Assert.Equal(service.Groups.Select(g => g.Name), pane.Select(c => c.DisplayName));
            Assert.Equal(service.Groups.Select(g => g.Filters.Count), pane.Select(c => c.Filters.Count));

            service.SaveFilters();
            // A new service reading filters.json, so only what was saved comes back.
            var reloaded = NewFilters().Groups;

            // Untouched defaults come from the code, then the saved groups in their order; Video stays removed.
            Assert.Equal(new[] { "Compressed", "Applications", "Documents", "Images", "Audio", null }, reloaded.Select(g => g.Id));
            Assert.Equal(FilterGroupStateEnum.Renamed, reloaded.Single(g => g.Id == "Images").State);
            Assert.Equal("Pictures", reloaded.Single(g => g.Id == "Images").Name);
            Assert.Equal(FilterGroupStateEnum.Changed, reloaded.Single(g => g.Id == "Audio").State);
            // Audio reloads without the filter that was removed.
            Assert.Equal(audio.Filters, reloaded.Single(g => g.Id == "Audio").Filters);
            var ours = reloaded.Single(g => g.Name == "Ours");
            Assert.IsType<ExtensionFilter>(ours.Filters[0]);
            Assert.IsType<NameFilter>(ours.Filters[1]);
            // The reloaded filters are new objects, so this passes only if they equal the
            // originals by value, including the regex condition.
            Assert.Equal(mine.Filters, ours.Filters);
        }

        [Fact]
        public void RestoringDefaultsUndoesGroupEditsEverywhere()
        {
            var service = NewFilters();
            var pane = service.MakeUiCollection();
            var images = service.Groups.Single(g => g.Id == "Images");
            service.RenameGroup(images, "Pictures");
            service.ChangeFilters(false, images, images.Filters[0]);
            service.ChangeGroups(false, service.Groups.Single(g => g.Id == "Video"));
            service.ChangeGroups(true, new FilterGroup { Name = "Mine" });

            // Resetting one group restores its default name and filters and also updates its
            // display name in the pane.
            service.ResetDefaults(images);
            Assert.Equal(FilterGroup.DefaultGroups["Images"], service.Groups.Single(g => g.Id == "Images"));
            Assert.Equal(FilterGroup.DefaultGroups["Images"].Name, pane.Single(c => c.Group.Id == "Images").DisplayName);

            // With customs kept, all defaults come back in their default order, Video included,
            // and Mine stays at the end with a null Id.
            service.ResetDefaults(keepCustoms: true);
            Assert.Equal(FilterGroup.DefaultGroups.Keys.Concat(new string[] { null }), service.Groups.Select(g => g.Id));

            // Without customs, Mine goes too, so a reload after saving yields exactly the
            // defaults.
            service.ResetDefaults(keepCustoms: false);
            service.SaveFilters();
            Assert.Equal(FilterGroup.DefaultGroups.Values, NewFilters().Groups);
            Assert.Equal(FilterGroup.DefaultGroups.Keys, pane.Select(c => c.Group.Id));
        }

        [Fact]
        public void ExcludeListAdditionsReachTheScanParameters()
        {
            var settings = NewSettings();
            // Built from the settings as AppBootstrapper builds it; the exclude page adds to and removes
            // from its lists and writes their settings strings when it closes.
            var manager = new FileTypeManager("", settings.ColUserFileTypes, settings.ColExcludedFiles, settings.ColExcludedFolders);
            // The backslash pattern matches Windows-style paths, as the checks below use.
            manager.ExcludedFolders.Add(@"*\node_modules");
            manager.ExcludedFiles.Add("*.tmp");
            // desktop.ini is in the default file exclusions, as the final check relies on; its
            // removal must survive the round trip.
            manager.ExcludedFiles.Remove("desktop.ini");
            // The page's edited lists reach the settings only as these strings.
            settings.ColExcludedFolders = manager.GetExcludedFoldersSettingsString();
            settings.ColExcludedFiles = manager.GetExcludedFilesSettingsString();

            var read = NewSettings();
            var next = new FileTypeManager("", read.ColUserFileTypes, read.ColExcludedFiles, read.ColExcludedFolders);
            // The exclusions of MainViewModel's scan parameters.
            var parameters = new CollectingParameters
            {
                ExcludedDirPatterns = next.GetAllExcludedFolders(),
                ExcludedFilePatterns = next.GetAllExcludedFiles(),
            };

            Assert.True(parameters.ExcludedDirPatterns.Check(@"C:\src\app\node_modules"));
            // WinSxS is still excluded by a default folder pattern after the user's additions.
            Assert.True(parameters.ExcludedDirPatterns.Check(@"C:\Windows\WinSxS"));
            Assert.False(parameters.ExcludedDirPatterns.Check(@"C:\src\app"));
            // Matching ignores case, so *.tmp hits notes.TMP.
            Assert.True(parameters.ExcludedFilePatterns.Check("notes.TMP"));
            Assert.False(parameters.ExcludedFilePatterns.Check("desktop.ini"));
        }

        [Fact]
        public void IncludedExtensionsAreTheEnabledOnesOfEnabledCategories()
        {
            var manager = new FileTypeManager();
            // Exactly one category is the documents category.
            var documents = Assert.Single(manager.Categories, c => c is DocumentsFileTypeCategory);
            // Only this one extension is disabled; the rest of the category stays enabled.
            documents.Extensions.Single(e => e.Value == ".pdf").IsEnabled = false;

            var included = manager.GetAllIncludedExtensions();

            Assert.DoesNotContain(".pdf", included);
            Assert.Contains(".docx", included);
            Assert.Contains(".xls", included); // old-format spreadsheets are documents
        }

        /// <summary>
        /// Reports every toggle as done without touching the system; EnsureAdminRight throws if
        /// called.
        /// </summary>
        private sealed class Integration : IIntegrationService
        {
            public void EnsureAdminRight(string[] appArgs) => throw new NotSupportedException();
            public bool TrySetUacWarning(bool enabled) => true;
            public bool TrySetContextMenuRunOnDrive(bool enabled) => true;
            public bool TrySetContextMenuRunOnFolder(bool enabled) => true;
        }
    }
}
