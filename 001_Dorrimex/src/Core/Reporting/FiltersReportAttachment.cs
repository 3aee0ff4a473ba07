/*
 * Attachment for the filters file at Global.FiltersFilePath. The path is read when the attachment
 * is about to be added, not at construction. GetBytes returns null when the file is gone, so the
 * file is then left out of the zip.
 */
using System.IO;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;

namespace Dorrimex.Core.Reporting
{
    /// <exclude />
    internal class FiltersReportAttachment : ReportAttachment
    {
        private string _filePath;

        public FiltersReportAttachment(ILogger logger) : base(logger)
        {
            Type = ReportAttachmentType.Filters;
            DisplayName = Resources.Feedback_Attachment_Filters;
        }

        protected override bool PerformPreActions()
        {
            _filePath = Global.FiltersFilePath;
            FileName = Path.GetFileName(_filePath);
            Tip = _filePath;
            return true;
        }

        protected override byte[] GetBytes()
        {
            return !File.Exists(_filePath) ? null : File.ReadAllBytes(_filePath);
        }
    }
}
