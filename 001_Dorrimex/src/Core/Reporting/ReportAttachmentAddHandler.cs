/*
 * Non-removable, non-focusable attachment entry of type None that carries no data; its null bytes
 * keep it out of the zip.
 */
using Dorrimex.Framework.Logging;

namespace Dorrimex.Core.Reporting
{
    /// <exclude />
    internal class ReportAttachmentAddHandler : ReportAttachment
    {
        public ReportAttachmentAddHandler(ILogger logger) : base(logger)
        {
            DisplayName = nameof(ReportAttachmentAddHandler);
            Type = ReportAttachmentType.None;
            Focusable = false;
            CanRemove = false;
        }

        protected override byte[] GetBytes()
        {
            return null;
        }
    }
}
