// Stand-in for the reporting client of the maker's client library, written from the calls this program makes.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Calnovik.Shared.Reporting;
using Newtonsoft.Json;

namespace Calnovik.Client.Reporting
{
    /// <summary>
    /// Talks HTTP JSON to the reporting service whose base address is in the environment variable
    /// CALNOVIK_REPORTING_URI (GET health, POST report, POST metrics). With the variable unset the
    /// service is not available.
    /// </summary>
    public sealed class ReportingClient
    {
        private const string BaseAddressVariable = "CALNOVIK_REPORTING_URI";

        private static readonly HttpClient Http = new HttpClient();

        private readonly Uri _baseAddress;

        public ReportingClient()
        {
            string address = Environment.GetEnvironmentVariable(BaseAddressVariable);
            if (!string.IsNullOrWhiteSpace(address))
            {
                _baseAddress = new Uri(address.TrimEnd('/') + "/");
            }
        }

        public async Task<bool> CheckHealthAsync()
        {
            if (_baseAddress == null)
            {
                return false;
            }

            try
            {
                using (HttpResponseMessage response = await Http.GetAsync(new Uri(_baseAddress, "health")).ConfigureAwait(false))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                // TaskCanceledException is the client's timeout: the service is not available.
                return false;
            }
        }

        public async Task SendReportAsync(FeedbackReportBase report)
        {
            await PostAsync("report", report).ConfigureAwait(false);
        }

        public async Task SendMetricsAsync(MetricsPacket packet)
        {
            await PostAsync("metrics", packet).ConfigureAwait(false);
        }

        /// <summary>
        /// Written with 003's types as they are: their converters only read, so the runtime type's
        /// properties (Type, AppId included) are written and the service picks the class from them.
        /// </summary>
        private async Task PostAsync(string path, object value)
        {
            if (_baseAddress == null)
            {
                throw new InvalidOperationException($"The reporting service is not available: {BaseAddressVariable} is not set.");
            }

            using (var content = new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json"))
            using (HttpResponseMessage response = await Http.PostAsync(new Uri(_baseAddress, path), content).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
            }
        }
    }
}
