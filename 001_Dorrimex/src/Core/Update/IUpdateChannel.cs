/*
 * An update source described by code level, platform, ID, name and description; it fetches update
 * metadata asynchronously and can be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Dorrimex.Core.Update
{
    internal interface IUpdateChannel
    {
        CodeLevel CodeLevel { get; }
        UpdateChannelPlatform Platform { get; }
        string Id { get; }
        string Name { get; }
        string Description { get; }
        Task<UpdateMetadata> GetUpdateMetadataAsync(CancellationToken ct);
    }
}
