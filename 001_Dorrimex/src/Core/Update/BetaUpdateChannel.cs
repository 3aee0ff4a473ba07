/*
 * Sets the beta update channel's code level, id and localized name and description; fetching is
 * left to GitHubChannel.
 */
using Dorrimex.Properties;

namespace Dorrimex.Core.Update
{
  internal sealed class BetaUpdateChannel : GitHubChannel
  {
    // ====================================================== //
    #region Overrides of ReleaseChannel

    public override CodeLevel CodeLevel { get; } = CodeLevel.Beta;
    public override string Id { get; } = "Beta";
    public override string Name { get; } = Resources.Update_Channel_Beta;
    public override string Description { get; } = Resources.Update_Channel_Beta_Desc;

    #endregion
  }
}
