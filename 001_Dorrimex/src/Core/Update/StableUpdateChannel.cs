/*
 * Sets the stable update channel's code level, id and localized name and description; fetching is
 * left to GitHubChannel.
 */
using Dorrimex.Properties;

namespace Dorrimex.Core.Update
{
  internal sealed class StableUpdateChannel : GitHubChannel
  {
    // ====================================================== //
    #region Overrides of ReleaseChannel

    public override CodeLevel CodeLevel { get; } = CodeLevel.Stable;
    public override string Id { get; } = "Stable";
    public override string Name { get; } = Resources.Update_Channel_Stable;
    public override string Description { get; } = Resources.Update_Channel_Stable_Desc;

    #endregion
  }
}
