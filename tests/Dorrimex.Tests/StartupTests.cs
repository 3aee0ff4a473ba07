/*
 * Exercises the startup pieces against real files in a per-test temp folder: command-line parsing
 * in StartupArgs, the JSON store in PersistentService, SettingsService built on that store, and
 * CultureService driven by those settings. The constructor creates the folder and Dispose deletes
 * it recursively, so a config file written by one test never reaches another. Settings and store
 * tests open the same path a second time to prove that values come back from the file and not from
 * an instance already in memory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Dorrimex.Core;
using Dorrimex.Enums;
using Dorrimex.Framework.Logging;
using Dorrimex.Services.Implementations;
using Dorrimex.Services.Interfaces;
using Serilog;
using Xunit;
using ILogger = Dorrimex.Framework.Logging.ILogger;

namespace Dorrimex.Tests
{
    public class StartupTests : IDisposable
    {
        /// <summary>
        /// With no sinks configured, the Serilog logger discards everything it is given.
        /// </summary>
        private readonly ILogger _logger = new SerilogAdapter(new LoggerConfiguration().CreateLogger());
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes. xUnit builds a new instance for each
        /// test, so every test gets its own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public StartupTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ArgumentsKeepOnlyExistingFullPaths()
        {
            var file = Path.Combine(_folder, "a.txt");
            File.WriteAllText(file, "a");
            var args = new StartupArgs(_logger);

            // Only _folder and file are expected to survive: the missing path and the bare
            // "relative" name are dropped. "f" selects the duplicates view and "update" sets
            // Update, while the remaining tokens leave IsDemoMode false.
            args.Init(new[] { "D", _folder, "d", Path.Combine(_folder, "missing"), "d", "relative", "d", file, "f", "update", "d" });

            Assert.Equal(new[] { _folder, file }, args.ScanPaths);
            Assert.True(args.FindDuplicates);
            Assert.Equal(DefaultView.Duplicates, args.DefaultView);
            Assert.True(args.Update);
            Assert.False(args.IsDemoMode);
        }

        [Fact]
        public void ViewSwitchesNeedAValidPath()
        {
            var args = new StartupArgs(_logger);

            // "e" after a valid path still turns on FindDuplicates, but with the Content view.
            args.Init(new[] { "d", _folder, "e" });
            Assert.True(args.FindDuplicates);
            Assert.Equal(DefaultView.Content, args.DefaultView);

            args = new StartupArgs(_logger);
            // With a surviving path and no view switch, FindDuplicates is false rather than null.
            args.Init(new[] { "d", _folder });
            Assert.False(args.FindDuplicates);

            args = new StartupArgs(_logger);
            // When no path survives, "f" is ignored and both FindDuplicates and DefaultView stay
            // null, which keeps them distinct from an explicit false.
            args.Init(new[] { "d", Path.Combine(_folder, "missing"), "f" });
            Assert.Empty(args.ScanPaths);
            Assert.Null(args.FindDuplicates);
            Assert.Null(args.DefaultView);
        }

        [Fact]
        public void StoreReadsBackWhatItWrote()
        {
            var path = Path.Combine(_folder, "sub", "config.json");
            var first = new PersistentService(_logger, path); // no file yet
            // SetValue reports success even though the "sub" folder does not exist yet, so the
            // write has to create it.
            Assert.True(first.SetValue("scanSources", new[] { "/a", "/b" }));
            Assert.Equal(new[] { "/a", "/b" }, first.GetValue<string[]>("scanSources").Value);
            var id = Guid.NewGuid();
            first.SetValue("id", id);
            first.SetValue("span", TimeSpan.FromMinutes(90));
            first.SetValue("price", 12.5m);
            first.SetValue("ratio", 0.25f);

            // A second instance over the same path can only get these values by reading the file
            // back.
            var store = new PersistentService(_logger, path);

            Assert.Equal(new[] { "/a", "/b" }, store.GetValue<string[]>("scanSources").Value);
            Assert.Equal(id, store.GetValue<Guid>("id").Value);
            Assert.Equal(TimeSpan.FromMinutes(90), store.GetValue<TimeSpan>("span").Value);
            Assert.Equal(12.5m, store.GetValue<decimal>("price").Value);
            Assert.Equal(0.25f, store.GetValue<float>("ratio").Value);
            // A key that was never written reports KeyNotFound instead of yielding a default
            // value.
            Assert.Equal(PersistentResultStatus.KeyNotFound, store.GetValue<bool>("startup.hideActivationWindow").Status);
        }

        [Fact]
        public void StoreReportsAMissingOrBrokenFile()
        {
            var path = Path.Combine(_folder, "config.json");
            // FileNotFound is reported before anything has been written to the path.
            Assert.Equal(PersistentResultStatus.FileNotFound, new PersistentService(_logger, path).GetValue<int>("x").Status);

            File.WriteAllText(path, "{ broken");
            // Unparsable JSON is reported as Fatal.
            Assert.Equal(PersistentResultStatus.Fatal, new PersistentService(_logger, path).GetValue<int>("x").Status);

            File.WriteAllText(path, "{ \"x\": \"text\" }");
            // A present key holding a string where an int is requested is also Fatal, not
            // KeyNotFound.
            Assert.Equal(PersistentResultStatus.Fatal, new PersistentService(_logger, path).GetValue<int>("x").Status);
        }

        [Fact]
        public void SettingsAreSavedAndReloaded()
        {
            var path = Path.Combine(_folder, "config.json");
            var settings = NewSettings(path);
            var changes = new List<IReadOnlyList<string>>();
            settings.SettingsChanged += (s, e) => changes.Add(e.PropertyNames);

            // IsSettingsReset is true because no config file exists yet at this path.
            Assert.True(settings.IsSettingsReset);
            settings.ShowGridLines = false;
            // The first assignment is reported, so the default is not false. Repeating the same
            // value raises no second event.
            settings.ShowGridLines = false;
            // Changes made inside this block are held back and committed, with a single event,
            // when it is disposed.
            using (settings.DeferChanging())
            {
                settings.ProxyServer = "proxy.local";
                settings.ProxyPort = 3128;
                // Inside the deferred block the old port is still read back, so deferred values
                // are not visible until the block ends.
                Assert.Equal(8080, settings.ProxyPort);
                settings.ShowGridLines = true;
                settings.ShowGridLines = false; // back to the stored value: the last value wins
            }

            // The batch raises one event with names in assignment order. ShowGridLines is left out
            // because its final value equals the stored one.
            Assert.Equal(new[] { new[] { "ShowGridLines" }, new[] { "ProxyServer", "ProxyPort" } }, changes);

            var reloaded = NewSettings(path);
            Assert.False(reloaded.IsSettingsReset);
            Assert.False(reloaded.ShowGridLines);
            Assert.Equal("proxy.local", reloaded.ProxyServer);
            Assert.Equal(3128, reloaded.ProxyPort);
            // DplFileSizeUnder was never set, so it reloads as its default of 1.
            Assert.Equal(1u, reloaded.DplFileSizeUnder);
        }

        [Fact]
        public void CultureComesFromTheArgumentOrTheSettings()
        {
            // CultureService changes process-wide culture state, so both values are saved here and
            // restored in finally for other tests.
            var uiCulture = CultureInfo.CurrentUICulture;
            var defaultUiCulture = CultureInfo.DefaultThreadCurrentUICulture;
            try
            {
                var settings = NewSettings(Path.Combine(_folder, "config.json"));
                settings.Language = "en-GB";
                var cultureService = new CultureService(_logger, settings);

                cultureService.UseSpecifiedCultureOnly("de-DE");
                Assert.Equal("de-DE", cultureService.CurrentCulture.Name);
                Assert.Equal("de-DE", CultureInfo.DefaultThreadCurrentUICulture.Name);

                cultureService.SetCultureFromSettings();
                // The settings hold "en-GB", yet the resulting culture is the neutral "en".
                Assert.Equal("en", cultureService.CurrentCulture.Name);

                cultureService.UseSpecifiedCultureOnly("no culture!");
                // An invalid culture name leaves the UI culture from the previous call in place.
                Assert.Equal("en", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                CultureInfo.CurrentUICulture = uiCulture;
                CultureInfo.DefaultThreadCurrentUICulture = defaultUiCulture;
            }
        }

        private SettingsService NewSettings(string path)
        {
            // Each call creates fresh service instances, so the file at path is the only link
            // between two settings objects.
            return new SettingsService(new PersistentService(_logger, path), new NotificationService(_logger));
        }
    }
}
