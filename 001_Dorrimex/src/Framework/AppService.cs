/*
 * Tracks whether the remote reporting service can be reached, shows that as the bindable Status
 * and Message properties, and sends feedback reports and usage metrics to the service.
 * Files-operation messages from the event aggregator are added up per operation type in a
 * concurrent dictionary that lasts for the whole session. TryCreateMetricsPacket reads those
 * totals along with machine and culture details. Sending happens only after
 * GetReportingStatusAsync has set Status to True, so that check must run first; until then both
 * send methods return false without contacting the service. Every failure is logged and becomes a
 * false result or a NotAvailable status instead of an exception.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Threading.Tasks;
using Dorrimex.Core;
using Dorrimex.Core.Messages;
using Dorrimex.Enums;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Caliburn.Micro;
using Calnovik.Client.Reporting;
using Calnovik.Shared.Reporting;
using Concurrency = System.Collections.Concurrent;

namespace Dorrimex.Framework
{
    internal sealed class AppService : PropertyChangedBase, IAppService, IHandle<FilesOperationMessage>
    {
        private readonly ILogger _logger;
        private readonly ISettingsService _settings;
        /// <summary>
        /// Holds running totals per operation type, filled by HandleAsync and read by
        /// TryCreateMetricsPacket. Nothing removes entries, so the totals cover the whole session.
        /// </summary>
        private readonly Concurrency.ConcurrentDictionary<FilesOperationType, Stats> _sessionStats;
        
        private StatusType _status;
        private string _message;

        public AppService(ILogger logger, IEventAggregator eventAggregator, ISettingsService settings)
        {
            _logger = logger;
            _settings = settings;
            _sessionStats = new Concurrency.ConcurrentDictionary<FilesOperationType, Stats>();
            
            Status = StatusType.None;
            Message = string.Empty;

            // Subscribing on the published thread means HandleAsync runs on whichever thread
            // publishes the message, so the totals are kept in a concurrent dictionary.
            eventAggregator.SubscribeOnPublishedThread(this);
        }

        public StatusType Status
        {
            get => _status;
            private set
            {
                // Equal values are ignored, so bound views get no change notification when a
                // repeated check gives the same state.
                if (value == _status)
                {
                    return;
                }

                _status = value;
                NotifyOfPropertyChange();
            }
        }

        public string Message
        {
            get => _message;
            private set
            {
                if (value == _message)
                {
                    return;
                }

                _message = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Check reporting service availability and update <see cref="Status"/> and <see cref="Message"/> accordingly.
        /// </summary>
        public async Task GetReportingStatusAsync()
        {
            try
            {
                // Busy is shown while the check is running. Because of ConfigureAwait(false), the
                // assignments after the await may run on a thread-pool thread.
                Status = StatusType.Busy;
                Message = Resources.AppService_Connecting;

                var reportingClient = new ReportingClient();
                var isAvailable = await reportingClient.CheckHealthAsync().ConfigureAwait(false);

                if (isAvailable)
                {
                    Status = StatusType.True;
                    Message = Resources.AppService_Online;
                }
                else
                {
                    Status = StatusType.False;
                    Message = Resources.AppService_NotAvailable;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the client, such as a network failure, ends in the same False
                // state as an unhealthy answer, so callers only ever see two outcomes.
                _logger.Error(ex, $"Unable to get service status.");
                Status = StatusType.False;
                Message = Resources.AppService_NotAvailable;
            }
        }

        /// <summary>
        /// Send an application report to reporting service.
        /// </summary>
        /// <param name="report">Report to be sent</param>
        public async Task<bool> SendFeedbackReportAsync(FeedbackReportBase report)
        {
            // Status is True only after a successful health check. A report sent before
            // GetReportingStatusAsync, or after a failed check, returns false without trying.
            if (Status == StatusType.True)
            {
                // Usage data is attached only when the user's setting allows it. If the packet
                // can't be built, the report is still sent without it.
                if (_settings.SendUsageData && TryCreateMetricsPacket(out DorrimexMetricsPacket metricsPacket))
                {
                    report.MetricsPacket = metricsPacket;
                }

                try
                {
                    var reportingClient = new ReportingClient();
                    await reportingClient.SendReportAsync(report).ConfigureAwait(false);
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Unable to send application report.");
                }
            }

            return false;
        }

        public async Task<bool> SendMetricsAsync()
        {
            // Metrics sent on their own need all of these: the setting allows it, the service is
            // online, a packet could be built, and IsValuable accepts it. In any other case the
            // method returns false.
            if (_settings.SendUsageData && Status == StatusType.True && 
                TryCreateMetricsPacket(out DorrimexMetricsPacket metricsPacket) && metricsPacket.IsValuable())
            {
                try
                {
                    var reportingClient = new ReportingClient();
                    await reportingClient.SendMetricsAsync(metricsPacket).ConfigureAwait(false);
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Unable to send metrics.");
                }
            }

            return false;
        }
        
        public bool TryCreateMetricsPacket(out DorrimexMetricsPacket metricsPacket)
        {
            try
            {
                // App and OS details are always filled in; session totals are added below only for
                // operation types that have been seen.
                var report = new DorrimexMetricsPacket
                {
                    AppVersion = Global.VersionString,
                    AppCodeLevel = Global.CodeLevel.ToString(),
                    AppLanguage = CultureInfo.CurrentUICulture.Name,
                    IsOs64Bit = Environment.Is64BitOperatingSystem,
                    OsVersion = AppHelper.GetOsVersionEx(),
                    OsLanguage = CultureInfo.InstalledUICulture.Name,
                    MachineId = Global.MachineId
                };

                // An operation type with no messages yet has no entry, so its counts in the packet
                // stay unset.
                if (_sessionStats.TryGetValue(FilesOperationType.Scan, out var scanStats))
                {
                    report.AnalyzedFilesCount = scanStats.ElementsCount;
                    report.AnalyzedMb = scanStats.ElementsSize.BytesToMegabytes();
                }

                if (_sessionStats.TryGetValue(FilesOperationType.Delete, out var deleteStats))
                {
                    report.DeletedFilesCount = deleteStats.ElementsCount;
                    report.ReleasedMb = deleteStats.ElementsSize.BytesToMegabytes();
                }

                metricsPacket = report;
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Unable to create DataPacket.");

                metricsPacket = null;
                return false;
            }
        }

        public async Task HandleAsync(FilesOperationMessage message, CancellationToken cancellationToken)
        {
            // The first message for an operation type adds a new Stats with its count and size,
            // and later messages add to that same object. Example: Scan with 10 files and 2048
            // bytes, then Scan with 5 files and 1024 bytes, gives 15 files and 3072 bytes.
            _sessionStats.AddOrUpdate(message.Operation, 
                new Stats(message.InvolvedCount, message.InvolvedSize),
                (operation, stats) =>
                {
                    stats.ElementsCount += message.InvolvedCount;
                    stats.ElementsSize += message.InvolvedSize;

                    return stats;
                });
        }
        
        /// <summary>
        /// A mutable pair of totals. ElementsSize holds bytes, which TryCreateMetricsPacket
        /// converts to megabytes.
        /// </summary>
        private class Stats
        {
            public Stats(long elementsCount, long elementsSize)
            {
                ElementsCount = elementsCount;
                ElementsSize = elementsSize;
            }

            public long ElementsCount { get; set; }

            public long ElementsSize { get; set; }
        }
    }
}
