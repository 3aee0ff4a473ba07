/*
 * Renders release information as Markdown. Each release becomes an optional version heading
 * followed by Enhancements and Bug fixes sections of bullet items. The JSON overloads deserialize
 * a list of releases. The single-release overloads render only the first entry, while the full
 * changelog renders every entry joined by a blank-line and <br> separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dorrimex.Core.Update;
using Newtonsoft.Json;

namespace Dorrimex.Framework.Utils
{
    internal sealed class MarkdownGenerator
    {
        /// <summary>
        /// A blank line, then &lt;br&gt;, then a blank line, which puts visible space between
        /// releases.
        /// </summary>
        private static readonly string GitHubChangelogSeparator = $"{Environment.NewLine}{Environment.NewLine}<br>{Environment.NewLine}{Environment.NewLine}";

        public static string GenerateReleaseNotesForGitHub(string jsonContent)
        {
            // First throws if the JSON array is empty.
            return GetMdForReleaseInfo(JsonConvert.DeserializeObject<IList<ReleaseInfo>>(jsonContent).First(), false, "###");
        }

        public static string GenerateReleaseNotesForGitHub(ReleaseInfo releaseInfo)
        {
            // GitHub notes omit the version heading and use level-three section headings.
            return GetMdForReleaseInfo(releaseInfo, false, "###");
        }

        public static string GenerateChangelog(string jsonContent)
        {
            return GetMdForReleaseInfo(JsonConvert.DeserializeObject<IList<ReleaseInfo>>(jsonContent).First(), true, "####");
        }

        public static string GenerateChangelog(ReleaseInfo releaseInfo, bool includeSeparator = false)
        {
            var content = GetMdForReleaseInfo(releaseInfo, true, "####");
            return includeSeparator ? content + GitHubChangelogSeparator : content;
        }

        public static string GenerateFullChangelog(string jsonContent)
        {
            var releaseInfolist = JsonConvert.DeserializeObject<IList<ReleaseInfo>>(jsonContent);
            return string.Join(GitHubChangelogSeparator, releaseInfolist.Select(x => GetMdForReleaseInfo(x, true, "####")));
        }

        private static string GetMdForReleaseInfo(ReleaseInfo releaseInfo, bool includeVersion = true, string groupHSize = "####")
        {
            StringBuilder sb = new StringBuilder();
            if (includeVersion)
            {
                // Writes a level-two heading with the version and the release date, formatted as
                // yyyy-MM-dd, in inline code.
                sb.AppendLine($"## Version {releaseInfo.Version} `({releaseInfo.ReleaseDate:yyyy-MM-dd})`");
            }

            // Every change not of type Fixed counts as an enhancement. A section and its heading
            // are skipped when the section has no items.
            if (GetMdForReleaseChanges(releaseInfo.ReleaseChanges, x => x.Type != ReleaseChangeType.Fixed) is string[] newChanges && newChanges.Any())
            {
                sb.AppendLine($"{groupHSize} Enhancements");
                Array.ForEach(newChanges, x => sb.AppendLine(x));
            }

            if (GetMdForReleaseChanges(releaseInfo.ReleaseChanges, x => x.Type == ReleaseChangeType.Fixed) is string[] fixedChanges && fixedChanges.Any())
            {
                sb.AppendLine($"{groupHSize} Bug fixes");
                Array.ForEach(fixedChanges, x => sb.AppendLine(x));
            }

            // Strips any trailing carriage returns and line feeds left by AppendLine, so the
            // joining separator alone controls the spacing between releases.
            return sb.ToString().TrimEnd(Environment.NewLine.ToCharArray());
        }

        private static System.Collections.Generic.IEnumerable<string> GetMdForReleaseChanges(System.Collections.Generic.IEnumerable<ReleaseChange> releaseChanges, Func<ReleaseChange, bool> func)
        {
            // ToArray makes the result a string[], which the callers' is string[] patterns rely
            // on.
            return releaseChanges
                .Where(func)
                .Select(change => $"- {change.Title}")
                .ToArray();
        }
    }
}
