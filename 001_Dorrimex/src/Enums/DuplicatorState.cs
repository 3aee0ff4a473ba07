/*
 * Duplicate search result; the zero value None is distinct from NoDuplicates.
 */
namespace Dorrimex.Enums
{
    internal enum DuplicatorState
    {
        None,
        NoDuplicates,
        HasDuplicates,
    }
}
