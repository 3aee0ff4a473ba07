/*
 * Outcome of an operation; Ok is zero, so a default value reads as Ok.
 */
namespace Dorrimex.Core
{
    internal enum OperationStatus
    {
        Ok,
        Fail,
        InProgress,
    }
}
