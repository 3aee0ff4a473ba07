/*
 * Attachment whose data is its Text encoded as UTF-8 at the moment the bytes are requested, so
 * later changes to Text are included. A null Text makes the base return null.
 */
using System.Text;
using Dorrimex.Framework.Logging;

namespace Dorrimex.Core.Reporting
{
    /// <exclude />
    internal class TextReportAttachment : ReportAttachment
    {
        public TextReportAttachment(ILogger logger, string displayName, string fileName, string text) : base(logger)
        {
            Type = ReportAttachmentType.Text;
            DisplayName = displayName;
            FileName = fileName;
            Text = text;
        }

        public string Text { get; set; }

        protected override byte[] GetBytes()
        {
            return Encoding.UTF8.GetBytes(Text);
        }
    }
}
