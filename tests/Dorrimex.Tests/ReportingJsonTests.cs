/*
 * Checks that a feedback report survives a Newtonsoft JSON round trip when it is read back through
 * its base type, with the concrete report and metrics types restored. Also checks that JSON whose
 * report type is unknown or missing is rejected instead of read as some default report.
 */
using System;
using Calnovik.Shared.Reporting;
using Newtonsoft.Json;
using Xunit;

namespace Dorrimex.Tests
{
    public class ReportingJsonTests
    {
        [Fact]
        public void ProblemReportWithMetricsReadsBackThroughItsConverters()
        {
            var report = new ProblemReport
            {
                Subject = "Crash",
                Message = "It stopped",
                StackTrace = "at Scan()",
                MetricsPacket = new DorrimexMetricsPacket { AnalyzedFilesCount = 12, ReleasedMb = 3, AppVersion = "1.2" }
            };

            // Reading back as the base type only works if the converters choose the subclass from
            // the serialized data.
            var back = JsonConvert.DeserializeObject<FeedbackReportBase>(JsonConvert.SerializeObject(report));

            var problem = Assert.IsType<ProblemReport>(back);
            Assert.Equal("Crash", problem.Subject);
            Assert.Equal("at Scan()", problem.StackTrace);
            var metrics = Assert.IsType<DorrimexMetricsPacket>(problem.MetricsPacket);
            Assert.Equal(12, metrics.AnalyzedFilesCount);
            Assert.Equal("1.2", metrics.AppVersion);
            // The restored packet still counts as valuable, so its counts came back intact.
            Assert.True(metrics.IsValuable());
        }

        [Fact]
        public void ReportOfUnknownTypeIsRefused()
        {
            // Both an unrecognised type value and a missing type throw.
            Assert.ThrowsAny<Exception>(() => JsonConvert.DeserializeObject<FeedbackReportBase>("{\"Type\":9,\"Subject\":\"x\"}"));
            Assert.ThrowsAny<Exception>(() => JsonConvert.DeserializeObject<FeedbackReportBase>("{\"Subject\":\"x\"}"));
        }
    }
}
