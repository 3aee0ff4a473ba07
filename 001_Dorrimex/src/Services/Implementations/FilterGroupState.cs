using Newtonsoft.Json;

namespace Dorrimex.Services.Implementations
{
    /// <summary>
    /// The stored change state of one filter group, kept by its id in filters.json. Newtonsoft
    /// reads it back through the constructor, whose parameters match the property names.
    /// </summary>
    internal sealed class FilterGroupState
    {
        public FilterGroupState(string groupId, FilterGroupStateEnum state)
        {
            GroupId = groupId;
            State = state;
        }

        [JsonProperty("groupId")]
        public string GroupId { get; }

        [JsonProperty("state")]
        public FilterGroupStateEnum State { get; set; }
    }
}
