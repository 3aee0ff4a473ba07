/*
 * Proxy mode: none, automatic or manual.
 */
namespace Dorrimex.Enums
{
    internal enum ProxyType
    {
        NoProxy,
        Auto,
        Manual,
    }
}
