/*
 * Three code levels, Dev to Stable; each update channel reports one.
 */
namespace Dorrimex
{
    internal enum CodeLevel
    {
        Dev,
        Beta,
        Stable,
    }
}
