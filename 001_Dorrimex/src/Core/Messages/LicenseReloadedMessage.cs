/*
 * Empty marker message; ScanSourceCollection handles it to re-apply license limits.
 */
namespace Dorrimex.Core.Messages
{
    internal sealed class LicenseReloadedMessage
    {
    }
}
