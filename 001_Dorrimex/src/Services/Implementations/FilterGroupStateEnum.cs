/*
 * Change state of a filter group; the zero value is Changed, not Unchanged.
 */
namespace Dorrimex.Services.Implementations
{
    internal enum FilterGroupStateEnum
    {
        Changed,

        Removed,

        Renamed,

        Unchanged,
    }
}
