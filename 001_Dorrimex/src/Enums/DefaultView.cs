/*
 * View chosen at startup: top list, content or duplicates.
 */
namespace Dorrimex.Enums
{
    internal enum DefaultView
    {
        Top,
        Content,
        Duplicates,
    }
}
