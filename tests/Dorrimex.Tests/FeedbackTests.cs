/*
 * Sends feedback reports and metrics through AppService to the ReportingService program, which the
 * shared fixture runs on a free loopback port, and reads back the JSON files it stores. Each test
 * points the client at the service through an environment variable, which Dispose restores. Each
 * AppService keeps its settings in the test's own temp folder. All tests share one service and
 * folder, so they snapshot StoredFiles before sending and compare only the new files. One test
 * builds a report zip on disk alone, and one checks that nothing is sent with no reachable
 * service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using Calnovik.Shared.Reporting;
using Dorrimex.Core;
using Dorrimex.Core.Messages;
using Dorrimex.Core.Reporting;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;
using Dorrimex.Services.Implementations;
using Newtonsoft.Json;
using Serilog;
using Xunit;
using ILogger = Dorrimex.Framework.Logging.ILogger;

namespace Dorrimex.Tests
{
    /// <summary>
    /// Feedback reports and metrics sent through AppService and the reporting client to the
    /// stand-in reporting service, which the fixture starts as a child process on a free
    /// loopback port.
    /// </summary>
    public sealed class FeedbackTests : IClassFixture<FeedbackTests.ReportingServiceFixture>, IDisposable
    {
        /// <summary>
        /// The client takes its service address from this variable; with it unset, or pointing at a
        /// closed port, the status is False.
        /// </summary>
        private const string UriVariable = "CALNOVIK_REPORTING_URI";

        private static readonly ILogger Logger = new SerilogAdapter(new LoggerConfiguration().CreateLogger());

        private readonly ReportingServiceFixture _service;
        /// <summary>
        /// Read when the instance is built, so Dispose can put the process-wide variable back as
        /// this test found it.
        /// </summary>
        private readonly string _previousUri = Environment.GetEnvironmentVariable(UriVariable);
        /// <summary>
        /// Holds the config.json that CreateAppService's settings use and the saved zip; Dispose
        /// removes it.
        /// </summary>
        private readonly string _temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public FeedbackTests(ReportingServiceFixture service)
        {
            _service = service;
            Directory.CreateDirectory(_temp);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(UriVariable, _previousUri);
            Directory.Delete(_temp, true);
        }

        [Fact]
        public async Task ReportWithTextAndSettingsArrivesAtTheService()
        {
            // The settings attachment reads the program's own config file; one is written only if
            // there is none, and removed again.
            var createdConfig = !File.Exists(Global.ConfigFilePath);
            if (createdConfig)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Global.ConfigFilePath));
                File.WriteAllText(Global.ConfigFilePath, "{}");
            }

            try
            {
                // Usage data off, as by default: the report goes without a metrics packet.
                Environment.SetEnvironmentVariable(UriVariable, _service.Address);
                var appService = CreateAppService(false);
                await appService.GetReportingStatusAsync();
                Assert.Equal(StatusType.True, appService.Status);

                // As FeedbackViewModel adds attachments, generates the report and sends it.
                var settings = new SettingsReportAttachment(Logger);
                // Must return true before the settings attachment is added.
                Assert.True(settings.PerformPreAddActions());
                var report = new ReportWithAttachments(Logger, new ProblemReport { Subject = "Scan stops", Message = "At 50 %" });
                report.AddAttachment(new TextReportAttachment(Logger, "Notes", "notes.txt", "some notes"));
                report.AddAttachment(settings);
                report.AddFeedbackReportBodyAsAttachment();
                // The zip bytes go into the report itself, so the service receives the attachments
                // inside the JSON.
                report.Report.ZippedAttachment = report.GetAttachmentZipData();
                var before = _service.StoredFiles();

                Assert.True(await appService.SendFeedbackReportAsync(report.Report));

                // Exactly one new file must appear. Read back as the base type, it must come out
                // as ProblemReport, and with usage data off it carries no metrics packet.
                var stored = Assert.Single(_service.StoredFiles().Except(before));
                var back = Assert.IsType<ProblemReport>(JsonConvert.DeserializeObject<FeedbackReportBase>(File.ReadAllText(stored)));
                Assert.Equal("Scan stops", back.Subject);
                Assert.Equal("At 50 %", back.Message);
                Assert.Null(back.MetricsPacket);
                // The body is added last but leads the zip; config.json is the settings
                // attachment's entry.
                Assert.Equal(new[] { "Report.txt", "notes.txt", "config.json" }, EntryNames(back.ZippedAttachment));
            }
            finally
            {
                if (createdConfig)
                {
                    File.Delete(Global.ConfigFilePath);
                }
            }
        }

        [Fact]
        public async Task WithoutAServiceTheStatusIsNotAvailableAndNothingIsSent()
        {
            var before = _service.StoredFiles();
            // A port that was just freed, so the second address is expected to have no listener.
            var closedPort = FreePort();
            // This runs once with no address and once with an unreachable one. Both must give
            // status False with the not-available message.
            foreach (var address in new[] { null, $"http://127.0.0.1:{closedPort}/" })
            {
                Environment.SetEnvironmentVariable(UriVariable, address);
                var appService = CreateAppService(true);
                await appService.GetReportingStatusAsync();
                Assert.Equal(StatusType.False, appService.Status);
                Assert.Equal(Resources.AppService_NotAvailable, appService.Message);

                // Even with usage data on and a scan recorded, neither a report nor metrics is
                // sent, and the service's folder stays as it was.
                await appService.HandleAsync(FilesOperationMessage.Scanned(4, 1024), default);
                Assert.False(await appService.SendFeedbackReportAsync(new FeedbackReport { Message = "Nice" }));
                Assert.False(await appService.SendMetricsAsync());
            }

            Assert.Equal(before, _service.StoredFiles());
        }

        [Fact]
        public void SavedReportZipHoldsReportTextFirstAndTheAttachments()
        {
            // As FeedbackViewModel.SaveReportToDisk: a report with its attachments, the body added
            // last, zipped and written to the chosen file.
            var report = new ReportWithAttachments(Logger, new FeedbackReport { Message = "Works well", IsPositive = true });
            report.AddAttachment(new TextReportAttachment(Logger, "Notes", "notes.txt", "first"));
            report.AddAttachment(new TextReportAttachment(Logger, "More notes", "NOTES.txt", "second"));
            report.AddAttachment(new TextReportAttachment(Logger, "Unreadable", "broken.txt", null));
            report.AddFeedbackReportBodyAsAttachment();
            var file = Path.Combine(_temp, "report.zip");
            File.WriteAllBytes(file, report.GetAttachmentZipData());

            using (var zip = ZipFile.OpenRead(file))
            {
                var names = zip.Entries.Select(e => e.FullName).ToArray();
                // Four entries are added, the body and three attachments, but only three are
                // written.
                Assert.Equal(3, names.Length);
                Assert.Equal("Report.txt", names[0]);
                Assert.Equal(report.Report.GetReportText(), Read(zip.Entries[0]));
                Assert.Equal("notes.txt", names[1]);
                // A name already taken, ignoring case, gets a unique prefix; an attachment that
                // cannot be read is left out.
                Assert.EndsWith("-NOTES.txt", names[2]);
                Assert.Equal("second", Read(zip.Entries[2]));
            }
        }

        [Fact]
        public async Task MetricsAfterAScanCountTheScannedFiles()
        {
            Environment.SetEnvironmentVariable(UriVariable, _service.Address);
            var eventAggregator = new EventAggregator();
            var appService = CreateAppService(true, eventAggregator);
            await appService.GetReportingStatusAsync();
            var before = _service.StoredFiles();

            // Nothing scanned or deleted yet: nothing worth sending.
            Assert.False(await appService.SendMetricsAsync());

            // As Collector publishes after a scan and after a deletion.
            await eventAggregator.PublishOnCurrentThreadAsync(FilesOperationMessage.Scanned(3, 5L * 1024 * 1024));
            await eventAggregator.PublishOnCurrentThreadAsync(FilesOperationMessage.Scanned(2, 1024 * 1024));
            await eventAggregator.PublishOnCurrentThreadAsync(FilesOperationMessage.Deleted(1, 2L * 1024 * 1024));
            Assert.True(await appService.SendMetricsAsync());

            var stored = Assert.Single(_service.StoredFiles().Except(before));
            var back = Assert.IsType<DorrimexMetricsPacket>(JsonConvert.DeserializeObject<MetricsPacket>(File.ReadAllText(stored)));
            // The packet sums the messages: 3 + 2 = 5 files and 5 + 1 = 6 MB analyzed, plus 1 file
            // and 2 MB released. Read as MetricsPacket, it comes back as DorrimexMetricsPacket.
            Assert.Equal(5, back.AnalyzedFilesCount);
            Assert.Equal(6, back.AnalyzedMb);
            Assert.Equal(1, back.DeletedFilesCount);
            Assert.Equal(2, back.ReleasedMb);
        }

        private AppService CreateAppService(bool sendUsageData, IEventAggregator eventAggregator = null)
        {
            // Settings persist to config.json in this test's folder, not in the program's own
            // config file.
            var settings = new SettingsService(new PersistentService(Logger, Path.Combine(_temp, "config.json")), new NotificationService(Logger))
            {
                SendUsageData = sendUsageData
            };
            return new AppService(Logger, eventAggregator ?? new EventAggregator(), settings);
        }

        private static string[] EntryNames(byte[] zipData)
        {
            // Lists the entry names of in-memory zip bytes, in archive order.
            using (var zip = new ZipArchive(new MemoryStream(zipData), ZipArchiveMode.Read))
            {
                return zip.Entries.Select(e => e.FullName).ToArray();
            }
        }

        private static string Read(ZipArchiveEntry entry)
        {
            using (var reader = new StreamReader(entry.Open(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port. The listener stops at once so that
            // the service, or a test, can take the port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts the built stand-in reporting service with dotnet on a free loopback port,
        /// storing into a temp folder; stops it and removes the folder at the end.
        /// </summary>
        public sealed class ReportingServiceFixture : IDisposable
        {
            private readonly Process _process;
            private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

            public ReportingServiceFixture()
            {
                // The tests run from tests/Dorrimex.Tests/bin/<configuration>/net10.0.
                var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
                var configuration = output.Parent.Name;
                var root = output.Parent.Parent.Parent.Parent.Parent.FullName;
                var dll = Path.Combine(root, "stubs", "ReportingService", "bin", configuration, "net10.0", "ReportingService.dll");
                var port = FreePort();
                Address = $"http://127.0.0.1:{port}/";

                // The quoted dll and folder paths survive spaces, and output is redirected so the
                // first line can be checked.
                _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {port} \"{_folder}\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                });
                var started = _process.StandardOutput.ReadLineAsync();
                // ReportingService prints its Listening line only after its listener has started,
                // so that line within 30 seconds shows it is ready. On a timeout, a null line or
                // other text, the process is stopped before the throw. A constructor that throws
                // leaves no fixture for anyone to dispose.
                if (!started.Wait(TimeSpan.FromSeconds(30)) || started.Result?.StartsWith("Listening") != true)
                {
                    Dispose();
                    throw new InvalidOperationException($"The reporting service at {dll} did not start.");
                }

                // Keep reading so that the service never blocks on a full output pipe.
                Task.Run(() => _process.StandardOutput.ReadToEnd());
            }

            public string Address { get; }

            /// <summary>
            /// Sorted full paths, or none before the folder exists; tests compare snapshots because
            /// other tests' files stay in the shared folder.
            /// </summary>
            public IReadOnlyList<string> StoredFiles() =>
                Directory.Exists(_folder) ? Directory.GetFiles(_folder).OrderBy(f => f).ToArray() : new string[0];

            public void Dispose()
            {
                // Kills only a process that is still running, and waits for it to end before the
                // folder it writes to is deleted.
                if (!_process.HasExited)
                {
                    _process.Kill();
                    _process.WaitForExit();
                }

                _process.Dispose();
                if (Directory.Exists(_folder))
                {
                    Directory.Delete(_folder, true);
                }
            }
        }
    }
}
