/*
 * Finds and downloads the update metadata for a release channel from GitHub in two requests. The
 * first asks the releases API for the asset whose download URL names update.json. The second
 * fetches that asset and reads it into UpdateMetadata. The channel's CodeLevel picks the endpoint
 * and how the reply is parsed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrimex.Core.Update
{
    internal sealed class UpdateMetadata
    {
        [JsonProperty("releaseInfo")]
        public ReleaseInfo ReleaseInfo { get; set; }

        [JsonProperty("installer")]
        public Uri DownloadUri { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("sha256")]
        public string Sha256 { get; set; }
    }

    internal abstract class GitHubChannel : IUpdateChannel
    {
        public abstract CodeLevel CodeLevel { get; }
        public abstract string Id { get; }
        public abstract string Name { get; }
        public abstract string Description { get; }
        public UpdateChannelPlatform Platform { get; }

        public async Task<UpdateMetadata> GetUpdateMetadataAsync(CancellationToken ct)
        {
            using var httpClient = new HttpClient();
            // The v3 media type asks the API for its JSON form. The GitHub API requires a
            // User-Agent header, so one is added.
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/vnd.github.v3+json"));
            httpClient.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("Mozilla", "5.0"));

            string url = CodeLevel == CodeLevel.Stable
                ? "https://api.github.com/repos/example-owner/example-app/releases/latest"
                : "https://api.github.com/repos/example-owner/example-app/releases";

            // Get update json file download url from github release
            string updateJsonFileDownloadUrl;
            using (var response = await httpClient.GetAsync(url, ct).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();

                string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // Beta parses the reply as a list and takes its first element; Stable parses the
                // single latest release.
                JObject release = CodeLevel == CodeLevel.Beta
                    ? JArray.Parse(json)[0] as JObject
                    : JObject.Parse(json);

                // The first asset whose download URL contains update.json, in any letter case,
                // wins. With no such asset the result is null and the exception below is thrown.
                updateJsonFileDownloadUrl = release?["assets"]
                    .Select(x => (string)x["browser_download_url"])
                    .FirstOrDefault(x => x.IndexOf("update.json", StringComparison.OrdinalIgnoreCase) >= 0);

                if (string.IsNullOrEmpty(updateJsonFileDownloadUrl))
                    throw new Exception("Unable to retrieve URL of update metadata file.");
            }

            // Download the update json file
            httpClient.DefaultRequestHeaders.Accept.Clear();
            // The API Accept header was cleared just before, so the asset is fetched without that
            // media type. The same cancellation token covers both requests.
            using (var response = await httpClient.GetAsync(updateJsonFileDownloadUrl, ct).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                // A non-success status throws before parsing. The body is mapped through the
                // JsonProperty names of UpdateMetadata, so the field installer fills DownloadUri.
                return JsonConvert.DeserializeObject<UpdateMetadata>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }
    }
}
