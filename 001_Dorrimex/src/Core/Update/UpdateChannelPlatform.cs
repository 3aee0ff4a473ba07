/*
 * Hosting service an update channel uses: GitHub or Dropbox.
 */
namespace Dorrimex.Core.Update
{
    internal enum UpdateChannelPlatform
    {
        GitHub,
        Dropbox,
    }
}
