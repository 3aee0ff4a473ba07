/*
 * One release in the changelog: its version text, its UTC release date and its changes, read-only
 * after construction.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrimex.Framework;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Dorrimex.Core.Update
{
  internal sealed class ReleaseInfo
  {
    // ====================================================== //
    #region Properties

    [NotNull]
    [JsonProperty("version")]
    public string Version { get; }

    /// <summary>
    /// The date is read and written with ChangelogUtcFormat through DateTimeFormatConverter.
    /// </summary>
    [JsonProperty("date")]
    [JsonConverter(typeof(DateTimeFormatConverter), Global.ChangelogUtcFormat)]
    public System.DateTime ReleaseDate { get; }

    [NotNull]
    [JsonProperty("changes")]
    public ReleaseChange[] ReleaseChanges { get; }

    #endregion
    // ====================================================== //
    #region Construction

    public ReleaseInfo(string version, System.DateTime releaseDate, IEnumerable<ReleaseChange> releaseChanges)
    {
      Version = version;
      ReleaseDate = releaseDate;
      // A null sequence leaves ReleaseChanges null; otherwise the changes are copied to an array.
      ReleaseChanges = releaseChanges?.ToArray();
    }

    #endregion
  }
}
