/*
 * Exposes a status and a message that raise property-change events, and sends feedback reports and
 * metrics asynchronously. TryCreateMetricsPacket builds a packet without sending it and returns
 * false when it makes none.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Dorrimex.Enums;
using Calnovik.Shared.Reporting;

namespace Dorrimex.Framework
{
    internal interface IAppService : INotifyPropertyChanged
    {
        StatusType Status { get; }

        string Message { get; }

        Task GetReportingStatusAsync();

        Task<bool> SendFeedbackReportAsync(FeedbackReportBase report);

        Task<bool> SendMetricsAsync();

        bool TryCreateMetricsPacket(out DorrimexMetricsPacket metricsPacket);
    }
}
