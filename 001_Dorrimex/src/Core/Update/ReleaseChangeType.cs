/*
 * Change categories in release notes; the converter reads and writes them as names, not numbers,
 * in JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dorrimex.Core.Update
{
    [JsonConverter(typeof(StringEnumConverter))]
    internal enum ReleaseChangeType
    {
        Added,
        Changed,
        Deprecated,
        Removed,
        Fixed,
        Security,
    }
}
