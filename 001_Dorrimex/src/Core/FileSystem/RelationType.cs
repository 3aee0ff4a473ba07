/*
 * How one entry relates to another: child, hard link, symbolic link or junction.
 */
namespace Dorrimex.Core.FileSystem
{
    public enum RelationType
    {
        Child,
        HardLink,
        SymbolicLink,
        Junction,
    }
}
