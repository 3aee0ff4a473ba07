/*
 * File type categories: six built-in ones plus Custom.
 */
namespace Dorrimex.Enums
{
    internal enum FileCategoryKind
    {
        Images,
        Audio,
        Video,
        Compressed,
        Applications,
        Documents,
        Custom,
    }
}
