/*
 * Kinds of file-system link; Hardlink is the zero value.
 */
namespace Dorrimex.Core
{
    internal enum LinkType
    {
        Hardlink,
        Symbolic,
        Junction,
    }
}
