/*
 * Whether a files operation is a scan or a delete.
 */
namespace Dorrimex.Core.Messages
{
    public enum FilesOperationType
    {
        Scan,
        Delete,
    }
}
