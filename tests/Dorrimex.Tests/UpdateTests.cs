/*
 * Drives UpdateService end to end against a Dev update channel built on disk in a temp root,
 * reached through a Dropbox info.json. The constructor builds that channel and points
 * XDG_CONFIG_HOME and XDG_DATA_HOME into the root. Dispose restores both variables and removes the
 * root, along with whatever was written under the common app data folder. Each test writes
 * update.json and an installer with WriteUpdateJson, builds a service with CreateService, awaits
 * CheckForUpdatesAsync, and then inspects UpdateStatus, the metadata, or the status and byte
 * events gathered in lists. ReleaseNotesViewModel is checked both with update metadata and with
 * the changelog beside the program.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dorrimex.Core;
using Dorrimex.Core.Update;
using Dorrimex.Framework;
using Dorrimex.Framework.Logging;
using Dorrimex.Services.Implementations;
using Dorrimex.ViewModels.Utilities;
using LoggerConfiguration = Serilog.LoggerConfiguration;
using Xunit;

namespace Dorrimex.Tests
{
    /// <summary>
    /// The Dev channel read from a Dropbox folder made here: the info.json naming it sits in the
    /// roaming app data folder, which on Linux is XDG_CONFIG_HOME.
    /// </summary>
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// A unique root per test, since xUnit builds a new instance for every test.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _channel;
        /// <summary>
        /// Both originals are captured before the constructor overwrites them. A null here makes
        /// Dispose remove the variable again.
        /// </summary>
        private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string _oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        // Reading Global here fixes its paths before the variables change.
        private readonly string _updateFile = Path.Combine(Global.CommonAppDataFolderPath, Global.UpdateExeFileName);
        // The outermost folder of the installer's path that the program will create, if any.
        private readonly string _madeFolder = Directory.Exists(Path.GetDirectoryName(Global.CommonAppDataFolderPath))
            ? (Directory.Exists(Global.CommonAppDataFolderPath) ? null : Global.CommonAppDataFolderPath)
            : Path.GetDirectoryName(Global.CommonAppDataFolderPath);
        /// <summary>
        /// A Serilog logger with no sinks, so log output is discarded.
        /// </summary>
        private readonly ILogger _logger = new SerilogAdapter(new LoggerConfiguration().CreateLogger());

        public UpdateTests()
        {
            var dropbox = Path.Combine(_root, "Dropbox");
            // FullName is kept so that paths compared in the tests match what the service
            // resolves.
            _channel = Directory.CreateDirectory(Path.Combine(dropbox, Global.AppName, "Updates", "Dev")).FullName;
            var config = Directory.CreateDirectory(Path.Combine(_root, "config", "Dropbox")).FullName;
            Directory.CreateDirectory(Path.Combine(_root, "data"));
            // The info.json names the Dropbox folder under personal.path, which is where the
            // service looks for the Updates/Dev channel.
            File.WriteAllText(Path.Combine(config, "info.json"), "{\"personal\":{\"path\":\"" + dropbox + "\"}}");
            // This is set only after the field initializers have already read Global.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_root, "data"));
        }

        public void Dispose()
        {
            // The environment is restored before deleting, so later tests see the original
            // variables even if a delete throws.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
            Directory.Delete(_root, true);
            // The installer and any folders made for it lie outside _root, so they are removed
            // separately.
            if (File.Exists(_updateFile))
                File.Delete(_updateFile);
            // Only a folder that did not exist before this instance was created is deleted.
            if (_madeFolder != null && Directory.Exists(_madeFolder))
                Directory.Delete(_madeFolder, true);
        }

        private UpdateService CreateService(bool updateAutomatically = false)
        {
            // Every service gets a new PersistentService over the same config.json in the root.
            var persistent = new PersistentService(_logger, Path.Combine(_root, "config.json"));
            // The channel name "Dev" must match the folder created in the constructor.
            var settings = new SettingsService(persistent, new NotificationService(_logger))
            {
                UpdateChannel = "Dev",
                UpdateAutomatically = updateAutomatically
            };
            // The real Downloader is used, so a download here is a copy from the local channel
            // folder.
            return new UpdateService(_logger, settings, persistent, new Downloader());
        }

        private void WriteUpdateJson(string version, byte[] installer, string installerName = "setup.exe", string sha256 = null)
        {
            // The installer is always written as setup.exe whatever installerName says, so a
            // different name tests resolution by file name.
            File.WriteAllBytes(Path.Combine(_channel, "setup.exe"), installer);
            // Only a null sha256 is replaced by the real hash of installer. An empty string is
            // written as it stands, and size is always installer.Length.
            File.WriteAllText(Path.Combine(_channel, "update.json"),
                "{\"releaseInfo\":{\"version\":\"" + version + "\",\"date\":\"2030-01-02T03:04:05Z\"," +
                "\"changes\":[{\"title\":\"Faster scan\",\"tag\":\"Changed\"},{\"title\":\"Crash on start\",\"tag\":\"Fixed\",\"issues\":[\"7\"]}]}," +
                "\"installer\":\"" + installerName + "\",\"size\":" + installer.Length + "," +
                "\"sha256\":\"" + (sha256 ?? Hash.BytesToHexString(Hash.GetSha256(installer))) + "\"}");
        }

        [Fact]
        public async Task HigherVersionInChannelIsAvailableWithItsReleaseNotes()
        {
            // 99.1 is above the running version, and the installer is given as a relative path
            // with a subfolder.
            WriteUpdateJson("99.1", new byte[] { 1, 2, 3 }, "builds/setup.exe");
            var service = CreateService();

            // With automatic updating off, the check stops at UpdateAvailable and downloads
            // nothing.
            await service.CheckForUpdatesAsync();

            Assert.Equal(UpdateStatus.UpdateAvailable, service.UpdateStatus);
            Assert.NotNull(service.LastChecked);
            var metadata = service.UpdateMetadata;
            Assert.Equal(3, metadata.Size);
            // A relative installer path is taken from the channel folder by its file name.
            Assert.Equal(Path.Combine(_channel, "setup.exe"), metadata.DownloadUri.LocalPath);

            // Passing metadata makes the view model show this update, and IsUpdate is true.
            var notes = new ReleaseNotesViewModel(_logger, metadata);
            Assert.True(notes.IsUpdate);
            var release = Assert.Single(notes.ReleaseInfos);
            Assert.Equal("99.1", release.Version);
            Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), release.ReleaseDate);
            // Change tags map to ReleaseChangeType in the order they appear in update.json.
            Assert.Equal(new[] { ReleaseChangeType.Changed, ReleaseChangeType.Fixed }, release.ReleaseChanges.Select(c => c.Type));
            Assert.Equal(new[] { "7" }, release.ReleaseChanges[1].Issues);
        }

        [Fact]
        public async Task SameOrLowerVersionIsUpToDateAndMissingChannelFailsTheCheck()
        {
            var service = CreateService();
            // The running release as a changelog writes it ("1.0.0"), and an older one.
            var file = Global.FileVersion;
            // The same service is reused for both versions, so each check replaces the previous
            // status.
            foreach (var version in new[] { $"{file.FileMajorPart}.{file.FileMinorPart}.{file.FileBuildPart}", "0.9" })
            {
                WriteUpdateJson(version, new byte[] { 1 });
                await service.CheckForUpdatesAsync();
                Assert.Equal(UpdateStatus.UpToDate, service.UpdateStatus);
            }

            // This is LastChecked after two successful checks.
            var lastChecked = service.LastChecked;
            Directory.Delete(_channel, true);
            await service.CheckForUpdatesAsync();
            Assert.Equal(UpdateStatus.FailedToCheck, service.UpdateStatus);
            // A failed check leaves LastChecked as it was.
            Assert.Equal(lastChecked, service.LastChecked);

            // No info.json naming a Dropbox folder at all.
            File.Delete(Path.Combine(_root, "config", "Dropbox", "info.json"));
            // Without info.json no channel folder can be found, and the check fails the same way.
            await service.CheckForUpdatesAsync();
            Assert.Equal(UpdateStatus.FailedToCheck, service.UpdateStatus);
        }

        /// <summary>
        /// Reaching ReadyToInstall writes the hash with Windows data protection, which Linux lacks
        /// (followed through the code), so the statuses announced are compared.
        /// </summary>
        [Fact]
        public async Task InstallerInPlaceIsReusedOnlyWhenItsHashMatches()
        {
            // A stale installer with bytes 9, 9, 9 is placed where a download would go.
            Directory.CreateDirectory(Global.CommonAppDataFolderPath);
            File.WriteAllBytes(_updateFile, new byte[] { 9, 9, 9 });
            var service = CreateService();
            var statuses = new List<UpdateStatus>();
            // The handler reads UpdateStatus when the event fires, recording each status in order.
            service.UpdateStatusChanged += (s, e) => statuses.Add(service.UpdateStatus);

            // The hash of another installer, none, and one that is not hex.
            foreach (var sha256 in new[] { null, "", "ABC" })
            {
                // None of these hashes matches the file in place, so each check ends at
                // UpdateAvailable and the file is left alone.
                WriteUpdateJson("99.1", new byte[] { 1, 2, 3 }, sha256: sha256);
                await service.CheckForUpdatesAsync();
                Assert.Equal(UpdateStatus.UpdateAvailable, service.UpdateStatus);
            }

            statuses.Clear();
            // The hash of 9, 9, 9 matches the file already there, so the check goes straight to
            // ReadyToInstall with no DownloadingUpdate between.
            WriteUpdateJson("99.1", new byte[] { 9, 9, 9 });
            await service.CheckForUpdatesAsync();
            Assert.Equal(new[] { UpdateStatus.CheckingForUpdate, UpdateStatus.ReadyToInstall }, statuses.Take(2));
        }

        [Fact]
        public async Task AutomaticUpdateCopiesInstallerFromChannelAndReportsBytes()
        {
            // 10000 bytes, where (byte)i wraps every 256 values.
            var installer = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
            WriteUpdateJson("99.1", installer);
            var service = CreateService(updateAutomatically: true);
            var statuses = new List<UpdateStatus>();
            var reported = new List<(long Bytes, byte Percent)>();
            service.UpdateStatusChanged += (s, e) => statuses.Add(service.UpdateStatus);
            service.DownloadBytesChanged += (s, e) => reported.Add((service.DownloadedBytes, service.DownloadPercent));

            await service.CheckForUpdatesAsync();

            Assert.Equal(installer, File.ReadAllBytes(_updateFile));
            // Progress arrives in 4096-byte steps with the percent truncated: 4096 of 10000 is
            // 40.96, giving 40, and 8192 gives 81. 10000 gives 100, and a final (0, 0) resets the
            // counters after the copy.
            Assert.Equal(new (long, byte)[] { (4096, 40), (8192, 81), (10000, 100), (0, 0) }, reported);
            // As above, only the statuses up to ReadyToInstall run the same here as on Windows.
            Assert.Equal(new[] { UpdateStatus.CheckingForUpdate, UpdateStatus.UpdateAvailable, UpdateStatus.DownloadingUpdate, UpdateStatus.ReadyToInstall },
                statuses.Take(4));
        }

        [Fact]
        public void ChangelogBesideTheProgramIsReadIntoReleaseInfos()
        {
            // As the About page opens the release notes: no update.
            var notes = new ReleaseNotesViewModel(_logger, null);

            // With null metadata, the releases come from the changelog beside the program and
            // IsUpdate is false.
            Assert.False(notes.IsUpdate);
            var release = Assert.Single(notes.ReleaseInfos);
            // This is the same major.minor.build form the up-to-date test builds from
            // Global.FileVersion.
            Assert.Equal("1.0.0", release.Version);
            Assert.Equal(new DateTime(2026, 12, 14), release.ReleaseDate);
            // Distinct keeps first-seen order, so Added entries come before Fixed ones in the
            // changelog.
            Assert.Equal(new[] { ReleaseChangeType.Added, ReleaseChangeType.Fixed },
                release.ReleaseChanges.Select(c => c.Type).Distinct());
            // Every change in the changelog carries at least one issue.
            Assert.All(release.ReleaseChanges, c => Assert.NotEmpty(c.Issues));
        }
    }
}
