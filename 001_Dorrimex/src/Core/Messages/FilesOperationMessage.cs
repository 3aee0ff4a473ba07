/*
 * Message reporting a files operation together with how many elements and bytes it involved.
 */
namespace Dorrimex.Core.Messages
{
    public class FilesOperationMessage
    {
        public FilesOperationType Operation { get; set; }

        /// <summary>
        /// Scanned and Deleted set the operation type and pass the count and size through
        /// unchanged.
        /// </summary>
        public static FilesOperationMessage Scanned(long elementsCount, long totalSize)
        {
            return new FilesOperationMessage {Operation = FilesOperationType.Scan, InvolvedCount = elementsCount, InvolvedSize = totalSize};
        }
        public static FilesOperationMessage Deleted(long elementsCount, long totalSize)
        {
            return new FilesOperationMessage {Operation = FilesOperationType.Delete, InvolvedCount = elementsCount, InvolvedSize = totalSize}; 
        }

        public long InvolvedCount { get; set; }

        public long InvolvedSize { get; set; }
    }
}
