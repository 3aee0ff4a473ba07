/*
 * One changelog entry: a title, a change type read from the "tag" key and an optional list of
 * issue references, all read-only after construction.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Dorrimex.Core.Update
{
  internal sealed class ReleaseChange
  {
    // ====================================================== //
    #region Properties

    [NotNull]
    [JsonProperty("title")]
    public string Title { get; }

    [JsonProperty("tag")]
    public ReleaseChangeType Type { get; }

    [CanBeNull]
    [JsonProperty("issues")]
    public string[] Issues { get; }

    #endregion
    // ====================================================== //
    #region Construction

    public ReleaseChange(string title, ReleaseChangeType type, [CanBeNull] IEnumerable<string> issues)
    {
      Title = title;
      Type = type;
      // A null issues sequence leaves Issues null; otherwise it is copied to an array.
      Issues = issues?.ToArray();
    }

    #endregion
  }
}
