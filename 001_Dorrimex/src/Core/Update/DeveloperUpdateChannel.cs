/*
 * Reads update metadata for the developer channel from a Dropbox folder found by the channel id.
 * It throws when the folder is missing, deserializes update.json from it, and turns a relative
 * download path into a file path inside that folder.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Dorrimex.Framework;
using Newtonsoft.Json;
using Dorrimex.Properties;

namespace Dorrimex.Core.Update
{
  internal sealed class DeveloperUpdateChannel : IUpdateChannel
  {
    // ====================================================== //
    #region Implementation of IUpdateChannel

    public async Task<UpdateMetadata> GetUpdateMetadataAsync(CancellationToken ct)
    {
      // The file reading runs on the thread pool, and the token can cancel it before it starts.
      return await Task.Run(async () =>
      {
        // Null when no Dropbox info.json names a folder.
        var dir = await AppHelper.GetDropboxChannelFolder(Id, ct);
        if (dir == null || !dir.Exists) throw new Exception("Dropbox folder not found.");

        // The file name is fixed; a missing update.json makes File.ReadAllText throw.
        var metadata = JsonConvert.DeserializeObject<UpdateMetadata>(File.ReadAllText(Path.Combine(dir.FullName, "update.json")));

        var path = metadata.DownloadUri.OriginalString;
        // Only the file name of a relative path is kept, e.g. "builds/setup.exe" becomes
        // "<folder>\setup.exe"; rooted paths are used as they are.
        if (!Path.IsPathRooted(path)) path = Path.Combine(dir.FullName, Path.GetFileName(path));
        metadata.DownloadUri = new Uri(path);

        return metadata;
      }, ct);
    }

    /// <summary>
    /// Has no initializer, so it holds the enum's zero value.
    /// </summary>
    public CodeLevel CodeLevel { get; }
    public UpdateChannelPlatform Platform { get; } = UpdateChannelPlatform.Dropbox;
    public string Id { get; } = "Dev";
    public string Name { get; } = Resources.Update_Channel_Dev;
    public string Description { get; } = Resources.Update_Channel_Dev_Desc;

    #endregion
  }
}
