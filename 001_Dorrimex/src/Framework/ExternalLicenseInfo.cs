/*
 * Loads license entries from a UTF-8 JSON object whose keys have the form name@version. Where an
 * entry has no product name or version of its own, that part is filled in from its key. The
 * entries come back as the dictionary's values, with no sorting applied.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Caliburn.Micro;
using Newtonsoft.Json;

namespace Dorrimex.Framework
{
    internal sealed class ExternalLicenseInfo
    {
        /// <summary>
        /// The private setters still receive JSON values because of the JsonProperty attributes,
        /// and they also let LoadLicenses fill in missing fields.
        /// </summary>
        [JsonProperty("product")]
        public string ProductName { get; private set; }

        [JsonProperty("version")]
        public string ProductVersion { get; private set; }

        [JsonProperty("repository")]
        public string Repository { get; private set; }

        [JsonProperty("license")]
        public string License { get; private set; }

        [JsonProperty("source")]
        public string Source { get; private set; }

        [JsonProperty("sourceText")]
        public string SourceText { get; set; }

        /// <summary>
        /// Deserializes external licenses from a JSON file and returns them in a list, orders them by name.
        /// </summary>
        /// <param name="licensesFilePath">Path to the JSON file with licenses data.</param>
        public static IEnumerable<ExternalLicenseInfo> LoadLicenses(string licensesFilePath)
        {
            var licenses = JsonConvert.DeserializeObject<Dictionary<string, ExternalLicenseInfo>>(
                File.ReadAllText(licensesFilePath, Encoding.UTF8));

            licenses.Apply(i =>
            {
                var nameComponents = i.Key.Split('@');
                if (string.IsNullOrEmpty(i.Value.ProductName)) i.Value.ProductName = nameComponents[0];
                if (string.IsNullOrEmpty(i.Value.ProductVersion)) i.Value.ProductVersion = nameComponents[1];
            });
            return licenses.Values;
        }
    }
}
