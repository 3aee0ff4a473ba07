/*
 * Product edition; Free is the zero value.
 */
namespace Dorrimex.Framework.Licensing
{
    internal enum ProductEdition
    {
        Free,

        Advanced,
    }
}
